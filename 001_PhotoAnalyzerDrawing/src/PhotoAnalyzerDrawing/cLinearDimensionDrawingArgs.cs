/*
 * Holds the inputs for one linear dimension; cLinearDimensionRenderer multiplies TextGap,
 * TextHeight, ArrowSize and ExtensionLineOffset by ScaleFactor.
 */
namespace PhotoAnalyzerDrawing
{
    public class cLinearDimensionDrawingArgs
    {
        public PointD Start { get; set; } = PointD.Empty;
        public PointD End { get; set; } = PointD.Empty;
        /// <summary>
        /// The renderer places the dimension line through this point.
        /// </summary>
        public PointD Dim { get; set; } = PointD.Empty;
        public cLinearDimenisonType Style { get; set; }
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;
        /// <summary>
        /// When null, no label item is built.
        /// </summary>
        public string Text { get; set; } = null;
        public double TextGap { get; set; } = 0.25;
        public double TextHeight { get; set; } = 1;
        public double ArrowSize { get; set; } = 0.5;
        public double ExtensionLineOffset { get; set; } = 0.5;
        public double ScaleFactor { get; set; } = 1;

    }
}
