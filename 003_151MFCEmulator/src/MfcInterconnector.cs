/*
 * Drives HTTP transactions with a device at a given IP and port, here the project upload, and
 * reports progress and outcome through two events. UploadProject runs on the caller's thread,
 * takes a single busy flag under a lock, then awaits a chain of blocking HttpWebRequest calls that
 * __TryMakeRequest moves onto the thread pool. The request helpers share state through fields:
 * each stores reply or error text in mMessage, the /info reply fills mVersion, and mLogic and
 * mDevFs must be set before the scheme and file transfers read them. Every upload path that took
 * the busy flag ends in __TerminateTransaction, which clears it and raises TransactionEvent.
 */
using System;
using System.IO;
using PhotoAnalyzer;
using System.Net;
using System.Text;
using CALLEREX.UniSerialization;
using System.Threading.Tasks;
using CALLEREX.Description;
using System.Collections.Generic;

using CALLEREX;
using UniContainer;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Single instance reached through Instance(); the private constructor blocks other instances, so
/// every caller shares the one busy flag and the one set of request fields.
/// </summary>
internal class MfcInterconnector
{
    /// <summary>
    /// Carries status or error text; __EmitMessage and __TerminateTransaction skip empty text, so
    /// handlers get no empty messages from them.
    /// </summary>
    public delegate void MessageHandler(Transaction transaction, string message);
    public event MessageHandler MessageEvent;

    /// <summary>
    /// Payload of TransactionEvent; the upload path fills IP and Result, adds DeviceVersion only on
    /// a version conflict, and leaves ProjectFilePath null.
    /// </summary>
    public class TransactionArgs
    {
        public string IP { get; }
        public Result Result { get; }
        public string ProjectFilePath { get; }
        public Version DeviceVersion { get; }
        public TransactionArgs(string ip, Result result, string projectFilePath, Version deviceVersion)
        {
            IP = ip;
            Result = result;
            ProjectFilePath = projectFilePath;
            DeviceVersion = deviceVersion;
        }
    }

    public delegate void TransactionHandler(Transaction transaction, TransactionArgs args);
    public event TransactionHandler TransactionEvent;

    public enum UploadType
    {
        WithVersionCheck,
        WithoutVersionCheck
    }

    public enum Transaction
    {
        None,
        Download,
        Upload,
        Remove,
        GetVersion,
        Reboot,
        FirmwareUpdate,
        GetConfiguration,
        SetConfiguration
    }

    /// <summary>
    /// Outcome passed to TransactionEvent; the upload path produces Ok, Error or
    /// VersionConflictDuringUpload, or Error from a failed request step.
    /// </summary>
    public enum Result
    {
        Ok,
        Error,
        DoneWithErrors,
        FirmwareUpdateAborted,
        VersionConflictDuringUpload
    }

    public static class Messages
    {
        public static readonly string Busy = "Busy. Wait for the end of the previous transaction.";
        public static readonly string NoScheme = "No scheme in device.";
        public static readonly string InternalError = "An internal error has occurred.";
        public static readonly string FailedToCreateFolder = "Failed to create folder.";
        public static readonly string InvalidIP = "Invalid device IP address.";
        public static readonly string InvalidStream = "Invalid stream.";
        public static readonly string InvalidDeviceVersion = "Invalid device version.";
        public static readonly string InvalidFirmwareData = "Invalid firmware data.";
        public static readonly string InvalidDeviceConfiguration = "Invalid device configuration.";

        public static readonly string ProjectReceivedFromMFC = "Project downloaded successfully.";

        public static readonly string SchemeTransferring = "Scheme transferring...";

        public static readonly string FirmwareUpdateAborted = "Firmware update was aborted.";
        public static readonly string StartFirmwareUpdate = "Firmware update started.";

        public static readonly string StartGettingConfiguration = "Configuration request...";
        public static readonly string ConfigurationReceived = "Configuration received successfully.";
        public static readonly string ConfigurationTransferred = "Configuration transferred successfully.";
    }

