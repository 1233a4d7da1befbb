/*
 * Event telling whether undo is now available for one function: FunctionId names it, IsAvailable
 * gives the new state.
 */
using STContext.Messages;
using CommandProcessor;
using System;

namespace STContext.Messages.Events
{
    public class AvailabilityOfUndoChangedEvent : Event
    {
        public AvailabilityOfUndoChangedEvent(Guid functionId, bool isAvailable)
        {
            FunctionId = functionId;
            IsAvailable = isAvailable;
        }

        public Guid FunctionId { get; }

        public bool IsAvailable { get; }
    }
}
