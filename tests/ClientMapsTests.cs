extern alias client;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FM_Library;
using Xunit;
using client::ZenlaTor;

/// <summary>
/// The client's map windows (005): MapsPattern's dispatch to the GM map window, following the
/// object in focus, and the WinGIS map file.
/// </summary>
public class ClientMapsTests
{
    static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "clientmaps" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// A GM map window on an offline map file (no tile is fetched).
    /// </summary>
    static GMForm GmMap(string dir)
    {
        string file = Path.Combine(dir, "test.gm");
        File.WriteAllLines(file, new[] { "BaseType=OSM_Mapnik", "isOnline=False", "CacheDir=" + Path.Combine(dir, "GM"), "GM_Level=12", "MapLon=56.25", "MapLat=58" });
        GMForm form = new GMForm();
        form.ClientSize = new Size(512, 512);
        GMClass.LoadMap(form, file);
        Assert.Equal(new Size(512, 512), form.MainMap.Size);
        return form;
    }

    [Fact]
    public void Maps_GMFormCentresAndFollowsTheObjectInFocus()
    {
        GMForm form = GmMap(TempDir());
        // The map file's position is the centre of the window.
        Assert.InRange(form.MainMap.GeoToX(56.25), 255, 257);
        Assert.InRange(form.MainMap.GeoToY(58.0), 255, 257);

        // MapsPattern takes latitude first; the GM engine longitude first.
        MapsPattern.SetMapCenter(form, 57.9, 56.4);
        Assert.InRange(form.MainMap.GeoToX(56.4), 255, 257);
        Assert.InRange(form.MainMap.GeoToY(57.9), 255, 257);

        fmObject car = new fmObject();
        car.Uid = 7; car.Name = "7"; car.Lat = 58.05; car.Lon = 56.3;
        fmObjectGroup g = new fmObjectGroup();
        g.fmObjects = new List<fmObject> { car };
        fmObjectGroupsGroup groups = new fmObjectGroupsGroup();
        groups.Groups.Add(g);

        // Drawn without focus, the object does not move the map.
        MapsPattern.PaintObjects(form, groups);
        Assert.InRange(form.MainMap.GeoToX(56.4), 255, 257);

        // In focus, each new position is brought to the centre.
        MapsPattern.SetFocusedObject(form, 7);
        Assert.Equal(7, MapsPattern.GetObservableObject(form));
        MapsPattern.PaintObjects(form, groups);
        Assert.InRange(form.MainMap.GeoToX(56.3), 255, 257);
        Assert.InRange(form.MainMap.GeoToY(58.05), 255, 257);
        car.Lat = 58.1; car.Lon = 56.35;
        MapsPattern.PaintObjects(form, groups);
        Assert.InRange(form.MainMap.GeoToX(56.35), 255, 257);
        Assert.InRange(form.MainMap.GeoToY(58.1), 255, 257);

        // A window type MapsPattern does not know gets no observed object.
        Assert.Equal(-1, MapsPattern.GetObservableObject(new Form()));
    }

    [Fact]
    public void Maps_GMTraceLengthLeavesOutAPointWithoutAFix()
    {
        GMForm form = GmMap(TempDir());
        fmObject car = new fmObject();
        car.Uid = 8; car.Name = "8";
        // Two fixes 0.01 deg of latitude apart, then a point without a fix, stored as (0, 0).
        List<fmTrackPoint> pts = new List<fmTrackPoint>();
        foreach (double[] c in new[] { new[] { 58.0, 56.3 }, new[] { 58.01, 56.3 }, new[] { 0.0, 0.0 } })
            pts.Add(new fmTrackPoint { Lat = c[0], Lon = c[1], speed = 40, time = new DateTime(2024, 5, 1, 8, pts.Count, 0) });
        GMClass.PaintTrace(form, pts, car, Color.Blue);
        Assert.Equal(new CountDistanceClass().Distance(58.0, 56.3, 58.01, 56.3, 0, 0), form.TraceInfo.TraceLength, 3);
    }

    [Fact]
    public void Maps_GmoClearingAnAgroZoneRemovesItAndLeavesTheAlarmZoneOfTheSameUid()
    {
        using (GMO_Form form = new GMO_Form())
        {
            fmAgroZone agro = new fmAgroZone { Uid = 32, Name = "Поле" };
            form.AddAlarmZone(new fmAlarmFeature { Uid = 32, FeatureType = fmAlarmFeatureEnum.AF_ForbiddenZone });
            MapsPattern.paintAgroZone(form, agro);
            Assert.Single(form.AgroZones.AgroZones);
            MapsPattern.clearAgroZone(form, agro);
            Assert.Empty(form.AgroZones.AgroZones);
            Assert.Equal(new List<long> { 32 }, form.GetAlarmZones(fmAlarmFeatureEnum.AF_ForbiddenZone));
        }
    }

    [Fact]
    public void Maps_WinGisMapFileKeepsLayersInOrderWithTheirParameters()
    {
        string dir = TempDir();
        WinGisMapClass map = new WinGisMapClass();
        WinGisLayerClass roads = new WinGisLayerClass();
        roads.LayerName = "roads"; roads.LayerPath = "roads.shp";
        roads.LayerParams.fillColor = Color.FromArgb(255, 10, 20, 30);
        roads.LayerParams.MaxScaleVisible = 5000;
        WinGisLayerClass houses = new WinGisLayerClass();
        houses.LayerName = "houses"; houses.LayerPath = Path.Combine(dir, "sub", "houses.shp");
        map.AddLayer(roads);
        map.AddLayer(houses);
        map.xMin = 56; map.yMin = 57; map.xMax = 57; map.yMax = 58;
        string file = Path.Combine(dir, "city.fm2");
        map.Serialize(file);

        WinGisMapClass read = new WinGisMapClass();
        read.Deserialize(file);
        Assert.Equal(new[] { "roads", "houses" }, read.Layers.ConvertAll(l => l.LayerName).ToArray());
        Assert.True(read.MapLayers.ContainsKey("houses"));
        // A layer file named without a folder is looked up beside the map file.
        Assert.Equal(Path.Combine(dir, "roads.shp"), read.Layers[0].LayerPath);
        Assert.Equal(Path.Combine(dir, "sub", "houses.shp"), read.Layers[1].LayerPath);
        // Colours go through the file as ARGB numbers.
        Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), read.Layers[0].LayerParams.fillColor.ToArgb());
        Assert.Equal(5000, read.Layers[0].LayerParams.MaxScaleVisible);
        Assert.Equal(58, read.yMax);
        Assert.Equal(file, read.MapPath);
    }
}
