/*
 * Domain event carrying a variable type, an unsigned bit value and the variable's unique id. Its
 * internal constructor limits creation to this assembly.
 */
namespace MasterModbus.Domain.Events
{
    using System;
    using Jalmenex.General;

    public sealed class VariableTypeChangedEvent : DomainEvent
    {
        public VariableType VariableType { get; }

        public uint Bit { get; }

        public Guid VariableUniqueId { get; }

        internal VariableTypeChangedEvent(VariableType variableType, uint bit, Guid variableUniqueId)
        {
            this.VariableType = variableType;
            this.Bit = bit;
            this.VariableUniqueId = variableUniqueId;
        }
    }
}
