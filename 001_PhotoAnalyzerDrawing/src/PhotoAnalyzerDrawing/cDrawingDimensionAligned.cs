/*
 * A linear dimension that passes the Aligned type to its base class.
 */
using PhotoAnalyzerDrawing.Xml;

namespace PhotoAnalyzerDrawing
{
    [NodeName("DimensionAligned")]
    public class cDrawingDimensionAligned : cDrawingDimensionLinearBase
    {
        public cDrawingDimensionAligned() : base(cLinearDimenisonType.Aligned)
        {
        }        
    }
}
