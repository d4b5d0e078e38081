/*
 * Holds an in-memory tree of tagged nodes with optional data. The tree is built from a FastReader,
 * written out through FastWriter, or shown as indented XML-like text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace UniContainer
{


public class Node<T>
{
	public T Tag { get; set; }
	
	public object Data { get; set; }
	
	public List<Node<T>> Nodes { get; } = new List<Node<T>>();
	
	public Node(T tag)
	{
		Tag = tag;
	}
	
	public Node(T tag, object data)
	{
		Tag = tag;
		Data = data;
	}
	
	public Node() { }
	
	public Node(FastReader<T> reader)
	{
		__ReadFrom(reader);
	}
	
	
	/// <summary>
	/// Searches only direct children, comparing tags with Equals, and yields matches lazily in list
	/// order.
	/// </summary>
	public IEnumerator<Node<T>> GetNodes(T tag)
	{
		foreach (Node<T> node in Nodes)
		{
			if (node.Tag.Equals(tag))
				yield return node;
		}
	}
	
	
	/// <summary>
	/// Writes depth-first, pairing each StartNode with CloseNode, so the writer's nesting returns
	/// to where it started.
	/// </summary>
	public void WriteTo(FastWriter<T> writer)
	{
		writer.StartNode(Tag, Data);
		foreach (Node<T> node in Nodes)
			node.WriteTo(writer);
		writer.CloseNode();
	}
	
	
	/// <summary>
	/// Reads sibling nodes until the reader returns the default tag. Each child's data is read
	/// first, and then its own children are read between OpenNode and CloseNode.
	/// </summary>
	private void __ReadChildrenFrom(FastReader<T> reader)
	{
		while (true)
		{
			T tag = reader.ReadNode();
			if (tag.Equals(default(T)))
				break;
			
			object data = reader.ReadData();
			Node<T> node = new Node<T>() { Tag = tag, Data = data };
			Nodes.Add(node);
			
			reader.OpenNode();
			node.__ReadChildrenFrom(reader);
			reader.CloseNode();
		}
	}
	
	
	/// <summary>
	/// A default tag in the root position means the stream holds no node at all.
	/// </summary>
	private void __ReadFrom(FastReader<T> reader)
	{
		Tag = reader.ReadNode();
		if (Tag.Equals(default(T)))
			throw new System.IO.InvalidDataException("empty container");
		
		Data = reader.ReadData();
		
		reader.OpenNode();
		__ReadChildrenFrom(reader);
		reader.CloseNode();
	}
	
	
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder(128);
		__WriteToStringBuilder(sb, 0);
		return sb.ToString();
	}
	
	/// <summary>
	/// For example, a node A with data 5 and no children prints "&lt;A: 5/&gt;". With children it
	/// prints "&lt;A: 5&gt;", then each child on its own line indented one more tab, then
	/// "&lt;/A&gt;".
	/// </summary>
	private void __WriteToStringBuilder(StringBuilder sb, int padding)
	{
		for (int i = 0; i < padding; i++)
			sb.Append('\t');
		
		sb.Append('<');
		sb.Append(Tag.ToString());
		if (Data != null)
		{
			sb.Append(": ");
			__DataToStringBuilder(sb);
		}
		if (Nodes.Count == 0)
		{
			sb.Append("/>");
			return;
		}
		
		sb.Append('>');
		sb.Append(Environment.NewLine);
		
		foreach (Node<T> node in Nodes)
		{
			node.__WriteToStringBuilder(sb, padding + 1);
			sb.Append(Environment.NewLine);
		}
		
		for (int i = 0; i < padding; i++)
			sb.Append('\t');
		sb.Append("</");
		sb.Append(Tag.ToString());
		sb.Append('>');
	}
	
	private void __DataToStringBuilder(StringBuilder sb)
	{
		if (Data == null)
			return;
		if (Data is Array)
		{
			Array a = (Array)Data;
			// Arrays print as "{ 1, 2 }", or as "{}" when empty.
			if (a.Length == 0)
			{
				sb.Append("{}");
				return;
			}
			
			sb.Append("{ ");
			bool first = true;
			foreach (object o in a)
			{
				if (!first)
					sb.Append(", ");
				else
					first = false;
				sb.Append(o.ToString());
			}
			sb.Append(" }");
		}
		else
			sb.Append(Data.ToString());
	}
}


}
