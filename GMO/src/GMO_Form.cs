using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using FM_Library;
using PopupControl;

namespace GMO
{
    /// <summary>
    /// Map window of the GMO engine. It owns the map state (GMO), paints the visible tiles of the
    /// base and overlay layers, then the objects layer, the ruler and the drawn panel, and turns
    /// mouse input into panning, zooming, hints and ruler points. The client derives its map
    /// window from this form and drives it through the public methods below.
    /// </summary>
    public class GMO_Form : Form
    {
        public delegate void OverlayZoomChangedDelegate(double scale);
        public delegate void OverlaySelectObjectDelegate(long ObjectId);
        public delegate string fillAlarmInfoTipDelegate(long ObjectId, fmTrackPoint Point);
        public delegate string getAddressDelegate(double lon, double lat);
        public delegate void fillTimeDelegate(DateTime time);
        public delegate DateTime getTimeDelegate();
        public delegate void PlayerGraphDelegate(long ObjectId);

        /// <summary>
        /// Text about the alarm of a track point, shown in the hint of a point whose status is not
        /// normal.
        /// </summary>
        public event fillAlarmInfoTipDelegate fillAlarmInfoTip;
        /// <summary>
        /// Address of a place, shown in the hint of an object.
        /// </summary>
        public event getAddressDelegate getAddressD;
        /// <summary>
        /// Raised with the scale (m/cm) after every zoom change.
        /// </summary>
        public event OverlayZoomChangedDelegate OverlayZoomChanged;
        /// <summary>
        /// Raised when the player picks an object, so the client can select it too.
        /// </summary>
        public event OverlaySelectObjectDelegate OverlaySelectObject;
        /// <summary>
        /// Raised with the first and last time of the track the player picks.
        /// </summary>
        public event fillTimeDelegate fillStartTime;
        public event fillTimeDelegate fillEndTime;
        /// <summary>
        /// The client's report start time; kept for the client, nothing in this map asks for it.
        /// </summary>
        public event getTimeDelegate getStartTime;
        /// <summary>
        /// Raised by the player's graph button, on and off.
        /// </summary>
        public event PlayerGraphDelegate PlayerGraphEnable;
        public event PlayerGraphDelegate PlayerGraphDisable;

        internal GMO gemoov;
        internal gnAlarmZones AlarmZones = new gnAlarmZones();
        internal gnAgroZones AgroZones = new gnAgroZones();
        internal gnTraces Traces = new gnTraces();
        /// <summary>
        /// Points picked by ShowPoint; null when none are shown, never an empty list.
        /// </summary>
        internal gnSelectedRoutePoints SelectedRoutePoints = null;
        /// <summary>
        /// True while the map is dragged with the left button.
        /// </summary>
        internal bool inMoving = false;
        internal GMO_Player player;

        private Point moveStart;
        private Point moveBase;
        private bool moved = false;
        private HintControl hint = null;
        private Popup hintHost = null;

        #region Player controls

        private System.ComponentModel.IContainer components = new System.ComponentModel.Container();
        internal Panel panel1;
        internal Button button1;
        internal Button button2;
        internal Button button3;
        internal Button button4;
        internal ComboBox comboBox1;
        internal ComboBox comboBox2;
        internal TrackBar trackBar1;
        internal CheckBox checkBox1;
        internal DataGridView dataGridView1;
        internal ColorDialog colorDialog1;
        internal ToolTip toolTip1;

