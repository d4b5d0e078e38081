/*
 * Reads the tree written by FastWriter one node at a time, without building it in memory. Each
 * node is a tag of TagSize bytes, then a type byte (ValueType in the low 7 bits, the high bit
 * marking an array), then an optional array length and the data, then the node's children, and
 * finally a tag equal to default(T) that ends its child list. Three flags track which parts of the
 * current node are still unread, so moving on skips unread data or whole subtrees. ReadNode
 * returns the next tag, ReadData returns its value, OpenNode enters its children, and CloseNode
 * leaves the opened node.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UniContainer {
  public class FastReader<T> {
    public FastReader(ITagConverter<T> tagConverter, BitReader reader)
    {
      if (reader == null) {
        throw new ArgumentNullException("reader");
      }
      if (tagConverter == null) {
        throw new ArgumentNullException("tagConverter");
      }
      mReader = reader;
      mTagConverter = tagConverter;
      mTagSize = tagConverter.TagSize;
    }

    /// <summary>
    /// Must follow a ReadNode that returned a tag. Any unread data of that node is skipped, and
    /// clearing the flag stops the next ReadNode or CloseNode from skipping the children that are
    /// about to be read.
    /// </summary>
    public void OpenNode()
    {
      if (!mSkipChildrenRequired) {
        throw new InvalidOperationException("read node first");
      }
      if (mSkipDataRequired) {
        __SkipData();
      }
      mSkipChildrenRequired = false;
    }

    /// <summary>
    /// If ReadNode has already reached the end marker, that marker is consumed and nothing more is
    /// read. Otherwise, unread data and the subtree of the last node read are skipped first. A
    /// second skip then reads past the remaining siblings, up to and including the end marker of
    /// the opened node.
    /// </summary>
    public void CloseNode()
    {
      if (mCloseRequired) {
        mCloseRequired = false;
        return;
      }
      if (mSkipDataRequired) {
        __SkipData();
      }
      if (mSkipChildrenRequired) {
        __SkipChildren();
      }
      mSkipChildrenRequired = true;
      __SkipChildren();
    }

    /// <summary>
    /// Returns default(T) at the end of the current child list and keeps returning it until
    /// CloseNode is called. If the previous node was read but never opened, its data and children
    /// are skipped first, so the stream is positioned on the next sibling.
    /// </summary>
    public T ReadNode()
    {
      if (mCloseRequired) {
        return default(T);
      }
      if (mSkipDataRequired) {
        __SkipData();
      }
      if (mSkipChildrenRequired) {
        __SkipChildren();
      }
      __ReadNodeData();

      if (mEqualityComparer.Equals(mNodeTag, default(T))) {
        mCloseRequired = true;
        return default(T);
      }
      mSkipDataRequired = true;
      mSkipChildrenRequired = true;
      return mNodeTag;
    }

    /// <summary>
    /// Needs unread data left by the last ReadNode. Once a value has been returned, a second call
    /// throws. A node without data returns null each time and stays marked, and the later skip only
    /// clears the flag.
    /// </summary>
    public object ReadData()
    {
      if (!mSkipDataRequired) {
        throw new InvalidOperationException("read node first");
      }
      if (mDataType.ValueType == ValueType.None) {
        return null;
      }
      __CheckCurrentDataType();
      mSkipDataRequired = false;
      if (mDataType.IsArray) {
        switch (mDataType.ValueType) {
          case ValueType.UInt8:
            return mReader.ReadUInt8Array(mDataType.ArrayLength);
          case ValueType.Int8:
            return mReader.ReadUInt8Array(mDataType.ArrayLength);
          case ValueType.UInt16:
            return mReader.ReadUInt16Array(mDataType.ArrayLength);
          case ValueType.Int16:
            return mReader.ReadInt16Array(mDataType.ArrayLength);
          case ValueType.UInt32:
            return mReader.ReadUInt32Array(mDataType.ArrayLength);
          case ValueType.Int32:
            return mReader.ReadInt32Array(mDataType.ArrayLength);
          case ValueType.UInt64:
            return mReader.ReadUInt64Array(mDataType.ArrayLength);
          case ValueType.Int64:
            return mReader.ReadInt64Array(mDataType.ArrayLength);
          case ValueType.Float32:
            return mReader.ReadFloat32Array(mDataType.ArrayLength);
          case ValueType.Float64:
            return mReader.ReadFloat64Array(mDataType.ArrayLength);
          case ValueType.String:
            return mReader.ReadStringArray(mDataType.ArrayLength);
          default:
            throw new InvalidOperationException("non-supported value type: " + mDataType.ValueType.ToString());
        }
      }
      else {
        switch (mDataType.ValueType) {
          case ValueType.UInt8:
            return mReader.ReadUInt8();
          case ValueType.Int8:
            return mReader.ReadInt8();
          case ValueType.UInt16:
            return mReader.ReadUInt16();
          case ValueType.Int16:
            return mReader.ReadInt16();
          case ValueType.UInt32:
            return mReader.ReadUInt32();
          case ValueType.Int32:
            return mReader.ReadInt32();
          case ValueType.UInt64:
            return mReader.ReadUInt64();
          case ValueType.Int64:
            return mReader.ReadInt64();
          case ValueType.Float32:
            return mReader.ReadFloat32();
          case ValueType.Float64:
            return mReader.ReadFloat64();
          case ValueType.String:
            return mReader.ReadString();
          default:
            throw new InvalidOperationException("non-supported value type: " + mDataType.ValueType.ToString());
        }
      }
    }

    /// <summary>
    /// Reads the tag as an unsigned integer of the converter's TagSize and converts it; any size
    /// other than 1, 2, 4 or 8 throws.
    /// </summary>
    private T __ReadTag()
    {
      switch (mTagSize) {
        case 1:
          return mTagConverter.CreateTagFromUint(mReader.ReadUInt8());
        case 2:
          return mTagConverter.CreateTagFromUint(mReader.ReadUInt16());
        case 4:
          return mTagConverter.CreateTagFromUint(mReader.ReadUInt32());
        case 8:
          return mTagConverter.CreateTagFromUint(mReader.ReadUInt64());
        default:
          throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// An end marker has no type byte after it, so it leaves the data type Empty. For a fixed-size
    /// array, the element count is limited so that its byte size fits in an int; with 8-byte
    /// elements at most 268435455 elements pass.
    /// </summary>
    private void __ReadNodeData()
    {
      if (mSkipDataRequired) {
        __SkipData();
      }
      mNodeTag = __ReadTag();
      if (mEqualityComparer.Equals(mNodeTag, default(T))) {
        mDataType = DataType.Empty;
        return;
      }
      var b = mReader.ReadUInt8();
      mDataType.ValueType = (ValueType) (b & 0x7F);
      mDataType.IsArray = (b & 0x80) != 0;
      if (mDataType.IsArray) {
        var length = mReader.ReadLength();
        if (length < 0 || length > int.MaxValue) {
          throw new InvalidDataException("invalid array length: " + length.ToString());
        }
        mDataType.ArrayLength = (int) length;
      }
      if (!mDataType.ValueType.IsValid()) {
        throw new InvalidDataException("invalid data type: " + mDataType.ValueType.ToString());
      }
      if (mDataType.IsArray && mDataType.ValueType.HasFixedDataSize()) {
        var size = mDataType.ValueType.DataSize();
        if (size > 0 && mDataType.ArrayLength > int.MaxValue / size) {
          throw new InvalidDataException("invalid array length: " + mDataType.ArrayLength.ToString());
        }
      }
      mSkipDataRequired = true;
    }

    private void __SkipData()
    {
      if (!mSkipDataRequired) {
        throw new InvalidOperationException("data already read");
      }
      if (mDataType.ValueType == ValueType.None) {
        mSkipDataRequired = false;
        return;
      }
      __CheckCurrentDataType();
      if (mDataType.IsArray) {
        __SkipValues(mDataType.ValueType, mDataType.ArrayLength);
      }
      else {
        __SkipValues(mDataType.ValueType, 1);
      }
      mSkipDataRequired = false;
    }

    /// <summary>
    /// String values each carry a length prefix and are skipped one by one. Other types skip count
    /// times their fixed size, so 10 Int32 values skip 40 bytes.
    /// </summary>
    private void __SkipValues(ValueType valueType, int count)
    {
      if (valueType == ValueType.String) {
        for (var i = 0; i < count; i++) {
          var length = mReader.ReadLength();
          mReader.SkipBytes(length);
        }
      }
      else {
        mReader.SkipBytes(valueType.DataSize() * count);
      }
    }

    /// <summary>
    /// Skips through the end marker of the current node by counting depth: every nonzero tag opens
    /// one more level and every end marker closes one. For a node holding A, which in turn holds B,
    /// it reads A (depth 2), B (3), end (2), end (1), end (0), and stops there.
    /// </summary>
    private void __SkipChildren()
    {
      if (mSkipDataRequired) {
        __SkipData();
      }
      if (!mSkipChildrenRequired) {
        throw new InvalidOperationException("no more children");
      }
      var nest = 1;
      do {
        __ReadNodeData();
        if (mEqualityComparer.Equals(mNodeTag, default(T))) {
          if (--nest == 0) {
            break;
          }
        }
        else {
          ++nest;
          __SkipData();
        }
      } while (true);
      mSkipChildrenRequired = false;
      mSkipDataRequired = false;
      mCloseRequired = false;
    }

    private void __CheckCurrentDataType()
    {
      if (!mDataType.ValueType.IsValid()) {
        throw new InvalidOperationException("invalid data type of node: " + (int) mDataType.ValueType);
      }
    }

    private BitReader mReader;
    private T mNodeTag;
    private DataType mDataType = DataType.Empty;
    private EqualityComparer<T> mEqualityComparer = EqualityComparer<T>.Default;
    private bool mCloseRequired;
    private bool mSkipChildrenRequired;
    private bool mSkipDataRequired;
    private int mTagSize;
    private ITagConverter<T> mTagConverter;
  }
}
