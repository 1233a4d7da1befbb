/*
 * Exception for an unsupported Modbus function. It adds no state beyond Exception and offers the
 * standard four constructors.
 */
using System;
using System.Runtime.Serialization;

namespace MasterModbus.Domain.Exceptions
{
    [Serializable]
    public class ModbusFunctionNotSupportedException : Exception
    {
        public ModbusFunctionNotSupportedException() { }

        public ModbusFunctionNotSupportedException(string message) : base(message) { }

        public ModbusFunctionNotSupportedException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Restores the exception from serialized data.
        /// </summary>
        protected ModbusFunctionNotSupportedException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