        private void InitializePlayer()
        {
            panel1 = new Panel();
            button1 = new Button();
            button2 = new Button();
            button3 = new Button();
            button4 = new Button();
            comboBox1 = new ComboBox();
            comboBox2 = new ComboBox();
            trackBar1 = new TrackBar();
            checkBox1 = new CheckBox();
            dataGridView1 = new DataGridView();
            colorDialog1 = new ColorDialog();
            toolTip1 = new ToolTip(components);

            panel1.Dock = DockStyle.Bottom;
            panel1.Height = 34;
            panel1.Visible = false;

            button3.Location = new Point(3, 4);
            button3.Size = new Size(26, 26);
            button3.BackgroundImage = GMO_UI_res.play;
            button3.BackgroundImageLayout = ImageLayout.Stretch;
            toolTip1.SetToolTip(button3, "Воспроизведение / пауза");

            comboBox1.Location = new Point(33, 6);
            comboBox1.Size = new Size(150, 21);
            toolTip1.SetToolTip(comboBox1, "Объект");

            comboBox2.Location = new Point(187, 6);
            comboBox2.Size = new Size(55, 21);
            comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox2.Items.AddRange(new object[] { "x1", "x2", "x4", "x8", "x16", "x32" });
            toolTip1.SetToolTip(comboBox2, "Скорость воспроизведения");

            trackBar1.Location = new Point(246, 2);
            trackBar1.Size = new Size(200, 30);
            trackBar1.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            trackBar1.TickStyle = TickStyle.None;
            trackBar1.Minimum = 0;
            trackBar1.Maximum = 0;

            button4.Location = new Point(450, 4);
            button4.Size = new Size(26, 26);
            button4.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            toolTip1.SetToolTip(button4, "Цвет маршрута");

            button2.Location = new Point(480, 4);
            button2.Size = new Size(26, 26);
            button2.Text = "Г";
            button2.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            toolTip1.SetToolTip(button2, "График");

            checkBox1.Location = new Point(510, 8);
            checkBox1.Size = new Size(70, 20);
            checkBox1.Text = "Данные";
            checkBox1.Anchor = AnchorStyles.Right | AnchorStyles.Top;

            button1.Location = new Point(584, 4);
            button1.Size = new Size(26, 26);
            button1.Text = "X";
            button1.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            toolTip1.SetToolTip(button1, "Убрать маршрут с карты");

            panel1.Width = 614;
            panel1.Controls.Add(button3);
            panel1.Controls.Add(comboBox1);
            panel1.Controls.Add(comboBox2);
            panel1.Controls.Add(trackBar1);
            panel1.Controls.Add(button4);
            panel1.Controls.Add(button2);
            panel1.Controls.Add(checkBox1);
            panel1.Controls.Add(button1);

            // Rows: 0 date, 1 time, 2 speed, 3 GSM, 4 satellites, 5 distance; the player fills
            // column 1.
            dataGridView1.Visible = false;
            dataGridView1.Size = new Size(230, 160);
            dataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.ColumnHeadersVisible = false;
            dataGridView1.Columns.Add("name", "");
            dataGridView1.Columns.Add("value", "");
            dataGridView1.Columns[0].Width = 90;
            dataGridView1.Columns[1].Width = 136;
            foreach (string s in new string[] { "Дата", "Время", "Скорость", "GSM", "Спутники", "Пробег" })
                dataGridView1.Rows.Add(s, "");

            Controls.Add(dataGridView1);
            Controls.Add(panel1);
        }

        #endregion

        public GMO_Form()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            ClientSize = new Size(640, 480);
            InitializePlayer();
            gemoov = new GMO(this);
            gemoov.GMEL.downloader.reDraw += new GMELrefreshDelegate(downloader_reDraw);
            gemoov.GMOL.downloader.reDraw += new GMELrefreshDelegate(downloader_reDraw);
            player = new GMO_Player(this);
            dataGridView1.Location = new Point(ClientSize.Width - dataGridView1.Width - 4, 40);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            // The hint popup has no owner form, so it is disposed here.
            if (disposing && hintHost != null) hintHost.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// A finished download arrives on the downloader's thread; the repaint is handed to the
        /// window's thread.
        /// </summary>
        private void downloader_reDraw(GM_screen_unit su)
        {
            try
            {
                if (IsHandleCreated && !IsDisposed) BeginInvoke(new MethodInvoker(Invalidate));
            }
            catch (Exception e) { logg.errorr("downloader_reDraw", e); }
        }

        /// <summary>
        /// The map position and settings are saved for the next start.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            try
            {
                gemoov.settings.MapBasePoint = gemoov.ScreenBaseGeoPoint;
                gemoov.settings.SaveSettings(gemoov.ScreenBaseGeoPoint.Lon, gemoov.ScreenBaseGeoPoint.Lat);
            }
            catch (Exception ex) { logg.errorr("SaveSettings", ex); }
        }

        #region Map geometry

        public double XToGeo(int x)
        {
            return gemoov.GMEL.fromScreenX(x);
        }

        public double YToGeo(int y)
        {
            return gemoov.GMEL.fromScreenY(y);
        }

