/*
 * Carries a yes-or-no answer about whether a tree node move is permitted, as a command result.
 */
using CommandProcessor;

namespace VisualizationContext.Messages.CommandResults
{
    public sealed class CanMoveTreeNodeResult : CommandResult
    {
        public CanMoveTreeNodeResult(bool isPermitted)
        {
            IsPermitted = isPermitted;
        }

        public bool IsPermitted { get; }
    
    }
}
