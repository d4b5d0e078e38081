/*
 * A linear dimension that passes the Vertical type to its base class constructor.
 */
using PhotoAnalyzerDrawing.Xml;

namespace PhotoAnalyzerDrawing
{
    [NodeName("DimensionVertical")]
    public class cDrawingDimensionVertical : cDrawingDimensionLinearBase
    {
        public cDrawingDimensionVertical()
            : base(cLinearDimenisonType.Vertical)
        {
        }
    }
}
