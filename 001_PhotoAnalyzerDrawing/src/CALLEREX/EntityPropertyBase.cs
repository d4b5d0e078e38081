using System;
using System.Linq;
using System.ComponentModel;

using CALLEREX.Description;

namespace CALLEREX
{
    /// <summary>
    /// Базовый класс Параметра.
    /// Имеет указатель на Описание Параметра, в котором есть
    /// Имя, диапазон допустимых значений и т.д
    /// </summary>
    public abstract class EntityPropertyBase 
    {
        /// <summary>
        /// Описание свойства
        /// </summary>
        public PropertyDescription Description; 

        /// <summary>
        /// Значение
        /// </summary>
        public virtual object Parameter { get; set; } 

        protected EntityPropertyBase() { }
    }

    /// <summary>
    /// Параметр для числового значения
    /// </summary>
    public class ValueProperty : EntityPropertyBase
    {
        public ValueProperty(ValuePropertyDescription desc)
            : base()
        {
            Description = desc;
            // The default is stored directly and does not go through CheckBorders.
            mParameter = desc.DefaultValue;
        }

        private object mParameter;
        public override object Parameter
        {
            get { return mParameter; }
            // Every assignment passes through CheckBorders, so the stored value is whatever that
            // returns for out-of-range input.
            set { mParameter = (Description as ValuePropertyDescription).CheckBorders(value); }
        }
    }

    /// <summary>
    /// Параметр для Enum'а
    /// </summary>
    public class EnumProperty : EntityPropertyBase
    {
        public EnumProperty(EnumPropertyDescription desc)
        {
            Description = desc;
            // The default value is read as an option value and turned into a list index; Index
            // then sets Parameter from that option.
            int index = desc.EnumType.FindOptionIndex(Convert.ToUInt32(desc.DefaultValue));
            Index = index;
        }

        private object mParameter;
        public override object Parameter
        {
            get
            {
                return mParameter;
            }
            set
            {
                // Index follows the option that holds the value (-1 when none does).
                mParameter = value;
                mIndex = (Description as EnumPropertyDescription).EnumType.FindOptionIndex(Convert.ToUInt32(value));
            }
        }

        private int mIndex;
        public int Index
        {
            get { return mIndex; }
            set
            {
                var desc = Description as EnumPropertyDescription;
                // Indices past the end are ignored silently; negative indices are not caught here
                // and fail in the list indexer.
                if (value >= desc.EnumType.Options.Count) { return; }
                mIndex = value;
                mParameter = desc.EnumType.Options[mIndex].Value;
            }
        }

    }
}