    public static class HttpUrl
    {
        private static readonly string Preamble = "http://";

        public enum RequestType
        {
            Command = 0,
            EntityScheme,
            Files,
            SimpleFs,
            Status,
            Info,
            Config,
            DeviceParameters,
            FirmwareInfo,
            FirmwareUpdate
        }

        /// <summary>
        /// Indexed by the RequestType value, so entry order must match the enum order exactly; a
        /// new request type needs its path inserted at the same position.
        /// </summary>
        private static readonly string[] Requests =
        {
            "/command",
            "/entity_scheme",
            "/files",
            "/simple_fs",
            "/status",
            "/info",
            "/config",
            "/device_parameters",
            "/firmware_info",
            "/firmware_update"
        };


        public static string Get(string ip, int port, RequestType type)
        {
            var builder = new StringBuilder(256);

            builder.Append(Preamble);
            builder.Append(ip);
            builder.Append(":");
            builder.Append(port);

            // There is no range check; a value outside 0..9 makes the array index throw
            // IndexOutOfRangeException.
            var index = (int)type;

            builder.Append(Requests[index]);

            return builder.ToString();
        }
    }

    public static class Configuration
    {
        /// <summary>
        /// Milliseconds, since it is assigned to HttpWebRequest.Timeout through the
        /// HttpRequestTimeout property, whose default it is.
        /// </summary>
        public static readonly int HttpRequestTimeout = 1500;

        /// <summary>
        /// Fixed capacities of the MemoryStreams that hold the serialized scheme and file table; a
        /// MemoryStream over a fixed array cannot grow, so the data must fit.
        /// </summary>
        public static readonly int BufferSizeForScheme = 32768;
        public static readonly int FileTableBufferSize = 16384;

        public static readonly int BufferSizeForProfile = 16384;

        public static readonly string MfcProjectExt = ".zip";
        public static readonly string MfcFirmwareFilename = "app.bin";

        public static readonly string MfcFirmwareSignature = "151-MFC";
    }

    /// <summary>
    /// Set under mCS in __TryTakeTransactionPermission and cleared by __TerminateTransaction.
    /// </summary>
    private bool mBusy = false;
    private object mCS = new object();
    private List<SfsFile> mDevFs = null;
    private string mProjectFilePath = null;

    /// <summary>
    /// Text of the last reply or request error; UploadProject passes it on as the message when a
    /// step ends the transaction.
    /// </summary>
    private string mMessage = string.Empty;

    private CALLEREX.Logic mLogic;
    /// <summary>
    /// Device firmware version parsed from the /info reply; compared with the project's profile
    /// version before an upload.
    /// </summary>
    private Version mVersion;

    private bool mFirmwareUpdateCanceled = false;
    private int mFirmwareDownloadPercent = 0;

    private CALLEREX.DeviceSettings mDevSettings;
    private CALLEREX.Description.ProfileDescription mDevProfile;
    
    private static readonly MfcInterconnector mInstance = new MfcInterconnector();

    public static bool IsIpValid(string ip)
    {
        IPAddress ipAddress;
        return IPAddress.TryParse(ip, out ipAddress);
    }

    public static MfcInterconnector Instance()
    {
        return mInstance;
    }

    private MfcInterconnector()
    {

    }

    /// <summary>
    /// Sends a message without touching the busy flag or raising TransactionEvent, which is why the
    /// Busy rejection uses it: the running transaction still owns the flag.
    /// </summary>
    private void __EmitMessage(Transaction transaction, string message)
    {
        if (!string.IsNullOrEmpty(message))
        {
            MessageEvent?.Invoke(transaction, message);
        }
    }

    /// <summary>
    /// Test-and-set under mCS: returns true only to the caller that changed mBusy from false to
    /// true, so two concurrent uploads cannot both proceed.
    /// </summary>
    private bool __TryTakeTransactionPermission()
    {
        var isBusy = false;

        lock (mCS)
        {
            isBusy = mBusy;
            if (!mBusy)
            {
                mBusy = true;
            }
        }
        return !isBusy;
    }

