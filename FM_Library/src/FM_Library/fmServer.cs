/*
 * Hosts the shared .NET Remoting server object, which holds the configuration, a shared MySQL
 * connection, the table of connected clients and the timers and threads of the server. Static
 * delegates assigned in the constructors let static helpers such as getConnectionString and
 * getUseIngit read the configuration of the most recently constructed instance. A periodic timer
 * disconnects clients that have been idle for about three minutes. For licensing, the server
 * decrypts a local license file into a list of imeis. If that file is missing, it posts an
 * encrypted XML description of the server and its objects to an address read from a file and saves
 * the reply as the new license file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Timers;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels.Http;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;
using System.Xml;

using System.Text;

using LanviNo;
using System.Threading;

namespace FM_Library
{
    [Serializable()]
    public partial class fmServer : MarshalByRefObject {
        #region параметры сервера
        public fmGSMModemClass GSMServer;
        private Hashtable Clients = new Hashtable();
        public bool Started;
        /// <summary>
        /// Compared as text elsewhere, so it keeps the dotted form "major.minor".
        /// </summary>
        public string minClientVersion = "2.10";

        public fmServerConfiguration Config;
        /// <summary>
        /// Shared connection used by getClientCount and getTerminalCount; it must already be open
        /// before either is called.
        /// </summary>
        public MySqlConnection Connection;
        /// <summary>
        /// Keyed by client identifier string; a non-null value is cast to fmClientListItem by the
        /// idle-timeout handler.
        /// </summary>
        public Hashtable ClientCollection;
        public Hashtable CommandCollection = new Hashtable();
        private tbo_integr tbo_int = null;
        public DateTime StartTime;
        public LanviNo.LanviNo PacketParser;
        public ConnectedTerminalsInfoClass ConnectedTerminals = new ConnectedTerminalsInfoClass();

        private System.Timers.Timer pingTimer;
        private System.Timers.Timer yandexTimer;
        private System.Timers.Timer updateLicenceTimer;
        private System.Timers.Timer commandCheckTimer;
        public Label vendorCountLabel = null;
        private System.Timers.Timer checkDefenceTimer;
        private System.Timers.Timer kzTimer;
        private bool kzSentEmail = false;
        private List<string> unrestr_imeis = new List<string>();

        private System.Timers.Timer kuspTimer;
        private bool needPaddingForKusp = true;
        private List<long> currentGenerateUids = new List<long>();
        private int currentReportHour = -1;
        private MySqlConnection clearDoubleConn = null;
        private fmObjectGroupsGroup allObjectgroups = null;
        private fmUpdateFirmWare firmware = null;
        #region channels
        private BinaryServerFormatterSinkProvider tcp_serverProvider;
        private BinaryServerFormatterSinkProvider http_serverProvider;
        // Объявляем объект серверного TCP-канала, через который
        // экземпляр вашего MarshalByRefObject объекта будет общаться с клиентами .NET Remoting
        private TcpChannel tcp_chan;
        // Объявляем объект серверного HTTP-канала, через который
        // экземпляр вашего MarshalByRefObject объекта будет общаться с клиентами .NET Remoting
        private HttpChannel http_chan;
        private BinaryClientFormatterSinkProvider tcp_clientProvider;
        private BinaryClientFormatterSinkProvider http_clientProvider;
        private ObjRef inst;
        #endregion
        #endregion  параметры сервера
        #region события

        /// <summary>
        /// Static events are shared by every fmServer instance in the process, unlike
        /// onNeedStopEvent and lastCycleTime, which belong to one instance.
        /// </summary>
        public static event OnErrorDelegate onErrorEvent;
        public event OnNeedStopDelegate onNeedStopEvent;
        public static event OnGSMErrorDelegate onGSMErrorEvent;
        public static event AddToLogDelegate addToLogEvent;
        public static event AddToLogGSMDelegate addToLogGSMEvent;
        public event lastCycleTimeDelegate lastCycleTime;
        #endregion события
        #region tempos
        private System.Timers.Timer ClientTerminateTimer;
        private static connectionStringDelegate onGetConnString;
        private static correctParamsDelegate onGetCorrectParams;

        private static useIngitDelegate onGetUseIngit;

        private System.Threading.Thread pollThread;
        private System.Timers.Timer dataBaseClearTimer;
        private System.Threading.Thread clearDBThread;
        public fmPollCoords PollCoord;
        private System.Timers.Timer checkDisconnectTerminalTimer;
        private System.Threading.Thread mailThread;
        private System.Threading.Thread yandexThread;
        /// <summary>
        /// The class is [Serializable], so this timer is excluded when the object is serialized.
        /// </summary>
        [NonSerialized]
        private System.Timers.Timer mailTimer;
        private System.Threading.Thread benzoThread;
        [NonSerialized]
        private System.Timers.Timer benzoTimer;
        private System.Diagnostics.Process ingit;
        #endregion tempos
        #region Конструкторы

        public fmServer() {

            Config = new fmServerConfiguration();
            ClientCollection = new Hashtable();
            // Overwrites the static delegate, so getConnectionString always uses the configuration
            // of the last fmServer constructed in the process.
            onGetConnString = new connectionStringDelegate(this.getConnString);
            onGetUseIngit = new useIngitDelegate(this.getUseIng);
            
            GSMServer = new fmGSMModemClass();
            fmGSMConfig GSMConfig=new fmGSMConfig ();
            // If the saved GSM settings cannot be loaded, a default fmGSMConfig is used instead of
            // leaving Config unset.
            if(GSMConfig.loadConfig ())
                GSMServer.Config = GSMConfig;
            else    
                GSMServer.Config = new fmGSMConfig();

            // Checks for idle clients every minute in this constructor and every five minutes in
            // the configuration constructor.
            ClientTerminateTimer = new System.Timers.Timer(60000);
            ClientTerminateTimer.Elapsed += new System.Timers.ElapsedEventHandler(ClientTerminateTimer_Elapsed);
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one does not assign onGetUseIngit or create
        /// GSMServer, so getUseIngit and GSMServer depend on which constructor ran.
        /// </summary>
        public fmServer(fmServerConfiguration Configuration) {
            
            Config = Configuration;
            ClientCollection = new Hashtable();
            onGetConnString = new connectionStringDelegate(this.getConnString);

            // With a 300000 ms period and a 2.9 minute idle limit, an idle client can stay listed
            // for up to about eight minutes before it is removed.
            ClientTerminateTimer = new System.Timers.Timer(300000);
            ClientTerminateTimer.Elapsed += new System.Timers.ElapsedEventHandler(ClientTerminateTimer_Elapsed);
        }
        #endregion конструкторы
        #region методы
        private void ClientTerminateTimer_Elapsed(object sender, ElapsedEventArgs e) {
            // The timer is stopped while the handler runs so that a slow pass cannot overlap the
            // next tick; the finally block restarts it even after an exception.
            ClientTerminateTimer.Stop();
            try {
                List<string> remove = new List<string>();
                // Keys are collected first and disconnected afterwards, because changing a
                // Hashtable while enumerating it throws.
                foreach(DictionaryEntry item in ClientCollection)
                {
                    // Null entries are removed without any idle check.
                    if (item.Value == null) { remove.Add(item.Key.ToString());continue; }
                    fmClientListItem client = (fmClientListItem)(item.Value);
                    TimeSpan diff = DateTime.Now - client.LastActionTime;
                    bool disc = false;
                    {
                        // Example: a client last active 3 minutes ago gives 3.0 > 2.9 and is
                        // queued for removal; one at 2 minutes 50 seconds (about 2.83) stays.
                        if (diff.TotalMinutes > 2.9)
                        {
                            remove.Add(item.Key.ToString());
                            AddToLog ("Отключение пользователя по таймауту: "+ item.Key.ToString());
                            disc = true;
                        }
                    }
                }
                // client_onDisconnectEvent is called once for each collected key, after
                // enumeration has finished.
                for (int i = 0; i < remove.Count; i++)
                {
                    client_onDisconnectEvent(remove[i]);
                }
            }
            catch (Exception) {
            }
            finally {
                ClientTerminateTimer.Start();
            }
        }
        /// <summary>
        /// Returning null gives the remoted object an unlimited lease, so Remoting never collects
        /// it for inactivity.
        /// </summary>
        public override object InitializeLifetimeService() {
            return null;
        }
        // Получение количества записей в таблице Пользователи
        public int getClientCount() {
            // Returns 0 when the query yields no value and -1 when it fails, so callers can tell
            // an error from an empty table.
            int count=0;
            try {
                string query = @"select count(uid) from fm_user";
                MySqlCommand cmd = Connection.CreateCommand();
                cmd.CommandText = query;
                object scalar = cmd.ExecuteScalar();
                if(scalar != null)
                    count= int.Parse (scalar.ToString());
            }
            catch (Exception err) {
                OnError(err); 
                count = -1;
            }
            finally {
            }
            return count ;
        }
        // Количество терминалов
        public int getTerminalCount() {
            int count = 0;
            try {
                string query = @"select count(uid) from fm_object";
                MySqlCommand cmd = Connection.CreateCommand();
                cmd.CommandText = query;
                object scalar = cmd.ExecuteScalar();
                if (scalar != null)
                    count = int.Parse(scalar.ToString());
            }
            catch (Exception err) {
                OnError(err);
                count = -1;
            }
            return count;
        }
        /// <summary>
        /// Получить строку подключения к базе данных
        /// </summary>

        public static string getConnectionString() {
            // Throws if no fmServer has been constructed yet, because the static delegate is still
            // null.
            return onGetConnString();
        }
        private string getConnString()
        {
            // A host of "." switches to a named-pipe connection to the local server; the {0}
            // placeholder is unused in this branch. Pooling is off, so each opened connection is a
            // new physical one.
            if (Config.BaseHost == ".")
                return string.Format("SERVER=.;DATABASE={1};UID={2};PASSWORD={3};Port={4};CharSet=utf8;pooling=false;ConnectionTimeout=30;DefaultCommandTimeout=60;Protocol=pipe", Config.BaseHost, Config.BaseName, Config.BaseLogin, Config.BasePass, Config.BasePort);
            else
                return string.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};Port={4};CharSet=utf8;pooling=false;ConnectionTimeout=30;DefaultCommandTimeout=60;", Config.BaseHost, Config.BaseName, Config.BaseLogin, Config.BasePass, Config.BasePort);
        }
        /// <summary>
        /// Признак использования Ingit
        /// </summary>

        public static bool getUseIngit()
        {
            // onGetUseIngit is assigned only by the parameterless constructor.
            return onGetUseIngit();
        }
        private bool getUseIng()
        {
            return Config.useIngit;
        }
        /// <summary>
        /// Проверить файл лицензии
        /// </summary>
        private string checkLicence(out List<string> imeis)
        {
            // Null means the license was read; otherwise the string is the message to show. imeis
            // is always non-null, even on failure.
            string result = null;
            imeis = new List<string>();
            try
            {
                // A missing license file triggers one download attempt through getData, which
                // writes lic.flc only when the reply is non-empty.
                if(!File.Exists (Application.StartupPath+"\\lic.flc"))
                {
                    if(!getData())
                        return "Не найден файл лицензии!";
                }
                byte[] key=File.ReadAllBytes(Application.StartupPath+"\\lic.flc");
                DESCryptoServiceProvider d1 = new DESCryptoServiceProvider();
                // Ключ и вектор инициализации
                byte[] myKey = new byte[] { 0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 0x70, 0x80 };
                byte[] myIV = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
                try
                {
                    // TransformFinalBlock removes the padding; corrupted or foreign files usually
                    // fail the padding check and throw, and that is reported below as an invalid
                    // license.
                    byte[] output = d1.CreateDecryptor(myKey, myIV).TransformFinalBlock(key, 0, key.Length);
                    // The plaintext is read as UTF-16 (Encoding.Unicode), the same encoding
                    // prepareData uses for outgoing data.
                    String info = System.Text.Encoding.Unicode.GetString(output);
                    // Example: a decrypted text "111 | 222" becomes the imeis "111" and "222"; an
                    // empty piece between two bars is kept as an empty string.
                    string[] ss = info.Split('|');
                    for (int i = 0; i < ss.Length; i++) ss[i] = ss[i].Trim();
                    imeis.AddRange(ss);
                }
                catch
                {
                    return "Неверный файл лицензии!";
                }
            }
            catch (Exception err) {
                OnError(err);
                // Errors other than decryption (for example, an unreadable file) return the
                // exception message instead of the fixed text.
                result = err.Message ;
            }
            return result;
        }
        /// <summary>
        /// Подготовка данных для запроса
        /// </summary>
        private bool prepareData(string toDES)
        {
            try
            {
                // A NUL character is appended before encoding, so the ciphertext carries a
                // terminated string.
                toDES=toDES+"\0";
                //Считываем наш открытый текст.
                byte[] mesb = Encoding.Unicode.GetBytes(toDES);
                //Создаем объект для шифрования по алгоритму DES,
                DESCryptoServiceProvider d1 = new DESCryptoServiceProvider();
                // Ключ и вектор инициализации
                byte[] myKey = new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88 };
                byte[] myIV = new byte[] { 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01 };
                //Создаем поток вывода.
                MemoryStream outStreamEnc = new MemoryStream();
                // Example: "abc" plus NUL is 4 characters, or 8 UTF-16 bytes; padding adds a full
                // 8-byte block, giving 16 encrypted bytes.
                byte[] bytesEncrypted = d1.CreateEncryptor(myKey, myIV).TransformFinalBlock(mesb, 0, mesb.Length);
                // Overwrites info.bin on each call; getData reads this file back as the request
                // body.
                File.WriteAllBytes(Application.StartupPath + "\\info.bin", bytesEncrypted);
                return true;
            }
            catch (Exception err){
                OnError(err);
                return false;
            }
        }
        /// <summary>
        /// Получить UUID сервера
        /// </summary>
        private string getUUID()
        {
            // A fresh GUID is the default and is kept only when no stored value can be read.
            string uuid = Guid.NewGuid().ToString();
            bool dbWrite = true;
            try
            {
                Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TalriVo\ZenlaTorServer");
                // Despite its name, dbWrite stays true only when a stored UUID was found, which
                // skips the write-back below.
                if (rkey != null)
                {
                    object val = rkey.GetValue("UUID");
                    if (val != null)
                        uuid = val.ToString();
                    else
                        dbWrite = false;
                }
                else
                {
                    dbWrite = false;
                }
            }
            catch (Exception err)
            {
                OnError(err);
                uuid = Guid.NewGuid().ToString();
                dbWrite = false;
            }
            // The new GUID is saved so that later calls return the same UUID. Writing under
            // LocalMachine usually needs administrative rights; if the write fails, the error is
            // logged and this call still returns the unsaved GUID.
            if (!dbWrite)
            {
                string tmp = uuid;
                try
                {
                    Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TalriVo\ZenlaTorServer", true);
                    if (rkey == null)
                    {
                        rkey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\TalriVo\ZenlaTorServer");
                    }
                    rkey.SetValue("UUID", tmp);
                }
                catch (Exception err)
                {
                    OnError(err);
                }
            }
            return uuid;
        }
        /// <summary>
        /// Выполнить запрос лицензии
        /// </summary>
        private bool getData() {
            // getData returns false at once, without any network call, when upd.pth is absent.
            SetAllowUnsafeHeaderParsing20();
            bool result = false;
            try {
                if (!System.IO.File.Exists(Application.StartupPath + "\\upd.pth")) return false;
                DateTime dt = DateTime.Now;
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("info");
                // The time is sent in UTC, and the local offset goes separately in the owner
                // element's timezone attribute.
                root.SetAttribute("time", dt.ToUniversalTime().ToString());
                fmRegisterInfo reginf = new fmRegisterInfo();
                reginf.load();
                bool ignore = false;
                // An incomplete registration still sends the request, but ignore stops the reply
                // from being saved as a license.
                if (string.IsNullOrEmpty(reginf.company) ||
                    string.IsNullOrEmpty(reginf.email) ||
                    string.IsNullOrEmpty(reginf.fio) ||
                    string.IsNullOrEmpty(reginf.phone) ||
                    string.IsNullOrEmpty(reginf.server))
                {
                    AddToLog("Внимание! Не заполнена информация для регистрации! Обновление лицензий отключено.");
                    ignore = true;
                }
                XmlElement owner = doc.CreateElement("owner");
                string uuid = getUUID();
                owner.SetAttribute("uuid", uuid);
                owner.SetAttribute("company", reginf.company);
                owner.SetAttribute("servername", reginf.server);
                owner.SetAttribute("adminfio", reginf.fio);
                owner.SetAttribute("adminphone", reginf.phone);
                owner.SetAttribute("adminemail", reginf.email);
                // The offset is truncated to whole hours: UTC+3 gives "3", and UTC+5:30 gives "5".
                owner.SetAttribute("timezone", ((int)(dt - dt.ToUniversalTime()).TotalHours).ToString());
                root.AppendChild(owner);
                DataTable imeis = new DataTable();
                // A separate connection built from getConnectionString is used here instead of the
                // shared Connection, and it is closed when the block ends.
                using (MySqlConnection conn = new MySqlConnection(getConnectionString()))
                {
                    conn.Open();
                    string query_get_vn = "select imei,classtype from fm_object";
                    MySqlDataAdapter da = new MySqlDataAdapter(query_get_vn, conn);
                    da.Fill(imeis);
                }
                XmlElement unch = doc.CreateElement("imeis");
                for (int j = 0; j < imeis.Rows.Count; j++)
                {
                    XmlElement el = doc.CreateElement("imei");
                    el.SetAttribute("imei", imeis.Rows[j]["imei"].ToString());
                    el.SetAttribute("type", imeis.Rows[j]["classtype"].ToString());
                    unch.AppendChild(el);
                }
                root.AppendChild(unch);
                // The declaration is appended before root, so it is written first in the document.
                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                doc.AppendChild(xmldecl);
                doc.AppendChild(root);
                System.IO.StringWriter sw = new System.IO.StringWriter();
                XmlTextWriter xw = new XmlTextWriter(sw);
                doc.WriteTo(xw);
                string content = sw.ToString();
                // The XML is encrypted to info.bin, and those exact bytes are then sent unchanged
                // as the POST body.
                if (!prepareData(content)) return false;
                string url = File.ReadAllText (Application.StartupPath + "\\upd.pth");
                string site = url;
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(site);
                req.KeepAlive = true;
                req.ServicePoint.Expect100Continue = false;
                string data = File.ReadAllText(Application.StartupPath + "\\info.bin");
                req.Method = "POST";
                string post = "data=" + data;
                ASCIIEncoding encoding = new ASCIIEncoding();
                // ContentLength must be set before the request stream is opened, and it matches
                // the bytes written to it.
                byte[] bytes = File.ReadAllBytes(Application.StartupPath + "\\info.bin");
                req.ContentLength = (long)bytes.Length;
                using (Stream os = req.GetRequestStream())
                {
                    os.Write(bytes, 0, bytes.Length);
                }
                HttpWebResponse resp;
                // A failed response (unreachable host or an HTTP error status) is logged as an
                // unavailable server and returns false.
                try { resp = (HttpWebResponse)req.GetResponse(); }
                catch(Exception) 
                {
                    AddToLog("Обновление файла лицензий: Сервер недоступен");
                    return false;    
                }
                Stream str = resp.GetResponseStream();
                
                List<int> aaa = new List<int>();
                // The reply is read one byte at a time until ReadByte returns -1 at the end of the
                // stream.
                int k = str.ReadByte();
                while (k != -1) { aaa.Add(k); k = str.ReadByte(); }
                resp.Close();
                str.Close();
                if (!ignore && aaa.Count > 0) {
                    byte[] bb = new byte[aaa.Count];
                    for (int i = 0; i < bb.Length; i++) bb[i] = (byte)aaa[i];
                    // lic.flc is written only for a complete registration and a non-empty reply;
                    // its content is not checked here but later, when checkLicence decrypts it.
                    File.WriteAllBytes(Application.StartupPath + "\\lic.flc", bb);
                    result = true;
                }
            } 
            catch (WebException err)
            {
                // The message of any inner exception is added so the log shows the underlying
                // network cause.
                string aaa = err.Message;
                if (err.InnerException != null) aaa += " | Inner: " + err.InnerException.Message;
                AddToLog("WebException: " + aaa);
            }
            catch (Exception) {
                AddToLog("Обновление файла лицензий: Сервер недоступен");
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Проверка локализации процесса
        /// </summary>
        private bool checkCurrentLocalization()
        {
            // Returns true only when the current culture treats a comma as the decimal separator
            // and reads dates day-first; it also returns true if the check itself throws.
            bool result = true;
            try
            {
                // With no placeholders, string.Format returns the text unchanged.
                string dd = string.Format("123,456", new object[] { });
                double dot = 0;
                // In a culture with a comma decimal separator this gives 123.456; where the comma
                // is a group separator, such as en-US, it gives 123456, and the check fails.
                double.TryParse(dd, out dot);
                string ds = "20.06.2008 12:00:00";
                DateTime dt = DateTime.Now;
                DateTime.TryParse(ds, out dt);
                // A month-first culture cannot read day 20 as a month, so TryParse fails and dt
                // becomes DateTime.MinValue, which makes the check fail.
                if (dot != 123.456 || dt.Day != 20 || dt.Month != 6 || dt.Year != 2008 || dt.Hour != 12 || dt.Minute != 0 || dt.Second != 0)
                    result = false;
            }
            catch
            {
            }
            return result;
        }
        #endregion методы
    }
}
