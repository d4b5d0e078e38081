using CALLEREX.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALLEREX.DataBinding
{
	/// <summary>
	/// Represents arbitrary UI collection of type <typeparamref name="TUI"/>,
	/// who's content is bound to simple observable collection,
	/// where elements are of type <typeparamref name="TDATA"/>.
	/// </summary>
	/// <typeparam name="TDATA">Data collection item type.</typeparam>
	/// <typeparam name="TUI">UI collection item type.</typeparam>
	public class UICollectionBinder<TDATA, TUI> : IDisposable
	{
		private List<IUICollectionItemBinder<TDATA, TUI>> mBinders = new List<IUICollectionItemBinder<TDATA, TUI>>();
		private bool mDisposed;
		private Func<TDATA, IUICollectionItemBinder<TDATA, TUI>> mItemCreator;
		private IObservableList<TDATA> mDataCollection;
		private IList<TUI> mUICollection;


		/// <summary>
		/// Bound observable collection.
		/// </summary>
		public IObservableList<TDATA> DataCollection
		{
			get
			{
				return mDataCollection;
			}
			set
			{
				if(mDataCollection == value)
				{
					return;
				}

				// Detaching first clears the UI list and disposes old binders, so nothing from the
				// previous pair survives the swap.
				Unbind();
				mDataCollection = value;
				// Binding is attempted after every swap; it fills the UI list only once both
				// collections are set.
				Bind();
			}
		}


		/// <summary>
		/// Underlying UI collection, which content is being created, deleted and modified by all binders.
		/// </summary>
		public IList<TUI> UICollection
		{
			get
			{
				return mUICollection;
			}
			set
			{
				if(mUICollection == value)
				{
					return;
				}

				// Replacing the UI list clears the current one through Unbind before the new one
				// is taken.
				Unbind();
				mUICollection = value;
				Bind();
			}
		}


		/// <summary>
		/// Create new instance of <see cref="UICollectionBinder<TDATA, TUI>"/>.
		/// </summary>
		/// <param name="itemCreator">
		/// Delegate, that returns new instance of <see cref="IUICollectionItemBinder<TDATA, TUI>"/>
		/// that represents provided data object.
		/// </param>
		public UICollectionBinder(Func<TDATA, IUICollectionItemBinder<TDATA, TUI>> itemCreator)
		{
			if(itemCreator == null)
			{
				throw new ArgumentNullException("itemCreator");
			}

			mItemCreator = itemCreator;
		}


		/// <summary>
		/// Create new instance of <see cref="UICollectionBinder<TDATA, TUI>"/> and
		/// bind provided <paramref name="dataCollection"/> to <paramref name="uiCollection"/>.
		/// </summary>
		/// <param name="dataCollection">Observable data collection.</param>
		/// <param name="uiCollection">Underlying UI collection.</param>
		/// <param name="itemCreator">
		/// Delegate, that returns new instance of <see cref="IUICollectionItemBinder<TDATA, TUI>"/>
		/// that represents provided data object.
		/// </param>
		public UICollectionBinder(IObservableList<TDATA> dataCollection, IList<TUI> uiCollection,
					Func<TDATA, IUICollectionItemBinder<TDATA, TUI>> itemCreator)
		{
			if(dataCollection == null)
			{
				throw new ArgumentNullException("dataCollection");
			}
			if(uiCollection == null)
			{
				throw new ArgumentNullException("uiCollection");
			}
			if(itemCreator == null)
			{
				throw new ArgumentNullException("itemCreator");
			}

			mItemCreator = itemCreator;
			// The UI list is assigned first so that setting the data list afterwards fills it in a
			// single Bind.
			UICollection = uiCollection;
			DataCollection = dataCollection;
		}


		private void Bind()
		{
			// in case of any error - noexcept guarantee
			mBinders.DisposeItems();

			if(mDataCollection != null)
			{
				// Handlers run after the data list has changed, so the data at the reported
				// indexes is already the new content.
				mDataCollection.AfterInsert += DataCollection_AfterInsert;
				mDataCollection.AfterRemove += DataCollection_AfterRemove;
				mDataCollection.AfterSet += DataCollection_AfterSet;

				if(DataCollection.Count > 0)
				{
					// Initial fill reuses the insert path, so each data item gets a binder and its
					// UI item at the same index.
					InsertNewItems(0, DataCollection.Count);
				}
			}
		}


		/// <summary>
		/// Get data item by UI item.
		/// Returns <code>default<TDATA></code> if nothing found.
		/// </summary>
		public TDATA GetData(TUI uiItem)
		{
			IUICollectionItemBinder<TDATA, TUI> binder = GetBinderByUIItem(uiItem);
			if(binder == null)
			{
				return default(TDATA);
			}
			return binder.Data;
		}


		/// <summary>
		/// Get UI item by data item.
		/// Returns null if nothing found.
		/// </summary>
		public TUI GetUIItem(TDATA dataItem)
		{
			IUICollectionItemBinder<TDATA, TUI> binder = GetBinderByData(dataItem);
			if(binder == null)
			{
				return default(TUI);
			}
			return binder.UIItem;
		}


		/// <summary>
		/// Get instance of <see cref="IUICollectionItemBinder<TDATA, TUI>"/> by data item.
		/// </summary>
		public IUICollectionItemBinder<TDATA, TUI> GetBinderByData(TDATA dataItem)
		{
			// Linear search; the first binder whose data matches wins if the same data item
			// appears more than once.
			foreach(IUICollectionItemBinder<TDATA, TUI> binder in mBinders)
			{
				if(Utils.ObjectsAreEqual(binder.Data, dataItem))
				{
					return binder;
				}
			}
			return null;
		}


		/// <summary>
		/// Get instance of <see cref="IUICollectionItemBinder<TDATA, TUI>"/> by UI item.
		/// </summary>
		public IUICollectionItemBinder<TDATA, TUI> GetBinderByUIItem(TUI uiItem)
		{
			foreach(IUICollectionItemBinder<TDATA, TUI> binder in mBinders)
			{
				if(Utils.ObjectsAreEqual(binder.UIItem, uiItem))
				{
					return binder;
				}
			}
			return null;
		}


		/// <summary>
		/// Keeps mBinders index-aligned with the data list: binder i always represents data item i.
		/// </summary>
		private void InsertNewItems(int itemIndex, int itemsCount)
		{
			if(mDisposed)
			{
				throw new ObjectDisposedException("UICollectionBinder");
			}
			// While either collection is missing there is nothing to mirror; the event is simply
			// dropped.
			if(itemsCount == 0 || mDataCollection == null || mUICollection == null)
			{
				return;
			}

			// create new binders
			IUICollectionItemBinder<TDATA, TUI>[] newBinders = new IUICollectionItemBinder<TDATA, TUI>[itemsCount];
			for(int i = 0; i < itemsCount; ++i)
			{
				// Reads the data list at its new positions, which is valid only because this runs
				// after the insert.
				newBinders[i] = mItemCreator(mDataCollection[itemIndex + i]);
			}

			// insert into internal collection 
			mBinders.InsertRange(itemIndex, newBinders);

			// insert into external collection
			if(mUICollection is IObservableList<TUI>)
			{
				((IObservableList<TUI>)mUICollection).InsertRange(itemIndex, newBinders.Select((b) => { return b.UIItem; }).ToArray());
			}
			else
			{
				for(int i = 0; i < itemsCount; ++i)
				{
					mUICollection.Insert(itemIndex + i, newBinders[i].UIItem);
				}
			}
		}


		/// <summary>
		/// itemsCount binders at itemIndex are replaced; old ones are disposed only after the UI
		/// list no longer holds their items.
		/// </summary>
		private void ReplaceItems(int itemIndex, int itemsCount)
		{
			if(mDisposed)
			{
				throw new ObjectDisposedException("UICollectionBinder");
			}
			if(mDataCollection == null || mUICollection == null)
			{
				return;
			}

			// save oldItems
			IUICollectionItemBinder<TDATA, TUI>[] oldItems = new IUICollectionItemBinder<TDATA, TUI>[itemsCount];
			for(int i = 0; i < itemsCount; ++i)
			{
				// Old binders are captured before being overwritten so they can still be disposed
				// at the end.
				oldItems[i] = mBinders[itemIndex + i];
			}

			// create new items
			IUICollectionItemBinder<TDATA, TUI>[] newItems = new IUICollectionItemBinder<TDATA, TUI>[itemsCount];
			for(int i = 0; i < itemsCount; ++i)
			{
				newItems[i] = mItemCreator(mDataCollection[itemIndex + i]);
			}

			// update internal collection
			for(int i = 0; i < itemsCount; ++i)
			{
				mBinders[itemIndex + i] = newItems[i];
			}

			// update external collection
			for(int i = 0; i < itemsCount; ++i)
			{
				mUICollection[itemIndex + i] = newItems[i].UIItem;
			}

			// destroy old items
			for(int i = 0; i < itemsCount; ++i)
			{
				// Disposing an old binder may dispose its data and UI item, so this must stay
				// after the UI list is updated.
				oldItems[i].Dispose();
				oldItems[i] = null;
			}
			oldItems = null;
			newItems = null;
		}


		private void RemoveItems(int itemIndex, int itemsCount)
		{
			if(mDisposed)
			{
				throw new ObjectDisposedException("UICollectionBinder");
			}
			if(mDataCollection == null || mUICollection == null)
			{
				return;
			}

			// save old binders
			IUICollectionItemBinder<TDATA, TUI>[] oldBinders = new IUICollectionItemBinder<TDATA, TUI>[itemsCount];
			for(int i = 0; i < itemsCount; ++i)
			{
				oldBinders[i] = mBinders[itemIndex + i];
				// Slots are nulled before RemoveRange so the internal list keeps no reference to
				// binders about to be disposed.
				mBinders[itemIndex + i] = null;
			}

			// remove items from internal collection
			mBinders.RemoveRange(itemIndex, itemsCount);

			// remove items from external collection
			if(mUICollection is IObservableList<TUI>)
			{
				((IObservableList<TUI>)mUICollection).RemoveRange(itemIndex, itemsCount);
			}
			else
			{
				// Removing from the highest index down keeps the lower indexes valid; for 3 items
				// at index 2 it removes 4, 3, then 2.
				for(int i = 0; i < itemsCount; ++i)
				{
					mUICollection.RemoveAt(itemIndex + itemsCount - 1 - i);
				}
			}

			// destroy old binders
			foreach(IUICollectionItemBinder<TDATA, TUI> binder in oldBinders)
			{
				binder.Dispose();
			}
		}


		private void DataCollection_AfterSet(IObservableList<TDATA> sender, int itemIndex, int itemsCount)
		{
			ReplaceItems(itemIndex, itemsCount);
		}


		private void DataCollection_AfterRemove(IObservableList<TDATA> sender, int itemIndex, int itemsCount)
		{
			RemoveItems(itemIndex, itemsCount);
		}


		private void DataCollection_AfterInsert(IObservableList<TDATA> sender, int itemIndex, int itemsCount)
		{
			InsertNewItems(itemIndex, itemsCount);
		}


		/// <summary>
		/// Disposing binders last ensures no data event can reach a binder that is already
		/// disposed.
		/// </summary>
		private void Unbind()
		{
			// in case of any error - noexcept guarantee
			if(mDataCollection != null)
			{
				mDataCollection.AfterInsert -= DataCollection_AfterInsert;
				mDataCollection.AfterRemove -= DataCollection_AfterRemove;
				mDataCollection.AfterSet -= DataCollection_AfterSet;
			}
			// Clearing the UI list here means the binder owns its entire content; anything added
			// from outside is lost on rebind.
			mUICollection?.Clear();

			// dispose binders after event handlers detached
			mBinders.DisposeItems();
		}


		protected virtual void Dispose(bool disposing)
		{
			if(!mDisposed)
			{
				if(disposing)
				{
					// Unbind runs before the fields are nulled, since it still needs mBinders.
					Unbind();

					mItemCreator = null;
					mBinders = null;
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
