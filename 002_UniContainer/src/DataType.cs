/*
 * Describes a node's value as a ValueType plus an optional array flag and element count, and maps
 * each ValueType to its size in bytes so FastReader can skip values without decoding them.
 */
using System;

namespace UniContainer
{
    public struct DataType
    {
        /// <summary>
        /// DataType is a mutable struct, so assigning Empty copies it and later changes to the copy
        /// do not alter Empty.
        /// </summary>
        public static readonly DataType Empty = new DataType()
        {
            ValueType = ValueType.None,
            IsArray = false,
            ArrayLength = 0
        };

        public ValueType ValueType { get; set; }
        public bool IsArray { get; set; }
        public int ArrayLength { get; set; }

        public DataType(ValueType valueType)
        {
            this.ValueType = valueType;
            this.IsArray = false;
            ArrayLength = 0;
        }

        public DataType(ValueType valueType, int length)
        {
            this.ValueType = valueType;
            this.IsArray = true;
            this.ArrayLength = length;
        }
    }

    public static class ValueTypeExtensions
    {
        /// <summary>
        /// Indexed by the numeric value of a ValueType; values at or past the table's twelve
        /// entries have no fixed size.
        /// </summary>
        private static readonly int[] __DataSizes = new[] {0, 1, 1, 1, 2, 2, 4, 4, 8, 8, 4, 8};

        public static int DataSize(this ValueType valueType)
        {
            int index = (int) valueType;
            if (index >= __DataSizes.Length)
            {
                throw new ArgumentException("invalid value type", "valueType");
            }
            return __DataSizes[index];
        }

        /// <summary>
        /// Accepts 0 through 12, so 12 is valid even though it lies past the size table, where
        /// DataSize throws and HasFixedDataSize returns false.
        /// </summary>
        public static bool IsValid(this ValueType valueType)
        {
            return (int) valueType >= 0 && (int) valueType <= 12;
        }

        public static bool HasFixedDataSize(this ValueType valueType)
        {
            return (int) valueType < __DataSizes.Length;
        }
    }
}
