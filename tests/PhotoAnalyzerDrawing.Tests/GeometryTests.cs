/*
 * Checks the PhotoAnalyzerDrawing geometry helpers in Utils: segment intersection, point in
 * triangle and quadrangle, nearest points, and circle–segment intersection. It also checks the
 * image Unwrapper, the project serializer, the Xml.Serialization path, and the text converter for
 * PointD. Segment and triangle cases are run with their arguments reordered, so the helpers must
 * not depend on argument or vertex order. Point comparisons use PointD equality; circle points are
 * compared to 9 decimal places.
 */
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using CALLEREX.Serialization;
using PhotoAnalyzerDrawing.ImageUnwrap;
using Xunit;

namespace PhotoAnalyzerDrawing.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Shorthand that keeps the test cases short.
        /// </summary>
        static PointD P(double x, double y) { return new PointD(x, y); }

        /// <summary>
        /// Segments are (ax,ay)–(bx,by) and (cx,cy)–(dx,dy). Touching, and overlap on one line,
        /// both count as intersecting.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 10, 10, 0, 10, 10, 0, true)]    // crossing
        [InlineData(0, 0, 10, 0, 0, 1, 10, 1, false)]     // parallel
        [InlineData(0, 0, 10, 0, 5, 0, 15, 0, true)]      // overlapping on one line
        [InlineData(0, 0, 10, 0, 11, 0, 15, 0, false)]    // on one line, apart
        [InlineData(0, 0, 10, 0, 10, 0, 10, 5, true)]     // touching at an end
        [InlineData(0, 0, 10, 0, 5, 0, 5, 5, true)]       // end lying on the other segment
        [InlineData(0, 0, 10, 0, 5, 1, 5, 5, false)]      // short of the other segment
        public void Segments_intersect(double ax, double ay, double bx, double by, double cx, double cy, double dx, double dy, bool expected)
        {
            Assert.Equal(expected, Utils.AreSegmentsIntersected(P(ax, ay), P(bx, by), P(cx, cy), P(dx, dy)));
            // Swapping the two segments must give the same answer.
            Assert.Equal(expected, Utils.AreSegmentsIntersected(P(cx, cy), P(dx, dy), P(ax, ay), P(bx, by)));
        }

        /// <summary>
        /// The triangle is (0,0), (10,0), (0,10), whose hypotenuse is x + y = 10. (6,6) gives 12,
        /// so it lies outside; points on an edge or at a corner count as inside.
        /// </summary>
        [Theory]
        [InlineData(2, 2, true)]     // inside
        [InlineData(5, 0, true)]     // on an edge
        [InlineData(0, 0, true)]     // a corner
        [InlineData(6, 6, false)]    // beyond the hypotenuse
        [InlineData(-1, 1, false)]
        public void Triangle_and_quadrangle_contain_points_on_edges(double x, double y, bool expected)
        {
            Assert.Equal(expected, Utils.TriangleContainsPoint(P(x, y), P(0, 0), P(10, 0), P(0, 10)));
            // The same triangle with its vertex order reversed.
            Assert.Equal(expected, Utils.TriangleContainsPoint(P(x, y), P(0, 10), P(10, 0), P(0, 0)));
            // the same triangle with a fourth corner on its hypotenuse
            Assert.Equal(expected, Utils.QuadrangleContainsPoint(P(x, y), P(0, 0), P(10, 0), P(5, 5), P(0, 10)));
        }

        [Fact]
        public void Quadrangle_that_is_not_convex()
        {
            // b is a dent: (5, 1) lies in the notch below it, although triangle a-b-c holds it
            PointD a = P(0, 0), b = P(5, 2), c = P(10, 0), d = P(5, 10);
            Assert.False(Utils.QuadrangleContainsPoint(P(5, 1), a, b, c, d));
            // (5,5) lies inside the quadrangle, above the dent at b.
            Assert.True(Utils.QuadrangleContainsPoint(P(5, 5), a, b, c, d));
        }

        [Fact]
        public void Nearest_points_of_segment_and_line()
        {
            PointD foot;
            // The perpendicular from (5,3) onto (0,0)–(10,0) lands at (5,0), inside the segment,
            // so the call returns true.
            Assert.True(Utils.GetNearestPointOfSegment(P(5, 3), P(0, 0), P(10, 0), out foot));
            Assert.Equal(P(5, 0), foot);
            // foot beyond the end: the end is nearest, and there is no perpendicular
            Assert.False(Utils.GetNearestPointOfSegment(P(12, 3), P(0, 0), P(10, 0), out foot));
            Assert.Equal(P(10, 0), foot);
            // The overload without out returns the nearest point directly, here the end (10,0).
            Assert.Equal(P(10, 0), Utils.GetNearestPointOfSegment(P(12, 3), P(0, 0), P(10, 0)));
            // The line is not clamped to the segment, so the foot lands at (12,0), past the end.
            Assert.Equal(P(12, 0), Utils.GetNearestPointOfLine(P(12, 3), P(0, 0), P(10, 0)));
        }

        /// <summary>
        /// The circle is centred at (0,0) with radius 5. The line y = 5 touches it only at (0,5),
        /// and y = 6 misses. A segment from -2 to 2 stays inside and never crosses the boundary, so
        /// it gives no points.
        /// </summary>
        [Theory]
        [InlineData(-10, 0, 10, 0, 2)]   // through: enters and leaves
        [InlineData(0, 0, 10, 0, 1)]     // from the center: leaves once
        [InlineData(-10, 5, 10, 5, 1)]   // tangent
        [InlineData(-10, 6, 10, 6, 0)]   // misses
        [InlineData(-2, 0, 2, 0, 0)]     // wholly inside
        public void Circle_and_segment_intersections(double x1, double y1, double x2, double y2, int count)
        {
            var pts = Utils.GetCircleAndSegmentIntersectionPoints(P(x1, y1), P(x2, y2), P(0, 0), 5);
            Assert.Equal(count, pts.Length);
            // Each point must lie 5 from the centre, to 9 decimal places.
            Assert.All(pts, p => Assert.Equal(5, p.Module, 9));
            // ordered from the start of the segment
            Assert.Equal(pts.OrderBy(p => (p - P(x1, y1)).Module), pts);
        }

        [Fact]
        public void Unwrapper_maps_a_mirrored_quadrangle()
        {
            // left half red, right half blue; the corners swap left and right
            var src = new Bitmap(101, 101);
            using (var g = Graphics.FromImage(src))
            {
                // Red covers x 0..49 and blue x 50..100.
                g.FillRectangle(Brushes.Red, 0, 0, 50, 101);
                g.FillRectangle(Brushes.Blue, 50, 0, 51, 101);
            }
            // The second point of each pair spans the 200×100 DestinationRectangle. The first
            // points send source x 100 to the left edge and x 0 to the right, which mirrors the
            // image.
            var u = new Unwrapper
            {
                SourceImage = src,
                TopLeft = new UnwrapPoint(P(100, 0), P(0, 0)),
                TopRight = new UnwrapPoint(P(0, 0), P(200, 0)),
                BottomLeft = new UnwrapPoint(P(100, 100), P(0, 100)),
                BottomRight = new UnwrapPoint(P(0, 100), P(200, 100)),
            };
            u.AutodetectOutputImageSize();
            // Autodetection gives 101×101 here, not the 200×100 destination size.
            Assert.Equal(new Size(101, 101), u.OutputImageSize);
            Assert.Equal(new RectangleD(0, 0, 200, 100), u.DestinationRectangle);

            var result = u.Unwrap();
            // Output x 20 comes from the blue right half and x 80 from the red left half. Masking
            // with 0xFFFFFF compares only RGB and ignores alpha.
            Assert.Equal(Color.Blue.ToArgb() & 0xFFFFFF, result.GetPixel(20, 50).ToArgb() & 0xFFFFFF);
            Assert.Equal(Color.Red.ToArgb() & 0xFFFFFF, result.GetPixel(80, 50).ToArgb() & 0xFFFFFF);
        }

        [Fact]
        public void Project_data_round_trips_through_the_project_serializer()
        {
            var data = new ProjectData { ImageData = new byte[] { 1, 2, 255 }, DimensionScaleFactor = 2.5 };
            data.UnwrapSettings = new UnwrapSettings
            {
                TopLeft = new UnwrapPoint(P(1.5, 2), P(-3, 4.25)),
                BottomRight = new UnwrapPoint(P(640, 480), P(100, -50)),
            };
            data.DrawingObjects.Add(new cDrawingBlock { Location = P(10, -20), Size = P(60, 90) });

            // Turned into text and parsed back, so the test covers reading XML as well as building
            // it.
            XElement xml = Serializer.SerializeObject(data);
            var back = (ProjectData)Serializer.DeserializeObject(XElement.Parse(xml.ToString()), new SerializerDependecyResolver());

            Assert.Equal(data.ImageData, back.ImageData);
            Assert.Equal(2.5, back.DimensionScaleFactor);
            // UnwrapPoint is compared with its == operator rather than with Assert.Equal.
            Assert.True(data.UnwrapSettings.TopLeft == back.UnwrapSettings.TopLeft);
            Assert.True(data.UnwrapSettings.BottomRight == back.UnwrapSettings.BottomRight);
            // Exactly one drawing object must come back, and it must be a cDrawingBlock.
            var block = Assert.IsType<cDrawingBlock>(Assert.Single(back.DrawingObjects));
            Assert.Equal(P(10, -20), block.Location);
            Assert.Equal(P(60, 90), block.Size);
        }

        [Fact]
        public void Xml_serialization_works_after_an_expression_was_compiled()
        {
            // A compiled expression leaves a dynamic assembly in the domain, which has no exported types.
            System.Linq.Expressions.Expression.Lambda<System.Func<int>>(System.Linq.Expressions.Expression.Constant(1)).Compile()();
            var circle = new cDrawingCircle { Center = P(1.5, -2), Radius = 3 };
            // Xml.Serialization is a separate path from the Serializer used in the test above.
            var xml = Xml.Serialization.SerializeObject(circle);
            var back = Assert.IsType<cDrawingCircle>(Xml.Serialization.DeserializeObject(XElement.Parse(xml.ToString())));
            Assert.Equal(P(1.5, -2), back.Center);
            Assert.Equal(3.0, back.Radius);
        }

        [Fact]
        public void Point_text_form_of_the_unwrap_editor_is_read()
        {
            var c = new PointDConverter();
            // The text form is "x; y": semicolon-separated, spaces allowed.
            Assert.Equal(P(12.5, -3), (PointD)c.ConvertFrom("12.5; -3"));
            // An empty string reads as PointD.Empty.
            Assert.Equal(PointD.Empty, (PointD)c.ConvertFromInvariantString(""));
            // A single number without the second coordinate throws FormatException.
            Assert.Throws<System.FormatException>(() => c.ConvertFrom("12.5"));
        }
    }
}
