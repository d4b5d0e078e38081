/*
 * Draws a block-connecting polyline whose vertices are ControlPoint objects held in mPoints, with
 * an arrow cap on the last segment. The public Points collection is an ItemCollection that calls
 * back into this class through IItemCollection<PointD>. Each insert or removal detaches or
 * attaches points, renumbers their Index, marks the cached bounds dirty and raises
 * OnObjectChanged. Moving a single point goes through its Location setter, which notifies the
 * drawing and also dirties the bounds. UpdateConnectors pins the end vertices to the From and To
 * connectors. UpdateControlPoints builds the separate midpoint handles that GetControlPoints
 * returns.
 */
using CALLEREX;
using CALLEREX.Serialization;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Collections.Generic;

namespace PhotoAnalyzerDrawing
{
    [NodeName("Line")]
	public class cDrawingLineForBlock : cDrawingObject, IItemCollection<PointD>
	{
		public cDrawingLineForBlock()
		{
			mColor = Color.Black;
			mPointsCollection = new cDrawingLineForBlockPointsCollection(this);
		}

		#region Points

		/// <summary>
		/// Set by every geometry change; Bounds recomputes only when this is true.
		/// </summary>
		private bool					mUpdateBounds = true;
		/// <summary>
		/// The line's vertices in order; each one's Index must equal its position here.
		/// </summary>
		private List<ControlPoint>		mPoints = new List<ControlPoint>();
		/// <summary>
		/// Drag handles at segment midpoints, built by UpdateControlPoints and separate from the
		/// vertices.
		/// </summary>
		private List<ControlPoint>		mControlPoints = new List<ControlPoint>();
		private cDrawingLineForBlockPointsCollection	mPointsCollection;
		[PropertyName("Points")]
		public	cDrawingLineForBlockPointsCollection	Points
		{
			get
			{
				return mPointsCollection;
			}
		}

		/// <summary>
		/// Returns a vertex from mPoints, not one of the midpoint handles.
		/// </summary>
		public cDrawingControlPoint GetControlPoint(int index)
		{
			if(index < 0 || index >= mPoints.Count)
				throw new ArgumentOutOfRangeException("index");
			return mPoints[index];
		}

		private void __ForEachLine(Action<PointD,PointD> action)
		{
			for(int i = 1; i < mPoints.Count; i++)
				action(mPoints[i - 1].Location, mPoints[i].Location);
		}


		private void __ForEachPoint(Action<PointD> action)
		{
			for(int i = 0; i < mPoints.Count; i++)
				action(mPoints[i].Location);
		}

		public override void SelectSnapPoint_End(cDrawingSnapSelectorWithoutNormal snapSelector)
		{
			__ForEachPoint(p => snapSelector.Select(p));
		}

		public override void SelectSnapPoint_Mid(cDrawingSnapSelectorWithoutNormal snapSelector)
		{
			// Offers the midpoint of every segment, e.g. (0,0)-(10,4) gives (5,2).
			__ForEachLine((s, e) => snapSelector.Select((s + e) / 2d));
		}

		public override void SelectSnapPoint_Near(cDrawingSnapSelectorNear snapSelector)
		{
			// Offers the point on each segment nearest the cursor, along with the segment's
			// direction vector.
			__ForEachLine((s, e) => snapSelector.Select(Utils.GetNearestPointOfSegment(snapSelector.PlaceToFindPoint, s, e), e - s, this, SnapSideType.None));
		}

		public override void SelectSnapPoint_Perp(cDrawingSnapSelectorPerp snapSelector)
		{
			__ForEachLine((s, e) => 
			{
				PointD nearPoint;
				if (Utils.GetNearestPointOfSegment(snapSelector.OriginPoint, s, e, out nearPoint))
				{
					// A foot point that coincides with the origin (squared distance of at most
					// 1e-7) is not offered as a perpendicular snap.
					if ((nearPoint - snapSelector.OriginPoint).Module2 > 1e-7)
						snapSelector.Select(nearPoint);
				}
			});
		}

		#endregion

		private CALLEREX.Link mLink;

