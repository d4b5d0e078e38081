/*
 * A WinForms control that keeps an ordered list of drawing objects and paints them over an
 * optional background photo and grid, with drawing Y mirrored about Center so it grows upward. The
 * object collection it exposes is built over this control, whose explicit IItemCollection members
 * keep each object's Drawing and Index in step. Selection changes reported by objects and handles
 * come back through the Perform methods and are batched by BeginUpdate/EndUpdate into one
 * SelectionChanged. Left mouse input goes to TemporaryTool when set, else to Tool. A right drag
 * pans and the wheel zooms about the cursor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    /// <summary>
    /// The drawing canvas: holds the drawing objects, shows them at the current zoom (drawing Y
    /// grows upward, see cDrawingPaintArgs), keeps the selection and the active control points,
    /// passes left mouse input to the current tool and snaps points for the tools.
    /// </summary>
    public class cDrawing : Control, IItemCollection<cDrawingObject>
    {
        #region events

        public delegate void BeforeDataChangedHandler();
        public delegate void AfterDataChangedHandler();

        /// <summary>
        /// Raised before a change of the drawing data, so a listener can take an undo snapshot.
        /// </summary>
        public event BeforeDataChangedHandler BeforeDataChangedEvent;
        /// <summary>
        /// Raised once the change is complete, pairing with BeforeDataChangedEvent.
        /// </summary>
        public event AfterDataChangedHandler AfterDataChangedEvent;
        public event EventHandler SelectionChanged;
        public event EventHandler SnappingTypeChanged;
        /// <summary>
        /// Raised on Escape, after the current tools are cancelled.
        /// </summary>
        public event EventHandler ResetActiveTool;

        #endregion

        #region fields

        /// <summary>
        /// Bounds applied by every zoom path, so ScaleFactor = 250 stores 100.
        /// </summary>
        const double MinScaleFactor = 0.01;
        const double MaxScaleFactor = 100;
        /// <summary>
        /// Each ZoomIn or wheel notch multiplies the scale by this, so two steps from 1.0 give
        /// 1.44.
        /// </summary>
        const double ZoomStep = 1.2;
        const int ControlPointSize = 9;
        /// <summary>
        /// Side in pixels of the square drawn around the active snap point.
        /// </summary>
        const int SnapMarkSize = 8;

        /// <summary>
        /// Paint order and collection order: a later object is painted over an earlier one, and
        /// mObjects[i].Index is kept equal to i.
        /// </summary>
        private readonly List<cDrawingObject> mObjects = new List<cDrawingObject>();
        private readonly cDrawingObjectCollection mDrawingObjects;
        /// <summary>
        /// Handles shown on screen. A handle's Selected flag lives on the handle itself and only
        /// counts while it is in this list.
        /// </summary>
        private readonly List<cDrawingControlPoint> mActiveControlPoints = new List<cDrawingControlPoint>();

        /// <summary>
        /// The drawing point shown at the middle of the client area. Together with mScaleFactor it
        /// fixes the whole view.
        /// </summary>
        private PointD mCenter = PointD.Empty;
        private double mScaleFactor = 1.0;
        private double mDimensionScaleFactor = 1.0;

        private cDrawingToolBase mTool;
        private cDrawingToolBase mTemporaryTool;
        private cSnappedPoint mActiveSnapPoint = cSnappedPoint.Empty;
        /// <summary>
        /// Typed object because either a drawing object or a control point can be highlighted. It
        /// is compared by reference when painting.
        /// </summary>
        private object mHighlightedObject;

        /// <summary>
        /// The block and connector of a link still being drawn. ClearActiveConnection uses them to
        /// undo the started connection.
        /// </summary>
        private cDrawingBlock mActiveConnectionBlock;
        private Connector mActiveConnector;

        /// <summary>
        /// Nesting depth of BeginUpdate. While it is above zero, selection changes only set
        /// mSelectionChangedPending.
        /// </summary>
        private int mUpdateCount;
        private bool mSelectionChangedPending;

        private bool mShowGrid;
        private SnapType mSnappingType = SnapType.None;

        private Image mBackgroundImage;
        private PointD mBackgroundImageLocation = PointD.Empty;
        private PointD mBackgroundImageSize = PointD.Empty;
        private double mBackgroundImageTransparency = 0.5;
        private bool mBackgroundImageGrayscaleMode;

        private Color mSelectionColor = Color.DarkOrange;
        private Color mHighlightColor = Color.DodgerBlue;
        private Pen mSelectionPen;
        private SolidBrush mSelectionBrush;
        private Pen mHighlightPen;
        private SolidBrush mHighlightBrush;
        /// <summary>
        /// Pen and brush caches keyed by color, handed to cDrawingPaintArgs on each paint and
        /// disposed with the control.
        /// </summary>
        private readonly Dictionary<Color, SolidBrush> mBrushSet = new Dictionary<Color, SolidBrush>();
        private readonly Dictionary<Color, Pen> mPenSet = new Dictionary<Color, Pen>();
        private Image mControlPointImageNormal;
        private Image mControlPointImageSelected;
        private Image mControlPointImageHighlighted;

        /// <summary>
        /// Right-button pan state. mPanPrevLocation is the last mouse position in client pixels.
        /// </summary>
        private bool mPanStarted;
        private Point mPanPrevLocation;

        #endregion

        public cDrawing()
        {
            // Double buffering with all painting in WM_PAINT avoids flicker on redraw. Selectable
            // lets the control take focus, so Escape and Delete reach OnKeyDown.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
            mDrawingObjects = new cDrawingObjectCollection(this);
            // Creates the selection pen and brush before the first paint. On this first call there
            // is nothing old to dispose.
            __UpdateSelectionTools();
            mHighlightPen = new Pen(mHighlightColor);
            mHighlightBrush = new SolidBrush(mHighlightColor);
            mControlPointImageNormal = Properties.Resources.ControlPointNormal;
            mControlPointImageSelected = Properties.Resources.ControlPointSelected;
            mControlPointImageHighlighted = Properties.Resources.ControlPointHighlighted;
        }

        #region coordinates and zoom

        /// <summary>
        /// Screen pixels per drawing unit.
        /// </summary>
        [DefaultValue(1.0)]
        public double ScaleFactor
        {
            get { return mScaleFactor; }
            set
            {
                // The value is clamped first, and an unchanged result skips the repaint.
                double v = Math.Max(MinScaleFactor, Math.Min(MaxScaleFactor, value));
                if (v == mScaleFactor)
                    return;
                mScaleFactor = v;
                Invalidate();
            }
        }

        /// <summary>
        /// Drawing point shown at the middle of the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointD Center
        {
            get { return mCenter; }
            set
            {
                if (mCenter == value)
                    return;
                mCenter = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Scale of dimension values: a measured length is multiplied by it.
        /// </summary>
        [DefaultValue(1.0)]
        public double DimensionScaleFactor
        {
            get { return mDimensionScaleFactor; }
            set
            {
                if (mDimensionScaleFactor == value)
                    return;
                mDimensionScaleFactor = value;
                // Every object is told of the new scale before the repaint.
                foreach (var obj in mObjects)
                    obj.PerformDrawingDimensionScaleFactorChanged();
                Invalidate();
            }
        }

        /// <summary>
        /// Largest distance in screen pixels at which a click still hits an object or a handle.
        /// </summary>
        [DefaultValue(5)]
        public int ClickDistanceThreashold { get; set; } = 5;

        private PointD __ScreenSize { get { return new PointD(ClientSize.Width, ClientSize.Height); } }

        private PointD __ScreenToDrawing(PointD screen)
        {
            PointD size = __ScreenSize;
            // Inverse of __DrawingToScreen. With a 200x100 client, Center (10, 20) and scale 2,
            // screen (150, 25) gives X = (150 - 100) / 2 + 10 = 35 and Y = 20 - (25 - 50) / 2 =
            // 32.5.
            return new PointD((screen.X - size.X / 2) / mScaleFactor + mCenter.X, mCenter.Y - (screen.Y - size.Y / 2) / mScaleFactor);
        }

        private PointD __DrawingToScreen(PointD drawing)
        {
            PointD size = __ScreenSize;
            // Taking the same view, drawing (35, 32.5) maps to X = (35 - 10) * 2 + 100 = 150 and Y
            // = (20 - 32.5) * 2 + 50 = 25, so a point higher in the drawing sits higher on screen.
            return new PointD((drawing.X - mCenter.X) * mScaleFactor + size.X / 2, (mCenter.Y - drawing.Y) * mScaleFactor + size.Y / 2);
        }

        public PointD GetDrawingLocationAtControlLocation(Point controlLocation)
        {
            return __ScreenToDrawing(new PointD(controlLocation));
        }

        /// <summary>
        /// Shows the whole rectangle (either corner order) as large as the control allows. A
        /// rectangle of zero size only moves the center onto it.
        /// </summary>
        public void ZoomToRect(RectangleD rect)
        {
            double x1 = rect.X, x2 = rect.X + rect.Width;
            double y1 = rect.Y, y2 = rect.Y + rect.Height;
            // Normalising the corners lets a rectangle with negative Width or Height fit the same
            // way as its positive twin.
            Utils.SwapMinMax(ref x1, ref x2);
            Utils.SwapMinMax(ref y1, ref y2);
            double w = x2 - x1, h = y2 - y1;
            mCenter = new PointD((x1 + x2) / 2, (y1 + y2) / 2);
            PointD size = __ScreenSize;
            // The zoom is kept when the control has no area or the rectangle is a point. The
            // tolerance 1e-9 treats near-zero sides as zero.
            if (size.X > 0 && size.Y > 0 && (w > 1e-9 || h > 1e-9))
            {
                // A zero side places no limit on the zoom: MaxValue lets the other axis decide. A
                // 100x50 rectangle in a 400x300 client gives zx = 4 and zy = 6, so the scale
                // becomes 4.
                double zx = w > 1e-9 ? size.X / w : double.MaxValue;
                double zy = h > 1e-9 ? size.Y / h : double.MaxValue;
                // Set directly rather than through ScaleFactor, so the single Invalidate below
                // covers both the center and the scale change.
                mScaleFactor = Math.Max(MinScaleFactor, Math.Min(MaxScaleFactor, Math.Min(zx, zy)));
            }
            Invalidate();
        }

        /// <summary>
        /// Fits the bounds of all objects with a 10% margin; with no objects the origin is centered
        /// and the zoom kept.
        /// </summary>
        public void ZoomToAll()
        {
            if (mObjects.Count == 0)
            {
                // Goes through the Center setter, which repaints only when the center actually
                // moves.
                Center = PointD.Empty;
                return;
            }
            var bc = new BoundsCalculator();
            foreach (var obj in mObjects)
                bc.Add(obj.Bounds);
            RectangleD r = bc.Result;
            // grown by 1/0.9 around its middle, so the objects take 90% of the view
            PointD grow = r.Size * (1 / 0.9 - 1) / 2;
            ZoomToRect(new RectangleD(r.Location - grow, r.Size + grow * 2));
        }

        /// <summary>
        /// Back to the default zoom (Constants.DefaultScalingFactor), keeping the center.
        /// </summary>
        public void Zoom_x100()
        {
            ScaleFactor = Constants.DefaultScalingFactor;
        }

        public void ZoomIn()
        {
            // Goes through the ScaleFactor setter, so the MinScaleFactor/MaxScaleFactor bounds
            // apply.
            ScaleFactor = mScaleFactor * ZoomStep;
        }

        public void ZoomOut()
        {
            ScaleFactor = mScaleFactor / ZoomStep;
        }

        /// <summary>
        /// Zooms keeping the drawing point under the control location in place.
        /// </summary>
        private void __ZoomAtControlLocation(Point controlLocation, double scaleFactor)
        {
            // The drawing point under the cursor is measured before and after the scale change.
            // Shifting the center by the difference puts that point back under the cursor.
            PointD before = __ScreenToDrawing(new PointD(controlLocation));
            mScaleFactor = Math.Max(MinScaleFactor, Math.Min(MaxScaleFactor, scaleFactor));
            PointD after = __ScreenToDrawing(new PointD(controlLocation));
            mCenter += before - after;
            Invalidate();
        }

        #endregion

        #region objects and selection

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public cDrawingObjectCollection DrawingObjects { get { return mDrawingObjects; } }

        public cDrawingObject[] GetSelectedDrawingObjects()
        {
            // Returned in paint order, since mObjects is filtered in place.
            return mObjects.Where(o => o.Selected).ToArray();
        }

        public cDrawingBlock[] GetSelectedDrawingBlocks()
        {
            return mObjects.OfType<cDrawingBlock>().Where(o => o.Selected).ToArray();
        }

        public cDrawingControlPoint[] GetSelectedControlPoints()
        {
            return mActiveControlPoints.Where(cp => cp.Selected).ToArray();
        }

        public void ClearSelection()
        {
            // Batching makes clearing many flags raise SelectionChanged at most once, at
            // EndUpdate.
            BeginUpdate();
            try
            {
                foreach (var obj in mObjects)
                    obj.Selected = false;
                // Iterates a copy so that the loop survives a Selected change that alters
                // mActiveControlPoints. Handles stay shown and are only unselected.
                foreach (var cp in mActiveControlPoints.ToArray())
                    cp.Selected = false;
            }
            finally
            {
                EndUpdate();
            }
        }

        public void SelectAll()
        {
            BeginUpdate();
            try
            {
                foreach (var obj in mObjects)
                {
                    obj.Selected = true;
                    // Every object's handles are shown too. The handles themselves are not marked
                    // selected.
                    AddActiveControlPoints(obj.GetControlPoints());
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Deletes the selected objects, together with the links drawn to a deleted block, and
        /// takes them out of the logic model. One undo step.
        /// </summary>
        public void DeleteSelected()
        {
            var toDelete = new List<cDrawingObject>(GetSelectedDrawingObjects());
            if (toDelete.Count == 0)
                return;
            // A snapshot is taken because toDelete grows inside the loop. Only links whose From or
            // To connector belongs to a deleted block are added.
            foreach (var block in toDelete.OfType<cDrawingBlock>().ToArray())
            {
                foreach (var line in mObjects.OfType<cDrawingLineForBlock>())
                {
                    if (!toDelete.Contains(line) && (block.ConnectorList.Contains(line.From) || block.ConnectorList.Contains(line.To)))
                        toDelete.Add(line);
                }
            }

            // Raised before any change, so an undo snapshot sees the old state. The after event
            // follows EndUpdate, once SelectionChanged has already been raised.
            EmitBeforeDataChangedEvent();
            BeginUpdate();
            try
            {
                foreach (var obj in toDelete)
                {
                    var line = obj as cDrawingLineForBlock;
                    if (line != null)
                    {
                        // A link's connectors are removed from every block, so the surviving block
                        // at the other end also loses its connector.
                        foreach (var block in mObjects.OfType<cDrawingBlock>())
                        {
                            if (line.From != null) block.RemoveConnector(line.From);
                            if (line.To != null) block.RemoveConnector(line.To);
                        }
                        if (line.Link != null)
                            Logic?.RemoveLink(line.Link);
                    }
                    var blk = obj as cDrawingBlock;
                    if (blk != null && blk.Entity != null)
                        Logic?.RemoveEntity(blk.Entity);
                    // Flags a selection change that EndUpdate raises once for the whole deletion.
                    if (obj.Selected)
                        mSelectionChangedPending = true;
                    mDrawingObjects.Remove(obj);
                }
            }
            finally
            {
                EndUpdate();
            }
            EmitAfterDataChangedEvent();
        }

        /// <summary>
        /// An object or control point drawn highlighted (null for none).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object HighlightedObject
        {
            get { return mHighlightedObject; }
            set
            {
                // Reference comparison. Setting the same object again does not repaint.
                if (mHighlightedObject == value)
                    return;
                mHighlightedObject = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Shows the handles; a handle already shown is not added twice.
        /// </summary>
        public void AddActiveControlPoints(IEnumerable<cDrawingControlPoint> points)
        {
            if (points == null)
                return;
            foreach (var cp in points)
            {
                // Null handles and handles already shown are skipped. Each check is a linear
                // search over the shown handles.
                if (cp != null && !mActiveControlPoints.Contains(cp))
                    mActiveControlPoints.Add(cp);
            }
            Invalidate();
        }

        /// <summary>
        /// Hides the handles; a hidden handle is no longer selected.
        /// </summary>
        public void RemoveActiveControlPoints(IEnumerable<cDrawingControlPoint> points)
        {
            if (points == null)
                return;
            BeginUpdate();
            try
            {
                // A copy is taken so that a sequence built over mActiveControlPoints itself can be
                // passed in. A handle that was not shown keeps its Selected flag.
                foreach (var cp in points.ToArray())
                {
                    if (mActiveControlPoints.Remove(cp))
                        cp.Selected = false;
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Hides all handles of the given objects.
        /// </summary>
        public void RemoveActiveControlPoints(IEnumerable<cDrawingObject> objects)
        {
            if (objects == null)
                return;
            // A set of owners makes the per-handle owner check cheap when many objects are passed.
            var owners = new HashSet<cDrawingObject>(objects);
            RemoveActiveControlPoints(mActiveControlPoints.Where(cp => owners.Contains(cp.Owner)).ToArray());
        }

        public cDrawingControlPoint[] GetActiveControlPoints()
        {
            return mActiveControlPoints.ToArray();
        }

        public cDrawingObject[] GetObjectsWithActiveControlPoints()
        {
            // Owners come back in the order of their first handle. Handles without an owner are
            // ignored.
            return mActiveControlPoints.Select(cp => cp.Owner).Where(o => o != null).Distinct().ToArray();
        }

        /// <summary>
        /// Holds SelectionChanged back until the matching EndUpdate, so a batch of changes raises
        /// it once.
        /// </summary>
        public void BeginUpdate()
        {
            mUpdateCount++;
        }

        public void EndUpdate()
        {
            // An unmatched EndUpdate does not push the count below zero. At zero it still flushes
            // and repaints.
            if (mUpdateCount > 0)
                mUpdateCount--;
            if (mUpdateCount == 0)
            {
                // With nested calls, for example Begin, Begin, a change, End, End, only the last
                // End raises SelectionChanged, and it does so once.
                if (mSelectionChangedPending)
                {
                    mSelectionChangedPending = false;
                    OnSelectionChanged(EventArgs.Empty);
                }
                Invalidate();
            }
        }

        public void PerformDrawingObjectChanged(cDrawingObject obj)
        {
            // Any object change only needs a repaint. No state here depends on object contents.
            Invalidate();
        }

        public void PerformDrawingObjectSelectedChanged(cDrawingObject obj)
        {
            __SelectionChanged();
        }

        public void PerformControlPointSelectedChanged(cDrawingControlPoint cp)
        {
            __SelectionChanged();
        }

        private void __SelectionChanged()
        {
            // Inside a batch the event is deferred; otherwise it is raised at once. Either way the
            // control repaints.
            if (mUpdateCount > 0)
                mSelectionChangedPending = true;
            else
                OnSelectionChanged(EventArgs.Empty);
            Invalidate();
        }

        protected virtual void OnSelectionChanged(EventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        #endregion

        #region IItemCollection<cDrawingObject>

        string IItemCollection<cDrawingObject>.ItemName { get { return "drawing object"; } }

        int IItemCollection<cDrawingObject>.Count { get { return mObjects.Count; } }

        void IItemCollection<cDrawingObject>.RemoveRange(int index, int count)
        {
            // The removed objects are copied out before the list changes, so they can be cleaned
            // up afterwards.
            var removed = mObjects.GetRange(index, count);
            mObjects.RemoveRange(index, count);
            // Their handles are hidden and unselected first, so no handle of a removed object is
            // painted or hit.
            RemoveActiveControlPoints(removed);
            foreach (var obj in removed)
            {
                if (obj.Selected)
                    mSelectionChangedPending = true;
                // References to a removed object held for painting and snapping are dropped, so it
                // is not drawn or snapped to again.
                if (mHighlightedObject == obj)
                    mHighlightedObject = null;
                if (mActiveSnapPoint.SnapObject == obj)
                    mActiveSnapPoint = cSnappedPoint.Empty;
                // A removed object is detached: it has no Drawing and Index -1.
                obj.Drawing = null;
                obj.Index = -1;
            }
            // Objects after the gap shift down. Removing two at index 1 from A, B, C, D leaves A,
            // D, and D's Index changes from 3 to 1.
            __UpdateIndicesFrom(index);
            // Outside a batch the change is raised now. Inside DeleteSelected the pending flag
            // waits for EndUpdate.
            __FlushSelectionChanged();
            Invalidate();
        }

        void IItemCollection<cDrawingObject>.InsertRange(int index, cDrawingObject[] items)
        {
            mObjects.InsertRange(index, items);
            foreach (var obj in items)
            {
                obj.Drawing = this;
                // An object that is inserted already selected counts as a selection change.
                if (obj.Selected)
                    mSelectionChangedPending = true;
            }
            // Indices are renumbered from the insertion point, since every later object has moved
            // up.
            __UpdateIndicesFrom(index);
            __FlushSelectionChanged();
            Invalidate();
        }

        void IItemCollection<cDrawingObject>.SetValue(int index, cDrawingObject value)
        {
            // Replacement runs the full remove and insert cleanup. Outside a batch, a selected old
            // object and a selected new object each raise SelectionChanged.
            IItemCollection<cDrawingObject> self = this;
            self.RemoveRange(index, 1);
            self.InsertRange(index, new[] { value });
        }

        cDrawingObject IItemCollection<cDrawingObject>.GetValue(int index)
        {
            // An index out of range throws from the List indexer.
            return mObjects[index];
        }

        int IItemCollection<cDrawingObject>.IndexOf(cDrawingObject item)
        {
            return mObjects.IndexOf(item);
        }

        private void __UpdateIndicesFrom(int index)
        {
            for (int i = index; i < mObjects.Count; i++)
                mObjects[i].Index = i;
        }

        private void __FlushSelectionChanged()
        {
            if (mUpdateCount == 0 && mSelectionChangedPending)
            {
                mSelectionChangedPending = false;
                OnSelectionChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region tools

        /// <summary>
        /// The tool that gets the mouse input when no temporary tool is set.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public cDrawingToolBase Tool
        {
            get { return mTool; }
            set
            {
                if (mTool == value)
                    return;
                mTool = value;
                // The marker belonged to the previous tool's snapping, so it is cleared.
                mActiveSnapPoint = cSnappedPoint.Empty;
                // The cursor follows the active tool, so a temporary tool's cursor stays while it
                // is set.
                __UpdateCursor();
                Invalidate();
            }
        }

        /// <summary>
        /// A tool used in place of Tool until it reports Done (for example a zoom rectangle), then
        /// dropped.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public cDrawingToolBase TemporaryTool
        {
            get { return mTemporaryTool; }
            set
            {
                if (mTemporaryTool == value)
                    return;
                // The old tool is unhooked so that it finishing later cannot clear its
                // replacement.
                if (mTemporaryTool != null)
                    mTemporaryTool.Done -= __TemporaryTool_Done;
                mTemporaryTool = value;
                if (mTemporaryTool != null)
                    mTemporaryTool.Done += __TemporaryTool_Done;
                mActiveSnapPoint = cSnappedPoint.Empty;
                __UpdateCursor();
                Invalidate();
            }
        }

        private void __TemporaryTool_Done(object sender, EventArgs e)
        {
            // The sender check ignores a Done event from any tool that is no longer the temporary
            // one.
            if (sender == mTemporaryTool)
                TemporaryTool = null;
        }

        /// <summary>
        /// A temporary tool takes precedence over Tool for input and for the cursor.
        /// </summary>
        private cDrawingToolBase __ActiveTool { get { return mTemporaryTool ?? mTool; } }

        private void __UpdateCursor()
        {
            var tool = __ActiveTool;
            Cursor = tool == null ? Cursors.Default : tool.Cursor;
        }

        /// <summary>
        /// Point the last snapping found; drawn as a marker while its snap type is not None.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public cSnappedPoint ActiveSnapPoint
        {
            get { return mActiveSnapPoint; }
            set
            {
                // No equality check: every assignment repaints, including assigning Empty.
                mActiveSnapPoint = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Marks the connector just added to the block where a link being drawn starts.
        /// </summary>
        public void SetActiveConnection(cDrawingBlock block, Connector connector)
        {
            mActiveConnectionBlock = block;
            mActiveConnector = connector;
            Invalidate();
        }

        /// <summary>
        /// The link was finished: its start connector stays on the block.
        /// </summary>
        public void ResetActiveConnection()
        {
            mActiveConnectionBlock = null;
            mActiveConnector = null;
            Invalidate();
        }

        /// <summary>
        /// The link was abandoned: its start connector is taken off the block.
        /// </summary>
        public void ClearActiveConnection()
        {
            // Only a connection started with SetActiveConnection is undone. Without one, this only
            // resets the state.
            if (mActiveConnectionBlock != null && mActiveConnector != null)
                mActiveConnectionBlock.RemoveConnector(mActiveConnector);
            ResetActiveConnection();
        }

        [Browsable(false)]
        [DefaultValue(null)]
        public CALLEREX.Logic Logic { get; set; }

        #endregion

        #region grid and snapping

        public void ShowGrid(bool show)
        {
            // Repaints only on an actual change.
            if (mShowGrid == show)
                return;
            mShowGrid = show;
            Invalidate();
        }

        /// <summary>
        /// While on, blocks are placed and moved to multiples of GridCellSize.
        /// </summary>
        public void SnapToGrid(bool enable)
        {
            SnapToGridEn = enable;
        }

        [Browsable(false)]
        public bool SnapToGridEn { get; private set; }

        [DefaultValue(10)]
        public int GridCellSize { get; set; } = Constants.DefaultGridCellSize;

        public void ArrangeBlocksOnGrid()
        {
            // With no blocks, nothing changes and no undo events are raised.
            var blocks = mObjects.OfType<cDrawingBlock>().ToArray();
            if (blocks.Length == 0)
                return;
            // The whole arrangement is one undo step, bracketed by the before and after events.
            EmitBeforeDataChangedEvent();
            foreach (var b in blocks)
                b.ArrangeOnGrid();
            Invalidate();
            EmitAfterDataChangedEvent();
        }

        [DefaultValue(SnapType.None)]
        public SnapType SnappingType
        {
            get { return mSnappingType; }
            set
            {
                if (mSnappingType == value)
                    return;
                mSnappingType = value;
                // Listeners hear only of real changes.
                SnappingTypeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Snapping reach in screen pixels.
        /// </summary>
        [DefaultValue(7.0)]
        public double SnappingDistance { get; set; } = 7;

        public Color SnapPointColor { get; set; } = Color.DarkOrange;

        /// <summary>
        /// Finds the nearest snap point of the kinds in SnappingType within SnappingDistance, among
        /// the objects the filter accepts. Perpendicular snapping needs the origin point. Without a
        /// hit the location itself comes back with SnapType.None.
        /// </summary>
        public cSnappedPoint SnapPointIfPossible(PointD location, PointD originPoint, bool useOriginPoint,
            Func<cDrawingObject, bool> filter, ConnectionType connectionType = ConnectionType.None)
        {
            // SnappingDistance is in pixels and converted to drawing units: 7 px at scale 2 is a
            // reach of 3.5 units.
            double distance = SnappingDistance / mScaleFactor;
            // A null filter lets every object take part.
            var objects = mObjects.Where(o => filter == null || filter(o)).ToArray();
            var selectors = new List<cDrawingSnapSelector>();

            if ((mSnappingType & SnapType.End) != 0)
            {
                var s = new cDrawingSnapSelectorWithoutNormal(SnapType.End, location, distance);
                foreach (var o in objects) o.SelectSnapPoint_End(s);
                selectors.Add(s);
            }
            if ((mSnappingType & SnapType.Mid) != 0)
            {
                var s = new cDrawingSnapSelectorWithoutNormal(SnapType.Mid, location, distance);
                foreach (var o in objects) o.SelectSnapPoint_Mid(s);
                selectors.Add(s);
            }
            if ((mSnappingType & SnapType.Center) != 0)
            {
                var s = new cDrawingSnapSelectorCenter(location, distance);
                foreach (var o in objects) o.SelectSnapPoint_Center(s);
                selectors.Add(s);
            }
            if ((mSnappingType & SnapType.Quad) != 0)
            {
                var s = new cDrawingSnapSelectorWithoutNormal(SnapType.Quad, location, distance);
                foreach (var o in objects) o.SelectSnapPoint_Quad(s);
                selectors.Add(s);
            }
            if ((mSnappingType & SnapType.Inp_out) != 0)
            {
                var s = new cDrawingSnapSelectorInpOut(location, distance, connectionType);
                foreach (var o in objects) o.SelectSnapPoint_InpOut(s);
                selectors.Add(s);
            }
            // Perpendicular snapping is skipped when there is no origin point, even while it is
            // enabled.
            if ((mSnappingType & SnapType.Perp) != 0 && useOriginPoint)
            {
                var s = new cDrawingSnapSelectorPerp(originPoint, location, distance);
                foreach (var o in objects) o.SelectSnapPoint_Perp(s);
                selectors.Add(s);
            }
            if ((mSnappingType & SnapType.Near) != 0)
            {
                var s = new cDrawingSnapSelectorNear(location, distance);
                foreach (var o in objects) o.SelectSnapPoint_Near(s);
                selectors.Add(s);
            }

            // the closest hit wins; on equal distance the kind listed first above
            cDrawingSnapSelector best = null;
            foreach (var s in selectors)
            {
                // The comparison is strict. With End at 2.0 and Near at 1.5, Near wins. With both
                // at 1.5, End is kept.
                if (s.Found && (best == null || s.FoundDistance < best.FoundDistance))
                    best = s;
            }
            return best == null ? new cSnappedPoint(location, SnapType.None, null) : best.Result;
        }

        #endregion

        #region background image

        /// <summary>
        /// Drawn at BackgroundImageLocation (its top left corner, in drawing units) stretched to
        /// BackgroundImageSize. Not disposed by the control.
        /// </summary>
        [DefaultValue(null)]
        public override Image BackgroundImage
        {
            get { return mBackgroundImage; }
            set
            {
                // Reference comparison. The control neither copies nor disposes the image.
                if (mBackgroundImage == value)
                    return;
                mBackgroundImage = value;
                Invalidate();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointD BackgroundImageLocation
        {
            get { return mBackgroundImageLocation; }
            // No equality check: each assignment repaints.
            set { mBackgroundImageLocation = value; Invalidate(); }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointD BackgroundImageSize
        {
            get { return mBackgroundImageSize; }
            set { mBackgroundImageSize = value; Invalidate(); }
        }

        /// <summary>
        /// 0 draws the image opaque, 1 leaves it invisible.
        /// </summary>
        [DefaultValue(0.5)]
        public double BackgroundImageTransparency
        {
            get { return mBackgroundImageTransparency; }
            // Clamped to the range 0 to 1, so 1.3 becomes 1.
            set { mBackgroundImageTransparency = Math.Max(0, Math.Min(1, value)); Invalidate(); }
        }

        [DefaultValue(false)]
        public bool BackgroundImageGrayscaleMode
        {
            get { return mBackgroundImageGrayscaleMode; }
            set { mBackgroundImageGrayscaleMode = value; Invalidate(); }
        }

        #endregion

        #region painting

        public Color SelectionColor
        {
            get { return mSelectionColor; }
            set
            {
                if (mSelectionColor == value)
                    return;
                mSelectionColor = value;
                __UpdateSelectionTools();
                Invalidate();
            }
        }

        private void __UpdateSelectionTools()
        {
            // The old pen and brush are disposed before new ones of the current color replace
            // them.
            mSelectionPen?.Dispose();
            mSelectionBrush?.Dispose();
            mSelectionPen = new Pen(mSelectionColor);
            mSelectionBrush = new SolidBrush(mSelectionColor);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The background is only cleared here. The photo is drawn in OnPaint at drawing
            // coordinates, so it follows pan and zoom.
            e.Graphics.Clear(BackColor);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Built afresh on every paint from the current center, scale and client size, so
            // objects map points the same way as this control.
            var args = new cDrawingPaintArgs(e.Graphics, mCenter, mScaleFactor, __ScreenSize,
                mBrushSet, mPenSet, mSelectionPen, mSelectionBrush, mHighlightPen, mHighlightBrush,
                mControlPointImageNormal, mControlPointImageSelected, mControlPointImageHighlighted, ControlPointSize);

            __DrawBackgroundImage(args);
            if (mShowGrid)
                __DrawGrid(args);

            foreach (var obj in mObjects)
            {
                // Flags are set per object, then reset below so that handles and tools draw
                // without them.
                args.Selected = obj.Selected;
                args.Highlighted = obj == mHighlightedObject;
                obj.Draw(args);
            }
            args.Selected = false;
            args.Highlighted = false;

            // Handles are painted after all objects, so they stay on top.
            foreach (var cp in mActiveControlPoints)
                args.DrawControlPoint(cp.Location, cp.Selected, cp == mHighlightedObject);

            mTool?.Draw(args);
            // Both tools draw. The temporary tool is skipped when it is the same instance as Tool,
            // so it is not drawn twice.
            if (mTemporaryTool != null && mTemporaryTool != mTool)
                mTemporaryTool.Draw(args);

            if (mActiveSnapPoint.SnapType != SnapType.None)
            {
                PointF p = args.DrawingToScreen(mActiveSnapPoint.Point).ToPointF();
                // SnapMarkSize / 2 is integer division, 4, so the 8-pixel square is centred on the
                // snapped point.
                e.Graphics.DrawRectangle(args.GetSolidPen(SnapPointColor), p.X - SnapMarkSize / 2, p.Y - SnapMarkSize / 2, SnapMarkSize, SnapMarkSize);
            }

            // Raising Paint last lets subscribers draw over everything else.
            base.OnPaint(e);
        }

        private void __DrawBackgroundImage(cDrawingPaintArgs args)
        {
            // A fully transparent image is not drawn at all.
            if (mBackgroundImage == null || mBackgroundImageTransparency >= 1)
                return;
            PointF p1 = args.DrawingToScreen(mBackgroundImageLocation).ToPointF();
            // The image runs right and down from its top-left corner in drawing units. Location
            // (0, 100) with size (200, 100) spans drawing Y 100 down to 0.
            PointF p2 = args.DrawingToScreen(mBackgroundImageLocation + new PointD(mBackgroundImageSize.X, -mBackgroundImageSize.Y)).ToPointF();
            // Normalised because the mapped corners may come in either order.
            var dest = RectangleF.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
            // Images smaller than a pixel on screen are skipped.
            if (dest.Width < 1 || dest.Height < 1)
                return;

            float a = (float)(1 - mBackgroundImageTransparency);
            ColorMatrix cm;
            if (mBackgroundImageGrayscaleMode)
            {
                // Each input channel adds its luma weight (0.299 red, 0.587 green, 0.114 blue) to
                // all three outputs, giving gray. Alpha is scaled by a.
                cm = new ColorMatrix(new float[][]
                {
                    new float[] { 0.299f, 0.299f, 0.299f, 0, 0 },
                    new float[] { 0.587f, 0.587f, 0.587f, 0, 0 },
                    new float[] { 0.114f, 0.114f, 0.114f, 0, 0 },
                    new float[] { 0, 0, 0, a, 0 },
                    new float[] { 0, 0, 0, 0, 1 },
                });
            }
            else
            {
                cm = new ColorMatrix();
                // An identity matrix except for alpha, so colors are unchanged and opacity becomes
                // 1 - transparency.
                cm.Matrix33 = a;
            }
            using (var ia = new ImageAttributes())
            {
                ia.SetColorMatrix(cm);
                // Upper-left, upper-right and lower-left corners, the three points this DrawImage
                // overload needs.
                var destPoints = new[] { dest.Location, new PointF(dest.Right, dest.Top), new PointF(dest.Left, dest.Bottom) };
                args.Graphics.DrawImage(mBackgroundImage, destPoints,
                    new RectangleF(0, 0, mBackgroundImage.Width, mBackgroundImage.Height), GraphicsUnit.Pixel, ia);
            }
        }

        /// <summary>
        /// Grid lines every GridCellSize units; when they come closer than
        /// Constants.MinGridSizeForDisplaying pixels, every GridRescalingFactor-th line is drawn
        /// instead, up to GridRescaleAttemptsCount times, after which no grid is drawn.
        /// </summary>
        private void __DrawGrid(cDrawingPaintArgs args)
        {
            // A zero or negative cell size would never end the loops below, so no grid is drawn.
            if (GridCellSize <= 0)
                return;
            double cell = GridCellSize;
            int attempts = 0;
            // Each pass multiplies the cell by GridRescalingFactor until one cell is at least
            // MinGridSizeForDisplaying pixels wide or the attempts run out.
            while (cell * mScaleFactor < Constants.MinGridSizeForDisplaying)
            {
                if (++attempts > Constants.GridRescaleAttemptsCount)
                    return;
                cell *= Constants.GridRescalingFactor;
            }

            // Because Y is flipped, the client's top-left corner has the largest drawing Y and
            // bottom-right the smallest.
            PointD topLeft = __ScreenToDrawing(PointD.Empty);
            PointD bottomRight = __ScreenToDrawing(__ScreenSize);
            Pen pen = args.GetSolidPen(Color.FromArgb(64, Color.Gray));
            // Lines start at the multiple of cell at or left of the view, so they stay aligned to
            // the drawing origin: a left edge of -23 with cell 10 starts at -30.
            for (double x = Math.Floor(topLeft.X / cell) * cell; x <= bottomRight.X; x += cell)
            {
                float sx = (float)__DrawingToScreen(new PointD(x, 0)).X;
                args.Graphics.DrawLine(pen, sx, 0, sx, ClientSize.Height);
            }
            // Runs from the bottom edge (smaller Y) up to the top edge.
            for (double y = Math.Floor(bottomRight.Y / cell) * cell; y <= topLeft.Y; y += cell)
            {
                float sy = (float)__DrawingToScreen(new PointD(0, y)).Y;
                args.Graphics.DrawLine(pen, 0, sy, ClientSize.Width, sy);
            }
        }

        #endregion

        #region undo notifications

        public void EmitBeforeDataChangedEvent()
        {
            BeforeDataChangedEvent?.Invoke();
        }

        public void EmitAfterDataChangedEvent()
        {
            AfterDataChangedEvent?.Invoke();
        }

        #endregion

        #region input

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus on click lets Escape and Delete reach OnKeyDown.
            if (!Focused)
                Focus();
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // The tool gets both the client pixel location and the drawing location.
                __ActiveTool?.MouseDown(e.Location, GetDrawingLocationAtControlLocation(e.Location));
            }
            else if (e.Button == MouseButtons.Right)
            {
                // The right button only pans. The tools see no press or release from it.
                mPanStarted = true;
                mPanPrevLocation = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (mPanStarted)
            {
                // the drawing follows the cursor; Y is flipped between screen and drawing
                mCenter += new PointD(mPanPrevLocation.X - e.Location.X, e.Location.Y - mPanPrevLocation.Y) / mScaleFactor;
                // Each move is applied relative to the previous one. Dragging 10 px right at scale
                // 2 lowers Center.X by 5, so the drawing follows the cursor.
                mPanPrevLocation = e.Location;
                Invalidate();
            }
            // Tools get every move, with or without a button pressed and also while panning.
            __ActiveTool?.MouseMove(e.Location, GetDrawingLocationAtControlLocation(e.Location));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                __ActiveTool?.MouseUp(e.Location, GetDrawingLocationAtControlLocation(e.Location));
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Releasing the right button ends the pan. Left-button state is left to the tool.
                mPanStarted = false;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Integer division by the scroll delta (usually 120): 240 gives two notches and a
            // factor of 1.44, -120 zooms out one step, and smaller partial deltas are ignored.
            int notches = e.Delta / SystemInformation.MouseWheelScrollDelta;
            if (notches != 0)
                __ZoomAtControlLocation(e.Location, mScaleFactor * Math.Pow(ZoomStep, notches));
        }

        /// <summary>
        /// Escape cancels the temporary and current tools, then raises ResetActiveTool; Delete
        /// deletes the selection.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Keys already handled by a KeyDown subscriber are left alone.
            if (e.Handled)
                return;
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    mTemporaryTool?.Cancel();
                    // Clearing the temporary tool also unhooks its Done event and restores the
                    // cursor of Tool.
                    TemporaryTool = null;
                    mTool?.Cancel();
                    ResetActiveTool?.Invoke(this, EventArgs.Empty);
                    e.Handled = true;
                    break;
                case Keys.Delete:
                    // Goes through the same path as a programmatic delete, so it is one undo step.
                    DeleteSelected();
                    e.Handled = true;
                    break;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mSelectionPen?.Dispose();
                mSelectionBrush?.Dispose();
                mHighlightPen?.Dispose();
                mHighlightBrush?.Dispose();
                // The cached pens and brushes are disposed and the caches emptied, so no disposed
                // object stays in them.
                foreach (var b in mBrushSet.Values) b.Dispose();
                foreach (var p in mPenSet.Values) p.Dispose();
                mBrushSet.Clear();
                mPenSet.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
