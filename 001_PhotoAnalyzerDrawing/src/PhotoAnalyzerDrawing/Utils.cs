using System;
using System.Collections.Generic;

namespace PhotoAnalyzerDrawing
{
    /// <summary>
    /// Geometry helpers for drawing objects and snapping. Points lying on an edge or a segment end
    /// count as inside or intersecting.
    /// </summary>
    public static class Utils
    {
        public static bool ObjectsAreEqual(object a, object b)
        {
            return Equals(a, b);
        }

        /// <summary>
        /// Orders the pair so that min &lt;= max afterwards.
        /// </summary>
        public static void SwapMinMax(ref double min, ref double max)
        {
            if (min > max)
            {
                double t = min;
                min = max;
                max = t;
            }
        }

        static double __Cross(PointD o, PointD a, PointD b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }

        static bool __OnSegment(PointD p, PointD a, PointD b)
        {
            return Math.Min(a.X, b.X) <= p.X && p.X <= Math.Max(a.X, b.X)
                && Math.Min(a.Y, b.Y) <= p.Y && p.Y <= Math.Max(a.Y, b.Y);
        }

        /// <summary>
        /// True when segments a1-a2 and b1-b2 share at least one point: crossing, touching at an
        /// end, or overlapping on one line. Parallel segments on different lines never intersect.
        /// </summary>
        public static bool AreSegmentsIntersected(PointD a1, PointD a2, PointD b1, PointD b2)
        {
            double d1 = __Cross(b1, b2, a1);
            double d2 = __Cross(b1, b2, a2);
            double d3 = __Cross(a1, a2, b1);
            double d4 = __Cross(a1, a2, b2);

            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
                return true;

            if (d1 == 0 && __OnSegment(a1, b1, b2)) return true;
            if (d2 == 0 && __OnSegment(a2, b1, b2)) return true;
            if (d3 == 0 && __OnSegment(b1, a1, a2)) return true;
            if (d4 == 0 && __OnSegment(b2, a1, a2)) return true;
            return false;
        }

        /// <summary>
        /// Points where the segment start-end meets the circle, ordered from start to end: none,
        /// one (tangent, or only one crossing within the segment) or two.
        /// </summary>
        public static PointD[] GetCircleAndSegmentIntersectionPoints(PointD start, PointD end, PointD center, double radius)
        {
            PointD d = end - start;
            PointD f = start - center;
            double a = d.Module2;
            if (a == 0)
                return new PointD[0];
            double b = 2 * (f.X * d.X + f.Y * d.Y);
            double c = f.Module2 - radius * radius;
            double disc = b * b - 4 * a * c;
            if (disc < 0)
                return new PointD[0];

            var res = new List<PointD>(2);
            double sq = Math.Sqrt(disc);
            double t1 = (-b - sq) / (2 * a);
            double t2 = (-b + sq) / (2 * a);
            if (t1 >= 0 && t1 <= 1)
                res.Add(start + d * t1);
            if (disc > 0 && t2 >= 0 && t2 <= 1)
                res.Add(start + d * t2);
            return res.ToArray();
        }

        /// <summary>
        /// Foot of the perpendicular from pt to the infinite line through a and b; a when a == b.
        /// </summary>
        public static PointD GetNearestPointOfLine(PointD pt, PointD a, PointD b)
        {
            PointD d = b - a;
            double len2 = d.Module2;
            if (len2 == 0)
                return a;
            double t = ((pt.X - a.X) * d.X + (pt.Y - a.Y) * d.Y) / len2;
            return a + d * t;
        }

        /// <summary>
        /// Point of segment a-b nearest to pt: the foot of the perpendicular, or the nearer end when
        /// the foot lies outside the segment.
        /// </summary>
        public static PointD GetNearestPointOfSegment(PointD pt, PointD a, PointD b)
        {
            PointD res;
            GetNearestPointOfSegment(pt, a, b, out res);
            return res;
        }

        /// <summary>
        /// Like the other form, and returns true only when the perpendicular foot lies within the
        /// segment (ends included). A zero-length segment has no foot and gives false.
        /// </summary>
        public static bool GetNearestPointOfSegment(PointD pt, PointD a, PointD b, out PointD nearest)
        {
            PointD d = b - a;
            double len2 = d.Module2;
            if (len2 == 0)
            {
                nearest = a;
                return false;
            }
            double t = ((pt.X - a.X) * d.X + (pt.Y - a.Y) * d.Y) / len2;
            if (t < 0)
            {
                nearest = a;
                return false;
            }
            if (t > 1)
            {
                nearest = b;
                return false;
            }
            nearest = a + d * t;
            return true;
        }

        /// <summary>
        /// Point in triangle a-b-c, either winding; points on an edge count as inside.
        /// </summary>
        public static bool TriangleContainsPoint(PointD pt, PointD a, PointD b, PointD c)
        {
            double d1 = __Cross(a, b, pt);
            double d2 = __Cross(b, c, pt);
            double d3 = __Cross(c, a, pt);
            bool hasNeg = d1 < 0 || d2 < 0 || d3 < 0;
            bool hasPos = d1 > 0 || d2 > 0 || d3 > 0;
            if (hasNeg && hasPos)
                return false;
            if (hasNeg || hasPos)
                return true;
            // degenerate triangle: inside only on one of its edges
            return __OnSegment(pt, a, b) || __OnSegment(pt, b, c) || __OnSegment(pt, c, a);
        }

        /// <summary>
        /// Point in the quadrangle with corners a, b, c, d in order around it (convex or not);
        /// points on an edge count as inside.
        /// </summary>
        public static bool QuadrangleContainsPoint(PointD pt, PointD a, PointD b, PointD c, PointD d)
        {
            PointD[] q = { a, b, c, d };
            bool inside = false;
            for (int i = 0, j = 3; i < 4; j = i++)
            {
                if (__Cross(q[j], q[i], pt) == 0 && __OnSegment(pt, q[j], q[i]))
                    return true;
                if ((q[i].Y > pt.Y) != (q[j].Y > pt.Y)
                    && pt.X < (q[j].X - q[i].X) * (pt.Y - q[i].Y) / (q[j].Y - q[i].Y) + q[i].X)
                    inside = !inside;
            }
            return inside;
        }
    }
}
