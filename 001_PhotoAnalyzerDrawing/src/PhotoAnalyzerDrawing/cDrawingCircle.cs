/*
 * A circle drawing object defined by a center and a radius, with two control points, hit testing,
 * segment intersection and snap-point selection. The nested ControlPoint stores no position: it
 * reads and writes the owning circle's Center or Radius, so dragging it reshapes the circle
 * directly. Center and Radius report only real changes to the owning drawing, through
 * ChangeProperty and OnObjectChanged. Each snap method offers candidate points to the given
 * selector rather than choosing one itself.
 */
using PhotoAnalyzerDrawing.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Drawing;
using System.ComponentModel;

namespace PhotoAnalyzerDrawing
{
    [NodeName("Circle")]
    public class cDrawingCircle : cDrawingObject
    {
        private PointD mCenter = PointD.Empty;
        private ControlPoint[] mControlPoints;
        private double mRadius;

        public enum ControlPointType
        {
            Center,
            Radius
        }

        public class ControlPoint : cDrawingControlPoint
        {
            [Browsable(false)]
            public ControlPointType Type { get; private set; }
            public cDrawingCircle Circle { get; private set; }

            public override cDrawingObject Owner { get { return Circle; } }

            /// <summary>
            /// The radius point always reads as the point Radius to the right of the center;
            /// writing it anywhere sets Radius to its distance from the center, so with center
            /// (0,0) writing (0,3) gives Radius 3, and the point then reads (3,0).
            /// </summary>
            public PointD Location
            {
                get
                {
                    if (Circle == null)
                        return PointD.Empty;
                    switch (Type)
                    {
                        case ControlPointType.Center:
                            return Circle.Center;
                        case ControlPointType.Radius:
                            return Circle.Center + new PointD(Circle.Radius, 0);
                        default: throw new InvalidOperationException("invalid circle control point type");
                    }
                }
                set
                {
                    if (Circle == null)
                        return;
                    switch (Type)
                    {
                        case ControlPointType.Center: Circle.Center = value; break;
                        case ControlPointType.Radius: Circle.Radius = (value - Circle.Center).Module; break;
                        default: throw new InvalidOperationException("invalid circle control point type");
                    }
                }
            }
            protected override PointD OnGetLocation()
            {
                return Location;
            }
            public override bool CanBeDeleted
            {
                get { return false; }
            }
            /// <summary>
            /// The selection change is passed through the circle to its drawing, if it has one.
            /// </summary>
            protected override void OnSelectedChanged()
            {
                base.OnSelectedChanged();
                Circle.PerformControlPointSelectedChanged(this);
            }
            public override void Delete()
            {
                throw new InvalidOperationException("circle control point cannot be deleted");
            }

            public ControlPoint(cDrawingCircle owner, ControlPointType pointType)
            {
                Circle = owner;
                Type = pointType;
            }

        }


        [PropertyName("Center")]
        [DefaultValue(typeof(PointD), "")]
        public PointD Center
        {
            get
            {
                return mCenter;
            }
            set
            {
                ChangeProperty(ref mCenter, value, OnObjectChanged);
            }
        }

        [PropertyName("Radius")]
        [DefaultValue(0.0)]
        public double Radius
        {
            get
            {
                return mRadius;
            }
            set
            {
                ChangeProperty(ref mRadius, value, OnObjectChanged);
            }
        }
        /// <summary>
        /// A square of side 2R around the center, e.g. center (2,3) and R 1 give location (1,2) and
        /// size (2,2).
        /// </summary>
        public override RectangleD Bounds
        {
            get { return new RectangleD(mCenter - new PointD(Radius, Radius), new PointD(Radius, Radius) * 2.0); }
        }

