using System;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
namespace GMO
{
    /// <summary>
    /// Holds the map state: the base layer GMEL, the overlay layer GMOL, the working layer FML, the
    /// settings and the screen origin.
    /// </summary>
    class GMO
    {
        /// <summary>
        /// Интерфэйс Map плюс - это WinForms!! 
        /// </summary>
        internal GMO_Form canva;
        
        internal LanviNo.LanviNo Scrutiny = new LanviNo.LanviNo();
        /// <summary>
        /// Три слоя: FM_layer - рабочий, с которым идет вся работа по
        /// настройке процедуры табконтроля, GME_layer - слой гугл-автокарты с самой автокартой, его поведением
        /// GMO_layer - с объектами автокарты, ее поведением.
        /// </summary>
        internal FM_layer FML;
        internal GME_layer GMEL = new GME_layer();
        internal GMO_layer GMOL = new GMO_layer();
        /// <summary>
        /// В этот объки заносятся настройки программы, в том числе параметры
        /// запуска программы, также, имена последних запускавшихся карт, пути к кэш-памяти и т.д.
        /// </summary>
        internal GMO_settings settings = new GMO_settings();
        /// <summary>
        /// точка левого верхнего края окна. При изменении ее изменяется и вся
        /// геометрия окна автокарты. Измеряется в Geo-координатах. Lon - долгота, Lat - широта.
        /// </summary>
        internal GeoPoint ScreenBaseGeoPoint = new GeoPoint(56.0, 58.1);

        /// <summary>
        /// Разрешение экрана (два числа), geo-coordinates. Пересчитывается при изменении Zoom 
        /// </summary>
        internal GeoPoint ResXY = new GeoPoint(0.0, 0.0);
        public bool NowDownloading = false;
        /// <summary>
        /// Route-only mode draws just the selected route; off by default.
        /// </summary>
        internal bool bOnlyRout = false;
        /// <summary>
        /// Time window of the tracks drawn: a car's track is drawn when its TimeStart..TimeEnd
        /// overlaps this window. The default window is open on both ends.
        /// </summary>
        internal DateTime Next_Start = DateTime.MinValue;
        internal DateTime Next_End = DateTime.MaxValue;


