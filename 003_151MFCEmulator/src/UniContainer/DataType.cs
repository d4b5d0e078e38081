/*
 * Describes the payload of a node as an element type plus, for arrays, an element count; Empty
 * stands for a node that carries no data.
 */
namespace UniContainer {
  public struct DataType {
    public DataType(ValueType valueType) {
      ValueType = valueType;
      IsArray = false;
      ArrayLength = 0;
    }

    /// <summary>
    /// Marks the type as an array holding length elements.
    /// </summary>
    public DataType(ValueType valueType, int length) {
      ValueType = valueType;
      IsArray = true;
      ArrayLength = length;
    }

    public static readonly DataType Empty = new DataType {
        ValueType = ValueType.None,
        IsArray = false,
        ArrayLength = 0,
    };

    public ValueType ValueType { get; set; }
    public bool IsArray { get; set; }
    public int ArrayLength { get; set; }
  }
}
