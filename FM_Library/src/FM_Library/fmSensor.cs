/*
 * Base sensor class: it holds one row of fm_sensor together with its fm_sensorpriority limits, and
 * it keeps the alarm state carried from packet to packet. getSensorValue reads a reading out of a
 * terminal packet according to SensorType, and it can pass the reading on to the subclass's
 * getCalibrValue. checkValueAlarm sorts a value against the priority ranges. It then calls
 * beginAlarm, continueAlarm or closeAlarm, and these write fm_alarms rows and points in the
 * per-object fm_a{IMEI} table. loadSensor, saveSensor and updateSensor are virtual, so subclasses
 * call them first and then store their own side tables. saveSensor must run before any priority or
 * alarm row can refer to Uid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// Базовый класс датчика объекта (строка таблицы fm_sensor и ее приоритеты fm_sensorpriority)
    /// </summary>
    [Serializable]
    public class fmSensor
    {
        /// <summary>
        /// Stays -1 until saveSensor writes LAST_INSERT_ID into it or a caller sets it before
        /// loadSensor or updateSensor; both of those look the row up by this value.
        /// </summary>
        public long Uid = -1;
        public string Name = "";
        /// <summary>
        /// uid объекта (fm_object), к которому подключен датчик
        /// </summary>
        public long fmObjectId = -1;
        /// <summary>
        /// Номер датчика на терминале (входы 1..N, 20 скорость, 21/22 питание, 26/27/47/48 счетчики, 49-56 LLS, 57- 1-Wire)
        /// </summary>
        public int SensorId = 0;
        /// <summary>
        /// createSensor and subclass constructors set this, and getSensorValue and needAntiAlias
        /// cast this instance to a subclass by it, so the type and the runtime class must agree.
        /// </summary>
        public fmSensorTypeEnum SensorType = fmSensorTypeEnum.ST_Unknown;
        public string TextOnAlarm = "";
        public string TextOnNorm = "";
        public bool ExtPwrDepend = false;
        public bool PlaySound = false;
        public string SoundPath = "";
        public bool ShowWindow = false;
        public bool CorrectExtPower = false;
        /// <summary>
        /// These two defaults are the same fallbacks that loadSensor uses when the column is NULL.
        /// </summary>
        public int MinFueling = 5;
        public int AliasWindow = 50;
        public bool cerberAlarm = false;
        public int maxParkMinutes = 0;
        public bool extPwrAsIgnition = false;
        public int numPointAfterIgnition = 0;
        public fmPriority Priority = new fmPriority();

        // состояние тревоги, которое ведет сервер при разборе пакетов
        public string ObjectIMEI = "";
        /// <summary>
        /// LastPriority, WasSend, AlarmId and LastCoordId only change through checkValueAlarm and
        /// the begin, continue and close methods. WasSend is true from beginAlarm until closeAlarm.
        /// </summary>
        public fmPriorityEnum LastPriority = fmPriorityEnum.P_Normal;
        /// <summary>
        /// checkValueAlarm overwrites this with the message of the matched priority, or with
        /// TextOnAlarm when that message is empty, and beginAlarm stores it as the alarm text.
        /// </summary>
        public string message = "";
        public bool WasSend = false;
        public long LastCoordId = 0;
        /// <summary>
        /// uid открытой тревоги этого датчика в fm_alarms (0 - нет открытой)
        /// </summary>
        public long AlarmId = 0;

        public fmSensor()
        {
        }

        public override string ToString()
        {
            return Name;
        }

        #region Номера счетчиков
        /// <summary>
        /// Номер счетчика терминала для датчика-счетчика: 26, 27, 47, 48 -> 1..4; иначе 0
        /// </summary>
        public int getCounterNum()
        {
            // getSensorId does the reverse mapping. For example, SensorId 47 gives counter 3 and
            // getSensorId(3) gives 47; getSensorValue passes this number to getCounter for
            // ST_Counter.
            switch (SensorId)
            {
                case 26: return 1;
                case 27: return 2;
                case 47: return 3;
                case 48: return 4;
            }
            return 0;
        }

        /// <summary>
        /// Номер датчика для счетчика терминала num (1..4); иначе 0
        /// </summary>
        public int getSensorId(int num)
        {
            switch (num)
            {
                case 1: return 26;
                case 2: return 27;
                case 3: return 47;
                case 4: return 48;
            }
            return 0;
        }
        #endregion

        #region Калибровка
        /// <summary>
        /// Значение по таблице из одной или двух точек: одна точка - множитель, две - прямая через них
        /// </summary>
        public double getClbrValue(Dictionary<double, double> calibration, double value)
        {
            if (calibration == null || calibration.Count == 0)
                return value;
            // Copying into a list allows indexing by position; the points come in dictionary
            // enumeration order and are not sorted by key.
            List<KeyValuePair<double, double>> pts = new List<KeyValuePair<double, double>>(calibration);
            if (pts.Count == 1)
            {
                // A single point with key 0 cannot be used as a ratio, so its value is returned as
                // a constant. Otherwise the result scales proportionally, e.g. point (10, 40) and
                // value 5 give 5*40/10 = 20.
                if (pts[0].Key == 0)
                    return pts[0].Value;
                return value * pts[0].Value / pts[0].Key;
            }
            // With more than two points only the first two in enumeration order are used. For
            // example, (0,0) and (100,50) with value 40 give 0 + 40*50/100 = 20.
            double x1 = pts[0].Key, y1 = pts[0].Value;
            double x2 = pts[1].Key, y2 = pts[1].Value;
            // Two equal keys would divide by zero, so the first point's value is returned instead.
            if (x2 == x1)
                return y1;
            return y1 + (value - x1) * (y2 - y1) / (x2 - x1);
        }

        /// <summary>
        /// Тарировочная таблица датчика (поле Calibration классов с тарировкой), иначе null
        /// </summary>
        private Dictionary<double, double> calibrationTable()
        {
            // GetField by name finds only a public field called Calibration on the runtime type.
            // The result is null when the field is missing or is not a Dictionary<double, double>.
            System.Reflection.FieldInfo f = GetType().GetField("Calibration");
            return f == null ? null : f.GetValue(this) as Dictionary<double, double>;
        }

        /// <summary>
        /// Есть ли у датчика тарировка (значение можно пересчитать)
        /// </summary>
        public bool hasCalibrValue()
        {
            // An empty table counts as having no calibration, the same as a sensor class with no
            // Calibration field.
            Dictionary<double, double> c = calibrationTable();
            return c != null && c.Count > 0;
        }

        /// <summary>
        /// Отпечаток настроек, от которых зависят значения датчика (номер, тип, тарировка);
        /// меняется при изменении тарировки
        /// </summary>
        public string getHash(fmObject obj)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The key text is IMEI|SensorId|type|numPointAfterIgnition followed by |key_value for
            // each calibration point. Invariant culture keeps the decimal point the same whatever
            // the thread culture is, and the entry order also changes the hash.
            sb.Append(obj == null ? "" : obj.IMEI).Append('|').Append(SensorId).Append('|').Append((int)SensorType).Append('|').Append(numPointAfterIgnition);
            Dictionary<double, double> c = calibrationTable();
            if (c != null)
                foreach (KeyValuePair<double, double> kv in c)
                    sb.Append('|').Append(kv.Key.ToString(CultureInfo.InvariantCulture)).Append('_').Append(kv.Value.ToString(CultureInfo.InvariantCulture));
            // The result is the 32-character uppercase hex form of the MD5 digest with the dashes
            // of BitConverter removed.
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(sb.ToString()))).Replace("-", "");
        }

        /// <summary>
        /// Нужно ли сглаживать показания датчика (датчики уровня с включенным сглаживанием)
        /// </summary>
        public bool needAntiAlias()
        {
            // Only ST_Fuel and ST_TankFuel read their own flag; every other type returns false.
            switch (SensorType)
            {
                case fmSensorTypeEnum.ST_Fuel: return ((fmFuelSensor)this).UseAntiAliasing;
                case fmSensorTypeEnum.ST_TankFuel: return ((fmTankFuelSensor)this).UseAntiAliasing;
            }
            return false;
        }

        /// <summary>
        /// Значение датчика из пакета (calibr - пересчитать по тарировке)
        /// </summary>
        /// <returns>false, если в пакете нет данных для этого датчика</returns>
        public bool getSensorValue(Terminal_Paket tp, out string value, fmObject obj, bool calibr)
        {
            // value stays empty whenever false is returned.
            value = "";
            if (tp == null)
                return false;
            double val;
            switch (SensorType)
            {
                case fmSensorTypeEnum.ST_Analog:
                case fmSensorTypeEnum.ST_Fuel:
                case fmSensorTypeEnum.ST_TankFuel:
                case fmSensorTypeEnum.ST_Weight:
                case fmSensorTypeEnum.ST_Term:
                    // Each source checks the packet section it needs and returns false when that
                    // section is absent, so a missing section means no data and not a zero
                    // reading.
                    if (tp.IOData == null) return false;
                    val = tp.IOData.getAnalogInputValue(SensorId);
                    break;
                case fmSensorTypeEnum.ST_Digital:
                case fmSensorTypeEnum.ST_MotorWatch:
                    {
                        if (tp.IOData == null) return false;
                        int input = SensorId;
                        // A digital SensorId above the object's analog count is shifted down by
                        // obj.getDelta before the input is read. Without obj the SensorId is used
                        // as it is.
                        if (obj != null && SensorId > obj.getAnalogCount)
                            input = SensorId - obj.getDelta;
                        val = tp.IOData.getDigitInputValue(input) ? 1 : 0;
                        break;
                    }
                case fmSensorTypeEnum.ST_Output:
                    {
                        if (tp.IOData == null) return false;
                        int output = SensorId;
                        // Output numbers are 1-based from getDigitalStartNum. For example, with a
                        // start number of 10, SensorId 12 reads output 3.
                        if (obj != null && SensorId >= obj.getDigitalStartNum)
                            output = SensorId - obj.getDigitalStartNum + 1;
                        val = tp.IOData.getDigitOutputValue(output) ? 1 : 0;
                        break;
                    }
                case fmSensorTypeEnum.ST_Velocity:
                    if (tp.GPSData == null) return false;
                    val = tp.GPSData.Speed;
                    break;
                case fmSensorTypeEnum.ST_GPS:
                    if (tp.GPSData == null) return false;
                    val = tp.GPSData.State == GPSstate.GPS_valid ? 1 : 0;
                    break;
                case fmSensorTypeEnum.ST_ExtPower:
                    val = tp.TerminalInfo.ExtPower;
                    break;
                case fmSensorTypeEnum.ST_IntPower:
                    val = tp.TerminalInfo.IntPower;
                    break;
                case fmSensorTypeEnum.ST_ActionNum:
                    val = tp.TerminalInfo.ActionNumber;
                    break;
                case fmSensorTypeEnum.ST_GSM:
                    if (tp.GSMData == null) return false;
                    val = tp.GSMData.GSMStrength;
                    break;
                case fmSensorTypeEnum.ST_Counter:
                    if (tp.ExtendedData == null) return false;
                    val = tp.ExtendedData.getCounter(getCounterNum());
                    break;
                case fmSensorTypeEnum.ST_Frequency:
                    if (tp.ExtendedData == null) return false;
                    // A frequency sensor always reads counter 1, whatever its SensorId.
                    val = tp.ExtendedData.getCounter(1);
                    break;
                case fmSensorTypeEnum.ST_StrelaD232:
                    if (tp.ExtendedData == null) return false;
                    val = tp.ExtendedData.getDUTstrelaD232();
                    // -1 from getDUTstrelaD232 marks a missing reading, so it is reported as no
                    // data and is not calibrated.
                    if (val == -1) return false;
                    break;
                case fmSensorTypeEnum.ST_LLS:
                    if (tp.ExtendedData == null) return false;
                    val = tp.ExtendedData.getDUTstrelaD232(((fmLLSSensor)this).lls_number);
                    if (val == -1) return false;
                    break;
                case fmSensorTypeEnum.ST_1WireTerm:
                    if (tp.IOData == null) return false;
                    // 1-Wire sensors are numbered from 57, so SensorId 57 reads thermo input 1. A
                    // NaN result means that input gave no reading.
                    val = tp.IOData.getThermoInputValue(SensorId - 56);
                    if (double.IsNaN(val)) return false;
                    break;
                default:
                    return false;
            }
            // Only the listed types are calibrated; for the others calibr has no effect and the
            // raw value is returned.
            if (calibr)
            {
                switch (SensorType)
                {
                    case fmSensorTypeEnum.ST_Analog: val = ((fmAnalogSensor)this).getCalibrValue(val); break;
                    case fmSensorTypeEnum.ST_Fuel: val = ((fmFuelSensor)this).getCalibrValue(val); break;
                    case fmSensorTypeEnum.ST_TankFuel: val = ((fmTankFuelSensor)this).getCalibrValue(val); break;
                    case fmSensorTypeEnum.ST_Weight: val = ((fmWeightSensor)this).getCalibrValue(val); break;
                    case fmSensorTypeEnum.ST_Term: val = ((fmTermoSensor)this).getCalibrValue(val); break;
                    case fmSensorTypeEnum.ST_Counter: val = ((fmCounterSensorClass)this).getCalibrValue(val); break;
                    case fmSensorTypeEnum.ST_Frequency: val = ((fmFrequencySensor)this).getCalibrValue(val); break;
                    case fmSensorTypeEnum.ST_StrelaD232: val = ((fmRS232Sensor)this).getCalibrValue(val); break;
                    case fmSensorTypeEnum.ST_LLS: val = ((fmLLSSensor)this).getCalibrValue(val); break;
                    case fmSensorTypeEnum.ST_1WireTerm: val = ((fm1WireTermoSensor)this).getCalibrValue(val); break;
                }
            }
            // ToString without a culture uses the current thread culture, so the decimal separator
            // in value can vary.
            value = val.ToString();
            return true;
        }
        #endregion

        #region Тревоги
        /// <summary>
        /// Открывает тревогу датчика: строка в fm_alarms (flag 4 - датчик) и первая точка в fm_a{IMEI}
        /// </summary>
        public void beginAlarm(ref MySqlConnection conn, double val, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            // A closed connection is reopened on the same object, and because it is passed by ref
            // the caller keeps the open one.
            if (conn.State == ConnectionState.Closed) conn.Open();
            MySqlCommand comm = new MySqlCommand("insert into fm_alarms (objectid,aend,isfixed,alarmtext,priority,flag,sensorid) values (@objectid,@aend,0,@alarmtext,@priority,@flag,@sensorid)", conn);
            comm.Parameters.AddWithValue("@objectid", fmObjectId);
            comm.Parameters.AddWithValue("@aend", CoordId);
            // The alarm text is message when it has content and falls back to TextOnAlarm
            // otherwise.
            comm.Parameters.AddWithValue("@alarmtext", string.IsNullOrEmpty(message) ? (TextOnAlarm ?? "") : message);
            comm.Parameters.AddWithValue("@priority", (int)pr);
            comm.Parameters.AddWithValue("@flag", (int)fmAlarmTypeEnum.AT_Sensor);
            comm.Parameters.AddWithValue("@sensorid", SensorId);
            comm.ExecuteNonQuery();
            comm.Parameters.Clear();
            // LAST_INSERT_ID is per connection, so it returns the uid of the insert just above on
            // this same conn.
            comm.CommandText = "select LAST_INSERT_ID()";
            AlarmId = Convert.ToInt64(comm.ExecuteScalar());
            // AlarmId must already be set here, because insertAlarmPoint writes it into the point
            // row.
            insertAlarmPoint(ref conn, CoordId, EvTime);
            // Setting WasSend marks the alarm as open, so the next non-normal value of the same
            // priority continues it instead of starting another.
            WasSend = true;
            LastPriority = pr;
            LastCoordId = CoordId;
        }

        /// <summary>
        /// Продлевает открытую тревогу: еще одна точка в fm_a{IMEI}
        /// </summary>
        public void continueAlarm(ref MySqlConnection conn, double val, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            if (conn.State == ConnectionState.Closed) conn.Open();
            // With no open alarm uid there is nothing to extend, so a new alarm is started at this
            // coordinate.
            if (AlarmId <= 0)
            {
                beginAlarm(ref conn, val, CoordId, EvTime, pr);
                return;
            }
            insertAlarmPoint(ref conn, CoordId, EvTime);
            LastCoordId = CoordId;
        }

        /// <summary>
        /// Закрывает открытую тревогу на координате CoordId
        /// </summary>
        public void closeAlarm(ref MySqlConnection conn, double val, long CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            if (conn.State == ConnectionState.Closed) conn.Open();
            // The closing point and zend are written only when an alarm is open. The state below
            // is reset in every case.
            if (AlarmId > 0)
            {
                insertAlarmPoint(ref conn, CoordId, EvTime);
                MySqlCommand comm = new MySqlCommand("update fm_alarms set zend=@zend where uid=@uid", conn);
                comm.Parameters.AddWithValue("@zend", CoordId);
                comm.Parameters.AddWithValue("@uid", AlarmId);
                comm.ExecuteNonQuery();
            }
            AlarmId = 0;
            WasSend = false;
            // When checkValueAlarm changes priority it calls beginAlarm right after this, and
            // beginAlarm replaces LastPriority again.
            LastPriority = pr;
            LastCoordId = CoordId;
        }

        private void insertAlarmPoint(ref MySqlConnection conn, long CoordId, DateTime EvTime)
        {
            // The table name comes from ObjectIMEI, so ObjectIMEI must be set before any alarm
            // method runs. The per-object table is not created here.
            MySqlCommand comm = new MySqlCommand(string.Format("insert into `fm_a{0}` (alarmid,coordid,eventtime,sensorid) values (@alarmid,@coordid,@eventtime,@sensorid)", ObjectIMEI), conn);
            comm.Parameters.AddWithValue("@alarmid", AlarmId);
            comm.Parameters.AddWithValue("@coordid", CoordId);
            comm.Parameters.AddWithValue("@eventtime", EvTime);
            comm.Parameters.AddWithValue("@sensorid", SensorId);
            comm.ExecuteNonQuery();
        }

        /// <summary>
        /// Проверка значения по приоритетам с открытием/продлением/закрытием тревоги (для датчиков без своей проверки)
        /// </summary>
        protected fmPriorityEnum checkValueAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, bool power_on)
        {
            // While external power is off, a power-dependent sensor leaves its alarm state
            // unchanged and reports the previous priority.
            if (ExtPwrDepend && !power_on)
                return LastPriority;
            fmPriorityEnum pr = Priority.getPriority(Value, out message);
            if (string.IsNullOrEmpty(message)) message = TextOnAlarm;
            try
            {
                // Transitions: non-normal with no open alarm begins one; the same priority
                // continues it; a different priority closes the old alarm and begins a new one;
                // normal closes an open alarm. For example, Normal, A, A, B, Normal begins,
                // continues, closes and begins, then closes.
                if (pr != fmPriorityEnum.P_Normal)
                {
                    if (!WasSend)
                        beginAlarm(ref conn, Value, CoordId, EvTime, pr);
                    else if (LastPriority == pr)
                        continueAlarm(ref conn, Value, CoordId, EvTime, pr);
                    else
                    {
                        closeAlarm(ref conn, Value, CoordId, EvTime, pr);
                        beginAlarm(ref conn, Value, CoordId, EvTime, pr);
                    }
                }
                else if (WasSend)
                    closeAlarm(ref conn, Value, CoordId, EvTime, pr);
            }
            catch (Exception e)
            {
                // Database errors are only reported, and LastPriority is still updated below, so
                // the in-memory state can move ahead of the stored alarms.
                fmServer.OnError(e);
            }
            LastPriority = pr;
            return pr;
        }
        #endregion

        #region База данных
        /// <summary>
        /// Загружает датчик по Uid (строка fm_sensor и приоритеты)
        /// </summary>
        /// <returns>NULL, если успешно, иначе - сообщение об ошибке</returns>
        public virtual string loadSensor(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                // Returns null on success or an error message; a missing row is reported as a
                // message and not as an exception.
                MySqlDataAdapter da = new MySqlDataAdapter("select * from fm_sensor where uid=@uid", conn);
                da.SelectCommand.Parameters.AddWithValue("@uid", Uid);
                DataTable dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count == 0)
                    return "Датчик не найден";
                DataRow r = dt.Rows[0];
                Name = r["name"].ToString();
                fmObjectId = Convert.ToInt64(r["fm_objectid"]);
                SensorId = Convert.ToInt32(r["sensorid"]);
                SensorType = (fmSensorTypeEnum)Convert.ToInt32(r["sensortype"]);
                TextOnAlarm = r["textonalarm"].ToString();
                TextOnNorm = r["textonnorm"].ToString();
                ExtPwrDepend = toBool(r["extpwrdepend"]);
                PlaySound = toBool(r["playsound"]);
                SoundPath = r["soundpath"].ToString();
                ShowWindow = toBool(r["showwindow"]);
                CorrectExtPower = toBool(r["correctextpower"]);
                MinFueling = toInt(r["min_fueling"], 5);
                AliasWindow = toInt(r["alias_window"], 50);
                cerberAlarm = toBool(r["cerberalarm"]);
                // These three columns are read only when the table has them, so older tables
                // without them still load with the defaults. saveSensor and updateSensor always
                // write them, however.
                if (dt.Columns.Contains("max_park")) maxParkMinutes = toInt(r["max_park"], 0);
                if (dt.Columns.Contains("pwr_ignition")) extPwrAsIgnition = toBool(r["pwr_ignition"]);
                if (dt.Columns.Contains("num_after_ign")) numPointAfterIgnition = toInt(r["num_after_ign"], 0);

                // Priorities are rebuilt from scratch, so repeated loads do not accumulate
                // entries.
                Priority = new fmPriority();
                // The adapter is reused and only its query text changes, so @uid still holds Uid:
                // fm_sensorpriority.sensorid refers to the sensor's Uid, not to SensorId.
                da.SelectCommand.CommandText = "select * from fm_sensorpriority where sensorid=@uid";
                DataTable dtp = new DataTable();
                da.Fill(dtp);
                for (int i = 0; i < dtp.Rows.Count; i++)
                {
                    // addPriority takes the maximum before the minimum, matching the max_value and
                    // minvalue columns in that order.
                    Priority.addPriority((fmPriorityEnum)Convert.ToInt32(dtp.Rows[i]["priority"]),
                        Convert.ToDouble(dtp.Rows[i]["max_value"]), Convert.ToDouble(dtp.Rows[i]["minvalue"]),
                        dtp.Rows[i]["message"].ToString());
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Записывает новый датчик (Uid получает значение из базы)
        /// </summary>
        /// <returns>NULL, если успешно, иначе - сообщение об ошибке</returns>
        public virtual string saveSensor(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                // This always inserts a new row; calling it on a sensor that was already saved
                // creates a second row with a new Uid.
                MySqlCommand cmd = new MySqlCommand("insert into fm_sensor (name,fm_objectid,sensorid,sensortype,textonalarm,textonnorm,extpwrdepend,playsound,soundpath,showwindow,correctextpower,min_fueling,alias_window,cerberalarm,max_park,pwr_ignition,num_after_ign) values (@name,@fm_objectid,@sensorid,@sensortype,@textonalarm,@textonnorm,@extpwrdepend,@playsound,@soundpath,@showwindow,@correctextpower,@min_fueling,@alias_window,@cerberalarm,@max_park,@pwr_ignition,@num_after_ign)", conn);
                addParameters(cmd);
                cmd.ExecuteNonQuery();
                // Clearing the parameters lets the same command run the LAST_INSERT_ID query on
                // this connection.
                cmd.Parameters.Clear();
                cmd.CommandText = "select LAST_INSERT_ID()";
                Uid = Convert.ToInt64(cmd.ExecuteScalar());
                // Priorities are saved after Uid is assigned, because each priority row is keyed
                // by it.
                savePriorities(conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Обновляет датчик и заменяет его приоритеты
        /// </summary>
        /// <returns>NULL, если успешно, иначе - сообщение об ошибке</returns>
        public virtual string updateSensor(ref MySqlConnection conn)
        {
            string ret = null;
            try
            {
                MySqlCommand cmd = new MySqlCommand("update fm_sensor set name=@name,fm_objectid=@fm_objectid,sensorid=@sensorid,sensortype=@sensortype,textonalarm=@textonalarm,textonnorm=@textonnorm,extpwrdepend=@extpwrdepend,playsound=@playsound,soundpath=@soundpath,showwindow=@showwindow,correctextpower=@correctextpower,min_fueling=@min_fueling,alias_window=@alias_window,cerberalarm=@cerberalarm,max_park=@max_park,pwr_ignition=@pwr_ignition,num_after_ign=@num_after_ign where uid=@uid", conn);
                addParameters(cmd);
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                // Priorities are replaced as a whole set: all rows for this Uid are deleted and
                // the current list is inserted again.
                cmd.CommandText = "delete from fm_sensorpriority where sensorid=@uid";
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.ExecuteNonQuery();
                savePriorities(conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Shared by the insert and the update, so both statements must use exactly these parameter
        /// names. Null strings become empty strings and booleans become 1 or 0.
        /// </summary>
        private void addParameters(MySqlCommand cmd)
        {
            cmd.Parameters.AddWithValue("@name", Name ?? "");
            cmd.Parameters.AddWithValue("@fm_objectid", fmObjectId);
            cmd.Parameters.AddWithValue("@sensorid", SensorId);
            cmd.Parameters.AddWithValue("@sensortype", (int)SensorType);
            cmd.Parameters.AddWithValue("@textonalarm", TextOnAlarm ?? "");
            cmd.Parameters.AddWithValue("@textonnorm", TextOnNorm ?? "");
            cmd.Parameters.AddWithValue("@extpwrdepend", ExtPwrDepend ? 1 : 0);
            cmd.Parameters.AddWithValue("@playsound", PlaySound ? 1 : 0);
            cmd.Parameters.AddWithValue("@soundpath", SoundPath ?? "");
            cmd.Parameters.AddWithValue("@showwindow", ShowWindow ? 1 : 0);
            cmd.Parameters.AddWithValue("@correctextpower", CorrectExtPower ? 1 : 0);
            cmd.Parameters.AddWithValue("@min_fueling", MinFueling);
            cmd.Parameters.AddWithValue("@alias_window", AliasWindow);
            cmd.Parameters.AddWithValue("@cerberalarm", cerberAlarm ? 1 : 0);
            cmd.Parameters.AddWithValue("@max_park", maxParkMinutes);
            cmd.Parameters.AddWithValue("@pwr_ignition", extPwrAsIgnition ? 1 : 0);
            cmd.Parameters.AddWithValue("@num_after_ign", numPointAfterIgnition);
        }

        private void savePriorities(MySqlConnection conn)
        {
            if (Priority == null) return;
            // One command is reused for every priority, and its parameters are cleared on each
            // pass so names are not added twice.
            MySqlCommand cmd = new MySqlCommand("insert into fm_sensorpriority (sensorid,priority,minvalue,max_value,message) values (@sensorid,@priority,@minvalue,@max_value,@message)", conn);
            for (int i = 0; i < Priority.Priorities.Count; i++)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@sensorid", Uid);
                cmd.Parameters.AddWithValue("@priority", (int)Priority.Priorities[i].Priority);
                cmd.Parameters.AddWithValue("@minvalue", Priority.Priorities[i].MinValue);
                cmd.Parameters.AddWithValue("@max_value", Priority.Priorities[i].MaxValue);
                cmd.Parameters.AddWithValue("@message", Priority.Priorities[i].Message ?? "");
                cmd.ExecuteNonQuery();
            }
        }

        internal static bool toBool(object o)
        {
            // NULL and DBNull count as false, and any non-zero number counts as true.
            if (o == null || o == DBNull.Value) return false;
            return Convert.ToInt32(o) != 0;
        }

        internal static int toInt(object o, int def)
        {
            // NULL and DBNull give the caller's default; other values go through Convert.ToInt32.
            if (o == null || o == DBNull.Value) return def;
            return Convert.ToInt32(o);
        }
        #endregion

        /// <summary>
        /// Создает пустой датчик нужного класса по его типу
        /// </summary>
        public static fmSensor createSensor(fmSensorTypeEnum type)
        {
            // Each class's own constructor presets its fields; for example, fmCANFuelTankSensor
            // sets its type and SensorId 29.
            switch (type)
            {
                case fmSensorTypeEnum.ST_Analog: return new fmAnalogSensor();
                case fmSensorTypeEnum.ST_Digital: return new fmDigitalSensor();
                case fmSensorTypeEnum.ST_Fuel: return new fmFuelSensor();
                case fmSensorTypeEnum.ST_Velocity: return new fmVelocitySensor();
                case fmSensorTypeEnum.ST_ExtPower: return new fmExtPowerSensor();
                case fmSensorTypeEnum.ST_IntPower: return new fmIntPowerSensor();
                case fmSensorTypeEnum.ST_MotorWatch: return new fmMotoSensorClass();
                case fmSensorTypeEnum.ST_Term: return new fmTermoSensor();
                case fmSensorTypeEnum.ST_GSM: return new fmGSMSensor();
                case fmSensorTypeEnum.ST_ActionNum: return new fmActionNumSensor();
                case fmSensorTypeEnum.ST_GPS: return new fmGPSSensor();
                case fmSensorTypeEnum.ST_Counter: return new fmCounterSensorClass();
                case fmSensorTypeEnum.ST_CANFuel: return new fmCANFuelSensor();
                case fmSensorTypeEnum.ST_CANFuelTank: return new fmCANFuelTankSensor();
                case fmSensorTypeEnum.ST_CANRPM: return new fmCANRPMSensor();
                case fmSensorTypeEnum.ST_CANTermo: return new fmCANTermoSensor();
                case fmSensorTypeEnum.ST_CANWeight: return new fmCANWeightSensor();
                case fmSensorTypeEnum.ST_Composit: return new fmCompositSensor();
                case fmSensorTypeEnum.ST_StrelaD232: return new fmRS232Sensor();
                case fmSensorTypeEnum.ST_Output: return new fmOutputSensor();
                case fmSensorTypeEnum.ST_TankFuel: return new fmTankFuelSensor();
                case fmSensorTypeEnum.ST_Frequency: return new fmFrequencySensor();
                case fmSensorTypeEnum.ST_Weight: return new fmWeightSensor();
                case fmSensorTypeEnum.ST_LLS: return new fmLLSSensor();
                case fmSensorTypeEnum.ST_1WireTerm: return new fm1WireTermoSensor();
                case fmSensorTypeEnum.ST_CANDist: return new fmCANDistSensor();
                case fmSensorTypeEnum.ST_CANSpeed: return new fmCANSpeedSensor();
                case fmSensorTypeEnum.ST_CANMoto: return new fmCANMotohoursSensor();
                case fmSensorTypeEnum.ST_CANDigital: return new fmCANDigitalSensor();
            }
            // A type with no class of its own gets a plain fmSensor that keeps the requested type,
            // so it can still be saved and loaded.
            fmSensor s = new fmSensor();
            s.SensorType = type;
            return s;
        }
    }
}
