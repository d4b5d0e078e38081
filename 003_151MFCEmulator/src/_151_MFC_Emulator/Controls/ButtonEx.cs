/*
 * Draws a custom-painted button in six layers in OnPaint: a vertical gradient between the top and
 * bottom colors, a white highlight fading downward over the upper part, a half-ellipse glow while
 * the pointer hovers over an enabled button, an optional centered image, the text, and a border.
 * The mouse overrides set the hover flag, which repaints only when it changes. Setting TextAlign
 * caches the horizontal and vertical string alignments that OnPaint uses. Setting Enabled through
 * this class swaps the gradient colors.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace _151_MFC_Emulator.Controls
{
    class ButtonEx : Control
    {
        private Color mTopColor = SystemColors.ControlDark;
        private Color mBottomColor = SystemColors.Control;
        private Color mHighLightColor = Color.FromArgb(255, 255, 255);
        private Color mGlowColor = Color.FromArgb(255, 255, 255);
        private Image mImage = null;
        private ContentAlignment mTextAlign = ContentAlignment.MiddleCenter;
        private StringAlignment mTextAlignH = StringAlignment.Center;
        private StringAlignment mTextAlignV = StringAlignment.Center;
        private bool mMouseHover = false;

        /// <summary>
        /// The setter returns early on an unchanged value and splits a new one into the two cached
        /// StringAlignment fields. It does not invalidate, so the new alignment appears at the next
        /// paint.
        /// </summary>
        public virtual ContentAlignment TextAlign
        {
            get { return mTextAlign; }
            set
            {
                if (value == mTextAlign) return;
                mTextAlign = value;
                __ContentAlignmentToStringAlignment(mTextAlign, out mTextAlignH, out mTextAlignV);
            }
        }

        public Color TopColor { get { return mTopColor; } set { mTopColor = value; } }

        public Color BottomColor { get { return mBottomColor; } set { mBottomColor = value; } }

        /// <summary>
        /// This hides Control.Enabled with new, so the color swap happens only when the property is
        /// set through a ButtonEx-typed reference. Setting it through a Control reference changes
        /// only base.Enabled. Enabled gets the active-caption pair and disabled gets the control
        /// pair.
        /// </summary>
        public new bool Enabled {
            get { return base.Enabled; }
            set
            {
                if (value)
                {
                    TopColor = SystemColors.ActiveCaption;
                    BottomColor = SystemColors.GradientActiveCaption;
                }
                else
                {
                    TopColor = SystemColors.ControlDark;
                    BottomColor = SystemColors.Control;
                }
                base.Enabled = value;
            }
        }

        /// <summary>
        /// The setter refreshes only on a real change, so a stream of mouse-move calls repaints
        /// once on entry and once on leaving.
        /// </summary>
        protected bool MouseHoverButton
        {
            get { return mMouseHover; }
            set
            {
                if (mMouseHover == value) return;
                mMouseHover = value;
                Refresh();
            }
        }

        /// <summary>
        /// UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer makes OnPaint draw
        /// everything into a back buffer. ResizeRedraw repaints on every size change.
        /// </summary>
        public ButtonEx()
            : base()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// These overrides do not call base, so the control's MouseMove, MouseEnter and MouseLeave
        /// events are not raised.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            MouseHoverButton = true;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            MouseHoverButton = true;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            MouseHoverButton = false;
        }

        /// <summary>
        /// Averages each channel with integer division and returns an opaque color, dropping both
        /// alphas. For example, (255,0,100) with (0,0,0) gives (127,0,50).
        /// </summary>
        protected Color MixColors(Color Color1, Color Color2)
        {
            int r = (Color1.R + Color2.R) / 2;
            int g = (Color1.G + Color2.G) / 2;
            int b = (Color1.B + Color2.B) / 2;

            return Color.FromArgb(r, g, b);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics G = e.Graphics;
            int GW = this.Width;
            int GH = this.Height;
            Color bgTopColor = mTopColor;
            Color bgBottomColor = mBottomColor;

            // bottom layer
            if (!Enabled)
            {
                bgTopColor = MixColors(bgTopColor, BackColor);
                bgBottomColor = MixColors(bgBottomColor, BackColor);
            }
            // The brush rectangle extends one pixel past each edge, so the filled area lies inside
            // a single gradient span.
            using (Brush b = new LinearGradientBrush(new Rectangle(-1, -1, GW + 2, GH + 2), bgTopColor, bgBottomColor, LinearGradientMode.Vertical))
            {
                G.FillRectangle(b, 0, 0, GW, GH);
            }

            // second layer
            using (Brush b = new LinearGradientBrush(
                new RectangleF(-1f, -1f, GW + 2f, GH / 2.5f + 2f),
                mHighLightColor,
                Color.FromArgb(0, mHighLightColor),
                LinearGradientMode.Vertical))
            {
                // The highlight covers the top GH/2.5 pixels, fading from white to fully
                // transparent. With GH 25 the brush spans 12 pixels and the fill is 8 pixels high,
                // starting at y 1.
                G.FillRectangle(b, 1f, 1f, GW - 2f, GH / 2.5f - 2f);
            }

            // third
            if (mMouseHover && Enabled)
            {
                using (GraphicsPath P = new GraphicsPath())
                {
                    // With GW 100 and GH 30, p1 is 29, p2 is 14, p3 is 3 and p4 is 94. The ellipse
                    // box is (3,14,91,30), and the 180-degree sweep starting at 180 keeps its
                    // upper half: a dome from y 14 down to a flat base at y 29.
                    int p1 = GH - 1;
                    int p2 = p1 - GH / 2;
                    int p3 = 3;
                    int p4 = GW - p3 - 3;
                    P.AddArc(p3, p2, p4 - p3, (p1 - p2) * 2, 180f, 180f);
                    P.CloseFigure();
                    using (PathGradientBrush B = new PathGradientBrush(P))
                    {
                        // The gradient center sits at the middle of the flat base, with glow at
                        // alpha 170 fading to transparent at the arc.
                        B.CenterPoint = new PointF((float)(p3 + p4) / 2f, p1);
                        B.CenterColor = Color.FromArgb(170, mGlowColor);
                        B.SurroundColors = new Color[] { Color.FromArgb(0, mGlowColor) };
                        G.FillPath(B, P);
                    }
                }
            }

            // forth
            if (mImage != null)
            {
                // Source and destination rectangles are the same size, so the image is not scaled.
                // An image wider or taller than the button gets negative offsets and is cropped
                // evenly on both sides.
                G.DrawImage(
                    mImage,
                    new Rectangle((GW - mImage.Width) / 2, (GH - mImage.Height) / 2, mImage.Width, mImage.Height),
                    new Rectangle(0, 0, mImage.Width, mImage.Height),
                    GraphicsUnit.Pixel);
            }

            // fifth
            using (Brush B = new SolidBrush(this.ForeColor))
            {
                using (StringFormat SF = new StringFormat{ Alignment = mTextAlignH, LineAlignment = mTextAlignV})
                {
                    G.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    G.SmoothingMode = SmoothingMode.HighQuality;
                    G.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                    G.TextContrast = 10;
                    // The text box is inset horizontally by a quarter of the height, using integer
                    // division. With GW 100 and GH 30 it starts at x 7 and is 85 wide.
                    G.DrawString(Text, Font, B, new RectangleF(GH / 4, 0, GW - GH / 2, GH), SF);
                }
            }

            // sixth
            using (Pen p = new Pen(mTopColor))
            {
                G.DrawRectangle(p, 0, 0, GW, GH);
            }
        }

        /// <summary>
        /// ContentAlignment values are distinct bits, so each mask tests one row or one column.
        /// BottomRight gives Far for both axes, and a value matching no mask falls back to Center.
        /// </summary>
        private void __ContentAlignmentToStringAlignment(ContentAlignment ca, out StringAlignment hAlignment, out StringAlignment vAlignment)
        {
            vAlignment = (ca & (ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight)) != 0 ? StringAlignment.Near :
                         (ca & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0 ? StringAlignment.Center :
                         (ca & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0 ? StringAlignment.Far : StringAlignment.Center;
            hAlignment = (ca & (ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft)) != 0 ? StringAlignment.Near :
                         (ca & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0 ? StringAlignment.Center :
                         (ca & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0 ? StringAlignment.Far : StringAlignment.Center;
        }
    }
}
