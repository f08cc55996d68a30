/*
 * Posting sets the sequence string as the pattern for LED 1 of a GC200 unit.
 */
namespace gc_commons.HttpModels.GC200
{
    public class LEDPattern : PostableModel
    {
        protected override string PATH { get { return "/api/host/LEDs/1"; } }
        protected override string QUERY { get { return null; } }

        public string sequence { get; set; }
    }
}
