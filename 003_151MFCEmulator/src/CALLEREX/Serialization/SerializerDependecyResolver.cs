/*
 * Collects objects by identifier during a load so that reference properties can find them. One id
 * may hold several objects, as long as a lookup's base type matches only one of them. After
 * Dispose every call throws ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALLEREX.Serialization
{
    public class SerializerDependecyResolver : IDisposable
    {        
        Dictionary<string, List<object>> mObjects = new Dictionary<string, List<object>>();
        bool mDisposed = false;

        /// <summary>
        /// Duplicate ids are accepted here; ambiguity surfaces only when GetObject finds two
        /// matches for the requested type.
        /// </summary>
        public void AddObject(string id, object obj)
        {
            if (mDisposed) throw new ObjectDisposedException("SerializerDependencyResolver");
            List<object> l = null;
            if (!mObjects.TryGetValue(id, out l)) { l = new List<object>(); mObjects.Add(id, l); }
            l.Add(obj);
        }

        /// <summary>
        /// Returns the single object under id whose type is assignable to baseObjectType, or null.
        /// For example, id "A" holding an X and a Y gives the X for typeof(X) but throws for
        /// typeof(object).
        /// </summary>
        public object GetObject(string id, Type baseObjectType)
        {
            if (mDisposed) throw new ObjectDisposedException("SerializerDependencyResolver");
            List<object> l = null;
            if (!mObjects.TryGetValue(id, out l)) return null;
            object res = null;
            foreach(object o in l)
            {
                if(baseObjectType.IsAssignableFrom(o.GetType()))
                {
                    if (res != null) throw new ArgumentException("Duplicated object with id=\'" + id + '\'');
                    res = o;
                }
            }
            return res;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                if (disposing)
                {
                    foreach (string k in mObjects.Keys.ToArray()) { mObjects[k] = null; }
                    mObjects.Clear();
                    mObjects = null;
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
