/*
 * Defines the shared logic for linear dimensions, which measure between two points and draw a
 * dimension line through a third. The three points are kept in one array: index 0 is Start, index
 * 1 is End and index 2 is Dim. Each point has a nested ControlPoint that reads and writes its own
 * slot by index. Moving a whole dimension, moving a subset of its control points, or setting any
 * point all end in OnBoundsChanged. Drawing, hit testing and bounds are all handed to
 * cLinearDimensionRenderer through an argument object built from the current state on every call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using PhotoAnalyzerDrawing.Xml;

namespace PhotoAnalyzerDrawing
{
    public abstract class cDrawingDimensionLinearBase : cDrawingDimensionBase
    {
        /// <summary>
        /// Editable handle bound to one slot of the owner's point array. Index is the position in
        /// that array, so a handle always shows the live point and never keeps its own copy.
        /// </summary>
        public class ControlPoint : cDrawingControlPoint
        {
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Browsable(false)]
            public cDrawingDimensionLinearBase Dimension { get; private set; }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Browsable(false)]
            public Int32 Index { get; private set; } = -1;


            public ControlPoint(cDrawingDimensionLinearBase dimension, Int32 index)
            {
                Dimension = dimension;
                Index = index;
            }

            public override cDrawingObject Owner
            {
                get
                {
                    return Dimension;
                }
            }

            private PointD mLocation = PointD.Empty;
            [DefaultValue(typeof(PointD), "")]
            public PointD Location
            {
                get
                {
                    return Dimension.mPoints[Index];
                }
                // Returns early when the value is unchanged, so the owner gets no change
                // notification. Otherwise it writes straight into the owner's array and then
                // reports through PerformControlPointChanged, which raises OnBoundsChanged.
                set
                {
                    if (Location == value)
                    {
                        return;
                    }
                    Dimension.mPoints[Index] = value;

                    Dimension?.PerformControlPointChanged(this);
                }
            }

            protected override void OnSelectedChanged()
            {
                base.OnSelectedChanged();
                Dimension?.PerformControlPointSelectedChanged(this);
            }

            /// <summary>
            /// The three points define the dimension, so a single handle cannot be removed;
            /// CanBeDeleted reports false to match.
            /// </summary>
            public override void Delete()
            {
                throw new InvalidOperationException("dimension control point cannot be deleted");
            }

            protected override PointD OnGetLocation()
            {
                return Location;
            }

            public override Boolean CanBeDeleted
            {
                get
                {
                    return false;
                }
            }
        }

        [PropertyName("Precision")]
        [DefaultValue(3)]
        public Int32 Precision
        {
            get
            {
                return mPrecision;
            }
            // Values outside 0..9 throw before anything changes; a valid value goes through
            // ChangeProperty with OnPrecisionChanged as the follow-up.
            set
            {
                if (value < 0 || value > 9)
                {
                    throw new ArgumentOutOfRangeException("value", "precision must be in range[0..9]");
                }
                ChangeProperty(ref mPrecision, value, OnPrecisionChanged);
            }
        }

        private Int32 mPrecision = 3;

        /// <summary>
        /// Rebuilds the numeric format from the precision. For example, 2 gives "0.00" and 0 gives
        /// "0", so the text always shows exactly that many decimals. Bounds are then raised as
        /// changed because the label width can change.
        /// </summary>
        private void OnPrecisionChanged()
        {
            Format = "0"+(mPrecision==0?"":("." + new String('0', mPrecision)));
            OnBoundsChanged();
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected String Format { get; private set; } = "0.###";

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected cLinearDimenisonType DimensionType { get; private set; }

        /// <summary>
        /// Allocates three points and one control point per point. The control point index matches
        /// the array slot, which the Start/End/Dim properties and MoveControlPointsTo depend on.
        /// </summary>
        public cDrawingDimensionLinearBase(cLinearDimenisonType dimesnionType)
        {
            DimensionType = dimesnionType;
            mPoints = new PointD[3];
            mControlPoints = new ControlPoint[mPoints.Length];
            for (int i = 0; i < mPoints.Length; i++)
            {
                mPoints[i] = PointD.Empty;
                mControlPoints[i] = new ControlPoint(this, i);
            }
        }

        public override void Draw(cDrawingPaintArgs args)
        {
            cLinearDimensionRenderer.Draw(args, MakeLinearDrawingArgs());
        }

        [DefaultValue(typeof(PointD), "")]
        [PropertyName("Start")]
        public PointD Start
        {
            get
            {
                return mPoints[0];
            }
            set
            {
                ChangeProperty(ref mPoints[0], value, OnBoundsChanged);
            }
        }

        [DefaultValue(typeof(PointD), "")]
        [PropertyName("End")]
        public PointD End
        {
            get
            {
                return mPoints[1];
            }
            set
            {
                ChangeProperty(ref mPoints[1], value, OnBoundsChanged);
            }
        }

        [DefaultValue(typeof(PointD), "")]
        [PropertyName("Dim")]
        public PointD Dim
        {
            get
            {
                return mPoints[2];
            }
            set
            {
                ChangeProperty(ref mPoints[2], value, OnBoundsChanged);
            }
        }
        public override cDrawingControlPoint[] GetControlPoints()
        {
            return mControlPoints;
        }

        /// <summary>
        /// A zero delta returns at once and raises no notification. Otherwise all three points,
        /// including Dim, shift together, so the dimension keeps its shape.
        /// </summary>
        public override void MoveBy(PointD delta)
        {
            if (delta.X == 0 && delta.Y == 0)
            {
                return;
            }

            for (int i = 0; i < mPoints.Length; i++)
            {
                mPoints[i] += delta;
            }
              OnBoundsChanged();
        }

        public String Text
        {
            get
            {
                // Horizontal measures only the X difference and Vertical only the Y difference;
                // any other type uses Module of Start minus End. The sign is dropped, so point
                // order does not matter. Example: Start (1,2) and End (4,6) give "3.000"
                // horizontally and "4.000" vertically with precision 3. Invariant culture keeps
                // the decimal point fixed.
                double value;
                switch (DimensionType) 
                {
                    case cLinearDimenisonType.Vertical:
                        value = End.Y - Start.Y;
                        break;
                    case cLinearDimenisonType.Horizontal:
                        value = End.X - Start.X;
                        break;
                    default:
                        value = (Start - End).Module;
                        break;
                }

                return Math.Abs(value).ToString(Format, CultureInfo.InvariantCulture);
            }
        }

        public override double GetDistanceFromPoint(PointD drawingPoint)
        {
            return cLinearDimensionRenderer.GetDistance(MakeLinearDrawingArgs(), drawingPoint);
        }

        public override Boolean IntersectsWithRectangle(RectangleD r)
        {
            return cLinearDimensionRenderer.IntersectsWithRectangle(MakeLinearDrawingArgs(), r);
        }

        /// <summary>
        /// Builds a fresh snapshot each call, so drawing, distance, rectangle test and bounds
        /// always use the same current values. Without an owning drawing the scale factor falls
        /// back to 1.
        /// </summary>
        public cLinearDimensionDrawingArgs MakeLinearDrawingArgs()
        {
            return new cLinearDimensionDrawingArgs()
            {
                Start = Start,
                End = End,
                Dim = Dim,
                Color = Color,
                ArrowSize = ArrowSize,
                ExtensionLineOffset = ExtensionLineOffset,
                TextHeight = TextHeight,
                TextGap = TextGap,
                Style = DimensionType,
                ScaleFactor = Drawing == null ? 1d : Drawing.DimensionScaleFactor,
                Text = Text
            };
        }

        public override RectangleD GetBounds()
        {
            return cLinearDimensionRenderer.GetBounds(MakeLinearDrawingArgs());
        }

        private PointD[] mPoints;
        private ControlPoint[] mControlPoints;

        public void PerformControlPointChanged(ControlPoint cp)
        {
            OnBoundsChanged();
        }

        public override string ToString()
        {
            // An unrecognised dimension type leaves the prefix empty, so the result starts with ":
            // Start=".
            string dimType = string.Empty;
            switch (DimensionType)
            {
                case cLinearDimenisonType.Horizontal:
                    dimType = "Horizontal dimension";
                    break;
                case cLinearDimenisonType.Vertical:
                    dimType = "Vertical dimension";
                    break;
                case cLinearDimenisonType.Aligned:
                    dimType = "Aligned dimension";
                    break;
            }
            return dimType + ": Start=" + Start + ", End=" + End;
        }

        public override bool MoveControlPointsTo(IEnumerable<KeyValuePair<cDrawingControlPoint, PointD>> pointsAndLocations)
        {
            // MakeMoveAndLocations maps each requested control point to its slot via Index. It
            // yields one entry per point; only entries flagged Move are copied into the array.
            // Bounds are raised once, and only if at least one point moved. The result is true
            // regardless.
            cDrawingObject.MoveAndLocation[] mv = MakeMoveAndLocations<ControlPoint>(pointsAndLocations, mPoints.Length, cp => cp.Index);
            Int32 count = 0;
            for (int i = 0; i < mv.Length; i++)
            {
                if (mv[i].Move)
                {
                    mPoints[i] = mv[i].Location;
                    count++;
                }
            }

            if (count > 0)
            {
                OnBoundsChanged();
            }
            return true;
        }

        /// <summary>
        /// Forwards handle selection to the owning drawing; it does nothing while the dimension is
        /// not attached to one.
        /// </summary>
        private void PerformControlPointSelectedChanged(ControlPoint p)
        {
            Drawing?.PerformControlPointSelectedChanged(p);
        }
    }
}
