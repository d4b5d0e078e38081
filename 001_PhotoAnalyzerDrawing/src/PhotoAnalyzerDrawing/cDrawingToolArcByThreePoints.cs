/*
 * Creates an arc interactively from three clicks: the start point, the end point, and then a point
 * the arc passes through. mStage records which point the cursor is placing. Each mouse move snaps
 * the cursor through ApplyPoint and stores it as the point for the current stage; each click
 * advances the stage. The third click calls Flush, which builds the arc with
 * cDrawingArc.TryBuildByThreePoints, adds it to the drawing, raises Done and resets. Draw previews
 * the placed points, a dashed start-to-end line, and then the candidate arc.
 */
using System.Drawing;
using System;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    public class cDrawingToolArcByThreePoints : cDrawingToolBase
    {
        /// <summary>
        /// The declaration order matters, because Draw compares stages with &gt;=.
        /// </summary>
        enum __Stage
        {
            PlaceStart,
            PlaceEnd,
            PlaceMid,
        }

        /// <summary>
        /// Supplies the colour for the preview and receives the geometry on Flush; it is replaced
        /// with a new instance after every flush or cancel.
        /// </summary>
        cDrawingArc mArc;
        __Stage mStage;
        PointD mStart = PointD.Empty;
        PointD mEnd = PointD.Empty;
        PointD mMid = PointD.Empty;

        public override Cursor Cursor { get { return Cursors.Cross; } }

        public cDrawingToolArcByThreePoints(cDrawing drawing): base(drawing)
        {
            if (drawing == null)
                throw new ArgumentNullException("drawing");
            __StartNewArc();
        }

        public override void Cancel()
        {
            __StartNewArc();
            // Replays the last cursor position so the point for the new stage follows the cursor
            // without waiting for the next mouse move.
            MouseMove(LastScreenLocation, LastDrawingLocation);
        }

        void __TryBuildArc(Action<PointD, double, double, double> action)
        {
            PointD center;
            Double start_angle, sweep_angle, radius;
            // The action runs only when the three points yield an arc; otherwise nothing happens.
            if (cDrawingArc.TryBuildByThreePoints(mStart, mMid, mEnd,
                out center, out radius, out start_angle, out sweep_angle))
                action?.Invoke(center, radius, start_angle, sweep_angle);
        }

        public override void Draw(cDrawingPaintArgs args)
        {
            // In the PlaceMid stage, for example, both the start and end markers are drawn,
            // followed by the arc preview.
            if (mStage >= __Stage.PlaceEnd)
            {
                args.DrawControlPoint(mStart);
            }
            if (mStage >= __Stage.PlaceMid)
            {
                args.DrawControlPoint(mEnd);
            }
            if (mStage == __Stage.PlaceEnd)
            {
                args.DrawPreliminaryLine(mStart, mEnd);
            }
            if (mStage == __Stage.PlaceMid)
            {
                __TryBuildArc((center, radius, start_angle, sweep_angle) =>
                {
                    try
                    {
                        Pen p = args.GetSolidPen(mArc.Color);
                        // The circle's bounding square is centre plus or minus the radius. Because
                        // of the Y flip, the two corners swap vertically on screen, so Min and Abs
                        // rebuild a valid rectangle. The angles are negated for the same flip.
                        PointD halfsize = new PointD(radius, radius);
                        PointF scr1 = args.DrawingToScreen(center - halfsize).ToPointF();
                        PointF scr2 = args.DrawingToScreen(center + halfsize).ToPointF();
                        args.Graphics.DrawArc(p, Math.Min(scr1.X, scr2.X), Math.Min(scr1.Y, scr2.Y),
                            Math.Abs(scr2.X - scr1.X), Math.Abs(scr2.Y - scr1.Y), (float)(-start_angle), (float)(-sweep_angle));
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        public override void Flush()
        {
            // When no arc can be built, nothing is added and Done is not raised, but the tool
            // still resets below.
            __TryBuildArc((center, radius, start_angle, sweep_angle) =>
            {
                mArc.Center = center;
                mArc.Radius = radius;
                mArc.StartAngle = start_angle;
                mArc.SweepAngle = sweep_angle;
                Drawing?.DrawingObjects.Add(mArc);
                OnDone();
            });
            __StartNewArc();
            MouseMove(LastScreenLocation, LastDrawingLocation);
        }

        protected override void OnMouseDown(Point screenlocation, PointD drawingLocation)
        {
            switch (mStage)
            {
                // A click only advances the stage; the point itself was already stored by the
                // preceding mouse move.
                case __Stage.PlaceStart:
                    mStage = __Stage.PlaceEnd;
                    break;
                case __Stage.PlaceEnd:
                    mStage = __Stage.PlaceMid;
                    break;
                case __Stage.PlaceMid:
                    {
                        Flush();
                    }
                    break;
            }
        }

        protected override void OnMouseMove(Point screenlocation, PointD drawingLocation)
        {
            PointD originPoint = PointD.Empty;
            Boolean useOriginPoint = false;
            // The previously placed point serves as the snap origin, so snapping and constraints
            // can work relative to it; no origin exists while placing the start.
            if (mStage == __Stage.PlaceEnd)
            {
                originPoint = mStart;
                useOriginPoint = true;
            }
            else if (mStage == __Stage.PlaceMid)
            {
                originPoint = mEnd;
                useOriginPoint = true;
            }
            ApplyPoint(drawingLocation, originPoint, useOriginPoint, null,
                (PointD pt) =>
                {
                    switch (mStage)
                    {
                        case __Stage.PlaceStart:
                            mStart = pt;
                            break;
                        case __Stage.PlaceEnd:
                            mEnd = pt;
                            break;
                        case __Stage.PlaceMid:
                            mMid = pt;
                            break;
                    }
                    Drawing?.Invalidate();

                }, OrthogonalType.None, ConnectionType.None);
        }

        protected override void OnMouseUp(Point screenlocation, PointD drawingLocation)
        {
        }

        public override void Terminate()
        {
            Cancel();
        }

        /// <summary>
        /// Undo keeps the stored coordinates; replaying the cursor overwrites the point for the
        /// restored stage.
        /// </summary>
        void __UndoTo(__Stage s)
        {
            mStage = s;
            MouseMove(LastScreenLocation, LastDrawingLocation);
        }

        public override Boolean Undo()
        {
            switch (mStage)
            {
                case __Stage.PlaceEnd:
                    __UndoTo(__Stage.PlaceStart);
                    return true;
                case __Stage.PlaceMid:
                    __UndoTo(__Stage.PlaceEnd);
                    return true;
                default:
                    return false;
            }
        }

        void __StartNewArc()
        {
            mArc = new cDrawingArc();
            mStage = __Stage.PlaceStart;
        }
    }
}
