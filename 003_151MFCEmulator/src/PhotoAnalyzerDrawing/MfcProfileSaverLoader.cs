/*
 * Reads and writes profiles through the attribute-driven Serializer, and reads and writes schemes
 * as hand-built XML. SaveLogic and SaveLogicToXml emit the same layout: a Scheme root holding
 * Entities, each Entity with Property children, followed by Links. TryInitLogic and
 * GetLogicFromXmlByProfile read that layout back through LogicParse, EntitiesParse, PropertyParse
 * and LinksParse into a new Logic bound to a given profile. Attribute names must match on both
 * sides for a scheme to round-trip.
 */
using CALLEREX;
using CALLEREX.Description;
using CALLEREX.Serialization;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace PhotoAnalyzerDrawing
{
    public class MfcProfileSaverLoader
    {
        /// <summary>
        /// Reads back into a ProfileDescription the XML that SaveProfileToFile writes.
        /// </summary>
        public static ProfileDescription LoadProfileFromFile(string filename)
        {
            return (ProfileDescription)Serializer.DeserializeObject(XElement.Load(filename), new SerializerDependecyResolver());
        }

        public static void SaveProfileToFile(string filename, ProfileDescription profile)
        {
            Serializer.SerializeObject(profile).Save(filename);
        }

        /// <summary>
        /// Does the same as LoadProfileFromFile but reads the XML from an open stream.
        /// </summary>
        public static ProfileDescription LoadFromStream(System.IO.Stream stream)
        {
            return (ProfileDescription)Serializer.DeserializeObject(System.Xml.Linq.XElement.Load(stream), new SerializerDependecyResolver());
        }

        /// <summary>
        /// Creates and adds one link per Link child and skips any other children. A missing
        /// attribute or a non-integer value throws out of the loop, leaving the links read so far
        /// already added.
        /// </summary>
        protected static void LinksParse(Logic logic, XmlNode node)
        {
            foreach (XmlNode linknode in node.ChildNodes)
            {
                if (linknode.Name == "Link")
                {
                    Link link = logic.TryCreateLink(Int32.Parse(linknode.Attributes["LinkId"].Value),
                        Int32.Parse(linknode.Attributes["FromEntity"].Value),
                        Int32.Parse(linknode.Attributes["FromEntityOutput"].Value),
                        Int32.Parse(linknode.Attributes["ToEntity"].Value),
                        Int32.Parse(linknode.Attributes["ToEntityInput"].Value));
                    logic.AddLink(link);
                }
            }
        }

        /// <summary>
        /// Sets each listed property, found by DescId, on the entity. Enum properties take their
        /// option position from Index, and value properties take their parameter from Value through
        /// BaseValueConverter. Descriptions of any other kind are passed over.
        /// </summary>
        protected static void PropertyParse(Entity ent, XmlNode node)
        {
            foreach (XmlNode linknode in node.ChildNodes)
            {
                if (linknode.Name == "Property")
                {
                    uint descId = UInt32.Parse(linknode.Attributes["DescId"].Value);
                    EntityPropertyBase tmp = ent[descId];
                    if (tmp.Description is CALLEREX.Description.EnumPropertyDescription)
                    {
                        (tmp as EnumProperty).Index = int.Parse(linknode.Attributes["Index"].Value);
                    }
                    else if (tmp.Description is CALLEREX.Description.ValuePropertyDescription)
                    {

                        (tmp as ValueProperty).Parameter = BaseValueConverter.ConvertFrom(linknode.Attributes["Value"].Value);
                    }
                }
            }
        }

        /// <summary>
        /// Each entity is created from its Id and its description id, receives its name and
        /// properties, and only then is added to the logic.
        /// </summary>
        protected static void EntitiesParse(Logic logic, XmlNode node)
        {
            foreach (XmlNode entnode in node.ChildNodes)
            {
                if (entnode.Name == "Entity")
                {
                    Entity ent = logic.TryCreateEntity(Int32.Parse(entnode.Attributes["Id"].Value), Int32.Parse(entnode.Attributes["DescId"].Value));
                    ent.Name.Parameter = entnode.Attributes["Name"].Value;
                    PropertyParse(ent, entnode);
                    logic.AddEntity(ent);
                }
            }
        }

        /// <summary>
        /// Children are handled in document order. SaveLogic writes Entities before Links, so in
        /// files it wrote, entities are added before any link is created.
        /// </summary>
        protected static void LogicParse(Logic logic, XmlNode node)
        {
            foreach (XmlNode schemechild in node.ChildNodes)
            {
                if (schemechild.Name == "Entities")
                {
                    EntitiesParse(logic, schemechild);
                }
                if (schemechild.Name == "Links")
                {
                    LinksParse(logic, schemechild);
                }
            }
        }

        /// <summary>
        /// Reads a scheme file into a new Logic tied to the given profile. A root other than Scheme
        /// gives an empty Logic with only the profile set.
        /// </summary>
        public static Logic TryInitLogic(string filename, ProfileDescription profile)
        {
            // Создать экземпляр загружаемого документа
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities that the file references are not
            // fetched.
            xmlDoc.XmlResolver = null;

            // Загрузить содержимое документа из xml-файла
            // Если корневой узел содержит интересующие сведения, то его и используем
            xmlDoc.Load(filename);
            XmlElement xRoot = xmlDoc.DocumentElement;
            Logic l = new Logic();
            l.ProfileDescription = profile;
            if (xRoot.Name == "Scheme")
            {
                LogicParse(l, xRoot);
            }

            return l;
        }


        /// <summary>
        /// Writes the scheme as indented XML. For example, an entity gives &lt;Entity Id="1"
        /// DescId="5" Name="Pump"&gt; with a &lt;Property DescId="2" Index="0"/&gt; child, and a
        /// link gives &lt;Link LinkId="1" FromEntity="1" FromEntityOutput="0" ToEntity="2"
        /// ToEntityInput="0"/&gt;. Disposing the StreamWriter also closes the caller's stream.
        /// </summary>
        public static void SaveLogic(Stream stream, Logic logic)
        {
            using (StreamWriter tw = new StreamWriter(stream))
            using (XmlTextWriter tx = new XmlTextWriter(tw))
            {
                //Install formatting (indenting) in document
                tx.Formatting = System.Xml.Formatting.Indented;
                tx.Indentation = 4;

                //Create document
                tx.WriteStartDocument();
                tx.WriteStartElement("Scheme");
                tx.WriteStartElement("Entities");
                foreach (var node in logic.EntityCollection)
                {
                    tx.WriteStartElement("Entity");
                    tx.WriteAttributeString("Id", node.Id.ToString());
                    // This is the EntityDescription Id that EntitiesParse later passes back to
                    // TryCreateEntity.
                    tx.WriteAttributeString("DescId", (node.Description as EntityDescription).Id.ToString());
                    tx.WriteAttributeString("Name", node.Name.Parameter.ToString());
                    foreach (var property in node.Properties)
                    {
                        tx.WriteStartElement("Property");
                        tx.WriteAttributeString("DescId", property.Description.Id.ToString());
                        // Only enum and value properties store a payload. Any other kind is
                        // written with DescId alone, and PropertyParse then skips it.
                        if (property.Description is CALLEREX.Description.EnumPropertyDescription)
                        {
                            tx.WriteAttributeString("Index", (property as EnumProperty).Index.ToString());
                        }
                        else if (property.Description is CALLEREX.Description.ValuePropertyDescription)
                        {
                            // ConvertTo here and ConvertFrom in PropertyParse are the pair that
                            // turns a parameter into the Value text and back.
                            tx.WriteAttributeString("Value", BaseValueConverter.ConvertTo(property.Parameter));
                        }
                        tx.WriteEndElement();
                    }

                    tx.WriteEndElement();
                }

                // This closes Entities; the two end calls after the links loop close Links and
                // then Scheme.
                tx.WriteEndElement();
                tx.WriteStartElement("Links");

                foreach (var link in logic.LinkCollection)
                {
                    tx.WriteStartElement("Link");
                    tx.WriteAttributeString("LinkId", link.Id.ToString());
                    tx.WriteAttributeString("FromEntity", link.FromEntity.Id.ToString());
                    tx.WriteAttributeString("FromEntityOutput", link.FromEntityIdOutput.ToString());
                    tx.WriteAttributeString("ToEntity", link.ToEntity.Id.ToString());
                    tx.WriteAttributeString("ToEntityInput", link.ToEntityIdInput.ToString());
                    tx.WriteEndElement();
                }
                tx.WriteEndElement();
                tx.WriteEndElement();
                tx.WriteEndDocument();
                tx.Close();
            }
        }
        /// <summary>
        /// Builds the same layout as SaveLogic, without indentation, directly inside a new
        /// XmlDocument through its navigator's writer. GetLogicFromXmlByProfile can read the result
        /// back.
        /// </summary>
        public static XmlDocument SaveLogicToXml(CALLEREX.Logic logic)
        {
            XmlDocument inner_xml = new XmlDocument();

            using (System.Xml.XmlWriter tx = inner_xml.CreateNavigator().AppendChild())
            {

                //Create document
                tx.WriteStartDocument();
                tx.WriteStartElement("Scheme");
                tx.WriteStartElement("Entities");
                foreach (var node in logic.EntityCollection)
                {
                    tx.WriteStartElement("Entity");
                    tx.WriteAttributeString("Id", node.Id.ToString());
                    tx.WriteAttributeString("DescId", (node.Description as EntityDescription).Id.ToString());
                    tx.WriteAttributeString("Name", node.Name.Parameter.ToString());
                    foreach (var property in node.Properties)
                    {
                        tx.WriteStartElement("Property");
                        tx.WriteAttributeString("DescId", property.Description.Id.ToString());
                        if (property.Description is CALLEREX.Description.EnumPropertyDescription)
                        {
                            tx.WriteAttributeString("Index", (property as EnumProperty).Index.ToString());
                        }
                        else if (property.Description is CALLEREX.Description.ValuePropertyDescription)
                        {
                            tx.WriteAttributeString("Value", BaseValueConverter.ConvertTo(property.Parameter));
                        }
                        tx.WriteEndElement();
                    }

                    tx.WriteEndElement();
                }

                tx.WriteEndElement();
                tx.WriteStartElement("Links");

                foreach (var link in logic.LinkCollection)
                {
                    tx.WriteStartElement("Link");
                    tx.WriteAttributeString("LinkId", link.Id.ToString());
                    tx.WriteAttributeString("FromEntity", link.FromEntity.Id.ToString());
                    tx.WriteAttributeString("FromEntityOutput", link.FromEntityIdOutput.ToString());
                    tx.WriteAttributeString("ToEntity", link.ToEntity.Id.ToString());
                    tx.WriteAttributeString("ToEntityInput", link.ToEntityIdInput.ToString());
                    tx.WriteEndElement();
                }
                tx.WriteEndElement();
                tx.WriteEndElement();
                tx.WriteEndDocument();
                tx.Close();
            }
            return inner_xml;
        }

        /// <summary>
        /// The in-memory counterpart of TryInitLogic: it parses the same way and returns an empty
        /// Logic when the root is not Scheme.
        /// </summary>
        public static CALLEREX.Logic GetLogicFromXmlByProfile(System.Xml.XmlDocument xml, ProfileDescription profile)
        {
            Logic l = new Logic();
            l.ProfileDescription = profile;
            XmlElement xRoot = xml.DocumentElement;
            if (xRoot.Name == "Scheme")
            {
                LogicParse(l, xRoot);
            }
            return l;
        }
    }

}
