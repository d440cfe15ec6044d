/*
 * Converts raw fuel-sensor readings into calibrated values and decides whether each reading
 * raises, continues or closes an alarm record in MySQL. The calibration table is turned into a
 * cached spline by createSpline, which both checkAlarm and getCalibrValue build on first use.
 * checkAlarm handles live packets through the base class's begin/continue/close methods and the
 * WasSend/LastPriority state. Archived packets go to checkBlackBoxAlarm instead, which places the
 * reading between the nearest earlier and later stored alarm points and then extends, merges,
 * splits or creates alarms. saveSensor, loadSensor and updateSensor write the calibration table to
 * the fm_fuelsensor table, and read it back, as one delimited text column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using LanviNo;
using System.Globalization;

namespace FM_Library
{
    /// <summary>
    /// Класс для описания датчика бензина
    /// </summary>
    [Serializable]
    public class fmFuelSensor : fmSensor
    {
        /// <summary>
        /// Таблица для калибровки показаний датчика бензина
        /// </summary>
        public Dictionary<double, double> Calibration;
        /// <summary>
        /// Единицы измерения калибровочной таблицы
        /// </summary>
        public String CalibrationUnits;
        #region Методы проверки нарушений датчика
        /// <summary>
        /// Сглаживание показаний датчика бензина
        /// </summary>
        public Object Smoothing;

        /// <summary>
        /// True, если сглаживать показания графика
        /// </summary>
        public bool UseAntiAliasing = true;
        
        #endregion

        /// <summary>
        /// Coefficients built by spline3.buildakimaspline from Calibration. They stay null until
        /// createSpline succeeds, and once built they are reused by checkAlarm and getCalibrValue;
        /// nothing in this class sets the field back to null.
        /// </summary>
        private double[] spline = null;
        /// <summary>
        /// Конструктор класса, задает тип
        /// </summary>
        public fmFuelSensor()
        {
            // checkAlarm calls Priority.getPriority without a null check, so the constructor gives
            // every instance a Priority object and an empty Calibration before any reading or
            // load.
            Priority = new fmPriority();
            Calibration = new Dictionary<double, double>();
            Smoothing = new Object();
            SensorType = fmSensorTypeEnum.ST_Fuel;
        }

        /// <summary>
        /// Returns false and leaves spline as it was when there are fewer than five calibration
        /// points. Otherwise it copies the table into parallel key/value arrays and has spline3
        /// fill the spline field through ref.
        /// </summary>
        public bool createSpline()
        {
            // With four points (for example raw 0,10,20,30) this returns false, spline stays null,
            // and callers fall back to the uncalibrated value.
            if (Calibration == null || Calibration.Count < 5) return false;
            double[] x = new double[Calibration.Count];
            double[] y = new double[Calibration.Count];

            int k = 0;
            // Points are copied in the dictionary's enumeration order. They are not sorted here,
            // so x holds the keys in whatever order Calibration yields them.
            foreach (KeyValuePair<double, double> kvp in Calibration)
            {
                x[k] = kvp.Key;
                y[k] = kvp.Value;
                k++;
            }
            // The length argument is the array length, so every calibration point is passed. The
            // result replaces any spline already held.
            spline3.buildakimaspline(x, y, x.Length, ref spline);

            return true;
        }
        /// <summary>
        /// Проверка на наличие нарушений для датчика бензина
        /// </summary>
        /// <param name="Value">Значение с датчика</param>
        /// <returns>Приоритет нарушения</returns>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, PaketType pak_type, bool power_on)
        {

            // When the sensor depends on external power and power is off, the reading is reported
            // as Normal with no database work, and WasSend and LastPriority are left as they were.
            if (ExtPwrDepend)
            {
                if (!power_on)
                {
                    return fmPriorityEnum.P_Normal;
                }
            }
            // This first evaluation on the raw value sets message and retVal. They are what the
            // method returns if the calibration step below throws before the second getPriority
            // call.
            fmPriorityEnum retVal = Priority.getPriority(Value, out message);
            if (message == "") message = TextOnAlarm;
            try
            {
                // Starts as the raw value, so the reading is judged uncalibrated when the table
                // has fewer than five points and no spline can be built.
                double calibrValue = Value;
                if (spline == null)
                {
                    createSpline();
                }
                if (spline != null)
                    calibrValue = spline3.splineinterpolation(ref spline, Value);
                // The priority is evaluated again on the calibrated value, which replaces both
                // retVal and message. The alarm text used later by beginAndCloseAlarm comes from
                // this message field, so this must run before checkBlackBoxAlarm.
                retVal = Priority.getPriority(calibrValue, out message);
                if (message == "") message = TextOnAlarm;
                if (retVal != fmPriorityEnum.P_Normal)
                {
                    // Only live packets use the in-memory alarm state (WasSend, LastPriority).
                    // Archived packets are placed by timestamp in checkBlackBoxAlarm.
                    if (pak_type == PaketType.PT_current)
                    {
                        if (!WasSend)
                        {
                            base.beginAlarm(ref conn, calibrValue, CoordId, EvTime, retVal);
                        }
                        else
                        {
                            // If the priority is unchanged the current alarm is extended. If it
                            // changed, for example from one alarm level to another, the old alarm
                            // is closed first and a new one is begun with the new priority.
                            if (LastPriority == retVal)
                            {
                                base.continueAlarm(ref conn, calibrValue, CoordId, EvTime, retVal);
                            }
                            else
                            {
                                base.closeAlarm(ref conn, calibrValue, CoordId, EvTime, retVal);
                                base.beginAlarm(ref conn, calibrValue, CoordId, EvTime, retVal);
                            }
                            WasSend = true;
                        }
                        // Records the last live alarm coordinate and priority. The Normal branch
                        // below updates only LastPriority.
                        LastCoordId = CoordId;
                        LastPriority = retVal;
                    }
                    else
                    {
                        // Archived readings return here, so LastCoordId and LastPriority are not
                        // updated for them.
                        checkBlackBoxAlarm(ref conn, calibrValue, CoordId, EvTime, retVal);
                        return retVal;

                    }

                }
                else
                {
                    // A live Normal reading closes the alarm only if one was sent. Repeated Normal
                    // readings with WasSend false, and archived ones, do nothing.
                    if (WasSend && pak_type == PaketType.PT_current)
                    {
                        // The closing call gets retVal, which is Normal here, and LastPriority is
                        // set to Normal to match.
                        base.closeAlarm(ref conn, calibrValue, CoordId, EvTime, retVal);
                        LastPriority = retVal;
                    }
                }
                
            }
            catch (Exception e)
            {
                // Errors are reported to fmServer rather than thrown. The caller still gets the
                // priority from the most recent getPriority call that completed.
                fmServer.OnError(e);
            }
            return retVal;
        }

        /// <summary>
        /// Функция для расчета уровня топлива
        /// </summary>
        /// <param name="value">Значение с датчика</param>
        /// <returns>Скалиброванное значение</returns>
        public double getCalibrValue(double value)
        {
            double retVal = value;
            // With one or two points the base helper getClbrValue is used. With zero, three or
            // four points createSpline refuses, spline stays null and the raw value comes back
            // unchanged; for example Count == 3 and value 42 returns 42.
            if (Calibration.Count == 1 || Calibration.Count == 2)
                return getClbrValue(Calibration, value);
            else
            {
                try
                {
                    if (spline == null)
                    {
                        createSpline();
                    }
                    // Reuses a spline built earlier by checkAlarm or an earlier call, so both
                    // methods calibrate with the same curve.
                    if (spline != null)
                        retVal = spline3.splineinterpolation(ref spline, value);
                }
                catch (Exception e)
                {

                    fmServer.OnError(e);
                }
            }
            // On an exception from spline building or interpolation, retVal still holds the raw
            // input, so the caller receives the uncalibrated value.
            return retVal;
        }
        /// <summary>
        /// Функция для сохранения в базе данных параметров датчика бензина (перезаписывает существующие)
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        /// <returns>NULL, если успешно, иначе - сообшение об ошибке</returns>
        public override String saveSensor(ref MySqlConnection conn)
        {
            String retVail = null;
            try
            {
                try
                {
                    // A cheap query to test the connection. Any failure, such as a closed or
                    // broken connection, falls through to the catch, which replaces it.
                    MySqlCommand comm = new MySqlCommand("select version()", conn);
                    comm.ExecuteNonQuery();
                }
                catch
                {
                    // Because conn is passed by ref, the caller's variable now refers to this new,
                    // opened connection and keeps using it after the method returns.
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                // The base sensor row is saved first. A non-null result is an error text, and it
                // stops the method before any fuel-specific table is touched.
                retVail = base.saveSensor(ref conn);
                if (retVail != null) return retVail;

                MySqlCommand command = new MySqlCommand("", conn);
                // Creates the fuel-sensor table on first save. Calibration is stored as a text
                // column holding the serialized table described below.
                command.CommandText = String.Format("create table if not exists fm_fuelsensor(uid bigint, calibration text(500), calibrunit varchar(50),useantialias tinyint(1) default '0', index uid_idx(uid)) CHARACTER SET=utf8");
                command.ExecuteNonQuery();

                String calibrStr = "";
                int q = 0;
                // Serializes the table as key_value pairs joined by ';'. For example {0: 0, 0.5:
                // 12.25} becomes "0_0;.5_12.25". An empty Calibration gives an empty string.
                foreach (KeyValuePair<double, double> kvp in Calibration)
                {
                    String part = "";
                    // The "###.########" pattern keeps up to eight decimals and writes no leading
                    // zero, so 0.5 becomes ".5" and 0 becomes an empty string. The next line turns
                    // that empty string into "0", and en-US keeps '.' as the decimal separator.
                    String k = kvp.Key.ToString("###.########",new CultureInfo("en-US"));
                    if (k == "") k = "0";
                    String v = kvp.Value.ToString("###.########",new CultureInfo("en-US"));
                    if (v == "") v = "0";
                    if (q == 0)
                        part = String.Format("{0}_{1}", k, v);
                    else
                        part = String.Format(";{0}_{1}", k, v);
                    calibrStr += part;
                    q++;
                }
                int useAnti = 0;
                if (UseAntiAliasing) useAnti = 1;
                // Only placeholders {0} (Uid) and {3} (the 0/1 flag) are used. The calibration
                // string and units are sent as the @calibration and @calibrunit parameters, so the
                // extra format arguments have no effect.
                command.CommandText = String.Format("insert into fm_fuelsensor (uid,calibration,calibrunit,useantialias) values({0},@calibration,@calibrunit,{3})", Uid, calibrStr, CalibrationUnits,useAnti);
                command.Parameters.AddWithValue("@calibration", calibrStr);
                command.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                // The statement always inserts a new row for this uid and does not delete earlier
                // ones. loadSensor reads the first row the select returns.
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                retVail = e.Message;
            }
            return retVail;
        }
        /// <summary>
        /// Функция для загрузки из базы данных параметров датчика бензина
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        /// <returns>NULL, если успешно, иначе - сообшение об ошибке</returns>
        public override String loadSensor(ref MySqlConnection conn)
        {
            String retVail = null;
            try
            {
                retVail = base.loadSensor(ref conn);
                if (retVail != null) return retVail;

                // The base sensor fields are loaded first, so Uid is set by the time this query is
                // built.
                String query = String.Format("select * from fm_fuelsensor where uid={0}", Uid);
                MySqlDataAdapter adapter = new MySqlDataAdapter(query, conn);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                // A missing fuel row is returned as an error text rather than thrown. Calibration,
                // units and the smoothing flag then keep their current values.
                if (dt.Rows.Count == 0) return "Ошибка при загрузке датчика топлива";
                String calibrStr = dt.Rows[0]["calibration"].ToString();
                if (calibrStr != null && calibrStr != "")
                {
                    // Reverses the saved format. "0_0;.5_12.25" splits into "0_0" and ".5_12.25",
                    // giving keys 0 and 0.5 with values 0 and 12.25.
                    String[] calibrArr = calibrStr.Split(';');
                    for (int i = 0; i < calibrArr.Length; i++)
                    {
                        String[] kvp = calibrArr[i].Split('_');
                        // Empty halves are read as 0. This covers zero keys or values that
                        // updateSensor writes as empty strings, since it skips the "0"
                        // substitution that saveSensor makes.
                        if (kvp[0] == "") kvp[0] = "0";
                        if (kvp[1] == "") kvp[1] = "0";
                        // Commas are turned into dots before invariant parsing, so "12,25" also
                        // reads as 12.25. Entries are added to whatever Calibration already holds,
                        // and a key already present makes Add throw. That exception, like a pair
                        // with no '_' separator, ends in the catch and is returned as the message.
                        Calibration.Add(double.Parse(kvp[0].Replace(',', '.'), CultureInfo.InvariantCulture), double.Parse(kvp[1].Replace(',', '.'), CultureInfo.InvariantCulture));
                    }
                }
                CalibrationUnits = dt.Rows[0]["calibrunit"].ToString();
                // Convert.ToBoolean gives true for a nonzero numeric column value and passes a
                // boolean through unchanged.
                UseAntiAliasing = Convert.ToBoolean(dt.Rows[0]["useantialias"]);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                retVail = e.Message;
            }

            return retVail;
        }
        /// <summary>
        /// Функция для обновления в базе данных параметров датчика бензина
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        /// <returns>NULL, если успешно, иначе - сообшение об ошибке</returns>
        public override String updateSensor(ref MySqlConnection conn)
        {
            // Unlike save and load, the base call sits outside the try, so an exception from
            // base.updateSensor reaches the caller instead of being turned into a message.
            String retVail = base.updateSensor(ref conn);
            if (retVail != null) return retVail;
            try
            {
                String calibrStr = "";
                int q = 0;
                // Same "k_v;k_v" format as saveSensor, except that a zero key or value is written
                // as an empty string; loadSensor reads that back as 0.
                foreach (KeyValuePair<double, double> kvp in Calibration)
                {
                    String part = "";
                    if (q == 0)
                        part = String.Format("{0}_{1}", kvp.Key.ToString("###.########",new CultureInfo("en-US")), kvp.Value.ToString("###.########",new CultureInfo("en-US")));
                    else
                        part = String.Format(";{0}_{1}", kvp.Key.ToString("###.########",new CultureInfo("en-US")), kvp.Value.ToString("###.########",new CultureInfo("en-US")));
                    calibrStr += part;
                    q++;
                }
                int useAnti = 0;
                if (UseAntiAliasing) useAnti = 1;
                // As in saveSensor, only {0} (Uid) and {3} (the flag) are formatted into the SQL,
                // and the text columns are bound as parameters.
                String query = String.Format("update fm_fuelsensor set calibration=@calibration,calibrunit=@calibrunit,useantialias={3} where uid={0}", Uid, calibrStr, CalibrationUnits,useAnti);
                MySqlCommand command = new MySqlCommand(query, conn);
                command.Parameters.AddWithValue("@calibration", calibrStr);
                command.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                // The number of affected rows is not checked, so when no fm_fuelsensor row exists
                // for this uid nothing is written and null is still returned.
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                retVail = e.Message;
            }
            return retVail;
        }

        #region BlackBoxAlarms

        /// <summary>
        /// Расчет события для черного ящика (сохранения истории событий и их расчет)
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        /// <param name="Speed">Скорость</param>
        /// <param name="CoordId">id-координат</param>
        /// <param name="EvTime">Время события</param>
        /// <param name="pr">Приоритет события</param>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime,fmPriorityEnum pr)
        {
            DateTime fullTime = DateTime.Now;
            MySqlCommand comm = new MySqlCommand("", conn);
            MySqlDataAdapter adapter = new MySqlDataAdapter("", conn);
            try
            {
                try
                {
                    DateTime startTime = DateTime.Now;
                    // Right neighbour: the earliest stored alarm point for this sensor strictly
                    // after the reading's time, with no time limit.
                    adapter.SelectCommand.CommandText = String.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                    DataTable dtRight = new DataTable();
                    adapter.Fill(dtRight);
                    fmServer.debugLog(String.Format("fill right {0}", DateTime.Now - startTime));
                    startTime = DateTime.Now;
                    // Left neighbour: the latest stored point strictly before the reading's time,
                    // looked for only within the previous 14 days. An older point counts as no
                    // left neighbour.
                    adapter.SelectCommand.CommandText = String.Format("select * from fm_a{0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId, EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                    DataTable dtLeft = new DataTable();
                    adapter.Fill(dtLeft);
                    fmServer.debugLog(String.Format("fill left {0}", DateTime.Now - startTime));

                    // The four branches cover every combination of a found or missing neighbour,
                    // and each reads neighbour rows only after checking their counts.
                    if (dtRight.Rows.Count > 0 && dtLeft.Rows.Count > 0) // merge, extend, open, close, recalc left alarm
                    {
                        long leftId = long.Parse(dtLeft.Rows[0]["alarmid"].ToString());
                        long rightId = long.Parse(dtRight.Rows[0]["alarmid"].ToString());
                        // Both neighbours belong to one alarm, so the reading falls inside it. A
                        // matching priority just adds the point to that alarm; a different
                        // priority splits the alarm in three.
                        if (leftId == rightId)
                        {
                            startTime = DateTime.Now;
                            adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", leftId);
                            DataTable dtAlarm = new DataTable();
                            adapter.Fill(dtAlarm);
                            fmServer.debugLog(String.Format("get alarm {0}", DateTime.Now - startTime));
                            if ((int)pr == int.Parse(dtAlarm.Rows[0]["priority"].ToString()))
                            {
                                startTime = DateTime.Now;
                                continueAlarm(ref conn, CoordId, EvTime, pr, leftId);
                                fmServer.debugLog(String.Format("continue alarm {0}", DateTime.Now - startTime));
                            }
                            else
                            {
                                startTime = DateTime.Now;
                                // Split: the old alarm is cut at the left neighbour's coordinate,
                                // a one-point alarm is made for this reading, and reopenAlarm
                                // creates a copy of the old alarm. The copy starts at the right
                                // neighbour, keeps the old end, priority and text, and takes over
                                // the old alarm's points later than this reading.
                                closeAlarm(ref conn, long.Parse(dtLeft.Rows[0]["coordid"].ToString()), leftId);
                                fmServer.debugLog(String.Format("close left alarm {0}", DateTime.Now - startTime));
                                startTime = DateTime.Now;
                                beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                                fmServer.debugLog(String.Format("create alarm {0}", DateTime.Now - startTime));
                                startTime = DateTime.Now;
                                reopenAlarm(ref conn, Speed, long.Parse(dtRight.Rows[0]["coordid"].ToString()), dtAlarm.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(dtAlarm.Rows[0]["priority"].ToString()), dtAlarm.Rows[0]["alarmtext"].ToString(), rightId);
                                fmServer.debugLog(String.Format("reopen right alarm {0}", DateTime.Now - startTime));
                            }
                        }
                        else
                        {
                            // The neighbours belong to different alarms. closed records that the
                            // reading joined the left alarm and merged that it joined the right
                            // one; if neither happens, a one-point alarm is created.
                            bool closed = false;
                            bool merged = false;
                            startTime = DateTime.Now;
                            adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", leftId);
                            DataTable dtLeftAlarm = new DataTable();
                            adapter.Fill(dtLeftAlarm);
                            fmServer.debugLog(String.Format("get left alarm {0}", DateTime.Now - startTime));

                            startTime = DateTime.Now;
                            adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", rightId);
                            DataTable dtRightAlarm = new DataTable();
                            adapter.Fill(dtRightAlarm);
                            fmServer.debugLog(String.Format("get right alarm {0}", DateTime.Now - startTime));

                            if ((int)pr == int.Parse(dtLeftAlarm.Rows[0]["priority"].ToString()))
                            {
                                startTime = DateTime.Now;
                                // Counts fm_t rows strictly between the left point's time and this
                                // reading. A nonzero count keeps the reading out of the left
                                // alarm; a zero count, or a null or empty result, lets it join.
                                comm.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(dtLeft.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                                Object normRes = comm.ExecuteScalar();
                                fmServer.debugLog(String.Format("select norm point {0}", DateTime.Now - startTime));
                                if (normRes != null && !String.IsNullOrEmpty(normRes.ToString()) && int.Parse(normRes.ToString()) != 0) closed = false;
                                else
                                {
                                    startTime = DateTime.Now;
                                    continueAlarm(ref conn, CoordId, EvTime, pr, leftId);
                                    fmServer.debugLog(String.Format("continue alarm {0}", DateTime.Now - startTime));
                                    long uid = 0;
                                    // zend is parsed as a coordinate id. If it is database NULL
                                    // its text is empty, TryParse fails and the alarm is left
                                    // open; if it is 0 nothing is updated. Otherwise the alarm's
                                    // end moves to this reading's coordinate.
                                    if (dtLeftAlarm.Rows[0]["zend"] != null && long.TryParse(dtLeftAlarm.Rows[0]["zend"].ToString(), out uid))
                                    {
                                        if (uid != 0)
                                        {
                                            startTime = DateTime.Now;
                                            closeAlarm(ref conn, CoordId, leftId);
                                            fmServer.debugLog(String.Format("close left alarm {0}", DateTime.Now - startTime));
                                        }
                                    }
                                    closed = true;
                                }
                            }
                            // This check does not depend on the left result, so when both
                            // priorities match and neither gap has fm_t rows, the reading is added
                            // as a point to both alarms.
                            if ((int)pr == int.Parse(dtRightAlarm.Rows[0]["priority"].ToString()))
                            {
                                startTime = DateTime.Now;
                                // Same gap test as on the left, but over the interval from this
                                // reading to the right neighbour's time.
                                comm.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(dtRight.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                                Object normRes = comm.ExecuteScalar();
                                fmServer.debugLog(String.Format("select norm point {0}", DateTime.Now - startTime));
                                if (normRes != null && !String.IsNullOrEmpty(normRes.ToString()) && int.Parse(normRes.ToString()) != 0) merged = false;
                                else
                                {
                                    startTime = DateTime.Now;
                                    continueAlarm(ref conn, CoordId, EvTime, pr, rightId);
                                    fmServer.debugLog(String.Format("continue alarm {0}", DateTime.Now - startTime));
                                    startTime = DateTime.Now;
                                    // The reading now comes before the right alarm's first point,
                                    // so the alarm's start coordinate (aend) is moved back to it.
                                    updateBeginAlarm(ref conn, CoordId, rightId);
                                    fmServer.debugLog(String.Format("reopen right alarm {0}", DateTime.Now - startTime));

                                    merged = true;
                                }
                            }
                            if (!closed && !merged)
                            {
                                startTime = DateTime.Now;
                                beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                                fmServer.debugLog(String.Format("begin and close alarm {0}", DateTime.Now - startTime));
                            }
                        }
                    }
                    else if (dtRight.Rows.Count == 0 && dtLeft.Rows.Count > 0) // recalc left alarm
                    {
                        // Only an earlier point exists. The reading extends that alarm when the
                        // priority matches and no fm_t rows lie in between; otherwise it becomes a
                        // one-point alarm.
                        bool closed = false;
                        long leftId = long.Parse(dtLeft.Rows[0]["alarmid"].ToString());
                        startTime = DateTime.Now;
                        adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", leftId);
                        DataTable dtLeftAlarm = new DataTable();
                        adapter.Fill(dtLeftAlarm);
                        fmServer.debugLog(String.Format("get left alarm {0}", DateTime.Now - startTime));
                        if ((int)pr == int.Parse(dtLeftAlarm.Rows[0]["priority"].ToString()))
                        {
                            startTime = DateTime.Now;
                            comm.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(dtLeft.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                            Object normRes = comm.ExecuteScalar();
                            fmServer.debugLog(String.Format("select norm point {0}", DateTime.Now - startTime));
                            if (normRes != null && !String.IsNullOrEmpty(normRes.ToString()) && int.Parse(normRes.ToString()) != 0) closed = false;
                            else
                            {
                                startTime = DateTime.Now;
                                continueAlarm(ref conn, CoordId, EvTime, pr, leftId);
                                fmServer.debugLog(String.Format("continue alarm {0}", DateTime.Now - startTime));
                                long uid = 0;
                                if (dtLeftAlarm.Rows[0]["zend"] != null && long.TryParse(dtLeftAlarm.Rows[0]["zend"].ToString(), out uid))
                                {
                                    if (uid != 0)
                                    {
                                        startTime = DateTime.Now;
                                        closeAlarm(ref conn, CoordId, leftId);
                                        fmServer.debugLog(String.Format("close left alarm {0}", DateTime.Now - startTime));
                                    }
                                }
                                closed = true;
                            }
                        }
                        if (!closed)
                        {
                            startTime = DateTime.Now;
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            fmServer.debugLog(String.Format("begin and close alarm {0}", DateTime.Now - startTime));
                        }
                    }
                    else if (dtRight.Rows.Count > 0 && dtLeft.Rows.Count == 0) // merge right alarm
                    {
                        // Only a later point exists. The reading is prepended to that alarm,
                        // moving its start, under the same priority and gap rules; otherwise it
                        // becomes a one-point alarm.
                        bool merged = false;
                        long rightId = long.Parse(dtRight.Rows[0]["alarmid"].ToString());
                        startTime = DateTime.Now;
                        adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", rightId);
                        DataTable dtRightAlarm = new DataTable();
                        adapter.Fill(dtRightAlarm);
                        fmServer.debugLog(String.Format("get right alarm {0}", DateTime.Now - startTime));
                        if ((int)pr == int.Parse(dtRightAlarm.Rows[0]["priority"].ToString()))
                        {
                            startTime = DateTime.Now;
                            comm.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(dtRight.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            Object normRes = comm.ExecuteScalar();
                            fmServer.debugLog(String.Format("get norm point {0}", DateTime.Now - startTime));
                            if (normRes != null && !String.IsNullOrEmpty(normRes.ToString()) && int.Parse(normRes.ToString()) != 0) merged = false;
                            else
                            {
                                startTime = DateTime.Now;
                                continueAlarm(ref conn, CoordId, EvTime, pr, rightId);
                                fmServer.debugLog(String.Format("continue right alarm {0}", DateTime.Now - startTime));
                                startTime = DateTime.Now;
                                updateBeginAlarm(ref conn, CoordId, rightId);
                                fmServer.debugLog(String.Format("reopen right alarm {0}", DateTime.Now - startTime));

                                merged = true;
                            }
                        }
                        if (!merged)
                        {
                            startTime = DateTime.Now;
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            fmServer.debugLog(String.Format("open and close alarm {0}", DateTime.Now - startTime));
                        }
                    }
                    else if (dtRight.Rows.Count == 0 && dtLeft.Rows.Count == 0)
                    {
                        // No stored point on either side within the search windows, so the reading
                        // always becomes its own one-point alarm.
                        startTime = DateTime.Now;
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        fmServer.debugLog(String.Format("open and close alarm {0}", DateTime.Now - startTime));
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including a missing fm_alarms row behind Rows[0] or an
                    // unparsable id, is logged and ends the method. Writes already made before the
                    // failure are not undone.
                    fmServer.OnError(e);
                }
            }
            finally
            {
                // Only the local references are cleared. The connection itself stays open for the
                // caller.
                comm = null;
                adapter = null;
            }
            fmServer.debugLog(String.Format("all time {0}", DateTime.Now - fullTime));
        }
        /// <summary>
        /// Продлевает событие
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        /// <param name="CoordId">id-координат</param>
        /// <param name="EvTime">Время события</param>
        /// <param name="pr">Приоритет события</param>
        /// <param name="alarm_id">id-события</param>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {
            // Adds one point row linking the alarm uid, coordinate, time and sensor in the
            // object's fm_a table; the alarm row itself is not changed.
            string query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            string command = String.Format(query, ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            MySqlCommand comm = new MySqlCommand(command, conn);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
            comm.ExecuteNonQuery();
        }
        /// <summary>
        /// Закрывает событие
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        /// <param name="CoordId">id-координат закрывающего события</param>
        /// <param name="alarm_id">id - закрываемого события</param>
        private void closeAlarm(ref MySqlConnection conn,long CoordId, long alarm_id)
        {
            // Sets the alarm's end coordinate. Its start and its point rows are left as they are.
            string query = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId,alarm_id);
            MySqlCommand comm = new MySqlCommand(query, conn);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
            comm.ExecuteNonQuery();
        }
        /// <summary>
        /// Создает и закрывает событие
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        /// <param name="Speed">Скорость</param>
        /// <param name="CoordId">id-координат</param>
        /// <param name="EvTime">Время события</param>
        /// <param name="pr">Приоритет события</param>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // Start (aend) and end (zend) are both this reading's coordinate, so the new alarm
            // spans a single point.
            string query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{3},{4},{5},{6})";
            // The message format argument has no placeholder; the text comes from the message
            // field that checkAlarm set and is bound as @alarmtext below.
            string command = String.Format(query, fmObjectId, CoordId, message, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, CoordId);
            MySqlCommand comm = new MySqlCommand(command, conn);
            comm.Parameters.AddWithValue("@alarmtext", message ?? "");
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
            comm.ExecuteNonQuery();
            // LAST_INSERT_ID is read on the same command and connection right after the insert, so
            // it returns the uid of the alarm just created. That uid is then used for its point
            // row.
            comm.CommandText = "select LAST_INSERT_ID()";
            long res = Convert.ToInt64(comm.ExecuteScalar());
            long andId = res;
            query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            command = String.Format(query, ObjectIMEI, andId, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            comm.CommandText = command;
            comm.ExecuteNonQuery();
        }
        /// <summary>
        /// Переоткрывает закрытое событие
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        /// <param name="Speed">Скорость</param>
        /// <param name="ACoordId">id-координат</param>
        /// <param name="ZCoordId">id-координат закрывающего события</param>
        /// <param name="EvTime">Время открытия события</param>
        /// <param name="pr">Приоритет события</param>
        /// <param name="alarmText">Текст события</param>
        /// <param name="old_uid">id - старого события</param>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, object ZCoordId, DateTime EvTime, fmPriorityEnum pr, String alarmText, long old_uid)
        {
            string query = "";
            string command = "";
            // Without an end coordinate (null or database NULL), zend is left out so the reopened
            // alarm stays open.
            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                // The stored end coordinate is written into the SQL through String.Format, so it
                // comes from the object's text form, as read from the fm_alarms row.
                query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{3},{4},{5},{6})";
                command = String.Format(query, fmObjectId, ACoordId, alarmText, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId,ZCoordId);
            }
            else
            {
                query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{3},{4},{5})";
                command = String.Format(query, fmObjectId, ACoordId, alarmText, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            }
                
            MySqlCommand comm = new MySqlCommand(command, conn);
            // Because alarmText is sent as a parameter, the format argument passed for {2} has no
            // effect on the SQL.
            comm.Parameters.AddWithValue("@alarmtext", alarmText ?? "");
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
            comm.ExecuteNonQuery();
            comm.CommandText = "select LAST_INSERT_ID()";
            long res = Convert.ToInt64(comm.ExecuteScalar());
            long andId = res;
            // Point rows of the old alarm later than the new point are moved to the new uid.
            comm.CommandText = String.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", ObjectIMEI, andId,old_uid);
            // The time is bound as a DateTime parameter here, unlike the string-formatted times
            // elsewhere. The @alarmtext parameter from the insert is still on the command but this
            // statement does not use it.
            comm.Parameters.AddWithValue("@evtime", EvTime);
            comm.ExecuteNonQuery();
        }
        /// <summary>
        /// Меняет координату открытия события
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        /// <param name="CoordId">id-координат нового события</param>
        /// <param name="alarm_id">id-события</param>
        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            // Moves the alarm's start coordinate to the new point. Its end coordinate and point
            // rows are not changed.
            string query = string.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand comm = new MySqlCommand(query, conn);
            if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
            comm.ExecuteNonQuery();
        }
        #endregion
    }
}
