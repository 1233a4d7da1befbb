/*
 * Names the selected nodes to remove. The ids are copied into a list but exposed only as
 * IEnumerable, so the property offers no add or remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class RemoveNodeFromTreeCommand : Command
    {
        public RemoveNodeFromTreeCommand(IEnumerable<Guid> selectedNodeUniqueIds)
        {
            SelectedNodeUniqueIds = selectedNodeUniqueIds.ToList();
        }

        public IEnumerable<Guid> SelectedNodeUniqueIds { get; }
    }
}
