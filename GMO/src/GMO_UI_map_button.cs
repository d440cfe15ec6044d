/*
 * Map source button: an image in the map panel plus the layer rows it offers.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using FM;

namespace GMO
{
    class GMO_UI_map_button : GMO_UI_item
    {
        internal GMO gemoov;
        internal List<MapLayerBool> mlbs = new List<MapLayerBool>();
        internal GMO_UI_map_button(GMO _gemoov)
        {
            gemoov = _gemoov;
        }
    }
}
