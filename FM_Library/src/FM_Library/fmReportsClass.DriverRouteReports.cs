/*
 * Builds report data from vehicle GPS packets and database rows: fuel used over a packet list, a
 * per-trip route report for one object, and two per-driver route reports that match the driver's
 * RFID reads to planned trips. Each route-based method follows the same path. It reads
 * transportation rows from MySQL, loads the route with fmRouteClass.load, and rebuilds the route's
 * startTime, endTime and start_times from those rows. It then calls getPostAlarms to get trip
 * entries, and enriches each entry with packets, parking stops and identifications. The driver
 * reports share the caller's objIdentifyes hashtable, which caches getDriversReport output per
 * object uid across calls. needStopReport is checked inside the loops to stop early. Exceptions go
 * to fmServer.OnError, and whatever was collected so far is returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using MySql.Data;
using System.Runtime.CompilerServices;
using System.Data;
using LanviNo;
using FM_Library;
using System.Windows.Forms;
namespace FM_Library
{
    public partial class fmReportsClass
    {
        #region Все подряд, без разбора !!!!

        #region Получение топлива
        //возварщает потраченное топливо
        public double getFuel(List<Terminal_Paket> pkts, fmObject obj, ref MySqlConnection conn)
        {
            // Returns the fuel used over pkts as the sum over the object's chosen fuel sensors. It
            // returns 0 when no sensor qualifies, and the sum reached so far if an exception is
            // thrown partway.
            double fuel = 0;
            try
            {
                bool success = false;
               
                fmGraphInfoClass temp = new fmGraphInfoClass();

                List<fmSensor> fuelSensors = new List<fmSensor>();

                fmCounterSensorClass fuelDrainCounter = null;
                fmCounterSensorClass fuelFillCounter = null;
                                
                bool canFound = false;

                // Each has...() call returns a count, so a flag is true when at least one source
                // of that kind exists. The flags decide which sensor kinds are left out below.
                bool hasFillCounter = obj.hasFuelCounter() > 0; 
                bool hasFuelRS232 = obj.hasFuelRS232() > 0;
                bool hasFuelCAN = obj.hasFuelCAN() > 0;
                bool hasFuelTankCAN = obj.hasFuelTankCAN() > 0;

                // When summAnalogFuel or summLLS is set, these flags let only the first analog
                // fuel sensor or the first LLS sensor into the list.
                bool fuelAlreadyAdd = false;
                bool lleAlreadyAdd = false;

                #region Цикл по датчикам
                for (int i = 0; i < obj.Sensors.Count; i++)
                {
                    // Analog fuel sensors qualify only when the object has no fuel counter, RS232,
                    // CAN fuel or CAN tank source. For example, an object with one CAN fuel source
                    // never uses its analog sensors.
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel 
                        )
                    {
                        if (!hasFillCounter && !hasFuelRS232 && !hasFuelCAN && !hasFuelTankCAN)
                        {
                            if (obj.summAnalogFuel)
                            {
                                if (!fuelAlreadyAdd)
                                {
                                    fuelSensors.Add(obj.Sensors[i]);
                                    fuelAlreadyAdd = true;
                                }
                            }
                            else
                            {
                                fuelSensors.Add(obj.Sensors[i]);
                            }
                        }
                    }

                    // StrelaD232 sensors are dropped by a fuel counter or a CAN fuel source, but
                    // not by RS232 or CAN tank sources.
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_StrelaD232 
                        )
                    {
                        if (!hasFillCounter && !hasFuelCAN)
                            fuelSensors.Add(obj.Sensors[i]);
                    }
                    
                    // Only LLS sensors whose realSensorType is also ST_LLS are taken, under the
                    // same counter and CAN fuel exclusions as StrelaD232.
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_LLS &&
                        ((fmLLSSensor)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_LLS
                        )
                    {
                        if (!hasFillCounter && !hasFuelCAN)
                        {
                            if (obj.summLLS)
                            {
                                if (!lleAlreadyAdd)
                                {
                                    fuelSensors.Add(obj.Sensors[i]);
                                    lleAlreadyAdd = true;
                                }
                            }
                            else
                            {
                                fuelSensors.Add(obj.Sensors[i]);
                            }
                        }
                    }

                    // Counter sensors whose real type is ST_Fuel are checked without any of the
                    // flags above. Ids 26 and 47 are always added. Ids 27 and 48 are also
                    // remembered as the drain and fill counters, and added to the list only when
                    // useSub is false.
                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Counter && 
                        ((fmCounterSensorClass)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_Fuel)
                    {
                        if (obj.Sensors[i].SensorId == 26 || obj.Sensors[i].SensorId == 47 )
                            fuelSensors.Add(obj.Sensors[i]);
                       
                        if (obj.Sensors[i].SensorId == 27)
                        {
                            // If more than one sensor carries id 27, the last one seen becomes
                            // fuelDrainCounter. The same holds for id 48 and fuelFillCounter.
                            fuelDrainCounter = (fmCounterSensorClass)obj.Sensors[i];
                            if (!((fmCounterSensorClass)obj.Sensors[i]).useSub)
                                fuelSensors.Add(obj.Sensors[i]);
                        }

                        if (obj.Sensors[i].SensorId == 48)
                        {
                            fuelFillCounter = (fmCounterSensorClass)obj.Sensors[i];
                            if (!((fmCounterSensorClass)obj.Sensors[i]).useSub)
                                fuelSensors.Add(obj.Sensors[i]);
                        }
                    }

                    if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuel)
                    {
                        // CAN fuel sensors are blocked only by a fuel counter. canFound records
                        // whether at least one was actually added.
                        if( !hasFillCounter )
                        {
                            fuelSensors.Add(obj.Sensors[i]);
                            canFound = true;
                        }
                    }
                }

                // CAN tank sensors are a fallback, read in a second pass only when no CAN fuel
                // sensor was added. That includes the case where a fuel counter blocked the CAN
                // fuel sensors, because hasFuelTankCAN plays no part here.
                if(!canFound)
                {
                    for (int i = 0; i < obj.Sensors.Count; i++)
                        if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                            fuelSensors.Add(obj.Sensors[i]);
                }
                #endregion

                // With an empty sensor list the method returns 0 without reading the packets.
                if (fuelSensors.Count == 0)
                    success = false;
                else
                    success = true;

                if (!success)
                    return 0;

              
                double fillFuel = 0;
                double dialogFuel = 0;
                
                
                // Each sensor's fuel is added, so the result is the sum over the sensors chosen.
                // fillFuel and dialogFuel are not used.
                for (int i = 0; i < fuelSensors.Count; i++)
                {
                    // fmServer.useNewFuelCount chooses between the getFuel overload and
                    // getFuelNew. Both receive the same pkts, DateTime.Now and numeric arguments,
                    // and only getFuelNew gets the connection. Sensor 47 is paired with
                    // fuelFillCounter. Every other sensor is paired with fuelDrainCounter, which
                    // stays null when no id 27 counter was found.
                    if (!fmServer.useNewFuelCount)
                    {
                        if (fuelSensors[i].SensorId == 47 )
                            fuel += getFuel(obj,
                                         fuelSensors[i],
                                         pkts,
                                         DateTime.Now,
                                         50,
                                         200,
                                         5,
                                         false,
                                         out fillFuel,
                                         out dialogFuel,
                                         fuelFillCounter,
                                         out temp,
                                         false);
                        else
                            fuel += getFuel(obj,
                                        fuelSensors[i],
                                        pkts,
                                        DateTime.Now,
                                        50,
                                        200,
                                        5,
                                        false,
                                        out fillFuel,
                                        out dialogFuel,
                                        fuelDrainCounter,
                                        out temp,
                                        false);
                    }
                    else
                    {
                        if (fuelSensors[i].SensorId == 47)
                            fuel += getFuelNew(obj,
                                         fuelSensors[i],
                                         pkts,
                                         DateTime.Now,
                                         50,
                                         200,
                                         5,
                                         false,
                                         out fillFuel,
                                         out dialogFuel,
                                         fuelFillCounter,
                                         out temp,
                                         false,
                                         0,
                                         ref conn);
                        else
                            fuel += getFuelNew(obj,
                                        fuelSensors[i],
                                        pkts,
                                        DateTime.Now,
                                        50,
                                        200,
                                        5,
                                        false,
                                        out fillFuel,
                                        out dialogFuel,
                                        fuelDrainCounter,
                                        out temp,
                                        false,
                                        0,
                                        ref conn);
                    }


                    if (fillFuel < 0)
                        fillFuel = 0;
                }

            }
            catch (Exception ex)
            {
                // The error is reported rather than rethrown, so the caller receives the fuel
                // summed before the failure.
                fmServer.OnError(ex);
            }

            return fuel;
        }
        #endregion


        public List<fmRouteReportInfo> getRouteReport(fmObject obj, DateTime first, DateTime second, ref MySqlConnection conn)
        {
            // Returns one fmRouteReportInfo per trip that getPostAlarms finds on each
            // transportation of obj. Each trip gets distance, fuel, norm rate, carrier name,
            // podacha and lateness. The list is empty when the period holds fewer than two GPS
            // packets.
            List<fmRouteReportInfo> res = new List<fmRouteReportInfo>();

            FM_Address address = new FM_Address();

            try
            {
                // These packets span the whole first..second period and are passed to
                // getPostAlarms for every route. Distance and fuel are later computed from packets
                // reloaded for each trip's own times.
                List<Terminal_Paket> allPackets = getGPSPackets(obj, first, second, ref conn);

                if (allPackets.Count <= 1)
                    return res;

                //ищем все рейсы объекта
                MySqlDataAdapter daRoutes = new MySqlDataAdapter(string.Format("select t1.id_route as uid, t1.rate as rate, t1.start_time as st ,t1.stop_time as en, t4.name as name, t1.uid as tr_uid from fm_transportations as t1, fm_transpobjects as t2, fm_carrierobjects as t3, fm_carrier as t4 where t2.id_object={0} and t2.id_transp=t1.uid and t3.id_object={0} and t4.uid=t3.id_carrier", obj.Uid, first.ToString(fmServer.DateTimeFormat)), conn);
                // The rows are the transportations linked to obj, joined with each carrier linked
                // to obj. Each row gives the route uid, rate, start and stop, carrier name and the
                // transportation uid used for the flight times.
                DataTable route_table = new DataTable();
                daRoutes.Fill(route_table);

                for (int i = 0; i < route_table.Rows.Count; i++)
                {
                    // Rows whose route cannot be loaded are skipped. For the rest, the route's
                    // startTime and endTime are overwritten with this transportation's times
                    // before getPostAlarms runs.
                    fmRouteClass rr = fmRouteClass.load(Convert.ToInt64(route_table.Rows[i]["uid"]));
                    if (rr == null)
                        continue;

                    rr.startTime = Convert.ToDateTime(route_table.Rows[i]["st"]);
                    rr.endTime = Convert.ToDateTime(route_table.Rows[i]["en"]);

                    #region Расчет всех рейсов
                    // start_times is cleared and refilled from fm_transpflights, so it holds only
                    // this transportation's flight times. If needStopReport breaks this loop, the
                    // route goes on with the times read so far.
                    MySqlDataAdapter da_times = new MySqlDataAdapter(string.Format("select time from fm_transpflights where id_transp={0}", route_table.Rows[i]["tr_uid"]), conn);
                    DataTable dt_times = new DataTable();
                    da_times.Fill(dt_times);
                    rr.start_times.Clear();
                    for (int t = 0; t < dt_times.Rows.Count; t++)
                    {
                        if (needStopReport)
                        {
                            break;
                        }
                        // DateTime.Parse reads the value's string form using the current culture.
                        rr.start_times.Add(DateTime.Parse(dt_times.Rows[t]["time"].ToString()));
                    }

                    List<fmRouteReportInfo> temp = new List<fmRouteReportInfo>();
                    
                    // getPostAlarms fills temp with the trip entries for this route over
                    // allPackets. The loop below completes each entry.
                    rr.getPostAlarms(allPackets, obj, out temp);
                    
                    #region drop by time
                    for (int j = 0; j < temp.Count; j++)
                    {
                        // Alarms and visited points are put in time order. Visited points are then
                        // discarded when the route has showInEvent off.
                        temp[j].alarms = sortAlarmByTime(temp[j].alarms);
                        temp[j].visitedPoints = sortAlarmByTime(temp[j].visitedPoints);

                        if (!rr.showInEvent)
                            temp[j].visitedPoints.Clear();

                        // Packets are reloaded from the trip's begTime to endTime with
                        // getAllPackets, so distance and fuel cover only that trip.
                        List<Terminal_Paket> pktsCur = getAllPackets(obj, temp[j].begTime, temp[j].endTime, ref conn);
                        long startMilage = 0;
                        // With summed counters, each packet's counter 1 gets the previous packet's
                        // value added. Counter 1 is then made cumulative before the distance is
                        // measured. The last packet is included.
                        if (obj.summTeltCount)
                        {
                            for (int k = 0; k < pktsCur.Count; k++)
                            {
                                if (pktsCur[k].ExtendedData != null)
                                {
                                    pktsCur[k].ExtendedData.setCounter(1,
                                        startMilage + pktsCur[k].ExtendedData.getCounter(1));
                                    startMilage = pktsCur[k].ExtendedData.getCounter(1);
                                }
                            }
                        }
                        DateTime dt1;
                        DateTime dt2;
                        // The getDistance result is divided by 1000, so a return of 12500 is
                        // stored as 12.5. The dt1 and dt2 outputs are not used.
                        temp[j].dist = getDistance(pktsCur, out dt1, out dt2, obj, true) / 1000;
                        // Fuel for the trip follows the sensor rules of getFuel above. Rate and
                        // carrier name come from the transportation row, and routeMinDiff comes
                        // from the route.
                        temp[j].fuel = getFuel(pktsCur, obj, ref conn);
                        temp[j].normRate = Convert.ToInt32(route_table.Rows[i]["rate"]);
                        temp[j].carrier_name = route_table.Rows[i]["name"].ToString();
                        temp[j].routeMinDiff = rr.minDiffMinutes;

                        #region Расчет подачи за транспортное средство

                        #region Подача
                        // This inner try keeps a failure here local: it logs "Podacha", and the
                        // entry is still added with the values already set.
                        try
                        {
                            //подача
                            fmAlarmFilterClass alarmFilter = new fmAlarmFilterClass();
                            fmParkingClass parking = new fmParkingClass();
                            // Parking stops are found in the GPS packets between
                            // arriveInFirstPointTime and begTime, using the object's correctSpeed.
                            alarmFilter.getParking(obj, getGPSPackets(obj, temp[j].arriveInFirstPointTime, temp[j].begTime, ref conn), (double)obj.correctSpeed, out parking, ref conn, false, ref address, temp[j].arriveInFirstPointTime, temp[j].begTime, 0, false);


                            // Scanning from the last stop backward takes the latest stop lasting
                            // at least 5 minutes. For example, with a 7-minute stop followed by a
                            // 3-minute stop, the 3-minute one is skipped and podacha becomes the
                            // 7-minute stop's StartTime. If no stop qualifies, podacha keeps its
                            // prior value.
                            for (int p = parking.Parking.Count - 1; p >= 0; p--)
                            {
                                //если стоянка от 5 минут, то считаем что это подача
                                if ((parking.Parking[p].StopTime - parking.Parking[p].StartTime).TotalMinutes >= 5)
                                {
                                    temp[j].podacha = parking.Parking[p].StartTime;
                                    break;
                                }
                            }

                            // plan_podacha is bringTime minutes before planBegTime. For example, a
                            // plan of 08:00 with bringTime 15 gives 07:45.
                            temp[j].plan_podacha = temp[j].planBegTime.AddMinutes(-rr.bringTime);

                            TimeSpan deviation = new TimeSpan();

                            // Only lateness counts: an early podacha leaves the deviation at zero.
                            // Anything under one minute is also zeroed, and the int cast
                            // truncates. For example, 07:52:30 against 07:45 gives 7.5 minutes,
                            // stored as 7.
                            if (temp[j].podacha > temp[j].plan_podacha)
                                deviation = temp[j].podacha - temp[j].plan_podacha;

                            if (deviation.TotalMinutes < 1)
                                deviation = new TimeSpan();

                            temp[j].opozdMinutes = (int)deviation.TotalMinutes;
                        }
                        catch (Exception ex)
                        {
                            fmServer.AddToLog("Podacha");
                            fmServer.OnError(ex);
                        }
                        #endregion

                        #endregion
                    }
                    #endregion

                    // All trips of this transportation are appended in the order getPostAlarms
                    // produced them.
                    res.AddRange(temp);
                    #endregion
                }

            }
            catch (Exception ex)
            {
                // On a failure outside the podacha block, the trips gathered so far are returned.
                fmServer.OnError(ex);
            }

            return res;

        }


        public fmDriverRouteIdentInfo getRouteDriverReport(fmDriver driver, DateTime first, DateTime second, ref MySqlConnection conn, long userGroupId, ref Hashtable objIdentifyes)
        {
            // Lists the trips of every route the driver was registered on in first..second, with
            // the driver's RFID reads found on each trip's vehicle. The header fields are copied
            // from driver before any query, so they are set even when nothing else is found.
            fmDriverRouteIdentInfo res = new fmDriverRouteIdentInfo();
            res.uid = driver.uid;
            res.name = driver.fio;
            res.prof = driver.getProfName();
            res.rfid = driver.rfid;
            try
            {
                // The four conditions match any registration that starts or ends inside the
                // period, or that covers either end of it. For example, a registration from 06:00
                // to 20:00 matches a period of 08:00 to 09:00 through the third condition.
                string query = string.Format("select route from fm_driverreg where ((starttime between '{0}' and '{1}') or (stoptime between '{0}' and '{1}') or ('{0}' between starttime and stoptime) or ('{1}' between starttime and stoptime)) and driver={2} order by starttime asc", first.ToString(fmServer.DateTimeFormat), second.ToString(fmServer.DateTimeFormat), driver.uid);
                MySqlDataAdapter da_dr = new MySqlDataAdapter(query, conn);
                DataTable temp_dt = new DataTable();
                da_dr.Fill(temp_dt);

                for (int i = 0; i < temp_dt.Rows.Count; i++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    // The same overlap test selects the route's transportations. Each row is one
                    // vehicle of one transportation, so a transportation with two vehicles gives
                    // two rows.
                    string query_transp = string.Format("select t2.id_object, t2.id_transp,t1.start_time as st, t1.stop_time as en from fm_transportations as t1, fm_transpobjects as t2 where t1.id_route={0} and t1.uid=t2.id_transp and ((t1.start_time between '{1}' and '{2}') or (t1.stop_time between '{1}' and '{2}') or ('{1}' between t1.start_time and t1.stop_time) or ('{2}' between t1.start_time and t1.stop_time))", temp_dt.Rows[i]["route"], first.ToString(fmServer.DateTimeFormat), second.ToString(fmServer.DateTimeFormat));
                    MySqlDataAdapter da_transp = new MySqlDataAdapter(query_transp, conn);
                    DataTable temp_transp = new DataTable();
                    da_transp.Fill(temp_transp);

                    for (int j = 0; j < temp_transp.Rows.Count; j++)
                    {
                        if (needStopReport)
                        {
                            break;
                        }
                        // The route is loaded again for each row. Its startTime, endTime and
                        // start_times are overwritten below, so a fresh copy keeps one
                        // transportation's values from carrying into the next.
                        fmRouteClass rr = fmRouteClass.load(Convert.ToInt64(temp_dt.Rows[i]["route"]));
                        if (rr == null)
                            continue;

                        fmObject obj = new fmObject();

                        obj.Uid = Convert.ToInt64(temp_transp.Rows[j]["id_object"]);
                        // Rows whose object fails to load are skipped.
                        if (!obj.loadObject(ref conn))
                            continue;
                        rr.startTime = Convert.ToDateTime(temp_transp.Rows[j]["st"]);
                        rr.endTime = Convert.ToDateTime(temp_transp.Rows[j]["en"]);
                        MySqlDataAdapter da_times = new MySqlDataAdapter(string.Format("select time from fm_transpflights where id_transp={0}", temp_transp.Rows[j]["id_transp"]), conn);
                        DataTable dt_times = new DataTable();
                        da_times.Fill(dt_times);

                        rr.start_times.Clear();
                       
                        for (int t = 0; t < dt_times.Rows.Count; t++)
                        {
                            rr.start_times.Add(DateTime.Parse(dt_times.Rows[t]["time"].ToString()));
                        }

                        // Packets cover the whole requested period, not only the transportation's
                        // times. A vehicle with fewer than two packets is skipped.
                        List<Terminal_Paket> pkts = getGPSPackets(obj, first, second, ref conn);
                        if (pkts.Count <= 1)
                            continue;

                        List<fmDriverReportInfo> allident = new List<fmDriverReportInfo>();

                        // objIdentifyes caches getDriversReport output by object uid. A vehicle
                        // that appears under several routes, or under several drivers sharing the
                        // same hashtable, is queried once.
                        if (!objIdentifyes.ContainsKey(obj.Uid))
                        {
                            allident = getDriversReport(obj, first, second, ref conn, new List<fmDriver>(), userGroupId);
                            objIdentifyes[obj.Uid] = allident;
                        }
                        else
                            allident = (List<fmDriverReportInfo>)objIdentifyes[obj.Uid];

                        List<fmRouteReportInfo> temp = new List<fmRouteReportInfo>();                        
                        rr.getPostAlarms(pkts, obj, out temp);

                        for (int k = 0; k < temp.Count; k++)
                        {
                            if (needStopReport)
                            {
                                break;
                            }
                            fmDriverRouteRouteInfo token = new fmDriverRouteRouteInfo();
                            token.direct = temp[k].direction;
                            token.name = temp[k].routeName;
                            token.objUid = obj.Uid;
                            token.plan_start = temp[k].planBegTime;
                            token.plan_stop = temp[k].planEndTime;
                            token.start = temp[k].begTime;
                            token.stop = temp[k].endTime;

                            // The read window runs from the earlier of the actual and planned
                            // start to the later of the actual and planned stop. For example, a
                            // plan of 08:00 to 09:00 with an actual trip of 08:10 to 09:20 gives
                            // 08:00 to 09:20.
                            DateTime gettime = token.start;
                            if (token.start > token.plan_start)
                                gettime = token.plan_start;

                            DateTime gettime2 = token.stop;
                            if (token.stop < token.plan_stop)
                                gettime2 = token.plan_stop;

                            // Only this driver's rfid reads inside the window are kept. They go
                            // into both listRouteIdent and the trip token, so trips with
                            // overlapping windows can list the same read more than once.
                            List<fmDriverReportInfo> idents = getIdentities(allident, gettime, gettime2, res.rfid);

                            res.listRouteIdent.AddRange(idents);

                            for (int x = 0; x < idents.Count; x++)
                            {
                                fmDriverRouteRfidInfo ident = new fmDriverRouteRfidInfo();
                                ident.address = idents[x].addr;
                                ident.objUid = obj.Uid;
                                ident.time = idents[x].time;
                                token.idents.Add(ident);
                            }

                            res.routes.Add(token);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }

            return res;
        }


        public fmDriverRouteIdentInfo getRouteDriverIdentsReport(fmDriver driver, DateTime first, DateTime second, ref MySqlConnection conn, long userGroupId, ref Hashtable objIdentifyes)
        {
            // Does what getRouteDriverReport does, with these differences. Each transportation is
            // handled once, and reads from a second vehicle on it are merged in. Podacha and
            // lateness are computed per trip. The trip's reads are then replaced by one result per
            // planned check from the route's identsList. Only trips planned to end by second are
            // kept.
            fmDriverRouteIdentInfo res = new fmDriverRouteIdentInfo();
            res.uid = driver.uid;
            res.name = driver.fio;
            res.prof = driver.getProfName();
            res.rfid = driver.rfid;
            try
            {
                string query = string.Format("select route from fm_driverreg where ((starttime between '{0}' and '{1}') or (stoptime between '{0}' and '{1}') or ('{0}' between starttime and stoptime) or ('{1}' between starttime and stoptime)) and driver={2} order by starttime asc", first.ToString(fmServer.DateTimeFormat), second.ToString(fmServer.DateTimeFormat), driver.uid);
                MySqlDataAdapter da_dr = new MySqlDataAdapter(query, conn);
                DataTable temp_dt = new DataTable();
                da_dr.Fill(temp_dt);

                // One address object is passed by ref to every getParking call in this report.
                FM_Address address = new FM_Address();

                for (int i = 0; i < temp_dt.Rows.Count; i++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    string query_transp = string.Format("select t2.id_object, t2.id_transp,t1.start_time as st, t1.stop_time as en from fm_transportations as t1, fm_transpobjects as t2 where t1.id_route={0} and t1.uid=t2.id_transp and ((t1.start_time between '{1}' and '{2}') or (t1.stop_time between '{1}' and '{2}') or ('{1}' between t1.start_time and t1.stop_time) or ('{2}' between t1.start_time and t1.stop_time))", temp_dt.Rows[i]["route"], first.ToString(fmServer.DateTimeFormat), second.ToString(fmServer.DateTimeFormat));
                    MySqlDataAdapter da_transp = new MySqlDataAdapter(query_transp, conn);
                    DataTable temp_transp = new DataTable();
                    da_transp.Fill(temp_transp);

                    // identifyes holds the transportation uids already handled for this
                    // registration row. It starts empty for each route.
                    List<string> identifyes = new List<string>();

                    for (int j = 0; j < temp_transp.Rows.Count; j++)
                    {
                        // One transportation can appear once per vehicle row. It is handled once,
                        // from its first vehicle that loads, and any other vehicle is picked up as
                        // secondObj.
                        if (identifyes.Contains(temp_transp.Rows[j]["id_transp"].ToString()))
                        {
                            continue;
                        }
                        fmRouteClass rr = fmRouteClass.load(Convert.ToInt64(temp_dt.Rows[i]["route"]));
                        if (rr == null)
                            continue;

                        fmObject obj = new fmObject();

                        obj.Uid = Convert.ToInt64(temp_transp.Rows[j]["id_object"]);
                        if (!obj.loadObject(ref conn))
                            continue;
                        // A transportation is marked only after its vehicle loads. If the route or
                        // the object fails, a later row of the same transportation can still be
                        // tried.
                        identifyes.Add(temp_transp.Rows[j]["id_transp"].ToString());
                        fmObject secondObj = null;

                        // secondObj is the first other vehicle found on the same transportation.
                        // Any further vehicles are not used.
                        for (int x = 0; x < temp_transp.Rows.Count; x++)
                        {
                            if (temp_transp.Rows[x]["id_transp"].ToString() == temp_transp.Rows[j]["id_transp"].ToString() &&
                                temp_transp.Rows[x]["id_object"].ToString() != temp_transp.Rows[j]["id_object"].ToString())
                            {
                                secondObj = new fmObject();
                                secondObj.Uid = Convert.ToInt64(temp_transp.Rows[x]["id_object"]);
                                secondObj.loadObject(ref conn);
                                break;
                            }
                        }

                        rr.startTime = Convert.ToDateTime(temp_transp.Rows[j]["st"]);
                        rr.endTime = Convert.ToDateTime(temp_transp.Rows[j]["en"]);
                        MySqlDataAdapter da_times = new MySqlDataAdapter(string.Format("select time from fm_transpflights where id_transp={0}", temp_transp.Rows[j]["id_transp"]), conn);
                        DataTable dt_times = new DataTable();
                        da_times.Fill(dt_times);

                        rr.start_times.Clear();

                        for (int t = 0; t < dt_times.Rows.Count; t++)
                        {
                            rr.start_times.Add(DateTime.Parse(dt_times.Rows[t]["time"].ToString()));
                        }

                        // Trips and podacha come from the first vehicle's packets only. The second
                        // vehicle contributes only its RFID reads.
                        List<Terminal_Paket> pkts = getGPSPackets(obj, first, second, ref conn);
                        if (pkts.Count <= 1)
                            continue;

                        List<fmDriverReportInfo> allident = new List<fmDriverReportInfo>();
                        
                        if (!objIdentifyes.ContainsKey(obj.Uid))
                        {
                            allident = getDriversReport(obj, first, second, ref conn, new List<fmDriver>(), userGroupId);
                            objIdentifyes[obj.Uid] = allident;
                        }
                        else
                            allident = (List<fmDriverReportInfo>)objIdentifyes[obj.Uid];

                        // The second vehicle's reads are cached in objIdentifyes the same way as
                        // the first vehicle's.
                        List<fmDriverReportInfo> allident2 = new List<fmDriverReportInfo>();
                        if (secondObj != null)
                        {
                            if (!objIdentifyes.ContainsKey(secondObj.Uid))
                            {
                                allident2 = getDriversReport(secondObj, first, second, ref conn, new List<fmDriver>(), userGroupId);
                                objIdentifyes[secondObj.Uid] = allident2;
                            }
                            else
                                allident2 = (List<fmDriverReportInfo>)objIdentifyes[secondObj.Uid];
                        }

                        List<fmRouteReportInfo> temp = new List<fmRouteReportInfo>();

                        rr.getPostAlarms(pkts, obj, out temp);

                        for (int k = 0; k < temp.Count; k++)
                        {

                            fmDriverRouteRouteInfo token = new fmDriverRouteRouteInfo();
                            token.direct = temp[k].direction;
                            token.name = temp[k].routeName;
                            token.objUid = obj.Uid;
                            token.plan_start = temp[k].planBegTime;
                            token.plan_stop = temp[k].planEndTime;

                            fmAlarmFilterClass alarmFilter = new fmAlarmFilterClass();
                            fmParkingClass parking = new fmParkingClass();
                            // Unlike getRouteReport, this call passes userGroupId, and a failure
                            // here is caught only by the outer catch, which ends the whole report.
                            alarmFilter.getParking(obj, getGPSPackets(obj, temp[k].arriveInFirstPointTime, temp[k].begTime, ref conn), (double)obj.correctSpeed, out parking, ref conn, false, ref address, temp[k].arriveInFirstPointTime, temp[k].begTime, userGroupId, false);


                            // The same backward scan as in getRouteReport takes the latest stop
                            // lasting at least 5 minutes as podacha.
                            for (int p = parking.Parking.Count - 1; p >= 0; p--)
                            {
                                //если стоянка от 5 минут, то считаем что это подача
                                if ((parking.Parking[p].StopTime - parking.Parking[p].StartTime).TotalMinutes >= 5)
                                {
                                    token.podacha = parking.Parking[p].StartTime;
                                    break;
                                }

                            }

                            token.start = temp[k].begTime;
                            token.stop = temp[k].endTime;
                            DateTime gettime = token.start;
                            if (token.start > token.plan_start)
                                gettime = token.plan_start;

                            // The window start is also moved back to podacha when one was found
                            // and it is earlier. For example, a podacha at 07:40 with a plan start
                            // of 08:00 makes the window start at 07:40.
                            if (token.podacha != DateTime.MinValue && token.podacha < gettime)
                                gettime = token.podacha;


                            DateTime gettime2 = token.stop;
                            if (token.stop < token.plan_stop)
                                gettime2 = token.plan_stop;

                            List<fmDriverReportInfo> idents = getIdentities(allident, gettime, gettime2, res.rfid);

                            res.listRouteIdent.AddRange(idents);

                            for (int x = 0; x < idents.Count; x++)
                            {
                                fmDriverRouteRfidInfo ident = new fmDriverRouteRfidInfo();
                                ident.address = idents[x].addr;
                                ident.objUid = obj.Uid;
                                ident.objName = obj.Name;
                                ident.time = idents[x].time;
                                token.idents.Add(ident);
                            }

                            if (secondObj != null)
                            {
                                // The second vehicle's reads use the same window and rfid, and are
                                // tagged with that vehicle's uid and name.
                                List<fmDriverReportInfo> idents2 = getIdentities(allident2, gettime, gettime2, res.rfid);

                                res.listRouteIdent.AddRange(idents2);

                                for (int x = 0; x < idents2.Count; x++)
                                {
                                    fmDriverRouteRfidInfo ident = new fmDriverRouteRfidInfo();
                                    ident.address = idents2[x].addr;
                                    ident.objUid = secondObj.Uid;
                                    ident.objName = secondObj.Name;
                                    ident.time = idents2[x].time;
                                    token.idents.Add(ident);
                                }

                                // The merged list is put in time order by swapping any
                                // later-positioned earlier read into place x. Without a second
                                // vehicle, the list keeps the order getIdentities returned.
                                for (int x = 0; x < token.idents.Count; x++)
                                {
                                    for (int y = x; y < token.idents.Count; y++)
                                    {
                                        if (token.idents[y].time < token.idents[x].time)
                                        {
                                            fmDriverRouteRfidInfo ifi = token.idents[x];
                                            token.idents[x] = token.idents[y];
                                            token.idents[y] = ifi;
                                        }
                                    }
                                }
                            }

                            TimeSpan deviation = new TimeSpan();
                            // Lateness is computed as in getRouteReport: only late arrivals count,
                            // anything under one minute is zeroed, and the cast truncates to whole
                            // minutes.
                            DateTime plan_podacha = token.plan_start.AddMinutes(-rr.bringTime);

                            if (token.podacha > plan_podacha)
                                deviation = token.podacha - plan_podacha;

                            if (deviation.TotalMinutes < 1)
                                deviation = new TimeSpan();

                            token.lateTime = (int)deviation.TotalMinutes;
                            token.plan_podacha = plan_podacha;

                            // filterident collects one entry per planned check. Each entry holds
                            // the planned window, plus the first read that falls in the shifted
                            // window. If no read falls in that window, the entry keeps only the
                            // planned times. It replaces token.idents at the end.
                            List<fmDriverRouteRfidInfo> filterident = new List<fmDriverRouteRfidInfo>();

                            for (int ident = 0; ident < rr.identsList.Count; ident++)
                            {
                                // Only identsList entries whose identType equals the driver's
                                // profId are used. A driver's profId therefore selects which of
                                // the three check kinds below applies.
                                if (rr.identsList[ident].identType == driver.profId)
                                {
                                    if (rr.identsList[ident].identType == 0)
                                    {
                                        // val is split on "-" and each part gets ":00" appended.
                                        // For example, "1:30-2:00" parses to offsets of 1.5 and 2
                                        // hours from plan_podacha, so with a plan_podacha of 07:45
                                        // the planned window is 09:15 to 09:45.
                                        string[] vals = rr.identsList[ident].val.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                                        TimeSpan beginPeriod = TimeSpan.Parse(vals[0].Trim() + ":00");
                                        TimeSpan endPeriod = TimeSpan.Parse(vals[1].Trim() + ":00");

                                        DateTime start = token.plan_podacha.AddHours(beginPeriod.TotalHours);
                                        DateTime stop = token.plan_podacha.AddHours(endPeriod.TotalHours);

                                        fmDriverRouteRfidInfo token2 = new fmDriverRouteRfidInfo();
                                        token2.start_plan_time = start;
                                        token2.stop_plan_time = stop;


                                        // The planned window is recorded first, then shifted by
                                        // the lateness before reads are matched. A 10-minute
                                        // lateness turns 09:15 to 09:45 into 09:25 to 09:55.
                                        start = start.AddMinutes(deviation.TotalMinutes);
                                        stop = stop.AddMinutes(deviation.TotalMinutes);


                                        for (int x = 0; x < token.idents.Count; x++)
                                        {
                                            if (token.idents[x].time >= start && token.idents[x].time <= stop)
                                            {
                                                token2.objUid = token.idents[x].objUid;
                                                token2.objName = token.idents[x].objName;
                                                token2.address = token.idents[x].address;
                                                token2.time = token.idents[x].time;
                                                break;
                                            }
                                        }
                                        filterident.Add(token2);
                                    }

                                    if (rr.identsList[ident].identType == 1)
                                    {
                                        // val is a period in minutes. Windows follow one another
                                        // from plan_podacha, and each is shifted by the lateness
                                        // only for matching.
                                        int period = Convert.ToInt32(rr.identsList[ident].val);
                                        token.ohranPeriodMinutes = period;
                                        long lastuid = 0;

                                        DateTime start = token.plan_podacha;
                                        DateTime stop = token.plan_podacha.AddMinutes(period);

                                        // The loop tests the unshifted planned stop. For example,
                                        // with a plan_podacha of 07:45, a period of 60 and
                                        // token.stop at 10:00, it yields 07:45 to 08:45 and 08:45
                                        // to 09:45, then ends at 10:45.
                                        while (stop <= token.stop)
                                        {
                                            fmDriverRouteRfidInfo token2 = new fmDriverRouteRfidInfo();
                                            token2.start_plan_time = start;
                                            token2.stop_plan_time = stop;

                                            start = start.AddMinutes(deviation.TotalMinutes);
                                            stop = stop.AddMinutes(deviation.TotalMinutes);


                                            for (int x = 0; x < token.idents.Count; x++)
                                            {
                                                // With a second vehicle, a read from the same vehicle
                                                // that matched the previous window is skipped, and
                                                // a card read on the other vehicle is preferred for
                                                // each new check.
                                                if (token.idents[x].time >= start && token.idents[x].time <= stop
                                                    && (secondObj == null || lastuid != token.idents[x].objUid))
                                                {
                                                    token2.objUid = token.idents[x].objUid;
                                                    token2.objName = token.idents[x].objName;
                                                    token2.address = token.idents[x].address;
                                                    token2.time = token.idents[x].time;
                                                    lastuid = token2.objUid;
                                                    break;
                                                }

                                            }
                                            filterident.Add(token2);
                                            // The next window starts at the unshifted planned
                                            // stop, so the lateness shift is applied once per
                                            // window and never accumulates.
                                            start = token2.stop_plan_time;
                                            stop = token2.stop_plan_time.AddMinutes(period);
                                        }
                                    }
                                    if (rr.identsList[ident].identType == 2)
                                    {
                                        // val is a point uid. The first visited point of this trip
                                        // with that uid sets the name. Its ATime to ZTime span is
                                        // the window, and the first read inside that span is
                                        // taken.
                                        long ptruid = Convert.ToInt64(rr.identsList[ident].val);
                                        fmDriverRouteRfidInfo token2 = new fmDriverRouteRfidInfo();
                                        token2.usObjUid = ptruid;


                                        for (int x = 0; x < temp[k].visitedPoints.Count; x++)
                                        {
                                            if (temp[k].visitedPoints[x].visitPointUid == ptruid)
                                            {
                                                token2.usObjName = temp[k].visitedPoints[x].visitPointName;
                                                DateTime start = temp[k].visitedPoints[x].ATime;
                                                DateTime stop = temp[k].visitedPoints[x].ZTime;

                                                for (int y = 0; y < token.idents.Count; y++)
                                                {
                                                    if (token.idents[y].time >= start && token.idents[y].time <= stop)
                                                    {
                                                        token2.objUid = token.idents[y].objUid;
                                                        token2.objName = token.idents[y].objName;
                                                        token2.address = token.idents[y].address;
                                                        token2.time = token.idents[y].time;
                                                        break;
                                                    }
                                                }

                                                break;

                                            }
                                        }

                                        // When no visited point matched, the name is looked up in
                                        // stopList, then in backStopList. The time fields stay
                                        // unset in that case.
                                        if (token2.usObjName == "")
                                        {
                                            for (int x = 0; x < rr.stopList.Count; x++)
                                            {
                                                if (rr.stopList[x].uoc.Uid == token2.usObjUid)
                                                {
                                                    token2.usObjName = rr.stopList[x].uoc.Name;
                                                    break;
                                                }
                                            }
                                            if (token2.usObjName == "")
                                            {
                                                for (int x = 0; x < rr.backStopList.Count; x++)
                                                {
                                                    if (rr.backStopList[x].uoc.Uid == token2.usObjUid)
                                                    {
                                                        token2.usObjName = rr.backStopList[x].uoc.Name;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        filterident.Add(token2);
                                    }
                                }
                            }

                            token.idents = filterident;
                            // Trips planned to end after second are left out of routes, though
                            // their reads were already added to listRouteIdent.
                            if (token.plan_stop <= second)
                            res.routes.Add(token);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }

            return res;
        }

        List<fmDriverReportInfo> getIdentities(List<fmDriverReportInfo> allident, DateTime startTime, DateTime stopTime, long rfid)
        {
            // Keeps, in input order, the entries with a matching rfid whose time lies inside the
            // inclusive window. It returns an empty list when nothing matches.
            List<fmDriverReportInfo> res = new List<fmDriverReportInfo>();

            try
            {
                for (int j = 0; j < allident.Count; j++)
                {
                    if (allident[j].time >= startTime && allident[j].time <= stopTime && rfid == allident[j].rfid)
                        res.Add(allident[j]);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }

            return res;
        }
        #endregion

    }
}
