/*
 * Announces a node added to the tree, carrying its full NodeDescription and its parent's id. The
 * node comes before the parent in the constructor.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public sealed class TreeNodeAdded : Event
    {
        public TreeNodeAdded(
            NodeDescription addingNode, Guid parentUniqueId)
        {
            ParentUniqueId = parentUniqueId;
            AddingNode = addingNode;
        }

        public Guid ParentUniqueId { get; }

        public NodeDescription AddingNode { get; }
    }
}
