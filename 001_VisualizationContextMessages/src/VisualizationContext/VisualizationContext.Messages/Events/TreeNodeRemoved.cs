/*
 * Announces a node removed from the tree. The constructor is private, so instances come only from
 * FromRoot or FromParent.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public sealed class TreeNodeRemoved : Event
    {
        private TreeNodeRemoved(Guid removingNodeUniqueId,Guid parentUniqueId)
        {
            ParentUniqueId = parentUniqueId;
            RemovingTreeNodeUniqueId = removingNodeUniqueId;
        }

        public Guid ParentUniqueId { get;  }

        public Guid RemovingTreeNodeUniqueId { get; }

        public static TreeNodeRemoved FromRoot(Guid removingNodeUniqueId)
        {
            // A root node has no parent, so Guid.Empty fills the parent id. FromParent given
            // Guid.Empty yields an identical event.
            return new TreeNodeRemoved(removingNodeUniqueId,Guid.Empty);
        }

        public static TreeNodeRemoved FromParent(Guid removingNodeUniqueId,Guid parentUniqueId)
        {
            return new TreeNodeRemoved(removingNodeUniqueId, parentUniqueId);
        }
    }
}
