/*
 * Maps one CLR type to an XML element. The constructor reads the type's NodeName attribute for the
 * element name, an optional TypeConverter attribute, and a PropertySerializer for each property
 * that has a node name. With a converter, the object is written as one invariant string in the
 * element's text. Otherwise each property becomes a child element, and on reading, identifier
 * properties register the object with the dependency resolver.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace CALLEREX.Serialization
{
    class TypeSerializer
    {
        private Type mType;

        private TypeConverter mTypeConverter;

        public string NodeName { get; private set; }
        public Dictionary<string, PropertySerializer> Properties { get; private set; } = new Dictionary<string, PropertySerializer>();

        public void LoadProperties(XElement src, object obj, SerializerDependecyResolver dependecyResolver)
        {
            foreach(XElement e in src.Elements())
            {
                PropertySerializer ser = null;
                // Child elements are matched by local name only, and elements with no matching
                // property are skipped without error.
                if(Properties.TryGetValue(e.Name.LocalName, out ser))
                {
                    ser.Load(e, obj, dependecyResolver);

                    // The id is read from obj only after Load has filled it, so registration must
                    // follow the load. Once registered, the object can be found through GetObject.
                    if (ser.IsObjectIdentifier)
                    {
                        dependecyResolver.AddObject(ser.GetObjectId(obj), obj);
                    }
                }
            }
        }

        public void SaveProperties(XElement dest, object obj)
        {
            // Each property is written as one child element, in the dictionary's enumeration
            // order.
            foreach(PropertySerializer ser in Properties.Values)
            {
                XElement child = new XElement(ser.NodeName);
                ser.Save(child, obj);
                dest.Add(child);
            }
        }

        public XElement SerializeObject(object obj)
        {
            XElement result = new XElement(NodeName);
            // A null object yields an empty element that carries only the node name.
            if(obj != null)
            {
                if (!mType.IsAssignableFrom(obj.GetType())) throw new ArgumentException("invalid object type: " 
                    + mType.Name + " is not assignable from " + obj.GetType().Name);

                if(mTypeConverter == null)
                {
                    SaveProperties(result, obj);
                }
                else
                {
                    result.Value = mTypeConverter.ConvertToInvariantString(obj);
                }
            }
            return result;
        }

        public object DeserializeObject(XElement element, SerializerDependecyResolver dependencyResolver)
        {
            if(mTypeConverter == null)
            {
                // Requires a public parameterless constructor on the type; the properties are then
                // filled from the child elements.
                object result = Activator.CreateInstance(mType);
                LoadProperties(element, result, dependencyResolver);
                return result;
            }
            else
            {
                return mTypeConverter.ConvertFromInvariantString(element.Value);
            }
        }

        public static string GetNodeName(Type t)
        {
            NodeNameAttribute attribute = (NodeNameAttribute)Attribute.GetCustomAttribute(t, typeof(NodeNameAttribute));
            return attribute == null ? null : attribute.Value;
        }

        public TypeSerializer(Type t)
        {
            mType = t;
            NodeName = GetNodeName(t);

            TypeConverterAttribute converterAttr = (TypeConverterAttribute)Attribute.GetCustomAttribute(t, typeof(TypeConverterAttribute));
            if(converterAttr != null)
            {
                // ConverterTypeName is a type name string, resolved with Type.GetType and
                // instantiated through its parameterless constructor.
                mTypeConverter = (TypeConverter)Activator.CreateInstance(Type.GetType(converterAttr.ConverterTypeName));
            }

            foreach(var p in t.GetProperties())
            {
                string nodeName = PropertySerializer.GetNodeName(p);
                // Properties without a node name are not serialized, and two properties with the
                // same node name make Add throw ArgumentException.
                if (nodeName != null) Properties.Add(nodeName, new PropertySerializer(p));
            }
        }
    }
}
