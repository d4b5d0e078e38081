/*
 * A property description whose data type comes from the bit-field type it refers to, falling back
 * to DataType.None while no type is set.
 */
using CALLEREX.Serialization;

namespace CALLEREX.Description
{
    [NodeName("BitfieldProperty")]
    public class BitFieldDescription : PropertyDescription
    {

        [PropertyName("BitfieldType")]
        [SerializationType(SerializationType.Reference)]
        public BitFieldType BitFieldType { get; set; }

        protected override DataType GetDataType()
        {
            if (BitFieldType != null)
                return BitFieldType.DataType;
            return DataType.None;
        }
    }
}
