/*
 * Turns a linear dimension into a list of simple items and answers drawing, bounds, hit-testing
 * and distance queries from that list. The items are lines for the dimension line, arrowheads and
 * extension lines, plus an optional rotated text box. Every public method rebuilds the list with
 * __Build, so nothing is cached and changed arguments take effect on the next call. Geometry stays
 * in drawing units; only __Line.Draw and __Text.Draw convert to screen coordinates. Styles other
 * than Aligned, Horizontal and Vertical produce an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotoAnalyzerDrawing
{
    public class cLinearDimensionRenderer
    {
        /// <summary>
        /// Returns the smallest distance from point to any item, or double.MaxValue when the list
        /// is empty.
        /// </summary>
        public static double GetDistance(cLinearDimensionDrawingArgs ldmArgs, PointD point)
        {
            var items = __Build(ldmArgs);
            double distance = double.MaxValue;
            foreach (var item in items)
            {
                distance = Math.Min(distance, item.GetDistanceToPoint(point));
            }
            return distance;
        }
        public static void Draw(cDrawingPaintArgs args, cLinearDimensionDrawingArgs ldmArgs)
        {
            System.Drawing.Pen pen = args.GetActivePen(ldmArgs.Color);
            System.Drawing.Brush brush = args.GetActiveBrush(ldmArgs.Color);
            var items = __Build(ldmArgs);
            // Restoring in finally keeps the caller's Graphics state intact even if an item throws
            // while drawing.
            var gstate = args.Graphics.Save();
            try
            {
                foreach (var item in items)
                    item.Draw(args, pen, brush);
            }
            finally
            {
                args.Graphics.Restore(gstate);
            }
        }
        /// <summary>
        /// Only the four rectangle edges are tested, so items lying wholly inside r without
        /// touching an edge return false.
        /// </summary>
        public static bool IntersectsWithRectangle(cLinearDimensionDrawingArgs ldmArgs, RectangleD r)
        {
            var items = __Build(ldmArgs);
            if (IntersectsWithSegment(items, r.Location, r.Location + new PointD(r.Width, 0)))
                return true;
            if (IntersectsWithSegment(items, r.Location, r.Location + new PointD(0, r.Height)))
                return true;
            // These two edges run from the opposite corner, r.Location + r.Size, back to the two
            // adjacent corners.
            if (IntersectsWithSegment(items, r.Location + r.Size, r.Location + new PointD(r.Width, 0)))
                return true;
            if (IntersectsWithSegment(items, r.Location + r.Size, r.Location + new PointD(0, r.Height)))
                return true;
            return false;
        }
        public static bool IntersectsWithSegment(cLinearDimensionDrawingArgs ldmArgs, PointD start, PointD end)
        {
            var items = __Build(ldmArgs);
            return IntersectsWithSegment(items, start, end);
        }
        private static bool IntersectsWithSegment(List<__Item> items, PointD start, PointD end)
        {
            foreach (var item in items)
            {
                if (item.IntersectsWithSegment(start, end))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Feeds every line endpoint and text corner to the BoundsCalculator; arrowheads are lines,
        /// so they are included.
        /// </summary>
        public static RectangleD GetBounds(cLinearDimensionDrawingArgs ldmArgs)
        {
            var items = __Build(ldmArgs);
            BoundsCalculator bc = new BoundsCalculator();
            foreach (var item in items)
                item.ToBounds(bc);
            return bc.Result;
        }
        private static List<__Item> __Build(cLinearDimensionDrawingArgs ldmArgs)
        {
            List<__Item> items = new List<__Item>();
            switch (ldmArgs.Style)
            {
                case cLinearDimenisonType.Aligned:
                    {
                        // The Start–End segment is shifted by the offset from the point
                        // Utils.GetNearestPointOfLine returns to Dim, so the dimension line runs
                        // parallel to it through Dim.
                        var v = ldmArgs.End - ldmArgs.Start;
                        var p = Utils.GetNearestPointOfLine(ldmArgs.Dim, ldmArgs.Start, ldmArgs.End);
                        var nearest = ldmArgs.Dim - p;
                        var start = ldmArgs.Start + nearest;
                        var end = ldmArgs.End + nearest;
                        var textOrigin = (start + end) / 2;
                        // Flips v to point toward increasing X, or toward increasing Y when the
                        // segment is vertical, so the label's side and rotation do not depend on
                        // which end is Start.
                        if (Math.Abs(v.X) > 0)
                        {
                            if (ldmArgs.End.X < ldmArgs.Start.X)
                                v = -v;
                        }
                        else
                        {
                            if (ldmArgs.End.Y < ldmArgs.Start.Y)
                                v = -v;
                        }
                        // Shifts the label sideways by half the scaled text height plus the scaled
                        // gap. For example, v=(10,0), TextHeight 1, TextGap 0.25 and ScaleFactor 1
                        // give a factor of 0.75/10, so the offset is (0,10)*0.075=(0,0.75). For a
                        // near-zero v, the label stays at the midpoint.
                        if (v.Module > 1e-7)
                        {
                            textOrigin = textOrigin + new PointD(-v.Y, v.X) * ((ldmArgs.TextHeight * ldmArgs.ScaleFactor * 0.5 + ldmArgs.TextGap * ldmArgs.ScaleFactor) / v.Module);
                        }

                        __BuildLineWithArrows(items, start, end, ldmArgs.ArrowSize * ldmArgs.ScaleFactor);
                        // Extension lines run from the measured points to the ends of the shifted
                        // dimension line.
                        __BuildALine(items, ldmArgs.Start, start, ldmArgs.ExtensionLineOffset * ldmArgs.ScaleFactor, ldmArgs.ArrowSize * ldmArgs.ScaleFactor);
                        __BuildALine(items, ldmArgs.End, end, ldmArgs.ExtensionLineOffset * ldmArgs.ScaleFactor, ldmArgs.ArrowSize * ldmArgs.ScaleFactor);
                        // The rotation in degrees is the negated angle of v, which is 0 for a
                        // horizontal v.
                        if (ldmArgs.Text != null)
                            items.Add(new __Text(textOrigin, -Math.Atan2(v.Y, v.X) * 180 / Math.PI, ldmArgs.Text, ldmArgs.TextHeight * ldmArgs.ScaleFactor));
                    }
                    break;
                case cLinearDimenisonType.Horizontal:
                    {
                        // The label is centered at mid X on the Dim.Y line and shifted in +Y by
                        // half the text height plus the gap.
                        if (ldmArgs.Text != null)
                            items.Add(new __Text(
                                new PointD((ldmArgs.Start.X + ldmArgs.End.X) / 2, ldmArgs.Dim.Y) + new PointD(0, ldmArgs.TextHeight * ldmArgs.ScaleFactor * 0.5 + ldmArgs.TextGap * ldmArgs.ScaleFactor),
                                0.0,
                                ldmArgs.Text,
                                ldmArgs.TextHeight * ldmArgs.ScaleFactor));
                        // Extension lines run vertically from Start and End to the Dim.Y level,
                        // and the dimension line lies horizontally at Dim.Y.
                        __BuildVLine(items, ldmArgs.Start, ldmArgs.Dim.Y, ldmArgs.ExtensionLineOffset * ldmArgs.ScaleFactor, ldmArgs.ArrowSize * ldmArgs.ScaleFactor);
                        __BuildVLine(items, ldmArgs.End, ldmArgs.Dim.Y, ldmArgs.ExtensionLineOffset * ldmArgs.ScaleFactor, ldmArgs.ArrowSize * ldmArgs.ScaleFactor);
                        __BuildLineWithArrows(items, new PointD(ldmArgs.Start.X, ldmArgs.Dim.Y), new PointD(ldmArgs.End.X, ldmArgs.Dim.Y), ldmArgs.ArrowSize * ldmArgs.ScaleFactor);
                    }
                    break;
                case cLinearDimenisonType.Vertical:
                    {
                        // The label is shifted in -X by half the height plus the gap and turned
                        // 270 degrees.
                        if (ldmArgs.Text != null)
                            items.Add(new __Text(
                                new PointD(ldmArgs.Dim.X, (ldmArgs.Start.Y + ldmArgs.End.Y) / 2) - new PointD(ldmArgs.TextHeight * ldmArgs.ScaleFactor * 0.5 + ldmArgs.TextGap * ldmArgs.ScaleFactor, 0.0),
                                270.0,
                                ldmArgs.Text,
                                ldmArgs.TextHeight * ldmArgs.ScaleFactor));
                        __BuildHLine(items, ldmArgs.Start, ldmArgs.Dim.X, ldmArgs.ExtensionLineOffset * ldmArgs.ScaleFactor, ldmArgs.ArrowSize * ldmArgs.ScaleFactor);
                        __BuildHLine(items, ldmArgs.End, ldmArgs.Dim.X, ldmArgs.ExtensionLineOffset * ldmArgs.ScaleFactor, ldmArgs.ArrowSize * ldmArgs.ScaleFactor);
                        __BuildLineWithArrows(items, new PointD(ldmArgs.Dim.X, ldmArgs.Start.Y), new PointD(ldmArgs.Dim.X, ldmArgs.End.Y), ldmArgs.ArrowSize * ldmArgs.ScaleFactor);
                    }
                    break;
            }
            return items;
        }
        /// <summary>
        /// Adds the segment and an arrowhead at each end; the end arrow is turned 180 degrees
        /// further, so the two heads face opposite ways.
        /// </summary>
        private static void __BuildLineWithArrows(List<__Item> dest, PointD start, PointD end, double arrowSize)
        {

            dest.Add(new __Line(start, end));
            var v = end - start;
            // Gives the negated segment angle in degrees, the same convention as the aligned
            // label.
            var rotation = -Math.Atan2(v.Y, v.X) / Math.PI * 180;
            __BuildArrow(dest, start, arrowSize, rotation + 0);
            __BuildArrow(dest, end, arrowSize, rotation + 180);
        }
        private static void __BuildArrow(List<__Item> dest, PointD arrowLocation, double arrowSize, double rotatingAngle)
        {
            // Builds the arrowhead in local coordinates, with the tip at the origin and the barbs
            // arrowSize along +X and half of arrowSize to either side; M then places it at
            // arrowLocation with the given rotation.
            var pts = new PointD[]
            {
                new PointD(arrowSize,  arrowSize / 2),
                new PointD(0, 0),
                new PointD(arrowSize, -arrowSize / 2),
            };
            var M = MatrixD.Translation(arrowLocation) * MatrixD.Rotation(rotatingAngle);
            pts = M.TransformPoints(pts);
            dest.Add(new __Line(pts[0], pts[1]));
            dest.Add(new __Line(pts[1], pts[2]));
        }
        /// <summary>
        /// Adds a horizontal extension line that starts extLineOffset away from origin and ends
        /// tickSize past targetX. For example, origin.X 0, targetX 5, offset 0.5 and tick 0.5 give
        /// a line from X 0.5 to 5.5. With targetX 0, the else branch gets 0.5 &gt;= 0.5 and adds
        /// nothing.
        /// </summary>
        private static void __BuildHLine(List<__Item> dest, PointD origin, double targetX, double extLineOffset, double tickSize)
        {
            if (targetX < origin.X)
            {
                double xdestv = targetX - tickSize;
                // Skips the line when the gap at origin already reaches the overshot end.
                if (origin.X - extLineOffset <= xdestv)
                    return;
                dest.Add(new __Line(origin - new PointD(extLineOffset, 0), new PointD(xdestv, origin.Y)));
            }
            else
            {
                double xdestv = targetX + tickSize;
                if (origin.X + extLineOffset >= xdestv)
                    return;
                dest.Add(new __Line(origin + new PointD(extLineOffset, 0), new PointD(xdestv, origin.Y)));
            }
        }
        /// <summary>
        /// Works like __BuildHLine along Y, ending tickSize past targetY.
        /// </summary>
        private static void __BuildVLine(List<__Item> dest, PointD origin, double targetY, double extLineOffset, double tickSize)
        {
            if (targetY < origin.Y)
            {
                var ydestv = targetY - tickSize;
                if (origin.Y - extLineOffset <= ydestv)
                    return;
                dest.Add(new __Line(origin - new PointD(0, extLineOffset), new PointD(origin.X, ydestv)));
            }
            else
            {
                var ydestv = targetY + tickSize;
                if (origin.Y + extLineOffset >= ydestv)
                    return;
                dest.Add(new __Line(origin + new PointD(0, extLineOffset), new PointD(origin.X, ydestv)));
            }
        }
        /// <summary>
        /// Runs along the direction from origin to dimPoint, from extLineOffset past origin to
        /// tickSize beyond dimPoint. For example, origin (0,0), dimPoint (0,3), offset 0.5 and tick
        /// 0.5 give a line from (0,3.5) to (0,0.5).
        /// </summary>
        private static void __BuildALine(List<__Item> dest, PointD origin, PointD dimPoint, double extLineOffset, double tickSize)
        {
            PointD p = dimPoint - origin;
            double m = p.Module;
            // No line is added when the points coincide, which also avoids dividing by zero below,
            // or when they are closer than the offset gap.
            if (m < 1e-7)
                return;
            if (m < extLineOffset)
                return;
            var v = p / m;
            dest.Add(new __Line(dimPoint + v * tickSize, origin + v * extLineOffset));
        }
        /// <summary>
        /// Defines the operations every built piece supports, so the public methods treat lines and
        /// text alike.
        /// </summary>
        abstract class __Item
        {
            public abstract bool IntersectsWithSegment(PointD start, PointD end);
            public abstract void Draw(cDrawingPaintArgs args, System.Drawing.Pen pen, System.Drawing.Brush brush);
            public abstract void ToBounds(BoundsCalculator boundsCalculator);
            public abstract double GetDistanceToPoint(PointD p);
        }
        class __Line : __Item
        {
            public PointD Start { get; set; } = PointD.Empty;
            public PointD End { get; set; } = PointD.Empty;
            public __Line()
            {
            }
            public __Line(PointD start, PointD end)
            {
                this.Start = start;
                this.End = end;
            }

            public override void ToBounds(BoundsCalculator boundsCalculator)
            {
                boundsCalculator.Add(this.Start);
                boundsCalculator.Add(this.End);
            }

            public override bool IntersectsWithSegment(PointD start, PointD end)
            {
                return Utils.AreSegmentsIntersected(Start, End, start, end);
            }
            public override void Draw(cDrawingPaintArgs args, System.Drawing.Pen pen, System.Drawing.Brush brush)
            {
                // Endpoints are converted to screen coordinates only here, so the list itself
                // stays in drawing units.
                System.Drawing.PointF start = args.DrawingToScreen(this.Start).ToPointF();
                System.Drawing.PointF end = args.DrawingToScreen(this.End).ToPointF();
                args.Graphics.DrawLine(pen, start, end);
            }

            public override double GetDistanceToPoint(PointD p)
            {
                // Measures to the nearest point of the segment, not of its infinite line.
                return (p - Utils.GetNearestPointOfSegment(p, Start, End)).Module;
            }
        }
        class __Text : __Item
        {
            public PointD Location { get; set; } = PointD.Empty;
            public double Rotation { get; set; }
            public string Text { get; set; }
            public double Height { get; set; }
            public __Text(PointD location, double rotation, string text, double height)
            {
                this.Location = location;
                this.Rotation = rotation;
                this.Text = text;
                this.Height = height;
            }

            public override void ToBounds(BoundsCalculator boundsCalculator)
            {
                boundsCalculator.Add(CreateQuadrangle());
            }

            /// <summary>
            /// Approximates the label as a box centered on Location, Height tall and 0.75 of Height
            /// wide per character, then rotated by Rotation. For example, 4 characters at Height 1
            /// give a half-size of (1.5,0.5). A null Text returns no corners.
            /// </summary>
            public PointD[] CreateQuadrangle()
            {
                if (Text == null)
                    return new PointD[0];
                var size = new PointD(Text.Length * Height * 0.75, Height) / 2;
                var pts = new PointD[]
                {
                    -size,
                    new PointD(size.X, - size.Y),
                    size,
                    new PointD(-size.X, size.Y),
                };
                var M = MatrixD.Translation(Location) * MatrixD.Rotation(Rotation);
                return M.TransformPoints(pts);
            }

            public override bool IntersectsWithSegment(PointD start, PointD end)
            {
                var pts = CreateQuadrangle();
                // A segment lying wholly inside the box crosses no edge, so the endpoint
                // containment checks catch it first.
                if (pts.Length == 4)
                {
                    if (Utils.QuadrangleContainsPoint(start, pts[0], pts[1], pts[2], pts[3]))
                        return true;
                    if (Utils.QuadrangleContainsPoint(end, pts[0], pts[1], pts[2], pts[3]))
                        return true;
                }
                for (int i = 1; i < pts.Length; ++i)
                {
                    if (Utils.AreSegmentsIntersected(pts[i - 1], pts[i], start, end))
                        return true;
                }
                return false;
            }

            public override double GetDistanceToPoint(PointD p)
            {
                var pts = CreateQuadrangle();
                // With no box (null Text), this item is never the nearest.
                if (pts.Length != 4)
                    return double.MaxValue;
                if (Utils.QuadrangleContainsPoint(p, pts[0], pts[1], pts[2], pts[3]))
                    return 0;
                double distance = double.MaxValue;
                // Starting from the last corner makes the loop include the closing edge back to
                // the first corner.
                var prev = pts[pts.Length - 1];
                for (int i = 0; i < pts.Length; ++i)
                {
                    var near = Utils.GetNearestPointOfSegment(p, prev, pts[i]);
                    var d = p - near;
                    // Squared distances are compared, and only the minimum gets a square root.
                    distance = Math.Min(distance, d.Module2);
                    prev = pts[i];
                }
                return Math.Sqrt(distance);
            }

            public override void Draw(cDrawingPaintArgs args, System.Drawing.Pen pen, System.Drawing.Brush brush)
            {
                if (Text == null)
                    return;
                // The font size is Height times the paint arguments' scale factor; Font(string,
                // float) measures it in points.
                using (System.Drawing.Font font = new System.Drawing.Font("Segoe UI", (float)(Height * args.ScaleFactor)))
                {
                    using (System.Drawing.StringFormat sf = new System.Drawing.StringFormat())
                    {
                        // Centering on both axes puts the text's middle at Location, matching the
                        // box from CreateQuadrangle.
                        sf.Alignment = System.Drawing.StringAlignment.Center;
                        sf.LineAlignment = System.Drawing.StringAlignment.Center;
                        System.Drawing.PointF textOrigin = args.DrawingToScreen(Location).ToPointF();
                        var gstate = args.Graphics.Save();
                        // Translating and then rotating turns the text about its own center in
                        // screen space.
                        args.Graphics.TranslateTransform(textOrigin.X, textOrigin.Y);
                        args.Graphics.RotateTransform((float)Rotation);
                        args.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                        args.Graphics.DrawString(Text, font, brush, new System.Drawing.PointF(0, 0), sf);
                        args.Graphics.Restore(gstate);
                    }
                }
            }
        }
    }
}
