using System;

namespace PhotoAnalyzerDrawing.ImageUnwrap
{

    //===============================================================================
    //
    //  MATRIX 3x3
    //
    //===============================================================================

    /// <summary>3 x 3 matrix.</summary>
    public struct Matrix3x3 {

        /// <summary>Gets unit matrix.</summary>
        public static readonly Matrix3x3 Identity = new Matrix3x3(1, 0, 0, 0, 1, 0, 0, 0, 1);

        private double mV00;
        private double mV01;
        private double mV02;
        private double mV10;
        private double mV11;
        private double mV12;
        private double mV20;
        private double mV21;
        private double mV22;

        /// <summary>Multiplies two matrices.</summary>
        /// <param name="a">First matrix.</param>
        /// <param name="b">Second matrix.</param>
        /// <returns>Product of two matrices.</returns>
        public static Matrix3x3 operator * (Matrix3x3 a, Matrix3x3 b) {
            // Row-by-column product; a * b applies b to a point first, then a.
            return new Matrix3x3(
                a.mV00 * b.mV00 + a.mV01 * b.mV10 + a.mV02 * b.mV20,
                a.mV00 * b.mV01 + a.mV01 * b.mV11 + a.mV02 * b.mV21,
                a.mV00 * b.mV02 + a.mV01 * b.mV12 + a.mV02 * b.mV22,
                a.mV10 * b.mV00 + a.mV11 * b.mV10 + a.mV12 * b.mV20,
                a.mV10 * b.mV01 + a.mV11 * b.mV11 + a.mV12 * b.mV21,
                a.mV10 * b.mV02 + a.mV11 * b.mV12 + a.mV12 * b.mV22,
                a.mV20 * b.mV00 + a.mV21 * b.mV10 + a.mV22 * b.mV20,
                a.mV20 * b.mV01 + a.mV21 * b.mV11 + a.mV22 * b.mV21,
                a.mV20 * b.mV02 + a.mV21 * b.mV12 + a.mV22 * b.mV22
            );
        }

        /// <summary>Initializes a new instance of the <see cref="Matrix3x3"/> structure.</summary>
        public Matrix3x3(double v00, double v01, double v02, double v10, double v11, double v12, double v20, double v21, double v22) {
            mV00 = v00; mV01 = v01; mV02 = v02;
            mV10 = v10; mV11 = v11; mV12 = v12;
            mV20 = v20; mV21 = v21; mV22 = v22;
        }

        /// <summary>Gets a matrix whose columns are the homogeneous coordinates of triangle ABC.</summary>
        /// <param name="a">Point A.</param>
        /// <param name="b">Point B.</param>
        /// <param name="c">Point C.</param>
        public static Matrix3x3 FromTriangle(PointD a, PointD b, PointD c) {
            // Columns are (x, y, 1), so the matrix has no inverse when the three points are
            // collinear.
            return new Matrix3x3(a.X, b.X, c.X, a.Y, b.Y, c.Y, 1, 1, 1);
        }

        /// <summary>Gets determinant of this matrix.</summary>
        public double Determinant() {
            // Cofactor expansion along the first row.
            return mV00 * (mV11 * mV22 - mV21 * mV12) - mV01 * (mV10 * mV22 - mV12 * mV20) + mV02 * (mV10 * mV21 - mV11 * mV20);
        }

        /// <summary>Returns an inverted matrix.</summary>
        public Matrix3x3 Inverse() {
            double det = Determinant();
            // Only an exact zero is rejected; a nearly degenerate triangle still inverts into very
            // large values.
            if (det == 0) {
                throw new InvalidOperationException("determinant is zero");
            }
            else {
                // Inverse by adjugate divided by the determinant.
                double inv = 1 / det;
                return new Matrix3x3(
                    inv * (mV11 * mV22 - mV21 * mV12), inv * (mV02 * mV21 - mV01 * mV22), inv * (mV01 * mV12 - mV02 * mV11),
                    inv * (mV12 * mV20 - mV10 * mV22), inv * (mV00 * mV22 - mV02 * mV20), inv * (mV10 * mV02 - mV00 * mV12),
                    inv * (mV10 * mV21 - mV20 * mV11), inv * (mV20 * mV01 - mV00 * mV21), inv * (mV00 * mV11 - mV10 * mV01)
                );
            }
        }

