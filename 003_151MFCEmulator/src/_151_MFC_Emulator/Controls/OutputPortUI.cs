/*
 * Shows text messages received by an output port in a read-only text box, either as lines split on
 * a delimiter character or as hex byte dumps. ShowReceivedData hands each message to the UI
 * thread, and __ShowMessage then picks the hex or text path from the HEX view check box. The text
 * path keeps state across calls in mMessageIndex and mMsgOutputComplete, so a line split over
 * several calls is joined into one line under a single index prefix. The Customize tab controls
 * index prefixes, periodic clearing after N lines, and the font.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

// Message output panel and container controls

namespace _151_MFC_Emulator.Controls
{
  /// <summary>
  /// Output port settings and data display user control
  /// </summary>
  public class OutputPortUI : UserControl, IBaseOutputPort
  {
    /// <summary>
    /// Message index show state
    /// </summary>
    public bool IsIndexShowEnabled
    {
      get;
      set;
    } = true;

    /// <summary>
    /// Port ID
    /// </summary>
    public int PortID
    {
      get;
      set;
    } = -1;

    /// <summary>
    /// Creates and initializes control
    /// </summary>
    public OutputPortUI()
    {
      InitializeComponent();

      __UpdateFontName();
    }

    /// <summary>
    /// Show emulator output message
    /// </summary>
    /// <param name="message">Message to show</param>
    public void ShowReceivedData(string message)
    {
      // Invoke blocks the calling thread until the UI thread has shown the message, because the
      // text box may only be changed on its own thread.
      this.Invoke(new MethodInvoker(() => {
        __ShowMessage(message);
      }));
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
      mDisabled = disabled;
      __UpdateState();
    }

    void __UpdateFontName()
    {
      mSB.Clear();
      // Builds a label such as "Consolas / 10" in the shared mSB; both users of mSB run on the UI
      // thread.
      mSB.Append(tbxData.Font.Name);
      mSB.Append(" / ");
      mSB.Append(tbxData.Font.Size.ToString());

      tbxFontName.Text = mSB.ToString();
    }
    void __UpdateState()
    {
    }
    bool __IsDataClearingRequired()
    {
      // The counter's minimum is 1, so the modulo never divides by zero; with the value 5,
      // clearing is due when 0, 5, 10 and so on lines have been completed.
      return cbxClearMsg.Checked && ((decimal)mMessageIndex % (nudMsgCountBeforeClear.Value) == decimal.Zero);
    }
    void __AddPrefix(StringBuilder sb)
    {
      sb.Append("[ ");
      // Pads the count to five digits, so 42 becomes "[ 00042 ]"; larger counts print in full.
      sb.Append(mMessageIndex.ToString().PadLeft(5, '0'));
      sb.Append(" ]  ");
    }

    void __ShowASCIIString(string msg)
    {
      // Example: "A\nB\n" gives ["A","B",""], which is two whole lines, while "A" alone gives
      // ["A"] and leaves the line open for the next call.
      string[] parts = msg.Replace('\0', ' ').Split(mMsgDelimiter);
      if(parts == null || parts.Length == 0) {
        return;
      }

      mSB.Clear();

      int lastPtr = parts.Length - 1;
      for(int i = 0; i < parts.Length; i++) {

        // A trailing empty part means the input ended on a delimiter, so the last line is complete
        // and nothing more is appended.
        if(i == lastPtr && parts[i] == string.Empty) {
          mMsgOutputComplete = true;
          break;
        }

        // Clearing happens only at the start of a new line, never in the middle of an unfinished
        // line.
        if(__IsDataClearingRequired() && mMsgOutputComplete) {
          mSB.Clear();
          tbxData.Clear();
        }
        // The prefix uses the number of lines completed so far, so the first line is labelled
        // 00000.
        if(cbxShowMsgIdx.Checked && mMsgOutputComplete) __AddPrefix(mSB);

        mSB.Append(parts[i]);
        mMsgOutputComplete = false;

        // Only parts followed by a delimiter count as finished lines; the last part stays open.
        if(i != lastPtr) {
          mSB.AppendLine();
          mMessageIndex++;
          mMsgOutputComplete = true;
        }

      }
      tbxData.AppendText(mSB.ToString());
    }
    void __ShowHexString(string msg)
    {
      // Unlike the text path, this path increments first, so the first hex line is labelled 00001.
      mMessageIndex++;
      if(cbxShowMsgIdx.Checked) {
        tbxData.AppendText("[ ");
        tbxData.AppendText(mMessageIndex.ToString().PadLeft(5, '0'));
        tbxData.AppendText(" ]  ");
      }
      // BitConverter writes bytes as dash-separated hex pairs, for example "41-42".
      tbxData.AppendText(BitConverter.ToString(Encoder.Default.GetBytes(msg)));
      tbxData.AppendText(Environment.NewLine);
    }
    void __ShowMessage(string msg)
    {
      if(msg == null) return;

      try {
        if(cbxHexView.Checked)
          __ShowHexString(msg);
        else
          __ShowASCIIString(msg);

      }
      catch(Exception ex) {
        // An error is printed into the output itself rather than passed on to the caller.
        tbxData.AppendText(ex.ToString());
      }
    }
    
    private void cbxClearMsg_CheckedChanged(object sender, EventArgs e)
    {
      nudMsgCountBeforeClear.Enabled = cbxClearMsg.Checked;

      // Turning the option on at a line boundary that is already due for clearing empties the box
      // at once.
      if(__IsDataClearingRequired() && mMsgOutputComplete) {
        tbxData.Clear();
      }
    }

    private void btnFontChange_Click(object sender, EventArgs e)
    {
      if(mFontDialog.ShowDialog() == DialogResult.OK) {
        tbxData.Font = mFontDialog.Font;
        __UpdateFontName();
      }
    }

    private void tsbClearOutput_Click(object sender, EventArgs e)
    {
      if(MessageBox.Show(Messages.OutputClearAck, Constants.AppName,
                         MessageBoxButtons.YesNoCancel,
                         MessageBoxIcon.Question) == DialogResult.Yes) {
        tbxData.Clear();
        // Resetting both fields makes the next line start at index 0 with a fresh prefix.
        mMessageIndex = 0;
        mMsgOutputComplete = true;
      }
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

    //Message delimiter
    static readonly char[] mMsgDelimiter = Encoder.NMEA.GetChars(new byte[] { 0x0A });

    bool mDisabled = false;
    /// <summary>
    /// Number of completed text lines; hex messages also increment it.
    /// </summary>
    int mMessageIndex = 0;
    /// <summary>
    /// True when the last text output ended on a delimiter, which means the next part starts a new
    /// line.
    /// </summary>
    bool mMsgOutputComplete = true;
    StringBuilder mSB = new StringBuilder(256);
    FontDialog mFontDialog = new FontDialog();

    private void InitializeComponent()
    {
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPageData = new System.Windows.Forms.TabPage();
      this.tbxData = new System.Windows.Forms.TextBox();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.tsbClearOutput = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.tabPageCustomize = new System.Windows.Forms.TabPage();
      this.btnFontChange = new System.Windows.Forms.Button();
      this.tbxFontName = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.cbxGlobalOutput = new System.Windows.Forms.CheckBox();
      this.label1 = new System.Windows.Forms.Label();
      this.nudMsgCountBeforeClear = new System.Windows.Forms.NumericUpDown();
      this.cbxClearMsg = new System.Windows.Forms.CheckBox();
      this.cbxShowMsgIdx = new System.Windows.Forms.CheckBox();
      this.cbxHexView = new System.Windows.Forms.CheckBox();
      this.tabControl1.SuspendLayout();
      this.tabPageData.SuspendLayout();
      this.toolStrip1.SuspendLayout();
      this.tabPageCustomize.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudMsgCountBeforeClear)).BeginInit();
      this.SuspendLayout();
      // 
      // tabControl1
      // 
      this.tabControl1.Controls.Add(this.tabPageData);
      this.tabControl1.Controls.Add(this.tabPageCustomize);
      this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabControl1.Location = new System.Drawing.Point(0, 0);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(424, 307);
      this.tabControl1.TabIndex = 0;
      // 
      // tabPageData
      // 
      this.tabPageData.Controls.Add(this.tbxData);
      this.tabPageData.Controls.Add(this.toolStrip1);
      this.tabPageData.Location = new System.Drawing.Point(4, 22);
      this.tabPageData.Name = "tabPageData";
      this.tabPageData.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageData.Size = new System.Drawing.Size(416, 281);
      this.tabPageData.TabIndex = 0;
      this.tabPageData.Text = "Data";
      this.tabPageData.UseVisualStyleBackColor = true;
      // 
      // tbxData
      // 
      this.tbxData.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tbxData.Location = new System.Drawing.Point(3, 28);
      this.tbxData.Multiline = true;
      this.tbxData.Name = "tbxData";
      this.tbxData.ReadOnly = true;
      this.tbxData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.tbxData.Size = new System.Drawing.Size(410, 250);
      this.tbxData.TabIndex = 0;
      // 
      // toolStrip1
      // 
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbClearOutput,
            this.toolStripSeparator1});
      this.toolStrip1.Location = new System.Drawing.Point(3, 3);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Size = new System.Drawing.Size(410, 25);
      this.toolStrip1.TabIndex = 1;
      this.toolStrip1.Text = "toolStrip1";
      // 
      // tsbClearOutput
      // 
      this.tsbClearOutput.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbClearOutput.Image = global::_151_MFC_Emulator.Properties.Resources.clear;
      this.tsbClearOutput.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbClearOutput.Name = "tsbClearOutput";
      this.tsbClearOutput.Size = new System.Drawing.Size(23, 22);
      this.tsbClearOutput.Text = "ClearOutput";
      this.tsbClearOutput.ToolTipText = "Clear output";
      this.tsbClearOutput.Click += new System.EventHandler(this.tsbClearOutput_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
      // 
      // tabPageCustomize
      // 
      this.tabPageCustomize.AutoScroll = true;
      this.tabPageCustomize.Controls.Add(this.cbxHexView);
      this.tabPageCustomize.Controls.Add(this.btnFontChange);
      this.tabPageCustomize.Controls.Add(this.tbxFontName);
      this.tabPageCustomize.Controls.Add(this.label2);
      this.tabPageCustomize.Controls.Add(this.cbxGlobalOutput);
      this.tabPageCustomize.Controls.Add(this.label1);
      this.tabPageCustomize.Controls.Add(this.nudMsgCountBeforeClear);
      this.tabPageCustomize.Controls.Add(this.cbxClearMsg);
      this.tabPageCustomize.Controls.Add(this.cbxShowMsgIdx);
      this.tabPageCustomize.Location = new System.Drawing.Point(4, 22);
      this.tabPageCustomize.Name = "tabPageCustomize";
      this.tabPageCustomize.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageCustomize.Size = new System.Drawing.Size(416, 281);
      this.tabPageCustomize.TabIndex = 1;
      this.tabPageCustomize.Text = "Customize";
      this.tabPageCustomize.UseVisualStyleBackColor = true;
      // 
      // btnFontChange
      // 
      this.btnFontChange.Location = new System.Drawing.Point(304, 94);
      this.btnFontChange.Name = "btnFontChange";
      this.btnFontChange.Size = new System.Drawing.Size(75, 23);
      this.btnFontChange.TabIndex = 8;
      this.btnFontChange.Text = "Change";
      this.btnFontChange.UseVisualStyleBackColor = true;
      this.btnFontChange.Click += new System.EventHandler(this.btnFontChange_Click);
      // 
      // tbxFontName
      // 
      this.tbxFontName.Enabled = false;
      this.tbxFontName.Location = new System.Drawing.Point(40, 96);
      this.tbxFontName.Name = "tbxFontName";
      this.tbxFontName.Size = new System.Drawing.Size(258, 20);
      this.tbxFontName.TabIndex = 7;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(6, 99);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(28, 13);
      this.label2.TabIndex = 6;
      this.label2.Text = "Font";
      // 
      // cbxGlobalOutput
      // 
      this.cbxGlobalOutput.AutoSize = true;
      this.cbxGlobalOutput.Enabled = false;
      this.cbxGlobalOutput.Location = new System.Drawing.Point(6, 75);
      this.cbxGlobalOutput.Name = "cbxGlobalOutput";
      this.cbxGlobalOutput.Size = new System.Drawing.Size(197, 17);
      this.cbxGlobalOutput.TabIndex = 4;
      this.cbxGlobalOutput.Text = "Duplicate messages to global output";
      this.cbxGlobalOutput.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(163, 53);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(54, 13);
      this.label1.TabIndex = 3;
      this.label1.Text = "messages";
      // 
      // nudMsgCountBeforeClear
      // 
      this.nudMsgCountBeforeClear.Location = new System.Drawing.Point(110, 49);
      this.nudMsgCountBeforeClear.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.nudMsgCountBeforeClear.Name = "nudMsgCountBeforeClear";
      this.nudMsgCountBeforeClear.Size = new System.Drawing.Size(47, 20);
      this.nudMsgCountBeforeClear.TabIndex = 2;
      this.nudMsgCountBeforeClear.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
      // 
      // cbxClearMsg
      // 
      this.cbxClearMsg.AutoSize = true;
      this.cbxClearMsg.Checked = true;
      this.cbxClearMsg.CheckState = System.Windows.Forms.CheckState.Checked;
      this.cbxClearMsg.Location = new System.Drawing.Point(6, 52);
      this.cbxClearMsg.Name = "cbxClearMsg";
      this.cbxClearMsg.Size = new System.Drawing.Size(98, 17);
      this.cbxClearMsg.TabIndex = 1;
      this.cbxClearMsg.Text = "Clear data after";
      this.cbxClearMsg.UseVisualStyleBackColor = true;
      this.cbxClearMsg.CheckedChanged += new System.EventHandler(this.cbxClearMsg_CheckedChanged);
      // 
      // cbxShowMsgIdx
      // 
      this.cbxShowMsgIdx.AutoSize = true;
      this.cbxShowMsgIdx.Checked = true;
      this.cbxShowMsgIdx.CheckState = System.Windows.Forms.CheckState.Checked;
      this.cbxShowMsgIdx.Location = new System.Drawing.Point(6, 29);
      this.cbxShowMsgIdx.Name = "cbxShowMsgIdx";
      this.cbxShowMsgIdx.Size = new System.Drawing.Size(126, 17);
      this.cbxShowMsgIdx.TabIndex = 0;
      this.cbxShowMsgIdx.Text = "Show message index";
      this.cbxShowMsgIdx.UseVisualStyleBackColor = true;
      // 
      // cbxHexView
      // 
      this.cbxHexView.AutoSize = true;
      this.cbxHexView.Location = new System.Drawing.Point(6, 6);
      this.cbxHexView.Name = "cbxHexView";
      this.cbxHexView.Size = new System.Drawing.Size(73, 17);
      this.cbxHexView.TabIndex = 9;
      this.cbxHexView.Text = "HEX view";
      this.cbxHexView.UseVisualStyleBackColor = true;
      // 
      // OutputPortUI
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tabControl1);
      this.Name = "OutputPortUI";
      this.Size = new System.Drawing.Size(424, 307);
      this.tabControl1.ResumeLayout(false);
      this.tabPageData.ResumeLayout(false);
      this.tabPageData.PerformLayout();
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.tabPageCustomize.ResumeLayout(false);
      this.tabPageCustomize.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nudMsgCountBeforeClear)).EndInit();
      this.ResumeLayout(false);

    }

    #region Component designer
    private IContainer components = null;
    private TabControl tabControl1;
    private TabPage tabPageData;
    private TabPage tabPageCustomize;
    private TextBox tbxData;
    private CheckBox cbxShowMsgIdx;
    private NumericUpDown nudMsgCountBeforeClear;
    private CheckBox cbxClearMsg;
    private Label label1;
    private CheckBox cbxGlobalOutput;
    private TextBox tbxFontName;
    private Label label2;
    private Button btnFontChange;
    private ToolStrip toolStrip1;
    private ToolStripButton tsbClearOutput;
    private ToolStripSeparator toolStripSeparator1;
    private CheckBox cbxHexView;
    #endregion
  }
}
