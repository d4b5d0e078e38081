/*
 * Writes values into a BitBuffer at a movable cursor, extending the buffer's Length only when a
 * write runs past its current end, so writing after moving Position back overwrites bytes in
 * place. Integer widths are stored low byte first, while floats and arrays are copied as raw bytes
 * in the machine's byte order.
 */
using System;
using System.Runtime.CompilerServices;

namespace UniContainer
{
    public class BitMemoryWriter : BitWriter
    {
        private int mPosition;
        private BitBuffer mOutputBuffer;

        public int Position
        {
            get { return mPosition; }
            set
            {
                if (value < 0 || value > mOutputBuffer.Length) throw new ArgumentOutOfRangeException("position");
                mPosition = value;
            }
        }

        /// <summary>
        /// __Resize must run before Data is read, because Resize may replace the backing array;
        /// fetching Data earlier would write into the discarded array.
        /// </summary>
        public override void Write(byte value)
        {
            __Resize(1);
            mOutputBuffer.Data[mPosition] = value;
            mPosition += 1;
        }

        public override void Write(ushort value)
        {
            __Resize(2);
            mOutputBuffer.Data[mPosition] = (byte)(value & 255);
            mOutputBuffer.Data[mPosition + 1] = (byte)((value >> 8) & 255);
            mPosition += 2;
        }

        /// <summary>
        /// Stores low byte first: 0x11223344 becomes 44 33 22 11 starting at mPosition.
        /// </summary>
        public override void Write(uint value)
        {
            __Resize(4);
            mOutputBuffer.Data[mPosition] = (byte)(value & 255);
            mOutputBuffer.Data[mPosition + 1] = (byte)((value >> 8) & 255);
            mOutputBuffer.Data[mPosition + 2] = (byte)((value >> 16) & 255);
            mOutputBuffer.Data[mPosition + 3] = (byte)((value >> 24) & 255);
            mPosition += 4;
        }

        public override void Write(ulong value)
        {
            __Resize(8);
            mOutputBuffer.Data[mPosition] = (byte)(value & 255);
            mOutputBuffer.Data[mPosition + 1] = (byte)((value >> 8) & 255);
            mOutputBuffer.Data[mPosition + 2] = (byte)((value >> 16) & 255);
            mOutputBuffer.Data[mPosition + 3] = (byte)((value >> 24) & 255);
            mOutputBuffer.Data[mPosition + 4] = (byte)((value >> 32) & 255);
            mOutputBuffer.Data[mPosition + 5] = (byte)((value >> 40) & 255);
            mOutputBuffer.Data[mPosition + 6] = (byte)((value >> 48) & 255);
            mOutputBuffer.Data[mPosition + 7] = (byte)((value >> 56) & 255);
            mPosition += 8;
        }

        public override void Write(float value)
        {
            Write(BitConverter.GetBytes(value));
        }

        public BitMemoryWriter(BitBuffer outputBuffer)
        {
            if (outputBuffer == null) throw new ArgumentNullException("outputBuffer");
            mOutputBuffer = outputBuffer;
        }

        /// <summary>
        /// offset counts elements, so the byte offset is elementSize × offset; e.g. an int array
        /// from offset 2 starts copying at byte 8.
        /// </summary>
        protected override void WriteArrayAsBytes(Array arr, int elementSize, int offset, int elementCount)
        {
            if (arr == null) throw new ArgumentNullException("value");
            int toWriteCount = elementCount*elementSize;
            __Resize(toWriteCount);
            Buffer.BlockCopy(arr, elementSize*offset, mOutputBuffer.Data, mPosition, toWriteCount);
            mPosition += toWriteCount;
        }

        /// <summary>
        /// Grows only when the write would pass the end: Length 10, position 8 and a 4-byte value
        /// give Resize(12), while a write that fits leaves Length alone.
        /// </summary>
        private void __Resize(int size)
        {
            if (mPosition + size > mOutputBuffer.Length) mOutputBuffer.Resize(mPosition + size);
        }
    }
}
