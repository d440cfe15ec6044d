using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using FM_Library;
using GMO;
using Xunit;

/// <summary>
/// Map window of part 009 (GMO). Run under a display (xvfb-run): the form is made but not shown;
/// the map is rendered through GetMapPrintImage. Tiles come from a cache folder filled here, in
/// the paths the GisServer source names.
/// </summary>
public class GmoTests : IDisposable
{
    static readonly Color TileColour = Color.FromArgb(0, 200, 0);
    readonly string dir;
    readonly GMO_Form form;

    public GmoTests()
    {
        dir = Path.Combine(Path.GetTempPath(), "gmotest_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        form = new GMO_Form();
        form.ClientSize = new Size(640, 480);
        form.Show();
        Stuff.CachePath = Path.Combine(dir, "GM");
        // Nothing listens on port 9: a tile missing from the cache fails at once.
        form.gemoov.settings.GisServerIP = "127.0.0.1:9";
        form.gemoov.ChangeGMELMap(new GMO.Maps.GisServer_map());
        // The map state locks zooming for a second after it is made.
        Thread.Sleep(1100);
        form.gemoov.ChangeZoom(null, 14);
        form.setGeoCenter(56.25, 58.01);
    }

    public void Dispose()
    {
        form.Dispose();
        try { Directory.Delete(dir, true); } catch { }
    }

    /// <summary>
    /// Writes a plain tile for every tile the window shows now.
    /// </summary>
    void FillCache()
    {
        GME_layer l = form.gemoov.GMEL;
        using (Bitmap b = new Bitmap(256, 256))
        {
            using (Graphics g = Graphics.FromImage(b)) g.Clear(TileColour);
            foreach (Point p in GMO_Form.visibleTiles(l.BaseMapPoint, l.fromPoint, form.ClientSize, l.currentZoom))
            {
                string f = l.CurrentMap.getFileString(p, l.currentZoom);
                // The map names its cache files with backslashes; managed file calls map them
                // (MONO_IOMAP=all), so the tile is written through them too.
                Directory.CreateDirectory(f.Substring(0, f.LastIndexOfAny(new[] { '\\', '/' })));
                using (FileStream fs = File.Create(f)) b.Save(fs, ImageFormat.Png);
            }
        }
    }

    Bitmap Render()
    {
        string f = Path.Combine(dir, "print.png");
        Assert.True(form.GetMapPrintImage(f));
        using (Bitmap b = new Bitmap(f)) return new Bitmap(b);
    }

    static fmObject Truck(long uid)
    {
        fmObject o = new fmObject();
        o.Uid = uid;
        o.Name = "Truck " + uid;
        o.Lat = 58.012;
        o.Lon = 56.26;
        o.Type = fmObjectTypeEnum.OT_BortTruck;
        o.LastActionTime = DateTime.UtcNow;
        return o;
    }

    /// <summary>
    /// A track going north-east, 1 min between points; points first..last stand still.
    /// </summary>
    static List<fmTrackPoint> Track(int count, int stopFirst, int stopLast)
    {
        List<fmTrackPoint> pts = new List<fmTrackPoint>();
        DateTime t0 = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc);
        for (int i = 0; i < count; i++)
        {
            fmTrackPoint p = new fmTrackPoint();
            p.Lat = 58.0 + i * 0.0004;
            p.Lon = 56.24 + i * 0.0008;
            p.speed = (i >= stopFirst && i <= stopLast) ? 0 : 40;
            p.time = t0.AddMinutes(i);
            p.Status = fmPriorityEnum.P_Normal;
            pts.Add(p);
        }
        return pts;
    }

    static fmObjectGroupsGroup Groups(params fmObject[] objs)
    {
        fmObjectGroupsGroup gg = new fmObjectGroupsGroup();
        fmObjectGroup g = new fmObjectGroup();
        g.fmObjects = new List<fmObject>(objs);
        gg.Groups.Add(g);
        return gg;
    }

