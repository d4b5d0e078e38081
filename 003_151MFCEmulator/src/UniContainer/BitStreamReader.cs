/*
 * Reads the BitReader primitives from a Stream by filling an 8-byte scratch buffer and decoding
 * from its start with BitConverter, so each read overwrites the previous bytes. Stream.Read may
 * return fewer bytes than asked, so __ReadBytes loops until the full size has arrived, and a zero
 * return means the stream ended mid-value and throws IOException.
 */
using System;
using System.IO;

namespace UniContainer
{
    public class BitStreamReader : BitReader
    {
        Stream mStream;
        byte[] mBuffer = new byte[8];
        long mPosition;

        public override Single ReadFloat32()
        {
            __ReadBytes(4);
            return BitConverter.ToSingle(mBuffer, 0);
        }

        public override UInt16 ReadUInt16()
        {
            __ReadBytes(2);
            return BitConverter.ToUInt16(mBuffer, 0);
        }

        public override UInt32 ReadUInt32()
        {
            __ReadBytes(4);
            return BitConverter.ToUInt32(mBuffer, 0);
        }

        public override UInt64 ReadUInt64()
        {
            __ReadBytes(8);
            return BitConverter.ToUInt64(mBuffer, 0);
        }

        public override byte ReadUInt8()
        {
            __ReadBytes(1);
            return (byte)mBuffer[0];
        }

        /// <summary>
        /// Reads and discards in chunks of up to 4096 bytes, which works without seeking; an early
        /// end of stream throws IOException.
        /// </summary>
        public override void SkipBytes(int bytesCount)
        {
            var buff = new byte[4096];
            var I = 0;
            while (I < bytesCount) 
            {
                int T = mStream.Read(buff, 0, Math.Min(bytesCount - I, buff.Length));
                if (T == 0) 
                {
                    throw new IOException("end of stream");
                }
                I += T;
            }
        }


        public BitStreamReader(Stream stream)
        {
            mStream = stream;
        }

        /// <summary>
        /// mPosition counts every byte consumed through this method.
        /// </summary>
        void __ReadBytes(int value)
        {
            var I = 0;
            
            while (I < value)
            {
                var ret = mStream.Read(mBuffer, I, value - I);
                
                if (ret == 0)
                {
                    throw new IOException("unexpected end of stream");
                }
                
                I += ret;
                mPosition += ret;
            }
        }
    }
}
