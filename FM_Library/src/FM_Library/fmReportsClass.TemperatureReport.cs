/*
 * Builds three reports from a monitored object's terminal packets: intervals of lost GPS, low
 * external power and lost GSM; runs of consecutive sensor-alarm packets as track points; and
 * per-day temperature summaries with alarm intervals and their addresses. getDisconnectReport
 * reads packets through getAllPackets and walks them once, running three independent open/close
 * trackers. getSensorActivityList works on a packet list it is given and splits it into alarm
 * runs. getTermoReport loops one day window at a time over the object's fm_t table. For each
 * window it parses rows into packets, pads the start and end with GPS points, can filter by work
 * time, then computes min/max/average and alarm intervals for each temperature sensor. Exceptions
 * in each method go to fmServer.OnError, and getTermoReport checks needStopReport so a caller can
 * stop it early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviNo;
using System.Data;
using MySql.Data.MySqlClient;
using ICSharpCode.SharpZipLib.Zip;

namespace FM_Library
{
    public partial class fmReportsClass
    {
        /// <summary>
        /// Returns one fmDisconnectInfoClass per interval, with couseCode 0 for GPS, 1 for GSM and
        /// 2 for external power. An interval starts at the first bad packet and stops at the first
        /// good packet after it. An interval still open after the last packet stops at that
        /// packet's time. On an exception the intervals gathered so far are returned.
        /// </summary>
        public List<fmDisconnectInfoClass> getDisconnectReport(fmObject obj, DateTime start, DateTime stop, ref MySqlConnection conn)
        {
            List<fmDisconnectInfoClass> retList = new List<fmDisconnectInfoClass>();
            try
            {
                // Interval start and stop times are taken straight from packet Time values, in the
                // order this list gives them.
                List<Terminal_Paket> res = getAllPackets(obj, start, stop, ref conn);
                // Each flag is true while an interval of its kind is open, and it holds the
                // current record in currGPS, currVolt or currGSM.
                bool gsmconnect = false;
                bool gpsconnect = false;
                bool voltconnect = false;
                fmDisconnectInfoClass currGSM = null;
                fmDisconnectInfoClass currVolt = null;
                fmDisconnectInfoClass currGPS = null;
                fmDisconnectInfoClass info = null;
                for (int i = 0; i < res.Count; i++)
                {
                    #region GPS signal connect/disconnect
                    // A packet with no GPSData counts as lost signal, the same as a fix whose
                    // State is not GPS_valid.
                    if (null == res[i].GPSData || res[i].GPSData.State != GPSstate.GPS_valid)
                    {
                        if (!gpsconnect)
                        {
                            currGPS = new fmDisconnectInfoClass();
                            currGPS.objUid = obj.Uid;
                            currGPS.objName = obj.Name;
                            currGPS.startTime = res[i].Time;
                            currGPS.text = "Потеря сигнала GPS";
                            currGPS.couseCode = 0;
                            gpsconnect = true;
                        }
                    }
                    // This test is the exact opposite of the one above, so each packet either
                    // opens or extends a GPS interval, or closes one, never both.
                    if (null != res[i].GPSData && res[i].GPSData.State == GPSstate.GPS_valid)
                    {
                        if (gpsconnect)
                        {
                            currGPS.stopTime = res[i].Time;
                            info = currGPS;
                            retList.Add(info);
                            info = null;
                            gpsconnect = false;
                        }
                    }
                    #endregion

                    bool isPwrOK = true;
                    // The power threshold is ExtPwrNorm minus 6, never below 8; for example, a
                    // norm of 12 gives 6, raised to 8, and a norm of 24 gives 18. A reading equal
                    // to the threshold already counts as a drop.
                    double ExtPowMin = obj.ExtPwrNorm - 6.0; if (ExtPowMin < 8.0) ExtPowMin = 8.0;
                    if (res[i].TerminalInfo.ExtPower <= ExtPowMin) isPwrOK = false;

                    if (!isPwrOK)
                    {
                        if (!voltconnect)
                        {
                            currVolt = new fmDisconnectInfoClass();
                            currVolt.objUid = obj.Uid;
                            currVolt.objName = obj.Name;
                            currVolt.startTime = res[i].Time;
                            currVolt.text = "Пропадание внешнего питания";
                            currVolt.couseCode = 2;
                            voltconnect = true;
                        }
                    } else
                    {
                        if (voltconnect)
                        {
                            currVolt.stopTime = res[i].Time;
                            info = currVolt;
                            retList.Add(info);
                            info = null;
                            voltconnect = false;
                        }
                    }

                    #region GSM signal connect/disconnect
                    // A packet with GSMData and strength above 0 closes an open GSM interval.
                    // Strength 0 or below opens one.
                    if (null != res[i].GSMData && res[i].GSMData.GSMStrength > 0)
                    {
                        if (gsmconnect)
                        {
                            currGSM.stopTime = res[i].Time;
                            info = currGSM;
                            retList.Add(info);
                            info = null;                            
                            gsmconnect = false;
                        }
                    }
                    else
                    {
                        // Packets with no GSMData leave the GSM state as it is, unlike GPS, where
                        // missing data counts as a loss.
                        if (null != res[i].GSMData)
                            if (!gsmconnect)
                            {
                                currGSM = new fmDisconnectInfoClass();
                                currGSM.objUid = obj.Uid;
                                currGSM.objName = obj.Name;
                                currGSM.startTime = res[i].Time;
                                currGSM.text = "Потеря сигнала GSM";
                                currGSM.couseCode = 1;
                                gsmconnect = true;
                            }
                    }
                    #endregion
                }
                //add tails
                if (gsmconnect)
                {
                    // The flags are only set inside the loop, so res has at least one packet
                    // whenever these tails run.
                    currGSM.stopTime = res[res.Count-1].Time;
                    info = currGSM;
                    retList.Add(info);                    
                }
                if (gpsconnect)
                {
                    currGPS.stopTime = res[res.Count - 1].Time;
                    info = currGPS;
                    retList.Add(info);
                }
                if (voltconnect)
                {
                    currVolt.stopTime = res[res.Count - 1].Time;
                    info = currVolt;
                    retList.Add(info);
                }
                //sorting by start time
                for (int i = 0; i < retList.Count; i++)
                {
                    // The inner loop starts at i and swaps whenever it finds an earlier start, so
                    // after each pass position i holds the earliest remaining interval. The work
                    // grows with the square of the interval count.
                    for (int j = i; j < retList.Count; j++)
                    {
                        if (retList[j].startTime < retList[i].startTime)
                        {
                            fmDisconnectInfoClass buf = retList[i];
                            retList[i] = retList[j];
                            retList[j] = buf;
                        }
                    }                    
                }
            }catch (Exception ex)
            {
                // The partly filled list is still returned after the error is reported.
                fmServer.OnError(ex);
            }
            return retList;
        }

        /// <summary>
        /// Splits packets into runs of consecutive alarm packets and returns each run as a list of
        /// fmTrackPoint; packets without an alarm end a run. A non-composite sensor is checked
        /// through a fresh fmCompositSensor, which also gives the priority. A composite sensor uses
        /// isAlarm with pollAlarmFeatures, and its priority stays P_Normal. On an exception the
        /// runs finished so far are returned.
        /// </summary>
        public List<List<fmTrackPoint>> getSensorActivityList(List<Terminal_Paket> packets, fmObject obj, fmSensor sens, List<fmAlarmFeature> pollAlarmFeatures)
        {
            List<List<fmTrackPoint>> outlist = new List<List<fmTrackPoint>>();
            try
            {
                List<fmTrackPoint> currlist = new List<fmTrackPoint>();
                LanviNo.LanviNo fmscr = new LanviNo.LanviNo();
                for (int i = 0; i < packets.Count; i++)
                {
                    #region parse io1 io2
                    // A packet with no IOData is skipped without closing the current run, so it
                    // neither adds a point nor splits the run.
                    if (null == packets[i].IOData) continue;
                    bool alarmStatus = false;
                    fmPriorityEnum priority = fmPriorityEnum.P_Normal;
                    if (sens.SensorType != fmSensorTypeEnum.ST_Composit)
                    {
                        fmCompositSensor sen = new fmCompositSensor();
                        alarmStatus = sen.getSensorsAlarm(packets[i], ref obj, sens, out priority);
                    }
                    else
                    {
                        alarmStatus = ((fmCompositSensor)sens).isAlarm(obj, packets[i], pollAlarmFeatures);
                    }                    
                    #endregion
                    if (alarmStatus)
                    {
                        fmTrackPoint point = new fmTrackPoint();
                        point.IMEI = obj.IMEI;
                        try
                        {
                            // Missing GPS data leaves Lat and Lon at their defaults here, and speed
                            // below is only read when GPSData is present.
                            point.Lat = packets[i].GPSData.Latitude;
                            point.Lon = packets[i].GPSData.Longitude;
                        }
                        catch { }
                        point.Reason = fmBindReasonsEnum.BR_NoBind;
                        if (null != packets[i].GPSData) point.speed = packets[i].GPSData.Speed;
                        point.Status = priority;
                        point.time = packets[i].Time;
                        point.Uid = 0;
                        // The out parameter fills point.Packet from this packet through the
                        // LanviNo instance created before the loop.
                        fmscr.TranZcoding(packets[i], out point.Packet);
                        currlist.Add(point);
                    }
                    else
                    {
                        // Empty runs are never stored; for example, alarm flags T,T,F,F,T give two
                        // runs, of two points and one point.
                        if (currlist.Count > 0) outlist.Add(currlist);
                        currlist = new List<fmTrackPoint>();
                    }
                }
                // The last run is added here because no non-alarm packet came after it to close
                // it.
                if (currlist.Count > 0) outlist.Add(currlist);
            }catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            return outlist;
        }

        /// <summary>
        /// Returns one fmTermoDayReportSensorInfo per temperature sensor for each day window that
        /// has usable packets. All times in the result are wall-clock times in the zone given by
        /// timeZone. On an exception it returns null, not a partial list.
        /// </summary>
        public List<fmTermoDayReportSensorInfo> getTermoReport(fmObject obj, DateTime start, DateTime stop, ref MySqlConnection conn, double timeZone, bool needAlarms, bool onlyWorkTime, long userGroupId)
        {
            List<fmTermoDayReportSensorInfo> retarray = new List<fmTermoDayReportSensorInfo>();
            // ToLocalTime treats start as UTC, so the first value is the server's own offset in
            // hours. Subtracting it from timeZone gives the hours to add to server-local time to
            // reach the report zone. For example, with the server at +3 and timeZone 5 the result
            // is 2, so 10:00 UTC becomes 13:00 local and then 15:00, the UTC+5 wall clock.
            double timeZoneDifference = (start.ToLocalTime() - start).TotalHours;
            timeZoneDifference = timeZone - timeZoneDifference;
            try
            {
                DateTime start_time = start;
                // end_time first becomes start's wall-clock time in the report zone, so its date
                // is the report-zone date.
                DateTime end_time = start_time.ToLocalTime().AddHours(timeZoneDifference);
                // The new DateTime is unspecified, so ToUniversalTime treats it as server local;
                // subtracting the difference brings 23:59:59 report-zone time back to UTC. With
                // the values above and start at 02:00 UTC, the result is 18:59:59 UTC.
                end_time = new DateTime(end_time.Year, end_time.Month, end_time.Day, 23, 59, 59).ToUniversalTime().AddHours(-timeZoneDifference);
                //start and end local time
                bool needTake = true; int deep = 0;
                LanviNo.LanviNo fmscr = new LanviNo.LanviNo();
                DateTime mktime = DateTime.Now;
                // Each pass handles one window and then moves both bounds on by one day; deep
                // counts the passes.
                while (needTake)
                {
                    // needStopReport is checked between windows, and again between rows and in the
                    // work-time filter, so a stop request ends the report early with the sensors
                    // finished so far.
                    if (needStopReport) { break; }
                    // Only on the second pass, start_time is moved back to report-zone midnight of
                    // the day that end_time now lies in. The first window can therefore begin
                    // mid-day at start, while every later window covers a whole day.
                    if (deep == 1)
                    {
                        DateTime dayStart = end_time.ToLocalTime().AddHours(timeZoneDifference).Date.ToUniversalTime();
                        start_time = dayStart.AddHours(-timeZoneDifference);
                    }
                    // The last window is cut at stop, and needTake ends the loop after this pass.
                    if (end_time > stop)
                    {
                        end_time = stop;
                        needTake = false;
                    }
                    // This also ends the loop when stop is earlier than the first window's start.
                    if (start_time > end_time) break;

                    // The table name comes from the IMEI; the time bounds go in as parameters, and
                    // rows come back oldest first.
                    string query = String.Format("select * from fm_t{0} where eventtime >= @start and eventtime <= @stop order by eventtime asc", obj.IMEI);
                    MySqlDataAdapter ad = new MySqlDataAdapter(query, conn);
                    ad.SelectCommand.Parameters.AddWithValue("@start", start_time);
                    ad.SelectCommand.Parameters.AddWithValue("@stop", end_time);
                    ad.SelectCommand.CommandTimeout = 120;
                    DataTable dt = new DataTable();
                    ad.Fill(dt);
                    mktime = DateTime.Now;
                    List<Terminal_Paket> packs = new List<Terminal_Paket>();
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (needStopReport) { break; }
                            try
                            {
                                Terminal_Paket pak = new Terminal_Paket();
                                // Rows that parsePaket rejects are skipped, and any exception
                                // while handling a row drops only that row.
                                bool inc = parsePaket((byte[])dt.Rows[i]["paket"], obj, fmscr, out pak);
                                if (!inc) continue;
                                if (null != pak.GPSData)
                                {
                                    // The lat and lon columns replace the coordinates parsed from
                                    // the packet blob.
                                    pak.GPSData.Latitude = (double)dt.Rows[i]["lat"];
                                    pak.GPSData.Longitude = (double)dt.Rows[i]["lon"];
                                }
                                // From here on packet times are report-zone wall clock, so alarm
                                // starts and stops, and the day in the result, use that zone.
                                pak.Time = pak.Time.ToLocalTime().AddHours(timeZoneDifference);
                                fmUtils.editTPExtPowerDepence(ref pak, obj);
                                packs.Add(pak);
                            }
                            catch { }
                        }                        
                        dt.Clear();
                    }
                    // A window with no usable packets just moves on; deep still rises, so the
                    // realignment on the second pass happens even when the first day is empty.
                    if (packs.Count == 0)
                    {
                        packs.Clear();
                        start_time = start_time.AddDays(1);
                        end_time = end_time.AddDays(1);
                        deep++;
                        dt = null;
                        ad = null;
                        continue;
                    }
                    //create start: get first and last coordinates for creating parking line
                    Terminal_Paket tp1 = null;
                    // Adds a point at the window start that copies the first valid GPS fix. The
                    // GPSData is a copy, so that packet keeps its own speed.
                    for (int i = 0; i < packs.Count; i++)
                    {
                        if (null == packs[i].GPSData || packs[i].GPSData.State != GPSstate.GPS_valid) continue;
                        tp1 = new Terminal_Paket();
                        tp1.Time = start_time.ToLocalTime().AddHours(timeZoneDifference);
                        tp1.GPSData = cloneShallow(packs[i].GPSData);
                        tp1.PakType = packs[i].PakType;
                        tp1.IOData = null;
                        // Only a first fix faster than obj.correctSpeed gets the extra point.
                        // Setting Speed to 0 on the GPSData that tp1 and tp2 share makes both
                        // points stationary.
                        if (tp1.GPSData.Speed > obj.correctSpeed)
                        {
                            // tp2 is a separate zero-speed packet at the fix time; it shares the
                            // copied GPSData with tp1.
                            Terminal_Paket tp2 = new Terminal_Paket();
                            tp2.GPSData = tp1.GPSData;
                            tp2.PakType = tp1.PakType;
                            tp2.Time = packs[i].Time;
                            tp2.GPSData.Speed = 0;
                            tp2.IOData = null;
                            tp1.GPSData.Speed = 0;
                            // tp2 goes in first, and tp1 is then inserted ahead of it. The list
                            // starts with tp1 at the window start, then tp2 at the fix time, then
                            // the original packets.
                            packs.Insert(0, tp2);
                        }
                        break;
                    }
                    if (null != tp1)
                    {
                        packs.Insert(0, tp1);
                    }
                    Terminal_Paket tp3 = null;
                    // Mirrors the start case: a closing point at the window end that copies the
                    // last valid fix.
                    for (int i = packs.Count - 1; i >= 0; i--)
                    {
                        if (null == packs[i].GPSData || packs[i].GPSData.State != GPSstate.GPS_valid) continue;
                            tp3 = new Terminal_Paket();
                        // The closing point is stamped with the window end, moved into the report
                        // zone the same way as packet times.
                        tp3.Time = end_time.ToLocalTime().AddHours(timeZoneDifference);
                        tp3.GPSData = cloneShallow(packs[i].GPSData);
                        tp3.PakType = packs[i].PakType;
                        tp3.IOData = null;
                        if (tp3.GPSData.Speed > obj.correctSpeed)
                        {
                            Terminal_Paket tp2 = new Terminal_Paket();
                            tp2.GPSData = tp3.GPSData;
                            tp2.PakType = tp3.PakType;
                            tp2.Time = packs[i].Time;
                            tp2.GPSData.Speed = 0;
                            tp2.IOData = null;
                            tp3.GPSData.Speed = 0;
                            // tp2 is appended before tp3, so the list ends with the original
                            // packets, tp2 at the fix time, then tp3 at the window end.
                            packs.Add(tp2);
                        }
                        break;
                    }
                    if (null != tp3)
                    {
                        packs.Add(tp3);
                    }
                    //create end
                    // filter by worktime if needed
                    List<Terminal_Paket> packs2 = new List<Terminal_Paket>();
                    // In effect every packet for which isWorkTime is true is kept, in its order,
                    // and all others are dropped. packs3 collects the current in-hours stretch and
                    // moves it to packs2 when the stretch ends.
                    if (onlyWorkTime)
                    {
                        List<Terminal_Paket> packs3 = new List<Terminal_Paket>();
                        bool started = false;
                        for (int i = 0; i < packs.Count; i++)
                        {
                            if (needStopReport) { break; }
                            if (obj.isWorkTime(packs[i].Time.ToLocalTime().AddHours(timeZoneDifference), timeZoneDifference))
                            {
                                packs3.Add(packs[i]);
                                started = true;
                            }
                            else
                            {
                                if (started)
                                {
                                    if (packs3.Count > 0)
                                    {
                                        packs2.AddRange(packs3);
                                        packs3.Clear();
                                    }
                                }
                                started = false;
                            }
                        }
                        packs2.AddRange(packs3);
                        packs = packs2;
                        // If nothing falls in work time, the window is skipped as if it had no
                        // packets.
                        if (packs.Count == 0)
                        {
                            start_time = start_time.AddDays(1);
                            end_time = end_time.AddDays(1);
                            deep++;
                            continue;
                        }

                    }
                    // One address resolver is used for every alarm of every sensor in this window.
                    FM_Address address = new FM_Address();
                    for (int i = 0; i < obj.Sensors.Count; i++) //calc generals
                    {
                        // Only ST_1WireTerm and ST_Term sensors give report rows; other sensor
                        // types are skipped.
                        if (obj.Sensors[i].SensorType != fmSensorTypeEnum.ST_1WireTerm && obj.Sensors[i].SensorType != fmSensorTypeEnum.ST_Term) continue;
                        // The sentinels mean no reading yet; they are reset to 0 below when a
                        // sensor had no valid readings.
                        double maxTemp = -1000;
                        double minTemp = 10000;
                        double avgTemp = 0;
                        int countTemp = 0;
                        List<fmTermoAlarmInfo> alarmList = new List<fmTermoAlarmInfo>();
                        fmTermoAlarmInfo currAlarm = null;
                        // stage holds the priority of the previous reading, so a change between
                        // two non-normal levels can be detected.
                        fmPriorityEnum stage = fmPriorityEnum.P_NotConnect;
                        // Raw path: 1-Wire sensors, and ST_Term sensors with smoothing off, use
                        // each reading as it is.
                        if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_1WireTerm || (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Term && ((fmTermoSensor)obj.Sensors[i]).UseAntiAliasing == false))
                        {
                            for (int j = 0; j < packs.Count; j++)
                            {
                                string strresult = "";
                                // A reading is ignored when getSensorValue fails, when its string
                                // does not convert to a number, or when it equals -1000.
                                if (!obj.Sensors[i].getSensorValue(packs[j], out strresult, obj, false)) continue;
                                double temp = -1000;
                                try
                                {
                                    temp = Convert.ToDouble(strresult);
                                }
                                catch { continue; }
                                if (temp == -1000) continue;
                                maxTemp = Math.Max(maxTemp, temp);
                                minTemp = Math.Min(minTemp, temp);
                                avgTemp += temp;
                                countTemp++;
                                #region Если нужно распарсить тревоги
                                if (needAlarms)
                                {
                                    fmPriorityEnum priority = fmPriorityEnum.P_NotConnect;
                                    string status = "";
                                    // Non-normal readings form one alarm while their priority
                                    // stays the same. A change to another non-normal level closes
                                    // the alarm at that reading and opens a new one at the same
                                    // time and temperature. A P_Normal reading closes it at that
                                    // reading. For example, P_Normal, A, A, B, P_Normal at t1..t5
                                    // give alarms t2–t4 and t4–t5.
                                    priority = obj.Sensors[i].Priority.getPriority(temp, out status);
                                    if (priority != fmPriorityEnum.P_Normal)
                                    {
                                        if (null == currAlarm)
                                        {
                                            currAlarm = new fmTermoAlarmInfo();
                                            currAlarm.sensorUid = obj.Sensors[i].Uid;
                                            currAlarm.start = packs[j].Time;
                                            currAlarm.start_temp = temp;
                                            stage = priority;
                                        }
                                        else
                                        {
                                            if (stage != priority)
                                            {
                                                currAlarm.stop = packs[j].Time;
                                                currAlarm.stop_temp = temp;
                                                alarmList.Add(currAlarm);
                                                currAlarm = new fmTermoAlarmInfo();
                                                currAlarm.sensorUid = obj.Sensors[i].Uid;
                                                currAlarm.start = packs[j].Time;
                                                currAlarm.start_temp = temp;
                                            }
                                            else
                                            {
                                                currAlarm.stop = packs[j].Time;
                                                currAlarm.stop_temp = temp;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (null != currAlarm)
                                        {
                                            currAlarm.stop = packs[j].Time;
                                            currAlarm.stop_temp = temp;
                                            alarmList.Add(currAlarm);
                                            currAlarm = null;
                                        }
                                    }
                                    stage = priority;
                                }
                                #endregion
                            }
                        }
                        // Smoothing path: valid readings are gathered with their packets, smoothed
                        // with the sensor's AliasWindow, and then run through the same statistics
                        // and alarm logic. Alarm times come from pkts[j], the packet at the same
                        // index as data[j].
                        if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Term && ((fmTermoSensor)obj.Sensors[i]).UseAntiAliasing == true)
                        {
                            List<double> data = new List<double>();
                            List<DateTime> datas = new List<DateTime>();
                            List<Terminal_Paket> pkts = new List<Terminal_Paket>();
                            for (int j = 0; j < packs.Count; j++)
                            {
                                string strresult = "";
                                if (!obj.Sensors[i].getSensorValue(packs[j], out strresult, obj, false)) continue;
                                double temp = -1000;
                                try
                                {
                                    temp = Convert.ToDouble(strresult);
                                }
                                catch { continue; }
                                if (temp == -1000) continue;
                                pkts.Add(packs[j]);
                                data.Add(temp);
                                datas.Add(packs[j].Time);
                            }
                            fmAntiAliasingClass smooth = new fmAntiAliasingClass();
                            // data is replaced by the smoothed list returned through the out
                            // parameter.
                            smooth.getSimpleMovingAverageValue(data, datas, out data, obj.Sensors[i].AliasWindow, true);

                            #region обработка сглаженных данных
                            for (int j = 0; j < data.Count; j++)
                            {
                                double temp = data[j];
                                maxTemp = Math.Max(maxTemp, temp);
                                minTemp = Math.Min(minTemp, temp);
                                avgTemp += temp;
                                countTemp++;
                                #region Если нужно распарсить тревоги
                                if (needAlarms)
                                {
                                    fmPriorityEnum priority = fmPriorityEnum.P_NotConnect;
                                    string status = "";
                                    priority = obj.Sensors[i].Priority.getPriority(temp, out status);
                                    if (priority != fmPriorityEnum.P_Normal)
                                    {
                                        if (null == currAlarm)
                                        {
                                            currAlarm = new fmTermoAlarmInfo();
                                            currAlarm.sensorUid = obj.Sensors[i].Uid;
                                            currAlarm.start = pkts[j].Time;
                                            currAlarm.start_temp = temp;
                                            stage = priority;
                                        }
                                        else
                                        {
                                            if (stage != priority)
                                            {
                                                currAlarm.stop = pkts[j].Time;
                                                currAlarm.stop_temp = temp;
                                                alarmList.Add(currAlarm);
                                                currAlarm = new fmTermoAlarmInfo();
                                                currAlarm.sensorUid = obj.Sensors[i].Uid;
                                                currAlarm.start = pkts[j].Time;
                                                currAlarm.start_temp = temp;
                                            }
                                            else
                                            {
                                                currAlarm.stop = pkts[j].Time;
                                                currAlarm.stop_temp = temp;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (null != currAlarm)
                                        {
                                            currAlarm.stop = pkts[j].Time;
                                            currAlarm.stop_temp = temp;
                                            alarmList.Add(currAlarm);
                                            currAlarm = null;
                                        }
                                    }
                                    stage = priority;
                                }
                                #endregion
                            }
                            #endregion
                        }
                        // An alarm still open is kept as it is: its stop is its last reading, or
                        // unset if it had only one reading.
                        if (null != currAlarm)
                            alarmList.Add(currAlarm);

                        // For each alarm the address comes from the newest row at or before the
                        // alarm's stop whose coordtype matches '1__', that is "1" followed by
                        // exactly two characters. The adapter and table of this window are reused,
                        // and a failed lookup leaves the address empty.
                        for (int j = 0; j < alarmList.Count; j++)
                        {
                            ad.SelectCommand.CommandText = String.Format("select lat,lon from fm_t{0} where eventtime <= @stop and coordtype like '1__' order by eventtime desc limit 1", obj.IMEI);
                            ad.SelectCommand.Parameters.Clear();
                            // This reverses the conversion done on packet times, turning the
                            // report-zone stop back into UTC for the query.
                            ad.SelectCommand.Parameters.AddWithValue("@stop", alarmList[j].stop.AddHours(-timeZoneDifference).ToUniversalTime());
                            ad.SelectCommand.CommandTimeout = 120;
                            dt.Clear();
                            ad.Fill(dt);
                            if (dt.Rows.Count > 0)
                            {
                                try
                                {
                                    double lat = Convert.ToDouble(dt.Rows[0]["lat"]);
                                    double lon = Convert.ToDouble(dt.Rows[0]["lon"]);
                                    alarmList[j].address = address.GetAddress(ref conn, lon, lat, obj.GroupId, true, userGroupId);
                                }
                                catch { }
                            }
                        }

                        fmTermoDayReportSensorInfo s = new fmTermoDayReportSensorInfo();
                        // With no valid readings the average keeps its default value, and the
                        // checks below turn the sentinels into 0.
                        if (countTemp > 0) s.avg_temp = avgTemp / countTemp;
                        if (minTemp == 10000) minTemp = 0;
                        if (maxTemp == -1000) maxTemp = 0;
                        s.max_temp = maxTemp;
                        s.min_temp = minTemp;
                        s.objName = obj.Name;
                        s.objUid = obj.Uid;
                        s.sensorName = obj.Sensors[i].Name;
                        s.sensorUid = obj.Sensors[i].Uid;
                        // The day comes from the first packet in packs, which after padding is tp1
                        // at the window start whenever a valid fix exists.
                        s.time = packs[0].Time.Date;
                        s.alarms = alarmList;
                        retarray.Add(s);
                    }
                    // Both bounds move on by one day, and the loop continues with the next window.
                    packs.Clear();
                    start_time = start_time.AddDays(1);
                    end_time = end_time.AddDays(1);
                    deep++;
                    dt = null;
                    ad = null;
                    continue;
                }
            }
            catch (Exception ex)
            {
                // Any exception discards every day already computed, so callers receive null
                // instead of a partial list.
                retarray = null;
                fmServer.OnError(ex);
            }
            return retarray;
        }
    }
}
