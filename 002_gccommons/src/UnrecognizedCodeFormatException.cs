using System;

namespace gc_commons
{
    /// <summary>
    /// Thrown when a code is parsed but is not in the expected format.
    /// </summary>
    public class UnrecognizedCodeFormatException : FormatException
    {
        /// <summary>
        /// Creates a <see cref="UnrecognizedCodeFormatException"/>.
        /// </summary>
        public UnrecognizedCodeFormatException()
        {
        }

        /// <summary>
        /// Creates a <see cref="UnrecognizedCodeFormatException"/>.
        /// </summary>
        public UnrecognizedCodeFormatException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates a <see cref="UnrecognizedCodeFormatException"/>.
        /// </summary>
        public UnrecognizedCodeFormatException(string message, Exception e)
            : base(message, e)
        {
        }
    }
}
