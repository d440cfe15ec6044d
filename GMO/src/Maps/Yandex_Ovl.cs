/*
 * Describes an overlay tile source that shares the vector host prefix but requests a different
 * layer, is marked Overlay, and sets no attribution text. Cache paths and URLs are built as in
 * Yandex_Map, only under the YandexOvl folder, and getVerString("xo") can replace the whole URL
 * tail.
 */
namespace GMO.Maps
{
    class Yandex_Ovl : map_base
    {
        internal Yandex_Ovl()
        {
            Name = "Совмещенная карта Yandex";	// Название провайдера карты
            CBName = "Объекты";		// Имя в выпадающем списке
            Overlay = true;
            Pref = "http://vec0";	// Начало урла
            url = ".maps.yandex.net/tiles?l=skl&v=2.20.0";	// Окончание урла до аргументов
            Referer = "http://maps.yandex.ru/";				// Какой указывать referer
            urlEnd = "&g=Gagarin";
            string ver = getVerString("xo");
            if (ver != "") url = ".maps.yandex." + ver;
        }

        internal override string getFileString(System.Drawing.Point p, int zoom)
        {
            string val = string.Format("x={0}&y={1}&z={2}", p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());
            return Stuff.CachePath + string.Format("\\YandexOvl\\{0}\\{1}.png", zoom.ToString("D2"), val);
        }
        internal override string getTilePathString(System.Drawing.Point p, int zoom)
        {
            string val = string.Format("&x={0}&y={1}&z={2}", p.X.ToString(), p.Y.ToString(), (zoom - 1).ToString());
            return string.Format("{0}{1}{2}{3}", Pref, GetServerNum(p, 4), url, val);
        }
    }
}
