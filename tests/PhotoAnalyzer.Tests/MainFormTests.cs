/*
 * Tests of the main editor form that call its non-public handlers and fields through reflection,
 * in the order the menus, canvas and dialogs would. Each test gets a fresh form: the constructor
 * writes the connection settings file, builds the form, injects the shipped profile, starts a new
 * project and shows the form. Dispose swaps in the empty project description before closing.
 * Helpers place palette blocks, join them with a link and answer modal dialogs from a timer. Tests
 * then check the logic model, the canvas objects and the form's state fields after each action.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CALLEREX;
using PhotoAnalyzerDrawing;
using PhotoAnalyzerDrawing.ImageUnwrap;
using Xunit;

namespace PhotoAnalyzer.Tests
{
    /// <summary>
    /// Drives fMain through its own (private) handlers, as the menus and the canvas do.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Reaches both public and non-public instance members, so every reflection helper below
        /// can find the form's handlers and fields.
        /// </summary>
        const BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        readonly fMain mForm;
        /// <summary>
        /// A fresh directory per test instance, so saved projects and reports from parallel or
        /// repeated runs never collide; Dispose deletes it recursively.
        /// </summary>
        readonly string mDir = Path.Combine(Path.GetTempPath(), "pa_tests_" + Guid.NewGuid().ToString("N"));

        public MainFormTests()
        {
            Directory.CreateDirectory(mDir);
            // fMain.Load reads the device IP list from the working directory; a valid one avoids its message box.
            File.WriteAllText(Constants.ConnectionSettingsFilename,
                "<TemporaryDeviceConnectSettings><LastIpAddresses><IpAddress><Address>127.0.0.1</Address></IpAddress></LastIpAddresses></TemporaryDeviceConnectSettings>");
            // The settings file is written before the form exists, so that it is in place when
            // Load runs on Show.
            mForm = new fMain();
            // The shipped profile, read the way fMain reads it, then File > New.
            var profile = PhotoAnalyzerDrawing.MfcProfileSaverLoader.LoadProfileFromFile(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.LastProfileDescriptionFile));
            // Injected before the new project is created, so the project starts with this
            // profile's entity types.
            Set("mDefaultProfile", profile);
            Call("__CreateNewProject");
            mForm.Show();
            // Pumps pending window messages so Load and the first layout finish before any test
            // acts on the form.
            Application.DoEvents();
        }

        public void Dispose()
        {
            // The form is closed on the empty project description rather than on the test's edited
            // one.
            Set("mPrjDescr", ProjectDescription.Empty);
            mForm.Close();
            mForm.Dispose();
            Directory.Delete(mDir, true);
        }

        /// <summary>
        /// Looks a method up by name alone, so a missing name gives a NullReferenceException and an
        /// overloaded one an AmbiguousMatchException; exceptions thrown inside the handler arrive
        /// wrapped in TargetInvocationException.
        /// </summary>
        object Call(string name, params object[] args) => typeof(fMain).GetMethod(name, All).Invoke(mForm, args);
        /// <summary>
        /// The cast fails with InvalidCastException if T does not match the field's runtime type.
        /// </summary>
        T Get<T>(string name) => (T)typeof(fMain).GetField(name, All).GetValue(mForm);
        void Set(string name, object value) => typeof(fMain).GetField(name, All).SetValue(mForm, value);
        /// <summary>
        /// Read anew on each access, so the values stay current after a new project or a load
        /// replaces them.
        /// </summary>
        cDrawing Drawing => Get<cDrawing>("cDrawing1");
        Logic Logic => Get<Logic>("mLogic");

        /// <summary>
        /// Reads the named pin list field of a block and returns the Point property of its first
        /// entry; a block with an empty list throws here.
        /// </summary>
        static PointD PinPoint(cDrawingBlock block, string list)
        {
            var points = (System.Collections.IList)typeof(cDrawingBlock).GetField(list, All).GetValue(block);
            return (PointD)points[0].GetType().GetProperty("Point").GetValue(points[0]);
        }

        /// <summary>Palette item -> entity tool -> click on the canvas (what the drag from the palette does).</summary>
        cDrawingBlock PlaceBlock(int paletteIndex, PointD at)
        {
            // The palette index must be stored before StartTool, so the entity tool is created for
            // that item.
            Set("CurrentToolItem", paletteIndex);
            Call("StartTool", typeof(cDrawingToolEntity));
            // The move before the press places the tool at the drop point, as a drag from the
            // palette does.
            Drawing.Tool.MouseMove(Point.Empty, at);
            Drawing.Tool.MouseDown(Point.Empty, at);
            Drawing.Refresh();
            Application.DoEvents();
            // The new block is taken as the last block in drawing order.
            return Drawing.DrawingObjects.OfType<cDrawingBlock>().Last();
        }

        /// <summary>BlockConnect tool: click on the output of one block, then on the input of the other.</summary>
        void Connect(cDrawingBlock from, cDrawingBlock to)
        {
            Call("StartTool", typeof(cDrawingToolLineForBlocks));
            // Output of the first block first, then the input of the second; this order gives a
            // link from `from` to `to`, as BlocksPlacedFromThePaletteAndConnected asserts.
            foreach (var p in new[] { PinPoint(from, "OutputsPoints"), PinPoint(to, "InputsPoints") })
            {
                Drawing.Tool.MouseMove(Point.Empty, p);
                Drawing.Tool.MouseDown(Point.Empty, p);
                Drawing.Tool.MouseUp(Point.Empty, p);
            }
            // Back to the pointer, so later canvas actions do not start further lines.
            Call("StartTool", typeof(cDrawingToolPointer));
        }

        /// <summary>Two blocks (UART Input, UART Output) joined by one link.</summary>
        (cDrawingBlock, cDrawingBlock) BuildScheme()
        {
            var a = PlaceBlock(0, new PointD(0, 0));
            // Placed 200 units to the right of the first block, so the two do not overlap and each
            // pin is free to click.
            var b = PlaceBlock(2, new PointD(200, 0));
            Connect(a, b);
            return (a, b);
        }

        /// <summary>Answers the dialogs that open next, one action each in order, from a timer that runs in their modal loops.</summary>
        void Answer(params Action<Form>[] answers)
        {
            // Answer must be called before the action that opens the dialogs, because that action
            // blocks in a modal loop; the timer ticks are dispatched inside that loop.
            var queue = new Queue<Action<Form>>(answers);
            var timer = new Timer { Interval = 100 };
            // The main form counts as answered from the start, so it is never mistaken for a
            // dialog.
            var answered = new HashSet<Form> { mForm };
            timer.Tick += (s, e) =>
            {
                // The newest visible form not yet answered is taken as the dialog that opened
                // last.
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !answered.Contains(f));
                // No new dialog yet: wait for the next tick without using up an answer.
                if (dialog == null) return;
                answered.Add(dialog);
                var answer = queue.Dequeue();
                // Disposing the timer after the last answer stops it from calling Dequeue on an
                // empty queue.
                if (queue.Count == 0) timer.Dispose();
                // later, so that a dialog which the answer opens gets its own tick
                dialog.BeginInvoke(new Action(() => answer(dialog)));
            };
            timer.Start();
        }

        /// <summary>
        /// Depth first, each control before its children, so buttons nested in panels are found
        /// too.
        /// </summary>
        static IEnumerable<Control> ControlsOf(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(ControlsOf(x)));
        /// <summary>
        /// Ampersands are removed before comparing, so a mnemonic label such as "&amp;Yes" matches
        /// "Yes"; First throws if no button matches.
        /// </summary>
        static void Press(Form dialog, string text) => ControlsOf(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();

        /// <summary>EntityParameterViewer: pick an option of an enum row and end the edit.</summary>
        void EditEnumParameter(Entity entity, int row, int option)
        {
            var viewer = Get<EntityParameterViewer>("EntityViewer");
            // Assigning the entity fills the viewer's rows from its properties.
            viewer.Object = entity;
            var combo = (ComboBox)typeof(EntityParameterViewer).GetField("ComboBoxComment", All).GetValue(viewer);
            // Viewer row `row` shows entity.Properties[row - 1]; for row 2 that is Properties[1],
            // In::Baudrate in the tests.
            var items = ((CALLEREX.Description.EnumPropertyDescription)entity.Properties[row - 1].Description).EnumType.OptionsToString();
            combo.Items.Clear();
            combo.Items.AddRange(items.ToArray());
            combo.SelectedIndex = option;
            // Calls the end-edit handler directly with subitem 1 and the chosen option's text, as
            // the list view does when an in-place edit ends.
            typeof(EntityParameterViewer).GetMethod("listViewEx1_SubItemEndEditing", All)
                .Invoke(viewer, new object[] { viewer, new SubItemEndEditingEventArgs(viewer.Items[row], 1, items[option], false) });
        }

        [Fact]
        public void BlocksPlacedFromThePaletteAndConnected()
        {
            var (a, b) = BuildScheme();

            // Entities appear in placement order, named from their descriptions.
            Assert.Equal(new[] { "UART Input", "UART Output" }, Logic.EntityCollection.Select(e => ((CALLEREX.Description.EntityDescription)e.Description).Name));
            var link = Assert.Single(Logic.LinkCollection);
            Assert.Same(a.Entity, link.FromEntity);
            Assert.Same(b.Entity, link.ToEntity);
            Assert.Single(Drawing.DrawingObjects.OfType<cDrawingLineForBlock>());
        }

        [Theory]
        [InlineData(".mfcprj", ProjectFileType.Simple)]
        [InlineData(".mfc", ProjectFileType.Zip)]
        public void ProjectSavedAndOpenedBack(string ext, ProjectFileType type)
        {
            var (a, b) = BuildScheme();
            ((EnumProperty)a.Entity["In::Baudrate"]).Index = 4;
            // a background photo with its mapping
            using (var bmp = new Bitmap(40, 30))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                // A 40x30 PNG stored as the background photo bytes.
                Set("mMapImageData", ms.ToArray());
            }
            // Maps the photo's corners onto a 200x100 drawing rectangle, with photo y running down
            // and drawing y up: pixel (0,0) goes to (0,100) and pixel (40,30) to (200,0).
            Set("mMapping", new UnwrapSettings
            {
                TopLeft = new UnwrapPoint(new PointD(0, 0), new PointD(0, 100)),
                TopRight = new UnwrapPoint(new PointD(40, 0), new PointD(200, 100)),
                BottomLeft = new UnwrapPoint(new PointD(0, 30), new PointD(0, 0)),
                BottomRight = new UnwrapPoint(new PointD(40, 30), new PointD(200, 0)),
            });
            string file = Path.Combine(mDir, "plant" + ext);

            Assert.True((bool)Call("__SaveProjectWithName", file, type));
            Assert.NotNull(Get<ProjectDescription>("mPrjDescr").Profile); // the upload's version check reads it
            // A new project first, checked empty on the next line, so what follows comes from the
            // file and not from the open scheme.
            Call("__CreateNewProject");
            Assert.Empty(Logic.EntityCollection);
            // The file type is derived from the extension, as the open dialog does.
            Call("__LoadProjectWithName", file, MfcOpenFileDialog.FileNameToFileType(file));

            Assert.Equal(file, Get<ProjectDescription>("mPrjDescr").Name);
            Assert.Equal(2, Logic.EntityCollection.Count);
            var link = Assert.Single(Logic.LinkCollection);
            var blocks = Drawing.DrawingObjects.OfType<cDrawingBlock>().ToList();
            Assert.Equal(2, blocks.Count);
            Assert.All(blocks, blk => Assert.Contains(blk.Entity, Logic.EntityCollection));
            var line = Assert.Single(Drawing.DrawingObjects.OfType<cDrawingLineForBlock>());
            // The loaded line is bound to the loaded link object itself, not to a copy.
            Assert.Same(link, line.Link);
            // Entity order survives the round trip, so entity 0 is still the UART Input with index
            // 4.
            Assert.Equal(4, ((EnumProperty)Logic.EntityCollection[0]["In::Baudrate"]).Index);
            Assert.NotNull(Drawing.BackgroundImage);
            if (type == ProjectFileType.Zip)
            {
                using (var zip = ZipFile.OpenRead(file))
                {
                    // The zip holds an entry named after the file with the .mfcprj extension.
                    Assert.Contains("plant.mfcprj", zip.Entries.Select(e => e.FullName));
                }
            }
        }

        [Fact]
        public void ParameterEditChangesTheEntityAndMarksTheProject()
        {
            var a = PlaceBlock(0, new PointD(0, 0));
            // The reset clears any earlier change mark, so the assertion below sees only the
            // parameter edit.
            Set("mPrjDescr", ProjectDescription.Empty);

            // Option 4 of the baud rate list gives 38400, as asserted below.
            EditEnumParameter(a.Entity, 2, 4); // row 2 = In::Baudrate

            Assert.Equal(38400u, a.Entity["In::Baudrate"].Parameter);
            Assert.True(Get<ProjectDescription>("mPrjDescr").UnsavedChanges);
        }

        [Fact]
        public void UndoAndRedoOfBlockPlacementAndParameterEdit()
        {
            var a = PlaceBlock(0, new PointD(0, 0));
            EditEnumParameter(a.Entity, 2, 4);

            Call("tsmiUndo_Click", null, null);
            // The first undo reverts the edit, back to the 4800 set at placement; the second
            // undoes the placement itself.
            Assert.Equal(4800u, Logic.EntityCollection.Single()["In::Baudrate"].Parameter);
            Call("tsmiUndo_Click", null, null);
            Assert.Empty(Logic.EntityCollection);
            Assert.Empty(Drawing.DrawingObjects);

            Call("tsmiRedo_Click", null, null);
            // Two redos replay placement and edit in their first order.
            Call("tsmiRedo_Click", null, null);
            Assert.Equal(38400u, Logic.EntityCollection.Single()["In::Baudrate"].Parameter);
            // The redone block and the logic share one entity instance.
            Assert.Same(Logic.EntityCollection.Single(), Drawing.DrawingObjects.OfType<cDrawingBlock>().Single().Entity);
        }

        [Fact]
        public void ZoomAndGrid()
        {
            double scale = Drawing.ScaleFactor;
            Call("tsmiZoomIn_Click", null, null);
            Assert.True(Drawing.ScaleFactor > scale);
            Call("tsmiZoomOut_Click", null, null);
            // Zoom out undoes zoom in to six decimal places.
            Assert.Equal(scale, Drawing.ScaleFactor, 6);

            bool grid = Get<bool>("mGridVisible");
            Call("tsbGrid_Click", null, null);
            Assert.Equal(!grid, Get<bool>("mGridVisible"));
            // The grid toggle updates the flag and the toolbar button together.
            Assert.Equal(!grid, Get<ToolStripButton>("tsbGrid").Checked);
            bool snap = Get<bool>("mSnapToGridEn");
            Call("tsbSnapToGrid_Click", null, null);
            Assert.Equal(!snap, Get<bool>("mSnapToGridEn"));
        }

        [Fact]
        public void SystemLogReportHoldsTheLog()
        {
            var menu = Get<ToolStripMenuItem>("tsmiSysLogEnabled");
            // The logger is a shared instance, so its state from earlier tests decides whether
            // this toggle is needed.
            if (!Logger.Instance().Enabled) Call("tsmiSysLogEnabled_Click", null, null);
            Assert.True(menu.Checked);
            Call("tsmiSysLogClear_Click", null, null);
            Logger.Instance().Write("report line 42");
            string report = Path.Combine(mDir, "report" + Constants.FileExt.SystemLog);

            Assert.True(Logger.Instance().TrySaveReport(report));

            // The saved report is GZip-compressed text.
            using (var gz = new GZipStream(File.OpenRead(report), CompressionMode.Decompress))
            using (var reader = new StreamReader(gz))
            {
                Assert.Contains("report line 42", reader.ReadToEnd());
            }
            // Toggling again turns logging off, so the test always ends with the logger disabled.
            Call("tsmiSysLogEnabled_Click", null, null);
            Assert.False(Logger.Instance().Enabled);
        }

        [Fact]
        public void PasteOffsetGrowsWithEachPasteAndResetsOnCopy()
        {
            var a = PlaceBlock(0, new PointD(0, 0));
            a.Selected = true;
            PointD step = Constants.LocationOffsetForCopy;

            Call("tsmiCopy_Click", null, null);
            Call("tsmiPaste_Click", null, null);
            Call("tsmiPaste_Click", null, null);
            // Skip(1) drops the original block, which comes first in drawing order.
            var pasted = Drawing.DrawingObjects.OfType<cDrawingBlock>().Skip(1).Select(b => b.Location).ToList();

            // Each paste moves one more step right and one step down: with step (s, t) the pastes
            // land at (x+s, y−t) and (x+2s, y−2t).
            Assert.Equal(new PointD(a.Location.X + step.X, a.Location.Y - step.Y), pasted[0]);
            Assert.Equal(new PointD(a.Location.X + 2 * step.X, a.Location.Y - 2 * step.Y), pasted[1]);
            // Each paste gives its entity a new Id.
            Assert.Equal(3, Logic.EntityCollection.Select(e => e.Id).Distinct().Count());
            Call("tsmiCopy_Click", null, null);
            // A new copy resets the accumulated offset to one step.
            Assert.Equal(step, Get<PointD>("mLocationOffsetForCopy"));
        }

        [Fact]
        public void EditThatLeavesTheProjectInvalidIsUndone()
        {
            var a = PlaceBlock(0, new PointD(0, 0));
            string name = (string)a.Entity.Name.Parameter;

            // Before and after events bracket the change, as the canvas raises them around an
            // edit.
            Drawing.EmitBeforeDataChangedEvent();
            Logic.EntityCollection[0].Name.Parameter = null; // the scheme can no longer be written
            Drawing.EmitAfterDataChangedEvent();

            // The form reverts the edit that leaves a nameless entity, and the redo stack stays
            // empty.
            Assert.Equal(name, Logic.EntityCollection.Single().Name.Parameter);
            Assert.Empty(Get<System.Collections.ICollection>("mRedoStack"));
        }

        [Theory]
        [InlineData(3, new[] { 1, 2, 3, 4 }, new[] { 4, 3, 2 })]
        [InlineData(0, new[] { 1, 2 }, new int[0])]
        public void UndoStackKeepsOnlyTheNewestEntries(int capacity, int[] pushed, int[] popped)
        {
            // The nested generic type is found by its arity-suffixed name.
            var type = typeof(fMain).GetNestedType("RestrictedStack`1", BindingFlags.NonPublic).MakeGenericType(typeof(int));
            var stack = Activator.CreateInstance(type, capacity);
            // Capacity 3 with pushes 1 to 4 keeps only 2, 3 and 4, popped newest first; capacity 0
            // keeps nothing.
            foreach (int v in pushed) type.GetMethod("Push").Invoke(stack, new object[] { v });

            Assert.Equal(popped.Length, (int)type.GetProperty("Count").GetValue(stack));
            Assert.Equal(popped, popped.Select(_ => (int)type.GetMethod("Pop").Invoke(stack, null)).ToArray());
        }

        [Fact]
        public void SaveThatFailsBeforeNewKeepsTheProjectUnsaved()
        {
            BuildScheme();
            string file = Path.Combine(mDir, "plant" + Constants.FileExt.ProjectZip);
            // The open handle with FileShare.None makes the save's write fail while the dialogs
            // run.
            using (new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.None)) // the save can't write it
            {
                Answer(d => Press(d, "Yes"),
                       d =>
                       {
                           // The file name box is the plain ComboBox with empty text, so combo
                           // subclasses and filled boxes are skipped.
                           ControlsOf(d).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.Text == "").Text = file;
                           Press(d, "Save");
                       },
                       d => Press(d, "OK"), // replace the file
                       d => Press(d, "OK")); // the save's error

                // False means the new project was abandoned after the failed save.
                Assert.False((bool)Call("__CreateNewProjectWithConfirmation", false));
            }

            Assert.Equal(2, Logic.EntityCollection.Count);
            Assert.True(Get<ProjectDescription>("mPrjDescr").UnsavedChanges);
        }

        [Fact]
        public void PaletteItemDroppedAfterAProjectFileLeavesTheScheme()
        {
            BuildScheme();
            string file = Path.Combine(mDir, "plant" + Constants.FileExt.ProjectZip);
            Assert.True((bool)Call("__SaveProjectWithName", file, ProjectFileType.Zip));
            Action<IDataObject> drop = data =>
            {
                // DragEnter before DragDrop, as a real drag does; the drop reports
                // DragDropEffects.All.
                Call("CDrawing1_DragEnter", Drawing, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None));
                Call("CDrawing1_DragDrop", Drawing, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
            };
            drop(new DataObject(DataFormats.FileDrop, new[] { file }));
            // Dropping the saved project file leaves two entities.
            Assert.Equal(2, Logic.EntityCollection.Count);
            PlaceBlock(0, new PointD(0, 200));

            drop(new DataObject(Get<ListView>("listView1").Items[0]));

            Assert.Equal(3, Logic.EntityCollection.Count);
            // After the palette drop the scheme still has three entities, and the project stays
            // marked unsaved.
            Assert.True(Get<ProjectDescription>("mPrjDescr").UnsavedChanges);
        }
    }

    /// <summary>
    /// Checks that a mouse press inside a long text value opens a single TextBox editor with its
    /// caret inside the text.
    /// </summary>
    public class PropertyGridTests
    {
        public class Note { public string Text { get; set; } }

        [Fact]
        public void ClickOnALongTextValuePlacesTheCaret()
        {
            using (var grid = new cUniversalPropertyGrid { Size = new Size(600, 100), EditObject = new Note { Text = new string('x', 40) } })
            {
                // The value cell of row 0, the Text property; the press lands 20 px to the right
                // of its left edge.
                var value = grid.GetValueRect(0);
                typeof(cUniversalPropertyGrid).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, value.Left + 20, value.Top + 5, 0) });

                var box = Assert.Single(grid.Controls.OfType<TextBox>());
                // The caret lands past the start but no further than 32 characters into the
                // 40-character text.
                Assert.InRange(box.SelectionStart, 1, 32);
            }
        }
    }
}
