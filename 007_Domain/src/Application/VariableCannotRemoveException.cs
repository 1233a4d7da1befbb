/*
 * Exception type for a variable that cannot be removed, marked Serializable with the matching
 * protected serialization constructor. It adds no state beyond Exception's message and inner
 * exception.
 */
using System;
using System.Runtime.Serialization;
using Jalmenex.General;

namespace MasterModbus.Application
{
    [Serializable]
    public class VariableCannotRemoveException : Exception
    {

        public VariableCannotRemoveException()
        {
        }

        public VariableCannotRemoveException(string message)
            : base(message)
        {
        }

        public VariableCannotRemoveException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected VariableCannotRemoveException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
