/*
 * Domain event carrying a comment and the unique id of its variable; its internal constructor
 * limits creation to this assembly.
 */
namespace MasterModbus.Domain.Events
{
    using System;
    using Jalmenex.General;

    public sealed class VariableCommentChangedEvent : DomainEvent
    {
        public string Comment { get; }
        public Guid VariableUniqueId { get; }

        internal VariableCommentChangedEvent(string comment, Guid variableUniqueId)
        {
            this.Comment = comment;
            this.VariableUniqueId = variableUniqueId;
        }
    }
}
