/*
 * Represents a circular arc as a center, a radius, a start angle and a signed sweep angle, all in
 * degrees, where angle 0 points along +X and 90 along +Y. The property setters go through
 * ChangeProperty and __ObjectChangedAndUpdateBounds, which raise the change notification and mark
 * the cached bounds as stale so that Bounds recomputes them on its next read. Hit testing,
 * distance, snapping and bounds all call ContainsAngle to decide whether a direction from the
 * center falls on the arc. The start, mid and end control points are computed from the current
 * angles. Moving them rebuilds the whole arc by fitting a circle through the three locations with
 * TryBuildByThreePoints.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;


namespace PhotoAnalyzerDrawing
{
    [PhotoAnalyzerDrawing.Xml.NodeName( "Arc" )]
	public class cDrawingArc : cDrawingObject
	{
		/// <summary>
		/// Dirty flag for mBounds. __ObjectChangedAndUpdateBounds sets it and __UpdateBounds clears
		/// it, so the bounds are recomputed at most once per change.
		/// </summary>
		private bool mUpdateBounds = true ; 

        /// <summary>
        /// These fields are public. Writing them directly skips the setters' range checks, the
        /// change notification and the bounds invalidation.
        /// </summary>
        public double mRadius ;
		public PointD mCenter = PointD.Empty ;
        public double mStartAngle ;
        public double mSweepAngle ;
		/// <summary>
		/// Cached result of __UpdateBounds. Read it through Bounds, not directly, or it may be
		/// stale.
		/// </summary>
		public RectangleD mBounds = RectangleD.Empty ;

        /// <summary>
        /// Kept in Start, Mid, End order. GetControlPoints hands out this same array.
        /// </summary>
        public cDrawingArc.ControlPoint[] mControlPoints ;

		public cDrawingArc( )
		{
            // The array order matches the ControlPointType values 0, 1 and 2, which
            // MoveControlPointsTo uses as indexes.
            mControlPoints = new ControlPoint[] { new ControlPoint( this , ControlPointType.Start ) , new ControlPoint( this , ControlPointType.Mid ) , new ControlPoint( this , ControlPointType.End ) } ; 
		}

        [Xml.PropertyName("StartAngle")]
        [DefaultValue( 0.0 )]
        public double StartAngle 
        {
			get
			{
				return mStartAngle ;
			}
			set
			{
                // The check reads the incoming value.
                if ( value < 0 )
                {
                    throw new System.ArgumentOutOfRangeException( "value" , "StartAngle of arc must be in [0..360) range" ) ;
                }
				// The callback runs from ChangeProperty, so both the notification and the bounds
				// invalidation happen as part of the assignment.
				ChangeProperty( ref mStartAngle , value , ( ) =>
				{
					__ObjectChangedAndUpdateBounds( ) ;
				} ) ;
			}
		}
		[Xml.PropertyName("SweepAngle")]
        [DefaultValue( 0.0 )]
        public double SweepAngle 
		{
			get
			{
				return mSweepAngle ;
			}
			set
			{
                // The check reads the incoming value.
                if ( value < -360 || value > 360 )
                {
                    throw new System.ArgumentOutOfRangeException( "value" , "SweepAngle of arc must be in [-360..+360] range" ) ;
                }
				ChangeProperty( ref mSweepAngle , value , ( ) =>
				{
					__ObjectChangedAndUpdateBounds( ) ;
				} ) ;
			}
		}
        [Xml.PropertyName("Radius")]
        [DefaultValue( 0.0 )]
        public double Radius
		{
			get
			{
				return this.mRadius ;
			}
			set
			{
				ChangeProperty( ref mRadius , value , ( ) =>
				{
					__ObjectChangedAndUpdateBounds( ) ;
				} ) ;
			}
		}

        [Xml.PropertyName( "Center" ) ]
        [DefaultValue(typeof(PointD),"")]
        public PointD Center 
        {
            get
            {
                return mCenter ;
            }
            set
            {
                ChangeProperty<PointD>( ref mCenter , value , ( ) =>
                {
                    __ObjectChangedAndUpdateBounds( ) ;
                } ) ;
            }
        }

        /// <summary>
        /// Recomputes lazily, only when a change has set mUpdateBounds since the last read.
        /// </summary>
        public override RectangleD Bounds
		{
			get
			{
				if ( mUpdateBounds )
				{
					__UpdateBounds( ) ;
				}
				return mBounds ;
			}
		}

		/// <summary>
		/// Tests the four rectangle edges as segments and stops at the first edge that meets the
		/// arc. Edges are built from the near corner Location and the far corner Location + Size.
		/// </summary>
		public override bool IntersectsWithRectangle(RectangleD r)
		{
			if ( this.IntersectsWithSegment( r.Location , r.Location + new PointD( r.Width , 0 ) ) )
			{
				return true ;
			}
			if ( this.IntersectsWithSegment( r.Location , r.Location + new PointD( 0 , r.Height ) ) )
			{
				return true ;
			}
			if ( this.IntersectsWithSegment( r.Location + r.Size , r.Location + new PointD( r.Width , 0 ) ) )
			{
				return true ;
			}
			if ( this.IntersectsWithSegment( r.Location + r.Size , r.Location + new PointD( 0 , r.Height ) ) )
			{
				return true ;
			}
			return false ;
        }

        /// <summary>
        /// Takes the full-circle intersection points from Utils and keeps only those whose
        /// direction from the center lies inside the arc's angular span. The bitmask records one
        /// bit per kept candidate. For example, with two candidates where only the first lies at an
        /// angle on the arc, the mask is 1, the count is 1 and one point is returned.
        /// </summary>
        public PointD[] GetIntersectionWithSegment( PointD start , PointD end )
        {
            PointD[] points = Utils.GetCircleAndSegmentIntersectionPoints( start , end , this.mCenter , this.mRadius ) ;
            if ( points.Length == 0 )
            {
                return new PointD[0] ;
            }

            int goodPointsMask = 0 ;
            int goodPointsCount = 0 ;
            for ( int i = 0 ; i < points.Length ; i ++ )
            {
                PointD relCenterPointBase = points[ i ] - this.mCenter ;
                double angle = __FitTo360(Math.Atan2( relCenterPointBase.Y , relCenterPointBase.X ) / Math.PI * 180 ) ;
                if ( this.ContainsAngle( angle ) )
                {
                    goodPointsMask = goodPointsMask | ( 1 << i ) ;
                    goodPointsCount ++ ;
                }
            }
            // When every candidate passes, the original array is returned as is, with no copy.
            if ( goodPointsCount == points.Length )
            {
                return points ;
            }
            var resPoints = new PointD[goodPointsCount] ;
            int resIndex = 0 ;
            for ( int i = 0 ; i < points.Length ; i ++ )
            {
                if ( ( ( goodPointsMask >> i ) & 1 ) != 0 )
                {
                    resPoints[ resIndex ++ ] = points[ i ] ;
                }
            }
            return resPoints ;
        }
        
        public bool IntersectsWithSegment(PointD start , PointD end )
        {
            return GetIntersectionWithSegment( start , end ).Length > 0 ;
        }

        /// <summary>
        /// Graphics.DrawArc takes the bounding square of the full circle and measures angles
        /// clockwise, so the angles are negated here. Min and Abs keep the width and height
        /// positive whatever direction DrawingToScreen maps the axes.
        /// </summary>
        public override void Draw(cDrawingPaintArgs args)
        {
            PointD relLocCenter = new PointD(this.Radius , this.Radius) ;
            PointF locBegin = args.DrawingToScreen(this.Center - relLocCenter).ToPointF();
            PointF locEnd = args.DrawingToScreen(this.Center + relLocCenter).ToPointF();
            args.Graphics.DrawArc(args.GetActivePen(Color), Math.Min(locBegin.X, locEnd.X), Math.Min(locBegin.Y, locEnd.Y), Math.Abs(locEnd.X-locBegin.X), Math.Abs(locEnd.Y-locBegin.Y), (float)-this.StartAngle, (float)-this.SweepAngle);
        }

        /// <summary>
        /// Atan2 gives (-180, 180] in radians-converted degrees, and __FitTo360 shifts that into
        /// [0, 360). For example, a point straight below the center gives -90, which becomes 270.
        /// </summary>
        double __GetAngleRelativeToCenter( PointD pt )
        {
            PointD relCenterPoint = pt - this.mCenter ;
            return __FitTo360( Math.Atan2( relCenterPoint.Y , relCenterPoint.X ) / Math.PI * 180 ) ;
        }

        /// <summary>
        /// Offers the center only when the search point's direction from the center lies within the
        /// arc's span.
        /// </summary>
        public override void SelectSnapPoint_Center(cDrawingSnapSelectorCenter snapSelector)
        {
            double angle = this.__GetAngleRelativeToCenter( snapSelector.PlaceToFindPoint ) ;
            if ( ContainsAngle( angle ) )
            {
                snapSelector.Select( this.mCenter , this.mRadius ) ;
            }
        }

        public override void SelectSnapPoint_End(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
            snapSelector.Select( this.StartPoint ) ;
            snapSelector.Select( this.EndPoint ) ;
        }

        /// <summary>
        /// The distance to the curve counts only when the point's direction lies on the arc.
        /// Otherwise it is double.MaxValue, and the nearer endpoint decides. For example, with
        /// center (0,0), radius 10 and an arc covering 90°, the point (0,12) is at distance 2.
        /// </summary>
        public override double GetDistanceFromPoint( PointD drawingPoint)
        {
            PointD relCenterPoint = drawingPoint - this.mCenter ;
            double angle = __FitTo360(Math.Atan2( relCenterPoint.Y , relCenterPoint.X ) / Math.PI * 180 ) ;
            double distByArc = ContainsAngle( angle ) ? Math.Abs( relCenterPoint.Module - this.Radius  ) : double.MaxValue;

            double distByStart = ( drawingPoint - this.StartPoint ).Module ;
            double distByEnd = ( drawingPoint - this.EndPoint ).Module ;
            return Math.Min( distByArc , Math.Min( distByStart , distByEnd ) ) ;
        }

        void PerformControlPointSelectedChanged( cDrawingArc.ControlPoint p )
        {
            this.Drawing?.PerformControlPointSelectedChanged( p ) ;
        }

        /// <summary>
        /// Uses the angle halfway through the sweep, so for a negative sweep the mid point lies
        /// clockwise from the start.
        /// </summary>
        public override void SelectSnapPoint_Mid( cDrawingSnapSelectorWithoutNormal snapSelector )
        {
            snapSelector.Select( __MakePoint( mStartAngle + mSweepAngle / 2 ) ) ;
        }

        public override void SelectSnapPoint_Near( cDrawingSnapSelectorNear snapSelector )
        {
            double pointAngle = __GetAngleRelativeToCenter( snapSelector.PlaceToFindPoint ) ; 
            if ( ContainsAngle( pointAngle ) )
            {
                PointD relCenterPoint = snapSelector.PlaceToFindPoint - this.mCenter ;
                double d = relCenterPoint.Module ;
                // When the search point coincides with the center, the direction is undefined and
                // the division below would be by nearly zero.
                if ( d < 1e-07 )
                {
                    return ;
                }
                if ( Math.Abs( d - this.mRadius ) > snapSelector.SnappingDistance )
                {
                    return ;
                }
                // Scales the center-to-point vector to length Radius, which projects the search
                // point radially onto the circle.
                PointD nearPoint = this.mCenter + relCenterPoint * this.Radius / d ;
                PointD relCenterNearPoint = nearPoint - this.mCenter ;
                // The vector (-y, x) is perpendicular to the radius, which makes it the tangent at
                // nearPoint.
                snapSelector.Select( nearPoint , new PointD( -relCenterNearPoint.Y , relCenterNearPoint.X ) , this , SnapSideType.None ) ;
            }
        }

        /// <summary>
        /// The arc gate uses the direction of PlaceToFindPoint. The point offered is OriginPoint
        /// projected radially onto the circle, the foot of the perpendicular through the center.
        /// </summary>
        public override void SelectSnapPoint_Perp(cDrawingSnapSelectorPerp snapSelector )
        {
            if ( ContainsAngle( __GetAngleRelativeToCenter( snapSelector.PlaceToFindPoint ) ) )
            {
                PointD relCenterPoint = snapSelector.OriginPoint - this.mCenter ;
                if ( relCenterPoint.Module < 1e-07 )
                {
                    return ;
                }
                PointD nearPoint = this.mCenter + relCenterPoint * this.Radius / relCenterPoint.Module ;
                snapSelector.Select( nearPoint ) ;
            }
        }

        /// <summary>
        /// Offers each of the four axis extreme points (right, up, left, down) only when the arc
        /// passes through it.
        /// </summary>
        public override void SelectSnapPoint_Quad(cDrawingSnapSelectorWithoutNormal snapSelector )
        {
            if (ContainsAngle(0))
            {
                snapSelector.Select(mCenter + new PointD(mRadius, 0));
            }
            if (ContainsAngle(90))
            {
                snapSelector.Select(mCenter + new PointD(0, mRadius));
            }
            if (ContainsAngle(180))
            {
                snapSelector.Select(mCenter - new PointD(mRadius, 0));
            }
            if (ContainsAngle(270))
            {
                snapSelector.Select(mCenter - new PointD(0, mRadius));
            }
        }

        public override cDrawingControlPoint[] GetControlPoints()
        {
            return this.mControlPoints ;
        }

        /// <summary>
        /// Goes through the Center setter, so a move raises the change notification and invalidates
        /// the bounds.
        /// </summary>
        public override void MoveBy( PointD delta )
        {
            Center += delta ;
        }

        public bool ContainsAngle(double angle)
        {
            return __AngleInRange( this.mStartAngle , this.mSweepAngle , angle ) ;
        }

        /// <summary>
        /// Rotates the angle so that it becomes relative to the start, in [0, 360), then compares
        /// it with the sweep. For example, start 350, sweep 20 and angle 5 give relAngle 15, which
        /// is on the arc. For a negative sweep, relAngle is moved into (-360, 0]: start 30, sweep
        /// -60 and angle 350 give 320, then -40, which is ≥ -60 and so on the arc.
        /// </summary>
        static bool __AngleInRange(double startAngle, double sweepAngle, double angle)
        {
            double relAngle = __FitTo360((__FitTo360(angle) - startAngle));
            if (sweepAngle >= 0)
            {
                return (relAngle <= sweepAngle);
            }
            relAngle -= 360;
            return (relAngle >= sweepAngle);
        }

        public PointD StartPoint
        {
            get
            {
                return this.__MakePoint(StartAngle);
            }
        }

        public PointD EndPoint
        {
            get
            {
                return this.__MakePoint(StartAngle + SweepAngle);
            }
        }

        public PointD MidPoint
        {
            get
            {
                return this.__MakePoint(StartAngle + SweepAngle / 2);
            }
        }

        /// <summary>
        /// Starts from the two endpoints and adds each axis extreme the arc passes through, because
        /// an arc can bulge past its endpoints. For example, start 45 and sweep 90 cross 90°, so
        /// the top point center + (0, R) is included.
        /// </summary>
        void __UpdateBounds()
		{
			// The flag is cleared first, so Bounds reuses mBounds until the next change.
			this.mUpdateBounds = false ; 

            BoundsCalculator calc = new BoundsCalculator();

            calc.Add(EndPoint);
            calc.Add(StartPoint);

            if (this.ContainsAngle(0))
            {
                calc.Add(mCenter + new PointD(this.Radius, 0));
            }
            if (this.ContainsAngle(90))
            {
                calc.Add(mCenter + new PointD(0, this.Radius));
            }
            if (this.ContainsAngle(180))
            {
                calc.Add(mCenter + new PointD(-this.Radius, 0));
            }
            if (this.ContainsAngle(270))
            {
                calc.Add(mCenter + new PointD(0, -this.Radius));
            }

            this.mBounds = calc.Result ; 
		}

        void __ObjectChangedAndUpdateBounds()
		{
			mUpdateBounds = true ; 
			OnObjectChanged( ) ;
		}

		/// <summary>
		/// Angle in degrees, converted to radians for Cos and Sin, measured from +X toward +Y.
		/// </summary>
		PointD __MakePoint(double angle)
		{
            return mCenter + new PointD( Math.Cos( angle / 180 * Math.PI ) , Math.Sin( angle / 180 * Math.PI ) ) * mRadius;
		}

        /// <summary>
        /// Wraps any angle into [0, 360) by subtracting whole turns. For example, 725 gives
        /// floor(2.01) = 2, so the result is 5, and -90 gives floor(-0.25) = -1, so the result is
        /// 270.
        /// </summary>
        static double __FitTo360(double angle)
        {
            double count = Math.Floor(angle / 360);
            return angle - count * 360;
        }

        /// <summary>
        /// Computes the center as the point equidistant from the three inputs. d vanishes when the
        /// points are collinear, and in that case the method returns false with all outputs left at
        /// zero. The sweep first takes the plain end-minus-start difference. If the mid point is
        /// not inside that sweep, the other direction is used by adding or subtracting 360. For
        /// example, with start 0, mid 270 and end 180, the sweep 180 misses 270 and becomes -180.
        /// </summary>
        public static bool TryBuildByThreePoints(PointD start , PointD mid , PointD end , out PointD center , out double radius , out double startAngle , out double sweepAngle )
        {
            radius = 0 ;
            center = PointD.Empty ;
            startAngle = sweepAngle = 0 ;
            double d = 2 * ( start.X - end.X ) * ( end.Y - mid.Y ) + 2 * ( mid.X - end.X ) * ( start.Y - end.Y ) ;
            double v1 = (   start.X * start.X - end.X * end.X + start.Y * start.Y - end.Y * end.Y ) ;
            double v2 = (    end.X *   end.X -  mid.X *  mid.X +   end.Y *   end.Y -  mid.Y *  mid.Y ) ;
            double rx = v1 * ( end.Y - mid.Y ) + v2 * ( end.Y - start.Y ) ;
            double ry = v1 * ( mid.X - end.X ) + v2 * ( start.X - end.X ) ;
            if (Math.Abs(d) < 1e-07 )
            {
                return false ;
            }
            center = new PointD( rx , ry ) / d ;
            radius = ( center - start ).Module ;
            PointD relLoc = start - center ;
            PointD relLoc2 = mid - center ;
            PointD relLoc3 = end - center ;
            startAngle = __FitTo360( Math.Atan2( relLoc.Y , relLoc.X ) / Math.PI * 180 ) ;
            double midAngle = __FitTo360( Math.Atan2( relLoc2.Y , relLoc2.X ) / Math.PI * 180 ) ;
            double endAngle = __FitTo360( Math.Atan2( relLoc3.Y , relLoc3.X ) / Math.PI * 180 ) ;
            sweepAngle = endAngle - startAngle ;
            if ( !__AngleInRange( startAngle , sweepAngle , midAngle ) )
            {
                sweepAngle = sweepAngle <= 0.0 ? sweepAngle + 360.0 : sweepAngle - 360.0 ; 
            }
            return true  ;
        }

        /// <summary>
        /// Writes the fields directly instead of going through the setters, and notifies only when
        /// at least one of the four values actually changed.
        /// </summary>
        public bool TryModifyByThreePoints( PointD start , PointD mid , PointD end )
        {
            PointD center ;
            double radius , startAngle , sweepAngle ;
            bool res = cDrawingArc.TryBuildByThreePoints( start , mid , end , out center , out radius , out startAngle , out sweepAngle ) ;
            if ( res )
            {
                if ( this.mCenter != center || this.mRadius != radius || this.mStartAngle != startAngle || this.mSweepAngle != sweepAngle )
                {
                    this.mCenter = center ;
                    this.mRadius = radius ;
                    this.mStartAngle = startAngle ;
                    this.mSweepAngle = sweepAngle ;
                    this.__ObjectChangedAndUpdateBounds( ) ;
                }
            }
            return res ;
        }

        public enum ControlPointType
        {
            Start ,
            Mid ,
            End ,
        }

        /// <summary>
        /// MakeMoveAndLocations is given the current start, mid and end points as defaults, indexed
        /// by (int)cp.Type. Reordering the enum or the array therefore changes which point is
        /// moved. On success, the arc is replaced and a change is raised even if nothing differs.
        /// On collinear points, the method returns false and the arc is left unchanged.
        /// </summary>
        public override bool MoveControlPointsTo( IEnumerable<KeyValuePair<cDrawingControlPoint,PointD>> pointsAndLocations )
        {
            if ( pointsAndLocations == null )
            {
                throw new ArgumentNullException( "pointsAndLocations" ) ;
            }
            var moveAndLocations = MakeMoveAndLocations<cDrawingArc.ControlPoint>( pointsAndLocations , new PointD[] { this.StartPoint , this.MidPoint , this.EndPoint } , cp => (int)cp.Type ) ;
            PointD center ;
            double radius , startAngle , sweepAngle ;
            if ( !TryBuildByThreePoints( moveAndLocations[ 0 ].Location , moveAndLocations[ 1 ].Location , moveAndLocations[ 2 ].Location , out center , out radius , out startAngle , out sweepAngle ) )
            {
                return false ;
            }
            this.mCenter = center ;
            this.mRadius = radius ;
            this.mStartAngle = startAngle ;
            this.mSweepAngle = sweepAngle ;
            __ObjectChangedAndUpdateBounds( ) ;
            return true  ;
        }
        

        /// <summary>
        /// A handle bound to one arc. It stores no coordinates, only which of the three arc points
        /// it stands for.
        /// </summary>
        public class ControlPoint : cDrawingControlPoint
        {
            [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Browsable(false)]
            public cDrawingArc.ControlPointType Type { get ; private set ; }

            [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Browsable(false)]
            public cDrawingArc Arc { get ; private set ;  }

            public override cDrawingObject Owner
            {
                get
                {
                    return Arc ;
                }
            }

            public ControlPoint( cDrawingArc arc , cDrawingArc.ControlPointType pointType )
            {
                this.Arc = arc ;
                this.Type = pointType ;
            }

            /// <summary>
            /// Recomputed from the arc's current angles on each read, so it follows every change to
            /// the arc. With no arc, it returns PointD.Empty.
            /// </summary>
            public PointD Location
            {
                get
                {
                    if ( Arc == null )
                    {
                        return PointD.Empty ;
                    }
                    double angle = 0.0 ;
                    switch( this.Type )
                    {
                        case ControlPointType.Start:
                        {
                            angle = Arc.StartAngle ;
                        }
                        break ;

                        case ControlPointType.End:
                        {
                            angle = Arc.StartAngle + Arc.SweepAngle ;
                        }
                        break ;

                        case ControlPointType.Mid:
                        {
                            angle = Arc.StartAngle + Arc.SweepAngle / 2 ;
                        }
                        break ;

                        default:
                            throw new InvalidOperationException( "invalid circle control point type" ) ;
                    }
                    return Arc.__MakePoint( angle );
                }
            }

            /// <summary>
            /// Forwards the selection change to the arc, which passes it on to its Drawing when
            /// there is one.
            /// </summary>
            protected override void OnSelectedChanged()
            {
                base.OnSelectedChanged();
                Arc?.PerformControlPointSelectedChanged( this ) ;
            }

            protected override PointD OnGetLocation()
            {
                return Location;
            }

            /// <summary>
            /// Arc handles are fixed at three, so removal is refused, and Delete throws.
            /// </summary>
            public override bool CanBeDeleted
            {
                get
                {
                    return false ;
                }
            }

            public override void Delete()
            {
                throw new System.InvalidOperationException( "circle control point cannot be deleted" ) ;
            }

        }

        public override string ToString()
        {
            return "Arc: Center=" + this.mCenter.ToString() + "; R=" + this.mRadius + "; StartAngle=" + StartAngle + "; SweepAngle=" + SweepAngle ;
        }
    }
}
