/*
 * Asks for an undo in the document identified by DocumentUId, mirroring RedoCommand.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class UndoCommand : Command
    {
        public UndoCommand(Guid documentUId)
        {
            DocumentUId = documentUId;

        }
        public Guid DocumentUId { get; }
    }
}
