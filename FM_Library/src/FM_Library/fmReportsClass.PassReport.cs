/*
 * Builds a passenger-traffic report in Excel for each mail group and sends it by mail.
 * getPassReport drives Excel through COM late binding and reads telemetry and zone data over one
 * MySQL connection, writing one sheet row per vehicle object. Each entry of emails names a group
 * and its recipients. For that group a workbook is created from the pass.xls template beside the
 * executable, and headers are written. Every object of the group that carries the three required
 * composite sensors gets a row built from its packets, sensor counts, park and route zone visits,
 * route statistics and speed alarms; the workbook is then saved under Reports, closed and mailed
 * to each address. The connection and the Excel instance are shared by all groups and released in
 * the finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    public partial class fmReportsClass
    {
        /// <summary>
        /// start and stop bound the packet query for every object and also appear in the title and
        /// mail subject through ToLocalTime, which treats Utc and Unspecified values as UTC. Each
        /// emails entry is read as GroupName:addr1;addr2. An entry without a colon throws on
        /// splitted[1], the outer catch hands that to fmServer.OnError, and no later entry is
        /// processed.
        /// </summary>
        public void getPassReport(DateTime start, DateTime stop, List<string> emails)
        {
        string szExcelAppProgID = "Excel.Application";
        // Excel's xlShiftDown constant, passed to Rows.Insert below so rows under the insertion
        // point move down instead of being overwritten.
        const int xlShiftDown = -4121;

        // Получаем информацию о типе объекта с помощью ProgID
        Type ExcelType = Type.GetTypeFromProgID(szExcelAppProgID);
        // Starts an Excel instance through COM; every later call goes through InvokeMember on
        // plain object references, so member names are only resolved at run time and a misspelt
        // name fails only when that line runs.
        object ExcelApp = Activator.CreateInstance(ExcelType);
        // One connection serves every query and helper call below, passed by ref. It is opened
        // inside try and closed in finally, so helpers must not close it themselves.
        MySqlConnection conn0 = new MySqlConnection(fmServer.getConnectionString());
        // Declared outside try so the finally block can close a workbook left open by an
        // exception; it is reset to null after each normal close so that block does not close it
        // twice.
        object Workbook = null;

        try
        {
            // Получаем набор Workbooks
            object Workbooks = ExcelApp.GetType().InvokeMember("Workbooks",
                                   BindingFlags.GetProperty, null, ExcelApp, null);

            // Must be open before loadAllGroups and before every adapter Fill below, all of which
            // reuse this same connection.
            conn0.Open();

            // All groups with their objects and sensors are loaded once here and reused for every
            // emails entry, so group membership is read only at the start of the run.
            fmObjectGroupsGroup groups = new fmObjectGroupsGroup();
            groups.loadAllGroups(ref conn0);

            // One pass per emails entry. Entries are matched to groups by name rather than by
            // index, so groupNumber only indexes emails.
            for (int groupNumber = 0; groupNumber < emails.Count; groupNumber++)
            {
                // Создаем новый Workbook
                // Each group gets its own workbook from the template, so no rows of an earlier
                // group reach the next group's mail.
                object[] Parameters = new Object[1];
                // The path is built from the startup folder, so the template must sit next to the
                // executable for Add to find it.
                string filp=string.Format(Application.StartupPath + "\\pass.xls");
                Parameters[0] = filp;
                // Passing a file path to Workbooks.Add opens a new unsaved workbook based on that
                // file, so the template itself is never written to.
                Workbook = Workbooks.GetType().InvokeMember("Add",
                          BindingFlags.InvokeMethod, null, Workbooks, Parameters);

                // Получаем набор Sheets
                object Sheets = Workbook.GetType().InvokeMember("Worksheets",
                                       BindingFlags.GetProperty, null, Workbook, null);

                // Получаем объект ActiveSheet
                Parameters[0] = 1;
                // Item(1) is the first worksheet of the new workbook; all cells in this pass are
                // written to it.
                object ActiveSheet = Sheets.GetType().InvokeMember("Item",
                         BindingFlags.GetProperty, null, Sheets, Parameters);

                // Sheet row for the next object. Title and group name occupy rows 1 and 2 and
                // headers row 3, so data starts at row 4 and grows by one per object.
                int i = 4;
                DateTime timeStart = new DateTime();
                DateTime timeStop = new DateTime();

                // Row 3 gets sixteen headers in columns A through P, and each data row later fills
                // the same sixteen columns.
                object range = ActiveSheet.GetType().InvokeMember("Range",
                           BindingFlags.GetProperty, null, ActiveSheet, new Object[]{"A3"});
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Объект"});

                range = ActiveSheet.GetType().InvokeMember("Range",BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "B3" });;
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Перевезено пассажиров, шт" });

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "C3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Перевезено пассажиров (Тариф 1), шт" });

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "D3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Перевезено пассажиров (Тариф 2), шт" });

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "E3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] {"Движение с открытой дверью, раз" });

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "F3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] {"Пробег, км" });

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "G3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] {"Расход топлива по датчику, л"});

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "H3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Норморасход топлива, л"});

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "I3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Дата и время выезда из парка"});

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "J3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Дата и время возвращения в парк"});

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "K3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] {"Время прибытия на маршрут"});

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "L3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Время убытия с маршрута"});
                    
                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "M3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Сход с маршрута, раз"});

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "N3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Количество рейсов, шт"});

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "O3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "План рейсов, шт"});

                range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "P3" });
                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] {"Нарушение скоростного режима, раз"});

                //формируем список объектов группы, у которых есть все три составных датчика
                List<fmObject> objs = new List<fmObject>();
                // Flags recording which of the three required composite sensors the current
                // candidate object carries.
                bool hasSensor1 = false;
                bool hasSensor2 = false;
                bool hasSensor3 = false;

                // splitted[0] is the group name matched against groups and written to A2;
                // splitted[1] holds the recipient list.
                string[] splitted = emails[groupNumber].Split(':');
                // Empty parts are dropped, so "x;;y;" yields two addresses; a list with no
                // addresses still produces and saves the report but sends nothing.
                string[] adrs = splitted[1].Split(new string[] {";"}, StringSplitOptions.RemoveEmptyEntries);

                for (int ig = 0; ig < groups.Groups.Count; ig++)
                {
                    // Every group whose Name equals the entry's name contributes objects; two
                    // groups sharing a name would both be scanned and their objects listed
                    // together.
                    if (splitted[0] != groups.Groups[ig].Name) continue;

                    for (int iobj = 0; iobj < groups.Groups[ig].fmObjects.Count; iobj++)
                    {
                        // Objects without any composite sensor are skipped before their sensor
                        // list is walked.
                        if (!groups.Groups[ig].fmObjects[iobj].hasCompositSensor()) continue;
                        // Reset per object so flags set by one object cannot qualify the next one.
                        hasSensor1 = false;
                        hasSensor2 = false;
                        hasSensor3 = false;
                        for (int isen = 0; isen < groups.Groups[ig].fmObjects[iobj].Sensors.Count; isen++)
                        {
                            // Only composite sensors count, and names must match exactly,
                            // including the tariff suffix.
                            if (groups.Groups[ig].fmObjects[iobj].Sensors[isen].SensorType != fmSensorTypeEnum.ST_Composit) continue;
                            if (groups.Groups[ig].fmObjects[iobj].Sensors[isen].Name == "Проход пассажира для отчета") hasSensor1 = true;
                            if (groups.Groups[ig].fmObjects[iobj].Sensors[isen].Name == "Проход пассажира для отчета (Тариф 1)") hasSensor2 = true;
                            if (groups.Groups[ig].fmObjects[iobj].Sensors[isen].Name == "Движение с открытой дверью") hasSensor3 = true;
                        }

                        // An object is reported only when all three named sensors are present; one
                        // missing name excludes it from the sheet entirely.
                        if (hasSensor1 && hasSensor2 == true && hasSensor3)
                            objs.Add(groups.Groups[ig].fmObjects[iobj]);
                    }
                }



                object range1 = ActiveSheet.GetType().InvokeMember("Range",
                           BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "A1" });
                // Period title in A1, written with the same local-time format as the mail subject
                // sent later.
                range1.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range1, new Object[] { "Отчет по пассажиропотоку за период с " + start.ToLocalTime().ToString("dd.MM.yyyy HH:mm") + " до " + stop.ToLocalTime().ToString("dd.MM.yyyy HH:mm")});

                range1 = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "A2" });
                // A2 shows the group name exactly as given before the colon in the emails entry.
                range1.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range1, new Object[] { splitted[0] });



                // With an empty objs the loop body never runs, no rows are inserted, and only the
                // header, title and cleanup steps below apply.
                foreach (fmObject obj in objs)
                {
                    // All packets of the object between start and stop are fetched once and shared
                    // by every measurement helper below, so each figure in the row comes from the
                    // same packet set.
                    List<LanviNo.Terminal_Paket> allpaks = getAllPackets(obj, start, stop, ref conn0);
                    // getDistance's result is divided by 1000 for the kilometre column F; the true
                    // argument is passed as given.
                    double dist = getDistance(allpaks, out timeStart, out timeStop, obj, true)/1000;

                    TimeSpan motohours = getMotoHours(obj, allpaks);
                    // Sensor fuel goes to column G; a result of exactly zero together with a
                    // positive distance is shown as a missing sensor there.
                    double fuel = getFuel(allpaks, obj, ref conn0);
                    // Stays 0 when SummerFuelCost is not positive, and column H then shows the
                    // no-norm text instead of a number.
                    double normFuel = 0;
                    if (obj.SummerFuelCost > 0)
                        normFuel = getNormFuel(obj, allpaks, motohours);

                    // Before row i is written, a blank row is inserted at i+1, pushing everything
                    // from there down. First object: row 5 is inserted, row 4 is written, i
                    // becomes 5; the second object inserts at 6 and writes 5.
                    object rows = ActiveSheet.GetType().InvokeMember("Rows",
                            BindingFlags.GetProperty, null, ActiveSheet, new Object[] { (i + 1).ToString() + ":" + (i + 1).ToString() });
                    rows.GetType().InvokeMember("Insert", BindingFlags.InvokeMethod, null, rows, new Object[] { xlShiftDown });

                    range = ActiveSheet.GetType().InvokeMember("Range",
                           BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "A" + i.ToString() });
                    // Column A holds the object's name; the remaining cells of row i are filled
                    // below in column order B to P.
                    range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { obj.Name });

                    // Raw action counts of the three composite sensors; they stay 0 when a sensor
                    // name is not found, which the cells below show as text.
                    int countPass = 0;
                    int countPass1 = 0;
                    int countDoor = 0;

                    int paddCount = 0;

                    // When an object has several velocity sensors the loop keeps overwriting this,
                    // so the last one in the list is the one used for column P.
                    fmVelocitySensor currSpeedSensor = null;

                    for (int isen = 0; isen < obj.Sensors.Count; isen++)
                    {
                        if (obj.Sensors[isen].SensorType == fmSensorTypeEnum.ST_Velocity)
                            currSpeedSensor = (fmVelocitySensor)obj.Sensors[isen];

                        // Each named composite sensor's action count is taken from the shared
                        // packet list via getSensorActionCount.
                        if (obj.Sensors[isen].SensorType == fmSensorTypeEnum.ST_Composit)
                        {
                            if (obj.Sensors[isen].Name == "Проход пассажира для отчета")
                                countPass = getSensorActionCount(allpaks, obj.Sensors[isen], obj, ref conn0);

                            if (obj.Sensors[isen].Name == "Проход пассажира для отчета (Тариф 1)")
                                countPass1 = getSensorActionCount(allpaks, obj.Sensors[isen], obj, ref conn0);

                            if (obj.Sensors[isen].Name == "Движение с открытой дверью")
                                countDoor = getSensorActionCount(allpaks, obj.Sensors[isen], obj, ref conn0);
                        }
                    }

                    //парк

                    MySqlDataAdapter zoneAdapter = new MySqlDataAdapter(string.Format("select distinct t1.uid from fm_alarmfeature as t1, fm_alarmobject as t2 where t1.name like '%Парк%' and t1.prior=5 and t1.feat_type=1 and t2.objid={0} and t2.alarmfid=t1.uid limit 1", obj.Uid), conn0);
                    DataTable tble = new DataTable();
                    zoneAdapter.Fill(tble);

                    // The park zone is the first alarm feature linked to the object through
                    // fm_alarmobject whose name contains the park word, with prior 5 and feat_type
                    // 1; limit 1 keeps at most one row.
                    fmAlarmFeature parkZone = null;

                    try
                    {
                        if (tble.Rows.Count > 0)
                        {
                            parkZone = new fmAlarmFeature();
                            parkZone.Uid = Convert.ToInt64(tble.Rows[0]["uid"]);
                            // The zone is kept only when loadFeature returns null; any other
                            // return value discards it. Exceptions inside the try are swallowed,
                            // leaving parkZone at whatever it held when the exception was thrown.
                            if (parkZone.loadFeature(ref conn0) != null) parkZone = null;
                        }
                    }
                    catch
                    {
                    }

                    // Route zone lookup, built the same way as the park lookup but matching names
                    // that contain the route word.
                    zoneAdapter = new MySqlDataAdapter(string.Format("select distinct t1.uid from fm_alarmfeature as t1, fm_alarmobject as t2 where t1.name like '%Маршрут%' and t1.prior=5 and t1.feat_type=1 and t2.objid={0} and t2.alarmfid=t1.uid limit 1", obj.Uid), conn0);
                    tble = new DataTable();
                    zoneAdapter.Fill(tble);

                    // Null here makes columns K and L show the no-route text, whatever the park
                    // data says.
                    fmAlarmFeature routeZone = null;

                    try
                    {
                        if (tble.Rows.Count > 0)
                        {
                            routeZone = new fmAlarmFeature();
                            routeZone.Uid = Convert.ToInt64(tble.Rows[0]["uid"]);
                            // Same rule as for the park zone: a non-null result from loadFeature
                            // drops the route zone.
                            if (routeZone.loadFeature(ref conn0) != null) routeZone = null;
                        }
                    }
                    catch
                    {
                    }

                    List<fmVisitZoneInfo> visitsPark = new List<fmVisitZoneInfo>();
                    bool isAll = false;

                    // DateTime.MinValue is the "not found" marker for all four park and route
                    // times; later cells compare against it to choose text instead of a time.
                    DateTime timeStart1 = DateTime.MinValue;
                    DateTime timeStop1 = DateTime.MinValue;

                    if (parkZone != null)
                    {
                        visitsPark = parkZone.zoneVisits(allpaks, obj, ref conn0);
                        //если обнаружено несколько выездов, тогда все остальные пакеты не рассматриваем
                        if (visitsPark.Count <= 1)
                        {
                            // Evaluated only when there is at most one park visit, so with several
                            // visits isAll stays false.
                            isAll = parkZone.allPaksInZone(allpaks);
                        }
                        if (visitsPark.Count > 0)
                        {
                            // The end of the first visit is taken as departure and the start of
                            // the last visit as return. With visits 00:00–06:00 and 21:00–23:59,
                            // departure is 06:00 and return is 21:00.
                            timeStop1 = visitsPark[0].endVisit;
                            timeStart1 = visitsPark[visitsPark.Count - 1].startVisit;
                        }

                        //если время выезда из парка получилось больше, чем время заезда в парк, тогда сбрасываем в минимальное
                        if (timeStart1 < timeStop1)
                            timeStart1 = DateTime.MinValue;
                    }

                    List<fmVisitZoneInfo> visitsRoute = new List<fmVisitZoneInfo>();

                    DateTime timeStart2 = DateTime.MinValue;
                    DateTime timeStop2 = DateTime.MinValue;

                    if (routeZone != null)
                    {
                        // Route visits are computed whenever a route zone exists, but turned into
                        // times only when isAll is false; otherwise timeStart2 and timeStop2 stay
                        // MinValue.
                        visitsRoute = routeZone.zoneVisits(allpaks, obj, ref conn0);
                        if (!isAll)
                        {
                            for (int irt = 0; irt < visitsRoute.Count; irt++)
                            {
                                // The arrival on route is the first visit starting after park
                                // departure. When departure is MinValue any visit qualifies, so
                                // the first route visit is used.
                                if (visitsRoute[irt].startVisit > timeStop1)
                                {
                                    timeStart2 = visitsRoute[irt].startVisit;
                                    break;
                                }
                            }
                            // Departure from the route is the end of the last route visit, taken
                            // without regard to the park return time; column L then checks it
                            // against that return.
                            if (visitsRoute.Count > 0)
                                timeStop2 = visitsRoute[visitsRoute.Count - 1].endVisit;
                        }
                    }

                    //округление до целых
                    countPass = (int)(Math.Round((double)countPass / 2));
                    // Raw counts are halved, and Math.Round rounds halves to even: a raw 9 gives
                    // 4.5 and becomes 4, a raw 7 gives 3.5 and becomes 4, a raw 5 gives 2.5 and
                    // becomes 2.
                    countPass1 = (int)(Math.Round((double)countPass1 / 2));
                    // Tariff 2 is the rounded total minus the rounded tariff 1; for example, raw
                    // counts 9 and 4 give 4 − 2 = 2. The result is not clamped, so it is negative
                    // when tariff 1 exceeds the total.
                    int countPass2 = countPass - countPass1;

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "B" + i.ToString() });
                    // B shows text for zero, while C and D below test for exactly zero, so a
                    // negative tariff-2 value is written as a number.
                    if (countPass > 0)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { countPass });
                    else
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Перевезенных пассажиров нет" });

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "C" + i.ToString() });
                    if (countPass1 == 0)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Перевезенных пассажиров Тарифа 1 нет" });
                    else
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { countPass1 });

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "D" + i.ToString() });
                    if (countPass2 == 0)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Перевезенных пассажиров Тарифа 2 нет" });
                    else
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { countPass2 });

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "E" + i.ToString() });
                    // E counts open-door movements, shown as text when there were none.
                    if (countDoor > 0)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { countDoor });
                    else
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Нарушение отсутствует" });
                        

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "F" + i.ToString() });
                    // F always gets the numeric distance, even 0.
                    range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { dist});

                    //расход топлива
                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "G" + i.ToString() });
                    // G: with a positive distance, a positive norm and zero sensor fuel the cell
                    // shows the missing-sensor text; otherwise the sensor value is written.
                    if (dist> 0 && normFuel >0 && fuel == 0)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Датчик не установлен" }); 
                    else
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { fuel });


                    // This rewrites the same G cell, because range still points at G. It covers
                    // objects with no norm, whose normFuel is 0 and so never meet the condition
                    // above.
                    if (obj.SummerFuelCost == 0 && dist > 0 && fuel == 0)
                        {
                            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Датчик не установлен" });
                        }
                        


                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "H" + i.ToString() });
                    // H shows the configured-norm text only when SummerFuelCost is exactly zero; a
                    // negative value leaves normFuel at 0, and that 0 is written as a number.
                    if (obj.SummerFuelCost == 0)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Норморасход не задан" });
                        else
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { normFuel });

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "I" + i.ToString() });
                    if (parkZone == null)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Зона парка не указана" });
                    else
                    {
                        // I, departure from park: text when the object stayed in the park or no
                        // departure was found, otherwise the local departure time.
                        if (isAll || (timeStop1 == DateTime.MinValue))
                            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Объект не покидал парк" });

                        else
                            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { timeStop1.ToLocalTime().ToString() });
                    }

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "J" + i.ToString() });
                    if (parkZone == null)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Зона парка не указана" });
                    else
                    {
                        // J, return to park: MinValue here also covers a single visit whose return
                        // was reset above.
                        if (timeStart1 == DateTime.MinValue)
                            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Объект не вернулся в парк" });
                        else
                            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { timeStart1.ToLocalTime().ToString() });
                    }

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "K" + i.ToString() });
                    if (routeZone == null)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Маршрут не задан" });
                    else
                    {
                        // K: without a route arrival it shows the off-route text, prefixed with
                        // the park departure time when one is known.
                        if (timeStart2 == DateTime.MinValue)
                        {
                            if (timeStop1 == DateTime.MinValue)
                                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Работа Объекта вне маршрута" });
                            else
                                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { timeStop1.ToLocalTime().ToString() + " Работа Объекта вне маршрута" });
                        }
                        else
                            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { timeStart2.ToLocalTime().ToString() });
                    }

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "L" + i.ToString() });
                    if (routeZone == null)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Маршрут не задан" });
                    else
                    {
                        // L, departure from route: a missing route end gives the off-route text.
                        if (timeStop2 == DateTime.MinValue)
                        {
                                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Работа Объекта вне маршрута" });
                        }
                        else
                        {
                            // A route end after the park return also gives off-route text. If
                            // return is MinValue, any real route end is later, so the text is
                            // always shown; e.g. route end 20:00 with return 21:00 shows 20:00.
                            if (timeStop2 > timeStart1)
                                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Работа Объекта вне маршрута" });
                            else
                                range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { timeStop2.ToLocalTime().ToString() });
                        }
                    }

                    fmRouteClass route = null;

                    // Transportations linked to the object, joined with its carrier; only the
                    // route id of the first returned row is used. The second format argument does
                    // not appear in the query text.
                    MySqlDataAdapter adapt = new MySqlDataAdapter(string.Format("select t1.id_route as uid, t1.rate as rate, t1.start_time as st ,t1.stop_time as en, t4.name as name from fm_transportations as t1, fm_transpobjects as t2, fm_carrierobjects as t3, fm_carrier as t4 where t2.id_object={0} and t2.id_transp=t1.uid and t3.id_object={0} and t4.uid=t3.id_carrier", 
                        obj.Uid, start.ToString(fmServer.DateTimeFormat)), conn0);
                    DataTable tbl = new DataTable();
                    adapt.Fill(tbl);

                    for (int dtb = 0; dtb < tbl.Rows.Count; dtb++)
                    {
                        // The loop breaks after the first row, so at most one route is loaded and
                        // row order decides which one.
                        route = fmRouteClass.load(Convert.ToInt64(tbl.Rows[dtb]["uid"]));
                        break;
                    }

                    // Route figures for columns M, N and O; they stay 0 when getRouteReport
                    // returns no entries.
                    int countNorm = 0;
                    int countTrap = 0;
                    int normRate = 0;

                    if (route != null)
                    {
                        // Route statistics for the whole period. Each entry counts as one trip in
                        // countTrap, and normRate keeps the value of the last entry.
                        List<fmRouteReportInfo> alarmStatistic = getRouteReport(obj, start, stop, ref conn0);

                        for (int ir = 0; ir < alarmStatistic.Count; ir++)
                        {
                            normRate = alarmStatistic[ir].normRate;
                            countTrap++;
                            for (int iA = 0; iA < alarmStatistic[ir].alarms.Count; iA++)
                            {
                                // Column M counts alarms whose text contains the
                                // sequence-violation phrase, summed over all trips.
                                if (alarmStatistic[ir].alarms[iA].AlarmText.Contains("Нарушение последовательности посещения"))
                                    countNorm++;
                            }
                        }
                    }

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "M" + i.ToString() });
                    // M, N and O all show text when no route was loaded, even if a route zone
                    // exists.
                    if (route == null)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Маршрут не задан" });
                    else
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { countNorm });

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "N" + i.ToString() });
                    if (route == null)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "План рейсов не задан" });
                    else
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { countTrap });

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "O" + i.ToString() });
                    if (route == null)
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "План рейсов не задан" });
                    else
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { normRate });

                    range = ActiveSheet.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, ActiveSheet, new Object[] { "P" + i.ToString() });
                    // P counts post alarms of the chosen velocity sensor whose priority is
                    // critical, serious or unserious; other priorities are ignored.
                    if (currSpeedSensor != null)
                    {
                        // Reset here, inside the sensor check, so the count covers only this
                        // object's alarms.
                        paddCount=0;
                        List<fmAlarms> alarmsss = currSpeedSensor.getPostAlarms(allpaks);
                        for (int zz = 0; zz < alarmsss.Count; zz++)
                        {
                            if (alarmsss[zz].Priority == fmPriorityEnum.P_Critical || alarmsss[zz].Priority == fmPriorityEnum.P_Serious || alarmsss[zz].Priority == fmPriorityEnum.P_UnSerious) paddCount++;
                        }

                        if (paddCount > 0)
                        {
                            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { paddCount});
                        }
                        else
                        {
                            range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Нарушение отсутствует" });
                        }
                    }
                    else
                    {
                        range.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, range, new Object[] { "Датчик не задан" });
                    }

                    // Moves to the blank row inserted above, which the next object will fill.
                    i++;
                }

                object currentFind = ActiveSheet.GetType().InvokeMember("Cells",
                           BindingFlags.GetProperty, null, ActiveSheet, new Object[] { });
                object Columns = currentFind.GetType().InvokeMember("Columns", BindingFlags.GetProperty, null, currentFind, new Object[] { });
                // Autofitting every column of the sheet after all rows are written sizes them to
                // the longest header or value.
                Columns.GetType().InvokeMember("AutoFit", BindingFlags.InvokeMethod, null, Columns, new Object[] { });

                // Removes rows i and i+1: the last blank inserted row plus the template row that
                // was pushed below it. With 0, 1 or 2 objects, rows 4:5, 5:6 or 6:7 go, so
                // template row 5 is always removed and row 4 is either overwritten or removed.
                object Rows1 = ActiveSheet.GetType().InvokeMember("Rows",
                           BindingFlags.GetProperty, null, ActiveSheet, new Object[] {i.ToString() + ":" + (i + 1).ToString()});
                Rows1.GetType().InvokeMember("Delete", BindingFlags.InvokeMethod, null, Rows1, new Object[] { xlShiftDown });



                //сохраняем файл
                filp = string.Format(Application.StartupPath + "\\Reports\\pass_{0}.xls", DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));

                // The file name carries the current local time down to the second, inside a
                // Reports folder under the startup path.
                Parameters[0] = filp;
                Workbook.GetType().InvokeMember("SaveAs", BindingFlags.InvokeMethod, null, Workbook, Parameters);
                //закрываем


                Parameters[0] = true;
                // Close(true) asks Excel to save changes on close; the workbook has just been
                // saved under filp.
                Workbook.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, Workbook, Parameters);
                // Cleared so the finally block does not try to close this workbook again.
                Workbook = null;

                fmMailSender sender = new fmMailSender();

                List<string> files = new List<string>();
                // The saved report file is the only attachment sent to every recipient of this
                // entry.
                files.Add(filp);
                string err = "";
                // One mail per address; a failure on one address is logged and the loop continues
                // with the next.
                for (int ak = 0; ak < adrs.Length; ak++)
                {
                    // Subject repeats the sheet title; the body is empty, and sendMail returns an
                    // error text or an empty value.
                    err = sender.sendMail(adrs[ak], "Отчет по пассажиропотоку за период с " + start.ToLocalTime().ToString("dd.MM.yyyy HH:mm") + " до " + stop.ToLocalTime().ToString("dd.MM.yyyy HH:mm"), "", files);
                    if (!string.IsNullOrEmpty(err))
                        fmServer.AddToLog(err);
                }

            }

        }
        catch (Exception ex)
        {
            // Any exception ends the whole run; entries not yet processed get no report.
            fmServer.OnError(ex);
        }
        finally
        {
            // Runs even after a failure so the shared connection is closed on every path.
            conn0.Close();
            try
            {
                // Only a workbook left open by an exception reaches here; it is closed without
                // saving, and any error during that close is ignored.
                if (Workbook != null)
                    Workbook.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, Workbook, new Object[] { false });
            }
            catch
            {
            }
            // Quits the Excel instance started at the beginning, then releases the COM reference
            // so the process can end.
            ExcelApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, ExcelApp, null);
            Marshal.ReleaseComObject(ExcelApp);
            // GetTotalMemory(true) forces a full collection, so released COM wrappers are
            // collected before the method returns.
            GC.GetTotalMemory(true);
        }
        }
    }
}
