/*
 * Keeps the flow's items in drawing order and turns left-button presses, drags and releases on the
 * canvas into drawing, selecting, moving, resizing and reconnecting items. After each change it
 * repaints the whole item layer. A press picks the operation and stores it in _operatingType: a
 * handle of a selected item first, then the topmost item under the cursor, otherwise a rubber-band
 * selection. Moves apply that operation step by step, and the release finishes it and resets the
 * shared mouse state. A line attaches to a node through the node's in or out list, one per-anchor
 * list and the line's own node and anchor fields, and SetLinePoint and DetachLine keep all three
 * in step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    /// <summary>
    /// 流程元素管理器：保存流程的元素集合，处理画布上的鼠标操作并绘制元素。
    /// </summary>
    internal class ItemManager
    {
        /// <summary>
        /// 箭头的长度，实际长度再加上线条的粗细。
        /// </summary>
        private const int ARROW_LENGTH = 8;

        #region Properties、Fields

        /// <summary>
        /// Supplies the Graphics that RefreshItems draws into and the control whose cursor and
        /// repaint this class drives.
        /// </summary>
        private CanvasBox _canvasBox = null;
        private FlowBoxMode _boxMode = FlowBoxMode.Edit;
        /// <summary>
        /// A new GUID string for each manager, which ManagerCode can replace.
        /// </summary>
        private string _managerCode = Guid.NewGuid().ToString();
        /// <summary>
        /// The last issued item ID; zero means none has been issued, so the first read of NewItemID
        /// returns 1.
        /// </summary>
        private int _newItemID = 0;
        private List<FlowItem> _items = new List<FlowItem>();
        private List<FlowItem> _selectedItems = new List<FlowItem>();
        /// <summary>
        /// AddItem puts nodes here and nothing removes them, so deleted nodes are listed both here
        /// and in _deletedNodes.
        /// </summary>
        private List<FlowNode> _allNodes = new List<FlowNode>();
        private List<FlowNode> _deletedNodes = new List<FlowNode>();

        /// <summary>
        /// 正在进行的鼠标操作；绘制元素时为 DrawingNode 或 DrawingLine，直到绘制结束。
        /// </summary>
        private MouseOperatingType _operatingType = MouseOperatingType.None;
        /// <summary>
        /// Created by DrawingNode or DrawingLine but not yet in _items; EndDrawing adds it on the
        /// next left release.
        /// </summary>
        private FlowItem _drawingItem = null;
        /// <summary>
        /// Set by GetHandleAt when a node's resize handle is pressed, and cleared on MouseUp.
        /// </summary>
        private FlowNode _operatingNode = null;
        /// <summary>
        /// Set by GetHandleAt when a line endpoint handle is pressed, and cleared on MouseUp.
        /// </summary>
        private FlowLine _operatingLine = null;
        /// <summary>
        /// StartDrawing clears this, so MouseUp ignores the release of a press that began before
        /// drawing started.
        /// </summary>
        private bool _mouseDown = false;
        /// <summary>
        /// Resizing, the rubber band and drawn bounds are all measured from the press point.
        /// </summary>
        private Point _mouseDownPoint = Point.Empty;
        /// <summary>
        /// MouseMove takes its delta from this point and then replaces it, so moving is applied
        /// step by step.
        /// </summary>
        private Point _mouseMovePoint = Point.Empty;

        /// <summary>
        /// 构造函数，模式取自流程编辑控件的当前模式。
        /// </summary>
        public ItemManager(FlowBox flowBox, CanvasBox canvasBox)
        {
            _canvasBox = canvasBox;
            _boxMode = flowBox.BoxMode;
            // A drawing pending in a replaced manager ends with it.
            _canvasBox.CanvasControl.Cursor = Cursors.Default;
        }

        /// <summary>
        /// 每次读取都分配下一个元素ID。
        /// </summary>
        internal int NewItemID
        {
            // Pre-increment: after SetNewItemID(5), the next read returns 6 and leaves the counter
            // at 6.
            get { return ++_newItemID; }
        }

        /// <summary>
        /// 管理器代码，随流程保存和加载。
        /// </summary>
        public string ManagerCode
        {
            get { return _managerCode; }
            set { _managerCode = value; }
        }

        /// <summary>
        /// 流程绘图模式，设置时结束正在进行的绘制并清除选择。
        /// </summary>
        public FlowBoxMode BoxMode
        {
            get { return _boxMode; }
            set
            {
                _boxMode = value;
                // Stopping first drops any pending drawn item, so it cannot be added under the new
                // mode.
                StopDrawingItem();
                ClearSelection();
                RefreshItems();
            }
        }

        /// <summary>
        /// 流程中的所有元素，按绘制顺序排列，最后的在最上层。
        /// </summary>
        public List<FlowItem> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// 已选择的元素。
        /// </summary>
        public List<FlowItem> SelectedItems
        {
            get { return _selectedItems; }
        }

        /// <summary>
        /// 进入过流程的所有节点，包括已删除的节点。
        /// </summary>
        public List<FlowNode> AllNodes
        {
            get { return _allNodes; }
        }

        /// <summary>
        /// 已从流程中删除的节点。
        /// </summary>
        public List<FlowNode> DeletedNodes
        {
            get { return _deletedNodes; }
        }

        /// <summary>
        /// 获取最后分配的元素ID，不分配新的ID。
        /// </summary>
        public int GetNewItemID()
        {
            // Unlike NewItemID, this read does not advance the counter.
            return _newItemID;
        }

        /// <summary>
        /// 设置最后分配的元素ID，之后新建的元素从其下一个开始。
        /// </summary>
        public void SetNewItemID(int newItemID)
        {
            _newItemID = newItemID;
        }

        #endregion

        #region 新增元素

        /// <summary>
        /// 新增默认位置和大小的节点。
        /// </summary>
        public FlowNode NewNode()
        {
            return NewNode(Consts.NODE_BOUNDS_DEFAULT.Location);
        }

        /// <summary>
        /// 在指定位置新增默认大小的节点。
        /// </summary>
        public FlowNode NewNode(Point location)
        {
            // The node is added and repainted at once, with no mouse input, and AddItem gives it
            // the state Added.
            FlowNode node = new FlowNode(this);
            node.Bounds = new Rectangle(location, Consts.NODE_BOUNDS_DEFAULT.Size);
            AddItem(node);
            RefreshItems();
            return node;
        }

        /// <summary>
        /// 新增默认位置的连线。
        /// </summary>
        public FlowLine NewLine()
        {
            return NewLine(Consts.LINE_POINT_BEGIN_DEFAULT, Consts.LINE_POINT_END_DEFAULT);
        }

        /// <summary>
        /// 新增指定端点的自由连线。
        /// </summary>
        public FlowLine NewLine(Point pointBegin, Point pointEnd)
        {
            // Endpoints are stored as given, without snapping, so this line stays unattached even
            // when a point lies on a node.
            FlowLine line = CreateLine();
            line.PointBegin = pointBegin;
            line.PointEnd = pointEnd;
            AddItem(line);
            RefreshItems();
            return line;
        }

        /// <summary>
        /// 开始用鼠标绘制节点，返回待绘制的节点。
        /// </summary>
        public FlowNode DrawingNode()
        {
            // The node is not in Items yet; properties set on it now carry into the flow when a
            // mouse release places it.
            FlowNode node = new FlowNode(this);
            StartDrawing(node, MouseOperatingType.DrawingNode, ItemCursor.NodeCursor);
            return node;
        }

        /// <summary>
        /// 开始用鼠标绘制连线，返回待绘制的连线。
        /// </summary>
        public FlowLine DrawingLine()
        {
            FlowLine line = CreateLine();
            StartDrawing(line, MouseOperatingType.DrawingLine, ItemCursor.LineCursor);
            return line;
        }

        /// <summary>
        /// 结束绘制，待绘制的元素不进入流程。
        /// </summary>
        public void StopDrawingItem()
        {
            // Only the drawing modes are reset, so calling this during a move or resize leaves
            // that operation running.
            _drawingItem = null;
            if (_operatingType == MouseOperatingType.DrawingNode ||
                _operatingType == MouseOperatingType.DrawingLine)
            {
                _operatingType = MouseOperatingType.None;
            }
            _canvasBox.CanvasControl.Cursor = Cursors.Default;
            _canvasBox.CanvasControl.Invalidate();
        }

        private FlowLine CreateLine()
        {
            FlowLine line = new FlowLine(this);
            // The arrow size in DrawLine grows with this width.
            line.LineWidth = Consts.LINE_WIDTH_DEFAULT;
            return line;
        }

        private void StartDrawing(FlowItem item, MouseOperatingType operatingType, Cursor cursor)
        {
            _drawingItem = item;
            _operatingType = operatingType;
            // Clearing this means the drawing starts with the next press, not with one already in
            // progress.
            _mouseDown = false;
            _canvasBox.CanvasControl.Cursor = cursor;
        }

        private void AddItem(FlowItem item)
        {
            // There is no duplicate check, so adding the same item twice lists it twice.
            _items.Add(item);
            FlowNode node = item as FlowNode;
            // Only nodes get a state and join _allNodes; lines are just listed.
            if (node != null)
            {
                node.NodeState = FlowNodeState.Added;
                _allNodes.Add(node);
            }
        }

        #endregion

        #region 选择、删除、移动

        /// <summary>
        /// 清除所有选择。
        /// </summary>
        public void ClearSelection()
        {
            // Flags are cleared on every listed item, not only on selected ones, and then the list
            // is emptied.
            foreach (FlowItem item in _items)
            {
                item.Selected = false;
            }
            _selectedItems.Clear();
        }

        /// <summary>
        /// 选择所有元素。
        /// </summary>
        public void SelectAllItems()
        {
            // SelectItem skips items that are already selected, so none is listed twice.
            foreach (FlowItem item in _items)
            {
                SelectItem(item);
            }
        }

        /// <summary>
        /// 删除已选择的元素。
        /// </summary>
        public void DeleteSelectedItems()
        {
            // A copy is passed because DeleteItems removes each item from _selectedItems as it
            // loops; looping over the live list would throw InvalidOperationException.
            DeleteItems(new List<FlowItem>(_selectedItems));
        }

        /// <summary>
        /// 删除所有元素。
        /// </summary>
        public void DeleteAllItems()
        {
            // Copied for the same reason, since DeleteItems removes from _items.
            DeleteItems(new List<FlowItem>(_items));
        }

        /// <summary>
        /// 移动选定的节点，编辑模式下也移动选定连线的自由端点。
        /// </summary>
        public void MoveSelectedItems(int dx, int dy)
        {
            foreach (FlowItem item in _selectedItems)
            {
                FlowNode node = item as FlowNode;
                if (node != null)
                {
                    // With dx=5 and dy=-3, a node at (40,60) moves to (45,57), and SetLinesToNode
                    // moves the attached line ends with it.
                    node.Location = new Point(node.Left + dx, node.Top + dy);
                    SetLinesToNode(node);
                    continue;
                }

                FlowLine line = item as FlowLine;
                // Only free endpoints move here, because an attached end follows its node instead;
                // outside Edit mode, selected lines stay where they are.
                if (line != null && _boxMode == FlowBoxMode.Edit)
                {
                    if (line.NodeBegin == null)
                    {
                        line.PointBegin = new Point(line.PointBegin.X + dx, line.PointBegin.Y + dy);
                    }
                    if (line.NodeEnd == null)
                    {
                        line.PointEnd = new Point(line.PointEnd.X + dx, line.PointEnd.Y + dy);
                    }
                }
            }
        }

        private void SelectItem(FlowItem item)
        {
            if (!item.Selected)
            {
                item.Selected = true;
                _selectedItems.Add(item);
            }
        }

        private void DeleteItems(List<FlowItem> items)
        {
            foreach (FlowItem item in items)
            {
                _items.Remove(item);
                _selectedItems.Remove(item);
                item.Selected = false;

                FlowNode node = item as FlowNode;
                if (node != null)
                {
                    // ToArray copies the list because DetachLine removes from OutLines and
                    // InLines. The attached lines stay in the flow as free lines ending where they
                    // were.
                    foreach (FlowLine line in node.OutLines.ToArray())
                    {
                        DetachLine(line, LinePointKind.Begin);
                    }
                    foreach (FlowLine line in node.InLines.ToArray())
                    {
                        DetachLine(line, LinePointKind.End);
                    }
                    // A node in state Added becomes Detached and any other state becomes Deleted;
                    // either way it stays in _allNodes.
                    node.NodeState = (node.NodeState == FlowNodeState.Added ? FlowNodeState.Detached : FlowNodeState.Deleted);
                    _deletedNodes.Add(node);
                }

                FlowLine flowLine = item as FlowLine;
                if (flowLine != null)
                {
                    // Both ends are unhooked, so neither node keeps a reference to the removed
                    // line.
                    DetachLine(flowLine, LinePointKind.Begin);
                    DetachLine(flowLine, LinePointKind.End);
                }
            }
        }

        #endregion

        #region 连线与节点的连接

        /// <summary>
        /// 把连接在节点上的连线端点放回到各自的锚点上。
        /// </summary>
        private void SetLinesToNode(FlowNode node)
        {
            // Each attached end is put back on the anchor it recorded, so line ends follow moves
            // and resizes.
            foreach (FlowLine line in node.OutLines)
            {
                line.PointBegin = node.GetAnchor(line.AnchorBegin);
            }
            foreach (FlowLine line in node.InLines)
            {
                line.PointEnd = node.GetAnchor(line.AnchorEnd);
            }
        }

        /// <summary>
        /// 把连线的端点放到指定的点：在节点边缘附近时连接到节点最近的锚点，否则端点自由。
        /// </summary>
        private void SetLinePoint(FlowLine line, LinePointKind pointKind, Point point)
        {
            // Detaching first takes the line out of its old node's lists, even when the point
            // lands on the same node again.
            DetachLine(line, pointKind);

            // The test uses the node's rectangle grown by L2N_PRECISION_EDGE, so a point anywhere
            // inside the node connects too, not only one near its edge.
            FlowNode node = GetNodeAt(point, Consts.L2N_PRECISION_EDGE);
            if (node == null)
            {
                if (pointKind == LinePointKind.Begin)
                {
                    line.PointBegin = point;
                }
                else
                {
                    line.PointEnd = point;
                }
                return;
            }

            // The link is recorded in the anchor list, in the node's OutLines or InLines, and in
            // the line's own node and anchor fields; DetachLine undoes all three.
            AnchorKind anchor = GetNearestAnchor(node, point);
            GetAnchorLines(node, anchor).Add(line);
            if (pointKind == LinePointKind.Begin)
            {
                line.PointBegin = node.GetAnchor(anchor);
                line.AnchorBegin = anchor;
                line.NodeBegin = node;
                node.OutLines.Add(line);
            }
            else
            {
                line.PointEnd = node.GetAnchor(anchor);
                line.AnchorEnd = anchor;
                line.NodeEnd = node;
                node.InLines.Add(line);
            }
        }

        /// <summary>
        /// 断开连线端点与节点的连接，端点留在原处。
        /// </summary>
        private void DetachLine(FlowLine line, LinePointKind pointKind)
        {
            // For an unattached end the node is null, so only the line's fields are reset.
            FlowNode node = (pointKind == LinePointKind.Begin ? line.NodeBegin : line.NodeEnd);
            AnchorKind anchor = (pointKind == LinePointKind.Begin ? line.AnchorBegin : line.AnchorEnd);
            if (node != null)
            {
                (pointKind == LinePointKind.Begin ? node.OutLines : node.InLines).Remove(line);
                List<FlowLine> anchorLines = GetAnchorLines(node, anchor);
                // The list is null when the recorded anchor is None, which has no list.
                if (anchorLines != null)
                {
                    anchorLines.Remove(line);
                }
            }

            if (pointKind == LinePointKind.Begin)
            {
                line.NodeBegin = null;
                line.AnchorBegin = AnchorKind.None;
            }
            else
            {
                line.NodeEnd = null;
                line.AnchorEnd = AnchorKind.None;
            }
        }

        private List<FlowLine> GetAnchorLines(FlowNode node, AnchorKind anchor)
        {
            switch (anchor)
            {
                case AnchorKind.Top:
                    return node.TopLines;
                case AnchorKind.Bottom:
                    return node.BottomLines;
                case AnchorKind.Left:
                    return node.LeftLines;
                case AnchorKind.Right:
                    return node.RightLines;
                default:
                    return null;
            }
        }

        private AnchorKind GetNearestAnchor(FlowNode node, Point point)
        {
            // Ties keep the earlier anchor in the order Top, Bottom, Left, Right, because only a
            // strictly smaller distance replaces the result.
            AnchorKind result = AnchorKind.Top;
            double minDistance = double.MaxValue;
            foreach (AnchorKind anchor in new AnchorKind[] { AnchorKind.Top, AnchorKind.Bottom, AnchorKind.Left, AnchorKind.Right })
            {
                // Passing the anchor as both ends makes GetDistance a plain distance between two
                // points.
                double distance = GetDistance(point, node.GetAnchor(anchor), node.GetAnchor(anchor));
                if (distance < minDistance)
                {
                    minDistance = distance;
                    result = anchor;
                }
            }
            return result;
        }

        #endregion

        #region 命中测试

        /// <summary>
        /// 获取点所在的最上层节点，precision 为节点矩形外可容许的距离。
        /// </summary>
        private FlowNode GetNodeAt(Point point, int precision)
        {
            // Walking from the end finds the topmost node, since later items are drawn over
            // earlier ones.
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                FlowNode node = _items[i] as FlowNode;
                if (node != null && Rectangle.Inflate(node.Bounds, precision, precision).Contains(point))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取点所在的最上层元素。
        /// </summary>
        private FlowItem GetItemAt(Point point)
        {
            // Nodes and lines compete only by order, so the topmost item that is hit wins, whether
            // it is a node or a line.
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                FlowNode node = _items[i] as FlowNode;
                if (node != null && Rectangle.Inflate(node.Bounds, Consts.P2NR_PRECISION, Consts.P2NR_PRECISION).Contains(point))
                {
                    return node;
                }

                FlowLine line = _items[i] as FlowLine;
                if (line != null && GetDistance(point, line.PointBegin, line.PointEnd) <= Consts.P2L_PRECISION)
                {
                    return line;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取点到线段的距离。
        /// </summary>
        private static double GetDistance(Point point, Point pointBegin, Point pointEnd)
        {
            // Projects the point onto the segment and clamps t to [0,1], so points beyond an end
            // measure to that endpoint. For (5,5) and the segment (0,0)-(10,0), t is 0.5 and the
            // distance is 5. For (15,0), t is 1.5, clamped to 1, and the distance is again 5.
            double dx = pointEnd.X - pointBegin.X;
            double dy = pointEnd.Y - pointBegin.Y;
            double lengthSquared = dx * dx + dy * dy;
            double t = 0;
            // For a segment of near-zero length, t stays 0 and the result is the distance to
            // pointBegin.
            if (lengthSquared > Consts.DOUBLE_PRECISION)
            {
                t = ((point.X - pointBegin.X) * dx + (point.Y - pointBegin.Y) * dy) / lengthSquared;
                t = Math.Max(0, Math.Min(1, t));
            }
            double x = pointBegin.X + t * dx - point.X;
            double y = pointBegin.Y + t * dy - point.Y;
            return Math.Sqrt(x * x + y * y);
        }

        private static Rectangle GetRectangle(Point point1, Point point2)
        {
            // Corners (10,20) and (4,30) give X=4, Y=20, width 6 and height 10; equal points give
            // an empty rectangle.
            return new Rectangle(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y),
                Math.Abs(point1.X - point2.X), Math.Abs(point1.Y - point2.Y));
        }

        #endregion

        #region 鼠标方法

        /// <summary>
        /// 鼠标按下：开始绘制、调整大小、改变连线端点、移动或框选。
        /// </summary>
        public void MouseDown(MouseEventArgs e)
        {
            // Non-left buttons leave all state unchanged.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            _mouseDown = true;
            _mouseDownPoint = e.Location;
            _mouseMovePoint = e.Location;
            // While drawing, the press only records the start point; MouseUp finishes it using the
            // operation type that StartDrawing set.
            if (_drawingItem != null)
            {
                return;
            }

            // Handles of selected items are tested before item bodies, so a handle lying over
            // another item still resizes or reconnects.
            _operatingType = GetHandleAt(e.Location);
            if (_operatingType == MouseOperatingType.None)
            {
                FlowItem item = GetItemAt(e.Location);
                if (item == null)
                {
                    ClearSelection();
                    _operatingType = MouseOperatingType.RectSelect;
                }
                else
                {
                    // Pressing an item that is already selected keeps the whole selection so a
                    // group drags together; pressing an unselected item replaces the selection.
                    if (!item.Selected)
                    {
                        ClearSelection();
                        SelectItem(item);
                    }
                    _operatingType = MouseOperatingType.Move;
                    foreach (FlowItem selectedItem in _selectedItems)
                    {
                        selectedItem.MouseOperating = true;
                    }
                }
            }

            foreach (FlowItem item in _selectedItems)
            {
                FlowNode node = item as FlowNode;
                if (node != null)
                {
                    // These bounds are the fixed base to which ResizeNode applies the total offset
                    // since the press.
                    node.MouseDownRect = node.Bounds;
                }
            }
            RefreshItems();
        }

        /// <summary>
        /// 鼠标移动：继续按下时开始的操作。
        /// </summary>
        public void MouseMove(MouseEventArgs e)
        {
            if (!_mouseDown)
            {
                return;
            }

            // Delta since the previous move: a press at (10,10) followed by a move to (13,12)
            // gives dx 3 and dy 2.
            int dx = e.X - _mouseMovePoint.X;
            int dy = e.Y - _mouseMovePoint.Y;
            _mouseMovePoint = e.Location;
            switch (_operatingType)
            {
                case MouseOperatingType.Move:
                    MoveSelectedItems(dx, dy);
                    break;
                case MouseOperatingType.LineBegin:
                    _operatingLine.PointBegin = e.Location;
                    break;
                case MouseOperatingType.LineEnd:
                    _operatingLine.PointEnd = e.Location;
                    break;
                default:
                    // Only a node handle press sets _operatingNode, so this branch resizes only
                    // then; rubber-band selection and drawing only repaint here.
                    if (_operatingNode != null)
                    {
                        // The total offset since the press is applied to MouseDownRect, so
                        // clamping at the minimum size does not drift across moves.
                        ResizeNode(_operatingNode, e.X - _mouseDownPoint.X, e.Y - _mouseDownPoint.Y);
                    }
                    break;
            }

            // While an endpoint is dragged or a line is drawn, only the node that would receive
            // the end shows its anchors.
            if (_operatingType == MouseOperatingType.LineBegin ||
                _operatingType == MouseOperatingType.LineEnd ||
                _operatingType == MouseOperatingType.DrawingLine)
            {
                FlowNode anchorNode = GetNodeAt(e.Location, Consts.L2N_PRECISION_EDGE);
                foreach (FlowItem item in _items)
                {
                    FlowNode node = item as FlowNode;
                    if (node != null)
                    {
                        node.ShowAnchor = (node == anchorNode);
                    }
                }
            }
            RefreshItems();
        }

        /// <summary>
        /// 鼠标释放：完成操作并重新绘制。
        /// </summary>
        public void MouseUp(MouseEventArgs e)
        {
            // A release with no recorded press, such as one begun before StartDrawing, is ignored.
            if (e.Button != MouseButtons.Left || !_mouseDown)
            {
                return;
            }
            _mouseDown = false;

            // Moves and resizes need no final step, since they were applied during the moves. Line
            // endpoints move freely while dragged and are snapped or freed here.
            switch (_operatingType)
            {
                case MouseOperatingType.RectSelect:
                    SelectInRectangle(GetRectangle(_mouseDownPoint, e.Location));
                    break;
                case MouseOperatingType.DrawingNode:
                case MouseOperatingType.DrawingLine:
                    EndDrawing(e.Location);
                    break;
                case MouseOperatingType.LineBegin:
                    SetLinePoint(_operatingLine, LinePointKind.Begin, e.Location);
                    break;
                case MouseOperatingType.LineEnd:
                    SetLinePoint(_operatingLine, LinePointKind.End, e.Location);
                    break;
            }

            // The flags are cleared on all items, because a handle press or a move may have set
            // them on several.
            foreach (FlowItem item in _items)
            {
                item.MouseOperating = false;
                FlowNode node = item as FlowNode;
                if (node != null)
                {
                    node.ShowAnchor = false;
                }
            }
            _operatingType = MouseOperatingType.None;
            _operatingNode = null;
            _operatingLine = null;
            RefreshItems();
        }

        /// <summary>
        /// 获取双击点所在的最上层节点，没有时为null。
        /// </summary>
        public FlowNode MouseDoubleClick(MouseEventArgs e)
        {
            // Lines are ignored, and nodes use the same tolerance as GetItemAt.
            return GetNodeAt(e.Location, Consts.P2NR_PRECISION);
        }

        /// <summary>
        /// 获取点所在的选定元素的控制点对应的操作：节点的8个控制点调整大小，编辑模式下连线的2个端点改变连接。
        /// </summary>
        private MouseOperatingType GetHandleAt(Point point)
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                FlowItem item = _items[i];
                // Lines have no handles outside Edit mode, so their endpoints can be reconnected
                // only in Edit mode.
                if (!item.Selected || (item is FlowLine && _boxMode != FlowBoxMode.Edit))
                {
                    continue;
                }

                Rectangle[] rects = item.GetSelectedStyle();
                for (int j = 0; j < rects.Length; j++)
                {
                    if (!rects[j].Contains(point))
                    {
                        continue;
                    }

                    item.MouseOperating = true;
                    if (item is FlowNode)
                    {
                        _operatingNode = (FlowNode)item;
                        // The handle index maps by offset from NodeTopAndLeft, so the order of the
                        // GetSelectedStyle rectangles must match the MouseOperatingType and
                        // NodePointKind orders that ResizeNode relies on.
                        return MouseOperatingType.NodeTopAndLeft + j;
                    }
                    _operatingLine = (FlowLine)item;
                    // Rectangle 0 is the begin endpoint, and any other index is treated as the
                    // end.
                    return (j == 0 ? MouseOperatingType.LineBegin : MouseOperatingType.LineEnd);
                }
            }
            return MouseOperatingType.None;
        }

        /// <summary>
        /// 按鼠标按下后的偏移移动节点被拖动的角或边，对面的边保持不动，大小不小于最小值。
        /// </summary>
        private void ResizeNode(FlowNode node, int dx, int dy)
        {
            Rectangle rect = node.MouseDownRect;
            int left = rect.Left;
            int top = rect.Top;
            int right = rect.Right;
            int bottom = rect.Bottom;
            // Reverses the offset that GetHandleAt added to NodeTopAndLeft.
            NodePointKind pointKind = (NodePointKind)(_operatingType - MouseOperatingType.NodeTopAndLeft);

            if (pointKind == NodePointKind.TopAndLeft || pointKind == NodePointKind.BottomAndLeft || pointKind == NodePointKind.Left)
            {
                // A left-side handle moves the left edge but keeps it at least the minimum width
                // from the fixed right edge: for edges at 100 and 200 and dx=150, left becomes
                // min(250, 200 minus the minimum width).
                left = Math.Min(left + dx, right - Consts.NODE_SIZE_MIN.Width);
            }
            if (pointKind == NodePointKind.TopAndRight || pointKind == NodePointKind.BottomAndRight || pointKind == NodePointKind.Right)
            {
                // A right-side handle keeps the left edge fixed and stops at the minimum width
                // from it.
                right = Math.Max(right + dx, left + Consts.NODE_SIZE_MIN.Width);
            }
            if (pointKind == NodePointKind.TopAndLeft || pointKind == NodePointKind.TopAndRight || pointKind == NodePointKind.Top)
            {
                // Top and bottom are clamped the same way with the minimum height; edge handles
                // change one axis and corner handles change two.
                top = Math.Min(top + dy, bottom - Consts.NODE_SIZE_MIN.Height);
            }
            if (pointKind == NodePointKind.BottomAndLeft || pointKind == NodePointKind.BottomAndRight || pointKind == NodePointKind.Bottom)
            {
                bottom = Math.Max(bottom + dy, top + Consts.NODE_SIZE_MIN.Height);
            }

            node.Bounds = Rectangle.FromLTRB(left, top, right, bottom);
            // Attached line ends are snapped to the new anchor positions.
            SetLinesToNode(node);
        }

        private void SelectInRectangle(Rectangle rect)
        {
            // The previous selection is replaced, not extended.
            ClearSelection();
            foreach (FlowItem item in _items)
            {
                FlowNode node = item as FlowNode;
                FlowLine line = item as FlowLine;
                // Nodes must lie wholly inside the rectangle and lines need both endpoints inside;
                // a click without a drag gives an empty rectangle that selects nothing.
                if ((node != null && rect.Contains(node.Bounds)) ||
                    (line != null && rect.Contains(line.PointBegin) && rect.Contains(line.PointEnd)))
                {
                    SelectItem(item);
                }
            }
        }

        /// <summary>
        /// 以鼠标拖动的范围放置待绘制的元素，没有拖动时使用默认大小，并把它加入流程。
        /// </summary>
        private void EndDrawing(Point point)
        {
            FlowItem item = _drawingItem;
            FlowNode node = item as FlowNode;
            if (node != null)
            {
                node.Bounds = GetDrawingNodeBounds(point);
            }

            FlowLine line = item as FlowLine;
            if (line != null)
            {
                // A click without a drag would give a zero-length line, so the end is offset from
                // the press point by the default line's vector.
                if (point == _mouseDownPoint)
                {
                    point.Offset(Consts.LINE_POINT_END_DEFAULT.X - Consts.LINE_POINT_BEGIN_DEFAULT.X,
                        Consts.LINE_POINT_END_DEFAULT.Y - Consts.LINE_POINT_BEGIN_DEFAULT.Y);
                }
                // Each end is snapped separately, so both ends may attach to the same node.
                SetLinePoint(line, LinePointKind.Begin, _mouseDownPoint);
                SetLinePoint(line, LinePointKind.End, point);
            }

            // StopDrawingItem clears _drawingItem and the cursor, while the local variable still
            // holds the item for AddItem; the new item ends up as the only selection.
            StopDrawingItem();
            AddItem(item);
            ClearSelection();
            SelectItem(item);
        }

        private Rectangle GetDrawingNodeBounds(Point point)
        {
            Rectangle rect = GetRectangle(_mouseDownPoint, point);
            // The default size is used only when both sides are below the minimum, so a drag that
            // reaches the minimum on one axis keeps its dragged rectangle. RefreshMouseSelectRect
            // shares this, so the preview matches the result.
            if (rect.Width < Consts.NODE_SIZE_MIN.Width && rect.Height < Consts.NODE_SIZE_MIN.Height)
            {
                return new Rectangle(_mouseDownPoint, Consts.NODE_BOUNDS_DEFAULT.Size);
            }
            return rect;
        }

        #endregion

        #region 绘制

        /// <summary>
        /// 重新绘制所有元素，以及选定元素的控制点和需要显示的锚点。
        /// </summary>
        public void RefreshItems()
        {
            Graphics g = _canvasBox.Canvas;
            // The item layer is cleared and redrawn in full on every call.
            g.Clear(Color.Transparent);

            // In list order, later items paint over earlier ones.
            foreach (FlowItem item in _items)
            {
                if (item is FlowNode)
                {
                    DrawNode(g, (FlowNode)item);
                }
                else if (item is FlowLine)
                {
                    DrawLine(g, (FlowLine)item);
                }
            }

            // A second pass puts handles and anchors above every item.
            foreach (FlowItem item in _items)
            {
                if (item.Selected)
                {
                    Rectangle[] rects = item.GetSelectedStyle();
                    FlowLine line = item as FlowLine;
                    for (int i = 0; i < rects.Length; i++)
                    {
                        // A line end attached to a node is drawn with the other brush, so attached
                        // and free ends look different.
                        bool toNode = (line != null && (i == 0 ? line.NodeBegin : line.NodeEnd) != null);
                        DrawPoint(g, rects[i], toNode ? Consts.SELECT_POINT_BRUSH_LINE_TO_NODE : Consts.SELECT_POINT_BRUSH);
                    }
                }

                FlowNode node = item as FlowNode;
                if (node != null && node.ShowAnchor)
                {
                    foreach (Rectangle rect in node.GetAnchorRects())
                    {
                        DrawPoint(g, rect, Consts.SELECT_POINT_BRUSH);
                    }
                }
            }

            // Hands the image to the CanvasBox and invalidates the control so it repaints.
            _canvasBox.SetItemsImage(_canvasBox.CanvasImage);
            _canvasBox.CanvasControl.Invalidate();
        }

        /// <summary>
        /// 绘制正在拖动中的选择框或正在绘制的元素的轮廓。
        /// </summary>
        public void RefreshMouseSelectRect(Graphics g)
        {
            // With no press in progress there is nothing to preview.
            if (!_mouseDown)
            {
                return;
            }

            // The dashed pen takes the handle outline's color and is disposed after drawing; other
            // operation types draw nothing.
            using (Pen pen = new Pen(Consts.SELECT_POINT_PEN.Color))
            {
                pen.DashStyle = DashStyle.Dash;
                switch (_operatingType)
                {
                    case MouseOperatingType.RectSelect:
                        g.DrawRectangle(pen, GetRectangle(_mouseDownPoint, _mouseMovePoint));
                        break;
                    case MouseOperatingType.DrawingNode:
                        g.DrawRectangle(pen, GetDrawingNodeBounds(_mouseMovePoint));
                        break;
                    case MouseOperatingType.DrawingLine:
                        g.DrawLine(pen, _mouseDownPoint, _mouseMovePoint);
                        break;
                }
            }
        }

        private void DrawNode(Graphics g, FlowNode node)
        {
            // A null FillColor leaves the node unfilled; the paint order is fill, image, border,
            // then name.
            if (node.FillColor.HasValue)
            {
                using (Brush brush = new SolidBrush(node.FillColor.Value))
                {
                    g.FillRectangle(brush, node.Bounds);
                }
            }
            if (node.NodeImage != null)
            {
                g.DrawImage(node.NodeImage, node.Bounds);
            }
            if (node.BorderWidth > 0)
            {
                using (Pen pen = new Pen(node.BorderColor, node.BorderWidth))
                {
                    g.DrawRectangle(pen, node.Bounds);
                }
            }
            if (node.ShowName && node.Name != null)
            {
                // The name is wrapped inside the bounds, inset by the margin on every side.
                Rectangle rect = Rectangle.Inflate(node.Bounds, -Consts.NODE_STRING_MARGIN, -Consts.NODE_STRING_MARGIN);
                using (Brush brush = new SolidBrush(node.FontColor))
                {
                    g.DrawString(node.Name, node.Font, brush, rect);
                }
            }
        }

        private void DrawLine(Graphics g, FlowLine line)
        {
            using (Pen pen = new Pen(line.LineColor, line.LineWidth))
            {
                g.DrawLine(pen, line.PointBegin, line.PointEnd);
            }

            // The arrowhead is a triangle with its tip at PointEnd. Its base lies arrowLength back
            // along the line, offset by half that length on each side. With width 2, arrowLength
            // is 10, so a rightward line gets base points (end.X-10, end.Y+5) and (end.X-10,
            // end.Y-5).
            double dx = line.PointEnd.X - line.PointBegin.X;
            double dy = line.PointEnd.Y - line.PointBegin.Y;
            double length = Math.Sqrt(dx * dx + dy * dy);
            // Zero-length lines have no direction, so they get no arrow.
            if (length > Consts.DOUBLE_PRECISION)
            {
                double arrowLength = ARROW_LENGTH + line.LineWidth;
                double ux = dx / length * arrowLength;
                double uy = dy / length * arrowLength;
                PointF[] arrow = new PointF[]
                {
                    line.PointEnd,
                    new PointF((float)(line.PointEnd.X - ux - uy / 2), (float)(line.PointEnd.Y - uy + ux / 2)),
                    new PointF((float)(line.PointEnd.X - ux + uy / 2), (float)(line.PointEnd.Y - uy - ux / 2))
                };
                using (Brush brush = new SolidBrush(line.LineColor))
                {
                    g.FillPolygon(brush, arrow);
                }
            }

            if (line.ShowName && line.Name != null)
            {
                using (Brush brush = new SolidBrush(line.FontColor))
                {
                    // The name starts at the line's midpoint, computed with integer division.
                    g.DrawString(line.Name, line.Font, brush,
                        (line.PointBegin.X + line.PointEnd.X) / 2, (line.PointBegin.Y + line.PointEnd.Y) / 2);
                }
            }
        }

        private void DrawPoint(Graphics g, Rectangle rect, Brush brush)
        {
            // Each handle is filled with its brush and then outlined with the shared pen.
            g.FillRectangle(brush, rect);
            g.DrawRectangle(Consts.SELECT_POINT_PEN, rect);
        }

        #endregion
    }
}
