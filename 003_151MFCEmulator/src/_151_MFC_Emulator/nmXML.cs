/*
 * Small static helpers for reading and writing XML attributes. Numbers are written and parsed with
 * the invariant culture, so "1.5" round-trips on any locale. Any getter throws
 * NullReferenceException when the attribute is missing, because the collection indexer returns
 * null.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace _151_MFC_Emulator
{
    public class nmXML
    {
        /// <summary>
        /// Creates the attribute through the node's owning document and appends it; a node without
        /// an owner document fails here.
        /// </summary>
        public static void AddAttribute(XmlNode node, string AttrName, string AttrValue)
        {
            XmlAttribute attr = node.OwnerDocument.CreateAttribute(AttrName);
            attr.Value = AttrValue;
            node.Attributes.Append(attr);
        }
                
        public static void AddAttribute(XmlNode node, string AttrName, int AttrValue)
        {
            AddAttribute(node, AttrName, AttrValue.ToString());
        }
        
        public static void AddAttribute(XmlNode node, string AttrName, float AttrValue)
        {
            AddAttribute(node, AttrName, AttrValue.ToString(CultureInfo.InvariantCulture));
        }
        
        public static float GetFloatAttr(XmlNode node, string AttrName)
        {
            return float.Parse(node.Attributes[AttrName].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
        
        public static string GetStringAttr(XmlNode node, string AttrName)
        {
            return node.Attributes[AttrName].Value.Trim();
        }
        
        public static int GetIntAttr(XmlNode node, string AttrName)
        {
            return int.Parse(node.Attributes[AttrName].Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
        
        /// <summary>
        /// Parses plain hex digits such as "1F" to 31; a "0x" prefix is not accepted by
        /// NumberStyles.HexNumber.
        /// </summary>
        public static uint GetHexAttr(XmlNode node, string AttrName)
        {
            return uint.Parse(node.Attributes[AttrName].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
