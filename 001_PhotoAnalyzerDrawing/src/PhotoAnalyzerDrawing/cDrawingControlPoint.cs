/*
 * Base for handles that belong to a drawing object. Subclasses supply the owner, the position
 * through OnGetLocation, and the deletion rules, while the selection flag is kept here.
 */
using System.ComponentModel;

namespace PhotoAnalyzerDrawing
{
    public abstract class cDrawingControlPoint
    {
        [Browsable(false)]
        public abstract cDrawingObject Owner { get; }

        private bool mSelected;
        [Browsable(false)]
        public bool Selected
        {
            get 
            {
                return mSelected;
            }
            // Setting the same value does nothing, so OnSelectedChanged runs only on a real
            // change.
            set 
            {
                if (mSelected == value)
                    return;
                mSelected = value;
                OnSelectedChanged();
            }
        }
        protected virtual void OnSelectedChanged()
        {
        }

        /// <summary>
        /// Read-only here; each subclass decides how its location is stored or computed.
        /// </summary>
        public PointD Location
        {
            get
            {
                return OnGetLocation();
            }
        }

        protected abstract PointD OnGetLocation();

        [Browsable(false)]
        public abstract bool CanBeDeleted { get; }

        public abstract void Delete();

        public override string ToString()
        {
            return "ControlPoint: " + Location.ToString();
        }
    }
}
