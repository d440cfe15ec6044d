/*
 * Defines tile sources for the Google map, satellite, overlay and terrain layers and for
 * WikiMapia. Each is a map_base subclass that turns a tile position and zoom into a cache file
 * path under Stuff.CachePath and a download URL. The Google classes share one pattern. The
 * constructor sets the display names, cache folder DirName, URL prefix and host suffix, and a
 * version string may replace that suffix. getFileString then picks between two cache layouts by
 * the base flag osmer. WikiMapia works out its server number from the tile coordinates instead of
 * calling GetServerNum, and it uses a fixed cache folder.
 */
using System.Drawing;
using System.Windows.Forms;
using FM_Library;

namespace GMO
{
    namespace Maps
    {
        class Google_Map : map_base
        {
            internal Google_Map()
            {
                Name = "Карта Google";
                CBName = "Карта";
                DirName = "GoogleMap";
                Pref = "http://mt";
                url = ".google.com/vt/lyrs=m@158000000&hl=ru";
                Referer = "http://maps.google.com/";

                string gver = getVerString("gm");
                // A non-empty result of getVerString for this key replaces the host suffix after
                // ".google."; an empty one keeps the suffix set above.
                if (gver != "") this.url = ".google." + gver;
            }

            internal override string getFileString(Point p, int zoom)
            {
                string x = "";
                // With osmer set, files nest as zoom minus one, X, Y, so tile (3,2) at zoom 5 is
                // CachePath\GoogleMap\4\3\2.png. Otherwise the folder is the two-digit zoom and
                // the name is the query, giving CachePath\GoogleMap\05\x=3&y=2&z=4.png.
                if (osmer)
                {
                    x = string.Format("{0}\\{1}\\{2}", (zoom - 1).ToString(), 
                        p.X.ToString(), p.Y.ToString());
                    return (Stuff.CachePath + string.Format("\\{0}\\{1}.png", DirName, x));
                }
                else
                {
                    x = string.Format("x={0}&y={1}&z={2}",
                                p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());
                    return (Stuff.CachePath + string.Format("\\{0}\\{1}\\{2}.png", DirName, zoom.ToString("D2"), x));
                }
            }

            /// <summary>
            /// The URL is Pref, then the result of GetServerNum for this tile with 4 as its second
            /// argument, then the host suffix and the tile query with z as zoom minus one.
            /// </summary>
            internal override string getTilePathString(Point p, int zoom)
            {
                string x = string.Format("&x={0}&y={1}&z={2}",
                               p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());

                return string.Format("{0}{1}{2}{3}",
                                    Pref, GetServerNum(p, 4), url, x);
            }
        }

        class Google_Sat : map_base
        {
            internal Google_Sat()
            {
                Name = "Спутниковые снимки Google";
                CBName = "Спутник";
                DirName = "GoogleSat";
                Pref = "http://khm";
                url = ".google.ru/kh/v=89&hl=ru";
                Referer = "http://maps.google.ru/";

                string gver = getVerString("gs");
                if (gver != "") this.url = ".google." + gver;
            }

            internal override string getFileString(Point p, int zoom)
            {
                string x = "";
                if (osmer)
                {
                    x = string.Format("{0}\\{1}\\{2}", (zoom - 1).ToString(),
                                    p.X.ToString(), p.Y.ToString());
                    return (Stuff.CachePath + string.Format("\\{0}\\{1}.png", DirName, x));
                }
                else
                {
                    x = string.Format("x={0}&y={1}&z={2}",
                        p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());
                    return (Stuff.CachePath + string.Format("\\{0}\\{1}\\{2}.png", DirName, zoom.ToString("D2"), x));
                }
            }

            internal override string getTilePathString(Point p, int zoom)
            {
                string x = string.Format("&x={0}&y={1}&z={2}",
                               p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());

                // Among the Google sources only the satellite one adds cooki, between the host
                // suffix and the tile query.
                return string.Format("{0}{1}{2}{3}{4}",
                                    Pref, GetServerNum(p, 4), url, cooki, x);
            }
        }

