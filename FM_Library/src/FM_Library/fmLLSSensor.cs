/*
 * Converts raw readings of an ST_LLS sensor through a calibration table and turns the results into
 * alarm records. The Calibration dictionary is built into an Akima spline once it has at least
 * five points, cached in spline, and used by getCalibrValue and by checkAlarm before the value is
 * ranked by Priority. Live packets drive a state machine over WasSend, LastPriority and
 * LastCoordId that calls beginAlarm, continueAlarm or closeAlarm. Black-box packets are instead
 * merged into stored alarms in fm_alarms and fm_a<ObjectIMEI> by event time, without touching that
 * state. Save, load and update keep the table in fm_llssensor as a semicolon-separated list of
 * key_value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using MySql.Data.Common;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    [Serializable]
    public class fmLLSSensor:fmSensor
    {
        /// <summary>
        /// Starts with an empty table and a fresh fmPriority; with SensorId 49, loadSensor later
        /// sets lls_number to 49 - 48 = 1.
        /// </summary>
        public fmLLSSensor()
        {
            Priority = new fmPriority();
            Calibration = new Dictionary<double, double>();
            SensorType = fmSensorTypeEnum.ST_LLS;
            SensorId = 49;
        }

        /// <summary>
        /// Maps a raw reading to its calibrated value; the order in which the dictionary is
        /// enumerated becomes the point order given to the spline.
        /// </summary>
        public Dictionary<double, double> Calibration;
        public string CalibrationUnits;
        /// <summary>
        /// Recomputed by loadSensor as SensorId - 48.
        /// </summary>
        public int lls_number = 1;
        /// <summary>
        /// Saved as an int in fm_llssensor.realsensortype and restored by loadSensor when that
        /// column parses as an int.
        /// </summary>
        public fmSensorTypeEnum realSensorType = fmSensorTypeEnum.ST_LLS;
        /// <summary>
        /// Saved as 1 or 0 in the useantialias column.
        /// </summary>
        public bool UseAntiAliasing = true;

        /// <summary>
        /// Cached spline built by createSpline; while the table has fewer than five points it stays
        /// null and each conversion tries the build again, and once built it is reused as is.
        /// </summary>
        private double[] spline = null;
        /// <summary>
        /// Создает сплайн исходя из текущего словаря тарировок
        /// </summary>
        public bool createSpline()
        {
            // With no table or fewer than five points, spline is left as it was and false is
            // returned, so callers fall back to the raw value.
            if (Calibration == null || Calibration.Count < 5)
               return false;
            double[] x = new double[Calibration.Count];
            double[] y = new double[Calibration.Count];
            int i = 0;
            foreach (var el in Calibration)
            {
                x[i] = el.Key;
                y[i] = el.Value;
                i++;
            }
            // Example: the table {0:0, 10:50, 20:100, 30:150, 40:200} gives five x and five y
            // points, and since they lie on one line the spline maps a reading of 15 to 75.
            spline3.buildakimaspline(x, y, x.Length, ref spline);
            return true;
        }

        /// <summary>
        /// определяет необходимость генерации тревоги
        /// </summary>
        /// <param name="conn">Соединение с БД</param>
        /// <param name="Value">Значение, при котором можно сгенерировать тревогу</param>
        /// <returns>Приоритет события</returns>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value,long CoordId,DateTime EvTime,PaketType pak_type,bool power_on)
        {
            /// Если датчик синхронный с движением
            if (ExtPwrDepend)
            {
                /// Если движения нет, то тревог быть не должно. Возвращаем нормальный приоритет
                if (!power_on)
                {
                    // With ExtPwrDepend set and power off, the method returns before any state
                    // change, so an open alarm is neither continued nor closed.
                    return fmPriorityEnum.P_Normal;
                }
            }
            // This ranking of the raw value is replaced below once calibration is applied; it is
            // what gets returned if building or evaluating the spline throws.
            fmPriorityEnum nextPriority = Priority.getPriority(Value, out message);
            // message is a field, and beginAndCloseAlarm writes it as alarmtext; an empty text
            // from Priority falls back to TextOnAlarm.
            if (message == "") message = TextOnAlarm;
            try
            {
                double lastValue = Value;
                if (spline == null)
                {
                    createSpline();
                }
                // Without a spline the raw value is ranked unchanged.
                if (spline != null)
                    lastValue = spline3.splineinterpolation(ref spline, Value);

                nextPriority = Priority.getPriority(lastValue, out message);
                if (message == "") message = TextOnAlarm;
                /// Если тревога готовится
                if (nextPriority != fmPriorityEnum.P_Normal)
                {
                    // Buffered packets arrive late. They are placed among the stored alarms by
                    // event time instead of using the live state, so WasSend, LastPriority and
                    // LastCoordId stay untouched.
                    if (pak_type == PaketType.PT_BlackBox)
                    {
                        // Any exception from the merge reaches the catch below, which logs it and
                        // returns nextPriority.
                        checkBlackBoxAlarm(ref conn, lastValue, CoordId, EvTime, nextPriority);
                        return nextPriority;
                    }
                    else
                    {
                        // The first abnormal live value after a normal stretch starts a new alarm.
                        if (WasSend == false)
                        {
                            beginAlarm(ref conn, lastValue, CoordId, EvTime, nextPriority);
                        }
                        else
                        {
                            /// Если генерируемая тревога такая-же, как и предыдущая
                            if (LastPriority == nextPriority)
                            {
                                /// продолжаем тревогу
                                continueAlarm(ref conn, lastValue, CoordId, EvTime, nextPriority);
                            }
                            else
                            {
                                // A change from one abnormal priority to another ends the old
                                // alarm and starts a new one at the same coordinate and time.
                                closeAlarm(ref conn, lastValue, CoordId, EvTime, nextPriority);
                                beginAlarm(ref conn, lastValue, CoordId, EvTime, nextPriority);
                            }
                            WasSend = true;
                        }
                        /// Сохраняем координату
                        LastCoordId = CoordId;
                        // LastPriority lets the next call tell a continued alarm from a changed
                        // one.
                        LastPriority = nextPriority;
                    }
                }
                else
                {
                    // A normal live value closes an alarm only if one was sent.
                    if (WasSend && pak_type != PaketType.PT_BlackBox)
                    {
                        // The alarm closes at the current coordinate, and LastPriority becomes
                        // Normal, so a later abnormal value is compared against Normal.
                        closeAlarm(ref conn, lastValue, CoordId, EvTime, nextPriority);
                        LastPriority = nextPriority;
                    }
                }
            }
            catch (Exception ex)
            {
                // Database or spline errors are logged and not rethrown; the caller still gets a
                // priority.
                fmServer.OnError(ex);
            }

            return nextPriority;
        }

        /// Метод вычисляет значение топлива по тарировочной таблице
        public double getCalibrValue(double value)
        {
            // One or two table points go to getClbrValue; with zero, three or four points and no
            // spline yet, the input comes back unchanged.
            double resValue = value;
            if (Calibration.Count == 1 || Calibration.Count == 2) 
               return getClbrValue(Calibration,value);
            try
            {
                if (spline == null)
                {
                    createSpline();
                }
                if (spline != null)
                    resValue = spline3.splineinterpolation(ref spline, value);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            return resValue;
        }

        /// <summary>
        /// декларированный в fmSensor виритуальный метод
        /// </summary>
        public override string saveSensor(ref MySqlConnection conn)
        {
            // conn is ref: if the probe fails, the caller's connection is replaced by a new open
            // one before base.saveSensor runs, so the base save and the inserts below share it.
            string errorMessage = null;
            try
            {
                ///conn при необходимости переоткрываем
                MySqlCommand cmd1;
                try
                {
                    cmd1 = new MySqlCommand("select version()", conn);
                    cmd1.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
              
                // A non-null message from the base save stops here, before fm_llssensor is
                // touched.
                errorMessage = base.saveSensor(ref conn);
                if (errorMessage != null)
                    return errorMessage;

                MySqlCommand cmd = new MySqlCommand("", conn);
                // Creates the table on first use; the uid index serves the where uid= lookups in
                // loadSensor and updateSensor.
                cmd.CommandText = String.Format("create table if not exists fm_llssensor" +
                    "(uid bigint, calibration text(500), calibrunit varchar(50),useantialias tinyint(1) default '0',realsensortype tinyint, index uid_idx(uid)) CHARACTER SET=utf8");
                cmd.ExecuteNonQuery();
                string calClbrTable = "";
                int ccc = 0;
               
                foreach (var el in Calibration)
                {
                    string delimiter = "";
                    // en-US formatting always gives a point as decimal separator, up to eight
                    // fractional digits and no trailing zeros, so {1.5:10, 2:20.25} is written as
                    // "1.5_10;2_20.25".
                    string ss = el.Key.ToString("##0.########", new CultureInfo("en-US"));
                    string vv = el.Value.ToString("##0.########", new CultureInfo("en-US"));
                    if (ccc == 0)
                        delimiter = String.Format("{0}_{1}", ss, vv);
                    else
                        delimiter = String.Format(";{0}_{1}", ss, vv);
                    calClbrTable += delimiter;
                    ccc++;
                }
                int antAlg = 0;
                if (UseAntiAliasing)
                    antAlg = 1; 
                // Format arguments are Uid at {0}, the serialised table at {1}, 0 or 1 at {3} and
                // realSensorType as an int at {4}; index 2 is not used because the units go in as
                // @calibrunit.
                cmd.CommandText = String.Format("insert into fm_llssensor (uid,calibration,calibrunit,useantialias,realsensortype) values" +
                    "({0},'{1}',@calibrunit,{3},{4})", Uid, calClbrTable, "", antAlg, (int)realSensorType);
                cmd.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                errorMessage = ex.Message;
            }
            return errorMessage;
        }

        /// <summary>
        /// декларированный в fmSensor виритуальный метод
        /// </summary>
        public override string loadSensor(ref MySqlConnection conn)
        {
            string errorMessage = null;
            try
            {
                errorMessage = base.loadSensor(ref conn);
                if (errorMessage != null)
                    return errorMessage;

                // Example: SensorId 50 gives lls_number 2.
                lls_number = SensorId - 48;

                string query = String.Format("select * from fm_llssensor where uid={0}", Uid);
                MySqlDataAdapter da = new MySqlDataAdapter(query, conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                // A sensor without an fm_llssensor row fails the load with this message, after the
                // base fields have already been read.
                if (dt.Rows.Count == 0)
                    return "Ошибка при загрузке датчика топлива";

                /// загружаем тарировочный массив
                string clbr = dt.Rows[0]["calibration"].ToString();
                if (clbr != null && clbr != "")
                {
                    // Reverses the saved format: "1.5_10;2_20.25" splits on ';' into pairs and
                    // each pair on '_', and an empty side is read as 0.
                    string[] tables = clbr.Split(';');
                    for (int j = 0; j < tables.Length; j++)
                    {
                        string[] delimit = tables[j].Split('_');
                        if (delimit[0] == "") delimit[0] = "0";
                        if (delimit[1] == "") delimit[1] = "0";
                        // Entries are added to the existing dictionary, so a key already present,
                        // from an earlier load or a repeated key in the text, makes Add throw and
                        // the load returns that exception's message.
                        Calibration.Add(double.Parse(delimit[0].Replace('.', ',')), double.Parse(delimit[1].Replace('.', ',')));
                    }
                }
                // Units come back as stored; saveSensor and updateSensor write an empty string
                // when CalibrationUnits is null.
                CalibrationUnits = dt.Rows[0]["calibrunit"].ToString();
                UseAntiAliasing = Convert.ToBoolean(dt.Rows[0]["useantialias"]);
                int tt = 24;
                // TryParse overwrites the initial 24 either way; when the column does not parse,
                // realSensorType keeps its current value.
                if (int.TryParse(dt.Rows[0]["realsensortype"].ToString(), out tt))
                    realSensorType = (fmSensorTypeEnum)tt;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                errorMessage = ex.Message;
            }
            return errorMessage;
        }

        public override string updateSensor(ref MySqlConnection conn)
        {
            // No connection probe or table creation runs here; if no row with this uid exists, the
            // update changes nothing and still returns the base result.
            string errorMessage = base.updateSensor(ref conn);
            if (errorMessage != null)
                return errorMessage; ;
            try
            {
                string calClbrTable = "";
              
                int ccc = 0;
                 foreach (var el in Calibration)
                {
                    string delimiter = "";

                    // Uses the same key_value serialisation as saveSensor, so loadSensor reads
                    // rows written by either method.
                    if (ccc == 0)
                        delimiter = String.Format("{0}_{1}", el.Key.ToString("##0.########", new CultureInfo("en-US")), el.Value.ToString("##0.########", new CultureInfo("en-US")));
                    else
                        delimiter = String.Format(";{0}_{1}", el.Key.ToString("##0.########", new CultureInfo("en-US")), el.Value.ToString("##0.########", new CultureInfo("en-US")));
                    
                    calClbrTable += delimiter;
                    ccc++;
                }
                int antAlg = 0;
                if (UseAntiAliasing)
                    antAlg = 1;
                // Index 2 of the format is not used; the units travel as @calibrunit.
                string query = String.Format("update fm_llssensor set calibration='{1}',calibrunit=@calibrunit,useantialias={3}, realsensortype={4} where uid={0}",
                     Uid, calClbrTable, "", antAlg, (int)realSensorType);
                MySqlCommand cmd = new MySqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                errorMessage = ex.Message;
            }
            return errorMessage;
        }

        #region Алгоритмы генерации тревог
        /// <summary>
        /// Метод POST-фильтра
        /// </summary>
        /// <param name="conn">Соединение с БД</param>
        /// <param name="Speed">Скорость</param>
        /// <param name="CoordId">Текущая координата</param>
        /// <param name="EvTime">Время текущей тревоги</param>
        /// <param name="pr">Текущий приоритет тревоги</param>
        /// <returns></returns>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed,
                                        long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // Merges one late abnormal point into the stored alarms for this sensor. It finds the
            // nearest stored point after EvTime and the nearest before it within 14 days in
            // fm_a<ObjectIMEI>, then picks one of four cases by which of them exist. Speed holds
            // the calibrated value that checkAlarm passes in.
            MySqlCommand cmd = new MySqlCommand("", conn);
            MySqlDataAdapter da = new MySqlDataAdapter("", conn);
            try
            {
                /// определяем, нет ли тревог, начавшихся после нашей
                da.SelectCommand.CommandText = String.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1",
                                                                        ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                // order by eventtime asc limit 1 keeps only the nearest later point.
                DataTable a_after = new DataTable();
                da.Fill(a_after);

                /// определяем, нет ли тревог закончившихся до нашей, но не позднее, чем за 14-ть дней
                da.SelectCommand.CommandText = String.Format("select * from fm_a{0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1",
                                                                        ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId, EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                DataTable a_before = new DataTable();
                da.Fill(a_before);
                // Case one: the point falls between two stored points.
                if (a_after.Rows.Count > 0 && a_before.Rows.Count > 0)
                {
                    long before_aid = long.Parse(a_before.Rows[0]["alarmid"].ToString());
                    long after_aid = long.Parse(a_after.Rows[0]["alarmid"].ToString());
                    // Both neighbours carry the same alarm id, so the point lies inside that
                    // alarm.
                    if (before_aid == after_aid)
                    {
                        da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", before_aid);
                        DataTable a_before_sel = new DataTable();
                        // Example: alarm 40 has points at 10:00 and 10:10 with priority 2, and a
                        // point at 10:05 arrives with priority 3. Alarm 40 closes at the 10:00
                        // coordinate, a one-point alarm is written at 10:05, and a new alarm with
                        // priority 2 and alarm 40's old zend opens from the 10:10 coordinate and
                        // takes alarm 40's rows after 10:05.
                        da.Fill(a_before_sel);
                        // With the same priority, the point joins the alarm. Otherwise the old
                        // alarm is closed at the earlier row, a one-point alarm is written, and
                        // the rest is reopened as a new alarm with the old end coordinate. Rows
                        // of the old id after the point are then moved to the new one.
                        if ((int)pr == int.Parse(a_before_sel.Rows[0]["priority"].ToString()))
                        {
                            // With the same priority the point is only added as a row of
                            // before_aid; that alarm's aend and zend stay as they are.
                            continueAlarm(ref conn, CoordId, EvTime, pr, before_aid);
                        }
                        else
                        {
                            /// Закрываем старую тревогу
                            closeAlarm(ref conn, long.Parse(a_before.Rows[0]["coordid"].ToString()), before_aid);
                            /// Создаем новую, начинающуюся в этот момент
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            /// заново открываем тревогу, которая была закрыта, чтобы
                            /// текущая тревога не влезла в старую тревогу
                            reopenAlarm(ref conn, Speed, long.Parse(a_after.Rows[0]["coordid"].ToString()), a_before_sel.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(a_before_sel.Rows[0]["priority"].ToString()), a_before_sel.Rows[0]["alarmtext"].ToString(), after_aid);

                        }
                    }
                    else
                    {
                        // The neighbours belong to different alarms: b records whether the point
                        // joined the earlier alarm and n whether it joined the later one; both can
                        // become true, and when neither does a separate one-point alarm is
                        // written.
                        bool b = false, n = false;
                        da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", before_aid);
                        DataTable a_bsel = new DataTable();
                        da.Fill(a_bsel);
                        da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", after_aid);
                        DataTable a_asel = new DataTable();
                        da.Fill(a_asel);
                        if ((int)pr == int.Parse(a_bsel.Rows[0]["priority"].ToString()))
                        {
                            /// Есть ли тревоги, начавшиеся до закрытия в этом
                            cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(a_before.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                            // The point may join the earlier alarm only when fm_t<ObjectIMEI> has
                            // no rows strictly between that alarm's point and EvTime; a non-zero
                            // count keeps them apart.
                            object o = cmd.ExecuteScalar();
                            // A null or empty scalar is treated the same as a count of zero.
                            if (o != null && !String.IsNullOrEmpty(o.ToString()) && int.Parse(o.ToString()) != 0) b = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, before_aid);
                                /// дальше мы проверяем не закрыта ли уже эта тревога
                                long zid = 0;
                                // If the earlier alarm already has a non-zero zend, it is closed
                                // again at the new point's coordinate so its end moves out to this
                                // point; a null or zero zend leaves it open.
                                if (a_bsel.Rows[0]["zend"] != null && long.TryParse(a_bsel.Rows[0]["zend"].ToString(), out zid))
                                {
                                    if (zid != 0)
                                        /// Закрываем тревогу
                                        closeAlarm(ref conn, CoordId, before_aid);
                                }
                                b = true;
                            }
                        }
                        // The later alarm is tested on its own, whatever the result for the
                        // earlier one.
                        if ((int)pr == int.Parse(a_asel.Rows[0]["priority"].ToString()))
                        {
                            /// Есть ли тревоги, начавшиеся до закрытия в этом
                            cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(a_after.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            // Counts fm_t rows strictly between EvTime and the next stored point.
                            object o = cmd.ExecuteScalar();
                            if (o != null && !String.IsNullOrEmpty(o.ToString()) && int.Parse(o.ToString()) != 0) n = false;
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, after_aid);
                                // Joining at the front makes this point the alarm's start, so its
                                // aend becomes CoordId.
                                updateBeginAlarm(ref conn, CoordId, after_aid);
                                n = true;
                            }
                        }
                        if (!b && !n)
                        {
                            /// Создаем новую, дублирующую тревогу
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        }
                    }
                }
                else if (a_after.Rows.Count == 0 && a_before.Rows.Count > 0)
                {
                    // Case two: only an earlier point within 14 days exists; the same priority and
                    // fm_t test as above decides whether the point joins and extends that alarm,
                    // and otherwise a one-point alarm is written.
                    bool n = false;
                    long before_aid = long.Parse(a_before.Rows[0]["alarmid"].ToString());
                    da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", before_aid);
                    DataTable a_bsel = new DataTable();
                    da.Fill(a_bsel);
                    if ((int)pr == int.Parse(a_bsel.Rows[0]["priority"].ToString()))
                    {
                        /// Есть ли тревоги, начавшиеся до закрытия в этом
                        cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(a_before.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                        object o = cmd.ExecuteScalar();
                        if (o != null && !String.IsNullOrEmpty(o.ToString()) && int.Parse(o.ToString()) != 0) n = false;
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, before_aid);
                            /// дальше мы проверяем не закрыта ли уже эта тревога
                            long zid = 0;
                            if (a_bsel.Rows[0]["zend"] != null && long.TryParse(a_bsel.Rows[0]["zend"].ToString(), out zid))
                            {
                                if (zid != 0)
                                    /// Закрываем тревогу
                                    closeAlarm(ref conn, CoordId, before_aid);
                            }
                            n = true;
                        }
                    }
                    if (!n)
                    {
                        /// Создаем новую, дублирующую тревогу
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                else if (a_after.Rows.Count > 0 && a_before.Rows.Count == 0)
                {
                    // Case three: only a later point exists; the point joins that alarm at its
                    // front, moving aend, when priorities match and no fm_t rows lie between, and
                    // otherwise a one-point alarm is written.
                    bool n = false;
                    long after_aid = long.Parse(a_after.Rows[0]["alarmid"].ToString());
                    da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", after_aid);
                    DataTable a_asel = new DataTable();
                    da.Fill(a_asel);
                    if ((int)pr == int.Parse(a_asel.Rows[0]["priority"].ToString()))
                    {
                        /// Есть ли тревоги, начавшиеся до закрытия в этом
                        cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(a_after.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        object o = cmd.ExecuteScalar();
                        if (o != null && !String.IsNullOrEmpty(o.ToString()) && int.Parse(o.ToString()) != 0) n = false;
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, after_aid);
                            updateBeginAlarm(ref conn, CoordId, after_aid);
                            n = true;
                        }
                    }
                    if (!n)
                    {
                        /// Создаем новую, дублирующую тревогу
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                else if (a_after.Rows.Count == 0 && a_before.Rows.Count == 0)
                {
                    // Case four: no stored point nearby, so the point becomes its own closed
                    // alarm.
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
            }
            catch (Exception ex)
            {
                // Errors are rethrown to checkAlarm, which logs them.
                throw;
            }
            finally
            {
                cmd = null;
                da = null;
            }
        }

        /// <summary>
        /// Продолжить тревогу
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="CoordId"></param>
        /// <param name="EvTime"></param>
        /// <param name="pr"></param>
        /// <param name="alarm_id"></param>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {
            // Adds one point row to fm_a<ObjectIMEI> that links alarm_id, the coordinate, the
            // event time and the sensor; aend and zend in fm_alarms are not changed.
            string query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            string sql = String.Format(query, ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            MySqlCommand cmd1 = new MySqlCommand(sql, conn);
            // A closed connection is opened before use; a connection in any other state is used as
            // it is.
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd1.ExecuteNonQuery();
        }

        /// <summary>
        /// Закрывает тревогу
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="CoordId"></param>
        /// <param name="alarm_id"></param>
        private void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            // Sets only the end coordinate zend; the alarm's point rows are left alone.
            string sql = String.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand cmd1 = new MySqlCommand(sql, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd1.ExecuteNonQuery();
        }

        /// <summary>
        /// Создаем новую тревогу
        /// В момент создания эта тревога уже закрыта
        /// Тревога в данный момент начинается и заканчивается одновременно
        /// </summary>
        /// <param name="Speed"></param>
        /// <param name="CoordId"></param>
        /// <param name="EvTime"></param>
        /// <param name="pr"></param>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // Format arguments are fmObjectId at {0}, CoordId at both {1} and {6}, priority at
            // {3}, AT_Sensor at {4} and SensorId at {5}. aend and zend are therefore equal, so for
            // CoordId 500 both columns hold 500, and alarmtext comes from the message field set in
            // checkAlarm.
            string query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{3},{4},{5},{6})";
            string sql = String.Format(query, fmObjectId, CoordId, "", (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, CoordId);
            MySqlCommand cmd1 = new MySqlCommand(sql, conn);
            cmd1.Parameters.AddWithValue("@alarmtext", message ?? "");
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd1.ExecuteNonQuery();

            /// Запрашиваем идентификатор вставленной записи
            cmd1.CommandText = "select LAST_INSERT_ID()";
            // LAST_INSERT_ID is tracked per connection, so it runs on the same command and
            // connection right after the insert to get this alarm's uid.
            long alarm_id = Convert.ToInt64(cmd1.ExecuteScalar());

            query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            // The single point row gives the new alarm an event time, which later black-box
            // lookups by eventtime use to find it.
            sql = String.Format(query, ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            cmd1.CommandText = sql;
            cmd1.ExecuteNonQuery();
        }

        /// <summary>
        /// Повторно открывает тревогу, которая была закрыта рано в этом же пакете.
        /// (метод postFilter)
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="Speed"></param>
        /// <param name="ACoordId"></param>
        /// <param name="ZCoordId"></param>
        /// <param name="EvTime"></param>
        /// <param name="pr"></param>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, object ZCoordId, DateTime EvTime, fmPriorityEnum pr, string alarmText,long old_uid)
        {
            // Creates the alarm that takes over the part of a split alarm after EvTime: aend is
            // the later neighbour's coordinate, priority and text come from the old alarm, and
            // zend is copied only if the old alarm had one.
            string query = "";
            // A DBNull zend leaves the column out of the insert, so the new alarm stays open like
            // the old one.
            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{3},{4},{5},{6})";
                query = String.Format(query, fmObjectId, ACoordId, "", (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, ZCoordId);
            }
            else
            {
                query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{3},{4},{5})";
                query = String.Format(query, fmObjectId, ACoordId, "", (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            }
            MySqlCommand cmd1 = new MySqlCommand(query, conn);
            cmd1.Parameters.AddWithValue("@alarmtext", alarmText ?? "");
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd1.ExecuteNonQuery();

            /// Запрашиваем идентификатор вставленной записи
            cmd1.CommandText = "select LAST_INSERT_ID()";
            // Read on the same connection right after the insert, so it returns the uid of the
            // alarm just created.
            long alarm_id = Convert.ToInt64(cmd1.ExecuteScalar());
            ///Меняем айди закрытой тревоги на открытую в последний раз
            cmd1.CommandText = String.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime",ObjectIMEI,alarm_id,old_uid);
            // Rows of old_uid strictly after EvTime move to the new alarm, while the row at EvTime
            // and the ones before it stay where they are; here EvTime goes in as a DateTime
            // parameter rather than as formatted text.
            cmd1.Parameters.AddWithValue("@evtime", EvTime);
            cmd1.ExecuteNonQuery();
        }

        /// <summary>
        /// При добавлении ранней дублирующей тревоги (выше по списку), нужно обновить координату начала
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="CoordId"></param>
        /// <param name="alarm_id"></param>
        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            // Moves the start coordinate aend of alarm_id to CoordId; zend and the point rows are
            // not changed.
            string query = String.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand cmd2 = new MySqlCommand(query, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd2.ExecuteNonQuery();
        }
        #endregion
    }
}
