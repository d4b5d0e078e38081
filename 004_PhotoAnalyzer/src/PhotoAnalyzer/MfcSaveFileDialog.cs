using System.Windows.Forms;

namespace PhotoAnalyzer
{
    /// <summary>
    /// Save-project dialog: the file name and the project file type to save it as.
    /// </summary>
    public class MfcSaveFileDialog
    {
        ProjectFileType mFileType;
        string mFileName;

        /// <summary>
        /// Filter entry 1 is the zipped project (v2), entry 2 the simple one (v1).
        /// </summary>
        public static string Filter
        {
            get
            {
                return Constants.AppName + " projects v2|*" + Constants.FileExt.ProjectZip + "|" +
                       Constants.AppName + " projects v1|*" + Constants.FileExt.ProjectSimple;
            }
        }

        public ProjectFileType FileType
        {
            get
            {
                return mFileType;
            }
        }

        public string FileName
        {
            get
            {
                return mFileName;
            }
        }

        public DialogResult ShowDialog()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = Filter;
                // FilterIndex is 1-based; the default project type is the first entry.
                dlg.FilterIndex = Constants.DefaultProjectFileType == ProjectFileType.Simple ? 2 : 1;

                dlg.AddExtension = true;
                dlg.CheckPathExists = true;
                dlg.OverwritePrompt = true;
                dlg.ValidateNames = true;

                DialogResult res = dlg.ShowDialog();

                // FileType and FileName change only on OK, as in MfcOpenFileDialog.
                if (res == DialogResult.OK)
                {
                    mFileName = dlg.FileName;
                    // The extension decides the type, as it does when the file is opened; a name
                    // with another extension is saved as the type of the chosen filter entry.
                    mFileType = MfcOpenFileDialog.FileNameToFileType(dlg.FileName);
                    if (mFileType == ProjectFileType.Unknown)
                    {
                        mFileType = dlg.FilterIndex == 2 ? ProjectFileType.Simple : ProjectFileType.Zip;
                    }
                }
                return res;
            }
        }
    }
}
