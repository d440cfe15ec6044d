using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FM_Library;
using LanviNo;
using MySql.Data.MySqlClient;
using Xunit;

// The reports the client asks the server for (fmServer.get*Report over Remoting), computed by the
// running host from a track the host itself built: Fort 1.x packets from the terminal stand-in go
// through the MultiListener stand-in into fm_p<IMEI>, and the poller turns them into fm_t<IMEI>.
// The object is saved as the server saves it (vendor mode refuses Fort terminals in createObject),
// through this process's fmServer statics, so the class runs in the "Database" collection.
public class ReportsTrackFixture : IDisposable
{
    public const string Imei = "355689010159990";
    public readonly ServerHost Host = new ServerHost("fm_repcomp_test");
    public readonly fmServer Srv;
    public readonly string Login = "Admin";
    public readonly fmObject Truck;
    /// <summary>The day of the track (UTC) and its first packet.</summary>
    public readonly DateTime Day, T0;

    // A Fort 1.x packet (54 bytes, layout as in stubs/terminal/fort1x.hex): time t (UTC), latitude
    // 55 deg mm.mmmm min (minutes * 10000), speed in 0.1 km/h, digital input 1 and analog input 1 (aa.aa).
    static string Fort1x(DateTime t, int latMin4, int speed10, bool input1, int analog)
    {
        return string.Format("1D0" + Imei + "010055{0:000000}0037301234{1:dd}{1:MM}{1:yy}{1:HH}{1:mm}{1:ss}{2:0000}0000000150080720" +
            "1F00{3}{4:0000}000000000000000104101250" + "00", latMin4, t, speed10, input1 ? "01" : "00", analog);
    }

    public ReportsTrackFixture()
    {
        Srv = Host.Connect();
        string login = Login;
        Assert.Equal(fmConnectionStatusEnum.CS_AllOk, Srv.connect(ref login, "Password", "2.10.0.0;vendor", "TCP 127.0.0.1:1"));
        fmObjectGroup g = new fmObjectGroup("Колонна", "");
        Assert.Null(Srv.createObjectGroup(Login, ref g));

        // Saved as the server saves it: a fuel level gauge on analog input 1 (0..40 V -> 0..400 l)
        // and the engine on digital input 1 (sensor 9, after the eight analog ones).
        new fmServer().Config.loadConfig(Path.Combine(Host.Dir, "server.cfg"));
        fmFort300 fort = new fmFort300 { Name = "КАМАЗ 101", IMEI = Imei, GroupId = g.Uid, DevicePassword = "1234" };
        fmFuelSensor tank = new fmFuelSensor { SensorId = 1, Name = "ДУТ бак", UseAntiAliasing = false };
        for (int k = 0; k <= 4; k++) tank.Calibration.Add(k * 10, k * 100);
        fort.Sensors.Add(tank);
        fort.Sensors.Add(new fmMotoSensorClass { SensorId = 9, Name = "Двигатель" });
        Assert.Null(fort.saveObject());
        Truck = fort;
        // Edited once over Remoting, as the client does: the server has the listener reload its terminals.
        int reloads = Host.Lines("terminals:");
        object edited = fort;
        Assert.Null(Srv.updateObject(Login, ref edited));
        for (int i = 0; i < 50 && Host.Lines("terminals:") == reloads; i++) Thread.Sleep(200);
        // An allowed zone over the north end of the track (from 55 deg 18', 08:38 on) that the object works in.
        fmAlarmFeature zone = new fmAlarmFeature { Name = "Склад", FeatureType = fmAlarmFeatureEnum.AF_AllowZone };
        foreach (double[] p in new[] { new[] { 55.30, 37.45 }, new[] { 55.45, 37.45 }, new[] { 55.45, 37.55 }, new[] { 55.30, 37.55 } })
            zone.Points.Add(new fmAlarmFeaturePoint { Lat = p[0], Lon = p[1] });
        zone.ObjectsId.Add(fort.Uid);
        Assert.Null(Srv.createAlarmFeature(Login, ref zone));

        // Yesterday from 08:00 UTC, a packet every 2 minutes:
        //  08:00-08:10 parked, engine off, 300 l;
        //  08:10-08:40 driving north at 33.4 km/h, 0.6' (1111.2 m) a packet, engine on, 1 l a packet;
        //  08:40-09:00 parked, engine idling until 08:50, filled up +100 l at 08:46;
        //  09:00-09:20 driving again; 09:20-09:40 parked, engine off.
        Day = DateTime.UtcNow.Date.AddDays(-1);
        T0 = Day.AddHours(8);
        List<string> packets = new List<string>();
        int lat = 100000, fuel = 3000;
        for (int m = 0; m <= 100; m += 2)
        {
            bool driving = (m > 10 && m <= 40) || (m > 60 && m <= 80);
            bool engine = (m > 10 && m <= 50) || (m > 60 && m <= 80);
            if (driving) { lat += 6000; fuel -= 10; }
            if (m == 46) fuel += 1000;
            packets.Add(Fort1x(T0.AddMinutes(m), lat, driving ? 334 : 0, engine, fuel));
        }
        ServerTests.Terminal(Host, packets.ToArray());

        List<fmTrackPoint> pts = new List<fmTrackPoint>();
        for (int i = 0; i < 75 && pts.Count < packets.Count; i++, Thread.Sleep(400))
            pts = Srv.getObjectInfo(Login, Imei, T0.AddMinutes(-1), T0.AddHours(2), false);
        lock (Host.Output) Assert.True(pts.Count == packets.Count, pts.Count + " points:\n" + string.Join("\n", Host.Output));
    }

