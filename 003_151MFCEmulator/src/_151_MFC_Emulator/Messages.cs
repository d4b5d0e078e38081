/*
 * Holds the user-facing status and error texts as static strings, so other code refers to them by
 * name; the testing texts are the ones FunctionalTester sends through OnMessageEvent.
 */
namespace _151_MFC_Emulator
{
    public class Messages
    {
        /// <summary>
        /// Built from Constants.AppName when the class is first used, unlike the other plain
        /// literals.
        /// </summary>
        public static readonly string AppAlreadyRunning = $"Another copy of '{Constants.AppName}' is already running!";

        public static readonly string CoreStartError = "Failed to start the core!";
        public static readonly string CoreConfigManagerConnectionError = "Core configuration manager connection error!";
        public static readonly string CoreControlManagerError = "Core control manager error!";
        public static readonly string CoreConfigError = "Invalid core configuration!";
        public static readonly string CoreProcessStartError = "Failed to start the core process!";
        public static readonly string CoreProcessStopError = "Failed to stop the core process!";
        public static readonly string PipePortsStartError = "Failed to open ports!";
        public static readonly string PipePortConnectionError = "Port connection error!";
        public static readonly string PipePortsConnectionTimeout = "Ports connection timeout!";
        
        public static readonly string CoreStarting = "Core starting...";
        public static readonly string CoreStarted = "Core successfully started.";
        public static readonly string CoreStopped = "Core stopped.";

        public static readonly string CoreConfigManagerStarted = "Core configuration manager started.";
        public static readonly string CoreConfigManagerStopped = "Core configuration manager stopped.";

        public static readonly string CoreControlManagerStarted = "Core control manager started.";
        public static readonly string CoreControlManagerStopped = "Core control manager stopped.";

        public static readonly string CoreProcessStarted = "Core process started.";
        public static readonly string CoreProcessStopped = "Core process stopped.";

        public static readonly string PipePortsStarted = "All ports opened.";
        public static readonly string PipePortsStopped = "All ports closed.";

        /// <summary>
        /// Error, confirmation and warning texts for port configuration, output clearing, sending
        /// and CRC work.
        /// </summary>
        public static readonly string PortConfigurationUpdateError = "Failed to update ports configuration!";
        public static readonly string OutputClearAck = "Are you shure you want to clear output?";
        public static readonly string NoDataToSend = "No data to send!";
        public static readonly string CrcCalculationError = "CRC calculation error!";

        /// <summary>
        /// Used by the functional tester: a missing test folder content, a loading exception, and
        /// the final done message.
        /// </summary>
        public static readonly string TestsNotFound = "Tests not found!";
        public static readonly string TestLoadingFailed = "Test loading error!";
        public static readonly string TestingStarted = "Running functional tests...";
        public static readonly string TestStartFailed = "Running functional tests failed!";
        public static readonly string TestingIsDone = "Testing is done.";
    }
}
