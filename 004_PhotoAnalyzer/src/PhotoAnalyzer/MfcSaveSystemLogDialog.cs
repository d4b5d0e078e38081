using System;
using System.Windows.Forms;

namespace PhotoAnalyzer
{
    /// <summary>
    /// Asks where to save the system log report (a gzip-compressed copy of the log).
    /// </summary>
    public class MfcSaveSystemLogDialog
    {
        string mFileName;

        public static string Filter
        {
            get
            {
                return Constants.AppName + " system log|*" + Constants.FileExt.SystemLog;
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
                dlg.FilterIndex = 1;

                // The extension is added below: a dialog may add only the last part of it (".gz").
                dlg.AddExtension = false;
                dlg.CheckPathExists = true;
                dlg.OverwritePrompt = true;
                dlg.ValidateNames = true;

                DialogResult res = dlg.ShowDialog();

                if (res == DialogResult.OK)
                {
                    // The extension has two parts, so it is checked with EndsWith rather than
                    // Path.GetExtension (which gives only ".gz").
                    mFileName = dlg.FileName;
                    if (!mFileName.EndsWith(Constants.FileExt.SystemLog, StringComparison.OrdinalIgnoreCase))
                    {
                        mFileName += Constants.FileExt.SystemLog;
                    }
                }
                return res;
            }
        }
    }
}
