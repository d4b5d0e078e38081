/*
 * Serializes a tree of tagged nodes into a BitWriter as a flat stream: each node begins with its
 * tag at the converter's width, then a type byte and its value. Each node ends with a zero written
 * at the same width. StartNode and CloseNode must be called in pairs. mNestingCounter counts the
 * open nodes: CloseNode refuses to go below zero, and CloseAll closes whatever is still open.
 * CreateNode writes a childless node by doing both calls at once.
 */
using System;
using System.Collections.Generic;

namespace UniContainer
{

public class FastWriter<T>
{
	public void CreateNode(T tag, object data)
	{
		StartNode(tag, data);
		CloseNode();
	}
	
	public void CreateNode(T tag)
	{
		CreateNode(tag, null);
	}
	
	
	private IEqualityComparer<T> mEqualityComparer = EqualityComparer<T>.Default;
	
	
	public void StartNode(T tag, object data)
	{
		// CloseNode writes zero in the tag slot as the end marker, so a tag equal to default(T),
		// such as 0 for int, is refused.
		if (mEqualityComparer.Equals(tag, default(T)))
			throw new ArgumentException("\"" + tag.ToString() + "\" is not valid value for node tag");
		
		// The casts below unbox the converter's result, so its boxed type must match TagSize
		// exactly. For example, TagSize 2 needs a boxed ushort, or the cast throws
		// InvalidCastException.
		switch (mTagSize)
		{
		case 1:
			mWriter.Write((byte)mTagConverter.CreateUintFromTag(tag));
			break;
		
		case 2:
			mWriter.Write((ushort)mTagConverter.CreateUintFromTag(tag));
			break;
		
		case 4:
			mWriter.Write((uint)mTagConverter.CreateUintFromTag(tag));
			break;
		
		case 8:
			mWriter.Write((ulong)mTagConverter.CreateUintFromTag(tag));
			break;
		}
		
		// A null payload writes only the type byte for None and no value.
		if (data == null)
			__WriteDataType(new DataType(ValueType.None));
		else if (data is Array)
		{
			// Only arrays of the twelve listed element types are accepted. Any other array, such
			// as char[] or object[], throws.
			Array array = (Array)data;
			int len = array.Length;
			
			if (data is bool[])				{ __WriteDataType(new DataType(ValueType.Bool,		len)); mWriter.Write((bool[])data); }
			else if (data is byte[])		{ __WriteDataType(new DataType(ValueType.UInt8,	len)); mWriter.Write((byte[])data); }
			else if (data is sbyte[])		{ __WriteDataType(new DataType(ValueType.Int8,		len)); mWriter.Write((sbyte[])data); }
			else if (data is short[])		{ __WriteDataType(new DataType(ValueType.Int16,	len)); mWriter.Write((short[])data); }
			else if (data is ushort[])		{ __WriteDataType(new DataType(ValueType.UInt16,	len)); mWriter.Write((ushort[])data); }
			else if (data is int[])			{ __WriteDataType(new DataType(ValueType.Int32,	len)); mWriter.Write((int[])data); }
			else if (data is uint[])		{ __WriteDataType(new DataType(ValueType.UInt32,	len)); mWriter.Write((uint[])data); }
			else if (data is long[])		{ __WriteDataType(new DataType(ValueType.Int64,	len)); mWriter.Write((long[])data); }
			else if (data is ulong[])		{ __WriteDataType(new DataType(ValueType.UInt64,	len)); mWriter.Write((ulong[])data); }
			else if (data is float[])		{ __WriteDataType(new DataType(ValueType.Float32,	len)); mWriter.Write((float[])data); }
			else if (data is double[])		{ __WriteDataType(new DataType(ValueType.Float64,	len)); mWriter.Write((double[])data); }
			else if (data is string[])		{ __WriteDataType(new DataType(ValueType.String,	len)); mWriter.Write((string[])data); }
			else throw new ArgumentException("invalid data type: " + data.GetType().ToString());
		}
		else {
			
			// Each check needs the exact boxed type, so a char, decimal or enum value falls
			// through to the exception.
			if (data is bool)			{ __WriteDataType(new DataType(ValueType.Bool));	mWriter.Write((bool)data); }
			else if (data is byte)		{ __WriteDataType(new DataType(ValueType.UInt8));	mWriter.Write((byte)data); }
			else if (data is sbyte)		{ __WriteDataType(new DataType(ValueType.Int8));	mWriter.Write((sbyte)data); }
			else if (data is short)		{ __WriteDataType(new DataType(ValueType.Int16));	mWriter.Write((short)data); }
			else if (data is ushort)	{ __WriteDataType(new DataType(ValueType.UInt16));	mWriter.Write((ushort)data); }
			else if (data is int)		{ __WriteDataType(new DataType(ValueType.Int32));	mWriter.Write((int)data); }
			else if (data is uint)		{ __WriteDataType(new DataType(ValueType.UInt32));	mWriter.Write((uint)data); }
			else if (data is long)		{ __WriteDataType(new DataType(ValueType.Int64));	mWriter.Write((long)data); }
			else if (data is ulong)		{ __WriteDataType(new DataType(ValueType.UInt64));	mWriter.Write((ulong)data); }
			else if (data is float)		{ __WriteDataType(new DataType(ValueType.Float32)); mWriter.Write((float)data); }
			else if (data is double)	{ __WriteDataType(new DataType(ValueType.Float64));	mWriter.Write((double)data); }
			else if (data is string)	{ __WriteDataType(new DataType(ValueType.String));	mWriter.Write((string)data); }
			else throw new ArgumentException("invalid data type: " + data.GetType().ToString());
		}
		
		// The counter is raised only after the tag, type and value are written, so a throw above
		// leaves it unchanged.
		mNestingCounter++;
	}
	
	
	public void StartNode(T tag)
	{
		StartNode(tag, null);
	}
	
	
	public void CloseNode()
	{
		if (mNestingCounter == 0)
			throw new System.InvalidOperationException("no more open nodes");
		// The counter is lowered before the end marker is written. Each marker therefore matches
		// one earlier StartNode.
		mNestingCounter--;
		switch (mTagSize)
		{
			case 1: mWriter.Write((byte)0); break;
			case 2: mWriter.Write((ushort)0); break;
			case 4: mWriter.Write((uint)0); break;
			case 8: mWriter.Write((ulong)0); break;
		}
	}
	
