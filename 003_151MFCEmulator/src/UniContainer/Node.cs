/*
 * Holds a whole container tree in memory, where each node has a tag, optional data and an ordered
 * list of children. Reading from a FastReader builds the tree recursively, and WriteTo sends it
 * back through a FastWriter in the same order. ToString prints the tree as indented XML-like text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UniContainer {
  public class Node<T> {
    public Node(T tag)
    {
      Tag = tag;
    }

    public Node(T tag, object data)
    {
      Tag = tag;
      Data = data;
    }

    public Node()
    {
    }

    public Node(FastReader<T> reader)
    {
      __ReadFrom(reader);
    }

    /// <summary>
    /// Yields the direct children whose tag equals the given one, in list order; grandchildren are
    /// not searched.
    /// </summary>
    public IEnumerator<Node<T>> GetNodes(T tag)
    {
      foreach (var n in Nodes) {
        if (n.Tag.Equals(tag)) {
          yield return n;
        }
      }
    }

    public List<Node<T>> Nodes { get; } = new List<Node<T>>();

    public void WriteTo(FastWriter<T> writer)
    {
      writer.StartNode(Tag, Data);
      foreach (var node in Nodes) {
        node.WriteTo(writer);
      }
      writer.CloseNode();
    }

    public T Tag { get; set; }
    public object Data { get; set; }

    /// <summary>
    /// Reads sibling nodes until the end marker. For each one it takes the data, enters the node
    /// with OpenNode, reads its children recursively and leaves with CloseNode, which also consumes
    /// that node's end marker.
    /// </summary>
    private void __ReadChildrenFrom(FastReader<T> reader)
    {
      do {
        var tag = reader.ReadNode();
        if (tag.Equals(default(T))) {
          break;
        }
        var data = reader.ReadData();
        var node = new Node<T>();
        node.Tag = tag;
        node.Data = data;
        Nodes.Add(node);
        reader.OpenNode();
        node.__ReadChildrenFrom(reader);
        reader.CloseNode();
      } while (true);
    }

    private void __ReadFrom(FastReader<T> reader)
    {
      Tag = reader.ReadNode();
      // A root tag equal to default(T) means the stream starts with an end marker, and that case
      // is rejected as an empty container.
      if (Tag.Equals(default(T))) {
        throw new InvalidDataException("empty container");
      }
      Data = reader.ReadData();
      reader.OpenNode();
      __ReadChildrenFrom(reader);
      reader.CloseNode();
    }

    public override string ToString()
    {
      var sb = new StringBuilder(128);
      __WriteToStringBuilder(sb, 0);
      return sb.ToString();
    }

    /// <summary>
    /// A node A with data 5 holding a child B prints as "&lt;A: 5&gt;", a newline, a tab and
    /// "&lt;B/&gt;", a newline, then "&lt;/A&gt;".
    /// </summary>
    private void __WriteToStringBuilder(StringBuilder sb, int padding)
    {
      for (var i = 0; i < padding; i++) {
        sb.Append('\t');
      }
      sb.Append('<');
      sb.Append(Tag.ToString());
      if (Data != null) {
        sb.Append(": ");
        __DataToStringBuilder(sb);
      }
      if (Nodes.Count == 0) {
        sb.Append("/>");
      }
      else {
        sb.Append('>');
        sb.Append(Environment.NewLine);
        foreach (var child in Nodes) {
          child.__WriteToStringBuilder(sb, padding + 1);
          sb.Append(Environment.NewLine);
        }
        for (var i = 0; i < padding; i++) {
          sb.Append('\t');
        }
        sb.Append("</");
        sb.Append(Tag.ToString());
        sb.Append('>');
      }
    }

    /// <summary>
    /// Arrays print as "{ 1, 2 }", and empty arrays print as "{}".
    /// </summary>
    private void __DataToStringBuilder(StringBuilder sb)
    {
      if (Data == null) {
        return;
      }
      if (Data is Array) {
        var arr = (Array)Data;
        if (arr.Length == 0) {
          sb.Append("{}");
        }
        else {
          sb.Append("{ ");
          var isFirst = true;
          foreach (var e in arr) {
            if (!isFirst) {
              sb.Append(", ");
            }
            else {
              isFirst = false;
            }
            sb.Append(e.ToString());
          }
          sb.Append(" }");
        }
      }
      else {
        sb.Append(Data.ToString());
      }
    }
  }
}
