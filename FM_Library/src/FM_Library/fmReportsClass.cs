/*
 * Builds three reports for one tracked object from packets kept in a per-object MySQL table named
 * fm_t followed by the object's IMEI: fuel use per fuel sensor per day, parking stops, and
 * fuelings or drains. Each report first picks the object's matching sensors. It then loads the
 * rows, decodes each packet with parsePaket and shifts its time into the caller's time zone. Most
 * paths also drop GPS jitter with ExcludeGPSFluctuation before passing the packets to helpers for
 * fuel, moto hours, distance and events. The public needStopReport flag is checked between steps
 * so a running report can be cut short. Errors go to fmServer.OnError and make the report method
 * return null.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using LanviNo;
using System.IO;
namespace FM_Library
{
    [Serializable]
    public partial class fmReportsClass
    {
        /// <summary>
        /// Checked inside the loops of the three report methods. When it is true they stop and
        /// return what they have built so far. The class never sets it back to false, so a caller
        /// must clear it before starting another report.
        /// </summary>
        public bool needStopReport = false;
        public fmReportsClass()
        {
         
          
        }



        /// <summary>
        /// Returns one fmFuelObjectInfo that holds, for each selected fuel sensor, per-day entries
        /// with fuel used, distance, moto time, idle fuel and start and stop levels, plus
        /// whole-period fuelings, a norm-fuel total and an optional graph. first and second bound
        /// the stored eventtime values, and timeZone is the report zone offset in hours. The result
        /// holds only name and uid when the object has no fuel sensor, and it is null if an
        /// exception escapes the main body.
        /// </summary>
        public fmFuelObjectInfo getObjectFuelReport(fmObject obj,DateTime first,DateTime second, 
                                                 ref MySqlConnection conn, double timeZone, long userGroupId, bool needGraph)
        {
                      
            
            fmFuelObjectInfo fuelInfoForObject = new fmFuelObjectInfo();

            fuelInfoForObject.objName = obj.Name;
            fuelInfoForObject.objUid = obj.Uid;
            
           

            // tmz is the gap between the report zone and the server's own UTC offset, so
            // ToLocalTime().AddHours(tmz) turns a stored UTC time into report-zone time. Example:
            // server at UTC+3 and timeZone 5 give tmz = 2, so 10:00 UTC becomes 13:00 and then
            // 15:00.
            double tmz = (first.ToLocalTime() - first).TotalHours;
            tmz = timeZone - tmz;
            FM_Address addr = new FM_Address();

            List<fmSensor> fuelsensors = new List<fmSensor>();
            
            fmCounterSensorClass FUEL_IPEK = null;
            fmCounterSensorClass FUELUR_IPEK = null;

            fmCounterSensorClass FUEL_R12 = null;
            fmCounterSensorClass FUELUR_R12 = null;

            bool isHaveCAN = false;
            bool LLS_is_add = false;
            bool ANALOG_is_add = false;
            // Picks which sensors get a report. Analog fuel sensors are added once when
            // summAnalogFuel is set and each on its own otherwise, and LLS sensors follow the same
            // rule with summLLS. StrelaD232, CAN fuel and CAN tank sensors are always added.
            // Counter sensors whose real type is fuel are handled by SensorId below.
            for(int i=0; i < obj.Sensors.Count; i++)
            {
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel)
                {
                    if (obj.summAnalogFuel)      
                    {
                        if (!ANALOG_is_add)
                        {
                            fuelsensors.Add(obj.Sensors[i]);
                            ANALOG_is_add = true;
                        }
                    }
                    else fuelsensors.Add(obj.Sensors[i]);
                }

                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_StrelaD232)
                {
                    fuelsensors.Add(obj.Sensors[i]);
                }

                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_LLS && 
                    ((fmLLSSensor)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_LLS)
                {
                    if (obj.summLLS)
                    {
                        if (!LLS_is_add)
                        {
                            fuelsensors.Add(obj.Sensors[i]);
                            LLS_is_add = true;
                        }
                    }
                    else fuelsensors.Add(obj.Sensors[i]);

                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Counter &&
                    ((fmCounterSensorClass)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_Fuel)
                {
                   // Ids 26 and 27 form one counter pair, and 47 and 48 form another. The first of
                   // each pair is always reported. The second is kept in a variable and passed to
                   // getFuelNew as the companion sensor.
                   if (obj.Sensors[i].SensorId == 26)
                    {
                        fuelsensors.Add(obj.Sensors[i]);
                        FUEL_IPEK = (fmCounterSensorClass)obj.Sensors[i];
                    }
                   if (obj.Sensors[i].SensorId == 27)
                   {
                       FUELUR_IPEK = (fmCounterSensorClass)obj.Sensors[i];
                       // Sensor 27 gets its own report only when neither it nor sensor 26 has
                       // useSub set. FUEL_IPEK is filled only once 26 has been passed in the loop,
                       // so if 27 comes earlier in Sensors the check sees null and adds 27
                       // regardless of 26.
                       if (!FUELUR_IPEK.useSub)
                       {
                           if (FUEL_IPEK == null || (FUEL_IPEK!=null && !FUEL_IPEK.useSub))
                             fuelsensors.Add(obj.Sensors[i]);
                       }
                   }
                   if (obj.Sensors[i].SensorId == 47)
                   {
                       fuelsensors.Add(obj.Sensors[i]);
                       FUEL_R12 = (fmCounterSensorClass)obj.Sensors[i];
                   }
                   if (obj.Sensors[i].SensorId == 48)
                   {
                       FUELUR_R12 = (fmCounterSensorClass)obj.Sensors[i];
                       if (!FUELUR_R12.useSub)
                       {
                           if (FUEL_R12 == null || (FUEL_R12 != null && !FUEL_R12.useSub))
                               fuelsensors.Add(obj.Sensors[i]);
                       }
                   }
                   
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuel)
                {
                    fuelsensors.Add(obj.Sensors[i]);
                    isHaveCAN = true;
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuelTank) fuelsensors.Add(obj.Sensors[i]);
            }
            // No fuel sensor means no report: the result has only name and uid and no database
            // query is made.
            if (fuelsensors.Count == 0) return fuelInfoForObject;

            try
            {

                DateTime start;
                DateTime stop;
                start = first;
                // Sets stop to the UTC instant of 23:59:59 on the report-zone day that contains
                // first. Example: first at 20:00 UTC with zone +5 is 01:00 of the next zone day,
                // so stop becomes 23:59:59 of that zone day, which is 18:59:59 UTC on that day.
                stop = start.ToLocalTime().AddHours(tmz);

                stop = new DateTime(stop.Year, stop.Month, stop.Day, 23, 59, 59);
                stop = stop.ToUniversalTime();
                stop = stop.AddHours(-tmz);
                bool cycle = true;

                int days_count = 0;

                // Maps a sensor id to the FuelStop level of the last day that was processed. Only
                // level sensors use it, so a day can start from the previous day's closing level.
                Hashtable lastfuel = new Hashtable();

                // Packets of the current day. The list is cleared at the end of each day, and the
                // day's boundary packets are added to it.
                List<Terminal_Paket> parking = new List<Terminal_Paket>();
                LanviNo.LanviNo scrut = new LanviNo.LanviNo();

                DateTime tt = DateTime.Now;  
                // Every packet of the whole period. It is used to detect fuelings once per sensor
                // and, at the end, for totalNormFuel.
                List<Terminal_Paket> trip = getAllPackets(obj, first, second, ref conn);

                if (needStopReport) return fuelInfoForObject;

                long curr_aver_speed = 0;
                for (int i = 0; i < trip.Count; i++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    Terminal_Paket pack = trip[i];
                    fmUtils.editTPExtPowerDepence(ref pack, obj);
                    // With summTeltCount set, counter 1 is turned into a running total over the
                    // whole period. Example: raw values 3, 4 and 5 become 3, 7 and 12.
                    if (obj.summTeltCount)
                    {
                        if (pack.ExtendedData != null)
                        {
                            curr_aver_speed += pack.ExtendedData.getCounter(1);
                            pack.ExtendedData.setCounter(1, curr_aver_speed);
                        }
                    }
                    trip[i] = pack;
                }
                if (needStopReport) return fuelInfoForObject;

                Hashtable alarmInFuel = new Hashtable(); //Сливы от сигнализации//
                for (int i = 0; i < fuelsensors.Count; i++)
                {
                    
                    if (needStopReport)
                    {
                        break;
                    }

                    // Fuelings and drains are detected once over the whole period with fixed
                    // settings 50, 200 and 5. Their times are then moved into the report zone so
                    // that later code can match them to each day's date.
                    fmFuelingDayReportClass alarmInFuelings = getFuelings(obj, fuelsensors[i], trip, 50, 200, 5, ref conn, false, userGroupId);
                    
                    for (int j = 0; j < alarmInFuelings.Fuelings.Count; j++)
                    {
                        alarmInFuelings.Fuelings[j].StartTime = alarmInFuelings.Fuelings[j].StartTime.ToLocalTime().AddHours(tmz);
                        alarmInFuelings.Fuelings[j].StopTime = alarmInFuelings.Fuelings[j].StopTime.ToLocalTime().AddHours(tmz);
                        alarmInFuelings.Fuelings[j].Time = alarmInFuelings.Fuelings[j].Time.ToLocalTime().AddHours(tmz);
                    }
                    // Keyed by SensorId, so a second selected sensor with the same id replaces the
                    // first one's entry.
                    alarmInFuel[fuelsensors[i].SensorId] = alarmInFuelings;
                }
                if (needStopReport) return fuelInfoForObject;



                while (cycle)
                {
                    // The first day begins at first, which may be mid-day, so the AddDays(1) at
                    // the end of the first pass would keep that odd time. At the second pass start
                    // is reset to midnight, and from then on each day spans 00:00 to 23:59:59 in
                    // the report zone.
                    if (days_count == 1)
                    {
                        // Midnight of the report-zone day that stop ends (stop itself is in UTC).
                        start = stop.ToLocalTime().AddHours(tmz).Date;
                        start = start.ToUniversalTime();
                        start = start.AddHours(-tmz);
                    }
                    
                        // The last day is cut at second, and cycle is cleared so the loop ends
                        // after this pass.
                        if (stop > second) 
                        {
                            stop = second;
                            cycle = false;
                        }
                        

                        // True when second falls before the current day's start, for example when
                        // second is earlier than first. No day is built in that case.
                        if (start > stop)
                        {
                           break;
                        }
                    if(needStopReport)
                    {
                        break;
                    }

                        List<Terminal_Paket> _trip = new List<Terminal_Paket>();

                        // Loads the raw rows of one day in time order. The bounds are passed as
                        // parameters formatted with fmServer.DateTimeFormat.
                        String sql_cmd = String.Format("select  * from fm_t{0} where eventtime >= @start and eventtime <= @stop order by eventtime asc",
                                                        obj.IMEI);
                        MySqlDataAdapter adap = new MySqlDataAdapter(sql_cmd, conn);
                        adap.SelectCommand.Parameters.AddWithValue("@start", start.ToString(fmServer.DateTimeFormat));
                        adap.SelectCommand.Parameters.AddWithValue("@stop", stop.ToString(fmServer.DateTimeFormat));
                        adap.SelectCommand.CommandTimeout = 120;
                        DataTable dtPack = new DataTable();
                        adap.Fill(dtPack);
                        tt = DateTime.Now;

                        List<Terminal_Paket> _trip_all = new List<Terminal_Paket>();
                        if (dtPack.Rows.Count > 0)
                        {
                            for (int i = 0; i < dtPack.Rows.Count; i++)
                            {
                                if (needStopReport)
                                {
                                    break;
                                }
                                try
                                {
                                    Terminal_Paket pak = new Terminal_Paket();
                                    // Rows that fail to decode are skipped. Any exception while
                                    // handling a row is swallowed, so one bad row does not stop
                                    // the day.
                                    bool parse_ok = parsePaket((byte[])dtPack.Rows[i]["paket"], obj, scrut, out pak);
                                    if (!parse_ok) continue;

                                    if (pak.GPSData != null)
                                    {
                                        pak.GPSData.Latitude = (double)dtPack.Rows[i]["lat"];
                                        pak.GPSData.Longitude = (double)dtPack.Rows[i]["lon"];
                                    }
                                    // From here on, packet times are in report-zone time, unlike
                                    // the times in trip.
                                    pak.Time = pak.Time.ToLocalTime().AddHours(tmz);

                                    fmUtils.editTPExtPowerDepence(ref pak, obj);
                                    
                                    parking.Add(pak);
                                    //Все пакеты без фильтрации подходят для расчета зажигания:
                                    _trip.Add(pak);
                                    _trip_all.Add(pak);
                                }
                                catch
                                {
                                }
                            
                            }
                            dtPack.Clear();
                        }
                        if (needStopReport)
                        {
                            break;
                        }

                        // Only parking is filtered for GPS jitter. _trip keeps every decoded
                        // packet and is what getFuelNew reads.
                        parking = obj.ExcludeGPSFluctuation(parking);

                        // A day with no usable packets gets no fmFuelDayInfo for any sensor, and
                        // the loop moves on to the next day.
                        if(parking.Count == 0)
                        {
                            parking.Clear();
                            start = start.AddDays(1);
                            stop = stop.AddDays(1);
                            days_count++;
                            dtPack = null;
                            adap = null;
                            continue;
                        }

                        // aver_speed is declared inside the day loop, so the running total of
                        // counter 1 starts again at zero each day.
                        long aver_speed = 0;
                        if (obj.summTeltCount)
                        {
                            // This loop adds every packet's counter 1 to the running total.
                            for (int i = 0; i < parking.Count;i++)
                            {
                                if(parking[i].ExtendedData!=null)
                                {
                                    parking[i].ExtendedData.setCounter(1,aver_speed+parking[i].ExtendedData.getCounter(1));
                                   aver_speed = parking[i].ExtendedData.getCounter(1);
                                }
                            }
                        }
                        DateTime start_odom,stop_odom;
                        // dist is getDistance's result divided by 1000. It is stored as the day's
                        // distance and used as the divisor for fuel per 100 units.
                        double dist = getDistance(parking, out start_odom,out stop_odom, obj, true) / 1000.0;
                        Terminal_Paket st_prk = null;

                        // Adds a packet at the start of the day that uses the first valid GPS fix,
                        // so moto hours and run time are measured from the day's start. If that
                        // fix was moving faster than correctSpeed, a zero-speed copy at the fix's
                        // own time is also put in front of it.
                        for (int i = 0; i < parking.Count;i++ )
                        {
                            if(parking[i].GPSData!=null && parking[i].GPSData.State == GPSstate.GPS_valid)
                            {
                                st_prk = new Terminal_Paket();
                                st_prk.Time = start.ToLocalTime().AddHours(tmz);
                                st_prk.GPSData = cloneShallow(parking[i].GPSData);
                                st_prk.PakType = parking[i].PakType;
                                st_prk.IOData = null;
                                if (st_prk.GPSData.Speed > obj.correctSpeed)
                                {
                                    Terminal_Paket zerop = new Terminal_Paket();
                                    // zerop shares the copied GPS data of st_prk, so the Speed set
                                    // here also changes st_prk but not the real packet.
                                    zerop.GPSData = st_prk.GPSData; zerop.PakType = st_prk.PakType;
                                    zerop.Time = parking[i].Time;
                                    zerop.GPSData.Speed = 0;
                                    zerop.IOData = null;
                                    st_prk.GPSData.Speed = 0;
                                    // Because zerop is inserted at 0 before st_prk is, the list
                                    // begins st_prk, zerop and then the day's real packets.
                                    parking.Insert(0, zerop);
                                }
                                break;
                            }
                        }
                        if (st_prk != null) parking.Insert(0, st_prk);

                        Terminal_Paket end_prk = null;
                        // Mirrors the start padding: adds a packet at the day's stop time with the
                        // last valid fix. When that fix was moving, a zero-speed copy is added
                        // first, so the list ends zerop, end_prk.
                        for (int i = parking.Count - 1; i >=0 ; i--)
                        {
                            if (parking[i].GPSData != null && parking[i].GPSData.State == GPSstate.GPS_valid)
                            {
                                end_prk = new Terminal_Paket();
                                end_prk.Time = stop.ToLocalTime().AddHours(tmz);

                                end_prk.GPSData = cloneShallow(parking[i].GPSData);
                                end_prk.PakType = parking[i].PakType;
                                end_prk.IOData = null;
                                if (end_prk.GPSData.Speed > obj.correctSpeed)
                                {
                                    Terminal_Paket zerop = new Terminal_Paket();
                                    zerop.GPSData = end_prk.GPSData; zerop.PakType = end_prk.PakType;
                                    zerop.Time = parking[i].Time;
                                    zerop.GPSData.Speed = 0;
                                    zerop.IOData = null;
                                    end_prk.GPSData.Speed = 0;
                                    parking.Add(zerop);
                                }
                                break;
                            }
                        }
                        if (end_prk != null) parking.Add(end_prk);

                        // Measured over the padded list, so idle time, which is moto time minus
                        // run time, covers the whole day.
                        TimeSpan motoTime = getMotoHours(obj,parking);

                        if (needStopReport)
                        {
                            break;
                        }
                        TimeSpan runTime = getRunTime(parking, obj);

                        // Norm fuel for the day is worked out from the packets and the idle time,
                        // which is motoTime minus runTime.
                        double normFuel = getNormFuel(obj,parking,motoTime-runTime);

                        for (int i = 0; i < fuelsensors.Count; i++)
                        {
                            if (needStopReport)
                            {
                                break;
                            }
                            fmFuelSensorInfo sInfo = fuelInfoForObject.getSensorInfo(fuelsensors[i].SensorId);
                              
                            sInfo.sensorId = fuelsensors[i].SensorId;
                            sInfo.sensorName = fuelsensors[i].Name;
                            
                            // Stores the whole-period fuelings for this sensor and replaces them
                            // again on each day. They are not filtered to the current day.
                            if (alarmInFuel.ContainsKey(fuelsensors[i].SensorId))
                                sInfo.fuelings = (fmFuelingDayReportClass)alarmInFuel[fuelsensors[i].SensorId];
                            

                            sInfo.sensType = fuelsensors[i].SensorType;
                            fmFuelDayInfo dayInfo = new fmFuelDayInfo();
                            // The day's date comes from stop in zone time. stop always falls on
                            // the day being built, while start on the first day can be any hour.
                            dayInfo.date = stop.ToLocalTime().AddHours(tmz).Date;
                            dayInfo.dist = dist;
                            dayInfo.norm_fuel = normFuel;
                            double FuelStart, FuelStop;
                            fmGraphInfoClass gi = null;
                            // Sensor 47 is given FUELUR_R12 as its companion. Every other sensor,
                            // including 26, is given FUELUR_IPEK, which is null unless sensor 27
                            // was found.
                            if (fuelsensors[i].SensorId == 26) //ИПЭК
                                dayInfo.fuel = getFuelNew(obj, fuelsensors[i], _trip, start, 50, 200, 5, false, out FuelStart, out FuelStop, FUELUR_IPEK, out gi, false, userGroupId, ref conn,out dayInfo.zapr, out dayInfo.sliv);
                            else
                            if (fuelsensors[i].SensorId == 47) //R12
                                dayInfo.fuel = getFuelNew(obj, fuelsensors[i], _trip, start, 50, 200, 5, false, out FuelStart, out FuelStop, FUELUR_R12, out gi, false, userGroupId, ref conn, out dayInfo.zapr, out dayInfo.sliv);
                            else
                                dayInfo.fuel = getFuelNew(obj, fuelsensors[i], _trip, start, 50, 200, 5, false, out FuelStart, out FuelStop, FUELUR_IPEK, out gi, false, userGroupId, ref conn, out dayInfo.zapr, out dayInfo.sliv);

                            if (FuelStart < 0)
                                FuelStart = 0;
                            // For level sensors, links this day to the previous one. A day with
                            // only zeros takes the previous closing level for both its start and
                            // stop. Otherwise the opening level is replaced by the previous
                            // closing level. Example: previous stop 120, today start 115, stop 90
                            // and fuel 25 give fuel 30 and start 120.
                            if (fuelsensors[i].SensorType != fmSensorTypeEnum.ST_CANFuel && fuelsensors[i].SensorType != fmSensorTypeEnum.ST_Counter)
                            {
                                if (lastfuel.ContainsKey(fuelsensors[i].SensorId))
                                {
                                    
                                    double ifuel_stop = (double)lastfuel[fuelsensors[i].SensorId];
                                    if (FuelStart == 0 && FuelStop == 0 && dayInfo.fuel == 0)
                                    {
                                        FuelStart = ifuel_stop;
                                        FuelStop = ifuel_stop;
                                    }
                                    if (ifuel_stop != 0 && FuelStart!=0)
                                    {
                                        dayInfo.fuel = dayInfo.fuel + (ifuel_stop - FuelStart);
                                        FuelStart = ifuel_stop;
                                    }
                                    
                                }
                                lastfuel[fuelsensors[i].SensorId] = FuelStop;
                            }

                            // already_accounted_fuel sums the sizes of today's drains (negative
                            // values), and need_add_summ sums today's fuelings (positive values).
                            double already_accounted_fuel = 0;
                            tt = DateTime.Now;
                            fmFuelingDayReportClass fuels = new fmFuelingDayReportClass();
                            if (alarmInFuel.ContainsKey(fuelsensors[i].SensorId))
                                fuels = (fmFuelingDayReportClass)alarmInFuel[fuelsensors[i].SensorId];

                            //Filter fuelings by current date
                            fmFuelingDayReportClass fuelings_by_date = new fmFuelingDayReportClass();
                            fuelings_by_date.Fuelings = new List<fmFuelingInfoClass>();
                            double need_add_summ=0;
                            // Only events whose zone-time date equals this day's date are counted.
                            // This works because their times were moved into the report zone when
                            // they were detected.
                            for (int j = 0; j < fuels.Fuelings.Count; j++)
                            {
                                if (fuels.Fuelings[j].Time.Date == dayInfo.date.Date)
                                {
                                    fuelings_by_date.Fuelings.Add(fuels.Fuelings[j]);
                                    if (fuels.Fuelings[j].Value < 0) already_accounted_fuel += Math.Abs(fuels.Fuelings[j].Value);
                                    else
                                        need_add_summ += fuels.Fuelings[j].Value;
                                }
                            }
                            
                            // For level sensors, the day's use is recomputed as opening level
                            // minus closing level plus fuel added. Example: start 120, stop 90 and
                            // a fueling of 50 give 80.
                            if(fuelsensors[i].SensorType!=fmSensorTypeEnum.ST_CANFuel && fuelsensors[i].SensorType!=fmSensorTypeEnum.ST_Counter)
                            dayInfo.fuel = FuelStart-FuelStop+need_add_summ;
                            
                            bool dayInfo_ready = true;
                            if (fuelsensors[i].SensorType != fmSensorTypeEnum.ST_CANFuel && fuelsensors[i].SensorType != fmSensorTypeEnum.ST_Counter)
                            {
                                // Drains are taken off the day's use only when the result stays
                                // positive. Example: 80 with a drain of 10 becomes 70, but 80 with
                                // a drain of 90 stays 80.
                                if (dayInfo.fuel - already_accounted_fuel > 0)
                                {
                                    dayInfo.fuel -= already_accounted_fuel;
                                    dayInfo_ready = true;
                                }
                            }
                            
                            // The type test covers every type the selection loop can add, so with
                            // a moto-hours sensor every fuel sensor goes through this block.
                            if (obj.hasMotoHoursSensor())
                            {
                                if (fuelsensors[i].SensorType == fmSensorTypeEnum.ST_Fuel ||
                                    fuelsensors[i].SensorType == fmSensorTypeEnum.ST_CANFuel || 
                                    fuelsensors[i].SensorType == fmSensorTypeEnum.ST_CANFuelTank ||
                                    fuelsensors[i].SensorType == fmSensorTypeEnum.ST_StrelaD232 ||
                                    fuelsensors[i].SensorType == fmSensorTypeEnum.ST_Counter ||
                                    fuelsensors[i].SensorType == fmSensorTypeEnum.ST_LLS)
                                {
                                    double park_fuel = 0;
                                    double holhod_fuel = 0;

                                    tt = DateTime.Now;
                                    getParkFuel(obj, fuelsensors[i], parking, out holhod_fuel, ref conn,fuels.Fuelings);
                                    dayInfo.holhod_fuel = holhod_fuel;
                                    if (dayInfo.holhod_fuel < 0) dayInfo.holhod_fuel = 0;
                                    // These clamps keep fuel at zero or more and keep idle fuel
                                    // between zero and the day's use. They apply only inside the
                                    // moto-hours branch.
                                    if (dayInfo.fuel < 0)
                                        dayInfo.fuel = 0;
                                    if (dayInfo.holhod_fuel > dayInfo.fuel) dayInfo.holhod_fuel = dayInfo.fuel;
                                    // For counter and CAN fuel sensors, the idle fuel from
                                    // getParkFuel is dropped. It is replaced by the sum of
                                    // getFuelNew over each idle interval that
                                    // getCounterHolostHodFuel finds in the padded day. Empty
                                    // intervals and zero results are skipped.
                                    if (fuelsensors[i].SensorType == fmSensorTypeEnum.ST_Counter || fuelsensors[i].SensorType == fmSensorTypeEnum.ST_CANFuel)
                                    {
                                        List<List<Terminal_Paket>> intervals_wait = new List<List<Terminal_Paket>>();
                                        getCounterHolostHodFuel(obj, parking, out intervals_wait,true);
                                        dayInfo.holhod_fuel = 0;
                                        double FuelStop1 = 0;
                                        

                                        for (int j = 0; j < intervals_wait.Count; j++)
                                        {
                                            if(intervals_wait[j].Count==0) continue;
                                            
                                            double tmp_hhf=0;
                                            double tmp_FuelStart = 0;
                                            if (fuelsensors[i].SensorId == 26) //ИПЭК
                                                tmp_hhf = getFuelNew(obj, fuelsensors[i], intervals_wait[j], start, 50, 200, 5, false, out tmp_FuelStart, out FuelStop1, FUELUR_IPEK, out gi, false, userGroupId, ref conn);
                                            else
                                            if (fuelsensors[i].SensorId == 47) //R12
                                                tmp_hhf = getFuelNew(obj, fuelsensors[i], intervals_wait[j], start, 50, 200, 5, false, out tmp_FuelStart, out FuelStop1, FUELUR_R12, out gi, false, userGroupId, ref conn);
                                            else
                                                tmp_hhf = getFuelNew(obj, fuelsensors[i], intervals_wait[j], start, 50, 200, 5, false, out tmp_FuelStart, out FuelStop1, FUELUR_IPEK, out gi, false, userGroupId, ref conn);

                                            if (tmp_FuelStart < 0)
                                                tmp_FuelStart = 0;
                                            
                                            if (tmp_hhf == 0)
                                            {
                                                continue;
                                            }
                                            dayInfo.holhod_fuel += tmp_hhf;
                                        }
                                    }

                                  
                                }
                            }
                            
                            tt = DateTime.Now; 
                            dayInfo.motoTime = motoTime;
                            // Idle moto time is clamped at zero, while park_time below keeps the
                            // raw difference and can be negative.
                            dayInfo.holostMotoTime = dayInfo.motoTime - runTime;
                            dayInfo.run_time = runTime;
                            if (dayInfo.holostMotoTime < new TimeSpan(0, 0, 0)) dayInfo.holostMotoTime = new TimeSpan(0, 0, 0);
                            
                            dayInfo.park_time = dayInfo.motoTime - runTime;
                            dayInfo.start_fuel = FuelStart;
                            dayInfo.stop_fuel = FuelStop;
                            // Fuel per 100 distance units, set only when dist is above zero.
                            // Example: 30 over a dist of 150 gives 20.
                            if (dist > 0)
                                dayInfo.dist_fuel = dayInfo.fuel / dist * 100.0;

                            // Without useRealHolostHod, idle fuel for level sensors is replaced by
                            // a rate estimate. Example: 1.5 idle hours times a MotoHoursFuel of 2
                            // gives 3.
                            if (!obj.useRealHolostHod && fuelsensors[i].SensorType != fmSensorTypeEnum.ST_CANFuel && fuelsensors[i].SensorType != fmSensorTypeEnum.ST_Counter)
                            {
                                dayInfo.holhod_fuel = dayInfo.holostMotoTime.TotalHours * 
                                                      obj.MotoHoursFuel;
                            }
                            
                          
                            // A day is added only if its date differs from the sensor's last
                            // stored day, so a date is never added twice in a row.
                            if (sInfo.days.Count == 0 || sInfo.days[sInfo.days.Count-1].date != dayInfo.date)
                                sInfo.days.Add(dayInfo);
                            
                            fuelInfoForObject.addSensorInfo(sInfo);
                        }
                        // Moves both bounds on one day. From the second pass on, start is at zone
                        // midnight because of the reset above.
                        parking.Clear();
                        start = start.AddDays(1);
                        stop = stop.AddDays(1);
                        days_count++;
                        dtPack = null;
                        adap = null;
                    }
  

                // The graph reloads every packet of the period and moves its times into the zone.
                // When counter summing is on, it builds the same running total of counter 1 as
                // above. A failure here is reported but keeps the report built so far.
                if (needGraph)
                {
                    try
                    {
                        List<Terminal_Paket> full_trip = new List<Terminal_Paket>();
                        if(fuelInfoForObject.sensorsInfo.Count > 0)
                        {
                            full_trip = getAllPackets(obj, first, second, ref conn);
                            long curr_av_sp = 0;
                           
                            for (int j = 0; j < full_trip.Count; j++)
                            {
                                Terminal_Paket pack = full_trip[j];
                                // pack is the same object as full_trip[j], so setting its Time
                                // changes the list entry itself.
                                pack.Time = full_trip[j].Time.ToLocalTime().AddHours(tmz);
                                if (obj.summTeltCount)
                                {
                                    if (full_trip[j].ExtendedData != null)
                                    {
                                        curr_av_sp += full_trip[j].ExtendedData.getCounter(1);
                                        full_trip[j].ExtendedData.setCounter(1, curr_av_sp);
                                    }
                                }
                            }
                        }

                        for (int i = 0; i < fuelInfoForObject.sensorsInfo.Count; i++)
                        {
                            fmSensor sens_tmpH = obj.getSensor(fuelInfoForObject.sensorsInfo[i].sensorId);
                            fmCounterSensorClass sens_tmpUR = null;
                            // The graph for sensor 26 or 47 gets its paired sensor 27 or 48.
                            // getSensor's result is cast to the counter class.
                            if (sens_tmpH.SensorId == 26) sens_tmpUR = (fmCounterSensorClass)obj.getSensor(27);
                            if (sens_tmpH.SensorId == 47) sens_tmpUR = (fmCounterSensorClass)obj.getSensor(48);
                            fmGraphInfoClass gi = new fmGraphInfoClass();
                            
                            // start here is whatever value the day loop left, which is one day
                            // past the last day processed.
                            getGraphFuel(obj, sens_tmpH, full_trip, start, 50, 200, 5, false, sens_tmpUR, out gi);
                            fuelInfoForObject.sensorsInfo[i].graphInfo = gi;
                        }
                       
                    }
                    catch (Exception ex)
                    {
                        fmServer.OnError(ex);
                    }
                }
                // Sums motoTime minus run_time over each sensor's stored days and turns that total
                // idle time into a norm-fuel total over the whole trip.
                for (int i = 0; i < fuelInfoForObject.sensorsInfo.Count; i++)
                {
                    TimeSpan totalIdleTime = new TimeSpan();
                    for (int j = 0; j < fuelInfoForObject.sensorsInfo[i].days.Count;j++)
                    {
                        totalIdleTime += fuelInfoForObject.sensorsInfo[i].days[j].motoTime -
                                     fuelInfoForObject.sensorsInfo[i].days[j].run_time;
                    }

                    fuelInfoForObject.sensorsInfo[i].totalNormFuel = getNormFuel(obj, trip, totalIdleTime);
                }

            }
            catch (Exception ex)
            {
                // Any failure in the main body discards the report, so callers must handle null.
                fuelInfoForObject = null;
                fmServer.OnError(ex);

            }

            return fuelInfoForObject;
        }
        /// <summary>
        /// Splits graph points into two matching lists of X and Y values. A null list gives two
        /// empty lists. If an error occurs midway, the lists keep the points read before the
        /// failure.
        /// </summary>
        private void getGraphPoints(List<fmGraphPointClass> points, out List<object> xVals, 
                                   out List<double> yVals)
        {
            xVals = new List<object>();
            yVals = new List<double>();

            if (points == null) return;
            try
            {
                for (int i = 0; i < points.Count; i++)
                {
                    xVals.Add(points[i].X);
                    yVals.Add(points[i].Y);
                }

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
        /// <summary>
        /// Encodes the image as BMP in memory and disposes the caller's image when it succeeds. It
        /// returns null for a null image or when encoding fails.
        /// </summary>
        private byte[] ImageToBytes_MemStream(Image bmp)
        {
            if (bmp == null) return null;

            byte[] picture_out = null;
            try
            {

                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                // GetBuffer returns the stream's internal array, whose length can be greater than
                // the number of bytes written.
                picture_out = ms.GetBuffer();


                bmp.Dispose();

                ms.Close();


            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            return picture_out;
        }

        /// <summary>
        /// Builds a one-entry list with the object's parking stops between first and second, each
        /// tagged with moto time during the stop. Only rows whose coordtype matches '1__' and that
        /// carry a valid GPS fix are used. It returns an empty list when stopped early and null on
        /// failure.
        /// </summary>
        public List<fmParkingDayReportClass> getObjectParkingReport(fmObject obj, ref MySqlConnection conn,
                                                    DateTime first, DateTime second, double timeZone,
                                                    bool SearchOutPoints, ref FM_Address addr,  long userGroupID)
        {
            List<fmParkingDayReportClass> result = new List<fmParkingDayReportClass>();
            if (needStopReport) return result;
            
            
            List<Terminal_Paket> trip = new List<Terminal_Paket>();

            // Same zone shift as in the fuel report: ToLocalTime().AddHours(tmz) gives report-zone
            // time.
            double tmz = (first.ToLocalTime() - first).TotalHours;
            tmz = timeZone - tmz;

            //ПОлучим предыдущий пакет для того чтобы точнее высчитать стоянку
            string sql_cmd = String.Format("select  * from fm_t{0} where eventtime < @first and coordtype like '1__' order by eventtime desc limit 1",
                                          obj.IMEI);

            MySqlDataAdapter adap = new MySqlDataAdapter(sql_cmd, conn);
            adap.SelectCommand.Parameters.AddWithValue("@first", first.ToString(fmServer.DateTimeFormat));
            List<fmTrackPoint> points = new List<fmTrackPoint>();
            DataTable dtPack = new DataTable();
            LanviNo.LanviNo scrut = new LanviNo.LanviNo();

            try
            {
                // The LIKE pattern keeps only rows whose coordtype is '1' followed by exactly two
                // more characters.
                sql_cmd = String.Format("select * from fm_t{0} where eventtime between @first and @second and coordtype like '1__' order by eventtime",
                                         obj.IMEI);

                MySqlDataAdapter adap1 = new MySqlDataAdapter(sql_cmd, conn);
                adap1.SelectCommand.Parameters.AddWithValue("@first", first.ToString(fmServer.DateTimeFormat));
                adap1.SelectCommand.Parameters.AddWithValue("@second", second.ToString(fmServer.DateTimeFormat));
                DataTable dtPack1 = new DataTable();
                adap1.Fill(dtPack1);
                
                bool firstOne = true;
                LanviNo.LanviNo scrut1 = new LanviNo.LanviNo();

                for (int i = 0; i < dtPack1.Rows.Count; i++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    Terminal_Paket pak = new Terminal_Paket();
                    bool parse_ok = parsePaket((byte[])dtPack1.Rows[i]["paket"], obj, scrut1, out pak);
                    if (!parse_ok) continue;
                    
                    // Packets without a valid fix are dropped before anything else, so parking
                    // detection sees only positioned points.
                    if (pak.GPSData != null && pak.GPSData.State == GPSstate.GPS_valid)
                    {
                        pak.GPSData.Latitude = (double)dtPack1.Rows[i]["lat"];
                        pak.GPSData.Longitude = (double)dtPack1.Rows[i]["lon"];
                        pak.Time = pak.Time.ToLocalTime().AddHours(tmz);
                        
                        if (firstOne)
                        {
                            firstOne = false;
                        }
                        trip.Add(pak);
                    }
                }

                if (needStopReport) return result;
                sql_cmd = String.Format("select  * from fm_t{0} where eventtime > @second and coordtype like '1__' order by eventtime asc limit 1",
                                          obj.IMEI);

                adap = new MySqlDataAdapter(sql_cmd, conn);
                adap.SelectCommand.Parameters.AddWithValue("@second", second.ToString(fmServer.DateTimeFormat));
                dtPack = new DataTable();

                // The track is filtered for jitter and then simplified with smallingRoute before
                // parking detection.
                trip = obj.ExcludeGPSFluctuation(trip);
                trip = smallingRoute(trip, obj);
                double corr_speed = obj.correctSpeed;
                double corr_dist = obj.correctDist;
               
                    fmParkingClass parke = new fmParkingClass();
                    fmAlarmFilterClass alarm = new fmAlarmFilterClass();
                    if (needStopReport) return result;
                    // Stops are detected with the object's correctSpeed threshold, using the
                    // report bounds moved into zone time.
                    alarm.getParking(obj, trip,corr_speed, out parke,ref conn,true, ref addr, first.ToLocalTime().AddHours(tmz),
                                                                       second.ToLocalTime().AddHours(tmz),userGroupID);

                    for (int i = 0; i < parke.Parking.Count;i++ )
                    {
                        // Stop times are in zone time, so subtracting timeZone moves them back to
                        // the stored scale before the packets of each stop are loaded. Moto hours
                        // over those packets give parkWithMoto.
                        List<Terminal_Paket> interv = getAllPackets(obj, parke.Parking[i].StartTime.AddHours(-timeZone), parke.Parking[i].StopTime.AddHours(-timeZone), ref conn);
                        parke.Parking[i].parkWithMoto = getMotoHours(obj, interv);
                    }
                    // The list always holds one entry, stamped with the current time rather than a
                    // report day.
                    fmParkingDayReportClass pdrc = new fmParkingDayReportClass(DateTime.Now,parke);
                    result.Add(pdrc);

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Finds fuelings and drains over the whole range for the object's level sensors and joins
        /// them into one list. period, start_range and epsilon are passed straight to getFuelings.
        /// It returns an empty result when there is no matching sensor or when stopped early, and
        /// null on failure.
        /// </summary>
        public fmFuelingDayReportClass getFuelingReport(fmObject obj, ref MySqlConnection conn, DateTime first,
                                                        DateTime second, double timeZone, int period,
                                                        int start_range, int epsilon, long userGroupID)
        {
            fmFuelingDayReportClass result = new fmFuelingDayReportClass();
            List<fmSensor> fuelsensors = new List<fmSensor>();
            
            double tmz = (first.ToLocalTime() - first).TotalHours;
            tmz = timeZone - tmz;
            bool ANALOG_is_add = false;
            bool LLS_is_add = false;

            // Same selection rules as the fuel report, except that counter and CAN fuel sensors
            // are not taken, so only analog, CAN tank, StrelaD232 and LLS sensors are searched.
            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                if (needStopReport)
                {
                    break;
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel)
                {
                    if (obj.summAnalogFuel)      
                    {
                        if (!ANALOG_is_add)
                        {
                            fuelsensors.Add(obj.Sensors[i]);
                            ANALOG_is_add = true;
                        }
                    }
                    else fuelsensors.Add(obj.Sensors[i]);

                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuelTank) fuelsensors.Add(obj.Sensors[i]);

                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_StrelaD232)
                {
                    fuelsensors.Add(obj.Sensors[i]);
                }
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_LLS &&
                    ((fmLLSSensor)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_LLS)
                {
                    if (obj.summLLS)
                    {
                        if (!LLS_is_add)
                        {
                            fuelsensors.Add(obj.Sensors[i]);
                            LLS_is_add = true;
                        }
                    }
                    else 
                    fuelsensors.Add(obj.Sensors[i]);
                }
            }
            if (fuelsensors.Count == 0) return result;

            if (needStopReport) return result;
            List<Terminal_Paket> trip = new List<Terminal_Paket>();
            List<Terminal_Paket> parking = new List<Terminal_Paket>();
            try
            {

                // The whole range is read in one query rather than day by day.
                String sql_cmd = String.Format("select  * from fm_t{0} where eventtime between @first and @second order by eventtime",
                                        obj.IMEI);
                MySqlDataAdapter adap = new MySqlDataAdapter(sql_cmd, conn);
                adap.SelectCommand.Parameters.AddWithValue("@first", first.ToString(fmServer.DateTimeFormat));
                adap.SelectCommand.Parameters.AddWithValue("@second", second.ToString(fmServer.DateTimeFormat));
                DataTable dtPack = new DataTable();
                adap.Fill(dtPack);
                LanviNo.LanviNo scrut = new LanviNo.LanviNo();

                for (int i = 0; i < dtPack.Rows.Count; i++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    Terminal_Paket pak = new Terminal_Paket();
                    bool parse_ok = parsePaket((byte[])dtPack.Rows[i]["paket"], obj, scrut, out pak);
                    if (!parse_ok) continue;
                    
                       
                    if (pak.GPSData != null)
                    {
                        pak.GPSData.Latitude = (double)dtPack.Rows[i]["lat"];
                        pak.GPSData.Longitude = (double)dtPack.Rows[i]["lon"];
                    }
                    // Packet times are moved into the report zone before detection, unlike the
                    // whole-period pass in getObjectFuelReport.
                    pak.Time = pak.Time.ToLocalTime().AddHours(tmz);

                    fmUtils.editTPExtPowerDepence(ref pak, obj);
                    trip.Add(pak);
                }
                if (needStopReport) return result;

                //Удаляем фильтруем трафик
                trip = obj.ExcludeGPSFluctuation(trip);

                for (int i = 0; i < fuelsensors.Count; i++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    // Events are appended in sensor order, so the joined list is grouped by sensor
                    // and not sorted by time.
                    fmFuelingDayReportClass tmp = getFuelings(obj, fuelsensors[i], trip, period, start_range, epsilon, ref conn, false, userGroupID);
                    if (tmp.Fuelings.Count > 0)
                        result.Fuelings.AddRange(tmp.Fuelings);
                }

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                // An error discards the partial list and returns null.
                result = null;
            }
            return result;
        }
    }
}
