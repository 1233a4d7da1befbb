/*
 * Error result that lists function ids as Guids.
 */
using CommandProcessor;
using System;

namespace STContext.Messages.CommandResults
{
    public class FunctionUsedErrorResult : CommandResult
    {
        public FunctionUsedErrorResult(Guid[] functionsIds)
        {
            // The caller's array is stored as given; no copy is made.
            FunctionsIds = functionsIds;
        }

        public readonly Guid[] FunctionsIds;
    }
}
