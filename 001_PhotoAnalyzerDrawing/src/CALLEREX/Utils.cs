/*
 * Two small static helpers: equality through the static object.Equals, and a list extension that
 * disposes the items and then empties the list.
 */
using System;
using System.Collections.Generic;

namespace CALLEREX
{
    public static class Utils
    {
        public static bool ObjectsAreEqual(object a, object b)
        {
            return Equals(a, b);
        }

        /// <summary>
        /// Disposes every item and empties the list.
        /// </summary>
        public static void DisposeItems<T>(this IList<T> items) where T : IDisposable
        {
            foreach (T item in items)
                item?.Dispose();
            items.Clear();
        }
    }
}
