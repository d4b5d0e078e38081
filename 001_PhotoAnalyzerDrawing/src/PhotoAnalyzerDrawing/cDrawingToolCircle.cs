/*
 * Lets the user draw a circle with two clicks. Mouse moves place the center until the first click.
 * After that, moves set the radius to the Module of the cursor's offset from the center, until a
 * second click commits the circle through Flush. mStage chooses which field the move handler
 * writes, and Draw previews only in the radius stage. Cancel, Flush and Undo replay the last
 * cursor position so the preview follows the cursor immediately.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    using Point = System.Drawing.Point;

    public class cDrawingToolCircle : cDrawingToolBase
    {
        public override Cursor Cursor
        {
            get
            {
                return Cursors.Cross;
            }
        }
        public override void Cancel()
        {
            __StartNewCircle();
            MouseMove(LastScreenLocation, LastDrawingLocation);
        }

        public override void Draw(cDrawingPaintArgs args)
        {
            // Nothing is drawn before the center is fixed.
            if (mStage != _Stage.PlaceRadius) return;

            var pen = args.GetSolidPen(mCircle.Color);

            // The ellipse's bounding box spans Center ± (Radius, Radius). With center (10, 10) and
            // radius 3 it runs from (7, 7) to (13, 13), and both corners are mapped to screen
            // before width and height are taken.
            PointD p2 = new PointD(mCircle.Radius, mCircle.Radius);

            var pt1 = args.DrawingToScreen(mCircle.Center - p2).ToPointF();
            var pt2 = args.DrawingToScreen(mCircle.Center + p2).ToPointF();

            args.Graphics.DrawEllipse(pen, pt1.X, pt1.Y, pt2.X - pt1.X, pt2.Y - pt1.Y);

            args.DrawControlPoint(mCircle.Center);
        }

        public override void Flush()
        {
            // The radius is not checked here, so a click without any move in between commits
            // whatever radius the last move produced.
            if (mStage == _Stage.PlaceRadius)
            {
                Drawing?.DrawingObjects.Add(mCircle);
                OnDone();
            }
            __StartNewCircle();
            MouseMove(LastScreenLocation, LastDrawingLocation);
        }

        protected override void OnMouseDown(Point screenlocation, PointD drawingLocation)
        {
            switch (mStage)
            {
                case _Stage.PlaceCenter:
                    mStage = _Stage.PlaceRadius;
                    break;
                case _Stage.PlaceRadius:
                    Flush();
                    break;
            }
        }

        protected override void OnMouseMove(Point screenlocation, PointD drawingLocation)
        {
            // While the radius is being set, the fixed center is the snap reference.
            PointD snapTo = (mStage == _Stage.PlaceRadius) ? mCircle.Center : PointD.Empty;
            bool hasSnapTo = (mStage == _Stage.PlaceRadius);

            ApplyPoint(drawingLocation, snapTo, hasSnapTo, null, delegate (PointD pt)
            {
                switch (mStage)
                {
                    case _Stage.PlaceCenter:
                        mCircle.Center = pt;
                        break;
                    case _Stage.PlaceRadius:
                        mCircle.Radius = (pt - mCircle.Center).Module;
                        break;
                }
            });

        }
        protected override void OnMouseUp(Point screenlocation, PointD drawingLocation)
        {

        }
        public override void Terminate()
        {
            Cancel();
        }
        public override bool Undo()
        {
            // Only the radius stage can be undone. The center then follows the cursor again.
            if (mStage == _Stage.PlaceRadius)
            {
                mStage = _Stage.PlaceCenter;
                MouseMove(LastScreenLocation, LastDrawingLocation);
                return true;
            }
            return false;
        }
        private void __StartNewCircle()
        {
            mCircle = new cDrawingCircle();
            mStage = _Stage.PlaceCenter;
        }

        public cDrawingToolCircle(cDrawing drawing)
            :
            base(drawing)
        {
            if (drawing == null)
                throw new ArgumentNullException("drawing");

            __StartNewCircle();
        }


        enum _Stage
        {
            PlaceCenter,
            PlaceRadius,
        }

        private cDrawingCircle mCircle;
        private _Stage mStage;

    }
}
