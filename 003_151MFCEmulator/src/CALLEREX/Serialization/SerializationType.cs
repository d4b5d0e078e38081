/*
 * A two-way choice between serializing content or a reference.
 */
namespace CALLEREX.Serialization
{
    public enum SerializationType
    {
        Content,
        Reference
    }
}
