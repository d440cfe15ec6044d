/*
 * Declares delegate signatures for UI item click, hover and leave callbacks, and for refreshing a
 * screen unit, a bitmap or a rectangle.
 */
using System.Drawing;


namespace GMO
{
    delegate void GMELrefreshDelegate(GM_screen_unit su);
    delegate void UI_item_ClickDelegate(GMO_UI_item ui);
    delegate void UI_item_HoverDelegate(GMO_UI_item ui);
    delegate void UI_item_LeaveDelegate(GMO_UI_item ui);

    delegate void refreshDelegate(ref Bitmap Ima);
    delegate void refreshRectDelegate(Rectangle rect);
}
