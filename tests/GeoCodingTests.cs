using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using GeoCoding;
using Xunit;

/// <summary>
/// Starts the geocoding web services stand-in (stubs/geoservices) on a free port with the place list
/// tests/data/geocoding/places.csv and key "k", and makes it the default web proxy, so GeoCoder's fixed
/// hosts reach it. Nominatim is reached directly through setOSM.
/// </summary>
public class GeoServicesFixture : IDisposable
{
    public readonly int Port;
    readonly Process proc;
    /// <summary>
    /// WebRequest.DefaultWebProxy is shared by every request in the domain, so the earlier value is
    /// kept and restored in Dispose.
    /// </summary>
    readonly IWebProxy oldProxy;

    public GeoServicesFixture()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the build output folder until the script is found; past the file-system
        // root GetDirectoryName returns null and Path.Combine throws.
        while (!File.Exists(Path.Combine(root, "stubs", "geoservices", "geoservices.py")))
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        var psi = new ProcessStartInfo("python3", string.Format("\"{0}\" --port 0 --key k --places \"{1}\"",
            Path.Combine(root, "stubs", "geoservices", "geoservices.py"),
            Path.Combine(root, "tests", "data", "geocoding", "places.csv")))
        { UseShellExecute = false, RedirectStandardOutput = true };
        proc = Process.Start(psi);
        string line = proc.StandardOutput.ReadLine();
        if (line == null)
            throw new InvalidOperationException("geoservices stand-in did not start");
        Port = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
        oldProxy = WebRequest.DefaultWebProxy;
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port, true);
    }

    public GeoCoder NewGeoCoder(string google, string yandex, string visicom, string cloudMade)
    {
        var geo = new GeoCoder();
        geo.setGoogle(google);
        geo.setYandex(yandex);
        geo.setVisicom(visicom);
        geo.setCloudMade(cloudMade);
        geo.setOSM("http://127.0.0.1:" + Port + "/nominatim/");
        return geo;
    }

    public void Dispose()
    {
        // The proxy is restored before the process is killed, and WaitForExit makes sure it has
        // ended before another fixture starts.
        WebRequest.DefaultWebProxy = oldProxy;
        proc.Kill();
        proc.WaitForExit();
    }
}

public class GeoCodingTests : IClassFixture<GeoServicesFixture>
{
    readonly GeoServicesFixture svc;

    public GeoCodingTests(GeoServicesFixture svc)
    {
        this.svc = svc;
    }

    // Google rejects its key (status 610), Yandex finds the house.
    [Fact]
    public void ForwardGeocodingFallsBackToYandex()
    {
        var geo = svc.NewGeoCoder("wrong", "k", "", "");
        // Null as second argument: no separate address text is given for Nominatim (compare the
        // call with two texts below).
        GeoCoderInfo r = geo.GetGeo("Москва, ул. Тверская, 13", null);
        Assert.Equal("Yandex", r.Source);
        Assert.Equal(9, r.Accuracy);
        Assert.Equal(55.7616, r.Lat, 4);
        Assert.Equal(37.6094, r.Lon, 4);
        Assert.Equal("Россия, Москва, ул. Тверская, 13", r.Place);
        Assert.Equal(1, geo.CounterYandex);
    }

    [Fact]
    public void GoogleStreetLevelIsAcceptedWithoutAskingYandex()
    {
        var geo = svc.NewGeoCoder("k", "k", "", "");
        GeoCoderInfo r = geo.GetGeo("Москва Арбат", null);
        Assert.Equal("Google", r.Source);
        Assert.Equal(6, r.Accuracy);
        // The expected latitude is the midpoint of two latitudes, 55.75045.
        Assert.Equal((55.7515 + 55.7494) / 2, r.Lat, 4);
        // Zero requests proves Yandex was never asked once Google's answer passed.
        Assert.Equal(0, geo.CounterYandexRequests);
    }

