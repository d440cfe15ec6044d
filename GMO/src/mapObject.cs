using System;
using System.Drawing;
using System.Windows.Forms;

namespace GMO
{
    /// <summary>
    /// An object placed on the map. absLocation is in whole-map pixels at the current zoom and
    /// Location is the same point on the window (absLocation minus the screen base). The layers
    /// tell the kinds apart by ToString(), which gives the full class name, so subclasses must not
    /// override it.
    /// </summary>
    class mapObject
    {
        internal Point Location = new Point(0, 0);
        internal Point absLocation = new Point(0, 0);
        internal GeoPoint geoPoint = new GeoPoint(0, 0);
        /// <summary>
        /// Extent last drawn, centred on Location for points; zones keep their bounding box here
        /// with Location as its top-left corner.
        /// </summary>
        internal Size size = new Size(0, 0);
        /// <summary>
        /// Distance in metres from the previous ruler point.
        /// </summary>
        internal double Dist = 0;
        internal string Text = "";
        internal GMO_Form canva = null;

        internal Rectangle rect
        {
            get { return new Rectangle(Location, size); }
        }

        /// <summary>
        /// Hit test of a point object: the drawn extent centred on Location, at least 6 px wide so
        /// small dots can still be picked.
        /// </summary>
        internal virtual bool isHover(Point p)
        {
            int w = Math.Max(size.Width, 6) / 2;
            int h = Math.Max(size.Height, 6) / 2;
            return Math.Abs(p.X - Location.X) <= w && Math.Abs(p.Y - Location.Y) <= h;
        }

        internal virtual string getHint()
        {
            return Text;
        }

        /// <summary>
        /// Node for the hint tree; null means the object has none and the hint shows getHint().
        /// </summary>
        internal virtual TreeNode getTreeNode()
        {
            return null;
        }
    }
}
