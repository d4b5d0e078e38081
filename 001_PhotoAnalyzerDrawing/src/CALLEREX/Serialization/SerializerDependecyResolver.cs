/*
 * Collects objects under string ids while XML is read, then looks them up by id and type. Several
 * objects of different types may share an id, and GetObject picks the one assignable to the
 * requested base type. After Dispose, both methods throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALLEREX.Serialization
{
    public class SerializerDependecyResolver : IDisposable
    {
        private bool mDisposed;

        private Dictionary<string, List<object>> mObjects = new Dictionary<string, List<object>>();

        public void AddObject(string id, object obj)
        {
            if (mDisposed) throw new ObjectDisposedException("SerializerDependencyResolver");

            List<object> entry = null;
            // The first object for an id creates its list, and later ones are appended, so
            // duplicates are kept rather than replaced.
            if (!mObjects.TryGetValue(id, out entry))
            {
                entry = new List<object>();
                mObjects.Add(id, entry);
            }

            entry.Add(obj);
        }

        public object GetObject(string id, Type baseObjectType)
        {
            if (mDisposed) throw new ObjectDisposedException("SerializerDependencyResolver");

            List<object> entry = null;
            if (!mObjects.TryGetValue(id, out entry)) return null;

            object result = null;
            // Every candidate is checked so that an ambiguous id is caught. Two entries assignable
            // to the requested type throw ArgumentException, while no match, or an unknown id,
            // returns null.
            foreach (object obj in entry)
            {
                if (baseObjectType.IsAssignableFrom(obj.GetType()))
                {
                    if (result != null) throw new ArgumentException("Duplicated object with id='" + id + "'");
                    result = obj;
                }
            }

            return result;
        }

        protected virtual void Dispose(bool disposing)
        {
            if(!mDisposed)
            {
                if(disposing)
                {
                    foreach (string key in mObjects.Keys.ToArray())
                        mObjects[key] = null;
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
