/*
 * Writes values into a BitBuffer at a movable position, growing the buffer's Length when a write
 * would end past it. Integers are split into bytes least significant first, so the ushort 0x1234
 * is stored as 0x34 then 0x12 on any machine. Because Position can be set back to any point up to
 * Length, later writes can overwrite bytes written earlier without changing Length.
 */
using System;

namespace UniContainer
{
    public class BitMemoryWriter : BitWriter
    {
        int mPosition;
        BitBuffer mOutputBuffer;

        public override void Write(byte value)
        {
            __Resize(1);
            mOutputBuffer.Data[mPosition] = value;
            mPosition += 1;
        }

        public override void Write(ushort value)
        {
            __Resize(2);
            mOutputBuffer.Data[mPosition] = (byte)(value & 0xff);
            mOutputBuffer.Data[mPosition + 1] = (byte)((value >> 8) & 0xff);
            mPosition += 2;
        }

        public override void Write(uint value)
        {
            __Resize(4);
            mOutputBuffer.Data[mPosition + 0] = (byte)(value & 0xff);
            mOutputBuffer.Data[mPosition + 1] = (byte)((value >> 8) & 0xff);
            mOutputBuffer.Data[mPosition + 2] = (byte)((value >> 16) & 0xff);
            mOutputBuffer.Data[mPosition + 3] = (byte)((value >> 24) & 0xff);
            mPosition += 4;
        }

        public override void Write(UInt64 value)
        {
            __Resize(8);

            mOutputBuffer.Data[mPosition + 0] = (byte)(value & 0xff);
            mOutputBuffer.Data[mPosition + 1] = (byte)((value >> 8) & 0xff);
            mOutputBuffer.Data[mPosition + 2] = (byte)((value >> 16) & 0xff);
            mOutputBuffer.Data[mPosition + 3] = (byte)((value >> 24) & 0xff);
            mOutputBuffer.Data[mPosition + 4] = (byte)((value >> 32) & 0xff);
            mOutputBuffer.Data[mPosition + 5] = (byte)((value >> 40) & 0xff);
            mOutputBuffer.Data[mPosition + 6] = (byte)((value >> 48) & 0xff);
            mOutputBuffer.Data[mPosition + 7] = (byte)((value >> 56) & 0xff);

            mPosition += 8;
        }

        /// <summary>
        /// BitConverter.GetBytes follows the machine's byte order, unlike the integer writes above;
        /// the four bytes go to the array Write overload of the base class.
        /// </summary>
        public override void Write(float value)
        {
            Write(BitConverter.GetBytes(value));
        }

        public BitMemoryWriter(BitBuffer outputBuffer)
        {
            if (outputBuffer == null)
            {
                throw new ArgumentNullException("outputBuffer");
            }
            mOutputBuffer = outputBuffer;
        }

        /// <summary>
        /// offset and elementCount are in elements and are multiplied by elementSize, so an int
        /// array with offset 2 and count 3 copies 12 bytes starting at byte 8 of the source.
        /// </summary>
        protected override void WriteArrayAsBytes(System.Array arr, int elementSize, int offset, int elementCount)
        {
            if (arr == null)
            {
                throw new ArgumentNullException("value");
            }

            var dataSize = elementCount * elementSize;

            __Resize(dataSize);

            System.Buffer.BlockCopy(arr, elementSize * offset, mOutputBuffer.Data, mPosition, dataSize);

            mPosition += dataSize;
        }

        void __Resize(int size)
        {
            // Resize sets the buffer Length to the write end, so it is only called when the write
            // end lies past the current Length.
            if (mPosition + size > mOutputBuffer.Length)
            {
                mOutputBuffer.Resize(mPosition + size);
            }
        }

        /// <summary>
        /// Limited to 0..Length, so the position can never skip ahead and leave a gap of unwritten
        /// bytes.
        /// </summary>
        public int Position 
        { 
            get 
            {
                return mPosition; 
            } 
            set 
            {
                if (value < 0 || value > mOutputBuffer.Length)
                {
                    throw new ArgumentOutOfRangeException("position");
                }
                mPosition = value;
            }
        }
    }
}
