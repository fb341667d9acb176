/*
 * Rectangular diagram node whose geometry lives in one Rectangle, which every position and size
 * setter writes and then normalises so width and height do not stay negative. Besides its drawing
 * settings it keeps lists of in and out lines, lines per anchor side, and neighbouring nodes, but
 * it only reads these lists. Its logical type is worked out on each read from the in and out line
 * counts alone. Anchors sit at the midpoints of the four edges, and the selection style adds the
 * four corners. A new node starts Detached, while one built from a stored ID and code starts
 * Unchanged.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    /// <summary>
    /// 节点类。
    /// </summary>
    public class FlowNode : FlowItem
    {
        /// <summary>
        /// Single store behind Top, Left, Location, Width, Height, Size and Bounds; because
        /// Rectangle is a struct, each setter changes this field in place and then runs
        /// CheckBounds.
        /// </summary>
        private Rectangle _bounds = Rectangle.Empty;
        /// <summary>
        /// 获取或设置节点上边缘的y坐标。
        /// 详细说明：指节点上边缘中点靠上的点在编辑区域的坐标。
        /// </summary>
        public int Top
        {
            get { return _bounds.Top; }
            internal set
            {
                // Changes Y only and keeps Height, so this moves the node rather than stretching
                // it; with Y 50 and Height 40, setting Top to 80 puts Bottom at 120.
                _bounds.Y = value;
                CheckBounds();
            }
        }
        /// <summary>
        /// 获取或设置节点左边缘的x坐标。
        /// 详细说明：指节点左边中点靠左的点在编辑区域的坐标
        /// </summary>
        public int Left
        {
            get { return _bounds.Left; }
            internal set
            {
                // Works like Top on the x axis: Width is kept and Right moves with X.
                _bounds.X = value;
                CheckBounds();
            }
        }
        /// <summary>
        /// 获取或设置一个值，该值表示节点矩形的左上角在编辑区域的坐标。
        /// </summary>
        public Point Location
        {
            get { return _bounds.Location; }
            internal set
            {
                _bounds.Location = value;
                CheckBounds();
            }
        }
        /// <summary>
        /// 获取或设置节点矩形的宽度
        /// </summary>
        public int Width
        {
            get { return _bounds.Width; }
            internal set
            {
                // A negative value is accepted and then flipped by CheckBounds: X 100 with Width
                // set to -40 ends as X 60, Width 40, covering the same span.
                _bounds.Width = value;
                CheckBounds();
            }
        }
        /// <summary>
        /// 获取或设置节点矩形的高度
        /// </summary>
        public int Height
        {
            get { return _bounds.Height; }
            internal set
            {
                // Flipped the same way as Width: Y 50 with Height set to -20 becomes Y 30, Height
                // 20.
                _bounds.Height = value;
                CheckBounds();
            }
        }
        /// <summary>
        /// 获取或设置节点矩形的大小
        /// </summary>
        public Size Size
        {
            get { return _bounds.Size; }
            internal set
            {
                _bounds.Size = value;
                CheckBounds();
            }
        }
        /// <summary>
        /// 获取或设置节点的矩形
        /// </summary>
        public Rectangle Bounds
        {
            get { return _bounds; }
            internal set
            {
                _bounds = value;
                CheckBounds();
            }
        }

        /// <summary>
        /// Null by default; this class only stores the value and does no parsing or drawing with
        /// it.
        /// </summary>
        private int? _nodeImageType = null;
        /// <summary>
        /// 节点图标的类型
        /// 详细说明：表示节点图标的类型，负整数代表正常绘画系统提供的几个类型，非负整数代表用户在图标列表中添加的图标。
        /// 如果设为null表示否使用图标，如果用户NodeImage设为null，同时此值请以00000为前缀且保持为后5位可以被解析为5位非负整数，以保持流程图持久化一致性。
        /// </summary>
        public int? NodeImageType
        {
            get { return _nodeImageType; }
            set { _nodeImageType = value; }
        }

        private Image _nodeImage = null;
        /// <summary>
        /// 节点的图标，向基类NodeImageList中添加图标
        /// </summary>
        public Image NodeImage
        {
            get { return _nodeImage; }
            set { _nodeImage = value; }
        }

        private int _borderWidth = Consts.NODE_BORDERWIDTH_DEFAULT;
        /// <summary>
        /// 节点边框的粗细
        /// </summary>
        public int BorderWidth
        {
            get { return _borderWidth; }
            // Negative widths are stored as 0, so a border can be turned off but not made
            // negative; there is no upper bound.
            set { _borderWidth = (value < 0) ? 0 : value; }
        }

        private Color _borderColor = Consts.NODE_BORDERCOLOR_DEFAULT;
        /// <summary>
        /// 节点边框的颜色
        /// </summary>
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        private Color? _fillColor = Consts.NODE_FILLCOLOR_DEFAULT;
        /// <summary>
        /// 节点背景的填充颜色，设为null不填充背景
        /// 详细说明：设置节点的背景色，无色透明时可以设为null
        /// </summary>
        public Color? FillColor
        {
            get { return _fillColor; }
            set { _fillColor = value; }
        }

        private bool _canSkip = false;
        /// <summary>
        /// 代表图中的节点是否可以跳转
        /// 详细说明：true可以跳转，false禁止跳转
        /// </summary>
        public bool CanSkip
        {
            get { return _canSkip; }
            set { _canSkip = value; }
        }

        /// <summary>
        /// Starts Detached, but the constructor taking a stored ID and code writes Unchanged into
        /// the field directly; after that only assembly code can change it, and the setter just
        /// stores the value.
        /// </summary>
        private FlowNodeState _flowNodeState = FlowNodeState.Detached;
        /// <summary>
        /// 获取或设置节点的当前状态，注意设置后节点在集合中的位置可能会发生变化
        /// </summary>
        public FlowNodeState NodeState
        {
            get { return _flowNodeState; }
            internal set
            {
                _flowNodeState = value;
            }
        }

        /// <summary>
        /// 获取节点的逻辑类型
        /// 详细说明：节点连接几条线属于哪种类型都有可能，此属性用于获取当前连线情况下此节点的类型
        /// </summary>
        public FlowNodeType NodeType
        {
            get
            {
                // Worked out on every read from the line list counts, not from PreNodes or
                // NextNodes: 0 in and 0 out gives Alone, 0 in and 2 out Begin, 3 in and 0 out End,
                // 1 in and 1 out General.
                if (InLinesCount == 0)
                {
                    if (OutLinesCount == 0)
                        return FlowNodeType.Alone;
                    else
                        return FlowNodeType.Begin;
                }
                else
                {
                    if (OutLinesCount == 0)
                        return FlowNodeType.End;
                    else
                        return FlowNodeType.General;
                }
            }
        }

        private FlowNodeType _checkedFlowNodeType = FlowNodeType.Alone;
        /// <summary>
        ///根据需要建立流程图的强制校验要求
        ///目前就是需要标识或部分标识的节点类型
        /// </summary>
        public FlowNodeType CheckedNodeType
        {
            // Only stored; nothing in this class compares it with NodeType.
            get { return _checkedFlowNodeType; }
            set { _checkedFlowNodeType = value; }
        }

        /// <summary>
        /// The lists are created once and only exposed through getters, so callers edit them in
        /// place; the null checks in the count properties never trigger.
        /// </summary>
        private List<FlowLine> _inLines = new List<FlowLine>();
        /// <summary>
        /// 连入的线条实例的集合
        /// </summary>
        public List<FlowLine> InLines { get { return _inLines; } }

        private List<FlowLine> _outLines = new List<FlowLine>();
        /// <summary>
        /// 连出的线条实例的集合
        /// </summary>
        public List<FlowLine> OutLines { get { return _outLines; } }

        /// <summary>
        /// 连入的线条的数量
        /// </summary>
        public int InLinesCount
        {
            get
            {
                if (_inLines == null)
                    return 0;
                return _inLines.Count;
            }
        }
        /// <summary>
        /// 连出的线条的数量
        /// </summary>
        public int OutLinesCount
        {
            get
            {
                if (_outLines == null)
                    return 0;
                return _outLines.Count;
            }
        }


        /// <summary>
        /// Starts as an all-zero rectangle, and nothing in this class reads or writes it.
        /// </summary>
        internal Rectangle MouseDownRect { get; set; }

        private bool _showAnchor = false;
        /// <summary>
        /// 用于流程图中是否标识节点上的锚点，锚点的作用是连其他图形时可以定点连接
        /// </summary>
        internal bool ShowAnchor
        {
            // Only stored here; GetAnchorRects and GetAnchor return the same positions whether it
            // is true or false.
            get { return _showAnchor; }
            set { _showAnchor = value; }
        }

        /// <summary>
        /// The four anchor-side lists are separate from InLines and OutLines, and this class adds
        /// to none of them, so placing a line in both the right side list and the right direction
        /// list is left to callers.
        /// </summary>
        private List<FlowLine> _topLines = new List<FlowLine>();
        /// <summary>
        /// 连在节点顶部锚点的线条实例的集合
        /// </summary>
        public List<FlowLine> TopLines { get { return _topLines; } }

        private List<FlowLine> _bottomLines = new List<FlowLine>();
        /// <summary>
        /// 连在节点底部锚点的线条实例的集合
        /// </summary>
        public List<FlowLine> BottomLines { get { return _bottomLines; } }

        private List<FlowLine> _leftLines = new List<FlowLine>();
        /// <summary>
        /// 连在节点左部锚点的线条实例的集合
        /// </summary>
        public List<FlowLine> LeftLines { get { return _leftLines; } }

        private List<FlowLine> _rightLines = new List<FlowLine>();
        /// <summary>
        /// 连在节点右部锚点的线条实例的集合
        /// </summary>
        public List<FlowLine> RightLines { get { return _rightLines; } }

        /// <summary>
        /// The neighbour lists are kept apart from the line lists and NodeType ignores them, so a
        /// node can have PreNodes yet still report Begin if InLines is empty.
        /// </summary>
        private List<FlowNode> _preNodes = new List<FlowNode>();
        /// <summary>
        /// 紧接着此节点的节点实例集合
        /// </summary>
        public List<FlowNode> PreNodes { get { return _preNodes; } }

        private List<FlowNode> _nextNodes = new List<FlowNode>();
        /// <summary>
        /// 紧跟着此节点的节点集合
        /// </summary>
        public List<FlowNode> NextNodes { get { return _nextNodes; } }

        /// <summary>
        /// 紧接着此节点的节点数量
        /// </summary>
        public int PreNodesCount
        {
            get
            {
                if (_preNodes == null)
                    return 0;
                return _preNodes.Count;
            }
        }
        /// <summary>
        /// 紧跟着此节点的节点数量
        /// </summary>
        public int NextNodesCount
        {
            get
            {
                if (_nextNodes == null)
                    return 0;
                return _nextNodes.Count;
            }
        }


        internal FlowNode(ItemManager manager) : base(manager)
        {
            // Names the node with a prefix plus its new ItemID, so ItemID 12 gives the prefix
            // followed by 12, and leaves NodeState at Detached.
            ShowName = true;
            this.Name = "节点" + ItemID.ToString();
        }

        internal FlowNode(ItemManager manager, int itemID, string itemCode)
            : base(manager, itemID, itemCode)
        {
            ShowName = true;
            this.Name = "节点" + ItemID.ToString();
            // Unlike the other constructor, a node built from a stored ID and code is marked
            // Unchanged instead of Detached.
            _flowNodeState = FlowNodeState.Unchanged;
        }

        /// <summary>
        /// 获取节点选中时的样式矩形
        /// </summary>
        /// <returns></returns>
        public override Rectangle[] GetSelectedStyle()
        {
            //8个锚点
            int width = Consts.SELECTEDSTYLE_WIDTH;
            int pointSize = Consts.SELECTEDSTYLE_WIDTH_HALF;

            // The order is the four corners (top-left, top-right, bottom-left, bottom-right), then
            // the edge midpoints top, bottom, left and right; for Bounds (100, 50, 80, 40) the
            // squares are placed around (100,50), (180,50), (100,90), (180,90), (140,50),
            // (140,90), (100,70) and (180,70).
            Rectangle[] rects = new Rectangle[8];
            rects[0] = new Rectangle(Left - pointSize, Top - pointSize, width, width);
            rects[1] = new Rectangle(Bounds.Right - pointSize, Top - pointSize, width, width);
            rects[2] = new Rectangle(Left - pointSize, Bounds.Bottom - pointSize, width, width);
            rects[3] = new Rectangle(Bounds.Right - pointSize, Bounds.Bottom - pointSize, width, width);
            // Width / 2 is integer division, so an odd width of 81 puts the midpoint at Left + 40,
            // half a pixel left of the true centre.
            rects[4] = new Rectangle(Left + Width / 2 - pointSize, Top - pointSize, width, width);
            rects[5] = new Rectangle(Left + Width / 2 - pointSize, Bounds.Bottom - pointSize, width, width);
            rects[6] = new Rectangle(Left - pointSize, Top + Height / 2 - pointSize, width, width);
            rects[7] = new Rectangle(Bounds.Right - pointSize, Top + Height / 2 - pointSize, width, width);
            return rects;
        }

        /// <summary>
        /// 获取节点四个锚点的位置
        /// </summary>
        /// <returns></returns>
        public Rectangle[] GetAnchorRects()
        {
            //4个锚点
            int width = Consts.SELECTEDSTYLE_WIDTH;
            int pointSize = Consts.SELECTEDSTYLE_WIDTH_HALF;

            Rectangle[] rects = new Rectangle[4];
            // These are the same four squares as elements 4 to 7 of GetSelectedStyle, in the
            // AnchorKind order Top, Bottom, Left, Right.
            rects[0] = new Rectangle(Left + Width / 2 - pointSize, Top - pointSize, width, width);
            rects[1] = new Rectangle(Left + Width / 2 - pointSize, Bounds.Bottom - pointSize, width, width);
            rects[2] = new Rectangle(Left - pointSize, Top + Height / 2 - pointSize, width, width);
            rects[3] = new Rectangle(Bounds.Right - pointSize, Top + Height / 2 - pointSize, width, width);
            return rects;
        }

        /// <summary>
        /// 获取节点某个锚点的坐标
        /// </summary>
        /// <param name="anchorKind"></param>
        /// <returns></returns>
        public Point GetAnchor(AnchorKind anchorKind)
        {
            // Returns the exact midpoint of the chosen edge, matching the positions of the
            // GetAnchorRects squares; for example Bounds (100, 50, 80, 40) with Right gives (180,
            // 70).
            switch (anchorKind)
            {
                case AnchorKind.Top:
                    return new Point(Left + Width / 2, Top);
                case AnchorKind.Bottom:
                    return new Point(Left + Width / 2, Bounds.Bottom);
                case AnchorKind.Left:
                    return new Point(Left, Top + Height / 2);
                case AnchorKind.Right:
                    return new Point(Bounds.Right, Top + Height / 2);
                // None and any value outside the four sides return Point.Empty, which callers
                // cannot tell apart from an anchor that really lies at (0, 0).
                default:
                    return Point.Empty;
            }
        }

        /// <summary>
        /// 检查节点矩形设置是否合规，不合规则矫正
        /// </summary>
        private void CheckBounds()
        {
            // A negative size is made positive by moving the origin to the far edge, so the
            // rectangle covers the same area; a zero size is left as it is.
            if (_bounds.Width < 0)
            {
                _bounds.X = _bounds.X + _bounds.Width;
                _bounds.Width = -_bounds.Width;
            }
            if (_bounds.Height < 0)
            {
                _bounds.Y = _bounds.Y + _bounds.Height;
                _bounds.Height = -_bounds.Height;
            }
        }
    }

    /// <summary>
    /// 节点网格点的坐标类型
    /// </summary>
    internal enum NodePointKind
    { 
        /// <summary>
        /// 左上角，坐标0，0
        /// </summary>
        TopAndLeft,
        /// <summary>
        /// 右上角，坐标1，0
        /// </summary>
        TopAndRight,
        /// <summary>
        /// 左下角，坐标0，1
        /// </summary>
        BottomAndLeft,
        /// <summary>
        /// 右下角，坐标1，1
        /// </summary>
        BottomAndRight,
        /// <summary>
        /// 中上，坐标0.5，0
        /// </summary>
        Top,
        /// <summary>
        /// 中下，坐标0.5，1
        /// </summary>
        Bottom,
        /// <summary>
        /// 左中，坐标0，0.5
        /// </summary>
        Left,
        /// <summary>
        /// 右中，坐标1，0.5
        /// </summary>
        Right
    }
}
