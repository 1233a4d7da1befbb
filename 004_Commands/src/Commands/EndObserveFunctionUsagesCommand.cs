/*
 * Command asking to end observing usages of one function, named by its Guid.
 */
using STContext.Messages;
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class EndObserveFunctionUsagesCommand : Command
    {
        public EndObserveFunctionUsagesCommand(Guid functionId)
        {
            FunctionId = functionId;
        }

        public Guid FunctionId { get; }
    }
}
