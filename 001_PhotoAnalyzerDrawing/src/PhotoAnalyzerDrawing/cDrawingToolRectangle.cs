/*
 * Implements a two-click rectangle tool: the first click fixes the origin, moving the mouse sizes
 * a live preview rectangle, and the second click adds it to the drawing. OnMouseMove feeds the
 * pointer through ApplyPoint, whose callback writes either the location or the size depending on
 * the stage. Flush, Cancel and Undo all finish by replaying a mouse move at the last position, so
 * the preview follows the pointer at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    public class cDrawingToolRectangle : cDrawingToolBase
    {
        enum __Stage
        {
            PlaceOrigin,
            PlaceSize
        }

        /// <summary>
        /// current rectangle
        /// </summary>
        cDrawingRectangle mRectangle;
        /// <summary>
        /// PlaceOrigin: the preview's location tracks the pointer. PlaceSize: the origin is fixed
        /// and the size tracks the pointer.
        /// </summary>
        private __Stage mStage;

        public cDrawingToolRectangle(cDrawing drawing)
            : base(drawing)
        {
            if (drawing == null)
            {
                throw new ArgumentNullException("drawing");
            }

            __StartNewRectangle();
        }

        public override Cursor Cursor
        {
            get
            {
                return Cursors.Cross;
            }
        }


        public override void Cancel()
        {
            __StartNewRectangle();
            MouseMove(LastScreenLocation, LastDrawingLocation);
        }

        public override void Draw(cDrawingPaintArgs args)
        {
            // Nothing is drawn until the origin is fixed. Afterwards the four edges run between
            // the screen origin and the opposite corner, and a control point marks the origin.
            if (mStage != __Stage.PlaceSize)
            {
                return;
            }
            Pen pen = args.GetSolidPen(mRectangle.Color);
            PointF screenOrigin = args.DrawingToScreen(mRectangle.Location).ToPointF();
            PointF screenOppositeCorner = args.DrawingToScreen(mRectangle.Location + mRectangle.Size).ToPointF();
            args.Graphics.DrawLine(pen, screenOrigin.X, screenOrigin.Y, screenOppositeCorner.X, screenOrigin.Y);
            args.Graphics.DrawLine(pen, screenOppositeCorner.X, screenOrigin.Y, screenOppositeCorner.X, screenOppositeCorner.Y);
            args.Graphics.DrawLine(pen, screenOppositeCorner.X, screenOppositeCorner.Y, screenOrigin.X, screenOppositeCorner.Y);
            args.Graphics.DrawLine(pen, screenOrigin.X, screenOppositeCorner.Y, screenOrigin.X, screenOrigin.Y);

            args.DrawControlPoint(mRectangle.Location);
        }

        public override void Flush()
        {
            // Only a rectangle whose origin was fixed is added and reported through OnDone; in
            // every case a new rectangle is started.
            if (mStage == __Stage.PlaceSize)
            {
                Drawing?.DrawingObjects.Add(mRectangle);
                OnDone();
            }
            __StartNewRectangle();
            MouseMove(LastScreenLocation, LastDrawingLocation);
        }

        protected override void OnMouseDown(Point screenlocation, PointD drawingLocation)
        {
            switch (mStage)
            {
                case __Stage.PlaceOrigin:
                    mStage = __Stage.PlaceSize;
                    break;
                case __Stage.PlaceSize:
                    Flush();
                    break;
            }
        }

        /// <summary>
        /// While sizing, the fixed origin is passed as the base point. The size becomes the pointer
        /// minus the origin, so origin (10,20) and pointer (40,25) give size (30,5). Dragging left
        /// or up gives negative components.
        /// </summary>
        protected override void OnMouseMove(Point screenlocation, PointD drawingLocation)
        {
            ApplyPoint(drawingLocation, mStage == __Stage.PlaceSize ? mRectangle.Location : PointD.Empty,
                       mStage == __Stage.PlaceSize, null,
                       pt =>
                       {
                           switch (mStage) {
                               case __Stage.PlaceOrigin:
                                   mRectangle.Location = pt;
                                   break;
                               case __Stage.PlaceSize:
                                   mRectangle.Size = pt - mRectangle.Location;
                                   break;
                           }
                       },
                       OrthogonalType.None,
                       ConnectionType.None);
        }

        protected override void OnMouseUp(Point screenlocation, PointD drawingLocation)
        {
            //nothing to do
        }

        public override void Terminate()
        {
            Cancel();
        }

        /// <summary>
        /// Steps back from sizing to placing the origin, reusing the same rectangle; the replayed
        /// move puts its location back under the pointer. In PlaceOrigin there is nothing to undo.
        /// </summary>
        public override bool Undo()
        {
            if (mStage == __Stage.PlaceSize)
            {
                mStage = __Stage.PlaceOrigin;
                MouseMove(LastScreenLocation, LastDrawingLocation);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each new rectangle is created with default settings, so values set on the previous one
        /// are not carried over.
        /// </summary>
        private void __StartNewRectangle()
        {
            mRectangle = new cDrawingRectangle();
            mStage = __Stage.PlaceOrigin;
        }
    }
}
