/*
 * Command naming by Guid the function to analyze; it carries no other data.
 */
using STContext.Messages;
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class AnalizeFunctionCommand : Command
    {
        public AnalizeFunctionCommand(Guid functionId)
        {
            FunctionId = functionId;
        }

        public Guid FunctionId { get; }
    }
}
