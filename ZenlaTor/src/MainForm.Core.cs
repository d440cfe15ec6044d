using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using System.Windows.Forms;

using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// MainForm's constructor, its state and the helpers the rest of MainForm and the other forms
    /// call (connection status, time range, alarms refresh, map painting, tool tips).
    /// </summary>
    public partial class MainForm : Form
    {
        // --- options and session
        public OptionsClass MainConfig;
        public static fmUser CurrentUser;
        public UserLoginInfoClass UserLoginInfo;
        public bool IsConnected = false;
        private fmConnectionStatusEnum ConnectStatus = fmConnectionStatusEnum.CS_CanNotConnect;
        private TcpClientChannel tcp_channel;
        private HttpClientChannel http_channel;

        // --- start flags (command line)
        public static bool isCerber = false;
        public static bool autoRun = false;
        public static bool isSVAN = false;

        // --- data loaded from the server
        private List<fmAlarms> AllAlarms = new List<fmAlarms>();
        private List<fmAlarmFeature> AllFeatures = new List<fmAlarmFeature>();
        private List<fmTaskWayTrimInfo> AllTaskWays = new List<fmTaskWayTrimInfo>();
        private List<fmMultipleZone> AllMultZones = new List<fmMultipleZone>();
        private List<fmCheckPointFeature> AllCheckPoints = new List<fmCheckPointFeature>();
        private List<fmObjectDivision> allDivisions = new List<fmObjectDivision>();
        public List<UserObjectClass> UserObjectsList = new List<UserObjectClass>();
        private Dictionary<long, string> routesInfo = new Dictionary<long, string>();
        private Hashtable cerberOperators;
        private fmAlarmFeature operatorZone;
        /// <summary>
        /// Last fmGPSInfo per IMEI, as the refresh brings it.
        /// </summary>
        private Hashtable LastInfo = new Hashtable();

        /// <summary>
        /// Sound files named by the sensors' SoundPath are looked up in this folder.
        /// </summary>
        private string AlarmPath = Application.StartupPath + "\\Sounds\\";

        // --- windows and helpers
        private EventTabsClass FilterTabs = new EventTabsClass();
        private AlarmFloatWindowForm FloatForm;
        private fmServerMessageForm messageForm;
        private SoundInfoClass Sounds;
        internal searchFieldEnum searchField = searchFieldEnum.SF_ObjectName;

        // --- refresh and ping (report forms stop and restart r_Timer/r_thread around their queries)
        public System.Timers.Timer r_Timer;
        public Thread r_thread;
        private System.Timers.Timer ping_Timer;
        private Thread ping_thread;
        private System.Timers.Timer testReportTimer;
        private int fault_ping = 0;
        private DateTime last_req;
        private bool UpdateInfoFinished = true;
        private bool UpdateAlarmFinished = true;

        // --- TelriNix mode (telrinix.cfg)
        public static int telriNixHours = 24;
        public static bool telriNixUseCams = true;
        public static bool telriNixUseCards = true;
        public static bool telriNixUseObjects = true;
        public static bool showCardText = false;
        public static bool showCardWindow = false;
        private fmTelriNixObjectInfoForm telriNixInfo;
        private fmAllKUSPCardsForm kuspNewCardsForm;

        private static readonly object errorLogLock = new object();

        /// <summary>
        /// Start flags come from the command line: cerber, autorun, view and demo (with or without
        /// a leading '-' or '/'); autorun connects at start without the login dialog, with the user
        /// given as login=NAME and password=PASS.
        /// </summary>
        public MainForm(string[] args)
        {
            foreach (string arg in args)
            {
                string a = arg.TrimStart('-', '/');
                int eq = a.IndexOf('=');
                string key = (eq < 0 ? a : a.Substring(0, eq)).ToLower();
                string value = eq < 0 ? "" : a.Substring(eq + 1);
                switch (key)
                {
                    case "cerber": isCerber = true; break;
                    case "autorun": autoRun = true; break;
                    case "view": isView = true; break;
                    case "demo": demoMode = true; break;
                    case "login": Login = value; break;
                    case "password": Password = value; break;
                }
            }
            InitializeComponent();
        }

        public static void OnError(Exception e)
        {
            OnError(e, false);
        }

        /// <summary>
        /// Every error is appended to error.log next to the program; with showMessage it is also
        /// shown to the user.
        /// </summary>
        public static void OnError(Exception e, bool showMessage)
        {
            try
            {
                lock (errorLogLock)
                    File.AppendAllText(Application.StartupPath + "\\error.log", String.Format("[{0}] {1}\r\n", DateTime.Now, e));
            }
            catch { }
            if (showMessage)
            {
                string text = e.Message;
                if (e.InnerException != null) text += "\n" + e.InnerException.Message;
                MessageBox.Show(text, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The connect button and menu item: disconnect while connected, otherwise log in.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            if (IsConnected) Disconnect(true);
            else ConnectToServer(true);
        }

        /// <summary>
        /// Asks the server proxy for a ping before logging in: a server that answers at all is
        /// reachable (CS_AllOk); a failed call means CS_CanNotConnect.
        /// </summary>
        private void getConnectStatus()
        {
            try
            {
                client.ping(Login);
                ConnectStatus = fmConnectionStatusEnum.CS_AllOk;
            }
            catch (Exception ex)
            {
                ConnectStatus = fmConnectionStatusEnum.CS_CanNotConnect;
                OnError(ex, false);
            }
        }

        /// <summary>
        /// "CHANNEL host:port" of this client, sent to the server with connect: the server lets the
        /// same login in again only from the same host.
        /// </summary>
        private string getTCPInfo()
        {
            string host = "127.0.0.1";
            try
            {
                foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        host = address.ToString();
                        break;
                    }
                }
            }
            catch { }
            return String.Format("{0} {1}:{2}", MainConfig.TCP.ChanType, host, MainConfig.TCP.LocalPort);
        }

        /// <summary>
        /// The client parses numbers with a decimal comma and dates as dd.MM.yyyy (the server makes
        /// the same check). When the system settings read them otherwise, the process is switched
        /// to ru-RU.
        /// </summary>
        private void checkCurrentLocalization()
        {
            double dot = 0;
            DateTime dt;
            bool ok = double.TryParse("123,456", out dot) && dot == 123.456
                && DateTime.TryParse("20.06.2008 12:00:00", out dt) && dt.Day == 20 && dt.Month == 6 && dt.Year == 2008 && dt.Hour == 12;
            if (ok) return;
            CultureInfo ru = new CultureInfo("ru-RU");
            Thread.CurrentThread.CurrentCulture = ru;
            CultureInfo.DefaultThreadCurrentCulture = ru;
        }

        /// <summary>
        /// Start of the period set in the date and time pickers (local time).
        /// </summary>
        public DateTime getSinceTime()
        {
            return SinceDate.Value.Date + SinceTime.Value.TimeOfDay;
        }

        /// <summary>
        /// End of the period set in the date and time pickers (local time).
        /// </summary>
        public DateTime getToTime()
        {
            return ToDate.Value.Date + ToTime.Value.TimeOfDay;
        }

        /// <summary>
        /// Applies the alarms of one refresh: new ones go to AllAlarms, the current grid (with
        /// sound and the floating board) and every filter tab whose filter takes them; edited ones
        /// get their end time in every grid that shows them.
        /// </summary>
        public void refreshAlarms(List<fmAlarms> newAlarms, List<fmAlarms> editedAlarms)
        {
            if (InvokeRequired)
            {
                Invoke(new refreshAlarmsInDir(refreshAlarms), new object[] { newAlarms, editedAlarms });
                return;
            }
            try
            {
                if (newAlarms != null && newAlarms.Count > 0)
                {
                    AllAlarms.AddRange(newAlarms);
                    addAlarmsToGrid(EventDataGridView, newAlarms, true);
                    foreach (EventTabInfoClass tab in FilterTabs.Tabs)
                    {
                        List<fmAlarms> filtered = tab.Filter.filterEvents(newAlarms);
                        if (filtered == null || filtered.Count == 0) continue;
                        tab.alarms.AddRange(filtered);
                        addAlarmsToGrid(tab.Grid, filtered, false);
                    }
                }
                if (editedAlarms == null) return;
                foreach (fmAlarms alarm in editedAlarms)
                {
                    for (int i = 0; i < AllAlarms.Count; i++)
                    {
                        if (AllAlarms[i].Uid == alarm.Uid)
                        {
                            AllAlarms[i] = alarm;
                            break;
                        }
                    }
                    setAlarmEnd(EventDataGridView, UidColumn.Index, ZEndColumn.Index, alarm);
                    setAlarmEnd(EventCerberDataGridView, cerberUidColumn.Index, cerberZEndColumn.Index, alarm);
                    if (FloatForm != null)
                        setAlarmEnd(FloatForm.EventDataGridView, UidColumn.Index, ZEndColumn.Index, alarm);
                    foreach (EventTabInfoClass tab in FilterTabs.Tabs)
                        setAlarmEnd(tab.Grid, UidColumn.Index, ZEndColumn.Index, alarm);
                }
            }
            catch (Exception ex)
            {
                OnError(ex, false);
            }
        }

        private void setAlarmEnd(DataGridView grid, int uidColumn, int zEndColumn, fmAlarms alarm)
        {
            if (alarm.ZTime.Year <= 1) return;
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.Cells[uidColumn].Value is long && (long)row.Cells[uidColumn].Value == alarm.Uid)
                    row.Cells[zEndColumn].Value = alarm.ZTime.ToLocalTime();
            }
        }

        /// <summary>
        /// Double click on an event acknowledges it (Check cell "true", kept in CheckedAlarmsId on
        /// disconnect), stops the alarm sound and centres the open map on the event's object.
        /// </summary>
        private void EventDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridView grid = (DataGridView)sender;
                if (e.RowIndex < 0 || e.RowIndex >= grid.Rows.Count) return;
                DataGridViewRow row = grid.Rows[e.RowIndex];
                row.Cells[CheckColumn.Index].Value = "true";
                if (Sounds != null) Sounds.stopPlay();
                if (!(row.Cells[UidColumn.Index].Value is long)) return;
                long uid = (long)row.Cells[UidColumn.Index].Value;
                fmAlarms alarm = AllAlarms.Find(a => a.Uid == uid);
                if (alarm == null || AllGroups == null) return;
                fmObject obj = AllGroups.getObject(alarm.ObjectId);
                Form map = getCurrentMap();
                if (obj != null && map != null)
                    MapsPattern.SetMapCenter(map, obj.Lat, obj.Lon);
            }
            catch (Exception ex)
            {
                OnError(ex, false);
            }
        }

        /// <summary>
        /// Draws the objects (their ShowOnMap flag decides) on every open map window.
        /// </summary>
        private void PaintObjectsOnMap()
        {
            if (AllGroups == null) return;
            foreach (Form child in MdiChildren)
                MapsPattern.PaintObjects(child, AllGroups);
        }

        /// <summary>
        /// For every map that watches the object of a new point, draws the track from the time
        /// last drawn up to now and moves that time on.
        /// </summary>
        private void CheckObservableObjects(fmTrackPoint tp, string imei)
        {
            fmObject obj = AllGroups.getObject(imei);
            if (obj == null) return;
            foreach (Form child in MdiChildren)
            {
                Hashtable observed = null;
                if (child.GetType() == typeof(GMForm)) observed = ((GMForm)child).ObservableObjectsInfo;
                else if (child.GetType() == typeof(GMO_Form)) observed = ((GMO_Form)child).ObservableObjectsInfo;
                else if (child.GetType() == typeof(IngitForm)) observed = ((IngitForm)child).ObservableObjectsInfo;
                else if (child.GetType() == typeof(WinGISForm)) observed = ((WinGISForm)child).ObservableObjectsInfo;
                if (observed == null || !observed.ContainsKey(obj.Uid)) continue;
                ObservableClass info = (ObservableClass)observed[obj.Uid];
                List<fmTrackPoint> points = client.getObjectInfo(Login, imei, info.LastCoordTime);
                if (points == null || points.Count == 0)
                    points = new List<fmTrackPoint>(new fmTrackPoint[] { tp });
                else
                    info.LastCoordTime = points[points.Count - 1].time;
                MapsPattern.PaintTraceOnMap(child, points, obj, toolStripButton4.BackColor);
            }
        }

        /// <summary>
        /// Address of a point. With useServer the server's geocoder answers (its answer may hold
        /// "%ingit", to be filled by the second kind); without it the first open Ingit map finds
        /// the nearest address.
        /// </summary>
        public string GetCurrentAddress(double lat, double lon, bool useServer)
        {
            try
            {
                if (useServer)
                {
                    if (!CheckServerConnection()) return "";
                    return client.getAddress(Login, lat, lon);
                }
                foreach (Form child in MdiChildren)
                {
                    if (child.GetType() == typeof(IngitForm))
                        return ((IngitForm)child).MainMap.FindNearestAddress(lat, lon);
                }
            }
            catch (Exception ex)
            {
                OnError(ex, false);
            }
            return "";
        }

        /// <summary>
        /// Track of obj between from and to (UTC) on the active map window (or the first map).
        /// </summary>
        public void buildTrace(fmObject obj, DateTime from, DateTime to, Color color)
        {
            Form map = ActiveMdiChild;
            if (map == null || !(map.GetType() == typeof(GMForm) || map.GetType() == typeof(GMO_Form) || map.GetType() == typeof(WinGISForm) || map.GetType() == typeof(IngitForm)))
                map = getCurrentMap();
            buildTrace(map, obj, from, to, color);
        }

        public void buildTrace(Form map, fmObject obj, DateTime from, DateTime to, Color color)
        {
            if (map == null)
            {
                MessageBox.Show("Нет открытой карты", "Трек", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!CheckServerConnection()) return;
            try
            {
                List<fmTrackPoint> trace = client.getObjectInfo(Login, obj.IMEI, from, to, true);
                if (trace == null || trace.Count == 0)
                {
                    MessageBox.Show("Нет данных за выбранный период", "Трек", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                MapsPattern.PaintTraceOnMap(map, trace, obj, color);
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        /// <summary>
        /// Loads the user objects (with their icons) when the list is empty or reload is asked.
        /// </summary>
        public void checkUserObjectsList(bool reload)
        {
            if (!IsConnected || client == null) return;
            if (!reload && UserObjectsList != null && UserObjectsList.Count > 0) return;
            try
            {
                List<UserObjectClass> list;
                string err = client.getAllUserObjects(Login, out list, false);
                if (err != null)
                {
                    OnError(new Exception(err), false);
                    return;
                }
                foreach (UserObjectClass uo in list)
                    if (uo.iconNum >= 0 && uo.iconNum < ic_arr.Length) uo.Icon = ic_arr[uo.iconNum];
                UserObjectsList = list;
            }
            catch (Exception ex)
            {
                OnError(ex, false);
            }
        }

        /// <summary>
        /// Releases every map tool button, so the caller can check the one chosen.
        /// </summary>
        private void UnCheckAllButton()
        {
            NonetoolStripButton.Checked = false;
            PantoolStripButton.Checked = false;
            ZoomIntoolStripButton.Checked = false;
            ZoomOuttoolStripButton.Checked = false;
            AddrrtoolStripButton.Checked = false;
            telriNixZoomInButton.Checked = false;
            telriNixZoomOutButton.Checked = false;
        }

        private void PantoolStripButton_Click(object sender, EventArgs e)
        {
            UnCheckAllButton();
            PantoolStripButton.Checked = true;
            MapsPattern.Pan(this.ActiveMdiChild);
        }

        /// <summary>
        /// Sensor history of one object for the period in the pickers.
        /// </summary>
        private void ShowUnitsDataNew(fmObject obj)
        {
            if (!CheckServerConnection()) return;
            fnNewUnitsDataHistoryForm form = new fnNewUnitsDataHistoryForm(client, obj, this);
            form.MdiParent = this;
            form.Show();
        }

        /// <summary>
        /// Tool tip of an alarm point on the map: the events registered at that track point.
        /// </summary>
        public string fillAlarmInfoTip(long ObjectId, fmTrackPoint Point)
        {
            string text = "";
            try
            {
                fmObject obj = AllGroups.getObject(ObjectId);
                if (obj == null || Point == null || !IsConnected) return text;
                foreach (fmAlarms alarm in client.getAlarmsAtPoint(Login, Point.Uid, obj))
                    text += alarm.AlarmText + "\n";
            }
            catch (Exception ex)
            {
                OnError(ex, false);
            }
            return text;
        }

        /// <summary>
        /// Tool tip of a track point: object, time, speed and coordinates.
        /// </summary>
        public string fillCoordInfoTip(long ObjUid, fmTrackPoint point)
        {
            if (point == null) return "";
            string text = "";
            fmObject obj = AllGroups == null ? null : AllGroups.getObject(ObjUid);
            if (obj != null) text += "Объект: " + obj.Name + "\n";
            text += String.Format("Время: {0}\nСкорость: {1} км/ч\nШирота: {2:0.00000}°\nДолгота: {3:0.00000}°",
                point.time.ToLocalTime(), fmUtils.doubleToStr(point.speed), point.Lat, point.Lon);
            return text;
        }

        /// <summary>
        /// Tool tip of an object on the map: the same text as its node in the object tree.
        /// </summary>
        public string fillObjectInfoTip(fmObject obj)
        {
            return getObjectHintText(obj);
        }

        /// <summary>
        /// Object tree images: one per fmPriorityEnum value, coloured as the event priorities are
        /// (0 reserved and 6 no data / group in grey).
        /// </summary>
        private static Image[] statusImages()
        {
            Color[] colors = { Color.Gray, Color.Red, Color.Orange, Color.Yellow, Color.DodgerBlue, Color.Green, Color.Silver };
            Image[] images = new Image[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                Bitmap bmp = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(bmp))
                using (SolidBrush brush = new SolidBrush(colors[i]))
                {
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    g.FillEllipse(brush, 3, 3, 10, 10);
                    g.DrawEllipse(Pens.DimGray, 3, 3, 10, 10);
                }
                images[i] = bmp;
            }
            return images;
        }

        /// <summary>
        /// Client sink of the HTTP channel, after the formatter: reads each reply to its end into
        /// memory and closes it, so the connection goes back to the pool (mono frees it only then).
        /// </summary>
        private class ReplyReadSinkProvider : System.Runtime.Remoting.Channels.IClientChannelSinkProvider
        {
            public System.Runtime.Remoting.Channels.IClientChannelSinkProvider Next { get; set; }

            public System.Runtime.Remoting.Channels.IClientChannelSink CreateSink(System.Runtime.Remoting.Channels.IChannelSender channel, string url, object remoteChannelData)
            {
                return new ReplyReadSink(Next.CreateSink(channel, url, remoteChannelData));
            }
        }

        private class ReplyReadSink : System.Runtime.Remoting.Channels.BaseChannelSinkWithProperties, System.Runtime.Remoting.Channels.IClientChannelSink
        {
            private readonly System.Runtime.Remoting.Channels.IClientChannelSink next;

            public ReplyReadSink(System.Runtime.Remoting.Channels.IClientChannelSink next) { this.next = next; }

            public System.Runtime.Remoting.Channels.IClientChannelSink NextChannelSink { get { return next; } }

            public void ProcessMessage(System.Runtime.Remoting.Messaging.IMessage msg, System.Runtime.Remoting.Channels.ITransportHeaders requestHeaders, Stream requestStream,
                out System.Runtime.Remoting.Channels.ITransportHeaders responseHeaders, out Stream responseStream)
            {
                next.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out responseStream);
                MemoryStream reply = new MemoryStream();
                responseStream.CopyTo(reply);
                responseStream.Close();
                reply.Position = 0;
                responseStream = reply;
            }

            public void AsyncProcessRequest(System.Runtime.Remoting.Channels.IClientChannelSinkStack sinkStack, System.Runtime.Remoting.Messaging.IMessage msg, System.Runtime.Remoting.Channels.ITransportHeaders headers, Stream stream)
            {
                next.AsyncProcessRequest(sinkStack, msg, headers, stream);
            }

            public void AsyncProcessResponse(System.Runtime.Remoting.Channels.IClientResponseChannelSinkStack sinkStack, object state, System.Runtime.Remoting.Channels.ITransportHeaders headers, Stream stream)
            {
                sinkStack.AsyncProcessResponse(headers, stream);
            }

            public Stream GetRequestStream(System.Runtime.Remoting.Messaging.IMessage msg, System.Runtime.Remoting.Channels.ITransportHeaders headers)
            {
                return next.GetRequestStream(msg, headers);
            }
        }
    }
}
