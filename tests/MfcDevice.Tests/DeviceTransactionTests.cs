/*
 * Checks the MfcInterconnector singleton against an MfcDevice.exe process. StandIn starts that
 * process on a free loopback port, through mono when the tests run on Mono, and waits until its
 * /status answers. Run subscribes to the interconnector's message, transaction and
 * firmware-percent events and starts one call on a pool thread. It then waits for TransactionEvent
 * and returns the gathered Outcome, removing its handlers in finally so a later transaction never
 * feeds an old Outcome. Other tests point the interconnector at a port with nothing listening, or
 * at a listener that never accepts, to check the error and busy results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CALLEREX;
using CALLEREX.Description;
using PhotoAnalyzer;
using PhotoAnalyzerDrawing;
using Xunit;
using Result = PhotoAnalyzer.MfcInterconnector.Result;

namespace MfcDevice.Tests
{
    /// <summary>
    /// Device settings, scheme transfer and maintenance through MfcInterconnector against the
    /// device stand-in (stubs/MfcDevice), started on a free loopback port. One class, so the
    /// interconnector singleton sees one transaction at a time.
    /// </summary>
    public class DeviceTransactionTests
    {
        private static readonly string Ip = "127.0.0.1";
        /// <summary>
        /// CodeBase is a URI; LocalPath turns it into a file path. MfcDevice.exe and the profile
        /// are taken from the folder of this test assembly.
        /// </summary>
        private static readonly string OutputFolder = Path.GetDirectoryName(new Uri(typeof(DeviceTransactionTests).Assembly.CodeBase).LocalPath);

        /// <summary>
        /// Owns the child process for one test; Dispose kills it.
        /// </summary>
        private sealed class StandIn : IDisposable
        {
            private readonly Process mProcess;
            public int Port { get; }

            public StandIn(params string[] args)
            {
                // Port 0 lets the system choose a free port. The listener is stopped at once so
                // the child process can bind that port.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();

                string exe = Path.Combine(OutputFolder, "MfcDevice.exe");
                // Port first, then the extra arguments, for example "51234 --version 1.0.0".
                string arguments = Port + " " + string.Join(" ", args);
                // The Mono.Runtime type exists only under Mono. There the exe path is quoted and
                // passed to mono as its first argument.
                bool mono = Type.GetType("Mono.Runtime") != null;
                mProcess = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\" " + arguments : arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                });
                // Redirected output is read and discarded as it arrives, so the child never blocks
                // on a full output pipe.
                mProcess.OutputDataReceived += (s, e) => { };
                mProcess.BeginOutputReadLine();

                // Up to 100 attempts with 100 ms pauses, about 10 s plus request time. The first
                // answer returns from the constructor.
                for (int i = 0; i < 100; ++i)
                {
                    try
                    {
                        new WebClient().DownloadString("http://127.0.0.1:" + Port + "/status");
                        return;
                    }
                    catch (WebException)
                    {
                        Thread.Sleep(100);
                    }
                }
                // Kills the process before throwing, so a child that never answered does not
                // outlive the test.
                Dispose();
                throw new InvalidOperationException("stand-in did not answer");
            }

            public void Dispose()
            {
                // Kill throws if the process has already exited; that is swallowed so the handle
                // is still released.
                try { mProcess.Kill(); } catch { }
                mProcess.Dispose();
            }
        }

        /// <summary>
        /// Filled by the event handlers of one transaction.
        /// </summary>
        private class Outcome
        {
            public MfcInterconnector.TransactionArgs Args;
            public List<string> Messages = new List<string>();
            public List<int> Percents = new List<int>();
        }

        /// <summary>
        /// Starts one transaction off the test's context and waits for its TransactionEvent.
        /// </summary>
        private static Outcome Run(Action<MfcInterconnector> start)
        {
            var ic = MfcInterconnector.Instance();
            var outcome = new Outcome();
            var done = new ManualResetEventSlim();
            // Messages are added under a lock because the handler may run on a thread other than
            // the test's.
            MfcInterconnector.MessageHandler onMessage = (t, m) => { lock (outcome) outcome.Messages.Add(m); };
            // Args is set before the event is signalled, so it is in place when Wait returns.
            MfcInterconnector.TransactionHandler onDone = (t, a) => { outcome.Args = a; done.Set(); };
            MfcInterconnector.FirmwareDownloadPercentChangedHandler onPercent = v => outcome.Percents.Add(v);
            ic.MessageEvent += onMessage;
            ic.TransactionEvent += onDone;
            ic.FirmwareDownloadPercentChangedEvent += onPercent;
            try
            {
                // The call is not awaited. If start throws, that shows up only as the 30 s timeout
                // below.
                Task.Run(() => start(ic));
                // Fails with "no transaction end" if no TransactionEvent arrives within 30 s.
                Assert.True(done.Wait(30000), "no transaction end");
                return outcome;
            }
            finally
            {
                ic.MessageEvent -= onMessage;
                ic.TransactionEvent -= onDone;
                ic.FirmwareDownloadPercentChangedEvent -= onPercent;
            }
        }

        private static ProfileDescription LoadProfile()
        {
            return MfcProfileSaverLoader.LoadProfileFromFile(Path.Combine(OutputFolder, "last_profile_description.xml"));
        }

        [Fact]
        public void DeviceParametersAreReadAndWritten()
        {
            using (var device = new StandIn())
            {
                var read = Run(ic => ic.GetConfiguration(Ip, device.Port));
                Assert.Equal(Result.Ok, read.Args.Result);
                var settings = read.Args.DeviceSettings;
                // The value the device reports before anything is written.
                Assert.Equal((ushort)80, settings["Network::Port"].Parameter);

                Assert.Equal(1, ((EnumProperty)settings["System::LogLevel"]).Index);

                // The settings read above are changed in place and written back whole.
                settings["Network::Port"].Parameter = (ushort)8080;
                ((EnumProperty)settings["System::LogLevel"]).Index = 2;
                Assert.Equal(Result.Ok, Run(ic => ic.SetConfiguration(Ip, device.Port, settings)).Args.Result);

                // A fresh read confirms the device kept both changed values.
                var reread = Run(ic => ic.GetConfiguration(Ip, device.Port));
                Assert.Equal((ushort)8080, reread.Args.DeviceSettings["Network::Port"].Parameter);
                // The readout sets the value; the list shows the option at Index.
                Assert.Equal(2, ((EnumProperty)reread.Args.DeviceSettings["System::LogLevel"]).Index);
            }
        }

        [Fact]
        public void UploadWithVersionCheckRetryDownloadAndRemove()
        {
            // The device's firmware is older than the project's profile (1.1.0).
            using (var device = new StandIn("--version", "1.0.0"))
            {
                var logic = new Logic() { ProfileDescription = LoadProfile() };
                // The names set here are the ones stored in the saved project.
                logic.AddEntity(logic.TryCreateEntity(1, 1)).Name.Parameter = "UART Input 1";
                logic.AddEntity(logic.TryCreateEntity(2, 5)).Name.Parameter = "UART Output 1";
                logic.AddLink(logic.TryCreateLink(1, 1, 0, 2, 0));
                var files = new List<SfsFile>();
                // Fills files with the saved project. The download below expects exactly one file
                // and compares its bytes with it.
                ProjectSaveLoad.SaveProjectToString("demo", logic, files, true);

                // A version check against a 1.0.0 device ends with a conflict and reports the
                // device's version.
                var conflict = Run(ic => ic.UploadProject(MfcInterconnector.UploadType.WithVersionCheck, Ip, device.Port, logic, files));
                Assert.Equal(Result.VersionConflictDuringUpload, conflict.Args.Result);
                Assert.Equal(new Version(1, 0, 0), conflict.Args.DeviceVersion);

                // The same upload without the version check is accepted.
                var upload = Run(ic => ic.UploadProject(MfcInterconnector.UploadType.WithoutVersionCheck, Ip, device.Port, logic, files));
                Assert.Equal(Result.Ok, upload.Args.Result);
                Assert.Equal("Scheme was loaded successfully", upload.Messages.Last());

                var download = Run(ic => ic.DownloadProject(Ip, device.Port));
                Assert.Equal(Result.Ok, download.Args.Result);
                Assert.Equal(ProjectFileType.Zip, download.Args.ProjectFileType);
                // The downloaded file must match the uploaded one byte for byte.
                Assert.Equal(files.Single().file, File.ReadAllBytes(download.Args.ProjectFilePath));
                // Removes the folder that holds the downloaded file.
                Directory.Delete(Path.GetDirectoryName(download.Args.ProjectFilePath), true);

                Assert.Equal(Result.Ok, Run(ic => ic.RemoveProject(Ip, device.Port)).Args.Result);
                // After removal, a download still ends Ok, but with no file path and the NoScheme
                // message.
                var empty = Run(ic => ic.DownloadProject(Ip, device.Port));
                Assert.Equal(Result.Ok, empty.Args.Result);
                Assert.Null(empty.Args.ProjectFilePath);
                Assert.Contains(MfcInterconnector.Messages.NoScheme, empty.Messages);
            }
        }

        [Fact]
        public void VersionRebootAndFirmwareUpdate()
        {
            using (var device = new StandIn("--version", "2.3.4"))
            {
                var version = Run(ic => ic.GetVersion(Ip, device.Port));
                Assert.Equal(Result.Ok, version.Args.Result);
                Assert.Equal(new Version(2, 3, 4), version.Args.DeviceVersion);

                Assert.Equal(Result.Ok, Run(ic => ic.Reboot(Ip, device.Port)).Args.Result);

                // The stand-in answers the finish command with OK only when every byte arrived.
                var update = Run(ic => ic.UpdateFirmware(Ip, device.Port, new byte[10000]));
                Assert.Equal(Result.Ok, update.Args.Result);
                // The exact list of reported percents for a 10000-byte image, ending at 100.
                Assert.Equal(new[] { 40, 81, 100 }, update.Percents);
            }
        }

        /// <summary>
        /// Each kind of transaction is run against a port where nothing listens.
        /// </summary>
        [Theory]
        [InlineData("Download")]
        [InlineData("Upload")]
        [InlineData("Remove")]
        [InlineData("GetVersion")]
        [InlineData("Reboot")]
        [InlineData("FirmwareUpdate")]
        [InlineData("GetConfiguration")]
        [InlineData("SetConfiguration")]
        public void NoAnswer_EndsWithError(string transaction)
        {
            // Started and stopped only to learn a free port, so connections to it are refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var profile = LoadProfile();

            var outcome = Run(ic =>
            {
                switch (transaction)
                {
                    case "Download": ic.DownloadProject(Ip, port); break;
                    case "Upload": ic.UploadProject(MfcInterconnector.UploadType.WithVersionCheck, Ip, port, new Logic() { ProfileDescription = profile }, new List<SfsFile>()); break;
                    case "Remove": ic.RemoveProject(Ip, port); break;
                    case "GetVersion": ic.GetVersion(Ip, port); break;
                    case "Reboot": ic.Reboot(Ip, port); break;
                    case "FirmwareUpdate": ic.UpdateFirmware(Ip, port, new byte[1]); break;
                    case "GetConfiguration": ic.GetConfiguration(Ip, port); break;
                    case "SetConfiguration": ic.SetConfiguration(Ip, port, new DeviceSettings(profile.DeviceDescription)); break;
                }
            });
            Assert.Equal(Result.Error, outcome.Args.Result);
            // The last message names a failed GET on /status for every kind, so each transaction
            // is expected to begin with that request.
            Assert.Equal("Error GET request to http://127.0.0.1:" + port + "/status", outcome.Messages.Last());
        }

        [Fact]
        public void GetVersion_WhileAnotherTransactionRuns_IsBusy()
        {
            // A listener that never accepts keeps the reboot waiting for its timeout.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // This listener never calls Accept.
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                // Both calls run one after the other on the same thread. Run returns at the first
                // TransactionEvent, and the test expects the Busy message and an Error result by
                // then.
                var outcome = Run(ic => { ic.Reboot(Ip, port); ic.GetVersion(Ip, port); });
                Assert.Contains(MfcInterconnector.Messages.Busy, outcome.Messages);
                Assert.Equal(Result.Error, outcome.Args.Result);
            }
            finally
            {
                // Stopped in finally so the port is released even when an assertion fails.
                listener.Stop();
            }
        }

        [Fact]
        public void NonSuccessStatus_EndsWithError()
        {
            // Without its profile file the stand-in answers /config with 404.
            using (var device = new StandIn("--profile", "missing.xml"))
            {
                var outcome = Run(ic => ic.GetConfiguration(Ip, device.Port));
                Assert.Equal(Result.Error, outcome.Args.Result);
                // The message names /config, the request that got the non-success status.
                Assert.Equal("Error GET request to http://127.0.0.1:" + device.Port + "/config", outcome.Messages.Last());
            }
        }
    }
}