        /// <summary>
        /// Класс, обеспечивающий пользовательский интерфейс
        /// </summary>
        internal GMO_UI GMOUI;
        /// <summary>
        /// Класс с линеечкой.
        /// </summary>
        internal gmo_ruller ruller = null;


        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="_canva">Основная форма автокарты</param>
        internal GMO(GMO_Form _canva)
        {
            canva = _canva;
            settings.LoadSettings();
            GMOUI = new GMO_UI(this);
            
            FML = new FM_layer(this);

            // Пишем, куда обращаться за кэш-памятью
            Stuff.CachePath = settings.MapsCacheDir;
            //Направляем на последние координаты
            ScreenBaseGeoPoint = settings.MapBasePoint;          
            // The proxy is set from the settings once the map is known, before the base layer goes
            // online.
            if (settings.currentMap != "")
            {               
                string s = settings.currentMap;
                switch (s)
                {
                    case "GMO.Maps.Google_Map":
                        GMEL.CurrentMap = new Maps.Google_Map();
                        break;
                    case "GMO.Maps.Google_Sat":
                        GMEL.CurrentMap = new Maps.Google_Sat();
                        break;
                    case "GMO.Maps.Google_Land":
                        GMEL.CurrentMap = new Maps.Google_Land();
                        break;
                    case "GMO.Maps.OSM_map1" :
                        GMEL.CurrentMap = new Maps.OSM_map1();
                        break;
                    case "GMO.Maps.OSM_map2":
                        GMEL.CurrentMap = new Maps.OSM_map2();
                        break;
                    case "GMO.Maps.OSM_map_MapSurfer":
                        GMEL.CurrentMap = new Maps.OSM_map_MapSurfer();
                        break;
                    case "GMO.Maps.OSM_map_MapSurfer_Topo":
                        GMEL.CurrentMap = new Maps.OSM_map_MapSurfer_Topo();
                        break;
                    case "GMO.Maps.Yandex_Map":
                        GMEL.CurrentMap = new Maps.Yandex_Map();
                        break;
                    case "GMO.Maps.Yandex_Sat":
                        GMEL.CurrentMap = new Maps.Yandex_Sat();
                        break;
                    case "GMO.Maps.Yahoo_Map":
                        GMEL.CurrentMap = new Maps.Yahoo_Map();
                        break;
                    case "GMO.Maps.Yahoo_Sat":
                        GMEL.CurrentMap = new Maps.Yahoo_Sat();
                        break;                    
                    // The in-house server needs its address, set after the map object is made; its
                    // own proxy rule is applied below.
                    case "GMO.Maps.GisServer_map":
                        GMEL.CurrentMap = new Maps.GisServer_map();
                        GMEL.CurrentMap.servIP = settings.GisServerIP;
                        break;
                    // An unknown saved class name falls back to OSM_map1, so a renamed map class
                    // does not stop start-up.
                    default :
                        GMEL.CurrentMap = new Maps.OSM_map1();
                        break;
                }
            } else GMEL.CurrentMap = new Maps.OSM_map1();

            //данные для слоя GME_layer
            GMEL.currentZoom = settings.currentZoom;
            // Zoom must be set before SetScreenBase, because converting the geo point to pixels
            // depends on it.
            GMEL.SetScreenBase(ScreenBaseGeoPoint);
            

            GMEL.downloader.map = GMEL.CurrentMap;
            GMEL.downloader.myProxy = getProxy(GMEL.CurrentMap is Maps.GisServer_map);
            GMEL.downloader.ToOnline();
                      
           if (settings.currentMapOvl != "")
            {
                string s = settings.currentMapOvl;
                switch (s)
                {
                    case "GMO.Maps.OSM_map1_3dBuildings":
                        GMOL.CurrentMap = new Maps.OSM_map1_3dBuildings();
                        break;
                    case "GMO.Maps.Google_Ovl":
                        GMOL.CurrentMap = new Maps.Google_Ovl();
                        break;
                    case "GMO.Maps.Yahoo_Ovl":
                        GMOL.CurrentMap = new Maps.Yahoo_Ovl();
                        break;
                    case "GMO.Maps.Yandex_Ovl":
                        GMOL.CurrentMap = new Maps.Yandex_Ovl();
                        break;
                    // An unknown or empty overlay name leaves no overlay. GMOL.CurrentMap may
                    // therefore be null from here on.
                    default:
                        GMOL.CurrentMap = null;
                        break;
                }
            }
            else GMOL.CurrentMap = null;

            //данные для слоя GMO_layer
            GMOL.currentZoom = settings.currentZoom;
            GMOL.SetScreenBase(ScreenBaseGeoPoint);


            GMOL.downloader.map = GMOL.CurrentMap;
            GMOL.downloader.myProxy = getProxy(false);
            GMOL.downloader.ToOnline();

            GMOUI.init();
            
            //Разрешение экрана
            double rezX = Math.Abs(GMEL.fromScreenX(1) - GMEL.fromScreenX(0));
            double rezY = Math.Abs(GMEL.fromScreenY(1) - GMEL.fromScreenY(0));
            ResXY = new GeoPoint(rezX, rezY);

            System.Threading.TimerCallback zoomCallback = new System.Threading.TimerCallback(zoommer);
            // Zooming is locked until the one-shot timer fires (1000 ms, period -1 means no
            // repeat) and zoommer sets canZoom back.
            ZoomTimer = new System.Threading.Timer(zoomCallback, null, 1000, -1);

            canva.Text = GMEL.CurrentMap.Name;
            canva.goZoomChanged(settings.curScale);
        }

