/*
 * Holds a value and raises Changed only when the setter stores a value that differs from the
 * current one.
 */
using System;

namespace CALLEREX.DataBinding
{
    public class ObservableProperty<T> : IObservableProperty<T>
    {
        private T mValue;

        public event EventHandler Changed;

        public T Value
        {
            get { return mValue; }
            set
            {
                if (Utils.ObjectsAreEqual(mValue, value)) return;

                mValue = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public ObservableProperty() { }

        /// <summary>
        /// Setting the initial value here raises no Changed event.
        /// </summary>
        public ObservableProperty(T value)
        {
            mValue = value;
        }
    }
}
