/*
 * Writes a tree of tagged nodes to a BitWriter in the form FastReader reads back. StartNode writes
 * a tag, a type byte and the node's data, and increments the open-node count. The children follow,
 * and CloseNode then writes a zero tag of the same width, which ends the child list of the
 * innermost open node. CreateNode writes a node without children in one step, and CloseAll writes
 * end markers for all nodes still open, so nodes close in the reverse order of opening.
 */
using System;
using System.Collections.Generic;

namespace UniContainer {
  public class FastWriter<T> {
    /// <summary>
    /// Writes a leaf: the node and its end marker, one straight after the other.
    /// </summary>
    public void CreateNode(T tag, object data)
    {
      StartNode(tag, data);
      CloseNode();
    }

    public void CreateNode(T tag)
    {
      CreateNode(tag, null);
    }

    public void StartNode(T tag, object data)
    {
      // default(T) is refused as a tag because a zero tag marks the end of a child list.
      if (mEqualityComparer.Equals(tag, default(T))) {
        throw new ArgumentException("\"" + tag.ToString() + "\" is not valid value for node tag");
      }
      switch (mTagSize) {
        case 1:
          mWriter.Write((byte)mTagConverter.CreateUintFromTag(tag));
          break;
        case 2:
          mWriter.Write((ushort)mTagConverter.CreateUintFromTag(tag));
          break;
        case 4:
          mWriter.Write((uint)mTagConverter.CreateUintFromTag(tag));
          break;
        case 8:
          mWriter.Write((ulong)mTagConverter.CreateUintFromTag(tag));
          break;
      }

      // Null data is written as type None with no payload. Arrays are matched by their exact
      // element type, and their length goes into the type header before the elements.
      if (data == null) {
        __WriteDataType(new DataType(ValueType.None));
      }
      else if (data is Array) {
        var length = ((Array) data).Length;
        if (data is bool[]) {
          __WriteDataType(new DataType(ValueType.Bool, length));
          mWriter.Write((bool[]) data);
        }
        else if (data is byte[]) {
          __WriteDataType(new DataType(ValueType.UInt8, length));
          mWriter.Write((byte[]) data);
        }
        else if (data is sbyte[]) {
          __WriteDataType(new DataType(ValueType.Int8, length));
          mWriter.Write((sbyte[]) data);
        }
        else if (data is short[]) {
          __WriteDataType(new DataType(ValueType.Int16, length));
          mWriter.Write((short[]) data);
        }
        else if (data is ushort[]) {
          __WriteDataType(new DataType(ValueType.UInt16, length));
          mWriter.Write((ushort[]) data);
        }
        else if (data is int[]) {
          __WriteDataType(new DataType(ValueType.Int32, length));
          mWriter.Write((int[]) data);
        }
        else if (data is uint[]) {
          __WriteDataType(new DataType(ValueType.UInt32, length));
          mWriter.Write((uint[]) data);
        }
        else if (data is long[]) {
          __WriteDataType(new DataType(ValueType.Int64, length));
          mWriter.Write((long[]) data);
        }
        else if (data is ulong[]) {
          __WriteDataType(new DataType(ValueType.UInt64, length));
          mWriter.Write((ulong[]) data);
        }
        else if (data is float[]) {
          __WriteDataType(new DataType(ValueType.Float32, length));
          mWriter.Write((float[]) data);
        }
        else if (data is double[]) {
          __WriteDataType(new DataType(ValueType.Float64, length));
          mWriter.Write((double[]) data);
        }
        else if (data is string[]) {
          __WriteDataType(new DataType(ValueType.String, length));
          // Each string carries its own length, written after the element count that
          // __WriteDataType has already put out.
          mWriter.Write((string[]) data);
        }
        else {
          throw new ArgumentException("invalid data type: " + data.GetType().ToString());
        }
      }
      else {
        // Scalars are matched by runtime type. Any type not listed, such as decimal or char,
        // throws after the tag has been written but before the open-node count is incremented.
        if (data is bool) {
          __WriteDataType(new DataType(ValueType.Bool));
          mWriter.Write((bool) data);
        }
        else if (data is byte) {
          __WriteDataType(new DataType(ValueType.UInt8));
          mWriter.Write((byte) data);
        }
        else if (data is sbyte) {
          __WriteDataType(new DataType(ValueType.Int8));
          mWriter.Write((sbyte) data);
        }
        else if (data is short) {
          __WriteDataType(new DataType(ValueType.Int16));
          mWriter.Write((short) data);
        }
        else if (data is ushort) {
          __WriteDataType(new DataType(ValueType.UInt16));
          mWriter.Write((ushort) data);
        }
        else if (data is int) {
          __WriteDataType(new DataType(ValueType.Int32));
          mWriter.Write((int) data);
        }
        else if (data is uint) {
          __WriteDataType(new DataType(ValueType.UInt32));
          mWriter.Write((uint) data);
        }
        else if (data is long) {
          __WriteDataType(new DataType(ValueType.Int64));
          mWriter.Write((long) data);
        }
        else if (data is ulong) {
          __WriteDataType(new DataType(ValueType.UInt64));
          mWriter.Write((ulong) data);
        }
        else if (data is float) {
          __WriteDataType(new DataType(ValueType.Float32));
          mWriter.Write((float) data);
        }
        else if (data is double) {
          __WriteDataType(new DataType(ValueType.Float64));
          mWriter.Write((double) data);
        }
        else if (data is string) {
          __WriteDataType(new DataType(ValueType.String));
          mWriter.Write((string) data);
        }
        else {
          throw new ArgumentException("invalid data type: " + data.GetType().ToString());
        }
      }
      mNestingCounter++;
    }

    public void StartNode(T tag)
    {
      StartNode(tag, null);
    }

    /// <summary>
    /// Throws when no node is open; otherwise it ends the child list of the innermost open node
    /// with a zero tag of TagSize bytes.
    /// </summary>
    public void CloseNode()
    {
      if (mNestingCounter == 0) {
        throw new InvalidOperationException("no more open nodes");
      }
      mNestingCounter--;
      switch (mTagSize) {
        case 1:
          mWriter.Write((byte)0);
          break;
        case 2:
          mWriter.Write((ushort)0);
          break;
        case 4:
          mWriter.Write((uint)0);
          break;
        case 8:
          mWriter.Write((ulong)0);
          break;
      }
    }

    public FastWriter(ITagConverter<T> tagConverter, BitWriter writer)
    {
      if (writer == null) {
        throw new ArgumentNullException("writer");
      }
      if (tagConverter == null) {
        throw new ArgumentNullException("tagConverter");
      }
      mWriter = writer;
      mTagSize = tagConverter.TagSize;
      mTagConverter = tagConverter;
    }

    /// <summary>
    /// The type byte holds the ValueType with 0x80 added for arrays, and for arrays the 7-bit-group
    /// length follows it; an Int32 array of 3, for example, gives the Int32 type number with 0x80
    /// set, then 0x03.
    /// </summary>
    private void __WriteDataType(DataType dt)
    {
      var b = (byte) dt.ValueType;
      if (dt.IsArray) {
        b |= 0x80;
      }
      mWriter.Write(b);
      if (dt.IsArray) {
        mWriter.WriteLength(dt.ArrayLength);
      }
    }

    public void CloseAll()
    {
      while (mNestingCounter > 0) {
        CloseNode();
      }
    }

    private EqualityComparer<T> mEqualityComparer = EqualityComparer<T>.Default;
    private BitWriter mWriter;
    private int mNestingCounter;
    private int mTagSize;
    private ITagConverter<T> mTagConverter;
  }
}
