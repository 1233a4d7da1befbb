/*
 * Announces that an element was selected in a document, carrying its id, title and a property
 * object.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public sealed class ElementSelectedEvent : Event
    {
        public Guid ElementUniqueId { get; }
        public Guid DocumentUniqueId { get; }

        public string Title { get; }

        public object ElementProperty { get; }

        public ElementSelectedEvent(Guid uniqueId, string title,object elementProperty,Guid documentUniqueId)
        {
            ElementUniqueId = uniqueId;
            Title = title;
            // Only the property object is null-checked; a null title is accepted.
            ElementProperty = elementProperty ?? throw new ArgumentNullException(nameof(elementProperty));
            DocumentUniqueId = documentUniqueId;
        }
    }
}
