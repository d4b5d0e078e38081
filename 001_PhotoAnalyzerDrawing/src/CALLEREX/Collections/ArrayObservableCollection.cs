/*
 * Keeps items in an array whose length always equals Count, and builds a new array for every
 * insert or remove. Single-item and non-generic IList calls all route to InsertRange, RemoveRange
 * or the typed indexer, so each kind of change raises its notifications from one place. The base
 * class's Before handlers run while mItems still holds the old contents, and the After handlers
 * run once the new array is in place. Replacing an item writes into the existing array rather than
 * allocating a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CALLEREX.Collections
{
	public class ArrayObservableCollection<T> : NotifiedCollection<T>, IList<T>, IList, IObservableList<T>
	{
		/// <summary>
		/// Starts as an empty array rather than null, so Count, enumeration and CopyTo work before
		/// anything is inserted.
		/// </summary>
		private T[] mItems = new T[0];
		private object mSyncRoot;


		public T this[int index]
		{
			get
			{
				return mItems[index];
			}
			set
			{
				// Nulls are rejected here; IndexOf still checks stored items for null, since
				// Insert accepts them.
				if(value == null)
				{
					throw new ArgumentNullException(InvalidTypeMessage("value"));
				}

				// When Utils.ObjectsAreEqual reports the stored and new values as equal, the
				// setter returns before either notification, so no BeforeSet or AfterSet event
				// fires.
				if(Utils.ObjectsAreEqual(mItems[index], value))
				{
					return;
				}

				PerformBeforeSet(index, 1);

				mItems[index] = value;

				PerformAfterSet(index, 1);
			}
		}


		object IList.this[int index]
		{
			get
			{
				return mItems[index];
			}
			set
			{
				if(!(value is T))
				{
					throw new ArgumentException(InvalidTypeMessage("value"));
				}

				this[index] = (T)value;
			}
		}
		public int Count
		{
			get
			{
				return mItems.Length;
			}
		}
		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}
		public object SyncRoot
		{
			get
			{
				if(mSyncRoot == null)
				{
					// CompareExchange stores the new object only while the field is still null, so
					// threads racing on the first read all get back the same object.
					Interlocked.CompareExchange(ref mSyncRoot, new Object(), null);
				}
				return mSyncRoot;
			}
		}
		

		public ArrayObservableCollection()
		{

		}


		public ArrayObservableCollection(IEnumerable<T> items)
		{
			if(items == null)
			{
				throw new ArgumentNullException("items");
			}

			AddRange(items);
		}


		public int Add(object value)
		{
			if(!(value is T))
			{
				throw new ArgumentException(InvalidTypeMessage("value"));
			}

			Add((T)value);
			// Add always appends, so the new item sits at the last index.
			return Count - 1;
		}


		public void Add(T item)
		{
			Insert(Count, item);
		}


		public void AddRange(IEnumerable<T> items)
		{
			if(items == null)
			{
				throw new ArgumentNullException("items");
			}

			InsertRange(Count, items);
		}


		public void Clear()
		{
            // Raised with the current Count even when the collection is already empty, so Clear
            // always produces a Before/After Remove pair, possibly with count 0.
            PerformBeforeRemove(0, Count);

			int oldCount = Count;
			mItems = new T[0];

            PerformAfterRemove(0, oldCount);
		}


		public bool Contains(object value)
		{
			if(!(value is T))
			{
				return false;
			}

			return Contains((T)value);
		}


		public bool Contains(T item)
		{
			return IndexOf(item) >= 0;
		}


		public void CopyTo(Array array, Int32 index)
		{
			mItems.CopyTo(array, index);
		}


		public void CopyTo(T[] array, Int32 arrayIndex)
		{
			mItems.CopyTo(array, arrayIndex);
		}
		

		public IEnumerator<T> GetEnumerator()
		{
			for(int i = 0; i < mItems.Length; ++i)
			{
				yield return mItems[i];
			}
		}


		public int IndexOf(object value)
		{
			if(!(value is T))
			{
				return -1;
			}

			return IndexOf((T)value);
		}


		public int IndexOf(T item)
		{
			if(item == null)
			{
				return -1;
			}

			for(int i = 0; i < mItems.Length; ++i)
			{
				// Stored nulls, which Insert can add, are skipped, and the stored item's own
				// Equals decides the match.
				if(mItems[i] != null && mItems[i].Equals(item))
				{
					return i;
				}
			}

			return -1;
		}


		public void Insert(int index, object value)
		{
			if(!(value is T))
			{
				throw new ArgumentException(InvalidTypeMessage("value"));
			}

			Insert(index, (T)value);
		}


		public void Insert(int index, T item)
		{
			InsertRange(index, new T[]{ item });
		}


		public void InsertRange(int index, IEnumerable<T> items)
		{
			if(index > Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			// Lists are used as they are and other sequences are materialised once, so the
			// BeforeInsert handlers and the copy loop see the same items and the same Count.
			var newItems = items as IList<T>; 
			if(newItems == null)
			{
				newItems = items.ToArray();
			}

            // Fired before mItems is replaced, so handlers can still read the old contents
            // alongside the items about to go in.
            PerformBeforeInsert(index, newItems);

			// создадим место для новых элементов
			T[] newArr = new T[newItems.Count + mItems.Length];
			// Example: inserting [x,y] at index 1 into [a,b,c] builds a 5-slot array; a is copied,
			// x and y fill slots 1-2, then b and c move to slots 3-4, giving [a,x,y,b,c].
			Array.Copy(mItems, 0, newArr, 0, index);
			for(int i = 0; i < newItems.Count; ++i)
			{
				newArr[i + index] = newItems[i];
			}
			Array.Copy(mItems, index, newArr, index + newItems.Count, mItems.Length - index);

			// The field is assigned only after the new array is completely filled.
			mItems = newArr;

            PerformAfterInsert(index, newItems.Count);
		}


		public void Remove(object value)
		{
			if(!(value is T))
			{
				return;
			}

			Remove((T)value);
		}


		public bool Remove(T item)
		{
			if(item == null)
			{
				return false;
			}

			int index = IndexOf(item);
			if(index < 0)
			{
				return false;
			}

			RemoveAt(index);
			return true;
		}


		public void RemoveAt(int index)
		{
			RemoveRange(index, 1);
		}


		public ArrayView<T> GetSubrange(int index, int count)
		{
			if(index < 0 || index > Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if(count < 0 || index + count > Count)
			{
				throw new ArgumentOutOfRangeException("count");
			}

			// The view keeps the array that is current now. Later inserts and removes allocate a
			// new array, so the view goes on showing the old items, while indexer sets write into
			// this same array and do show through.
			return new ArrayView<T>(mItems, index, count);
		}


		public void RemoveRange(int index, int count)
		{
			if(index < 0 || index > Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if(index + count > Count)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			if(count == 0)
			{
				// Returns before any notification, so removing nothing raises no events, unlike
				// Clear on an empty collection.
				return;
			}

            PerformBeforeRemove(index, count);

			T[] newArr = new T[Count - count];

			// Example: removing 2 items at index 1 from [a,b,c,d,e] gives rightPartItemsCount = 5
			// - 3 = 2; a is copied, then d and e go to slots 1-2, giving [a,d,e].
			int rightPartItemsCount = Count - (index + count);
			if(index > 0)
			{
				Array.Copy(mItems, 0, newArr, 0, index);
			}
			if(rightPartItemsCount > 0)
			{
				Array.Copy(mItems, index + count, newArr, index, rightPartItemsCount);
			}
			mItems = newArr;

            PerformAfterRemove(index, count);
		}


		IEnumerator IEnumerable.GetEnumerator()
		{
			for(int i = 0; i < mItems.Length; ++i)
			{
				yield return mItems[i];
			}
		}
	}
}