        /// <summary>Gets a matrix that maps triangle A0A1A2 into triangle B0B1B2.</summary>
        /// <param name="a0">A0.</param>
        /// <param name="a1">A1.</param>
        /// <param name="a2">A2.</param>
        /// <param name="b0">B0.</param>
        /// <param name="b1">B1.</param>
        /// <param name="b2">B2.</param>
        public static Matrix3x3 TriangleMapping(PointD a0, PointD a1, PointD a2, PointD b0, PointD b1, PointD b2) {
            // The inverse takes A-points to barycentric-like weights and the B matrix turns those
            // weights into B-points, so a0 maps to b0, a1 to b1 and a2 to b2.
            return FromTriangle(b0, b1, b2) * FromTriangle(a0, a1, a2).Inverse();
        }

        /// <summary>Gets a new point made from transforming specified point with this projection.</summary>
        /// <param name="pt">Point to transform.</param>
        public PointD TransformPoint(PointD pt) {
            // The bottom row is not applied; this is right for affine maps, whose bottom row stays
            // 0, 0, 1.
            return new PointD(mV00 * pt.X + mV01 * pt.Y + mV02, mV10 * pt.X + mV11 * pt.Y + mV12);
        }

    }

    //===============================================================================
    //
    //  PIXEL DATA
    //
    //===============================================================================

    /// <summary>Represents single pixel data.</summary>
    public struct PixelData {

        /// <summary>Gets or sets red component.</summary>
        public double R { get; set; }

        /// <summary>Gets or sets green component.</summary>
        public double G { get; set; }

        /// <summary>Gets or sets blue component.</summary>
        public double B { get; set; }

        /// <summary>Initializes a new instance of the <see cref="PixelData"/> structure.</summary>
        /// <param name="r">Red component.</param>
        /// <param name="g">Green component.</param>
        /// <param name="b">Blue component.</param>
        public PixelData(double r, double g, double b) {
            R = r;
            G = g;
            B = b;
        }

        public static PixelData operator - (PixelData a, PixelData b) {
            return new PixelData(a.R - b.R, a.G - b.G, a.B - b.B);
        }

        public static PixelData operator + (PixelData a, PixelData b) {
            return new PixelData(a.R + b.R, a.G + b.G, a.B + b.B);
        }

        public static PixelData operator - (PixelData a) {
            return new PixelData(-a.R, -a.G, -a.B);
        }

        /// <summary>
        /// Scaling is used for weighted blends, so components may go above 255 until ToRGB clamps
        /// them.
        /// </summary>
        public static PixelData operator * (PixelData a, double b) {
            return new PixelData(a.R * b, a.G * b, a.B * b);
        }

        public static PixelData operator * (double a, PixelData b) {
            return new PixelData(a * b.R, a * b.G, a * b.B);
        }

        public static PixelData operator / (PixelData a, double b) {
            return new PixelData(a.R / b, a.G / b, a.B / b);
        }

        /// <summary>Creates a new instance of <see cref="PixelData"/> structure from a packed integer.</summary>
        /// <param name="rgb">Packed color.</param>
        public static PixelData FromRGB(int rgb) {
            // Blue comes from the lowest byte of a Format32bppRgb pixel, so the field named R
            // holds blue and the field named B holds red; ToRGB packs them back in the same order,
            // so colours survive the round trip.
            return new PixelData(rgb & 0xFF, (rgb >> 8) & 0xFF, (rgb >> 16) & 0xFF);
        }

        /// <summary>Gets empty pixel data.</summary>
        public static readonly PixelData Empty = new PixelData(0, 0, 0);

        /// <summary>Converts this instance of <see cref="PixelData"/> to a packed color value.</summary>
        public int ToRGB() {
            // Values are clamped to 0..255 and rounded; 127.5 becomes 128.
            int r = R < 0 ? 0 : R > 255 ? 255 : (int)(R + 0.5);
            int g = G < 0 ? 0 : G > 255 ? 255 : (int)(G + 0.5);
            int b = B < 0 ? 0 : B > 255 ? 255 : (int)(B + 0.5);
            return r | (g << 8) | (b << 16);
        }

    }

} // ns: PhotoAnalyzerDrawing.ImageUnwrap
