/*
 * A list of reference-type items that rejects duplicates and raises an event after each successful
 * change. Every mutating member checks bounds or uniqueness against the wrapped List, changes it,
 * then calls NotifyCollectionChanged, which runs the overridable hook before the public event.
 * Changes that do nothing, such as clearing an empty list or removing an absent item, raise no
 * event.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PhotoAnalyzer {
    class CollectionOfUniqueItemsWithEvents<T> : IList<T> where T : class {

        public event EventHandler CollectionChanged;

        protected virtual void OnCollectionChanged() {
        }

        /// <summary>
        /// The virtual hook runs first, so a subclass reacts to the change before outside
        /// subscribers are told.
        /// </summary>
        void NotifyCollectionChanged() {
            OnCollectionChanged();
            if (CollectionChanged != null) {
                CollectionChanged(this, EventArgs.Empty);
            }
        }

        List<T> mData = new List<T>();

        public void Add(T item) {
            // Duplicates are found with List.Contains, so two distinct objects whose Equals says
            // they match also count as already present.
            if (this.Contains(item)) {
                throw new ArgumentException("item already exists");
            }
            mData.Add(item);
            NotifyCollectionChanged();
        }

        public int Count {
            get { return mData.Count; }
        }

        public void RemoveAt(int index) {
            if (index < 0 || index >= Count) {
                throw new ArgumentOutOfRangeException("index");
            }

            mData.RemoveAt(index);
            NotifyCollectionChanged();
        }

        public int IndexOf(T item) {
            return mData.IndexOf(item);
        }

        public bool Contains(T item) {
            return mData.Contains(item);
        }

        public void Clear() {
            if (Count == 0) {
                return;
            }
            mData.Clear();
            NotifyCollectionChanged();
        }

        public bool Remove(T item) {
            bool retVal = mData.Remove(item);
            if (retVal) {
                NotifyCollectionChanged();
            }

            return retVal;
        }

        public T this[int index] {
            get {
                if (index < 0 || index >= Count) {
                    throw new ArgumentOutOfRangeException("index");
                }
                return mData[index];
            }
            set {
                if (index < 0 || index >= Count) {
                    throw new ArgumentOutOfRangeException("index");
                }

                // Assigning the item already stored at that index returns early without an event.
                // The same item found at another index throws. For example, with [a, b], setting
                // this[0] = b finds b at 1 and throws.
                int alreadyIndex = mData.IndexOf(value);
                if (alreadyIndex == index) {
                    return;
                }
                if (alreadyIndex >= 0) {
                    throw new ArgumentException("item already exists");
                }

                mData[index] = value;
                NotifyCollectionChanged();
            }
        }

        /// <summary>
        /// Unlike RemoveAt and the indexer, this has no bounds check of its own and leaves the
        /// index range 0..Count to List.Insert.
        /// </summary>
        public void Insert(int index, T item) {
            if (this.Contains(item)) {
                throw new ArgumentException("item already exists");
            }

            mData.Insert(index, item);
            NotifyCollectionChanged();
        }

        public bool IsReadOnly {
            get { return false; }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// Iteration is lazy, so changing the collection during a foreach makes the List enumerator
        /// throw on its next step.
        /// </summary>
        public IEnumerator<T> GetEnumerator() {
            foreach (T Element in mData) {
                yield return Element;
            }
        }

        public void CopyTo(T[] array, int arrayIndex) {
            mData.CopyTo(array, arrayIndex);
        }
    }
}