        /// <summary>
        /// Процедура запуска перестройки карты, в т.ч. ее выборки из нового источника, ее загрузки и
        /// отрисовки
        /// </summary>
        /// <param name="p">Координаты точки смещения</param>
        internal void MoveMap256(Point p)
        {
            if (p.X == 256)
            {
                GMEL.BaseMapPoint.X += 1;
                GMOL.BaseMapPoint.X += 1;
            }
            if (p.X == -256)
            {
                GMEL.BaseMapPoint.X -= 1;
                GMOL.BaseMapPoint.X -= 1;
            }
            if (p.Y == 256)
            {
                GMEL.BaseMapPoint.Y += 1;
                GMOL.BaseMapPoint.Y += 1;
            }

            if (p.Y == -256)
            {
                GMEL.BaseMapPoint.Y -= 1;
                GMOL.BaseMapPoint.Y -= 1;
            }

            canva.Invalidate();
        }

        internal bool canZoom = true;
        System.Threading.Timer ZoomTimer;
        /// <summary>
        /// Zoom is clamped to 4..20. A request past a limit while already at that limit does
        /// nothing. A null gp keeps the present screen center; otherwise gp is centered on screen.
        /// </summary>
        internal void ChangeZoom(GeoPoint gp, int Level)
        {
            if (Level == settings.currentZoom) return;
            if (!canZoom) return;
            // The lock is taken before the clamping. The early returns inside try unlock it at
            // once; otherwise the timer below unlocks it again after 400 ms.
            canZoom = false;
            GeoPoint p = getScreenCenter();
            try
            {
                if (Level > 20)
                {
                    if (settings.currentZoom == 20) { canZoom = true; return; }
                    Level = 20;
                }

                if (Level < 4)
                {
                    if (settings.currentZoom == 4) { canZoom = true; return; }
                    Level = 4;
                }

                    // The zoom is saved before the layers convert points, so curScale and the
                    // pixel conversions stay in step.
                    settings.currentZoom = Level;

                GMEL.currentZoom = Level;
                GMOL.currentZoom = Level;


                if (gp != null)
                {
                    Point pp = GMEL.convertPoint(gp);
                    GMEL.SetScreenBase(new Point(pp.X - canva.Width / 2, pp.Y - canva.Height / 2));
                    GMOL.SetScreenBase(new Point(pp.X - canva.Width / 2, pp.Y - canva.Height / 2));
                    ScreenBaseGeoPoint.setPoint(GMEL.fromScreenX(0), GMEL.fromScreenY(0));
                }
                else
                {
                    Point pz = GMEL.convertPoint(p);
                    GMEL.SetScreenBase(new Point(pz.X - canva.Width / 2, pz.Y - canva.Height / 2));
                    GMOL.SetScreenBase(new Point(pz.X - canva.Width / 2, pz.Y - canva.Height / 2));
                    ScreenBaseGeoPoint.setPoint(GMEL.fromScreenX(0), GMEL.fromScreenY(0));
                }
                           

                //Разрешение экрана
                double rez_x = Math.Abs(GMEL.fromScreenX(1) - GMEL.fromScreenX(0));
                double rez_y = Math.Abs(GMEL.fromScreenY(1) - GMEL.fromScreenY(0));
                ResXY = new GeoPoint(rez_x, rez_y);
                FML.Converts();
                if (ruller != null) convertruller();
                GMOUI.init();
                canva.Invalidate();
            }
            catch (Exception e)
            {
                logg.errorr("ChangeZoom", e);
            }

            try
            {
                ZoomTimer.Change(400, -1);
            }

            catch
            {
                canZoom = true;
            }

            canva.goZoomChanged(settings.curScale);
        }

