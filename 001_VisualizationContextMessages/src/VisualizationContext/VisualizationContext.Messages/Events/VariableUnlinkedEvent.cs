/*
 * Announces that a variable's link to a target was removed, identified only by the variable and
 * target ids.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public class VariableUnlinkedEvent : Event
    {
        public VariableUnlinkedEvent(Guid variableUniqueId, Guid targetUniqueId)
        {
            VariableUniqueId = variableUniqueId;
            TargetUniqueId = targetUniqueId;
        }
        public Guid VariableUniqueId { get; }
        public Guid TargetUniqueId { get; }
    }
}
