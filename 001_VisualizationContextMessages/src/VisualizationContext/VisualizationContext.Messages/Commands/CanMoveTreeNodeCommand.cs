/*
 * Describes a proposed move of one tree node under a parent at an insertion position, in the same
 * shape as MoveTreeNodeCommand.
 */
using System;
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class CanMoveTreeNodeCommand : Command
    {
        public CanMoveTreeNodeCommand(Guid movingNodeUniqueId, Guid parentNodeUniqueId,int insertionPosition)
        {
            MovingNodeUniqueId = movingNodeUniqueId;
            ParentNodeUniqueId = parentNodeUniqueId;
            InsertionPosition = insertionPosition;
        }

        public Guid MovingNodeUniqueId { get; }
        public Guid ParentNodeUniqueId { get; }
        /// <summary>
        /// Unlike MoveTreeNodeCommand, there is no default of -1 here, so every caller must give a
        /// position.
        /// </summary>
        public int InsertionPosition { get; }
    }
}
