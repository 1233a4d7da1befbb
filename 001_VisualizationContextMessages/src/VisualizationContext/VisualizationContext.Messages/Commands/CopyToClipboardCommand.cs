/*
 * Names the selected tree nodes to copy. The ids are snapshotted into a new list, and a null
 * sequence makes ToList throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class CopyToClipboardCommand : Command
    {
        public CopyToClipboardCommand(IEnumerable<Guid> selectedNodeUniqueIds)
        {
            SelectedNodeUniqueIds = selectedNodeUniqueIds.ToList();
        }

        public List<Guid> SelectedNodeUniqueIds { get; }
    }
}
