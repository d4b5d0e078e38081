/*
 * Collects what one paint pass needs: the Graphics target, a drawing-to-screen transform, shared
 * pen and brush caches, selection and highlight styles, and control-point images. The constructor
 * derives an offset so that the given drawing centre lands in the middle of the screen.
 * DrawingToScreen and ScreenToDrawing then convert between the two coordinate systems, with the Y
 * axis flipped. Callers set Selected and Highlighted before drawing each object, and GetActivePen,
 * GetActiveBrush and the two-argument-less DrawControlPoint read those flags to pick a style.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PhotoAnalyzerDrawing
{
    public class cDrawingPaintArgs
    {
        /// <summary>
        /// Both caches come from the constructor and stay shared with the caller, so entries that
        /// GetSolidBrush or GetSolidPen adds live on after this object.
        /// </summary>
        Dictionary<Color, SolidBrush> mBrushSet;
        Dictionary<Color, Pen> mPenSet;
        Image mControlPointImageNormal;
        Image mControlPointImageSelected;
        Image mControlPointImageHighlighted;
        int mControlPointSize;

        PointD mScreenSize = PointD.Empty;
        /// <summary>
        /// Screen position of the drawing origin, set by the constructor from the drawing centre
        /// and the scale.
        /// </summary>
        PointD mOffset = PointD.Empty;
        Double mScaleFactor = 1.0f;

        public double ScaleFactor { get { return mScaleFactor; } }

        public Pen SelectionPen { get; private set; } = null;
        public Pen HighlightPen { get; private set; } = null;
        public SolidBrush SelectionBrush { get; private set; } = null;
        public SolidBrush HighlightBrush { get; private set; } = null;

        public Graphics Graphics { get; private set; } = null;
        public Boolean Selected { get; set; } = false;
        public Boolean Highlighted { get; set; } = false;
        public PointD CenterOffset { get { return mOffset; } }
        public PointD ScreenSize { get { return mScreenSize; } }

        public SolidBrush GetSolidBrush(Color color)
        {
            SolidBrush res = null;
            // Returns the cached brush for this colour; on a miss it creates one and stores it, so
            // each colour gets one brush.
            if (mBrushSet.TryGetValue(color, out res))
                return res;
            res = new SolidBrush(color);
            mBrushSet[color] = res;
            return res;
        }

        public Pen GetSolidPen(Color color)
        {
            Pen res = null;
            if (mPenSet.TryGetValue(color, out res))
                return res;
            res = new Pen(color);
            mPenSet[color] = res;
            return res;
        }

        /// <summary>
        /// Highlighted takes priority over Selected, and defaultColor is used only when neither
        /// flag is set.
        /// </summary>
        public SolidBrush GetActiveBrush(Color defaultColor)
        {
            if (Highlighted)
                return HighlightBrush;
            if (Selected)
                return SelectionBrush;
            return GetSolidBrush(defaultColor);
        }

        public Pen GetActivePen(Color defaultColor)
        {
            if (Highlighted)
                return HighlightPen;
            if (Selected)
                return SelectionPen;
            return GetSolidPen(defaultColor);
        }

        public PointD DrawingToScreen(PointD drawingPoint)
        {
            // Y is negated because screen Y grows downward while drawing Y grows upward. Example
            // with scale 2 and offset (100,50): drawing (10,5) maps to (120,40).
            return new PointD(drawingPoint.X * mScaleFactor + mOffset.X, -drawingPoint.Y * mScaleFactor + mOffset.Y);
        }

        public PointD ScreenToDrawing(PointD screenPoint)
        {
            // Inverse of DrawingToScreen: (120,40) gives ((120-100)/2, (50-40)/2) = (10,5). With a
            // zero scale factor the division yields infinity or NaN.
            return new PointD((screenPoint.X - mOffset.X) / mScaleFactor, (mOffset.Y - screenPoint.Y) / mScaleFactor);
        }

        public void DrawControlPoint(PointD pt)
        {
            DrawControlPoint(pt, Selected, Highlighted);
        }

        public void DrawPreliminaryLine(PointD start, PointD end)
        {
            // The solid black line goes down first and the white dashed line over it, so the line
            // shows as alternating black and white dashes on any background. Both pens are
            // disposed at the end of the block.
            using (Pen white = new Pen(Color.White), black = new Pen(Color.Black))
            {
                white.DashPattern = new Single[] { 6, 6 };
                PointF scr_start = DrawingToScreen(start).ToPointF();
                PointF scr_end = DrawingToScreen(end).ToPointF();
                Graphics.DrawLine(black, scr_start, scr_end);
                Graphics.DrawLine(white, scr_start, scr_end);
            }
        }

        public void DrawControlPoint(PointD pt, Boolean selected, Boolean highlighted)
        {
            PointD scr = DrawingToScreen(pt);
            // Moves the image's top-left corner back by half of (size - 1) so the image is centred
            // on the point; a 9-pixel image shifts by 4.
            PointD delta_pt = new PointD(mControlPointSize - 1, mControlPointSize - 1) * 0.5f;
            scr = scr - delta_pt;
            // Adding 0.5 before the int cast rounds to the nearest pixel for non-negative
            // coordinates.
            Point scr_left_top = new Point((int)(scr.X + 0.5f), (int)(scr.Y + 0.5f));
            Graphics.DrawImage(
                highlighted ? mControlPointImageHighlighted : (selected ? mControlPointImageSelected : mControlPointImageNormal),
                scr_left_top);
        }

        public cDrawingPaintArgs(Graphics graphics,
            PointD drawingCenter,
            Double scaleFactor,
            PointD screenSize,
            Dictionary<Color, SolidBrush> brushSet,
            Dictionary<Color, Pen> penSet,
            Pen selectionPen,
            SolidBrush selectionBrush,
            Pen highlightPen,
            SolidBrush highlightBrush,
            Image controlPointImageNormal,
            Image controlPointImageSelected,
            Image controlPointImageHighlighted,
            int controlPointSize)
        {
            Graphics = graphics;
            mScreenSize = screenSize;
            // Example: screen 800x600, centre (10,20), scale 2 gives offset (400-20, 300+40) =
            // (380,340). DrawingToScreen((10,20)) is then (20+380, -40+340) = (400,300), the
            // screen centre.
            mOffset = new PointD(screenSize.X / 2 - drawingCenter.X * scaleFactor, screenSize.Y / 2 + drawingCenter.Y * scaleFactor);
            mScaleFactor = scaleFactor;
            mBrushSet = brushSet;
            mPenSet = penSet;
            SelectionPen = selectionPen;
            SelectionBrush = selectionBrush;
            HighlightPen = highlightPen;
            HighlightBrush = highlightBrush;
            mControlPointImageNormal = controlPointImageNormal;
            mControlPointImageSelected = controlPointImageSelected;
            mControlPointImageHighlighted = controlPointImageHighlighted;
            mControlPointSize = controlPointSize;
        }
    }
}
