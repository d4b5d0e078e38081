/*
 * Shows an image with four draggable corner markers that outline a quadrilateral, and next to each
 * corner a caption and an editable destination coordinate. Corner source locations live in drawing
 * coordinates, where the adopted image spans (0, 0) to its pixel size. mCenter and mScaleFactor
 * map drawing coordinates to control pixels and back. Property setters go through __ChangeProperty
 * to On…Changed handlers, which raise the event, re-place the label fields and repaint. The scaled
 * image is cached and rebuilt lazily in OnPaint. A left press drags a marker or opens a text
 * editor over a value row, a right drag pans, and the wheel zooms about the cursor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing.ImageUnwrap
{
    public partial class cImageUnwrapView : Control
    {
        /// <summary>
        /// Raised by the matching On…Changed handlers before they refresh the layout;
        /// UnwrapPointChanged also fires on every mouse-move step of a corner drag.
        /// </summary>
        public event EventHandler UnwrapPointChanged;
        public event EventHandler ImageChanged;
        public event EventHandler CenterChanged;
        public event EventHandler ScaleFactorChanged;
        public event EventHandler UnwrapPointDragBegin;
        public event EventHandler UnwrapPointDragEnd;
        public event EventHandler FieldWidthChanged;
        public event EventHandler PointSizeChanged;
        public cImageUnwrapView()
        {
            // Double buffering lets the cached bitmap and the overlay be drawn without flicker.
            // ResizeRedraw repaints the whole control on resize, which OnSizeChanged relies on
            // because it does not invalidate itself.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Captions are fixed here; only the value texts change later, in __UpdateFieldValues.
            mPfBottomLeft.Caption.Text = "BottomLeft";
            mPfBottomRight.Caption.Text = "BottomRight";
            mPfTopLeft.Caption.Text = "TopLeft";
            mPfTopRight.Caption.Text = "TopRight";
            // Fills the value texts and computes the field rectangles so the first paint already
            // has laid-out fields.
            __UpdateFieldValues();
            __ReplaceFields();
        }
        public UnwrapPoint TopLeft
        {
            get { return mTopLeft; }
            // An equal value is ignored. Otherwise OnUnwrapPointChanged raises the event,
            // re-places the labels, rewrites the value texts and repaints.
            set { __ChangeProperty(ref mTopLeft, value, OnUnwrapPointChanged); }
        }
        /// <summary>
        /// Designer hooks found by name: the point is written to designer code only when it differs
        /// from Empty, and Reset restores Empty.
        /// </summary>
        private bool ShouldSerializeTopLeft() { return mTopLeft != UnwrapPoint.Empty; }
        private void ResetTopLeft() { mTopLeft = UnwrapPoint.Empty; }

        public UnwrapPoint TopRight
        {
            get { return mTopRight; }
            set { __ChangeProperty(ref mTopRight, value, OnUnwrapPointChanged); }
        }
        private bool ShouldSerializeTopRight() { return mTopRight != UnwrapPoint.Empty; }
        private void ResetTopRight() { mTopRight = UnwrapPoint.Empty; }
        public UnwrapPoint BottomRight
        {
            get { return mBottomRight; }
            set { __ChangeProperty(ref mBottomRight, value, OnUnwrapPointChanged); }
        }
        private bool ShouldSerializeBottomRight() { return mBottomRight != UnwrapPoint.Empty; }
        private void ResetBottomRight() { mBottomRight = UnwrapPoint.Empty; }
        public UnwrapPoint BottomLeft
        {
            get { return mBottomLeft; }
            set { __ChangeProperty(ref mBottomLeft, value, OnUnwrapPointChanged); }
        }
        private bool ShouldSerializeBottomLeft() { return mBottomLeft != UnwrapPoint.Empty; }
        private void ResetBottomLeft() { mBottomLeft = UnwrapPoint.Empty; }
        [DefaultValue(null)]
        public Image Image
        {
            get { return mImage; }
            // A new image is copied into mAdoptedBitmap by OnImageChanged, and drawing uses that
            // copy.
            set { __ChangeProperty(ref mImage, value, OnImageChanged); }
        }
        [DefaultValue(1.0)]
        public double ScaleFactor
        {
            get { return mScaleFactor; }
            set
            {
                // Out-of-range values throw before anything changes; the accepted range is
                // MinScaleFactor to MaxScaleFactor inclusive.
                if (value < cImageUnwrapView.MinScaleFactor || value > MaxScaleFactor)
                    throw new ArgumentOutOfRangeException(nameof(value), __ScaleFactorErrorMessage(nameof(ScaleFactor)));
                __ChangeProperty(ref mScaleFactor, value, OnScaleFactorChanged);
            }
        }
        protected virtual void OnUnwrapPointChanged()
        {
            // The event fires first. Then the labels move to the new corner positions, the value
            // texts refresh and the whole control repaints.
            UnwrapPointChanged?.Invoke(this, EventArgs.Empty);

            __ReplaceFields();
            __UpdateFieldValues();
            Invalidate();
        }
        protected virtual void OnImageChanged()
        {
            ImageChanged?.Invoke(this, EventArgs.Empty);

            __AdoptBitmap();
            Invalidate();
        }
        private void __AdoptBitmap()
        {
            // Any previous copy is released first.
            __Destroy(ref mAdoptedBitmap);
            if (mImage == null)
                return;
            // Copying into a 32-bit RGB bitmap of the same pixel size gives the scaler one fixed
            // format. Using the same rectangle as source and destination in pixel units copies
            // pixel for pixel.
            mAdoptedBitmap = new Bitmap(mImage.Width, mImage.Height, PixelFormat.Format32bppRgb);
            using (Graphics gr = Graphics.FromImage(mAdoptedBitmap))
            {
                var r = new Rectangle(0, 0, mImage.Width, mImage.Height);
                gr.DrawImage(mImage, r, r, GraphicsUnit.Pixel);
            }
            // Marks the scaled cache stale; it is rebuilt on the next paint.
            mUpdateScaledBitmap = true;
        }
        /// <summary>
        /// Fits the image rectangle and all four corner source locations into the control with a 10
        /// % margin. Example: a 1000×500 image with its corners inside, on an 800×600 control,
        /// gives 800/1000·0.9 = 0.72 and 600/500·0.9 = 1.08, so the scale becomes 0.72 and the
        /// center becomes (500, 250).
        /// </summary>
        public void ZoomToAll()
        {
            var b = new __BoundsFinder();
            if (mAdoptedBitmap != null)
            {
                b.Add(0, 0);
                b.Add(mAdoptedBitmap.Width, mAdoptedBitmap.Height);
            }
            b.Add(TopLeft.SourceLocation);
            b.Add(TopRight.SourceLocation);
            b.Add(BottomLeft.SourceLocation);
            b.Add(BottomRight.SourceLocation);
            double w = b.MaxX - b.MinX;
            double h = b.MaxY - b.MinY;
            // A box with no width or no height would divide by nearly zero, for instance with no
            // image and all corners at one spot, so the view is left as it is.
            if (w <= 1E-3 || h <= 1E-3)
                return;

            // Each axis scale is clamped to the allowed range, so the ScaleFactor setter below
            // cannot throw.
            double z1 = Math.Max(cImageUnwrapView.MinScaleFactor, Math.Min(cImageUnwrapView.MaxScaleFactor, w > 1E-3 ? mScreenSize.X / w * .9 : MaxScaleFactor));
            double z2 = Math.Max(cImageUnwrapView.MinScaleFactor, Math.Min(cImageUnwrapView.MaxScaleFactor, h > 1E-3 ? mScreenSize.Y / h * .9 : MaxScaleFactor));

            // The smaller scale fits both axes. ScaleFactor is set before Center, and each setter
            // raises its own change handler.
            ScaleFactor = Math.Min(z1, z2);

            Center = new PointD((b.MaxX + b.MinX) / 2, (b.MaxY + b.MinY) / 2);
        }
        /// <summary>
        /// Assigns all four fields before a single change notification, so listeners and the layout
        /// see one update instead of four intermediate ones.
        /// </summary>
        public void SetPoints(UnwrapPoint topLeft, UnwrapPoint topRight, UnwrapPoint bottomRight, UnwrapPoint bottomLeft)
        {
            if (topLeft == TopLeft && topRight == TopRight && bottomRight == BottomRight && bottomLeft == BottomLeft)
                return; // ничего не изменилось

            mTopLeft = topLeft;
            mTopRight = topRight;
            mBottomLeft = bottomLeft;
            mBottomRight = bottomRight;
            OnUnwrapPointChanged(); // нельзя вызывать ранее - т.к. в этот момент наши TopLeft ... BottomRight могут некорректны
        }
        /// <summary>
        /// Puts each corner on the matching image corner with equal source and destination; for
        /// example, top right becomes (Width, 0) for both. Without an image all four become Empty.
        /// </summary>
        public void SetPointsSourceLocationsToDefault()
        {
            UnwrapPoint tl = UnwrapPoint.Empty, tr = UnwrapPoint.Empty,
                bl = UnwrapPoint.Empty, br = UnwrapPoint.Empty;
            if (mAdoptedBitmap != null)
            {
                tl = new UnwrapPoint(new PointD(0, 0), new PointD(0, 0));
                tr = new UnwrapPoint(new PointD(mAdoptedBitmap.Width, 0), new PointD(mAdoptedBitmap.Width, 0));
                bl = new UnwrapPoint(new PointD(0, mAdoptedBitmap.Height), new PointD(0, mAdoptedBitmap.Height));
                br = new UnwrapPoint(new PointD(mAdoptedBitmap.Width, mAdoptedBitmap.Height), new PointD(mAdoptedBitmap.Width, mAdoptedBitmap.Height));
            }
            SetPoints(tl, tr, br, bl);
        }
        /// <summary>
        /// Disposes the object and clears the reference, so a second call sees nothing to release.
        /// </summary>
        private void __Destroy<T>(ref T obj) where T : IDisposable
        {
            if (null == obj) return;
            obj.Dispose();
            obj = default(T);
        }
        /// <summary>
        /// When disposing, releases the image, both bitmaps and the lazily created editor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                __Destroy(ref mImage);
                __Destroy(ref mAdoptedBitmap);
                __Destroy(ref mScaledBitmap);
                __Destroy(ref mEditor);
            }
        }
        /// <summary>
        /// Field row heights derive from Font.Height, so the labels are re-placed.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            __ReplaceFields();
            Invalidate();
        }
        protected virtual void OnFieldWidthChanged()
        {
            FieldWidthChanged?.Invoke(this, EventArgs.Empty);

            // The width enters every field rectangle, so the rectangles are recomputed.
            __ReplaceFields();
            Invalidate();
        }
        protected virtual void OnPointSizeChanged()
        {
            PointSizeChanged?.Invoke(this, EventArgs.Empty);
            // Marker squares are computed at paint time from mPointSize, so a repaint is enough.
            Invalidate();
        }

        /// <summary>
        /// Inverse of DrawingToControl: the control's middle maps to mCenter, and one control pixel
        /// spans 1/mScaleFactor drawing units. Example: on an 800×600 control with scale 2 and
        /// center (100, 50), control (0, 0) maps to (-100, -100).
        /// </summary>
        public PointD ControlToDrawing(PointD controlLocation)
        {
            return (controlLocation - mScreenSize / 2) / mScaleFactor + mCenter;
        }
        /// <summary>
        /// Used for every screen position: fields, markers, the quadrilateral and the scaled image.
        /// With the example above, (-100, -100) maps back to (-200·2 + 400, -150·2 + 300) = (0, 0).
        /// </summary>
        public PointD DrawingToControl(PointD drawingLocation)
        {
            return (drawingLocation - mCenter) * mScaleFactor + mScreenSize / 2;
        }
        /// <summary>
        /// Builds a box of two stacked rows, caption above value, whose corner touches the rounded
        /// control position of the point; sideX and sideY pick the side, and negative means left or
        /// up. Example: with Font.Height 13 each row is (int)19.5 = 19 px, so the top-left box is
        /// 96×38 and ends exactly at the point.
        /// </summary>
        private void __PlaceField(__PointFields pf, PointD sourceLocation, int sideX, int sideY)
        {
            double height = (int)(Font.Height * 1.5); // высота одного прямоугольника (и значения и надписи)
            var sz = new PointD(mFieldWidth, height * 2);
            PointD ul = DrawingToControl(sourceLocation).Round();
            if (sideX < 0)
                ul.X -= sz.X;
            if (sideY < 0)
                ul.Y -= sz.Y;
            pf.Rect = new RectangleD(ul, sz);
            pf.Caption.Rect = new RectangleD(ul, new PointD(sz.X, height));
            pf.Value.Rect = new RectangleD(ul + new PointD(0, height), new PointD(sz.X, height));
        }
        private void __ReplaceFields()
        {
            __PlaceField(mPfTopLeft, mTopLeft.SourceLocation, -1, -1);
            __PlaceField(mPfTopRight, mTopRight.SourceLocation, 1, -1);
            __PlaceField(mPfBottomLeft, mBottomLeft.SourceLocation, -1, 1);
            __PlaceField(mPfBottomRight, mBottomRight.SourceLocation, 1, 1);
            // The editor follows the value row it covers, so it moves with pan and zoom.
            __ReplaceEditor();
        }
        /// <summary>
        /// Fits the open editor inside the value rectangle with a one-pixel inset on each side,
        /// which keeps it off the field's outline. If the inset leaves no room, editing is
        /// cancelled.
        /// </summary>
        private void __ReplaceEditor()
        {
            if (mEditor == null)
                return;
            if (mEditingPointFields == null)
                return;
            RectangleD r = mEditingPointFields.Value.Rect;
            r.Location += new PointD(1, 1);
            r.Size -= new PointD(2, 2);
            if (r.Size.X <= 0 || r.Size.Y <= 0)
            {
                __CancelEditing();
                return;
            }
            Size s = r.Size.ToSize();
            mEditor.Location = r.Location.ToPoint();
            mEditor.MinimumSize = s;
            mEditor.Size = s;
        }
        /// <summary>
        /// Formats with the invariant culture, up to three decimals, separated by "; ". Example:
        /// (12.34567, 5) gives "12.346; 5".
        /// </summary>
        private static string __PointToString(PointD p) { return p.X.ToString("0.###", CultureInfo.InvariantCulture) + "; " + p.Y.ToString("0.###", CultureInfo.InvariantCulture); }
        /// <summary>
        /// Only destination locations appear as text; source locations show only as marker
        /// positions.
        /// </summary>
        private void __UpdateFieldValues()
        {
            mPfTopLeft.Value.Text = __PointToString(mTopLeft.DestinationLocation);
            mPfTopRight.Value.Text = __PointToString(mTopRight.DestinationLocation);
            mPfBottomLeft.Value.Text = __PointToString(mBottomLeft.DestinationLocation);
            mPfBottomRight.Value.Text = __PointToString(mBottomRight.DestinationLocation);
        }
        protected virtual void OnCenterChanged()
        {
            CenterChanged?.Invoke(this, EventArgs.Empty);

            // Panning moves every field and the image, so the fields are re-placed and the scaled
            // cache is marked stale.
            __ReplaceFields();
            mUpdateScaledBitmap = true;
            Invalidate();
        }
        protected virtual void OnScaleFactorChanged()
        {
            ScaleFactorChanged?.Invoke(this, EventArgs.Empty);

            __ReplaceFields();
            mUpdateScaledBitmap = true;
            Invalidate();
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The stored size feeds every coordinate conversion and sets the scaled bitmap's size;
            // the repaint comes from ResizeRedraw.
            mScreenSize = new PointD(Width, Height);
            mUpdateScaledBitmap = true;
            __ReplaceFields();
        }
        /// <summary>
        /// Shared setter: when Utils.ObjectsAreEqual reports the values equal, nothing happens.
        /// Otherwise the field is written before the handler runs, so the handler reads the new
        /// value.
        /// </summary>
        private void __ChangeProperty<T>(ref T dest, T value, Action onChangeHandler)
        {
            if (Utils.ObjectsAreEqual(dest, value))
                return;
            dest = value;
            onChangeHandler?.Invoke();
        }
    }
    // Тут поля
    public partial class cImageUnwrapView : Control
    {
        [DefaultValue(typeof(Color), "0x000000")]
        public Color FieldBorderColor
        {
            get { return mFieldBorderColor; }
            // Colour changes need only a repaint, because brushes and pens are created from these
            // fields on every paint.
            set { __ChangeProperty(ref mFieldBorderColor, value, Invalidate); }
        }
        [DefaultValue(typeof(Color), "0xFFFFFF")]
        public Color PointBackColor
        {
            get { return mPointBackColor; }
            set { __ChangeProperty(ref mPointBackColor, value, Invalidate); }
        }
        [DefaultValue(typeof(Color), "0x0000FF")]
        public Color PointBackHighlightColor
        {
            get { return mPointBackHighlightColor; }
            set { __ChangeProperty(ref mPointBackHighlightColor, value, Invalidate); }
        }
        [DefaultValue(typeof(Color), "0x000000")]
        public Color PointBorderColor
        {
            get { return mPointBorderColor; }
            set { __ChangeProperty(ref mPointBorderColor, value, Invalidate); }
        }
        [DefaultValue(typeof(Color), "0x00FFFF")]
        public Color FieldBackColor
        {
            get { return mFieldBackColor; }
            set { __ChangeProperty(ref mFieldBackColor, value, Invalidate); }
        }
        [DefaultValue(typeof(Color), "0xFFFFFF")]
        public Color FieldBackHighlightColor
        {
            get { return mFieldBackHighlightColor; }
            set { __ChangeProperty(ref mFieldBackHighlightColor, value, Invalidate); }
        }
        [DefaultValue(96)]
        public int FieldWidth
        {
            get { return mFieldWidth; }
            set { __ChangeProperty(ref mFieldWidth, value, OnFieldWidthChanged); }
        }
        [DefaultValue(7)]
        public int PointSize
        {
            get { return mPointSize; }
            set { __ChangeProperty(ref mPointSize, value, OnPointSizeChanged); }
        }

        /// <summary>
        /// Holds a text and its rectangle in control pixels; the rectangle stays Empty until
        /// __PlaceField sets it.
        /// </summary>
        private class __TextField
        {
            public string Text { get; set; }
            public RectangleD Rect { get; set; } = RectangleD.Empty;
        }
        /// <summary>
        /// Caption row, value row and their combined outline for one corner.
        /// </summary>
        private class __PointFields
        {
            public __TextField Caption { get; } = new __TextField();
            public __TextField Value { get; } = new __TextField();
            public RectangleD Rect { get; set; } = RectangleD.Empty;
        }
        /// <summary>
        /// Accumulates an axis-aligned bounding box: the first point sets all four limits, and
        /// later points only widen them. Example: adding (0, 0), (100, 50) and (-10, 20) gives X
        /// from -10 to 100 and Y from 0 to 50.
        /// </summary>
        private class __BoundsFinder
        {
            public double MinX { get; set; }
            public double MinY { get; set; }
            public double MaxX { get; set; }
            public double MaxY { get; set; }
            public bool First { get; private set; } = true;
            public void Add(PointD pt)
            {
                if (First)
                {
                    MinX = MaxX = pt.X;
                    MinY = MaxY = pt.Y;
                    First = false;
                    return;
                }
                MinX = Math.Min(MinX, pt.X);
                MaxX = Math.Max(MaxX, pt.X);
                MinY = Math.Min(MinY, pt.Y);
                MaxY = Math.Max(MaxY, pt.Y);
            }
            public void Add(double x, double y)
            {
                Add(new PointD(x, y));
            }
        }

        /// <summary>
        /// Source locations are in drawing coordinates and place the markers. Destination locations
        /// are only shown and edited as text.
        /// </summary>
        private UnwrapPoint mTopLeft = UnwrapPoint.Empty, mTopRight = UnwrapPoint.Empty, mBottomRight = UnwrapPoint.Empty, mBottomLeft = UnwrapPoint.Empty;
        private Image mImage;
        /// <summary>
        /// mAdoptedBitmap is the format-normalised copy of mImage. mScaledBitmap is a control-sized
        /// rendering of that copy at the current center and scale.
        /// </summary>
        private Bitmap mAdoptedBitmap, mScaledBitmap;
        /// <summary>
        /// mCenter is the drawing point shown at the control's middle. mScreenSize is the control's
        /// width and height in pixels as last stored by OnSizeChanged.
        /// </summary>
        private PointD mCenter = PointD.Empty, mScreenSize = PointD.Empty;
        private double mScaleFactor = 1.0;
        private int mFieldWidth = 96;
        private Color mFieldBackColor = Color.Yellow, mFieldBackHighlightColor = Color.White, mPointBackColor = Color.White, mPointBorderColor = Color.Black,
            mPointBackHighlightColor = Color.Red, mFieldBorderColor = Color.Black;
        private int mPointSize = 7;

        public static readonly double MinScaleFactor = 1E-3;
        public static readonly double MaxScaleFactor = 1000.0;
        /// <summary>
        /// Declaration order matters: hit testing walks the values in order, so the four point
        /// markers are tested before the value rows and win where they overlap.
        /// </summary>
        private enum __UIElement
        {
            None,
            TopLeftPoint, TopRightPoint, BottomRightPoint, BottomLeftPoint,
            TopLeftValue, TopRightValue, BottomRightValue, BottomLeftValue
        }
        /// <summary>
        /// Cached once, so hit testing does not query the enum on every mouse move.
        /// </summary>
        private __UIElement[] mAllUIElements = (__UIElement[])Enum.GetValues(typeof(__UIElement));
        private __UIElement mHighlightedElement = __UIElement.None, mPressedElement = __UIElement.None;
        /// <summary>
        /// Setting either property repaints the old and the new element's area, so the highlight
        /// moves without a full repaint.
        /// </summary>
        private __UIElement __HighlightedElement { get { return mHighlightedElement; } set { __ChangeUIElement(ref mHighlightedElement, value); } }
        private __UIElement __PressedElement { get { return mPressedElement; } set { __ChangeUIElement(ref mPressedElement, value); } }
        private void __ChangeUIElement(ref __UIElement dest, __UIElement value)
        {
            if (dest == value) return;
            __InvalidateUIElement(dest);
            dest = value;
            __InvalidateUIElement(dest);
        }
    }
    // Рисование
    public partial class cImageUnwrapView : Control
    {
        /// <summary>
        /// Set by center, scale, size and back colour changes and by adopting an image, and cleared
        /// in __UpdateScaledBitmap, so several changes between paints cost one rebuild.
        /// </summary>
        private bool mUpdateScaledBitmap = true;
        /// <summary>
        /// Bundles the paint Graphics with the brushes and pens that OnPaint creates and disposes.
        /// </summary>
        private class __DrawingArgs
        {
            public Graphics Graphics { get; set; }
            public SolidBrush PointBackBrush { get; set; }
            public SolidBrush PointBackHighlightBrush { get; set; }
            public Pen FieldBorderPen { get; set; }
            public Pen PointBorderPen { get; set; }
            public SolidBrush FieldBackBrush { get; set; }
            public SolidBrush FieldBackHighlightBrush { get; set; }
        }

        /// <summary>
        /// Renders the adopted bitmap at the current center and scale into a bitmap the size of the
        /// control. Example: scale 0.5 and center (400, 300) on an 800×600 control place a
        /// 1600×1200 image from (200, 150) to (1000, 750).
        /// </summary>
        private void __UpdateScaledBitmap()
        {
            mUpdateScaledBitmap = false;

            int w = (int)mScreenSize.X, h = (int)mScreenSize.Y;

            // With no image or a zero-sized control the cache is dropped, and OnPaint draws no
            // image.
            if (mAdoptedBitmap == null || w <= 0 || h <= 0)
            {
                __Destroy(ref mScaledBitmap);
                return;
            }
            // The existing bitmap is reused unless the control size changed.
            if (mScaledBitmap != null)
            {
                if (mScaledBitmap.Width != w || mScaledBitmap.Height != h)
                    __Destroy(ref mScaledBitmap);
            }
            if (mScaledBitmap == null)
                mScaledBitmap = new Bitmap(w, h, PixelFormat.Format32bppRgb);

            using (Graphics gr = Graphics.FromImage(mScaledBitmap))
            {
                // Areas outside the image show the control's back colour, which is why
                // OnBackColorChanged marks the cache stale.
                gr.Clear(BackColor);
                PointF c1 = DrawingToControl(new PointD(0, 0)).ToPointF();
                PointF c2 = DrawingToControl(new PointD(mAdoptedBitmap.Width, mAdoptedBitmap.Height)).ToPointF();
                gr.DrawImage(mAdoptedBitmap, new RectangleF(c1, new SizeF(c2.X - c1.X, c2.Y - c1.Y)));
            }
        }
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            mUpdateScaledBitmap = true;
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // Rebuilding here runs the scaling at most once per paint, however many changes came
            // before it.
            if (mUpdateScaledBitmap) __UpdateScaledBitmap();
            Graphics gr = e.Graphics;
            GraphicsState st = gr.Save();
            // SourceCopy writes the opaque cached bitmap and the outline lines without blending.
            gr.CompositingMode = CompositingMode.SourceCopy;
            if (mScaledBitmap != null)
                gr.DrawImage(mScaledBitmap, new Point(0, 0));

            using (var penInner = new Pen(Color.FromArgb(0, 0, 255)))
            using (var penOuter = new Pen(Color.FromArgb(255, 255, 0)))
            {
                // The yellow 6-on, 6-off dashes are drawn over the solid blue lines, so each edge
                // shows alternating yellow and blue segments.
                penOuter.DashPattern = new float[] { 6, 6 };
                PointF tl = DrawingToControl(TopLeft.SourceLocation).ToPointF();
                PointF tr = DrawingToControl(TopRight.SourceLocation).ToPointF();
                PointF br = DrawingToControl(BottomRight.SourceLocation).ToPointF();
                PointF bl = DrawingToControl(BottomLeft.SourceLocation).ToPointF();
                // Edges follow the order top left, top right, bottom right, bottom left and back
                // to top left.
                gr.DrawLine(penInner, tl, tr);
                gr.DrawLine(penInner, tr, br);
                gr.DrawLine(penInner, br, bl);
                gr.DrawLine(penInner, bl, tl);

                gr.DrawLine(penOuter, tl, tr);
                gr.DrawLine(penOuter, tr, br);
                gr.DrawLine(penOuter, br, bl);
                gr.DrawLine(penOuter, bl, tl);
            }

            // Restores the saved state, then switches blending on so text and antialiased markers
            // mix with the image beneath.
            gr.Restore(st);
            gr.CompositingMode = CompositingMode.SourceOver;
            using (var fieldBackBrush = new SolidBrush(mFieldBackColor))
            using (var pointBackBrush = new SolidBrush(mPointBackColor))
            using (var pointBackHighlightBrush = new SolidBrush(mPointBackHighlightColor))
            using (var pointBorderPen = new Pen(mPointBorderColor))
            using (var fieldBorderPen = new Pen(mFieldBorderColor))
            using (var fieldBackHighlightBrush = new SolidBrush(mFieldBackHighlightColor))
            {
                var a = new __DrawingArgs()
                {
                    PointBackBrush = pointBackBrush,
                    PointBackHighlightBrush = pointBackHighlightBrush,
                    PointBorderPen = pointBorderPen,
                    FieldBackBrush = fieldBackBrush,
                    FieldBorderPen = fieldBorderPen,
                    FieldBackHighlightBrush = fieldBackHighlightBrush,
                    Graphics = gr
                };
                // Fields are drawn before markers, so a marker stays on top of any field it
                // overlaps. Only the value rows carry an element for highlighting.
                __DrawPointFields(a, mPfTopLeft, __UIElement.TopLeftValue);
                __DrawPointFields(a, mPfTopRight, __UIElement.TopRightValue);
                __DrawPointFields(a, mPfBottomLeft, __UIElement.BottomLeftValue);
                __DrawPointFields(a, mPfBottomRight, __UIElement.BottomRightValue);
                // Antialiasing is turned on only for the round markers, after the fields.
                gr.SmoothingMode = SmoothingMode.HighQuality;
                __DrawPoint(a, mTopLeft, __UIElement.TopLeftPoint);
                __DrawPoint(a, mTopRight, __UIElement.TopRightPoint);
                __DrawPoint(a, mBottomLeft, __UIElement.BottomLeftPoint);
                __DrawPoint(a, mBottomRight, __UIElement.BottomRightPoint);
            }
        }
        /// <summary>
        /// Fills the row with the highlight or normal back brush and draws its text on one line
        /// with an ellipsis. Rows with no size, or lying wholly outside the control, are skipped. A
        /// value row is highlighted only while hovered, because a press clears the hover highlight.
        /// </summary>
        private void __DrawField(__DrawingArgs args, __TextField tf, __UIElement associatedElement)
        {
            if (tf.Rect.Width <= 0 || tf.Rect.Height <= 0)
                return;
            bool highlighted = associatedElement != __UIElement.None && associatedElement == mHighlightedElement;
            if (!new RectangleD(PointD.Empty, mScreenSize).IntersectsWith(tf.Rect))
                return;
            RectangleF rf = tf.Rect.ToRectangleF();
            // The rectangle is truncated to whole pixels for filling and text layout.
            var r = new Rectangle((int)rf.Left, (int)rf.Top, (int)rf.Width, (int)rf.Height);
            args.Graphics.FillRectangle(highlighted ? args.FieldBackHighlightBrush : args.FieldBackBrush, r);
            if (tf.Text != null)
            {
                TextRenderer.DrawText(args.Graphics, tf.Text, this.Font, r, ForeColor, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            }
        }
        private void __DrawPointFields(__DrawingArgs args, __PointFields pf, __UIElement associatedElement)
        {
            __DrawField(args, pf.Caption, __UIElement.None);
            __DrawField(args, pf.Value, associatedElement);
            // The outline around caption and value is drawn only when it overlaps the control.
            if (new RectangleD(PointD.Empty, mScreenSize).IntersectsWith(pf.Rect))
            {
                RectangleF rf = pf.Rect.ToRectangleF();
                var r = new Rectangle((int)rf.Left, (int)rf.Top, (int)rf.Width, (int)rf.Height);
                args.Graphics.DrawRectangle(args.FieldBorderPen, r);
            }
        }
        /// <summary>
        /// Square of side mPointSize centred on the rounded control position; with the default 7 it
        /// reaches 3.5 px each way. Hit testing uses the same square, so the clickable area matches
        /// the drawn marker.
        /// </summary>
        private RectangleF __GetPointRect(UnwrapPoint pt)
        {
            PointF c = DrawingToControl(pt.SourceLocation).Round().ToPointF();

            float dim = mPointSize * 0.5f;

            return new RectangleF(c.X - dim, c.Y - dim, dim * 2, dim * 2);
        }
        private void __DrawPoint(__DrawingArgs args, UnwrapPoint pt, __UIElement associatedElement)
        {
            // Unlike value rows, markers also highlight while pressed, so a dragged marker stays
            // highlighted.
            bool highlighted = associatedElement != __UIElement.None && (associatedElement == mHighlightedElement || associatedElement == mPressedElement);
            RectangleF r = __GetPointRect(pt);
            args.Graphics.FillEllipse(highlighted ? args.PointBackHighlightBrush : args.PointBackBrush, r);
            args.Graphics.DrawEllipse(args.PointBorderPen, r);
        }
        /// <summary>
        /// Control-pixel rectangle of a hit-testable element; None gives Empty, which the callers
        /// treat as nothing to hit or repaint.
        /// </summary>
        private RectangleF __GetUIRect(__UIElement element)
        {
            switch (element)
            {
                case __UIElement.TopLeftPoint: return __GetPointRect(mTopLeft);
                case __UIElement.TopLeftValue: return mPfTopLeft.Value.Rect.ToRectangleF();
                case __UIElement.TopRightPoint: return __GetPointRect(mTopRight);
                case __UIElement.TopRightValue: return mPfTopRight.Value.Rect.ToRectangleF();
                case __UIElement.BottomLeftPoint: return __GetPointRect(mBottomLeft);
                case __UIElement.BottomLeftValue: return mPfBottomLeft.Value.Rect.ToRectangleF();
                case __UIElement.BottomRightPoint: return __GetPointRect(mBottomRight);
                case __UIElement.BottomRightValue: return mPfBottomRight.Value.Rect.ToRectangleF();
            }
            return RectangleF.Empty;
        }
        /// <summary>
        /// Returns the first element in enum order whose rectangle contains the location, or None.
        /// </summary>
        private __UIElement __GetUIElementAt(Point controlLocation)
        {
            foreach (__UIElement e in mAllUIElements)
            {
                var rf = __GetUIRect(e);
                if (!rf.IsEmpty && rf.Contains(controlLocation))
                    return e;
            }
            return __UIElement.None;
        }
        /// <summary>
        /// Repaints only the element's area, and only when it overlaps the control. Right and
        /// bottom are rounded so partly covered edge pixels are included. Example: left 10.5 and
        /// right 17.5 give x 10 and width (int)18.0 − 10 = 8.
        /// </summary>
        private void __InvalidateUIElement(__UIElement e)
        {
            RectangleF r = __GetUIRect(e);
            if (r.IsEmpty)
                return;
            if (new RectangleF(0, 0, (float)mScreenSize.X, (float)mScreenSize.Y).IntersectsWith(r))
                Invalidate(new Rectangle((int)r.Left, (int)r.Top, (int)(r.Right + .5f) - (int)r.Left, (int)(r.Bottom + .5f) - (int)r.Top));
        }
    }
    public partial class cImageUnwrapView : Control
    {
        [DefaultValue(typeof(PointD), "")]
        public PointD Center
        {
            get { return mCenter; }
            // Through OnCenterChanged, a new center re-places the fields and marks the scaled
            // cache stale.
            set { __ChangeProperty(ref mCenter, value, OnCenterChanged); }
        }
    }
    public partial class cImageUnwrapView : Control
    {
        /// <summary>
        /// Last mouse position of a right-button pan, in control pixels.
        /// </summary>
        private Point mPanPrevLocation = Point.Empty;
        /// <summary>
        /// Drag offsets are kept in drawing coordinates: the marker's position and the mouse
        /// position at the moment of the press.
        /// </summary>
        private PointD mPointDragStartLocation = PointD.Empty, mMouseDownDrawingLocation = PointD.Empty;
        /// <summary>
        /// mPointDragAction moves the pressed corner during a left drag.
        /// mPointApplyDestinationValueAction writes a parsed value to the corner being edited. Both
        /// are null when idle.
        /// </summary>
        private Action<PointD> mPointDragAction, mPointApplyDestinationValueAction;
        private __PointFields mPfTopLeft = new __PointFields(), mPfTopRight = new __PointFields(), mPfBottomLeft = new __PointFields(), mPfBottomRight = new __PointFields(),
            mEditingPointFields;
        private bool mMousePressed = false, mPanStarted = false;
        private TextBox mEditor;
        private string __ScaleFactorErrorMessage(string paramName)
        {
            return paramName + " must be in range[" + cImageUnwrapView.MinScaleFactor + ".." + cImageUnwrapView.MaxScaleFactor + "]";
        }
        /// <summary>
        /// Changes the scale while keeping drawingLocation at the same control position, by moving
        /// the center toward it by the scale ratio. Example: center (0, 0), location (100, 0) and
        /// scale 1 → 2 give center 100 − 100·0.5 = 50, and (100, 0) stays 100 px right of the
        /// control's middle.
        /// </summary>
        public void ZoomAtDrawingLocation(PointD drawingLocation, double newScaleFactor)
        {
            // Checked before either property is touched, so a bad scale leaves the view unchanged.
            if (newScaleFactor < cImageUnwrapView.MinScaleFactor || newScaleFactor > cImageUnwrapView.MaxScaleFactor)
                throw new ArgumentOutOfRangeException(nameof(newScaleFactor), __ScaleFactorErrorMessage(nameof(newScaleFactor)));
            PointD center = drawingLocation - (drawingLocation - mCenter) * (mScaleFactor / newScaleFactor);
            // Between these two setters the view briefly holds the new scale with the old center;
            // each setter raises its own change event.
            ScaleFactor = newScaleFactor;
            Center = center;
        }
        public void ZoomAtControlLocation(PointD controlLocation,double newScaleFactor)
        {
            ZoomAtDrawingLocation(ControlToDrawing(controlLocation), newScaleFactor);
        }
        /// <summary>
        /// Moves the corner by the mouse offset since the press, not to the cursor, so the grab
        /// point within the marker is kept. Example: a corner at (10, 10), pressed at (12, 11),
        /// with the mouse now at (20, 15), goes to (18, 14).
        /// </summary>
        private void __DragPoint(ref UnwrapPoint pt,PointD drawingLocation)
        {
            pt.SourceLocation = mPointDragStartLocation + (drawingLocation - mMouseDownDrawingLocation);
            OnUnwrapPointChanged();
        }
        /// <summary>
        /// Created on the first edit, borderless, hidden and parented to this control, so its
        /// Location is in control pixels. It is reused afterwards and disposed with the control.
        /// </summary>
        private void __InitEditor()
        {
            mEditor = new TextBox();
            mEditor.Visible = false;
            mEditor.BorderStyle = BorderStyle.None;
            mEditor.Parent = this;
            mEditor.KeyDown += __Editor_KeyDown;
        }
        /// <summary>
        /// Enter parses the text with PointDConverter and applies it. On any failure a message is
        /// shown and the editor stays open with its text. Escape discards the edit.
        /// </summary>
        private void __Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // With no apply action there is nothing to write, so the editor just closes.
                if (mPointApplyDestinationValueAction == null)
                {
                    __CancelEditing();
                    return;
                }
                try
                {
                    var c = new PointDConverter();
                    PointD v = (PointD)c.ConvertFrom(mEditor.Text);
                    mPointApplyDestinationValueAction(v);
                    // Closed only after the value was applied. Applying goes through a corner
                    // setter, which re-lays out the fields and the editor first.
                    __CancelEditing();
                }
                catch
                {
                    MessageBox.Show("Invalid value", null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            if (e.KeyCode == Keys.Escape)
            {
                __CancelEditing();
            }
        }
        /// <summary>
        /// Opens the editor over a value row with its current text fully selected. Rows of two
        /// pixels or less in either direction are ignored, because the one-pixel inset would leave
        /// no room.
        /// </summary>
        private void __StartPointEditing(__PointFields pointFields, Action<PointD> applyValueAction)
        {
            if (pointFields == null)
                throw new ArgumentNullException(nameof(pointFields));
            var r = pointFields.Value.Rect;
            if (r.Size.X <= 2 || r.Size.Y <= 2)
                return;
            mEditingPointFields = pointFields;
            mPointApplyDestinationValueAction = applyValueAction;
            if (mEditor == null)
                __InitEditor();
            mEditor.Text = pointFields.Value.Text == null ? "" : pointFields.Value.Text;
            mEditor.SelectionStart = 0;
            mEditor.SelectionLength = mEditor.Text.Length;
            __ReplaceEditor();
            mEditor.Show();
            mEditor.Focus();
        }
        /// <summary>
        /// Hides the editor and forgets the edit target; the TextBox itself is kept for reuse.
        /// </summary>
        private void __CancelEditing()
        {
            if (mEditor == null)
                return;
            if (mEditor.Visible)
                mEditor.Hide();
            mPointApplyDestinationValueAction = null;
            mEditingPointFields = null;
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Hover highlighting is suspended while the left button is down.
            if (!mMousePressed)
                __HighlightedElement = __GetUIElementAt(e.Location);
            if (mMousePressed && mPointDragAction != null)
            {
                // Dragging a corner calls __DragPoint, which raises UnwrapPointChanged on every
                // move.
                mPointDragAction(ControlToDrawing(new PointD(e.Location)));
            }
            if (mPanStarted)
            {
                // Moves the center opposite to the mouse, in drawing units, so the image follows
                // the cursor. Example: at scale 2, moving the mouse 50 px right shifts the center
                // 25 units left.
                PointD pos = (new PointD(mPanPrevLocation) - new PointD(e.Location)) / mScaleFactor;
                Center += pos;
                mPanPrevLocation = e.Location;
            }
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focus moves to the control on any button before the press is handled.
            if (!Focused)
                Focus();
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // The pressed element decides the action. Hover highlighting is cleared, so a
                // pressed value row is drawn unhighlighted.
                __PressedElement = __GetUIElementAt(e.Location);
                __HighlightedElement = __UIElement.None;
                mMousePressed = true;
                mMouseDownDrawingLocation = ControlToDrawing(new PointD(e.Location));

                // Any earlier drag or edit ends before a new one starts, including on a press
                // outside every element.
                mPointDragAction = null;
                mPointApplyDestinationValueAction = null;
                __CancelEditing();
                switch (__PressedElement)
                {
                    case __UIElement.TopLeftValue:
                        // The apply action keeps the corner's source location and replaces only
                        // its destination, through the property setter, which raises
                        // UnwrapPointChanged.
                        __StartPointEditing(mPfTopLeft, p => TopLeft = new UnwrapPoint(TopLeft.SourceLocation, p));
                        break;
                    case __UIElement.TopRightValue:
                        __StartPointEditing(mPfTopRight, p => TopRight = new UnwrapPoint(TopRight.SourceLocation, p));
                        break;
                    case __UIElement.BottomLeftValue:
                        __StartPointEditing(mPfBottomLeft, p => BottomLeft = new UnwrapPoint(BottomLeft.SourceLocation, p));
                        break;
                    case __UIElement.BottomRightValue:
                        __StartPointEditing(mPfBottomRight, p => BottomRight = new UnwrapPoint(BottomRight.SourceLocation, p));
                        break;
                    case __UIElement.TopLeftPoint:
                        // The start position is recorded so __DragPoint can add the mouse offset
                        // since the press.
                        mPointDragStartLocation = mTopLeft.SourceLocation;
                        mPointDragAction = (p=>__DragPoint(ref mTopLeft, p));
                        break;
                    case __UIElement.TopRightPoint:
                        mPointDragStartLocation = mTopRight.SourceLocation;
                        mPointDragAction = (p => __DragPoint(ref mTopRight, p));
                        break;
                    case __UIElement.BottomLeftPoint:
                        mPointDragStartLocation = mBottomLeft.SourceLocation;
                        mPointDragAction = (p => __DragPoint(ref mBottomLeft, p));
                        break;
                    case __UIElement.BottomRightPoint:
                        mPointDragStartLocation = mBottomRight.SourceLocation;
                        mPointDragAction = (p => __DragPoint(ref mBottomRight, p));
                        break;
                }
            }
            if (e.Button == MouseButtons.Right)
            {
                // The right button pans independently of the left button's state.
                mPanStarted = true;
                mPanPrevLocation = e.Location;
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                // Releasing the left button ends any drag; an open value editor stays open.
                __PressedElement = __UIElement.None;
                mMousePressed = false;
                mPointDragAction = null;
            }
            if (e.Button == MouseButtons.Right)
            {
                mPanStarted = false;
            }
        }
        /// <summary>
        /// Zooms about the cursor by a factor of 1.2 per wheel notch, clamped to the scale range.
        /// Example: Delta 240 with a notch of 120 gives 2 notches, so scale 1 becomes 1.44. A delta
        /// smaller than one notch divides to 0 and leaves the scale unchanged.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            int delta = e.Delta / SystemInformation.MouseWheelScrollDelta;
            double z0 = mScaleFactor;
            if (delta < 0)
            {
                for (int i = 0; i < Math.Abs(delta); i++)
                {
                    z0 /= 1.2;
                }
                z0 = Math.Max(cImageUnwrapView.MinScaleFactor, z0);
            }
            if (delta > 0)
            {
                for (int i = 0; i < Math.Abs(delta); i++)
                {
                    z0 *= 1.2;
                }
                z0 = Math.Min(cImageUnwrapView.MaxScaleFactor, z0);
            }
            ZoomAtControlLocation(new PointD(e.Location),z0);
        }
    }
}
