/*
 * Abstract base for the flow diagram's nodes and lines. It holds two identities: an in-memory
 * ItemID assigned by the manager with a GUID-string ItemCode, and next to them an application ID
 * and Code that callers set freely. It also holds name, remark, font settings and two untyped user
 * tags. One constructor draws a fresh ID from the ItemManager and makes a new GUID, while the
 * other takes a stored ID and code as given. Selection and mouse-operating flags can be set only
 * inside the assembly, and each subclass supplies the handle rectangles drawn when it is selected.
 */
using System;
using System.Drawing;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    /// <summary>
    /// 流程元素的基类型
    /// </summary>
    public abstract class FlowItem
    {
        /// <summary>
        /// Written only by the two constructors or the internal setter, so outside the assembly it
        /// is read-only.
        /// </summary>
        int _itemID = 0;
        /// <summary>
        /// 内存中唯一ID，用于索引集合
        /// </summary>
        public int ItemID
        {
            get { return _itemID; }
            internal set { _itemID = value; }
        }
        /// <summary>
        /// Has no setter at all, so it keeps whatever value the constructor gave it for the
        /// object's whole life.
        /// </summary>
        string _itemCode = null;
        /// <summary>
        /// 全局唯一代码，不可操作存储持久化
        /// </summary>
        public string ItemCode
        {
            get { return _itemCode; }
        }

        int _id = 0;
        /// <summary>
        /// 应用ID，可操作用于持久化
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        string _code = null;
        /// <summary>
        /// 应用代码，可操作用于持久化
        /// </summary>
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        string _name = null;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        string _remark = null;
        /// <summary>
        /// 流程元素的简短介绍，用于编辑状态的显示
        /// </summary>
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        private object _tagSerializable = null;
        /// <summary>
        /// 用于程序辅助可序列化的用户自定义数据
        /// </summary>
        public object TagSerializable
        {
            get { return _tagSerializable; }
            set { _tagSerializable = value; }
        }
        private object _tagNonSerialized = null;
        /// <summary>
        /// 用于程序辅助不可序列化的用户自定义数据
        /// </summary>
        public object TagNonSerialized
        {
            get { return _tagNonSerialized; }
            set { _tagNonSerialized = value; }
        }

        /// <summary>
        /// 获取内容选中时的样式矩形
        /// </summary>
        /// <returns></returns>
        public abstract Rectangle[] GetSelectedStyle();

        /// <summary>
        /// 流程元素绘制文本的字体
        /// </summary>
        private Font _font = Consts.FONT_DEFAULT;
        public Font Font
        {
            get { return _font; }
            set { _font = value; }
        }

        private Color _fontColor = Consts.FONT_COLOR_DEFAULT;
        /// <summary>
        /// 流程元素绘制文本的字体颜色
        /// </summary>
        public Color FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }

        private bool _showName = true;
        /// <summary>
        /// 是否显示元素的名称
        /// 详细说明：在界面上是否画出那个名称
        /// </summary>
        public bool ShowName
        {
            get { return _showName; }
            set { _showName = value; }
        }

        private bool _selected = false;
        /// <summary>
        /// 流程元素的选择状态
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            internal set { _selected = value; }
        }
        private bool _mouseOperating = false;
        /// <summary>
        /// 流程元素鼠标操作状态
        /// 详细说明：表明鼠标是否任然操作流程绘画在元素上
        /// </summary>
        public bool MouseOperating
        {
            get { return _mouseOperating; }
            internal set { _mouseOperating = value; }
        }
        private ItemManager _itemManager = null;

        /// <summary>
        /// ItemID comes from the manager's NewItemID and ItemCode from a new GUID in its default
        /// 36-character hyphenated text form.
        /// </summary>
        internal FlowItem(ItemManager manager)
        {
            _itemManager = manager;
            _itemID = _itemManager.NewItemID;
            _itemCode = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Takes the ID and code exactly as passed, without asking the manager or checking them,
        /// and keeps the manager reference just like the other constructor.
        /// </summary>
        internal FlowItem(ItemManager manager, int itemID, string itemCode)
        {
            this._itemManager = manager;
            this._itemID = itemID;
            this._itemCode = itemCode;
        }
    }
}
