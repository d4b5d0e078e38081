namespace PhotoAnalyzerDrawing
{
    public static class Constants
    {
        /// <summary>
        /// Remaining constants are readonly fields, not const, so a dependent assembly reads their
        /// values at run time.
        /// </summary>
        public static readonly double DefaultScalingFactor = 2;
        public static readonly double MinGridSizeForDisplaying = 10;
        public static readonly int GridRescaleAttemptsCount = 5;
        public static readonly int GridRescalingFactor = 10;
        public static readonly int DefaultGridCellSize = 10;

        public static class Block
        {
            public static readonly double BaseWidth = 50;
            public static readonly double BaseHeight = 80;

            public static readonly double HeaderSizeMax = 25;
            public static readonly double ParamsSizeMax = 40;

            public static readonly double FootnoteSize = 10;

            // minimal block dimensions
            public static readonly double MinWidth = Block.BaseWidth;
            /// <summary>
            /// Minimum size equals the base size, so blocks never shrink below their base
            /// dimensions.
            /// </summary>
            public static readonly double MinHeight = Block.BaseHeight;

            // font size for header text
            public static readonly float HeaderFontSize = 6;

            // font size for text shown on the block
            public static readonly float TextFontSize = 4;

            // inputs offset from left top block corner
            public static readonly double InputsOffsetX = 10;
            public static readonly double InputsOffsetY = 6;

            // outputs offset from bottom left block corner
            public static readonly double OutputsOffsetX = 10;
            public static readonly double OutputsOffsetY = 5;
        }
    }
}
