/*
 * Defines the binary encoding shared by the container writers. Subclasses supply raw output for
 * bytes, for 16, 32 and 64-bit unsigned integers, for floats and for arrays copied as bytes, and
 * the base class maps every other supported type onto these. Signed values are written as the
 * unsigned value with the same bits, bools as a single byte 1 or 0, and doubles as their 64-bit
 * pattern. Strings become a length-prefixed byte array. The WriteArray overloads put an element
 * count before the elements, while the plain Write overloads for arrays write the elements only.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace UniContainer {
  public abstract class BitWriter {
    public static readonly Encoding DefaultEncoding = Encoding.UTF8;

    /// <summary>
    /// Used by Write(string); changing it affects every string this writer writes afterwards.
    /// </summary>
    public Encoding Encoding { get; set; } = DefaultEncoding;

    public abstract void Write(byte value);
    public abstract void Write(ushort value);
    public abstract void Write(uint value);
    public abstract void Write(ulong value);
    public abstract void Write(float value);

    public void Write(sbyte value)
    {
      Write((byte) value);
    }

    public void Write(short value)
    {
      Write((ushort) value);
    }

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
      // The 64-bit pattern of the double goes through the ulong path, so 1.0 is written as
      // 0x3FF0000000000000 in the byte order of the subclass.
      Write((ulong) BitConverter.DoubleToInt64Bits(value));
    }

    /// <summary>
    /// Writes the encoded byte count and then the bytes; "hé" in UTF-8 is 3 bytes, so the output is
    /// the length byte 0x03 followed by those 3 bytes.
    /// </summary>
    public void Write(string value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      var buf = Encoding.GetBytes(value);
      WriteArray(buf);
    }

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
    /// The bools are first turned into a byte array of 1s and 0s, because WriteArrayAsBytes copies
    /// the raw bytes of each element.
    /// </summary>
    public void Write(bool[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      var arr = new byte[value.Length];
      for (var i = 0; i < value.Length; i++) {
        arr[i] = value[i] ? (byte)1 : (byte)0;
      }
      WriteArrayAsBytes(arr, 1);
    }

    /// <summary>
    /// Each string carries its own length prefix, but the number of strings is not written;
    /// WriteArray(string[]) adds that count.
    /// </summary>
    public void Write(string[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      foreach (var s in value) {
        Write(s);
      }
    }

    public void WriteArray(byte[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      WriteLength(value.Length);
      Write(value);
    }

    public void WriteArray(sbyte[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      WriteLength(value.Length);
      Write(value);
    }

    public void WriteArray(short[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      WriteLength(value.Length);
      Write(value);
    }

    public void WriteArray(ushort[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      WriteLength(value.Length);
      Write(value);
    }

    public void WriteArray(int[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      WriteLength(value.Length);
      Write(value);
    }

    public void WriteArray(uint[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      WriteLength(value.Length);
      Write(value);
    }

    public void WriteArray(long[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      WriteLength(value.Length);
      Write(value);
    }

    public void WriteArray(ulong[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      WriteLength(value.Length);
      Write(value);
    }

    public void WriteArray(float[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      WriteLength(value.Length);
      Write(value);
    }

    public void WriteArray(double[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      WriteLength(value.Length);
      Write(value);
    }

    public void WriteArray(string[] value)
    {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      WriteLength(value.Length);
      Write(value);
    }

    /// <summary>
    /// Writes a non-negative length in 7-bit groups, lowest group first, with the high bit set on
    /// every byte except the last, so an int needs at most 5 bytes. For 300, the first byte is 300
    /// &amp; 0xFF = 0x2C and the remainder is 2, so the continuation bit turns that byte into 0xAC;
    /// then 0x02 is written on its own, giving AC 02. Any value below 128 takes a single byte.
    /// </summary>
    public void WriteLength(int value)
    {
      if (value < 0) {
        throw new ArgumentOutOfRangeException("value");
      }
      var arr = new byte[5];
      var pos = 0;
      do {
        var b = (byte)(value & 0xFF);
        value >>= 7;
        if (value != 0) {
          b |= (byte)0x80;
        }
        arr[pos] = b;
        pos++;
      } while (value != 0);
      WriteArrayAsBytes(arr, 1, 0, pos);
    }

    /// <summary>
    /// Writes every element of the array, starting at element 0.
    /// </summary>
    protected void WriteArrayAsBytes(Array arr, int elementSize)
    {
      WriteArrayAsBytes(arr, elementSize, 0, arr.Length);
    }

    protected abstract void WriteArrayAsBytes(Array arr, int elementSize, int offset, int elementsCount);
  }
}
