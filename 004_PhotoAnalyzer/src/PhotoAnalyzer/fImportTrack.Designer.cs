namespace PhotoAnalyzer
{
    partial class fImportTrack
    {
        private System.ComponentModel.IContainer components = null;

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
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.ColumnTrackName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnXSource = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnXOffset = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnXScaleFactor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnYSource = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColumnYOffset = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnYScaleFactor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cDrawing1 = new PhotoAnalyzerDrawing.cDrawing();
            this.panel1 = new System.Windows.Forms.Panel();
            this.bAutoSetup = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.bOK = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tbGlobalYOffset = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbGlobalXOffset = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbGlobalYScale = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbGlobalXScale = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 32);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            this.splitContainer1.Panel2.Controls.Add(this.cDrawing1);
            this.splitContainer1.Size = new System.Drawing.Size(800, 513);
            this.splitContainer1.SplitterDistance = 100;
            this.splitContainer1.TabIndex = 1;
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnTrackName,
            this.ColumnXSource,
            this.ColumnXOffset,
            this.ColumnXScaleFactor,
            this.ColumnYSource,
            this.ColumnYOffset,
            this.ColumnYScaleFactor});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(800, 100);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            this.dataGridView1.DefaultValuesNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridView1_DefaultValuesNeeded);
            this.dataGridView1.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            // 
            // ColumnTrackName
            // 
            this.ColumnTrackName.HeaderText = "Track Name";
            this.ColumnTrackName.Name = "ColumnTrackName";
            // 
            // ColumnXSource
            // 
            this.ColumnXSource.HeaderText = "X Source";
            this.ColumnXSource.Name = "ColumnXSource";
            // 
            // ColumnXOffset
            // 
            this.ColumnXOffset.HeaderText = "X Offset";
            this.ColumnXOffset.Name = "ColumnXOffset";
            // 
            // ColumnXScaleFactor
            // 
            this.ColumnXScaleFactor.HeaderText = "X Scale";
            this.ColumnXScaleFactor.Name = "ColumnXScaleFactor";
            // 
            // ColumnYSource
            // 
            this.ColumnYSource.HeaderText = "Y Source";
            this.ColumnYSource.Name = "ColumnYSource";
            // 
            // ColumnYOffset
            // 
            this.ColumnYOffset.HeaderText = "Y Offset";
            this.ColumnYOffset.Name = "ColumnYOffset";
            // 
            // ColumnYScaleFactor
            // 
            this.ColumnYScaleFactor.HeaderText = "Y Scale";
            this.ColumnYScaleFactor.Name = "ColumnYScaleFactor";
            // 
            // cDrawing1
            // 
            this.cDrawing1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cDrawing1.Location = new System.Drawing.Point(0, 0);
            this.cDrawing1.Name = "cDrawing1";
            this.cDrawing1.Size = new System.Drawing.Size(800, 409);
            this.cDrawing1.SnappingDistance = 14D;
            this.cDrawing1.SnapPointColor = System.Drawing.Color.FromArgb(255, 140, 0);
            this.cDrawing1.TabIndex = 0;
            this.cDrawing1.Text = "cDrawing1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.bAutoSetup);
            this.panel1.Controls.Add(this.bCancel);
            this.panel1.Controls.Add(this.bOK);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 545);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 35);
            this.panel1.TabIndex = 4;
            // 
            // bAutoSetup
            // 
            this.bAutoSetup.Location = new System.Drawing.Point(12, 6);
            this.bAutoSetup.Name = "bAutoSetup";
            this.bAutoSetup.Size = new System.Drawing.Size(156, 23);
            this.bAutoSetup.TabIndex = 2;
            this.bAutoSetup.Text = "Automatic Setup";
            this.bAutoSetup.UseVisualStyleBackColor = true;
            this.bAutoSetup.Click += new System.EventHandler(this.bAutoSetup_Click);
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(713, 6);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 1;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // bOK
            // 
            this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bOK.Location = new System.Drawing.Point(632, 6);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.TabIndex = 0;
            this.bOK.Text = "OK";
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tbGlobalYOffset);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.tbGlobalXOffset);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.tbGlobalYScale);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.tbGlobalXScale);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(800, 32);
            this.panel2.TabIndex = 5;
            // 
            // tbGlobalYOffset
            // 
            this.tbGlobalYOffset.Location = new System.Drawing.Point(242, 6);
            this.tbGlobalYOffset.Name = "tbGlobalYOffset";
            this.tbGlobalYOffset.Size = new System.Drawing.Size(50, 20);
            this.tbGlobalYOffset.TabIndex = 7;
            this.tbGlobalYOffset.Text = "0";
            this.tbGlobalYOffset.TextChanged += new System.EventHandler(this.GlobalScaling_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(155, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(81, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Global  Y Offset";
            // 
            // tbGlobalXOffset
            // 
            this.tbGlobalXOffset.Location = new System.Drawing.Point(99, 6);
            this.tbGlobalXOffset.Name = "tbGlobalXOffset";
            this.tbGlobalXOffset.Size = new System.Drawing.Size(50, 20);
            this.tbGlobalXOffset.TabIndex = 5;
            this.tbGlobalXOffset.Text = "0";
            this.tbGlobalXOffset.TextChanged += new System.EventHandler(this.GlobalScaling_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(81, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Global  X Offset";
            // 
            // tbGlobalYScale
            // 
            this.tbGlobalYScale.Location = new System.Drawing.Point(519, 6);
            this.tbGlobalYScale.Name = "tbGlobalYScale";
            this.tbGlobalYScale.Size = new System.Drawing.Size(50, 20);
            this.tbGlobalYScale.TabIndex = 3;
            this.tbGlobalYScale.Text = "0.001";
            this.tbGlobalYScale.TextChanged += new System.EventHandler(this.GlobalScaling_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(438, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Global Y scale";
            // 
            // tbGlobalXScale
            // 
            this.tbGlobalXScale.Location = new System.Drawing.Point(382, 6);
            this.tbGlobalXScale.Name = "tbGlobalXScale";
            this.tbGlobalXScale.Size = new System.Drawing.Size(50, 20);
            this.tbGlobalXScale.TabIndex = 1;
            this.tbGlobalXScale.Text = "0.001";
            this.tbGlobalXScale.TextChanged += new System.EventHandler(this.GlobalScaling_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(298, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Global  X scale";
            // 
            // fImportTrack
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 580);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Name = "fImportTrack";
            this.Text = "Import UniCut Tracks";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private PhotoAnalyzerDrawing.cDrawing cDrawing1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnTrackName;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnXSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXOffset;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXScaleFactor;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnYSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnYOffset;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnYScaleFactor;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button bAutoSetup;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox tbGlobalYOffset;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbGlobalXOffset;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbGlobalYScale;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbGlobalXScale;
        private System.Windows.Forms.Label label1;
    }
}
