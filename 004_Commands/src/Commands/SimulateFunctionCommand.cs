/*
 * Command naming a function by Guid and passing a byte array as Stack.
 */
using STContext.Messages;
using CommandProcessor;
using System;

namespace STContext.Messages.Commands
{
    public class SimulateFunctionCommand : Command
    {
        public SimulateFunctionCommand(Guid functionId, Byte[] stack)
        {
            FunctionId = functionId;
            // Stored by reference; the array is not copied.
            Stack = stack;
        }

        public Guid FunctionId { get; }

        public Byte[] Stack { get; }
    }
}
