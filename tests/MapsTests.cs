using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using GM_engine;
using Xunit;

/// <summary>
/// Starts the tile server stand-in (stubs/tiles) on a free port.
/// </summary>
public class TileServerFixture : IDisposable
{
    /// <summary>
    /// Set from the first line the server writes to standard output: the text after the last colon
    /// of that line.
    /// </summary>
    public readonly int Port;
    /// <summary>
    /// The python process; Dispose kills it.
    /// </summary>
    readonly Process proc;

    public TileServerFixture()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test binary folder until an ancestor holds the script. If none does,
        // root becomes null past the filesystem root and Path.Combine throws, so the fixture
        // fails.
        while (!File.Exists(Path.Combine(root, "stubs", "tiles", "tile_server.py")))
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        var psi = new ProcessStartInfo("python3", string.Format("\"{0}\" --port 0", Path.Combine(root, "stubs", "tiles", "tile_server.py")))
        { UseShellExecute = false, RedirectStandardOutput = true };
        proc = Process.Start(psi);
        string line = proc.StandardOutput.ReadLine();
        if (line == null)
            throw new InvalidOperationException("tile server stand-in did not start");
        // For example, a line ending in ":54321" gives Port 54321; a line without a colon is
        // parsed whole.
        Port = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
    }

    public void Dispose()
    {
        // Exceptions from Kill, such as for a process that already exited, are swallowed so
        // disposal does not fail.
        try { proc.Kill(); } catch { }
    }
}

/// <summary>
/// xUnit builds one TileServerFixture for all tests of this class and passes it to the constructor.
/// </summary>
public class MapsTests : IClassFixture<TileServerFixture>
{
    readonly TileServerFixture tiles;

    public MapsTests(TileServerFixture f)
    {
        tiles = f;
    }

    /// <summary>
    /// A map file (name=value lines of GM_settings) with its own empty cache folder.
    /// </summary>
    static string MapFile(string baseType, string server, int level, double lon, double lat)
    {
        // A fresh GUID-named folder per call gives each map an empty cache, so no test sees tiles
        // fetched by another.
        string dir = Path.Combine(Path.GetTempPath(), "gmtest" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "test.gm");
        // Coordinates are written with the invariant culture so the decimal separator is '.'
        // whatever the machine's culture.
        File.WriteAllLines(file, new[] {
            "BaseType=" + baseType, "GisServerIP=" + server, "CacheDir=" + Path.Combine(dir, "GM"),
            "GM_Level=" + level, "MapLon=" + lon.ToString(System.Globalization.CultureInfo.InvariantCulture),
            "MapLat=" + lat.ToString(System.Globalization.CultureInfo.InvariantCulture) });
        return file;
    }

    static GM_control Control(string mapFile)
    {
        var c = new GM_control();
        // The size is set before LoadMap; the tests rely on the map centre being at pixel 256.
        c.Size = new Size(512, 512);
        c.LoadMap(mapFile);
        return c;
    }

    /// <summary>
    /// Checks the condition before the timer, so an already true condition returns at once;
    /// otherwise it polls every 50 ms and gives up once more than ms milliseconds have passed.
    /// </summary>
    static bool WaitFor(Func<bool> cond, int ms)
    {
        var sw = Stopwatch.StartNew();
        while (!cond())
        {
            if (sw.ElapsedMilliseconds > ms) return false;
            Thread.Sleep(50);
        }
        return true;
    }

