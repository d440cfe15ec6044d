/*
 * Holds the server's settings and saves them as key=value text files, and stores web terminal
 * objects in the database. fmServerConfiguration reads and writes a file whose path the caller
 * gives, and each load also fills MailConfigClass from mail.cfg (XML) and BackupConfigClass from
 * lastbackup.cfg, both beside the executable; save writes its own file and then the mail file.
 * fm1CServerConfiguration keeps a separate connection profile in 1c_conf.cfg and can create the
 * export database and its two tables. fmWebTerminal extends fmObject: its load, save, update and
 * delete call the base version first and stop if that reports failure, then work on fm_webterm,
 * listener_table and, when export is switched on, fm_1c_object. Errors go to fmServer.OnError and
 * come back as false or as message text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;
using MySql.Data.MySqlClient;
namespace FM_Library
{
    /// <summary>
    /// Представляет настройки ZenlaTor
    /// </summary>
    [Serializable]
    public class fmServerConfiguration
    {
        /// <summary>
        /// Необходимость автозапуска сервера
        /// </summary>
        public bool StartOnLoad;
        /// <summary>
        /// Имя пользователя-администратора для программы
        /// </summary>
        public string AdminLogin;
        /// <summary>
        /// Пароль пользователя-администратора для программы
        /// </summary>
        public string AdminPass;
        /// <summary>
        /// Имя пользователя базы данных
        /// </summary>
        public string BaseLogin;
        /// <summary>
        /// Пароль пользователя базы данных
        /// </summary>
        public string BasePass;
        /// <summary>
        /// IP-адрес сервера базы данных
        /// </summary>
        public string BaseHost;
        /// <summary>
        /// Имя базы данных
        /// </summary>
        public string BaseName;
        /// <summary>
        /// Порт доступа к базе данных
        /// </summary>
        public int BasePort;

        /// <summary>
        /// Порт сервера для TCP-клиентов
        /// </summary>
        public int TCPClientPort;
        /// <summary>
        /// Порт сервера для HTTP-клиентов
        /// </summary>
        public int HTTPClientPort;
        /// <summary>
        /// Порт сервера для обработки пакетов Флюид-Т
        /// </summary>
        public int FortPort;
        /// <summary>
        /// Порт сервера для обработки пакетов Морион
        /// </summary>
        public int MorionPort;

        /// <summary>
        /// UDP port numbers: the constructor gives the defaults, and the udp_fort, udp_morion and
        /// udp_server keys override them on load.
        /// </summary>
        public int FortUDP;
        public int MorionUDP;
        public int UDP_Server;

        /// <summary>
        /// Срок очистки базы данных (в днях)
        /// </summary>
        public int ClearDBTime;
        /// <summary>
        /// Период опроса точек (в секундах)
        /// </summary>
        public int PollPeriod;

        /// <summary>
        /// Number of points per poll, default 50; read from and written to the poll_count key.
        /// </summary>
        public int PollPointNum = 50;
        
        /// <summary>
        /// Необходимость вычислять статистику
        /// </summary>
        public bool enableStatistics = false;
        public bool useYandex = false;//использовать адреса Яндекс
        public bool extended_address = false;//расширеннный адрес
        public bool useGoogleAddress = false;//использовать адреса Google

        /// <summary>
        /// Read from the use_ingit and use_smpp keys and written back by saveConfig.
        /// </summary>
        public bool useIngit = false;
        public bool useSmpp = false;

        /// <summary>
        /// Created together with this object, so loadConfig can always fill it, even when the main
        /// settings file is missing.
        /// </summary>
        public MailConfigClass MailConfig = new MailConfigClass();//настройки почты

        /// <summary>
        /// Filled by loadConfig from its own file; saveConfig does not write it.
        /// </summary>
        public BackupConfigClass BackupConfig = new BackupConfigClass();//настройки резервного копирования

        /// <summary>
        /// Neither loadConfig nor saveConfig reads or writes this value, so it stays at 90 unless
        /// code sets it directly.
        /// </summary>
        public int logDays = 90;//глубина хранения логов

        /// <summary>
        /// Создает новый экземпляр класса при инициализации сервера
        /// </summary>
        public fmServerConfiguration()
        {
            // These defaults hold until loadConfig replaces the keys it finds in the file;
            // BasePass and BaseName stay null when the file has no db_pass or data_base line.
            AdminLogin = "Admin";
            AdminPass = "Password";
            BaseLogin = "root";
            BaseHost = "127.0.0.1";
            BasePort = 3306;
            ClearDBTime = 365;
            TCPClientPort = 5000;
            HTTPClientPort = 8000;
            PollPeriod = 5;
            FortPort = 65511;
            MorionPort = 65512;

            FortUDP = 65501;//порт клиентов для работы с Флюид-Т по UDP
            MorionUDP = 65502;//порт клиентов для работы с Морион по UDP
            UDP_Server = 65500;//порт сервера для работы с Морион и Флюид-Т по UDP

            useYandex = false;
            useIngit = false;
            PollPointNum = 50;
        }

        /// <summary>
        /// Загружает параметры из файла
        /// </summary>
        /// <param name="file">Путь к файлу для загрузки структуры</param>
        /// <returns>Успешность операции</returns>
        public bool loadConfig(string file)
        {
            bool ret = false;
            // If the file is missing, every field keeps its current value, but the mail and backup
            // settings below are still loaded.
            if (System.IO.File.Exists(file))
            {
                // There is no try block here: an unreadable file or a bad value, such as
                // tcp_clients_port=abc for int.Parse or autostart=yes for bool.Parse, throws out
                // to the caller, and the fields already set from earlier lines keep their new
                // values.
                System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open);
                System.IO.StreamReader sr = new System.IO.StreamReader(fs);
                while (!sr.EndOfStream)
                {
                    string s = sr.ReadLine();
                    //если строка пуста - пропускаем её. То же относится к строкам с комментариями
                    if (s == "" || s[0] == ';' || !s.Contains("="))
                        continue;
                    // With a count of 2, any further '=' stays in the value; for example
                    // "db_pass=a=b" gives the key "db_pass" and the value "a=b". The check above
                    // makes sure there is at least one '=', so pars[1] always exists.
                    string[] pars = s.Split(new char[] { '=' }, 2);
                    string key = pars[0];
                    string value = pars[1];

                    // Keys are matched without regard to case, but nothing is trimmed, so "
                    // db_port=3306" falls to the default branch and is ignored, as are unknown
                    // keys.
                    switch (key.ToLower())
                    {
                        case "tcp_clients_port":
                            TCPClientPort = int.Parse(value);
                            break;
                        case "http_clients_port":
                            HTTPClientPort = int.Parse(value);
                            break;
                        case "fort_port":
                            FortPort = int.Parse(value);
                            break;
                        case "morion_port":
                            MorionPort = int.Parse(value);
                            break;
                        case "admin_pass":
                            AdminPass = value;
                            break;
                        case "admin_login":
                            AdminLogin = value;
                            break;
                        case "db_pass":
                            BasePass = value;
                            break;
                        case "db_user":
                            BaseLogin = value;
                            break;
                        case "data_base":
                            BaseName = value;
                            break;
                        case "db_server":
                            BaseHost = value;
                            break;
                        case "db_port":
                            BasePort = int.Parse(value);
                            break;
                        case "clear_db_time":
                            ClearDBTime = int.Parse(value);
                            break;
                        case "udp_fort":
                            FortUDP = int.Parse(value);
                            break;
                        case "udp_morion":
                            MorionUDP = int.Parse(value);
                            break;
                        case "udp_server":
                            UDP_Server = int.Parse(value);
                            break;
                        case "poll_timeout":
                            PollPeriod = int.Parse(value);
                            break;
                        case "poll_count":
                            PollPointNum = int.Parse(value);
                            break;
                        case "autostart":
                            // bool.Parse accepts "True" or "False" in any case, which matches the
                            // text saveConfig writes.
                            StartOnLoad = bool.Parse(value);
                            break;
                        case "use_yandex":
                            useYandex = bool.Parse(value);
                            break;
                        case "use_ingit":
                            useIngit = bool.Parse(value);
                            break;
                        case "use_smpp":
                            useSmpp = bool.Parse(value);
                            break;
                        case "extend_addr":
                            extended_address = bool.Parse(value);
                            break;
                        case "google_addr":
                            useGoogleAddress = bool.Parse(value);
                            break;
                        default:
                            break;
                    }
                }
                sr.Close();
                fs.Close();
            }
            
            // The mail and backup settings come from fixed files beside the executable, not from
            // the file argument. The error text that MailConfig.load returns is not used here,
            // while BackupConfig.load has no try block, so its exceptions reach the caller.
            MailConfig.load();
            BackupConfig.load();
            return ret;
        }

        /// <summary>
        /// Сохраняет параметры в файл
        /// </summary>
        /// <param name="file">Путь к файлу для сохранения структуры</param>
        /// <returns>Успешность операции</returns>
        public bool saveConfig(string file)
        {
            bool ret;
            try
            {
                // FileMode.Create makes a new file or empties an existing one; the order of keys
                // does not matter, because loadConfig handles each line by its key.
                System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Create);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                // Each key written here has a matching case in loadConfig, so saving and then
                // loading brings all of these fields back.
                sw.WriteLine("tcp_clients_port={0}", TCPClientPort);
                sw.WriteLine("http_clients_port={0}", HTTPClientPort);
                sw.WriteLine("fort_port={0}", FortPort);
                sw.WriteLine("morion_port={0}", MorionPort);
                sw.WriteLine("admin_login={0}", AdminLogin);
                sw.WriteLine("admin_pass={0}", AdminPass);
                sw.WriteLine("db_user={0}", BaseLogin);
                // A null BasePass is written as "db_pass=" and comes back from loadConfig as an
                // empty string, not as null.
                sw.WriteLine("db_pass={0}", BasePass);
                sw.WriteLine("data_base={0}", BaseName);
                sw.WriteLine("db_server={0}", BaseHost);
                sw.WriteLine("db_port={0}", BasePort);
                sw.WriteLine("clear_db_time={0}", ClearDBTime);
                sw.WriteLine("udp_fort={0}", FortUDP);
                sw.WriteLine("udp_morion={0}", MorionUDP);
                sw.WriteLine("udp_server={0}", UDP_Server);
                sw.WriteLine("poll_timeout={0}", PollPeriod);
                sw.WriteLine("poll_count={0}", PollPointNum);
                // Formatting a bool gives "True" or "False", which bool.Parse in loadConfig reads
                // back.
                sw.WriteLine("autostart={0}", StartOnLoad);
                sw.WriteLine("use_yandex={0}", useYandex);
                sw.WriteLine("use_ingit={0}", useIngit);
                sw.WriteLine("use_smpp={0}", useSmpp);
                sw.WriteLine("extend_addr={0}", extended_address);
                sw.WriteLine("google_addr={0}", useGoogleAddress);
                sw.Close();
                fs.Close();
                ret = true;
            }
            catch (Exception ex)
            {
                // Any write error is handed to fmServer.OnError and the method reports false, but
                // the mail settings are still saved below.
                fmServer.OnError(ex);
                ret = false;
            }

            // This saves the mail settings to their own file whatever happened above; the result
            // it returns is not used.
            MailConfig.save();
            return ret;
        }
    }

    /// <summary>
    /// Настройки электронной почты
    /// </summary>
    [Serializable]
    public class MailConfigClass
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object it fills in
        /// load.
        /// </summary>
        public MailConfigClass()
        {
        }

        /// <summary>
        /// XmlSerializer writes and reads all of these public fields, including smtpPass; smtpPort
        /// stays 25 when the file or its element is missing, because deserialization starts from a
        /// new instance.
        /// </summary>
        public string fromAddress;
        public string smtpServer;
        public int smtpPort = 25;
        public string smtpLogin;
        public string smtpPass;


        /// <summary>
        /// Чтение настроек электронной почты из файла
        /// </summary>
        /// <returns></returns>
        public string load()
        {
            // Returns null on success or when mail.cfg does not exist, and the exception message
            // otherwise.
            string ret = null;
            try
            {
                // The path is fixed next to the executable, so the file argument of
                // fmServerConfiguration.loadConfig has no effect on it.
                string fileName = Application.StartupPath + @"\mail.cfg";
                if (File.Exists(fileName))
                {
                    FileStream fs = new FileStream(fileName, FileMode.Open);
                    XmlSerializer xs = new XmlSerializer(typeof(MailConfigClass));
                    // XmlSerializer builds a new object instead of filling an existing one, so the
                    // values are copied into this instance; code that holds a reference to it,
                    // such as fmServerConfiguration.MailConfig, then sees the loaded values.
                    MailConfigClass m = (MailConfigClass)xs.Deserialize(fs);
                    fs.Close();

                    this.fromAddress = m.fromAddress;
                    this.smtpPort = m.smtpPort;
                    this.smtpPass = m.smtpPass;
                    this.smtpLogin = m.smtpLogin;
                    this.smtpServer = m.smtpServer;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            return ret;
        }


        /// <summary>
        /// Сохранение настроек электронной почты в файл
        /// </summary>
        /// <returns></returns>
        public string save()
        {
            string ret = null;
            try
            {
                string fileName = Application.StartupPath + @"\mail.cfg";
                // FileMode.Create replaces any earlier mail.cfg.
                FileStream fs = new FileStream(fileName, FileMode.Create);
                XmlSerializer xs = new XmlSerializer(typeof(MailConfigClass));
                xs.Serialize(fs, this);
                fs.Close();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            return ret;
        }
    }


    /// <summary>
    /// Представляет настройки для подключения к базе 1С
    /// </summary>
    [Serializable]
    public class fm1CServerConfiguration
    {
        public bool use1C = false;//необходимо ли делать экспорт информации в 1С
        public bool useCalibr = false;//необходимо ли делать калибровку датчиков
        /// <summary>
        /// Имя пользователя базы данных
        /// </summary>
        public string BaseLogin;
        /// <summary>
        /// Пароль пользователя базы данных
        /// </summary>
        public string BasePass;
        /// <summary>
        /// IP-адрес сервера базы данных
        /// </summary>
        public string BaseHost;
        /// <summary>
        /// Имя базы данных
        /// </summary>
        public string BaseName;
        /// <summary>
        /// Порт доступа к базе данных
        /// </summary>
        public int BasePort;

        /// <summary>
        /// Создает новый экземпляр класса при инициализации сервера
        /// </summary>
        public fm1CServerConfiguration()
        {
        }

        /// <summary>
        /// Сохраняет параметры в файл
        /// </summary>
        /// <returns>Успешность операции</returns>
        public bool saveConfig()
        {
            bool ret;
            // The path is fixed next to the executable. The key=value format is the same as in the
            // server settings, and every key written here has a matching case in loadConfig.
            string file = System.Windows.Forms.Application.StartupPath + "\\1c_conf.cfg";
            try
            {
                System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Create);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                sw.WriteLine("use_1c={0}", use1C);
                sw.WriteLine("db_user={0}", BaseLogin);
                sw.WriteLine("db_pass={0}", BasePass);
                sw.WriteLine("data_base={0}", BaseName);
                sw.WriteLine("db_server={0}", BaseHost);
                sw.WriteLine("db_port={0}", BasePort);
                sw.WriteLine("use_calibr={0}", useCalibr);
                sw.Close();
                fs.Close();
                ret = true;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Загружает параметры из файла
        /// </summary>
        /// <returns>Успешность операции</returns>
        public bool loadConfig()
        {
            bool ret = false;
            // Until this has read a file, the flags are false, the strings null and BasePort 0,
            // because the constructor sets nothing.
            string file = System.Windows.Forms.Application.StartupPath + "\\1c_conf.cfg";
            // Unlike fmServerConfiguration.loadConfig, errors are caught and reported here, so a
            // bad value gives false instead of an exception; a missing file also gives false.
            try
            {
                if (System.IO.File.Exists(file))
                {
                    System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open);
                    System.IO.StreamReader sr = new System.IO.StreamReader(fs);
                    while (!sr.EndOfStream)
                    {
                        string s = sr.ReadLine();
                        //если строка пуста - пропускаем её. То же относится к строкам с комментариями
                        if (s == "" || s[0] == ';' || !s.Contains("="))
                            continue;
                        // With a count of 2, text after a second '=' stays part of the value, as
                        // in the server settings loader.
                        string[] pars = s.Split(new char[] { '=' }, 2);
                        string key = pars[0];
                        string value = pars[1];

                        switch (key.ToLower())
                        {
                            case "db_pass":
                                BasePass = value;
                                break;
                            case "db_user":
                                BaseLogin = value;
                                break;
                            case "data_base":
                                BaseName = value;
                                break;
                            case "db_server":
                                BaseHost = value;
                                break;
                            case "db_port":
                                BasePort = int.Parse(value);
                                break;
                            case "use_1c":
                                use1C = bool.Parse(value);
                                break;
                            case "use_calibr":
                                useCalibr = bool.Parse(value);
                                break;
                            default:
                                break;
                        }
                    }
                    sr.Close();
                    fs.Close();
                    // True only when the whole file was read without error;
                    // fmWebTerminal.saveObject uses this to decide whether to run the export.
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = false;
            }
            return ret;
        }

        public string getConnString()
        {
            string conn = String.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3};Port={4};CharSet=utf8;pooling=false;ConnectionTimeout=30;DefaultCommandTimeout=60;",
                BaseHost, BaseName, BaseLogin, BasePass, BasePort);
            return conn;
        }

        private string getConnStringWoDB()
        {
            // Leaves out DATABASE, so the connection can open before the database exists;
            // placeholder {1} is never used, so BaseName is passed but ignored.
            string conn = String.Format("SERVER={0};UID={2};PASSWORD={3};Port={4};CharSet=utf8;pooling=false;ConnectionTimeout=30;DefaultCommandTimeout=60;",
                BaseHost, BaseName, BaseLogin, BasePass, BasePort);
            return conn;
        }

        /// <summary>
        /// Создание схемы БД для клиентов
        /// </summary>
        /// <returns>Успешность операции</returns>
        public string createScheme()
        {
            string ret = null;
            try
            {
                // Step one: create the database if it is missing. Backticks in the name are
                // doubled so it stays one quoted identifier, for example a`b becomes `a``b`.
                // Errors here are ignored; if creation failed, the connection below fails and its
                // message is returned.
                MySqlConnection conn_wo_db = new MySqlConnection(getConnStringWoDB());
                MySqlCommand comm = new MySqlCommand(String.Format("CREATE DATABASE if not exists `{0}` CHARACTER SET utf8 COLLATE utf8_general_ci", BaseName.Replace("`", "``")), conn_wo_db);
                conn_wo_db.Open();
                comm.ExecuteNonQuery();
                conn_wo_db.Close();
            }
            catch {
            }
            // Step two: drop and recreate both tables, so any rows already in fm_1c_object or
            // fm_1c_history are lost on every call.
            MySqlConnection conn = new MySqlConnection(getConnString());
            try
            {
                conn.Open();    //открытие подключения к БД
                //создание объекта запроса БД
                MySqlCommand cmd = new MySqlCommand("", conn);

                cmd.CommandText = String.Format(@"drop table if exists fm_1c_object");
                cmd.ExecuteNonQuery();

                // fm_1c_object has one row per object, keyed by id (fmWebTerminal.saveObject
                // inserts its Uid there), with indexes on imei and on both event times.
                cmd.CommandText = String.Format(
                    "create table fm_1c_object (id bigint unsigned,name varchar(255),imei varchar(15), obj_type varchar(255),latitude double, longitude double, altitude smallint(5), velocity smallint(5) unsigned,direction smallint(3) unsigned,eventtime datetime,eventtime_srv datetime,current_coord tinyint(1) unsigned,intpwr double unsigned,extpwr double unsigned,dig_in_1 tinyint(1) unsigned,dig_in_2 tinyint(1) unsigned,dig_in_3 tinyint(1) unsigned,dig_in_4 tinyint(1) unsigned,dig_in_5 tinyint(1) unsigned,dig_in_6 tinyint(1) unsigned,dig_in_7 tinyint(1) unsigned,dig_in_8 tinyint(1) unsigned,dig_in_9 tinyint(1) unsigned,dig_in_10 tinyint(1) unsigned,analog_in_1 double,analog_in_2 double,analog_in_3 double,analog_in_4 double,dig_out_1 tinyint(1) unsigned,dig_out_2 tinyint(1) unsigned,dig_out_3 tinyint(1) unsigned,dig_out_4 tinyint(1) unsigned,dig_out_5 tinyint(1) unsigned,dig_out_6 tinyint(1) unsigned,dig_out_7 tinyint(1) unsigned,dig_out_8 tinyint(1) unsigned,dig_out_9 tinyint(1) unsigned,dig_out_10 tinyint(1) unsigned,gps tinyint(1) unsigned,satellites tinyint(2) unsigned,counter1 double,counter2 double,counter3 double,counter4 double, can varchar(74),lls int(5),rfid bigint unsigned,action tinyint(3) unsigned,PRIMARY KEY (id), index imei_idx(imei), index evtm_idx(eventtime), index evtmsr_idx(eventtime_srv)) CHARACTER SET=utf8");
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format(@"drop table if exists fm_1c_history");
                cmd.ExecuteNonQuery();

                // fm_1c_history uses an auto-increment id and indexes object_id, so one object can
                // have many rows.
                cmd.CommandText = String.Format(
                    "create table fm_1c_history (id bigint AUTO_INCREMENT,name varchar(255),object_id BIGINT(20) UNSIGNED, obj_type varchar(255),latitude double, longitude double, altitude smallint(5), velocity smallint(5) unsigned,direction smallint(3) unsigned,eventtime datetime,eventtime_srv datetime,current_coord tinyint(1) unsigned,intpwr double unsigned,extpwr double unsigned,dig_in_1 tinyint(1) unsigned,dig_in_2 tinyint(1) unsigned,dig_in_3 tinyint(1) unsigned,dig_in_4 tinyint(1) unsigned,dig_in_5 tinyint(1) unsigned,dig_in_6 tinyint(1) unsigned,dig_in_7 tinyint(1) unsigned,dig_in_8 tinyint(1) unsigned,dig_in_9 tinyint(1) unsigned,dig_in_10 tinyint(1) unsigned,analog_in_1 double,analog_in_2 double,analog_in_3 double,analog_in_4 double,dig_out_1 tinyint(1) unsigned,dig_out_2 tinyint(1) unsigned,dig_out_3 tinyint(1) unsigned,dig_out_4 tinyint(1) unsigned,dig_out_5 tinyint(1) unsigned,dig_out_6 tinyint(1) unsigned,dig_out_7 tinyint(1) unsigned,dig_out_8 tinyint(1) unsigned,dig_out_9 tinyint(1) unsigned,dig_out_10 tinyint(1) unsigned,gps tinyint(1) unsigned,satellites tinyint(2) unsigned,counter1 double,counter2 double,counter3 double,counter4 double, can varchar(74),lls int(5),rfid bigint unsigned,action tinyint(3) unsigned,PRIMARY KEY (id), index evtm_idx(eventtime), index evtmsr_idx(eventtime_srv), index obj_idx(object_id)) CHARACTER SET=utf8");
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                ret = exc.Message;
            }
            return ret;
        }
    }


    /// <summary>
    /// Параметры резервного копирования
    /// </summary>
    [Serializable]
    public class BackupConfigClass
    {
        public int Period;//период копирования (в днях)
        public TimeSpan backupTime;//время копирования
        public int countCopy;//кол-во копий для региона
        /// <summary>
        /// Default is a "backup" folder under the startup path; saved and loaded under the key
        /// backup_path.
        /// </summary>
        public string Path;
        /// <summary>
        /// Both flags default to true; the key for IsArchive is spelled "backup_isacrchive", and
        /// save and load must keep that same spelling for the value to round-trip.
        /// </summary>
        public bool IsArchive;
        public bool IsActive;
        /// <summary>
        /// Stays DateTime.MinValue until a backup_lastdate line is read.
        /// </summary>
        public DateTime LastDate;//дата последней копии

        /// <summary>
        /// The path is fixed in the constructor; every backup setting, not only the last date, is
        /// stored in this one file.
        /// </summary>
        private string file;

        public BackupConfigClass()
        {
            // Defaults: a backup every 7 days at 04:00, keeping 3 copies, archived and active.
            this.file = Application.StartupPath + "\\lastbackup.cfg";
            Period = 7;
            // Parses to a TimeSpan of 4 hours, the same text save writes for this value.
            backupTime = TimeSpan.Parse("04:00:00");
            countCopy = 3;
            Path = Application.StartupPath + "\\backup";
            IsArchive = true;
            IsActive = true;
            LastDate = DateTime.MinValue;
        }

        /// <summary>
        /// Загружает параметры из файла
        /// </summary>
        /// <returns>Успешность операции</returns>
        public bool load()
        {
            bool ret = false;
            // With no file the constructor defaults remain. There is no try block, so a bad value
            // throws to the caller, fmServerConfiguration.loadConfig, which does not catch it
            // either.
            if (System.IO.File.Exists(file))
            {
                System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open);
                System.IO.StreamReader sr = new System.IO.StreamReader(fs);
                while (!sr.EndOfStream)
                {
                    string s = sr.ReadLine();
                    //если строка пуста - пропускаем её. То же относится к строкам с комментариями
                    if (s == "" || s[0] == ';' || !s.Contains("="))
                        continue;
                    string[] pars = s.Split('=');
                    string key = pars[0];
                    string value = pars[1];

                    // Keys are matched without regard to case; unknown keys are skipped.
                    switch (key.ToLower())
                    {
                        case "backup_period":
                            Period = int.Parse(value);
                            break;
                        case "backup_time":
                            // TimeSpan.Parse reads the hh:mm:ss text that save writes, for example
                            // "04:00:00".
                            backupTime = TimeSpan.Parse(value);
                            break;
                        case "backup_copy":
                            countCopy = int.Parse(value);
                            break;
                        case "backup_path":
                            Path = value;
                            break;
                        case "backup_isacrchive":
                            IsArchive = bool.Parse(value);
                            break;
                        case "backup_isactive":
                            IsActive = bool.Parse(value);
                            break;
                        case "backup_lastdate":
                            // DateTime.Parse reads back the text that save writes with default
                            // DateTime formatting.
                            LastDate = DateTime.Parse(value);
                            break;
                        default:
                            break;
                    }
                }
                sr.Close();
                fs.Close();
            }
            return ret;
        }

        /// <summary>
        /// Сохраняет параметры в файл
        /// </summary>
        /// <returns>Успешность операции</returns>
        public bool save()
        {
            bool ret;
            try
            {
                // FileMode.Create replaces the whole file each time.
                System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Create);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                sw.WriteLine("backup_isactive={0}", IsActive);
                sw.WriteLine("backup_isacrchive={0}", IsArchive);
                sw.WriteLine("backup_path={0}", Path);
                sw.WriteLine("backup_copy={0}", countCopy);
                sw.WriteLine("backup_time={0}", backupTime);
                sw.WriteLine("backup_period={0}", Period);
                sw.WriteLine("backup_lastdate={0}", LastDate);
                sw.Close();
                fs.Close();
                ret = true;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = false;
            }
            return ret;
        }
    }


    /// <summary>
    /// Представляет Веб-терминал в сети ZenlaTor
    /// </summary>
    [Serializable]
    public class fmWebTerminal : fmObject
    {
        /// <summary>
        /// Файл конфигурации (txt)
        /// </summary>
        public string ConfigFile;

        /// <summary>
        /// Пароль
        /// </summary>
        public string DevicePassword;

        /// <summary>
        /// Marks the object as OC_WebTerminal and starts with empty command and sensor lists.
        /// </summary>
        public fmWebTerminal()
        {
            ClassType = fmObjectClassEnum.OC_WebTerminal;
            Commands = new System.Collections.Generic.List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        /// <summary>
        /// Загрузка объекта из базы данных
        /// </summary>
        /// <returns>Успешность операции</returns>
        public override bool loadObject(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            FM_Address addr = new FM_Address();
            bool ret = false;
            try
            {
                // The base class loads the common object data first; if that fails, the method
                // returns false without touching the terminal fields.
                if (!base.loadObject(ref conn)) return ret;

                string cmd = string.Format("select * from fm_webterm where uid={0}", Uid);
                MySqlDataAdapter da = new MySqlDataAdapter(cmd, conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                // Returns false when fm_webterm has no row for this Uid.
                if (dt.Rows.Count == 0) return false;

                // Converting DBNull to a string gives "", so NULL columns become empty strings.
                ConfigFile = dt.Rows[0]["cfgfile"].ToString();
                DevicePassword = dt.Rows[0]["devicepass"].ToString();

                ret = true;
            }
            catch (Exception ex)
            {
                // Exceptions are reported, and the method returns false because ret is still
                // false.
                fmServer.OnError(ex);
            }
            finally
            {
            }
            return ret;
        }

        /// <summary>
        /// Сохранение веб-терминала в базу данных
        /// </summary>
        /// <returns>Успешность операции</returns>
        public override string saveObject()
        {
            string ret = null;
            // The connection is created before the try so the finally block can close it on every
            // path.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());

            try
            {
                // base.saveObject returns null or empty text on success and error text otherwise;
                // on error nothing is written here.
                ret = base.saveObject();//сохраняем общие данные
                if (!string.IsNullOrEmpty(ret)) return ret;

                conn.Open();    //открытие подключения к БД
                string cmd = "";
                MySqlCommand mysqlcmd = new MySqlCommand(cmd, conn);
                // Uid is put into the SQL text as a number; the config file and password are bound
                // as parameters.
                mysqlcmd.CommandText = String.Format("insert into fm_webterm (uid,cfgfile,devicepass) values({0},@cfgfile,@devicepass)",
                Uid);
                mysqlcmd.Parameters.AddWithValue("@cfgfile", ConfigFile);
                mysqlcmd.Parameters.AddWithValue("@devicepass", DevicePassword);
                mysqlcmd.ExecuteNonQuery();

                // The command is reused, so the old parameters are removed before the next
                // statement binds its own.
                mysqlcmd.Parameters.Clear();
                // listener_table gets the DevicePassword as its password, the fixed type
                // "WebTerminal" and a transliterated name from fmTranslitter.
                mysqlcmd.CommandText = String.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,@password,@obj_type,@obj_name)",
                    Uid);
                mysqlcmd.Parameters.AddWithValue("@imei", IMEI);
                mysqlcmd.Parameters.AddWithValue("@password", DevicePassword);
                mysqlcmd.Parameters.AddWithValue("@obj_type", "WebTerminal");
                mysqlcmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                mysqlcmd.ExecuteNonQuery();

                // The export settings are read again from 1c_conf.cfg on every save; if that file
                // is missing or unreadable, or use1C is false, no export row is written.
                fm1CServerConfiguration cfg = new fm1CServerConfiguration();
                if (cfg.loadConfig() && cfg.use1C)
                {
                    // The export uses a separate connection built from the 1C settings.
                    MySqlConnection conn1C = new MySqlConnection(cfg.getConnString());
                    try
                    {
                        conn1C.Open();
                        // The same command object is moved to the export connection, which
                        // getConnString builds from the export profile.
                        mysqlcmd.Connection = conn1C;
                        mysqlcmd.Parameters.Clear();
                        mysqlcmd.CommandText = String.Format("insert into fm_1c_object (id,imei,obj_type,name) values({0},@imei,@obj_type,@name)",
                        Uid);
                        mysqlcmd.Parameters.AddWithValue("@imei", IMEI);
                        mysqlcmd.Parameters.AddWithValue("@obj_type", "WebTerminal");
                        // The export table gets the Name as it is, while listener_table gets the
                        // transliterated form.
                        mysqlcmd.Parameters.AddWithValue("@name", Name);
                        mysqlcmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        // The export connection is closed here even on failure; the exception then
                        // goes to the outer catch, so the fm_webterm and listener_table rows
                        // written above stay in place and the message is returned.
                        conn1C.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
                conn.Close();//закрытие подключения к БД
            }
            return ret;
        }

        /// <summary>
        /// Обновление параметров веб-терминала в базе данных
        /// </summary>
        /// <returns>Успешность операции</returns>
        public override string updateObject(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            string ret = null;
            // The base class updates the common data on the connection the caller passed; if it
            // returns error text, nothing more is done.
            ret = base.updateObject(ref conn);//обновляем общие данные объекта

            if (!string.IsNullOrEmpty(ret)) return ret;

            MySqlCommand cmd = new MySqlCommand("", conn);
            try
            {
                // Runs a trivial query to test the connection. If it fails, a new connection is
                // opened and stored in the ref parameter, so the caller gets the replacement,
                // which this method leaves open.
                MySqlCommand testCmd = new MySqlCommand("select version()", conn);
                testCmd.ExecuteNonQuery();
            }
            catch
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                cmd.Connection = conn;
            }


            try
            {
                // Updates both the terminal row and the listener entry; obj_name is
                // transliterated, as in saveObject.
                cmd.CommandText = String.Format("update fm_webterm set cfgfile=@cfgfile,devicepass=@devicepass where uid={0}",
                Uid);
                cmd.Parameters.AddWithValue("@cfgfile", ConfigFile);
                cmd.Parameters.AddWithValue("@devicepass", DevicePassword);
                cmd.ExecuteNonQuery();

                cmd.Parameters.Clear();
                cmd.CommandText = String.Format("update listener_table set password=@password,obj_name=@obj_name where objectid={0}", Uid);
                cmd.Parameters.AddWithValue("@password", DevicePassword);
                cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
            }
            return ret;
        }

        /// <summary>
        /// Удаление объекта из базы данных
        /// </summary>
        /// <returns>Успешность операции</returns>
        public override string deleteObject()
        {
            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // The base class deletes the common data first; if it returns error text, the
                // fm_webterm row is left in place.
                ret = base.deleteObject();
                if (!string.IsNullOrEmpty(ret)) return ret;

                MySqlCommand cmd = new MySqlCommand("", conn);
                conn.Open(); //открытие подключения к БД
                cmd.CommandText = String.Format("delete from fm_webterm where uid={0}", Uid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
                conn.Close();//закрытие подключения к БД
            }
            return ret;
        }
    }
}
