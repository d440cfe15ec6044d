/*
 * Describes a vector map tile source: the constructor fills map_base's names, URL parts, referer
 * and attribution, then getFileString and getTilePathString turn a tile point and zoom into a
 * cache file path and a download URL.
 */
using System.Runtime.Remoting.Messaging;
using System.Drawing;

namespace GMO.Maps
{
    class Yandex_Map : map_base
    {
        internal Yandex_Map()
        {
            Name = "Карта Yandex";	// Название провайдера карты
            CBName = "Карта";		// Имя в выпадающем списке
            Pref = "http://vec0";	// Начало урла
            url = ".maps.yandex.net/tiles?l=map&v=2.20.0";	// Окончание урла до аргументов
            Referer = "http://maps.yandex.ru/";				// Какой указывать referer
            urlEnd = "&g=Gagarin";
            LycText = "© ВТУ ГШ ВС РФ, © ЗАО «ТГА», © ЗАО «Резидент», © Роскартография, © ЗАО «Геоцентр-Консалтинг» – ";
            LycUrl = "http://maps.yandex.ru/agreement.xml";
            string ver = getVerString("xm");
            // A non-empty string from getVerString("xm") replaces the whole URL tail, including
            // the query and its version.
            if (ver != "") url = ".maps.yandex." + ver;
        }

        internal override string getFileString(Point p, int zoom)
        {
            // For tile (5,3) at zoom 12 the file is CachePath\YandexMap\12\x=5&y=3&z=11.png: the
            // folder keeps zoom, while the query uses zoom - 1.
            string val = string.Format("x={0}&y={1}&z={2}", p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());
            return Stuff.CachePath + string.Format("\\YandexMap\\{0}\\{1}.png", zoom.ToString("D2"), val);
        }
        internal override string getTilePathString(Point p, int zoom)
        {
            string val = string.Format("&x={0}&y={1}&z={2}", p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());
            return string.Format("{0}{1}{2}{3}", Pref, GetServerNum(p, 4), url, val);
        }
    }
}
