/*
 * Growable byte store whose logical Length is kept apart from the capacity of the backing array,
 * which Data exposes directly.
 */
using System;

namespace UniContainer
{
    public class BitBuffer
    {
        byte[] mData;
        int mLength;

        public int Length 
        { 
            get 
            { 
                return mLength; 
            } 
            set 
            {
                Resize(value);
            }
        }

        /// <summary>
        /// Growth at least doubles capacity, e.g. capacity 4 resized to 5 gives 8, and copies only
        /// the first mLength bytes; shrinking just lowers Length and keeps the array and its bytes.
        /// </summary>
        public void Resize(int length)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }
            if (length != mLength)
            {
                if (mData.Length < length)
                {
                    var tmp = new byte[Math.Max(mData.Length * 2, length)];
                    
                    Array.Copy(mData, 0, tmp, 0, mLength);
                    
                    mData = tmp;
                }
                
                mLength = length;
            }
        }

        public byte[] Data 
        {
            get
            {
                return mData;
            }
        }

        public byte[] ToArray()
        {
            var tmp = new byte[mLength];
            
            Array.Copy(mData, 0, tmp, 0, mLength);
            
            return tmp;
        }

        public BitBuffer()
        {
            mData = new byte[0];
        }

        public BitBuffer(int initialCapacity)
        {
            if (initialCapacity < 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }
            mData = new byte[initialCapacity];
        }
    }
}
