using System;
using System.Windows.Forms;

namespace _151_MFC_Emulator
{
  using Resources = Properties.Resources;

  partial class mainForm : System.Windows.Forms.Form
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.statusStrip = new System.Windows.Forms.StatusStrip();
      this.menuStrip = new System.Windows.Forms.MenuStrip();
      this.tsmiHelp = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiAbout = new System.Windows.Forms.ToolStripMenuItem();
      this.panelLeft = new System.Windows.Forms.Panel();
      this.panelCentral = new System.Windows.Forms.Panel();
      this.panelOutputBottom = new System.Windows.Forms.Panel();
      this.rtbOutput = new System.Windows.Forms.RichTextBox();
      this.splitter1 = new System.Windows.Forms.Splitter();
      this.panelOutputTop = new System.Windows.Forms.Panel();
      this.splitter2 = new System.Windows.Forms.Splitter();
      this.panelSplitter = new System.Windows.Forms.Panel();
      this.panelRight = new System.Windows.Forms.Panel();
      this.buttonOutputHeader = new _151_MFC_Emulator.Controls.ButtonEx();
      this.tsbStartCore = new System.Windows.Forms.ToolStripButton();
      this.tsbStopCore = new System.Windows.Forms.ToolStripButton();
      this.tscCoreSelection = new System.Windows.Forms.ToolStripComboBox();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbCollapseAll = new System.Windows.Forms.ToolStripButton();
      this.tsbUncollapseAll = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbClearOutput = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbSettings = new System.Windows.Forms.ToolStripButton();
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.menuStrip.SuspendLayout();
      this.panelOutputBottom.SuspendLayout();
      this.toolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // statusStrip
      // 
      this.statusStrip.Location = new System.Drawing.Point(0, 790);
      this.statusStrip.Name = "statusStrip";
      this.statusStrip.Size = new System.Drawing.Size(1244, 22);
      this.statusStrip.TabIndex = 0;
      this.statusStrip.Text = "statusStrip1";
      // 
      // menuStrip
      // 
      this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiHelp});
      this.menuStrip.Location = new System.Drawing.Point(0, 0);
      this.menuStrip.Name = "menuStrip";
      this.menuStrip.Size = new System.Drawing.Size(1244, 24);
      this.menuStrip.TabIndex = 1;
      this.menuStrip.Text = "menuStrip1";
      // 
      // tsmiHelp
      // 
      this.tsmiHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAbout});
      this.tsmiHelp.Name = "tsmiHelp";
      this.tsmiHelp.Size = new System.Drawing.Size(44, 20);
      this.tsmiHelp.Text = "Help";
      // 
      // tsmiAbout
      // 
      this.tsmiAbout.Name = "tsmiAbout";
      this.tsmiAbout.Size = new System.Drawing.Size(116, 22);
      this.tsmiAbout.Text = "About...";
      this.tsmiAbout.Click += new System.EventHandler(this.tsmiAbout_Click);
      // 
      // panelLeft
      // 
      this.panelLeft.BackColor = System.Drawing.SystemColors.Control;
      this.panelLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
      this.panelLeft.Location = new System.Drawing.Point(0, 49);
      this.panelLeft.Name = "panelLeft";
      this.panelLeft.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
      this.panelLeft.Size = new System.Drawing.Size(520, 562);
      this.panelLeft.TabIndex = 3;
      // 
      // panelCentral
      // 
      this.panelCentral.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelCentral.Dock = System.Windows.Forms.DockStyle.Left;
      this.panelCentral.Location = new System.Drawing.Point(523, 49);
      this.panelCentral.Name = "panelCentral";
      this.panelCentral.Size = new System.Drawing.Size(205, 562);
      this.panelCentral.TabIndex = 5;
      // 
      // panelOutputBottom
      // 
      this.panelOutputBottom.Controls.Add(this.rtbOutput);
      this.panelOutputBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelOutputBottom.Location = new System.Drawing.Point(0, 640);
      this.panelOutputBottom.Name = "panelOutputBottom";
      this.panelOutputBottom.Size = new System.Drawing.Size(1244, 150);
      this.panelOutputBottom.TabIndex = 7;
      // 
      // rtbOutput
      // 
      this.rtbOutput.Dock = System.Windows.Forms.DockStyle.Fill;
      this.rtbOutput.Location = new System.Drawing.Point(0, 0);
      this.rtbOutput.Name = "rtbOutput";
      this.rtbOutput.ReadOnly = true;
      this.rtbOutput.Size = new System.Drawing.Size(1244, 150);
      this.rtbOutput.TabIndex = 0;
      this.rtbOutput.Text = "";
      // 
      // splitter1
      // 
      this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.splitter1.Location = new System.Drawing.Point(0, 637);
      this.splitter1.Name = "splitter1";
      this.splitter1.Size = new System.Drawing.Size(1244, 3);
      this.splitter1.TabIndex = 8;
      this.splitter1.TabStop = false;
      // 
      // panelOutputTop
      // 
      this.panelOutputTop.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelOutputTop.Location = new System.Drawing.Point(0, 611);
      this.panelOutputTop.Name = "panelOutputTop";
      this.panelOutputTop.Size = new System.Drawing.Size(1244, 3);
      this.panelOutputTop.TabIndex = 10;
      // 
      // splitter2
      // 
      this.splitter2.Location = new System.Drawing.Point(520, 49);
      this.splitter2.Name = "splitter2";
      this.splitter2.Size = new System.Drawing.Size(3, 562);
      this.splitter2.TabIndex = 11;
      this.splitter2.TabStop = false;
      // 
      // panelSplitter
      // 
      this.panelSplitter.Dock = System.Windows.Forms.DockStyle.Left;
      this.panelSplitter.Location = new System.Drawing.Point(728, 49);
      this.panelSplitter.Name = "panelSplitter";
      this.panelSplitter.Size = new System.Drawing.Size(3, 562);
      this.panelSplitter.TabIndex = 12;
      // 
      // panelRight
      // 
      this.panelRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelRight.Location = new System.Drawing.Point(731, 49);
      this.panelRight.Name = "panelRight";
      this.panelRight.Size = new System.Drawing.Size(513, 562);
      this.panelRight.TabIndex = 13;
      // 
      // buttonOutputHeader
      // 
      this.buttonOutputHeader.BottomColor = System.Drawing.SystemColors.Control;
      this.buttonOutputHeader.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.buttonOutputHeader.Location = new System.Drawing.Point(0, 614);
      this.buttonOutputHeader.Name = "buttonOutputHeader";
      this.buttonOutputHeader.Size = new System.Drawing.Size(1244, 23);
      this.buttonOutputHeader.TabIndex = 9;
      this.buttonOutputHeader.Text = "Output";
      this.buttonOutputHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.buttonOutputHeader.TopColor = System.Drawing.SystemColors.ControlDark;
      this.buttonOutputHeader.Click += new System.EventHandler(this.buttonOutputHeader_Click);
      // 
      // tsbStartCore
      // 
      this.tsbStartCore.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbStartCore.Image = global::_151_MFC_Emulator.Properties.Resources.start;
      this.tsbStartCore.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbStartCore.Name = "tsbStartCore";
      this.tsbStartCore.Size = new System.Drawing.Size(23, 22);
      this.tsbStartCore.Text = "StartEmulator";
      this.tsbStartCore.ToolTipText = "Start emulator";
      this.tsbStartCore.Click += new System.EventHandler(this.tsbStartCore_Click);
      // 
      // tsbStopCore
      // 
      this.tsbStopCore.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbStopCore.Image = global::_151_MFC_Emulator.Properties.Resources.stop;
      this.tsbStopCore.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbStopCore.Name = "tsbStopCore";
      this.tsbStopCore.Size = new System.Drawing.Size(23, 22);
      this.tsbStopCore.Text = "StopEmulator";
      this.tsbStopCore.ToolTipText = "Stop emulator";
      this.tsbStopCore.Click += new System.EventHandler(this.tsbStopCore_Click);
      // 
      // tscCoreSelection
      // 
      this.tscCoreSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.tscCoreSelection.Name = "tscCoreSelection";
      this.tscCoreSelection.Size = new System.Drawing.Size(121, 25);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
      // 
      // tsbCollapseAll
      // 
      this.tsbCollapseAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbCollapseAll.Image = global::_151_MFC_Emulator.Properties.Resources.collapse_all;
      this.tsbCollapseAll.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbCollapseAll.Name = "tsbCollapseAll";
      this.tsbCollapseAll.Size = new System.Drawing.Size(23, 22);
      this.tsbCollapseAll.Text = "CollapseAll";
      this.tsbCollapseAll.ToolTipText = "Collapse all";
      this.tsbCollapseAll.Click += new System.EventHandler(this.tsbCollapseAll_Click);
      // 
      // tsbUncollapseAll
      // 
      this.tsbUncollapseAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbUncollapseAll.Image = global::_151_MFC_Emulator.Properties.Resources.uncollapse_all;
      this.tsbUncollapseAll.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbUncollapseAll.Name = "tsbUncollapseAll";
      this.tsbUncollapseAll.Size = new System.Drawing.Size(23, 22);
      this.tsbUncollapseAll.Text = "UncollapseAll";
      this.tsbUncollapseAll.ToolTipText = "Uncollapse all";
      this.tsbUncollapseAll.Click += new System.EventHandler(this.tsbUncollapseAll_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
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
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
      // 
      // tsbSettings
      // 
      this.tsbSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbSettings.Image = global::_151_MFC_Emulator.Properties.Resources.settings;
      this.tsbSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbSettings.Name = "tsbSettings";
      this.tsbSettings.Size = new System.Drawing.Size(23, 22);
      this.tsbSettings.Text = "Settings";
      this.tsbSettings.ToolTipText = "Settings";
      this.tsbSettings.Visible = false;
      // 
      // toolStrip
      // 
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbStartCore,
            this.tsbStopCore,
            this.tscCoreSelection,
            this.toolStripSeparator1,
            this.tsbCollapseAll,
            this.tsbUncollapseAll,
            this.toolStripSeparator2,
            this.tsbClearOutput,
            this.toolStripSeparator3,
            this.tsbSettings});
      this.toolStrip.Location = new System.Drawing.Point(0, 24);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.Size = new System.Drawing.Size(1244, 25);
      this.toolStrip.TabIndex = 2;
      this.toolStrip.Text = "toolStrip1";
      // 
      // mainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(1244, 812);
      this.Controls.Add(this.panelRight);
      this.Controls.Add(this.panelSplitter);
      this.Controls.Add(this.panelCentral);
      this.Controls.Add(this.splitter2);
      this.Controls.Add(this.panelLeft);
      this.Controls.Add(this.panelOutputTop);
      this.Controls.Add(this.buttonOutputHeader);
      this.Controls.Add(this.splitter1);
      this.Controls.Add(this.panelOutputBottom);
      this.Controls.Add(this.toolStrip);
      this.Controls.Add(this.statusStrip);
      this.Controls.Add(this.menuStrip);
      this.MainMenuStrip = this.menuStrip;
      this.Name = "mainForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Form1";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.mainForm_FormClosing);
      this.menuStrip.ResumeLayout(false);
      this.menuStrip.PerformLayout();
      this.panelOutputBottom.ResumeLayout(false);
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.StatusStrip statusStrip;
    private System.Windows.Forms.MenuStrip menuStrip;
    private System.Windows.Forms.ToolStripMenuItem tsmiHelp;
    private System.Windows.Forms.Panel panelLeft;
    private System.Windows.Forms.Panel panelCentral;
    private System.Windows.Forms.Panel panelOutputBottom;
    private System.Windows.Forms.RichTextBox rtbOutput;
    private System.Windows.Forms.Splitter splitter1;
    private Controls.ButtonEx buttonOutputHeader;
    private System.Windows.Forms.Panel panelOutputTop;
    private System.Windows.Forms.Splitter splitter2;
    private ToolStripMenuItem tsmiAbout;
    private Panel panelSplitter;
    private Panel panelRight;
    private ToolStripButton tsbStartCore;
    private ToolStripButton tsbStopCore;
    private ToolStripComboBox tscCoreSelection;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton tsbCollapseAll;
    private ToolStripButton tsbUncollapseAll;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripButton tsbClearOutput;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripButton tsbSettings;
    private ToolStrip toolStrip;
  }
}
