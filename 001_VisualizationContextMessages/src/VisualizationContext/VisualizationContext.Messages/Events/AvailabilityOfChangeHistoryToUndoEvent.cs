/*
 * Announces whether undo history is available for the document identified by DocumentUniqueId. The
 * flag precedes the id in the constructor.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public sealed class AvailabilityOfChangeHistoryToUndoEvent : Event
    {
        public AvailabilityOfChangeHistoryToUndoEvent(bool isAvailable,Guid documentUniqueId)
        {
            IsAvailable = isAvailable;
            DocumentUniqueId = documentUniqueId;

        }
        public bool IsAvailable { get; }
        public Guid DocumentUniqueId { get; }

    }
}