    [Fact]
    public void Maps_GMControlConvertsAndDownloadsTileIntoCache()
    {
        GM_control c = Control(MapFile("GIS_Server", "127.0.0.1:" + tiles.Port, 12, 56.25, 58.0));

        // The map file's position is the centre; screen and geo coordinates invert each other.
        Assert.InRange(c.GeoToX(56.25), 255, 257);
        // A one-pixel tolerance absorbs rounding between double and int coordinates.
        Assert.InRange(c.GeoToY(58.0), 255, 257);
        int x = c.GeoToX(56.4), y = c.GeoToY(57.9);
        Assert.InRange(c.GeoToX(c.XToGeo(x)), x - 1, x + 1);
        Assert.InRange(c.GeoToY(c.YToGeo(y)), y - 1, y + 1);

        // The tile under the centre is fetched from the stand-in into the cache and then drawn.
        long tx = (c.BaseX + 256) / 256, ty = (c.BaseY + 256) / 256;
        string key;
        // tx and ty come from the screen centre's map pixel divided by the 256 px tile size. For
        // example, a BaseX of 700000 gives 700256 / 256 = 2735.
        string path = c.TilePath(GM_BaseType.GIS_Server, tx, ty, 12, out key);
        // The key's zoom is one below the map level: level 12 becomes z=11.
        Assert.Equal("x=" + tx + "&y=" + ty + "&z=11", key);
        using (var bmp = new Bitmap(512, 512))
        using (var g = Graphics.FromImage(bmp))
        {
            // The tile is not cached yet, so this first draw queues its download.
            c.DrawMap(g);
            Assert.True(WaitFor(() => File.Exists(path), 20000), "tile not downloaded: " + path);
            // Waits 200 ms after the file appears before the second draw, which takes the tile
            // from the cache.
            Thread.Sleep(200);
            c.DrawMap(g);
            // The tile's pixels land where the tile belongs: its label (the black "=" of "z=")
            // and its plain colour.
            using (var tile = new Bitmap(new MemoryStream(File.ReadAllBytes(path))))
            {
                // The tile's top-left corner on screen is its index times 256 minus the map
                // offset.
                int ox = (int)(tx * 256 - c.BaseX), oy = (int)(ty * 256 - c.BaseY);
                Assert.Equal(Color.Black.ToArgb(), tile.GetPixel(60, 45).ToArgb());
                Assert.Equal(tile.GetPixel(60, 45).ToArgb(), bmp.GetPixel(ox + 60, oy + 45).ToArgb());
                Assert.Equal(tile.GetPixel(100, 200).ToArgb(), bmp.GetPixel(ox + 100, oy + 200).ToArgb());
            }
        }
    }

    [Fact]
    public void Maps_GMMath_ProjectionAtLevel12()
    {
        // OSM_Mapnik needs no server here; only the projection is used.
        GM_control c = Control(MapFile("OSM_Mapnik", "", 12, 0, 0));
        // 262144 origin + 30 * 1456 px per degree + 30 * Delta 0.36, floored.
        Assert.Equal(305834, c.gmath.toX(30));
        // Latitude 0 maps to the origin 262144 itself.
        Assert.Equal(262144, c.gmath.toY(0));
        Assert.InRange(c.gmath.fromY(c.gmath.toY(55.75)), 55.749, 55.751);
        Assert.InRange(c.gmath.fromX(c.gmath.toX(37.6)), 37.599, 37.601);
    }

    [Fact]
    public void Maps_GMMath_LongitudeRoundTripAtLevels1And2()
    {
        // Level 1 has 0 whole pixels per degree plus Delta 0.65, level 2 has 1 plus 0.47.
        GM_control c = Control(MapFile("OSM_Mapnik", "", 1, 0, 0));
        // At level 1 one pixel spans 1 / 0.65, about 1.54 degrees, so flooring can lose nearly
        // that much: 30 - 1.54 = 28.46. Hence the lower bound of 28.4.
        Assert.InRange(c.gmath.fromX(c.gmath.toX(30)), 28.4, 30.01);
        // Settings and gmath are both set to level 2. At 1.47 px per degree a pixel spans about
        // 0.68 degrees, hence 29.3.
        c.settings.GM_Level = c.gmath.GM_Level = 2;
        Assert.InRange(c.gmath.fromX(c.gmath.toX(30)), 29.3, 30.01);
    }

