/*
 * Result of a create command: the new Function plus an editor object typed only as object, which
 * receivers must cast.
 */
using STContext.Messages;
using CommandProcessor;

namespace STContext.Messages.CommandResults
{
    public class CreateFunctionResult : CommandResult
    {
        public CreateFunctionResult(Function function, object editor)
        {
            Function = function;
            Editor = editor;
        }

        public Function Function { get; }

        public object Editor { get; }
    }
}
