/*
 * Presents a slice of an existing array as a read-only list without copying it. The view keeps the
 * array reference plus an offset and a count, so the indexer and both enumerators read straight
 * from the array, and later writes to that array show through the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CALLEREX.Collections
{
    public class ArrayView<T> : IReadOnlyList<T>
    {
        public int Count
        {
            get
            {
                return mCount;
            }
        }

        /// <summary>
        /// Adds the offset to turn a view index into an array index. For example, with offset 3 and
        /// count 4, index 0 reads data[3], index 3 reads data[6], and index 4 throws.
        /// </summary>
        public T this[int index]
        {
            get 
            {
                if (index < 0 || index >= mCount)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return mData[mOffset + index];
            }
        }

        public ArrayView(T[] data, int offset, int count)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // The offset may equal data.Length, which with a count of 0 gives an empty view at the
            // end of the array.
            if (offset < 0 || offset > data.Length)
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            if (offset + count > data.Length)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            mData = data;
            mOffset = offset;
            mCount = count;
        }

        public IEnumerator<T> GetEnumerator()
        {
            int end = mOffset + mCount;
            for (int i = mOffset; i < end; i++)
            {
                yield return mData[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            int end = mOffset + mCount;
            for (int i = mOffset; i < end; i++)
            {
                yield return mData[i];
            }
        }

        private T[] mData;
        private int mOffset;
        private int mCount;
    }
}
