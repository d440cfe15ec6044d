/*
 * Builds per-day distance and fuel reports for one tracked object from raw terminal packets stored
 * in a per-IMEI MySQL table. getObjectDistanceReport walks the requested range in day-sized
 * windows aligned to the caller's time zone. For each window it queries, parses and filters the
 * packets, then computes distance, speed, parking, run time and per-sensor fuel.
 * getObjectFullFuelReport loads the whole range in one query and splits the packets into calendar
 * days itself, adding fuelings, idle fuel and engine-time figures. Both methods pick fuel sensors
 * by similar rules, shift packet times by the same zone offset, and carry each sensor's last fuel
 * level from day to day in a hashtable so consecutive days join up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using MySql.Data.MySqlClient;

using LanviNo;

namespace FM_Library
{
    public partial class fmReportsClass
    {
        /// <summary>
        /// Returns one DistanceDayReportClass per report-zone day between first and second. The
        /// list is empty when needStopReport is already set or obj is null, holds only the finished
        /// days when needStopReport is set midway, and is null after any exception outside the
        /// per-row parsing. repType decides what runs: parking and run time for RT_Distance and
        /// RT_Moto, MotoHours only for RT_Moto, NormFuel for RT_Fuel and RT_Distance, and sensor
        /// fuel for every type except RT_Distance.
        /// </summary>
        public List<DistanceDayReportClass> getObjectDistanceReport(fmObject obj, DateTime first, DateTime second, double timeZone, int period, int range_max, int epsilon, ref MySqlConnection conn, Boolean needGraph, fmReportTypeEnum repType, long userGroupID)
        {
            List<DistanceDayReportClass> ret = new List<DistanceDayReportClass>(); ;

            // Checked before any work, so a pending stop request yields an empty list rather than
            // null.
            if (needStopReport)
                return ret;

            fmGraphInfoClass graphInfo = new fmGraphInfoClass();

            CountDistanceClass workDist = new CountDistanceClass();

            // dif is the shift from server-local time to the report zone. For a UTC or unspecified
            // first, ToLocalTime minus first gives the server's UTC offset, and timeZone minus
            // that offset is added after every ToLocalTime below. Example: a server at UTC+3 and
            // timeZone 5 give dif = 2.
            double dif = ((first.ToLocalTime()) - first).TotalHours;
            dif = timeZone - dif;

            if (obj == null)
                return ret;

            Boolean needFuel = false;
            FM_Address prev_address = new FM_Address();

            List<fmSensor> sensors = new List<fmSensor>();
            fmCounterSensorClass fs = null;
            fmCounterSensorClass f0 = null;
            fmCounterSensorClass can_fs = null;
            fmCounterSensorClass can_f0 = null;
            Boolean CANFuelExists = false;
            Boolean wasAddedAnalogFuel = false;
            // Collects the sensors to measure, in the order of obj.Sensors; that order later
            // decides which sensor sets the report's Fuel total and which counter is seen first as
            // a pair.
            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel)
                {
                    // With summAnalogFuel set, only the first ST_Fuel sensor is taken; for
                    // example, three tank sensors give one entry.
                    if (obj.summAnalogFuel)
                    {
                        if (!wasAddedAnalogFuel)
                        {
                            sensors.Add(obj.Sensors[i]);
                            wasAddedAnalogFuel = true;
                        }
                    }
                    else
                    {
                        sensors.Add(obj.Sensors[i]);
                    }
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_StrelaD232)
                {
                    sensors.Add(obj.Sensors[i]);
                }
                // LLS sensors are taken only when their realSensorType is also ST_LLS; the cast
                // expects every ST_LLS sensor to be an fmLLSSensor.
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_LLS)
                {
                    sensors.Add(obj.Sensors[i]);
                }
                // Fuel counters are picked by SensorId. Id 26 is always added and kept as f0. Id
                // 27 is kept as fs and added only when neither it nor an already seen id 26 has
                // useSub set. Ids 47 and 48 follow the same rule as a second pair through can_f0
                // and can_fs. Because f0 is tested as it stands when id 27 is reached, an id 26
                // listed after id 27 has no effect on it.
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Counter && ((fmCounterSensorClass)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_Fuel)
                {
                    if (obj.Sensors[i].SensorId == 26)
                    {
                        sensors.Add(obj.Sensors[i]);
                        f0 = (fmCounterSensorClass)obj.Sensors[i];
                    }
                    if (obj.Sensors[i].SensorId == 27)
                    {
                        fs = (fmCounterSensorClass)obj.Sensors[i];
                        if (!fs.useSub)
                        {
                            if (f0 == null || (f0 != null && !f0.useSub))
                                sensors.Add(obj.Sensors[i]);
                        }
                    }
                    if (obj.Sensors[i].SensorId == 47)
                    {
                        sensors.Add(obj.Sensors[i]);
                        can_f0 = (fmCounterSensorClass)obj.Sensors[i];
                    }
                    if (obj.Sensors[i].SensorId == 48)
                    {
                        can_fs = (fmCounterSensorClass)obj.Sensors[i];
                        if (!can_fs.useSub)
                        {
                            if (can_f0 == null || (can_f0 != null && !can_f0.useSub))
                                sensors.Add(obj.Sensors[i]);
                        }
                    }
                }
                // Any ST_CANFuel sensor suppresses the ST_CANFuelTank sensors that the next pass
                // would otherwise add.
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuel)
                {
                    sensors.Add(obj.Sensors[i]);
                    CANFuelExists = true;
                }
            }

            //заправки с датчиков топлива когда датчиков масхода нет + когда нет CAN
            if (!CANFuelExists)
            {
                // Runs as a second pass, so tank sensors land after all other collected sensors.
                for (int i = 0; i < obj.Sensors.Count; i++)
                {
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                        sensors.Add(obj.Sensors[i]);
                }
            }



            // Fuel is computed only when at least one sensor was collected, and never for
            // RT_Distance.
            if (sensors.Count == 0) needFuel = false; else needFuel = true;
            if (repType == fmReportTypeEnum.RT_Distance)
                needFuel = false;
            List<Terminal_Paket> pakets = new List<Terminal_Paket>();
            // fs2 is one decoder instance shared by every parsePaket call in this method.
            LanviNo.LanviNo fs2 = new LanviNo.LanviNo();
            DateTime tic = DateTime.Now;
            try
            {
                DateTime cur_dt = first;
                DateTime real_dt = cur_dt.ToLocalTime().AddHours(dif);
                // cur_dt and real_end_dt are the UTC bounds of the current window; real_end_dt is
                // 23:59:59 of the report-zone day holding first, moved back to UTC. Example with
                // dif 2 on a UTC+3 server: first at 10:00 UTC is 15:00 in the report zone.
                // 23:59:59 that day becomes 20:59:59 server time, and with -dif it is 18:59:59
                // UTC.
                DateTime real_end_dt = new DateTime(real_dt.Year, real_dt.Month, real_dt.Day, 23, 59, 59).ToUniversalTime().AddHours(-dif);

                bool needToRun = true;
                int run_count = 0;
                // Maps SensorId to the end level x of the previous window; it lives across all
                // windows.
                Hashtable lastValues = new Hashtable();
                // Each pass handles one window. From the second pass on, windows run from
                // report-zone midnight to 23:59:59, so the first window may cover only part of its
                // day.
                while (needToRun)
                {
                    if (run_count == 1)
                    {
                        // Midnight of the report-zone day that real_end_dt (in UTC) ends.
                        real_dt = real_end_dt.ToLocalTime().AddHours(dif).Date.ToUniversalTime().AddHours(-dif);
                        cur_dt = real_dt;
                    }

                    // A window reaching past second is clamped to it and marked as the last pass;
                    // the body still runs for this window.
                    if (real_end_dt > second)
                    {
                        real_end_dt = second;
                        needToRun = false;
                    }

                    // An empty or inverted window ends the loop, for example when the clamp makes
                    // real_end_dt equal to cur_dt.
                    if (cur_dt > real_end_dt)
                        break;
                    if (cur_dt == real_end_dt)
                        break;

                    if (needStopReport)
                        break;

                    // Each object has its own table named from its IMEI. Both bounds are inclusive
                    // and rows come oldest first, which the first and last valid fix searches
                    // below depend on.
                    string q = string.Format("select  * from fm_t{0} where eventtime >= '{1}' and eventtime <= '{2}' order by eventtime asc", new object[] { obj.IMEI, cur_dt.ToString(fmServer.DateTimeFormat), real_end_dt.ToString(fmServer.DateTimeFormat) });
                    MySqlDataAdapter mda = new MySqlDataAdapter(q, conn);
                    // Allows each window query up to 120 seconds.
                    mda.SelectCommand.CommandTimeout = 120;
                    System.Data.DataTable tb = new System.Data.DataTable();
                    mda.Fill(tb);
                    tic = DateTime.Now;
                    double speedMax = 0;
                    for (int i = 0; i < tb.Rows.Count; i++)
                    {
                        if (needStopReport)
                            break;
                        try
                        {
                            Terminal_Paket tp = new Terminal_Paket();

                            // Rows that fail to parse are skipped. Any exception while handling
                            // one row is swallowed by the empty catch, so one bad row does not end
                            // the report.
                            Boolean isOk = parsePaket((byte[])tb.Rows[i]["paket"], obj, fs2, out tp);

                            if (!isOk)
                                continue;

                            if (tp.GPSData != null)
                            {
                                // Coordinates come from the lat and lon columns, replacing what
                                // the packet decoded.
                                tp.GPSData.Latitude = (double)tb.Rows[i]["lat"];
                                tp.GPSData.Longitude = (double)tb.Rows[i]["lon"];
                            }

                            // Packet times move into the report zone with the same dif, so packet
                            // times are report-zone local while cur_dt and real_end_dt stay UTC.
                            tp.Time = tp.Time.ToLocalTime().AddHours(dif);

                            fmUtils.editTPExtPowerDepence(ref tp, obj);

                            pakets.Add(tp);
                        }
                        catch
                        {
                        }

                    }
                    // Releases the rows; only the parsed list is kept from here on.
                    tb.Clear();

                    fmServer.debugLog(String.Format("parse all pakets: {0}", DateTime.Now - tic));

                    double distOne = 0;
                    double distAll = 0;

                    if (needStopReport)
                        break;

                    // The filtered list replaces pakets before any measure is taken, so speed,
                    // distance, parking and fuel all see filtered packets.
                    pakets = obj.ExcludeGPSFluctuation(pakets);

                    for (int i = 0; i < pakets.Count; i++)
                    {
                        // Peak speed counts only valid fixes; further down it is zeroed when below
                        // correctSpeed.
                        if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                        {
                            speedMax = Math.Max(speedMax, pakets[i].GPSData.Speed);
                        }
                    }

                    long telt_max = 0;
                    if (obj.summTeltCount)
                    {
                        // When summTeltCount is set, counter 1 becomes a running total across the
                        // day's packets.
                        for (int i = 0; i < pakets.Count; i++)
                        {
                            if (pakets[i].ExtendedData != null)
                            {
                                // Example: counter values 5, 3 and 4 on successive packets become
                                // 5, 8 and 12.
                                pakets[i].ExtendedData.setCounter(1, telt_max + pakets[i].ExtendedData.getCounter(1));
                                telt_max = pakets[i].ExtendedData.getCounter(1);
                            }
                        }
                    }

                    tic = DateTime.Now;
                    DateTime dtstart;
                    DateTime dtstop;
                    // Distance and the first and last movement times are taken from the real
                    // packets only, before the boundary packets below are inserted.
                    distAll = getDistance(pakets, out dtstart, out dtstop, obj, true);
                    Terminal_Paket start_tp = null;
                    // Adds a stationary packet at the window start that copies the earliest valid
                    // fix, so the list used for parking, run time and fuel begins at cur_dt.
                    for (int i = 0; i < pakets.Count; i++)
                    {
                        if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                        {
                            start_tp = new Terminal_Paket();
                            // Window start converted the same way as packet times, so start_tp
                            // carries cur_dt in report-zone time.
                            start_tp.Time = cur_dt.ToLocalTime().AddHours(dif);
                            start_tp.GPSData = cloneShallow(pakets[i].GPSData);
                            start_tp.PakType = pakets[i].PakType;

                            if (start_tp.GPSData.Speed > obj.correctSpeed)
                            {
                                // tp2 is a separate zero-speed packet at the fix time. It shares
                                // the copied GPSData with start_tp, so the original packet keeps
                                // its speed.
                                Terminal_Paket tp2 = new Terminal_Paket();
                                tp2.GPSData = start_tp.GPSData;
                                tp2.PakType = start_tp.PakType;
                                tp2.Time = pakets[i].Time;
                                tp2.GPSData.Speed = 0d;
                                start_tp.GPSData.Speed = 0d;

                                // tp2 is inserted first and start_tp then lands before it, so the
                                // list starts with start_tp (window start), then tp2 (fix time),
                                // then the real packets.
                                pakets.Insert(0, tp2);
                            }

                            break;
                        }
                    }
                    if (start_tp != null)
                        pakets.Insert(0, start_tp);

                    Terminal_Paket stop_tp = null;
                    for (int i = pakets.Count - 1; i >= 0; i--)
                    {
                        if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                        {
                            // The mirror step at the window end copies the last valid fix to
                            // real_end_dt.
                            stop_tp = new Terminal_Paket();
                            stop_tp.Time = real_end_dt.ToLocalTime().AddHours(dif);
                            stop_tp.GPSData = cloneShallow(pakets[i].GPSData);
                            stop_tp.PakType = pakets[i].PakType;

                            if (stop_tp.GPSData.Speed > obj.correctSpeed)
                            {
                                Terminal_Paket tp2 = new Terminal_Paket();
                                tp2.GPSData = stop_tp.GPSData;
                                tp2.PakType = stop_tp.PakType;
                                tp2.Time = pakets[i].Time;
                                tp2.GPSData.Speed = 0d;
                                stop_tp.GPSData.Speed = 0d;

                                // tp2 is appended before stop_tp, keeping the list in time order:
                                // real packets, tp2 at the fix time, then stop_tp at the window
                                // end.
                                pakets.Add(tp2);
                            }
                            break;
                        }
                    }
                    if (stop_tp != null)
                        pakets.Add(stop_tp);

                    // The report day is the report-zone date of the window end, so a partial first
                    // window is still labelled with its own day. distOne is always 0 at this
                    // point.
                    DistanceDayReportClass rep = new DistanceDayReportClass(real_end_dt.ToLocalTime().AddHours(dif).Date, distAll, distOne);
                    rep.StartRunTime = dtstart;
                    rep.StopRunTime = dtstop;
                    rep.maxSpeed = speedMax;
                    // A peak below correctSpeed counts as standing still; for example, 3 with
                    // correctSpeed 5 is stored as 0.
                    if (rep.maxSpeed < obj.correctSpeed)
                        rep.maxSpeed = 0;

                    double current_correctSpeed = obj.correctSpeed;
                    double current_correctDist = obj.correctDist;

                    fmParkingClass prk = new fmParkingClass();
                    fmAlarmFilterClass am = new fmAlarmFilterClass();
                    if (repType == fmReportTypeEnum.RT_Distance || repType == fmReportTypeEnum.RT_Moto)
                    {
                        tic = DateTime.Now;
                        // prev_address is passed by reference and kept across windows.
                        am.getParking(obj, pakets, current_correctSpeed, out prk, ref conn, false, ref prev_address, cur_dt, real_end_dt, userGroupID);
                        TimeSpan parkTime = new TimeSpan();
                        if (prk != null)
                        {
                            for (int i = 0; i < prk.Parking.Count; i++)
                            {
                                // Only stops lasting more than one minute, in either direction,
                                // add to ParkingTime.
                                if (Math.Abs((prk.Parking[i].StopTime - prk.Parking[i].StartTime).TotalMinutes) > 1)
                                {
                                    parkTime = parkTime + (prk.Parking[i].StopTime - prk.Parking[i].StartTime);
                                }
                            }
                        }
                        rep.ParkingTime = parkTime;
                        // A window with no packets and no parking is reported as a full 24-hour
                        // stop.
                        if (pakets.Count == 0 && rep.ParkingTime.TotalMinutes == 0)
                            rep.ParkingTime = new TimeSpan(24, 0, 0);
                        tic = DateTime.Now;
                        rep.RunTime = getRunTime(pakets, obj);
                        // For RT_Distance, the parking sum is replaced by the part of the window
                        // that is not run time. Example: a full window of 23:59:59 with RunTime 2
                        // h gives ParkingTime 21:59:59.
                        if (repType == fmReportTypeEnum.RT_Distance)
                            rep.ParkingTime = real_end_dt - cur_dt - rep.RunTime;
                    }

                    double out_fuel = 0;
                    double fuelSumm = 0;
                    if (needFuel)
                    {
                        tic = DateTime.Now;
                        // Each collected sensor is measured over the window's packets, boundary
                        // packets included. realBegin is the calendar date of cur_dt, which is
                        // UTC.
                        for (int i = 0; i < sensors.Count; i++)
                        {
                            double end = 0;
                            double x = 0;

                            graphInfo = new fmGraphInfoClass();
                            DateTime realBegin = new DateTime(cur_dt.Year, cur_dt.Month, cur_dt.Day);

                            double zaprsx = 0;
                            double slivsx = 0;

                            // fmServer.useNewFuelCount chooses between the two counting routines.
                            // Only getFuelNew fills zaprsx and slivsx; otherwise they stay 0.
                            if (!fmServer.useNewFuelCount)
                            {
                                // Sensor 47 is paired with can_fs and every other sensor with fs.
                                // end receives the level at the start and x the level at the end,
                                // as stored into the Start and End fields below.
                                if (sensors[i].SensorId == 47)
                                    out_fuel = getFuel(obj, sensors[i], pakets, realBegin, period, range_max, epsilon,
                                        false, out end, out x, can_fs, out graphInfo, needGraph);
                                else
                                    out_fuel = getFuel(obj, sensors[i], pakets, realBegin, period, range_max, epsilon,
                                        false, out end, out x, fs, out graphInfo, needGraph);
                            }
                            else
                            {
                                if (sensors[i].SensorId == 47)
                                    out_fuel = getFuelNew(obj, sensors[i], pakets, realBegin, period, range_max, epsilon,
                                        false, out end, out x, can_fs, out graphInfo, needGraph, userGroupID, ref conn,
                                        out zaprsx, out slivsx);
                                else
                                    out_fuel = getFuelNew(obj, sensors[i], pakets, realBegin, period, range_max, epsilon,
                                        false, out end, out x, fs, out graphInfo, needGraph, userGroupID, ref conn,
                                        out zaprsx, out slivsx);
                            }

                            // A negative start level is clamped to 0.
                            if (end < 0)
                                end = 0;

                            // Joins this window to the previous one for the same sensor. A window
                            // with no readings (start, end and consumption all 0) repeats the
                            // previous end level as both its start and its end.
                            if (lastValues.ContainsKey(sensors[i].SensorId))
                            {
                                double lastEnd = (double)lastValues[sensors[i].SensorId];

                                if (end == 0 && x == 0 && out_fuel == 0)
                                {
                                    end = lastEnd;
                                    x = lastEnd;
                                }

                                // When both windows have data, the gap between the previous end
                                // and this start counts as consumption, and the start is moved to
                                // the previous end. Example: previous end 80, start 75 and
                                // out_fuel 10 give out_fuel 15 and start 80. After the first
                                // branch out_fuel is still 0, so the two branches never both
                                // apply.
                                if (lastEnd != 0 && end != 0 && out_fuel != 0)
                                {
                                    out_fuel += lastEnd - end;
                                    end = lastEnd;
                                }
                            }

                            // Stored after the adjustment, so the next window joins to this
                            // window's end level.
                            lastValues[sensors[i].SensorId] = x;

                            // Results are routed by sensor type. ST_Fuel results are kept per
                            // SensorId and summed into fuelSumm. Counter, CAN and RS232 results go
                            // to single fields and fixed graph slots, so a later sensor of the
                            // same type overwrites an earlier one.
                            if (sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel)
                            {
                                rep.Fuels[sensors[i].SensorId] = out_fuel;
                                rep.zaprs[sensors[i].SensorId] = zaprsx;
                                rep.slivs[sensors[i].SensorId] = slivsx;
                                rep.StartFuels[sensors[i].SensorId] = end;
                                rep.EndFuels[sensors[i].SensorId] = x;
                                fuelSumm += out_fuel;

                                if (needGraph)
                                    rep.graphInfo[sensors[i].SensorId] = graphInfo;
                            }
                            if (sensors[i].SensorType == fmSensorTypeEnum.ST_Counter)
                            {
                                rep.counterFuel = out_fuel;
                                if (needGraph)
                                    rep.graphInfo[60] = graphInfo;
                            }
                            if (sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuel || sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                            {
                                rep.CANFuel = out_fuel;
                                rep.StartCANFuel = end;
                                rep.EndCANFuel = x;
                                if (needGraph)
                                    rep.graphInfo[50] = graphInfo;
                            }
                            if (sensors[i].SensorType == fmSensorTypeEnum.ST_StrelaD232)
                            {
                                rep.DUTRS232 = out_fuel;
                                rep.StartRSFuel = end;
                                rep.EndRSFuel = x;
                                rep.zaprRS = zaprsx;
                                rep.slivRS = slivsx;
                                if (needGraph)
                                    rep.graphInfo[70] = graphInfo;
                            }
                        }

                        // The summed Fuel is set only when the first collected sensor is ST_Fuel;
                        // sensors is non-empty here because needFuel requires it.
                        if (sensors[0].SensorType == fmSensorTypeEnum.ST_Fuel)
                        {
                            rep.Fuel = fuelSumm;
                        }
                    }

                    if (repType == fmReportTypeEnum.RT_Moto)
                    {
                        tic = DateTime.Now;
                        rep.MotoHours = getMotoHours(obj, pakets);
                    }

                    if (repType == fmReportTypeEnum.RT_Fuel || repType == fmReportTypeEnum.RT_Distance)
                    {
                        tic = DateTime.Now;
                        // MotoHours is set above only for RT_Moto, so for RT_Fuel and RT_Distance
                        // the span passed is the report's initial MotoHours minus RunTime.
                        rep.NormFuel = getNormFuel(obj, pakets, (rep.MotoHours - rep.RunTime));
                    }

                    // Average speed is Distance/1000 per run hour; for example, 120000 over 2 h
                    // gives 60. It is skipped when RunTime is zero.
                    if (rep.RunTime.TotalHours != 0)
                        rep.AvgSpeed = (rep.Distance / 1000) / rep.RunTime.TotalHours;

                    // Fuel per 100 units of Distance/1000, using fuelSumm, which holds only
                    // ST_Fuel sensors; for example, 12 over 150000 gives 8.
                    if (rep.Distance != 0)
                        rep.DistFuel = (fuelSumm / (rep.Distance / 1000)) * 100; ;

                    // A report whose Day equals the last one added is dropped, keeping the first
                    // report for that day.
                    if (ret.Count > 0 && ret[ret.Count - 1].Day == rep.Day)
                    {

                    }
                    else
                        ret.Add(rep);

                    //need togo twice (3 days) because info can be got from previous day
                    distOne = 0;
                    distAll = 0;

                    // Clearing pakets starts the next window fresh. Both bounds advance a day, and
                    // on the next pass cur_dt is realigned to midnight because run_count will be
                    // 1.
                    pakets.Clear();
                    cur_dt = cur_dt.AddDays(1);
                    real_end_dt = real_end_dt.AddDays(1);
                    run_count++;
                }
            }
            catch (Exception ex)
            {
                // Any error outside per-row parsing is passed to fmServer.OnError, and the caller
                // gets null instead of partial results.
                fmServer.OnError(ex);
                ret = null;
            }
            finally
            {
            }
            return ret;
        }

        /// <summary>
        /// get object full fuel report
        /// </summary>
        public List<fmFullFuelDayReportClass> getObjectFullFuelReport(fmObject obj, DateTime first, DateTime second,
            double timeZone, int period, int range_max, int epsilon, ref MySqlConnection conn, Boolean needGraph, long userGroupID)
        {
            // Returns one fmFullFuelDayReportClass per day group built from the packets. The list
            // is empty when obj is null or no sensor is collected, and null if the query or setup
            // fails. An error inside one day's processing is logged and the loop moves on. Unlike
            // getObjectDistanceReport, this method never checks needStopReport.
            List<fmFullFuelDayReportClass> ret = new List<fmFullFuelDayReportClass>();
            fmGraphInfoClass graphInfo = new fmGraphInfoClass();
            // Same zone shift as in getObjectDistanceReport: the server offset for first is
            // subtracted from timeZone.
            double dif = ((first.ToLocalTime()) - first).TotalHours;
            dif = timeZone - dif;

            if (obj == null)
                return ret;

            FM_Address prev_address = new FM_Address();

            List<fmSensor> sensors = new List<fmSensor>();
            fmCounterSensorClass fs = null;
            fmCounterSensorClass f0 = null;

            Boolean CANFuelExists = false;
            Boolean wasAddedAnalogFuel = false;
            // Sensor choice matches getObjectDistanceReport, except that ids 47 and 48 are both
            // added without a useSub check and no CAN pair is recorded, so fs is the only pair
            // passed to the fuel routines.
            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel)
                {
                    if (obj.summAnalogFuel)
                    {
                        if (!wasAddedAnalogFuel)
                        {
                            sensors.Add(obj.Sensors[i]);
                            wasAddedAnalogFuel = true;
                        }
                    }
                    else
                    {
                        sensors.Add(obj.Sensors[i]);
                    }
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_StrelaD232)
                {
                    sensors.Add(obj.Sensors[i]);
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Counter && ((fmCounterSensorClass)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_Fuel)
                {
                    if (obj.Sensors[i].SensorId == 26)
                    {
                        sensors.Add(obj.Sensors[i]);
                        f0 = (fmCounterSensorClass)obj.Sensors[i];
                    }
                    if (obj.Sensors[i].SensorId == 27)
                    {
                        fs = (fmCounterSensorClass)obj.Sensors[i];
                        if (!fs.useSub)
                        {
                            if (f0 == null || (f0 != null && !f0.useSub))
                                sensors.Add(obj.Sensors[i]);
                        }
                    }
                    if (obj.Sensors[i].SensorId == 47 || obj.Sensors[i].SensorId == 48)
                        sensors.Add(obj.Sensors[i]);
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuel)
                {
                    sensors.Add(obj.Sensors[i]);
                    CANFuelExists = true;
                }
            }

            //заправки с датчиков топлива когда датчиков масхода нет + когда нет CAN
            if (!CANFuelExists)
            {
                for (int i = 0; i < obj.Sensors.Count; i++)
                {
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                        sensors.Add(obj.Sensors[i]);
                }
            }

            // Unlike the distance report, nothing is produced when no fuel sensor is found.
            if (sensors.Count == 0)
                return ret;

            List<DateTime> dateTimeList = new List<DateTime>();

            LanviNo.LanviNo fs2 = new LanviNo.LanviNo();
            List<Terminal_Paket> pakets = new List<Terminal_Paket>();

            DateTime tic = DateTime.Now;
            try
            {
                // The whole range is read in one inclusive, time-ordered query; the days are split
                // in memory below.
                string q = string.Format("select * from fm_t{0} where eventtime >= '{1}' and eventtime <= '{2}' order by eventtime asc",
                    new object[] { obj.IMEI, first.ToString(fmServer.DateTimeFormat), second.ToString(fmServer.DateTimeFormat) });
                MySqlDataAdapter mda = new MySqlDataAdapter(q, conn);
                mda.SelectCommand.CommandTimeout = 120;
                System.Data.DataTable tb = new System.Data.DataTable();
                mda.Fill(tb);
                tic = DateTime.Now;
                for (int i = 0; i < tb.Rows.Count; i++)
                {
                    try
                    {
                        Terminal_Paket tp = new Terminal_Paket();

                        Boolean isOk = parsePaket((byte[])tb.Rows[i]["paket"], obj, fs2, out tp);

                        if (!isOk)
                            continue;

                        if (tp.GPSData != null)
                        {
                            tp.GPSData.Latitude = (double)tb.Rows[i]["lat"];
                            tp.GPSData.Longitude = (double)tb.Rows[i]["lon"];
                        }

                        // Times are shifted into the report zone here, so the grouping below uses
                        // report-zone calendar days.
                        tp.Time = tp.Time.ToLocalTime().AddHours(dif);

                        fmUtils.editTPExtPowerDepence(ref tp, obj);

                        pakets.Add(tp);
                    }
                    catch (Exception ex) { }
                }

                CountDistanceClass counterDist = new CountDistanceClass();

                // Same GPS filtering and optional counter-1 running total as in the distance
                // report, applied across the whole range rather than per day.
                pakets = obj.ExcludeGPSFluctuation(pakets);

                long telt_max = 0;
                if (obj.summTeltCount)
                {
                    for (int i = 0; i < pakets.Count; i++)
                    {
                        if (pakets[i].ExtendedData != null)
                        {
                            pakets[i].ExtendedData.setCounter(1, telt_max + pakets[i].ExtendedData.getCounter(1));
                            telt_max = pakets[i].ExtendedData.getCounter(1);
                        }
                    }
                }

                double distance = 0;
                double all_dist = 0;
                List<Terminal_Paket> current_list = new List<Terminal_Paket>();

                Hashtable lastValues = new Hashtable();
                // Groups packets by comparing each packet's day with the next one's. Packet i is
                // added only when packet i+1 falls on the same day. A group is closed when the day
                // changes or at the second-to-last index. Example: day 10 at 08:00 and 09:00, then
                // day 11 at 07:00 and 08:00, give {08:00} closed at i=1 and {07:00} closed at i=2.
                // Fewer than two packets produce no reports.
                for (int i = 0; i < pakets.Count - 1; i++)
                {
                    try
                    {
                        DateTime begin = new DateTime(pakets[i].Time.Year, pakets[i].Time.Month, pakets[i].Time.Day);
                        DateTime end = new DateTime(pakets[i + 1].Time.Year, pakets[i + 1].Time.Month, pakets[i + 1].Time.Day);

                        if (begin == end)
                        {
                            current_list.Add(pakets[i]);
                            all_dist++;
                        }

                        if (begin != end || i == pakets.Count - 2) //new day (01-03-2016)
                        {
                            // A closing step with nothing collected is skipped.
                            if (current_list.Count == 0) continue;

                            tic = DateTime.Now;

                            // begin=10-10/end=10-12
                            // we calc distance from 10 to 11 / from 11 to 12 (not from current date to any) (2016-03-08)
                            bool wasAdded = false;
                            // For every group but the last, and only when useSpeedforDist is off,
                            // the next day's first packet is borrowed so the distance covers the
                            // step across midnight. The last argument to getDistance is true only
                            // when nothing was borrowed, and the borrowed packet is removed right
                            // after.
                            if (i < pakets.Count - 2 && !obj.useSpeedforDist) // not last day
                            {
                                current_list.Add(pakets[i + 1]);
                                wasAdded = true;
                            }

                            // begin and end are reused as out targets; their day values are not
                            // needed after this point.
                            distance = getDistance(current_list, out end, out begin, obj, !wasAdded);

                            if (wasAdded)
                                current_list.RemoveAt(current_list.Count-1);

                            fmFullFuelDayReportClass rep = new fmFullFuelDayReportClass();
                            // Day is the date of the group's first packet in report-zone time.
                            rep.Day = current_list[0].Time.Date;
                            rep.Distance = distance;

                            double current_correctSpeed = obj.correctSpeed;
                            double current_correctDist = obj.correctDist;

                            // Run time for the group, stored as RunTime and subtracted for
                            // HolostMotoTime below.
                            TimeSpan driveTime = getRunTime(current_list, obj);

                            double fullFuelCounter = 0;
                            double fuelSumm = 0;

                            tic = DateTime.Now;
                            for (int j = 0; j < sensors.Count; j++)
                            {
                                double end1 = 0;
                                double x = 0;
                                graphInfo = new fmGraphInfoClass();
                                DateTime realBegin = new DateTime(current_list[0].Time.Year, current_list[0].Time.Month, current_list[0].Time.Day);

                                // The older routine receives the full packet list with its flag
                                // set, while the newer one receives only this group's packets.
                                // Both leave the start level in end1 and the end level in x.
                                if (!fmServer.useNewFuelCount)
                                    fullFuelCounter = getFuel(obj, sensors[j], pakets, realBegin, period,
                                        range_max, epsilon, true, out end1, out x, fs, out graphInfo, needGraph);
                                else
                                {
                                    fullFuelCounter = getFuelNew(obj, sensors[j], current_list, realBegin, period,
                                        range_max, epsilon, false, out end1, out x, fs, out graphInfo, needGraph, userGroupID, ref conn);
                                }

                                if (end1 < 0)
                                    end1 = 0;

                                // Same day-to-day joining as in the distance report, written as
                                // else-if. Example: previous end 60, start 55 and consumption 20
                                // give 25 and start 60.
                                if (lastValues.ContainsKey(sensors[j].SensorId))
                                {
                                    double lastEnd = (double)lastValues[sensors[j].SensorId];

                                    if (end1 == 0 && x == 0 && fullFuelCounter == 0)
                                    {
                                        end1 = lastEnd;
                                        x = lastEnd;
                                    }
                                    else
                                    if (lastEnd != 0 && end1 != 0 && fullFuelCounter != 0)
                                    {
                                        fullFuelCounter += lastEnd - end1;
                                        end1 = lastEnd;
                                    }
                                }

                                // Stored for the next group's join.
                                lastValues[sensors[j].SensorId] = x;

                                double minuses = 0;
                                tic = DateTime.Now;
                                // Fuelings are fetched over the whole range for each sensor in
                                // each group, then filtered to the group's date, and negative
                                // values are summed into minuses. Example: fuelings of +40 and -8
                                // on that date give minuses 8.
                                var fuelings = getFuelings(obj, sensors[j], pakets, period,
                                    range_max, epsilon, ref conn, false, userGroupID);
                                fmFuelingDayReportClass fuel = new fmFuelingDayReportClass();
                                fuel.Fuelings = new List<fmFuelingInfoClass>();
                                for (int n = 0; n < fuelings.Fuelings.Count; n++)
                                {
                                    if (fuelings.Fuelings[n].Time.Date == new DateTime(current_list[0].Time.Year, current_list[0].Time.Month, current_list[0].Time.Day))
                                    {
                                        fuel.Fuelings.Add(fuelings.Fuelings[n]);
                                        if (fuelings.Fuelings[n].Value < 0)
                                            minuses += Math.Abs(fuelings.Fuelings[n].Value);
                                    }
                                }

                                rep.fuelings[sensors[j].SensorId] = fuel;

                                bool removed = true;
                                // minuses is taken out only when something positive remains: 50
                                // with minuses 8 gives 42, while 5 with minuses 8 stays 5.
                                if (fullFuelCounter - minuses > 0)
                                {
                                    fullFuelCounter -= minuses;
                                    removed = true;
                                }

                                //realHolostHodFuel
                                if (obj.hasMotoHoursSensor())
                                {
                                    // realHolostHodFuel is computed only when
                                    // obj.hasMotoHoursSensor() is true, and only for level-type
                                    // sensors. getRunAndParkFuel splits consumption into run and
                                    // park parts. A negative part is set to 0, and the other
                                    // becomes fullFuelCounter plus minuses.
                                    if (sensors[j].SensorType == fmSensorTypeEnum.ST_Fuel ||
                                        sensors[j].SensorType == fmSensorTypeEnum.ST_CANFuel ||
                                        sensors[j].SensorType == fmSensorTypeEnum.ST_CANFuelTank ||
                                        sensors[j].SensorType == fmSensorTypeEnum.ST_StrelaD232)
                                    {
                                        double fuelRun = 0;
                                        double fuelPark = 0;

                                        tic = DateTime.Now;
                                        getRunAndParkFuel(obj, sensors[j], pakets, realBegin, period, range_max,
                                            epsilon, true, out fuelRun, out fuelPark);

                                        if (fuelPark < 0)
                                        {
                                            fuelPark = 0;
                                            if (removed)
                                                fuelRun = fullFuelCounter + minuses;
                                            else
                                                fuelRun = fullFuelCounter;
                                        }

                                        if (fuelRun < 0)
                                        {
                                            fuelRun = 0;
                                            if (removed)
                                                fuelPark = fullFuelCounter + minuses;
                                            else
                                                fuelPark = minuses;
                                        }

                                        bool minusFromRun = false;
                                        // The larger part decides the formula, and minuses is
                                        // taken off that part. Example: fullFuelCounter 42,
                                        // minuses 8, fuelRun 30 and fuelPark 12: run is larger,
                                        // fuelRun becomes 22, and realHolostHodFuel = 42 - 22 =
                                        // 20. With fuelRun 10 and fuelPark 30 it would be 30 - 8 =
                                        // 22.
                                        if (fuelRun > fuelPark)
                                            minusFromRun = true;

                                        if (fuelRun < 0)
                                            fuelRun = 0;
                                        if (fuelPark < 0)
                                            fuelPark = 0;

                                        if (minusFromRun)
                                        {
                                            if (removed)
                                                fuelRun -= minuses;

                                            rep.realHolostHodFuel = fullFuelCounter - fuelRun;
                                        }
                                        else
                                        {
                                            if (removed)
                                                fuelPark -= minuses;

                                            rep.realHolostHodFuel = fuelPark;
                                        }

                                        // Idle fuel is floored at zero.
                                        if (rep.realHolostHodFuel < 0)
                                            rep.realHolostHodFuel = 0;
                                    }
                                }

                                // ST_Fuel results are stored per SensorId and added to fuelSumm;
                                // the other types use single fields and fixed graph slots, as in
                                // the distance report.
                                if (sensors[j].SensorType == fmSensorTypeEnum.ST_Fuel)
                                {
                                    rep.Fuels[sensors[j].SensorId] = fullFuelCounter;
                                    rep.StartFuels[sensors[j].SensorId] = end1;
                                    rep.EndFuels[sensors[j].SensorId] = x;
                                    fuelSumm += fullFuelCounter;
                                    if (needGraph)
                                        rep.graphInfo[sensors[j].SensorId] = graphInfo;
                                }
                                if (sensors[j].SensorType == fmSensorTypeEnum.ST_Counter)
                                {
                                    rep.counterFuel = fullFuelCounter;
                                    if (needGraph)
                                        rep.graphInfo[60] = graphInfo;

                                    // For counters, idle consumption is summed over the parking
                                    // segments that getCounterHolostHodFuel cuts from the group's
                                    // packets. Each segment is counted with graphs off, and end1
                                    // is overwritten but not stored again.
                                    List<List<Terminal_Paket>> prkList = new List<List<Terminal_Paket>>();
                                    getCounterHolostHodFuel(obj, current_list, out prkList, true);
                                    rep.CounterHolostHodFuel = 0;
                                    double xtmp = 0;
                                    for (int k = 0; k < prkList.Count; k++)
                                    {
                                        if (!fmServer.useNewFuelCount)
                                            rep.CounterHolostHodFuel += getFuel(obj, sensors[j], prkList[k], realBegin, period,
                                                range_max, epsilon, false, out end1, out xtmp, fs, out graphInfo, false);
                                        else
                                        {
                                            rep.CounterHolostHodFuel += getFuelNew(obj, sensors[j], prkList[k], realBegin, period,
                                                range_max, epsilon, false, out end1, out xtmp, fs, out graphInfo, false, userGroupID, ref conn);
                                        }

                                        if (end1 < 0)
                                            end1 = 0;
                                    }
                                }
                                if (sensors[j].SensorType == fmSensorTypeEnum.ST_CANFuel ||
                                    sensors[j].SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                                {
                                    rep.CANFuel = fullFuelCounter;
                                    rep.StartCANFuel = end1;
                                    rep.EndCANFuel = x;
                                    if (needGraph)
                                        rep.graphInfo[50] = graphInfo;
                                }
                                if (sensors[j].SensorType == fmSensorTypeEnum.ST_StrelaD232)
                                {
                                    rep.DUTRS232 = fullFuelCounter;
                                    rep.StartRSFuel = end1;
                                    rep.EndRSFuel = x;
                                    if (needGraph)
                                        rep.graphInfo[70] = graphInfo;
                                }
                            }

                            //motoHours
                            tic = DateTime.Now;
                            // HolostMotoTime is getMotoHours minus run time, floored at zero; for
                            // example, 5 h with 3 h of running gives 2 h.
                            TimeSpan realMotoHours = getMotoHours(obj, current_list);
                            rep.MotoResursTime = realMotoHours;
                            tic = DateTime.Now;
                            rep.HolostMotoTime = rep.MotoResursTime - driveTime;
                            rep.RunTime = driveTime;
                            if (rep.HolostMotoTime < new TimeSpan(0, 0, 0))
                                rep.HolostMotoTime = new TimeSpan(0, 0, 0);

                            // NormFuel here receives a zero span.
                            rep.NormFuel = getNormFuel(obj, current_list, new TimeSpan(0, 0, 0));

                            // Same fuel-per-distance figure as in the distance report, from
                            // ST_Fuel sensors only.
                            if (rep.Distance != 0)
                                rep.DistFuel = (fuelSumm / (rep.Distance / 1000)) * 100; ;

                            ret.Add(rep);

                            //need togo twice (3 days) because info can be got from previous day
                            distance = 0;
                            all_dist = 0;
                            // Clearing the group starts collection for the next day.
                            current_list.Clear();
                        }
                    }
                    catch (Exception ex1)
                    {
                        // An error in one group is logged, and the loop continues with the next
                        // packet.
                        fmServer.OnError(ex1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the per-day loop, such as the query, make the method return
                // null.
                fmServer.OnError(ex);
                ret = null;
            }
            finally
            {
            }
            return ret;
        }
    }
}
