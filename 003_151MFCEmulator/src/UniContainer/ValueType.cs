/*
 * Lists the value kinds a container holds, from bool through 64-bit numbers to strings.
 */
using System;

namespace UniContainer
{
    public enum ValueType
    {
        None = 0,
        Bool,
        UInt8, Int8,
        UInt16, Int16,
        UInt32, Int32,
        UInt64, Int64,
        Float32, Float64,
        String
    }
}
