/*
 * Moves the drawing's selected objects by an offset picked with two clicks. In the SetupOrigin
 * stage, mouse moves keep updating the start point, and the first mouse down switches to Drag.
 * After that, each move shifts every captured object so that its total offset equals the current
 * point minus the start point. mAppliedTranslation records how far each object has moved so far,
 * so Cancel can undo the move and Flush can keep it. The second mouse down calls Flush, which
 * clears that record and reports the tool as done.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace PhotoAnalyzerDrawing
{
    public class cDrawingToolTranslate : cDrawingToolBase
    {
        private PointD mStartLocation = PointD.Empty;
        private PointD mDestLocation = PointD.Empty;
        /// <summary>
        /// The selection is captured once in the constructor, so objects selected later are not
        /// moved.
        /// </summary>
        private cDrawingObject[] mObjects;
        /// <summary>
        /// Holds the offset already applied to each object; moving by its negation puts the object
        /// back where it started.
        /// </summary>
        private Dictionary<cDrawingObject, PointD> mAppliedTranslation = new Dictionary<cDrawingObject, PointD>();
        private __Stage mStage;
        public override Cursor Cursor
        {
            get
            {
                return Cursors.Cross;
            }
        }

        public cDrawingToolTranslate(cDrawing drawing)
            : base(drawing)
        {
            mObjects = drawing.GetSelectedDrawingObjects();
            // Dictionary.Add throws on a repeated key, so the selection must not list the same
            // object twice.
            foreach (var obj in mObjects)
            {
                mAppliedTranslation.Add(obj, PointD.Empty);
            }
        }

        public override void Cancel()
        {
            foreach (var obj in mObjects)
            {
                // Reverses only what was applied, then zeroes the record so that a second Cancel
                // moves nothing.
                obj.MoveBy(-mAppliedTranslation[obj]);
                mAppliedTranslation[obj] = PointD.Empty;
            }
            mStage = __Stage.SetupOrigin;
        }

        public override void Draw(cDrawingPaintArgs g)
        {

        }

        public override void Flush()
        {
            mStage = __Stage.SetupOrigin;
            foreach (var obj in mObjects)
            {
                // The moves stay in place; clearing the record stops a later Cancel from undoing
                // them.
                mAppliedTranslation[obj] = PointD.Empty;
            }
            OnDone();
        }

        public override void Terminate()
        {
            Cancel();
        }

        public override bool Undo()
        {
            return false;
        }

        protected override void OnMouseDown(Point screenlocation, PointD drawingLocation)
        {
            switch (mStage)
            {
                case __Stage.SetupOrigin:
                    // The start point keeps the value set by the last SetupOrigin move, so the
                    // origin is where the pointer hovered before the click.
                    mStage = __Stage.Drag;
                    foreach (var obj in mObjects)
                    {
                        mAppliedTranslation[obj] = PointD.Empty;
                    }
                    break;
                case __Stage.Drag:
                    Flush();
                    break;
            }
        }

        protected override void OnMouseMove(Point screenlocation, PointD drawingLocation)
        {
            switch (mStage)
            {
                case __Stage.SetupOrigin:
                    ApplyPoint(drawingLocation, drawingLocation, true, null, (pt) =>
                    {
                        mStartLocation = pt;
                    }, OrthogonalType.None, ConnectionType.None);
                    break;
                case __Stage.Drag:
                    ApplyPoint(drawingLocation, drawingLocation, true, mObjects, (pt) =>
                    {
                        mDestLocation = pt;
                    }, OrthogonalType.None, ConnectionType.None);
                    PointD delta = mDestLocation - mStartLocation;
                    foreach (var obj in mObjects)
                    {
                        // Applies only the change: with (2,0) already applied and a new delta of
                        // (5,1), the object moves by (3,1) and the record becomes (5,1).
                        obj.MoveBy(delta - mAppliedTranslation[obj]);
                        mAppliedTranslation[obj] = delta;
                    }
                    break;
            }
        }

        protected override void OnMouseUp(Point screenlocation, PointD drawingLocation)
        {

        }

        private enum __Stage
        {
            SetupOrigin,
            Drag,
        }
    }
}
