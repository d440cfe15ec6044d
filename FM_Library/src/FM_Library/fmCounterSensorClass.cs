/*
 * Models a counter sensor: it turns raw readings into calibrated values through a lazily built
 * Akima spline, grades them with Priority, and records alarms in MySQL. checkAlarm is the
 * per-reading entry point. It converts and grades the value, then either follows the live
 * begin/continue/close path, which relies on the shared WasSend, LastPriority and LastCoordId
 * state, or, for any other packet type, hands off to checkBlackBoxAlarm. That method fits the late
 * reading into alarms already stored around its timestamp. saveSensor, loadSensor and updateSensor
 * write the base sensor row first and then the counter row in fm_countersensor, keyed by Uid, with
 * the calibration stored as text. The spline caches are built on first use and nothing in this
 * class resets them, so editing Calibration afterwards does not change later conversions on the
 * same instance.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;
using LanviNo;
using System.Globalization;

namespace FM_Library
{
    /// <summary>
    /// Counter sensor on top of fmSensor. Its realSensorType, calibration and sub-counter settings
    /// live in a separate table row that shares the base sensor's Uid.
    /// </summary>
    [Serializable]
    public class fmCounterSensorClass : fmSensor
    {
        /// <summary>
        /// Raw-to-calibrated pairs. getCalibrValue sends one or two pairs to getClbrValue; in every
        /// other case only the first pair enumerated shapes the spline. The pairs are persisted as
        /// "key_value" entries joined by ';'.
        /// </summary>
        public Dictionary<double, double> Calibration;
        /// <summary>
        /// Written through a SQL parameter; null is saved as an empty string.
        /// </summary>
        public string CalibrationUnits;
        /// <summary>
        /// Saved to begin_value by both saveSensor and updateSensor.
        /// </summary>
        public Int64 beginValue;
        public object Smoothing;
        /// <summary>
        /// Kept apart from the base SensorType, which the constructor fixes to ST_Counter. It is
        /// stored as a tinyint, and when it reads back as ST_Fuel, loadSensor also restores useSub
        /// and subCounter.
        /// </summary>
        public fmSensorTypeEnum realSensorType = fmSensorTypeEnum.ST_Counter;
        public Boolean skipCounter = false;

        /// <summary>
        /// Saved as 0 or 1 in the usesub column.
        /// </summary>
        public Boolean useSub = false;
        public int subCounter = 0;

        /// <summary>
        /// Starts with an empty calibration and a fresh Priority, and sets the base SensorType to
        /// ST_Counter; realSensorType keeps its own initializer.
        /// </summary>
        public fmCounterSensorClass()
        {
            Priority = new fmPriority();
            Calibration = new Dictionary<double, double>();
            Smoothing = new object();
            SensorType = fmSensorTypeEnum.ST_Counter;
        }

        /// <summary>
        /// Coefficient arrays filled by spline3.buildakimaspline through ref. Null means not built
        /// yet. They stay null while Calibration is empty, and then the conversions pass values
        /// through unchanged.
        /// </summary>
        double[] spline = null;
        double[] invertedSpline = null;
        /// <summary>
        /// Builds the forward spline from the first calibration pair only. For a first pair (k, v)
        /// the knots are (k,v), (2k,2v), (3k,3v), (4k,4v), (5k,5v), all on the line through the
        /// origin with slope v/k. With (10, 2) the knots 10..50 map to 2..10, so a reading of 25
        /// interpolates to 5. A first key of 0 makes all five abscissas equal. Returns false and
        /// leaves spline null when Calibration is null or empty.
        /// </summary>
        public Boolean createSpline()
        {
            // получаем высоты
            // первая высота - для интерполяции вначале
            // последние две - на интерполяцию вне калибровки
            if (Calibration == null || Calibration.Count < 1) return false;
            double[] h = new double[5];
            double[] f = new double[5];
            KeyValuePair<double, double> first = new KeyValuePair<double, double>();
            // Dictionary enumeration order decides which pair counts as first; the loop stops
            // after one item.
            foreach (KeyValuePair<double, double> p in Calibration)
            {
                first = p;
                break;
            }
            h[0] = first.Key;
            f[0] = first.Value;
            // i runs from 2 to 5, so slots 1..4 receive the 2x..5x multiples of the first pair.
            for (int i = 2; i <= 5; i++)
            {
                h[i - 1] = h[0] * i;
                f[i - 1] = f[0] * i;
            }
            spline3.buildakimaspline(h, f, h.Length, ref spline);
            return true;
        }

        /// <summary>
        /// Uses the same five knots as createSpline with the axes swapped, so invertedSpline maps a
        /// calibrated value back to a raw one. With a first pair (10, 2), the value 5 maps back to
        /// 25.
        /// </summary>
        private Boolean createInvertSpline()
        {
            // получаем высоты
            // первая высота - для интерполяции вначале
            // последние две - на интерполяцию вне калибровки
            if (Calibration == null || Calibration.Count < 1) return false;
            double[] h = new double[5];
            double[] f = new double[5];
            KeyValuePair<double, double> first = new KeyValuePair<double, double>();
            foreach (KeyValuePair<double, double> p in Calibration)
            {
                first = p;
                break;
            }
            h[0] = first.Key;
            f[0] = first.Value;
            for (int i = 2; i <= 5; i++)
            {
                h[i - 1] = h[0] * i;
                f[i - 1] = f[0] * i;
            }
            spline3.buildakimaspline(f, h, h.Length, ref invertedSpline);
            return true;
        }

        /// <summary>
        /// Grades one reading, records alarm state for it and returns the priority found. When
        /// ExtPwrDepend is set and power is off, it only resets LastPriority to Normal and returns,
        /// so no alarm is begun or closed for that reading. Errors inside the try are passed to
        /// fmServer.OnError, and pr is returned as it stood at that moment.
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, PaketType pak_type, bool power_on)
        {
            if (ExtPwrDepend)
            {
                /// если ТС выключено, выходим
                if (!power_on)
                {
                    LastPriority = fmPriorityEnum.P_Normal;
                    return fmPriorityEnum.P_Normal;
                }
            }

            // This first grading uses the raw value. Both pr and message are replaced after
            // conversion, so this result is returned only if the try block throws before the
            // converted value is graded.
            fmPriorityEnum pr = Priority.getPriority(Value, out message);

            if (message == "")
                message = TextOnAlarm;

            try
            {
                // смотрим тип информационного пакета
                // если это счетчик из черного ящика, то тревогу шлем сразу
                double Speed = Value;
                // Unlike getCalibrValue, one or two pairs also go through the spline here, not
                // getClbrValue. With no pairs, spline stays null and the raw value is graded as
                // is.
                if (spline == null)
                {
                    createSpline();
                }
                if (spline != null)
                    Speed = spline3.splineinterpolation(ref spline, Value);

                // message is overwritten again here, so the alarm text used later by
                // beginAndCloseAlarm comes from grading the converted value.
                pr = Priority.getPriority(Speed, out message);

                if (message == "")
                    message = TextOnAlarm;

                if (pr != fmPriorityEnum.P_Normal)
                {
                    // Any packet type other than PT_current is merged into stored history by time
                    // and returns at once. LastPriority, LastCoordId and WasSend are left as the
                    // live stream set them.
                    if (pak_type != PaketType.PT_current)
                    {
                        checkBlackBoxAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        return pr;
                    }
                    // иначе действуем по обычной технологии
                    else
                    {
                        // The first abnormal live reading starts an alarm; WasSend is not assigned
                        // in this branch.
                        if (!WasSend)
                        {
                            //закрываем начало
                            beginAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            LastPriority = pr;
                        }
                        else
                        {
                            // A reading with the same priority as the last live one extends the
                            // open alarm; a change of priority closes that alarm and begins a new
                            // one with the new priority.
                            if (LastPriority == pr)
                            {
                                // если совпадает предыдущее значение и текущее, переходим к продолжению
                                continueAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            }
                            else
                            {
                                // закрываем предыдущее
                                closeAlarm(ref conn, Speed, CoordId, EvTime, pr);
                                // и создаем новое
                                beginAlarm(ref conn, Speed, CoordId, EvTime, pr);
                            }
                            WasSend = true;
                        }
                        // Only live abnormal readings update LastCoordId.
                        LastCoordId = CoordId;
                    }
                }
                else
                {
                    // A live Normal reading closes an alarm only if one was sent. Normal readings
                    // with nothing open, or from the stored log, do nothing.
                    if (WasSend && pak_type == PaketType.PT_current)
                    {
                        // нормализация происходит только при сообщениях данного типа
                        closeAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }
                    // Иначе никаких действий не происходит
                }
                // LastPriority follows only live readings. Non-current Normal readings reach this
                // point but leave it unchanged.
                if (pak_type == PaketType.PT_current)
                    LastPriority = pr;
                // конец обычной технологии
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            return pr;
        }

        /// <summary>
        /// Converts a raw reading to calibrated units. One or two pairs go to getClbrValue
        /// directly. Zero or three or more pairs go through the cached spline, and with zero pairs,
        /// or if interpolation throws, the input comes back unchanged. A null Calibration throws at
        /// the Count check, which sits outside the try.
        /// </summary>
        public double getCalibrValue(double value)
        {
            double val = value;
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
                    if (spline != null)
                        val = spline3.splineinterpolation(ref spline, value);
                }
                catch (Exception ex)
                {
                    fmServer.OnError(ex);
                }
                return val;
            }
        }

        /// <summary>
        /// The reverse of getCalibrValue, through invertedSpline whatever the number of pairs. It
        /// returns the input unchanged when Calibration is empty or when interpolation throws.
        /// </summary>
        public double getInvertedCalibrValue(double value)
        {
            double val = value;
            try
            {
                if (invertedSpline == null)
                {
                    createInvertSpline();
                }
                if (invertedSpline != null)
                    val = spline3.splineinterpolation(ref invertedSpline, value);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            return val;
        }

        #region Запись Считывание в базу данных
        /// <summary>
        /// Запись датчика в базу данных
        /// </summary>
        /// <returns>Сообщение об ошибке</returns>
        public override string saveSensor(ref MySqlConnection conn)
        {
            // Returns null on success or the error text. conn is passed by ref because a dead
            // connection is replaced with a newly opened one, and the caller receives it. Each
            // call inserts a row into fm_countersensor, creating the table first if it does not
            // exist.
            string ErrorMessage = null;
            try
            {
                MySqlCommand CmdSelect;
                // select version() serves as a cheap probe. Any failure, not only a closed link,
                // leads to a fresh connection from fmServer.getConnectionString().
                try
                {
                    CmdSelect = new MySqlCommand("select version()", conn);
                    CmdSelect.ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }

                // вначале запишем информацию в таблицу общих датчиков 
                ErrorMessage = base.saveSensor(ref conn);
                // If the base save fails, the method stops here, so no counter row is written
                // without the shared sensor row.
                if (ErrorMessage != null)
                    return ErrorMessage;

                // теперь запишем специфическую информацию по данному датчику 
                MySqlCommand Cmd = new MySqlCommand("", conn);

                // создаем таблицу, если ее не существует
                Cmd.CommandText =
                    string.Format(
                    "create table if not exists fm_countersensor" +
                    "(uid bigint, " +
                    "calibration text(500), " +
                    "calibrunit varchar(50), " +
                    "begin_value bigint, " +
                    "realsensortype tinyint, " +
                    "usesub tinyint(1), " +
                    "sub_counter tinyint(4), " +
                    "index uid_idx(uid)) CHARACTER SET=utf8");
                Cmd.ExecuteNonQuery();

                // формируем строчку калибровки
                string cstr = "";
                // The en-US culture fixes the dot as decimal separator, and "###.########" keeps
                // up to eight decimals with no leading zero: {0: 0, 0.5: 12.25} becomes
                // "0_0;.5_12.25". Zero formats as an empty string, which is replaced with "0".
                int j = 0;
                foreach (KeyValuePair<double, double> k in Calibration)
                {
                    string a = "";
                    string skey = k.Key.ToString("###.########", new CultureInfo("en-US"));
                    if (skey == "")
                        skey = "0";
                    string sval = k.Value.ToString("###.########", new CultureInfo("en-US"));
                    if (sval == "")
                        sval = "0";
                    if (j == 0)
                        a = string.Format("{0}_{1}", skey, sval);
                    else
                        a = string.Format(";{0}_{1}", skey, sval);
                    cstr += a;
                    j++;
                }

                int usesubint = 0;
                if (useSub)
                    usesubint = 1;
                // записываем специфическую информацию
                Cmd.CommandText =
                    string.Format("insert into fm_countersensor(uid,calibration,calibrunit,begin_value,realsensortype,usesub,sub_counter)" +
                                                        " values({0},'{1}',@calibrunit,{2},{3},{4},{5})", Uid, cstr, beginValue,
                                                                            (int)realSensorType, usesubint, subCounter);
                // Only the unit goes in as a parameter. The calibration text and the numbers are
                // spliced into the SQL string, and the enum is stored as its integer value.
                Cmd.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                Cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ErrorMessage = ex.Message;
            }

            return ErrorMessage;
        }

        /// <summary>
        /// Загрузка датчка из базы данных
        /// </summary>
        /// <returns>Сообщение об ошибке</returns>
        public override string loadSensor(ref MySqlConnection conn)
        {
            // Fills this instance from the base table and then from the fm_countersensor row for
            // Uid, returning null or an error text. Pairs are added to the existing Calibration,
            // so if the instance already holds one of the keys, or the text repeats a key, Add
            // throws. The catch then returns the error and the remaining fields stay unloaded.
            string ErrorMessage = null;

            try
            {
                // загружаем общую информацию
                ErrorMessage = base.loadSensor(ref conn);
                if (ErrorMessage != null)
                    return ErrorMessage;

                // загружаем остальную информацию
                string Sql = string.Format("select * from fm_countersensor where uid={0}", Uid);
                MySqlDataAdapter Adapter =
                    new MySqlDataAdapter(Sql, conn);
                DataTable Table = new DataTable();
                Adapter.Fill(Table);

                if (Table.Rows.Count == 0)
                    return "Ошибка при загрузке счетчика";

                // парсим строку калибровки
                string cstr = Table.Rows[0]["calibration"].ToString();
                // Stored text "0_0;.5_12.25" splits into "0_0" and ".5_12.25"; an empty half on
                // either side of '_' is read as "0".
                if (!String.IsNullOrEmpty(cstr))
                {
                    string[] parts = cstr.Split(';');
                    for (int i = 0; i < parts.Length; i++)
                    {
                        string[] kval = parts[i].Split('_');
                        if (kval[0] == "")
                            kval[0] = "0";
                        if (kval[1] == "")
                            kval[1] = "0";
                        // Dots become commas before Double.Parse with the current culture, so ".5"
                        // turns into ",5". This matches the saved text only where the current
                        // culture uses a comma as decimal separator. A part without '_' makes
                        // kval[1] throw, which the catch reports.
                        Calibration.Add(Double.Parse(kval[0].Replace('.', ',')), Double.Parse(kval[1].Replace('.', ',')));
                    }
                }

                CalibrationUnits = Table.Rows[0]["calibrunit"].ToString();

                // TryParse writes 0 into res when it fails, so an unreadable or NULL column takes
                // the else branch and becomes ST_Counter.
                int res = 12; // дефолтное значение
                if (int.TryParse(Table.Rows[0]["realsensortype"].ToString(), out res))
                    realSensorType = (fmSensorTypeEnum)res;
                else
                    realSensorType = fmSensorTypeEnum.ST_Counter;

                // The sub-counter settings are read back only for fuel sensors; other types keep
                // whatever useSub and subCounter already hold.
                if (realSensorType == fmSensorTypeEnum.ST_Fuel)
                {
                    if (Table.Rows[0]["sub_counter"] != null)
                    {
                        // A NULL column reads as an empty string, and the failed TryParse sets
                        // subCounter to 0.
                        int.TryParse(Table.Rows[0]["sub_counter"].ToString(), out subCounter);
                    }

                    if (Table.Rows[0]["usesub"] != null && !(Table.Rows[0]["usesub"] is System.DBNull))
                    {
                        // Convert.ToBoolean turns the stored 0 or 1 into false or true; any
                        // non-zero number reads as true.
                        useSub = Convert.ToBoolean(Table.Rows[0]["usesub"]);
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ErrorMessage = ex.Message;
            }

            return ErrorMessage;
        }

        /// <summary>
        /// Обновляет данные по датчику в базе данных
        /// </summary>
        /// <returns>Сообщение об ошибке</returns>
        public override string updateSensor(ref MySqlConnection conn)
        {
            // Updates the base row, then rewrites the fm_countersensor row for Uid, returning null
            // or an error text. Unlike the save and load methods, an exception thrown by
            // base.updateSensor is not caught here and reaches the caller.
            string ErrorMessage = null;
            // вначале осуществляем корректировку в таблице общих датчиков 
            ErrorMessage = base.updateSensor(ref conn);
            if (ErrorMessage != null)
                return ErrorMessage;

            // теперь скорректируем специфическую информацию по данному датчику 
            try
            {
                // формируем строчку калибровки
                string cstr = "";
                int j = 0;
                // Uses the same "key_value;..." format as saveSensor, but a zero key or value
                // stays an empty string, as in "_3". loadSensor reads an empty half back as 0, so
                // both forms load the same.
                foreach (KeyValuePair<double, double> k in Calibration)
                {
                    string a = "";
                    if (j == 0)
                        a = string.Format("{0}_{1}", k.Key.ToString("###.########", new CultureInfo("en-US")), k.Value.ToString("###.########", new CultureInfo("en-US")));
                    else
                        a = string.Format(";{0}_{1}", k.Key.ToString("###.########", new CultureInfo("en-US")), k.Value.ToString("###.########", new CultureInfo("en-US")));
                    cstr += a;
                    j++;
                }

                int usesubint = 0;
                if (useSub)
                    usesubint = 1;

                // This is an update only. If no row exists for Uid, nothing is written and no
                // error is returned.
                string Sql = String.Format("update fm_countersensor set calibration='{1}',calibrunit=@calibrunit, begin_value={2}, realsensortype={3}, usesub={4},sub_counter={5} where uid={0}", Uid, cstr, beginValue, (int)realSensorType, usesubint, subCounter);

                MySqlCommand Cmd = new MySqlCommand(Sql, conn);
                Cmd.Parameters.AddWithValue("@calibrunit", CalibrationUnits ?? "");
                Cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ErrorMessage = e.Message;
            }
            return ErrorMessage;
        }
        #endregion

        #region Обработка тревог
        /// <summary>
        /// Обработка тревоги для нового пакета из черного ящика
        /// </summary>
        /// <param name="Speed"></param>
        /// <param name="CoordId"></param>
        /// <param name="EvTime"></param>
        /// <param name="pr"></param>
        private void checkBlackBoxAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // Fits one abnormal, non-live reading at EvTime into the alarms already linked in
            // fm_a{ObjectIMEI}. It finds this sensor's nearest link after EvTime and its nearest
            // link before it, then branches on which of them exist. The reading either joins a
            // neighbouring alarm of the same priority, splits an enclosing alarm of another
            // priority, or becomes a one-point alarm. Errors go to fmServer.OnError. Writes made
            // before a failure remain, since none of these steps run in a transaction.
            MySqlCommand Cmd = new MySqlCommand("", conn);
            MySqlDataAdapter adapter = new MySqlDataAdapter("", conn);
            try
            {
                // вначале определим время начала следующей тревоги
                // селектим данные из фм_А
                adapter.SelectCommand.CommandText =
                    string.Format("select * from fm_a{0} where eventtime>'{1}' and sensorid={2} order by eventtime asc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
                DataTable nowTable = new DataTable();
                adapter.Fill(nowTable);

                // и определим текущую тревогу
                adapter.SelectCommand.CommandText =
                    string.Format("select * from fm_a{0} where eventtime<'{1}' and eventtime>'{3}' and sensorid={2} order by eventtime desc limit 1", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), SensorId, EvTime.AddDays(-14).ToString(fmServer.DateTimeFormat));
                DataTable beforeTable = new DataTable();
                adapter.Fill(beforeTable);

                if (nowTable.Rows.Count > 0 && beforeTable.Rows.Count > 0)
                {
                    // идентификатор предыдущей тревоги
                    long before_id = long.Parse(beforeTable.Rows[0]["alarmid"].ToString());
                    // идентификатор следующей тревоги
                    long now_id = long.Parse(nowTable.Rows[0]["alarmid"].ToString());

                    // Both neighbours belong to one alarm, so the reading lies inside it; a
                    // matching priority simply adds a link to that alarm.
                    if (before_id == now_id)
                    {
                        // продолжаем текущую тревогу
                        // если приоритеты совпадают, то продолжаем текущую тревогу
                        adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", before_id);
                        DataTable av_table = new DataTable();
                        adapter.Fill(av_table);

                        if ((int)pr == int.Parse(av_table.Rows[0]["priority"].ToString()))
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, before_id);
                        }
                        else // иначе создаем тревогу
                        {
                            // закроем предыдущую тревогу
                            closeAlarm(ref conn, long.Parse(beforeTable.Rows[0]["coordid"].ToString()), before_id);
                            // создадим новую
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);

                            // чтобы разбить тревогу на две необходимо связать 
                            // новую и старую тревогу но только в случае если это разные тревоги
                            // зададим новую конечную координату для новой тревоги
                            reopenAlarm(ref conn, Speed, long.Parse(nowTable.Rows[0]["coordid"].ToString()), av_table.Rows[0]["zend"], EvTime, (fmPriorityEnum)int.Parse(av_table.Rows[0]["priority"].ToString()), av_table.Rows[0]["alarmtext"].ToString(), now_id);
                        }
                    }
                    else
                    {
                        // be and nx record whether the reading joined the earlier or the later
                        // alarm. Both can become true, which gives the reading a link in each
                        // alarm; a new alarm is made only when neither joined.
                        bool be = false;
                        bool nx = false;

                        // тревоги разные
                        // в каждой найдем последнее сообщение данного типа
                        // для $before
                        adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", before_id);
                        DataTable av_table = new DataTable();
                        adapter.Fill(av_table);
                        // для $now
                        adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", now_id);
                        DataTable an_table = new DataTable();
                        adapter.Fill(an_table);

                        // The earlier alarm is joined only if its priority matches and
                        // fm_t{ObjectIMEI} has no rows strictly between its last link and EvTime;
                        // any such row keeps the two apart.
                        if ((int)pr == int.Parse(av_table.Rows[0]["priority"].ToString()))
                        {
                            // если приоритеты совпадают, то продолжаем текущую тревогу
                            // ищем не связана ли тревога после с этим типом
                            Cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(beforeTable.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                            Object r = Cmd.ExecuteScalar();
                            if (r != null && !string.IsNullOrEmpty(r.ToString()) && int.Parse(r.ToString()) != 0) // если связана
                            {
                                be = false;
                            }
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, before_id);
                                long fin = 0;
                                // When the earlier alarm already has a non-zero zend, its end
                                // moves to this reading. A NULL, empty or 0 zend is left as it is.
                                if (av_table.Rows[0]["zend"] != null && long.TryParse(av_table.Rows[0]["zend"].ToString(), out fin))
                                {
                                    if (fin != 0)
                                        closeAlarm(ref conn, CoordId, before_id);
                                }

                                be = true;
                            }
                        }
                        // This mirrors the check above for the later alarm. On a match, with no
                        // fm_t rows between EvTime and that alarm's first link, the reading is
                        // linked to it and the alarm's start aend is moved back to this reading.
                        if ((int)pr == int.Parse(an_table.Rows[0]["priority"].ToString()))
                        {
                            // если приоритеты совпадают, то продолжаем текущую тревогу
                            // ищем не связана ли тревога перед с этим типом
                            Cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(nowTable.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                            Object r = Cmd.ExecuteScalar();
                            if (r != null && !string.IsNullOrEmpty(r.ToString()) && int.Parse(r.ToString()) != 0) // если связана
                            {
                                nx = false;
                            }
                            else
                            {
                                continueAlarm(ref conn, CoordId, EvTime, pr, now_id);
                                updateBeginAlarm(ref conn, CoordId, now_id);
                                nx = true;
                            }
                        }
                        if (!be && !nx)
                        {
                            beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                        }
                    }
                }
                else if (nowTable.Rows.Count == 0 && beforeTable.Rows.Count > 0)
                {
                    // Only an earlier link exists, so the same join-or-create rule is applied to
                    // that one side.
                    bool be = false;
                    // идентификатор предыдущей тревоги
                    long before_id = long.Parse(beforeTable.Rows[0]["alarmid"].ToString());
                    adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", before_id);
                    DataTable av_table = new DataTable();
                    adapter.Fill(av_table);

                    if ((int)pr == int.Parse(av_table.Rows[0]["priority"].ToString()))
                    {
                        // если приоритеты совпадают, то продолжаем текущую тревогу
                        // ищем не связана ли тревога после с этим типом
                        Cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, DateTime.Parse(beforeTable.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat), EvTime.ToString(fmServer.DateTimeFormat));
                        Object r = Cmd.ExecuteScalar();
                        if (r != null && !string.IsNullOrEmpty(r.ToString()) && int.Parse(r.ToString()) != 0) // если связана
                        {
                            be = false;
                        }
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, before_id);
                            long fin = 0;
                            if (av_table.Rows[0]["zend"] != null && long.TryParse(av_table.Rows[0]["zend"].ToString(), out fin))
                            {
                                if (fin != 0)
                                    closeAlarm(ref conn, CoordId, before_id);
                            }

                            be = true;
                        }
                    }
                    if (!be)
                    {
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }

                }
                else if (nowTable.Rows.Count > 0 && beforeTable.Rows.Count == 0)
                {
                    // Only a later link exists: the reading either joins that alarm by moving its
                    // start back, or becomes a one-point alarm.
                    bool nx = false;
                    // идентификатор следующей тревоги
                    long now_id = long.Parse(nowTable.Rows[0]["alarmid"].ToString());
                    adapter.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", now_id);
                    DataTable an_table = new DataTable();
                    adapter.Fill(an_table);

                    if ((int)pr == int.Parse(an_table.Rows[0]["priority"].ToString()))
                    {
                        // если приоритеты совпадают, то продолжаем текущую тревогу
                        // ищем не связана ли тревога перед с этим типом
                        Cmd.CommandText = String.Format("select count(uid) from fm_t{0} where eventtime>'{1}' and eventtime<'{2}'", ObjectIMEI, EvTime.ToString(fmServer.DateTimeFormat), DateTime.Parse(nowTable.Rows[0]["eventtime"].ToString()).ToString(fmServer.DateTimeFormat));
                        Object r = Cmd.ExecuteScalar();
                        if (r != null && !string.IsNullOrEmpty(r.ToString()) && int.Parse(r.ToString()) != 0) // если связана
                        {
                            nx = false;
                        }
                        else
                        {
                            continueAlarm(ref conn, CoordId, EvTime, pr, now_id);
                            updateBeginAlarm(ref conn, CoordId, now_id);
                            nx = true;
                        }
                    }
                    if (!nx)
                    {
                        beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                    }


                }
                else if (nowTable.Rows.Count == 0 && beforeTable.Rows.Count == 0)
                {
                    // No links surround EvTime, so the reading becomes a stand-alone alarm.
                    beginAndCloseAlarm(ref conn, Speed, CoordId, EvTime, pr);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                Cmd = null;
                adapter = null;
            }
        }

        /// <summary>
        /// Продолжает текущую тревогу
        /// </summary>
        /// <param name="CoordId"></param>
        /// <param name="EvTime"></param>
        /// <param name="pr"></param>
        /// <param name="alarm_id"></param>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, DateTime EvTime, fmPriorityEnum pr, long alarm_id)
        {
            // Adds one link row tying alarm_id to CoordId and EvTime for this sensor; the alarm
            // row itself is not changed. conn is reopened only when its state is Closed.
            string Sql = string.Format("insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})", ObjectIMEI, alarm_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            MySqlCommand Cmd = new MySqlCommand(Sql, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            Cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Закрывает текущую тревогу
        /// </summary>
        /// <param name="CoordId"></param>
        /// <param name="alarm_id"></param>
        private void closeAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            // Sets the alarm's end coordinate zend to CoordId. checkBlackBoxAlarm also calls it to
            // move an existing end later, not only to close an alarm.
            string Sql = String.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand Cmd = new MySqlCommand(Sql, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            Cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Создаем новую тревогу в ободик
        /// </summary>
        /// <param name="Speed"></param>
        /// <param name="CoordId"></param>
        /// <param name="EvTime"></param>
        /// <param name="pr"></param>
        private void beginAndCloseAlarm(ref MySqlConnection conn, double Speed, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // Creates an alarm that starts and ends at CoordId, with its text taken from the
            // message field set by the latest grading in checkAlarm, then links the alarm to the
            // reading.
            string Sql = string.Format
                      ("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend)" +
                          " values ({0},{1},@alarmtext,{2},{3},{4},{5})",
                          fmObjectId, CoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, CoordId);
            MySqlCommand Cmd = new MySqlCommand(Sql, conn);
            Cmd.Parameters.AddWithValue("@alarmtext", message ?? "");

            if (conn.State == ConnectionState.Closed)
                conn.Open();
            Cmd.ExecuteNonQuery();

            // selelct last_id for inserted new alarm
            Cmd.CommandText = "select LAST_INSERT_ID()";
            // MySQL's LAST_INSERT_ID is kept per connection, so running it on the same conn
            // returns the uid of the alarm just inserted.
            Int64 alarm_id = Convert.ToInt64(Cmd.ExecuteScalar());

            Int64 el_id = alarm_id;

            // теперь пишем информацию о связывании тревоги с координатой
            Sql = string.Format("insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})", ObjectIMEI, el_id, CoordId, EvTime.ToString(fmServer.DateTimeFormat), SensorId);
            Cmd.CommandText = Sql;
            Cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Переоткрывает тревогу 
        /// </summary>
        /// <param name="Speed">Значение</param>
        /// <param name="ACoordId">Начальная координата</param>
        /// <param name="ZCoordId">Конечная координата</param>
        /// <param name="EvTime">Время события</param>
        /// <param name="pr"></param>
        /// <param name="old_uid"></param>
        private void reopenAlarm(ref MySqlConnection conn, double Speed, long ACoordId, Object ZCoordId, DateTime EvTime, fmPriorityEnum pr, string alarmText, Int64 old_uid)
        {
            // Inserts an alarm that starts at ACoordId with the given priority and text, then
            // moves every link of old_uid stamped after EvTime onto it, so the tail of the old
            // alarm becomes the new alarm.
            string Sql = "";
            // A non-null ZCoordId is written straight into the SQL as the end. Null or a database
            // NULL leaves zend to its column default.
            if (ZCoordId != null && !(ZCoordId is DBNull))
            {
                Sql = string.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid,zend) values ({0},{1},@alarmtext,{2},{3},{4},{5})", fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId, ZCoordId);
            }
            else
            {
                Sql = string.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmtext,{2},{3},{4})", fmObjectId, ACoordId, (int)pr, (int)fmAlarmTypeEnum.AT_Sensor, SensorId);
            }
            MySqlCommand Cmd = new MySqlCommand(Sql, conn);
            Cmd.Parameters.AddWithValue("@alarmtext", alarmText ?? "");
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            Cmd.ExecuteNonQuery();

            Cmd.CommandText = "select LAST_INSERT_ID()";
            Int64 alarm_id = Convert.ToInt64(Cmd.ExecuteScalar());

            Int64 el_id = alarm_id;

            // Unlike the other queries in this class, EvTime is bound as a parameter here instead
            // of being formatted into the SQL text.
            Cmd.CommandText = string.Format("update fm_a{0} set alarmid={1} where alarmid={2} and eventtime>@evtime", ObjectIMEI, el_id, old_uid);
            Cmd.Parameters.AddWithValue("@evtime", EvTime);
            Cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Обновляет стартовую координату
        /// </summary>
        /// <param name="CoordId"></param>
        /// <param name="alarm_id"></param>
        private void updateBeginAlarm(ref MySqlConnection conn, long CoordId, long alarm_id)
        {
            // Sets the alarm's start coordinate aend to CoordId. checkBlackBoxAlarm uses it to
            // stretch a later alarm back to an earlier reading.
            string Sql = String.Format("update fm_alarms set aend={0} where uid={1}", CoordId, alarm_id);
            MySqlCommand Cmd = new MySqlCommand(Sql, conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            Cmd.ExecuteNonQuery();
        }
        #endregion
    }
}
