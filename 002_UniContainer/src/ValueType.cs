/*
 * Codes written as each node's type byte. FastWriter adds bit 0x80 for arrays.
 */
namespace UniContainer
{

public enum ValueType
{
	None	= 0,
	Bool	= 1,
	UInt8	= 2,
	Int8	= 3,
	UInt16	= 4,
	Int16	= 5,
	UInt32	= 6,
	Int32	= 7,
	UInt64	= 8,
	Int64	= 9,
	Float32	= 10,
	Float64	= 11,
	String	= 12
}

}
