/*
 * Defines a reader of binary values on which derived readers supply only the unsigned integer
 * reads, the float read and skipping. Signed values come from casting the unsigned bits, doubles
 * from reinterpreting 64 bits, and bools from a byte compared to zero. Array reads loop over the
 * single reads unless a derived class overrides them, and the parameterless array and string reads
 * first take a variable-length count from ReadLength, matching the prefix BitWriter.WriteLength
 * produces.
 */
using System;
using System.IO;
using System.Text;

namespace UniContainer
{
    /// <summary>
    /// Non-optimal reader. Reads value as value-at-a-time and as array of values.
    /// </summary>
    public abstract class BitReader
    {
        public static readonly Encoding DefaultEncoding = Encoding.UTF8;

        public abstract byte ReadUInt8();

        public abstract ushort ReadUInt16();

        public abstract uint ReadUInt32();

        public abstract ulong ReadUInt64(); 

        public double ReadFloat64()
        {
            return BitConverter.Int64BitsToDouble(ReadInt64());
        }

        public abstract float ReadFloat32();

        public long ReadInt64()
        {
            return (long)ReadUInt64();
        }

        /// <summary>
        /// Keeps the bit pattern: 0xFFFFFFFF read as uint comes back as -1.
        /// </summary>
        public int ReadInt32()
        {
            return (int)ReadUInt32();
        }

        public short ReadInt16()
        {
            return (short)ReadUInt16();
        }

        public sbyte ReadInt8()
        {
            return (sbyte)ReadUInt8();
        }

        /// <summary>
        /// Any nonzero byte reads as true, not only 1.
        /// </summary>
        public bool ReadBool()
        {
            return ReadUInt8() != 0;
        }

        public abstract void SkipBytes(int bytesCount);

        /// <summary>
        /// Reads elements one at a time, so a failure partway leaves the reader advanced past the
        /// elements already read; a negative length throws from the array allocation.
        /// </summary>
        public virtual float[] ReadFloat32Array(int length)
        {
            var result = new float[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadFloat32();
            }
            return result;
        }

        public virtual double[] ReadFloat64Array(int length)
        {
            var result = new double[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadFloat64();
            }
            return result;
        }

        public virtual long[] ReadInt64Array(int length)
        {
            var result = new long[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadInt64();
            }
            return result;
        }

        public virtual ulong[] ReadUInt64Array(int length)
        {
            var result = new ulong[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadUInt64();
            }
            return result;
        }

        public virtual int[] ReadInt32Array(int length)
        {
            var result = new int[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadInt32();
            }
            return result;
        }

        public virtual uint[] ReadUInt32Array(int length)
        {
            var result = new uint[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadUInt32();
            }
            return result;
        }

        public virtual short[] ReadInt16Array(int length)
        {
            var result = new short[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadInt16();
            }
            return result;
        }

        public virtual ushort[] ReadUInt16Array(int length)
        {
            var result = new ushort[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadUInt16();
            }
            return result;
        }

        public virtual sbyte[] ReadInt8Array(int length)
        {
            var result = new sbyte[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadInt8();
            }
            return result;
        }

        public virtual byte[] ReadUInt8Array(int length)
        {
            var result = new byte[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadUInt8();
            }
            return result;
        }

        public virtual bool[] ReadBoolArray(int length)
        {
            var result = new bool[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadBool();
            }
            return result;
        }

        /// <summary>
        /// Expects the element count encoded by ReadLength just before the elements, as
        /// BitWriter.WriteArray writes it.
        /// </summary>
        public float[] ReadFloat32Array()
        {
            return ReadFloat32Array(ReadLength());
        }

        public double[] ReadFloat64Array()
        {
            return ReadFloat64Array(ReadLength());
        }

        public long[] ReadInt64Array()
        {
            return ReadInt64Array(ReadLength());
        }

        public ulong[] ReadUInt64Array()
        {
            return ReadUInt64Array(ReadLength());
        }

        public int[] ReadInt32Array()
        {
            return ReadInt32Array(ReadLength());
        }

        public uint[] ReadUInt32Array()
        {
            return ReadUInt32Array(ReadLength());
        }

        public short[] ReadInt16Array()
        {
            return ReadInt16Array(ReadLength());
        }

        public ushort[] ReadUInt16Array()
        {
            return ReadUInt16Array(ReadLength());
        }

        public sbyte[] ReadInt8Array()
        {
            return ReadInt8Array(ReadLength());
        }

        public byte[] ReadUInt8Array()
        {
            return ReadUInt8Array(ReadLength());
        }

        public bool[] ReadBoolArray()
        {
            return ReadBoolArray(ReadLength());
        }

        /// <summary>
        /// Decodes an unsigned varint of up to five bytes: each byte gives its low 7 bits, lowest
        /// group first, and a set high bit means another byte follows. E.g. AC 02 gives 0x2C | (2
        /// &lt;&lt; 7) = 300. Reading stops after five bytes even if the continuation bit is still
        /// set.
        /// </summary>
        public int ReadLength()
        {
            int result = 0;
            for (int i = 0; i < 5; i++)
            {
                var part = ReadUInt8();
                result |= (part & 127) << (i * 7);
                if ((part & 128) == 0)
                {
                    break;
                }
            }
            // Bits from the fifth byte shift by 28, so a high enough fifth byte sets the sign bit;
            // such values are rejected instead of being returned as negative counts.
            if (result < 0)
            {
                throw new InvalidDataException("invalid length: " + result);
            }
            return result;
        }

        /// <summary>
        /// The length counts encoded bytes, not characters, and the bytes are decoded with this
        /// reader's Encoding property.
        /// </summary>
        public string ReadString()
        {
            int length = ReadLength();
            var buffer = ReadUInt8Array(length);
            return Encoding.GetString(buffer);
        }

        /// <summary>
        /// Reads length strings in a row, each with its own byte-length prefix; the count itself is
        /// not read here.
        /// </summary>
        public string[] ReadStringArray(int length)
        {
            var result = new string[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadString();
            }
            return result;
        }

        /// <summary>
        /// Per-instance and settable; must match the encoding the writer used for strings to
        /// round-trip.
        /// </summary>
        public Encoding Encoding { get; set; } = DefaultEncoding;
    }
}
