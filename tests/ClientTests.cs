extern alias client;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FM_Library;
using LanviNo;
using MySql.Data.MySqlClient;
using Xunit;
using client::ZenlaTor;

// ZenlaTor: the client's own start path (MainForm.ConnectToServer) against ZenlaTorServer.exe in its own
// process (ClientSession). Needs MariaDB (.ci/mariadb-setup), python3 and a display (xvfb-run).
[Collection("Database")]
public class ClientTests
{
    const string Db = "fm_client_test";

    /// <summary>
    /// A group with an ITx8 truck whose fuel level on analog 1 (volts -> litres) alarms between 20 and 30
    /// litres, and a forbidden zone around 55.760 N 37.600 E for it.
    /// </summary>
    static void Seed(fmServer srv, string login)
    {
        fmObjectGroup g = new fmObjectGroup("Грузовики", "");
        Assert.Null(srv.createObjectGroup(login, ref g));
        fmFuelSensor fuel = new fmFuelSensor { Name = "Бак", SensorId = 1 };
        foreach (double[] p in new[] { new[] { 0.0, 0.0 }, new[] { 1.0, 10 }, new[] { 2.0, 25 }, new[] { 3.0, 45 }, new[] { 4.0, 70 }, new[] { 5.0, 100 } })
            fuel.Calibration.Add(p[0], p[1]);
        fuel.Priority.addPriority(fmPriorityEnum.P_Serious, 30, 20, "Мало топлива");
        object truck = new fmIntelliTracX8 { Name = "КАМАЗ 101", IMEI = "1000000701", GroupId = g.Uid, Sensors = new System.Collections.Generic.List<fmSensor> { fuel } };
        Assert.Null(srv.createObject(login, ref truck, fmObjectClassEnum.OC_IntelliTracX8));
        fmAlarmFeature zone = new fmAlarmFeature { Name = "Запретная зона", FeatureType = fmAlarmFeatureEnum.AF_ForbiddenZone, Priority = fmPriorityEnum.P_Critical, Active = true };
        foreach (double[] p in new[] { new[] { -1.0, -1.0 }, new[] { -1.0, 1.0 }, new[] { 1.0, 1.0 }, new[] { 1.0, -1.0 } })
            zone.Points.Add(new fmAlarmFeaturePoint { Lat = 55.760 + p[0] * 0.002, Lon = 37.600 + p[1] * 0.002 });
        zone.ObjectsId.Add(((fmObject)truck).Uid);
        Assert.Null(srv.createAlarmFeature(login, ref zone));
    }

    static void Sql(string connString, string text, params object[] args)
    {
        using (MySqlConnection c = new MySqlConnection(connString))
        {
            c.Open();
            MySqlCommand cmd = new MySqlCommand(text, c);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            cmd.ExecuteNonQuery();
        }
    }

    static object Call(MainForm form, string method, params object[] args)
    {
        return typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
    }

    static T Field<T>(MainForm form, string name)
    {
        return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
    }

    [Fact]
    public void ConnectsFillsTreeAndDisconnects()
    {
        // autorun: no login dialog; the user comes from the command line.
        using (ClientSession s = new ClientSession(Db, Seed))
        {
            MainForm form = s.Form;
            Assert.True(form.IsConnected);
            Assert.Equal("Соединено с сервером.", Field<ToolStripStatusLabel>(form, "ConnectionStatusLabel").Text);
            TreeNode group = Assert.Single(form.ObjectsTreeView.Nodes.Cast<TreeNode>());
            Assert.Equal("КАМАЗ 101", Assert.Single(group.Nodes.Cast<TreeNode>()).Text);

            Call(form, "Disconnect", true);
            Assert.False(form.IsConnected);
            Assert.Equal("Нет соединения с сервером.", Field<ToolStripStatusLabel>(form, "ConnectionStatusLabel").Text);
            Assert.Empty(form.ObjectsTreeView.Nodes);
        }
    }

