/*
 * Maps node tags to and from the raw unsigned values written as tag fields.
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
