/*
 * Asks to run one command, identified by its id, against a set of tree nodes. The node ids are
 * copied into a list exposed as an ICollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class ExecuteNodeCommand : Command
    {
        public ExecuteNodeCommand(Guid commandUniqueId, IEnumerable<Guid> treeNodeUniqueIds)
        {
            CommandUniqueId = commandUniqueId;
            TreeNodeUniqueIds = treeNodeUniqueIds.ToList();
        }

        public Guid CommandUniqueId { get; }
        
        public ICollection<Guid> TreeNodeUniqueIds { get; }
    }
}
