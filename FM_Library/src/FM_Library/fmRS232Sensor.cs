/*
 * Maps raw RS232 sensor readings through a calibration table before alarm checks, and keeps that
 * table in an fm_rs232sensor row keyed by Uid. The calibration points feed a spline held in a
 * private array; checkAlarm and getCalibrValue build it on first use and then interpolate through
 * it. checkAlarm rates the calibrated value with Priority. For current packets it opens, continues
 * or closes the running alarm through the shared WasSend, LastPriority and LastCoordId state.
 * Readings from other packet types go to checkBlackBoxAlarm, which fits a past reading into the
 * alarm history already stored around its time. saveSensor, loadSensor and updateSensor each call
 * the base version first and stop on its error string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public class fmRS232Sensor : fmSensor
    {
        /// <summary>
        /// Calibration points, raw value to calibrated value. They are written as text in the form
        /// key_value;key_value and passed to createSpline, which needs at least five entries.
        /// </summary>
        public Dictionary<double,double> Calibration;
        /// <summary>
        /// Saved through a query parameter; null is written as an empty string.
        /// </summary>
        public string CalibrationUnits;
        /// <summary>
        /// Stored as 1 or 0 in the useantialias column; within this class it is only saved and
        /// loaded.
        /// </summary>
        public bool UseAntiAliasing = true;
        public object Smoothing;
        /// <summary>
        /// Filled lazily by createSpline and null while fewer than five points exist. Nothing in
        /// this class sets it back to null, so points added after it is built do not rebuild it.
        /// </summary>
        double[] spline = null;

        /// <summary>
        /// Every instance gets the same sensor type and id and starts with an empty calibration, so
        /// no spline exists until points are loaded or added.
        /// </summary>
        public fmRS232Sensor() : base() 
		{
            Priority = new fmPriority();
            Calibration = new Dictionary<double, double>();
            Smoothing = new object();

            SensorType = fmSensorTypeEnum.ST_StrelaD232;
            SensorId = 35;
		}

        /// <summary>
        /// Copies the dictionary into parallel key and value arrays in its enumeration order and
        /// passes them to spline3.buildakimaspline, which fills the spline field. With no
        /// dictionary or fewer than five points it returns false and leaves spline as it was.
        /// </summary>
        public bool createSpline()
        {
            if (Calibration == null || Calibration.Count < 5) return false;
            
            double[] keys = new double[Calibration.Count];
            double[] values = new double[Calibration.Count];

            int i = 0;            
            foreach (KeyValuePair<double,double> item in Calibration)
            {
                keys[i] = item.Key;
                values[i] = item.Value;
                i++;
            }
            spline3.buildakimaspline(keys, values, keys.Length, ref spline);
            return true;
        }

        /// <summary>
        /// Rates one reading, records it in the alarm tables and returns the priority it assigned.
        /// The message field set here is also read by beginAndCloseAlarm as the alarm text, so it
        /// has to be set before checkBlackBoxAlarm runs.
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, LanviNo.PaketType pak_type, bool power_on)
        {
            // A sensor that depends on external power reports Normal while the power is off, and
            // no alarm state is touched.
            if (ExtPwrDepend == true && power_on == false)
            {
                return fmPriorityEnum.P_Normal;
            }
            
            // The raw value is rated first so that, if the spline or a database call throws, the
            // method still returns this priority and message.
            fmPriorityEnum result = Priority.getPriority(Value, out message);
            if (message == "") message = TextOnAlarm;
            try
            {
                // ncv stays equal to Value when no spline can be built, for example with four
                // calibration points.
                double ncv = Value;

                if (spline == null)
                {
                    createSpline();
                }
                if(spline != null)
                    ncv = spline3.splineinterpolation(ref spline, Value);
                // The calibrated value replaces the raw rating, and the alarm rows record ncv
                // rather than Value.
                result = Priority.getPriority(ncv, out message);                

                if (message == "") message = TextOnAlarm;

                if (result != fmPriorityEnum.P_Normal)
                {
                    // Current packets drive the live alarm. With nothing sent yet, a new alarm
                    // starts. If the priority matches the last one, a point is added. If it
                    // differs, the old alarm is closed and a new one begins, in that order.
                    if (pak_type == LanviNo.PaketType.PT_current)
                    {
                        if (WasSend == false)
                        {
                            beginAlarm(ref conn, ncv, CoordId, EvTime, result);
                        }
                        else
                        {
                            if (LastPriority == result)
                            {
                                continueAlarm(ref conn, ncv, CoordId, EvTime, result);
                            }
                            else
                            {
                                closeAlarm(ref conn, ncv, CoordId, EvTime, result);                                
                                beginAlarm(ref conn, ncv, CoordId, EvTime, result);
                            }
                            // WasSend is assigned here only on the already-sent path; the
                            // first-alarm path does not assign it in this method.
                            WasSend = true;
                        }
                        // The last coordinate and priority are kept only for current packets, so
                        // the next reading compares against the live state.
                        LastCoordId = CoordId;
                        LastPriority = result;
                    }
                    else
                    {
                        // Offline data may fall between stored readings, so it does not change
                        // LastCoordId, WasSend or LastPriority.
                        checkBlackBoxAlarm(ref conn, ncv, CoordId, EvTime, result);
                        return result;
                    }
                }
                else
                {
                    // A normal reading ends the live alarm only for current packets. A normal past
                    // reading is neither stored nor used to close anything.
                    if (WasSend == true && pak_type == LanviNo.PaketType.PT_current)
                    {
                        closeAlarm(ref conn, ncv, CoordId, EvTime, result);
                        LastPriority = result;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported to fmServer and swallowed; the caller still gets a priority.
                fmServer.OnError(e);
            }

            return result;
        }

        /// <summary>
        /// Returns the calibrated value for a raw reading. One or two points go through
        /// getClbrValue and five or more through the spline. Zero, three or four points, or a
        /// spline that throws, return the input unchanged; with three points, 7 returns 7.
        /// </summary>
        public double getCalibrValue(double value)
        {
            double ret = value;

            if (Calibration.Count == 1) return getClbrValue(Calibration, value);
            if (Calibration.Count == 2) return getClbrValue(Calibration, value);

            try
            {
                if (spline == null)
                {
                    createSpline();
                }
                if (spline != null)
                    ret = spline3.splineinterpolation(ref spline, value);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return ret;
        }

        /// <summary>
        /// Inserts this sensor's row after the base row and returns null on success, otherwise the
        /// base error or the exception message. Because conn is passed by ref, the caller may get
        /// back a new, already opened connection.
        /// </summary>
        public override string saveSensor(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                MySqlCommand cmd;
                // A trivial query probes the connection. Any failure replaces conn with a freshly
                // opened one built from fmServer's connection string.
                try
                {
                    cmd = new MySqlCommand("select version()", conn);
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                ret = base.saveSensor(ref conn);
                if (ret != null) return ret;

                cmd = new MySqlCommand("", conn);

                // Creates the table on first save, so a fresh database needs no separate setup;
                // useantialias defaults to 0.
                cmd.CommandText = string.Format(@"create table if not exists fm_rs232sensor(uid bigint, 
                                                    calibration text(500), calibrunit varchar(50),
                                                    useantialias tinyint(1) default '0',
                                                    index uid_idx(uid)) CHARACTER SET=utf8");
                cmd.ExecuteNonQuery();

                string cal = "";
                int i = 0;

                // Builds the calibration text: {0:0, 12.5:40} becomes 0_0;12.5_40. The en-US
                // culture fixes '.' as the separator, and the format keeps up to eight decimals,
                // writes 0.25 as .25 and writes zero as an empty string, which is replaced with 0
                // here.
                foreach (KeyValuePair<double, double> item in Calibration)
                {
                    string c = "";
                    string a = item.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (a == "") a = "0";
                    string b = item.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US"));
                    if (b == "") b = "0";
                    if (i == 0)
                        c = string.Format("{0}_{1}", a, b);
                    else
                        c = string.Format(";{0}_{1}", a, b);
                    cal += c;
                    i++;
                }

                int aa = 0;
                if (UseAntiAliasing) aa = 1;

                // Uid and the calibration text are placed directly into the SQL text; only the
                // units go through a parameter.
                cmd.CommandText = string.Format(@"insert into fm_rs232sensor (uid,calibration,calibrunit,useantialias)
                    values({0},'{1}',@calibrunit,{2})",
                            Uid, cal, aa);
                cmd.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");

                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Loads the base fields first, then the first fm_rs232sensor row for Uid. With no row it
        /// returns a fixed error string; on success it returns null.
        /// </summary>
        public override string loadSensor(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                ret = base.loadSensor(ref conn);
                if (ret != null) return ret;

                string s = string.Format("select * from fm_rs232sensor where uid={0}", Uid);
                MySqlDataAdapter adapter = new MySqlDataAdapter(s,conn);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                if (dt.Rows.Count == 0)
                {
                    return "Ошибка при загрузке датчика топлива";
                }


                string cal = dt.Rows[0]["calibration"].ToString();
                // Splits on ';' and then on '_', and reads an empty side as 0, so _40 gives (0,
                // 40). Entries are added to the current dictionary without clearing it. A key
                // already present, or a piece without '_', throws, and the exception message is
                // returned.
                if (cal != null && cal != "")
                {
                    string[] t1 = cal.Split(';');
                    for (int i = 0; i < t1.Length; i++)
                    {
                        string[] t2 = t1[i].Split('_');
                        if (t2[0] == "") t2[0] = "0";
                        if (t2[1] == "") t2[1] = "0";
                        Calibration.Add(double.Parse(t2[0].Replace('.', ',')), double.Parse(t2[1].Replace('.', ',')));
                    }
                }
                CalibrationUnits = dt.Rows[0]["calibrunit"].ToString();
                // useantialias is a tinyint; Convert.ToBoolean turns any non-zero value into true.
                UseAntiAliasing = Convert.ToBoolean(dt.Rows[0]["useantialias"]);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Rewrites the calibration, units and anti-aliasing columns of the existing row for Uid;
        /// it inserts no row if none exists. The base update runs outside the try, so its
        /// exceptions reach the caller, while errors after it are returned as text.
        /// </summary>
        public override string updateSensor(ref MySqlConnection conn)
        {
            string ret = base.updateSensor(ref conn);
            if (ret != null) return ret;

            try
            {
                string cal = "";
                
                int i = 0;
                // Same text format as saveSensor, except that zero is left as an empty side (a
                // point 0→40 becomes _40), which loadSensor reads back as 0.
                foreach (KeyValuePair<double, double> item in Calibration)
                {
                    string c = "";
                    if (i == 0)
                        c = string.Format("{0}_{1}", 
                            item.Key.ToString("###.########",new System.Globalization.CultureInfo("en-US")), 
                            item.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US")));
                    else
                        c = string.Format(";{0}_{1}",
                            item.Key.ToString("###.########", new System.Globalization.CultureInfo("en-US")),
                            item.Value.ToString("###.########", new System.Globalization.CultureInfo("en-US")));
                    cal += c;
                    i++;
                }

                int aa = 0;
                if (UseAntiAliasing) aa = 1;

                               
                string s = string.Format(@"update fm_rs232sensor set calibration='{1}',calibrunit=@calibrunit,useantialias={2}
                    where uid={0}", Uid, cal, aa);

                MySqlCommand cmd = new MySqlCommand(s, conn);
                cmd.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }
        
        /// <summary>
        /// Fits one past reading at EvTime into this sensor's stored alarm points in
        /// fm_a{ObjectIMEI}. It looks at the alarms holding the nearest stored points before and
        /// after the reading and adds the reading to one, extends one, splits one, or creates a
        /// one-point alarm. Speed carries the calibrated value, and every exception goes to
        /// fmServer.OnError.
        /// </summary>
        void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            MySqlCommand cmnd = new MySqlCommand("", conn);
            MySqlDataAdapter ad = new MySqlDataAdapter("", conn);
            try
            {

                // Nearest later point of this sensor, with no limit on how far ahead it lies.
                ad.SelectCommand.CommandText = string.Format(@"select * from fm_a{0} 
                    where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1",
                    ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                DataTable dtAbove = new DataTable();
                ad.Fill(dtAbove);

                // Nearest earlier point, searched only within the 14 days before EvTime.
                ad.SelectCommand.CommandText = string.Format(@"select * from fm_a{0} 
                    where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1",
                    ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId,
                                                                    EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                DataTable dtBelow = new DataTable();
                ad.Fill(dtBelow);

                if (dtAbove.Rows.Count > 0 && dtBelow.Rows.Count > 0)
                {
                    long belid = long.Parse(dtBelow.Rows[0]["alarmid"].ToString());
                    long abvid = long.Parse(dtAbove.Rows[0]["alarmid"].ToString());

                    // The reading lies inside one alarm. A matching priority just adds the point.
                    // A different priority splits the alarm into the part before, a one-point
                    // alarm for this reading, and a reopened alarm running from the later point to
                    // the old end.
                    if (belid == abvid)
                    {
                        ad.SelectCommand.CommandText = string.Format(@"select * from fm_alarms where uid={0}", belid);
                        DataTable dtAl = new DataTable();
                        ad.Fill(dtAl);
                        if ((int)pr == int.Parse(dtAl.Rows[0]["priority"].ToString()))
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, belid);
                        }
                        else
                        {
                            // The old alarm is closed at the earlier neighbour's coordinate before
                            // the split; reopenAlarm then moves the points after EvTime to the new
                            // alarm.
                            closeAlarm(ref conn, long.Parse(dtBelow.Rows[0]["coordid"].ToString()), belid);
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            reopenAlarm(ref conn, Speed, long.Parse(dtAbove.Rows[0]["coordid"].ToString()), dtAl.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(dtAl.Rows[0]["priority"].ToString()), dtAl.Rows[0]["alarmtext"].ToString(), abvid);
                        }
                    }
                    else
                    {
                        // Two different alarms surround the reading. Each one with the same
                        // priority may absorb it, and only if neither does is a separate one-point
                        // alarm created.
                        bool wasA1Close = false;
                        bool wasA2Close = false;

                        ad.SelectCommand.CommandText = string.Format(@"select * from fm_alarms where uid={0}", belid);
                        DataTable dtA1 = new DataTable();
                        ad.Fill(dtA1);
                        ad.SelectCommand.CommandText = string.Format(@"select * from fm_alarms where uid={0}", abvid);
                        DataTable dtA2 = new DataTable();
                        ad.Fill(dtA2);

                        if ((int)pr == int.Parse(dtA1.Rows[0]["priority"].ToString()))
                        {
                            // Counts fm_t rows strictly between the earlier point and EvTime. Any
                            // row, such as a count of 3, blocks the join; a null, empty or zero
                            // count allows it.
                            cmnd.CommandText = string.Format(@"select count(*) from fm_t{0} 
                                where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, 
                                DateTime.Parse(dtBelow.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                                EvTime.ToString(fmServer.DateTimeFormat));
                            object cnt = cmnd.ExecuteScalar();
                            if (cnt != null && !string.IsNullOrEmpty(cnt.ToString()) && int.Parse(cnt.ToString()) != 0)
                            {
                                wasA1Close = false;
                            }
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, belid);

                                // The earlier alarm's end moves to this reading only if it already
                                // had a non-zero end; a null, unparsable or zero end leaves the
                                // alarm open.
                                long zeroend = 0;
                                if (dtA1.Rows[0]["zend"] != null && long.TryParse(dtA1.Rows[0]["zend"].ToString(), out zeroend))
                                {
                                    if (zeroend != 0)
                                        closeAlarm(ref conn, CoordId, belid);
                                }
                                wasA1Close = true;
                            }
                        }
                        if ((int)pr == int.Parse(dtA2.Rows[0]["priority"].ToString()))
                        {
                            cmnd.CommandText = string.Format(@"select count(*) from fm_t{0} 
                                where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, 
                                EvTime.ToString(fmServer.DateTimeFormat),
                                DateTime.Parse(dtAbove.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));

                            object cnt = cmnd.ExecuteScalar();

                            if (cnt != null && !string.IsNullOrEmpty(cnt.ToString()) && int.Parse(cnt.ToString()) != 0)
                            {
                                wasA2Close = false;
                            }
                            else
                            {
                                // Joining the later alarm moves its start, aend, back to this
                                // reading's coordinate.
                                continueAlarm(ref conn, CoordId, EvTime, pr, abvid);
                                updateBeginAlarm(ref conn, CoordId, abvid);
                                wasA2Close = true;
                            }
                        }
                        if (!wasA1Close && !wasA2Close)
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                else if (dtAbove.Rows.Count == 0 && dtBelow.Rows.Count > 0)
                {
                    bool wasClose = false;
                    long belid = long.Parse(dtBelow.Rows[0]["alarmid"].ToString());

                    ad.SelectCommand.CommandText = string.Format(@"select * from fm_alarms where uid={0}", belid);
                    DataTable dtA1 = new DataTable();
                    ad.Fill(dtA1);

                    if ((int)pr == int.Parse(dtA1.Rows[0]["priority"].ToString()))
                    {
                        cmnd.CommandText = string.Format(@"select count(*) from fm_t{0} 
                                where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(dtBelow.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                            EvTime.ToString(fmServer.DateTimeFormat));
                        object cnt = cmnd.ExecuteScalar();

                        if (cnt != null && !string.IsNullOrEmpty(cnt.ToString()) && int.Parse(cnt.ToString()) != 0)
                        {
                            wasClose = false;
                        }
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, belid);

                            long zeroend = 0;
                            if (dtA1.Rows[0]["zend"] != null && long.TryParse(dtA1.Rows[0]["zend"].ToString(), out zeroend))
                            {
                                if (zeroend != 0)
                                    closeAlarm(ref conn, CoordId, belid);
                            }
                            wasClose = true;
                        }
                    }
                    if (!wasClose)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if (dtAbove.Rows.Count > 0 && dtBelow.Rows.Count == 0)
                {
                    bool wasClose = false;
                    long abvid = long.Parse(dtAbove.Rows[0]["alarmid"].ToString());

                    ad.SelectCommand.CommandText = string.Format(@"select * from fm_alarms where uid={0}", abvid);
                    DataTable dtA1 = new DataTable();
                    ad.Fill(dtA1);
                    if ((int)pr == int.Parse(dtA1.Rows[0]["priority"].ToString()))
                    {
                        cmnd.CommandText = string.Format(@"select count(*) from fm_t{0} 
                                where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                            DateTime.Parse(dtAbove.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));

                        object cnt = cmnd.ExecuteScalar();

                        if (cnt != null && !string.IsNullOrEmpty(cnt.ToString()) && int.Parse(cnt.ToString()) != 0)
                        {
                            wasClose = false;
                        }
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, abvid);
                            updateBeginAlarm(ref conn, CoordId, abvid);
                            wasClose = true;
                        }
                    }
                    if (!wasClose)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if (dtAbove.Rows.Count == 0 && dtBelow.Rows.Count == 0)
                {
                    // No stored point nearby, so the reading becomes its own one-point alarm.
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
            }
            catch (Exception e) { fmServer.OnError(e); }
            finally
            {
                cmnd = null;
                ad = null;
            }
        }

        /// <summary>
        /// Adds one point row linking alarm_id to this coordinate and time, opening conn first if
        /// it is closed.
        /// </summary>
        void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {
            string s = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            string query = string.Format(s, ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat),SensorId);
            MySqlCommand cmd = new MySqlCommand(query, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets the alarm's end coordinate zend; calling it again just moves the end.
        /// </summary>
        void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string query = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand cmd = new MySqlCommand(query, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates an alarm that starts and ends at the same coordinate, using the current message
        /// field as its text, and adds its single point row. In MySQL, LAST_INSERT_ID is per
        /// connection, so it must run on this same connection right after the insert to return the
        /// new uid.
        /// </summary>
        void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            string s = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
            string query = string.Format(s, fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId,CoordId);
            MySqlCommand cmd = new MySqlCommand(query, conn);
            cmd.Parameters.AddWithValue("@alarmtext", message ?? "");
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd.ExecuteNonQuery();
            cmd.CommandText = "select LAST_INSERT_ID()";

            long alarm_id = Convert.ToInt64(cmd.ExecuteScalar());

            s = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            query = string.Format(s, ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            cmd.CommandText = query;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates an alarm that starts at ACoordId with the old alarm's priority and text. A null
        /// or DBNull ZCoordId leaves it open; otherwise it keeps the old end.
        /// </summary>
        void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, object ZCoordId, DateTime EvTime, fmPriorityEnum pr,string alarmText, long old_uid)
        {
            string query = "";
            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                string s = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
                query = string.Format(s, fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, ZCoordId);
            }
            else
            {
                string s = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})";
                query = string.Format(s, fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            }
            MySqlCommand cmd = new MySqlCommand(query, conn);
            cmd.Parameters.AddWithValue("@alarmtext", alarmText ?? "");
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd.ExecuteNonQuery();
            cmd.CommandText = "select LAST_INSERT_ID()";

            long alarm_id = Convert.ToInt64(cmd.ExecuteScalar());

            // Moves the points of the old alarm after the split (EvTime) to the new id; points
            // before the split stay with the old alarm, whose end was set at the earlier point.
            cmd.CommandText = string.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", ObjectIMEI, alarm_id, old_uid);
            cmd.Parameters.AddWithValue("@evtime", EvTime);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Moves the alarm's start coordinate, aend; used when a past reading joins the front of a
        /// later alarm.
        /// </summary>
        void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string s = "update fm_alarms set aend={0} where uid={1}";
            string query = string.Format(s, CoordId,alarm_id);
            MySqlCommand cmd = new MySqlCommand(query, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd.ExecuteNonQuery();
        }
    }
}
