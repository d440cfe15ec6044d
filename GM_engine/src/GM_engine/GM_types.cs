// The engine's own types, taken from ZenlaTor.cs, whose options classes belong to the client (ZenlaTor/src).
using System;

namespace GM_engine
{
    /// <summary>
    /// Struct данных.
    /// Струтура для хранения скачанного файла помеченного,
    /// для дальнейшей выгрузки на сервер. 
    /// </summary>
    public struct DS
    {
        /// <summary>
        /// Путь файла.
        /// </summary>
        public string filePath;

        /// <summary>
        /// Имя файла.
        /// </summary>
        public string nameFile;
    }    

    /// <summary>
    /// Saved settings may store these values by number, so new members belong at the end.
    /// </summary>
    [Serializable]
    public enum GM_BaseType {
        Google_Sat,
        Google_Map,
        Yahoo_Sat,
        Yahoo_Map,
        OSM_Mapnik,
        OSM_Osmarender,
        GIS_Server,
        Yandex_Map,
        Yandex_Sat,
        KS_Map,
        KS_Sat,
        Gurtam,
        DGIS,
        Visicom
    };
    /// <summary>
    /// Saved settings may store these values by number, so new members belong at the end.
    /// </summary>
    [Serializable]
    public enum GM_OvlType {
        No_Ovl,
        Google_Ovl,
        Yahoo_Ovl,
        Yandex_Ovl,
        KS_Ovl,
        WikiMapia_Ovl,
        OSM3d_Ovl
    };
}
