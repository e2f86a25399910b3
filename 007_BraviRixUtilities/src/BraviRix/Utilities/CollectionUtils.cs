using System.Drawing;
using System.Windows.Forms;

namespace BraviRix.Utilities
{
    public static class CollectionUtils
    {
        public static bool IsNullOrEmptyIList<T>(System.Collections.Generic.IList<T> list)
        {
            return list == null || list.Count == 0;
        }
    }

    public static class DoubleUtilities
    {
        /// <summary>
        /// The value at x on the line through (x1, y1) and (x2, y2); y1 when the two x are equal.
        /// </summary>
        public static double InterpolateLinear(double x1, double y1, double x2, double y2, double x)
        {
            if (x1 == x2) return y1;
            return y1 + (y2 - y1) * (x - x1) / (x2 - x1);
        }
    }

    public static class FormUtilities
    {
        /// <summary>
        /// A location for the form beside the mouse cursor, kept on the cursor's screen.
        /// </summary>
        public static Point GetFormLocationByMouse(Form form)
        {
            Point mouse = Control.MousePosition;
            Rectangle screen = Screen.FromPoint(mouse).WorkingArea;
            int x = System.Math.Max(screen.Left, System.Math.Min(mouse.X, screen.Right - form.Width));
            int y = System.Math.Max(screen.Top, System.Math.Min(mouse.Y, screen.Bottom - form.Height));
            return new Point(x, y);
        }
    }

    public static class GuiControlUtils
    {
        /// <summary>
        /// The control of the name among the controls and their children, or null.
        /// </summary>
        public static Control GetControlByName(Control.ControlCollection controls, string name)
        {
            Control[] found = controls.Find(name, true);
            return found.Length > 0 ? found[0] : null;
        }
    }
}