        public override void Draw(cDrawingPaintArgs args)
        {
            PointD re = new PointD(Radius, Radius);
            PointF p1 = args.DrawingToScreen(Center - re).ToPointF();
            PointF p2 = args.DrawingToScreen(Center + re).ToPointF();
            args.Graphics.DrawEllipse(args.GetActivePen(Color), p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
        }

        /// <summary>
        /// Measures distance to the ring, not to the disc: center (0,0), R 5 and point (0,2) give
        /// |2 - 5| = 3, and a point on the ring gives 0.
        /// </summary>
        public override double GetDistanceFromPoint(PointD drawingPoint)
        {
            return Math.Abs((drawingPoint - mCenter).Module - mRadius);
        }
        /// <summary>
        /// Returns the same two-element array built in the constructor on every call.
        /// </summary>
        public override cDrawingControlPoint[] GetControlPoints()
        {
            return mControlPoints;
        }

        public override void MoveBy(PointD delta)
        {
            if (delta.X == 0 && delta.Y == 0)
                return;
            Center += delta;
        }

        /// <summary>
        /// Only the four edges of the rectangle are tested, so a circle lying wholly inside the
        /// rectangle, or a rectangle wholly inside the circle, gives false.
        /// </summary>
        public override bool IntersectsWithRectangle(RectangleD r)
        {
            if (IntersectsWithSegment(r.Location, r.Location + new PointD(r.Width, 0)))
                return true;
            if (IntersectsWithSegment(r.Location, r.Location + new PointD(0, r.Height)))
                return true;
            if (IntersectsWithSegment(r.Location + r.Size, r.Location + new PointD(r.Width, 0)))
                return true;
            if (IntersectsWithSegment(r.Location + r.Size, r.Location + new PointD(0, r.Height)))
                return true;

            return false;
        }

        public PointD[] GetIntersectionWithSegment(PointD start, PointD end)
        {
            return Utils.GetCircleAndSegmentIntersectionPoints(start, end, mCenter, mRadius);
        }

        public bool IntersectsWithSegment(PointD start, PointD end)
        {
            return GetIntersectionWithSegment(start, end).Length != 0;
        }

        /// <summary>
        /// Control points map to slots by their Type value, Center 0 and Radius 1. If both are
        /// moved, only the center move is applied; a radius move alone sets Radius to the distance
        /// from the current center. The method reports true in every case that does not throw.
        /// </summary>
        public override bool MoveControlPointsTo(IEnumerable<KeyValuePair<cDrawingControlPoint, PointD>> pointsAndLocations)
        {
            MoveAndLocation[] makArr = MakeMoveAndLocations<ControlPoint>(pointsAndLocations, 2, cp => (int)cp.Type);
            int indexC = (int)ControlPointType.Center;
            int indexR = (int)ControlPointType.Radius;

            if (makArr[indexC].Move)
                Center = makArr[indexC].Location;
            else if (makArr[indexR].Move)
                Radius = (makArr[indexR].Location - Center).Module;

            return true;
        }

        public cDrawingCircle()
        {
            mControlPoints = new ControlPoint[] { new ControlPoint(this, ControlPointType.Center), new ControlPoint(this, ControlPointType.Radius) };
        }

        public override void SelectSnapPoint_Center(cDrawingSnapSelectorCenter snapSelector)
        {
            snapSelector.Select(mCenter, mRadius);
        }

        /// <summary>
        /// Projects the query point onto the ring along the ray from the center: center (0,0), R 5
        /// and query (3.2,2.4), at distance 4, give (4,3) with tangent (-3,4), provided
        /// SnappingDistance is at least 1. Nothing is offered when the query lies within 1e-07 of
        /// the center, where the direction is undefined.
        /// </summary>
        public override void SelectSnapPoint_Near(cDrawingSnapSelectorNear snapSelector)
        {
            PointD dn = snapSelector.PlaceToFindPoint - mCenter;
            double module = dn.Module;
            if (module < 1e-07)
                return;
            if (Math.Abs(module - mRadius) > snapSelector.SnappingDistance)
                return;
            PointD best = mCenter + dn * Radius / module;
            PointD dt = best - mCenter;
            snapSelector.Select(best, new PointD(-dt.Y, dt.X), this, SnapSideType.None);
        }

        /// <summary>
        /// Offers the four points where the circle meets the horizontal and vertical lines through
        /// its center.
        /// </summary>
        public override void SelectSnapPoint_Quad(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
            snapSelector.Select(mCenter + new PointD(mRadius, 0));
            snapSelector.Select(mCenter - new PointD(mRadius, 0));
            snapSelector.Select(mCenter + new PointD(0, mRadius));
            snapSelector.Select(mCenter - new PointD(0, mRadius));
        }

        /// <summary>
        /// Offers the ring point closest to the origin point, e.g. center (0,0), R 5 and origin
        /// (0,10) give (0,5); an origin at the center is skipped.
        /// </summary>
        public override void SelectSnapPoint_Perp(cDrawingSnapSelectorPerp snapSelector)
        {
            PointD wdn = snapSelector.OriginPoint - mCenter;
            if (wdn.Module < 1e-07)
                return;
            snapSelector.Select(mCenter + wdn * Radius / wdn.Module);
        }

        /// <summary>
        /// The mid snap is the leftmost point, Center minus (Radius,0); the end snap below is the
        /// rightmost point, which is also where the radius control point sits.
        /// </summary>
        public override void SelectSnapPoint_Mid(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
            snapSelector.Select(mCenter + new PointD(-Radius, 0));
        }

        public override void SelectSnapPoint_End(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
            snapSelector.Select(mCenter + new PointD(Radius, 0));
        }

        public override string ToString()
        {
            return "Circle: Center=" + mCenter + "; R=" + mRadius;
        }

        private void PerformControlPointSelectedChanged(ControlPoint p)
        {
            Drawing?.PerformControlPointSelectedChanged(p);
        }
    }
}
