/*
 * Names the selected tree nodes a paste targets. The ids are copied into a new list, so a null
 * sequence throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class PasteFromClipboardCommand : Command
    {
        public PasteFromClipboardCommand(IEnumerable<Guid> selectedNodeUniqueIds)
        {
            SelectedNodeUniqueIds = selectedNodeUniqueIds.ToList();
        }

       public List<Guid> SelectedNodeUniqueIds { get; }
    }
}
