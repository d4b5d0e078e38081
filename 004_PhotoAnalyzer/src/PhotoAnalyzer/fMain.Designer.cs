using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using PhotoAnalyzerDrawing;
using PhotoAnalyzerDrawing.ImageUnwrap;

namespace PhotoAnalyzer
{
	partial class fMain
	{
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fMain));
			this.ofdImportImage = new System.Windows.Forms.OpenFileDialog();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.tsmiFile = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiNew = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSave = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSaveAs = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiExit = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiUndo = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiRedo = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiCut = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiPaste = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiTool = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiPointer = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiBlockConnect = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiSelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiView = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiOutput = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiZoomAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoom100 = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoomIn = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoomOut = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoomRect = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiGrid = new System.Windows.Forms.ToolStripMenuItem();
			this.deviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSettings = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiDownloadScheme = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiUploadScheme = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiRemoveScheme = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiGetVersion = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiReboot = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiFirmwareUpdate = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiClearDeviceIpList = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSysLogEnabled = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSysLogClear = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSysLogGenerateReport = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tsbNew = new System.Windows.Forms.ToolStripButton();
			this.tsbOpen = new System.Windows.Forms.ToolStripButton();
			this.tsbSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbUndo = new System.Windows.Forms.ToolStripButton();
			this.tsbRedo = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbPointer = new System.Windows.Forms.ToolStripButton();
			this.tsbBlockConnect = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbCopy = new System.Windows.Forms.ToolStripButton();
			this.tsbPaste = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbGrid = new System.Windows.Forms.ToolStripButton();
			this.tsbSnapToGrid = new System.Windows.Forms.ToolStripButton();
			this.tsbArrangeBlocksOnGrid = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbZoomAll = new System.Windows.Forms.ToolStripButton();
			this.tsbZoom100 = new System.Windows.Forms.ToolStripButton();
			this.tsbZoomRect = new System.Windows.Forms.ToolStripButton();
			this.tsbZoomIn = new System.Windows.Forms.ToolStripButton();
			this.tsbZoomOut = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.tscDeviceIP = new System.Windows.Forms.ToolStripComboBox();
			this.tsbDownload = new System.Windows.Forms.ToolStripButton();
			this.tsbUpload = new System.Windows.Forms.ToolStripButton();
			this.tsbValidate = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
			this.centralSplitContainer = new System.Windows.Forms.SplitContainer();
			this.cDrawing1 = new PhotoAnalyzerDrawing.cDrawing();
			this.rtbOutput = new System.Windows.Forms.RichTextBox();
			this.panelOutputHeader = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.btnOutputCollapse = new System.Windows.Forms.Button();
			this.btnOutputClose = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.leftSplitContainer = new System.Windows.Forms.SplitContainer();
			this.listView1 = new System.Windows.Forms.ListView();
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelProfile = new System.Windows.Forms.Label();
			this.EntityViewer = new PhotoAnalyzer.EntityParameterViewer();
			this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
			this.label1 = new System.Windows.Forms.Label();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsslXCoordinate = new PhotoAnalyzer.ToolStripSlowLabel();
			this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsslYCoordinate = new PhotoAnalyzer.ToolStripSlowLabel();
			this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
			this.ofdImportTrack = new System.Windows.Forms.OpenFileDialog();
			this.mouseWheelBehaviorCorrector1 = new WellaDor.MouseWheelBehaviorCorrector(this.components);
			this.mouseWheelBehaviorCorrector2 = new WellaDor.MouseWheelBehaviorCorrector(this.components);
			this.mouseWheelBehaviorCorrector3 = new WellaDor.MouseWheelBehaviorCorrector(this.components);
			this.menuStrip1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).BeginInit();
			this.mainSplitContainer.Panel1.SuspendLayout();
			this.mainSplitContainer.Panel2.SuspendLayout();
			this.mainSplitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.centralSplitContainer)).BeginInit();
			this.centralSplitContainer.Panel1.SuspendLayout();
			this.centralSplitContainer.Panel2.SuspendLayout();
			this.centralSplitContainer.SuspendLayout();
			this.panelOutputHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.leftSplitContainer)).BeginInit();
			this.leftSplitContainer.Panel1.SuspendLayout();
			this.leftSplitContainer.Panel2.SuspendLayout();
			this.leftSplitContainer.SuspendLayout();
			this.panel1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ofdImportImage
			// 
			this.ofdImportImage.Filter = "Image files (*.png;*.jpg;*.jpeg;*.bmp;*.tif;*.tiff)|*.jpg;*.jpeg;*.bmp;*.png;*.tif" +
    ";*.tiff";
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiFile,
            this.tsmiEdit,
            this.tsmiView,
            this.deviceToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(1184, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			this.menuStrip1.MenuActivate += new System.EventHandler(this.menuStrip1_MenuActivate);
			this.menuStrip1.Click += new System.EventHandler(this.menuStrip1_Click);
			// 
			// tsmiFile
			// 
			this.tsmiFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiNew,
            this.tsmiOpen,
            this.tsmiSave,
            this.tsmiSaveAs,
            this.toolStripSeparator1,
            this.tsmiExit});
			this.tsmiFile.Name = "tsmiFile";
			this.tsmiFile.Size = new System.Drawing.Size(37, 20);
			this.tsmiFile.Text = "&File";
			// 
			// tsmiNew
			// 
			this.tsmiNew.Image = global::PhotoAnalyzer.pics.new_prj;
			this.tsmiNew.Name = "tsmiNew";
			this.tsmiNew.ShortcutKeyDisplayString = "Ctrl+N";
			this.tsmiNew.Size = new System.Drawing.Size(155, 22);
			this.tsmiNew.Text = "New";
			this.tsmiNew.Click += new System.EventHandler(this.tsmiNew_Click);
			// 
			// tsmiOpen
			// 
			this.tsmiOpen.Image = global::PhotoAnalyzer.pics.open;
			this.tsmiOpen.Name = "tsmiOpen";
			this.tsmiOpen.ShortcutKeyDisplayString = "Ctrl+O";
			this.tsmiOpen.Size = new System.Drawing.Size(155, 22);
			this.tsmiOpen.Text = "Open...";
			this.tsmiOpen.Click += new System.EventHandler(this.tsmiOpen_Click);
			// 
			// tsmiSave
			// 
			this.tsmiSave.Image = global::PhotoAnalyzer.pics.save;
			this.tsmiSave.Name = "tsmiSave";
			this.tsmiSave.ShortcutKeyDisplayString = "Ctrl+S";
			this.tsmiSave.Size = new System.Drawing.Size(155, 22);
			this.tsmiSave.Text = "Save";
			this.tsmiSave.Click += new System.EventHandler(this.tsmiSave_Click);
			// 
			// tsmiSaveAs
			// 
			this.tsmiSaveAs.Name = "tsmiSaveAs";
			this.tsmiSaveAs.Size = new System.Drawing.Size(155, 22);
			this.tsmiSaveAs.Text = "Save As...";
			this.tsmiSaveAs.Click += new System.EventHandler(this.tsmiSaveAs_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(152, 6);
			// 
			// tsmiExit
			// 
			this.tsmiExit.Name = "tsmiExit";
			this.tsmiExit.Size = new System.Drawing.Size(155, 22);
			this.tsmiExit.Text = "Exit";
			this.tsmiExit.Click += new System.EventHandler(this.tsmiExit_Click);
			// 
			// tsmiEdit
			// 
			this.tsmiEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiUndo,
            this.tsmiRedo,
            this.toolStripSeparator10,
            this.tsmiCut,
            this.tsmiCopy,
            this.tsmiPaste,
            this.tsmiDelete,
            this.toolStripSeparator9,
            this.tsmiTool,
            this.toolStripSeparator16,
            this.tsmiSelectAll});
			this.tsmiEdit.Name = "tsmiEdit";
			this.tsmiEdit.ShortcutKeyDisplayString = "";
			this.tsmiEdit.Size = new System.Drawing.Size(39, 20);
			this.tsmiEdit.Text = "&Edit";
			// 
			// tsmiUndo
			// 
			this.tsmiUndo.Enabled = false;
			this.tsmiUndo.Image = global::PhotoAnalyzer.pics.undo;
			this.tsmiUndo.Name = "tsmiUndo";
			this.tsmiUndo.ShortcutKeyDisplayString = "Ctrl+Z";
			this.tsmiUndo.Size = new System.Drawing.Size(164, 22);
			this.tsmiUndo.Text = "Undo";
			this.tsmiUndo.Click += new System.EventHandler(this.tsmiUndo_Click);
			// 
			// tsmiRedo
			// 
			this.tsmiRedo.Enabled = false;
			this.tsmiRedo.Image = global::PhotoAnalyzer.pics.redo;
			this.tsmiRedo.Name = "tsmiRedo";
			this.tsmiRedo.ShortcutKeyDisplayString = "Ctrl+Y";
			this.tsmiRedo.Size = new System.Drawing.Size(164, 22);
			this.tsmiRedo.Text = "Redo";
			this.tsmiRedo.Click += new System.EventHandler(this.tsmiRedo_Click);
			// 
			// toolStripSeparator10
			// 
			this.toolStripSeparator10.Name = "toolStripSeparator10";
			this.toolStripSeparator10.Size = new System.Drawing.Size(161, 6);
			// 
			// tsmiCut
			// 
			this.tsmiCut.Image = global::PhotoAnalyzer.pics.cut;
			this.tsmiCut.Name = "tsmiCut";
			this.tsmiCut.ShortcutKeyDisplayString = "Ctrl+X";
			this.tsmiCut.Size = new System.Drawing.Size(164, 22);
			this.tsmiCut.Text = "Cut";
			this.tsmiCut.Click += new System.EventHandler(this.tsmiCut_Click);
			// 
			// tsmiCopy
			// 
			this.tsmiCopy.Image = global::PhotoAnalyzer.pics.copy;
			this.tsmiCopy.Name = "tsmiCopy";
			this.tsmiCopy.ShortcutKeyDisplayString = "Ctrl+C";
			this.tsmiCopy.Size = new System.Drawing.Size(164, 22);
			this.tsmiCopy.Text = "Copy";
			this.tsmiCopy.Click += new System.EventHandler(this.tsmiCopy_Click);
			// 
			// tsmiPaste
			// 
			this.tsmiPaste.Image = global::PhotoAnalyzer.pics.paste;
			this.tsmiPaste.Name = "tsmiPaste";
			this.tsmiPaste.ShortcutKeyDisplayString = "Ctrl+V";
			this.tsmiPaste.Size = new System.Drawing.Size(164, 22);
			this.tsmiPaste.Text = "Paste";
			this.tsmiPaste.Click += new System.EventHandler(this.tsmiPaste_Click);
			// 
			// tsmiDelete
			// 
			this.tsmiDelete.Image = global::PhotoAnalyzer.pics.delete;
			this.tsmiDelete.Name = "tsmiDelete";
			this.tsmiDelete.ShortcutKeyDisplayString = "Del";
			this.tsmiDelete.Size = new System.Drawing.Size(164, 22);
			this.tsmiDelete.Text = "Delete";
			this.tsmiDelete.Click += new System.EventHandler(this.tsmiDelete_Click);
			// 
			// toolStripSeparator9
			// 
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			this.toolStripSeparator9.Size = new System.Drawing.Size(161, 6);
			// 
			// tsmiTool
			// 
			this.tsmiTool.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiPointer,
            this.tsmiBlockConnect});
			this.tsmiTool.Name = "tsmiTool";
			this.tsmiTool.Size = new System.Drawing.Size(164, 22);
			this.tsmiTool.Text = "Tool";
			this.tsmiTool.DropDownOpening += new System.EventHandler(this.tsmiTool_DropDownOpening);
			// 
			// tsmiPointer
			// 
			this.tsmiPointer.Image = ((System.Drawing.Image)(resources.GetObject("tsmiPointer.Image")));
			this.tsmiPointer.Name = "tsmiPointer";
			this.tsmiPointer.Size = new System.Drawing.Size(148, 22);
			this.tsmiPointer.Text = "Pointer";
			this.tsmiPointer.Click += new System.EventHandler(this.tsbToolItem_Click);
			// 
			// tsmiBlockConnect
			// 
			this.tsmiBlockConnect.Image = global::PhotoAnalyzer.pics.connection_line;
			this.tsmiBlockConnect.Name = "tsmiBlockConnect";
			this.tsmiBlockConnect.Size = new System.Drawing.Size(148, 22);
			this.tsmiBlockConnect.Text = "BlockConnect";
			this.tsmiBlockConnect.Click += new System.EventHandler(this.tsbToolItem_Click);
			// 
			// toolStripSeparator16
			// 
			this.toolStripSeparator16.Name = "toolStripSeparator16";
			this.toolStripSeparator16.Size = new System.Drawing.Size(161, 6);
			// 
			// tsmiSelectAll
			// 
			this.tsmiSelectAll.Name = "tsmiSelectAll";
			this.tsmiSelectAll.ShortcutKeyDisplayString = "Ctrl+A";
			this.tsmiSelectAll.Size = new System.Drawing.Size(164, 22);
			this.tsmiSelectAll.Text = "Select &All";
			this.tsmiSelectAll.Click += new System.EventHandler(this.tsmiSelectAll_Click);
			// 
			// tsmiView
			// 
			this.tsmiView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOutput,
            this.toolStripSeparator8,
            this.tsmiZoomAll,
            this.tsmiZoom100,
            this.tsmiZoomIn,
            this.tsmiZoomOut,
            this.tsmiZoomRect,
            this.toolStripSeparator15,
            this.tsmiGrid});
			this.tsmiView.Name = "tsmiView";
			this.tsmiView.Size = new System.Drawing.Size(44, 20);
			this.tsmiView.Text = "&View";
			// 
			// tsmiOutput
			// 
			this.tsmiOutput.Checked = true;
			this.tsmiOutput.CheckOnClick = true;
			this.tsmiOutput.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tsmiOutput.Name = "tsmiOutput";
			this.tsmiOutput.Size = new System.Drawing.Size(207, 22);
			this.tsmiOutput.Text = "Output";
			this.tsmiOutput.Click += new System.EventHandler(this.tsmiOutput_Click);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new System.Drawing.Size(204, 6);
			// 
			// tsmiZoomAll
			// 
			this.tsmiZoomAll.Image = global::PhotoAnalyzer.pics.scale_to_fit;
			this.tsmiZoomAll.Name = "tsmiZoomAll";
			this.tsmiZoomAll.ShortcutKeyDisplayString = "Ctrl+Enter";
			this.tsmiZoomAll.Size = new System.Drawing.Size(207, 22);
			this.tsmiZoomAll.Text = "Scale to fit &All";
			this.tsmiZoomAll.Click += new System.EventHandler(this.tsmiZoomAll_Click);
			// 
			// tsmiZoom100
			// 
			this.tsmiZoom100.Image = global::PhotoAnalyzer.pics.zoom_x100;
			this.tsmiZoom100.Name = "tsmiZoom100";
			this.tsmiZoom100.Size = new System.Drawing.Size(207, 22);
			this.tsmiZoom100.Text = "Zoom x100";
			this.tsmiZoom100.Click += new System.EventHandler(this.tsmiZoom100_Click);
			// 
			// tsmiZoomIn
			// 
			this.tsmiZoomIn.Image = global::PhotoAnalyzer.pics.zoom_in;
			this.tsmiZoomIn.Name = "tsmiZoomIn";
			this.tsmiZoomIn.ShortcutKeyDisplayString = "Ctrl++";
			this.tsmiZoomIn.Size = new System.Drawing.Size(207, 22);
			this.tsmiZoomIn.Text = "Zoom &In";
			this.tsmiZoomIn.Click += new System.EventHandler(this.tsmiZoomIn_Click);
			// 
			// tsmiZoomOut
			// 
			this.tsmiZoomOut.Image = global::PhotoAnalyzer.pics.zoom_out;
			this.tsmiZoomOut.Name = "tsmiZoomOut";
			this.tsmiZoomOut.ShortcutKeyDisplayString = "Ctrl+-";
			this.tsmiZoomOut.Size = new System.Drawing.Size(207, 22);
			this.tsmiZoomOut.Text = "Zoom &Out";
			this.tsmiZoomOut.Click += new System.EventHandler(this.tsmiZoomOut_Click);
			// 
			// tsmiZoomRect
			// 
			this.tsmiZoomRect.Image = ((System.Drawing.Image)(resources.GetObject("tsmiZoomRect.Image")));
			this.tsmiZoomRect.Name = "tsmiZoomRect";
			this.tsmiZoomRect.ShortcutKeyDisplayString = "Ctrl+*";
			this.tsmiZoomRect.Size = new System.Drawing.Size(207, 22);
			this.tsmiZoomRect.Text = "Zoom Rectangle";
			this.tsmiZoomRect.Click += new System.EventHandler(this.tsmiTemporaryToolItem_Click);
			// 
			// toolStripSeparator15
			// 
			this.toolStripSeparator15.Name = "toolStripSeparator15";
			this.toolStripSeparator15.Size = new System.Drawing.Size(204, 6);
			// 
			// tsmiGrid
			// 
			this.tsmiGrid.Checked = true;
			this.tsmiGrid.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tsmiGrid.Image = global::PhotoAnalyzer.pics.grid;
			this.tsmiGrid.Name = "tsmiGrid";
			this.tsmiGrid.Size = new System.Drawing.Size(207, 22);
			this.tsmiGrid.Text = "&Grid";
			this.tsmiGrid.ToolTipText = "Show/hide grid";
			this.tsmiGrid.Click += new System.EventHandler(this.tsbGrid_Click);
			// 
			// deviceToolStripMenuItem
			// 
			this.deviceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSettings,
            this.toolStripSeparator12,
            this.tsmiDownloadScheme,
            this.tsmiUploadScheme,
            this.tsmiRemoveScheme,
            this.toolStripSeparator4,
            this.tsmiGetVersion,
            this.tsmiReboot,
            this.toolStripSeparator7,
            this.tsmiFirmwareUpdate});
			this.deviceToolStripMenuItem.Name = "deviceToolStripMenuItem";
			this.deviceToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
			this.deviceToolStripMenuItem.Text = "&Device";
			// 
			// tsmiSettings
			// 
			this.tsmiSettings.Image = global::PhotoAnalyzer.pics.settings;
			this.tsmiSettings.Name = "tsmiSettings";
			this.tsmiSettings.Size = new System.Drawing.Size(172, 22);
			this.tsmiSettings.Text = "Settings";
			this.tsmiSettings.Click += new System.EventHandler(this.tsmiSettings_Click);
			// 
			// toolStripSeparator12
			// 
			this.toolStripSeparator12.Name = "toolStripSeparator12";
			this.toolStripSeparator12.Size = new System.Drawing.Size(169, 6);
			// 
			// tsmiDownloadScheme
			// 
			this.tsmiDownloadScheme.Image = global::PhotoAnalyzer.pics.download;
			this.tsmiDownloadScheme.Name = "tsmiDownloadScheme";
			this.tsmiDownloadScheme.Size = new System.Drawing.Size(172, 22);
			this.tsmiDownloadScheme.Text = "Download scheme";
			this.tsmiDownloadScheme.Click += new System.EventHandler(this.tsmiDownloadScheme_Click);
			// 
			// tsmiUploadScheme
			// 
			this.tsmiUploadScheme.Image = global::PhotoAnalyzer.pics.upload;
			this.tsmiUploadScheme.Name = "tsmiUploadScheme";
			this.tsmiUploadScheme.Size = new System.Drawing.Size(172, 22);
			this.tsmiUploadScheme.Text = "Upload scheme";
			this.tsmiUploadScheme.Click += new System.EventHandler(this.tsmiUploadScheme_Click);
			// 
			// tsmiRemoveScheme
			// 
			this.tsmiRemoveScheme.Image = global::PhotoAnalyzer.pics.remove;
			this.tsmiRemoveScheme.Name = "tsmiRemoveScheme";
			this.tsmiRemoveScheme.Size = new System.Drawing.Size(172, 22);
			this.tsmiRemoveScheme.Text = "Remove scheme";
			this.tsmiRemoveScheme.Click += new System.EventHandler(this.tsmiRemoveScheme_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(169, 6);
			// 
			// tsmiGetVersion
			// 
			this.tsmiGetVersion.Name = "tsmiGetVersion";
			this.tsmiGetVersion.Size = new System.Drawing.Size(172, 22);
			this.tsmiGetVersion.Text = "Get version";
			this.tsmiGetVersion.Click += new System.EventHandler(this.tsmiGetVersion_Click);
			// 
			// tsmiReboot
			// 
			this.tsmiReboot.Name = "tsmiReboot";
			this.tsmiReboot.Size = new System.Drawing.Size(172, 22);
			this.tsmiReboot.Text = "Reboot";
			this.tsmiReboot.Click += new System.EventHandler(this.tsmiReboot_Click);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(169, 6);
			// 
			// tsmiFirmwareUpdate
			// 
			this.tsmiFirmwareUpdate.Name = "tsmiFirmwareUpdate";
			this.tsmiFirmwareUpdate.Size = new System.Drawing.Size(172, 22);
			this.tsmiFirmwareUpdate.Text = "Firmware update";
			this.tsmiFirmwareUpdate.Click += new System.EventHandler(this.tsmiFirmwareUpdate_Click);
			// 
			// toolsToolStripMenuItem
			// 
			this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiClearDeviceIpList,
            this.toolStripSeparator17,
            this.optionsToolStripMenuItem});
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			this.toolsToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
			this.toolsToolStripMenuItem.Text = "&Tools";
			// 
			// tsmiClearDeviceIpList
			// 
			this.tsmiClearDeviceIpList.Name = "tsmiClearDeviceIpList";
			this.tsmiClearDeviceIpList.Size = new System.Drawing.Size(170, 22);
			this.tsmiClearDeviceIpList.Text = "Clear Device IP list";
			this.tsmiClearDeviceIpList.Click += new System.EventHandler(this.tsmiClearDeviceIpList_Click);
			// 
			// toolStripSeparator17
			// 
			this.toolStripSeparator17.Name = "toolStripSeparator17";
			this.toolStripSeparator17.Size = new System.Drawing.Size(167, 6);
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSysLogEnabled,
            this.tsmiSysLogClear,
            this.tsmiSysLogGenerateReport});
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
			this.optionsToolStripMenuItem.Text = "System Log";
			// 
			// tsmiSysLogEnabled
			// 
			this.tsmiSysLogEnabled.Name = "tsmiSysLogEnabled";
			this.tsmiSysLogEnabled.Size = new System.Drawing.Size(156, 22);
			this.tsmiSysLogEnabled.Text = "Enabled";
			this.tsmiSysLogEnabled.Click += new System.EventHandler(this.tsmiSysLogEnabled_Click);
			// 
			// tsmiSysLogClear
			// 
			this.tsmiSysLogClear.Name = "tsmiSysLogClear";
			this.tsmiSysLogClear.Size = new System.Drawing.Size(156, 22);
			this.tsmiSysLogClear.Text = "Clear log";
			this.tsmiSysLogClear.Click += new System.EventHandler(this.tsmiSysLogClear_Click);
			// 
			// tsmiSysLogGenerateReport
			// 
			this.tsmiSysLogGenerateReport.Name = "tsmiSysLogGenerateReport";
			this.tsmiSysLogGenerateReport.Size = new System.Drawing.Size(156, 22);
			this.tsmiSysLogGenerateReport.Text = "Generate report";
			this.tsmiSysLogGenerateReport.Click += new System.EventHandler(this.tsmiSysLogGenerateReport_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAbout});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "&Help";
			// 
			// tsmiAbout
			// 
			this.tsmiAbout.Name = "tsmiAbout";
			this.tsmiAbout.Size = new System.Drawing.Size(116, 22);
			this.tsmiAbout.Text = "About...";
			this.tsmiAbout.Click += new System.EventHandler(this.tsmiAbout_Click);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbNew,
            this.tsbOpen,
            this.tsbSave,
            this.toolStripSeparator3,
            this.tsbUndo,
            this.tsbRedo,
            this.toolStripSeparator11,
            this.tsbPointer,
            this.tsbBlockConnect,
            this.toolStripSeparator14,
            this.tsbCopy,
            this.tsbPaste,
            this.toolStripSeparator2,
            this.tsbGrid,
            this.tsbSnapToGrid,
            this.tsbArrangeBlocksOnGrid,
            this.toolStripSeparator6,
            this.tsbZoomAll,
            this.tsbZoom100,
            this.tsbZoomRect,
            this.tsbZoomIn,
            this.tsbZoomOut,
            this.toolStripSeparator13,
            this.toolStripLabel1,
            this.tscDeviceIP,
            this.tsbDownload,
            this.tsbUpload,
            this.tsbValidate,
            this.toolStripSeparator5});
			this.toolStrip1.Location = new System.Drawing.Point(0, 24);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(1184, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// tsbNew
			// 
			this.tsbNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbNew.Image = global::PhotoAnalyzer.pics.new_prj;
			this.tsbNew.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbNew.Name = "tsbNew";
			this.tsbNew.Size = new System.Drawing.Size(23, 22);
			this.tsbNew.Text = "Create new project";
			this.tsbNew.ToolTipText = "Create new project (Ctrl+N)";
			this.tsbNew.Click += new System.EventHandler(this.tsmiNew_Click);
			// 
			// tsbOpen
			// 
			this.tsbOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbOpen.Image = global::PhotoAnalyzer.pics.open;
			this.tsbOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbOpen.Name = "tsbOpen";
			this.tsbOpen.Size = new System.Drawing.Size(23, 22);
			this.tsbOpen.Text = "Open existing project";
			this.tsbOpen.ToolTipText = "Open existing project (Ctrl+O)";
			this.tsbOpen.Click += new System.EventHandler(this.tsmiOpen_Click);
			// 
			// tsbSave
			// 
			this.tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSave.Image = global::PhotoAnalyzer.pics.save;
			this.tsbSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbSave.Name = "tsbSave";
			this.tsbSave.Size = new System.Drawing.Size(23, 22);
			this.tsbSave.Text = "Save current project";
			this.tsbSave.ToolTipText = "Save current project (Ctrl+S)";
			this.tsbSave.Click += new System.EventHandler(this.tsmiSave_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			this.toolStripSeparator3.Visible = false;
			// 
			// tsbUndo
			// 
			this.tsbUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbUndo.Enabled = false;
			this.tsbUndo.Image = global::PhotoAnalyzer.pics.undo;
			this.tsbUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbUndo.Name = "tsbUndo";
			this.tsbUndo.Size = new System.Drawing.Size(23, 22);
			this.tsbUndo.Text = "Undo";
			this.tsbUndo.ToolTipText = "Undo (Ctrl+Z)";
			this.tsbUndo.Click += new System.EventHandler(this.tsmiUndo_Click);
			// 
			// tsbRedo
			// 
			this.tsbRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbRedo.Enabled = false;
			this.tsbRedo.Image = global::PhotoAnalyzer.pics.redo;
			this.tsbRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbRedo.Name = "tsbRedo";
			this.tsbRedo.Size = new System.Drawing.Size(23, 22);
			this.tsbRedo.Text = "Redo";
			this.tsbRedo.ToolTipText = "Redo (Ctrl+Y)";
			this.tsbRedo.Click += new System.EventHandler(this.tsmiRedo_Click);
			// 
			// toolStripSeparator11
			// 
			this.toolStripSeparator11.Name = "toolStripSeparator11";
			this.toolStripSeparator11.Size = new System.Drawing.Size(6, 25);
			// 
			// tsbPointer
			// 
			this.tsbPointer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbPointer.Image = ((System.Drawing.Image)(resources.GetObject("tsbPointer.Image")));
			this.tsbPointer.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbPointer.Name = "tsbPointer";
			this.tsbPointer.Size = new System.Drawing.Size(23, 22);
			this.tsbPointer.Text = "Select objects";
			this.tsbPointer.Click += new System.EventHandler(this.tsbToolItem_Click);
			// 
			// tsbBlockConnect
			// 
			this.tsbBlockConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbBlockConnect.Image = global::PhotoAnalyzer.pics.connection_line;
			this.tsbBlockConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbBlockConnect.Name = "tsbBlockConnect";
			this.tsbBlockConnect.Size = new System.Drawing.Size(23, 22);
			this.tsbBlockConnect.Text = "BlockConnect";
			this.tsbBlockConnect.Click += new System.EventHandler(this.tsbToolItem_Click);
			// 
			// toolStripSeparator14
			// 
			this.toolStripSeparator14.Name = "toolStripSeparator14";
			this.toolStripSeparator14.Size = new System.Drawing.Size(6, 25);
			// 
			// tsbCopy
			// 
			this.tsbCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbCopy.Image = global::PhotoAnalyzer.pics.copy;
			this.tsbCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbCopy.Name = "tsbCopy";
			this.tsbCopy.Size = new System.Drawing.Size(23, 22);
			this.tsbCopy.Text = "Copy";
			this.tsbCopy.ToolTipText = "Copy (Ctrl+C)";
			this.tsbCopy.Click += new System.EventHandler(this.tsmiCopy_Click);
			// 
			// tsbPaste
			// 
			this.tsbPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbPaste.Enabled = false;
			this.tsbPaste.Image = global::PhotoAnalyzer.pics.paste;
			this.tsbPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbPaste.Name = "tsbPaste";
			this.tsbPaste.Size = new System.Drawing.Size(23, 22);
			this.tsbPaste.Text = "Paste";
			this.tsbPaste.ToolTipText = "Paste (Ctrl+V)";
			this.tsbPaste.Click += new System.EventHandler(this.tsmiPaste_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// tsbGrid
			// 
			this.tsbGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbGrid.Image = global::PhotoAnalyzer.pics.grid;
			this.tsbGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbGrid.Name = "tsbGrid";
			this.tsbGrid.Size = new System.Drawing.Size(23, 22);
			this.tsbGrid.Text = "Show grid";
			this.tsbGrid.ToolTipText = "Show grid";
			this.tsbGrid.Click += new System.EventHandler(this.tsbGrid_Click);
			// 
			// tsbSnapToGrid
			// 
			this.tsbSnapToGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSnapToGrid.Image = global::PhotoAnalyzer.pics.snap_to_grid;
			this.tsbSnapToGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbSnapToGrid.Name = "tsbSnapToGrid";
			this.tsbSnapToGrid.Size = new System.Drawing.Size(23, 22);
			this.tsbSnapToGrid.Text = "Snap to grid";
			this.tsbSnapToGrid.ToolTipText = "Snap to grid";
			this.tsbSnapToGrid.Click += new System.EventHandler(this.tsbSnapToGrid_Click);
			// 
			// tsbArrangeBlocksOnGrid
			// 
			this.tsbArrangeBlocksOnGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbArrangeBlocksOnGrid.Image = global::PhotoAnalyzer.pics.arrange_blocks_on_grid;
			this.tsbArrangeBlocksOnGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbArrangeBlocksOnGrid.Name = "tsbArrangeBlocksOnGrid";
			this.tsbArrangeBlocksOnGrid.Size = new System.Drawing.Size(23, 22);
			this.tsbArrangeBlocksOnGrid.Text = "Arrange blocks on grid";
			this.tsbArrangeBlocksOnGrid.ToolTipText = "Arrange blocks on grid";
			this.tsbArrangeBlocksOnGrid.Click += new System.EventHandler(this.tsbArrangeBlocksOnGrid_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
			// 
			// tsbZoomAll
			// 
			this.tsbZoomAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbZoomAll.Image = global::PhotoAnalyzer.pics.scale_to_fit;
			this.tsbZoomAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbZoomAll.Name = "tsbZoomAll";
			this.tsbZoomAll.Size = new System.Drawing.Size(23, 22);
			this.tsbZoomAll.Text = "Scale to fit all";
			this.tsbZoomAll.Click += new System.EventHandler(this.tsmiZoomAll_Click);
			// 
			// tsbZoom100
			// 
			this.tsbZoom100.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbZoom100.Image = global::PhotoAnalyzer.pics.zoom_x100;
			this.tsbZoom100.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbZoom100.Name = "tsbZoom100";
			this.tsbZoom100.Size = new System.Drawing.Size(23, 22);
			this.tsbZoom100.Text = "Zoom x100";
			this.tsbZoom100.ToolTipText = "Zoom x100";
			this.tsbZoom100.Click += new System.EventHandler(this.tsmiZoom100_Click);
			// 
			// tsbZoomRect
			// 
			this.tsbZoomRect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbZoomRect.Image = ((System.Drawing.Image)(resources.GetObject("tsbZoomRect.Image")));
			this.tsbZoomRect.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbZoomRect.Name = "tsbZoomRect";
			this.tsbZoomRect.Size = new System.Drawing.Size(23, 22);
			this.tsbZoomRect.Text = "Zoom to rectangle";
			this.tsbZoomRect.Click += new System.EventHandler(this.tsmiTemporaryToolItem_Click);
			// 
			// tsbZoomIn
			// 
			this.tsbZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbZoomIn.Image = global::PhotoAnalyzer.pics.zoom_in;
			this.tsbZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbZoomIn.Name = "tsbZoomIn";
			this.tsbZoomIn.Size = new System.Drawing.Size(23, 22);
			this.tsbZoomIn.Text = "Zoom in";
			this.tsbZoomIn.ToolTipText = "Zoom in (Ctrl++)";
			this.tsbZoomIn.Click += new System.EventHandler(this.tsmiZoomIn_Click);
			// 
			// tsbZoomOut
			// 
			this.tsbZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbZoomOut.Image = global::PhotoAnalyzer.pics.zoom_out;
			this.tsbZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbZoomOut.Name = "tsbZoomOut";
			this.tsbZoomOut.Size = new System.Drawing.Size(23, 22);
			this.tsbZoomOut.Text = "Zoom out";
			this.tsbZoomOut.ToolTipText = "Zoom out (Ctrl+-)";
			this.tsbZoomOut.Click += new System.EventHandler(this.tsmiZoomOut_Click);
			// 
			// toolStripSeparator13
			// 
			this.toolStripSeparator13.Name = "toolStripSeparator13";
			this.toolStripSeparator13.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(58, 22);
			this.toolStripLabel1.Text = "Device IP:";
			// 
			// tscDeviceIP
			// 
			this.tscDeviceIP.Name = "tscDeviceIP";
			this.tscDeviceIP.Size = new System.Drawing.Size(121, 25);
			this.tscDeviceIP.SelectedIndexChanged += new System.EventHandler(this.tscDeviceIP_SelectedIndexChanged);
			// 
			// tsbDownload
			// 
			this.tsbDownload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbDownload.Image = global::PhotoAnalyzer.pics.download;
			this.tsbDownload.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbDownload.Name = "tsbDownload";
			this.tsbDownload.Size = new System.Drawing.Size(23, 22);
			this.tsbDownload.Text = "Download scheme from MFC";
			this.tsbDownload.ToolTipText = "Download scheme from MFC";
			this.tsbDownload.Click += new System.EventHandler(this.tsmiDownloadScheme_Click);
			// 
			// tsbUpload
			// 
			this.tsbUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbUpload.Image = global::PhotoAnalyzer.pics.upload;
			this.tsbUpload.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbUpload.Name = "tsbUpload";
			this.tsbUpload.Size = new System.Drawing.Size(23, 22);
			this.tsbUpload.Text = "Upload scheme to MFC";
			this.tsbUpload.ToolTipText = "Upload scheme to MFC";
			this.tsbUpload.Click += new System.EventHandler(this.tsmiUploadScheme_Click);
			// 
			// tsbValidate
			// 
			this.tsbValidate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbValidate.Enabled = false;
			this.tsbValidate.Image = global::PhotoAnalyzer.pics.compile;
			this.tsbValidate.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbValidate.Name = "tsbValidate";
			this.tsbValidate.Size = new System.Drawing.Size(23, 22);
			this.tsbValidate.Text = "Validate scheme";
			this.tsbValidate.ToolTipText = "Validate scheme";
			this.tsbValidate.Visible = false;
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
			// 
			// mainSplitContainer
			// 
			this.mainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.mainSplitContainer.Location = new System.Drawing.Point(0, 49);
			this.mainSplitContainer.Name = "mainSplitContainer";
			// 
			// mainSplitContainer.Panel1
			// 
			this.mainSplitContainer.Panel1.Controls.Add(this.centralSplitContainer);
			this.mainSplitContainer.Panel1.Controls.Add(this.splitter1);
			this.mainSplitContainer.Panel1.Controls.Add(this.leftSplitContainer);
			// 
			// mainSplitContainer.Panel2
			// 
			this.mainSplitContainer.Panel2.Controls.Add(this.propertyGrid1);
			this.mainSplitContainer.Panel2.Controls.Add(this.label1);
			this.mainSplitContainer.Size = new System.Drawing.Size(1184, 791);
			this.mainSplitContainer.SplitterDistance = 998;
			this.mainSplitContainer.TabIndex = 2;
			// 
			// centralSplitContainer
			// 
			this.centralSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.centralSplitContainer.Location = new System.Drawing.Point(264, 0);
			this.centralSplitContainer.Name = "centralSplitContainer";
			this.centralSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// centralSplitContainer.Panel1
			// 
			this.centralSplitContainer.Panel1.Controls.Add(this.cDrawing1);
			// 
			// centralSplitContainer.Panel2
			// 
			this.centralSplitContainer.Panel2.Controls.Add(this.rtbOutput);
			this.centralSplitContainer.Panel2.Controls.Add(this.panelOutputHeader);
			this.centralSplitContainer.Panel2MinSize = 22;
			this.centralSplitContainer.Size = new System.Drawing.Size(734, 791);
			this.centralSplitContainer.SplitterDistance = 583;
			this.centralSplitContainer.SplitterWidth = 2;
			this.centralSplitContainer.TabIndex = 3;
			// 
			// cDrawing1
			// 
			this.cDrawing1.AllowDrop = true;
			this.cDrawing1.BackColor = System.Drawing.Color.FloralWhite;
			this.cDrawing1.BackgroundImageTransparency = 0.5D;
			this.cDrawing1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cDrawing1.Location = new System.Drawing.Point(0, 0);
			this.cDrawing1.Logic = null;
			this.cDrawing1.Name = "cDrawing1";
			this.cDrawing1.ScaleFactor = 2D;
			this.cDrawing1.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(140)))), ((int)(((byte)(0)))));
			this.cDrawing1.Size = new System.Drawing.Size(734, 583);
			this.cDrawing1.SnappingDistance = 7D;
			this.cDrawing1.SnapPointColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(140)))), ((int)(((byte)(0)))));
			this.cDrawing1.TabIndex = 1;
			this.cDrawing1.Text = "cDrawing1";
			this.cDrawing1.SelectionChanged += new System.EventHandler(this.cDrawing1_SelectionChanged);
			this.cDrawing1.SnappingTypeChanged += new System.EventHandler(this.cDrawing1_SnappingTypeChanged);
			this.cDrawing1.Click += new System.EventHandler(this.cDrawing1_Click);
			this.cDrawing1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.cDrawing1_MouseMove);
			// 
			// rtbOutput
			// 
			this.rtbOutput.CausesValidation = false;
			this.rtbOutput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtbOutput.Location = new System.Drawing.Point(0, 22);
			this.rtbOutput.Name = "rtbOutput";
			this.rtbOutput.ReadOnly = true;
			this.rtbOutput.Size = new System.Drawing.Size(734, 184);
			this.rtbOutput.TabIndex = 1;
			this.rtbOutput.Text = "";
			// 
			// panelOutputHeader
			// 
			this.panelOutputHeader.BackColor = System.Drawing.SystemColors.Control;
			this.panelOutputHeader.BackgroundImage = global::PhotoAnalyzer.pics.header_background;
			this.panelOutputHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelOutputHeader.Controls.Add(this.label2);
			this.panelOutputHeader.Controls.Add(this.btnOutputCollapse);
			this.panelOutputHeader.Controls.Add(this.btnOutputClose);
			this.panelOutputHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelOutputHeader.Location = new System.Drawing.Point(0, 0);
			this.panelOutputHeader.Name = "panelOutputHeader";
			this.panelOutputHeader.Size = new System.Drawing.Size(734, 22);
			this.panelOutputHeader.TabIndex = 0;
			this.panelOutputHeader.Click += new System.EventHandler(this.panelOutputHeader_Click);
			// 
			// label2
			// 
			this.label2.Dock = System.Windows.Forms.DockStyle.Left;
			this.label2.ForeColor = System.Drawing.Color.Black;
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(45, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Output";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnOutputCollapse
			// 
			this.btnOutputCollapse.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnOutputCollapse.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnOutputCollapse.FlatAppearance.BorderSize = 0;
			this.btnOutputCollapse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOutputCollapse.Image = global::PhotoAnalyzer.pics.pin;
			this.btnOutputCollapse.Location = new System.Drawing.Point(692, 0);
			this.btnOutputCollapse.Name = "btnOutputCollapse";
			this.btnOutputCollapse.Size = new System.Drawing.Size(20, 20);
			this.btnOutputCollapse.TabIndex = 1;
			this.btnOutputCollapse.UseVisualStyleBackColor = true;
			this.btnOutputCollapse.Click += new System.EventHandler(this.btnOutputCollapse_Click);
			// 
			// btnOutputClose
			// 
			this.btnOutputClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnOutputClose.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnOutputClose.FlatAppearance.BorderSize = 0;
			this.btnOutputClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOutputClose.Image = ((System.Drawing.Image)(resources.GetObject("btnOutputClose.Image")));
			this.btnOutputClose.Location = new System.Drawing.Point(712, 0);
			this.btnOutputClose.Name = "btnOutputClose";
			this.btnOutputClose.Size = new System.Drawing.Size(20, 20);
			this.btnOutputClose.TabIndex = 0;
			this.btnOutputClose.UseVisualStyleBackColor = true;
			this.btnOutputClose.Click += new System.EventHandler(this.btnOutputClose_Click);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(260, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 791);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// leftSplitContainer
			// 
			this.leftSplitContainer.Dock = System.Windows.Forms.DockStyle.Left;
			this.leftSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.leftSplitContainer.Name = "leftSplitContainer";
			this.leftSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// leftSplitContainer.Panel1
			// 
			this.leftSplitContainer.Panel1.BackColor = System.Drawing.SystemColors.Control;
			this.leftSplitContainer.Panel1.Controls.Add(this.listView1);
			this.leftSplitContainer.Panel1.Controls.Add(this.panel1);
			// 
			// leftSplitContainer.Panel2
			// 
			this.leftSplitContainer.Panel2.Controls.Add(this.EntityViewer);
			this.leftSplitContainer.Size = new System.Drawing.Size(260, 791);
			this.leftSplitContainer.SplitterDistance = 585;
			this.leftSplitContainer.TabIndex = 1;
			// 
			// listView1
			// 
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.Location = new System.Drawing.Point(0, 22);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(260, 563);
			this.listView1.TabIndex = 4;
			this.listView1.UseCompatibleStateImageBehavior = false;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.BackgroundImage = global::PhotoAnalyzer.pics.header_background;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.labelProfile);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(260, 22);
			this.panel1.TabIndex = 3;
			// 
			// labelProfile
			// 
			this.labelProfile.AutoSize = true;
			this.labelProfile.Location = new System.Drawing.Point(0, 3);
			this.labelProfile.Name = "labelProfile";
			this.labelProfile.Size = new System.Drawing.Size(68, 13);
			this.labelProfile.TabIndex = 0;
			this.labelProfile.Text = "Active profile";
			// 
			// EntityViewer
			// 
			this.EntityViewer.AllowColumnReorder = true;
			this.EntityViewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.EntityViewer.DoubleClickActivation = false;
			this.EntityViewer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.EntityViewer.FullRowSelect = true;
			this.EntityViewer.GridLines = true;
			this.EntityViewer.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.EntityViewer.HideSelection = false;
			this.EntityViewer.LabelEdit = true;
			this.EntityViewer.Location = new System.Drawing.Point(0, 0);
			this.EntityViewer.Name = "EntityViewer";
			this.EntityViewer.Object = null;
			this.EntityViewer.Size = new System.Drawing.Size(260, 202);
			this.EntityViewer.TabIndex = 0;
			this.EntityViewer.UseCompatibleStateImageBehavior = false;
			this.EntityViewer.View = System.Windows.Forms.View.Details;
			// 
			// propertyGrid1
			// 
			this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid1.Location = new System.Drawing.Point(0, 24);
			this.propertyGrid1.Name = "propertyGrid1";
			this.propertyGrid1.Size = new System.Drawing.Size(182, 767);
			this.propertyGrid1.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.RoyalBlue;
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(182, 24);
			this.label1.TabIndex = 1;
			this.label1.Text = " Properties";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "blank-square.png");
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.tsslXCoordinate,
            this.toolStripStatusLabel3,
            this.tsslYCoordinate,
            this.toolStripStatusLabel2});
			this.statusStrip1.Location = new System.Drawing.Point(0, 840);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(1184, 22);
			this.statusStrip1.TabIndex = 3;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(17, 17);
			this.toolStripStatusLabel1.Text = "X:";
			// 
			// tsslXCoordinate
			// 
			this.tsslXCoordinate.AutoSize = false;
			this.tsslXCoordinate.Name = "tsslXCoordinate";
			this.tsslXCoordinate.Size = new System.Drawing.Size(75, 20);
			this.tsslXCoordinate.Text = "-";
			this.tsslXCoordinate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// toolStripStatusLabel3
			// 
			this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
			this.toolStripStatusLabel3.Size = new System.Drawing.Size(35, 17);
			this.toolStripStatusLabel3.Text = "      Y:";
			// 
			// tsslYCoordinate
			// 
			this.tsslYCoordinate.AutoSize = false;
			this.tsslYCoordinate.Name = "tsslYCoordinate";
			this.tsslYCoordinate.Size = new System.Drawing.Size(75, 20);
			this.tsslYCoordinate.Text = "-";
			this.tsslYCoordinate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// toolStripStatusLabel2
			// 
			this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
			this.toolStripStatusLabel2.Size = new System.Drawing.Size(22, 17);
			this.toolStripStatusLabel2.Text = "     ";
			// 
			// ofdImportTrack
			// 
			this.ofdImportTrack.Filter = "All supported files (*.txt;*.csv)|*.txt;*.csv|Track files (*.txt)|*.txt|Excel CSV" +
    " files (*.csv)|*.csv";
			// 
			// fMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1184, 862);
			this.Controls.Add(this.mainSplitContainer);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.menuStrip1);
			this.Controls.Add(this.statusStrip1);
			this.DoubleBuffered = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "fMain";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fMain_FormClosing);
			this.Load += new System.EventHandler(this.fMain_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.mainSplitContainer.Panel1.ResumeLayout(false);
			this.mainSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).EndInit();
			this.mainSplitContainer.ResumeLayout(false);
			this.centralSplitContainer.Panel1.ResumeLayout(false);
			this.centralSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.centralSplitContainer)).EndInit();
			this.centralSplitContainer.ResumeLayout(false);
			this.panelOutputHeader.ResumeLayout(false);
			this.leftSplitContainer.Panel1.ResumeLayout(false);
			this.leftSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.leftSplitContainer)).EndInit();
			this.leftSplitContainer.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// Registers a tool: both items get the tool type as Tag, but only the button enters
		/// mToolButtons, which StartTool checks and unchecks.
		/// </summary>
		private void __AddTool(ToolStripItem button, ToolStripItem menuItem, Type toolType)
		{
			if(!toolType.IsSubclassOf(typeof(cDrawingToolBase)))
			{
				throw new ArgumentException("tool type must be derivied from cDrawingToolBase", "toolType");
			}

			button.Tag = toolType;
			menuItem.Tag = toolType;

			mToolButtons.Add(button);
		}

		/// <summary>
		/// Like __AddTool, but the button is not tracked, so temporary tools never show a checked
		/// state.
		/// </summary>
		void __AddTemporaryTool(ToolStripItem button, ToolStripItem menuItem, Type toolType)
		{
			if (!toolType.IsSubclassOf(typeof(cDrawingToolBase)))
			{
				throw new ArgumentException("tool type must be derivied from cDrawingToolBase", "toolType");
			}

			button.Tag = toolType;
			menuItem.Tag = toolType;
		}

		/// <summary>
		/// Adds the checkboxes to the status strip and to mSnappingCheckboxes, so
		/// __SyncSnappingCheckBoxes updates them.
		/// </summary>
		public void __AddSnappingCheckboxes(IEnumerable<SnapType> types)
		{
			foreach(SnapType t in types)
			{
				ToolStripCheckbox chk = new ToolStripCheckbox();
				chk.Text = t.ToString() + "  ";
				chk.Tag = t;
				chk.CheckedChanged += SnappingCheckbox_CheckedChanged;

				statusStrip1.Items.Add(chk);
				mSnappingCheckboxes.Add(chk);
			}

			__SyncSnappingCheckBoxes();
		}

		/// <summary>
		/// Set while checkboxes are synced from code, so their CheckedChanged events do not feed
		/// back into SnappingType.
		/// </summary>
		bool mSuppressSnappingChangedDetection = false;

		void SnappingCheckbox_CheckedChanged(object sender, EventArgs e)
		{
			if(mSuppressSnappingChangedDetection)
			{
				return;
			}
			ToolStripCheckbox chk = (ToolStripCheckbox)sender;
			SnapType t = (SnapType)chk.Tag;
			// Each checkbox switches one SnapType flag on or off and leaves the other flags as
			// they were.
			if(chk.Checked)
			{
				cDrawing1.SnappingType = cDrawing1.SnappingType | t;
			}
			else
			{
				cDrawing1.SnappingType = cDrawing1.SnappingType & (~t);
			}

			__SyncSnappingCheckBoxes();
		}

		public void __SyncSnappingCheckBoxes()
		{
			mSuppressSnappingChangedDetection = true;
			try
			{
				SnapType snap = cDrawing1.SnappingType;
				foreach(ToolStripCheckbox chk in mSnappingCheckboxes)
				{
					// Checked when the box's flag is present in the current snap mask.
					chk.Checked = ((SnapType)chk.Tag & snap) != 0;
				}
			}
			finally
			{
				mSuppressSnappingChangedDetection = false;
			}
		}

		private void centralSplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
		{
			mOutputHeight = __GetOutputHeight();
		}

		private void centralSplitContainer_SplitterMoving(object sender, SplitterCancelEventArgs e)
		{
			// Dragging the splitter leaves collapsed mode, so the next collapse stores the new
			// height.
			mOutputCollapsed = false;
		}

        #region << Data >>

		private System.Windows.Forms.OpenFileDialog ofdImportImage;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem tsmiFile;
		private System.Windows.Forms.ToolStripMenuItem tsmiOpen;
		private System.Windows.Forms.ToolStripMenuItem tsmiSave;
		private System.Windows.Forms.ToolStripMenuItem tsmiSaveAs;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem tsmiExit;
		private System.Windows.Forms.ToolStripMenuItem tsmiEdit;
		private System.Windows.Forms.ToolStripMenuItem tsmiNew;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton tsbNew;
		private System.Windows.Forms.ToolStripButton tsbOpen;
		private System.Windows.Forms.ToolStripButton tsbSave;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton tsbPointer;
		private System.Windows.Forms.SplitContainer mainSplitContainer;
		private System.Windows.Forms.PropertyGrid propertyGrid1;
		private System.Windows.Forms.Label label1;
		private WellaDor.MouseWheelBehaviorCorrector mouseWheelBehaviorCorrector1;
		private System.Windows.Forms.ToolStripMenuItem tsmiUndo;
		private System.Windows.Forms.ToolStripMenuItem tsmiRedo;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
		private System.Windows.Forms.ToolStripMenuItem tsmiTool;
		private System.Windows.Forms.ToolStripMenuItem tsmiPointer;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
		private System.Windows.Forms.ToolStripMenuItem tsmiCopy;
		private System.Windows.Forms.ToolStripMenuItem tsmiPaste;
		private System.Windows.Forms.ToolStripMenuItem tsmiDelete;
		private System.Windows.Forms.ToolStripMenuItem tsmiView;
		private System.Windows.Forms.ToolStripMenuItem tsmiZoomAll;
		private System.Windows.Forms.ToolStripMenuItem tsmiZoomIn;
		private System.Windows.Forms.ToolStripMenuItem tsmiZoomOut;
		private System.Windows.Forms.ToolStripButton tsbUndo;
		private System.Windows.Forms.ToolStripButton tsbRedo;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripButton tsbZoomAll;
		private System.Windows.Forms.ToolStripButton tsbZoomRect;
		private System.Windows.Forms.ToolStripButton tsbZoomIn;
		private System.Windows.Forms.ToolStripButton tsbZoomOut;
		private PhotoAnalyzerDrawing.cDrawing cDrawing1;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private ToolStripSlowLabel tsslXCoordinate;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
		private ToolStripSlowLabel tsslYCoordinate;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
		private System.Windows.Forms.ToolStripMenuItem tsmiZoomRect;
		private System.Windows.Forms.OpenFileDialog ofdImportTrack;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
		private System.Windows.Forms.ToolStripMenuItem tsmiBlockConnect;
		private System.Windows.Forms.ToolStripButton tsbBlockConnect;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.SplitContainer leftSplitContainer;
		private System.Windows.Forms.ImageList imageList1;
		private WellaDor.MouseWheelBehaviorCorrector mouseWheelBehaviorCorrector2;
		private WellaDor.MouseWheelBehaviorCorrector mouseWheelBehaviorCorrector3;
    private EntityParameterViewer	EntityViewer;
    private ToolStripMenuItem helpToolStripMenuItem;
    private ToolStripMenuItem tsmiAbout;
    private ToolStripComboBox tscDeviceIP;
    private ToolStripButton tsbDownload;
    private ToolStripButton tsbUpload;
    private ToolStripSeparator toolStripSeparator5;
    private SplitContainer centralSplitContainer;
    private Panel panelOutputHeader;
    private Button btnOutputClose;
    private Button btnOutputCollapse;
    private RichTextBox rtbOutput;
    private Label label2;
    private ToolStripMenuItem tsmiOutput;
    private ToolStripSeparator toolStripSeparator8;
    private ToolStripLabel toolStripLabel1;
    private ToolStripButton tsbValidate;
    private ToolStripButton tsbGrid;
    private ToolStripSeparator toolStripSeparator14;
    private ToolStripMenuItem toolsToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator15;
    private ToolStripMenuItem tsmiGrid;
    private ToolStripButton tsbSnapToGrid;
    private ToolStripButton tsbArrangeBlocksOnGrid;
    private ToolStripButton tsbZoom100;
    private ToolStripMenuItem tsmiZoom100;
    private ToolStripMenuItem tsmiClearDeviceIpList;
    private ToolStripMenuItem deviceToolStripMenuItem;
    private ToolStripMenuItem tsmiSettings;
    private ToolStripSeparator toolStripSeparator12;
    private ToolStripMenuItem tsmiDownloadScheme;
    private ToolStripMenuItem tsmiUploadScheme;
    private ToolStripMenuItem tsmiRemoveScheme;
    private ToolStripSeparator toolStripSeparator4;
    private ToolStripMenuItem tsmiGetVersion;
    private ToolStripMenuItem tsmiReboot;
    private ToolStripSeparator toolStripSeparator7;
    private ToolStripMenuItem tsmiFirmwareUpdate;
    private ToolStripButton tsbCopy;
    private ToolStripButton tsbPaste;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripMenuItem tsmiCut;
    private ToolStripMenuItem tsmiSelectAll;
    private ToolStripSeparator toolStripSeparator16;
    private ToolStripSeparator toolStripSeparator17;
    private ToolStripMenuItem optionsToolStripMenuItem;
    private ToolStripMenuItem tsmiSysLogEnabled;
    private ToolStripMenuItem tsmiSysLogClear;
    private ToolStripMenuItem tsmiSysLogGenerateReport;
    private Panel panel1;
    private ListView listView1;
    private Label labelProfile;

		#endregion
    }
}
