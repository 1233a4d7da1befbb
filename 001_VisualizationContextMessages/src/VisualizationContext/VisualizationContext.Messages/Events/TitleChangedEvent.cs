/*
 * Announces a new title for an element. A null title is rejected with ArgumentNullException at
 * construction.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public sealed class TitleChangedEvent : Event
    {
        public TitleChangedEvent(Guid elementId, string title)
        {
            ElementId = elementId;
            Title = title ?? throw new ArgumentNullException(nameof(title));
        }

        public Guid ElementId { get; }

        public string Title { get; }
    }
}
