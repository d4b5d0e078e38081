/*
 * Reads primitive values and arrays from a byte array at a moving position, implementing the
 * BitReader primitives and replacing its element-by-element array reads with one bounds check and
 * direct decoding. Every read calls __CheckPosition first, so a read past the end throws
 * IOException without moving the position. Multi-byte values are decoded with BitConverter, which
 * follows the machine's byte order.
 */
using System;
using System.IO;

namespace UniContainer
{
    public class BitMemoryReader : BitReader
    {
        byte[] mSource;
        int mPosition;

        /// <summary>
        /// Accepts any value from 0 to the array length inclusive; the end position is legal and
        /// makes Eos true.
        /// </summary>
        public int Position 
        {
            get 
            {
                return mPosition;
            }
            set 
            {
                if (value < 0 || value > mSource.Length)
                {
                    throw new ArgumentOutOfRangeException("position");
                }
                mPosition = value;
            }
        }

        /// <summary>
        /// Landing exactly at the end is allowed; a skip past it throws and leaves the position
        /// unchanged.
        /// </summary>
        public override void SkipBytes(int value)
        {
            if (mPosition + value > mSource.Length)
            {
                throw new IOException("end of stream");
            }
            mPosition += value;
        }

        public bool Eos
        {
            get
            {
                return mPosition >= mSource.Length;
            }
        }

        public int Length
        {
            get
            {
                return mSource.Length;
            }
        }

        public override float ReadFloat32()
        {
            __CheckPosition(4);

            var value = BitConverter.ToSingle(mSource, mPosition);
            
            mPosition += 4;
            
            return value;
        }

        public override UInt64 ReadUInt64()
        {
            __CheckPosition(8);
            
            var value = BitConverter.ToUInt64(mSource, mPosition);
            
            mPosition += 8;
            
            return value;
        }

        public override UInt32 ReadUInt32()
        {
            __CheckPosition(4);

            var value = BitConverter.ToUInt32(mSource, mPosition);
            
            mPosition += 4;
            
            return value;
        }

        public override UInt16 ReadUInt16()
        {
            __CheckPosition(2);

            var value = BitConverter.ToUInt16(mSource, mPosition);
            
            mPosition += 2;
            
            return value;
        }

        /// <summary>
        /// A single byte needs no conversion and is taken directly from the array.
        /// </summary>
        public override byte ReadUInt8()
        {
            __CheckPosition(1);

            var value = mSource[mPosition];
            
            mPosition += 1;
            
            return value;
        }

        public override float[] ReadFloat32Array(int length)
        {
            __CheckPosition(4 * length);

            var arr = new Single[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = BitConverter.ToSingle(mSource, mPosition + I * 4);
            }
            mPosition += 4 * length;
            return arr;
        }

        public override double[] ReadFloat64Array(int length)
        {
            __CheckPosition(8 * length);

            var arr = new Double[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = BitConverter.ToDouble(mSource, mPosition + I * 8);
            }
            mPosition += 8 * length;
            return arr;
        }

        public override long[] ReadInt64Array(int length)
        {
            __CheckPosition(8 * length);

            var arr = new Int64[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = BitConverter.ToInt64(mSource, mPosition + I * 8);
            }
            mPosition += 8 * length;
            return arr;
        }

        public override UInt64[] ReadUInt64Array(int length)
        {
            __CheckPosition(8 * length);

            var arr = new UInt64[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = BitConverter.ToUInt64(mSource, mPosition + I * 8);
            }
            mPosition += 8 * length;
            return arr;
        }

        public override int[] ReadInt32Array(int length)
        {
            __CheckPosition(4 * length);

            var arr = new Int32[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = BitConverter.ToInt32(mSource, mPosition + I * 4);
            }
            mPosition += 4 * length;
            return arr;
        }

        public override UInt32[] ReadUInt32Array(int length)
        {
            __CheckPosition(4 * length);

            var arr = new UInt32[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = BitConverter.ToUInt32(mSource, mPosition + I * 4);
            }
            mPosition += 4 * length;
            return arr;
        }

        public override Int16[] ReadInt16Array(int length)
        {
            __CheckPosition(2 * length);

            var arr = new Int16[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = BitConverter.ToInt16(mSource, mPosition + I * 2);
            }
            mPosition += 2 * length;
            return arr;
        }

        public override UInt16[] ReadUInt16Array(int length)
        {
            __CheckPosition(2 * length);

            var arr = new UInt16[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = BitConverter.ToUInt16(mSource, mPosition + I * 2);
            }
            mPosition += 2 * length;
            return arr;
        }

        /// <summary>
        /// Buffer.BlockCopy copies raw bytes, so each byte is reinterpreted as a signed value, e.g.
        /// 0xFF becomes -1.
        /// </summary>
        public override SByte[] ReadInt8Array(int length)
        {
            __CheckPosition(length);
            
            var arr = new SByte[length];

            Buffer.BlockCopy(mSource, mPosition, arr, 0, length);

            mPosition += length;
            
            return arr;
        }

        /// <summary>
        /// Returns a copy, so later changes to the source array do not show up in it.
        /// </summary>
        public override byte[] ReadUInt8Array(int length)
        {
            __CheckPosition(length);

            var arr = new byte[length];

            Array.Copy(mSource, mPosition, arr, 0, length);

            mPosition += length;
            
            return arr;
        }

        /// <summary>
        /// Any nonzero byte reads as true, matching BitReader.ReadBool.
        /// </summary>
        public override bool[] ReadBoolArray(int length)
        {
            __CheckPosition(length);

            var arr = new Boolean[length];
            for (int I = 0; I < length; ++I)
            {
                arr[I] = mSource[mPosition + I] != 0;
            }
            mPosition += length;
            return arr;
        }

        /// <summary>
        /// initialPosition may equal source.Length, giving a reader that starts at its end with Eos
        /// true.
        /// </summary>
        public BitMemoryReader(byte[] source, int initialPosition)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (initialPosition < 0 || initialPosition > source.Length)
            {
                throw new ArgumentOutOfRangeException("initialPosition", "initialPosition point outside of stream");
            }
            mSource = source;
            mPosition = initialPosition;
        }

        public BitMemoryReader(byte[] source) : this(source, 0)
        {
        }

        /// <summary>
        /// Compares the end of the pending read with the array length; callers move the position
        /// only after this passes.
        /// </summary>
        void __CheckPosition(int dataSize)
        {
            if (mPosition + dataSize > mSource.Length)
            {
                throw new IOException("unable read beyond the end of the stream");
            }
        }
    }
}
