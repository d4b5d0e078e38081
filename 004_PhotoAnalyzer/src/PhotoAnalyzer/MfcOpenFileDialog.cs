/*
 * Wraps a standard OpenFileDialog to pick a project file with either extension. It records the
 * chosen path and a ProjectFileType derived from the file's extension. If the user cancels,
 * FileName and FileType keep their earlier values, or their defaults if nothing was chosen before.
 */
using System.Windows.Forms;
using System.IO;

namespace PhotoAnalyzer
{
    public class MfcOpenFileDialog
    {
        ProjectFileType mFileType;
        string mFileName;

        public static string Filter
        {
            get
            {
                // Builds three filter entries: one for both extensions, then one for each
                // extension on its own.
                return Constants.AppName + " projects ALL|*" + Constants.FileExt.ProjectZip + ";*" + Constants.FileExt.ProjectSimple + "|" +
                       Constants.AppName + " projects v2|*" + Constants.FileExt.ProjectZip + "|" +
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
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = Filter;
            // FilterIndex is 1-based, so 1 selects the combined entry.
            dlg.FilterIndex = 1;

            dlg.AddExtension = true;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.DereferenceLinks = true;
            dlg.Multiselect = false;
            dlg.ValidateNames = true;

            DialogResult res = dlg.ShowDialog();

            if (res == DialogResult.OK)
            {
                mFileType = FileNameToFileType(dlg.FileName);
                mFileName = dlg.FileName;
            }
            return res;
        }

        public static ProjectFileType FileNameToFileType(string filename)
        {
            // GetExtension keeps the leading dot, and the switch compares with case sensitivity.
            // So "a.mfc" gives Zip, "a.MFC" gives Unknown, and a null name gives Unknown through
            // default.
            switch (System.IO.Path.GetExtension(filename))
            {
                case Constants.FileExt.ProjectSimple:
                    return ProjectFileType.Simple;
                case Constants.FileExt.ProjectZip:
                    return ProjectFileType.Zip;
                default:
                    return ProjectFileType.Unknown;
            }
        }
    }
}
