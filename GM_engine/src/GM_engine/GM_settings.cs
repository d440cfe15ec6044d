/*
 * Holds the map view, per-level scale, zoom and offset tables, and proxy, cache and map-type
 * options, and stores them as one BinaryFormatter object in gm.cfg in the application folder. The
 * constructor fills the 21-entry level tables and the defaults, and the read-only level properties
 * index those tables by the public GM_Level field. LoadSettings deserializes a second instance and
 * copies selected fields onto this one. When gm.cfg is absent it takes proxy values from appl.cfg
 * instead. SaveSettings records the caller's view center and level, then writes the whole object
 * back, and GM_fifo reads the proxy, cache and map-type fields when it is built.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace GM_engine
{
    /// <summary>
    /// Map, proxy and cache settings, saved whole with BinaryFormatter into gm.cfg. Adding or
    /// renaming fields changes the stored format.
    /// </summary>
    [Serializable()]
    public class GM_settings
    {

        /// <summary>
        /// Set once in the constructor from MapLon and MapLat; LoadSettings does not copy them, so
        /// after loading they still hold the default 56.26 and 58.02, not the saved position.
        /// </summary>
        public double BaseLon;
        public double BaseLat;

        /// <summary>
        /// All per-level tables have 21 entries indexed by GM_Level, so GM_Level must stay in 0..20
        /// or the getters below throw.
        /// </summary>
        double[] _curScale = new double[21];
        /// <summary>
        /// Public like _DeltaMap, so other code can change entries; LoadSettings replaces the whole
        /// array reference with the deserialized one.
        /// </summary>
        public int[] _ZOOM_Level = new int[21];
        int[,] _DeltaSat = new int[21, 2];
        public int[,] _DeltaMap = new int[21, 2];
        double[] _Delta = new double[21];

        public GM_settings()
        {
            // Scale denominators shrink as the level rises, from 10000000 at level 0 to 9 at level
            // 20, mostly halving per step; curScale returns the entry for GM_Level.
            _curScale[0] = 10000000;
            _curScale[1] = 5000000;
            _curScale[2] = 2500000;
            _curScale[3] = 1110000;
            _curScale[4] = 550000;
            _curScale[5] = 280000;
            _curScale[6] = 140000;
            _curScale[7] = 70000;
            _curScale[8] = 30000;
            _curScale[9] = 20000;
            _curScale[10] = 8670;
            _curScale[11] = 4330;
            _curScale[12] = 2170;
            _curScale[13] = 1080;
            _curScale[14] = 540;
            _curScale[15] = 270;
            _curScale[16] = 140;
            _curScale[17] = 68;
            _curScale[18] = 34;
            _curScale[19] = 17;
            _curScale[20] = 9;

            // Index runs opposite to the zoom: level 0 gives zoom 18, level 18 onward give 0.
            _ZOOM_Level[0] = 18;
            _ZOOM_Level[1] = 17;
            _ZOOM_Level[2] = 16;
            _ZOOM_Level[3] = 15;
            _ZOOM_Level[4] = 14;
            _ZOOM_Level[5] = 13;
            _ZOOM_Level[6] = 12;
            _ZOOM_Level[7] = 11;
            _ZOOM_Level[8] = 10;
            _ZOOM_Level[9] = 9;
            _ZOOM_Level[10] = 8;
            _ZOOM_Level[11] = 7;
            _ZOOM_Level[12] = 6;
            _ZOOM_Level[13] = 5;
            _ZOOM_Level[14] = 4;
            _ZOOM_Level[15] = 3;
            _ZOOM_Level[16] = 2;
            _ZOOM_Level[17] = 1;
            // Levels 18 to 20 all give zoom 0, so ZOOM_Level cannot tell them apart, though
            // curScale still can.
            _ZOOM_Level[18] = 0;
            _ZOOM_Level[19] = 0;
            _ZOOM_Level[20] = 0;

            // Values changed through the Delta setter are written to gm.cfg by SaveSettings but
            // reset to this table on the next start.
            _Delta[0] = 0;
            _Delta[1] = 0.65;
            _Delta[2] = 0.47;
            _Delta[3] = 0.89;
            _Delta[4] = 0.7;
            _Delta[5] = 0.37;
            _Delta[6] = 0.75;
            _Delta[7] = 0.51;
            _Delta[8] = 0;
            _Delta[9] = 0.04;
            _Delta[10] = 0.09;
            _Delta[11] = 0.19;
            _Delta[12] = 0.36;
            _Delta[13] = 0.71;
            _Delta[14] = 0.43;
            _Delta[15] = 0.85;
            _Delta[16] = 0.68;
            _Delta[17] = 0.37;
            _Delta[18] = 0.68;
            _Delta[19] = 0.5;
            _Delta[20] = 0.85;

            // Every satellite offset starts at zero, so DeltaSatX and DeltaSatY return 0 unless a
            // loaded gm.cfg carries other values.
            _DeltaSat[0, 0] = 0;
            _DeltaSat[0, 1] = 0;
            _DeltaSat[1, 0] = 0;
            _DeltaSat[1, 1] = 0;
            _DeltaSat[2, 0] = 0;
            _DeltaSat[2, 1] = 0;
            _DeltaSat[3, 0] = 0;
            _DeltaSat[3, 1] = 0;
            _DeltaSat[4, 0] = 0;
            _DeltaSat[4, 1] = 0;
            _DeltaSat[5, 0] = 0;
            _DeltaSat[5, 1] = 0;
            _DeltaSat[6, 0] = 0;
            _DeltaSat[6, 1] = 0;
            _DeltaSat[7, 0] = 0;
            _DeltaSat[7, 1] = 0;
            _DeltaSat[8, 0] = 0;
            _DeltaSat[8, 1] = 0;
            _DeltaSat[9, 0] = 0;
            _DeltaSat[9, 1] = 0;
            _DeltaSat[10, 0] = 0;
            _DeltaSat[10, 1] = 0;
            _DeltaSat[11, 0] = 0;
            _DeltaSat[11, 1] = 0;
            _DeltaSat[12, 0] = 0;
            _DeltaSat[12, 1] = 0;
            _DeltaSat[13, 0] = 0;
            _DeltaSat[13, 1] = 0;
            _DeltaSat[14, 0] = 0;
            _DeltaSat[14, 1] = 0;
            _DeltaSat[15, 0] = 0;
            _DeltaSat[15, 1] = 0;
            _DeltaSat[16, 0] = 0;
            _DeltaSat[16, 1] = 0;
            _DeltaSat[17, 0] = 0;
            _DeltaSat[17, 1] = 0;
            _DeltaSat[18, 0] = 0;
            _DeltaSat[18, 1] = 0;
            _DeltaSat[19, 0] = 0;
            _DeltaSat[19, 1] = 0;
            _DeltaSat[20, 0] = 0;
            _DeltaSat[20, 1] = 0;

            // Map offsets also start at zero; non-zero values can come only from a loaded gm.cfg
            // or from outside writes to the public array.
            _DeltaMap[0, 0] = 0;
            _DeltaMap[0, 1] = 0;
            _DeltaMap[1, 0] = 0;
            _DeltaMap[1, 1] = 0;
            _DeltaMap[2, 0] = 0;
            _DeltaMap[2, 1] = 0;
            _DeltaMap[3, 0] = 0;
            _DeltaMap[3, 1] = 0;
            _DeltaMap[4, 0] = 0;
            _DeltaMap[4, 1] = 0;
            _DeltaMap[5, 0] = 0;
            _DeltaMap[5, 1] = 0;
            _DeltaMap[6, 0] = 0;
            _DeltaMap[6, 1] = 0;
            _DeltaMap[7, 0] = 0;
            _DeltaMap[7, 1] = 0;
            _DeltaMap[8, 0] = 0;
            _DeltaMap[8, 1] = 0;
            _DeltaMap[9, 0] = 0;
            _DeltaMap[9, 1] = 0;
            _DeltaMap[10, 0] = 0;
            _DeltaMap[10, 1] = 0;
            _DeltaMap[11, 0] = 0;
            _DeltaMap[11, 1] = 0;
            _DeltaMap[12, 0] = 0;
            _DeltaMap[12, 1] = 0;
            _DeltaMap[13, 0] = 0;
            _DeltaMap[13, 1] = 0;
            _DeltaMap[14, 0] = 0;
            _DeltaMap[14, 1] = 0;
            _DeltaMap[15, 0] = 0;
            _DeltaMap[15, 1] = 0;
            _DeltaMap[16, 0] = 0;
            _DeltaMap[16, 1] = 0;
            _DeltaMap[17, 0] = 0;
            _DeltaMap[17, 1] = 0;
            _DeltaMap[18, 0] = 0;
            _DeltaMap[18, 1] = 0;
            _DeltaMap[19, 0] = 0;
            _DeltaMap[19, 1] = 0;
            _DeltaMap[20, 0] = 0;
            _DeltaMap[20, 1] = 0;

            // Field initializers run before this body, so the base point starts at the default map
            // position 56.26, 58.02.
            BaseLon = MapLon;
            BaseLat = MapLat;

            BaseType = GM_BaseType.OSM_Mapnik;
            OvlType = GM_OvlType.No_Ovl;


        }

        public double curScale
        {
            get { return _curScale[GM_Level]; }
        }
        public int ZOOM_Level
        {
            get { return _ZOOM_Level[GM_Level]; }
        }
        public int DeltaSatX
        {
            get { return _DeltaSat[GM_Level,0]; }
        }
        public int DeltaSatY
        {
            get { return _DeltaSat[GM_Level, 1]; }
        }
        public int DeltaMapX
        {
            get { return _DeltaMap[GM_Level, 0]; }
        }
        public int DeltaMapY
        {
            get { return _DeltaMap[GM_Level, 1]; }
        }
        /// <summary>
        /// The only writable per-level value; it changes the entry for the current GM_Level.
        /// </summary>
        public double Delta
        {
            get { return _Delta[GM_Level]; }
            set { _Delta[GM_Level] = value; }
        }

        /// <summary>
        /// Default level 12 means scale 2170 and zoom 6.
        /// </summary>
        public int GM_Level = 12;
        public bool isOnline = true;
        public bool isZoomDoubleClick = true;

        public bool isProxy = false; // true - use WEB PROXY  false-not need
        /// <summary>
        /// GM_fifo uses this when BaseType is GIS_Server: isProxy then counts only if this flag is
        /// also true.
        /// </summary>
        public bool isGisProxy = false;
        public string proxyIP = "127.0.0.1";
        public int proxyPort = 3128;
        /// <summary>
        /// GM_fifo builds a proxy with proxyLogin and proxyPass as credentials only when this and
        /// the effective isProxy are both true.
        /// </summary>
        public bool isProxyAuth = false;
        public string proxyLogin = "";
        public string proxyPass = "";

        public bool UsingCache = true;
        public bool UsingCache1day = false;
        public bool dontRefresh = false;

        public double MapLon = 56.26;
        public double MapLat = 58.02;
        /// <summary>
        /// The saved copy of GM_Level; LoadSettings assigns it back to GM_Level, so its default 4
        /// is unrelated to the constructor's level 12.
        /// </summary>
        public int MapLev = 4;

        /// <summary>
        /// GM_fifo reads this as its cache root and checks it for refresh2.png; an empty value is
        /// replaced by the GM folder at the end of LoadSettings.
        /// </summary>
        public string CacheDir = "";

        public bool MiniMap = false;

        public string GisServerIP = "";
        /// <summary>
        /// GM_fifo uses this to choose the Referer header, the GIS proxy rule and the thread limit,
        /// which drops to one download for Visicom.
        /// </summary>
        public GM_BaseType BaseType = GM_BaseType.OSM_Mapnik;
        public GM_OvlType OvlType = GM_OvlType.No_Ovl;

        /// <summary>
        /// When true, GM_fifo.Add skips its badFiles check, so tiles that failed before can be
        /// queued again.
        /// </summary>
        public bool NoBadFiles = false;

        /// <summary>
        /// Loads gm.cfg if present. Otherwise it takes the proxy settings from appl.cfg, ignoring
        /// any error there. The cache folder defaults to GM under the application folder.
        /// </summary>
        public void LoadSettings()
        {
            string FileName = System.Windows.Forms.Application.StartupPath + "\\gm.cfg";
            GM_settings sets = null;
            if (File.Exists(FileName))
            {
                sets = new GM_settings();
                FileStream f1 = new FileStream(FileName, FileMode.Open);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b1 = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // A damaged gm.cfg throws out of this method; unlike the appl.cfg branch it has no
                // catch.
                sets = (GM_settings)b1.Deserialize(f1);
                f1.Close();
            }
            else
            {
                // Needed because sets stays null on this branch; the same default is applied again
                // after the copy block.
                CacheDir = System.Windows.Forms.Application.StartupPath + "\\GM";
                try
                {
                    FileName = System.Windows.Forms.Application.StartupPath + "\\appl.cfg";
                    // appl.cfg holds the client's ZenlaTor.OptionsClass, which this library cannot
                    // reference; its fields are read late-bound.
                    dynamic sett = null;
                    if (File.Exists(FileName))
                    {
                        FileStream f1 = new FileStream(FileName, FileMode.Open);
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b1 = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        sett = b1.Deserialize(f1);
                        f1.Close();
                    }
                    // Stays null when appl.cfg is absent, so the field initializer proxy defaults
                    // remain.
                    if (sett != null)
                    {
                        // Each member is resolved at run time, in this order. A missing member or
                        // a wrong type throws, and the empty catch then keeps the fields already
                        // assigned before the failing line.
                        isProxy = sett.TCP.UseProxy;
                        // Authentication is switched on just by a non-empty login.
                        if (!String.IsNullOrEmpty(sett.TCP.ProxyLogin)) isProxyAuth = true;
                        proxyIP = sett.TCP.ProxyIP;
                        proxyPort = sett.TCP.ProxyPort;
                        proxyLogin = sett.TCP.ProxyLogin;
                        proxyPass = sett.TCP.ProxyPass;
                    }


                }
                catch { }
            }
            // Fields left out of this copy, including BaseLon and BaseLat, keep their constructor
            // values.
            if (sets != null)
            {
                // _Delta is not copied, so the per-level deltas always come from the constructor.
                _curScale = sets._curScale;
                _DeltaMap = sets._DeltaMap;
                _DeltaSat = sets._DeltaSat;
                _ZOOM_Level = sets._ZOOM_Level;
                // The level is restored from the saved MapLev, which SaveSettings sets from
                // GM_Level.
                GM_Level = sets.MapLev;
                isOnline = sets.isOnline;
                UsingCache = sets.UsingCache;
                UsingCache1day = sets.UsingCache1day;
                isProxy = sets.isProxy;
                isGisProxy = sets.isGisProxy;
                isProxyAuth = sets.isProxyAuth;
                MapLat = sets.MapLat;
                MapLev = sets.MapLev;
                MapLon = sets.MapLon;
                OvlType = sets.OvlType;
                proxyIP = sets.proxyIP;
                proxyPort = sets.proxyPort;
                proxyLogin = sets.proxyLogin;
                proxyPass = sets.proxyPass;
                CacheDir = sets.CacheDir;
                MiniMap = sets.MiniMap;
                GisServerIP = sets.GisServerIP;
                BaseType = sets.BaseType;
                dontRefresh = sets.dontRefresh;
                NoBadFiles = sets.NoBadFiles;
                isZoomDoubleClick = sets.isZoomDoubleClick;

            }
            else
            {
                // Runs whenever gm.cfg was not loaded, so a successful appl.cfg read still ends
                // with the default cache folder.
                CacheDir = System.Windows.Forms.Application.StartupPath + "\\GM";
            }


            // Guards against a saved empty cache path.
            if (CacheDir == "") CacheDir = System.Windows.Forms.Application.StartupPath + "\\GM";

        }

        /// <summary>
        /// Stores the current view position and level, then serializes this whole object.
        /// </summary>
        public void SaveSettings(double lon, double lat)
        {
            // The caller's current view center is stored, and LoadSettings restores it into MapLon
            // and MapLat on the next start.
            MapLat = lat;
            MapLon = lon;
            // Example: saving at level 15 writes MapLev 15; the next LoadSettings sets GM_Level to
            // 15, giving curScale 270 and ZOOM_Level 3.
            MapLev = GM_Level;

            string FileName = System.Windows.Forms.Application.StartupPath + "\\gm.cfg";
            // OpenOrCreate does not truncate, so a shorter new file leaves old bytes after the end
            // of the new data.
            FileStream f1 = new FileStream(FileName, FileMode.OpenOrCreate);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b1 = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // sets1 is replaced by this on the next line, so the object serialized is the live
            // settings instance itself.
            GM_settings sets1 = new GM_settings();
            sets1 = this;
            // Writes every serializable field, including BaseLon, BaseLat and _Delta, though
            // LoadSettings reads none of these back.
            b1.Serialize(f1, sets1);
            f1.Close();
        }


    }
}
