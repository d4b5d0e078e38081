/*
 * Shared settings and cached bounds for dimension objects. When arrow size, text height, text gap
 * or extension line offset really changes, the drawing is notified and the bounds are marked
 * stale. The subclass's GetBounds runs only on the first read of Bounds after a property change, a
 * drawing change or a scale factor change, and its result is reused until the next such change.
 */
using PhotoAnalyzerDrawing.Xml;
using System.ComponentModel;

namespace PhotoAnalyzerDrawing
{    
    public abstract class cDrawingDimensionBase : cDrawingObject
    {
        public abstract RectangleD GetBounds();

        /// <summary>
        /// Attaching to another drawing only marks the cache stale; no change notification is sent.
        /// </summary>
        protected override void OnDrawingChanged()
        {
            mBoundsChanged = true;
        }

        public override void PerformDrawingDimensionScaleFactorChanged()
        {
            mBoundsChanged = true;
        }
        
        [PropertyName("ArrowSize")]
        [DefaultValue(1.0)]
        public double ArrowSize
        {
            get 
            {
                return mArrowSize; 
            }
            set
            {
                ChangeProperty(ref mArrowSize, value, OnBoundsChanged);
            }
        }        
        
        [PropertyName("TextHeight")]
        [DefaultValue(1.0)]
        public double TextHeight
        {
            get {
                return mTextHeight;
            }
            set
            {
                ChangeProperty(ref mTextHeight, value, OnBoundsChanged);
            }
        }        
        
        [PropertyName("TextGap")]
        [DefaultValue(0.25)]
        public double TextGap
        {
            get {
                return mTextGap;
            }
            set
            {
                ChangeProperty(ref mTextGap, value, OnBoundsChanged);
            }
        }        
        
        [PropertyName("ExtensionLineOffset")]
        [DefaultValue(0.25)]
        public double ExtensionLineOffset
        {
            get {
                return mExtensionLineOffset;
            }
            set
            {
                ChangeProperty(ref mExtensionLineOffset, value, OnBoundsChanged);
            }
        }

        private double mArrowSize = 1;
        private double mTextHeight = 1;
        private double mTextGap = 0.25;
        private double mExtensionLineOffset = 0.25;

        /// <summary>
        /// Overrides need to call this base version, or the cached bounds are not invalidated.
        /// </summary>
        protected virtual void OnBoundsChanged()
        {
            OnObjectChanged();
            mBoundsChanged = true;
        }
        private bool mBoundsChanged = true;
        private RectangleD mBounds = RectangleD.Empty;
        /// <summary>
        /// The flag is cleared before GetBounds runs, and the result is kept until something sets
        /// the flag again.
        /// </summary>
        public override RectangleD Bounds
        {
            get
            {
                if (mBoundsChanged)
                {
                    mBoundsChanged = false;
                    mBounds = GetBounds();
                }
                return mBounds;
            }
        }
    }
}
