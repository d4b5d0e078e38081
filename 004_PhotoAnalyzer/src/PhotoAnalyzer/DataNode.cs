/*
 * Stores named values on nodes and converts them to and from XML so that a set of nodes can travel
 * through the clipboard. A DataNode holds a PropertiesCollection. Write turns each property
 * holding a sequence of DataNodes into a child element with one element per node, written
 * recursively, and turns every other property into an attribute whose text comes from
 * DataToString. Read reverses this: attributes come back as strings and child elements come back
 * as DataNode arrays, and TryConvertTo turns the strings back into typed values. LoadFromClipboard
 * parses the stored bytes and reads each child of the root element as one node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

namespace PhotoAnalyzer
{
	class DataNode
	{
		/// <summary>
		/// Formats with the invariant culture so a written value reads back the same under any
		/// locale; for example, a double 1.5 gives "1.5" and not "1,5". If the value is not
		/// IConvertible, a TypeConverter is tried, then ToString. data must not be null, because
		/// its GetType is called.
		/// </summary>
		public static string DataToString(object data)
		{
			if (data is IConvertible)
			{
				return ((IConvertible)data).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			TypeConverter converter = TypeDescriptor.GetConverter(data.GetType());
			if (converter != null)
			{
				if (converter.CanConvertTo(typeof(string)))
				{
					return converter.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, data);
				}
			}
			return data.ToString();
		}

		#region subclasses
		/// <summary>
		/// A name and value pair. A default or Empty instance has both fields null, which IsEmpty
		/// checks.
		/// </summary>
		public struct Property
		{
			string mName;
			object mData;

			public object Data
			{
				get { return mData; }
			}

			public string Name
			{
				get { return mName; }
			}

			public Property(string name, object data)
			{
				mName = name;
				mData = data;
			}
			public static Property Empty
			{
				get
				{
					return new Property(null, null);
				}
			}
			public bool IsEmpty
			{
				get
				{
					return (mName == null) && (mData == null);
				}
			}
			public bool IsNodeCollection
			{
				get
				{
					return mData is IEnumerable<DataNode>;
				}
			}
			public IEnumerable<DataNode> AsNodeCollection
			{
				get
				{
					return mData as IEnumerable<DataNode>;
				}
			}
			/// <summary>
			/// Tries three routes chosen by the target type: an enum from a string through
			/// Enum.Parse; an IConvertible value to an IConvertible type through ToType with the
			/// invariant culture ("42" to int gives 42); otherwise a TypeConverter for T that reads
			/// DataToString of the value. Returns false on null data, when no route applies, or on
			/// any exception. outputValue is only assigned after a conversion succeeds, so on
			/// failure it keeps the caller's value.
			/// </summary>
			public bool TryConvertTo<T>(ref T outputValue)
			{
				if (mData == null) return false;
				try
				{
					Type type = typeof(T);
					if (type.IsEnum && (mData is string))
					{
						outputValue = (T)Enum.Parse(type, mData.ToString());
					}
					else
					{
						if ((mData is IConvertible) && typeof(IConvertible).IsAssignableFrom(type))
						{
							outputValue = (T)((IConvertible)mData).ToType(type, System.Globalization.CultureInfo.InvariantCulture);
						}
						else
						{
							TypeConverter converter = TypeDescriptor.GetConverter(type);
							if ((converter != null) && (converter.CanConvertFrom(typeof(string))))
							{
								outputValue = (T)converter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, DataToString(mData));
								return true;
							}
							return false;
						}
					}
						return true;
				}
				catch
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Keeps properties in insertion order and matches names case-insensitively with a linear
		/// scan. The indexer returns null both for a missing name and for a stored null. Setting an
		/// existing name replaces that entry in place and takes the new spelling of the name.
		/// </summary>
		public class PropertiesCollection : IEnumerable<Property>
		{
			List<Property> mData = new List<Property>();
			public object this[string name]
			{
				get
				{
					for (int q = 0; q < mData.Count; q++)
					{
						if (String.Compare(name, mData[q].Name, true) == 0)
						{
							return mData[q].Data;
						}
					}
					return null;
				}
				set
				{
					for (int q = 0; q < mData.Count; q++)
					{
						if (String.Compare(name, mData[q].Name, true) == 0)
						{
							mData[q] = new Property(name, value);
							return;
						}
					}
					mData.Add(new Property(name, value));
				}
			}
			/// <summary>
			/// Returns false when the name is absent or when the stored value cannot be converted
			/// to T.
			/// </summary>
			public bool TryGetValue<T>(string propertyName, ref T outputValue)
			{
				for (int q = 0; q < mData.Count; q++)
				{
					if (String.Compare(propertyName, mData[q].Name, true) == 0)
					{
						return mData[q].TryConvertTo(ref outputValue);
					}
				}
				return false;
			}
			public int Count
			{
				get
				{
					return mData.Count;
				}
			}
			public string[] GetNames()
			{
				string[] r = new string[mData.Count];
				for (int q = 0; q < mData.Count; q++)
				{
					r[q] = mData[q].Name;
				}
				return r;
			}
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
			public IEnumerator<Property> GetEnumerator()
			{
				foreach (Property item in mData)
				{
					yield return item;
				}
			}
		}
		#endregion

		string mName = String.Empty;

		public PropertiesCollection Properties { get { return mProperties; } }
		public string Name { get { return mName; } }

		PropertiesCollection mProperties = new PropertiesCollection();
		public DataNode(string name)
		{
			mName = name;
		}

		/// <summary>
		/// Creates an element named after the node and fills it, but does not append it; the caller
		/// places it in the document.
		/// </summary>
		public XmlNode CreateXmlNode(XmlDocument document)
		{
			XmlNode node = document.CreateNode(XmlNodeType.Element, Name, null);
			Write(node);
			return node;
		}

		/// <summary>
		/// node must be an element owned by a document, because its OwnerDocument creates every
		/// child element and attribute.
		/// </summary>
		public void Write(XmlNode node)
		{
			foreach (var property in mProperties)
			{
				if (property.IsNodeCollection)
				{
					XmlNode collectionNode = node.OwnerDocument.CreateNode(XmlNodeType.Element, property.Name, null);
					node.AppendChild(collectionNode);
					foreach (DataNode item in property.AsNodeCollection)
					{
						XmlNode subitem = node.OwnerDocument.CreateNode(XmlNodeType.Element, item.Name, null);
						collectionNode.AppendChild(subitem);
						item.Write(subitem);
					}
				}
				else
				{
					XmlAttribute attribute = node.OwnerDocument.CreateAttribute(property.Name);
					attribute.Value = DataToString(property.Data);
					node.Attributes.Append(attribute);
				}
			}
		}
		/// <summary>
		/// Turns each child of node into a DataNode named after that child and reads it
		/// recursively. The array is sized by the child count, so the slots are filled in document
		/// order.
		/// </summary>
		public DataNode[] ReadCollection(XmlNode node)
		{
			DataNode[] children = new DataNode[node.ChildNodes.Count];
			int q = 0;
			foreach (XmlNode child in node)
			{
				DataNode data = new DataNode(child.Name);
				children[q++] = data;
				data.Read(child);
			}
			return children;
		}

		/// <summary>
		/// Attributes are stored before child elements, both by name. If an attribute and a child
		/// element share a name (compared case-insensitively), only the child collection is kept.
		/// </summary>
		public void Read(XmlNode node)
		{
			foreach (XmlAttribute attribute in node.Attributes)
			{
				Properties[attribute.Name] = attribute.Value;
			}
			foreach (XmlNode item in node.ChildNodes)
			{
				Properties[item.Name] = ReadCollection(item);
			}
		}
		public static DataNode[] LoadFromClipboard(string dataFormat)
		{
			try
			{
				byte[] data = (byte[])Clipboard.GetData(dataFormat);
				using (MemoryStream ms = new MemoryStream(data))
				{
					XmlDocument document = new XmlDocument();
					// With no resolver, no external resources are fetched while the bytes are
					// parsed.
					document.XmlResolver = null;
					document.Load(ms);
					// Takes the document element as the root, skipping any XML declaration.
					// Any failure returns null rather than throwing.
					XmlNode root = document.DocumentElement;
					List<DataNode> nodes = new List<DataNode>();
					// The root element's name is not checked against dataFormat; every child of
					// the root becomes one top-level node.
					foreach (XmlNode node in root.ChildNodes)
					{
						DataNode dnode = new DataNode(node.Name);
						dnode.Read(node);
						nodes.Add(dnode);
					}
					return nodes.ToArray();
				}
			}
			catch
			{
				return null;
			}
		}
	}
}
