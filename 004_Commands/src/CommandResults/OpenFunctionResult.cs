/*
 * Result of opening a function: its Guid plus an editor object typed only as object, so receivers
 * must cast it.
 */
using STContext.Messages;
using CommandProcessor;
using System;

namespace STContext.Messages.CommandResults
{
    public class OpenFunctionResult : CommandResult
    {
        public OpenFunctionResult(Guid functionId, object editor)
        {
            FunctionId = functionId;
            Editor = editor;
        }

        public Guid FunctionId { get; }

        public object Editor { get; }
    }
}
