/*
 * Global entry point that maps XML node names and concrete types to TypeSerializer instances. The
 * registry is built lazily on the first call from every NodeName-attributed type found.
 * DeserializeObject picks a serializer by the element's local name, and SerializeObject picks one
 * by the object's exact runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace CALLEREX.Serialization
{
    public class Serializer
    {
        static object mInitLocker = new object();
        static Dictionary<string, TypeSerializer> mTypesByNames = null;
        static Dictionary<Type, TypeSerializer> mTypesByTypes = null;

        public static object DeserializeObject(XElement e, SerializerDependecyResolver dependencyResolver)
        {
            __CheckInit();
            TypeSerializer ts = null;
            if (!mTypesByNames.TryGetValue(e.Name.LocalName, out ts)) throw new ArgumentException("no associated type with node name \"" + e.Name.LocalName + "\"");
            return ts.DeserializeObject(e, dependencyResolver);
        }

        public static XElement SerializeObject(object obj)
        {
            __CheckInit();
            // A null object produces null rather than an empty element.
            if (obj == null) return null;
            TypeSerializer ts = null;
            // Lookup uses the exact runtime type, so a subclass without its own NodeName attribute
            // is not found.
            if (!mTypesByTypes.TryGetValue(obj.GetType(), out ts)) throw new ArgumentException("node name for type \"" + obj.GetType().Name + "\" is not defined");
            return ts.SerializeObject(obj);
        }

        /// <summary>
        /// Double-checked lock: both dictionaries are filled as locals and published only when
        /// complete, so concurrent callers never see a half-built registry. A failure leaves the
        /// fields null, and the next call retries.
        /// </summary>
        static void __CheckInit()
        {
            if (mTypesByNames != null && mTypesByTypes != null) return;
            lock (mInitLocker)
            {
                if (mTypesByNames != null && mTypesByTypes != null) return;
                Dictionary<string, TypeSerializer> newTypesNames = new Dictionary<string, TypeSerializer>();
                Dictionary<Type, TypeSerializer> newTypesTypes = new Dictionary<Type, TypeSerializer>();
                // Scans only exported, non-abstract types of the non-dynamic assemblies loaded at
                // the moment of the first call; assemblies loaded later are never scanned.
                Type[] tt = AppDomain.CurrentDomain.GetAssemblies().Where(domainAssembly => !domainAssembly.IsDynamic).SelectMany(domainAssembly => domainAssembly.GetExportedTypes(), (domainAssembly, assemblyType) => new { domainAssembly, assemblyType }).Where(c => !c.assemblyType.IsAbstract).Select(c => c.assemblyType).ToArray();
                foreach (Type t in tt)
                {
                    string nn = TypeSerializer.GetNodeName(t);
                    if (nn != null)
                    {
                        TypeSerializer ts = new TypeSerializer(t);
                        // Two types with the same node name make Add throw ArgumentException.
                        newTypesNames.Add(nn, ts);
                        newTypesTypes.Add(t, ts);
                    }
                }
                mTypesByNames = newTypesNames;
                mTypesByTypes = newTypesTypes;
            }
        }
    }
}
