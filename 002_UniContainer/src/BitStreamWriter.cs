/*
 * Writes each value straight to a Stream, turning multi-byte values into bytes with BitConverter
 * in the machine's byte order and sending them in one Stream.Write call.
 */
using System;
using System.IO;

namespace UniContainer
{
    public class BitStreamWriter : BitWriter
    {
        private Stream mStream;

        public override void Write(byte value)
        {
            mStream.WriteByte(value);
        }

        public override void Write(ushort value)
        {
            __WriteBytes(BitConverter.GetBytes(value));
        }

        public override void Write(uint value)
        {
            __WriteBytes(BitConverter.GetBytes(value));
        }

        public override void Write(ulong value)
        {
            __WriteBytes(BitConverter.GetBytes(value));
        }

        public override void Write(float value)
        {
            __WriteBytes(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Copies the requested slice, starting at byte elementSize × offset, into a new array of
        /// exactly elementSize × elementsCount bytes so the stream receives it in a single write.
        /// </summary>
        protected override void WriteArrayAsBytes(Array arr, int elementSize, int offset, int elementsCount)
        {
            if (arr == null) throw new ArgumentNullException("arr");
            var buffer = new byte[elementSize*elementsCount];
            Buffer.BlockCopy(arr, elementSize*offset, buffer, 0, elementSize*elementsCount);
            __WriteBytes(buffer);
        }

        private void __WriteBytes(byte[] arr)
        {
            mStream.Write(arr, 0, arr.Length);
        }

        public BitStreamWriter(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            this.mStream = stream;
        }
    }
}
