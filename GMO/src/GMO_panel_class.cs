/*
 * A Panel whose GMO_panel method, when called, turns on double-buffered, opaque, user-drawn
 * painting and repainting on resize.
 */
using System.Windows.Forms;

namespace GMO
{
    class GMO_panel_class : Panel
    {
        internal void GMO_panel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.UserPaint | ControlStyles.Opaque, true);

            ResizeRedraw = true;
        }
    }
}
