/*
 * Exception for a device address that is already in use. It has no fields of its own, only the
 * standard message, inner-exception and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace MasterModbus.Domain.Exceptions
{
    [Serializable]
    public class DeviceWithThisAddressExistAlreadyException : Exception
    {
        public DeviceWithThisAddressExistAlreadyException() { }
        public DeviceWithThisAddressExistAlreadyException(string message) : base(message) { }
        public DeviceWithThisAddressExistAlreadyException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Rebuilds the exception from serialized data.
        /// </summary>
        protected DeviceWithThisAddressExistAlreadyException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
