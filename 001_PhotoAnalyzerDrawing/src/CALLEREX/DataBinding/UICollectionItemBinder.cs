using System;

namespace CALLEREX.DataBinding
{
	/// <summary>
	/// Holds together data item of type <typeparamref name="TDATA"/> and associated UI item of type <typeparamref name="TUI"/>.
	/// </summary>
	/// <typeparam name="TDATA">Data item type.</typeparam>
	/// <typeparam name="TUI">Associated UI item type.</typeparam>
	public class UICollectionItemBinder<TDATA, TUI> : IUICollectionItemBinder<TDATA, TUI>
	{
		private bool mDisposed;
		private TDATA mData;
		private TUI mUIItem;


		/// <summary>
		/// Get associated data item.
		/// </summary>
		public TDATA Data
		{
			get
			{
				return mData;
			}
		}


		/// <summary>
		/// Get associated UI item.
		/// </summary>
		public TUI UIItem
		{
			get
			{
				return mUIItem;
			}
		}


		/// <summary>
		/// Create new instance of <see cref="UICollectionItemBinder<TDATA, TUI>"/>.
		/// </summary>
		/// <param name="data">Data item.</param>
		/// <param name="uiItem">UI item.</param>
		public UICollectionItemBinder(TDATA data, TUI uiItem)
		{
			// ReferenceEquals avoids a user-defined == operator and works for any TDATA or TUI.
			if(ReferenceEquals(data, null))
			{
				throw new ArgumentNullException("data");
			}
			if(ReferenceEquals(uiItem, null))
			{
				throw new ArgumentNullException("uiItem");
			}

			mData = data;
			mUIItem = uiItem;
		}


		protected virtual void Dispose(bool disposing)
		{
			if(!mDisposed)
			{
				if(disposing)
				{
					// The pair owns both items: disposing the binder disposes the data item as
					// well, not only the UI item.
					if(mData is IDisposable)
					{
						((IDisposable)mData).Dispose();
						mData = default(TDATA);
					}
					if(mUIItem is IDisposable)
					{
						((IDisposable)mUIItem).Dispose();
						mUIItem = default(TUI);
					}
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
