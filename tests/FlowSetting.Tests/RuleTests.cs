/*
 * Tests for the rules behind the jobs: how flow checking treats skippable and unconnected items,
 * how deletion differs for loaded nodes, the snap distance for line ends, default sizes and resize
 * limits, what each box mode forbids, and how loading handles tags, images, the older WorkFlow
 * format and bad input. Each test builds its own Host, and load tests save from one Host and load
 * into a second.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brisalin.LANLEVO.Basics.FlowSetting;
using Xunit;

namespace FlowSetting.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// A skippable begin node passes the begin role on to its successor: a and b are both
        /// begins, and no node is left as general.
        /// </summary>
        [Fact]
        public void CheckFlow_SkippableBeginNode_MakesItsSuccessorABegin()
        {
            using (Host host = new Host())
            {
                FlowNode a = host.Box.NewNode(new Point(100, 100));
                FlowNode b = host.Box.NewNode(new Point(300, 100));
                FlowNode c = host.Box.NewNode(new Point(500, 100));
                a.CanSkip = true;
                host.Connect(a, b);
                host.Connect(b, c);

                Assert.True(host.Box.CheckFlow());
                Assert.Equal(new[] { a, b }, host.Box.BeginNodes);
                Assert.Empty(host.Box.GeneralNodes);
                Assert.Equal(FlowNodeType.Begin, b.CheckedNodeType);
            }
        }

        /// <summary>
        /// Three ways the check fails: a skippable end node, a line with a free end (which is then
        /// listed in IncompleteLines), and a flow with no begin node at all.
        /// </summary>
        [Fact]
        public void CheckFlow_FailsOnSkippableEndFreeLineOrNoBegin()
        {
            using (Host host = new Host())
            {
                FlowNode a = host.Box.NewNode(new Point(100, 100));
                FlowNode b = host.Box.NewNode(new Point(300, 100));
                host.Connect(a, b);
                b.CanSkip = true;
                Assert.False(host.Box.CheckFlow());

                b.CanSkip = false;
                FlowLine free = host.Box.NewLine(new Point(100, 400), new Point(200, 400));
                Assert.False(host.Box.CheckFlow());
                Assert.Equal(new[] { free }, host.Box.IncompleteLines);

                // After ClearFlow, a single node with no lines does not count as a begin, so
                // BeginNodes stays empty and the check fails.
                host.Box.ClearFlow();
                host.Box.NewNode();
                Assert.False(host.Box.CheckFlow());
                Assert.Empty(host.Box.BeginNodes);
            }
        }

        /// <summary>
        /// Nodes that come from a load start as Unchanged. Deleting one sets it to Deleted rather
        /// than the Detached that a new node gets.
        /// </summary>
        [Fact]
        public void Delete_LoadedNodeIsDeletedAndRestoredUnchanged_ItsLinesAreDetached()
        {
            byte[] bytes;
            using (Host host = new Host())
            {
                host.Connect(host.Box.NewNode(new Point(100, 100)), host.Box.NewNode(new Point(300, 100)));
                bytes = host.Box.SaveFlow();
            }

            using (Host host = new Host())
            {
                host.Box.LoadFlow(bytes);
                FlowNode a = (FlowNode)host.Box.Items[0];
                FlowNode b = (FlowNode)host.Box.Items[1];
                FlowLine line = (FlowLine)host.Box.Items[2];
                Point begin = line.PointBegin;
                Assert.Equal(FlowNodeState.Unchanged, a.NodeState);

                host.Click(new Point(125, 125));
                host.Box.DeleteSelectedItem();
                Assert.Equal(FlowNodeState.Deleted, a.NodeState);
                // The line stays in Items, but its begin end is released: node null, anchor None,
                // and the point kept where it was. The deleted node's lists are cleared.
                Assert.Null(line.NodeBegin);
                Assert.Equal(AnchorKind.None, line.AnchorBegin);
                Assert.Equal(begin, line.PointBegin);
                Assert.Empty(a.OutLines);
                Assert.Empty(a.RightLines);
                Assert.Contains(line, host.Box.Items);

                host.Box.UndeleteNodeByNodeCode(a.ItemCode);
                Assert.Equal(FlowNodeState.Unchanged, a.NodeState);

                // Deleting the line releases b's lists too. Items was {b, line} after the delete
                // and {b, line, a} after undelete appended a, so it now reads {b, a}.
                host.Click(new Point(225, 125));
                host.Box.DeleteSelectedItem();
                Assert.Empty(b.InLines);
                Assert.Empty(b.LeftLines);
                Assert.Equal(new FlowItem[] { b, a }, host.Box.Items);
            }
        }

        /// <summary>
        /// The node's bottom edge is y=150. An end at (130,153), 3 pixels below it, snaps to the
        /// bottom anchor (125,150). An end at (130,156), 6 pixels below, stays free where it was
        /// dropped. The starts at x=20 are far from the node and stay free as well.
        /// </summary>
        [Fact]
        public void LineEnd_AttachesWithinEdgePrecisionToNearestAnchor_ElseStaysFree()
        {
            using (Host host = new Host())
            {
                FlowNode node = host.Box.NewNode(new Point(100, 100));
                FlowLine near = host.Box.DrawingLine();
                host.Drag(new Point(20, 20), new Point(130, 153));
                FlowLine far = host.Box.DrawingLine();
                host.Drag(new Point(20, 30), new Point(130, 156));

                Assert.Null(near.NodeBegin);
                Assert.Equal(AnchorKind.None, near.AnchorBegin);
                Assert.Same(node, near.NodeEnd);
                Assert.Equal(AnchorKind.Bottom, near.AnchorEnd);
                Assert.Equal(new Point(125, 150), near.PointEnd);
                Assert.Equal(new[] { near }, node.BottomLines);
                Assert.Null(far.NodeEnd);
                Assert.Equal(new Point(130, 156), far.PointEnd);
            }
        }

        /// <summary>
        /// A click without movement still places items: the node is 50 by 50 at the click point,
        /// and the line ends 40 pixels right and 40 pixels down from (400,300).
        /// </summary>
        [Fact]
        public void Drawing_ClickWithoutDrag_GivesDefaultSizes()
        {
            using (Host host = new Host())
            {
                FlowNode node = host.Box.DrawingNode();
                host.Click(new Point(200, 200));
                FlowLine line = host.Box.DrawingLine();
                host.Click(new Point(400, 300));

                Assert.Equal(new Rectangle(200, 200, 50, 50), node.Bounds);
                Assert.Equal(new Point(440, 340), line.PointEnd);
            }
        }

        /// <summary>
        /// After the node is selected, dragging its left edge from 100 past the right edge to 300
        /// keeps Right at 150 and stops the width at 10, leaving bounds (140,100,10,50).
        /// </summary>
        [Fact]
        public void Resize_PastOppositeEdge_KeepsOppositeEdgeAndPositiveSize()
        {
            using (Host host = new Host())
            {
                FlowNode node = host.Box.NewNode(new Point(100, 100));
                host.Click(new Point(125, 125));
                host.Drag(new Point(100, 125), new Point(300, 125));
                Assert.Equal(150, node.Bounds.Right);
                Assert.Equal(10, node.Width);

                // (145,150) is the midpoint of the new bottom edge. Dragging it up past the top
                // keeps Top at 100 and stops the height at 10.
                host.Drag(new Point(145, 150), new Point(145, 20));
                Assert.Equal(100, node.Top);
                Assert.Equal(10, node.Height);
            }
        }

        /// <summary>
        /// In Display mode the byte and XML saves return null and the stream save returns false.
        /// Drags and Ctrl+A change neither the selection nor the position.
        /// </summary>
        [Fact]
        public void Display_SavesNothingAndIgnoresMouseAndKeys()
        {
            using (Host host = new Host())
            {
                FlowNode node = host.Box.NewNode(new Point(100, 100));
                host.Box.BoxMode = FlowBoxMode.Display;

                Assert.Null(host.Box.SaveFlow());
                Assert.Null(host.Box.SaveFlowXml());
                Assert.False(host.Box.SaveFlow(new MemoryStream()));
                host.Drag(new Point(125, 125), new Point(200, 200));
                host.Key(Keys.Control | Keys.A);
                Assert.False(node.Selected);
                Assert.Equal(100, node.Left);
            }
        }

        /// <summary>
        /// The same checks run once for LayoutEdit and once for LimitEdit, each on a new Host.
        /// </summary>
        [Fact]
        public void LayoutAndLimitEdit_MoveNodesOnly_AddDeleteAndReconnectNothing()
        {
            foreach (FlowBoxMode mode in new[] { FlowBoxMode.LayoutEdit, FlowBoxMode.LimitEdit })
            {
                using (Host host = new Host())
                {
                    FlowNode a = host.Box.NewNode(new Point(100, 100));
                    FlowNode b = host.Box.NewNode(new Point(300, 100));
                    FlowLine line = host.Connect(a, b);
                    FlowLine free = host.Box.NewLine(new Point(100, 400), new Point(200, 400));
                    host.Box.BoxMode = mode;

                    // In both modes every way of adding items from code returns null.
                    Assert.Null(host.Box.NewNode());
                    Assert.Null(host.Box.NewLine());
                    Assert.Null(host.Box.DrawingNode());
                    Assert.Null(host.Box.DrawingLine());

                    // The line can still be selected, but dragging its end to empty canvas leaves
                    // it on b.
                    host.Click(new Point(225, 125));
                    host.Drag(line.PointEnd, new Point(600, 500));
                    Assert.Same(b, line.NodeEnd);

                    // Ctrl+A then Down moves the nodes by one pixel, and a's attached line start
                    // follows. The free line's point stays at (100,400).
                    host.Key(Keys.Control | Keys.A);
                    host.Key(Keys.Down);
                    Assert.Equal(101, a.Top);
                    Assert.Equal(a.GetAnchor(AnchorKind.Right), line.PointBegin);
                    Assert.Equal(new Point(100, 400), free.PointBegin);

                    // Neither the Delete key nor DeleteAllItem removes anything, so all four items
                    // remain.
                    host.Key(Keys.Delete);
                    host.Box.DeleteAllItem();
                    Assert.Equal(4, host.Box.Items.Count);
                }
            }
        }

        /// <summary>
        /// Double-clicking a node raises the event in LimitEdit but not in LayoutEdit.
        /// </summary>
        [Fact]
        public void NodeDoubleClick_RaisedFromLimitEditUp()
        {
            using (Host host = new Host())
            {
                host.Box.NewNode(new Point(100, 100));
                int count = 0;
                host.Box.NodeDoubleClick += (sender, e) => count++;

                host.Box.BoxMode = FlowBoxMode.LayoutEdit;
                host.DoubleClick(new Point(125, 125));
                Assert.Equal(0, count);
                host.Box.BoxMode = FlowBoxMode.LimitEdit;
                host.DoubleClick(new Point(125, 125));
                Assert.Equal(1, count);
            }
        }

        /// <summary>
        /// The int array tag and the image's size and pixels come back after loading.
        /// FlowNodeLoading fires 2 times, once per node and not for the line.
        /// </summary>
        [Fact]
        public void Load_KeepsTagAndImage_RaisesNodeLoadingOncePerNode()
        {
            byte[] bytes;
            using (Host host = new Host())
            {
                FlowNode node = host.Box.NewNode();
                node.TagSerializable = new[] { 1, 2 };
                Bitmap image = new Bitmap(3, 2);
                image.SetPixel(1, 1, Color.Red);
                node.NodeImage = image;
                host.Box.NewNode(new Point(200, 200));
                host.Box.NewLine();
                bytes = host.Box.SaveFlow();
            }

            using (Host host = new Host())
            {
                int count = 0;
                host.Box.FlowNodeLoading += (sender, e) => count++;
                Assert.True(host.Box.LoadFlow(bytes));

                FlowNode node = (FlowNode)host.Box.Items[0];
                Assert.Equal(2, count);
                Assert.Equal(new[] { 1, 2 }, (int[])node.TagSerializable);
                Assert.Equal(new Size(3, 2), node.NodeImage.Size);
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)node.NodeImage).GetPixel(1, 1).ToArgb());
            }
        }

        /// <summary>
        /// The older WorkFlow format is built here from &lt;v&gt; value lists. The colours are
        /// black as an ARGB integer string.
        /// </summary>
        [Fact]
        public void Load_OldWorkFlowFormat_RestoresNodesLinesAndLaterIds()
        {
            string black = Color.Black.ToArgb().ToString();
            // Going by the assertions below, the node values 40,60,100,50 give bounds X 100, Y 50,
            // width 60 and height 40.
            string xml = "<WorkFlow><arrNodeList>"
                + "<node type=\"7\" skin=\"-1\">" + Values("开始", "宋体", 10, black, black, black, 40, 60, 100, 50) + Values(0, 0, 0, 0, 0, 0, 0, "甲") + "</node>"
                + "<node type=\"7\" skin=\"-2\">" + Values("结束", "宋体", 10, black, black, black, 40, 60, 300, 50) + Values(0, 0, 0, 0, 0, 0, 0, "乙") + "</node>"
                + "</arrNodeList><arrLineList>"
                + "<line id=\"0\" flat=\"1\">" + Values(160, 70, 300, 70, 0, 0, 0, 0, 0, 0, 1, 2, 1, 2, black, "连线") + "</line>"
                + "<line id=\"0\" flat=\"0\">" + Values(10, 10, 330, 50, 0, "null", 1, 0, 0, 1, black, "旧线") + "</line>"
                + "</arrLineList></WorkFlow>";

            using (Host host = new Host())
            {
                int count = 0;
                host.Box.FlowNodeLoading += (sender, e) => count++;
                Assert.True(host.Box.LoadFlow(xml));

                // Such a document reports LoadVersion 1.0. Skin -2 becomes NodeImageType -2 and
                // the last node value becomes the Remark.
                Assert.Equal(new Version(1, 0), host.Box.LoadVersion);
                Assert.Equal(2, count);
                FlowNode begin = (FlowNode)host.Box.Items[0];
                FlowNode end = (FlowNode)host.Box.Items[1];
                FlowLine line = (FlowLine)host.Box.Items[2];
                FlowLine old = (FlowLine)host.Box.Items[3];
                Assert.Equal(new Rectangle(100, 50, 60, 40), begin.Bounds);
                Assert.Equal("乙", end.Remark);
                Assert.Equal(-2, end.NodeImageType);
                // The flat="1" line binds both ends to nodes (begin at Right, end at Left) with
                // width 2. On the flat="0" line only the end is bound: (330,50) is the midpoint of
                // the end node's top edge (300..360 at y=50), giving the Top anchor.
                Assert.Same(begin, line.NodeBegin);
                Assert.Equal(AnchorKind.Right, line.AnchorBegin);
                Assert.Same(end, line.NodeEnd);
                Assert.Equal(AnchorKind.Left, line.AnchorEnd);
                Assert.Equal(2, line.LineWidth);
                Assert.Equal("连线", line.Name);
                Assert.Null(old.NodeBegin);
                Assert.Same(end, old.NodeEnd);
                Assert.Equal(AnchorKind.Top, old.AnchorEnd);
                Assert.Equal("旧线", old.Name);

                // Every loaded item gets its own ID, and a node added afterwards gets an ID above
                // the highest loaded one.
                Assert.Equal(4, host.Box.Items.Select(item => item.ItemID).Distinct().Count());
                int highest = host.Box.Items.Max(item => item.ItemID);
                Assert.True(host.Box.NewNode().ItemID > highest);
            }
        }

        /// <summary>
        /// Empty bytes, a null stream, an empty string, truncated XML and an unknown version 9.9
        /// all return false. The node added before them is gone afterwards, so Items ends up empty.
        /// </summary>
        [Fact]
        public void Load_EmptyMalformedOrUnknownVersion_GivesFalse()
        {
            using (Host host = new Host())
            {
                host.Box.NewNode();
                Assert.False(host.Box.LoadFlow(new byte[0]));
                Assert.False(host.Box.LoadFlow((Stream)null));
                Assert.False(host.Box.LoadFlow(""));
                Assert.False(host.Box.LoadFlow("<FlowSetting"));
                Assert.False(host.Box.LoadFlow("<FlowSetting Version=\"9.9\" />"));
                Assert.Empty(host.Box.Items);
            }
        }

        /// <summary>
        /// Wraps each value in its own &lt;v&gt; element, in order, and joins them into one string.
        /// </summary>
        private static string Values(params object[] values)
        {
            return string.Concat(values.Select(value => "<v>" + value + "</v>"));
        }
    }
}
