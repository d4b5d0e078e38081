/*
 * Declares a list that extends IList<T> with before and after events for insert, remove and set, a
 * Changed event, and range operations.
 */
using System;
using System.Collections.Generic;

namespace CALLEREX.Collections
{
    public interface IObservableList<T>: IList<T>
    {
        /// <summary>
        /// Only this event uses the insert handler type.
        /// </summary>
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
