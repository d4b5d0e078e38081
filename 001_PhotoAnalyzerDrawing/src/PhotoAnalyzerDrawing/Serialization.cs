/*
 * Maps objects to and from XML elements by reflection. On first use, types are found by scanning
 * loaded assemblies for exported, non-abstract types that carry a NodeName attribute, and each is
 * indexed both by that element name and by its Type. SerializeObject and DeserializeObject look up
 * the matching TypeDescription and hand the work to it. PropertyDescription chooses once, per
 * marked property, how the value is written and read: lists recurse back into Serialization item
 * by item, plain structs nest their own marked properties as child elements, and other values
 * become element text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
namespace PhotoAnalyzerDrawing
{
    namespace Xml
    {
        public static class Serialization
        {
            private static Object mInitLocker = new Object();
            private static Dictionary<String, TypeDescription> mTypesByNames = null;
            private static Dictionary<Type, TypeDescription> mTypesByTypes = null;

            /// <summary>
            /// Builds both lookup tables on the first call, and every public entry point calls it
            /// first. The check outside the lock skips locking once the tables exist, and the
            /// repeat check inside the lock stops a second thread from scanning again after the
            /// first one finishes.
            /// </summary>
            private static void __CheckInit()
            {
                if (mTypesByNames != null && mTypesByTypes != null) return;
                lock (mInitLocker)
                {
                    if (mTypesByNames != null && mTypesByTypes != null) return;
                    // The tables are filled as locals and stored in the fields only after the loop
                    // ends, so a scan that throws leaves both fields null and the next call scans
                    // again.
                    var typesByNames = new Dictionary<String, TypeDescription>();
                    var typesByTypes = new Dictionary<Type, TypeDescription>();

                    // concat of all assemblies assignations
                    var assembliesExportedTypes = AppDomain.CurrentDomain.GetAssemblies().Where(domainAssembly => !domainAssembly.IsDynamic).SelectMany(domainAssembly => domainAssembly.GetExportedTypes(), (domainAssembly, assemblyType) => new { domainAssembly, assemblyType });
                    // remove all abstract types
                    var assembliesTypes = assembliesExportedTypes.Where(a => a.assemblyType.IsAbstract == false);
                    // extract all types from this assemblies
                    var types = assembliesTypes.Select(a => a.assemblyType).ToArray();
                    foreach (var type in types)
                    {
                        var nodeName = TypeDescription.GetNodeName(type);
                        if (nodeName != null)
                        {
                            var typeDesc = new TypeDescription(type);
                            // Dictionary.Add throws on a duplicate key, so two types with the same
                            // NodeName value make initialisation fail.
                            typesByNames.Add(nodeName, typeDesc);
                            typesByTypes.Add(type, typeDesc);
                        }
                    }
                    mTypesByNames = typesByNames;
                    mTypesByTypes = typesByTypes;
                }
            }
            public static XElement SerializeObject(Object obj)
            {
                __CheckInit();
                // A null object produces null rather than an element; when a list item is null,
                // XElement.Add ignores it, so the item is dropped from the output.
                if (obj == null) return null;
                TypeDescription desc = null;
                // The lookup uses the exact runtime type, so a subclass without its own NodeName
                // is rejected even when its base type is registered.
                if (mTypesByTypes.TryGetValue(obj.GetType(), out desc) == false)
                {
                    throw new ArgumentException("node name for type \"" + obj.GetType().Name + "\" is not defined");
                }
                return desc.SerializeObject(obj);
            }

            public static Object DeserializeObject(XElement e)
            {
                __CheckInit();
                TypeDescription desc = null;
                // Only the local name is matched, so any XML namespace on the element is ignored.
                if (mTypesByNames.TryGetValue(e.Name.LocalName, out desc) == false)
                {
                    throw new ArgumentException("no associated type with node name \"" + e.Name.LocalName + "\"");
                }
                return desc.DeserializeObject(e);
            }

        }
        /// <summary>
        /// Holds the read and write strategy for one property marked with PropertyName, chosen once
        /// from the property's type.
        /// </summary>
        internal class PropertyDescription
        {
            public String NodeName { get; private set; }
            PropertyInfo mPropertyInfo;
            MethodInfo mGetMethodInfo;
            MethodInfo mSetMethodInfo;
            TypeConverter mTypeConverter;
            Boolean mIsList;
            Boolean mIsArray;
            Boolean mIsStruct;
            Type mElementType;
            /// <summary>
            /// Set to one of the Save and Load methods below in the constructor; Save and Load call
            /// them directly.
            /// </summary>
            Action<XElement, Object> mSaver;
            Action<XElement, Object> mLoader;
            TypeDescription mStructDescription;

            
            public static String GetNodeName(PropertyInfo pi)
            {
                // A property without PropertyName gets a null name, and TypeDescription then
                // leaves it out entirely.
                var name = Attribute.GetCustomAttribute(pi, typeof(PropertyName)) as PropertyName;
                if (name == null)
                {
                    return null;
                }
                return name.Value;
            }



            public PropertyDescription(PropertyInfo propertyInfo)
            {
                NodeName = GetNodeName(propertyInfo);
                mPropertyInfo = propertyInfo;
                mGetMethodInfo = mPropertyInfo.GetGetMethod();
                mSetMethodInfo = mPropertyInfo.GetSetMethod();

                // The converter is read from the property's type, not from the property itself,
                // and its type is resolved from the name string stored in the attribute.
                var converter = Attribute.GetCustomAttribute(mPropertyInfo.PropertyType, typeof(TypeConverterAttribute)) as TypeConverterAttribute;
                if (converter != null)
                {
                    mTypeConverter = Activator.CreateInstance(Type.GetType(converter.ConverterTypeName)) as TypeConverter;
                }
                mIsArray = propertyInfo.PropertyType.IsArray;
                // Arrays also implement IList, so the array test must come first; otherwise arrays
                // would fall into the list branch.
                mIsList = typeof(System.Collections.IList).IsAssignableFrom(mPropertyInfo.PropertyType);
                // Only non-primitive value types count here: an int property takes the trivial
                // path, while a user-defined struct takes the struct path.
                mIsStruct = propertyInfo.PropertyType.IsValueType && !propertyInfo.PropertyType.IsPrimitive;
                if (mIsArray)
                {
                    mElementType = propertyInfo.PropertyType.GetElementType();
                    if (mElementType.IsPrimitive && propertyInfo.PropertyType.GetArrayRank() == 1)
                    {
                        mSaver = SavePrimitiveArray;
                        mLoader = LoadPrimitiveArray;
                    }
                    else
                    {
                        mSaver = SaveObjectsArray;
                        mLoader = LoadObjectsArray;
                    }
                }
                else if (mIsList)
                {
                    mSaver = SaveList;
                    mLoader = LoadList;
                }

                else if (mIsStruct && mTypeConverter == null)
                {
                    mStructDescription = new TypeDescription(propertyInfo.PropertyType);
                    mSaver = SaveStruct;
                    mLoader = LoadStruct;
                }
                else
                {
                    mSaver = SaveTrivial;
                    mLoader = LoadTrivial;
                }
            }

            #region SAVING (EXPORTS)
            void SaveList(XElement dest, Object obj)
            {
                // Items are read from the list that the getter returns, so the property needs no
                // setter.
                var a = (System.Collections.IList)mGetMethodInfo.Invoke(obj, null);
                if (a == null)
                {
                    return;
                }
                foreach (var child in a)
                {
                    // Each item becomes its own element named after the item's registered type, so
                    // every item type needs a NodeName.
                    dest.Add(Serialization.SerializeObject(child));

                }
            }

            void LoadList(XElement src, Object obj)
            {
                // Items are appended to the list already held by the object, without clearing it
                // first, so entries that were already there stay in front of the loaded ones.
                var a = (System.Collections.IList)mGetMethodInfo.Invoke(obj, null);
                if (a == null)
                {
                    return;
                }
                // Each child element is resolved by its own name, which lets a list hold items of
                // several registered types.
                foreach (var child in src.Elements())
                {
                    a.Add(Serialization.DeserializeObject(child));
                }
            }

            void SaveTrivial(XElement dest, Object obj)
            {
                var a = mGetMethodInfo.Invoke(obj, null);
                // A null value leaves the element empty; on load a string property then receives
                // an empty string instead of null.
                if (a == null)
                {
                    return;
                }

                // The invariant culture keeps the text stable across machines, so a double of 1.5
                // is always written as "1.5", never "1,5".
                dest.Value = mTypeConverter == null ?
                    Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture)
                    : mTypeConverter.ConvertToInvariantString(a);
            }


            void SaveStruct(XElement dest, Object obj)
            {
                // The getter returns a boxed copy of the struct, whose marked properties are
                // written as children of dest.
                var a = mGetMethodInfo.Invoke(obj, null);
                mStructDescription.SaveProperties(dest, a);
            }

            void LoadTrivial(XElement src, Object obj)
            {
                Object value = null;
                if (mTypeConverter == null)
                {
                    value = Convert.ChangeType(src.Value, mPropertyInfo.PropertyType, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    value = mTypeConverter.ConvertFromInvariantString(src.Value);
                }
                mSetMethodInfo.Invoke(obj, new Object[] { value });
            }


            void LoadStruct(XElement src, Object obj)
            {
                // Properties are set on the boxed instance so their changes persist, and the
                // filled box is then passed to the setter, which unboxes it into the property.
                var structValue = Activator.CreateInstance(mPropertyInfo.PropertyType);
                mStructDescription.LoadProperties(src, structValue);

                mSetMethodInfo.Invoke(obj, new Object[] { structValue });
            }


            void SavePrimitiveArray(XElement dest, Object obj)
            {
                throw new NotImplementedException("primitive array are not supported");
            }

            void LoadPrimitiveArray(XElement dest, Object obj)
            {
                throw new NotImplementedException("primitive array are not supported");
            }

            void SaveObjectsArray(XElement dest, Object obj)
            {
                throw new NotImplementedException("objects array are not supported");
            }

            void LoadObjectsArray(XElement dest, Object obj)
            {
                throw new NotImplementedException("objects array are not supported");
            }


            public void Save(XElement dest, Object obj)
            {
                mSaver.Invoke(dest, obj);
            }
            public void Load(XElement src, Object obj)
            {
                mLoader.Invoke(src, obj);
            }

            #endregion


        }

    }
}
