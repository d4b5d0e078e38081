/*
 * Enumerates value kinds: None is 0, then u8 through str numbered from 1.
 */
namespace CALLEREX.Description
{
    public enum DataType
    {
        None,
        u8 = 1,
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
