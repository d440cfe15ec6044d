/*
 * Runs end-to-end checks of how the server turns terminal packets into stored track points,
 * calibrated sensor readings, and zone, route and waybill alarms. One ServerHost is shared by the
 * whole class through the fixture, and every test logs in afresh in the constructor. Each test
 * then follows the same order: create objects and features, wait for the terminal list to reload,
 * send packets, poll until the expected points appear, and read the alarms back from fm_alarms.
 * Itx8 and Locarus build the packet strings that ServerTests.Terminal sends. Each test uses its
 * own terminal id, so objects and per-object tables stay apart in the shared database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using FM_Library;
using MySql.Data.MySqlClient;
using Xunit;

// Track building (fmPollCoords) through the running host: objects, sensors and zones made over
// Remoting as the client makes them, packets sent by the terminal stand-in through the listener
// stand-in, results read back through the server and from fm_t/fm_alarms.
public class ServerTracksFixture : IDisposable
{
    /// <summary>
    /// Created once for every test of ServerTracksTests and disposed after the last one, so what
    /// one test writes to the database is still there for later tests.
    /// </summary>
    public readonly ServerHost Host = new ServerHost("fm_tracks_test");
    public void Dispose() { Host.Dispose(); }
}

public class ServerTracksTests : IClassFixture<ServerTracksFixture>
{
    const string Version = "2.10.0.0;vendor";
    readonly ServerHost host;
    readonly fmServer srv;
    readonly string admin = "Admin";

    /// <summary>
    /// xUnit builds a new instance for each test, so every test opens its own connection to the
    /// shared host and must log in successfully before its body runs.
    /// </summary>
    public ServerTracksTests(ServerTracksFixture f)
    {
        host = f.Host;
        srv = host.Connect();
        // admin is passed by ref, so whatever login name the server hands back is the one used by
        // all later calls.
        Assert.Equal(fmConnectionStatusEnum.CS_AllOk, srv.connect(ref admin, "Password", Version, "TCP 127.0.0.1:1"));
    }

    /// <summary>IntelliTrac X8 position (ASCII): id, UTC time, lon, lat, speed km/h, course, altitude, satellites, event (1: black-box record), inputs, outputs, analog 1, analog 2.</summary>
    static string Itx8(string id, DateTime utc, double lat, double lon, double an1, double an2, int ev = 0)
    {
        // Longitude is written before latitude even though the method takes latitude first. Speed
        // 40, course 0, altitude 150 and 8 satellites are fixed, and inputs and outputs are always
        // 0. Example: Itx8("1", t, 55.75, 37.6, 4, 2) gives
        // "...,37.600000,55.750000,40,0,150,8,0,0,0,4.00,2.00".
        return string.Format(CultureInfo.InvariantCulture, "text:{0},{1:yyyyMMddHHmmss},{2:0.000000},{3:0.000000},40,0,150,8,{6},0,0,{4:0.00},{5:0.00}", id, utc, lon, lat, an1, an2, ev);
    }

    /// <summary>
    /// Builds a square of side 2·half degrees centred on lat/lon, with its corners listed in ring
    /// order. With centre 55.760 and half 0.002 it spans 55.758–55.762, so on a track stepping
    /// 0.005 degrees only the point at 55.760 lies inside.
    /// </summary>
    static fmAlarmFeature Box(string name, fmAlarmFeatureEnum type, double lat, double lon, double half)
    {
        fmAlarmFeature z = new fmAlarmFeature { Name = name, FeatureType = type, Priority = fmPriorityEnum.P_Critical, Active = true };
        foreach (double[] p in new[] { new[] { -1.0, -1.0 }, new[] { -1.0, 1.0 }, new[] { 1.0, 1.0 }, new[] { 1.0, -1.0 } })
            z.Points.Add(new fmAlarmFeaturePoint { Lat = lat + p[0] * half, Lon = lon + p[1] * half });
        return z;
    }

    /// <summary>
    /// createUserObject returns null on success and passes the object back through ref, so the
    /// returned instance is the one the server gave back.
    /// </summary>
    UserObjectClass Place(string name, double lat, double lon)
    {
        UserObjectClass u = new UserObjectClass { Name = name, Radius = 200, Type = UserObjectType.UO_Point };
        u.Points.Add(new UserObjectPointClass(lat, lon, 0));
        Assert.Null(srv.createUserObject(admin, ref u));
        return u;
    }

    /// <summary>
    /// Each object gets a fresh group named after it. The value host.Lines gives for "terminals:"
    /// is read before createObject and then polled every 200 ms for up to 10 s until it changes, so
    /// packets are sent only after the server has reloaded its terminals. If no change is seen, the
    /// method still returns. Callers must read the IMEI and Uid from the result, since the object
    /// comes back through ref.
    /// </summary>
    fmObject Create(fmObject o, fmObjectClassEnum type)
    {
        fmObjectGroup g = new fmObjectGroup("Tracks " + o.Name, "");
        Assert.Null(srv.createObjectGroup(admin, ref g));
        o.GroupId = g.Uid;
        int reloads = host.Lines("terminals:");
        object obj = o;
        Assert.Null(srv.createObject(admin, ref obj, type));
        for (int i = 0; i < 50 && host.Lines("terminals:") == reloads; i++) Thread.Sleep(200);
        return (fmObject)obj;
    }

    List<fmTrackPoint> WaitPoints(string imei, DateTime from, DateTime to, int count)
    {
        List<fmTrackPoint> pts = new List<fmTrackPoint>();
        // Polls getObjectInfo up to 60 times, 400 ms apart (about 24 s), until at least count
        // points are back. It can return fewer, so callers assert the count themselves.
        for (int i = 0; i < 60 && pts.Count < count; i++, Thread.Sleep(400))
            pts = srv.getObjectInfo(admin, imei, from, to, false);
        Thread.Sleep(1500); // the poller finishes the sensors and zones of the batch
        return pts;
    }

    DataTable Alarms(long objectId)
    {
        // Opens and disposes a fresh connection per call. Rows come back in uid order, which the
        // last test relies on to pair alarms with points in the order they were inserted.
        using (MySqlConnection c = ServerHost.Open(host.Db))
        {
            MySqlDataAdapter da = new MySqlDataAdapter("select * from fm_alarms where objectid=@o order by uid", c);
            da.SelectCommand.Parameters.AddWithValue("@o", objectId);
            DataTable dt = new DataTable();
            da.Fill(dt);
            return dt;
        }
    }

    static DataRow Alarm(DataTable alarms, fmAlarmTypeEnum flag, string text)
    {
        // Takes the first row matching both the flag and the exact text. When none matches, the
        // assertion message lists flag, text and aend-zend for every row of the object, so a
        // failure shows what was stored instead.
        DataRow r = alarms.Rows.Cast<DataRow>().FirstOrDefault(x => Convert.ToInt32(x["flag"]) == (int)flag && x["alarmtext"].ToString() == text);
        Assert.True(r != null, "no alarm " + flag + " \"" + text + "\" in: " + string.Join("; ", alarms.Rows.Cast<DataRow>().Select(x => x["flag"] + " " + x["alarmtext"] + " " + x["aend"] + "-" + x["zend"])));
        return r;
    }

    [Fact]
    public void TrackMileageCalibratedSensorsAndZoneAlarms()
    {
        // Fuel level on analog 1 (volts -> litres) and temperature on analog 2, each alarming only
        // in a range its raw volts never reach, so an alarm means the calibration was applied.
        fmFuelSensor fuel = new fmFuelSensor { Name = "Бак", SensorId = 1 };
        // The track's analog 1 readings 4, 2, 2, 4, 4 V map through these pairs to 70, 25, 25, 70,
        // 70 litres.
        foreach (double[] p in new[] { new[] { 0.0, 0.0 }, new[] { 1.0, 10 }, new[] { 2.0, 25 }, new[] { 3.0, 45 }, new[] { 4.0, 70 }, new[] { 5.0, 100 } })
            fuel.Calibration.Add(p[0], p[1]);
        // Only 25 litres falls in the 20–30 band. So the low-fuel alarm should open at pts[1] and
        // close at pts[3], the first reading back out of the band, as the aend and zend assertions
        // check.
        fuel.Priority.addPriority(fmPriorityEnum.P_Serious, 30, 20, "Мало топлива");
        fmTermoSensor termo = new fmTermoSensor { Name = "Рефрижератор", SensorId = 2, Calibration = new Dictionary<double, double>() };
        // Analog 2 readings 2, 2, 4, 2, 2 V map to 0, 0, 50, 0, 0 degrees, so only pts[2] lies in
        // the 40–100 band.
        foreach (double[] p in new[] { new[] { 0.0, -50 }, new[] { 1.0, -25 }, new[] { 2.0, 0 }, new[] { 3.0, 25 }, new[] { 4.0, 50 } })
            termo.Calibration.Add(p[0], p[1]);
        termo.Priority.addPriority(fmPriorityEnum.P_UnSerious, 100, 40, "Перегрев");
        fmObject truck = Create(new fmIntelliTracX8 { Name = "Truck X8", IMEI = "1000000801", Sensors = new List<fmSensor> { fuel, termo } }, fmObjectClassEnum.OC_IntelliTracX8);
        // The server stores the IMEI with a class prefix, so lookups below use truck.IMEI, not the
        // raw id sent in the packets.
        Assert.Equal("itx81000000801", truck.IMEI);

        fmAlarmFeature zone = Box("Запретная зона", fmAlarmFeatureEnum.AF_ForbiddenZone, 55.760, 37.600, 0.002);
        zone.ObjectsId.Add(truck.Uid);
        Assert.Null(srv.createAlarmFeature(admin, ref zone));

        // Five fixes one minute apart going north along 37.6 E, 0.005 deg (556 m) each; the third is in the zone.
        DateTime t0 = DateTime.UtcNow.AddMinutes(-10);
        // Each row is latitude, analog 1 volts, analog 2 volts; longitude is 37.6 for every
        // position, and position i is stamped t0 plus i minutes.
        double[][] track = { new[] { 55.750, 4.0, 2.0 }, new[] { 55.755, 2.0, 2.0 }, new[] { 55.760, 2.0, 4.0 }, new[] { 55.765, 4.0, 2.0 }, new[] { 55.770, 4.0, 2.0 } };
        ServerTests.Terminal(host, track.Select((p, i) => Itx8("1000000801", t0.AddMinutes(i), p[0], 37.6, p[1], p[2])).ToArray());

        // The window from one minute before t0 to t0 plus 6 minutes covers all five positions.
        List<fmTrackPoint> pts = WaitPoints(truck.IMEI, t0.AddMinutes(-1), t0.AddMinutes(6), 5);
        Assert.Equal(track.Select(p => p[0]), pts.Select(p => Math.Round(p.Lat, 6)));
        Assert.All(pts, p => Assert.Equal(37.6, Math.Round(p.Lon, 6)));

        double dist;
        TimeSpan run;
        Assert.True(srv.getTaskWayDistAndRun(admin, truck.IMEI, t0.AddMinutes(-1), t0.AddMinutes(6), out dist, out run));
        // Four steps of about 556 m give about 2224 m, inside the accepted range.
        Assert.InRange(dist, 2150, 2300); // m, 4 x 556 m

        DataTable alarms = Alarms(truck.Uid);
        DataRow low = Alarm(alarms, fmAlarmTypeEnum.AT_Sensor, "Мало топлива");
        Assert.Equal(pts[1].Uid, Convert.ToInt64(low["aend"]));
        Assert.Equal(pts[3].Uid, Convert.ToInt64(low["zend"]));
        Assert.Equal(pts[2].Uid, Convert.ToInt64(Alarm(alarms, fmAlarmTypeEnum.AT_Sensor, "Перегрев")["aend"]));
        DataRow z = Alarm(alarms, fmAlarmTypeEnum.AT_ForbiddenZone, "Запретная зона");
        Assert.Equal(pts[2].Uid, Convert.ToInt64(z["aend"]));
        Assert.Equal(pts[3].Uid, Convert.ToInt64(z["zend"]));
        // Exactly three rows are expected: low fuel, overheat and the zone alarm. A second fuel or
        // zone alarm would fail here.
        Assert.Equal(3, alarms.Rows.Count);

        // An empty id list is passed. The assertions expect the zone alarm among the new alarms
        // and the truck's last known latitude to be the final point, 55.77.
        fmUpdateInfoToClientClass info = srv.getLastInfo(admin, new List<long>());
        Assert.Contains(info.newAlarms, a => a.ObjectId == truck.Uid && a.Flag == fmAlarmTypeEnum.AT_ForbiddenZone);
        Assert.Equal(55.77, Math.Round(info.GPSInfo.Single(x => x.IMEI == truck.IMEI).Lat, 6));
    }

    [Fact]
    public void AlarmFilterJudgesEachObjectBySensorsOfItsOwn()
    {
        // One stored sensor alarm per object; only the second object has a sensor selection.
        fmObjectGroup g = new fmObjectGroup("Filter", "");
        fmObjectGroupsGroup groups = new fmObjectGroupsGroup();
        groups.Groups.Add(g);
        fmAlarmFilterClass filter = new fmAlarmFilterClass();
        DateTime t = DateTime.Now.Date.AddHours(12);
        MySqlConnection c = ServerHost.Open(host.Db);
        for (int i = 1; i <= 2; i++)
        {
            fmObject o = new fmObject { Uid = 990000 + i, IMEI = "filter99000" + i };
            g.fmObjects.Add(o);
            // Drops and recreates the per-object alarm table, so rows left by an earlier run
            // cannot add to the result.
            new MySqlCommand("drop table if exists fm_a" + o.IMEI, c).ExecuteNonQuery();
            fmObject.createObjectTables(c, o.IMEI);
            // The alarm of object i carries sensor id i, so object 990001 holds a sensor 1 alarm
            // and object 990002 a sensor 2 alarm.
            MySqlCommand cmd = new MySqlCommand("insert into fm_alarms (objectid, aend, zend, isfixed, alarmtext, priority, flag, sensorid) values (@o, 0, 0, 0, 'a', 5, 4, @s)", c);
            cmd.Parameters.AddWithValue("@o", o.Uid);
            cmd.Parameters.AddWithValue("@s", i);
            cmd.ExecuteNonQuery();
            long alarmId = cmd.LastInsertedId;
            // A matching row in fm_a<imei> gives each alarm an event time of noon today, inside
            // the ±1 minute window passed to fillAlarms.
            cmd = new MySqlCommand("insert into fm_a" + o.IMEI + " (alarmid, coordid, eventtime, sensorid) values (@a, 0, @t, @s)", c);
            cmd.Parameters.AddWithValue("@a", alarmId);
            cmd.Parameters.AddWithValue("@t", t);
            cmd.Parameters.AddWithValue("@s", i);
            cmd.ExecuteNonQuery();
            filter.Objects.Add(new fmFilterObjectClass { Uid = o.Uid, IMEI = o.IMEI });
        }
        // Only the second filter object selects a sensor (2); the first has no selection.
        filter.Objects[1].Sensors.Add(new fmFilterSensorClass { SensorId = 2 });
        List<fmAlarms> alarms;
        filter.fillAlarms(out alarms, filter.Objects, ref c, t.AddMinutes(-1), t.AddMinutes(1), groups, new List<fmAlarmFeature>(), new List<fmCheckPointFeature>());
        c.Close();
        // Sensor ids 1 and 2 are expected. Object 990001 keeps its alarm despite having no
        // selection, and object 990002 keeps the alarm of its selected sensor, so one object's
        // selection must not be applied to the other.
        Assert.Equal(new long[] { 1, 2 }, alarms.Select(a => a.SensorId));
    }

    [Fact]
    public void CheckpointRouteMultiZoneAndTaskWayAlarms()
    {
        fmObject van = Create(new fmIntelliTracX8 { Name = "Van X8", IMEI = "1000000802" }, fmObjectClassEnum.OC_IntelliTracX8);
        UserObjectClass depot = Place("Депо", 55.750, 37.700), client = Place("Клиент", 55.770, 37.700);

        // Checkpoint route depot -> client: the task starts on leaving the depot, ends in the client's point.
        fmCheckPointFeature cp = new fmCheckPointFeature { Name = "Рейс", Active = true, Priority = fmPriorityEnum.P_UnSerious, EndTaskType = EndCheckPointTaskType.TT_InLastPoint };
        cp.Points.Add(new fmCheckPointFeaturePoint { UserPoint = depot, PointOrder = 0 });
        cp.Points.Add(new fmCheckPointFeaturePoint { UserPoint = client, PointOrder = 1 });
        cp.ObjectsId.Add(van.Uid);
        Assert.Null(srv.createCheckPointFeature(admin, ref cp));

        // Multi-zone of two allowed zones (depot and client areas): alarm while outside both.
        fmAlarmFeature a = Box("Зона депо", fmAlarmFeatureEnum.AF_AllowZone, 55.750, 37.700, 0.002), b = Box("Зона клиента", fmAlarmFeatureEnum.AF_AllowZone, 55.770, 37.700, 0.002);
        Assert.Null(srv.createAlarmFeature(admin, ref a));
        Assert.Null(srv.createAlarmFeature(admin, ref b));
        fmMultipleZone mz = new fmMultipleZone { name = "Депо или клиент", active = true, prior = fmPriorityEnum.P_Serious };
        mz.objectsUids.Add(van.Uid);
        mz.zonesItems.Add(a);
        mz.zonesItems.Add(b);
        Assert.Null(srv.createMultAlarmFeature(admin, ref mz));

        // Waybill for the van with the client as its point.
        DateTime t0 = DateTime.UtcNow.AddMinutes(-10);
        // The waybill runs from five minutes before the first point to half an hour from now, so
        // all points fall inside it.
        fmTaskWay task = new fmTaskWay { name = "Доставка", taskObject = van, startTime = t0.AddMinutes(-5), stopTime = DateTime.UtcNow.AddMinutes(30) };
        task.pointsList.Add(new fmTaskWayPointPaire { order = 0, point1 = new fmTaskWayPoint { userObject = client } });
        Assert.Null(srv.createTaskWay(admin, ref task));

        // Five points 0.005 degrees (about 556 m) apart along 37.7 E. pts[1] is already beyond the
        // depot's 200 m radius and outside its ±0.002 zone, while pts[4] sits on the client point.
        double[] lats = { 55.750, 55.755, 55.760, 55.765, 55.770 };
        ServerTests.Terminal(host, lats.Select((lat, i) => Itx8("1000000802", t0.AddMinutes(i), lat, 37.7, 0, 0)).ToArray());
        List<fmTrackPoint> pts = WaitPoints(van.IMEI, t0.AddMinutes(-1), t0.AddMinutes(6), 5);
        Assert.Equal(5, pts.Count);

        DataTable alarms = Alarms(van.Uid);
        DataRow trip = Alarm(alarms, fmAlarmTypeEnum.AT_CheckPoint, "Выполнение задания Рейс");
        // The trip opens at pts[1], the first point after leaving the depot, and closes at pts[4]
        // in the client's point.
        Assert.Equal(pts[1].Uid, Convert.ToInt64(trip["aend"]));
        Assert.Equal(pts[4].Uid, Convert.ToInt64(trip["zend"]));
        DataRow outside = Alarm(alarms, fmAlarmTypeEnum.AT_MultAlarmZone, "Выход за границы охранного объекта!");
        // The multi-zone alarm opens at pts[1], the first point outside both zones; only a
        // non-null zend is required.
        Assert.Equal(pts[1].Uid, Convert.ToInt64(outside["aend"]));
        Assert.NotEqual(DBNull.Value, outside["zend"]);
        // The waybill visit is recorded at pts[4], the point that reaches the client, with text
        // visitPrefix followed by the point name.
        Assert.Equal(pts[4].Uid, Convert.ToInt64(Alarm(alarms, fmAlarmTypeEnum.AT_WayTaskPointInfo, fmTaskWay.visitPrefix + "Клиент")["aend"]));
    }

    /// <summary>Locarus (25 bytes): id serial + two letters, lat/lon x 2^17, GPS week/second of week since 1999-01-01, counters 1 and 2.</summary>
    static string Locarus(int serial, double lat, double lon, int week, int secondOfWeek, byte counter1)
    {
        byte[] d = new byte[25];
        d[0] = 0xCC;
        // The serial is written low byte first: 42 gives 2A 00 00.
        d[1] = (byte)serial; d[2] = (byte)(serial >> 8); d[3] = (byte)(serial >> 16);
        d[4] = 0x12; // letters A, B
        // Scaling by 2^17 = 131072 turns 55.75 into 7307264 and 37.8 into 4954522 after rounding.
        long la = (long)Math.Round(lat * 131072), lo = (long)Math.Round(lon * 131072);
        // The first word holds latitude in its low bits, with longitude's bits from 2^20 upward
        // shifted to start at bit 26. The second holds the low 20 bits of longitude. The third
        // packs 3, the week from bit 2 and the second of week from bit 12. For 37.8, lo >> 20 is 4
        // and lo & 0xFFFFF is 760218.
        uint[] words = { (uint)(la | ((lo >> 20) << 26)), (uint)(lo & 0xFFFFF), (uint)(3 | (week << 2) | ((long)secondOfWeek << 12)) };
        // The words go to bytes 7, 11 and 15 in the machine's byte order. Bytes 5–6, 19–22 and 24
        // stay zero, and byte 23 carries counter 1.
        for (int w = 0; w < 3; w++)
            BitConverter.GetBytes(words[w]).CopyTo(d, 7 + 4 * w);
        d[23] = counter1;
        // The packet is sent as uppercase hex without separators.
        return BitConverter.ToString(d).Replace("-", "");
    }

    [Fact]
    public void PrefixedTerminalIsStoredUnderPrefixAndPolledWithCalibratedCounter()
    {
        // Counter 1 (sensor 26) counts 1 pulse as 2 litres; the alarm range is reached only in litres.
        fmCounterSensorClass counter = new fmCounterSensorClass { Name = "Расходомер", SensorId = 26 };
        // Counter readings 10, 150, 20 become 20, 300, 40 litres. Only 300 lies in the 250–1000
        // band, while no raw count does, so an alarm at pts[1] shows the calibration was applied.
        counter.Calibration.Add(50, 100);
        counter.Priority.addPriority(fmPriorityEnum.P_Serious, 1000, 250, "Большой расход");
        fmObject tractor = Create(new fmLocarus { Name = "Tractor L", IMEI = "AB000042", Sensors = new List<fmSensor> { counter } }, fmObjectClassEnum.OC_Locarus);
        // The object's IMEI gains the loc prefix, while listener_table keeps the bare id, and a
        // table with the p prefix is created for the object.
        Assert.Equal("locAB000042", tractor.IMEI);
        Assert.Equal("AB000042", ServerTests.Scalar(host.Db, "select imei from listener_table where objectid=" + tractor.Uid));
        Assert.NotNull(ServerTests.Scalar(host.Db, "show tables like 'fm_plocAB000042'"));

        // Its clock counts GPS weeks in 10 bits: week 1000 is March 2018.
        DateTime week = new DateTime(1999, 1, 1).AddDays(7 * 1000);
        // Three positions one minute apart, at seconds 3600, 3660 and 3720 of week 1000.
        ServerTests.Terminal(host, Locarus(42, 55.75, 37.8, 1000, 3600, 10), Locarus(42, 55.755, 37.8, 1000, 3660, 150), Locarus(42, 55.76, 37.8, 1000, 3720, 20));
        List<fmTrackPoint> pts = WaitPoints(tractor.IMEI, week, week.AddHours(2), 3);
        Assert.Equal(new[] { 55.75, 55.755, 55.76 }, pts.Select(p => Math.Round(p.Lat, 4)));
        // The second point's time must be exactly 3660 s after the week's start, which checks that
        // week and second of week are decoded together.
        Assert.Equal(week.AddSeconds(3660), pts[1].time);
        // The prefixed table is expected to be empty once the points have been polled.
        Assert.Equal(0L, Convert.ToInt64(ServerTests.Scalar(host.Db, "select count(*) from fm_plocAB000042")));
        Assert.Equal(pts[1].Uid, Convert.ToInt64(Alarm(Alarms(tractor.Uid), fmAlarmTypeEnum.AT_Sensor, "Большой расход")["aend"]));
    }

    [Fact]
    public void TR102PacketWithoutGpsDataIsStored()
    {
        // A V3.1 packet with only its time block: no GPS data at all.
        fmObject van = Create(new fmGlobalSatTR102 { Name = "Van TR102", IMEI = "355689010158431" }, fmObjectClassEnum.OC_TR102);
        ServerTests.Terminal(host, "DA020B00155D03556890101584311F050E2809A565");
        // Waits on the row count of fm_t<imei> itself, up to 40 polls 400 ms apart, then requires
        // exactly one stored row.
        long rows = 0;
        for (int i = 0; i < 40 && rows == 0; i++, Thread.Sleep(400))
            rows = Convert.ToInt64(ServerTests.Scalar(host.Db, "select count(*) from fm_t" + van.IMEI));
        Assert.Equal(1L, rows);
    }

    [Fact]
    public void LiveAnalogAndTemperatureAlarmsRunFromTheFirstHighReadingToTheNormalOne()
    {
        // Analog 1 as an analog sensor and analog 2 as a temperature sensor, both alarming at 3-9 V.
        fmAnalogSensor pressure = new fmAnalogSensor { Name = "Давление", SensorId = 1 };
        pressure.Priority.addPriority(fmPriorityEnum.P_UnSerious, 9, 3, "Давление высокое");
        // The temperature sensor gets an empty calibration, and the test expects its 4 V readings
        // to fall in the 3–9 band just as the analog sensor's do.
        fmTermoSensor termo = new fmTermoSensor { Name = "Котёл", SensorId = 2, Calibration = new Dictionary<double, double>() };
        termo.Priority.addPriority(fmPriorityEnum.P_UnSerious, 9, 3, "Котёл перегрет");
        fmObject boiler = Create(new fmIntelliTracX8 { Name = "Boiler X8", IMEI = "1000000804", Sensors = new List<fmSensor> { pressure, termo } }, fmObjectClassEnum.OC_IntelliTracX8);

        DateTime t0 = DateTime.UtcNow.AddMinutes(-10);
        double[] volts = { 4, 4, 0 };
        ServerTests.Terminal(host, volts.Select((v, i) => Itx8("1000000804", t0.AddMinutes(i), 55.750 + 0.005 * i, 38.0, v, v)).ToArray());
        List<fmTrackPoint> pts = WaitPoints(boiler.IMEI, t0.AddMinutes(-1), t0.AddMinutes(3), 3);
        Assert.Equal(3, pts.Count);

        DataTable alarms = Alarms(boiler.Uid);
        foreach (string text in new[] { "Давление высокое", "Котёл перегрет" })
        {
            DataRow r = Alarm(alarms, fmAlarmTypeEnum.AT_Sensor, text);
            // Each alarm must open at the first high reading, pts[0], and close at pts[2], the
            // first 0 V reading. The second 4 V reading must not open a new alarm, as the row
            // count of 2 confirms.
            Assert.Equal(pts[0].Uid + ":" + pts[2].Uid, r["aend"] + ":" + r["zend"]);
        }
        Assert.Equal(2, alarms.Rows.Count);
    }

    [Fact]
    public void LateReadingOfAnotherLevelSplitsTheSensorAlarmAndEachPartKeepsItsPoints()
    {
        // Analog 1 in volts: 3-5 V is a warning, 5-9 V an alarm of a higher level.
        fmAnalogSensor pressure = new fmAnalogSensor { Name = "Давление", SensorId = 1 };
        // Two bands on one sensor: 4 V falls in the lower one and 6 V in the higher one.
        pressure.Priority.addPriority(fmPriorityEnum.P_UnSerious, 5, 3, "Давление высокое");
        pressure.Priority.addPriority(fmPriorityEnum.P_Serious, 9, 5, "Давление критическое");
        fmObject pump = Create(new fmIntelliTracX8 { Name = "Pump X8", IMEI = "1000000803", Sensors = new List<fmSensor> { pressure } }, fmObjectClassEnum.OC_IntelliTracX8);

        // Warnings at t0 and t2 make one alarm; the higher reading of t1 arrives after them, as a
        // black-box record.
        DateTime t0 = DateTime.UtcNow.AddMinutes(-10);
        ServerTests.Terminal(host, Itx8("1000000803", t0, 55.750, 37.9, 4, 0), Itx8("1000000803", t0.AddMinutes(2), 55.760, 37.9, 4, 0));
        // Waiting for the first two points before sending the t1 packet makes sure it is handled
        // after t0 and t2 were polled.
        WaitPoints(pump.IMEI, t0.AddMinutes(-1), t0.AddMinutes(3), 2);
        // The final argument 1 sets the event field, marking this as a black-box record.
        ServerTests.Terminal(host, Itx8("1000000803", t0.AddMinutes(1), 55.755, 37.9, 6, 0, 1));
        List<fmTrackPoint> pts = WaitPoints(pump.IMEI, t0.AddMinutes(-1), t0.AddMinutes(3), 3);
        Assert.Equal(new[] { 55.750, 55.755, 55.760 }, pts.Select(p => Math.Round(p.Lat, 3)));

        // The warning is cut at t0, t1 is an alarm of its own, and the warning goes on from t2 under
        // a new id: each part starts at its own point and keeps it.
        DataTable alarms = Alarms(pump.Uid);
        // In uid order: the warning cut at t0, the higher-level alarm from t1, and the warning
        // continued from t2 under a new uid.
        Assert.Equal(new[] { (int)fmPriorityEnum.P_UnSerious, (int)fmPriorityEnum.P_Serious, (int)fmPriorityEnum.P_UnSerious },
            alarms.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["priority"])));
        // For each alarm, aend must be its own point's uid, and group_concat over fm_a<imei> must
        // yield that single coordid, so every part holds exactly one point.
        Assert.Equal(pts.Select(p => p.Uid + ":" + p.Uid), alarms.Rows.Cast<DataRow>().Select(r => r["aend"] + ":" +
            ServerTests.Scalar(host.Db, "select group_concat(coordid) from fm_a" + pump.IMEI + " where alarmid=" + r["uid"])));
    }
}
