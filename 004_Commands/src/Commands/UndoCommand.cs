/*
 * Sealed command naming the function for an undo; the functionUId argument is stored as
 * FunctionId.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public sealed class UndoCommand : Command
    {
        public UndoCommand(Guid functionUId)
        {
            FunctionId = functionUId;
        }

        public Guid FunctionId { get; }
    }
}
