/*
 * Calculates how much fuel one sensor of a tracked object used, from terminal packets, and splits
 * that use into driving and parking. getFuelNew turns the packets into a series of calibrated
 * readings for the sensor's type. For level sensors it takes the first and last level, optionally
 * for one calendar day only, and adds the refuelings reported by getFuelings. For counter sensors
 * it sums the positive increments. getRunAndParkFuel gives each step between neighbouring readings
 * to a run or park total, based on GPS speed and engine state. getRunAndParkFuelNew and
 * getParkFuel instead cut the packet list into run/park or parking-interval segments, split them
 * at refueling windows found by pointIntoFuelings, and measure each segment with getFuelNew. The
 * class-level flag needStopReport lets a running report end getFuelNew early.
 */
using System;
using System.Collections.Generic;
using LanviNo;
using MySql.Data.MySqlClient;
using System.Collections;
using System.Windows.Forms;

namespace FM_Library
{
    /// <summary>
    /// Отчеты
    /// </summary>
    public partial class fmReportsClass
    {

        #region Датчик топлива

        /// <summary>
        /// Returns the fuel used over pakets for one sensor, never below zero except on a stop
        /// request. For level sensors it is start level minus stop level plus refueled volume; for
        /// counters it is the sum of positive increments. startFuel and stopFuel receive the levels
        /// used, zapr and slivs the refueled and drained volumes, and graph gets real points only
        /// when needGraph is true. An exception in the calculation makes the result 0.
        /// </summary>
        public double getFuelNew(fmObject obj, fmSensor sens, List<Terminal_Paket> pakets, DateTime date, int period, int range_max,
            int epsilon, bool splitOnDate, out double startFuel, out double stopFuel, fmCounterSensorClass counter2, out fmGraphInfoClass graph,
            bool needGraph, long userGroupID, ref MySqlConnection conn, out double zapr, out double slivs)
        {
            double k = 0;
            startFuel = 0;
            stopFuel = 0;
            zapr = 0;
            slivs = 0;
            // needRealGraph keeps the caller's request; the graph is built only at the end, from
            // the full packet list.
            bool needRealGraph = needGraph;
            needGraph = false;
            graph = new fmGraphInfoClass();
            graph.distListPoint = new List<fmGraphPointClass>();
            // With no packets every output stays zero and graph holds only an empty distance list.
            if (pakets.Count == 0) return k;
            int sensorId = obj.hasFuelSensor();
            // count and ii are kept only for the log line written when the calculation throws.
            int count = 0;
            int ii = -1;
            try
            {
                // fuelLevels, fuelTimes and gpsPakets grow together, one entry per accepted
                // reading, so one index means one packet in all three. countFuel1 gets entries
                // only for counter sensors.
                List<double> fuelLevels = new List<double>();
                List<double> countFuel1 = new List<double>();
                List<DateTime> fuelTimes = new List<DateTime>();
                List<Terminal_Paket> gpsPakets = new List<Terminal_Paket>();
                Hashtable registeredRenge = new Hashtable();

                // numSkip counts the readings still to discard. Starting it at
                // numPointAfterIgnition drops that many leading readings. Example: with 3, powered
                // packets p1..p5 keep only p4 and p5.
                int numSkip = sens.numPointAfterIgnition;

                for (int i = 0; i < pakets.Count; i++)
                {
                    // needStopReport can be set while a report runs. Breaking here makes the
                    // method return 0 right after the loop, before any calculation.
                    if (needStopReport)
                        break;

                    if (sens.SensorType == fmSensorTypeEnum.ST_Fuel)
                    {
                        if (pakets[i].IOData != null)
                        {
                            double fuelUnits = ((fmFuelSensor)sens).getCalibrValue(pakets[i].IOData.getAnalogInputValue(sens.SensorId));

                            ///проверим, не отключен ли датчик питания на этом датчике (isPowerOn == false), если отключен, то просто пропустим этот пакет
                            if ((!fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i])))
                            {
                                // A powered-off packet is dropped and resets the skip count, so
                                // the first numPointAfterIgnition readings after power returns are
                                // discarded as well.
                                numSkip = sens.numPointAfterIgnition;
                                continue;
                            }

                            if (numSkip > 0)
                            {
                                numSkip--;
                                continue;
                            }


                            // With summAnalogFuel, the calibrated readings of every other ST_Fuel
                            // sensor on the object in the same packet are added, giving one total.
                            // Only this sensor's power state and skip count decide whether the
                            // packet is used.
                            if (obj.summAnalogFuel)
                            {
                                for (int s = 0; s < obj.Sensors.Count; s++)
                                {
                                    if (obj.Sensors[s].SensorId != sens.SensorId && obj.Sensors[s].SensorType == fmSensorTypeEnum.ST_Fuel)
                                    {
                                        fuelUnits += ((fmFuelSensor)obj.Sensors[s]).getCalibrValue(pakets[i].IOData.getAnalogInputValue(obj.Sensors[s].SensorId));
                                    }
                                }
                            }
                            fuelLevels.Add(fuelUnits);
                            fuelTimes.Add(pakets[i].Time);
                            gpsPakets.Add(pakets[i]);

                            /// заполним хештаблицу диапазонами
                            if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                            {
                                registeredRenge[pakets[i].Time] = pakets[i];
                            }
                        }

                    }


                    if (sens.SensorType == fmSensorTypeEnum.ST_StrelaD232)
                    {
                        if (pakets[i].ExtendedData != null)
                        {
                            // getDUTstrelaD232 returns -1 when the packet has no reading. Such
                            // packets are dropped before the power check, so they neither reset
                            // nor use up the skip count.
                            double raw_digitization_fuel = pakets[i].ExtendedData.getDUTstrelaD232();
                            if (raw_digitization_fuel == -1) continue;
                            double fuelUnits = ((fmRS232Sensor)sens).getCalibrValue(raw_digitization_fuel);

                            ///проверим, не отключен ли датчик питания на этом датчике (isPowerOn == false), если отключен, то просто пропустим этот пакет
                            if ((!fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i])))
                            {
                                numSkip = sens.numPointAfterIgnition;
                                continue;
                            }

                            if (numSkip > 0)
                            {
                                numSkip--;
                                continue;
                            }

                            fuelLevels.Add(fuelUnits);
                            fuelTimes.Add(pakets[i].Time);
                            gpsPakets.Add(pakets[i]);

                            if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                            {
                                registeredRenge[pakets[i].Time] = pakets[i];
                            }
                        }
                    }

