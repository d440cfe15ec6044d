/*
 * Base for a drawable layer: it holds the current map, the offset used for drawing, and a cached
 * bitmap that subscribers to newDraw redraw on request.
 */
using System.Drawing;

namespace GMO
{
    class Layer_base
    {
        Bitmap Ima = new Bitmap(1, 1);
        internal Maps.map_base CurrentMap;
        internal Point fromPoint = new Point(0, 0);
        internal Size MaxSizeMap = new Size(100, 100);
        internal Size LayerSize = new Size(100, 100);

        internal event refreshDelegate newDraw;

        /// <summary>
        /// Does nothing without a map. A fast call reuses the cached bitmap. Otherwise newDraw gets
        /// it by ref and may replace it. The bitmap is then drawn unscaled at fromPoint.
        /// </summary>
        internal void GMDraw(Graphics Gr, Rectangle rect, bool fast)
        {
            if (CurrentMap == null) return;

            lock (Ima)
            {
                if (fast && Ima != null)
                {
                }
                else
                {
                    if (newDraw != null) newDraw(ref Ima);
                }


                Gr.DrawImageUnscaled(Ima, fromPoint);
            }
        }

        internal void Imagin()
        {
            newDraw(ref Ima);
        }
    }
}
