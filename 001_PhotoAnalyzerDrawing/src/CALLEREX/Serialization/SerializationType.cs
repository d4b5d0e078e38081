/*
 * Names two serialization modes, Content (value 0) and Reference (value 1).
 */
namespace CALLEREX.Serialization
{
    public enum SerializationType
    {
        Content,
        Reference
    }

}
