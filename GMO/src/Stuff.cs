using System;
using System.Drawing;

namespace GMO
{
    /// <summary>
    /// Shared values of the map window: the tile cache folder, set from the settings when the map
    /// state is made.
    /// </summary>
    static class Stuff
    {
        internal static string CachePath = "";

        internal static bool isHover(Point p, Rectangle rect)
        {
            return rect.Contains(p);
        }
    }

    static class TimeClass
    {
        /// <summary>
        /// True when the two intervals share at least one instant, ends included.
        /// </summary>
        internal static bool isInInterval(DateTime s1, DateTime e1, DateTime s2, DateTime e2)
        {
            return s1 <= e2 && s2 <= e1;
        }
    }
}
