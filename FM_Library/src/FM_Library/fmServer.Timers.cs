/*
 * These timer handlers and background jobs run on the server. They make a kz.cfg report a few
 * times a month, send e-mail reports once per clock hour, build fuel data at 03:00, push data to
 * Yandex on a set period, and use a one-second tick for work at fixed times of day: log cleanup,
 * map-process restarts, a passenger report and database pruning. Most handlers stop their timer on
 * entry and restart it in finally, so runs of one job do not overlap. Terminal command events
 * write alarm rows into per-object MySQL tables fm_a<IMEI> and update fm_alarms, using
 * CommandCollection keyed by object uid. stopServer tears all of this down.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;
using MySql.Data.MySqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Timers;
using System.Threading;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using GeoCoding;

namespace FM_Library
{
    public partial class fmServer : MarshalByRefObject
    {
        #region Таймер генерации отчета
        private void kzTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer stays stopped while the report is checked and built, so a slow run is not
            // entered twice. The finally block restarts it, including after the early returns.
            kzTimer.Stop();
            AddToLog("Срабатывание таймера для отчета");
            try
            {
                // Hours 0 through 3 (00:00 to 03:59) clear the sent flag, so the next matching day
                // can produce a report again.
                if ((DateTime.Now.Hour >= 0) && (DateTime.Now.Hour <= 3))
                    kzSentEmail = false;

                if (kzSentEmail)
                {
                    AddToLog("Отчет в текущие сутки уже был создан");
                    return;
                }

                // The first line of kz.cfg is the period in days and every following line is an
                // IMEI. A missing file throws, and the exception goes to OnError.
                FileStream fs = new FileStream(Application.StartupPath + "\\kz.cfg", FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                double days = 0;
                List<string> Imeis = new List<string>();
                if (sr.Peek() >= 0) days = Convert.ToDouble(sr.ReadLine());
                while (sr.Peek() >= 0)
                    Imeis.Add(sr.ReadLine());
                bool FullMonthPeriod = false;

                if (days == 0)
                {
                    days = 10;
                    FullMonthPeriod = true;
                }

                DateTime begin, end;
                DateTime currDate = DateTime.Now;
                int currDay = currDate.Day;

                // For days=7 the report runs on days 1, 8, 15, 22 and 29. For days=1, currDay % 1
                // is 0, so the days == 1 test is what lets it run every day.
                if (((currDay % days == 1) || (days == 1)) && !kzSentEmail)
                {
                    // Day 31 is skipped so the window that starts on the 21st runs on to the next
                    // 1st.
                    if ((FullMonthPeriod) && (currDay == 31)) return;

                    if (FullMonthPeriod)
                    {
                        // The digits written into the custom format string are copied as literals,
                        // so "yyyy-MM-1" gives the 1st of the current month at midnight. On the
                        // 11th with days=10, begin is the 1st; on the 21st it is the 11th.
                        if (currDay != 1)
                            begin = DateTime.Parse(DateTime.Now.ToString(string.Format("yyyy-MM-{0}", DateTime.Now.AddDays(-days).Day.ToString())));
                        else
                        {
                            // On the 1st, the window starts on the 21st of the previous month. In
                            // January, AddYears(-1) makes it 21 December of the previous year.
                            if (DateTime.Now.Month != 1)
                                begin = DateTime.Parse(DateTime.Now.ToString(string.Format("yyyy-MM-{0}", 21))).AddMonths(-1);
                            else
                                begin = DateTime.Parse(DateTime.Now.ToString(string.Format("yyyy-{0}-{1}", 12, 21))).AddYears(-1);
                        }
                    }
                    else
                    {
                        if (currDate.Day != 1)
                            begin = DateTime.Parse(DateTime.Now.ToString(string.Format("yyyy-MM-{0}", DateTime.Now.AddDays(-days).Day.ToString())));
                        else
                        {
                            // On the 1st, begin goes back to the last day of the previous month
                            // that was a report day.
                            DateTime dtYesterday = DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0));
                            // Example: days=7 on 1 March after a 28-day February. 28 % 7 = 0, so
                            // diff becomes 7 and begin is 22 February, the last day of February
                            // that matched % 7 == 1. After a 31-day January, 31 % 7 = 3 gives
                            // begin on 29 January.
                            int diff = (int)(dtYesterday.Day % days);
                            if (diff == 0) diff = (int)days;
                            begin = DateTime.Parse(DateTime.Now.ToString(string.Format("yyyy-MM-{0}", DateTime.Now.Day))).Subtract(new TimeSpan(diff, 0, 0, 0, 0));

                        }
                    }

                    // end is midnight at the start of the report day, so the report day itself is
                    // not in the window. Both ends are local times and are converted to UTC next.
                    end = DateTime.Parse(DateTime.Now.ToString(string.Format("yyyy-MM-{0}", currDay)));
                    // The flag is set before the report is built, so if generation fails it is not
                    // retried until the next night-time reset.
                    kzSentEmail = true;
                    begin = begin.ToUniversalTime();
                    end = end.ToUniversalTime();

                    // The Reports folder under the startup path is created before generation
                    // starts.
                    if (!Directory.Exists(Application.StartupPath + "\\Reports"))
                        Directory.CreateDirectory(Application.StartupPath + "\\Reports");

                    fmReportsClass reports = new fmReportsClass();
                    AddToLog(string.Format("Генерация отчета: с {0} по {1}", begin, end));
                    reports.getKzReport(begin, end, Imeis);
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
            finally
            {
                kzTimer.Start();
            }
        }
        #endregion

        #region Команды взаимодействия сервера и клиентов
        /// <summary>
        /// Cancels the pending command for an object. If CommandCollection holds the command, the
        /// cancel is recorded as an alarm point at the object's last coordinate, the alarm is
        /// closed with priority 1 and the entry is removed. The log line is written in both cases;
        /// with no entry it shows an empty description and the raw uid.
        /// </summary>
        private void cancelCommand(long ObjUid)
        {
            PacketParser.CancelKom(ObjUid);
            string s = "";
            string obj_name = ObjUid.ToString();
            if (CommandCollection.ContainsKey(ObjUid))
            {
                SendCommandInfoClass sci = (SendCommandInfoClass)CommandCollection[ObjUid];
                s = sci.Command.Description;
                obj_name = sci.obj.Name;
                MySqlConnection Connection = new MySqlConnection(getConnectionString());
                try
                {
                    Connection.Open();
                    MySqlCommand command = new MySqlCommand("", Connection);
                    long LastCoordId;
                    fmLastObjectInfo info = new fmLastObjectInfo();
                    // The last coordinate id comes from the polling cache when available,
                    // otherwise from the newest row of fm_t<IMEI> by eventtime.
                    if (PollCoord.PollingInfo.getLastInfo(sci.obj.IMEI, out info))
                    {
                        LastCoordId = info.LastCoordId;
                    }
                    else
                    {
                        command.CommandText = string.Format("select uid from fm_t{0} order by eventtime desc limit 1", sci.obj.IMEI);
                        object cId = command.ExecuteScalar();
                        LastCoordId = (long)cId;
                    }
                    DateTime dtLastCoord = DateTime.Now.ToUniversalTime();
                    // Adds a row to the object's own alarm table that links the alarm to the
                    // coordinate, stamped with the current UTC time in DateTimeFormat.
                    command.CommandText = string.Format("insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')",
                        sci.obj.IMEI,
                        sci.alarmID,
                        LastCoordId,
                        dtLastCoord.ToString(DateTimeFormat),        
                        sci.Command.Code
                        );
                    command.ExecuteNonQuery();
                    // The placeholders are out of order: zend gets LastCoordId ({0}), uid matches
                    // alarmID ({1}) and priority is set to 1 ({2}).
                    command.CommandText = string.Format("update fm_alarms set zend={0}, priority={2} where uid={1}", LastCoordId, sci.alarmID, 1);
                    command.ExecuteNonQuery();
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    Connection.Close();
                    Connection = null;
                }
                // Removal happens outside the try, so the command leaves CommandCollection even if
                // the database writes failed.
                CommandCollection.Remove(ObjUid);
            }

            AddToLog(string.Format("Отмена посылки команды '{0}' для объекта {1}", s, obj_name));
        }
        /// <summary>
        /// Handles a command the terminal has delivered. It writes the same alarm row as
        /// cancelCommand and sets zend, but does not change priority.
        /// </summary>
        private void PacketParser_TerminalSendedKom(long Num)
        {
            string s = "";
            string obj_name = Num.ToString();
            if (CommandCollection.ContainsKey(Num))
            {
                SendCommandInfoClass sci = (SendCommandInfoClass)CommandCollection[Num];
                s = sci.Command.Description;
                obj_name = sci.obj.Name;
                MySqlConnection Connection = new MySqlConnection(getConnectionString());
                try
                {
                    Connection.Open();
                    MySqlCommand command = new MySqlCommand("", Connection);
                    long LastCoordId;
                    fmLastObjectInfo info = new fmLastObjectInfo();
                    if (PollCoord.PollingInfo.getLastInfo(sci.obj.IMEI, out info))
                    {
                        LastCoordId = info.LastCoordId;
                    }
                    else
                    {
                        command.CommandText = string.Format("select uid from fm_t{0} order by eventtime desc limit 1", sci.obj.IMEI);
                        object cId = command.ExecuteScalar();
                        // If there is no coordinate, the handler logs it and returns. The finally
                        // still closes the connection, the entry stays in CommandCollection and
                        // the success line at 221 is not written.
                        if (cId != null)
                            LastCoordId = (long)cId;
                        else
                        {
                            AddToLog("Не найдена точка посылки команды");
                            return;
                        }
                    }
                    DateTime dtLastCoord = DateTime.Now.ToUniversalTime();
                    command.CommandText = string.Format("insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')",
                        sci.obj.IMEI,
                        sci.alarmID,
                        LastCoordId,
                        dtLastCoord.ToString(DateTimeFormat));
                    command.ExecuteNonQuery();
                    command.CommandText = string.Format("update fm_alarms set zend={0} where uid={1}", LastCoordId, sci.alarmID);
                    command.ExecuteNonQuery();

                    // Removal sits inside the try, so if a database error occurs the command stays
                    // tracked.
                    CommandCollection.Remove(Num);
                }
                catch (System.Exception ex)
                {
                    OnError(ex);
                }
                finally
                {
                    Connection.Close();
                    Connection = null;
                }
            }

            // Reached after database errors too, because the catch only reports them, and also
            // when Num had no entry.
            AddToLog(string.Format("Команда '{0}' послана успешно!. Объект: {1}", s, obj_name));
        }
        private void PacketParser_TerminalDisconnected(long Num)
        {
        }
        private void PacketParser_TerminalConnected(long Num)
        {
        }
        #endregion

        #region Мониторинг соединения с БД
        /// <summary>
        /// Checks the shared Connection with a trivial query. Any failure replaces it with a newly
        /// opened connection built from getConnString. If reopening throws, the finally still runs
        /// the terminal check and restarts the timer.
        /// </summary>
        private void pingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            pingTimer.Stop();
            try
            {
                MySqlCommand command = new MySqlCommand("select version()", Connection);
                command.ExecuteNonQuery();
            }
            catch
            {
                Connection = new MySqlConnection(getConnString());
                Connection.Open();
            }
            finally
            {
                checkDisconnectTerminal();
                pingTimer.Start();
            }
        }

        private void checkDisconnectTerminal()
        {
            try
            {
                // Connection is passed by ref, so checkToDisconnectTerminals can replace the
                // shared connection. Its errors are ignored.
                PollCoord.PollingInfo.checkToDisconnectTerminals(ref Connection);
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region Обработка информации с терминалов
        private void startPolling()
        {
            try
            {
                // PollCoord is created before the notpoll.cfg check, so it is set even when
                // polling is turned off by that file.
                PollCoord = new fmPollCoords();
                if (File.Exists(Application.StartupPath + "\\notpoll.cfg"))
                {
                    return;
                }
                // Handlers are attached before startPoll so that events from the first cycle reach
                // them.
                PollCoord.lastCycleTime += PollCoord_lastCycleTime;
                PollCoord.needUpdateObjectsEvent += PollCoord_needUpdateObjectsEvent;
                PollCoord.sendSMSEvent += PollCoord_sendSMSEvent;
                PollCoord.unrestrictedTerminals = unrestr_imeis;
                // PollPeriod is in seconds and startPoll takes milliseconds. A non-null result is
                // an error text: it is logged and the whole server is stopped.
                string res = PollCoord.startPoll(Config.PollPeriod * 1000, Config.PollPointNum);
                if (res != null)
                {
                    AddToLog(res);
                    stopServer();
                    return;
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        private void PollCoord_updateObjectPaketsEvent(fmLastObjectPaketsInfo info)
        {
            try
            {
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        /// <summary>
        /// Sends an SMS through SMPP when Config.useSmpp is set. If SMPP is off, returns false or
        /// throws, the GSM server is tried instead, and only if it is running. ok records whether
        /// either path succeeded.
        /// </summary>
        private void PollCoord_sendSMSEvent(string phone, string text)
        {
            try
            {
                AddToLogGSM(string.Format("Попытка отправить на номер {0} СМС-сообщение: {1}", phone, text));
                bool ok = false;

                if (Config.useSmpp)
                {
                    try
                    {
                        EasySMPP.SmsClient client = new EasySMPP.SmsClient();
                        ok = client.SingleSms(phone, text);
                        if (!ok)
                        {
                            AddToLogGSM("Ошибка посылки SMS по SMPP: " + client.GetMessage(client.Status));
                        }
                    }
                    catch (Exception ex)
                    {
                        OnGSMError(ex);
                    }
                }
                if (!ok)
                {
                    if ((GSMServer != null) && GSMServer.Started)
                    {
                        if (!GSMServer.SendSMS(phone, text))
                            AddToLogGSM("Ошибка посылки SMS");
                        else ok = true;
                    }
                    else
                    {
                        AddToLogGSM("GSM-сервер не запущен!");
                    }
                }
                if (ok) AddToLogGSM("Сообщение успешно отправлено");
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }
        #endregion
        #region Mail Sender
        private void startMail()
        {
            try
            {
                // The interval is 1000 * 5 * 60 = 300000 ms, or five minutes. The hourly limit is
                // enforced inside mailTimer_Elapsed.
                mailTimer = new System.Timers.Timer(1000 * 5 * 60);
                mailTimer.Elapsed += new ElapsedEventHandler(this.mailTimer_Elapsed);
                mailTimer.Start();
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }
        private void startBenzo()
        {
            try
            {
                // The one-second tick lets the handler catch the first tick at or after 03:00:00.
                benzoTimer = new System.Timers.Timer(1000);
                benzoTimer.Elapsed += new ElapsedEventHandler(this.benzoTimer_Elapsed);
                benzoTimer.Start();
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }
        // Time of the previous benzo tick.
        private DateTime benzoLastTick = DateTime.Now;
        private void benzoTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            benzoTimer.Stop();
            try
            {
                DateTime curr = DateTime.Now;
                // Milliseconds are dropped. The restarted timer drifts and a tick can skip the
                // second 03:00:00, so the job runs on the first tick at or past 03:00:00.
                curr = new DateTime(curr.Year, curr.Month, curr.Day, curr.Hour, curr.Minute, curr.Second);
                DateTime needtime = new DateTime(curr.Year, curr.Month, curr.Day, 3, 0, 0);
                DateTime last = benzoLastTick;
                benzoLastTick = curr;
                // The job runs only on the tick that crosses 03:00:00. Example: previous tick
                // 02:59:59 and current tick 03:00:01 runs it; the next tick sees last 03:00:01 ≥
                // needtime and skips. benzoLastTick starts at construction time, so a server
                // started after 03:00 does not run the job until the next day.
                if (last >= needtime || curr < needtime) return;
                // The window is the whole previous local day, 00:00:00 to 23:59:59, converted to
                // UTC. There is no catch, so an exception leaves the handler after finally
                // restarts the timer.
                DateTime begin = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).AddDays(-1).ToUniversalTime();
                DateTime end = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59).AddDays(-1).ToUniversalTime();

                fmReportsClass reports = new fmReportsClass();
                reports.generateBenzoData(begin, end);
            }
            finally
            {
                benzoTimer.Start();
            }
        }

        private void startYandex()
        {
            try
            {
                fmYandexConfigClass yaConfig = new fmYandexConfigClass();
                // If loadConfig returns false no timer is created, and yandexTimer stays null;
                // stopServer uses ?. for this case.
                if (!yaConfig.loadConfig()) return;
                // The configured period is in seconds.
                yandexTimer = new System.Timers.Timer(1000 * yaConfig.period);
                yandexTimer.Elapsed += new ElapsedEventHandler(this.yandexTimer_Elapsed);
                yandexTimer.Start();
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }
        private void yandexTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            yandexTimer.Stop();
            try
            {
                sendToYandex();
            }
            finally
            {
                yandexTimer.Start();
            }
        }

        /// <summary>
        /// Runs only when ingit_maps.cfg exists. It POSTs "ping" to the local map service on port
        /// 8009 and reads the XML reply into fmIngitPingReplyInfoClass. ok means a restart is
        /// needed, and in that case the process is killed and started again.
        /// </summary>
        private void checkIngit()
        {
            string cfg = Application.StartupPath + "\\ingit_maps.cfg";
            if (!File.Exists(cfg)) return;
            bool ok = false;
            try
            {
                string url = "http://127.0.0.1:8009/getping";
                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(url);
                objRequest.Proxy = null;
                string sPostData = "ping";
                objRequest.Method = "POST";
                string data = sPostData;
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] byte1 = encoding.GetBytes(data);
                objRequest.ContentLength = byte1.Length;
                Stream newStream = objRequest.GetRequestStream();
                newStream.Write(byte1, 0, byte1.Length);
                string res_xml = "";
                HttpWebResponse resp = (HttpWebResponse)objRequest.GetResponse();
                using (Stream stream = resp.GetResponseStream())
                {
                    using (TextReader tr = new StreamReader(stream))
                    {
                        res_xml = tr.ReadToEnd();
                    }
                }

                StringReader strReader = new StringReader(res_xml);
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(fmIngitPingReplyInfoClass));
                fmIngitPingReplyInfoClass ingitPingInfo = (fmIngitPingReplyInfoClass)ser.Deserialize(strReader);
                if (ingitPingInfo != null)
                {
                    // A reply with ping true leaves ok false, so a live service is not restarted.
                    // A null deserialization result also leaves ok false.
                    ok = !ingitPingInfo.ping;
                }
                newStream.Close();
            }
            catch (Exception ex)
            {
                OnError(ex);
                // Any exception, such as a refused connection or unreadable XML, counts as a dead
                // service and triggers the restart.
                ok = true;
            }
            if (ok)
            {
                killIngit();
                initialIngit();
            }
        }

        private void mailTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            mailTimer.Stop();
            MySqlConnection conn = null;
            try
            {
                // A missing config, or any empty sender, login, password or server setting, ends
                // the tick before any database work.
                if ((Config == null) || (Config.MailConfig == null)) return;
                if ((string.IsNullOrEmpty(Config.MailConfig.fromAddress)) ||
                    (string.IsNullOrEmpty(Config.MailConfig.smtpLogin)) ||
                    (string.IsNullOrEmpty(Config.MailConfig.smtpPass)) ||
                    (string.IsNullOrEmpty(Config.MailConfig.smtpServer)))
                {
                    AddToLog("Внимание! Не заданы настройки для отправки отчетов по e-mail");
                    return;
                }
                conn = new MySqlConnection(getConnectionString());
                conn.Open();
                string query = string.Format("select uid,sendhour,reporttime,timezone,lastsend from fm_emailreport");
                MySqlDataAdapter da = new MySqlDataAdapter(query, conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                // The table is read on every tick, but an empty table returns before
                // currentReportHour is set.
                if (dt.Rows.Count == 0) return;

                // With a five-minute tick there are about twelve ticks per hour. Only the first
                // tick in a new clock hour gets past this check; for example a tick at 10:02 sets
                // 10, the tick at 10:07 returns, and the tick at 11:02 continues.
                if (currentReportHour == DateTime.Now.Hour) return;

                currentReportHour = DateTime.Now.Hour;
                List<long> uids = new List<long>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmEMailReport report = new fmEMailReport();
                    report.Uid = (long)dt.Rows[i]["uid"];
                    report.ReportSendHour = (int)dt.Rows[i]["sendhour"];
                    // reporttime is converted to text, parsed as int and cast to
                    // fmEMailReportTime. lastsend is parsed from its text form with the current
                    // culture.
                    report.ReportTime = (fmEMailReportTime)int.Parse(dt.Rows[i]["reporttime"].ToString());
                    report.timeZone = (int)dt.Rows[i]["timezone"];
                    report.LastSendTime = DateTime.Parse(dt.Rows[i]["lastsend"].ToString());
                    // checkSendTime picks out which reports are due. They are collected first, so
                    // the group tree is loaded only when at least one report is due.
                    if (report.checkSendTime())
                        uids.Add(report.Uid);
                }
                if (uids.Count == 0) return;
                fmObjectGroupsGroup og = new fmObjectGroupsGroup();
                // The groups are loaded once and passed to every report sent on this tick.
                og.loadAllGroups(true);
                for (int i = 0; i < uids.Count; i++)
                {
                    fmEMailReport report = new fmEMailReport();
                    report.Uid = uids[i];
                    // As with startPoll and loadAllGroups in this class, a null result from load
                    // is the only case that goes on to send.
                    if (report.load(ref conn) == null)
                        report.sendReport(og, ref conn);
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
            finally
            {
                if (conn != null) conn.Close();
                // Garbage collection is forced and finalizers are awaited after each run, before
                // the timer starts again.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                mailTimer.Start();
            }
        }

        private void startClearDB()
        {
            try
            {
                // The tick is one second long because dataBaseClearTimer_Elapsed matches exact
                // seconds. A task runs only if some tick lands in its second.
                dataBaseClearTimer = new System.Timers.Timer(1000);
                dataBaseClearTimer.Elapsed += new ElapsedEventHandler(this.dataBaseClearTimer_Elapsed);
                dataBaseClearTimer.Start();
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }
        #endregion

        #region Получение и обработка информации с почерка на Яндекс
        /// <summary>
        /// Joins each object with its group. On error, OnError is called and the table comes back
        /// as filled so far, possibly empty.
        /// </summary>
        public DataTable getTreeForYandex()
        {
            DataTable dt = new DataTable();
            MySqlConnection conn = new MySqlConnection(getConnectionString());
            try
            {
                conn.Open();
                MySqlDataAdapter da = new MySqlDataAdapter(
                    "select obj.uid as uid, obj.name as name, obj.imei as imei,obj.classtype as classtype, obj.sendtoyandex as send, grp.name as grpname,grp.uid as grpuid from fm_object as obj, fm_objectgroup as grp where obj.groupid=grp.uid",
                    conn);
                da.Fill(dt);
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
            return dt;
        }

        /// <summary>
        /// Clears sendtoyandex on every object, then sets it for the uids in the comma-separated
        /// list. Parts that do not parse as long are dropped; for example "5, x,12" becomes "in
        /// (5,12)". A null list, or one with no valid uid, leaves every object cleared.
        /// </summary>
        public void updateYandexObjects(string uids)
        {
            DataTable dt = new DataTable();
            MySqlConnection conn = new MySqlConnection(getConnectionString());
            try
            {
                conn.Open();
                using (MySqlCommand command = new MySqlCommand(string.Format("update fm_object set sendtoyandex=0"), conn))
                {
                    command.ExecuteNonQuery();
                    List<string> safeUids = new List<string>();
                    if (uids != null)
                    {
                        foreach (string part in uids.Split(','))
                        {
                            long uid;
                            // Writing the parsed value back with ToString normalizes entries, so
                            // "007" becomes 7.
                            if (long.TryParse(part.Trim(), out uid)) safeUids.Add(uid.ToString());
                        }
                    }
                    if (safeUids.Count > 0)
                    {
                        command.CommandText = string.Format("update fm_object set sendtoyandex=1 where uid in ({0})", string.Join(",", safeUids.ToArray()));
                        command.ExecuteNonQuery();
                    }
                }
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
        #endregion

        /// <summary>
        /// Each folder has its own try, so a missing Logs, Source or mailreport folder does not
        /// stop cleanup of the others.
        /// </summary>
        private void clearLogs()
        {
            try
            {
                string[] files;
                {
                    try
                    {
                        files = Directory.GetFiles(Application.StartupPath + "\\Logs");
                        deleteOldFiles(files);
                    }
                    catch
                    {
                    }
                    try
                    {
                        files = Directory.GetFiles(Application.StartupPath + "\\Source");
                        deleteOldFiles(files);
                    }
                    catch{ }
                    try
                    {
                        files = Directory.GetFiles(Application.StartupPath + "\\mailreport");
                        deleteOldFiles(files);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        private void deleteOldFiles(string[] files)
        {
            for (int i = 0; i < files.Length; i++)
            {
                try
                {
                    FileInfo fi = new FileInfo(files[i]);
                    // A file is deleted when its last write is more than Config.logDays days old.
                    // With logDays 30, a file last written 30.5 days ago is removed and one
                    // written 29 days ago is kept. Errors on a single file are skipped.
                    if ((DateTime.Now - fi.LastWriteTime).TotalDays > this.Config.logDays)
                    {
                        File.Delete(files[i]);
                    }
                }
                catch
                {
                }
            }
        }

        #region Очистка БД от устаревших записей
        /// <summary>
        /// Runs jobs at exact local times: log cleanup at 01:00:00, database pruning at 02:00:00,
        /// map restarts at 06:00:00 and 21:00:00, the passenger report at 17:43:00 when pass.cfg
        /// exists, and geocoder counters at every full hour. Because equality is used, a tick that
        /// skips the target second misses that job for the day. Only the pruning branch stops the
        /// timer; other jobs run while ticks keep arriving.
        /// </summary>
        private void dataBaseClearTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime curr = DateTime.Now;
            
            // Milliseconds are dropped so the equality checks below compare whole seconds.
            curr = new DateTime(curr.Year, curr.Month, curr.Day, curr.Hour, curr.Minute, curr.Second);
            DateTime needLogClearTime = new DateTime(curr.Year, curr.Month, curr.Day, 1, 0, 0);
            if (curr == needLogClearTime)
            {
                clearLogs();
            }

            DateTime NeedIngitSoftRestart = new DateTime(curr.Year, curr.Month, curr.Day, 6, 0, 0);
            DateTime NeedIngitSoftRestart2 = new DateTime(curr.Year, curr.Month, curr.Day, 21, 0, 0);
            if ((curr == NeedIngitSoftRestart) || (curr == NeedIngitSoftRestart2))
                initialIngit();

            DateTime timeToClear = new DateTime(curr.Year, curr.Month, curr.Day, 2, 0, 0);

            DateTime timeToBalloonFirmUpdate = new DateTime(curr.Year, curr.Month, curr.Day, 17, 43, 0);            
            if (curr == timeToBalloonFirmUpdate)
            {
                if (File.Exists(Application.StartupPath + "\\pass.cfg"))
                {
                    generatePassReport();
                }
            }

            try
            {
                // The counters are logged only when Google addressing is on, and only at minute 0,
                // second 0. Any error here, such as a null geoCoder, is ignored.
                if (Config.useGoogleAddress)
                {
                    if ((curr.Minute == 0) && (curr.Second == 0))
                        AddToLog(string.Format("Число обращений к адресным сервисам: Google: {0}, Yandex: {1}, Visicom:{2}, Nominatim: {3}", geoCoder.CounterGoogle, geoCoder.CounterYandex, geoCoder.CounterVisicom, geoCoder.CounterNominatim));
                }
            }
            catch
            {
            }
            
            // Every tick except 02:00:00 ends here.
            if (curr != timeToClear) return;
            {
                #region Очистка БД от устаревших записей
                // The timer is paused for the length of the pruning and restarted in finally.
                dataBaseClearTimer.Stop();
                MySqlConnection newConnection = new MySqlConnection(getConnectionString());
                AddToLog("Очистка устаревших данных по объектам");
                DateTime st = DateTime.Now;
                try
                {
                    newConnection.Open();
                    MySqlCommand newCommand = new MySqlCommand("", newConnection);                    
                    DateTime dt = DateTime.Now;
                    dt = dt.ToUniversalTime();
                    // The cutoff is the current UTC time minus ClearDBTime days. With ClearDBTime
                    // 90, rows dated 90 days ago or earlier are removed.
                    DateTime CurrDate = dt.AddDays(this.Config.ClearDBTime * -1);
                    try
                    {
                        // fm_1c_history is pruned by eventtime with <=, and fm_objtails by regtime
                        // with a strict <. Each has its own try, so one failing does not block the
                        // other.
                        string s = string.Format("delete from fm_1c_history where eventtime <='{0}'", CurrDate.ToString(DateTimeFormat));
                        newCommand.CommandTimeout = 180;
                        newCommand.CommandText = s;
                        newCommand.ExecuteNonQuery();
                    }
                    catch
                    {
                    }
                    try
                    {
                        string s = string.Format("delete from fm_objtails where regtime < '{0}'", CurrDate.ToString(DateTimeFormat));
                        newCommand.CommandTimeout = 180;
                        newCommand.CommandText = s;
                        newCommand.ExecuteNonQuery();
                    }
                    catch
                    {
                    }
                    debugLog(CurrDate.ToString());
                    fmObjectGroupsGroup og = new fmObjectGroupsGroup();
                    string res = og.loadAllGroups(ref newConnection);
                    // On a load error the method returns, and the finally still logs, refreshes
                    // statistics and restarts the timer.
                    if (res != null) { AddToLog("Ошибка очистки базы данных"); return; }
                    MySqlDataAdapter da = new MySqlDataAdapter("", newConnection);
                    DataTable dt2 = new DataTable();
                    // For every object in every group, the alarm ids referenced by old rows of
                    // fm_a<IMEI> are read first, those fm_alarms rows are deleted, and only then
                    // are the old rows deleted from fm_t<IMEI> and fm_a<IMEI>. Deleting fm_a first
                    // would lose the ids. A MySqlException skips to the next object.
                    for (int i = 0; i < og.Groups.Count; i++)
                    {
                        for (int j = 0; j < og.Groups[i].fmObjects.Count; j++)
                        {
                            string querystr = "";
                            try
                            {
                                // dt2 is reused for every object, so it is cleared before each
                                // fill.
                                dt2.Clear();
                                da.SelectCommand.CommandText = string.Format("select distinct alarmid from fm_a{0} where eventtime <='{1}'", og.Groups[i].fmObjects[j].IMEI, CurrDate.ToString(DateTimeFormat));
                                da.Fill(dt2);
                                debugLog(string.Format("Object: {0}. Points: {1}", og.Groups[i].fmObjects[j].Name, dt2.Rows.Count));
                                for (int k = 0; k < dt2.Rows.Count; k++)
                                {
                                    try
                                    {
                                        // A failed alarm delete is logged with its row index and
                                        // the remaining ids are still processed.
                                        querystr = string.Format("delete from fm_alarms where uid={0}", dt2.Rows[k]["alarmid"]);
                                        newCommand.CommandText = querystr;
                                        newCommand.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        debugLog(string.Format("in alarms delete. i={0}", k));
                                        OnError(ex);
                                    }
                                }
                                debugLog(string.Format("delete from fm_t"));
                                querystr = string.Format("delete from fm_t{0} where eventtime <='{1}'", og.Groups[i].fmObjects[j].IMEI, CurrDate.ToString(DateTimeFormat));
                                debugLog(querystr);
                                // The 180-second timeout covers large per-object point tables. It
                                // stays set for the fm_a delete that follows on the same command.
                                newCommand.CommandTimeout = 180;
                                newCommand.CommandText = querystr;
                                newCommand.ExecuteNonQuery();

                                debugLog(string.Format("delete from fm_a"));
                                querystr = string.Format("delete from fm_a{0} where eventtime <='{1}'", og.Groups[i].fmObjects[j].IMEI, CurrDate.ToString(DateTimeFormat));
                                newCommand.CommandText = querystr;
                                newCommand.ExecuteNonQuery();
                            }
                            catch (MySqlException)
                            {
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    OnError(ex);
                }
                finally
                {
                    // Runs on every exit from the pruning branch: logs the elapsed time, refreshes
                    // statistics, restarts the timer, closes the connection and forces a
                    // collection.
                    AddToLog(string.Format("Очистка устаревших данных по объектам закончена ({0})", DateTime.Now - st));
                    getStatistics();
                    dataBaseClearTimer.Start();
                    newConnection.Close();
                    newConnection = null;
                    GC.Collect();
                }
                #endregion
            }
        }

        private void generatePassReport()
        {
            AddToLog("Начало генерации отчета по пассажироперевозкам");
            DateTime st = DateTime.Now;
            try
            {
                // Every line of pass.cfg, read with the system default encoding, is passed as a
                // user entry.
                string[] data = File.ReadAllLines(Application.StartupPath + "\\pass.cfg", System.Text.Encoding.Default);
                List<string> users = new List<string>();
                users.AddRange(data);
                fmReportsClass reports = new fmReportsClass();
                // The window runs from 03:00 fifteen days back to 02:59:59 today, local time, then
                // converted to UTC. On 20 March that is 5 March 03:00:00 to 20 March 02:59:59.
                DateTime begin = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 3, 0, 0).AddDays(-15);
                DateTime end = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 2, 59, 59);
                reports.getPassReport(begin.ToUniversalTime(), end.ToUniversalTime(), users);
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
            // The finish time is logged even when generation failed.
            AddToLog(string.Format("Генерация отчета по пассажироперевозкам завершена: {0}", DateTime.Now - st));
        }
        #endregion

        #region Работа с подключениями клиентов и всякая мелочь
        /// <summary>
        /// Pushes the changed object to every connected client, then deletes the polling info held
        /// for its IMEI.
        /// </summary>
        private void PollCoord_needUpdateObjectsEvent(fmObject obj)
        {
            addLog("Update object " + obj.Name);
            object omob = obj;
            foreach (DictionaryEntry ssn in Clients)
            {
                ((fmClient)ssn.Value).updateObject(ref omob);
            }
            PollCoord.PollingInfo.deleteInfo(obj.IMEI);
        }
        private void PollCoord_lastCycleTime(DateTime time)
        {
            // Forwards the polling cycle time to subscribers of this server's lastCycleTime event,
            // if there are any.
            if (lastCycleTime != null) lastCycleTime(time);
        }

        public void stopServer()
        {
            // Users are disconnected before polling and the timers stop.
            disconnectAllUsers();
            try
            {
                // Everything in this try shares one empty catch, so an exception here skips the
                // remaining steps of the block, such as stopping GSM or the firmware. The steps
                // after the block still run.
                PollCoord.stopPoll();
                pingTimer.Stop();
                commandCheckTimer.Stop();
                // Worker threads are aborted before their timers stop; null threads and never-started benzo/yandex timers are skipped.
                if (mailThread != null) mailThread.Abort();
                mailTimer.Stop();
                if (benzoThread != null) benzoThread.Abort();
                benzoTimer?.Stop();
                if (yandexThread != null) yandexThread.Abort();
                yandexTimer?.Stop();
                if (clearDBThread != null) clearDBThread.Abort();
                dataBaseClearTimer.Stop();
                Connection.Close();

                ClientTerminateTimer.Stop();

                ConnectedTerminals.clear();
                // GSM is stopped only if it is configured and running.
                if ((GSMServer.Config != null) && (GSMServer.Started))
                    GSMServer.stopServer();
                try
                {
                    // kzTimer has its own try so that a failure here does not skip the firmware
                    // and kusp steps.
                    kzTimer.Stop();
                }
                catch
                {
                }
                if (firmware != null) firmware.stop();
                firmware = null;

                try
                {
                    if (kuspTimer != null)
                    {
                        kuspTimer.Stop();
                        // kuspTimer is cleared after stopping, so a second stopServer call passes
                        // the null check.
                        kuspTimer = null;
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }
            // Channel unregistration, the Started flag, closing the map, killing the map process
            // and stopping tbo_int run outside the big try, so they happen even if earlier stop
            // steps failed.
            this.unregisterChannels();
            Started = false;
            if (ingitMap != null) ingitMap.Close();
            try
            {
                killIngit();
            }
            catch { }
            if (tbo_int != null) tbo_int.tbo_integr_stop();
            AddToLog("Остановка сервера");
        }
        #endregion
    }
}
