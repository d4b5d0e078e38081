/*
 * Implements the select-and-move tool as a small state machine driven by mouse down, move and up.
 * Mouse down hit-tests drawing objects and the drawing's active control points. It then either
 * selects, waits for a drag, or starts a rubber-band rectangle, with Shift adding to and Ctrl
 * removing from the selection. Mouse move advances a pending press into a drag once the pointer
 * has travelled far enough, then moves whole selected objects and individually selected control
 * points. Mouse up finishes a rubber-band selection, or resolves an ambiguous click on already
 * selected items by selecting the single item or listing the candidates in a context menu. After
 * each step the set of active control points is synced to the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    public class cDrawingToolPointer : cDrawingToolBase
    {
        /// <summary>
        /// Snapshot taken at the first drag move: whole objects to translate, plus selected control
        /// points of unselected owners with their starting locations.
        /// </summary>
        private class __DragObjects
        {
            public cDrawingObject[] DrawingObjects { get; set; }
            public KeyValuePair<cDrawingObject, __DragPoint[]>[] ControlPoints { get; set; }
        }

        /// <summary>
        /// PlaceStart is idle; PlaceEnd draws the selection rectangle; WaitDragStart means a press
        /// on selectable items that has not yet moved; Drag means items follow the mouse.
        /// </summary>
        private enum __Stage
        {
            PlaceStart,
            PlaceEnd,
            WaitDragStart,
            Drag
        }

        PointD mStart = PointD.Empty, mEnd = PointD.Empty;
        private bool mExcludeMode;
        private bool mAddMode;
        private Point mMouseDownScreenLocation = Point.Empty;
        PointD mDragStartLocation = PointD.Empty;
        private PointD mDragLastLocation = PointD.Empty;
        private __DragObjects mDragObjects = new __DragObjects();
        private ContextMenuStrip mContextMenu;
        /// <summary>
        /// Hits from a press on items that were all already selected; the choice between them is
        /// delayed until mouse up, so a drag can still move the whole selection.
        /// </summary>
        List<object> mDelayedObjects;
        private __Stage mStage;

        public cDrawingToolPointer(cDrawing drawing)
            : base(drawing)
        {

        }

        public override Cursor Cursor
        {
            get
            {
                return Cursors.Default;
            }
        }


        /// <summary>
        /// Clears the selection and then drops the control points of objects that are no longer
        /// selected and have no selected point.
        /// </summary>
        public override void Cancel()
        {
            Drawing?.ClearSelection();
            __RemoveUnusedControlPoints();
        }

        public override void Draw(cDrawingPaintArgs args)
        {
            // The rubber band is drawn as four lines joining the two corners through the other two
            // corners of the axis-aligned box.
            if (mStage == __Stage.PlaceEnd)
            {
                args.DrawPreliminaryLine(mStart, new PointD(mEnd.X, mStart.Y));
                args.DrawPreliminaryLine(mStart, new PointD(mStart.X, mEnd.Y));
                args.DrawPreliminaryLine(mEnd, new PointD(mEnd.X, mStart.Y));
                args.DrawPreliminaryLine(mEnd, new PointD(mStart.X, mEnd.Y));
            }
        }

        public override void Flush()
        {
            //nothing to do
        }

        public override void Terminate()
        {
            //nothing to do
        }

        /// <summary>
        /// The tool creates nothing of its own, so it reports that there was nothing to undo.
        /// </summary>
        public override bool Undo()
        {
            return false;
        }

        protected override void OnMouseDown(Point screenlocation, PointD drawingLocation)
        {
            // Taken before the selection is changed below; the multi-hit branch uses it to restore
            // the previous selection when the click lands on part of it.
            List<cDrawingObject> previouslyselected = new List<cDrawingObject>();
            foreach (cDrawingObject obj in Drawing.DrawingObjects)
            {
                if (obj.Selected)
                {
                    previouslyselected.Add(obj);
                }
            }

            #region Hit Test

            mDelayedObjects = null;
            mDragObjects = null;
            mEnd = mStart = drawingLocation;

            mStage = __Stage.PlaceStart;
            mAddMode = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
            mExcludeMode = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            mMouseDownScreenLocation = screenlocation;
            mDragStartLocation = drawingLocation;
            mDragLastLocation = drawingLocation;
            //hit test:
            var drawingObjectsToDistances = new Dictionary<cDrawingObject, int>();
            var clickDistanceThrshold = Drawing.ClickDistanceThreashold;
            int minCpDist = int.MaxValue;
            int minDoDist = int.MaxValue;
            foreach (cDrawingObject obj in Drawing.DrawingObjects)
            {
                // Distances are multiplied by the scale factor before being compared with the
                // click threshold and rounded to whole units.
                double dist = obj.GetDistanceFromPoint(drawingLocation) * Drawing.ScaleFactor;
                if (dist <= clickDistanceThrshold)
                {
                    int idist = (int)(dist + 0.5);
                    minDoDist = Math.Min(minDoDist, idist);
                    drawingObjectsToDistances[obj] = idist;
                }
            }


            var controlPointsToDistances = new Dictionary<cDrawingControlPoint, int>();
            foreach (cDrawingControlPoint cp in Drawing.GetActiveControlPoints())
            {
                PointD offset = cp.Location - drawingLocation;
                double dist = offset.Module * Drawing.ScaleFactor;
                if (dist <= clickDistanceThrshold)
                {
                    int idist = (int)(dist + 0.5);
                    minCpDist = Math.Min(minCpDist, idist);
                    controlPointsToDistances[cp] = idist;
                }
            }


            var hitObjects = new List<Object>();
            // Everything within one unit of the nearest distance counts as hit. With distances 3,
            // 4 and 6 under the threshold, 3 and 4 are hits. A hit control point removes its owner
            // from the object candidates, so clicking a handle does not also pick the object under
            // it.
            foreach (KeyValuePair<cDrawingControlPoint, int> kvp in controlPointsToDistances)
            {
                if (kvp.Value <= minCpDist + 1)
                {
                    hitObjects.Add(kvp.Key);
                    drawingObjectsToDistances.Remove(kvp.Key.Owner);
                }
            }

            foreach (KeyValuePair<cDrawingObject, int> kvp in drawingObjectsToDistances)
            {
                if (kvp.Value <= minDoDist + 1)
                {
                    hitObjects.Add(kvp.Key);
                }
            }

            #endregion

            // With no modifier and every hit already selected, nothing changes now. The hits are
            // parked for mouse up, and the stage waits for a possible drag of the current
            // selection.
            if (!mAddMode && !mExcludeMode && hitObjects.Count > 0)
            {
                bool idle = true;
                for (int i = 0; i < hitObjects.Count && idle; i++)
                {
                    idle &= __IsSelected(hitObjects[i]);
                }

                if (idle)
                {
                    mDelayedObjects = new List<object>();
                    mDelayedObjects.AddRange(hitObjects);
                    mStage = __Stage.WaitDragStart;
                    __SyncControlPointsOfSelectedObjects(true);
                    return;
                }
            }
            // A plain click replaces the selection; with Shift or Ctrl the existing selection is
            // kept and only filtered hits are changed.
            if (!mAddMode && !mExcludeMode)
            {
                Drawing.ClearSelection();
            }

            if (mAddMode)
            {
                // Add mode only considers items not yet selected, and exclude mode only items
                // already selected, so each click actually changes something.
                hitObjects = hitObjects.Where(obj => !__IsSelected(obj)).ToList();
            }

            if (mExcludeMode)
            {
                hitObjects = hitObjects.Where(obj => __IsSelected(obj)).ToList();
            }


            // Nothing hit: begin a rubber-band selection. Control points are only added here, not
            // removed.
            if (hitObjects.Count == 0)
            {
                mStage = __Stage.PlaceEnd;
                __SyncControlPointsOfSelectedObjects(false);
                Drawing.Invalidate();
            }
            else if (hitObjects.Count == 1)
            {
                // In exclude mode the hit is deselected and the stage stays PlaceStart, so no drag
                // follows.
                __SetSelected(hitObjects[0], !mExcludeMode);
                if (!mExcludeMode)
                {
                    mStage = __Stage.WaitDragStart;
                }

                __SyncControlPointsOfSelectedObjects(true);
            }
            else if (previouslyselected.Intersect(hitObjects).Count() > 0)
            {
                foreach (cDrawingObject obj in previouslyselected)
                {
                    __SetSelected(obj, !mExcludeMode);
                }
                if (!mExcludeMode)
                {
                    mStage = __Stage.WaitDragStart;
                }

                __SyncControlPointsOfSelectedObjects(true);
            }
            else
            {
                // Otherwise the last hit wins; control points were added to the list before
                // objects, so this favours an object when both are present.
                __SetSelected(hitObjects[hitObjects.Count - 1], !mExcludeMode);
                if (!mExcludeMode)
                {
                    mStage = __Stage.WaitDragStart;
                }

                __SyncControlPointsOfSelectedObjects(true);
            }
        }

        private void __AddControlPointsOfSelectedObjects()
        {
            foreach (cDrawingObject obj in Drawing.DrawingObjects)
            {
                if (obj.Selected)
                {
                    Drawing.AddActiveControlPoints(obj.GetControlPoints());
                }
            }

            Drawing.Invalidate();
        }

        /// <summary>
        /// Keeps an unselected object's control points active while any of them is still selected;
        /// the empty loop stops at the first selected point.
        /// </summary>
        private void __RemoveUnusedControlPoints()
        {
            foreach (cDrawingObject obj in Drawing.GetObjectsWithActiveControlPoints())
            {
                if (!obj.Selected)
                {
                    cDrawingControlPoint[] pts = obj.GetControlPoints();
                    bool selected = false;
                    for (int i = 0; i < pts.Length && !selected; selected |= pts[i].Selected, i++)
                    {

                    }

                    if (!selected)
                    {
                        Drawing.RemoveActiveControlPoints(new cDrawingObject[] { obj });
                    }
                }
            }

            Drawing.Invalidate();
        }


        /// <summary>
        /// Each menu item shows the candidate's text and keeps the candidate in Tag. The menu opens
        /// offset 32 pixels right and 16 down from the last pointer position converted to screen
        /// coordinates.
        /// </summary>
        private void __ShowContextMenu(IEnumerable<object> objects)
        {
            __DestroyContextMenu();
            mContextMenu = new ContextMenuStrip();
            mContextMenu.Closed += ContextMenu_Closed;
            mContextMenu.ShowImageMargin = false;
            mContextMenu.PreviewKeyDown += ContextMenu_PreviewKeyDown;
            foreach (Object obj in objects)
            {
                ToolStripMenuItem item = new ToolStripMenuItem();
                item.Text = obj.ToString();
                item.Tag = obj;
                item.MouseEnter += ContextMenuItem_MouseEnter;
                item.MouseLeave += ContextMenuItem_MouseLeave;
                item.Click += ContextMenuItem_Click;
                mContextMenu.Items.Add(item);
            }
            var screenPt = Drawing.PointToScreen(LastScreenLocation);
            screenPt.Y += 16;
            screenPt.X += 32;
            mContextMenu.Show(screenPt);
        }

        /// <summary>
        /// Accepts only drawing objects and control points; any other type throws
        /// ArgumentException. The state written is taken from mExcludeMode.
        /// </summary>
        private void __SetSelected(object drawingItem, bool selected)
        {
            if (drawingItem is cDrawingObject)
            {
                ((cDrawingObject)drawingItem).Selected = !mExcludeMode;
            }
            else if (drawingItem is cDrawingControlPoint)
            {
                ((cDrawingControlPoint)drawingItem).Selected = !mExcludeMode;
            }
            else
            {
                throw new ArgumentException("invalid object type");
            }
        }

        private bool __IsSelected(object drawingItem)
        {
            if (drawingItem is cDrawingObject)
            {
                return ((cDrawingObject)drawingItem).Selected;
            }

            if (drawingItem is cDrawingControlPoint)
            {
                return ((cDrawingControlPoint)drawingItem).Selected;
            }

            throw new ArgumentException("invalid object type");
        }

        private void __Select(object obj)
        {
            __SetSelected(obj, true);
        }

        /// <summary>
        /// Selecting from the menu also refreshes control points, because the chosen item may be an
        /// object whose handles must now appear.
        /// </summary>
        private void ContextMenuItem_Click(object sender, EventArgs e)
        {
            var item = ((ToolStripMenuItem)sender);
            object obj = item.Tag;
            __SetSelected(obj, !mExcludeMode);
            __AddControlPointsOfSelectedObjects();
            __RemoveUnusedControlPoints();
        }

        /// <summary>
        /// Also clears the highlight, so no menu candidate stays highlighted after the menu goes
        /// away.
        /// </summary>
        private void __DestroyContextMenu()
        {
            if (mContextMenu != null)
            {
                mContextMenu.Dispose();
                mContextMenu = null;
            }

            Drawing.HighlightedObject = null;
        }

        /// <summary>
        /// Highlights the candidate behind the menu item currently marked selected, or nothing if
        /// no item is.
        /// </summary>
        private void __SyncHighlightedWithContextMenu()
        {
            object newhighlighted = null;
            if (mContextMenu != null)
            {
                for (int i = 0; i < mContextMenu.Items.Count; i++)
                {
                    if (mContextMenu.Items[i].Selected)
                    {
                        newhighlighted = mContextMenu.Items[i].Tag;
                    }
                }
            }

            Drawing.HighlightedObject = newhighlighted;
        }

        /// <summary>
        /// Posted through BeginInvoke so the sync runs after the menu has processed the key and
        /// moved its selected item.
        /// </summary>
        private void ContextMenu_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            //sync the highlight with the item the mouse is over or the one selected with the arrow keys
            Drawing.BeginInvoke(new MethodInvoker(__SyncHighlightedWithContextMenu));
            return;
        }

        private void ContextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            var menu = (ContextMenuStrip)sender;
            // Disposal is posted instead of run here, so the menu is not disposed from inside its
            // own Closed event.
            Drawing?.BeginInvoke(new MethodInvoker(__DestroyContextMenu));
        }

        private void ContextMenuItem_MouseEnter(object sender, EventArgs e)
        {
            var item = ((ToolStripMenuItem)sender);
            object obj = item.Tag;
            Drawing.HighlightedObject = obj;
        }

        private void ContextMenuItem_MouseLeave(object sender, EventArgs e)
        {
            var item = ((ToolStripMenuItem)sender);
            object obj = item.Tag;
            if (Drawing.HighlightedObject == obj)
            {
                Drawing.HighlightedObject = null;
            }
        }

        protected override void OnMouseMove(Point screenlocation, PointD drawingLocation)
        {
            switch (mStage)
            {
                case __Stage.PlaceStart:
                    mStart = drawingLocation;
                    break;
                case __Stage.PlaceEnd:
                    mEnd = drawingLocation;
                    break;
                // A press becomes a drag only after the pointer moves more than 10 screen pixels
                // on either axis. The before-change event is raised once, just before the first
                // modification.
                case __Stage.WaitDragStart:
                    var dx = Math.Abs(mMouseDownScreenLocation.X - screenlocation.X);
                    var dy = Math.Abs(mMouseDownScreenLocation.Y - screenlocation.Y);
                    if (dx > 10 || dy > 10)
                    {
                        Drawing?.EmitBeforeDataChangedEvent();
                        mStage = __Stage.Drag;
                    }
                    break;
                // The last location is updated after moving, because whole objects are moved by
                // the step since the previous move.
                case __Stage.Drag:
                    __DragSelected(drawingLocation);
                    mDragLastLocation = drawingLocation;
                    break;
                default:
                    break;
            }

            if (mStage == __Stage.PlaceEnd || mStage == __Stage.Drag)
            {
                Drawing.Invalidate();
            }
        }

        private __DragObjects __MakeDragObjectsFromSelection()
        {
            // Control points are grouped by owner, skipping owners that are selected as a whole,
            // since moving the owner already carries its points. cpOwner caches the current
            // owner's list for consecutive points; a null list means that owner's points are
            // skipped.
            HashSet<cDrawingObject> objects = new HashSet<cDrawingObject>();
            Dictionary<cDrawingObject, List<cDrawingControlPoint>> pointsByObject = new Dictionary<cDrawingObject, List<cDrawingControlPoint>>();
            foreach (cDrawingObject obj in Drawing.DrawingObjects)
            {
                if (obj.Selected)
                {
                    objects.Add(obj);
                }
            }
            cDrawingControlPoint[] controlPoints = Drawing.GetActiveControlPoints();
            cDrawingObject cpOwner = null;
            List<cDrawingControlPoint> lstControlPoints = null;
            foreach (cDrawingControlPoint pt in controlPoints)
            {
                if (pt.Selected)
                {
                    if (pt.Owner != cpOwner)
                    {
                        cpOwner = pt.Owner;
                        lstControlPoints = null;
                        if (!objects.Contains(cpOwner))
                        {
                            if (!pointsByObject.TryGetValue(cpOwner, out lstControlPoints))
                            {
                                lstControlPoints = new List<cDrawingControlPoint>();
                                pointsByObject.Add(cpOwner, lstControlPoints);
                            }
                        }
                    }
                    if (lstControlPoints != null)
                    {
                        lstControlPoints.Add(pt);
                    }
                }
            }
            return new __DragObjects()
            {
                DrawingObjects = objects.ToArray(),
                ControlPoints =
                pointsByObject.Select(kvp =>
                {
                    return new KeyValuePair<cDrawingObject, __DragPoint[]>(
                        kvp.Key, kvp.Value.Select(item => new __DragPoint(item, item.Location)).ToArray());
                }).ToArray()
            };
        }

        /// <summary>
        /// The snapshot is built lazily on the first drag step from the selection at that moment.
        /// BeginUpdate/EndUpdate are paired in try/finally so updates resume even if a move throws.
        /// </summary>
        private void __DragSelected(PointD targetDragLocation)
        {
            if (mDragObjects == null)
            {
                mDragObjects = __MakeDragObjectsFromSelection();
            }
            Drawing.BeginUpdate();
            try
            {
                // Whole objects get the step since the last move, while control points are set to
                // their start location plus the total offset since the drag began.
                foreach (cDrawingObject obj in mDragObjects.DrawingObjects)
                {
                    obj.MoveBy(targetDragLocation - mDragLastLocation);
                }
                foreach (var kvp in mDragObjects.ControlPoints)
                {
                    var values = kvp.Value;
                    KeyValuePair<cDrawingControlPoint, PointD>[] dragPoints =
                        new KeyValuePair<cDrawingControlPoint, PointD>[values.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        dragPoints[i] = new KeyValuePair<cDrawingControlPoint, PointD>(values[i].ControlPoint,
                            values[i].Origin + (targetDragLocation - mDragStartLocation));
                    }

                    kvp.Key.MoveControlPointsTo(dragPoints);
                }
            }
            finally
            {
                Drawing.EndUpdate();
            }
        }

        protected override void OnMouseUp(Point screenlocation, PointD drawingLocation)
        {
            if (mStage == __Stage.PlaceEnd)
            {
                Drawing.BeginUpdate();
                try
                {
                    // True when the rectangle was dragged right to left; in that case objects that
                    // merely cross the rectangle are selected too, not just those fully inside it.
                    bool orderswitched = mEnd.X < mStart.X;
                    //selection tool
                    RectangleD selectionRect = new RectangleD(mStart, mEnd - mStart);

                    foreach (cDrawingObject obj in Drawing.DrawingObjects)
                    {

                        bool selected = obj.EnclosedInRectangle(selectionRect);

                        //SelectionRect point order fixed or this won't match
                        if (!selected && orderswitched && selectionRect.IntersectsWith(obj.Bounds))
                        {
                            selected = obj.IntersectsWithRectangle(selectionRect);
                        }

                        if (selected)
                        {
                            obj.Selected = !mExcludeMode;
                        }
                    }
                    // Active control points inside the rectangle are selected, or deselected in
                    // exclude mode, the same as objects.
                    foreach (cDrawingControlPoint cp in Drawing.GetActiveControlPoints())
                    {
                        if (selectionRect.Contains(cp.Location))
                        {
                            cp.Selected = !mExcludeMode;
                        }
                    }
                }
                finally
                {
                    Drawing.EndUpdate();
                }
                Drawing.Invalidate();

                __SyncControlPointsOfSelectedObjects(true);
            }

            // The press on already selected items ended without a drag. A single candidate becomes
            // the only selection; several open the menu and keep the current control points active
            // so handle candidates stay visible.
            if (mStage == __Stage.WaitDragStart && mDelayedObjects != null)
            {
                Drawing.ClearSelection();
                if (mDelayedObjects.Count == 1)
                {
                    __Select(mDelayedObjects[0]);
                    __SyncControlPointsOfSelectedObjects(true);
                }
                else
                {
                    __ShowContextMenu(mDelayedObjects);
                    __SyncControlPointsOfSelectedObjects(false);
                }
                mDelayedObjects = null;
            }

            // Every release returns to idle and drops the drag snapshot and pending candidates.
            mStage = __Stage.PlaceStart;
            mDragObjects = null;
            mDelayedObjects = null;
        }

        private void __SyncControlPointsOfSelectedObjects(bool removeUnusedControlPoints)
        {
            __AddControlPointsOfSelectedObjects();
            if (removeUnusedControlPoints)
            {
                __RemoveUnusedControlPoints();
            }
        }
        /// <summary>
        /// Control point paired with the location it had when the drag began; drag targets are
        /// computed from this origin.
        /// </summary>
        private struct __DragPoint
        {
            public PointD Origin { get; set; }
            public cDrawingControlPoint ControlPoint { get; set; }

            public __DragPoint(cDrawingControlPoint controlPoint, PointD origin)
            {
                ControlPoint = controlPoint;
                Origin = origin;
            }
        }
    }
}
