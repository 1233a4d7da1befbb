/*
 * Command naming by Guid the function to remove; it carries nothing else.
 */
using STContext.Messages;
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class RemoveFunctionCommand : Command
    {
        public RemoveFunctionCommand(Guid functionId)
        {
            FunctionId = functionId;
        }

        public Guid FunctionId { get; }
    }
}
