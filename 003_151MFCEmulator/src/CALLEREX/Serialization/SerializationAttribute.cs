/*
 * Declares three marker attributes for serialization metadata: one flags a property as an
 * identifier, one gives a property a name string, and one gives a class or struct a node name.
 * Each attribute only stores what it is given.
 */
using System;
using System.Xml.Serialization;

namespace CALLEREX.Serialization
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IdentifierAttribute : Attribute
    {
        public IdentifierAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyNameAttribute : Attribute
    {
        public PropertyNameAttribute(string name)
        {
            this.Value = name;
        }

        public string Value { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class NodeNameAttribute : Attribute
    {
        public NodeNameAttribute(string name)
        {
            this.Value = name;
        }

        public string Value { get; private set; }
    }
}
