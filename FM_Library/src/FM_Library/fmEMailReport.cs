namespace FM_Library
{
    using ZenlaTor;
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// One subscription record. A caller sets Uid and calls load with an open connection, or fills
    /// the fields and calls save or update, which open their own connections. Instances are marked
    /// serializable, so every public field, including the object list and filter, is part of the
    /// serialized state.
    /// </summary>
    [Serializable]
    public class fmEMailReport
    {
        /// <summary>
        /// Primary key of the fm_emailreport row. It is also the repid of the child rows and part
        /// of the filter file name, so it must be set before load, update, delete or sendReport;
        /// save overwrites it with the newly generated key.
        /// </summary>
        public long Uid;
        public string Name = "";
        /// <summary>
        /// Owner user id. sendReport and getAllDrivers load this user to get the group id that the
        /// report builders and the driver query receive.
        /// </summary>
        public long UserId;

        /// <summary>
        /// Objects included in every report. Their Uid values are what saveObjects writes;
        /// loadObjects rebuilds the list and keeps only objects whose loadObject call succeeds.
        /// </summary>
        public List<fmObject> Objects = new List<fmObject>();
        /// <summary>
        /// Report types to generate. sendReport walks this list in order and each entry produces at
        /// most one file, so a type listed twice is generated twice.
        /// </summary>
        public List<fmEMailReportType> ReportTypes = new List<fmEMailReportType>();
        /// <summary>
        /// Send period. Daily sends on any day, weekly only on Mondays and monthly only on the
        /// first day of a month; the window length in sendReport follows the same choice.
        /// </summary>
        public fmEMailReportTime ReportTime = fmEMailReportTime.ET_EveryDay;

        /// <summary>
        /// Hour of day, in the zone-shifted clock, at which the report is due. It is compared with
        /// DateTime.Hour, which is 0 to 23, so a value outside that range never matches and the
        /// report is never sent.
        /// </summary>
        public int ReportSendHour = 0;
        /// <summary>
        /// Recipient list separated by semicolons. sendReport splits it on ';' and skips empty
        /// pieces; spaces around addresses are not trimmed.
        /// </summary>
        public string EMails = "";
        /// <summary>
        /// Offset in whole hours added to UTC to get the subscription's clock. For example, UTC
        /// 03:00 with timeZone 5 gives 08:00, and 08 is the hour compared with ReportSendHour.
        /// </summary>
        public int timeZone = 5;
        /// <summary>
        /// Export format passed unchanged to every exportReport call. save and update always write
        /// this field, so the column default declared in the create statement is never what this
        /// class stores.
        /// </summary>
        public string reportForm = "Excel";

        /// <summary>
        /// Time of the last successful mailing, kept in the zone-shifted clock. checkSendTime and
        /// sendReport compare only its day or month number with the current one.
        /// </summary>
        public DateTime LastSendTime;

        /// <summary>
        /// Optional alarm filter. When present, save and update write it to
        /// mailreport\filter{Uid}.rpt, the file the ET_Master branch of sendReport reads back.
        /// </summary>
        public fmAlarmFilterClass filter = null;

        public fmEMailReport()
        { }

        /// <summary>
        /// Fills the header fields for the current Uid through the caller's open connection, then
        /// rebuilds Objects and ReportTypes. Returns null on success, a not-found message when no
        /// row matches, or the exception message after logging it; a failure part-way leaves the
        /// fields set before the failing step already changed.
        /// </summary>
        public string load(ref MySqlConnection conn)
        {
            string res = null;
            try
            {
                // Uid is a long, so the formatted query always carries a plain numeric literal.
                string sql_text = string.Format("select * from fm_emailreport where uid={0}", this.Uid);
                MySqlDataAdapter adapter = new MySqlDataAdapter(sql_text, conn);
                DataTable table = new DataTable();
                adapter.Fill(table);
                // Returns before touching any field or list, so an unknown Uid leaves the instance
                // as it was.
                if (table.Rows.Count == 0) return "Отчет не найден";
                // The (int) cast unboxes, so the column must come back as a 32-bit integer; any
                // other column type throws InvalidCastException and ends in the catch below.
                this.ReportSendHour = (int)table.Rows[0]["sendhour"];
                // Reading through ToString and int.Parse accepts any integer column type; the
                // integer is cast to the enum without checking that it is a defined value.
                this.ReportTime = (fmEMailReportTime)int.Parse(table.Rows[0]["reporttime"].ToString());
                this.EMails = table.Rows[0]["emails"].ToString();
                this.reportForm = table.Rows[0]["form"].ToString();
                this.Name = table.Rows[0]["name"].ToString();
                this.timeZone = (int)table.Rows[0]["timezone"];
                // A NULL lastsend arrives as DBNull, whose text is empty, so DateTime.Parse throws
                // and the object and type lists are not loaded.
                this.LastSendTime = DateTime.Parse(table.Rows[0]["lastsend"].ToString());
                this.UserId = Convert.ToInt64(table.Rows[0]["userid"]);

                // The child loads run after the header is read, so a missing header row returns
                // early with Objects and ReportTypes untouched; both use the same open connection
                // and the current Uid.
                loadObjects(ref conn);
                loadTypes(ref conn);
            }
            catch (Exception ee)
            {
                fmServer.OnError(ee);
                res = ee.Message;
            }
            finally
            { }

            return res;
        }

        /// <summary>
        /// Inserts this subscription as a new row on its own connection, creating the table first
        /// when absent, and sets Uid to the generated key. Calling it twice inserts two rows.
        /// Returns null on success or the exception message after logging it.
        /// </summary>
        public string save()
        {
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            string res = null;
            try
            {
                conn.Open();
                // Sets the last send to yesterday's midnight so the first check can pass. Saved on
                // the 10th, LastSendTime becomes the 9th 00:00; on the 10th at the send hour the
                // daily rule sees day 10 against day 9 and sends.
                this.LastSendTime = DateTime.Now.Date.AddDays(-1);
                // The AUTO_INCREMENT key is what LAST_INSERT_ID reports below; string.Format with
                // no arguments returns the text unchanged.
                string sql_text = string.Format("create table if not exists fm_emailreport(uid bigint AUTO_INCREMENT, name varchar(100),sendhour int default 0, reporttime int default 0, emails text, form varchar(100) default 'pdf',timezone int default 5, lastsend datetime, userid bigint, PRIMARY KEY (uid)) CHARACTER SET=utf8");
                MySqlCommand com = new MySqlCommand(sql_text, conn);
                com.ExecuteNonQuery();

                // Numbers and the formatted lastsend are written into the SQL text, while the
                // three free-text fields go through parameters; the ?? "" lets a null string be
                // stored as empty text.
                com.CommandText = string.Format("insert into fm_emailreport(sendhour,reporttime,emails,timezone,lastsend,form,name,userid) values({0},{1},@emails,{2},'{3}',@form,@name,{4})", this.ReportSendHour, (int)this.ReportTime, this.timeZone, this.LastSendTime.ToString(fmServer.DateTimeFormat), this.UserId);
                com.Parameters.AddWithValue("@emails", this.EMails ?? "");
                com.Parameters.AddWithValue("@form", this.reportForm ?? "");
                com.Parameters.AddWithValue("@name", this.Name ?? "");
                com.ExecuteNonQuery();
                // LAST_INSERT_ID is tracked per MySQL connection, so this must run on the same
                // open connection as the insert and before any other insert on it.
                com.CommandText = "select LAST_INSERT_ID()";
                long reportId = Convert.ToInt64(com.ExecuteScalar());
                // Uid has to hold the new key before the child rows are written, because
                // saveObjects and saveTypes use it as repid.
                Uid = reportId;

                // Each helper returns null in the code shown, so res ends as saveTypes' result; an
                // exception in either one skips the filter file and goes to the catch.
                res = saveObjects(ref conn);
                res = saveTypes(ref conn);

                if (filter != null)
                {
                    // The folder under the program's startup path is created on demand; it is the
                    // same folder sendReport uses for generated files and reads filter files from.
                    if (!Directory.Exists(Application.StartupPath + "\\mailreport")) Directory.CreateDirectory(Application.StartupPath + "\\mailreport");
                    filter.saveFilter(Application.StartupPath + "\\mailreport\\filter" + Uid.ToString() + ".rpt");
                }
            }
            catch (Exception ee)
            {
                fmServer.OnError(ee);
                res = ee.Message;
            }
            finally
            {
                // Runs whether Open, a command or the file write failed, so the connection created
                // above is closed on every path.
                conn.Close();
            }

            return res;
        }

        /// <summary>
        /// Rewrites the existing row for Uid on its own connection, then replaces the child rows by
        /// deleting all of them and inserting the current lists. Returns null on success or the
        /// exception message after logging it; an update for a Uid with no row changes nothing in
        /// the header.
        /// </summary>
        public string update()
        {
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            string res = null;
            try
            {
                conn.Open();
                // The placeholders are not in argument order: {2} is Uid in the where clause while
                // {3}, {4} and {5} are timeZone, lastsend and UserId, so indices must stay aligned
                // with the argument list when editing.
                string sql_text = string.Format("update fm_emailreport set sendhour={0}, reporttime={1}, emails=@emails, timezone={3}, lastsend='{4}', form=@form, name=@name, userid={5} where uid={2}", ReportSendHour, (int)ReportTime, Uid, this.timeZone, this.LastSendTime.ToString(fmServer.DateTimeFormat), this.UserId);
                MySqlCommand com = new MySqlCommand(sql_text, conn);
                com.Parameters.AddWithValue("@emails", this.EMails ?? "");
                com.Parameters.AddWithValue("@form", this.reportForm ?? "");
                com.Parameters.AddWithValue("@name", this.Name ?? "");
                com.ExecuteNonQuery();

                // Deleting first and reinserting afterwards makes the stored lists match Objects
                // and ReportTypes exactly, with no duplicates left from earlier saves.
                com.CommandText = string.Format("delete from fm_emailreportobj where repid={0}", Uid);
                com.ExecuteNonQuery();
                com.CommandText = string.Format("delete from fm_emailreporttypes where repid={0}", Uid);
                com.ExecuteNonQuery();

                // Both helpers reuse the open connection and the unchanged Uid as repid.
                res = saveObjects(ref conn);
                res = saveTypes(ref conn);

                // Rewrites the same filter{Uid}.rpt file that save creates, replacing its content.
                if (filter != null)
                {
                    if (!Directory.Exists(Application.StartupPath + "\\mailreport")) Directory.CreateDirectory(Application.StartupPath + "\\mailreport");
                    filter.saveFilter(Application.StartupPath + "\\mailreport\\filter" + Uid.ToString() + ".rpt");
                }
            }
            catch (Exception ee)
            {
                fmServer.OnError(ee);
                res = ee.Message;
            }
            finally
            {
                conn.Close();
            }

            return res;
        }

        /// <summary>
        /// Removes the header row and both sets of child rows for Uid on its own connection.
        /// Returns null on success or the exception message; the filter file written by save or
        /// update is not touched here.
        /// </summary>
        public string delete()
        {
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            string res = null;
            try
            {
                conn.Open();
                string sql_text = string.Format("delete from fm_emailreport where uid={0}", Uid);
                MySqlCommand com = new MySqlCommand(sql_text, conn);
                // The header is deleted first; if a later child delete throws, the header is
                // already gone and the error message is returned.
                com.ExecuteNonQuery();

                com.CommandText = string.Format("delete from fm_emailreportobj where repid={0}", Uid);
                com.ExecuteNonQuery();
                com.CommandText = string.Format("delete from fm_emailreporttypes where repid={0}", Uid);
                com.ExecuteNonQuery();
            }
            catch (Exception ee)
            {
                fmServer.OnError(ee);
                res = ee.Message;
            }
            finally
            {
                conn.Close();
            }

            return res;
        }

        /// <summary>
        /// Replaces Objects with the objects listed for Uid, loading each one fully through
        /// fmObject.loadObject on the same connection. Objects whose load returns false are left
        /// out, so ids of removed objects drop from the list. Returns null on every path;
        /// exceptions reach load's catch.
        /// </summary>
        private string loadObjects(ref MySqlConnection conn)
        {
            string res = null;

            // Clearing first means a subscription with no child rows ends with an empty list
            // rather than stale entries.
            Objects.Clear();

            string sql_text = string.Format("select objid from fm_emailreportobj where repid={0}", Uid);
            MySqlDataAdapter adapter = new MySqlDataAdapter(sql_text, conn);
            DataTable table = new DataTable();
            adapter.Fill(table);
            if (table.Rows.Count == 0) return res;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                fmObject object_ = new fmObject();
                // The (long) unbox matches the bigint objid column that saveObjects declares.
                object_.Uid = (long)table.Rows[i]["objid"];
                if (object_.loadObject(ref conn)==true)
                    Objects.Add(object_);
            }

            return res;
        }

        /// <summary>
        /// Writes one repid/objid row per object for the current Uid. Returns null; with an empty
        /// Objects list neither the create nor any insert runs.
        /// </summary>
        private string saveObjects(ref MySqlConnection conn)
        {
            string res = null;

            for (int i = 0; i < Objects.Count; i++)
            {
                // The create runs on every iteration; if not exists makes the repeats no-ops, and
                // the repid index serves the where repid lookups used in load, update and delete.
                string sql_text = string.Format("create table if not exists fm_emailreportobj(repid bigint,objid bigint,index repid_idx(repid)) CHARACTER SET=utf8");
                MySqlCommand com = new MySqlCommand(sql_text, conn);
                com.ExecuteNonQuery();

                // Both values are longs, so the formatted statement contains only numeric
                // literals.
                com.CommandText = string.Format("insert into fm_emailreportobj (repid, objid) values({0},{1})", Uid, Objects[i].Uid);
                com.ExecuteNonQuery();
            }

            return res;
        }

        /// <summary>
        /// Replaces ReportTypes with the integer types stored for Uid. Each row is converted inside
        /// its own try, so a row that fails is logged and skipped while the others still load.
        /// Returns null on every path.
        /// </summary>
        private string loadTypes(ref MySqlConnection conn)
        {
            string res = null;

            ReportTypes.Clear();

            string sql_text = string.Format("select reptype from fm_emailreporttypes where repid={0}", Uid);
            MySqlDataAdapter adapter = new MySqlDataAdapter(sql_text, conn);
            DataTable table = new DataTable();
            adapter.Fill(table);
            if (table.Rows.Count == 0) return res;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                try
                {
                    // The (int) unbox matches the int reptype column declared in saveTypes; the
                    // enum cast does not reject undefined values, and such an entry matches no
                    // branch in sendReport.
                    int t = (int)table.Rows[i]["reptype"];
                    fmEMailReportType object_ = (fmEMailReportType)t;
                    ReportTypes.Add(object_);
                }
                catch (Exception ee)
                {
                    fmServer.OnError(ee);
                }
            }

            return res;
        }
        /// <summary>
        /// Writes one repid/reptype row per entry for the current Uid, storing the enum's integer
        /// value. Returns null; with an empty list nothing, not even the table, is created.
        /// </summary>
        private string saveTypes(ref MySqlConnection conn)
        {
            string res = null;

            for (int i = 0; i < ReportTypes.Count; i++)
            {
                // Like saveObjects, the create repeats each iteration and if not exists makes it
                // harmless.
                string sql_text = string.Format("create table if not exists fm_emailreporttypes(repid bigint,reptype int,index repid_idx(repid)) CHARACTER SET=utf8");
                MySqlCommand com = new MySqlCommand(sql_text, conn);
                com.ExecuteNonQuery();

                com.CommandText = string.Format("insert into fm_emailreporttypes (repid, reptype) values({0},{1})", Uid, (int)ReportTypes[i]);
                com.ExecuteNonQuery();
            }

            return res;
        }

        /// <summary>
        /// Drops the time of day, keeping the calendar date; for example 15 May 14:37:12 becomes 15
        /// May 00:00:00.
        /// </summary>
        private DateTime cutDateToDays(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
        }
        /// <summary>
        /// Drops minutes and seconds; for example 14:37:12 becomes 14:00:00. Day, month and weekday
        /// never change, so the period rules that call it get the same answers with or without it.
        /// </summary>
        private DateTime cutDateToHours(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
        }

        /// <summary>
        /// Tells whether the report is due now without generating anything, using the same rules
        /// sendReport applies before it builds files. It returns true only when the zone-shifted
        /// hour equals ReportSendHour and the period rule finds no send yet for the current day,
        /// Monday or month.
        /// </summary>
        public bool checkSendTime()
        {
            bool res = false;
            DateTime now = DateTime.Now.ToUniversalTime();
            // For example, UTC 02:30 with timeZone 5 becomes 07:30, so the report is only due
            // while the shifted clock reads hour 7 if ReportSendHour is 7.
            now = now.AddHours(timeZone);
            if (now.Hour!=ReportSendHour) return res;
            bool needSend = false;

            TimeSpan diff = now - LastSendTime;

            switch (ReportTime)
            {
                // Daily rule: due when the day-of-month differs from that of LastSendTime. Last
                // sent on the 14th at 07:05, a check on the 15th at 07:10 sees 15 against 14 and
                // returns true; a second check on the 15th sees 15 against 15 and returns false.
                case fmEMailReportTime.ET_EveryDay:
                    if (now.Day == LastSendTime.Day)
                        needSend = false;
                    else
                    {
                        needSend = true;
                    }
                    break;
                // Weekly rule: due only on Monday and only if LastSendTime's day-of-month differs
                // from today's, so a second call on the same Monday after a send returns false.
                case fmEMailReportTime.ET_EveryWeek:
                    now = cutDateToHours(now);
                    if (now.DayOfWeek != DayOfWeek.Monday)
                        needSend = false;
                    else if (now.Day == LastSendTime.Day)
                    {
                        needSend = false;
                    }
                    else
                    {
                        needSend = true;
                    }
                    break;
                // Monthly rule: due only on day 1 and only if LastSendTime's month number differs.
                // Last sent on 1 March, a check on 1 April compares 4 with 3 and returns true.
                case fmEMailReportTime.ET_EveryMonth:
                    now = cutDateToHours(now);
                    if (now.Day != 1)
                        needSend = false;
                    else if (now.Month == LastSendTime.Month)
                    {
                        needSend = false;
                    }
                    else
                    {
                        needSend = true;
                    }
                    break;
            }

            // A ReportTime value with no case leaves needSend false, so such a subscription is
            // never due.
            return needSend;
        }

        /// <summary>
        /// Runs the whole scheduled job once: it re-checks the hour and period, derives the report
        /// window and title, builds one file per report type using the caller's open connection and
        /// object tree, mails the files, then deletes them. It returns null on every path; errors
        /// are logged through fmServer.OnError, and when mailing does not fully succeed
        /// LastSendTime stays unchanged, so a later call within the same hour tries again.
        /// </summary>
        public string sendReport(fmObjectGroupsGroup allObjectsGroup, ref MySqlConnection conn)
        {
            string res = null;

            try
            {
                DateTime now = DateTime.Now.ToUniversalTime();
                now = now.AddHours(timeZone);
                fmServer.debugLog(string.Format("now hour: {0}, send hour: {1}", now.Hour, ReportSendHour));
                // Returning before any work keeps calls outside the send hour cheap; the hour uses
                // the same zone-shifted clock as checkSendTime.
                if (now.Hour != ReportSendHour) return res;
                bool needSend = false;

                string title = "";

                // A single address helper is created once and passed by reference to every parking
                // report call, so all objects share it.
                FM_Address address = new FM_Address();

                // These defaults only survive when no send is due, and then the method returns at
                // the needSend check before they are used.
                DateTime begin = DateTime.Now;
                DateTime end = DateTime.Now;

                TimeSpan diff = now - LastSendTime;

                switch (ReportTime)
                {
                    // Daily window: the 24 hours ending one second before today's send hour. With
                    // ReportSendHour 8 on 15 May, end starts as 15 May 08:00, begin becomes 14 May
                    // 08:00 and end becomes 15 May 07:59:59.
                    case fmEMailReportTime.ET_EveryDay:
                        if (now.Day == LastSendTime.Day)
                            needSend = false;
                        else
                        {
                            needSend = true;
                            end = new DateTime(now.Year, now.Month, now.Day, ReportSendHour, 0, 0);
                            begin = end.AddDays(-1);
                            end = end.AddSeconds(-1);
                        }
                        // The title uses begin's date, so the example above is titled with 14 May;
                        // day and month names come from the current culture.
                        title = "За " + begin.ToString("dddd, dd MMMM yyyy");
                        break;
                    // Weekly window: seven days ending one second before the Monday send hour.
                    // With ReportSendHour 8 on Monday 20 May, begin is 13 May 08:00 and end is 20
                    // May 07:59:59.
                    case fmEMailReportTime.ET_EveryWeek:
                        now = cutDateToHours(now);
                        if (now.DayOfWeek != DayOfWeek.Monday)
                            needSend = false;
                        else if (now.Day == LastSendTime.Day)
                        {
                            needSend = false;
                        }
                        else
                        {
                            needSend = true;
                            end = new DateTime(now.Year, now.Month, now.Day, ReportSendHour, 0, 0);
                            begin = end.AddDays(-7);
                            end = end.AddSeconds(-1);
                        }
                        // The weekly title names both ends of the window, with the year only after
                        // the end date.
                        title = "С " + begin.ToString("dddd, dd MMMM") + " по " + end.ToString("dddd, dd MMMM yyyy");
                        break;
                    // Monthly window: one calendar month ending one second before the send hour on
                    // day 1. With ReportSendHour 8 on 1 June, begin is 1 May 08:00 and end is 1
                    // June 07:59:59.
                    case fmEMailReportTime.ET_EveryMonth:
                        now = cutDateToHours(now);
                        if (now.Day != 1)
                            needSend = false;
                        else if (now.Month == LastSendTime.Month)
                        {
                            needSend = false;
                        }
                        else
                        {
                            needSend = true;
                            end = new DateTime(now.Year, now.Month, now.Day, ReportSendHour, 0, 0);
                            begin = end.AddMonths(-1);
                            end = end.AddSeconds(-1);
                        }
                        // The monthly title names begin's month and year, which is the month that
                        // just ended.
                        title = "За " + begin.ToString("MMMM yyyy");
                        break;
                }

                // Nothing has been created or logged yet, so a period that is not due leaves no
                // trace apart from the debug line above.
                if (!needSend) return res;

                // These fixed values are handed unchanged to the distance, fueling, overview and
                // weight builders and to the master filter table; their meaning is defined by
                // those callees.
                int minParkingDuration = 50;

                int UpSpeedThreshold = 200;
                int UpTimeThreshold = 5;

                // Collects the path of every exported file; only paths that exist on disk when
                // mailing starts become attachments.
                List<string> reports = new List<string>();

                fmServer.debugLog(string.Format("begin: {0}, end: {1}, needSend: {2}", begin, end, needSend));
                fmReportsClass fmRep = new fmReportsClass();
                // Generated files are written next to the stored filter files and deleted after
                // mailing.
                string tmpdir = Application.StartupPath + "\\mailreport";
                if (!Directory.Exists(tmpdir)) Directory.CreateDirectory(tmpdir);

                fmUserGroupsGroup ugg = new fmUserGroupsGroup();
                ugg.loadAllGroups();
                // The return value of owner.load is not checked; owner.GroupId is what most report
                // builders below receive.
                fmUser owner = new fmUser();
                owner.Uid = this.UserId;
                owner.load();

                // Builds a space-separated list of object names, with a trailing space, used only
                // in the start-of-report log line.
                string objects = "";
                int a = 0;
                while (a < Objects.Count)
                {
                    objects += Objects[a].Name + " ";
                    a++;
                }

                a = 0;
                // Each entry is compared with every type in turn; the enum values differ, so at
                // most one branch runs per entry, and an entry with no branch only writes the
                // start log line.
                while (a < ReportTypes.Count)
                {
                    // begin and end are local to the subscription's zone; subtracting timeZone hours
                    // converts them to UTC, and every data call below receives these
                    // converted values together with timeZone.
                    string id = string.Format("Получение отчета по e-mail. Тип отчета: {3}. Since {1} to {2}. Objects: {0}", objects, begin.AddHours(-timeZone), end.AddHours(-timeZone), ReportTypes[a]);

                    // addToLogAction appends this line to the day's client action log under the
                    // program folder.
                    addToLogAction(string.Format("Начало выполнения: {0}.", id));

                    // Fuel report: one fuel record per object, and a file only when at least one
                    // object reports sensor data.
                    if (ReportTypes[a] == fmEMailReportType.ET_Fuel)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        List<fmFuelObjectInfo> fuelDatas = new List<fmFuelObjectInfo>();
                        int reportsCount = 0;
                        // Every object's record is added even when it has no sensors, so the form
                        // receives the full object list in Objects order.
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            fmFuelObjectInfo fuel = fmRep.getObjectFuelReport(Objects[i], begin.AddHours(-timeZone), end.AddHours(-timeZone), ref conn, timeZone, owner.GroupId, true);
                            fuelDatas.Add(fuel);
                            reportsCount += fuel.sensorsInfo.Count;
                        }
                        // reportsCount sums sensor entries over all objects, so one object with
                        // two sensors is enough for a file.
                        if (reportsCount > 0)
                        {
                            fmNewFuelReportForm2 fuelReport = new fmNewFuelReportForm2();
                            // The form gets the unshifted window, the one its reader sees, while
                            // the data calls above received the UTC-shifted window.
                            fuelReport.PrevSinceDate = begin;
                            fuelReport.PrevToDate = end;
                            fuelReport.SplitCheckBox.Checked = true;
                            fuelReport.GraphcheckBox.Checked = true;
                            fuelReport.generateReport(fuelDatas);
                            // File names are a type prefix plus the current local time; for
                            // example a fuel file exported at 08:03:12 on 15 May 2024 starts as
                            // fuel_report_150524_080312.
                            string FileName = tmpdir + "\\fuel_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            // exportReport takes the name by reference, so the value added to
                            // reports below is whatever name it leaves after the call.
                            fuelReport.exportReport(ref FileName, reportForm);
                            fmServer.debugLog("quit from export");
                            reports.Add(FileName);
                            // The form is disposed right after export because it is only used to
                            // render the file.
                            fuelReport.Dispose();
                            fuelReport = null;
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Full fuel report: the same per-object fuel data as the fuel report, but the
                    // form also receives the object list.
                    if (ReportTypes[a] == fmEMailReportType.ET_FullFuel)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        List<fmFuelObjectInfo> fuelDatas = new List<fmFuelObjectInfo>();
                        int reportsCount = 0;
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            fmFuelObjectInfo fuel = fmRep.getObjectFuelReport(Objects[i], begin.AddHours(-timeZone), end.AddHours(-timeZone), ref conn, timeZone, owner.GroupId, true);
                            fuelDatas.Add(fuel);
                            reportsCount += fuel.sensorsInfo.Count;
                        }
                        if (reportsCount > 0)
                        {
                            fmNewFullFuelReportForm2 fullFuelReport = new fmNewFullFuelReportForm2();
                            fullFuelReport.PrevSinceDate = begin;
                            fullFuelReport.PrevToDate = end;
                            fullFuelReport.SplitCheckBox.Checked = true;
                            fullFuelReport.GraphcheckBox.Checked = true;
                            fullFuelReport.generateReport(fuelDatas, Objects);
                            string FileName = tmpdir + "\\full_fuel_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            fullFuelReport.exportReport(ref FileName, reportForm);
                            fmServer.debugLog("quit from export");
                            fullFuelReport.Dispose();
                            fullFuelReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Distance report: per-day distance records stored in a Hashtable keyed by
                    // object Uid, so two objects with the same Uid keep only the later list.
                    if (ReportTypes[a] == fmEMailReportType.ET_Distance)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        Hashtable fuelDatas = new Hashtable();
                        int reportsCount = 0;
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            List<DistanceDayReportClass> dist = fmRep.getObjectDistanceReport(Objects[i], begin.AddHours(-timeZone), end.AddHours(-timeZone), timeZone, minParkingDuration, UpSpeedThreshold, UpTimeThreshold, ref conn, false, fmReportTypeEnum.RT_Distance, owner.GroupId);
                            fuelDatas[Objects[i].Uid] = dist;
                            // The count is the total number of day records, so any object with at
                            // least one day produces a file.
                            reportsCount += dist.Count;
                        }
                        if (reportsCount > 0)
                        {
                            fmNewDistReportForm distReport = new fmNewDistReportForm();
                            distReport.PrevSinceDate = begin;
                            distReport.PrevToDate = end;
                            distReport.SplitCheckBox.Checked = true;
                            distReport.generateReport(fuelDatas, Objects);
                            string FileName = tmpdir + "\\distance_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            distReport.exportReport(ref FileName, reportForm);
                            distReport.Dispose();
                            reports.Add(FileName);
                            distReport = null;
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Parking report: parking records per object, with addresses resolved through
                    // the shared address helper.
                    if (ReportTypes[a] == fmEMailReportType.ET_Parking)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        Hashtable fuelDatas = new Hashtable();
                        int reportsCount = 0;
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            List<fmParkingDayReportClass> parking = fmRep.getObjectParkingReport(Objects[i], ref conn, begin.AddHours(-timeZone), end.AddHours(-timeZone), timeZone, true, ref address, owner.GroupId);
                            fuelDatas[Objects[i].Uid] = parking;
                            reportsCount += parking.Count;
                        }
                        if (reportsCount > 0)
                        {
                            fmNewParkingReportForm parkingReport = new fmNewParkingReportForm();
                            parkingReport.PrevSinceDate = begin;
                            parkingReport.PrevToDate = end;
                            // The form's minimum parking setting is fixed at 5 before the report
                            // is generated.
                            parkingReport.MinParkingUpDown.Value = 5;
                            parkingReport.generateReport(fuelDatas, Objects);
                            string FileName = tmpdir + "\\parking_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            parkingReport.exportReport(ref FileName, reportForm);
                            parkingReport.Dispose();
                            parkingReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Fueling report: one fueling record per object, counted by its Fuelings
                    // entries, so a file appears only when some object had a fueling event in the
                    // window.
                    if (ReportTypes[a] == fmEMailReportType.ET_Fueling)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        Hashtable fuelDatas = new Hashtable();
                        int reportsCount = 0;
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            fmFuelingDayReportClass fueling = fmRep.getFuelingReport(Objects[i], ref conn, begin.AddHours(-timeZone), end.AddHours(-timeZone), timeZone, minParkingDuration, UpSpeedThreshold, UpTimeThreshold, owner.GroupId);
                            fuelDatas[Objects[i].Uid] = fueling;
                            reportsCount += fueling.Fuelings.Count;
                        }
                        if (reportsCount > 0)
                        {
                            fmNewFuelingReportForm fuelingReport = new fmNewFuelingReportForm();
                            fuelingReport.PrevSinceDate = begin;
                            fuelingReport.PrevToDate = end;
                            fuelingReport.generateReport(fuelDatas, Objects);
                            string FileName = tmpdir + "\\fueling_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            fuelingReport.exportReport(ref FileName, reportForm);
                            fuelingReport.Dispose();
                            fuelingReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Engine-hours report: per-day records per object in a Hashtable keyed by
                    // object Uid, counted by days.
                    if (ReportTypes[a] == fmEMailReportType.ET_MotoHours)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        Hashtable fuelDatas = new Hashtable();
                        int reportsCount = 0;
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            List<DistanceDayReportClass> moto = fmRep.getObjectMotoReport(Objects[i], begin.AddHours(-timeZone), end.AddHours(-timeZone), timeZone, ref conn, owner.GroupId);
                            fuelDatas[Objects[i].Uid] = moto;
                            reportsCount += moto.Count;
                        }
                        if (reportsCount > 0)
                        {
                            fmNewMotoReportForm motoReport = new fmNewMotoReportForm();
                            motoReport.PrevSinceDate = begin;
                            motoReport.PrevToDate = end;
                            motoReport.SplitCheckBox.Checked = true;
                            motoReport.generateReport(fuelDatas, Objects);
                            string FileName = tmpdir + "\\moto_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            motoReport.exportReport(ref FileName, reportForm);
                            motoReport.Dispose();
                            motoReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Counter report: per-day counter records per object; the last argument of the
                    // builder is passed as false.
                    if (ReportTypes[a] == fmEMailReportType.ET_Counters)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        Hashtable fuelDatas = new Hashtable();
                        int reportsCount = 0;
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            List<CounterDayReportClass> counters = fmRep.getObjectCounterReport2(Objects[i], begin.AddHours(-timeZone), end.AddHours(-timeZone), timeZone, ref conn, false);
                            fuelDatas[Objects[i].Uid] = counters;
                            reportsCount += counters.Count;
                        }
                        if (reportsCount > 0)
                        {
                            fmNewCounterReportForm counterReport = new fmNewCounterReportForm();
                            counterReport.PrevSinceDate = begin;
                            counterReport.PrevToDate = end;
                            counterReport.SplitCheckBox.Checked = true;
                            // Both split and subtotal options are switched on before generation.
                            counterReport.UseSubcheckBox.Checked = true;
                            counterReport.generateReport(fuelDatas, Objects);
                            string FileName = tmpdir + "\\counter_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            counterReport.exportReport(ref FileName, reportForm);
                            counterReport.Dispose();
                            counterReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Overview report: one summary per object.
                    if (ReportTypes[a] == fmEMailReportType.ET_Overview)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        Hashtable fuelDatas = new Hashtable();
                        int reportsCount = 0;
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            OverviewReportClass overview = fmRep.getOverviewObjectReport(Objects[i], begin.AddHours(-timeZone), end.AddHours(-timeZone), timeZone, minParkingDuration, UpSpeedThreshold, UpTimeThreshold, ref conn, owner.GroupId);
                            fuelDatas[Objects[i].Uid] = overview;
                            // The count grows once per object whatever the summary holds, so a
                            // file is produced whenever Objects is not empty.
                            reportsCount++;
                        }
                        if (reportsCount > 0)
                        {
                            fmNewOverviewReportForm overviewReport = new fmNewOverviewReportForm();
                            overviewReport.PrevSinceDate = begin;
                            overviewReport.PrevToDate = end;
                            overviewReport.generateReport(fuelDatas, Objects);
                            string FileName = tmpdir + "\\overview_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            overviewReport.exportReport(ref FileName, reportForm);
                            overviewReport.Dispose();
                            overviewReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Master report: runs a stored alarm filter over the report window. It needs
                    // filter{Uid}.rpt to exist and load, and the filter to list at least one
                    // object; otherwise no file and no end debug line are written.
                    if (ReportTypes[a] == fmEMailReportType.ET_Master)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        fmAlarmFilterClass masterFilter = new fmAlarmFilterClass();
                        string filterFile = tmpdir + "\\filter" + Uid.ToString() + ".rpt";
                        if (File.Exists(filterFile) && masterFilter.loadFilter(filterFile))
                        {
                            // The stored filter's own period is replaced by the computed window,
                            // so the file only supplies the object and report settings.
                            masterFilter.Period = fmFilterPeriodEnum.FP_Period;
                            masterFilter.SinceTime = begin;
                            masterFilter.ToTime = end;
                            fmUser filterUser = new fmUser();
                            filterUser.Uid = masterFilter.CurrentUserUid;
                            // A non-null result from load is treated as failure, and the
                            // subscription owner is used instead of the user stored in the filter.
                            if (filterUser.load() != null)
                                filterUser = owner;
                            masterFilter.CurrentUser = filterUser;

                            if (masterFilter.Objects.Count > 0)
                            {
                                string objNames = "";
                                for (int i = 0; i < masterFilter.Objects.Count; i++)
                                    objNames += masterFilter.Objects[i].Name + "; ";
                                addToLogAction(string.Format("Начало выполнения: отчет по email. Конструктор. Объекты: {0}.", objNames));

                                // Allowed zones, forbidden zones and tracks are gathered into one
                                // list, all limited to objects in the chosen user's groups.
                                List<fmAlarmFeature> features = getAllAlarmFeatures(fmAlarmFeatureEnum.AF_AllowZone, filterUser, ref conn, allObjectsGroup);
                                features.AddRange(getAllAlarmFeatures(fmAlarmFeatureEnum.AF_ForbiddenZone, filterUser, ref conn, allObjectsGroup));
                                features.AddRange(getAllAlarmFeatures(fmAlarmFeatureEnum.AF_Track, filterUser, ref conn, allObjectsGroup));

                                List<fmCheckPointFeature> cFeatures = getAllCheckPointFeatures(filterUser, ref conn, allObjectsGroup);
                                List<fmMultipleZone> mfeatures = getAllMultAlarmFeatures(filterUser, ref conn, allObjectsGroup);

                                fmReportsClass masterRep = new fmReportsClass();
                                // The table is built from the filter with the zone offset, the
                                // thresholds above and the user's group; the report helper is
                                // passed by reference.
                                DataTable masterTable = masterFilter.getFilterTable(timeZone, allObjectsGroup, minParkingDuration, UpSpeedThreshold, UpTimeThreshold, features, cFeatures, mfeatures, filterUser.GroupId, ref masterRep);

                                // The form is constructed directly from the table rather than
                                // through generateReport.
                                fmNewReportForm masterReport = new fmNewReportForm(masterTable);
                                string FileName = tmpdir + "\\master_report_";
                                FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                                masterReport.exportReport(ref FileName, reportForm);
                                masterReport.Dispose();
                                reports.Add(FileName);
                                masterReport = null;
                                fmServer.debugLog("end " + ReportTypes[a]);
                            }
                        }
                    }

                    // Action report: fmClient builds the list for all objects at once under the
                    // owner user, and a file is produced only when the list is not empty.
                    if (ReportTypes[a] == fmEMailReportType.ET_Action)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        List<fmActionReportInfoClass> TrackMarkList = new List<fmActionReportInfoClass>();
                        fmUser operatorUser = new fmUser();
                        operatorUser.Uid = UserId;
                        // The load result is kept in a local that nothing reads, so a failed user
                        // load does not stop the branch.
                        string test = operatorUser.load();

                        Hashtable drivers = new Hashtable();
                        fmClient fcl = new fmClient(operatorUser, allObjectsGroup);
                        fcl.getActionReport(Objects, begin.AddHours(-timeZone), end.AddHours(-timeZone), out TrackMarkList, timeZone);
                        if (TrackMarkList.Count > 0)
                        {

                            fmNewActionReportForm actionReport = new fmNewActionReportForm();
                            actionReport.PrevSinceDate = begin;
                            actionReport.PrevToDate = end;
                            actionReport.generateReport(TrackMarkList, Objects);
                            string FileName = tmpdir + "\\action_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            actionReport.exportReport(ref FileName, reportForm);
                            actionReport.Dispose();
                            actionReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Zones and check-points report: alarms are built for the selected objects,
                    // each turned into a row with the zone name and the distance covered during
                    // the alarm.
                    if (ReportTypes[a] == fmEMailReportType.ET_ZonesAndCP)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);

                        // Any exception inside this block is swallowed without logging, so a
                        // failure simply means no zones file; the end debug line still runs.
                        try
                        {
                            List<fmZonesAndCPReportInfo> TrackMarkList = new List<fmZonesAndCPReportInfo>();
                            fmUser operatorUser = new fmUser();
                            operatorUser.Uid = UserId;
                            string test = operatorUser.load();

                            string ObjList = "";
                            for (int i = 0; i < Objects.Count; i++)
                            {
                                if (ObjList.Length == 0) ObjList = Objects[i].Uid.ToString();
                                else ObjList += "," + Objects[i].Uid.ToString();
                            }
                            // Only allowed and forbidden zones are gathered here, without tracks,
                            // scoped to the owner's groups.
                            List<fmAlarmFeature> features = getAllAlarmFeatures(fmAlarmFeatureEnum.AF_AllowZone, operatorUser, ref conn, allObjectsGroup);
                            features.AddRange(getAllAlarmFeatures(fmAlarmFeatureEnum.AF_ForbiddenZone, operatorUser, ref conn, allObjectsGroup));

                            List<fmCheckPointFeature> cFeatures = new List<fmCheckPointFeature>();
                            cFeatures = getAllCheckPointFeatures(operatorUser, ref conn, allObjectsGroup);

                            List<fmAlarms> alarms = new List<fmAlarms>();
                            // A fresh local filter, which hides the class field named filter
                            // inside this block.
                            fmAlarmFilterClass filter = new fmAlarmFilterClass();
                            List<fmFilterObjectClass> ok_objects = new List<fmFilterObjectClass>();

                            List<fmMultipleZone> mfeatures = new List<fmMultipleZone>();
                            mfeatures = getAllMultAlarmFeatures(operatorUser, ref conn, allObjectsGroup);

                            int k;
                            // Each object becomes a filter entry tagged with the first group in
                            // the tree that contains its IMEI.
                            for (k = 0; k < Objects.Count; k++)
                            {
                                try
                                {
                                    fmFilterObjectClass fok = new fmFilterObjectClass();
                                    fok.Name = Objects[k].Name;
                                    fok.IMEI = Objects[k].IMEI;
                                    fmObjectGroup objGroup = null;
                                    for (int g = 0; g < allObjectsGroup.Groups.Count; g++)
                                    {
                                        if (allObjectsGroup.Groups[g].getObject(fok.IMEI) != null)
                                        {
                                            objGroup = allObjectsGroup.Groups[g];
                                            break;
                                        }
                                    }
                                    // When no group contains the IMEI, objGroup is null and this
                                    // line throws; the inner catch logs it and the object is left
                                    // out of the filter.
                                    fok.GroupName = objGroup.Name;
                                    fok.Uid = Objects[k].Uid;
                                    filter.Objects.Add(fok);
                                    ok_objects.Add(fok);
                                }
                                catch (Exception ee)
                                {
                                    fmServer.OnError(ee);
                                }
                            }

                            // The filter runs as the subscription owner.
                            filter.CurrentUser = operatorUser;

                            // Only plain zone, forbidden zone and multi-zone alarms are requested.
                            filter.AlarmTypes.Add(fmAlarmTypeEnum.AT_AlarmZone);
                            filter.AlarmTypes.Add(fmAlarmTypeEnum.AT_ForbiddenZone);
                            filter.AlarmTypes.Add(fmAlarmTypeEnum.AT_MultAlarmZone);

                            // Alarms are filled for the accepted objects over the UTC-shifted
                            // window using the zone and check-point features gathered above.
                            filter.fillAlarms(out alarms, ok_objects, ref conn, begin.AddHours(-timeZone), end.AddHours(-timeZone), allObjectsGroup, features, cFeatures);

                            // filterTypes keeps the alarms matching the types added above and
                            // writes the result back into the same list.
                            filter.filterTypes(alarms, out alarms);

                            for (k = 0; k < alarms.Count; k++)
                            {
                                List<fmTrackPoint> points = new List<fmTrackPoint>();
                                // The alarm's object is looked up in the full object tree; a null
                                // result later drops the row.
                                fmObject object_ = allObjectsGroup.getObject(alarms[k].ObjectId);

                                // Track points are read for this alarm with the UTC window end as
                                // the bound; an alarm with no points produces no row.
                                filter.getAlarmsPoint(object_, alarms[k], out points, ref conn, end.AddHours(-timeZone));

                                if (points.Count == 0)
                                {
                                    continue;
                                }

                                fmZonesAndCPReportInfo rInfo = new fmZonesAndCPReportInfo();
                                rInfo.begin = alarms[k].ATime;
                                rInfo.end = alarms[k].ZTime;
                                // The display name and uid come from the first feature whose Uid
                                // equals the alarm's SensorId, searched in the list that matches
                                // the alarm flag; with no match they keep their defaults.
                                if (alarms[k].Flag == fmAlarmTypeEnum.AT_CheckPoint)
                                {
                                    for (int j = 0; j < cFeatures.Count; j++)
                                        if (cFeatures[j].Uid == alarms[k].SensorId)
                                        {
                                            rInfo.Name = cFeatures[j].Name;
                                            rInfo.Uid = cFeatures[j].Uid;
                                            break;
                                        }
                                }
                                if (alarms[k].Flag == fmAlarmTypeEnum.AT_AlarmZone || alarms[k].Flag == fmAlarmTypeEnum.AT_ForbiddenZone)
                                {
                                    for (int j = 0; j < features.Count; j++)
                                    {
                                        if (features[j].Uid == alarms[k].SensorId)
                                        {
                                            rInfo.Name = features[j].Name;
                                            rInfo.Uid = features[j].Uid;
                                            break;
                                        }
                                    }
                                }
                                if (alarms[k].Flag == fmAlarmTypeEnum.AT_MultAlarmZone)
                                {
                                    for (int j = 0; j < mfeatures.Count; j++)
                                    {
                                        if (mfeatures[j].Uid == alarms[k].SensorId)
                                        {
                                            rInfo.Name = mfeatures[j].name;
                                            rInfo.Uid = mfeatures[j].Uid;
                                            break;
                                        }
                                    }
                                }
                                // The row is only added when the object was found, since its
                                // distance and ObjUid come from it.
                                if (object_ != null)
                                {
                                    List<LanviNo.Terminal_Paket> TS_ZonesPaket = filter.getPaket(object_, points);

                                    // The distance of the points inside the alarm is divided by
                                    // 1000, so 12500 becomes 12.5.
                                    rInfo.dist = filter.getDistance(TS_ZonesPaket) / 1000.0;
                                    rInfo.ObjUid = object_.Uid;
                                    // The alarm flag is mapped to the matching feature type shown
                                    // in the report.
                                    if (alarms[k].Flag == fmAlarmTypeEnum.AT_AlarmZone) rInfo.type = fmAlarmFeatureEnum.AF_AllowZone;
                                    if (alarms[k].Flag == fmAlarmTypeEnum.AT_CheckPoint) rInfo.type = fmAlarmFeatureEnum.AF_CheckPoint;
                                    if (alarms[k].Flag == fmAlarmTypeEnum.AT_ForbiddenZone) rInfo.type = fmAlarmFeatureEnum.AF_ForbiddenZone;
                                    if (alarms[k].Flag == fmAlarmTypeEnum.AT_MultAlarmZone) rInfo.type = fmAlarmFeatureEnum.AF_MultZone;
                                    TrackMarkList.Add(rInfo);
                                }
                            }


                            if (TrackMarkList.Count > 0)
                            {

                                fmNewZonesAndCPReportForm actionReport = new fmNewZonesAndCPReportForm();
                                actionReport.PrevSinceDate = begin;
                                actionReport.PrevToDate = end;
                                actionReport.generateReport(TrackMarkList, Objects);
                                string FileName = tmpdir + "\\zones_report_";
                                FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                                actionReport.exportReport(ref FileName, reportForm);
                                actionReport.Dispose();
                                actionReport = null;
                                reports.Add(FileName);
                            }
                        }
                        catch
                        {}
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Check-point report: one builder call covers all objects over the UTC-shifted
                    // window.
                    if (ReportTypes[a] == fmEMailReportType.ET_CheckPoints)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        List<fmZonesAndCPReportInfo> TrackMarkList = new List<fmZonesAndCPReportInfo>();
                        fmReportsClass checkPointRep = new fmReportsClass();
                        TrackMarkList = checkPointRep.getCheckPointsReport(Objects, begin.AddHours(-timeZone), end.AddHours(-timeZone), ref conn, owner.GroupId);
                        if (TrackMarkList.Count > 0)
                        {

                            fmNewCheckPointReportForm actionReport = new fmNewCheckPointReportForm();
                            actionReport.PrevSinceDate = begin;
                            actionReport.PrevToDate = end;
                            actionReport.generateReport(TrackMarkList, Objects);
                            string FileName = tmpdir + "\\check_points_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            actionReport.exportReport(ref FileName, reportForm);
                            actionReport.Dispose();
                            actionReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // RFID report: driver records are read once through getAllDrivers, which opens
                    // its own connection, and matched per object.
                    if (ReportTypes[a] == fmEMailReportType.ET_RFID)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        Hashtable fuelDatas = new Hashtable();
                        List<fmDriver> drivers = getAllDrivers(true);
                        fmReportsClass rfidRep = new fmReportsClass();
                        int reportsCount = 0;
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            List<fmRFIDReportInfo> moto = rfidRep.getObjectRFIDReport(Objects[i], begin.AddHours(-timeZone), end.AddHours(-timeZone), timeZone, ref conn, drivers, owner.GroupId);
                            // A null result for an object is skipped, so that object gets no entry
                            // in the Hashtable.
                            if (moto != null)
                            {
                                fuelDatas[Objects[i].Uid] = moto;
                                reportsCount += moto.Count;
                            }
                        }
                        if (reportsCount > 0)
                        {

                            fmNewRFIDReportForm actionReport = new fmNewRFIDReportForm();
                            actionReport.PrevSinceDate = begin;
                            actionReport.PrevToDate = end;
                            actionReport.splitCheckBox.Checked = true;
                            actionReport.generateReport(fuelDatas, Objects);
                            string FileName = tmpdir + "\\rfid_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            actionReport.exportReport(ref FileName, reportForm);
                            actionReport.Dispose();
                            actionReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Shifts report: shift records for all objects collected into one list, with
                    // allowed and forbidden zones scoped to the owner.
                    if (ReportTypes[a] == fmEMailReportType.ET_Shifts)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);

                        List<fmShiftDaysReportInfo> fuelDatas = new List<fmShiftDaysReportInfo>();
                        Hashtable fuelDatas1 = new Hashtable();
                        int reportsCount = 0;

                        List<fmAlarmFeature> features = getAllAlarmFeatures(fmAlarmFeatureEnum.AF_AllowZone, owner, ref conn, allObjectsGroup);
                        features.AddRange(getAllAlarmFeatures(fmAlarmFeatureEnum.AF_ForbiddenZone, owner, ref conn, allObjectsGroup));

                        for (int i = 0; i < Objects.Count; i++)
                        {
                            fuelDatas.AddRange(fmRep.getShiftsReport2(Objects[i], begin.AddHours(-timeZone), end.AddHours(-timeZone), ref conn, timeZone, features, owner.GroupId));
                            // This adds the running size of the shared list on every pass; because
                            // only reportsCount > 0 is tested, a file is produced exactly when the
                            // combined list ends up non-empty.
                            reportsCount += fuelDatas.Count;
                        }
                        if (reportsCount > 0)
                        {

                            fmShiftsReportForm actionReport = new fmShiftsReportForm();
                            actionReport.PrevSinceDate = begin;
                            actionReport.PrevToDate = end;
                            actionReport.generateReport(fuelDatas, Objects);
                            string FileName = tmpdir + "\\shifts_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            actionReport.exportReport(ref FileName, reportForm);
                            fmServer.debugLog("quit from export");
                            reports.Add(FileName);
                            actionReport.Dispose();
                            actionReport = null;
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Weight report: weight events per object, counted by Fuelings entries; this
                    // builder takes no connection argument.
                    if (ReportTypes[a] == fmEMailReportType.ET_Weights)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        Hashtable fuelDatas = new Hashtable();
                        int reportsCount = 0;
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            fmFuelingDayReportClass moto = fmRep.getWeightReport(Objects[i], begin.AddHours(-timeZone), end.AddHours(-timeZone), timeZone, minParkingDuration, UpSpeedThreshold, UpTimeThreshold, owner.GroupId);
                            fuelDatas[Objects[i].Uid] = moto;
                            reportsCount += moto.Fuelings.Count;
                        }
                        if (reportsCount > 0)
                        {

                            fmNewWeightReportForm actionReport = new fmNewWeightReportForm();
                            actionReport.PrevSinceDate = begin;
                            actionReport.PrevToDate = end;
                            actionReport.generateReport(fuelDatas, Objects);
                            string FileName = tmpdir + "\\weights_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            actionReport.exportReport(ref FileName, reportForm);
                            actionReport.Dispose();
                            actionReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Work-time report: null or empty per-object results are skipped, and the file
                    // depends on the combined list size.
                    if (ReportTypes[a] == fmEMailReportType.ET_WorkTime)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        List<fmObjWorkTimeInfo> fuelDatas = new List<fmObjWorkTimeInfo>();
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            List<fmObjWorkTimeInfo> agro = fmRep.getWorkTimeReport(Objects[i], begin.AddHours(-timeZone), end.AddHours(-timeZone), timeZone, ref conn);
                            if (agro != null && agro.Count>0)
                                fuelDatas.AddRange(agro);
                        }
                        if (fuelDatas.Count > 0)
                        {

                            fmWorkTimeReportForm actionReport = new fmWorkTimeReportForm();
                            actionReport.PrevSinceDate = begin;
                            actionReport.PrevToDate = end;
                            actionReport.generateReport(fuelDatas);
                            string FileName = tmpdir + "\\work_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            actionReport.exportReport(ref FileName, reportForm);
                            actionReport.Dispose();
                            actionReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Agro-zones report: an object's result is kept only when it is non-null and
                    // has a positive objId.
                    if (ReportTypes[a] == fmEMailReportType.ET_AgroZones)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        List<fmObjAgroZoneInfo> fuelDatas = new List<fmObjAgroZoneInfo>();
                        List<fmDriver> drivers = getAllDrivers(true);
                        fmReportsClass agroRep = new fmReportsClass();
                        int reportsCount = 0;
                        for (int i = 0; i < Objects.Count; i++)
                        {
                            fmObjAgroZoneInfo agro = agroRep.getAgroZonesReport(Objects[i], begin.AddHours(-timeZone), end.AddHours(-timeZone), timeZone, ref conn);
                            if (agro != null && agro.objId > 0)
                            {
                                fuelDatas.Add(agro);
                                reportsCount++;
                            }
                        }
                        if (reportsCount > 0)
                        {

                            fmAgroZonesReportForm actionReport = new fmAgroZonesReportForm();
                            actionReport.PrevSinceDate = begin;
                            actionReport.PrevToDate = end;
                            actionReport.generateReport(fuelDatas);
                            string FileName = tmpdir + "\\agro_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            actionReport.exportReport(ref FileName, reportForm);
                            actionReport.Dispose();
                            actionReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }

                    // Device status report: one status record per object, rendered with a day
                    // count that matches the send period.
                    if (ReportTypes[a] == fmEMailReportType.ET_DeviceStatus)
                    {
                        fmServer.debugLog("begin " + ReportTypes[a]);
                        List<fmDeviceStatusReportInfo> fuelDatas = new List<fmDeviceStatusReportInfo>();
                        int reportsCount = 0;

                        // The monthly day count comes from the month containing now, so a send on
                        // 1 June passes 30.
                        int days = 1;
                        switch (ReportTime)
                        {
                            case fmEMailReportTime.ET_EveryDay:
                                days = 1;
                                break;
                            case fmEMailReportTime.ET_EveryWeek:
                                days = 7;
                                break;
                            case fmEMailReportTime.ET_EveryMonth:
                                days = DateTime.DaysInMonth(now.Year, now.Month);
                                break;
                        }

                        for (int i = 0; i < Objects.Count; i++)
                        {
                            fmDeviceStatusReportInfo agro = fmRep.getDeviceStatusReport(Objects[i], ref conn);
                            agro.groupId = Objects[i].GroupId;
                            // getGroup is used without a null check; a group id missing from the
                            // tree throws, and the outer catch ends the whole run before any mail
                            // goes out.
                            agro.groupName = allObjectsGroup.getGroup(Objects[i].GroupId).Name;
                            fuelDatas.Add(agro);
                            reportsCount++;
                        }
                        if (reportsCount > 0)
                        {

                            fmDeviceStatusReportForm actionReport = new fmDeviceStatusReportForm();
                            actionReport.PrevSinceDate = begin;
                            actionReport.PrevToDate = end;
                            actionReport.generateReport(fuelDatas, days);
                            string FileName = tmpdir + "\\dev_status_report_";
                            FileName += DateTime.Now.ToString("ddMMyy_HHmmss");
                            actionReport.exportReport(ref FileName, reportForm);
                            actionReport.Dispose();
                            actionReport = null;
                            reports.Add(FileName);
                        }
                        fmServer.debugLog("end " + ReportTypes[a]);
                    }
                        
                    // Moves to the next report type; all files are written before any mail is
                    // sent.
                    a++;

                }
                addToLogAction(string.Format("Генерация отчета закончена. Начало посылки по e-mail."));
                fmMailSender sender = new fmMailSender();
                fmServer.debugLog("begin send mail");
                // For example "a@x;b@y;" gives three pieces, and the empty last one is skipped
                // when sending.
                string[] emails = EMails.Split(';');
                Thread.Sleep(1000);
                string error = null;
                // The subject combines the subscription name with the period title built above.
                string subject = string.Format("Отчет {0} ({1})", Name, title);
                // The body is a Russian no-reply note followed by each object name on its own
                // line.
                string mtext = string.Format("Отвечать на данное письмо не нужно.\nОбъекты:");
                List<string> attachments = new List<string>();
                // A path is attached only if the file exists, so an export that did not write the
                // expected name is dropped here.
                for (int i = 0; i < reports.Count; i++)
                {
                    if (File.Exists(reports[i]))
                        attachments.Add(reports[i]);
                }
                for (int i = 0; i < Objects.Count; i++)
                {
                    mtext += "\n" + Objects[i].Name;
                }
                // With nothing to attach no mail is sent and the error keeps LastSendTime
                // unchanged, so the next call within the send hour regenerates.
                if (attachments.Count == 0) error = "Не сгенерировано ни одного файла!";
                else
                {
                    // Each address gets its own sendMail call with the same subject, body and
                    // attachments.
                    for (int i = 0; i < emails.Length; i++)
                    {
                        if (emails[i] != "")
                        {
                            string error_ = sender.sendMail(emails[i], subject, mtext, attachments);
                            // error keeps the last failure; one failing address blocks the
                            // LastSendTime update, so on a retry every address is mailed again,
                            // including those that already received it.
                            if (error_ != null) error = error_;
                        }
                    }
                }
                if (error == null)
                {
                    // LastSendTime is stored in the subscription's zone-shifted clock, the same
                    // clock checkSendTime uses for the day and month comparisons.
                    LastSendTime = DateTime.Now.ToUniversalTime().AddHours(timeZone);
                    // update opens its own connection and rewrites the header and child rows; its
                    // return value is ignored.
                    update();
                }

                // Attached files are deleted whether or not mailing succeeded; a delete error is
                // ignored so the remaining files are still tried.
                a = 0;
                while (a < attachments.Count)
                {
                    try
                    {
                        if (File.Exists(attachments[a])) File.Delete(attachments[a]);
                    }
                    catch
                    { }
                    a++;
                }

                sender = null;
                addToLogAction(string.Format("Посылка по e-mail закончена."));
                fmServer.debugLog("end send mail");
            }
            catch (Exception ee)
            {
                fmServer.OnError(ee);
            }
            finally
            {
                // Forces a collection after the many report forms created and disposed above,
                // waiting for their finalizers.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return res;
        }

        /// <summary>
        /// Returns the drivers loaded from fm_drivers on its own connection, optionally limited to
        /// the owner's company. With useRestricts, a driver is kept only if its group belongs to
        /// the owner's company, it loads, and it is visible to all or in the owner's own group;
        /// without it, every driver that loads is kept. Any exception yields an empty list.
        /// </summary>
        public List<fmDriver> getAllDrivers(bool useRestricts)
        {
            List<fmDriver> dr = new List<fmDriver>();

            MySqlConnection conn=null;

            fmUser owner = new fmUser();
            owner.Uid = UserId;
            // The owner is loaded first, outside the try, so its GroupId is available for both the
            // company query and the visibility check.
            owner.load();

            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();

                List<long> compsIds = new List<long>();
                if (useRestricts == true)
                {
                    // The subquery finds the company of the owner's group, and the outer query
                    // lists every user group of that company.
                    string sql_text = string.Format("select uid from fm_usergroup where company=(select company from fm_usergroup where uid={0})", owner.GroupId);
                    DataTable table = new DataTable();
                    MySqlDataAdapter adapter = new MySqlDataAdapter(sql_text, conn);
                    adapter.Fill(table);
                    for (int n = 0; n < table.Rows.Count; n++) compsIds.Add(Convert.ToInt64(table.Rows[n]["uid"]));
                }

                string objects = string.Format("select uid, groupid from fm_drivers");
                DataTable table1 = new DataTable();
                MySqlDataAdapter adapter1 = new MySqlDataAdapter(objects, conn);
                adapter1.Fill(table1);
                for (int n = 0; n < table1.Rows.Count; n++)
                {
                    long grId = Convert.ToInt64(table1.Rows[n]["groupid"]);
                    fmDriver driver = new fmDriver();
                    driver.uid = Convert.ToInt64(table1.Rows[n]["uid"]);
                    // With restrictions, a driver whose group is outside the company is not loaded
                    // at all.
                    if (useRestricts == true)
                    {
                        // driver.load returns null on success, so only drivers that load without
                        // error are considered.
                        if (compsIds.Contains(grId))
                            if (driver.load(ref conn) == null)
                            {
                                if (driver.visibleToAll)
                                    dr.Add(driver);
                                else if (driver.groupID == owner.GroupId)
                                    dr.Add(driver);
                            }
                    }
                    else
                    {
                        if (driver.load(ref conn) == null) dr.Add(driver);
                    }
                }
            }
            catch (Exception ee)
            {
                fmServer.OnError(ee);
                // A failure part-way discards any drivers already collected, so callers receive
                // either a full list or an empty one.
                dr = new List<fmDriver>();
            }
            finally
            {
                conn.Close();
            }
            return dr;
        }

        /// <summary>
        /// Creates an empty grid whose column names and captions fit one report type; the add-to
        /// helpers find their cells by these names. Types without a case return null.
        /// </summary>
        private DataGridView getGrid(fmEMailReportType type)
        {
            DataGridView grid = null;
            switch (type)
            {
                case fmEMailReportType.ET_Fuel:
                    grid = new DataGridView();
                    grid.Columns.Add("ObjectColumn", "Объект");
                    grid.Columns.Add("TimeColumn", "Время");
                    grid.Columns.Add("FuelColumn", "Расход ДУТ (л)");
                    grid.Columns.Add("Fuel2Column", "Расход ДУТ 2 (л)");
                    grid.Columns.Add("Fuel3Column", "Расход ДУТ 3 (л)");
                    grid.Columns.Add("Fuel4Column", "Расход ДУТ 4 (л)");
                    grid.Columns.Add("NormColumn", "Норморасход (л)");
                    grid.Columns.Add("NormFuelColumn", "Расход на 100км (л)");
                    grid.Columns.Add("DistanceColumn", "Пробег (км)");
                    grid.Columns.Add("CANColumn", "Расход CAN (л)");
                    grid.Columns.Add("CounterColumn", "Расход ДРТ (л)");

                    // The extra fuel sensor columns start hidden; addToFuelGrid only fills them
                    // when an object has more than one fuel sensor.
                    grid.Columns["Fuel2Column"].Visible = false;
                    grid.Columns["Fuel3Column"].Visible = false;
                    grid.Columns["Fuel4Column"].Visible = false;
                    break;
                case fmEMailReportType.ET_Distance:
                    grid = new DataGridView();
                    grid.Columns.Add("ObjectColumn", "Объект");
                    grid.Columns.Add("TimeColumn", "Время");
                    grid.Columns.Add("DistanceColumn", "Пробег (км)");
                    grid.Columns.Add("RunColumn", "Время движения");
                    grid.Columns.Add("ParkingColumn", "Время простоя");
                    grid.Columns.Add("AvgSpeedColumn", "Средняя скорость (км/ч)");
                    break;
                case fmEMailReportType.ET_Parking:
                    grid = new DataGridView();
                    grid.Columns.Add("ObjectColumn", "Объект");
                    grid.Columns.Add("StartColumn", "Начало");
                    grid.Columns.Add("StopColumn", "Конец");
                    grid.Columns.Add("PeriodColumn", "Длительность");
                    grid.Columns.Add("DistColumn", "Пробег (км)");
                    grid.Columns.Add("AddressColumn", "Адрес");
                    break;
                case fmEMailReportType.ET_Fueling:
                    grid = new DataGridView();
                    grid.Columns.Add("ObjectColumn", "Объект");
                    grid.Columns.Add("TimeColumn", "Время");
                    grid.Columns.Add("ZaprColumn", "Заправки (л)");
                    grid.Columns.Add("SlivColumn", "Сливы (л)");
                    grid.Columns.Add("SensorColumn", "Датчик");
                    grid.Columns.Add("AddressColumn", "Адрес");
                    break;
                case fmEMailReportType.ET_MotoHours:
                    grid = new DataGridView();
                    grid.Columns.Add("ObjectColumn", "Объект");
                    grid.Columns.Add("TimeColumn", "Время");
                    grid.Columns.Add("MotoColumn", "Моточасы");
                    grid.Columns.Add("RunColumn", "Время движения");
                    grid.Columns.Add("WorkEngineColumn", "Стоянка с раб. двиг.");
                    grid.Columns.Add("DistanceColumn", "Пробег (км)");
                    grid.Columns.Add("FuelColumn", "Расход ДУТ (л)");
                    grid.Columns.Add("CounterColumn", "Расход ДРТ (л)");
                    grid.Columns.Add("CANColumn", "Расход CAN (л)");
                    grid.Columns.Add("AvgSpeedColumn", "Средняя скорость (км/ч)");
                    break;
                case fmEMailReportType.ET_Counters:
                    grid = new DataGridView();
                    grid.Columns.Add("ObjectColumn", "Объект");
                    grid.Columns.Add("TimeColumn", "Время");
                    grid.Columns.Add("Counter1Column", "Расход счетчика 1");
                    grid.Columns.Add("Unit1Column", "Единицы");
                    grid.Columns.Add("Counter2Column", "Расход счетчика 2");
                    grid.Columns.Add("Unit2Column", "Единицы");
                    break;
                case fmEMailReportType.ET_Overview:
                    grid = new DataGridView();
                    grid.Columns.Add("ObjectColumn", "Объект");
                    grid.Columns.Add("TimeColumn", "Время");
                    grid.Columns.Add("StartFuelColumn", "Нач. объем топлива (л)");
                    grid.Columns.Add("StopFuelColumn", "Кон. объем топлива (л)");
                    grid.Columns.Add("ZaprColumn", "Объем заправок (л)");
                    grid.Columns.Add("SlivColumn", "Объем сливов (л)");
                    grid.Columns.Add("FuelColumn", "Расход (л)");
                    grid.Columns.Add("NormFuelColumn", "Норморасход (л)");
                    grid.Columns.Add("DistanceColumn", "Пробег (км)");
                    grid.Columns.Add("MotoColumn", "Моточасы");
                    grid.Columns.Add("RunColumn", "Время движения");
                    grid.Columns.Add("MotoFuelColumn", "Расход на моточас (л/моточ)");
                    break;
            }
            return grid;
        }

        /// <summary>
        /// Adds one object's block to a fuel grid: a silver header row with the name and window,
        /// one row per day, and a totals row. No rows are added for a null or empty list.
        /// </summary>
        private void addToFuelGrid(ref DataGridView grid, List<DistanceDayReportClass> reps, fmObject obj, DateTime begin, DateTime end)
        {
            if (reps == null) return;
            if (reps.Count == 0) return;
            // fuelSensors counts the fuel level sensors plus one each for a fuel counter, CAN fuel
            // and RS232 fuel; the per-100-km figure divides by it.
            int fuelCount = obj.hasFuelSensor();
            double fuelSum = 0;
            int fuelSensors = fuelCount;
            if (obj.hasFuelCounter() > 0)
                fuelSensors++;
            if (obj.hasFuelCAN() > 0)
                fuelSensors++;
            if (obj.hasFuelRS232() > 0)
                fuelSensors++;

            DataGridViewRow row = new DataGridViewRow();

            row.CreateCells(grid);
            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            row.Cells[grid.Columns["TimeColumn"].Index].Value = begin.ToString() + " / " + end.ToString();
            for (int a = 0; a < row.Cells.Count; a++) row.Cells[a].Style.BackColor = Color.Silver;
            grid.Rows.Add(row);

            double totalDist = 0;
            double totalFuel = 0;
            double totalNorm = 0;
            double distFuel = 0;
            // One running total per fuel level sensor, indexed in the order the Fuels entries are
            // enumerated.
            double[] totalFuel2 = new double[fuelCount];
            double totalCANFuel = 0;
            double totalCounterFuel = 0;

            TimeSpan twentyFourHours = new TimeSpan(24, 00, 00);
            for (int a = 0; a < reps.Count; a++)
            {
                row = new DataGridViewRow();
                row.CreateCells(grid);

                // Distance divided by 1000 fills the km column, and the day is shown as a short
                // date.
                row.Cells[grid.Columns["DistanceColumn"].Index].Value = fmUtils.doubleToStr(reps[a].Distance / 1000);
                row.Cells[grid.Columns["TimeColumn"].Index].Value = reps[a].Day.ToShortDateString();

                row.Cells[grid.Columns["CANColumn"].Index].Value = fmUtils.doubleToStr(reps[a].CANFuel);
                row.Cells[grid.Columns["CounterColumn"].Index].Value = fmUtils.doubleToStr(reps[a].counterFuel);

                // rowFuel adds up every fuel source for the day, which is why the per-100-km
                // figure below divides by the number of sources.
                double rowFuel = 0;

                rowFuel += reps[a].CANFuel;
                rowFuel += reps[a].counterFuel;
                rowFuel += reps[a].DUTRS232;

                // With one or no fuel level sensor the single Fuel value is used; otherwise each
                // Fuels entry goes to its own column.
                if (fuelCount <= 1)
                {
                    row.Cells[grid.Columns["FuelColumn"].Index].Value = fmUtils.doubleToStr(reps[a].Fuel);
                    rowFuel += reps[a].Fuel;
                }
                else
                {
                    int index = 0;
                    try
                    {
                        // Up to four entries get a column; an entry beyond the size of totalFuel2
                        // throws, the empty catch stops that day's loop, and the remaining entries
                        // are left out of rowFuel.
                        foreach (DictionaryEntry ds in reps[a].Fuels)
                        {
                            switch (index)
                            {
                                case 0:
                                    row.Cells[grid.Columns["FuelColumn"].Index].Value = fmUtils.doubleToStr((double)ds.Value);
                                    break;
                                case 1:
                                    row.Cells[grid.Columns["Fuel2Column"].Index].Value = fmUtils.doubleToStr((double)ds.Value);
                                    break;
                                case 2:
                                    row.Cells[grid.Columns["Fuel3Column"].Index].Value = fmUtils.doubleToStr((double)ds.Value);
                                    break;
                                case 3:
                                    row.Cells[grid.Columns["Fuel4Column"].Index].Value = fmUtils.doubleToStr((double)ds.Value);
                                    break;
                            }
                            totalFuel2[index] += (double)ds.Value;
                            rowFuel += (double)ds.Value;
                            index++;
                        }
                    }
                    catch { }
                }

                row.Cells[grid.Columns["NormColumn"].Index].Value = fmUtils.doubleToStr(reps[a].NormFuel);
                // Per-100-km fuel is rowFuel / fuelSensors / km * 100; for example 30 over 2
                // sources and 150000 gives 30 / 2 / 150 * 100 = 10. A zero distance shows 0.
                if (reps[a].Distance != 0)
                    row.Cells[grid.Columns["NormFuelColumn"].Index].Value = fmUtils.doubleToStr(rowFuel / fuelSensors / (reps[a].Distance / 1000) * 100);
                else
                    row.Cells[grid.Columns["NormFuelColumn"].Index].Value = 0;
                grid.Rows.Add(row);

                // Totals use the single Fuel value for the fuel column, while fuelSum keeps the
                // all-source sum for the total per-100-km figure.
                totalDist += reps[a].Distance;
                totalFuel += reps[a].Fuel;
                totalNorm += reps[a].NormFuel;
                distFuel += reps[a].DistFuel;

                totalCANFuel += reps[a].CANFuel;
                totalCounterFuel += reps[a].counterFuel;

                fuelSum += rowFuel;
            }

            row = new DataGridViewRow();
            row.CreateCells(grid);

            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            row.Cells[grid.Columns["DistanceColumn"].Index].Value = fmUtils.doubleToStr((totalDist / 1000));
            row.Cells[grid.Columns["TimeColumn"].Index].Value = "Итого";

            row.Cells[grid.Columns["CANColumn"].Index].Value = fmUtils.doubleToStr(totalCANFuel);
            row.Cells[grid.Columns["CounterColumn"].Index].Value = fmUtils.doubleToStr(totalCounterFuel);

            // The totals row fills either the single fuel total or one total per sensor column,
            // mirroring the choice made for the day rows.
            if (fuelCount <= 1)
            {
                row.Cells[grid.Columns["FuelColumn"].Index].Value = fmUtils.doubleToStr(totalFuel);
            }
            else
            {
                for (int i = 0; i < totalFuel2.Length; i++)
                {
                    try
                    {
                        switch (i)
                        {
                            case 0:
                                row.Cells[grid.Columns["FuelColumn"].Index].Value = fmUtils.doubleToStr(totalFuel2[i]);
                                break;
                            case 1:
                                row.Cells[grid.Columns["Fuel2Column"].Index].Value = fmUtils.doubleToStr(totalFuel2[i]);
                                break;
                            case 2:
                                row.Cells[grid.Columns["Fuel3Column"].Index].Value = fmUtils.doubleToStr(totalFuel2[i]);
                                break;
                            case 3:
                                row.Cells[grid.Columns["Fuel4Column"].Index].Value = fmUtils.doubleToStr(totalFuel2[i]);
                                break;
                        }
                    }
                    catch { }
                }
            }

            row.Cells[grid.Columns["NormColumn"].Index].Value = fmUtils.doubleToStr(totalNorm);
            // The total per-100-km figure uses the same formula over the whole window, with
            // fuelSum and totalDist.
            if (totalDist != 0)
                row.Cells[grid.Columns["NormFuelColumn"].Index].Value = fmUtils.doubleToStr(fuelSum / fuelSensors / (totalDist / 1000) * 100);
            else
                row.Cells[grid.Columns["NormFuelColumn"].Index].Value = 0;
            grid.Rows.Add(row);
        }

        /// <summary>
        /// Adds one object's engine-hours block: header row, one row per day and a totals row. Fuel
        /// per day is the single Fuel value, or the sum of all Fuels entries when there are several
        /// level sensors.
        /// </summary>
        private void addToMotoGrid(ref DataGridView grid, List<DistanceDayReportClass> reps, fmObject obj, DateTime begin, DateTime end)
        {
            if (reps == null) return;
            if (reps.Count == 0) return;
            int fuelCount = obj.hasFuelSensor();

            DataGridViewRow row = new DataGridViewRow();

            row.CreateCells(grid);
            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            row.Cells[grid.Columns["TimeColumn"].Index].Value = begin.ToString() + " / " + end.ToString();
            for (int a = 0; a < row.Cells.Count; a++) row.Cells[a].Style.BackColor = Color.Silver;
            grid.Rows.Add(row);

            double totalDist = 0;
            double totalFuel = 0;
            double totalCANFuel = 0;
            double totalCounterFuel = 0;
            double avgSpeed = 0;

            TimeSpan twentyFourHours = new TimeSpan(24, 00, 00);
            TimeSpan totalMoto = new TimeSpan();
            TimeSpan totalRun = new TimeSpan();
            for (int i = 0; i < reps.Count; i++)
            {
                row = new DataGridViewRow();
                row.CreateCells(grid);

                row.Cells[grid.Columns["DistanceColumn"].Index].Value = fmUtils.doubleToStr(reps[i].Distance / 1000);
                row.Cells[grid.Columns["TimeColumn"].Index].Value = reps[i].Day.ToShortDateString();
                row.Cells[grid.Columns["AvgSpeedColumn"].Index].Value = fmUtils.doubleToStr(reps[i].AvgSpeed);
                row.Cells[grid.Columns["CANColumn"].Index].Value = fmUtils.doubleToStr(reps[i].CANFuel);
                row.Cells[grid.Columns["CounterColumn"].Index].Value = fmUtils.doubleToStr(reps[i].counterFuel);

                double rowFuel = 0;

                if (fuelCount <= 1)
                {
                    rowFuel = reps[i].Fuel;
                }
                else
                {
                    int index = 0;
                    try
                    {
                        foreach (DictionaryEntry ds in reps[i].Fuels)
                        {
                            rowFuel += (double)ds.Value;
                            index++;
                        }
                    }
                    catch { }
                }

                row.Cells[grid.Columns["MotoColumn"].Index].Value = reps[i].MotoHours;
                row.Cells[grid.Columns["RunColumn"].Index].Value = reps[i].RunTime;
                row.Cells[grid.Columns["FuelColumn"].Index].Value = fmUtils.doubleToStr(rowFuel);
                // Engine running while parked is engine hours minus driving time; for example 6:00
                // engine hours and 4:30 driving gives 1:30.
                row.Cells[grid.Columns["WorkEngineColumn"].Index].Value = reps[i].MotoHours - reps[i].RunTime;

                grid.Rows.Add(row);

                totalDist += reps[i].Distance;
                totalFuel += rowFuel;
                totalCANFuel += reps[i].CANFuel;
                totalCounterFuel += reps[i].counterFuel;
                totalMoto += reps[i].MotoHours;
                totalRun += reps[i].RunTime;
                avgSpeed += reps[i].AvgSpeed;
            }

            row = new DataGridViewRow();
            row.CreateCells(grid);

            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            row.Cells[grid.Columns["DistanceColumn"].Index].Value = fmUtils.doubleToStr((totalDist / 1000));
            row.Cells[grid.Columns["TimeColumn"].Index].Value = "Итого";

            row.Cells[grid.Columns["CANColumn"].Index].Value = fmUtils.doubleToStr(totalCANFuel);
            row.Cells[grid.Columns["CounterColumn"].Index].Value = fmUtils.doubleToStr(totalCounterFuel);
            row.Cells[grid.Columns["FuelColumn"].Index].Value = fmUtils.doubleToStr(totalFuel);
            row.Cells[grid.Columns["RunColumn"].Index].Value = totalRun;
            row.Cells[grid.Columns["MotoColumn"].Index].Value = totalMoto;
            row.Cells[grid.Columns["WorkEngineColumn"].Index].Value = totalMoto - totalRun;
            // The total average speed is the mean of the daily averages, so days with 40 and 60
            // give 50 whatever distances were covered; the list is non-empty here because empty
            // lists return at the top.
            row.Cells[grid.Columns["AvgSpeedColumn"].Index].Value = fmUtils.doubleToStr(avgSpeed / reps.Count);

            grid.Rows.Add(row);
        }

        /// <summary>
        /// Adds one object's distance block: header row, one row per day with driving and idle
        /// time, and a totals row.
        /// </summary>
        private void addToDistanceGrid(ref DataGridView grid, List<DistanceDayReportClass> reps, fmObject obj, DateTime begin, DateTime end)
        {
            if (reps == null) return;
            if (reps.Count == 0) return;

            DataGridViewRow row = new DataGridViewRow();

            row.CreateCells(grid);
            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            row.Cells[grid.Columns["TimeColumn"].Index].Value = begin.ToString() + " / " + end.ToString();
            for (int a = 0; a < row.Cells.Count; a++) row.Cells[a].Style.BackColor = Color.Silver;
            grid.Rows.Add(row);

            double totalRes = 0;
            double totalAvgSpeed = 0;
            TimeSpan totalTime = new TimeSpan();
            TimeSpan totalParking = new TimeSpan();
            TimeSpan twentyFourHours = new TimeSpan(24, 00, 00);
            for (int i = 0; i < reps.Count; i++)
            {
                row = new DataGridViewRow();
                row.CreateCells(grid);

                row.Cells[grid.Columns["DistanceColumn"].Index].Value = fmUtils.doubleToStr(reps[i].Distance / 1000);
                row.Cells[grid.Columns["TimeColumn"].Index].Value = reps[i].Day.ToShortDateString();
                row.Cells[grid.Columns["RunColumn"].Index].Value = reps[i].RunTime;
                // Daily idle time is 24 hours minus driving time, so 5:00 of driving shows 19:00
                // idle.
                row.Cells[grid.Columns["ParkingColumn"].Index].Value = twentyFourHours - reps[i].RunTime;
                row.Cells[grid.Columns["AvgSpeedColumn"].Index].Value = fmUtils.doubleToStr(reps[i].AvgSpeed);

                grid.Rows.Add(row);

                totalRes += reps[i].Distance;
                totalAvgSpeed += reps[i].AvgSpeed;
                totalTime += reps[i].RunTime;
                totalParking += reps[i].ParkingTime;
            }

            row = new DataGridViewRow();
            row.CreateCells(grid);

            row.Cells[grid.Columns["DistanceColumn"].Index].Value = fmUtils.doubleToStr(totalRes / 1000);
            row.Cells[grid.Columns["TimeColumn"].Index].Value = "Итого";
            row.Cells[grid.Columns["RunColumn"].Index].Value = totalTime;
            // Total idle time is the window length minus total driving; for a daily window of
            // 23:59:59 and 5:00 driving that is 18:59:59.
            row.Cells[grid.Columns["ParkingColumn"].Index].Value = (end - begin) - totalTime;
            row.Cells[grid.Columns["AvgSpeedColumn"].Index].Value = fmUtils.doubleToStr(totalAvgSpeed / reps.Count);

            grid.Rows.Add(row);
        }

        /// <summary>
        /// Adds one object's parking block: header row, one row per parking of at least five
        /// minutes across all days, and a totals row.
        /// </summary>
        private void addToParkingGrid(ref DataGridView grid, List<fmParkingDayReportClass> reps, fmObject obj, DateTime begin, DateTime end)
        {
            if (reps == null) return;
            if (reps.Count == 0) return;

            DataGridViewRow row = new DataGridViewRow();

            row.CreateCells(grid);
            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            for (int a = 0; a < row.Cells.Count; a++) row.Cells[a].Style.BackColor = Color.Silver;
            grid.Rows.Add(row);

            TimeSpan totalPeriod = new TimeSpan();
            double totalDist = 0;
            for (int i = 0; i < reps.Count; i++)
            {
                for (int k = 0; k < reps[i].Parkings.Parking.Count; k++)
                {
                    row = new DataGridViewRow();
                    row.CreateCells(grid);

                    row.Cells[grid.Columns["PeriodColumn"].Index].Value = reps[i].Parkings.Parking[k].StopTime - reps[i].Parkings.Parking[k].StartTime;
                    row.Cells[grid.Columns["StartColumn"].Index].Value = reps[i].Parkings.Parking[k].StartTime;
                    row.Cells[grid.Columns["StopColumn"].Index].Value = reps[i].Parkings.Parking[k].StopTime;
                    row.Cells[grid.Columns["AddressColumn"].Index].Value = reps[i].Parkings.Parking[k].Address;
                    row.Cells[grid.Columns["DistColumn"].Index].Value = fmUtils.doubleToStr(reps[i].Parkings.Parking[k].Distance);

                    // The total period includes every parking, including stops under five minutes
                    // whose rows are not added.
                    totalPeriod += (reps[i].Parkings.Parking[k].StopTime - reps[i].Parkings.Parking[k].StartTime);
                    totalDist = reps[i].Parkings.Parking[k].Distance;

                    if ((reps[i].Parkings.Parking[k].StopTime - reps[i].Parkings.Parking[k].StartTime).TotalMinutes >= 5)
                        grid.Rows.Add(row);
                }
            }
            row = new DataGridViewRow();
            row.CreateCells(grid);

            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            row.Cells[grid.Columns["StartColumn"].Index].Value = "Итого";
            row.Cells[grid.Columns["PeriodColumn"].Index].Value = totalPeriod;
            row.Cells[grid.Columns["DistColumn"].Index].Value = fmUtils.doubleToStr(totalDist);

            grid.Rows.Add(row);
        }

        /// <summary>
        /// Copies a data table into the grid, creating one column per table column and one row per
        /// table row, matched by position. The table must contain UidColumn and ObjectUidColumn,
        /// which are then hidden.
        /// </summary>
        private void addToMasterGrid(ref DataGridView grid, DataTable data)
        {
            for (int i = 0; i < data.Columns.Count; i++)
            {
                grid.Columns.Add(data.Columns[i].ColumnName, data.Columns[i].Caption);
            }

            for (int j = 0; j < data.Rows.Count; j++)
            {
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(grid);

                for (int i = 0; i < data.Columns.Count; i++)
                {
                    row.Cells[i].Value = data.Rows[j][i];
                }
                grid.Rows.Add(row);
            }

            grid.Columns["UidColumn"].Visible = false;
            grid.Columns["ObjectUidColumn"].Visible = false;
        }

        /// <summary>
        /// Adds one summary row for an object; a null summary adds nothing.
        /// </summary>
        private void addToOverviewGrid(ref DataGridView grid, OverviewReportClass reps, fmObject obj, DateTime begin, DateTime end)
        {
            if (reps == null) return;

            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(grid);

            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            row.Cells[grid.Columns["TimeColumn"].Index].Value = begin.ToString() + " / " + end.ToString();
            row.Cells[grid.Columns["StartFuelColumn"].Index].Value = fmUtils.doubleToStr(reps.startFuel);
            row.Cells[grid.Columns["StopFuelColumn"].Index].Value = fmUtils.doubleToStr(reps.stopFuel);
            row.Cells[grid.Columns["ZaprColumn"].Index].Value = fmUtils.doubleToStr(reps.Zapravki);
            row.Cells[grid.Columns["SlivColumn"].Index].Value = fmUtils.doubleToStr(reps.Sliv);
            row.Cells[grid.Columns["FuelColumn"].Index].Value = fmUtils.doubleToStr(reps.Fuel);
            row.Cells[grid.Columns["DistanceColumn"].Index].Value = fmUtils.doubleToStr(reps.Distance);
            row.Cells[grid.Columns["MotoColumn"].Index].Value = reps.MotoHours;
            row.Cells[grid.Columns["RunColumn"].Index].Value = reps.RunTime;
            row.Cells[grid.Columns["NormFuelColumn"].Index].Value = fmUtils.doubleToStr(reps.NormFuel);
            // Fuel per engine hour is fuel divided by total engine hours; 24 over 8 hours gives 3,
            // and zero engine hours shows 0.
            double rt = reps.MotoHours.TotalHours;
            if (rt != 0)
                row.Cells[grid.Columns["MotoFuelColumn"].Index].Value = fmUtils.doubleToStr(reps.Fuel / rt);
            else
                row.Cells[grid.Columns["MotoFuelColumn"].Index].Value = 0;

            grid.Rows.Add(row);
        }

        /// <summary>
        /// Adds one object's fueling block: header row, one row per event and a totals row.
        /// </summary>
        private void addToFuelingsGrid(ref DataGridView grid, fmFuelingDayReportClass reps, fmObject obj, DateTime begin, DateTime end)
        {
            if (reps == null) return;

            DataGridViewRow row = new DataGridViewRow();

            row.CreateCells(grid);
            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            row.Cells[grid.Columns["TimeColumn"].Index].Value = begin.ToString() + " / " + end.ToString();
            for (int a = 0; a < row.Cells.Count; a++) row.Cells[a].Style.BackColor = Color.Silver;
            grid.Rows.Add(row);

            double totalSliv = 0;
            double totalZapr = 0;
            for (int i = 0; i < reps.Fuelings.Count; i++)
            {
                row = new DataGridViewRow();
                row.CreateCells(grid);
                // Positive values go to the refuel column; zero or negative values go to the drain
                // column as absolute values, so -15 shows as 15 drained.
                if (reps.Fuelings[i].Value > 0)
                {
                    totalZapr += reps.Fuelings[i].Value;
                    row.Cells[grid.Columns["ZaprColumn"].Index].Value = fmUtils.doubleToStr(Math.Abs(reps.Fuelings[i].Value));
                }
                else
                {
                    row.Cells[grid.Columns["SlivColumn"].Index].Value = fmUtils.doubleToStr(Math.Abs(reps.Fuelings[i].Value));
                    totalSliv += Math.Abs(reps.Fuelings[i].Value);
                }

                row.Cells[grid.Columns["TimeColumn"].Index].Value = reps.Fuelings[i].Time;
                row.Cells[grid.Columns["AddressColumn"].Index].Value = reps.Fuelings[i].Address;
                row.Cells[grid.Columns["SensorColumn"].Index].Value = reps.Fuelings[i].sensorName;

                grid.Rows.Add(row);
            }

            row = new DataGridViewRow();
            row.CreateCells(grid);

            row.Cells[grid.Columns["TimeColumn"].Index].Value = "Итого";
            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            row.Cells[grid.Columns["ZaprColumn"].Index].Value = fmUtils.doubleToStr(totalZapr);
            row.Cells[grid.Columns["SlivColumn"].Index].Value = fmUtils.doubleToStr(totalSliv);

            grid.Rows.Add(row);
        }

        /// <summary>
        /// Adds one object's counter block: a header row naming the counters, one row per day and a
        /// totals row.
        /// </summary>
        private void addToCounterGrid(ref DataGridView grid, List<CounterDayReportClass> reps, fmObject obj, DateTime begin, DateTime end)
        {
            if (reps == null) return;
            if (reps.Count == 0) return;

            int counterCount = 0;
            fmCounterSensorClass counter1 = null;
            fmCounterSensorClass counter2 = null;
            fmCounterSensorClass counter3 = null;
            fmCounterSensorClass counter4 = null;
            // Counter sensors are matched to the four counter slots using the ids in the first
            // day's record only.
            for (int k = 0; k < obj.Sensors.Count; k++)
            {
                if (obj.Sensors[k].SensorType == fmSensorTypeEnum.ST_Counter)
                {
                    counterCount++;
                    if (reps[0].Counter1Id == obj.Sensors[k].SensorId)
                        counter1 = (fmCounterSensorClass)obj.Sensors[k];
                    if (reps[0].Counter2Id == obj.Sensors[k].SensorId)
                        counter2 = (fmCounterSensorClass)obj.Sensors[k];
                    if (reps[0].Counter3Id == obj.Sensors[k].SensorId)
                        counter3 = (fmCounterSensorClass)obj.Sensors[k];
                    if (reps[0].Counter4Id == obj.Sensors[k].SensorId)
                        counter4 = (fmCounterSensorClass)obj.Sensors[k];
                }
            }

            DataGridViewRow row = new DataGridViewRow();

            row.CreateCells(grid);
            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            row.Cells[grid.Columns["TimeColumn"].Index].Value = begin.ToString() + " / " + end.ToString();
            for (int a = 0; a < row.Cells.Count; a++) row.Cells[a].Style.BackColor = Color.Silver;

            if (counter1 != null)
                row.Cells[grid.Columns["Counter1Column"].Index].Value = counter1.Name;
            if (counter2 != null)
                row.Cells[grid.Columns["Counter2Column"].Index].Value = counter2.Name;
            if (counter3 != null)
                row.Cells[grid.Columns["Counter3Column"].Index].Value = counter3.Name;
            if (counter4 != null)
                row.Cells[grid.Columns["Counter4Column"].Index].Value = counter4.Name;

            grid.Rows.Add(row);

            double totalCounter1 = 0;
            double totalCounter2 = 0;
            double totalCounter3 = 0;
            double totalCounter4 = 0;
            for (int i = 0; i < reps.Count; i++)
            {
                row = new DataGridViewRow();
                row.CreateCells(grid);
                row.Cells[grid.Columns["Counter1Column"].Index].Value = fmUtils.doubleToStr(reps[i].Counter1Value);
                row.Cells[grid.Columns["Counter2Column"].Index].Value = fmUtils.doubleToStr(reps[i].Counter2Value);
                row.Cells[grid.Columns["Counter3Column"].Index].Value = fmUtils.doubleToStr(reps[i].Counter3Value);
                row.Cells[grid.Columns["Counter4Column"].Index].Value = fmUtils.doubleToStr(reps[i].Counter4Value);
                if (counter1 != null)
                    row.Cells[grid.Columns["Unit1Column"].Index].Value = counter1.CalibrationUnits;
                if (counter2 != null)
                    row.Cells[grid.Columns["Unit2Column"].Index].Value = counter2.CalibrationUnits;
                if (counter3 != null)
                    row.Cells[grid.Columns["Unit3Column"].Index].Value = counter3.CalibrationUnits;
                if (counter4 != null)
                    row.Cells[grid.Columns["Unit4Column"].Index].Value = counter4.CalibrationUnits;

                grid.Rows.Add(row);

                totalCounter1 += reps[i].Counter1Value;
                totalCounter2 += reps[i].Counter2Value;
                totalCounter3 += reps[i].Counter3Value;
                totalCounter4 += reps[i].Counter4Value;
            }

            row = new DataGridViewRow();
            row.CreateCells(grid);

            row.Cells[grid.Columns["ObjectColumn"].Index].Value = obj.Name;
            row.Cells[grid.Columns["TimeColumn"].Index].Value = "Итого";

            row.Cells[grid.Columns["Counter1Column"].Index].Value = fmUtils.doubleToStr(totalCounter1);
            row.Cells[grid.Columns["Counter2Column"].Index].Value = fmUtils.doubleToStr(totalCounter2);
            row.Cells[grid.Columns["Counter3Column"].Index].Value = fmUtils.doubleToStr(totalCounter3);
            row.Cells[grid.Columns["Counter4Column"].Index].Value = fmUtils.doubleToStr(totalCounter4);
            if (counter1 != null)
                row.Cells[grid.Columns["Unit1Column"].Index].Value = counter1.CalibrationUnits;
            if (counter2 != null)
                row.Cells[grid.Columns["Unit2Column"].Index].Value = counter2.CalibrationUnits;
            if (counter3 != null)
                row.Cells[grid.Columns["Unit3Column"].Index].Value = counter3.CalibrationUnits;
            if (counter4 != null)
                row.Cells[grid.Columns["Unit4Column"].Index].Value = counter4.CalibrationUnits;

            grid.Rows.Add(row);
        }

        /// <summary>
        /// Returns the features of one type linked to any object in a comma-separated id list.
        /// Pieces that are not integers are dropped, so "12, 7,x" queries ids 12 and 7; a list with
        /// no valid id makes the in () clause invalid, the error is logged and an empty list is
        /// returned.
        /// </summary>
        public List<fmAlarmFeature> getAllAlarmFeatures(fmAlarmFeatureEnum FeatureType, string objs, ref MySqlConnection conn)
        {
            List<fmAlarmFeature> fl = new List<fmAlarmFeature>();
            try
            {
                List<string> ids = new List<string>();
                foreach (string part in (objs ?? "").Split(','))
                {
                    long objId;
                    if (long.TryParse(part.Trim(), out objId))
                        ids.Add(objId.ToString());
                }
                string sql_text = string.Format("select distinct alarmfid from fm_alarmobject where objid in ({0})", string.Join(",", ids));
                MySqlDataAdapter adapter = new MySqlDataAdapter(sql_text, conn);
                DataTable table = new DataTable();
                adapter.Fill(table);
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    fmAlarmFeature allarm = new fmAlarmFeature();
                    allarm.Uid = long.Parse(table.Rows[i]["alarmfid"].ToString());
                    // Only features that load without error and match the requested type are kept.
                    if (allarm.loadFeature(ref conn) == null)
                    {
                        if (allarm.FeatureType == FeatureType)
                        {
                            fl.Add(allarm);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                fmServer.OnError(ee);
            }
            return fl;
        }

        /// <summary>
        /// Returns the features of one type linked to at least one object in the user's parent
        /// group's groups. A user without a parent group gets an empty list, and an error part-way
        /// returns the features found so far.
        /// </summary>
        public List<fmAlarmFeature> getAllAlarmFeatures(fmAlarmFeatureEnum FeatureType, fmUser CurrentUser, ref MySqlConnection conn, fmObjectGroupsGroup AllGroups)
        {
            List<fmAlarmFeature> fl = new List<fmAlarmFeature>();
            
            if (CurrentUser.ParentGroup==null) return fl;
            
            try
            {
                // Only the feature type restricts the query; the group scope is applied below in
                // code.
                string sql_text = string.Format("select uid from fm_alarmfeature where feat_type={0}", (int)FeatureType, CurrentUser.GroupId);
                MySqlDataAdapter adapter = new MySqlDataAdapter(sql_text, conn);
                DataTable table = new DataTable();
                adapter.Fill(table);

                List<long> Objects = new List<long>();
                // Object uids are gathered from every group the user's parent group lists; ids
                // missing from the tree are skipped.
                foreach (long u in CurrentUser.ParentGroup.GroupsId)
                {
                    fmObjectGroup g = AllGroups.getGroup(u);
                    if (g != null)
                    {
                        foreach (fmObject o in g.fmObjects)
                            Objects.Add(o.Uid);
                    }
                }

                for (int i = 0; i < table.Rows.Count; i++)
                {
                    fmAlarmFeature allarm = new fmAlarmFeature();
                    allarm.Uid = long.Parse(table.Rows[i]["uid"].ToString());
                    if (allarm.loadFeature(ref conn) == null)
                    {
                        bool hasSelectedObject = false;
                        foreach (long o in allarm.ObjectsId)
                        {
                            if (Objects.Contains(o))
                            {
                                hasSelectedObject = true;
                                break;
                            }
                        }
                        if (hasSelectedObject)
                            fl.Add(allarm);
                    }
                }
            }
            catch (Exception ee)
            {
                fmServer.OnError(ee);
            }
            return fl;
        }

        /// <summary>
        /// Returns the check-point features linked to at least one object in the user's parent
        /// group's groups, loading every stored check point and filtering in code. Empty when the
        /// user has no parent group.
        /// </summary>
        public List<fmCheckPointFeature> getAllCheckPointFeatures(fmUser CurrentUser, ref MySqlConnection conn, fmObjectGroupsGroup AllGroups)
        {
            List<fmCheckPointFeature> fl = new List<fmCheckPointFeature>();

            if (CurrentUser.ParentGroup == null) return fl;

            try
            {
                string sql_text = string.Format("select uid from fm_checkpointfeature");
                MySqlDataAdapter adapter = new MySqlDataAdapter(sql_text, conn);
                DataTable table = new DataTable();
                adapter.Fill(table);

                List<long> Objects = new List<long>();
                foreach (long u in CurrentUser.ParentGroup.GroupsId)
                {
                    fmObjectGroup g = AllGroups.getGroup(u);
                    if (g != null)
                    {
                        foreach (fmObject o in g.fmObjects)
                            Objects.Add(o.Uid);
                    }
                }

                for (int i = 0; i < table.Rows.Count; i++)
                {
                    fmCheckPointFeature allarm = new fmCheckPointFeature();
                    allarm.Uid = long.Parse(table.Rows[i]["uid"].ToString());
                    if (allarm.loadFeature(ref conn) == null)
                    {
                        bool hasSelectedObject = false;
                        foreach (long o in allarm.ObjectsId)
                        {
                            if (Objects.Contains(o))
                            {
                                hasSelectedObject = true;
                                break;
                            }
                        }
                        if (hasSelectedObject)
                            fl.Add(allarm);
                    }
                }
            }
            catch (Exception ee)
            {
                fmServer.OnError(ee);
            }
            return fl;
        }

        /// <summary>
        /// Returns the multi-zone features linked to at least one object in the user's parent
        /// group's groups, loading every stored one and filtering by objectsUids. Empty when the
        /// user has no parent group.
        /// </summary>
        public List<fmMultipleZone> getAllMultAlarmFeatures(fmUser CurrentUser, ref MySqlConnection conn, fmObjectGroupsGroup AllGroups)
        {
            List<fmMultipleZone> fl = new List<fmMultipleZone>();

            if (CurrentUser.ParentGroup == null) return fl;
            
            try
            {
                string sql_text = string.Format("select uid from fm_multalarmfeat");
                MySqlDataAdapter adapter = new MySqlDataAdapter(sql_text, conn);
                DataTable table = new DataTable();
                adapter.Fill(table);

                List<long> Objects = new List<long>();
                foreach (long u in CurrentUser.ParentGroup.GroupsId)
                {
                    fmObjectGroup g = AllGroups.getGroup(u);
                    if (g != null)
                    {
                        foreach (fmObject o in g.fmObjects)
                            Objects.Add(o.Uid);
                    }
                }

                for (int i = 0; i < table.Rows.Count; i++)
                {
                    fmMultipleZone allarm = new fmMultipleZone();
                    allarm.Uid = long.Parse(table.Rows[i]["uid"].ToString());
                    if (allarm.loadFeature(ref conn) == null)
                    {
                        bool hasSelectedObject = false;
                        foreach (long o in allarm.objectsUids)
                        {
                            if (Objects.Contains(o))
                            {
                                hasSelectedObject = true;
                                break;
                            }
                        }
                        if (hasSelectedObject)
                            fl.Add(allarm);
                    }
                }
            }
            catch (Exception ee)
            {
                fmServer.OnError(ee);
            }
            return fl;
        }

        /// <summary>
        /// Appends a timestamped line to Logs\ClientActions_dd_MM_yyyy.log under the program folder
        /// using the system default encoding. Any failure, such as a missing Logs folder, is
        /// ignored so logging never interrupts report generation.
        /// </summary>
        private void addToLogAction(string text)
        {
            try
            {
                string mtext = string.Format("[{0}] {1}\n", DateTime.Now, text);
                File.AppendAllText(Application.StartupPath + string.Format("\\Logs\\ClientActions_{0}.log", DateTime.Now.ToString("dd_MM_yyyy")), mtext, System.Text.Encoding.Default);

            }
            catch { }


        }
    }
}