    [Fact]
    public void GmoMapShowsCachedTilesTrackAndRuler()
    {
        form.PaintObjects(Groups(Truck(7)));
        form.ShowRoute(7, Color.Blue, Track(30, -1, -1), 0);
        FillCache();
        Car car = form.gemoov.FML.findCar(7);
        Assert.Equal(30, car.TrackList.Count);

        form.gemoov.ruller = new gmo_ruller();
        form.AddRullerPoint(new Point(60, 400));
        form.AddRullerPoint(new Point(300, 400));
        mapObject r0 = form.gemoov.ruller.points[0], r1 = form.gemoov.ruller.points[1];
        double expected = new CountDistanceClass().Distance(r0.geoPoint.Lat, r0.geoPoint.Lon, r1.geoPoint.Lat, r1.geoPoint.Lon, 0, 0);
        Assert.Equal(expected, r1.Dist, 3);
        Assert.InRange(r1.Dist, 500, 5000);

        using (Bitmap b = Render())
        {
            // A corner far from every object shows the cached tile.
            Assert.Equal(TileColour.ToArgb(), b.GetPixel(630, 20).ToArgb());
            // The ruler line is red between its points.
            Color ruler = b.GetPixel(180, 400);
            Assert.True(ruler.R > 180 && ruler.G < 80 && ruler.B < 80, "ruler pixel " + ruler);
            // The track line is drawn in the route colour between two track points.
            form.syncScreen();
            Point a = car.TrackList[2].Location, c = car.TrackList[3].Location;
            Color track = b.GetPixel((a.X + c.X) / 2, (a.Y + c.Y) / 2);
            Assert.True(track.B > 150 && track.G < 120, "track pixel " + track);
        }
    }

    [Fact]
    public void GmoGisServerBuildsTileUrlAndCachePath()
    {
        GMO.Maps.GisServer_map m = new GMO.Maps.GisServer_map();
        m.servIP = "127.0.0.1:8088";
        Stuff.CachePath = "C";
        // The service and the cache count zoom from 0, the map from 1.
        Assert.Equal("http://127.0.0.1:8088/MapServer/default.aspx?x=5&y=6&z=13", m.getTilePathString(new Point(5, 6), 14));
        Assert.Equal("C\\GIS_Server\\13\\5\\6.png", m.getFileString(new Point(5, 6), 14));

        // The source chosen (GisServer, in the constructor) and the overlay come back when the
        // map window is opened again: closing writes gmo.cfg beside the program.
        form.gemoov.ChangeGMOLMap(new GMO.Maps.Google_Ovl());
        string cfg = Path.Combine(System.Windows.Forms.Application.StartupPath, "gmo.cfg");
        try
        {
            form.Close();
            using (GMO_Form again = new GMO_Form())
            {
                Assert.IsType<GMO.Maps.GisServer_map>(again.gemoov.GMEL.CurrentMap);
                Assert.Equal("127.0.0.1:9", again.gemoov.GMEL.CurrentMap.servIP);
                Assert.IsType<GMO.Maps.Google_Ovl>(again.gemoov.GMOL.CurrentMap);
            }
        }
        finally { File.Delete(cfg); }
    }

    [Fact]
    public void GmoTileMathRoundTrips()
    {
        GM_math m = new GM_math();
        m.GM_ZoomLevel = 12;
        // 2^11 tiles of 256 px; longitude 0 and latitude 0 lie in the middle.
        Assert.Equal(262144, m.toX(0));
        Assert.Equal(262144, m.toY(0));
        Assert.Equal(2, m.getNumX(600));
        Assert.Equal(56.25, m.fromX(m.toX(56.25)), 2);
        Assert.Equal(58.01, m.fromY(m.toY(58.01)), 2);
        Assert.True(m.toY(58.01) < m.toY(0), "north is up");
    }

    [Fact]
    public void GmoTileMathFromXInvertsToXAtLowZoom()
    {
        GM_math m = new GM_math();
        // Levels 1 and 4 have 0 and 5 whole pixels per degree before Delta; the longitude found
        // for a pixel leads back to that pixel.
        foreach (int z in new[] { 1, 4 })
        {
            m.GM_ZoomLevel = z;
            int x = m.toX(37.6);
            Assert.InRange(m.toX(m.fromX(x)), x - 1, x);
        }
    }

    [Fact]
    public void GmoZoomPastTheLimitKeepsZoomWorking()
    {
        // Each zoom locks zooming for 400 ms.
        SpinWait.SpinUntil(() => form.gemoov.canZoom, 5000);
        form.gemoov.ChangeZoom(null, 20);
        SpinWait.SpinUntil(() => form.gemoov.canZoom, 5000);
        // Zooming in at the top level does nothing, and zoom still works afterwards.
        form.gemoov.ChangeZoom(null, 21);
        form.gemoov.ChangeZoom(null, 15);
        Assert.Equal(15, form.gemoov.settings.currentZoom);
    }

    [Fact]
    public void GmoVisibleTilesStayInsideTheWorld()
    {
        // Zoom 2 has 2x2 tiles; a window from tile (-1, 0) sees columns -1..1, of which 0 and 1
        // exist, and rows 0..1.
        List<Point> l = GMO_Form.visibleTiles(new Point(-1, 0), new Point(-100, -10), new Size(600, 300), 2);
        Assert.Equal(new List<Point> { new Point(0, 0), new Point(1, 0), new Point(0, 1), new Point(1, 1) }, l);
    }

