using System;
using System.Drawing;

namespace PhotoAnalyzerDrawing.ImageUnwrap
{

    //===============================================================================
    //
    //  SINGLE POINT
    //
    //===============================================================================

    /// <summary>Holds single unwrapping point data.</summary>
    [PhotoAnalyzerDrawing.Xml.NodeName("UnwrapPoint")]
    public struct UnwrapPoint {

        /// <summary>Gets empty instance of <see cref="UnwrapPoint"/> struct.</summary>
        public static readonly UnwrapPoint Empty = new UnwrapPoint(PointD.Empty, PointD.Empty);

        /// <summary>Gets or sets source location.</summary>
        [PhotoAnalyzerDrawing.Xml.PropertyName("SourceLocation")]
        [CALLEREX.Serialization.PropertyName("SourceLocation")]
        [System.ComponentModel.DefaultValue(typeof(PointD), "")]
        public PointD SourceLocation { get; set; }

        /// <summary>Gets or sets destination location.</summary>
        [PhotoAnalyzerDrawing.Xml.PropertyName("DestinationLocation")]
        [CALLEREX.Serialization.PropertyName("DestinationLocation")]
        [System.ComponentModel.DefaultValue(typeof(PointD), "")]
        public PointD DestinationLocation { get; set; }

        /// <summary>Compares two <see cref="UnwrapPoint"/> instances.</summary>
        /// <param name="left">First instance.</param>
        /// <param name="right">Second instance.</param>
        public static bool operator == (UnwrapPoint left, UnwrapPoint right) {
            // Both the source and destination locations must match for equality.
            return left.SourceLocation == right.SourceLocation && left.DestinationLocation == right.DestinationLocation;
        }

        /// <summary>Compares two <see cref="UnwrapPoint"/> instances.</summary>
        /// <param name="left">First instance.</param>
        /// <param name="right">Second instance.</param>
        public static bool operator != (UnwrapPoint left, UnwrapPoint right) {
            return left.SourceLocation != right.SourceLocation || left.DestinationLocation != right.DestinationLocation;
        }

        /// <summary>Compares this instance with specified object.</summary>
        /// <param name="obj">Object to compare with.</param>
        public override bool Equals(object obj) {
            // Equals and GetHashCode use the default value-type behaviour rather than the ==
            // operator.
            return base.Equals(obj);
        }

        /// <summary>Gets hash code for this instance.</summary>
        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>Returns string representation of this instance.</summary>
        public override string ToString() {
            return "{ Source=" + SourceLocation + ", Destination=" + DestinationLocation + " }";
        }

        /// <summary>Initializes a new instance of the <see cref="UnwrapPoint"/> structure.</summary>
        /// <param name="sourceLocation">Source location.</param>
        /// <param name="destinationLocation">Destination location.</param>
        public UnwrapPoint(PointD sourceLocation, PointD destinationLocation) {
            SourceLocation = sourceLocation;
            DestinationLocation = destinationLocation;
        }

    }
    
    //===============================================================================
    //
    //  UNWRAPPER
    //
    //===============================================================================

    /// <summary>Provides unwrapping functionality.</summary>
    public class Unwrapper {

        /// <summary>Gets or sets source image.</summary>
        [System.ComponentModel.DefaultValue(null)]
        public Image SourceImage { get; set; }

        private UnwrapPoint mTopLeft = UnwrapPoint.Empty;
        /// <summary>Gets or sets top left unwrap point.</summary>
        public UnwrapPoint TopLeft { 
            get {
                return mTopLeft;
            }
            set {
                __ChangeUP(ref mTopLeft, value);
            }
        }

        private UnwrapPoint mTopRight = UnwrapPoint.Empty;
        /// <summary>Gets or sets top right unwrap point.</summary>
        public UnwrapPoint TopRight { 
            get {
                return mTopRight;
            }
            set {
                __ChangeUP(ref mTopRight, value);
            }
        }

