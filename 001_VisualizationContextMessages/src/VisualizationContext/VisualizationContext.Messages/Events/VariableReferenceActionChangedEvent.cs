/*
 * Announces a changed binding direction for a variable's link to a target. Unlike
 * VariableLinkedEvent, the direction comes before the target id in the constructor.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public sealed class VariableReferenceActionChangedEvent : Event
    {
        public VariableReferenceActionChangedEvent(Guid variableUniqueId, VariableBindingDirection bindingDirection,
            Guid targetUniqueId)
        {
            VariableUniqueId = variableUniqueId;
            BindingDirection = bindingDirection;
            TargetUniqueId = targetUniqueId;
        }

        public Guid VariableUniqueId { get; }
        public VariableBindingDirection BindingDirection { get; }
        public Guid TargetUniqueId { get; }
    }
}
