/*
 * Presents a list-style view whose items are stored in and changed by an owner that implements
 * IItemCollection<T>, so this class holds no items of its own. Every public and interface member
 * checks its arguments and then forwards to the owner's Count, IndexOf, GetValue, SetValue,
 * InsertRange or RemoveRange. Add, Insert and AddRange all end in the owner's InsertRange, while
 * RemoveAt, Remove and Clear end in RemoveRange, so an owner only has to react to those two calls
 * to see every structural change. The non-generic IList members check the runtime type first and
 * then reuse the generic members.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PhotoAnalyzerDrawing
{
	public class ItemCollection<T> : IList, IList<T>
	{
		/// <summary>
		/// Single source of truth: Count and every read and write go to this owner, so the view
		/// always reflects its current state.
		/// </summary>
		private IItemCollection<T> mOwner;

		public void RemoveRange(int index, int count)
		{
			// Zero count returns before the index is checked, so RemoveRange(99, 0) succeeds even
			// when there are fewer items.
			if (count == 0)
				return;
			if (index < 0 || index > Count)
				throw new ArgumentOutOfRangeException("index");
			if (index + count > Count)
				throw new ArgumentOutOfRangeException("count");
			mOwner.RemoveRange(index, count);
		}
		/// <summary>
		/// The index reaches the owner as given; Insert checks it against 0..Count first and
		/// AddRange passes Count.
		/// </summary>
		public void InsertRange(int index, T[] items)
		{
			if (items == null)
				throw __ItemArrayNullException();
			if (items.Length == 0)
				return;
			mOwner.InsertRange(index, items);
		}

		public int Count
		{
			get
			{
				return mOwner.Count;
			}
		}

		public int IndexOf(T item)
		{
			return mOwner.IndexOf(item);
		}

		public void AddRange(T[] items)
		{
			if (items == null)
				throw __ItemArrayNullException();
			if (items.Length == 0)
				return;
			mOwner.InsertRange(Count, items);
		}

		public T this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException("index");
				return mOwner.GetValue(index);
			}
			set
			{
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException("index");
				// When T is a value type such as PointD, this comparison is always false, so only
				// reference types are rejected here.
				if (value == null)
					throw __ValueNullException();
				mOwner.SetValue(index, value);
			}
		}

		object IList.this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException("index");
				return mOwner.GetValue(index);
			}
			set
			{
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException("index");
				if (value == null)
					throw __ValueNullException();
				if (!(value is T))
					throw __ValueTypeException(value);
				mOwner.SetValue(index, (T)value);
			}
		}

		internal ItemCollection(IItemCollection<T> owner)
		{
			mOwner = owner;
		}

		public void Add(T item)
		{
			if (item == null)
				throw __ItemNullException();
			// Appending is an insert at position Count, e.g. with 3 items the new one lands at
			// index 3.
			InsertRange(Count, new T[] { item });
		}
		public void Insert(int index, T item)
		{
			if (item == null)
				throw __ItemNullException();
			if (index < 0 || index > Count)
				throw new ArgumentOutOfRangeException("index");
			InsertRange(index, new T[] { item });
		}
		public void RemoveAt(int index)
		{
			if (index < 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index");
			RemoveRange(index, 1);
		}
		public bool Remove(T item)
		{
			// Only the first matching item is removed; later duplicates stay.
			int i = IndexOf(item);
			if (i >= 0)
				RemoveAt(i);
			return (i >= 0);
		}
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}
		public void Clear()
		{
			RemoveRange(0, Count);
		}
		public bool Contains(T item)
		{
			// A null item is reported absent without asking the owner.
			if (item == null)
				return false;
			return (IndexOf(item) >= 0);
		}

		/// <summary>
		/// Writes dest[index] through dest[index + Count - 1]; the array's own bounds check is the
		/// only limit.
		/// </summary>
		public void CopyTo(T[] dest, int index)
		{
			for (int i = 0; i < Count; i++)
				dest[i + index] = this[i];
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			// Count and the item are read again on each step, so changes made during enumeration
			// are seen instead of raising an error.
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		int IList.Add(object value)
		{
			if (value == null)
				throw __ValueNullException();
			if (!(value is T))
				throw __ValueTypeException(value);
			// Captured before adding because the item is appended, so this is its new position,
			// e.g. 3 for a list that held 3.
			int index = Count;
			Add((T)value);
			return index;
		}
		bool IList.Contains(object value)
		{
			if (!(value is T))
				return false;
			return (IndexOf((T)value) >= 0);
		}
		int IList.IndexOf(object value)
		{
			if (!(value is T))
				return -1;
			return IndexOf((T)value);
		}
		void IList.Insert(int index, object value)
		{
			if (index < 0 || index > Count)
				throw new ArgumentOutOfRangeException("index");
			if (value == null)
				throw __ValueNullException();
			if (!(value is T))
				throw __ValueTypeException(value);
			Insert(index, (T)value);
		}
		bool IList.IsFixedSize
		{
			get
			{
				return false;
			}
		}
		void IList.Remove(object value)
		{
			if (!(value is T))
				return;
			int i = IndexOf((T)value);
			if (i >= 0)
				RemoveAt(i);
		}

		void ICollection.CopyTo(Array array, int index)
		{
			for (int i = 0; i < Count; i++)
				array.SetValue(this[i], index + i);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		object ICollection.SyncRoot
		{
			get
			{
				return this;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}

		private ArgumentException __ValueTypeException(object value)
		{
			return new ArgumentException("value has invalid type " + value.GetType().Name, "value");
		}
		private ArgumentNullException __ValueNullException()
		{
			// The owner's ItemName makes the message read, for a line's points, "point value
			// cannot be null".
			return new ArgumentNullException("value", mOwner.ItemName + " value cannot be null");
		}
		private ArgumentNullException __ItemNullException()
		{
			return new ArgumentNullException("item", mOwner.ItemName + " cannot be null");
		}
		private ArgumentNullException __ItemArrayNullException()
		{
			return new ArgumentNullException("items", "array of " + mOwner.ItemName + " cannot be null");
		}
	}
}
