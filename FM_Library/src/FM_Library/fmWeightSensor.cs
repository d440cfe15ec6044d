/*
 * Converts raw weight readings through a calibration table and raises, continues or closes sensor
 * alarms from the calibrated value. The table maps raw readings to calibrated values. With one or
 * two points getCalibrValue delegates to the base class; with five or more, createSpline builds an
 * Akima spline once and caches it in spline for getCalibrValue and checkAlarm. Live packets drive
 * the alarm state kept in the base class (WasSend, LastPriority, LastCoordId). Archived packets go
 * to checkBlackBoxAlarm, which merges the point into alarms already stored around its event time
 * in the fm_a and fm_alarms tables. saveSensor, loadSensor and updateSensor keep the table, its
 * units and the anti-aliasing flag in fm_weightsensor, with the table held as one text column.
 */
namespace FM_Library
{
    using LanviNo;
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;

    [Serializable]
    public class fmWeightSensor : fmSensor
    {
        /// <summary>
        /// Calibration points keyed by raw reading, with the calibrated result as the value; keys
        /// must be unique, which loadSensor depends on when it adds parsed pairs.
        /// </summary>
        public Dictionary<double, double> Calibration;
        public string CalibrationUnits;
        public object Smoothing;
        /// <summary>
        /// Written as 1 or 0 to the useantialias column by saveSensor and updateSensor and read
        /// back by loadSensor.
        /// </summary>
        public bool UseAntiAliasing = true;
        /// <summary>
        /// Coefficient array that spline3.buildakimaspline produces through its ref parameter; it
        /// stays null until createSpline succeeds and this class never resets it, so edits to
        /// Calibration after the first build do not reach the cached spline.
        /// </summary>
        private double[] spline = null;

        public fmWeightSensor()
        {
            this.Priority = new fmPriority();
            this.Calibration = new Dictionary<double, double>();
            this.Smoothing = new object();
            base.SensorType = fmSensorTypeEnum.ST_Weight;
        }

        public bool createSpline()
        {
            // Fewer than five points leave spline null and callers fall back to the raw value; for
            // example, a three-point table returns false here and getCalibrValue then returns its
            // input unchanged.
            if ((this.Calibration == null) || (this.Calibration.Count < 5))
            {
                return false;
            }
            double[] x = new double[this.Calibration.Count];
            double[] y = new double[this.Calibration.Count];
            int index = 0;
            // Keys and values are copied in the dictionary's enumeration order into parallel
            // arrays, so x[i] and y[i] always come from the same pair.
            foreach (KeyValuePair<double, double> pair in this.Calibration)
            {
                x[index] = pair.Key;
                y[index] = pair.Value;
                index++;
            }
            spline3.buildakimaspline(x, y, x.Length, ref this.spline);
            return true;
        }

        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, PaketType pak_type, bool power_on)
        {
            // A sensor that depends on external power reports normal while power is off, and it
            // leaves the stored alarm state and message untouched.
            if (base.ExtPwrDepend && !power_on)
            {
                return fmPriorityEnum.P_Normal;
            }
            // This priority, taken from the raw value, is returned only if the spline step below
            // throws; otherwise it is replaced by the priority of the calibrated value. An empty
            // message falls back to TextOnAlarm, which later becomes the alarm text.
            fmPriorityEnum p_Normal = base.Priority.getPriority(Value, out this.message);
            if (this.message == "")
            {
                this.message = this.TextOnAlarm;
            }
            try
            {
                // Without a usable spline the raw value is used as it is; unlike getCalibrValue,
                // the one- and two-point base calibration is not applied here.
                double result = Value;
                if (this.spline == null)
                {
                    this.createSpline();
                }
                if (this.spline != null)
                {
                    result = spline3.splineinterpolation(ref this.spline, Value);
                }
                p_Normal = base.Priority.getPriority(result, out this.message);
                if (this.message == "")
                {
                    this.message = this.TextOnAlarm;
                }
                if (p_Normal != fmPriorityEnum.P_Normal)
                {
                    // Archived packets are reconciled against history and leave WasSend,
                    // LastPriority and LastCoordId alone.
                    if (pak_type != PaketType.PT_current)
                    {
                        this.checkBlackBoxAlarm(ref conn, result, CoordId, EvTime, p_Normal);
                        return p_Normal;
                    }
                    // For live packets: with no alarm yet, one is opened; the same priority as
                    // before appends the point to the running alarm; a different priority, such as
                    // a warning turning critical, closes the old alarm and opens a new one at this
                    // point.
                    if (!base.WasSend)
                    {
                        base.beginAlarm(ref conn, result, CoordId, EvTime, p_Normal);
                    }
                    else
                    {
                        if (base.LastPriority == p_Normal)
                        {
                            base.continueAlarm(ref conn, result, CoordId, EvTime, p_Normal);
                        }
                        else
                        {
                            base.closeAlarm(ref conn, result, CoordId, EvTime, p_Normal);
                            base.beginAlarm(ref conn, result, CoordId, EvTime, p_Normal);
                        }
                        base.WasSend = true;
                    }
                    // Only live non-normal packets update LastCoordId and LastPriority, so the
                    // next live packet is compared against this one.
                    base.LastCoordId = CoordId;
                    base.LastPriority = p_Normal;
                }
                else if (base.WasSend && pak_type == PaketType.PT_current)
                {
                    // A live packet back at normal priority closes the open alarm; archived normal
                    // packets change nothing.
                    base.closeAlarm(ref conn, result, CoordId, EvTime, p_Normal);
                    base.LastPriority = p_Normal;
                }
            }
            catch (Exception exception)
            {
                // The error is logged and the priority computed so far is still returned.
                fmServer.OnError(exception);
            }
            return p_Normal;
        }

