/*
 * Marks a property with a SerializationType; PropertySerializer treats the value Reference as
 * storing the target's identifier string instead of its contents.
 */
using System;

namespace CALLEREX.Serialization
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SerializationTypeAttribute : Attribute
    {
        public SerializationType Value { get; private set; }

        public SerializationTypeAttribute(SerializationType serializationType)
        {
            this.Value = serializationType;
        }
    }
}
