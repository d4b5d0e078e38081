/*
 * Snap selectors collect candidate points offered by drawing objects and keep the best one within
 * SnappingDistance of PlaceToFindPoint. An object calls Select once per candidate, for example
 * once per rectangle corner or edge. Because Found, FoundPoint and FoundDistance accumulate across
 * those calls, one selector instance serves one search. Each subclass's Select takes the data its
 * snap mode needs. Result then turns the winner into a cSnappedPoint, or returns
 * cSnappedPoint.Empty when nothing was in range.
 */
using System;

namespace PhotoAnalyzerDrawing
{
    public abstract class cDrawingSnapSelector
    {
        public SnapType SnapType { get; private set; }
        public PointD PlaceToFindPoint { get; private set; } = PointD.Empty;
        public Double SnappingDistance { get; private set; }
        public Boolean Found { get; protected set; } = false;
        public cDrawingObject FoundObject { get; protected set; } = null;
        public PointD FoundPoint { get; protected set; } = PointD.Empty;
        public SnapSideType FoundObjectSnapSide { get; protected set; } = SnapSideType.None;
        /// <summary>
        /// Starting at MaxValue guarantees that the first candidate within SnappingDistance is
        /// accepted.
        /// </summary>
        public Double FoundDistance { get; protected set; } = Double.MaxValue;

        public cDrawingSnapSelector(SnapType snapType, PointD placeToFindPoint, Double snappingDistance)
        {
            PlaceToFindPoint = placeToFindPoint;
            SnapType = snapType;
            SnappingDistance = snappingDistance;
        }
        public abstract cSnappedPoint Result { get; }
    }

    public class cDrawingSnapSelectorWithoutNormal : cDrawingSnapSelector
    {
        public void Select(PointD candidate)
        {
            Double dis = (candidate - PlaceToFindPoint).Module;
            if (dis > SnappingDistance)
                return;
            // The test is strict, so a candidate at exactly the current best distance replaces the
            // earlier one; on ties the later candidate wins.
            if (dis > FoundDistance)
                return;
            FoundDistance = dis;
            FoundPoint = candidate;
            Found = true;
        }

        public override cSnappedPoint Result
        {
            get
            {
                // Select in this class never sets FoundObject.
                if (!Found)
                    return cSnappedPoint.Empty;
                return new cSnappedPoint(FoundPoint, SnapType, FoundObject);
            }
        }
        public cDrawingSnapSelectorWithoutNormal(SnapType snapType, PointD placeToFindPoint, Double snappingDistance)
            : base(snapType, placeToFindPoint, snappingDistance)
        {
        }
    }

    public class cDrawingSnapSelectorNear : cDrawingSnapSelector
    {
        public void Select(PointD candidate, PointD directionVector, cDrawingObject snap_object, SnapSideType snap_side)
        {
            // Records the direction and owning object along with the point, so Result can report
            // which object and side were snapped.
            Double dis = (candidate - PlaceToFindPoint).Module;
            if (dis > SnappingDistance)
                return;
            if (dis > FoundDistance)
                return;
            FoundDistance = dis;
            FoundPoint = candidate;
            FoundObject = snap_object;
            FoundObjectSnapSide = snap_side;
            FoundDirectionVector = directionVector;
            Found = true;
        }
     
        public override cSnappedPoint Result
        {
            get
            {
                if (!Found)
                    return cSnappedPoint.Empty;
                // (x,y) becomes (-y,x), a 90-degree rotation that turns the edge direction into a
                // normal; an edge direction of (4,0) gives (0,4). The last argument is -1 here,
                // while the InpOut selector passes its InOutID in that position.
                return new cSnappedPoint(FoundPoint, SnapType,  
                    new PointD(-FoundDirectionVector.Y, FoundDirectionVector.X), FoundObject, FoundObjectSnapSide, -1);
            }
        }

