/*
 * The abstract base for drawing objects: geometry, movement, control points, hit testing and
 * drawing are left to subclasses, while this class holds the owning drawing, the selection, the
 * color and the index. Changes flow back to the owning drawing through OnObjectChanged and the
 * Selected setter, and do nothing while no drawing is attached. ChangeProperty is the common
 * setter path and skips equal values. The MoveAndLocation helpers turn a control-point move
 * request into one slot per control point, checking each point's type and owner on the way.
 */
using PhotoAnalyzerDrawing.Xml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using System.Collections;

namespace PhotoAnalyzerDrawing
{
    public abstract class cDrawingObject
    {
        [Browsable(false)]
        public abstract RectangleD Bounds { get; }
        public abstract void MoveBy(PointD delta);
        public abstract bool MoveControlPointsTo(IEnumerable<KeyValuePair<cDrawingControlPoint, PointD>> pointsAndLocations);
        public abstract cDrawingControlPoint[] GetControlPoints();
        public abstract double GetDistanceFromPoint(PointD drawingPoint);
        public abstract bool IntersectsWithRectangle(RectangleD r);
        public abstract void Draw(cDrawingPaintArgs args);
        
        private cDrawing mDrawing;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public cDrawing Drawing
        {
            get { return mDrawing; }
            // Only a real change runs OnDrawingChanged, so reassigning the same drawing has no
            // effect on subclasses.
            set
            {
                if (mDrawing == value)
                    return;
                mDrawing = value;
                OnDrawingChanged();
            }
        }

        /// <summary>
        /// Subclasses call this after a change; it does nothing when no drawing is attached.
        /// </summary>
        protected virtual void OnObjectChanged()
        {
            Drawing?.PerformDrawingObjectChanged(this);
        }

        protected virtual void OnDrawingChanged()
        {            
        }
        
        private bool mSelected;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Selected
        {
            get { return mSelected; }
            // Only a real change is reported, and only to an attached drawing.
            set
            {
                if (mSelected == value)
                    return;
                mSelected = value;
                Drawing?.PerformDrawingObjectSelectedChanged(this);                
            }
        }

