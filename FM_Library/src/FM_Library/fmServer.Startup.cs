/*
 * Brings up the monitoring server and holds the handlers for geocoding, routing, activation checks
 * and terminal command replies. startServer runs startup in a fixed order: it checks the locale,
 * opens the database, updates the schema and filters object IMEIs against the licence. It then
 * caches objects, publishes the server through Remoting and hooks up the packet parser, and last
 * starts the background threads and timers. Each timer handler shown here stops its own timer,
 * does its work and restarts it, so a slow run cannot overlap the next tick. The geocoding keys
 * read at startup are handed to geoCoder, which the static address and route helpers below also
 * use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using MySql.Data;
using System.Net;
using System.IO;
using System.ComponentModel;
using MySql.Data.MySqlClient;
using System.Timers;
using System.Windows.Forms;
using System.Threading;
using LanviNo;
using System.Xml.Serialization;
using GeoCoding;
using System.Diagnostics;
using System.Data;
namespace FM_Library
{
    public partial class fmServer : MarshalByRefObject
    {  
        #region Вывод сообщений
        /// <summary>
        /// Returns null on success, or the text that explains why startup stopped. An early return
        /// leaves in place whatever was already started, such as the opened Connection.
        /// CreateScheme set to true makes it create the tables before updateDataBase runs.
        /// </summary>
        public string startServer(bool CreateScheme)
        {
            string res = null;
            
            // Runs before any database work, so a bad regional setting aborts startup without
            // opening a connection.
            if (!checkCurrentLocalization())
                return "В системе обнаружены неверные настройки региональных параметров.\nОбратитесь к руководству по эксплуатации для решения проблемы.";

            try
            {
                // инициализация соединения с БД
                Connection = new MySqlConnection(getConnectionString());
                Connection.Open();
                // Config is checked only after the connection opens and must be non-null from here
                // on. Its extended_address, useGoogleAddress, FortUDP, UDP_Server and FortPort are
                // all read later in this method.
                if (Config == null)
                    return "Сервер не сконфигурирован";

                useExtendedAddress = Config.extended_address;
                useGoogleAddress = Config.useGoogleAddress;
                // если необходимо, то создаем таблицы в схеме
                if (CreateScheme)
                {
                    if (!createScheme())
                        return "Ошибка создания схемы";
                }

                // The schema update runs on every start, after any optional creation, so an
                // existing database is brought up to date before objects are read from it.
                updateDataBase();

                // если это версия для вендора, то лицензия ПО не проверяется
                // проверка наличия лицензии на подключение объектов
                // получение списка объектов
                List<string> allowed_imeis=new List<string>();
                // In vendor mode the licence is not read, allowed_imeis stays empty and the loop
                // below is skipped too, so no IMEI is put into unrestr_imeis.
                if (!fortAsVendor)
                {
                    getData();
                    // checkLicence fills allowed_imeis and returns null when the licence passes.
                    // Any non-null string is the error that startServer returns.
                    string checkLic = checkLicence(out allowed_imeis);

                    if (checkLic != null)
                        return checkLic;
                }

                // получаем объекты, не являющиеся разрешенными
                bool isrestr = true;
                // Cleared on every start so that IMEIs from a previous run do not carry over.
                unrestr_imeis.Clear();
                if (!fortAsVendor)
                {
                    // получаем все объекты
                    MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select imei from fm_object where  classtype < 5 or classtype={0}", 23), Connection);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (!allowed_imeis.Contains(dt.Rows[i]["imei"].ToString()))
                        {
                            unrestr_imeis.Add(dt.Rows[i]["imei"].ToString());
                            isrestr = false;
                        }

                    }
                }
                if (!isrestr)
                    AddToLog("Зарегистрированы объекты, не разрешенные лицензией. Данные объекты обрабатываться не будут.");

                // кэшируем объекты мониторинга
                DateTime cacheStart = DateTime.Now;
                AddToLog("Начало кэширования объектов.");
                // Lets the Windows Forms message loop handle pending messages, so the log line
                // above can show before the cache load blocks this thread.
                Application.DoEvents();
                allObjectgroups = new fmObjectGroupsGroup();
                // Loads every object group over the shared Connection. The elapsed time is logged
                // so that slow caching shows up in the log.
                allObjectgroups.loadAllGroups(ref Connection, true, false);
                AddToLog(string.Format("Кэширование объектов завершено (Время кэширования: {0}).", DateTime.Now - cacheStart));

                #region Регистрация каналов
                // registerChannels returns null on success. On failure its message is logged and
                // returned before the server object is published or any listener starts.
                string res2 = registerChannels();
                if (res2 != null)
                {
                    // возникли ошибки регистрации каналов
                    AddToLog(res2);
                    return res2;
                }
                #endregion

                // регистрация объекта сервера
                inst = System.Runtime.Remoting.RemotingServices.Marshal(this, "Server");

                // A new parser is made on each start and the connected-terminal list is emptied,
                // so terminal entries from an earlier run are dropped.
                PacketParser = new LanviNo.LanviNo();
                ConnectedTerminals.clear();

                // Listener failures are only reported through OnError and startup carries on. The
                // threads and timers below start even when no terminal can connect.
                try
                {
                    PacketParser.Connect2Listener(Config.FortUDP, Config.UDP_Server);
                    PacketParser.ErrorEvent += new LanviNo.LanviNo.onError(OnError);
                    // These handlers route parser events into this class. Text replies go to
                    // PacketParser_TerminalSendedText, which closes pending commands.
                    PacketParser.TerminalConnected += new LanviNo.LanviNo.TerminalConnectedDelegate(PacketParser_TerminalConnected);
                    PacketParser.TerminalDisconnected += new LanviNo.LanviNo.TerminalDisconnectedDelegate(PacketParser_TerminalDisconnected);
                    PacketParser.TerminalSendedKom += new LanviNo.LanviNo.TerminalSendedKomDelegate(PacketParser_TerminalSendedKom);
                    PacketParser.TerminalSendedText += new LanviNo.LanviNo.TerminalSendedTextDelegate(PacketParser_TerminalSendedText);
                    PacketParser.ReloadListener();
                }
                catch (Exception ex)
                {
                    OnError(ex);
                }

                // запуск потока формирования треков
                ThreadStart performThreadST = new ThreadStart(startPolling);
                pollThread = new Thread(performThreadST);
                // Background threads end with the process instead of keeping it alive after the
                // main thread exits.
                pollThread.IsBackground = true;
                pollThread.Start();

                // Запускаем таймер "пингов"
                pingTimer = new System.Timers.Timer(30000); // 30 секунд - наша частота "пингов")
                pingTimer.Elapsed += new System.Timers.ElapsedEventHandler(pingTimer_Elapsed);
                pingTimer.Start();

                // startYandex, startMail and startClearDB each get their own background thread.
                // They are started in this order, right after the polling thread.
                ThreadStart printThreadST1 = new ThreadStart(startYandex);
                yandexThread = new Thread(printThreadST1);
                yandexThread.IsBackground = true;
                yandexThread.Start();

                ThreadStart mailThreadST = new ThreadStart(startMail);
                mailThread = new Thread(mailThreadST);
                mailThread.IsBackground = true;
                mailThread.Start();

                ThreadStart clearDBThreadST = new ThreadStart(startClearDB);
                clearDBThread = new Thread(clearDBThreadST);
                clearDBThread.IsBackground = true;
                clearDBThread.Start();

                // инициализируем таймер обновления информации о сроке лицензии
                updateLicenceTimer = new System.Timers.Timer(86400000); // 24 часа - наша частота пересчета размера лицензии)
                updateLicenceTimer.Elapsed += new System.Timers.ElapsedEventHandler(updateLicenceTimer_Elapsed);
                if (!fortAsVendor)
                    updateLicenceTimer.Start();

                // запускаем таймер проверки комманд
                commandCheckTimer = new System.Timers.Timer(60000); // каждую минуту
                commandCheckTimer.Elapsed += new System.Timers.ElapsedEventHandler(commandCheckTimer_Elapsed);
                commandCheckTimer.Start();

                // The mere presence of kz.cfg turns this timer on; its content is not read here.
                // 10800000 ms = 3 h.
                if (File.Exists(Application.StartupPath + "\\kz.cfg"))
                {
                    kzTimer = new System.Timers.Timer(10800000); // 3 часа)
                    kzTimer.Elapsed += new System.Timers.ElapsedEventHandler(kzTimer_Elapsed);
                    kzTimer.Start();
                }

		        // запускаем таймер отключения плохих клиентов
		        ClientTerminateTimer.Start();

                AddToLog("Запуск сервера");
                StartTime = System.DateTime.Now;
                // Started and StartTime are set only after every listener, thread and timer above
                // is running.
                Started = true;
                // The GSM server loads its own configuration and, when StartWithServer is set,
                // starts on the loopback interface with the same FortPort as this server.
                GSMServer.Config.loadConfig();
                if (GSMServer.Config != null && GSMServer.Config.StartWithServer)
                    GSMServer.startServer("127.0.0.1", Config.FortPort);

                // загружаем настройки учета топлива
                if (File.Exists(Application.StartupPath + "\\fuel.cfg"))
                {
                    try
                    {
                        // Each line is key=value. Keys are trimmed and compared
                        // case-insensitively, but values must match exactly, so "algoritm=1" sets
                        // useNewFuelCount while "algoritm= 1" does not. A line without '=' throws
                        // on section[1], and the empty catch stops reading there, keeping the
                        // settings already applied.
                        string[] readArr = File.ReadAllLines(Application.StartupPath + "\\fuel.cfg");
                        foreach (string curStr in readArr)
                        {
                            string[] section = curStr.Split('=');
                            if (section[0].Trim().ToLower() == "algoritm")
                                if (section[1] == "1")
                                    useNewFuelCount = true;

                            if (section[0].Trim().ToLower() == "real")
                                if (section[1] == "1")
                                    useRealFuel = true;

                            if (section[0].Trim().ToLower() == "interval")
                            {
                                // TryParse overwrites interval, so slivTimeInterval changes only
                                // when the value parses. "interval=abc" leaves it as it was.
                                int interval = 60;
                                if (int.TryParse(section[1], out interval))
                                    slivTimeInterval = interval;
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // настройки КУСПА
                if (File.Exists(Application.StartupPath + "\\kusp.cfg"))
                {
                    try
                    {
                        // The poll interval is pollMinutes converted to milliseconds, so 5 minutes
                        // gives 5*60*1000 = 300000. A pollMinutes of 0 makes the Timer constructor
                        // throw, and the catch then leaves KUSP polling off.
                        fmKUSPConfig k=new fmKUSPConfig();
                        k.loadConfig(Application.StartupPath + "\\kusp.cfg");
                        kuspTimer = new System.Timers.Timer(k.pollMinutes * 60 * 1000);
                        kuspTimer.Elapsed += new System.Timers.ElapsedEventHandler(kuspTimer_Elapsed);
                        kuspTimer.Start();
                    }
                    catch
                    {
                    }
                }

            // Each key file gives only its first line. A missing, empty or unreadable file leaves
            // the key as an empty string, and the same pattern repeats for the three files below.
            if (File.Exists(Application.StartupPath + "\\google.key"))
            {
                try
                {
                    string[] readArr = File.ReadAllLines(Application.StartupPath + "\\google.key");
                    if (readArr.Length>0)
                        googleKey = readArr[0];
                    else
                        googleKey="";
                }
                catch
                {
                    googleKey="";
                }
            }
            else
                googleKey="";

            if (File.Exists(Application.StartupPath + "\\yandex.key"))
            {
                try
                {
                    string[] readArr = File.ReadAllLines(Application.StartupPath + "\\yandex.key");
                    if (readArr.Length > 0)
                        yandexKey = readArr[0];
                    else
                        yandexKey = "";
                }
                catch
                {
                    yandexKey = "";
                }
            }
            else
                yandexKey = "";

            if (File.Exists(Application.StartupPath + "\\cloud.key"))
            {
                try
                {
                    string[] readArr = File.ReadAllLines(Application.StartupPath + "\\cloud.key");
                    if (readArr.Length > 0)
                        cloudKey = readArr[0];
                    else
                        cloudKey = "";
                }
                catch
                {
                    cloudKey = "";
                }
            }
            else
                cloudKey = "";

            // visicom
            if (File.Exists(Application.StartupPath + "\\visicom.key"))
            {
                try
                {
                    string[] readArr = File.ReadAllLines(Application.StartupPath + "\\visicom.key");
                    if (readArr.Length > 0)
                        visicomKey = readArr[0];
                    else
                        visicomKey = "";
                }
                catch
                {
                    visicomKey = "";
                }
            }
            else
                visicomKey = "";
            
            // The Google and Yandex keys are always passed, even when empty, while CloudMade and
            // Visicom are set only when a key exists. cloudKey also decides later whether
            // getIngitRouteStatic asks for a route at all.
            geoCoder.setGoogle(googleKey);
            geoCoder.setYandex(yandexKey);
            if (!String.IsNullOrEmpty(cloudKey))
                geoCoder.setCloudMade(cloudKey);

            // visicom
            try
            {
                // Errors from setting the Visicom key are ignored, and visicomEnable is taken from
                // CheckApiKeyVisicom either way.
                if (!String.IsNullOrEmpty(visicomKey))
                    geoCoder.setVisicom(visicomKey);
            }
            catch
            {
            }
            visicomEnable=geoCoder.CheckApiKeyVisicom();

            // Like kz.cfg, integr1c.cfg only has to exist; its presence creates tbo_int.
            if (File.Exists(Application.StartupPath + "\\integr1c.cfg"))
            {
                tbo_int = new tbo_integr();
            }

            // The firmware updater reuses the packet parser created above. firmware must be set
            // for PacketParser_TerminalSendedText to pass terminal replies on to it.
            firmware = new fmUpdateFirmWare(PacketParser);
            firmware.startCheck();
            }
            catch (Exception ex)
            {
                OnError(ex);
                // An exception anywhere in the sequence is reported and its message is returned. A
                // null result therefore means startup reached its end.
                res=ex.Message;
            }
            return res;
        }

        /// <summary>
        /// Reloads kusp.cfg on every tick, so a changed pollMinutes takes effect from the next
        /// interval. workFile gets its own connection rather than the shared Connection.
        /// needPaddingForKusp is passed by ref, so any change workFile makes to it is kept for the
        /// next tick. The restart sits outside the try, so polling goes on after an error.
        /// </summary>
        private void kuspTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            kuspTimer.Stop();
            try
            {
                fmKUSPConfig k = new fmKUSPConfig();
                k.loadConfig(Application.StartupPath + "\\kusp.cfg");
                kuspTimer.Interval = k.pollMinutes * 60 * 1000;

                fmKUSPClass dn = new fmKUSPClass();
                MySqlConnection cn = new MySqlConnection(getConnectionString());
                cn.Open();
                dn.workFile(k.baseCatalog,ref cn, ref needPaddingForKusp);
                cn.Close();
                cn = null;
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
            kuspTimer.Start();
        }

        /// <summary>
        /// Returns true only when all five conditions hold: the activation file exists, it holds
        /// exactly three entries, its param1 time is not in the future, its param2 time has not
        /// passed and param3 equals fmDefence.getOSInfo(). On success it rewrites the file with a
        /// fresh param1. Each failure writes two upper-cased log lines and, when stop is true,
        /// raises onNeedStopEvent if it has subscribers.
        /// </summary>
        private bool checkDefence(bool stop)
        {
            bool res = false;
            try
            {
                // The first path is preferred; the second is used only when the first one is
                // absent.
                if (!System.IO.File.Exists(@"c:\GIS_Server\WebServer\lic.dat"))
                {
                    if (!System.IO.File.Exists(@"c:\ZenlaTor_GIS_Server\WebServer\lic.dat"))
                    {
                        AddToLog("Файл активации не обнаружен".ToUpper());
                        AddToLog("Обратитесь в организацию поставщика системы мониторинга".ToUpper());
                        if (stop)
                            if (onNeedStopEvent != null)
                                onNeedStopEvent();
                        return false;
                    }
                }

                string path = @"c:\GIS_Server\WebServer\lic.dat";
                if (!System.IO.File.Exists(path))
                 path = @"c:\ZenlaTor_GIS_Server\WebServer\lic.dat";

                string[] vars = fmDefence.readFromFile(path, System.Text.Encoding.UTF8);
                // Exactly three entries are required. The loop below then finds each key by
                // content, not by position.
                if (vars.Length != 3)
                {
                    AddToLog("Некорректный файл активации".ToUpper());
                    AddToLog("Обратитесь в организацию поставщика системы мониторинга".ToUpper());
                    if (stop)
                        if (onNeedStopEvent != null)
                            onNeedStopEvent();
                    return false;
                }


                // These defaults make a missing or unparsable entry fail: t1 = MaxValue is later
                // than now, and t2 = MinValue is earlier than now.
                DateTime t1 = DateTime.MaxValue;
                DateTime t2 = DateTime.MinValue;
                String hwid = "";

                for (int i = 0; i < vars.Length; i++)
                {
                    // A parse failure in one entry is reported, and the loop goes on with the
                    // other entries.
                    try
                    {
                        if (vars[i].Contains("param1="))
                        {
                            t1 = Convert.ToDateTime(vars[i].Replace("param1=", ""));
                        }

                        if (vars[i].Contains("param2="))
                        {
                            t2 = Convert.ToDateTime(vars[i].Replace("param2=", ""));
                        }

                        if (vars[i].Contains("param3="))
                        {
                            hwid = vars[i].Replace("param3=", "");
                        }
                    }
                    catch (Exception ex)
                    {
                        OnError(ex);
                    }


                }
                AddToLog("  ");

                // param1 holds the time of the last successful check, because it is rewritten
                // below. A value later than the clock means the clock went back: a last check at
                // 12:00 with the clock now at 11:00 fails.
                if (t1 > DateTime.Now)
                {
                    AddToLog("Некорректное время сервера".ToUpper());
                    AddToLog("Обратитесь в организацию поставщика системы мониторинга".ToUpper());
                    if (stop)
                        if (onNeedStopEvent != null)
                            onNeedStopEvent();
                    return false;
                }

                if (t2 < DateTime.Now)
                {
                    AddToLog("Сервер неактивирован. (Предыдущий период активации истек)".ToUpper());
                    AddToLog("Обратитесь в организацию поставщика системы мониторинга".ToUpper());
                    if (stop)
                        if (onNeedStopEvent != null)
                            onNeedStopEvent();
                    return false;
                }

                string HH = fmDefence.getOSInfo();

                if (hwid != HH)
                {
                    AddToLog("Несовпадение информации о сервере".ToUpper());
                    AddToLog("Обратитесь в организацию поставщика системы мониторинга".ToUpper());
                    if (stop)
                        if (onNeedStopEvent != null)
                            onNeedStopEvent();
                    return false;
                }


                // Overwrites the first entry, whatever key it held, with param1 and the current
                // local time. The next call reads that time back through Convert.ToDateTime.
                vars[0] = "param1=" + System.DateTime.Now.ToString();

                // writeToFile returns null on success; any other value fails the check.
                string resWrite = fmDefence.writeToFile(path, vars, System.Text.Encoding.UTF8);

                if (resWrite != null)
                {
                    AddToLog(("Ошибка при обновлении активации: " + resWrite).ToUpper());
                    AddToLog("Обратитесь в организацию поставщика системы мониторинга".ToUpper());
                    if (stop)
                        if (onNeedStopEvent != null)
                            onNeedStopEvent();
                    return false;
                }


                // если прошли проверку ключевых мест
                res = true;
            }
            catch (Exception ex)
            {
                OnError(ex);
                res = false;
            }

            return res;
        }

        /// <summary>
        /// The timer is stopped while checking so that checks never overlap. Passing true lets a
        /// failed check ask for a server stop, and the timer restarts regardless of the result.
        /// </summary>
        private void checkDefenceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            checkDefenceTimer.Stop();

            checkDefence(true);

            checkDefenceTimer.Start();
        }

        /// <summary>
        /// Handles a text reply from terminal Num. The two known error strings are turned into
        /// readable text and flagged, and every reply is passed to the firmware updater. If a
        /// command is pending for Num, an alarm row is added at the object's latest coordinate, the
        /// fm_alarms row gets the command text plus the reply, and the entry is removed. The result
        /// is then logged.
        /// </summary>
        private void PacketParser_TerminalSendedText(long Num, string txt)
        {
            string commandDescription="";
            string objName=Num.ToString();
            bool iserror=false;

            // преобразование ошибки
            if (txt == "COMMAND ERROR")
            {
                txt = "неправильная команда или пароль";
                iserror = true;
            }

            if (txt == "COMMAND FORMAT ERROR")
            {
                txt = "неверный формат параметров команды";
                iserror = true;
            }

            // фирмваре
            if (firmware != null)
                firmware.answerFromTerminal(Num, txt);

            // CommandCollection is keyed by terminal number, so a reply is matched to the one
            // command stored for that terminal.
            if (CommandCollection.ContainsKey(Num))
            {
                SendCommandInfoClass sci=(SendCommandInfoClass)CommandCollection[Num];
                commandDescription = sci.Command.Description;
                objName = sci.obj.Name;

                MySqlConnection conn=new MySqlConnection( getConnectionString());
                try
                {
                    conn.Open();
                    MySqlCommand cmd = new MySqlCommand("", conn);

		            // точка отправки
                    long coordid;
                    fmLastObjectInfo lastInfo = new fmLastObjectInfo();
                    // The poller's cached last coordinate is preferred. Only when it has none is
                    // the newest row of the object's fm_t table fetched by eventtime.
                    if (PollCoord.PollingInfo.getLastInfo(sci.obj.IMEI, out lastInfo))
                    {
                        coordid = lastInfo.LastCoordId;
                    }
                    else
                    {
		                cmd.CommandText = String.Format("select uid from fm_t{0} order by eventtime desc limit 1", sci.obj.IMEI);
		                object objres = cmd.ExecuteScalar();
		                if (objres!=null)
		                    coordid = (Int64)objres;
		                else
		                {
                            addLog("Не найдена точка посылки команды");
			                // Without a coordinate nothing is written and the command stays
			                // pending. The finally block still closes conn, and no result line is
			                // logged.
			                return;
		                }
                    }

                    // запись команды от сервера
                    DateTime startTime = System.DateTime.Now.ToUniversalTime();
                    // The alarm time is stored in UTC, formatted with DateTimeFormat.
                    cmd.CommandText = String.Format("insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')", sci.obj.IMEI,
                        sci.alarmID, coordid, startTime.ToString(DateTimeFormat));
                    cmd.ExecuteNonQuery();
		
		            // установка алармтекста команды
                    cmd.CommandText = String.Format("select alarmtext from fm_alarms where uid={0}", sci.alarmID);
                    object alText = cmd.ExecuteScalar();

                    string CommandText = "";
                    // A plain "OK" adds nothing to the alarm text. With an alarm text of "Reboot",
                    // the reply "OK" keeps "Reboot" while the reply "v2" gives "Reboot (v2)".
                    if (txt == "OK")
                        txt = "";

                    if (alText != null)
                    {
                        CommandText = alText.ToString();
                    }

                    cmd.ExecuteNonQuery();

                    if (!String.IsNullOrEmpty(txt))
                    {
                        CommandText = CommandText + " (" + txt + ")";
                    }

                    // окончание команды

                    if (!iserror)
                    {
                    cmd.CommandText = String.Format("update fm_alarms set zend={0},alarmtext=@alarmtext where uid={1}", coordid, sci.alarmID);
                    }
                    else
                    {
                        // An error reply also sets priority to 1 on the alarm. In both branches
                        // the alarm text goes in as a parameter, not through string formatting.
                        cmd.CommandText = String.Format("update fm_alarms set zend={0},alarmtext=@alarmtext, priority={2} where uid={1}", coordid, sci.alarmID, 1);
                    }
                    cmd.Parameters.AddWithValue("@alarmtext", CommandText);
                    cmd.ExecuteNonQuery();

                    // The entry is removed only after all writes succeed. On an exception it stays
                    // pending until commandCheckTimer_Elapsed cancels it.
                    CommandCollection.Remove(Num);
                }
                catch (Exception ex)
                {
                    OnError(ex);
                }
                finally
                {
    		            conn.Close();
		                conn = null;
                }
            }

            // commandDescription and objName keep their defaults, empty and the terminal number,
            // when no command was pending.
            if (iserror)
            {
                AddToLog(String.Format("Команда '{0}' послана с ошибкой: {2}. Объект: {1}", commandDescription, objName, txt));
                
            }
            else
            {
                if (txt == "")
                    txt = "OK";
                AddToLog(String.Format(@"Команда '{0}' послана успешно! Ответ: {2}. Объект: {1}", commandDescription, objName, txt));
            }        
        }

        #endregion

        #region
        /// <summary>
        /// Does nothing unless ingit_maps.cfg exists. It first kills every process whose executable
        /// is dw20.exe. Then, if IngitRouting.exe sits next to the application, it kills a running
        /// instance at that exact path, starts a new one and logs the outcome. Processes whose
        /// MainModule cannot be read are skipped by the inner catches.
        /// </summary>
        private void initialIngit()
        {
            try
            {
                string path_to_conf=Application.StartupPath+"\\ingit_maps.cfg";
                if (!File.Exists(path_to_conf))
                    return;

                Process[] pList;
                try
                {
                    pList = Process.GetProcesses();
                    foreach (Process p in pList)
                    {
                        try
                        {
                            if (Path.GetFileName(p.MainModule.FileName) == "dw20.exe")
                            {
                                p.Kill();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }

                string path2=Application.StartupPath + "\\IngitRouting.exe";

                // ingit is cleared here and the loop below only kills processes, so the check
                // after it starts a new process whenever the executable exists.
                ingit = null;
                if (File.Exists(path2))
                {
                    pList = Process.GetProcesses();
                    foreach (Process p in pList)
                    {
                        try
                        {
                            if (p.MainModule.FileName == path2)
                            {
                                p.Kill();
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (ingit == null)
                    {
                        ingit = new Process();
                        ingit.StartInfo.FileName = path2;
                        if (ingit.Start())
                        {
                            AddToLog("Ingit запущен");
                        }
                        else
                            AddToLog("Ошибка запуска Ingit!");
                    }
                }           
            }
            catch (Exception ex)
            {
                OnError(ex);  
            }
        }

        /// <summary>
        /// Looks up an address for a point through a local HTTP service. The coordinates are
        /// XML-serialized and posted, and the reply is deserialized into
        /// fmIngitAddressByCoordReplyInfoClass. Returns true when the reply carries an address
        /// other than an empty string. Any exception leaves address empty and returns false.
        /// </summary>
        public static bool getIngitAddress(double Lat, double Lon, out string address)
        {
            bool ret = false;
            address = "";
            try
            {
                var url = "http://127.0.0.1:8009/getingaddr";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Proxy = null;

                fmIngitAddressByCoordInfoClass a = new fmIngitAddressByCoordInfoClass();
                a.Lat = Lat;
                a.Lon = Lon;

                string xmlSerializedObject = "";
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(fmIngitAddressByCoordInfoClass));
                StringBuilder builder = new StringBuilder();
                using (StringWriter writer = new StringWriter(builder, System.Globalization.CultureInfo.InvariantCulture))
                {
                    serializer.Serialize(writer, a);
                    xmlSerializedObject = builder.ToString();
                }

                request.Method = "POST";
                string postData = xmlSerializedObject;
                // The body is encoded as ASCII, and ContentLength is set from the byte count
                // before the request stream is opened.
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] byte1 = encoding.GetBytes(postData);
                request.ContentLength = byte1.Length;

                Stream newStream = request.GetRequestStream();
                newStream.Write(byte1, 0, byte1.Length);

                string replyXml;
                HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse();
                using (Stream stream = httpResponse.GetResponseStream())
                {
                    using (TextReader tr = new StreamReader(stream))
                    {
                        replyXml = tr.ReadToEnd();
                    }
                }

                StringReader replyReader = new StringReader(replyXml);
                System.Xml.Serialization.XmlSerializer serializer2 = new System.Xml.Serialization.XmlSerializer(typeof(fmIngitAddressByCoordReplyInfoClass));
                fmIngitAddressByCoordReplyInfoClass b = (fmIngitAddressByCoordReplyInfoClass)serializer2.Deserialize(replyReader);
                if (b != null)
                {
                    address = b.address;
                    if (address != "")
                        ret = true;
                }
                newStream.Close();
            }
            catch(Exception ex)
            {
                ;
            }
            return ret;
        }

        /// <summary>
        /// Finds coordinates for an address in two stages, each logging the time since the call
        /// began. When ingit_maps.cfg exists, the local service is asked first. If that fails or
        /// gives latitude 0, geoCoder.GetGeo is tried with nominatim_address, and its result counts
        /// only when Accuracy is nonzero.
        /// </summary>
        public static bool getCoordByAddressStatic(string addr, string nominatim_address, out double lat, out double lon)
        {
            bool ret = false;
            lat = 0;
            lon = 0;

            DateTime d11 = System.DateTime.Now;
            if (File.Exists(Application.StartupPath + "\\ingit_maps.cfg"))
            {
                try
                {
                    // пробуем через ingit
                    var url = "http://127.0.0.1:8009/getcoords";
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Proxy = null;

                    fmIngitAddressInfoClass c = new fmIngitAddressInfoClass();
                    c.address = addr;

                    string xmlSerializedObject = "";
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(fmIngitAddressInfoClass));
                    StringBuilder builder = new StringBuilder();
                    using (StringWriter writer = new StringWriter(builder, System.Globalization.CultureInfo.GetCultureInfo("ru-RU")))
                    {
                        serializer.Serialize(writer, c);
                        xmlSerializedObject = builder.ToString();
                    }

                    request.Method = "POST";
                    string postData = xmlSerializedObject;
                    // This request is encoded as UTF-8, so non-ASCII address text reaches the
                    // service intact.
                    UTF8Encoding encoding = new UTF8Encoding();
                    byte[] byte1 = encoding.GetBytes(postData);
                    request.ContentLength = byte1.Length;

                    Stream newStream = request.GetRequestStream();
                    newStream.Write(byte1, 0, byte1.Length);


                    string replyXml;
                    HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse();
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        using (TextReader tr = new StreamReader(stream))
                        {
                            replyXml = tr.ReadToEnd();
                        }
                    }

                    StringReader replyReader = new StringReader(replyXml);
                    System.Xml.Serialization.XmlSerializer serializer2 = new System.Xml.Serialization.XmlSerializer(typeof(fmIngitAddressReplyInfoClass));
                    fmIngitAddressReplyInfoClass d = (fmIngitAddressReplyInfoClass)serializer2.Deserialize(replyReader);
                    if (d != null)
                    {
                        lat = d.Lat;
                        lon = d.Lon;
                        // A latitude of exactly 0 counts as not found, which also sends the lookup
                        // on to the fallback below.
                        if (lat != 0)
                            ret = true;
                    }

                    AddToLog(string.Format(
                        "Определение координат по адресу Ingit. Адрес: {0}. Координаты: {1} {2} ({3})",
                        addr, lat, lon, (DateTime.Now - d11)));
                    newStream.Close();
                }
                catch(Exception ex)
                {
                    OnError(ex);
                }
            }

            // если не получилось через ingit, то через гугл
            if (!ret || lat==0)
            {
                GeoCoding.GeoCoderInfo res = geoCoder.GetGeo(addr, nominatim_address);

                if (res.Accuracy != 0)
                {
                    lat = res.Lat;
                    lon = res.Lon;
                    ret = true;
                }

                AddToLog(string.Format(
                    "Определение координат по адресу Ing1t. Адрес: {0}. Координаты: {1} {2} ({3})",
                    addr, lat, lon, (DateTime.Now - d11)));
            }

            return ret;
        }

        /// <summary>
        /// Instance wrapper for the static lookup. The ref arguments are zeroed first and then
        /// receive the result.
        /// </summary>
        public bool getCoordByAddress(string addr, string nominatim_address, ref double lat, ref double lon)
        {
            bool ret = false;
            lat = 0;
            lon = 0;

            return getCoordByAddressStatic(addr, nominatim_address, out lat, out lon);
        }

        /// <summary>
        /// Instance wrapper around getIngitRouteStatic that throws away the computed distance.
        /// </summary>
        public void getIngitRoute(double startLat, double startLon, double stopLat, double stopLon, List<double> inter_lats, List<double> inter_lons, out List<double> lats, out List<double> lons, bool fast)
        {
            lats = new List<double>();
            lons = new List<double>();

            double dist = 0;

            getIngitRouteStatic(startLat, startLon, stopLat, stopLon, inter_lats, inter_lons, out lats, out lons, out dist, fast);
        }

        // маршрут
        public static void getIngitRouteStatic(double startLat, double startLon, double stopLat, double stopLon, List<double> inter_lats, List<double> inter_lons, out List<double> lats, out List<double> lons, out double dist, bool fast)
        {
            // Returns empty lists and zero distance unless cloudKey is set. Otherwise the route
            // comes from geoCoder.GetCloudMadeRoute, where fast picks speed priority over
            // distance, and the time taken and point count are logged.
            lats = new List<double>();
            lons = new List<double>();
            dist = 0;


            DateTime startTime = System.DateTime.Now;
            if (!String.IsNullOrEmpty(cloudKey))
            {
                try
                {
                    string sTip = "Приоритет: расстояние";
                    if (fast) sTip = "Приоритет: скорость";

                    geoCoder.GetCloudMadeRoute(startLat, startLon, stopLat, stopLon, inter_lats, inter_lons, fast, out lats, out lons, out dist);

                    AddToLog(string.Format(
                        "Расчет маршрута CloudMade ({2}). Число точек трека: {1}. Время: {0}",
                        DateTime.Now - startTime, lats.Count, sTip));
                }
                catch (Exception ex)
                {
                    // A failure is logged and passed to OnError rather than thrown to the caller.
                    AddToLog(string.Format(
                        "Ошибка расчета маршрута CloudMade.",
                        DateTime.Now - startTime, lats.Count));
                    OnError(ex);
                }
            }
        }
        #endregion

        // Событие срабатывает по таймеру, служит для обновления лицензии в БД
        private void updateLicenceTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Refreshes licence data once a day outside vendor mode. The finally block restarts
            // the timer even when getData throws.
            updateLicenceTimer.Stop();
            try
            {
                if (!fortAsVendor)
                    getData();
            }
            finally
            {
                updateLicenceTimer.Start();
            }
        }

        // периодический поток на проверку комманд, отправленных серверу
        private void commandCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A pending command is cancelled once it is older than ten times the object's
            // PollTimeout, in minutes. For example, a PollTimeout of 3 gives a 30-minute limit.
            commandCheckTimer.Stop();
            try
            {
                foreach(DictionaryEntry de in CommandCollection)
                {
                    SendCommandInfoClass sci=(SendCommandInfoClass)de.Value;
                    TimeSpan delta=DateTime.Now - sci.sendTime;

                    // если прошли тайм-ауты( указаны в объекте), то удаляем
                    if (delta.TotalMinutes > sci.obj.PollTimeout * 10)
                    {
                        // cancelCommand takes the object's Uid, not the terminal number that keys
                        // CommandCollection.
                        cancelCommand(sci.obj.Uid);
                    }
                }
            }
            finally
            {
                commandCheckTimer.Start();
            }
        }
    }
}
