/*
 * Four linear-dimension tools share the click-and-preview logic of cDrawingToolLinearDimensionBase
 * and differ only in which dimension object CreateDrawingObject returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoAnalyzerDrawing
{
    using Point = System.Drawing.Point;

    public class cDrawingToolDimensionLinear : cDrawingToolLinearDimensionBase
    {
        protected override cDrawingDimensionLinearBase CreateDrawingObject()
        {
            // The axis with the larger span between the two measured points decides the type.
            // Start (0, 0) and end (5, 3) give |5| >= |3|, so the result is horizontal, and a tie
            // also picks horizontal.
            PointD vect = this.StartPoint - this.EndPoint;

            if (Math.Abs(vect.X) >= Math.Abs(vect.Y))
            {
                return new cDrawingDimensionHorizontal();
            }
            else
            {
                return new cDrawingDimensionVertical();
            }
        }
        public cDrawingToolDimensionLinear(cDrawing drawing) : base(drawing)
        {
        }
    }

    public class cDrawingToolDimensionHorizontal : cDrawingToolLinearDimensionBase
    {
        protected override cDrawingDimensionLinearBase CreateDrawingObject()
        {
            return new cDrawingDimensionHorizontal();
        }
        public cDrawingToolDimensionHorizontal(cDrawing drawing) : base(drawing)
        {
        }
    }

    public class cDrawingToolDimensionVertical : cDrawingToolLinearDimensionBase
    {
        protected override cDrawingDimensionLinearBase CreateDrawingObject()
        {
            return new cDrawingDimensionVertical();
        }
        public cDrawingToolDimensionVertical(cDrawing drawing) : base(drawing)
        {
        }
    }

    public class cDrawingToolDimensionAligned : cDrawingToolLinearDimensionBase
    {
        protected override cDrawingDimensionLinearBase CreateDrawingObject()
        {
            return new cDrawingDimensionAligned();
        }

        public cDrawingToolDimensionAligned(cDrawing drawing):base(drawing)
        {
        }
    }
}
