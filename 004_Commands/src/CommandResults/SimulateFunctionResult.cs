/*
 * Result of simulating a function: the function's Guid and a byte array exposed as Stack.
 */
using STContext.Messages;
using CommandProcessor;
using System;

namespace STContext.Messages.CommandResults
{
    public class SimulateFunctionResult : CommandResult
    {
        public SimulateFunctionResult(Guid functionId, Byte[] stack)
        {
            FunctionId = functionId;
            // The array is kept by reference, so later changes by the caller show through.
            Stack = stack;
        }

        public Guid FunctionId { get; }

        public Byte[] Stack { get; }
    }
}
