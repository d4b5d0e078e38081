/*
 * Serialises the nodes as child elements of a root element named after dataFormat, saves the
 * document to bytes and places the byte array on the clipboard under that format. This is the
 * layout that LoadFromClipboard reads back, so dataFormat must be a valid XML element name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace PhotoAnalyzer
{
	static class DataNodeExtensions
	{
		public static void CopyToClipboard(this IEnumerable<DataNode> dataNodes, string dataFormat)
		{
			XmlDocument document = new XmlDocument();
			XmlNode rootNode = document.CreateNode(XmlNodeType.Element, dataFormat, null);
			document.AppendChild(rootNode);
			foreach (DataNode node in dataNodes)
			{
				XmlNode dataNode = document.CreateNode(XmlNodeType.Element, node.Name, null);
				node.Write(dataNode);
				rootNode.AppendChild(dataNode);
			}
			using (MemoryStream ms = new MemoryStream())
			{
				document.Save(ms);
				Clipboard.SetData(dataFormat, ms.ToArray());
			}
		}
	}
}
