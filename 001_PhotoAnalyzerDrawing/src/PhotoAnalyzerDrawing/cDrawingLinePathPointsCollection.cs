/*
 * Exposes a line path's vertices as a collection of PointD values.
 */
namespace PhotoAnalyzerDrawing
{
    public class cDrawingLinePathPointsCollection : ItemCollection<PointD>
    {
        public cDrawingLinePathPointsCollection(cDrawingLinePath path) : base(path) { }
    }
}
