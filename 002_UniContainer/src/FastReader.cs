/*
 * Walks a stream of nested, tagged nodes one node at a time and can skip any part it does not
 * read. Each node is a tag of TagSize bytes turned into T by the tag converter, then a type byte,
 * an element count for arrays, the data, the child nodes, and finally a tag equal to default(T)
 * that ends the child list. Callers use ReadNode to get the next sibling, ReadData to take its
 * value, OpenNode to descend into its children and CloseNode to leave the current level. Three
 * flags remember which parts of the current node are still unconsumed, so each call can skip them
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UniContainer
{
    public class FastReader<T>
    {
        private BitReader mReader;
        /// <summary>
        /// Header of the node last read by __ReadNodeData; ArrayLength keeps its previous value for
        /// non-array nodes and is only used when IsArray is set.
        /// </summary>
        private DataType mDataType = DataType.Empty;
        private T mNodeTag;
        /// <summary>
        /// Set when ReadNode has consumed the end marker of the current level; ReadNode then keeps
        /// returning default(T) until CloseNode clears it.
        /// </summary>
        private bool mCloseRequired;
        /// <summary>
        /// Set while the current node's children and end marker have been neither consumed nor
        /// opened.
        /// </summary>
        private bool mSkipChildrenRequired;
        /// <summary>
        /// Set while the current node's header has been read but its data has not yet been read or
        /// skipped.
        /// </summary>
        private bool mSkipDataRequired;
        private int mTagSize;
        private ITagConverter<T> mTagConverter;
        private IEqualityComparer<T> mEqualityComparer = EqualityComparer<T>.Default;

        public FastReader(ITagConverter<T> tagConverter, BitReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            if (tagConverter == null) throw new ArgumentNullException("tagConverter");
            this.mReader = reader;
            this.mTagConverter = tagConverter;
            mTagSize = tagConverter.TagSize;
        }

        /// <summary>
        /// Descends into the node last returned by ReadNode, skipping its data if ReadData was not
        /// called; afterwards ReadNode yields its first child. Calling it twice, or before
        /// ReadNode, throws.
        /// </summary>
        public void OpenNode()
        {
            if (!mSkipChildrenRequired)
            {
                throw new InvalidOperationException("read node first");
            }
            if (mSkipDataRequired)
            {
                __SkipData();
            }
            mSkipChildrenRequired = false;
        }

        /// <summary>
        /// Leaves the current level so the next ReadNode returns the parent's next sibling.
        /// </summary>
        public void CloseNode()
        {
            // ReadNode already consumed this level's end marker, so only the flag is cleared.
            if (mCloseRequired)
            {
                mCloseRequired = false;
                return;
            }
            if (mSkipDataRequired)
            {
                __SkipData();
            }
            // A sibling read but not opened still has its children and end marker ahead, and they
            // must be skipped first.
            if (mSkipChildrenRequired)
            {
                __SkipChildren();
            }
            // Raising the flag lets __SkipChildren consume the rest of this level through its end
            // marker; e.g. with siblings B and C still unread, it counts B, B's end, C, C's end
            // and stops at the parent's end.
            mSkipChildrenRequired = true;
            __SkipChildren();
        }

        /// <summary>
        /// Returns the next sibling's tag, or default(T) once the level's end marker is reached;
        /// any data or children of the previous sibling that were not read are skipped first.
        /// </summary>
        public T ReadNode()
        {
            if (mCloseRequired) return default(T);
            if (mSkipDataRequired)
            {
                __SkipData();
            }
            if (mSkipChildrenRequired)
            {
                __SkipChildren();
            }
            __ReadNodeData();
            // An end marker means this level is finished; later calls return default(T) without
            // reading until CloseNode.
            if (mEqualityComparer.Equals(mNodeTag, default(T)))
            {
                mCloseRequired = true;
                return default(T);
            }
            mSkipDataRequired = true;
            mSkipChildrenRequired = true;
            return mNodeTag;
        }

        /// <summary>
        /// Valid once per node, after ReadNode and before OpenNode; a second call throws because
        /// the data flag is then cleared. A node of type None yields null and leaves the flag set.
        /// </summary>
        public object ReadData()
        {
            if (!mSkipDataRequired)
            {
                throw new InvalidOperationException("read node first");
            }
            if (mDataType.ValueType == ValueType.None)
            {
                return null;
            }
            __CheckCurrentDataType();
            mSkipDataRequired = false;
            // Array nodes read ArrayLength elements taken from the header, so no count prefix is
            // read here; for strings each element still has its own byte-length prefix.
            if (mDataType.IsArray)
            {
                switch (mDataType.ValueType)
                {
                    case ValueType.Bool:
                        return mReader.ReadBoolArray(mDataType.ArrayLength);
                    case ValueType.UInt8:
                        return mReader.ReadUInt8Array(mDataType.ArrayLength);
                    case ValueType.Int8:
                        return mReader.ReadInt8Array(mDataType.ArrayLength);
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
                        throw new InvalidOperationException("non-supported value type: " + mDataType.ValueType);
                }
            }
            switch (mDataType.ValueType)
            {
                case ValueType.Bool:
                    return mReader.ReadBool();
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
                    throw new InvalidOperationException("non-supported value type: " + mDataType.ValueType);
            }
        }

        private T __ReadTag()
        {
            // The tag is an unsigned integer as wide as TagSize; any other TagSize throws as soon
            // as a tag is read.
            switch (mTagSize)
            {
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
        /// Reads a node header: an end-marker tag has no type byte and sets the type to None;
        /// otherwise the type byte holds the ValueType in its low 7 bits and the array flag in bit
        /// 7, followed by a ReadLength count for arrays. E.g. 0x85 then 03 is an array of type 5
        /// with three elements.
        /// </summary>
        private void __ReadNodeData()
        {
            // Any pending data must be consumed first, or its bytes would be taken for the next
            // tag.
            if (mSkipDataRequired)
            {
                __SkipData();
            }
            mNodeTag = __ReadTag();
            if (mEqualityComparer.Equals(mNodeTag, default(T)))
            {
                mDataType = DataType.Empty;
                return;
            }
            var dt = mReader.ReadUInt8();
            mDataType.ValueType = (ValueType)(dt & 127);
            mDataType.IsArray = (dt & 128) != 0;
            if (mDataType.IsArray)
            {
                mDataType.ArrayLength = mReader.ReadLength();
            }
            // Checked after the count is read, so an invalid type throws with the reader already
            // past the header.
            if (!mDataType.ValueType.IsValid())
            {
                throw new InvalidDataException("invalid data type: " + mDataType.ValueType);
            }

            mSkipDataRequired = true;
        }

        /// <summary>
        /// Consumes the current node's data without decoding it; calling it with no pending data
        /// throws.
        /// </summary>
        private void __SkipData()
        {
            if (!mSkipDataRequired)
            {
                throw new InvalidOperationException("data already read");
            }
            if (mDataType.ValueType == ValueType.None)
            {
                mSkipDataRequired = false;
                return;
            }
            __CheckCurrentDataType();
            if (mDataType.IsArray)
            {
                __SkipValues(mDataType.ValueType, mDataType.ArrayLength);
            }
            else
            {
                __SkipValues(mDataType.ValueType, 1);
            }
            mSkipDataRequired = false;
        }

        /// <summary>
        /// Fixed-size values are skipped as size × count bytes, computed in long and passed to
        /// SkipBytes in int-sized chunks; e.g. 1,000,000,000 eight-byte values is 8,000,000,000
        /// bytes, taking four chunks.
        /// </summary>
        private void __SkipValues(ValueType valueType, int count)
        {
            if (valueType != ValueType.String)
            {
                long total = (long)valueType.DataSize() * count;
                while (total > 0)
                {
                    int chunk = (int)Math.Min(total, int.MaxValue);
                    mReader.SkipBytes(chunk);
                    total -= chunk;
                }
            }
            else
            {
                // Strings vary in size, so each one's length prefix is read and that many bytes
                // skipped.
                for (int i = 0; i < count; i++)
                {
                    int length = mReader.ReadLength();
                    mReader.SkipBytes(length);
                }
            }
        }

        /// <summary>
        /// Skips the current node's subtree: openNodesCount starts at 1 for that node, each non-end
        /// tag adds one and has its data skipped, each end marker subtracts one, and the loop stops
        /// at zero right after the matching end marker. E.g. after reading A, the sequence B, end,
        /// end ends at count 0 having consumed A's end.
        /// </summary>
        private void __SkipChildren()
        {
            if (mSkipDataRequired)
            {
                __SkipData();
            }
            if (!mSkipChildrenRequired)
            {
                throw new InvalidOperationException("no more children");
            }
            int openNodesCount = 1;
            while (true)
            {
                __ReadNodeData();
                if (mEqualityComparer.Equals(mNodeTag, default(T)))
                {
                    openNodesCount--;
                    if (openNodesCount == 0)
                    {
                        break;
                    }
                }
                else
                {
                    openNodesCount++;
                    __SkipData();
                }
            }
            // All flags are cleared because the reader now sits just after a complete subtree,
            // before the next sibling's tag.
            mSkipChildrenRequired = false;
            mSkipDataRequired = false;
            mCloseRequired = false;
        }

        /// <summary>
        /// Guards ReadData and __SkipData against a type that IsValid rejects.
        /// </summary>
        private void __CheckCurrentDataType()
        {
            if (!mDataType.ValueType.IsValid())
            {
                throw new InvalidOperationException("invalid data type of node: " + (int)mDataType.ValueType);
            }
        }
    }
}
