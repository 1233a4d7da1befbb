/*
 * Enum of data types with explicit numeric values; since None is 0, default(DataType) is None.
 */
using System;

namespace STContext.Messages
{
    public enum DataType
    {
        None = 0,
        Boolean = 1,
        UdInt = 2,
        Real = 3,
        Array = 4
    }
}
