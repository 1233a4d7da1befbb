/*
 * Command asking to begin observing usages of one function, named by Guid;
 * EndObserveFunctionUsagesCommand carries the same kind of id.
 */
using STContext.Messages;
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class BeginObserveFunctionUsagesCommand : Command
    {
        public BeginObserveFunctionUsagesCommand(Guid functionId)
        {
            FunctionId = functionId;
        }

        public Guid FunctionId { get; }
    }
}
