using System;
using System.Drawing;
using System.IO;

namespace PhotoAnalyzer
{
    internal static class Utils
    {
        public static bool ObjectsAreEqual(object a, object b)
        {
            return a == null ? b == null : a.Equals(b);
        }

        /// <summary>
        /// The image is copied out of the stream, so the stream can be closed here.
        /// </summary>
        public static Image ImageFromBytes(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            using (Image img = Image.FromStream(ms))
            {
                return new Bitmap(img);
            }
        }
    }
}
