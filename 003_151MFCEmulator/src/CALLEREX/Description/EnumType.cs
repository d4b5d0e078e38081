/*
 * Describes an enumeration type as an ordered list of named options with values. It can look an
 * option up by numeric value or list the option names in the same order.
 */
using CALLEREX.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CALLEREX.Description
{
    [NodeName("EnumOption")]
    public class EnumOption
    {
        [PropertyName("Name")]
        public String Name { get; set; }

        [PropertyName("Value")]
        [TypeConverter(typeof(ValueConverter))]
        public Object Value { get; set; }
    }


    [NodeName("EnumType")]
    public class EnumType
    {
        [PropertyName("Id")]
        [Identifier]
        public Int32 Id { get; set; }

        [PropertyName("Name")]
        public String Name { get; set; }

        [PropertyName("DataType")]
        public DataType DataType { get; set; }

        [PropertyName("Options")]
        public List<EnumOption> Options { get; } = new List<EnumOption>();

        /// <summary>
        /// A linear search that returns the position of the first option whose value converts to
        /// the given number, or -1 when none does. A value that Convert.ToUInt32 cannot handle,
        /// such as a negative number, makes it throw.
        /// </summary>
        public int FindOptionIndex(System.UInt32 value)
        {
            var index = -1;
            for (var i = 0; i < Options.Count; i += 1)
            {
                if (Convert.ToUInt32(Options[i].Value) == value)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Names come out in option order, so a position returned by FindOptionIndex also picks the
        /// matching name from this list.
        /// </summary>
        public List<string> OptionsToString()
        {
            var result = new System.Collections.Generic.List<string>();

            foreach (var option in Options)
            {
                result.Add(option.Name);
            }
            return result;
        }
    }
}
