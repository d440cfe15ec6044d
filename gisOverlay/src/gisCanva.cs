/*
 * Keeps the overlay layers of a map window and paints them over the map. The layers are vehicles
 * with their tracks, alarm and agro zones, traces, user objects and points, bus routes, check
 * points, task ways, cameras and measure points. The host wires the Overlay* events: refresh first
 * pulls scale, extent and resolution, then goOverlayConvertPoint turns each longitude and latitude
 * into a screen point. Each Show, Add and Remove method only changes the stored layers and asks
 * for a repaint, so drawing happens only inside refresh. Mouse events of the main control feed the
 * UI helper and camera clicks, and SHhint collects what lies under the cursor for the tip box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FM_Library;
using LanviNo;
using GM_engine;

namespace gisOverlay
{
    /// <summary>
    /// Overlay canvas ("холст") of a map window: holds every gn* object and draws them on the
    /// Graphics of the host's paint (Xolst). Geographic coordinates become screen points only
    /// through the delegates the host map sets.
    /// </summary>
    public class gisCanva
    {
        /// <summary>
        /// Callbacks into the host map. When one is not set, the go* wrappers, getMapState and
        /// reDraw fall back to defaults.
        /// </summary>
        public delegate Point OverlayConvertPointDelegate(double Longitude, double Latitude);
        public delegate double OverlayMapScaleDelegate();
        public delegate void OverlayMapPozitionDelegate(ref double Longitude1, ref double Latitude1, ref double Longitude2, ref double Latitude2);
        public delegate void OverlayMapResolutionDelegate(ref double ResX, ref double ResY);
        public delegate void OverlayReDrawDelegate();
        public delegate void OverlayMapMoveDelegate(double Longitude, double Latitude);
        public delegate string fillCoordInfoTipDelegate(long ObjUid, fmTrackPoint point);
        public delegate string fillObjectInfoTipDelegate(fmObject obj);
        public delegate void OverlayCamPointDelegate(int x, int y, List<fmCam> cams);
        public delegate void OverlayTelriNixEventDelegate(int x, int y, List<fmKUSPCard> cards);

        public event OverlayConvertPointDelegate OverlayConvertPoint;
        public event OverlayMapScaleDelegate OverlayMapScale;
        public event OverlayMapPozitionDelegate OverlayMapPozition;
        public event OverlayMapResolutionDelegate OverlayMapResolution;
        public event OverlayReDrawDelegate OverlayReDraw;
        public event OverlayMapMoveDelegate OverlayMapMove;
        public event fillCoordInfoTipDelegate fillCoordInfoTip;
        public event fillObjectInfoTipDelegate fillObjectInfoTip;
        public event OverlayCamPointDelegate OverlayCamPoint;
        public event OverlayTelriNixEventDelegate OverlayTelriNixEvent;

        Control _main;
        /// <summary>
        /// The map control; a GM_control also becomes GMC and switches on the GM navigation pad.
        /// </summary>
        public Control main
        {
            get { return _main; }
            set
            {
                _main = value;
                GMC = value as GM_control;
                isGMengine = GMC != null;
            }
        }
        /// <summary>
        /// Non-null only when main is a GM_control; it is set through main and not on its own.
        /// </summary>
        public GM_control GMC;
        public bool isGMengine;
        public bool isYandex;

        /// <summary>
        /// The Graphics being painted, set by refresh.
        /// </summary>
        public Graphics Xolst;
        /// <summary>
        /// Drawing size class from the map scale in m/cm: 0 (whole regions) to 5 (streets).
        /// </summary>
        public int MapScale = 2;
        /// <summary>
        /// Resolution, refreshed by OverlayMapResolution on each paint.
        /// </summary>
        public double ResX;
        public double ResY;
        /// <summary>
        /// Visible extent from OverlayMapPozition. isInScreen treats Longitude1/Latitude1 as the
        /// west/north corner and Longitude2/Latitude2 as the east/south corner.
        /// </summary>
        public double Longitude1;
        public double Latitude1;
        public double Longitude2;
        public double Latitude2;

        public gnCars cars;
        public bool userPointsAdv = false;
        public bool userObjectsVisible = true;
        public PictureBox YPbutton = new PictureBox();
        public bool TelriNixShowKrug = false;
        public bool TelriNixShowKUSPtext = false;

        gnAlarmZones alarmZones = new gnAlarmZones();
        gnAgroZones agroZones = new gnAgroZones();
        gnTraces traces = new gnTraces();
        List<gnPoint> userObjects = new List<gnPoint>();
        List<gnUserPoint> userPoints = new List<gnUserPoint>();
        List<gnCheckPoints> checkPoints = new List<gnCheckPoints>();
        List<gnTaskWay> taskWays = new List<gnTaskWay>();
        List<fmRouteClass> busRoutes = new List<fmRouteClass>();
        List<fmCamGroup> cams = new List<fmCamGroup>();
        gnSelectedRoutePoints showPoints;
        gnMeasure measure;
        gnTipBox TipBox;
        fmo_UI UI;
        fmo_yandex_probki probki;
        /// <summary>
        /// Text of the tip now shown. SHhint skips work when the new text matches it, and refresh
        /// clears it so the tip is shown again.
        /// </summary>
        string lastTip = "";
        /// <summary>
        /// True while CreateBitmapFromGraphics paints the control into a bitmap; during that time
        /// refresh leaves the tip and lastTip alone.
        /// </summary>
        bool capturing = false;

        public gisCanva(Control _mainControl)
        {
            // Goes through the main setter, so GMC and isGMengine are set before the helpers below
            // read the canvas.
            main = _mainControl;
            cars = new gnCars(this);
            showPoints = new gnSelectedRoutePoints(this);
            measure = new gnMeasure(this);
            UI = new fmo_UI(this);
            probki = new fmo_yandex_probki(this);
            YPbutton.Visible = false;
            // The tip box and the mouse handlers need a control. With a null main, TipBox stays
            // null and there is no hover tip or camera click.
            if (main != null)
            {
                TipBox = new gnTipBox(this);
                main.MouseMove += new MouseEventHandler(UI.FMO_UI_MouseMove);
                main.MouseUp += new MouseEventHandler(UI.FMO_UI_MouseUp);
                main.MouseUp += new MouseEventHandler(CamsMouseUp);
            }
        }

        public void log(string str)
        {
            GM_engine.logg.log("gisOverlay " + str);
        }

        #region conversion

        public Point goOverlayConvertPoint(double Longitude, double Latitude)
        {
            // (-100, -100) is the point returned when no converter is set. DrawStops uses the same
            // value to mean "no previous stop".
            if (OverlayConvertPoint == null) return new Point(-100, -100);
            return OverlayConvertPoint(Longitude, Latitude);
        }

        public string gofillCoordInfoTip(long ObjUid, fmTrackPoint point)
        {
            if (fillCoordInfoTip == null) return "";
            return fillCoordInfoTip(ObjUid, point);
        }

        public string gofillObjectInfoTip(fmObject obj)
        {
            if (fillObjectInfoTip == null) return "Объект: " + obj.Name + "\n";
            return fillObjectInfoTip(obj);
        }

        public bool isInScreen(double Longitude, double Latitude)
        {
            // Bounds are inclusive, and Longitude1 must be below Longitude2 for any point to pass.
            return Longitude1 <= Longitude && Longitude <= Longitude2 && Latitude2 <= Latitude && Latitude <= Latitude1;
        }

        /// <summary>
        /// Reads scale, visible extent and resolution from the host map.
        /// </summary>
        void getMapState()
        {
            double scale = 0;
            if (OverlayMapScale != null) scale = OverlayMapScale();
            // Example: a scale of 3000 m/cm falls in (1000, 5000] and gives MapScale 2. With no
            // scale callback, scale stays 0 and gives 5.
            if (scale > 20000) MapScale = 0;
            else if (scale > 5000) MapScale = 1;
            else if (scale > 1000) MapScale = 2;
            else if (scale > 300) MapScale = 3;
            else if (scale > 100) MapScale = 4;
            else MapScale = 5;
            // With no callback, the extent and resolution keep their last values.
            if (OverlayMapPozition != null) OverlayMapPozition(ref Longitude1, ref Latitude1, ref Longitude2, ref Latitude2);
            if (OverlayMapResolution != null) OverlayMapResolution(ref ResX, ref ResY);
        }

        void reDraw()
        {
            // The host's redraw comes first; otherwise invalidating main queues a paint that
            // reaches refresh again.
            if (OverlayReDraw != null) OverlayReDraw();
            else if (main != null) main.Invalidate();
        }

        #endregion

        #region drawing

        /// <summary>
        /// Draws every overlay object on gr; the host calls it from its paint, after the map.
        /// </summary>
        public void refresh(Graphics gr)
        {
            try
            {
                // Set first, because every Draw below paints on Xolst.
                Xolst = gr;
                getMapState();
                if (!capturing)
                {
                    // The map repaint has covered the tip; the next mouse move shows it again.
                    lastTip = "";
                    if (TipBox != null) TipBox.EraseBufer();
                }

                // Drawing order sets the stacking: zones and static layers first, then tracks,
                // then cars above their tracks, then user points and the measure line, and last
                // the traffic layer and UI on top.
                foreach (gnAgroZone az in agroZones.AgroZones) az.Show(true);
                foreach (gnAlarmZone az in alarmZones.AlarmZones) az.Show(true);
                foreach (gnTrace t in traces.Traces) t.Show(true);
                foreach (gnTaskWay tw in taskWays) tw.Draw();
                foreach (fmRouteClass r in busRoutes) DrawBusRoute(r);
                foreach (gnCheckPoints cp in checkPoints) cp.Draw();
                if (userObjectsVisible) foreach (gnPoint p in userObjects) p.Draw();
                DrawCams();

                // Every track line is drawn before any car icon, so icons are not covered by other
                // cars' tracks.
                foreach (gnCar car in cars.Cars) DrawRoute(car.BOs);
                DrawRoute(showPoints.points);
                foreach (gnRoutePoint rp in showPoints.points)
                    if (rp.needShow && rp.RPI != null) rp.RPI.Draw(Xolst);

                foreach (gnCar car in cars.Cars)
                {
                    if (car.CarInfo == null) continue;
                    // The car's screen point is recomputed on each paint because the map may have
                    // moved.
                    car.ObjectBasePoint = goOverlayConvertPoint(car.CarInfo.Lon, car.CarInfo.Lat);
                    if (car.onScreen())
                    {
                        car.Draw();
                        car.DrawName();
                    }
                    if (car.BOs.Count > 0)
                    {
                        // The route length label is placed at the screen point of the track's last
                        // point.
                        gnRoutePoint last = (gnRoutePoint)car.BOs[car.BOs.Count - 1];
                        car.RouteLengthPointScreen = last.ObjectBasePoint;
                        car.DrawRouteLength();
                    }
                    car.DrawAZendPoints();
                }

                foreach (gnUserPoint up in userPoints) up.Draw();
                measure.Show(true);

                probki.checkUI();
                probki.Draw(gr);
                probki.DrawUI(gr);
                UI.refresh(gr);
            }
            catch (Exception ex)
            {
                // An exception skips the rest of this paint only; the next paint starts over.
                log("gisCanva.refresh: " + ex.Message);
            }
        }

        /// <summary>
        /// Segments between consecutive points, then the icons of the points far enough apart
        /// to be seen.
        /// </summary>
        void DrawRoute(ArrayList points)
        {
            // Each pass covers all points before the next pass starts, so every segment lies under
            // every icon.
            foreach (gnRoutePoint rp in points) rp.beforeDraw(true);
            foreach (gnRoutePoint rp in points) rp.DrawLine();
            foreach (gnRoutePoint rp in points)
                if (rp.needShow && rp.visible) rp.Draw();
        }

        void DrawBusRoute(fmRouteClass route)
        {
            DrawStops(route.stopList, Color.DodgerBlue);
            DrawStops(route.backStopList, Color.Orange);
        }

        void DrawStops(List<UserObjAndDriving> stops, Color color)
        {
            try
            {
                // Width follows the scale class with a floor of 2 px; MapScale 5 gives 5 px. The
                // arrow cap marks the direction of each segment.
                Pen pen = new Pen(Color.FromArgb(175, color), Math.Max(2, MapScale));
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
                // Starting at the off-screen marker means the first stop draws no line.
                Point prev = new Point(-100, -100);
                foreach (UserObjAndDriving stop in stops)
                {
                    // Only the first point of each stop's user object is used as the stop's
                    // position.
                    UserObjectPointClass pc = stop.uoc.Points[0];
                    Point p = goOverlayConvertPoint(pc.MapLon, pc.MapLat);
                    if (prev.X != -100 || prev.Y != -100) Xolst.DrawLine(pen, prev, p);
                    prev = p;
                    gnPoint gp = new gnPoint();
                    gp.canva = this;
                    gp.userobject = stop.uoc;
                    gp.Draw();
                }
                pen.Dispose();
            }
            catch (Exception ex)
            {
                log("gisCanva.DrawStops: " + ex.Message);
            }
        }

        void DrawCams()
        {
            try
            {
                // Cameras are not drawn at class 0, the widest view.
                if (MapScale < 1) return;
                Font font = new Font("MS Sans Serif", 8);
                foreach (fmCamGroup group in cams)
                    foreach (fmCam cam in group.cams)
                    {
                        if (!cam.showOnMap || !isInScreen(cam.lon, cam.lat)) continue;
                        Point p = goOverlayConvertPoint(cam.lon, cam.lat);
                        // The camera's field of view, pointing along dir_angle (0 = north).
                        if (TelriNixShowKrug && cam.dir_angle >= 0)
                        {
                            // GDI+ pie angles start at east and turn clockwise, so subtracting 90
                            // turns a north-based bearing into a GDI+ angle, and subtracting half
                            // the view angle centres the pie on it. Example: dir_angle 90 and
                            // view_angle 60 give a start of -30 and a sweep of 60, which covers
                            // east ±30.
                            int r = cam.diameter / 2;
                            using (SolidBrush pie = new SolidBrush(Color.FromArgb(80, Color.DodgerBlue)))
                                Xolst.FillPie(pie, p.X - r, p.Y - r, 2 * r, 2 * r,
                                    cam.dir_angle - 90 - cam.view_angle / 2, cam.view_angle);
                        }
                        // The 10 px icon is centred on the point by shifting it 5 px.
                        Xolst.DrawImageUnscaled(resImages.tochka_blue_10, p.X - 5, p.Y - 5);
                        if (cam.name != "") Xolst.DrawString(cam.name, font, Brushes.Black, p.X + 7, p.Y - 6);
                    }
                font.Dispose();
            }
            catch (Exception ex)
            {
                log("gisCanva.DrawCams: " + ex.Message);
            }
        }

        /// <summary>
        /// A copy of the control's pixels in the given rectangle, taken by painting the control
        /// (map and overlay) into a bitmap; a window's Graphics cannot be read back on every
        /// platform.
        /// </summary>
        public Bitmap CreateBitmapFromGraphics(Graphics g, int x, int y, int width, int height)
        {
            // Sizes are clamped to at least 1 because Bitmap rejects zero sizes. On failure, the
            // blank part bitmap is still returned.
            Bitmap part = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            try
            {
                using (Bitmap all = new Bitmap(Math.Max(1, main.Width), Math.Max(1, main.Height)))
                {
                    // DrawToBitmap runs the paint and therefore refresh; capturing keeps refresh
                    // from erasing the tip, and the finally block resets it even if drawing
                    // throws.
                    capturing = true;
                    try { main.DrawToBitmap(all, new Rectangle(0, 0, all.Width, all.Height)); }
                    finally { capturing = false; }
                    using (Graphics pg = Graphics.FromImage(part))
                        pg.DrawImage(all, new Rectangle(0, 0, part.Width, part.Height), new Rectangle(x, y, part.Width, part.Height), GraphicsUnit.Pixel);
                }
            }
            catch (Exception ex)
            {
                log("gisCanva.CreateBitmapFromGraphics: " + ex.Message);
            }
            return part;
        }

        #endregion

        #region hints and selection

        /// <summary>
        /// Hover hint: the text of everything under (x, y), shown in the tip box.
        /// </summary>
        public void SHhint(int x, int y)
        {
            try
            {
                // Gathers every hit by kind; fillTT then builds one text from all of them.
                gnToolTip tt = new gnToolTip();
                tt.canva = this;
                foreach (gnCar car in cars.Cars)
                {
                    if (car.CarInfo != null && car.IsSel(x, y)) tt.TTCars.Add(car);
                    foreach (gnRoutePoint rp in car.BOs)
                        if (rp.needShow && rp.IsSel(x, y)) tt.TTRoutes.Add(rp);
                }
                if (showPoints.IsSel(x, y)) tt.selectedRP = showPoints.SelectedPoint;
                foreach (gnAlarmZone az in alarmZones.AlarmZones)
                    if (az.complete && az.IsSel(x, y)) tt.TTAZs.Add(az);
                foreach (gnAgroZone az in agroZones.AgroZones)
                    if (az.complete && az.IsSel(x, y)) tt.TTAgroZs.Add(az);
                foreach (gnPoint p in userObjects)
                    if (p.IsSel(x, y)) tt.TTSPs.Add(p);
                foreach (gnTrace t in traces.Traces)
                    if (t.IsSel(x, y)) { tt.TTT = t; break; }

                string text = tt.isTT() ? tt.fillTT() : "";
                // The same text as before leaves the tip as it is. An empty text after a non-empty
                // one hides it without showing a new one.
                if (text == lastTip) return;
                lastTip = text;
                if (TipBox == null) return;
                TipBox.TipHide();
                if (text != "") TipBox.TipShow(text, x, y);
            }
            catch (Exception ex)
            {
                log("gisCanva.SHhint: " + ex.Message);
            }
        }

        /// <summary>
        /// Uids of the objects under (x, y).
        /// </summary>
        public List<long> GetObjectFromCanva(int x, int y)
        {
            List<long> ids = new List<long>();
            // Only cars with object data are tested; zones and points are not returned.
            foreach (gnCar car in cars.Cars)
                if (car.CarInfo != null && car.IsSel(x, y)) ids.Add(car.id);
            return ids;
        }

        public bool getUOvisSettings()
        {
            return userObjectsVisible;
        }

        #endregion

        #region objects

        public void ShowCar(fmObject obj, double Longitude, double Latitude)
        {
            // Reuses the car for the uid, so each object keeps a single car along with its track.
            gnCar car = cars.findCar(obj.Uid);
            if (car == null) car = cars.addCar(obj.Uid, obj.Name);
            car.CarInfo = obj;
            car.name = obj.Name;
            car.Lon = Longitude;
            car.Lat = Latitude;
            // On this path, map coordinates are the geographic ones.
            car.inMapCoord_X = Longitude;
            car.inMapCoord_Y = Latitude;
            reDraw();
        }

        public void RemoveCar(long uid)
        {
            cars.removeCar(uid);
            reDraw();
        }

        public void RemoveAllObjects()
        {
            cars.removeAllCars();
            reDraw();
        }

        public void ShowUserObjects(List<UserObjectClass> objects)
        {
            // Each call replaces all user objects.
            userObjects.Clear();
            foreach (UserObjectClass uo in objects)
            {
                gnPoint p = new gnPoint();
                p.canva = this;
                p.userobject = uo;
                userObjects.Add(p);
            }
            reDraw();
        }

        /// <summary>
        /// A route point made from a track point: its packet decoded by LanviNo, or, when it has
        /// none, a packet made from the point's own time, place and speed.
        /// </summary>
        gnRoutePoint makeRoutePoint(long uid, gnCar car, fmTrackPoint tp, double lon, double lat)
        {
            Terminal_Paket paket = null;
            try
            {
                // Falls back to a built packet when there is no packet, LanviNo rejects or throws
                // on it, or it has no GPS part.
                if (tp.Packet == null || !new LanviNo.LanviNo().Razbor(tp.Packet, out paket) || paket.GPSData == null) paket = null;
            }
            catch { paket = null; }
            if (paket == null)
            {
                paket = new Terminal_Paket();
                paket.PakType = PaketType.PT_current;
                paket.Time = tp.time;
                paket.GPSData = new GPS_Data();
                paket.GPSData.Latitude = tp.Lat;
                paket.GPSData.Longitude = tp.Lon;
                paket.GPSData.Speed = tp.speed;
                paket.GSMData = new GSM_Data();
            }
            // Every route point ends up with a non-null GSMData.
            if (paket.GSMData == null) paket.GSMData = new GSM_Data();
            gnRoutePoint rp = new gnRoutePoint();
            rp.canva = this;
            rp.car = car;
            rp.carID = uid;
            rp.pid = uid;
            rp.info = tp;
            rp.Paket = paket;
            rp.Lon = tp.Lon;
            rp.Lat = tp.Lat;
            rp.inMapCoord_X = lon;
            rp.inMapCoord_Y = lat;
            rp.newPoint = true;
            rp.RPI = new gnRoutePointInfo();
            rp.RPI.rp = rp;
            return rp;
        }

        /// <summary>
        /// The object's track: gisPoints[i, 0] is the longitude, gisPoints[i, 1] the latitude of
        /// points[i]; rows of zeros are skipped.
        /// </summary>
        public void ShowRoute(long uid, Color color, fmTrackPoint[] points, double[,] gisPoints, double dist)
        {
            // An unknown uid gets a car that is not shown on the map (ShowOnMap false) and only
            // holds the track.
            gnCar car = cars.findCar(uid);
            if (car == null)
            {
                car = cars.addCar(uid, null);
                car.CarInfo = new fmObject();
                car.CarInfo.Uid = uid;
                car.CarInfo.ShowOnMap = false;
            }
            // Replaces any previous track and clears the A/Z slice marks that pointed into it.
            car.BOs.Clear();
            car.Aend = null;
            car.Zend = null;
            car.RouteColor = color;
            if (car.VisInfo == null) car.VisInfo = new gnRoutePointInfoVis();
            for (int i = 0; i < points.Length; i++)
            {
                // Example: with three points where row 1 of gisPoints is (0, 0), only points 0 and
                // 2 become route points.
                if (points[i] == null || (gisPoints[i, 0] == 0 && gisPoints[i, 1] == 0)) continue;
                car.AppendRoutePoint(makeRoutePoint(uid, car, points[i], gisPoints[i, 0], gisPoints[i, 1]));
            }
            if (car.BOs.Count > 0)
            {
                gnRoutePoint last = (gnRoutePoint)car.BOs[car.BOs.Count - 1];
                // The length label is anchored at the map coordinates of the last kept point.
                car.RouteLengthPoint[0] = last.inMapCoord_X;
                car.RouteLengthPoint[1] = last.inMapCoord_Y;
            }
            // dist is stored as given and is not computed from the points.
            car.RouteLength = dist;
            reDraw();
        }

        public void DeleteRoute(long uid)
        {
            gnCar car = cars.findCar(uid);
            if (car != null)
            {
                car.BOs.Clear();
                car.Aend = null;
                car.Zend = null;
                // A car added only to carry a route goes with it.
                if (!car.CarInfo.ShowOnMap && car.CarInfo.Name == "") cars.removeCar(uid);
            }
            reDraw();
        }

        /// <summary>
        /// Track slice: the first click on the object's track marks its start, the second its
        /// end; a third starts again. Null when no track point is under (x, y).
        /// </summary>
        public ovAZTrack GetAZTrackFromCanva(long uid, int x, int y)
        {
            gnCar car = cars.findCar(uid);
            if (car == null) return null;
            gnRoutePoint hit = null;
            foreach (gnRoutePoint rp in car.BOs)
                if (rp.needShow && rp.IsSel(x, y)) { hit = rp; break; }
            if (hit == null) return null;
            // With no start, or with a finished pair, this click becomes a new start.
            if (car.Aend == null || car.Zend != null) { car.Aend = hit; car.Zend = null; }
            else
            {
                // A second click that lies before the start along the track swaps the two, so Aend
                // always comes before Zend. Example: a start at index 10 and a click at index 4
                // give Aend at 4 and Zend at 10.
                if (car.BOs.IndexOf(hit) < car.BOs.IndexOf(car.Aend)) { car.Zend = car.Aend; car.Aend = hit; }
                else car.Zend = hit;
            }
            ovAZTrack res = new ovAZTrack();
            res.A = car.Aend.info;
            if (car.Zend != null)
            {
                res.Z = car.Zend.info;
                // dist is the difference of the cumulative distances. Z and dist stay unset until
                // the second click.
                res.dist = car.Zend.TotalDistance - car.Aend.TotalDistance;
            }
            reDraw();
            return res;
        }

        public void unShowAZTrackFromCanva(long uid)
        {
            gnCar car = cars.findCar(uid);
            if (car != null)
            {
                car.Aend = null;
                car.Zend = null;
            }
            reDraw();
        }

        public void ShowPoint(long uid, fmTrackPoint[] points, double[,] gisPoints)
        {
            // Replaces the points shown before; car is null when the uid has no car.
            showPoints.points.Clear();
            gnCar car = cars.findCar(uid);
            for (int i = 0; i < points.Length; i++)
            {
                gnRoutePoint rp = makeRoutePoint(uid, car, points[i], gisPoints[i, 0], gisPoints[i, 1]);
                rp.RPI.tipText = "";
                showPoints.points.Add(rp);
            }
            reDraw();
        }

        /// <summary>
        /// Each list is one stretch of points, joined by a line; the map moves to the first point.
        /// </summary>
        public void ShowListPoints(long uid, List<List<fmTrackPoint>> lists)
        {
            showPoints.points.Clear();
            // A temporary car that is not added to cars; it only gives the points their red line.
            gnCar line = new gnCar();
            line.canva = this;
            line.RouteColor = Color.Red;
            foreach (List<fmTrackPoint> list in lists)
            {
                gnRoutePoint prev = null;
                foreach (fmTrackPoint tp in list)
                {
                    gnRoutePoint rp = makeRoutePoint(uid, line, tp, tp.Lon, tp.Lat);
                    // prev is reset for each list, so no line joins the end of one list to the
                    // start of the next.
                    rp.fromRoutePoint = prev;
                    showPoints.points.Add(rp);
                    prev = rp;
                }
            }
            // The map is moved only when there is a point and the host handles OverlayMapMove.
            if (showPoints.points.Count > 0 && OverlayMapMove != null)
            {
                gnRoutePoint first = (gnRoutePoint)showPoints.points[0];
                OverlayMapMove(first.inMapCoord_X, first.inMapCoord_Y);
            }
            reDraw();
        }

        public void ClearShowPoint()
        {
            showPoints.points.Clear();
            reDraw();
        }

        /// <summary>
        /// latlon and mapXY hold longitude then latitude. A point that is not kept forever gives
        /// way to the next one shown.
        /// </summary>
        public void ShowUserPoint(ovUserPointType type, bool forever, double[] latlon, double[] mapXY, string text)
        {
            // Points not kept forever are removed before the new one is added, so at most one such
            // point exists at a time.
            userPoints.RemoveAll(p => !p.forever);
            gnUserPoint up = new gnUserPoint();
            up.canva = this;
            up.type = type;
            up.forever = forever;
            up.lon = latlon[0];
            up.lat = latlon[1];
            up.text = text;
            userPoints.Add(up);
            reDraw();
        }

        public void DeleteAllUserPoints()
        {
            userPoints.Clear();
            reDraw();
        }

        public void ShowCheckPoints(fmCheckPointFeature feature)
        {
            // Each call adds another set; RemoveCheckPoints clears them all.
            gnCheckPoints cp = new gnCheckPoints();
            cp.canva = this;
            cp.CPF = feature;
            foreach (fmCheckPointFeaturePoint p in feature.Points)
            {
                gnPoint gp = new gnPoint();
                gp.canva = this;
                gp.userobject = p.UserPoint;
                cp.UserObjects.Add(gp);
            }
            checkPoints.Add(cp);
            reDraw();
        }

        public void RemoveCheckPoints()
        {
            checkPoints.Clear();
            reDraw();
        }

        public void AddTaskWay(fmTaskWay way)
        {
            gnTaskWay tw = new gnTaskWay();
            tw.canva = this;
            tw.TW = way;
            taskWays.Add(tw);
            reDraw();
        }

        public void RemoveTaskWay()
        {
            taskWays.Clear();
            reDraw();
        }

        public void AddBusRoute(fmRouteClass route)
        {
            busRoutes.Add(route);
            reDraw();
        }

        public void RemoveBusRoute()
        {
            busRoutes.Clear();
            reDraw();
        }

        public void ShowCamsObjects(List<fmCamGroup> groups)
        {
            // Keeps the caller's list object, so later changes to that list show on the next
            // paint.
            cams = groups;
            reDraw();
        }

        /// <summary>
        /// A click on drawn cameras hands the cameras under the cursor to the host.
        /// </summary>
        void CamsMouseUp(object sender, MouseEventArgs e)
        {
            if (OverlayCamPoint == null || e.Button != MouseButtons.Left) return;
            List<fmCam> hit = new List<fmCam>();
            foreach (fmCamGroup group in cams)
                foreach (fmCam cam in group.cams)
                {
                    if (!cam.showOnMap || !isInScreen(cam.lon, cam.lat)) continue;
                    Point p = goOverlayConvertPoint(cam.lon, cam.lat);
                    // A hit lies within 6 px of the camera's screen point on both axes, a 13 px
                    // square.
                    if (Math.Abs(p.X - e.X) <= 6 && Math.Abs(p.Y - e.Y) <= 6) hit.Add(cam);
                }
            if (hit.Count > 0) OverlayCamPoint(e.X, e.Y, hit);
        }

        public void RemoveAllCamsObjects()
        {
            // A new list is assigned instead of calling Clear, so the list handed to
            // ShowCamsObjects is left untouched.
            cams = new List<fmCamGroup>();
            reDraw();
        }

        /// <summary>
        /// No TelriNix event is drawn on this canvas (the map windows only refresh for them), so
        /// there is nothing to take off; the map is redrawn.
        /// </summary>
        public void RemoveAllTelriNixEvents()
        {
            reDraw();
        }

        #endregion

        #region zones and traces

        gnBaseObject vertex(double lon, double lat)
        {
            gnBaseObject p = new gnBaseObject();
            p.canva = this;
            p.Lon = lon;
            p.Lat = lat;
            // Map coordinates start equal to the geographic ones; addDistancePoint overwrites
            // them.
            p.inMapCoord_X = lon;
            p.inMapCoord_Y = lat;
            return p;
        }

        /// <summary>
        /// Adds the zone open (drawn as a line); CloseAlarmZone closes and fills it.
        /// </summary>
        public void AddAlarmZone(fmAlarmFeature feature)
        {
            // Removing first means that adding a uid again replaces its zone.
            alarmZones.RemoveAlarmZone(feature.Uid);
            gnAlarmZone az = new gnAlarmZone();
            az.canva = this;
            az.ID = feature.Uid;
            az.AlarmInfo = feature;
            az.name = feature.Name;
            foreach (fmAlarmFeaturePoint p in feature.Points) az.points.Add(vertex(p.Lon, p.Lat));
            alarmZones.AlarmZones.Add(az);
            reDraw();
        }

        public void CloseAlarmZone(long uid)
        {
            // CurrentAZ is read only after FindAlarmZone reports the uid found; an unknown uid
            // changes nothing.
            if (alarmZones.FindAlarmZone(uid)) alarmZones.CurrentAZ.complete = true;
            reDraw();
        }

        public void DeleteAlarmZone(long uid)
        {
            alarmZones.RemoveAlarmZone(uid);
            reDraw();
        }

        public List<long> GetAlarmZones(fmAlarmFeatureEnum flag)
        {
            List<long> ids = new List<long>();
            // Returns only the zones whose feature type equals flag.
            foreach (gnAlarmZone az in alarmZones.AlarmZones)
                if (az.AlarmInfo.FeatureType == flag) ids.Add(az.ID);
            return ids;
        }

        public void AddAgroZone(fmAgroZone zone)
        {
            // Removing first means that adding a uid again replaces its zone.
            agroZones.RemoveAgroZone(zone.Uid);
            gnAgroZone az = new gnAgroZone();
            az.canva = this;
            az.ID = zone.Uid;
            az.AgroInfo = zone;
            az.name = zone.Name;
            foreach (fmAgroZonePoint p in zone.Points) az.points.Add(vertex(p.Lon, p.Lat));
            agroZones.AgroZones.Add(az);
            reDraw();
        }

        public void CloseAgroZone(long uid)
        {
            // CurrentAZ is read only after FindAgroZone reports the uid found.
            if (agroZones.FindAgroZone(uid)) agroZones.CurrentAZ.complete = true;
            reDraw();
        }

        public void DeleteAgroZone(long uid)
        {
            agroZones.RemoveAgroZone(uid);
            reDraw();
        }

        public void AddTrace(fmAlarmFeature feature)
        {
            // Removing first means that adding a uid again replaces its trace.
            traces.RemoveTrace(feature.Uid);
            gnTrace t = new gnTrace(this);
            t.ID = feature.Uid;
            t.TraceInfo = feature;
            t.name = feature.Name;
            foreach (fmAlarmFeaturePoint p in feature.Points) t.points.Add(vertex(p.Lon, p.Lat));
            traces.Traces.Add(t);
            reDraw();
        }

        public void DeleteTrace(long uid)
        {
            traces.RemoveTrace(uid);
            reDraw();
        }

        public List<long> GetTraces()
        {
            List<long> ids = new List<long>();
            foreach (gnTrace t in traces.Traces) ids.Add(t.ID);
            return ids;
        }

        #endregion

        #region distance measure

        /// <summary>
        /// p holds longitude and latitude of the new point, pScreen its map coordinates; dist is
        /// the path length up to it in metres, which gnMeasure prints from the packet's altitude.
        /// </summary>
        public void addDistancePoint(double[] p, double[] pScreen, double dist)
        {
            gnBaseObject bo = vertex(p[0], p[1]);
            // The geographic values set by vertex are replaced by the given map coordinates.
            bo.inMapCoord_X = pScreen[0];
            bo.inMapCoord_Y = pScreen[1];
            bo.Paket = new Terminal_Paket();
            bo.Paket.GPSData = new GPS_Data();
            bo.Paket.GPSData.Altitude = dist;
            measure.points.Add(bo);
            reDraw();
        }

        public void DeleteDistancePoint()
        {
            // Removes only the last point, and does nothing when there are no points.
            if (measure.points.Count > 0) measure.points.RemoveAt(measure.points.Count - 1);
            reDraw();
        }

        public void DeleteDistance()
        {
            measure.points.Clear();
            reDraw();
        }

        #endregion
    }
}
