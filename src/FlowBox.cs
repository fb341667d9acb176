/*
 * Hosts a flow-chart editor: a canvas control plus an ItemManager that does the hit-testing,
 * drawing and selection, while this control gates each action by BoxMode, checks the flow graph
 * and converts it to and from XML. The constructor wires the canvas's mouse, paint and
 * double-click events and the key control's KeyDown to handlers that forward to whatever
 * ItemManager the _itemManager field holds at that moment. ClearFlow and two of the LoadFlow
 * overloads replace that manager outright, so flow data lives only in the newest instance.
 * CheckFlow rebuilds each node's predecessor and successor lists and sorts nodes into begin, end,
 * general and alone lists that stay filled until the next check. Saving writes the 1.1 layout, and
 * loading reads either the 1.0 "WorkFlow" layout or the 1.1 "FlowSetting" layout before binding
 * lines to nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    /// <summary>
    /// 流程编辑控件类
    /// </summary>
    public partial class FlowBox : UserControl
    {
        /// <summary>
        /// 默认构造函数。
        /// </summary>
        public FlowBox()
        {
            // Must run first: canvasBox and the menus are created here, and every later statement
            // in the constructor dereferences canvasBox.
            InitializeComponent();

            // The manager receives both this control and the canvas. ClearFlow and the stream and
            // string LoadFlow overloads later create a fresh one in the same way.
            _itemManager = new ItemManager(this, canvasBox);

            // Sets a starting canvas size so that an empty control shows a canvas of the default
            // dimensions before any flow is loaded.
            canvasBox.SetCanvasSize(Consts.CANVAS_SIZE_DEFAULT);
            // Bitmap(Type, string) loads an embedded resource whose name is resolved against the
            // namespace of this control's type, and it throws if the resource is absent. The image
            // goes on CanvasControl.BackgroundImage, not on the CanvasBackgroundImage property
            // exposed further down.
            canvasBox.CanvasControl.BackgroundImage = new Bitmap(this.GetType(), "Images.backImage1.gif");
            // The handlers hang off CanvasControl, not canvasBox, and each one reads _itemManager
            // when it runs, so replacing the manager needs no re-subscription.
            canvasBox.CanvasControl.MouseDown += new MouseEventHandler(flowCanvas_MouseDown);
            canvasBox.CanvasControl.MouseMove += new MouseEventHandler(flowCanvas_MouseMove);
            canvasBox.CanvasControl.MouseUp += new MouseEventHandler(flowCanvas_MouseUp);
            canvasBox.CanvasControl.Paint += new PaintEventHandler(flowCanvas_Paint);
            canvasBox.CanvasControl.MouseDoubleClick += new MouseEventHandler(flowCanvas_MouseDoubleClick);
            // Keyboard input comes from a separate KeyControl on the canvas box, not from the
            // canvas control that receives the mouse events.
            canvasBox.KeyControl.KeyDown += new KeyEventHandler(keyControl_KeyDown);
        }

        #region Properties、Fields

        /// <summary>
        /// Set in the constructor and replaced by ClearFlow and by the stream and string LoadFlow
        /// overloads. All delegating members read it at call time.
        /// </summary>
        private ItemManager _itemManager = null;
        /// <summary>
        /// Starts in Edit mode. GetNodeDoubleClickEventHandler compares modes with &lt;, so the
        /// numeric order of the FlowBoxMode values matters.
        /// </summary>
        private FlowBoxMode _flowBoxMode = FlowBoxMode.Edit;
        /// <summary>
        /// Defaults to 1.1 and is changed only by LoadFlowByVersion, which sets it before the
        /// matching loader runs, so it changes even when that loader then throws.
        /// </summary>
        private Version _loadVersion = new Version(1, 1);
        private string _flowName = null;
        /// <summary>
        /// This list and the six lists below are CheckFlow's outputs. They are cleared at the start
        /// of every check and exposed by reference through read-only properties, so a caller's
        /// saved reference sees later checks.
        /// </summary>
        private List<FlowLine> _incompleteLines = new List<FlowLine>();
        private List<FlowLine> _checkedLines = new List<FlowLine>();
        private List<FlowNode> _aloneNodes = new List<FlowNode>();
        private List<FlowNode> _beginNodes = new List<FlowNode>();
        private List<FlowNode> _endNodes = new List<FlowNode>();
        private List<FlowNode> _generalNodes = new List<FlowNode>();
        private List<FlowNode> _checkedNodes = new List<FlowNode>();

        /// <summary>
        /// 获取或设置流程名称。
        /// </summary>
        public string FlowName
        {
            // Only the 1.1 loader and ClearFlow change the name internally; a 1.0 load leaves the
            // previous value in place.
            get
            {
                return _flowName;
            }
            set
            {
                _flowName = value;
            }
        }
        /// <summary>
        /// 获取流程编辑控件数据加载版本。
        /// </summary>
        public Version LoadVersion
        {
            // Reports which format the last successful root detection found, 1.0 or 1.1.
            get
            {
                return _loadVersion;
            }
        }
        /// <summary>
        /// 获取或设置流程编辑控件模式。
        /// </summary>
        public FlowBoxMode BoxMode
        {
            get
            {
                return _flowBoxMode;
            }
            set
            {
                // Assigning the current mode again does nothing, so the selection is kept.
                if (_flowBoxMode != value)
                {
                    // The field is updated before ClearSelection runs. Because ClearSelection
                    // returns early in Display mode, switching into Display leaves the current
                    // selection as it is, while switching to any other mode clears it.
                    _flowBoxMode = value;
                    _itemManager.BoxMode = value;
                    ClearSelection();
                }
            }
        }
        /// <summary>
        /// 获取或设置画布大小。
        /// </summary>
        public Size CanvasSize
        {
            get
            {
                return canvasBox.CanvasSize;
            }
            set
            {
                // The items are refreshed after resizing so that they redraw against the new
                // canvas bounds.
                canvasBox.SetCanvasSize(value);
                _itemManager.RefreshItems();
            }
        }
        /// <summary>
        /// 获取或设置画布背景图片。
        /// </summary>
        public Image CanvasBackgroundImage
        {
            get
            {
                return canvasBox.CanvasBackgroundImage;
            }
            // Unlike CanvasSize, this setter does not refresh the items.
            set
            {
                canvasBox.CanvasBackgroundImage = value;
            }
        }
        /// <summary>
        /// 获取画布图片。
        /// </summary>
        public Image CanvasImage
        {
            get
            {
                return canvasBox.CanvasImage;
            }
        }
        /// <summary>
        /// 获取画布控件。
        /// </summary>
        public Control CanvasControl
        {
            get
            {
                return canvasBox.CanvasControl;
            }
        }
        /// <summary>
        /// 获取所有项。
        /// </summary>
        public List<FlowItem> Items
        {
            // Read from the current manager each time. After a load or ClearFlow this returns the
            // new manager's list.
            get
            {
                return _itemManager.Items;
            }
        }
        /// <summary>
        /// 获取已选择的项。
        /// </summary>
        public List<FlowItem> SelectedItems
        {
            get
            {
                // Filled by the manager's mouse handling, SelectAllItems and ClearSelection.
                return _itemManager.SelectedItems;
            }
        }
        /// <summary>
        /// 获取已删除的节点列表。
        /// </summary>
        public List<FlowNode> DeletedNodes
        {
            get
            {
                // UndeleteNodeByNodeCode moves nodes from this list back into Items.
                return _itemManager.DeletedNodes;
            }
        }
        /// <summary>
        /// 获取所有的节点列表。
        /// </summary>
        public List<FlowNode> AllNodes
        {
            get
            {
                // Both loaders add every node they create to this list, besides adding it to
                // Items.
                return _itemManager.AllNodes;
            }
        }

        #endregion

        #region 对各事件处理方法的处理

        private void flowCanvas_Paint(object sender, PaintEventArgs e)
        {
            // In Display mode nothing extra is painted, so no rubber-band selection rectangle
            // appears.
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return;
            }

            // Smoothing is set on the paint Graphics before the selection rectangle is drawn, so
            // it is drawn with that mode.
            canvasBox.SetSmoothingMode(e.Graphics);
            _itemManager.RefreshMouseSelectRect(e.Graphics);
        }
        private void flowCanvas_MouseDown(object sender, MouseEventArgs e)
        {
            // Display mode blocks all mouse editing. The four mouse handlers share this guard.
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return;
            }

            // The manager decides between starting a selection, a drag or a drawing, based on its
            // own state.
            _itemManager.MouseDown(e);
        }
        private void flowCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return;
            }

            _itemManager.MouseMove(e);
        }
        private void flowCanvas_MouseUp(object sender, MouseEventArgs e)
        {
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return;
            }

            // MouseUp ends whatever the manager started on MouseDown.
            _itemManager.MouseUp(e);
        }
        private void flowCanvas_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return;
            }

            // The handler is fetched before the hit test. When no one has subscribed, or the mode
            // is below LimitEdit, the manager's MouseDoubleClick is not called at all.
            NodeDoubleClickEventHandler handler = GetNodeDoubleClickEventHandler();
            if (handler == null)
            {
                return;
            }

            // Gives the node under the pointer or null. Only a node result raises NodeDoubleClick,
            // so a double-click on a line or on empty canvas raises nothing.
            FlowNode node = _itemManager.MouseDoubleClick(e);
            if (node != null)
            {
                handler(this, new NodeEventArgs(node));
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 让流程编辑控件停止绘制项目。
        /// </summary>
        public void StopDrawingItem()
        {
            // Not gated by mode, so it can cancel an in-progress drawing even after the mode has
            // changed.
            _itemManager.StopDrawingItem();
        }
        /// <summary>
        /// 获取流程编辑控件绘制节点。
        /// </summary>
        public FlowNode DrawingNode()
        {
            // Drawing and creation require exactly Edit mode, so LimitEdit and Display both get
            // null here and in the creation methods below.
            if (_flowBoxMode != FlowBoxMode.Edit)
            {
                return null;
            }
            return _itemManager.DrawingNode();
        }
        /// <summary>
        /// 获取流程编辑控件绘制线路。
        /// </summary>
        public FlowLine DrawingLine()
        {
            if (_flowBoxMode != FlowBoxMode.Edit)
            {
                return null;
            }
            return _itemManager.DrawingLine();
        }
        /// <summary>
        /// 新增流程节点。
        /// </summary>
        public FlowNode NewNode()
        {
            if (_flowBoxMode != FlowBoxMode.Edit)
            {
                return null;
            }
            // Any mode other than Edit makes the creation overloads return null without creating
            // anything.
            return _itemManager.NewNode();
        }
        /// <summary>
        /// 在画布的指定位置新增流程节点。
        /// </summary>
        public FlowNode NewNode(Point location)
        {
            if (_flowBoxMode != FlowBoxMode.Edit)
            {
                return null;
            }
            return _itemManager.NewNode(location);
        }
        /// <summary>
        /// 新增流程线路。
        /// </summary>
        public FlowLine NewLine()
        {
            if (_flowBoxMode != FlowBoxMode.Edit)
            {
                return null;
            }
            return _itemManager.NewLine();
        }
        /// <summary>
        /// 在画布的指定位置新增流程线路。
        /// </summary>
        public FlowLine NewLine(Point pointBegin, Point pointEnd)
        {
            if (_flowBoxMode != FlowBoxMode.Edit)
            {
                return null;
            }
            // The two points are canvas coordinates passed straight to the manager; this method
            // does not attach the line to any nodes.
            return _itemManager.NewLine(pointBegin, pointEnd);
        }
        /// <summary>
        /// 刷新画布项。
        /// </summary>
        public void RefreshItems()
        {
            // Not gated by mode, so display-only hosts can still force a redraw.
            _itemManager.RefreshItems();
        }
        /// <summary>
        /// 清除所有选定的项。
        /// </summary>
        public void ClearSelection()
        {
            // Selection is allowed in every mode except Display, which is broader than the
            // Edit-only deletion methods.
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return;
            }

            _itemManager.ClearSelection();
            // Changing the selection alone does not repaint, so a refresh follows each selection
            // or deletion change in these methods.
            _itemManager.RefreshItems();
        }
        /// <summary>
        /// 全部选定项。
        /// </summary>
        public void SelectAllItem()
        {
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return;
            }

            _itemManager.SelectAllItems();
            _itemManager.RefreshItems();
        }
        /// <summary>
        /// 删除全部项。
        /// </summary>
        public void DeleteAllItem()
        {
            // Deletion requires exactly Edit mode; LimitEdit can select and move items but cannot
            // delete them.
            if (_flowBoxMode != FlowBoxMode.Edit)
            {
                return;
            }

            _itemManager.DeleteAllItems();
            _itemManager.RefreshItems();
        }
        /// <summary>
        /// 删除已选定项。
        /// </summary>
        public void DeleteSelectedItem()
        {
            if (_flowBoxMode != FlowBoxMode.Edit)
            {
                return;
            }

            _itemManager.DeleteSelectedItems();
            _itemManager.RefreshItems();
        }
        /// <summary>
        /// 根据代码恢复项已删除的节点。
        /// </summary>
        public void UndeleteNodeByNodeCode(string nodeCode)
        {
            // Matches on ItemCode, the internal code that lines use to reference nodes, not on the
            // user Code. The method is not gated by mode and does not refresh the canvas, so
            // callers must call RefreshItems themselves.
            foreach (FlowNode node in _itemManager.DeletedNodes)
            {
                if (node.ItemCode == nodeCode)
                {
                    // The loop breaks right after this Remove. Continuing the foreach after
                    // changing DeletedNodes would throw InvalidOperationException, and it also
                    // means only the first node with a matching code is restored.
                    _itemManager.DeletedNodes.Remove(node);
                    _itemManager.Items.Add(node);
                    // A node that was never persisted (Detached or Added) comes back as Added. Any
                    // other state comes back as Unchanged, so a restored, previously saved node is
                    // treated as unmodified.
                    if (node.NodeState == FlowNodeState.Detached ||
                        node.NodeState == FlowNodeState.Added)
                    {
                        node.NodeState = FlowNodeState.Added;
                    }
                    else
                    {
                        node.NodeState = FlowNodeState.Unchanged;
                    }
                    
                    break;
                }
            }
        }

        /// <summary>
        /// 获取不完整的线路。
        /// </summary>
        public List<FlowLine> IncompleteLines
        {
            get
            {
                return _incompleteLines;
            }
        }
        /// <summary>
        /// 获取已检查的线路。
        /// </summary>
        public List<FlowLine> CheckedLines
        {
            get
            {
                return _checkedLines;
            }
        }
        /// <summary>
        /// 获取独立的节点。
        /// </summary>
        public List<FlowNode> AloneNodes
        {
            get
            {
                return _aloneNodes;
            }
        }
        /// <summary>
        /// 获取起始节点。
        /// </summary>
        public List<FlowNode> BeginNodes
        {
            get
            {
                return _beginNodes;
            }
        }
        /// <summary>
        /// 获取终止节点。
        /// </summary>
        public List<FlowNode> EndNodes
        {
            get
            {
                return _endNodes;
            }
        }
        /// <summary>
        /// 获取一般节点。
        /// </summary>
        public List<FlowNode> GeneralNodes
        {
            get
            {
                return _generalNodes;
            }
        }
        /// <summary>
        /// 获取已检查的节点。
        /// </summary>
        public List<FlowNode> CheckedNodes
        {
            get
            {
                return _checkedNodes;
            }
        }
        /// <summary>
        /// 检查流程的有效性。
        /// </summary>
        public bool CheckFlow()
        {
            // All seven result lists are emptied so that each check reflects only the current
            // items.
            _incompleteLines.Clear();
            _checkedLines.Clear();
            _beginNodes.Clear();
            _endNodes.Clear();
            _generalNodes.Clear();
            _checkedNodes.Clear();
            _aloneNodes.Clear();
            
            bool ok = true;

            #region 找出未连线的节点及线

            // Iterates every item once. An item is tested as a line and then as a node, and it
            // matches at most one of the two.
            foreach (FlowItem item in Items)
            {
                FlowLine line = item as FlowLine;
                if (line != null)
                {
                    // A line counts as incomplete when either end is unanchored. It is still added
                    // to _checkedLines, so that list holds every line.
                    if (line.AnchorBegin == AnchorKind.None ||
                        line.AnchorEnd == AnchorKind.None)
                    {
                        _incompleteLines.Add(line);
                    }
                    _checkedLines.Add(line);
                }

                FlowNode node = item as FlowNode;
                if (node != null)
                {
                    // Predecessor and successor lists are rebuilt from scratch on every check.
                    // Passing null below tells the helpers to fill this node's own lists.
                    node.PreNodes.Clear();
                    node.NextNodes.Clear();
                    _checkedNodes.Add(node);

                    // The traversal passes through skippable nodes. For A -> B(CanSkip) -> C,
                    // A.NextNodes becomes [B, C], because B may be skipped.
                    SetNextNodes(node, null);
                    SetPreNodes(node, null);

                    // An explicit Begin, End or Alone type decides the classification directly.
                    // Only the remaining types are inferred from neighbours.
                    if (node.NodeType == FlowNodeType.Begin)
                    {
                        node.CheckedNodeType = FlowNodeType.Begin;
                        _beginNodes.Add(node);
                    }
                    else if (node.NodeType == FlowNodeType.End)
                    {
                        node.CheckedNodeType = FlowNodeType.End;
                        _endNodes.Add(node);
                        // A skippable End node fails the check, but classification continues so
                        // the result lists are still complete.
                        if (node.CanSkip)
                        {
                            ok = false;
                        }
                    }
                    else if (node.NodeType == FlowNodeType.Alone)
                    {
                        node.CheckedNodeType = FlowNodeType.Alone;
                        _aloneNodes.Add(node);
                    }
                    else
                    {
                        // A non-explicit node becomes a begin when some reachable predecessor is a
                        // skippable Begin node. For Begin(CanSkip) -> X -> End, X.PreNodes is
                        // [Begin], so X is classified as Begin.
                        bool isBegin = false;
                        bool isEnd = false;

                        foreach (FlowNode preNode in node.PreNodes)
                        {
                            if (preNode.NodeType == FlowNodeType.Begin && preNode.CanSkip)
                            {
                                isBegin = true;
                                break;
                            }
                        }
                        // In the same way, reaching a skippable End node through the successor
                        // chain marks the node as an end.
                        foreach (FlowNode nextNode in node.NextNodes)
                        {
                            if (nextNode.NodeType == FlowNodeType.End && nextNode.CanSkip)
                            {
                                isEnd = true;
                                break;
                            }
                        }

                        // A node that is both an effective begin and an effective end is
                        // classified as Alone.
                        if (isBegin && isEnd)
                        {
                            node.CheckedNodeType = FlowNodeType.Alone;
                            _aloneNodes.Add(node);
                        }
                        else if (isBegin)
                        {
                            node.CheckedNodeType = FlowNodeType.Begin;
                            _beginNodes.Add(node);
                        }
                        else if (isEnd)
                        {
                            node.CheckedNodeType = FlowNodeType.End;
                            _endNodes.Add(node);
                        }
                        else
                        {
                            node.CheckedNodeType = FlowNodeType.General;
                            _generalNodes.Add(node);
                        }
                    }
                }
            }

            #endregion

            #region 判断修理流程定义正确性。

            // The flow is valid only with no incomplete lines, at least one begin and at least one
            // end, where derived begins and ends count too. General and alone nodes do not affect
            // the result.
            if (_incompleteLines.Count > 0)
            {
                ok = false;
            }

            if (_beginNodes.Count == 0)
            {
                ok = false;
            }

            if (_endNodes.Count == 0)
            {
                ok = false;
            }

            return ok;

            #endregion
        }
        /// <summary>
        /// 清空流程。
        /// </summary>
        public void ClearFlow()
        {
            // Resets only the name and the items. Canvas size, background and LoadVersion keep
            // their current values, and the method is not gated by mode.
            _flowName = null;
            _itemManager = new ItemManager(this, canvasBox);
            _itemManager.RefreshItems();
        }
        /// <summary>
        /// 将流程编辑控件内的流程保存到字节数组。
        /// </summary>
        public byte[] SaveFlow()
        {
            // Returns null in Display mode and also when the stream overload reports failure.
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream())
            {
                // The bytes are taken only after a successful write; ToArray copies the whole
                // buffer regardless of the stream's position.
                if (SaveFlow(stream))
                {
                    return stream.ToArray();
                }
            }

            return null;
        }
        /// <summary>
        /// 将流程编辑控件内的流程保存到数据流。
        /// </summary>
        public bool SaveFlow(Stream stream)
        {
            // Returns false for Display mode, a null stream, a null document, or any exception
            // during building or writing. The XML is written from the stream's current position,
            // which is not rewound first.
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return false;
            }
            if (stream == null)
            {
                return false;
            }

            try
            {
                XmlDocument xmlDoc = SaveFlowXmlDoc();
                if (xmlDoc != null)
                {
                    // XmlDocument.Save writes the declaration node created in SaveFlowXmlDoc_1_1,
                    // which names utf-8.
                    xmlDoc.Save(stream);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 获取流程编辑控件内的流程的XML字符串。
        /// </summary>
        public string SaveFlowXml()
        {
            // Unlike SaveFlow(Stream), there is no try here, so exceptions thrown while building
            // the document reach the caller.
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return null;
            }

            XmlDocument xmlDoc = SaveFlowXmlDoc();
            return xmlDoc.OuterXml;
        }
        /// <summary>
        /// 获取流程编辑控件内的流程的XmlDocument对象。
        /// </summary>
        public XmlDocument SaveFlowXmlDoc()
        {
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return null;
            }

            // Saving has a single output format, the 1.1 layout, whatever version was loaded.
            return SaveFlowXmlDoc_1_1();
        }
        /// <summary>
        /// 以指定的字节数组加载流程，并显示于流程编辑控件内。
        /// </summary>
        public bool LoadFlow(byte[] bytes)
        {
            // A null or empty array returns false before any manager is replaced, so the current
            // flow stays on screen. The stream and string overloads clear it even on bad input.
            if (bytes == null || bytes.Length == 0)
            {
                return false;
            }

            using (MemoryStream stream = new MemoryStream(bytes))
            {
                // Reading starts at the first byte of the supplied array.
                stream.Position = 0;
                return LoadFlow(stream);
            }
        }
        /// <summary>
        /// 在指定的数据流中加载流程，并显示于流程编辑控件内。
        /// </summary>
        public bool LoadFlow(Stream stream)
        {
            // The old flow is discarded before the input is checked, so a null stream leaves an
            // empty canvas and returns false. Loading is not gated by mode and works in Display
            // mode too.
            _itemManager = new ItemManager(this, canvasBox);
            if (stream == null)
            {
                _itemManager.RefreshItems();
                return false;
            }

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(stream);
                // Any parsing or conversion error lands in the catch. Items added before the error
                // stay in the new manager and are drawn by the refresh there.
                bool ok = LoadFlowByVersion(xmlDoc);
                _itemManager.RefreshItems();
                return ok;
            }
            catch
            {
                // Refreshing after a failed load keeps the canvas in step with whatever the new
                // manager holds.
                _itemManager.RefreshItems();
                return false;
            }
        }
        /// <summary>
        /// 在指定的XML字符串中加载流程，并显示于流程编辑控件内。
        /// </summary>
        public bool LoadFlow(string xml)
        {
            _itemManager = new ItemManager(this, canvasBox);
            // Whitespace-only text is rejected like null, after the current flow has already been
            // cleared.
            if (string.IsNullOrWhiteSpace(xml))
            {
                _itemManager.RefreshItems();
                return false;
            }

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xml);
                bool ok = LoadFlowByVersion(xmlDoc);
                _itemManager.RefreshItems();
                return ok;
            }
            catch
            {
                _itemManager.RefreshItems();
                return false;
            }
        }

        #endregion

        #region 事件私有方法

        /// <summary>
        /// 获取节点双击事件的委托。
        /// </summary>
        private NodeDoubleClickEventHandler GetNodeDoubleClickEventHandler()
        {
            // Any mode whose value is below LimitEdit receives no double-click handler, so the
            // event is suppressed without an explicit mode list.
            if (_flowBoxMode < FlowBoxMode.LimitEdit)
            {
                return null;
            }
                        
            // Events is the Component's EventHandlerList. The indexer returns null when no one has
            // subscribed, and otherwise the combined delegate of every subscriber.
            return (NodeDoubleClickEventHandler)Events[EventNodeDoubleClick];
        }
        /// <summary>
        /// 获取载入节点时事件的委托。
        /// </summary>
        private FlowNodeLoadingEventHandler GetFlowNodeLoadingEventHandler()
        {
            // No mode check, so FlowNodeLoading is raised during loads in every mode.
            return (FlowNodeLoadingEventHandler)Events[EventFlowNodeLoading];
        }

        #endregion

        #region 检查方法辅助私有方法

        /// <summary>
        /// 设置节点的前置节点。
        /// </summary>
        private void SetPreNodes(FlowNode node, List<FlowNode> preNodes)
        {
            // The first call passes null and gets the node's own PreNodes. Recursive calls pass
            // that same list down, so every predecessor found along the chain accumulates in the
            // starting node's list.
            preNodes = (preNodes == null ? node.PreNodes : preNodes);

            foreach (FlowLine line in node.InLines)
            {
                // Only lines whose begin end is anchored count as incoming connections, even if
                // NodeBegin is set.
                if (line.AnchorBegin == AnchorKind.None)
                {
                    continue;
                }

                FlowNode preNode = line.NodeBegin;
                // The Contains test stops duplicates and also ends recursion on cycles. For
                // A(CanSkip) -> B(CanSkip) -> A, each node is added once and the walk stops.
                if (preNode != null && !preNodes.Contains(preNode))
                {
                    preNodes.Add(preNode);
                    // The walk continues only through skippable nodes. A predecessor that cannot
                    // be skipped is recorded, but the nodes behind it are not.
                    if (preNode.CanSkip)
                    {
                        SetPreNodes(preNode, preNodes);
                    }
                }
            }
        }
        /// <summary>
        /// 设置节点的后置节点。
        /// </summary>
        private void SetNextNodes(FlowNode node, List<FlowNode> nextNodes)
        {
            // Mirrors SetPreNodes in the forward direction: outgoing lines with an anchored end,
            // recursing through skippable successors into the starting node's NextNodes.
            nextNodes = (nextNodes == null ? node.NextNodes : nextNodes);

            foreach (FlowLine line in node.OutLines)
            {
                if (line.AnchorEnd == AnchorKind.None)
                {
                    continue;
                }

                FlowNode nextNode = line.NodeEnd;
                if (nextNode != null && !nextNodes.Contains(nextNode))
                {
                    nextNodes.Add(nextNode);
                    if (nextNode.CanSkip)
                    {
                        SetNextNodes(nextNode, nextNodes);
                    }
                }
            }
        }

        #endregion

        #region XmlDocument保存空间模型

        /// <summary>
        /// Builds a FlowSetting root with Version, ManagerCode and NewItemID attributes and
        /// FlowName, CanvasSize and FlowItems children. LoadFlow_1_1 reads back every one of these
        /// names, so renaming any of them breaks loading of saved data.
        /// </summary>
        private XmlDocument SaveFlowXmlDoc_1_1()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null));

            XmlNode boxState = xmlDoc.CreateElement("FlowSetting");
            XmlAttribute version = xmlDoc.CreateAttribute("Version");
            // This literal must match the case label in LoadFlowByVersion, or saved flows will not
            // load.
            version.Value = "1.1";
            boxState.Attributes.Append(version);
            
            XmlAttribute managerCode = xmlDoc.CreateAttribute("ManagerCode");
            managerCode.Value = _itemManager.ManagerCode;
            boxState.Attributes.Append(managerCode);

            XmlAttribute newItemID = xmlDoc.CreateAttribute("NewItemID");
            // The stored value is passed back to SetNewItemID on load, so IDs for items created
            // after a reload continue from it.
            newItemID.Value = _itemManager.GetNewItemID().ToString();
            boxState.Attributes.Append(newItemID);

            XmlNode flowName = xmlDoc.CreateElement("FlowName");
            // Free text such as the name, code and remark is written as CDATA, so markup
            // characters in it need no escaping.
            flowName.AppendChild(xmlDoc.CreateCDataSection(_flowName));
            boxState.AppendChild(flowName);

            XmlNode canvasSize = xmlDoc.CreateElement("CanvasSize");
            // Values of structured types go through Converter.ToXMLString, and the loader parses
            // them with the matching Converter.ToObject<T>, so the two must stay paired.
            canvasSize.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(CanvasSize)));
            boxState.AppendChild(canvasSize);

            XmlNode flowItems = xmlDoc.CreateElement("FlowItems");
            foreach (FlowItem item in _itemManager.Items)
            {
                XmlNode flowItem = xmlDoc.CreateElement("FlowItem");

                //ItemID，用于表内关联。
                XmlAttribute itemID = xmlDoc.CreateAttribute("ItemID");
                // Lines refer to their nodes below by ItemCode, so ItemID only has to be unique
                // within one document.
                itemID.Value = item.ItemID.ToString();
                flowItem.Attributes.Append(itemID);

                //ItemCode，用于表间关联。
                XmlAttribute itemCode = xmlDoc.CreateAttribute("ItemCode");
                itemCode.Value = item.ItemCode;
                flowItem.Attributes.Append(itemCode);

                //ItemType。
                XmlAttribute itemType = xmlDoc.CreateAttribute("ItemType");
                // The loader compares this name only with FlowNode and FlowLine, so an item whose
                // runtime type has any other name is written here but skipped when the flow is
                // loaded.
                itemType.Value = item.GetType().Name;
                flowItem.Attributes.Append(itemType);

                //用户可存储的ID。
                XmlNode id = xmlDoc.CreateElement("ID");
                id.AppendChild(xmlDoc.CreateTextNode(item.ID.ToString()));
                flowItem.AppendChild(id);

                //用户可存储的Code。
                XmlNode code = xmlDoc.CreateElement("Code");
                code.AppendChild(xmlDoc.CreateCDataSection(item.Code));
                flowItem.AppendChild(code);

                //用户可存储的Name。
                XmlNode name = xmlDoc.CreateElement("Name");
                name.AppendChild(xmlDoc.CreateCDataSection(item.Name));
                flowItem.AppendChild(name);

                //用户可存储的Remark。
                XmlNode remark = xmlDoc.CreateElement("Remark");
                remark.AppendChild(xmlDoc.CreateCDataSection(item.Remark));
                flowItem.AppendChild(remark);

                //项名称显示状态。
                XmlNode showName = xmlDoc.CreateElement("ShowName");
                showName.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(item.ShowName)));
                flowItem.AppendChild(showName);

                //字体。
                XmlNode font = xmlDoc.CreateElement("Font");
                font.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(item.Font)));
                flowItem.AppendChild(font);

                //字体颜色。
                XmlNode fontColor = xmlDoc.CreateElement("FontColor");
                fontColor.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(item.FontColor)));
                flowItem.AppendChild(fontColor);

                //用户可存储的Serializable对象。
                XmlNode ts = xmlDoc.CreateElement("TS");
                // The TS element is always present and stays empty when there is no tag. The
                // loader treats empty or whitespace text as null.
                if (item.TagSerializable != null)
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        BinaryFormatter binaryFmt = new BinaryFormatter();
                        binaryFmt.Serialize(memStream, item.TagSerializable);
                        // The BinaryFormatter payload is stored as Base64 text. The tag's type
                        // must be serializable, or Serialize throws and the save fails.
                        ts.AppendChild(xmlDoc.CreateTextNode(Convert.ToBase64String(memStream.ToArray(), 0, (int)memStream.Length)));
                    }
                }
                flowItem.AppendChild(ts);

                // Node-only elements follow. A line gets its own set in the next block instead.
                if (item is FlowNode)
                {
                    FlowNode node = item as FlowNode;
                    
                    //图元边界。
                    XmlNode bounds = xmlDoc.CreateElement("Bounds");
                    bounds.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(node.Bounds)));
                    flowItem.AppendChild(bounds);
                    
                    //图元边界宽度。
                    XmlNode borderWidth = xmlDoc.CreateElement("BorderWidth");
                    borderWidth.AppendChild(xmlDoc.CreateTextNode(node.BorderWidth.ToString()));
                    flowItem.AppendChild(borderWidth);

                    //图元边界颜色。
                    XmlNode borderColor = xmlDoc.CreateElement("BorderColor");
                    borderColor.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(node.BorderColor)));
                    flowItem.AppendChild(borderColor);

                    //图元填充颜色。
                    XmlNode fillColor = xmlDoc.CreateElement("FillColor");
                    // When no fill colour is set, the element is written empty rather than left
                    // out, since the loader selects it unconditionally.
                    if (node.FillColor.HasValue)
                    {
                        fillColor.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(node.FillColor)));
                    }
                    flowItem.AppendChild(fillColor);
                                        
                    //图元是否可跳过标志。
                    XmlNode canSkip = xmlDoc.CreateElement("CanSkip");
                    canSkip.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(node.CanSkip)));
                    flowItem.AppendChild(canSkip);
                    
                    //图元图标类型。
                    XmlNode nodeImageType = xmlDoc.CreateElement("NodeImageType");
                    // A built-in image type and a custom image are exclusive. The image is written
                    // only when no type is set, and the loader reads NodeImage only in that same
                    // case.
                    if (node.NodeImageType.HasValue)
                    {
                        nodeImageType.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(node.NodeImageType)));
                    }
                    flowItem.AppendChild(nodeImageType);
                    
                    //图元图标。
                    XmlNode nodeImage = xmlDoc.CreateElement("NodeImage");
                    if (!node.NodeImageType.HasValue && node.NodeImage != null)
                    {
                        nodeImage.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(node.NodeImage)));
                    }
                    flowItem.AppendChild(nodeImage);
                }

                if (item is FlowLine)
                {
                    FlowLine line = item as FlowLine;
                    
                    //线路绘制起始点
                    XmlNode pointBegin = xmlDoc.CreateElement("PointBegin");
                    pointBegin.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(line.PointBegin)));
                    flowItem.AppendChild(pointBegin);

                    //线路绘制结束点
                    XmlNode pointEnd = xmlDoc.CreateElement("PointEnd");
                    pointEnd.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(line.PointEnd)));
                    flowItem.AppendChild(pointEnd);

                    //线条颜色
                    XmlNode lineColor = xmlDoc.CreateElement("LineColor");
                    lineColor.AppendChild(xmlDoc.CreateTextNode(Converter.ToXMLString(line.LineColor)));
                    flowItem.AppendChild(lineColor);

                    //线条宽度
                    XmlNode lineWidth = xmlDoc.CreateElement("LineWidth");
                    lineWidth.AppendChild(xmlDoc.CreateTextNode(line.LineWidth.ToString()));
                    flowItem.AppendChild(lineWidth);

                    //线路的起始连接节点编码
                    XmlNode anchorBegin = xmlDoc.CreateElement("AnchorBegin");
                    // Saving also changes the live line: without a begin node its AnchorBegin is
                    // set to None, so the Kind attribute agrees with the empty element text.
                    if (line.NodeBegin==null)
                    {
                        line.AnchorBegin = AnchorKind.None;
                    }
                    else
                    {
                        anchorBegin.AppendChild(xmlDoc.CreateTextNode(line.NodeBegin.ItemCode));
                    }
                    // Kind is written even when it is None, because the loader reads the attribute
                    // without a null check.
                    XmlAttribute anchorBeginKind = xmlDoc.CreateAttribute("Kind");
                    anchorBeginKind.Value = Converter.ToXMLString(line.AnchorBegin);
                    anchorBegin.Attributes.Append(anchorBeginKind);
                    flowItem.AppendChild(anchorBegin);
                    
                    //线路的结束连接节点编码
                    XmlNode anchorEnd = xmlDoc.CreateElement("AnchorEnd");
                    // The same in-memory reset applies to the end anchor when no end node is
                    // attached.
                    if (line.NodeEnd == null)
                    {
                        line.AnchorEnd = AnchorKind.None;
                    }
                    else
                    {
                        anchorEnd.AppendChild(xmlDoc.CreateTextNode(line.NodeEnd.ItemCode));
                    }
                    XmlAttribute anchorEndKind = xmlDoc.CreateAttribute("Kind");
                    anchorEndKind.Value = Converter.ToXMLString(line.AnchorEnd);
                    anchorEnd.Attributes.Append(anchorEndKind);
                    flowItem.AppendChild(anchorEnd);
                }

                flowItems.AppendChild(flowItem);
            }
            boxState.AppendChild(flowItems);

            xmlDoc.AppendChild(boxState);

            return xmlDoc;
        }

        #endregion

        #region XmlDocument载入流程

        /// <summary>
        /// 根据版本从XML加载流程。
        /// </summary>
        private bool LoadFlowByVersion(XmlDocument xmlDoc)
        {
            // Returns false for a missing root, an unknown root name, or an unlisted 1.1 version
            // string. A FlowSetting root without a Version attribute throws instead, and the
            // public LoadFlow overloads turn that into false.
            bool ok = false;
            XmlNode root = xmlDoc.DocumentElement;

            if (root == null)
            {
                return ok;
            }
            
            // The old layout is recognised by its root name alone, since it carries no version
            // attribute.
            if ("WorkFlow" == root.Name)//兼容1.0
            {
                _loadVersion = new Version(1, 0);
                LoadFlow_1_0(root);
                ok = true;
            }
            else if ("FlowSetting" == root.Name)
            {
                // Only "1.1" is accepted. Any other value leaves ok false with nothing loaded and
                // LoadVersion unchanged.
                switch (root.Attributes["Version"].Value)
                {
                    case "1.1":
                        _loadVersion = new Version(1, 1);
                        LoadFlow_1_1(root);
                        ok = true;
                        break;
                    default:
                        break;
                }
            }

            return ok;
        }

        private void LoadFlow_1_0(XmlNode root)
        {
            // Item IDs are assigned sequentially: the first node gets 1, and lines continue
            // numbering after the last node.
            int itemID = 0;

            // The descendant search starts from the document root, so node elements are found at
            // any depth under an arrNodeList element.
            XmlNodeList nodeList = root.SelectNodes("//arrNodeList//node");
            foreach (XmlNode nodeItem in nodeList)
            {
                itemID++;

                XmlNodeList nodeChildItem = nodeItem.ChildNodes;

                int itemType = Convert.ToInt32(nodeItem.Attributes.Item(0).InnerText);

                // The second attribute is read positionally and becomes NodeImageType, so 1.0
                // nodes use a built-in image type rather than a stored image.
                int skinStyle = Convert.ToInt32(nodeItem.Attributes.Item(1).InnerText);
                
                // The old layout has no item codes, so each node gets a fresh GUID string, which
                // is what lines reference after a 1.1 save.
                FlowNode node = new FlowNode(_itemManager, itemID, Guid.NewGuid().ToString());

                node.NodeImageType = skinStyle;

                // Child elements are read by position: 0 name, 1 font family, 2 font size, 3 font
                // colour, 4 border colour, 5 fill colour, 6 height, 7 width, 8 left, 9 top, 17
                // remark. A missing child throws and fails the whole load.
                node.Name = nodeChildItem.Item(0).InnerText;

                string fontName = nodeChildItem.Item(1).InnerText;
                int fontSize = Convert.ToInt32(nodeChildItem.Item(2).InnerText);
                node.Font = new Font(fontName, fontSize);

                // Colours are stored as signed ARGB integers and passed to Color.FromArgb
                // unchanged.
                node.FontColor = Color.FromArgb(int.Parse(nodeChildItem.Item(3).InnerText));
                // The old layout has no border width, so it is set to zero.
                node.BorderWidth = 0;
                node.BorderColor = Color.FromArgb(int.Parse(nodeChildItem.Item(4).InnerText));
                node.FillColor = Color.FromArgb(int.Parse(nodeChildItem.Item(5).InnerText));

                int height = Convert.ToInt32(nodeChildItem.Item(6).InnerText);
                int width = Convert.ToInt32(nodeChildItem.Item(7).InnerText);
                int left = Convert.ToInt32(nodeChildItem.Item(8).InnerText);
                int top = Convert.ToInt32(nodeChildItem.Item(9).InnerText);
                // Height comes before width in the file, while Rectangle takes (x, y, width,
                // height), hence the reordering. For example, left 10, top 20, width 80 and height
                // 40 give Rectangle(10, 20, 80, 40).
                node.Bounds = new Rectangle(left, top, width, height);

                node.Remark = nodeChildItem.Item(17).InnerText;
                
                // The loading event is raised after the node's properties are set but before it is
                // added to Items, so handlers can adjust the node before it is drawn.
                FlowNodeLoadingEventHandler nodeLoadingHandler = GetFlowNodeLoadingEventHandler();
                if (nodeLoadingHandler != null)
                {
                    nodeLoadingHandler(this, new NodeEventArgs(node));
                }

                _itemManager.Items.Add(node);
                _itemManager.AllNodes.Add(node);
            }

            XmlNodeList lineList = root.SelectNodes("//arrLineList//line");
            foreach (XmlNode lineItem in lineList)
            {
                XmlNodeList lineChildItem = lineItem.ChildNodes;

                int itemType = Convert.ToInt32(lineItem.Attributes.Item(0).InnerText);

                // This second attribute picks one of two child layouts for the line. Any value
                // other than 0 or 1 leaves the line with only its two points.
                int flat = Convert.ToInt32(lineItem.Attributes.Item(1).InnerText);


                // IDs carry on after the nodes. With three nodes, the first line gets ID 4.
                FlowLine line = new FlowLine(_itemManager, ++itemID, Guid.NewGuid().ToString());



                // Children 0 to 3 are the begin and end coordinates in both layouts.
                int x1 = Convert.ToInt32(lineChildItem.Item(0).InnerText);
                int y1 = Convert.ToInt32(lineChildItem.Item(1).InnerText);
                int x2 = Convert.ToInt32(lineChildItem.Item(2).InnerText);
                int y2 = Convert.ToInt32(lineChildItem.Item(3).InnerText);
                line.PointBegin = new Point(x1, y1);
                line.PointEnd = new Point(x2, y2);

                if (flat == 1)
                {
                    // For flat 1: child 9 is the begin node index, 10 the end node index, 11 and
                    // 12 the anchor codes, 13 the width, 14 the colour and 15 the name. The text
                    // "null" means that end is not connected.
                    if (lineChildItem.Item(9).InnerText != "null")
                    {
                        int bId = Convert.ToInt32(lineChildItem.Item(9).InnerText);
                        // The index is a zero-based position in Items, where nodes were added
                        // first in file order. If the position holds a line, the cast yields null
                        // and this end stays unbound; an out-of-range index throws and fails the
                        // load.
                        line.NodeBegin = _itemManager.Items[bId] as FlowNode;
                        if (line.NodeBegin != null)
                        {
                            line.NodeBegin.OutLines.Add(line);

                            // Anchor codes are 0 top, 1 left, 2 right and 3 bottom. Any other code
                            // leaves AnchorBegin unchanged even though the line is already in the
                            // node's OutLines.
                            switch (Convert.ToInt32(lineChildItem.Item(11).InnerText))
                            {
                                case 0://上
                                    line.AnchorBegin = AnchorKind.Top;
                                    line.NodeBegin.TopLines.Add(line);
                                    break;
                                case 1://左
                                    line.AnchorBegin = AnchorKind.Left;
                                    line.NodeBegin.LeftLines.Add(line);
                                    break;
                                case 2://右
                                    line.AnchorBegin = AnchorKind.Right;
                                    line.NodeBegin.RightLines.Add(line);
                                    break;
                                case 3://下
                                    line.AnchorBegin = AnchorKind.Bottom;
                                    line.NodeBegin.BottomLines.Add(line);
                                    break;
                            }
                        }
                    }

                    if (lineChildItem.Item(10).InnerText != "null")
                    {
                        int eId = Convert.ToInt32(lineChildItem.Item(10).InnerText);
                        // The end node is resolved the same way, and the line goes into the node's
                        // InLines and its side list.
                        line.NodeEnd = _itemManager.Items[eId] as FlowNode;
                        if (line.NodeEnd != null)
                        {
                            line.NodeEnd.InLines.Add(line);

                            switch (Convert.ToInt32(lineChildItem.Item(12).InnerText))
                            {
                                case 0://上
                                    line.AnchorEnd = AnchorKind.Top;
                                    line.NodeEnd.TopLines.Add(line);
                                    break;
                                case 1://左
                                    line.AnchorEnd = AnchorKind.Left;
                                    line.NodeEnd.LeftLines.Add(line);
                                    break;
                                case 2://右
                                    line.AnchorEnd = AnchorKind.Right;
                                    line.NodeEnd.RightLines.Add(line);
                                    break;
                                case 3://下
                                    line.AnchorEnd = AnchorKind.Bottom;
                                    line.NodeEnd.BottomLines.Add(line);
                                    break;
                            }
                        }
                    }
                    line.LineWidth = Convert.ToInt32(lineChildItem.Item(13).InnerText);
                    line.LineColor = Color.FromArgb(int.Parse(lineChildItem.Item(14).InnerText));
                    line.Name = lineChildItem.Item(15).InnerText;
                }
                else if (flat == 0)
                {
                    // For flat 0 the same fields sit at lower positions: 5 and 6 are the node
                    // indexes, 7 and 8 the anchor codes, 9 the width, 10 the colour and 11 the
                    // name.
                    if (lineChildItem.Item(5).InnerText != "null")
                    {
                        int bId = Convert.ToInt32(lineChildItem.Item(5).InnerText);
                        line.NodeBegin = _itemManager.Items[bId] as FlowNode;
                        if (line.NodeBegin != null)
                        {
                            line.NodeBegin.OutLines.Add(line);

                            switch (Convert.ToInt32(lineChildItem.Item(7).InnerText))
                            {
                                case 0://上
                                    line.AnchorBegin = AnchorKind.Top;
                                    line.NodeBegin.TopLines.Add(line);
                                    break;
                                case 1://左
                                    line.AnchorBegin = AnchorKind.Left;
                                    line.NodeBegin.LeftLines.Add(line);
                                    break;
                                case 2://右
                                    line.AnchorBegin = AnchorKind.Right;
                                    line.NodeBegin.RightLines.Add(line);
                                    break;
                                case 3://下
                                    line.AnchorBegin = AnchorKind.Bottom;
                                    line.NodeBegin.BottomLines.Add(line);
                                    break;
                            }
                        }
                    }

                    if (lineChildItem.Item(6).InnerText != "null")
                    {
                        int eId = Convert.ToInt32(lineChildItem.Item(6).InnerText);
                        line.NodeEnd = _itemManager.Items[eId] as FlowNode;
                        if (line.NodeEnd != null)
                        {
                            line.NodeEnd.InLines.Add(line);
                            switch (Convert.ToInt32(lineChildItem.Item(8).InnerText))
                            {
                                case 0://上
                                    line.AnchorEnd = AnchorKind.Top;
                                    line.NodeEnd.TopLines.Add(line);
                                    break;
                                case 1://左
                                    line.AnchorEnd = AnchorKind.Left;
                                    line.NodeEnd.LeftLines.Add(line);
                                    break;
                                case 2://右
                                    line.AnchorEnd = AnchorKind.Right;
                                    line.NodeEnd.RightLines.Add(line);
                                    break;
                                case 3://下
                                    line.AnchorEnd = AnchorKind.Bottom;
                                    line.NodeEnd.BottomLines.Add(line);
                                    break;
                            }
                        }
                    }

                    line.LineWidth = Convert.ToInt32(lineChildItem.Item(9).InnerText);
                    line.LineColor = Color.FromArgb(int.Parse(lineChildItem.Item(10).InnerText));
                    line.Name = lineChildItem.Item(11).InnerText;
                }

                // Lines are added after all nodes, so node positions in Items are not shifted
                // while lines resolve their indexes.
                _itemManager.Items.Add(line);
            }

            // Receives the last ID handed out. For example, three nodes and two lines pass 5.
            _itemManager.SetNewItemID(itemID);
            
            // The old layout carries no canvas size, so the default is applied.
            canvasBox.SetCanvasSize(Consts.CANVAS_SIZE_DEFAULT);
        }

        private void LoadFlow_1_1(XmlNode root)
        {
            // Both root attributes are required. A missing one throws a NullReferenceException,
            // which the public LoadFlow overloads report as false.
            _itemManager.ManagerCode = root.Attributes["ManagerCode"].Value;
            _itemManager.SetNewItemID(Convert.ToInt32(root.Attributes["NewItemID"].Value));
            
            _flowName = root.SelectSingleNode("FlowName").InnerText;
            // CanvasSize is parsed by Converter and applied straight to the canvas before any item
            // is created.
            canvasBox.SetCanvasSize(Converter.ToObject<Size>(root.SelectSingleNode("CanvasSize").InnerText));

            XmlNode itemsNode = root.SelectSingleNode("FlowItems");
            foreach (XmlNode item in itemsNode.ChildNodes)
            {
                // ItemID and ItemCode are restored as saved, so codes stay stable across save and
                // load, and lines depend on that.
                int itemID = Convert.ToInt32(item.Attributes["ItemID"].Value);
                string itemCode = item.Attributes["ItemCode"].Value;
                string itemType = item.Attributes["ItemType"].Value;

                // The tag is decoded before the type is known, since nodes and lines both carry a
                // TS element.
                object tagSerializable = null;
                XmlNode ts = item.SelectSingleNode("TS");
                if (ts != null && !string.IsNullOrWhiteSpace(ts.InnerText))
                {
                    byte[] bytes = Convert.FromBase64String(ts.InnerText);
                    using (MemoryStream memStream = new MemoryStream(bytes))
                    {
                        BinaryFormatter binaryFmt = new BinaryFormatter();
                        tagSerializable = binaryFmt.Deserialize(memStream);
                    }
                }

                //节点
                if (typeof(FlowNode).Name == itemType)
                {
                    // Every field read below must exist in the element; SelectSingleNode returns
                    // null for a missing one and the load fails.
                    FlowNode node = new FlowNode(_itemManager, itemID, itemCode);
                    node.ID = Convert.ToInt32(item.SelectSingleNode("ID").InnerText);
                    node.Code = item.SelectSingleNode("Code").InnerText;
                    node.Name = item.SelectSingleNode("Name").InnerText;
                    node.Remark = item.SelectSingleNode("Remark").InnerText;

                    node.ShowName = Converter.ToObject<bool>(item.SelectSingleNode("ShowName").InnerText);
                    node.Font = Converter.ToObject<Font>(item.SelectSingleNode("Font").InnerText);
                    node.FontColor = Converter.ToObject<Color>(item.SelectSingleNode("FontColor").InnerText);
                    node.TagSerializable = tagSerializable;

                    node.Bounds = Converter.ToObject<Rectangle>(item.SelectSingleNode("Bounds").InnerText);
                    node.BorderWidth = Convert.ToInt32(item.SelectSingleNode("BorderWidth").InnerText);
                    node.BorderColor = Converter.ToObject<Color>(item.SelectSingleNode("BorderColor").InnerText);
                    // The empty FillColor element written for a node without a fill is parsed as a
                    // nullable Color here.
                    node.FillColor = Converter.ToObject<Color?>(item.SelectSingleNode("FillColor").InnerText);
                    node.CanSkip = Converter.ToObject<bool>(item.SelectSingleNode("CanSkip").InnerText);
                    node.NodeImageType = Converter.ToObject<int?>(item.SelectSingleNode("NodeImageType").InnerText);
                    // The image is read only when no image type is set, matching the condition
                    // used when saving.
                    if(!node.NodeImageType.HasValue)
                    {
                        node.NodeImage = Converter.ToImage(item.SelectSingleNode("NodeImage").InnerText);
                    }

                    // As in the 1.0 loader, the event is raised before the node is added to Items.
                    FlowNodeLoadingEventHandler nodeLoadingHandler = GetFlowNodeLoadingEventHandler();
                    if (nodeLoadingHandler != null)
                    {
                        nodeLoadingHandler(this, new NodeEventArgs(node));
                    }

                    // Nodes are added without their lines attached; the connections are built
                    // later, once all items exist.
                    _itemManager.Items.Add(node);
                    _itemManager.AllNodes.Add(node);
                }
                //线路
                else if (typeof(FlowLine).Name == itemType)
                {
                    FlowLine line = new FlowLine(_itemManager, itemID, itemCode);
                    line.ID = Convert.ToInt32(item.SelectSingleNode("ID").InnerText);
                    line.Code = item.SelectSingleNode("Code").InnerText;
                    line.Name = item.SelectSingleNode("Name").InnerText;
                    line.Remark = item.SelectSingleNode("Remark").InnerText;

                    line.ShowName = Converter.ToObject<bool>(item.SelectSingleNode("ShowName").InnerText);
                    line.Font = Converter.ToObject<Font>(item.SelectSingleNode("Font").InnerText);
                    line.FontColor = Converter.ToObject<Color>(item.SelectSingleNode("FontColor").InnerText);
                    line.TagSerializable = tagSerializable;

                    line.PointBegin = Converter.ToObject<Point>(item.SelectSingleNode("PointBegin").InnerText);
                    line.PointEnd = Converter.ToObject<Point>(item.SelectSingleNode("PointEnd").InnerText);
                    line.LineColor = Converter.ToObject<Color>(item.SelectSingleNode("LineColor").InnerText);
                    line.LineWidth = Convert.ToInt32(item.SelectSingleNode("LineWidth").InnerText);
                    
                    XmlNode anchorBegin = item.SelectSingleNode("AnchorBegin");
                    // Only the anchor side and the target code are stored here. The line may come
                    // before its nodes in the file, so the actual node objects are attached in a
                    // second pass.
                    line.AnchorBegin = Converter.ToObject<AnchorKind>(anchorBegin.Attributes["Kind"].Value);
                    if (line.AnchorBegin != AnchorKind.None)
                    {
                        line.NodeCodeBegin = anchorBegin.InnerText;
                    }

                    XmlNode anchorEnd = item.SelectSingleNode("AnchorEnd");
                    line.AnchorEnd = Converter.ToObject<AnchorKind>(anchorEnd.Attributes["Kind"].Value);
                    if (line.AnchorEnd != AnchorKind.None)
                    {
                        line.NodeCodeEnd = anchorEnd.InnerText;
                    }

                    _itemManager.Items.Add(line);
                }
            }

            // A second pass over Items once all nodes exist. Nodes give null from the cast, and
            // SetLineToNodeFromXml ignores null.
            foreach (FlowItem item in _itemManager.Items)
            {
                SetLineToNodeFromXml(item as FlowLine);
            }
        }

        /// <summary>
        /// Binds a line to its nodes by scanning every node for a matching ItemCode, so the cost
        /// grows with lines times nodes. A line that begins and ends at the same node is bound at
        /// both ends during one visit.
        /// </summary>
        private void SetLineToNodeFromXml(FlowLine line)
        {
            if (line == null)
            {
                return;
            }

            bool canBindBegin = false;
            bool canBindEnd = false;
            // A line with neither end anchored skips the scan and keeps its saved points.
            if (line.AnchorBegin != AnchorKind.None ||
                line.AnchorEnd != AnchorKind.None)
            {
                foreach (FlowItem item in _itemManager.Items)
                {
                    FlowNode node = item as FlowNode;
                    if (node == null)
                    {
                        continue;
                    }

                    if (line.AnchorBegin != AnchorKind.None)
                    {
                        string itemCode = line.NodeCodeBegin;
                        // If several nodes share the code, each of them gets the line in its
                        // lists, and the last one scanned becomes NodeBegin.
                        if (node.ItemCode == itemCode)
                        {
                            canBindBegin = true;
                            line.NodeBegin = node;
                            node.OutLines.Add(line);

                            switch (line.AnchorBegin)
                            {
                                case AnchorKind.Top:
                                    node.TopLines.Add(line);
                                    break;
                                case AnchorKind.Left:
                                    node.LeftLines.Add(line);
                                    break;
                                case AnchorKind.Right:
                                    node.RightLines.Add(line);
                                    break;
                                case AnchorKind.Bottom:
                                    node.BottomLines.Add(line);
                                    break;
                            }
                        }
                    }

                    if (line.AnchorEnd != AnchorKind.None)
                    {
                        string itemCode = line.NodeCodeEnd;
                        if (node.ItemCode == itemCode)
                        {
                            canBindEnd = true;
                            line.NodeEnd = node;
                            node.InLines.Add(line);

                            switch (line.AnchorEnd)
                            {
                                case AnchorKind.Top:
                                    node.TopLines.Add(line);
                                    break;
                                case AnchorKind.Left:
                                    node.LeftLines.Add(line);
                                    break;
                                case AnchorKind.Right:
                                    node.RightLines.Add(line);
                                    break;
                                case AnchorKind.Bottom:
                                    node.BottomLines.Add(line);
                                    break;
                            }
                        }
                    }
                }

                // A code that matched no node resets that side to None. CheckFlow then reports the
                // line as incomplete.
                if (!canBindBegin)
                {
                    line.AnchorBegin = AnchorKind.None;
                }
                if (!canBindEnd)
                {
                    line.AnchorEnd = AnchorKind.None;
                }
            }
        }

        #endregion


        #region 事件

        /// <summary>
        /// Key objects for Component.Events. Being static, one key per event is shared by all
        /// instances, while each instance keeps its own delegates.
        /// </summary>
        private static readonly object EventNodeDoubleClick = new object();
        /// <summary>
        /// 节点双击时发生。
        /// </summary>
        public event NodeDoubleClickEventHandler NodeDoubleClick
        {
            add
            {
                // Subscribers are stored in the Events list rather than in a delegate field, and
                // GetNodeDoubleClickEventHandler reads them back from it.
                Events.AddHandler(EventNodeDoubleClick, value);
            }
            remove
            {
                Events.RemoveHandler(EventNodeDoubleClick, value);
            }
        }

        private static readonly object EventFlowNodeLoading = new object();
        /// <summary>
        /// 加载节点时发生。
        /// </summary>
        public event FlowNodeLoadingEventHandler FlowNodeLoading
        {
            add
            {
                // Handlers for this event are retrieved by GetFlowNodeLoadingEventHandler during
                // both 1.0 and 1.1 loads.
                Events.AddHandler(EventFlowNodeLoading, value);
            }
            remove
            {
                Events.RemoveHandler(EventFlowNodeLoading, value);
            }
        }
        
        #endregion
        
        #region 键盘方法

        private void keyControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Display mode ignores the keyboard. Arrow moves work in LimitEdit as well, but Delete
            // only takes effect in Edit because DeleteSelectedItem checks the mode.
            if (_flowBoxMode == FlowBoxMode.Display)
            {
                return;
            }

            switch (e.KeyCode)
            {
                case Keys.Escape:
                    // Escape does nothing except fall through to the refresh at the end.
                    break;
                case Keys.Up:
                    // Each arrow press moves the selection by one unit: up is (0, -1), left is
                    // (-1, 0) and so on.
                    _itemManager.MoveSelectedItems(0, -1);
                    break;
                case Keys.Left:
                    _itemManager.MoveSelectedItems(-1, 0);
                    break;
                case Keys.Right:
                    _itemManager.MoveSelectedItems(1, 0);
                    break;
                case Keys.Down:
                    _itemManager.MoveSelectedItems(0, 1);
                    break;
                // The context menu's shortcuts reach no key where the menu was never shown (as
                // under Mono), so Delete and Ctrl+A are handled here as well.
                case Keys.Delete:
                    DeleteSelectedItem();
                    // Returns instead of breaking, since DeleteSelectedItem already refreshes when
                    // it acts.
                    return;
                case Keys.A:
                    if (e.Control)
                    {
                        SelectAllItem();
                    }
                    // Plain A without Control is ignored. With Control, SelectAllItem does its own
                    // refresh.
                    return;
                default:
                    return;
            }
            // Reached only after Escape or an arrow key, so the moved items redraw.
            _itemManager.RefreshItems();
        }

        #endregion

        #region 上下文菜单方法

        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Every opening is cancelled, so the context menu built in the designer never appears
            // on screen.
            e.Cancel = true;
        }
        private void tsmiAllSelect_Click(object sender, EventArgs e)
        {
            // Goes through the public method so that its Display-mode check applies here too.
            SelectAllItem();
        }
        private void tsmiDelete_Click(object sender, EventArgs e)
        {
            // Goes through the public method, so deletion stays limited to Edit mode.
            DeleteSelectedItem();
        }

        #endregion
    }
}
