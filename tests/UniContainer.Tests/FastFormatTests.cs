/*
 * Round-trips a sample tree of tagged nodes through the fast binary writer and readers, over both
 * an in-memory buffer and a stream. It also checks that unread parts are skipped, that truncated
 * or malformed input is refused, and that the writer rejects nodes it cannot write. A small
 * converter maps ushort tags to and from boxed values. SampleTree builds the tree and Write
 * serializes it, and each test builds fresh writers and readers.
 */
using System;
using System.IO;
using UniContainer;
using Xunit;

public class FastFormatTests
{
	/// <summary>
	/// The casts only unbox a boxed ushort, so any other boxed type makes CreateTagFromUint throw
	/// InvalidCastException.
	/// </summary>
	class UShortTags : ITagConverter<ushort>
	{
		public int TagSize { get { return 2; } }
		public ushort CreateTagFromUint(object value) { return (ushort)value; }
		public object CreateUintFromTag(ushort tag) { return tag; }
	}

	/// <summary>
	/// Covers many data kinds: scalars, arrays including an empty one, an empty and a non-ASCII
	/// string, a nested level, and a node with no data whose tag, 300, needs more than one byte.
	/// </summary>
	static Node<ushort> SampleTree()
	{
		var root = new Node<ushort>(1, 42);
		var arrays = new Node<ushort>(2, new byte[] { 1, 2, 255 });
		arrays.Nodes.Add(new Node<ushort>(3, true));
		arrays.Nodes.Add(new Node<ushort>(4, new[] { "a", "", "юникод" }));
		arrays.Nodes.Add(new Node<ushort>(5, -7L));
		root.Nodes.Add(arrays);
		root.Nodes.Add(new Node<ushort>(6, "text"));
		root.Nodes.Add(new Node<ushort>(7, new[] { 1.5, -2.25 }));
		root.Nodes.Add(new Node<ushort>(8, new uint[0]));
		root.Nodes.Add(new Node<ushort>(9, (short)-3));
		root.Nodes.Add(new Node<ushort>(300));
		// Nodes[5] is the tag 300 node added just above, so this float child hangs under a node
		// that carries no data.
		root.Nodes[5].Nodes.Add(new Node<ushort>(10, 0.5f));
		return root;
	}

	static byte[] Write(Node<ushort> tree, bool overStream)
	{
		if (overStream)
		{
			var ms = new MemoryStream();
			tree.WriteTo(new FastWriter<ushort>(new UShortTags(), new BitStreamWriter(ms)));
			return ms.ToArray();
		}
		var buffer = new BitBuffer();
		tree.WriteTo(new FastWriter<ushort>(new UShortTags(), new BitMemoryWriter(buffer)));
		return buffer.ToArray();
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TreeComesBackTheSame(bool overStream)
	{
		var tree = SampleTree();
		byte[] data = Write(tree, overStream);

		// Whichever writer made the bytes, both readers read them, so each writer is checked
		// against each reader.
		var fromMemory = new Node<ushort>(new FastReader<ushort>(new UShortTags(), new BitMemoryReader(data)));
		var fromStream = new Node<ushort>(new FastReader<ushort>(new UShortTags(), new BitStreamReader(new MemoryStream(data))));

		Assert.Equal(tree.ToString(), fromMemory.ToString());
		Assert.Equal(tree.ToString(), fromStream.ToString());
		// Typed checks back up the ToString comparison, which could match even if a bool or long
		// came back as another type.
		Assert.Equal(true, fromMemory.Nodes[0].Nodes[0].Data);
		Assert.Equal(-7L, fromMemory.Nodes[0].Nodes[2].Data);
	}

	[Fact]
	public void UnreadDataAndChildrenAreSkipped()
	{
		var reader = new FastReader<ushort>(new UShortTags(), new BitMemoryReader(Write(SampleTree(), false)));
		Assert.Equal(1, reader.ReadNode());
		reader.OpenNode();
		Assert.Equal(2, reader.ReadNode());
		// The three children of tag 2 were never opened, so the reader passes over them and goes
		// straight to the sibling tag 6.
		Assert.Equal(6, reader.ReadNode());
		Assert.Equal("text", reader.ReadData());
		Assert.Equal(7, reader.ReadNode());
		// The data of tag 7 is never read, and the reader must skip it to reach tag 8.
		Assert.Equal(8, reader.ReadNode());
		Assert.Equal(9, reader.ReadNode());
		Assert.Equal((short)-3, reader.ReadData());
	}

	[Fact]
	public void BadDataIsRefused()
	{
		byte[] data = Write(SampleTree(), false);
		// Dropping the last three bytes cuts the data inside the tree, so both readers must throw
		// rather than return a partial tree.
		byte[] truncated = new byte[data.Length - 3];
		Array.Copy(data, truncated, truncated.Length);
		Assert.Throws<IOException>(() => new Node<ushort>(new FastReader<ushort>(new UShortTags(), new BitMemoryReader(truncated))));
		Assert.Throws<IOException>(() => new Node<ushort>(new FastReader<ushort>(new UShortTags(), new BitStreamReader(new MemoryStream(truncated)))));

		// an empty container begins with the terminator
		Assert.Throws<InvalidDataException>(() => new Node<ushort>(new FastReader<ushort>(new UShortTags(), new BitMemoryReader(new byte[] { 0, 0 }))));
		// a length whose five 7-bit groups overflow into the sign bit
		Assert.Throws<InvalidDataException>(() => new BitMemoryReader(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x0F }).ReadLength());
		// an array length larger than what follows: tag 1, byte array of 100 elements, 2 bytes
		Assert.Throws<IOException>(() => new Node<ushort>(new FastReader<ushort>(new UShortTags(), new BitMemoryReader(new byte[] { 1, 0, 0x82, 100, 1, 2 }))));
		Assert.Throws<ArgumentOutOfRangeException>(() => new BitMemoryReader(data).ReadUInt8Array(-1));
	}

	[Fact]
	public void WriterRefusesWhatCannotBeReadBack()
	{
		var writer = new FastWriter<ushort>(new UShortTags(), new BitMemoryWriter(new BitBuffer()));
		// Tag 0 is refused, matching the two zero bytes rejected above as a terminator. DateTime
		// data is refused, and closing with no open node is an invalid operation.
		Assert.Throws<ArgumentException>(() => writer.StartNode(0));
		Assert.Throws<ArgumentException>(() => writer.StartNode(1, DateTime.Now));
		Assert.Throws<InvalidOperationException>(() => writer.CloseNode());
	}
}
