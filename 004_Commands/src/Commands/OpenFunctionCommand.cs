/*
 * Command naming by Guid the function to open; it carries nothing else.
 */
using STContext.Messages;
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class OpenFunctionCommand : Command
    {
        public OpenFunctionCommand(Guid functionId)
        {
            FunctionId = functionId;
        }

        public Guid FunctionId { get; }
    }
}
