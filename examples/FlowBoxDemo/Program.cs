/*
 * Opens a window with a flow editor filling it and a tool strip above it. At start it loads the
 * flow from the file named by the first argument, or flow.xml, when that file exists. The buttons
 * start drawing a node or a line, delete the selection, check the flow and save it back to the
 * same file. The check shows its counts in the window title, and double-clicking a node puts the
 * node's name there.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Brisalin.LANLEVO.Basics.FlowSetting;

namespace FlowBoxDemo
{
    /// <summary>
    /// 示例程序：在窗体上放置流程编辑控件，用工具栏绘制、检查和保存流程。
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The same path is used for loading at start and for every save.
            string flowFile = (args.Length > 0 ? args[0] : "flow.xml");

            Form form = new Form();
            form.Text = flowFile;
            form.Size = new Size(900, 700);

            FlowBox flowBox = new FlowBox();
            flowBox.Dock = DockStyle.Fill;
            if (File.Exists(flowFile))
            {
                flowBox.LoadFlow(File.ReadAllBytes(flowFile));
            }
            flowBox.NodeDoubleClick += (sender, e) => form.Text = e.Node.Name;

            ToolStrip toolStrip = new ToolStrip();
            toolStrip.Items.Add("节点", null, (sender, e) =>
            {
                // Border and fill are set on the node returned when drawing starts, before the
                // user places it on the canvas.
                FlowNode node = flowBox.DrawingNode();
                node.BorderWidth = 1;
                node.FillColor = Color.LightYellow;
            });
            toolStrip.Items.Add("连线", null, (sender, e) => flowBox.DrawingLine());
            toolStrip.Items.Add("删除", null, (sender, e) => flowBox.DeleteSelectedItem());
            toolStrip.Items.Add("检查", null, (sender, e) =>
            {
                bool ok = flowBox.CheckFlow();
                form.Text = string.Format("{0}: 开始 {1}, 结束 {2}, 未连接的连线 {3}",
                    ok, flowBox.BeginNodes.Count, flowBox.EndNodes.Count, flowBox.IncompleteLines.Count);
            });
            toolStrip.Items.Add("保存", null, (sender, e) => File.WriteAllBytes(flowFile, flowBox.SaveFlow()));

            // Docking lays out the control added last first, so the tool strip takes its top strip
            // and the flow box fills the rest.
            form.Controls.Add(flowBox);
            form.Controls.Add(toolStrip);
            Application.Run(form);
        }
    }
}
