/*
 * Base for binary readers: subclasses supply the byte, unsigned 16/32/64-bit, float and skip
 * primitives, and the rest is built from them. Signed and double reads reinterpret the bits of the
 * unsigned reads, array reads default to one primitive read per element, and the parameterless
 * array overloads and ReadString first read a variable-length count with ReadLength.
 */
using System;
using System.Text;

namespace UniContainer
{
    public abstract class BitReader
    {
        public static readonly Encoding DefaultEncoding = Encoding.UTF8;

        public Encoding Encoding { get; set; } = DefaultEncoding;

        public abstract byte ReadUInt8();
        public abstract UInt16 ReadUInt16();
        public abstract UInt32 ReadUInt32();
        public abstract UInt64 ReadUInt64();
        public abstract float ReadFloat32();

        public abstract void SkipBytes(int bytesCount);

        /// <summary>
        /// Reinterprets the 64 bits rather than converting the number, so the exact byte pattern of
        /// a double round-trips.
        /// </summary>
        public Double ReadFloat64()
        {
            return BitConverter.Int64BitsToDouble(ReadInt64());
        }

        public Int64 ReadInt64()
        {
            return (Int64)ReadUInt64();
        }

        public Int32 ReadInt32()
        {
            return (Int32)ReadUInt32();
        }

        /// <summary>
        /// The cast keeps the bit pattern in an unchecked context, so 0xFFFF from ReadUInt16 yields
        /// -1.
        /// </summary>
        public Int16 ReadInt16()
        {
            return (Int16)ReadUInt16();
        }

        public SByte ReadInt8()
        {
            return (SByte)ReadUInt8();
        }

        /// <summary>
        /// Any nonzero byte is true, not just 1.
        /// </summary>
        public Boolean ReadBool()
        {
            return ReadUInt8() == 0 ? false : true;
        }

        /// <summary>
        /// Virtual so a subclass can decode the whole array at once; this default makes one
        /// ReadFloat32 call per element.
        /// </summary>
        public virtual Single[] ReadFloat32Array(int length)
        {
            var arr = new Single[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadFloat32();
            }
            return arr;
        }

        /// <summary>
        /// The element count comes first as a ReadLength value, then the elements; the other
        /// parameterless array overloads follow the same layout.
        /// </summary>
        public float[] ReadFloat32Array()
        {
            return ReadFloat32Array(ReadLength());
        }

        public virtual Double[] ReadFloat64Array(int length)
        {
            var arr = new Double[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadFloat64();
            }
            return arr;
        }

        public double[] ReadFloat64Array()
        {
            return ReadFloat64Array(ReadLength());
        }

        public virtual Int64[] ReadInt64Array(int length)
        {
            var arr = new Int64[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadInt64();
            }
            return arr;
        }

        public Int64[] ReadInt64Array()
        {
            return ReadInt64Array(ReadLength());
        }

        public virtual UInt64[] ReadUInt64Array(int length)
        {
            var arr = new UInt64[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadUInt64();
            }
            return arr;
        }

        public UInt64[] ReadUInt64Array()
        {
            return ReadUInt64Array(ReadLength());
        }

        public virtual int[] ReadInt32Array(int length)
        {
            var arr = new Int32[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadInt32();
            }
            return arr;
        }

        public int[] ReadInt32Array()
        {
            return ReadInt32Array(ReadLength());
        }

        public virtual UInt32[] ReadUInt32Array(int length)
        {
            var arr = new UInt32[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadUInt32();
            }
            return arr;
        }

        public UInt32[] ReadUInt32Array()
        {
            return ReadUInt32Array(ReadLength());
        }

        public virtual Int16[] ReadInt16Array(int length)
        {
            var arr = new Int16[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadInt16();
            }
            return arr;
        }

        public Int16[] ReadInt16Array()
        {
            return ReadInt16Array(ReadLength());
        }

        public virtual UInt16[] ReadUInt16Array(int length)
        {
            var arr = new UInt16[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadUInt16();
            }
            return arr;
        }

        public UInt16[] ReadUInt16Array()
        {
            return ReadUInt16Array(ReadLength());
        }

        public virtual SByte[] ReadInt8Array(int length)
        {
            var arr = new SByte[length];

            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadInt8();
            }
            return arr;
        }

        public SByte[] ReadInt8Array()
        {
            return ReadInt8Array(ReadLength());
        }

        public virtual Byte[] ReadUInt8Array(int length)
        {
            var arr = new byte[length];

            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadUInt8();
            }
            return arr;
        }

        public Byte[] ReadUInt8Array()
        {
            return ReadUInt8Array(ReadLength());
        }

        public virtual Boolean[] ReadBoolArray(int length)
        {
            var arr = new Boolean[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadBool();
            }
            return arr;
        }

        public Boolean[] ReadBoolArray()
        {
            return ReadBoolArray(ReadLength());
        }

        /// <summary>
        /// Decodes a variable-length count: each byte adds its low 7 bits, least significant group
        /// first, and a set top bit means another byte follows. Bytes 0xAC 0x02 give 0x2C + (0x02
        /// &lt;&lt; 7) = 44 + 256 = 300, and a single byte below 0x80 is the value itself. At most
        /// five bytes are read; in the fifth, bits shifted past bit 31 are lost.
        /// </summary>
        public Int32 ReadLength()
        {
            var result = 0;
            for (int I = 0; I < 5; ++I)
            {
                var tmp = ReadUInt8();
                result |= (tmp & 0x7f) << (I * 7);
                if ((tmp & 0x80) == 0) 
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The prefix counts bytes, not characters, and the bytes are decoded with Encoding, UTF-8
        /// unless changed; a zero prefix gives an empty string.
        /// </summary>
        public string ReadString()
        {
            var length = ReadLength();
            
            var arr = ReadUInt8Array(length);
            
            return Encoding.GetString(arr);
        }

        /// <summary>
        /// Takes the count from the caller, unlike the other array readers; only each string
        /// carries its own length prefix.
        /// </summary>
        public string[] ReadStringArray(int length)
        {
            var arr = new String[length];
            for (int I = 0; I < length; ++I) 
            {
                arr[I] = ReadString();
            }
            return arr;
        }
    }
}
