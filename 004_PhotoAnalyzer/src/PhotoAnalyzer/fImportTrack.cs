/*
 * Turns semicolon-separated text into column descriptors from the header line and numeric rows
 * from the remaining lines, then draws user-defined X/Y tracks from those columns in the drawing
 * control and exposes them as Paths. Setting SourceData parses the text and refreshes the grid's
 * two source combo columns. Each edit to the grid or the global fields re-reads the settings into
 * the mGlobal fields and mTrackSettings, then rebuilds every path from mValues. The read methods
 * must run before __RebuildTracks, since it only consumes those fields. OK repeats the reads with
 * error collection and closes only when no error was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Globalization;
using PhotoAnalyzerDrawing;

namespace PhotoAnalyzer
{
    public partial class fImportTrack : Form
    {
        /// <summary>
        /// Hold these defaults until __ReadGlobalScaling first runs; after that they hold the
        /// parsed text box values.
        /// </summary>
        double mGlobalXScale = 1.0;
        double mGlobalYScale = 1.0;
        double mGlobalXOffset = 0;
        double mGlobalYOffset = 0;

        /// <summary>
        /// mLines holds the non-empty text lines. mValues holds the parsed data rows, without the
        /// header. mColumnSources has one entry per header cell. mTrackSettings holds only the grid
        /// rows that parsed fully. mPaths holds the last built paths.
        /// </summary>
        string mSourceData;
        string[] mLines;
        double[][] mValues;
        __ColumnSourceDesc[] mColumnSources;
        __TrackSettings[] mTrackSettings;
        cDrawingLinePath[] mPaths;

        /// <summary>
        /// Track colors cycle through this array by index.
        /// </summary>
        Color[] mStandardColors = new Color[] { Color.Red, Color.Blue, Color.Green, Color.Brown, Color.Cyan, Color.Magenta, Color.Lime };

        public fImportTrack()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The text is re-parsed only when it differs from the current string. Parsing may throw
        /// ArgumentException, and by then mSourceData already holds the new text.
        /// </summary>
        [DefaultValue(null)]
        public String SourceData
        {
            get { return mSourceData; }
            set
            {
                if (mSourceData == value) return;
                mSourceData = value;
                OnSourceDataChanged();
            }
        }
        /// <summary>
        /// Stays null until a rebuild completes with both data and settings present.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public cDrawingLinePath[] Paths
        {
            get { return mPaths; }
        }
        /// <summary>
        /// With seven colors, row 9 gives 9 % 7 = 2, which is Green.
        /// </summary>
        Color __GetColor(int rowIndex)
        {
            return mStandardColors[rowIndex % mStandardColors.Length];
        }
        protected virtual void OnSourceDataChanged()
        {
            // Splitting on both CR and LF with RemoveEmptyEntries makes CRLF endings and blank
            // lines produce no empty entries.
            if (mSourceData == null)
                mLines = new string[] { };
            else
                mLines = mSourceData.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            if (mLines.Length > 0)
            {
                char[] separators = new char[] { ';' };
                // The first line is the header, and each of its cells becomes a selectable source
                // column.
                string[] Headers = mLines[0].Split(separators);
                mColumnSources = new __ColumnSourceDesc[Headers.Length];
                for (int i = 0; i < Headers.Length; i++)
                    mColumnSources[i] = new __ColumnSourceDesc(i, Headers[i]);

                List<double[]> rows = new List<double[]>();
                for (int i = 1; i < mLines.Length; i++)
                {
                    // Commas become dots before the split, so "1,5" reads as 1.5 and a comma can
                    // never act as a separator. Each row's array is sized by its own cell count,
                    // which may differ from the header.
                    String[] cells = mLines[i].Replace(',', '.').Split(separators);
                    double[] data = new double[cells.Length];
                    for (int j = 0; j < cells.Length; j++)
                    {
                        try
                        {
                            // An empty cell, such as one after a trailing ';', fails to parse and
                            // raises the ArgumentException below. The row number counts the header
                            // as row 0.
                            data[j] = double.Parse(cells[j], NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            throw new ArgumentException("invalid value \"" + cells[j] + "\" at row " + i + ", column " + j);
                        }
                    }
                    rows.Add(data);
                }
                mValues = rows.ToArray();
            }
            else
            {
                // With no lines mValues is emptied so no earlier data remains.
                mValues = new double[][] { };
                mColumnSources = new __ColumnSourceDesc[] { };
            }
            // Only the combo items are replaced. Cell values already in the grid stay as they are.
            __SyncDGVColumnSource(ColumnXSource);
            __SyncDGVColumnSource(ColumnYSource);
        }
        /// <summary>
        /// Pairs consecutive columns into tracks. With 5 headers, tracksCount is 2: track 0 uses
        /// columns 0 and 1, track 1 uses columns 2 and 3, and column 4 is left unused. Blank offset
        /// and scale cells fall back to 0 and 1. SourceData must have been set first so that
        /// mColumnSources exists.
        /// </summary>
        public void AutomaticSetup()
        {
            int tracksCount = mColumnSources.Length / 2;
            dataGridView1.Rows.Clear();
            dataGridView1.Rows.Add(tracksCount);
            for (int i = 0; i < tracksCount; i++)
            {
                dataGridView1.Rows[i].SetValues(
                    "Track" + i.ToString(),
                    mColumnSources[i * 2].ToString(),
                    "",
                    "",
                    mColumnSources[i * 2 + 1].ToString(),
                    "",
                    "");
            }
            __ReadGlobalScaling(null);
            __ReadTrackSettings(null);
            __RebuildTracks(null);
        }
        void __SyncDGVColumnSource(DataGridViewComboBoxColumn column)
        {
            column.Items.Clear();
            column.Items.AddRange(mColumnSources.Select(i => i.ToString()).ToArray());
        }

        /// <summary>
        /// ToString yields "index: name", for example "0: time". That text is what the combos show
        /// and what __TryReadTrackSrcIndexField matches back to an index.
        /// </summary>
        class __ColumnSourceDesc
        {
            public String ColumnName { get; set; }
            public Int32 ColumnIndex { get; set; } = -1;
            public __ColumnSourceDesc(int columnIndex, String columnName)
            {
                this.ColumnName = columnName;
                this.ColumnIndex = columnIndex;
            }
            public override String ToString()
            {
                return ColumnIndex + ": " + ColumnName;
            }
        }
        /// <summary>
        /// Empty supplies the values a blank cell keeps: no source (-1), zero offset and unit
        /// scale.
        /// </summary>
        struct __TrackSettings
        {
            public String Name;
            public Int32 XSourceColumnIndex;
            public Int32 YSourceColumnIndex;
            public Double XOffset;
            public Double YOffset;
            public Double XScale;
            public Double YScale;
            public static readonly __TrackSettings Empty = new __TrackSettings()
            {
                Name = string.Empty,
                XSourceColumnIndex = -1,
                YSourceColumnIndex = -1,
                XOffset = 0,
                YOffset = 0,
                XScale = 1,
                YScale = 1,
            };
        }
        /// <summary>
        /// Leaves dest unchanged when the box is blank, so the caller's preset default stays. On a
        /// parse failure, TryParse sets dest to 0 and the text turns red, so an invalid scale
        /// multiplies every point by 0.
        /// </summary>
        void __ReadGSField(TextBox tb, ref double dest, List<String> errors, String paramName)
        {
            string s = tb.Text.Trim();
            if (s.Length == 0) return;
            Color newColor = SystemColors.WindowText;
            if (!double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out dest))
            {
                newColor = Color.Red;
                errors?.Add("Invalid value \"" + s + "\" of parameter \"" + paramName + "\"");
            }
            if (newColor != tb.ForeColor)
                tb.ForeColor = newColor;
        }
        /// <summary>
        /// Resetting first makes a blank box fall back to 1 or 0 instead of keeping the previous
        /// value.
        /// </summary>
        void __ReadGlobalScaling(List<String> errors)
        {
            mGlobalXScale = 1;
            mGlobalYScale = 1;
            mGlobalXOffset = 0;
            mGlobalYOffset = 0;

            __ReadGSField(tbGlobalXScale, ref mGlobalXScale, errors, "Global X scale");
            __ReadGSField(tbGlobalYScale, ref mGlobalYScale, errors, "Global Y scale");
            __ReadGSField(tbGlobalXOffset, ref mGlobalXOffset, errors, "Global X offset");
            __ReadGSField(tbGlobalYOffset, ref mGlobalYOffset, errors, "Global Y offset");
        }
        /// <summary>
        /// Returns true for a blank cell and keeps the preset value. A parse failure writes 0 into
        /// value, colors the cell red and returns false, so the whole row is dropped.
        /// </summary>
        bool __TryReadTrackDoubleField(DataGridViewCell cell, ref double value, List<String> errors, String paramName, Int32 rowIndex)
        {
            String s = cell.Value == null ? "" : cell.Value.ToString();
            s = s.Trim();
            if (s.Length == 0) return true;
            bool r = double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            Color newColor = SystemColors.WindowText;
            if (!r)
                newColor = Color.Red;
            if (cell.Style.ForeColor != newColor)
                cell.Style.ForeColor = newColor;
            if (!r)
                errors?.Add("Invalid value \"" + s + "\" of parameter \"" + paramName + "\" at row " + rowIndex);
            return r;
        }
        /// <summary>
        /// Finds the combo text among the ToString forms. The returned i equals ColumnIndex because
        /// descriptors are built with their position. Text that matches no current header leaves
        /// value unchanged and returns false.
        /// </summary>
        bool __TryReadTrackSrcIndexField(DataGridViewCell cell, ref int value, List<String> errors, String paramName, Int32 rowIndex)
        {
            String s = cell.Value == null ? "" : cell.Value.ToString();
            s = s.Trim();
            if (s.Length == 0) return true;
            for (int i = 0; i < mColumnSources.Length; i++)
            {
                if (mColumnSources[i].ToString() == s)
                {
                    value = i;
                    return true;
                }
            }
            errors?.Add("Invalid source column index \"" + s + "\" of parameter \"" + paramName + "\" at row " + rowIndex);
            return false;
        }
        /// <summary>
        /// Keeps the name null when the cell is empty.
        /// </summary>
        bool __TryReadTrackSettingsRow(DataGridViewRow row, ref __TrackSettings ts, List<string> errors, int rowIndex)
        {
            {
                Object o = row.Cells[this.ColumnTrackName.Index].Value;
                ts.Name = o == null ? null : o.ToString().Trim();
            }
            // Evaluating all six reads into an array runs every field, so every bad cell is
            // colored and reported. Chaining them with && would stop at the first failure.
            bool[] rs = new bool[]
            {
                __TryReadTrackDoubleField(row.Cells[this.ColumnXOffset.Index], ref ts.XOffset, errors, "XOffset", rowIndex),
                __TryReadTrackDoubleField(row.Cells[this.ColumnXScaleFactor.Index], ref ts.XScale, errors, "XScale", rowIndex),
                __TryReadTrackDoubleField(row.Cells[this.ColumnYOffset.Index], ref ts.YOffset, errors, "YOffset", rowIndex),
                __TryReadTrackDoubleField(row.Cells[this.ColumnYScaleFactor.Index], ref ts.YScale, errors, "YScale", rowIndex),
                __TryReadTrackSrcIndexField(row.Cells[this.ColumnXSource.Index], ref ts.XSourceColumnIndex, errors, "X Source", rowIndex),
                __TryReadTrackSrcIndexField(row.Cells[this.ColumnYSource.Index], ref ts.YSourceColumnIndex, errors, "Y Source", rowIndex),
            };
            bool r = true;
            for (int i = 0; i < rs.Length; i++) r = r && rs[i];
            return r;
        }
        /// <summary>
        /// Rows with any invalid field are left out, so an index into mTrackSettings can differ
        /// from the grid row index. A row whose cells are all blank still counts as valid and
        /// yields the Empty settings.
        /// </summary>
        void __ReadTrackSettings(List<String> errors)
        {
            List<__TrackSettings> res = new List<__TrackSettings>();
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                __TrackSettings ts = __TrackSettings.Empty;
                if (__TryReadTrackSettingsRow(dataGridView1.Rows[i], ref ts, errors, i))
                    res.Add(ts);
            }
            mTrackSettings = res.ToArray();
        }

        private void GlobalScaling_TextChanged(object sender, EventArgs e)
        {
            __ReadGlobalScaling(null);
            __RebuildTracks(null);
        }

        private void bAutoSetup_Click(object sender, EventArgs e)
        {
            AutomaticSetup();
        }
        /// <summary>
        /// Each point becomes (v - global offset - track offset) * global scale * track scale. For
        /// v=1500, track offset 500, global scale 0.001 and track scale 2, that gives 1000 * 0.002
        /// = 2.
        /// </summary>
        void __RebuildTracks(List<String> errors)
        {
            // Clearing first means an early return leaves the drawing empty.
            cDrawing1.DrawingObjects.Clear();
            if (mLines == null || mTrackSettings == null)
                return;

            List<PointD>[] values = new List<PointD>[mTrackSettings.Length];
            for (int t = 0; t < values.Length; t++)
                values[t] = new List<PointD>();
            for (int i = 0; i < mValues.Length; i++)
            {
                try
                {
                    double[] rowData = mValues[i];
                    for (int t = 0; t < values.Length; t++)
                    {
                        int x = mTrackSettings[t].XSourceColumnIndex;
                        int y = mTrackSettings[t].YSourceColumnIndex;
                        // A track with either source unset gets no points but still gets an empty
                        // path below.
                        if ((x >= 0) && (y >= 0))
                        {
                            Double valX = rowData[x];
                            Double valY = rowData[y];
                            valX -= mGlobalXOffset;
                            valY -= mGlobalYOffset;
                            valX -= mTrackSettings[t].XOffset;
                            valY -= mTrackSettings[t].YOffset;
                            valX *= mGlobalXScale;
                            valY *= mGlobalYScale;
                            valX *= mTrackSettings[t].XScale;
                            valY *= mTrackSettings[t].YScale;
                            values[t].Add(new PointD(valX, valY));
                        }
                    }
                }
                catch (Exception)
                {
                    // A source index past the end of a shorter row throws and lands here. The
                    // method then returns with mPaths unchanged and the drawing empty. i counts
                    // data rows from 0.
                    errors?.Add("Invalid input file data, row " + i + " from " + mValues.Length);
                    return;
                }
            }
            // One path is built per settings entry, colored by that entry's index.
            List<cDrawingLinePath> paths = new List<cDrawingLinePath>();
            for (int i = 0; i < mTrackSettings.Length; i++)
            {
                List<PointD> data = values[i];
                cDrawingLinePath path = new cDrawingLinePath();
                path.Color = __GetColor(i);
                path.Points.AddRange(data.ToArray());
                paths.Add(path);
            }
            mPaths = paths.ToArray();
            cDrawing1.DrawingObjects.AddRange(mPaths);
            cDrawing1.ZoomToAll();
        }

        /// <summary>
        /// Any cell edit re-reads all rows and redraws. Errors are not collected here; invalid
        /// cells are only colored.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            __ReadTrackSettings(null);
            __RebuildTracks(null);
        }

        private void dataGridView1_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
        {
            // A blank source reads as "no source" in __TryReadTrackSrcIndexField.
            e.Row.Cells[this.ColumnXSource.Index].Value = string.Empty;
            e.Row.Cells[this.ColumnYSource.Index].Value = string.Empty;
        }

        /// <summary>
        /// Handling DataError stops the grid from showing its own error dialog, for example when a
        /// combo value is missing from the current items.
        /// </summary>
        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // ignore DGV data errors
        }
        void __ShowErrors(IEnumerable<String> errors)
        {
            // At most ten messages are shown.
            int count = 0;
            String s = "";
            foreach (var i in errors)
            {
                if (count >= 10)
                    break;
                s = s + i + Environment.NewLine;
                count++;
            }
            MessageBox.Show(s, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        /// <summary>
        /// Validates before rebuilding, so the rebuild runs only on complete settings. The button
        /// has no DialogResult of its own, so OK is set here only on success.
        /// </summary>
        private void bOK_Click(object sender, EventArgs e)
        {
            List<String> errors = new List<string>();
            __ReadGlobalScaling(errors);
            __ReadTrackSettings(errors);
            if (errors.Count > 0)
            {
                __ShowErrors(errors);
                return;
            }
            __RebuildTracks(errors);
            if (errors.Count > 0)
            {
                __ShowErrors(errors);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Recolors every row's name cell by its grid index, not only the rows just added.
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                dataGridView1.Rows[i].Cells[this.ColumnTrackName.Index].Style.ForeColor = __GetColor(i);
            }
        }
    }
}
