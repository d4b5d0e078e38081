using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    /// <summary>
    /// Cursor helpers. On Windows the cursor is made with CreateIconIndirect; under Mono, which
    /// has no user32, it is built as an in-memory .cur file and loaded through Cursor(Stream).
    /// </summary>
    public static class Win32Utils
    {
        [StructLayout(LayoutKind.Sequential)]
        struct ICONINFO
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [DllImport("user32.dll")]
        static extern bool GetIconInfo(IntPtr hIcon, ref ICONINFO pIconInfo);
        [DllImport("user32.dll")]
        static extern IntPtr CreateIconIndirect(ref ICONINFO icon);
        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr hIcon);
        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Makes a cursor from the bitmap with the hot spot at (xHotSpot, yHotSpot). Fully
        /// transparent pixels are transparent in the cursor.
        /// </summary>
        public static Cursor CreateCursor(Bitmap bmp, int xHotSpot, int yHotSpot)
        {
            if (bmp == null)
                throw new ArgumentNullException(nameof(bmp));
            return IsMono ? __CreateCursorFromCurFile(bmp, xHotSpot, yHotSpot) : __CreateCursorWin32(bmp, xHotSpot, yHotSpot);
        }

        static Cursor __CreateCursorWin32(Bitmap bmp, int xHotSpot, int yHotSpot)
        {
            IntPtr hIcon = bmp.GetHicon();
            var info = new ICONINFO();
            GetIconInfo(hIcon, ref info);
            DestroyIcon(hIcon);
            info.fIcon = false;
            info.xHotspot = xHotSpot;
            info.yHotspot = yHotSpot;
            IntPtr hCursor = CreateIconIndirect(ref info);
            DeleteObject(info.hbmMask);
            DeleteObject(info.hbmColor);
            return new Cursor(hCursor);
        }

        static Cursor __CreateCursorFromCurFile(Bitmap bmp, int xHotSpot, int yHotSpot)
        {
            int w = Math.Min(bmp.Width, 256);
            int h = Math.Min(bmp.Height, 256);
            int maskStride = ((w + 31) / 32) * 4;
            int xorSize = w * h * 4;
            int andSize = maskStride * h;

            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            // ICONDIR: reserved, type 2 (cursor), one image
            bw.Write((ushort)0);
            bw.Write((ushort)2);
            bw.Write((ushort)1);
            // ICONDIRENTRY: 0 stands for 256
            bw.Write((byte)(w == 256 ? 0 : w));
            bw.Write((byte)(h == 256 ? 0 : h));
            bw.Write((byte)0);
            bw.Write((byte)0);
            bw.Write((ushort)xHotSpot);
            bw.Write((ushort)yHotSpot);
            bw.Write((uint)(40 + xorSize + andSize));
            bw.Write((uint)22);
            // BITMAPINFOHEADER; the height counts the XOR and AND images together
            bw.Write(40);
            bw.Write(w);
            bw.Write(h * 2);
            bw.Write((ushort)1);
            bw.Write((ushort)32);
            bw.Write(0);
            bw.Write(xorSize + andSize);
            bw.Write(0);
            bw.Write(0);
            bw.Write(0);
            bw.Write(0);
            // XOR image, bottom-up BGRA
            for (int y = h - 1; y >= 0; y--)
            {
                for (int x = 0; x < w; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    bw.Write(c.B);
                    bw.Write(c.G);
                    bw.Write(c.R);
                    bw.Write(c.A);
                }
            }
            // AND mask, bottom-up, a set bit keeps the screen pixel
            for (int y = h - 1; y >= 0; y--)
            {
                byte[] row = new byte[maskStride];
                for (int x = 0; x < w; x++)
                {
                    if (bmp.GetPixel(x, y).A == 0)
                        row[x / 8] |= (byte)(0x80 >> (x % 8));
                }
                bw.Write(row);
            }
            bw.Flush();
            ms.Position = 0;
            return new Cursor(ms);
        }
    }
}
