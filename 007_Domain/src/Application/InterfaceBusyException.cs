/*
 * Exception for an interface that cannot take another device, with the standard constructors and
 * the protected serialization constructor used by [Serializable].
 */
namespace MasterModbus.Application
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class InterfaceBusyException : Exception
    {
        public InterfaceBusyException()
        {
        }

        public InterfaceBusyException(string message) : base(message)
        {
        }

        public InterfaceBusyException(string message, Exception inner) : base(message, inner)
        {
        }

        protected InterfaceBusyException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
