/*
 * Tells whether a queried command is enabled, as a command result.
 */
using CommandProcessor;

namespace VisualizationContext.Messages.CommandResults
{
    public sealed class GetCommandStateResult : CommandResult
    {
        public GetCommandStateResult(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; }
    }
}
