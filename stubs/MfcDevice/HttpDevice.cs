// HTTP side of the MFC stand-in (see Program.cs): answers the requests MfcInterconnector sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

using CALLEREX.Description;
using UniContainer;

namespace MfcDevice
{
    /// <summary>
    /// Node tags of the device's UniContainer bodies, one byte each; the values are those of
    /// CALLEREX.UniSerialization.Tag (internal there), which MfcInterconnector writes and reads.
    /// </summary>
    internal static class Tags
    {
        public const byte Entity = 1;
        public const byte Property = 3;
        public const byte Id = 5;
        public const byte Value = 7;
        public const byte Scheme = 11;
        public const byte Device = 12;
        public const byte FileSystem = 20;
        public const byte File = 21;
        public const byte FileName = 22;
        public const byte FileAddress = 23;
        public const byte FileSize = 24;
        public const byte FilesNum = 28;
    }

    internal class ByteTagConverter : ITagConverter<byte>
    {
        public static readonly ByteTagConverter Instance = new ByteTagConverter();

        public int TagSize { get { return 1; } }
        public byte CreateTagFromUint(object value) { return (byte)value; }
        public object CreateUintFromTag(byte tag) { return tag; }
    }

    internal class HttpDevice
    {
        /// <summary>
        /// The emulator's FunctionalTester waits for exactly this text after an upload.
        /// </summary>
        public static readonly string SchemeLoadedAnswer = "Scheme was loaded successfully";
        public static readonly string OkAnswer = "OK";

        private class FileEntry
        {
            public string Name;
            public uint Address;
            public uint Size;
        }

        private static readonly Regex ContentRangeFormat = new Regex(@"^bytes\s+(\d+)-(\d+)/(\d+)$");

        private object mCS = new object();
        private int mPort;
        private string mProfilePath;
        private string mVersion;
        private HttpListener mListener;
        private Thread mThr;

        private Node<byte> mDeviceParameters = new Node<byte>(Tags.Device);
        private Node<byte> mScheme;
        private MemoryStream mStorage = new MemoryStream();
        private List<FileEntry> mFileTable = new List<FileEntry>();

        private string mFirmwareName;
        private int mFirmwareSize = -1;
        private MemoryStream mFirmware;

        public HttpDevice(int port, string profilePath, ProfileDescription profile, string version)
        {
            mPort = port;
            mProfilePath = profilePath;
            mVersion = version;

            // Until parameters are written the device holds the profile's defaults.
            if (profile != null)
            {
                foreach (var desc in profile.DeviceDescription.Properties)
                {
                    if (desc.DefaultValue == null)
                    {
                        continue;
                    }
                    var prop = new Node<byte>(Tags.Property);
                    prop.Nodes.Add(new Node<byte>(Tags.Id, desc.Id));
                    prop.Nodes.Add(new Node<byte>(Tags.Value, desc.DefaultValue));
                    mDeviceParameters.Nodes.Add(prop);
                }
            }
        }

        public void Start()
        {
            mListener = new HttpListener();
            mListener.Prefixes.Add("http://127.0.0.1:" + mPort + "/");
            mListener.Start();

            mThr = new Thread(__Serve);
            mThr.IsBackground = true;
            mThr.Start();
        }

        public void Wait()
        {
            mThr.Join();
        }

        private void __Serve()
        {
            while (true)
            {
                var context = mListener.GetContext();
                try
                {
                    lock (mCS)
                    {
                        __Handle(context);
                    }
                }
                catch (Exception ex)
                {
                    Program.Log("  failed: " + ex.Message);
                    try { __Answer(context, 500, ex.Message); } catch { }
                }
            }
        }

