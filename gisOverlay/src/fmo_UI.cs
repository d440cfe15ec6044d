/*
 * Draws a navigation image at a fixed spot on the map control and turns mouse activity over it
 * into cursor feedback and map zoom or pan commands, acting only while canva.isGMengine is true.
 * MouseMove and MouseUp test the same six button rectangles, so a button moved in one must be
 * moved in the other. MouseMove remembers the last non-Hand cursor so that leaving a button
 * restores it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace gisOverlay
{
    public class fmo_UI
    {
        public gisCanva canva;
        /// <summary>
        /// Top-left corner of the navigation image in control coordinates; every button rectangle
        /// below is an offset from it.
        /// </summary>
        int navX = 11, navY = 56;
        int barX = 62, barY = 11;
        Cursor oldCursor;

        public fmo_UI(gisCanva _canva)
        {
            canva = _canva;
        }

        public void refresh(Graphics gr)
        {
            if (!canva.isGMengine) return;

            try
            {
                gr.DrawImageUnscaled(fmoUIres.UInav, navX, navY);
            }
            catch (Exception ex) { if (canva != null) canva.log("fmo_UI.refresh: " + ex.Message); }
        }


        public void FMO_UI_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!canva.isGMengine) return;

            // Capturing only non-Hand cursors keeps setCursor from restoring the Hand it set
            // itself; until the first move, oldCursor is null.
            if (canva.main.Cursor != Cursors.Hand)
                oldCursor = canva.main.Cursor;
            if (!isInUInav(e.X, e.Y)) { setCursor(); return; }
            // Bounds are exclusive, giving an 18-wide square; with navX 11 and navY 56 this button
            // covers x 26–43 and y 123–140.
            if (e.X > navX + 14 && e.X < navX + 33 && e.Y > navY + 66 && e.Y < navY + 85) { canva.main.Cursor = Cursors.Hand; return; }
            if (e.X > navX + 14 && e.X < navX + 33 && e.Y > navY + 102 && e.Y < navY + 121) { canva.main.Cursor = Cursors.Hand; return; }
            if (e.X > navX + 5 && e.X < navX + 24 && e.Y > navY + 24 && e.Y < navY + 43) { canva.main.Cursor = Cursors.Hand; return; }
            if (e.X > navX + 23 && e.X < navX + 42 && e.Y > navY + 24 && e.Y < navY + 43) { canva.main.Cursor = Cursors.Hand; return; }
            if (e.X > navX + 14 && e.X < navX + 33 && e.Y > navY + 6 && e.Y < navY + 25) { canva.main.Cursor = Cursors.Hand; return; }
            if (e.X > navX + 14 && e.X < navX + 33 && e.Y > navY + 42 && e.Y < navY + 61) { canva.main.Cursor = Cursors.Hand; return; }
            setCursor();
        }

        public void FMO_UI_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!canva.isGMengine) return;
            if (!isInUInav(e.X, e.Y)) return;

            if (e.X > navX + 14 && e.X < navX + 33 && e.Y > navY + 66 && e.Y < navY + 85)//Z+
            {
                // Zoom level steps by one and is clamped to 2–20 by the two zoom buttons;
                // ScaleChanged runs only after the new level is stored.
                canva.GMC.settings.GM_Level += 1;
                if (canva.GMC.settings.GM_Level > 20) canva.GMC.settings.GM_Level = 20;
                canva.GMC.ScaleChanged();
                return;
            }


            if (e.X > navX + 14 && e.X < navX + 33 && e.Y > navY + 102 && e.Y < navY + 121)//Z-
            {
                canva.GMC.settings.GM_Level -= 1;
                if (canva.GMC.settings.GM_Level < 2) canva.GMC.settings.GM_Level = 2;
                canva.GMC.ScaleChanged();
                return;
            }

            if (e.X > navX + 5 && e.X < navX + 24 && e.Y > navY + 24 && e.Y < navY + 43)//W-
            {
                // Pan buttons shift the base offset by 256 units and only invalidate the control,
                // so the moved map appears on the next paint.
                canva.GMC.BaseX -= 256;
                canva.main.Invalidate();
                return;
            }


            if (e.X > navX + 23 && e.X < navX + 42 && e.Y > navY + 24 && e.Y < navY + 43)//W+
            {
                canva.GMC.BaseX += 256;
                canva.main.Invalidate();
                return;
            }

            if (e.X > navX + 14 && e.X < navX + 33 && e.Y > navY + 6 && e.Y < navY + 25)//N-
            {
                canva.GMC.BaseY -= 256;
                canva.main.Invalidate();
                return;
            }

            if (e.X > navX + 14 && e.X < navX + 33 && e.Y > navY + 42 && e.Y < navY + 61)//N+
            {
                canva.GMC.BaseY += 256;
                canva.main.Invalidate();
                return;
            }
        }




        void setCursor()
        {
            canva.main.Cursor = oldCursor;
        }



        /// <summary>
        /// Both edges are inclusive and the size comes from the image itself; this is a quick
        /// reject before the per-button checks.
        /// </summary>
        bool isInUInav(int x, int y)
        {
            if (x < navX || x > navX + fmoUIres.UInav.Width) return false;
            if (y < navY || y > navY + fmoUIres.UInav.Height) return false;
            return true;
        }
    }
}