    /// <summary>
    /// Clears the busy flag before raising the events, so a handler may start the next transaction
    /// from inside the callback; the message event fires before the transaction event.
    /// </summary>
    private void __TerminateTransaction(string message, Transaction transaction, TransactionArgs args)
    {
        mBusy = false;
        if (!string.IsNullOrEmpty(message))
        {
            MessageEvent?.Invoke(transaction, message);
        }
        TransactionEvent?.Invoke(transaction, args);
    }

    private void __TerminateTransaction(string ip, string message, Transaction transaction, Result result)
    {
        __TerminateTransaction(message, transaction, new TransactionArgs(ip, result, null, null));
    }

    /// <summary>
    /// async void, so the caller cannot await it and learns the outcome only through
    /// TransactionEvent; when called from a UI thread each await resumes on that thread's
    /// synchronization context, so the events are raised there. Steps run in order: status check,
    /// optional version check, scheme, the StartWritingFiles command, then files and file table;
    /// the first non-Ok step ends the upload with its result and mMessage.
    /// </summary>
    public async void UploadProject(UploadType uploadType, string ip, int port, Logic logic, List<SfsFile> devFs)
    {
        var isTrancationPermitted = __TryTakeTransactionPermission();
        try
        {
            // Returning here leaves mBusy alone because another transaction holds it.
            if (!isTrancationPermitted)
            {
                __EmitMessage(Transaction.Upload, Messages.Busy);
                return;
            }

            if (!IsIpValid(ip))
            {
                __TerminateTransaction(ip, Messages.InvalidIP, Transaction.Upload, Result.Error);
                return;
            }

            // GET /status only confirms the device answers; its body goes to mMessage and any HTTP
            // or network failure becomes Result.Error.
            var checkConnectionResult = await __TryMakeRequest(() => __CheckConnection(ip, port));
            if (checkConnectionResult != Result.Ok)
            {
                __TerminateTransaction(ip, mMessage, Transaction.Upload, checkConnectionResult);
                return;
            }


            if (uploadType == UploadType.WithVersionCheck)
            {
                var requestVersionResult = await __TryMakeRequest(() => __GetDeviceVersion(ip, port));
                if (requestVersionResult != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.Upload, requestVersionResult);
                    return;
                }

                // A negative CompareTo means the device firmware is older than the project's
                // profile version, e.g. device 1.2 against profile 1.3; the upload stops with
                // VersionConflictDuringUpload and reports the device version.
                if (mVersion.CompareTo(logic.ProfileDescription.Version.ToVersion()) < 0)
                {
                    __TerminateTransaction(mMessage, Transaction.Upload, new TransactionArgs(ip, Result.VersionConflictDuringUpload, null, mVersion));
                    return;
                }
            }

            // Stored in fields because the transfer helpers run as parameterless lambdas on the
            // thread pool and read them from there.
            mLogic = logic;
            mDevFs = devFs;

            MessageEvent?.Invoke(Transaction.Upload, Messages.SchemeTransferring);

            var transferSchemeResult = await __TryMakeRequest(() => __TransferScheme(ip, port));
            if (transferSchemeResult != Result.Ok)
            {
                __TerminateTransaction(ip, mMessage, Transaction.Upload, transferSchemeResult);
                return;
            }
            
            var startWritingFilesResult = await __TryMakeRequest(() => __SendCommand(ip, port, "StartWritingFiles", null));
            if (startWritingFilesResult != Result.Ok)
            {
                __TerminateTransaction(ip, mMessage, Transaction.Upload, startWritingFilesResult);
                return;
            }

            // The last step's result is the upload result; mMessage then holds whatever that step
            // left, reply text or error text.
            var transferFilesResult = await __TryMakeRequest(() => __TransferFiles(ip, port));
            var uploadProjectResult = transferFilesResult;

            __TerminateTransaction(ip, mMessage, Transaction.Upload, uploadProjectResult);
        }
        catch (Exception)
        {
            __TerminateTransaction(ip, Messages.InternalError, Transaction.Upload, Result.Error);
        }
    }

    /// <summary>
    /// Keeps the whole reply, with NUL characters trimmed from both ends, in mMessage; the result
    /// is always Ok.
    /// </summary>
    private MfcInterconnector.Result __GetPlainTextAnswer(StreamReader reader)
    {
        mMessage = reader.ReadToEnd().Trim('\0');
        return Result.Ok;
    }

    /// <summary>
    /// Takes the first line containing "Firmware Version:", drops the first character of its last
    /// space-separated token and parses the rest, so "Firmware Version: v1.2.3" gives 1.2.3. A
    /// parse failure only prefixes mMessage with InvalidDeviceVersion; the result is still Ok.
    /// </summary>
    private MfcInterconnector.Result __GetPlainTextAnswerAndParseVersion(StreamReader reader)
    {
        mMessage = reader.ReadToEnd().Trim('\0');

        using (var stringReader = new StringReader(mMessage))
        {
            string line;
            while ((line = stringReader.ReadLine()) != null)
            {
                if (!line.Contains("Firmware Version:"))
                {
                    continue;
                }

                try
                {
                    mVersion = System.Version.Parse(line.Split(' ').Last().Substring(1));
                }
                catch (Exception)
                {
                    mMessage = Messages.InvalidDeviceVersion + " " + mMessage;
                }

                break;
            }
        }
        
        return Result.Ok;
    }

    public int HttpRequestTimeout { get; set; } = Configuration.HttpRequestTimeout;

    /// <summary>
    /// Sends a GET with the configured timeout and no keep-alive, optionally with a Content-Range
    /// header "bytes from-to/size", and hands the reply stream to action. Any exception, including
    /// the WebException GetResponse throws for an error status, sets mMessage to the address and
    /// returns Error.
    /// </summary>
    private Result __GetRequest(Func<StreamReader, Result> action, string address, Content_Range range = null)
    {
        try
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(address);

            httpWebRequest.Timeout = this.HttpRequestTimeout;
            httpWebRequest.KeepAlive = false;
            
            var result = Result.Ok;

            if (range != null)
            {
                httpWebRequest.Headers.Add(
                    HttpRequestHeader.ContentRange,
                    $"bytes {range.from}-{range.to}/{range.size}");
            }

            using (var response = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                StreamReader responseStreamReader = new StreamReader(response.GetResponseStream());

                result = action.Invoke(responseStreamReader);
            }

            return result;
        }
        catch
        {
            mMessage = "Error GET request to " + address;
        }

        return Result.Error;
    }


    /// <summary>
    /// Runs the blocking request on the thread pool so the awaiting caller is not blocked;
    /// exceptions from action are rethrown at the await.
    /// </summary>
    private async Task<Result> __TryMakeRequest(Func<Result> action)
    {
        return await Task.Run(action);
    }


    private Result __CheckConnection(string ip, int port)
    {
        return __GetRequest(__GetPlainTextAnswer, MfcInterconnector.HttpUrl.Get(ip, port, MfcInterconnector.HttpUrl.RequestType.Status));
    }

    private Result __GetDeviceVersion(string ip, int port)
    {
        return __GetRequest(__GetPlainTextAnswerAndParseVersion, MfcInterconnector.HttpUrl.Get(ip, port, MfcInterconnector.HttpUrl.RequestType.Info));
    }

    /// <summary>
    /// Only the first payloadSize bytes of content are sent, which lets callers pass an oversized
    /// buffer together with the length actually written. With a null action the reply is not read
    /// and the result stays Ok; failures set mMessage and return Error as in __GetRequest.
    /// </summary>
    private Result __PostRequest(Func<StreamReader, Result> action, string contentType, byte[] content, int payloadSize, string address, Content_Range range = null)
    {
        try
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(address);

            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = contentType;
            httpWebRequest.Timeout = this.HttpRequestTimeout;
            httpWebRequest.KeepAlive = false;

            var result = Result.Ok;

            if (range != null)
            {
                httpWebRequest.Headers.Add(
                    HttpRequestHeader.ContentRange,
                    $"bytes {range.from}-{range.to}/{range.size}");
            }

            httpWebRequest.ContentLength = payloadSize;
            Stream requestStream = httpWebRequest.GetRequestStream();
            requestStream.Write(content, 0, payloadSize);
            requestStream.Close();

            using (var response = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                StreamReader responseStreamReader = new StreamReader(response.GetResponseStream());
                if (action != null)
                {
                    result = action.Invoke(responseStreamReader);
                }
            }

            return result;
        }
        catch
        {
            mMessage = "Error POST request to " + address;
        }

        return Result.Error;
    }

    /// <summary>
    /// Posts the command name as ASCII text to /command.
    /// </summary>
    private Result __SendCommand(string ip, int port, string command, Func<StreamReader, Result> action)
    {
        var tempArray = Encoding.ASCII.GetBytes(command);
        return __PostRequest(action, "text/plain", tempArray, tempArray.Length, MfcInterconnector.HttpUrl.Get(ip, port, MfcInterconnector.HttpUrl.RequestType.Command));
    }

    /// <summary>
    /// Serializes mLogic into the 32768-byte buffer; ms.Position afterwards is the number of bytes
    /// written and becomes the payload size.
    /// </summary>
    private Result __TransferScheme(string ip, int port)
    {
        var tempArray = new byte[MfcInterconnector.Configuration.BufferSizeForScheme];
        var ms = new System.IO.MemoryStream(tempArray);
        var usc = new CALLEREX.UniSerialization.UniContainerLogicSerializator(ms);
        
        usc.SerializeScheme(mLogic);

        return __PostRequest(__GetPlainTextAnswer, "application/octet-stream", tempArray, (int)ms.Position, MfcInterconnector.HttpUrl.Get(ip, port, MfcInterconnector.HttpUrl.RequestType.EntityScheme));
    }


    /// <summary>
    /// Sends each file in chunks of at most 4096 bytes to /files, addressing each chunk through the
    /// Content-Range "from" value, file.address plus the offset within the file; to and size are
    /// sent as 0. A file of 10000 bytes goes out as 4096, 4096 and 1808 bytes at offsets 0, 4096
    /// and 8192, and a file of size 0 sends nothing.
    /// </summary>
    private Result __TransferFiles(string ip, int port)
    {
        foreach (var file in mDevFs)
        {
            var I = 0;
            var dataSize = (int)file.size;

            while (dataSize > 0)
            {
                var data = file.file.Skip(I).Take(dataSize > 4096 ? 4096 : dataSize).ToArray();

                var result = __PostRequest(null, "application/octet-stream", data, data.Length, MfcInterconnector.HttpUrl.Get(ip, port, MfcInterconnector.HttpUrl.RequestType.Files), new Content_Range
                {
                    from = (UInt32)I + file.address,
                    to = 0,
                    size = 0
                });

                // The first failed chunk ends the transfer, so the file table below is not sent.
                if (result != Result.Ok)
                {
                    return result;
                }

                I += data.Length;
                dataSize -= data.Length;
            }
        }

        // After all data, the file table serialized from mDevFs is posted to /simple_fs; its
        // result is the result of the whole transfer, and with an empty list only the table is
        // sent.
        var tempArray = new byte[MfcInterconnector.Configuration.FileTableBufferSize];

        var ms = new System.IO.MemoryStream(tempArray);
        var serializer = new CALLEREX.UniSerialization.UniContainerLogicSerializator(ms);
        serializer.SerializeFs(mDevFs);

        return __PostRequest(null, "application/octet-stream", tempArray, (int)ms.Position, MfcInterconnector.HttpUrl.Get(ip, port, MfcInterconnector.HttpUrl.RequestType.SimpleFs));
    }
}
