/*
 * Exception type with the standard constructor set, including the protected serialization
 * constructor that goes with the Serializable attribute; it adds no members of its own.
 */
using System;
using System.Runtime.Serialization;

namespace MasterModbus.Application.Exceptions
{
    [Serializable]
    public class DeviceAddressException : Exception
    {

        public DeviceAddressException()
        {
        }

        public DeviceAddressException(string message) : base(message)
        {
        }

        public DeviceAddressException(string message, Exception inner) : base(message, inner)
        {
        }

        protected DeviceAddressException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
