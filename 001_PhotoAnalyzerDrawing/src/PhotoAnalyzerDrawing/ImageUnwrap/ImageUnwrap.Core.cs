using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace PhotoAnalyzerDrawing.ImageUnwrap
{

    //===============================================================================
    //
    //  IMAGE DATA
    //
    //===============================================================================

    /// <summary>Provides helper access to image bit map.</summary>
    public class ImageData {

        /// <summary>Gets image data.</summary>
        public int[] Data { get; private set; }

        /// <summary>Gets image width.</summary>
        public int Width { get; private set; }

        /// <summary>Gets image height.</summary>
        public int Height { get; private set; }

        /// <summary>Gets interpolated image pixel data.</summary>
        /// <param name="x">X pixel.</param>
        /// <param name="y">Y pixel.</param>
        public int this[double x, double y] {
            get {
                // Truncation floors only for non-negative coordinates; values between -1 and 0
                // land on column or row 0 and blend with the zero returned outside the image.
                int iX = (int)x, iY = (int)y;
                PixelData p0 = PixelData.FromRGB(this[iX, iY]);
                // The right and lower neighbours may fall outside the image, so edge pixels blend
                // toward black instead of throwing.
                PixelData p1 = PixelData.FromRGB(this[iX + 1, iY]);
                PixelData p2 = PixelData.FromRGB(this[iX, iY + 1]);
                PixelData p3 = PixelData.FromRGB(this[iX + 1, iY + 1]);
                double x1 = x - iX, y1 = y - iY;
                // Bilinear blend: at x=2.25 the result is 75% of column 2 and 25% of column 3,
                // then the two rows are blended the same way by y1.
                PixelData px1 = p0 * (1 - x1) + p1 * x1, px2 = p2 * (1 - x1) + p3 * x1;
                PixelData pix = px1 * (1 - y1) + px2 * y1;
                return pix.ToRGB();
            }
        }

        /// <summary>Gets or sets image pixel data at specified location.</summary>
        /// <param name="x">X pixel.</param>
        /// <param name="y">Y pixel.</param>
        public int this[int x, int y] {
            get {
                // Reads outside the image return 0 (black), which the interpolating indexer relies
                // on at the borders.
                if (x < 0 || y < 0 || x >= Width || y >= Height) {
                    return 0;
                }
                else {
                    return Data[x + y * Width];
                }
            }
            set {
                // Writes outside the image are silently ignored.
                if (x < 0 || y < 0 || x >= Width || y >= Height) {
                    return;
                }
                Data[x + y * Width] = value;
            }
        }

        /// <summary>Initializes a new instance of the <see cref="ImageData"/> class.</summary>
        /// <param name="image">Image to use.</param>
        public ImageData(Image image) {
            if (image == null) {
                throw new ArgumentNullException("image");
            }
            //
            Width = image.Width;
            Height = image.Height;
            // Pixels are stored row by row with no padding, so pixel (x, y) sits at x + y * Width.
            Data = new int[Width * Height];
            //
            using (Bitmap bmp = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb)) {
                using (Graphics g = Graphics.FromImage(bmp)) {
                    // Redrawing into a fixed 32bpp bitmap gives every source format the same
                    // layout before copying.
                    g.DrawImage(image, new Rectangle(0, 0, Width, Height), new Rectangle(0, 0, Width, Height), GraphicsUnit.Pixel);
                }
                System.Drawing.Imaging.BitmapData bd = bmp.LockBits(new Rectangle(0, 0, Width, Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                IntPtr ptr = bd.Scan0;
                for (int y = 0; y < Height; y++) {
                    // Stride can exceed Width * 4, so each row is copied on its own and the
                    // pointer moves by Stride.
                    Marshal.Copy(ptr, Data, y * Width, Width);
                    ptr += bd.Stride;
                }
                bmp.UnlockBits(bd);
            }
        }

        /// <summary>Converts this instance of <see cref="ImageData"/> to <see cref="Bitmap"/>.</summary>
        public Bitmap ToBitmap() {
            Bitmap bmp = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            System.Drawing.Imaging.BitmapData bd = bmp.LockBits(new Rectangle(0, 0, Width, Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            IntPtr ptr = bd.Scan0;
            for (int y = 0; y < Height; y++) {
                // Rows are written one at a time because the bitmap stride may differ from the
                // array row length.
                Marshal.Copy(Data, y * Width, ptr, Width);
                ptr += bd.Stride;
            }
            bmp.UnlockBits(bd);
            return bmp;
        }

        /// <summary>Initializes a new instance of the <see cref="ImageData"/> class.</summary>
        /// <param name="width">Image width.</param>
        /// <param name="height">Image height.</param>
        public ImageData(int width, int height) {
            // No checks here: a negative size fails at allocation, and zero gives an empty image.
            Data = new int[width * height];
            Width = width;
            Height = height;
        }

    }

} // ns: PhotoAnalyzerDrawing.ImageUnwrap
