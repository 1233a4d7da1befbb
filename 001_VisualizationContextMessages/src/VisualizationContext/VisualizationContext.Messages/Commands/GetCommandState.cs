/*
 * Asks whether a command is enabled for the given nodes. Unlike its siblings, its name lacks the
 * Command suffix, and node ids are copied into a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class GetCommandState : Command
    {
        public GetCommandState(Guid commandUniqueId, IEnumerable<Guid> nodeUniqueIds)
        {
            CommandUniqueId = commandUniqueId;
            NodeUniqueIds = nodeUniqueIds.ToList();
        }

        public Guid CommandUniqueId { get; }

        public List<Guid> NodeUniqueIds { get; }
    }
}
