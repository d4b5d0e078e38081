/*
 * Serializes instances of one type. The constructor reads the type's NodeName and optional
 * TypeConverter and builds one PropertySerializer for each public property with a PropertyName,
 * keyed by node name. With a converter the whole object becomes element text; otherwise the
 * element's children are the property elements. Loading registers the object with the resolver as
 * soon as its identifier property is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Linq;

namespace CALLEREX.Serialization
{
    class TypeSerializer
    {
        Type mType;
        TypeConverter mTypeConverter;
        
        /// <summary>
        /// Keyed by node name; two properties with the same PropertyName make the constructor
        /// throw.
        /// </summary>
        public Dictionary<string, PropertySerializer> Properties { get; private set; } = new Dictionary<string, PropertySerializer>();

        public string NodeName { get; private set; }

        /// <summary>
        /// Children follow document order, and elements with unknown names are skipped.
        /// </summary>
        public void LoadProperties(XElement src, object obj, SerializerDependecyResolver dependecyResolver)
        {
            foreach (XElement e in src.Elements())
            {
                PropertySerializer ps = null;
                if (Properties.TryGetValue(e.Name.LocalName, out ps))
                {
                    ps.Load(e, obj, dependecyResolver);
                    // A reference resolves only if its target was registered earlier in the same
                    // load, because lookups happen immediately.
                    if (ps.IsObjectIdentifier)
                    {
                        dependecyResolver.AddObject(ps.GetObjectId(obj), obj);
                    }
                }
            }
        }

        /// <summary>
        /// Every named property gets an element, which stays empty when the value is null.
        /// </summary>
        public void SaveProperties(XElement dest, object obj)
        {
            foreach(PropertySerializer ps in Properties.Values)
            {
                XElement fe = new XElement(ps.NodeName);
                ps.Save(fe, obj);
                dest.Add(fe);
            }
        }

        public XElement SerializeObject(object obj)
        {
            XElement res = new XElement(NodeName);
            if (obj != null)
            {
                // The object must be mType or a subtype of it.
                if (!mType.IsAssignableFrom(obj.GetType())) throw new ArgumentException("invalid object type: " + mType.Name + " is not assignable from " + obj.GetType().Name);
                if (mTypeConverter == null) SaveProperties(res, obj);
                else res.Value = mTypeConverter.ConvertToInvariantString(obj);
            }
            return res;
        }

        public object DeserializeObject(XElement element, SerializerDependecyResolver dependencyResolver)
        {
            if (mTypeConverter == null)
            {
                // Needs a public parameterless constructor on mType.
                object obj = Activator.CreateInstance(mType);
                LoadProperties(element, obj, dependencyResolver);
                return obj;
            }
            return mTypeConverter.ConvertFromInvariantString(element.Value);
        }

        public static string GetNodeName(Type t)
        {
            NodeNameAttribute attr = (NodeNameAttribute)Attribute.GetCustomAttribute(t, typeof(NodeNameAttribute));
            if (attr == null) return null;
            return attr.Value;
        }

        public TypeSerializer(Type t)
        {
            mType = t;
            NodeName = GetNodeName(t);
            TypeConverterAttribute tca = (TypeConverterAttribute)Attribute.GetCustomAttribute(t, typeof(TypeConverterAttribute));
            if(tca != null) mTypeConverter = (TypeConverter)Activator.CreateInstance(Type.GetType(tca.ConverterTypeName));
            foreach (PropertyInfo pi in t.GetProperties())
            {
                string nn = PropertySerializer.GetNodeName(pi);
                if (nn != null) Properties.Add(nn, new PropertySerializer(pi));
            }
        }
    }
}
