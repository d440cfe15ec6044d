/*
 * Detects fuel fillings (getFuelings) and weight loads (getLoads) for one object and sensor from a
 * list of terminal packets, and returns them as entries of a fmFuelingDayReportClass. Each method
 * turns the packets into calibrated readings, can smooth them with a moving average, and then
 * scans the smoothed series for runs that rise by more than sens.MinFueling. Each run becomes an
 * fmFuelingInfoClass with start and stop times, before and after levels, a size and, where a GPS
 * fix is found, a position and address. Drains and unloads come from get_slivs2 and get_Unloads,
 * which receive the same report by ref before the rise scan adds its own entries. getFuelings then
 * can keep only entries that overlap a parking, sorts everything by Time and can cancel a fill and
 * drain pair of about equal size. Both methods poll the shared needStopReport flag and stop early
 * when it is set.
 */
using System;
using System.Collections.Generic;


using LanviNo;
using MySql.Data.MySqlClient;
using System.Windows.Forms;

namespace FM_Library
{   
    public partial class fmReportsClass
    {
        /// <summary>
        /// Builds the filling report for one fuel-type sensor. Readings are kept in index-aligned
        /// lists: d is smoothed and drives detection, dOrig is raw, dt holds the times and ds the
        /// packets. Rises in d become fillings. When forNewFuel is false, drains are first added by
        /// get_slivs2 and each filling gets a GPS address. Exceptions in the main pass go to
        /// fmServer.OnError, and whatever was collected up to that point still goes through the
        /// parking filter, the sort and the fill and drain cancelling.
        /// </summary>
        private fmFuelingDayReportClass getFuelings(fmObject obj, fmSensor sens,List<Terminal_Paket> fuel_pakets, int period, int start_range, int epsilon,ref MySqlConnection conn, bool forNewFuel, long userGroupID)
        {
            // The report is created before any check, so every exit path returns a non-null
            // object, possibly with no entries.
            fmFuelingDayReportClass fuelingsReport = new fmFuelingDayReportClass();
            // A stop request that is already set returns the empty report without reading any
            // packet.
            if (needStopReport)
                return fuelingsReport;
            try
            {
                FM_Address adr = new FM_Address();
                // d, dOrig, dt and ds are always appended together, so index i refers to the same
                // packet in all four lists.
                List<double> d = new List<double>();
                List<double> dOrig = new List<double>();
                List<DateTime> dt = new List<DateTime>();
                List<Terminal_Paket> ds = new List<Terminal_Paket>();
                DateTime st = DateTime.Now;
                // numraznih counts how many readings are still to be dropped after the sensor gets
                // power. It starts full, so the first sens.numPointAfterIgnition powered readings
                // in the list are dropped as well.
                int numraznih = sens.numPointAfterIgnition;
                    // The bound Count - 1 leaves the last packet of fuel_pakets out of the series.
                    for (int i = 0; i < fuel_pakets.Count - 1; i++)
                    {
                        if (needStopReport)
                        {
                            break;
                        }
                        // This check runs before the sensor-type branches, so a packet without
                        // IOData is skipped for every sensor type, including those that read only
                        // ExtendedData.
                        if (fuel_pakets[i].IOData == null)
                        {
                            continue;
                        }
                        double val = 0;
                        // When none of the type branches below matches, val stays 0 and 0 is
                        // stored for that packet.
                        if (sens.SensorType == fmSensorTypeEnum.ST_Fuel)
                        {
                            // While the sensor has no power, the counter is refilled on every
                            // packet. Readings resume only after numPointAfterIgnition powered
                            // packets: with a value of 3, the fourth powered packet is the first
                            // one kept.
                            if (!fmUtils.checkSensorOnPower(obj, sens.SensorId, fuel_pakets[i]))
                            {
                                numraznih = sens.numPointAfterIgnition;
                                continue;
                            }
                            if (numraznih > 0)
                            {
                                numraznih--;
                                continue;
                            }


                            // The raw analog input for this sensor id is turned into a level by
                            // the sensor's own calibration.
                            val = ((fmFuelSensor)sens).getCalibrValue(fuel_pakets[i].IOData.getAnalogInputValue(sens.SensorId));
                            // With summing on, the calibrated levels of every other ST_Fuel sensor
                            // on the object are added, so the series tracks the total of all
                            // tanks.
                            if (obj.summAnalogFuel) //суммировать 2 дат_чика уровня (on 18.05.2010)
                            {
                                for (int j = 0; j < obj.Sensors.Count; j++)
                                {
                                    // The sensor itself is skipped so its level is not counted
                                    // twice.
                                    if (obj.Sensors[j].SensorId == sens.SensorId) { continue; }
                                    if (obj.Sensors[j].SensorType != fmSensorTypeEnum.ST_Fuel) { continue; }

                                    val += ((fmFuelSensor)obj.Sensors[j]).getCalibrValue(fuel_pakets[i].IOData.getAnalogInputValue(obj.Sensors[j].SensorId));
                                }
                            }
                        }

                        if (sens.SensorType == fmSensorTypeEnum.ST_TankFuel)
                        {
                            if (!fmUtils.checkSensorOnPower(obj, sens.SensorId, fuel_pakets[i]))
                            {
                                numraznih = sens.numPointAfterIgnition;
                                continue;
                            }
                            if (numraznih > 0)
                            {
                                numraznih--;
                                continue;
                            }
                            val = ((fmTankFuelSensor)sens).getCalibrValue(fuel_pakets[i].IOData.getAnalogInputValue(sens.SensorId));
                            // summTankFuel adds every other ST_TankFuel sensor in the same way.
                            // LLS sensors whose realSensorType is ST_TankFuel are summed only in
                            // their own branch below.
                            if (obj.summTankFuel)
                            {
                                for (int j = 0; j < obj.Sensors.Count; j++)
                                {
                                    if (obj.Sensors[j].SensorId == sens.SensorId) { continue; }
                                    if (obj.Sensors[j].SensorType != fmSensorTypeEnum.ST_TankFuel) { continue; }

                                    val += ((fmTankFuelSensor)obj.Sensors[j]).getCalibrValue(fuel_pakets[i].IOData.getAnalogInputValue(obj.Sensors[j].SensorId));
                                }
                            }
                        }
                        if (sens.SensorType == fmSensorTypeEnum.ST_StrelaD232)
                        {
                            // This type reads its value from ExtendedData, so a packet without it
                            // is skipped before the power check and leaves the counter unchanged.
                            if (fuel_pakets[i].ExtendedData == null) { continue; }
                            if (!fmUtils.checkSensorOnPower(obj, sens.SensorId, fuel_pakets[i]))
                            {
                                numraznih = sens.numPointAfterIgnition;
                                continue;
                            }
                            if (numraznih > 0)
                            {
                                numraznih--;
                                continue;
                            }
                            double zn = fuel_pakets[i].ExtendedData.getDUTstrelaD232();
                            // -1 from getDUTstrelaD232 marks a missing reading, and that packet is
                            // skipped after it has already used up one warm-up step.
                            if (zn == -1) { continue; }
                            val = ((fmRS232Sensor)sens).getCalibrValue(zn);

                        }
                        // The cast to fmLLSSensor runs only after SensorType is known to be
                        // ST_LLS, because && stops at the first false test.
                        if (sens.SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)sens).realSensorType == fmSensorTypeEnum.ST_LLS)
                        {
                            if (fuel_pakets[i].ExtendedData == null) { continue; }
                            if (!fmUtils.checkSensorOnPower(obj, sens.SensorId, fuel_pakets[i]))
                            {
                                numraznih = sens.numPointAfterIgnition;
                                continue;
                            }
                            if (numraznih > 0)
                            {
                                numraznih--;
                                continue;
                            }

                            // allRead becomes false if this sensor or any summed sensor has no
                            // reading. A total that is missing one tank is dropped rather than
                            // stored.
                            bool allRead = true;
                            // lls_number picks which of the packet's LLS channels belongs to this
                            // sensor.
                            double zn = fuel_pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)sens).lls_number);
                            val = -1;
                            if (zn != -1)
                                val = ((fmLLSSensor)sens).getCalibrValue(zn);
                            else allRead = false;
                            if (obj.summLLS) //суммировать 2 дат_чика уровня (on 18.05.2010)
                            {
                                for (int j = 0; j < obj.Sensors.Count; j++)
                                {
                                    // Only other LLS sensors that also report realSensorType
                                    // ST_LLS are summed. LLS sensors tagged as ST_TankFuel belong
                                    // to the next branch.
                                    if (obj.Sensors[j].SensorId != sens.SensorId
                                        && obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_LLS
                                        && ((fmLLSSensor)obj.Sensors[j]).realSensorType == fmSensorTypeEnum.ST_LLS)
                                    {
                                        zn = fuel_pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)obj.Sensors[j]).lls_number);
                                        if (zn == -1)
                                        {   
                                            allRead = false;
                                            break;
                                        }
                                        val += ((fmLLSSensor)obj.Sensors[j]).getCalibrValue(zn);
                                    }
                                }

                            }
                            if (!allRead) { continue; }
                            // This skips a total that comes out as exactly -1, the same value used
                            // to mark a missing reading.
                            if (val == -1) { continue; }
                        }
                        // This is the same LLS reading path, but for sensors whose realSensorType
                        // is ST_TankFuel. Summing is switched by summTankFuel instead of summLLS.
                        if (sens.SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)sens).realSensorType == fmSensorTypeEnum.ST_TankFuel)
                        {
                            if (fuel_pakets[i].ExtendedData == null) { continue; }
                            if (!fmUtils.checkSensorOnPower(obj, sens.SensorId, fuel_pakets[i]))
                            {
                                numraznih = sens.numPointAfterIgnition;
                                continue;
                            }
                            if (numraznih > 0)
                            {
                                numraznih--;
                                continue;
                            }

                            bool allRead = true;
                            double zn = fuel_pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)sens).lls_number);
                            val = -1;
                            if (zn != -1)
                                val = ((fmLLSSensor)sens).getCalibrValue(zn);
                            else allRead = false;
                            if (obj.summTankFuel) //суммировать 2 дат_чика уровня (on 18.05.2010)
                            {
                                for (int j = 0; j < obj.Sensors.Count; j++)
                                {
                                    if (obj.Sensors[j].SensorId != sens.SensorId
                                        && obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_LLS
                                        && ((fmLLSSensor)obj.Sensors[j]).realSensorType == fmSensorTypeEnum.ST_TankFuel)
                                    {
                                        zn = fuel_pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)obj.Sensors[j]).lls_number);
                                        if (zn == -1)
                                        {
                                            allRead = false;
                                            break;
                                        }
                                        val += ((fmLLSSensor)obj.Sensors[j]).getCalibrValue(zn);
                                    }
                                }

                            }
                            if (!allRead) { continue; }
                            if (val == -1) { continue; }
                        }
                        if (sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                        {
                            if (fuel_pakets[i].ExtendedData == null) { continue; }
                            // The CAN block and its fuel value are checked before the power check.
                            // A packet without CAN fuel is skipped and does not refill or use up
                            // the warm-up counter.
                            Extends_CAN can = fuel_pakets[i].ExtendedData.getCAN();
                            if (can == null) { continue; }
                            // getCANfuel(1) returns -1 when there is no value, and such a packet
                            // is skipped.
                            double zn = can.getCANfuel(1);
                            if (zn == -1) { continue; }
                            if (!fmUtils.checkSensorOnPower(obj, sens.SensorId, fuel_pakets[i]))
                            {
                                numraznih = sens.numPointAfterIgnition;
                                continue;
                            }
                            if (numraznih > 0)
                            {
                                numraznih--;
                                continue;
                            }
                            val = ((fmCANFuelTankSensor)sens).getCalibrValue(zn);
                        }

                        // d and dOrig start out equal. Only d is replaced by the smoothing below,
                        // so dOrig keeps the raw levels used to find the real minimum and maximum
                        // of each rise.
                        d.Add(val);
                        dOrig.Add(val);
                        ds.Add(fuel_pakets[i]);
                        dt.Add(fuel_pakets[i].Time);
                    }
                    // A stop requested during collection returns the empty report, because no
                    // entry has been added yet.
                    if (needStopReport)
                        return fuelingsReport;
                    int range1 = start_range;
                    int range2 = 0;
                    int minivalue = start_range / 10;
                    int maxivalue = minivalue + 10;
                    int maxi = 0;
                    st = DateTime.Now;
                    // Each sensor class carries its own UseAntiAliasing flag, so there is one
                    // check per type. The moving average over sens.AliasWindow samples replaces d,
                    // while dt and dOrig stay aligned with it.
                    if (sens.SensorType == fmSensorTypeEnum.ST_Fuel && ((fmFuelSensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass fa = new fmAntiAliasingClass();
                        fa.getSimpleMovingAverageValue(d, dt, out d, sens.AliasWindow, false);
                    }
                    if (sens.SensorType == fmSensorTypeEnum.ST_TankFuel && ((fmTankFuelSensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass fa = new fmAntiAliasingClass();
                        fa.getSimpleMovingAverageValue(d, dt, out d, sens.AliasWindow, false);
                    }
                    if (sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 && ((fmRS232Sensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass fa = new fmAntiAliasingClass();
                        fa.getSimpleMovingAverageValue(d, dt, out d, sens.AliasWindow, false);
                    }
                    if (sens.SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass fa = new fmAntiAliasingClass();
                        fa.getSimpleMovingAverageValue(d, dt, out d, sens.AliasWindow, false);
                    }
                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank && ((fmCANFuelTankSensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass fa = new fmAntiAliasingClass();
                        fa.getSimpleMovingAverageValue(d, dt, out d, sens.AliasWindow, false);
                    }

                    int start = 0;
                    int stop = 0;
                    st = DateTime.Now;
                    // In forNewFuel mode, drain detection and address lookup are both left out and
                    // only rises are reported.
                    if (!forNewFuel)
                    {
                        // get_slivs2 gets the same report by ref and can add entries to it before
                        // this method adds fillings. The later fill and drain cancelling depends
                        // on drains carrying a negative Value.
                        get_slivs2(ref fuelingsReport, d, dt, ds, 50, ref conn, sens, obj, userGroupID, fuel_pakets);

                    }
                    st = DateTime.Now;
                    // The scan walks pairs d[i], d[i+1]. start == 0 also means that no rise is
                    // open, so a rise is closed only when start > 0.
                    for (int i = 0; i < d.Count - 1; i++)
                    {
                        if (needStopReport)
                        {
                            break;
                        }
                        // A rise opens at the first step that goes up. Flat steps neither open nor
                        // close it, so a plateau inside a filling does not split it.
                        if (d[i + 1] - d[i] > 0 && start == 0)
                            start = i;
                        // A rise closes at the first step that goes down, or at the last pair of
                        // the series, so a rise still going at the end is reported.
                        if ((d[i + 1] - d[i] < 0 || i == d.Count - 2) && start > 0)
                        {
                            stop = i;

                            double valMax = dOrig[stop];
                            double valMin = dOrig[start];
                            double valMaxAA = d[stop];
                            double valMinAA = d[start];
                            DateTime tMin = dt[start];
                            DateTime tMax = dt[stop];
                            int istart = start;
                            int istop = stop;
                            // This searches the raw levels inside [tMin, tMax] for the index of
                            // the highest point (istop) and the lowest point (istart). The loop
                            // stops at the first packet after tMax, which relies on ds being in
                            // time order.
                            for (int j = 0; j < dOrig.Count; j++)
                            {
                                if (ds[j].Time >= tMin && ds[j].Time <= tMax)
                                {
                                    if (dOrig[j] > valMax) { valMax = dOrig[j]; istop = j; }
                                    if (dOrig[j] < valMin) { valMin = dOrig[j]; istart = j; }
                                }
                                if (ds[j].Time > tMax) { break; }
                            }

                            // The size comes from the smoothed series, from where the rise opened
                            // to where it closed, not from the raw extremes found above.
                            double summ = d[stop] - d[start];
                            if (summ > sens.MinFueling)
                            {
                                bool flag_ = true;
                               
                                if (flag_)
                                {
                                    fmFuelingInfoClass f = new fmFuelingInfoClass();
                                    f.beforeFuel = d[start];
                                    f.afterFuel = d[stop];
                                    f.Address = "";
                                    f.sensorName = sens.Name;
                                    // istart is replaced by the first sample whose rise over
                                    // d[start] already exceeds MinFueling. A match always exists
                                    // because d[stop] - d[start] > MinFueling. Example: d =
                                    // 10,10,12,30,50,50,49 and MinFueling = 15 open a rise at
                                    // index 1 and close it at 5. summ = 50 - 10 = 40, and istart
                                    // becomes index 3, because 30 - 10 = 20 > 15.
                                    for (int j = start; j <= stop; j++)
                                    {
                                        if (d[j] - d[start] > sens.MinFueling)
                                        {
                                            istart = j;

                                            break;
                                        }
                                    }
                                    // The event time is where the rise first passes the threshold.
                                    // With fmServer.zaprTimeOnEnd set, it is the time of the raw
                                    // maximum instead.
                                    f.Time = dt[istart];
                                    if (fmServer.zaprTimeOnEnd)
                                        f.Time = dt[istop];
                                    f.StartTime = dt[istart];
                                    f.StopTime = dt[istop];
                                    f.Value = summ;

                                    if (!forNewFuel)
                                    {
                                        // The position comes from the packet with a valid GPS fix
                                        // that lies inside [StartTime, StopTime] and is closest in
                                        // time to f.Time. If there is no such packet, Lat and Lon
                                        // stay unset and Address stays empty. Any exception,
                                        // including one from GetAddress, is swallowed and leaves
                                        // the filling without an address.
                                        try
                                        {
                                            // The 24-hour starting value only limits the match to
                                            // packets less than a day away from f.Time.
                                            TimeSpan min = new TimeSpan(24, 0, 0);
                                            int indMin = -1;
                                            for (int j = 0; j < fuel_pakets.Count - 1; j++)
                                            {
                                                if (fuel_pakets[j].GPSData == null) { continue; }
                                                if (fuel_pakets[j].GPSData.State != GPSstate.GPS_valid) { continue; }
                                                if (fuel_pakets[j].Time < f.StartTime) { continue; }
                                                if (fuel_pakets[j].Time > f.StopTime) { continue; }
                                                TimeSpan f1 = fuel_pakets[j].Time - f.Time;
                                                if (Math.Abs(f1.TotalSeconds) < Math.Abs(min.TotalSeconds))
                                                {
                                                    min = fuel_pakets[j].Time - f.Time;
                                                    indMin = j;
                                                }
                                            }
                                            if (indMin != -1)
                                            {
                                                f.Lat = fuel_pakets[indMin].GPSData.Latitude;
                                                f.Lon = fuel_pakets[indMin].GPSData.Longitude;
                                                // GetAddress is given longitude before latitude.
                                                f.Address = adr.GetAddress(ref conn, fuel_pakets[indMin].GPSData.Longitude, fuel_pakets[indMin].GPSData.Latitude, obj.GroupId, true, userGroupID);
                                            }
                                        }
                                        catch { }
                                    }
                                    // Fillings whose Value is 20000 or more are left out of the
                                    // report.
                                    if (f.Value < 20000)
                                        fuelingsReport.Fuelings.Add(f);
                                }
                            }
                            // Resetting both indices lets the next upward step open a new rise.
                            start = 0;
                            stop = 0;
                        }
                    }
                }
                catch (Exception ee)
                {
                    // After an error, processing continues with whatever entries were already
                    // added.
                    fmServer.OnError(ee);
                }
                // The parking filter applies to every entry in the report, including those added
                // by get_slivs2.
                if (obj.fuelingsOnlyOnParking)
                {
                    try
                    {
                        List<fmFuelingInfoClass> fuelings = new List<fmFuelingInfoClass>();
                        fmParkingClass parkings = new fmParkingClass();
                        fmAlarmFilterClass alarmF = new fmAlarmFilterClass();
                        FM_Address original_add = new FM_Address();
                        // Parkings are computed over the full time span of fuel_pakets. An empty
                        // list makes fuel_pakets[0] throw, and the catch then leaves the report
                        // unfiltered.
                        alarmF.getParking(obj,
                                fuel_pakets,
                                obj.correctSpeed, out parkings, ref conn, false, ref original_add, fuel_pakets[0].Time, fuel_pakets[fuel_pakets.Count - 1].Time, 0, false);
                        for (int i = 0; i < fuelingsReport.Fuelings.Count; i++)
                        {
                            bool zapr = false;
                            for (int j = 0; j < parkings.Parking.Count; j++)
                            {
                                // Parkings shorter than 3 minutes do not count.
                                if ((parkings.Parking[j].StopTime - parkings.Parking[j].StartTime).TotalMinutes < 3)
                                {
                                    continue;
                                }
                                // Together, the three tests below accept any overlap: the filling
                                // starts inside the parking, ends inside it, or the parking starts
                                // inside the filling, which covers a parking that lies wholly
                                // within the filling.
                                if (fuelingsReport.Fuelings[i].StartTime >= parkings.Parking[j].StartTime && fuelingsReport.Fuelings[i].StartTime <= parkings.Parking[j].StopTime)
                                {
                                    zapr = true;
                                    break;
                                }
                                if (fuelingsReport.Fuelings[i].StopTime >= parkings.Parking[j].StartTime && fuelingsReport.Fuelings[i].StopTime <= parkings.Parking[j].StopTime)
                                {
                                    zapr = true;
                                    break;
                                }
                                if (parkings.Parking[j].StartTime >= fuelingsReport.Fuelings[i].StartTime && parkings.Parking[j].StartTime <= fuelingsReport.Fuelings[i].StopTime)
                                {
                                    zapr = true;
                                    break;
                                }
                                if (zapr)
                                {
                                    break;
                                }
                            }
                            if (zapr)
                                fuelings.Add(fuelingsReport.Fuelings[i]);
                        }
                        // The filtered list replaces the old one only if the whole filter ran
                        // without an exception.
                        fuelingsReport.Fuelings = fuelings;
                    }
                    catch (Exception)
                    {
                    }
                }
                //сортируем заправки по времени 
                int ttt = 0;
                // Exchange sort: each slot ttt receives the earliest Time among the remaining
                // entries, which leaves the list in ascending time order.
                for (ttt = 0; ttt < fuelingsReport.Fuelings.Count; ttt++)
                {
                    for (int sss = ttt; sss < fuelingsReport.Fuelings.Count; sss++)
                    {
                        if (fuelingsReport.Fuelings[sss].Time < fuelingsReport.Fuelings[ttt].Time)
                        {
                            fmFuelingInfoClass ff = fuelingsReport.Fuelings[ttt];
                            fuelingsReport.Fuelings[ttt] = fuelingsReport.Fuelings[sss];
                            fuelingsReport.Fuelings[sss] = ff;
                        }
                    }
                }               
                //убираем заправки с контролем Зпр ON 28.06.2010
                if (obj.controlZaprSliv)
                {
                    // Cancelling needs at least two entries. It relies on the sort above, so the
                    // time difference of each adjacent pair is never negative.
                    if (fuelingsReport.Fuelings.Count > 1)
                    {
                        fmFuelingDayReportClass fdrc = new fmFuelingDayReportClass();
                        bool flagSkip = false;
                        for (ttt = 0; ttt < fuelingsReport.Fuelings.Count-1; ttt++)
                        {
                            // flagSkip means that entry ttt was cancelled together with the one
                            // before it, so it is not copied.
                            if (flagSkip)
                            {
                                flagSkip = false;
                                // When the skipped entry is the second to last, the last entry
                                // would never be visited as ttt, so it is added here.
                                if (ttt == fuelingsReport.Fuelings.Count - 2)
                                    fdrc.Fuelings.Add(fuelingsReport.Fuelings[ttt + 1]);
                                continue;
                            }
                            // Only a pair with opposite signs, one positive and one negative, can
                            // cancel.
                            if ((fuelingsReport.Fuelings[ttt].Value < 0 && fuelingsReport.Fuelings[ttt+1].Value > 0)
                                || (fuelingsReport.Fuelings[ttt].Value > 0 && fuelingsReport.Fuelings[ttt+1].Value < 0))
                            {
                                if ((fuelingsReport.Fuelings[ttt + 1].Time - fuelingsReport.Fuelings[ttt].Time).TotalMinutes <= obj.zaprSlivMinutes)
                                {
                                    // Example: +100 at 10:00 and -95 at 10:05, with
                                    // zaprSlivMinutes = 10 and zaprSlivProcent = 10. abs_raz = 5,
                                    // which is 5% of 100, so both entries are dropped.
                                    double abs_raz = Math.Abs(Math.Abs(fuelingsReport.Fuelings[ttt].Value) - Math.Abs(fuelingsReport.Fuelings[ttt + 1].Value));
                                    // The percentage is taken relative to the first entry of the
                                    // pair. That entry's Value is never 0 here, because the sign
                                    // test above requires it to be positive or negative.
                                    double proc = Math.Abs(abs_raz) / Math.Abs(fuelingsReport.Fuelings[ttt].Value) * 100;
                                    if (proc <= obj.zaprSlivProcent)
                                    {
                                        flagSkip = true;
                                        continue;
                                    }

                                }
                            }
                            // An entry that is not cancelled is copied. At the second to last
                            // position, the last entry is copied as well, because the loop stops
                            // before visiting it.
                            fdrc.Fuelings.Add(fuelingsReport.Fuelings[ttt]);
                            if (ttt == fuelingsReport.Fuelings.Count - 2)
                            {
                                if (!flagSkip)
                                    fdrc.Fuelings.Add(fuelingsReport.Fuelings[ttt + 1]);
                            }
                        }
                        // The result is a new report object that holds only the kept entries in
                        // time order.
                        fuelingsReport = fdrc;
                    }
                }
                
            
            return fuelingsReport;
        }

        /// <summary>
        /// Builds the load report for one weight sensor. It uses the same collection, smoothing and
        /// rise scan as getFuelings, but unloads always come from get_Unloads. It can require the
        /// vehicle to be slow during a load, always looks up an address, and applies no 20000
        /// limit, parking lookup or fill and drain cancelling.
        /// </summary>
        private fmFuelingDayReportClass getLoads(fmObject obj, fmSensor sens, List<Terminal_Paket> fuel_pakets, int period, int start_range, int epsilon, ref MySqlConnection conn, long userGroupID)
        {
            fmFuelingDayReportClass fuelingsReport = new fmFuelingDayReportClass();
            try
            {
                FM_Address adr = new FM_Address();
                List<double> d = new List<double>();
                
                List<double> dOrig = new List<double>();
                List<DateTime> dt = new List<DateTime>();
                List<Terminal_Paket> ds = new List<Terminal_Paket>();
                DateTime st = DateTime.Now;
                // numraznih works as in getFuelings: it is refilled while the sensor has no power,
                // and each powered packet uses up one step until it reaches zero.
                int numraznih = sens.numPointAfterIgnition;
                // As in getFuelings, the last packet of the list is left out.
                for (int i = 0; i < fuel_pakets.Count - 1; i++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    double val = 0;
                    // Only ST_Weight sensors set val. For any other type, every packet except the
                    // last is stored as 0, including packets without IOData.
                    if (sens.SensorType == fmSensorTypeEnum.ST_Weight)
                    {
                        if (fuel_pakets[i].IOData == null) { continue; }
                        if (!fmUtils.checkSensorOnPower(obj, sens.SensorId, fuel_pakets[i]))
                        {
                            numraznih = sens.numPointAfterIgnition;
                            continue;
                        }
                        if (numraznih > 0)
                        {
                            numraznih--;
                            continue;
                        }
                        // As in getFuelings, a packet without IOData is skipped before this
                        // point.
                        val = ((fmWeightSensor)sens).getCalibrValue(fuel_pakets[i].IOData.getAnalogInputValue(sens.SensorId));
                        // With summAnalogWeight set, the calibrated readings of every other
                        // ST_Weight sensor on the object are added to this one.
                        if (obj.summAnalogWeight) //суммировать 2 дат_чика уровня (on 18.05.2010)
                        {
                            for (int j = 0; j < obj.Sensors.Count; j++)
                            {
                                if (obj.Sensors[j].SensorId == sens.SensorId) { continue; }
                                if (obj.Sensors[j].SensorType != fmSensorTypeEnum.ST_Weight) { continue; }

                                val += ((fmWeightSensor)obj.Sensors[j]).getCalibrValue(fuel_pakets[i].IOData.getAnalogInputValue(obj.Sensors[j].SensorId));
                            }
                        }
                    }

                    // The four lists stay index-aligned, and dOrig keeps the unsmoothed values.
                    d.Add(val);
                    dOrig.Add(val);
                    ds.Add(fuel_pakets[i]);
                    dt.Add(fuel_pakets[i].Time);
                    
                }

                int range1 = start_range;
                int range2 = 0;
                int minivalue = start_range / 10;
                int maxivalue = minivalue + 10;
                int maxi = 0;
                st = DateTime.Now;
                // Smoothing replaces only d. dOrig stays raw for the extreme search below.
                if (sens.SensorType == fmSensorTypeEnum.ST_Weight && ((fmWeightSensor)sens).UseAntiAliasing)
                {
                    fmAntiAliasingClass fa = new fmAntiAliasingClass();
                    fa.getSimpleMovingAverageValue(d, dt, out d, sens.AliasWindow, false);
                }

                int start = 0;
                int stop = 0;
                st = DateTime.Now;
                // Here the stop request is checked after smoothing, and an empty report is
                // returned before unloads are searched.
                if (needStopReport)
                    return fuelingsReport;
                // get_Unloads always runs and can add entries to the report before loads are
                // appended.
                get_Unloads(ref fuelingsReport, d, dt, ds, 50, ref conn, sens, obj, userGroupID, fuel_pakets);
                st = DateTime.Now;
                for (int i = 0; i < d.Count - 1; i++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    // The rise detection matches getFuelings: it opens at the first upward step
                    // while start is 0 and closes at a downward step or at the last pair.
                    if (d[i + 1] - d[i] > 0 && start == 0)
                        start = i;
                    if ((d[i + 1] - d[i] < 0 || i == d.Count - 2) && start > 0)
                    {
                        stop = i;

                        double valMax = dOrig[stop];
                        double valMin = dOrig[start];
                        double valMaxAA = d[stop];
                        double valMinAA = d[start];
                        DateTime tMin = dt[start];
                        DateTime tMax = dt[stop];
                        int istart = start;
                        int istop = stop;
                        // This finds the raw minimum and maximum indices inside the rise window.
                        // Unlike getFuelings, this search also stops on needStopReport.
                        for (int j = 0; j < dOrig.Count; j++)
                        {
                            if (needStopReport)
                            {
                                break;
                            }
                            if (ds[j].Time >= tMin && ds[j].Time <= tMax)
                            {
                                if (dOrig[j] > valMax) { valMax = dOrig[j]; istop = j; }
                                if (dOrig[j] < valMin) { valMin = dOrig[j]; istart = j; }
                            }
                            if (ds[j].Time > tMax) { break; }
                        }

                        // The size uses the smoothed endpoints, as in getFuelings.
                        double summ = d[stop] - d[start];
                        if (summ > sens.MinFueling)
                        {
                            bool flag_ = true;
                            // A load is rejected only when the window holds GPS packets and none
                            // of them has a valid fix at or below obj.correctSpeed. A window with
                            // no GPS data at all is kept.
                            if (obj.weightsOnlyOnParking)
                            {
                                int allPoints = 0;
                                int parkingPoints = 0;
                                for (int j = 0; j < ds.Count; j++)
                                {
                                    if (needStopReport)
                                    {
                                        break;
                                    }
                                    if (ds[j].Time < dt[start]) { continue; }
                                    if (ds[j].Time > dt[stop]) { break; }
                                    if (ds[j].GPSData != null)
                                    {
                                        allPoints++;
                                        // A packet counts as parked only if its fix is valid and
                                        // its speed does not exceed correctSpeed.
                                        if (ds[j].GPSData.State == GPSstate.GPS_valid && ds[j].GPSData.Speed <= obj.correctSpeed)
                                        {
                                            parkingPoints++;
                                        }
                                    }
                                }
                                if (parkingPoints == 0 && allPoints > 0)
                                {
                                    flag_ = false;
                                }
                            }
                           
                            if (flag_)
                            {
                                fmFuelingInfoClass f = new fmFuelingInfoClass();
                                f.beforeFuel = d[start];
                                f.afterFuel = d[stop];
                                f.Address = "";
                                f.sensorName = sens.Name;
                                // The event time uses the raw-minimum index directly, without the
                                // threshold-crossing step that getFuelings uses.
                                f.Time = dt[istart];
                                if (fmServer.zaprTimeOnEnd)
                                    f.Time = dt[istop];
                                f.StartTime = dt[istart];
                                f.StopTime = dt[istop];
                                f.Value = summ;
                                try
                                {
                                    TimeSpan min = new TimeSpan(24, 0, 0);
                                    int indMin = -1;
                                    // The nearest packet is chosen by time alone, with no check
                                    // for GPSData or a valid fix. If that packet has no GPSData,
                                    // the access below throws, the catch swallows it, and the
                                    // address stays empty.
                                    for (int j = 0; j < fuel_pakets.Count - 1; j++)
                                    {
                                        TimeSpan f1 = fuel_pakets[j].Time - f.Time;
                                        if (Math.Abs(f1.TotalSeconds) < Math.Abs(min.TotalSeconds))
                                        {
                                            min = fuel_pakets[j].Time - f.Time;
                                            indMin = j;
                                        }
                                    }
                                    if (indMin != -1)
                                    {
                                        f.Lat = fuel_pakets[indMin].GPSData.Latitude;
                                        f.Lon = fuel_pakets[indMin].GPSData.Longitude;
                                        f.Address = adr.GetAddress(ref conn, fuel_pakets[indMin].GPSData.Longitude, fuel_pakets[indMin].GPSData.Latitude, obj.GroupId, true, userGroupID);
                                    }
                                }
                                catch { }
                                // Every load that passes the checks is added, whatever its size.
                                fuelingsReport.Fuelings.Add(f);
                            }
                        }
                        start = 0;
                        stop = 0;
                    }
                }
            }
            catch (Exception ee)
            {
                fmServer.OnError(ee);
            }
            // The same exchange sort as in getFuelings orders loads and unloads by ascending Time.
            // It also runs after an error or a stop request.
            for (int i = 0; i < fuelingsReport.Fuelings.Count; i++)
            {
                for (int j = i; j < fuelingsReport.Fuelings.Count; j++)
                {
                    if (fuelingsReport.Fuelings[j].Time < fuelingsReport.Fuelings[i].Time)
                    {
                        fmFuelingInfoClass ff = fuelingsReport.Fuelings[i];
                        fuelingsReport.Fuelings[i] = fuelingsReport.Fuelings[j];
                        fuelingsReport.Fuelings[j] = ff;
                    }
                }
            }
            return fuelingsReport;
        }
    }
}
