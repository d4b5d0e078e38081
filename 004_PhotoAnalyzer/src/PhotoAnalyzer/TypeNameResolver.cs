/*
 * Maps types to names and back for serialization. TypeNameResolverSystem uses a type's full name
 * and Type.GetType. TypeNameResolver keeps its own list of type and name pairs and searches it
 * linearly, so only registered types resolve.
 */
using System;

namespace PhotoAnalyzer
{
    internal class TypeNameResolverSystem : ITypeNameResolver
    {
        public String GetNameByType(Type type)
        {
            return type.FullName;
        }

        public Type GetTypeByName(String name)
        {
            return Type.GetType(name);
        }
    }


    internal class TypeNameResolver : ITypeNameResolver
    {
        public struct TypeReference
        {
            private Type mType;
            private String mName;
            public Type Type
            {
                get
                {
                    return mType;
                }
            }
            public String Name
            {
                get
                {
                    return mName;
                }
            }
            public TypeReference(Type type, String name)
            {
                mType = type;
                mName = name;
            }
        }

        private TypeReference[] mType;
        public String GetNameByType(Type type)
        {
            foreach (TypeReference r in mType)
            {
                // Types match by exact identity, so a derived type does not match an entry for its
                // base; the first matching entry wins.
                if (r.Type == type)
                {
                    return r.Name;
                }
            }
            return null;
        }
        public Type GetTypeByName(String name)
        {
            foreach (TypeReference r in mType)
            {
                // Names compare ordinally and case-insensitively, so "Photo" and "photo" find the
                // same entry, and if both are registered only the first is ever returned.
                if (r.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return r.Type;
                }
            }
            return null;
        }
        public Boolean ContainsType(Type type)
        {
            return GetNameByType(type) != null;
        }
        public Boolean ContainsName(String name)
        {
            return GetTypeByName(name) != null;
        }

        /// <summary>
        /// Leaves the list null; Add must be called before any lookup, because the lookup loops
        /// iterate mType directly.
        /// </summary>
        public TypeNameResolver()
        {
            mType = null;
        }
        public TypeNameResolver(Type type, String name)
        {
            mType = new TypeReference[1];
            mType[0] = new TypeReference(type, name);
        }

        /// <summary>
        /// Grows the array by one slot per call and puts the new pair last. With two entries, a
        /// three-slot array gets the old ones at 0 and 1 and the new pair at 2. Duplicates are not
        /// checked.
        /// </summary>
        public void Add(Type type, String name)
        {
            if (mType != null)
            {
                TypeReference[] tr = new TypeReference[mType.Length + 1];
                for (Int32 l = 0; l < mType.Length; l++)
                {
                    tr[l] = mType[l];
                }
                mType = tr;
            }
            else
            {
                mType = new TypeReference[1];
            }
            mType[mType.Length - 1] = new TypeReference(type, name);
        }

        public static ITypeNameResolver ShortNameResolver(Type type)
        {
            return new TypeNameResolver(type, type.Name);
        }
        /// <summary>
        /// Each access returns a new instance.
        /// </summary>
        public static ITypeNameResolver System
        {
            get
            {
                return new TypeNameResolverSystem();
            }
        }
    }
}
