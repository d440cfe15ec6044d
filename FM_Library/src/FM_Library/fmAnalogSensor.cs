/*
 * Converts a raw analog reading through a calibration table and decides how it opens, continues,
 * splits or closes alarm records in MySQL. Calibration points live in a dictionary. saveSensor and
 * updateSensor store them as one 'x_y;x_y' text column, and loadSensor reads them back.
 * createSpline turns five or more points into the spline array that checkAlarm and getCalibrValue
 * reuse. checkAlarm maps the converted value to a priority band, then drives the live alarm state
 * kept in WasSend and LastPriority; for BlackBox packets it hands off to checkBlackBoxAlarm, which
 * fits the reading among stored history rows by time using the private insert and update helpers
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using LanviNo;
using System.Globalization;

namespace FM_Library
{
    [Serializable()]
    public class fmAnalogSensor : fmSensor
    {            
        /// <summary>
        /// Calibration points, with the raw reading as key and the converted value as value. Keys
        /// must be unique because loadSensor adds them with Dictionary.Add.
        /// </summary>
        public Dictionary<double, double> Calibration;
        public string CalibrationUnits;
        public object Smoothing;
        
        //сплайн для расчета по аппроксимации пользователя
        private double[] spline = null;

        /// <summary>
        /// Starts with no calibration points and no priority bands, so until they are added
        /// readings pass through unconverted and getPriority returns P_Normal.
        /// </summary>
        public fmAnalogSensor()
        {
            this.Priority = new fmPriority();
            this.Calibration = new Dictionary<double, double>();
            this.Smoothing = new object();
            SensorType = fmSensorTypeEnum.ST_Analog;
        }

       

        /// <summary>
        /// Needs at least five points; with fewer it returns false and leaves spline null, so
        /// callers keep the raw value. Points are handed over in the dictionary's enumeration order
        /// with no sorting here. Once the field is set it is reused and is not rebuilt when
        /// Calibration later changes.
        /// </summary>
        public bool createSpline()
        {
            if (Calibration == null || Calibration.Count < 5) return false;

            double[] x = new double[Calibration.Count];
            double[] y = new double[Calibration.Count];

            int idx = 0;
            foreach (var cb in Calibration)
            {
                x[idx] = cb.Key;
                y[idx] = cb.Value;
                idx++;
            }

            // The built spline comes back through ref into the spline field.
            spline3.buildakimaspline(x, y, x.Length, ref spline);

            return true;
        }        

        /// <summary>
        /// Converts the reading, finds its priority and opens, continues or closes the alarm
        /// record. For a BlackBox packet the decision is handed to checkBlackBoxAlarm, which
        /// places the reading among stored alarm rows by time.
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, PaketType pak_type, bool power_on)
        {
            //если включена опция влияния внешнего питания, то нужно проверить внешнее питание
            //если оно доступно, то делать обработку
            //иначе пропускать и возвращать предыдущий уровень тревоги
            if (ExtPwrDepend)
            {
                if(power_on == false)
                {                    
                    //внешнее питание отсутствует, пропускаем
                    return LastPriority;
                }
            }

            // Starting from LastPriority means an exception before getPriority returns the
            // previous level unchanged.
            fmPriorityEnum ret = LastPriority;
            // The message field is shared state that beginAndCloseAlarm writes as alarm text, so
            // it is reset here and again after getPriority when the matching band carries no text.
            message = this.TextOnAlarm;

            try
            {

                // Unlike getCalibrValue there is no one- or two-point case here: with fewer than
                // five points the raw Value itself is compared against the bands.
                double val = Value;

                //если сплайн не создан, то создать
                if (spline == null)
                {
                    // Retried on every call while fewer than five points exist.
                    createSpline();
                }

                if (spline != null)
                    val = spline3.splineinterpolation(ref spline, Value);

                // The two-argument overload matches ranges with MinValue inclusive and MaxValue
                // exclusive; the first matching band wins and a value in no band gives P_Normal.
                ret = Priority.getPriority(val, out message);

                if (String.IsNullOrEmpty(message))
                    message = this.TextOnAlarm;


                if (ret != fmPriorityEnum.P_Normal)
                {
                    // BlackBox readings are placed by their own time among stored history, so they
                    // bypass WasSend and LastCoordId; only LastPriority is updated.
                    if (pak_type == PaketType.PT_BlackBox)
                    {                        
                        checkBlackBoxAlarm(ref conn, val, CoordId, EvTime, ret);
                        LastPriority = ret;
                        return ret;
                    }

                    //если тревога ранее не передавалась, то начинаем тревогу
                    if (this.WasSend == false)
                    {
                        this.beginAlarm(ref conn, val, CoordId, EvTime, ret);
                        LastPriority = ret; //запоминаем последний уровень тревоги
                    }
                    else//иначе если уровень тревоги предыдущий совпадает с текущим, то продолжаем тревогу
                    {
                        // The same level as the previous reading just extends the alarm already
                        // sent.
                        if (LastPriority == ret)
                        {
                            this.continueAlarm(ref conn, val, CoordId, EvTime, ret);
                        }
                        else//иначе закрываем и начинаем тревогу
                        {
                            // Closing comes before beginning so the old level's record ends before
                            // the new level's record starts.
                            this.closeAlarm(ref conn, val, CoordId, EvTime, ret);
                            this.beginAlarm(ref conn, val, CoordId, EvTime, ret);
                        }
                    }
                    // Set after the branches, so only the first non-normal reading takes the
                    // beginAlarm path and later ones are compared against LastPriority.
                    this.WasSend = true;
                    this.LastCoordId = CoordId;
                }
                else
                {
                    // A normal reading writes to the database only when an alarm has been sent
                    // before.
                    if (this.WasSend)
                    {
                        this.closeAlarm(ref conn, val, CoordId, EvTime, ret);
                    }
                }

                // P_Normal is stored too, so if WasSend is still set, the next non-normal reading
                // counts as a level change and goes through close and begin.
                LastPriority = ret;
            }
            catch (Exception e)
            {
                // Errors are reported and swallowed; the caller still gets ret, which is the new
                // level if getPriority already ran.
                fmServer.OnError(e);
            }
            return ret;
        }

        /// <summary>
        /// With zero, three or four points createSpline fails and the input comes back unchanged;
        /// for three points spline stays null and ret keeps value. Five or more points go through
        /// the spline.
        /// </summary>
        public double getCalibrValue(double value)
        {
            double ret = value;
            //если нет более 2х точек калибровки, то возвращаем результат линии
            if (Calibration.Count == 1 || Calibration.Count == 2)
                return getClbrValue(Calibration, value);
            //иначе используем сплайн

            try
            {
                //если сплайн не создан, то создать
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
        /// Writes the base row, then a new fm_analogsensor row; returns null on success, otherwise
        /// the base error text or the exception message.
        /// </summary>
        public override string saveSensor(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                MySqlCommand cmd;
                // Probes the connection with a cheap query. On any failure a fresh connection is
                // opened, and because conn is passed by ref, the caller's variable now points at
                // it.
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

                // A non-null base result is an error text and stops the save before this sensor's
                // own row is written.
                if (ret != null) return ret;

                cmd = new MySqlCommand("", conn);
                // The table is created on first save if missing, with uid indexed for the load and
                // update lookups.
                cmd.CommandText = String.Format("create table if not exists fm_analogsensor" +
                                    "(uid bigint, calibration text(500), calibrunit varchar(50), index uid_idx(uid)) CHARACTER SET=utf8");
                cmd.ExecuteNonQuery();

                // Points are joined as x_y pairs separated by ';', the format loadSensor splits;
                // for example {1.5: 20, 3: 40} becomes '1.5_20;3_40'.
                string calibrst = "";

                int index = 0;                
                foreach (var cl in Calibration)
                {
                    string tmpndx = "";
                    // The '###.########' pattern with en-US culture uses a dot, keeps at most
                    // eight decimals and drops leading zeros. So 0.5 becomes '.5' and 0 becomes an
                    // empty string, which is why an empty result is replaced by '0'.
                    string x = cl.Key.ToString("###.########", new CultureInfo("en-US"));
                    if(x == "")
                        x = "0";
                    string y = cl.Value.ToString("###.########", new CultureInfo("en-US"));
                    if (y == "")
                        y = "0";
                    if (index == 0)
                        tmpndx = String.Format("{0}_{1}", x, y);
                    else
                        tmpndx = String.Format(";{0}_{1}", x, y);

                    calibrst += tmpndx;
                    index++;
                }

                // Each call inserts another row for the uid; loadSensor reads only the first row
                // returned.
                cmd.CommandText = String.Format("insert into fm_analogsensor " +
                        "(uid,calibration,calibrunit) values({0},'{1}',@calibrunit)",
                        this.Uid, calibrst);
                // A null unit is stored as an empty string.
                cmd.Parameters.AddWithValue("@calibrunit", this.CalibrationUnits ?? "");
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
        /// Loads the base fields first, then adds the stored points to Calibration and reads the
        /// unit; returns null on success or an error text.
        /// </summary>
        public override string loadSensor(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                ret = base.loadSensor(ref conn);

                if (ret != null) return ret;                            

                string selectString = String.Format("select * from fm_analogsensor where uid={0}",this.Uid);
                MySqlDataAdapter mda = new MySqlDataAdapter(selectString, conn);
                DataTable dt = new DataTable();
                mda.Fill(dt);                

                // A missing row is reported as a returned message, not as an exception.
                if (dt.Rows.Count == 0)
                    return "Ошибка при загрузке аналогового датчика";

                string calibrst = dt.Rows[0]["calibration"].ToString();
                if (!String.IsNullOrEmpty(calibrst))
                {
                    // Each ';' entry is split on '_' into key and value. Empty halves, which the
                    // save format produces for zero, become 0, and Invariant culture reads the dot
                    // decimals, so '.5' parses as 0.5.
                    foreach (string calindx in calibrst.Split(';'))
                    {
                        string[] indx = calindx.Split('_');
                        if(indx[0] == "")
                            indx[0] = "0";
                        if(indx[1] == "")
                            indx[1] = "0";

                        // Points are added to whatever Calibration already holds; Dictionary.Add
                        // throws on a key already present, and the catch turns that into the
                        // returned message.
                        Calibration.Add(double.Parse(indx[0], CultureInfo.InvariantCulture),
                                        double.Parse(indx[1], CultureInfo.InvariantCulture));
                    }
                }

                CalibrationUnits = dt.Rows[0]["calibrunit"].ToString();

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Rewrites the calibration text and unit of this sensor's existing row. base.updateSensor
        /// runs outside the try, so exceptions it throws are not caught here.
        /// </summary>
        public override string updateSensor(ref MySqlConnection conn)
        {
            string ret = base.updateSensor(ref conn);

            if (ret != null) return ret;

            try
            {
                string calibrst = "";

                int index = 0;
                foreach (var cl in Calibration)
                {
                    string tmpndx = "";
                    // Uses the same pattern as saveSensor but without the '0' substitution, so a
                    // zero coordinate is written empty. loadSensor maps it back: (0, 20) is stored
                    // as '_20' and reloads as key 0 with value 20.
                    if (index == 0)
                        tmpndx = String.Format("{0}_{1}", cl.Key.ToString("###.########", new CultureInfo("en-US")),
                                                      cl.Value.ToString("###.########", new CultureInfo("en-US")));
                    else
                        tmpndx = String.Format(";{0}_{1}", cl.Key.ToString("###.########", new CultureInfo("en-US")),
                                                       cl.Value.ToString("###.########", new CultureInfo("en-US")));

                    calibrst += tmpndx;
                    index++;
                }


                // If no row has this uid, the update changes nothing and the method still returns
                // null.
                string updstr = String.Format("update fm_analogsensor set " +
                    "calibration='{1}',calibrunit=@calibrunit where uid={0}", this.Uid, calibrst);
                MySqlCommand cmd = new MySqlCommand(updstr, conn);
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
        /// Speed receives the converted value from checkAlarm. The method reads the stored history
        /// row just after EvTime and the one at or before it. It then branches on which of the two
        /// rows exist and whether they share an alarm. Any case that cannot join an existing alarm
        /// writes a one-point alarm through beginAndCloseAlarm.
        /// </summary>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {            
            MySqlCommand cmd = new MySqlCommand("", conn);
            MySqlDataAdapter mda = new MySqlDataAdapter("", conn);
            try
            {
                //выбор ближайших сообщений - начала и конца тревоги
                mda.SelectCommand.CommandText = String.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1",
                                                                this.ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), this.SensorId);
                // tmpa holds the first row of this sensor strictly after EvTime.
                DataTable tmpa = new DataTable();
                mda.Fill(tmpa);

                mda.SelectCommand.CommandText = String.Format("select * from fm_a{0} where eventtime<='{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1",
                                                                this.ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), 
                                                                this.SensorId,EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                // tmpb holds the latest row at or before EvTime, looking back at most 14 days; a
                // row at exactly EvTime counts as earlier.
                DataTable tmpb = new DataTable();
                mda.Fill(tmpb);

                if (tmpa.Rows.Count > 0 && tmpb.Rows.Count > 0)
                {
                    long b_id = long.Parse(tmpb.Rows[0]["alarmid"].ToString());
                    long a_id = long.Parse(tmpa.Rows[0]["alarmid"].ToString());

                    // The same alarm on both sides means the reading falls inside that alarm.
                    if (b_id == a_id)
                    {
                        mda.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", b_id);
                        DataTable tmpda = new DataTable();
                        mda.Fill(tmpda);

                        // When the stored priority, compared as its integer, matches, the reading
                        // just adds a history row to that alarm.
                        if ((int)pr == int.Parse(tmpda.Rows[0]["priority"].ToString()))
                        {
                            this.continueAlarm(ref conn, CoordId, EvTime, pr, b_id);
                        }
                        else
                        {
                            // A different level splits the alarm. Example: alarm 7 has rows at
                            // 10:00 and 10:10 and a reading of another level arrives at 10:05.
                            // Alarm 7 ends at the 10:00 row's coordinate and a one-point alarm is
                            // written for 10:05. reopenAlarm then creates a copy of alarm 7's
                            // level and text that starts at the 10:10 row, takes 7's old end and
                            // takes its rows later than 10:05.
                            this.closeAlarm(ref conn, long.Parse(tmpb.Rows[0]["coordid"].ToString()), b_id);
                            this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            this.reopenAlarm(ref conn, Speed, long.Parse(tmpa.Rows[0]["coordid"].ToString()), tmpda.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(tmpda.Rows[0]["priority"].ToString()), tmpda.Rows[0]["alarmtext"].ToString(), a_id);
                        }
                    }
                    else
                    {
                        // The reading lies between two different alarms. acont records joining the
                        // earlier alarm (b_id) and bcont the later one (a_id); both can succeed,
                        // and the reading is then recorded under both.
                        bool acont = false;
                        bool bcont = false;

                        mda.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", b_id);
                        DataTable tmpda = new DataTable();
                        mda.Fill(tmpda);

                        mda.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", a_id);
                        DataTable tmpdb = new DataTable();
                        mda.Fill(tmpdb);

                        if ((int)pr == int.Parse(tmpda.Rows[0]["priority"].ToString()))
                        {
                            // Joining the earlier alarm needs the same level and no fm_t row
                            // strictly between that alarm's last row and EvTime. A non-zero count
                            // blocks the join; a null or empty result counts as zero.
                            cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                                this.ObjectIMEI, DateTime.Parse(tmpb.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                                                EvTime.ToString(fmServer.DateTimeFormat));
                            object tpcnt = cmd.ExecuteScalar();
                            if (tpcnt != null && !String.IsNullOrEmpty(tpcnt.ToString()) && int.Parse(tpcnt.ToString()) != 0)
                                acont = false;
                            else
                            {
                                this.continueAlarm(ref conn, CoordId, EvTime, pr, b_id);
                                long zendb = 0;
                                // A closed earlier alarm has its end moved to this reading. For an
                                // open one, zend is DBNull, which gives an empty string that
                                // TryParse rejects, so it stays open; a zend of 0 also stays.
                                if (tmpda.Rows[0]["zend"] != null && Int64.TryParse(tmpda.Rows[0]["zend"].ToString(), out zendb))
                                {
                                    if (zendb != 0)
                                        this.closeAlarm(ref conn, CoordId, b_id);
                                }
                                acont = true;
                            }
                        }

                        if ((int)pr == int.Parse(tmpdb.Rows[0]["priority"].ToString()))
                        {
                            // This is the same gap test toward the later alarm, between EvTime and
                            // that alarm's row. On success the reading is added and the alarm's
                            // start (aend) is moved back to CoordId.
                            cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                                this.ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                                                DateTime.Parse(tmpa.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            object tpcnt = cmd.ExecuteScalar();
                            if (tpcnt != null && !String.IsNullOrEmpty(tpcnt.ToString()) && int.Parse(tpcnt.ToString()) != 0)
                                bcont = false;
                            else
                            {
                                this.continueAlarm(ref conn, CoordId, EvTime, pr, a_id);
                                this.updateBeginAlarm(ref conn, CoordId, a_id);
                                bcont = true;
                            }
                        }

                        // The reading joined neither neighbour, so it is recorded as its own
                        // one-point alarm.
                        if (!acont && !bcont)
                            this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                else if ((tmpa.Rows.Count == 0) && tmpb.Rows.Count > 0)
                {
                    // Only an earlier row exists, so the same join test toward that alarm applies
                    // as in the case above.
                    bool acont = false;
                    long b_id = long.Parse(tmpb.Rows[0]["alarmid"].ToString());

                    mda.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", b_id);
                    DataTable tmpda = new DataTable();
                    mda.Fill(tmpda);

                    if ((int)pr == int.Parse(tmpda.Rows[0]["priority"].ToString()))
                    {
                        cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                            this.ObjectIMEI, DateTime.Parse(tmpb.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                                            EvTime.ToString(fmServer.DateTimeFormat));
                        object tpcnt = cmd.ExecuteScalar();
                        if (tpcnt != null && !String.IsNullOrEmpty(tpcnt.ToString()) && int.Parse(tpcnt.ToString()) != 0)
                            acont = false;
                        else
                        {
                            this.continueAlarm(ref conn, CoordId, EvTime, pr, b_id);
                            long zendb = 0;
                            if (tmpda.Rows[0]["zend"] != null && Int64.TryParse(tmpda.Rows[0]["zend"].ToString(), out zendb))
                            {
                                if (zendb != 0)
                                    this.closeAlarm(ref conn, CoordId, b_id);
                            }
                            acont = true;
                        }
                    }

                    if (!acont)
                        this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if ((tmpa.Rows.Count > 0) && tmpb.Rows.Count == 0)
                {                    
                    // Only a later row exists, so the join test runs toward that alarm and success
                    // moves its start back.
                    bool bcont = false;
                    long a_id = long.Parse(tmpa.Rows[0]["alarmid"].ToString());

                    mda.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", a_id);
                    DataTable tmpdb = new DataTable();
                    mda.Fill(tmpdb);

                    if ((int)pr == int.Parse(tmpdb.Rows[0]["priority"].ToString()))
                    {
                        cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                            this.ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                                            DateTime.Parse(tmpa.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        object tpcnt = cmd.ExecuteScalar();
                        if (tpcnt != null && !String.IsNullOrEmpty(tpcnt.ToString()) && int.Parse(tpcnt.ToString()) != 0)
                            bcont = false;
                        else
                        {
                            this.continueAlarm(ref conn, CoordId, EvTime, pr, a_id);
                            this.updateBeginAlarm(ref conn, CoordId, a_id);
                            bcont = true;
                        }
                    }

                    if (!bcont)
                        this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if ((tmpa.Rows.Count == 0) && tmpb.Rows.Count == 0)
                {
                    // No neighbouring rows exist at all.
                    this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed; statements that already ran before the error
                // are kept.
                fmServer.OnError(ex);
            }
            finally
            {
                cmd = null;
                mda = null;
            }
        }

        /// <summary>
        /// Adds one history row to fm_a{ObjectIMEI} tying alarm_id to the coordinate, time and
        /// sensor, opening the connection first if it is closed.
        /// </summary>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {
            string str_cmd =
                String.Format("insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})",
                this.ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);

            MySqlCommand cmd = new MySqlCommand(str_cmd, conn);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets the alarm's end coordinate (zend) to CoordId.
        /// </summary>
        private void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string str_cmd =
                String.Format("update fm_alarms set zend={0} where uid={1}",
                CoordId, alarm_id);

            MySqlCommand cmd = new MySqlCommand(str_cmd, conn);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts an alarm whose start (aend) and end (zend) are both CoordId, using the message
        /// field as text, then links one history row to it.
        /// </summary>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            string str_cmd =
                   String.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})",
                   fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, this.SensorId,CoordId);

            MySqlCommand cmd = new MySqlCommand(str_cmd, conn);
            cmd.Parameters.AddWithValue("@alarmtext", this.message ?? "");
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();

            cmd.ExecuteNonQuery();

            // LAST_INSERT_ID is per connection, so it must run on this same connection right after
            // the insert to get the new alarm's uid.
            cmd.CommandText = "select LAST_INSERT_ID()";
            long uid = System.Convert.ToInt64(cmd.ExecuteScalar());
            long alarmuid = uid;

            string insert_cmd =
                String.Format("insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})",
                this.ObjectIMEI, alarmuid, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            cmd.CommandText = insert_cmd;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Copies the end coordinate of the split alarm (zend is left out when it is null) and
        /// moves the history rows of old_uid later than EvTime to the new alarm.
        /// </summary>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, object ZCoordId, DateTime EvTime, fmPriorityEnum pr, string alarmText, long old_uid)
        {
            // pr and alarmText are the split alarm's own level and text, not this reading's.
            string str_cmd = "";
            // An alarm that was still open gives an open copy.
            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                str_cmd =
                       String.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})",
                       fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, this.SensorId, ZCoordId);
            }
            else
            {
                str_cmd =
                       String.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})",
                       fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, this.SensorId);                
            }

            MySqlCommand cmd = new MySqlCommand(str_cmd, conn);
            cmd.Parameters.AddWithValue("@alarmtext", alarmText ?? "");
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();

            cmd.ExecuteNonQuery();

            cmd.CommandText = "select LAST_INSERT_ID()";
            long uid = System.Convert.ToInt64(cmd.ExecuteScalar());
            long alarmuid = uid;

            // A row at exactly EvTime is not moved and stays with the closed alarm; the new
            // one-point alarm's row is under its own id and is untouched.
            cmd.CommandText = String.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", this.ObjectIMEI,alarmuid, old_uid);
            cmd.Parameters.AddWithValue("@evtime", EvTime);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Moves the alarm's start coordinate (aend) to CoordId.
        /// </summary>
        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string str_cmd = String.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);

            MySqlCommand cmd = new MySqlCommand(str_cmd, conn);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();

            cmd.ExecuteNonQuery();
        }
    }
}
