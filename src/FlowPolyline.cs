/*
 * Line whose shape is given by a list of points in editing-area coordinates on top of FlowLine's
 * begin and end. The list starts null and can be assigned only through the internal setter.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    public class FlowPolyline : FlowLine
    {
        internal FlowPolyline(ItemManager manager) : base(manager)
        {
            
        }

        internal FlowPolyline(ItemManager manager, int itemID, string itemCode)
            : base(manager, itemID, itemCode)
        {
            
        }

        private List<Point> _points = null;
        /// <summary>
        /// 定义线的一系列端点的坐标，相对节点编辑区域的坐标
        /// </summary>
        public List<Point> Points
        {
            get { return _points; }
            internal set { _points = value; }
        }
    }
}
