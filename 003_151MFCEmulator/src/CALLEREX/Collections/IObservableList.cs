/*
 * Declares a list contract that raises events before and after inserts, removals and item sets,
 * plus a general Changed event. It also adds range operations and subrange views.
 */
using System;
using System.Collections.Generic;

namespace CALLEREX.Collections
{
    /// <summary>
    /// Serves the after-insert, remove and set events; the before-insert event uses the
    /// items-carrying delegate below instead.
    /// </summary>
    public delegate void ListItemsChangedHandler<T>(IObservableList<T> sender, int itemIndex, int itemsCount);
    public delegate void ListItemsInsertHandler<T>(IObservableList<T> sender, int itemIndex, IList<T> items);

    public interface IObservableList<T> : IList<T>
    {
        event ListItemsInsertHandler<T> BeforeInsert;
        event ListItemsChangedHandler<T> AfterInsert;
        event ListItemsChangedHandler<T> BeforeRemove;
        event ListItemsChangedHandler<T> AfterRemove;
        event ListItemsChangedHandler<T> BeforeSet;
        event ListItemsChangedHandler<T> AfterSet;
        event EventHandler Changed;

        ArrayView<T> GetSubrange(int index, int count);
        void InsertRange(int index, IEnumerable<T> items);
        void AddRange(IEnumerable<T> items);
        void RemoveRange(int index, int count);
    }
}
