using System.Windows.Forms;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    /// <summary>
    /// 画布：CanvasBox 内的白色绘图区域，显示背景图片和绘制好的流程元素图片。
    /// </summary>
    internal class Canvas : PictureBox
    {
    }
}
