extern alias client;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FM_Library;
using MySql.Data.MySqlClient;
using Xunit;
using client::ZenlaTor;

// 005_ZenlaTor: the client's own start path (MainForm.ConnectToServer) against a server started as
// ZenlaTorServer starts it. The server runs in its own application domain, because the client
// unregisters every remoting channel of its domain when it disconnects. Needs MariaDB
// (.ci/mariadb-setup) and a display (xvfb-run).
[Collection("Database")]
public class ClientTests
{
    const string Db = "fm_client_test";
    const int Port = 15190;

    /// <summary>
    /// Starts fmServer in the domain it is created in; the test talks to it only to start and stop it.
    /// </summary>
    public class ServerHost : MarshalByRefObject
    {
        fmServer server;

        public string Start(string dir)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            Sql("SERVER=127.0.0.1;UID=fm;PASSWORD=fm;Port=3306;CharSet=utf8", "drop database if exists " + Db + "; create database " + Db + " character set utf8");
            string cfg = Path.Combine(dir, "server.cfg");
            File.WriteAllText(cfg, "db_server=127.0.0.1\ndb_port=3306\ndata_base=" + Db + "\ndb_user=fm\ndb_pass=fm\n" +
                "tcp_clients_port=" + Port + "\nhttp_clients_port=" + (Port + 1) + "\nfort_port=" + (Port + 2) + "\nmorion_port=" + (Port + 3) + "\npoll_timeout=1\n");
            server = new fmServer();
            server.Config.loadConfig(cfg);
            string res = server.startServer(true);
            if (res != null) return res;
            // An operator whose group may read object group 1, and one object in that group.
            Sql(fmServer.getConnectionString(), "insert into fm_objectgroup (name, description) values (@p0, '')", "Грузовики");
            Sql(fmServer.getConnectionString(), "insert into fm_usergroup (name, description, permission, maxusercount, company) values (@p0, '', @p1, 10, '')", "Диспетчеры", 0x0F0F0F);
            Sql(fmServer.getConnectionString(), "insert into fm_usergroup_permiss (objgroupid, usergroupid) values (1, 1)");
            Sql(fmServer.getConnectionString(), "insert into fm_user (login, password, description, groupid, blocked, create_time) values (@p0, @p1, '', 1, 0, now())", "op", "pw");
            // A fuel level on analog 1 (volts -> litres) that alarms between 20 and 30 litres.
            fmFuelSensor fuel = new fmFuelSensor { Name = "Бак", SensorId = 1 };
            foreach (double[] p in new[] { new[] { 0.0, 0.0 }, new[] { 1.0, 10 }, new[] { 2.0, 25 }, new[] { 3.0, 45 }, new[] { 4.0, 70 }, new[] { 5.0, 100 } })
                fuel.Calibration.Add(p[0], p[1]);
            fuel.Priority.addPriority(fmPriorityEnum.P_Serious, 30, 20, "Мало топлива");
            fmObject truck = new fmIntelliTracX8 { Name = "КАМАЗ 101", IMEI = "1000000701", GroupId = 1, Sensors = new System.Collections.Generic.List<fmSensor> { fuel } };
            res = truck.saveObject();
            if (res != null) return res;
            // A forbidden zone around 55.760 N 37.600 E for it.
            fmAlarmFeature zone = new fmAlarmFeature { Name = "Запретная зона", FeatureType = fmAlarmFeatureEnum.AF_ForbiddenZone, Priority = fmPriorityEnum.P_Critical, Active = true };
            foreach (double[] p in new[] { new[] { -1.0, -1.0 }, new[] { -1.0, 1.0 }, new[] { 1.0, 1.0 }, new[] { 1.0, -1.0 } })
                zone.Points.Add(new fmAlarmFeaturePoint { Lat = 55.760 + p[0] * 0.002, Lon = 37.600 + p[1] * 0.002 });
            zone.ObjectsId.Add(truck.Uid);
            res = zone.saveFeature();
            if (res != null) return res;
            // The server caches groups and objects when it starts: the test starts it again, in a
            // fresh domain (the service name stays registered in this one), to take them in.
            server.stopServer();
            return null;
        }

