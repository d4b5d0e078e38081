/*
 * Runs request/response transactions against a device over plain HTTP: downloading and uploading a
 * project, removing it, reading the version, rebooting, updating firmware, and reading or writing
 * device settings. Each public operation is an async void method that first claims a single busy
 * flag. It then chains synchronous HTTP helpers, each run on the thread pool through
 * __TryMakeRequest, and stops at the first intermediate step that does not return Result.Ok.
 * Helpers pass data through shared instance fields: mMessage carries the last device reply or
 * error text, and mVersion, mDevFs, mDevProfile and mDevSettings carry data from one step to the
 * next. Every path that got the flag ends in __TerminateTransaction, which clears the flag and
 * raises MessageEvent and TransactionEvent, so callers learn results only through those events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

using PhotoAnalyzerDrawing;
using CALLEREX;
using CALLEREX.Description;
using CALLEREX.Serialization;
using CALLEREX.UniSerialization;

namespace PhotoAnalyzer
{
    /// <summary>
    /// Process-wide singleton reached through Instance(). All operations share one set of fields,
    /// so only one transaction may run at a time; any other request is turned away with
    /// Messages.Busy.
    /// </summary>
    public class MfcInterconnector
    {
        /// <summary>
        /// Fixed limits and names. The three buffer sizes are the full capacities of the fixed
        /// arrays that the scheme, the file table and the device settings are serialized into.
        /// </summary>
        public static class Configuration
        {
            /// <summary>
            /// Default request timeout in milliseconds, the unit HttpWebRequest.Timeout takes. It
            /// is copied into mHttpRequestTimeout and can be changed through HttpRequestTimeout.
            /// </summary>
            public static readonly int HttpRequestTimeout = 1500;
            public static readonly int BufferSizeForScheme = 32 * 1024;
            public static readonly int FileTableBufferSize = 16 * 1024;
            public static readonly int BufferSizeForProfile = 16 * 1024;

            /// <summary>
            /// __ReceiveFiles saves only device files with this extension to disk. The match uses
            /// == and is exact and case-sensitive.
            /// </summary>
            public static readonly string MfcProjectExt = ".zip";
            /// <summary>
            /// Name sent in the firmware info block ahead of the firmware bytes.
            /// </summary>
            public static readonly string MfcFirmwareFilename = "app.bin";
            public static readonly string MfcFirmwareSignature = "151-MFC";
        }

        /// <summary>
        /// Tells event handlers which public operation a message or result belongs to.
        /// </summary>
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
            SetConfiguration,
        };

        /// <summary>
        /// Outcome of each step and of a whole transaction. DoneSuccessfully has the same value as
        /// Ok, so the two compare equal.
        /// </summary>
        public enum Result
        {
            Ok,
            DoneSuccessfully = Ok,
            Error,
            /// <summary>
            /// Returned when a device answer is read but is not the expected OK text; see
            /// __GetAndCheckPlainTextAnswer.
            /// </summary>
            DoneWithErrors,
            FirmwareUpdateAborted,
            /// <summary>
            /// Reported when the device firmware version is lower than the version in the logic's
            /// profile.
            /// </summary>
            VersionConflictDuringUpload,
        };

        /// <summary>
        /// Chooses whether UploadProject first queries the device version and refuses to upload to
        /// an older device.
        /// </summary>
        public enum UploadType
        { 
            WithVersionCheck,
            WithoutVersionCheck,
        };

        /// <summary>
        /// Immutable result payload for TransactionEvent. Fields a transaction does not produce are
        /// null or ProjectFileType.Unknown, as the short __TerminateTransaction overload builds
        /// them.
        /// </summary>
        public class TransactionArgs
        {
            public string IP          { get; }
            public Result Result      { get; }
            public ProjectFileType ProjectFileType { get; }
            public string ProjectFilePath { get; }
            public DeviceSettings DeviceSettings { get; }
            public ProfileDescription DeviceProfile { get; }
            public Version DeviceVersion { get; }

            public TransactionArgs(string ip, Result result, ProjectFileType projectFileType, string projectFilePath, 
                                   DeviceSettings deviceSettings, ProfileDescription deviceProfile, Version deviceVersion)
            {
                IP = ip;
                Result = result;
                ProjectFileType = projectFileType;
                ProjectFilePath = projectFilePath;
                DeviceSettings = deviceSettings;
                DeviceProfile = deviceProfile;
                DeviceVersion = deviceVersion;
            }
        }

        /// <summary>
        /// Returns the single instance created when the class is first used. The constructor is
        /// private, so no other instance can exist.
        /// </summary>
        public static MfcInterconnector Instance()
        {
            return mInstance;
        }

        public delegate void MessageHandler(Transaction transaction, string message);
        public delegate void TransactionHandler(Transaction transaction, TransactionArgs args);
        /// <summary>
        /// Receives the share of firmware bytes already posted, as a whole percent up to 100. It is
        /// raised on the thread-pool thread running __SendFirmware.
        /// </summary>
        public delegate void FirmwareDownloadPercentChangedHandler(int value);
        /// <summary>
        /// Progress and status text. It is raised only for non-empty messages and can fire more
        /// than once per transaction.
        /// </summary>
        public event MessageHandler MessageEvent;
        /// <summary>
        /// Raised once, after the final message, when a transaction that got the busy flag ends; it
        /// carries the full result.
        /// </summary>
        public event TransactionHandler TransactionEvent;
        public event FirmwareDownloadPercentChangedHandler FirmwareDownloadPercentChangedEvent;

        /// <summary>
        /// Accepts any text IPAddress.TryParse accepts, IPv4 or IPv6. The parsed address is
        /// discarded and the original string goes into the URL.
        /// </summary>
        public static bool IsIpValid(string ip)
        {
            return IPAddress.TryParse(ip, out _);
        }

        /// <summary>
        /// Checks the device status, then reads the file table and files through __ReceiveFiles.
        /// The TransactionEvent carries the saved project path and type (or Unknown and null when
        /// nothing was saved) plus whatever mVersion held.
        /// </summary>
        public async void DownloadProject(string ip, int port)
        {
            // Taken outside the try. On the Busy branch nothing resets mBusy, because the flag
            // belongs to the transaction already running.
            bool transactionPermission = __TryTakeTransactionPermission();
            try
            {
                if (!transactionPermission)
                {
                    __EmitMessage(Transaction.Download, MfcInterconnector.Messages.Busy);
                    return;
                }

                if (!IsIpValid(ip))
                {
                    __TerminateTransaction(ip, MfcInterconnector.Messages.InvalidIP, Transaction.Download, Result.Error);
                    return;
                }

                // The status request runs on the thread pool. On failure, mMessage already holds
                // the error text set by __GetRequest, and that text is passed on.
                var checkConnectionTaskRes = await __TryMakeRequest(() =>
                {
                    return __CheckConnection(ip, port);
                });

                if (checkConnectionTaskRes != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.Download, checkConnectionTaskRes);
                    return;
                }

                // Not wrapped in __TryMakeRequest, because __ReceiveFiles is itself async and
                // wraps each of its own requests.
                var receiveTaskRes = await __ReceiveFiles(ip, port);

                // Uses the long overload so the saved project path and type reach the handler.
                // With no scheme on the device, the result is still Ok and mMessage is
                // Messages.NoScheme.
                __TerminateTransaction(mMessage,
                                        MfcInterconnector.Transaction.Download,
                                        new TransactionArgs(ip, receiveTaskRes, mProjectFileType, mProjectFilePath, null, null, mVersion));
            }
            catch (Exception ex)
            {
                // Exceptions from any awaited step land here, so the busy flag is released through
                // __TerminateTransaction.
                Logger.Instance().Write(ex.ToString());
                __TerminateTransaction(ip, MfcInterconnector.Messages.InternalError, Transaction.Download, Result.Error);
            }
        }

        /// <summary>
        /// Sends a logic scheme and a file set in a fixed order: status check, optional version
        /// check, scheme, the StartWritingFiles command, every file in chunks, and finally the file
        /// table.
        /// </summary>
        public async void UploadProject(UploadType uploadType, string ip, int port, Logic logic, List<SfsFile> devFs)
        {
            bool transactionPermission = __TryTakeTransactionPermission();
            try
            {
                if (!transactionPermission)
                {
                    __EmitMessage(Transaction.Upload, MfcInterconnector.Messages.Busy);
                    return;
                }

                if (!IsIpValid(ip))
                {
                    __TerminateTransaction(ip, MfcInterconnector.Messages.InvalidIP, Transaction.Upload, Result.Error);
                    return;
                }

                var checkConnectionTask = await __TryMakeRequest(() =>
                {
                    return __CheckConnection(ip, port);
                });

                if (checkConnectionTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.Upload, checkConnectionTask);
                    return;
                }

                if (uploadType      == UploadType.WithVersionCheck)
                {
                    var deviceVersionTask = await __TryMakeRequest(() =>
                    {
                        return __GetDeviceVersion(ip, port);
                    });

                    if (deviceVersionTask != Result.Ok)
                    {
                        __TerminateTransaction(ip, mMessage, Transaction.Upload, deviceVersionTask);
                        return;
                    }

                    // Rejects the upload when the device version is lower than the profile
                    // version. For example, device 1.2 against profile 1.3 gives CompareTo -1 and
                    // VersionConflictDuringUpload, while an equal or newer device goes on.
                    // mVersion is assigned only when the info reply holds a parsable Firmware
                    // Version line.
                    if (mVersion.CompareTo(logic.ProfileDescription.Version.ToVersion()) < 0)
                    {
                        __TerminateTransaction(mMessage,
                                                    MfcInterconnector.Transaction.Upload,
                                                    new TransactionArgs(ip, Result.VersionConflictDuringUpload, ProjectFileType.Unknown, null, null, null, mVersion));
                        return;
                    }
                }

                // __TransferScheme and __TransferFiles take only ip and port and read their data
                // from these fields, so the fields must be set before those steps. This also
                // replaces any file list a previous download left in mDevFs.
                mLogic = logic;
                mDevFs = devFs;

                // Raised directly rather than through __EmitMessage; the text is a fixed non-empty
                // constant.
                MessageEvent?.Invoke(Transaction.Upload, MfcInterconnector.Messages.SchemeTransferring);

                var transferSchemeTask = await __TryMakeRequest(() =>
                {
                    return __TransferScheme(ip, port);
                });

                if (transferSchemeTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.Upload, transferSchemeTask);
                    return;
                }

                // Sent with no answer handler, so any successful HTTP response counts as Ok and
                // mMessage keeps the scheme reply.
                var writingFilesTask = await __TryMakeRequest(() =>
                {
                    return __SendCommand(ip, port, "StartWritingFiles", null);
                });

                if (writingFilesTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.Upload, writingFilesTask);
                    return;
                }

                var transferFilesTask = await __TryMakeRequest(() =>
                {
                    return __TransferFiles(ip, port);
                });

                // On success, mMessage still holds the device's reply to the scheme transfer,
                // since the file posts use no answer handler.
                __TerminateTransaction(ip, mMessage, Transaction.Upload, transferFilesTask);
            }
            catch (Exception ex)
            {
                Logger.Instance().Write(ex.ToString());
                __TerminateTransaction(ip, MfcInterconnector.Messages.InternalError, Transaction.Upload, Result.Error);
            }
        }

        /// <summary>
        /// Sends the ClearScheme command. __GetPlainTextAnswer accepts any reply, so once the POST
        /// succeeds the result is Ok and the device's reply text becomes the message.
        /// </summary>
        public async void RemoveProject(string ip, int port)
        {
            bool transactionPermission = __TryTakeTransactionPermission();
            try
            {
                if (!transactionPermission)
                {
                    __EmitMessage(Transaction.Remove, MfcInterconnector.Messages.Busy);
                    return;
                }

                if (!IsIpValid(ip))
                {
                    __TerminateTransaction(ip, MfcInterconnector.Messages.InvalidIP, Transaction.Remove, Result.Error);
                    return;
                }

                var checkConnectionTask = await __TryMakeRequest(() =>
                {
                    return __CheckConnection(ip, port);
                });

                if (checkConnectionTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.Remove, checkConnectionTask);
                    return;
                }

                var removeTask = await __TryMakeRequest(() =>
                {
                    return __SendCommand(ip, port, "ClearScheme", __GetPlainTextAnswer);
                });

                __TerminateTransaction(ip, mMessage, Transaction.Remove, removeTask);
            }
            catch(Exception ex)
            {
                Logger.Instance().Write(ex.ToString());
                __TerminateTransaction(ip, MfcInterconnector.Messages.InternalError, Transaction.Remove, Result.Error);
            }
        }

        /// <summary>
        /// GetVersion takes the permission like the other transactions but does not check the IP.
        /// </summary>
        public async void GetVersion(string ip, int port)
        {
            bool transactionPermission = __TryTakeTransactionPermission();
            try
            { 
                if (!transactionPermission)
                {
                    __EmitMessage(Transaction.GetVersion, MfcInterconnector.Messages.Busy);
                    return;
                }

                // With no IP check, an invalid address fails only when the request is built. That
                // gives Result.Error and the GET error text rather than Messages.InvalidIP.
                var checkConnectionTask = await __TryMakeRequest(() =>
                {
                    return __CheckConnection(ip, port);
                });

                if (checkConnectionTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.GetVersion, checkConnectionTask);
                    return;
                }

                var getVersionTask = await __TryMakeRequest(() =>
                {
                    return __GetDeviceVersion(ip, port);
                });

                // The version is passed as mVersion. If the info reply had no parsable version
                // line, the field keeps its earlier value, and a parse failure prefixes the
                // message with Messages.InvalidDeviceVersion.
                __TerminateTransaction(mMessage,
                                        MfcInterconnector.Transaction.GetVersion,
                                        new TransactionArgs(ip, getVersionTask, ProjectFileType.Unknown, null, null, null, mVersion));
            }
            catch
            {
                __TerminateTransaction(ip, MfcInterconnector.Messages.InternalError, Transaction.GetVersion, Result.Error);
            }
        }

        /// <summary>
        /// Same shape as RemoveProject but with the RebootDevice command; any reply text is
        /// accepted and reported as the message.
        /// </summary>
        public async void Reboot(string ip, int port)
        {
            bool transactionPermission = __TryTakeTransactionPermission();
            try
            {
                if (!transactionPermission)
                {
                    __EmitMessage(Transaction.Reboot, MfcInterconnector.Messages.Busy);
                    return;
                }

                if (!IsIpValid(ip))
                {
                    __TerminateTransaction(ip, MfcInterconnector.Messages.InvalidIP, Transaction.Reboot, Result.Error);
                    return;
                }

                var checkConnectionTask = await __TryMakeRequest(() =>
                {
                    return __CheckConnection(ip, port);
                });

                if (checkConnectionTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.Reboot, checkConnectionTask);
                    return;
                }

                var rebootTask = await __TryMakeRequest(() =>
                {
                    return __SendCommand(ip, port, "RebootDevice", __GetPlainTextAnswer);
                });

                __TerminateTransaction(ip, mMessage, Transaction.Reboot, rebootTask);
            }
            catch (Exception ex)
            {
                Logger.Instance().Write(ex.ToString());
                __TerminateTransaction(ip, MfcInterconnector.Messages.InternalError, Transaction.Reboot, Result.Error);
            }
        }

        /// <summary>
        /// Only sets a flag, so it can be called from any thread. It takes effect after the current
        /// firmware chunk is posted; a call made before an update passes its input checks is
        /// cleared when that update starts.
        /// </summary>
        public void CancelFirmwareUpdate()
        {
            mFirmwareUpdateCanceled = true;
        }

        /// <summary>
        /// Sends a firmware image in four steps: an info block with name and length, a start
        /// command, 4 KB chunks, and a finish command. A cancel during the chunks ends with
        /// FirmwareUpdateAborted instead of sending finish.
        /// </summary>
        public async void UpdateFirmware(string ip, int port, byte[] firmwareData)
        {
            bool transactionPermission = __TryTakeTransactionPermission();
            try
            {
                if (!transactionPermission)
                {
                    __EmitMessage(Transaction.FirmwareUpdate, MfcInterconnector.Messages.Busy);
                    return;
                }

                if (!IsIpValid(ip))
                {
                    __TerminateTransaction(ip, MfcInterconnector.Messages.InvalidIP, Transaction.FirmwareUpdate, Result.Error);
                    return;
                }

                // An empty image is refused before any request is made.
                if (firmwareData == null ||
                    firmwareData.Length == 0)
                {
                    __TerminateTransaction(ip, MfcInterconnector.Messages.InvalidFirmwareData, Transaction.FirmwareUpdate, Result.Error);
                    return;
                }

                // Cleared only after the input checks pass, so a cancel left over from before this
                // call cannot abort it. Any cancel from here on is seen by __SendFirmware.
                mFirmwareUpdateCanceled = false;

                var checkConnectionTask = await __TryMakeRequest(() =>
                {
                    return __CheckConnection(ip, port);
                });

                if (checkConnectionTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.FirmwareUpdate, checkConnectionTask);
                    return;
                }

                __EmitMessage(Transaction.FirmwareUpdate, MfcInterconnector.Messages.StartFirmwareUpdate);

                // The device must answer OK to the info block. Any other body ends the update with
                // DoneWithErrors and the device text as the message.
                var sendFirmwareInfoTask = await __TryMakeRequest(() => 
                {
                    return __SendFirmwareInfo(ip, port, firmwareData);
                });

                if (sendFirmwareInfoTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.FirmwareUpdate, sendFirmwareInfoTask);
                    return;
                }

                var startFirmwareUpdateTask = await __TryMakeRequest(() =>
                {
                    return __SendCommand(ip, port, "start_firmware_update", __GetAndCheckPlainTextAnswer);
                });

                if (startFirmwareUpdateTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.FirmwareUpdate, startFirmwareUpdateTask);
                    return;
                }

                // When canceled midway, __SendFirmware still returns Ok after sending
                // stop_firmware_update. The cancel is therefore detected by the flag check below,
                // not by this result.
                var sendFirmwareTask = await __TryMakeRequest(() => 
                {
                    return __SendFirmware(ip, port, firmwareData);
                });
                if (sendFirmwareTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.FirmwareUpdate, sendFirmwareTask);
                    return;
                }

                // Reset here so the next update does not start already canceled.
                if (mFirmwareUpdateCanceled)
                {
                    mFirmwareUpdateCanceled = false;
                    __TerminateTransaction(ip, MfcInterconnector.Messages.FirmwareUpdateAborted, Transaction.FirmwareUpdate, Result.FirmwareUpdateAborted);
                    return;
                }

                var finishFirmwareUpdateTask = await __TryMakeRequest(() =>
                {
                    return __SendCommand(ip, port, "finish_firmware_update", __GetAndCheckPlainTextAnswer);
                });

                __TerminateTransaction(ip, mMessage, Transaction.FirmwareUpdate, finishFirmwareUpdateTask);
            }
            catch(Exception ex)
            {
                Logger.Instance().Write(ex.ToString());
                __TerminateTransaction(ip, MfcInterconnector.Messages.InternalError, Transaction.FirmwareUpdate, Result.Error);
            }
        }

        /// <summary>
        /// Builds the device settings in three dependent reads. Info sets mVersion; config builds
        /// mDevProfile stamped with that version plus a fresh mDevSettings from its device
        /// description; device_parameters then fills that mDevSettings in place.
        /// </summary>
        public async void GetConfiguration(string ip, int port)
        {
            bool transactionPermission = __TryTakeTransactionPermission();
            try
            {
                if (!transactionPermission)
                {
                    __EmitMessage(Transaction.GetConfiguration, MfcInterconnector.Messages.Busy);
                    return;
                }

                if (!IsIpValid(ip))
                {
                    __TerminateTransaction(ip, MfcInterconnector.Messages.InvalidIP, Transaction.GetConfiguration, Result.Error);
                    return;
                }

                __EmitMessage(Transaction.GetConfiguration, MfcInterconnector.Messages.StartGettingConfiguration);

                var checkConnectionTask = await __TryMakeRequest(() => 
                {
                    return __CheckConnection(ip, port);
                });

                if (checkConnectionTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.GetConfiguration, checkConnectionTask);
                    return;
                }

                var getVersionTask = await __TryMakeRequest(() =>
                {
                    return __GetDeviceVersion(ip, port);
                });

                if (getVersionTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.GetConfiguration, getVersionTask);
                    return;
                }

                // Shows the device's info reply text as progress before the profile is loaded.
                __EmitMessage(Transaction.GetConfiguration, mMessage);

                var loadParamsTask = await __TryMakeRequest(() =>
                {
                    return __LoadParams(ip, port);
                });

                if (loadParamsTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.GetConfiguration, loadParamsTask);
                    return;
                }

                // Must follow __LoadParams, because __GetDeviceSettings deserializes into the
                // mDevSettings object that step created.
                var getConfigurationTask = await __TryMakeRequest(() =>
                {
                    return __GetCurrentDeviceConfiguration(ip, port);
                });

                if (getConfigurationTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.GetConfiguration, getConfigurationTask);
                    return;
                }

                // The result is Ok here. The handler receives the filled settings, the profile and
                // the version.
                __TerminateTransaction(Messages.ConfigurationReceived, 
                                        Transaction.GetConfiguration, 
                                        new TransactionArgs(ip, getConfigurationTask, ProjectFileType.Unknown, null, mDevSettings, mDevProfile, mVersion));

            }
            catch(Exception ex)
            {
                Logger.Instance().Write(ex.ToString());
                __TerminateTransaction(ip, MfcInterconnector.Messages.InternalError, Transaction.GetConfiguration, Result.Error);
            }
        }

        /// <summary>
        /// Serializes the given settings into a 16 KB buffer and posts them to device_parameters.
        /// The reply text is shown, then a fixed success message ends the transaction.
        /// </summary>
        public async void SetConfiguration(string ip, int port, DeviceSettings deviceSettings)
        {
            bool transactionPermission = __TryTakeTransactionPermission();
            try
            {
                if (!transactionPermission)
                {
                    __EmitMessage(Transaction.SetConfiguration, MfcInterconnector.Messages.Busy);
                    return;
                }

                if (!IsIpValid(ip))
                {
                    __TerminateTransaction(ip, MfcInterconnector.Messages.InvalidIP, Transaction.SetConfiguration, Result.Error);
                    return;
                }

                // Checked before any request, so a null never reaches the serializer.
                if (deviceSettings == null)
                {
                    __TerminateTransaction(ip, MfcInterconnector.Messages.InvalidDeviceConfiguration, Transaction.SetConfiguration, Result.Error);
                    return;
                }

                var checkConnectionTask = await __TryMakeRequest(() =>
                {
                    return __CheckConnection(ip, port);
                });

                if (checkConnectionTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.SetConfiguration, checkConnectionTask);
                    return;
                }

                var sendConfigurationTask = await __TryMakeRequest(() =>
                {
                    return __SendConfiguration(ip, port, deviceSettings);
                });

                if (sendConfigurationTask != Result.Ok)
                {
                    __TerminateTransaction(ip, mMessage, Transaction.SetConfiguration, sendConfigurationTask);
                    return;
                }

                // __GetPlainTextAnswer accepts any reply, so this shows whatever the device sent
                // before the success message.
                __EmitMessage(Transaction.SetConfiguration, mMessage);

                __TerminateTransaction(ip, Messages.ConfigurationTransferred, Transaction.SetConfiguration, Result.Ok);

            }
            catch(Exception ex)
            {
                Logger.Instance().Write(ex.ToString());
                __TerminateTransaction(ip, MfcInterconnector.Messages.InternalError, Transaction.SetConfiguration, Result.Error);
            }
        }
        /// <summary>
        /// Lock object guarding only the test-and-set of mBusy.
        /// </summary>
        private object mCS = new object();
        /// <summary>
        /// Last device reply or error text. The answer handlers and request helpers write it; the
        /// public methods read it when reporting a failed or finished step.
        /// </summary>
        private string mMessage = string.Empty;

        /// <summary>
        /// True while a transaction runs. It is set under mCS in __TryTakeTransactionPermission and
        /// cleared in __TerminateTransaction.
        /// </summary>
        private bool mBusy;

        /// <summary>
        /// File list shared by the download and upload paths. __GetSimpleFs fills it from the
        /// device, and UploadProject replaces it with the caller's list.
        /// </summary>
        private List<SfsFile> mDevFs;

        /// <summary>
        /// Reset at the start of each download and set only when a project archive is saved.
        /// </summary>
        private ProjectFileType mProjectFileType;
        private string mProjectFilePath;
        
        private Logic mLogic;

        /// <summary>
        /// Parsed from the info reply and also stamped onto a loaded profile, which is why
        /// GetConfiguration reads the version before the profile.
        /// </summary>
        private Version mVersion;

        private int mHttpRequestTimeout = Configuration.HttpRequestTimeout;

        /// <summary>
        /// Written by CancelFirmwareUpdate and polled by __SendFirmware after each chunk.
        /// </summary>
        private bool mFirmwareUpdateCanceled;

        private int mFirmwareDownloadPercent;

        private DeviceSettings mDevSettings;

        private ProfileDescription mDevProfile;
        /// <summary>
        /// Read at every request, so a change applies to the next HTTP call, including one inside a
        /// running transaction.
        /// </summary>
        public int HttpRequestTimeout
        {
            get
            {
                return mHttpRequestTimeout;
            }
            set
            {
                mHttpRequestTimeout = value;
            }
        }

        /// <summary>
        /// Created at type initialization.
        /// </summary>
        private static readonly MfcInterconnector mInstance = new MfcInterconnector();

        private MfcInterconnector()
        {

        }

        /// <summary>
        /// Skips null or empty text, so a step that left mMessage empty emits nothing.
        /// </summary>
        private void __EmitMessage(Transaction transaction, string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                MessageEvent?.Invoke(transaction, message);
            }
        }

        /// <summary>
        /// Atomic test-and-set. It returns true only to the caller that flipped mBusy from false to
        /// true; a caller that finds the flag already set gets false and must not release it.
        /// </summary>
        private bool __TryTakeTransactionPermission()
        {
            bool busy = false;
            lock (mCS)
            {
                busy = mBusy;
                if (!mBusy)
                {
                    mBusy = true;
                }
            }
            return !busy;
        }

        /// <summary>
        /// Clears mBusy before raising events, so a handler may start the next transaction at once.
        /// The message, if any, is raised before TransactionEvent. Handlers are copied to locals so
        /// an unsubscribe between the null test and the call cannot leave a null to invoke.
        /// </summary>
        private void __TerminateTransaction(string message, Transaction transaction, TransactionArgs args)
        {
            mBusy = false;

            if (!string.IsNullOrEmpty(message))
            {
                var handler = MessageEvent;
                if (handler != null)
                { 
                    handler.Invoke(transaction, message);
                }
            }

            var handler2 = TransactionEvent;
            if (handler2 != null)
            { 
                handler2.Invoke(transaction, args);
            }
        }

        /// <summary>
        /// Short form for results without a payload: project type Unknown and every other field
        /// null.
        /// </summary>
        private void __TerminateTransaction(string ip, string message, Transaction transaction, Result result)
        {
            __TerminateTransaction(message, transaction, new TransactionArgs(ip, result, ProjectFileType.Unknown, null, null, null, null));
        }

        /// <summary>
        /// Tries up to three random GUID names under the temp path and returns the first that is
        /// neither a folder nor a file. It returns false only if all three already exist.
        /// </summary>
        private bool __GenerateUniqueFolderName(out string path)
        {
            path = null;
            for (int i = 0; i < 3; ++i)
            {
                string folderName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                if (!Directory.Exists(folderName) && !File.Exists(folderName))
                {
                    path = folderName;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the folder under the generated name. A failure in either step is logged and
        /// returns false.
        /// </summary>
        private bool __CreateTempFolder(out string path)
        {
            path = null;
            try
            {
                if (!__GenerateUniqueFolderName(out path))
                {
                    return false;
                }
                Directory.CreateDirectory(path);
                return true;
            }
            catch(Exception ex)
            {
                Logger.Instance().Write(ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Reads the body as XML and deserializes it. mDevFs stays null unless the result is a
        /// SimpleFileSystem, and __ReceiveFiles then reports no scheme. Parse errors throw, and
        /// __GetRequest turns them into Result.Error.
        /// </summary>
        private Result __GetSimpleFs(StreamReader reader)
        {
            mDevFs = null;
            var doc = XElement.Load(reader.BaseStream);

            SerializerDependecyResolver sd = new SerializerDependecyResolver();
            var result = Serializer.DeserializeObject(doc, sd);
            if(result is SimpleFileSystem)
            {
                mDevFs = (result as SimpleFileSystem).filesystem;
            }

            return Result.Ok;
        }

        /// <summary>
        /// The whole body, upper-cased, must equal OK, so ok or Ok also pass. Any other text
        /// becomes mMessage with NUL characters trimmed from both ends, and the result is
        /// DoneWithErrors.
        /// </summary>
        private Result __GetAndCheckPlainTextAnswer(StreamReader reader)
        {
            string msg = reader.ReadToEnd();
            if (msg.ToUpper() == "OK")
            {
                return Result.Ok;
            }
            else
            {
                mMessage = msg.Trim(new char[] { '\0' });
                return Result.DoneWithErrors;
            }
        }

        /// <summary>
        /// Accepts any reply: stores it with leading and trailing NULs removed and returns Ok.
        /// </summary>
        private Result __GetPlainTextAnswer(StreamReader reader)
        {
            mMessage = reader.ReadToEnd();
            mMessage = mMessage.Trim(new char[] { '\0' });
            return Result.Ok;
        }

        /// <summary>
        /// Keeps the full reply as the message and scans it line by line for the first line
        /// containing Firmware Version:.
        /// </summary>
        private Result __GetPlainTextAnswerAndParseVersion(StreamReader reader)
        {
            mMessage = reader.ReadToEnd();
            mMessage = mMessage.Trim(new char[] { '\0' });
            using (var tr = new StringReader(mMessage))
            {
                while (true)
                {
                    var line = tr.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    
                    if (line.Contains("Firmware Version:"))
                    {
                        try
                        {
                            // Takes the last space-separated token and drops its first character
                            // before parsing; for a line ending in x2.5.1 this yields 2.5.1. A
                            // parse failure leaves mVersion unchanged.
                            mVersion = System.Version.Parse(line.Split(' ').Last().Substring(1));
                        }
                        catch (Exception)
                        {
                            // The step still returns Ok; only the message marks the bad version.
                            mMessage = Messages.InvalidDeviceVersion + " " + mMessage;
                        }
                        break;
                    }
                }
                return Result.Ok;
            }
        }

        /// <summary>
        /// Loads the profile from the raw response stream, stamps it with the version from the info
        /// step, and creates a new DeviceSettings from its device description. __GetDeviceSettings
        /// later fills that object.
        /// </summary>
        private Result __GetProfileAnswer(StreamReader reader)
        {
            mDevProfile = null;

            var deviceStream = reader.BaseStream;

            mDevProfile = MfcProfileSaverLoader.LoadFromStream(deviceStream);
            mDevProfile.Version.FromVersion(mVersion);
            mDevSettings = new DeviceSettings(mDevProfile.DeviceDescription);

            return Result.Ok;
        }

        /// <summary>
        /// Issues one GET on a fresh connection and hands the body to the action. Any exception
        /// becomes Result.Error with mMessage naming the address; that includes a timeout, an error
        /// status (GetResponse throws for those) and a failure inside the action.
        /// </summary>
        private Result __GetRequest(Func<StreamReader, Result> action, string address, Content_Range range = null)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(address);
                request.Timeout = HttpRequestTimeout;
                request.KeepAlive = false;

                Result result = Result.Ok;

                if(range != null)
                {
                    // Sends the range as a Content-Range header, even on a GET, in the form bytes
                    // from-to/size. With from 8192, to 12288 and size 4096, the value is bytes
                    // 8192-12288/4096.
                    request.Headers.Add(HttpRequestHeader.ContentRange, "bytes " + range.from.ToString() + "-" + 
                                                                                    range.to.ToString() + "/" + 
                                                                                    range.size.ToString());
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                { 
                    StreamReader reader = new StreamReader(response.GetResponseStream());

                    result = action.Invoke(reader);                    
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
        /// Posts the first payloadSize bytes of content and, if an action is given, passes it the
        /// reply. With a null action, any successful response is Ok. Errors are reported the same
        /// way as in __GetRequest.
        /// </summary>
        private Result __PostRequest(Func<StreamReader, Result> action, string contentType, byte[] content, int payloadSize, string address, Content_Range range = null)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(address);
                request.Method = "POST";
                request.ContentType = contentType;
                request.Timeout = HttpRequestTimeout;
                request.KeepAlive = false;
                Result result = Result.Ok;

                if (range != null)
                {
                    request.Headers.Add(HttpRequestHeader.ContentRange, "bytes " + range.from.ToString() + "-" +
                                                                                    range.to.ToString() + "/" +
                                                                                    range.size.ToString());
                }

                // Lets callers pass an oversized buffer and send only the written prefix, as the
                // serializing helpers do with msOut.Position.
                request.ContentLength = payloadSize;
                var stream = request.GetRequestStream();
                stream.Write(content, 0, payloadSize);
                stream.Close();

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    if (action != null)
                    {
                        result = action.Invoke(reader);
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
        /// A command is the ASCII bytes of its name, posted as text/plain to the command endpoint.
        /// </summary>
        private Result __SendCommand(string ip, int port, string command, Func<StreamReader, Result> action)
        {
            byte[] bcommand = System.Text.Encoding.ASCII.GetBytes(command);
            return __PostRequest(action, "text/plain", bcommand, bcommand.Length, HttpUrl.Get(ip, port, HttpUrl.RequestType.Command));
        }

        /// <summary>
        /// Serializes mLogic into a fixed 32 KB array. A MemoryStream over a fixed array cannot
        /// grow, so the scheme must fit in that size; only the bytes up to msOut.Position are
        /// posted.
        /// </summary>
        private Result __TransferScheme(string ip, int port)
        {
            byte[] buffer = new byte[Configuration.BufferSizeForScheme];
            MemoryStream msOut = new MemoryStream(buffer);
            var innerSerializer = new UniContainerLogicSerializator(msOut);
            innerSerializer.SerializeScheme(mLogic);

            return __PostRequest(__GetPlainTextAnswer, "application/octet-stream", buffer, (int)msOut.Position, HttpUrl.Get(ip, port, HttpUrl.RequestType.EntityScheme));
        }
        
        /// <summary>
        /// Posts each file in chunks of at most 4096 bytes to the files endpoint, then posts the
        /// serialized file table. The first failing post stops everything, and its result is
        /// returned.
        /// </summary>
        private Result __TransferFiles(string ip, int port)
        {
            foreach (var file in mDevFs)
            {
                int pos = 0;
                int remain = (int)file.size;

                while (remain > 0)
                {
                    int size = remain > 4096 ? 4096 : remain;

                    var bytesToTransfer = file.file.Skip(pos).Take(size).ToArray();

                    // The chunk's device address goes in the from field, with to and size left
                    // zero. A file at address 1000 with 9000 bytes is sent as chunks from 1000,
                    // 5096 and 9192 of 4096, 4096 and 808 bytes.
                    Content_Range range = new Content_Range()
                    {
                        from = (uint)pos + file.address,
                        to   = 0,
                        size = 0,
                    };

                    Result result = __PostRequest(null, "application/octet-stream", bytesToTransfer, bytesToTransfer.Length, HttpUrl.Get(ip, port, HttpUrl.RequestType.Files), range);
                    if(result != Result.Ok)
                    {
                        return result;
                    }

                    pos    += bytesToTransfer.Length;
                    remain -= bytesToTransfer.Length;
                }
            }

            // The table is sent last, after all file contents, and must fit in 16 KB.
            byte[] buffer = new byte[Configuration.FileTableBufferSize];
            MemoryStream msOut = new MemoryStream(buffer);
            var innerSerializer = new UniContainerLogicSerializator(msOut);
            innerSerializer.SerializeFs(mDevFs);

            return __PostRequest(null, "application/octet-stream", buffer, (int)msOut.Position, HttpUrl.Get(ip, port, HttpUrl.RequestType.SimpleFs));
        }

        /// <summary>
        /// Appends one response body to the per-file buffer, so chunks are concatenated in request
        /// order.
        /// </summary>
        private Result __WriteAnswerToFile(MemoryStream memStream, StreamReader reader)
        {
            if(memStream == null)
            {
                mMessage = Messages.InvalidStream;
                return Result.Error;
            }

            reader.BaseStream.CopyTo(memStream);
            return Result.Ok;
        }

        /// <summary>
        /// Downloads the device's file table, then every file in ranged 4 KB GETs into memory, and
        /// saves only files with the project extension to a new temp folder. Results go to
        /// mProjectFileType, mProjectFilePath and mMessage; an empty table returns Ok with
        /// Messages.NoScheme.
        /// </summary>
        private async Task<Result> __ReceiveFiles(string ip, int port)
        {
            // Reset first so a failed or empty download never reports the path from an earlier
            // one.
            mProjectFileType = ProjectFileType.Unknown;
            mProjectFilePath = null;
            mMessage = String.Empty;

            var file = await __TryMakeRequest(() =>
            {
                return __GetRequest(__GetSimpleFs, HttpUrl.Get(ip, port, HttpUrl.RequestType.SimpleFs));
            });

            if(file != Result.Ok)
            {
                return file;
            }

            if(mDevFs == null || mDevFs.Count() == 0)
            {
                mMessage = Messages.NoScheme;
                return Result.Ok;
            }

            string destFolder = null;
            if(!__CreateTempFolder(out destFolder))
            {
                mMessage = Messages.FailedToCreateFolder;
                return Result.Error;
            }

            foreach (var file2 in mDevFs)
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    // Unlike upload, the range here carries a real end and length. A file at
                    // address 8192 with 5000 bytes is read as bytes 8192-12288/4096, then bytes
                    // 12288-13192/904.
                    uint pos = file2.address;
                    uint remain = file2.size;

                    while (remain > 0)
                    {
                        uint size = remain > 4096 ? 4096 : remain;

                        Content_Range range = new Content_Range()
                        {
                            from = pos,
                            to = pos + size,
                            size = size,
                        };

                        var result = await __TryMakeRequest(() => __GetRequest((reader) =>
                        {
                            return __WriteAnswerToFile(memStream, reader);

                        }, HttpUrl.Get(ip, port, HttpUrl.RequestType.Files), range));
                        if (result != Result.Ok)
                        {
                            return result;
                        }

                        pos += size;
                        remain -= size;

                        // A short pause between range requests; it is awaited, so the calling
                        // context is not blocked while it waits.
                        await Task.Delay(10);
                    }

                    // Other files are still downloaded but kept only in memory and dropped. If
                    // several archives exist, the last one saved sets the path.
                    if (System.IO.Path.GetExtension(file2.filename) == Configuration.MfcProjectExt)
                    {
                        // The saved name keeps the device file's base name, with the extension
                        // replaced by Constants.FileExt.ProjectZip.
                        string destFilename = System.IO.Path.Combine(destFolder, System.IO.Path.GetFileNameWithoutExtension(file2.filename) + Constants.FileExt.ProjectZip);

                        using (FileStream fs = new FileStream(destFilename, FileMode.Create))
                        {
                            // GetBuffer may return an array longer than the data, so only
                            // memStream.Length bytes are written.
                            await fs.WriteAsync(memStream.GetBuffer(), 0, (int)memStream.Length);
                            fs.Close();

                            mProjectFileType = ProjectFileType.Zip;
                            mProjectFilePath = destFilename;
                            mMessage = Messages.ProjectReceivedFromMFC;
                        }
                    }
                }
            }

            return Result.Ok;
        }

        /// <summary>
        /// Deserializes the device parameters into the existing mDevSettings object, which
        /// __GetProfileAnswer must have created.
        /// </summary>
        private Result __GetDeviceSettings(StreamReader reader)
        {
            var innerSerializer = new UniContainerLogicSerializator(reader.BaseStream);
            innerSerializer.DeserializeDeviceSettings(mDevSettings);

            return Result.Ok;
        }

        /// <summary>
        /// Runs a synchronous request step on the thread pool so the caller's context stays free
        /// while it waits. Exceptions from the step surface at the await.
        /// </summary>
        private async Task<Result> __TryMakeRequest(Func<Result> action)
        {
            return await Task.Run(action);
        }

        /// <summary>
        /// The status reply is accepted whatever it says; only transport success decides the
        /// result, and the status text is kept in mMessage.
        /// </summary>
        private Result __CheckConnection(string ip, int port)
        {
            return __GetRequest(__GetPlainTextAnswer, HttpUrl.Get(ip, port, HttpUrl.RequestType.Status));
        }

        private Result __GetDeviceVersion(string ip, int port)
        {
            // The info reply parser sets mVersion and mMessage.
            return __GetRequest(__GetPlainTextAnswerAndParseVersion, HttpUrl.Get(ip, port, HttpUrl.RequestType.Info));
        }

        private Result __LoadParams(string ip, int port)
        {
            // The profile parser needs mVersion already set, so in GetConfiguration this call
            // follows __GetDeviceVersion.
            return __GetRequest(__GetProfileAnswer, HttpUrl.Get(ip, port, HttpUrl.RequestType.Config));
        }

        private Result __GetCurrentDeviceConfiguration(string ip, int port)
        {
            return __GetRequest(__GetDeviceSettings, HttpUrl.Get(ip, port, HttpUrl.RequestType.DeviceParameters));
        }

        //upliading firmware
        private Result __SendFirmwareInfo(string ip, int port, byte[] firmwareData)
        {
            MemoryStream msOut = new MemoryStream();
            var innerSerializer = new UniContainerLogicSerializator(msOut);
            innerSerializer.SerializeFirmwareFileUpdate(Configuration.MfcFirmwareFilename, firmwareData.Length);

            return __PostRequest(__GetAndCheckPlainTextAnswer, "application/octet-stream", msOut.GetBuffer(), (int)msOut.Position, HttpUrl.Get(ip, port, HttpUrl.RequestType.FirmwareInfo));
        }

        /// <summary>
        /// Posts the image in 4 KB chunks, with each chunk's offset in the Content-Range from
        /// field, stopping at the first failure. After each successful chunk it checks the cancel
        /// flag; if set, it sends stop_firmware_update, ignores that outcome and returns Ok.
        /// </summary>
        private Result __SendFirmware(string ip, int port, byte[] firmwareData)
        {
            Result result = Result.Ok;
            int pos = 0;
            int remain = firmwareData.Length;

            while (remain > 0)
            {
                int size = remain > 4096 ? 4096 : remain;

                var bytesToTransfer = firmwareData.Skip(pos).Take(size).ToArray();

                result = __PostRequest(null, "application/octet-stream", bytesToTransfer, bytesToTransfer.Length, HttpUrl.Get(ip, port, HttpUrl.RequestType.FirmwareUpdate), 
                                                    new Content_Range() 
                                                                        {
                                                                            from = (uint)pos,
                                                                            to   = 0,
                                                                            size = 0,
                                                                        }
                                                                    );
                if(result != Result.Ok)
                {
                    return result;
                }

                if (mFirmwareUpdateCanceled)
                {
                    __SendCommand(ip, port, "stop_firmware_update", __GetPlainTextAnswer);
                    return result;
                }

                pos += bytesToTransfer.Length;
                remain -= bytesToTransfer.Length;

                // Percent of bytes sent, truncated: for a 10000-byte image the updates are 40, 81
                // and 100.
                mFirmwareDownloadPercent = (int)(((float)(firmwareData.Length - remain) / (float)firmwareData.Length) * 100f);
                FirmwareDownloadPercentChangedEvent?.Invoke(mFirmwareDownloadPercent);
            }

            return result;
        }

        //setting device configs
        private Result __SendConfiguration(string ip, int port, DeviceSettings deviceSettings)
        {
            byte[] buffer = new byte[Configuration.BufferSizeForProfile];
            MemoryStream msOut = new MemoryStream(buffer);
            var innerSerializer = new UniContainerLogicSerializator(msOut);
            innerSerializer.SerializeDeviceSettings(deviceSettings);

            return __PostRequest(__GetPlainTextAnswer, "application/octet-stream", buffer, (int)msOut.Position, HttpUrl.Get(ip, port, HttpUrl.RequestType.DeviceParameters));
        }

        public static class HttpUrl
        {
            private static readonly string Preamble = @"http://";
            /// <summary>
            /// Indexed by (int)RequestType, so its order must match the enum member for member.
            /// </summary>
            private static readonly string[] Requests =
            {
                @"/command",
                @"/entity_scheme",
                @"/files",
                @"/simple_fs",
                @"/status",
                @"/info",
                @"/config",
                @"/device_parameters",
                @"/firmware_info",
                @"/firmware_update",
            };

            /// <summary>
            /// Each member's value selects the path at the same position in Requests.
            /// </summary>
            public enum RequestType
            {
                Command,
                EntityScheme,
                Files,
                SimpleFs,
                Status, 
                Info,
                Config,
                DeviceParameters,
                FirmwareInfo,
                FirmwareUpdate,
            };

            public static string Get(string ip, int port, RequestType type)
            {
                System.Text.StringBuilder buf = new System.Text.StringBuilder(256);
                buf.Append(Preamble); 
                buf.Append(ip);
                buf.Append(@":");
                buf.Append(port);
                buf.Append(Requests[(int)type]);
                return buf.ToString();
            }
        }

        /// <summary>
        /// User-facing texts passed to MessageEvent.
        /// </summary>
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
    }
}
