/*
 * Turns a learned IR code in GC-IRL or GC-IRE compressed text into an IRCode made of a frequency
 * and a flat list of on/off times. BuildFromGCCompressedFormat finds the prefix and reads the
 * frequency. It then walks the remaining fields as pairs and expands each letter reference into a
 * copy of an earlier pair. ParseNumber checks every number. Text it cannot read raises
 * UnrecognizedCodeFormatException instead of returning a partial code.
 */
using System;
using System.Collections.Generic;

namespace gc_commons
{
    /// <summary>
    /// Builds IR codes from the text that the learners receive.
    /// </summary>
    public class CodeFactory
    {
        private static readonly string[] COMPRESSED_PREFIXES = { "GC-IRL,", "GC-IRE," };

        /// <summary>
        /// Reads "GC-IRL,&lt;frequency&gt;,&lt;on&gt;,&lt;off&gt;,...". Capital letters right after a
        /// pair's second number each stand for one more pair: A for the first pair written out in
        /// numbers, B for the second, and so on. Text before the prefix and trailing spaces, CR and
        /// LF are ignored.
        /// </summary>
        public static IRCode BuildFromGCCompressedFormat(string code)
        {
            int start = -1;
            foreach (string prefix in COMPRESSED_PREFIXES)
            {
                int found = code.IndexOf(prefix, StringComparison.Ordinal);
                // When both prefixes occur, the earlier one wins, so for "x GC-IRE,... GC-IRL,..."
                // reading starts after GC-IRE.
                if (found >= 0 && (start < 0 || found < start))
                {
                    start = found + prefix.Length;
                }
            }
            if (start < 0)
            {
                throw new UnrecognizedCodeFormatException("No GC-IRL or GC-IRE prefix: " + code);
            }

            string[] fields = code.Substring(start).TrimEnd(' ', '\r', '\n').Split(',');
            int frequency = ParseNumber(fields[0], code);
            var writtenPairs = new List<int[]>();
            var pulses = new List<int>();
            // Holds a pair's first number until its second arrives; it is null between pairs.
            int? pairStart = null;

            for (int i = 1; i < fields.Length; i++)
            {
                string field = fields[i];
                int digits = 0;
                // Counts the leading digits; anything after them must be pair letters, which are
                // checked below.
                while (digits < field.Length && char.IsDigit(field[digits]))
                {
                    digits++;
                }
                if (digits == 0)
                {
                    throw new UnrecognizedCodeFormatException("Empty or bad pulse field in: " + code);
                }
                int value = ParseNumber(field.Substring(0, digits), code);
                if (pairStart == null)
                {
                    pairStart = value;
                    // Letters may follow only a pair's second number, so 10A in first position
                    // throws.
                    if (digits < field.Length)
                    {
                        throw new UnrecognizedCodeFormatException("Letters inside a pair in: " + code);
                    }
                    continue;
                }
                writtenPairs.Add(new[] { pairStart.Value, value });
                pulses.Add(pairStart.Value);
                pulses.Add(value);
                pairStart = null;

                // A letter may name the pair just written in this field. Trace of
                // GC-IRL,38000,10,20,30,40AB: the fields write [10,20] and [30,40], then A and B
                // append 10,20 and 30,40, which gives 10,20,30,40,10,20,30,40.
                foreach (char letter in field.Substring(digits))
                {
                    int index = letter - 'A';
                    if (letter < 'A' || letter > 'Z' || index >= writtenPairs.Count)
                    {
                        throw new UnrecognizedCodeFormatException("Unknown pair reference '" + letter + "' in: " + code);
                    }
                    pulses.AddRange(writtenPairs[index]);
                }
            }

            // GC-IRL,38000 fails here because it has no pulses, and GC-IRL,38000,10 fails because
            // of its half pair.
            if (pairStart != null || pulses.Count == 0)
            {
                throw new UnrecognizedCodeFormatException("Odd or missing pulse pairs in: " + code);
            }
            return new IRCode(frequency, pulses);
        }

        private static int ParseNumber(string text, string code)
        {
            int value;
            // The first-character check rejects a sign or a leading space that int.TryParse would
            // accept; a value above int.MaxValue fails TryParse and throws as well.
            if (text.Length == 0 || !char.IsDigit(text[0]) || !int.TryParse(text, out value))
            {
                throw new UnrecognizedCodeFormatException("Bad number '" + text + "' in: " + code);
            }
            return value;
        }
    }
}
