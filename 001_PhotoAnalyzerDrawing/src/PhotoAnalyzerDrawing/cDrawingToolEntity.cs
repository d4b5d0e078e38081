/*
 * Places a block tied to a logic entity with a single click. The first mouse move creates a
 * cDrawingBlock of the base size, with an entity obtained from Drawing.Logic for the index given
 * to the constructor. Later moves keep the block centered on the cursor, and a click commits it to
 * both DrawingObjects and Drawing.Logic. After a commit or Cancel the field is null, so the next
 * move starts a fresh block.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    using Point = System.Drawing.Point;

    public class cDrawingToolEntity : cDrawingToolBase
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
            mRectangle = null;
        }

        public override void Draw(cDrawingPaintArgs args)
        {
            if (mRectangle != null)
            {
                mRectangle.Draw(args);
            }
        }

        public override void Flush()
        {
            // A click before any mouse move finds no block and does nothing.
            if (Drawing == null || mRectangle == null) return;

            // Adding the block to the drawing and its entity to the logic is bracketed by the
            // before and after data-changed events.
            Drawing.EmitBeforeDataChangedEvent();
            Drawing.DrawingObjects.Add(mRectangle);
            Drawing.Logic.AddEntity(mRectangle.Entity);
            mRectangle = null;

            OnDone();

            Drawing.EmitAfterDataChangedEvent();
        }

        protected override void OnMouseDown(Point screenlocation, PointD drawingLocation)
        {
            Flush();
        }

        protected override void OnMouseMove(Point screenlocation, PointD drawingLocation)
        {
            if (mRectangle == null)
            {
                __StartNewRectangle();
            }

            ApplyPoint(drawingLocation, PointD.Empty, false, null, delegate (PointD pt)
            {
                // Subtracting half the size centers the block on the cursor. Size (100, 60) at
                // cursor (200, 200) gives Location (150, 170).
                mRectangle.Location = pt - mRectangle.Size / 2.0;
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
            return false;
        }
        private void __StartNewRectangle()
        {
            mRectangle = new cDrawingBlock(Drawing);
            mRectangle.Size = new PointD(Constants.Block.BaseWidth, Constants.Block.BaseHeight);
            mRectangle.Entity = Drawing.Logic.TryCreateEntity(index);
        }

        private cDrawingBlock mRectangle;
        private int index = -1;
        public cDrawingToolEntity(cDrawing drawing, int index) : base(drawing)
        {
            this.index = index;
            if (drawing == null)
                throw new ArgumentNullException("drawing");
        }
    }
}