    /// <summary>
    /// Packets of the object are stored as the listener stores them; MainForm's refresh (the
    /// work of its refresh timer: TestMethod, then RefreshObjectsInfo2) moves the object to its
    /// last position, fills the info grid of the selected object and lists the zone alarm and the
    /// fuel sensor alarm, each with its end once it is over.
    /// </summary>
    [Fact]
    public void RefreshShowsLastPositionAndZoneAlarm()
    {
        using (ClientSession s = new ClientSession(Db, Seed))
        {
            MainForm form = s.Form;
            TreeNode node = form.ObjectsTreeView.Nodes[0].Nodes[0];
            form.ObjectsTreeView.SelectedNode = node;

            // Five fixes a minute apart going north along 37.6 E; the third is inside the zone, the
            // second and third are low on fuel.
            DateTime t0 = DateTime.UtcNow.AddMinutes(-5);
            t0 = t0.AddTicks(-(t0.Ticks % TimeSpan.TicksPerSecond));
            double[] lats = { 55.750, 55.755, 55.760, 55.765, 55.770 }, volts = { 4, 2, 2, 4, 4 };
            string cs = "SERVER=127.0.0.1;UID=fm;PASSWORD=fm;Port=3306;CharSet=utf8;DATABASE=" + Db;
            for (int i = 0; i < lats.Length; i++)
                Sql(cs, "insert into fm_pitx81000000701 (paket, eventtime, online) values (@p0, now(), 1)",
                    System.Text.Encoding.ASCII.GetBytes(string.Format(CultureInfo.InvariantCulture, "1000000701,{0:yyyyMMddHHmmss},37.600000,{1:0.000000},40,0,150,8,0,0,0,{2:0.00},2.00", t0.AddMinutes(i), lats[i], volts[i])));

            DataGridView events = Field<DataGridView>(form, "EventDataGridView");
            Func<string, DataGridViewRow> row = text => events.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.Cells["MessageColumn"].Value == text);
            Func<DataGridViewRow> alarmRow = () => row("Запретная зона"), fuelRow = () => row("Мало топлива");
            fmObject truck = (fmObject)node.Tag;
            for (int i = 0; i < 40 && (alarmRow() == null || alarmRow().Cells["ZEndColumn"].Value == null || fuelRow() == null || fuelRow().Cells["ZEndColumn"].Value == null || Math.Round(truck.Lat, 3) != 55.770); i++)
            {
                Thread.Sleep(500);
                object info = Call(form, "TestMethod", new System.Collections.Generic.List<string> { truck.IMEI });
                Call(form, "RefreshObjectsInfo2", info);
                truck = (fmObject)form.ObjectsTreeView.Nodes[0].Nodes[0].Tag;
            }

            Assert.Equal(55.770, Math.Round(truck.Lat, 3));
            Assert.Equal(37.600, Math.Round(truck.Lon, 3));
            DataGridView infoGrid = Field<DataGridView>(form, "ObjectsInfoGridView");
            Func<string, object> value = name => infoGrid.Rows.Cast<DataGridViewRow>().Where(r => (string)r.Cells[0].Value == name).Select(r => r.Cells[1].Value).FirstOrDefault();
            Assert.Equal("КАМАЗ 101", value("Имя"));
            Assert.Equal(t0.AddMinutes(4), ((DateTime)value("Последнее событие")).ToUniversalTime());
            DataGridViewRow alarm = alarmRow();
            Assert.NotNull(alarm);
            Assert.Equal("КАМАЗ 101", alarm.Cells["ObjectColumn"].Value);
            Assert.Equal("Критичное", alarm.Cells["PriorityColumn"].Value);
            Assert.Equal(t0.AddMinutes(2), ((DateTime)alarm.Cells["AEndColumn"].Value).ToUniversalTime());
            Assert.Equal(t0.AddMinutes(3), ((DateTime)alarm.Cells["ZEndColumn"].Value).ToUniversalTime());
            DataGridViewRow fuelAlarm = fuelRow();
            Assert.NotNull(fuelAlarm);
            Assert.Equal(t0.AddMinutes(1), ((DateTime)fuelAlarm.Cells["AEndColumn"].Value).ToUniversalTime());
            Assert.Equal(t0.AddMinutes(3), (fuelAlarm.Cells["ZEndColumn"].Value as DateTime?)?.ToUniversalTime());
        }
    }

    static void SeedLocator(fmServer srv, string login)
    {
        fmObjectGroup g = new fmObjectGroup("Пеленгаторы", "");
        Assert.Null(srv.createObjectGroup(login, ref g));
        object ap = new fmAutopeleng { Name = "Пеленг 1", IMEI = "1000000801", GroupId = g.Uid };
        Assert.Null(srv.createObject(login, ref ap, fmObjectClassEnum.OC_Autopeleng));
    }

    /// <summary>
    /// The refresh timer's work (RefreshObjectsInfo: the fetch on a worker thread, then
    /// RefreshObjectsInfo2) reads the open events of the event grid on the window's thread, where
    /// the grid is changed.
    /// </summary>
    [Fact]
    public void RefreshReadsTheEventGridOnTheWindowThread()
    {
        using (ClientSession s = new ClientSession(Db, Seed))
        {
            MainForm form = s.Form;
            DataGridView events = Field<DataGridView>(form, "EventDataGridView");
            // An event with no end yet: its empty end cell is asked of the grid when read.
            events.Rows[events.Rows.Add()].Cells["UidColumn"].Value = 1L;
            System.Collections.Generic.List<int> readers = new System.Collections.Generic.List<int>();
            events.CellValueNeeded += (o, e) => { lock (readers) readers.Add(Thread.CurrentThread.ManagedThreadId); };

            Call(form, "RefreshObjectsInfo");
            Assert.True(ClientSession.Pump(() => Field<bool>(form, "UpdateInfoFinished")));
            lock (readers)
                Assert.All(readers, id => Assert.Equal(Thread.CurrentThread.ManagedThreadId, id));
            Assert.NotEmpty(readers);
        }
    }

    /// <summary>
    /// The altitude problems report of a locator, written to CSV: the report works the window's
    /// controls and shows its progress window, so it runs on the window's thread (as under .NET, a
    /// control refuses its handle to other threads) and tells where the file is.
    /// </summary>
    [Fact]
    public void AltitudeProblemsReportRunsOnTheWindowThread()
    {
        using (ClientSession s = new ClientSession(Db, SeedLocator))
        {
            s.Click("altsProblemReportToolStripMenuItem");
            fmAltProblemsReportForm report = s.Child<fmAltProblemsReportForm>();
            ClientSession.Get<CheckBox>(report, "useTreeCheckBox").Checked = true;
            ClientSession.Get<CheckBox>(report, "useDistcheckBox").Checked = false;
            ClientSession.Get<CheckBox>(report, "csvcheckBox").Checked = true;
            ClientSession.Get<Button>(report, "checkbutton").PerformClick();
            System.ComponentModel.BackgroundWorker worker = ClientSession.Get<System.ComponentModel.BackgroundWorker>(report, "backgroundWorker1");
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                ClientSession.Get<Button>(report, "generateButton").PerformClick();
                Assert.True(ClientSession.Pump(() => !worker.IsBusy));
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = false;
                File.Delete(Path.Combine(Application.StartupPath, "alt.csv"));
            }
            Assert.StartsWith("Обработка завершена. Файл: ", Assert.Single(s.Messages));
        }
    }

    /// <summary>
    /// The altitude problems report of a locator in the report window, with tracks and graphs on
    /// and no map window open: the locator, ticked in the tree and also listed by its IMEI, gets
    /// one month row, and its run of altitudes gets its graph row without a track picture.
    /// </summary>
    [Fact]
    public void AltitudeProblemsReportTakesAnObjectOnceAndGraphsItWithoutAMap()
    {
        using (ClientSession s = new ClientSession(Db, SeedLocator))
        {
            fmObject locator = (fmObject)s.Form.ObjectsTreeView.Nodes[0].Nodes[0].Tag;
            // 30 fixes a minute apart, 15 at 100 m and 15 at 1000 m: every one is 450 m off the
            // average, so they make one run.
            DateTime t0 = DateTime.UtcNow.AddMinutes(-40);
            t0 = t0.AddTicks(-(t0.Ticks % TimeSpan.TicksPerSecond));
            LanviNo.LanviNo lv = new LanviNo.LanviNo();
            string cs = "SERVER=127.0.0.1;UID=fm;PASSWORD=fm;Port=3306;CharSet=utf8;DATABASE=" + Db;
            for (int i = 0; i < 30; i++)
            {
                Terminal_Paket p = new Terminal_Paket { ProtocolType = Protocol_Type.Fort_2x, PakType = PaketType.PT_current, TimeSource = Time_Source.TS_Terminal, Time = t0.AddMinutes(i) };
                p.GPSData = new GPS_Data { Latitude = 55.75, Longitude = 37.6, Altitude = i < 15 ? 100 : 1000, TrackedSatellites = 8, State = GPSstate.GPS_valid };
                byte[] stored;
                Assert.True(lv.TranZcoding(p, out stored));
                Sql(cs, "insert into fm_t" + locator.IMEI + " (eventtime, paket) values (@p0, @p1)", p.Time, stored);
            }
            s.Form.SinceDate.Value = s.Form.SinceTime.Value = t0.ToLocalTime().AddMinutes(-1);
            s.Form.ToDate.Value = s.Form.ToTime.Value = DateTime.Now;
            MainForm.companyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "company.name");
            MainForm.logoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.jpg");

            s.Click("altsProblemReportToolStripMenuItem");
            fmAltProblemsReportForm report = s.Child<fmAltProblemsReportForm>();
            ClientSession.Get<CheckBox>(report, "useTreeCheckBox").Checked = true;
            ClientSession.Get<Button>(report, "checkbutton").PerformClick();
            ClientSession.Get<CheckBox>(report, "useListcheckBox").Checked = true;
            ClientSession.Get<RichTextBox>(report, "imeisTichTextBox").Text = locator.IMEI;
            ClientSession.Get<CheckBox>(report, "useDistcheckBox").Checked = false;
            ClientSession.Get<CheckBox>(report, "trackCheckBox").Checked = true;
            System.ComponentModel.BackgroundWorker worker = ClientSession.Get<System.ComponentModel.BackgroundWorker>(report, "backgroundWorker1");
            ClientSession.Get<Button>(report, "generateButton").PerformClick();
            Assert.True(ClientSession.Pump(() => !worker.IsBusy));

            Assert.Empty(s.Messages);
            Assert.Single(ClientSession.Get<System.Data.DataTable>(report, "dataTable").Rows);
            System.Data.DataRow graph = Assert.Single(ClientSession.Get<System.Data.DataTable>(report, "graphTable").Rows.Cast<System.Data.DataRow>());
            Assert.Equal(DBNull.Value, graph["graphImgColumn"]);
            Assert.IsAssignableFrom<System.Drawing.Image>(graph["graphGraphicColumn"]);
        }
    }

    [Fact]
    public void WithNoServerTheWindowStaysDisconnected()
    {
        MainForm form = new MainForm(new[] { "autorun", "login=op", "password=pw" });
        try
        {
            form.MainConfig = new OptionsClass();
            form.MainConfig.TCP.Port = 15199;   // nothing listens there
            Call(form, "ConnectToServer", false);

            Assert.False(form.IsConnected);
            Assert.Equal(fmConnectionStatusEnum.CS_CanNotConnect, Field<fmConnectionStatusEnum>(form, "ConnectStatus"));
            Assert.Equal("Нет соединения с сервером.", Field<ToolStripStatusLabel>(form, "ConnectionStatusLabel").Text);
        }
        finally
        {
            form.Dispose();
        }
    }
}
