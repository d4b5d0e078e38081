/*
 * Packs the first four bytes of Guid.ToByteArray into an Int32, lowest byte first.
 */
using System;

namespace CALLEREX
{
    public static class GuidExtensions
    {
        public static Int32 First4Bytes(this Guid guid)
        {
            var arr = guid.ToByteArray();
            return arr[0] | (arr[1] << 8) | (arr[2] << 16) | (arr[3] << 24);
        }
    };
}
