/*
 * Describes tile sources. Each map class sets its name, cache folder and URL parts in its
 * constructor, and overrides getFileString for the disk-cache path and getTilePathString for the
 * download URL. The base versions return empty strings. The sources shown here cache tiles as
 * Stuff.CachePath\DirName\(zoom-1)\x\y.png, and the program's zoom is one higher than the level
 * used in the paths and URLs. A version file in the cache folder can change a source's URL when
 * the source is constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace GMO.Maps
{
    class map_base
    {
        internal string Name = "map";
        internal string CBName = "map";
        internal string DirName = "map";

        internal bool Overlay = false;
        internal bool visible = false;

        internal bool osmer = false;

        internal string Pref = "";
        internal string url = "";
        internal string Referer = "";
        internal string cooki = "";
        internal string urlEnd = "";

        internal string LycText = "";
        internal string LycUrl = "";

        internal string servIP = "127.0.0.1";

        internal List<map_base> Sloys = null;

        internal virtual string getFileString(Point p, int zoom)
        {
            return "";
        }

        internal virtual string getTilePathString(Point p, int zoom)
        {
            return "";
        }

        /// <summary>
        /// Spreads tiles across servers. For (5,6) and max 3, (5+12)%3 = 2.
        /// </summary>
        internal int GetServerNum(Point pos, int max)
        {
            return (pos.X + 2 * pos.Y) % max;
        }

        /// <summary>
        /// Scans refresh.gm in the cache folder for the first line containing the key, and returns
        /// the text after the key and one separator character. It returns an empty string if the
        /// file is missing, nothing matches, or reading fails.
        /// </summary>
        internal string getVerString( string map )
        {
            if ( File.Exists( Stuff.CachePath + "\\refresh.gm" ) )
            {
                try
                {
                    StreamReader sr = new StreamReader( Stuff.CachePath + "\\refresh.gm" );
                    while ( !sr.EndOfStream )
                    {
                        String line = sr.ReadLine();
                        if ( line.IndexOf( map ) != -1 )
                        {
                            return line.Substring( map.Length + 1 );
                        }
                    }
                    sr.Close();
                }
                catch
                {
                }
            }
            return "";
        }
    }

    class OSM_map1 : map_base
    {
        internal OSM_map1()
        {
            Name = "OpenStreetMap";
            CBName = "OpenStreetMap";
            DirName = "OSM_Mapnik";

            Pref = "http://";
            url = ".tile.openstreetmap.org/";
            Referer = "http://www.openstreetmap.org/";
        }

        internal override string getFileString( Point p, int zoom )
        {
            string path = string.Format( "{0}\\{1}\\{2}", ( zoom - 1 ).ToString(), p.X.ToString(), p.Y.ToString() );
            return Stuff.CachePath + string.Format( "\\{0}\\{1}.png", DirName, path );
        }

        internal override string getTilePathString( Point p, int zoom )
        {
            // The server number picks a letter, so (5,6) gives index 2 and the letter c.
            string server = "abc"[GetServerNum( p, 3 )].ToString();
            string path = string.Format( "{0}/{1}/{2}.png", ( zoom - 1 ).ToString(), p.X.ToString(), p.Y.ToString() );
            return string.Format( "{0}{1}{2}{3}", Pref, server, url, path );
        }
    }

    class OSM_map1_3dBuildings : map_base
    {
        internal OSM_map1_3dBuildings()
        {
            Name = "OpenStreetMap 3D здания";
            CBName = "OpenStreetMap 3D здания";
            DirName = "OSM_Kvadrat3Db";

            // Marked as an overlay; FillCache copies this flag into each tile unit.
            Overlay = true;

            Pref = "http://";
            url = "e.tile.osmosnimki.ru/buildings/";
            Referer = "http://latlon.org/buildings";

            // If the version file holds an entry for 3db, it replaces the whole url part.
            string s = getVerString( "3db" );
            if ( s != "" ) url = s;
        }

        internal override string getFileString( Point p, int zoom )
        {
            string path = string.Format( "{0}\\{1}\\{2}", ( zoom - 1 ).ToString(), p.X.ToString(), p.Y.ToString() );
            return Stuff.CachePath + string.Format( "\\{0}\\{1}.png", DirName, path );
        }

        internal override string getTilePathString( Point p, int zoom )
        {
            // Unlike the other subdomain sources, no server letter is inserted.
            string path = string.Format( "{0}/{1}/{2}.png", ( zoom - 1 ).ToString(), p.X.ToString(), p.Y.ToString() );
            return string.Format( "{0}{1}{2}", Pref, url, path );
        }
    }

    class OSM_map2 : map_base
    {
        internal OSM_map2()
        {
            Name = "OpenStreetMap OsmaRender";
            CBName = "OsmaRender";
            DirName = "OSMarender";

            Pref = "http://";
            url = ".tah.openstreetmap.org/Tiles/tile/";
            Referer = "http://www.openstreetmap.org/";
        }

        internal override string getFileString( Point p, int zoom )
        {
            string path = string.Format( "{0}\\{1}\\{2}", ( zoom - 1 ).ToString(), p.X.ToString(), p.Y.ToString() );
            return Stuff.CachePath + string.Format( "\\{0}\\{1}.png", DirName, path );
        }

        internal override string getTilePathString( Point p, int zoom )
        {
            string server = "abc"[GetServerNum( p, 3 )].ToString();
            string path = string.Format( "{0}/{1}/{2}.png", ( zoom - 1 ).ToString(), p.X.ToString(), p.Y.ToString() );
            return string.Format( "{0}{1}{2}{3}", Pref, server, url, path );
        }
    }

    class OSM_map_MapSurfer : map_base
    {
        internal OSM_map_MapSurfer()
        {
            Name = "OpenStreetMap MapSurfer.Net";
            CBName = "MapSurfer.Net";
            DirName = "OSMmsn";

            Pref = "http://tiles1";
            url = ".mapsurfer.net/tms_r.ashx?";
            Referer = "http://www.openstreetmap.org/";
        }

        internal override string getFileString( Point p, int zoom )
        {
            string path = string.Format( "{0}\\{1}\\{2}", ( zoom - 1 ).ToString(), p.X.ToString(), p.Y.ToString() );
            return Stuff.CachePath + string.Format( "\\{0}\\{1}.png", DirName, path );
        }

        internal override string getTilePathString( Point p, int zoom )
        {
            // This source takes the tile as query parameters instead of path segments, with the
            // zoom again reduced by one.
            string path = string.Format( "x={0}&y={1}&z={2}", p.X.ToString(), p.Y.ToString(), ( zoom - 1 ).ToString() );
            return string.Format( "{0}{1}{2}", Pref, url, path );
        }
    }

    class OSM_map_MapSurfer_Topo : map_base
    {
        internal OSM_map_MapSurfer_Topo()
        {
            Name = "OpenStreetMap MapSurfer.Net Topogrophic";
            CBName = "MapSurfer.Net";
            DirName = "OSMmsnTopo";

            Pref = "http://tiles2";
            url = ".mapsurfer.net/tms_t.ashx?";
            Referer = "http://www.openstreetmap.org/";
        }

        internal override string getFileString( Point p, int zoom )
        {
            string path = string.Format( "{0}\\{1}\\{2}", ( zoom - 1 ).ToString(), p.X.ToString(), p.Y.ToString() );
            return Stuff.CachePath + string.Format( "\\{0}\\{1}.png", DirName, path );
        }

        internal override string getTilePathString( Point p, int zoom )
        {
            string path = string.Format( "x={0}&y={1}&z={2}", p.X.ToString(), p.Y.ToString(), ( zoom - 1 ).ToString() );
            return string.Format( "{0}{1}{2}", Pref, url, path );
        }
    }
}
