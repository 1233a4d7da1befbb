/*
 * Exception type for a variable that still has references. It carries only what Exception does and
 * forwards the standard constructors, including the serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace MasterModbus.Application
{
    public class VariableHasReferencesException : Exception
    {

        public VariableHasReferencesException()
        {
        }

        public VariableHasReferencesException(string message)
            : base(message)
        {
        }

        public VariableHasReferencesException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected VariableHasReferencesException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
