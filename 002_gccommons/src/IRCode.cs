using System.Collections.Generic;

namespace gc_commons
{
    /// <summary>
    /// An IR code: its carrier frequency in Hz and its on/off pulse counts, in pairs.
    /// </summary>
    public class IRCode
    {
        private readonly int frequency;
        private readonly List<int> pulses;

        public IRCode(int frequency, List<int> pulses)
        {
            this.frequency = frequency;
            this.pulses = pulses;
        }

        /// <summary>
        /// The whole sendir line for connector 1:1, ID 1, one repeat and offset 1.
        /// </summary>
        public string ToStringGC()
        {
            return string.Format("sendir,1:1,1,{0},1,1,{1}", frequency, string.Join(",", pulses));
        }
    }
}
