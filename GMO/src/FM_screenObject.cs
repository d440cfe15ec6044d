using System.Drawing;

namespace FM
{
    /// <summary>
    /// A rectangle on the map window used by the drawn panel elements: Location is the top-left
    /// corner and size the extent, both in window pixels.
    /// </summary>
    class screenObject
    {
        internal Point Location = new Point(0, 0);
        internal Size size = new Size(0, 0);
        internal bool visible = false;

        internal Rectangle rect
        {
            get { return new Rectangle(Location, size); }
        }

        /// <summary>
        /// A hidden element is never hovered.
        /// </summary>
        internal virtual bool isHover(Point p)
        {
            if (!visible) return false;
            return rect.Contains(p);
        }
    }
}
