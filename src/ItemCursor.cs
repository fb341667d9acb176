/*
 * Loads two custom cursors once from resources embedded in the assembly, then shares them through
 * static fields.
 */
using System.Windows.Forms;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    internal static class ItemCursor
    {
        public static Cursor NodeCursor;
        public static Cursor LineCursor;

        static ItemCursor()
        {
            NodeCursor = new Cursor(typeof(ItemCursor), "Cursors.end.cur");
            LineCursor = new Cursor(typeof(ItemCursor), "Cursors.Line.cur");
        }
    }
}
