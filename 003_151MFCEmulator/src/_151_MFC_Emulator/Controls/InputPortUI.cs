/*
 * A two-tab user control that sends data to a core input port through whatever CorePortWriter
 * SetCorePortWriter last supplied. The Data tab sends typed text whole or row by row, optionally
 * framed by nmMessageMaker.AddCrc, or sends hex bytes as a string. The NMEA tab looks up each
 * checked sentence name in a static table of builders that read their field values from one
 * nmChannelWriterSettings object. Each UI send passes through __Write, which drops the message
 * when the port is disabled or has no writer. The checkbox states are copied into that settings
 * object on every send, so it holds the options last used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using WinFormsApp1.Controls;

// Message input panel

namespace _151_MFC_Emulator.Controls
{
  /// <summary>
  /// Input port user control: the user types data (text or hex) or picks NMEA sentences and sends
  /// them to the core through the port's CorePortWriter
  /// </summary>
  public class InputPortUI : UserControl, IBaseInputPort
  {
    /// <summary>
    /// Creates and initializes control
    /// </summary>
    public InputPortUI()
    {
      // The checkboxes and list below are null until this creates them.
      InitializeComponent();

      cbxAddCrc.Checked = mSettings.AddCrcToUserMessage;
      cbxByRow.Checked = mSettings.OutByRowUserMessages;
      cbxYokogawaCrc.Checked = mSettings.YokogawaCrcForCustomMsg;
      cbxYokogawaNmea.Checked = mSettings.YokogawaCrcForNMEA;
      // List items are the table keys themselves, so __SendNmea can later index mNmeaMakers by
      // item text without a missing key.
      foreach(string name in mNmeaMakers.Keys) {
        clbNmea.Items.Add(name);
      }
    }

    /// <summary>
    /// Sets the writer that passes data on to the core input port
    /// </summary>
    /// <param name="writer">Core port writer</param>
    public void SetCorePortWriter(CorePortWriter writer)
    {
      // The field is volatile, so a writer set here becomes visible to SendTestMessage on another
      // thread.
      mWriter = writer;
    }

    /// <summary>
    /// Sends a functional test message as it is; called from the tester thread, so no controls are
    /// touched here
    /// </summary>
    /// <param name="message">Message to send</param>
    /// <returns>false if the port is disabled or has no writer</returns>
    public bool SendTestMessage(string message)
    {
      // Reads the volatile field once, so the null check and the Write act on the same writer even
      // if SetCorePortWriter runs in between.
      CorePortWriter writer = mWriter;
      if(mDisabled || writer == null) return false;

      writer.Write(message);
      return true;
    }

    /// <summary>
    /// Checks port disabled state
    /// </summary>
    /// <returns>true if port is disabled, otherwise - false</returns>
    public bool IsDisabled()
    {
      return mDisabled;
    }

    /// <summary>
    /// Sets port state
    /// </summary>
    /// <param name="disabled">Disabled state</param>
    public void SetDisabled(bool disabled)
    {
      // Greys out only the send buttons. The send paths still test mDisabled themselves, so a
      // disabled port sends nothing even when they are reached another way.
      mDisabled = disabled;
      tsbSend.Enabled = !disabled;
      tsbSendNmea.Enabled = !disabled;
    }

    void __Write(string message)
    {
      // Drops the message silently, with no warning, unlike the empty-input case.
      if(mDisabled || mWriter == null) return;
      mWriter.Write(message);
    }

    void __NoDataToSend()
    {
      MessageBox.Show(Messages.NoDataToSend, Constants.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    /// <summary>
    /// Hex input goes out as the bytes typed. Text goes out whole, or row by row with the NMEA
    /// line end; with "Add CRC" each part is framed as "$...*hh".
    /// </summary>
    void __SendUserData()
    {
      // Hex mode ignores the CRC and by-row options and saves no settings. cbxHex_CheckedChanged
      // disables those checkboxes to match.
      if(cbxHex.Checked) {
        byte[] bytes = null;
        // A parse failure in ToByteArray leaves bytes null, so malformed hex gets the same no-data
        // warning as empty input.
        try {
          bytes = hbxData.ToByteArray();
        }
        catch {
        }
        if(bytes == null || bytes.Length == 0) {
          __NoDataToSend();
          return;
        }
        // The writer takes strings, so the bytes are passed through Encoder.Default.GetString
        // before sending.
        __Write(Encoder.Default.GetString(bytes));
        return;
      }

      // The options are saved before the input is checked, so they persist even when nothing is
      // sent.
      mSettings.AddCrcToUserMessage = cbxAddCrc.Checked;
      mSettings.OutByRowUserMessages = cbxByRow.Checked;
      mSettings.YokogawaCrcForCustomMsg = cbxYokogawaCrc.Checked;

      List<string> parts = new List<string>();
      // In by-row mode, empty lines are skipped. For example, the lines "A", "", "B" give two
      // parts. In whole mode, the text goes as one part with its own line breaks kept.
      if(mSettings.OutByRowUserMessages) {
        foreach(string row in tbxData.Lines) {
          if(row != string.Empty) parts.Add(row);
        }
      }
      else if(tbxData.Text != string.Empty) {
        parts.Add(tbxData.Text);
      }
      mSettings.Messages = parts.ToArray();

      if(mSettings.Messages.Length == 0) {
        __NoDataToSend();
        return;
      }

      // CRC framing takes precedence over by-row. TrimStart removes every leading '$', so "$$ABC"
      // reaches AddCrc as "ABC". Without CRC, only by-row parts get Encoder.NmeaNewLine, and whole
      // text is sent without a terminator.
      foreach(string part in mSettings.Messages) {
        if(mSettings.AddCrcToUserMessage)
          __Write(nmMessageMaker.AddCrc(part.TrimStart('$'), mSettings.YokogawaCrcForCustomMsg));
        else if(mSettings.OutByRowUserMessages)
          __Write(part + Encoder.NmeaNewLine);
        else
          __Write(part);
      }
    }

    void __SendNmea()
    {
      // Saved before the empty check, like the Data tab options.
      mSettings.YokogawaCrcForNMEA = cbxYokogawaNmea.Checked;

      List<string> names = new List<string>();
      // CheckedItems keeps list order, so sentences go out in the order they appear in the list.
      foreach(object item in clbNmea.CheckedItems) {
        names.Add(item.ToString());
      }
      mSettings.NmeaMessages = names.ToArray();

      if(mSettings.NmeaMessages.Length == 0) {
        __NoDataToSend();
        return;
      }

      foreach(string name in mSettings.NmeaMessages) {
        // Each builder reads the current mSettings values and the talker text exactly as typed,
        // with no length or format check.
        __Write(mNmeaMakers[name](mSettings, tbxTalker.Text, mSettings.YokogawaCrcForNMEA));
      }
    }

    private void tsbSend_Click(object sender, EventArgs e)
    {
      __SendUserData();
    }

    private void tsbSendNmea_Click(object sender, EventArgs e)
    {
      __SendNmea();
    }

    private void tsbClearInput_Click(object sender, EventArgs e)
    {
      tbxData.Clear();
      // Both editors are cleared, whichever one is visible.
      hbxData.Text = string.Empty;
    }

    private void cbxHex_CheckedChanged(object sender, EventArgs e)
    {
      // The two editors fill the same area, and only one is shown. The text-only options are
      // disabled in hex mode because __SendUserData ignores them there.
      hbxData.Visible = cbxHex.Checked;
      tbxData.Visible = !cbxHex.Checked;
      cbxAddCrc.Enabled = !cbxHex.Checked;
      cbxByRow.Enabled = !cbxHex.Checked;
      cbxYokogawaCrc.Enabled = !cbxHex.Checked;
    }

    private void tsbCheckAll_Click(object sender, EventArgs e)
    {
      // Each SetItemChecked call can raise ItemCheck, once per item.
      for(int i = 0; i < clbNmea.Items.Count; i++) clbNmea.SetItemChecked(i, true);
    }

    private void tsbUncheckAll_Click(object sender, EventArgs e)
    {
      for(int i = 0; i < clbNmea.Items.Count; i++) clbNmea.SetItemChecked(i, false);
    }

    /// <summary>
    /// Dispose control resources
    /// </summary>
    /// <param name="disposing">true if all resources should be disposed, otherwise - false</param>
    protected override void Dispose(bool disposing)
    {
      if(disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    // Sentence builders by name, fed from the writer settings: (settings, talker, Yokogawa CRC)
    static readonly Dictionary<string, Func<nmChannelWriterSettings, string, bool, string>> mNmeaMakers =
      new Dictionary<string, Func<nmChannelWriterSettings, string, bool, string>>()
    {
      { "DBT", (s, h, y) => nmMessageMaker.MakeDBT(h, s.WaterDepthRelativeTransducer, y) },
      { "DPT", (s, h, y) => nmMessageMaker.MakeDPT(h, s.WaterDepthRelativeTransducer, s.OffsetFromTransducer, y) },
      { "DTM", (s, h, y) => nmMessageMaker.MakeDTM(h, s.WGS, s.Country, y) },
      { "GGA", (s, h, y) => nmMessageMaker.MakeGGA(h, s.Latitude, s.LatitudeSide, s.Longitude, s.LongitudeSide, s.SattelitesInUse, s.AntennaAltitude, s.GeoidalSeparation, s.AgeOfDifferentialGPSData, s.DifferentialStationId, y) },
      { "GLL", (s, h, y) => nmMessageMaker.MakeGLL(h, s.Latitude, s.LatitudeSide, s.Longitude, s.LongitudeSide, s.GPSMode, y) },
      { "GSA", (s, h, y) => nmMessageMaker.MakeGSA(h, s.SattelitesInUse, s.HDOP, y) },
      { "GSV", (s, h, y) => nmMessageMaker.MakeGSV(h, y) },
      { "HDG", (s, h, y) => nmMessageMaker.MakeHDG(h, s.Heading, s.MagneticVariation, s.MagneticVariationSide, s.MagneticDeviation, s.MagneticDeviationSide, y) },
      { "HDT", (s, h, y) => nmMessageMaker.MakeHDT(h, s.Heading, y) },
      { "MTW", (s, h, y) => nmMessageMaker.MakeMTW(h, s.WaterTemperature, y) },
      { "MWD", (s, h, y) => nmMessageMaker.MakeMWD(h, s.WindAngle, s.WindAngleMagnetic, s.WindSpeed, s.WindSpeedUnits, y) },
      { "MWV", (s, h, y) => nmMessageMaker.MakeMWV(h, s.WindAngle, s.WindAngleSide, s.WindSpeed, s.WindSpeedUnits, y) },
      { "OSD", (s, h, y) => nmMessageMaker.MakeOSD(h, s.Heading, s.Cog, s.Sog, s.Set, s.Drift, y) },
      { "RMC", (s, h, y) => nmMessageMaker.MakeRMC(h, s.Latitude, s.LatitudeSide, s.Longitude, s.LongitudeSide, s.Sog, s.Cog, s.MagneticVariation, s.MagneticVariationSide, s.GPSMode, y) },
      { "ROT", (s, h, y) => nmMessageMaker.MakeROT(h, s.ROT, y) },
      { "TLL", (s, h, y) => nmMessageMaker.MakeTLL(h, y) },
      { "TTM", (s, h, y) => nmMessageMaker.MakeTTM(h, y) },
      { "VBW", (s, h, y) => nmMessageMaker.MakeVBW(h, s.LongitudalWaterSpeed, s.TransverseWaterSpeed, s.LogitudalGroundSpeed, s.TransverseGroundSpeed, s.GPSMode, y) },
      { "VDR", (s, h, y) => nmMessageMaker.MakeVDR(h, s.Set, s.Drift, y) },
      { "VHW", (s, h, y) => nmMessageMaker.MakeVHW(h, s.Heading, s.LongitudalWaterSpeed, y) },
      { "VLW", (s, h, y) => nmMessageMaker.MakeVLW(h, s.DistanceTraveledThroughWater, y) },
      { "VTG", (s, h, y) => nmMessageMaker.MakeVTG(h, s.Cog, s.Sog, s.GPSMode, y) },
      { "XTE", (s, h, y) => nmMessageMaker.MakeXTE(h, s.CrossTrackErrorMagnitude, s.CrossTrackErrorMagnitudeSide, y) },
      { "ZDA", (s, h, y) => nmMessageMaker.MakeZDA(h, s.LocalTimeZone, y) },
      { "VWT", (s, h, y) => nmMessageMaker.MakeVWT(h, s.WindAngleRelativeToVessel, s.WindAngleRelativeToVesselSide, s.WindSpeed, s.WindSpeedUnits, y) },
      { "VWR", (s, h, y) => nmMessageMaker.MakeVWR(h, s.WindAngleRelativeToVessel, s.WindAngleRelativeToVesselSide, s.WindSpeed, s.WindSpeedUnits, y) },
    };

    /// <summary>
    /// These two are volatile because SendTestMessage reads them without touching controls, from
    /// outside the UI handlers.
    /// </summary>
    volatile bool mDisabled = false;
    volatile CorePortWriter mWriter = null;
    /// <summary>
    /// Shared by both tabs: it supplies the NMEA field values and records the last messages,
    /// sentence names and option states. It is read and written only by the constructor and the two
    /// send methods.
    /// </summary>
    nmChannelWriterSettings mSettings = new nmChannelWriterSettings();

    /// <summary>
    /// hbxData starts hidden and tbxTalker starts as "GP", matching cbxHex being unchecked and the
    /// default talker.
    /// </summary>
    private void InitializeComponent()
    {
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPageData = new System.Windows.Forms.TabPage();
      this.tbxData = new System.Windows.Forms.TextBox();
      this.hbxData = new WinFormsApp1.Controls.HexTextBox();
      this.panelOptions = new System.Windows.Forms.FlowLayoutPanel();
      this.cbxHex = new System.Windows.Forms.CheckBox();
      this.cbxByRow = new System.Windows.Forms.CheckBox();
      this.cbxAddCrc = new System.Windows.Forms.CheckBox();
      this.cbxYokogawaCrc = new System.Windows.Forms.CheckBox();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.tsbSend = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbClearInput = new System.Windows.Forms.ToolStripButton();
      this.tabPageNmea = new System.Windows.Forms.TabPage();
      this.clbNmea = new System.Windows.Forms.CheckedListBox();
      this.panelNmeaOptions = new System.Windows.Forms.FlowLayoutPanel();
      this.label1 = new System.Windows.Forms.Label();
      this.tbxTalker = new System.Windows.Forms.TextBox();
      this.cbxYokogawaNmea = new System.Windows.Forms.CheckBox();
      this.toolStrip2 = new System.Windows.Forms.ToolStrip();
      this.tsbSendNmea = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbCheckAll = new System.Windows.Forms.ToolStripButton();
      this.tsbUncheckAll = new System.Windows.Forms.ToolStripButton();
      this.tabControl1.SuspendLayout();
      this.tabPageData.SuspendLayout();
      this.panelOptions.SuspendLayout();
      this.toolStrip1.SuspendLayout();
      this.tabPageNmea.SuspendLayout();
      this.panelNmeaOptions.SuspendLayout();
      this.toolStrip2.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabControl1
      // 
      this.tabControl1.Controls.Add(this.tabPageData);
      this.tabControl1.Controls.Add(this.tabPageNmea);
      this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabControl1.Location = new System.Drawing.Point(0, 0);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(424, 240);
      this.tabControl1.TabIndex = 0;
      // 
      // tabPageData
      // 
      this.tabPageData.Controls.Add(this.tbxData);
      this.tabPageData.Controls.Add(this.hbxData);
      this.tabPageData.Controls.Add(this.panelOptions);
      this.tabPageData.Controls.Add(this.toolStrip1);
      this.tabPageData.Location = new System.Drawing.Point(4, 22);
      this.tabPageData.Name = "tabPageData";
      this.tabPageData.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageData.Size = new System.Drawing.Size(416, 214);
      this.tabPageData.TabIndex = 0;
      this.tabPageData.Text = "Data";
      this.tabPageData.UseVisualStyleBackColor = true;
      // 
      // tbxData
      // 
      this.tbxData.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tbxData.Multiline = true;
      this.tbxData.Name = "tbxData";
      this.tbxData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.tbxData.TabIndex = 0;
      // 
      // hbxData
      // 
      this.hbxData.Dock = System.Windows.Forms.DockStyle.Fill;
      this.hbxData.Multiline = true;
      this.hbxData.Name = "hbxData";
      this.hbxData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.hbxData.TabIndex = 1;
      this.hbxData.Visible = false;
      // 
      // panelOptions
      // 
      this.panelOptions.Controls.Add(this.cbxHex);
      this.panelOptions.Controls.Add(this.cbxByRow);
      this.panelOptions.Controls.Add(this.cbxAddCrc);
      this.panelOptions.Controls.Add(this.cbxYokogawaCrc);
      this.panelOptions.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelOptions.Name = "panelOptions";
      this.panelOptions.Size = new System.Drawing.Size(410, 25);
      this.panelOptions.TabIndex = 2;
      // 
      // cbxHex
      // 
      this.cbxHex.AutoSize = true;
      this.cbxHex.Name = "cbxHex";
      this.cbxHex.TabIndex = 0;
      this.cbxHex.Text = "HEX";
      this.cbxHex.UseVisualStyleBackColor = true;
      this.cbxHex.CheckedChanged += new System.EventHandler(this.cbxHex_CheckedChanged);
      // 
      // cbxByRow
      // 
      this.cbxByRow.AutoSize = true;
      this.cbxByRow.Name = "cbxByRow";
      this.cbxByRow.TabIndex = 1;
      this.cbxByRow.Text = "Send by row";
      this.cbxByRow.UseVisualStyleBackColor = true;
      // 
      // cbxAddCrc
      // 
      this.cbxAddCrc.AutoSize = true;
      this.cbxAddCrc.Name = "cbxAddCrc";
      this.cbxAddCrc.TabIndex = 2;
      this.cbxAddCrc.Text = "Add CRC";
      this.cbxAddCrc.UseVisualStyleBackColor = true;
      // 
      // cbxYokogawaCrc
      // 
      this.cbxYokogawaCrc.AutoSize = true;
      this.cbxYokogawaCrc.Name = "cbxYokogawaCrc";
      this.cbxYokogawaCrc.TabIndex = 3;
      this.cbxYokogawaCrc.Text = "Yokogawa CRC";
      this.cbxYokogawaCrc.UseVisualStyleBackColor = true;
      // 
      // toolStrip1
      // 
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbSend,
            this.toolStripSeparator1,
            this.tsbClearInput});
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Size = new System.Drawing.Size(410, 25);
      this.toolStrip1.TabIndex = 3;
      this.toolStrip1.Text = "toolStrip1";
      // 
      // tsbSend
      // 
      this.tsbSend.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbSend.Image = global::_151_MFC_Emulator.Properties.Resources.single_message;
      this.tsbSend.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbSend.Name = "tsbSend";
      this.tsbSend.Size = new System.Drawing.Size(23, 22);
      this.tsbSend.Text = "Send";
      this.tsbSend.ToolTipText = "Send data";
      this.tsbSend.Click += new System.EventHandler(this.tsbSend_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
      // 
      // tsbClearInput
      // 
      this.tsbClearInput.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbClearInput.Image = global::_151_MFC_Emulator.Properties.Resources.clear;
      this.tsbClearInput.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbClearInput.Name = "tsbClearInput";
      this.tsbClearInput.Size = new System.Drawing.Size(23, 22);
      this.tsbClearInput.Text = "ClearInput";
      this.tsbClearInput.ToolTipText = "Clear data";
      this.tsbClearInput.Click += new System.EventHandler(this.tsbClearInput_Click);
      // 
      // tabPageNmea
      // 
      this.tabPageNmea.Controls.Add(this.clbNmea);
      this.tabPageNmea.Controls.Add(this.panelNmeaOptions);
      this.tabPageNmea.Controls.Add(this.toolStrip2);
      this.tabPageNmea.Location = new System.Drawing.Point(4, 22);
      this.tabPageNmea.Name = "tabPageNmea";
      this.tabPageNmea.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageNmea.Size = new System.Drawing.Size(416, 214);
      this.tabPageNmea.TabIndex = 1;
      this.tabPageNmea.Text = "NMEA";
      this.tabPageNmea.UseVisualStyleBackColor = true;
      // 
      // clbNmea
      // 
      this.clbNmea.CheckOnClick = true;
      this.clbNmea.ColumnWidth = 60;
      this.clbNmea.Dock = System.Windows.Forms.DockStyle.Fill;
      this.clbNmea.MultiColumn = true;
      this.clbNmea.Name = "clbNmea";
      this.clbNmea.TabIndex = 0;
      // 
      // panelNmeaOptions
      // 
      this.panelNmeaOptions.Controls.Add(this.label1);
      this.panelNmeaOptions.Controls.Add(this.tbxTalker);
      this.panelNmeaOptions.Controls.Add(this.cbxYokogawaNmea);
      this.panelNmeaOptions.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelNmeaOptions.Name = "panelNmeaOptions";
      this.panelNmeaOptions.Size = new System.Drawing.Size(410, 27);
      this.panelNmeaOptions.TabIndex = 1;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.label1.Name = "label1";
      this.label1.TabIndex = 0;
      this.label1.Text = "Talker";
      // 
      // tbxTalker
      // 
      this.tbxTalker.Name = "tbxTalker";
      this.tbxTalker.Size = new System.Drawing.Size(40, 20);
      this.tbxTalker.TabIndex = 1;
      this.tbxTalker.Text = "GP";
      // 
      // cbxYokogawaNmea
      // 
      this.cbxYokogawaNmea.AutoSize = true;
      this.cbxYokogawaNmea.Name = "cbxYokogawaNmea";
      this.cbxYokogawaNmea.TabIndex = 2;
      this.cbxYokogawaNmea.Text = "Yokogawa CRC";
      this.cbxYokogawaNmea.UseVisualStyleBackColor = true;
      // 
      // toolStrip2
      // 
      this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbSendNmea,
            this.toolStripSeparator2,
            this.tsbCheckAll,
            this.tsbUncheckAll});
      this.toolStrip2.Name = "toolStrip2";
      this.toolStrip2.Size = new System.Drawing.Size(410, 25);
      this.toolStrip2.TabIndex = 2;
      this.toolStrip2.Text = "toolStrip2";
      // 
      // tsbSendNmea
      // 
      this.tsbSendNmea.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbSendNmea.Image = global::_151_MFC_Emulator.Properties.Resources.single_message;
      this.tsbSendNmea.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbSendNmea.Name = "tsbSendNmea";
      this.tsbSendNmea.Size = new System.Drawing.Size(23, 22);
      this.tsbSendNmea.Text = "SendNmea";
      this.tsbSendNmea.ToolTipText = "Send checked sentences";
      this.tsbSendNmea.Click += new System.EventHandler(this.tsbSendNmea_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
      // 
      // tsbCheckAll
      // 
      this.tsbCheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbCheckAll.Image = global::_151_MFC_Emulator.Properties.Resources.check_all;
      this.tsbCheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbCheckAll.Name = "tsbCheckAll";
      this.tsbCheckAll.Size = new System.Drawing.Size(23, 22);
      this.tsbCheckAll.Text = "CheckAll";
      this.tsbCheckAll.ToolTipText = "Check all";
      this.tsbCheckAll.Click += new System.EventHandler(this.tsbCheckAll_Click);
      // 
      // tsbUncheckAll
      // 
      this.tsbUncheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbUncheckAll.Image = global::_151_MFC_Emulator.Properties.Resources.uncheck_all;
      this.tsbUncheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbUncheckAll.Name = "tsbUncheckAll";
      this.tsbUncheckAll.Size = new System.Drawing.Size(23, 22);
      this.tsbUncheckAll.Text = "UncheckAll";
      this.tsbUncheckAll.ToolTipText = "Uncheck all";
      this.tsbUncheckAll.Click += new System.EventHandler(this.tsbUncheckAll_Click);
      // 
      // InputPortUI
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tabControl1);
      this.Name = "InputPortUI";
      this.Size = new System.Drawing.Size(424, 240);
      this.tabControl1.ResumeLayout(false);
      this.tabPageData.ResumeLayout(false);
      this.tabPageData.PerformLayout();
      this.panelOptions.ResumeLayout(false);
      this.panelOptions.PerformLayout();
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.tabPageNmea.ResumeLayout(false);
      this.tabPageNmea.PerformLayout();
      this.panelNmeaOptions.ResumeLayout(false);
      this.panelNmeaOptions.PerformLayout();
      this.toolStrip2.ResumeLayout(false);
      this.toolStrip2.PerformLayout();
      this.ResumeLayout(false);

    }

    #region Component designer
    /// <summary>
    /// Stays null here, so Dispose skips it and only the base class disposes the child controls.
    /// </summary>
    private IContainer components = null;
    private TabControl tabControl1;
    private TabPage tabPageData;
    private TabPage tabPageNmea;
    private TextBox tbxData;
    /// <summary>
    /// A HexTextBox from WinFormsApp1.Controls, used as the byte source in hex mode.
    /// </summary>
    private HexTextBox hbxData;
    private FlowLayoutPanel panelOptions;
    private CheckBox cbxHex;
    private CheckBox cbxByRow;
    private CheckBox cbxAddCrc;
    private CheckBox cbxYokogawaCrc;
    private ToolStrip toolStrip1;
    private ToolStripButton tsbSend;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton tsbClearInput;
    private CheckedListBox clbNmea;
    private FlowLayoutPanel panelNmeaOptions;
    private Label label1;
    private TextBox tbxTalker;
    private CheckBox cbxYokogawaNmea;
    private ToolStrip toolStrip2;
    private ToolStripButton tsbSendNmea;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripButton tsbCheckAll;
    private ToolStripButton tsbUncheckAll;
    #endregion
  }
}
