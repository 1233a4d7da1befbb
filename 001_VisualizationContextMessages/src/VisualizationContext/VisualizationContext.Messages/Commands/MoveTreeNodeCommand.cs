/*
 * Asks to move one tree node under a parent node at an insertion position.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class MoveTreeNodeCommand : Command
    {
        public MoveTreeNodeCommand(
            Guid movingNodeUniqueId, Guid parentNodeUniqueId,int insertionPosition = -1)
        {
            MovingNodeUniqueId = movingNodeUniqueId;
            ParentNodeUniqueId = parentNodeUniqueId;
            InsertionPosition = insertionPosition;
        }

        public Guid MovingNodeUniqueId { get; }
        
        public Guid ParentNodeUniqueId { get; }
        
        public int InsertionPosition { get; }
    }

    
}
