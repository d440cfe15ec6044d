/*
 * Describes a satellite tile source on the sat host prefix, with its own attribution and version
 * key "xs". Tiles are cached as .jpg under YandexSat, the folder named by zoom and the file by
 * zoom - 1.
 */
using System.Runtime.Remoting.Messaging;
using System.Drawing;

namespace GMO.Maps
{
    class Yandex_Sat : map_base
    {
        internal Yandex_Sat()
        {
            Name = "Спутниковые снимки Yandex";	// Название провайдера карты
            CBName = "Спутник";		// Имя в выпадающем списке
            Pref = "http://sat0";	// Начало урла
            url = ".maps.yandex.net/tiles?l=sat&v=1.25.1";	// Окончание урла до аргументов
            Referer = "http://maps.yandex.ru/";				// Какой указывать referer
            urlEnd = "&g=Gagarin";
            LycText = "© Earthstar Geographics, © ООО ИТЦ «СКАНЭКС», и др – ";
            LycUrl = "http://maps.yandex.ru/agreement.xml";
            string ver = getVerString("xs");
            if (ver != "") url = ".maps.yandex." + ver;
        }

        internal override string getFileString(Point p, int zoom)
        {
            string val = string.Format("x={0}&y={1}&z={2}", p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());
            return Stuff.CachePath + string.Format("\\YandexSat\\{0}\\{1}.jpg", zoom.ToString("D2"), val);
        }
        internal override string getTilePathString(Point p, int zoom)
        {
            string val = string.Format("&x={0}&y={1}&z={2}", p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());
            // Unlike the other two sources, the inherited cooki value sits between url and the
            // coordinate query, giving Pref + server + url + cooki + "&x=5&y=3&z=11" for tile
            // (5,3) at zoom 12.
            return string.Format("{0}{1}{2}{3}{4}", Pref, GetServerNum(p, 4), url, cooki, val);
        }
    }
}