        /// <summary>
        /// True while either layer still has tiles to download.
        /// </summary>
        public bool NowDownloading
        {
            get { return gemoov.GMEL.downloader.NowDownloading || gemoov.GMOL.downloader.NowDownloading; }
        }

        /// <summary>
        /// Puts the given point in the middle of the window.
        /// </summary>
        public void setGeoCenter(double lon, double lat)
        {
            Point p = gemoov.GMEL.convertPoint(new GeoPoint(lon, lat));
            setScreenBase(new Point(p.X - ClientSize.Width / 2, p.Y - ClientSize.Height / 2));
        }

        /// <summary>
        /// Moves both tile layers so the window's top-left corner is at map pixel b.
        /// </summary>
        private void setScreenBase(Point b)
        {
            gemoov.GMEL.SetScreenBase(b);
            gemoov.GMOL.SetScreenBase(b);
            gemoov.ScreenBaseGeoPoint.setPoint(gemoov.GMEL.fromScreenX(0), gemoov.GMEL.fromScreenY(0));
            Invalidate();
        }

        /// <summary>
        /// Brings the objects layer and the ruler to the current screen origin and window size;
        /// the objects on screen are listed again only when either changed.
        /// </summary>
        internal void syncScreen()
        {
            FM_layer fml = gemoov.FML;
            Point b = gemoov.GMEL.ScreenBaseMapPoint;
            if (fml.ScreenBaseMapPoint != b || fml.MaxSizeMap != ClientSize)
            {
                fml.ScreenBaseMapPoint = b;
                fml.MaxSizeMap = ClientSize;
                fml.Proceed();
            }
            if (gemoov.ruller != null)
            {
                foreach (mapObject mo in gemoov.ruller.points)
                {
                    mo.Location.X = mo.absLocation.X - b.X;
                    mo.Location.Y = mo.absLocation.Y - b.Y;
                }
            }
        }

        /// <summary>
        /// Tiles that cover the window, for a layer whose top-left tile is baseTile and whose
        /// corner lies at from (0 or negative) in window pixels. Tiles outside the world at this
        /// zoom (2^(zoom-1) per side) are left out.
        /// </summary>
        internal static List<Point> visibleTiles(Point baseTile, Point from, Size window, int zoom)
        {
            List<Point> list = new List<Point>();
            int n = 1 << (zoom - 1);
            int nx = (window.Width - from.X + 255) / 256;
            int ny = (window.Height - from.Y + 255) / 256;
            for (int j = 0; j < ny; j++)
                for (int i = 0; i < nx; i++)
                {
                    int x = baseTile.X + i;
                    int y = baseTile.Y + j;
                    if (x < 0 || y < 0 || x >= n || y >= n) continue;
                    list.Add(new Point(x, y));
                }
            return list;
        }

        private void drawTiles(Graphics g, GM_screen_cache cache, List<Point> list, Point baseTile, Point from)
        {
            foreach (Point p in list)
            {
                GM_screen_unit su = cache[p];
                if (su == null) continue;
                try
                {
                    lock (su)
                    {
                        if (su.img != null)
                            g.DrawImage(su.img, from.X + (p.X - baseTile.X) * 256, from.Y + (p.Y - baseTile.Y) * 256, 256, 256);
                    }
                }
                catch (Exception e) { logg.errorr("drawTiles", e); }
            }
        }

