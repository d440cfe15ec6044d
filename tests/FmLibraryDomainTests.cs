/*
 * Builds calibrated tank sensors, square zones and GPS tracks in memory through three small
 * helpers (Tank, Square, Fix), then checks the library's answers on them against hand-worked
 * numbers. The multi-zone test passes a null MySQL connection, so that history check runs without
 * a server. Only the two test-terminal tests use the network: a TcpListener on a loopback port the
 * system picks, and a real socket pair that is reset or written to.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using FM_Library;
using LanviNo;
using Xunit;

// Rules of the FM_Library domain classes that need no database: sensor calibration, zones, distances.
public class FmLibraryDomainTests
{
    /// <summary>
    /// Takes flat raw/calibrated pairs, so Tank(1, 10, 3, 100) adds 1→10 and 3→100; callers pass an
    /// even count of numbers.
    /// </summary>
    static fmTankFuelSensor Tank(params double[] pairs)
    {
        fmTankFuelSensor s = new fmTankFuelSensor();
        for (int i = 0; i < pairs.Length; i += 2) s.Calibration.Add(pairs[i], pairs[i + 1]);
        return s;
    }

    /// <summary>
    /// The square between 55 and 56 N and 37 and 38 E, corners listed in order round its edge;
    /// 55.5, 37.5 lies inside it and 56.5, 37.5 lies north of it.
    /// </summary>
    static fmAlarmFeature Square(fmAlarmFeatureEnum type)
    {
        fmAlarmFeature f = new fmAlarmFeature();
        f.FeatureType = type;
        foreach (double[] p in new[] { new[] { 55.0, 37.0 }, new[] { 55.0, 38.0 }, new[] { 56.0, 38.0 }, new[] { 56.0, 37.0 } })
        {
            fmAlarmFeaturePoint fp = new fmAlarmFeaturePoint();
            fp.Lat = p[0];
            fp.Lon = p[1];
            f.Points.Add(fp);
        }
        return f;
    }

    /// <summary>
    /// A valid fix with position and speed only; Time is left at its default and set by the tests
    /// that need it.
    /// </summary>
    static Terminal_Paket Fix(double lat, double lon, double speed)
    {
        Terminal_Paket p = new Terminal_Paket();
        p.GPSData = new GPS_Data();
        p.GPSData.State = GPSstate.GPS_valid;
        p.GPSData.Latitude = lat;
        p.GPSData.Longitude = lon;
        p.GPSData.Speed = speed;
        return p;
    }

    [Fact]
    public void TankSensorValueGoesThroughItsSplineCalibration()
    {
        fmTankFuelSensor s = Tank(0, 0, 1, 20, 2, 45, 3, 70, 4, 100);
        // At a calibration point the spline returns that point's value exactly; 2.5 is only
        // checked to fall strictly between its neighbours 45 and 70, not for an exact shape.
        Assert.Equal(45, s.getCalibrValue(2.0), 6);
        double mid = s.getCalibrValue(2.5);
        Assert.InRange(mid, 45.001, 69.999);
    }

    [Fact]
    public void TwoPointCalibrationIsTheLineThroughThem()
    {
        // 2.0 is midway between raw 1 and 3, so 10 + (100 - 10) / 2 = 55.
        Assert.Equal(55, Tank(1, 10, 3, 100).getCalibrValue(2.0), 6);
    }

    [Fact]
    public void CalibrationTooShortForASplineLeavesTheRawValue()
    {
        // Three points are too few here, so the raw 2.5 comes back unchanged.
        Assert.Equal(2.5, Tank(0, 0, 1, 20, 2, 45).getCalibrValue(2.5), 6);
    }

    [Fact]
    public void PointIntoFeatureTellsInsideFromOutsideOfTheZone()
    {
        fmAlarmFeature zone = Square(fmAlarmFeatureEnum.AF_AllowZone);
        Assert.True(zone.pointIntoFeature(55.5, 37.5));
        Assert.False(zone.pointIntoFeature(56.5, 37.5));
        // leaving an allowed zone is the alarm, entering a forbidden one is
        Assert.True(zone.pointInFeatureAlarm(56.5, 37.5));
        Assert.True(Square(fmAlarmFeatureEnum.AF_ForbiddenZone).pointInFeatureAlarm(55.5, 37.5));
    }

    [Fact]
    public void MultiZoneHistoryKeepsTheOpenBreachWhenTheTrackEndsWithoutAFix()
    {
        fmMultipleZone mz = new fmMultipleZone { active = true, prior = fmPriorityEnum.P_Serious };
        mz.zonesItems.Add(Square(fmAlarmFeatureEnum.AF_AllowZone));
        fmObject obj = new fmObject { Uid = 7, IMEI = "1000000007" };
        mz.objectsUids.Add(obj.Uid);
        // inside, then two fixes outside the allowed zone, then a packet without a fix ends the track
        DateTime t0 = new DateTime(2024, 5, 1, 8, 0, 0);
        // The last packet has no GPSData at all, which is what ends the track without a fix.
        List<Terminal_Paket> track = new List<Terminal_Paket> { Fix(55.5, 37.5, 10), Fix(56.5, 37.5, 10), Fix(56.6, 37.5, 10), new Terminal_Paket() };
        for (int i = 0; i < track.Count; i++) track[i].Time = t0.AddMinutes(i);
        MySql.Data.MySqlClient.MySqlConnection conn = null;
        // Times are t0 to t0 + 3 min; the breach opens at the first fix outside (t0 + 1 min), and
        // ZTime stays DateTime.MinValue, meaning the breach is still open.
        fmAlarms open = Assert.Single(mz.getPostAlarms(obj, track, ref conn));
        Assert.Equal(t0.AddMinutes(1), open.ATime);
        Assert.Equal(DateTime.MinValue, open.ZTime);
    }

    [Fact]
    public void ZoneWithFewerThanThreePointsContainsNothing()
    {
        fmAlarmFeature zone = Square(fmAlarmFeatureEnum.AF_AllowZone);
        // Only the corners 55,37 and 55,38 remain; 55.0, 37.5 lies on the segment between them,
        // yet nothing is reported inside.
        zone.Points.RemoveRange(2, 2);
        Assert.False(zone.pointIntoFeature(55.0, 37.5));
    }

    [Fact]
    public void DistanceToSegmentIsMeasuredToItsNearestPoint()
    {
        // 0.01 degree of latitude north of an equator segment is about 1112 m
        Assert.InRange(FM_Address_math.GetDistToSegment(0.5, 0.01, 0, 0, 1, 0), 1100, 1125);
        // beyond the segment end the distance is to the end point
        Assert.InRange(FM_Address_math.GetDistToSegment(1.01, 0, 0, 0, 1, 0), 1100, 1125);
    }

    [Fact]
    public void DegenerateSegmentGivesTheDistanceToItsPoint()
    {
        // Both ends are 0,0, so the answer is the plain distance of 0.01 degree of latitude, about
        // 1112 m.
        Assert.InRange(FM_Address_math.GetDistToSegment(0, 0.01, 0, 0, 0, 0), 1100, 1125);
    }

    [Fact]
    public void TestTerminalTakesAReceiveEndedByAConnectionReset()
    {
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        using (Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
        {
            sock.Connect(server.LocalEndpoint);
            Socket peer = server.AcceptSocket();
            atom.StateObject state = new atom.StateObject { workSocket = sock };
            IAsyncResult ar = sock.BeginReceive(state.buffer, 0, atom.StateObject.BufferSize, SocketFlags.None, null, state);
            // Linger on with a zero timeout makes Close send a reset instead of a normal shutdown,
            // so the pending receive ends with a connection-reset error.
            peer.LingerState = new LingerOption(true, 0);
            peer.Close(); // the peer resets the connection
            Assert.True(ar.AsyncWaitHandle.WaitOne(5000));
            server.Stop();
            // the receive callback, called here instead of on a pool thread
            typeof(atom).GetMethod("OnRecievedData", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new atom("127.0.0.1", 1), new object[] { ar });
        }
    }

    [Fact]
    public void TestTerminalSendsAPacketGivenWhileItIsStillConnecting()
    {
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        atom term = new atom("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
        // Sent straight after construction, before the listener has accepted; the hex text must
        // arrive as three raw bytes.
        term.SendPaket("1D 02 FF");
        using (Socket peer = server.AcceptSocket())
        {
            // A lost packet then fails the test with a socket exception after 5 s instead of
            // hanging.
            peer.ReceiveTimeout = 5000;
            byte[] buf = new byte[16];
            Assert.Equal(3, peer.Receive(buf));
            Assert.Equal(new byte[] { 0x1D, 0x02, 0xFF }, new[] { buf[0], buf[1], buf[2] });
        }
        term.Close();
        server.Stop();
    }

    [Fact]
    public void SlowSmallMovesAreSnappedToThePreviousFixButFastOnesAreNot()
    {
        fmObject obj = new fmObject();
        // The second fix is 0.0002° (about 22 m) north at speed 1, under both 50 and 5, so it is
        // moved onto the first fix and its speed set to 0; the third is also about 22 m on, but at
        // speed 40 it is kept.
        obj.correctSpeed = 5;
        obj.correctDist = 50;
        List<Terminal_Paket> track = new List<Terminal_Paket> { Fix(55.0, 37.0, 0), Fix(55.0002, 37.0, 1), Fix(55.0004, 37.0, 40) };
        obj.ExcludeGPSFluctuation(track);
        Assert.Equal(55.0, track[1].GPSData.Latitude, 9);
        Assert.Equal(0, track[1].GPSData.Speed);
        Assert.Equal(55.0004, track[2].GPSData.Latitude, 9);
    }
}
