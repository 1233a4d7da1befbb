/*
 * Build request with no parameters; its type alone identifies it.
 */
using CommandProcessor;

namespace VisualizationContext.Messages.Commands
{
    public sealed class BuildCommand : Command
    {
    }
}
