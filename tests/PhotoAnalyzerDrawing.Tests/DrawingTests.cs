/*
 * Tests of the canvas on its own, through TestDrawing, which fixes size, scale and centre and
 * calls the protected mouse and paint methods. A Logic loaded from the shipped profile supplies
 * entity types, so placed blocks and links show up both on the canvas and in the logic
 * collections. The tests cover placement, linking, selection, dragging and deletion, block
 * snapping, zoom to all, the zoom rectangle as a temporary tool, segment handles, and a reflective
 * comparer that sorts null keys first. Several steps call Paint first, because pin positions come
 * from the last paint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CALLEREX;
using PhotoAnalyzerDrawing;
using Xunit;

namespace PhotoAnalyzerDrawing.Tests
{
    /// <summary>
    /// The canvas as the editor uses it, with its protected mouse and paint entry points opened for
    /// the tests. 800x600 at scale 2 centered on the origin: screen (400, 300) is drawing (0, 0).
    /// </summary>
    class TestDrawing : cDrawing
    {
        /// <summary>
        /// With y running up and scale 2, screen (200, 300) is drawing (-100, 0) and screen (250,
        /// 300) is (-75, 0).
        /// </summary>
        public TestDrawing()
        {
            Size = new Size(800, 600);
            ScaleFactor = 2;
            Center = PointD.Empty;
        }
        MouseEventArgs Args(int x, int y) { return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0); }
        public void Move(int x, int y) { OnMouseMove(Args(x, y)); }
        public void Down(int x, int y) { OnMouseDown(Args(x, y)); }
        public void Up(int x, int y) { OnMouseUp(Args(x, y)); }
        /// <summary>
        /// Move, press, release, in the order a real click delivers them.
        /// </summary>
        public void Click(int x, int y) { Move(x, y); Down(x, y); Up(x, y); }
        /// <summary>
        /// Paints into an off-screen bitmap, so OnPaint runs without a visible window.
        /// </summary>
        public void Paint()
        {
            using (var bmp = new Bitmap(800, 600))
            using (var g = Graphics.FromImage(bmp))
                OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, 800, 600)));
        }
        /// <summary>
        /// With the constructor's values, a is (-200, -150) and b is (200, 150): a 400 x 300 view,
        /// since screen y grows down and drawing y grows up.
        /// </summary>
        public RectangleD Visible
        {
            get
            {
                PointD a = GetDrawingLocationAtControlLocation(new Point(0, 600));
                PointD b = GetDrawingLocationAtControlLocation(new Point(800, 0));
                return new RectangleD(a, b - a);
            }
        }
    }

    public class DrawingTests
    {
        // profile entity type indices: 0 "UART Input" (one output), 2 "UART Output" (one input)
        const int OutputOnlyType = 0;
        const int InputOnlyType = 2;

        /// <summary>
        /// Loads the profile file from the test output directory, so it must be copied there.
        /// </summary>
        static Logic NewLogic()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "last_profile_description.xml");
            var logic = new Logic();
            logic.ProfileDescription = MfcProfileSaverLoader.LoadProfileFromFile(path);
            return logic;
        }

        static void PlaceEntity(TestDrawing d, int typeIndex, int x, int y)
        {
            // A fresh entity tool per block, created for the given profile type index.
            d.Tool = new cDrawingToolEntity(d, typeIndex);
            d.Move(x, y);
            d.Down(x, y);
            d.Up(x, y);
        }

        [Fact]
        public void Blocks_and_link_are_placed_selected_moved_and_deleted()
        {
            var logic = NewLogic();
            // A snapping reach of 100 px, which is 50 units at scale 2.
            var d = new TestDrawing { Logic = logic, SnappingDistance = 100 };
            int before = 0, selectionChanges = 0;
            d.BeforeDataChangedEvent += () => before++;
            d.SelectionChanged += (s, e) => selectionChanges++;

            // blocks centered on the cursor: A at drawing (-100, 0), B at (100, 0)
            PlaceEntity(d, OutputOnlyType, 200, 300);
            PlaceEntity(d, InputOnlyType, 600, 300);
            var a = (cDrawingBlock)d.DrawingObjects[0];
            var b = (cDrawingBlock)d.DrawingObjects[1];
            // Location is the centre less half of the 50x80 block size: (-100−25, 0−40).
            Assert.Equal(new PointD(-125, -40), a.Location);
            Assert.Equal(new PointD(75, -40), b.Location);
            Assert.Equal(new[] { a.Entity, b.Entity }, logic.EntityCollection);
            // One before-change event per placed block.
            Assert.Equal(2, before);
            // Without this paint the link tool would not find the pins.
            d.Paint(); // port positions come from the last paint

            // link from A's output (right edge, screen x 250) to B's input (left edge, x 550)
            d.Tool = new cDrawingToolLineForBlocks(d);
            d.SnappingType = SnapType.Block;
            d.Click(250, 300);
            d.Click(550, 300);
            var line = d.DrawingObjects.OfType<cDrawingLineForBlock>().Single();
            Assert.Same(a.Entity, line.Link.FromEntity);
            Assert.Same(b.Entity, line.Link.ToEntity);
            Assert.Equal(new[] { line.Link }, logic.LinkCollection);
            Assert.Equal(-75, line.Points[0].X);
            Assert.Equal(75, line.Points[line.Points.Count - 1].X);
            // The line's bounds start at its leftmost point, A's output.
            Assert.Equal(-75, line.Bounds.X);

            // pointer: click selects A, a drag of 100 px moves it 50 units, the link follows
            d.SnappingType = SnapType.None;
            d.Tool = new cDrawingToolPointer(d);
            // Screen (200, 300) is A's centre, so the click selects A.
            d.Click(200, 300);
            Assert.Equal(new cDrawingObject[] { a }, d.GetSelectedDrawingObjects());
            Assert.True(selectionChanges > 0);
            d.Down(200, 300);
            d.Move(215, 300);
            d.Move(300, 300);
            d.Up(300, 300);
            // A 100 px drag is 50 units, so A moves from x -125 to -75.
            Assert.Equal(new PointD(-75, -40), a.Location);
            d.Paint();
            // The output end follows A's right edge: -75 + 50.
            Assert.Equal(-25, line.Points[0].X);
            Assert.Equal(-25, line.Bounds.X); // the bounds follow the moved end

            // deleting A takes its link with it, in the drawing and in the logic
            int beforeDelete = before;
            d.DeleteSelected();
            Assert.Equal(new cDrawingObject[] { b }, d.DrawingObjects.ToArray());
            Assert.Equal(new[] { b.Entity }, logic.EntityCollection);
            Assert.Empty(logic.LinkCollection);
            Assert.Empty(b.ConnectorList);
            // The delete raises exactly one before-change event.
            Assert.Equal(beforeDelete + 1, before);
            Assert.Empty(d.GetSelectedDrawingObjects());
        }

        [Fact]
        public void Snapping_finds_a_free_block_input_within_reach_only()
        {
            var logic = NewLogic();
            var d = new TestDrawing { Logic = logic, SnappingType = SnapType.Block, SnappingDistance = 100 };
            // B's left edge is x 75, spanning y -40 to 40, with its input on that edge.
            var b = new cDrawingBlock { Entity = logic.TryCreateEntity(InputOnlyType), Location = new PointD(75, -40), Size = new PointD(50, 80) };
            d.DrawingObjects.Add(b);
            d.Paint();

            // Five units left of B's left edge, well within reach.
            var near = new PointD(70, 0);
            var sp = d.SnapPointIfPossible(near, PointD.Empty, false, null, ConnectionType.Input);
            Assert.Same(b, sp.SnapObject);
            Assert.Equal(SnapSideType.Left, sp.SnapSideType);
            Assert.Equal(75, sp.Point.X);
            Assert.False(sp.Normal.IsEmpty);
            int inputId = sp.ID;

            // B has no outputs; a point out of reach (100 px = 50 units) finds nothing
            Assert.Equal(SnapType.None, d.SnapPointIfPossible(near, PointD.Empty, false, null, ConnectionType.Output).SnapType);
            // (0, 0) is 75 units away, past the 50-unit reach, and comes back unchanged.
            var far = d.SnapPointIfPossible(new PointD(0, 0), PointD.Empty, false, null, ConnectionType.Input);
            Assert.Equal(SnapType.None, far.SnapType);
            Assert.Equal(new PointD(0, 0), far.Point);

            // an input that already has a link is not offered again
            var used = new Connector(1, sp.Point, new cDrawingLineForBlock(), ConnectorSideType.Left)
            {
                Link = new Link { FromEntity = b.Entity, ToEntity = b.Entity, ToEntityIdInput = inputId }
            };
            b.AddConnector(used);
            Assert.Equal(SnapType.None, d.SnapPointIfPossible(near, PointD.Empty, false, null, ConnectionType.Input).SnapType);
        }

        [Fact]
        public void ZoomToAll_fits_the_bounds_of_all_objects()
        {
            var d = new TestDrawing();
            d.DrawingObjects.Add(new cDrawingBlock { Location = new PointD(-1000, -500), Size = new PointD(50, 80) });
            d.DrawingObjects.Add(new cDrawingBlock { Location = new PointD(3000, 2000), Size = new PointD(100, 100) });

            // Bounds span x -1000 to 3100 and y -500 to 2100; both corners of every object must be
            // in view.
            d.ZoomToAll();

            var view = d.Visible;
            foreach (var o in d.DrawingObjects)
            {
                Assert.True(view.Contains(o.Bounds.Location), o + " outside " + view);
                Assert.True(view.Contains(o.Bounds.Location + o.Bounds.Size), o + " outside " + view);
            }
            // bounds 4100 x 2600 at 800 x 600: the width limits, with the 10% margin
            Assert.Equal(800 / 4100.0 * 0.9, d.ScaleFactor, 6);
        }

        [Fact]
        public void Zoom_rectangle_as_temporary_tool_zooms_and_hands_back()
        {
            var d = new TestDrawing();
            var pointer = new cDrawingToolPointer(d);
            d.Tool = pointer;
            d.TemporaryTool = new cDrawingToolZoomRect(d);
            Assert.NotNull(d.TemporaryTool.Cursor);

            // screen (400,300)-(480,360) is drawing (0,0)-(40,-30)
            d.Down(400, 300);
            d.Move(480, 360);
            d.Up(480, 360);

            // The 40 x 30 unit rectangle fills 800 x 600 at scale 20; its midpoint (20, -15)
            // becomes the centre.
            Assert.Equal(20, d.ScaleFactor, 6);
            Assert.Equal(new PointD(20, -15), d.Center);
            // After the release the temporary tool is cleared and the base pointer tool is back.
            Assert.Null(d.TemporaryTool);
            Assert.Same(pointer, d.Tool);
        }

        [Fact]
        public void Segment_handle_moves_a_point_of_its_own_segment()
        {
            var line = new cDrawingLineForBlock();
            // only the segment from point 2 to point 3 is vertical, so it gets the one handle
            line.Points.InsertRange(0, new[] { new PointD(0, 0), new PointD(10, 5), new PointD(20, 7), new PointD(20, 17), new PointD(30, 17) });
            line.UpdateControlPoints();
            var handle = line.GetControlPoints().Single();

            // Moving the handle to (25, 12) moves point 2 there, while point 0 stays put.
            line.MoveControlPointsTo(new[] { new KeyValuePair<cDrawingControlPoint, PointD>(handle, new PointD(25, 12)) });

            Assert.Equal(new PointD(0, 0), line.Points[0]);
            Assert.Equal(new PointD(25, 12), line.Points[2]);
        }

        [Fact]
        public void Property_comparer_sorts_null_values_first()
        {
            var assembly = typeof(PhotoAnalyzer.PropertyAccessor).Assembly;
            var item = typeof(KeyValuePair<string, int>);
            // The accessor reads the Key property of each pair.
            var accessor = Activator.CreateInstance(assembly.GetType("PhotoAnalyzer.PropertyAccessor`1").MakeGenericType(item), "Key");
            var comparer = (IComparer<KeyValuePair<string, int>>)
                Activator.CreateInstance(assembly.GetType("PhotoAnalyzer.PropertyComparer`1").MakeGenericType(item), accessor);
            var items = new[] { new KeyValuePair<string, int>("b", 1), new KeyValuePair<string, int>(null, 2), new KeyValuePair<string, int>("a", 3) };

            Array.Sort(items, comparer);

            // Null comes first, then "a", then "b", giving values 2, 3, 1.
            Assert.Equal(new[] { 2, 3, 1 }, items.Select(i => i.Value));
        }
    }
}
