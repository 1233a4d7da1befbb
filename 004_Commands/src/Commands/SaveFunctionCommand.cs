/*
 * Command naming by Guid the function to save; it carries nothing else.
 */
using STContext.Messages;
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class SaveFunctionCommand : Command
    {
        public SaveFunctionCommand(Guid functionId)
        {
            FunctionId = functionId;
        }

        public Guid FunctionId { get; }
    }
}
