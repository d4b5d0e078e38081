/*
 * Models a device profile: categories, enum and bit-field types, entity types with their inputs,
 * outputs and properties, the device's own properties, and a version. Entity and device
 * descriptions share their property list through BaseDescription. Entity descriptions are looked
 * up by identifier through getEntityDescription.
 */
using CALLEREX.Serialization;
using System;
using System.Collections.Generic;

namespace CALLEREX.Description
{
    #region Profile Entity Description

    /// <summary>
    /// Holds the property list shared by entity and device descriptions; it starts empty rather
    /// than null.
    /// </summary>
    public class BaseDescription
    {
        [PropertyName("Properties")]
        public List<PropertyDescription> Properties { get; set; } = new List<PropertyDescription>();
    }

    [NodeName("Input")]
    public class InputDescription
    {
        [PropertyName("Id")]
        [Identifier]
        public Int32 Id { get; set; }

        [PropertyName("Name")]
        public String Name { get; set; }
    }

    [NodeName("Output")]
    public class OutputDescription
    {
        [PropertyName("Id")]
        [Identifier]
        public Int32 Id { get; set; }

        [PropertyName("Name")]
        public String Name { get; set; }
    }

    /// <summary>
    /// Inputs and outputs start as empty lists, and each of their entries carries its own
    /// identifier and name.
    /// </summary>
    [NodeName("EntityType")]
    public class EntityDescription : BaseDescription
    {
        [PropertyName("Id")]
        [Identifier]
        public Int32 Id { get; set; }

        [PropertyName("Name")]
        public String Name { get; set; }

        [PropertyName("Category")]
        [SerializationType(SerializationType.Reference)]
        public CategoryType CategoryType { get; set; }

        [PropertyName("Inputs")]
        public List<InputDescription> Inputs { get; set; } = new List<InputDescription>();

        [PropertyName("Outputs")]
        public List<OutputDescription> Outputs { get; set; } = new List<OutputDescription>();
    }

    /// <summary>
    /// Adds nothing to BaseDescription and only carries the device's property list.
    /// </summary>
    public class DeviceDescription : BaseDescription
    {

    }
    #endregion Profile Entity Description

    /// <summary>
    /// A three-part version number that converts to and from System.Version.
    /// </summary>
    [NodeName("Version")]
    public class MfcVersion
    {
        public MfcVersion()
        {

        }
        public MfcVersion(int major, int minor, int build)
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
        /// Copies the three parts. A Version built from major and minor only reports Build as -1,
        /// and that -1 is kept as it is.
        /// </summary>
        public void FromVersion(Version vers)
        {
            Major = vers.Major;
            Minor = vers.Minor;
            Build = vers.Build;
        }

        /// <summary>
        /// The Version constructor throws ArgumentOutOfRangeException if any part is negative.
        /// </summary>
        public Version ToVersion()
        {
            return new Version(Major, Minor, Build);
        }
    }

    [NodeName("Profile")]
    public class ProfileDescription
    {
        /// <summary>
        /// Stays at 0.0.0 until a loaded profile sets it.
        /// </summary>
        [PropertyName("Version")]
        public MfcVersion Version { get; set; } = new MfcVersion(0, 0, 0);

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
        /// A linear search over EntityTypes that returns the first description with the given
        /// identifier, or null when there is none.
        /// </summary>
        public EntityDescription getEntityDescription(int id)
        {
            EntityDescription ret = null;
            foreach (var ent_desc in EntityTypes)
            {
                if(ent_desc.Id==id)
                {
                    ret = ent_desc;
                    break;
                }
            }

            return ret;
        }
    }
}