        public string Restart(string dir)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            server = new fmServer();
            server.Config.loadConfig(Path.Combine(dir, "server.cfg"));
            return server.startServer(false);
        }

        public void Stop()
        {
            try { server.stopServer(); } catch { }
        }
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

    /// <summary>
    /// Makes the schema and the test's data in one domain, then starts the server in a fresh one
    /// (returned in domain, to be unloaded by the caller).
    /// </summary>
    static ServerHost StartServer(string dir, out AppDomain domain)
    {
        domain = AppDomain.CreateDomain("schema", null, AppDomain.CurrentDomain.SetupInformation);
        ServerHost host = (ServerHost)domain.CreateInstanceAndUnwrap(typeof(ServerHost).Assembly.FullName, typeof(ServerHost).FullName);
        string res = host.Start(dir);
        AppDomain.Unload(domain);
        Assert.Null(res);
        domain = AppDomain.CreateDomain("server", null, AppDomain.CurrentDomain.SetupInformation);
        host = (ServerHost)domain.CreateInstanceAndUnwrap(typeof(ServerHost).Assembly.FullName, typeof(ServerHost).FullName);
        res = host.Restart(dir);
        if (res != null)
        {
            host.Stop();
            AppDomain.Unload(domain);
        }
        Assert.Null(res);
        return host;
    }

    static T Field<T>(MainForm form, string name)
    {
        return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
    }

    [Fact]
    public void ConnectsFillsTreeAndDisconnects()
    {
        string dir = Path.Combine(Path.GetTempPath(), "cl_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        AppDomain domain;
        ServerHost host = StartServer(dir, out domain);
        MainForm form = null;
        try
        {

            // autorun: no login dialog; the user comes from the command line.
            form = new MainForm(new[] { "autorun", "login=op", "password=pw" });
            form.MainConfig = new OptionsClass();
            form.MainConfig.TCP.Port = Port;
            form.MainConfig.TCP.CheckUpdate = false;
            Call(form, "ConnectToServer", false);

            Assert.True(form.IsConnected);
            Assert.Equal("Соединено с сервером.", Field<ToolStripStatusLabel>(form, "ConnectionStatusLabel").Text);
            TreeNode group = Assert.Single(form.ObjectsTreeView.Nodes.Cast<TreeNode>());
            Assert.Equal("КАМАЗ 101", Assert.Single(group.Nodes.Cast<TreeNode>()).Text);

            Call(form, "Disconnect", true);
            Assert.False(form.IsConnected);
            Assert.Equal("Нет соединения с сервером.", Field<ToolStripStatusLabel>(form, "ConnectionStatusLabel").Text);
            Assert.Empty(form.ObjectsTreeView.Nodes);
        }
        finally
        {
            if (form != null) form.Dispose();
            host.Stop();
            AppDomain.Unload(domain);
            try { Directory.Delete(dir, true); } catch { }
        }
    }

    /// <summary>
    /// C2: packets of the object are stored as the listener stores them; MainForm's refresh (the
    /// work of its refresh timer: TestMethod, then RefreshObjectsInfo2) moves the object to its
    /// last position, fills the info grid of the selected object and lists the zone alarm and the
    /// fuel sensor alarm, each with its end once it is over.
    /// </summary>
    [Fact]
    public void RefreshShowsLastPositionAndZoneAlarm()
    {
        string dir = Path.Combine(Path.GetTempPath(), "cl_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        AppDomain domain;
        ServerHost host = StartServer(dir, out domain);
        MainForm form = null;
        try
        {
            form = new MainForm(new[] { "autorun", "login=op", "password=pw" });
            form.MainConfig = new OptionsClass();
            form.MainConfig.TCP.Port = Port;
            form.MainConfig.TCP.CheckUpdate = false;
            Call(form, "ConnectToServer", false);
            Assert.True(form.IsConnected);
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
        finally
        {
            // Disconnect stops the form's ping and refresh timers: left running they would clear the
            // shared password while the next test logs in.
            if (form != null)
            {
                Call(form, "Disconnect", true);
                form.Dispose();
            }
            host.Stop();
            AppDomain.Unload(domain);
            try { Directory.Delete(dir, true); } catch { }
        }
    }

    [Fact]
    public void WithNoServerTheWindowStaysDisconnected()
    {
        MainForm form = new MainForm(new[] { "autorun", "login=op", "password=pw" });
        try
        {
            form.MainConfig = new OptionsClass();
            form.MainConfig.TCP.Port = Port + 9;   // nothing listens there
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
