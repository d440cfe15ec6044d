/*
 * Base on-screen control: it keeps an image and a visibility flag on top of FM.screenObject's
 * position and size. The _hover flag lets mouse moves raise item_Hover and item_Leave only when
 * the pointer crosses the edge. A click inside the hit area raises item_Click. Hidden items ignore
 * all input, and subclasses override isHover, the mouse handlers and UI_Paint.
 */
using System.Drawing;

namespace GMO
{
    class GMO_UI_item : FM.screenObject
    {
        internal Image img = null;
        /// <summary>
        /// Hover state from the previous move, compared against the current one so each transition
        /// raises just one event.
        /// </summary>
        bool _hover = false;
        internal event refreshRectDelegate reDraw;
        internal event UI_item_HoverDelegate item_Hover;
        internal event UI_item_LeaveDelegate item_Leave;
        internal event UI_item_ClickDelegate item_Click;

        internal virtual void UI_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!visible) return;

            if (isHover(e.Location))
            {
                if (!_hover)
                {
                   _hover = true;
                   if (item_Hover != null) item_Hover(this);
                }
            }
            else
            {
                if (_hover)
                {
                    _hover = false;
                    if (item_Leave != null ) item_Leave(this);
                }
            }
        }
        internal virtual void UI_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!visible) return;
            if (isHover(e.Location))
            {
                if (item_Click != null) item_Click(this);
            }
        }
        internal virtual void UI_Paint(Graphics gr)
        {

        }
    }
}
