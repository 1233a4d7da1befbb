/*
 * Announces whether redo history is available for the document identified by DocumentUniqueId. The
 * flag precedes the id in the constructor.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public sealed class AvailabilityOfChangeHistoryToRedoEvent : Event
    {
        public AvailabilityOfChangeHistoryToRedoEvent(bool isAvailable,Guid documentUniqueId)
        {
            IsAvailable = isAvailable;
            DocumentUniqueId = documentUniqueId;
        }

        public bool IsAvailable { get; }
        public Guid DocumentUniqueId { get; }
    }
}
