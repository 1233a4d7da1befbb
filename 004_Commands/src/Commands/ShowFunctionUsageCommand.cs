/*
 * Command pairing one FunctionUsage with an editor object typed only as object, so the receiver
 * must cast it.
 */
using STContext.Messages;
using CommandProcessor;

namespace STContext.Messages.Commands
{
    public class ShowFunctionUsageCommand : Command
    {
        public ShowFunctionUsageCommand(FunctionUsage usage, object editor)
        {
            Editor = editor;
            Usage = usage;
        }

        public object Editor { get; }

        public FunctionUsage Usage { get; }
    }
}