		[PropertyName("From")]
		[SerializationType(SerializationType.Reference)]
		public Connector From { get; set; }

		[PropertyName("To")]
		[SerializationType(SerializationType.Reference)]
		public Connector To { get; set; }

		/// <summary>
		/// Assigning a link records its Id as LinkId and passes it on to both connectors; assigning
		/// null leaves LinkId and the connectors unchanged.
		/// </summary>
		public CALLEREX.Link Link { get => mLink; set 
			{ 
				mLink = value; 
				if(value != null)
				{
					mLinkId = mLink.Id;
					if (From != null) From.Link = value;
					if (To != null) To.Link = value;
				}
			} }

		int mLinkId;
		[Identifier]
		[PropertyName("LinkId")]
		public int LinkId { get => mLinkId; set => mLinkId = value; }

		/// <summary>
		/// The cap path is a V from (-3, -6) to (0, 0) to (3, -6), multiplied by ScaleFactor, and
		/// forms the arrowhead at the line's end.
		/// </summary>
		public System.Drawing.Pen CreatePenArrow(cDrawingPaintArgs args)
		{
			Pen pen = new Pen(Color);
			GraphicsPath path = new GraphicsPath();
			path.AddLine(-3f * (float)args.ScaleFactor, -6f * (float)args.ScaleFactor, 0, 0);
			path.AddLine(0, 0, 3f * (float)args.ScaleFactor, -6f * (float)args.ScaleFactor);
			pen.CustomEndCap = new CustomLineCap(null, path);  //create an arrow cap

			return pen;
		}

		public override void Draw(cDrawingPaintArgs args)
		{
			PointF prev = PointF.Empty;
			Pen activePen = args.GetActivePen(Color);
			for (int i = 0; i < mPoints.Count; i++)
			{
				PointF curr = args.DrawingToScreen(mPoints[i].Location).ToPointF();
				// The last segment is drawn with the arrow pen first and then again with the
				// active pen over it, so only the cap shows from the first stroke.
				if (i == mPoints.Count - 1)
				{
					var arrow = CreatePenArrow(args);
					args.Graphics.DrawLine(arrow, prev, curr);
				}
				if (i > 0)
					args.Graphics.DrawLine(activePen, prev, curr);
				prev = curr;
			}
		}

