/*
 * Element tags for the serialization format. Values count up implicitly through Device, then the
 * file-system tags take fixed values that leave 25 to 27 unused.
 */
namespace CALLEREX.UniSerialization
{
    internal enum Tag
    {
        None = 0,

        Entity,
        Properties,
        Property,
        Name,
        Id,
        TypeId,
        Value,
        Input,
        EntityId,
        OutputId,

        Scheme,
        Device,

        FileSystem = 20,
        File = 21,
        FileName = 22,
        FileAddress = 23,
        FileSize = 24,
        FilesNum = 28
    }
}
