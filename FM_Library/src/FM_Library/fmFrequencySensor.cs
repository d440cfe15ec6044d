/*
 * Converts raw frequency readings through a calibration table and turns them into alarm rows in
 * MySQL. saveSensor and updateSensor store the Calibration map as one text column in
 * fm_freqsensor, and loadSensor parses it back. createSpline fits the map with
 * spline3.buildakimaspline and caches the result in spline, which getCalibrValue and checkAlarm
 * reuse. checkAlarm maps each reading to a priority through Priority. For live packets it opens,
 * continues or closes an alarm using the state fields WasSend, LastPriority and LastCoordId.
 * Black-box packets go to checkBlackBoxAlarm, which places the reading among alarm events already
 * stored around its time in fm_alarms and the per-object table fm_a{ObjectIMEI}.
 */
using System;
using System.Collections.Generic;

namespace FM_Library
{
    /// <summary>
    /// Частотный датчик
    /// </summary>
    [Serializable()]
    public class fmFrequencySensor : fmSensor
    {
        /// <summary>
        /// Raw input value (key) to calibrated value. Keys are unique, so each raw point can appear
        /// once. The spline needs five or more points, while getCalibrValue sends one or two points
        /// to getClbrValue.
        /// </summary>
        public Dictionary<double, double> Calibration;

        public string CalibrationUnits;

        public object Smoothing; //сглаживание

        /// <summary>
        /// Written to the useantialias column as 1 or 0.
        /// </summary>
        public bool UseAntiAliasing = true;

        public fmFrequencySensor()
        {
            Priority = new fmPriority();
            Calibration = new Dictionary<double, double>();
            Smoothing = new object();
            SensorType = fmSensorTypeEnum.ST_Frequency;
            // This fixed SensorId is written into every alarm and event row the class creates, and
            // it filters the fm_a lookups in checkBlackBoxAlarm.
            SensorId = 46;
        }

        /// <summary>
        /// Cached spline coefficients, null until createSpline succeeds. They are built on first
        /// use and are not rebuilt when Calibration changes unless createSpline is called again.
        /// </summary>
        private double[] spline = null;

        /// <summary>
        /// createSpline
        /// </summary>
        public bool createSpline()
        {
            // A missing table or fewer than five points returns false and leaves spline as it was,
            // so callers with no spline keep the raw value.
            if ((Calibration == null) || (Calibration.Count < 5))
                return false;
            else
            {
                double[] x = new double[Calibration.Count];
                double[] y = new double[Calibration.Count];
                int i = 0;
                // Points are copied in the dictionary's enumeration order into parallel x and y
                // arrays.
                foreach (KeyValuePair<double, double> kvp in Calibration)
                {
                    x[i] = kvp.Key;
                    y[i] = kvp.Value;
                    i++;
                }
                spline3.buildakimaspline(x, y, x.Length, ref spline);

                return true;
            }
        }

