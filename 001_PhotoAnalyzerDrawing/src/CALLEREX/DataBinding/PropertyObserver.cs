/*
 * Wraps a named property of an arbitrary object, found by reflection, as an observable property.
 * Value reads and writes that property directly. A named event on the same object is subscribed in
 * the constructor, so each time it fires this object raises Changed. Dispose removes that
 * subscription.
 */
using System;
using System.Reflection;

namespace CALLEREX.DataBinding
{
    class PropertyObserver<T> : IObservableProperty<T>, IDisposable
    {
        private bool mDisposed;

        private object mObject;
        private PropertyInfo mPropertyInfo;
        private EventInfo mEventInfo;
        /// <summary>
        /// The subscribed delegate is kept because RemoveEventHandler needs the same instance. A
        /// null value means not currently bound, which makes Bind and Unbind safe to repeat.
        /// </summary>
        private Delegate mHandler;

        public event EventHandler Changed;

        public T Value
        {
            // The cast unboxes value types, so T must match the property type exactly; for
            // example, an int property read with T as long throws InvalidCastException.
            get { return (T)mPropertyInfo.GetValue(mObject); }
            set { mPropertyInfo.SetValue(mObject, value); }
        }

        private void Unbind()
        {
            if (mHandler == null) return;
            mEventInfo.RemoveEventHandler(mObject, mHandler);
            mHandler = null;
        }

        private void Bind()
        {
            if (mHandler != null) return;
            // Binds the private PropertyChanged method of this instance by name. Its (object,
            // EventArgs) signature must fit the event's handler type, or CreateDelegate throws
            // ArgumentException.
            mHandler = Delegate.CreateDelegate(mEventInfo.EventHandlerType, this, "PropertyChanged");
            mEventInfo.AddEventHandler(mObject, mHandler);
        }

        public PropertyObserver(object obj, string propertyName, string onChangeEvent)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (propertyName == null) throw new ArgumentNullException("propertyName");
            if (onChangeEvent == null) throw new ArgumentNullException("onChangeEvent");

            mObject = obj;

            //find property
            var type = obj.GetType();
            mPropertyInfo = type.GetProperty(propertyName);
            // The property must be both readable and writable, since Value uses both accessors.
            if (mPropertyInfo == null) throw new ArgumentException("property \"" + propertyName + "\" in class \"" + type.Name + "\" not found");
            if (!mPropertyInfo.CanRead) throw new ArgumentException("property \"" + propertyName + "\" in class \"" + type.Name + "\" is write-only");
            if (!mPropertyInfo.CanWrite) throw new ArgumentException("property \"" + propertyName + "\" in class \"" + type.Name + "\" is read-only");

            //find event
            mEventInfo = type.GetEvent(onChangeEvent);
            if (mEventInfo == null) throw new ArgumentException("event \"" + onChangeEvent + "\" in class \"" + type.Name + "\" not found");

            //finally bind
            Bind();
        }

        private void PropertyChanged(object sender, EventArgs e)
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Dispose(bool disposing)
        {
            if(!mDisposed)
            {
                if(disposing)
                {
                    Unbind();
                }

                mDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
