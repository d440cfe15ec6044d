/*
 * Builds an overview report for one tracked object over a time range, plus helpers that measure
 * how long, and how many times, its extra-device sensor was in alarm. getOverviewObjectReport
 * loads the object's stored packets in ascending time order and parses each one. It shifts packet
 * times into the requested zone, then derives distance, speeds, run time, extra-device time, fuel
 * totals, fuelings, moto hours, norm fuel and parking time from that one packet list. The
 * work-time and action-count methods walk the packets, decide alarm per packet with
 * getSensorsAlarm or a composite sensor's isAlarm, and turn contiguous alarm runs into hours or a
 * count. Composite sensors also use the allowed- and forbidden-zone features read from
 * fm_alarmfeature. The shared needStopReport flag is polled in the long loops so a report can stop
 * early, and failures go to fmServer.OnError or fmServer.AddToLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data;
using MySql.Data.MySqlClient;
using LanviNo;
using System.Data;

namespace FM_Library
{
    public partial class fmReportsClass
    {
        /// <summary>
        /// Returns true when the sensor counts as in alarm for this packet. For most types that
        /// means the priority from the sensor's own table is below P_Normal. Any exception is logged
        /// under the sensor type name, and the value of alarm at that moment is returned.
        /// </summary>
        private bool getSensorsAlarm(Terminal_Paket tp, ref fmObject obj, fmSensor sens)
        {
            // Starts false, so a sensor type with no case in the switch, or an exception thrown
            // before any assignment, yields no alarm.
            bool alarm = false;

            // When a case finds no data block and does not fall back to LastPriority, pr keeps
            // this initial value, and the alarm result then depends on how P_NotConnect is ordered
            // against P_Normal.
            fmPriorityEnum pr = fmPriorityEnum.P_NotConnect;
            // Captured before the try so the catch block can name the sensor type in the log line.
            string sensorTypeName = sens.SensorType.ToString();

            // Computed once per call; the ExtPwrDepend checks below use it to force alarm back to
            // false while a dependent sensor's external power is off.
            bool extPwr_on = fmUtils.checkSensorOnPower(obj, sens.SensorId, tp);
            // Subtracted from SensorId to get the input index for the digital and motor-watch
            // cases.
            int delta = obj.getDelta;

            string comment = "";

            // Any exception in a case, for example a failed cast when the sensor object is not the
            // subclass its SensorType implies, is logged and the current value of alarm is
            // returned.
            try
            {
                // Most cases follow one pattern: read a raw value from the packet, pass it through
                // the sensor's calibration, map it to a priority, and raise alarm when that
                // priority is below P_Normal.
                switch (sens.SensorType)
                {
                    case fmSensorTypeEnum.ST_Velocity:
                        {
                            if (tp.GPSData != null)
                            {
                                // Speed goes to the priority table as read, with no calibration
                                // step.
                                pr = ((fmVelocitySensor)sens).Priority.getPriority(tp.GPSData.Speed, out comment);
                                if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            }
                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                        }
                        break;

                    case fmSensorTypeEnum.ST_Fuel:
                        {
                            double value;
                            if (tp.IOData != null)
                            {
                                // The analog input is selected directly by SensorId, then
                                // calibrated before the priority lookup.
                                value = tp.IOData.getAnalogInputValue(sens.SensorId);
                                value = ((fmFuelSensor)sens).getCalibrValue(value);
                                pr = ((fmFuelSensor)sens).Priority.getPriority(value, out comment);
                            }
                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            // Applied after the priority check, so a power-dependent sensor never
                            // reports alarm while external power is off, however low its priority.
                            if (((fmFuelSensor)sens).ExtPwrDepend && !extPwr_on) alarm = false;
                        }
                        break;

                    case fmSensorTypeEnum.ST_Weight:
                        {
                            double value;
                            if (tp.IOData != null)
                            {
                                value = tp.IOData.getAnalogInputValue(sens.SensorId);
                                value = ((fmWeightSensor)sens).getCalibrValue(value);
                                pr = ((fmWeightSensor)sens).Priority.getPriority(value, out comment);
                            }
                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            if (((fmWeightSensor)sens).ExtPwrDepend && !extPwr_on) alarm = false;
                        }
                        break;

                    case fmSensorTypeEnum.ST_TankFuel:
                        {
                            double value;
                            if (tp.IOData != null)
                            {
                                value = tp.IOData.getAnalogInputValue(sens.SensorId);
                                value = ((fmTankFuelSensor)sens).getCalibrValue(value);
                                pr = ((fmTankFuelSensor)sens).Priority.getPriority(value, out comment);
                            }
                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            if (((fmTankFuelSensor)sens).ExtPwrDepend && !extPwr_on) alarm = false;

                        }
                        break;

                    case fmSensorTypeEnum.ST_StrelaD232:
                        {
                            double value;
                            if (tp.ExtendedData != null)
                            {
                                value = tp.ExtendedData.getDUTstrelaD232();
                                // A reading of -1 is treated as no value, and the priority last
                                // stored on the sensor is reused instead of calibrating -1.
                                if (value == -1)
                                {
                                    pr = ((fmRS232Sensor)sens).LastPriority;
                                }
                                else
                                {
                                    value = ((fmRS232Sensor)sens).getCalibrValue(value);
                                    pr = ((fmRS232Sensor)sens).Priority.getPriority(value, out comment);
                                }
                            }
                            else
                                pr = ((fmRS232Sensor)sens).LastPriority;
                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            if (((fmRS232Sensor)sens).ExtPwrDepend && !extPwr_on) alarm = false;
                        }
                        break;

                    case fmSensorTypeEnum.ST_LLS:
                        {
                            double value;
                            if (tp.ExtendedData != null)
                            {
                                // The LLS overload picks which level sensor's reading to return
                                // through lls_number; -1 again means no reading.
                                value = tp.ExtendedData.getDUTstrelaD232((((fmLLSSensor)sens).lls_number));
                                if (value == -1)
                                {
                                    pr = ((fmLLSSensor)sens).LastPriority;
                                }
                                else
                                {
                                    value = ((fmLLSSensor)sens).getCalibrValue(value);
                                    pr = ((fmLLSSensor)sens).Priority.getPriority(value, out comment);
                                }
                            }
                            else
                                pr = ((fmLLSSensor)sens).LastPriority;
                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            if (((fmLLSSensor)sens).ExtPwrDepend && !extPwr_on) alarm = false;
                        }
                        break;

                    case fmSensorTypeEnum.ST_Analog:
                        {
                            double value;
                            if (tp.IOData != null)
                            {
                                // When IOData is missing, this and the following analog-style
                                // cases fall back to LastPriority rather than keeping the initial
                                // pr.
                                value = tp.IOData.getAnalogInputValue(sens.SensorId);
                                value = ((fmAnalogSensor)sens).getCalibrValue(value);
                                pr = ((fmAnalogSensor)sens).Priority.getPriority(value, out comment);
                            }
                            else
                                pr = ((fmAnalogSensor)sens).LastPriority;

                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            if (((fmAnalogSensor)sens).ExtPwrDepend && !extPwr_on) alarm = false;
                        }
                        break;

                    case fmSensorTypeEnum.ST_Term:
                        {
                            double value;
                            if (tp.IOData != null)
                            {
                                value = tp.IOData.getAnalogInputValue(sens.SensorId);
                                value = ((fmTermoSensor)sens).getCalibrValue(value);
                                pr = ((fmTermoSensor)sens).Priority.getPriority(value, out comment);
                            }
                            else
                                pr = ((fmTermoSensor)sens).LastPriority;

                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            if (((fmTermoSensor)sens).ExtPwrDepend && !extPwr_on) alarm = false;
                        }
                        break;

                    case fmSensorTypeEnum.ST_1WireTerm:
                        {
                            double value;
                            if (tp.IOData != null)
                            {
                                // The thermo input index is SensorId minus 56, so SensorId 57
                                // reads thermo input 1; a NaN reading falls back to LastPriority.
                                value = tp.IOData.getThermoInputValue(sens.SensorId - 56);
                                if (!Double.IsNaN(value))
                                {
                                    value = ((fm1WireTermoSensor)sens).getCalibrValue(value);
                                    pr = ((fm1WireTermoSensor)sens).Priority.getPriority(value, out comment);
                                }
                                else pr = ((fm1WireTermoSensor)sens).LastPriority;
                            }
                            else
                                pr = ((fm1WireTermoSensor)sens).LastPriority;

                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            if (((fm1WireTermoSensor)sens).ExtPwrDepend && !extPwr_on) alarm = false;
                        }
                        break;

                    case fmSensorTypeEnum.ST_Frequency:
                        {
                            double value;
                            if (tp.ExtendedData != null)
                            {
                                // Frequency always reads counter 1, whatever the SensorId.
                                value = tp.ExtendedData.getCounter(1);
                                value = ((fmFrequencySensor)sens).getCalibrValue(value);
                                pr = ((fmFrequencySensor)sens).Priority.getPriority(value, out comment);
                            }
                            else
                                pr = ((fmFrequencySensor)sens).LastPriority;

                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            if (((fmFrequencySensor)sens).ExtPwrDepend && !extPwr_on) alarm = false;
                        }
                        break;

                    case fmSensorTypeEnum.ST_Counter:
                        {
                            double value;
                            if (tp.ExtendedData != null)
                            {
                                // The counter index comes from the sensor itself through
                                // getCounterNum, not from SensorId.
                                value = tp.ExtendedData.getCounter((sens).getCounterNum());
                                value = ((fmCounterSensorClass)sens).getCalibrValue(value);
                                pr = ((fmCounterSensorClass)sens).Priority.getPriority(value, out comment);
                            }
                            else
                                pr = ((fmCounterSensorClass)sens).LastPriority;

                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                        }
                        break;

                    case fmSensorTypeEnum.ST_Digital:
                        {
                            if (tp.IOData != null)
                            {
                                // Digital inputs give the alarm state directly with no priority
                                // table; with delta 10, SensorId 12 reads input 2.
                                alarm = tp.IOData.getDigitInputValue(sens.SensorId - delta);
                                if (sens.ExtPwrDepend && !extPwr_on) alarm = false;
                            }
                            else
                            {
                                // Without IOData the stored LastPriority decides, so the previous
                                // state carries over to this packet.
                                pr = ((fmDigitalSensor)sens).LastPriority;
                                if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            }
                        }
                        break;

                    case fmSensorTypeEnum.ST_Output:
                        {
                            if (tp.IOData != null)
                            {
                                // Outputs are indexed by SensorId minus 35, so SensorId 36 reads
                                // output 1.
                                alarm = tp.IOData.getDigitOutputValue(sens.SensorId - 35);
                                if (sens.ExtPwrDepend && !extPwr_on) alarm = false;
                            }
                            else
                            {
                                pr = ((fmOutputSensor)sens).LastPriority;
                                if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            }
                        }
                        break;

                    case fmSensorTypeEnum.ST_ExtPower:
                        {
                            // TerminalInfo is read without a null check; if it is null the
                            // resulting exception is caught and logged, and false is returned.
                            pr = ((fmExtPowerSensor)sens).Priority.getPriority(tp.TerminalInfo.ExtPower, out comment);
                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                        }
                        break;

                    case fmSensorTypeEnum.ST_IntPower:
                        {
                            pr = ((fmIntPowerSensor)sens).Priority.getPriority(tp.TerminalInfo.IntPower, out comment);
                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                        }
                        break;

                    case fmSensorTypeEnum.ST_GSM:
                        {
                            if (tp.GSMData != null)
                            {
                                // Alarm when the GSM state is ordered below GSM_voice in its enum.
                                if (tp.GSMData.State < GSMstate.GSM_voice) alarm = true;
                            }
                            else
                            {
                                pr = ((fmGSMSensor)sens).LastPriority;
                                if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            }
                        }
                        break;

                    case fmSensorTypeEnum.ST_GPS:
                        {
                            if (tp.GPSData != null)
                            {
                                // Any GPS state other than GPS_valid counts as alarm.
                                if (tp.GPSData.State != GPSstate.GPS_valid) alarm = true;
                            }
                            else
                            {
                                pr = ((fmGPSSensor)sens).LastPriority;
                                if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            }
                        }
                        break;

                    case fmSensorTypeEnum.ST_ActionNum:
                        {
                            pr = ((fmActionNumSensor)sens).Priority.getPriority(tp.TerminalInfo.ActionNumber, out comment);
                            if (pr < fmPriorityEnum.P_Normal) alarm = true;
                        }
                        break;

                    case fmSensorTypeEnum.ST_MotorWatch:
                        {
                            if (tp.IOData != null)
                            {
                                // Same input lookup as the digital case, using SensorId minus
                                // delta.
                                alarm = tp.IOData.getDigitInputValue(sens.SensorId - delta);
                                if (sens.ExtPwrDepend && !extPwr_on) alarm = false;
                            }
                            else
                            {
                                pr = ((fmMotoSensorClass)sens).LastPriority;
                                if (pr < fmPriorityEnum.P_Normal) alarm = true;
                            }
                        }
                        break;
                }
            }
            catch (Exception exp)
            {
                // Only the message is logged; the exception is not rethrown.
                fmServer.AddToLog("Error on " + sensorTypeName + " : " + exp.Message);
            }

            return alarm;
        }
        /// <summary>
        /// Метод для вычисления времени работы доп. устройства (группровка тревог из списка пакетов)
        /// </summary>
        public double getDopDeviceWorkTime(List<Terminal_Paket> pakets, fmObject obj, ref MySqlConnection cn)
        {
            // A dopDeviceSensorId of -1 means no extra-device sensor is set; fewer than two
            // packets cannot form an interval, so both cases return 0 before any database work.
            if (obj.dopDeviceSensorId == -1) return 0;
            if (pakets.Count < 2) return 0;
            List<fmAlarmFeature> feats = new List<fmAlarmFeature>();

            fmSensor sens = null;
            // Linear search that takes the first sensor whose id matches; no match returns 0.
            for (int i = 0; i < obj.Sensors.Count; i++)
                if (obj.Sensors[i].SensorId == obj.dopDeviceSensorId)
                {
                    sens = obj.Sensors[i];
                    break;
                }
            if (sens == null) return 0;

            try
            {
                // Zone features are loaded only for composite sensors; for any other type feats
                // stays empty and is passed on unused.
                if (sens.SensorType == fmSensorTypeEnum.ST_Composit)
                {
                    try
                    {
                        // Selects the uid of every allowed-zone and forbidden-zone feature, with
                        // the enum values formatted into the SQL as integers.
                        string query = String.Format("select uid from fm_alarmfeature where feat_type={0} or feat_type={1}", (int)fmAlarmFeatureEnum.AF_AllowZone, (int)fmAlarmFeatureEnum.AF_ForbiddenZone);
                        MySqlDataAdapter da = new MySqlDataAdapter(query, cn);

                        DataTable dt = new DataTable();
                        da.Fill(dt);

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            fmAlarmFeature feat = new fmAlarmFeature();
                            // The uid column is parsed from its string form, so a value that does
                            // not parse throws and ends the loading loop.
                            feat.Uid = long.Parse(dt.Rows[i]["uid"].ToString());
                            // A feature is kept only when loadFeature returns null; any non-null
                            // result skips that row.
                            if (feat.loadFeature(ref cn) == null)
                            {
                                feats.Add(feat);
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // A loading failure is reported, and the calculation still runs with
                        // whatever features were added before the failure.
                        fmServer.OnError(exp);
                    }
                }
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }

            // Delegates to the overload that takes the feature list, which repeats the guard
            // checks and the sensor lookup.
            return getDopDeviceWorkTime(pakets, obj, ref cn, feats);

        }

        public double getDopDeviceWorkTime(List<Terminal_Paket> pakets, fmObject obj, ref MySqlConnection cn, List<fmAlarmFeature> feats)
        {
            if (obj.dopDeviceSensorId == -1) return 0;
            if (pakets.Count < 2) return 0;

            double res = 0;

            try
            {
                fmSensor sens = null;
                for (int i = 0; i < obj.Sensors.Count; i++)
                    if (obj.Sensors[i].SensorId == obj.dopDeviceSensorId)
                    {
                        sens = obj.Sensors[i];
                        break;
                    }
                if (sens == null) return res;

                List<Terminal_Paket> dest = new List<Terminal_Paket>();
                // Plain sensors see only packets that carry IOData; composite sensors see the full
                // list.
                if (sens.SensorType != fmSensorTypeEnum.ST_Composit)
                {
                    for (int i = 0; i < pakets.Count; i++)
                    {
                        if (pakets[i].IOData != null)
                            dest.Add(pakets[i]);
                    }
                }
                else
                    dest = pakets;

                // DateTime.MinValue marks that no alarm run is open; any other value is the start
                // time of the current run.
                DateTime startDate = DateTime.MinValue;
                for (int i = 0; i < dest.Count; i++)
                {
                    bool alarm = false;
                    if (sens.SensorType != fmSensorTypeEnum.ST_Composit)
                        alarm = getSensorsAlarm(dest[i], ref obj, sens);
                    else
                    {
                        alarm = ((fmCompositSensor)sens).isAlarm(obj, dest[i], feats);
                    }

                    // An alarm packet opens a run only if none is open, so consecutive alarm
                    // packets keep the first start time.
                    if (alarm)
                    {
                        if (startDate == DateTime.MinValue)
                        {
                            startDate = dest[i].Time;
                        }
                    }
                    else
                    {
                        if (startDate != DateTime.MinValue)
                        {
                            // A run closes at the first non-alarm packet and adds the hours from
                            // its start to that packet; alarms at 10:00 and 10:30 followed by a
                            // normal packet at 11:00 add 1.0.
                            res += (dest[i].Time - startDate).TotalHours;
                        }
                        startDate = DateTime.MinValue;
                    }
                }
                // A run still open after the last packet is closed at the last packet's time; this
                // relies on dest being in ascending time order.
                if (startDate != DateTime.MinValue)
                {
                    res += (dest[dest.Count - 1].Time - startDate).TotalHours;
                }
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
                // Any exception discards the partial sum, so the caller sees 0 rather than a
                // partial total.
                res = 0;
            }

            return res;
        }
    /// <summary>
    /// Метод для вычисления количества действий доп.устройства
    /// </summary>
        public int getDopDeviceCountAction(List<Terminal_Paket> pakets, fmObject obj, ref MySqlConnection cn)
        {
            // Same guards as the work-time method: no extra-device sensor, or fewer than two
            // packets, gives 0.
            if (obj.dopDeviceSensorId == -1) return 0;
            if (pakets.Count < 2) return 0;

            int res = 0;

            try
            {
                fmSensor sens = null;
                for (int i = 0; i < obj.Sensors.Count; i++)
                    if (obj.Sensors[i].SensorId == obj.dopDeviceSensorId)
                    {
                        sens = obj.Sensors[i];
                        break;
                    }
                if (sens == null) return res;

                // The count comes from getSensorActionCount, which loads zone features itself when
                // the sensor is composite.
                res = getSensorActionCount(pakets, sens, obj, ref cn);

            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
                // A failure during the lookup or the count is reported and the result is 0.
                res = 0;
            }

            return res;
        }
        /// <summary>
        /// Метод для вычисления действий указанного датчика из пакетов
        /// </summary>
        /// <param name="pakets">Пакеты</param>
        /// <param name="sens">Датчик</param>
        /// <param name="obj">Объект слежения</param>
        private int getSensorActionCount(List<Terminal_Paket> pakets, fmSensor sens, fmObject obj, ref MySqlConnection cn)
        {
            // Counts the number of separate alarm runs in the packet list, using the same
            // run-detection as the work-time overload.
            int res = 0;
            try
            {
                DateTime startDate = DateTime.MinValue;
				// Тут добавление особенностей алармов сложного датчика
                List<fmAlarmFeature> feats = new List<fmAlarmFeature>();
                
                // Same feature loading as getDopDeviceWorkTime, repeated here so this method can
                // be called without a prepared feature list.
                if (sens.SensorType == fmSensorTypeEnum.ST_Composit)
                {
                    try
                    {
                        string query = String.Format("select uid from fm_alarmfeature where feat_type={0} or feat_type={1}", (int)fmAlarmFeatureEnum.AF_AllowZone, (int)fmAlarmFeatureEnum.AF_ForbiddenZone);
                        MySqlDataAdapter da = new MySqlDataAdapter(query, cn);

                        DataTable dt = new DataTable();
                        da.Fill(dt);

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            fmAlarmFeature feat = new fmAlarmFeature();
                            feat.Uid = long.Parse(dt.Rows[i]["uid"].ToString());
                            // As in the work-time path, a feature is kept only when loadFeature
                            // returns null.
                            if (feat.loadFeature(ref cn) == null)
                            {
                                feats.Add(feat);
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // A feature-loading failure is reported and counting continues with the
                        // features already added.
                        fmServer.OnError(exp);
                    }
                }

                // Unlike the work-time overload, every packet is checked, including packets
                // without IOData.
                for (int i = 0; i < pakets.Count; i++)
                {
                    bool alarm = false;
                    if (sens.SensorType != fmSensorTypeEnum.ST_Composit)
                        alarm = getSensorsAlarm(pakets[i], ref obj, sens);
                    else
                    {
                        alarm = ((fmCompositSensor)sens).isAlarm(obj, pakets[i], feats);
                    }

                    // Each run is counted once, when it ends; the alarm pattern T,T,F,T,F,T gives
                    // two counts here and a third after the loop.
                    if (alarm)
                    {
                        if (startDate == DateTime.MinValue)
                        {
                            startDate = pakets[i].Time;
                        }
                    }
                    else
                    {
                        if (startDate != DateTime.MinValue)
                        {
                            res++;
                        }
                        startDate = DateTime.MinValue;
                    }
                }
                // A run still open after the last packet counts as one more action.
                if (startDate != DateTime.MinValue) res++;
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
                // Any exception discards the partial count and returns 0.
                res = 0;
            }
            return res;
        }

        /// <summary>
        /// Chooses the fuel sensors to use, loads and parses the packets for the range, then fills
        /// the report fields in a fixed order, because average speed and fuel per distance need
        /// values computed earlier.
        /// </summary>
        public OverviewReportClass getOverviewObjectReport(fmObject obj, DateTime first, DateTime second, double timeZone, int period, int range_max, int epsilon, ref MySqlConnection conn, long userGroupID)
        {
            OverviewReportClass res = new OverviewReportClass();

            // A null object gives an empty report; null is returned only when the outer catch
            // block runs.
            if (obj == null) return res;
            // For a first value whose Kind is Utc or Unspecified, this is the machine's local
            // offset; with the machine at UTC+3 and timeZone 5, dt becomes 2, so packet times
            // moved to local and then shifted by 2 hours land at UTC+5.
            double dt = (first.ToLocalTime() - first).TotalHours;
            dt = timeZone - dt;

            bool needSummFuel = false;
            FM_Address address = new FM_Address();
            fmGraphInfoClass infoFuel = new fmGraphInfoClass();

            List<fmSensor> fuelSens = new List<fmSensor>();
            fmCounterSensorClass counterFuel = null;
            fmCounterSensorClass counterSubFuel = null;

            bool needCANFuel = false;
            // The has* methods return counts; a count above zero means that kind of fuel source is
            // present and limits which other sensors are added below.
            bool needFuelCounter = obj.hasFuelCounter() > 0;
            bool needFuelRS232 = obj.hasFuelRS232() > 0;
            bool needFuelCAN = obj.hasFuelCAN() > 0;
            bool needFuelCANTank = obj.hasFuelTankCAN() > 0;

            bool summFuelAdded = false;
            bool summLLSAdded = false;

            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                if (needStopReport)
                {
                    break;
                }

                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel)
                {
                    // Analog fuel sensors are used only when the object has no fuel counter,
                    // RS232, CAN or CAN-tank fuel; with summAnalogFuel set, only the first one is
                    // added.
                    if (!needFuelCounter && !needFuelRS232 && !needFuelCAN && !needFuelCANTank)
                    {
                        if (obj.summAnalogFuel)
                        {
                            if (!summFuelAdded)
                            {
                                fuelSens.Add(obj.Sensors[i]);
                                summFuelAdded = true;
                            }
                        }
                        else
                            fuelSens.Add(obj.Sensors[i]);
                    }
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_StrelaD232)
                {
                    // RS232 level sensors are skipped when a fuel counter or CAN fuel is present.
                    if (!needFuelCounter && !needFuelCAN)
                        fuelSens.Add(obj.Sensors[i]);
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_LLS)
                {
                    // Only LLS sensors whose realSensorType is also LLS are used; with summLLS
                    // set, only the first one is added.
                    if (((fmLLSSensor)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_LLS)
                    {
                        if (!needFuelCounter && !needFuelCAN)
                        {
                            if (obj.summLLS)
                            {
                                if (!summLLSAdded)
                                {
                                    fuelSens.Add(obj.Sensors[i]);
                                    summLLSAdded = true;
                                }
                            }
                            else
                                fuelSens.Add(obj.Sensors[i]);
                        }
                    }
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Counter)
                {
                    if (((fmCounterSensorClass)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_Fuel)
                    {
                        // Fuel counters with ids 26 and 47 are always added; ids 27 and 48 are
                        // kept as counterFuel and counterSubFuel and added only when their useSub
                        // flag is false.
                        if (obj.Sensors[i].SensorId == 26 || obj.Sensors[i].SensorId == 47)
                            fuelSens.Add(obj.Sensors[i]);
                        if (obj.Sensors[i].SensorId == 27)
                        {
                            counterFuel = (fmCounterSensorClass)(obj.Sensors[i]);
                            if (!((fmCounterSensorClass)obj.Sensors[i]).useSub) fuelSens.Add(obj.Sensors[i]);
                        }
                        if (obj.Sensors[i].SensorId == 48)
                        {					
                            counterSubFuel = (fmCounterSensorClass)(obj.Sensors[i]);
                            if (!((fmCounterSensorClass)obj.Sensors[i]).useSub) fuelSens.Add(obj.Sensors[i]);
                        }                        
                    }
                }
                // CAN fuel is used unless a fuel counter is present, and once added it blocks the
                // CAN-tank pass below.
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuel)
                {
                    if (!needFuelCounter)
                    {
                        fuelSens.Add(obj.Sensors[i]);
                        needCANFuel = true;
                    }
                }
            }
            // CAN-tank sensors are added only when no CAN fuel sensor was added.
            if (!needCANFuel)
            {
                for (int i = 0; i < obj.Sensors.Count; i++)
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                        fuelSens.Add(obj.Sensors[i]);
            }
            // Fuel figures are computed only when the selection above produced at least one
            // sensor.
            if (fuelSens.Count == 0)
                needSummFuel = false;
            else needSummFuel = true;


            List<DateTime> fuelingTime = new List<DateTime>();
            List<Terminal_Paket> pakets = new List<Terminal_Paket>();
            try
            {
                #region Выборка пакетов
                
                // The table name comes from the object's IMEI; the time bounds are bound as
                // parameters in fmServer.DateTimeFormat, and the ascending order is what the run
                // and interval logic relies on.
                string query = string.Format("select * from fm_t{0} where eventtime >= @first and eventtime <= @second order by eventtime asc", obj.IMEI);
                MySqlDataAdapter da = new MySqlDataAdapter(query, conn);
                da.SelectCommand.Parameters.AddWithValue("@first", first.ToString(fmServer.DateTimeFormat));
                da.SelectCommand.Parameters.AddWithValue("@second", second.ToString(fmServer.DateTimeFormat));

                DataTable table = new DataTable();
                da.Fill(table);

                // One parser instance is reused for every row.
                LanviNo.LanviNo pars = new LanviNo.LanviNo();

                for (int i = 0; i < table.Rows.Count; i++)
                {
                    if (needStopReport)
                    {
                        break;
                    }

                    // A row that throws during parsing or field copying is skipped silently, so
                    // one bad row does not stop the report.
                    try
                    {
                        Terminal_Paket paket = new Terminal_Paket();
                        // Rows that the parser rejects are skipped as well.
                        bool ok = parsePaket((byte[])table.Rows[i]["paket"], obj, pars, out paket); 
                        if (!ok) continue;
                        if (paket.GPSData != null)
                        {
                            // Coordinates from the table's lat and lon columns replace the parsed
                            // ones, and only when the packet has GPS data.
                            paket.GPSData.Latitude = (double)table.Rows[i]["lat"];
                            paket.GPSData.Longitude = (double)table.Rows[i]["lon"];
                        }
                        // Moves the packet time to local time and then by dt, so every later
                        // interval is measured in the requested zone.
                        paket.Time = paket.Time.ToLocalTime().AddHours(dt);
                        // Adjusts the packet through the ref parameter before it is stored, so
                        // every later calculation sees the adjusted packet.
                        fmUtils.editTPExtPowerDepence(ref paket, obj);
                        pakets.Add(paket);
                    }
                    catch (Exception exp)
                    {
                    }
                }
                // With no usable packets the empty report is returned; no calculation runs.
                if (pakets.Count == 0) return res;

                #endregion
                double counttek = 0;
                double speedvsego = 0;
                double countvsego = 0;

                if (needStopReport) return res;

                // GPS fluctuation filtering replaces the list before any calculation, so all later
                // figures use the filtered packets.
                pakets = obj.ExcludeGPSFluctuation(pakets);
                long sum = 0;
                // With summTeltCount set, counter 1 becomes a running total: raw values 5, 3, 4
                // become 5, 8, 12. Packets without ExtendedData are skipped and do not reset the
                // sum.
                if (obj.summTeltCount)
                {
                    for (int i = 0; i < pakets.Count; i++)
                    {
                        if (pakets[i].ExtendedData != null)
                        {
                            pakets[i].ExtendedData.setCounter(1, sum + pakets[i].ExtendedData.getCounter(1));
                            sum = pakets[i].ExtendedData.getCounter(1);
                        }
                    }
                }
                #region Расчёты

                try
                {
                    DateTime distFirst, distSecond;
                    // Distance comes from getDistance over the requested range rather than from
                    // the parsed packets, and is scaled by 1/1000 into res.Distance below.
                    counttek = getDistance(first, second, out distFirst, out distSecond, obj, timeZone, ref conn, true);
                    double speedmax = 0;
                    for (int j = 0; j < pakets.Count - 1; j++)
                    {
                        if (needStopReport)
                        {
                            break;
                        }

                        // Only packets with a valid GPS fix add to the speed sum and the maximum.
                        if (pakets[j].GPSData != null && pakets[j].GPSData.State == GPSstate.GPS_valid)
                        {
                            speedvsego += pakets[j].GPSData.Speed;
                            speedmax = Math.Max(speedmax, pakets[j].GPSData.Speed);
                            countvsego += 1;
                        }
                    }

                    if (needStopReport) return res;

                    res.maxSpeed = speedmax;
                    double avgspeed = speedvsego / countvsego;
                    res.Distance = counttek / 1000;
                    TimeSpan vsego = new TimeSpan();
                    // Total span from the first to the last packet after filtering.
                    if (pakets.Count > 1) vsego = pakets[pakets.Count - 1].Time - pakets[0].Time;
                    double speedcoeff = obj.correctSpeed;
                    double distcoeff = obj.correctDist;

                    // Run time and extra-device time both use the filtered packet list; the
                    // extra-device call may run its own feature query on conn.
                    res.RunTime = getRunTime(pakets, obj);
                    res.dopDeviceTime = getDopDeviceWorkTime(pakets, obj,ref conn);
                    double counttek1 = 0;
                    double calcFuel = 0;

                    if (needSummFuel)
                    {
                        for (int i = 0; i < fuelSens.Count; i++)
                        {
                            if (needStopReport)
                            {
                                break;
                            }

                            // The fmServer.useNewFuelCount flag selects getFuelNew, which also
                            // takes the user group and connection, instead of getFuel. Sensor 47
                            // is paired with counterSubFuel and every other sensor with
                            // counterFuel.
                            if (!fmServer.useNewFuelCount)
                            {
                                if (fuelSens[i].SensorId == 47)
                                    counttek1 = getFuel(obj, fuelSens[i], pakets, DateTime.Now, period, range_max, epsilon, false, out res.startFuel, out res.stopFuel, counterSubFuel, out infoFuel, false);
                                else
                                    counttek1 = getFuel(obj, fuelSens[i], pakets, DateTime.Now, period, range_max, epsilon, false, out res.startFuel, out res.stopFuel, counterFuel, out infoFuel, false);
                            }
                            else
                            {
                                if (fuelSens[i].SensorId == 47)
                                    counttek1 = getFuelNew(obj, fuelSens[i], pakets, DateTime.Now, period, range_max, epsilon, false, out res.startFuel, out res.stopFuel, counterSubFuel, out infoFuel, false, userGroupID, ref conn);
                                else
                                    counttek1 = getFuelNew(obj, fuelSens[i], pakets, DateTime.Now, period, range_max, epsilon, false, out res.startFuel, out res.stopFuel, counterFuel, out infoFuel, false, userGroupID, ref conn);
                            }


                            // Consumption is summed over all selected sensors, but startFuel and
                            // stopFuel are overwritten on each pass, so the report keeps the
                            // values from the last sensor in the list.
                            calcFuel += counttek1;

                            // A negative start level is clamped to zero.
                            if (res.startFuel < 0) res.startFuel = 0;

                            // Fuelings are taken for every selected sensor except tank-fuel ones;
                            // positive values add to Zapravki and negative ones add their
                            // magnitude to Sliv, so +40, -15, +10 give 50 and 15.
                            if (fuelSens[i].SensorType != fmSensorTypeEnum.ST_TankFuel)
                            {
                                fmFuelingDayReportClass frep = getFuelings(obj, fuelSens[i], pakets, period, range_max, epsilon, ref conn, false, userGroupID);

                                for (int j = 0; j < frep.Fuelings.Count; j++)
                                {
                                    if (frep.Fuelings[j].Value > 0) res.Zapravki += frep.Fuelings[j].Value;
                                    if (frep.Fuelings[j].Value < 0) res.Sliv += Math.Abs(frep.Fuelings[j].Value);
                                }
                            }
                        }

                        res.Fuel = calcFuel;
                    }
                    res.MotoHours = getMotoHours(obj, pakets);
                    // Norm fuel receives the difference between moto hours and run time, so
                    // getMotoHours must run before this line.
                    res.NormFuel = getNormFuel(obj, pakets, res.MotoHours - res.RunTime);

                    if (needStopReport) return res;

                    //парковка
                    fmParkingClass park = new fmParkingClass();
                    fmAlarmFilterClass alarmFilter = new fmAlarmFilterClass();

                    // Parking detection gets the speed correction coefficient, and the shared
                    // address object is passed by ref.
                    alarmFilter.getParking(obj, pakets, speedcoeff, out park, ref conn, false, ref address, first, second, userGroupID);

                    TimeSpan timefull = new TimeSpan();
                    if (park != null)
                    {
                        for (int i = 0; i < park.Parking.Count; i++)
                        {
                            // Parkings of one minute or less, by absolute length, are left out of
                            // the total; a 50-second stop is skipped while a 5-minute stop is
                            // added.
                            if ((Math.Abs((park.Parking[i].StopTime - park.Parking[i].StartTime).TotalMinutes))>1)
                            {
                                timefull += (park.Parking[i].StopTime - park.Parking[i].StartTime);
                            }
                        }
                    }
                    res.ParkingTime = timefull;
                    // Average speed is distance over run hours, so 120 over 3 hours gives 40; fuel
                    // per 100 distance units is Fuel / Distance * 100, so 24 over 300 gives 8.
                    // Each division is guarded against a zero divisor.
                    if (res.RunTime.TotalHours != 0) res.AvgSpeed = res.Distance / (res.RunTime.TotalHours);
                    if (res.Distance != 0) res.DistFuel = res.Fuel / (res.Distance) * 100;
                }
                catch (Exception exp)
                {
                    // A failure in the calculations keeps whatever fields were already filled and
                    // still returns the report.
                    fmServer.OnError(exp);
                }

                #endregion

            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
                // A failure while loading packets or in the setup before the calculations makes
                // the method return null instead of a report.
                res = null;
            }
            finally
            {
            }

            return res;
        }
        
        /// <summary>
        /// Wraps the parser's Razbor call; any exception is reported and turned into false, so
        /// callers only need to test the result.
        /// </summary>
        private bool parsePaket(byte[] bytes, fmObject obj, LanviNo.LanviNo pars, out Terminal_Paket paket)
        {
            bool ok = false;
            // paket is assigned before the call so the out parameter has a value even when Razbor
            // throws.
            paket = new Terminal_Paket();
            try
            {
                ok = pars.Razbor(bytes, out paket);
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
                ok = false;
            }
            return ok;
        }
    }
}