        /// <summary>
        /// Обработка сообщения с координатой
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long Value, long CoordId, DateTime EvTime, LanviNo.PaketType pak_type, bool power_on)
        {
            // When the sensor depends on external power and power is off, the reading is ignored:
            // the previous priority is returned and nothing is written.
            if (ExtPwrDepend)
                if (!power_on)
                    return LastPriority;

            fmPriorityEnum p = LastPriority;
            message = TextOnAlarm;

            try
            {
                // With fewer than five calibration points no spline exists, and the raw reading is
                // compared as it is.
                double val = Value;
                if (spline == null)
                {
                    createSpline();
                }
                if (spline != null)
                    val = spline3.splineinterpolation(ref spline, Value);
                // getPriority may supply its own alarm text; an empty one falls back to
                // TextOnAlarm.
                p = Priority.getPriority(val, out message);

                if (String.IsNullOrEmpty(message))
                    message = TextOnAlarm;

                if (p != fmPriorityEnum.P_Normal)
                {
                    // Black-box readings are placed by their time and return before LastPriority,
                    // WasSend and LastCoordId are touched, so they leave the live alarm state as
                    // it was.
                    if (pak_type == LanviNo.PaketType.PT_BlackBox)
                    {
                        checkBlackBoxAlarm(ref conn, val, CoordId, EvTime, p);
                        return p;
                    }
                    else
                    {
                        // Live sequence: an alarm is begun when none has been sent, continued when
                        // the priority equals the last one, and closed and begun again when it
                        // changed. For example, with WasSend false at first, High, High, Critical
                        // gives begin, continue, then close plus begin.
                        if (!WasSend)
                        {
                            beginAlarm(ref conn, val, CoordId, EvTime, p);
                            LastPriority = p;
                        }
                        else
                            if (LastPriority == p)
                                continueAlarm(ref conn, val, CoordId, EvTime, p);
                            else
                            {
                                closeAlarm(ref conn, val, CoordId, EvTime, p);
                                beginAlarm(ref conn, val, CoordId, EvTime, p);
                            }

                        WasSend = true;
                        LastCoordId = CoordId;
                    }
                }
                else
                    if (pak_type == LanviNo.PaketType.PT_BlackBox)
                        return p;
                    else if (WasSend)
                        closeAlarm(ref conn, val, CoordId, EvTime, p);

                // Both black-box paths have already returned, so only live packets update
                // LastPriority here.
                LastPriority = p;
            }
            catch (Exception ex) { fmServer.OnError(ex); }

            // After an exception p keeps the value it had reached, which is LastPriority if
            // getPriority never returned.
            return p;
        }

        /// <summary>
        /// Расчет калиброванного значения
        /// </summary>
        public double getCalibrValue(double value)
        {
            double result = value;

            // One or two points go to getClbrValue. Zero, three or four points find no spline and
            // return the input unchanged: with four points createSpline returns false and result
            // stays equal to value.
            if ((Calibration.Count == 1) || (Calibration.Count == 2))
                return getClbrValue(Calibration, value);
            else
            {

                try
                {
                    if (spline == null)
                    {
                        createSpline();
                    }
                    if (spline != null)
                        result = spline3.splineinterpolation(ref spline, value);
                }
                catch (Exception e)
                {
                    fmServer.OnError(e);
                }


                return result;
            }
        }


