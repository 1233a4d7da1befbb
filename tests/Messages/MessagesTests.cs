/*
 * Checks two message helpers. ElementPropertyPathChangedEvent joins the path parts with whatever
 * separator GetTargetPath is given. TreeNodeRemoved.FromRoot uses Guid.Empty as the parent, while
 * FromParent keeps both the node and parent ids.
 */
using System;
using VisualizationContext.Messages;
using VisualizationContext.Messages.Events;
using Xunit;

namespace Tests.Messages
{
    public class MessagesTests
    {
        [Fact]
        public void ElementPropertyPathJoinsItsPartsWithTheSeparator()
        {
            var ev = new ElementPropertyPathChangedEvent(Guid.NewGuid(), new TargetPath("Screen", "Button", "Text"));

            Assert.Equal("Screen.Button.Text", ev.GetTargetPath("."));
        }

        [Fact]
        public void TreeNodeRemovedFromRootHasNoParent()
        {
            var node = Guid.NewGuid();
            var parent = Guid.NewGuid();

            Assert.Equal(Guid.Empty, TreeNodeRemoved.FromRoot(node).ParentUniqueId);
            var fromParent = TreeNodeRemoved.FromParent(node, parent);
            Assert.Equal(parent, fromParent.ParentUniqueId);
            Assert.Equal(node, fromParent.RemovingTreeNodeUniqueId);
        }
    }
}
