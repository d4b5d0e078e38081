/*
 * Starts the emulator's pieces against a copy of MfcDevice.exe and checks them end to end. The
 * constructor puts that copy in a cores folder as core.v1.exe, with the DLLs and profile it needs
 * beside it, and sets the current directory to the test output folder. The tests then drive
 * CoreInterconnector directly, the whole mainForm through its toolbar buttons, and PipePorts
 * through raw named-pipe clients. __Wait polls a condition until a timeout. __Pump does the same
 * but runs the form's message loop on each poll.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using _151_MFC_Emulator;
using _151_MFC_Emulator.Controls;
using Xunit;

namespace Emulator.Tests
{
    /// <summary>
    /// The device stand-in plays the core, started by the emulator as cores\core.v1.exe from the
    /// current folder. The tests use the same pipe names, so they stay in one class (run in turn).
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Copied beside core.v1.exe. Each file must already be in the test output folder, or
        /// File.Copy throws and every test in the class fails in the constructor.
        /// </summary>
        private static readonly string[] StandInFiles = { "CALLEREX.dll", "UniContainer.dll", "last_profile_description.xml" };

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. The overwrite
        /// flag lets it replace the copies left by an earlier test.
        /// </summary>
        public CoreTests()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string cores = Path.Combine(bin, "cores");
            Directory.CreateDirectory(cores);
            // Start is later given "core.v1", so the copy's file name must match that name.
            File.Copy(Path.Combine(bin, "MfcDevice.exe"), Path.Combine(cores, "core.v1.exe"), true);
            foreach (string file in StandInFiles)
                File.Copy(Path.Combine(bin, file), Path.Combine(cores, file), true);
            // Set after the copies so the cores folder just filled is the one the emulator finds
            // relative to the current directory.
            Directory.SetCurrentDirectory(bin);
        }

        [Fact]
        public void StartStop_CoreReportsItsPorts()
        {
            var core = new CoreInterconnector(false);
            // Filled from the event handler and read by the polling loop, so both sides lock the
            // list.
            var states = new List<CoreInterconnector.State>();
            MfcConfiguration cfg = null;
            // The assertions below read cfg without waiting for it, so the test expects the
            // configuration event to have fired by the time Started is recorded.
            core.CoreConfigUpdatedEvent += c => cfg = c;
            core.StateChangedEvent += (state, msg) => { lock (states) states.Add(state); };

            core.Start("core.v1");
            // __Wait returns false after 10 s, so a core that never starts fails here rather than
            // later on a null cfg.
            Assert.True(__Wait(() => { lock (states) return states.Contains(CoreInterconnector.State.Started); }, 10000));

            // The stand-in's profile: In1, In2 are inputs, Ch1..Ch4 both ways.
            Assert.Equal(new[] { 2, 4, 0 }, new[] { cfg.Input.Count, cfg.InOut.Count, cfg.Other.Count });
            Assert.Equal("Ch1", cfg.InOut.PortConfiguration[0].Name);
            Assert.True(cfg.InOut.PortConfiguration[0].IsOutputActive);

            core.Stop();
            Assert.True(__Wait(() => { lock (states) return states.Contains(CoreInterconnector.State.Stopped); }, 10000));
            // Error must not appear in any state recorded between start and stop.
            Assert.DoesNotContain(CoreInterconnector.State.Error, states);
        }

        [Fact]
        public void InputPortMessage_ShowsOnOutputPort()
        {
            var form = new mainForm(new string[0]);
            try
            {
                form.Show();
                // __FindAll walks the whole control tree. Single throws if there is no ToolStrip
                // named toolStrip, or more than one.
                ToolStrip toolStrip = __FindAll<ToolStrip>(form).Single(t => t.Name == "toolStrip");
                toolStrip.Items["tsbStartCore"].PerformClick();
                // The Stop button becoming enabled is taken as the sign that the core is running.
                Assert.True(__Pump(() => toolStrip.Items["tsbStopCore"].Enabled, 10000));

                // Input 0 (In1) is passed on by the stand-in to output 0 (Ch1).
                GroupedPortsUI inputs = __FindAll<GroupedPortsUI>(form).Single(g => __FindAll<InputPortUI>(g).Any());
                Assert.True(inputs.SendTestMessage(0, "$HEHDT,1.00,T\r\n"));

                OutputPortUI output = __FindAll<OutputPortUI>(form).Single(p => p.PortID == 0);
                TextBox log = __FindAll<TextBox>(output).Single(t => t.Name == "tbxData");
                // log.Text is the failure message, so a failing run shows what did arrive.
                Assert.True(__Pump(() => log.Text.Contains("$HEHDT,1.00,T"), 5000), log.Text);

                toolStrip.Items["tsbStopCore"].PerformClick();
                Assert.True(__Pump(() => toolStrip.Items["tsbStartCore"].Enabled, 10000));
                // Once the core stops, no output port controls are left on the form.
                Assert.Empty(__FindAll<OutputPortUI>(form));
            }
            finally
            {
                // Closing stops a core that is still running.
                form.Close();
            }
        }

        [Fact]
        public void PipePorts_StartAgainAfterAPortFailedToOpen()
        {
            // One input port and one in/out port, both active in both directions. This gives input
            // pipes ID0 and ID1 and output pipe ID0, matching the clients below.
            var cfg = new MfcConfiguration();
            cfg.Input.Count = 1;
            cfg.InOut.Count = 1;
            foreach (var port in cfg.Input.PortConfiguration.Concat(cfg.InOut.PortConfiguration))
                port.State = Port.State.InputActive | Port.State.OutputActive;
            var ports = new PipePorts();

            // Another server holds the output pipe's name, so the ports already opened are closed again.
            using (new NamedPipeServerStream("Mfc.151.Emulator.PipePort.Output.ID0", PipeDirection.In, 1))
                Assert.False(ports.Start(cfg, 1000));

            // Succeeds once the blocking server is disposed, which shows the failed start left no
            // pipe of its own holding these names.
            Assert.True(ports.Start(cfg, 1000));
            // The emulator writes on Input pipes and reads on Output pipes, so these clients read
            // and write respectively.
            var clients = new[]
            {
                new NamedPipeClientStream(".", "Mfc.151.Emulator.PipePort.Input.ID0", PipeDirection.In),
                new NamedPipeClientStream(".", "Mfc.151.Emulator.PipePort.Input.ID1", PipeDirection.In),
                new NamedPipeClientStream(".", "Mfc.151.Emulator.PipePort.Output.ID0", PipeDirection.Out),
            };
            try
            {
                foreach (var client in clients)
                    client.Connect(2000);
                Assert.True(ports.WaitForAllPortsConnection(2000));
                Thread.Sleep(300);
                // Sends to port 0; the test checks only that the send reports success.
                Assert.True(ports.SendMessage(0, "x"));
            }
            finally
            {
                // Stops the server side first, then disposes the clients, even when a Connect or
                // assertion failed.
                ports.Stop();
                foreach (var client in clients)
                    client.Dispose();
            }
        }

        /// <summary>
        /// Depth first: each control is yielded before its descendants, and matches nested inside a
        /// matching control are yielded too.
        /// </summary>
        private static IEnumerable<T> __FindAll<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T t)
                    yield return t;
                foreach (T child in __FindAll<T>(c))
                    yield return child;
            }
        }

        /// <summary>
        /// done is checked before the clock, so a condition already true returns at once. With 20
        /// ms pauses, a 10000 ms timeout allows about 500 checks before returning false.
        /// </summary>
        private static bool __Wait(Func<bool> done, int timeout_ms)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.ElapsedMilliseconds > timeout_ms)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Waits while running the form's messages: the emulator marshals core events with Invoke.
        /// </summary>
        private static bool __Pump(Func<bool> done, int timeout_ms)
        {
            // DoEvents runs before each check, so UI updates queued for the form are applied
            // before the condition is read.
            return __Wait(() => { Application.DoEvents(); return done(); }, timeout_ms);
        }
    }
}
