/*
 * One checkbox row: a map layer, its checked state, an optional overlay or parent, and the y
 * recorded at paint.
 */
namespace GMO
{
    class MapLayerBool
    {
        internal bool enabled = false;
        internal string  name = "1234";
        internal MapLayerBool ovl = null;
        internal MapLayerBool parent = null;
        internal int y = 0 ;
        internal global::GMO.Maps.map_base map = null;

    }
}
