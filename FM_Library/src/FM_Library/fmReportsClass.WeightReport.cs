/*
 * Builds a report of decreases in a weight sensor's readings for one object over a time range.
 * getWeightReport loads the object's stored packets from MySQL, parses them and shifts their
 * times, then passes them with each selected weight sensor to getLoads and merges the events it
 * returns. get_slivs2, get_Unloads and get_slivs are detectors that scan parallel lists of
 * readings and times and mark where a drop starts and ends. They build fmFuelingInfoClass entries,
 * add the nearest packet's coordinates and address through a shared connection, and append the
 * entries to the caller's report. Each loop checks needStopReport, so a stop request ends the scan
 * with partial results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using LanviNo;
using System.Data.OleDb;
using System.Security.Cryptography;

namespace FM_Library
{
    public partial class fmReportsClass
    {
        /// <summary>
        /// Returns an empty report when the object has no weight sensor. Returns null when loading
        /// or detection throws, after reporting through fmServer.OnError. Otherwise returns the
        /// events found for every selected sensor, in sensor order. period, start_range and epsilon
        /// pass to getLoads unchanged.
        /// </summary>
        public fmFuelingDayReportClass getWeightReport(fmObject obj
            , DateTime first, DateTime second, double timeZone, int period, int start_range, int epsilon, long userGroupID)
        {
            fmFuelingDayReportClass result = new fmFuelingDayReportClass();

            List<fmSensor> sensors = new List<fmSensor>();

            // When first is not already local, deltaTimeHours is this machine's local offset.
            // Subtracting it means the later ToLocalTime plus AddHours(timeZone) moves packet
            // times by the requested timeZone in total. Example: local offset 3 and timeZone 5
            // give 2, so a packet at 10:00 becomes 13:00 and then 15:00.
            double deltaTimeHours = (first.ToLocalTime() - first).TotalHours;
            timeZone = timeZone - deltaTimeHours;

            // With summAnalogWeight set, only the first weight sensor is kept, so detection runs
            // once instead of once per sensor.
            bool emptySensorAdded = false;

            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Weight)
                {
                    if (obj.summAnalogWeight)
                    {
                        if (!emptySensorAdded)
                        {
                            sensors.Add(obj.Sensors[i]);
                            emptySensorAdded = true;
                        }
                    }
                    else
                        sensors.Add(obj.Sensors[i]);
                }
            }

            // With no weight sensor there is no query at all, and the result is an empty, non-null
            // report.
            if (sensors.Count == 0) return result;

            List<Terminal_Paket> pakets = new List<Terminal_Paket>();
            List<Terminal_Paket> allPakets = new List<Terminal_Paket>();

            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());
            try
            {                      
                // The table name is built from the object's IMEI. The bounds are passed as strings
                // in fmServer.DateTimeFormat, and rows come back ordered by eventtime.
                string query = string.Format("select * from fm_t{0} where eventtime between @first and @second order by eventtime", obj.IMEI);
                MySqlDataAdapter adapter = new MySqlDataAdapter(query, cn);
                adapter.SelectCommand.Parameters.AddWithValue("@first", first.ToString(fmServer.DateTimeFormat));
                adapter.SelectCommand.Parameters.AddWithValue("@second", second.ToString(fmServer.DateTimeFormat));
                DataTable dt = new DataTable();

                cn.Open();

                adapter.Fill(dt);

                LanviNo.LanviNo scrutiny = new LanviNo.LanviNo();

                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    // A stop request leaves the loop early; the packets parsed so far still go on
                    // to detection.
                    if (needStopReport)
                    {
                        break;
                    }

                    Terminal_Paket tp = new Terminal_Paket();

                    // Rows whose paket bytes fail to parse are dropped, so pakets may hold fewer
                    // entries than dt has rows.
                    bool parsed = parsePaket((Byte[])dt.Rows[r]["paket"], obj, scrutiny, out tp);
                    if (!parsed)
                    {
                        continue;
                    }

                    if (tp.GPSData != null)
                    {
                        // Coordinates stored in the lat and lon columns replace whatever
                        // parsePaket put in GPSData.
                        tp.GPSData.Latitude = (double)dt.Rows[r]["lat"];
                        tp.GPSData.Longitude = (double)dt.Rows[r]["lon"];
                    }

                    // Packets keep the shifted time, so every later time comparison and every
                    // event time is in the report's time zone.
                    tp.Time = tp.Time.ToLocalTime().AddHours(timeZone);
                    fmUtils.editTPExtPowerDepence(ref tp, obj);
                    pakets.Add(tp);
                }

                pakets = obj.ExcludeGPSFluctuation(pakets);

                for (int i = 0; i < sensors.Count; i++)
                {
                    if (needStopReport)
                    {
                        break;
                    }

                    // The single open connection is passed by reference to getLoads, so it must
                    // stay open for the whole loop; it is closed only in finally.
                    fmFuelingDayReportClass local = getLoads(obj, sensors[i], pakets, period, start_range, epsilon, ref cn, userGroupID);
                    if (local.Fuelings.Count > 0)
                        result.Fuelings.AddRange(local.Fuelings);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);

                // A null result tells the caller that the report failed; an empty report means
                // nothing was found.
                result = null;
            }
            finally
            {
                cn.Close();
            }

            return result;
        }

        /// <summary>
        /// Finds decreases larger than the expected driving consumption. Readings are grouped into
        /// windows of at most one minute from the start sample n, and each window's drop
        /// val[i]-val[n] is compared with the fuel the object should have used for its distance and
        /// engine hours. A drop above that allowance opens an event at n. A later window within the
        /// allowance, or a rise, closes it. fuel_pakets is indexed with the same indices as val and
        /// time.
        /// </summary>
        void get_slivs2(ref fmFuelingDayReportClass slivs, List<double> val, List<DateTime> time, List<Terminal_Paket> fuel_pakets, int range
            , ref MySqlConnection conn, fmSensor sens, fmObject obj, long userGroupID, List<Terminal_Paket> all_pakets)
        {
            if (val.Count <= 1 || time.Count <= 1) return;

            double k = 1.0 / 36; //потребление машины при неподвижности 10 литров в час расcхода с 20 литров - 10 / 36 литров в секунду
            // fuelCost is SummerFuelCost scaled by fuelingQualifier and divided by 100, and is
            // later multiplied by distance in kilometres. A zero cost ends the method with nothing
            // added.
            double fuelCost = obj.SummerFuelCost * obj.fuelingQualifier / 100;
            if (fuelCost == 0) return;

            // ind1 and ind2 hold the start and end sample of an open event, with 0 meaning unset;
            // j is the start of the previous window.
            int ind1 = 0;
            int ind2 = 0;
            int j = 0;
            FM_Address adr = new FM_Address();

            try
            {
                int i = 0, n = 0;
                CountDistanceClass distOperation = new CountDistanceClass();

                while (i < val.Count)
                {
                    if (needStopReport)
                    {
                        break;
                    }

                    double distance = 0;
                    TimeSpan motoHours = new TimeSpan();
                    // Advances i until time[i] is more than one minute from time[n]. Along the way
                    // it sums the GPS distance between consecutive packets when both have valid
                    // fixes. Any exception in a step is swallowed, and that step adds nothing.
                    do
                    {
                        i++; //i - текущее значение, n - предыдущее
                        try
                        {
                            double curDist = 0;
                            if (fuel_pakets[i].GPSData != null && fuel_pakets[i - 1].GPSData != null
                                && fuel_pakets[i].GPSData.State == GPSstate.GPS_valid && fuel_pakets[i - 1].GPSData.State == GPSstate.GPS_valid)
                                curDist = distOperation.Distance(fuel_pakets[i].GPSData.Latitude, fuel_pakets[i].GPSData.Longitude
                                    , fuel_pakets[i - 1].GPSData.Latitude, fuel_pakets[i - 1].GPSData.Longitude
                                    , fuel_pakets[i].GPSData.Altitude, fuel_pakets[i - 1].GPSData.Altitude);

                            distance += curDist;
                            if (obj.isMotorOn(fuel_pakets[i])
                                && obj.isMotorOn(fuel_pakets[i - 1]))
                            {
                                motoHours += fuel_pakets[i].Time - fuel_pakets[i-1].Time;
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }
                    while (i < val.Count && Math.Abs((time[i] - time[n]).TotalMinutes) <= 1);

                    bool b = false;
                    // When the window runs off the end, i steps back to the last sample so val[i]
                    // is valid. b then restores i after processing, so the outer loop ends.
                    if (i == val.Count) { i--; b = true; }

                    List<Terminal_Paket> ttemp = new List<Terminal_Paket>();
                    for (int z = 0; z < all_pakets.Count; z++)
                    {
                        if (all_pakets[z].Time < time[n]) continue;
                        if (all_pakets[z].Time > time[i]) break;
                        ttemp.Add(all_pakets[z]);
                    }
                    // getMotoHours recomputes engine time from all_pakets between time[n] and
                    // time[i], replacing the sum built in the window loop.
                    motoHours = getMotoHours(obj, ttemp);

                    distance /= 1000;
                    double value = val[i] - val[n];

                    if (value > 0)// если это изменение заправка
                    {
                        // A rise while an event is open closes it at the current sample i.
                        if (ind1 > 0)
                        {
                            ind2 = i;
                        }
                    }
                    else
                    {
                        //расчет затрат на передвижение
                        double ss = Math.Abs(value / fuelCost);//литры, что нужны для перемещения
                        // Expected use is fuelCost per km times kilometres, plus engine hours
                        // times MotoHoursFuel times fuelingQualifier. Example: SummerFuelCost 30
                        // and qualifier 1 give 0.3 per km. 2 km and 0.05 h at MotoHoursFuel 2 then
                        // give 0.6 + 0.1 = 0.7, so a drop of 5 opens an event.
                        double fuelCostOnMinute = fuelCost * distance + motoHours.TotalHours * obj.MotoHoursFuel * obj.fuelingQualifier;

                        if (Math.Abs(value) > fuelCostOnMinute && ind1 == 0)
                        {
                            ind1 = n;
                        }

                        if (ind1 > 0 && Math.Abs(value) <= fuelCostOnMinute)
                        {
                            // Closing on a normal window uses j, the previous window's start, so
                            // the event ends where the excess drop stopped.
                            ind2 = j;
                        }
                    }

                    if (ind1 > 0 && ind2 > 0)
                    {
                        bool valid = true;

                        //проверяем хоть один пакет с включенным зажиганием и нулевой скоростью
                        int speedChecker = 0;
                        int gotLocationChecker = 0;
                        // With fuelingsOnlyOnParking, an event is rejected only if packets between
                        // its start and end have GPS data but none has a valid fix at or below
                        // correctSpeed. With no GPS data in that span, the event is kept.
                        if (obj.fuelingsOnlyOnParking)
                        {
                            for (int z = 0; z < fuel_pakets.Count; z++)
                            {
                                if (fuel_pakets[z].Time < time[ind1]) continue;
                                if (fuel_pakets[z].Time > time[ind2]) break;
                                if (fuel_pakets[z].GPSData != null)
                                {
                                    if (fuel_pakets[z].GPSData.State == GPSstate.GPS_valid && fuel_pakets[z].GPSData.Speed <= obj.correctSpeed)
                                        speedChecker++;
                                    gotLocationChecker++;
                                }
                            }
                            if (speedChecker == 0 && gotLocationChecker > 0)
                                valid = false;
                        }

                        if (valid)
                        {
                            fmFuelingInfoClass slivs_slivs = new fmFuelingInfoClass();
                            slivs_slivs.beforeFuel = val[ind1];
                            slivs_slivs.afterFuel = val[ind2];
                            try
                            {
                                // afterFuel becomes the lowest of val[ind2] and the current
                                // window's readings, so a drop that continues into the closing
                                // window counts in full. An index error here keeps the minimum
                                // reached so far.
                                for (int k1 = n; k1 <= i; k1++)
                                {
                                    slivs_slivs.afterFuel = Math.Min(slivs_slivs.afterFuel, val[k1]);
                                }
                            }
                            catch
                            { 
                            }
                            slivs_slivs.Value = slivs_slivs.afterFuel - slivs_slivs.beforeFuel;
                            // The event time is the sample midway between start and end; for
                            // example, ind1 4 and ind2 10 give time[7]. If start and end fall on
                            // different dates, the end time is used instead.
                            slivs_slivs.Time = time[(ind2 - ind1) / 2 + ind1];
                            if (time[ind2].Date != time[ind1].Date)
                                slivs_slivs.Time = time[ind2];
                            slivs_slivs.StopTime = time[ind2];
                            slivs_slivs.StartTime = time[ind1];
                            slivs_slivs.sensorName = sens.Name;
                            // Only decreases of at least MinFueling and under 10000 in magnitude
                            // are added.
                            if (Math.Abs(slivs_slivs.Value) >= sens.MinFueling && slivs_slivs.Value < 0 && Math.Abs(slivs_slivs.Value) < 10000)
                            {
                                try
                                {
                                    // Picks the packet nearest in time to the event, within 24
                                    // hours, and never the last packet. It takes that packet's
                                    // coordinates and looks up an address. A failure here still
                                    // lets the event be added without a location.
                                    TimeSpan ts = new TimeSpan(24, 0, 0);
                                    int tind = -1;
                                    for (int k1 = 0; k1 < fuel_pakets.Count - 1; k1++)
                                    {
                                        TimeSpan curts = fuel_pakets[k1].Time - slivs_slivs.Time;
                                        if (Math.Abs(curts.TotalSeconds) < Math.Abs(ts.TotalSeconds))
                                        {
                                            ts = fuel_pakets[k1].Time - slivs_slivs.Time;
                                            tind = k1;
                                        }
                                    }
                                    if (tind != -1 && fuel_pakets[tind].GPSData != null)
                                    {
                                        slivs_slivs.Lat = fuel_pakets[tind].GPSData.Latitude;
                                        slivs_slivs.Lon = fuel_pakets[tind].GPSData.Longitude;
                                        slivs_slivs.Address = adr.GetAddress(ref conn, fuel_pakets[tind].GPSData.Longitude, fuel_pakets[tind].GPSData.Latitude
                                            , obj.GroupId, true, userGroupID);
                                    }
                                }
                                catch
                                {
                                }

                                slivs.Fuelings.Add(slivs_slivs);
                            }
                        }
                        // Both markers are cleared whether or not the event was kept, so the next
                        // window can open a new event.
                        ind1 = 0;
                        ind2 = 0;
                    }

                    if (b) i++;
                    // The next window, and the closing point for any open event, start where this
                    // window ended.
                    j = i;
                    n = i;
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        /// <summary>
        /// Uses the same one-minute windows as get_slivs2 but with no consumption allowance.
        /// maxValue is 0, so any decrease opens an event at the window start, and the first flat
        /// window closes it at j. Example: windows starting at 3, 6 and 9 read 100, 95 and 95. The
        /// first window opens the event at 3 and the second closes it at 6, giving before 100,
        /// after 95 and Value -5.
        /// </summary>
        void get_Unloads(ref fmFuelingDayReportClass slivs, List<double> val, List<DateTime> time, List<Terminal_Paket> fuel_pakets, int range
            , ref MySqlConnection conn, fmSensor sens, fmObject obj, long userGroupID, List<Terminal_Paket> all_pakets)
        {
            if (val.Count <= 1 || time.Count <= 1) return;

            double k = 1.0 / 36; //потребление машины при неподвижности 10 литров в час расcхода с 20 литров - 10 / 36 литров в секунду
            double fuelCost = obj.SummerFuelCost * obj.fuelingQualifier / 100;

            int ind1 = 0;
            int ind2 = 0;
            int j = 0;
            FM_Address adr = new FM_Address();

            try
            {
                int i = 0, n = 0;
                while (i < val.Count)
                {
                    if (needStopReport)
                    {
                        break;
                    }

                    do
                    {
                        i++; //i - текущее значение, n - предыдущее
                    }
                    while (i < val.Count && Math.Abs((time[i] - time[n]).TotalMinutes) <= 1);

                    bool b = false;
                    if (i == val.Count) { i--; b = true; }

                    double value = val[i] - val[n];
                    double maxValue = 0;

                    // On a rise, n jumps to i so the next window starts after it, while j and any
                    // open event are left unchanged.
                    if (value > 0)// если это изменение заправка
                    {
                        if (b == true) i++;
                        n = i;
                    }
                    else
                    {
                        if (Math.Abs(value) > maxValue && ind1 == 0)
                        {
                            ind1 = n;
                        }

                        if (ind1 > 0 && Math.Abs(value) <= maxValue)
                        {
                            ind2 = j;
                        }

                        if (ind1 > 0 && ind2 > 0)
                        {
                            fmFuelingInfoClass slivs_slivs = new fmFuelingInfoClass();
                            slivs_slivs.beforeFuel = val[ind1];
                            slivs_slivs.afterFuel = val[ind2];
                            slivs_slivs.Value = slivs_slivs.afterFuel - slivs_slivs.beforeFuel;
                            // Unlike get_slivs2, the event time is the event's start, or its end
                            // when start and end fall on different dates.
                            slivs_slivs.Time = time[ind1];
                            if (time[ind2].Date != time[ind1].Date)
                                slivs_slivs.Time = time[ind2];
                            slivs_slivs.StopTime = time[ind2];
                            slivs_slivs.StartTime = time[ind1];
                            slivs_slivs.sensorName = sens.Name;
                            // Decreases must be at least MinFueling and under 1000000 in magnitude
                            // to be added.
                            if (Math.Abs(slivs_slivs.Value) >= sens.MinFueling && slivs_slivs.Value < 0 && Math.Abs(slivs_slivs.Value) < 1000000)
                            {
                                try
                                {
                                    // Takes the nearest packet within 24 hours, excluding the last
                                    // one, for the coordinates and address. Errors are swallowed,
                                    // and the event is still added.
                                    TimeSpan ts = new TimeSpan(24, 0, 0);
                                    int tind = -1;
                                    for (int k1 = 0; k1 < fuel_pakets.Count - 1; k1++)
                                    {
                                        TimeSpan curTs = fuel_pakets[k1].Time - slivs_slivs.Time;
                                        if (Math.Abs(curTs.TotalSeconds) < Math.Abs(ts.TotalSeconds))
                                        {
                                            ts = fuel_pakets[k1].Time - slivs_slivs.Time;
                                            tind = k1;
                                        }
                                    }
                                    if (tind != -1 && fuel_pakets[tind].GPSData != null)
                                    {
                                        slivs_slivs.Lat = fuel_pakets[tind].GPSData.Latitude;
                                        slivs_slivs.Lon = fuel_pakets[tind].GPSData.Longitude;
                                        slivs_slivs.Address = adr.GetAddress(ref conn, fuel_pakets[tind].GPSData.Longitude, fuel_pakets[tind].GPSData.Latitude
                                            , obj.GroupId, true, userGroupID);
                                    }
                                }
                                catch
                                { }

                                slivs.Fuelings.Add(slivs_slivs);
                            }
                            ind1 = 0;
                            ind2 = 0;
                        }

                        // For falling or flat windows, the next window starts at i, and j keeps
                        // that point as the closing sample for an open event.
                        if (b) i++;
                        j = i;
                        n = i;
                    }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        /// <summary>
        /// Slides a span of range samples and computes the drop rate per second from val[i] to
        /// val[i+range]. A rate above k opens an event at i, and a later rate from 0 up to k closes
        /// it at that i. fl and fl2 use 0 as unset. The loop bound keeps i+range inside the list.
        /// </summary>
        private void get_slivs(ref fmFuelingDayReportClass slivs, List<double> val, List<DateTime> time, List<Terminal_Paket> fuel_pakets, int range
            , ref MySqlConnection conn, fmSensor sens, fmObject obj, long userGroupID)
        {

            // k is 1/36 of a unit per second, or 100 per hour. Example: range 5 and a fall from
            // 200 to 180 over 300 seconds give 20/300 ≈ 0.067, which is above k ≈ 0.028, so an
            // event opens.
            double k = 1.0 / 36; //потребление машины при неподвижности 10 литров в час расcхода с 20 литров - 10 / 36 литров в секунду
            int fl = 0;
            int fl2 = 0;
            FM_Address adr = new FM_Address();

            try
            {
                for (int i = 0; i < val.Count - 1 - range; i++)
                {
                    double dx = val[i + range] - val[i];
                    double speed = (-1 * dx) / (time[i + range] - time[i]).TotalSeconds;

                    if (speed > k && fl == 0) fl = i;
                    if (speed >= 0 && speed < k && fl != 0) fl2 = i;

                    if (fl != 0 && fl2 != 0)
                    {
                        fmFuelingInfoClass slivs_slivs = new fmFuelingInfoClass();
                        // Value is the signed change between the opening and closing samples; no
                        // before, after, start or stop values are set here.
                        slivs_slivs.Value = val[fl2] - val[fl];
                        // The event time is the sample midway between the opening and closing
                        // indices.
                        slivs_slivs.Time = time[(fl2 - fl) / 2 + fl];
                        slivs_slivs.sensorName = sens.Name;
                        try
                        {
                            // Takes the nearest packet within 24 hours, excluding the last one,
                            // for the location. Lookup errors are swallowed.
                            TimeSpan ts = new TimeSpan(24, 0, 0);
                            int tind = -1;
                            for (int j = 0; j < fuel_pakets.Count - 1; j++)
                            {
                                TimeSpan curTs = fuel_pakets[j].Time - slivs_slivs.Time;
                                if (Math.Abs(curTs.TotalSeconds) < Math.Abs(ts.TotalSeconds))
                                {
                                    ts = fuel_pakets[j].Time - slivs_slivs.Time;
                                    tind = j;
                                }
                            }
                            if (tind != -1 && fuel_pakets[tind].GPSData != null)
                            {
                                slivs_slivs.Lat = fuel_pakets[tind].GPSData.Latitude;
                                slivs_slivs.Lon = fuel_pakets[tind].GPSData.Longitude;
                                slivs_slivs.Address = adr.GetAddress(ref conn, fuel_pakets[tind].GPSData.Longitude, fuel_pakets[tind].GPSData.Latitude
                                    , obj.GroupId, true, userGroupID);
                            }
                        }
                        catch
                        {
                        }
                        // Value is the signed change; only decreases of at least MinFueling are
                        // added.
                        if (Math.Abs(slivs_slivs.Value) >= sens.MinFueling && slivs_slivs.Value < 0)
                            slivs.Fuelings.Add(slivs_slivs);
                        // The markers reset after every closed event, kept or not, so scanning
                        // continues from the next i.
                        fl = 0;
                        fl2 = 0;
                    }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }
    }
}
