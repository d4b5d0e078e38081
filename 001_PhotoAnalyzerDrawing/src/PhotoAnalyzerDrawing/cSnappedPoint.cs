/*
 * Records the outcome of a snap: where the snap landed, its kind and side, an optional normal, the
 * object it came from and an ID.
 */
namespace PhotoAnalyzerDrawing
{
	public struct cSnappedPoint
	{
		public SnapType SnapType { get; set; }
		public SnapSideType SnapSideType { get; set; }
		public PointD Point { get; set; }
		public PointD Normal { get; set; }
		public cDrawingObject SnapObject { get; set; }
		public int ID { get; set; }

		public static readonly cSnappedPoint Empty = new cSnappedPoint(PointD.Empty, SnapType.None, null);
		/// <summary>
		/// The short form sets the normal to PointD.Empty, the side to None and the ID to -1; Empty
		/// uses it with SnapType.None.
		/// </summary>
		public cSnappedPoint(PointD point, SnapType snapType, cDrawingObject snap_object) : this(point, snapType, PointD.Empty, snap_object, SnapSideType.None) { }
		public cSnappedPoint(PointD point, SnapType snapType, PointD normal, cDrawingObject snap_object, SnapSideType snap_side, int id = -1)
		{
			Point = point;
			Normal = normal;
			SnapType = snapType;
			SnapObject = snap_object;
			SnapSideType = snap_side;
			ID = id;
		}

		public override string ToString()
		{
			return SnapType.ToString() + "; " + Point.ToString() + "; " + Normal.ToString();
		}
	}
}
