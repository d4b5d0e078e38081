/*
 * Models a rectangle as a corner Location plus a Size vector whose components may be negative, and
 * supplies its hit distance, snap candidates, outline drawing and four corner control points. The
 * control points store no coordinates of their own. Each one computes its position from the owning
 * rectangle, so the corners always follow Location and Size. Dragging goes through
 * MoveControlPointsTo, which rebuilds Location and Size from the corners being moved and then
 * raises one change notification. The edge and corner walks (__ForEachLine, __ForEachPoint) feed
 * the distance and snapping methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PhotoAnalyzerDrawing.Xml;
using System.ComponentModel;
using System.Drawing;

namespace PhotoAnalyzerDrawing
{
    [NodeName("Rectangle")]
    public class cDrawingRectangle : cDrawingObject
    {
        /// <summary>
        /// The integer value of each member is used as an index into mControlPoints and into the
        /// MakeMoveAndLocations result, so this order must match the array built in the
        /// constructor.
        /// </summary>
        public enum ControlPointType
        { TopLeft, TopRight, BottomRight, BottomLeft };

        public class ControlPoint : cDrawingControlPoint
        {
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Browsable(false)]
            public cDrawingRectangle Rectangle { get; private set; } = null;

            public override cDrawingObject Owner { get { return Rectangle; } }
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Browsable(false)]
            public ControlPointType Type { get; private set; } = ControlPointType.BottomLeft;
            /// <summary>
            /// TopLeft is Location itself and BottomRight is Location+Size; the other two mix
            /// coordinates. Example: Location (0,0), Size (4,3) gives TopRight (4,0) and BottomLeft
            /// (0,3). Because of the Y flip on screen and possibly negative Size, the names need
            /// not match the on-screen position.
            /// </summary>
            public PointD Location
            {
                get
                {
                    if (Rectangle == null)
                        return PointD.Empty;
                    PointD or = Rectangle.Location;
                    PointD end = Rectangle.Location + Rectangle.Size;
                    switch (Type)
                    {
                        case ControlPointType.BottomLeft:
                            return new PointD(or.X, end.Y);
                        case ControlPointType.BottomRight:
                            return end;
                        case ControlPointType.TopLeft:
                            return or;
                        case ControlPointType.TopRight:
                            return new PointD(end.X, or.Y);
                        default:
                            throw new InvalidOperationException("invalid point type");
                    }
                }
            }
            protected override PointD OnGetLocation()
            {
                return Location;
            }
            void __UpdatePoints(PointD origin, PointD originPlusSize)
            {
                if (Rectangle == null)
                    return;
                Rectangle.Location = origin;
                Rectangle.Size = originPlusSize - origin;
            }
            /// <summary>
            /// Corners are fixed parts of the rectangle, so deletion is refused and Delete throws.
            /// </summary>
            public override Boolean CanBeDeleted { get { return false; } }
            public override void Delete()
            {
                throw new InvalidOperationException("rectangle control point cannot be deleted");
            }
            /// <summary>
            /// Passes the selection change up to the rectangle, which forwards it to its drawing if
            /// it has one.
            /// </summary>
            protected override void OnSelectedChanged()
            {
                base.OnSelectedChanged();
                Rectangle?.PerformControlPointSelectedChanged(this);
            }
            public ControlPoint(cDrawingRectangle owner, ControlPointType pointType)
            {
                Rectangle = owner;
                Type = pointType;
            }
        }

        /// <summary>
        /// Created once in the constructor and returned as-is by GetControlPoints, so each control
        /// point object keeps its identity for the rectangle's lifetime.
        /// </summary>
        ControlPoint[] mControlPoints;

        PointD mLocation = PointD.Empty;
        PointD mSize = PointD.Empty;


        public cDrawingRectangle() : base()
        {
            mControlPoints = new ControlPoint[]
            {
                new ControlPoint(this, ControlPointType.TopLeft),
                new ControlPoint(this, ControlPointType.TopRight),
                new ControlPoint(this, ControlPointType.BottomRight),
                new ControlPoint(this, ControlPointType.BottomLeft),
            };
        }

        [PropertyName("Location")]
        [DefaultValue(typeof(PointD), "")]
        public PointD Location
        {
            get
            {
                return mLocation;
            }
            set
            {
                ChangeProperty(ref mLocation, value, OnObjectChanged);
            }
        }

        [PropertyName("Size")]
        [DefaultValue(typeof(PointD), "")]
        public PointD Size
        {
            get
            {
                return mSize;
            }
            set
            {
                ChangeProperty(ref mSize, value, OnObjectChanged);
            }
        }

        /// <summary>
        /// Location+Size can lie left of or below Location when Size is negative. For that reason
        /// each coordinate pair goes through Utils.SwapMinMax before the width and height are taken
        /// as differences.
        /// </summary>
        public override RectangleD Bounds
        {
            get
            {
                double r1 = mLocation.X;
                double r2 = mLocation.X + mSize.X;
                double h1 = mLocation.Y;
                double h2 = mLocation.Y + mSize.Y;
                Utils.SwapMinMax(ref r1, ref r2);
                Utils.SwapMinMax(ref h1, ref h2);
                return new RectangleD(r1, h1, r2 - r1, h2 - h1);
            }
        }

        /// <summary>
        /// Walks the four edges as a closed loop: each edge ends where the next begins, and the
        /// last edge returns to Location.
        /// </summary>
        private void __ForEachLine(Action<PointD, PointD> action)
        {
            if (action == null)
                return;
            PointD s_pt = Location;
            PointD e_pt = Location + Size;
            action.Invoke(s_pt, new PointD(s_pt.X, e_pt.Y));
            action.Invoke(new PointD(s_pt.X, e_pt.Y), e_pt);
            action.Invoke(e_pt, new PointD(e_pt.X, s_pt.Y));
            action.Invoke(new PointD(e_pt.X, s_pt.Y), s_pt);
        }

        /// <summary>
        /// Yields the corners in loop order (Location, then the corners along the loop), not in
        /// ControlPointType order.
        /// </summary>
        private void __ForEachPoint(Action<PointD> action)
        {
            if (action == null)
                return;
            PointD s_pt = Location;
            PointD e_pt = Location + Size;
            action.Invoke(s_pt);
            action.Invoke(new PointD(s_pt.X, e_pt.Y));
            action.Invoke(e_pt);
            action.Invoke(new PointD(e_pt.X, s_pt.Y));
        }

        public override double GetDistanceFromPoint(PointD drawingPoint)
        {
            // Keeps the squared distance (Module2) per edge and takes a single square root at the
            // end. Starting from MaxValue means the first edge always replaces it.
            double res = Double.MaxValue;
            __ForEachLine((s, e) =>
            {
                res = Math.Min(res, (drawingPoint - Utils.GetNearestPointOfSegment(drawingPoint, s, e)).Module2);
            });
            return Math.Sqrt(res);
        }

        public override void SelectSnapPoint_End(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
            __ForEachPoint((p) =>
            {
                snapSelector.Select(p);
            });
        }

        /// <summary>
        /// Offers each edge midpoint. Example: Location (0,0), Size (4,2) gives (0,1), (2,2),
        /// (4,1), (2,0).
        /// </summary>
        public override void SelectSnapPoint_Mid(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
            __ForEachLine((s, e) =>
            {
                snapSelector.Select((s + e) / 2);
            });
        }

        public override void SelectSnapPoint_Near(cDrawingSnapSelectorNear snapSelector)
        {
            __ForEachLine((s, e) =>
            {
                // The edge direction e - s is passed along; the Near selector later turns it into
                // a normal.
                snapSelector.Select(
                    Utils.GetNearestPointOfSegment(snapSelector.PlaceToFindPoint, s, e),
                    e - s, this, SnapSideType.None);
            });
        }

        public override void SelectSnapPoint_Perp(cDrawingSnapSelectorPerp snapSelector)
        {
            __ForEachLine((s, e) =>
            {
                PointD pt;
                // Only when the helper reports a foot point on the edge is it offered. A foot
                // closer than sqrt(1e-07), about 3e-4, to the origin is skipped, which is the case
                // when the origin already lies on that edge.
                if (Utils.GetNearestPointOfSegment(snapSelector.OriginPoint, s, e, out pt))
                {
                    if ((pt - snapSelector.OriginPoint).Module2 > 1e-07)
                    {
                        snapSelector.Select(pt);
                    }
                }
            });
        }

        public override bool IntersectsWithRectangle(RectangleD r)
        {
            // The edges are always axis-parallel, so the axis-aligned Bounds describes the shape
            // exactly.
            return Bounds.IntersectsWith(r);
        }

        public bool IntersectsWithSegment(PointD start, PointD end)
        {
            // Two of the tested edges start at Location and two start at the opposite corner
            // Location+Size; a hit on any one returns true at once.
            if (Utils.AreSegmentsIntersected(start, end, mLocation, mLocation + new PointD(mSize.X, 0)))
                return true;
            if (Utils.AreSegmentsIntersected(start, end, mLocation, mLocation + new PointD(0, mSize.Y)))
                return true;
            if (Utils.AreSegmentsIntersected(start, end, mLocation + mSize, mLocation + new PointD(mSize.X, 0)))
                return true;
            if (Utils.AreSegmentsIntersected(start, end, mLocation + mSize, mLocation + new PointD(0, mSize.Y)))
                return true;
            return false;
        }

        public override void Draw(cDrawingPaintArgs args)
        {
            // Both corners are converted to screen space first, and the four lines are built from
            // their screen X and Y values. The active pen applies the selection or highlight
            // style.
            Pen p = args.GetActivePen(Color);
            PointF p1 = args.DrawingToScreen(mLocation).ToPointF();
            PointF p2 = args.DrawingToScreen(mLocation + mSize).ToPointF();
            args.Graphics.DrawLine(p, p1.X, p1.Y, p2.X, p1.Y);
            args.Graphics.DrawLine(p, p2.X, p1.Y, p2.X, p2.Y);
            args.Graphics.DrawLine(p, p2.X, p2.Y, p1.X, p2.Y);
            args.Graphics.DrawLine(p, p1.X, p2.Y, p1.X, p1.Y);

        }

        void PerformControlPointSelectedChanged(ControlPoint p)
        {
            Drawing?.PerformControlPointSelectedChanged(p);
        }

        public override bool MoveControlPointsTo(IEnumerable<KeyValuePair<cDrawingControlPoint, PointD>> pointsAndLocations)
        {
            if (pointsAndLocations == null)
                throw new ArgumentNullException("pointsAndLocations");
            // hs has four slots indexed by ControlPointType (TopLeft 0, TopRight 1, BottomRight 2,
            // BottomLeft 3); each slot's Move flag and Location are read below as whether that
            // corner is requested and where it should go.
            MoveAndLocation[] hs = MakeMoveAndLocations<ControlPoint>(pointsAndLocations, 4, cp => (int)(cp.Type));
            Int32 dc = 0;
            foreach (MoveAndLocation o in hs)
            {
                if (o.Move)
                    ++dc;
            }

            // When no corner of this rectangle is requested, nothing changes, and the method still
            // reports success.
            if (dc == 0)
                return true;

            // res_min tracks the TopLeft corner and res_max the BottomRight corner (Location and
            // Location+Size); they are not necessarily numeric minima and maxima.
            PointD res_min = mLocation;
            PointD res_max = mLocation + mSize;
            // With three or four corners requested, the whole rectangle is translated by the
            // displacement of the highest-indexed requested corner, keeping its size. Example:
            // BottomRight currently at (4,3) with target (5,5) shifts everything by (1,2).
            if (dc >= 3)
            {
                PointD mot = PointD.Empty;
                for (Int32 i = 3; i >= 0; --i)
                {
                    if (hs[i].Move)
                    {
                        mot = hs[i].Location - mControlPoints[i].Location;
                        break;
                    }
                }
                res_min += mot;
                res_max += mot;
            }
            else if (dc == 1)
            {
                // With one corner requested, that corner goes to its target, its two neighbours
                // follow along one axis each, and the opposite corner stays fixed. Example:
                // Location (0,0), Size (4,3), TopRight moved to (6,-1) gives res_max.X = 6 and
                // res_min.Y = -1, so Location becomes (0,-1) and Size (6,4).
                if (hs[0].Move)
                    res_min = hs[0].Location;
                if (hs[1].Move)
                {
                    res_max.X = hs[1].Location.X;
                    res_min.Y = hs[1].Location.Y;
                }
                if (hs[2].Move)
                    res_max = hs[2].Location;
                if (hs[3].Move)
                {
                    res_min.X = hs[3].Location.X;
                    res_max.Y = hs[3].Location.Y;
                }
            }
            else if (dc == 2)
            {
                // For two corners on one edge, only that edge moves, along one axis, using the
                // listed corner's coordinate; for the two diagonal pairs, both stored corners are
                // set outright. The 1-and-3 pair is converted into TopLeft and BottomRight
                // coordinates.
                if (hs[0].Move && hs[1].Move)
                {
                    res_min.Y = hs[0].Location.Y;
                }
                else if (hs[0].Move && hs[2].Move)
                {
                    res_min = hs[0].Location;
                    res_max = hs[2].Location;
                }
                else if (hs[0].Move && hs[3].Move)
                {
                    res_min.X = hs[0].Location.X;
                }
                else if (hs[1].Move && hs[2].Move)
                {
                    res_max.X = hs[1].Location.X;
                }
                else if (hs[1].Move && hs[3].Move)
                {
                    res_min = new PointD(hs[3].Location.X, hs[1].Location.Y);
                    res_max = new PointD(hs[1].Location.X, hs[3].Location.Y);
                }
                else if (hs[2].Move && hs[3].Move)
                {
                    res_max.Y = hs[2].Location.Y;
                }
            }
            // Writes the fields directly instead of using the property setters, so a single
            // OnObjectChanged follows the whole update.
            mLocation = res_min;
            mSize = res_max - res_min;
            OnObjectChanged();
            return true;
        }

        public override cDrawingControlPoint[] GetControlPoints()
        {
            return mControlPoints;
        }

        public override void MoveBy(PointD delta)
        {
            // A zero delta returns before the Location setter, so no change notification is
            // raised.
            if (delta.X == 0 && delta.Y == 0)
                return;
            Location += delta;
        }

        public override string ToString()
        {
            return "Rectangle: " + "Location=" + mLocation.ToString() + "; Size=" + mSize.ToString();
        }
    }
}
