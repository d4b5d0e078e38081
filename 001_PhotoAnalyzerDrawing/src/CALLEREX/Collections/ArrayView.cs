/*
 * Exposes a read-only window of count elements starting at offset inside an existing array,
 * without copying it, so later writes to that array show up through the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CALLEREX.Collections
{
	public class ArrayView<T> : IReadOnlyList<T>
	{
		T[] mData;
		int mOffset;
		int mCount;


		public int Count
		{ get { return mCount; } }


		public T this[int index]
		{
			get
			{
				// Checked against the view's own count rather than the array length, so elements
				// outside the window cannot be read through it.
				if(index < 0 || index >= mCount)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				return mData[mOffset + index];
			}
		}


		public ArrayView(T[] data, int offset, int count)
		{
			if(data == null)
			{
				throw new ArgumentNullException("data");
			}
			// offset may equal data.Length, which leaves room only for an empty view at the end of
			// the array.
			if(offset < 0 || offset > data.Length)
			{
				throw new ArgumentOutOfRangeException("offset");
			}
			if(offset + count > data.Length)
			{
				throw new ArgumentOutOfRangeException("count");
			}

			mData = data;
			mOffset = offset;
			mCount = count;
		}


		public IEnumerator<T> GetEnumerator()
		{
			for(int i = mOffset, end = mOffset + mCount; i < end ; ++i)
			{
				yield return mData[i];
			}
		}


		IEnumerator IEnumerable.GetEnumerator()
		{
			for(int i = mOffset, end = mOffset + mCount; i < end ; ++i)
			{
				yield return mData[i];
			}
		}
	}
}
