/*
 * Maps one reflected property to and from an XML element. The constructor classifies the property
 * type once (array, observable list, list, observable value, struct, class or scalar) and binds
 * mSaveMethod and mLoadMethod to the matching private Save and Load pair, closing generic ones
 * over the element type. Save and Load only invoke that choice. Scalars and elements that have a
 * string converter become invariant text, other elements are nested through Serializer, and
 * properties marked as references are written as the target's identifier string and resolved on
 * load through SerializerDependecyResolver.
 */
using CALLEREX.Collections;
using CALLEREX.DataBinding;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace CALLEREX.Serialization
{
    class PropertySerializer
    {
        PropertyInfo mPropertyInfo;
        MethodInfo mGetMethodInfo;
        MethodInfo mSetMethodInfo;
        /// <summary>
        /// Converter named by the property's own TypeConverter attribute; when present it wins over
        /// the type's converter for both the value and its elements.
        /// </summary>
        TypeConverter mPropertyDefinedTypeConverter;
        TypeConverter mTypeConverter;
        bool mIsArray;
        bool mIsStruct;
        /// <summary>
        /// Stays false unless the property carries a SerializationType attribute with the value
        /// Reference.
        /// </summary>
        bool mIsReference;
        bool mIsClass;
        Type mObservableListType;
        Type mListType;
        Type mElementType;
        Type mObservablePropertyType;
        TypeConverter mElementTypeConverter;
        MethodInfo mSaveMethod;
        MethodInfo mLoadMethod;
        /// <summary>
        /// Getter of the Identifier-marked property on the referenced type (the element type for
        /// collections); set only for reference properties.
        /// </summary>
        MethodInfo mGetReferencedObjectIdMethod;
        /// <summary>
        /// This property's own getter when the property carries the Identifier attribute, otherwise
        /// null.
        /// </summary>
        MethodInfo mGetObjectIdMethod;
        TypeSerializer mStructSerializer;
        TypeSerializer mClassSerializer;

        /// <summary>
        /// TypeSerializer registers the owning object with the resolver right after loading a
        /// property for which this is true.
        /// </summary>
        public bool IsObjectIdentifier { get { return mGetObjectIdMethod != null; } }

        /// <summary>
        /// Reads this identifier property from obj and returns it as a string; a null identifier
        /// value makes ToString throw.
        /// </summary>
        public string GetObjectId(object obj)
        {
            if (mGetObjectIdMethod == null) throw new InvalidOperationException("Property \"" + mPropertyInfo.Name + "\" is not identifier");
            return mGetObjectIdMethod.Invoke(obj, null).ToString();
        }

        public string NodeName { get; private set; }

        /// <summary>
        /// With a converter or references, writes one line per element, e.g. [1, 2, 3] becomes
        /// "1\n2\n3". Otherwise each element becomes its own child element via Serializer. A null
        /// list leaves dest empty.
        /// </summary>
        void SaveListImpl<T>(XElement dest, IList<T> list)
        {
            if (list == null) return;
            if (mElementTypeConverter != null || mIsReference)
            {
                StringBuilder sb = new StringBuilder(1000);
                bool first = true;
                foreach (T entry in list)
                {
                    // The separator goes before every entry except the first, so no trailing
                    // newline is written.
                    if (!first) sb.Append('\n');
                    else first = false;
                    sb.Append(ObjectToString<T>(entry, mElementTypeConverter));
                }
                dest.Value = sb.ToString();
                return;
            }
            foreach (T entry in list) { dest.Add(Serializer.SerializeObject(entry)); }
        }

        /// <summary>
        /// Inverse of SaveListImpl: for text lists, empty content gives an empty list rather than
        /// one entry parsed from "", and "1\n2" gives two entries; otherwise each child element is
        /// deserialized by its own node name.
        /// </summary>
        List<T> LoadListImpl<T>(XElement src, SerializerDependecyResolver dependencyResolver)
        {
            List<T> res = new List<T>();
            if (mElementTypeConverter != null || mIsReference)
            {
                if (src.Value.Length > 0)
                {
                    string[] ss = src.Value.Split(new char[] { '\n' });
                    foreach (string s in ss) { res.Add(ObjectFromString<T>(s, mElementTypeConverter, dependencyResolver)); }
                }
                return res;
            }
            foreach (XElement e in src.Elements()) { res.Add((T)Serializer.DeserializeObject(e, dependencyResolver)); }
            return res;
        }

        /// <summary>
        /// For references, "" maps to default(T) and any other id must already be registered in the
        /// resolver under a type assignable to T, or ArgumentException is thrown. Non-reference
        /// values need a converter.
        /// </summary>
        T ObjectFromString<T>(string s, TypeConverter converter, SerializerDependecyResolver dependencyResolver)
        {
            if (mIsReference)
            {
                if (s == "") return default(T);
                object obj = (T)dependencyResolver.GetObject(s, typeof(T));
                if (obj == null) throw new ArgumentException("object with id \"" + s + "\" not found");
                return (T)obj;
            }
            if (converter == null) throw new ArgumentException("Deserialization of \"" + typeof(T).Name + "\" is not supported");
            return (T)converter.ConvertFromInvariantString(s);
        }

        /// <summary>
        /// A null reference is written as "", which ObjectFromString reads back as default(T);
        /// other references are written as their identifier text.
        /// </summary>
        string ObjectToString<T>(T obj, TypeConverter converter)
        {
            if (mIsReference)
            {
                if (obj == null) return "";
                return mGetReferencedObjectIdMethod.Invoke(obj, null).ToString();
            }
            if (converter == null) throw new ArgumentException("Serialization of \"" + typeof(T).Name + "\" is not supported");
            return converter.ConvertToInvariantString(obj);
        }

        /// <summary>
        /// SaveList, SaveObservableList and SaveArray differ only in the cast of the getter's
        /// result before sharing SaveListImpl.
        /// </summary>
        void SaveList<T>(XElement dest, object obj)
        {
            IList<T> list = (IList<T>)mGetMethodInfo.Invoke(obj, null);
            SaveListImpl<T>(dest, list);
        }

        void SaveObservableList<T>(XElement dest, object obj)
        {
            IObservableList<T> list = (IObservableList<T>)mGetMethodInfo.Invoke(obj, null);
            SaveListImpl<T>(dest, list);
        }

        void SaveArray<T>(XElement dest, object obj)
        {
            T[] list = (T[])mGetMethodInfo.Invoke(obj, null);
            SaveListImpl<T>(dest, list);
        }

        /// <summary>
        /// Refills the existing list in place, so no setter is needed; a null list skips the
        /// element. All entries are parsed before Clear, so a parse failure throws while the old
        /// contents are still intact.
        /// </summary>
        void LoadList<T>(XElement src, object obj, SerializerDependecyResolver dependencyResolver)
        {
            IList<T> list = (IList<T>)mGetMethodInfo.Invoke(obj, null);
            if (list == null) return;
            List<T> entries = LoadListImpl<T>(src, dependencyResolver);
            list.Clear();
            foreach (T entry in entries) { list.Add(entry); }
        }

        void LoadObservableList<T>(XElement src, object obj, SerializerDependecyResolver dependencyResolver)
        {
            IObservableList<T> list = (IObservableList<T>)mGetMethodInfo.Invoke(obj, null);
            if (list == null) return;
            List<T> entries = LoadListImpl<T>(src, dependencyResolver);
            list.Clear();
            list.AddRange(entries);
        }

        /// <summary>
        /// Arrays are replaced as a whole through the setter with a new array, so this path needs a
        /// public setter.
        /// </summary>
        void LoadArray<T>(XElement src, object obj, SerializerDependecyResolver dependencyResolver)
        {
            List<T> entries = LoadListImpl<T>(src, dependencyResolver);
            mSetMethodInfo.Invoke(obj, new object[] { entries.ToArray() });
        }

        /// <summary>
        /// Only the wrapper's inner Value is stored, converted with the element type's converter;
        /// on load the existing wrapper is kept and its Value reassigned.
        /// </summary>
        void SaveObservableValue<T>(XElement dest, object obj)
        {
            IObservableProperty<T> val = (IObservableProperty<T>)mGetMethodInfo.Invoke(obj, null);
            dest.Value = ObjectToString<T>(val.Value, mElementTypeConverter);
        }

        void LoadObservableValue<T>(XElement src, object obj, SerializerDependecyResolver dependencyResolver)
        {
            IObservableProperty<T> val = (IObservableProperty<T>)mGetMethodInfo.Invoke(obj, null);
            val.Value = ObjectFromString<T>(src.Value, mElementTypeConverter, dependencyResolver);
        }

        /// <summary>
        /// A null value leaves the element empty. Without a converter the value is formatted with
        /// the invariant culture.
        /// </summary>
        void SaveTrivial(XElement dest, object obj)
        {
            object val = mGetMethodInfo.Invoke(obj, null);
            if (val == null) return;
            if (mTypeConverter == null) dest.Value = Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture);
            else dest.Value = mTypeConverter.ConvertToInvariantString(val);
        }

        /// <summary>
        /// The struct's named properties are written directly under dest, with no node for the
        /// struct itself.
        /// </summary>
        void SaveStruct(XElement dest, object obj)
        {
            object val = mGetMethodInfo.Invoke(obj, null);
            mStructSerializer.SaveProperties(dest, val);
        }

        /// <summary>
        /// Three modes: without a setter, the existing instance's properties are written inline,
        /// matching LoadClass filling that same instance. A reference is written as its identifier
        /// text. Otherwise one child element is added, named by the runtime type's registered node
        /// name.
        /// </summary>
        void SaveClass(XElement dest, object obj)
        {
            object val = mGetMethodInfo.Invoke(obj, null);
            if (val == null) return;
            if (mSetMethodInfo == null) { mClassSerializer.SaveProperties(dest, val); return; }
            if (mIsReference)
            {
                dest.Value = val == null ? "" : mGetReferencedObjectIdMethod.Invoke(val, null).ToString();
                return;
            }
            dest.Add(Serializer.SerializeObject(val));
        }

        /// <summary>
        /// Without a setter, loads into whatever instance the getter returns. Otherwise it builds
        /// the value and assigns it, and both an empty reference text and an element with no child
        /// assign null.
        /// </summary>
        void LoadClass(XElement src, object obj, SerializerDependecyResolver dependencyResolver)
        {
            if (mSetMethodInfo == null)
            {
                object val = mGetMethodInfo.Invoke(obj, null);
                if (val != null) mClassSerializer.LoadProperties(src, val, dependencyResolver);
                return;
            }
            object propVal = null;
            if (mIsReference)
            {
                string s = src.Value.Trim();
                if (s != "")
                {
                    propVal = dependencyResolver.GetObject(s, mPropertyInfo.PropertyType);
                    if (propVal == null) throw new ArgumentException("object with id \"" + s + "\" not found");
                }
            }
            else
            {
                bool valSeted = false;
                foreach (XElement e in src.Nodes())
                {
                    // A second child node throws, so the property receives exactly one object or
                    // null.
                    if (valSeted) throw new ArgumentException("Node content duplicated");
                    valSeted = true;
                    propVal = Serializer.DeserializeObject(e, dependencyResolver);
                }
            }
            mSetMethodInfo.Invoke(obj, new object[] { propVal });
        }

        void LoadTrivial(XElement src, object obj, SerializerDependecyResolver dependencyResolver)
        {
            object propVal = null;
            // Text is converted with the invariant culture to the property type, so content that
            // cannot be converted throws.
            if (mTypeConverter == null) propVal = Convert.ChangeType(src.Value, mPropertyInfo.PropertyType, System.Globalization.CultureInfo.InvariantCulture);
            else propVal = mTypeConverter.ConvertFromInvariantString(src.Value);
            mSetMethodInfo.Invoke(obj, new object[] { propVal });
        }

        void LoadStruct(XElement src, object obj, SerializerDependecyResolver dependencyResolver)
        {
            // Builds a fresh default instance and assigns it through the setter, because the
            // getter returns a boxed copy and filling that copy would not change obj.
            object propVal = Activator.CreateInstance(mPropertyInfo.PropertyType);
            mStructSerializer.LoadProperties(src, propVal, dependencyResolver);
            mSetMethodInfo.Invoke(obj, new object[] { propVal });
        }

        /// <summary>
        /// Save and Load go through reflection, so exceptions thrown by the bound method arrive
        /// wrapped in TargetInvocationException.
        /// </summary>
        public void Save(XElement dest, object obj)
        {
            mSaveMethod.Invoke(this, new object[] { dest, obj });
        }

        public void Load(XElement src, object obj, SerializerDependecyResolver dependencyResolver)
        {
            mLoadMethod.Invoke(this, new object[] { src, obj, dependencyResolver });
        }

        /// <summary>
        /// Returns null for properties without PropertyName, which TypeSerializer then leaves out
        /// of serialization.
        /// </summary>
        public static string GetNodeName(PropertyInfo pi)
        {
            PropertyNameAttribute attr = (PropertyNameAttribute)Attribute.GetCustomAttribute(pi, typeof(PropertyNameAttribute));
            if (attr == null) return null;
            return attr.Value;
        }

        /// <summary>
        /// Returns t itself when it is IObservableList&lt;&gt; or IObservableProperty&lt;&gt;,
        /// otherwise the first such interface t implements, or null.
        /// </summary>
        public Type GetObservableListInterface(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IObservableList<>) ? t : t.GetInterfaces().FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IObservableList<>)); }
        public Type GetObservablePropertyType(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IObservableProperty<>) ? t : t.GetInterfaces().FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IObservableProperty<>)); }

        /// <summary>
        /// Finds a non-public instance method by name and closes it over genericType, e.g.
        /// "SaveList" with int gives SaveList&lt;int&gt;.
        /// </summary>
        MethodInfo GetGenericMethod(string name, Type genericType)
        {
            MethodInfo mi = typeof(PropertySerializer).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            if (mi == null) throw new ArgumentException("Generic method \"" + name + "\" not found");
            return mi.MakeGenericMethod(new Type[] { genericType });
        }

        MethodInfo GetMethod(string name)
        {
            MethodInfo mi = typeof(PropertySerializer).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            if (mi == null) throw new ArgumentException("Generic method \"" + name + "\" not found");
            if (mi.IsGenericMethod) throw new ArgumentException("Method \"" + name + "\" is generic");
            return mi;
        }

        /// <summary>
        /// A TypeConverter attribute on the type wins; otherwise the default converter is kept only
        /// if it converts both to and from string. A null result sends structs and classes down
        /// their property-by-property paths.
        /// </summary>
        static TypeConverter GetTypeConverter(Type type)
        {
            TypeConverterAttribute attr = (TypeConverterAttribute)Attribute.GetCustomAttribute(type, typeof(TypeConverterAttribute));
            if (attr != null) return (TypeConverter)Activator.CreateInstance(Type.GetType(attr.ConverterTypeName));
            TypeConverter cv = TypeDescriptor.GetConverter(type);
            if (cv.CanConvertTo(typeof(string)) && cv.CanConvertFrom(typeof(string))) return cv;
            return null;
        }

        static TypeConverter GetPropertyDefinedTypeConverter(PropertyInfo pi)
        {
            TypeConverterAttribute attr = (TypeConverterAttribute)Attribute.GetCustomAttribute(pi, typeof(TypeConverterAttribute));
            if (attr != null) return (TypeConverter)Activator.CreateInstance(Type.GetType(attr.ConverterTypeName));
            return null;
        }

        /// <summary>
        /// Takes the first public property that carries the Identifier attribute and returns its
        /// getter, or null if there is none.
        /// </summary>
        MethodInfo GetGetIdMethod(Type t)
        {
            var pi = t.GetProperties().FirstOrDefault(p => (IdentifierAttribute)Attribute.GetCustomAttribute(p, typeof(IdentifierAttribute)) != null);
            if (pi != null) return pi.GetGetMethod();
            return null;
        }

        string IdTypeErrorMsg(Type t)
        {
            return "Type \"" + t.Name + "\" does not have property with \"IdentifierAttribute\" attribute";
        }

        public PropertySerializer(PropertyInfo propertyInfo)
        {
            // The converters are computed before the type dispatch because the struct and class
            // branches are chosen only when no converter exists.
            NodeName = GetNodeName(propertyInfo);
            mPropertyInfo = propertyInfo;
            mGetMethodInfo = mPropertyInfo.GetGetMethod();
            mSetMethodInfo = mPropertyInfo.GetSetMethod();
            mGetObjectIdMethod = (IdentifierAttribute)Attribute.GetCustomAttribute(mPropertyInfo, typeof(IdentifierAttribute)) == null ? null : propertyInfo.GetGetMethod();
            SerializationTypeAttribute serializationTypeAttribute = (SerializationTypeAttribute)Attribute.GetCustomAttribute(mPropertyInfo, typeof(SerializationTypeAttribute));
            if (serializationTypeAttribute != null) mIsReference = serializationTypeAttribute.Value == SerializationType.Reference;
            mPropertyDefinedTypeConverter = GetPropertyDefinedTypeConverter(mPropertyInfo);
            mTypeConverter = mPropertyDefinedTypeConverter != null ? mPropertyDefinedTypeConverter : GetTypeConverter(mPropertyInfo.PropertyType);
            mObservableListType = GetObservableListInterface(propertyInfo.PropertyType);
            mObservablePropertyType = GetObservablePropertyType(propertyInfo.PropertyType);
            mListType = propertyInfo.PropertyType.IsGenericType && propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(IList<>) ? propertyInfo.PropertyType : propertyInfo.PropertyType.GetInterfaces().FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IList<>));
            mIsArray = propertyInfo.PropertyType.IsArray;
            mIsStruct = propertyInfo.PropertyType.IsValueType && !propertyInfo.PropertyType.IsPrimitive;
            mIsClass = !propertyInfo.PropertyType.IsValueType;
            // Arrays are checked first because every T[] also implements IList<T>; observable
            // lists come before plain lists so a type implementing both takes the observable path.
            if (mIsArray)
            {
                mElementType = propertyInfo.PropertyType.GetElementType();
                mSaveMethod = GetGenericMethod("SaveArray", mElementType);
                mLoadMethod = GetGenericMethod("LoadArray", mElementType);
            }
            else if (mObservableListType != null)
            {
                mElementType = mObservableListType.GenericTypeArguments[0];
                mSaveMethod = GetGenericMethod("SaveObservableList", mElementType);
                mLoadMethod = GetGenericMethod("LoadObservableList", mElementType);
            }
            else if (mListType != null)
            {
                mElementType = mListType.GenericTypeArguments[0];
                mSaveMethod = GetGenericMethod("SaveList", mElementType);
                mLoadMethod = GetGenericMethod("LoadList", mElementType);
            }
            else if (mObservablePropertyType != null)
            {
                mElementType = mObservablePropertyType.GenericTypeArguments[0];
                mSaveMethod = GetGenericMethod("SaveObservableValue", mElementType);
                mLoadMethod = GetGenericMethod("LoadObservableValue", mElementType);
            }
            else if (mIsStruct && mTypeConverter == null)
            {
                mStructSerializer = new TypeSerializer(propertyInfo.PropertyType);
                mSaveMethod = GetMethod("SaveStruct");
                mLoadMethod = GetMethod("LoadStruct");
            }
            else if (mIsClass && mTypeConverter == null)
            {
                mClassSerializer = new TypeSerializer(propertyInfo.PropertyType);
                mSaveMethod = GetMethod("SaveClass");
                mLoadMethod = GetMethod("LoadClass");
            }
            else
            {
                mSaveMethod = GetMethod("SaveTrivial");
                mLoadMethod = GetMethod("LoadTrivial");
            }
            // The element converter needs mElementType, which only the branches above set; the
            // property's own converter again overrides the element type's.
            if (mElementType != null)
            {
                mElementTypeConverter = mPropertyDefinedTypeConverter != null ? mPropertyDefinedTypeConverter : GetTypeConverter(mElementType);
                if (mIsReference) mGetReferencedObjectIdMethod = GetGetIdMethod(mElementType);
            }
            else
            {
                if (mIsReference) mGetReferencedObjectIdMethod = GetGetIdMethod(mPropertyInfo.PropertyType);
            }
            // A reference property whose target type has no Identifier property fails here, at
            // construction, rather than during save or load.
            if (mIsReference && mGetReferencedObjectIdMethod == null) throw new ArgumentException(IdTypeErrorMsg(mElementType ?? mPropertyInfo.PropertyType));
        }
    }
}
