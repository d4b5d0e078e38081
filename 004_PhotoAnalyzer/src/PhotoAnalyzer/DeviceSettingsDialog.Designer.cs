namespace PhotoAnalyzer
{
    partial class DeviceSettingsDialog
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
            this.centralSplitContainer = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.nudDevicePort = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.nudDevRequestTimeout = new System.Windows.Forms.NumericUpDown();
            this.cbDeviceIP = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.entityParameterViewer = new PhotoAnalyzer.EntityParameterViewer();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnWrite = new System.Windows.Forms.Button();
            this.btnReadout = new System.Windows.Forms.Button();
            this.rtbOutput = new System.Windows.Forms.RichTextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnCloseOutput = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.centralSplitContainer)).BeginInit();
            this.centralSplitContainer.Panel1.SuspendLayout();
            this.centralSplitContainer.Panel2.SuspendLayout();
            this.centralSplitContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDevicePort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDevRequestTimeout)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // centralSplitContainer
            // 
            this.centralSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.centralSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.centralSplitContainer.Name = "centralSplitContainer";
            this.centralSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // centralSplitContainer.Panel1
            // 
            this.centralSplitContainer.Panel1.Controls.Add(this.panel1);
            this.centralSplitContainer.Panel1MinSize = 180;
            // 
            // centralSplitContainer.Panel2
            // 
            this.centralSplitContainer.Panel2.Controls.Add(this.rtbOutput);
            this.centralSplitContainer.Panel2.Controls.Add(this.panel2);
            this.centralSplitContainer.Panel2MinSize = 50;
            this.centralSplitContainer.Size = new System.Drawing.Size(584, 362);
            this.centralSplitContainer.SplitterDistance = 200;
            this.centralSplitContainer.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(584, 200);
            this.panel1.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.nudDevicePort);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.nudDevRequestTimeout);
            this.groupBox2.Controls.Add(this.cbDeviceIP);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Location = new System.Drawing.Point(3, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(285, 192);
            this.groupBox2.TabIndex = 14;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Network";
            // 
            // nudDevicePort
            // 
            this.nudDevicePort.Location = new System.Drawing.Point(159, 51);
            this.nudDevicePort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nudDevicePort.Name = "nudDevicePort";
            this.nudDevicePort.Size = new System.Drawing.Size(120, 20);
            this.nudDevicePort.TabIndex = 9;
            this.nudDevicePort.ValueChanged += new System.EventHandler(this.nudDevicePort_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(97, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Device IP address:";
            // 
            // nudDevRequestTimeout
            // 
            this.nudDevRequestTimeout.Location = new System.Drawing.Point(159, 25);
            this.nudDevRequestTimeout.Maximum = new decimal(new int[] {
            15000,
            0,
            0,
            0});
            this.nudDevRequestTimeout.Minimum = new decimal(new int[] {
            1500,
            0,
            0,
            0});
            this.nudDevRequestTimeout.Name = "nudDevRequestTimeout";
            this.nudDevRequestTimeout.Size = new System.Drawing.Size(120, 20);
            this.nudDevRequestTimeout.TabIndex = 11;
            this.nudDevRequestTimeout.Value = new decimal(new int[] {
            1500,
            0,
            0,
            0});
            this.nudDevRequestTimeout.ValueChanged += new System.EventHandler(this.nudDevRequestTimeout_ValueChanged);
            // 
            // cbDeviceIP
            // 
            this.cbDeviceIP.FormattingEnabled = true;
            this.cbDeviceIP.Location = new System.Drawing.Point(159, 77);
            this.cbDeviceIP.Name = "cbDeviceIP";
            this.cbDeviceIP.Size = new System.Drawing.Size(120, 21);
            this.cbDeviceIP.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 27);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(136, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "HTTP request timeout (ms):";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 53);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(90, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Device TCP Port:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.entityParameterViewer);
            this.groupBox1.Controls.Add(this.btnCancel);
            this.groupBox1.Controls.Add(this.btnWrite);
            this.groupBox1.Controls.Add(this.btnReadout);
            this.groupBox1.Location = new System.Drawing.Point(294, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(285, 192);
            this.groupBox1.TabIndex = 13;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Configuration";
            // 
            // entityParameterViewer
            // 
            this.entityParameterViewer.AllowColumnReorder = true;
            this.entityParameterViewer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.entityParameterViewer.DoubleClickActivation = false;
            this.entityParameterViewer.FullRowSelect = true;
            this.entityParameterViewer.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.entityParameterViewer.HideSelection = false;
            this.entityParameterViewer.LabelEdit = true;
            this.entityParameterViewer.Location = new System.Drawing.Point(6, 25);
            this.entityParameterViewer.Name = "entityParameterViewer";
            this.entityParameterViewer.Object = null;
            this.entityParameterViewer.Size = new System.Drawing.Size(273, 132);
            this.entityParameterViewer.TabIndex = 2;
            this.entityParameterViewer.UseCompatibleStateImageBehavior = false;
            this.entityParameterViewer.View = System.Windows.Forms.View.Details;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(204, 163);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnWrite
            // 
            this.btnWrite.Location = new System.Drawing.Point(123, 163);
            this.btnWrite.Name = "btnWrite";
            this.btnWrite.Size = new System.Drawing.Size(75, 23);
            this.btnWrite.TabIndex = 5;
            this.btnWrite.Text = "Write";
            this.btnWrite.UseVisualStyleBackColor = true;
            this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
            // 
            // btnReadout
            // 
            this.btnReadout.Location = new System.Drawing.Point(42, 163);
            this.btnReadout.Name = "btnReadout";
            this.btnReadout.Size = new System.Drawing.Size(75, 23);
            this.btnReadout.TabIndex = 6;
            this.btnReadout.Text = "Readout";
            this.btnReadout.UseVisualStyleBackColor = true;
            this.btnReadout.Click += new System.EventHandler(this.btnReadout_Click);
            // 
            // rtbOutput
            // 
            this.rtbOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbOutput.Location = new System.Drawing.Point(0, 22);
            this.rtbOutput.Name = "rtbOutput";
            this.rtbOutput.ReadOnly = true;
            this.rtbOutput.Size = new System.Drawing.Size(584, 136);
            this.rtbOutput.TabIndex = 1;
            this.rtbOutput.Text = "";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.BackgroundImage = global::PhotoAnalyzer.pics.header_background;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.btnCloseOutput);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(584, 22);
            this.panel2.TabIndex = 0;
            // 
            // btnCloseOutput
            // 
            this.btnCloseOutput.BackgroundImage = global::PhotoAnalyzer.pics.close;
            this.btnCloseOutput.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnCloseOutput.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCloseOutput.FlatAppearance.BorderSize = 0;
            this.btnCloseOutput.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCloseOutput.Location = new System.Drawing.Point(562, 0);
            this.btnCloseOutput.Name = "btnCloseOutput";
            this.btnCloseOutput.Size = new System.Drawing.Size(20, 20);
            this.btnCloseOutput.TabIndex = 1;
            this.btnCloseOutput.UseVisualStyleBackColor = true;
            this.btnCloseOutput.Click += new System.EventHandler(this.btnCloseOutput_Click);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Output";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DeviceSettingsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.centralSplitContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceSettingsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device Settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DeviceSettingsDialog_FormClosing);
            this.centralSplitContainer.Panel1.ResumeLayout(false);
            this.centralSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.centralSplitContainer)).EndInit();
            this.centralSplitContainer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDevicePort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDevRequestTimeout)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer centralSplitContainer;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RichTextBox rtbOutput;
        private System.Windows.Forms.Button btnCloseOutput;
        private System.Windows.Forms.ComboBox cbDeviceIP;
        private System.Windows.Forms.Label label2;
        private EntityParameterViewer entityParameterViewer;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnReadout;
        private System.Windows.Forms.Button btnWrite;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown nudDevicePort;
        private System.Windows.Forms.NumericUpDown nudDevRequestTimeout;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
    }
}
