/*
 * Base class for tools that place a linear dimension with three clicks. Mouse moves set the start
 * point, then the end point, then the dimension-line point; each click advances mStage, and the
 * third click commits. Subclasses choose only the object type through CreateDrawingObject, which
 * is called again for every preview paint and for the commit, and is filled from mStart, mEnd and
 * mDim. Undo steps back one stage. Flush and Cancel return to PlaceStart and replay the last
 * cursor position so the new start point tracks the cursor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    using Point = System.Drawing.Point;

    public abstract class cDrawingToolLinearDimensionBase : cDrawingToolBase
    {
        public override Cursor Cursor
        {
            get
            {
                return Cursors.Cross;
            }
        }

        /// <summary>
        /// The member order matters because Draw compares stages with &gt;=, so PlaceStart &lt;
        /// PlaceEnd &lt; PlaceDim.
        /// </summary>
        enum __Stage
        {
            PlaceStart,
            PlaceEnd,
            PlaceDim,
        }

        public cDrawingToolLinearDimensionBase(cDrawing drawing)
            : base(drawing)
        {
        }

        /// <summary>
        /// Points from earlier stages are kept when stepping back. The next move overwrites only
        /// the point of the current stage.
        /// </summary>
        private __Stage mStage = __Stage.PlaceStart;
        private PointD mStart = PointD.Empty;
        private PointD mEnd = PointD.Empty;
        private PointD mDim = PointD.Empty;

        /// <summary>
        /// Replaying the last cursor position makes the point of the restored stage jump to the
        /// cursor.
        /// </summary>
        private void __UndoTo(__Stage s)
        {
            mStage = s;
            MouseMove(LastScreenLocation, LastDrawingLocation);
        }

        protected PointD StartPoint
        {
            get
            {
                return mStart;
            }
        }
        protected PointD EndPoint
        {
            get
            {
                return mEnd;
            }
        }
        protected PointD DimPoint
        {
            get
            {
                return mDim;
            }
        }
        public override bool Undo()
        {
            switch (mStage)
            {
                case __Stage.PlaceEnd:
                    __UndoTo(__Stage.PlaceStart);
                    return true;
                case __Stage.PlaceDim:
                    __UndoTo(__Stage.PlaceEnd);
                    return true;
                default:
                    return false;
            }
        }
        protected abstract cDrawingDimensionLinearBase CreateDrawingObject();
        public override void Draw(cDrawingPaintArgs args)
        {
            // Control points appear only for fixed points: the start from PlaceEnd on, and the end
            // from PlaceDim on.
            if (mStage >= __Stage.PlaceEnd)
            {
                args.DrawControlPoint(mStart);
            }
            if (mStage >= __Stage.PlaceDim)
            {
                args.DrawControlPoint(mEnd);
            }
            if (mStage == __Stage.PlaceEnd)
            {
                args.DrawPreliminaryLine(mStart, mEnd);
            }
            if (mStage == __Stage.PlaceDim)
            {
                Pen pen = args.GetSolidPen(Color.Red);

                // A throwaway object built from the current points supplies the drawing arguments.
                // The drawing's DimensionScaleFactor is applied before rendering.
                var obj =
                    this.__CreateAndInitDrawingObject();

                cLinearDimensionDrawingArgs largs = obj.MakeLinearDrawingArgs();

                largs.ScaleFactor = Drawing.DimensionScaleFactor;

                cLinearDimensionRenderer.Draw(args, largs);
            }
        }
        private cDrawingDimensionLinearBase __CreateAndInitDrawingObject()
        {
            var o = CreateDrawingObject();
            o.Start = mStart;
            o.End = mEnd;
            o.Dim = mDim;
            return o;
        }

        public override void Flush()
        {
            // Before the third stage nothing is committed; Cancel resets the tool either way.
            if (mStage == __Stage.PlaceDim)
            {
                Drawing?.DrawingObjects.Add(__CreateAndInitDrawingObject());
                OnDone();
            }
            Cancel();
        }
        public override void Cancel()
        {
            mStage = __Stage.PlaceStart;
            Drawing?.Invalidate();
            MouseMove(LastScreenLocation, LastDrawingLocation);
        }
        public override void Terminate()
        {
            Cancel();
        }

        protected override void OnMouseDown(Point screenlocation, PointD drawingLocation)
        {
            switch (mStage)
            {
                case __Stage.PlaceStart:
                    mStage = __Stage.PlaceEnd;
                    break;
                case __Stage.PlaceEnd:
                    mStage = __Stage.PlaceDim;
                    break;
                case __Stage.PlaceDim:
                    Flush();
                    break;
                default:
                    // Reached only if mStage holds a value outside the three defined stages.
                    throw new InvalidOperationException("invalid linear diamension tool stage");
            }

        }

        protected override void OnMouseMove(Point screenlocation, PointD drawingLocation)
        {
            PointD snapTo = PointD.Empty;
            bool hasSnapTo = false;

            // While the end is placed, the start is the snap reference. While the dimension point
            // is placed, the end is the snap reference.
            if (mStage == __Stage.PlaceEnd)
            {
                snapTo = mStart;
                hasSnapTo = true;
            }
            if (mStage == __Stage.PlaceDim)
            {
                snapTo = mEnd;
                hasSnapTo = true;
            }

            ApplyPoint(drawingLocation, snapTo, hasSnapTo, null, delegate (PointD pt)
            {
                switch (mStage)
                {
                    case __Stage.PlaceStart:
                        mStart = pt;
                        break;
                    case __Stage.PlaceEnd:
                        mEnd = pt;
                        break;
                    case __Stage.PlaceDim:
                        mDim = pt;
                        break;
                }

                // Invalidating on every move repaints the preview as the point follows the cursor.
                Drawing?.Invalidate();
            });
        }
        protected override void OnMouseUp(Point screenlocation, PointD drawingLocation)
        {

        }
    }
}
