/*
 * Defines the object model of a profile read from and written to XML: categories, enum and
 * bitfield types, entity types with their inputs, outputs and property descriptions, and a device
 * description. The NodeName attribute on each class gives its element name for TypeSerializer, and
 * the attributes on properties drive how each one is serialized. Property descriptions derive
 * their data type per subclass, and value properties can parse text and clamp values to their
 * bounds.
 */
using CALLEREX.Serialization;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace CALLEREX.Description
{
    /// <summary>
    /// Base for the kinds of property description. DataType is computed through GetDataType, so a
    /// value property returns its own stored type, while enum and bitfield properties take it from
    /// their referenced type.
    /// </summary>
    public abstract class PropertyDescription
    {
        [PropertyName("Id"), Identifier]
        public uint Id { get; set; }
        [PropertyName("Name")]
        public string Name { get; set; }
        [PropertyName("DefaultValue"), TypeConverter(typeof(ValueConverter))]
        public object DefaultValue { get; set; }

        public DataType DataType { get { return GetDataType(); } }
        protected abstract DataType GetDataType();

        /// <summary>
        /// Parses text into the boxed CLR type that matches DataType; for example, u16 with "300"
        /// yields a ushort 300. The Parse calls use the current culture and throw FormatException
        /// or OverflowException on bad or out-of-range text. Any other DataType, such as None,
        /// yields null.
        /// </summary>
        public virtual object FromString(string text)
        {
            switch(DataType)
            {
                case DataType.u8:
                    return byte.Parse(text);
                case DataType.i8:
                    return sbyte.Parse(text);
                case DataType.u16:
                    return ushort.Parse(text);
                case DataType.i16:
                    return short.Parse(text);
                case DataType.u32:
                    return uint.Parse(text);
                case DataType.i32:
                    return int.Parse(text);
                case DataType.f32:
                    return float.Parse(text);
                case DataType.d64:
                    return double.Parse(text);
                case DataType.str:
                    return text;
                default:
                    return null;
            }
        }
    }

    [NodeName("ValueProperty")]
    public class ValuePropertyDescription : PropertyDescription
    {
        /// <summary>
        /// This property hides the inherited read-only DataType of the same name. Code that holds a
        /// PropertyDescription reference still reaches this value through GetDataType.
        /// </summary>
        [PropertyName("DataType")]
        public DataType DataType { get; set; }

        /// <summary>
        /// CheckBorders unboxes Max and Min with direct casts, so their boxed type must match
        /// DataType exactly; for example, an int stored for a u8 property throws
        /// InvalidCastException.
        /// </summary>
        [PropertyName("Max"), TypeConverter(typeof(ValueConverter))]
        public object Max { get; set; }

        [PropertyName("Min"), TypeConverter(typeof(ValueConverter))]
        public object Min { get; set; }

        protected override DataType GetDataType()
        {
            return DataType;
        }

        /// <summary>
        /// Clamps value into [Min, Max] by taking the larger of Min and value, then the smaller of
        /// that and Max. For a u8 property with Min 10 and Max 20, 25 becomes 20 and 5 becomes 10.
        /// The result is boxed as the same type, strings pass through, and an unlisted DataType
        /// gives null.
        /// </summary>
        public object CheckBorders(object value)
        {
            // With either bound missing there is no range to clamp to, so the value is returned
            // unchanged, whatever its type.
            if(Max == null || Min == null)
            {
                return value;
            }
            switch (DataType)
            {
                case DataType.u8:
                    {
                        byte min = (byte)Min, max = (byte)Max, cur = (byte)value;
                        return Math.Min(Math.Max(min, cur), max);
                    }
                case DataType.i8:
                    {
                        sbyte min = (sbyte)Min, max = (sbyte)Max, cur = (sbyte)value;
                        return Math.Min(Math.Max(min, cur), max);
                    }
                case DataType.u16:
                    {
                        ushort min = (ushort)Min, max = (ushort)Max, cur = (ushort)value;
                        return Math.Min(Math.Max(min, cur), max); 
                    }
                case DataType.i16:
                    {
                        short min = (short)Min, max = (short)Max, cur = (short)value;
                        return Math.Min(Math.Max(min, cur), max);
                    }
                case DataType.u32:
                    {
                        uint min = (uint)Min, max = (uint)Max, cur = (uint)value;
                        return Math.Min(Math.Max(min, cur), max);
                    }
                case DataType.i32:
                    {
                        int min = (int)Min, max = (int)Max, cur = (int)value;
                        return Math.Min(Math.Max(min, cur), max);
                    }
                case DataType.f32:
                    {
                        float min = (float)Min, max = (float)Max, cur = (float)value;
                        // Math.Max and Math.Min on floats return NaN when either argument is NaN,
                        // so a NaN value stays NaN after clamping.
                        return Math.Min(Math.Max(min, cur), max);
                    }
                case DataType.d64:
                    {
                        double min = (double)Min, max = (double)Max, cur = (double)value;
                        return Math.Min(Math.Max(min, cur), max);
                    }
                case DataType.str:
                    {
                        return value;
                    }
                default:
                    return null;
            }
        }
    }

    [NodeName("EnumProperty")]
    public class EnumPropertyDescription : PropertyDescription
    {
        [PropertyName("EnumType"), SerializationType(SerializationType.Reference)]
        public EnumType EnumType { get; set; }

        /// <summary>
        /// With no EnumType set, GetDataType reports DataType.None, so FromString on this
        /// description returns null.
        /// </summary>
        protected override DataType GetDataType()
        {
            return EnumType != null ? EnumType.DataType : DataType.None;
        }
    }

    [NodeName("BitfieldProperty")]
    public class BitFieldDescription : PropertyDescription
    {
        [PropertyName("BitfieldType"), SerializationType(SerializationType.Reference)]
        public BitFieldType BitFieldType { get; set; }

        /// <summary>
        /// Same rule as for enums: with no BitFieldType set, the data type is DataType.None.
        /// </summary>
        protected override DataType GetDataType()
        {
            return BitFieldType != null ? BitFieldType.DataType : DataType.None;
        }
    }

    [NodeName("Category")]
    public class CategoryType 
    {
        [Identifier, PropertyName("Id")]
        public int Id { get; set; }
        [PropertyName("Name")]
        public string Name { get; set; }
        [PropertyName("Color")]
        public Color Color { get; set; }
    }

    [NodeName("EnumOption")]
    public class EnumOption
    {
        [PropertyName("Name")]
        public string Name { get; set; }
        /// <summary>
        /// Value is a boxed number. FindOptionIndex compares it to a uint through Convert.ToUInt32,
        /// so a null Value counts as 0 and a negative one throws OverflowException.
        /// </summary>
        [PropertyName("Value"), TypeConverter(typeof(ValueConverter))]
        public object Value { get; set; }
    } 

    [NodeName("EnumType")]
    public class EnumType
    {
        [Identifier, PropertyName("Id")]
        public int Id { get; set; }

        [PropertyName("Name")]
        public string Name { get; set; }

        [PropertyName("DataType")]
        public DataType DataType { get; set; }

        [PropertyName("Options")]
        public List<EnumOption> Options { get; } = new List<EnumOption>();

        /// <summary>
        /// Linear search that returns the index of the first option whose value equals the given
        /// number, or -1 when none does. With options valued 0, 1 and 4, a search for 4 returns 2.
        /// </summary>
        public int FindOptionIndex(uint value)
        {
            int result = -1;
            for(int i = 0; i < Options.Count; i++)
            {
                if(Convert.ToUInt32(Options[i].Value) == value)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Names are returned in the same order as Options, so a list index maps straight back to
        /// an option index.
        /// </summary>
        public List<string> OptionsToString()
        {
            List<string> result = new List<string>();
            foreach (var entry in Options)
                result.Add(entry.Name);

            return result;
        }
    }

    [NodeName("Bit")]
    public class BitFieldOption
    {
        [PropertyName("Index")]
        public int BitIndex { get; set; }
        [PropertyName("Name")]
        public string Name { get; set; }
    }

    [NodeName("BitfieldType")]
    public class BitFieldType
    {
        [PropertyName("Id"), Identifier]
        public int Id { get; set; }
        [PropertyName("Name")]
        public string Name { get; set; }
        [PropertyName("DataType")]
        public DataType DataType { get; set; }
        [PropertyName("Bits")]
        public List<BitFieldOption> Bits { get; } = new List<BitFieldOption>();
    }

    [NodeName("Input")]
    public class InputDescription
    {
        [PropertyName("Id"), Identifier]
        public int Id { get; set; }
        [PropertyName("Name")]
        public string Name { get; set; }
    }

    [NodeName("Output")]
    public class OutputDescription
    {
        [PropertyName("Id"), Identifier]
        public int Id { get; set; }
        [PropertyName("Name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Shared by entity and device descriptions, both of which carry a list of property
    /// descriptions.
    /// </summary>
    public class BaseDescription
    {
        [PropertyName("Properties")]
        public List<PropertyDescription> Properties { get; set; } = new List<PropertyDescription>();
    }

    [NodeName("EntityType")]
    public class EntityDescription : BaseDescription
    {
        [PropertyName("Id"), Identifier]
        public int Id { get; set; }
        [PropertyName("Name")]
        public string Name { get; set; }
        [PropertyName("Category"), SerializationType(SerializationType.Reference)]
        public CategoryType CategoryType { get; set; }

        [PropertyName("Inputs")]
        public List<InputDescription> Inputs { get; set; } = new List<InputDescription>();
        [PropertyName("Outputs")]
        public List<OutputDescription> Outputs { get; set; } = new List<OutputDescription>();
    }

    public class DeviceDescription : BaseDescription
    {

    }

    [NodeName("Version")]
    public class CallerexVersion
    {
        /// <summary>
        /// A public parameterless constructor is what Activator.CreateInstance, as used in
        /// TypeSerializer.DeserializeObject, needs in order to create this type.
        /// </summary>
        public CallerexVersion()
        {

        }

        public CallerexVersion(int major, int minor, int build)
        {
            Major = major;
            Minor = minor;
            Build = build;
        }

        [PropertyName("Major")]
        public int Major { get; set; }
        [PropertyName("Minor")]
        public int Minor { get; set; }
        [PropertyName("Build")]
        public int Build { get; set; }

        /// <summary>
        /// Copies the three leading components. Version.Build is -1 when the source was created
        /// with only major and minor, and that -1 is copied as is.
        /// </summary>
        public void FromVersion(Version vers)
        {
            Major = vers.Major;
            Minor = vers.Minor;
            Build = vers.Build;
        }

        /// <summary>
        /// The Version constructor throws ArgumentOutOfRangeException if any of the three
        /// components is negative.
        /// </summary>
        public Version ToVersion()
        {
            return new Version(Major, Minor, Build);
        }
    }

    [NodeName("Profile")]
    public class ProfileDescription
    {
        [PropertyName("Version")]
        public CallerexVersion Version { get; set; } = new CallerexVersion(1, 0, 0);

        /// <summary>
        /// These lists are get-only and created with the object, so callers add to them and can
        /// never swap in a new list.
        /// </summary>
        [PropertyName("Categories")]
        public List<CategoryType> CategoryTypes { get; } = new List<CategoryType>();

        [PropertyName("EnumTypes")]
        public List<EnumType> EnumTypes { get; } = new List<EnumType>();

        [PropertyName("BitfieldTypes")]
        public List<BitFieldType> BitFieldTypes { get; } = new List<BitFieldType>();

        [PropertyName("EntityTypes")]
        public List<EntityDescription> EntityTypes { get; } = new List<EntityDescription>();

        [PropertyName("Device")]
        public DeviceDescription DeviceDescription { get; } = new DeviceDescription();

        /// <summary>
        /// Linear search by entity Id that returns the first match, or null when no entity type has
        /// that Id.
        /// </summary>
        public EntityDescription getEntityDescription(int id)
        {
            EntityDescription result = null;

            foreach (var e in EntityTypes)
            {
                if(e.Id == id)
                {
                    result = e;
                    break;
                }
            }

            return result;
        }
    }
}
