/*
 * Appends timestamped text lines to a single log file shared through one process-wide instance,
 * and can export the whole log as a gzip file. The file is opened once when the instance is
 * created and positioned at its end. If opening fails, the stream stays null and writing, sizing
 * and exporting quietly do nothing. File access in these methods is serialized on one lock object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace PhotoAnalyzer
{
    internal class Logger
    {
        private static readonly Logger mInstance = new Logger();
        private object mCS = new Object();
        private FileStream mFile;

        private Logger()
        {
            try
            {
                mFile = File.Open(Constants.LogFilename, FileMode.OpenOrCreate);
                mFile.Seek(0, SeekOrigin.End);
            }
            catch
            {
            }
        }

        public static Logger Instance()
        {
            return mInstance;
        }

        public Boolean Enabled
        {
            get;
            set;
        }

        public void Write(String message)
        {
            if (!Enabled)
            {
                return;
            }
            lock (mCS)
            {
                // Writing stops once the file is larger than the configured capacity; the check
                // comes before the write, so the file can exceed the capacity by one message.
                if (mFile == null || mFile.Length > Constants.CapacityOfSystemLog)
                {
                    return;
                }
                try
                {
                    // The timestamp uses the local clock and the current culture's date format,
                    // and the text is encoded with the system default encoding.
                    Byte[] buffer = Encoding.Default.GetBytes("[ " + DateTime.Now.ToString() + " ] " + message + Environment.NewLine);
                    mFile?.Write(buffer, 0, buffer.Length);
                    mFile?.Flush();
                }
                catch
                {
                }
            }
        }

        public void ClearLog()
        {
            lock (mCS)
            {
                try
                {
                    mFile.SetLength(0);
                }
                catch
                {
                }
            }
        }

        public Int64 GetLogSize()
        {
            lock (mCS)
            {
                return mFile == null ? 0 : mFile.Length;
            }
        }

        public Boolean TrySaveReport(String filename)
        {
            // Returns false without touching the disk for a missing log stream or a null or empty
            // filename; an empty log also returns false below.
            if (mFile == null | filename == null || filename == String.Empty)
            {
                return false;
            }
            lock (mCS)
            {
                if (mFile.Length == 0)
                {
                    return false;
                }
                Boolean saved = false;
                try
                {
                    using (FileStream newReport = File.Create(filename))
                    {
                        using (GZipStream compressed = new GZipStream(newReport, CompressionMode.Compress))
                        {
                            mFile.Seek(0, SeekOrigin.Begin);
                            mFile.CopyTo(compressed);
                        }
                    }
                    saved = true;
                }
                catch
                {
                }
                try
                {
                    // Moves back to the end after the copy, whether or not it succeeded, so later
                    // Write calls append instead of overwriting.
                    mFile.Seek(0, SeekOrigin.End);
                }
                catch
                {
                }
                return saved;
            }
        }
    }
}