    [Fact]
    public void GmoPlayerStepsThroughTrack()
    {
        form.PaintObjects(Groups(Truck(8)));
        List<fmTrackPoint> pts = Track(10, -1, -1);
        form.ShowRoute(8, Color.Red, pts, 0);
        Car car = form.gemoov.FML.findCar(8);
        Assert.True(form.panel1.Visible);
        Assert.Equal(9, form.trackBar1.Maximum);

        form.trackBar1.Value = 5;
        Assert.Equal(5, car.CurrentPoint);
        Assert.Equal(pts[5].time.ToLocalTime().ToString("HH:mm:ss"), form.dataGridView1.Rows[1].Cells[1].Value);
        // The map is centred on the point played.
        Assert.Equal(pts[5].Lon, form.XToGeo(form.ClientSize.Width / 2), 3);
        Assert.Equal(pts[5].Lat, form.YToGeo(form.ClientSize.Height / 2), 3);

        form.DeleteRoute(8);
        Assert.False(form.panel1.Visible);
        Assert.Empty(car.TrackList);
    }

    [Fact]
    public void GmoTrackGroupsSlowPointsIntoStops()
    {
        form.PaintObjects(Groups(Truck(9)));
        // Points 2..6 stand still for 4 minutes: parking. Point 8 alone is a short stop.
        List<fmTrackPoint> pts = Track(10, 2, 6);
        pts[8].speed = 0;
        form.ShowRoute(9, Color.Blue, pts, 0);
        Car car = form.gemoov.FML.findCar(9);
        gnStopUnit park = car.TrackList[2].StopUnit;
        Assert.Same(park, car.TrackList[6].StopUnit);
        Assert.Equal(5, park.StopPoints.Count);
        Assert.True(park.isParking());
        Assert.Null(car.TrackList[7].StopUnit);
        Assert.False(car.TrackList[8].StopUnit.isParking());
        Assert.Equal(car.TrackList[9].TotalDistance, car.TotalDistance);
        Assert.True(car.TotalDistance > 500);
    }

    [Fact]
    public void GmoAlarmZoneIsHitInsideOnly()
    {
        fmAlarmFeature f = new fmAlarmFeature();
        f.Uid = 31;
        f.Name = "Base";
        f.FeatureType = fmAlarmFeatureEnum.AF_ForbiddenZone;
        double[,] square = { { 56.245, 58.005 }, { 56.255, 58.005 }, { 56.255, 58.015 }, { 56.245, 58.015 } };
        for (int i = 0; i < 4; i++)
        {
            fmAlarmFeaturePoint p = new fmAlarmFeaturePoint();
            p.Lon = square[i, 0];
            p.Lat = square[i, 1];
            f.Points.Add(p);
        }
        form.AddAlarmZone(f);
        form.CloseAlarmZone(31);
        form.syncScreen();

        Assert.Equal(new List<long> { 31 }, form.GetAlarmZones(fmAlarmFeatureEnum.AF_ForbiddenZone));
        Assert.Empty(form.GetAlarmZones(fmAlarmFeatureEnum.AF_AllowZone));

        List<mapObject> inside = new List<mapObject>();
        form.ObjectsAt(new Point(form.ClientSize.Width / 2, form.ClientSize.Height / 2), new List<Car>(), new List<TrackPoint>(), inside);
        Assert.Contains(inside, o => o is gnAlarmZone);
        List<mapObject> outside = new List<mapObject>();
        form.ObjectsAt(new Point(5, 5), new List<Car>(), new List<TrackPoint>(), outside);
        Assert.DoesNotContain(outside, o => o is gnAlarmZone);

        form.DeleteAlarmZone(31);
        Assert.Empty(form.GetAlarmZones(fmAlarmFeatureEnum.AF_ForbiddenZone));
    }

    [Fact]
    public void GmoAlarmPointReplacesOnlyPassingPoints()
    {
        form.ShowAlarmPoint(true, new double[] { 56.25, 58.01 }, "kept");
        form.ShowAlarmPoint(false, new double[] { 56.251, 58.01 }, "first");
        form.ShowAlarmPoint(false, new double[] { 56.252, 58.01 }, "second");
        List<string> texts = form.gemoov.FML.AlarmPoints.ConvertAll(p => p.text);
        Assert.Equal(new List<string> { "kept", "second" }, texts);
    }
}
