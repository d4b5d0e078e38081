/*
 * Defines a writer of binary values on which derived writers supply only the byte, unsigned
 * integer and float writes plus a raw block copy. Signed values, bools and doubles are reduced to
 * those by keeping their bit pattern, with bools stored as 1 or 0. Write on an array emits only
 * the element bytes, while WriteArray puts a WriteLength count in front, and strings are always
 * stored as a length-prefixed byte array in the writer's Encoding, matching what ReadString and
 * the parameterless array reads of BitReader expect.
 */
using System;
using System.Text;

namespace UniContainer
{
    public abstract class BitWriter
    {
        public static readonly Encoding DefaultEncoding = Encoding.UTF8;

        public abstract void Write(byte value);

        public abstract void Write(ushort value);

        public abstract void Write(uint value);

        public abstract void Write(ulong value);

        public void Write(sbyte value)
        {
            Write((byte) value);
        }

        public void Write(short value)
        {
            Write((ushort) value);
        }

        /// <summary>
        /// Keeps the bit pattern: -1 is written as 0xFFFFFFFF.
        /// </summary>
        public void Write(int value)
        {
            Write((uint) value);
        }

        public void Write(bool value)
        {
            Write(value ? (byte) 1 : (byte) 0);
        }

        public void Write(long value)
        {
            Write((ulong) value);
        }

        public void Write(double value)
        {
            Write((ulong) BitConverter.DoubleToInt64Bits(value));
        }

        public abstract void Write(float value);

        /// <summary>
        /// Writes the encoded byte count followed by the bytes, so the prefix counts bytes, not
        /// characters, and pairs with BitReader.ReadString.
        /// </summary>
        public void Write(string value)
        {
            if (value == null) throw new ArgumentNullException("value");
            var buffer = Encoding.GetBytes(value);
            WriteArray(buffer);
        }

        /// <summary>
        /// Copies elementsCount elements starting at element offset as raw bytes, elementSize bytes
        /// each, with no length prefix.
        /// </summary>
        protected abstract void WriteArrayAsBytes(Array arr, int elementSize, int offset, int elementsCount);

        /// <summary>
        /// Writes only the bytes, without a count, so the reader must be given the length
        /// separately, as ReadUInt8Array(int) is.
        /// </summary>
        public void Write(byte[] value)
        {
            WriteArrayAsBytes(value, 1);
        }

        public void Write(sbyte[] value)
        {
            WriteArrayAsBytes(value, 1);
        }

        public void Write(short[] value)
        {
            WriteArrayAsBytes(value, 2);
        }

        public void Write(ushort[] value)
        {
            WriteArrayAsBytes(value, 2);
        }

        public void Write(int[] value)
        {
            WriteArrayAsBytes(value, 4);
        }

        public void Write(uint[] value)
        {
            WriteArrayAsBytes(value, 4);
        }

        public void Write(long[] value)
        {
            WriteArrayAsBytes(value, 8);
        }

        public void Write(ulong[] value)
        {
            WriteArrayAsBytes(value, 8);
        }

        public void Write(float[] value)
        {
            WriteArrayAsBytes(value, 4);
        }

        public void Write(double[] value)
        {
            WriteArrayAsBytes(value, 8);
        }

        /// <summary>
        /// Each element becomes one byte, 1 or 0, before the single block write.
        /// </summary>
        public void Write(bool[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            var result = new byte[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                result[i] = value[i] ? (byte) 1 : (byte) 0;
            }
            WriteArrayAsBytes(result, 1);
        }

        /// <summary>
        /// Each string carries its own byte-length prefix, but the number of strings is not
        /// written; WriteArray(string[]) adds that count.
        /// </summary>
        public void Write(string[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            foreach (var s in value)
            {
                Write(s);
            }
        }

        public void WriteArray(byte[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            WriteLength(value.Length);
            Write(value);
        }

        public void WriteArray(sbyte[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            WriteLength(value.Length);
            Write(value);
        }

        public void WriteArray(short[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            WriteLength(value.Length);
            Write(value);
        }

        public void WriteArray(ushort[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            WriteLength(value.Length);
            Write(value);
        }

        public void WriteArray(int[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            WriteLength(value.Length);
            Write(value);
        }

        public void WriteArray(uint[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            WriteLength(value.Length);
            Write(value);
        }

        public void WriteArray(long[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            WriteLength(value.Length);
            Write(value);
        }

        public void WriteArray(ulong[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            WriteLength(value.Length);
            Write(value);
        }

        public void WriteArray(float[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            WriteLength(value.Length);
            Write(value);
        }

        public void WriteArray(double[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            WriteLength(value.Length);
            Write(value);
        }

        public void WriteArray(string[] value)
        {
            if (value == null) throw new ArgumentNullException("value");
            WriteLength(value.Length);
            Write(value);
        }

        /// <summary>
        /// Encodes a non-negative int as a varint, low 7-bit group first, with the high bit marking
        /// that more bytes follow: 300 becomes AC 02 and 0 becomes the single byte 00. Taking value
        /// &amp; 255 leaves bit 7 of the current group in the byte, but that bit can only be set
        /// when the shifted value is nonzero, where the continuation bit is set anyway.
        /// int.MaxValue needs all five bytes.
        /// </summary>
        public void WriteLength(int value)
        {
            if (value < 0) throw new ArgumentOutOfRangeException("value");
            var toSave = new byte[5];
            int index = 0;
            // The index == 0 test makes zero still produce one byte.
            while (value != 0 || index == 0)
            {
                var write = (byte) (value & 255);
                value >>= 7;
                if (value != 0)
                {
                    write |= 128;
                }
                toSave[index] = write;
                index++;
            }
            WriteArrayAsBytes(toSave, 1, 0, index);
        }

        /// <summary>
        /// Writes the whole array from element 0; arr.Length is read here, so arr must not be null.
        /// </summary>
        protected void WriteArrayAsBytes(Array arr, int elementSize)
        {
            WriteArrayAsBytes(arr, elementSize, 0, arr.Length);
        }
        
        /// <summary>
        /// Must match the reader's Encoding for strings to round-trip.
        /// </summary>
        public Encoding Encoding { get; set; } = DefaultEncoding;
    }
}