        public double getCalibrValue(double value)
        {
            double calibr_value = value;
            // One or two points use the base class's calibration. With zero, three or four points
            // createSpline fails and the input comes back unchanged, so 42.0 with a three-point
            // table returns 42.0.
            if ((this.Calibration.Count == 1) || (this.Calibration.Count == 2))
            {
                return base.getClbrValue(this.Calibration, value);
            }
            try
            {
                if (this.spline == null)
                {
                    this.createSpline();
                }
                if (this.spline != null)
                {
                    calibr_value = spline3.splineinterpolation(ref this.spline, value);
                }
            }
            catch (Exception exception)
            {
                // After logging, the value computed so far is returned, which is the raw value if
                // the spline was not applied.
                fmServer.OnError(exception);
            }
            return calibr_value;
        }

        public override string saveSensor(ref MySqlConnection conn)
        {
            string extMessage = null;
            try
            {
                try
                {
                    // Probes the passed connection with a trivial query. If the probe fails for
                    // any reason, a new connection is opened, and because conn is passed by ref,
                    // the caller's variable now points to it.
                    new MySqlCommand("select version()", conn).ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                // The base row is saved first, and any non-null message stops the method before
                // fm_weightsensor is touched.
                extMessage = base.saveSensor(ref conn);
                if (extMessage != null)
                {
                    return extMessage;
                }
                MySqlCommand command = new MySqlCommand("", conn);
                // Creates the table on first save so that the insert below also works on a fresh
                // database.
                command.CommandText = string.Format("create table if not exists fm_weightsensor(uid bigint, calibration text(500), calibrunit varchar(50),useantialias tinyint(1) default '0', index uid_idx(uid)) CHARACTER SET=utf8", new object[0]);
                command.ExecuteNonQuery();
                string calibrationText = "";
                int pairIndex = 0;
                // Serializes the table as key_value pairs separated by ';', in en-US format with
                // up to eight decimals and no group separators; for example {0→0, 12.5→100}
                // becomes "0_0;12.5_100", and an empty table gives an empty string.
                foreach (KeyValuePair<double, double> pair in this.Calibration)
                {
                    string calibrationEntry = "";
                    string keyText = pair.Key.ToString("##0.########", new CultureInfo("en-US"));
                    string valueText = pair.Value.ToString("##0.########", new CultureInfo("en-US"));
                    if (pairIndex == 0)
                    {
                        calibrationEntry = string.Format("{0}_{1}", keyText, valueText);
                    }
                    else
                    {
                        calibrationEntry = string.Format(";{0}_{1}", keyText, valueText);
                    }
                    calibrationText = calibrationText + calibrationEntry;
                    pairIndex++;
                }
                int antiAliasingValue = 0;
                if (this.UseAntiAliasing)
                {
                    antiAliasingValue = 1;
                }
                // The calibration text and the flag are formatted into the SQL; only the units go
                // in as a parameter, with null saved as an empty string.
                command.CommandText = string.Format("insert into fm_weightsensor (uid,calibration,calibrunit,useantialias) values({0},'{1}',@calibrunit,{2})", new object[] { base.Uid, calibrationText, antiAliasingValue });
                command.Parameters.AddWithValue("@calibrunit", this.CalibrationUnits ?? "");
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                // The method returns null on success and the exception message on failure.
                fmServer.OnError(exception);
                extMessage = exception.Message;
            }
            return extMessage;
        }

        public override string loadSensor(ref MySqlConnection conn)
        {
            string extMessage = null;
            try
            {
                // Base fields load first, and a non-null message from that load is passed straight
                // back.
                extMessage = base.loadSensor(ref conn);
                if (extMessage != null)
                {
                    return extMessage;
                }
                string selectCommandText = string.Format("select * from fm_weightsensor where uid={0}", base.Uid);
                DataTable dataTable = new DataTable();
                new MySqlDataAdapter(selectCommandText, conn).Fill(dataTable);
                // A missing fm_weightsensor row is reported with a fixed error text rather than an
                // exception.
                if (dataTable.Rows.Count == 0)
                {
                    extMessage = "Ошибка при загрузке датчика нагрузки на ось";
                    return extMessage;
                }
                string calibrationText = dataTable.Rows[0]["calibration"].ToString();
                // Parses the format written by saveSensor. An empty side of a pair reads as 0, and
                // commas become dots, so "12,5_100" still gives 12.5 → 100.
                if ((calibrationText != null) && (calibrationText != ""))
                {
                    foreach (string calibrationEntry in calibrationText.Split(new char[] { ';' }))
                    {
                        string[] entryParts = calibrationEntry.Split(new char[] { '_' });
                        if (entryParts[0] == "")
                        {
                            entryParts[0] = "0";
                        }
                        if (entryParts[1] == "")
                        {
                            entryParts[1] = "0";
                        }
                        // A key already in the dictionary makes Add throw, and an entry with no
                        // '_' fails on entryParts[1]; in either case the catch returns the
                        // exception message and the remaining pairs are not read.
                        this.Calibration.Add(double.Parse(entryParts[0].Replace(',', '.'), CultureInfo.InvariantCulture), double.Parse(entryParts[1].Replace(',', '.'), CultureInfo.InvariantCulture));
                    }
                }
                this.CalibrationUnits = dataTable.Rows[0]["calibrunit"].ToString();
                // Convert.ToBoolean turns the stored 0 or 1 back into the flag.
                this.UseAntiAliasing = Convert.ToBoolean(dataTable.Rows[0]["useantialias"]);
            }
            catch (Exception exception)
            {
                fmServer.OnError(exception);
                extMessage = exception.Message;
            }
            return extMessage;
        }

        public override string updateSensor(ref MySqlConnection conn)
        {
            // Unlike saveSensor, this method does not probe the connection, and the base update
            // runs outside the try, so exceptions thrown there are not caught here.
            string extMessage = base.updateSensor(ref conn);
            if (extMessage != null)
            {
                return extMessage;
            }
            try
            {
                string calibrationText = "";
                int pairIndex = 0;
                // Builds the same ';'-separated key_value text as saveSensor; the two must stay in
                // step so that loadSensor can read what either writes.
                foreach (KeyValuePair<double, double> pair in this.Calibration)
                {
                    string calibrationEntry = "";
                    if (pairIndex == 0)
                    {
                        calibrationEntry = string.Format("{0}_{1}", pair.Key.ToString("##0.########", new CultureInfo("en-US")), pair.Value.ToString("##0.########", new CultureInfo("en-US")));
                    }
                    else
                    {
                        calibrationEntry = string.Format(";{0}_{1}", pair.Key.ToString("##0.########", new CultureInfo("en-US")), pair.Value.ToString("##0.########", new CultureInfo("en-US")));
                    }
                    calibrationText = calibrationText + calibrationEntry;
                    pairIndex++;
                }
                int antiAliasingValue = 0;
                if (this.UseAntiAliasing)
                {
                    antiAliasingValue = 1;
                }
                // Rewrites the row matched by uid; if no row exists, nothing changes and no error
                // is returned.
                MySqlCommand command = new MySqlCommand(string.Format("update fm_weightsensor set calibration='{1}',calibrunit=@calibrunit,useantialias={2} where uid={0}", new object[] { base.Uid, calibrationText, antiAliasingValue }), conn);
                command.Parameters.AddWithValue("@calibrunit", this.CalibrationUnits ?? "");
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                fmServer.OnError(exception);
                extMessage = exception.Message;
            }
            return extMessage;
        }

        /// <summary>
        /// Places one archived alarm point, already given priority pr, among the alarms stored for
        /// this sensor. It finds the nearest stored point after EvTime and the nearest before it,
        /// then does one of four things: joins the point to their alarm, splits that alarm, extends
        /// a neighbouring alarm, or records the point as its own alarm that starts and ends at
        /// CoordId.
        /// </summary>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            DateTime now = DateTime.Now;
            MySqlCommand selectCommand = new MySqlCommand("", conn);
            MySqlDataAdapter adapter = new MySqlDataAdapter("", conn);
            try
            {

                DateTime start = DateTime.Now;
                // load right part
                adapter.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                DataTable rightTable = new DataTable();
                adapter.Fill(rightTable);
                fmServer.debugLog(string.Format("fill right {0}", DateTime.Now - start));

                // load left part
                start = DateTime.Now;
                // The left neighbour is the last point strictly before EvTime and no more than 14
                // days older than it; older points are ignored, so a longer gap never joins an
                // alarm on the left.
                adapter.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId, EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                DataTable leftTable = new DataTable();
                adapter.Fill(leftTable);
                fmServer.debugLog(string.Format("fill left {0}", DateTime.Now - start));

                // When both neighbours are found and carry the same alarm id, the point falls
                // inside that alarm.
                if (rightTable.Rows.Count > 0 && leftTable.Rows.Count > 0)
                {
                    long left_alarmid = long.Parse(leftTable.Rows[0]["alarmid"].ToString());
                    long right_alarmid = long.Parse(rightTable.Rows[0]["alarmid"].ToString());

                    if (left_alarmid == right_alarmid)
                    {
                        start = DateTime.Now;
                        adapter.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", left_alarmid);
                        DataTable alarmTable = new DataTable();
                        adapter.Fill(alarmTable);
                        fmServer.debugLog(string.Format("get alarm {0}", DateTime.Now - start));

                        // If the point has the same priority as the surrounding alarm, it simply
                        // joins it; if the fm_alarms row is missing, Rows[0] throws and the catch
                        // only logs it.
                        if ((int)pr == int.Parse(alarmTable.Rows[0]["priority"].ToString()))
                        {
                            start = DateTime.Now;
                            this.continueAlarm(ref conn, CoordId, EvTime, pr, left_alarmid);
                            fmServer.debugLog(string.Format("continue alarm {0}", DateTime.Now - start));
                        }
                        else
                        {
                            // A different priority splits the alarm in three. For example, with
                            // alarm A holding points at 10:00 and 10:10 and a new 10:05 point: A
                            // now ends at the 10:00 coordinate, 10:05 becomes a one-point alarm,
                            // and a new alarm with A's priority, text and end starts at 10:10 and
                            // takes over A's later points.
                            start = DateTime.Now;
                            this.closeAlarm(ref conn, long.Parse(leftTable.Rows[0]["coordid"].ToString()), left_alarmid);
                            fmServer.debugLog(string.Format("close left alarm {0}", DateTime.Now - start));

                            start = DateTime.Now;
                            this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            fmServer.debugLog(string.Format("create alarm {0}", DateTime.Now - start));

                            start = DateTime.Now;
                            this.reopenAlarm(ref conn, Speed, long.Parse(rightTable.Rows[0]["coordid"].ToString()), alarmTable.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(alarmTable.Rows[0]["priority"].ToString()), alarmTable.Rows[0]["alarmtext"].ToString(), right_alarmid);
                            fmServer.debugLog(string.Format("reopen right alarm {0}", DateTime.Now - start));
                        }
                    }
                    else
                    {
                        // The neighbours belong to different alarms, so the point may join the
                        // left one, the right one, both, or neither.
                        bool bStatus_L = false;
                        bool bStatus_R = false;

                        start = DateTime.Now;
                        adapter.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", left_alarmid);
                        DataTable alarmLTable = new DataTable();
                        adapter.Fill(alarmLTable);
                        fmServer.debugLog(string.Format("get left alarm {0}", DateTime.Now - start));

                        start = DateTime.Now;
                        adapter.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", right_alarmid);
                        DataTable alarmRTable = new DataTable();
                        adapter.Fill(alarmRTable);
                        fmServer.debugLog(string.Format("get right alarm {0}", DateTime.Now - start));

                        // The left alarm is joined only when its priority matches and fm_t holds
                        // no rows for this object strictly between the left point and EvTime; any
                        // such row keeps them apart.
                        if ((int)pr == int.Parse(alarmLTable.Rows[0]["priority"].ToString()))
                        {
                            // check block on left alarm
                            start = DateTime.Now;
                            selectCommand.CommandText = string.Format("select count(*) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(leftTable.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                            object nPointsCount = selectCommand.ExecuteScalar();
                            fmServer.debugLog(string.Format("select norm point {0}", DateTime.Now - start));
                            if (nPointsCount != null && !string.IsNullOrEmpty(nPointsCount.ToString()) && int.Parse(nPointsCount.ToString()) != 0)
                            {
                                bStatus_L = false;
                            }
                            else
                            {
                                start = DateTime.Now;
                                this.continueAlarm(ref conn, CoordId, EvTime, pr, left_alarmid);
                                fmServer.debugLog(string.Format("continue alarm {0}", DateTime.Now - start));

                                // close alarm
                                long za = 0;
                                // If the left alarm is already closed (zend parses to a non-zero
                                // coordinate), its end moves forward to this point; an alarm whose
                                // zend is null or zero is left open.
                                if (alarmLTable.Rows[0]["zend"] != null && long.TryParse(alarmLTable.Rows[0]["zend"].ToString(), out za))
                                {
                                    if (za != 0)
                                    {
                                        start = DateTime.Now;
                                        this.closeAlarm(ref conn, CoordId, left_alarmid);
                                        fmServer.debugLog(string.Format("close left alarm {0}", DateTime.Now - start));
                                    }
                                }
                                bStatus_L = true;
                            }
                        }
                        // The right side uses the same test, counting fm_t rows between EvTime and
                        // the right point; on a match, the right alarm's start (aend) moves back
                        // to this point.
                        if ((int)pr == int.Parse(alarmRTable.Rows[0]["priority"].ToString()))
                        {
                            start = DateTime.Now;
                            selectCommand.CommandText = string.Format("select count(*) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(rightTable.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            object nPointsCount = selectCommand.ExecuteScalar();
                            fmServer.debugLog(string.Format("select norm point {0}", DateTime.Now - start));
                            if (nPointsCount != null && !string.IsNullOrEmpty(nPointsCount.ToString()) && int.Parse(nPointsCount.ToString()) != 0)
                            {
                                bStatus_R = false;
                            }
                            else
                            {
                                start = DateTime.Now;
                                this.continueAlarm(ref conn, CoordId, EvTime, pr, right_alarmid);
                                fmServer.debugLog(string.Format("continue alarm {0}", DateTime.Now - start));

                                start = DateTime.Now;
                                this.updateBeginAlarm(ref conn, CoordId, right_alarmid);
                                fmServer.debugLog(string.Format("reopen right alarm {0}", DateTime.Now - start));
                                bStatus_R = true;
                            }
                        }
                        // Neither side accepted the point, so it becomes its own alarm.
                        if (!bStatus_L && !bStatus_R)
                        {
                            start = DateTime.Now;
                            this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            fmServer.debugLog(string.Format("begin and close alarm {0}", DateTime.Now - start));
                        }
                    }
                }
                else if (rightTable.Rows.Count == 0 && leftTable.Rows.Count > 0)
                {
                    // With only a left neighbour, the left-side rules above apply; otherwise the
                    // point becomes its own alarm.
                    bool bStatus_L = false;
                    long left_alarmid = long.Parse(leftTable.Rows[0]["alarmid"].ToString());

                    start = DateTime.Now;
                    adapter.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", left_alarmid);
                    DataTable alarmLTable = new DataTable();
                    adapter.Fill(alarmLTable);
                    fmServer.debugLog(string.Format("get left alarm {0}", DateTime.Now - start));

                    if ((int)pr == int.Parse(alarmLTable.Rows[0]["priority"].ToString()))
                    {
                        // check block on left alarm
                        start = DateTime.Now;
                        selectCommand.CommandText = string.Format("select count(*) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(leftTable.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                        object nPointsCount = selectCommand.ExecuteScalar();
                        fmServer.debugLog(string.Format("select norm point {0}", DateTime.Now - start));
                        if (nPointsCount != null && !string.IsNullOrEmpty(nPointsCount.ToString()) && int.Parse(nPointsCount.ToString()) != 0)
                        {
                            bStatus_L = false;
                        }
                        else
                        {
                            start = DateTime.Now;
                            this.continueAlarm(ref conn, CoordId, EvTime, pr, left_alarmid);
                            fmServer.debugLog(string.Format("continue alarm {0}", DateTime.Now - start));

                            // close alarm
                            long za = 0;
                            if (alarmLTable.Rows[0]["zend"] != null && long.TryParse(alarmLTable.Rows[0]["zend"].ToString(), out za))
                            {
                                if (za != 0)
                                {
                                    start = DateTime.Now;
                                    this.closeAlarm(ref conn, CoordId, left_alarmid);
                                    fmServer.debugLog(string.Format("close left alarm {0}", DateTime.Now - start));
                                }
                            }
                            bStatus_L = true;
                        }
                    }
                    if (!bStatus_L)
                    {
                        start = DateTime.Now;
                        this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        fmServer.debugLog(string.Format("begin and close alarm {0}", DateTime.Now - start));
                    }
                }
                else if (rightTable.Rows.Count > 0 && leftTable.Rows.Count == 0)
                {
                    // With only a right neighbour, the right-side rules apply, with the same
                    // fallback to a one-point alarm.
                    bool bStatus_R = false;
                    long right_alarmid = long.Parse(rightTable.Rows[0]["alarmid"].ToString());

                    start = DateTime.Now;
                    adapter.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", right_alarmid);
                    DataTable alarmRTable = new DataTable();
                    adapter.Fill(alarmRTable);
                    fmServer.debugLog(string.Format("get right alarm {0}", DateTime.Now - start));

                    if ((int)pr == int.Parse(alarmRTable.Rows[0]["priority"].ToString()))
                    {
                        start = DateTime.Now;
                        selectCommand.CommandText = string.Format("select count(*) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(rightTable.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        object nPointsCount = selectCommand.ExecuteScalar();
                        fmServer.debugLog(string.Format("get norm point {0}", DateTime.Now - start));
                        if (nPointsCount != null && !string.IsNullOrEmpty(nPointsCount.ToString()) && int.Parse(nPointsCount.ToString()) != 0)
                        {
                            bStatus_R = false;
                        }
                        else
                        {
                            start = DateTime.Now;
                            this.continueAlarm(ref conn, CoordId, EvTime, pr, right_alarmid);
                            fmServer.debugLog(string.Format("continue right alarm {0}", DateTime.Now - start));

                            start = DateTime.Now;
                            this.updateBeginAlarm(ref conn, CoordId, right_alarmid);
                            fmServer.debugLog(string.Format("reopen right alarm {0}", DateTime.Now - start));
                            bStatus_R = true;
                        }
                    }
                    if (!bStatus_R)
                    {
                        start = DateTime.Now;
                        this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        fmServer.debugLog(string.Format("open and close alarm {0}", DateTime.Now - start));
                    }
                }
                else if (rightTable.Rows.Count == 0 && leftTable.Rows.Count == 0)
                {
                    // With no stored points around EvTime, the point starts a one-point alarm.
                    start = DateTime.Now;
                    this.beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    fmServer.debugLog(string.Format("open and close alarm {0}", DateTime.Now - start));
                }
            }
            catch (Exception exception)
            {
                // Any exception is logged and swallowed, and statements that already ran stay in
                // effect.
                fmServer.OnError(exception);
            }
            finally
            {
                selectCommand = null;
                adapter = null;
            }
            // Logs the total time; each step above has already logged its own duration through
            // debugLog.
            fmServer.debugLog(string.Format("all time {0}", DateTime.Now - now));
        }

        /// <summary>
        /// Adds one point row to fm_a{ObjectIMEI} that links alarm_id, the coordinate, the
        /// formatted event time and this sensor; a closed connection is opened first.
        /// </summary>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {
            string commandText = string.Format("insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})", base.ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), base.SensorId);
            MySqlCommand command = new MySqlCommand(commandText, conn);
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Ends an alarm by setting its zend to the given coordinate.
        /// </summary>
        private void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string commandText = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand command = new MySqlCommand(commandText, conn);
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Records a one-point alarm: the fm_alarms row gets the same coordinate as start (aend)
        /// and end (zend), and the point row is then added under the new id.
        /// </summary>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            string commandText = string.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})", new object[] { base.fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, base.SensorId, CoordId});
            MySqlCommand command = new MySqlCommand(commandText, conn);
            command.Parameters.AddWithValue("@alarmtext", this.message ?? "");
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            command.ExecuteNonQuery();

            // MySQL keeps LAST_INSERT_ID per connection, so this must run on the same connection
            // right after the insert to obtain the new alarm's uid.
            command.CommandText = "select LAST_INSERT_ID()";
            long left_alarmid = Convert.ToInt64(command.ExecuteScalar());
            long uid = left_alarmid;


            string parameter = string.Format("insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})", base.ObjectIMEI, uid, CoordId, EvTime.ToString(fmServer.DateTimeFormat), base.SensorId);
            command.CommandText = parameter;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts a new alarm starting at ACoordId with the given text and priority. It keeps
        /// ZCoordId as the end when one is given, then moves the point rows of old_uid after EvTime
        /// to the new id.
        /// </summary>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, object ZCoordId, DateTime EvTime, fmPriorityEnum pr, string alarmText, long old_uid)
        {
            string commandText = "";
            // A stored end coordinate is copied to the new alarm; a null or DBNull end leaves zend
            // unset, so the new alarm stays open like the old one.
            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                commandText = string.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})", new object[] { base.fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, base.SensorId, ZCoordId});
            }
            else
            {
                commandText = string.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})", new object[] { base.fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, base.SensorId });
            }
            MySqlCommand command = new MySqlCommand(commandText, conn);
            command.Parameters.AddWithValue("@alarmtext", alarmText ?? "");
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            command.ExecuteNonQuery();

            // As in beginAndCloseAlarm, the new uid is read on the same connection directly after
            // the insert.
            command.CommandText = "select LAST_INSERT_ID()";
            long ZId = Convert.ToInt64(command.ExecuteScalar());
            long aid = ZId;



            // Only points strictly after EvTime move to the new alarm, and those at or before
            // EvTime stay with old_uid; here EvTime is bound as a DateTime parameter rather than
            // formatted text.
            command.CommandText = string.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", base.ObjectIMEI, aid, old_uid);
            command.Parameters.AddWithValue("@evtime", EvTime);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Moves an alarm's start by setting aend to the given coordinate.
        /// </summary>
        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            string commandText = string.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand command = new MySqlCommand(commandText, conn);
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
            command.ExecuteNonQuery();
        }
    }
}
