/*
 * Writes and reads byte-tagged node trees on a stream for a file update header, a file list, a
 * logic scheme and device settings. Each method wraps the stored stream in a new bit-stream writer
 * or reader, with a FastWriter or FastReader that maps tags to single bytes through TagConverter.
 * Writers nest nodes with StartNode and CloseNode and emit leaf values with CreateNode. The reader
 * walks children with ReadNode until it returns tag 0, and enters a child with OpenNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLEREX;

namespace CALLEREX.UniSerialization
{
    /// <summary>
    /// Tags travel as one byte each. CreateTagFromUint unboxes its argument as a byte, so it must
    /// receive a boxed byte or an InvalidCastException follows.
    /// </summary>
    class TagConverter : UniContainer.ITagConverter<Tag>
    {
        public int TagSize { get { return 1; } }
        public Tag CreateTagFromUint(object value)
        {
            return (Tag)((byte)value);
        }

        public object CreateUintFromTag(Tag tag)
        {
            return (byte)tag;
        }
    }

    public class UniContainerLogicSerializator
    {
        private System.IO.Stream Stream;
        static readonly UInt16 TagVersion = 1;

        public UniContainerLogicSerializator(System.IO.Stream stream)
        {
            this.Stream = stream;
        }

        /// <summary>
        /// Writes two top-level leaf nodes, name then size, with no enclosing node.
        /// </summary>
        public void SerializeFirmwareFileUpdate(string filename, int size)
        {
            UniContainer.BitStreamWriter stream = new UniContainer.BitStreamWriter(this.Stream);
            var node_writer = new UniContainer.FastWriter<Tag>(new TagConverter(), stream);
            node_writer.CreateNode(Tag.FileName, filename);
            node_writer.CreateNode(Tag.FileSize, (int)size);
        }

        /// <summary>
        /// Writes one FileSystem node holding the file count, followed by one File node per entry
        /// with its name, address and size.
        /// </summary>
        public void SerializeFs(List<PhotoAnalyzer.SfsFile> lst)
        {
            UniContainer.BitStreamWriter stream = new UniContainer.BitStreamWriter(this.Stream);
            var node_writer = new UniContainer.FastWriter<Tag>(new TagConverter(), stream);
            node_writer.StartNode(Tag.FileSystem);
            node_writer.CreateNode(Tag.FilesNum, lst.Count);
            foreach (PhotoAnalyzer.SfsFile sfsFile in lst)
            {
                node_writer.StartNode(Tag.File);
                node_writer.CreateNode(Tag.FileName, sfsFile.filename);
                node_writer.CreateNode(Tag.FileAddress, sfsFile.address);
                node_writer.CreateNode(Tag.FileSize, sfsFile.size);
                node_writer.CloseNode();
            }
            node_writer.CloseNode();
        }

        /// <summary>
        /// Each entity node holds its type Id, its own Id, its name and one Property node per list
        /// property. It also holds one Input node per link ending at this entity, so links are
        /// stored only on the receiving side. Every entity scans all links, so the work grows as
        /// entities times links.
        /// </summary>
        public void SerializeScheme(Logic logic)
        {
            UniContainer.BitStreamWriter stream = new UniContainer.BitStreamWriter(this.Stream);
            var node_writer = new UniContainer.FastWriter<Tag>(new TagConverter(), stream);
            node_writer.StartNode(Tag.Scheme);

            foreach (var entity in logic.EntityCollection)
            {
                var ent_desc = entity.Description as CALLEREX.Description.EntityDescription;
                node_writer.StartNode(Tag.Entity);
                node_writer.CreateNode(Tag.TypeId, ent_desc.Id);
                node_writer.CreateNode(Tag.Id, entity.Id);
                // Uses the string indexer, so this is the separate Name property, which the
                // Properties loop below does not write.
                node_writer.CreateNode(Tag.Name, entity["Name"].Parameter);

                foreach (var prop in entity.Properties)
                {
                    node_writer.StartNode(Tag.Property);
                    node_writer.CreateNode(Tag.Id, prop.Description.Id);
                    node_writer.CreateNode(Tag.Value, prop.Parameter);
                    node_writer.CloseNode();
                }

                foreach (var link in logic.LinkCollection)
                {
                    // Matched by entity Id rather than by reference.
                    if (link.ToEntity.Id == entity.Id)
                    {
                        node_writer.StartNode(Tag.Input);

                        node_writer.CreateNode(Tag.Id, link.ToEntityIdInput);

                        node_writer.CreateNode(Tag.EntityId, link.FromEntity.Id);
                        node_writer.CreateNode(Tag.OutputId, link.FromEntityIdOutput);

                        node_writer.CloseNode();
                    }
                }
                node_writer.CloseNode();
            }
            node_writer.CloseNode();
        }

        /// <summary>
        /// Uses the same Property layout as a scheme entity, under a single Device node.
        /// </summary>
        public void SerializeDeviceSettings(DeviceSettings device)
        {
            UniContainer.BitStreamWriter stream = new UniContainer.BitStreamWriter(this.Stream);
            var node_writer = new UniContainer.FastWriter<Tag>(new TagConverter(), stream);
            node_writer.StartNode(Tag.Device);

            foreach (var prop in device.Properties)
            {
                node_writer.StartNode(Tag.Property);
                node_writer.CreateNode(Tag.Id, prop.Description.Id);
                node_writer.CreateNode(Tag.Value, prop.Parameter);
                node_writer.CloseNode();
            }

            node_writer.CloseNode();
        }

        /// <summary>
        /// Reads one Property node's children. Id must come before Value: property_id starts at 0,
        /// so a Value seen first goes to the property with id 0. Ids the device lacks leave nothing
        /// set, and other tags are ignored.
        /// </summary>
        void DeserializeProperty(UniContainer.FastReader<Tag> fs, DeviceSettings device)
        {
            fs.OpenNode();
            Tag curTag = fs.ReadNode();
            UInt32 property_id = 0;
            while (curTag != 0)
            {
                if (curTag == Tag.Id)
                    property_id = (uint)fs.ReadData();
                if (curTag == Tag.Value)
                {
                    var prop = device[property_id];
                    if (prop != null)
                        prop.Parameter = fs.ReadData();
                }
                curTag = fs.ReadNode();
            }
            fs.CloseNode();
        }

        /// <summary>
        /// Expects a Device node first; otherwise it returns without changing the device.
        /// Properties absent from the stream keep their current values.
        /// </summary>
        public void DeserializeDeviceSettings(DeviceSettings device)
        {
            UniContainer.BitStreamReader stream = new UniContainer.BitStreamReader(this.Stream);
            var node_reader = new UniContainer.FastReader<Tag>(new TagConverter(), stream);

            Tag curTag = node_reader.ReadNode();
            if (curTag == Tag.Device)
            {
                node_reader.OpenNode();

                curTag = node_reader.ReadNode();
                while (curTag != 0)
                {
                    if (curTag == Tag.Property)
                    {
                        DeserializeProperty(node_reader, device);
                    }
                    curTag = node_reader.ReadNode();
                }
            }

        }
    }
}
