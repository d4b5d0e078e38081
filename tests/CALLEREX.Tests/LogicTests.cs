/*
 * Exercises profile and scheme serialization through MfcProfileSaverLoader and Serializer, and the
 * Logic model's rules for creating, cloning, linking and numbering entities. A hand-built profile
 * is saved to a temporary file and read back, so later tests work on the object graph a caller
 * gets from disk. Schemes are built through Logic, written out by both the file path and the
 * in-memory XML path, and compared with the original as text lines. Small inline scheme fragments
 * check rejection of unknown descriptions, links to missing entities and id counters after a load,
 * and a theory checks the deserializer's error messages for malformed XML.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using CALLEREX;
using CALLEREX.Description;
using CALLEREX.Serialization;
using PhotoAnalyzerDrawing;
using Xunit;

namespace CALLEREX.Tests
{
    public class LogicTests
    {
        // A profile as the device hands it out: a category, an enum and a bitfield type, two entity types and a device property.
        static ProfileDescription BuildProfile()
        {
            var p = new ProfileDescription { Version = new CallerexVersion(1, 2, 3) };
            var cat = new CategoryType { Id = 1, Name = "Filters", Color = Color.Red };
            var mode = new EnumType { Id = 1, Name = "Mode", DataType = DataType.u8 };
            mode.Options.Add(new EnumOption { Name = "Off", Value = (byte)0 });
            mode.Options.Add(new EnumOption { Name = "On", Value = (byte)1 });
            mode.Options.Add(new EnumOption { Name = "Auto", Value = (byte)2 });
            var flags = new BitFieldType { Id = 1, Name = "Flags", DataType = DataType.u16 };
            flags.Bits.Add(new BitFieldOption { BitIndex = 3, Name = "B" });
            p.CategoryTypes.Add(cat);
            p.EnumTypes.Add(mode);
            p.BitFieldTypes.Add(flags);

            var color = new EntityDescription { Id = 10, Name = "Color", CategoryType = cat };
            color.Inputs.Add(new InputDescription { Id = 0, Name = "In" });
            color.Outputs.Add(new OutputDescription { Id = 0, Name = "Out" });
            color.Outputs.Add(new OutputDescription { Id = 1, Name = "Aux" });
            // Threshold defaults to 15 within 10..20. SchemeRoundTrip writes 25 to it and expects
            // 20 back, so Max is the bound a set value is held to.
            color.Properties.Add(new ValuePropertyDescription { Id = 1, Name = "Threshold", DataType = DataType.u8, DefaultValue = (byte)15, Min = (byte)10, Max = (byte)20 });
            color.Properties.Add(new EnumPropertyDescription { Id = 2, Name = "Mode", EnumType = mode, DefaultValue = (byte)1 });
            // Default 8 is 1 << 3, the one bit defined by the Flags type at BitIndex 3.
            color.Properties.Add(new BitFieldDescription { Id = 3, Name = "Flags", BitFieldType = flags, DefaultValue = (ushort)8 });
            color.Properties.Add(new ValuePropertyDescription { Id = 4, Name = "Gain", DataType = DataType.f32, DefaultValue = 1.5f, Min = 0f, Max = 10f });
            // Sink has no category and no outputs. As the second entity type it is palette
            // position 1 for TryCreateEntity.
            var sink = new EntityDescription { Id = 20, Name = "Sink" };
            sink.Inputs.Add(new InputDescription { Id = 0, Name = "In" });
            sink.Properties.Add(new ValuePropertyDescription { Id = 1, Name = "Label", DataType = DataType.str, DefaultValue = "none" });
            p.EntityTypes.Add(color);
            p.EntityTypes.Add(sink);
            p.DeviceDescription.Properties.Add(new ValuePropertyDescription { Id = 1, Name = "Port", DataType = DataType.u16, DefaultValue = (ushort)80 });
            return p;
        }

        // Saved and read back the way ProjectSaveLoad.LoadProject does.
        static ProfileDescription SavedAndLoadedProfile()
        {
            // The temporary file is deleted in finally, even when the save or the load throws.
            string file = Path.GetTempFileName();
            try
            {
                MfcProfileSaverLoader.SaveProfileToFile(file, BuildProfile());
                // The loaded profile is returned, not the built one, so CategoryType, EnumType and
                // BitFieldType references point into the loaded lists, as ProfileRoundTrip checks
                // with Assert.Same.
                return MfcProfileSaverLoader.LoadProfileFromFile(file);
            }
            finally { File.Delete(file); }
        }

        /// <summary>
        /// Wraps the fragment in a Scheme root, so tests only write the Entities and Links
        /// elements.
        /// </summary>
        static XmlDocument Scheme(string body)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Scheme>" + body + "</Scheme>");
            return doc;
        }

        [Fact]
        public void ProfileRoundTrip()
        {
            ProfileDescription saved = BuildProfile();
            ProfileDescription loaded = SavedAndLoadedProfile();

            // Comparing the serialized text of both profiles makes any field lost or changed on
            // the round trip show up as a string difference. The asserts below pin single values
            // and object identity.
            Assert.Equal(Serializer.SerializeObject(saved).ToString(), Serializer.SerializeObject(loaded).ToString());
            Assert.Equal(new Version(1, 2, 3), loaded.Version.ToVersion());
            EntityDescription color = loaded.getEntityDescription(10);
            // Same, not Equal: the entity's category must be the very instance held in the
            // profile's CategoryTypes, not a copy.
            Assert.Same(loaded.CategoryTypes[0], color.CategoryType);
            Assert.Equal(Color.Red.ToArgb(), color.CategoryType.Color.ToArgb());
            Assert.Equal(new[] { "In" }, color.Inputs.Select(x => x.Name));
            Assert.Equal(new[] { "Out", "Aux" }, color.Outputs.Select(x => x.Name));
            var threshold = Assert.IsType<ValuePropertyDescription>(color.Properties[0]);
            Assert.Equal(DataType.u8, threshold.DataType);
            Assert.Equal((byte)15, threshold.DefaultValue);
            Assert.Equal((byte)20, threshold.Max);
            var mode = Assert.IsType<EnumPropertyDescription>(color.Properties[1]);
            Assert.Same(loaded.EnumTypes[0], mode.EnumType);
            Assert.Equal((byte)2, mode.EnumType.Options[2].Value);
            var flags = Assert.IsType<BitFieldDescription>(color.Properties[2]);
            Assert.Same(loaded.BitFieldTypes[0], flags.BitFieldType);
            Assert.Equal(3, flags.BitFieldType.Bits[0].BitIndex);
            // The expected value is a boxed float 1.5f, so a value that came back as another
            // numeric type would not compare equal.
            Assert.Equal(1.5f, color.Properties[3].DefaultValue);
            Assert.Equal((ushort)80, loaded.DeviceDescription.Properties[0].DefaultValue);

            // fMain reads last_profile_description.xml through LoadFromStream.
            using (var ms = new MemoryStream())
            {
                Serializer.SerializeObject(saved).Save(ms);
                // Rewinds the stream so LoadFromStream reads from the start of what was just
                // written.
                ms.Position = 0;
                Assert.Equal(Serializer.SerializeObject(saved).ToString(), Serializer.SerializeObject(MfcProfileSaverLoader.LoadFromStream(ms)).ToString());
            }
        }

        [Fact]
        public void SchemeRoundTrip()
        {
            // Uses the loaded profile, so the descriptions are those a project load would see.
            var logic = new Logic { ProfileDescription = SavedAndLoadedProfile() };
            // Palette drops (cDrawingToolEntity): entity by palette position.
            Entity a = logic.AddEntity(logic.TryCreateEntity(0));
            Entity b = logic.AddEntity(logic.TryCreateEntity(0));
            Entity sink = logic.AddEntity(logic.TryCreateEntity(1));
            // Names are the type name plus a per-type counter: two Colors give Color0 and Color1,
            // and the first Sink gives Sink0.
            Assert.Equal(new[] { "Color0", "Color1", "Sink0" }, logic.EntityCollection.Select(e => (string)e.Name.Parameter));
            a["Threshold"].Parameter = (byte)25;
            // 25 is above Max 20 and reads back as 20.
            Assert.Equal((byte)20, a["Threshold"].Parameter);
            ((EnumProperty)a["Mode"]).Index = 2;
            a["Gain"].Parameter = 2.5f;
            sink["Label"].Parameter = "end";

            // BlockConnect tool: an empty link filled in, then added.
            Link l1 = logic.TryCreateEmptyLink();
            // Connects a's output 1 (Aux) to sink's input 0.
            l1.FromEntity = a; l1.FromEntityIdOutput = 1; l1.ToEntity = sink; l1.ToEntityIdInput = 0;
            logic.AddLink(l1);
            // Arguments: link id 7, from b output 0, to sink input 0. This link is removed again
            // below, together with b.
            Link l2 = logic.AddLink(logic.TryCreateLink(7, b.Id, 0, sink.Id, 0));

            // Paste (fMain.__PasteDrawingBlocks): clone, new id, copy values.
            Entity c = logic.CloneEntity(a);
            // The clone needs its own id before it is added; the test expects 3 for it.
            c.Id = logic.AcquireNewEntityId();
            c["Name"].Parameter = a["Name"].Parameter + " (copy)";
            // Values are copied by position, which relies on clone and original listing their
            // properties in the same order. Enum properties are copied through Index, the others
            // through Parameter.
            for (int i = 0; i < c.Properties.Count; ++i)
            {
                if (c.Properties[i] is EnumProperty) ((EnumProperty)c.Properties[i]).Index = ((EnumProperty)a.Properties[i]).Index;
                else c.Properties[i].Parameter = a.Properties[i].Parameter;
            }
            logic.AddEntity(c);
            Assert.Equal(3, c.Id);
            // With l2 and b removed, exactly one link (a to sink) must come back from each reload,
            // which the loop below checks with Assert.Single.
            logic.RemoveLink(l2);
            logic.RemoveEntity(b);

            // Project file path (SaveLogic / TryInitLogic) and undo path (SaveLogicToXml / GetLogicFromXmlByProfile).
            string file = Path.GetTempFileName();
            Logic fromFile;
            try
            {
                // The stream is disposed before TryInitLogic opens the same path.
                using (var fs = File.Create(file)) MfcProfileSaverLoader.SaveLogic(fs, logic);
                fromFile = MfcProfileSaverLoader.TryInitLogic(file, logic.ProfileDescription);
            }
            finally { File.Delete(file); }
            // The undo path goes through an XmlDocument in memory and never touches a file.
            Logic fromXml = MfcProfileSaverLoader.GetLogicFromXmlByProfile(MfcProfileSaverLoader.SaveLogicToXml(logic), logic.ProfileDescription);

            foreach (Logic back in new[] { fromFile, fromXml })
            {
                // Describe covers ids, description ids, names, every property value with its
                // runtime type name, and both ends of every link, so a value that changes type
                // also differs.
                Assert.Equal(Describe(logic), Describe(back));
                Assert.Equal(2, ((EnumProperty)back.Entity(c.Id)["Mode"]).Index);
                Assert.Equal(2.5f, back.Entity(c.Id)["Gain"].Parameter);
                Link l = Assert.Single(back.LinkCollection);
                // Link ends must resolve to the entity objects of the reloaded logic.
                Assert.Same(back.Entity(a.Id), l.FromEntity);
                Assert.Same(back.Entity(sink.Id), l.ToEntity);
            }
        }

        /// <summary>
        /// The ?. operators let a link with a missing end, or a null parameter, still be described;
        /// these print as empty text.
        /// </summary>
        static string[] Describe(Logic logic)
        {
            return logic.EntityCollection.Select(e => e.Id + " " + ((EntityDescription)e.Description).Id + " " + e.Name.Parameter + ": "
                    + string.Join(", ", e.Properties.Select(p => p.Description.Id + "=" + p.Parameter + "/" + p.Parameter?.GetType().Name)))
                .Concat(logic.LinkCollection.Select(l => "link " + l.Id + " " + l.FromEntity?.Id + "." + l.FromEntityIdOutput + " -> " + l.ToEntity?.Id + "." + l.ToEntityIdInput))
                .ToArray();
        }

        [Fact]
        public void UnknownEntityDescriptionIsRejected()
        {
            var logic = new Logic { ProfileDescription = BuildProfile() };
            Assert.ThrowsAny<Exception>(() => logic.TryCreateEntity(0, 99));
            // The profile has two entity types, so palette position 2 is out of range.
            Assert.ThrowsAny<Exception>(() => logic.TryCreateEntity(2));
            // DescId 99 matches no entity type in the profile.
            Assert.ThrowsAny<Exception>(() => MfcProfileSaverLoader.GetLogicFromXmlByProfile(
                Scheme("<Entities><Entity Id='1' DescId='99' Name='X' /></Entities>"), logic.ProfileDescription));
            Entity foreign = new Entity(new EntityDescription { Id = 99 });
            // An entity whose description does not come from this profile is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => logic.CloneEntity(foreign));
        }

        [Fact]
        public void LinkToMissingEntityHasNoEnd()
        {
            // The link points to entity 9, which does not exist. The load keeps the link with
            // FromEntity resolved and ToEntity left null instead of failing.
            Logic logic = MfcProfileSaverLoader.GetLogicFromXmlByProfile(Scheme(
                "<Entities><Entity Id='1' DescId='20' Name='S' /></Entities>"
                + "<Links><Link LinkId='2' FromEntity='1' FromEntityOutput='0' ToEntity='9' ToEntityInput='0' /></Links>"), BuildProfile());
            Link l = Assert.Single(logic.LinkCollection);
            Assert.Same(logic.Entity(1), l.FromEntity);
            Assert.Null(l.ToEntity);
        }

        [Fact]
        public void IdCountersStayAboveLoadedIds()
        {
            Logic logic = MfcProfileSaverLoader.GetLogicFromXmlByProfile(Scheme(
                "<Entities><Entity Id='7' DescId='20' Name='S7' /><Entity Id='5' DescId='10' Name='C5' /></Entities>"
                + "<Links><Link LinkId='4' FromEntity='5' FromEntityOutput='0' ToEntity='7' ToEntityInput='0' /></Links>"), BuildProfile());
            // Counters start above the highest loaded ids, not at the count of items. With entity
            // ids 5 and 7 the next entity gets 9 and a later AcquireNewEntityId gives 10; with
            // link id 4 the next empty link gets 5.
            Assert.Equal(9, logic.TryCreateEntity(1).Id);
            Assert.Equal(10, logic.AcquireNewEntityId());
            Assert.Equal(5, logic.TryCreateEmptyLink().Id);
        }

        /// <summary>
        /// Each row pairs a fragment with text expected in the innermost exception: an unknown
        /// element, a category or enum type id that is not defined, and a repeated child element.
        /// </summary>
        [Theory]
        [InlineData("<Nothing />", "no associated type")]
        [InlineData("<EntityType><Id>1</Id><Category>5</Category></EntityType>", "object with id \"5\" not found")]
        [InlineData("<EnumProperty><EnumType>2</EnumType></EnumProperty>", "object with id \"2\" not found")]
        [InlineData("<Profile><Version><Version /><Version /></Version></Profile>", "Node content duplicated")]
        public void SerializerRejectsBadXml(string xml, string message)
        {
            // The message is matched on the innermost exception, because the error may come back
            // wrapped.
            var e = Assert.ThrowsAny<Exception>(() => Serializer.DeserializeObject(XElement.Parse(xml), new SerializerDependecyResolver()));
            while (e.InnerException != null) e = e.InnerException;
            Assert.Contains(message, e.Message);
        }
    }
}