    // City-only answers (Google 4, Yandex "other") fail their thresholds; Nominatim is asked with its own text.
    [Fact]
    public void CityLevelAnswersFallThroughToNominatimWithItsOwnAddress()
    {
        var geo = svc.NewGeoCoder("k", "k", "", "");
        // Nominatim gets the second text, so its Kyiv result shows that text was used, not the
        // first.
        GeoCoderInfo r = geo.GetGeo("Москва", "Киев, Крещатик 22");
        Assert.Equal("Nominatim", r.Source);
        Assert.Equal(8, r.Accuracy);
        Assert.Equal(50.4501, r.Lat, 4);
        Assert.Equal(30.5234, r.Lon, 4);
        Assert.Equal("22, ул. Крещатик, Киев, Украина", r.Place);
    }

    [Fact]
    public void UnknownAddressGivesAccuracyZero()
    {
        var geo = svc.NewGeoCoder("k", "k", "", "");
        GeoCoderInfo r = geo.GetGeo("Лондон, Бейкер-стрит 221", null);
        // One empty result, after one request each to Yandex and Nominatim.
        Assert.Equal(0, r.Accuracy);
        Assert.Equal(1, geo.CounterEmpty);
        Assert.Equal(1, geo.CounterYandexRequests);
        Assert.Equal(1, geo.CounterNominatimRequests);
    }

    [Fact]
    public void RejectedGoogleKeyIsNotUsedAgain()
    {
        var geo = svc.NewGeoCoder("wrong", "", "", "");
        Assert.Equal(0, geo.GetGeoGoogle("Москва, Тверская 1").Accuracy);
        Assert.Equal(0, geo.GetGeoGoogle("Москва, Тверская 1").Accuracy);
        // Two calls but one request: once Google rejects the key, the second call returns accuracy
        // 0 without asking.
        Assert.Equal(1, geo.CounterGoogleRequests);
    }

    // A Nominatim error (no place in the reply) pauses the service for the following calls.
    [Fact]
    public void NominatimErrorPausesFollowingCalls()
    {
        var geo = svc.NewGeoCoder("", "", "", "");
        Assert.Equal(0, geo.GetGeoNominatim("Лондон").Accuracy);
        Assert.Equal(0, geo.GetGeoNominatim("Москва, Тверская 1").Accuracy);
        Assert.Equal(1, geo.CounterNominatimRequests);
        // The second call is not sent: one request, counted as one error.
        Assert.Equal(1, geo.CounterNominatimError);
    }

    // A point 13 m from a house; Google names it.
    [Fact]
    public void ReverseGeocodingNamesNearestHouse()
    {
        var geo = svc.NewGeoCoder("k", "k", "k", "");
        // Longitude comes first; the returned coordinates are the house's (55.7572, 37.6134), not
        // the queried point's.
        GeoCoderInfo r = geo.GetAddress(37.6135, 55.7573);
        Assert.Equal("Google", r.Source);
        Assert.Equal(8, r.Accuracy);
        Assert.Equal("ул. Тверская, 1, Москва, Россия", r.Place);
        Assert.Equal(55.7572, r.Lat, 4);
        Assert.Equal(37.6134, r.Lon, 4);
    }

    // 2.2 km from the nearest house: Google and Yandex give the city only, Visicom is over 1000 m.
    [Fact]
    public void ReverseFarPointFallsThroughToNominatim()
    {
        var geo = svc.NewGeoCoder("k", "k", "k", "");
        GeoCoderInfo r = geo.GetAddress(37.60, 55.73);
        Assert.Equal("Nominatim", r.Source);
        Assert.Equal("Москва", r.Place);
        // Visicom was asked once and its answer refused for distance before Nominatim was asked.
        Assert.Equal(1, geo.CounterVisicomRequests);
        Assert.Equal(1, geo.CounterNominatimRequests);
    }

