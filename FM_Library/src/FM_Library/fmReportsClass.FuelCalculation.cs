/*
 * Computes fuel figures for vehicle reports from lists of terminal packets. getFuel turns one
 * sensor's readings into a consumption total plus start and end levels, optionally limited to one
 * calendar day, and can pass the same inputs to getGraphFuel for chart data. getFuelNew forwards
 * to a wider overload and drops its minimum and maximum outputs. getNormFuel gives an expected
 * consumption from distance split into winter and summer months, priced through
 * getNormFuelObjType, plus parking engine hours. getCounterHolostHodFuel cuts an engine-on packet
 * stream into runs of either idling or driving; exceptions caught in it, getNormFuel and getFuel
 * go to fmServer.OnError and yield zero or partial results.
 */
using LanviNo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
namespace FM_Library
{
    public partial class fmReportsClass
    {
        /// <summary>
        /// Splits packets into consecutive runs of engine-on, GPS-valid packets. With isHolostHod a
        /// packet joins the run when its speed is at most obj.correctSpeed, that is, standing with
        /// the engine running. Otherwise it joins when moving, and a slow packet still joins if any
        /// of the next three packets is faster, so a brief stop does not split a trip. A packet
        /// that does not qualify, or has the engine off, closes the current run if it is non-empty.
        /// </summary>
        private void getCounterHolostHodFuel(fmObject obj, List<Terminal_Paket> pakets1, out List<List<Terminal_Paket>> parkPakets, bool isHolostHod)
        {
            // Assigned before the try so the out parameter is set even when an exception stops the
            // loop; in that case the runs added so far stay in it and the run still open is lost.
            parkPakets = new List<List<Terminal_Paket>>();
            try
            {
                bool inRun = true;
                List<Terminal_Paket> run = new List<Terminal_Paket>();
                List<Terminal_Paket> validPakets = new List<Terminal_Paket>();
                for (int i = 0; i < pakets1.Count; i++)
                {
                    // Packets with no GPS data or a state other than GPS_valid are dropped before any
                    // grouping, so the index i in the next loop refers to validPakets, not pakets1.
                    if (pakets1[i].GPSData == null) { }
                    else
                        if (pakets1[i].GPSData.State == GPSstate.GPS_valid) {
                        validPakets.Add(pakets1[i]);
                    }
                }
                // Runs are built only from consecutive valid packets, so a packet dropped by the
                // filter above does not break a run.
                for (int i = 0; i < validPakets.Count; i++)
                {
                    if (obj.isMotorOn(validPakets[i]))
                    {
                        // Example in driving mode with correctSpeed 5 and speeds 40, 3, 2, 4, 50:
                        // at i=1 the speed 3 is slow, but the next three are 2, 4 and 50, and 50
                        // is faster, so the stop counts as short and the packet stays in the run
                        // after the inversion below.
                        bool belongsToRun = validPakets[i].GPSData.Speed <= obj.correctSpeed;
                        // The look-ahead needs three later packets, so within the last three
                        // packets a slow packet is taken as stopped and closes a driving run.
                        if (belongsToRun && !isHolostHod && i < validPakets.Count - 3)
                        {
                            if (validPakets[i + 1].GPSData.Speed <= obj.correctSpeed && validPakets[i + 2].GPSData.Speed <= obj.correctSpeed && validPakets[i + 3].GPSData.Speed <= obj.correctSpeed)
                                belongsToRun = true;
                            else
                                belongsToRun = false;
                        }
                        // The stopped test is inverted here so that belongsToRun always means "belongs in
                        // the current run" for both modes.
                        if (!isHolostHod)
                            belongsToRun = !belongsToRun;
                        if (belongsToRun)
                        {
                            run.Add(validPakets[i]);
                            inRun = true;
                        }
                        else
                        {
                            if (run.Count > 0)
                            {
                                parkPakets.Add(run);
                                run = new List<Terminal_Paket>();
                            }
                            inRun = false;
                        }
                    }
                    else
                    {
                        // Engine off ends the current run in both modes, whatever the speed.
                        if (run.Count > 0)
                        {
                            parkPakets.Add(run);
                            run = new List<Terminal_Paket>();
                        }
                    }
                }
                // Flushes a run still open when the packets end.
                if (run.Count > 0)
                    parkPakets.Add(run);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
        /// <summary>
        /// Estimates expected fuel: the distance of GPS-valid packets split by season, priced
        /// through getNormFuelObjType with the winter add-on, plus ParkingMotohours times
        /// obj.MotoHoursFuel.
        /// </summary>
        private double getNormFuel(fmObject obj, List<Terminal_Paket> pakets, TimeSpan ParkingMotohours)
        {
            // A negative motohour span is clamped to zero so it cannot lower the total.
            if (ParkingMotohours.TotalMinutes < 0)
                ParkingMotohours = new TimeSpan(0, 0, 0);
            double normFuel = 0;
            // Fewer than two packets return 0 before the motohours term is added, so parking hours
            // alone give nothing.
            if (pakets.Count < 2)
                return normFuel;

            double winterDistance = 0;
            double summerDistance = 0;
            List<Terminal_Paket> winterPakets = new List<Terminal_Paket>();
            List<Terminal_Paket> summerPakets = new List<Terminal_Paket>();
            CountDistanceClass countDistanceClass = new CountDistanceClass();
            try
            {
                // The loop stops at Count - 1, so the last packet is never put into either season
                // list.
                for (int i = 0; i < pakets.Count - 1; i++)
                {
                    if (pakets[i].GPSData == null) { }
                    else
                        if (pakets[i].GPSData.State == GPSstate.GPS_valid)
                    {
                        // A month counts for winterPakets when it is below BeginSummer or above
                        // EndSummer. For example, with BeginSummer 4 and EndSummer 10, months
                        // below 4 or above 10 go to winterPakets and the rest go to summerPakets.
                        if (pakets[i].Time.Month < obj.BeginSummer || pakets[i].Time.Month > obj.EndSummer)
                        {
                            winterPakets.Add(pakets[i]);
                        }
                        else
                        {
                            summerPakets.Add(pakets[i]);
                        }
                    }
                }
                DateTime dateTime = default(DateTime);
                DateTime dateTime2 = default(DateTime);
                // Each season's packets are measured by a separate getDistance call; the two date
                // outputs are not used.
                winterDistance = getDistance(winterPakets, out dateTime, out dateTime2, obj, true);
                summerDistance = getDistance(summerPakets, out dateTime, out dateTime2, obj, true);
                // The winterPakets distance is priced with WinterFuelCost as the percentage add-on and
                // the summerPakets distance with no add-on. Example: SummerFuelCost 10, 200 km,
                // WinterFuelCost 15 gives 0.01*10*200*1.15 = 23.
                normFuel = getNormFuelObjType(obj, winterDistance / 1000, obj.WinterFuelCost) + getNormFuelObjType(obj, summerDistance / 1000, 0);
                // Example: 2.5 hours with MotoHoursFuel 1.2 adds 3.
                normFuel += ParkingMotohours.TotalHours * obj.MotoHoursFuel;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                // On an exception the result is 0 even if part of it had been computed.
                normFuel = 0;
            }
            return normFuel;
        }
        /// <summary>
        /// Every vehicle type, including the default branch, uses the same formula: SummerFuelCost
        /// per 100 units of dist, raised by proc percent. Example: SummerFuelCost 12, dist 150,
        /// proc 10 gives 0.01*12*150*1.1 = 19.8.
        /// </summary>
        private double getNormFuelObjType(fmObject obj, double dist, double proc)
        {
            double fuel = 0;
            // Zero distance returns 0 at once; a negative distance still goes through the formula.
            if (dist == 0)
                return 0;

            switch (obj.Type)
            {
                case fmObjectTypeEnum.OT_Car:
                    fuel = 0.01 * obj.SummerFuelCost * dist * (1 + 0.01 * proc);
                    break;
                case fmObjectTypeEnum.OT_Bus:
                    fuel = 0.01 * obj.SummerFuelCost * dist * (1 + 0.01 * proc);
                    break;
                case fmObjectTypeEnum.OT_BortTruck:
                    fuel = 0.01 * (obj.SummerFuelCost * dist) * (1 + 0.01 * proc);
                    break;
                case fmObjectTypeEnum.OT_TraktorTruck:
                    fuel = 0.01 * (obj.SummerFuelCost * dist) * (1 + 0.01 * proc);
                    break;
                case fmObjectTypeEnum.OT_AutoTruck:
                    fuel = 0.01 * (obj.SummerFuelCost * dist) * (1 + 0.01 * proc);
                    break;
                case fmObjectTypeEnum.OT_FurgonTruck:
                    fuel = 0.01 * (obj.SummerFuelCost * dist) * (1 + 0.01 * proc);
                    break;
                case fmObjectTypeEnum.OT_MedicalTruck:
                    fuel = 0.01 * (obj.SummerFuelCost * dist) * (1 + 0.01 * proc);
                    break;
                case fmObjectTypeEnum.OT_EvacuatTruck:
                    fuel = 0.01 * (obj.SummerFuelCost * dist) * (1 + 0.01 * proc);
                    break;
                case fmObjectTypeEnum.OT_SpecTruck:
                    fuel = 0.01 * (obj.SummerFuelCost * dist) * (1 + 0.01 * proc);
                    break;
                case fmObjectTypeEnum.OT_Ship:
                    fuel = 0.01 * (obj.SummerFuelCost * dist) * (1 + 0.01 * proc);
                    break;
                default:
                    fuel = 0.01 * (obj.SummerFuelCost * dist) * (1 + 0.01 * proc);
                    break;
            }
            return fuel;
        }

        /// <summary>
        /// Derives consumption for one sensor. It collects a level or counter series from pakets,
        /// smooths it for some level sensors, then sums drops for level sensors or rises for the
        /// counter sensor. startFuel and stopFuel return the first and last values, limited to the
        /// day of date when splitOnDate is set. The graph, when asked for, is built separately by
        /// getGraphFuel from the same inputs.
        /// </summary>
        public double getFuel(fmObject obj, fmSensor sens, List<Terminal_Paket> pakets, DateTime date, int period, int range_max, int epsilon, bool splitOnDate, out double startFuel, out double stopFuel, fmCounterSensorClass counter2, out fmGraphInfoClass graph, bool needGraph)
        {
            double fuel = 0;
            startFuel = 0;
            stopFuel = 0;
            // The caller's needGraph is kept in graphWanted; the parameter itself is then cleared.
            bool graphWanted = needGraph;
            needGraph = false;
            graph = new fmGraphInfoClass();
            graph.distListPoint = new List<fmGraphPointClass>();
            graph.motoListPoint = new List<fmGraphPointClass>();
            // Empty pakets return 0 with empty point lists, and getGraphFuel is not called.
            if (pakets.Count == 0)
                return fuel;
            // Count of fuel sensors on obj, used only to decide whether analog readings are summed
            // across sensors.
            int fuelSensorCount = obj.hasFuelSensor();
            try
            {
                List<double> levels = new List<double>();
                List<double> list2 = new List<double>();
                List<double> counter2Values = new List<double>();
                List<DateTime> levelTimes = new List<DateTime>();
                List<Terminal_Paket> levelPakets = new List<Terminal_Paket>();
                Hashtable hashtable = new Hashtable();
                // Countdown of powered packets still to skip after the sensor regains power. It is
                // reset to sens.numPointAfterIgnition whenever a packet finds the sensor
                // unpowered. Example with 2: off, on, on, on records only the fourth packet.
                int numPointAfterIgnition = sens.numPointAfterIgnition;
                for (int i = 0; i < pakets.Count; i++)
                {
                    if (sens.SensorType == fmSensorTypeEnum.ST_Fuel)
                    {
                        if (pakets[i].IOData == null)
                            continue;
                        // The calibrated value is computed before the power check, but it is used
                        // only if the packet passes that check and the countdown.
                        double level = ((fmFuelSensor)sens).getCalibrValue(pakets[i].IOData.getAnalogInputValue(sens.SensorId));
                        if (fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i]))
                        {
                            if (numPointAfterIgnition == 0)
                            {
                                // With more than one fuel sensor and summAnalogFuel set, the level
                                // becomes the sum of every ST_Fuel sensor's calibrated reading for
                                // this packet, so the series follows the combined tanks.
                                if (fuelSensorCount > 1 && obj.summAnalogFuel)
                                {
                                    for (int j = 0; j < obj.Sensors.Count; j++)
                                    {
                                        if (obj.Sensors[j].SensorId != sens.SensorId && obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_Fuel)
                                        {
                                            level += ((fmFuelSensor)obj.Sensors[j]).getCalibrValue(pakets[i].IOData.getAnalogInputValue(obj.Sensors[j].SensorId));
                                        }
                                    }
                                }
                                levels.Add(level);
                                // levels, levelTimes and levelPakets are always appended together,
                                // so one index refers to the same packet in all three.
                                levelTimes.Add(pakets[i].Time);
                                levelPakets.Add(pakets[i]);
                                if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                {
                                    hashtable[pakets[i].Time] = pakets[i];
                                }
                            }
                            else numPointAfterIgnition--;
                        }
                        else numPointAfterIgnition = sens.numPointAfterIgnition;

                    }
                    if (sens.SensorType == fmSensorTypeEnum.ST_StrelaD232)
                    {
                        if (pakets[i].ExtendedData == null)
                            continue;
                        double dUTstrelaD = pakets[i].ExtendedData.getDUTstrelaD232();
                        // A value of -1 from getDUTstrelaD232 marks no reading; the packet is
                        // skipped before the power check, so the ignition countdown is not
                        // touched.
                        if (dUTstrelaD == -1)
                            continue;
                        double level = ((fmRS232Sensor)sens).getCalibrValue(dUTstrelaD);
                        if (fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i]))
                        {
                            if (numPointAfterIgnition == 0)
                            {
                                levels.Add(level);
                                levelTimes.Add(pakets[i].Time);
                                levelPakets.Add(pakets[i]);
                                if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                {
                                    hashtable[pakets[i].Time] = pakets[i];
                                }
                            }
                            else numPointAfterIgnition--;
                        }
                        else numPointAfterIgnition = sens.numPointAfterIgnition;
                    }
                    // Applies only when realSensorType is also ST_LLS; each LLS sensor reads its
                    // own lls_number channel.
                    if (sens.SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)sens).realSensorType == fmSensorTypeEnum.ST_LLS)
                    {
                        if (pakets[i].ExtendedData == null) continue;
                        if (fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i]))
                        {
                            if (numPointAfterIgnition == 0)
                            {
                                double dUTstrelaD = pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)sens).lls_number);
                                double level = -1;

                                // allReported turns false if this sensor has no reading (-1), or,
                                // when summLLS is set, if any other LLS sensor has none. Such a
                                // packet is dropped entirely rather than recorded with a partial
                                // sum.
                                bool allReported = true;

                                if (dUTstrelaD != -1) level = ((fmLLSSensor)sens).getCalibrValue(dUTstrelaD);
                                else allReported = false;

                                if (obj.summLLS)
                                {
                                    for (int j = 0; j < obj.Sensors.Count; j++)
                                    {
                                        if (obj.Sensors[j].SensorId != sens.SensorId && obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)obj.Sensors[j]).realSensorType == fmSensorTypeEnum.ST_LLS)
                                        {
                                            dUTstrelaD = pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)obj.Sensors[j]).lls_number);
                                            if (dUTstrelaD != -1) level += ((fmLLSSensor)obj.Sensors[j]).getCalibrValue(dUTstrelaD);
                                            else
                                            {
                                                allReported = false;
                                                break;
                                            }
                                        }
                                    }
                                }

                                // A packet dropped here has already passed the countdown, so the
                                // countdown stays at zero for the next packet.
                                if (!allReported) continue;

                                if (level == -1) continue;

                                levels.Add(level);
                                levelTimes.Add(pakets[i].Time);
                                levelPakets.Add(pakets[i]);
                                if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                {
                                    hashtable[pakets[i].Time] = pakets[i];
                                }
                            }
                            else numPointAfterIgnition--;
                        }
                        else numPointAfterIgnition = sens.numPointAfterIgnition;
                    }
                    // Counter readings get no ignition filtering. counter2Values is filled alongside levels
                    // so that the two lists stay index-aligned; it holds 0 when there is no
                    // counter2.
                    if (sens.SensorType == fmSensorTypeEnum.ST_Counter && pakets[i].ExtendedData != null)
                    {
                        // The value comes from the counter channel given by getCounterNum and is
                        // calibrated; one counter2 reading is stored for each main reading.
                        double level = ((fmCounterSensorClass)sens).getCalibrValue(pakets[i].ExtendedData.getCounter(sens.getCounterNum()));
                        levels.Add(level);
                        levelTimes.Add(pakets[i].Time);
                        levelPakets.Add(pakets[i]);
                        double counter2Value = 0;
                        if (counter2 != null)
                            counter2Value = counter2.getCalibrValue(pakets[i].ExtendedData.getCounter(counter2.getCounterNum()));
                        counter2Values.Add(counter2Value);
                        if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                        {
                            hashtable[pakets[i].Time] = pakets[i];
                        }
                    }
                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuel)
                    {
                        if (pakets[i].ExtendedData != null)
                        {
                            Extends_CAN cAN = pakets[i].ExtendedData.getCAN();
                            // Only positive FuelCounter values are used, so a zero reading counts
                            // as absent.
                            if (cAN != null && cAN.FuelCounter > 0)
                            {
                                double level = cAN.FuelCounter;
                                levels.Add(level);
                                levelTimes.Add(pakets[i].Time);
                                levelPakets.Add(pakets[i]);
                                if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                {
                                    hashtable[pakets[i].Time] = pakets[i];
                                }
                            }
                        }
                    }
                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                    {
                        if (pakets[i].ExtendedData != null)
                        {
                            Extends_CAN cAN = pakets[i].ExtendedData.getCAN();
                            if (cAN != null)
                            {
                                // CAN fuel is read with argument 1; a value of -1 or less is
                                // skipped.
                                double cANfuel = cAN.getCANfuel(1);
                                if (cANfuel > -1)
                                {
                                    double level = ((fmCANFuelTankSensor)sens).getCalibrValue(cANfuel);
                                    levels.Add(level);
                                    levelTimes.Add(pakets[i].Time);
                                    levelPakets.Add(pakets[i]);
                                    if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                    {
                                        hashtable[pakets[i].Time] = pakets[i];
                                    }
                                }
                            }
                        }
                    }
                }
                // -1000 marks that no start level has been taken yet; the checks below test
                // against -900. If no readings were collected, the return below leaves startFuel
                // at -1000 and stopFuel at 0.
                startFuel = -1000;
                stopFuel = 0;
                int startIndex = 0;
                List<double> list5_filtered;
                // When enabled, smoothing runs for ST_Fuel, ST_StrelaD232, ST_LLS and
                // ST_CANFuelTank. It first applies a speed-aware moving average bounded by
                // range_max and epsilon, then a plain moving average of that result over the same
                // window. ST_CANFuel and ST_Counter always use the raw series.
                if (sens.SensorType == fmSensorTypeEnum.ST_Fuel && ((fmFuelSensor)sens).UseAntiAliasing)
                {
                    fmAntiAliasingClass fmAntiAliasingClass = new fmAntiAliasingClass();
                    fmAntiAliasingClass.getSimpleMovingAverageValueWithSpeed(levels, levelTimes, out list5_filtered, sens.AliasWindow, range_max, epsilon, false);
                    fmAntiAliasingClass.getSimpleMovingAverageValue(list5_filtered, levelTimes, out list5_filtered, sens.AliasWindow, true);
                }
                else if (sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 && ((fmRS232Sensor)sens).UseAntiAliasing)
                {

                    fmAntiAliasingClass fmAntiAliasingClass = new fmAntiAliasingClass();
                    fmAntiAliasingClass.getSimpleMovingAverageValueWithSpeed(levels, levelTimes, out list5_filtered, sens.AliasWindow, range_max, epsilon, false);
                    fmAntiAliasingClass.getSimpleMovingAverageValue(list5_filtered, levelTimes, out list5_filtered, sens.AliasWindow, true);
                }
                else if (sens.SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)sens).UseAntiAliasing)
                {

                    fmAntiAliasingClass fmAntiAliasingClass = new fmAntiAliasingClass();
                    fmAntiAliasingClass.getSimpleMovingAverageValueWithSpeed(levels, levelTimes, out list5_filtered, sens.AliasWindow, range_max, epsilon, false);
                    fmAntiAliasingClass.getSimpleMovingAverageValue(list5_filtered, levelTimes, out list5_filtered, sens.AliasWindow, true);
                }
                else if (sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank && ((fmCANFuelTankSensor)sens).UseAntiAliasing)
                {

                    fmAntiAliasingClass fmAntiAliasingClass = new fmAntiAliasingClass();
                    fmAntiAliasingClass.getSimpleMovingAverageValueWithSpeed(levels, levelTimes, out list5_filtered, sens.AliasWindow, range_max, epsilon, false);
                    fmAntiAliasingClass.getSimpleMovingAverageValue(list5_filtered, levelTimes, out list5_filtered, sens.AliasWindow, true);
                }
                else list5_filtered = levels;

                fuel = 0;
                // With no readings it returns 0 before the graph step, so no graph is built even
                // when one was asked for.
                if (list5_filtered.Count == 0) return fuel;

                // For level sensors startFuel is the first smoothed value and stopFuel the last.
                // With splitOnDate only samples whose date equals date.Date count.
                if (sens.SensorType == fmSensorTypeEnum.ST_Fuel || sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 || sens.SensorType == fmSensorTypeEnum.ST_LLS || sens.SensorType == fmSensorTypeEnum.ST_CANFuel || sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                {
                    // levelTimes is indexed together with list5_filtered, so the smoothing must keep
                    // the list length unchanged.
                    for (int i = 0; i < list5_filtered.Count; i++)
                    {
                        if (splitOnDate)
                        {
                            if (levelTimes[i].Date == date.Date)
                            {
                                if (startFuel < -900)
                                {
                                    startFuel = list5_filtered[i];
                                    startIndex = i;
                                }
                                stopFuel = list5_filtered[i];
                            }
                        }
                        else
                        {
                            if (startFuel < -900)
                            {
                                startFuel = list5_filtered[i];
                                startIndex = i;
                            }
                            stopFuel = list5_filtered[i];
                        }
                    }
                }
                double nearestMinutes = double.PositiveInfinity;
                double nearestLevel = 0;
                // If no sample fell on the day (stopFuel still 0; a real last reading of 0 also
                // lands here), both values become the sample nearest in time to midnight at the
                // start of date, before or after it. Example: samples at 23:50 the day before and
                // 00:30 give the 23:50 one, 10 minutes away. For ST_Counter this is the only place
                // startFuel and stopFuel get a reading.
                if (splitOnDate && stopFuel == 0)
                {
                    for (int i = 0; i < list5_filtered.Count; i++)
                    {
                        double minutesFromMidnight = Math.Abs((levelTimes[i] - date.Date).TotalMinutes);
                        if (nearestMinutes > minutesFromMidnight)
                        {
                            nearestMinutes = minutesFromMidnight;
                            nearestLevel = list5_filtered[i];
                            startIndex = i;
                        }
                    }
                    startFuel = nearestLevel;
                    stopFuel = nearestLevel;
                }
                // Without splitOnDate the counter sensor reaches here with the marker still set,
                // so both values end as 0.
                if (startFuel < -900)
                    startFuel = stopFuel;
                CountDistanceClass countDistanceClass = new CountDistanceClass();
                double num7 = 0;
                if (sens.SensorType == fmSensorTypeEnum.ST_Fuel || sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 || sens.SensorType == fmSensorTypeEnum.ST_LLS || sens.SensorType == fmSensorTypeEnum.ST_CANFuel || sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                {
                    // Level-sensor consumption is the sum of every drop between consecutive
                    // samples; rises, such as refills, are ignored. Example: 50, 48, 60, 55 gives
                    // 2 + 5 = 7. For ST_CANFuel rises are added too, so any change counts: 2 + 12
                    // + 5 = 19.
                    for (int i = 0; i < list5_filtered.Count - 1; i++)
                    {
                        if (splitOnDate)
                        {
                            // With splitOnDate a pair counts only when both samples fall on the
                            // day of date, so a drop across midnight is left out.
                            if (levelTimes[i].Date == date.Date && levelTimes[i + 1].Date == date.Date)
                            {
                                double step = list5_filtered[i] - list5_filtered[i + 1];
                                if (step > 0)
                                    fuel += step;
                                if (sens.SensorType == fmSensorTypeEnum.ST_CANFuel)
                                {
                                    if (step < 0)
                                        fuel += Math.Abs(step);
                                }
                            }
                            else
                            {
                                num7 = 0;
                            }
                        }
                        else
                        {
                            double step = list5_filtered[i] - list5_filtered[i + 1];
                            if (step > 0)
                                fuel += step;
                            if (sens.SensorType == fmSensorTypeEnum.ST_CANFuel)
                            {
                                if (step < 0)
                                    fuel += Math.Abs(step);
                            }
                        }
                    }
                }
                else if (sens.SensorType == fmSensorTypeEnum.ST_Counter)
                {
                    double counterTotal = 0;
                    double counter2Total = 0;
                    // Counter consumption sums the increases between consecutive values. A
                    // decrease is subtracted only when the value two steps on is higher than the
                    // value before the dip, so a one-sample dip followed by recovery cancels out:
                    // 100, 90, 110 adds -10 then +20, a total of 10. With 100, 90, 95 the dip is
                    // ignored and only +5 counts. counter2Values is totalled the same way.
                    for (int i = 0; i < list5_filtered.Count - 1; i++)
                    {
                        if (splitOnDate)
                        {
                            DateTime day = new DateTime(levelTimes[i].Year, levelTimes[i].Month, levelTimes[i].Day);
                            DateTime nextDay = new DateTime(levelTimes[i + 1].Year, levelTimes[i + 1].Month, levelTimes[i + 1].Day);
                            // day has no time part and is compared with date as given, so a date
                            // that carries a time of day matches no pair and the totals stay 0.
                            if (day == date && nextDay == date)
                            {
                                double step = list5_filtered[i + 1] - list5_filtered[i];
                                if (step > 0)
                                    counterTotal += step;
                                else if (step < 0 && i + 2 < list5_filtered.Count)
                                {
                                    double afterNext = list5_filtered[i + 2];
                                    if (list5_filtered[i] < afterNext)
                                        counterTotal += step;
                                }

                                step = counter2Values[i + 1] - counter2Values[i];
                                if (step > 0)
                                    counter2Total += step;
                                else if (i + 2 < counter2Values.Count)
                                {
                                    double afterNext = counter2Values[i + 2];
                                    if (counter2Values[i] < afterNext)
                                        counter2Total += step;
                                }
                            }
                        }
                        else
                        {
                            double step = list5_filtered[i + 1] - list5_filtered[i];
                            if (step > 0)
                                counterTotal += step;
                            else if (i + 2 < list5_filtered.Count)
                            {
                                double afterNext = list5_filtered[i + 2];
                                if (list5_filtered[i] < afterNext)
                                    counterTotal += step;
                            }

                            step = counter2Values[i + 1] - counter2Values[i];
                            if (step > 0)
                                counter2Total += step;
                            else if (i + 2 < counter2Values.Count)
                            {
                                double afterNext = counter2Values[i + 2];
                                if (counter2Values[i] < afterNext)
                                    counter2Total += step;
                            }
                        }
                    }

                    // With useSub set, subCounter 1 gives the main total minus the counter2 total
                    // and 2 gives the reverse. A value of 0 or less uses the main counter alone.
                    // Other values leave fuel at 0.
                    if (((fmCounterSensorClass)sens).useSub)
                    {
                        if (((fmCounterSensorClass)sens).subCounter == 1)
                        {
                            fuel = counterTotal - counter2Total;
                        }

                        if (((fmCounterSensorClass)sens).subCounter == 2)
                        {
                            fuel = counter2Total - counterTotal;
                        }

                        if (((fmCounterSensorClass)sens).subCounter <= 0)
                        {
                            fuel = counterTotal;
                        }
                    }
                    else
                    {
                        fuel = counterTotal;
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception fuel is 0, while startFuel and stopFuel keep whatever was set
                // before the failure.
                fmServer.OnError(ex);
                fuel = 0;
            }
            // The graph lists are reset here, so when graphWanted is false the caller gets empty
            // point lists; otherwise getGraphFuel replaces graph entirely.
            graph.distListPoint = new List<fmGraphPointClass>();
            graph.normListPoint = new List<fmGraphPointClass>();
            graph.motoListPoint = new List<fmGraphPointClass>();
            if (graphWanted)
                getGraphFuel(obj, sens, pakets, date, period, range_max, epsilon, splitOnDate, counter2, out graph);
            return fuel;
        }

        /// <summary>
        /// Calls the wider getFuelNew and discards its minimum and maximum outputs. The local
        /// settings of startFuel, stopFuel and graph are overwritten by that call.
        /// </summary>
        public double getFuelNew(fmObject obj, fmSensor sens, List<Terminal_Paket> pakets, DateTime date, int period, int range_max, int epsilon, bool splitOnDate, out double startFuel, out double stopFuel, fmCounterSensorClass counter2, out fmGraphInfoClass graph, bool needGraph, Int64 userGroupID, ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            double fuel = 0;
            startFuel = 0;
            stopFuel = 0;
            graph = new fmGraphInfoClass();
            double minValue = 0, maxValue = 0;
            return getFuelNew(obj, sens, pakets, date, period, range_max, epsilon, splitOnDate, out startFuel, out stopFuel, counter2, out graph, needGraph, userGroupID, ref conn, out minValue, out maxValue);
        }

    }
}
