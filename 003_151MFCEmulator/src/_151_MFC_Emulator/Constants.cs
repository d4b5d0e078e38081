/*
 * Application-wide string settings: the displayed name and version, the cores folder, the temp
 * project name, and the file extensions for projects, backups, firmware, logs and tests.
 */
namespace _151_MFC_Emulator
{
	public static class Constants
	{
		public static readonly string AppName = "MFC-151 Emulator";
		/// <summary>
		/// The version suffix is read once, when the class is initialized, from the executing
		/// assembly's version.
		/// </summary>
		public static readonly string AppVersion = @"Light version, " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		public static readonly string CoresFolder = @"cores\";
		public static readonly string TempProjectName = "temp";
		public static readonly string ProjectExtension = FileExt.ProjectSimple;

		public static class FileExt
		{
			public static readonly string ProjectSimple = ".mfcprj";
			public static readonly string ProjectZip = ".mfc";
			public static readonly string ProjectBackup = ".bak";
			public static readonly string Firmware = ".bin";
			public static readonly string SystemLog = ".log.gz";
			/// <summary>
			/// Test packages share the zipped project extension.
			/// </summary>
			public static readonly string Tests = ProjectZip;
			public static readonly string TestDescription = ".xml";
		}
	}
}