        /// <summary>
        /// Сохранить датчик
        /// </summary>
        public override string saveSensor(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            string res = null;
            try
            {
                try
                {
                    // Checks the connection with a query. If it fails, a new connection is opened
                    // from fmServer.getConnectionString(), and because conn is passed by ref the
                    // caller keeps using the new one.
                    MySql.Data.MySqlClient.MySqlCommand comm = new MySql.Data.MySqlClient.MySqlCommand("select version()", conn);
                    comm.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                // The base row is saved first, and any error from it ends the method before
                // fm_freqsensor is touched.
                res = base.saveSensor(ref conn);

                if (res != null)
                    return res;

                MySql.Data.MySqlClient.MySqlCommand comm2 = new MySql.Data.MySqlClient.MySqlCommand("", conn);

                // The table is created on first save if it is missing, so no separate schema step
                // is needed.
                comm2.CommandText = String.Format("create table if not exists fm_freqsensor" +
                    "(uid bigint, calibration text(500), calibrunit varchar(50)," +
                    "useantialias tinyint(1) default '0', index uid_idx(uid)) CHARACTER SET=utf8");
                comm2.ExecuteNonQuery();

                string st = "";
                int cnt = 0;

                // Calibration is written as key_value pairs joined by ';' in en-US format. For
                // example {0→0, 0.5→12, 100→250} becomes "0_0;.5_12;100_250". The '###.########'
                // pattern prints zero as an empty string, hence the replacement with "0". It also
                // drops a leading zero and rounds past eight decimals.
                foreach (KeyValuePair<double, double> kvp in Calibration)
                {
                    string rc = "";
                    string keyStr = kvp.Key.ToString("###.########",
                            new System.Globalization.CultureInfo("en-US"));

                    if (keyStr == "")
                        keyStr = "0";

                    string valStr = kvp.Value.ToString("###.########",
                            new System.Globalization.CultureInfo("en-US"));

                    if (valStr == "")
                        valStr = "0";

                    if (cnt == 0)
                        rc = String.Format("{0}_{1}", keyStr, valStr);
                    else
                        rc = String.Format(";{0}_{1}", keyStr, valStr);
                    st += rc;

                    cnt++;
                }

                int au = 0;
                if (UseAntiAliasing)
                    au = 1;


                comm2.CommandText = String.Format("insert into fm_freqsensor" +
                    "(uid,calibration,calibrunit,useantialias) values({0},'{1}',@calibrunit,{2})",
                    Uid, st, au);
                comm2.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");

                comm2.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            return res;
        }

        /// <summary>
        /// Загрузить датчик
        /// </summary>
        public override string loadSensor(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            string res = null;

            try
            {
                res = base.loadSensor(ref conn);

                if (res != null)
                    return res;

                String query = String.Format("select * from fm_freqsensor where uid={0}", Uid);
                MySql.Data.MySqlClient.MySqlDataAdapter dap = new MySql.Data.MySqlClient.MySqlDataAdapter(query, conn);
                System.Data.DataTable dt = new System.Data.DataTable();
                dap.Fill(dt);

                if (dt.Rows.Count == 0)
                    return "Ошибка при загрузке частотного датчика";

                // Reverses the saved format: the text is split on ';' and then '_', and empty
                // parts become 0. Dots are turned into commas before double.Parse, which uses the
                // current culture.
                string calibr = dt.Rows[0]["calibration"].ToString();
                if (!String.IsNullOrEmpty(calibr))
                {
                    string[] a1 = calibr.Split(';');
                    for (int i = 0; i < a1.Length; i++)
                    {
                        string[] a2 = a1[i].Split('_');
                        if (a2[0] == "")
                            a2[0] = "0";

                        if (a2[1] == "")
                            a2[1] = "0";

                        // Points are added to the existing Calibration. A repeated key, whether
                        // from the text or already in memory, throws, and the error text is
                        // returned.
                        Calibration.Add(double.Parse(a2[0].Replace('.', ',')),
                            double.Parse(a2[1].Replace('.', ',')));
                    }
                }

                CalibrationUnits = dt.Rows[0]["calibrunit"].ToString();
                UseAntiAliasing = (Convert.ToBoolean(dt.Rows[0]["useantialias"]));



            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            return res;
        }


        /// <summary>
        /// Обновить датчик
        /// </summary>
        public override string updateSensor(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            // The base row is updated first, and its error ends the method. This path does no
            // connection check or table creation.
            string res = base.updateSensor(ref conn);

            if (res != null)
                return res;

            try
            {
                string st = "";
                int cnt = 0;

                // Same key_value;key_value format as saveSensor, but an empty formatted zero is
                // written as it is; loadSensor reads such empty parts as 0.
                foreach (KeyValuePair<double, double> kvp in Calibration)
                {
                    string rc = "";
                    if (cnt == 0)
                        rc = String.Format("{0}_{1}", kvp.Key.ToString("###.########",
                            new System.Globalization.CultureInfo("en-US")), kvp.Value.ToString("###.########",
                            new System.Globalization.CultureInfo("en-US")));
                    else
                        rc = String.Format(";{0}_{1}", kvp.Key.ToString("###.########",
                            new System.Globalization.CultureInfo("en-US")), kvp.Value.ToString("###.########",
                            new System.Globalization.CultureInfo("en-US")));
                    st += rc;

                    cnt++;
                }

                int au = 0;
                if (UseAntiAliasing)
                    au = 1;

                // Changes only an existing fm_freqsensor row for Uid; with no such row nothing is
                // written and no error is raised.
                string strC2 = String.Format("update fm_freqsensor set calibration='{1}',calibrunit=@calibrunit,useantialias={2} where uid={0}",
                   Uid, st, au);
                MySql.Data.MySqlClient.MySqlCommand comm2 = new MySql.Data.MySqlClient.MySqlCommand(strC2, conn);
                comm2.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                comm2.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            return res;
        }

        /// <summary>
        /// Проверка "черного ящика"
        /// </summary>
        /// <param name="Speed"></param>
        /// <param name="CoordId"></param>
        /// <param name="EvTime"></param>
        /// <param name="pr"></param>
        private void checkBlackBoxAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, double Speed,
            long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // Places one abnormal black-box reading among the alarms already stored for this
            // sensor. It uses the nearest stored alarm event after EvTime and the latest one at or
            // before EvTime.
            MySql.Data.MySqlClient.MySqlCommand comm1 = new MySql.Data.MySqlClient.MySqlCommand("", conn);
            MySql.Data.MySqlClient.MySqlDataAdapter dap = new MySql.Data.MySqlClient.MySqlDataAdapter("", conn);

            try
            {
                dap.SelectCommand.CommandText = String.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1",
                    ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                System.Data.DataTable nextAbnormalEvent = new System.Data.DataTable();
                dap.Fill(nextAbnormalEvent);

                // The earlier lookup includes EvTime itself and reaches back only 14 days, so an
                // older event counts as no previous neighbour.
                dap.SelectCommand.CommandText = String.Format("select * from fm_a{0} " +
                    "where eventtime<='{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1",
                    ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId, EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));

                System.Data.DataTable prevAbnormalEvent = new System.Data.DataTable();
                dap.Fill(prevAbnormalEvent);


                if ((nextAbnormalEvent.Rows.Count > 0) && (prevAbnormalEvent.Rows.Count > 0))
                {
                    long prevAlarmId = long.Parse(prevAbnormalEvent.Rows[0]["alarmid"].ToString());
                    long nextAlarmId = long.Parse(nextAbnormalEvent.Rows[0]["alarmid"].ToString());

                    // Same alarm on both sides means the reading lies inside it. With equal
                    // priority the reading is simply added. Otherwise the alarm is split in three:
                    // the old alarm ends at the previous event's coordinate, a one-point alarm is
                    // made for this reading, and reopenAlarm starts a new alarm at the next
                    // event's coordinate with the old end, priority and text, then moves the later
                    // events to it.
                    if (prevAlarmId == nextAlarmId)
                    {
                       dap.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", prevAlarmId);
                          System.Data.DataTable prev_Abnorm_alarm = new System.Data.DataTable();
                dap.Fill(prev_Abnorm_alarm);
                        if ((int)pr == int.Parse(prev_Abnorm_alarm.Rows[0]["priority"].ToString()))
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, prevAlarmId);
                        }
                        else
                        {
                            closeAlarm(ref conn, long.Parse(prevAbnormalEvent.Rows[0]["coordid"].ToString()), prevAlarmId);                       
                             beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                             reopenAlarm(ref conn, Speed, long.Parse(nextAbnormalEvent.Rows[0]["coordid"].ToString()), prev_Abnorm_alarm.Rows[0]["zend"],
                                 EvTime, (fmPriorityEnum)int.Parse(prev_Abnorm_alarm.Rows[0]["priority"].ToString()), prev_Abnorm_alarm.Rows[0]["alarmtext"].ToString(), nextAlarmId);
                        }




                    }
                    else
                    {

                        // Different alarms on the two sides: each neighbour with equal priority is
                        // tested on its own. It takes the reading only if fm_t{ObjectIMEI} holds
                        // no row strictly between the neighbour's event time and EvTime.
                        bool wasLastAlarm_1 = false;
                        bool wasLastAlarm_2 = false;
                        dap.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", prevAlarmId);

                        System.Data.DataTable prevAlarmTable = new System.Data.DataTable();

                        dap.Fill(prevAlarmTable);

                        dap.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", nextAlarmId);
                        System.Data.DataTable nextAlarmTable = new System.Data.DataTable();
                        dap.Fill(nextAlarmTable);


                        if ((int)pr == int.Parse(prevAlarmTable.Rows[0]["priority"].ToString()))
                        {

                            comm1.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                ObjectIMEI, DateTime.Parse(prevAbnormalEvent.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                                EvTime.ToString(fmServer.DateTimeFormat));
                            object resComm1 = comm1.ExecuteScalar();
                            if ((resComm1 != null) && (!String.IsNullOrEmpty(resComm1.ToString())) && (int.Parse(resComm1.ToString()) != 0))
                                wasLastAlarm_1 = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, prevAlarmId);
                                long dVal = 0;
                                // The previous alarm's end moves to this coordinate only if zend
                                // parses to a non-zero number. A database NULL prints as an empty
                                // string and fails TryParse, so the alarm stays open.
                                if ((prevAlarmTable.Rows[0]["zend"] != null) && (long.TryParse(prevAlarmTable.Rows[0]["zend"].ToString(), out dVal)))
                                {
                                    if (dVal != 0)
                                        closeAlarm(ref conn, CoordId, prevAlarmId);
                                }

                                wasLastAlarm_1 = true;
                            }
                        }

                        if ((int)pr == int.Parse(nextAlarmTable.Rows[0]["priority"].ToString()))
                        {

                            comm1.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                                ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                                DateTime.Parse(nextAbnormalEvent.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));

                            object resComm1 = comm1.ExecuteScalar();
                            if ((resComm1 != null) && (!String.IsNullOrEmpty(resComm1.ToString())) && (int.Parse(resComm1.ToString()) != 0))
                                wasLastAlarm_2 = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, nextAlarmId);
                                // The reading comes before the next alarm's first event, so that
                                // alarm's start coordinate aend is moved back to this reading.
                                updateBeginAlarm(ref conn, CoordId, nextAlarmId);

                                wasLastAlarm_2 = true;
                            }
                        }
                        // When neither neighbour took the reading, it becomes its own one-point
                        // alarm.
                        if (!wasLastAlarm_1 && !wasLastAlarm_2)
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }


                }
                else if ((nextAbnormalEvent.Rows.Count == 0) && (prevAbnormalEvent.Rows.Count > 0))
                {

                    // Only an earlier neighbour: the same adjacency rule applies, otherwise a
                    // standalone alarm is made.
                    bool wasLastAlarm_1 = false;

                    long alarmId = long.Parse(prevAbnormalEvent.Rows[0]["alarmid"].ToString());

                    dap.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", alarmId);

                    System.Data.DataTable prevAlarmTable = new System.Data.DataTable();

                    dap.Fill(prevAlarmTable);


                    if ((int)pr == int.Parse(prevAlarmTable.Rows[0]["priority"].ToString()))
                    {

                        comm1.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                            ObjectIMEI, DateTime.Parse(prevAbnormalEvent.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat),
                            EvTime.ToString(fmServer.DateTimeFormat));

                        object resComm1 = comm1.ExecuteScalar();
                        if ((resComm1 != null) && (!String.IsNullOrEmpty(resComm1.ToString())) && (int.Parse(resComm1.ToString()) != 0))
                            wasLastAlarm_1 = false;
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, alarmId);
                            long dVal = 0;
                            if ((prevAlarmTable.Rows[0]["zend"] != null) && (long.TryParse(prevAlarmTable.Rows[0]["zend"].ToString(), out dVal)))
                            {
                                if (dVal != 0)
                                    closeAlarm(ref conn, CoordId, alarmId);
                            }

                            wasLastAlarm_1 = true;
                        }
                    }

                    if (!wasLastAlarm_1)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);


                }
                else if ((nextAbnormalEvent.Rows.Count > 0) && (prevAbnormalEvent.Rows.Count == 0))
                {

                    // Only a later neighbour: it takes the reading and moves its start when
                    // nothing in fm_t lies between them; otherwise a standalone alarm is made.
                    bool wasLastAlarm_2 = false;

                    long alarmId = long.Parse(nextAbnormalEvent.Rows[0]["alarmid"].ToString());

                    dap.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", alarmId);

                    System.Data.DataTable nextAlarmTable = new System.Data.DataTable();
                    dap.Fill(nextAlarmTable);

                    if ((int)pr == int.Parse(nextAlarmTable.Rows[0]["priority"].ToString()))
                    {

                        comm1.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'",
                            ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat),
                            DateTime.Parse(nextAbnormalEvent.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));

                        object resComm1 = comm1.ExecuteScalar();
                        if ((resComm1 != null) && (!String.IsNullOrEmpty(resComm1.ToString())) && (int.Parse(resComm1.ToString()) != 0))
                            wasLastAlarm_2 = false;
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, alarmId);
                            updateBeginAlarm(ref conn, CoordId, alarmId);

                            wasLastAlarm_2 = true;
                        }
                    }

                    if (!wasLastAlarm_2)
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                else if ((nextAbnormalEvent.Rows.Count == 0) && (prevAbnormalEvent.Rows.Count == 0))
                {
                    // No stored neighbour in range, so the reading forms its own one-point alarm.
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }



            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, and writes already made in this call stay.
                fmServer.OnError(e);
            }
            finally
            {
                comm1 = null; dap = null;
            }

        }

        private void continueAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {

            // Adds one event row to the object's fm_a table, linking the reading's time and
            // coordinate to an existing alarm. The alarm row itself is unchanged.
            string sql = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";

            string query = String.Format(sql, ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            MySql.Data.MySqlClient.MySqlCommand comm = new MySql.Data.MySqlClient.MySqlCommand(query, conn);

            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();

            comm.ExecuteNonQuery();

        }

        private void closeAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long CoordId, long alarm_id)
        {

            // zend holds the coordinate id where the alarm ends.
            string query = String.Format(
                "update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);

            MySql.Data.MySqlClient.MySqlCommand comm = new MySql.Data.MySqlClient.MySqlCommand(query, conn);

            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();

            comm.ExecuteNonQuery();

        }

        private void beginAndCloseAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {

            // The new alarm starts and ends at the same coordinate (aend = zend = CoordId). It
            // takes its text from the message field set in checkAlarm.
            string sql = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values " +
                "({0},{1},@alarmtext,{2},{3},{4},{5})";

            string query = String.Format(sql, fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, CoordId);

            MySql.Data.MySqlClient.MySqlCommand comm = new MySql.Data.MySqlClient.MySqlCommand(query, conn);
            comm.Parameters.AddWithValue("@alarmtext", message ?? "");

            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();

            comm.ExecuteNonQuery();

            // Read on the same connection, so it returns the uid of the alarm just inserted.
            comm.CommandText = "select LAST_INSERT_ID()";
            long alarmId = Convert.ToInt64(comm.ExecuteScalar());

            // The reading's single event row is then linked to that new alarm.
            sql = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";

            query = String.Format(sql, ObjectIMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);

            comm.CommandText = query;
            comm.ExecuteNonQuery();

        }

        /// <summary>
        /// Creates a new alarm with the given start and the old end (zend is left unset when the
        /// value passed is null), then moves the events of old_uid after EvTime to the new alarm.
        /// The old row itself is kept.
        /// </summary>
        private void reopenAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, double Speed,
            long ACoordId, object ZCoordId, DateTime EvTime, fmPriorityEnum pr, string alarmText, long old_uid)
        {


            string sql;
            // A database NULL read through a DataRow is DBNull rather than null, so it is treated
            // the same as null.
            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                sql = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values " +
                    "({0},{1},@alarmtext,{2},{3},{4},{5})";
                sql = String.Format(sql, fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, ZCoordId);
            }
            else
            {
                sql = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values " +
                    "({0},{1},@alarmtext,{2},{3},{4})";
                sql = String.Format(sql, fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            }
            MySql.Data.MySqlClient.MySqlCommand comm = new MySql.Data.MySqlClient.MySqlCommand(sql, conn);
            comm.Parameters.AddWithValue("@alarmtext", alarmText ?? "");

            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();

            comm.ExecuteNonQuery();

            comm.CommandText = "select LAST_INSERT_ID()";
            long alarmId = Convert.ToInt64(comm.ExecuteScalar());
            // Only events strictly after EvTime move. In the split case the reading at EvTime
            // already belongs to the one-point alarm, so it does not match old_uid.
            comm.CommandText = String.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", ObjectIMEI, alarmId, old_uid);
            comm.Parameters.AddWithValue("@evtime", EvTime);
            comm.ExecuteNonQuery();
        }
        private void updateBeginAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long CoordId, long alarm_id)
        {

            // aend holds the coordinate id where the alarm starts; moving it lets the alarm cover
            // a reading found just before its first event.
            string query = String.Format(
                "update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);

            MySql.Data.MySqlClient.MySqlCommand comm = new MySql.Data.MySqlClient.MySqlCommand(query, conn);

            if (conn.State == System.Data.ConnectionState.Closed)
                conn.Open();

            comm.ExecuteNonQuery();

        }
    }
}
