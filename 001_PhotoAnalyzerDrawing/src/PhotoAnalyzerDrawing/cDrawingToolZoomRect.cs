/*
 * Lets the user drag out a rectangle and zooms the view to it. Mouse down records the first
 * corner, and mouse moves update the opposite corner and repaint. Draw outlines the rectangle
 * while the button is held, and mouse up zooms, repaints and reports the tool as done. Cancel,
 * Flush and Terminate change nothing, so the tool stays active for further zooms.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace PhotoAnalyzerDrawing
{
    public class cDrawingToolZoomRect : cDrawingToolBase
    {
        private PointD mStart = PointD.Empty;
        private PointD mEnd = PointD.Empty;
        private bool mMousePressed = false;
        public override Cursor Cursor
        {
            get
            {
                if (mCursor == null)
                    __InitCursor();
                return mCursor;
            }
        }
        /// <summary>
        /// The cursor is static, so one cursor object is created on first use and shared by every
        /// instance.
        /// </summary>
        private static Cursor mCursor;

        public cDrawingToolZoomRect(cDrawing drawing)
            : base(drawing)
        {

        }

        private void __InitCursor()
        {
            // The hot spot is at pixel (9,9) of the resource image.
            mCursor = Win32Utils.CreateCursor(Properties.Resources.ZoomCursor, 9, 9);
        }

        public override void Cancel()
        {
        }

        public override void Draw(cDrawingPaintArgs g)
        {
            if (mMousePressed)
            {
                // Four preliminary lines join the corners mStart, (mEnd.X, mStart.Y), mEnd and
                // (mStart.X, mEnd.Y), forming an axis-aligned outline.
                g.DrawPreliminaryLine(mStart, new PointD(mEnd.X, mStart.Y));
                g.DrawPreliminaryLine(mEnd, new PointD(mEnd.X, mStart.Y));
                g.DrawPreliminaryLine(mEnd, new PointD(mStart.X, mEnd.Y));
                g.DrawPreliminaryLine(mStart, new PointD(mStart.X, mEnd.Y));
            }
        }

        public override void Flush()
        {
            // Nothing happens here
        }

        public override void Terminate()
        {
            // Its Ok, we would like to leave window in "Zoom to rect" mode.
        }

        public override bool Undo()
        {
            return false;
        }

        protected override void OnMouseDown(Point screenlocation, PointD drawingLocation)
        {
            mMousePressed = true;
            mStart = drawingLocation;
        }

        protected override void OnMouseMove(Point screenlocation, PointD drawingLocation)
        {
            if (mMousePressed)
            {
                mEnd = drawingLocation;
                if (Drawing != null)
                    Drawing.Invalidate();
            }
        }

        protected override void OnMouseUp(Point screenlocation, PointD drawingLocation)
        {
            if (mMousePressed)
            {
                // The size is the release point minus mStart, which is negative when the drag goes
                // up or left; the release point is used directly here, not mEnd.
                if (Drawing != null)
                    Drawing.ZoomToRect(new RectangleD(mStart, drawingLocation - mStart));
                mMousePressed = false;
                if (Drawing != null)
                    Drawing.Invalidate();
                OnDone();
            }
        }
    }
}
