/*
 * Implements BitWriter by sending every value straight to a Stream, with multi-byte numbers laid
 * out in the platform byte order that BitConverter produces.
 */
using System;
using System.IO;

namespace UniContainer {
  public class BitStreamWriter : BitWriter {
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
    /// Copies elementsCount elements, starting at element number offset, into one byte buffer and
    /// writes it in a single call; with elementSize 4, offset 2 and count 3 it copies bytes 8 to 19
    /// of the array.
    /// </summary>
    protected override void WriteArrayAsBytes(Array arr, int elementSize, int offset, int elementsCount)
    {
      if (arr == null) {
        throw new ArgumentNullException("arr");
      }
      byte[] buf = new byte[elementSize * elementsCount];
      Buffer.BlockCopy(arr, elementSize * offset, buf, 0, elementSize * elementsCount);
      __WriteBytes(buf);
    }

    private void __WriteBytes(byte[] arr)
    {
      mStream.Write(arr, 0, arr.Length);
    }

    public BitStreamWriter(Stream stream)
    {
      if (stream == null) {
        throw new ArgumentNullException("stream");
      }
      mStream = stream;
    }
  }
}
