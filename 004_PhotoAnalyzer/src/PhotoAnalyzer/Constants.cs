/*
 * Holds the application's fixed values: undo and log capacities, the paste offset, the default
 * project type, names, file names, and nested groups of user-facing messages, confirmation prompts
 * and file extensions. Most are static readonly fields set once when the type initializes. The
 * FileExt group uses const instead, which lets other code use those values as switch case labels.
 */
using System.Reflection;

using PhotoAnalyzerDrawing;

namespace PhotoAnalyzer
{
    public static class Constants
    {
        public static readonly int CapacityOfUndoStack = 100;
        /// <summary>
        /// 256 * 1024 * 1024 is worked out in int and gives 268,435,456 bytes (256 MiB). That is
        /// below int.MaxValue, so the value is correct before the cast to long.
        /// </summary>
        public static readonly long CapacityOfSystemLog = (long)(256 * 1024 * 1024); // bytes

        /// <summary>
        /// The offset is two grid cells along X and one along Y, based on the drawing library's
        /// default cell size. A cell size of 10 would give (20, 10).
        /// </summary>
        public static readonly PointD LocationOffsetForCopy = new PointD(PhotoAnalyzerDrawing.Constants.DefaultGridCellSize * 2, PhotoAnalyzerDrawing.Constants.DefaultGridCellSize);

        public static readonly string DefaultIpAdress = "192.168.1.150";

        /// <summary>
        /// Used by ProjectDescription.Empty. Zip is the type that FileNameToFileType returns for
        /// the FileExt.ProjectZip extension.
        /// </summary>
        public static readonly ProjectFileType DefaultProjectFileType = ProjectFileType.Zip;

        /// <summary>
        /// Appears in the open-file filter text and as the caption of warning message boxes.
        /// </summary>
        public static readonly string AppName = "MFC Studio";
        public static readonly string MfcName = "MFC";
        /// <summary>
        /// Read from the running assembly's version when the type initializes, then formatted with
        /// Version.ToString.
        /// </summary>
        public static readonly string BuildVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public static readonly string LogFilename = "mfc_studio.log";

        public static readonly string ProjectExtension = ".mfcprj";
        public static readonly string TempProjectName = "temp";
        public static readonly string UntitledProjectName = "Untitled";

        public static readonly string LastProfileDescriptionFile = "last_profile_description.xml";

        public static readonly string ConnectionSettingsFilename = "temporary_settings.xml";

        public static class Messages
        {
            public static readonly string SystemLogEmpty = "System log is empty.";
            public static readonly string FailedToSaveSystemLog = "Failed to save system log.";
            public static readonly string SystemLogSavedSuccessfully = "The system log was saved successfully.";
            /// <summary>
            /// Joined with Environment.NewLine, so the text shows as three lines on any platform.
            /// </summary>
            public static readonly string SystemError = "System error." + System.Environment.NewLine +
                                                        "The application will be terminated." + System.Environment.NewLine +
                                                        "If the issue persists, please contact support.";
            public static readonly string SettingsLoadingError = "Failed to load settings! Default settings created.";
            public static readonly string IncorrectFirmwareFile = "Incorrect firmware file.";
            public static readonly string ReadyToSendFirmware = "Ready to send firmware.";

            public static readonly string UnableCopyToClipboard = "Cannot be copied to clipboard!";
            public static readonly string UnableUploadDueToSchemeError = "Uploading is not possible due to scheme error!";

            public static readonly string ProjectFileCorrupted = "The project file is corrupted and cannot be opened!" + System.Environment.NewLine +
                                                                 "(for detailed information see log)";
        }
        public static class Confirmations
        {
            public static readonly string ClearDeviceIpList = "Are you sure you want to clear Device IP list?";
            public static readonly string SaveChanges = "Do you want to save the changes?";
        }
        /// <summary>
        /// These must stay const rather than static readonly, because FileNameToFileType uses them
        /// as case labels in a switch.
        /// </summary>
        public static class FileExt
        {
            public const string ProjectSimple = ".mfcprj";
            public const string ProjectZip = ".mfc";
            public const string ProjectBackup = ".bak";
            public const string Firmware = ".bin";
            public const string SystemLog = ".log.gz";
        }
    }
}
