/*
 * Owner-drawn button that paints itself entirely in OnPaint from a few stored fields: a vertical
 * gradient, a fading white sheen over the upper part, a white glow while the mouse hovers, an
 * optional centered image, aligned text and a one-pixel border. Most property setters store a
 * value and request a repaint. IsHighlighted swaps the gradient between two system color pairs,
 * and the hiding Enabled property drives it. Mouse enter, move and leave toggle the hover flag,
 * which repaints at once. TextAlign is converted to a horizontal and vertical StringAlignment when
 * set, so painting uses the cached pair.
 */
using System.Windows.Forms;
using System.Drawing;

namespace PhotoAnalyzer.Controls
{
    /// <summary>
    /// Owner-draw button control.
    /// </summary>
    internal class ButtonEx : Control
    {
        private Image mImage = null;
        private bool mMouseHover = false;
        private bool mHighlighted = false;

        /// <summary>
        /// Button label.
        /// </summary>
        public override string Text
        {
            get
            {
                return mText;
            }

            set
            {
                if (mText == value)
                {
                    return;
                }

                // The label is kept only in mText and base.Text is never assigned; setting the
                // same value skips the repaint.
                mText = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Button image.
        /// </summary>
        public Image Image
        {
            get
            {
                return mImage;
            }

            set
            {
                if (mImage == value)
                {
                    return;
                }

                mImage = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Position of button label.
        /// </summary>
        public virtual ContentAlignment TextAlign
        {
            get
            {
                return mTextAlign;
            }

            set
            {
                if (value == mTextAlign)
                {
                    return;
                }

                // The StringFormat pair is recomputed here so OnPaint needs no conversion; no
                // Invalidate is issued, so a new alignment shows at the next repaint.
                mTextAlign = value;
                __ContentAlignmentToStringAlignment(mTextAlign,
                    out mTextAlignH, out mTextAlignV);
            }
        }

        /// <summary>
        /// Gets or sets a color indicating the top part of the button.
        /// </summary>
        /// <remarks>By default, it is the value of <see cref="SystemColors.ActiveCaption"/> system color
        /// when the control is highlighted; otherwise, <see cref="SystemColors.ControlDark"/>.</remarks>
        public Color TopColor
        {
            get
            {
                return mTopColor;
            }

            set
            {
                // Stored without invalidating, so it takes effect at the next paint; setting
                // IsHighlighted or Enabled overwrites it.
                mTopColor = value;
            }
        }

        /// <summary>
        /// Gets or sets a color indicating the bottom part of the button.
        /// </summary>
        /// <remarks>By default, it is the value of <see cref="SystemColors.GradientActiveCaption"/> system color
        /// when the control is highlighted; otherwise, <see cref="SystemColors.Control"/>.</remarks>
        public Color BottomColor
        {
            get
            {
                return mBottomColor;
            }

            set
            {
                mBottomColor = value;
            }
        }

        /// <summary>
        /// Hides Control.Enabled with new, so only calls made through a ButtonEx reference also set
        /// the highlight; through a Control reference just the base flag changes. Enabling
        /// highlights the button, disabling restores the default colors.
        /// </summary>
        public new bool Enabled
        {
            get
            {
                return base.Enabled;
            }

            set
            {
                IsHighlighted = value;
                base.Enabled = value;
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return mHighlighted;
            }
            set
            {
                // Any custom TopColor and BottomColor are replaced by the matching system color
                // pair.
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
                mHighlighted = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether the mouse is hovering over the button.
        /// </summary>
        protected bool MouseHoverButton
        {
            get
            {
                return mMouseHover;
            }

            set
            {
                if (mMouseHover == value)
                {
                    return;
                }

                mMouseHover = value;
                // Refresh repaints synchronously, so the glow appears or vanishes immediately
                // rather than on a later paint.
                Refresh();
            }
        }

        /// <summary>
        /// None of the three mouse overrides calls base, so the MouseMove, MouseEnter and
        /// MouseLeave events are not raised to subscribers.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            MouseHoverButton = true;        // Just in case
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            MouseHoverButton = true;
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            MouseHoverButton = false;
        }

        private Color mTopColor = SystemColors.ControlDark;
        private Color mBottomColor = SystemColors.Control;
        /// <summary>
        /// White used for the sheen over the upper part of the button; mGlowColor below is the
        /// hover glow.
        /// </summary>
        private Color mHighLightColor = Color.FromArgb(255, 255, 255);
        private Color mGlowColor = Color.FromArgb(255, 255, 255);
        private string mText = string.Empty;
        private ContentAlignment mTextAlign = ContentAlignment.MiddleCenter;
        private StringAlignment mTextAlignH = StringAlignment.Center;
        private StringAlignment mTextAlignV = StringAlignment.Center;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ButtonEx()
        {
            // UserPaint with AllPaintingInWmPaint leaves all drawing, background included, to
            // OnPaint; OptimizedDoubleBuffer avoids flicker and ResizeRedraw repaints the whole
            // control on resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Returns the per-channel average at full opacity, ignoring both alphas; e.g. (200,100,0)
        /// and (100,100,100) give (150,100,50).
        /// </summary>
        protected Color MixColors(Color Color1, Color Color2)
        {
            int red = (Color1.R + Color2.R) / 2;         // Average the red value
            int green = (Color1.G + Color2.G) / 2;       // Average the green value
            int blue = (Color1.B + Color2.B) / 2;        // Average the blue value
            return Color.FromArgb(red, green, blue);
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics rGraphics = e.Graphics;
            int nWidth = Width;
            int nHeight = Height;

            Color aTopColor = mTopColor;
            Color aBottomColor = mBottomColor;
            // A disabled button is washed toward BackColor by averaging both gradient ends with
            // it, and it gets no hover glow.
            if (!Enabled)
            {
                aTopColor = MixColors(aTopColor, BackColor);
                aBottomColor = MixColors(aBottomColor, BackColor);
            }

            // Draw outer gradient
            // NOTE: Slightly larger rect used to fill outer border of control
            using (Brush aBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
                new Rectangle(-1, -1, nWidth + 2, nHeight + 2), aTopColor, aBottomColor,
                System.Drawing.Drawing2D.LinearGradientMode.Vertical))
            {
                rGraphics.FillRectangle(aBrush, 0, 0, nWidth, nHeight);
            }

            // Draw highlight
            // NOTE: Slightly larger rect used to fill outer border of control
            using (Brush aBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
                new RectangleF(-1, -1, nWidth + 2, nHeight / 2.5f + 2),
                mHighLightColor, Color.FromArgb(0, mHighLightColor),
                System.Drawing.Drawing2D.LinearGradientMode.Vertical))
            {
                // The sheen covers about the top nHeight/2.5 pixels, fading from opaque to
                // transparent white; e.g. a 25-pixel-high button gets a band starting at y=1 with
                // height 8.
                rGraphics.FillRectangle(aBrush, 1, 1, nWidth - 2, nHeight / 2.5f - 2);
            }

            // Draw glow
            if (MouseHoverButton && Enabled)
            {
                using (System.Drawing.Drawing2D.GraphicsPath aPath = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    int nBottomY = nHeight - 1;
                    int nTopY = nBottomY - nHeight / 2;
                    int nLeftX = 3;
                    int nRightX = nWidth - nLeftX - 3;
                    // This is the upper half of an ellipse whose center lies on nBottomY, so the
                    // glow rises from the bottom edge and CloseFigure closes it along the bottom;
                    // for height 24, nBottomY=23, nTopY=11, the ellipse is 24 high and spans x=3
                    // to nWidth-6.
                    aPath.AddArc(nLeftX, nTopY, nRightX - nLeftX, (nBottomY - nTopY) * 2, 180, 180);
                    aPath.CloseFigure();

                    using (System.Drawing.Drawing2D.PathGradientBrush aBrush =
                        new System.Drawing.Drawing2D.PathGradientBrush(aPath))
                    {
                        // The glow is strongest (alpha 170) at the bottom middle and fades to
                        // fully transparent at the arc.
                        aBrush.CenterPoint = new PointF((nLeftX + nRightX) / 2f, nBottomY);
                        aBrush.CenterColor = Color.FromArgb(170, mGlowColor);
                        aBrush.SurroundColors = new Color[] { Color.FromArgb(0, mGlowColor) };
                        rGraphics.FillPath(aBrush, aPath);
                    }
                }
            }

            if (mImage != null)
            {
                // Drawn at its own pixel size and centered; an image larger than the control gets
                // negative offsets and is clipped to the control.
                rGraphics.DrawImage(mImage,
                    new Rectangle((nWidth - mImage.Width) / 2, (nHeight - mImage.Height) / 2,
                        mImage.Width, mImage.Height), 0, 0, mImage.Width, mImage.Height, GraphicsUnit.Pixel);
            }



            // Draw text
            using (Brush aBrush = new SolidBrush(ForeColor))
                using (StringFormat aStringFormat = new StringFormat() { Alignment = mTextAlignH, LineAlignment = mTextAlignV })
                {
                    rGraphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    rGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    rGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                    rGraphics.TextContrast = 10;
                    // Text is laid out in a box inset horizontally by a quarter of the height on
                    // each side (integer division); for height 24 that is 6 pixels each side,
                    // leaving nWidth-12.
                    rGraphics.DrawString(Text, Font, aBrush,
                        new RectangleF(nHeight / 4, 0, nWidth - nHeight / 2, nHeight),
                        aStringFormat);
                }

            // The border uses the undimmed mTopColor even when the button is disabled.
            using (Pen aPen = new Pen(mTopColor))
            {
                rGraphics.DrawRectangle(aPen, 0, 0, nWidth, nHeight);
            }
        }

        private void __ContentAlignmentToStringAlignment(ContentAlignment ca,
            out StringAlignment hAlignment, out StringAlignment vAlignment)
        {
            // Each ContentAlignment value is a single bit, so masking with a row's three values
            // yields the vertical part and with a column's three the horizontal; e.g. BottomLeft
            // gives Far vertically and Near horizontally. A value matching no mask falls back to
            // Center.
            vAlignment = (ca & (ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight)) != 0 ?
                StringAlignment.Near : ((ca & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0 ?
                        StringAlignment.Center : ((ca & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0 ?
                                StringAlignment.Far : StringAlignment.Center));

            hAlignment = (ca & (ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft)) != 0 ?
                StringAlignment.Near : (ca & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0 ?
                        StringAlignment.Center : (ca & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0 ?
                                StringAlignment.Far : StringAlignment.Center;
        }
    }
}
