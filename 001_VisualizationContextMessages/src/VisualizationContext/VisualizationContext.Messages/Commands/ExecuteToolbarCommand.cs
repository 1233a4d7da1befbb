/*
 * Asks to run a toolbar command identified only by its unique id, with no node selection.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class ExecuteToolbarCommand : Command
    {
        public ExecuteToolbarCommand(Guid commandUniqueId)
        {
            CommandUniqueId = commandUniqueId;
        }

        public Guid CommandUniqueId { get; }
    }
}