        class Google_Ovl : map_base
        {
            internal Google_Ovl()
            {
                // This display name is the same as Google_Map's; the two are told apart by type,
                // and the full type name is what the settings store.
                Name = "Карта Google";
                CBName = "Объекты";
                DirName = "GoogleOvl";
                // Marks the source as a layer drawn over a base map; in GMO it is created only by
                // the overlay choice held by GMOL.
                Overlay = true;
                Pref = "http://mt";
                url = ".google.com/vt/lyrs=h@158000000&hl=ru";
                Referer = "http://maps.google.com/";
                string gver = getVerString("gs");
                if (gver != "") this.url = ".google." + gver;
            }

            internal override string getFileString(Point p, int zoom)
            {
                string x = "";
                if (osmer)
                {
                    x = string.Format("{0}\\{1}\\{2}", (zoom - 1).ToString(),
                                    p.X.ToString(), p.Y.ToString());
                    return (Stuff.CachePath + string.Format("\\{0}\\{1}.png", DirName, x));
                }
                else
                {
                    x = string.Format("x={0}&y={1}&z={2}",
                                    p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());
                    return (Stuff.CachePath + string.Format("\\{0}\\{1}\\{2}.png", DirName, zoom.ToString("D2"), x));
                }
            }

            internal override string getTilePathString(Point p, int zoom)
            {
                string x = string.Format("&x={0}&y={1}&z={2}",
                               p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());

                return string.Format("{0}{1}{2}{3}",
                                    Pref, GetServerNum(p, 4), url, x);
            }
        }

        class Google_Land : map_base
        {
            internal Google_Land()
            {
                Name = "Карта рельефа Google";
                CBName = "Ландшафт";
                DirName = "GoogleLand";
                Pref = "http://mt";
                url = ".google.com/vt/lyrs=t@126,r@152000000&hl=ru";
                Referer = "http://maps.google.ru/";
                string gver = getVerString("gl");
                if (gver != "") this.url = ".google." + gver;
            }

            internal override string getFileString(Point p, int zoom)
            {
                string x = "";
                if (osmer)
                {
                    x = string.Format("{0}\\{1}\\{2}", (zoom - 1).ToString(),
                                    p.X.ToString(), p.Y.ToString());
                    return (Stuff.CachePath + string.Format("\\{0}\\{1}.png", DirName, x));
                }
                else
                {
                    x = string.Format("x={0}&y={1}&z={2}",
                                    p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());
                    return (Stuff.CachePath + string.Format("\\{0}\\{1}\\{2}.png", DirName, zoom.ToString("D2"), x));
                }
            }

            internal override string getTilePathString(Point p, int zoom)
            {
                string x = string.Format("&x={0}&y={1}&z={2}",
                               p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());

                return string.Format("{0}{1}{2}{3}",
                                    Pref, GetServerNum(p, 4), url, x);
            }
        }

        class WikiMapia_map : map_base
        {
            internal WikiMapia_map()
            {
                Name = "WikiMapia";
                // The constructor sets no CBName or DirName; the cache folder is written out in
                // getFileString instead.
                Overlay = true;
                Pref = "http://i";
                url = ".wikimapia.org/?";
                urlEnd = "&type=hybrid&lng=1";
                Referer = "http://wikimapia.org/";
            }

            internal override string getFileString(Point p, int zoom)
            {
                // The cache name uses zoom= rather than z=, matching the query sent: tile (5,6) at
                // zoom 3 is CachePath\WikiMapia\03\x=5&y=6&zoom=2.png.
                string x = string.Format("x={0}&y={1}&zoom={2}",
                                p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());
                return (Stuff.CachePath + string.Format("\\WikiMapia\\{0}\\{1}.png", zoom.ToString("D2"), x));
            }

            internal override string getTilePathString(Point p, int zoom)
            {
                string coord = string.Format("x={0}&y={1}&zoom={2}",
                           p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());

                // The server number is X mod 4 plus four times (Y mod 4), which gives 0..15 for
                // non-negative tiles and gives each tile of a 4×4 block its own number. Tile
                // (5,6), for example, gives 1 + 2*4 = 9, placed right after Pref.
                int i = p.X % 4;
                int j = p.Y % 4;
                i += j * 4;
                // urlEnd comes after the coordinates, so its fixed type and language parameters
                // close the query.
                return string.Format("{0}{1}{2}{3}{4}",
                                    Pref, i, url, coord, urlEnd);
            }
        }
    }
}
