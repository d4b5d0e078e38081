/*
 * A linear dimension that passes the Horizontal type to its base class constructor.
 */
using PhotoAnalyzerDrawing.Xml;

namespace PhotoAnalyzerDrawing
{
    [NodeName("DimensionHorizontal")]
    public class cDrawingDimensionHorizontal : cDrawingDimensionLinearBase
    {
        public cDrawingDimensionHorizontal()
            : base(cLinearDimenisonType.Horizontal)
        {
        }
    }
}
