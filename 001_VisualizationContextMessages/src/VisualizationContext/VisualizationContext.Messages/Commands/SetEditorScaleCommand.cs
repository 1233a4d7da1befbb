/*
 * Asks to set the editor scale of one document. The constructor takes the scale value before the
 * document id.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class SetEditorScaleCommand : Command
    {
        public SetEditorScaleCommand(float value,Guid documentUniqueId)
        {
            ScaleValue = value;
            DocumentUniqueId = documentUniqueId;
        }

        public float ScaleValue { get; }
        public Guid DocumentUniqueId { get; }
    }
}
