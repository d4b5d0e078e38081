/*
 * Defines the two attributes that opt types and properties into XML mapping, and the per-type
 * description that does the mapping. A TypeDescription reflects over a type's public properties
 * once and keeps those marked with PropertyName, keyed by their element name. It writes an object
 * either as converter text or as one child element per marked property. To read, it creates an
 * instance and fills it from matching child elements, or has the converter parse the text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace PhotoAnalyzerDrawing
{
    namespace Xml
    {
        [AttributeUsage(AttributeTargets.Property)]
        public class PropertyName : Attribute
        {
            public String Value { get; private set; }
            public PropertyName(String name)
            {
                Value = name;
            }
        }
        [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
        public class NodeName : Attribute
        {
            public String Value { get; private set; }
            public NodeName(String name)
            {
                Value = name;
            }
        }
        /// <summary>
        /// Describes how one type maps to an element. Serialization builds one for each registered
        /// type, and PropertyDescription builds one for each nested struct property.
        /// </summary>
        internal class TypeDescription
        {
            Type mType;
            TypeConverter mTypeConverter;
            public String NodeName { get; private set; }
            /// <summary>
            /// Keyed by the PropertyName value, which is also the child element name used by
            /// LoadProperties.
            /// </summary>
            public Dictionary<String, PropertyDescription> Properties { get; private set; } = new Dictionary<string, PropertyDescription>();

            /// <summary>
            /// Each child element whose name matches a marked property is loaded into obj. Unknown
            /// children are skipped, and properties with no matching child keep the value the new
            /// instance already had.
            /// </summary>
            public void LoadProperties(XElement src, Object obj)
            {
                foreach (var child in src.Elements())
                {
                    PropertyDescription prop = null;
                    if (Properties.TryGetValue(child.Name.LocalName, out prop))
                    {
                        prop.Load(child, obj);
                    }
                }
            }
            public void SaveProperties(XElement dest, Object obj)
            {
                foreach (var p in Properties.Values)
                {
                    // A child is added for every marked property, even when its value is null, in
                    // which case the child is left empty.
                    var child = new XElement(p.NodeName);
                    p.Save(child, obj);                    
                    dest.Add(child);
                }
            }
           


            public XElement SerializeObject(Object obj)
            {
                var element = new XElement(NodeName);
                // A null object still yields an empty element with the type's name.
                if (obj != null)
                {
                    // Subclasses of mType pass this check.
                    if (mType.IsAssignableFrom(obj.GetType()) == false)
                    {
                        throw new ArgumentException("invalid object type: " + mType.Name + " is not assignable from " + obj.GetType().Name);
                    }
                    if (mTypeConverter == null)
                    {
                        SaveProperties(element, obj);
                    }
                    else
                    {
                        element.Value = mTypeConverter.ConvertToInvariantString(obj);
                    }
                }
                return element;
            }

            public Object DeserializeObject(XElement element)
            {
                if (mTypeConverter == null)
                {
                    // Requires a parameterless constructor; value types always have one.
                    var obj = Activator.CreateInstance(mType);
                    LoadProperties(element, obj);
                    return obj;
                }
                else
                {
                    // With a converter, the element's text alone defines the object, and any child
                    // elements are ignored.
                    return mTypeConverter.ConvertFromInvariantString(element.Value);
                }
            }
            public static String GetNodeName(Type t)
            {
                var name = Attribute.GetCustomAttribute(t, typeof(NodeName)) as NodeName;
                if (name == null)
                {
                    return null;
                }
                return name.Value;
            }

            public TypeDescription(Type t)
            {
                mType = t;
                NodeName = GetNodeName(t);
                var converter = Attribute.GetCustomAttribute(t, typeof(TypeConverterAttribute)) as TypeConverterAttribute;
                if (converter != null)
                {
                    mTypeConverter = Activator.CreateInstance(Type.GetType(converter.ConverterTypeName)) as TypeConverter;
                }
                foreach (var v in t.GetProperties())
                {
                    var nodeName = PropertyDescription.GetNodeName(v);
                    if (nodeName != null)
                    {
                        // Two properties with the same PropertyName value make Dictionary.Add
                        // throw, so construction fails.
                        Properties.Add(nodeName, new PropertyDescription(v));
                    }
                }
            }
        }
    }
}
