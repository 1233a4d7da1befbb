/*
 * Exception type signalling that a variable cannot be added. It only forwards the usual message,
 * inner-exception and serialization constructors to Exception and adds no state.
 */
using System;
using System.Runtime.Serialization;

namespace MasterModbus.Application
{
    public class VariableCannotAddException : Exception
    {

        public VariableCannotAddException()
        {
        }

        public VariableCannotAddException(string message)
            : base(message)
        {
        }

        public VariableCannotAddException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected VariableCannotAddException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