        /// <summary>
        /// пересчёт координат линейки. Выполняяется если находимся в режиме линейки и меняем зум - метки перемещаются по экрану поэтому надо пересчитать координаты в пикселлах
        /// </summary>
        private void convertruller()
        {
            if (ruller == null) return;
            foreach (mapObject mo in ruller.points)
            {
                mo.absLocation = GMEL.convertPoint(mo.geoPoint);
                mo.Location.X = mo.absLocation.X - GMEL.ScreenBaseMapPoint.X;
                mo.Location.Y = mo.absLocation.Y - GMEL.ScreenBaseMapPoint.Y;
            }
        }

        private void zoommer(object stateInfo)
        {
            canZoom = true;
        }

        /// <summary>
        /// Changing the source clears the screen tile cache, so tiles from the old source are not
        /// drawn. The old map is kept so the re-centering check can look at both sources.
        /// </summary>
        internal void ChangeGMELMap(Maps.map_base map)
        {
            GeoPoint p = getScreenCenter();
            Maps.map_base CMap = GMEL.CurrentMap;
            if (map.Name == "GisServer")
            {
                map.servIP = settings.GisServerIP;
                GMEL.downloader.myProxy = getProxy(true);
                canva.Invalidate();
            }
            else GMEL.downloader.myProxy = getProxy(false);

            GMEL.CurrentMap = map;
            settings.currentMap = map.GetType().FullName;
            GMEL.GM_ScreenCache.Clear();

            GMEL.downloader.map = GMEL.CurrentMap;
            GMEL.downloader.ToOnline();
            canva.Text = GMEL.CurrentMap.Name;

            // Recentering happens only when a Yandex source is left or chosen, so that the same
            // geographic center stays on screen when the pixel grid changes. This is matched by
            // display name, so renaming those maps turns it off.
            if (GMEL.CurrentMap.Name == "Карта Yandex" ||
                GMEL.CurrentMap.Name == "Спутниковые снимки Yandex" ||
                CMap.Name == "Карта Yandex" ||
                CMap.Name == "Спутниковые снимки Yandex")
            {
                Point centerPixel = GMEL.convertPoint(p);
                GMEL.SetScreenBase(new Point(centerPixel.X - canva.Width / 2, centerPixel.Y - canva.Height / 2));
                GMOL.SetScreenBase(new Point(centerPixel.X - canva.Width / 2, centerPixel.Y - canva.Height / 2));
                ScreenBaseGeoPoint.setPoint(GMEL.fromScreenX(0), GMEL.fromScreenY(0));
                FML.Converts();
                canva.Invalidate();
            }
        }

        internal void ChangeGMOLMap(Maps.map_base map)
        {
            GMOL.CurrentMap = map;
            settings.currentMapOvl = map == null ? "" : map.GetType().FullName;
            GMOL.GM_ScreenCache.Clear();
            
            GMOL.downloader.myProxy = getProxy(false);
            GMOL.downloader.map = GMOL.CurrentMap;
            GMOL.downloader.ToOnline();
            
        }

        internal GeoPoint getScreenCenter()
        {
            return (new GeoPoint(GMEL.fromScreenX(canva.Width / 2), GMEL.fromScreenY(canva.Height / 2)));
        }

        /// <summary>
        /// Returns null when proxy use is off. For the in-house server it also returns null unless
        /// isGisProxy is set. With authentication, host and port are joined as "ip:port" and local
        /// addresses skip the proxy.
        /// </summary>
        internal WebProxy getProxy(bool isGisServer)
        {
            WebProxy result = null;
            bool canUseProxy = settings.isProxy;
            if (canUseProxy && settings.isProxyAuth)
            {
                NetworkCredential Credentials = new NetworkCredential();
                Credentials.Password = settings.proxyPass;
                Credentials.UserName = settings.proxyLogin;
                result = new WebProxy(settings.proxyIP + ":" + settings.proxyPort, true, null, Credentials);
            }

            if (canUseProxy && !settings.isProxyAuth)
            {
                result = new WebProxy(settings.proxyIP, settings.proxyPort);
            }

            if (!canUseProxy) result = null;

            if (isGisServer)
            {
                if (!settings.isGisProxy) result = null;
            }
            return result;
        }
    }
}
