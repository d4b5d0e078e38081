/*
 * Builds a free polyline one click at a time. Each mouse move computes mNewPoint through
 * ApplyPoint, using the last vertex as the snap reference once one exists, and each click appends
 * that point. Undo removes vertices one by one. Flush commits the path only when it has at least
 * two points. Both Flush and Cancel replace mLinePath with an empty cDrawingLinePath and clear the
 * drawing's active snap point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    using Point = System.Drawing.Point;

    public class cDrawingToolLinePath : cDrawingToolBase
    {
        public override Cursor Cursor {
            get {
                return Cursors.Cross;
            }
        }
        public override void Draw(cDrawingPaintArgs args)
        {
            // Nothing is shown until the first click. After it, the rubber-band segment to
            // mNewPoint uses the same pen as the placed segments.
            if (mLinePath.Points.Count > 0)
            {
                Pen pen = args.GetSolidPen(mLinePath.Color);

                for (int i = 1; i < mLinePath.Points.Count; i++)
                {
                    args.Graphics.DrawLine(pen,
                        args.DrawingToScreen(mLinePath.Points[i - 1]).ToPointF(),
                        args.DrawingToScreen(mLinePath.Points[i]).ToPointF());
                }
                for (int i = 0; i < mLinePath.Points.Count; i++)
                {
                    args.DrawControlPoint(mLinePath.Points[i]);
                }

                args.Graphics.DrawLine(pen,
                    args.DrawingToScreen(
                        mLinePath.Points[mLinePath.Points.Count - 1]).ToPointF(),
                    args.DrawingToScreen(mNewPoint).ToPointF());
            }
        }

        protected override void OnMouseUp(Point screenlocation, PointD drawingLocation)
        {
        }

        protected override void OnMouseDown(Point screenlocation, PointD drawingLocation)
        {
            __ApplyPoint(drawingLocation);
            mLinePath.Points.Add(mNewPoint);
            Drawing.ActiveSnapPoint = cSnappedPoint.Empty;
        }
        private void __ApplyPoint(PointD drawingLocation)
        {
            // Before the first vertex there is no snap reference, so PointD.Empty is only a
            // placeholder.
            bool hasSnapTo = (mLinePath.Points.Count > 0);
            PointD snapTo = hasSnapTo ? mLinePath.Points[mLinePath.Points.Count - 1] : PointD.Empty;
            ApplyPoint(drawingLocation, snapTo, hasSnapTo, new cDrawingObject[] { mLinePath }, delegate (PointD pt)
            {
                mNewPoint = pt;
            });
        }

        protected override void OnMouseMove(Point screenLocation, PointD drawingLocation)
        {
            __ApplyPoint(drawingLocation);
        }
        public override bool Undo()
        {
            // Returning false on an empty path tells the caller there is nothing left to undo.
            if (mLinePath.Points.Count == 0)
            {
                return false;
            }
            Drawing.BeginUpdate();
            try
            {
                mLinePath.Points.RemoveAt(mLinePath.Points.Count - 1);
            }
            finally
            {
                Drawing.EndUpdate();
            }
            // Recomputes mNewPoint against the new last vertex, so the preview jumps back at once.
            // Once no vertex is left, no snap reference is used.
            MouseMove(LastScreenLocation, LastDrawingLocation);
            return true;
        }
        public override void Flush()
        {
            Drawing.BeginUpdate();
            try
            {
                // A single click leaves a one-point path, which is discarded rather than added.
                if (mLinePath.Points.Count >= 2)
                {
                    Drawing.DrawingObjects.Add(mLinePath);
                    OnDone();
                }
                __StartNewPath();
            }
            finally
            {
                Drawing.EndUpdate();
            }
            Drawing.ActiveSnapPoint = cSnappedPoint.Empty;
        }
        public override void Cancel()
        {
            __CancelCurrentPath();
            __StartNewPath();


        }
        public override void Terminate()
        {
            Cancel();
        }

        private void __CancelCurrentPath()
        {
            Drawing.ActiveSnapPoint = cSnappedPoint.Empty;
        }
        private void __StartNewPath()
        {
            mLinePath = new cDrawingLinePath();
        }

        public cDrawingToolLinePath(cDrawing drawing) : base(drawing)
        {
            if (drawing == null)
                throw new ArgumentNullException("drawing");

            __StartNewPath();
        }


        private PointD mNewPoint = PointD.Empty;
        private cDrawingLinePath mLinePath = new cDrawingLinePath();
    }
}
