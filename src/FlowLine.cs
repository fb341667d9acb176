/*
 * Straight connector between two nodes that stores its begin and end points in editing-area
 * coordinates, the anchor kind and node at each end, and a colour and width for drawing. Its name
 * is built from ItemID and hidden by default. Its selection style is one handle square at each
 * endpoint.
 */
using System.Drawing;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    public class FlowLine : FlowItem
    {
        internal FlowLine(ItemManager manager) : base(manager)
        {
            // Runs after the base constructor has filled ItemID, so ItemID 7 gives the prefix
            // followed by 7.
            ShowName = false;
            this.Name = "连线" + ItemID.ToString();
        }

        internal FlowLine(ItemManager manager, int itemID, string itemCode)
            : base(manager, itemID, itemCode)
        {
            ShowName = false;
            this.Name = "连线" + ItemID.ToString();
        }
        private Point _pointBegin = Point.Empty;
        /// <summary>
        /// 开始点的位置，相对节点编辑区域的坐标
        /// </summary>
        public Point PointBegin
        {
            get { return _pointBegin; }
            internal set { _pointBegin = value; }
        }
        private Point _pointEnd = Point.Empty;
        /// <summary>
        /// 结束点的位置，相对节点编辑区域的坐标
        /// </summary>
        public Point PointEnd
        {
            get { return _pointEnd; }
            internal set { _pointEnd = value; }
        }

        private Color _lineColor = Consts.LINE_COLOR_DEFAULT;
        /// <summary>
        /// 线条的颜色
        /// </summary>
        public Color LineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; }
        }

        private int _lineWidth = Consts.LINE_WIDTH_DEFAULT;
        /// <summary>
        /// 线条的粗细
        /// </summary>
        public int LineWidth
        {
            get { return _lineWidth; }
            // Widths below 1 are raised to 1, so 0 and -3 both store 1; there is no upper bound.
            set { _lineWidth = (value < 1) ? 1 : value; }
        }

        /// <summary>
        /// Starts at None, and only code inside the assembly can change it.
        /// </summary>
        private AnchorKind _anchorBegin = AnchorKind.None;
        /// <summary>
        /// 开始锚点的类型
        /// </summary>
        public AnchorKind AnchorBegin
        {
            get { return _anchorBegin; }
            internal set { _anchorBegin = value; }
        }
        private AnchorKind _anchorEnd = AnchorKind.None;
        /// <summary>
        /// 结束锚点的类型
        /// </summary>
        public AnchorKind AnchorEnd
        {
            get { return _anchorEnd; }
            internal set { _anchorEnd = value; }
        }

        private FlowNode _nodeBegin = null;
        /// <summary>
        /// 开始节点的实例
        /// </summary>
        public FlowNode NodeBegin
        {
            get { return _nodeBegin; }
            internal set { _nodeBegin = value; }
        }
        private FlowNode _nodeEnd = null;
        /// <summary>
        /// 结束节点的实例
        /// </summary>
        public FlowNode NodeEnd
        {
            get { return _nodeEnd; }
            internal set { _nodeEnd = value; }
        }

        /// <summary>
        /// Code strings kept beside NodeBegin and NodeEnd; nothing in this class assigns them or
        /// keeps them matched to those nodes.
        /// </summary>
        internal string NodeCodeBegin = null;
        internal string NodeCodeEnd = null;

        public override Rectangle[] GetSelectedStyle()
        {
            //2个端点
            int width = Consts.SELECTEDSTYLE_WIDTH;
            int pointSize = Consts.SELECTEDSTYLE_WIDTH_HALF;

            Rectangle[] rects = new Rectangle[2];
            // Each square is offset by SELECTEDSTYLE_WIDTH_HALF so it sits around the point; with
            // a width of 6 and an offset of 3, a begin point at (100, 50) gives (97, 47, 6, 6).
            rects[0] = new Rectangle(PointBegin.X - pointSize, PointBegin.Y - pointSize, width, width);
            rects[1] = new Rectangle(PointEnd.X - pointSize, PointEnd.Y - pointSize, width, width);
            return rects;
        }
    }
}
