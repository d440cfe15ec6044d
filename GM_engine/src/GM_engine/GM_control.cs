using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GM_engine
{
    /// <summary>
    /// Tiles loaded for the screen, by cache file path. GM_fifo removes a path whose file it
    /// replaces, so the next DrawMap reads the new file.
    /// </summary>
    public class GM_screen
    {
        public Hashtable files = Hashtable.Synchronized(new Hashtable());
    }

    /// <summary>
    /// Tile map control. BaseX/BaseY are the world pixel (GM_math, level settings.GM_Level) at the
    /// control's top-left corner. The host paints it: DrawMap(e.Graphics) in its Paint handler,
    /// then its overlay.
    /// </summary>
    public class GM_control : Control
    {
        public enum tkCursorMode { cmNone, cmZoomIn, cmZoomOut, cmPan, cmSelection, cmHEnd }

        public GM_settings settings = new GM_settings();
        public GM_math gmath = new GM_math();
        public GM_download download = new GM_download();
        public GM_screen screen = new GM_screen();

        public long BaseX;
        public long BaseY;
        public bool NowDownloading = false;
        /// <summary>
        /// Visicom tiles are fetched only while the server's Visicom key is valid.
        /// </summary>
        public bool VCE = false;
        public int minLevel = 1;
        public int maxLevel = 20;
        public string MapFile = "";
        public bool MapLoaded = false;

        tkCursorMode cursorMode = tkCursorMode.cmPan;
        bool dragging = false;
        Point dragStart;
        long dragBaseX, dragBaseY;
        // Cached tiles already queued once for a freshness check.
        List<string> checkedFiles = new List<string>();

        public GM_control()
        {
            gmath.gmc = this;
            download.gmc = this;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            SetUrls();
        }

        public tkCursorMode CursorMode
        {
            get { return cursorMode; }
            set
            {
                cursorMode = value;
                switch (value)
                {
                    case tkCursorMode.cmZoomIn:
                    case tkCursorMode.cmZoomOut: Cursor = Cursors.Cross; break;
                    case tkCursorMode.cmPan: Cursor = Cursors.SizeAll; break;
                    case tkCursorMode.cmHEnd: Cursor = Cursors.Hand; break;
                    default: Cursor = Cursors.Default; break;
                }
            }
        }

        public double curScale
        {
            get { return settings.curScale; }
        }

        /// <summary>
        /// Provider addresses; GM_download rotates over four entries of each array.
        /// </summary>
        void SetUrls()
        {
            download.Url_GoogleMap = new string[4];
            download.Url_GoogleSat = new string[4];
            download.Url_GoogleOvl = new string[4];
            download.Url_OSM_Mapnik = new string[4];
            download.Url_OSM_Osmarender = new string[4];
            download.Url_OSM3d = new string[4];
            download.Url_YahooMap = new string[4];
            download.Url_YahooSat = new string[4];
            download.Url_YahooOvl = new string[4];
            download.Url_YandexMap = new string[4];
            download.Url_YandexSat = new string[4];
            download.Url_YandexOvl = new string[4];
            download.Url_KSMap = new string[4];
            download.Url_KSSat = new string[4];
            download.Url_KSOvl = new string[4];
            download.Url_2GIS = new string[4];
            download.Url_Visicom = new string[4];
            download.Url_Gurtam = new string[4];
            download.Url_WikiMapiaOvl = new string[4];
            string abc = "abca";
            for (int i = 0; i < 4; i++)
            {
                download.Url_GoogleMap[i] = "http://mt" + i + ".google.com/vt/lyrs=m@158000000&hl=ru&";
                download.Url_GoogleSat[i] = "http://khm" + i + ".google.ru/kh/v=89&hl=ru";
                download.Url_GoogleOvl[i] = "http://mt" + i + ".google.com/vt/lyrs=h@158000000&hl=ru&";
                download.Url_OSM_Mapnik[i] = "http://" + abc[i] + ".tile.openstreetmap.org/";
                download.Url_OSM_Osmarender[i] = "http://" + abc[i] + ".tah.openstreetmap.org/Tiles/tile/";
                download.Url_OSM3d[i] = "http://e.tile.osmosnimki.ru/buildings/";
                download.Url_YahooMap[i] = "http://maps" + (i % 2 + 1) + ".yimg.com/hx/tl?b=1&v=4.3&.intl=ru&";
                download.Url_YahooSat[i] = "http://maps" + (i % 3 + 1) + ".yimg.com/ae/ximg?v=1.9&t=a&s=256&.intl=ru&";
                download.Url_YahooOvl[i] = "http://maps" + (i % 3 + 1) + ".yimg.com/hx/tl?b=1&v=4.3&t=h&.intl=ru&";
                download.Url_YandexMap[i] = "http://vec0" + (i + 1) + ".maps.yandex.net/tiles?l=map&v=2.20.0&";
                download.Url_YandexSat[i] = "http://sat0" + (i + 1) + ".maps.yandex.net/tiles?l=sat&v=1.25.1&";
                download.Url_YandexOvl[i] = "http://vec0" + (i + 1) + ".maps.yandex.net/tiles?l=skl&v=2.20.0&";
                download.Url_KSMap[i] = "http://" + abc[i] + ".tile.kosmosnimki.ru/tiles?l=map&";
                download.Url_KSSat[i] = "http://" + abc[i] + ".tile.kosmosnimki.ru/tiles?l=sat&";
                download.Url_KSOvl[i] = "http://" + abc[i] + ".tile.kosmosnimki.ru/tiles?l=skl&";
                download.Url_2GIS[i] = "http://tile" + i + ".maps.2gis.com/tiles?";
                download.Url_Visicom[i] = "http://tms" + i + ".visicom.ua/planet3/base_ru/";
                download.Url_Gurtam[i] = "http://wialonb3.gurtam.com/map_gmaps?";
                download.Url_WikiMapiaOvl[i] = "http://i" + i + ".wikimapia.org/?";
            }
        }

        /// <summary>
        /// Opens a map: gm.cfg settings, then the "name=value" lines of the map file (fields of
        /// GM_settings, e.g. BaseType=GIS_Server, GisServerIP=127.0.0.1:8088), then goes online
        /// and centres on the saved position.
        /// </summary>
        public void LoadMap(string path)
        {
            try
            {
                settings.LoadSettings();
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int i = line.IndexOf('=');
                        if (i <= 0) continue;
                        System.Reflection.FieldInfo f = typeof(GM_settings).GetField(line.Substring(0, i).Trim());
                        if (f == null) continue;
                        string v = line.Substring(i + 1).Trim();
                        if (f.FieldType.IsEnum) f.SetValue(settings, Enum.Parse(f.FieldType, v));
                        else f.SetValue(settings, Convert.ChangeType(v, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                settings.GM_Level = ClampLevel(settings.GM_Level);
                gmath.GM_Level = settings.GM_Level;
                screen.files.Clear();
                checkedFiles.Clear();
                download.ToOnline();
                MapFile = path;
                MapLoaded = true;
                setGeoCenter(settings.MapLon, settings.MapLat);
            }
            catch (Exception ex)
            {
                logg.log("LoadMap: " + ex.Message);
            }
        }

        int ClampLevel(int level)
        {
            if (level > maxLevel) level = maxLevel;
            if (level < minLevel) level = minLevel;
            if (level > 20) level = 20;
            if (level < 1) level = 1;
            return level;
        }

        public double XToGeo(int x)
        {
            return gmath.fromX(BaseX + x);
        }

        public double YToGeo(int y)
        {
            return gmath.fromY(BaseY + y);
        }

        public int GeoToX(double lon)
        {
            return (int)(gmath.toX(lon) - BaseX);
        }

        public int GeoToY(double lat)
        {
            return (int)(gmath.toY(lat) - BaseY);
        }

        public void setGeoCenter(double lon, double lat)
        {
            BaseX = gmath.toX(lon) - Width / 2;
            BaseY = gmath.toY(lat) - Height / 2;
            Invalidate();
        }

        /// <summary>
        /// Applies a new settings.GM_Level, keeping the geographic centre of the view.
        /// </summary>
        public void ScaleChanged()
        {
            int newLevel = ClampLevel(settings.GM_Level);
            settings.GM_Level = gmath.GM_Level;
            double lon = XToGeo(Width / 2);
            double lat = YToGeo(Height / 2);
            settings.GM_Level = newLevel;
            gmath.GM_Level = newLevel;
            setGeoCenter(lon, lat);
        }

        /// <summary>
        /// Changes the level by step, keeping the geographic point under (x, y) in place.
        /// </summary>
        void ZoomAt(int x, int y, int step)
        {
            double lon = XToGeo(x);
            double lat = YToGeo(y);
            int newLevel = ClampLevel(gmath.GM_Level + step);
            settings.GM_Level = newLevel;
            gmath.GM_Level = newLevel;
            BaseX = gmath.toX(lon) - x;
            BaseY = gmath.toY(lat) - y;
            Invalidate();
        }

        /// <summary>
        /// The largest level whose whole world fits in the control, centred on 0,0.
        /// </summary>
        public void ShowAllMap()
        {
            int level = 1;
            while (level < 20 && (256L << level) <= Math.Max(Width, Height)) level++;
            settings.GM_Level = ClampLevel(level);
            gmath.GM_Level = settings.GM_Level;
            setGeoCenter(0, 0);
        }

        /// <summary>
        /// Called by the download threads when a tile has arrived.
        /// </summary>
        public void needRefresh()
        {
            try
            {
                if (IsHandleCreated) BeginInvoke(new MethodInvoker(Invalidate));
            }
            catch { }
        }

        bool isSat(GM_BaseType t)
        {
            return t == GM_BaseType.Google_Sat || t == GM_BaseType.Yahoo_Sat || t == GM_BaseType.Yandex_Sat || t == GM_BaseType.KS_Sat;
        }

        /// <summary>
        /// Cache file of a base tile, as the matching GM_download.Add* builds it from the key.
        /// </summary>
        public string TilePath(GM_BaseType t, long x, long y, int level, out string key)
        {
            string dir = settings.CacheDir;
            string lv = level.ToString("D2") + @"\";
            key = "x=" + x + "&y=" + y + "&z=" + (level - 1);
            switch (t)
            {
                case GM_BaseType.Google_Sat: return dir + "\\GoogleSat\\" + lv + key + ".jpg";
                case GM_BaseType.Google_Map: return dir + "\\GoogleMap\\" + lv + key + ".png";
                case GM_BaseType.Yahoo_Sat: return dir + "\\YahooSat\\" + lv + key + ".jpg";
                case GM_BaseType.Yahoo_Map: return dir + "\\YahooMap\\" + lv + key + ".png";
                case GM_BaseType.OSM_Mapnik: key = (level - 1) + "/" + x + "/" + y + ".png"; return dir + @"\OSM_Mapnik\" + key;
                case GM_BaseType.OSM_Osmarender: key = (level - 1) + "/" + x + "/" + y + ".png"; return dir + @"\OSMarender\" + key;
                case GM_BaseType.GIS_Server: return dir + "\\GIS_Server\\" + lv + key + ".png";
                case GM_BaseType.Yandex_Map: return dir + "\\YandexMap\\" + lv + key + ".png";
                case GM_BaseType.Yandex_Sat: return dir + "\\YandexSat\\" + lv + key + ".png";
                case GM_BaseType.KS_Map: return dir + "\\KSMap\\" + lv + key + ".png";
                case GM_BaseType.KS_Sat: return dir + "\\KSSat\\" + lv + key + ".jpg";
                case GM_BaseType.Gurtam: key = "x=" + x + "&y=" + y + "&zoom=" + level; return dir + "\\Gurtam\\" + lv + key + ".png";
                case GM_BaseType.DGIS: return dir + "\\2gis\\" + lv + key + ".png";
                case GM_BaseType.Visicom: key = (level - 1) + @"\" + x + @"\" + y + ".png"; return dir + @"\Visicom\" + key;
            }
            return null;
        }

        /// <summary>
        /// Cache file of an overlay tile, as the matching GM_download.Add* builds it from the key.
        /// </summary>
        public string OvlPath(GM_OvlType t, long x, long y, int level, out string key)
        {
            string dir = settings.CacheDir;
            string lv = level.ToString("D2") + @"\";
            key = "x=" + x + "&y=" + y + "&z=" + (level - 1);
            switch (t)
            {
                case GM_OvlType.Google_Ovl: return dir + "\\GoogleOvl\\" + lv + key + ".png";
                case GM_OvlType.Yahoo_Ovl: return dir + "\\YahooOvl\\" + lv + key + ".png";
                case GM_OvlType.Yandex_Ovl: return dir + "\\YandexOvl\\" + lv + key + ".png";
                case GM_OvlType.KS_Ovl: return dir + "\\KSOvl\\" + lv + key + ".png";
                case GM_OvlType.WikiMapia_Ovl: key = "x=" + x + "&y=" + y + "&zoom=" + (level - 1); return dir + "\\WikiMapia\\" + lv + key + ".png";
                case GM_OvlType.OSM3d_Ovl: key = (level - 1) + "/" + x + "/" + y + ".png"; return dir + @"\OSM_Komяpa3Db\" + key;
            }
            return null;
        }

        void AddBase(GM_BaseType t, string key, int level)
        {
            switch (t)
            {
                case GM_BaseType.Google_Sat: download.AddGoogleSat(key, level); break;
                case GM_BaseType.Google_Map: download.AddGoogleMap(key, level); break;
                case GM_BaseType.Yahoo_Sat: download.AddYahooSat(key, level); break;
                case GM_BaseType.Yahoo_Map: download.AddYahooMap(key, level); break;
                case GM_BaseType.OSM_Mapnik: download.AddOSM_Mapnik(key, level); break;
                case GM_BaseType.OSM_Osmarender: download.AddOSM_Osmarender(key, level); break;
                case GM_BaseType.GIS_Server: download.AddGisServer(key, level); break;
                case GM_BaseType.Yandex_Map: download.AddYandexMap(key, level); break;
                case GM_BaseType.Yandex_Sat: download.AddYandexSat(key, level); break;
                case GM_BaseType.KS_Map: download.AddKSMap(key, level); break;
                case GM_BaseType.KS_Sat: download.AddKSSat(key, level); break;
                case GM_BaseType.Gurtam: download.AddGurtam(key, level); break;
                case GM_BaseType.DGIS: download.Add_2Gis(key, level); break;
                case GM_BaseType.Visicom: if (VCE) download.Add_Visicom(key, level); break;
            }
        }

        void AddOvl(GM_OvlType t, string key, int level)
        {
            switch (t)
            {
                case GM_OvlType.Google_Ovl: download.AddGoogleOvl(key, level); break;
                case GM_OvlType.Yahoo_Ovl: download.AddYahooOvl(key, level); break;
                case GM_OvlType.Yandex_Ovl: download.AddYandexOvl(key, level); break;
                case GM_OvlType.KS_Ovl: download.AddKSOvl(key, level); break;
                case GM_OvlType.WikiMapia_Ovl: download.AddWikiMapiaOvl(key, level); break;
                case GM_OvlType.OSM3d_Ovl: download.AddOSM3d(key, level); break;
            }
        }

        /// <summary>
        /// The tile image from the screen list or the cache; null when it is not there yet. A
        /// missing or stale file is queued for download.
        /// </summary>
        Image GetTile(string path, bool queue, ref bool bad, Action add)
        {
            bad = false;
            Image img = (Image)screen.files[path];
            if (img != null) return img;
            if (File.Exists(path))
            {
                bool stale = !settings.UsingCache || (settings.UsingCache1day && (DateTime.Now - File.GetLastWriteTime(path)).TotalDays > 1);
                if (stale && !settings.dontRefresh && queue && !checkedFiles.Contains(path))
                {
                    checkedFiles.Add(path);
                    add();
                }
                try
                {
                    img = Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
                    screen.files[path] = img;
                    return img;
                }
                catch { bad = true; return null; }
            }
            try
            {
                if (download.BaseLayer != null)
                    lock (download.BaseLayer.badFiles) bad = download.BaseLayer.badFiles.Contains(path);
            }
            catch { }
            if (!bad && queue) add();
            return null;
        }

        void DrawTile(Graphics g, Image img, bool bad, int px, int py)
        {
            if (img != null)
            {
                g.DrawImage(img, px, py, 256, 256);
                return;
            }
            Image mark = bad ? Resource1.no : Resource1.loading;
            if (mark != null) g.DrawImageUnscaled(mark, px + (256 - mark.Width) / 2, py + (256 - mark.Height) / 2);
        }

        /// <summary>
        /// Draws the visible base tiles, then the overlay tiles, into g.
        /// </summary>
        public void DrawMap(Graphics g)
        {
            try
            {
                g.Clear(Color.WhiteSmoke);
                if (!MapLoaded) return;
                if (gmath.GM_Level != settings.GM_Level) ScaleChanged();
                int level = settings.GM_Level;
                long n = gmath.NumTiles();
                int dx = isSat(settings.BaseType) ? settings.DeltaSatX : settings.DeltaMapX;
                int dy = isSat(settings.BaseType) ? settings.DeltaSatY : settings.DeltaMapY;
                long tx0 = (long)Math.Floor((BaseX - dx) / 256.0), tx1 = (long)Math.Floor((BaseX - dx + Width - 1) / 256.0);
                long ty0 = (long)Math.Floor((BaseY - dy) / 256.0), ty1 = (long)Math.Floor((BaseY - dy + Height - 1) / 256.0);
                bool online = settings.isOnline && download.BaseLayer != null;
                Hashtable used = new Hashtable();
                for (long ty = ty0; ty <= ty1; ty++)
                {
                    if (ty < 0 || ty >= n) continue;
                    for (long tx = tx0; tx <= tx1; tx++)
                    {
                        // Tiles repeat round the globe east and west.
                        long x = ((tx % n) + n) % n;
                        int px = (int)(tx * 256 - BaseX + dx), py = (int)(ty * 256 - BaseY + dy);
                        string key;
                        bool bad = false;
                        string path = TilePath(settings.BaseType, x, ty, level, out key);
                        if (path == null) continue;
                        used[path] = true;
                        Image img = GetTile(path, online, ref bad, () => AddBase(settings.BaseType, key, level));
                        if (settings.BaseType == GM_BaseType.Visicom && !VCE) bad = true;
                        DrawTile(g, img, bad, px, py);

                        if (settings.OvlType == GM_OvlType.No_Ovl) continue;
                        string okey;
                        string opath = OvlPath(settings.OvlType, x, ty, level, out okey);
                        if (opath == null) continue;
                        used[opath] = true;
                        Image oimg = GetTile(opath, online, ref bad, () => AddOvl(settings.OvlType, okey, level));
                        if (oimg != null) g.DrawImage(oimg, px, py, 256, 256);
                    }
                }
                // Tiles no longer on screen leave the screen list.
                if (screen.files.Count > 4 * used.Count + 16)
                {
                    foreach (object k in new ArrayList(screen.files.Keys))
                        if (!used.ContainsKey(k)) screen.files.Remove(k);
                }
            }
            catch (Exception ex)
            {
                logg.log("DrawMap: " + ex.Message);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && cursorMode == tkCursorMode.cmPan)
            {
                dragging = true;
                dragStart = e.Location;
                dragBaseX = BaseX;
                dragBaseY = BaseY;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (dragging)
            {
                BaseX = dragBaseX - (e.X - dragStart.X);
                BaseY = dragBaseY - (e.Y - dragStart.Y);
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            dragging = false;
            if (e.Button == MouseButtons.Left && MapLoaded)
            {
                if (cursorMode == tkCursorMode.cmZoomIn) ZoomAt(e.X, e.Y, 1);
                if (cursorMode == tkCursorMode.cmZoomOut) ZoomAt(e.X, e.Y, -1);
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && MapLoaded && settings.isZoomDoubleClick && cursorMode == tkCursorMode.cmPan)
            {
                ZoomAt(e.X, e.Y, 1);
                setGeoCenter(XToGeo(e.X), YToGeo(e.Y));
            }
            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (MapLoaded && e.Delta != 0) ZoomAt(e.X, e.Y, e.Delta > 0 ? 1 : -1);
            base.OnMouseWheel(e);
        }
    }
}
