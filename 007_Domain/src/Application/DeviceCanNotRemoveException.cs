/*
 * Exception for a device that cannot be removed, with the standard constructors plus the protected
 * serialization constructor that [Serializable] types use.
 */
namespace MasterModbus.Application
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class DeviceCanNotRemoveException : Exception
    {
        public DeviceCanNotRemoveException()
        {
        }

        public DeviceCanNotRemoveException(string message) : base(message)
        {
        }

        public DeviceCanNotRemoveException(string message, Exception inner) : base(message, inner)
        {
        }

        protected DeviceCanNotRemoveException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
