/*
 * Immutable model of a function: Guid id, typed inputs, one output type, a name and its source
 * text.
 */
using System;

namespace STContext.Messages
{
    public sealed class Function
    {
        public Function(Guid id, Input[] inputs, Output output, String name, String sourceCode)
        {
            Id = id;
            // The property is get-only, but the Inputs array itself is shared and can still be
            // changed.
            Inputs = inputs;
            Output = output;
            Name = name;
            SourceCode = sourceCode;
        }

        public Guid Id { get; }

        public Input[] Inputs { get; }

        public Output Output { get; }

        public String Name { get; }

        public String SourceCode { get; }
    }
}
