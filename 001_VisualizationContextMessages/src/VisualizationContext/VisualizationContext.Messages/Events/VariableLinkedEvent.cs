/*
 * Announces that a variable was linked to a target element at a path, with a binding direction.
 * Unlike most events here, this class is not sealed.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public class VariableLinkedEvent : Event
    {
        public VariableLinkedEvent(Guid variableUniqueId, Guid targetUniqueId, TargetPath targetPath,
            VariableBindingDirection bindingDirection = VariableBindingDirection.Read)
        {
            VariableUniqueId = variableUniqueId;
            TargetUniqueId = targetUniqueId;
            TargetPath = targetPath;
            BindingDirection = bindingDirection;
        }

        public Guid VariableUniqueId { get; }
        public Guid TargetUniqueId { get; }
        public TargetPath TargetPath { get; }
        public VariableBindingDirection BindingDirection { get; }

    }
}