    [Fact]
    public void Maps_GMMath_YandexUsesEllipsoidalLatitude()
    {
        GM_control c = Control(MapFile("Yandex_Map", "", 12, 0, 0));
        long yandex = c.gmath.toY(55.75);
        Assert.InRange(c.gmath.fromY(yandex), 55.749, 55.751);
        // Only settings.BaseType changes, and the test expects toY to follow it to the spherical
        // projection.
        c.settings.BaseType = GM_BaseType.OSM_Mapnik;
        long sphere = c.gmath.toY(55.75);
        // The ellipsoid puts the same latitude further south (larger y) than the sphere.
        Assert.InRange(yandex - sphere, 400, 520);
    }

    [Fact]
    public void Maps_TileNumbering_CachePathsPerSource()
    {
        GM_control c = Control(MapFile("OSM_Mapnik", "", 12, 0, 0));
        string key;
        // 1200 / 256 = 4.69, and the tile number is the whole part, 4.
        Assert.Equal(4, c.gmath.getNumX(1200));
        string osm = c.TilePath(GM_BaseType.OSM_Mapnik, 1234, 567, 12, out key);
        Assert.Equal("11/1234/567.png", key);
        // The cache folder is named after the base type, with a backslash before it, and the key's
        // forward slashes are kept as they are.
        Assert.EndsWith(@"\OSM_Mapnik\11/1234/567.png", osm);
        string sat = c.TilePath(GM_BaseType.Google_Sat, 1, 2, 7, out key);
        // Google_Sat uses the GoogleSat folder, a two-digit level folder "07", the z=6 key and a
        // .jpg extension.
        Assert.EndsWith(@"\GoogleSat\07\x=1&y=2&z=6.jpg", sat);
    }

    [Fact]
    public void Maps_ScaleChanged_KeepsCentreAndMaxLevel()
    {
        GM_control c = Control(MapFile("OSM_Mapnik", "", 12, 30.3, 59.9));
        c.maxLevel = 14;
        c.settings.GM_Level = 16;
        // Level 16 is above maxLevel 14, so ScaleChanged lowers it to 14; the centre pixel must
        // still map to the map file's position.
        c.ScaleChanged();
        Assert.Equal(14, c.settings.GM_Level);
        Assert.InRange(c.XToGeo(256), 30.29, 30.31);
        Assert.InRange(c.YToGeo(256), 59.89, 59.91);
    }

    [Fact]
    public void Maps_DownloadQueue_UnreachableTileIsMarkedBadAndNotQueuedAgain()
    {
        // Nothing listens on the stand-in's port + 1... taken from a closed listener instead.
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        // The port of a listener that is stopped at once is unlikely to have anything listening on
        // it.
        l.Start();
        int dead = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        GM_control c = Control(MapFile("GIS_Server", "127.0.0.1:" + dead, 12, 56.25, 58.0));
        using (var bmp = new Bitmap(512, 512))
        using (var g = Graphics.FromImage(bmp))
        {
            c.DrawMap(g);
            // Waits until at least one tile is recorded as bad and no download is running, so the
            // count read next is final.
            Assert.True(WaitFor(() => c.download.BaseLayer.badFiles.Count > 0 && !c.NowDownloading, 20000));
            int bad = c.download.BaseLayer.badFiles.Count;
            // A second draw over the same tiles must queue nothing: files stays empty and badFiles
            // keeps its count.
            c.DrawMap(g);
            Thread.Sleep(300);
            Assert.Empty(c.download.BaseLayer.files);
            Assert.Equal(bad, c.download.BaseLayer.badFiles.Count);
        }
    }

    [Fact]
    public void Maps_DownloadQueue_TileFetchedAgainOnceItsFileIsGone()
    {
        GM_control c = Control(MapFile("GIS_Server", "127.0.0.1:" + tiles.Port, 12, 56.25, 58.0));
        string key;
        string path = c.TilePath(GM_BaseType.GIS_Server, 2700, 1200, 12, out key);
        // Queues the key directly, without drawing.
        c.download.AddGisServer(key, 12);
        // Waits for the queue to go idle, so the second AddGisServer does not overlap the first
        // download.
        Assert.True(WaitFor(() => File.Exists(path) && !c.NowDownloading, 20000), "tile not downloaded");
        File.Delete(path);
        // With the cached file deleted, the same key must be fetched again.
        c.download.AddGisServer(key, 12);
        Assert.True(WaitFor(() => File.Exists(path), 20000), "tile not downloaded again");
    }

