/*
 * Exception types for the application. SOLRANEXException is the common base, and
 * SOLRANEXSystemException and SOLRANEXBusinessException derive from it, so a catch can take one
 * kind alone or both through the base.
 */
using System;

namespace Common.Exceptions
{
    public class SOLRANEXException : Exception
    {
        /// <summary>
        /// Every constructor here passes its message and inner exception unchanged to the base
        /// constructor.
        /// </summary>
        public SOLRANEXException(string message) : base(message) { }
        public SOLRANEXException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class SOLRANEXSystemException : SOLRANEXException
    {
        public SOLRANEXSystemException(string message) : base(message) { }
        public SOLRANEXSystemException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class SOLRANEXBusinessException : SOLRANEXException
    {
        public SOLRANEXBusinessException(string message) : base(message) { }
        public SOLRANEXBusinessException(string message, Exception innerException) : base(message, innerException) { }
    }
}
