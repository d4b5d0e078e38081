using System;
using System.Reflection;

namespace CALLEREX.DataBinding
{
	/// <summary>
	/// Allows to access property of an object as write-only property of type <typeparamref name="T"/>
	/// and notify when it is changed.
	/// </summary>
	public class WriteOnlyPropertyObserver<T> : IObservableProperty<T>
	{
		private bool mDisposed;
		private object mObject;
		private PropertyInfo mPropertyInfo;


		/// <summary>
		/// Value of property.
		/// </summary>
		public T Value
		{
			get
			{
				return (T)mPropertyInfo.GetValue(mObject);
			}
			set
			{
				mPropertyInfo.SetValue(mObject, value);
			}
		}


		/// <summary>
		/// Raised when property's value changed.
		/// </summary>
		public event EventHandler Changed;


		/// <summary>
		/// Create new instance of <see cref="WriteOnlyPropertyObserver{T}"/>, that is bound to
		/// <paramref name="obj"/>'s property named <paramref name="propertyName"/>.
		/// </summary>
		/// <param name="obj">Any object</param>
		/// <param name="propertyName">Name of target property of <paramref name="obj"/></param>
		public WriteOnlyPropertyObserver(object obj, string propertyName)
		{
			if(obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			if(propertyName == null)
			{
				throw new ArgumentNullException("propertyName");
			}

			mObject = obj;

			Type type = obj.GetType();
			// GetProperty looks up public properties only; more than one match by name throws
			// AmbiguousMatchException.
			mPropertyInfo = type.GetProperty(propertyName);

			if(mPropertyInfo == null)
			{
				throw new ArgumentException("property \"" + propertyName + "\" in class \"" + type.Name + "\" not found");
			}
			// Both accessors are required because Value exposes a getter as well as a setter.
			if(!mPropertyInfo.CanRead)
			{
				throw new ArgumentException("property \"" + propertyName + "\" in class \"" + type.Name + "\" is write-only");
			}
			if(!mPropertyInfo.CanWrite)
			{
				throw new ArgumentException("property \"" + propertyName + "\" in class \"" + type.Name + "\" is read-only");
			}
		}


		/// <summary>
		/// Nothing in this class subscribes this handler, so Changed is raised only if it gets
		/// attached elsewhere.
		/// </summary>
		void PropertyChanged(object sender, EventArgs e)
		{
			if(Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}


		protected virtual void Dispose(bool disposing)
		{
			if(!mDisposed)
			{
				mDisposed = true;
			}
		}


		public void Dispose()
		{
			Dispose(true);
		}
	}
}
