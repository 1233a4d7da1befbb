/*
 * Asks for a redo in the document identified by DocumentUId.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class RedoCommand : Command
    {
        public RedoCommand(Guid documentUId)
        {
            DocumentUId = documentUId;

        }
        public Guid DocumentUId { get; }
    }
}
