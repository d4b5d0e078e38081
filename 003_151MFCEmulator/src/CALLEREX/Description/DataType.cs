/*
 * Enumerates primitive and string field types for descriptions, with None as zero.
 */
namespace CALLEREX.Description
{
    public enum DataType
    {
        None = 0,

        u8,
        i8,
        u16,
        i16,
        u32,
        i32,

        f32,
        d64,

        str
    }
}
