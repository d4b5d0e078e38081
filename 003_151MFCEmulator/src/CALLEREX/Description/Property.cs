/*
 * Describes identified, named properties that carry a default value. Each property's data type
 * comes either from an explicit DataType (value properties) or from a referenced enumeration type
 * (enum properties). The base DataType property asks the subclass through GetDataType. FromString
 * then parses text into the boxed CLR type that matches that data type, and the PropertyName and
 * NodeName attributes map the members to XML nodes for the serializer.
 */
using CALLEREX.Serialization;
using System;
using System.ComponentModel;

namespace CALLEREX.Description
{
    public abstract class PropertyDescription
    {
        [PropertyName("Id")]
        [Identifier]
        public uint Id { get; set; }

        [PropertyName("Name")]
        public string Name { get; set; }

        [PropertyName("DefaultValue")]
        [TypeConverter(typeof(ValueConverter))]
        public object DefaultValue { get; set; }

        /// <summary>
        /// Read-only view that defers to the subclass, so FromString sees the explicit DataType of
        /// a value property or the data type of an enum property's EnumType.
        /// </summary>
        public DataType DataType { get { return GetDataType(); } }

        protected abstract DataType GetDataType();

        /// <summary>
        /// Parses text into the boxed CLR type for DataType, e.g. "200" with u8 gives a byte 200.
        /// The Parse calls use the current culture and throw on malformed or out-of-range text, and
        /// any DataType not listed yields null.
        /// </summary>
        public virtual object FromString(string text)
        {
            switch (DataType)
            {
                case DataType.u8: return Byte.Parse(text);
                case DataType.i8: return SByte.Parse(text);
                case DataType.u16: return UInt16.Parse(text);
                case DataType.i16: return Int16.Parse(text);
                case DataType.u32: return UInt32.Parse(text);
                case DataType.i32: return Int32.Parse(text);
                case DataType.f32: return Single.Parse(text);
                case DataType.d64: return Double.Parse(text);
                case DataType.str: return text;
                default: return null;
            }
        }
    }

    [NodeName("ValueProperty")]
    public class ValuePropertyDescription : PropertyDescription
    {
        [PropertyName("DataType")]
        public DataType DataType { get; set; }

        [PropertyName("Max")]
        [TypeConverter(typeof(ValueConverter))]
        public object Max { get; set; }

        [PropertyName("Min")]
        [TypeConverter(typeof(ValueConverter))]
        public object Min { get; set; }

        protected override DataType GetDataType()
        {
            return DataType;
        }

        /// <summary>
        /// Clamps value into [Min, Max] when both bounds are set. For example, u8 with Min 10, Max
        /// 200 and value 250 gives Max(10, 250) = 250, then Min(250, 200) = 200. The value and both
        /// bounds must be boxed as exactly the CLR type of DataType, or the unboxing casts throw.
        /// </summary>
        public object CheckBorders(object value)
        {
            if (Max == null || Min == null) return value;
            switch (DataType)
            {
                case DataType.u8: return Math.Min(Math.Max((byte)Min, (byte)value), (byte)Max);
                case DataType.i8: return Math.Min(Math.Max((sbyte)Min, (sbyte)value), (sbyte)Max);
                case DataType.u16: return Math.Min(Math.Max((ushort)Min, (ushort)value), (ushort)Max);
                case DataType.i16: return Math.Min(Math.Max((short)Min, (short)value), (short)Max);
                case DataType.u32: return Math.Min(Math.Max((uint)Min, (uint)value), (uint)Max);
                case DataType.i32: return Math.Min(Math.Max((int)Min, (int)value), (int)Max);
                case DataType.f32: return Math.Min(Math.Max((float)Min, (float)value), (float)Max);
                case DataType.d64: return Math.Min(Math.Max((double)Min, (double)value), (double)Max);
                case DataType.str: return value;
                default: return null;
            }
        }
    }

    [NodeName("EnumProperty")]
    public class EnumPropertyDescription : PropertyDescription
    {
        /// <summary>
        /// Stored by reference: the XML holds the identifier of the EnumType, which is resolved on
        /// load against objects already registered.
        /// </summary>
        [PropertyName("EnumType")]
        [SerializationType(SerializationType.Reference)]
        public EnumType EnumType { get; set; }

        protected override DataType GetDataType()
        {
            // Without an EnumType this yields None, which FromString does not list, so parsing
            // returns null.
            if (EnumType != null) return EnumType.DataType;
            else return DataType.None;
        }
    }
}
