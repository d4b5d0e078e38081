/*
 * A polyline drawing object whose vertices are stored as control point objects in mPoints, each
 * knowing its path and its own index. Editing goes through the Points collection, which reaches
 * the explicit IItemCollection<PointD> members. Inserts and removals create or detach control
 * points, renumber indices from the change onward, mark bounds stale and notify the drawing.
 * Moving a single vertex through its Location setter also marks bounds stale and notifies the
 * drawing. Drawing, hit testing and snapping walk the vertices, or each consecutive pair of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Drawing;
using PhotoAnalyzerDrawing.Xml;

namespace PhotoAnalyzerDrawing
{
    [NodeName("LinePath")]
    public class cDrawingLinePath : cDrawingObject, IItemCollection<PointD>
    {
        
        /// <summary>
        /// Keeps its own location; Index stays -1 until the path numbers it.
        /// </summary>
        private class ControlPoint : cDrawingControlPoint
        {
            [Browsable(false)]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public cDrawingLinePath LinePath
            {
                get;
                internal set;
            }

            [Browsable(false)]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public int Index
            {
                get;
                internal set;
            } = -1;

            public override cDrawingObject Owner { get { return LinePath; } }

            private PointD mLocation = PointD.Empty;
            public PointD Location
            {
                get
                {
                    return mLocation;
                }
                // Equal values are ignored, and a point with no path changes silently, which
                // InsertRange relies on.
                set
                {
                    if (mLocation == value)
                        return;
                    mLocation = value;
                    LinePath?.PerformControlPointChanged(this);
                }
            }

            /// <summary>
            /// Reports false for paths of two or fewer points.
            /// </summary>
            public override bool CanBeDeleted
            {
                get { return LinePath.mPoints.Count > 2; }
            }

            protected override PointD OnGetLocation()
            {
                return Location;
            }

            protected override void OnSelectedChanged()
            {
                base.OnSelectedChanged();
                LinePath?.PerformControlPointSelectedChanged(this);
            }

            /// <summary>
            /// Removes the handle from the drawing's active control points before removing its
            /// vertex by Index through the Points collection.
            /// </summary>
            public override void Delete()
            {
                LinePath?.Drawing?.RemoveActiveControlPoints(new cDrawingControlPoint[] { this });
                LinePath?.Points.RemoveAt(Index);
            }
        }

        private cDrawingLinePathPointsCollection mPointsCollection;

        public cDrawingLinePath()
        {
            mPointsCollection = new cDrawingLinePathPointsCollection(this);
        }

        [PropertyName("Points")]
        public cDrawingLinePathPointsCollection Points
        {
            get { return mPointsCollection; }
        }

        public cDrawingControlPoint GetControlPoint(int index)
        {
            if (index < 0 || index >= mPoints.Count)
                throw new ArgumentOutOfRangeException("index");
            return mPoints[index];
        }

        /// <summary>
        /// Calls the action once per segment, so n points give n - 1 calls and fewer than two
        /// points give none.
        /// </summary>
        private void __ForEachLine(Action<PointD, PointD> action)
        {
            for (int i = 1; i < mPoints.Count; i++)
            {
                action.Invoke(mPoints[i - 1].Location, mPoints[i].Location);
            }
        }

        private void __ForEachPoint(Action<PointD> action)
        {
            for (int i = 0; i < mPoints.Count; i++)
            {
                action.Invoke(mPoints[i].Location);
            }
        }

        public override void SelectSnapPoint_End(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
            __ForEachPoint(p => snapSelector.Select(p));
        }

        public override void SelectSnapPoint_Mid(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
            __ForEachLine((s, e) => snapSelector.Select((s + e) / 2));
        }

        public override void SelectSnapPoint_Near(cDrawingSnapSelectorNear snapSelector)
        {
            __ForEachLine((s, e) => snapSelector.Select(Utils.GetNearestPointOfSegment(snapSelector.PlaceToFindPoint, s, e), e - s, this, SnapSideType.None));
        }

        /// <summary>
        /// Offers the nearest point on a segment only when Utils reports success and that point is
        /// not the origin itself, checked as a squared distance above 1e-07.
        /// </summary>
        public override void SelectSnapPoint_Perp(cDrawingSnapSelectorPerp snapSelector)
        {
            __ForEachLine((s, e) =>
            {
                PointD best;
                if (Utils.GetNearestPointOfSegment(snapSelector.OriginPoint, s, e, out best))
                {
                    if ((best - snapSelector.OriginPoint).Module2 > 1e-07)
                        snapSelector.Select(best);
                }
            });
        }

        /// <summary>
        /// first holds the previous vertex in screen coordinates, so each vertex after the first
        /// draws a line from its predecessor.
        /// </summary>
        public override void Draw(cDrawingPaintArgs args)
        {
            PointF first = PointF.Empty;
            System.Drawing.Pen pen = args.GetActivePen(Color);
            for (int i = 0; i < mPoints.Count; i++)
            {
                PointF p = args.DrawingToScreen(mPoints[i].Location).ToPointF();
                if (i > 0)
                    args.Graphics.DrawLine(pen, first, p);
                first = p;
            }
        }

        private List<ControlPoint> mPoints = new List<ControlPoint>();
        

        /// <summary>
        /// Index must equal the position in mPoints for Delete and MoveControlPointsTo, so every
        /// insert or removal renumbers from its start position to the end.
        /// </summary>
        private void __UpdatePointIndeciesFrom(int startIndex)
        {
            for (int i = startIndex; i < mPoints.Count; i++)
                mPoints[i].Index = i;
        }

        string IItemCollection<PointD>.ItemName
        {
            get { return "point"; }
        }

        int IItemCollection<PointD>.Count
        {
            get { return mPoints.Count; }
        }

        /// <summary>
        /// The drawing drops the handles from its active set before they are detached; detaching
        /// clears their path and index, so stale references neither notify nor point at a vertex.
        /// For example, removing 2 points at index 1 from five leaves three, and the former indices
        /// 3 and 4 become 1 and 2.
        /// </summary>
        void IItemCollection<PointD>.RemoveRange(int index, int count)
        {
            ControlPoint[] cps = new ControlPoint[count];
            for (int i = 0; i < count; i++)
                cps[i] = mPoints[i + index];
            Drawing?.RemoveActiveControlPoints(cps);
            foreach (var p in cps)
            {
                p.LinePath = null;
                p.Index = -1;
            }
            mPoints.RemoveRange(index, count);
            __UpdatePointIndeciesFrom(index);            
            mUpdateBounds = true;
            OnObjectChanged();
        }

        /// <summary>
        /// Location is set before LinePath, so the setter sends no per-point notification and a
        /// single OnObjectChanged follows the whole insert.
        /// </summary>
        void IItemCollection<PointD>.InsertRange(int index, PointD[] items)
        {
            ControlPoint[] cps = new ControlPoint[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                cps[i] = new ControlPoint();
                cps[i].Location = items[i];
                cps[i].LinePath = this;
            }
            mPoints.InsertRange(index, cps);
            __UpdatePointIndeciesFrom(index);            
            mUpdateBounds = true;
            OnObjectChanged();
        }

        /// <summary>
        /// Goes through the Location setter, which notifies the drawing only if the value differs.
        /// </summary>
        void IItemCollection<PointD>.SetValue(int index, PointD value)
        {
            mPoints[index].Location = value;
        }

        PointD IItemCollection<PointD>.GetValue(int index)
        {
            return mPoints[index].Location;
        }

        /// <summary>
        /// Compares with exact equality and returns the first match, or -1 when none matches.
        /// </summary>
        int IItemCollection<PointD>.IndexOf(PointD item)
        {
            for (int i = 0; i < mPoints.Count; i++)
                if (mPoints[i].Location == item)
                    return i;            
            return -1;
        }

        /// <summary>
        /// Each vertex move also notifies the drawing through its Location setter, and one more
        /// OnObjectChanged follows; a zero delta returns before any of this.
        /// </summary>
        public override void MoveBy(PointD delta)
        {
            if (delta.X == 0 && delta.Y == 0)
                return;
            for (int i = 0; i < mPoints.Count; i++)
                mPoints[i].Location += delta;
            mUpdateBounds = true;
            OnObjectChanged();
        }

        private RectangleD mBounds = RectangleD.Empty;
        private bool mUpdateBounds = true;
        public override RectangleD Bounds
        {
            get 
            {
                if (mUpdateBounds)
                    __UpdateBounds();
                return mBounds; 
            }
        }

        /// <summary>
        /// Keeps squared distances and takes one square root at the end; the first vertex seeds the
        /// minimum, so a single-point path measures to that point. For example, point (1,1) and
        /// segment (0,0)-(4,0) give 1. An empty path gives double.MaxValue.
        /// </summary>
        public override double GetDistanceFromPoint(PointD drawingPoint)
        {
            if (mPoints.Count == 0)
                return double.MaxValue;
            double distance = (drawingPoint - mPoints[0].Location).Module2;
            for (int i = 1; i < mPoints.Count; i++)
            {
                double lineDist = (drawingPoint - Utils.GetNearestPointOfSegment(drawingPoint, mPoints[i - 1].Location, mPoints[i].Location)).Module2;
                if (lineDist < distance)
                    distance = lineDist;
            }
            return Math.Sqrt(distance);
        }

        /// <summary>
        /// Each entry is checked for type, owner and index as it is applied, so an invalid entry
        /// throws after earlier entries have already moved.
        /// </summary>
        public override bool MoveControlPointsTo(IEnumerable<KeyValuePair<cDrawingControlPoint, PointD>> pointsAndLocations)
        {
            foreach (var kvp in pointsAndLocations)
            {
                if (!(kvp.Key is ControlPoint) || kvp.Key.Owner != this)
                    throw new ArgumentException("invalid control point");
                ControlPoint cp = (ControlPoint)kvp.Key;
                if (cp.Index < 0 || cp.Index >= mPoints.Count)
                    throw new ArgumentException("invalid control point index");
                mPoints[cp.Index].Location = kvp.Value;
            }
            OnObjectChanged();
            return true;
        }

        /// <summary>
        /// Tests each segment against the rectangle's four edges only, so a path lying wholly
        /// inside the rectangle gives false.
        /// </summary>
        public override bool IntersectsWithRectangle(RectangleD r)
        {
            for (int i = 1; i < mPoints.Count; i++)
            {
                PointD p1 = mPoints[i].Location;
                PointD p2 = mPoints[i - 1].Location;
                if (Utils.AreSegmentsIntersected(p2, p1, r.Location, r.Location + new PointD(r.Width, 0)))
                    return true;
                if (Utils.AreSegmentsIntersected(p2, p1, r.Location, r.Location + new PointD(0, r.Height)))
                    return true;
                if (Utils.AreSegmentsIntersected(p2, p1, r.Location + r.Size, r.Location + new PointD(r.Width, 0)))
                    return true;
                if (Utils.AreSegmentsIntersected(p2, p1, r.Location + r.Size, r.Location + new PointD(0, r.Height)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The flag is cleared first, and the box is rebuilt from every vertex location.
        /// </summary>
        private void __UpdateBounds()
        {
            mUpdateBounds = false;
            BoundsCalculator c = new BoundsCalculator();
            foreach (var p in mPoints)
                c.Add(p.Location);                       
            mBounds = c.Result;
        }

        /// <summary>
        /// Marks bounds stale and notifies the drawing directly, without going through
        /// OnObjectChanged.
        /// </summary>
        private void PerformControlPointChanged(ControlPoint p)
        {
            mUpdateBounds = true;
            Drawing?.PerformDrawingObjectChanged(this);
        }

        private void PerformControlPointSelectedChanged(ControlPoint p)
        {
            Drawing?.PerformControlPointSelectedChanged(p);
        }
        
        /// <summary>
        /// Returns a new array on each call, so callers cannot change the path's list through it.
        /// </summary>
        public override cDrawingControlPoint[] GetControlPoints()
        {
            return mPoints.ToArray();
        }

        public override string ToString()
        {
            return "LinePath: " + mPoints.Count + " point(s)";
        }
    }
}
