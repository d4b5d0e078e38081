/*
 * Runs functional tests of the emulator on a background thread. Each zipped project in a folder is
 * paired with an XML description of subtests, loaded and validated, then uploaded through
 * MfcInterconnector, and a success message from it signals the upload. Each subtest runs twice,
 * once sending each message whole and once character by character. Each run sends timed messages
 * to input ports through OnTransferEvent and collects what the emulator writes back through
 * SetData in one buffer per output port. Those buffers are then compared with the expected output,
 * and all progress goes to OnMessageEvent, ending with a summary report and OnTestDoneEvent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using PhotoAnalyzer;

namespace _151_MFC_Emulator
{
    public class FunctionalTester
    {
        private static readonly string SuccessfulDownloadMessage = "Scheme was loaded successfully";
        private static readonly int TestUploadingTimeout_ms = 1000;
        private static readonly int DataWaitingTimeout_ms = 250;
        private static readonly int DelayBeforeCheckingWhenNoDataRequired_ms = 250;
        private static readonly string RowDelimiterStr = "\t=====================================================";

        private class HexConverter
        {
            private static readonly char Delimiter = '-';

            public static byte[] ToByteArray(string str)
            {
                List<byte> l = new List<byte>();
                // Spaces are treated like '-' and trailing delimiters are dropped, so "0A 1b-FF "
                // gives "0A-1b-FF" and then the bytes 0x0A, 0x1B, 0xFF. A doubled separator leaves
                // an empty piece, which the check below skips. A piece that is not valid hex or
                // exceeds FF makes Convert.ToByte throw.
                string[] arr = str.Replace(' ', Delimiter).TrimEnd(Delimiter).Split(Delimiter);
                foreach (string el in arr)
                {
                    if (el != string.Empty)
                        l.Add(Convert.ToByte(el, 16));
                }

                return l.ToArray();
            }
        }

        /// <summary>
        /// Accumulates the text written to one output port; SetData runs on the caller's thread
        /// while the test thread reads, so every access takes mCS.
        /// </summary>
        private class Buffer
        {
            private object mCS = new object();
            private List<byte> mData = new List<byte>();
            private AutoResetEvent mEv = new AutoResetEvent(false);

            public Buffer()
            { }

            ~Buffer()
            {
                try
                {
                    mEv?.Dispose();
                }
                catch(Exception) { }
            }

            public void Add(string data)
            {
                lock(mCS)
                    mData.AddRange(Encoder.Default.GetBytes(data));
            }

            public void Clear()
            {
                lock (mCS)
                    mData.Clear();
            }

            /// <summary>
            /// Returns a byte count, which __WaitForData compares with the length of the expected
            /// string.
            /// </summary>
            public int Count()
            {
                lock(mCS)
                    return mData.Count;
            }

            public override string ToString()
            {
                lock (mCS)
                    return Encoder.Default.GetString(mData.ToArray());
            }
        }

        public enum MessageType
        {
            NMEA,
            Raw
        }

        /// <summary>
        /// Serialized as an element whose IsHex and Type are attributes and whose text is the
        /// payload; IsHex payloads are converted to raw text by TestInfo.__PrepareData.
        /// </summary>
        public class Message
        {
            [XmlAttribute("IsHex")]
            public bool IsHex { get; set; }
            [XmlAttribute("Type")]
            public MessageType Type { get; set; }
            [XmlText]
            public string Data { get; set; }

            public Message() : this(string.Empty, MessageType.NMEA, false)
            { }

            public Message(string data, MessageType type, bool isHex)
            {
                Data = data;
                Type = type;
                IsHex = isHex;
            }
        }

        /// <summary>
        /// One timed write to an emulator input port; Delay is counted in milliseconds from the
        /// start of the subtest.
        /// </summary>
        public class TransmissionInfo
        {
            public static readonly int MaxDelay_ms = 10000;

            public int PortID { get; set; }
            public int Delay { get; set; }
            public Message Message { get; set; }

            public TransmissionInfo() : this(0, 0, string.Empty, MessageType.NMEA, false)
            { }

            public TransmissionInfo(int portID, int delay, string data, MessageType messageType, bool isHex = false)
            {
                PortID = portID;
                Delay = delay;
                Message = new Message(data, messageType, isHex);
            }

            /// <summary>
            /// Port must lie in [0, maxPorts), delay in [0, MaxDelay_ms) and data must be
            /// non-empty; with maxPorts = 4, a PortID of 4 or a Delay of 10000 is rejected.
            /// </summary>
            public bool IsValid(int maxPorts)
            {
                return (PortID >= 0 && PortID < maxPorts) && (Delay >= 0 && Delay < MaxDelay_ms) && (Message != null && Message.Data != null && Message.Data != string.Empty); 
            }
        }

        /// <summary>
        /// Expected content of one output port; an empty Data means the port must produce nothing
        /// during the subtest.
        /// </summary>
        public class ReceptionInfo
        {
            public int PortID { get; set; }
            public Message Message { get; set; }

            public ReceptionInfo() : this(0, string.Empty, MessageType.NMEA, false)
            { }

            public ReceptionInfo(int portID, string data, MessageType messageType, bool isHex = false)
            {
                PortID = portID;
                Message = new Message(data, messageType, isHex);
            }

            public bool IsEmpty()
            {
                return Message == null || Message.Data == null || Message.Data == string.Empty;
            }

            /// <summary>
            /// Only the port range is checked, because empty data is a valid expectation of
            /// silence.
            /// </summary>
            public bool IsValid(int maxPorts)
            {
                return PortID >= 0 && PortID < maxPorts;
            }
        }

        /// <summary>
        /// One subtest: the Transmission list is sent, then the Reception list is checked.
        /// </summary>
        public class TestDescription
        {
            [XmlAttribute("Name")]
            public string Name { get; set; }
            [XmlArray("Transmission")]
            [XmlArrayItem("Info")]
            public List<TransmissionInfo> Transmission { get; set; }
            [XmlArray("Reception")]
            [XmlArrayItem("Info")]
            public List<ReceptionInfo> Reception { get; set; }

            public TestDescription()
            { }
        }

        /// <summary>
        /// Loads one test in its constructor; when any step fails the properties stay at their
        /// defaults, and __ProcessTest reports the first failed check as a skip.
        /// </summary>
        private class TestInfo
        {
            private static readonly string UnknownName = "unknown";
            private static readonly string XmlRoot = "Tests";

            public string Name { get; private set; } = UnknownName;
            public string DescriptionName { get; private set; } = UnknownName;
            public bool FileExists { get; private set; }
            public bool DescriptionExists { get; private set; }
            public List<PhotoAnalyzer.SfsFile> LogicFiles { get; private set; }
            public CALLEREX.Logic Logic { get; private set; }
            public CALLEREX.Description.ProfileDescription Profile { get; private set; }
            public List<TestDescription> Description { get; private set; }
            public bool IsDescriptionValid { get; private set; }

            /// <summary>
            /// A null name leaves every flag false and both names "unknown".
            /// </summary>
            public TestInfo(string testFilename, int maxInputPorts, int maxOutputPorts)
            {
                if (testFilename == null)
                    return;

                Name = testFilename;
                // The description file sits beside the project and differs only in extension.
                DescriptionName = Path.ChangeExtension(Name, Constants.FileExt.TestDescription);

                FileExists = File.Exists(testFilename);
                DescriptionExists = File.Exists(DescriptionName);

                if (FileExists && DescriptionExists)
                {
                    __LoadProjectAsZip(Name, out CALLEREX.Logic logic, out CALLEREX.Description.ProfileDescription projectProfile);
                    Logic = logic;
                    Profile = projectProfile;

                    List<PhotoAnalyzer.SfsFile> logicFiles = new List<PhotoAnalyzer.SfsFile>();
                    // The list filled here is what __ProcessTest later passes to UploadProject
                    // along with Logic.
                    PhotoAnalyzer.ProjectSaveLoad.SaveProjectToString(Name, logic, logicFiles, true);
                    LogicFiles = logicFiles;

                    // If deserialization fails, IsDescriptionValid stays false and the test is
                    // skipped.
                    if (__TryDeserialize())
                    {
                        IsDescriptionValid = __ValidateDescription(maxInputPorts, maxOutputPorts);

                        if (IsDescriptionValid)
                            __PrepareData();
                        else
                            Description = null;
                    }
                }
            }

            /// <summary>
            /// Hex text becomes bytes, and the bytes become a string through Encoder.Default; any
            /// parse error yields false with an empty result.
            /// </summary>
            private bool __PrepareRawData(string sourceData, out string resultData)
            {
                resultData = string.Empty;

                try
                {
                    resultData = Encoder.Default.GetString(HexConverter.ToByteArray(sourceData));
                    return true;
                }
                catch(Exception) { }

                return false;
            }

            /// <summary>
            /// Hex decoding runs before the NMEA line ending is appended, so the ending is never
            /// parsed as hex. Empty reception entries are left untouched so that they still mean
            /// "no output".
            /// </summary>
            private bool __PrepareData()
            {
                foreach (TestDescription el in Description)
                {
                    foreach (TransmissionInfo trInfo in el.Transmission)
                    {
                        if (trInfo.Message.IsHex)
                        {
                            string data = string.Empty;
                            if (!__PrepareRawData(trInfo.Message.Data, out data))
                                return false;
                            trInfo.Message.Data = data;
                        }

                        if (trInfo.Message.Type == MessageType.NMEA)
                            trInfo.Message.Data += Encoder.NmeaNewLine;
                    }

                    foreach (ReceptionInfo recInfo in el.Reception)
                    {
                        if (!recInfo.IsEmpty())
                        {
                            if (recInfo.Message.IsHex)
                            {
                                string data = string.Empty;
                                if (!__PrepareRawData(recInfo.Message.Data, out data))
                                    return false;
                                recInfo.Message.Data = data;
                            }

                            if (recInfo.Message.Type == MessageType.NMEA)
                                recInfo.Message.Data += Encoder.NmeaNewLine;
                        }
                    }
                }

                return true;
            }

            private bool __TrySerialize()
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(List<TestDescription>), new XmlRootAttribute(XmlRoot));
                    using (FileStream fs = new FileStream(DescriptionName, FileMode.Create))
                        xs.Serialize(fs, Description);
                }
                catch (Exception) { return false; }

                return true;
            }

            /// <summary>
            /// The root element is named "Tests". A missing or malformed file returns false; a root
            /// of another type gives a null Description, which validation rejects.
            /// </summary>
            private bool __TryDeserialize()
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(List<TestDescription>), new XmlRootAttribute(XmlRoot));
                    using (FileStream fs = new FileStream(DescriptionName, FileMode.Open))
                        Description = xs.Deserialize(fs) as List<TestDescription>;
                }
                catch (Exception) { return false; }

                return true;
            }

            /// <summary>
            /// Each subtest needs at least one transmission and one reception entry. Transmission
            /// ports are checked against the input count and reception ports against the output
            /// count.
            /// </summary>
            private bool __ValidateDescription(int maxInputPorts, int maxOutputPorts)
            {
                if (Description == null || Description.Count == 0)
                    return false;

                foreach (TestDescription el in Description)
                {
                    if (el.Transmission == null || el.Transmission.Count == 0)
                        return false;

                    if (el.Reception == null || el.Reception.Count == 0)
                        return false;

                    foreach (TransmissionInfo tr in el.Transmission)
                    {
                        if (!tr.IsValid(maxInputPorts))
                            return false;
                    }

                    foreach (ReceptionInfo rec in el.Reception)
                    {
                        if (!rec.IsValid(maxOutputPorts))
                            return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// The zip is extracted into a fresh GUID-named temp folder, and the project file
            /// inside is the one named after the zip's base name with the ProjectSimple extension.
            /// </summary>
            private static void __LoadProjectAsZip(string filename, out CALLEREX.Logic logic, out CALLEREX.Description.ProfileDescription projectProfile)
            {
                logic = null;
                projectProfile = null;

                string tmpDir = null;
                // Up to three GUID paths are tried; ExtractToDirectory creates the chosen folder.
                for (int c = 0; c < 3; c++)
                {
                    string tmpFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                    if (!Directory.Exists(tmpFolder) && !File.Exists(tmpFolder))
                    {
                        tmpDir = tmpFolder;
                        break;
                    }
                }
                if (tmpDir == null)
                    throw new InvalidOperationException("Cannot create a temporary folder!");

                System.IO.Compression.ZipFile.ExtractToDirectory(filename, tmpDir);
                PhotoAnalyzer.ProjectSaveLoad.LoadProject(Path.Combine(tmpDir, Path.GetFileNameWithoutExtension(filename) + Constants.FileExt.ProjectSimple), out logic, out projectProfile);
                Directory.Delete(tmpDir, true);
            }
        }

        /// <summary>
        /// The bool returned by TransferHandler is not read; __Send only invokes it.
        /// </summary>
        public delegate bool TransferHandler(int portID, string message);
        public delegate void MessageHandler(string result);
        public delegate void TestDoneHandler();
        public event TransferHandler OnTransferEvent;
        public event MessageHandler OnMessageEvent;
        public event TestDoneHandler OnTestDoneEvent;

        private object mCS = new object();
        private bool mStarted;
        /// <summary>
        /// Written by Stop on the caller's thread and polled by the test thread between tests and
        /// runs, hence volatile.
        /// </summary>
        private volatile bool mStopPending;
        private string mTestFolder = string.Empty;
        private MfcConfiguration mMfcCfg = MfcConfiguration.DefaultConfiguration();
        private Buffer[] mOutBuffers;
        private List<TestInfo> mTests = new List<TestInfo>();
        private Thread mThr;
        /// <summary>
        /// Set by __OnInterconnectorMessage when the upload succeeds and awaited by __ProcessTest.
        /// </summary>
        private AutoResetEvent mTestUploadedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Reused only by the test thread to build the summary report.
        /// </summary>
        private System.Text.StringBuilder mSB = new System.Text.StringBuilder(2048);

        public FunctionalTester()
        {
            // Every interconnector message is forwarded, including those unrelated to testing.
            MfcInterconnector.Instance().MessageEvent += __OnInterconnectorMessage;
        }

        ~FunctionalTester()
        {
            try
            {
                mTestUploadedEvent?.Dispose();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true without restarting if a run is active. Buffers, configuration and folder
        /// are all set before the thread starts, so the worker and SetData see them. Any exception
        /// leaves mStarted false and returns false.
        /// </summary>
        public bool Start(string testFolder, MfcConfiguration mfcCfg)
        {
            lock (mCS)
            {
                if (mStarted)
                    return true;

                try
                {
                    __CreateOutBuffers(mfcCfg.TotalOutputs);
                    mThr = new Thread(__EntryPoint);
                    mThr.IsBackground = true;
                    mMfcCfg = mfcCfg;
                    mTestFolder = testFolder;
                    mThr.Start();
                    mStarted = true;
                    return true;
                }
                catch (Exception) { return false; }
            }
        }

        /// <summary>
        /// Blocks until the test thread ends. The thread checks mStopPending between tests and
        /// subtests and ends early.
        /// </summary>
        public void Stop()
        {
            lock (mCS)
            {
                if (!mStarted)
                    return;

                // The worker's __Reset does not take mCS, so joining while holding the lock does
                // not wait on it.
                mStopPending = true;
                mThr.Join();
            }
        }

        /// <summary>
        /// Called with the emulator's output; only the upper bound of the port is checked before
        /// the text is appended to that port's buffer.
        /// </summary>
        public void SetData(int outputPortID, string message)
        {
            if (outputPortID < mMfcCfg.TotalOutputs)
                mOutBuffers[outputPortID].Add(message);
        }

        private void __CreateOutBuffers(int count)
        {
            mOutBuffers = new Buffer[count];
            for (int c = 0; c < count; c++)
                mOutBuffers[c] = new Buffer();
        }

        /// <summary>
        /// Exceptions are swallowed, for example when no buffers have been created yet.
        /// </summary>
        private void __ClearOutBuffers()
        {
            try
            {
                foreach (Buffer el in mOutBuffers)
                    el.Clear();
            }
            catch (Exception) { }
        }

        private void __OnInterconnectorMessage(MfcInterconnector.Transaction transaction, string message)
        {
            OnMessageEvent?.Invoke(message);

            // Only an exact match of the success text counts as a finished upload.
            if (message == SuccessfulDownloadMessage)
                mTestUploadedEvent.Set();
        }

        /// <summary>
        /// Files are matched by the project zip extension. An exception from any file stops the
        /// loop, keeps the tests already added and is reported as a loading failure.
        /// </summary>
        private void __LoadTests()
        {
            try
            {
                mTests.Clear();
                string fileMask = "*" + Constants.FileExt.ProjectZip;
                string[] files = Directory.GetFiles(mTestFolder, fileMask);
                foreach (string filename in files)
                    mTests.Add(new TestInfo(filename, mMfcCfg.TotalInputs, mMfcCfg.TotalOutputs));
            }
            catch (Exception exc)
            {
                OnMessageEvent?.Invoke(Messages.TestLoadingFailed);
                OnMessageEvent?.Invoke(exc.ToString());
            }
        }

        /// <summary>
        /// Character-by-character mode sends one-character strings with a 10 ms pause, so "ABC"
        /// takes three calls and about 30 ms.
        /// </summary>
        private void __Send(int port, string data, bool charByCharSending)
        {
            if (charByCharSending)
            {
                for (int c = 0; c < data.Length; c++)
                {
                    OnTransferEvent.Invoke(port, data.Substring(c, 1));

                    Thread.Sleep(10);
                }
            }
            else
                OnTransferEvent.Invoke(port, data);
        }

        /// <summary>
        /// Polls elapsed time in a loop with no sleep and sends each entry once its Delay has
        /// passed. Entries that fall due together go in list order, and time spent in __Send delays
        /// later entries. With delays 0 and 300, the first goes on the first pass and the second on
        /// the first pass after 300 ms. The loop ends once all are sent or MaxDelay_ms has elapsed.
        /// </summary>
        private void __SendData(List<TransmissionInfo> data, bool charByCharSending)
        {
            int startTime = Environment.TickCount;
            int totalCount = data.Count;
            int transmittedSoFar = 0;
            bool[] transmitted = new bool[data.Count];
            for (int c = 0; c < transmitted.Length; c++)
                transmitted[c] = false;

            int curTime;
            do
            {
                curTime = Environment.TickCount - startTime;
                for (int c = 0; c < data.Count; c++)
                {
                    if (!transmitted[c] && curTime >= data[c].Delay)
                    {
                        __Send(data[c].PortID, data[c].Message.Data, charByCharSending);
                        transmitted[c] = true;
                        transmittedSoFar++;
                    }
                }
            } while (transmittedSoFar < totalCount && curTime <= TransmissionInfo.MaxDelay_ms);
        }

        /// <summary>
        /// Waiting comes first so that the comparison sees the complete output.
        /// </summary>
        private bool __CheckReception(List<ReceptionInfo> data)
        {
            return __WaitForData(data) && __CheckData(data);
        }

        private bool __WaitForData(List<ReceptionInfo> data)
        {
            int totalCount = 0;
            foreach (ReceptionInfo el in data)
            {
                if (!el.IsEmpty())
                    totalCount++;
            }

            // No data is expected, so there is nothing to wait for
            if (totalCount == 0)
            {
                // Gives unexpected output time to arrive, so __CheckData can catch a port that
                // should have stayed silent.
                Thread.Sleep(DelayBeforeCheckingWhenNoDataRequired_ms);
                return true;
            }

            int waitingSoFar = 0;
            bool[] currentWait = new bool[data.Count];
            int startTime = Environment.TickCount;
            for (int c = 0; c < currentWait.Length; c++)
                currentWait[c] = false;

            // Polls every 20 ms until each non-empty entry's port holds at least as many bytes as
            // its expected text, or until DataWaitingTimeout_ms has passed. Each entry is measured
            // against its port's whole buffer.
            while (true)
            {
                for (int c = 0; c < data.Count; c++)
                {
                    if (!data[c].IsEmpty() && !currentWait[c] && mOutBuffers[data[c].PortID].Count() >= data[c].Message.Data.Length)
                    {
                        waitingSoFar++;
                        currentWait[c] = true;
                    }
                }

                if (waitingSoFar >= totalCount)
                    return true;

                if (Environment.TickCount - startTime >= DataWaitingTimeout_ms)
                    break;

                Thread.Sleep(20);
            }

            return false;
        }

        /// <summary>
        /// An empty entry requires an empty buffer; otherwise the whole buffer must equal the
        /// expected text, so extra bytes fail as well: buffer "AB" against expected "A" fails.
        /// </summary>
        private bool __CheckData(List<ReceptionInfo> data)
        {
            foreach (ReceptionInfo el in data)
            {
                if (el.IsEmpty())
                {
                    if (mOutBuffers[el.PortID].Count() > 0)
                        return false;

                    continue;
                }

                if (mOutBuffers[el.PortID].ToString() != el.Message.Data)
                    return false;
            }

            return true;
        }

        private bool __ProcessTest(TestInfo testInfo)
        {
            if (OnTransferEvent == null)
            {
                OnMessageEvent?.Invoke("[ERROR] Testing cannot be started! (OnTransferEvent == null)");
                return false;
            }

            if (!testInfo.FileExists)
            {
                OnMessageEvent?.Invoke("[ERROR] Test skipped (absent): " + testInfo.Name);
                return false;
            }

            if (!testInfo.DescriptionExists)
            {
                OnMessageEvent?.Invoke("[ERROR] Test skipped (no description): " + testInfo.Name);
                return false;
            }

            if (testInfo.Logic == null)
            {
                OnMessageEvent?.Invoke("[ERROR] Test skipped (no logic): " + testInfo.Name);
                return false;
            }

            if (!testInfo.IsDescriptionValid)
            {
                OnMessageEvent?.Invoke("[ERROR] Test skipped (invalid description): " + testInfo.DescriptionName);
                return false;
            }

            // A zero wait clears any success signal left from an earlier upload before the new
            // upload starts.
            mTestUploadedEvent.WaitOne(0);
            OnMessageEvent?.Invoke("[INFO] Test uploading: " + testInfo.Name);
            MfcInterconnector.Instance().UploadProject(MfcInterconnector.UploadType.WithVersionCheck, "127.0.0.1", 80, testInfo.Logic, testInfo.LogicFiles);
            // Waits up to TestUploadingTimeout_ms for the success message from the interconnector.
            if (!mTestUploadedEvent.WaitOne(TestUploadingTimeout_ms))
            {
                OnMessageEvent?.Invoke("[ERROR] Test skipped (uploadind failed): " + testInfo.Name);
                return false;
            }

            // Pause after a confirmed upload before the first subtest sends data.
            Thread.Sleep(500);

            int successfulSubtests = 0;
            // Whole-message sending runs first, then character by character.
            bool[] sendModes = { false, true };
            foreach (TestDescription desc in testInfo.Description)
            {
                foreach (bool sendMode in sendModes)
                {
                    // A pending stop ends the test, and it is counted as failed.
                    if (mStopPending)
                        return false;

                    try
                    {
                        // Clearing before sending ensures only this run's output is compared.
                        __ClearOutBuffers();
                        __SendData(desc.Transmission, sendMode);
                    }
                    catch (Exception)
                    {
                        // An internal error
                        OnMessageEvent?.Invoke("[ERROR] An internal error occurred during the transmission of the message!");
                        return false;
                    }

                    try
                    {
                        bool subtestResult = __CheckReception(desc.Reception);
                        string message = "[Subtest:" + (desc.Name ?? "") + "] ";
                        if (subtestResult)
                        {
                            OnMessageEvent?.Invoke(message + (sendMode ? "Subtest OK with character-by-character data sending!" : "Subtest OK!"));
                            successfulSubtests++;
                        }
                        if (!subtestResult)
                            OnMessageEvent?.Invoke(message + (sendMode ? "Subtest failed with character-by-character data sending!" : "Subtest failed!"));
                    }
                    catch (Exception)
                    {
                        // An internal error
                        OnMessageEvent?.Invoke("[ERROR] An internal error occurred during the data reception check!");
                        return false;
                    }
                }
            }

            // Passes only if every run passed; three subtests need six successful runs.
            return successfulSubtests == (testInfo.Description.Count * sendModes.Length);
        }

        /// <summary>
        /// Runs on the worker thread: load, test in order until a stop is requested, report, then
        /// reset so Start can be called again.
        /// </summary>
        private void __EntryPoint()
        {
            __LoadTests();
            if (mTests.Count > 0)
            {
                int successfulTests = 0;
                foreach (TestInfo ti in mTests)
                {
                    if (mStopPending)
                        break;

                    if (__ProcessTest(ti))
                        successfulTests++;
                    else
                        OnMessageEvent?.Invoke("[ERROR] Test failed!");
                }

                // The report is built only when a listener would receive it.
                if (OnMessageEvent != null)
                {
                    mSB.Clear();
                    mSB.Append("Report");
                    mSB.Append(Environment.NewLine);
                    mSB.Append(RowDelimiterStr);
                    mSB.Append(Environment.NewLine);
                    mSB.Append("\t  [SUMMARY REPORT] Total number of tests: ");
                    mSB.Append(mTests.Count.ToString());
                    mSB.Append(", passed: ");
                    mSB.Append(successfulTests.ToString());
                    mSB.Append(Environment.NewLine);
                    mSB.Append(RowDelimiterStr);
                    OnMessageEvent?.Invoke(mSB.ToString());
                }
            }
            else
                OnMessageEvent?.Invoke(Messages.TestsNotFound);

            OnMessageEvent?.Invoke(Messages.TestingIsDone);
            OnTestDoneEvent?.Invoke();

            __Reset();
        }

        /// <summary>
        /// Clears the flags so a later Start creates a new thread; mOutBuffers and mTests stay
        /// until then.
        /// </summary>
        private void __Reset()
        {
            mStopPending = false;
            mStarted = false;
        }
    }
}
