/*
 * Exception for a register value outside the allowed range. It has no constructor that wraps an
 * inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace MasterModbus.Domain.Exceptions
{
    [Serializable]
    public class RegisterOutOfRangeException : Exception
    {
        public RegisterOutOfRangeException() { }
        public RegisterOutOfRangeException(string message) : base(message) { }
        protected RegisterOutOfRangeException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
