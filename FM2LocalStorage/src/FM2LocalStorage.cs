/*
 * Keeps a local SQLite cache of track packets and fuelling events fetched through an fmServer
 * client, in a database file beside the executing assembly. Each object gets its own table
 * fm_d<IMEI> with fixed columns uid, time, lon and lat, plus one text column per sensor uid and a
 * "<uid>_" column for calibrated values; fm_sens keeps a hash per sensor, and fueling keeps
 * fuelling intervals. CheckObj makes an object's table match its current sensors and clears cached
 * rows when a sensor hash changes. getData and getPakets then compare server and local packet
 * counts for the range, and on a mismatch newPakets reloads the range day by day through
 * newDayPakets, which also refreshes fuelling through getDayFueling. Errors are caught and written
 * to a text log instead of being rethrown, so callers can get null or empty results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using FM_Library;
using LanviNo;

namespace FM2LocalStorage
{
    public class FM2LocalStorage
    {
        /// <summary>
        /// Source of packet counts, track points and fuelling reports; each request to it passes
        /// Login.
        /// </summary>
        private fmServer Client;
        /// <summary>
        /// Reset to 0 by newPakets and raised once per day slice, including slices whose load
        /// threw; for a range from 1 Jan 10:00 to 3 Jan 05:00 it ends at 3.
        /// </summary>
        public int Counter;

        /// <summary>
        /// Set by the constructor to the database path next to the executing assembly; every method
        /// opens its own connection with it.
        /// </summary>
        private string baseName = "";
        /// <summary>
        /// Text log written by ToLog, in the same folder as the database.
        /// </summary>
        private string logfile = "";

        /// <summary>
        /// Account name passed with each server request.
        /// </summary>
        private string Login = "";

        /// <summary>
        /// Creates the database file if it is absent and tries to create the two shared tables.
        /// Both CREATE statements share one try block, so if the first throws (for example because
        /// fm_sens already exists) the second is not attempted and the exception is logged.
        /// </summary>
        public FM2LocalStorage(string _Login, fmServer _Client)
        {
            // The path is joined with a literal backslash to the assembly's folder.
            baseName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\fm2ls.db3";
            logfile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\fm2ls.txt";

            if (!File.Exists(baseName))
            {
                // CreateFile only makes an empty database file; no tables exist until the
                // statements below run.
                SQLiteConnection.CreateFile(baseName);
            }

            try
            {
                SQLiteConnection Connection = new SQLiteConnection();
                Connection.ConnectionString = "Data Source = " + baseName;
                Connection.Open();

                using (SQLiteCommand Command = new SQLiteCommand(Connection))
                {
                    // fm_sens maps a sensor uid to the hash that CheckObj compares with the
                    // sensor's current hash.
                    Command.CommandText = "CREATE TABLE [fm_sens] ([uid] LONG NOT NULL, [tar_hash] TEXT NOT NULL);";
                    Command.CommandType = CommandType.Text;
                    Command.ExecuteNonQuery();

                    // fueling holds one row per fuelling event, keyed by IMEI and sensor uid;
                    // begin and end are stored as text in the same format as packet times.
                    Command.CommandText = "CREATE TABLE [fueling] ([imei] TEXT NOT NULL, [begin] DATETIME NOT NULL, [end] DATETIME NOT NULL, [fuel] TEXT DEFAULT 0, [sensor] LONG NOT NULL);";
                    Command.CommandType = CommandType.Text;
                    Command.ExecuteNonQuery();
                }

                Connection.Close();
            }
            catch (Exception ex)
            {
                ToLog("init CREATE TABLEs", ex);
            }

            // Login and Client are only stored here; the constructor itself makes no server calls.
            Login = _Login;
            Client = _Client;
        }

        /// <summary>
        /// Splits From..To into calendar-day slices and loads each one through newDayPakets. Each
        /// slice runs from its start to 23:59:59 of that day, clipped to To; for From 5 Mar 14:30
        /// and To 6 Mar 08:00 the slices are 14:30–23:59:59 and 00:00:00–08:00. If From is later
        /// than To the loop never runs.
        /// </summary>
        public void newPakets(fmObject Obj, DateTime From, DateTime To)
        {
            Counter = 0;

            DateTime day;
            DateTime dEnd;

            day = From;
            while (day <= To)
            {
                // Times are stored with whole seconds, so 23:59:59 followed by a one second step
                // leaves no gap between slices.
                dEnd = new DateTime(day.Year, day.Month, day.Day, 23, 59, 59);
                if (dEnd > To)
                {
                    dEnd = To;
                }

                // A failure in one day is logged and the loop moves on, so later days are still
                // loaded.
                try
                {
                    newDayPakets(Obj, day, dEnd);
                }
                catch (Exception ex)
                {
                    ToLog("newPakets", ex);
                }

                Counter++;

                // The next slice starts at 00:00:00 of the following day; the loop stops once that
                // start passes To.
                day = dEnd.AddSeconds(1);
            }
        }

        /// <summary>
        /// Reloads one day slice only when the server's packet count differs from the local row
        /// count. On a mismatch it deletes the slice's rows and any fuelling events that touch it,
        /// inserts fresh rows from the server's track points, and then rebuilds the fuelling events
        /// for the slice.
        /// </summary>
        private void newDayPakets(fmObject Obj, DateTime From, DateTime To) 
        {
            try
            {
                SQLiteConnection Connection = new SQLiteConnection();
                Connection.ConnectionString = "Data Source = " + baseName;
                Connection.Open();

                Int64 NumServer;
                // NumBase stays 0 if the count query throws, so the slice is reloaded unless the
                // server also reports no packets.
                Int64 NumBase = 0;
                NumServer = Client.getObjectPaketsNum(Login, Obj.IMEI, From, To);

                using (SQLiteCommand Command = new SQLiteCommand(Connection))
                {
                    try
                    {
                        Command.CommandText = String.Format("SELECT COUNT(uid) FROM fm_d{0} WHERE time>=@from AND time<=@to;", Obj.IMEI);
                        Command.CommandType = CommandType.Text;
                        // Times are bound as "yyyy-MM-dd HH:mm:ss" text, which sorts in time
                        // order, so the >= and <= comparisons on the stored text select the right
                        // range.
                        Command.Parameters.AddWithValue("@from", From.ToString("yyyy-MM-dd HH:mm:ss"));
                        Command.Parameters.AddWithValue("@to", To.ToString("yyyy-MM-dd HH:mm:ss"));
                        NumBase = (Int64)Command.ExecuteScalar();
                    }
                    catch (Exception ex)
                    {
                        ToLog("SELECT COUNT(uid) FROM fm_d", ex);
                    }
                }

                if (NumServer != NumBase)
                {
                    using (SQLiteCommand Command = new SQLiteCommand(Connection))
                    {
                        try
                        {
                            // The old rows of the slice are removed before new ones are inserted,
                            // so a reload does not duplicate rows.
                            Command.CommandText = String.Format("DELETE FROM fm_d{0} WHERE time>=@from AND time<=@to;", Obj.IMEI);
                            Command.CommandType = CommandType.Text;
                            Command.Parameters.Clear();
                            Command.Parameters.AddWithValue("@from", From.ToString("yyyy-MM-dd HH:mm:ss"));
                            Command.Parameters.AddWithValue("@to", To.ToString("yyyy-MM-dd HH:mm:ss"));
                            Command.ExecuteNonQuery();

                            // Removes events that begin inside the slice; the next statement
                            // removes those that end inside it. Together they match the events
                            // getDayFueling writes back for the slice.
                            Command.CommandText = "DELETE FROM [fueling] WHERE imei=@imei AND begin>=@from AND begin<=@to;";
                            Command.CommandType = CommandType.Text;
                            Command.Parameters.Clear();
                            Command.Parameters.AddWithValue("@imei", Obj.IMEI);
                            Command.Parameters.AddWithValue("@from", From.ToString("yyyy-MM-dd HH:mm:ss"));
                            Command.Parameters.AddWithValue("@to", To.ToString("yyyy-MM-dd HH:mm:ss"));
                            Command.ExecuteNonQuery();

                            Command.CommandText = "DELETE FROM [fueling] WHERE imei=@imei AND end>=@from AND end<=@to;";
                            Command.CommandType = CommandType.Text;
                            Command.Parameters.Clear();
                            Command.Parameters.AddWithValue("@imei", Obj.IMEI);
                            Command.Parameters.AddWithValue("@from", From.ToString("yyyy-MM-dd HH:mm:ss"));
                            Command.Parameters.AddWithValue("@to", To.ToString("yyyy-MM-dd HH:mm:ss"));
                            Command.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            ToLog("DELETE FROM", ex);
                        }
                    }

                    // Track points are fetched only after the deletes, and only for this slice.
                    List<fmTrackPoint> data = Client.getObjectInfo(Login, Obj.IMEI, From, To, false);
                    // The four base columns are always inserted first and are bound to @v0..@v3.
                    string BaseColumnsNames = "[uid],[time],[lon],[lat],";
                    // All inserts for the slice share this transaction, which the finally block
                    // commits.
                    SQLiteTransaction Transaction = Connection.BeginTransaction();
                    try
                    {
                        // For each sensor with numPointAfterIgnition > 0, counts the consecutive
                        // packets for which checkSensorOnPower returned true.
                        Dictionary<long, int> Counters = new Dictionary<long, int>();
                        foreach (fmSensor sens in Obj.Sensors)
                        {
                            // Counters holds only these sensors, and every later access to it is
                            // guarded by the same condition.
                            if (sens.numPointAfterIgnition > 0) { Counters.Add(sens.Uid, 0); }
                        }

                        foreach (fmTrackPoint tp in data)
                        {
                            // Each packet is parsed with Razbor; a packet that fails to parse
                            // produces no row.
                            LanviNo.LanviNo FMS = new LanviNo.LanviNo();
                            Terminal_Paket Bag = new Terminal_Paket();
                            if (FMS.Razbor(tp.Packet, out Bag))
                            {
                                // Bag is changed in place by reference before any sensor value is
                                // read from it.
                                fmUtils.editTPExtPowerDepence(ref Bag, Obj);

                                List<string> Values = new List<string>();
                                Values.Add(tp.Uid.ToString());
                                Values.Add(tp.time.ToString("yyyy-MM-dd HH:mm:ss"));
                                Values.Add(tp.Lon.ToString());
                                Values.Add(tp.Lat.ToString());
                                // Placeholder names are numbered from Values.Count at the time
                                // each value is added, so @vN always matches index N in Values.
                                string ColumnsValues = "@v0,@v1,@v2,@v3,";
                                string SubColumnsNames = "";
                                foreach (fmSensor sens in Obj.Sensors)
                                {
                                    if (sens.numPointAfterIgnition > 0)
                                    {
                                        // The counter is updated on every parsed packet, before
                                        // and regardless of whether the sensor value can be read.
                                        if (fmUtils.checkSensorOnPower(Obj, sens.SensorId, Bag)) { Counters[sens.Uid] = Counters[sens.Uid] + 1; }
                                        else { Counters[sens.Uid] = 0; }
                                    }

                                    string val = "";
                                    if (sens.getSensorValue(Bag, out val, Obj, false))
                                    {
                                        // A sensor with numPointAfterIgnition = 3 gets a value
                                        // only from the fourth consecutive powered packet onward.
                                        // With counters 1, 2 and 3 its column is left at its NULL
                                        // default, and at 4 the value is written.
                                        if (sens.numPointAfterIgnition > 0) { if (Counters[sens.Uid] > sens.numPointAfterIgnition) { SubColumnsNames += "[" + sens.Uid.ToString() + "],"; ColumnsValues += "@v" + Values.Count.ToString() + ","; Values.Add(val); } }
                                        else { SubColumnsNames += "[" + sens.Uid.ToString() + "],"; ColumnsValues += "@v" + Values.Count.ToString() + ","; Values.Add(val); }

                                        val = "";
                                        // The calibrated value goes to the "<uid>_" column. It is
                                        // tried only when the raw value was read, and the ignition
                                        // counter does not gate it.
                                        if (sens.hasCalibrValue() && sens.getSensorValue(Bag, out val, Obj, true))
                                        {
                                            SubColumnsNames += "[" + sens.Uid.ToString() + "_],";
                                            ColumnsValues += "@v" + Values.Count.ToString() + ",";
                                            Values.Add(val);
                                        }
                                    }
                                }
                                SubColumnsNames = BaseColumnsNames + SubColumnsNames;
                                // Removes the trailing comma; the base columns are always present,
                                // so the list is never empty.
                                SubColumnsNames = SubColumnsNames.Substring(0, SubColumnsNames.Length - 1);

                                ColumnsValues = ColumnsValues.Substring(0, ColumnsValues.Length - 1);

                                using (SQLiteCommand Command = new SQLiteCommand(Connection))
                                {
                                    try
                                    {
                                        // Table and column names are built from the IMEI and
                                        // sensor uids, while the values go in as parameters.
                                        Command.CommandText = string.Format("INSERT INTO fm_d{0} ({1}) VALUES ({2});",
                                                            Obj.IMEI, SubColumnsNames, ColumnsValues);
                                        Command.CommandType = CommandType.Text;
                                        for (int i = 0; i < Values.Count; i++)
                                        {
                                            Command.Parameters.AddWithValue("@v" + i.ToString(), Values[i]);
                                        }
                                        Command.Transaction = Transaction;
                                        Command.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        ToLog("INSERT INTO fm_d", ex);
                                    }
                                }
                               
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ToLog("запрос пакетов", ex);
                    }
                    finally
                    {
                        // The commit runs in finally, so rows inserted before an exception in the
                        // loop are kept.
                        Transaction.Commit();
                    }

                    // Fuelling is rebuilt only for objects that report a fuel sensor, CAN tank or
                    // RS232 fuel source, and only after the packet rows are committed.
                    if (Obj.hasFuelSensor() > 0 || Obj.hasFuelTankCAN() > 0 || Obj.hasFuelRS232() > 0)
                    {
                        // The first call passes the slice as both the original span and the
                        // current window.
                        getDayFueling(Connection, Obj, From, To, From, To);
                    }
                }

                Connection.Close();
            }
            catch (Exception ex)
            {
                ToLog("newDayPakets", ex);
            }
        }

        /// <summary>
        /// Fetches a fuelling report for the window From..To and writes the events that touch
        /// FromOrig..ToOrig into the fueling table. The window is widened and the report fetched
        /// again until no event crosses its edges; only then are inserts made, on the shared
        /// connection and outside any transaction.
        /// </summary>
        private void getDayFueling(SQLiteConnection conn, fmObject Obj, DateTime FromOrig, DateTime ToOrig, DateTime From, DateTime To)
        {
            // The difference between From converted to local time and From itself, sent in hours
            // with the report request; it is zero when From is already of local kind.
            TimeSpan tmspan=From.ToLocalTime()-From;

            Hashtable Fueling = new Hashtable();
            Client.getFuelingReport(Login, new List<fmObject>() { Obj }, From, To, out Fueling, tmspan.TotalHours,50,200,5);
            // The report hashtable is keyed by object Uid; a missing entry casts to null and
            // nothing is written.
            fmFuelingDayReportClass tRep = (fmFuelingDayReportClass)Fueling[Obj.Uid];
            if (tRep != null)
            {
                // The window edges start at the current window, and the loop below only pushes
                // them outward.
                DateTime nNS = From;
                DateTime nNF = To;
                foreach (fmFuelingInfoClass fInfo in tRep.Fuelings)
                {

                    // A fuelling that starts before the window start, or ends after its end,
                    // widens the request window to cover it, and the report is fetched again
                    // for the wider window.
                    if (fInfo.StartTime.ToUniversalTime() < nNS)
                    {
                        nNS = fInfo.StartTime.ToUniversalTime();
                    }
                    if (fInfo.StopTime.ToUniversalTime() > nNF)
                    {
                        nNF = fInfo.StopTime.ToUniversalTime();
                    }
                }

                // Recursion ends when no event crosses the current window's edges; events are
                // inserted only from the report of that final window, and only those that begin
                // or end in the original span (FromOrig..ToOrig), as the reload deletes them.
                if (nNS != From || nNF != To)
                    getDayFueling(conn, Obj, FromOrig, ToOrig, nNS, nNF);
                else foreach (fmFuelingInfoClass fInfo in tRep.Fuelings)
                    {
                        // Event times are compared in UTC, the same form in which they are stored.
                        DateTime fBegin = fInfo.StartTime.ToUniversalTime(), fEnd = fInfo.StopTime.ToUniversalTime();
                        // Skips an event when neither its begin nor its end lies in the original
                        // span. For a slice 00:00–23:59:59, an event from 23:50 to 00:20 the next
                        // day is kept, and an event wholly on the next day is skipped.
                        if ((fBegin < FromOrig || fBegin > ToOrig) && (fEnd < FromOrig || fEnd > ToOrig)) continue;

                        using (SQLiteCommand Command = new SQLiteCommand(conn))
                        {
                            try
                            {
                                // Stays 0 when no sensor name matches the report's sensorName, and
                                // the row is then stored with sensor 0.
                                long SensorUid = 0;
                                foreach (fmSensor sensor in Obj.Sensors)
                                {
                                    if (sensor.Name == fInfo.sensorName)
                                    {
                                        SensorUid = sensor.Uid;
                                        break;
                                    }
                                }

                                // Each insert commits on its own, since these commands are not
                                // attached to a transaction.
                                Command.CommandText = "INSERT INTO [fueling] ([imei],[begin],[end],[fuel],[sensor]) VALUES (@imei,@begin,@end,@fuel,@sensor);";
                                Command.Parameters.AddWithValue("@imei", Obj.IMEI);
                                Command.Parameters.AddWithValue("@begin", fInfo.StartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));
                                Command.Parameters.AddWithValue("@end", fInfo.StopTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));
                                Command.Parameters.AddWithValue("@fuel", fInfo.Value.ToString());
                                Command.Parameters.AddWithValue("@sensor", SensorUid.ToString());
                                Command.CommandType = CommandType.Text;
                                Command.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                ToLog("INSERT INTO [fueling]", ex);
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Makes fm_d&lt;IMEI&gt; hold exactly the base columns plus one column per sensor, with a
        /// "&lt;uid&gt;_" column for each calibrated sensor, and keeps fm_sens hashes current.
        /// Reading the schema fails when the table does not exist, and the catch creates it. When
        /// the columns differ, the table and the object's fuelling rows are dropped, and the method
        /// calls itself so that the next pass creates a fresh table.
        /// </summary>
        public void CheckObj(fmObject Obj)
        {
            try
            {
                SQLiteConnection Connection = new SQLiteConnection();
                Connection.ConnectionString = "Data Source = " + baseName;
                Connection.Open();

                try
                {
                    // With limit 0 no rows are read, but Fill still fills Table.Columns with the
                    // table's schema.
                    String _select = String.Format("SELECT * FROM fm_d{0} limit 0;",Obj.IMEI);
                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(_select, Connection);

                    DataTable Table = new DataTable();
                    adapter.Fill(Table);

                    List<string> ColumnsObj = new List<string>();
                    List<string> ColumnsBase = new List<string>();
                   
                    List<string> ColumnsPlus = new List<string>();
                    List<string> ColumnsMinus = new List<string>();

                    foreach (fmSensor sens in Obj.Sensors)
                    {
                        // These are the expected column names in the same form CREATE TABLE and
                        // the inserts use them.
                        ColumnsObj.Add(sens.Uid.ToString());
                        if (sens.hasCalibrValue())
                            ColumnsObj.Add(sens.Uid.ToString() + "_");
                    }
                    ColumnsObj.Add("uid");
                    ColumnsObj.Add("time");
                    ColumnsObj.Add("lon");
                    ColumnsObj.Add("lat");

                    foreach (DataColumn col in Table.Columns)
                    {
                        ColumnsBase.Add(col.ColumnName);

                        // Columns in the table that the object no longer has. If sensor 17 was
                        // removed, "17" lands here; if sensor 23 with calibration was added, "23"
                        // and "23_" go to ColumnsPlus.
                        if (!ColumnsObj.Contains(col.ColumnName))
                        {
                            ColumnsMinus.Add(col.ColumnName);
                        }
                    }

                    foreach(string column in ColumnsObj)
                    {
                        if(!ColumnsBase.Contains(column))
                        {
                            ColumnsPlus.Add(column);
                        }
                    }

                    // Any difference rebuilds the whole table and loses all its cached rows;
                    // columns are never altered in place.
                    if (ColumnsMinus.Count > 0 || ColumnsPlus.Count > 0)
                    {
                        using (SQLiteCommand Command = new SQLiteCommand(Connection))
                        {
                            try
                            {
                                Command.CommandText = String.Format("DROP TABLE fm_d{0};", Obj.IMEI);
                                Command.CommandType = CommandType.Text;
                                Command.ExecuteNonQuery();

                                Command.CommandText = "DELETE FROM [fueling] WHERE imei=@imei;";
                                Command.CommandType = CommandType.Text;
                                Command.Parameters.AddWithValue("@imei", Obj.IMEI);
                                Command.ExecuteNonQuery();

                            }
                            catch (Exception ex)
                            {
                                ToLog("DROP TABLE fm_d", ex);
                            }
                        }

                        // The connection is closed before the recursive call, which opens its own;
                        // the return skips the hash check here, because the recursive pass does
                        // it.
                        Connection.Close();
                        CheckObj(Obj);
                        return;
                    }
                }
                catch
                {
                    try
                    {
                        // The list starts with ", " so it follows [lat] directly. Cutting the
                        // final two characters removes the trailing ", ", and with no sensors the
                        // text becomes empty.
                        string columns = ", ";
                        foreach (fmSensor sens in Obj.Sensors)
                        {
                            columns += "[" + sens.Uid.ToString() + "] TEXT DEFAULT NULL, ";
                            if (sens.hasCalibrValue())
                                columns += "[" + sens.Uid.ToString() + "_] TEXT DEFAULT NULL, ";
                        }
                        columns = columns.Substring(0, columns.Length - 2);

                        using (SQLiteCommand Command = new SQLiteCommand(Connection))
                        {
                            // Sensor columns are nullable TEXT, so a value left out of an insert
                            // stays NULL.
                            Command.CommandText = "CREATE TABLE [fm_d" + Obj.IMEI + "] ([uid] LONG NOT NULL, [time] DATETIME NOT NULL, [lon] TEXT DEFAULT 0, [lat] TEXT DEFAULT 0" + columns + ");";
                            Command.CommandType = CommandType.Text;
                            Command.ExecuteNonQuery();

                            // The time index serves the range queries used by every read and
                            // delete.
                            Command.CommandText = "CREATE INDEX FK_uid_" + Obj.IMEI + " ON fm_d" + Obj.IMEI + " (uid);";
                            Command.ExecuteNonQuery();

                            Command.CommandText = "CREATE INDEX FK_time_" + Obj.IMEI + " ON fm_d" + Obj.IMEI + " (time);";
                            Command.ExecuteNonQuery();
                        }

                    }
                    catch (Exception ex)
                    {
                        ToLog("CREATE TABLE [fm_d", ex);
                    }

                }

                try
                {
                    string sHash;
                    foreach (fmSensor sens in Obj.Sensors)
                    {
                        sHash = "";

                        using (SQLiteCommand Command = new SQLiteCommand(Connection))
                        {
                            try
                            {
                                // ExecuteScalar returns null when the sensor has no row, and this
                                // leads to the insert branch below.
                                Command.CommandText = "SELECT tar_hash FROM fm_sens WHERE uid=@uid limit 1;";
                                Command.CommandType = CommandType.Text;
                                Command.Parameters.AddWithValue("@uid", sens.Uid.ToString());
                                sHash = (string)Command.ExecuteScalar();
                            }
                            catch (Exception ex)
                            {
                                ToLog("SELECT tar_hash FROM fm_sens", ex);
                            }

                            // A sensor seen for the first time only gets its hash stored; cached
                            // rows are kept, and continue skips the comparison.
                            if (sHash == null)
                            {
                                try
                                {
                                    sHash = sens.getHash(Obj);
                                    Command.CommandText = "INSERT INTO fm_sens (uid,tar_hash) VALUES (@uid,@hash);";
                                    Command.CommandType = CommandType.Text;
                                    Command.Parameters.Clear();
                                    Command.Parameters.AddWithValue("@uid", sens.Uid.ToString());
                                    Command.Parameters.AddWithValue("@hash", sHash);
                                    Command.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    ToLog("INSERT INTO fm_sens", ex);
                                }
                                continue;
                            }

                            // A changed hash updates fm_sens and deletes every row of the object's
                            // table, so the next count check finds a mismatch and reloads from the
                            // server. The fueling rows are not touched here.
                            if (sHash != sens.getHash(Obj))
                            {
                                try
                                {
                                    sHash = sens.getHash(Obj);
                                    Command.CommandText = "UPDATE fm_sens SET tar_hash=@hash WHERE uid=@uid;";
                                    Command.CommandType = CommandType.Text;
                                    Command.Parameters.Clear();
                                    Command.Parameters.AddWithValue("@uid", sens.Uid.ToString());
                                    Command.Parameters.AddWithValue("@hash", sHash);
                                    Command.ExecuteNonQuery();

                                    Command.CommandText = String.Format("DELETE FROM fm_d{0};", Obj.IMEI);
                                    Command.Parameters.Clear();
                                    Command.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    ToLog("UPDATE fm_sens", ex);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ToLog("checkobj1", ex);
                }

                Connection.Close();

            }
            catch (Exception ex)
            {
                ToLog("checkobj1", ex);
            }
        }

        /// <summary>
        /// Returns the cached rows for From..To with the chosen sensor columns, first running
        /// CheckObj and reloading through newPakets when the server and local counts differ.
        /// Returns null if an exception occurs before the result table is created.
        /// </summary>
        public DataTable getData(fmObject Obj, DateTime From, DateTime To, List<fmSensor> sensors, bool geo)
        {
            DataTable FromBase = null;
            try
            {
                SQLiteConnection Connection = new SQLiteConnection();
                Connection.ConnectionString = "Data Source = " + baseName;
                Connection.Open();

                // CheckObj opens and closes its own connection while this one stays open.
                CheckObj(Obj);

                Int64 NumServer;
                Int64 NumBase = 0;
                NumServer = Client.getObjectPaketsNum(Login, Obj.IMEI, From, To);
                
                using (SQLiteCommand Command = new SQLiteCommand(Connection))
                {
                    try
                    {
                        Command.CommandText = String.Format("SELECT COUNT(uid) FROM fm_d{0} WHERE time>=@from AND time<=@to;", Obj.IMEI);
                        Command.CommandType = CommandType.Text;
                        Command.Parameters.AddWithValue("@from", From.ToString("yyyy-MM-dd HH:mm:ss"));
                        Command.Parameters.AddWithValue("@to", To.ToString("yyyy-MM-dd HH:mm:ss"));
                        NumBase = (Int64)Command.ExecuteScalar();
                    }
                    catch (Exception ex)
                    {
                        ToLog("getdata: SELECT COUNT(uid) FROM fm_d", ex);
                    }
                }

                // The count is compared for the whole range, and newPakets then checks each day
                // again, reloading only the days whose counts differ.
                if (NumServer != NumBase)
                {
                    newPakets(Obj, From, To);
                }

                // The 'localtime' modifier reads the stored text as UTC and converts it to the
                // machine's zone, formatted as dd.MM.yyyy HH:mm:ss. The raw time column is not
                // returned.
                string _select = "strftime('%d.%m.%Y %H:%M:%S',[time],'localtime') AS time2,";
                if (geo)
                {
                    _select += "[lat],[lon],";
                }

                // Columns come from the sensors argument, not from Obj.Sensors. A sensor without a
                // column makes Fill throw, the error is logged, and the empty table created before
                // Fill is returned.
                foreach (fmSensor sens in sensors)
                {
                    _select += "[" + sens.Uid.ToString() + "],";
                    if (sens.hasCalibrValue())
                    {
                        _select += "[" + sens.Uid.ToString() + "_],";
                    }
                }
                // Removes the trailing comma; time2 is always present, so the list is never empty.
                _select = _select.Substring(0, _select.Length - 1);

                _select = String.Format("SELECT {0} FROM fm_d{1} WHERE time>=@from AND time<=@to ORDER BY [time] ASC;",
                                    _select, Obj.IMEI);

                SQLiteDataAdapter adapter = new SQLiteDataAdapter(_select, Connection);
                adapter.SelectCommand.Parameters.AddWithValue("@from", From.ToString("yyyy-MM-dd HH:mm:ss"));
                adapter.SelectCommand.Parameters.AddWithValue("@to", To.ToString("yyyy-MM-dd HH:mm:ss"));

                FromBase = new DataTable();
                adapter.Fill(FromBase);

                using (SQLiteCommand Command = new SQLiteCommand(Connection))
                {
                    try
                    {
                        Command.CommandType = CommandType.Text;
                        // VACUUM rebuilds the database file after each read, which gives back the
                        // space freed by the deletes during reloads.
                        Command.CommandText = "VACUUM";
                        Command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        ToLog("VACUUM", ex);
                    }
                }
                Connection.Close();
            }
            catch (Exception ex)
            {
                ToLog("getData", ex);
            }

            return FromBase;
        }
        /// <summary>
        /// Same as the full overload, without lat and lon.
        /// </summary>
        public DataTable getData(fmObject Obj, DateTime From, DateTime To, List<fmSensor> sensors)
        {
            return getData(Obj, From, To, sensors, false);
        }

        /// <summary>
        /// Reads only the cached fueling rows and never triggers a reload. It returns the events
        /// whose begin or end lies in From..To for the given sensor uid, which is compared as text.
        /// </summary>
        public DataTable getFuelingData(fmObject Obj, DateTime From, DateTime To, fmSensor sensor)
        {
            DataTable FromBase = null;
            try
            {
                SQLiteConnection Connection = new SQLiteConnection();
                Connection.ConnectionString = "Data Source = " + baseName;
                Connection.Open();

                string _select = "[begin],[end],[fuel]";

                // The OR keeps events that start before From or end after To, as long as one of
                // their ends lies inside the range.
                _select = String.Format("SELECT {0} FROM [fueling] WHERE (imei=@imei) AND (sensor=@sensor) AND ((begin>=@from AND begin<=@to) OR (end>=@from AND end<=@to));",
                                    _select);

                SQLiteDataAdapter adapter = new SQLiteDataAdapter(_select, Connection);
                adapter.SelectCommand.Parameters.AddWithValue("@from", From.ToString("yyyy-MM-dd HH:mm:ss"));
                adapter.SelectCommand.Parameters.AddWithValue("@to", To.ToString("yyyy-MM-dd HH:mm:ss"));
                adapter.SelectCommand.Parameters.AddWithValue("@imei", Obj.IMEI);
                adapter.SelectCommand.Parameters.AddWithValue("@sensor", sensor.Uid.ToString());

                FromBase = new DataTable();
                adapter.Fill(FromBase);

                Connection.Close();
            }
            catch (Exception ex)
            {
                ToLog("getFuelingData", ex);
            }

            return FromBase;
        }

        /// <summary>
        /// Runs the same schema check and count-based reload as getData, then reads the time and
        /// paket columns and rebuilds track points from them.
        /// </summary>
        private List<fmTrackPoint> getPakets(fmObject Obj, DateTime From, DateTime To)
        {
            List<fmTrackPoint> pakets = new List<fmTrackPoint>();

            try
            {
                SQLiteConnection Connection = new SQLiteConnection();
                Connection.ConnectionString = "Data Source = " + baseName;
                Connection.Open();

                CheckObj(Obj);

                Int64 NumServer;
                Int64 NumBase = 0;
                NumServer = Client.getObjectPaketsNum(Login, Obj.IMEI, From, To);

                using (SQLiteCommand Command = new SQLiteCommand(Connection))
                {
                    try
                    {
                        Command.CommandText = String.Format("SELECT COUNT(uid) FROM fm_d{0} WHERE time>=@from AND time<=@to;", Obj.IMEI);
                        Command.CommandType = CommandType.Text;
                        Command.Parameters.AddWithValue("@from", From.ToString("yyyy-MM-dd HH:mm:ss"));
                        Command.Parameters.AddWithValue("@to", To.ToString("yyyy-MM-dd HH:mm:ss"));
                        NumBase = (Int64)Command.ExecuteScalar();
                    }
                    catch (Exception ex)
                    {
                        ToLog("getPakets: SELECT COUNT(uid) FROM fm_d", ex);
                    }
                }

                if (NumServer != NumBase)
                {
                    newPakets(Obj, From, To);
                }

                string _select = String.Format("SELECT [time],[paket] FROM fm_d{0} WHERE time>=@from AND time<=@to ORDER BY [time] ASC;",
                                    Obj.IMEI);

                SQLiteDataAdapter adapter = new SQLiteDataAdapter(_select, Connection);
                adapter.SelectCommand.Parameters.AddWithValue("@from", From.ToString("yyyy-MM-dd HH:mm:ss"));
                adapter.SelectCommand.Parameters.AddWithValue("@to", To.ToString("yyyy-MM-dd HH:mm:ss"));
                DataTable FromBase = new DataTable();
                adapter.Fill(FromBase);

                fmTrackPoint paket;
                string txtHex;
                byte[] byteArray;
                for (int i = 0; i < FromBase.Rows.Count; i++)
                {
                    paket = new fmTrackPoint();
                    // DateTime.Parse reads the stored text using the current culture.
                    paket.time = DateTime.Parse(FromBase.Rows[i][0].ToString());
                    txtHex = FromBase.Rows[i][1].ToString();
                    // Each byte comes from two hex characters, so "0A1F" becomes {0x0A, 0x1F};
                    // with an odd length, integer division drops the last character.
                    byteArray = new byte[txtHex.Length / 2];
                    for (int k = 0; k < byteArray.Length; k++)
                    {
                        byteArray[k] = Convert.ToByte(txtHex.Substring(k * 2, 2), 16);
                    }
                    paket.Packet = byteArray;
                    pakets.Add(paket);
                }

                Connection.Close();
            }
            catch (Exception ex)
            {
                ToLog("getPakets", ex);
            }

            return pakets;
        }

        /// <summary>
        /// Deletes every cached row of the object but keeps its table, its fm_sens hashes and its
        /// fueling rows. The next getData then reloads the whole range from the server.
        /// </summary>
        public void ClearData(fmObject Obj)
        {
            try
            {
                SQLiteConnection Connection = new SQLiteConnection();
                Connection.ConnectionString = "Data Source = " + baseName;
                Connection.Open();

                using (SQLiteCommand Command = new SQLiteCommand(Connection))
                {
                    try
                    {
                        Command.CommandText = String.Format("DELETE FROM fm_d{0};", Obj.IMEI);
                        Command.CommandType = CommandType.Text;
                        Command.ExecuteNonQuery();

                        // VACUUM shrinks the file after the delete.
                        Command.CommandText = "VACUUM;";
                        Command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        ToLog("ClearData. command", ex);
                    }
                }

                Connection.Close();
            }
            catch (Exception ex)
            {
                ToLog("ClearData", ex);
            }
        }

        /// <summary>
        /// Appends one line, prefixed with the local time, to the log file and creates the file if
        /// it is absent. Any I/O error is swallowed, so logging never throws to its caller.
        /// </summary>
        private void ToLog(string mess)
        {
            try
            {
                FileStream fs;
                if (!File.Exists(logfile))
                {
                    fs = File.Create(logfile);
                }
                else
                {
                    fs = new FileStream(logfile, FileMode.Append);
                }

                StreamWriter writer = new StreamWriter(fs);
                writer.WriteLine("[" + DateTime.Now.ToString() + "] " + mess);
                writer.Close();
                fs.Close();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Builds a multi-line entry from the label, the exception message, one level of inner
        /// message and the stack trace, skipping empty parts. A null ex logs the label alone.
        /// </summary>
        private void ToLog(string mess, Exception ex)
        {
            try
            {
                string logText = mess;
                if (ex != null)
                {
                    if (!string.IsNullOrEmpty(ex.Message))
                    {
                        logText = logText + "\r\nMessage: " + ex.Message;
                    }
                    if ((ex.InnerException != null) && !string.IsNullOrEmpty(ex.InnerException.Message))
                    {
                        logText = logText + "\r\nInnerException.Message: " + ex.InnerException.Message;
                    }
                    if (!string.IsNullOrEmpty(ex.StackTrace))
                    {
                        logText = logText + "\r\nStackTrace: " + ex.StackTrace;
                    }
                }
                ToLog(logText);
            }
            catch { }
        }
    }
}
