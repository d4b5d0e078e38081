/*
 * Checks how FunctionalTester loads and checks tests, reaching its hidden members by reflection.
 * __LoadTest saves a one-block project as a zip, writes an XML description with the same name next
 * to it in a throwaway temp folder, and builds the private nested TestInfo with 6 inputs and 4
 * outputs. DescriptionChecks changes one field of the description at a time against those limits.
 * OutputComparison sets a configuration and output buffers on a FunctionalTester through private
 * members. It feeds received text to output 0 with SetData, then calls the private
 * __CheckReception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using _151_MFC_Emulator;
using CALLEREX;
using Xunit;

namespace Emulator.Tests
{
    public class FunctionalTesterTests
    {
        /// <summary>
        /// TestInfo, its constructor and several FunctionalTester members are not public, so every
        /// reflection lookup here includes non-public instance members.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// echo.xml is read from this folder under the test output.
        /// </summary>
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <summary>
        /// A one-block scheme saved as a zipped project the way PhotoAnalyzer saves it.
        /// </summary>
        private static void __SaveProject(string file)
        {
            var profile = PhotoAnalyzerDrawing.MfcProfileSaverLoader.LoadProfileFromFile(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "last_profile_description.xml"));
            var logic = new Logic() { ProfileDescription = profile };
            // Adds one entity built from id 0 of the loaded profile, enough to make a non-empty
            // scheme.
            logic.AddEntity(logic.TryCreateEntity(0));
            PhotoAnalyzer.ProjectSaveLoad.SaveProject(file, PhotoAnalyzer.ProjectFileType.Zip, logic, new PhotoAnalyzerDrawing.ProjectData());
        }

        private static string __Description(int txPort, int delay, string txData, string rxPort)
        {
            // A null rxPort leaves out the Reception element entirely. That description expects
            // nothing, which DescriptionChecks counts as invalid.
            string rx = rxPort == null ? "" :
                $"<Reception><Info><PortID>{rxPort}</PortID><Message Type=\"Raw\">OK</Message></Info></Reception>";
            // One NMEA transmission with its port and delay, plus the optional raw reception of
            // "OK".
            return "<Tests><TestDescription Name=\"t\"><Transmission><Info>" +
                   $"<PortID>{txPort}</PortID><Delay>{delay}</Delay><Message Type=\"NMEA\">{txData}</Message>" +
                   $"</Info></Transmission>{rx}</TestDescription></Tests>";
        }

        /// <summary>
        /// A test is a project zip with a same-named description; the emulator had 6 inputs and 4
        /// outputs.
        /// </summary>
        private static object __LoadTest(string description)
        {
            // A GUID in "N" form (32 hex digits) keeps each load in its own folder.
            string dir = Path.Combine(Path.GetTempPath(), "emulator-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "case.mfc");
            __SaveProject(file);
            // ChangeExtension gives case.xml next to case.mfc.
            File.WriteAllText(Path.ChangeExtension(file, ".xml"), description);

            try
            {
                Type testInfo = typeof(FunctionalTester).GetNestedType("TestInfo", BindingFlags.NonPublic);
                // The array binds to the constructor's file, input count 6 and output count 4.
                return Activator.CreateInstance(testInfo, Any, null, new object[] { file, 6, 4 }, null);
            }
            finally
            {
                // The folder is gone once this returns, so the tests rely on TestInfo having read
                // both files in its constructor.
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Looks up the property by name, non-public ones included. The cast throws if the value is
        /// not a T.
        /// </summary>
        private static T __Get<T>(object obj, string property) => (T)obj.GetType().GetProperty(property, Any).GetValue(obj);

        /// <summary>
        /// With 6 inputs and 4 outputs, valid ports are 0..5 for sending and 0..3 for receiving.
        /// Delays from 0 to 9999 pass, and 10000 is rejected. For example, txPort 6 equals the
        /// input count and fails.
        /// </summary>
        [Theory]
        [InlineData(0, 0, "$A", "0", true)]
        [InlineData(5, 9999, "$A", "3", true)]
        [InlineData(6, 0, "$A", "0", false)]     // no such input
        [InlineData(-1, 0, "$A", "0", false)]
        [InlineData(0, 0, "$A", "4", false)]     // no such output
        [InlineData(0, 10000, "$A", "0", false)] // delay beyond the send window
        [InlineData(0, -1, "$A", "0", false)]
        [InlineData(0, 0, "", "0", false)]       // nothing to send
        [InlineData(0, 0, "$A", null, false)]    // nothing expected
        [InlineData(0, 0, "$A", "x", false)]     // not a description
        public void DescriptionChecks(int txPort, int delay, string txData, string rxPort, bool valid)
        {
            object test = __LoadTest(__Description(txPort, delay, txData, rxPort));

            Assert.NotNull(__Get<Logic>(test, "Logic"));
            // Logic is loaded even when the description is rejected; only the validity flag
            // differs.
            Assert.Equal(valid, __Get<bool>(test, "IsDescriptionValid"));
        }

        [Fact]
        public void Description_HexAndNmeaPrepared()
        {
            object test = __LoadTest(File.ReadAllText(Path.Combine(DataFolder, "echo.xml")));

            var subtests = __Get<List<FunctionalTester.TestDescription>>(test, "Description");
            // The NMEA message is stored with its checksum and CR LF appended.
            Assert.Equal("$HEHDT,123.40,T*2B\r\n", subtests[0].Transmission[0].Message.Data);
            // The hex message is turned into raw characters, the same way for sending and for
            // reception.
            Assert.Equal("\x01\x02\x7F" + "A", subtests[1].Transmission[0].Message.Data);
            Assert.Equal("\x01\x02\x7F" + "A", subtests[1].Reception[0].Message.Data);
            // The project goes to the device as one zipped file.
            Assert.Single(__Get<List<PhotoAnalyzer.SfsFile>>(test, "LogicFiles"));
        }

        // What arrived on output 0 ('|' splits the reads) against one expectation.
        [Theory]
        [InlineData("AB|C\r\n", 0, "ABC\r\n", true)]
        [InlineData("ABC\r\n", 0, "ABC\r\n", true)]
        [InlineData("ABC\r\nX", 0, "ABC\r\n", false)] // more than expected
        [InlineData("ABD\r\n", 0, "ABC\r\n", false)]
        [InlineData("", 0, "ABC\r\n", false)]         // nothing arrives
        [InlineData("X", 0, "", false)]               // silence expected
        [InlineData("X", 1, "", true)]                // silence on another port
        [InlineData("", 0, "", true)]
        public void OutputComparison(string received, int port, string expected, bool passed)
        {
            var tester = new FunctionalTester();
            var cfg = MfcConfiguration.DefaultConfiguration();
            cfg.InOut.Count = 2;
            // With InOut.Count set to 2, outputs 0 and 1 exist for the expectation's port.
            typeof(FunctionalTester).GetField("mMfcCfg", Any).SetValue(tester, cfg);
            // Makes one buffer per output before SetData writes into them.
            typeof(FunctionalTester).GetMethod("__CreateOutBuffers", Any).Invoke(tester, new object[] { 2 });

            // Empty parts are skipped, so "" feeds nothing. "AB|C\r\n" feeds two reads that must
            // join into one message.
            foreach (string part in received.Split('|').Where(p => p != string.Empty))
                tester.SetData(0, part);

            // One expectation on the given port. An empty expected string means the port must stay
            // silent.
            var expectations = new List<FunctionalTester.ReceptionInfo>() { new FunctionalTester.ReceptionInfo(port, expected, FunctionalTester.MessageType.Raw) };
            // Passes only on an exact match on the expected port: extra trailing data or nothing
            // at all fails. Data on output 0 does not fail a silence expected on port 1.
            Assert.Equal(passed, (bool)typeof(FunctionalTester).GetMethod("__CheckReception", Any).Invoke(tester, new object[] { expectations }));
        }
    }
}
