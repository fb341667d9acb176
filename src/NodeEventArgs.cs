/*
 * Event data carrying a single FlowNode, set in the constructor and exposed read-only through
 * Node.
 */
using System;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    public class NodeEventArgs : EventArgs
    {
        private FlowNode _node = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        public NodeEventArgs(FlowNode node)
        {
            _node = node;
        }

        public FlowNode Node
        {
            get { return _node; }
        }
    }
}
