// MfcDevice: a STAND-IN for the MFC device, not the device and not its firmware.
//
// The real MFC is a hardware box; this small console program plays it for PhotoAnalyzer and the
// 151 MFC Emulator on one machine. It is written only from the callers in this tree:
//  - HTTP side (HttpDevice.cs): the requests 004_PhotoAnalyzer/src/PhotoAnalyzer/MfcInterconnector.cs
//    sends, on 127.0.0.1. It keeps what it is sent (device parameters, scheme, files, file table,
//    firmware) in memory and hands it back; it runs no scheme.
//  - Core side (CoreSide.cs): the pipe protocol of 003_151MFCEmulator (CoreConfigManager,
//    CoreControlManager, PipePorts) when the emulator starts it as cores\core.v1.exe. What arrives
//    on input port n is passed on unchanged to output port n.
//
// Usage: MfcDevice.exe [port] [--core] [memsave] [--version X.Y.Z] [--profile file.xml]
//  port       HTTP port on 127.0.0.1 (default 80, which is what the emulator's functional test uses).
//  --core     also play the emulator's core; implied when the executable is named core.* (the
//             emulator runs cores\core.v*.exe) or when the emulator's "memsave" argument is given.
//  --version  firmware version reported by GET /info (default: the profile's version).
//  --profile  profile XML served by GET /config (default: last_profile_description.xml beside the exe).
using System;
using System.IO;

using CALLEREX.Description;
using PhotoAnalyzerDrawing;

namespace MfcDevice
{
    internal static class Program
    {
        public static readonly string DefaultProfileFile = "last_profile_description.xml";
        public static readonly int DefaultHttpPort = 80;

        /// <summary>
        /// Folder of this executable. The emulator starts its core as "cores\core.v1.exe" from its
        /// own folder; under Mono the backslash stays in the path and the application base is the
        /// emulator's folder, so the path is taken from the executable itself.
        /// </summary>
        private static readonly string ExePath = System.Reflection.Assembly.GetEntryAssembly().Location.Replace('\\', '/');
        private static readonly string ExeFolder = Path.GetDirectoryName(ExePath);

        private static int Main(string[] args)
        {
            // The libraries lie beside the executable, which Mono does not search in that case.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(ExeFolder, new System.Reflection.AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? System.Reflection.Assembly.LoadFrom(file) : null;
            };
            return __Run(args);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int __Run(string[] args)
        {
            int port = DefaultHttpPort;
            string version = null;
            string profilePath = Path.Combine(ExeFolder, DefaultProfileFile);
            bool core = Path.GetFileName(ExePath).StartsWith("core.", StringComparison.OrdinalIgnoreCase);
            bool memSave = false;

            for (int idx = 0; idx < args.Length; ++idx)
            {
                string arg = args[idx];
                if (arg == "--core")
                {
                    core = true;
                }
                else if (arg == "memsave")
                {
                    core = true;
                    memSave = true;
                }
                else if (arg == "--version" && idx + 1 < args.Length)
                {
                    version = args[++idx];
                }
                else if (arg == "--profile" && idx + 1 < args.Length)
                {
                    profilePath = args[++idx];
                }
                else if (!int.TryParse(arg, out port) || port <= 0 || port > 65535)
                {
                    Console.Error.WriteLine("usage: MfcDevice.exe [port] [--core] [memsave] [--version X.Y.Z] [--profile file.xml]");
                    return 2;
                }
            }

            ProfileDescription profile = null;
            try
            {
                profile = MfcProfileSaverLoader.LoadProfileFromFile(profilePath);
            }
            catch (Exception ex)
            {
                Log("profile " + profilePath + " not loaded: " + ex.Message);
            }

            if (version == null)
            {
                version = profile != null ? profile.Version.ToVersion().ToString() : "1.0.0";
            }

            var device = new HttpDevice(port, profilePath, profile, version);

            if (!core)
            {
                try
                {
                    device.Start();
                }
                catch (Exception ex)
                {
                    Log("HTTP side not started on port " + port + ": " + ex.Message);
                    return 1;
                }
                Log("MFC stand-in listening on http://127.0.0.1:" + port + "/ (firmware v" + version + ")");
                device.Wait();
                return 0;
            }

            // As the emulator's core both roles run: the emulator's functional test uploads its
            // schemes over HTTP while the core passes the port data. A port that can't be opened
            // (e.g. 80 without the right to bind it) leaves the core side running alone.
            try
            {
                device.Start();
                Log("MFC stand-in listening on http://127.0.0.1:" + port + "/ (firmware v" + version + ")");
            }
            catch (Exception ex)
            {
                Log("HTTP side not started on port " + port + ": " + ex.Message);
            }

            Log("core side started" + (memSave ? " (memsave)" : ""));
            try
            {
                new CoreSide(profile).Run();
            }
            catch (Exception ex)
            {
                Log("core side ended: " + ex.Message);
                return 1;
            }
            Log("core side stopped");
            return 0;
        }

        public static void Log(string message)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
        }
    }
}