        private UnwrapPoint mBottomLeft = UnwrapPoint.Empty;
        /// <summary>Gets or sets bottom left unwrap point.</summary>
        public UnwrapPoint BottomLeft { 
            get {
                return mBottomLeft;
            }
            set {
                __ChangeUP(ref mBottomLeft, value);
            }
        }

        private UnwrapPoint mBottomRight = UnwrapPoint.Empty;
        /// <summary>Gets or sets bottom right unwrap point.</summary>
        public UnwrapPoint BottomRight { 
            get {
                return mBottomRight;
            }
            set {
                __ChangeUP(ref mBottomRight, value);
            }
        }

        /// <summary>
        /// Setting an equal value does nothing, so the destination rectangle is recomputed only on
        /// a real change.
        /// </summary>
        private void __ChangeUP(ref UnwrapPoint dest, UnwrapPoint value) {
            if (dest == value) {
                return;
            }
            dest = value;
            __UpdateDestinationRectangle();
        }


        /// <summary>Gets or sets image size of result.</summary>
        [System.ComponentModel.DefaultValue(typeof(Size), "0,0")]
        public Size OutputImageSize { get; set; } = new Size(0, 0);

        /// <summary>Gets destination rectangle.</summary>
        public RectangleD DestinationRectangle { get; private set; } = RectangleD.Empty;

        /// <summary>Calculates output image size automatically.</summary>
        public void AutodetectOutputImageSize() {
            BoundsCalculator bc = new BoundsCalculator();
            bc.Add(TopLeft.SourceLocation);
            bc.Add(TopRight.SourceLocation);
            bc.Add(BottomLeft.SourceLocation);
            bc.Add(BottomRight.SourceLocation);
            // The size comes from the bounds of the source corners; 1 is added so that, for
            // example, a span of 99 pixels gives 100 output pixels.
            Size size = bc.Result.Size.Round().ToSize();
            OutputImageSize = new Size(size.Width + 1, size.Height + 1);
        }

        /// <summary>Updates destination rectangle.</summary>
        public void __UpdateDestinationRectangle() {
            // The bounds include all four destination corners, so a skewed quadrilateral is still
            // covered by the sampling grid.
            BoundsCalculator bc = new BoundsCalculator();
            bc.Add(TopLeft.DestinationLocation);
            bc.Add(TopRight.DestinationLocation);
            bc.Add(BottomLeft.DestinationLocation);
            bc.Add(BottomRight.DestinationLocation);
            DestinationRectangle = bc.Result;
        }

        /// <summary>Performs unwrapping.</summary>
        public Bitmap Unwrap() {
            if (SourceImage == null) {
                throw new InvalidOperationException("Source image is null");
            }
            //
            if (OutputImageSize.Width <= 0) {
                throw new InvalidOperationException("Output image width less than 1");
            }
            if (OutputImageSize.Height <= 0) {
                throw new InvalidOperationException("Output image height less than 1");
            }
            //
            RectangleD destinationRectangle = DestinationRectangle;
            // Zero width or height would give a zero unit step and collapse every output pixel
            // onto one point.
            if (destinationRectangle.Width <= 0 || destinationRectangle.Height <= 0) {
                throw new InvalidOperationException("Destination bounds are invalid");
            }
            // init source and destination images
            ImageData sourceImage = new ImageData(SourceImage);
            ImageData destinationImage = new ImageData(OutputImageSize.Width, OutputImageSize.Height);
            // calculate unit
            double unitX = destinationRectangle.Width / OutputImageSize.Width;
            double unitY = destinationRectangle.Height / OutputImageSize.Height;
            // build triangles
            __DestinationTriangle d0 = new __DestinationTriangle(TopLeft, TopRight, BottomLeft);
            __DestinationTriangle d1 = new __DestinationTriangle(TopRight, BottomRight, BottomLeft);
            __DestinationTriangle d2 = new __DestinationTriangle(TopLeft, TopRight, BottomRight);
            __DestinationTriangle d3 = new __DestinationTriangle(TopLeft, BottomRight, BottomLeft);
            // init cycle
            for (int y = 0; y < OutputImageSize.Height; y++) {
                for (int x = 0; x < OutputImageSize.Width; x++) {
                    // get destination location
                    PointD destinationLocation = destinationRectangle.Location + new PointD(x * unitX, y * unitY);
                    // get average source point
                    PointD averagePoint = PointD.Empty;
                    int pointCount = 0;
                    d0.TryConvertAndSum(destinationLocation, ref averagePoint, ref pointCount);
                    d1.TryConvertAndSum(destinationLocation, ref averagePoint, ref pointCount);
                    d2.TryConvertAndSum(destinationLocation, ref averagePoint, ref pointCount);
                    d3.TryConvertAndSum(destinationLocation, ref averagePoint, ref pointCount);
                    // fill image
                    if (pointCount == 0) {
                        // keep black
                        destinationImage[x, y] = 0;
                    }
                    else {
                        averagePoint = averagePoint / pointCount;
                        // Fractional source coordinates are sampled bilinearly.
                        destinationImage[x, y] = sourceImage[averagePoint.X, averagePoint.Y];
                    }
                }
            }
            return destinationImage.ToBitmap();
        }