        private void __Handle(HttpListenerContext context)
        {
            var request = context.Request;
            byte[] body;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string range = request.Headers["Content-Range"];
            Program.Log(request.HttpMethod + " " + request.Url.AbsolutePath + (range != null ? " [" + range + "]" : "") + (body.Length > 0 ? " " + body.Length + " bytes" : ""));

            switch (request.HttpMethod + " " + request.Url.AbsolutePath)
            {
                case "GET /status":
                    __Answer(context, 200, "Status: ready\r\nScheme: " + (mScheme == null ? "none" : mScheme.Nodes.Count(n => n.Tag == Tags.Entity) + " entities") + "\r\nFiles: " + mFileTable.Count + "\r\n");
                    return;
                case "GET /info":
                    __Answer(context, 200, "Device: MFC stand-in (not the device)\r\nFirmware Version: v" + mVersion + "\r\n");
                    return;
                case "GET /config":
                    if (!System.IO.File.Exists(mProfilePath))
                    {
                        __Answer(context, 404, "No profile");
                        return;
                    }
                    __Answer(context, 200, System.IO.File.ReadAllBytes(mProfilePath), "text/xml");
                    return;
                case "GET /device_parameters":
                    __Answer(context, 200, __Write(mDeviceParameters), "application/octet-stream");
                    return;
                case "POST /device_parameters":
                    __SetDeviceParameters(context, body);
                    return;
                case "POST /entity_scheme":
                    __LoadScheme(context, body);
                    return;
                case "POST /command":
                    __Command(context, Encoding.ASCII.GetString(body).Trim('\0', ' ', '\r', '\n'));
                    return;
                case "POST /files":
                case "GET /files":
                    __Files(context, request.HttpMethod == "POST", range, body);
                    return;
                case "POST /simple_fs":
                    __SetFileTable(context, body);
                    return;
                case "GET /simple_fs":
                    __Answer(context, 200, Encoding.UTF8.GetBytes(__FileTableXml().ToString()), "text/xml");
                    return;
                case "POST /firmware_info":
                    __FirmwareInfo(context, body);
                    return;
                case "POST /firmware_update":
                    __FirmwareData(context, range, body);
                    return;
                default:
                    __Answer(context, 404, "Not found");
                    return;
            }
        }

        private void __SetDeviceParameters(HttpListenerContext context, byte[] body)
        {
            var device = __ReadNodes(body).FirstOrDefault();
            if (device == null || device.Tag != Tags.Device)
            {
                __Answer(context, 400, "Invalid device parameters");
                return;
            }

            // Each property replaces the kept one with the same id; others stay as they were.
            foreach (var prop in device.Nodes.Where(n => n.Tag == Tags.Property))
            {
                var id = __Child(prop, Tags.Id);
                if (id == null)
                {
                    continue;
                }
                mDeviceParameters.Nodes.RemoveAll(p => __Child(p, Tags.Id) != null && Convert.ToUInt32(__Child(p, Tags.Id).Data) == Convert.ToUInt32(id.Data));
                mDeviceParameters.Nodes.Add(prop);
            }
            Program.Log("  device parameters: " + device.Nodes.Count + " written, " + mDeviceParameters.Nodes.Count + " kept");
            __Answer(context, 200, OkAnswer);
        }

        private void __LoadScheme(HttpListenerContext context, byte[] body)
        {
            var scheme = __ReadNodes(body).FirstOrDefault();
            if (scheme == null || scheme.Tag != Tags.Scheme)
            {
                __Answer(context, 400, "Invalid scheme");
                return;
            }
            mScheme = scheme;
            Program.Log("  scheme: " + scheme.Nodes.Count(n => n.Tag == Tags.Entity) + " entities");
            __Answer(context, 200, SchemeLoadedAnswer);
        }

        private void __Command(HttpListenerContext context, string command)
        {
            string answer = OkAnswer;
            Program.Log("  command: " + command);
            switch (command)
            {
                case "StartWritingFiles":
                    // The files and then their table follow; the old ones are dropped.
                    mFileTable.Clear();
                    mStorage.SetLength(0);
                    break;
                case "ClearScheme":
                    mScheme = null;
                    mFileTable.Clear();
                    mStorage.SetLength(0);
                    break;
                case "RebootDevice":
                    break;
                case "start_firmware_update":
                    if (mFirmwareSize < 0)
                    {
                        answer = "No firmware info";
                        break;
                    }
                    mFirmware = new MemoryStream();
                    break;
                case "finish_firmware_update":
                    if (mFirmware == null)
                    {
                        answer = "No firmware update started";
                    }
                    else if (mFirmware.Length != mFirmwareSize)
                    {
                        answer = "Firmware " + mFirmwareName + ": " + mFirmware.Length + " of " + mFirmwareSize + " bytes received";
                    }
                    else
                    {
                        Program.Log("  firmware " + mFirmwareName + " (" + mFirmwareSize + " bytes) received");
                        mFirmware = null;
                        mFirmwareSize = -1;
                    }
                    break;
                case "stop_firmware_update":
                    mFirmware = null;
                    mFirmwareSize = -1;
                    break;
                default:
                    __Answer(context, 400, "Unknown command");
                    return;
            }
            __Answer(context, 200, answer);
        }

        private void __Files(HttpListenerContext context, bool write, string range, byte[] body)
        {
            uint from, to, size;
            if (!__ParseRange(range, out from, out to, out size))
            {
                __Answer(context, 400, "Content-Range required");
                return;
            }

            // A write puts the body at 'from'; a read gives back the bytes from 'from' to 'to'.
            if (write)
            {
                mStorage.Position = from;
                mStorage.Write(body, 0, body.Length);
                __Answer(context, 200, OkAnswer);
                return;
            }

            if (to < from || to > mStorage.Length)
            {
                __Answer(context, 416, "Range not stored");
                return;
            }
            byte[] data = new byte[to - from];
            Array.Copy(mStorage.GetBuffer(), from, data, 0, data.Length);
            __Answer(context, 200, data, "application/octet-stream");
        }

