/*
 * Converts both ways between a tag of type T and an unsigned-integer value.
 */
namespace UniContainer
{
    public interface ITagConverter<T>
    {
        int TagSize { get; }

        T CreateTagFromUint(object value);
        object CreateUintFromTag(T tag);
    }
}