        /// <summary>
        /// Does nothing by default; dimension objects override it to mark their bounds stale.
        /// </summary>
        public virtual void PerformDrawingDimensionScaleFactorChanged()
        {
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Index 
        { 
            get; 
            internal set; 
        }

        #region Snapping and selecting

        /// <summary>
        /// Each snap method offers nothing by default; subclasses override the kinds they support
        /// and pass candidates to the selector.
        /// </summary>
        public virtual void SelectSnapPoint_End(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
        }
        public virtual void SelectSnapPoint_Mid(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
        }
        public virtual void SelectSnapPoint_Near(cDrawingSnapSelectorNear snapSelector)
        {
        }
        public virtual void SelectSnapPoint_Perp(cDrawingSnapSelectorPerp snapSelector)
        {
        }
        public virtual void SelectSnapPoint_InpOut(cDrawingSnapSelectorInpOut snapSelector)
        {
        }

        public virtual void SelectSnapPoint_Quad(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
        }
        public virtual void SelectSnapPoint_Center(cDrawingSnapSelectorCenter snapSelector)
        {
        }

        #endregion

        /// <summary>
        /// Both rectangles are normalized with SwapMinMax first, so negative widths or heights
        /// still compare correctly, and touching edges count as inside. For example, bounds at
        /// (1,1) with size (2,2) lie within r at (3,3) with size (-3,-3), which normalizes to 0..3
        /// on each axis.
        /// </summary>
        public virtual bool EnclosedInRectangle(RectangleD r)
        {
            RectangleD a = Bounds;
            double ax1 = a.X;
            double ax2 = a.X + a.Width;
            double ay1 = a.Y;
            double ay2 = a.Y + a.Height;

            double rx1 = r.X;
            double rx2 = r.X + r.Width;
            double ry1 = r.Y;
            double ry2 = r.Y + r.Height;

            Utils.SwapMinMax(ref ax1, ref ax2);
            Utils.SwapMinMax(ref ay1, ref ay2);
            Utils.SwapMinMax(ref rx1, ref rx2);
            Utils.SwapMinMax(ref ry1, ref ry2);

            return ax1 >= rx1 && ax2 <= rx2 && ay1 >= ry1 && ay2 <= ry2;
        }

        public virtual void SaveProperties(XElement dest)
        {
            // empty
        }

        public virtual void LoadProperties(XElement src)
        {
            // empty            
        }

        [CALLEREX.Serialization.PropertyName("Color")]
        public System.Drawing.Color Color 
        {
            get 
            {
                return mColor;
            }
            set
            {
                ChangeProperty(ref mColor, value, OnObjectChanged);
            }
        }
        
        /// <summary>
        /// Uses Utils.ObjectsAreEqual, so the handler runs only when the stored value actually
        /// changes, and only after it has been assigned.
        /// </summary>
        protected void ChangeProperty<T>(ref T dest, T value, Action onChangeHandler = null)
        {
            if (Utils.ObjectsAreEqual(dest, value))
                return;
            dest = value;
            if (onChangeHandler != null)
                onChangeHandler.Invoke();
        }

        protected void SelectSnapPoint(ref cSnappedPoint best, ref double bestDistance,
            PointD canidate, Func<cSnappedPoint> creator)
        {
        }

        protected System.Drawing.Color mColor = System.Drawing.Color.Red;

        /// <summary>
        /// Setting Location also sets Move, so a slot records which control points a request
        /// touched; Empty has Move false.
        /// </summary>
        protected struct MoveAndLocation
        {
            public bool Move { get; private set; }
            PointD mLocation;
            public PointD Location
            {
                get { return mLocation; }
                set { mLocation = value; Move = true; }
            }

            public MoveAndLocation(bool move, PointD location)
            {
                Move = move;
                mLocation = location;
            }

            public static readonly MoveAndLocation Empty = new MoveAndLocation(false, PointD.Empty);
        }

        /// <summary>
        /// A negative count throws; zero gives an empty array.
        /// </summary>
        protected MoveAndLocation[] MakeEmptyMoveAndLocations(int count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            MoveAndLocation[] res = new MoveAndLocation[count];
            for (int i = 0; i < count; i++)
                res[i] = MoveAndLocation.Empty;
            return res;
        }

        /// <summary>
        /// Unmoved slots keep the given default location with Move false, so callers can read every
        /// slot's location whether or not it was requested.
        /// </summary>
        protected MoveAndLocation[] MakeMoveAndLocations<T>(IEnumerable<KeyValuePair<cDrawingControlPoint, PointD>> pointsAndLocations,
            PointD[] defaultLocations,
            Func<T, int> toIndexConverter)
            where T: class
        {
            if (defaultLocations == null)
                throw new ArgumentNullException("defaultLocations");
            MoveAndLocation[] res = new MoveAndLocation[defaultLocations.Length];
            for (int i = 0; i < defaultLocations.Length; i++)
                res[i] = new MoveAndLocation(false, defaultLocations[i]);
            ApplyToMoveAndLocations(pointsAndLocations, res, toIndexConverter);
            return res;
        }

        /// <summary>
        /// Unmoved slots hold PointD.Empty with Move false.
        /// </summary>
        protected MoveAndLocation[] MakeMoveAndLocations<T>(IEnumerable<KeyValuePair<cDrawingControlPoint, PointD>> pointsAndLocations,
            int count,
            Func<T, int> toIndexConverter)
            where T : class
        {
            MoveAndLocation[] res = MakeEmptyMoveAndLocations(count);
            ApplyToMoveAndLocations(pointsAndLocations, res, toIndexConverter);
            return res;
        }

        /// <summary>
        /// Each entry must be a T owned by this object and map to a slot in range; otherwise an
        /// ArgumentException is thrown. Writing through the array element changes the struct in
        /// place, and a later entry for the same slot overwrites an earlier one.
        /// </summary>
        protected void ApplyToMoveAndLocations<T>(IEnumerable<KeyValuePair<cDrawingControlPoint, PointD>> pointsAndLocations,
            MoveAndLocation[] moveAndLocations,
            Func<T, int> toIndexConverter)
            where T : class
        {
            if (moveAndLocations == null)
                throw new ArgumentNullException("moveAndLocations");
            if (pointsAndLocations == null)
                throw new ArgumentNullException("pointsAndLocation");
            if (toIndexConverter == null)
                throw new ArgumentNullException("toIndexConverter");
            foreach (var kvp in pointsAndLocations)
            {
                if (!(kvp.Key is T) || kvp.Key.Owner != this)
                    throw new ArgumentException("invalid control point");
                int index = toIndexConverter(kvp.Key as T);
                if (index < 0 || index >= moveAndLocations.Length)
                    throw new ArgumentException("invalid control point index");
                moveAndLocations[index].Location = kvp.Value;
            }
        }
    }
}
