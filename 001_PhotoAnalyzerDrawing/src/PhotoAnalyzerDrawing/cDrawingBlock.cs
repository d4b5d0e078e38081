/*
 * Represents an entity as a resizable rectangle on the drawing and paints it with a name header, a
 * parameter list, input markers on the left edge and output markers on the right edge. Draw
 * rebuilds the input and output anchor lists (drawing-space points keyed by port id) and then
 * moves linked connectors onto them. SelectSnapPoint_InpOut also reads those anchors, so both see
 * only what the latest Draw produced. Four corner control points feed MoveControlPointsTo, which
 * resizes or moves the block, keeps MinSize and shifts the connectors on the sides that moved. The
 * Location setter and MoveControlPointsTo both round the origin to the grid when the parent
 * drawing has snapping on.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using System.Windows.Forms;
using System.Drawing;

namespace PhotoAnalyzerDrawing
{
    /// <summary>
    /// Block element serialized under the node name "Block". Its rectangle runs from Location to
    /// the opposite corner Location + Size, and its ports come from the entity's EntityDescription.
    /// </summary>
    [CALLEREX.Serialization.NodeName("Block")]
    public class cDrawingBlock : cDrawingObject
    {
        /// <summary>
        /// Fill colour for an input marker that has a complete link. The marker outline is drawn
        /// whether or not it is linked.
        /// </summary>
        protected Color mInputColor = Color.GreenYellow;
        /// <summary>
        /// Fill colour for an output marker that has a complete link.
        /// </summary>
        protected Color mOutputColor = Color.IndianRed;
        /// <summary>
        /// Port names are drawn only when these flags are set and the block has more than one input
        /// (or output) respectively.
        /// </summary>
        private bool mDisplayInputsNames = true;
        private bool mDisplayOutputsNames = true;


        /// <summary>
        /// Origin corner in drawing units. Writes normally go through Location, which snaps to the
        /// grid; ArrangeOnGrid and MoveControlPointsTo assign the field directly.
        /// </summary>
        private PointD mLocation = PointD.Empty;
        private PointD mSize = PointD.Empty;

        /// <summary>
        /// The entity drawn by this block. The id is cached separately so it survives serialization
        /// without the entity object.
        /// </summary>
        private CALLEREX.Entity mEntity;
        private int mEntityId = 0;

        /// <summary>
        /// Corner handles in ControlPointType order. MoveControlPointsTo relies on array index i
        /// matching (int)Type.
        /// </summary>
        private ControlPoint[] mControlPoints;


        /// <summary>
        /// Lower limit for each axis of Size. The Size setter enforces it, and so does the corner
        /// dragging in MoveControlPointsTo.
        /// </summary>
        [Browsable(false)]
        public PointD MinSize { get; set; } = new PointD(Constants.Block.MinWidth, Constants.Block.MinHeight);

        /// <summary>
        /// Anchor points for inputs and outputs, in description order and in drawing units. Each
        /// Draw clears and refills them, so they are empty until the block has been drawn once.
        /// </summary>
        private List<PointAndId> InputsPoints = new List<PointAndId>();
        private List<PointAndId> OutputsPoints = new List<PointAndId>();

        /// <summary>
        /// Links one port id to the drawing-space point where a connector attaches to it.
        /// </summary>
        private class PointAndId
        {
            public int Id { get; set; }
            public PointD Point { get; set; }
        }

        /// <summary>
        /// Setting a non-null entity also copies its Id into mEntityId. Setting null leaves the
        /// cached id unchanged.
        /// </summary>
        [Browsable(false)]
        public CALLEREX.Entity Entity { get => mEntity; set { mEntity = value; if (value != null) mEntityId = mEntity.Id; } }


        /// <summary>
        /// Serialized identifier of the entity. Setting it only stores the number and does not
        /// change Entity.
        /// </summary>
        [Browsable(false)]
        [CALLEREX.Serialization.PropertyName("EntityId")]
        [CALLEREX.Serialization.Identifier]
        public int EntityId
        {
            get
            {
                return mEntityId;
            }
            set
            {
                mEntityId = value;
            }
        }

        /// <summary>
        /// Connectors attached to this block. Drawing, snapping and MoveControlPointsTo identify
        /// the side each one belongs to by its SideType.
        /// </summary>
        [Browsable(false)]
        [CALLEREX.Serialization.PropertyName("Connectors")]
        public List<Connector> ConnectorList { get; set; } = new List<Connector>();

        /// <summary>
        /// Colour changes go through ChangeProperty with OnObjectChanged as the callback, the same
        /// way as the other styling properties below.
        /// </summary>
        [CALLEREX.Serialization.PropertyName("InputColor")]
        public Color InputColor
        {
            get
            {
                return this.mInputColor;
            }
            set
            {                
                ChangeProperty(ref mInputColor, value, this.OnObjectChanged);
            }
        }
        [CALLEREX.Serialization.PropertyName("OutputColor")]
        public Color OutputColor
        {
            get
            {
                return this.mOutputColor;
            }
            set
            {
                ChangeProperty(ref mOutputColor, value, this.OnObjectChanged);
            }
        }

        [CALLEREX.Serialization.PropertyName("DisplayInputsNames")]
        public bool DisplayInputsNames
        {
            get { return this.mDisplayInputsNames; }
            set
            {
                ChangeProperty(ref mDisplayInputsNames, value, this.OnObjectChanged);
            }
        }

        [CALLEREX.Serialization.PropertyName("DisplayOutputsNames")]
        public bool DisplayOutputsNames
        {
            get { return this.mDisplayOutputsNames; }
            set
            {
                ChangeProperty(ref mDisplayOutputsNames, value, this.OnObjectChanged);
            }
        }


        /// <summary>
        /// Sets the block body colour and creates the four corner handles in enum order: TopLeft,
        /// TopRight, BottomRight, BottomLeft.
        /// </summary>
        public cDrawingBlock() {
            mColor = Color.AliceBlue;

            mControlPoints = new[]
            {
                new ControlPoint(this, ControlPointType.TopLeft),
                new ControlPoint(this, ControlPointType.TopRight),
                new ControlPoint(this, ControlPointType.BottomRight),
                new ControlPoint(this, ControlPointType.BottomLeft),
            };
        }
        /// <summary>
        /// Attaches the block to a parent drawing. That drawing's snapping settings then apply to
        /// Location.
        /// </summary>
        public cDrawingBlock(cDrawing parent) : this() {
            this.Drawing = parent;
        }

        /// <summary>
        /// When the drawing has SnapToGridEn set, the value is rounded to the nearest multiple of
        /// GridCellSize. For example, (13, 25) with a cell of 10 becomes (10, 30), because 2.5
        /// rounds away from zero.
        /// </summary>
        [Browsable(false)]
        [CALLEREX.Serialization.PropertyName("Location")]
        [DefaultValue(typeof(PointD), "")]
        public PointD Location { get { return this.mLocation; } set { var val = Drawing == null ? value : (Drawing.SnapToGridEn ? __RoundToMultiple(value, Drawing.GridCellSize) : value); ChangeProperty(ref mLocation, val, OnObjectChanged); } }
        /// <summary>
        /// Each axis is raised to at least MinSize independently. For example, with MinSize (80,
        /// 60) a value of (50, 100) is stored as (80, 100).
        /// </summary>
        [CALLEREX.Serialization.PropertyName("Size")]
        [DefaultValue(typeof(PointD), "")]
        public PointD Size { get { return mSize; } set { var val = new PointD(Math.Max(MinSize.X, value.X), Math.Max(MinSize.Y, value.Y)); ChangeProperty(ref mSize, val, OnObjectChanged); } }

        /// <summary>
        /// Computes the two edges on each axis from the current fields. Width and height are then
        /// taken as x2 - x1 and y2 - y1 after SwapMinMax.
        /// </summary>
        public override RectangleD Bounds
        {
            get
            {
                double x1 = this.mLocation.X, x2 = this.mLocation.X + this.mSize.X;
                double y1 = this.mLocation.Y, y2 = this.mLocation.Y + this.mSize.Y;

                Utils.SwapMinMax(ref x1, ref x2);
                Utils.SwapMinMax(ref y1, ref y2);

                return new RectangleD(x1, y1, x2 - x1, y2 - y1);
            }
        }

        /// <summary>
        /// Integer division truncates, so 47 with 15 gives 45. The header and parameter code uses
        /// this to cap text height at a whole number of lines. A multiplicity of zero throws
        /// DivideByZeroException.
        /// </summary>
        private int __RoundDownToMultiple(int value, int multiplicity)
        {
            return (value / multiplicity) * multiplicity;
        }
        /// <summary>
        /// Rounds each coordinate to the nearest multiple, with halves rounding away from zero.
        /// With 10, the value 15 becomes 20 and -15 becomes -20.
        /// </summary>
        private PointD __RoundToMultiple(PointD value, double multiplicity)
        {
            return new PointD(Math.Round(value.X / multiplicity, MidpointRounding.AwayFromZero) * multiplicity, Math.Round(value.Y / multiplicity, MidpointRounding.AwayFromZero) * multiplicity);
        }
        /// <summary>
        /// Walks the rectangle outline corner to corner. It passes each side's start, end and a
        /// side tag, so callers get the direction e - s along with the side.
        /// </summary>
        private void __ForEachLine(Action<PointD, PointD, SnapSideType> action)
        {
            if (action == null)
                return;
            var start = this.Location;
            var end = this.Location + this.Size;

            action(start, new PointD(start.X, end.Y), SnapSideType.Left);
            action(new PointD(start.X, end.Y), end, SnapSideType.Top);
            action(end, new PointD(end.X, start.Y), SnapSideType.Right);
            action(new PointD(end.X, start.Y), start, SnapSideType.Bottom);
            
        }
        /// <summary>
        /// Visits the four corners in the same walking order as __ForEachLine.
        /// </summary>
        private void __ForEachPoint(Action<PointD> action)
        {
            if (action == null)
                return;
            var start = this.Location;
            var end = this.Location + this.Size;

            action(start);
            action(new PointD(start.X, end.Y));
            action(end);
            action(new PointD(end.X, start.Y));
        }

        /// <summary>
        /// Used for hit testing. Any point inside the rectangle is at distance 0 and every other
        /// point is at double.MaxValue, so the block can only be picked from inside.
        /// </summary>
        public override double GetDistanceFromPoint(PointD drawingPoint)
        {
            double r = double.MaxValue;
            var bounds = new RectangleD(mLocation, mSize);

            if (bounds.Contains(drawingPoint))
            {
                r = 0;
            }
            return r;
        }

        /// <summary>
        /// Endpoint snapping offers the four corners.
        /// </summary>
        public override void SelectSnapPoint_End(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
            this.__ForEachPoint(p => snapSelector.Select(p));
        }

        /// <summary>
        /// Midpoint snapping offers the centre of each side, (s + e) / 2.
        /// </summary>
        public override void SelectSnapPoint_Mid(cDrawingSnapSelectorWithoutNormal snapSelector)
        {
            this.__ForEachLine((s, e, sd) => snapSelector.Select((s + e) / 2));
        }

        /// <summary>
        /// Nearest-point snapping offers the closest point on each side to the cursor, together
        /// with the side direction, this block and the side tag.
        /// </summary>
        public override void SelectSnapPoint_Near(cDrawingSnapSelectorNear snapSelector)
        {
            this.__ForEachLine((s, e, sd) => snapSelector.Select(Utils.GetNearestPointOfSegment(snapSelector.PlaceToFindPoint, s, e), e - s, this, sd));
        }

        /// <summary>
        /// Offers port anchors as connection targets, using the anchor lists filled during the last
        /// Draw. Anchor index i matches description index i, because __DrawInputs and __DrawOutputs
        /// add anchors in description order.
        /// </summary>
        public override void SelectSnapPoint_InpOut(cDrawingSnapSelectorInpOut snapSelector)
        {

            bool can_add;
            // An input is skipped if a left-side connector already ends on its id, so each input
            // accepts at most one link.
            if (snapSelector.ConnectionType == ConnectionType.Input)
            {
                for (int i = 0; i < InputsPoints.Count; i++)
                {
                    PointAndId pp = InputsPoints[i];
                    can_add = true;
                    foreach (Connector con in ConnectorList)
                    {
                        if (con.SideType == ConnectorSideType.Left && con.Link.ToEntityIdInput == pp.Id) { can_add = false; break; }
                    }
                    if (can_add)
                    {
                        // The same anchor is offered once per block side, each time with that
                        // side's direction vector. The side tag is always Left.
                        this.__ForEachLine((s, e, sd) => snapSelector.Select(pp.Point, e - s, this, ((CALLEREX.Description.EntityDescription)Entity.Description).Inputs[i].Id, SnapSideType.Left));
                    }
                }
            }
            else if (snapSelector.ConnectionType == ConnectionType.Output)
            {
                // Outputs have no occupancy check, so one output can be offered for any number of
                // links.
                for (int i = 0; i < OutputsPoints.Count; i++)
                {
                    PointAndId pp = OutputsPoints[i];
                    // The lambda runs synchronously inside __ForEachLine, so i is still the
                    // current loop index when it executes.
                    this.__ForEachLine((s, e, sd) => snapSelector.Select(pp.Point, e - s, this, ((CALLEREX.Description.EntityDescription)Entity.Description).Outputs[i].Id, SnapSideType.Right));
                }
            }
        }

        /// <summary>
        /// Perpendicular snapping keeps the foot of the perpendicular from OriginPoint on each
        /// side. A foot whose squared distance to the origin is not above 1e-7 is dropped, so a
        /// point lying on an edge does not snap to itself.
        /// </summary>
        public override void SelectSnapPoint_Perp(cDrawingSnapSelectorPerp snapSelector)
        {
            this.__ForEachLine((s, e, sd) => { PointD p; if (Utils.GetNearestPointOfSegment(snapSelector.OriginPoint, s, e, out p) && (p - snapSelector.OriginPoint).Module2 > 1e-7) snapSelector.Select(p); });
        }

        /// <summary>
        /// Rectangle selection tests only the normalized Bounds and ignores the port markers.
        /// </summary>
        public override bool IntersectsWithRectangle(RectangleD r)
        {
            return (this.Bounds.IntersectsWith(r));
        }

        /// <summary>
        /// Checks the segment against the four edges: two start from Location and two from the
        /// opposite corner Location + Size. The first crossing found returns true.
        /// </summary>
        public bool IntersectsWithSegment(PointD start, PointD end)
        {
            if (Utils.AreSegmentsIntersected(start, end, Location, Location + new PointD(Size.X, 0)))
                return (true);
            else if (Utils.AreSegmentsIntersected(start, end, Location, Location + new PointD(0, Size.Y)))
                return (true);
            else if (Utils.AreSegmentsIntersected(start, end, Location + Size, Location + new PointD(Size.X, 0)))
                return (true);
            else if (Utils.AreSegmentsIntersected(start, end, Location + Size, Location + new PointD(0, Size.Y)))
                return (true);
            else
                return (false);
        }

        /// <summary>
        /// Rounds both the origin and the size to the grid. The fields are written directly, so the
        /// MinSize clamp in the Size setter is skipped and OnObjectChanged is not called here.
        /// </summary>
        public void ArrangeOnGrid()
        {
            if (this.Drawing != null)
            {
                mLocation = __RoundToMultiple(mLocation, this.Drawing.GridCellSize);
                mSize = __RoundToMultiple(mSize, this.Drawing.GridCellSize);
            }
        }

        #region Отрисовка блока

        /// <summary>
        /// Построение рамок блока
        /// frame - рамка самого блока
        /// footnote - нижняя часть для имени типа енти
        /// </summary>
        private void __BulidFrame(cDrawingPaintArgs args, out Rectangle frame, out Rectangle footnote)
        {
            // The drawing point (X, Y + Size.Y) becomes the screen origin of the frame. The
            // frame's width and height are the screen differences to the mapped (X + Size.X, Y).
            var leftDown = args.DrawingToScreen(new PointD(this.mLocation.X, this.mLocation.Y + this.mSize.Y)).ToPoint();
            var rightUp = args.DrawingToScreen(new PointD(this.mLocation.X + this.mSize.X, this.mLocation.Y)).ToPoint();

            // Footnote height is a drawing constant scaled to screen pixels and rounded to whole
            // pixels.
            int descrHeight = (int)Math.Round(Constants.Block.FootnoteSize * args.ScaleFactor);

            frame = new Rectangle(leftDown.X, leftDown.Y, rightUp.X - leftDown.X, rightUp.Y - leftDown.Y);
            // The footnote is a full-width band along the bottom edge of the frame.
            footnote = new Rectangle(frame.X, frame.Y + frame.Height - descrHeight, frame.Width, descrHeight);
        }

        /// <summary>
        /// Fills the body with the block colour and the footnote band with the entity category
        /// colour. The black outline is drawn last so the fills do not cover it.
        /// </summary>
        private void __DrawFrame(cDrawingPaintArgs args, Rectangle frame, Rectangle footnote)
        {
            using (var solidBrush = new SolidBrush(this.mColor))
                args.Graphics.FillRectangle(solidBrush, frame);
            using (var footnoteBrush = new SolidBrush(((CALLEREX.Description.EntityDescription)Entity.Description).CategoryType.Color))
                args.Graphics.FillRectangle(footnoteBrush, footnote);
            args.Graphics.DrawRectangle(Pens.Black, frame);
        }

        /// <summary>
        /// Draws the entity name wrapped to the frame width and returns the screen height it used.
        /// Later steps use that height as the offset for the text below it.
        /// </summary>
        private void __DrawHeaderText(cDrawingPaintArgs args, Rectangle frame, out Size headerBounds)
        {
            headerBounds = new Size(0, 0);

            using (var comboBoldFont = new Font("Arial", (float)(Constants.Block.HeaderFontSize * args.ScaleFactor)))
            {
                string name = Entity["Name"].Parameter.ToString();

                Size aboveSize = new Size(frame.Width, 0);
                // The height of "A" serves as one text line. It is used to round the header cap
                // down to whole lines.
                Size lineSize = TextRenderer.MeasureText(args.Graphics, "A", comboBoldFont);
                Size newSize = TextRenderer.MeasureText(args.Graphics, name, comboBoldFont, aboveSize, TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);

                // For example, a scaled cap of 50 px with 15 px lines gives 45. A name that wraps
                // to two lines (30 px) then uses 30, and one that wraps to four lines is clipped
                // to 45.
                int headerVolume = __RoundDownToMultiple((int)(Constants.Block.HeaderSizeMax * args.ScaleFactor), lineSize.Height);
                headerBounds = new Size(frame.Width, Math.Min(headerVolume, newSize.Height));

                // The header area starts at the frame origin, so the name sits at the top of the
                // block.
                var headerSizeArea = new Rectangle(frame.Location, new Size(frame.Width, headerBounds.Height));

                TextRenderer.DrawText(args.Graphics, name, comboBoldFont, headerSizeArea, Color.Black, TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);
            }
        }

        /// <summary>
        /// Lists enum and value properties as "Name: value" lines and draws them just below the
        /// header, cyOffset pixels from the frame top. Other property kinds are skipped.
        /// </summary>
        private void __DrawParams(cDrawingPaintArgs args, Rectangle frame, int cyOffset, out Size paramsBounds)
        {
            paramsBounds = new Size(0,0);

            // Each property is appended with AppendLine, so the text ends with a line break, which
            // the trim below removes.
            StringBuilder param_names = new StringBuilder();
            foreach (var item in Entity.Properties)
            {
                if (item is CALLEREX.EnumProperty)
                {
                    CALLEREX.EnumProperty ep = item as CALLEREX.EnumProperty;
                    var ep1 = ep.Description as CALLEREX.Description.EnumPropertyDescription;
                    // The enum property's Index selects the displayed option from the enum type's
                    // option strings.
                    param_names.AppendLine(ep.Description.Name + ": " + ep1.EnumType.OptionsToString().ToArray()[ep.Index]);
                }
                else if (item is CALLEREX.ValueProperty)
                {
                    CALLEREX.ValueProperty vp = item as CALLEREX.ValueProperty;
                    param_names.AppendLine(vp.Description.Name + ": " + vp.Parameter.ToString());
                }
            }
            // удаляем лишние переносы строк в конце, чтобы не было пустого места
            string nams = param_names.ToString().TrimEnd(new char[] { '\r', '\n' });

            using (var font = new Font("Arial", Constants.Block.TextFontSize * (float)args.ScaleFactor))
            {                
                Size aboveSize = new Size(frame.Width, 0);
                Size lineSize = TextRenderer.MeasureText(args.Graphics, "A", font);
                Size newSize = TextRenderer.MeasureText(args.Graphics, nams, font, aboveSize, TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);

                // Caps the parameter block at ParamsSizeMax scaled, rounded down to whole lines in
                // the same way as the header.
                int paramsVolume = __RoundDownToMultiple((int)(Constants.Block.ParamsSizeMax * args.ScaleFactor), lineSize.Height);
                paramsBounds = new Size(frame.Width, Math.Min(paramsVolume, newSize.Height));

                // Placed below the header by cyOffset pixels. Text that does not fit in the capped
                // height is clipped.
                var paramsDrawArea = new Rectangle(new Point(frame.Location.X, frame.Location.Y + cyOffset), new Size(frame.Width, paramsBounds.Height));
                TextRenderer.DrawText(args.Graphics, nams, font, paramsDrawArea, Color.Black, TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);

            }
        }

        /// <summary>
        /// Spaces the inputs evenly down the left edge, records their anchors and draws a triangle
        /// for each one. cyScaledOffset is the header plus parameter height converted back to
        /// drawing units.
        /// </summary>
        private void __DrawInputs(cDrawingPaintArgs args, Rectangle frame, double cyScaledOffset, CALLEREX.Description.EntityDescription edescr, Pen pen)
        {
            if (edescr.Inputs == null) return;
            // The free height between the text and the footnote is split into Count + 1 gaps. For
            // example, Size.Y 200, text 40 and footnote 20 leave 140, which gives a 35 gap for
            // three inputs.
            double inputOffset = (this.mSize.Y - cyScaledOffset - Constants.Block.FootnoteSize) / (((CALLEREX.Description.EntityDescription)Entity.Description).Inputs.Count + 1);

            // Starts just below the text area; the text occupies the largest drawing Y values.
            // Continuing the example with Location.Y = 0, the start is 160 and the anchors fall at
            // 125, 90 and 55.
            double INPflagY = mLocation.Y + mSize.Y - cyScaledOffset;

            // Cleared before refilling so that anchors from an earlier port list or an earlier
            // size do not remain.
            InputsPoints.Clear();

            for (int i = 0; i < edescr.Inputs.Count; i++)
            {
                // point1 and point3 lie on the left edge at ±InputsOffsetY around the anchor.
                // point2 lies InputsOffsetX inside the block, so the triangle points inward.
                var point1 = args.DrawingToScreen(new PointD(this.mLocation.X, INPflagY - inputOffset  - Constants.Block.InputsOffsetY)).ToPoint();
                var point2 = args.DrawingToScreen(new PointD(this.mLocation.X + Constants.Block.InputsOffsetX, INPflagY - inputOffset)).ToPoint();
                var point3 = args.DrawingToScreen(new PointD(this.mLocation.X, INPflagY - inputOffset + Constants.Block.InputsOffsetY)).ToPoint();

                // The anchor is on the left edge in drawing units, which is where connectors and
                // input snapping attach.
                InputsPoints.Add(new PointAndId() { Id = edescr.Inputs[i].Id, Point = new PointD(mLocation.X, INPflagY - inputOffset) });

                // A single input is drawn without a label.
                if (edescr.Inputs.Count > 1 && DisplayInputsNames)
                {
                    using (var font = new Font("Arial", Constants.Block.TextFontSize * (float)args.ScaleFactor))
                    {
                        string inputs_name = edescr.Inputs[i].Name.ToString();

                        Size aboveSize = new Size(frame.Width / 2, 0);

                        Size newSize = TextRenderer.MeasureText(args.Graphics, inputs_name, font, aboveSize);

                        // The label starts at the x of the triangle apex, just below the triangle.
                        var paramsDrawArea = new Rectangle(new Point(point2.X, point3.Y + (int)(Constants.Block.InputsOffsetY / 1.5)), new Size(frame.Width, newSize.Height));

                        TextRenderer.DrawText(args.Graphics, inputs_name, font, paramsDrawArea, Color.Black, TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);
                    }
                }
                // The triangle is filled only when a link with both entities set arrives at this
                // input on the left side. The outline below is drawn over the fill.
                foreach (Connector con in ConnectorList)
                {
                    if (con.Link != null && con.Link.FromEntity != null && con.Link.ToEntity != null && con.SideType == ConnectorSideType.Left && con.Link.ToEntityIdInput == edescr.Inputs[i].Id)
                    {
                        using (var solidBrush = new SolidBrush(this.mInputColor))
                            args.Graphics.FillPolygon(solidBrush, new Point[] { point1, point2, point3 });
                    }
                }
            
                pen = args.GetSolidPen(Color.Black);
                args.Graphics.DrawLine(pen, point1, point2);
                args.Graphics.DrawLine(pen, point2, point3);
                args.Graphics.DrawLine(pen, point3, point1);

                // Moves down one gap to the next input position.
                INPflagY -= inputOffset;
            }
        }

        /// <summary>
        /// Mirrors __DrawInputs on the right edge. Each output gets a bracket of three lines that
        /// is open toward the block edge, and the bracket is filled when the output has a complete
        /// link leaving it.
        /// </summary>
        private void __DrawOutputs(cDrawingPaintArgs args, Rectangle frame, double cyScaledOffset, CALLEREX.Description.EntityDescription edescr, Pen pen)
        {
            if (edescr.Outputs == null) return;
            // Uses the same Count + 1 split as the inputs, so the outputs line up with the inputs
            // when the counts are equal.
            double outputOffset = (this.mSize.Y - cyScaledOffset - Constants.Block.FootnoteSize) / (((CALLEREX.Description.EntityDescription)Entity.Description).Outputs.Count + 1);

            double OUTflagY = mLocation.Y + mSize.Y - cyScaledOffset;
            // Outputs sit on the right edge, at X + Size.X.
            double OUTflagX = mLocation.X + mSize.X;

            // Cleared and refilled for every draw, like InputsPoints.
            OutputsPoints.Clear();
            //то же что и для входов
            for (int i = 0; i < edescr.Outputs.Count; i++)
            {
                // The anchor is recorded before drawing, in description order, so index i matches
                // Outputs[i].
                OutputsPoints.Add(new PointAndId() { Id = edescr.Outputs[i].Id, Point = new PointD(OUTflagX, OUTflagY - outputOffset) });

                // point1 and point4 lie on the right edge and point2 and point3 lie OutputsOffsetX
                // inward, at ±OutputsOffsetY around the anchor.
                var point1 = args.DrawingToScreen(new PointD(OUTflagX, OUTflagY - outputOffset - Constants.Block.OutputsOffsetY)).ToPoint();
                var point2 = args.DrawingToScreen(new PointD(OUTflagX - Constants.Block.OutputsOffsetX, OUTflagY - outputOffset - Constants.Block.OutputsOffsetY)).ToPoint();
                var point3 = args.DrawingToScreen(new PointD(OUTflagX - Constants.Block.OutputsOffsetX, OUTflagY - outputOffset + Constants.Block.OutputsOffsetY)).ToPoint();
                var point4 = args.DrawingToScreen(new PointD(OUTflagX, OUTflagY - outputOffset + Constants.Block.OutputsOffsetY)).ToPoint();

                // A single output is drawn without a label.
                if (edescr.Outputs.Count > 1 && DisplayOutputsNames)
                {
                    using (var font = new Font("Arial", Constants.Block.TextFontSize * (float)args.ScaleFactor))
                    {
                        string output_name = edescr.Outputs[i].Name.ToString();

                        Size newSize = TextRenderer.MeasureText(args.Graphics, output_name, font, new Size(0, 0));

                        // Output labels are right-aligned in the right half of the frame. The
                        // width is reduced by the scaled marker offset so the text ends before the
                        // marker.
                        var paramsDrawArea = new Rectangle(new Point(frame.Location.X + frame.Width / 2, point3.Y + (int)Constants.Block.OutputsOffsetX / 3), new Size(frame.Width / 2 - (int)(Constants.Block.OutputsOffsetX * args.ScaleFactor), newSize.Height));

                        TextRenderer.DrawText(args.Graphics, output_name, font, paramsDrawArea, Color.Black, TextFormatFlags.Right | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak);
                    }
                }
                foreach (Connector con in ConnectorList)
                {
                    // The fill is chosen by matching the link's FromEntityIdOutput with this
                    // output's id on right-side connectors.
                    if (con.Link != null && con.Link.FromEntity != null && con.Link.ToEntity != null && con.SideType == ConnectorSideType.Right && con.Link.FromEntityIdOutput == edescr.Outputs[i].Id)
                    {
                        using (var solidBrush = new SolidBrush(this.mOutputColor))
                            args.Graphics.FillPolygon(solidBrush, new Point[] { point1, point2, point3, point4 });
                    }
                }
                
                pen = args.GetSolidPen(Color.Black);
                args.Graphics.DrawLine(pen, point1, point2);
                args.Graphics.DrawLine(pen, point2, point3);
                args.Graphics.DrawLine(pen, point3, point4);

                // Moves down one gap to the next output position.
                OUTflagY -= outputOffset;
            }
        }

        #endregion


        /// <summary>
        /// The steps run in a fixed order. The frame and footnote come first, then the header, then
        /// the parameters below it. The combined text height sets where the ports start. The ports
        /// rebuild the anchor lists, and the connectors are moved last so they use the fresh
        /// anchors. Entity must be set and its Description must be an EntityDescription.
        /// </summary>
        public override void Draw(cDrawingPaintArgs args)
        {
            Rectangle frame, footnote;
            this.__BulidFrame(args, out frame, out footnote);

            // The frame is filled before any text so that the text stays visible.
            this.__DrawFrame(args, frame, footnote);

            Size headerBounds;
            this.__DrawHeaderText(args, frame, out headerBounds);

            Size paramsBounds = new Size(0, 0);
            // The header height is passed as the vertical offset so the parameters start right
            // under the name.
            this.__DrawParams(args, frame, headerBounds.Height, out paramsBounds);

            // Converts the screen pixel height of the text back to drawing units. The port layout
            // works in drawing coordinates.
            double cyScaledOffset = (headerBounds.Height + paramsBounds.Height) / args.ScaleFactor;

            var edescr = Entity.Description as CALLEREX.Description.EntityDescription;
            var pen = args.GetActivePen(this.Color);

            // Inputs and outputs must be drawn before UpdateConnectorsPoints, because they refill
            // InputsPoints and OutputsPoints.
            this.__DrawInputs(args, frame, cyScaledOffset, edescr, pen);
            this.__DrawOutputs(args, frame, cyScaledOffset, edescr, pen);
            UpdateConnectorsPoints();
        }

        /// <summary>
        /// The numeric order is the index into mControlPoints and into the move array in
        /// MoveControlPointsTo: TopLeft 0, TopRight 1, BottomRight 2, BottomLeft 3.
        /// </summary>
        public enum ControlPointType { TopLeft, TopRight, BottomRight, BottomLeft }
        /// <summary>
        /// Corner handle of a block. It stores only its owner and corner type and computes its
        /// position from the owner's current Location and Size on every read.
        /// </summary>
        public class ControlPoint : cDrawingControlPoint
        {
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
            public cDrawingBlock Rectangle { get; private set; }
            public override cDrawingObject Owner { get { return Rectangle; } }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
            public ControlPointType Type { get; private set; } = ControlPointType.BottomLeft;

            /// <summary>
            /// TopLeft is Location and BottomRight is Location + Size. The other two corners mix
            /// one coordinate from each. A handle with no owner reports PointD.Empty.
            /// </summary>
            public PointD Location
            {
                get
                {
                    if (Rectangle == null)
                        return PointD.Empty;

                    PointD origin = this.Rectangle.Location;
                    PointD originPlusSize = this.Rectangle.Location + this.Rectangle.Size;

                    switch (this.Type)
                    {
                        case ControlPointType.BottomLeft: return new PointD(origin.X, originPlusSize.Y);
                        case ControlPointType.BottomRight: return originPlusSize;
                        case ControlPointType.TopLeft: return origin;
                        case ControlPointType.TopRight: return new PointD(originPlusSize.X, origin.Y);
                        // Reached only for a Type value outside the four enum members.
                        default: throw new InvalidOperationException("invalid point type");
                    }
                }
            }
            protected override PointD OnGetLocation() { return Location; }
            private void __UpdatePoints(PointD origin, PointD originPlusSize)
            {
                if (Rectangle == null)
                    return;

                this.Rectangle.Location = origin;
                this.Rectangle.Size = originPlusSize - origin;
            }

            /// <summary>
            /// The owner is fixed at construction; Rectangle and Type have private setters.
            /// </summary>
            public ControlPoint(cDrawingBlock owner, ControlPointType pointType)
            {
                this.Rectangle = owner;
                this.Type = pointType;
            }

            /// <summary>
            /// Corners are part of the block itself, so deleting one is refused and Delete throws.
            /// </summary>
            public override bool CanBeDeleted { get { return false; } }
            public override void Delete()
            {
                throw new InvalidOperationException("rectangle control point cannot be deleted");
            }

            /// <summary>
            /// Selection changes are passed to the owning block, which forwards them to its drawing
            /// when it has one.
            /// </summary>
            protected override void OnSelectedChanged()
            {
                base.OnSelectedChanged();

                this.Rectangle?.PerformControlPointSelectedChanged(this);
            }
        }

        /// <summary>
        /// Does nothing for a block that is not attached to a drawing.
        /// </summary>
        private void PerformControlPointSelectedChanged(ControlPoint p)
        {
            if (this.Drawing != null)
                this.Drawing.PerformControlPointSelectedChanged(p);
        }
        /// <summary>
        /// Applies a drag of one or more corners. It returns false, leaving the block unchanged,
        /// when a single dragged corner crosses the opposite corner. Otherwise it stores the new
        /// rectangle, raises OnObjectChanged once and returns true. Connector offsets are adjusted
        /// only for single-corner drags.
        /// </summary>
        public override bool MoveControlPointsTo(IEnumerable<KeyValuePair<cDrawingControlPoint, PointD>> pointsAndLocations)
        {
            if (pointsAndLocations == null)
                throw new ArgumentNullException(nameof(pointsAndLocations));

            // The result has one entry per corner, indexed by (int)Type, and says whether that
            // corner moves and to where.
            MoveAndLocation[] pl = this.MakeMoveAndLocations<ControlPoint>(pointsAndLocations, mControlPoints.Length, (cp) => (int)cp.Type);

            int mvCount = 0;
            foreach (var item in pl)
            {
                if (item.Move)
                    ++mvCount;
            }

            // If no corner of this block is in the set, the call succeeds without changing
            // anything.
            if (mvCount == 0)
                return (true);

            // lod and pod are the working origin and far corner. lol and pol keep the original
            // corners so connector offsets can be measured from them.
            PointD lod = mLocation;
            PointD pod = mLocation + mSize;

            PointD lol = mLocation;
            PointD pol = mLocation + mSize;

            // When three or four corners move together, the drag is treated as a translation. The
            // delta is taken from the highest-index moving corner and applied to both corners, so
            // the size is kept.
            if (mvCount >= 3)
            {
                PointD delta = PointD.Empty;
                for (int i = mControlPoints.Length - 1; i >= 0; --i)
                {
                    if (pl[i].Move)
                    {
                        delta = pl[i].Location - this.mControlPoints[i].Location;
                        break;
                    }
                }

                lod = lod + delta;
                pod = pod + delta;
            }

            #region перемещение углов
            // A single corner moves: that corner is set, the opposite corner stays fixed, and the
            // moved corner is pushed back if the block would fall below MinSize.
            if (mvCount == 1)
            {
                if (pl[0].Move)
                {
                    // TopLeft may not pass the far corner on either axis.
                    if (pl[0].Location.X > pod.X || pl[0].Location.Y > pod.Y)
                        return (false);
                    lod = pl[0].Location;

                    // For example, with the far corner at X 100 and MinSize.X 50, dragging to X 70
                    // sets lod.X to 50.
                    if ((Math.Abs(pod.X - lod.X)) < MinSize.X) lod.X = pod.X - MinSize.X;
                    if ((Math.Abs(pod.Y - lod.Y)) < MinSize.Y) lod.Y = pod.Y - MinSize.Y;

                    // Connectors on the two sides meeting at this corner are shifted by the
                    // corner's displacement.
                    foreach (Connector conn1 in ConnectorList)
                    {
                        if(conn1.SideType == ConnectorSideType.Top || conn1.SideType == ConnectorSideType.Left)
                        {
                            var point = new PointD(lod.X - lol.X, lod.Y - lol.Y);
                            conn1.SetPointOffset(point);

                        }
                    }
                }
                // TopRight changes the far X and the origin Y. It is rejected if it crosses the
                // origin in X or the far corner in Y.
                if (pl[1].Move)
                {
                    if (pl[1].Location.X < lod.X || pl[1].Location.Y > pod.Y)
                        return (false);
                    pod.X = pl[1].Location.X; lod.Y = pl[1].Location.Y;

                    if ((Math.Abs(pod.X - lod.X)) < MinSize.X) pod.X = lod.X + MinSize.X;
                    if ((Math.Abs(pod.Y - lod.Y)) < MinSize.Y) lod.Y = pod.Y - MinSize.Y;
                    foreach (Connector conn1 in ConnectorList)
                    {
                        if (conn1.SideType == ConnectorSideType.Top || conn1.SideType == ConnectorSideType.Right)
                        {
                            // The Y shift is proportional to how far the connector lies from the
                            // fixed edge. For example, with lol.Y 0, pol.Y 100 and a connector at
                            // Y 25, the factor is 0.75, so moving lod.Y to -20 shifts it by -15.
                            var point = new PointD(pod.X - pol.X, (conn1.Point.Y - pol.Y) / (lol.Y - pol.Y) * (lod.Y - lol.Y));
                            conn1.SetPointOffset(point);
                        }
                    }
                }
                // BottomRight sets the far corner outright. It is rejected if it crosses the
                // origin on either axis.
                if (pl[2].Move)
                {
                    if (pl[2].Location.X < lod.X || pl[2].Location.Y < lod.Y)
                        return (false);
                    pod = pl[2].Location;

                    if ((Math.Abs(pod.X - lod.X)) < MinSize.X) pod.X = lod.X + MinSize.X;
                    if ((Math.Abs(pod.Y - lod.Y)) < MinSize.Y) pod.Y = lod.Y + MinSize.Y;
                    foreach (Connector conn1 in ConnectorList)
                    {
                        if (conn1.SideType == ConnectorSideType.Bottom || conn1.SideType == ConnectorSideType.Right)
                        {
                            var point = new PointD(pod.X - pol.X, pod.Y - pol.Y);
                            conn1.SetPointOffset(point);
                        }
                    }
                }
                // BottomLeft changes the origin X and the far Y, and it is checked against the
                // opposite corner in the same way.
                if (pl[3].Move)
                {
                    if (pl[3].Location.X > pod.X || pl[3].Location.Y < lod.Y)
                        return (false);
                    lod.X = pl[3].Location.X; pod.Y = pl[3].Location.Y;

                    if ((Math.Abs(pod.X - lod.X)) < MinSize.X) lod.X = pod.X - MinSize.X;
                    if ((Math.Abs(pod.Y - lod.Y)) < MinSize.Y) pod.Y = lod.Y + MinSize.Y;
                    foreach (Connector conn1 in ConnectorList)
                    {
                        if (conn1.SideType == ConnectorSideType.Bottom || conn1.SideType == ConnectorSideType.Left)
                        {
                            var point = new PointD(lod.X - lol.X, pod.Y - pol.Y);
                            conn1.SetPointOffset(point);
                        }
                    }
                }
            }
            // Two corners moving together: adjacent corners move the shared side, and diagonal
            // corners define the whole rectangle. No crossing check or connector adjustment is
            // done here; only the final MinSize clamp applies.
            if(mvCount == 2)
            {
                if(pl[0].Move && pl[1].Move)
                {
                    lod.Y = pl[0].Location.Y;
                }
                else if(pl[0].Move && pl[2].Move)
                {
                    lod = pl[0].Location;
                    pod = pl[2].Location;

                }
                else if(pl[0].Move && pl[3].Move)
                {
                    lod.X = pl[0].Location.X;
                }
                else if (pl[1].Move && pl[2].Move)
                {
                    pod.X = pl[1].Location.X;
                }
                else if (pl[1].Move && pl[3].Move)
                {
                    // For the TopRight and BottomLeft diagonal, the origin and the far corner are
                    // rebuilt from one coordinate of each point.
                    lod = new PointD(pl[3].Location.X, pl[1].Location.Y);
                    pod = new PointD(pl[1].Location.X, pl[3].Location.Y);

                }
                else if (pl[2].Move && pl[3].Move)
                {
                    pod.Y = pl[2].Location.Y;
                }
            }


            // A final clamp after every case extends the far corner. For example, lod.X 0, pod.X
            // 30 and MinSize.X 50 give pod.X 50.
            if ((Math.Abs(pod.X - lod.X)) < MinSize.X) pod.X = lod.X + MinSize.X;
            if ((Math.Abs(pod.Y - lod.Y)) < MinSize.Y) pod.Y = lod.Y + MinSize.Y;


            #endregion


            // The origin is snapped like the Location setter, but the far corner is not snapped.
            // With a cell of 10, lod (13, 27) and pod (113, 127) give Location (10, 30) and Size
            // (103, 97).
            this.mLocation = Drawing == null ? lod : (Drawing.SnapToGridEn ? __RoundToMultiple(lod, Drawing.GridCellSize) : lod);
            // Size is measured from the snapped origin, so the far corner stays where it was
            // dragged. The field is assigned directly, skipping the setter.
            this.mSize = pod - mLocation;
            OnObjectChanged();

            return (true);
        }

        /// <summary>
        /// Returns the block's own array, so callers see the same handle objects.
        /// </summary>
        public override cDrawingControlPoint[] GetControlPoints() { return this.mControlPoints; }

        /// <summary>
        /// Moves through the Location setter, so snapping applies. With a cell of 10, Location (10,
        /// 10) and delta (3, 0) round back to (10, 10), so small moves can have no effect.
        /// </summary>
        public override void MoveBy(PointD delta)
        {
            if (delta.X == 0.0 && delta.Y == 0.0)
                return;
            this.Location += delta;
        }

        /// <summary>
        /// Debug text showing the raw location and size fields.
        /// </summary>
        public override string ToString()
        {
            return "Rectangle: Location=" + this.mLocation + "; Size=" + this.mSize;
        }

        /// <summary>
        /// Appends without checking, so adding the same connector twice lists it twice.
        /// </summary>
        public void AddConnector(Connector conn)
        {
            this.ConnectorList.Add(conn);
        }

        public void RemoveConnector(Connector conn)
        {
            this.ConnectorList.Remove(conn);
        }
        /// <summary>
        /// Each connector's clearLineConnectors runs before the list is emptied.
        /// </summary>
        public void clearConnectors()
        {
            for(int i = 0; i < ConnectorList.Count; i++)
            {
                ConnectorList[i].clearLineConnectors();
            }
            this.ConnectorList.Clear();
        }


        /// <summary>
        /// Обновить точки соединения входов и выходов
        /// </summary>
        private void UpdateConnectorsPoints()
        {
            // Only connectors with a link whose two entities are both set are repositioned. Top
            // and Bottom connectors are left as they are.
            foreach (Connector link_point in this.ConnectorList)
            {

                if (link_point.Link != null && link_point.Link.FromEntity != null && link_point.Link.ToEntity != null)
                {

                    if (link_point.SideType == ConnectorSideType.Right)
                    {                        
                        var link_id = link_point.Link.FromEntityIdOutput;

                        // An output link takes the anchor whose id equals the link's
                        // FromEntityIdOutput. The id must be present in OutputsPoints, because
                        // Find returns null when nothing matches and Point is then read from null.
                        PointAndId poutId = this.OutputsPoints.Find(x => x.Id == link_id);

                        link_point.Point = poutId.Point;

                    }
                    else if (link_point.SideType == ConnectorSideType.Left)
                    {
                        var link_id = link_point.Link.ToEntityIdInput;

                        // An input link takes the anchor matching ToEntityIdInput, and the same
                        // presence requirement applies to InputsPoints.
                        PointAndId pinpId = this.InputsPoints.Find(x => x.Id == link_id);

                        link_point.Point = pinpId.Point;
                    }
                }
            }
        }



        /// <summary>
        /// Removes the connectors whose Link compares equal to the given link with ==.
        /// </summary>
        public void RemoveLinkConnector(CALLEREX.Link link)
        {
            for (int i = 0; i < ConnectorList.Count; i++)
            {
                Connector conn = ConnectorList[i];
                if (conn.Link == link)                
                    ConnectorList.Remove(conn);
                
            }
        }
    }
}