    [Fact]
    public void ReverseVisicomWithinOneKilometreIsAccepted()
    {
        var geo = svc.NewGeoCoder("", "", "k", "");
        GeoCoderInfo r = geo.GetAddress(37.6134, 55.7545);
        Assert.Equal("Visicom", r.Source);
        Assert.Equal(6, r.Accuracy);
        Assert.Equal("Москва, ул. Тверская, 1", r.Place);
        // The result keeps the queried latitude to six places.
        Assert.Equal(55.7545, r.Lat, 6);
    }

    // A server set by setOSM is asked at its own search and reverse endpoints, as the default one.
    [Fact]
    public void CustomNominatimServerAnswersSearchAndReverse()
    {
        var geo = svc.NewGeoCoder("", "", "", "");
        Assert.Equal(55.7572, geo.GetGeoNominatim("Москва, Тверская 1").Lat, 4);
        Assert.Equal("Москва, ул. Тверская, 1", geo.GetAddressNominatim(37.6135, 55.7573).Place);
    }

    [Fact]
    public void NominatimReverseJoinsPartsWithoutCountry()
    {
        var geo = svc.NewGeoCoder("", "", "", "");
        GeoCoderInfo r = geo.GetAddressNominatim(37.6135, 55.7573);
        Assert.Equal("Москва, ул. Тверская, 1", r.Place);
        Assert.Equal(55.7573, r.Lat, 6);
    }

    [Fact]
    public void VisicomKeyCheck()
    {
        Assert.True(svc.NewGeoCoder("", "", "k", "").CheckApiKeyVisicom());
        Assert.False(svc.NewGeoCoder("", "", "wrong", "").CheckApiKeyVisicom());
    }

    // Route start -> one transit point -> stop, as GPX.
    [Fact]
    public void CloudMadeRouteReturnsTrackAndDistance()
    {
        var geo = svc.NewGeoCoder("", "", "", "k");
        List<double> lats, lons;
        double dist;
        // Start, one transit point, then stop; the track starts at the start point, ends at the
        // stop at index 5, and has 6 points.
        string gpx = geo.GetCloudMadeRoute(55.7572, 37.6134, 55.7494, 37.5872,
            new List<double> { 55.75 }, new List<double> { 37.60 }, true, out lats, out lons, out dist);
        Assert.Contains("<gpx", gpx);
        Assert.Equal(6, lats.Count);
        Assert.Equal(55.7572, lats[0], 6);
        Assert.Equal(37.6134, lons[0], 6);
        Assert.Equal(55.7494, lats[5], 6);
        Assert.Equal(1963, dist);
    }

    [Fact]
    public void CloudMadeWrongKeyIsDropped()
    {
        var geo = svc.NewGeoCoder("", "", "", "wrong");
        List<double> lats, lons;
        double dist;
        Assert.Contains("Wrong apikey", geo.GetCloudMadeRoute(55.7572, 37.6134, 55.7494, 37.5872, null, null, false, out lats, out lons, out dist));
        // After the refused key the second call returns an empty string and an empty track without
        // using it.
        Assert.Equal("", geo.GetCloudMadeRoute(55.7572, 37.6134, 55.7494, 37.5872, null, null, false, out lats, out lons, out dist));
        Assert.Empty(lats);
    }

    // Stop order; the transit points are given far stop first.
    [Fact]
    public void MapQuestOrdersStops()
    {
        var geo = svc.NewGeoCoder("", "", "", "");
        List<int> order = geo.GetMapQuestRouteOptim(55.7572, 37.6134, 55.7494, 37.5872,
            new List<double> { 55.7515, 55.7616 }, new List<double> { 37.5965, 37.6094 }, true, true);
        // Start is 0 and stop 3; the transit points, given far stop first, are visited in reverse
        // order. Null transit lists give null.
        Assert.Equal(new List<int> { 0, 2, 1, 3 }, order);
        Assert.Null(geo.GetMapQuestRouteOptim(55.7572, 37.6134, 55.7494, 37.5872, null, null, true, false));
    }
}