                    // Only LLS sensors whose realSensorType is also ST_LLS are read here. The
                    // power check and skip count come before the reading, so a packet with no
                    // reading still uses up a skip slot.
                    if (sens.SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)sens).realSensorType == fmSensorTypeEnum.ST_LLS)
                    {
                        if (pakets[i].ExtendedData != null)
                        {


                            ///проверим, не отключен ли датчик питания на этом датчике (isPowerOn == false), если отключен, то просто пропустим этот пакет
                            if ((!fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i])))
                            {
                                numSkip = sens.numPointAfterIgnition;
                                continue;
                            }

                            if (numSkip > 0)
                            {
                                numSkip--;
                                continue;
                            }

                            double raw_digitization_fuel = pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)sens).lls_number);
                            double fuelUnits = -1;
                            // iserror stays true while usable readings exist. It is set false when
                            // this sensor, or any summed sensor, returns -1, and that drops the
                            // whole packet.
                            bool iserror = true;
                            if (raw_digitization_fuel != -1)
                                fuelUnits = ((fmLLSSensor)sens).getCalibrValue(raw_digitization_fuel);
                            else
                                iserror = false;
                            // With summLLS, the readings of every other true-LLS sensor at its own
                            // lls_number are added. The first one with no reading stops the sum
                            // and marks the packet as unusable.
                            if (obj.summLLS)
                            {
                                for (int s = 0; s < obj.Sensors.Count; s++)
                                {
                                    if (obj.Sensors[s].SensorId != sens.SensorId && obj.Sensors[s].SensorType == fmSensorTypeEnum.ST_LLS
                                         && ((fmLLSSensor)obj.Sensors[s]).realSensorType == fmSensorTypeEnum.ST_LLS)
                                    {
                                        raw_digitization_fuel = pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)obj.Sensors[s]).lls_number);
                                        if (raw_digitization_fuel == -1)
                                        {
                                            iserror = false;
                                            break;
                                        }
                                        fuelUnits += ((fmLLSSensor)obj.Sensors[s]).getCalibrValue(raw_digitization_fuel);
                                    }
                                }
                            }
                            if (!iserror)
                                continue;

                            // A total of exactly -1 is also treated as no reading.
                            if (fuelUnits == -1)
                                continue;
                            fuelLevels.Add(fuelUnits);
                            fuelTimes.Add(pakets[i].Time);
                            gpsPakets.Add(pakets[i]);

                            if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                            {
                                registeredRenge[pakets[i].Time] = pakets[i];
                            }
                        }
                    }


                    // Counter sensors have no power check and no skip count: every packet with
                    // extended data gives a calibrated cumulative value.
                    if (sens.SensorType == fmSensorTypeEnum.ST_Counter && pakets[i].ExtendedData != null)
                    {
                        double fuelCounter = ((fmCounterSensorClass)sens).getCalibrValue(pakets[i].ExtendedData.getCounter(sens.getCounterNum()));

                        fuelLevels.Add(fuelCounter);
                        fuelTimes.Add(pakets[i].Time);
                        gpsPakets.Add(pakets[i]);

                        if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                        {
                            registeredRenge[pakets[i].Time] = pakets[i];
                        }

                        // A second-counter value, 0 when counter2 is null, is added for every
                        // counter reading. This keeps countFuel1 aligned by index with fuelLevels
                        // for the subtraction modes below.
                        double fuelCounter2 = 0;
                        if(counter2 != null)
                            fuelCounter2 = counter2.getCalibrValue(pakets[i].ExtendedData.getCounter(counter2.getCounterNum()));
                        countFuel1.Add(fuelCounter2);
                    }

                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuel)
                    {

                        if (pakets[i].ExtendedData != null)
                        {
                            Extends_CAN can = pakets[i].ExtendedData.getCAN();
                            // Only a positive CAN fuel counter is accepted, and it is used without
                            // calibration.
                            if (can != null && can.FuelCounter > 0)
                            {
                                double fuelCounter = can.FuelCounter;
                                fuelLevels.Add(fuelCounter);
                                fuelTimes.Add(pakets[i].Time);
                                gpsPakets.Add(pakets[i]);

                                if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                {
                                    registeredRenge[pakets[i].Time] = pakets[i];
                                }
                            }

                        }
                    }

                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                    {
                        if (pakets[i].ExtendedData != null)
                        {
                            Extends_CAN can = pakets[i].ExtendedData.getCAN();
                            if (can != null)
                            {
                                double fuelTank = can.getCANfuel(1);
                                // The CAN tank value is calibrated only when it is above -1;
                                // otherwise the packet is skipped.
                                if (fuelTank > -1)
                                {
                                    double fuelCounter = ((fmCANFuelTankSensor)sens).getCalibrValue(fuelTank);


                                    fuelLevels.Add(fuelCounter);
                                    fuelTimes.Add(pakets[i].Time);
                                    gpsPakets.Add(pakets[i]);

                                    if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                    {
                                        registeredRenge[pakets[i].Time] = pakets[i];
                                    }

                                }

                            }

                        }
                    }
                }

                // When no reading was accepted, every output stays zero.
                if (fuelLevels.Count == 0) return k;
                // The value -1000 marks startFuel as not yet set; the tests below use < -900 for
                // that.
                startFuel = -1000;
                stopFuel = 0;
                int sI = 0;

                // This is reached after the stop flag broke the collection loop.
                if (needStopReport) return k;

                /// антиалиасинг
                try
                {
                    // Smoothing replaces fuelLevels with a moving average over AliasWindow, using
                    // fuelTimes; only the branch for the sensor's own type matches. Any exception
                    // thrown while smoothing is caught and ignored, and the calculation goes on.
                    if (sens.SensorType == fmSensorTypeEnum.ST_Fuel && ((fmFuelSensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass antialias = new fmAntiAliasingClass();
                        antialias.getSimpleMovingAverageValue(fuelLevels, fuelTimes, out fuelLevels, sens.AliasWindow, true);
                    }

                    if (sens.SensorType == fmSensorTypeEnum.ST_TankFuel && ((fmTankFuelSensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass antialias = new fmAntiAliasingClass();
                        antialias.getSimpleMovingAverageValue(fuelLevels, fuelTimes, out fuelLevels, sens.AliasWindow, true);
                    }

                    if (sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 && ((fmRS232Sensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass antialias = new fmAntiAliasingClass();
                        antialias.getSimpleMovingAverageValue(fuelLevels, fuelTimes, out fuelLevels, sens.AliasWindow, true);
                    }

                    if (sens.SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass antialias = new fmAntiAliasingClass();
                        antialias.getSimpleMovingAverageValue(fuelLevels, fuelTimes, out fuelLevels, sens.AliasWindow, true);
                    }

                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank && ((fmCANFuelTankSensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass antialias = new fmAntiAliasingClass();
                        antialias.getSimpleMovingAverageValue(fuelLevels, fuelTimes, out fuelLevels, sens.AliasWindow, true);
                    }
                }
                catch { }

                // For level sensors, startFuel takes the first level and stopFuel the last; with
                // splitOnDate only readings dated date.Date count. Example: 100 on the day before,
                // then 95 and 70 on date, gives start 95 and stop 70.
                if (sens.SensorType == fmSensorTypeEnum.ST_Fuel || sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 || sens.SensorType == fmSensorTypeEnum.ST_LLS || sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                {
                    for (int i = 0; i < fuelLevels.Count; i++)
                    {
                        if (splitOnDate)
                        {
                            if (fuelTimes[i].Date == date.Date)
                            {
                                if (startFuel < -900)
                                {
                                    startFuel = fuelLevels[i];
                                    sI = i;
                                }
                                stopFuel = fuelLevels[i];
                            }
                        }
                        else
                        {
                            if (startFuel < -900)
                            {
                                startFuel = fuelLevels[i];
                                sI = i;
                            }
                            stopFuel = fuelLevels[i];
                        }
                    }

                }

                // If no reading fell on the day, startFuel takes stopFuel, which is still 0.
                // Counter and CAN counter sensors always reach this point with both values at 0.
                if (startFuel < -900) startFuel = stopFuel;
                double nearestMinutes = double.PositiveInfinity;
                double nearestLevel = 0;

                // When splitting and stopFuel is 0, both ends are set to the level read closest in
                // time to midnight at the start of date, before or after it. This also runs when
                // the day's last level really is 0.
                if (splitOnDate && stopFuel == 0)
                {
                    for (int i = 0; i < fuelLevels.Count; i++)
                    {
                        double tmp = Math.Abs((fuelTimes[i] - date.Date).TotalMinutes);
                        if (nearestMinutes > tmp)
                        {
                            nearestMinutes = tmp;
                            nearestLevel = fuelLevels[i];
                            sI = i;
                        }
                    }

                    startFuel = nearestLevel;
                    stopFuel = nearestLevel;
                }

                ///На всякий случай обнуляем, а то чудеса какие-то в этой процедуре творятся, вплоть до -60000 л топлива....
                if (startFuel < 0) startFuel = 0;

                // fuels refers to the same list object as fuelLevels, not a copy.
                List<double> fuels = fuelLevels;

                k = 0;

                if (fuels.Count == 0) return k;

                // getFuelings looks for refuelings and drains over the full, unfiltered pakets,
                // using period, range_max and epsilon. Each event's Value is positive for a
                // refueling and negative for a drain.
                fmFuelingDayReportClass fuelReport = getFuelings(obj, sens, pakets, period, range_max, epsilon, ref conn, false, userGroupID);
                // Positive values add to zapr; negative values add their size to slivs. With
                // splitOnDate, only events whose Time falls on date.Date count. Example: events
                // +40, -15 and +10 give zapr 50 and slivs 15.
                for (int i = 0; i < fuelReport.Fuelings.Count; i++)
                {
                    if (splitOnDate)
                    {
                        if (date.Date == fuelReport.Fuelings[i].Time.Date)
                        {
                            if (fuelReport.Fuelings[i].Value > 0)
                                zapr += fuelReport.Fuelings[i].Value;
                            else
                                slivs += fuelReport.Fuelings[i].Value * (-1);
                        }
                    }
                    else
                    {
                        if (fuelReport.Fuelings[i].Value > 0)
                        {
                            zapr += fuelReport.Fuelings[i].Value;
                        }
                        else
                            slivs += fuelReport.Fuelings[i].Value * (-1);
                    }
                }

                //при split недели или месяца
                if (startFuel < 0) startFuel = 0;


                CountDistanceClass distCalc = new CountDistanceClass();

                if (sens.SensorType == fmSensorTypeEnum.ST_Fuel || sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 || sens.SensorType == fmSensorTypeEnum.ST_LLS || sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                {
                    // Consumption is the drop in level plus what was refueled in between. Example:
                    // start 120, stop 80 and zapr 50 give 90. slivs goes out through its own
                    // parameter and does not enter k.
                    k = startFuel - stopFuel + zapr;
                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuel) k = stopFuel - startFuel;
                }
                else if (sens.SensorType == fmSensorTypeEnum.ST_Counter || sens.SensorType == fmSensorTypeEnum.ST_CANFuel)
                {
                    // For counters, k is the sum of positive steps between neighbouring readings,
                    // so a decrease such as a counter reset adds nothing. Example: 100, 105, 3, 8
                    // gives 5 + 5 = 10.
                    double kilometers = 0;
                    double kilometers2 = 0;

                    count = fuels.Count;
                    for (int i = 0; i < fuels.Count - 1; i++)
                    {
                        ii = i;
                        if (splitOnDate)
                        {
                            // With splitOnDate, a step counts only when the midnight dates of both
                            // readings equal date, so a step across midnight is left out.
                            DateTime curDate = new DateTime(fuelTimes[i].Year, fuelTimes[i].Month, fuelTimes[i].Day);
                            DateTime nextDate = new DateTime(fuelTimes[i + 1].Year, fuelTimes[i + 1].Month, fuelTimes[i + 1].Day);

                            if (curDate == date && nextDate == date)
                            {
                                double dif = fuels[i + 1] - fuels[i];
                                if (dif > 0) kilometers += dif;

                                // kilometers2 sums the second counter the same way, using the
                                // matching index in countFuel1.
                                if (sens.SensorType == fmSensorTypeEnum.ST_Counter)
                                {
                                    double dif2 = countFuel1[i + 1] - countFuel1[i];
                                    if (dif2 > 0) kilometers2 += dif2;
                                }
                            }
                        }
                        else
                        {
                            double dif = fuels[i + 1] - fuels[i];
                            if (dif > 0) kilometers += dif;

                            if (sens.SensorType == fmSensorTypeEnum.ST_Counter)
                            {
                                double dif2 = countFuel1[i + 1] - countFuel1[i];
                                if (dif2 > 0) kilometers2 += dif2;
                            }
                        }
                    }


                    if (sens.SensorType == fmSensorTypeEnum.ST_Counter)
                    {
                        // With useSub, subCounter 1 gives main minus second, 2 gives second minus
                        // main, and 0 or less gives the main counter alone. Any other value leaves
                        // k at 0.
                        if (((fmCounterSensorClass)sens).useSub)
                        {
                            if (((fmCounterSensorClass)sens).subCounter == 1)
                            {
                                k = kilometers - kilometers2;
                            }
                            if (((fmCounterSensorClass)sens).subCounter == 2)
                            {
                                k = kilometers2 - kilometers;
                            }

                            if (((fmCounterSensorClass)sens).subCounter <= 0)
                            {
                                k = kilometers;
                            }
                        }
                        else
                        {
                            k = kilometers;
                        }
                    }
                    else
                        k = kilometers;
                }
            }
            catch (Exception e)
            {
                // Logs the sensor type, the series size and the index of the failing step, reports
                // the error, and forces the result to 0.
                fmServer.AddToLog(string.Format("type:{0}, count: {1}, i: {2}", sens.SensorType, count, ii));
                fmServer.OnError(e);
                k = 0;

            }

            /// добавляем получение графика
            graph.distListPoint = new List<fmGraphPointClass>();
            graph.normListPoint = new List<fmGraphPointClass>();
            graph.motoListPoint = new List<fmGraphPointClass>();

            // A stop request returns here, before the graph is built and before k is clamped.
            if (needStopReport)
                return k;
            // getGraphFuel builds the graph from the full packet list, separately from the
            // readings filtered above.
            if (needRealGraph)
                getGraphFuel(obj, sens, pakets, date, period, range_max, epsilon, splitOnDate, counter2, out graph);

            // A negative result is reported as 0. Example: start 80, stop 100 and no refueling
            // found give -20, which becomes 0.
            if (k < 0) k = 0;
            return k;
        }

        #endregion

        /// <summary>
        /// Splits level-sensor consumption into runFuel and parkFuel by comparing each reading with
        /// the next. Only readings from powered sensors with valid GPS are used, and only steps
        /// taken while the engine runs count. Both outputs start at 0 and keep whatever was already
        /// summed if an exception stops the loop.
        /// </summary>
        public void getRunAndParkFuel(fmObject obj, fmSensor sens, List<Terminal_Paket> pakets, DateTime date, int period, int range_max,
           int epsilon, bool splitOnDate, out double runFuel, out double parkFuel)
        {
            runFuel = 0;
            parkFuel = 0;
            if (pakets.Count == 0) return;

            try
            {
                List<double> fuelLevels = new List<double>();
                List<double> countFuel = new List<double>();
                List<DateTime> fuelTimes = new List<DateTime>();
                List<Terminal_Paket> gpsPakets = new List<Terminal_Paket>();

                // Unlike getFuelNew, a powered-off packet is simply dropped: no readings are
                // discarded after power returns, and no other sensors are summed in.
                for (int i = 0; i < pakets.Count; i++)
                {
                    if (sens.SensorType == fmSensorTypeEnum.ST_Fuel)
                    {
                        if (pakets[i].IOData != null)
                        {
                            double fuelUnits = ((fmFuelSensor)sens).getCalibrValue(pakets[i].IOData.getAnalogInputValue(sens.SensorId));

                            if ((fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i])))
                            {

                                fuelLevels.Add(fuelUnits);
                                fuelTimes.Add(pakets[i].Time);
                                gpsPakets.Add(pakets[i]);
                            }
                        }
                    }


                    if (sens.SensorType == fmSensorTypeEnum.ST_StrelaD232)
                    {
                        if (pakets[i].ExtendedData != null)
                        {
                            double raw_digitization_fuel = pakets[i].ExtendedData.getDUTstrelaD232();
                            // A reading of -1 means the packet has no value and is skipped.
                            if (raw_digitization_fuel == -1) continue;
                            double fuelUnits = ((fmRS232Sensor)sens).getCalibrValue(raw_digitization_fuel);

                            if ((fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i])))
                            {
                                fuelLevels.Add(fuelUnits);
                                fuelTimes.Add(pakets[i].Time);
                                gpsPakets.Add(pakets[i]);
                            }
                        }                        
                    }

                    if (sens.SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)sens).realSensorType == fmSensorTypeEnum.ST_LLS)
                    {
                        if (pakets[i].ExtendedData != null)
                        {
                            double raw_digitization_fuel = pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)sens).lls_number);
                            if (raw_digitization_fuel == -1) continue;
                            double fuelUnits = ((fmLLSSensor)sens).getCalibrValue(raw_digitization_fuel);

                            if ((fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i])))
                            {
                                fuelLevels.Add(fuelUnits);
                                fuelTimes.Add(pakets[i].Time);
                                gpsPakets.Add(pakets[i]);
                            }
                        }
                    }

                    // The CAN fuel counter is accepted only when positive and is used without
                    // calibration.
                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuel)
                    {

                        if (pakets[i].ExtendedData != null)
                        {
                            Extends_CAN can = pakets[i].ExtendedData.getCAN();
                            if (can != null && can.FuelCounter > 0)
                            {
                                double fuelCounter = can.FuelCounter;
                                fuelLevels.Add(fuelCounter);
                                fuelTimes.Add(pakets[i].Time);
                                gpsPakets.Add(pakets[i]);
                            }
                        }

                    }

                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                    {
                        if (pakets[i].ExtendedData != null)
                        {
                            Extends_CAN can = pakets[i].ExtendedData.getCAN();
                            if (can != null)
                            {
                                double fuelTank = can.getCANfuel(1);
                                if (fuelTank > -1)
                                {
                                    double fuelCounter = ((fmCANFuelTankSensor)sens).getCalibrValue(fuelTank);
                                    fuelLevels.Add(fuelCounter);
                                    fuelTimes.Add(pakets[i].Time);
                                    gpsPakets.Add(pakets[i]);
                                }

                            }

                        }
                    }

                }



                /// антиалиасинг
                if (sens.SensorType == fmSensorTypeEnum.ST_Fuel && ((fmFuelSensor)sens).UseAntiAliasing)
                {
                    // With anti-aliasing, the levels pass first through
                    // getSimpleMovingAverageValueWithSpeed, which is given range_max and epsilon,
                    // and then through getSimpleMovingAverageValue, both over AliasWindow. The
                    // else-if chain smooths only the sensor's own type.
                    fmAntiAliasingClass antialias = new fmAntiAliasingClass();
                    antialias.getSimpleMovingAverageValueWithSpeed(fuelLevels, fuelTimes, out countFuel, sens.AliasWindow, range_max, epsilon, false);
                    antialias.getSimpleMovingAverageValue(countFuel, fuelTimes, out countFuel, sens.AliasWindow, true);
                }
                else
                    if (sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 && ((fmRS232Sensor)sens).UseAntiAliasing)
                {
                    fmAntiAliasingClass antialias = new fmAntiAliasingClass();
                    antialias.getSimpleMovingAverageValueWithSpeed(fuelLevels, fuelTimes, out countFuel, sens.AliasWindow, range_max, epsilon, false);
                    antialias.getSimpleMovingAverageValue(countFuel, fuelTimes, out countFuel, sens.AliasWindow, true);
                }
                else
                        if (sens.SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)sens).UseAntiAliasing)
                {
                    fmAntiAliasingClass antialias = new fmAntiAliasingClass();
                    antialias.getSimpleMovingAverageValueWithSpeed(fuelLevels, fuelTimes, out countFuel, sens.AliasWindow, range_max, epsilon, false);
                    antialias.getSimpleMovingAverageValue(countFuel, fuelTimes, out countFuel, sens.AliasWindow, true);
                }
                else
                            if (sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank && ((fmCANFuelTankSensor)sens).UseAntiAliasing)
                {
                    fmAntiAliasingClass antialias = new fmAntiAliasingClass();
                    antialias.getSimpleMovingAverageValueWithSpeed(fuelLevels, fuelTimes, out countFuel, sens.AliasWindow, range_max, epsilon, false);
                    antialias.getSimpleMovingAverageValue(countFuel, fuelTimes, out countFuel, sens.AliasWindow, true);
                }
                else
                {
                    // Without smoothing, countFuel is the same list object as fuelLevels.
                    countFuel = fuelLevels;
                }
                // When nothing was collected, both totals stay 0.
                if (countFuel.Count == 0) return;

                List<double> countFuel1 = new List<double>();
                List<DateTime> fuelTimes1 = new List<DateTime>();
                List<Terminal_Paket> gpsPakets1 = new List<Terminal_Paket>();
                // Only packets with valid GPS are kept, together with their level and time,
                // because run or park is decided from GPS speed. countFuel is read by position in
                // gpsPakets, so smoothing must return exactly one value per reading.
                for (int i = 0; i < gpsPakets.Count; i++)
                {
                    if (gpsPakets[i].GPSData != null && gpsPakets[i].GPSData.State == GPSstate.GPS_valid)
                    {
                        countFuel1.Add(countFuel[i]);
                        gpsPakets1.Add(gpsPakets[i]);
                        fuelTimes1.Add(fuelTimes[i]);
                    }
                }

                countFuel = countFuel1;
                fuelTimes = fuelTimes1;
                gpsPakets = gpsPakets1;

                CountDistanceClass distCalc = new CountDistanceClass();

                
                // Every sensor type collected above takes part. Each step between neighbouring
                // readings is given to the state at the first of the two readings.
                if (sens.SensorType == fmSensorTypeEnum.ST_Fuel || sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 || sens.SensorType == fmSensorTypeEnum.ST_LLS || sens.SensorType == fmSensorTypeEnum.ST_CANFuel || sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                {
                    for (int i = 0; i < countFuel.Count - 1; i++)
                    {
                        if (splitOnDate)
                        {
                            // With splitOnDate, a step counts only when both readings fall on
                            // date.Date.
                            if (fuelTimes[i].Date == date.Date && fuelTimes[i + 1].Date == date.Date)
                            {
                                {                                    
                                    // A level drop counts as consumption and a rise is ignored.
                                    // For the CAN fuel counter the value grows, so the rise is
                                    // counted through Math.Abs. A drop in that counter is ignored.
                                    double dif = countFuel[i] - countFuel[i + 1];
                                    double dif0 = 0;
                                    if (dif > 0 && sens.SensorType != fmSensorTypeEnum.ST_CANFuel) dif0 = dif;
                                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuel && dif < 0)
                                        dif0 = Math.Abs(dif);
                                    // A step counts only if isMotorOn reports the engine on at its
                                    // first reading; otherwise it is dropped from both totals.
                                    if (obj.isMotorOn(gpsPakets[i]))
                                    {
                                        // A point counts as parking when its speed is at most
                                        // correctSpeed and, if three or more readings follow, the
                                        // next three are too. The last three points use only their
                                        // own speed. Example: correctSpeed 3 and speeds 0, 0, 5,
                                        // 0, 0 make point 0 a run point, because point 2 moves.
                                        bool isPark = (gpsPakets[i].GPSData.Speed <= obj.correctSpeed);
                                        if (isPark && i < gpsPakets.Count - 3)
                                        {
                                            if (gpsPakets[i + 1].GPSData.Speed <= obj.correctSpeed
                                                                        && gpsPakets[i + 2].GPSData.Speed <= obj.correctSpeed &&
                                                                        gpsPakets[i + 3].GPSData.Speed <= obj.correctSpeed)
                                                isPark = true;
                                            else
                                                isPark = false;

                                        }

                                        if (isPark)
                                        {
                                            parkFuel += dif0;
                                        }
                                        else
                                        {
                                            runFuel += dif0;
                                        }
                                    }


                                }

                            }
                        }
                        else
                        {
                            {
                                // This applies the same step rule and parking test as above, over
                                // all readings without a date filter.
                                double dif = countFuel[i] - countFuel[i + 1];                                
                                double dif0 = 0;
                                if (dif > 0 && sens.SensorType != fmSensorTypeEnum.ST_CANFuel) dif0 = dif;
                                if (sens.SensorType == fmSensorTypeEnum.ST_CANFuel && dif < 0)
                                    dif0 = Math.Abs(dif);
                                if (obj.isMotorOn(gpsPakets[i]))
                                {
                                    bool isPark = (gpsPakets[i].GPSData.Speed <= obj.correctSpeed);
                                    if (isPark && i < gpsPakets.Count - 3)
                                    {
                                        if (gpsPakets[i + 1].GPSData.Speed <= obj.correctSpeed
                                                                    && gpsPakets[i + 2].GPSData.Speed <= obj.correctSpeed &&
                                                                    gpsPakets[i + 3].GPSData.Speed <= obj.correctSpeed)
                                            isPark = true;
                                        else
                                            isPark = false;

                                    }

                                    if (isPark)
                                    {
                                        parkFuel += dif0;
                                    }
                                    else
                                    {
                                        runFuel += dif0;
                                    }

                                }


                            }


                        }
                    }


                    
                }                
            }
            catch (Exception e)
            {
                // The error is reported, and totals already summed are returned.
                fmServer.OnError(e);

            }

        }

        /// <summary>
        /// Tells whether pointTime lies inside any fueling interval, counting both ends; an empty
        /// list gives false.
        /// </summary>
        private bool pointIntoFuelings(DateTime pointTime, List<fmFuelingInfoClass> flngs)
        {
            bool into = false;
            for (int f = 0; f < flngs.Count; f++)
            {
                if (pointTime >= flngs[f].StartTime && pointTime <= flngs[f].StopTime)
                {
                    into = true;
                    break;
                }
            }
            return into;
        }

        /// <summary>
        /// Splits consumption into run and park by cutting the packets into stretches of one state
        /// and measuring each with getFuelNew, so a segment's figure includes refuelings detected
        /// inside it. Only the ST_Fuel, ST_StrelaD232, ST_LLS and ST_CANFuelTank types are handled;
        /// any other type gives 0 for both.
        /// </summary>
        public void getRunAndParkFuelNew(fmObject obj, fmSensor sens, List<Terminal_Paket> pakets, out double runFuel, out double parkFuel, 
            ref MySqlConnection conn, List<fmFuelingInfoClass> fuelings)
        {
            runFuel = 0;
            parkFuel = 0;
            if (pakets.Count == 0) return;

            try
            {
                List<Terminal_Paket> pakets1 = new List<Terminal_Paket>();
                // Only packets with valid GPS and IO data take part, for every handled sensor
                // type, because the state comes from GPS speed.
                for (int i = 0; i < pakets.Count; i++)
                {
                    if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid && pakets[i].IOData != null)
                    {
                        pakets1.Add(pakets[i]);
                    }
                }
                pakets = pakets1;

                List <Terminal_Paket> segment = new List<Terminal_Paket>();
                // isPrevPark holds the state of the previous packet. It starts false and decides
                // which total a closed segment goes to.
                bool isPrevPark = false;
                
                if (sens.SensorType == fmSensorTypeEnum.ST_Fuel || sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 || 
                    sens.SensorType == fmSensorTypeEnum.ST_LLS || 
                    sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                {                    
                    for (int i = 0; i < pakets.Count - 1; i++)
                    {
                        // When newSegment is set, the current segment closes after this packet. A
                        // packet inside a refueling window closes the segment without joining it.
                        // After the flush it becomes the first packet of the next segment, with
                        // its state taken from its own speed.
                        bool newSegment = false;
                        bool isPark = (pakets[i].GPSData.Speed <= obj.correctSpeed);
                        //если внутри заправки, то не участвует в расчете пробега 15.05.2018 0-45
                        if (pointIntoFuelings(pakets[i].Time, fuelings))
                            newSegment = true;
                        else
                        {
                            // This uses the same parking test as getRunAndParkFuel, with a
                            // three-packet look-ahead, but without the engine check.
                            if (isPark && i < pakets.Count - 3)
                            {
                                if (pakets[i + 1].GPSData.Speed <= obj.correctSpeed
                                                            && pakets[i + 2].GPSData.Speed <= obj.correctSpeed &&
                                                            pakets[i + 3].GPSData.Speed <= obj.correctSpeed)
                                    isPark = true;
                                else
                                    isPark = false;
                            }                            
                            // The packet joins the segment before the state test, so a segment
                            // closed on a state change ends at the first packet of the new state.
                            // That packet also opens the next segment, and this shared point keeps
                            // the level change between neighbouring segments from being lost.
                            segment.Add(pakets[i]);
                            // A switch between park and run closes the segment. At the first
                            // packet, a switch from the starting false value can only close a
                            // one-packet segment, which is not measured.
                            if (isPark)
                            {
                                if(!isPrevPark)
                                    ///есть горизонт, чтобы не произошло ложных срабатываний
                                    newSegment = true;
                            }
                            else
                            {
                                if (isPrevPark)
                                    ///есть горизонт, чтобы не произошло ложных срабатываний
                                    newSegment = true;
                            }
                        }
                        // At the second-to-last packet, the segment is always closed.
                        if(i == pakets.Count - 2)
                            newSegment = true;

                        if (newSegment)
                        {
                            // Each segment of two or more packets goes through getFuelNew without
                            // date splitting, counter2 or a graph, so the date argument has no
                            // effect. Period 50, range_max 200 and epsilon 5 go to its refueling
                            // detection, and getFuelNew again drops the first
                            // numPointAfterIgnition readings of each segment.
                            if (segment.Count > 1)
                            {
                                double startFuel0 = 0;
                                double stopFuel0 = 0;
                                fmGraphInfoClass graph0 = new fmGraphInfoClass();
                                double fuel0 = getFuelNew(obj, sens, segment, DateTime.Now, 50, 200, 5, false,
                                out startFuel0, out stopFuel0, null, out graph0, false, 0, ref conn);
                                
                                // The segment is charged to the state of the packets before the
                                // closing one. Example: run, run, park closes [p0, p1, p2] as run
                                // and starts [p2].
                                if (isPrevPark)
                                    parkFuel += fuel0;
                                else
                                    runFuel += fuel0;
                            }
                            segment.Clear();
                            segment.Add(pakets[i]);
                        }
                        isPrevPark = isPark;
                    }
                    if (segment.Count > 1)
                    {
                        double startFuel0 = 0;
                        double stopFuel0 = 0;
                        fmGraphInfoClass graph0 = new fmGraphInfoClass();
                        double fuel0 = getFuelNew(obj, sens, segment, DateTime.Now, 50, 200, 5, false,
                        out startFuel0, out stopFuel0, null, out graph0, false, 0, ref conn);
                        
                        if (isPrevPark)
                            parkFuel += fuel0;
                        else
                            runFuel += fuel0;
                    }

                    // Logs both totals after each run over a handled sensor type.
                    fmServer.AddToLog(string.Format("park_fuel={0}, run_fuel={1}", parkFuel, runFuel));
                    
                }
            }
            catch (Exception e)
            {
                // The error is reported, and totals already summed are returned.
                fmServer.OnError(e);

            }

        }
        /// <summary>
        /// Sums the fuel used while parked. Parking intervals are found over the whole packet span,
        /// and the packets inside each interval are cut into segments. Each segment is measured by
        /// getFuelNew and added to parkFuel, and packets inside refueling windows split the
        /// segments.
        /// </summary>
        public void getParkFuel(fmObject obj, fmSensor sens, List<Terminal_Paket> pakets, out double parkFuel,
            ref MySqlConnection conn, List<fmFuelingInfoClass> fuelings)
        {
            parkFuel = 0;
            if (pakets.Count == 0) return;

            try
            {
                fmParkingClass parking = new fmParkingClass();
                fmAlarmFilterClass alarm = new fmAlarmFilterClass();
                FM_Address a = new FM_Address();
                // getParking gets correctSpeed and the times of the first and last packet, and
                // fills parking.Parking with intervals that have a StartTime and StopTime. This
                // treats pakets as time-ordered.
                alarm.getParking(obj, pakets, obj.correctSpeed, out parking, ref conn, false, ref a, pakets[0].Time, pakets[pakets.Count - 1].Time, 0);

                List <Terminal_Paket> segment = new List<Terminal_Paket>();
                for (int i = 0; i < parking.Parking.Count; i++)
                {
                    // Each parking interval scans the packet list from the start and skips packets
                    // before its StartTime, so the work grows with parkings times packets.
                    for (int j = 0; j < pakets.Count; j++)
                    {
                        bool newSegment = false;
                        bool isStop = false;
                        if (pakets[j].Time < parking.Parking[i].StartTime)
                            continue;
                        // The first packet after StopTime closes the segment and ends the scan for
                        // this parking; that packet is not added.
                        if (pakets[j].Time > parking.Parking[i].StopTime)
                        {
                            newSegment = true;
                            isStop = true;
                        }
     
                        //если внутри заправки, то не участвует в расчете пробега 15.05.2018 0-45
                        if (pointIntoFuelings(pakets[j].Time, fuelings))
                            newSegment = true;
                        // The last packet in the list also closes the segment. Unless it lies past
                        // StopTime, it is then added and starts a new segment.
                        if(j == pakets.Count - 1)
                            newSegment = true;

                        if (newSegment)
                        {
                            // Segments of two or more packets are measured with the same fixed
                            // getFuelNew arguments as in getRunAndParkFuelNew.
                            if (segment.Count > 1)
                            {
                                double startFuel0 = 0;
                                double stopFuel0 = 0;
                                fmGraphInfoClass graph0 = new fmGraphInfoClass();
                                double fuel0 = getFuelNew(obj, sens, segment, DateTime.Now, 50, 200, 5, false,
                                    out startFuel0, out stopFuel0, null, out graph0, false, 0, ref conn);                                
                                    parkFuel += fuel0;
                            }
                            segment.Clear();

                            if (isStop)
                            {
                                break;
                            }
                        }

                        // A packet that closed a segment at a refueling window is added after the
                        // clear, so it opens the next segment.
                        segment.Add(pakets[j]);
                    }                    
                }
                
            }
            catch (Exception e)
            {
                // The error is reported, and parkFuel keeps what was summed before it.
                fmServer.OnError(e);

            }

        }
    }
}
