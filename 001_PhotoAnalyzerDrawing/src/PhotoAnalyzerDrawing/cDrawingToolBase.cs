/*
 * Base class for interactive drawing tools. The public MouseDown, MouseMove and MouseUp record the
 * last screen and drawing locations before calling the abstract handlers, so subclasses can replay
 * the cursor after Cancel or Undo. ApplyPoint is the shared path for turning a cursor position
 * into a point: it snaps through the drawing, optionally applies an orthogonal constraint,
 * publishes the snap point, calls back the tool and repaints. Subclasses call OnDone when they
 * complete an object, which raises Done.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    using ControlPointItem = KeyValuePair<cDrawingControlPoint, PointD>;

    public abstract class cDrawingToolBase
    {
        #region events
        public event EventHandler Done;
        #endregion

        #region ctor
        public cDrawingToolBase(cDrawing drawing) :base()
        {
            Drawing = drawing;
        }

        #endregion

        #region public properties
        public abstract System.Windows.Forms.Cursor Cursor { get; }
        public Point LastScreenLocation { get; private set; } = Point.Empty;
        public PointD LastDrawingLocation { get; private set; } = PointD.Empty;
        /// <summary>
        /// Set once by the constructor and not checked for null here; ApplyPoint dereferences it.
        /// </summary>
        public cDrawing Drawing { get; private set; }

        public enum OrthogonalType
        {
            None,
            Horizontal,
            Vertical,
            Both,
        }

        #endregion

        #region public virtual/abstract methods
        public abstract Boolean Undo();

        public void MouseDown(Point screenlocation, PointD drawingLocation)
        {
            LastScreenLocation = screenlocation;
            LastDrawingLocation = drawingLocation;
            OnMouseDown(screenlocation, drawingLocation);
        }

        public void MouseMove(Point screenlocation, PointD drawingLocation)
        {
            LastScreenLocation = screenlocation;
            LastDrawingLocation = drawingLocation;
            OnMouseMove(screenlocation, drawingLocation);
        }

        public void MouseUp(Point screenlocation, PointD drawingLocation)
        {
            LastScreenLocation = screenlocation;
            LastDrawingLocation = drawingLocation;
            OnMouseUp(screenlocation, drawingLocation);
        }

        public abstract void Draw(cDrawingPaintArgs g);
        public abstract void Flush();
        public abstract void Cancel();
        public abstract void Terminate();

        protected abstract void OnMouseDown(Point screenlocation, PointD drawingLocation);
        protected abstract void OnMouseMove(Point screenlocation, PointD drawingLocation);
        protected abstract void OnMouseUp(Point screenlocation, PointD drawingLocation);

        protected virtual void OnDone()
        {
            Done?.Invoke(this, EventArgs.Empty);
        }

        #endregion
        #region protected methods

        protected void ApplyPoint(PointD drawingLocation, 
            PointD originPoint, Boolean useOriginPoint,
            cDrawingObject[] excludeObjects, Action<PointD> onApplyAction,  
            OrthogonalType orth_type = OrthogonalType.None, ConnectionType con_type = ConnectionType.None)
        {
            // A null excludeObjects makes every object eligible for snapping.
            cSnappedPoint sp = Drawing.SnapPointIfPossible(drawingLocation, originPoint, useOriginPoint,
                (obj) => (excludeObjects == null || !excludeObjects.Contains(obj)), con_type);

            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift || (orth_type != OrthogonalType.None))
            {
                if (useOriginPoint)
                {
                    if (sp.SnapType == SnapType.Inp_out || orth_type != OrthogonalType.None)
                    {
                        PointD df = originPoint - sp.Point;
                        // Both keeps whichever axis moved more from the origin: origin (0,0) and
                        // snapped point (5,2) give |5| > |2|, so the point becomes (5,0), a
                        // horizontal line.
                        if (orth_type==OrthogonalType.Both)
                        {
                            if (Math.Abs(df.X) > Math.Abs(df.Y))
                                sp.Point = new PointD(sp.Point.X, originPoint.Y);
                            else
                                sp.Point = new PointD(originPoint.X, sp.Point.Y);
                        }
                        else if (orth_type == OrthogonalType.Horizontal)
                        {
                            sp.Point = new PointD(sp.Point.X, originPoint.Y);
                        }
                        else if (orth_type == OrthogonalType.Vertical)
                        {
                            sp.Point = new PointD(originPoint.X, sp.Point.Y);
                        }
                    }
                }
            }

            // The snap point is published before the callback so the drawing can show the snap
            // marker; the callback receives the point after any constraint.
            Drawing.ActiveSnapPoint = sp;
            onApplyAction?.Invoke(sp.Point);
            Drawing.Invalidate();
        }

        #endregion
    }
}
