/*
 * Keeps a block's or device's parameters as a list of property objects built from a description,
 * and finds them by numeric id or by name. The constructor makes a ValueProperty or an
 * EnumProperty for each description entry and skips entries of any other kind. Entity adds a Name
 * property held outside the list. When given a new description, Entity merges it into the existing
 * properties instead of rebuilding them. Link joins two entities by reference together with their
 * output and input numbers.
 */
using System;
using System.Collections.Generic;

using CALLEREX.Description;

namespace CALLEREX
{
    /// <summary>
    /// Все свойства располагаются в виде списка.
    /// Класс Содержит методы обращения к параметрам по индексу и имени
    /// </summary>
    public class PropertyKeeper
    {
        public BaseDescription mDescription;

        public virtual BaseDescription Description { get { return mDescription; } set { mDescription = value; } }

        public List<EntityPropertyBase> Properties = new List<EntityPropertyBase>();

        public PropertyKeeper(BaseDescription desc)
        {
            // Assigns the field directly rather than through the virtual Description setter, so
            // Entity's merge logic does not run during construction.
            mDescription = desc;

            foreach (var prop_desc in mDescription.Properties)
            {
                AddProperty(prop_desc);
            }
        }

        /// <summary>
        /// A new property starts at its description's default value; a description of neither kind
        /// adds nothing.
        /// </summary>
        public void AddProperty(PropertyDescription prop_desc)
        {
            EntityPropertyBase newProp = null;

            if (prop_desc is ValuePropertyDescription)
                newProp = new ValueProperty(prop_desc as ValuePropertyDescription);
            if (prop_desc is EnumPropertyDescription)
                newProp = new EnumProperty(prop_desc as EnumPropertyDescription);

            if (newProp != null)
            {
                Properties.Add(newProp);
                newProp = null;
            }
        }

        /// <summary>
        /// The getter returns the first property with that id, or null. The setter instead throws
        /// ArgumentNullException when no property has the id.
        /// </summary>
        public virtual EntityPropertyBase this[uint id]
        {
            get
            {
                foreach (var p in Properties)
                {
                    if (p.Description.Id == id) { return p; }
                }
                return null;
            }
            set
            {
                foreach (var p in Properties)
                {
                    if (p.Description.Id == id)
                    {
                        // The given object goes to the property's Parameter, so a ValueProperty
                        // applies its border check and an EnumProperty re-derives its Index.
                        if (p.Description is ValuePropertyDescription) { (p as ValueProperty).Parameter = value; }
                        if (p.Description is EnumPropertyDescription) { (p as EnumProperty).Parameter = value; }
                        return;
                    }
                }
                throw new ArgumentNullException("No such id");
            }
        }

        /// <summary>
        /// Name lookup with the same rules as the id indexer: first match, null on get, and a throw
        /// on set when nothing matches.
        /// </summary>
        public virtual EntityPropertyBase this[string key]
        {
            get
            {
                foreach (var p in Properties)
                {
                    if (p.Description.Name == key)
                    {
                        return p;
                    }
                }
                return null;
            }
            set
            {
                foreach (var p in Properties)
                {
                    if (p.Description.Name == key)
                    {
                        if (p.Description is ValuePropertyDescription) { (p as ValueProperty).Parameter = value; }
                        if (p.Description is EnumPropertyDescription) { (p as EnumProperty).Parameter = value; }

                        return;
                    }
                }
                throw new ArgumentNullException("No such name");
            }
        }
    }

    /// <summary>
    /// Параметры устройства
    /// </summary>
    public class DeviceSettings : PropertyKeeper
    {
        public DeviceSettings(DeviceDescription desc)
            : base(desc) { }
    }

    /// <summary>
    /// Сущность (Блок в цепочке обработки с параметрами)
    /// </summary>
    public class Entity : PropertyKeeper
    {
        /// <summary>
        /// Уникальный Идентификатор Блока.
        /// Свойство браузбелл используется для того, чтобы это свойство не выводилось на экран
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int Id { get; set; }

        /// <summary>
        /// Имя блока
        /// </summary>
        public ValueProperty Name { get; set; } = new ValueProperty(new ValuePropertyDescription { DataType = DataType.str, Name = "Name", Id = 0 });

        /// <summary>
        /// The Name initializer runs before the base constructor fills Properties. Name has Id 0
        /// and lives outside Properties, so the uint indexer, which searches only Properties, does
        /// not return it.
        /// </summary>
        public Entity(EntityDescription desc)
            : base(desc) { }

        public override BaseDescription Description
        {
            get
            {
                return mDescription;
            }
            // Merges rather than replaces. Every existing property whose Id matches an entry takes
            // the new description but keeps its stored Parameter without re-checking it. Unmatched
            // entries are appended with default values, and properties absent from the new
            // description remain.
            set
            {
                //Если в блоке устройства появляется новое свойство, его надо дообавить
                foreach (var prop_desc in value.Properties)
                {
                    bool found = false;
                    foreach (EntityPropertyBase prop in Properties)
                    {
                        if (prop.Description.Id == prop_desc.Id)
                        {
                            prop.Description = prop_desc;
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        AddProperty(prop_desc);
                    }
                }
                mDescription = value;
            }
        }

        public override EntityPropertyBase this[string key]
        {
            get
            {
                // Name is answered first, so a description property also called "Name" is never
                // returned here.
                if (key == "Name") { return Name; }

                foreach (var p in Properties)
                {
                    if (p.Description.Name == key)
                    {
                        return p;
                    }
                }
                return null;
            }
            set
            {
                if (key == "Name") { Name.Parameter = value;  return; }

                foreach (var p in Properties)
                {
                    if (p.Description.Name == key)
                    {
                        if (p.Description is ValuePropertyDescription) { (p as ValueProperty).Parameter = value; }
                        if (p.Description is EnumPropertyDescription) { (p as EnumProperty).Parameter = value; }

                        return;
                    }
                }
                throw new ArgumentNullException("No such name");
            }
        }
    }

    /// <summary>
    /// Связь (Провод в цепочке обработки из одного блока в другой)
    /// </summary>
    public class Link
    {
        /// <summary>
        /// Уникальный идентификатор связи
        /// </summary>
        public int Id;

        /// <summary>
        /// Logic.TryCreateLink sets these from entity ids; the output and input numbers are stored
        /// as given.
        /// </summary>
        public Entity FromEntity;
        public int FromEntityIdOutput;

        public Entity ToEntity;
        public int ToEntityIdInput;
    }
}
