/*
 * A tile source that uses the program's zoom as it is, unlike the sources that subtract one. It
 * caches under a fixed folder, with zoom subfolders padded to two digits (zoom 7 gives 07), and it
 * names each file after its query string.
 */
using System.Drawing;

namespace GMO.Maps
{
    class wialon_map : map_base
    {
        internal wialon_map()
        {
            Name = "Wialon Gurtam";
            CBName = "Wialon";
            Pref = "http://" ;
            url = "wialonb3.gurtam.com/map_gmaps?";
            urlEnd = "&v=&w=256&h=256&q=&m=";
        }

        internal override string getFileString( Point p, int zoom )
        {
            string path = string.Format( "x={0}&y={1}&zoom={2}", p.X.ToString(), p.Y.ToString(), zoom.ToString() );
            return Stuff.CachePath + string.Format( "\\Gurtam\\{0}\\{1}.png", zoom.ToString("D2"), path );
        }

        internal override string getTilePathString( Point p, int zoom )
        {
            string path = string.Format( "x={0}&y={1}&zoom={2}", p.X.ToString(), p.Y.ToString(), zoom.ToString() );
            // The server number (0 to 3) goes straight after Pref. For example, (1,1) gives
            // (1+2)%4 = 3.
            return string.Format( "{0}{1}{2}{3}{4}", Pref, GetServerNum( p, 4 ), url, path, urlEnd );
        }
    }
}
