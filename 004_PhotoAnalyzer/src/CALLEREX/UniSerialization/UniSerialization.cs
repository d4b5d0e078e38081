/*
 * Writes and reads tagged node trees on a caller-supplied stream through the UniContainer
 * bit-stream writer and reader. It handles firmware-update headers, a file table, a logic scheme
 * of entities with their properties and incoming links, and device settings. Every public method
 * wraps the shared Stream in a fresh writer or reader driven by TagConverter, so calls follow one
 * another at the stream's current position. Writers open a node with StartNode, add leaf values
 * with CreateNode and end it with CloseNode, and the device-settings reader walks the same Device,
 * Property, Id and Value layout.
 */
using UniContainer;
using PhotoAnalyzer;
using CALLEREX.Description;
using System.Collections.Generic;
using System.IO;
using System;
namespace CALLEREX.UniSerialization
{
    internal class TagConverter : ITagConverter<Tag>
    {
        /// <summary>
        /// Reports a tag size of 1, matching the single byte that CreateUintFromTag produces.
        /// </summary>
        public int TagSize
        {
            get { return 1; }
        }
        public Tag CreateTagFromUint(Object value)
        {
            // Unboxing needs value to be a boxed byte; a boxed int or uint holding the same number
            // throws InvalidCastException.
            return (Tag)(byte)value;
        }
        public Object CreateUintFromTag(Tag tag)
        {
            return (byte)tag;
        }
    }

    public class UniContainerLogicSerializator
    {
        static readonly UInt16 TagVersion = 1;
        
        /// <summary>
        /// Every method reads or writes at wherever this stream currently stands.
        /// </summary>
        private Stream Stream;
        public UniContainerLogicSerializator(Stream stream)
        {
            Stream = stream;
        }

        public void SerializeFirmwareFileUpdate(string filename, int size)
        {
            BitStreamWriter bsw = new BitStreamWriter(Stream);

            FastWriter<Tag> fs = new FastWriter<Tag>(new TagConverter(), bsw);

            fs.CreateNode(Tag.FileName, filename);
            fs.CreateNode(Tag.FileSize, size);
        }

        public void SerializeFs(List<SfsFile> lst)
        {
            BitStreamWriter bsw = new BitStreamWriter(Stream);

            FastWriter<Tag> fs = new FastWriter<Tag>(new TagConverter(), bsw);

            fs.StartNode(Tag.FileSystem);
            {
                // The count comes before the File nodes, so an empty list gives a FileSystem node
                // holding only FilesNum = 0.
                fs.CreateNode(Tag.FilesNum, lst.Count);                
                foreach (var f in lst)
                {
                    fs.StartNode(Tag.File);
                    fs.CreateNode(Tag.FileName, f.filename);
                    fs.CreateNode(Tag.FileAddress, f.address);
                    fs.CreateNode(Tag.FileSize, f.size);
                    fs.CloseNode();
                }
                fs.CloseNode();
            }
        }

        public void SerializeScheme(Logic logic)
        {

            BitStreamWriter bsw = new BitStreamWriter(Stream);

            FastWriter<Tag> fs = new FastWriter<Tag>(new TagConverter(), bsw);

            fs.StartNode(Tag.Scheme);
            {
                foreach (var ent in logic.EntityCollection)
                {
                    var desc = ent.Description as EntityDescription;

                    fs.StartNode(Tag.Entity);
                    fs.CreateNode(Tag.TypeId, desc.Id);
                    fs.CreateNode(Tag.Id, ent.Id);
                    fs.CreateNode(Tag.Name, ent["Name"].Parameter);

                    foreach (var prop in ent.Properties)
                    {
                        fs.StartNode(Tag.Property);
                        fs.CreateNode(Tag.Id, prop.Description.Id);
                        fs.CreateNode(Tag.Value, prop.Parameter);
                        fs.CloseNode();
                    }

                    // Every link is scanned for every entity, and each link ending at this entity
                    // becomes one Input node; for example, two links into entity 5 give two Input
                    // nodes inside its Entity node.
                    foreach (var link in logic.LinkCollection)
                    {                        
                        if (link.ToEntity.Id == ent.Id)
                        {
                            fs.StartNode(Tag.Input);
                            // Id is the receiving input on this entity; EntityId and OutputId name
                            // the source entity and its output.
                            fs.CreateNode(Tag.Id, link.ToEntityIdInput);
                            fs.CreateNode(Tag.EntityId, link.FromEntity.Id);
                            fs.CreateNode(Tag.OutputId, link.FromEntityIdOutput);                            
                            fs.CloseNode();
                        }                        
                    }

                    fs.CloseNode();
                }
                fs.CloseNode();
            }            
        }

        public void SerializeDeviceSettings(DeviceSettings device)
        {

            BitStreamWriter bsw = new BitStreamWriter(Stream);

            FastWriter<Tag> fs = new FastWriter<Tag>(new TagConverter(), bsw);

            fs.StartNode(Tag.Device);
            {
                foreach (var prop in device.Properties)
                {
                    fs.StartNode(Tag.Property);
                    {
                        fs.CreateNode(Tag.Id, prop.Description.Id);
                        fs.CreateNode(Tag.Value, prop.Parameter);
                    }
                    fs.CloseNode();
                }
                fs.CloseNode();
            }
        }

        /// <summary>
        /// Runs after the Property tag has been read: it opens that node, reads its children and
        /// closes it.
        /// </summary>
        private void DeserializeProperty(FastReader<Tag> fs, DeviceSettings device)
        {
            fs.OpenNode();
            {
                Tag tag = fs.ReadNode();
                // Value uses the most recent Id, so Id must come first; a Value that arrives
                // before any Id looks up id 0.
                UInt32 id = 0;

                // Unknown tags are skipped without reading their data, and the loop stops at
                // Tag.None (the reader's end of a node).
                while ((Tag.None != tag))
                {
                    switch (tag)
                    {
                        case Tag.Id: id = (UInt32)fs.ReadData(); break;
                        case Tag.Value:
                            {
                                // If the device has no property with this id, the value is not
                                // read and the setting stays unchanged.
                                var prop = device[id];
                                if (prop != null)
                                {
                                    prop.Parameter = fs.ReadData();
                                }
                                break;
                            }
                    }
                    tag = fs.ReadNode();
                }
            }

            fs.CloseNode();
        }

        public void DeserializeDeviceSettings(DeviceSettings device)
        {
            BitStreamReader bsw = new BitStreamReader(Stream);

            FastReader<Tag> fs = new FastReader<Tag>(new TagConverter(), bsw);

            Tag tag = fs.ReadNode();

            // Anything other than a Device node at the start leaves the device unchanged.
            if (tag == Tag.Device)
            {
                fs.OpenNode();
                tag = fs.ReadNode();

                while ((Tag.None != tag))
                {
                    // Children other than Property are passed over without being opened.
                    if (tag == Tag.Property)
                    {
                        DeserializeProperty(fs, device);
                    }

                    tag = fs.ReadNode();
                }
            }
        }
    }

}
