/*
 * Parameterless command; it carries no data, not even a function id.
 */
using STContext.Messages;
using CommandProcessor;

namespace STContext.Messages.Commands
{
    public class CreateFunctionCommand : Command
    {
        public CreateFunctionCommand()
        {
        }
    }
}
