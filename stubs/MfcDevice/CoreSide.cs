// Core side of the MFC stand-in (see Program.cs): the client end of the 151 MFC Emulator's pipes.
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;

using CALLEREX.Description;

namespace MfcDevice
{
    internal class CoreSide
    {
        // The emulator is the pipe server for all of these (CoreConfigManager, CoreControlManager,
        // PipePorts); the core connects as client: config is written, control and inputs are read,
        // outputs are written.
        private static readonly string ConfigPipeName = "Mfc.151.Emulator.CoreConfigManager";
        private static readonly string ControlPipeName = "Mfc.151.Emulator.CoreControlManager";
        private static readonly string InputPipeName = "Mfc.151.Emulator.PipePort.Input.ID";
        private static readonly string OutputPipeName = "Mfc.151.Emulator.PipePort.Output.ID";

        private const byte ConnectPortsCommand = 0x01;
        private const byte ShutdownCommand = 0x02;

        // Port.State of the emulator.
        private const byte InputActive = 0x01;
        private const byte OutputActive = 0x02;

        private static readonly int ConnectTimeout_ms = 3000;
        private static readonly int PortConnectTimeout_ms = 1000;
        private static readonly int StopGrace_ms = 5000;

        private class PortGroup
        {
            public byte State;
            public List<string> Names = new List<string>();
        }

        // Input, InOut, Other: the order MfcConfiguration.SmartBuffer reads them in.
        private PortGroup[] mGroups;
        private NamedPipeClientStream[] mOutputs = new NamedPipeClientStream[0];

        /// <summary>
        /// Ports are those of the profile's PortIn/PortOut enum types: a port only in PortIn is an
        /// input, one in both is in-out, one only in PortOut is an output ("Other").
        /// </summary>
        public CoreSide(ProfileDescription profile)
        {
            var portIn = __EnumNames(profile, "PortIn");
            var portOut = __EnumNames(profile, "PortOut");
            if (portIn.Count == 0 && portOut.Count == 0)
            {
                portIn.Add("Ch1");
                portOut.Add("Ch1");
            }

            var input = new PortGroup() { State = InputActive };
            var inOut = new PortGroup() { State = InputActive | OutputActive };
            var other = new PortGroup() { State = OutputActive };
            input.Names.AddRange(portIn.Where(n => !portOut.Contains(n)));
            inOut.Names.AddRange(portOut.Where(n => portIn.Contains(n)));
            other.Names.AddRange(portOut.Where(n => !portIn.Contains(n)));
            mGroups = new PortGroup[] { input, inOut, other };
        }

        /// <summary>
        /// Returns when the emulator shuts the core down, or a while after its control pipe closes.
        /// </summary>
        public void Run()
        {
            using (var config = new NamedPipeClientStream(".", ConfigPipeName, PipeDirection.Out))
            using (var control = new NamedPipeClientStream(".", ControlPipeName, PipeDirection.In))
            {
                config.Connect(ConnectTimeout_ms);
                control.Connect(ConnectTimeout_ms);

                byte[] cfg = __Configuration();
                config.Write(cfg, 0, cfg.Length);
                config.Flush();
                Program.Log("core: configuration sent (" + string.Join(" | ", mGroups.Select(g => string.Join(",", g.Names))) + ")");

                while (true)
                {
                    int command = control.ReadByte();
                    if (command == ShutdownCommand)
                    {
                        return;
                    }
                    if (command < 0)
                    {
                        // The emulator stops its managers first and then kills the core; leaving
                        // at once would show up there as a configuration error and a failed kill.
                        Thread.Sleep(StopGrace_ms);
                        return;
                    }
                    if (command == ConnectPortsCommand)
                    {
                        __ConnectPorts();
                    }
                }
            }
        }

        /// <summary>
        /// Per group: port count, then per port its state, name length and cp1251 name.
        /// </summary>
        private byte[] __Configuration()
        {
            Encoding encoding;
            try { encoding = Encoding.GetEncoding(1251); }
            catch { encoding = Encoding.ASCII; }

            var data = new List<byte>();
            foreach (var group in mGroups)
            {
                data.Add((byte)group.Names.Count);
                foreach (var name in group.Names)
                {
                    byte[] bname = encoding.GetBytes(name);
                    data.Add(group.State);
                    data.Add((byte)bname.Length);
                    data.AddRange(bname);
                }
            }
            return data.ToArray();
        }

        /// <summary>
        /// Inputs are numbered over Input, InOut, Other and outputs over InOut, Other, as the
        /// emulator numbers its pipes.
        /// </summary>
        private void __ConnectPorts()
        {
            int inputs = mGroups[0].Names.Count + mGroups[1].Names.Count + mGroups[2].Names.Count;
            int outputs = mGroups[1].Names.Count + mGroups[2].Names.Count;

            mOutputs = new NamedPipeClientStream[outputs];
            for (int id = 0; id < outputs; ++id)
            {
                mOutputs[id] = new NamedPipeClientStream(".", OutputPipeName + id, PipeDirection.Out);
                mOutputs[id].Connect(PortConnectTimeout_ms);
            }
            for (int id = 0; id < inputs; ++id)
            {
                var input = new NamedPipeClientStream(".", InputPipeName + id, PipeDirection.In);
                input.Connect(PortConnectTimeout_ms);
                int inputId = id;
                new Thread(() => __Pass(inputId, input)) { IsBackground = true }.Start();
            }
            Program.Log("core: " + inputs + " inputs and " + outputs + " outputs connected");
        }

        /// <summary>
        /// What arrives on input n goes out unchanged on output n; an input without an output of
        /// its number is read and dropped.
        /// </summary>
        private void __Pass(int id, NamedPipeClientStream input)
        {
            byte[] buffer = new byte[256];
            try
            {
                while (true)
                {
                    int bytes = input.Read(buffer, 0, buffer.Length);
                    if (bytes == 0)
                    {
                        return;
                    }
                    if (id < mOutputs.Length)
                    {
                        lock (mOutputs[id])
                        {
                            mOutputs[id].Write(buffer, 0, bytes);
                            mOutputs[id].Flush();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Log("core: input " + id + " closed: " + ex.Message);
            }
        }

        private static List<string> __EnumNames(ProfileDescription profile, string enumName)
        {
            var type = profile?.EnumTypes.FirstOrDefault(t => t.Name == enumName);
            return type == null ? new List<string>() : type.Options.Select(o => o.Name).ToList();
        }
    }
}
