/*
 * Parameterless command; unlike most commands here, it names no function id.
 */
using STContext.Messages;
using CommandProcessor;

namespace STContext.Messages.Commands
{
    public class CompileAllFunctionsCommand : Command
    {
        public CompileAllFunctionsCommand()
        {
        }
    }
}
