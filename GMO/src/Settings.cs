/*
 * Holds the program settings (zoom, last map position, cache folder, chosen base and overlay maps,
 * proxy and GIS server options) and keeps them in a binary-serialized gmo.cfg beside the
 * executable. GMO's constructor calls LoadSettings once. LoadSettings copies the fields of a
 * deserialized object into this one, or falls back to defaults and a detected system proxy when
 * there is no file; SaveSettings writes the whole object back. SettingsBinder limits which types
 * deserialization may create, and curScale turns the current zoom into the value passed to the
 * form's goZoomChanged.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Net;


namespace GMO
{
    [Serializable()]
    class GMO_settings
    {
        /// <summary>
        /// Fills the 21-entry scale table indexed by zoom level 0..20, each step roughly halving
        /// the one before; zoom 10, for example, maps to 8670.
        /// </summary>
        internal GMO_settings()
        {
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
        }
        /// <summary>
        /// Starts at 4, the lowest level ChangeZoom in GMO allows; ChangeZoom keeps it within
        /// 4..20, inside the scale table.
        /// </summary>
        internal int currentZoom = 4;
        internal GeoPoint MapBasePoint = new GeoPoint(56.0, 58.1);
        internal string MapsCacheDir = @"d:\SydaVel\testing\client\GM";
        internal string currentMap = "GMO.Maps.OSM_map1";
        internal string currentMapOvl = "";
        public bool isOnline = true;
        public bool isProxy = false, isGisProxy = false;
        public bool isProxyAuth = false;
        public string proxyIP = "127.0.0.1";
        public int proxyPort = 3128;
        public string proxyLogin = "";
        public string proxyPass = "";
        public string GisServerIP = "127.0.0.1";
        private double[] _curScale = new double[21];
        public void LoadSettings()
        {
            
            string mysettingsfile = Application.StartupPath + "\\gmo.cfg";
            GMO_settings gets = null;
            if (File.Exists(mysettingsfile))
            {
                try
                {
                    // This instance is replaced by the deserialized object below; if reading
                    // fails, the catch drops it and this object's defaults stay.
                    gets = new GMO_settings();
                    FileStream myFileStream = new FileStream(mysettingsfile, FileMode.Open);
                    BinaryFormatter myBinaryFormatter = new BinaryFormatter();
                    // The binder makes Deserialize throw on any type outside the allowed set, and
                    // the catch below then treats the file as unreadable.
                    myBinaryFormatter.Binder = new SettingsBinder();
                    gets = (GMO_settings)myBinaryFormatter.Deserialize(myFileStream);
                    myFileStream.Close();
                }
                catch
                {
                    gets = null;
                }
            }
            else
            {
                MapsCacheDir = Application.StartupPath + "\\GM";
                try
                {
                    // With no settings file, the system default proxy is asked which address it
                    // would use for a map host. A host different from the one asked means a proxy
                    // is configured, so its host and port become the initial proxy settings.
                    IWebProxy iwp = WebRequest.DefaultWebProxy;
                    Uri u = iwp.GetProxy(new Uri("http://maps.google.com/"));
                    if (u.Host != "maps.google.com")
                    {
                        isProxy = true;
                        proxyIP = u.Host;
                        proxyPort = u.Port;
                    }
                }
                catch (Exception e)
                {
                    logg.errorr("SetSettings", e);
                }
            }

            // Fields are copied one by one into this instance because GMO already holds a
            // reference to it; a field not listed here keeps its default.
            if (gets != null)
            {
                // BinaryFormatter does not run the constructor, so this table is the one that was
                // saved in the file.
                _curScale = gets._curScale;
                currentZoom = gets.currentZoom;
                isOnline = gets.isOnline;
                isProxy = gets.isProxy;
                isGisProxy = gets.isGisProxy;
                isProxyAuth = gets.isProxyAuth;
                proxyIP = gets.proxyIP;
                proxyPort = gets.proxyPort;
                proxyLogin = gets.proxyLogin;
                proxyPass = gets.proxyPass;
                MapsCacheDir = gets.MapsCacheDir;
                GisServerIP = gets.GisServerIP;
                MapBasePoint = gets.MapBasePoint;
                currentMapOvl = gets.currentMapOvl;
                currentMap = gets.currentMap;
            }
            else
            {
                MapsCacheDir = Application.StartupPath + "\\GM";
            }
            // An empty saved cache folder also falls back to the GM folder under the startup path,
            // the same default used when no file is read.
            if(MapsCacheDir == "") MapsCacheDir = Application.StartupPath + "\\GM";
        }

        public void SaveSettings(double lon, double lat)
        {
            //берем файл настроек
            string mysettingsfile = Application.StartupPath + "\\gmo.cfg";
            // записывам изменения в gmo.cfg
            FileStream myFileStream = new FileStream(mysettingsfile, FileMode.OpenOrCreate);
            BinaryFormatter myBinaryFormatter = new BinaryFormatter();
            GMO_settings sets = new GMO_settings();
            sets = this;
            // Writes every serializable field of this object, including the scale table and the
            // proxy login fields, which is what LoadSettings later reads back.
            myBinaryFormatter.Serialize(myFileStream, sets);
            myFileStream.Close();
        }

        public double curScale
        {
            get
            {
                // currentZoom must stay within 0..20, or this array index throws.
                return _curScale[currentZoom];
            }
        }
    }

    /// <summary>
    /// Ограничивает типы, которые можно прочитать из файла настроек
    /// </summary>
    sealed class SettingsBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // With throwOnError false, Type.GetType yields null for a name it cannot resolve, and
            // that null falls through to the exception below like a disallowed type.
            Type t = Type.GetType(typeName + ", " + assemblyName, false);
            // Allowed are types from this program's assembly and from GeoPoint's assembly,
            // primitives, strings and arrays of primitives, which covers the scale table.
            if (t != null &&
                (t.Assembly == typeof(GMO_settings).Assembly ||
                 t.Assembly == typeof(GeoPoint).Assembly ||
                 t.IsPrimitive || t == typeof(string) ||
                 (t.IsArray && t.GetElementType().IsPrimitive)))
                return t;
            throw new SerializationException("Недопустимый тип в файле настроек");
        }
    }
}
