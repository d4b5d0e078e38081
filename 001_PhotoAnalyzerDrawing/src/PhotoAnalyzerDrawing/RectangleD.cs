using System;
using System.Drawing;

namespace PhotoAnalyzerDrawing
{
    /// <summary>
    /// Rectangle in drawing units. Width and Height may be negative (a box dragged right to left or
    /// downward); Contains and IntersectsWith work on the normalised rectangle.
    /// </summary>
    public struct RectangleD
    {
        public static readonly RectangleD Empty = new RectangleD();

        double mX;
        double mY;
        double mWidth;
        double mHeight;

        public double X { get { return mX; } set { mX = value; } }
        public double Y { get { return mY; } set { mY = value; } }
        public double Width { get { return mWidth; } set { mWidth = value; } }
        public double Height { get { return mHeight; } set { mHeight = value; } }

        public PointD Location
        {
            get { return new PointD(mX, mY); }
            set { mX = value.X; mY = value.Y; }
        }

        public PointD Size
        {
            get { return new PointD(mWidth, mHeight); }
            set { mWidth = value.X; mHeight = value.Y; }
        }

        public RectangleD(PointD location, PointD size) : this(location.X, location.Y, size.X, size.Y)
        {
        }

        public RectangleD(double x, double y, double width, double height)
        {
            mX = x;
            mY = y;
            mWidth = width;
            mHeight = height;
        }

        double __MinX { get { return Math.Min(mX, mX + mWidth); } }
        double __MaxX { get { return Math.Max(mX, mX + mWidth); } }
        double __MinY { get { return Math.Min(mY, mY + mHeight); } }
        double __MaxY { get { return Math.Max(mY, mY + mHeight); } }

        /// <summary>
        /// A point on an edge counts as contained.
        /// </summary>
        public bool Contains(PointD pt)
        {
            return pt.X >= __MinX && pt.X <= __MaxX && pt.Y >= __MinY && pt.Y <= __MaxY;
        }

        /// <summary>
        /// Rectangles that only touch along an edge count as intersecting.
        /// </summary>
        public bool IntersectsWith(RectangleD r)
        {
            return r.__MinX <= __MaxX && r.__MaxX >= __MinX && r.__MinY <= __MaxY && r.__MaxY >= __MinY;
        }

        public RectangleF ToRectangleF()
        {
            return new RectangleF((float)mX, (float)mY, (float)mWidth, (float)mHeight);
        }

        public override string ToString()
        {
            return "{Location=" + Location + ", Size=" + Size + "}";
        }
    }
}