        private void __SetFileTable(HttpListenerContext context, byte[] body)
        {
            var fs = __ReadNodes(body).FirstOrDefault();
            if (fs == null || fs.Tag != Tags.FileSystem)
            {
                __Answer(context, 400, "Invalid file table");
                return;
            }

            var files = new List<FileEntry>();
            foreach (var file in fs.Nodes.Where(n => n.Tag == Tags.File))
            {
                files.Add(new FileEntry()
                {
                    Name = (string)__Child(file, Tags.FileName)?.Data,
                    Address = Convert.ToUInt32(__Child(file, Tags.FileAddress)?.Data),
                    Size = Convert.ToUInt32(__Child(file, Tags.FileSize)?.Data),
                });
            }
            var filesNum = __Child(fs, Tags.FilesNum);
            if (filesNum == null || Convert.ToInt32(filesNum.Data) != files.Count)
            {
                __Answer(context, 400, "File count does not match");
                return;
            }

            mFileTable = files;
            Program.Log("  file table: " + string.Join(", ", files.Select(f => f.Name + "@" + f.Address + "+" + f.Size)));
            __Answer(context, 200, OkAnswer);
        }

        /// <summary>
        /// The form PhotoAnalyzer's SimpleFileSystem is read from (CALLEREX XML serializer).
        /// </summary>
        private XElement __FileTableXml()
        {
            return new XElement("Filesystem",
                new XElement("Files", mFileTable.Select(f => new XElement("File",
                    new XElement("FileName", f.Name),
                    new XElement("FileAddress", f.Address),
                    new XElement("FileSize", f.Size)))));
        }

        private void __FirmwareInfo(HttpListenerContext context, byte[] body)
        {
            var nodes = __ReadNodes(body);
            var name = nodes.FirstOrDefault(n => n.Tag == Tags.FileName);
            var size = nodes.FirstOrDefault(n => n.Tag == Tags.FileSize);
            if (name == null || size == null)
            {
                __Answer(context, 400, "Invalid firmware info");
                return;
            }
            mFirmwareName = (string)name.Data;
            mFirmwareSize = Convert.ToInt32(size.Data);
            mFirmware = null;
            __Answer(context, 200, OkAnswer);
        }

        private void __FirmwareData(HttpListenerContext context, string range, byte[] body)
        {
            uint from, to, size;
            if (mFirmware == null)
            {
                __Answer(context, 409, "Firmware update not started");
                return;
            }
            if (!__ParseRange(range, out from, out to, out size))
            {
                __Answer(context, 400, "Content-Range required");
                return;
            }
            mFirmware.Position = from;
            mFirmware.Write(body, 0, body.Length);
            __Answer(context, 200, OkAnswer);
        }

        private static bool __ParseRange(string range, out uint from, out uint to, out uint size)
        {
            from = to = size = 0;
            var m = range == null ? null : ContentRangeFormat.Match(range.Trim());
            if (m == null || !m.Success)
            {
                return false;
            }
            return uint.TryParse(m.Groups[1].Value, out from) && uint.TryParse(m.Groups[2].Value, out to) && uint.TryParse(m.Groups[3].Value, out size);
        }

        private static Node<byte> __Child(Node<byte> node, byte tag)
        {
            return node.Nodes.FirstOrDefault(n => n.Tag == tag);
        }

        /// <summary>
        /// Reads the top-level nodes of a body; a malformed body gives none.
        /// </summary>
        private static List<Node<byte>> __ReadNodes(byte[] body)
        {
            var nodes = new List<Node<byte>>();
            var ms = new MemoryStream(body);
            var reader = new FastReader<byte>(ByteTagConverter.Instance, new BitStreamReader(ms));
            try
            {
                while (ms.Position < ms.Length)
                {
                    nodes.Add(new Node<byte>(reader));
                }
            }
            catch (Exception ex)
            {
                Program.Log("  malformed body: " + ex.Message);
                nodes.Clear();
            }
            return nodes;
        }

        private static byte[] __Write(Node<byte> node)
        {
            var ms = new MemoryStream();
            node.WriteTo(new FastWriter<byte>(ByteTagConverter.Instance, new BitStreamWriter(ms)));
            return ms.ToArray();
        }

        private static void __Answer(HttpListenerContext context, int status, string text)
        {
            __Answer(context, status, Encoding.ASCII.GetBytes(text), "text/plain");
        }

        private static void __Answer(HttpListenerContext context, int status, byte[] data, string contentType)
        {
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }
    }
}
