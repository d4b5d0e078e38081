/*
 * Supplies per-type facts used when reading nodes: the byte size of a fixed-size value, whether a
 * type number is in range, and whether that type has a fixed size at all.
 */
using System;

namespace UniContainer {
  public static class ValueTypeExtensions {
    public static int DataSize(this ValueType valueType)
    {
      var i = (int) valueType;
      if (i >= __DataSizes.Length) {
        throw new ArgumentException("invalid value type", "valueType");
      }
      return __DataSizes[i];
    }

    /// <summary>
    /// Accepts 0 to 12, which is one more than the size table covers, so type 12 is valid even
    /// though HasFixedDataSize is false for it and DataSize throws.
    /// </summary>
    public static bool IsValid(this ValueType valueType)
    {
      return ((int) valueType >= 0) && ((int) valueType <= 12);
    }

    public static bool HasFixedDataSize(this ValueType valueType)
    {
      return ((int) valueType < __DataSizes.Length);
    }

    /// <summary>
    /// Indexed by the numeric ValueType; the 0 for None means such a value takes no bytes.
    /// </summary>
    private static readonly int[] __DataSizes = {
                                                      0, //ValueType.None
                                                      1, //ValueType.Bool
                                                      1, //ValueType.UInt8
                                                      1, //ValueType.Int8
                                                      2, //ValueType.UInt16
                                                      2, //ValueType.Int16
                                                      4, //ValueType.UInt32
                                                      4, //ValueType.Int32
                                                      8, //ValueType.UInt64
                                                      8, //ValueType.Int64
                                                      4, //ValueType.Float32
                                                      8, //ValueType.Float64
                                                  };
  }
}
