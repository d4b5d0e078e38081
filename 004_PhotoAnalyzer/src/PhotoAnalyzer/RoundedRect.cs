using System.Drawing;
using System.Drawing.Drawing2D;

namespace PhotoAnalyzer
{
    /// <summary>
    /// Draws rectangles with rounded corners; radius is the corner radius in pixels.
    /// </summary>
    public static class RoundedRect
    {
        public static void Fill(Graphics graphics, Brush brush, Rectangle bounds, int radius)
        {
            using (GraphicsPath path = __CreatePath(bounds, radius))
            {
                graphics.FillPath(brush, path);
            }
        }

        public static void Draw(Graphics graphics, Pen pen, Rectangle bounds, int radius)
        {
            using (GraphicsPath path = __CreatePath(bounds, radius))
            {
                graphics.DrawPath(pen, path);
            }
        }

        /// <summary>
        /// The corner arcs are limited to the rectangle, so a radius larger than half a side
        /// gives a fully rounded side instead of overlapping arcs.
        /// </summary>
        static GraphicsPath __CreatePath(Rectangle bounds, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            int diameter = System.Math.Min(radius * 2, System.Math.Min(bounds.Width, bounds.Height));
            if (diameter <= 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            Rectangle arc = new Rectangle(bounds.Location, new Size(diameter, diameter));
            path.AddArc(arc, 180, 90);
            arc.X = bounds.Right - diameter;
            path.AddArc(arc, 270, 90);
            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);
            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
