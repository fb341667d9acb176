using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Brisalin.LANLEVO.Basics.FlowSetting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlowSetting.Tests
{
    /// <summary>
    /// A FlowBox shown on a form, driven as its user does: mouse events raised on the box's own
    /// canvas control and keys on its key control, both through the controls' protected handlers.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        private const BindingFlags Protected = BindingFlags.Instance | BindingFlags.NonPublic;

        public readonly Form Form = new Form();
        public readonly FlowBox Box = new FlowBox();

        public Host(FlowBoxMode mode = FlowBoxMode.Edit)
        {
            Form.ClientSize = new Size(900, 700);
            Box.Dock = DockStyle.Fill;
            Form.Controls.Add(Box);
            Form.Show();
            Box.BoxMode = mode;
        }

        public void Drag(Point from, Point to)
        {
            Mouse("OnMouseDown", from);
            Mouse("OnMouseMove", new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2));
            Mouse("OnMouseMove", to);
            Mouse("OnMouseUp", to);
        }

        public void Click(Point point)
        {
            Drag(point, point);
        }

        /// <summary>
        /// Draws a line with the mouse from the right anchor of one node to the left anchor of
        /// another.
        /// </summary>
        public FlowLine Connect(FlowNode from, FlowNode to)
        {
            FlowLine line = Box.DrawingLine();
            Drag(from.GetAnchor(AnchorKind.Right), to.GetAnchor(AnchorKind.Left));
            return line;
        }

        public void DoubleClick(Point point)
        {
            Click(point);
            Mouse("OnMouseDoubleClick", point);
        }

        /// <summary>
        /// Like a key press: the command keys (menu shortcuts) first, then the KeyDown event.
        /// </summary>
        public void Key(Keys keyData)
        {
            object canvasBox = typeof(FlowBox).GetField("canvasBox", Protected).GetValue(Box);
            Control key = (Control)canvasBox.GetType().GetProperty("KeyControl").GetValue(canvasBox);
            Message msg = Message.Create(key.Handle, 0x100, (IntPtr)(int)(keyData & Keys.KeyCode), IntPtr.Zero);
            if (!(bool)typeof(Control).GetMethod("ProcessCmdKey", Protected).Invoke(key, new object[] { msg, keyData }))
            {
                typeof(Control).GetMethod("OnKeyDown", Protected).Invoke(key, new object[] { new KeyEventArgs(keyData) });
            }
        }

        public Color Pixel(Point point)
        {
            return ((Bitmap)Box.CanvasImage).GetPixel(point.X, point.Y);
        }

        public void Dispose()
        {
            Form.Dispose();
        }

        private void Mouse(string handler, Point point)
        {
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
            typeof(Control).GetMethod(handler, Protected).Invoke(Box.CanvasControl, new object[] { e });
        }
    }
}
