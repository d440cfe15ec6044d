/*
 * Models a temperature sensor that maps raw readings through a calibration table and turns them
 * into alarm records in MySQL. checkAlarm and getCalibrValue both run readings through a lazily
 * built Akima spline held in the private spline field. checkAlarm then uses the resulting priority
 * to open, continue or close alarms for live packets. Black-box packets are routed to
 * checkBlackBoxAlarm instead, which splices a late reading into the alarm history already stored
 * for the object. saveSensor, loadSensor and updateSensor persist the calibration table, its units
 * and the anti-aliasing flag in fm_termosensor, always after the base-class step succeeds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using System.Data;
using LanviNo;
using System.Globalization;

namespace FM_Library
{
    /// <summary>
    /// Temperature sensor: keeps a calibration table of raw point to calibrated value and keeps the
    /// per-object alarm tables fm_alarms and fm_a{ObjectIMEI} in step with its readings.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Класс-Датчик температуры
    /// </summary>
    public class fmTermoSensor:fmSensor
    {
        /// <summary>
        /// Raw reading (key) to calibrated value; keys are unique, so a second entry for the same
        /// raw point throws on Add.
        /// </summary>
        public Dictionary<double, double> Calibration;
        /// <summary>
        /// Free-text units label, stored and loaded unchanged.
        /// </summary>
        public string CalibrationUnits;
        public Object Smoothing;
        /// <summary>
        /// Stored as tinyint 0/1 in the useantialias column.
        /// </summary>
        public bool UseAntiAliasing=false;

        /// <summary>
        /// Akima spline coefficients filled by createSpline. It stays null while Calibration has
        /// fewer than 5 points, and nothing in this class clears it when Calibration changes later.
        /// </summary>
        private double[] spline = null;

        //конструктор
        public fmTermoSensor()
            : base()
        {
            // Thresholds that checkAlarm asks for a priority and message.
            Priority = new fmPriority();
            Calibration = new Dictionary<double, double>();
            Smoothing = new Object();
            // Marks this instance as a temperature sensor for code that switches on SensorType.
            SensorType = fmSensorTypeEnum.ST_Term;
        }

        /// <summary>
        /// построение сплайна
        /// </summary>
        public bool createSpline()
        {
            // With no table, or fewer than 5 points, the spline is left as it was (null on first
            // use) and callers fall back to the raw value.
            if (Calibration == null)
                return false;

            if (Calibration.Count < 5)
                return false;

            // Points are copied in the dictionary's enumeration order, so x holds keys in
            // insertion order, not sorted order.
            double[] x = new double[Calibration.Count];
            double[] y = new double[Calibration.Count];

            int i = 0;
            foreach (KeyValuePair<double, double> kvp in Calibration)
            {
                x[i] = kvp.Key;
                y[i] = kvp.Value;
                i++;
            }

            // Fills spline through ref; this is the only place in the class that assigns it.
            spline3.buildakimaspline(x, y, x.Length, ref spline);

            return true;
        }

        /// <summary>
        /// Проверка на сообщения о тревоге.
        /// </summary>
        /// <returns></returns>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn,
                double Value, Int64 CoordId, DateTime EvTime, PaketType pak_type,bool power_on)
        {
            // A sensor that depends on external power ignores readings taken with power off. It
            // returns the last priority and changes no state.
            if (ExtPwrDepend)
            {
                if (!power_on)
                {
                    return LastPriority;
                }
            }

            // If anything below throws before a priority is computed, this value (the previous
            // priority) is what gets returned.
            fmPriorityEnum pr = LastPriority;
            message = TextOnAlarm;

            try
            {
                double ClbrValue = Value;

                // Built lazily on first use. With fewer than 5 points createSpline is tried again
                // on every call and Value passes through uncalibrated.
                if (spline == null)
                {
                    createSpline();
                }

                if (spline != null)
                    ClbrValue = spline3.splineinterpolation(ref spline, Value);

                // Priority is judged on the calibrated value; message is overwritten here and
                // later stored as the alarm text by beginAndCloseAlarm.
                pr = Priority.getPriority(ClbrValue, out message);

                if (string.IsNullOrEmpty(message))
                    message = TextOnAlarm;

                // A BlackBox packet goes through the history merge and returns here, leaving
                // WasSend and LastCoordId untouched.
                if (pr != fmPriorityEnum.P_Normal)
                {
                    // Black-box readings may arrive out of time order, so they are merged into
                    // stored history rather than driving the live WasSend state machine.
                    if (pak_type == PaketType.PT_BlackBox)
                    {
                        checkBlackBoxAlarm(ref conn, ClbrValue, CoordId, EvTime, pr);
                        LastPriority = pr;
                        return pr;
                    }

                    //если я не отправлял сообщение и
                    //текущий приоритет ненормальный
                    //то открываем тревогу
                    if (!WasSend)
                    {
                        // First abnormal reading after a quiet period: a new alarm starts.
                        beginAlarm(ref conn, ClbrValue, CoordId, EvTime, pr);
                        LastPriority = pr;
                    }
                    else
                    {
                        // Same abnormal priority as last time continues the open alarm. A change,
                        // e.g. priority 2 then 3, closes the old alarm and starts a new one in
                        // that order.
                        if (LastPriority == pr)
                        {
                            continueAlarm(ref conn, ClbrValue, CoordId, EvTime, pr);
                        }
                        else
                        {
                            closeAlarm(ref conn, ClbrValue, CoordId, EvTime, pr);
                            beginAlarm(ref conn, ClbrValue, CoordId, EvTime, pr);
                        }
                    }
                    WasSend = true;
                    LastCoordId = CoordId;
                }
                else
                {
                    // A return to normal closes an alarm only if one was sent; WasSend itself is
                    // not reset in this method.
                    if (WasSend)
                        closeAlarm(ref conn,ClbrValue, CoordId, EvTime, pr);
                }

                LastPriority = pr;
            }
            catch (Exception ex)
            {
                // Errors are reported, not thrown, so the caller always receives a priority.
                fmServer.OnError(ex);
            }
            return pr;
        }

        /// <summary>
        /// унифицировать показания, чтобы выводить
        /// откалиброванные показания датчика на график
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public double getCalibrValue(double value)
        {
            // Raw value is the fallback result when no spline can be built or interpolation
            // throws.
            double ClbrValue = value;

            // One or two points go through getClbrValue instead of the spline. Zero, three or four
            // points leave the spline null, so the raw value is returned unchanged.
            if (this.Calibration.Count == 1 || this.Calibration.Count == 2)
                return getClbrValue(this.Calibration, value);
            else
            {
                try
                {
                    if (spline == null)
                    {
                        createSpline();
                    }

                    if (spline != null)
                        ClbrValue = spline3.splineinterpolation(ref spline, value);
                }
                catch (Exception ex)
                {
                    fmServer.OnError(ex);
                }

                return ClbrValue;
            }
        }

        #region DataBase Procs
        /// <summary>
        /// сохранить в БД датчик температуры и его параметры
        /// </summary>
        /// <returns></returns>
        public override string saveSensor(ref MySqlConnection conn)
        {
            // Null means success; any other value is the error text shown to the caller.
            string e = null;
            try
            {
                //проверим как там соединение с базой
                try
                {
                    // Probes the connection. If the probe fails, a fresh connection is opened and
                    // handed back through ref, so the caller keeps using the new one.
                    MySqlCommand comm0 = new MySqlCommand("select version()", conn);
                    comm0.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                //сохраним для базового класса
                e = base.saveSensor(ref conn);
                if (e != null)
                {
                    return e;
                }

                MySqlCommand comm = new MySqlCommand("", conn);
                // Creates the table on first save so a new database needs no separate setup.
                comm.CommandText = string.Format("create table if not exists fm_termosensor(uid bigint, calibration text(500), calibrunit varchar(50),useantialias tinyint(1) default '0', index uid_idx(uid)) CHARACTER SET=utf8");
                comm.ExecuteNonQuery();

                // Serialised as "raw_value" pairs joined by ';'. For example {0:0, 25.5:1.2}
                // becomes "0_0;25.5_1.2". The en-US culture forces '.' as the decimal separator
                // whatever the machine locale.
                string Calbr = "";
                int k = 0;
                foreach (KeyValuePair<double, double> kvp in this.Calibration)
                {
                    string calibrationEntry = "";
                    //формат строки калибровок такой:"Point_Value", остальные надо разделять ";"
                    string pnt = kvp.Key.ToString("###.########", new CultureInfo("en-US"));
                    if(pnt=="")pnt="0";
                    string vlu = kvp.Value.ToString("###.########", new CultureInfo("en-US"));
                    if(vlu=="")vlu="0";

                    if (k == 0) calibrationEntry = String.Format("{0}_{1}", pnt,vlu);
                    else calibrationEntry = String.Format(";{0}_{1}", pnt, vlu);

                    Calbr += calibrationEntry;
                    k++;
                }

                int use_antialias = 0;
                if (UseAntiAliasing) use_antialias = 1;

                // This is a plain insert, so saving the same Uid twice leaves two rows; loadSensor
                // reads only the first one returned.
                comm.CommandText = string.Format("insert into fm_termosensor(uid,calibration,calibrunit,useantialias) values({0},@calibration,@calibrunit,{1})", this.Uid, use_antialias);
                comm.Parameters.AddWithValue("@calibration", Calbr);
                comm.Parameters.AddWithValue("@calibrunit", this.CalibrationUnits);
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                e = ex.Message;
            }

            return e;
        }

        /// <summary>
        /// загрузить из БД датчик температуры и его параметры
        /// </summary>
        /// <returns></returns>
        public override string loadSensor(ref MySqlConnection conn)
        {
            string e = null;
            try
            {
                //загрузим базовый класс
                e = base.loadSensor(ref conn);
                if (e != null)
                {
                    return e;
                }

                string query = string.Format("select * from fm_termosensor where uid={0}", this.Uid);
                MySqlDataAdapter da = new MySqlDataAdapter(query, conn);
                DataTable rtbl = new DataTable();
                da.Fill(rtbl);
                // A sensor with a base row but no fm_termosensor row counts as a load failure.
                if (rtbl.Rows.Count == 0)
                    return "Ошибка при загрузке датчика температуры";

                string calbr = rtbl.Rows[0]["calibration"].ToString();
                if (!string.IsNullOrEmpty(calbr))
                {
                    // Reverses the saveSensor format. ".5_1.2" splits into ".5" and "1.2" and
                    // parses to 0.5 and 1.2. An entry without '_' makes pnt[1] throw, and the
                    // outer catch turns that into the returned message.
                    string[] spl = calbr.Split(';');
                    foreach (string s in spl)
                    {
                        string[] pnt = s.Split('_');
                        if (pnt[0] == "") pnt[0] = "0";
                        if (pnt[1] == "") pnt[1] = "0";

                        // Commas are turned into dots before invariant parsing, so comma-decimal
                        // text also loads. Add appends to the existing table, so loading into an
                        // instance that already holds the same key throws.
                        this.Calibration.Add(double.Parse(pnt[0].Replace(',', '.'), CultureInfo.InvariantCulture), double.Parse(pnt[1].Replace(',', '.'), CultureInfo.InvariantCulture));
                    }
                }

                this.CalibrationUnits = rtbl.Rows[0]["calibrunit"].ToString();

                try
                {
                    // A NULL or unconvertible column is ignored, leaving UseAntiAliasing at its
                    // current value.
                    UseAntiAliasing = Convert.ToBoolean(rtbl.Rows[0]["useantialias"]);
                }
                catch { }
                
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                e = ex.Message;
            }
            return e;
        }

        /// <summary>
        /// обновить в БД датчик температуры и его параметры
        /// </summary>
        /// <returns></returns>
        public override string updateSensor(ref MySqlConnection conn)
        {
            // The base update runs outside the try below, so anything it throws reaches the caller
            // instead of being turned into a message.
            string e = base.updateSensor(ref conn);
            if (e != null)
            {
                return e;
            }

            try
            {
                // Same "raw_value;raw_value" format as saveSensor, but zero is left as an empty
                // string, e.g. "_1.2". loadSensor reads an empty part as 0, so the value still
                // round-trips.
                string Calbr = "";
                int k = 0;
                foreach (KeyValuePair<double, double> kvp in this.Calibration)
                {
                    string calibrationEntry = "";
                    //формат строки калибровок такой:"Point_Value", остальные надо разделять ";"
                    if (k == 0) calibrationEntry = String.Format("{0}_{1}", kvp.Key.ToString("###.########", new CultureInfo("en-US")), kvp.Value.ToString("###.########", new CultureInfo("en-US")));
                    else calibrationEntry = String.Format(";{0}_{1}", kvp.Key.ToString("###.########", new CultureInfo("en-US")), kvp.Value.ToString("###.########", new CultureInfo("en-US")));

                    Calbr += calibrationEntry;
                    k++;
                }

                int use_antialias = 0;
                if (UseAntiAliasing) use_antialias = 1;
                
                // Updates only an existing row; if no row has this uid, nothing is written and no
                // error is returned.
                string q = string.Format("update fm_termosensor set calibration=@calibration,calibrunit=@calibrunit,useantialias={1} where uid={0}", Uid, use_antialias);
                MySqlCommand comm = new MySqlCommand(q, conn);
                comm.Parameters.AddWithValue("@calibration", Calbr);
                comm.Parameters.AddWithValue("@calibrunit", CalibrationUnits);
                comm.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                e = ex.Message;
            }
            return e;
        }

        //проверить датчик температуры внутри черного ящика
        private void checkBlackBoxAlarm(ref MySqlConnection conn,
                                    double Speed, Int64 CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // Merges a stored reading that arrives late with the alarm rows of this sensor around
            // its time. Speed holds the calibrated value. All errors are reported through
            // fmServer.OnError.
            MySqlCommand comm = new MySqlCommand("", conn);
            MySqlDataAdapter da = new MySqlDataAdapter("", conn);

            try
            {
                #region sql curr datatable
                // First alarm point of this sensor strictly after the reading (the "next"
                // neighbour).
                da.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                DataTable cur_dt = new DataTable();
                da.Fill(cur_dt);
                #endregion

                #region sql last datatable
                // Last alarm point of this sensor at or before the reading, looking back at most
                // 14 days (the "previous" neighbour).
                da.SelectCommand.CommandText = string.Format("select * from fm_a{0} where eventtime<='{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId, EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                DataTable prev_dt = new DataTable();
                da.Fill(prev_dt);
                #endregion

                #region если есть текущая запись и предыдущая запись и они идентичны
                // Both neighbours exist, so the reading sits between two stored alarm points.
                if (cur_dt.Rows.Count > 0 && prev_dt.Rows.Count > 0)
                {
                    // If an alarmid is not numeric, or fm_alarms has no row for it, parsing or
                    // Rows[0] throws and the whole merge stops at the catch.
                    long last_alarm = long.Parse(prev_dt.Rows[0]["alarmid"].ToString());
                    long cur_alarm=long.Parse(cur_dt.Rows[0]["alarmid"].ToString());

                    //если тревоги одинаковые
                    if (last_alarm == cur_alarm)
                    {
                        //если приоритет тот же - продолжаем, иначе открываем новую и закрываем старую
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", last_alarm);
                        DataTable al = new DataTable();
                        da.Fill(al);

                        // Reading lies inside one alarm with the same priority, so it is just
                        // added as another point of that alarm.
                        if ((int)pr == int.Parse(al.Rows[0]["priority"].ToString()))
                        {
                            //если тревога сохраняется - продолжаем ее
                            continueAlarm(ref conn, CoordId, EvTime, pr, last_alarm);
                        }
                        else
                        {
                            //закрываем старую и начинаем новую
                            //определяем координаты закрытия для последней тревоги
                            closeAlarm(ref conn, long.Parse(prev_dt.Rows[0]["coordid"].ToString()), last_alarm);

                            // Split case, for example: points of alarm 7 (priority 2) at 10:00 and
                            // 10:10 and a 10:05 reading at priority 3. Alarm 7 is closed at its
                            // 10:00 coordinate, a one-point alarm is created for 10:05, and a copy
                            // of alarm 7 is reopened from the 10:10 coordinate.
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);

                            //заново открывавем прежнюю тревогу уже с новой начальной координатой
                            reopenAlarm(ref conn, Speed, long.Parse(cur_dt.Rows[0]["coordid"].ToString()), al.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(al.Rows[0]["priority"].ToString()), al.Rows[0]["alarmtext"].ToString(),cur_alarm);
                        }
                    }
                    else
                    {
                        // The neighbours belong to different alarms. The reading may join the
                        // earlier one, the later one, both, or neither.
                        bool joinedPrevious = false;
                        bool joinedNext = false;

                        #region неидентичны: смотрим идентифицируются ли
                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", last_alarm);
                        DataTable last_al = new DataTable();
                        da.Fill(last_al);

                        da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", cur_alarm);
                        DataTable cur_al = new DataTable();
                        da.Fill(cur_al);

                        //если приоритет последней тревоги совпадает и данных между ними нет
                        if ((int)pr == int.Parse(last_al.Rows[0]["priority"].ToString()))
                        {
                            // Counts every row of fm_t{ObjectIMEI} strictly between the previous
                            // point and the reading, without filtering by sensor; any row in that
                            // gap blocks the join.
                            comm.CommandText = string.Format("select count(*) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(prev_dt.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                            Object obj = comm.ExecuteScalar();
                            // A null or empty count is treated as zero, which allows the join.
                            if (obj != null && !string.IsNullOrEmpty(obj.ToString()) && int.Parse(obj.ToString()) != 0)
                            { joinedPrevious = false; }
                            else
                            {
                                //то переоткрываем всю отцуда
                                //строим тревогу и закрываем
                                continueAlarm(ref conn, CoordId, EvTime, pr, last_alarm);

                                long last_coord = 0;
                                // The end is moved to this reading only when the previous alarm
                                // already has a non-zero numeric zend. A NULL zend gives "" and
                                // fails TryParse, so an open alarm stays open.
                                if (last_al.Rows[0]["zend"] != null && long.TryParse(last_al.Rows[0]["zend"].ToString(), out last_coord))
                                {
                                    if (last_coord != 0) closeAlarm(ref conn, CoordId, last_alarm);
                                }
                                joinedPrevious = true;
                            }
                        }

                        // Checked independently of the previous alarm, so a reading matching both
                        // neighbours is added to both alarms.
                        if ((int)pr == int.Parse(cur_al.Rows[0]["priority"].ToString()))
                        {
                            comm.CommandText = string.Format("select count(*) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(cur_dt.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            Object obj = comm.ExecuteScalar();
                            if (obj != null && !string.IsNullOrEmpty(obj.ToString()) && int.Parse(obj.ToString()) != 0)
                            { joinedNext = false; }
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, cur_alarm);
                                // Joining the later alarm moves its start (aend) back to this
                                // reading's coordinate.
                                updateBeginAlarm(ref conn, CoordId, cur_alarm);
                                joinedNext = true;
                            }
                        }

                        //если не сметчено с начала, смечиваем тот что получили и закрываем тревогу
                        if (!joinedPrevious && !joinedNext)
                        {
                            // Neither neighbour could absorb the reading, so it becomes its own
                            // one-point alarm.
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        }

                        #endregion
                    }
                }

                #endregion
                #region если нет текущей записи и есть предыдущая запись, значит там в истории тревоги
                else if (cur_dt.Rows.Count == 0 && prev_dt.Rows.Count > 0)
                {
                    //если приоритет тот же - продолжаем, иначе открываем новую и закрываем
                    bool joinedPrevious = false;
                    // Only an earlier point exists: the reading is either appended to that alarm
                    // or becomes a standalone alarm.
                    long last_alarm = long.Parse(prev_dt.Rows[0]["alarmid"].ToString());
                    da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", last_alarm);
                    DataTable al = new DataTable();
                    da.Fill(al);

                    if ((int)pr == int.Parse(al.Rows[0]["priority"].ToString()))
                    {
                        comm.CommandText = string.Format("select count(*) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(prev_dt.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                        Object obj = comm.ExecuteScalar();
                        if (obj != null && !string.IsNullOrEmpty(obj.ToString()) && int.Parse(obj.ToString()) != 0)
                        { joinedPrevious = false; }
                        else
                        {
                            //если тревога сохраняется - продолжаем ее
                            continueAlarm(ref conn, CoordId, EvTime, pr, last_alarm);
                            long last_coord = 0;
                            if (al.Rows[0]["zend"] != null && long.TryParse(al.Rows[0]["zend"].ToString(), out last_coord))
                            {
                                if (last_coord != 0) closeAlarm(ref conn, CoordId, last_alarm);
                            }
                            joinedPrevious = true;
                        }
                    }

                    if (!joinedPrevious)
                    {
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                #endregion
                #region если есть текущая запись и нет предыдущей записи, значит там ничего нету, просто обновляем тревогу
                else if (cur_dt.Rows.Count > 0 && prev_dt.Rows.Count == 0)
                {
                    // Only a later point exists: the reading either becomes the new start of that
                    // alarm or stands alone.
                    bool joinedNext = false;
                    //если приоритет тот же - продолжаем, иначе открываем новую и закрываем
                    long last_alarm=long.Parse(cur_dt.Rows[0]["alarmid"].ToString());
                   
                    da.SelectCommand.CommandText = string.Format("select * from fm_alarms where uid={0}", last_alarm);
                    DataTable al = new DataTable();
                    da.Fill(al);

                    if ((int)pr == int.Parse(al.Rows[0]["priority"].ToString()))
                    {
                        comm.CommandText = string.Format("select count(*) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(cur_dt.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        Object obj = comm.ExecuteScalar();
                        if (obj != null && !string.IsNullOrEmpty(obj.ToString()) && int.Parse(obj.ToString()) != 0)
                        { joinedNext = false; }
                        else
                        {
                            //если тревога сохраняется - продолжаем ее
                            continueAlarm(ref conn, CoordId, EvTime, pr, last_alarm);
                            updateBeginAlarm(ref conn, CoordId, last_alarm);
                            joinedNext = true;
                        }
                    }

                    if (!joinedNext)
                    {
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                }
                #endregion
                #region иначе открываем и закрываем
                else if (cur_dt.Rows.Count == 0 && prev_dt.Rows.Count == 0)
                {
                    // No stored points within range on either side.
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
                #endregion
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                comm = null;
                da = null;
            }
        }

        /// <summary>
        /// Adds one point row linking a reading's coordinate and time to an existing alarm id.
        /// </summary>
        private void continueAlarm(ref MySqlConnection conn, Int64 CoordId, DateTime EvTime, fmPriorityEnum pr, Int64 alarm_id)
        {
            // Object table name and ids are formatted into the SQL; the time uses
            // fmServer.DateTimeFormat like the lookups in checkBlackBoxAlarm.
            String query = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            String q = String.Format(query, ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            MySqlCommand comm = new MySqlCommand(q, conn);
            if (conn.State == ConnectionState.Closed) conn.Open();
            comm.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets the alarm's end coordinate (zend), which marks it closed.
        /// </summary>
        private void closeAlarm(ref MySqlConnection conn, Int64 CoordId, Int64 alarm_id)
        {
            String query = @"update fm_alarms set zend={0} where uid={1}";
            String q = String.Format(query, CoordId, alarm_id);
            MySqlCommand comm = new MySqlCommand(q, conn);
            if (conn.State == ConnectionState.Closed) conn.Open();
            comm.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates an alarm whose start (aend) and end (zend) are both CoordId, then adds its
        /// single point row.
        /// </summary>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, Int64 CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            String query = @"insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
            String q = String.Format(query, fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, CoordId);

            MySqlCommand comm = new MySqlCommand(q, conn);
            // Text comes from the message field that checkAlarm set just before calling
            // checkBlackBoxAlarm.
            comm.Parameters.AddWithValue("@alarmtext", message);
            if (conn.State == ConnectionState.Closed) conn.Open();
            comm.ExecuteNonQuery();

            //получим последний uid в таблице fm_alarm
            comm.Parameters.Clear();
            // LAST_INSERT_ID is per connection, so reading it on the same command and connection
            // returns the uid of the insert above.
            comm.CommandText = "select LAST_INSERT_ID()";
            Int64 Alarm_ID = Convert.ToInt64(comm.ExecuteScalar());

            String query2 = "insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})";
            String q2 = String.Format(query2, ObjectIMEI, Alarm_ID, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            comm.CommandText = q2;
            comm.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts a copy of an existing alarm with a new start coordinate, then moves the old
        /// alarm's later points onto the copy.
        /// </summary>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, Int64 ACoordId, Object ZCoordId, DateTime EvTime, fmPriorityEnum pr, string alarmText,long old_uid)
        {
            string q="";
            // With no stored end (NULL or DBNull), the copy is inserted without zend and so stays
            // open, like the original.
            if (ZCoordId != null && ZCoordId != DBNull.Value)
            {
                string query = @"insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})";
                q = string.Format(query, fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, ZCoordId);
            }
            else
            {
                string query = @"insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})";
                q = string.Format(query, fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            }

            MySqlCommand comm = new MySqlCommand(q, conn);
            comm.Parameters.AddWithValue("@alarmtext", alarmText);
            if (conn.State == ConnectionState.Closed) conn.Open();
            comm.ExecuteNonQuery();

            //получим последний uid в таблице fm_alarm
            comm.Parameters.Clear();
            comm.CommandText = "select LAST_INSERT_ID()";
            Int64 Alarm_ID = Convert.ToInt64(comm.ExecuteScalar());

            // Rows of the old alarm after EvTime get the id of the new alarm.
            comm.CommandText = string.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime",ObjectIMEI,Alarm_ID,old_uid);
            // Only points strictly after EvTime move. The point at EvTime itself was just written
            // under the one-point alarm by beginAndCloseAlarm.
            comm.Parameters.AddWithValue("@evtime", EvTime);
            comm.ExecuteNonQuery();
        }

        /// <summary>
        /// Moves an alarm's start coordinate (aend), used when a late reading becomes the first
        /// point of a later alarm.
        /// </summary>
        private void updateBeginAlarm(ref MySqlConnection conn, Int64 CoordId, Int64 alarm_id)
        {
            String query = @"update fm_alarms set aend={0} where uid={1}";
            String q = String.Format(query, CoordId, alarm_id);
            MySqlCommand comm = new MySqlCommand(q, conn);
            if (conn.State == ConnectionState.Closed) conn.Open();
            comm.ExecuteNonQuery();
        }

        #endregion
    }
}
