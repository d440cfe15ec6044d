/*
 * Defines tile sources for the Yahoo map, satellite and overlay layers and for an in-house GIS
 * server. Each is a map_base subclass that turns a tile position and zoom into two strings: a file
 * path under Stuff.CachePath for the local tile cache, and a URL for download. Each constructor
 * fills the base fields (display names, URL prefix and host suffix, referer, attribution), and the
 * two overrides join those fields with the tile X, Y and zoom. GMO picks these classes by the full
 * type name stored in the settings and writes that name back on each map change, so renaming a
 * class stops a saved choice from matching.
 */
using System.Drawing;
using System.Windows.Forms;


using FM_Library;
using LanviNo;
namespace GMO
{
    namespace Maps
    {
        class Yahoo_Map : map_base
        {
            internal Yahoo_Map()
            {
                Name = "Карта Yahoo";
                CBName = "Карта";
                Pref = "http://maps";
                url = ".yimg.com/hx/tl?b=1&v=4.3&.intl=ru";
                Referer = "http://maps.yahoo.com/";
                LycText = "Data © 2009 NAVTEQ – ";
                LycUrl = "http://info.yahoo.com/legal/us/yahoo/maps/mapstou/mapstou-278.html";
                string gmVer = getVerString("hm");
                // When getVerString returns a non-empty string for this key, that string replaces
                // the whole host suffix after ".yimg."; an empty result keeps the suffix set
                // above.
                if (gmVer != "") this.url = ".yimg." + gmVer;
            }

            /// <summary>
            /// The cache folder is the zoom as two digits, while the file name carries zoom minus
            /// one: tile (5,7) at zoom 4 gives CachePath\YahooMap\04\x=5&amp;y=7&amp;z=3.png.
            /// </summary>
            internal override string getFileString(Point P, int zoom)
            {
                string x = string.Format("x={0}&y={1}&z={2}",
                            P.X.ToString(), P.Y.ToString(), (zoom - 1).ToString());
                return (Stuff.CachePath + string.Format("\\YahooMap\\{0}\\{1}.png", zoom.ToString("D2"), x));
            }

            /// <summary>
            /// The URL is Pref, then whatever GetServerNum returns for this tile with 2 as its
            /// second argument, then the host suffix and the tile query, where z is again zoom
            /// minus one.
            /// </summary>
            internal override string getTilePathString(Point P, int zoom)
            {
                string tileStr = string.Format("&x={0}&y={1}&z={2}",
                               P.X.ToString(), P.Y.ToString(), (zoom - 1).ToString());

                return string.Format("{0}{1}{2}{3}",
                                    Pref, GetServerNum(P, 2), url, tileStr);
            }
        }

        class Yahoo_Sat : map_base
        {
            internal Yahoo_Sat()
            {
                Name = "Спутниковые снимки Yahoo";
                CBName = "Спутник";
                Pref = "http://maps";
                url = ".yimg.com/ae/ximg?v=1.9&t=a&s=256&.intl=ru";
                Referer = "http://maps.yahoo.com/";
                LycText = "Imagery © 2009 I-cubed – ";
                LycUrl = "http://info.yahoo.com/legal/us/yahoo/maps/mapstou/mapstou-278.html";
                string gmVer = getVerString("hs");
                if (gmVer != "") this.url = ".yimg." + gmVer;
            }

            internal override string getFileString(Point P, int zoom)
            {
                string x = string.Format("x={0}&y={1}&z={2}",
                             P.X.ToString(), P.Y.ToString(), (zoom - 1).ToString());
                // Same layout as the map tiles but in the YahooSat folder with a .jpg extension,
                // so satellite and map tiles never share a file.
                return (Stuff.CachePath + string.Format("\\YahooSat\\{0}\\{1}.jpg", zoom.ToString("D2"), x));
            }

            internal override string getTilePathString(Point P, int zoom)
            {
                string tileStr = string.Format("&x={0}&y={1}&z={2}",
                               P.X.ToString(), P.Y.ToString(), (zoom - 1).ToString());

                // Unlike the Yahoo map and overlay sources, the value of cooki goes between the
                // host suffix and the tile query.
                return string.Format("{0}{1}{2}{3}{4}",
                                     Pref, GetServerNum(P, 3), url, cooki, tileStr);
            }
        }

        class Yahoo_Ovl : map_base
        {
            internal Yahoo_Ovl()
            {
                Name = "Совмещенная карта Yahoo";
                CBName = "Объекты";
                // Marks this source as a layer drawn over a base map; in GMO it is created only by
                // the overlay choice held by GMOL.
                Overlay = true;
                Pref = "http://maps";
                url = ".yimg.com/hx/tl?b=1&v=4.3&t=h&.intl=ru";
                Referer = "http://maps.yahoo.com/";
                LycText = "Data © 2009 NAVTEQ, Imagery © 2009 I-cubed – ";
                LycUrl = "http://info.yahoo.com/legal/us/yahoo/maps/mapstou/mapstou-278.html";
                string gmVer = getVerString("ho");
                if (gmVer != "") this.url = ".yimg." + gmVer;
            }

            internal override string getFileString(Point P, int zoom)
            {
                string x = string.Format("x={0}&y={1}&z={2}",
                                P.X.ToString(), P.Y.ToString(), (zoom - 1).ToString());
                return (Stuff.CachePath + string.Format("\\YahooOvl\\{0}\\{1}.png", zoom.ToString("D2"), x));
            }

            internal override string getTilePathString(Point P, int zoom)
            {
                string tileStr = string.Format("&x={0}&y={1}&z={2}",
                               P.X.ToString(), P.Y.ToString(), (zoom - 1).ToString());

                return string.Format("{0}{1}{2}{3}",
                                    Pref, GetServerNum(P, 3), url, tileStr);
            }
        }
        class GisServer_map : map_base
        {
            internal GisServer_map()
            {
                // ChangeGMELMap in GMO tests this Name to copy GisServerIP into servIP and to
                // apply the GIS proxy rule, so the text must stay as it is.
                Name = "GisServer";
                CBName = "GisServer";
                Pref = "http://";
                url = "/MapServer/default.aspx?";
                Referer = servIP;
            }

            /// <summary>
            /// Cache files nest by zoom minus one, then X, then Y: tile (5,7) at zoom 4 goes to
            /// CachePath\GIS_Server\3\5\7.png.
            /// </summary>
            internal override string getFileString(Point P, int zoom)
            {
                string x = string.Format("{0}\\{1}\\{2}", (zoom - 1).ToString(),
                                 P.X.ToString(), P.Y.ToString());
                return (Stuff.CachePath + string.Format("\\GIS_Server\\{0}.png", x));
            }

            /// <summary>
            /// The host is servIP, which GMO assigns after constructing the object, so the URL uses
            /// whatever servIP holds when a tile is requested.
            /// </summary>
            internal override string getTilePathString(Point P, int zoom)
            {
                string x = string.Format("x={0}&y={1}&z={2}",
                               P.X.ToString(), P.Y.ToString(), (zoom - 1).ToString());

                return string.Format("{0}{1}{2}{3}",
                                     Pref, servIP, url, x);
            }
        }
    }
}
