/*
 * Lets the user draw a rectangular block with two clicks. Mouse moves place the block's corner
 * until the first click. After that, moves resize the block from that corner until a second click
 * commits it through Flush. mStage decides which value the move handler writes, and Draw shows a
 * preview only while the block is being sized. Cancel, Flush and Undo each end by replaying the
 * last cursor position through MouseMove, so the new state follows the cursor at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    using Point = System.Drawing.Point;

    public class cDrawingToolBlock : cDrawingToolBase
    {
        public override Cursor Cursor
        {
            get
            {
                return Cursors.Cross;
            }
        }
        /// <summary>
        /// Discards the block in progress and returns to corner placement. Replaying the last
        /// cursor position puts the new block's Location under the cursor without waiting for a
        /// move.
        /// </summary>
        public override void Cancel()
        {
            __StartNewRectangle();
            MouseMove(LastScreenLocation, LastDrawingLocation);
        }

        public override void Draw(cDrawingPaintArgs args)
        {
            // While the corner is being placed the block has no size yet, so nothing is previewed.
            if (mStage != _Stage.PlaceSize) return;

            var pen = args.GetSolidPen(mRectangle.Color);

            PointD P1 = args.DrawingToScreen(mRectangle.Location);
            PointD P2 = args.DrawingToScreen(mRectangle.Location + mRectangle.Size);
            var pt1 = P1.ToPointF();
            var pt2 = P2.ToPointF();

            // Four separate lines trace the outline from Location to Location + Size. This also
            // works when Size is negative, which happens when the cursor is left of or above the
            // corner.
            args.Graphics.DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt1.Y);
            args.Graphics.DrawLine(pen, pt2.X, pt1.Y, pt2.X, pt2.Y);
            args.Graphics.DrawLine(pen, pt2.X, pt2.Y, pt1.X, pt2.Y);
            args.Graphics.DrawLine(pen, pt1.X, pt2.Y, pt1.X, pt1.Y);

            args.DrawControlPoint(mRectangle.Location);
        }

        /// <summary>
        /// Commits only when the size checks below hold; otherwise the rectangle is dropped.
        /// Either way a fresh rectangle starts.
        /// </summary>
        public override void Flush()
        {
            if (mStage == _Stage.PlaceSize)
            {
                // These checks require a non-zero width and height: cDrawingBlock keeps Size at
                // least MinSize, so only a block that was never sized is dropped.
                if (mRectangle.Size.X != 0)
                {
                    if (mRectangle.Size.Y != 0)
                    {
                        Drawing?.DrawingObjects.Add(mRectangle);
                        OnDone();
                    }
                }
            }
            // Resetting happens after a commit too, so the tool drops its reference to the block
            // it just added.
            __StartNewRectangle();
            MouseMove(LastScreenLocation, LastDrawingLocation);
        }

        protected override void OnMouseDown(Point screenlocation, PointD drawingLocation)
        {
            // The first click freezes the corner. The second click commits through Flush, which
            // also starts the next block.
            switch (mStage)
            {
                case _Stage.PlaceOrigin:
                    mStage = _Stage.PlaceSize;
                    break;
                case _Stage.PlaceSize:
                    Flush();
                    break;
            }
        }

        protected override void OnMouseMove(Point screenlocation, PointD drawingLocation)
        {
            // While sizing, the fixed corner is passed as the snap reference. In PlaceOrigin
            // hasSnapTo is false, so PointD.Empty is only a placeholder.
            PointD snapTo = (mStage == _Stage.PlaceSize) ? mRectangle.Location : PointD.Empty;
            bool hasSnapTo = (mStage == _Stage.PlaceSize);

            ApplyPoint(drawingLocation, snapTo, hasSnapTo, null, delegate (PointD pt)
            {
                switch (mStage)
                {
                    case _Stage.PlaceOrigin:
                        mRectangle.Location = pt;
                        break;
                    case _Stage.PlaceSize:
                        // Size is the offset from the corner. For example, corner (10, 20) and
                        // cursor (40, 5) give Size (30, -15).
                        mRectangle.Size = (pt - mRectangle.Location);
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
        /// <summary>
        /// Steps back from sizing to corner placement and keeps the same block object. Returns
        /// false when the corner has not been fixed yet.
        /// </summary>
        public override bool Undo()
        {
            if (mStage == _Stage.PlaceSize)
            {
                mStage = _Stage.PlaceOrigin;
                MouseMove(LastScreenLocation, LastDrawingLocation);
                return true;
            }
            return false;
        }
        private void __StartNewRectangle()
        {
            mRectangle = new cDrawingBlock();
            mStage = _Stage.PlaceOrigin;
        }

        public cDrawingToolBlock(cDrawing drawing)
            :
            base(drawing)
        {
            if (drawing == null)
                throw new ArgumentNullException("drawing");

            __StartNewRectangle();
        }

        enum _Stage
        {
            PlaceOrigin,
            PlaceSize,
        }

        private cDrawingBlock mRectangle;
        private _Stage mStage;

    }
}
