/*
 * A double-precision 2D point and vector with arithmetic, length, rounding and conversions to the
 * float and integer System.Drawing types, plus a TypeConverter that writes and reads it as
 * invariant-culture "x; y" text. ToString calls the converter's ToText, so printed text and
 * property-grid text are the same and ConvertFrom can parse either back. Equality is an exact
 * component comparison, used by ==, != and Equals alike.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace PhotoAnalyzerDrawing
{
    /// <summary>
    /// Point or vector in drawing units (double precision). Saved and edited as "x; y".
    /// </summary>
    [TypeConverter(typeof(PointDConverter))]
    public struct PointD
    {
        /// <summary>
        /// The default value (0, 0). IsEmpty is true for it and for any point whose components
        /// compare equal to zero, -0.0 included.
        /// </summary>
        public static readonly PointD Empty = new PointD();

        double mX;
        double mY;

        public double X { get { return mX; } set { mX = value; } }
        public double Y { get { return mY; } set { mY = value; } }

        [Browsable(false)]
        public bool IsEmpty { get { return mX == 0 && mY == 0; } }

        /// <summary>
        /// Length of the vector.
        /// </summary>
        [Browsable(false)]
        public double Module { get { return Math.Sqrt(mX * mX + mY * mY); } }

        /// <summary>
        /// Squared length of the vector.
        /// </summary>
        [Browsable(false)]
        public double Module2 { get { return mX * mX + mY * mY; } }

        public PointD(double x, double y)
        {
            mX = x;
            mY = y;
        }

        public PointD(Point pt) : this(pt.X, pt.Y)
        {
        }

        public PointD Round()
        {
            // Math.Round without a mode rounds halves to the even integer, so 0.5 gives 0 and 1.5
            // gives 2. ToPoint and ToSize round the same way.
            return new PointD(Math.Round(mX), Math.Round(mY));
        }

        public PointF ToPointF()
        {
            // Narrowing to float keeps only about seven significant digits, so large or finely
            // placed coordinates shift slightly.
            return new PointF((float)mX, (float)mY);
        }

        public Point ToPoint()
        {
            return new Point((int)Math.Round(mX), (int)Math.Round(mY));
        }

        public Size ToSize()
        {
            return new Size((int)Math.Round(mX), (int)Math.Round(mY));
        }

        public static PointD operator +(PointD a, PointD b) { return new PointD(a.mX + b.mX, a.mY + b.mY); }
        public static PointD operator -(PointD a, PointD b) { return new PointD(a.mX - b.mX, a.mY - b.mY); }
        public static PointD operator -(PointD a) { return new PointD(-a.mX, -a.mY); }
        public static PointD operator *(PointD a, double k) { return new PointD(a.mX * k, a.mY * k); }
        public static PointD operator /(PointD a, double k) { return new PointD(a.mX / k, a.mY / k); }
        /// <summary>
        /// There is no tolerance. Results of different arithmetic paths, such as 0.1 + 0.2 and 0.3,
        /// are unequal, and a NaN component makes a point unequal to itself.
        /// </summary>
        public static bool operator ==(PointD a, PointD b) { return a.mX == b.mX && a.mY == b.mY; }
        public static bool operator !=(PointD a, PointD b) { return !(a == b); }

        public override bool Equals(object obj)
        {
            return obj is PointD && this == (PointD)obj;
        }

        public override int GetHashCode()
        {
            // Scaling the Y hash by 397 keeps (a, b) and (b, a) from hashing alike, which a plain
            // XOR of the two hashes would do.
            return mX.GetHashCode() ^ (mY.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return PointDConverter.ToText(this);
        }
    }

    /// <summary>
    /// Converts PointD to and from "x; y" with invariant numbers; an empty text is PointD.Empty.
    /// </summary>
    public class PointDConverter : TypeConverter
    {
        internal static string ToText(PointD p)
        {
            // "R" keeps enough digits for double.Parse to give back the same value, so (0.1, -2)
            // is written as "0.1; -2" and reads back exactly.
            return p.X.ToString("R", CultureInfo.InvariantCulture) + "; " + p.Y.ToString("R", CultureInfo.InvariantCulture);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            // Non-string input is passed to the base TypeConverter, which handles it or throws.
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            s = s.Trim();
            // Text of only whitespace trims to nothing and gives Empty instead of a parse error.
            if (s.Length == 0)
                return PointD.Empty;
            string[] parts = s.Split(';');
            // Exactly one ';' is required, so both "5" and "1;2;3" throw. A part that is not a
            // number throws from double.Parse instead.
            if (parts.Length != 2)
                throw new FormatException("\"" + s + "\" is not a point; expected \"x; y\"");
            return new PointD(
                double.Parse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture),
                double.Parse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Other destination types, or a value that is not a PointD, go to the base converter.
            if (destinationType == typeof(string) && value is PointD)
                return ToText((PointD)value);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