    [Fact]
    public void Maps_Visicom_NoDownloadWithoutKey()
    {
        // The map file gives Visicom no key, so drawing must neither queue nor start any download.
        GM_control c = Control(MapFile("Visicom", "", 12, 30.5, 50.45));
        using (var bmp = new Bitmap(512, 512))
        using (var g = Graphics.FromImage(bmp))
        {
            c.DrawMap(g);
            Assert.Empty(c.download.BaseLayer.files);
            Assert.Empty(c.download.BaseLayer.inProgress);
        }
    }
}

/// <summary>
/// gisCanva on a 400 x 400 bitmap with a plain linear map: x = (lon - 30) * 1000,
/// y = (60 - lat) * 1000, scale 200 m/cm.
/// </summary>
public class OverlayTests
{
    static gisOverlay.gisCanva Canva()
    {
        var c = new gisOverlay.gisCanva(null);
        // For example, lon 30.1 and lat 59.9 map to pixel (100, 100); the extent 30..30.4 by
        // 59.6..60 at 0.001 degrees per pixel fills the 400 px bitmap.
        c.OverlayConvertPoint += (lon, lat) => new Point((int)Math.Round((lon - 30) * 1000), (int)Math.Round((60 - lat) * 1000));
        c.OverlayMapScale += () => 200;
        c.OverlayMapPozition += (ref double lo1, ref double la1, ref double lo2, ref double la2) => { lo1 = 30; la1 = 60; lo2 = 30.4; la2 = 59.6; };
        c.OverlayMapResolution += (ref double rx, ref double ry) => { rx = 0.001; ry = 0.001; };
        return c;
    }

    static FM_Library.fmAlarmFeature Feature(long uid, FM_Library.fmAlarmFeatureEnum type, params double[] lonlat)
    {
        var f = new FM_Library.fmAlarmFeature { Uid = uid, FeatureType = type, Name = "f" + uid };
        // Values are read as lon, lat pairs; an odd count throws IndexOutOfRangeException on the
        // last lonlat[i + 1].
        for (int i = 0; i < lonlat.Length; i += 2)
            f.Points.Add(new FM_Library.fmAlarmFeaturePoint { Lon = lonlat[i], Lat = lonlat[i + 1] });
        return f;
    }

    static Bitmap Paint(gisOverlay.gisCanva c)
    {
        var bmp = new Bitmap(400, 400);
        using (var g = Graphics.FromImage(bmp))
        {
            // A white background lets the tests tell drawn pixels from untouched ones.
            g.Clear(Color.White);
            c.refresh(g);
        }
        return bmp;
    }

    static FM_Library.fmTrackPoint[] Track(double lon, double lat, double step, int n, double speed, int minutes)
    {
        var pts = new FM_Library.fmTrackPoint[n];
        // Points run east by step degrees at one latitude, minutes apart, from one fixed start
        // time.
        for (int i = 0; i < n; i++)
            pts[i] = new FM_Library.fmTrackPoint { Uid = i, Lon = lon + i * step, Lat = lat, speed = speed,
                time = new DateTime(2024, 5, 1, 10, 0, 0).AddMinutes(i * minutes), Status = FM_Library.fmPriorityEnum.P_Normal };
        return pts;
    }

    static double[,] Geo(FM_Library.fmTrackPoint[] pts)
    {
        var g = new double[pts.Length, 2];
        for (int i = 0; i < pts.Length; i++) { g[i, 0] = pts[i].Lon; g[i, 1] = pts[i].Lat; }
        return g;
    }