        // destination triangle
        private struct __DestinationTriangle {

            private PointD mA;
            private PointD mB;
            private PointD mC;
            private Matrix3x3 mProjection;

            /// <summary>Gets A point.</summary>
            public PointD A { get { return mA; } }

            /// <summary>Gets B point.</summary>
            public PointD B { get { return mB; } }

            /// <summary>Gets C point.</summary>
            public PointD C { get { return mC; } }

            /// <summary>Gets projection matrix.</summary>
            public Matrix3x3 Projection { get { return mProjection; } }

            /// <summary>Returns true if point is in triangle.</summary>
            /// <param name="pt">Point to test.</param>
            public bool Contains(PointD pt) {
                return Utils.TriangleContainsPoint(pt, A, B, C);
            }

            /// <summary>Initializes a new instance of the <see cref="__DestinationTriangle"/> structure.</summary>
            /// <param name="a">Point A.</param>
            /// <param name="b">Point B.</param>
            /// <param name="c">Point C.</param>
            public __DestinationTriangle(UnwrapPoint a, UnwrapPoint b, UnwrapPoint c) {
                mA = a.DestinationLocation;
                mB = b.DestinationLocation;
                mC = c.DestinationLocation;
                // Maps destination to source, so each output pixel looks up where it came from and
                // leaves no gaps.
                mProjection = Matrix3x3.TriangleMapping(mA, mB, mC, a.SourceLocation, b.SourceLocation, c.SourceLocation);
            }

            /// <summary>Returns source location for specified destination location and whether the destination location is in triangle.</summary>
            /// <param name="destinationLocation">Destination location.</param>
            /// <param name="sourceLocation">Transformed source location.</param>
            public bool ToSourceLocation(PointD destinationLocation, out PointD sourceLocation) {
                // The point is transformed even when it lies outside; the caller keeps it only
                // when Contains is true.
                sourceLocation = Projection.TransformPoint(destinationLocation);
                return Contains(destinationLocation);
            }

            /// <summary>Checks if specified destination location is in triangle and if true adds transformed coordinates to specified accumulator and increases its counter.</summary>
            /// <param name="destinationLocation">Destination location.</param>
            /// <param name="sourceLocationAccumulator">Source accumulator.</param>
            /// <param name="sourceLocationCounter">Source counter.</param>
            public void TryConvertAndSum(PointD destinationLocation, ref PointD sourceLocationAccumulator, ref int sourceLocationCounter) {
                PointD location;
                if (ToSourceLocation(destinationLocation, out location)) {
                    sourceLocationAccumulator += location;
                    sourceLocationCounter += 1;
                }
            }

        } // __DestinationTriangle

    }

} // ns: PhotoAnalyzerDrawing.ImageUnwrap