	private BitWriter		mWriter;
	/// <summary>
	/// Number of StartNode calls not yet matched by CloseNode.
	/// </summary>
	private int				mNestingCounter;
	private int				mTagSize;
	private ITagConverter<T> mTagConverter;
	
	/// <summary>
	/// TagSize is read once here and fixes the tag width for every node this writer emits.
	/// </summary>
	public FastWriter(ITagConverter<T> tagConverter, BitWriter writer)
	{
		if (writer == null) throw new ArgumentNullException("writer");
		if (tagConverter == null) throw new ArgumentNullException("tagConverter");
		mWriter = writer;
		mTagSize = tagConverter.TagSize;
		mTagConverter = tagConverter;
	}
	
	
	/// <summary>
	/// The type byte holds the ValueType code, which is at most 12, with bit 0x80 added for arrays.
	/// An array length follows only for arrays. For example, an int[] of 5 writes 0x87 and then
	/// length 5, while a single int writes 0x07.
	/// </summary>
	private void __WriteDataType(DataType dt)
	{
		byte b = (byte)dt.ValueType;
		if (dt.IsArray) b |= 0x80; //10000000
		mWriter.Write(b);
		
		if (dt.IsArray)
			mWriter.WriteLength(dt.ArrayLength);
	}
	
	
	/// <summary>
	/// Writes one end marker for each node still open, leaving the nesting at zero.
	/// </summary>
	public void CloseAll()
	{
		while (mNestingCounter > 0)
			CloseNode();
	}
}


}