    public void Dispose()
    {
        try { Srv.disconnect(Login); } catch { }
        Host.Dispose();
    }
}

[Collection("Database")]
public class ServerReportsComputeTests : IClassFixture<ReportsTrackFixture>
{
    readonly ReportsTrackFixture f;
    readonly fmServer srv;
    readonly string L;
    readonly List<fmObject> objs;

    public ServerReportsComputeTests(ReportsTrackFixture fixture)
    {
        f = fixture;
        srv = f.Srv;
        L = f.Login;
        objs = new List<fmObject> { f.Truck };
    }

    static string Show(IEnumerable<fmParkingInfoClass> ps)
    {
        return string.Join("; ", ps.Select(p => p.StartTime.ToString("dd HH:mm") + "-" + p.StopTime.ToString("dd HH:mm") + " moto " + p.parkWithMoto));
    }

    [Fact]
    public void ReportsAreComputedFromTheStoredTrack()
    {
        // The whole day of the track in UTC, as a client at UTC+0 asks for it (period 50, range 200, epsilon 5).
        DateTime a = f.Day, b = f.Day.AddDays(1).AddSeconds(-1);
        Hashtable h;
        const double km = 25 * 0.6 * 1.8553; // 25 steps of 0.6' of latitude

        // Distance form: one day, 50 min of driving at 33.4 km/h.
        int id = 0;
        Assert.Null(srv.getDistanceReport(L, objs, a, b, out h, 0, 50, 200, 5, ref id, false, fmReportTypeEnum.RT_Distance));
        DistanceDayReportClass day = ((List<DistanceDayReportClass>)h[f.Truck.Uid]).Single();
        Assert.Equal(f.Day, day.Day);
        Assert.Equal(km, day.Distance / 1000, 1);
        Assert.Equal(TimeSpan.FromMinutes(50), day.RunTime);
        Assert.Equal(33.4, day.maxSpeed, 1);

        // The overload the distance and engine-hours forms call: engine hours, run time and fuel together.
        Assert.Null(srv.getDistanceReport(L, objs, a, b, out h, 0, 50, 200, 5));
        day = ((List<DistanceDayReportClass>)h[f.Truck.Uid]).Single();
        Assert.Equal(km, day.Distance / 1000, 1);
        Assert.Equal(TimeSpan.FromMinutes(56), day.MotoHours); // 08:12-08:50 and 09:02-09:20
        Assert.Equal(TimeSpan.FromMinutes(50), day.RunTime);
        Assert.Equal(25, day.Fuel, 1);                         // 300 - 375 + 100 filled

        // Parkings: from the start of the period, between the drives (the engine runs until 08:50), to its end.
        Assert.Null(srv.getParkingReport(L, objs, a, b, out h, 0));
        List<fmParkingInfoClass> parks = ((List<fmParkingDayReportClass>)h[f.Truck.Uid]).Single().Parkings.Parking;
        Assert.True(Show(parks) == "12 00:00-12 08:10 moto 00:00:00; 12 08:42-12 09:00 moto 00:08:00; 12 09:22-12 23:59 moto 00:00:00"
            .Replace("12 ", f.Day.ToString("dd ")), Show(parks));

        // Fuel: the level gauge from 300 l to 375 l with 100 l filled at 08:46.
        fmFuelDayInfo fuel = srv.getFuelReport(L, objs, a, b, 0, false).Single().sensorsInfo.Single().days.Single();
        Assert.Equal(new[] { 300d, 375d, 100d, 25d }, new[] { fuel.start_fuel, fuel.stop_fuel, fuel.zapr, fuel.fuel }.Select(x => Math.Round(x, 1)));
        Assert.Equal(km, fuel.dist, 1);
        Assert.Equal(TimeSpan.FromMinutes(56), fuel.motoTime);

        Assert.Null(srv.getFuelingReport(L, objs, a, b, out h, 0, 50, 200, 5));
        fmFuelingInfoClass fill = ((fmFuelingDayReportClass)h[f.Truck.Uid]).Fuelings.Single();
        Assert.Equal(new[] { 100d, 285d, 385d }, new[] { fill.Value, fill.beforeFuel, fill.afterFuel }.Select(x => Math.Round(x, 1)));

        // Overview: the same totals for the period.
        Assert.Null(srv.getOverviewReport(L, objs, a, b, out h, 0, 50, 200, 5));
        OverviewReportClass ov = (OverviewReportClass)h[f.Truck.Uid];
        Assert.Equal(km, ov.Distance, 1);
        Assert.Equal(new[] { 25d, 100d, 300d, 375d }, new[] { ov.Fuel, ov.Zapravki, ov.startFuel, ov.stopFuel }.Select(x => Math.Round(x, 1)));
        Assert.Equal(TimeSpan.FromMinutes(56), ov.MotoHours);

        // Actions: parking, driving, parking, driving, parking.
        List<fmActionReportInfoClass> acts;
        Assert.Null(srv.getActionReport(L, objs, a, b, out acts, 0));
        Assert.Equal(new[] { true, false, true, false, true }, acts.Single().actions.Select(x => x.isParking));

        // Work time (08:00-17:00): a day row and the total row.
        List<fmObjWorkTimeInfo> work = srv.getWorkTimeReport(L, objs, a, b, 0);
        Assert.Equal(2, work.Count);
        Assert.Equal(km, work[0].workDist, 1);
        Assert.Equal(TimeSpan.FromMinutes(56), work[1].workMoto);
        // In the zone 08:38-09:40, in the day row and in the total row alike.
        foreach (fmObjWorkTimeInfo w in work)
            Assert.Equal("Склад " + TimeSpan.FromMinutes(62), string.Join(", ", w.zonesInfo.Select(z => z.zoneName + " " + z.workTime)));

        // Zones: the allowed zone's alarm lasts while the truck is outside it, 08:00-08:36 (13 steps driven).
        List<fmZonesAndCPReportInfo> zones;
        Assert.Null(srv.getZonesAndCPReport(L, objs, a, b, out zones));
        Assert.Equal("Склад " + f.T0 + " " + f.T0.AddMinutes(36), string.Join("; ", zones.Select(z => z.Name + " " + z.begin + " " + z.end)));
        Assert.InRange(zones[0].dist, 12 * 1.113, 13 * 1.114);
        Assert.Null(srv.getAvtoNavZonesReport(L, objs, a, b, out zones, 0));
        Assert.Equal("Склад " + TimeSpan.FromMinutes(24), string.Join("; ", zones.Select(z => z.Name + " " + z.motohours)));

        Assert.Equal(f.T0.AddMinutes(100), srv.getDeviceStatusReport(L).Single(x => x.imei == ReportsTrackFixture.Imei).lastPaket);
    }

