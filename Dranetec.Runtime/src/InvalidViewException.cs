using System;

namespace Dranetec.Runtime
{
    /// <summary>
    /// Base class for any View loading exceptions
    /// </summary>
    public class InvalidViewException : Exception
    {
        /// <summary>
        /// Carries only a message, so no inner exception is kept.
        /// </summary>
        public InvalidViewException(string message) : base(message)
        {
        }
    }
}
