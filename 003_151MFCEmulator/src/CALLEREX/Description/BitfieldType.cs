/*
 * Describes a named bit-field type by its identifier, name and data type, plus a list of options
 * that each name one bit by its index.
 */
using CALLEREX.Serialization;
using System;
using System.Collections.Generic;

namespace CALLEREX.Description
{
    [NodeName("Bit")]
    public class BitFieldOption
    {
        [PropertyName("Index")]
        public Int32 BitIndex { get; set; }

        [PropertyName("Name")]
        public String Name { get; set; }
    }

    [NodeName("BitfieldType")]
    public class BitFieldType
    {

        [PropertyName("Id")]
        [Identifier]
        public Int32 Id { get; set; }

        [PropertyName("Name")]
        public String Name { get; set; }

        [PropertyName("DataType")]
        public DataType DataType { get; set; }

        /// <summary>
        /// Get-only and created with the object, so the list is never null, and entries are added
        /// to it rather than replacing it.
        /// </summary>
        [PropertyName("Bits")]
        public List<BitFieldOption> Bits { get; } = new List<BitFieldOption>();


    }
}