        public cDrawingSnapSelectorNear(PointD placeToFindPoint, Double snappingDistance)
            : base(SnapType.Near, placeToFindPoint, snappingDistance)
        {
        }
     
        public PointD FoundDirectionVector { get; private set; } = PointD.Empty;
    }

    public class cDrawingSnapSelectorPerp : cDrawingSnapSelector
    {
        public void Select(PointD candidate)
        {
            Double dis = (candidate - PlaceToFindPoint).Module;
            if (dis > SnappingDistance)
                return;
            if (dis > FoundDistance)
                return;
            FoundDistance = dis;
            // Clears FoundObject on every accepted candidate, so the result never names an object.
            FoundObject = null;
            FoundPoint = candidate;
            Found = true;
        }

        public PointD OriginPoint { get; private set; } = PointD.Empty;

        public override cSnappedPoint Result
        {
            get
            {
                if (!Found)
                    return cSnappedPoint.Empty;
                // The reported vector runs from the foot point to the origin: origin (2,5) with
                // foot (2,0) gives (0,5).
                return new cSnappedPoint(FoundPoint, SnapType, OriginPoint - FoundPoint,
                    FoundObject, SnapSideType.None, -1);
            }
        }
        public cDrawingSnapSelectorPerp(PointD originPoint, PointD placeToFindPoint, Double snappingDistance)
            : base(SnapType.Perp, placeToFindPoint, snappingDistance)
        {
            OriginPoint = originPoint;
        }
    }

    public class cDrawingSnapSelectorCenter : cDrawingSnapSelector
    {
        public void Select(PointD center, Double radius)
        {
            // Measures how far the cursor is from the circle's outline, not from the centre.
            // Example: centre (0,0), radius 5, cursor (3,4) gives |5 - 5| = 0, so the centre is
            // chosen even though the cursor is 5 units from it.
            Double dis = Math.Abs((center - PlaceToFindPoint).Module - radius);
            if (dis > SnappingDistance)
                return;
            if (dis > FoundDistance)
                return;
            FoundDistance = dis;
            FoundPoint = center;
            Found = true;
        }

        public override cSnappedPoint Result
        {
            get
            {
                if (!Found)
                    return cSnappedPoint.Empty;
                return new cSnappedPoint(FoundPoint, SnapType, null);
            }
        }
        public cDrawingSnapSelectorCenter(PointD placeToFindPoint, Double snappingDistance)
            : base(SnapType.Center, placeToFindPoint, snappingDistance)
        {
        }
    }

    public class cDrawingSnapSelectorInpOut : cDrawingSnapSelector
    {
        public void Select(PointD candidate, PointD directionVector, cDrawingObject snap_object, int inout_id, SnapSideType snap_side)
        {
            Double dis = (candidate - PlaceToFindPoint).Module;
            if (dis > SnappingDistance)
                return;
            if (dis > FoundDistance)
                return;
            FoundDistance = dis;
            FoundPoint = candidate;
            FoundObject = snap_object;
            FoundObjectSnapSide = snap_side;
            FoundDirectionVector = directionVector;
            // Keeps the id of the winning candidate, and Result passes it on.
            InOutID = inout_id;
            Found = true;
        }

        public override cSnappedPoint Result
        {
            get
            {
                if (!Found)
                    return cSnappedPoint.Empty;
                return new cSnappedPoint(FoundPoint, SnapType,
                    new PointD(-FoundDirectionVector.Y, FoundDirectionVector.X), FoundObject, FoundObjectSnapSide, InOutID);
            }
        }

        public cDrawingSnapSelectorInpOut(PointD placeToFindPoint, Double snappingDistance, ConnectionType con_type)
            : base(SnapType.Center, placeToFindPoint, snappingDistance)
        {
            this.ConnectionType = con_type;
        }

        public ConnectionType ConnectionType;
        public int InOutID = 0;
        public PointD FoundDirectionVector { get; private set; } = PointD.Empty;
    }
}
