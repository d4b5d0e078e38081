/*
 * Shows a fixed-size dialog with the logo, application name and version. The constructor builds
 * the controls and then fills the caption and labels from Constants, and the OK button answers
 * both Enter and Esc.
 */
using System;
using System.Windows.Forms;

namespace _151_MFC_Emulator
{
  /// <summary>
  /// Help > About: the logo, the program name and its version
  /// </summary>
  public class AboutBox : Form
  {
    public AboutBox()
    {
      // This must run first, because the labels assigned below are created here.
      InitializeComponent();

      this.Text = "About " + Constants.AppName;
      labelName.Text = Constants.AppName;
      labelVersion.Text = Constants.AppVersion;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.pictureLogo = new System.Windows.Forms.PictureBox();
      this.labelName = new System.Windows.Forms.Label();
      this.labelVersion = new System.Windows.Forms.Label();
      this.buttonOk = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).BeginInit();
      this.SuspendLayout();
      // 
      // pictureLogo
      // 
      this.pictureLogo.Image = global::_151_MFC_Emulator.Properties.Resources.logo;
      this.pictureLogo.Location = new System.Drawing.Point(12, 12);
      this.pictureLogo.Name = "pictureLogo";
      this.pictureLogo.Size = new System.Drawing.Size(64, 64);
      this.pictureLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.pictureLogo.TabIndex = 0;
      this.pictureLogo.TabStop = false;
      // 
      // labelName
      // 
      this.labelName.AutoSize = true;
      this.labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
      this.labelName.Location = new System.Drawing.Point(90, 16);
      this.labelName.Name = "labelName";
      this.labelName.TabIndex = 1;
      // 
      // labelVersion
      // 
      this.labelVersion.AutoSize = true;
      this.labelVersion.Location = new System.Drawing.Point(90, 44);
      this.labelVersion.Name = "labelVersion";
      this.labelVersion.TabIndex = 2;
      // 
      // buttonOk
      // 
      this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOk.Location = new System.Drawing.Point(237, 88);
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.Size = new System.Drawing.Size(75, 23);
      this.buttonOk.TabIndex = 3;
      this.buttonOk.Text = "OK";
      this.buttonOk.UseVisualStyleBackColor = true;
      // 
      // AboutBox
      // 
      this.AcceptButton = this.buttonOk;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonOk;
      this.ClientSize = new System.Drawing.Size(324, 123);
      this.Controls.Add(this.buttonOk);
      this.Controls.Add(this.labelVersion);
      this.Controls.Add(this.labelName);
      this.Controls.Add(this.pictureLogo);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AboutBox";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      ((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.ComponentModel.IContainer components = null;
    private PictureBox pictureLogo;
    private Label labelName;
    private Label labelVersion;
    private Button buttonOk;
  }
}
