using System;
using System.Windows.Forms;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    #region Enumeration

    /// <summary>
    /// 鼠标操作的类型
    /// </summary>
    internal enum MouseOperatingType
    {
        /// <summary>
        /// The Node* values match the eight resize handles and the eight NodePointKind corners and
        /// edges.
        /// </summary>
        None,
        RectSelect,
        Move,
        NodeTopAndLeft,
        NodeTopAndRight,
        NodeBottomAndLeft,
        NodeBottomAndRight,
        NodeTop,
        NodeBottom,
        NodeLeft,
        NodeRight,
        LineBegin,
        LineEnd,
        DrawingNode,
        DrawingLine
    }

    /// <summary>
    /// 流程布局节点状态
    /// </summary>
    public enum FlowNodeState
    {
        /// <summary>
        /// 节点不在集合中
        /// </summary>
        Detached = 1,
        /// <summary>
        /// 节点在集合中，节点状态未改变
        /// </summary>
        Unchanged = 2,
        /// <summary>
        /// 节点在集合中，且在数据库中不存在
        /// </summary>
        Added = 4,
        /// <summary>
        /// 在集合中，且数据库中存在，将来的再执行数据库更新的时候会在数据库中删除此节点
        /// </summary>
        Deleted = 8
    }

    /// <summary>
    /// 节点在流程图中的类型
    /// </summary>
    public enum FlowNodeType
    {
        /// <summary>
        /// 与流程图没有任何关系
        /// </summary>
        Alone,
        /// <summary>
        /// 流程的开始
        /// </summary>
        Begin,
        /// <summary>
        /// 流程的末尾
        /// </summary>
        End,
        /// <summary>
        /// 流程中的节点
        /// </summary>
        General,
    }

    /// <summary>
    /// 锚点类型
    /// </summary>
    public enum AnchorKind
    { 
        /// <summary>
        /// None is -1, so the four real anchors take values 0 to 3 and can be used as array indices
        /// into GetAnchorRects.
        /// </summary>
        None = -1,
        /// <summary>
        /// 节点上边缘中间的锚点
        /// </summary>
        Top,
        /// <summary>
        /// 节点底边缘中间的锚点
        /// </summary>
        Bottom,
        /// <summary>
        /// 节点左边缘中间的锚点
        /// </summary>
        Left,
        /// <summary>
        /// 节点右边缘中间的锚点
        /// </summary>
        Right
    }

    /// <summary>
    /// 连线端点类型，Begin端和End端
    /// </summary>
    internal enum LinePointKind
    { 
        /// <summary>
        /// 起端点
        /// </summary>
        Begin,
        /// <summary>
        /// 终端点
        /// </summary>
        End
    }

    /// <summary>
    /// 流程绘图模式
    /// </summary>
    public enum FlowBoxMode
    { 
        /// <summary>
        /// 展示模式
        /// </summary>
        Display,
        /// <summary>
        /// 用户可操作但不可从界面修改图形集合的状态
        /// </summary>
        LayoutEdit,
        /// <summary>
        /// 允许调整节点布局和条件设置，但不容许修改节点结构
        /// </summary>
        LimitEdit,
        /// <summary>
        /// 容许编辑，编辑所有信息
        /// </summary>
        Edit,
    };

    /// <summary>
    /// Left, Right and HorizontalCenter move nodes along the x axis; Top, Bottom and VerticalCenter
    /// move them along the y axis.
    /// </summary>
    public enum ArrangeType
    { 
        /// <summary>
        /// 左对齐
        /// </summary>
        Left,
        /// <summary>
        /// 右对齐
        /// </summary>
        Right,
        /// <summary>
        /// 水平中心对齐
        /// </summary>
        HorizontalCenter,
        /// <summary>
        /// 顶部对齐
        /// </summary>
        Top,
        /// <summary>
        /// 底部对齐
        /// </summary>
        Bottom,
        /// <summary>
        /// 垂直中心对齐
        /// </summary>
        VerticalCenter
    }
    #endregion
    #region Delegate
    #region Delegate public

    /// <summary>
    /// 节点双击事件的处理程序
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void NodeDoubleClickEventHandler(object sender, NodeEventArgs e);

    /// <summary>
    /// 节点加载事件的处理程序
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void FlowNodeLoadingEventHandler(object sender, NodeEventArgs e);

    #endregion
    #endregion
}
