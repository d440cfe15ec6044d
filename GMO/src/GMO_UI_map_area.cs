/*
 * Drop-down map panel: map source buttons in a left column and, beside them, a checkbox list
 * (map_options) of the base layers and overlays of one button. Mouse moves choose which button's
 * list is shown and hide the panel once the pointer has left it. Clicks in the list select a base
 * layer or toggle an overlay, and a click on a button applies its checked layer, through
 * ChangeGMELMap and ChangeGMOLMap. Paint lays out the list and stores each row's y, which the next
 * click uses for hit testing, so a paint must come before list clicks.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GMO
{
    class GMO_UI_map_area : GMO_UI_item
    {
        /// <summary>
        /// Owner object used for repainting and for switching the base (GMEL) and overlay (GMOL)
        /// map layers.
        /// </summary>
        internal GMO gemoov;

        internal List< GMO_UI_map_button> map_buttons = new List<GMO_UI_map_button>();
        internal GMO_UI_map_options map_options = new GMO_UI_map_options();
        /// <summary>
        /// Alpha 150 makes the fills behind the buttons and the list see-through.
        /// </summary>
        SolidBrush Brush1 = new SolidBrush(Color.FromArgb(150, Color.CornflowerBlue));
        SolidBrush Brush2 = new SolidBrush(Color.FromArgb(150, Color.Blue));

        SolidBrush BrushF = new SolidBrush(Color.White);
        /// <summary>
        /// Grey text marks overlay rows whose base row is unchecked; those rows cannot be toggled.
        /// </summary>
        SolidBrush BrushF2 = new SolidBrush(Color.Gray);
        Font drawFont = new Font("Arial", 8);
        /// <summary>
        /// Set once the pointer has been over a button or the list; only then can leaving hide the
        /// panel, so it does not close on the move right after opening.
        /// </summary>
        internal bool hov = false;

        internal GMO_UI_map_area()
        {
            
        }

        internal override void UI_MouseMove(object sender, MouseEventArgs e)
        {
            if (!visible) return;

            if (!isHover(e.Location))
            {
                // The panel hides only when the pointer is outside the area's own rectangle (250
                // wide from GMO_UI), so crossing the gap between the buttons and the list keeps it
                // open.
                if (hov && !Stuff.isHover(e.Location, rect))
                {
                    visible = false;
                    gemoov.canva.Core_OnNeedInvalidation(rect);
                }

                return;
            }

            hov = true;

            // While the pointer is over the list, the bound button stays fixed so the user can
            // reach the rows.
            if (map_options.isHover(e.Location))
            {
                return;
            }

            foreach (GMO_UI_map_button mb in map_buttons)
            {
                if( mb.isHover(e.Location))
                {
                    // Moving onto another button rebinds the list to it and repaints the panel.
                    if (map_options.mb != mb)
                    {
                        map_options.mb = mb;
                        gemoov.canva.Core_OnNeedInvalidation(rect);
                    }
                }
            }
        }

        internal override void UI_MouseClick(object sender, MouseEventArgs e)
        {
            if (!visible) return;
            if (!isHover(e.Location)) return;

            if (map_options.isHover(e.Location))
            {
                int y = map_options.Location.Y + 2;
                MapLayerBool nmlb = null;
                // Rows are matched against the y values stored by the last paint: 14 pixels for a
                // base row and 12 for an overlay. The overlay test comes after its base row, so on
                // overlap the overlay wins.
                foreach (MapLayerBool tmlbY in map_options.mb.mlbs)
                {
                    MapLayerBool tmlb = tmlbY;
                    if (e.Y > tmlb.y && e.Y < tmlb.y + 14 )
                    {
                        nmlb = tmlb;
                    }
                    if (tmlb.ovl != null)
                    {
                        if (e.Y > tmlb.ovl.y && e.Y < tmlb.ovl.y + 12)
                        {
                            nmlb = tmlb.ovl;
                        }
                        
                    }
                }

                if (nmlb != null)
                {
                    // Base row: an unchecked row becomes the only checked one in this button,
                    // becomes the base map, and brings its overlay only if that overlay row is
                    // checked. Clicking an already checked base row changes nothing.
                    if (nmlb.parent == null)
                    {
                        if (!nmlb.enabled)
                        {
                            nmlb.enabled = true;
                            foreach (MapLayerBool tmlbY in map_options.mb.mlbs)
                            {
                                MapLayerBool tmlb = tmlbY;
                                if(nmlb != tmlb)
                                    tmlb.enabled = false;
                            }
                            if (nmlb.map != null) gemoov.ChangeGMELMap(nmlb.map);
                            if (nmlb.ovl != null)
                            {
                                if (nmlb.ovl.enabled && nmlb.ovl.map != null)
                                {
                                    gemoov.ChangeGMOLMap(nmlb.ovl.map);
                                }
                                else gemoov.ChangeGMOLMap(null);
                            }
                            else gemoov.ChangeGMOLMap(null);
                        }
                    }
                    else
                    {
                        // Overlay row: it toggles only while its base row is checked, and the
                        // overlay layer is set or cleared to match.
                        if (nmlb.parent.enabled)
                        {
                            nmlb.enabled = !nmlb.enabled;
                            if (nmlb.enabled && nmlb.map != null)
                            {
                                gemoov.ChangeGMOLMap(nmlb.map);
                            }
                            else gemoov.ChangeGMOLMap(null);
                            
                        }
                    }
                }
            }

            // Clicking a button checks its first row if none is checked, then applies each checked
            // row's map and overlay. For example, with all Yandex rows unchecked, the first click
            // checks "Карта", sets Yandex_Map as the base map and clears the overlay.
            foreach (GMO_UI_map_button mb in map_buttons)
            {
                if (mb.isHover(e.Location))
                {
                    bool f = false;
                    foreach (MapLayerBool tmlbY in mb.mlbs)
                    {
                        MapLayerBool tmlb = tmlbY;
                        if (tmlb.enabled) f = true; 
                    }
                    if(!f) mb.mlbs[0].enabled = true;

                    foreach (MapLayerBool tmlbY in mb.mlbs)
                    {
                        MapLayerBool tmlb = tmlbY;
                        if (tmlb.enabled )
                        {
                            if(tmlb.map != null)
                                gemoov.ChangeGMELMap(tmlb.map);
                            if (tmlb.ovl != null)
                            {
                                if (tmlb.ovl.enabled && tmlb.ovl.map != null)
                                {
                                    gemoov.ChangeGMOLMap(tmlb.ovl.map);
                                }
                                else gemoov.ChangeGMOLMap(null);
                            }
                            else gemoov.ChangeGMOLMap(null);
                        }
                    }
                }
            }

            // Layers may have changed, so the whole canvas is repainted.
            gemoov.canva.Invalidate();
        }
        
        /// <summary>
        /// Only the buttons and the list count as hits, not the whole panel rectangle; GMO_UI
        /// relies on this for the hand cursor.
        /// </summary>
        internal override bool isHover(Point p)
        {
            if (!visible) return false;
            foreach (GMO_UI_map_button mb in map_buttons)
            {
                if (mb.isHover(p))
                {
                    return true;
                }
            }
            if (map_options.isHover(p))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills a 124-pixel column behind the buttons and draws each button scaled to 120 by 40.
        /// </summary>
        internal override void UI_Paint(Graphics gr)
        {
            gr.FillRectangle(Brush1, Location.X, Location.Y, 124, size.Height);

            foreach (GMO_UI_map_button mb in map_buttons)
            {
                if (mb.img != null)
                {
                    gr.DrawImage(mb.img, mb.Location.X , mb.Location.Y , 120, 40);
                }

            }

            if (map_options.mb != null)
            {
                // The list is 18 pixels per row, counting overlay rows, plus 2. It is aligned 2
                // pixels above its button and pushed up if it would pass the panel bottom. For
                // Yandex (3 rows, button Y 162, panel bottom 204), dy = 56 and py = 160, which is
                // clamped to 148.
                int pnyC = 0;
                foreach (MapLayerBool tmlbY in map_options.mb.mlbs)
                {
                    MapLayerBool tmlb = tmlbY;
                    pnyC++;
                    if (tmlb.ovl != null) pnyC++;
                }
                int dy = pnyC * 18 + 2;
                int py = map_options.mb.Location.Y - 2;
                if (py + dy > Location.Y + size.Height) py = Location.Y + size.Height - dy; 
                map_options.Location = new Point(map_options.Location.X, py);
                map_options.size = new Size(100, dy);
                gr.FillRectangle(Brush1, map_options.rect);

                // Each base row takes 18 pixels and records its y for click tests. Its overlay is
                // indented 10 pixels, drawn 3 pixels higher, records that y and takes 14 pixels.
                int pY = map_options.Location.Y + 4;
                foreach (MapLayerBool tmlbY in map_options.mb.mlbs)
                {
                    MapLayerBool tmlb = tmlbY;
                    if (tmlb.enabled) gr.DrawImageUnscaled(GMO_UI_res._checked, map_options.Location.X + 5, pY + 1); else gr.DrawImageUnscaled(GMO_UI_res._unchecked, map_options.Location.X + 5, pY + 1);
                    gr.DrawString(tmlb.name, drawFont, BrushF, map_options.Location.X + 20, (float)pY);
                    tmlb.y = pY;
                    pY += 18;
                    if (tmlb.ovl != null)
                    {
                        if (tmlb.ovl.enabled) gr.DrawImageUnscaled(GMO_UI_res._checked, map_options.Location.X + 15, pY - 3); else gr.DrawImageUnscaled(GMO_UI_res._unchecked, map_options.Location.X + 15, pY - 3);
                        if (tmlb.enabled) gr.DrawString(tmlb.ovl.name, drawFont, BrushF, map_options.Location.X + 30, (float)pY - 4); else gr.DrawString(tmlb.ovl.name, drawFont, BrushF2, map_options.Location.X + 30, (float)pY - 4);
                        tmlb.ovl.y = pY - 3;
                        pY += 14;
                    }
                }

            }
        }
    }
}
