using System.Collections.Generic;
using CALLEREX.Serialization;
using PhotoAnalyzerDrawing.ImageUnwrap;

namespace PhotoAnalyzerDrawing
{
    /// <summary>
    /// Drawing part of a project: the background photo, the drawing objects, the photo unwrap
    /// corners and the dimension scale. Saved with the project by the CALLEREX serializer.
    /// </summary>
    [NodeName("ProjectData")]
    public class ProjectData
    {
        /// <summary>
        /// Encoded photo file bytes; null or empty when the project has no photo.
        /// </summary>
        [PropertyName("ImageData")]
        public byte[] ImageData { get; set; }

        /// <summary>
        /// Filled in place on load, so the list is never null.
        /// </summary>
        [PropertyName("DrawingObjects")]
        public List<cDrawingObject> DrawingObjects { get; private set; } = new List<cDrawingObject>();

        [PropertyName("UnwrapSettings")]
        public UnwrapSettings UnwrapSettings { get; set; } = UnwrapSettings.Empty;

        [PropertyName("DimensionScaleFactor")]
        public double DimensionScaleFactor { get; set; } = 1.0;
    }

    /// <summary>
    /// The four photo corners (source) and where each lands on the drawing (destination).
    /// </summary>
    public struct UnwrapSettings
    {
        public static readonly UnwrapSettings Empty = new UnwrapSettings();

        [PropertyName("TopLeft")]
        public UnwrapPoint TopLeft { get; set; }

        [PropertyName("TopRight")]
        public UnwrapPoint TopRight { get; set; }

        [PropertyName("BottomLeft")]
        public UnwrapPoint BottomLeft { get; set; }

        [PropertyName("BottomRight")]
        public UnwrapPoint BottomRight { get; set; }
    }
}
