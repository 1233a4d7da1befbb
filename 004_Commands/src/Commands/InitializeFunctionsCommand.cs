/*
 * Command carrying a set of Function models as an array.
 */
using STContext.Messages;
using CommandProcessor;

namespace STContext.Messages.Commands
{
    public class InitializeFunctionsCommand : Command
    {
        public InitializeFunctionsCommand(Function[] functions)
        {
            // The array is stored as given, not copied.
            Functions = functions;
        }

        public Function[] Functions { get; }
    }
}
