/*
 * Immutable holder of a compiled function: its Guid, the PCode bytes, a ProgramNetIndex and a
 * UsedStackDepth.
 */
using System;

namespace STContext.Messages
{
    public sealed class CompiledFunction
    {
        public CompiledFunction(Guid functionId, byte[] pCode, int programNetIndex, int usedStackDepth)
        {
            FunctionId = functionId;
            // Only the reference is read-only; the byte array contents can still be changed by
            // anyone holding it.
            PCode = pCode;
            ProgramNetIndex = programNetIndex;
            UsedStackDepth = usedStackDepth;
        }

        public Guid FunctionId { get; }

        public byte[] PCode { get; }

        public int ProgramNetIndex { get; }

        public int UsedStackDepth { get; }
    }
}
