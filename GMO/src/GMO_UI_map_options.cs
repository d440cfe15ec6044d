/*
 * Checkbox list beside the buttons; mb is the button whose rows it shows.
 */
namespace GMO
{
    class GMO_UI_map_options : GMO_UI_item
    {
        internal GMO_UI_map_button mb = null ;
    }
}
