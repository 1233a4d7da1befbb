/*
 * Command result holding the FunctionUsage records found for a function.
 */
using STContext.Messages;
using CommandProcessor;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages.CommandResults
{
    public class GetFunctionUsagesResult : CommandResult
    {
        public GetFunctionUsagesResult(IEnumerable<FunctionUsage> usages)
        {
            // ToArray copies the sequence once, so Usages is a fixed snapshot.
            Usages = usages.ToArray();
        }

        public FunctionUsage[] Usages { get; }
    }
}
