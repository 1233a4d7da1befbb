/*
 * Announces a new editor scale for one document, using the same argument order as
 * SetEditorScaleCommand: scale first, then document id.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public sealed class EditorScaleChangedEvent : Event
    {
        public EditorScaleChangedEvent(float scaleValue,Guid documentUniqueId)
        {
            ScaleValue = scaleValue;
            DocumentUniqueId = documentUniqueId;
        }

        public float ScaleValue { get; }
        public Guid DocumentUniqueId { get; }
    }
}
