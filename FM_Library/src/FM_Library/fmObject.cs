/*
 * Represents a monitored object: an fm_object row plus its sensors, commands and shifts. It also
 * serves as the base for per-terminal classes, which createObject picks by class type. Loading
 * goes through loadObject(uid, classType), which builds the right subclass and calls its virtual
 * loadObject to read the row, sensors, commands and shifts over the caller's connection.
 * saveObject inserts the row, saves sensors and commands and creates the per-IMEI tables, while
 * updateObject and deleteObject keep fm_object, fm_sensor, fm_command and listener_table rows in
 * step. The remaining methods answer questions from packets: ignition state, motor state, shift
 * boundaries and whether a slow small move is GPS jitter to snap back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// Объект мониторинга (строка fm_object) с датчиками и командами; базовый класс карт терминалов
    /// </summary>
    [Serializable]
    public class fmObject
    {
        #region Поля таблицы fm_object
        /// <summary>
        /// Stays -1 until loading or saveObject sets it. loadObject(ref conn) needs it set
        /// beforehand, and every update or delete matches on it.
        /// </summary>
        public long Uid = -1;
        public string Name = "";
        public string Phone = "";
        public string IMEI = "";
        public string Virt_IMEI = "";
        public string Description = "";
        public fmObjectTypeEnum Type;
        public fmObjectClassEnum ClassType = fmObjectClassEnum.UNKNOWN;
        public double ExtPwrNorm = 12;
        /// <summary>
        /// AlarmOnDisconnect reads this as tens of minutes: 1 allows 10 minutes of silence before
        /// the GSM sensors raise a disconnect alarm.
        /// </summary>
        public int PollTimeout = 1;
        public long GroupId = -1;
        public string StateNumber = "";
        public string GarageNumber = "";
        public string Model = "";
        /// <summary>
        /// Датчик зажигания (0 - нет)
        /// </summary>
        public int BaseSensorId = 0;
        public string ObjectColor = "";
        public string VIN = "";
        public string FIO = "";
        public double SummerFuelCost = 0;
        public double WinterFuelCost = 0;
        public int BeginSummer = 4;
        public int EndSummer = 10;
        public double MotoHoursFuel = 0;
        /// <summary>
        /// correctSpeed and correctDist drive the jitter filter. With 2 and 20, a point slower than
        /// 2 that moved less than 20 from the previous one is snapped back. Without an ignition
        /// sensor, isMotorOn also needs a speed above correctSpeed.
        /// </summary>
        public int correctSpeed = 2;
        public int correctDist = 20;
        public int correctMaxSpeed = 200;
        public bool useCorrectMaxSpeed = false;
        public bool useCorrectMotoSens = false;
        public bool useSpeedforDist = false;
        public double fuelingQualifier = 3.5;
        public string owner_phone = "";
        public string driver_fio = "";
        public string driver_phone = "";
        public string cargo = "";
        public string destination = "";
        /// <summary>
        /// Датчик дополнительного оборудования (-1 - нет)
        /// </summary>
        public int dopDeviceSensorId = -1;
        public bool useRealHolostHod = false;
        public double kz_debit = 0;
        public double kz_loadGsm = 0;
        public double kz_rateGsm = 0;
        #endregion

        #region Настройки расчета (столбцы, добавленные updateDataBase)
        public bool summTeltCount = false;
        public bool summAnalogFuel = false;
        public bool summLLS = false;
        public bool summTankFuel = false;
        public bool summAnalogWeight = false;
        public bool distOnOdo = false;
        public bool useAltitudeForDist = false;
        public double distanceQualifier = 0;
        public double motoHoursQualifier = 0;
        public bool fuelingsOnlyOnParking = false;
        public bool weightsOnlyOnParking = false;
        public bool controlZaprSliv = false;
        public int zaprSlivMinutes = 0;
        public double zaprSlivProcent = 0;
        public bool generateTaskAlarm = false;
        public bool notCountDistFuel = false;
        /// <summary>
        /// Начало и конец рабочего времени (берется время суток)
        /// </summary>
        public DateTime startWork = DateTime.Today.AddHours(8);
        public DateTime stopWork = DateTime.Today.AddHours(17);
        #endregion

        /// <summary>
        /// loadObject replaces these lists with fresh ones. updateObject deletes every fm_sensor
        /// row of this object whose uid is not in Sensors, and saveCommands rewrites all commands.
        /// </summary>
        public List<fmSensor> Sensors = new List<fmSensor>();
        public List<fmCommand> Commands = new List<fmCommand>();
        public List<fmShift> Shifts = new List<fmShift>();

        #region Текущее состояние (заполняют сервер и клиент)
        public fmPriorityEnum Status = fmPriorityEnum.P_NotConnect;
        public DateTime LastActionTime = DateTime.MinValue;
        public string CurrentAddress = "";
        public double Lat = 0;
        public double Lon = 0;
        public double Alt = 0;
        public double Speed = 0;
        public double Direction = 0;
        public bool ShowOnMap = true;
        public DateTime TimeStart;
        public DateTime TimeEnd;
        public bool hasNewCoord = false;
        public List<string> alarmsTexts = new List<string>();
        public Terminal_Paket lastGPSpaket = null;
        public Terminal_Paket lastIOpaket = null;
        public Terminal_Paket lastExtendPaket = null;
        public Terminal_Paket lastCANPaket = null;
        public fmObjectDivision division = null;
        public long driverCardUid = 0;
        public string driverCardFIO = "";
        #endregion

        public fmObject()
        {
        }

        #region Входы терминала
        /// <summary>
        /// Число аналоговых входов: датчики 1..getAnalogCount
        /// </summary>
        public int getAnalogCount { get { return 8; } }
        /// <summary>
        /// Число цифровых входов: датчики getAnalogCount+1 .. getAnalogCount+getDigitCount
        /// </summary>
        public int getDigitCount { get { return 8; } }
        public int getOutCount { get { return 4; } }
        public int getCounterCount { get { return 4; } }
        /// <summary>
        /// Сдвиг номера датчика цифрового входа относительно номера входа
        /// </summary>
        public int getDelta { get { return getAnalogCount; } }
        /// <summary>
        /// Первый номер после цифровых входов (с него идут выходы)
        /// </summary>
        public int getDigitalStartNum { get { return getAnalogCount + getDigitCount + 1; } }
        #endregion

        #region Датчики
        /// <summary>
        /// Linear search that returns the first sensor with that SensorId, or null; Sensors need
        /// not be sorted.
        /// </summary>
        public fmSensor getSensor(int sensorId)
        {
            for (int i = 0; i < Sensors.Count; i++)
                if (Sensors[i].SensorId == sensorId)
                    return Sensors[i];
            return null;
        }

        public fmSensor getDopDeviceSensor()
        {
            // Zero and negative ids, including the default -1, mean no extra device.
            if (dopDeviceSensorId <= 0) return null;
            return getSensor(dopDeviceSensorId);
        }

        public void sortSensors()
        {
            // Sorts in place by SensorId ascending. List.Sort is unstable, so sensors sharing an
            // id may swap places.
            Sensors.Sort(delegate (fmSensor a, fmSensor b) { return a.SensorId.CompareTo(b.SensorId); });
        }

        /// <summary>
        /// Returns the SensorId of the first match in list order, or 0 when none matches. A sensor
        /// with SensorId 0 therefore reads the same as no sensor.
        /// </summary>
        private int firstSensorId(Predicate<fmSensor> match)
        {
            fmSensor s = Sensors.Find(match);
            return s == null ? 0 : s.SensorId;
        }

        /// <summary>
        /// Номер первого аналогового датчика топлива (0 - нет)
        /// </summary>
        public int hasFuelSensor() { return firstSensorId(s => s.SensorType == fmSensorTypeEnum.ST_Fuel); }
        /// <summary>
        /// Номер первого счетчика, настроенного как датчик топлива (0 - нет)
        /// </summary>
        public int hasFuelCounter() { return firstSensorId(s => s.SensorType == fmSensorTypeEnum.ST_Counter && ((fmCounterSensorClass)s).realSensorType == fmSensorTypeEnum.ST_Fuel); }
        /// <summary>
        /// CAN fuel level and CAN tank sensors are looked up separately. The RS232 check accepts
        /// both the StrelaD232 and LLS types, and the weight check accepts both analog and CAN
        /// weight.
        /// </summary>
        public int hasFuelCAN() { return firstSensorId(s => s.SensorType == fmSensorTypeEnum.ST_CANFuel); }
        public int hasFuelTankCAN() { return firstSensorId(s => s.SensorType == fmSensorTypeEnum.ST_CANFuelTank); }
        public int hasFuelRS232() { return firstSensorId(s => s.SensorType == fmSensorTypeEnum.ST_StrelaD232 || s.SensorType == fmSensorTypeEnum.ST_LLS); }
        public int hasFuelTankRFID() { return firstSensorId(s => s.SensorType == fmSensorTypeEnum.ST_TankFuel); }
        public int hasWeightSensor() { return firstSensorId(s => s.SensorType == fmSensorTypeEnum.ST_Weight || s.SensorType == fmSensorTypeEnum.ST_CANWeight); }
        /// <summary>
        /// Thermal sensors of three types count here. This method and hasCompositSensor answer yes
        /// or no, while the int variants return a SensorId.
        /// </summary>
        public bool hasTermoSensor() { return Sensors.Exists(s => s.SensorType == fmSensorTypeEnum.ST_Term || s.SensorType == fmSensorTypeEnum.ST_1WireTerm || s.SensorType == fmSensorTypeEnum.ST_CANTermo); }
        public int hasGSMSensor() { return firstSensorId(s => s.SensorType == fmSensorTypeEnum.ST_GSM); }
        public bool hasMotoHoursSensor() { return firstSensorId(s => s.SensorType == fmSensorTypeEnum.ST_MotorWatch || s.SensorType == fmSensorTypeEnum.ST_CANMoto) > 0; }
        public bool hasCompositSensor() { return Sensors.Exists(s => s.SensorType == fmSensorTypeEnum.ST_Composit); }

        /// <summary>
        /// Объект передает координаты (все классы терминалов, кроме неизвестного)
        /// </summary>
        public bool hasGPS()
        {
            return ClassType != fmObjectClassEnum.UNKNOWN;
        }

        /// <summary>
        /// Активен ли датчик зажигания в пакете
        /// </summary>
        public bool isBaseSensorActive(Terminal_Paket tp)
        {
            // Without a packet, its input data or a positive BaseSensorId, ignition counts as off.
            if (tp == null || tp.IOData == null || BaseSensorId <= 0)
                return false;
            fmSensor s = getSensor(BaseSensorId);
            // Ids 1..8 are analog inputs. A sensor set up as digital or moto-hours reads the same
            // input as a digital bit. Otherwise the analog value, calibrated first for ST_Analog
            // sensors, counts as on above 7: a value of 12.4 gives true and 5 gives false.
            if (BaseSensorId <= getAnalogCount)
            {
                if (s != null && (s.SensorType == fmSensorTypeEnum.ST_Digital || s.SensorType == fmSensorTypeEnum.ST_MotorWatch))
                    return tp.IOData.getDigitInputValue(BaseSensorId);
                double v = tp.IOData.getAnalogInputValue(BaseSensorId);
                if (s != null && s.SensorType == fmSensorTypeEnum.ST_Analog)
                    v = ((fmAnalogSensor)s).getCalibrValue(v);
                return v > 7;
            }
            // Ids 9..19 are digital inputs shifted by getDelta, so BaseSensorId 10 reads digital
            // input 2.
            if (BaseSensorId < 20)
                return tp.IOData.getDigitInputValue(BaseSensorId - getDelta);
            // Id 21 means external supply voltage above 7. Id 20 and every id above 21 give false.
            if (BaseSensorId == 21)
                return tp.TerminalInfo.ExtPower > 7;
            return false;
        }

        /// <summary>
        /// Работает ли двигатель: по датчику зажигания, а без него - по скорости выше порога стоянки
        /// </summary>
        public bool isMotorOn(Terminal_Paket tp)
        {
            if (tp == null) return false;
            if (BaseSensorId > 0)
                return isBaseSensorActive(tp);
            // Speed must be strictly above correctSpeed: with the default 2, speed 2 is off and 3
            // is on. A packet without GPS data counts as off.
            return tp.GPSData != null && tp.GPSData.Speed > correctSpeed;
        }

        /// <summary>
        /// Попадает ли момент time (местное время объекта) в рабочее время startWork..stopWork
        /// </summary>
        public bool isWorkTime(DateTime time, double hoursToUtc)
        {
            // Only the time of day is kept, after conversion to local time and a shift by
            // hoursToUtc. The shift can wrap past midnight, e.g. 22:00 plus 3 hours gives 01:00.
            TimeSpan start = startWork.ToLocalTime().AddHours(hoursToUtc).TimeOfDay;
            TimeSpan stop = stopWork.ToLocalTime().AddHours(hoursToUtc).TimeOfDay;
            TimeSpan t = time.TimeOfDay;
            // When start is after stop, the working period crosses midnight: with 22:00–06:00,
            // 23:00 and 05:00 are inside and 12:00 is not. Equal bounds give an empty period.
            if (start <= stop)
                return t >= start && t < stop;
            return t >= start || t < stop;
        }
        #endregion

        #region Смены
        /// <summary>
        /// Places shift s on the given day. An end at or before the begin falls on the next day, so
        /// 20:00–08:00 runs into the following morning and equal times give a 24-hour shift. It
        /// always returns true.
        /// </summary>
        private bool shiftAt(fmShift s, DateTime day, out DateTime begin, out DateTime end)
        {
            begin = day.Date + s.shift_BT.TimeOfDay;
            end = day.Date + s.shift_ET.TimeOfDay;
            if (end <= begin) end = end.AddDays(1);
            return true;
        }

        /// <summary>
        /// Начало смены, которая идет в момент time или начинается после него (не раньше time);
        /// end и name - конец и имя этой смены. Нет смен - end = DateTime.MinValue.
        /// </summary>
        public DateTime getEditStartShiftTime(DateTime time, out DateTime end, out string name)
        {
            end = DateTime.MinValue;
            name = "";
            DateTime best = DateTime.MaxValue;
            // Shifts are placed on yesterday, today and tomorrow, so a night shift begun yesterday
            // and the first shift of tomorrow are both found. A shift already over at time is
            // skipped, and one already running counts as starting at time itself.
            for (int d = -1; d <= 1; d++)
            {
                foreach (fmShift s in Shifts)
                {
                    DateTime b, e;
                    shiftAt(s, time.Date.AddDays(d), out b, out e);
                    if (e <= time) continue;
                    DateTime st = b < time ? time : b;
                    // The strict comparison keeps the first candidate on ties, which means the
                    // earlier day and then list order. Example: with shifts 08:00–20:00 and
                    // 20:00–08:00 and time 10:00, the day shift gives 10:00 with end 20:00 and
                    // beats the night shift at 20:00.
                    if (st < best)
                    {
                        best = st;
                        end = e;
                        name = s.Name;
                    }
                }
            }
            // With at least one shift, tomorrow's copy always qualifies. So only an empty Shifts
            // list returns time itself, with end MinValue and an empty name.
            return best == DateTime.MaxValue ? time : best;
        }

        /// <summary>
        /// Конец смены, которая идет в момент time (если нет - сам time)
        /// </summary>
        public DateTime getEditStopShiftTime(DateTime time)
        {
            // Only yesterday and today are tried, which covers a shift crossing midnight. The
            // first shift found with begin <= time < end wins, so overlapping shifts resolve
            // yesterday first and then by list order.
            for (int d = -1; d <= 0; d++)
            {
                foreach (fmShift s in Shifts)
                {
                    DateTime b, e;
                    shiftAt(s, time.Date.AddDays(d), out b, out e);
                    if (b <= time && time < e)
                        return e;
                }
            }
            return time;
        }
        #endregion

        #region Дрожание GPS
        private bool isFluctuation(double prevLat, double prevLon, double prevAlt, double lat, double lon, double alt, double speed)
        {
            // Any speed at or above correctSpeed is real movement. A slower point counts as jitter
            // only when its distance to the previous point is below correctDist.
            if (speed >= correctSpeed) return false;
            double diff = new CountDistanceClass().Distance(lat, lon, prevLat, prevLon, alt, prevAlt);
            return diff < correctDist;
        }

        /// <summary>
        /// Если now почти не сдвинулся от prev (скорость ниже correctSpeed и смещение меньше correctDist м),
        /// переносит в now координаты prev и обнуляет скорость. Возвращает true, если исправил.
        /// </summary>
        public bool ExcludeGPSFluctuation(Terminal_Paket prev, ref Terminal_Paket now)
        {
            if (prev == null || now == null || prev.GPSData == null || now.GPSData == null)
                return false;
            // Only two valid fixes are compared; any fix not marked valid is left untouched.
            if (prev.GPSData.State != GPSstate.GPS_valid || now.GPSData.State != GPSstate.GPS_valid)
                return false;
            if (!isFluctuation(prev.GPSData.Latitude, prev.GPSData.Longitude, prev.GPSData.Altitude,
                now.GPSData.Latitude, now.GPSData.Longitude, now.GPSData.Altitude, now.GPSData.Speed))
                return false;
            // Latitude, longitude, heading and a zero speed come from prev; altitude stays as it
            // was in now.
            now.GPSData.Latitude = prev.GPSData.Latitude;
            now.GPSData.Longitude = prev.GPSData.Longitude;
            now.GPSData.Direction = prev.GPSData.Direction;
            now.GPSData.Speed = 0;
            return true;
        }

        /// <summary>
        /// Убирает дрожание координат на стоянках в списке пакетов (список меняется на месте и возвращается)
        /// </summary>
        public List<Terminal_Paket> ExcludeGPSFluctuation(List<Terminal_Paket> pakets)
        {
            if (pakets == null) return pakets;
            Terminal_Paket prev = null;
            for (int i = 0; i < pakets.Count; i++)
            {
                Terminal_Paket p = pakets[i];
                // Null packets and packets without a valid fix are skipped and never become prev.
                if (p == null || p.GPSData == null || p.GPSData.State != GPSstate.GPS_valid)
                    continue;
                // prev is the last valid packet after its own correction, and the packets are
                // objects, so corrections land in the list. A run of jitter therefore stays pinned
                // to its first point, and drift is measured from that anchor. Slow points 8, 16
                // and 24 away from it with correctDist 20: the first two snap back and the third
                // is kept.
                if (prev != null)
                    ExcludeGPSFluctuation(prev, ref p);
                prev = p;
            }
            return pakets;
        }

        /// <summary>
        /// То же для точек трека
        /// </summary>
        public List<fmTrackPoint> ExcludeGPSFluctuation(List<fmTrackPoint> points)
        {
            if (points == null) return points;
            fmTrackPoint prev = null;
            for (int i = 0; i < points.Count; i++)
            {
                fmTrackPoint p = points[i];
                if (p == null) continue;
                // Track points carry no fix state or altitude. Every non-null point takes part,
                // and the distance is computed with altitude 0 for both points.
                if (prev != null && isFluctuation(prev.Lat, prev.Lon, 0, p.Lat, p.Lon, 0, p.speed))
                {
                    p.Lat = prev.Lat;
                    p.Lon = prev.Lon;
                    p.speed = 0;
                }
                prev = p;
            }
            return points;
        }
        #endregion

        /// <summary>
        /// Тревога потери связи: если от объекта нет данных дольше PollTimeout*10 минут,
        /// датчики GSM открывают тревогу отключения
        /// </summary>
        public void AlarmOnDisconnect(ref MySqlConnection conn, long LastCoordId, DateTime LastCoordTime, PaketType pakType)
        {
            // Compared against DateTime.Now, so LastCoordTime must be on the same local clock.
            // PollTimeout 1 allows 10 minutes, and exactly at the limit nothing happens.
            if ((DateTime.Now - LastCoordTime).TotalMinutes <= PollTimeout * 10)
                return;
            for (int i = 0; i < Sensors.Count; i++)
            {
                if (Sensors[i].SensorType == fmSensorTypeEnum.ST_GSM)
                {
                    // Each GSM sensor gets the current IMEI before it is told of the disconnect.
                    // Every ST_GSM sensor is cast to fmGSMSensor here.
                    Sensors[i].ObjectIMEI = IMEI;
                    ((fmGSMSensor)Sensors[i]).onDisconnectingTerminal(this);
                }
            }
        }

        #region Фабрики
        /// <summary>
        /// Пустая карта нужного класса терминала
        /// </summary>
        public static fmObject createObject(fmObjectClassEnum classType)
        {
            // Each listed class maps to its own card type. Any other value, UNKNOWN included,
            // gives a plain fmObject carrying that class type, so hasGPS still reports by class.
            switch (classType)
            {
                case fmObjectClassEnum.OC_Fort300: return new fmFort300();
                case fmObjectClassEnum.OC_Fort200: return new fmFort200();
                case fmObjectClassEnum.OC_Fort111: return new fmFort111();
                case fmObjectClassEnum.OC_AT300: return new fmMorionAT300();
                case fmObjectClassEnum.OC_AT200: return new fmMorionAT200();
                case fmObjectClassEnum.OC_TR102: return new fmGlobalSatTR102();
                case fmObjectClassEnum.OC_BM: return new AcademyMBF();
                case fmObjectClassEnum.OC_Hiton: return new fmHiton();
                case fmObjectClassEnum.OC_TR151: return new fmGlobalSatTR151();
                case fmObjectClassEnum.OC_NUC051: return new fmNUC051Class();
                case fmObjectClassEnum.OC_Granit: return new fmGranit();
                case fmObjectClassEnum.OC_Locarus: return new fmLocarus();
                case fmObjectClassEnum.OC_TeltonikaFM4: return new fmTeltonikaFM4();
                case fmObjectClassEnum.OC_IntelliTracX8: return new fmIntelliTracX8();
                case fmObjectClassEnum.OC_AVL: return new fmAVL();
                case fmObjectClassEnum.OC_TR203: return new fmGlobalSatTR203();
                case fmObjectClassEnum.OC_NaviTechB2: return new fmNaviTechB2();
                case fmObjectClassEnum.OC_TK102: return new fmTK102();
                case fmObjectClassEnum.OC_TeltonikaGH12: return new fmTeltonikaGH12();
                case fmObjectClassEnum.OC_WebTerminal: return new fmWebTerminal();
                case fmObjectClassEnum.OC_VT310: return new fmVT310();
                case fmObjectClassEnum.OC_AutografV7: return new fmAutoGrafV7();
                case fmObjectClassEnum.OC_SkyAndroid: return new fmSkyAndroid();
                case fmObjectClassEnum.OC_ASC6: return new fmASC6Class();
                case fmObjectClassEnum.OC_RosNavi: return new fmRosNavi();
                case fmObjectClassEnum.OC_PriteZoV7: return new fmPriteZoV7();
                case fmObjectClassEnum.OC_Autopeleng: return new fmAutopeleng();
                case fmObjectClassEnum.OC_IntelliTracA1: return new fmIntelliTracA1();
                case fmObjectClassEnum.OC_GalileoSky: return new fmGalileoSky();
                case fmObjectClassEnum.OC_STATT: return new fmSTATTClass();
                case fmObjectClassEnum.OC_MelviNorNeo: return new fmMelviNorNeo();
            }
            fmObject o = new fmObject();
            o.ClassType = classType;
            return o;
        }

        /// <summary>
        /// Загружает объект по IMEI в карту его класса; null - нет такого объекта или ошибка
        /// </summary>
        public fmObject loadObject(string IMEI, ref MySqlConnection conn)
        {
            try
            {
                // Only uid and classtype are read here; the chosen subclass reads the full row
                // again. The lookup matches the IMEI exactly as stored, type prefix included.
                MySqlDataAdapter da = new MySqlDataAdapter("select uid,classtype from fm_object where imei=@imei limit 1", conn);
                da.SelectCommand.Parameters.AddWithValue("@imei", IMEI ?? "");
                DataTable dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count == 0)
                    return null;
                // This instance is not filled; the result is a new object of the stored class.
                return loadObject(Convert.ToInt64(dt.Rows[0]["uid"]), (fmObjectClassEnum)Convert.ToInt32(dt.Rows[0]["classtype"]), ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return null;
        }

        /// <summary>
        /// Загружает объект uid в карту класса classType; null при ошибке
        /// </summary>
        public fmObject loadObject(long uid, fmObjectClassEnum classType, ref MySqlConnection conn)
        {
            // createObject picks the subclass first, so its loadObject override is the one that
            // runs.
            fmObject obj = createObject(classType);
            obj.Uid = uid;
            if (!obj.loadObject(ref conn))
                return null;
            return obj;
        }
        #endregion

        #region База данных
        private static string quote(string table)
        {
            // Table names are built from an IMEI, so the name is wrapped in backticks with inner
            // backticks doubled: a`b becomes `a``b`.
            return "`" + table.Replace("`", "``") + "`";
        }

        /// <summary>
        /// Загружает объект по Uid: поля fm_object, датчики, команды и смены
        /// </summary>
        public virtual bool loadObject(ref MySqlConnection conn)
        {
            try
            {
                // The connection is opened here if needed and left open for the caller.
                if (conn.State != ConnectionState.Open) conn.Open();
                MySqlDataAdapter da = new MySqlDataAdapter("select * from fm_object where uid=@uid", conn);
                da.SelectCommand.Parameters.AddWithValue("@uid", Uid);
                DataTable dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count == 0)
                    return false;
                readRow(dt.Rows[0]);

                // The same adapter and its @uid parameter are reused for the sensor and command
                // queries.
                Sensors = new List<fmSensor>();
                da.SelectCommand.CommandText = "select uid,sensortype from fm_sensor where fm_objectid=@uid order by sensorid";
                DataTable ds = new DataTable();
                da.Fill(ds);
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    // Each sensor is created from its stored type and then loads its own data by
                    // uid. A sensor that fails is logged and skipped, so the object still loads
                    // without it.
                    fmSensor s = fmSensor.createSensor((fmSensorTypeEnum)Convert.ToInt32(ds.Rows[i]["sensortype"]));
                    s.Uid = Convert.ToInt64(ds.Rows[i]["uid"]);
                    string err = s.loadSensor(ref conn);
                    if (err != null)
                    {
                        fmServer.AddToLog(string.Format("Датчик {0} объекта {1}: {2}", s.Uid, Name, err));
                        continue;
                    }
                    s.ObjectIMEI = IMEI;
                    Sensors.Add(s);
                }

                Commands = new List<fmCommand>();
                da.SelectCommand.CommandText = "select * from fm_command where objectid=@uid order by uid";
                DataTable dc = new DataTable();
                da.Fill(dc);
                for (int i = 0; i < dc.Rows.Count; i++)
                {
                    fmCommand c = new fmCommand();
                    c.Uid = Convert.ToInt64(dc.Rows[i]["uid"]);
                    c.Code = dc.Rows[i]["code"].ToString();
                    c.Description = dc.Rows[i]["description"].ToString();
                    Commands.Add(c);
                }

                // Shifts load in their own try, so a shift error is reported but the object still
                // counts as loaded. A null result becomes an empty list.
                Shifts = new List<fmShift>();
                try
                {
                    Shifts = new fmShift().SelectShift(ref conn, Uid) ?? new List<fmShift>();
                }
                catch (Exception e)
                {
                    fmServer.OnError(e);
                }
                return true;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return false;
        }

        private void readRow(DataRow r)
        {
            DataColumnCollection c = r.Table.Columns;
            Name = r["name"].ToString();
            Phone = r["phone"].ToString();
            IMEI = r["imei"].ToString();
            Virt_IMEI = r["virt_imei"].ToString();
            Description = r["description"].ToString();
            Type = (fmObjectTypeEnum)fmSensor.toInt(r["objtype"], 0);
            ClassType = (fmObjectClassEnum)fmSensor.toInt(r["classtype"], (int)ClassType);
            ExtPwrNorm = toDouble(r["extpwrnorm"], 12);
            PollTimeout = fmSensor.toInt(r["polltimeout"], 1);
            GroupId = r["groupid"] == DBNull.Value ? -1 : Convert.ToInt64(r["groupid"]);
            StateNumber = r["statenumber"].ToString();
            GarageNumber = r["garagenumber"].ToString();
            Model = r["model"].ToString();
            BaseSensorId = fmSensor.toInt(r["basesensorid"], 0);
            ObjectColor = r["objcolor"].ToString();
            VIN = r["vin"].ToString();
            FIO = r["fio"].ToString();
            SummerFuelCost = toDouble(r["summerfuel"], 0);
            WinterFuelCost = toDouble(r["winterfuel"], 0);
            BeginSummer = fmSensor.toInt(r["beginsummer"], 4);
            EndSummer = fmSensor.toInt(r["endsummer"], 10);
            MotoHoursFuel = toDouble(r["motohoursfuel"], 0);
            correctSpeed = fmSensor.toInt(r["c_speed"], 2);
            correctDist = fmSensor.toInt(r["c_dist"], 20);
            correctMaxSpeed = fmSensor.toInt(r["c_max_speed"], 200);
            useCorrectMaxSpeed = fmSensor.toBool(r["c_use_speed"]);
            useCorrectMotoSens = fmSensor.toBool(r["c_use_moto"]);
            useSpeedforDist = fmSensor.toBool(r["speed_dist"]);
            fuelingQualifier = toDouble(r["qualif"], 3.5);
            owner_phone = r["owner_phone"].ToString();
            driver_fio = r["driver_fio"].ToString();
            driver_phone = r["driver_phone"].ToString();
            cargo = r["cargo"].ToString();
            destination = r["destin"].ToString();
            dopDeviceSensorId = fmSensor.toInt(r["dop_device"], -1);
            useRealHolostHod = fmSensor.toBool(r["realxx"]);
            kz_debit = toDouble(r["kz_debit"], 0);
            kz_loadGsm = toDouble(r["kz_load_gsm"], 0);
            kz_rateGsm = toDouble(r["kz_rate_gsm"], 0);
            // Calculation settings are read only when the table has the summ_telt column;
            // otherwise these fields keep their defaults.
            if (c.Contains("summ_telt"))
            {
                summTeltCount = fmSensor.toBool(r["summ_telt"]);
                summAnalogFuel = fmSensor.toBool(r["summ_analog"]);
                summLLS = fmSensor.toBool(r["summ_lls"]);
                summTankFuel = fmSensor.toBool(r["summ_tank"]);
                summAnalogWeight = fmSensor.toBool(r["summ_weight"]);
                distOnOdo = fmSensor.toBool(r["dist_odo"]);
                useAltitudeForDist = fmSensor.toBool(r["dist_alt"]);
                distanceQualifier = toDouble(r["dist_qualif"], 0);
                motoHoursQualifier = toDouble(r["moto_qualif"], 0);
                fuelingsOnlyOnParking = fmSensor.toBool(r["fuel_park"]);
                weightsOnlyOnParking = fmSensor.toBool(r["weight_park"]);
                controlZaprSliv = fmSensor.toBool(r["zs_control"]);
                zaprSlivMinutes = fmSensor.toInt(r["zs_minutes"], 0);
                zaprSlivProcent = toDouble(r["zs_procent"], 0);
                generateTaskAlarm = fmSensor.toBool(r["task_alarm"]);
                notCountDistFuel = fmSensor.toBool(r["no_dist_fuel"]);
                // MySQL TIME values arrive as TimeSpan and are added to today's date; only the
                // time of day is used afterwards.
                if (r["start_work"] != DBNull.Value) startWork = DateTime.Today + (TimeSpan)r["start_work"];
                if (r["stop_work"] != DBNull.Value) stopWork = DateTime.Today + (TimeSpan)r["stop_work"];
            }
        }

        private static double toDouble(object o, double def)
        {
            // null and DBNull both fall back to def.
            if (o == null || o == DBNull.Value) return def;
            return Convert.ToDouble(o);
        }

        /// <summary>
        /// Column order here must match the values array in addParameters one for one. saveObject
        /// and updateObject build their SQL from this list, so a new column needs an entry in both
        /// places.
        /// </summary>
        private const string objectColumns = "name,phone,imei,virt_imei,description,objtype,classtype,extpwrnorm,polltimeout,groupid,statenumber,garagenumber,model,basesensorid,objcolor,vin,fio,summerfuel,winterfuel,beginsummer,endsummer,motohoursfuel,c_speed,c_dist,c_max_speed,c_use_speed,c_use_moto,speed_dist,qualif,owner_phone,driver_fio,driver_phone,cargo,destin,dop_device,realxx,kz_debit,kz_load_gsm,kz_rate_gsm,summ_telt,summ_analog,summ_lls,summ_tank,summ_weight,dist_odo,dist_alt,dist_qualif,moto_qualif,fuel_park,weight_park,zs_control,zs_minutes,zs_procent,task_alarm,no_dist_fuel,start_work,stop_work";

        private void addParameters(MySqlCommand cmd)
        {
            // Booleans are stored as 1 or 0, null strings as empty ones, and the work times as
            // time of day only.
            object[] values = {
                Name ?? "", Phone ?? "", IMEI ?? "", Virt_IMEI ?? "", Description ?? "", (int)Type, (int)ClassType, ExtPwrNorm, PollTimeout, GroupId,
                StateNumber ?? "", GarageNumber ?? "", Model ?? "", BaseSensorId, ObjectColor ?? "", VIN ?? "", FIO ?? "", SummerFuelCost, WinterFuelCost, BeginSummer,
                EndSummer, MotoHoursFuel, correctSpeed, correctDist, correctMaxSpeed, useCorrectMaxSpeed ? 1 : 0, useCorrectMotoSens ? 1 : 0, useSpeedforDist ? 1 : 0, fuelingQualifier, owner_phone ?? "",
                driver_fio ?? "", driver_phone ?? "", cargo ?? "", destination ?? "", dopDeviceSensorId, useRealHolostHod ? 1 : 0, kz_debit, kz_loadGsm, kz_rateGsm, summTeltCount ? 1 : 0,
                summAnalogFuel ? 1 : 0, summLLS ? 1 : 0, summTankFuel ? 1 : 0, summAnalogWeight ? 1 : 0, distOnOdo ? 1 : 0, useAltitudeForDist ? 1 : 0, distanceQualifier, motoHoursQualifier, fuelingsOnlyOnParking ? 1 : 0, weightsOnlyOnParking ? 1 : 0,
                controlZaprSliv ? 1 : 0, zaprSlivMinutes, zaprSlivProcent, generateTaskAlarm ? 1 : 0, notCountDistFuel ? 1 : 0, startWork.TimeOfDay, stopWork.TimeOfDay };
            string[] cols = objectColumns.Split(',');
            // Each parameter is named @ plus its column name, which is what the insert and update
            // texts expect.
            for (int i = 0; i < cols.Length; i++)
                cmd.Parameters.AddWithValue("@" + cols[i], values[i]);
        }

        /// <summary>
        /// Создает таблицы объекта: трек fm_t{IMEI}, точки тревог fm_a{IMEI}, входящие пакеты fm_p{IMEI}
        /// </summary>
        public static void createObjectTables(MySqlConnection conn, string imei)
        {
            MySqlCommand cmd = new MySqlCommand("", conn);
            // "create table if not exists" leaves existing tables and their rows as they are, so
            // the call can repeat on every update.
            cmd.CommandText = string.Format("create table if not exists {0} (uid bigint AUTO_INCREMENT, paket blob, eventtime datetime, coordtype char(3) default '000', lat double default 0, lon double default 0, has_gps tinyint(1) default 0, has_io tinyint(1) default 0, PRIMARY KEY (uid), index time_idx(eventtime)) CHARACTER SET=utf8", quote("fm_t" + imei));
            cmd.ExecuteNonQuery();
            cmd.CommandText = string.Format("create table if not exists {0} (alarmid bigint, coordid bigint, eventtime datetime, sensorid bigint default 0, index alarm_idx(alarmid), index time_idx(eventtime), index sens_idx(sensorid)) CHARACTER SET=utf8", quote("fm_a" + imei));
            cmd.ExecuteNonQuery();
            cmd.CommandText = string.Format("create table if not exists {0} (eventid bigint AUTO_INCREMENT, paket blob, eventtime datetime, online tinyint(1) default 1, PRIMARY KEY (eventid)) CHARACTER SET=utf8", quote("fm_p" + imei));
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Each sensor is tied to this object's Uid and IMEI before saving. A sensor error is
        /// turned into an exception for the caller's catch.
        /// </summary>
        private void saveSensorsAndCommands(ref MySqlConnection conn)
        {
            for (int i = 0; i < Sensors.Count; i++)
            {
                Sensors[i].fmObjectId = Uid;
                Sensors[i].ObjectIMEI = IMEI;
                string err = Sensors[i].saveSensor(ref conn);
                if (err != null) throw new Exception(err);
            }
            saveCommands(conn);
        }

        private void saveCommands(MySqlConnection conn)
        {
            // All commands of the object are deleted and inserted again, so each command gets a
            // new Uid from LAST_INSERT_ID.
            MySqlCommand cmd = new MySqlCommand("delete from fm_command where objectid=@objectid", conn);
            cmd.Parameters.AddWithValue("@objectid", Uid);
            cmd.ExecuteNonQuery();
            cmd.CommandText = "insert into fm_command (objectid,code,description) values (@objectid,@code,@description)";
            for (int i = 0; i < Commands.Count; i++)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@objectid", Uid);
                cmd.Parameters.AddWithValue("@code", Commands[i].Code ?? "");
                cmd.Parameters.AddWithValue("@description", Commands[i].Description ?? "");
                cmd.ExecuteNonQuery();
                // CommandText switches to the id query and back each pass; parameters are cleared
                // at the top of every pass.
                cmd.CommandText = "select LAST_INSERT_ID()";
                Commands[i].Uid = Convert.ToInt64(cmd.ExecuteScalar());
                cmd.CommandText = "insert into fm_command (objectid,code,description) values (@objectid,@code,@description)";
            }
        }

        /// <summary>
        /// Приставка типа терминала к IMEI (как в fmServer.chacngeObjectIMEI): под IMEI с приставкой объект
        /// хранится в fm_object и его таблицах, их читает опрос; listener_table держит IMEI без приставки
        /// </summary>
        public static string getImeiPrefix(fmObjectClassEnum classType)
        {
            switch (classType)
            {
                case fmObjectClassEnum.OC_Hiton: return "hiton";
                case fmObjectClassEnum.OC_NUC051: return "nuc";
                case fmObjectClassEnum.OC_Autopeleng: return "ap";
                case fmObjectClassEnum.OC_AutografV7: return "agv7";
                case fmObjectClassEnum.OC_VT310: return "gtvt";
                case fmObjectClassEnum.OC_Granit: return "granit";
                case fmObjectClassEnum.OC_Locarus: return "loc";
                case fmObjectClassEnum.OC_STATT: return "statt";
                case fmObjectClassEnum.OC_IntelliTracX8: return "itx8";
            }
            return "";
        }

        /// <summary>
        /// Записывает новый объект (Uid получает значение из базы), его датчики и команды, и создает его таблицы;
        /// IMEI терминалов с приставкой типа получает эту приставку
        /// </summary>
        /// <returns>NULL, если успешно, иначе - сообщение об ошибке</returns>
        public virtual string saveObject()
        {
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // Other classes get an empty prefix, and StartsWith of an empty string is true, so
                // their IMEI is unchanged. For IntelliTrac X8, 123 becomes itx8123, while itx8123
                // stays as is. A null IMEI is left null.
                string prefix = getImeiPrefix(ClassType);
                if (IMEI != null && !IMEI.StartsWith(prefix))
                    IMEI = prefix + IMEI;
                conn.Open();
                // The values list repeats the column list with @ before each name, matching
                // addParameters.
                MySqlCommand cmd = new MySqlCommand(string.Format("insert into fm_object ({0}) values (@{1})", objectColumns, objectColumns.Replace(",", ",@")), conn);
                addParameters(cmd);
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                cmd.CommandText = "select LAST_INSERT_ID()";
                // Uid is read on the same connection right after the insert; the sensors and
                // commands saved next need it.
                Uid = Convert.ToInt64(cmd.ExecuteScalar());
                saveSensorsAndCommands(ref conn);
                createObjectTables(conn, IMEI);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Обновляет объект: строку fm_object, датчики (новые добавляет, убранные удаляет) и команды
        /// </summary>
        /// <returns>NULL, если успешно, иначе - сообщение об ошибке</returns>
        public virtual string updateObject(ref MySqlConnection conn)
        {
            string result = null;
            try
            {
                try
                {
                    // A trivial query tests the caller's connection. On any error a new connection
                    // is opened and handed back to the caller through ref.
                    new MySqlCommand("select version()", conn).ExecuteNonQuery();
                }
                catch
                {
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                }
                string[] cols = objectColumns.Split(',');
                for (int i = 0; i < cols.Length; i++)
                    cols[i] = cols[i] + "=@" + cols[i];
                // The SET list pairs each column with its same-named parameter, e.g. name=@name.
                MySqlCommand cmd = new MySqlCommand("update fm_object set " + string.Join(",", cols) + " where uid=@uid", conn);
                addParameters(cmd);
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.ExecuteNonQuery();

                List<long> keep = new List<long>();
                for (int i = 0; i < Sensors.Count; i++)
                {
                    Sensors[i].fmObjectId = Uid;
                    Sensors[i].ObjectIMEI = IMEI;
                    // Sensors with a positive Uid are updated and the rest inserted. Every
                    // resulting Uid goes into keep for the cleanup below.
                    string err = Sensors[i].Uid > 0 ? Sensors[i].updateSensor(ref conn) : Sensors[i].saveSensor(ref conn);
                    if (err != null) throw new Exception(err);
                    keep.Add(Sensors[i].Uid);
                }
                cmd.Parameters.Clear();
                cmd.CommandText = "select uid from fm_sensor where fm_objectid=@uid";
                cmd.Parameters.AddWithValue("@uid", Uid);
                DataTable dt = new DataTable();
                new MySqlDataAdapter(cmd).Fill(dt);
                // Rows of this object missing from keep are deleted together with their
                // fm_sensorpriority rows.
                foreach (DataRow r in dt.Rows)
                {
                    long su = Convert.ToInt64(r["uid"]);
                    if (keep.Contains(su)) continue;
                    MySqlCommand del = new MySqlCommand("delete from fm_sensorpriority where sensorid=@s; delete from fm_sensor where uid=@s", conn);
                    del.Parameters.AddWithValue("@s", su);
                    del.ExecuteNonQuery();
                }
                saveCommands(conn);
                // Tables for the current IMEI are created if they do not exist yet.
                createObjectTables(conn, IMEI);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            return result;
        }

        /// <summary>
        /// Удаляет объект, его датчики, команды и строку listener_table (трек объекта остается в его таблицах)
        /// </summary>
        /// <returns>NULL, если успешно, иначе - сообщение об ошибке</returns>
        public virtual string deleteObject()
        {
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                // Priorities are deleted first, because their subquery finds them through the
                // fm_sensor rows deleted next.
                MySqlCommand cmd = new MySqlCommand("delete from fm_sensorpriority where sensorid in (select uid from fm_sensor where fm_objectid=@uid)", conn);
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "delete from fm_sensor where fm_objectid=@uid";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "delete from fm_command where objectid=@uid";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "delete from listener_table where objectid=@uid";
                cmd.ExecuteNonQuery();
                // fm_object goes last, after every row that refers to its uid.
                cmd.CommandText = "delete from fm_object where uid=@uid";
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }
        #endregion

        public override string ToString()
        {
            return Name;
        }
    }
}
