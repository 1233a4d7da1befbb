/*
 * Command result carrying compiled functions as a CompiledFunction array.
 */
using CommandProcessor;
using System.Collections.Generic;
using System.Linq;
using STContext.Messages;

namespace STContext.Messages.CommandResults
{
    public class CompileAllFunctionsResult : CommandResult
    {
        public CompileAllFunctionsResult(IEnumerable<CompiledFunction> functions)
        {
            // ToArray copies the sequence once, so Functions stays fixed even if the source
            // changes later.
            Functions = functions.ToArray();
        }

        public CompiledFunction[] Functions { get; }
    }
}
