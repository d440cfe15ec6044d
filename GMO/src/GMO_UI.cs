/*
 * Draws the map's on-screen controls and turns mouse input on them into zoom, map-source, settings
 * and ruler actions. The controls are a vertical zoom slider with a draggable thumb, three top
 * buttons (maps, settings, ruler) and a drop-down map panel. The constructor wires the button
 * handlers and builds the panel's buttons and layer rows, checking the rows that match the saved
 * currentMap and currentMapOvl. The host calls init to place the thumb, calls refresh with its
 * Graphics to paint, and forwards mouse move, down, up and click events. ScallerPoint,
 * LevelerPoint, the hover flags and LevelerMoving carry the slider state between those calls, and
 * every zoom change goes through gemoov.ChangeZoom.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GMO
{
    class GMO_UI : Layer_base
    {
        /// <summary>
        /// Width of the slider column; also the height of the + zone at the top and the - zone at
        /// the bottom, and the offset from the slider top to the start of the zoom track.
        /// </summary>
        private const int ScallerWidth = 14;
        private const int LevelHeight = 7;
        /// <summary>
        /// Owner object that supplies settings, the canvas to invalidate, the layer downloaders,
        /// and the ChangeZoom and map-change calls.
        /// </summary>
        internal GMO gemoov;
        /// <summary>
        /// Window shown while the ruler is on; the ruler toggle creates and closes it together with
        /// gemoov.ruller.
        /// </summary>
        private RullerForm rullerF = null;
        #region BitmapsAndPoints

        #region ScallerBitmap

        /// <summary>
        /// Top-left of the slider image; the hit tests and the drag mapping all measure from this
        /// point.
        /// </summary>
        private Point ScallerPoint = new Point(6,50);
        /// <summary>
        /// Top-left of the thumb; its X matches the slider's, and init recomputes its Y from the
        /// current zoom.
        /// </summary>
        private Point LevelerPoint = new Point(6,50);
        /// <summary>
        /// True while the pointer is inside the slider column (isInUInav); refresh then draws the
        /// highlighted slider image.
        /// </summary>
        private bool ScallerHover = false;
        private bool LevelerHover = false;
        /// <summary>
        /// Set by a left press on the thumb and cleared on mouse up; while it is set, each mouse
        /// move converts the pointer Y into a zoom level.
        /// </summary>
        private bool LevelerMoving = false;

        #endregion

        #region Maps_key

        private GMO_UI_item maps_key = new GMO_UI_item();
        private GMO_UI_item sett_key = new GMO_UI_item();
        private GMO_UI_item ruller_key = new GMO_UI_item();

        #endregion

        #region Maps_area

        private GMO_UI_map_area maps_area = new GMO_UI_map_area();

        #endregion

        #region forDraw
        Font drawFont = new Font("Arial", 8);
        SolidBrush drawBrush = new SolidBrush(Color.White);

        #endregion

        #endregion

        /// <summary>
        /// Last cursor on the canvas that was not the hand; setCursor puts it back when the pointer
        /// leaves every control.
        /// </summary>
        private Cursor oldCursor = null;


        internal GMO_UI(GMO _canva)
        {
            gemoov = _canva;

            #region Maps_key

            // Each top button takes its image, fixed location and image size here; its click event
            // runs the matching handler below.
            maps_key.img = GMO_UI_res.map11;
            maps_key.Location = new System.Drawing.Point(45, 5);
            maps_key.size = GMO_UI_res.map11.Size;
            maps_key.visible = true;
            maps_key.item_Click += new UI_item_ClickDelegate(maps_key_item_Click);

            #endregion

            #region Sett_key
            

            sett_key.img = GMO_UI_res.but_set;
            sett_key.Location = new System.Drawing.Point(140, 5);
            sett_key.size = GMO_UI_res.but_set.Size;
            sett_key.visible = true;
            sett_key.item_Click += new UI_item_ClickDelegate(sett_key_item_Click);
            #endregion

            #region Ruller_key

            ruller_key.img = GMO_UI_res.ruler;
            ruller_key.Location = new System.Drawing.Point(175, 5);
            ruller_key.size = GMO_UI_res.ruler.Size;
            ruller_key.visible = true;
            ruller_key.item_Click += new UI_item_ClickDelegate(ruller_key_item_Click);
            #endregion

            #region Maps_area

            // The panel needs the owner to invalidate the canvas and to switch the base and
            // overlay map layers.
            maps_area.gemoov = gemoov;
            maps_area.Location = new System.Drawing.Point(28, 34);
            maps_area.size = new Size(250, 250);
            // Hidden until the maps key is clicked.
            maps_area.visible = false;

                #region Google

                GMO_UI_map_button mb = new GMO_UI_map_button(gemoov);
                mb.visible = true;
                mb.img = GMO_UI_res.but_google;
                // Buttons are stacked in 42-pixel rows (40 high plus a 2-pixel gap) starting 2
                // pixels below the panel top, so Google lands in the third row: 34 + 2 + 2 + 40 +
                // 2 + 40 = 120.
                mb.Location.X = maps_area.Location.X + 2;
                mb.Location.Y = maps_area.Location.Y + 2 + 2 + 40 + 2 + 40;
                mb.size = new Size(120, 40);

                    // Each MapLayerBool is one checkbox row in the options list; a row starts
                    // checked only when its map's type name equals the saved currentMap.
                    MapLayerBool mlb = new MapLayerBool();
                    mlb.name = "Карта";
                    mlb.enabled = gemoov.settings.currentMap == "GMO.Maps.Google_Map";
                    mlb.ovl = null;
                    mlb.map = new global::GMO.Maps.Google_Map();
                    mb.mlbs.Add(mlb);

                    mlb = new MapLayerBool();
                    mlb.name = "Спутник";
                    mlb.enabled = gemoov.settings.currentMap == "GMO.Maps.Google_Sat";
                    mlb.map = new global::GMO.Maps.Google_Sat();

                        // The satellite row carries a nested "objects" overlay row.
                        mlb.ovl = new MapLayerBool();
                        mlb.ovl.name = "Объекты";
                        // The overlay defaults to checked and is unchecked only when satellite is
                        // the saved map and the saved overlay is a different one. Selecting
                        // satellite later therefore also turns on its overlay.
                        bool en = true;
                        if (mlb.enabled && gemoov.settings.currentMapOvl != "GMO.Maps.Google_Ovl") en = false;
                        mlb.ovl.enabled = en;
                        mlb.ovl.ovl = null;
                        // A parent link marks the row as an overlay: a click then toggles it, and
                        // only while the parent row is checked.
                        mlb.ovl.parent = mlb;
                        mlb.ovl.map = new global::GMO.Maps.Google_Ovl();
                    mb.mlbs.Add(mlb);


                    mlb = new MapLayerBool();
                    mlb.name = "Ландшафт";
                    mlb.enabled = gemoov.settings.currentMap == "GMO.Maps.Google_Land";
                    mlb.map = new global::GMO.Maps.Google_Land();
                    mlb.ovl = null;
                    mb.mlbs.Add(mlb);

                maps_area.map_buttons.Add(mb);

                #endregion

                #region OSM
                
                //-------Add OSM map items-------
                mb = new GMO_UI_map_button(gemoov);
                mb.visible = true;
                mb.img = GMO_UI_res.but_osm;
                mb.Location.X = maps_area.Location.X + 2;
                mb.Location.Y = maps_area.Location.Y + 2;
                mb.size = new Size(120, 40);

                    mlb = new MapLayerBool();
                    mlb.name = "Mapnik";
                    mlb.enabled = gemoov.settings.currentMap == "GMO.Maps.OSM_map1"; 
                    mlb.ovl = null;
                    mlb.map = new global::GMO.Maps.OSM_map1();
                    mlb.ovl = new MapLayerBool();
                    mlb.ovl.name = "3D здания";
                    // Unlike the satellite overlays, the 3D buildings overlay starts checked only
                    // when Mapnik is the saved map and this is the saved overlay.
                    mlb.ovl.enabled = gemoov.settings.currentMap == "GMO.Maps.OSM_map1" && gemoov.settings.currentMapOvl == "GMO.Maps.OSM_map1_3dBuildings";
                    mlb.ovl.ovl = null;
                    mlb.ovl.parent = mlb;
                    mlb.ovl.map = new global::GMO.Maps.OSM_map1_3dBuildings();
                    mb.mlbs.Add(mlb);

                    mlb = new MapLayerBool();
                    mlb.name = "OsmaRender";
                    mlb.enabled = gemoov.settings.currentMap == "GMO.Maps.OSM_map2";
                    mlb.ovl = null;
                    mlb.map = new global::GMO.Maps.OSM_map2();
                    mb.mlbs.Add(mlb);

                    mlb = new MapLayerBool();
                    mlb.name = "MapSurfer.Net";
                    mlb.enabled = gemoov.settings.currentMap == "GMO.Maps.OSM_map_MapSurfer";
                    mlb.ovl = null;
                    mlb.map =new global::GMO.Maps.OSM_map_MapSurfer();
                    mb.mlbs.Add(mlb);

                    mlb = new MapLayerBool();
                    mlb.name = "Topographic";
                    mlb.enabled = gemoov.settings.currentMap == "GMO.Maps.OSM_map_MapSurfer_Topo";
                    mlb.ovl = null;
                    mlb.map = new global::GMO.Maps.OSM_map_MapSurfer_Topo();
                    mb.mlbs.Add(mlb);

                maps_area.map_buttons.Add(mb);

                // The options list sits 124 pixels right of the panel's left edge, beside the
                // button column, and starts bound to the OSM button. The area's paint recomputes
                // its Y every time.
                maps_area.map_options.Location.X = maps_area.Location.X + 124;
                maps_area.map_options.Location.Y = mb.Location.Y-2;
                maps_area.map_options.mb = mb;
                maps_area.map_options.visible = true;
                //----End----


                #endregion

                #region GIS

                mb = new GMO_UI_map_button(gemoov);
                mb.visible = true;
                mb.img = GMO_UI_res.but_gis;
                mb.Location.X = maps_area.Location.X + 2;
                mb.Location.Y = maps_area.Location.Y + 2 + 2 + 40;
                mb.size = new Size(120, 40);

                    mlb = new MapLayerBool();
                    mlb.name = "Карта";
                    // The GIS button has a single row that is always checked, so clicking the
                    // button always applies this map.
                    mlb.enabled = true;
                    mlb.ovl = null;
                    mlb.map = new global::GMO.Maps.GisServer_map();

                mb.mlbs.Add(mlb);
                maps_area.map_buttons.Add(mb);

                #endregion


                #region Yandex
                
                mb = new GMO_UI_map_button(gemoov);
                mb.visible = true;
                mb.img = GMO_UI_res.but_yandex;
                mb.Location.X = maps_area.Location.X + 2;
                mb.Location.Y = maps_area.Location.Y + 2 + 2 + 40 + 2 + 40 + 2 + 40;
                mb.size = new Size(120, 40);

                    mlb = new MapLayerBool();
                    mlb.name = "Карта";
                    mlb.enabled = gemoov.settings.currentMap == "GMO.Maps.Yandex_Map";
                    mlb.ovl = null;
                    mlb.map = new global::GMO.Maps.Yandex_Map();
                    mb.mlbs.Add(mlb);

                    mlb = new MapLayerBool();
                    mlb.name = "Спутник";
                    mlb.enabled = gemoov.settings.currentMap == "GMO.Maps.Yandex_Sat";
                    mlb.map = new global::GMO.Maps.Yandex_Sat();
                    mlb.ovl = new MapLayerBool();
                    mlb.ovl.name = "Объекты";
                    en = true;
                    if (mlb.enabled && gemoov.settings.currentMapOvl != "GMO.Maps.Yandex_Ovl") en = false;
                    mlb.ovl.enabled = en;
                    mlb.ovl.ovl = null;
                    mlb.ovl.parent = mlb;
                    mlb.ovl.map = new global::GMO.Maps.Yandex_Ovl();
                    mb.mlbs.Add(mlb);

                maps_area.map_buttons.Add(mb);
                //----End----


                #endregion

                #region Wialon

                mb = new GMO_UI_map_button(gemoov);
                mb.visible = true;
                mb.img = GMO_UI_res.label;
                mb.Location.X = maps_area.Location.X + 2;
                mb.Location.Y = maps_area.Location.Y + 2 + 2 + 40 + 2 + 40 + 2 + 40 + 2 + 40 + 2 + 40;
                mb.size = new Size(120, 40);

                    mlb = new MapLayerBool();
                    mlb.name = "Карта";
                    mlb.enabled = true;
                    mlb.ovl = null;
                    mlb.map = new global::GMO.Maps.wialon_map();
                    


                mb.mlbs.Add(mlb);

                #endregion


                // Panel height follows the buttons actually added to map_buttons: four buttons
                // give 2 + 4 * 42 = 170.
                maps_area.size.Height = 2 + (maps_area.map_buttons.Count * 42);

            #endregion

        }

        /// <summary>
        /// Toggles the ruler: the first click creates the ruler and shows its window centred; the
        /// next click clears it and closes the window. Repainting the whole canvas draws or erases
        /// the ruler.
        /// </summary>
        void ruller_key_item_Click(GMO_UI_item ui)
        {
            if (gemoov.ruller == null)
            {
                gemoov.ruller = new gmo_ruller();
                rullerF = new RullerForm();
                rullerF.StartPosition = FormStartPosition.CenterParent;
                rullerF.Show();
            }
            else
            {
                gemoov.ruller = null;
                rullerF.Close();
                rullerF = null;
            }
            gemoov.canva.Invalidate();
        }

        void sett_key_item_Click(GMO_UI_item ui)
        {
            // The modal dialog edits gemoov.settings directly, so the new values are already in
            // place when ShowDialog returns.
            SettingsForm sF = new SettingsForm();
            sF.sett = gemoov.settings;
            sF.ShowDialog(gemoov.canva);
            // Both the base-layer (GMEL) and overlay (GMOL) downloaders pick up the proxy from the
            // new settings.
            gemoov.GMEL.downloader.myProxy = gemoov.getProxy(false);
            gemoov.GMOL.downloader.myProxy = gemoov.getProxy(false);
            // For the GisServer base map, the new server address is applied, the proxy is fetched
            // with true, and cached screen tiles and pending or failed downloads are dropped so
            // tiles are fetched again. Each list is locked while it is cleared, so code that locks
            // the same list never sees it half-cleared.
            if (gemoov.GMEL.CurrentMap.Name == "GisServer")
            {
                gemoov.GMEL.CurrentMap.servIP = gemoov.settings.GisServerIP;
                gemoov.GMEL.downloader.myProxy = gemoov.getProxy(true);
                gemoov.GMEL.GM_ScreenCache.Clear();
                lock (gemoov.GMEL.downloader.files)
                {
                    gemoov.GMEL.downloader.files.Clear();
                }
                lock (gemoov.GMEL.downloader.badFiles)
                {
                    gemoov.GMEL.downloader.badFiles.Clear();
                }

            }
            gemoov.canva.Invalidate();
        }

        /// <summary>
        /// Shows or hides the map panel and repaints only its rectangle. Clearing hov on open keeps
        /// the panel's auto-hide off until the pointer has been over it.
        /// </summary>
        void maps_key_item_Click(GMO_UI_item ui)
        {
            if (maps_area.visible)
            {
                maps_area.visible = false;
                gemoov.canva.Core_OnNeedInvalidation(maps_area.rect);
            }
            else
            {
                maps_area.visible = true;
                maps_area.hov = false;
                gemoov.canva.Core_OnNeedInvalidation(maps_area.rect);
            }

        }

        /// <summary>
        /// Paints back to front: the panel backgrounds, then the slider and thumb, then the three
        /// buttons, then the map panel on top, and last the zoom number. Any exception is logged
        /// and not passed on to the caller's paint.
        /// </summary>
        internal void refresh(Graphics gr)
        {
            try
            {
                gr.DrawImageUnscaled(GMO_UI_res.leftPanel, 0, 0);
                gr.DrawImageUnscaled(GMO_UI_res.topPanel, 0, 0);

                if (ScallerHover)
                    gr.DrawImageUnscaled(GMO_UI_res.ScalerU, ScallerPoint);
                else
                    gr.DrawImageUnscaled(GMO_UI_res.Scaler, ScallerPoint);

                if (LevelerHover)
                    gr.DrawImageUnscaled(GMO_UI_res.LevelChoozerU, LevelerPoint);
                else
                    gr.DrawImageUnscaled(GMO_UI_res.LevelChoozer, LevelerPoint);

                #region Maps_key

                gr.DrawImageUnscaled(maps_key.img, maps_key.Location);

                #endregion

                #region Sett_key

                gr.DrawImageUnscaled(sett_key.img, sett_key.Location);

                #endregion

                #region Ruller_key

                gr.DrawImageUnscaled(ruller_key.img, ruller_key.Location);

                #endregion

                #region Maps_area

                if (maps_area.visible)
                {
                    maps_area.UI_Paint(gr);
                }
                #endregion

                #region ZoomLevel

                // The current zoom number is written over the thumb, one pixel up and left of its
                // corner.
                gr.DrawString(gemoov.settings.currentZoom.ToString(), drawFont, drawBrush, (float)LevelerPoint.X-1, (float)LevelerPoint.Y-1);

                #endregion
            }
            catch (Exception e)
            {
                logg.errorr("fmo_UI.refresh",e);
            }
        }

        /// <summary>
        /// Places the thumb from the current zoom: zoom 18 sits at the top and each level lower
        /// moves it 7 pixels down. With top 50 and zoom 15 the thumb Y is 50 + 14 + 1 + 3 * 7 = 86.
        /// Call it after zoom changes so the thumb matches.
        /// </summary>
        internal void init()
        {
            LevelerPoint.Y = ScallerPoint.Y + GMO_UI.ScallerWidth + 1 +(18 - gemoov.settings.currentZoom) * 7;
        }

        internal void FMO_UI_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse moves are ignored while the canvas is dragging the map.
            if (gemoov.canva.inMoving) return;

            // Remembers the map's own cursor, but never the hand that this class sets itself.
            if (gemoov.canva.Cursor != Cursors.Hand) oldCursor = gemoov.canva.Cursor;

            // Each item raises its hover and leave events from here, and the map panel runs its
            // auto-hide.
            maps_key.UI_MouseMove(sender, e);
            sett_key.UI_MouseMove(sender, e);
            ruller_key.UI_MouseMove(sender, e);
            maps_area.UI_MouseMove(sender, e);

            #region Checking_Mouse_Hover
            bool hand = false;
            // On leaving the slider column both hover flags are cleared and the slider area is
            // repainted once.
            if (!isInUInav(e.X, e.Y))
            {
                if (ScallerHover)
                {
                    ScallerHover = false;
                    LevelerHover = false;
                    gemoov.canva.Core_OnNeedInvalidation(new Rectangle(ScallerPoint.X, ScallerPoint.Y, GMO_UI_res.ScalerU.Width, GMO_UI_res.ScalerU.Height));
                }
            }
            else
            {
                hand = true;
                if (!ScallerHover)
                {
                    ScallerHover = true;
                    // On entering the column the thumb highlights inside a fixed 7-pixel band; an
                    // ongoing drag keeps the highlight even off the thumb.
                    if (e.Y > LevelerPoint.Y && e.Y < LevelerPoint.Y + 7)
                        LevelerHover = true;
                    else if(!LevelerMoving)
                        LevelerHover = false;

                    gemoov.canva.Core_OnNeedInvalidation(new Rectangle(ScallerPoint.X, ScallerPoint.Y, GMO_UI_res.ScalerU.Width, GMO_UI_res.ScalerU.Height));
                }
                else
                {
                    // While the pointer stays in the column the band is the thumb image's height,
                    // and the slider area is repainted on every move to follow the highlight.
                    if (e.Y > LevelerPoint.Y && e.Y < LevelerPoint.Y + GMO_UI_res.LevelChoozer.Height)
                        LevelerHover = true;
                    else
                        LevelerHover = false;

                    gemoov.canva.Core_OnNeedInvalidation(new Rectangle(ScallerPoint.X, ScallerPoint.Y, GMO_UI_res.ScalerU.Width, GMO_UI_res.ScalerU.Height));
                }
            }

            // Any control under the pointer gives the hand cursor; otherwise the remembered cursor
            // is restored.
            if (maps_area.visible && maps_area.isHover(e.Location)) hand = true;
            if (maps_key.isHover(e.Location)) hand = true;
            if (sett_key.isHover(e.Location)) hand = true;
            if (ruller_key.isHover(e.Location)) hand = true;

            if (hand)
            {
                if (gemoov.canva.Cursor != Cursors.Hand) gemoov.canva.Cursor = Cursors.Hand;
            }
            else
                setCursor();
            #endregion

            #region LeveleMove
            if (LevelerMoving)
            {
                    int pzoom = gemoov.settings.currentZoom;
                    int tP = 3;//смещение стартовой точки

                    // Above the track start (top + 14 + 3) the zoom becomes 18. Below top + 14 +
                    // 119 - 3 it becomes 3.
                    if (e.Y < ScallerPoint.Y + ScallerWidth + tP)
                    {
                        gemoov.ChangeZoom(null, 18);
                    }
                    else if (e.Y > ScallerPoint.Y + ScallerWidth + 119 - tP)
                    {
                        gemoov.ChangeZoom(null, 3);
                    }
                    else
                    {
                        // Between those limits each 7 pixels is one level, using integer division.
                        // With top 50, Y = 100 gives 18 - (33 / 7) = 14. Y = 180 gives 18 - 16 =
                        // 2, which the range check below rejects without changing the zoom.
                        pzoom = 18 - (((e.Y - ScallerPoint.Y - ScallerWidth - tP)/7));
                        if (pzoom < 3 || pzoom > 18) return;
                        gemoov.ChangeZoom(null, pzoom);
                    }
            }
            #endregion
        }

        /// <summary>
        /// Mouse up always ends a thumb drag. A release inside the top 14 pixels of the column
        /// zooms in one level, a release inside the bottom 14 pixels of the slider image zooms out
        /// one level, and a release elsewhere does nothing. The bounds are strict, so the edge
        /// pixels do not count.
        /// </summary>
        internal void FMO_UI_MouseUp(object sender, MouseEventArgs e)
        {
            LevelerMoving = false;
            if (!isInUInav(e.X, e.Y))
            {
            }
            //+
            else if (e.X > ScallerPoint.X && e.X < ScallerPoint.X + GMO_UI.ScallerWidth &&
                (e.Y > ScallerPoint.Y && e.Y < ScallerPoint.Y + GMO_UI.ScallerWidth))
            {
                gemoov.ChangeZoom(null, (gemoov.settings.currentZoom + 1));
            }
            //-
            else if (e.X > ScallerPoint.X && e.X < ScallerPoint.X + GMO_UI.ScallerWidth &&
                e.Y < ScallerPoint.Y + GMO_UI_res.Scaler.Height &&
                e.Y > ScallerPoint.Y + GMO_UI_res.Scaler.Height - GMO_UI.ScallerWidth)
            {
                gemoov.ChangeZoom(null, (gemoov.settings.currentZoom - 1));
            }
        }

        /// <summary>
        /// A press with any button other than left also cancels a drag; exceptions are logged and
        /// not passed on.
        /// </summary>
        internal void FMO_UI_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Only a left press on the thumb's vertical band inside the slider column starts
                // a drag.
                if (e.Button == MouseButtons.Left)
                {
                    if (isInUInav(e.X, e.Y) && e.Y > LevelerPoint.Y && e.Y < LevelerPoint.Y + GMO_UI_res.LevelChoozer.Height)
                        LevelerMoving = true;
                    else
                        LevelerMoving = false;
                }
                else
                {
                    LevelerMoving = false;
                }
            }
            catch (Exception ex)
            {
                logg.errorr("FMO_UI_MouseDown", ex);
            }
        }

        /// <summary>
        /// Every click goes to all four items; each one checks its own visibility and hit area
        /// before acting.
        /// </summary>
        internal void FMO_UI_MouseClick(object sender,MouseEventArgs e)
        {
            maps_key.UI_MouseClick(sender,e);
            sett_key.UI_MouseClick(sender,e);
            maps_area.UI_MouseClick(sender,e);
            ruller_key.UI_MouseClick(sender, e);
        }

        internal void setCursor()
        {
            // Restores the cursor saved by FMO_UI_MouseMove.
            gemoov.canva.Cursor = oldCursor;
        }

        /// <summary>
        /// Hit test for the slider column, edges included: 14 pixels wide and 28 + 119 = 147 pixels
        /// tall from ScallerPoint. With top 50, Y from 50 to 197 counts as inside.
        /// </summary>
        internal bool isInUInav(int x, int y)
        {
            if (x < ScallerPoint.X || x > ScallerPoint.X + GMO_UI.ScallerWidth) return false;

            if (y < ScallerPoint.Y || y > ScallerPoint.Y + 28 + 119) return false;

            return true;
        }
    }
}