    [Fact]
    public void ActionReportMovesKeepTheEndsOfAStraightRun()
    {
        // The points of each drive are thinned by the distance and line tests: driving straight
        // north, only points at the start and the end of the drive are left, not every fix.
        List<fmActionReportInfoClass> acts;
        Assert.Null(srv.getActionReport(L, objs, f.Day, f.Day.AddDays(1).AddSeconds(-1), out acts, 0));
        Assert.Equal(new[] { "55.1667 55.3167", "55.3167 55.4167" }, acts.Single().actions.Where(x => !x.isParking)
            .Select(x => string.Join(" ", x.actionPoints.Select(p => p.lat.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture)).Distinct())));
    }

    [Fact]
    public void DaysSplitAtMidnightOfTheReportZone()
    {
        // A client at UTC-8:30 asks for two of its days: the track runs 23:30-01:10 its time.
        const double tz = -8.5;
        DateTime a = f.Day.AddDays(-1).AddHours(8.5), b = f.Day.AddDays(1).AddHours(8.5).AddSeconds(-1);
        Hashtable h;
        int id = 0;
        Assert.Null(srv.getDistanceReport(L, objs, a, b, out h, tz, 50, 200, 5, ref id, false, fmReportTypeEnum.RT_Distance));
        List<DistanceDayReportClass> days = (List<DistanceDayReportClass>)h[f.Truck.Uid];
        Assert.Equal(new[] { f.Day.AddDays(-1), f.Day }, days.Select(d => d.Day));
        // Each day counts its own packets: 9 steps before midnight, 15 after (the step across it is in neither).
        Assert.Equal(new[] { 9 * 0.6 * 1.8553, 15 * 0.6 * 1.8553 }.Select(x => Math.Round(x, 1)), days.Select(d => Math.Round(d.Distance / 1000, 1)));
        // Driving 23:42-23:58 and 00:00-00:10, 00:32-00:50: the packet at 00:00 keeps its speed.
        Assert.Equal(new[] { TimeSpan.FromMinutes(16), TimeSpan.FromMinutes(32) }, days.Select(d => d.RunTime));

        // The engine-hours form: the same run time, and each day keeps its last packet (23:58).
        Assert.Null(srv.getMotoReport(L, objs, a, b, out h, tz));
        List<DistanceDayReportClass> moto = (List<DistanceDayReportClass>)h[f.Truck.Uid];
        Assert.Equal(new[] { TimeSpan.FromMinutes(16), TimeSpan.FromMinutes(32) }, moto.Select(d => d.RunTime));
        Assert.Equal(new[] { TimeSpan.FromMinutes(16), TimeSpan.FromMinutes(38) }, moto.Select(d => d.MotoHours));

        List<fmFuelDayInfo> fuel = srv.getFuelReport(L, objs, a, b, tz, false).Single().sensorsInfo.Single().days;
        Assert.Equal(new[] { f.Day.AddDays(-1), f.Day }, fuel.Select(d => d.date));
        Assert.Equal(new[] { 300d, 291d, 291d, 375d }, fuel.SelectMany(d => new[] { d.start_fuel, d.stop_fuel }).Select(x => Math.Round(x, 1)));
        Assert.Equal(new[] { 9d, 16d }, fuel.Select(d => Math.Round(d.fuel, 1)));

        // Work time: a row for each day, then the total.
        Assert.Equal(3, srv.getWorkTimeReport(L, objs, a, b, tz).Count);
    }

    [Fact]
    public void AlarmFilterReportShowsTheZonesTimesAndTheWholeAlarmsDistance()
    {
        // The constructor report of the allowed zone's alarm (08:00-08:36, outside the zone) for a
        // client at UTC+5: its times in that zone, and all 13 steps driven, up to the alarm's last packet.
        fmAlarmFilterClass filter = new fmAlarmFilterClass { SinceTime = f.Day, ToTime = f.Day.AddDays(1).AddSeconds(-1) };
        filter.Objects.Add(new fmFilterObjectClass { Uid = f.Truck.Uid, IMEI = ReportsTrackFixture.Imei, Name = f.Truck.Name });
        filter.AlarmTypes.Add(fmAlarmTypeEnum.AT_AlarmZone);
        filter.ReportFields.AddRange(new[] { fmFilterFieldEnum.FF_StartDate, fmFilterFieldEnum.FF_StopDate, fmFilterFieldEnum.FF_Distance });
        System.Data.DataTable t;
        Assert.Null(srv.getFilterData(L, filter, 5, 50, 200, 5, out t));
        System.Data.DataRow row = t.Rows.Cast<System.Data.DataRow>().Single();
        Assert.Equal(new[] { f.T0.AddHours(5), f.T0.AddMinutes(36).AddHours(5) }, new[] { (DateTime)row["StartDateColumn"], (DateTime)row["StopDateColumn"] });
        Assert.Equal(Math.Round(13 * 0.6 * 1.8553, 1), Math.Round((double)row["DistanceColumn"], 1));
    }

    [Fact]
    public void DistanceOverDaysKeepsTheLastMoveWhenTheLastDayHasNone()
    {
        // The track's day and the next, without packets: moving from 08:12 to 09:20 of the first.
        MySqlConnection conn = ServerHost.Open(f.Host.Db);
        DateTime start, stop;
        new fmReportsClass().getDistance(f.Day, f.Day.AddDays(2).AddSeconds(-1), out start, out stop, f.Truck, 0, ref conn, true);
        conn.Close();
        Assert.Equal(new[] { f.T0.AddMinutes(12), f.T0.AddMinutes(80) }, new[] { start, stop });
    }

    [Fact]
    public void CanReportTakesTheDaysCounterReadingsWhenTheRangeEndsHaveNone()
    {
        // Counter 1 (sensor 26, 1 pulse is 2 l) reads 100, 110, 120, 120 at 10:00-10:03 of the
        // track's day, between two packets without counters at 09:59 and 10:04.
        const string imei = "355689010159991";
        LanviNo.LanviNo lv = new LanviNo.LanviNo();
        using (MySqlConnection c = ServerHost.Open(f.Host.Db))
        {
            new MySqlCommand(string.Format("create table fm_t{0} like fm_t{1}", imei, ReportsTrackFixture.Imei), c).ExecuteNonQuery();
            for (int i = -1; i <= 4; i++)
            {
                Terminal_Paket p = new Terminal_Paket { ProtocolType = Protocol_Type.Fort_2x, PakType = PaketType.PT_current, TimeSource = Time_Source.TS_Terminal, Time = f.Day.AddHours(10).AddMinutes(i) };
                p.GPSData = new GPS_Data { Latitude = 55.75, Longitude = 37.6, State = GPSstate.GPS_valid };
                if (i >= 0 && i < 4) { p.ExtendedData = new Extended_Data(); p.ExtendedData.setCounter(1, Math.Min(100 + 10 * i, 120)); }
                byte[] stored;
                Assert.True(lv.TranZcoding(p, out stored));
                MySqlCommand ins = new MySqlCommand("insert into fm_t" + imei + " (eventtime, lat, lon, coordtype, paket) values (@t, 55.75, 37.6, '100', @p)", c);
                ins.Parameters.AddWithValue("@t", p.Time);
                ins.Parameters.AddWithValue("@p", stored);
                ins.ExecuteNonQuery();
            }
        }
        fmCounterSensorClass counter = new fmCounterSensorClass { Name = "Расходомер", SensorId = 26 };
        counter.Calibration.Add(50, 100);
        fmObject meter = new fmObject { IMEI = imei, Sensors = new List<fmSensor> { counter } };
        MySqlConnection conn = ServerHost.Open(f.Host.Db);
        CounterDayReportClass day = new fmReportsClass().getObjectCANReport(meter, f.Day, f.Day.AddDays(1).AddSeconds(-1), 0, ref conn).Single();
        conn.Close();
        Assert.Equal(new[] { 200d, 240d, 40d }, new[] { day.StartCounter1Value, day.EndCounter1Value, day.Counter1Value });
    }

    [Fact]
    public void DaysAlarmsReportAFailedQuery()
    {
        // The day's alarm list while fm_alarms cannot be read: the host logs the error instead of
        // passing the empty list on as a day without alarms.
        Func<int> failed = () => { lock (f.Host.Output) return f.Host.Output.Count(l => l.Contains("ERROR") && l.Contains("fm_alarms")); };
        int before = failed();
        using (MySqlConnection c = ServerHost.Open(f.Host.Db))
        {
            new MySqlCommand("rename table fm_alarms to fm_alarms_away", c).ExecuteNonQuery();
            try { Assert.Empty(srv.getDaysAlarms(L, DateTime.UtcNow.AddHours(-3))); }
            finally { new MySqlCommand("rename table fm_alarms_away to fm_alarms", c).ExecuteNonQuery(); }
        }
        for (int i = 0; i < 25 && failed() == before; i++) Thread.Sleep(200);
        Assert.Equal(before + 1, failed());
    }

    [Fact]
    public void GroupActionsReportSkipsObjectsWithoutAlarmSensors()
    {
        // An object with no alarm (cerber) sensors has nothing to report; it used to end the report
        // with an SQL error ("sensorid in ()") for every object after it.
        int errors = f.Host.Lines("ERROR");
        List<fmCerberGroupsReportInfo> data;
        Assert.Null(srv.getCerberGroupActionsReport(L, objs, f.Day, f.Day.AddDays(1), out data));
        Assert.Empty(data);
        Thread.Sleep(500);
        lock (f.Host.Output) Assert.True(f.Host.Lines("ERROR") == errors, string.Join("\n", f.Host.Output.Skip(f.Host.Output.Count - 30)));
    }
}
