/*
 * Domain event carrying a name and the unique id of its variable; its internal constructor limits
 * creation to this assembly.
 */
namespace MasterModbus.Domain.Events
{
    using System;
    using Jalmenex.General;

    public sealed class VariableNameChangedEvent : DomainEvent
    {
        public string Name { get; }
        public Guid VariableUniqueId { get; }

        internal VariableNameChangedEvent(string name, Guid variableUniqueId)
        {
            this.Name = name;
            this.VariableUniqueId = variableUniqueId;
        }
    }
}
