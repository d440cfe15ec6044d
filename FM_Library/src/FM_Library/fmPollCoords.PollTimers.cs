/*
 * Drains per-terminal packet tables into parsed records using two timers. The online timer reads
 * every buffered row of each terminal's fm_p table; the second timer reads only rows flagged
 * online=0 and runs nearly the same pipeline. For each listener_table row it builds a key from
 * imei plus a type prefix, reads up to pollCount packets in eventid order, and fetches the
 * terminal's fmObject from the PollingInfo cache (loading and caching it on first use). Each
 * packet is then decoded and handed to a class-specific handler, and afterwards the fetched
 * eventid range is deleted. Each handler pauses its timer while working and, in finally, sizes the
 * next interval so cycles start about pollPeriod apart. getSensorsPriority checks every sensor of
 * an object against one packet and folds the results into one priority.
 */
using System;
using System.Timers;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

using LanviNo;

namespace FM_Library
{
    public partial class fmPollCoords
    {
        #region Events Handlers
        /// <summary>
        /// Событие таймера для обработки данных с серверов слежения
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pollTimer_Elapsed(object sender, ElapsedEventArgs e)
        {        
            // inParsing guards against re-entry, because System.Timers raises Elapsed on pool
            // threads. A call that arrives while a cycle runs returns here, before the try, so it
            // never reaches the finally that clears the flag and restarts the timer.
            if (inParsing) return;
            inParsing = true;   // устанавливаем флаг разбора
            if (fmServer.extendedLog) fmServer.AddToLog("in online. period: " + pollTimer.Interval.ToString());         
            // pollStart is read in finally to measure this cycle's length, which sets the delay
            // before the next one.
            DateTime pollStart = DateTime.Now;                                                                  
            /// останавливаем таймер для того, что бы это событие NetPoll не произошло снова
            /// пока идёт обработка (если обработка превышает интервал опроса)
            pollTimer.Stop();       
            // dataTransfered and numPoints only feed the summary log line in finally; both change
            // once any terminal returns at least one packet.
            bool dataTransfered = false;
            int numPoints = 0;         
            // sql keeps the last query assigned so the catch blocks can log which statement was
            // current when an exception escaped.
            string sql = "";     // текущий запрос   
            string iim = "";
            try
            {        
                #region Проверка MySQL соединения
                // A cheap probe query tests the shared onlineConnection; any exception replaces it
                // with a newly opened connection built from fmServer's connection string. If that
                // reopen throws too, the outer catch logs it and the cycle ends with no terminal
                // processed.
                try
                { 
                    using (MySqlCommand mc = new MySqlCommand("select version()",onlineConnection))
                        mc.ExecuteScalar();
                }
                catch (Exception e2)
                {   // восстановление соединения в случае сбоя
                    onlineConnection = null;
                    // The new connection replaces the field itself, so it serves the rest of this
                    // cycle and all later cycles.
                    onlineConnection = new MySqlConnection(fmServer.getConnectionString());
                    onlineConnection.Open();                    
                }
                #endregion               
                // listener_table supplies one row per terminal; objectid is selected, but only
                // imei and obj_type are read below.
                DataTable maindt = new DataTable();
                sql = "select objectid,imei,obj_type from listener_table";
                iim = sql;
                using (MySqlDataAdapter da = new MySqlDataAdapter("", onlineConnection))
                {
                    da.SelectCommand.CommandText = sql;
                    da.Fill(maindt);
                }
                // An empty listener_table means nothing is read or deleted and control goes
                // straight to finally.
                if (maindt != null && maindt.Rows.Count > 0)
                {
                    // np, the per-terminal batch size, is read from pollCount once per cycle, so a
                    // change to pollCount takes effect on the next cycle.
                    int np = pollCount;
                    if (fmServer.extendedLog) fmServer.AddToLog("start for objects: " + pollTimer.Interval.ToString());
                    // Each terminal runs in its own try, so an exception for one terminal is
                    // logged with the last query and the loop moves on to the next terminal.
                    for (int j = 0; j < maindt.Rows.Count; j++)
                    {
                        try
                        {
                            DataTable dt = new DataTable();
                            // The key is the raw imei with prefixes chosen from obj_type. It names
                            // the packet table (fm_p plus the key) and is the key under which
                            // PollingInfo caches the object.
                            string IMEI = maindt.Rows[j]["imei"].ToString();                        
                            // корректируем айди по типу терминала!!!
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("hiton")) IMEI = "hiton" + IMEI;
                            // These tests are case-insensitive substring checks and are not
                            // exclusive. Each match prepends its own prefix, so a type string
                            // matching two patterns gets both, with the later test's prefix
                            // outermost. For example, imei 123 whose type matches only this line
                            // becomes nuc123 and is read from fm_pnuc123.
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("nuc-51")) IMEI = "nuc" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("autopeleng")) IMEI = "ap" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("agv7")) IMEI = "agv7" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("vt310")) IMEI = "gtvt" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("granit")) IMEI = "granit" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("locarus")) IMEI = "loc" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("statt")) IMEI = "statt" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("intellitrac-x8")) IMEI = "itx8" + IMEI;
                            // A terminal whose final key is in unrestrictedTerminals is skipped by
                            // this timer entirely: its rows are neither read nor deleted here.
                            if (unrestrictedTerminals.Contains(IMEI)) continue;
                            #region Этап 1. Выборка точек
                            // minn and maxn will hold the first and last eventid of the batch.
                            // Because the select orders by eventid ascending, they bound the range
                            // deleted after parsing.
                            long minn = 0, maxn = 0;
                            #region Проверка MySQL соединения
                            // The connection is probed again before each terminal, so a connection
                            // that dropped while the previous terminal was handled is replaced
                            // before this query. A failed reopen here lands in the per-terminal
                            // catch, and the next terminal tries again.
                            try
                            {
                                using (var com2 = new MySqlCommand("select version()", onlineConnection))
                                    com2.ExecuteScalar();
                            }
                            catch (Exception e2)
                            {   // восстановление соединения в случае сбоя
                                onlineConnection = null;
                                onlineConnection = new MySqlConnection(fmServer.getConnectionString());
                                onlineConnection.Open();                               
                            }
                            #endregion

                            dt = new DataTable(); //  выборка из приёмной таблицы
                            using (MySqlDataAdapter da = new MySqlDataAdapter("", onlineConnection))
                            {
                                // At most np packets are read, oldest eventid first, and the table
                                // name passes through quoteTableName. For example, np = 500 with
                                // 1200 buffered rows reads 500 now and leaves the other 700 for
                                // later cycles.
                                da.SelectCommand.CommandText = string.Format("select paket,eventid,eventtime from {0} order by eventid asc limit {1}", quoteTableName("fm_p" + IMEI), np);
                                sql = da.SelectCommand.CommandText;
                                // time only measures how long Fill takes, for the extended log
                                // line.
                                var time = DateTime.Now;
                                #region Выборка с прослушиванием ошибки Timeout expired
                                // A failed read, such as a timeout or a table that does not exist,
                                // is logged with its query. The terminal is then skipped with
                                // nothing deleted, so its packets stay for the next cycle.
                                try
                                {
                                    da.Fill(dt);
                                }
                                catch (Exception ee)
                                {
                                    fmServer.AddToLog(da.SelectCommand.CommandText);
                                    fmServer.OnError(ee);
                                    continue;                              
                                }                         
                                #endregion
                                if (fmServer.extendedLog)
                                {
                                    fmServer.AddToLog(string.Format("fill point ok. count: {0}. Time: {1}. t_type: {2}", dt.Rows.Count, DateTime.Now - time, maindt.Rows[j]["obj_type"]));
                                }
                            }
                            #endregion

                            // An empty batch leaves nothing to parse and nothing to delete for
                            // this terminal.
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                #region Этап 2. Разбор пакетов и добавление записей в таблицы гонки объектов

                                // eventid is unboxed straight to long, so the column must arrive
                                // as a 64-bit integer. Any other type throws here, and the
                                // per-terminal catch skips the terminal with nothing deleted.
                                minn = (long)dt.Rows[0]["eventid"];
                                maxn = (long)dt.Rows[dt.Rows.Count - 1]["eventid"];
                                // tracetext is only a log label: the cached object's Name with the
                                // key in brackets, or the bare key if the object is not cached
                                // yet. The Replace strips only one prefix text; the other prefixes
                                // stay in the label.
                                string tracetext = IMEI;
                                if (PollingInfo.containsObject(tracetext))
                                {
                                    fmObject ccc = PollingInfo.getObject(tracetext);
                                    if (ccc != null) tracetext = ccc.Name + " (" + tracetext.Replace("hiton", "") + ")";
                                }
                                if (fmServer.extendedLog) fmServer.AddToLog(string.Format("Терминал: {0}. Число точек: {1}", tracetext, dt.Rows.Count)); 
                                dataTransfered = true;
                                // numPoints counts every fetched packet, including ones that later
                                // fail to decode, are dropped or make their handler throw.
                                numPoints += dt.Rows.Count;
                                #region Разбор точек и добавление их в БД
                                // Packets are handled one at a time in eventid order. A failure on
                                // one packet is reported by the inner catch, and the loop
                                // continues with the next.
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    try
                                    {
                                        #region Поиск объекта данного терминала

                                        // The object is loaded from the database only on the first
                                        // packet seen for this key. Later packets, later cycles
                                        // and the black-box timer reuse it from PollingInfo.
                                        fmObject gr;
                                        if (!PollingInfo.containsObject(IMEI))
                                        {
                                            fmObject obj = new fmObject();
                                            // loadObject takes the connection by ref, so it can
                                            // replace onlineConnection for the rest of the cycle.
                                            gr = obj.loadObject(IMEI, ref onlineConnection);
                                            if (gr != null)
                                                PollingInfo.addObject(gr);
                                            else
                                            {
                                                // If no object can be loaded, the packet loop stops
                                                // at once. The delete below still runs over
                                                // minn..maxn, so the whole batch is removed without
                                                // being stored.
                                                fmServer.AddToLog("gr.getObject: " + IMEI);
                                                break;
                                            }
                                            #region Создание эталона топлива из загруженных тарировок
                                            // Fuel and tank-fuel sensors get createSpline only
                                            // here, when the object first enters the cache; later
                                            // packets use the cached object as it is.
                                            for (int c = 0; c < gr.Sensors.Count; c++)
                                            {
                                                if (gr.Sensors[c].SensorType == fmSensorTypeEnum.ST_Fuel)
                                                {
                                                    ((fmFuelSensor)gr.Sensors[c]).createSpline();

                                                }
                                                if (gr.Sensors[c].SensorType == fmSensorTypeEnum.ST_TankFuel)
                                                {
                                                    ((fmTankFuelSensor)gr.Sensors[c]).createSpline();
                                                }
                                            }
                                            #endregion                                           
                                        }
                                        else gr = PollingInfo.getObject(IMEI);
                                        #endregion
                                        // getObject can still return null for a key that
                                        // containsObject reported. The loop then stops as above,
                                        // and the batch is still deleted.
                                        if (gr == null)
                                        {
                                            break;
                                        }

                                        #region Разбор пакета                                                                     
                                        // paket must come back as a byte array; Razbor decodes it
                                        // into a Terminal_Paket and returns false when it cannot.
                                        Byte[] pak = (Byte[])dt.Rows[i]["paket"];
                                        Terminal_Paket OP = null;
                                        // A packet that fails to decode is reported with its bytes
                                        // as two hex digits each (bytes 0x0A and 0xFF give 0AFF)
                                        // and then skipped. It still lies inside minn..maxn, so it
                                        // is deleted with the batch and not retried.
                                        if (!PacketParser.Razbor(pak, out OP))
                                        {
                                            fmServer.AddToLog("Ошибка разбора пакета!");
                                            string rest = "";
                                            for (int k2 = 0; k2 < pak.Length; k2++)  rest += string.Format("{0:X2}", pak[k2]);
                                            string meserr = string.Format("Parsing error! Terminal: {0}, type: {1}, bytes: {2}", gr.IMEI, gr.ClassType,rest );
                                            fmServer.OnError(new Exception(meserr));
                                            continue;
                                        }
                                        #endregion

                                        // добавление координаты в лог
                                        #region Work

                                        if (gr.ClassType == fmObjectClassEnum.OC_RosNavi && OP.Time == new DateTime(2001, 1, 1))
                                            OP.Time = DateTime.UtcNow; 
                                        // eventTime is formatted after the time adjustment just
                                        // above, and it is the string every handler receives.
                                        string eventTime = OP.Time.ToString(fmServer.DateTimeFormat);
                                        // For the five listed classes, a packet whose protocol
                                        // type is Unknown is dropped with a log line. Every other
                                        // class reaches its handler whatever its protocol type.
                                        if ((OP.ProtocolType == Protocol_Type.Unknown)
                                            && ((gr.ClassType == fmObjectClassEnum.OC_AT200) || (gr.ClassType == fmObjectClassEnum.OC_AT300)
                                               || (gr.ClassType == fmObjectClassEnum.OC_Fort100) || (gr.ClassType == fmObjectClassEnum.OC_Fort200)
                                               || (gr.ClassType == fmObjectClassEnum.OC_Fort300)))
                                        {
                                            fmServer.AddToLog("Неизвестный тип протокола");
                                            continue;
                                        }

                                        #region Проверка верхнего предела скорости
                                        // When useCorrectMaxSpeed is set, a valid position faster
                                        // than correctMaxSpeed is marked invalid rather than
                                        // dropped, so the handler still gets the packet. For
                                        // example, with a limit of 150, a reported 210 becomes
                                        // GPS_invalid, while 149 stays GPS_valid.
                                        if (gr.useCorrectMaxSpeed && OP.GPSData != null
                                            && OP.GPSData.State == GPSstate.GPS_valid
                                            && OP.GPSData.Speed > gr.correctMaxSpeed)
                                            OP.GPSData.State = GPSstate.GPS_invalid;
                                        #endregion

                                        // The class stored on the object at load time picks the
                                        // handler. Each handler receives the packet, the formatted
                                        // time, the object's own IMEI (not the prefixed key) and
                                        // the connection by ref.
                                        switch (gr.ClassType)
                                        {
                                            case fmObjectClassEnum.OC_Fort300:
                                                {
                                                    parseFort300Coord(OP, eventTime, gr.IMEI, ref onlineConnection);
                                                    break;
                                                }
                                            case fmObjectClassEnum.OC_Fort111:
                                                {
                                                    parseFort111Coord(OP, eventTime, gr.IMEI, ref onlineConnection);
                                                    break;
                                                }
                                            case fmObjectClassEnum.OC_WebTerminal:
                                                {
                                                    parseWebTerminalCoord(OP, eventTime, gr.IMEI, ref onlineConnection);
                                                    break;
                                                }
                                            case fmObjectClassEnum.OC_Fort200:
                                                {
                                                    parseFort200Coord(OP, eventTime, gr.IMEI, ref onlineConnection);
                                                    break;
                                                }
                                            case fmObjectClassEnum.OC_AT300:
                                                {
                                                    parseAT300Coord(OP, eventTime, gr.IMEI, ref onlineConnection);
                                                    break;
                                                }
                                            case fmObjectClassEnum.OC_AT200:
                                                {
                                                    parseAT200Coord(OP, eventTime, gr.IMEI, ref onlineConnection);
                                                    break;
                                                }
                                            // OC_Fort100 is accepted but nothing is stored for it;
                                            // the other classes go to their own handlers.
                                            case fmObjectClassEnum.OC_Fort100:
                                                {
                                                    break;
                                                }
                                            default:
                                                {
                                                    // Any class without a case of its own here goes
                                                    // through the second switch in parseOtherCoord.
                                                    parseOtherCoord(gr.ClassType, OP, eventTime, gr.IMEI, ref onlineConnection);
                                                    break;
                                                }
                                        }                                        
                                        #endregion
                                    }
                                    catch (Exception bb)
                                    {
                                        // Exceptions from decoding or from a handler are only
                                        // reported; the packet is still deleted with the batch.
                                        fmServer.OnError(bb);
                                    }
                                }
                                #endregion
                                #region Удаление успешно распарсеных записей из приемной таблицы FM_PAK
                                if (fmServer.extendedLog) fmServer.AddToLog(string.Format("Терминал: {0}. delete from fm_p", tracetext, dt.Rows.Count));
                                // The whole fetched range is deleted once the packet loop ends,
                                // whatever happened to each packet. Rows whose eventid is above
                                // maxn stay for the next cycle.
                                using (MySqlCommand com = new MySqlCommand("", onlineConnection))
                                {
                                    com.CommandText = string.Format
                                        ("delete from {0} where eventid >={1} and eventid <={2}", quoteTableName("fm_p" + IMEI), minn, maxn);
                                    com.ExecuteNonQuery();
                                }
                                #endregion
                                #endregion
                            }
                        }
                        catch (Exception ac)
                        {
                            // sql holds the last query assigned, either the listener query or this
                            // terminal's select, so the logged text may not be the statement that
                            // failed.
                            fmServer.AddToLog(sql);
                            fmServer.OnError(ac);
                        }
                    }
                }
            }
            catch (Exception ac)
            {
                fmServer.AddToLog(sql);
                fmServer.OnError(ac);
            }
            finally
            {
                // The next interval is whatever is left of pollPeriod after this run. For example,
                // pollPeriod 5000 ms and a 1200 ms cycle give 3800 ms, while a 6000 ms cycle gives
                // the 50 ms floor, so the next cycle starts almost at once.
                TimeSpan ts = DateTime.Now - pollStart;
                if (dataTransfered) fmServer.AddToLog(string.Format("Общее число точек: {1}. Время обработки: {0}.", ts.ToString(), numPoints));
                if (ts.TotalMilliseconds < pollPeriod)  // следующий цикл в истечении разницы между периодом и текущим временем
                {
                    pollTimer.Interval = pollPeriod - ts.TotalMilliseconds;
                }
                else
                {   // следующий цикл сразу
                    pollTimer.Interval = 50;
                }
                // The lastCycleTime event, when set, is told the time each cycle finished.
                if (lastCycleTime != null) lastCycleTime(DateTime.Now);
                if (fmServer.extendedLog) fmServer.AddToLog("out online. period next: " + pollTimer.Interval.ToString());                
                // The flag is cleared before the restart so the next Elapsed is not turned away.
                // If pollStarted is false, the timer stays stopped and online polling ends here.
                inParsing = false; // сбрасываем флаг разбора
                // пошли в след. цикл             
                if (pollStarted) pollTimer.Start();
            }
        }
        /// <summary>
        /// Packet of a terminal class other than Fort/AT/web terminal: passed to that class's handler.
        /// </summary>
        private void parseOtherCoord(fmObjectClassEnum classType, Terminal_Paket OP, string EventTime, string IMEI, ref MySqlConnection conn)
        {
            // Each listed class goes to its own handler with the same arguments. A class with no
            // case here falls through silently, so its packets are consumed and deleted by the
            // caller without being stored; a new terminal class needs a case here or in the
            // caller's switch.
            switch (classType)
            {
                case fmObjectClassEnum.OC_TR102: parseTR102Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_BM: parseBFCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_Hiton: parseHitonCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_TR151: parseTR151Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_NUC051: parseNUCCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_Granit: parseGranitCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_Locarus: parseLocarusCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_TeltonikaFM4: parseTeltonikaFM4Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_IntelliTracX8: parseIntelliTracX8Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_AVL: parseAVLCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_TR203: parseTR203Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_NaviTechB2: parseNaviTech2BCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_TK102: parseTK102Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_TeltonikaGH12: parseTeltonikaGH12Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_VT310: parseVT310Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_AutografV7: parseAutoGrafV7Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_SkyAndroid: parseSkyAndroidCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_ASC6: parseASC6Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_RosNavi: parseRosNaviCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_PriteZoV7: parsePriteZoV7Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_Autopeleng: parseAutopelengCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_IntelliTracA1: parseIntelliTracA1Coord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_GalileoSky: parseGalileoSkyCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_STATT: parseSTATTCoord(OP, EventTime, IMEI, ref conn); break;
                case fmObjectClassEnum.OC_MelviNorNeo: parseMelviNorNeoCoord(OP, EventTime, IMEI, ref conn); break;
            }
        }

        /// <summary>
        /// Событие таймера для обработки данных из Blackbox (если есть)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pollTimerBB_Elapsed(object sender, ElapsedEventArgs e)
        {
            // This runs the same pipeline as pollTimer_Elapsed, but over rows marked online=0 and
            // on blackConnection. Nothing here checks a re-entry flag; overlap is held off by
            // disabling the timer until finally.
            DateTime pollStart = DateTime.Now;
            /// останавливаем таймер для того, что бы это событие NetPoll не произошло снова
            /// пока идёт обработка (если обработка превышает интервал опроса)
            pollTimerBB.Enabled = false;
            // gr is declared once for the whole cycle and reassigned for every packet.
            fmObject gr;
            bool dataTransfered = false;
            int numPoints = 0;
            // A new parser instance is created each cycle and shared by all packets of that cycle.
            LanviNo.LanviNo PacketParser = new LanviNo.LanviNo();
            try
            {
                #region Проверка MySQL соединения
                // This probe runs once per cycle, with no per-terminal probe as in the online
                // handler, so a failed reopen here ends the whole cycle in the outer catch.
                try
                {
                    MySqlCommand com2 = new MySqlCommand("select version()",  blackConnection);
                    com2.ExecuteNonQuery();
                }
                catch(Exception e2)
                {// восстановление соединения в случае сбоя
                    blackConnection = new MySqlConnection(fmServer.getConnectionString());
                    blackConnection.Open();
                }
                #endregion
                // com1 and da are created once and reused for every terminal by changing only
                // their CommandText.
                MySqlCommand com1 = new MySqlCommand("",  blackConnection);

                MySqlDataAdapter da = new MySqlDataAdapter("",  blackConnection);

                // 1. Этап: Выборка телеметрии
                DataTable maindt = new DataTable();
                string iim = "select objectid,imei,obj_type from listener_table";
                da.SelectCommand.CommandText = iim;
                da.Fill(maindt);

                if (maindt != null && maindt.Rows.Count > 0)
                {
                    // np caps each terminal's batch, as in the online handler, and is read once
                    // per cycle.
                    int np = pollCount;
                    // 1. Этап: Выборка разбор пакетов и добавление записей в таблицы объектов.
                    for (int j = 0; j < maindt.Rows.Count; j++)
                    {
                        try
                        {
                            DataTable dt = new DataTable();
                            string IMEI = maindt.Rows[j]["imei"].ToString();
                            // корректируем айди по типу терминала!!!
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("hiton")) IMEI = "hiton" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("nuc-51")) IMEI = "nuc" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("autopeleng")) IMEI = "ap" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("agv7")) IMEI = "agv7" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("vt310")) IMEI = "gtvt" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("granit")) IMEI = "granit" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("locarus")) IMEI = "loc" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("statt")) IMEI = "statt" + IMEI;
                            if (maindt.Rows[j]["obj_type"].ToString().ToLower().Contains("intellitrac-x8")) IMEI = "itx8" + IMEI;
                            // Key building and the skip list match the online handler, so a
                            // terminal skipped there is skipped here as well.
                            if (unrestrictedTerminals.Contains(IMEI)) continue;
                            #region Этап 1. Выборка точек
                            long minn = 0, maxn = 0;                        

                            dt = new DataTable(); //  выборка из приёмной таблицы, только лог!!
                            // Only rows with online=0 are read, oldest eventid first, at most np
                            // per terminal.
                            da.SelectCommand.CommandText = string.Format("select paket,eventid,eventtime from {0} where online=0 order by eventid asc limit {1}", quoteTableName("fm_p" + IMEI), np);
                            #region Выборка с прослушиванием ошибки Timeout expired
                            // A failed read is logged with its query and skips the terminal,
                            // leaving its rows for the next cycle.
                            try
                            {
                                da.Fill(dt);
                            }
                            catch (Exception ee)
                            {
                                fmServer.AddToLog(da.SelectCommand.CommandText);
                                fmServer.OnError(ee);
                                continue;
                            }
                            #endregion
                            #endregion

                            if (dt != null && dt.Rows.Count > 0)
                            {
                                #region 2 Этап: Разбор пакетов и добавление записей в таблицы объектов

                                // The bounds come from the ordered batch as in the online handler.
                                // The delete below also requires online=0, so rows in the range
                                // with another flag value stay in place.
                                minn = (long)dt.Rows[0]["eventid"];
                                maxn = (long)dt.Rows[dt.Rows.Count - 1]["eventid"];
                                var tracetext = IMEI;
                                if (PollingInfo.containsObject(tracetext))
                                {
                                    fmObject ccc = PollingInfo.getObject(tracetext);
                                    if (ccc != null) tracetext = ccc.Name + " (" + tracetext.Replace("hiton", "") + ")";
                                }
                                // The point count for the summary line includes every fetched row,
                                // stored or not.
                                dataTransfered = true;
                                numPoints += dt.Rows.Count;
                                #region Разбор точек и добавление их в БД
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    try
                                    {
                                        #region Поиск объекта данного терминала

                                        // The PollingInfo cache is shared with the online handler,
                                        // so an object loaded by either timer serves both. A load
                                        // from here passes blackConnection by ref.
                                        if (!PollingInfo.containsObject(IMEI))
                                        {
                                            fmObject obj = new fmObject();

                                            gr = obj.loadObject(IMEI, ref blackConnection);
                                            if (gr != null)
                                                PollingInfo.addObject(gr);
                                            else
                                            {
                                                // If loading fails, the loop stops with no log line,
                                                // and the range is still deleted below.
                                                break;
                                            }
                                            #region Создание эталона топлива из загруженных тарировок
                                            for (int c = 0; c < gr.Sensors.Count; c++)
                                            {
                                                if (gr.Sensors[c].SensorType == fmSensorTypeEnum.ST_Fuel)
                                                {
                                                    ((fmFuelSensor)gr.Sensors[c]).createSpline();

                                                }
                                                if (gr.Sensors[c].SensorType == fmSensorTypeEnum.ST_TankFuel)
                                                {
                                                    ((fmTankFuelSensor)gr.Sensors[c]).createSpline();
                                                }
                                            }
                                            #endregion
                                        }
                                        else gr = PollingInfo.getObject(IMEI);
                                        #endregion
                                        if (gr == null)
                                        {
                                            break;
                                        }

                                        // добавление координаты в лог
                                        #region Work
                                        #region Разбор пакета

                                        Byte[] pak = (Byte[])dt.Rows[i]["paket"];
                                        Terminal_Paket OP = null;
                                        // A decode failure is logged without the packet bytes, and
                                        // the packet is deleted with the rest of the batch.
                                        if (!PacketParser.Razbor(pak, out OP))
                                        {
                                            fmServer.AddToLog("Ошибка разбора пакета!");
                                            continue;
                                        }
                                        #endregion
                                        // Here the packet time is used exactly as decoded, and
                                        // packets reach the handlers without the speed-limit check
                                        // the online handler applies.
                                        string eventTime = OP.Time.ToString(fmServer.DateTimeFormat);
                                        if ((OP.ProtocolType == Protocol_Type.Unknown)
                                            && ((gr.ClassType == fmObjectClassEnum.OC_AT200) || (gr.ClassType == fmObjectClassEnum.OC_AT300)
                                                || (gr.ClassType == fmObjectClassEnum.OC_Fort100) || (gr.ClassType == fmObjectClassEnum.OC_Fort200)
                                                || (gr.ClassType == fmObjectClassEnum.OC_Fort300)))
                                        {
                                            fmServer.AddToLog("Неизвестный тип протокола");
                                            continue;
                                        }

                                        // The dispatch matches the online handler's, with
                                        // blackConnection passed by ref instead.
                                        switch (gr.ClassType)
                                        {
                                            case fmObjectClassEnum.OC_Fort300:
                                                {
                                                    parseFort300Coord(OP, eventTime, gr.IMEI, ref blackConnection);
                                                    break;
                                                }
                                            case fmObjectClassEnum.OC_Fort111:
                                                {
                                                    parseFort111Coord(OP, eventTime, gr.IMEI, ref blackConnection);
                                                    break;
                                                }
                                            case fmObjectClassEnum.OC_WebTerminal:
                                                {
                                                    parseWebTerminalCoord(OP, eventTime, gr.IMEI, ref blackConnection);
                                                    break;
                                                }
                                            case fmObjectClassEnum.OC_Fort200:
                                                {
                                                    parseFort200Coord(OP, eventTime, gr.IMEI, ref blackConnection);
                                                    break;
                                                }
                                            case fmObjectClassEnum.OC_AT300:
                                                {
                                                    parseAT300Coord(OP, eventTime, gr.IMEI, ref blackConnection);
                                                    break;
                                                }
                                            case fmObjectClassEnum.OC_AT200:
                                                {
                                                    parseAT200Coord(OP, eventTime, gr.IMEI, ref blackConnection);
                                                    break;
                                                }
                                            case fmObjectClassEnum.OC_Fort100:
                                                {
                                                    break;
                                                }
                                            default:
                                                {
                                                    parseOtherCoord(gr.ClassType, OP, eventTime, gr.IMEI, ref blackConnection);
                                                    break;
                                                }
                                        }
                                        #endregion
                                    }
                                    catch (Exception bb)
                                    {
                                        fmServer.OnError(bb);
                                    }
                                }
                                #endregion
                                #region Удаление успешно распарсеных записей из приёмной таблицы FM_PAK
                                // The delete covers eventid from minn to maxn and online=0,
                                // matching the select's filter, so rows with any other online
                                // value stay in place.
                                com1.CommandText = string.Format
                                    ("delete from {0} where eventid >={1} and eventid <={2} and online=0", quoteTableName("fm_p" + IMEI), minn, maxn);
                                com1.ExecuteNonQuery();
                                #endregion
                                #endregion
                            }
                        }
                        catch (Exception cc)
                        {
                            fmServer.OnError(cc);
                        }
                    }
                }
            }
            catch (Exception cd)
            {
                fmServer.OnError(cd);
            }
            finally
            {
                // The interval rule matches the online handler's, with a 10 ms floor. For example,
                // pollPeriod 5000 ms and a 4990 ms cycle give 10 ms.
                TimeSpan ts = DateTime.Now - pollStart;
                if (dataTransfered) fmServer.AddToLog(string.Format("Общее число точек Черного ящика: {1}. Время обработки: {0}",
                                    ts.ToString(), numPoints));
                if (ts.TotalMilliseconds < pollPeriod)  // следующий цикл в истечении разницы между периодом и текущим временем
                {
                    pollTimerBB.Interval = pollPeriod - ts.TotalMilliseconds;
                }
                else
                {   // следующий цикл сразу
                    pollTimerBB.Interval = 10;
                }
                // lastCycleTime is raised by both timers, so a subscriber cannot tell which one
                // finished.
                if (lastCycleTime != null) lastCycleTime(DateTime.Now);
                // пошли в след. цикл
                if (pollStarted) pollTimerBB.Enabled = true;
            }
        }
        #endregion     

        /// <summary>
        /// Экранирование имени таблицы для подстановки в запрос
        /// </summary>
        private static string quoteTableName(string name)
        {
            // Wraps the name in backticks and doubles any backtick inside it, so the whole text
            // stays one quoted identifier; null becomes an empty name. For example, ab`c gives
            // `ab``c`.
            return "`" + (name ?? "").Replace("`", "``") + "`";
        }

        #region Sensors Priority definition
        private fmPriorityEnum getSensorsPriority(Terminal_Paket tp, long coordid, ref fmObject obj,
            string IMEI, ref MySqlConnection conn)
        {
            
            // result starts at P_NotConnect and is lowered by each sensor through Math.Min on the
            // enum's integer values, so the smallest value across all sensors is returned. An
            // object with no sensors returns P_NotConnect.
            fmPriorityEnum result = fmPriorityEnum.P_NotConnect;            
            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                // priority defaults to P_NotConnect. A sensor contributes that value when its type
                // has no case below or when its check throws.
                fmPriorityEnum priority = fmPriorityEnum.P_NotConnect;
                // tName only labels the error log line.
                string tName = obj.Sensors[i].SensorType.ToString();
                // onPower and delta are computed outside the try, so an exception from either
                // leaves this method instead of being logged for the one sensor.
                bool onPower = fmUtils.checkSensorOnPower(obj, obj.Sensors[i].SensorId, tp);
                int delta = obj.getDelta;
                try
                {
                    // Each sensor is stamped with the caller's IMEI before its check runs.
                    obj.Sensors[i].ObjectIMEI = IMEI;
                    // isComp and action are reset for every sensor and set only by the composite
                    // case, so the SMS step below can fire only after a composite sensor.
                    bool isComp = false;
                    fmCompositSensorAction action = null;
                    switch (obj.Sensors[i].SensorType)
                    {
                        case fmSensorTypeEnum.ST_Velocity:
                            {
                                // Each case reads its value from one section of the packet. When
                                // that section is null, the sensor's LastPriority is taken instead
                                // of running a new check.
                                if (tp.GPSData != null)
                                {
                                    double speed = tp.GPSData.Speed;
                                    // Speeds at or below correctSpeed count as 0. For example,
                                    // with correctSpeed 3, both 2.5 and 3 become 0, but 3.1 passes
                                    // through.
                                    if (speed <= obj.correctSpeed) speed = 0;
                                    priority = ((fmVelocitySensor)obj.Sensors[i]).checkAlarm
                                        (ref conn, speed, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmVelocitySensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_Fuel:
                            {
                                if (tp.IOData != null)
                                {
                                    // The fuel, weight, tank-fuel, analog and temperature cases
                                    // all read the analog input numbered by the sensor's SensorId.
                                    var sensorValue = tp.IOData.getAnalogInputValue(obj.Sensors[i].SensorId);
                                    priority = ((fmFuelSensor)obj.Sensors[i]).checkAlarm(ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmFuelSensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_Weight:
                            {
                                if (tp.IOData != null)
                                {
                                    double sensorValue = tp.IOData.getAnalogInputValue(obj.Sensors[i].SensorId);
                                    priority = ((fmWeightSensor)obj.Sensors[i]).checkAlarm(ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmWeightSensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_TankFuel:
                            {
                                if (tp.IOData != null)
                                {
                                    double sensorValue = tp.IOData.getAnalogInputValue(obj.Sensors[i].SensorId);
                                    priority = ((fmTankFuelSensor)obj.Sensors[i])
                                        .checkAlarm(ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmTankFuelSensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_StrelaD232:
                            {
                                if (tp.ExtendedData != null)
                                {
                                    // A reading of -1 from getDUTstrelaD232 is treated as no value
                                    // and keeps LastPriority.
                                    double sensorValue = tp.ExtendedData.getDUTstrelaD232();
                                    if (sensorValue == -1) priority = ((fmRS232Sensor)obj.Sensors[i]).LastPriority;
                                    else priority = ((fmRS232Sensor)obj.Sensors[i]).checkAlarm
                                        (ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmRS232Sensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_LLS:
                            {
                                if (tp.ExtendedData != null)
                                {
                                    // The LLS case uses the same reader, indexed by the sensor's
                                    // lls_number, with the same -1 rule.
                                    double sensorValue = tp.ExtendedData.getDUTstrelaD232(((fmLLSSensor)obj.Sensors[i]).lls_number);
                                    if (sensorValue == -1) priority = ((fmLLSSensor)obj.Sensors[i]).LastPriority;
                                    else priority = ((fmLLSSensor)obj.Sensors[i]).checkAlarm
                                        (ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmLLSSensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_Analog:
                            {
                                if (tp.IOData != null)
                                {
                                    double sensorValue = tp.IOData.getAnalogInputValue(obj.Sensors[i].SensorId);
                                    priority = ((fmAnalogSensor)obj.Sensors[i]).checkAlarm
                                        (ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmAnalogSensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_Term:
                            {
                                if (tp.IOData != null)
                                {
                                    double sensorValue = tp.IOData.getAnalogInputValue(obj.Sensors[i].SensorId);
                                    priority = ((fmTermoSensor)obj.Sensors[i]).checkAlarm
                                        (ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmTermoSensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_1WireTerm:
                            {
                                if (tp.IOData != null)
                                {
                                    // The 1-wire reading is indexed by SensorId minus 56; a NaN
                                    // reading keeps LastPriority.
                                    double sensorValue = tp.IOData.getThermoInputValue(obj.Sensors[i].SensorId-56);
                                    if(!double.IsNaN(sensorValue))
                                        priority = ((fm1WireTermoSensor)obj.Sensors[i]).checkAlarm(ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                    else priority = ((fm1WireTermoSensor)obj.Sensors[i]).LastPriority;
                                }
                                else priority = ((fm1WireTermoSensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_Frequency:
                            {
                                if (tp.ExtendedData != null)
                                {
                                    // The frequency case always reads counter 1, whatever the
                                    // sensor's id; the counter case below uses getCounterNum
                                    // instead.
                                    var sensorValue = tp.ExtendedData.getCounter(1);
                                    priority = ((fmFrequencySensor)obj.Sensors[i]).checkAlarm
                                        (ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmFrequencySensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_Counter:
                            {
                                if (tp.ExtendedData != null)
                                {
                                    double sensorValue = tp.ExtendedData.getCounter(obj.Sensors[i].getCounterNum());
                                    priority = ((fmCounterSensorClass)obj.Sensors[i]).checkAlarm
                                        (ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmCounterSensorClass)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_Digital:
                            {
                                if (tp.IOData != null)
                                {
                                    double sensorValue = 0;
                                    // The digital input index is SensorId minus the object's
                                    // delta, and a set input gives 1, a clear one 0. This check
                                    // also receives the whole packet and the object class.
                                    if (tp.IOData.getDigitInputValue(obj.Sensors[i].SensorId - delta)) sensorValue = 1;
                                    priority = ((fmDigitalSensor)obj.Sensors[i]).checkAlarm(ref conn,
                                        sensorValue, coordid, tp.Time, tp, onPower, obj.ClassType);
                                }
                                else priority = ((fmDigitalSensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_Output:
                            {
                                if (tp.IOData != null)
                                {
                                    double sensorValue = 0;
                                    // Outputs use SensorId minus 35 as the output index, with the
                                    // same 1 or 0 mapping.
                                    if (tp.IOData.getDigitOutputValue(obj.Sensors[i].SensorId - 35)) sensorValue = 1;
                                    priority = ((fmOutputSensor)obj.Sensors[i])
                                        .checkAlarm(ref conn, sensorValue, coordid, tp.Time, tp, onPower, obj.ClassType);
                                }
                                else priority = ((fmOutputSensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_ExtPower:
                            {
                                // The power and action-number cases read TerminalInfo without a
                                // null test. If it is null, the exception is caught below and
                                // logged, and the sensor contributes P_NotConnect.
                                priority = ((fmExtPowerSensor)obj.Sensors[i]).checkAlarm
                                    (ref conn, tp.TerminalInfo.ExtPower, coordid, tp.Time, tp.PakType, onPower);
                                break;
                            }
                        case fmSensorTypeEnum.ST_IntPower:
                            {
                                double sensorValue = tp.TerminalInfo.IntPower;
                                if (obj.ClassType == fmObjectClassEnum.OC_TR203 || obj.ClassType == fmObjectClassEnum.OC_RosNavi || obj.ClassType == fmObjectClassEnum.OC_SkyAndroid || obj.ClassType == fmObjectClassEnum.OC_TeltonikaGH12)
                                {
                                    // For the four listed classes, internal power is multiplied by
                                    // 100 and truncated; for example, 3.876 gives 387. Other
                                    // classes pass the value as reported.
                                    sensorValue = (int)(tp.TerminalInfo.IntPower * 100);
                                }
                                priority = ((fmIntPowerSensor)obj.Sensors[i]).checkAlarm
                                    (ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                break;
                            }
                        case fmSensorTypeEnum.ST_GSM:
                            {
                                if (tp.GSMData != null)
                                {
                                    double sensorValue = 100;
                                    // The GSM value is 0 for the GSM_none or GSM_unknown states and
                                    // 100 for every other state.
                                    if (tp.GSMData.State == GSMstate.GSM_none || tp.GSMData.State == GSMstate.GSM_unknown) sensorValue = 0;
                                    priority = ((fmGSMSensor)obj.Sensors[i]).checkAlarm
                                        (ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmGSMSensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_GPS:
                            {
                                if (tp.GPSData != null)
                                {
                                    double sensorValue = 0;
                                    // A valid position maps to 1, and any other GPS state maps to
                                    // 0.
                                    if (tp.GPSData.State == GPSstate.GPS_valid) sensorValue = 1;
                                    priority = ((fmGPSSensor)obj.Sensors[i]).checkAlarm
                                        (ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmGPSSensor)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_ActionNum:
                            {
                                priority = ((fmActionNumSensor)obj.Sensors[i]).checkAlarm
                                    (ref conn, tp.TerminalInfo.ActionNumber, coordid, tp.Time, tp, onPower, obj.ClassType);
                                break;
                            }
                        case fmSensorTypeEnum.ST_MotorWatch:
                            {
                                if (tp.IOData != null)
                                {
                                    double sensorValue = 0;
                                    // The MotorWatch case reads the digital input with the same
                                    // SensorId minus delta index.
                                    if (tp.IOData.getDigitInputValue(obj.Sensors[i].SensorId - delta)) sensorValue = 1;
                                    priority = ((fmMotoSensorClass)obj.Sensors[i])
                                        .checkAlarm(ref conn, sensorValue, coordid, tp.Time, tp.PakType, onPower);
                                }
                                else priority = ((fmMotoSensorClass)obj.Sensors[i]).LastPriority;
                                break;
                            }
                        case fmSensorTypeEnum.ST_Composit:
                            {
                                // The composite feature list is loaded into PollingInfo on first
                                // use and then shared by every composite check. The check reports
                                // through isComp and action whether an action was triggered.
                                var arr = PollingInfo.AllFeaturesForComposit;
                                if (arr == null)
                                {
                                    PollingInfo.loadAllCompositFeats(ref conn);
                                    arr = PollingInfo.AllFeaturesForComposit;
                                }
                                priority = ((fmCompositSensor)obj.Sensors[i])
                                    .checkAlarm(obj, ref conn, coordid, tp.Time, tp, onPower,arr,out isComp, out action);
                                break;
                            }
                        case fmSensorTypeEnum.ST_CANDigital:
                            {
                                priority = ((fmCANDigitalSensor)obj.Sensors[i])
                                    .checkAlarm(ref conn, coordid, tp, obj);
                                break;
                            }
                    }
                    // An SMS is sent only when a composite check fired, returned an action and
                    // sendSMSEvent has a subscriber. The text is built by getSMSVals from the
                    // action text, the packet and the object.
                    if (isComp && action != null && sendSMSEvent != null)
                    {
                        string smsText = getSMSVals(action.ActionText, tp, obj, ref conn);
                        sendSMSEvent(action.SMSnumber, smsText);
                    }
                }
                catch (Exception gg)
                {
                    // A failing sensor is logged with its type and message, and the loop continues
                    // with the next sensor.
                    fmServer.AddToLog("Error on " + tName + " : " + gg.Message);
                }
                // For example, if result is at integer value 4 and three sensors give 3, 1 and 5,
                // result ends at 1.
                result = (fmPriorityEnum)Math.Min((int)priority, (int)result);
            }
            return result;
        }
        #endregion
    }
}
