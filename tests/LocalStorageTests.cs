using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FM_Library;
using LanviNo;
using MySql.Data.MySqlClient;
using Xunit;

// FM2LocalStorage: the client's local SQLite cache of an object's sensor history and fuelings,
// filled from a server started as ZenlaTorServer starts it (server.cfg, startServer) and reached
// over .NET Remoting as the client reaches it. Needs MariaDB (.ci/mariadb-setup).
[Collection("Database")]
public class LocalStorageTests
{
    const string Db = "fm_ls_test";
    const int Port = 15170;          // remoting TCP port of this test's server (HTTP: Port + 1)
    const string Imei = "355689010158431";

    // A Fort 1.x packet at time t (UTC), latitude 55 deg (45 + latMin4/10000) min, first analog input aa.aa
    // (layout as in stubs/terminal/fort1x.hex).
    static byte[] Fort1x(DateTime t, int latMin4, int analog)
    {
        string hex = string.Format("1D0355689010158431010055{0:000000}0037301234{1:dd}{1:MM}{1:yy}{1:HH}{1:mm}{1:ss}03500000000150080720" +
            "1F0005{2:0000}000000000000000104101250" + "00", 450000 + latMin4, t, analog);
        byte[] b = new byte[hex.Length / 2];
        for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
        return b;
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

    [Fact]
    public void FillsFromServerReadsHistoryAndFuelingsBackAndClears()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
        string dir = Path.Combine(Path.GetTempPath(), "ls_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        fmServer server = new fmServer();
        try
        {
            Sql("SERVER=127.0.0.1;UID=fm;PASSWORD=fm;Port=3306;CharSet=utf8", "drop database if exists " + Db + "; create database " + Db + " character set utf8");
            string cfg = Path.Combine(dir, "server.cfg");
            File.WriteAllText(cfg, "db_server=127.0.0.1\ndb_port=3306\ndata_base=" + Db + "\ndb_user=fm\ndb_pass=fm\n" +
                "tcp_clients_port=" + Port + "\nhttp_clients_port=" + (Port + 1) + "\nfort_port=" + (Port + 2) + "\nmorion_port=" + (Port + 3) + "\n");
            server.Config.loadConfig(cfg);
            Assert.Null(server.startServer(true));

            // An operator to log in with (nothing seeds the first user) and a truck with a fuel sensor.
            Sql(fmServer.getConnectionString(), "insert into fm_usergroup (name, description, permission, maxusercount, company) values (@p0, '', 0, 10, '')", "Диспетчеры");
            Sql(fmServer.getConnectionString(), "insert into fm_user (login, password, description, groupid, blocked, create_time) values (@p0, @p1, '', LAST_INSERT_ID(), 0, now())", "op", "pw");
            fmObject truck = new fmObject { Name = "КАМАЗ 101", IMEI = Imei, GroupId = 1 };
            fmFuelSensor tank = new fmFuelSensor { SensorId = 1, Name = "ДУТ бак" };
            for (int k = 0; k <= 4; k++) tank.Calibration.Add(k * 10, k * 100);
            truck.Sensors.Add(tank);
            Assert.Null(truck.saveObject());

            // 24 fixes two minutes apart, an hour ago: the tank reads 10.00 (100 l), then 30.00 (300 l).
            LanviNo.LanviNo parser = new LanviNo.LanviNo();
            DataTable track = new DataTable();
            track.Columns.Add("paket", typeof(byte[]));
            track.Columns.Add("lat", typeof(double));
            track.Columns.Add("lon", typeof(double));
            track.Columns.Add("eventtime", typeof(DateTime));
            track.Columns.Add("coordtype");
            DateTime t0 = DateTime.UtcNow.AddHours(-1);
            t0 = new DateTime(t0.Year, t0.Month, t0.Day, t0.Hour, t0.Minute, 0, DateTimeKind.Utc);
            if (t0.AddMinutes(-1).Date != t0.AddMinutes(50).Date) t0 = t0.Date.AddMinutes(-51); // the store reads one UTC day at a time
            for (int i = 0; i < 24; i++)
            {
                Terminal_Paket p;
                Assert.True(parser.Razbor(Fort1x(t0.AddMinutes(2 * i), 30000 + 100 * i, i < 12 ? 1000 : 3000), out p));
                byte[] stored;
                Assert.True(parser.TranZcoding(p, out stored));
                track.Rows.Add(stored, p.GPSData.Latitude, p.GPSData.Longitude, p.Time, "100");
            }
            Assert.Null(server.insertIntoFm_t(Imei, track));

            // The client's way in: a remoting proxy and connect.
            fmServer client = (fmServer)Activator.GetObject(typeof(fmServer), "tcp://127.0.0.1:" + Port + "/Server");
            string login = "op";
            Assert.Equal(fmConnectionStatusEnum.CS_AllOk, client.connect(ref login, "pw", "2.10;vendor", "TCP 127.0.0.1:" + Port));

            string db = Path.GetDirectoryName(typeof(FM2LocalStorage.FM2LocalStorage).Assembly.Location) + "\\fm2ls.db3";
            if (File.Exists(db)) File.Delete(db);
            FM2LocalStorage.FM2LocalStorage ls = new FM2LocalStorage.FM2LocalStorage(login, client);
            DateTime from = t0.AddMinutes(-1), to = t0.AddMinutes(50);

            // Sensor history: one row per fix, the raw input and the calibrated litres.
            DataTable hist = ls.getData(truck, from, to, new List<fmSensor> { tank }, true);
            Assert.NotNull(hist);
            Assert.Equal(24, hist.Rows.Count);
            Assert.Equal(t0.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss"), hist.Rows[0]["time2"]);
            Assert.Equal(100, double.Parse(hist.Rows[0][tank.Uid + "_"].ToString()), 1);
            Assert.Equal(300, double.Parse(hist.Rows[23][tank.Uid + "_"].ToString()), 1);
            Assert.Equal("55,8", hist.Rows[0]["lat"].ToString());

            // The refuelling between the 12th and 13th fix came back from the server's fueling report.
            DataTable fuelings = ls.getFuelingData(truck, from, to, tank);
            Assert.NotNull(fuelings);
            Assert.Single(fuelings.Rows);
            Assert.True(double.Parse(fuelings.Rows[0]["fuel"].ToString()) > 100, fuelings.Rows[0]["fuel"].ToString());

            // Clear: the object's rows are gone from the store, the fueling stays.
            ls.ClearData(truck);
            using (SQLiteConnection c = new SQLiteConnection("Data Source = " + db))
            {
                c.Open();
                Assert.Equal(0L, (long)new SQLiteCommand("select count(*) from fm_d" + Imei, c).ExecuteScalar());
                Assert.Equal(1L, (long)new SQLiteCommand("select count(*) from fueling", c).ExecuteScalar());
            }
            client.disconnect(login);
        }
        finally
        {
            try { server.stopServer(); } catch { }
            Thread.CurrentThread.CurrentCulture = culture;
            try { Directory.Delete(dir, true); } catch { }
        }
    }

    // Each object's table gets its own uid and time indexes (index names are database-wide).
    [Fact]
    public void EveryObjectTableGetsItsIndexes()
    {
        string db = Path.GetDirectoryName(typeof(FM2LocalStorage.FM2LocalStorage).Assembly.Location) + "\\fm2ls.db3";
        if (File.Exists(db)) File.Delete(db);
        FM2LocalStorage.FM2LocalStorage ls = new FM2LocalStorage.FM2LocalStorage("op", null);
        ls.CheckObj(new fmObject { IMEI = "111" });
        ls.CheckObj(new fmObject { IMEI = "222" });
        using (SQLiteConnection c = new SQLiteConnection("Data Source = " + db))
        {
            c.Open();
            foreach (string table in new[] { "fm_d111", "fm_d222" })
                Assert.Equal(2L, (long)new SQLiteCommand("select count(*) from sqlite_master where type='index' and tbl_name='" + table + "'", c).ExecuteScalar());
        }
    }

    // A server stand-in: the counts differ, the track is empty, and the fueling report holds every
    // event that overlaps the asked window.
    class FuelingServer : System.Runtime.Remoting.Proxies.RealProxy
    {
        public long Uid;
        public int Reports;
        public List<fmFuelingInfoClass> Events = new List<fmFuelingInfoClass>();
        public FuelingServer() : base(typeof(fmServer)) { }
        public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
        {
            var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)msg;
            object[] args = call.Args;
            object ret = call.MethodName == "getObjectPaketsNum" ? (object)1L : new List<fmTrackPoint>();
            if (call.MethodName == "getFuelingReport")
            {
                if (++Reports > 20) return new System.Runtime.Remoting.Messaging.ReturnMessage(new InvalidOperationException("endless reload"), call);
                DateTime from = (DateTime)args[2], to = (DateTime)args[3];
                fmFuelingDayReportClass rep = new fmFuelingDayReportClass();
                rep.Fuelings.AddRange(Events.FindAll(f => f.StopTime >= from && f.StartTime <= to));
                args[4] = new System.Collections.Hashtable { { Uid, rep } };
                ret = null;
            }
            return new System.Runtime.Remoting.Messaging.ReturnMessage(ret, args, args.Length, call.LogicalCallContext, call);
        }
    }

    // A fueling that crosses the reloaded day's start widens the report window once and is stored
    // once; another tank's fueling wholly on the day before, which the wider window brings, is not.
    [Fact]
    public void FuelingAcrossMidnightIsStoredOnce()
    {
        string db = Path.GetDirectoryName(typeof(FM2LocalStorage.FM2LocalStorage).Assembly.Location) + "\\fm2ls.db3";
        if (File.Exists(db)) File.Delete(db);
        DateTime day = DateTime.UtcNow.Date.AddDays(-2);
        fmObject truck = new fmObject { IMEI = "333", Uid = 7 };
        truck.Sensors.Add(new fmFuelSensor { SensorId = 1, Name = "ДУТ бак" });
        FuelingServer server = new FuelingServer { Uid = truck.Uid };
        server.Events.Add(new fmFuelingInfoClass { StartTime = day.AddMinutes(-10), StopTime = day.AddMinutes(10), Value = 50, sensorName = "ДУТ бак" });
        server.Events.Add(new fmFuelingInfoClass { StartTime = day.AddMinutes(-8), StopTime = day.AddMinutes(-5), Value = 20, sensorName = "ДУТ 2" });
        FM2LocalStorage.FM2LocalStorage ls = new FM2LocalStorage.FM2LocalStorage("op", (fmServer)server.GetTransparentProxy());
        ls.CheckObj(truck);
        ls.newPakets(truck, day, day.AddDays(1).AddSeconds(-1));
        using (SQLiteConnection c = new SQLiteConnection("Data Source = " + db))
        {
            c.Open();
            Assert.Equal("50", new SQLiteCommand("select group_concat(fuel) from fueling", c).ExecuteScalar());
        }
    }
}
