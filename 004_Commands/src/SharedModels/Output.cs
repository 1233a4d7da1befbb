/*
 * Output holds only a DataType and, unlike Input, has no name.
 */
using System;

namespace STContext.Messages
{
    public sealed class Output
    {
        public Output(DataType type)
        {
            Type = type;
        }

        public DataType Type { get; }
    }
}
