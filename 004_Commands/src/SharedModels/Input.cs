/*
 * Immutable description of one function input: its DataType and its name.
 */
using System;

namespace STContext.Messages
{
    public sealed class Input
    {
        public Input(DataType type, String name)
        {
            Type = type;
            Name = name;
        }

        public DataType Type { get; }

        public String Name { get; }
    }
}
