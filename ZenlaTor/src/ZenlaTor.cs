/*
 * Holds the application's settings as serializable objects. OptionsClass groups connection
 * settings (TCPOptions), map drawing colors (MapColorOptions), checked alarm IDs, the last login
 * and the list of opened maps. Its constructor creates each nested section, so a new instance
 * starts with none of them null. [Serializable] allows BinaryFormatter to persist the whole object
 * graph, and the public parameterless constructors with read-write members also suit
 * XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Drawing;

using GM_engine;


// The engine types that followed here (GM_engine.DS, GM_BaseType, GM_OvlType) live in GM_engine's
// GM_types.cs; the download-progress delegate had no user and no event-args type.
namespace ZenlaTor
{
    [Serializable]
    public class TCPOptions
    {
        /// <summary>
        /// Defaults connect over TCP to the loopback address on port 5000 with no proxy; ProxyIP
        /// stays null and ProxyPort stays 0 until they are set.
        /// </summary>
        public TCPOptions()
        {
            _port = 5000;
            _host = "127.0.0.1";
            _chanType = "TCP";
            _useProxy = false;
            _GMOnline = true;
        }
        string _host;
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }
        int _port;
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }
        string _chanType;
        public string ChanType
        {
            get { return _chanType; }
            set { _chanType = value; }
        }
        bool _useProxy;
        public bool UseProxy
        {
            get { return _useProxy; }
            set { _useProxy = value; }
        }
        string _proxyIP;
        public string ProxyIP
        {
            get { return _proxyIP; }
            set { _proxyIP = value; }
        }
        /// <summary>
        /// The proxy credentials are public fields that start as empty strings, unlike ProxyIP,
        /// which starts as null.
        /// </summary>
        public string ProxyLogin = "";
        
        public string ProxyPass = "";

        int _proxyPort;
        public int ProxyPort
        {
            get { return _proxyPort; }
            set { _proxyPort = value; }
        }
        bool _GMOnline;
        public bool GMOnline
        {
            get { return _GMOnline; }
            set { _GMOnline = value; }
        }

        /// <summary>
        /// Kept separate from Port, which defaults to 5000.
        /// </summary>
        public int LocalPort = 5001;
        public bool CheckUpdate = true;//проверять обновления

        /// <summary>
        /// True on every newly constructed instance.
        /// </summary>
        public bool isFirstRun = true;
    }
    [Serializable]
    public class MapColorOptions
    {
        System.Drawing.Color _lineColor;
        public System.Drawing.Color LineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; }
        }
        System.Drawing.Color _textColor;
        public System.Drawing.Color TextColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }

        int _lineWidth;
        public int LineWidth
        {
            get { return _lineWidth; }
            set { _lineWidth = value; }
        }
        System.Drawing.Color _objFillColor;
        public System.Drawing.Color ObjectsFillColor
        {
            get { return _objFillColor; }
            set { _objFillColor = value; }
        }
        /// <summary>
        /// Defaults are red lines of width 3, green text and red object fill.
        /// </summary>
        public MapColorOptions()
        {
            _lineColor = System.Drawing.Color.Red;
            _textColor = System.Drawing.Color.Green;
            _objFillColor = System.Drawing.Color.Red;
            _lineWidth = 3;
        }
    }
    [Serializable]
    public class OptionsClass
    {
        TCPOptions _tcpOptions;
        public TCPOptions TCP
        {
            get { return _tcpOptions; }
            set { _tcpOptions = value; }
        }
        MapColorOptions _mapColorOpt;
        public MapColorOptions MapColors
        {
            get { return _mapColorOpt; }
            set { _mapColorOpt = value; }
        }
        
        // Список опрошенных тревог
        List<long> _alarmsId;

        /// <summary>
        /// The setter replaces the list outright and does not check for null; the constructor
        /// supplies an empty list as the default.
        /// </summary>
        public List<long> CheckedAlarmsId
        {
            get { return _alarmsId; }
            set { _alarmsId = value; }
        }
        //имя последного зарегенного ползователя
        public string lastLogin;

        //список последних открытых карт)))
        public List<string> OpenedMaps = new List<string>();

        /// <summary>
        /// Creates both nested sections and the alarm list; lastLogin stays null, and OpenedMaps
        /// comes from its field initializer.
        /// </summary>
        public OptionsClass()
        {
            _tcpOptions = new TCPOptions();
            _mapColorOpt = new MapColorOptions();
            _alarmsId = new List<long>();

        }
    }
}
