using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using LanviNo;
using System.Collections;

namespace FM_Library
{
    #region Внешние классы
    
    public partial class fmReportsClass
    {
        #region Отчет по пройденным точкам маршрута

        /// <summary>
        /// Формируем отчет по посещениям точек маршрутов, первый параметр - исходные данные для отчета (объекты, 
        /// маршруты, точки), второй и третий параметры - временной диапазон, по которому нужно построить отчет
        /// </summary>
        public List<fmRoutePointInfo> getRoutePointReport
            (List<fmSourceforRoutePointReport> src, DateTime first, DateTime second, ref MySqlConnection conn)
        {
            List<fmRoutePointInfo> result = new List<fmRoutePointInfo>();

            ///Проходим по исходным данным, один "проход" - один объект
            try
            {
                // One pass covers one source entry, which means one route with its chosen
                // direction and points.
                for (int i = 0; i < src.Count; i++)
                {
                    // needStopReport is checked at every level so that a stop request cuts the
                    // work off fast and still returns what was collected so far.
                    if (needStopReport) break;
                    //узнаем в каких рейсах мог использоваться выбранный объект для выбранного маршрута
                    MySqlDataAdapter da =
                        new MySqlDataAdapter(String.Format("select t2.id_object as uid, t1.start_time as st, " +
                        "t1.stop_time as en,t4.name from fm_transportations as t1, fm_transpobjects as t2, fm_carrierroutes as t3, fm_carrier as t4 "
                        + "where t1.uid=t2.id_transp and t1.id_route={0} and (('{1}' between t1.start_time and t1.stop_time) or ('{2}' between t1.start_time and t1.stop_time) "
                        + "or (t1.start_time between '{1}' and '{2}') or (t1.stop_time between '{1}' and '{2}')) and t3.id_carrier=t4.uid and t3.id_route={0}",
                        src[i].routeId, first.ToString(fmServer.DateTimeFormat), second.ToString(fmServer.DateTimeFormat)), conn);
                    DataTable dt = new DataTable();
                    // This gives one row per trip on the route that overlaps the period, with the
                    // vehicle, the trip bounds and the carrier name. The four between conditions
                    // together catch every kind of overlap.
                    da.Fill(dt);

                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        if (needStopReport) break;
                        fmObject obj = new fmObject();
                        //получаем информацию об объекте
                        obj.Uid = Convert.ToInt64(dt.Rows[j]["uid"]);
                        // A vehicle that can't be loaded is logged and skipped, and the other
                        // trips still go ahead.
                        if (!obj.loadObject(ref conn))
                        {
                            fmServer.AddToLog(String.Format("Отчет по посещениям точек маршрутов: объект не найден (uid={0})", dt.Rows[j]["uid"]));
                            continue;
                        }

                        //получаем информацию о маршруте
                        fmRouteClass route = fmRouteClass.load(src[i].routeId);
                        if (route == null)
                        {
                            fmServer.AddToLog(String.Format("Отчет по посещениям точек маршрутов: маршрут не найден (uid={0})", src[i].routeId));
                            continue;
                        }

                        //получаем данные по местоположению объекта за выбранный промежуток времени
                        List<LanviNo.Terminal_Paket> all_gps_pkts = getGPSPackets(obj, first, second, ref conn);
                        // Visits can't be found from fewer than two position fixes.
                        if (all_gps_pkts.Count <= 1)
                        {
                            fmServer.AddToLog(String.Format("Отчет по посещениям точек маршрутов: нет информации для построения отчета (uid={0})",
                                dt.Rows[j]["uid"]));
                            continue;
                        }

                        //определяем алармы пересечения точек для данного маршрута
                        route.startTime = Convert.ToDateTime(dt.Rows[j]["st"]);
                        route.endTime = Convert.ToDateTime(dt.Rows[j]["en"]);
                        if (needStopReport) break;
                        List<fmRouteReportInfo> routeReport = new List<fmRouteReportInfo>();
                        route.getPostAlarms(all_gps_pkts, obj, out routeReport);

                        //формируем список имен точек маршрута по заданному направлению, по которым были проходы
                        List<string> currentPointNames = new List<string>();
                        // Point names are matched against the text of the visit event after its
                        // fixed prefix is removed, so each point's Name has to be the same as the
                        // name in the event text.
                        for (int k = 0; k < src[i].points.Count; k++) currentPointNames.Add(src[i].points[k].Name);
                        
                        //формируем список имен точек маршрута по противоположному направлению, по которым были проходы
                        List<string> backPointNames = new List<string>();
                        for (int k = 0; k < src[i].backPoints.Count; k++) backPointNames.Add(src[i].backPoints[k].Name);

                        //теперь разбираем список присланных аларм
                        if (needStopReport) break;
                        for (int k = 0; k < routeReport.Count; k++)
                        {
                            if (needStopReport) break;
                            for (int l = 0; l < routeReport[k].visitedPoints.Count; l++)
                            {
                                if (needStopReport) break;
                                fmRoutePointInfo routePointInfo;
                                
                                //анализируем указанное в исходных данных направление движения 
                                if (routeReport[k].direction == src[i].direction)
                                {
                                    if (currentPointNames.Contains(routeReport[k].visitedPoints[l].AlarmText.Replace("Посещение точки маршрута ", "")))
                                    {
                                        routePointInfo = new fmRoutePointInfo();

                                        routePointInfo.carrierName = dt.Rows[j]["name"].ToString();
                                        routePointInfo.direct = routeReport[k].direction;
                                        routePointInfo.gosNum = obj.StateNumber;
                                        routePointInfo.objName = obj.Name;
                                        routePointInfo.objUid = obj.Uid;
                                        routePointInfo.routeId = route.uid;
                                        routePointInfo.routeName = route.name;
                                        routePointInfo.pointName = routeReport[k].visitedPoints[l].AlarmText.Replace("Посещение точки маршрута ", "");
                                        // The first point with a matching name is used. If no
                                        // point matches, the result is null.
                                        routePointInfo.userObj = getUserObj(routeReport[k].visitedPoints[l].AlarmText.Replace("Посещение точки маршрута ", ""),
                                            src[i].points);
                                        routePointInfo.visitTime = routeReport[k].visitedPoints[l].ATime;

                                        result.Add(routePointInfo);
                                    }
                                }

                                //анализируем противоположное направление
                                if (routeReport[k].direction == src[i].backDirection)
                                {
                                    if (backPointNames.Contains(routeReport[k].visitedPoints[l].AlarmText.Replace("Посещение точки маршрута ", "")))
                                    {
                                        routePointInfo = new fmRoutePointInfo();

                                        routePointInfo.carrierName = dt.Rows[j]["name"].ToString();
                                        routePointInfo.direct = routeReport[k].direction;
                                        routePointInfo.gosNum = obj.StateNumber;
                                        routePointInfo.objName = obj.Name;
                                        routePointInfo.objUid = obj.Uid;
                                        routePointInfo.routeId = route.uid;
                                        routePointInfo.routeName = route.name;
                                        routePointInfo.pointName = routeReport[k].visitedPoints[l].AlarmText.Replace("Посещение точки маршрута ", "");
                                        routePointInfo.userObj = getUserObj(routeReport[k].visitedPoints[l].AlarmText.Replace("Посещение точки маршрута ", ""),
                                            src[i].backPoints);
                                        routePointInfo.visitTime = routeReport[k].visitedPoints[l].ATime;

                                        result.Add(routePointInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An error is logged and the rows collected so far are still sorted and returned.
                fmServer.OnError(e);
            }

            //сортируем отчет по времени посещения
            for (int i = 0; i < result.Count; i++)
                for (int j = i; j < result.Count; j++)
                    if (result[j].visitTime < result[i].visitTime)
                    {
                        fmRoutePointInfo tempInfo = result[i];
                        result[i] = result[j];
                        result[j] = tempInfo;
                    }

            //возвращаем итоговую выборку
            return result;
        }

        /// <summary>
        /// Returns the first item in lst whose Name equals name, or null if there is none.
        /// </summary>
        private UserObjectClass getUserObj(string name, List<UserObjectClass> lst)
        {
            UserObjectClass result = null;
            for (int i = 0; i < lst.Count; i++)
                if (lst[i].Name == name)
                {
                    result = lst[i];
                    break;
                }
            return result;
        }

        #endregion

        #region Отчет по рабочему времени


        public List<fmObjWorkTimeInfo> getWorkTimeReport(fmObject obj, DateTime first, DateTime second, double timeZone,
            ref MySqlConnection conn)
        {
            List<fmObjWorkTimeInfo> result = new List<fmObjWorkTimeInfo>();

            //смещение фактического времени первой даты до UTC-времени
            double hfriToUtc = (first.ToLocalTime() - first).TotalHours;

            //смещение заданного пользователем времени первой даты до фактического времени объекта
            hfriToUtc = timeZone - hfriToUtc;

            if (obj == null) return result;

            FM_Address addr = new FM_Address();

            //список всех пакетов за выбранные сутки от 00:00:00 до 23:59:59
            List<LanviNo.Terminal_Paket> all_pakets = new List<LanviNo.Terminal_Paket>();

            //список всех зон
            List<fmAlarmFeature> all_zones = fmAlarmFeature.loadZonesForWorkObject(obj, ref conn);

            //информация об объекте в целом
            fmObjWorkTimeInfo inf_total = new fmObjWorkTimeInfo();
            inf_total.objId = obj.Uid;
            inf_total.objName = obj.Name;
            inf_total.workTime = String.Format("Рабочее время с {0} по {1}", obj.startWork.ToLocalTime().AddHours(hfriToUtc).ToString("HH:mm"),
                obj.stopWork.ToLocalTime().AddHours(hfriToUtc).ToString("HH:mm"));
            inf_total.day = DateTime.MaxValue;

            try
            {
                //цикл суточных интервалов
                DateTime current_start = first, current_end;
                
                //вычисляем верхнюю границу текущих суток
                DateTime upper_bound = current_start.ToLocalTime().AddHours(hfriToUtc); //переводим момент начала периода дат в фактическое время
                // Truncates the local-clock day to its last second, 23:59:59, so one report row
                // covers one calendar day on the user's clock and not 24 hours from the requested
                // start moment.
                upper_bound = new DateTime(upper_bound.Year, upper_bound.Month, upper_bound.Day, 
                    23, 59, 59); //верхней границей дня считаем 23:59:59
                upper_bound = upper_bound.ToUniversalTime(); //переводим обратно в UTC
                // Subtracting the offset turns the day's end on the user's clock back into a UTC
                // moment for the packet query. Later days move it forward with AddDays(1).
                current_end = upper_bound.AddHours(-hfriToUtc); //вычисляем момент окончания, смещенный на указанное время относительно UTC

                //отслеживаем конец заданного периода дат
                bool needCalc = true;

                //контроль суточных интервалов
                int i = 0;
                // Each pass covers one day on the user's clock. The first day starts at the
                // requested moment and later days start at midnight, and the last day is cut off
                // at second.
                while (needCalc)
                {
                    if (needStopReport) break;

                    //сбрасываем текущее начало на 00:00:00 для дней, отличных от начального
                    if (i == 1)
                    {
                        //убираем часы, минуты и секунды
                        DateTime current_day = current_end.ToLocalTime().AddHours(hfriToUtc).Date;

                        //переводим времена в UTC
                        current_day = current_day.ToUniversalTime();

                        //смещаем часовой пояс
                        current_start = current_day.AddHours(-hfriToUtc);
                    }


                    //если текущий интервал больше заданной конечной даты, прекращаем цикл
                    if (current_end > second)
                    {
                        // This clamp is what ends the loop. A second earlier than the first day's
                        // computed end still gives one shortened day.
                        current_end = second;
                        needCalc = false;
                    }

                    //если на вхождение указанной даты, прерываем цикл
                    if (current_start > current_end) break;

                    //запоминаем запись для текущих суток
                    fmObjWorkTimeInfo item_info = new fmObjWorkTimeInfo();
                    item_info.objId = obj.Uid;
                    item_info.objName = obj.Name;
                    item_info.workTime = String.Format("Рабочее время с {0} по {1}", 
                        obj.startWork.ToLocalTime().AddHours(hfriToUtc).ToString("HH:mm"),
                        obj.stopWork.ToLocalTime().AddHours(hfriToUtc).ToString("HH:mm"));
                    item_info.day = current_start;

                    //список всех пакетов для текущих суток
                    all_pakets = getAllPackets(obj, current_start, current_end, ref conn);

                    if (needStopReport) break;

                    //если список пакетов за указанные сутки пуст, переходим на следующие сутки
                    if (all_pakets.Count == 0)
                    {
                        // A day with no packets gets no row in the result, but the day window
                        // still moves forward. Without this step the loop would run over the same
                        // day again.
                        current_start = current_start.AddDays(1);
                        current_end = current_end.AddDays(1);
                        i++;
                        continue;
                    }

                    //удаляем из полученного списка пакетов все дуплицированные координаты
                    all_pakets = obj.ExcludeGPSFluctuation(all_pakets);

                    //накапливающиееся значения полных счетчиков в секундах
                    long full_summ_time = 0;

                    //если необходимо суммировать полные счетчики работы, то суммируем
                    if (obj.summTeltCount)
                    {
                        // For objects that count totals, each packet's counter 1 becomes a running
                        // sum of all counters before it. For example, raw values 10, 5, 7 become
                        // 10, 15, 22.
                        for (int j = 0; j < all_pakets.Count; j++)
                            if (all_pakets[j].ExtendedData != null)
                            {
                                all_pakets[j].ExtendedData.setCounter(1, full_summ_time + all_pakets[j].ExtendedData.getCounter(1));
                                full_summ_time = all_pakets[j].ExtendedData.getCounter(1);
                            }
                    }

                    if (needStopReport) break;

                    //разбиваем все пакеты текущих суток на рабочее и нерабочее время
                    List<LanviNo.Terminal_Paket> work_time_pakets = new List<LanviNo.Terminal_Paket>(),
                        rest_time_pakets = new List<LanviNo.Terminal_Paket>();
                    bool hasWork = false;
                    for (int j = 0; j < all_pakets.Count; j++)
                    {
                        if (needStopReport) break;

                        //если попали во внутрь рабочего времени
                        if (obj.isWorkTime(all_pakets[j].Time.ToLocalTime().AddHours(hfriToUtc), hfriToUtc))
                        {
                            //если переходим из режима отдыха, то сбрасываем накопившиеся пакеты, относящиеся к отдыху и начинаем накапливать рабочие
                            if (hasWork == false)
                            {
                                // Packets are grouped into runs of working or off-hours time. Each
                                // time the mode changes, the finished run is added to the totals
                                // right away, so a day can add several separate work and rest
                                // runs.
                                if (rest_time_pakets.Count > 0)
                                {
                                    appendWorkInfo(ref item_info, rest_time_pakets, false, obj, ref conn, all_zones, timeZone, ref inf_total);
                                    rest_time_pakets.Clear();
                                }
                            }

                            //добавляем пакет к рабочим пакетам
                            work_time_pakets.Add(all_pakets[j]);

                            //переключаем режим накопления пакетов на рабочий режим
                            hasWork = true;
                            continue;
                        }

                        //если попали во внутрь нерабочего времени
                        else
                        {
                            if (hasWork)
                            {
                                if (work_time_pakets.Count > 0)
                                {
                                    appendWorkInfo(ref item_info, work_time_pakets, true, obj, ref conn, all_zones, timeZone, ref inf_total);
                                    work_time_pakets.Clear();
                                }
                            }

                            //добавляем пакет к нерабочим пакетам
                            rest_time_pakets.Add(all_pakets[j]);

                            //переключаем режим накопления пакетов на нерабочий режим
                            hasWork = false;
                            continue;
                        }
                    }

                    if (needStopReport) break;

                    //обрабатываем последние пакеты для текущих суток
                    if (work_time_pakets.Count > 0) appendWorkInfo(ref item_info, work_time_pakets, true, obj, ref conn, all_zones, timeZone, ref inf_total);
                    if (rest_time_pakets.Count > 0) appendWorkInfo(ref item_info, rest_time_pakets, false, obj, ref conn, all_zones, timeZone, ref inf_total);

                    //переходим на следующие сутки
                    current_start = current_start.AddDays(1);
                    current_end = current_end.AddDays(1);
                    // The day row is added only after its packets have been sorted. inf_total,
                    // which collects all the days, is added after the last day's row.
                    result.Add(item_info);
                    i++;
                }

                //добавляем накопленную информацию
                result.Add(inf_total);
            }
            catch (Exception e_zero)
            {
                fmServer.OnError(e_zero);
                // On any error the caller gets null and not a partial list, so callers must check
                // for null.
                result = null;
            }
            return result;
        }

        private void appendWorkInfo(ref fmObjWorkTimeInfo inf, List<LanviNo.Terminal_Paket> pkts, bool isWork, fmObject obj,
            ref MySqlConnection conn, List<fmAlarmFeature> feats, double timeZone, ref fmObjWorkTimeInfo inf_total)
        {
            // It takes at least two packets to measure distance or time. A run of one packet is
            // skipped, and the time up to the next run is not counted.
            if (pkts.Count <= 1) return;
            try
            {
                //вычисляем пробег
                DateTime tm_zero, tm_end;
                // getDistance returns metres, so dividing by 1000 gives kilometres.
                double dist = getDistance(pkts, out tm_zero, out tm_end, obj, true) / 1000;

                //вычисляем потраченное топливо
                double fuel = getFuel(pkts, obj, ref conn);

                //вычисляем время работы
                TimeSpan work = getRunTime(pkts, obj);

                //вычисляем количество стоянок и время, потраченное на стоянки
                TimeSpan stop = new TimeSpan();
                fmParkingClass parkInfo = new fmParkingClass();
                fmAlarmFilterClass af = new fmAlarmFilterClass();
                FM_Address addr = new FM_Address();
                af.getParking(obj, pkts, (double)obj.correctSpeed, out parkInfo, ref conn, false, ref addr, pkts[0].Time, pkts[pkts.Count - 1].Time, 0);
                if (parkInfo != null)
                    for (int i = 0; i < parkInfo.Parking.Count; i++)
                    {
                        // Parking time is the sum of the lengths of each stop found inside this
                        // run.
                        stop += parkInfo.Parking[i].StopTime - parkInfo.Parking[i].StartTime;
                    }

                //вычисляем моточасы объекта
                TimeSpan moto = getMotoHours(obj, pkts);

                //списываем информацию по всем зонам
                for (int i = 0; i < feats.Count; i++)
                {
                    //создаем список визитов в данную зону
                    List<fmVisitZoneInfo> zone_visits = feats[i].zoneVisits(pkts, obj, ref conn);

                    //считываем отчет для данной зоны по данному объекту
                    fmObjWorkZonesInfo inf_zone = inf.getZoneInfo(feats[i].Uid);
                    inf_zone.zoneId = feats[i].Uid;
                    inf_zone.zoneName = feats[i].Name;

                    //суммарная информация по зоне копится вместе с суточной
                    fmObjWorkZonesInfo inf_total_zone = inf_total.getZoneInfo(feats[i].Uid);
                    inf_total_zone.zoneId = feats[i].Uid;
                    inf_total_zone.zoneName = feats[i].Name;

                    //для всех визитов в зону
                    for (int j = 0; j < zone_visits.Count; j++)
                    {
                        //если визиты в зону случились во внутрь рабочего времени
                        if (isWork)
                        {
                            inf_zone.workDist += zone_visits[j].dist;
                            inf_zone.workFuel += zone_visits[j].fuel;
                            inf_zone.workTime += zone_visits[j].endVisit - zone_visits[j].startVisit;
                            inf_total_zone.workDist += zone_visits[j].dist;
                            inf_total_zone.workFuel += zone_visits[j].fuel;
                            inf_total_zone.workTime += zone_visits[j].endVisit - zone_visits[j].startVisit;
                        }
                        else
                        {
                            inf_zone.restDist += zone_visits[j].dist;
                            inf_zone.restFuel += zone_visits[j].fuel;
                            inf_zone.restTime += zone_visits[j].endVisit - zone_visits[j].startVisit;
                            inf_total_zone.restDist += zone_visits[j].dist;
                            inf_total_zone.restFuel += zone_visits[j].fuel;
                            inf_total_zone.restTime += zone_visits[j].endVisit - zone_visits[j].startVisit;
                        }
                    }

                    //записываем информацию о зоне
                    inf.addZoneInfo(inf_zone);

                    //теперь суммарная информация по зоне
                    inf_total.addZoneInfo(inf_total_zone);
                }

                //сохраняем информацию в рабочее/нерабочее
                if (isWork)
                {
                    inf.workDist += dist;
                    inf.workFuel += fuel;
                    inf.workPark += stop;
                    inf.workRun += work;
                    inf.workMoto += moto;

                    //сохраняем информацию в общие показатели
                    inf_total.workDist += dist;
                    inf_total.workFuel += fuel;
                    inf_total.workPark += stop;
                    inf_total.workRun += work;
                    inf_total.workMoto += moto;
                }
                else
                {
                    inf.restDist += dist;
                    inf.restFuel += fuel;
                    inf.restPark += stop;
                    inf.restRun += work;
                    inf.restMoto += moto;

                    //сохраняем информацию в общие показатели
                    inf_total.restDist += dist;
                    inf_total.restFuel += fuel;
                    inf_total.restPark += stop;
                    inf_total.restRun += work;
                    inf_total.restMoto += moto;
                }
            }
            catch (Exception e)
            {
                // An error in one run is logged and skipped, so the day row may be only partly
                // filled and the report still goes on.
                fmServer.OnError(e);
            }
        }

        #endregion

        #region Отчет по агротехнологическим зонам

        /// <summary>
        /// Builds the field-zone work report for one object, with one entry per day that has
        /// packets. Each entry has the distance, fuel and run time inside each zone and outside the
        /// zones.
        /// </summary>
        public fmObjAgroZoneInfo getAgroZonesReport(fmObject obj, DateTime first, DateTime second, 
            double timeZone, ref MySqlConnection conn)
        {
            fmObjAgroZoneInfo result = new fmObjAgroZoneInfo();
            result.objId = obj.Uid;
            result.objName = obj.Name;
            
            //смещение фактического времени относительно UTC
            double hfriToUtc = (first.ToLocalTime() - first).TotalHours;

            //смещение заданного пользователем времени до фактического времени объекта
            hfriToUtc = timeZone - hfriToUtc;

            try
            {
                //цикл суточных интервалов
                DateTime current_start = first, current_end;

                //вычисляем верхнюю границу текущих суток
                DateTime upper_bound = current_start.ToLocalTime().AddHours(hfriToUtc);
                upper_bound = new DateTime(upper_bound.Year, upper_bound.Month, upper_bound.Day, 23, 59, 59);
                upper_bound = upper_bound.ToUniversalTime();
                current_end = upper_bound.AddHours(-hfriToUtc);

                //отслеживаем конец заданного периода дат
                bool needCalc = true;

                //контроль суточных интервалов
                int i = 0;

                //буфер для хранения на время чтения пакетов
                Hashtable hash_buffer = new Hashtable();

                //устройство парсинга пакетов
                LanviNo.LanviNo parcer = new LanviNo.LanviNo();

                //текущее время
                DateTime now_time = DateTime.Now;

                //загружаем зоны по объекту
                List<long> obj_zones = fmSetObjToAgroZoneClass.getObjZones(ref conn, obj.Uid);
                List<fmAgroZone> act_zones = new List<fmAgroZone>();
                for (int j = 0; j < obj_zones.Count; j++)
                {
                    fmAgroZone zone = new fmAgroZone();
                    zone.Uid = obj_zones[j];
                    // A zone is taken as active only when load returns null.
                    if (zone.load(ref conn, true) == null) act_zones.Add(zone);
                }

                while (needCalc)
                {
                    //если требуется остановить построение отчета, прерываем цикл
                    if (needStopReport) break;
                    //сбрасываем текущее начало на 00:00:00 для дней, отличных от начального
                    if (i == 1)
                    {
                        DateTime current_day = current_end.ToLocalTime().AddHours(hfriToUtc).Date;
                        current_day = current_day.ToUniversalTime();
                        current_start = current_day.AddHours(-hfriToUtc);
                    }

                    //если текущий интервал больше заданной конечной даты, прекращаем цикл
                    if (current_end > second)
                    {
                        current_end = second;
                        needCalc = false;
                    }

                    //если на вхождение указанной даты, прерываем цикл
                    if (current_start > current_end) break;

                    //считываем пакеты из базы в список для данного дня
                    string query_str =
                        String.Format("select * from fm_t{0} where eventtime >= '{1}' and eventtime <= '{2}' order by eventtime asc",
                        obj.IMEI, current_start.ToString(fmServer.DateTimeFormat),
                        current_end.ToString(fmServer.DateTimeFormat));

                    //заполняем таблицу необходимыми данными в части доступа к базе данных
                    MySqlDataAdapter da = new MySqlDataAdapter(query_str, conn);
                    // A full day of raw packets can be a large read, so the timeout is raised to
                    // 120 seconds.
                    da.SelectCommand.CommandTimeout = 120;
                    DataTable ds = new DataTable();
                    da.Fill(ds);
                    now_time = DateTime.Now;

                    //список всех пакетов в базе за указанный день
                    List<LanviNo.Terminal_Paket> all_pakets = new List<LanviNo.Terminal_Paket>();
                    List<LanviNo.Terminal_Paket> all_gps_pakets = new List<LanviNo.Terminal_Paket>();
                    if (ds.Rows.Count > 0)
                    {
                        for (int j = 0; j < ds.Rows.Count; j++)
                        {
                            //если требуется остановить построение отчета, прерываем цикл
                            if (needStopReport) break;
                            try
                            {
                                LanviNo.Terminal_Paket tp = new LanviNo.Terminal_Paket();
                                //создаем нормаризованный пакет данных
                                if (!parsePaket((byte[])ds.Rows[j]["paket"], obj, parcer, out tp)) continue;

                                //корректируем данные по gps
                                if (tp.GPSData != null)
                                {
                                    // The coordinates stored in the lat and lon columns take the
                                    // place of the coordinates inside the parsed packet.
                                    tp.GPSData.Latitude = (double)ds.Rows[j]["lat"];
                                    tp.GPSData.Longitude = (double)ds.Rows[j]["lon"];
                                }

                                //смещаем время для пакета
                                tp.Time = tp.Time.ToLocalTime().AddHours(hfriToUtc);

                                //корректируем пакет при работе от доп. внешнего питания
                                fmUtils.editTPExtPowerDepence(ref tp, obj);

                                all_pakets.Add(tp);
                                if (tp.GPSData != null)
                                    if (tp.GPSData.State == LanviNo.GPSstate.GPS_valid) all_gps_pakets.Add(tp);
                            }
                            catch
                            {
                                continue;
                            }
                        }
                        ds.Clear();
                    }

                    //удаляем из полученного списка пакетов все дуплицированные координаты
                    all_pakets = obj.ExcludeGPSFluctuation(all_pakets);
                    all_gps_pakets = obj.ExcludeGPSFluctuation(all_gps_pakets);
                    if (all_pakets.Count == 0)
                    {
                        all_pakets.Clear();
                        current_start = current_start.AddDays(1);
                        current_end = current_end.AddDays(1);
                        i++;
                        ds = null;
                        da = null;
                        continue;
                    }

                    //вычисляем пробег за сутки, считая по совокупности координат со всеми ошибками в БД
                    DateTime tm_zero, tm_end;
                    // Distance comes only from valid GPS fixes, and getDistance returns metres,
                    // which are divided here into kilometres.
                    double dist = getDistance(all_gps_pakets, out tm_zero, out tm_end, obj, true) / 1000.0;

                    //зачищаем список от кривых координат
                    LanviNo.Terminal_Paket current_good_pkt = null;
                    // The first valid fix is copied to a packet placed at the start of the day, so
                    // time in zones is counted from the start of the day. If the vehicle was
                    // moving, a zero-speed copy at the real fix time is also added. Both copies
                    // share one copy of the GPSData, so both end up with speed 0 while the fix in
                    // the list keeps its speed.
                    for (int j = 0; j < all_pakets.Count; j++)
                    {
                        if (all_pakets[j].GPSData != null)
                            if (all_pakets[j].GPSData.State == LanviNo.GPSstate.GPS_valid)
                            {
                                current_good_pkt = new LanviNo.Terminal_Paket();
                                current_good_pkt.Time = current_start.ToLocalTime().AddHours(hfriToUtc);
                                current_good_pkt.GPSData = cloneShallow(all_pakets[j].GPSData);
                                current_good_pkt.PakType = all_pakets[j].PakType;
                                current_good_pkt.IOData = null;

                                //синхронизируем время остановки
                                if (current_good_pkt.GPSData.Speed > obj.correctSpeed)
                                {
                                    LanviNo.Terminal_Paket stop_tp = new LanviNo.Terminal_Paket();
                                    stop_tp.GPSData = current_good_pkt.GPSData;
                                    stop_tp.PakType = current_good_pkt.PakType;
                                    stop_tp.Time = all_pakets[j].Time;
                                    stop_tp.GPSData.Speed = 0;
                                    stop_tp.IOData = null;

                                    current_good_pkt.GPSData.Speed = 0;
                                    all_pakets.Insert(0, stop_tp);
                                }

                                break;
                            }
                    }
                    if (current_good_pkt != null) all_pakets.Insert(0, current_good_pkt);

                    current_good_pkt = null;
                    // The same is done at the end of the day: the last valid fix is copied to a
                    // packet at the day's end, so the track reaches the end of the day.
                    for (int j = all_pakets.Count - 1; j >= 0; j--)
                    {
                        if (all_pakets[j].GPSData != null)
                            if (all_pakets[j].GPSData.State == LanviNo.GPSstate.GPS_valid)
                            {
                                current_good_pkt = new LanviNo.Terminal_Paket();
                                current_good_pkt.Time = current_end.ToLocalTime().AddHours(hfriToUtc);
                                current_good_pkt.GPSData = cloneShallow(all_pakets[j].GPSData);
                                current_good_pkt.PakType = all_pakets[j].PakType;
                                current_good_pkt.IOData = null;

                                //докидываем синхронизированный пакет в конец списка
                                if (current_good_pkt.GPSData.Speed > obj.correctSpeed)
                                {
                                    LanviNo.Terminal_Paket stop_tp = new LanviNo.Terminal_Paket();
                                    stop_tp.GPSData = current_good_pkt.GPSData;
                                    stop_tp.PakType = current_good_pkt.PakType;
                                    stop_tp.Time = all_pakets[j].Time;
                                    stop_tp.GPSData.Speed = 0;
                                    stop_tp.IOData = null;

                                    current_good_pkt.GPSData.Speed = 0;
                                    all_pakets.Add(stop_tp);
                                }

                                break;
                            }
                    }
                    if (current_good_pkt != null) all_pakets.Add(current_good_pkt);

                    //накапливающиееся значения полных счетчиков в секундах
                    long full_summ_time = 0;

                    //если необходимо суммировать полные счетчики работы, то суммируем
                    if (obj.summTeltCount)
                    {
                        for (int j = 0; j < all_pakets.Count; j++)
                            if (all_pakets[j].ExtendedData != null)
                            {
                                all_pakets[j].ExtendedData.setCounter(1, full_summ_time + all_pakets[j].ExtendedData.getCounter(1));
                                full_summ_time = all_pakets[j].ExtendedData.getCounter(1);
                            }
                    }

                    //вычисляем мото-часы для данного объекта
                    TimeSpan motoHours = getMotoHours(obj, all_pakets);

                    //вычисляем для текущего объекта информацию по дню
                    fmObjAgroDayInfo item_info = new fmObjAgroDayInfo();
                    // all_pakets can't be empty here, because an empty day skipped ahead above, so
                    // the date of the first packet gives the day of the row.
                    item_info.day = all_pakets[0].Time.Date;
                    item_info.fuel = getFuel(all_pakets, obj, ref conn);
                    item_info.motoHours = motoHours;

                    if (needStopReport) break;

                    //обработка агротехнологических зон
                    double zoneDist = 0.0, zoneFuel = 0.0;
                    TimeSpan zoneTime = new TimeSpan();

                    //загружаем список активностей датчика дополнительного оборудования
                    List<List<fmTrackPoint>> act_ind_pkts = new List<List<fmTrackPoint>>();
                    // With an equipment sensor set up, sensor activity over the day's GPS fixes is
                    // found so that work outside the zones can be separated out below.
                    if (obj.dopDeviceSensorId > 0)
                    {
                        fmSensor act_sensor = obj.getDopDeviceSensor();

                        act_ind_pkts = getSensorActivityList(all_gps_pakets, obj, act_sensor, 
                            new List<fmAlarmFeature>());
                    }


                    //анализируем активностность датчика по агротехнологическим зонам, для каждой зоны считаем:
                    // - суммарный пробег по зоне
                    // - суммарное топливо по зоне
                    // - суммарное время активности объекта по зоне
                    // - подтверждение пройденных зон по датчику активности дополнительного оборудования
                    // - аналогичные показатели по выходам за пределы зоны

                    //устройство парсинга пакетов
                    LanviNo.LanviNo sc = new LanviNo.LanviNo();

                    for (int j = 0; j < act_zones.Count; j++)
                    {
                        if (needStopReport) break;

                        //данные по конкретной зоне 
                        fmZoneAgroDayInfo zone_info = new fmZoneAgroDayInfo();
                        if (act_zones[j].culture != null)
                            zone_info.cultureName = act_zones[j].culture.name;
                        zone_info.id = act_zones[j].Uid;
                        zone_info.name = act_zones[j].Name;

                        //определяем заезды в текущую зону
                        List<fmVisitZoneInfo> zone_visits = act_zones[j].zoneVisits(all_pakets, obj, ref conn);
                        if (needStopReport) break;

                        //если были заезды в данную зону
                        if (zone_visits.Count > 0)
                        {
                            //считанные правильные заезды в зону
                            int works = 0;
                            for (int k = 0; k < zone_visits.Count; k++)
                            {
                                if (needStopReport) break;

                                //если есть датчик активности дополнительного оборудования, то считаем показания снимаемые для данного объекта 
                                if (obj.dopDeviceSensorId > 0)
                                {
                                    fmSensor act_sensor = obj.getDopDeviceSensor();

                                    //считываем пакеты для данного визита
                                    zone_visits[k].pkts = getAllPackets(obj, zone_visits[k].startVisit.AddHours(-1 * timeZone),
                                        zone_visits[k].endVisit.AddHours(-1 * timeZone), ref conn);

                                    //выделяем активности датчика доп. оборудования для данного заезда
                                    List<List<fmTrackPoint>> activity_list = getSensorActivityList(zone_visits[k].pkts, obj, 
                                        act_sensor, new List<fmAlarmFeature>());

                                    //считаем пробег и топливо для каждой активности
                                    for(int l = 0; l < activity_list.Count; l++)
                                    {
                                        //если текущий заезд вдруг оказался пустым
                                        if (activity_list[l].Count <= 1) continue;

                                        //список пакетов для данного заезда
                                        List<LanviNo.Terminal_Paket> activity_pkts = new List<LanviNo.Terminal_Paket>();
                                        for (int m = 0; m < activity_list[l].Count; m++)
                                        {
                                            LanviNo.Terminal_Paket pkt = new LanviNo.Terminal_Paket();
                                            if (parsePaket(activity_list[l][m].Packet, obj, sc, out pkt)) activity_pkts.Add(pkt);
                                        }

                                        //считаем общие пробег, топливо и время работы для данной зоны за сутки
                                        zone_info.dist += getDistance(activity_pkts, out tm_zero, out tm_end, obj, true) / 1000.0;
                                        zone_info.fuel += getFuel(activity_pkts, obj, ref conn);
                                        zone_info.time += getRunTime(activity_pkts, obj);
                                        works++;
                                    }
                                }

                                //если нет датчика активности, то считаем общее пересечение с зоной
                                else
                                {
                                    //считаем общие пробег, топливо и время работы для данной зоны за сутки
                                    zone_info.dist += zone_visits[k].dist;
                                    zone_info.fuel += zone_visits[k].fuel;
                                    zone_visits[k].pkts = getAllPackets(obj, zone_visits[k].startVisit.AddHours(-1 * timeZone),
                                        zone_visits[k].endVisit.AddHours(-1 * timeZone), ref conn);
                                    zone_info.time += getRunTime(zone_visits[k].pkts, obj);
                                    works++;
                                }
                            }

                            zoneDist += zone_info.dist;
                            zoneFuel += zone_info.fuel;
                            zoneTime += zone_info.time;

                            //если засчитан хотя бы один заезд в данную зону, то заносим ее в отчет
                            if (works > 0) item_info.zonesInfo.Add(zone_info);
                        }

                        //если есть активности дополнительного устройства, то оставляем только точки за пределами текущей зоны
                        if (act_ind_pkts.Count > 0)
                        {
                            for (int l = 0; l < act_ind_pkts.Count; l++)
                            {
                                if (needStopReport) break;
                                List<fmTrackPoint> inds = new List<fmTrackPoint>();
                                for (int m = 0; m < act_ind_pkts[l].Count; m++)
                                    if (!act_zones[j].pointIntoZone(act_ind_pkts[l][m].Lat, act_ind_pkts[l][m].Lon))
                                    {
                                        inds.Add(act_ind_pkts[l][m]);
                                    }
                                act_ind_pkts[l] = inds;
                            }
                        }
                    }

                    //анализируем все выходы за пределы зоны и фиксируем только их
                    for (int j = 0; j < act_ind_pkts.Count; j++)
                    {
                        if (needStopReport) break;
                        // A span with no points left after the zones removed theirs was wholly
                        // inside zones, so it gets no outside-zone entry.
                        if (act_ind_pkts[j].Count <= 0) continue;
                        fmOutZoneAgroWorkInfo inf = new fmOutZoneAgroWorkInfo();
                        inf.start = act_ind_pkts[j][0].time;
                        inf.stop = act_ind_pkts[j][act_ind_pkts[j].Count - 1].time;

                        List<LanviNo.Terminal_Paket> list_pkg =
                            getAllPackets(obj, inf.start.AddHours(-1 * timeZone), 
                            inf.stop.AddHours(-1 * timeZone), ref conn);

                        inf.dist = getDistance(list_pkg, out tm_zero, out tm_end, obj, true) / 1000.0;
                       inf.fuel = getFuel(list_pkg, obj, ref conn);
                       inf.runTime = getRunTime(list_pkg, obj);

                       item_info.workOutZones.Add(inf);
                    }
                    
                    //вычисляем итоговую информацию по агротехнологическим зонам:
                    // - суммарный пробег выборки по зонам
                    // - суммарное топливо выборки по зонам
                    // - суммарное время активности объекта по зонам
                    // - суммарное время вне рабочих зон
                    // - суммарное топливо вне рабочих зон
                    // - суммарный пробег вне рабочих зон
                    item_info.workDist = zoneDist;
                    item_info.workFuel = zoneFuel;
                    item_info.workHours = zoneTime;

                    // Figures outside the zones are found as the whole day minus the zone totals.
                    // For example, 12 km for the day with 9 km in zones gives 3 km outside.
                    item_info.runFuel = item_info.fuel - item_info.workFuel;
                    item_info.runDist = dist - zoneDist;
                    item_info.runHours = getRunTime(all_pakets, obj) - item_info.workHours;

                    //вычисляем рабочую единицу по данному объекту
                    item_info.tile = getTile(ref conn, all_pakets, obj.Uid);

                    result.daysInfo.Add(item_info);

                    //переходим на следующие сутки
                    all_pakets.Clear();
                    current_start = current_start.AddDays(1);
                    current_end = current_end.AddDays(1);
                    i++;
                    ds = null;
                    da = null;
                }
            }
            catch (Exception e)
            {
                // On any error the whole report is null, so callers must check for null.
                result = null;
                fmServer.OnError(e);
            }

            return result;
        }

        /// <summary>
        /// Получить рабочую единицу по указанным пакетам за сутки
        /// </summary>
        private fmAgroTailClass getTile(ref MySqlConnection conn, List<LanviNo.Terminal_Paket> all_pakets, long objId)
        {
            fmAgroTailClass result = null;
            try
            {
                //справляемся об РФИД рабочих единиц от конца к началу
                for (int i = all_pakets.Count - 1; i >= 0; i--)
                {
                    if (all_pakets[i].ExtendedData == null) continue;
                    long _rfid = all_pakets[i].ExtendedData.getRFID1();

                    if (_rfid > 0)
                    {
                        result = new fmAgroTailClass();
                        if (result.loadOnRFID(_rfid, ref conn) == null) break;
                        result = null;
                    }
                }

                //если рфид не удалось определить по пакетам
                if (result == null)
                    result = fmRegAgroTile.getTile(ref conn, objId, all_pakets[0].Time.Date);
            }
            catch (Exception e)
            {
                result = null;
                fmServer.OnError(e);
            }
            return result;
        }
        #endregion

        #region Отчет по идентификаторам водителей
        
        /// <summary>
        /// Does the same as the full overload, with the address lookup turned on.
        /// </summary>
        public List<fmDriverReportInfo> getDriversReport(fmObject obj, DateTime first, DateTime second, ref MySqlConnection conn, List<fmDriver> drivers, long userGroupID)
        {
            return getDriversReport(obj, first, second, ref conn, drivers, userGroupID, true);
        }
        
        public List<fmDriverReportInfo> getDriversReport(fmObject obj, DateTime first, DateTime second, ref MySqlConnection conn, 
            List<fmDriver> drivers, long userGroupID, bool needAddress)
        {
            List<fmDriverReportInfo> result = new List<fmDriverReportInfo>();
            FM_Address addr = new FM_Address();
            try
            {
                //загружаем весь список пакетов за указанный временной интервал
                List<LanviNo.Terminal_Paket> all_pakets = getAllPackets(obj, first, second, ref conn);
                // A driver log-in is recorded once per unbroken series of the same RFID. Another
                // RFID, or a packet with IO data and no RFID, starts a new series.
                bool alarmFlag = false;
                long lastRfid = -1;
                for (int i = 0; i < all_pakets.Count; i++)
                {
                    if (all_pakets[i].ExtendedData == null)
                    {
                        if (all_pakets[i].IOData != null) alarmFlag = false;
                        continue;
                    }
                    long rfid = all_pakets[i].ExtendedData.getRFID1();
                    if (rfid <= 0)
                    {
                        if (all_pakets[i].IOData != null) alarmFlag = false;
                        continue;
                    }

                    //если другой РФИД
                    if (rfid != lastRfid) alarmFlag = false;
                    if (alarmFlag) continue;

                    //фиксируем этот РФИД
                    alarmFlag = true;
                    lastRfid = rfid;
                    fmDriverReportInfo info = new fmDriverReportInfo();
                    info.objName = obj.Name;
                    info.objUid = obj.Uid;
                    info.rfid = rfid;
                    info.time = all_pakets[i].Time;

                    // The driver name is taken from the first driver with a matching RFID. It
                    // stays unset for an unknown card.
                    for (int j = 0; j < drivers.Count; j++)
                        if (drivers[j].rfid == rfid)
                        {
                            info.rfidName = drivers[j].fio;
                            break;
                        }
                    if (all_pakets[i].GPSData != null)
                    {
                        if (all_pakets[i].GPSData.State == LanviNo.GPSstate.GPS_valid)
                        {
                            info.lat = all_pakets[i].GPSData.Latitude;
                            info.lon = all_pakets[i].GPSData.Longitude;
                            // The address is looked up only for a valid GPS fix and only when it
                            // was asked for, since each lookup queries the database.
                            if (needAddress) info.addr = addr.GetAddress(ref conn, info.lon, info.lat, obj.GroupId, true, userGroupID);
                        }
                    }
                    result.Add(info);
                }

            }
            catch (Exception e)
            {
                result = null;
                fmServer.OnError(e);
            }

            return result;
        }

        #endregion
    }

    #endregion
}
