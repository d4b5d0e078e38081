/*
 * Reads values from a Stream through an eight-byte scratch array: each read fills the first bytes
 * of that array completely and decodes them with BitConverter in the machine's byte order.
 * Skipping reads and discards data rather than seeking, so it also works on streams that cannot
 * seek.
 */
using System;
using System.IO;

namespace UniContainer
{
    /// <summary>
    /// Optimal reader working with stream.
    /// </summary>
    public class BitStreamReader : BitReader
    {
        private Stream mStream;
        private byte[] mBuffer = new byte[8];
        private long mPosition;

        public override float ReadFloat32()
        {
            __ReadBytes(4);
            return BitConverter.ToSingle(mBuffer, 0);
        }

        public override ushort ReadUInt16()
        {
            __ReadBytes(2);
            return BitConverter.ToUInt16(mBuffer, 0);
        }

        public override uint ReadUInt32()
        {
            __ReadBytes(4);
            return BitConverter.ToUInt32(mBuffer, 0);
        }

        public override ulong ReadUInt64()
        {
            __ReadBytes(8);
            return BitConverter.ToUInt64(mBuffer, 0);
        }

        public override byte ReadUInt8()
        {
            __ReadBytes(1);
            return mBuffer[0];
        }

        public BitStreamReader(Stream stream)
        {
            this.mStream = stream;
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so the loop keeps reading until value
        /// bytes have arrived; a zero return means the stream ended and throws IOException.
        /// </summary>
        private void __ReadBytes(int value)
        {
            int index = 0;
            while (index < value)
            {
                int readed = mStream.Read(mBuffer, index, value - index);
                if (readed == 0)
                {
                    throw new IOException("unexpected end of stream");
                }
                index += readed;
                mPosition += readed;
            }
        }

        /// <summary>
        /// Reads into a local 4096-byte array, at most that many bytes per call; e.g. skipping
        /// 10,000 bytes takes at least three reads, and running out early throws IOException.
        /// </summary>
        public override void SkipBytes(int bytesCount)
        {
            if (bytesCount < 0) throw new ArgumentOutOfRangeException("bytesCount");
            var buffer = new byte[4096];
            int readed = 0;
            while (readed < bytesCount)
            {
                int r = mStream.Read(buffer, 0, Math.Min(bytesCount - readed, buffer.Length));
                if (r == 0)
                {
                    throw new IOException("end of stream");
                }
                readed += r;
            }
        }
    }
}