		private void __UpdatePointIndeciesFrom(int startIndex)
		{
			for(int i = startIndex; i < mPoints.Count; i++)
			{
				mPoints[i].Index = i;
			}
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
		/// The removed points are first dropped from the drawing's active set and then detached
		/// (LinePath null, Index -1), so later Location changes on them no longer notify this line.
		/// </summary>
		void IItemCollection<PointD>.RemoveRange(int index, int count)
		{
			ControlPoint[] points = new ControlPoint[count];
			for (int i = 0; i < count; i++)
				points[i] = mPoints[i + index];
			Drawing?.RemoveActiveControlPoints(points);
			foreach (var cp in points)
			{
				cp.LinePath = null;
				cp.Index = -1;
			}
			mPoints.RemoveRange(index, count);
			// Only points after the gap shift: removing index 2 from five points turns old indexes
			// 3 and 4 into 2 and 3.
			__UpdatePointIndeciesFrom(index);
			mUpdateBounds = true;
			OnObjectChanged();
		}
		/// <summary>
		/// Location is set before LinePath, so creating the points raises no per-point change; a
		/// single OnObjectChanged follows the insert.
		/// </summary>
		void IItemCollection<PointD>.InsertRange(int index, PointD[] items)
		{
			ControlPoint[] points = new ControlPoint[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				points[i] = new ControlPoint();
				points[i].Location = items[i];
				points[i].LinePath = this;
			}

			mPoints.InsertRange(index, points);
			__UpdatePointIndeciesFrom(index);
			mUpdateBounds = true;
			OnObjectChanged();
		}
		void IItemCollection<PointD>.SetValue(int index, PointD value)
		{
			// Goes through the Location setter, which skips equal values and otherwise dirties the
			// bounds and notifies the drawing.
			mPoints[index].Location = value;
		}

		PointD IItemCollection<PointD>.GetValue(int index)
		{
			return mPoints[index].Location;
		}

		int IItemCollection<PointD>.IndexOf(PointD item)
		{
			for (int i = 0; i < mPoints.Count; i++)
				if (mPoints[i].Location == item)
					return i;
			return -1;
		}

		/// <summary>
		/// Needs both connectors and at least two points, since it writes mPoints[1] and
		/// mPoints[Count - 2]; with three points both adjustments hit the middle vertex, and the To
		/// adjustment runs second.
		/// </summary>
		public void UpdateConnectors()
		{
			if (From == null || To == null) return;

			mPoints[0].Location = From.Point;
			switch (From.SideType)
			{
				case ConnectorSideType.Left:
				case ConnectorSideType.Right:
					// Keeps the first segment horizontal for a side connector: From at (0,5) with
					// vertex 1 at (20,8) moves the vertex to (20,5).
					mPoints[1].Location = new PointD(mPoints[1].Location.X, From.Point.Y);
					break;
				case ConnectorSideType.Top:
				case ConnectorSideType.Bottom:
					mPoints[1].Location = new PointD(From.Point.X, mPoints[1].Location.Y);
					break;
			}

			mPoints.Last().Location = To.Point;
			switch (To.SideType)
			{
				case ConnectorSideType.Left:
				case ConnectorSideType.Right:
					mPoints[mPoints.Count - 2].Location = new PointD(mPoints[mPoints.Count - 2].Location.X, To.Point.Y);
					break;
				case ConnectorSideType.Top:
				case ConnectorSideType.Bottom:
					mPoints[mPoints.Count - 2].Location = new PointD(To.Point.X, mPoints[mPoints.Count - 2].Location.Y);
					break;
			}
		}

		public override void MoveBy(PointD delta)
		{
			// A zero delta returns without raising a change.
			if (delta.X == 0 && delta.Y == 0)
				return;
			for (int i = 0; i < mPoints.Count; i++)
				mPoints[i].Location += delta;
			mUpdateBounds = true;
			OnObjectChanged();
		}

		public override RectangleD Bounds
		{
			get
			{
				if (mUpdateBounds)
					__UpdateBounds();
				return mBounds;
			}
		}

		public override double GetDistanceFromPoint(PointD drawingPoint)
		{
			if (mPoints.Count == 0)
				return double.MaxValue;
			// Compares squared distances and takes one square root at the end; starting with the
			// first vertex gives a single-point line a distance too.
			double result = (drawingPoint - mPoints[0].Location).Module2;
			for (int i = 1; i < mPoints.Count; i++)
			{
				double d = (drawingPoint - Utils.GetNearestPointOfSegment(drawingPoint, mPoints[i - 1].Location, mPoints[i].Location)).Module2;
				if (d < result)
					result = d;
			}
			return Math.Sqrt(result);
		}

		public override bool MoveControlPointsTo(IEnumerable<KeyValuePair<cDrawingControlPoint, PointD>> pointsAndLocations)
		{
			foreach (var kv in pointsAndLocations)
			{
				var pt = kv.Key as ControlPoint;
				// Each point moves the vertex at its Index, and for a midpoint handle that is the
				// first vertex of its segment; if an error is thrown, earlier moves in the batch
				// stay applied.
				if (pt == null || pt.Owner != this)
					throw new ArgumentException("invalid control point");
				if (pt.Index < 0 || pt.Index >= mPoints.Count)
					throw new ArgumentException("invalid control point index");
				mPoints[pt.Index].Location = kv.Value;
			}
			OnObjectChanged();
			return true;
		}

		public override bool IntersectsWithRectangle(RectangleD r)
		{
			for (int i = 1; i < mPoints.Count; i++)
			{
				PointD p0 = mPoints[i].Location;
				PointD p1 = mPoints[i - 1].Location;
				if (Utils.AreSegmentsIntersected(p1, p0, r.Location, r.Location + new PointD(r.Width, 0)))
					return true;
				if (Utils.AreSegmentsIntersected(p1, p0, r.Location, r.Location + new PointD(0, r.Height)))
					return true;
				if (Utils.AreSegmentsIntersected(p1, p0, r.Location + r.Size, r.Location + new PointD(r.Width, 0)))
					return true;
				if (Utils.AreSegmentsIntersected(p1, p0, r.Location + r.Size, r.Location + new PointD(0, r.Height)))
					return true;
			}
			return false;
		}

		private RectangleD mBounds = RectangleD.Empty;

		private void __UpdateBounds()
		{
			// The flag is cleared before the scan; an empty line gets whatever result
			// BoundsCalculator gives with no points added.
			mUpdateBounds = false;
			BoundsCalculator calc = new BoundsCalculator();
			foreach (var pt in mPoints)
				calc.Add(pt.Location);
			mBounds = calc.Result;
		}

		/// <summary>
		/// Serves both as a vertex and as a midpoint handle; LinePath ties it to its line, and
		/// Index is its vertex position, or -1 once removed.
		/// </summary>
		private class ControlPoint : cDrawingControlPoint
		{
			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public cDrawingLineForBlock LinePath { get; internal set; }

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public int Index { get; internal set; } = -1;

			public override cDrawingObject Owner
			{
				get
				{
					return LinePath;
				}
			}

			private PointD mLocation = PointD.Empty;
			public PointD Location
			{
				get
				{
					return mLocation;
				}
				set
				{
					// Equal assignments are ignored, so no change event fires for them.
					if (mLocation == value)
						return;
					mLocation = value;
					LinePath?.PerformControlPointChanged(this);
				}
			}
			public override bool CanBeDeleted
			{
				get
				{
					// Deletion is allowed only while more than two vertices remain, so a line
					// built this way keeps at least one segment.
					return LinePath.mPoints.Count > 2;
				}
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

			public override void Delete()
			{
				// Removes the vertex at Index through the Points collection, which renumbers the
				// vertices and raises the change.
				LinePath?.Drawing?.RemoveActiveControlPoints(new cDrawingControlPoint[] { this });
				LinePath?.Points.RemoveAt(Index);
			}
		}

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
		/// Handles go only on interior segments: with five points i runs over 1 and 2, so segments
		/// 0-1 and 3-4, which touch the connectors, get none.
		/// </summary>
		public void UpdateControlPoints()
		{
			mControlPoints.Clear();
			// The handles get LinePath after Location, so placing them raises no change event;
			// their Index is the position in mPoints of the segment's first point.
			for (int i = 1; i < mPoints.Count - 2; i++)
			{
				// A vertical segment (same X) gets its handle halfway down its Y span; a diagonal
				// segment gets no handle.
				if (mPoints[i].Location.X == mPoints[i + 1].Location.X)
				{
					ControlPoint p = new ControlPoint();
					p.Location = new PointD(mPoints[i].Location.X, (mPoints[i].Location.Y + mPoints[i + 1].Location.Y) / 2);
					p.Index = i;
					p.LinePath = this;
					mControlPoints.Add(p);
				}
				else if (mPoints[i].Location.Y == mPoints[i + 1].Location.Y)
				{
					ControlPoint p = new ControlPoint();
					p.Location = new PointD((mPoints[i].Location.X + mPoints[i + 1].Location.X) / 2, mPoints[i].Location.Y);
					p.Index = i;
					p.LinePath = this;
					mControlPoints.Add(p);
				}
			}
		}

		/// <summary>
		/// Returns a copy of the midpoint handles only; vertices are reached through
		/// GetControlPoint.
		/// </summary>
		public override cDrawingControlPoint[] GetControlPoints()
		{
			return mControlPoints.ToArray();
		}

		public override string ToString()
		{
			return string.Format("LinePath: {0} point(s)", mPoints.Count);
		}
	}

	/// <summary>
	/// The concrete Points type, bound to one line as its owner.
	/// </summary>
	public class cDrawingLineForBlockPointsCollection : ItemCollection<PointD>
	{
		public cDrawingLineForBlockPointsCollection(cDrawingLineForBlock path) : base(path)
		{
		}
	}
}