        /// <summary>
        /// Draws the map: base tiles, overlay tiles, objects and ruler, then the panel if withUI.
        /// </summary>
        private void PaintMap(Graphics g, bool withUI)
        {
            g.Clear(Color.Gainsboro);
            syncScreen();
            GME_layer gmel = gemoov.GMEL;
            List<Point> list = visibleTiles(gmel.BaseMapPoint, gmel.fromPoint, ClientSize, gmel.currentZoom);
            gmel.FillCache(list);
            drawTiles(g, gmel.GM_ScreenCache, list, gmel.BaseMapPoint, gmel.fromPoint);

            GMO_layer gmol = gemoov.GMOL;
            if (gmol.CurrentMap != null)
            {
                list = visibleTiles(gmol.BaseMapPoint, gmol.fromPoint, ClientSize, gmol.currentZoom);
                gmol.FillCache(list);
                drawTiles(g, gmol.GM_ScreenCache, list, gmol.BaseMapPoint, gmol.fromPoint);
            }

            gemoov.FML.FMDraw(g, ClientRectangle, false);
            if (gemoov.ruller != null) gemoov.ruller.Show(g);
            if (withUI) gemoov.GMOUI.refresh(g);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                PaintMap(e.Graphics, true);
            }
            catch (Exception ex) { logg.errorr("OnPaint", ex); }
            base.OnPaint(e);
        }

        #endregion

        #region Mouse

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            gemoov.GMOUI.FMO_UI_MouseDown(this, e);
            moved = false;
            // A press on the zoom slider drags the slider, not the map.
            if (e.Button == MouseButtons.Left && !gemoov.GMOUI.isInUInav(e.X, e.Y))
            {
                inMoving = true;
                moveStart = e.Location;
                moveBase = gemoov.GMEL.ScreenBaseMapPoint;
                if (hintHost != null && hintHost.Visible) hintHost.Close();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (inMoving)
            {
                int dx = e.X - moveStart.X;
                int dy = e.Y - moveStart.Y;
                if (!moved && Math.Abs(dx) + Math.Abs(dy) < 3) return;
                moved = true;
                setScreenBase(new Point(moveBase.X - dx, moveBase.Y - dy));
                return;
            }
            gemoov.GMOUI.FMO_UI_MouseMove(this, e);
            ShowHint(e.Location);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            inMoving = false;
            gemoov.GMOUI.FMO_UI_MouseUp(this, e);
        }

        /// <summary>
        /// A click that was no drag goes to the panel; with the ruler on, a click elsewhere adds a
        /// ruler point (left) or removes the last one (right).
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (moved) return;
            gemoov.GMOUI.FMO_UI_MouseClick(this, e);
            if (gemoov.ruller == null || Cursor == Cursors.Hand || gemoov.GMOUI.isInUInav(e.X, e.Y)) return;
            if (e.Button == MouseButtons.Left) AddRullerPoint(e.Location);
            else if (e.Button == MouseButtons.Right && gemoov.ruller.points.Count > 0)
            {
                gemoov.ruller.points.RemoveAt(gemoov.ruller.points.Count - 1);
                Invalidate();
            }
        }

        /// <summary>
        /// Adds a ruler point at a window point; Dist is the distance in metres from the previous
        /// point.
        /// </summary>
        internal void AddRullerPoint(Point p)
        {
            if (gemoov.ruller == null) return;
            mapObject mo = new mapObject();
            mo.canva = this;
            mo.geoPoint = gemoov.GMEL.GeoFromScreen(p);
            mo.absLocation = gemoov.GMEL.convertPoint(mo.geoPoint);
            mo.Location = p;
            List<mapObject> pts = gemoov.ruller.points;
            if (pts.Count > 0)
            {
                GeoPoint last = pts[pts.Count - 1].geoPoint;
                mo.Dist = new CountDistanceClass().Distance(last.Lat, last.Lon, mo.geoPoint.Lat, mo.geoPoint.Lon, 0, 0);
            }
            pts.Add(mo);
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Delta > 0) gemoov.ChangeZoom(null, gemoov.settings.currentZoom + 1);
            else if (e.Delta < 0) gemoov.ChangeZoom(null, gemoov.settings.currentZoom - 1);
        }

        /// <summary>
        /// A double click zooms in one level on the clicked place.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button != MouseButtons.Left || gemoov.GMOUI.isInUInav(e.X, e.Y) || Cursor == Cursors.Hand) return;
            gemoov.ChangeZoom(gemoov.GMEL.GeoFromScreen(e.Location), gemoov.settings.currentZoom + 1);
        }

        /// <summary>
        /// Objects under a window point: cars, their track points (only of known cars) and the
        /// rest (user points, marked points, zones, traces). A user point under the pointer shows
        /// its radius, so a change of that flag repaints.
        /// </summary>
        internal int ObjectsAt(Point p, List<Car> cars, List<TrackPoint> tps, List<mapObject> objs)
        {
            bool redraw = false;
            foreach (mapObject mo in gemoov.FML.ObjSonScreen)
            {
                string t = mo.ToString();
                bool h = mo.isHover(p);
                if (t == "GMO.Car") { if (h) cars.Add((Car)mo); }
                else if (t == "GMO.TrackPoint") { if (h && ((TrackPoint)mo).car != null) tps.Add((TrackPoint)mo); }
                else
                {
                    if (t == "GMO.GMO_UserPoint" && ((GMO_UserPoint)mo).isHover != h)
                    {
                        ((GMO_UserPoint)mo).isHover = h;
                        redraw = true;
                    }
                    if (h) objs.Add(mo);
                }
            }
            foreach (gnAlarmZone z in AlarmZones.AlarmZones) if (z.isHover(p)) objs.Add(z);
            foreach (gnAgroZone z in AgroZones.AgroZones) if (z.isHover(p)) objs.Add(z);
            foreach (gnTrace t in Traces.Traces) if (t.isHover(p)) objs.Add(t);
            if (redraw) Invalidate();
            return cars.Count + tps.Count + objs.Count;
        }

        /// <summary>
        /// Shows the hint popup for what lies under the pointer, or starts hiding it.
        /// </summary>
        private void ShowHint(Point p)
        {
            try
            {
                List<Car> cars = new List<Car>();
                List<TrackPoint> tps = new List<TrackPoint>();
                List<mapObject> objs = new List<mapObject>();
                if (ObjectsAt(p, cars, tps, objs) == 0)
                {
                    if (hintHost != null && hintHost.Visible && !hint.mousein) hint.Hider500();
                    return;
                }
                if (hint == null)
                {
                    hint = new HintControl();
                    hintHost = new Popup(hint);
                    hint.host = hintHost;
                }
                hint.cars = cars;
                hint.Tpoints = tps;
                hint.objects = objs;
                hint.HintShow();
                if (!hintHost.Visible) hintHost.Show(this, new Point(p.X + 12, p.Y + 12));
            }
            catch (Exception e) { logg.errorr("ShowHint", e); }
        }

        internal string goAddress(double lon, double lat)
        {
            if (getAddressD == null) return "";
            try { return getAddressD(lon, lat); }
            catch (Exception e) { logg.errorr("getAddressD", e); return ""; }
        }

        internal string goAlarmInfo(long ObjectId, fmTrackPoint point)
        {
            if (fillAlarmInfoTip == null) return "";
            try { return fillAlarmInfoTip(ObjectId, point); }
            catch (Exception e) { logg.errorr("fillAlarmInfoTip", e); return ""; }
        }

        #endregion

        #region Calls from the map state and the player

        internal void Core_OnNeedInvalidation(Rectangle rect)
        {
            Invalidate(rect);
        }

        internal void goZoomChanged(double scale)
        {
            if (OverlayZoomChanged != null) OverlayZoomChanged(scale);
        }

        /// <summary>
        /// The player picked a car: the client selects it and gets the track's time span.
        /// </summary>
        internal void goPlayerObject(long uid)
        {
            if (OverlaySelectObject != null) OverlaySelectObject(uid);
            Car car = gemoov.FML.findCar(uid);
            if (car == null || car.TrackList.Count == 0) return;
            if (fillStartTime != null) fillStartTime(car.Time1);
            if (fillEndTime != null) fillEndTime(car.Time2);
        }

        /// <summary>
        /// The player moved the car's marker to track point index.
        /// </summary>
        internal void goPlayerMove(long uid, int index)
        {
            Invalidate();
        }

        internal void goPlayerRouteDel(long uid)
        {
            DeleteRoute(uid);
        }

        internal void goPlayerGraphEnable(long uid)
        {
            if (PlayerGraphEnable != null) PlayerGraphEnable(uid);
        }

        internal void goPlayerGraphDisable(long uid)
        {
            if (PlayerGraphDisable != null) PlayerGraphDisable(uid);
        }

        #endregion

        #region Client API

        /// <summary>
        /// Places or updates every object of every group.
        /// </summary>
        public void PaintObjects(fmObjectGroupsGroup Groups)
        {
            foreach (fmObjectGroup gr in Groups.Groups)
            {
                if (gr == null || gr.fmObjects == null) continue;
                foreach (fmObject o in gr.fmObjects) gemoov.FML.addCar(o);
            }
            Invalidate();
        }

        public void RemoveAllObjects()
        {
            foreach (Car car in gemoov.FML.Cars.ToArray())
                if (car.TrackList.Count > 0) player.RemoveCarTrack(car);
            gemoov.FML.removeAllCars();
            Invalidate();
        }

        /// <summary>
        /// Shows the track of an object already on the map (by PaintObjects) in the given colour
        /// and hands it to the player. An unknown uid is ignored. length is not used: the distance
        /// is summed from the points.
        /// </summary>
        public void ShowRoute(long uid, Color color, List<fmTrackPoint> points, double length)
        {
            Car car = gemoov.FML.findCar(uid);
            if (car == null)
            {
                logg.log("ShowRoute: no object " + uid);
                return;
            }
            car.TrackList.Clear();
            car.Aend = null;
            car.Zend = null;
            car.TotalDistance = 0;
            car.CurrentPoint = 0;
            car.RouteColor = color;
            foreach (fmTrackPoint p in points)
            {
                TrackPoint tp = new TrackPoint(p, gemoov.Scrutiny);
                tp.canva = this;
                car.AddTrackPoint(tp);
            }
            if (car.TrackList.Count > 0)
            {
                car.obj.TimeStart = car.Time1;
                car.obj.TimeEnd = car.Time2;
            }
            gemoov.FML.Converts();
            if (car.TrackList.Count > 0) player.AddCarTrack(car);
            else player.RemoveCarTrack(car);
            Invalidate();
        }

        public void DeleteRoute(long uid)
        {
            Car car = gemoov.FML.findCar(uid);
            if (car == null) return;
            player.RemoveCarTrack(car);
            car.TrackList.Clear();
            car.Aend = null;
            car.Zend = null;
            car.TotalDistance = 0;
            car.CurrentPoint = 0;
            gemoov.FML.Proceed();
            Invalidate();
        }

        /// <summary>
        /// Shows user objects; objects without points are skipped.
        /// </summary>
        public void ShowUserObjects(List<UserObjectClass> userObjects)
        {
            foreach (UserObjectClass uo in userObjects)
            {
                if (uo.Points.Count == 0) continue;
                GMO_UserPoint up = gemoov.FML.add_UserPoint(uo);
                up.canva = this;
            }
            Invalidate();
        }

        public void RemoveAllUserObjects()
        {
            gemoov.FML.UserPoints.Clear();
            gemoov.FML.Proceed();
            Invalidate();
        }

        /// <summary>
        /// Shows an alarm zone as an open outline; CloseAlarmZone closes and fills it. A zone with
        /// the same uid is replaced.
        /// </summary>
        public void AddAlarmZone(fmAlarmFeature feat)
        {
            AlarmZones.RemoveAlarmZone(feat.Uid);
            gnAlarmZone z = new gnAlarmZone();
            z.ID = feat.Uid;
            z.name = feat.Name;
            z.AlarmInfo = feat;
            z.canva = this;
            foreach (var fp in feat.Points)
            {
                mapObject mo = new mapObject();
                mo.geoPoint = new GeoPoint(fp.Lon, fp.Lat);
                mo.Text = fp.Name;
                mo.canva = this;
                z.points.Add(mo);
            }
            AlarmZones.AlarmZones.Add(z);
            gemoov.FML.Converts();
            Invalidate();
        }

        public void CloseAlarmZone(long uid)
        {
            if (AlarmZones.FindAlarmZone(uid)) AlarmZones.CurrentAZ.complete = true;
            Invalidate();
        }

        public void DeleteAlarmZone(long uid)
        {
            AlarmZones.RemoveAlarmZone(uid);
            Invalidate();
        }

        public void AddAgroZone(fmAgroZone feat)
        {
            AgroZones.RemoveAgroZone(feat.Uid);
            gnAgroZone z = new gnAgroZone();
            z.ID = feat.Uid;
            z.name = feat.Name;
            z.AgroInfo = feat;
            z.canva = this;
            foreach (var fp in feat.Points)
            {
                mapObject mo = new mapObject();
                mo.geoPoint = new GeoPoint(fp.Lon, fp.Lat);
                mo.canva = this;
                z.points.Add(mo);
            }
            AgroZones.AgroZones.Add(z);
            gemoov.FML.Converts();
            Invalidate();
        }

        public void CloseAgroZone(long uid)
        {
            if (AgroZones.FindAgroZone(uid)) AgroZones.CurrentAZ.complete = true;
            Invalidate();
        }

        public void DeleteAgroZone(long uid)
        {
            AgroZones.RemoveAgroZone(uid);
            Invalidate();
        }

        /// <summary>
        /// Shows a route control line (trace); a trace with the same uid is replaced.
        /// </summary>
        public void AddTrace(fmAlarmFeature feat)
        {
            Traces.RemoveTrace(feat.Uid);
            gnTrace t = new gnTrace();
            t.ID = feat.Uid;
            t.name = feat.Name;
            t.TraceInfo = feat;
            t.canva = this;
            foreach (var fp in feat.Points)
            {
                mapObject mo = new mapObject();
                mo.geoPoint = new GeoPoint(fp.Lon, fp.Lat);
                mo.Text = fp.Name;
                mo.canva = this;
                t.points.Add(mo);
            }
            Traces.Traces.Add(t);
            gemoov.FML.Converts();
            Invalidate();
        }

        public void DeleteTrace(long uid)
        {
            Traces.RemoveTrace(uid);
            Invalidate();
        }

        /// <summary>
        /// Ids of the alarm zones shown whose feature type is Flag.
        /// </summary>
        public List<long> GetAlarmZones(fmAlarmFeatureEnum Flag)
        {
            List<long> res = new List<long>();
            foreach (gnAlarmZone z in AlarmZones.AlarmZones)
                if (z.AlarmInfo != null && z.AlarmInfo.FeatureType == Flag) res.Add(z.ID);
            return res;
        }

        public List<long> GetTraces()
        {
            List<long> res = new List<long>();
            foreach (gnTrace t in Traces.Traces) res.Add(t.ID);
            return res;
        }

        /// <summary>
        /// Marks the given track points of an object as the selected route; an empty list clears
        /// the selection. gisPoints is not used by this map.
        /// </summary>
        public void ShowPoint(long uid, fmTrackPoint[] points, double[,] gisPoints)
        {
            if (points == null || points.Length == 0)
            {
                SelectedRoutePoints = null;
                Invalidate();
                return;
            }
            Car car = gemoov.FML.findCar(uid);
            gnSelectedRoutePoints sel = new gnSelectedRoutePoints();
            TrackPoint last = null;
            foreach (fmTrackPoint p in points)
            {
                TrackPoint tp = new TrackPoint(p, gemoov.Scrutiny);
                tp.canva = this;
                tp.car = car;
                tp.fromTrackPoint = last;
                last = tp;
                sel.points.Add(tp);
            }
            SelectedRoutePoints = sel;
            gemoov.FML.Converts();
            Invalidate();
        }

        /// <summary>
        /// Marks a place (xy = lon, lat) with a caption. A point that is not forever replaces the
        /// previous such point.
        /// </summary>
        public void ShowAlarmPoint(bool forever, double[] xy, string text)
        {
            if (!forever) gemoov.FML.AlarmPoints.RemoveAll(delegate(gnUserPoint up) { return !up.forever; });
            gnUserPoint p = new gnUserPoint();
            p.geo = new GeoPoint(xy[0], xy[1]);
            p.geoPoint = p.geo;
            p.text = text;
            p.forever = forever;
            p.canva = this;
            p.size = new Size(16, 16);
            gemoov.FML.AlarmPoints.Add(p);
            gemoov.FML.Converts();
            Invalidate();
        }

        /// <summary>
        /// Saves the visible map with its objects, without the panel, to fileName; the format
        /// follows the extension (jpg, bmp, gif, otherwise png).
        /// </summary>
        public bool GetMapPrintImage(string fileName)
        {
            using (Bitmap bmp = new Bitmap(ClientSize.Width, ClientSize.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    PaintMap(g, false);
                }
                string ext = System.IO.Path.GetExtension(fileName).ToLowerInvariant();
                ImageFormat f = ImageFormat.Png;
                if (ext == ".jpg" || ext == ".jpeg") f = ImageFormat.Jpeg;
                else if (ext == ".bmp") f = ImageFormat.Bmp;
                else if (ext == ".gif") f = ImageFormat.Gif;
                bmp.Save(fileName, f);
            }
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Track points picked by ShowPoint, in order; each links to the one before it.
    /// </summary>
    class gnSelectedRoutePoints
    {
        internal List<TrackPoint> points = new List<TrackPoint>();
    }
}
