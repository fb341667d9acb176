/*
 * Tests that each drive a fresh Host, which shows a FlowBox on a form and feeds it mouse and key
 * events, and then assert on the box's items, selection, line attachments, saved XML or canvas
 * pixels. Most tests place nodes with NewNode at known points, so the click and drag coordinates
 * fall inside or beside the default 50 by 50 bounds. Each Host is disposed at the end of its test.
 * With parallel runs turned off in the assembly, each test has the form and box to itself.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Brisalin.LANLEVO.Basics.FlowSetting;
using Xunit;

namespace FlowSetting.Tests
{
    /// <summary>
    /// One test for each job of the control, numbered as in the list of jobs.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// The default canvas is 800 by 600 and white. It sits in a grey parent that scrolls, with
        /// at least a 4 pixel margin on the top and left.
        /// </summary>
        [Fact]
        public void Job01_Host_ShowsWhiteCanvasWithBackgroundInGreyScrollableMargin()
        {
            using (Host host = new Host())
            {
                Control canvas = host.Box.CanvasControl;
                Assert.Equal(new Size(800, 600), host.Box.CanvasSize);
                Assert.Equal(Color.White, canvas.BackColor);
                Assert.NotNull(host.Box.CanvasBackgroundImage);
                Assert.Equal(Color.Gray, canvas.Parent.BackColor);
                Assert.True(((ScrollableControl)canvas.Parent).AutoScroll);
                Assert.True(canvas.Left >= 4 && canvas.Top >= 4);
            }
        }

        /// <summary>
        /// DrawingNode arms a drawing tool, which shows as a non-default cursor until a drag places
        /// the node.
        /// </summary>
        [Fact]
        public void Job02_DrawNode_DragPlacesNode_StopCancels()
        {
            using (Host host = new Host())
            {
                FlowNode node = host.Box.DrawingNode();
                Assert.NotEqual(Cursors.Default, host.Box.CanvasControl.Cursor);
                // The node spans both drag points whichever way the drag goes: from (180,150) to
                // (100,100) gives X 100, Y 100, width 180-100=80 and height 150-100=50.
                host.Drag(new Point(180, 150), new Point(100, 100));

                // A node drawn with the mouse counts as Added, is selected at once, and the cursor
                // goes back to default.
                Assert.Equal(new Rectangle(100, 100, 80, 50), node.Bounds);
                Assert.Equal(new FlowItem[] { node }, host.Box.Items);
                Assert.Equal(new FlowItem[] { node }, host.Box.SelectedItems);
                Assert.Equal(FlowNodeState.Added, node.NodeState);
                Assert.Equal(Cursors.Default, host.Box.CanvasControl.Cursor);

                // Once StopDrawingItem cancels the armed tool, a later drag adds nothing, so the
                // box still holds only the first node.
                host.Box.DrawingNode();
                host.Box.StopDrawingItem();
                host.Drag(new Point(300, 300), new Point(400, 400));
                Assert.Single(host.Box.Items);
            }
        }

        /// <summary>
        /// Node a covers 100..150 and b covers 300..350, so the press at (148,120) lies just inside
        /// a's right edge and the release at (302,130) lies just inside b's left edge.
        /// </summary>
        [Fact]
        public void Job03_DrawLine_ConnectsNearestAnchorsOfBothNodes()
        {
            using (Host host = new Host())
            {
                FlowNode a = host.Box.NewNode(new Point(100, 100));
                FlowNode b = host.Box.NewNode(new Point(300, 100));
                FlowLine line = host.Box.DrawingLine();
                host.Drag(new Point(148, 120), new Point(302, 130));

                Assert.Contains(line, host.Box.Items);
                Assert.Same(a, line.NodeBegin);
                Assert.Same(b, line.NodeEnd);
                // Each end snaps to the anchor on the nearest edge, not to the pointer, and the
                // line is listed in the out and right lists of a and in the in and left lists of
                // b.
                Assert.Equal(AnchorKind.Right, line.AnchorBegin);
                Assert.Equal(AnchorKind.Left, line.AnchorEnd);
                Assert.Equal(a.GetAnchor(AnchorKind.Right), line.PointBegin);
                Assert.Equal(b.GetAnchor(AnchorKind.Left), line.PointEnd);
                Assert.Equal(new[] { line }, a.OutLines);
                Assert.Equal(new[] { line }, a.RightLines);
                Assert.Equal(new[] { line }, b.InLines);
                Assert.Equal(new[] { line }, b.LeftLines);
            }
        }

        /// <summary>
        /// With no arguments, a node gets bounds (10,10,50,50) and a line runs from (10,10) to
        /// (50,50). A given point becomes the node's top-left corner, or the given pair becomes the
        /// line's two ends.
        /// </summary>
        [Fact]
        public void Job04_AddFromCode_UsesDefaultsOrGivenPlaces()
        {
            using (Host host = new Host())
            {
                FlowNode node1 = host.Box.NewNode();
                FlowNode node2 = host.Box.NewNode(new Point(200, 100));
                FlowLine line1 = host.Box.NewLine();
                FlowLine line2 = host.Box.NewLine(new Point(1, 2), new Point(3, 4));

                Assert.Equal(new FlowItem[] { node1, node2, line1, line2 }, host.Box.Items);
                Assert.Equal(new Rectangle(10, 10, 50, 50), node1.Bounds);
                Assert.Equal(new Rectangle(200, 100, 50, 50), node2.Bounds);
                Assert.Equal(new Point(10, 10), line1.PointBegin);
                Assert.Equal(new Point(50, 50), line1.PointEnd);
                Assert.Equal(new Point(3, 4), line2.PointEnd);
                // Names take one counter shared by nodes and lines, so the fourth item, line2,
                // ends in 4.
                Assert.Equal("节点1", node1.Name);
                Assert.Equal("连线4", line2.Name);
                // AllNodes holds only the nodes, not the lines.
                Assert.Equal(new[] { node1, node2 }, host.Box.AllNodes);
            }
        }

        [Fact]
        public void Job05_Select_ByClickRubberBandAllAndClear()
        {
            using (Host host = new Host())
            {
                FlowNode a = host.Box.NewNode(new Point(100, 100));
                FlowNode b = host.Box.NewNode(new Point(200, 100));
                FlowNode c = host.Box.NewNode(new Point(400, 100));

                // (125,125) is the centre of a, so a plain click selects a alone.
                host.Click(new Point(125, 125));
                Assert.Equal(new FlowItem[] { a }, host.Box.SelectedItems);
                Assert.True(a.Selected);

                // The band from (90,90) to (260,160) wholly encloses a (100..150) and b (200..250)
                // but not c at 400, so it selects a and b only.
                host.Drag(new Point(90, 90), new Point(260, 160));
                Assert.Equal(new FlowItem[] { a, b }, host.Box.SelectedItems);
                Assert.False(c.Selected);

                host.Box.ClearSelection();
                Assert.Empty(host.Box.SelectedItems);
                Assert.False(a.Selected);

                // Ctrl+A through the key control and SelectAllItem from code both select every
                // item.
                host.Key(Keys.Control | Keys.A);
                Assert.Equal(3, host.Box.SelectedItems.Count);
                host.Box.ClearSelection();
                host.Box.SelectAllItem();
                Assert.True(c.Selected);
            }
        }

        /// <summary>
        /// The first drag draws a line whose end (98,125) lands 2 pixels left of the node's left
        /// edge, so that end attaches to the left anchor while its start stays free at (20,125).
        /// </summary>
        [Fact]
        public void Job06_MoveAndResize_AttachedLineEndsFollow()
        {
            using (Host host = new Host())
            {
                FlowNode node = host.Box.NewNode(new Point(100, 100));
                FlowLine line = host.Box.DrawingLine();
                host.Drag(new Point(20, 125), new Point(98, 125));

                // A drag from inside the node moves it by the pointer's offset (+30,+20), giving
                // (130,120), and the attached end follows the left anchor.
                host.Drag(new Point(125, 125), new Point(155, 145));
                Assert.Equal(new Rectangle(130, 120, 50, 50), node.Bounds);
                Assert.Equal(node.GetAnchor(AnchorKind.Left), line.PointEnd);
                Assert.Equal(new Point(20, 125), line.PointBegin);

                // Pressing on the bottom-right corner (180,170) and dragging by (+20,+20) resizes
                // the node to 70 by 70. The left anchor is the midpoint of the left edge, so it
                // becomes (130, 120+35) = (130,155).
                host.Drag(new Point(180, 170), new Point(200, 190));
                Assert.Equal(new Rectangle(130, 120, 70, 70), node.Bounds);
                Assert.Equal(new Point(130, 155), line.PointEnd);

                // The node is still selected after the resize, so an arrow key nudges it by one
                // pixel and the line end moves with it.
                host.Key(Keys.Right);
                Assert.Equal(131, node.Left);
                Assert.Equal(new Point(131, 155), line.PointEnd);
            }
        }

        [Fact]
        public void Job07_Reconnect_DragLineEndOntoNodeOrEmptyCanvas()
        {
            using (Host host = new Host())
            {
                FlowNode a = host.Box.NewNode(new Point(100, 100));
                FlowNode b = host.Box.NewNode(new Point(300, 100));
                FlowNode c = host.Box.NewNode(new Point(300, 300));
                // Connect links a's right anchor (150,125) to b's left anchor (300,125), so
                // (225,125) is the line's midpoint and a click there selects the line.
                FlowLine line = host.Connect(a, b);

                host.Click(new Point(225, 125));
                Assert.Equal(new FlowItem[] { line }, host.Box.SelectedItems);
                // (325,298) is 2 pixels above the midpoint of c's top edge, so the end moves from
                // b to c's top anchor and b's lists empty.
                host.Drag(line.PointEnd, new Point(325, 298));
                Assert.Same(c, line.NodeEnd);
                Assert.Equal(AnchorKind.Top, line.AnchorEnd);
                Assert.Empty(b.InLines);
                Assert.Empty(b.LeftLines);
                Assert.Equal(new[] { line }, c.InLines);
                Assert.Equal(new[] { line }, c.TopLines);

                // Dropping the end on empty canvas detaches it: it keeps the drop point, its
                // anchor becomes None, and the begin end stays on a.
                host.Drag(line.PointEnd, new Point(600, 500));
                Assert.Null(line.NodeEnd);
                Assert.Equal(AnchorKind.None, line.AnchorEnd);
                Assert.Equal(new Point(600, 500), line.PointEnd);
                Assert.Empty(c.InLines);
                Assert.Empty(c.TopLines);
                Assert.Same(a, line.NodeBegin);
            }
        }

        /// <summary>
        /// A node added in this session goes to Detached when deleted and is kept in DeletedNodes.
        /// Undeleting it by ItemCode puts it back in Items as Added.
        /// </summary>
        [Fact]
        public void Job08_DeleteAndRestore()
        {
            using (Host host = new Host())
            {
                FlowNode a = host.Box.NewNode(new Point(100, 100));
                FlowNode b = host.Box.NewNode(new Point(300, 100));
                host.Click(new Point(125, 125));
                host.Key(Keys.Delete);

                Assert.Equal(new FlowItem[] { b }, host.Box.Items);
                Assert.Empty(host.Box.SelectedItems);
                Assert.Equal(new[] { a }, host.Box.DeletedNodes);
                Assert.Equal(FlowNodeState.Detached, a.NodeState);

                host.Box.UndeleteNodeByNodeCode(a.ItemCode);
                Assert.Contains(a, host.Box.Items);
                Assert.Empty(host.Box.DeletedNodes);
                Assert.Equal(FlowNodeState.Added, a.NodeState);

                // DeleteAllItem empties Items, but AllNodes still counts the deleted nodes.
                host.Box.DeleteAllItem();
                Assert.Empty(host.Box.Items);
                Assert.Equal(2, host.Box.DeletedNodes.Count);
                Assert.Equal(2, host.Box.AllNodes.Count);
            }
        }

        /// <summary>
        /// a has no incoming line, so it is a begin node. b has both kinds, so it is general. c has
        /// no outgoing line, so it is an end node. The unconnected node is alone, yet the check
        /// still passes.
        /// </summary>
        [Fact]
        public void Job09_CheckFlow_ClassifiesConnectedFlow_SameOnSecondCall()
        {
            using (Host host = new Host())
            {
                FlowNode a = host.Box.NewNode(new Point(100, 100));
                FlowNode b = host.Box.NewNode(new Point(300, 100));
                FlowNode c = host.Box.NewNode(new Point(500, 100));
                FlowNode alone = host.Box.NewNode(new Point(100, 400));
                host.Connect(a, b);
                host.Connect(b, c);

                // Running the check twice and expecting the same lists shows that a second call
                // rebuilds its results instead of adding to them.
                for (int i = 0; i < 2; i++)
                {
                    Assert.True(host.Box.CheckFlow());
                    Assert.Equal(new[] { a }, host.Box.BeginNodes);
                    Assert.Equal(new[] { b }, host.Box.GeneralNodes);
                    Assert.Equal(new[] { c }, host.Box.EndNodes);
                    Assert.Equal(new[] { alone }, host.Box.AloneNodes);
                    // CheckedNodes counts all four nodes, the alone one included, and CheckedLines
                    // counts both connections.
                    Assert.Equal(4, host.Box.CheckedNodes.Count);
                    Assert.Equal(2, host.Box.CheckedLines.Count);
                    Assert.Empty(host.Box.IncompleteLines);
                }
                Assert.Equal(FlowNodeType.Begin, a.CheckedNodeType);
                Assert.Equal(FlowNodeType.General, b.CheckedNodeType);
                Assert.Equal(FlowNodeType.End, c.CheckedNodeType);
                // After the check, each node also knows its neighbours along the flow: b's
                // predecessor is a and its successor is c.
                Assert.Equal(new[] { a }, b.PreNodes);
                Assert.Equal(new[] { c }, b.NextNodes);
            }
        }

        /// <summary>
        /// The saved document has root FlowSetting with Version 1.1, and after one node and one
        /// line its NewItemID is "2". Sizes and bounds are written as comma-separated numbers.
        /// </summary>
        [Fact]
        public void Job10_Save_WritesVersion11XmlWithEveryItem()
        {
            using (Host host = new Host())
            {
                host.Box.FlowName = "流程";
                FlowNode node = host.Box.NewNode();
                node.TagSerializable = "tag";
                node.NodeImage = new Bitmap(4, 4);
                host.Box.NewLine();

                XmlDocument doc = host.Box.SaveFlowXmlDoc();
                XmlElement root = doc.DocumentElement;
                Assert.Equal("FlowSetting", root.Name);
                Assert.Equal("1.1", root.GetAttribute("Version"));
                Assert.Equal("2", root.GetAttribute("NewItemID"));
                Assert.Equal("流程", root.SelectSingleNode("FlowName").InnerText);
                Assert.Equal("800, 600", root.SelectSingleNode("CanvasSize").InnerText);
                XmlNodeList items = root.SelectNodes("FlowItems/FlowItem");
                Assert.Equal(new[] { "FlowNode", "FlowLine" }, items.Cast<XmlElement>().Select(e => e.GetAttribute("ItemType")));
                Assert.Equal("10, 10, 50, 50", items[0].SelectSingleNode("Bounds").InnerText);
                // The node's serializable tag goes into a TS element and its image into a
                // NodeImage element, and neither is empty.
                Assert.NotEmpty(items[0].SelectSingleNode("TS").InnerText);
                Assert.NotEmpty(items[0].SelectSingleNode("NodeImage").InnerText);

                // The string, byte array and stream forms of saving all produce output.
                Assert.Contains("<FlowSetting", host.Box.SaveFlowXml());
                Assert.NotEmpty(host.Box.SaveFlow());
                using (MemoryStream stream = new MemoryStream())
                {
                    Assert.True(host.Box.SaveFlow(stream));
                    Assert.True(stream.Length > 0);
                }
            }
        }

        /// <summary>
        /// The flow is saved as bytes and as XML from one Host, and both are loaded into a second,
        /// fresh Host.
        /// </summary>
        [Fact]
        public void Job11_Load_RestoresSavedFlow()
        {
            byte[] bytes;
            string xml;
            using (Host host = new Host())
            {
                host.Box.FlowName = "流程";
                FlowNode a = host.Box.NewNode(new Point(100, 100));
                FlowNode b = host.Box.NewNode(new Point(300, 120));
                a.Name = "开始";
                host.Connect(a, b);
                bytes = host.Box.SaveFlow();
                xml = host.Box.SaveFlowXml();
            }

            using (Host host = new Host())
            {
                Assert.True(host.Box.LoadFlow(bytes));
                Assert.Equal(new Version(1, 1), host.Box.LoadVersion);
                Assert.Equal("流程", host.Box.FlowName);
                // Items come back in saved order, and the line is bound again to the same node
                // objects it was saved with.
                Assert.Equal(3, host.Box.Items.Count);
                FlowNode a = (FlowNode)host.Box.Items[0];
                FlowNode b = (FlowNode)host.Box.Items[1];
                FlowLine line = (FlowLine)host.Box.Items[2];
                Assert.Equal("开始", a.Name);
                Assert.Equal(new Rectangle(300, 120, 50, 50), b.Bounds);
                Assert.Same(a, line.NodeBegin);
                Assert.Same(b, line.NodeEnd);
                Assert.Equal(AnchorKind.Left, line.AnchorEnd);
                Assert.Equal(new[] { line }, b.InLines);
                Assert.Equal(2, host.Box.AllNodes.Count);
                // After a load, new items get an ID above those loaded (IDs 1 to 3 here), so the
                // IDs do not clash.
                Assert.True(host.Box.NewNode().ItemID > 3);

                // Loading the XML again still gives 3 items, so a load replaces what the box holds
                // instead of adding to it. The stream form is accepted too.
                Assert.True(host.Box.LoadFlow(xml));
                Assert.Equal(3, host.Box.Items.Count);
                using (MemoryStream stream = new MemoryStream(bytes))
                {
                    Assert.True(host.Box.LoadFlow(stream));
                }
            }
        }

        /// <summary>
        /// ClearFlow removes items and deleted nodes and resets FlowName to null. It also restarts
        /// the name counter, so the next node is numbered 1 again.
        /// </summary>
        [Fact]
        public void Job12_ClearFlow_StartsOver()
        {
            using (Host host = new Host())
            {
                host.Box.FlowName = "流程";
                host.Box.NewNode();
                host.Box.ClearFlow();

                Assert.Empty(host.Box.Items);
                Assert.Empty(host.Box.AllNodes);
                Assert.Null(host.Box.FlowName);
                Assert.Equal("节点1", host.Box.NewNode().Name);
            }
        }

        /// <summary>
        /// In LimitEdit mode a drag still moves a node (+10 gives Left 110). The Delete key and
        /// DeleteSelectedItem both leave it in place, and NewNode returns null.
        /// </summary>
        [Fact]
        public void Job13_Modes_LimitEditMovesNodesButDeletesNothing()
        {
            using (Host host = new Host())
            {
                FlowNode node = host.Box.NewNode(new Point(100, 100));
                host.Box.BoxMode = FlowBoxMode.LimitEdit;

                host.Drag(new Point(125, 125), new Point(135, 125));
                Assert.Equal(110, node.Left);
                host.Key(Keys.Delete);
                host.Box.DeleteSelectedItem();
                Assert.Contains(node, host.Box.Items);
                Assert.Null(host.Box.NewNode());
            }
        }

        /// <summary>
        /// The event fires for the node under the pointer. A double-click on empty canvas at
        /// (400,400) raises nothing, so the count stays at 1.
        /// </summary>
        [Fact]
        public void Job14_NodeDoubleClick_RaisedForNodeUnderPointer()
        {
            using (Host host = new Host())
            {
                FlowNode node = host.Box.NewNode(new Point(100, 100));
                FlowNode clicked = null;
                int count = 0;
                host.Box.NodeDoubleClick += (sender, e) => { clicked = e.Node; count++; };

                host.DoubleClick(new Point(120, 130));
                host.DoubleClick(new Point(400, 400));
                Assert.Same(node, clicked);
                Assert.Equal(1, count);
            }
        }

        [Fact]
        public void Job15_Canvas_SizeImageAndDrawnItems()
        {
            using (Host host = new Host())
            {
                // A width below 100 is raised to 100, while a valid height of 300 is kept.
                host.Box.CanvasSize = new Size(50, 300);
                Assert.Equal(new Size(100, 300), host.Box.CanvasSize);

                Bitmap background = new Bitmap(8, 8);
                host.Box.CanvasBackgroundImage = background;
                Assert.Same(background, host.Box.CanvasBackgroundImage);

                // The default node covers (10,10) to (60,60). (35,45) is inside it, and (40,100)
                // lies on the 3 pixel line drawn from x=20 to x=80 at y=100.
                FlowNode node = host.Box.NewNode();
                node.FillColor = Color.Red;
                FlowLine line = host.Box.NewLine(new Point(20, 100), new Point(80, 100));
                line.LineWidth = 3;
                line.LineColor = Color.Blue;
                host.Box.RefreshItems();

                // The canvas control is a PictureBox that shows CanvasImage. Pixels are read from
                // that bitmap through Host.Pixel.
                Assert.Same(host.Box.CanvasImage, ((PictureBox)host.Box.CanvasControl).Image);
                Assert.Equal(Color.Red.ToArgb(), host.Pixel(new Point(35, 45)).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), host.Pixel(new Point(40, 100)).ToArgb());
                // Where nothing is drawn, the image stays transparent (alpha 0), and the white
                // seen on screen is the control's BackColor.
                Assert.Equal(0, host.Pixel(new Point(50, 200)).A);

                // Selecting the node by a click changes the pixel at its top-left corner (10,10)
                // to white.
                host.Click(new Point(35, 35));
                Assert.Equal(Color.White.ToArgb(), host.Pixel(new Point(10, 10)).ToArgb());
            }
        }
    }
}
