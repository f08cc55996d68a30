/*
 * Read with Get, which fills these properties from the JSON reply at a Flex unit's host id path;
 * names must match the reply's keys for values to land.
 */
namespace gc_commons.HttpModels.Flex
{
   public class Id : GettableModel
    {
        protected override string PATH { get { return "/api/host/id"; } }
        protected override string QUERY { get { return null; } }

        public string Make { get; set; }
        public string Model { get; set; }
        public int BoardVersion { get; set; }
        public string Firmware { get; set; }
        public string Board { get; set; }
        public string MACaddress { get; set; }

    }
}
