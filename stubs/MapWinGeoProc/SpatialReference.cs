// Stand-in for MapWinGeoProc (MapWindow GIS geoprocessing library): only
// SpatialReference.ProjectPoint, which the callers use to turn WGS84 degrees into UTM metres (field
// areas) and shapefile coordinates into degrees. The proj4 strings are read here and the
// transformation itself is done by ProjNET.
using System;
using System.Collections.Generic;
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace MapWinGeoProc
{
    public class SpatialReference
    {
        private static readonly CoordinateSystemFactory csFactory = new CoordinateSystemFactory();
        private static readonly CoordinateTransformationFactory ctFactory = new CoordinateTransformationFactory();
        private static readonly Dictionary<string, ICoordinateTransformation> cache =
            new Dictionary<string, ICoordinateTransformation>();

        /// <summary>
        /// Projects the point (x, y) in place from the system given by the proj4 string
        /// sourceProj to the one given by destProj. Understood: +proj=longlat/latlong, +proj=utm
        /// (+zone, +south) and +proj=tmerc (+lat_0 +lon_0 +k +x_0 +y_0), on +ellps WGS84, GRS80
        /// or krass (+datum WGS84). Returns false, leaving x and y as they were, for anything else.
        /// </summary>
        public static bool ProjectPoint(ref double x, ref double y, string sourceProj, string destProj)
        {
            try
            {
                ICoordinateTransformation ct;
                string key = sourceProj + "|" + destProj;
                lock (cache)
                {
                    if (!cache.TryGetValue(key, out ct))
                    {
                        CoordinateSystem src = fromProj4(sourceProj);
                        CoordinateSystem dst = fromProj4(destProj);
                        if (src == null || dst == null) return false;
                        ct = ctFactory.CreateFromCoordinateSystems(src, dst);
                        cache[key] = ct;
                    }
                }
                double[] p = ct.MathTransform.Transform(new double[] { x, y });
                if (double.IsNaN(p[0]) || double.IsNaN(p[1]) || double.IsInfinity(p[0]) || double.IsInfinity(p[1]))
                    return false;
                x = p[0];
                y = p[1];
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static CoordinateSystem fromProj4(string proj4)
        {
            if (string.IsNullOrEmpty(proj4)) return null;
            Dictionary<string, string> prm = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in proj4.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string t = part.TrimStart('+');
                int eq = t.IndexOf('=');
                if (eq < 0) prm[t] = "";
                else prm[t.Substring(0, eq)] = t.Substring(eq + 1);
            }

            string proj;
            if (!prm.TryGetValue("proj", out proj)) return null;

            string ellps;
            // A +datum value is used only as an ellipsoid name here, so +datum=WGS84 is accepted
            // but other PROJ datum names give null.
            if (!prm.TryGetValue("ellps", out ellps) && !prm.TryGetValue("datum", out ellps)) ellps = "WGS84";
            string spheroid;
            switch (ellps.ToUpperInvariant())
            {
                case "WGS84": spheroid = "SPHEROID[\"WGS 84\",6378137,298.257223563]"; break;
                case "GRS80": spheroid = "SPHEROID[\"GRS 1980\",6378137,298.257222101]"; break;
                case "KRASS": spheroid = "SPHEROID[\"Krassowsky 1940\",6378245,298.3]"; break;
                default: return null;
            }
            // Any +towgs84 parameter is ignored in this stub, and every ellipsoid gets a zero
            // shift to WGS84, so a krass system moves with no datum shift. PROJ.4 applies the
            // +towgs84 values of a proj4 string.
            string geog = "GEOGCS[\"" + ellps + "\",DATUM[\"" + ellps + "\"," + spheroid
                + ",TOWGS84[0,0,0,0,0,0,0]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";

            string wkt;
            switch (proj.ToLowerInvariant())
            {
                case "longlat":
                case "latlong":
                case "lonlat":
                case "latlon":
                    wkt = geog;
                    break;
                case "utm":
                    {
                        string zs;
                        if (!prm.TryGetValue("zone", out zs)) return null;
                        int zone = int.Parse(zs, CultureInfo.InvariantCulture);
                        if (zone < 1 || zone > 60) return null;
                        bool south = prm.ContainsKey("south");
                        wkt = tmerc(geog, "UTM zone " + zone + (south ? "S" : "N"),
                            0, zone * 6 - 183, 0.9996, 500000, south ? 10000000 : 0);
                        break;
                    }
                case "tmerc":
                    wkt = tmerc(geog, "Transverse Mercator",
                        num(prm, "lat_0"), num(prm, "lon_0"), prm.ContainsKey("k") ? num(prm, "k") : num(prm, "k_0", 1),
                        num(prm, "x_0"), num(prm, "y_0"));
                    break;
                default:
                    return null;
            }
            // A +units parameter is never read, so every projected system here is in metres,
            // whereas PROJ.4 honours +units such as us-ft.
            return csFactory.CreateFromWkt(wkt);
        }

        private static double num(Dictionary<string, string> prm, string name, double def = 0)
        {
            string v;
            if (!prm.TryGetValue(name, out v)) return def;
            return double.Parse(v, CultureInfo.InvariantCulture);
        }

        private static string tmerc(string geog, string name, double lat0, double lon0, double k, double x0, double y0)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "PROJCS[\"{0}\",{1},PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",{2}],"
                + "PARAMETER[\"central_meridian\",{3}],PARAMETER[\"scale_factor\",{4}],PARAMETER[\"false_easting\",{5}],"
                + "PARAMETER[\"false_northing\",{6}],UNIT[\"metre\",1]]",
                name, geog, lat0, lon0, k, x0, y0);
        }
    }
}
