/*
 * Keeps a byte array whose capacity can exceed its logical Length, growing by at least doubling so
 * repeated small extensions copy rarely; BitMemoryWriter extends Length before each write and then
 * writes through Data.
 */
using System;

namespace UniContainer
{
    /// <summary>
    /// Provides growing buffer in best way possible.
    /// </summary>
    public class BitBuffer
    {
        /// <summary>
        /// Backing store; only the first mLength bytes are meaningful and the rest is spare
        /// capacity.
        /// </summary>
        private byte[] mData;
        private int mLength;

        public int Length
        {
            get { return mLength; }
            set { Resize(value); }
        }

        /// <summary>
        /// Growing past capacity allocates max(2 × capacity, length) and copies the live bytes,
        /// e.g. capacity 4 and Resize(5) gives 8. Shrinking only lowers mLength and keeps the
        /// array, so bytes regained later within capacity hold their old contents.
        /// </summary>
        public void Resize(int length)
        {
            if (length < 0) throw new ArgumentOutOfRangeException("length");
            if (length != mLength)
            {
                if (mData.Length < length)
                {
                    var newData = new byte[Math.Max(mData.Length*2, length)];
					Array.Copy(mData, 0, newData, 0, mLength);
                    mData = newData;
                }
                mLength = length;
            }
        }

        /// <summary>
        /// Returns the backing array itself, which may be longer than Length and is replaced
        /// whenever Resize has to grow it.
        /// </summary>
        public byte[] Data
        {
            get { return mData; }
        }

        public byte[] ToArray()
        {
            var result = new byte[mLength];
			Array.Copy(mData, 0, result, 0, mLength);
			return result;
        }

        public BitBuffer()
        {
            mData = new byte[0];
        }

        public BitBuffer(int initialCapacity)
        {
            if (initialCapacity < 0) throw new ArgumentOutOfRangeException("length");
            mData = new byte[initialCapacity];
        }
    }   
}
