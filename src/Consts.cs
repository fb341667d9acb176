/*
 * Holds shared defaults, minimum sizes and tolerances for the canvas, nodes, lines and selection
 * markers.
 */
using System.Drawing;

namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    internal static class Consts
    {
        // Size, Font and Color
        public static readonly Size CANVAS_SIZE_DEFAULT = new Size(800, 600);
        /// <summary>
        /// Minimum enforced per dimension by SetCanvasSize.
        /// </summary>
        public static readonly Size CANVAS_SIZE_MIN = new Size(100, 100);

        /// <summary>
        /// Pixel gap kept on each side of the canvas when centring, and between the canvas and the
        /// focus box.
        /// </summary>
        public const int CANVAS_MARGIN = 4;


        //For chart
        public static readonly Font FONT_DEFAULT = new Font("宋体", 10);
        public static readonly Color FONT_COLOR_DEFAULT = Color.Black;

        //For node
        public static readonly Rectangle NODE_BOUNDS_DEFAULT = new Rectangle(10, 10, 50, 50);
        public static readonly Size NODE_SIZE_MIN = new Size(10, 10);

        /// <summary>
        /// Nullable, so the default carries no fill colour at all.
        /// </summary>
        public static readonly Color? NODE_FILLCOLOR_DEFAULT = null;
        public static readonly Color NODE_BORDERCOLOR_DEFAULT = Color.Black;

        public const int NODE_BORDERWIDTH_DEFAULT = 0;
        public const int NODE_STRING_MARGIN = 3;

        //For line
        public static readonly Color LINE_COLOR_DEFAULT = Color.Black;
        //line Points
        public static readonly Point LINE_POINT_BEGIN_DEFAULT = new Point(10, 10);
        public static readonly Point LINE_POINT_END_DEFAULT = new Point(50, 50);

        public const int LINE_WIDTH_DEFAULT = 1;

        /// <summary>
        /// Tolerance for comparing double values.
        /// </summary>
        public const double DOUBLE_PRECISION = 0.00001d;
        public const double P2L_PRECISION = 3;

        /// <summary>
        /// These are the shared stock pen and brushes, so code using them must not dispose them.
        /// </summary>
        public static readonly Pen SELECT_POINT_PEN = Pens.Black;
        public static readonly Brush SELECT_POINT_BRUSH = Brushes.White;
        public static readonly Brush SELECT_POINT_BRUSH_LINE_TO_NODE = Brushes.Red;
        public const int SELECTEDSTYLE_WIDTH = 6;
        /// <summary>
        /// Half of SELECTEDSTYLE_WIDTH; if one changes, the other must change with it.
        /// </summary>
        public const int SELECTEDSTYLE_WIDTH_HALF = 3;

        public const int L2N_PRECISION_EDGE = 4;
        public const int P2NR_PRECISION = 4;
    }
}
