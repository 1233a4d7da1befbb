/*
 * Exception that carries no state beyond Exception. It offers the standard constructor set,
 * including one that wraps an inner exception and one for deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace MasterModbus.Domain
{
    /// <summary>
    /// Генерируется, когда команда не найдена в хранлище
    /// </summary>
    [Serializable]
    public class VariableModelNotFoundException : Exception
    {
        public VariableModelNotFoundException()
        {
        }

        /// <summary>
        /// Takes only a message; use the next overload to keep the underlying cause.
        /// </summary>
        public VariableModelNotFoundException(string message) : base(message)
        {
        }

        public VariableModelNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        protected VariableModelNotFoundException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
