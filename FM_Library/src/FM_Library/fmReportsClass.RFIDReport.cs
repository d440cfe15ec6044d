/*
 * Builds two reports for one tracked object from its stored terminal packets: a per-day distance,
 * speed, parking and moto-hour report, and a fueling report tagged with the driver's RFID. Both
 * methods read the object's packet table for the requested range and parse each row. They
 * overwrite coordinates with the stored lat/lon columns and shift every packet time into the
 * requested time zone before any analysis. The moto report pads the series with synthetic start
 * and stop packets and then groups it by calendar day. The RFID report finds fuelings in one of
 * two ways: with getFuelings for level sensors, or by cutting counter-sensor data at sustained
 * motion and passing each piece to getSplitRFIDReport. It then tags each fueling through getRFID
 * and getRFIDName and sorts the result by start time. Most loops check needStopReport so a running
 * report can be abandoned early with partial results.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic; //список
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using LanviNo;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Reflection;

namespace FM_Library
{
    public partial class fmReportsClass
    {
        /// <summary>
        /// Builds one DistanceDayReportClass per calendar day in the shifted time zone. It returns
        /// an empty list when stopping is already requested, when obj is null, or when fewer than
        /// two packets survive fluctuation filtering. It returns null when an exception escapes the
        /// main body.
        /// </summary>
        public List<DistanceDayReportClass> getObjectMotoReport(fmObject obj, DateTime first, DateTime second, double timeZone, ref MySqlConnection conn, long userGroupID)
        {
            List<DistanceDayReportClass> ret = new List<DistanceDayReportClass>();
            if (needStopReport) return ret;

            double dt = (first.ToLocalTime() - first).TotalHours;//вычисляем сдвиг между сервером и реально временем

            // dt is the extra shift from server local time to the requested zone. If ToLocalTime
            // adds 3 hours and timeZone is 5, dt is 2, so a stored 10:00 becomes 13:00 and then
            // 15:00.
            dt = timeZone - dt;//вычисляем сдвиг между сервером и необходимым
            if (obj == null)
            {
                return ret;
            }
            LanviNo.LanviNo scrutiny = new LanviNo.LanviNo();
            List<Terminal_Paket> data = new List<Terminal_Paket>();
            FM_Address address = new FM_Address();
            try
            {
                // The table name comes from the object's IMEI, while the range bounds are passed
                // as parameters formatted with fmServer.DateTimeFormat. Rows come back oldest
                // first, and the day grouping below relies on that order.
                string sql = String.Format("select * from fm_t{0} where eventtime >= @first and eventtime <= @second order by eventtime asc",
                    obj.IMEI);
                MySqlDataAdapter adap = new MySqlDataAdapter(sql, conn);
                adap.SelectCommand.Parameters.AddWithValue("@first", first.ToString(fmServer.DateTimeFormat));
                adap.SelectCommand.Parameters.AddWithValue("@second", second.ToString(fmServer.DateTimeFormat));
                DataTable tab = new DataTable();
                #region data loading
                adap.Fill(tab);
                for (int i = 0; i < tab.Rows.Count; i++)
                {
                    if (needStopReport) break;

                    // A row that throws while parsing or casting is skipped silently, just like
                    // one for which parsePaket reports failure.
                    try
                    {
                        Terminal_Paket tp = new Terminal_Paket();
                        bool ok = parsePaket((byte[])tab.Rows[i]["paket"], obj, scrutiny, out tp);
                        if (!ok) continue;
                        if (tp.GPSData != null)
                        {
                            // Coordinates from the lat and lon columns replace whatever parsePaket
                            // produced for this packet.
                            tp.GPSData.Latitude = (double)tab.Rows[i]["lat"];
                            tp.GPSData.Longitude = (double)tab.Rows[i]["lon"];
                        }
                        tp.Time = tp.Time.ToLocalTime().AddHours(dt);//пересчитывем время

                        Terminal_Paket withSensors = tp;
                        // editTPExtPowerDepence takes the packet by reference, so the list
                        // receives whatever the call leaves in withSensors.
                        fmUtils.editTPExtPowerDepence(ref withSensors, obj);
                        data.Add(withSensors);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                #endregion
                if (needStopReport) return ret;

                // Filtering runs before the count check, so a range with enough raw rows can still
                // produce an empty report.
                data = obj.ExcludeGPSFluctuation(data);

                CountDistanceClass countdistance = new CountDistanceClass();

                if (data.Count < 2) return ret;
                double summ_dist = 0;
                double summ_speed = 0;
                double summ_counter = 0;
                List<Terminal_Paket> locals = new List<Terminal_Paket>();//вычисления в сутках

                Terminal_Paket start = null;
                // Finds the first packet with a valid fix and builds a synthetic packet stamped at
                // the report's start time carrying that fix. This makes the first day's window
                // begin at the range start rather than at the first fix.
                for (int i = 0; i < data.Count; i++)
                {
                    if (needStopReport) break;

                    if (data[i].GPSData != null)
                    {
                        if (data[i].GPSData.State == GPSstate.GPS_valid)
                        {
                            start = new Terminal_Paket();
                            start.Time = first.ToLocalTime().AddHours(dt);
                            start.GPSData = data[i].GPSData;
                            start.PakType = data[i].PakType;
                            start.IOData = null;
                            // When the first fix is already faster than correctSpeed, the padding
                            // must not look like motion, so start and temp both end up with speed
                            // 0 on the shared copy.
                            if (start.GPSData.Speed > obj.correctSpeed)
                            {
                                Terminal_Paket temp = new Terminal_Paket();
                                // temp is a separate packet one second before the first fix; it
                                // and start share a copy of the GPS data.
                                temp.GPSData = cloneShallow(start.GPSData);
                                temp.PakType = start.PakType;
                                start.GPSData = temp.GPSData;
                                temp.Time = data[i].Time.AddSeconds(-1);
                                // Speed is zeroed on the copy only, so the real packet keeps its
                                // speed.
                                temp.GPSData.Speed = 0;
                                start.GPSData.Speed = 0;
                                temp.IOData = null;
                                data.Insert(0, temp);
                            }
                            break;
                        }
                    }
                }
                // start is inserted at index 0 after temp, so the list begins start, temp (if
                // created), then the real packets.
                if(start!=null) data.Insert(0, start);//добавляем 0-й пакет

                Terminal_Paket stop = null;
                // Mirrors the start padding from the end of the list. The last valid fix is copied
                // into a synthetic stop packet at the report's end time, and if that fix is
                // moving, a zero-speed temp one second after the last real packet is appended
                // first. The list then ends with the real packets, temp, stop.
                for (int i = data.Count - 1; i >= 0; i--)
                {
                    if (needStopReport) break;

                    if (data[i].GPSData != null)
                    {
                        if (data[i].GPSData.State == GPSstate.GPS_valid)
                        {
                            stop = new Terminal_Paket();
                            stop.Time = second.ToLocalTime().AddHours(dt);
                            stop.GPSData = data[i].GPSData;
                            stop.PakType = data[i].PakType;
                            stop.IOData = null;
                            if (stop.GPSData.Speed > obj.correctSpeed)
                            {
                                Terminal_Paket temp = new Terminal_Paket();
                                temp.GPSData = cloneShallow(stop.GPSData);
                                temp.PakType = stop.PakType;
                                stop.GPSData = temp.GPSData;
                                temp.Time = data[i].Time.AddSeconds(1);
                                temp.GPSData.Speed = 0;
                                stop.GPSData.Speed = 0;
                                temp.IOData = null;
                                data.Add(temp);
                            }
                            break;
                        }
                    }
                }
                if(stop!=null) data.Add(stop);//добавляем последний пакет

                if (data.Count < 2) return ret;

                // Walks adjacent pairs: locals collects the current day's packets while the sums
                // collect its speeds. A day closes when the next packet has another date or at the
                // final pair. For dates A,A,B,B: i=0 adds p0, i=1 closes day A with p0,p1, and i=2
                // adds p2 then closes day B with p3.
                for (int i = 0; i < data.Count - 1; i++)
                {
                    if (needStopReport) break;

                    try
                    {
                        if (data[i].Time.Date == data[i + 1].Time.Date)
                        {
                            if (data[i].GPSData != null)
                            {
                                if (data[i].GPSData.State == GPSstate.GPS_valid)
                                {
                                    summ_speed += data[i].GPSData.Speed;
                                }
                            }

                            locals.Add(data[i]);
                            summ_counter++;
                        }
                        if (data[i].Time.Date != data[i + 1].Time.Date || i==data.Count-2)
                        {
                            // On a date change, data[i] was not added by the branch above, so it
                            // becomes the day's last packet. On the final same-date pair, data[i]
                            // was already added, so data[i+1] is used instead.
                            Terminal_Paket dayEnd = data[i].Time.Date != data[i + 1].Time.Date ? data[i] : data[i + 1];
                            if (dayEnd.GPSData != null && dayEnd.GPSData.State == GPSstate.GPS_valid)
                                summ_speed += dayEnd.GPSData.Speed;
                            locals.Add(dayEnd);
                            summ_counter++;
                            DateTime StartRunTime = DateTime.MinValue;
                            DateTime StopRunTime = DateTime.MinValue;

                            bool is_add = false;
                            // Unless the object measures distance by speed, the first packet of
                            // the next day is borrowed so the distance query bridges midnight. It
                            // is removed right after getDistance, before parking and run time use
                            // locals, and it is never added on the final pair.
                            if (i < data.Count - 2 && !obj.useSpeedforDist)
                            {
                                locals.Add(data[i + 1]);
                                is_add = true;
                            }
                            if (locals.Count > 1)
                            {
                                // The bounds undo the dt shift and the local conversion so
                                // getGPSPackets queries on the same clock as the stored rows.
                                List<Terminal_Paket> gps_packets = getGPSPackets(obj, locals[0].Time.ToUniversalTime().AddHours(-dt),
                                    locals[locals.Count - 1].Time.ToUniversalTime().AddHours(-dt), ref conn);
                                // When locals has fewer than two packets, summ_dist stays 0 from
                                // the last reset and both run times stay DateTime.MinValue.
                                summ_dist = getDistance(gps_packets, out StartRunTime, out StopRunTime, obj, true);
                            }
                            try { if (is_add) locals.RemoveAt(locals.Count - 1); }
                            catch { }

                            // summ_counter is at least one here; a day is written only if locals
                            // has two or more packets.
                            DistanceDayReportClass addClass = new DistanceDayReportClass(data[i].Time.Date, summ_dist, summ_speed/ summ_counter);
                            addClass.StartRunTime = StartRunTime;
                            addClass.StopRunTime = StopRunTime;

                            // These are copied from obj; only correctSpeed is passed on to
                            // getParking.
                            double correctSpeed = obj.correctSpeed;
                            double correctDist = obj.correctDist;
                            if (locals.Count > 1)
                            {
                                #region считаем мото-часы
                                fmParkingClass park = new fmParkingClass();
                                fmAlarmFilterClass filter = new fmAlarmFilterClass();
                                // The parking window runs from the day's midnight to 23:59:59,
                                // clipped to the shifted report range. If the range starts at
                                // 14:00, the first day's window is 14:00 to 23:59:59.
                                DateTime parkStart = new DateTime(locals[0].Time.Year, locals[0].Time.Month, locals[0].Time.Day, 0, 0, 0);
                                if (parkStart < first.ToLocalTime().AddHours(dt)) parkStart = first.ToLocalTime().AddHours(dt);
                                DateTime parkStop = new DateTime(locals[locals.Count - 1].Time.Year, locals[locals.Count - 1].Time.Month, locals[locals.Count - 1].Time.Day, 23, 59, 59);
                                if (parkStop > second.ToLocalTime().AddHours(dt)) parkStop = second.ToLocalTime().AddHours(dt);
                                // getParking returns its result through park; if that is null,
                                // ParkingTime stays a zero TimeSpan.
                                filter.getParking((fmObject)obj, locals, correctSpeed, out park, ref conn, false, ref address, parkStart, parkStop, userGroupID);
                                TimeSpan parkSum = new TimeSpan();
                                if (park != null)
                                {
                                    for (int j = 0; j < park.Parking.Count; j++)
                                    {
                                        parkSum = parkSum + (park.Parking[j].StopTime - park.Parking[j].StartTime);
                                    }
                                }
                                addClass.ParkingTime = parkSum;
                                addClass.RunTime = getRunTime(locals, obj);
                                addClass.MotoHours = getMotoHours(obj, locals);
                                // AvgSpeed becomes Distance divided by 1000 per run-time hour, so
                                // 45000 over 1.5 hours gives 30. It is skipped when run time is
                                // zero to avoid dividing by zero.
                                if (addClass.RunTime.TotalHours != 0) addClass.AvgSpeed = (addClass.Distance / 1000) / addClass.RunTime.TotalHours;
                                #endregion

                                // A day is kept only when locals still holds two or more packets
                                // after the borrowed packet was removed; otherwise its sums are
                                // discarded.
                                ret.Add(addClass);
                            }
                            // Accumulators are reset so the next day starts from zero, whether or
                            // not this day was added.
                            summ_dist = 0;
                            summ_speed = 0;
                            summ_counter = 0;
                            locals.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure inside one day is reported through OnError and the loop
                        // continues with the next pair.
                        fmServer.OnError(ex);
                    }
                }

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                // An outer failure discards days already built, so the caller receives null rather
                // than a partial list.
                ret = null;
            }
            return ret;

        }
        /// <summary>
        /// Разбивает отчет о заправках по счетчику на несколько.
        /// </summary>
        /// <param name="obj">объект</param>
        /// <param name="sens">датчик</param>
        /// <param name="pakets">пакеты</param>
        /// <param name="conn">коннекшен</param>
        /// <param name="drivers">список водителей</param>
        /// <param name="addr">адрес</param>
        private List<fmRFIDReportInfo> getSplitRFIDReport(fmObject obj, fmSensor sens, List<Terminal_Paket> pakets, ref MySqlConnection conn, List<fmDriver> drivers, FM_Address addr, long userGroupID)
        {            
            // Works on one counter sensor. It finds runs in which the counter rises and emits one
            // record per run whose calibrated rise exceeds sens.MinFueling. Any exception,
            // including sens not being an fmCounterSensorClass, is logged and the records built so
            // far are returned.
            List<fmRFIDReportInfo> report = new List<fmRFIDReportInfo>();
            try
            {
                List<Terminal_Paket> pak = new List<Terminal_Paket>();
                // Only packets with ExtendedData carry counter values, and at least two are needed
                // to compare readings.
                for (int i = 0; i < pakets.Count; i++) if (pakets[i].ExtendedData != null) pak.Add(pakets[i]);
                if (!(pak.Count > 1))
                {
                    return report;
                }

                // Keeps the first packet and the edges of every flat stretch, dropping plateau
                // interiors. Counters 5,5,5,8,8 keep positions 0, 2 and 3, giving 5,5,8.
                List<Terminal_Paket> sum_pak = new List<Terminal_Paket>();
                sum_pak.Add(pak[0]);
                for (int i = 1; i < pak.Count; i++)
                {
                    long now = pak[i].ExtendedData.getCounter(sens.getCounterNum());
                    long last = pak[i - 1].ExtendedData.getCounter(sens.getCounterNum());
                    if (i < pak.Count - 1)
                    {
                        long next = pak[i + 1].ExtendedData.getCounter(sens.getCounterNum());
                        if (now != next || now != last) sum_pak.Add(pak[i]);
                    }
                    else { if (now != last) sum_pak.Add(pak[i]); }                   
                }
                if (sum_pak.Count < 2) return report;

                List<Terminal_Paket> pak_with_time = new List<Terminal_Paket>();                
                // A packet stays if the counter changes to the next one, or if it is unchanged but
                // the gap to the next packet exceeds fmServer.slivTimeInterval seconds. A long
                // standstill therefore breaks a run. The last sum_pak entry is handled separately
                // below.
                for (int i = 0; i < sum_pak.Count-1; i++)
                {
                    long now = sum_pak[i].ExtendedData.getCounter(sens.getCounterNum());
                    long next = sum_pak[i + 1].ExtendedData.getCounter(sens.getCounterNum());

                    if(now!=next) pak_with_time.Add(sum_pak[i]); else                    
                    if (Math.Abs((sum_pak[i + 1].Time - sum_pak[i].Time).TotalSeconds) > fmServer.slivTimeInterval) pak_with_time.Add(sum_pak[i]);                    
                }               
                if(pak_with_time.Count==0)return report;               
                // The final packet is added once more if the last two readings differ.
                long sum_now=sum_pak[sum_pak.Count-1].ExtendedData.getCounter(sens.getCounterNum());
                long sum_last = sum_pak[sum_pak.Count-2].ExtendedData.getCounter(sens.getCounterNum());
                if (sum_now != sum_last) pak_with_time.Add(sum_pak[sum_pak.Count-1]);//если есть разница добавляем последний пакет
                // The two unconditional copies of the last packet make the final pairs compare
                // equal, which closes whatever run is still open in the loop below.
                pak_with_time.Add(sum_pak[sum_pak.Count-1]);
                pak_with_time.Add(sum_pak[sum_pak.Count-1]);

                int last_pak = 0;

                // last_pak marks where the current run began. A run closes at i when the next
                // reading is equal or lower. Counters 5,8,8 close at i=1 with a run from 5 to 8,
                // and last_pak becomes 2.
                for (int i = 0; i < pak_with_time.Count - 1; i++)
                {
                    long now = pak_with_time[i].ExtendedData.getCounter(sens.getCounterNum());
                    long next = pak_with_time[i+1].ExtendedData.getCounter(sens.getCounterNum());

                    if (now == next || next < now)
                    {
                        fmRFIDReportInfo addClass = new fmRFIDReportInfo();
                        // The position comes from the run's first packet, or from its closing
                        // packet when the first has no valid fix. If neither has one, lat and lon
                        // keep their defaults.
                        if (pak_with_time[last_pak].GPSData != null && pak_with_time[last_pak].GPSData.State == GPSstate.GPS_valid)
                        {
                            addClass.lat = pak_with_time[last_pak].GPSData.Latitude;
                            addClass.lon = pak_with_time[last_pak].GPSData.Longitude;
                        }
                        else
                            if (pak_with_time[i].GPSData != null && pak_with_time[i].GPSData.State == GPSstate.GPS_valid)
                            {
                                addClass.lat = pak_with_time[i].GPSData.Latitude;
                                addClass.lon = pak_with_time[i].GPSData.Longitude;
                            }


                        addClass.sensorId = sens.SensorId;
                        addClass.sensorName = sens.Name;
                        addClass.start_val = ((fmCounterSensorClass)sens).getCalibrValue(pak_with_time[last_pak].ExtendedData.getCounter(sens.getCounterNum()));
                        addClass.stop_val = ((fmCounterSensorClass)sens).getCalibrValue(pak_with_time[i].ExtendedData.getCounter(sens.getCounterNum()));
                        // value is start minus stop, so a rise yields a negative number and the
                        // check below uses Math.Abs. Calibrated 100 to 160 gives -60, which is
                        // recorded if MinFueling is below 60.
                        addClass.value = -1 * (addClass.stop_val - addClass.start_val);
                        addClass.start_time = pak_with_time[last_pak].Time;
                        addClass.stop_time = pak_with_time[i].Time;
                        // A calibrated drop resets start to 0, so value becomes minus stop. A drop
                        // from 160 to 40 gives start 0 and value -40, which is recorded if 40
                        // exceeds MinFueling.
                        if (addClass.stop_val < addClass.start_val) { addClass.start_val = 0; addClass.value = -1 * (addClass.stop_val - addClass.start_val); }
                        if (Math.Abs(addClass.value) > sens.MinFueling && addClass.stop_val > addClass.start_val)
                        {
                            addClass.address = addr.GetAddress(ref conn, addClass.lon, addClass.lat, obj.GroupId, true, userGroupID);
                            // The RFID search uses the full pakets list passed in, not the
                            // filtered copies.
                            addClass.rfid = getRFID(pakets, addClass.start_time, addClass.stop_time);
                            addClass.rfid_name = getRFIDName(addClass.rfid, drivers);
                            report.Add(addClass);
                        }
                        // The next run begins after the packet that closed this one.
                        last_pak = i + 1;                        
                    }

                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }

            return report;

        }
        /// <summary>
        /// Возвращает отчет о заправках с RFID.
        /// </summary>
        /// <param name="obj">объект</param>
        /// <param name="first">начиная с какой даты нужно строить отчет</param>
        /// <param name="second">заканчивая каикой датой нужно строить отчет</param>
        /// <param name="timeZone">сдвиг для дневного отчета, -1 не использовать</param>
        /// <param name="conn">соединение к базе</param>
        /// <param name="drivers">список водителей</param>
        public List<fmRFIDReportInfo> getObjectRFIDReport(fmObject obj, DateTime first, DateTime second, double timeZone, ref MySqlConnection conn, List<fmDriver> drivers, long userGroupID)
        {
            // Returns null when obj is null, when no fuel sensor is found, or when no packet
            // parses. Otherwise it returns records sorted by start_time, possibly partial if an
            // exception was logged. dt is derived exactly as in getObjectMotoReport.
            List<fmRFIDReportInfo> report = new List<fmRFIDReportInfo>();
            #region getArgs
            double dt = (first.ToLocalTime() - first).TotalHours;//вычисляем сдвиг между сервером и реально временем
            dt = timeZone - dt;//вычисляем сдвиг между сервером и необходимым
            if (obj == null)
            {
                return null;
            }
            // tank_no_param stays true only when no counter sensor measures fuel. It later decides
            // whether level-sensor fuelings must have a positive value to be reported.
            bool tank_no_param = true;
            FM_Address address = new FM_Address();
            List<Terminal_Paket> data = new List<Terminal_Paket>(); 
            #endregion


            #region Получаем пакеты
            try
            {
                List<fmSensor> tank = new List<fmSensor>();
                bool summ_tank = false;//если указано суммировать показания датчиков уровня, то запишем в эту переменную
                // With summTankFuel set, only the first tank or LLS fuel sensor is kept, because
                // summ_tank is raised right after it is added. Counter sensors are kept
                // regardless.
                for (int i = 0; i < obj.Sensors.Count; i++)
                {
                    if (needStopReport) break;

                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_TankFuel)
                    {
                        if (summ_tank) continue;
                        if (obj.summTankFuel) summ_tank = true;
                        tank.Add(obj.Sensors[i]);
                    }
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Counter && ((fmCounterSensorClass)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_TankFuel)
                    {//если счетчик
                        tank.Add(obj.Sensors[i]);
                        tank_no_param = false;
                    }
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_TankFuel)
                    {
                        if (summ_tank) continue;
                        if (obj.summTankFuel) summ_tank = true;
                        tank.Add(obj.Sensors[i]);
                    }
                }

                if (tank.Count == 0)
                {
                    return null;
                }

                // BETWEEN includes both bounds, matching the >= and <= query of the moto report.
                string sql = String.Format("select * from fm_t{0} where eventtime between @first and @second order by eventtime",
                    obj.IMEI);
                MySqlDataAdapter adap = new MySqlDataAdapter(sql, conn);
                adap.SelectCommand.Parameters.AddWithValue("@first", first.ToString(fmServer.DateTimeFormat));
                adap.SelectCommand.Parameters.AddWithValue("@second", second.ToString(fmServer.DateTimeFormat));
                DataTable tab = new DataTable();
                adap.Fill(tab);
                LanviNo.LanviNo scrutiny = new LanviNo.LanviNo();
                // Unlike the moto report, a row that throws here aborts the whole load through the
                // outer catch.
                for (int i = 0; i < tab.Rows.Count; i++)
                {
                    if (needStopReport) break;

                    Terminal_Paket tp = new Terminal_Paket();
                    bool ok = parsePaket((byte[])tab.Rows[i]["paket"], obj, scrutiny, out tp);
                    if (!ok) continue;
                    if (tp.GPSData != null)
                    {
                        tp.GPSData.Latitude = (double)tab.Rows[i]["lat"];
                        tp.GPSData.Longitude = (double)tab.Rows[i]["lon"];
                    }

                    tp.Time = tp.Time.ToLocalTime().AddHours(dt);

                    fmUtils.editTPExtPowerDepence(ref tp, obj);

                    data.Add(tp);
                }

                if (data.Count == 0)
                {
                    return null;
                }
                #endregion

                #region складываем пробег
                long sum_curr = 0;
                // Only counter 1 is changed, and only when summTeltCount is set. Because the
                // packet objects themselves are modified, every sensor processed below sees the
                // cumulative values.
                if (obj.summTeltCount)
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        if (data[i].ExtendedData != null)
                        {
                            // Counter 1 is made cumulative: each packet with ExtendedData gets the
                            // running total added, e.g. readings 10, 5, 7 become 10, 15, 22.
                            data[i].ExtendedData.setCounter(1, sum_curr + data[i].ExtendedData.getCounter(1));
                            sum_curr = data[i].ExtendedData.getCounter(1);
                        }
                    }
                }
                #endregion

                for (int j = 0; j < tank.Count; j++)
                {
                    if (needStopReport) break;

                    if (tank[j].SensorType == fmSensorTypeEnum.ST_TankFuel || (tank[j].SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)tank[j]).realSensorType == fmSensorTypeEnum.ST_TankFuel))
                    {
                        // Each fueling found on a level sensor becomes one record carrying that
                        // sensor's id and name, plus the RFID active around it.
                        fmFuelingDayReportClass fuels = getFuelings(obj, tank[j], data, 50, 200, 5, ref conn, false, userGroupID);

                        for (int i = 0; i < fuels.Fuelings.Count; i++)
                        {
                            if (needStopReport) break;

                            fmRFIDReportInfo addClass = new fmRFIDReportInfo();
                            addClass.address = fuels.Fuelings[i].Address;
                            addClass.lat = fuels.Fuelings[i].Lat;
                            addClass.lon = fuels.Fuelings[i].Lon;
                            addClass.sensorId = tank[j].SensorId;
                            addClass.sensorName = tank[j].Name;
                            addClass.start_val = fuels.Fuelings[i].beforeFuel;
                            addClass.stop_val = fuels.Fuelings[i].afterFuel;
                            addClass.value = fuels.Fuelings[i].Value;
                            addClass.start_time = fuels.Fuelings[i].StartTime;
                            addClass.stop_time = fuels.Fuelings[i].StopTime;
                            addClass.rfid = getRFID(data, addClass.start_time, addClass.stop_time);
                            addClass.rfid_name = getRFIDName(addClass.rfid, drivers);
                            // tank_no_param applies to the whole object, so the presence of any
                            // counter fuel sensor filters out level fuelings whose value is not
                            // above zero.
                            if(tank_no_param)report.Add(addClass);//добавляем данные, если датчик заполнен, то только если разница больше 0
                            else if (addClass.value > 0) report.Add(addClass);
                        }
                    }
                    else if (tank[j].SensorType == fmSensorTypeEnum.ST_Counter)
                    {
                        // Counter data is cut into segments at points of sustained motion, and
                        // each segment goes through getSplitRFIDReport separately so a counter run
                        // never spans a drive.
                        List<Terminal_Paket> sepPak = new List<Terminal_Paket>();
                        for (int i = 0; i < data.Count; i++)
                        {
                            if (needStopReport) break;

                            if (data[i].GPSData != null)
                            {
                                if (data[i].GPSData.State == GPSstate.GPS_valid)
                                {
                                    // Packets slower than correctSpeed join the current segment,
                                    // as do those without GPS or with an invalid fix. A packet at
                                    // or above correctSpeed never joins any segment.
                                    if (data[i].GPSData.Speed < obj.correctSpeed)
                                    {
                                        sepPak.Add(data[i]);
                                    }
                                    else
                                    {
                                        #region проверяем пять последних пакетов
                                        // A fast packet splits the data only if the next four
                                        // packets all have valid fixes faster than correctSpeed.
                                        // Among the last four packets there are too few followers,
                                        // so no split happens there.
                                        bool ok = true;
                                        try
                                        {
                                            if (i + 4 < data.Count)
                                            {
                                                if (data[i + 1].GPSData != null && data[i + 2].GPSData != null
                                                    && data[i + 3].GPSData != null && data[i + 4].GPSData != null)
                                                {
                                                    if (data[i + 1].GPSData.State == GPSstate.GPS_valid
                                                        && data[i + 1].GPSData.State == GPSstate.GPS_valid
                                                        && data[i + 2].GPSData.State == GPSstate.GPS_valid
                                                        && data[i + 3].GPSData.State == GPSstate.GPS_valid
                                                        && data[i + 4].GPSData.State == GPSstate.GPS_valid)
                                                    {
                                                        if (data[i + 1].GPSData.Speed > obj.correctSpeed
                                                            && data[i + 2].GPSData.Speed > obj.correctSpeed
                                                            && data[i + 3].GPSData.Speed > obj.correctSpeed
                                                            && data[i + 4].GPSData.Speed > obj.correctSpeed)
                                                        {//если несколько последних пакетов спдеед большо максимального то условие выполняется
                                                            ok = true;
                                                        }
                                                        else ok = false;
                                                    }
                                                    else ok = false;
                                                }
                                                else ok = false;
                                            }
                                            else ok = false;
                                        }
                                        catch
                                        { }
                                        #endregion

                                        if (ok)
                                        {//разделяем
                                            // An empty segment is not passed on, so a stretch of
                                            // consecutive fast packets causes only one split.
                                            if (sepPak.Count > 0)
                                            {
                                                List<fmRFIDReportInfo> split_by_rfid = new List<fmRFIDReportInfo>();
                                                split_by_rfid = getSplitRFIDReport(obj, tank[j], sepPak, ref conn, drivers, address, userGroupID);
                                                if (split_by_rfid.Count > 0) report.AddRange(split_by_rfid);
                                                sepPak.Clear();
                                            }
                                        }
                                    }
                                }
                                else sepPak.Add(data[i]);
                            }
                            else sepPak.Add(data[i]);                            
                        }                        
                        // Processes the last segment, which the loop leaves open.
                        if (sepPak.Count > 0)
                        {
                            List<fmRFIDReportInfo> split_by_rfid = new List<fmRFIDReportInfo>();
                            split_by_rfid = getSplitRFIDReport(obj, tank[j], sepPak, ref conn, drivers, address, userGroupID);
                            if (split_by_rfid.Count > 0) report.AddRange(split_by_rfid);
                            sepPak.Clear();//очищаем
                        }
                    }
                }



            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }

            // Exchange sort by start_time ascending: each pass moves the earliest remaining record
            // to position i. It runs even after a logged exception, so partial results are still
            // ordered, though records with equal start times may swap.
            for (int i = 0; i < report.Count; i++)
            {
                for (int j = i; j < report.Count; j++)
                {
                    if (report[j].start_time < report[i].start_time)
                    {
                        fmRFIDReportInfo temp = report[i];
                        report[i] = report[j];
                        report[j] = temp;
                    }
                }
            }

            return report;


        }
        /// <summary>
        /// Возвращает имя водителя по rfid
        /// </summary>
        private string getRFIDName(long rfid, List<fmDriver> drivers)
        {
            // If several drivers share the rfid, the last one in the list wins. No match gives an
            // empty string, and a failure such as a null list is logged and also yields an empty
            // string.
            string rf = "";
            try
            {
                for (int i = 0; i < drivers.Count; i++) if (drivers[i].rfid == rfid) rf = drivers[i].fio;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            return rf;
        }
        /// <summary>
        /// Ищет RFID код.
        /// </summary>
        public long getRFID(List<Terminal_Paket> pakets, DateTime start, DateTime stop)
        {
            // The scan stops at the first packet later than stop, so pakets must be in time order.
            // The last positive RFID1 read at or before stop wins, even one read before start.
            long rfid = 0;
            DateTime last_time = DateTime.MinValue;
            try
            {
                for (int i = 0; i < pakets.Count; i++)
                {
                if(pakets[i].Time>stop)
                {
                    break;
                }
                if (pakets[i].ExtendedData != null)
                {
                    if (pakets[i].ExtendedData.getRFID1() > 0)
                    {
                        rfid = pakets[i].ExtendedData.getRFID1();
                        last_time = pakets[i].Time;
                    }
                }
            }
                // A read earlier than start counts only within five minutes. A read at 10:02 with
                // start 10:05 is kept, while one at 9:50 gives 0. With no read at all, last_time
                // stays MinValue and rfid stays 0.
                if(last_time<start)if(Math.Abs((start - last_time).TotalMinutes) > 5 )rfid = 0;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                rfid = 0;
            }


            return rfid;
        }

        /// <summary>
        /// Invokes object.MemberwiseClone through reflection because that method is protected. The
        /// copy has the same runtime type with all fields copied, so reference fields are shared
        /// with src. A null src gives null.
        /// </summary>
        internal static T cloneShallow<T>(T src) where T : class
        {
            if (src == null) return null;
            return (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(src, null);
        }


    }
}
