/*
 * Runs the main editor window, which wraps the cDrawing1 canvas around a CALLEREX Logic core and
 * keeps both in step. The palette list is rebuilt from the logic's profile. Selecting or dragging
 * a palette entry starts the entity tool, which places blocks. Every data change raises
 * BeforeDataChanged, which first checks that the project survives a serialize/deserialize round
 * trip and then pushes a ProjectMemento snapshot for undo. Projects load from zip or simple files,
 * save back through ProjectSaveLoad, and travel to and from the device through the
 * MfcInterconnector singleton; its message and transaction events write to the output pane and
 * re-enable the device controls. The constructor's order matters: controls, then tools, then the
 * logic core, then the profile, and the command-line file last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml;
using System.Xml.Linq;

using CALLEREX;
using PhotoAnalyzerDrawing;
using PhotoAnalyzerDrawing.ImageUnwrap;
using PhotoAnalyzerDrawing.Xml;
using WellaDor;

namespace PhotoAnalyzer
{
	public partial class fMain : Form
	{
		#region << Private datatypes >>

		enum ConvertTag
		{
			None,
			Entity,
			Parameter
		}

		/// <summary>
		/// The intended enabled state of the six edit commands. Handlers update this struct first;
		/// __EnableEditControlsSelectively then copies it to the menu and toolbar, unless the
		/// block-connect tool is active.
		/// </summary>
		private struct EditControlsState
		{
			public bool		UndoEnabled;
			public bool		RedoEnabled;
			public bool		CutEnabled;
			public bool		CopyEnabled;
			public bool		PasteEnabled;
			public bool		DeleteEnabled;

			public EditControlsState(bool undoEnabled, bool redoEnabled, bool cutEnabled, bool copyEnabled, bool pasteEnabled, bool deleteEnabled)
			{
				UndoEnabled = undoEnabled;
				RedoEnabled = redoEnabled;
				CutEnabled = cutEnabled;
				CopyEnabled = copyEnabled;
				PasteEnabled = pasteEnabled;
				DeleteEnabled = deleteEnabled;
			}
		}

		/// <summary>
		/// A LIFO stack with a size limit, used for undo. When a push goes past the limit, the
		/// oldest entry is dropped. With capacity 3, pushing A, B, C, D leaves B, C, D, and Pop
		/// returns D.
		/// </summary>
		class RestrictedStack<T>
		{
			LinkedList<T> mList = new LinkedList<T>();
			int mMaxCapacity;

			public RestrictedStack(int maxCapacity)
			{
				// A capacity of zero or less leaves mMaxCapacity at 0. Push then ignores every
				// value, so the stack stays empty.
				if (maxCapacity > 0)
				{
					mMaxCapacity = maxCapacity;
				}
			}

			public void Push(T value)
			{
				if (mMaxCapacity == 0) return;

				mList.AddLast(value);

				// Entries are added at the tail, so removing the head drops the oldest snapshot
				// and keeps the most recent ones.
				if (mList.Count > mMaxCapacity)
				{
					mList.RemoveFirst();
				}

				// Count is a cached copy of the list size. Every mutating method refreshes it, and
				// callers read it before calling Pop.
				Count = mList.Count;
			}

			public T Pop()
			{
				// The newest entry sits at the tail. It is read before RemoveLast unlinks it.
				T result = mList.Count == 0 ? default(T) : mList.Last.Value;

				mList.RemoveLast();

				Count = mList.Count;

				return result;
			}

			public void Clear()
			{
				mList.Clear();
				Count = 0;
			}

			public int Count { get; private set; }
		}

		#endregion
		#region << Private members >>

		/// <summary>
		/// Holds the current project's name, file type, profile and unsaved flag. The caption, Save
		/// and the close prompt all read it.
		/// </summary>
		ProjectDescription				mPrjDescr	= ProjectDescription.Empty;
		/// <summary>
		/// Filled from the last-profile file at startup. New projects start with this profile, and
		/// the caption shows its version.
		/// </summary>
		CALLEREX.Description.ProfileDescription			mDefaultProfile;
		/// <summary>
		/// The palette index handed to the cDrawingToolEntity constructor, which tells the tool
		/// which entity type to place. It is -1 until a palette item is selected or dragged.
		/// </summary>
		int CurrentToolItem = -1;
		/// <summary>
		/// Replaced wholesale on load, on new project and on undo/redo. Each replacement is also
		/// assigned to cDrawing1.Logic so the canvas and the form share one core.
		/// </summary>
		CALLEREX.Logic						mLogic;
		UnwrapSettings					mMapping	= UnwrapSettings.Empty;
		/// <summary>
		/// The decoded image, rebuilt from mMapImageData. It is the source for unwrapping the
		/// background; the raw bytes are what get saved.
		/// </summary>
		Image							mMapImage;
		byte[]							mMapImageData;
		/// <summary>
		/// Toolbar and menu items registered by __AddTool. StartTool checks the one whose Tag
		/// equals the started tool type.
		/// </summary>
		List<ToolStripItem>				mToolButtons = new List<ToolStripItem>();
		List<ToolStripCheckbox>			mSnappingCheckboxes = new List<ToolStripCheckbox>();
		ImageList prof_image_list;
		TemporaryDeviceConnectSettings	mConnectionSettings;
        /// <summary>
        /// The height the output pane returns to when it is un-collapsed. It is refreshed just
        /// before each collapse.
        /// </summary>
        int mOutputHeight = Properties.Settings.Default.OutputHeight;
        bool mOutputCollapsed;
        bool mOutputVisible = Properties.Settings.Default.OutputVisible;
        bool mOutputAutoHide = Properties.Settings.Default.OutputAutoHide;
		bool mGridVisible;
		bool mSnapToGridEn;
		/// <summary>
		/// Undo snapshots, limited by Constants.CapacityOfUndoStack. Once the limit is reached, the
		/// oldest change can no longer be undone.
		/// </summary>
		RestrictedStack<ProjectMemento>  mUndoStack = new RestrictedStack<ProjectMemento>(Constants.CapacityOfUndoStack);
		/// <summary>
		/// The redo stack has no size limit. Any new data change clears it.
		/// </summary>
		Stack<ProjectMemento>		mRedoStack = new Stack<ProjectMemento>();
		/// <summary>
		/// Holds blocks rebuilt at copy time. Paste clones them again, so one copy can be pasted
		/// any number of times.
		/// </summary>
		List<cDrawingBlock>			mCopyList = new List<cDrawingBlock>();
		/// <summary>
		/// Added to the pasted locations. It grows after each paste and is reset on each copy, so
		/// repeated pastes cascade instead of stacking on one spot.
		/// </summary>
		PointD						mLocationOffsetForCopy = Constants.LocationOffsetForCopy;
		/// <summary>
		/// While true, the edit, file and transfer controls stay disabled and ProcessCmdKey ignores
		/// every shortcut.
		/// </summary>
		bool						mBlockConnectToolSelected;
		/// <summary>
		/// The starting state: undo, redo and paste are off; cut, copy and delete are on.
		/// </summary>
		EditControlsState			mEditControlsState = new EditControlsState(false, false, true, true, false, true);
		/// <summary>
		/// Set by OnDragEnter only when the dragged file has a project extension.
		/// CDrawing1_DragDrop then loads it.
		/// </summary>
		private string drag_drop_file;

		#endregion
		#region << VS Code >>

		/// <summary>
		/// The designer's component container, disposed in Dispose(bool).
		/// </summary>
		System.ComponentModel.IContainer components = null;

		#endregion
		#region << Construction / Destruction >>

		public fMain()
		{
			// Must run first, because every control used below is created here.
			InitializeComponent();

			// << Listen for check state change of special tools (pointer, BlockConnect) >>
			tsbPointer.CheckedChanged += __OnDrawingToolsChanged;
			// Both tool buttons report check changes to one handler. It enables or disables the
			// edit, file and transfer controls depending on which tool became active.
			tsbBlockConnect.CheckedChanged += __OnDrawingToolsChanged;

			// << subscribe to connect module >>
			MfcInterconnector conn = MfcInterconnector.Instance();
			// The device module's messages go to the output pane. Its transaction results
			// re-enable the device controls and may load a downloaded project.
			conn.MessageEvent += onMfcMessage;
			conn.TransactionEvent += onTransactionEvent;
			// << restore grid state >>
			__SetGridVisible(Properties.Settings.Default.GridVisible);
			// Each setter updates the field, the check marks and cDrawing1 together, so the saved
			// settings start out in effect.
			__SetSnapToGrid(Properties.Settings.Default.SnapToGridEn);

			// << adjust Edit controls state >>
			__EnableEditControlsSelectively();

			// Gives the background a default extent before any project image exists.
			cDrawing1.BackgroundImageSize = new PointD(200, 100);
			cDrawing1.ScaleFactor = PhotoAnalyzerDrawing.Constants.DefaultScalingFactor;

			// << hide entity viewer >>
			mainSplitContainer.Panel2Collapsed = true;

			///Start listview settings
			listView1.View = View.LargeIcon;
			listView1.LabelWrap = true;
			listView1.ItemDrag += ListView1_ItemDrag;
			listView1.ItemSelectionChanged += ListView1_ItemSelectionChanged;
			// Escape clears the palette selection. The deselect event then returns the canvas to
			// the pointer tool.
			listView1.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) {
					listView1.SelectedIndices.Clear();
				} };
			///End listview settings


			// << initialize drop events >>
			cDrawing1.AllowDrop = true;
			// Palette items and project files are both dropped onto the canvas;
			// CDrawing1_DragEnter tells the two apart.
			cDrawing1.DragEnter += CDrawing1_DragEnter;
			cDrawing1.DragDrop += CDrawing1_DragDrop;

			// << add tools to list (button and "Tool" menu items) >>
			__AddTool(tsbPointer, tsmiPointer, typeof(cDrawingToolPointer));
			// Registering sets each item's Tag to the tool type, which the click handlers read.
			// This must come before StartTool, which checks items by that Tag.
			__AddTool(tsbBlockConnect, tsmiBlockConnect, typeof(cDrawingToolLineForBlocks));
			__AddTool(tsbZoomRect, tsmiZoomRect, typeof(cDrawingToolZoomRect));

			// << initialize drawing tools >>
			StartTool(typeof(cDrawingToolPointer));

			// << create logic core and bind to drawing area >>
			mLogic = new Logic();
			// The logic core has to exist before TryLoadLastProfileDescription runs, because that
			// method writes mLogic.ProfileDescription and rebuilds the palette from it.
			cDrawing1.Logic = mLogic;
			// Before a change, the project state is snapshotted for undo. After a change, a
			// project that no longer round-trips is rolled back through Undo.
			cDrawing1.BeforeDataChangedEvent += __OnBeforeProjectDataChanged;
			cDrawing1.AfterDataChangedEvent += __OnAfterProjectDataChanged;

			// << load initial profile from file if exists >>
			TryLoadLastProfileDescription();

			// The project has no name, so the first Save goes through Save As. It uses the default
			// profile just loaded.
			mPrjDescr = new ProjectDescription(mDefaultProfile, Constants.DefaultProjectFileType, null, false);

			// << update window title >>
			__UpdateCaption();

			// << Subscribe to EntityParameterViewer SubItemEndEditing event. When an entity parameter is edited, >>
			// <<	the EntityParameterViewer should notify the main form, so the main form can refresh drawing.	 >>
			EntityViewer.SubItemEndEditing += EntityViewer_SubItemEndEditing;
			// Parameter edits in the viewer also snapshot the project, so they can be undone like
			// canvas edits.
			EntityViewer.BeforeDataChangedEvent += __OnBeforeProjectDataChanged;

			// When the canvas asks for its active tool to be reset, the form switches back to the
			// pointer tool.
			cDrawing1.ResetActiveTool += CDrawing1_KeyDown;

			// Runs last, so a file given on the command line loads into a fully wired form.
			TryLoadFileByCommandLineArguments();
		}
		/// <summary>
		/// Element 0 of GetCommandLineArgs is the program itself, so the project path, if any, is
		/// element 1. Further arguments are ignored.
		/// </summary>
		private void TryLoadFileByCommandLineArguments()
		{
			var cmd_args = System.Environment.GetCommandLineArgs();
			string project_filename = null;
			try
			{
				if(cmd_args.Length >= 2) // name and filename are delivered
				{
					project_filename = cmd_args[1];
					// Building the FileInfo throws on a malformed path, which sends bad arguments
					// to the message below. __LoadProjectWithName handles its own load errors.
					var _ = new System.IO.FileInfo(project_filename);
					__LoadProjectWithName(project_filename, MfcOpenFileDialog.FileNameToFileType(project_filename));
				}
			}
			catch (Exception)
			{
				MessageBox.Show("Failed to open " + project_filename);
			}
		}

		private void CDrawing1_DragDrop(object sender, DragEventArgs e)
		{
			// drag_drop_file is set only by OnDragEnter, and only for .mfcprj or .mfc files; a
			// palette item dropped here is no file, and the entity tool places it.
			if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
			// As File > Open, unsaved changes are offered for saving first.
			if (!__CloseProjectWithConfirmation(false)) return;
			// The file type is inferred from the name stored by OnDragEnter.
			__LoadProjectWithName(drag_drop_file, MfcOpenFileDialog.FileNameToFileType(drag_drop_file));
		}
	
		/// <summary>
		/// Subscribed to cDrawing1.ResetActiveTool; whatever tool was active is replaced by the
		/// pointer.
		/// </summary>
		void CDrawing1_KeyDown(object sender, EventArgs e)
		{
			StartTool(typeof(cDrawingToolPointer));
		}

		void CDrawing1_DragOver(object sender, DragEventArgs e)
		{
			PointD cord = cDrawing1.GetDrawingLocationAtControlLocation(PointToClient(new System.Drawing.Point(e.X, e.Y)));

			tsslXCoordinate.Text = cord.X.ToString("0.000", CultureInfo.InvariantCulture);
			tsslYCoordinate.Text = cord.Y.ToString("0.000", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Only the first of several dropped files is checked. If its extension is neither project
		/// extension, Effect stays as it arrived and the drop is refused.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e)
		{
			if(e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[] data = (string[])e.Data.GetData(DataFormats.FileDrop);
				if(data != null && data.Length != 0)
				{
					System.IO.FileInfo fi = new System.IO.FileInfo(data[0]);
					if (fi.Extension == Constants.FileExt.ProjectSimple || fi.Extension == Constants.FileExt.ProjectZip)
					{
						e.Effect = DragDropEffects.Copy;
						drag_drop_file = data[0];
					}
				}
			}
		}

		/// <summary>
		/// Handles two kinds of drag: files, through OnDragEnter, and palette entries from
		/// ListView1_ItemDrag. When a file is dragged, GetData for ListViewItem yields null, so the
		/// entity tool is started only for palette entries.
		/// </summary>
		void CDrawing1_DragEnter(object sender, DragEventArgs e)
		{
			this.OnDragEnter(e);
            
			ListViewItem item = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
			if (item != null)
			{
				e.Effect = DragDropEffects.All;
				Type tool = typeof(cDrawingToolEntity);
				// The dragged entry's index chooses which entity type the new tool will place when
				// the drop lands.
				CurrentToolItem = item.Index;
				StartTool(tool);
			}
		}

		void ListView1_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// The ListViewItem itself is the drag payload, which CDrawing1_DragEnter reads back by
			// its type.
			this.DoDragDrop(e.Item, DragDropEffects.All);
		}

		void EntityViewer_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
		{
			// Redraws the canvas so the edited parameter shows on its block immediately.
			cDrawing1.Refresh();
		}

		/// <summary>
		/// Selecting a palette entry arms the entity tool for that entry. Deselecting it drops any
		/// temporary tool, ends the current tool and returns to the pointer.
		/// </summary>
		void ListView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (e.IsSelected)
			{
				Type tool = typeof(cDrawingToolEntity);
				CurrentToolItem = e.ItemIndex;
				StartTool(tool);
			}
			else
			{
				cDrawing1.TemporaryTool = null;

				if (cDrawing1.Tool != null)
				{
					cDrawing1.Tool.Terminate(); // invalidate it before assign to null to void OwnerUpdateNeeded event
				}
				StartTool(typeof(cDrawingToolPointer));
			}
		}

		/// <summary>
		/// Replaces the canvas's main tool with a new instance of toolType, created by reflection.
		/// The temporary tool is dropped, the snapping mode is chosen, and the matching toolbar and
		/// menu items are checked.
		/// </summary>
		protected void StartTool(Type toolType)
		{
			if(!toolType.IsSubclassOf(typeof(cDrawingToolBase)))
			{
				throw new ArgumentException("tool type must be derivied from cDrawingToolBase", nameof(toolType));
			}

			cDrawing1.TemporaryTool = null; // this must be the first line

			if (cDrawing1.Tool != null)
			{
				cDrawing1.Tool.Terminate(); // invalidate it before assign to null to void OwnerUpdateNeeded event
			}

			if(toolType == typeof(cDrawingToolEntity)) {
				// cDrawingToolEntity is built with the canvas and CurrentToolItem, so it needs a
				// (cDrawing, int) constructor. When the tool finishes, clearing the palette
				// selection triggers the deselect path back to the pointer.
				cDrawing1.Tool = (cDrawingToolBase)Activator.CreateInstance(toolType, new object[] { cDrawing1 ,CurrentToolItem});
				cDrawing1.Tool.Done += (s, e) => listView1.SelectedIndices.Clear();
			}
			else
			{
				// Every other tool type is built with the canvas alone.
				cDrawing1.Tool = (cDrawingToolBase)Activator.CreateInstance(toolType, new object[] { cDrawing1 });
				listView1.SelectedIndices.Clear();
			}

			if(toolType == typeof(cDrawingToolLineForBlocks))
			{
				// Block-connect lines snap to blocks. Every other tool starts with no snapping,
				// and the user can then tick the status-bar checkboxes.
				cDrawing1.SnappingType = SnapType.Block;
			}
			else
			{
				cDrawing1.SnappingType = SnapType.None;
			}

			// When the tool reports Done, Tool_Done decides whether to return to the pointer.
			cDrawing1.Tool.Done += Tool_Done;
			// << select current tool from menu and palbar >>
			foreach(ToolStripItem item in mToolButtons)
			{
				bool found = Utils.ObjectsAreEqual(item.Tag, toolType);

				if(item is ToolStripButton) ((ToolStripButton)item).Checked = found;
				if(item is ToolStripMenuItem) ((ToolStripMenuItem)item).Checked = found;

				// << sync tool items into toolbar >>
				if(found)
				{
					// An item with an owner lives in a drop-down. Its parent takes the item's Tag
					// and Image so the parent shows and restarts the chosen tool.
					if(item.OwnerItem != null)
					{
						__SyncRootToolStripItem(item.OwnerItem, item);

						if(item.OwnerItem is ToolStripButton)
						{
							((ToolStripButton)item.OwnerItem).Checked = true;
						}
					}
				}
			}

		}

		void Tool_Done(object sender, EventArgs e)
		{
			// The block-connect tool stays active after each finished line so several links can be
			// drawn in a row. Every other tool hands control back to the pointer.
			if (!(sender is cDrawingToolLineForBlocks))
				StartTool(typeof(cDrawingToolPointer));
		}

		/// <summary>
		/// Rebuilds the palette from mLogic.ProfileDescription. Each category from index 1 on gets
		/// a group and a coloured 64x64 icon, so icon k belongs to groups[k]. With categories A, B,
		/// C, the groups are B and C with icons 0 and 1, and an entity of category C gets icon 1.
		/// Entities of category 0 find no group, so they get index -1 and no group.
		/// </summary>
		protected void ReinitLogic()
		{
			listView1.Clear();
			prof_image_list = new ImageList();

			List<ListViewGroup> groups = new List<ListViewGroup>();
			for (int i = 1; i < mLogic.ProfileDescription.CategoryTypes.Count; ++i)
			{
				CALLEREX.Description.CategoryType t = mLogic.ProfileDescription.CategoryTypes[i];
				ListViewGroup g = new ListViewGroup(t.Name);
				groups.Add(g);
				listView1.Groups.Add(g);

				// A white square is filled with a rounded rectangle inset by 3 pixels in the
				// category colour, then outlined in black.
				Bitmap img = new Bitmap(64, 64);
				using (Graphics gr = Graphics.FromImage(img))
				{
					using (Brush brush = new SolidBrush(t.Color))
					{
						Rectangle r = new Rectangle(0, 0, 64, 64);
						Rectangle r2 = new Rectangle(3, 3, 58, 58);
						gr.FillRectangle(Brushes.White, r);
						RoundedRect.Fill(gr, brush, r2, 20);
						RoundedRect.Draw(gr, new Pen(Color.Black, 10), r2, 10);
					}
				}
				prof_image_list.Images.Add(Icon.FromHandle(img.GetHicon()));
			}
			listView1.LargeImageList = prof_image_list;

			foreach (CALLEREX.Description.EntityDescription et in mLogic.ProfileDescription.EntityTypes)
			{
				// Entity and group are matched by category name against the group header, so image
				// index and group come from the same position.
				int img_index = groups.FindIndex((x) => { return et.CategoryType.Name == x.Header; });
				ListViewGroup group = groups.Find((x) => { return et.CategoryType.Name == x.Header; });
				listView1.Items.Add(new ListViewItem(et.Name, img_index, group));
			}
		}

		/// <summary>
		/// Overlays a temporary tool, such as zoom rectangle, on top of the main tool, which stays
		/// set. A previous temporary tool is terminated first.
		/// </summary>
		protected void StartTemporaryTool(Type toolType)
		{
			if(!toolType.IsSubclassOf(typeof(cDrawingToolBase)))
			{
				throw new ArgumentException("tool type must be derivied from cDrawingToolBase", nameof(toolType));
			}

			if (cDrawing1.TemporaryTool != null)
			{
				cDrawing1.TemporaryTool.Terminate(); // invalidate it before assign to null to void OwnerUpdateNeeded event
			}

			cDrawing1.TemporaryTool = (cDrawingToolBase)Activator.CreateInstance(toolType, new object[] { cDrawing1 });

		}

		public void __SyncRootToolStripItem(ToolStripItem rootItem, ToolStripItem item)
		{
			// Copies the chosen child's tool type and icon onto its parent item.
			rootItem.Tag = item.Tag;
			rootItem.Image = item.Image;
		}

		/// <summary>
		/// Builds the caption "&lt;project name without extension, or the untitled name&gt; -
		/// &lt;app name&gt; &lt;build&gt; / default profile &lt;version or none&gt;". The
		/// left-panel label shows the project's own profile version.
		/// </summary>
		void __UpdateCaption()
		{
			StringBuilder sb = new StringBuilder(128);
			sb.Append(mPrjDescr.Name == null ? Constants.UntitledProjectName : Path.GetFileNameWithoutExtension(mPrjDescr.Name));
			sb.Append(" - ");
			sb.Append(Constants.AppName);
			sb.Append(' ');
			sb.Append(Constants.BuildVersion);
			sb.Append(" / default profile ");
			sb.Append(mDefaultProfile == null ? "none" : mDefaultProfile.Version.ToVersion().ToString());

			labelProfile.Text = "Active profile " + (mPrjDescr.Profile == null ? "none" : mPrjDescr.Profile.Version.ToVersion().ToString());


			this.Text = sb.ToString();
		}

		/// <summary>
		/// Loads a .zip project and extracts contents in the temporary directory
		/// </summary>
		/// <param name="filename"> A *.zip project file name</param>
		private void __LoadProjectAsZip(string filename)
		{
			//Creates temporary unnamed directory
			string temp_dir_path = null;
			// Makes up to three attempts at an unused GUID name in the temp folder. If all three
			// already exist, an IOException is thrown.
			for (int i = 0; i < 3; i++)
			{
				string rand_name = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
				if (Directory.Exists(rand_name) || File.Exists(rand_name))
					continue;
				else
				{
					temp_dir_path = rand_name;
					break;
				}
			}

			if (temp_dir_path == null)
			{
				throw new IOException("Temporary directory exists!");
			}
			
			//Extract to temp directory
			ZipFile.ExtractToDirectory(filename, temp_dir_path);
			mPrjDescr = new ProjectDescription(null, ProjectFileType.Zip, filename, false);
			mLogic = null;
			ProjectData prjData = null;
			// The archive must hold a simple project file named after the zip itself: for
			// "scheme.zip", the file is "scheme" plus the simple-project extension.
			string prj_path = Path.Combine(temp_dir_path, Path.GetFileNameWithoutExtension(filename)+Constants.FileExt.ProjectSimple);
			CALLEREX.Description.ProfileDescription profile_description = null;
			// Loading yields the logic, the drawing data and the profile. The profile is stored in
			// the description, since the project's own profile may differ from the default one.
			ProjectSaveLoad.LoadProject(prj_path, out mLogic, out prjData, out profile_description);
			mPrjDescr.Profile = profile_description;
			__UpdateCaption();
			// Order matters: the canvas gets the new logic, then the palette is rebuilt from its
			// profile, then drawing objects and the background image are loaded, and finally the
			// view fits everything.
			cDrawing1.Logic = mLogic;
			ReinitLogic();
			__SetupFromProjectData(prjData);
			cDrawing1.ZoomToAll();

			//Delete temp directory
			Directory.Delete(temp_dir_path, true);
		}

		/// <summary>
		/// Loads a project from *.mfc xml file
		/// </summary>
		/// <param name="filename"> ...*.mfc file name</param>
		private void __LoadProjectAsSimple(string filename)
		{
            // Same sequence as the zip path, but the file is read in place with no temp folder.
            mPrjDescr = new ProjectDescription(null, ProjectFileType.Simple, filename, false);
			mLogic = null;
			ProjectData prjData = null;
			CALLEREX.Description.ProfileDescription profile_description = null;
			ProjectSaveLoad.LoadProject(filename, out mLogic, out prjData, out profile_description);
			mPrjDescr.Profile = profile_description;
			__UpdateCaption();
			cDrawing1.Logic = mLogic;
			ReinitLogic();
			__SetupFromProjectData(prjData);
			cDrawing1.ZoomToAll();
		}

		/// <summary>
		/// Tries to load project from file
		/// </summary>
		/// <param name="fileName"></param>
		private void __LoadProjectWithName(string fileName, ProjectFileType fileType)
		{
			// A fileType that is neither Zip nor Simple loads nothing and leaves the current
			// project as it was.
			try
			{
				if(fileType == ProjectFileType.Zip)
				{
					__LoadProjectAsZip(fileName);
				}
				else if(fileType == ProjectFileType.Simple)
				{
					__LoadProjectAsSimple(fileName);
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and reported. Then a fresh empty project replaces whatever
				// was partly loaded, so the form never shows a half-loaded project.
				Logger.Instance().Write(ex.ToString());
				MessageBox.Show(Constants.Messages.ProjectFileCorrupted, null, MessageBoxButtons.OK, MessageBoxIcon.Error);

				__ClearEntityViewer();
				__CreateNewProject();
			}
		}

		/// <summary>
		/// Tries to save current project to an old or new file
		/// </summary>
		/// <param name="newProjectName"></param>
		/// <returns></returns>
		private bool __SaveProjectWithName(string newProjectName, ProjectFileType projectFileType)
		{
			try
			{
				// The description is replaced before the save runs; if SaveProject throws, the
				// name and type still point to the new file, and the project stays unsaved.
				mPrjDescr = new ProjectDescription(mPrjDescr.Profile,
					projectFileType, newProjectName, false);
				// The caption already shows the new name while the save runs.
				__UpdateCaption();

				ProjectSaveLoad.SaveProject(newProjectName,
					projectFileType,
					mLogic,
					__BuildProjectData());

				// The new description was built with unsaved set to false, so success needs no
				// further flag change.
				return true;
			}
			catch (Exception ex)
			{
				mPrjDescr.UnsavedChanges = true;
				__UpdateCaption();
				MessageBox.Show(ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return false;
		}

		/// <summary>
		/// Called before every data change. If the current project round-trips, its snapshot goes
		/// on the undo stack and the redo history is cleared. The project is then marked unsaved
		/// even when no snapshot was taken.
		/// </summary>
		void __OnBeforeProjectDataChanged()
		{
			if (!__IsProjectValid())
			{
				return;
			}

			ProjectMemento state;
			if(__TrySaveProjectState(out state))
			{
				mUndoStack.Push(state);
				mRedoStack.Clear();
				__UpdateRedoControlsState();
			}

			__UpdateUndoControlsState();

			__EnableEditControlsSelectively();
            
            mPrjDescr.UnsavedChanges = true;
        }

		/// <summary>
		/// If the change left a project that no longer round-trips, Undo restores the snapshot
		/// taken just before it. Because the broken state cannot be captured, it is not pushed to
		/// redo.
		/// </summary>
		void __OnAfterProjectDataChanged()
		{
			if (!__IsProjectValid())
			{
				tsmiUndo_Click(null, null);
			}
		}

		void __InitUndoRedoStack()
		{
			mUndoStack.Clear();
			mRedoStack.Clear();
		}

		/// <summary>
		/// These three helpers only update mEditControlsState; the controls change when
		/// __EnableEditControlsSelectively runs.
		/// </summary>
		void __UpdateUndoControlsState()
		{
			mEditControlsState.UndoEnabled = mUndoStack.Count > 0;
		}

		void __UpdateRedoControlsState()
		{
			mEditControlsState.RedoEnabled = mRedoStack.Count > 0;
		}

		void __UpdatePasteControlsState(bool enabled)
		{
			mEditControlsState.PasteEnabled = enabled;
		}

		/// <summary>
		/// The current state is pushed to redo only if it can be captured. The newest undo snapshot
		/// then rebuilds logic and drawing, and the entity viewer is cleared first because its
		/// entity is being replaced.
		/// </summary>
		private void tsmiUndo_Click(object sender, EventArgs e)
		{
			__ClearEntityViewer();
			if(mUndoStack.Count > 0)
			{
				// << push last project state into redo stack >>
				ProjectMemento state = null;

				if(__IsProjectValid())
				{
					__TrySaveProjectState(out state);
				}

				if (state != null)
				{
					mRedoStack.Push(state);
				}

				// Redo is enabled as soon as the current state has been captured.
				__UpdateRedoControlsState();

				// << restore pushed state >>
				__TryRestoreProjectState(mUndoStack.Pop());

			}

			__UpdateUndoControlsState();

			__EnableEditControlsSelectively();

		}

		/// <summary>
		/// Mirror of Undo: the current state goes on the undo stack and the newest redo snapshot is
		/// restored.
		/// </summary>
		private void tsmiRedo_Click(object sender, EventArgs e)
		{
			__ClearEntityViewer();
			if(mRedoStack.Count > 0)
			{
				// << push last project state into undo stack >>
				ProjectMemento state = null;

				if(__IsProjectValid())
				{
					__TrySaveProjectState(out state);
				}

				if (state != null)
				{
					mUndoStack.Push(state);
				}

				__UpdateUndoControlsState();

				// << restore pushed state >>
				__TryRestoreProjectState(mRedoStack.Pop());

			}

			__UpdateRedoControlsState();

			__EnableEditControlsSelectively();
		}

		private void tsmiMapping_Click(object sender, EventArgs e)
		{
			__EditImageMapping();
		}

		void __EditImageMapping()
		{
			using(fImageMapping f = new fImageMapping())
			{
				f.UnwrapSettings = mMapping;
				f.ImageToMap = mMapImage == null ? null : (Image)mMapImage.Clone();
				f.ZoomToAll();
				if(f.ShowDialog() == DialogResult.OK)
				{
					mMapping = f.UnwrapSettings;
					__TryUnwrapImage();
				}
			}
		}

		private void tsbGrayscale_Click(object sender, EventArgs e)
		{
			cDrawing1.BackgroundImageGrayscaleMode = !cDrawing1.BackgroundImageGrayscaleMode;
		}

		private void tsbTransparencyInc_Click(object sender, EventArgs e)
		{
			cDrawing1.BackgroundImageTransparency = Math.Min(0.9, (Math.Round(cDrawing1.BackgroundImageTransparency * 100) + 10) / 100);
		}

		private void tsbTransparencyDec_Click(object sender, EventArgs e)
		{
			cDrawing1.BackgroundImageTransparency = Math.Max(0, (Math.Round(cDrawing1.BackgroundImageTransparency * 100) - 10) / 100);
		}

		private void tsmiTransparencyItem_Click(object sender, EventArgs e)
		{
			cDrawing1.BackgroundImageTransparency = (double)((ToolStripMenuItem)sender).Tag / 100.0;
		}

		/// <summary>
		/// Shows the pointer's drawing coordinates with three decimals in the invariant culture;
		/// for example, 12.5 appears as "12.500".
		/// </summary>
		private void cDrawing1_MouseMove(object sender, MouseEventArgs e)
		{
			PointD cord = cDrawing1.GetDrawingLocationAtControlLocation(e.Location);

			tsslXCoordinate.Text = cord.X.ToString("0.000", CultureInfo.InvariantCulture);
			tsslYCoordinate.Text = cord.Y.ToString("0.000", CultureInfo.InvariantCulture);
		}

		private void cDrawing1_SnappingTypeChanged(object sender, EventArgs e)
		{
			// Keeps the status-bar checkboxes right when the canvas changes its snapping mode
			// itself, for example in StartTool.
			__SyncSnappingCheckBoxes();
		}

		/// <summary>
		/// Ticks the drop-down entry whose Tag equals the running tool's type. The cast assumes
		/// every entry is a ToolStripMenuItem.
		/// </summary>
		private void __SyncSelectedTool(ToolStripMenuItem rootItem)
		{
			foreach(ToolStripMenuItem item in rootItem.DropDownItems)
			{
				item.Checked = cDrawing1.Tool != null && item.Tag != null && item.Tag.Equals(cDrawing1.Tool.GetType());
			}
		}

		/// <summary>
		/// Loads drawing data into the form and canvas. The old image is disposed, the bytes are
		/// cloned, and an empty array counts as no image. Objects are swapped inside
		/// BeginUpdate/EndUpdate, and the background is re-unwrapped from the new mapping.
		/// </summary>
		private void __SetupFromProjectData(PhotoAnalyzerDrawing.ProjectData projectData)
		{
			if (projectData == null)
			{
				throw new ArgumentNullException(nameof(projectData));
			}

			mMapImage?.Dispose();
			mMapImage = null;
			mMapping = projectData.UnwrapSettings;
			mMapImageData = projectData.ImageData == null || projectData.ImageData.Length == 0 ? null : (byte[])projectData.ImageData.Clone();
			mMapImage = mMapImageData == null ? null : Utils.ImageFromBytes(mMapImageData);

			cDrawing1.BeginUpdate();
			__ClearDrawingImage();
			cDrawing1.DimensionScaleFactor = projectData.DimensionScaleFactor;
			cDrawing1.DrawingObjects.Clear();
			cDrawing1.DrawingObjects.AddRange(projectData.DrawingObjects.ToArray());

			cDrawing1.EndUpdate();
			__TryUnwrapImage();
		}


		private void __ClearDrawingImage()
		{
			// With no background image there is nothing to dispose.
			if(cDrawing1.BackgroundImage == null) return;

			cDrawing1.BackgroundImage.Dispose();
			cDrawing1.BackgroundImage = null;
		}

		/// <summary>
		/// Rebuilds the canvas background by unwrapping mMapImage with the four mapped corners.
		/// With no image, the background simply stays cleared.
		/// </summary>
		private void __TryUnwrapImage()
		{
			__ClearDrawingImage();
			if(mMapImage == null) return;
			try
			{
				Unwrapper unwr = new Unwrapper();
				unwr.TopLeft = mMapping.TopLeft;
				unwr.TopRight = mMapping.TopRight;
				unwr.BottomLeft = mMapping.BottomLeft;
				unwr.BottomRight = mMapping.BottomRight;
				unwr.SourceImage = mMapImage;
				unwr.AutodetectOutputImageSize();

				Bitmap outImg = unwr.Unwrap();
				// The image is placed at the destination location shifted by its height: a
				// rectangle at (10, 20) of size (100, 50) is placed at (10, 70).
				cDrawing1.BackgroundImageLocation = unwr.DestinationRectangle.Location + new PointD(0, unwr.DestinationRectangle.Size.Y);
				cDrawing1.BackgroundImageSize = unwr.DestinationRectangle.Size;
				cDrawing1.BackgroundImage = outImg;
			}
			catch(Exception ex)
			{
				// Unwrap errors are shown to the user; the background stays empty and the drawing
				// is otherwise unaffected.
				MessageBox.Show(ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Collects the canvas objects, the unwrap mapping, the scale factor and a clone of the
		/// image bytes. Save, upload and the undo snapshots all use this.
		/// </summary>
		private PhotoAnalyzerDrawing.ProjectData __BuildProjectData()
		{
			PhotoAnalyzerDrawing.ProjectData result = new PhotoAnalyzerDrawing.ProjectData()
			{
				// block main project data
				ImageData = mMapImageData	== null ? null : (byte[])mMapImageData.Clone(),

			};
			
			result.DrawingObjects.AddRange(cDrawing1.DrawingObjects); // block
			result.UnwrapSettings = mMapping;
			result.DimensionScaleFactor = cDrawing1.DimensionScaleFactor;
			return result;
		}

		private void tsmiTool_DropDownOpening(object sender, EventArgs e)
		{
			__SyncSelectedTool(tsmiTool);
		}

		/// <summary>
		/// The property grid gets the selected objects first, then the selected control points. The
		/// entity viewer shows the entity of a block only if a block comes first in that array.
		/// </summary>
		private void cDrawing1_SelectionChanged(object sender, EventArgs e)
		{
			cDrawingObject[] objs = cDrawing1.GetSelectedDrawingObjects();
			cDrawingControlPoint[] pts = cDrawing1.GetSelectedControlPoints();

			object[] selected = new object[objs.Length + pts.Length];
			int i = 0;
			foreach(cDrawingObject o in objs)
			{
				selected[i] = o;
				++i;
			}

			foreach(cDrawingControlPoint p in pts)
			{
				selected[i] = p;
				++i;
			}

			// A null selection clears the grid when nothing is selected.
			propertyGrid1.SelectedObjects = (selected.Length == 0) ? null : selected;

			if (selected.Length != 0 && selected[0] is cDrawingBlock)
			{
                // << MFC.Entity viewer >>
                CALLEREX.Entity cEntity = (selected[0] as cDrawingBlock).Entity;
                EntityViewer.Object = selected.Length == 0 ? null : cEntity != null ? cEntity : null;
			}
			else
			{
                EntityViewer.Object = null;
			}
		}

        #endregion

        /// <summary>
        /// Looks for the last-profile file beside the executable. If it is missing or fails to
        /// load, the default stays a new, empty ProfileDescription.
        /// </summary>
        private void TryLoadLastProfileDescription()
        {
            String lastprofpath = Path.GetDirectoryName(Application.ExecutablePath) + "\\" + Constants.LastProfileDescriptionFile;

            mDefaultProfile = new CALLEREX.Description.ProfileDescription();
			if (File.Exists(lastprofpath))
            {
                using (var sr = new StreamReader(lastprofpath))
                {
                    try
                    {
                        CALLEREX.Description.ProfileDescription profile = MfcProfileSaverLoader.LoadFromStream(sr.BaseStream);
						mDefaultProfile = profile;
						// A loaded profile is also put into the running logic and the palette is
						// rebuilt, so the startup project offers its entity types.
						mLogic.ProfileDescription = profile;
						ReinitLogic();
					}
					catch
					{
                        return;
					}
                }
            }
        }
        #region << Control Events >>

        /// <summary>
        /// If stored connection settings are unusable, a default list with one IP is created and
        /// written back. The combo box is then filled, window and panel settings are restored, and
        /// the output pane is shown or hidden.
        /// </summary>
        private void fMain_Load(object sender, EventArgs e)
        {
            if (!__TryLoadConnectionSettings())
            {
                MessageBox.Show(Constants.Messages.SettingsLoadingError, "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                __CreateDefaultConnectionSettings();
                __SaveConnectionSettings();
            }

            __ApplyConnectionSettings();

            __LoadSettings();

            if (mOutputVisible) __ShowOutput();
            else __HideOutput();

            // The designer already wires this header's Click to un-collapse the output; this adds
            // a second handler that also moves focus there.
            panelOutputHeader.Click += __OutputFocusEnter;
            // Any drag of the splitter counts as un-collapsing the output.
            centralSplitContainer.SplitterMoving += centralSplitContainer_SplitterMoving;

            this.Focus();
        }
        
        /// <summary>
        /// Returns false when the file is missing, unreadable, of the wrong type, or left with no
        /// valid address. Duplicates and invalid addresses are dropped, so a stored list [a, a, x]
        /// with x invalid becomes [a].
        /// </summary>
        private bool __TryLoadConnectionSettings()
		{
			if(!File.Exists(Constants.ConnectionSettingsFilename))
			{
				return false;
			}

			// << try to deserialize >>
			object readable = null;
			try
			{
				readable = PhotoAnalyzerDrawing.Xml.Serialization.DeserializeObject(XElement.Load(Constants.ConnectionSettingsFilename));
			}
			catch
			{
				return false;
			}

			if(!(readable is TemporaryDeviceConnectSettings))
			{
				return false;
			}

			// << take settings and filter it >>
			TemporaryDeviceConnectSettings result = new TemporaryDeviceConnectSettings();
			foreach(IpAddress ip in ((TemporaryDeviceConnectSettings)readable).LastIpAddresses)
			{
				if(result.Contains(ip.Address)) continue;
				if(!MfcInterconnector.IsIpValid(ip.Address)) continue;

				result.LastIpAddresses.Add(ip);
			}

			if(result.LastIpAddresses.Count == 0)
			{
				return false;
			}

			// << use >>
			mConnectionSettings = result;

			return true;
		}

		private void __CreateDefaultConnectionSettings()
		{
			mConnectionSettings = new TemporaryDeviceConnectSettings();
			mConnectionSettings.LastIpAddresses.Add(new IpAddress(Constants.DefaultIpAdress));
		}

		private void __SaveConnectionSettings()
		{
			try
			{
				// Write errors are ignored; the in-memory list stays in use either way.
				PhotoAnalyzerDrawing.Xml.Serialization.SerializeObject(mConnectionSettings).Save(Constants.ConnectionSettingsFilename);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Refills the IP combo from mConnectionSettings. The last used IP is reselected if it is
		/// still in the list; otherwise the first entry is selected and, if valid, stored as the
		/// new last IP.
		/// </summary>
		private void __ApplyConnectionSettings()
		{
			{
				tscDeviceIP.BeginUpdate();
				tscDeviceIP.Items.Clear();
				foreach(IpAddress addr in mConnectionSettings.LastIpAddresses)
				{
					tscDeviceIP.Items.Add(addr.Address);
				}
				tscDeviceIP.EndUpdate();

				// << restore last IP >
				if(tscDeviceIP.Items.Contains(Properties.Settings.Default.LastDeviceIP))
				{
					tscDeviceIP.Text = Properties.Settings.Default.LastDeviceIP;
					return;
				}
				else if(tscDeviceIP.Items.Count > 0)
				{
					tscDeviceIP.SelectedIndex = 0;
				}

                if (MfcInterconnector.IsIpValid(tscDeviceIP.Text))
                    Properties.Settings.Default.LastDeviceIP = tscDeviceIP.Text;
			}
		}

		private void tscDeviceIP_SelectedIndexChanged(object sender, EventArgs e)
		{
			ToolStripComboBox cmb = (ToolStripComboBox)sender;
			// Only valid addresses that differ from the stored one are remembered.
			if(MfcInterconnector.IsIpValid(cmb.Text) && cmb.Text != Properties.Settings.Default.LastDeviceIP)
			{
				Properties.Settings.Default.LastDeviceIP = cmb.Text;
			}
		}

		/// <summary>
		/// Toggles auto-hide. The pin icon means the pane stays open at its remembered height; the
		/// unpin icon means it collapses to its header and reopens on output or on a header click.
		/// </summary>
		private void btnOutputCollapse_Click(object sender, EventArgs e)
		{
			if(mOutputAutoHide)
			{
				mOutputAutoHide = false;
				btnOutputCollapse.Image = pics.pin;
				__UncollapseOutput();
			}
			else
			{
				mOutputAutoHide = true;
				btnOutputCollapse.Image = pics.unpin;
				__CollapseOutput();
			}
		}

		/// <summary>
		/// Hides the whole pane and records that, so the choice is saved on close. Callers update
		/// the View menu check.
		/// </summary>
		private void __CloseOutput()
		{
			centralSplitContainer.Panel2Collapsed = true;
			mOutputVisible = false;
		}

		private void __OutputFocusEnter(object sender, EventArgs e)
		{
			centralSplitContainer.Panel2.Focus();
		}

		/// <summary>
		/// This method must turn output behavior to HIDE mode if CollapseOutputButton is checked and vice versa
		/// </summary>
		private void __OutputFocusLeave(object sender, EventArgs e)
		{
			// Called when the canvas is clicked. It collapses the pane only in auto-hide mode, and
			// __CollapseOutput itself ignores a pane already collapsed.
			if(mOutputAutoHide && !mOutputCollapsed)
			{
				__CollapseOutput();
			}
		}

		/// <summary>
		/// The output text height is what remains of the client area below the splitter distance.
		/// With the designer sizes, 862 - 2 - 24 - 25 - 22 - 22 - 583 = 184, the height of
		/// rtbOutput.
		/// </summary>
		private int __GetOutputHeight()
		{
			// IMPORTANT NOTE: STATUS BAR INFLUENCE !!!!!!!
			return ClientRectangle.Height - centralSplitContainer.SplitterWidth - menuStrip1.Height - toolStrip1.Height - statusStrip1.Height - panelOutputHeader.Height - centralSplitContainer.SplitterDistance;
		}

		private void __SetOutputHeight(int value)
		{
			try
			{
				// The inverse of __GetOutputHeight: height 184 gives distance 583, and 0 gives
				// 767, which leaves only the 22-pixel header in view. A distance the container
				// rejects is swallowed and the layout is left unchanged.
				centralSplitContainer.SplitterDistance = ClientRectangle.Height - centralSplitContainer.SplitterWidth - menuStrip1.Height - toolStrip1.Height - statusStrip1.Height - panelOutputHeader.Height - value;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Unlike __CloseOutput, this leaves mOutputVisible as it is, so the choice made in Load is
		/// not overwritten.
		/// </summary>
		private void __HideOutput()
		{
			centralSplitContainer.Panel2Collapsed = true;
		}

		/// <summary>
		/// Follows the auto-hide mode: collapsed with the unpin icon, or full height with the pin
		/// icon. The panel is then made visible either way.
		/// </summary>
		private void __ShowOutput()
		{
			if(mOutputAutoHide)
			{
				__SetUnpinImageForOutput();
				__CollapseOutput();
			}
			else
			{
				__SetPinImageForOutput();
				__UncollapseOutput();
			}

			centralSplitContainer.Panel2Collapsed = false;
		}

		private void __CollapseOutput()
		{
			if(mOutputCollapsed) return;

			// The current height is stored before shrinking to 0, so __UncollapseOutput can bring
			// it back.
			mOutputHeight = __GetOutputHeight();
			__SetOutputHeight(0);
			mOutputCollapsed = true;
		}

		private void __UncollapseOutput()
		{
			__SetOutputHeight(mOutputHeight);
			mOutputCollapsed = false;
		}

		/// <summary>
		/// With unsaved changes, the user is asked whether to save. Close is cancelled on Cancel or
		/// on a failed save. Settings are written in every case, even when the close is cancelled.
		/// </summary>
		private void fMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			if(mPrjDescr.UnsavedChanges)
			{
				bool close = __CloseProjectWithConfirmation(false);
				e.Cancel = !close;
			}

			__UpdateSettings();
			__SaveSettings();
		}

		private void cDrawing1_Click(object sender, EventArgs e)
		{
			__OutputFocusLeave(sender, e);
		}

		private void panelOutputHeader_Click(object sender, EventArgs e)
		{
			__UncollapseOutput();
		}

		private void btnOutputClose_Click(object sender, EventArgs e)
		{
			__CloseOutput();
			tsmiOutput.Checked = false;
		}

		private void tsbGrid_Click(object sender, EventArgs e)
		{
			__SetGridVisible(!mGridVisible);
		}

		private void tsbSnapToGrid_Click(object sender, EventArgs e)
		{
			__SetSnapToGrid(!mSnapToGridEn);
		}

		private void tsbArrangeBlocksOnGrid_Click(object sender, EventArgs e)
		{
			cDrawing1.ArrangeBlocksOnGrid();
		}

		private void tsmiNew_Click(object sender, EventArgs e)
		{
			// The user is asked only when there are unsaved changes.
			__ClearEntityViewer();
            __CreateNewProjectWithConfirmation(false);
		}

		private void tsmiOpen_Click(object sender, EventArgs e)
		{
			__ClearEntityViewer();

			// Confirmation already replaces the project with a new empty one, so cancelling the
			// file dialog below leaves that empty project open.
			bool close = __CloseProjectWithConfirmation(false);
			if(!close) return;
			MfcOpenFileDialog ofDialog = new MfcOpenFileDialog();
			

			if(ofDialog.ShowDialog() == DialogResult.OK)
			{
				__LoadProjectWithName(ofDialog.FileName, ofDialog.FileType);
			}
		}

		private void tsmiSave_Click(object sender, EventArgs e)
		{
			__ClearEntityViewer();
			__SaveProject();
		}

		private void tsmiSaveAs_Click(object sender, EventArgs e)
		{
			__SaveProjectAs();
		}

		private void tsbToolItem_Click(object sender, EventArgs e)
		{
			// The Tag set by __AddTool holds the tool type to start.
			StartTool((Type)(((ToolStripItem)sender).Tag));
		}

		private void tsmiExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void tsmiCut_Click(object sender, EventArgs e)
		{
			// Blocks are removed only if something was copied, so a cut on an invalid project or
			// an empty selection deletes nothing.
			bool copied = __CopyDrawingBlocks();
			__UpdatePasteControlsState(copied);
			__EnableEditControlsSelectively();

			if(copied)
			{
				cDrawing1.DeleteSelected();
			}
		}

		private void tsmiCopy_Click(object sender, EventArgs e)
		{
			__UpdatePasteControlsState(__CopyDrawingBlocks());
			__EnableEditControlsSelectively();
		}

		private void tsmiPaste_Click(object sender, EventArgs e)
		{
			__PasteDrawingBlocks();
		}

		private void tsmiDelete_Click(object sender, EventArgs e)
		{
			cDrawing1.DeleteSelected();
		}

		private void tsmiSelectAll_Click(object sender, EventArgs e)
		{
			cDrawing1.SelectAll();
		}

		/// <summary>
		/// Rebuilds each selected block with a cloned entity into mCopyList, at the source
		/// location. Name, value parameters and enum indices are then copied position by position,
		/// which relies on the clone listing its properties in the source's order. Returns false,
		/// and writes to the output, when the project does not round-trip.
		/// </summary>
		private bool __CopyDrawingBlocks()
		{
			if (!__IsProjectValid())
			{
				__AppendTextToOutput(Constants.Messages.UnableCopyToClipboard + System.Environment.NewLine);
				return false;
			}
			mCopyList.Clear();
			foreach(cDrawingObject o in cDrawing1.GetSelectedDrawingBlocks())
			{
				if(o is cDrawingBlock)
				{
					cDrawingBlock b = o as cDrawingBlock;
					cDrawingBlock brec = new cDrawingBlock(cDrawing1);
					brec.Size = b.Size;
					brec.Entity = cDrawing1.Logic.CloneEntity(b.Entity);
                    // << sync names from source entity >>
					brec.Entity["Name"].Parameter = b.Entity["Name"].Parameter;
					for(int i = 0; i < brec.Entity.Properties.Count; ++i)
					{
						CALLEREX.EntityPropertyBase pr = brec.Entity.Properties[i];
						if (pr.Description is CALLEREX.Description.ValuePropertyDescription)
						{
							pr.Parameter = b.Entity.Properties[i].Parameter;

						}
						if (pr.Description is CALLEREX.Description.EnumPropertyDescription)
						{
							(pr as CALLEREX.EnumProperty).Index = (b.Entity.Properties[i] as CALLEREX.EnumProperty).Index;
						}

					}

					brec.Location = b.Location;

					mCopyList.Add(brec);
				}
			}
			// A fresh copy starts its pastes again from the base offset.
			mLocationOffsetForCopy = Constants.LocationOffsetForCopy;
			return mCopyList.Count > 0;
		}

		/// <summary>
		/// Adds new blocks from mCopyList to the canvas and the logic, then makes them the
		/// selection. The snapshot is taken before any block is added, so one Undo removes the
		/// whole paste.
		/// </summary>
		private void __PasteDrawingBlocks()
		{
			if(mCopyList.Count == 0) return;

			__OnBeforeProjectDataChanged();
			List<cDrawingObject> outObjs = new List<cDrawingObject>();
			foreach(cDrawingBlock b in mCopyList)
			{
				cDrawingBlock brec = new cDrawingBlock(cDrawing1);
				brec.Size = b.Size;
				brec.Entity = cDrawing1.Logic.CloneEntity(b.Entity);
				// Every pasted block gets a fresh entity id, so pasting the same copy twice never
				// creates duplicate ids.
				brec.Entity.Id = cDrawing1.Logic.AcquireNewEntityId();
				brec.EntityId = brec.Entity.Id;
                // << sync names from source entity >>
				brec.Entity["Name"].Parameter = b.Entity["Name"].Parameter + " (copy)";
				for(int i = 0; i < brec.Entity.Properties.Count; ++i)
				{
					CALLEREX.EntityPropertyBase pr = brec.Entity.Properties[i];
					if (pr.Description is CALLEREX.Description.ValuePropertyDescription)
					{
						pr.Parameter = b.Entity.Properties[i].Parameter;

                    }
					if (pr.Description is CALLEREX.Description.EnumPropertyDescription)
					{
						(pr as CALLEREX.EnumProperty).Index = (b.Entity.Properties[i] as CALLEREX.EnumProperty).Index;
					}

				}

				// X grows and Y shrinks by the offset. With a base offset of (10, 10), the first
				// paste moves blocks by (+10, -10) and the next by (+20, -20).
				brec.Location = new PointD(b.Location.X + mLocationOffsetForCopy.X, b.Location.Y - mLocationOffsetForCopy.Y);
				
				cDrawing1.DrawingObjects.Add(brec);
				cDrawing1.Logic.AddEntity(brec.Entity);

				outObjs.Add(brec);
			}

			if(outObjs.Count > 0)
			{
				// Resolves each new block's Entity by the id set above, which succeeds because
				// that entity was just added to the logic.
				__RestoreReferencesForDrawingObjects(outObjs, cDrawing1.Logic);
				mLocationOffsetForCopy = new PointD(mLocationOffsetForCopy.X + Constants.LocationOffsetForCopy.X, mLocationOffsetForCopy.Y + Constants.LocationOffsetForCopy.Y);
			}

			cDrawing1.ClearSelection();
			// Old selection marks and control points are cleared before the pasted blocks become
			// the selection.
			cDrawing1.RemoveActiveControlPoints(cDrawing1.DrawingObjects);
			foreach(cDrawingObject o in outObjs)
			{
				o.Selected = true;
				cDrawing1.AddActiveControlPoints(o.GetControlPoints());
			}
		}

		private void tsmiOutput_Click(object sender, EventArgs e)
		{
			// CheckOnClick has already flipped Checked before this runs, so the check reflects the
			// new wish.
			if(!tsmiOutput.Checked)
			{
				__CloseOutput();
			}
			else
			{
				mOutputVisible = true;
				__ShowOutput();
			}
		}

		private void tsmiZoomAll_Click(object sender, EventArgs e)
		{
			cDrawing1.ZoomToAll();
		}

		private void tsmiZoom100_Click(object sender, EventArgs e)
		{
			cDrawing1.Zoom_x100();
		}

		private void tsmiZoomIn_Click(object sender, EventArgs e)
		{
			cDrawing1.ZoomIn();
		}

		private void tsmiZoomOut_Click(object sender, EventArgs e)
		{
			cDrawing1.ZoomOut();
		}

		private void tsmiTemporaryToolItem_Click(object sender, EventArgs e)
		{
			// The item's Tag names the temporary tool, here the zoom rectangle.
			StartTemporaryTool((Type)(((ToolStripItem)sender).Tag));
		}

		private void tsmiSettings_Click(object sender, EventArgs e)
		{
			// An invalid IP is reported twice: once in the output by __CheckIpVerbose and once in
			// a message box.
			if(!__CheckIpVerbose(tscDeviceIP.Text))
			{
				MessageBox.Show(MfcInterconnector.Messages.InvalidIP, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			using(DeviceSettingsDialog dlg = new DeviceSettingsDialog(tscDeviceIP.Items.Cast<string>().ToArray(),
																	  tscDeviceIP.Items.IndexOf(tscDeviceIP.Text),
																	  Properties.Settings.Default.DeviceTcpPort,
																	  Properties.Settings.Default.DeviceRequestTimeout))
			{
				// Port and timeout are read back whether the dialog was confirmed or not.
				dlg.ShowDialog();
				Properties.Settings.Default.DeviceTcpPort = dlg.TcpPort;
				Properties.Settings.Default.DeviceRequestTimeout = dlg.DeviceRequestTimeout;
			}
		}

		private void tsmiDownloadScheme_Click(object sender, EventArgs e)
		{
			// The current project is closed first, with the save prompt, because the downloaded
			// project replaces it.
			if(!__CloseProjectWithConfirmation(false)) return;

			if(!__CheckIpVerbose(tscDeviceIP.Text))
			{
				MessageBox.Show(MfcInterconnector.Messages.InvalidIP, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			// The device controls stay disabled and the wait cursor stays up until
			// onTransactionEvent reports the result.
			__SetConnectionControlsEnable(false);
			Cursor = Cursors.WaitCursor;

			MfcInterconnector.Instance().DownloadProject(tscDeviceIP.Text,
														Properties.Settings.Default.DeviceTcpPort);
		}

		private void tsmiUploadScheme_Click(object sender, EventArgs e)
		{
			if (!__IsProjectValid())
			{
				__AppendTextToOutput(Constants.Messages.UnableUploadDueToSchemeError + System.Environment.NewLine);
				MessageBox.Show(Constants.Messages.UnableUploadDueToSchemeError, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			if(!__CheckIpVerbose(tscDeviceIP.Text))
			{
				MessageBox.Show(MfcInterconnector.Messages.InvalidIP, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			__SetConnectionControlsEnable(false);
			Cursor = Cursors.WaitCursor;

			// << upload >>
			List<SfsFile> uploadingProjectFiles = new List<SfsFile>();
			// The project is serialized into SfsFile entries for the device. A profile-version
			// mismatch comes back as a transaction result that onTransactionEvent handles.
			ProjectSaveLoad.SaveProjectToString(mPrjDescr.Name,
												 mLogic,
												 __BuildProjectData(),
												 uploadingProjectFiles,
												 true);

			MfcInterconnector.Instance().UploadProject(MfcInterconnector.UploadType.WithVersionCheck,
													  tscDeviceIP.Text,
													  Properties.Settings.Default.DeviceTcpPort,
													  mLogic,
													  uploadingProjectFiles);
		}

		private void tsmiRemoveScheme_Click(object sender, EventArgs e)
		{
			if(!__CheckIpVerbose(tscDeviceIP.Text))
			{
				MessageBox.Show(MfcInterconnector.Messages.InvalidIP, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			__SetConnectionControlsEnable(false);
			Cursor = Cursors.WaitCursor;

			MfcInterconnector.Instance().RemoveProject(tscDeviceIP.Text,
													  Properties.Settings.Default.DeviceTcpPort);
		}

		private void tsmiGetVersion_Click(object sender, EventArgs e)
		{
			if(!__CheckIpVerbose(tscDeviceIP.Text))
			{
				MessageBox.Show(MfcInterconnector.Messages.InvalidIP, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			__SetConnectionControlsEnable(false);
			Cursor = Cursors.WaitCursor;

			MfcInterconnector.Instance().GetVersion(tscDeviceIP.Text,
												   Properties.Settings.Default.DeviceTcpPort);
		}

		private void tsmiReboot_Click(object sender, EventArgs e)
		{
			if(!__CheckIpVerbose(tscDeviceIP.Text))
			{
				MessageBox.Show(MfcInterconnector.Messages.InvalidIP, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			__SetConnectionControlsEnable(false);
			Cursor = Cursors.WaitCursor;

			MfcInterconnector.Instance().Reboot(tscDeviceIP.Text,
												   Properties.Settings.Default.DeviceTcpPort);
		}

		private void tsmiFirmwareUpdate_Click(object sender, EventArgs e)
		{
			if(__CheckIpVerbose(tscDeviceIP.Text))
			{
				using(FirmwareUpdateDialog dlg = new FirmwareUpdateDialog(tscDeviceIP.Items.Cast<string>().ToArray(),
																		  tscDeviceIP.Items.IndexOf(tscDeviceIP.Text),
																		  Properties.Settings.Default.DeviceTcpPort))
				{
					dlg.ShowDialog();
				}
			}
			else
			{
				MessageBox.Show(MfcInterconnector.Messages.InvalidIP, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void tsmiClearDeviceIpList_Click(object sender, EventArgs e)
		{
			// Only an explicit Yes clears the list. The list is reset to the single default IP,
			// saved, and shown in the combo.
			if(MessageBox.Show(Constants.Confirmations.ClearDeviceIpList, Constants.AppName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes) return;

			__CreateDefaultConnectionSettings();
			__SaveConnectionSettings();
			__ApplyConnectionSettings();
		}

		private void tsmiAbout_Click(object sender, EventArgs e)
		{
			using(AboutBox dlg = new AboutBox())
			{
				dlg.ShowDialog();
			}
		}

		private void tsmiSysLogEnabled_Click(object sender, EventArgs e)
		{
			// Toggles logging and mirrors the new state in the menu check; the state is saved with
			// the other settings on close.
			Logger.Instance().Enabled = !Logger.Instance().Enabled;
			tsmiSysLogEnabled.Checked = Logger.Instance().Enabled;
		}

		private void tsmiSysLogClear_Click(object sender, EventArgs e)
		{
			Logger.Instance().ClearLog();
		}

		private void tsmiSysLogGenerateReport_Click(object sender, EventArgs e)
		{
			// An empty log produces a message instead of a report.
			if(Logger.Instance().GetLogSize() == 0)
			{
				MessageBox.Show(Constants.Messages.SystemLogEmpty, Constants.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			MfcSaveSystemLogDialog saveDlg = new MfcSaveSystemLogDialog();
			if(saveDlg.ShowDialog() == DialogResult.OK)
			{
                Cursor = Cursors.WaitCursor;
				bool success = Logger.Instance().TrySaveReport(saveDlg.FileName);
				Cursor = Cursors.Default;

				MessageBox.Show(success ? Constants.Messages.SystemLogSavedSuccessfully : Constants.Messages.FailedToSaveSystemLog,
								Constants.AppName,
								MessageBoxButtons.OK,
								MessageBoxIcon.Information);
			}
		}
		#endregion

		#region << Interconnection >>

		void onMfcMessage(MfcInterconnector.Transaction transaction, string message)
		{
			// Each device message goes to the output pane on its own line with a time stamp.
			__AppendTextToOutput(message + System.Environment.NewLine);
		}

		/// <summary>
		/// Finishes each device transaction. Successful results, including those done with errors,
		/// add the IP to the saved list. A version conflict on upload can be overridden by
		/// re-uploading without the check. A successful download is loaded as a new, unnamed
		/// project.
		/// </summary>
		void onTransactionEvent(MfcInterconnector.Transaction transaction, MfcInterconnector.TransactionArgs args)
		{
			bool success = args.Result == MfcInterconnector.Result.DoneSuccessfully || args.Result == MfcInterconnector.Result.DoneWithErrors;
			bool ipIsValid = MfcInterconnector.IsIpValid(args.IP);
			if(success && ipIsValid)
			{
				__SaveIpIfNew(args.IP);
			}
			// << if versions are conflict >>
			if (transaction == MfcInterconnector.Transaction.Upload && args.Result == MfcInterconnector.Result.VersionConflictDuringUpload)
			{
				if (MessageBox.Show("Versions conflict detected!" + System.Environment.NewLine +
					System.Environment.NewLine +
					"MFC profile version: " + args.DeviceVersion.ToString() + System.Environment.NewLine +
					"Project profile version: " + mPrjDescr.Profile.Version.ToVersion().ToString() + System.Environment.NewLine +
					System.Environment.NewLine + 
					"Do you want to continue?", "Warning", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation) == DialogResult.Yes)
				{
					List<SfsFile> uploadingProjectFiles = new List<SfsFile>();
					ProjectSaveLoad.SaveProjectToString(mPrjDescr.Name,
														mLogic,
														__BuildProjectData(),
														uploadingProjectFiles,
														true);

					// The second upload is a new transaction, so the early return keeps the
					// controls disabled until that one completes.
					MfcInterconnector.Instance().UploadProject(MfcInterconnector.UploadType.WithoutVersionCheck,
															  tscDeviceIP.Text,
															  Properties.Settings.Default.DeviceTcpPort,
															  mLogic,
															  uploadingProjectFiles);
					return;
				}
			}
			else if(transaction == MfcInterconnector.Transaction.Download && args.Result == MfcInterconnector.Result.DoneSuccessfully && !String.IsNullOrEmpty(args.ProjectFilePath))
			{
				__LoadProjectWithName(args.ProjectFilePath, args.ProjectFileType);
                // Clearing the name makes the next Save ask for a file name, and the unsaved flag
                // makes closing ask to save.
                mPrjDescr.Name = null;
                mPrjDescr.UnsavedChanges = true;
				__UpdateCaption();
				try
				{
					// The downloaded file's folder is deleted once it is loaded; failures are
					// ignored.
					Directory.Delete(Path.GetDirectoryName(args.ProjectFilePath), true);
				}
				catch{}
			}

			__SetConnectionControlsEnable(true);
			Cursor = Cursors.Default;
		}
		#endregion

		private void __ClearEntityViewer()
		{
			// Any edit in progress is ended before the viewer is emptied.
			EntityViewer.EndEditing(false);
			EntityViewer.Clear();
		}

		private void __UpdateSettings()
		{
			Properties.Settings.Default.OutputAutoHide	= mOutputAutoHide;
			Properties.Settings.Default.OutputVisible		= mOutputVisible;
			// A collapsed pane reports height 0, so the remembered height is saved instead.
			Properties.Settings.Default.OutputHeight		= mOutputCollapsed ? mOutputHeight : __GetOutputHeight();
			Properties.Settings.Default.GridVisible		= mGridVisible;
			Properties.Settings.Default.SnapToGridEn		= mSnapToGridEn;

			// A maximized window stores its restore bounds so it reopens at its normal size. A
			// minimized window updates none of the window values.
			if(WindowState == FormWindowState.Maximized)
			{
				Properties.Settings.Default.Location  = this.RestoreBounds.Location;
				Properties.Settings.Default.Size	= this.RestoreBounds.Size;
				Properties.Settings.Default.Maximized = true;
				Properties.Settings.Default.Minimized = false;
			}
			else if(WindowState == FormWindowState.Normal)
			{
				Properties.Settings.Default.Location  = this.Location;
				Properties.Settings.Default.Size      = this.Size;
				Properties.Settings.Default.Maximized = false;
				Properties.Settings.Default.Minimized = false;
			}
			Properties.Settings.Default.LeftPanelSplitterDistance = leftSplitContainer.SplitterDistance;
			Properties.Settings.Default.LeftPanelWidth = leftSplitContainer.Width;

			Properties.Settings.Default.SysLogEnabled = Logger.Instance().Enabled;
		}

		private void __LoadSettings()
		{
			// An empty Size means no window layout was saved yet, so the designer's layout is
			// kept.
			if(!Properties.Settings.Default.Size.IsEmpty)
			{
				this.Location		= Properties.Settings.Default.Location;
				this.Size			= Properties.Settings.Default.Size;
				this.WindowState	= Properties.Settings.Default.Maximized ? FormWindowState.Maximized : (Properties.Settings.Default.Minimized ? FormWindowState.Minimized : FormWindowState.Normal);
			}

			// << system log >>
			Logger.Instance().Enabled = Properties.Settings.Default.SysLogEnabled;
			tsmiSysLogEnabled.Checked = Properties.Settings.Default.SysLogEnabled;

			// << panel sizes >>
			leftSplitContainer.SplitterDistance = Properties.Settings.Default.LeftPanelSplitterDistance;
			leftSplitContainer.Width = Properties.Settings.Default.LeftPanelWidth;

			// << output height >>
			tsmiOutput.Checked = Properties.Settings.Default.OutputVisible;
			// mOutputHeight was read from the settings when the field was initialized.
			__SetOutputHeight(mOutputHeight);
		}

		private void __SaveSettings()
		{
			// << settings for next start >>
			Properties.Settings.Default.Save();
		}

		/// <summary>
		/// Adds text to the output, by default with a "[ time ] " prefix. A collapsed pane opens
		/// unless silent is set.
		/// </summary>
		private void __AppendTextToOutput(string text, bool prompt = true ,bool silent = false)
		{
			string p = prompt ? ("[ " + DateTime.Now.ToLongTimeString() + " ] ") : "";
			rtbOutput.AppendText((p + text));
			rtbOutput.ScrollToCaret();
			if(!silent && mOutputCollapsed)
			{
				__UncollapseOutput();
			}
		}

		/// <summary>
		/// Turns every device command on or off together, including the IP combo, while a
		/// transaction runs.
		/// </summary>
		private void __SetConnectionControlsEnable(bool value)
		{
			tsmiSettings.Enabled			= value;
			tsmiDownloadScheme.Enabled		= value;
			tsmiUploadScheme.Enabled		= value;
			tsmiRemoveScheme.Enabled		= value;
			tsmiGetVersion.Enabled			= value;
			tsmiReboot.Enabled				= value;
			tsmiFirmwareUpdate.Enabled		= value;

			tsbDownload.Enabled			= value;
			tsbUpload.Enabled				= value;
			tsbValidate.Enabled			= value;
			tscDeviceIP.Enabled			= value;
		}

		private bool __CheckIpVerbose(string ip)
		{
			// This checks the combo text; every caller passes that same text as ip.
			if(!MfcInterconnector.IsIpValid(tscDeviceIP.Text))
			{
				__AppendTextToOutput(MfcInterconnector.Messages.InvalidIP + System.Environment.NewLine);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Replaces everything with an empty project on the default profile: new logic, rebuilt
		/// palette, empty drawing, reset zoom and empty undo and redo history.
		/// </summary>
		private void __CreateNewProject()
		{
			mPrjDescr = ProjectDescription.Empty;
			mPrjDescr.Profile = mDefaultProfile;

			mLogic = new Logic();
			mLogic.ProfileDescription = mDefaultProfile;
			cDrawing1.Logic = mLogic;
			ReinitLogic();
			// << reset project to default >>
			__SetupFromProjectData(new ProjectData());
			cDrawing1.ZoomToAll();
			cDrawing1.Zoom_x100();


			// << clear undo/redo stack >>
			__InitUndoRedoStack();
			__UpdateUndoControlsState();
			__UpdateRedoControlsState();
			__EnableEditControlsSelectively();

			__UpdateCaption();
		}

		private bool __CreateNewProjectWithConfirmation(bool confirmAlways)
		{
            // The single | evaluates both operands. A Yes whose save fails or whose Save As is
            // cancelled aborts, and No discards the changes.
            if (confirmAlways | mPrjDescr.UnsavedChanges)
			{
				DialogResult result = MessageBox.Show(Constants.Confirmations.SaveChanges,
													  Constants.AppName,
													  MessageBoxButtons.YesNoCancel,
													  MessageBoxIcon.Question);
				if(result == DialogResult.Cancel)
				{
					return false;
				}
				else if(result == DialogResult.Yes)
				{
					if(!__SaveProject()) return false;
				}
			}

			__CreateNewProject();

			return true;
		}

		private bool __CloseProjectWithConfirmation(bool confirmAlways)
		{
			// Closing a project means replacing it with a new empty one.
			return __CreateNewProjectWithConfirmation(confirmAlways);
		}

		private bool __SaveProjectAs()
		{
			MfcSaveFileDialog saveDlg = new MfcSaveFileDialog();
			if(saveDlg.ShowDialog() == DialogResult.OK)
			{
				return __SaveProjectWithName(saveDlg.FileName, saveDlg.FileType);
			}

			return false;
		}

		private bool __SaveProject()
		{
			// A project without a name goes through Save As.
			if(mPrjDescr.Name == null)
			{
				return __SaveProjectAs();
			}
			else
			{
				return __SaveProjectWithName(mPrjDescr.Name, mPrjDescr.FileType);
			}
		}

		/// <summary>
		/// Adds the IP to the combo and to the stored list only if it is missing; the settings file
		/// is written only when the stored list grows.
		/// </summary>
		private void __SaveIpIfNew(string ip)
		{
			if(!tscDeviceIP.Items.Contains(ip))
			{
				tscDeviceIP.Items.Add(ip);
			}

			if(!mConnectionSettings.Contains(ip))
			{
				mConnectionSettings.LastIpAddresses.Add(new IpAddress(ip));
				__SaveConnectionSettings();
			}
		}

		private void __SetGridVisible(bool value)
		{
			// The field, both check marks and the canvas are set together so they never disagree.
			mGridVisible = value;
			tsmiGrid.Checked = value;
			tsbGrid.Checked = value;
			cDrawing1.ShowGrid(value);
		}

		private void __SetSnapToGrid(bool value)
		{
			mSnapToGridEn = value;
			tsbSnapToGrid.Checked = value;
			cDrawing1.SnapToGrid(value);
		}

		private void __SetPinImageForOutput()
		{
			btnOutputCollapse.Image = pics.pin;
		}

		private void __SetUnpinImageForOutput()
		{
			btnOutputCollapse.Image = pics.unpin;
		}

		/// <summary>
		/// Captures profile, drawing data and logic as XML into a memento. Any serializer failure
		/// returns false with a null state.
		/// </summary>
		private bool __TrySaveProjectState(out ProjectMemento state)
		{
			state = null;
			try
			{
				XElement profile_xml    = CALLEREX.Serialization.Serializer.SerializeObject(this.mLogic.ProfileDescription);
				XElement project_xml    = CALLEREX.Serialization.Serializer.SerializeObject(__BuildProjectData());
				XmlDocument logic_xml   = MfcProfileSaverLoader.SaveLogicToXml(mLogic);

				state = new ProjectMemento(profile_xml, project_xml, logic_xml);
				return true;
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Rewires objects after deserialization or paste. Lines find their link by LinkId and both
		/// endpoints point back to the line; blocks find their entity by EntityId.
		/// </summary>
		private void __RestoreReferencesForDrawingObjects(List<cDrawingObject> drawingObjects, Logic logic)
		{
			if(drawingObjects == null || logic == null) return;

			foreach(cDrawingObject o in drawingObjects)
			{
				if(o is cDrawingLineForBlock)
				{
					cDrawingLineForBlock line = o as cDrawingLineForBlock;
					line.Link = logic.Link(line.LinkId);
					line.From.Line = line;
					line.To.Line = line;
				}

				if(o is cDrawingBlock)
				{
					cDrawingBlock block = o as cDrawingBlock;
					block.Entity = logic.Entity(block.EntityId);
				}
			}
		}
        
		/// <summary>
		/// Rebuilds logic and drawing from a snapshot, resolving references before the new logic is
		/// installed. The project is marked unsaved even if the restore fails, and a failure leaves
		/// the current logic in place.
		/// </summary>
		private bool __TryRestoreProjectState(ProjectMemento state)
		{
			if(state == null || state.IsEmpty()) return false;

            mPrjDescr.UnsavedChanges = true;

			try
			{

				CALLEREX.Description.ProfileDescription profile						= (CALLEREX.Description.ProfileDescription)CALLEREX.Serialization.Serializer.DeserializeObject(state.Profile, new CALLEREX.Serialization.SerializerDependecyResolver());
				PhotoAnalyzerDrawing.ProjectData prjData	= (PhotoAnalyzerDrawing.ProjectData)CALLEREX.Serialization.Serializer.DeserializeObject(state.ProjectData, new CALLEREX.Serialization.SerializerDependecyResolver());
				// The logic is rebuilt against the deserialized profile, so entities use the
				// profile stored in the snapshot.
				Logic logic											= MfcProfileSaverLoader.GetLogicFromXmlByProfile(state.Logic, profile);

				__RestoreReferencesForDrawingObjects(prjData.DrawingObjects, logic);

				mLogic = logic;
				cDrawing1.Logic = mLogic;
				__SetupFromProjectData(prjData);
				return true;
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// The toolbar has no cut or delete buttons, so only four of the six states reach it.
		/// </summary>
		private void __EnableEditControls(bool undoEnabled, bool redoEnabled, bool cutEnabled, bool copyEnabled, bool pasteEnabled, bool deleteEnabled)
		{
			tsmiUndo.Enabled	= undoEnabled;
			tsmiRedo.Enabled	= redoEnabled;
			tsmiCut.Enabled		= cutEnabled;
			tsmiCopy.Enabled	= copyEnabled;
			tsmiPaste.Enabled	= pasteEnabled;
			tsmiDelete.Enabled	= deleteEnabled;
			
			tsbUndo.Enabled		= undoEnabled;
			tsbRedo.Enabled		= redoEnabled;
			tsbCopy.Enabled		= copyEnabled;
			tsbPaste.Enabled	= pasteEnabled;
		}

		private void __EnableEditControlsSelectively()
		{
			// While block-connect is active the edit controls stay disabled, whatever the stored
			// state says.
			if(mBlockConnectToolSelected) return;
			__EnableEditControls(mEditControlsState.UndoEnabled, mEditControlsState.RedoEnabled, mEditControlsState.CutEnabled, mEditControlsState.CopyEnabled, mEditControlsState.PasteEnabled, mEditControlsState.DeleteEnabled);
		}

		private void __DisableAllEditControls()
		{
			__EnableEditControls(false, false, false, false, false, false);
		}

		private void __EnableFileControls(bool newEnabled, bool openEnabled, bool saveEnabled, bool saveAsEnabled)
		{
			tsmiNew.Enabled		= newEnabled;
			tsmiOpen.Enabled	= openEnabled;
			tsmiSave.Enabled	= saveEnabled;
			tsmiSaveAs.Enabled	= saveAsEnabled;

			tsbNew.Enabled		= newEnabled;
			tsbOpen.Enabled		= openEnabled;
			tsbSave.Enabled		= saveEnabled;
		}

		private void __EnableTransferControls(bool downloadEnabled, bool uploadEnabled)
		{
			tsmiDownloadScheme.Enabled	= downloadEnabled;
			tsmiUploadScheme.Enabled	= uploadEnabled;

			tsbDownload.Enabled			= downloadEnabled;
			tsbUpload.Enabled			= uploadEnabled;
		}

		/// <summary>
		/// Reacts only when a tool becomes checked; the uncheck that precedes it is ignored. The
		/// pointer restores the edit, file and transfer controls. Block-connect disables all three
		/// groups until the pointer returns.
		/// </summary>
		private void __OnDrawingToolsChanged(object sender, EventArgs e)
		{
			if(sender == tsbPointer && tsbPointer.Checked)
			{
				mBlockConnectToolSelected = false;
				__EnableEditControlsSelectively();
				__EnableFileControls(true, true, true, true);
				__EnableTransferControls(true, true);
			}

			if(sender == tsbBlockConnect && tsbBlockConnect.Checked)
			{
				mBlockConnectToolSelected = true;
				__DisableAllEditControls();
				__EnableFileControls(false, false, false, false);
				__EnableTransferControls(false, false);
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// While block-connect is active, no shortcut is handled here.
			if(mBlockConnectToolSelected) return false;
            // The menu items show shortcuts only as text, so this switch is what actually runs
            // them. Returning false afterwards lets the key travel on to the focused control.
            switch (keyData)
			{
				// << main form shortcuts >>
				case Keys.Control | Keys.Z:
					tsmiUndo_Click(null, null);
					break;
				case Keys.Control | Keys.Y:
					tsmiRedo_Click(null, null);
					break;
				case Keys.Control | Keys.S:
					tsmiSave_Click(null, null);
					break;
				case Keys.Control | Keys.O:
					tsmiOpen_Click(null, null);
					break;
				case Keys.Control | Keys.N:
					tsmiNew_Click(null, null);
					break;
				case Keys.Control | Keys.Enter:
					tsmiZoomAll_Click(null, null);
					break;
				case Keys.Control | Keys.Add:
				case Keys.Control | Keys.Oemplus:
					tsmiZoomIn_Click(null, null);
					break;
				case Keys.Control | Keys.Subtract:
				case Keys.Control | Keys.OemMinus:
					tsmiZoomOut_Click(null, null);
					break;
				// Ctrl+8 and Ctrl with numpad multiply both start the zoom rectangle. tsmiZoomRect
				// is passed as sender so the handler finds the tool type in its Tag.
				case Keys.Control | Keys.D8:
				case Keys.Control | Keys.Multiply: // zoom hotkey
					tsmiTemporaryToolItem_Click(tsmiZoomRect, null);
					break;
			}

			// Copy, paste, cut and select-all act on blocks only while the canvas has focus, so
			// these keys in other controls leave the scheme alone.
			if(cDrawing1.Focused)
			{
				// << drawing area shortcuts >>
				switch (keyData)
				{
					case Keys.Control | Keys.C:
						tsmiCopy_Click(null, null);
						break;
					case Keys.Control | Keys.V:
						tsmiPaste_Click(null, null);
						break;
					case Keys.Control | Keys.X:
						tsmiCut_Click(null, null);
						break;
					case Keys.Control | Keys.A:
						tsmiSelectAll_Click(null, null);
						break;
				}
			}

			return false; // pass processing further.
		}

		private void menuStrip1_Click(object sender, EventArgs e)
		{
			// Opening the menu bar by clicking it returns the canvas to the pointer tool.
			StartTool(typeof(cDrawingToolPointer));
		}
		
		/// <summary>
		/// Checks that the project survives the undo round trip: it is serialized as a memento and
		/// then deserialized, with references restored on the copies rather than the live objects.
		/// Any failure in either half returns false. Each change runs this and
		/// __TrySaveProjectState, so the project is serialized twice per edit.
		/// </summary>
		private bool __IsProjectValid()
		{
			ProjectMemento state = null;
			try
			{
				XElement profile_xml    = CALLEREX.Serialization.Serializer.SerializeObject(this.mLogic.ProfileDescription);
				XElement project_xml    = CALLEREX.Serialization.Serializer.SerializeObject(__BuildProjectData());
				XmlDocument logic_xml   = MfcProfileSaverLoader.SaveLogicToXml(mLogic);

				state = new ProjectMemento(profile_xml, project_xml, logic_xml);
			}
			catch
			{
			}

			if(state == null || state.IsEmpty()) return false;

			try
			{

				CALLEREX.Description.ProfileDescription profile	= (CALLEREX.Description.ProfileDescription)CALLEREX.Serialization.Serializer.DeserializeObject(state.Profile, new CALLEREX.Serialization.SerializerDependecyResolver());
				ProjectData prjData							= (ProjectData)CALLEREX.Serialization.Serializer.DeserializeObject(state.ProjectData, new CALLEREX.Serialization.SerializerDependecyResolver());
				Logic logic									= MfcProfileSaverLoader.GetLogicFromXmlByProfile(state.Logic, profile);

                __RestoreReferencesForDrawingObjects(prjData.DrawingObjects, logic);

				return true;
			}
			catch
			{
			}

			return false;
		}

		private void menuStrip1_MenuActivate(object sender, EventArgs e)
		{
			// Opening a menu ends and clears the entity viewer, so a pending parameter edit does
			// not outlive a command that replaces the project.
			__ClearEntityViewer();
		}
	}
}
