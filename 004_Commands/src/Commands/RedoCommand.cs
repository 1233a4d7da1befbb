/*
 * Sealed command naming the function for a redo; the functionUId argument is stored as FunctionId.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public sealed class RedoCommand : Command
    {
        public RedoCommand(Guid functionUId)
        {
            FunctionId = functionUId;
        }

        public Guid FunctionId { get; }
    }
}
