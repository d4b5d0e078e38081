/*
 * Reads values from an in-memory byte array by advancing a cursor, implementing BitReader's
 * primitive reads and overriding its array reads. Each read first checks that the whole value fits
 * before the end of the array, then decodes with BitConverter in the machine's byte order and
 * moves the cursor past it, so a failing read throws IOException and leaves Position unchanged.
 * Array reads check the total size once and decode straight from the source instead of calling the
 * single-value methods per element.
 */
using System;
using System.IO;

namespace UniContainer
{
    public class BitMemoryReader : BitReader
    {
        /// <summary>
        /// Held by reference, not copied, so changes the caller later makes to this array are seen
        /// by subsequent reads.
        /// </summary>
        private byte[] mSource;
        private int mPosition;

        public int Position
        {
            get { return mPosition; }
            // Position may equal Length, which puts the cursor at the end where Eos is true and
            // any further nonempty read throws.
            set
            {
                if (value < 0 || value > mSource.Length) throw new ArgumentOutOfRangeException("position");
                mPosition = value;
            }
        }

        public override void SkipBytes(int value)
        {
            if (value < 0) throw new ArgumentOutOfRangeException("value");
            // The long cast keeps mPosition + value from overflowing int; e.g. position 100 and
            // value int.MaxValue would otherwise wrap negative and pass the check.
            if ((long)mPosition + value > mSource.Length)
            {
                throw new IOException("end of stream");
            }
            mPosition += value;
        }

        public bool Eos
        {
            get { return mPosition >= mSource.Length; }
        }

        public int Length
        {
            get { return mSource.Length; }
        }

        public override float ReadFloat32()
        {
            __CheckPosition(4);
            var result = BitConverter.ToSingle(mSource, mPosition);
            mPosition += 4;
            return result;
        }

        public override ulong ReadUInt64()
        {
            __CheckPosition(8);
            var result = BitConverter.ToUInt64(mSource, mPosition);
            mPosition += 8;
            return result;
        }

        public override uint ReadUInt32()
        {
            __CheckPosition(4);
            var result = BitConverter.ToUInt32(mSource, mPosition);
            mPosition += 4;
            return result;
        }

        public override ushort ReadUInt16()
        {
            __CheckPosition(2);
            var result = BitConverter.ToUInt16(mSource, mPosition);
            mPosition += 2;
            return result;
        }

        public override byte ReadUInt8()
        {
            __CheckPosition(1);
            var result = mSource[mPosition];
            mPosition += 1;
            return result;
        }

        /// <summary>
        /// Bounds are checked once for all elements; element i is decoded at byte offset mPosition
        /// + 4·i, and the cursor moves only after the whole array is built.
        /// </summary>
        public override float[] ReadFloat32Array(int length)
        {
            __CheckArray(length, 4);
            var result = new float[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = BitConverter.ToSingle(mSource, mPosition + i * 4);
            }
            mPosition += 4*length;
            return result;
        }

        public override double[] ReadFloat64Array(int length)
        {
            __CheckArray(length, 8);
            var result = new double[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = BitConverter.ToDouble(mSource, mPosition + i * 8);
            }
            mPosition += 8*length;
            return result;
        }

        public override long[] ReadInt64Array(int length)
        {
            __CheckArray(length, 8);
            var result = new long[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = BitConverter.ToInt64(mSource, mPosition + i * 8);
            }
            mPosition += 8*length;
            return result;
        }

        public override ulong[] ReadUInt64Array(int length)
        {
            __CheckArray(length, 8);
            var result = new ulong[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = BitConverter.ToUInt64(mSource, mPosition + i * 8);
            }
            mPosition += 8*length;
            return result;
        }

        public override int[] ReadInt32Array(int length)
        {
            __CheckArray(length, 4);
            var result = new int[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = BitConverter.ToInt32(mSource, mPosition + i * 4);
            }
            mPosition += 4*length;
            return result;
        }

        public override uint[] ReadUInt32Array(int length)
        {
            __CheckArray(length, 4);
            var result = new uint[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = BitConverter.ToUInt32(mSource, mPosition + i * 4);
            }
            mPosition += 4*length;
            return result;
        }

        public override short[] ReadInt16Array(int length)
        {
            __CheckArray(length, 2);
            var result = new short[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = BitConverter.ToInt16(mSource, mPosition + i * 2);
            }
            mPosition += 2*length;
            return result;
        }

        public override ushort[] ReadUInt16Array(int length)
        {
            __CheckArray(length, 2);
            var result = new ushort[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = BitConverter.ToUInt16(mSource, mPosition + i * 2);
            }
            mPosition += 2*length;
            return result;
        }

        /// <summary>
        /// Buffer.BlockCopy copies the raw bytes into the sbyte array, so no per-element conversion
        /// is needed.
        /// </summary>
        public override sbyte[] ReadInt8Array(int length)
        {
            __CheckArray(length, 1);
            var result = new sbyte[length];
            Buffer.BlockCopy(mSource, mPosition, result, 0, length);
            mPosition += length;
            return result;
        }

        public override byte[] ReadUInt8Array(int length)
        {
            __CheckArray(length, 1);
            var result = new byte[length];
            Array.Copy(mSource, mPosition, result, 0, length);
            mPosition += length;
            return result;
        }

        /// <summary>
        /// Each source byte is copied raw into one bool element, one byte per element.
        /// </summary>
        public override bool[] ReadBoolArray(int length)
        {
            __CheckArray(length, 1);
            var result = new bool[length];
            Buffer.BlockCopy(mSource, mPosition, result, 0, length);
            mPosition += length;
            return result;
        }

        /// <summary>
        /// initialPosition may be anywhere from 0 to source.Length inclusive; a null source or an
        /// outside position throws before any state is set.
        /// </summary>
        public BitMemoryReader(byte[] source, int initialPosition)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (initialPosition < 0 || initialPosition > source.Length) throw new ArgumentOutOfRangeException("initialPosition", "initialPosition point outside of stream");
            this.mSource = source;
            this.mPosition = initialPosition;
        }

        public BitMemoryReader(byte[] source)
            : this(source, 0)
        {
        }

        /// <summary>
        /// Throws when fewer than dataSize bytes remain; e.g. position 10 in a 16-byte source fails
        /// for an 8-byte read because 18 &gt; 16.
        /// </summary>
        private void __CheckPosition(int dataSize)
        {
            if ((long)mPosition + dataSize > mSource.Length)
                throw new IOException("unable read beyond the end of the stream");
        }

        /// <summary>
        /// The product is computed in long because length × elementSize can exceed int, e.g.
        /// 600,000,000 four-byte elements is 2,400,000,000 bytes; a negative length is rejected
        /// before that.
        /// </summary>
        private void __CheckArray(int length, int elementSize)
        {
            if (length < 0) throw new ArgumentOutOfRangeException("length");
            if ((long)mPosition + (long)length * elementSize > mSource.Length)
                throw new IOException("unable read beyond the end of the stream");
        }
    }
}
