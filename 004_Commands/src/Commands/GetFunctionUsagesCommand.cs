/*
 * Command asking for the usages of one function by Guid; the matching result type holds
 * FunctionUsage records.
 */
using STContext.Messages;
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class GetFunctionUsagesCommand : Command
    {
        public GetFunctionUsagesCommand(Guid functionId)
        {
            FunctionId = functionId;
        }

        public Guid FunctionId { get; }
    }
}
