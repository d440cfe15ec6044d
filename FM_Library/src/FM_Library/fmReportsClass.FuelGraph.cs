/*
 * Turns a packet list into fuel-level points plotted against clock time, cumulative distance and
 * cumulative engine-on time; it also sums how long a digital input stays high and builds
 * checkpoint report rows. getGraphFuel works in two passes. The first reads each packet through
 * the branch for the sensor's type and fills parallel value and time lists, plus time-keyed
 * lookups of GPS fixes and engine time. The second joins those by sample time into graph points.
 * getCheckPointsReport loads each object's checkpoints and packets over one shared connection,
 * thins the route, pools and sorts the alarms, then has the private getDistance cut the packets to
 * each alarm's window for distance and, for task alarms, fuel. Errors caught in each method go to
 * fmServer.OnError and leave zero, empty or partly filled results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Printing;
using MapWinGeoProc;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
	public partial class fmReportsClass
    {
        /// <summary>
        /// Builds fuel-level series for one sensor against time, cumulative distance and cumulative
        /// engine time. The returned value is always 0; the data comes back through graph. An empty
        /// packet list or any exception also leaves result at 0.
        /// </summary>
        public double getGraphFuel(fmObject obj, fmSensor sens, List<Terminal_Paket> pakets, DateTime date, int period, int range_max, int epsilon, bool splitOnDate, fmCounterSensorClass counter2, out fmGraphInfoClass graph)
        {
            double result = 0;
            // graph is created before the empty-input check, so even the early return gives the
            // caller a non-null object. Only the distance and engine-time lists are created here.
            // normListPoint is used as it comes from the fmGraphInfoClass constructor.
            graph = new fmGraphInfoClass();
            graph.distListPoint = new List<fmGraphPointClass>();
            graph.motoListPoint = new List<fmGraphPointClass>();
            // With no packets, graph still holds its empty distance and engine-time lists.
            if (pakets.Count == 0) return result;
            // Any exception from collection or plotting lands in the catch below. Points already
            // added to graph are not removed, so a caller may receive a partly built graph.
            try
            {
                // rawList and timeList are appended together for every kept sample. Equal indexes
                // therefore name the same packet, and the plotting loops index timeList, normList
                // and normList2 with one shared i.
                List<double> rawList = new List<double>();
                List<double> normList = new List<double>();
                // normList2 is filled only by the counter branch, one entry per counter sample,
                // and is read only when plotting counters.
                List<double> normList2 = new List<double>();
                List<DateTime> timeList = new List<DateTime>();
                // coordList maps a packet time to the packet with a valid fix, and motoTimeList
                // maps a packet time to its cumulative engine TimeSpan. Both are Hashtables keyed
                // by boxed DateTime, which compare by value. The plotting pass looks samples up in
                // them by timeList[i], so a sample gets a distance or engine-time point only if
                // its exact time is a key.
                Hashtable coordList = new Hashtable();
                Hashtable motoTimeList = new Hashtable();

                // startPaket is the previous GPS point used for distance steps. It is only preset
                // here when splitOnDate is true, to the first valid fix on the requested day.
                Terminal_Paket startPaket = null;
                // prevMotoTimePaket marks the start of the current engine-on run;
                // DateTime.MinValue means no run is open.
                DateTime prevMotoTimePaket = DateTime.MinValue;
                // Time of the latest engine-on packet in the open run; closing a run measures up
                // to this packet rather than up to the engine-off packet.
                DateTime prevPaketTime = DateTime.MinValue;
                // motoTime holds the engine time of all runs already closed. Each engine-on packet
                // is stamped with this plus the time since the current run began.
                TimeSpan motoTime = new TimeSpan(0, 0, 0);

                Terminal_Paket first = pakets[0];

                // This counts the samples still to skip after the sensor regains power. While it
                // is above 0, readings are dropped so that settling values stay off the graph.
                int numAfterIgnition = 0;

                // The type branches below are separate ifs on SensorType with distinct values, so
                // each packet goes through at most one of them, and a continue inside a branch
                // moves straight to the next packet.
                for (int i = 0; i < pakets.Count; i++)
                {
                    if (sens.SensorType == fmSensorTypeEnum.ST_Fuel)
                    {
                        // A packet without IO data is skipped entirely, so it neither opens nor
                        // closes an engine run.
                        if (pakets[i].IOData == null) continue;

                        // The analog input with the sensor's own SensorId is read and passed
                        // through the sensor's calibration before any power or skip check. The
                        // reading is discarded later if the packet is not kept.
                        double currFuel = ((fmFuelSensor)sens).getCalibrValue(pakets[i].IOData.getAnalogInputValue(sens.SensorId));

                        // Engine time is tracked before the power check, so packets whose fuel
                        // value is dropped can still appear in motoTimeList.
                        if (obj.isMotorOn(pakets[i]))
                        {

                            // diffTime stays zero for the packet that opens a run, which anchors
                            // that run's first engine-time point at the total of earlier runs.
                            TimeSpan diffTime = new TimeSpan(0, 0, 0);
                            // The first engine-on packet of a run opens it with a zero offset.
                            // Later packets store elapsed time plus earlier runs. Example: runs of
                            // 10 and 5 minutes, then a packet 3 minutes into a third run, stores
                            // 18 minutes.
                            if (prevMotoTimePaket == DateTime.MinValue) prevMotoTimePaket = pakets[i].Time;
                            else diffTime = pakets[i].Time - prevMotoTimePaket;

                            // Indexer assignment rather than Add means a repeated packet time
                            // overwrites its earlier entry instead of throwing.
                            motoTimeList[pakets[i].Time] = diffTime + motoTime;

                            prevPaketTime = pakets[i].Time;
                        }
                        else
                        {
                            // Engine off closes the open run and adds its length up to the last
                            // engine-on packet. Time from that packet to this one is not counted.
                            if (prevPaketTime != DateTime.MinValue && prevMotoTimePaket != DateTime.MinValue) motoTime = motoTime + (prevPaketTime - prevMotoTimePaket);

                            // Clearing both markers lets the next engine-on packet open a fresh
                            // run at offset zero. Example: engine-on packets at 10:00 and 10:20,
                            // then off at 10:25, add 20 minutes to motoTime, not 25.
                            prevMotoTimePaket = DateTime.MinValue;
                            prevPaketTime = DateTime.MinValue;
                        }

                        // When the sensor is unpowered, the skip counter is reloaded. After power
                        // returns, the first numPointAfterIgnition readings are discarded before
                        // samples are kept again.
                        if (fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i]))
                        {
                            // A zero counter means the sensor has been powered long enough, so
                            // this sample is kept.
                            if (numAfterIgnition == 0)
                            {
                                // The other analog fuel sensors are added only for samples that
                                // are kept, so the graph shows the combined tank level.
                                if (obj.summAnalogFuel)
                                {
                                    // Every other ST_Fuel sensor on the object is added for this
                                    // packet, and the sensor itself is excluded by SensorId so it
                                    // is not counted twice. Example: 40 L on this sensor and 25 L
                                    // on a second tank plot as 65 L.
                                    for (int j = 0; j < obj.Sensors.Count; j++)
                                    {
                                        if (obj.Sensors[j].SensorId != sens.SensorId && obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_Fuel)
                                            currFuel += ((fmFuelSensor)obj.Sensors[j]).getCalibrValue(pakets[i].IOData.getAnalogInputValue(obj.Sensors[j].SensorId));

                                    }
                                }
                                // The value is stored only after any summing, so rawList holds the
                                // combined level when summAnalogFuel is set.
                                rawList.Add(currFuel);
                                timeList.Add(pakets[i].Time);

                                // Only packets with valid coordinates go into coordList, which is
                                // keyed by packet time. A later packet with the same time
                                // overwrites the earlier one.
                                if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                {
                                    coordList[pakets[i].Time] = pakets[i];
                                    if (startPaket == null)
                                    {
                                        if (splitOnDate)
                                        {
                                            // The starting GPS point for distance is taken only
                                            // from the requested date, so the distance graph
                                            // begins at 0 on that day.
                                            if (pakets[i].Time.Date == date.Date) startPaket = pakets[i];
                                        }
                                    }
                                }
                                
                            }
                            else numAfterIgnition--;
                        }
                        else numAfterIgnition = sens.numPointAfterIgnition;
                    }
                    // The RS-232 branch follows the same engine, power and skip rules as the
                    // analog branch. Its reading comes from the extended data, and no other
                    // sensors are summed into it.
                    if (sens.SensorType == fmSensorTypeEnum.ST_StrelaD232)
                    {
                        // A packet without extended data is skipped before engine tracking, so it
                        // neither opens nor closes a run.
                        if (pakets[i].ExtendedData == null) continue;

                        double dutStrela = pakets[i].ExtendedData.getDUTstrelaD232();
                        // -1 marks a missing RS-232 reading. Such a packet is skipped before
                        // engine time is tracked.
                        if (dutStrela == -1) continue;
                        
                        // The raw RS-232 value is converted through this sensor's calibration.
                        double currFuel = ((fmRS232Sensor)sens).getCalibrValue(dutStrela);

                        if (obj.isMotorOn(pakets[i]))
                        {

                            TimeSpan diffTime = new TimeSpan(0, 0, 0);
                            if (prevMotoTimePaket == DateTime.MinValue) prevMotoTimePaket = pakets[i].Time;
                            else diffTime = pakets[i].Time - prevMotoTimePaket;

                            motoTimeList[pakets[i].Time] = diffTime + motoTime;

                            prevPaketTime = pakets[i].Time;
                        }
                        else
                        {
                            // The same closing rule as the analog branch applies: the run is
                            // counted up to the last engine-on packet seen, and the gap to this
                            // engine-off packet is left out.
                            if (prevPaketTime != DateTime.MinValue && prevMotoTimePaket != DateTime.MinValue) motoTime = motoTime + (prevPaketTime - prevMotoTimePaket);

                            prevMotoTimePaket = DateTime.MinValue;
                            prevPaketTime = DateTime.MinValue;
                        }

                        // Power is checked for this sensor's SensorId. An unpowered packet reloads
                        // the skip counter from numPointAfterIgnition, and the decrement below
                        // runs only on powered packets.
                        if (fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i]))
                        {
                            if (numAfterIgnition == 0)
                            {
                                rawList.Add(currFuel);
                                timeList.Add(pakets[i].Time);

                                if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                {
                                    coordList[pakets[i].Time] = pakets[i];
                                    if (startPaket == null)
                                    {
                                        if (splitOnDate)
                                        {
                                            if (pakets[i].Time.Date == date.Date)
                                                startPaket = pakets[i];
                                        }
                                    }
                                }
                            }
                            else numAfterIgnition--;
                        }
                        else numAfterIgnition = sens.numPointAfterIgnition;
                    }
                    // The LLS branch is taken only when the sensor is of type ST_LLS and its
                    // realSensorType is also ST_LLS. Engine tracking here runs after the data
                    // checks, so a packet with an incomplete LLS set neither opens nor closes an
                    // engine run.
                    if (sens.SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)sens).realSensorType == fmSensorTypeEnum.ST_LLS)
                    {
                        if (pakets[i].ExtendedData == null) continue;

                        // lls_number picks which LLS reading of the extended data belongs to this
                        // sensor.
                        double dutStrela = pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)sens).lls_number);
                        // currFuel starts at -1 so that a missing own reading with no summing can
                        // be caught by the -1 check below.
                        double currFuel = -1;
                        // hasAllLLS turns false when this sensor or any summed LLS reading is -1.
                        // A packet with only part of the tank data would give a false drop in
                        // level.
                        bool hasAllLLS = true;
                        if (dutStrela != -1)
                            currFuel = ((fmLLSSensor)sens).getCalibrValue(dutStrela);
                        else hasAllLLS = false;
                        

                        // With summLLS set, every other ST_LLS sensor's calibrated reading is
                        // added, and the sensor itself is excluded by SensorId.
                        if (obj.summLLS)
                        {
                            for (int j = 0; j < obj.Sensors.Count; j++)
                            {
                                if (obj.Sensors[j].SensorId != sens.SensorId && obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_LLS)
                                {
                                    // Each other sensor's reading is taken from the same packet
                                    // through that sensor's own lls_number.
                                    dutStrela = pakets[i].ExtendedData.getDUTstrelaD232(((fmLLSSensor)obj.Sensors[j]).lls_number);
                                    if (dutStrela == -1)
                                    {
                                        hasAllLLS = false;
                                        // The first missing reading stops the summing, and the
                                        // hasAllLLS check then drops the whole packet.
                                        break;
                                    }
                                    // Example: 120 L on this sensor and 80 L on a second LLS
                                    // sensor plot as 200 L.
                                    currFuel = currFuel + ((fmLLSSensor)obj.Sensors[j]).getCalibrValue(dutStrela);
                                }
                            }
                        }

                        if (!hasAllLLS) continue;
                        // This catches the case where the own reading is missing and no summing
                        // took place, so currFuel is still at its -1 start value.
                        if (currFuel == -1) continue;

                        // Engine tracking is reached only by packets whose LLS data passed both
                        // checks above.
                        if (obj.isMotorOn(pakets[i]))
                        {

                            TimeSpan diffTime = new TimeSpan(0, 0, 0);
                            if (prevMotoTimePaket == DateTime.MinValue) prevMotoTimePaket = pakets[i].Time;
                            else diffTime = pakets[i].Time - prevMotoTimePaket;

                            motoTimeList[pakets[i].Time] = diffTime + motoTime;

                            prevPaketTime = pakets[i].Time;
                        }
                        else
                        {
                            if (prevPaketTime != DateTime.MinValue && prevMotoTimePaket != DateTime.MinValue) motoTime = motoTime + (prevPaketTime - prevMotoTimePaket);

                            prevMotoTimePaket = DateTime.MinValue;
                            prevPaketTime = DateTime.MinValue;
                        }

                        // The power check and skip counter work as in the analog branch. The
                        // stored value is the summed level when summLLS is set.
                        if (fmUtils.checkSensorOnPower(obj, sens.SensorId, pakets[i]))
                        {
                            if (numAfterIgnition == 0)
                            {
                                rawList.Add(currFuel);
                                timeList.Add(pakets[i].Time);

                                if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                {
                                    coordList[pakets[i].Time] = pakets[i];
                                    if (startPaket == null)
                                    {
                                        if (splitOnDate)
                                        {
                                            if (pakets[i].Time.Date == date.Date)
                                                startPaket = pakets[i];
                                        }
                                    }
                                }
                            }
                            else numAfterIgnition--;
                        }
                        else numAfterIgnition = sens.numPointAfterIgnition;
                    }


                    // Counter samples are kept with no power check and no skip after ignition.
                    // rawList, timeList and normList2 therefore grow in step, and index i lines up
                    // across all three.
                    if (sens.SensorType == fmSensorTypeEnum.ST_Counter)
                    {
                        // A counter packet without extended data is skipped before anything is
                        // recorded, so its time is absent from every list.
                        if (pakets[i].ExtendedData == null) continue;
                        // The counter number comes from the sensor's getCounterNum, and the raw
                        // counter is passed through the sensor's calibration.
                        double currFuel = ((fmCounterSensorClass)sens).getCalibrValue(pakets[i].ExtendedData.getCounter(sens.getCounterNum()));
                        
                        // The value and time are stored before the engine check and with no power
                        // check, so every counter packet with extended data becomes a sample.
                        rawList.Add(currFuel);
                        timeList.Add(pakets[i].Time);
                        if (obj.isMotorOn(pakets[i]))
                        {

                            TimeSpan diffTime = new TimeSpan(0, 0, 0);
                            if (prevMotoTimePaket == DateTime.MinValue) prevMotoTimePaket = pakets[i].Time;
                            else diffTime = pakets[i].Time - prevMotoTimePaket;

                            motoTimeList[pakets[i].Time] = diffTime + motoTime;

                            prevPaketTime = pakets[i].Time;
                        }
                        else
                        {
                            if (prevPaketTime != DateTime.MinValue && prevMotoTimePaket != DateTime.MinValue) motoTime = motoTime + (prevPaketTime - prevMotoTimePaket);

                            prevMotoTimePaket = DateTime.MinValue;
                            prevPaketTime = DateTime.MinValue;
                        }

                        // The second counter fills normList2 at the same index. Without counter2
                        // it holds 0, so subtracting it leaves the main value unchanged.
                        if (counter2 != null)
                            currFuel = counter2.getCalibrValue(pakets[i].ExtendedData.getCounter(counter2.getCounterNum()));
                        else currFuel = 0;
                        // This append happens for every counter sample, which keeps normList2 the
                        // same length as rawList for the subtraction modes.
                        normList2.Add(currFuel);

                        // As in the other branches, only a valid fix is put into coordList and may
                        // become the starting point of the day's distance.
                        if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                        {
                            coordList[pakets[i].Time] = pakets[i];
                            if (startPaket == null)
                            {
                                if (splitOnDate)
                                {
                                    if (pakets[i].Time.Date == date.Date) startPaket = pakets[i];
                                }
                            }
                        }
                    }
                    
                    // For CAN total fuel, engine time is tracked for every packet, including ones
                    // without extended data, before any data check.
                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuel)
                    {
                        if (obj.isMotorOn(pakets[i]))
                        {
                            TimeSpan diffTime = new TimeSpan(0, 0, 0);
                            if (prevMotoTimePaket == DateTime.MinValue) prevMotoTimePaket = pakets[i].Time;
                            else diffTime = pakets[i].Time - prevMotoTimePaket;

                            motoTimeList[pakets[i].Time] = diffTime + motoTime;

                            prevPaketTime = pakets[i].Time;
                        }
                        else
                        {
                            if (prevPaketTime != DateTime.MinValue && prevMotoTimePaket != DateTime.MinValue) motoTime = motoTime + (prevPaketTime - prevMotoTimePaket);

                            prevMotoTimePaket = DateTime.MinValue;
                            prevPaketTime = DateTime.MinValue;
                        }
                        // CAN total fuel is kept only when it is positive. A 0 counter is treated
                        // as no data.
                        if (pakets[i].ExtendedData != null)
                        {
                            // getCAN can yield null; such packets still took part in engine
                            // tracking above but add no sample.
                            Extends_CAN can = pakets[i].ExtendedData.getCAN();
                            if (can != null)
                                if (can.FuelCounter > 0)
                                {
                                    // The CAN fuel counter is stored as it is, not through a
                                    // calibration, so the graph uses the counter's own units.
                                    double currFuel = can.FuelCounter;
                                    rawList.Add(currFuel);
                                    timeList.Add(pakets[i].Time);

                                    if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                    {
                                        coordList[pakets[i].Time] = pakets[i];
                                        if (startPaket == null)
                                        {
                                            if (splitOnDate)
                                            {
                                                if (pakets[i].Time.Date == date.Date) startPaket = pakets[i];
                                            }
                                        }
                                    }
                                }
                        }
                    }
                    //can 
                    if (sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                    {
                        // For the CAN tank sensor, engine time is again tracked for every packet
                        // before the data checks, as in the CAN fuel branch.
                        if (obj.isMotorOn(pakets[i]))
                        {
                            TimeSpan diffTime = new TimeSpan(0, 0, 0);
                            if (prevMotoTimePaket == DateTime.MinValue) prevMotoTimePaket = pakets[i].Time;
                            else diffTime = pakets[i].Time - prevMotoTimePaket;

                            motoTimeList[pakets[i].Time] = diffTime + motoTime;

                            prevPaketTime = pakets[i].Time;
                        }
                        else
                        {
                            if (prevPaketTime != DateTime.MinValue && prevMotoTimePaket != DateTime.MinValue) motoTime = motoTime + (prevPaketTime - prevMotoTimePaket);

                            prevMotoTimePaket = DateTime.MinValue;
                            prevPaketTime = DateTime.MinValue;
                        }
                        if (pakets[i].ExtendedData != null)
                        {
                            Extends_CAN can = pakets[i].ExtendedData.getCAN();
                            if (can != null)
                            {
                                // The argument is fixed at 1, so only that one CAN fuel value is
                                // read for this sensor.
                                double val = can.getCANfuel(1);
                                // getCANfuel returns -1 or less when there is no value; only
                                // readings above -1 are calibrated.
                                if (val > -1)
                                {
                                    // The CAN reading goes through this sensor's calibration
                                    // before it is stored.
                                    double currFuel = ((fmCANFuelTankSensor)sens).getCalibrValue(val);
                                    rawList.Add(currFuel);
                                    timeList.Add(pakets[i].Time);

                                    if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                                    {
                                        coordList[pakets[i].Time] = pakets[i];
                                        if (startPaket == null)
                                        {
                                            if (splitOnDate)
                                            {
                                                if (pakets[i].Time.Date == date.Date) startPaket = pakets[i];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Graphs are built only from 3 or more samples; with fewer, the graph lists stay
                // empty.
                if (rawList.Count > 2)
                {
                    // Smoothing applies only to the four level types whose sensor has
                    // UseAntiAliasing set, with the sensor's AliasWindow. Counter and CAN total
                    // fuel samples are never smoothed.
                    if (sens.SensorType == fmSensorTypeEnum.ST_Fuel && ((fmFuelSensor)sens).UseAntiAliasing)
                    {
                        // A new smoothing object is made for each call; no state is kept between
                        // graphs.
                        fmAntiAliasingClass aliasClass = new fmAntiAliasingClass();
                        // Smoothing writes into normList. The series in every later loop is
                        // indexed against timeList, so the smoothed list must keep the same length
                        // and order.
                        aliasClass.getSimpleMovingAverageValue(rawList, timeList, out normList, sens.AliasWindow, true);
                    }
                    else if (sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 && ((fmRS232Sensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass aliasClass = new fmAntiAliasingClass();
                        aliasClass.getSimpleMovingAverageValue(rawList, timeList, out normList, sens.AliasWindow, true);
                    }
                    else if (sens.SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass aliasClass = new fmAntiAliasingClass();
                        aliasClass.getSimpleMovingAverageValue(rawList, timeList, out normList, sens.AliasWindow, true);
                    }
                    else if (sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank && ((fmCANFuelTankSensor)sens).UseAntiAliasing)
                    {
                        fmAntiAliasingClass aliasClass = new fmAntiAliasingClass();
                        aliasClass.getSimpleMovingAverageValue(rawList, timeList, out normList, sens.AliasWindow, true);
                    }
                    else
                    {
                        // Without smoothing, normList is the same list object as rawList, not a
                        // copy.
                        normList = rawList;
                    }

                    // result is set to 0 again and does not change after this point.
                    result = 0;
                    // rawList has at least 3 entries here, so this return can only follow a
                    // smoothing call that produced an empty list. The graph lists then stay empty.
                    if (normList.Count == 0) return result;

                    // Distance between consecutive valid fixes is summed in the plotting loops
                    // below.
                    CountDistanceClass distanceClass = new CountDistanceClass();
                    // totalDist is shared by all samples of one graph, in metres, so each distance
                    // point carries the running total.
                    double totalDist = 0;
                    // All level-type sensors share this plotting path; counters use their own path
                    // below so they can apply the subtraction modes.
                    if (sens.SensorType == fmSensorTypeEnum.ST_Fuel || sens.SensorType == fmSensorTypeEnum.ST_StrelaD232 || sens.SensorType == fmSensorTypeEnum.ST_LLS ||
                        sens.SensorType == fmSensorTypeEnum.ST_CANFuel || sens.SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                    {
                        // The loop stops one short of the end, so the last sample never reaches
                        // the graph.
                        for (int i = 0; i < normList.Count - 1; i++)
                        {
                            // With splitOnDate, only samples whose date equals date.Date become
                            // points. The collection pass has already preset startPaket to the
                            // first kept fix of that day.
                            if (splitOnDate)
                            {
                                // Samples from other days are skipped when splitOnDate is set, so
                                // their distance steps are not added.
                                if (timeList[i].Date == date.Date)
                                {
                                    // The time-graph point pairs the packet time with the value,
                                    // which is smoothed when smoothing ran.
                                    graph.normListPoint.Add(new fmGraphPointClass(timeList[i], normList[i]));

                                    // A distance point is added only for samples with a valid fix;
                                    // samples without one appear on the time graph only.
                                    if (coordList.ContainsKey(timeList[i]))
                                    {
                                        Terminal_Paket curPacket = (Terminal_Paket)coordList[timeList[i]];
                                        // The null check guards the cast in case the Hashtable
                                        // held a null value for this time.
                                        if (curPacket != null)
                                        {
                                            if (startPaket != null)
                                            {
                                                // Distance runs from the previous valid fix to this
                                                // one and is summed in metres. The X value is in
                                                // kilometres. Example: steps of 400 m and 850 m give
                                                // a point at 1.25.
                                                totalDist += distanceClass.Distance(startPaket.GPSData.Latitude, startPaket.GPSData.Longitude, curPacket.GPSData.Latitude, curPacket.GPSData.Longitude, 0, 0);
                                                graph.distListPoint.Add(new fmGraphPointClass(((double)(totalDist / 1000)), normList[i]));
                                            }
                                            // The current fix becomes the anchor for the next step
                                            // even when no distance was added, so the first fix
                                            // starts the sum.
                                            startPaket = curPacket;
                                        }
                                    }

                                    if (motoTimeList.ContainsKey(timeList[i]))
                                    {
                                        // Engine-time points exist only for engine-on samples, so
                                        // the engine-time graph has gaps wherever the engine was
                                        // off.
                                        if (motoTimeList.ContainsKey(timeList[i])) graph.motoListPoint.Add(new fmGraphPointClass((TimeSpan)motoTimeList[timeList[i]], normList[i]));
                                    }
                                }
                                else
                                {
                                    // A sample from another day zeroes the running distance. If
                                    // samples of the requested day follow it, their distance
                                    // restarts from 0, while startPaket keeps the last fix used.
                                    totalDist = 0;
                                }
                            }
                            else
                            {
                                // Without splitOnDate, startPaket is still null on entry, so the
                                // first valid fix plots no distance point and only becomes the
                                // anchor.
                                graph.normListPoint.Add(new fmGraphPointClass(timeList[i], normList[i]));
                                if (coordList.ContainsKey(timeList[i]))
                                {
                                    Terminal_Paket curPacket = (Terminal_Paket)coordList[timeList[i]];
                                    if (startPaket != null)
                                    {
                                        totalDist += distanceClass.Distance(startPaket.GPSData.Latitude, startPaket.GPSData.Longitude, curPacket.GPSData.Latitude, curPacket.GPSData.Longitude, 0, 0);
                                        graph.distListPoint.Add(new fmGraphPointClass(((double)(totalDist / 1000)), normList[i]));
                                    }
                                    startPaket = curPacket;
                                }
                                if (motoTimeList.ContainsKey(timeList[i]))
                                {
                                    graph.motoListPoint.Add(new fmGraphPointClass((TimeSpan)motoTimeList[timeList[i]], normList[i]));
                                }
                            }
                        }
                    }
                    else if (sens.SensorType == fmSensorTypeEnum.ST_Counter)
                    {
                        double val = 0;
                        double prev = 0;
                        // Counters are plotted with the same one-short loop bound, so the last
                        // counter sample is also left off the graph.
                        for (int i = 0; i < normList.Count - 1; i++)
                        {
                            if (splitOnDate)
                            {
                                // The date filter works as in the level path. Unlike that path, a
                                // sample from another day does not zero totalDist here.
                                if (timeList[i].Date == date.Date)
                                {
                                    // With useSub, subCounter 1 plots main minus second counter
                                    // and subCounter 2 plots second minus main. A value of 0 or
                                    // less plots the main counter alone, and other values plot
                                    // nothing.
                                    if (((fmCounterSensorClass)sens).useSub)
                                    {
                                        if (((fmCounterSensorClass)sens).subCounter == 1)
                                        {
                                            // Example: a main counter of 500 and a second counter
                                            // of 120 plot 380 in this mode and -380 under
                                            // subCounter 2. With no counter2, normList2 holds 0
                                            // and this mode plots 500.
                                            graph.normListPoint.Add(new fmGraphPointClass(timeList[i], normList[i] - normList2[i]));
                                            if (coordList.ContainsKey(timeList[i]))
                                            {
                                                Terminal_Paket curPacket = (Terminal_Paket)coordList[timeList[i]];
                                                if (startPaket != null)
                                                {
                                                    totalDist += distanceClass.Distance(startPaket.GPSData.Latitude, startPaket.GPSData.Longitude, curPacket.GPSData.Latitude, curPacket.GPSData.Longitude, 0, 0);
                                                    // The distance graph uses the same difference as the
                                                    // time graph, so all three series of one sample
                                                    // agree.
                                                    graph.distListPoint.Add(new fmGraphPointClass(((double)(totalDist / 1000)), normList[i] - normList2[i]));
                                                }
                                                startPaket = curPacket;
                                            }
                                            if (motoTimeList.ContainsKey(timeList[i]))
                                            {
                                                graph.motoListPoint.Add(new fmGraphPointClass((TimeSpan)motoTimeList[timeList[i]], normList[i] - normList2[i]));
                                            }
                                        }
                                        // These three checks are separate ifs, but the values 1, 2
                                        // and 0-or-less exclude each other, so at most one adds
                                        // points for a sample.
                                        if (((fmCounterSensorClass)sens).subCounter == 2)
                                        {
                                            graph.normListPoint.Add(new fmGraphPointClass(timeList[i], normList2[i] - normList[i]));
                                            if (coordList.ContainsKey(timeList[i]))
                                            {
                                                Terminal_Paket curPacket = (Terminal_Paket)coordList[timeList[i]];
                                                if (startPaket != null)
                                                {
                                                    totalDist += distanceClass.Distance(startPaket.GPSData.Latitude, startPaket.GPSData.Longitude, curPacket.GPSData.Latitude, curPacket.GPSData.Longitude, 0, 0);
                                                    graph.distListPoint.Add(new fmGraphPointClass(((double)(totalDist / 1000)), normList2[i] - normList[i]));
                                                }
                                                startPaket = curPacket;
                                            }
                                            if (motoTimeList.ContainsKey(timeList[i]))
                                            {
                                                graph.motoListPoint.Add(new fmGraphPointClass((TimeSpan)motoTimeList[timeList[i]], normList2[i] - normList[i]));
                                            }
                                        }
                                        // A subCounter of 0 or less falls back to the main counter
                                        // alone even though useSub is set.
                                        if (((fmCounterSensorClass)sens).subCounter <= 0)
                                        {
                                            graph.normListPoint.Add(new fmGraphPointClass(timeList[i], normList[i]));
                                            if (coordList.ContainsKey(timeList[i]))
                                            {
                                                Terminal_Paket curPacket = (Terminal_Paket)coordList[timeList[i]];
                                                if (startPaket != null)
                                                {
                                                    totalDist += distanceClass.Distance(startPaket.GPSData.Latitude, startPaket.GPSData.Longitude, curPacket.GPSData.Latitude, curPacket.GPSData.Longitude, 0, 0);
                                                    graph.distListPoint.Add(new fmGraphPointClass(((double)(totalDist / 1000)), normList[i]));
                                                }
                                                startPaket = curPacket;
                                            }
                                            if (motoTimeList.ContainsKey(timeList[i]))
                                            {
                                                graph.motoListPoint.Add(new fmGraphPointClass((TimeSpan)motoTimeList[timeList[i]], normList[i]));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without useSub, the main counter is plotted as it is and
                                        // normList2 is ignored.
                                        graph.normListPoint.Add(new fmGraphPointClass(timeList[i], normList[i]));
                                        if (coordList.ContainsKey(timeList[i]))
                                        {
                                            Terminal_Paket curPacket = (Terminal_Paket)coordList[timeList[i]];
                                            if (startPaket != null)
                                            {
                                                totalDist += distanceClass.Distance(startPaket.GPSData.Latitude, startPaket.GPSData.Longitude, curPacket.GPSData.Latitude, curPacket.GPSData.Longitude, 0, 0);
                                                graph.distListPoint.Add(new fmGraphPointClass(((double)(totalDist / 1000)), normList[i]));
                                            }
                                            startPaket = curPacket;
                                        }
                                        if (motoTimeList.ContainsKey(timeList[i]))
                                        {
                                            graph.motoListPoint.Add(new fmGraphPointClass((TimeSpan)motoTimeList[timeList[i]], normList[i]));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The branch without the date filter repeats the subtraction modes
                                // for every sample in the list.
                                if (((fmCounterSensorClass)sens).useSub)
                                {
                                    if (((fmCounterSensorClass)sens).subCounter == 1)
                                    {
                                        graph.normListPoint.Add(new fmGraphPointClass(timeList[i], normList[i] - normList2[i]));
                                        if (coordList.ContainsKey(timeList[i]))
                                        {
                                            Terminal_Paket curPacket = (Terminal_Paket)coordList[timeList[i]];
                                            if (startPaket != null)
                                            {
                                                totalDist += distanceClass.Distance(startPaket.GPSData.Latitude, startPaket.GPSData.Longitude, curPacket.GPSData.Latitude, curPacket.GPSData.Longitude, 0, 0);
                                                graph.distListPoint.Add(new fmGraphPointClass(((double)(totalDist / 1000)), normList[i] - normList2[i]));
                                            }
                                            startPaket = curPacket;
                                        }
                                        if (motoTimeList.ContainsKey(timeList[i]))
                                        {
                                            graph.motoListPoint.Add(new fmGraphPointClass((TimeSpan)motoTimeList[timeList[i]], normList[i] - normList2[i]));
                                        }
                                    }
                                    if (((fmCounterSensorClass)sens).subCounter == 2)
                                    {
                                        graph.normListPoint.Add(new fmGraphPointClass(timeList[i], normList2[i] - normList[i]));
                                        if (coordList.ContainsKey(timeList[i]))
                                        {
                                            Terminal_Paket curPacket = (Terminal_Paket)coordList[timeList[i]];
                                            if (startPaket != null)
                                            {
                                                totalDist += distanceClass.Distance(startPaket.GPSData.Latitude, startPaket.GPSData.Longitude, curPacket.GPSData.Latitude, curPacket.GPSData.Longitude, 0, 0);
                                                graph.distListPoint.Add(new fmGraphPointClass(((double)(totalDist / 1000)), normList2[i] - normList[i]));
                                            }
                                            startPaket = curPacket;
                                        }
                                        if (motoTimeList.ContainsKey(timeList[i]))
                                        {
                                            graph.motoListPoint.Add(new fmGraphPointClass((TimeSpan)motoTimeList[timeList[i]], normList2[i] - normList[i]));
                                        }
                                    }
                                    if (((fmCounterSensorClass)sens).subCounter <= 0)
                                    {
                                        graph.normListPoint.Add(new fmGraphPointClass(timeList[i], normList[i]));
                                        if (coordList.ContainsKey(timeList[i]))
                                        {
                                            Terminal_Paket curPacket = (Terminal_Paket)coordList[timeList[i]];
                                            if (startPaket != null)
                                            {
                                                totalDist += distanceClass.Distance(startPaket.GPSData.Latitude, startPaket.GPSData.Longitude, curPacket.GPSData.Latitude, curPacket.GPSData.Longitude, 0, 0);
                                                graph.distListPoint.Add(new fmGraphPointClass(((double)(totalDist / 1000)), normList[i]));
                                            }
                                            startPaket = curPacket;
                                        }
                                        if (motoTimeList.ContainsKey(timeList[i]))
                                        {
                                            graph.motoListPoint.Add(new fmGraphPointClass((TimeSpan)motoTimeList[timeList[i]], normList[i]));
                                        }
                                    }
                                }
                                else
                                {
                                    graph.normListPoint.Add(new fmGraphPointClass(timeList[i], normList[i]));
                                    if (coordList.ContainsKey(timeList[i]))
                                    {
                                        Terminal_Paket curPacket = (Terminal_Paket)coordList[timeList[i]];
                                        if (startPaket != null)
                                        {
                                            totalDist += distanceClass.Distance(startPaket.GPSData.Latitude, startPaket.GPSData.Longitude, curPacket.GPSData.Latitude, curPacket.GPSData.Longitude, 0, 0);
                                            graph.distListPoint.Add(new fmGraphPointClass(((double)(totalDist / 1000)), normList[i]));
                                        }
                                        startPaket = curPacket;
                                    }
                                    if (motoTimeList.ContainsKey(timeList[i]))
                                    {
                                        graph.motoListPoint.Add(new fmGraphPointClass((TimeSpan)motoTimeList[timeList[i]], normList[i]));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported and the method still returns the graph as far as it was
                // built.
                fmServer.OnError(ex);
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Sums the time the first ST_MotorWatch sensor's digital input reads high. With no such
        /// sensor, no packets or an error, it returns zero.
        /// </summary>
        public TimeSpan getMotoHours(fmObject obj, List<Terminal_Paket> pakets)
        {
            // A default TimeSpan is zero, which is what every early exit returns.
            TimeSpan result = new TimeSpan();
            try
            {
                fmMotoSensorClass motoSensor = null;
                // getDelta is read once and applied to every packet's input index below.
                int delta = obj.getDelta;

                // Only the first ST_MotorWatch sensor in the object's list is used; any later ones
                // are ignored.
                for (int j = 0; j < obj.Sensors.Count; j++)
                {
                    if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_MotorWatch)
                    {
                        motoSensor = (fmMotoSensorClass)obj.Sensors[j];
                        break;
                    }
                }

                if (motoSensor == null)
                {
                    return result;
                }

                if (pakets.Count == 0) return result;
                DateTime startTime = new DateTime();
                bool isTriggered = false;
                int fromTriggerCount = 0;
                // Each on-span is measured by subtracting packet times in list order, from the
                // packet where the input rose to the last on packet before it fell.
                for (int i = 0; i < pakets.Count; i++)
                {
                    // A packet without IO data neither starts nor ends a span.
                    if (pakets[i].IOData == null) continue;

                    bool sensorVal = false;

                    // The input index is moved down by obj.getDelta when that stays 0 or above;
                    // otherwise the raw SensorId is used.
                    if (motoSensor.SensorId - delta >= 0) sensorVal = pakets[i].IOData.getDigitInputValue(motoSensor.SensorId - delta);
                    else sensorVal = pakets[i].IOData.getDigitInputValue(motoSensor.SensorId);

                    // A rising edge records the start time. Later on packets only keep the span
                    // open.
                    if (sensorVal)
                    {
                        if (!isTriggered)
                        {
                            isTriggered = true;
                            startTime = pakets[i].Time;
                        }
                        fromTriggerCount++;
                    }
                    else
                    {
                        // i is at least 1 here, because isTriggered can only have been set by an
                        // earlier packet. Example: on at 08:00 and 08:30, then off at 08:45, adds
                        // 30 minutes.
                        if (isTriggered)
                        {
                            // An on-span ends at the last packet before the off packet, so time
                            // from there up to the off packet is not counted. A preceding packet
                            // that has no IO data still counts as that last packet.
                            result = result + (pakets[i - 1].Time - startTime);
                            // Clearing the flag lets the next on packet open a new span with its
                            // own start time.
                            isTriggered = false;
                        }
                    }
                }
                // Any exception while closing the last span is swallowed, so result keeps the
                // spans already summed.
                try
                {

                    // An input still on at the end is closed at the last packet that has IO data.
                    // Only a positive span is added.
                    if (isTriggered)
                    {
                        // The backward scan finds the last packet with IO data, which serves as
                        // the end of a span still open when the list ends.
                        for (int i = pakets.Count - 1; i >= 0; i--)
                        {
                            if (pakets[i].IOData != null)
                            {
                                // A span that opened on that same last packet has zero length and
                                // adds nothing.
                                if ((pakets[i].Time - startTime).TotalMinutes > 0)
                                    result = result + (pakets[i].Time - startTime);

                                break;
                            }
                        }
                    }
                }
                catch { }

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                // After a reported error the method returns zero, not the partial sum.
                result = new TimeSpan();
            }
            return result;
        }

        ///PostProcess
        public List<fmZonesAndCPReportInfo> getCheckPointsReport(List<fmObject> obj, DateTime first, DateTime second, ref MySqlConnection conn, long userGroupID)
        {

            // One row is added per alarm, across all objects, in object order and then in alarm
            // time order.
            List<fmZonesAndCPReportInfo> infos = new List<fmZonesAndCPReportInfo>();
            // The start time is kept only to log how long the whole report took.
            DateTime qq = DateTime.Now;
            try
            {
                for (int j = 0; j < obj.Count; j++)
                {
                    // needStopReport is checked before each object, after loading packets and
                    // before each row. The inner break only leaves the alarm loop, and the check
                    // on the next object then ends the object loop, so rows already built are
                    // returned.
                    if (needStopReport) { break; }
                    // Objects without checkpoints are skipped before their packets are loaded.
                    List<fmCheckPointFeature> checkPoints = getObjCheckPoints(obj[j], ref conn);
                    if (checkPoints.Count == 0) continue;

                    fmServer.debugLog(string.Format("Object: {0}, feats: {1}", obj[j].Name, checkPoints.Count));

                    // Packets for the period from first to second are loaded over the same
                    // connection passed in by reference.
                    List<Terminal_Paket> pakets = getGPSPackets(obj[j], first, second, ref conn);
                    if (pakets.Count == 0) continue;

                    if (needStopReport) { break; }

                    // The thinned route is used for counter summing, alarm detection and distance,
                    // so all three share the same packets.
                    pakets = smallingRoute(pakets, obj[j]);

                    long preCounter = 0;

                    // This makes counter 1 cumulative: each packet gets its own value plus the
                    // previous one's.
                    if (obj[j].summTeltCount)
                    {
                        for (int i = 0; i < pakets.Count; i++)
                        {
                            if (pakets[i].ExtendedData != null)
                            {
                                pakets[i].ExtendedData.setCounter(1, preCounter + pakets[i].ExtendedData.getCounter(1));
                                // preCounter takes the value just written, so raw counts 5, 3 and
                                // 4 become 5, 8 and 12. The packets' own counter values are
                                // overwritten, so later steps that read counter 1 see these
                                // running totals. Packets without extended data are passed over
                                // and do not break the sum.
                                preCounter = pakets[i].ExtendedData.getCounter(1);
                            }
                        }
                    }

                    fmServer.debugLog(string.Format("Object: {0}, pakets: {1}", obj[j].Name, pakets.Count));

                    List<fmAlarms> alarms = new List<fmAlarms>();
                    for (int i = 0; i < checkPoints.Count; i++)
                    {
                        // Alarms from all checkpoints are pooled before sorting, so each report
                        // row order follows time and not checkpoint order.
                        alarms.AddRange(checkPoints[i].getPostAlarms(obj[j], pakets));
                        fmServer.debugLog(string.Format("Object: {0}, feat: {1}, alarms: {2}", obj[j].Name, checkPoints[i].Name, alarms.Count));
                    }

                    // An object whose checkpoints raised no alarms adds no rows.
                    if (alarms.Count == 0) continue;

                    // The sort works in place and returns the same list, so this assignment keeps
                    // the same object.
                    alarms = sortAlarmByTime(alarms);

                    for (int k = 0; k < alarms.Count; k++)
                    {
                        if (needStopReport) { break; }
                        // Each row takes its start, end and text straight from the alarm.
                        fmZonesAndCPReportInfo i_zoneCP = new fmZonesAndCPReportInfo();
                        i_zoneCP.begin = alarms[k].ATime;
                        i_zoneCP.end = alarms[k].ZTime;
                        i_zoneCP.text = alarms[k].AlarmText;
                        for (int i = 0; i < checkPoints.Count; i++)
                        {
                            // The checkpoint is matched by alarm SensorId against the checkpoint
                            // Uid; with no match, Name and Uid stay unset.
                            if (checkPoints[i].Uid == alarms[k].SensorId)
                            {
                                i_zoneCP.Name = checkPoints[i].Name;
                                i_zoneCP.Uid = checkPoints[i].Uid;
                                break;
                            }
                        }

                        double fuel;
                        // getDistance returns metres; dividing by 1000 stores kilometres.
                        i_zoneCP.dist = getDistance(obj[j], alarms[k], pakets, out fuel, userGroupID, ref conn) / 1000;
                        i_zoneCP.ObjUid = obj[j].Uid;
                        i_zoneCP.fuel = fuel;
                        // Every row from this method is typed as a checkpoint row, whatever its
                        // alarm text.
                        i_zoneCP.type = fmAlarmFeatureEnum.AF_CheckPoint;

                        infos.Add(i_zoneCP);
                    }
                
                }
            }
            catch (Exception ex)
            {
                // A failure ends the whole report, and rows built before it are still returned.
                fmServer.OnError(ex);
            }

            fmServer.debugLog(string.Format("end generate report. {0}",DateTime.Now-qq));

            // The returned list may be partial when the report was stopped or an error occurred.
            return infos;
        }

        /// <summary>
        /// Sorts in place by ATime with an exchange sort, O(n²), and returns the same list. Null is
        /// returned as null.
        /// </summary>
        public List<fmAlarms> sortAlarmByTime(List<fmAlarms> alarms)
        {
            List<fmAlarms> result = alarms;

            // A null list is returned before the try, so it is never passed to OnError.
            if (alarms == null) return alarms;
            try
            {

                // For each position i, the inner loop swaps in any later alarm with a strictly
                // earlier ATime. Example: ATimes 3, 1, 2 become 1, 3, 2 after i = 0, and 1, 2, 3
                // after i = 1.
                for (int i = 0; i < alarms.Count; i++)
                {
                    for (int j = i; j < alarms.Count; j++)
                    {
                        if (alarms[j].ATime < alarms[i].ATime)
                        {
                            fmAlarms t = alarms[i];
                            alarms[i] = alarms[j];
                            alarms[j] = t;
                        }
                    }
                }

                //swich
                try
                {
                    // A task alarm directly after a visit alarm is moved ahead of it. Because the
                    // loop moves forward, one task alarm can travel back over several visits in a
                    // row.
                    for (int i = 0; i < alarms.Count - 1; i++)
                    {
                        // Each adjacent pair is compared once in a forward pass. Example: visit,
                        // task, task becomes task, task, visit, while visit, visit, task becomes
                        // visit, task, visit. An exception here, such as from a missing AlarmText,
                        // is swallowed and leaves the order as far as the swaps got.
                        if (alarms[i + 1].AlarmText.Contains("Выполнение задания") && alarms[i].AlarmText.Contains("Посещение точки"))
                        {
                            fmAlarms t = alarms[i];
                            alarms[i] = alarms[i + 1];
                            alarms[i + 1] = t;
                        }
                    }
                }
                catch { }

                // The list is the one passed in, now reordered, so callers holding the original
                // reference see the same order.
                result = alarms;
            }
            catch (Exception ex)
            {
                // On error, the list is returned in whatever order the sort reached.
                fmServer.OnError(ex);
            }
            return result;
        }

        /// <summary>
        /// Takes the packets inside [ATime, ZTime], assumed in time order since the loop stops at
        /// the first later packet. It returns their distance in metres. Fuel is filled in only for
        /// task alarms and stays 0 otherwise.
        /// </summary>
        private double getDistance(fmObject obj, fmAlarms alarm, List<Terminal_Paket> pakets, out double fuel, long userGroupID, ref MySqlConnection conn)
        {
            double result = 0;
            fuel = 0;
            // need collects the packets of this alarm's window and is shared by the distance and
            // fuel calculations.
            List<Terminal_Paket> need = new List<Terminal_Paket>();
            try
            {
                for (int j = 0; j < pakets.Count; j++)
                {
                    // Both ends of the window are inclusive, so packets exactly at ATime or ZTime
                    // are counted.
                    if (pakets[j].Time >= alarm.ATime && pakets[j].Time <= alarm.ZTime)
                    {
                        need.Add(pakets[j]);
                    }
                    // Stopping at the first packet past ZTime avoids scanning the rest of the
                    // route for every alarm.
                    if (pakets[j].Time > alarm.ZTime)
                    {
                        break;
                    }
                }
         
                DateTime s, e;
                // The distance overload gets only the window's packets, so an empty window is
                // handed to it as an empty list.
                result = getDistance(need, out s, out e, obj, true);

                // These three fixed values are passed as parameters to getFuelValue.
                int disable = 50;
                int detect = 200;
                int limit = 5;

                // The fuel filter is created for each alarm, and it is queried only for alarms
                // whose text marks a task.
                fmAlarmFilterClass filter = new fmAlarmFilterClass();
                if (alarm.AlarmText.Contains("Выполнение задания"))
                    fuel = filter.getFuelValue(need, obj, disable, detect, limit, userGroupID, ref conn);
            }
            catch (Exception ex)
            {
                // On error, distance and fuel keep whatever values they had reached, 0 if nothing
                // was computed.
                fmServer.OnError(ex);
            }
            return result;
        }
	}
}