    [Fact]
    public void Maps_CanvaDrawsCarTraceAndZoneThroughDelegates()
    {
        var c = Canva();
        // The square 30.1-30.2 by 59.8-59.9 covers pixels 100-200 on both axes, so (150, 150) lies
        // inside it.
        c.AddAlarmZone(Feature(1, FM_Library.fmAlarmFeatureEnum.AF_ForbiddenZone, 30.1, 59.9, 30.2, 59.9, 30.2, 59.8, 30.1, 59.8));
        c.CloseAlarmZone(1);
        // Latitude 59.95 is y = 50; the line spans x 50-350, and y = 70 is 20 px off it.
        c.AddTrace(Feature(2, FM_Library.fmAlarmFeatureEnum.AF_Track, 30.05, 59.95, 30.35, 59.95));
        var car = new FM_Library.fmObject { Uid = 7, Name = "A1", Lon = 30.3, Lat = 59.7, Type = FM_Library.fmObjectTypeEnum.OT_Car,
            Status = FM_Library.fmPriorityEnum.P_Normal, ShowOnMap = true };
        // The car maps to (300, 300); x 292 is 8 px left, on the frame of a 16 px icon.
        c.ShowCar(car, car.Lon, car.Lat);
        // a default-type object is its status dot, drawn around its point as the other types are
        var other = new FM_Library.fmObject { Uid = 8, Name = "A2", Lon = 30.05, Lat = 59.7, Type = FM_Library.fmObjectTypeEnum.OT_Reserved,
            Status = FM_Library.fmPriorityEnum.P_Normal, ShowOnMap = true };
        // This object maps to (50, 300); x 45 is 5 px left of it.
        c.ShowCar(other, other.Lon, other.Lat);
        using (Bitmap bmp = Paint(c))
        {
            // Closed forbidden zone: filled half-transparent red at (150, 150).
            Color zone = bmp.GetPixel(150, 150);
            Assert.True(zone.R > 200 && zone.G < 160 && zone.B < 160, zone.ToString());
            // Trace: a line along y = 50.
            Assert.NotEqual(Color.White.ToArgb(), bmp.GetPixel(200, 50).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(200, 70).ToArgb());
            // Car icon (16 px placeholder, grey frame) centred on (300, 300).
            Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), bmp.GetPixel(292, 300).ToArgb());
            // Dot placeholder (16 px, grey frame) from (-5, -5) around (50, 300).
            Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), bmp.GetPixel(45, 300).ToArgb());
        }
        // After deletion the zone's pixel must be white again.
        c.DeleteAlarmZone(1);
        using (Bitmap bmp = Paint(c))
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(150, 150).ToArgb());
    }

    [Fact]
    public void Maps_ToolTip_AlarmZoneKeepsFarmZoneUnderCursor()
    {
        var tt = new gisOverlay.gnToolTip { canva = Canva() };
        tt.TTAZs.Add(new gisOverlay.gnAlarmZone { name = "Z1", AlarmInfo = Feature(3, FM_Library.fmAlarmFeatureEnum.AF_AllowZone) });
        tt.TTAgroZs.Add(new gisOverlay.gnAgroZone { name = "F1", AgroInfo = new FM_Library.fmAgroZone { culture = new FM_Library.fmAgroCulture { name = "Wheat" } } });
        // The text must name both zones, with the agro zone's culture on the line after its name.
        string text = tt.fillTT();
        Assert.Contains("Z1", text);
        Assert.Contains("F1\nКультура: Wheat", text);
    }

    [Fact]
    public void Maps_AlarmZone_HitTestInsideOutsideConvexZone()
    {
        var c = Canva();
        var z = new gisOverlay.gnAlarmZone { canva = c, complete = true, AlarmInfo = Feature(3, FM_Library.fmAlarmFeatureEnum.AF_AllowZone) };
        foreach (var p in new[] { new[] { 30.1, 59.9 }, new[] { 30.2, 59.9 }, new[] { 30.2, 59.8 }, new[] { 30.1, 59.8 } })
            z.points.Add(new gisOverlay.gnBaseObject { inMapCoord_X = p[0], inMapCoord_Y = p[1] });
        using (var bmp = new Bitmap(400, 400))
        using (var g = Graphics.FromImage(bmp))
        {
            c.refresh(g);
            // Refresh and Show place the zone on screen before IsSel tests screen points.
            z.Show(true);
        }
        // IsSel also sets Selected on a hit.
        Assert.True(z.IsSel(150, 150));
        Assert.True(z.Selected);
        Assert.False(z.IsSel(250, 150));
        // y = 99 is one pixel above the top edge at 100.
        Assert.False(z.IsSel(150, 99));
    }

    [Fact]
    public void Maps_GetObjectFromCanva_FindsCarNearItsScreenPoint()
    {
        var c = Canva();
        // The car maps to (200, 200).
        var car = new FM_Library.fmObject { Uid = 9, Name = "B", Lon = 30.2, Lat = 59.8, ShowOnMap = true };
        c.ShowCar(car, car.Lon, car.Lat);
        Paint(c).Dispose();
        // (205, 195) is within reach of the car; (215, 200), 15 px away, is not.
        Assert.Equal(new System.Collections.Generic.List<long> { 9 }, c.GetObjectFromCanva(205, 195));
        Assert.Empty(c.GetObjectFromCanva(215, 200));
        // A car outside the visible extent is never hit.
        car.Lon = 30.5;
        // Longitude 30.5 maps to x = 500, beyond the 400 px extent.
        Paint(c).Dispose();
        Assert.Empty(c.GetObjectFromCanva(500, 200));
    }

    [Fact]
    public void Maps_ShowRoute_SlowPointsOverThreeMinutesMakeParking()
    {
        var c = Canva();
        var moving = Track(30.05, 59.7, 0.01, 3, 40, 1);
        var stopped = Track(30.08, 59.7, 0.0, 5, 0, 1);
        var pts = new FM_Library.fmTrackPoint[8];
        moving.CopyTo(pts, 0);
        // The stopped points start one minute after the last moving point and span four minutes at
        // speed 0; lon 30.08 is one more 0.01 step east, so three steps are driven.
        for (int i = 0; i < 5; i++) { stopped[i].time = moving[2].time.AddMinutes(i + 1); pts[3 + i] = stopped[i]; }
        c.ShowRoute(5, Color.Blue, pts, Geo(pts), 0);
        var car = c.cars.findCar(5);
        // One route point per track point: 3 moving plus 5 stopped.
        Assert.Equal(8, car.BOs.Count);
        var last = (gisOverlay.gnRoutePoint)car.BOs[7];
        Assert.NotNull(last.StopUnit);
        Assert.True(last.StopUnit.isParking());
        Assert.Equal(5, last.StopUnit.StopPoints.Count);
        // Straight-line distance: three steps of 0.01 degree of longitude at 59.7 N (about 563 m each).
        Assert.InRange(last.TotalDistance, 1660, 1720);
    }

    [Fact]
    public void Maps_AZTrack_TwoClicksGiveSliceInTrackOrder()
    {
        var c = Canva();
        // Six points at x = 50, 100, ..., 300 and y = 300; (10, 10) is near none of them.
        var pts = Track(30.05, 59.7, 0.05, 6, 40, 1);
        c.ShowRoute(6, Color.Blue, pts, Geo(pts), 0);
        Paint(c).Dispose();
        Assert.Null(c.GetAZTrackFromCanva(6, 10, 10));
        // Later point first: the slice still runs from the earlier to the later point.
        gisOverlay.ovAZTrack first = c.GetAZTrackFromCanva(6, 250, 300);
        Assert.Same(pts[4], first.A);
        Assert.Null(first.Z);
        gisOverlay.ovAZTrack slice = c.GetAZTrackFromCanva(6, 100, 300);
        Assert.Same(pts[1], slice.A);
        Assert.Same(pts[4], slice.Z);
        var car = c.cars.findCar(6);
        // The slice distance must equal the difference of the cumulative distances at points 4 and
        // 1, to six decimals.
        Assert.Equal(((gisOverlay.gnRoutePoint)car.BOs[4]).TotalDistance - ((gisOverlay.gnRoutePoint)car.BOs[1]).TotalDistance, slice.dist, 6);
    }
}
