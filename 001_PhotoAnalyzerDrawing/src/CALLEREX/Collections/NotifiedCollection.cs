using System;
using System.Collections.Generic;

namespace CALLEREX.Collections
{
	/// <summary>
	/// Occurs when items are about to be inserted in to the collection.
	/// </summary>
	/// <typeparam name="T">Item type.</typeparam>
	/// <param name="sender">source observable collection</param>
	/// <param name="index">index of new items</param>
	/// <param name="items">new items</param>
	public delegate void ListItemsInsertHandler<T>(IObservableList<T> sender, int index, IList<T> items);


	/// <summary>
	/// Occurs when items are about to be removed from or replaced in to the collection
	/// or after items are inserted in to the collection.
	/// </summary>
	/// <typeparam name="T">Item type.</typeparam>
	/// <param name="sender">source observable collection</param>
	/// <param name="index">index of changed items</param>
	/// <param name="count">changed items count</param>
	public delegate void ListItemsChangedHandler<T>(IObservableList<T> sender, int index, int count);


	/// <summary>
	/// Base class for collections with notifications' support.
	/// Can be inherited from to implement customized collection.
	/// </summary>
	/// <typeparam name="T">Collection element type.</typeparam>
	public class NotifiedCollection<T>
	{
		/// <summary>
		/// Occurs before items are inserted in to the collection.
		/// </summary>
		public event ListItemsInsertHandler<T> BeforeInsert;

		/// <summary>
		/// Occurs after items are inserted in to the collection.
		/// </summary>
		public event ListItemsChangedHandler<T> AfterInsert;

		/// <summary>
		/// Occurs before items are removed from the collection.
		/// </summary>
		public event ListItemsChangedHandler<T> BeforeRemove;

		/// <summary>
		/// Occurs after items are removed from the collection.
		/// </summary>
		public event ListItemsChangedHandler<T> AfterRemove;


		/// <summary>
		/// Occurs before items are replaced in to the collection.
		/// </summary>
		public event ListItemsChangedHandler<T> BeforeSet;

		/// <summary>
		/// Occurs after items are replaced in to the collection.
		/// </summary>
		public event ListItemsChangedHandler<T> AfterSet;


		/// <summary>
		/// Occurs after collection is changed (Insert, Remove and Set methods).
		/// </summary>
		public event EventHandler Changed;


		protected virtual void OnBeforeInsert(int index, IList<T> items)
		{}


		protected virtual void OnAfterInsert(int index, int count)
		{}


		protected virtual void OnBeforeRemove(int index, int count)
		{}


		protected virtual void OnAfterRemove(int index, int count)
		{}


		protected virtual void OnBeforeSet(int index, int count)
		{}


		protected virtual void OnAfterSet(int index, int count)
		{}


        /// <summary>
        /// Before events reach external handlers first and the virtual hook second; After events
        /// run in the reverse order.
        /// </summary>
        protected void PerformBeforeInsert(int index, IList<T> items)
		{
			if(BeforeInsert != null)
			{
				// The cast needs the subclass to implement IObservableList<T>; if it does not,
				// raising the event throws InvalidCastException.
				BeforeInsert((IObservableList<T>)this, index, items);
			}

			OnBeforeInsert(index, items);
		}


        protected void PerformAfterInsert(int index, int count)
		{
			// The subclass hook runs before outside subscribers, so they see its updated state.
			OnAfterInsert(index, count);

			if(AfterInsert != null)
			{
				AfterInsert((IObservableList<T>)this, index, count);
			}

			// Changed fires after every insert, remove or set, including the zero-count remove
			// raised by Clear.
			if(Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}


        protected void PerformBeforeRemove(int index, int count)
		{
			if(BeforeRemove != null)
			{
				BeforeRemove((IObservableList<T>)this, index, count);
			}

			OnBeforeRemove(index, count);
		}


        protected void PerformAfterRemove(int index, int count)
		{
			OnAfterRemove(index, count);

			if(AfterRemove != null)
			{
				AfterRemove((IObservableList<T>)this, index, count);
			}

			if(Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}


        protected void PerformBeforeSet(int index, int count)
		{
			if(BeforeSet != null)
			{
				BeforeSet((IObservableList<T>)this, index, count);
			}

			OnBeforeSet(index, count);
		}


        protected void PerformAfterSet(int index, int count)
		{
			OnAfterSet(index, count);

			if(AfterSet != null)
			{
				AfterSet((IObservableList<T>)this, index, count);
			}

			if(Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}


		protected string InvalidTypeMessage(string itemDescriptor)
		{
			return itemDescriptor + " is not \"" + typeof(T).Name + "\"";
		}
	}
}
