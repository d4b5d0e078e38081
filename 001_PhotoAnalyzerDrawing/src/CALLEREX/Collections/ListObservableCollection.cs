/*
 * Stores items in a growable buffer: mItems.Length is the capacity and mCount is the live size.
 * Inserts shift elements in place and reallocate only when capacity runs out, and removals shift
 * elements left without shrinking the buffer. Adds, inserts and removes all route to InsertRange
 * or RemoveRange, replacement goes through the typed indexer, and each change is wrapped in the
 * base class's before/after notifications. Clear is the only method that drops the buffer; it
 * resets to an empty array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CALLEREX.Collections
{
	public class ListObservableCollection<T> : NotifiedCollection<T>, IList<T>, IList, IObservableList<T>
	{
		private T[] mItems = new T[0];
		/// <summary>
		/// Number of live items. Slots from mCount up to mItems.Length - 1 are spare capacity, and
		/// enumeration, search and CopyTo ignore them.
		/// </summary>
		private int mCount = 0;
		private object mSyncRoot;

		
		public T this[int index]
		{
			get
			{
				return mItems[index];
			}
			set
			{
				// Checked against mCount rather than the buffer length, so a spare-capacity slot
				// cannot be written even though the array is long enough.
				if(index < 0 || index >= mCount)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				if(value == null)
				{
					throw new ArgumentNullException(InvalidTypeMessage("value"));
				}

				// If the default comparer finds the values equal, the set does nothing and raises
				// no notifications.
				if(EqualityComparer<T>.Default.Equals(mItems[index], value))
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
				return mCount;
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
					Interlocked.CompareExchange(ref mSyncRoot, new Object(), null);
				}
				return mSyncRoot;
			}
		}


		public int Add(object value)
		{
			if(!(value is T))
			{
				throw new ArgumentException(InvalidTypeMessage("value"));
			}

			Add((T)value);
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
            PerformBeforeRemove(0, Count);

			int oldCount = Count;
			mItems = new T[0];
			mCount = 0;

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
			// Copies only the live prefix, so spare capacity never reaches the destination.
			Array.Copy(mItems, 0, array, index, mCount);
		}


		public void CopyTo(T[] array, Int32 arrayIndex)
		{
			Array.Copy(mItems, 0, array, arrayIndex, mCount);
		}


		public IEnumerator<T> GetEnumerator()
		{
			for(int i = 0; i < mCount; ++i)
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

			for(int i = 0; i < mCount; ++i)
			{
				if(EqualityComparer<T>.Default.Equals(mItems[i], item))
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
			if(items == null)
			{
				throw new ArgumentNullException("items");
			}

			if(index > Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			var newItems = items as IList<T>; 
			if(newItems == null)
			{
				newItems = items.ToArray();
			}

			// Capacity is grown before PerformBeforeInsert, so if growing throws, no subscriber
			// has been told about an insert that never happened.
			ReserveMemory(Count + newItems.Count);

            PerformBeforeInsert(index, newItems);

			int insertedItemsCount = newItems.Count;

			// Example: inserting [x,y] at index 1 into [a,b,c,d] gives remainingItemsCount = 3; b,
			// c and d move to slots 3-5 (Array.Copy handles the overlapping ranges), then x and y
			// fill slots 1-2.
			int remainingItemsCount = Count - index;
			if(remainingItemsCount > 0)
			{
				Array.Copy(mItems, index, mItems, index + insertedItemsCount, remainingItemsCount);
			}

			// An array is copied in one block copy; any other list is copied item by item through
			// its indexer.
			if(newItems is T[])
			{
				Array.Copy((T[])newItems, 0, mItems, index, insertedItemsCount);
			}
			else
			{
				for(int i = 0; i < insertedItemsCount; ++i)
				{
					mItems[index + i] = newItems[i];
				}
			}

			// mCount grows only after the new items are in place, and only then are the
			// AfterInsert listeners told.
			mCount += insertedItemsCount;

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
				return;
			}

            PerformBeforeRemove(index, count);

			// Example: removing 2 items at index 1 from [a,b,c,d,e] shifts d and e into slots 1-2
			// and sets mCount to 3; the references left in slots 3-4 lie outside the live range.
			int rightPartItemsCount = Count - (index + count);
			if(rightPartItemsCount > 0)
			{
				Array.Copy(mItems, index + count, mItems, index, rightPartItemsCount);
			}
			mCount -= count;

            PerformAfterRemove(index, count);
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

			// The view shares mItems with the collection, so in-place shifts and sets show through
			// it until ReserveMemory swaps in a larger buffer. Its count stays fixed even after
			// removals.
			return new ArrayView<T>(mItems, index, count);
		}


		IEnumerator IEnumerable.GetEnumerator()
		{
			for(int i = 0; i < mCount; ++i)
			{
				yield return mItems[i];
			}
		}


		// extending array
		private void ReserveMemory(int minCapacity)
		{
			// The buffer is already large enough, so it is kept as it is.
			if(minCapacity <= mItems.Length)
			{
				return;
			}

			if(minCapacity >= Int32.MaxValue)
			{
				throw new OutOfMemoryException("too large list size");
			}

			// Capacity starts at 1024 and doubles until it fits, so the first insert allocates
			// 1024 slots; for example, minCapacity 3000 goes 1024, 2048, 4096.
			int newCapacity = 1024;
			while(newCapacity < minCapacity)
			{
				newCapacity *= 2;
			}

			T[] newArr = new T[newCapacity];
			// Only the live prefix is carried over into the new buffer.
			if(Count > 0)
			{
				Array.Copy(mItems, 0, newArr, 0, Count);

			}
			mItems = newArr;
		}
	}
}
