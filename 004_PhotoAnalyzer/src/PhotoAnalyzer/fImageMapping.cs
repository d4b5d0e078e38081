using System.Drawing;
using System.Windows.Forms;

using PhotoAnalyzerDrawing;
using PhotoAnalyzerDrawing.ImageUnwrap;

namespace PhotoAnalyzer
{
    /// <summary>
    /// Image mapping: the user drags the four corner points onto the image and types, in the
    /// field of each corner, where it lies in the drawing. OK returns the points as
    /// UnwrapSettings.
    /// </summary>
    public partial class fImageMapping : Form
    {
        public fImageMapping()
        {
            InitializeComponent();
        }

        public UnwrapSettings UnwrapSettings
        {
            get
            {
                return new UnwrapSettings()
                {
                    TopLeft = imageUnwrapView.TopLeft,
                    TopRight = imageUnwrapView.TopRight,
                    BottomRight = imageUnwrapView.BottomRight,
                    BottomLeft = imageUnwrapView.BottomLeft,
                };
            }
            set
            {
                imageUnwrapView.SetPoints(value.TopLeft, value.TopRight, value.BottomRight, value.BottomLeft);
            }
        }

        /// <summary>
        /// The view takes the image over and disposes it with the form. When no corner has been
        /// placed yet (all four empty), the corners start at the corners of the image.
        /// </summary>
        public Image ImageToMap
        {
            set
            {
                imageUnwrapView.Image = value;
                if (value != null &&
                    imageUnwrapView.TopLeft == UnwrapPoint.Empty && imageUnwrapView.TopRight == UnwrapPoint.Empty &&
                    imageUnwrapView.BottomRight == UnwrapPoint.Empty && imageUnwrapView.BottomLeft == UnwrapPoint.Empty)
                {
                    imageUnwrapView.SetPointsSourceLocationsToDefault();
                }
            }
        }

        /// <summary>
        /// Fits the image and the four corners into the view.
        /// </summary>
        public void ZoomToAll()
        {
            imageUnwrapView.ZoomToAll();
        }
    }
}
