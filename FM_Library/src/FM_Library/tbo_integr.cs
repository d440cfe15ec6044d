/*
 * Imports task documents from XML files in the xml_in folder, turns each into a route task on a
 * remote fmServer over a .NET Remoting TCP channel, and writes a companion XML file into xml_out.
 * A second periodic pass rewrites those xml_out files with today's visit and zone reports. The
 * constructor loads the config file and starts two timers: tmr1 drives find_and_process_files,
 * which connects through GetClient and calls process_xml per file, and tmr2 drives UpdateTaskInfo.
 * Both paths share the settings fields, the client proxy and the single registered tcp_channel.
 * UpdateTaskInfo finds a file only after process_xml has written it under the input's name, and
 * only when that name is the document number plus .xml.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using FM_Library;
using System.Timers;
using System.Windows.Forms;
using System.Threading;

public class tbo_integr
{
    /// <summary>
    /// Proxy to the remote server. GetClient replaces it on each timer pass, and every server call
    /// in process_xml and UpdateTaskInfo goes through it.
    /// </summary>
    fmServer client;
    /// <summary>
    /// Created once by GetClient and reused on later calls; ChannelServices refuses a second
    /// registration under the same channel name.
    /// </summary>
    TcpChannel tcp_channel;
    /// <summary>
    /// Settings are held as text and converted to numbers only where they are used. A bad numeric
    /// value in the config file therefore surfaces at that point: in the constructor for the timer
    /// values, and in process_xml for the way and radius values.
    /// </summary>
    public string server_ip = "127.0.0.1";
    public string server_port = "5000";
    public string login = "system";
    public string password = "1234";
    public string max_way_dispersion = "1000";
    public string min_stop_time = "10";
    public string default_radius = "100";
    /// <summary>
    /// Prefix placed in front of every address. GetSettings appends a space to a configured value,
    /// so "City" becomes "City " and addresses read "City Oak, 5". With no config entry it stays
    /// empty.
    /// </summary>
    public string addr_pref = "";
    public string in_process_timer = "15";
    public string out_process_timer = "60";
    /// <summary>
    /// Substring that UpdateTaskInfo looks for in zone report names, also handed back by the second
    /// constructor; an empty value matches every name.
    /// </summary>
    public string zone_prefix = "";
    public double garage_lat = 0;
    public double garage_lon = 0;
    
    /// <summary>
    /// tmr1 runs the import of xml_in files and tmr2 the rewrite of xml_out files. These are
    /// System.Timers timers, so their handlers run on thread-pool threads and the two passes can
    /// run at the same time.
    /// </summary>
    System.Timers.Timer tmr1, tmr2;
    
    /// <summary>
    /// Reads integr1c.cfg from the executable's folder before creating the timers, so the
    /// configured intervals take effect instead of the defaults.
    /// </summary>
    public tbo_integr()
    {
        GetSettings(Application.StartupPath + "\\integr1c.cfg");

        // Interval settings are in minutes: the default 15 gives 15 * 60 * 1000 = 900000 ms, and
        // out_process_timer's default 60 gives 3600000 ms. The first run comes one full interval
        // after construction, not at once.
        tmr1 = new System.Timers.Timer(Convert.ToInt32(in_process_timer) * 60 * 1000);
        tmr1.Elapsed += new ElapsedEventHandler(tmr1_Elapsed);
        tmr1.Start();
        tmr2 = new System.Timers.Timer(Convert.ToInt32(out_process_timer) * 60 * 1000);
        tmr2.Elapsed += new ElapsedEventHandler(tmr2_Elapsed);
        tmr2.Start();
    }
    /// <summary>
    /// Reads the same config file but starts no timers. It only reports zone_prefix through
    /// zoneName, which stays empty when the setting is absent.
    /// </summary>
    public tbo_integr(out string zoneName)
    {
        zoneName = "";
        GetSettings(Application.StartupPath + "\\integr1c.cfg");
        zoneName = zone_prefix;
    }
    /// <summary>
    /// Stops tmr2 while UpdateTaskInfo runs and restarts it afterwards, so the next run comes one
    /// full interval after this one ends and runs never overlap. A returned error text goes to the
    /// log, an exception goes to fmServer.OnError, and Start still runs in both cases.
    /// </summary>
    void tmr2_Elapsed(object sender, ElapsedEventArgs e)
    {
        tmr2.Stop();
        try
        {
            string err_str = UpdateTaskInfo();
            if (!String.IsNullOrEmpty(err_str))
            {
                AddToLog(err_str);
            }
        }
        catch (Exception err)
        {
            fmServer.OnError(err);
        }
        tmr2.Start();
    }

    /// <summary>
    /// A handler that is already running when this is called still ends with its own Start call,
    /// which turns that timer on again.
    /// </summary>
    public void tbo_integr_stop()
    {
        
        tmr1.Stop(); tmr2.Stop();
    }
    
    void tmr1_Elapsed(object sender, ElapsedEventArgs e)
    {
        // As with tmr2, processing does not overlap. Exceptions are logged so that Start always
        // runs again.
        tmr1.Stop();
        try
        {
            find_and_process_files();
        }
        catch (Exception err)
        {
            fmServer.OnError(err);
        }

        tmr1.Start();
    }
   
    /// <summary>
    /// Every log line gets a fixed prefix. Failures while logging are swallowed, so logging never
    /// breaks the caller's flow.
    /// </summary>
    public void AddToLog(string msg)
    {
        try
        { fmServer.AddToLog("ТБО: " + msg); }
        catch { }
    }

    /// <summary>
    /// Reads key=value lines in the system default ANSI encoding. A key is found by substring
    /// search in the lowercased line, so the key match ignores case, and a line whose text holds
    /// several key names sets all of them. When a key appears twice the later line wins. A missing
    /// file leaves every field at its current value.
    /// </summary>
    public void GetSettings(string cfg_file_name)
    {
        if (File.Exists(cfg_file_name))
        {
            StreamReader sr = new StreamReader(cfg_file_name, Encoding.Default);
            while (!sr.EndOfStream)
            {
                string s = sr.ReadLine();
                // The value is the piece between the first '=' and any second '=', trimmed: "login
                // = op" gives "op", and "password=a=b" gives "a". A matching line with no '=' has
                // no words[1] and throws out of GetSettings.
                string[] words = s.Split(new char[] { '=' });
                if (s.ToLower().IndexOf("server_ip") != -1)
                {
                    server_ip = words[1].Trim();
                }
                if (s.ToLower().IndexOf("server_port") != -1)
                {
                    server_port = words[1].Trim();
                }
                if (s.ToLower().IndexOf("login") != -1)
                {
                    login = words[1].Trim();
                }
                if (s.ToLower().IndexOf("password") != -1)
                {
                    password = words[1].Trim();
                }
                if (s.ToLower().IndexOf("max_way_dispersion") != -1)
                {
                    max_way_dispersion = words[1].Trim();
                }
                if (s.ToLower().IndexOf("min_stop_time") != -1)
                {
                    min_stop_time = words[1].Trim();
                }
                if (s.ToLower().IndexOf("default_radius") != -1)
                {
                    default_radius = words[1].Trim();
                }
                if (s.ToLower().IndexOf("addr_pref") != -1)
                {
                    // The trailing space separates the prefix from the address when the two are
                    // concatenated in process_xml and UpdateTaskInfo.
                    addr_pref = words[1].Trim() + " ";
                }
                if (s.ToLower().IndexOf("in_process_timer") != -1)
                {
                    in_process_timer = words[1].Trim();
                }
                if (s.ToLower().IndexOf("out_process_timer") != -1)
                {
                    out_process_timer = words[1].Trim();
                }
                if (s.ToLower().IndexOf("zone_prefix") != -1)
                {
                    zone_prefix = words[1].Trim();
                }
                if (s.ToLower().IndexOf("garage_lat") != -1)
                {
                    garage_lat = Convert.ToDouble(words[1].Trim());
                }
                if (s.ToLower().IndexOf("garage_lon") != -1)
                {
                    garage_lon = Convert.ToDouble(words[1].Trim());
                }

            }
            sr.Close();
        }
    }

    /// <summary>
    /// Builds or reuses the channel, makes a proxy to the Server object at server_ip:server_port
    /// and logs in. Returns the proxy on success. On a refused login or an exception it returns
    /// null and puts a readable reason in err_string, which stays empty for any status not mapped
    /// below.
    /// </summary>
    public fmServer GetClient(out string err_string)
    {
        err_string = "";
        try
        {
            Dictionary<string, string> props = new Dictionary<string, string>();

            props["name"] = "GisPult Channel";
            // Port 0 lets the remoting channel pick any free local port for its listening side.
            props["port"] = "0";

            BinaryServerFormatterSinkProvider srvProvider = new BinaryServerFormatterSinkProvider();
            BinaryClientFormatterSinkProvider cltProvider = new BinaryClientFormatterSinkProvider();

            // Low is the stricter binary formatter filter level and limits which types are
            // deserialized for calls arriving on this channel.
            srvProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
            if (tcp_channel == null)
            {
            tcp_channel = new TcpChannel(props, cltProvider, srvProvider);
            // The channel is created and registered only on the first connect and reused on later
            // ticks. A registration error is swallowed, so connecting does not fail here.
            try 
            { 
                ChannelServices.RegisterChannel(tcp_channel,false); 
            }
            catch { }
            }
            // Activator.GetObject only builds a proxy and makes no network call. An unreachable
            // server therefore shows up as an exception from connect, which the outer catch
            // handles.
            client = (fmServer)Activator.GetObject(typeof(fmServer), "tcp://" + server_ip + ":" + server_port + "/Server");
            string client_info = "1Сint ";
            // login is passed by ref, so the server may hand back a changed login, and every later
            // call uses the value now in the field.
            fmConnectionStatusEnum res = client.connect(ref login, password, "2.13;vendor", client_info);
            // The bad-login and bad-password statuses produce the same message.
            if (res != fmConnectionStatusEnum.CS_AllOk)
            {
                if (res == fmConnectionStatusEnum.CS_BadLogin)
                    err_string = "Неверное имя пользователя или пароль при подключении к серверу. Обратитесь к администратору.";
                if (res == fmConnectionStatusEnum.CS_BadPassword)
                    err_string = "Неверное имя пользователя или пароль при подключении к серверу. Обратитесь к администратору.";
                if (res == fmConnectionStatusEnum.CS_OldVersion)
                    err_string = "Несоответствие версии протокола.Обратитесь к администратору.";
                if (res == fmConnectionStatusEnum.CS_AlreadyConnected)
                    err_string = "Данный пользователь уже подключен к серверу.";
                if (res == fmConnectionStatusEnum.CS_UserBlocked)
                    err_string = "Данный пользователь заблокирован. Обратитесь к администратору.";
                if (res == fmConnectionStatusEnum.CS_CanNotConnect)
                    err_string = "Ошибка подключения. Обратитесь к администратору.";
                return null;
            }
        }
        catch (Exception e)
        {
            fmServer.OnError(e);
            err_string = e.Message;
            return null;
        }
        return client;
    }

    /// <summary>
    /// Runs one import pass. It lists *.xml in xml_in, logs the count and returns at once when
    /// there are none, then reconnects and processes the files one by one. A failure in one file is
    /// logged with its path and does not stop the others.
    /// </summary>
    public void find_and_process_files() // метод ищет файлы и запускается процесс разбора файлов по очереди
    {
        string[] files_list = Directory.GetFiles(Application.StartupPath+"\\xml_in\\", "*.xml");
        AddToLog("Число файлов: " + files_list.Length);
        if (files_list.Length == 0)
            return;

        // This is a relative path, so the reread uses the process's current directory rather than
        // the executable's folder used by the constructor.
        GetSettings("integr1c.cfg");

        string err;
        client = GetClient(out err);
        // On a failed connect the reason is logged, but the loop below still runs.
        if (client == null)
        {
            AddToLog("Невозможно подключиться к серверу");
            AddToLog(err);
        }
        for (int i = 0; i < files_list.Length; i++)
        {
            try
            {
                // process_xml takes only the file name and rebuilds the xml_in and xml_out paths
                // itself; an empty result means success.
                string res = process_xml(Path.GetFileName(files_list[i]));
                if (!String.IsNullOrEmpty(res))
                    AddToLog(res);
            }
            catch (Exception e)
            {
                AddToLog(files_list[i]);
                fmServer.OnError(e);
            }
        }
    }

    /// <summary>
    /// Swaps the first two comma-separated parts of an address, so "Oak, 5" becomes "5 Oak". Parts
    /// after the second are dropped, so "Oak, 5, 2" also gives "5 Oak". With no comma, words[1]
    /// throws, the catch swallows it, and the input comes back unchanged.
    /// </summary>
    private string getNominatimAddress(string addr)
    {
        string result = addr;
        try
        {
            string[] words = addr.Trim().Split(new char[]{','});
            result = words[1].Trim() + " " + words[0].Trim();
        }
        catch { }
        return result;
    }

    /// <summary>
    /// Turns one input document into a server task and an output file of the same name. In one pass
    /// it reads the header and rows and looks each address up on the server. It then asks for a
    /// planned route, writes the rows to xml_out, patches the mileage norm into the header and
    /// saves the task. Returns an empty string on success, otherwise an error text. Each checked
    /// error and success deletes the input file; an exception raised before those deletes leaves it
    /// in xml_in for the next tmr1 pass.
    /// </summary>
    public string process_xml(string file_name) // метод разбирает конкретный файл и создает задание
    {
        string err_string = "";
            
        DateTime dt;
        Hashtable strings = new Hashtable();
        XmlTextReader r = null;
        XmlTextWriter w = null;
        try
        {
            try
            {
                // Any earlier output with this name is removed first. A failed delete is ignored,
                // and the writer below creates the file anew either way.
                if (File.Exists(Application.StartupPath + "\\xml_out\\" + file_name))
                    File.Delete(Application.StartupPath + "\\xml_out\\" + file_name);
            }
            catch { }
            r = new XmlTextReader(Application.StartupPath+"\\xml_in\\"+file_name);
            // With no resolver, the reader does not fetch external DTDs or entities referenced by
            // the input.
            r.XmlResolver = null;
            // The output is written in windows-1251, the same encoding UpdateTaskInfo uses for its
            // rewritten copies.
            w = new XmlTextWriter(Application.StartupPath + "\\xml_out\\" + file_name, Encoding.GetEncoding("windows-1251"));
            fmTaskWay task = new fmTaskWay();
            task.controlArriveTime = true;
            task.controlOrderPoint = false;
            task.showPointsVisit = true;
            task.controlStops = true;
            task.countAndControlWay = true;
            task.manyUsed = false;


            // Convert.ToInt32 runs on the config text; a non-numeric value throws and ends in the
            // catch below.
            task.maxWayDispersion = Convert.ToInt32(max_way_dispersion);
            task.minStopTime = Convert.ToInt32(min_stop_time);
            task.notControlStopsInPoints = true;
            task.notControlStopsInZones = false;
            task.wayFormat = 1;
            task.optimize = true;
            task.optimizeLatLon = 2;
            task.optimizeSpeedDist = 2;
            task.optimizeWithTime = true;
            // Filled from the header and passed to every address lookup, so the header element
            // must come before the rows in the input.
            long task_uid = 0;
            bool is_all_ok;
            // Turns false as soon as any address lookup reports a problem. It switches on the
            // split of located and unlocated points below.
            bool is_all_finded = true;
            // Next route position to hand out. It advances only for addresses the server resolved,
            // so after the loop it equals the number of resolved addresses plus one.
            int order=1;
            w.WriteStartDocument();
            w.WriteStartElement("СменноеЗадание");
            DateTime doc_date = new DateTime();
            string nomer = "";
            fmObject obj;
            // Only element start nodes are handled. Text, comments and end tags pass by, and
            // unknown element names are ignored.
            while (r.Read())
            {
              
                if (r.NodeType == XmlNodeType.Element)
                {
                    switch (r.Name)
                    {
                        case "ШапкаДокумента":
                            w.WriteStartElement("ШапкаДокумента");
                            // The name is a fixed prefix plus the document number. UpdateTaskInfo
                            // recovers the number with Substring(9) and Trim, so this prefix and
                            // the xml_out file name must stay in step.
                            task.name = "Задание № " + r.GetAttribute("НомерДок");
                            task_uid = client.getNextTaskUid(login);
                            w.WriteAttributeString("НомерДок", r.GetAttribute("НомерДок"));
                            // DateTime.Parse uses the current culture. Only the date part is used
                            // later, to build the day's time windows.
                            doc_date = DateTime.Parse(r.GetAttribute("ДатаДок"));
                            w.WriteAttributeString("ДатаДок", r.GetAttribute("ДатаДок"));
                            w.WriteAttributeString("НомерАвтомобиля", r.GetAttribute("НомерАвтомобиля"));
                            nomer = r.GetAttribute("НомерАвтомобиля");
                            nomer = nomer.Trim();
                            // The vehicle is looked up by its trimmed state number; the returned
                            // object supplies the task's object and IMEI.
                            obj = client.getObjectByStateNumber(login, nomer);
                            if (obj == null)
                            {
                                err_string = "Автомобиль с гос. номером " + nomer + " в БД не найден";
                                r.Close();
                                // When the vehicle number is unknown, the input is deleted and the
                                // partly written output file is left behind.
                                File.Delete(Application.StartupPath + "\\xml_in\\" + file_name);
                                return err_string;
                            }
                            task.taskObject = obj;
                            task.taskUid = task_uid ; 
                            task.objectIdent = obj.IMEI;
                            w.WriteAttributeString("Рейсы", r.GetAttribute("Рейсы"));
                            w.WriteAttributeString("КоличествоКонтейнеров", r.GetAttribute("КоличествоКонтейнеров"));
                            w.WriteAttributeString("НормаПробега", r.GetAttribute("НормаПробега"));
                            w.WriteAttributeString("ПервыйРейс", r.GetAttribute("ПервыйРейс"));
                            w.WriteAttributeString("Направление1", r.GetAttribute("Направление1"));
                            w.WriteAttributeString("ВторойРейс", r.GetAttribute("ВторойРейс"));
                            w.WriteAttributeString("Направление2", r.GetAttribute("Направление2"));
                            w.WriteAttributeString("ТретийРейс", r.GetAttribute("ТретийРейс"));
                            w.WriteAttributeString("Направление3", r.GetAttribute("Направление3"));
                            w.WriteAttributeString("ЧетвертыйРейс", r.GetAttribute("ЧетвертыйРейс"));
                            w.WriteAttributeString("Направление4", r.GetAttribute("Направление4")); 
                            break;
                        case "СтрокаДокумента":
                            // Every row needs the address attribute; without it, Trim throws on
                            // null and the whole file goes to the catch.
                            string addr = r.GetAttribute("Адрес").Trim();
                            fmTaskWayPointPaire way=new fmTaskWayPointPaire();
                            // Two forms of the address are sent: the prefixed text as written, and
                            // the reordered form from getNominatimAddress followed by the bare
                            // prefix. With addr_pref "City " and "Oak, 5" these are "City Oak, 5"
                            // and "5 Oak City". The current order, the default radius and the task
                            // uid go along, and is_all_ok comes back set by the server.
                            UserObjectClass uo = client.getUserObject(login, addr_pref + addr,getNominatimAddress(addr) + " " + addr_pref.Trim(), out is_all_ok, task_uid, order, Convert.ToInt32(default_radius), false);
                            if (!is_all_ok)
                                is_all_finded = false;
                            // Unresolved addresses still become a point, with order -1, a single
                            // point at 0,0,0 and Addr1C set to the prefixed address. This way they
                            // still reach the output and can be recognised later by their zero
                            // coordinates.
                            if (uo == null)
                            {
                               way.point1 = new fmTaskWayPoint();
                               way.order = -1;
                               way.point1.userObject = new UserObjectClass();
                               way.point1.userObject.Points.Add(new UserObjectPointClass(0, 0, 0));
                               way.point1.userObject.Addr1C = addr_pref + addr; 
                            }
                            else
                            {
                                way.point1 = new fmTaskWayPoint();
                                way.order = order;
                                way.point1.userObject = uo;
                                order++;   
                            }
                            // The window attribute must be present, since Trim on null throws. A
                            // blank value keeps the default window covering the whole document
                            // day, 00:00 to 23:59 local time, converted to UTC.
                            string timeWindow = r.GetAttribute("До");
                            timeWindow = timeWindow.Trim();
                            dt = new DateTime(doc_date.Year, doc_date.Month, doc_date.Day, 0, 0, 0);
                            way.point1.inTime = dt.ToUniversalTime();
                            dt = new DateTime(doc_date.Year, doc_date.Month, doc_date.Day, 23, 59, 0);
                            way.point1.outTime = dt.ToUniversalTime();
                            // The expected form is HH:mm-HH:mm: "08:30-12:00" gives inTime 08:30
                            // and outTime 12:00 on the document date, each converted from local
                            // time to UTC. Parsing runs step by step inside the try, so "08:30-x"
                            // sets inTime, then fails and leaves outTime at 23:59.
                            if (timeWindow != "")
                            {
                                try
                                {
                                    string[] time_words = timeWindow.Split(new char[] { '-' });
                                    string[] from_words = time_words[0].Split(new char[] { ':' });
                                    string[] to_words = time_words[1].Split(new char[] { ':' });
                                    dt = new DateTime(doc_date.Year, doc_date.Month, doc_date.Day, Convert.ToInt32(from_words[0]), Convert.ToInt32(from_words[1]), 0);
                                    way.point1.inTime = dt.ToUniversalTime();
                                    dt = new DateTime(doc_date.Year, doc_date.Month, doc_date.Day, Convert.ToInt32(to_words[0]), Convert.ToInt32(to_words[1]), 0);
                                    way.point1.outTime = dt.ToUniversalTime();
                                }
                                catch { }
                            }
                            task.pointsList.Add(way);
                            // All eighteen row attributes are kept verbatim and untrimmed, so the
                            // output rows can be written later in the task's point order instead
                            // of the input order.
                            string[] str_list = new string[18];
                            str_list[0] = r.GetAttribute("Адрес");
                            str_list[1] = r.GetAttribute("До");
                            str_list[2] = r.GetAttribute("Норма");
                            str_list[3] = r.GetAttribute("ФактКоличество");
                            str_list[4] = r.GetAttribute("КтоВывозилАвто");
                            str_list[5] = r.GetAttribute("ГрафикНаименование");
                            str_list[6] = r.GetAttribute("КодГрафикаНаименование");
                            str_list[7] = r.GetAttribute("Подпись");
                            str_list[8] = r.GetAttribute("Часы");
                            str_list[9] = r.GetAttribute("Причина");
                            str_list[10] = r.GetAttribute("Объяснение");
                            str_list[11] = r.GetAttribute("График");
                            str_list[12] = r.GetAttribute("КодГрафика");
                            str_list[13] = r.GetAttribute("НаименованиеКонтрагента");
                            str_list[14] = r.GetAttribute("КодКонтрагента");
                            str_list[15] = r.GetAttribute("Памятка");
                            str_list[16] = r.GetAttribute("ВремяДоступа");
                            str_list[17] = r.GetAttribute("КодВремяДоступа");
                            // Keyed by the lowercased prefixed address, the same form later taken
                            // from Addr1C. Two rows with the same address share a key, and the
                            // later row's values replace the earlier.
                            strings[(addr_pref.ToLower() + addr.ToLower()).Trim()] = str_list;
                            break;
                    }
                }
            }
            // The task spans the whole document day, 00:00 to 23:59 local time, stored as UTC.
            dt = new DateTime(doc_date.Year, doc_date.Month, doc_date.Day, 0, 0, 0);
            task.startTime = dt.ToUniversalTime();
            dt = new DateTime(doc_date.Year, doc_date.Month, doc_date.Day, 23, 59, 0);
            task.stopTime = dt.ToUniversalTime();

            // A fixed one-minute break from 12:00 to 12:01 on the document day.
            dt = new DateTime(doc_date.Year, doc_date.Month, doc_date.Day, 12, 0, 0);
            task.startEatTime = dt.ToUniversalTime();
            dt = new DateTime(doc_date.Year, doc_date.Month, doc_date.Day, 12, 1, 0);
            task.stopEatTime = dt.ToUniversalTime();
            // order - 1 addresses were resolved, so this rejects a document with fewer than two:
            // two resolved addresses give order 3 and pass, one gives 2 and fails. Unresolved rows
            // do not count.
            if (order < 3)
            {
                err_string = "Задание не может содержать менее двух адресов";
                r.Close();
                File.Delete(Application.StartupPath + "\\xml_in\\" + file_name);
                return err_string;
            }

            // Used only when some lookup was incomplete. Points whose first coordinate has a zero
            // latitude or longitude are held out of the route calculation and put back afterwards.
            List<fmTaskWayPointPaire> pointsWithoutCoordinates = new List<fmTaskWayPointPaire>();
            List<fmTaskWayPointPaire> pointsWithCoordinates = new List<fmTaskWayPointPaire>();
            if (!is_all_finded)
            {
                for (int i = 0; i < task.pointsList.Count; i++)
                {
                    if (task.pointsList[i].point1.userObject.Points[0].Lat == 0 || task.pointsList[i].point1.userObject.Points[0].Lon == 0)
                        pointsWithoutCoordinates.Add(task.pointsList[i]);
                    else
                        pointsWithCoordinates.Add(task.pointsList[i]);
                }
                task.pointsList = pointsWithCoordinates;
            }

            // The route call works on the task by ref and returns null on success. Any text is
            // logged and replaced by a generic message, and the input file is deleted.
            err_string = client.getTaskWayTrack(login, ref task, 3);
            if (err_string != null)
            {
                AddToLog(err_string);
                err_string = "Ошибка сервера при расчете планового маршрута";
                r.Close();
                File.Delete(Application.StartupPath + "\\xml_in\\" + file_name);
                return err_string;
            }
            // Held-out points go back at the end of the list, after the routed ones, so they still
            // get output rows.
            if (!is_all_finded)
            {
                for (int i = 0; i < pointsWithoutCoordinates.Count; i++)
                    task.pointsList.Add(pointsWithoutCoordinates[i]);
            }

            // Output rows follow the task's point order as it stands after the route call. A point
            // whose address has no saved row is only logged.
            for (int i = 0; i < task.pointsList.Count; i++)
            {
                if (strings.ContainsKey(task.pointsList[i].point1.userObject.Addr1C.ToLower().Trim()))
                {
                    string[] values = (string[])strings[task.pointsList[i].point1.userObject.Addr1C.ToLower().Trim()];

                    w.WriteStartElement("СтрокаДокумента");
                    w.WriteAttributeString("Адрес", values[0]);
                    w.WriteAttributeString("До", values[1]);
                    w.WriteAttributeString("Норма", values[2]);
                    w.WriteAttributeString("ФактКоличество", values[3]);
                    w.WriteAttributeString("КтоВывозилАвто", values[4]);
                    w.WriteAttributeString("ГрафикНаименование", values[5]);
                    w.WriteAttributeString("КодГрафикаНаименование", values[6]);
                    w.WriteAttributeString("Подпись", values[7]);
                    w.WriteAttributeString("Часы", values[8]);
                    w.WriteAttributeString("Причина", values[9]);
                    w.WriteAttributeString("Объяснение", values[10]);
                    w.WriteAttributeString("График", values[11]);
                    w.WriteAttributeString("КодГрафика", values[12]);
                    w.WriteAttributeString("НаименованиеКонтрагента", values[13]);
                    w.WriteAttributeString("КодКонтрагента", values[14]);
                    w.WriteAttributeString("Памятка", values[15]);
                    w.WriteAttributeString("ВремяДоступа", values[16]);
                    w.WriteAttributeString("КодВремяДоступа", values[17]);
                    // GPS is "H" for a point without coordinates and empty otherwise;
                    // UpdateTaskInfo copies this flag unchanged.
                    if (task.pointsList[i].point1.userObject.Points[0].Lat == 0 || task.pointsList[i].point1.userObject.Points[0].Lon == 0)
                        w.WriteAttributeString("GPS", "H");
                    else
                        w.WriteAttributeString("GPS", "");
                    w.WriteEndElement();
                }
                else
                   AddToLog(String.Format("Не найдена точка с адресом: {0}", task.pointsList[i].point1.userObject.Addr1C));
            }

            // The header element was never closed, so the rows above were written as its children.
            // The first call closes the header and the second closes the root.
            w.WriteEndElement();
            w.WriteEndElement();

            // Writer and reader are closed here so the output can be reopened as an XmlDocument;
            // the finally block closes them again.
            w.Flush();
            w.Close();
            r.Close();
            
            // The held-out points are removed again, so the task saved below holds only points
            // with coordinates while the file keeps rows for all of them.
            if (!is_all_finded)
            {
                for (int i = 0; i < pointsWithoutCoordinates.Count; i++)
                    task.pointsList.Remove(pointsWithoutCoordinates[i]);
            }
            
            // The written file is reloaded so the header's mileage norm, copied from the input,
            // can be replaced with the planned distance. Only direct children of the root are
            // searched.
            XmlDocument doc = new XmlDocument();
            doc.Load(Application.StartupPath + "\\xml_out\\" + file_name);
            double planDist= getPlanDist(task);
            foreach (XmlNode n in doc.DocumentElement.ChildNodes)
            {
                if (n.Name == "ШапкаДокумента")
                {
                    for (int i = 0; i < n.Attributes.Count; i++)
                        if (n.Attributes[i].Name == "НормаПробега")
                        {
                            n.Attributes[i].Value = fmUtils.doubleToStr(planDist, 1);
                            break;
                        }
                }
            }
            
            doc.Save(Application.StartupPath + "\\xml_out\\" + file_name);


            // The task is saved only after the output file is complete. A null result means
            // success. The known duplicate-task errors become texts with codes 17 and 18, and
            // anything else becomes a generic text. The input is deleted in every case, and the
            // output file stays in xml_out.
            err_string = client.createTaskWay(login, ref task);
            if (err_string != null)
            {
                AddToLog(err_string);
                if (err_string.Contains("Задание с таким номером уже существует"))
                    err_string = "17:Задание с таким номером уже существует";
                else

                if(err_string.Contains("Для данного объекта в указанный период уже существует другое задание"))
                    err_string = "18:Для данного объекта в указанный период уже существует другое задание";
                else
                    err_string = "Ошибка формирования или сохранения задания в базе данных";
                File.Delete(Application.StartupPath + "\\xml_in\\" + file_name);
                return err_string;
            }
            File.Delete(Application.StartupPath + "\\xml_in\\" + file_name);
        }
        catch (Exception e)
        {
            // err_string is non-empty here only if an error text was set before the exception;
            // otherwise the exception message is returned.
            fmServer.OnError(e);
            if (String.IsNullOrEmpty(err_string))
                err_string = e.Message;
            return err_string;
        }
        finally
        {
            // Releases both files on every exit path, including the early returns and exceptions.
            if (w != null)
                w.Close();
            if (r != null)
                r.Close();
        }
        return "";
    }

    /// <summary>
    /// Sums the distances between consecutive track points and divides by 1000: legs of 1200 and
    /// 800 give 2000, returned as 2.0. No points or a single point give 0. An exception during the
    /// sum is logged, and the partial sum is still used.
    /// </summary>
    private double  getPlanDist(fmTaskWay way)
    {
        double res = 0;
        if (way.trackPoints.Count == 0)
            return res;
        else
        {
            CountDistanceClass cdc = new CountDistanceClass();
            try
            {
                for (int i = 0; i < way.trackPoints.Count - 1; i++)
                {
                    res += cdc.Distance(way.trackPoints[i].lat, way.trackPoints[i].lon, way.trackPoints[i + 1].lat, way.trackPoints[i + 1].lon, 0, 0);
                }
            }
            catch (Exception e)
            {
                AddToLog(e.Message);
            }
            if (res > 0)
                res /= 1000;
        }
        return res;
    }

    /// <summary>
    /// Rewrites each of today's task files in xml_out with results from the server: per-row sensor
    /// counts, who served each row, trip times and zone names from the zone report, and rows moved
    /// in from other tasks. Each file is written to a temporary file first and copied over the
    /// original only when the whole rewrite succeeds. Returns the connect error, or an empty string
    /// when connected.
    /// </summary>
    public string UpdateTaskInfo()
    {
        string err_str = "";
        string[] zone_times = new string[] { "ПервыйРейс", "ВторойРейс", "ТретийРейс", "ЧетвертыйРейс" }; 
        GetSettings("integr1c.cfg");
        client = GetClient(out err_str);
        if (client == null)
            return err_str;

        // Today is taken from the local clock, 00:00:00 to 23:59:59, and converted to UTC for the
        // queries.
        DateTime dt = DateTime.Now;
        DateTime begin = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
        DateTime end = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
        List<fmTaskWay> task_list = client.getAllTaskWay(login, begin.ToUniversalTime(), end.ToUniversalTime());
        AddToLog("Число заданий: " + task_list.Count.ToString());
        for(int i=0;i<task_list.Count;i++)
        {
            string taskNumber = task_list[i].name;
            // Names not in the form written by process_xml are skipped. Substring(9) then drops
            // the prefix, so "Задание № 42" yields "42" and the file xml_out\42.xml.
            if (!taskNumber.Contains("Задание №"))
            {
                AddToLog("Некорректное имя задания: " + taskNumber);
                continue;
            }
            taskNumber = taskNumber.Substring(9).Trim();
            if (!File.Exists(Application.StartupPath + "\\xml_out\\" + taskNumber + ".xml"))
            {
                AddToLog("Не найден файл задания " + Application.StartupPath + "\\xml_out\\" + taskNumber + ".xml");
                continue;
            }
            fmTaskWayReportInfo tri=null;
            // A non-null result means the report request failed, and the task is skipped. On
            // success, tri holds the visit report used for the header and every row.
            if (client.getTaskWayReport(login, task_list[i].name, out tri) != null)
            {
                AddToLog("Ошибка запроса отчета по заданию: " + taskNumber);
                continue;
            }
            // The rewrite goes to a temporary file; the original is replaced only after the try
            // block finishes without an exception.
            XmlTextReader r = new XmlTextReader(Application.StartupPath + "\\xml_out\\" + taskNumber + ".xml");
            XmlTextWriter w = new XmlTextWriter(Application.StartupPath + "temp.xml", Encoding.GetEncoding("windows-1251"));
            try
            {
            w.WriteStartDocument();
            w.WriteStartElement("СменноеЗадание");
            // Set from the header, so rows read after it compare against this vehicle number.
            string gos_num="";
            while (r.Read())
            {
                if (r.NodeType == XmlNodeType.Element)
                {
                    switch (r.Name)
                    {
                        case "ШапкаДокумента":
                            w.WriteStartElement("ШапкаДокумента");
                            w.WriteAttributeString("НомерДок", r.GetAttribute("НомерДок"));
                            w.WriteAttributeString("ДатаДок", r.GetAttribute("ДатаДок"));
                            w.WriteAttributeString("НомерАвтомобиля", r.GetAttribute("НомерАвтомобиля"));                            
                            gos_num = r.GetAttribute("НомерАвтомобиля");
                            fmObject obj = client.getObjectByStateNumber(login, gos_num);
                            if (obj != null)
                            {
                                List <fmObject> objs = new List<fmObject>();
                                objs.Add(obj);
                                List<fmZonesAndCPReportInfo> reps = new List<fmZonesAndCPReportInfo>();
                                // The zone report covers the whole day for this one vehicle.
                                client.getZonesAndCPReport(login, objs, begin.ToUniversalTime(), end.ToUniversalTime(), out reps);
                                List<fmZonesAndCPReportInfo> reps_to_write = new List<fmZonesAndCPReportInfo>();
                                for (int j = 0; j < reps.Count; j++)
                                {
                                    // Only zones whose name contains zone_prefix count as trips;
                                    // an empty prefix keeps every zone.
                                    if (reps[j].Name.Contains(zone_prefix))
                                        reps_to_write.Add(reps[j]);
                                }
                                // This attribute gets the count of all zone report entries, while
                                // the four trip slots below use only the filtered list.
                                w.WriteAttributeString("Рейсы", reps.Count.ToString());
                                w.WriteAttributeString("КоличествоКонтейнеров", tri.numSensorAction.ToString());
                                double plandist = getPlanDist(task_list[i]);
                                w.WriteAttributeString("НормаПробега", fmUtils.doubleToStr(plandist, 1));
                                // Up to four filtered zones fill the trip slots in report order; a
                                // zone starting at 09:05 local time is written as "09,05". Slots
                                // beyond the filtered count keep the values from the existing
                                // file.
                                for (int j = 0; j < 4; j++)
                                {
                                    if (j < reps_to_write.Count)
                                    {
                                        w.WriteAttributeString(zone_times[j], reps_to_write[j].begin.ToLocalTime().ToString("HH,mm"));
                                        w.WriteAttributeString("Направление" + (j + 1), reps_to_write[j].Name);
                                    }
                                    else
                                    {
                                        w.WriteAttributeString(zone_times[j],r.GetAttribute(zone_times[j]));
                                        w.WriteAttributeString("Направление" + (j + 1),r.GetAttribute("Направление" + (j + 1)));
                                    }
                                }
                            }
                            else
                            {
                                // Without the vehicle, the header keeps its old values except the
                                // container count, which still comes from the task report.
                                AddToLog(String.Format("Объект с гос номером {0} не найден!", gos_num));
                                w.WriteAttributeString("Рейсы", r.GetAttribute("Рейсы"));
                                w.WriteAttributeString("КоличествоКонтейнеров", tri.numSensorAction.ToString());
                                w.WriteAttributeString("НормаПробега", r.GetAttribute("НормаПробега"));
                                w.WriteAttributeString("ПервыйРейс", r.GetAttribute("ПервыйРейс"));
                                w.WriteAttributeString("Направление1", r.GetAttribute("Направление1"));
                                w.WriteAttributeString("ВторойРейс", r.GetAttribute("ВторойРейс"));
                                w.WriteAttributeString("Направление2", r.GetAttribute("Направление2"));
                                w.WriteAttributeString("ТретийРейс", r.GetAttribute("ТретийРейс"));
                                w.WriteAttributeString("Направление3", r.GetAttribute("Направление3"));
                                w.WriteAttributeString("ЧетвертыйРейс", r.GetAttribute("ЧетвертыйРейс"));
                                w.WriteAttributeString("Направление4", r.GetAttribute("Направление4")); 
                            }
                            break;
                        case "СтрокаДокумента":
                            w.WriteStartElement("СтрокаДокумента");
                            w.WriteAttributeString("Адрес", r.GetAttribute("Адрес"));
                            // The file stores the address without the prefix, so the prefix is
                            // added back to compare with the task points' Addr1C, ignoring case.
                            string addr_raw = addr_pref+r.GetAttribute("Адрес").Trim();
                            int i1;
                            int sum=0;
                            string good_gos_num = gos_num; 
                            // For every task point with this address, the visited-point entries
                            // with the same name add their numSensors to sum. A signature of the
                            // form del:X sets good_gos_num to X, the text after del: up to any
                            // further colon.
                            for (i1 = 0; i1 < task_list[i].pointsList.Count; i1++)
                            {
                                if (addr_raw.ToLower() == task_list[i].pointsList[i1].point1.userObject.Addr1C.ToLower())
                                {
                                    int i2;
                                    for (i2 = 0; i2 < tri.visitedPoints.Count; i2++)
                                        if (tri.visitedPoints[i2].name == task_list[i].pointsList[i1].point1.userObject.Name.Trim())
                                        {
                                            sum += tri.visitedPoints[i2].numSensors;
                                        }
                                    if (!String.IsNullOrEmpty(task_list[i].pointsList[i1].point1.splitWaySig))
                                    {
                                        string[] sigs = task_list[i].pointsList[i1].point1.splitWaySig.Split(new char[] { ':' });
                                        if (sigs[0] == "del")
                                        {
                                            good_gos_num = sigs[1];
                                        }
                                    }
                                }
                            }

                            w.WriteAttributeString("До", r.GetAttribute("До"));
                            w.WriteAttributeString("Норма", r.GetAttribute("Норма"));
                            w.WriteAttributeString("ФактКоличество", sum.ToString());
                            // Who served the row: the other vehicle from a del: signature when
                            // there is one. Otherwise this vehicle when any sensor action was
                            // counted, or the old value when the count is zero.
                            if (gos_num == good_gos_num)
                            {
                                if (sum > 0)
                                {
                                    w.WriteAttributeString("КтоВывозилАвто", good_gos_num);
                                }
                                else
                                    w.WriteAttributeString("КтоВывозилАвто", r.GetAttribute("КтоВывозилАвто"));
                            }
                            else
                                w.WriteAttributeString("КтоВывозилАвто", good_gos_num);

                            w.WriteAttributeString("ГрафикНаименование", r.GetAttribute("ГрафикНаименование"));
                            w.WriteAttributeString("КодГрафикаНаименование", r.GetAttribute("КодГрафикаНаименование"));
                            w.WriteAttributeString("Подпись", r.GetAttribute("Подпись"));
                            w.WriteAttributeString("Часы", r.GetAttribute("Часы"));
                            w.WriteAttributeString("Причина", r.GetAttribute("Причина"));
                            w.WriteAttributeString("Объяснение", r.GetAttribute("Объяснение"));
                            w.WriteAttributeString("График", r.GetAttribute("График"));
                            w.WriteAttributeString("КодГрафика", r.GetAttribute("КодГрафика"));
                            w.WriteAttributeString("НаименованиеКонтрагента", r.GetAttribute("НаименованиеКонтрагента"));
                            w.WriteAttributeString("КодКонтрагента", r.GetAttribute("КодКонтрагента"));
                            w.WriteAttributeString("Памятка", r.GetAttribute("Памятка"));
                            w.WriteAttributeString("ВремяДоступа", r.GetAttribute("ВремяДоступа"));
                            w.WriteAttributeString("КодВремяДоступа", r.GetAttribute("КодВремяДоступа"));
                            w.WriteAttributeString("GPS", r.GetAttribute("GPS"));
                            w.WriteEndElement();
                            break;
                    }
                }
            }
            // This pass looks over the tasks of the day but handles only task i, whose file is
            // being rebuilt, so rows moved in from other tasks land in their own task's file.
            for (int j = 0; j < task_list.Count; j++)
            {
                if (j != i) continue;
                bool pointsMoved = false;
                string task_path = Application.StartupPath + "\\xml_out\\" + task_list[j].name.Substring(9).Trim() + ".xml";
                for (int i1 = 0; i1 < task_list[j].pointsList.Count; i1++)
                {
                    // A point signature containing add: marks a row moved in from another task,
                    // and that task's file supplies the row.
                    if (task_list[j].pointsList[i1].point1.splitWaySig.Contains("add:"))
                    {
                        // The signature carries the other task's name: "add:Задание № 17" loses
                        // add:, then its first nine characters, giving the file xml_out\17.xml. A
                        // missing file skips the point and keeps its signature.
                        string str_path = Application.StartupPath + "\\xml_out\\" + task_list[j].pointsList[i1].point1.splitWaySig.Replace("add:","").Substring(9).Trim() + ".xml";
                        if (!File.Exists(str_path))
                            continue;
                        XmlTextReader r2 = new XmlTextReader(str_path);
                        while (r2.Read())
                        {
                            if (r2.NodeType == XmlNodeType.Element)
                            {
                                switch (r2.Name)
                                {
                                    case "СтрокаДокумента":
                                        // Rows are matched by prefix plus stored address against
                                        // the point's Addr1C, ignoring case, and copied with all
                                        // their attributes unchanged.
                                        if ((addr_pref + r2.GetAttribute("Адрес")).ToLower() == (task_list[j].pointsList[i1].point1.userObject.Addr1C.ToLower()))
                                        {
                                            w.WriteStartElement("СтрокаДокумента");
                                            w.WriteAttributeString("Адрес", r2.GetAttribute("Адрес"));
                                            w.WriteAttributeString("До", r2.GetAttribute("До"));
                                            w.WriteAttributeString("Норма", r2.GetAttribute("Норма"));
                                            w.WriteAttributeString("ФактКоличество", r2.GetAttribute("ФактКоличество"));
                                            w.WriteAttributeString("КтоВывозилАвто", r2.GetAttribute("КтоВывозилАвто"));
                                            w.WriteAttributeString("ГрафикНаименование", r2.GetAttribute("ГрафикНаименование"));
                                            w.WriteAttributeString("КодГрафикаНаименование", r2.GetAttribute("КодГрафикаНаименование"));
                                            w.WriteAttributeString("Подпись", r2.GetAttribute("Подпись"));
                                            w.WriteAttributeString("Часы", r2.GetAttribute("Часы"));
                                            w.WriteAttributeString("Причина", r2.GetAttribute("Причина"));
                                            w.WriteAttributeString("Объяснение", r2.GetAttribute("Объяснение"));
                                            w.WriteAttributeString("График", r2.GetAttribute("График"));
                                            w.WriteAttributeString("КодГрафика", r2.GetAttribute("КодГрафика"));
                                            w.WriteAttributeString("НаименованиеКонтрагента", r2.GetAttribute("НаименованиеКонтрагента"));
                                            w.WriteAttributeString("КодКонтрагента", r2.GetAttribute("КодКонтрагента"));
                                            w.WriteAttributeString("Памятка", r2.GetAttribute("Памятка"));
                                            w.WriteAttributeString("ВремяДоступа", r2.GetAttribute("ВремяДоступа"));
                                            w.WriteAttributeString("КодВремяДоступа", r2.GetAttribute("КодВремяДоступа"));
                                            w.WriteAttributeString("GPS", r2.GetAttribute("GPS"));
                                            w.WriteEndElement();
                                        }
                                        break;
                                }
                            }
                        }
                        r2.Close();
                        // Clearing the signature and saving the task with updateTaskWay keeps the
                        // row from being copied again on the next pass.
                        task_list[j].pointsList[i1].point1.splitWaySig = "";
                        pointsMoved = true;
                    }
                }
                if (pointsMoved)
                {
                    client.updateTaskWay(login, task_list[j]);
                }
            }
            w.WriteEndElement();
            w.WriteEndElement();

            w.Flush();
            w.Close();
            r.Close();
            }
            catch (Exception e)
            {
                // A failing task is logged and skipped; its file is left as it was.
                AddToLog(e.Message);
                continue;
            }
            finally
            {
                w.Close();
                r.Close();
            }

            // Reached only when the rewrite finished: the old file is deleted, the temporary copy
            // is put in its place, and the temporary file is removed.
            File.Delete(Application.StartupPath + "\\xml_out\\" + taskNumber + ".xml");
            File.Copy(Application.StartupPath + "temp.xml", Application.StartupPath + "\\xml_out\\" + taskNumber + ".xml");
            File.Delete(Application.StartupPath + "temp.xml");
        }
        return err_str;
    }
}
