/*
 * Read with Get, which fills make, model, host and firmware version from the JSON reply at a Flex
 * unit's version path.
 */
using System;

namespace gc_commons.HttpModels.Flex
{
    public class Version : GettableModel
    {
        protected override string PATH { get { return "/api/v1/version/"; } }
        protected override string QUERY { get { return null; } }
               
		public string Make { get; set; }
		public string Model { get; set; }
		public string Host { get; set; }
		public string FirmwareVersion { get; set; }
        

    }
}
