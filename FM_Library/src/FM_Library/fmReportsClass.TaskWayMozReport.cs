/*
 * Builds three kinds of reports for tracked objects from stored terminal packets: per-task route
 * reports, visits to user objects, and per-day shift summaries. The task and daily reports first
 * pick one fuel sensor, plus an optional counter sensor, by the same precedence rules. They then
 * load packets and, when summTeltCount is set, turn counter 1 into a running total. Shared helpers
 * then compute distance, run time, engine hours, parking and fuel from those packets. The task
 * report takes its periods from fm_taskway rows and checks planned points against point-visit
 * alarms; the daily report walks the period one report-zone day at a time, reading the object's
 * packet table directly.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using LanviNo;
using System.Data;
using System.Timers;
using System.Collections;
using System.Net.Mail;
using System.Windows.Forms;
using SocialExplorer.IO.FastDBF;

namespace FM_Library
{
  public partial class fmReportsClass
  {
      /// <summary>
       /// Получения отчета по заданиям трека
      /// </summary>
      /// <param name="obj">Объект трека</param>
      /// <param name="firstDate">Начало запрашиваемого отчета</param>
      /// <param name="secondDate">Конец запрашиваемого отчета</param>
      /// <returns></returns>
      public List<fmTaskWayReportInfo> getTaskWayReportMoz(fmObject obj, DateTime first, DateTime second, ref MySqlConnection conn,bool controlDopDevice,double minTrackAlarmDist,List<fmAlarmFeature> feats,List<fmAlarmFeature> bas)
    {
       
        
        // Records are appended in task-row order. On an exception the catch below only reports the
        // error, so the caller still receives the records built so far.
        List<fmTaskWayReportInfo> result = new List<fmTaskWayReportInfo>();
        // The query picks every task of the object whose start or stop falls inside [first,
        // second], or whose span contains the whole range. DISTINCT keeps one row per task uid.
        // Dates go into the SQL text formatted with fmServer.DateTimeFormat.
        try
        {
          //выбираем все задания для объекта за заданный период


          MySqlDataAdapter adapter = new MySqlDataAdapter(
              String.Format("select distinct uid from fm_taskway where objuid={0} and ((starttime between '{1}' and '{2}') or (stoptime between '{1}' and '{2}') or ('{1}' between starttime and stoptime and '{2}' between starttime and stoptime))",
              obj.Uid, first.ToString(fmServer.DateTimeFormat), second.ToString(fmServer.DateTimeFormat)), conn);
          DataTable dt = new DataTable();
          adapter.Fill(dt);
            
            // fsens is the one sensor whose readings feed the fuel figures. fsens_counter holds
            // counter sensor 27 separately and is passed to the fuel routines alongside fsens.
            fmSensor fsens=null;
            fmCounterSensorClass fsens_counter=null;
            bool flagCAN = false;
            // These four flags record whether the object has counter, RS232, CAN or CAN-tank fuel
            // equipment; the loop below uses them to block lower-priority sensor types.
            bool flag_counter_fuel = obj.hasFuelCounter() > 0;
            bool flag_rs232_fuel = obj.hasFuelRS232() > 0;
            bool flag_can = obj.hasFuelCAN() > 0;
            bool flag_tank_can = obj.hasFuelTankCAN() > 0;

            // In summing mode the first analog or LLS sensor found replaces whatever fsens held so
            // far. These flags stop later sensors of the same kind from replacing it again.
            bool sum_sens = false;
            bool sum_lls = false;

            //Определяем датчиков топлива
            for (int i = 0; i < obj.Sensors.Count; i++)
            {

                // Analog fuel sensors count only when the object has none of the four other fuel
                // sources. Example: an object with both a CAN fuel sensor and an analog one never
                // picks the analog one.
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel) 
                {
                    if (!flag_counter_fuel && !flag_rs232_fuel && !flag_can && !flag_tank_can)
                    {
                        if (obj.summAnalogFuel)
                        {
                            if (!sum_sens)
                            {
                                fsens = obj.Sensors[i];
                                sum_sens = true;
                            }
                        }
                        else
                        {
                            if (fsens == null) fsens = obj.Sensors[i];
                        }
                    }
                }
                // An ST_StrelaD232 sensor is taken only if there is no fuel counter, no CAN fuel
                // and nothing chosen yet.
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_StrelaD232) {
                    if (!flag_counter_fuel && !flag_can)
                        if (fsens == null) fsens = obj.Sensors[i];
                }
                // The cast to fmLLSSensor runs only after SensorType is ST_LLS, because &&
                // short-circuits.
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_LLS)
                {
                    if (!flag_counter_fuel && !flag_can)
                    {
                        if (obj.summLLS)
                        {
                            if (!sum_lls)
                            {
                                fsens = obj.Sensors[i];
                                sum_lls = true;
                            }
                        }
                        else
                        {
                            if (fsens == null) fsens = obj.Sensors[i];
                        }
                    }
                }
                // Counter sensors qualify only when their real type is fuel. Ids 26, 47 and 48
                // take fsens if it is still empty. Id 27 is always stored as fsens_counter, so the
                // last such sensor wins, and it becomes fsens only when useSub is off.
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Counter && ((fmCounterSensorClass)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_Fuel) 
                {
                    if (obj.Sensors[i].SensorId == 26)
                        if (fsens == null) fsens = obj.Sensors[i];

                    if (obj.Sensors[i].SensorId == 47)
                        if (fsens == null) fsens = obj.Sensors[i];
                    if (obj.Sensors[i].SensorId == 48)
                        if (fsens == null) fsens = obj.Sensors[i];

                    if (obj.Sensors[i].SensorId == 27) {
                        fsens_counter = (fmCounterSensorClass)obj.Sensors[i];
                        if (!((fmCounterSensorClass)obj.Sensors[i]).useSub)
                            if (fsens == null) fsens = obj.Sensors[i];
                    }

                }
                //датчик топлива с CAN-шины берем первым найденным
                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuel)
                {
                    // A CAN fuel sensor is skipped when a fuel counter exists. Otherwise it takes
                    // fsens if still empty, and it sets flagCAN even when another sensor already
                    // won; that alone disables the tank fallback below.
                    if (!flag_counter_fuel)
                    {
                        if (fsens == null) fsens = obj.Sensors[i];
                        flagCAN = true;
                    }
                }
            }
            // Fallback: the last CAN tank sensor in list order. It is used only when no CAN fuel
            // sensor was seen and no other sensor was chosen.
            if (!flagCAN && fsens == null)
            {
                //если датчик топлива не определен, то берем последний датчик топливного бака с CAN-шины
                for (int i = 0; i < obj.Sensors.Count; i++) if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuelTank) fsens = obj.Sensors[i];
            }
            //Проходимся по всем считанным заданиям
            for (int i = 0; i < dt.Rows.Count; i++)
          { if (needStopReport)
            {
               // Stops before the next task; records already in result are kept and returned.
               break;
            }
            fmTaskWay task = new fmTaskWay();
            task.uid = Convert.ToInt64(dt.Rows[i][0]);
            // A non-null return from load skips the task without adding any record for it.
            if (task.load() != null) continue;

            //Выбираем все пакеты за интересующий период
            List<Terminal_Paket> pakets = getAllPackets(obj, task.startTime, task.stopTime, ref conn);
            // With no packets in the planned span, the task gets a record holding one serious
            // AT_WayTaskAlarm that covers the planned start to stop. That record has no distance,
            // fuel or point data.
            if (pakets.Count == 0)
            {
              //Невыход на задание
              fmTaskWayReportInfo taskInfo = new fmTaskWayReportInfo();
              fmAlarms alarm = new fmAlarms();
              alarm.AlarmText = "Невыход на задание";
              alarm.ATime = task.startTime;
              alarm.Flag = fmAlarmTypeEnum.AT_WayTaskAlarm;
              alarm.ObjectId = obj.Uid;
              alarm.Priority = fmPriorityEnum.P_Serious;
              alarm.SensorId = task.uid;
              alarm.ZTime = task.stopTime;
              taskInfo.alarms.Add(alarm);
              taskInfo.numAlarms++;
              taskInfo.taskName = task.name;
              taskInfo.taskStart = task.startTime;
              taskInfo.taskStop = task.stopTime;
              taskInfo.taskUid = task.uid;
              taskInfo.objUid = obj.Uid;
              result.Add(taskInfo);
              continue;
            }

            if (needStopReport)
            {
               break;
            }

            long perevalRType = 0;


            // Counter 1 becomes a running total over all packets. Values 5, 3, 4
            // become 5, 8, 12. Packets without ExtendedData neither change nor reset the sum.
            if (obj.summTeltCount)
            {
                for (int k = 0; k < pakets.Count; k++)
                {
                    if(pakets[k].ExtendedData!=null)
                    {
                        pakets[k].ExtendedData.setCounter(1, perevalRType + pakets[k].ExtendedData.getCounter(1));
                        perevalRType = pakets[k].ExtendedData.getCounter(1);
                    }
                }
            }

            // Point visits, task alarms and route markers all come back as alarms told apart by
            // Flag; the loop further down sorts them by that flag.
            List<fmAlarms> postAlarms = task.getPostAlarms(pakets, obj, minTrackAlarmDist);

            //Итоговая отметка о реальном выполнении задания
            fmTaskWayReportInfo taskRes = new fmTaskWayReportInfo();

            taskRes.taskName = task.name;
            taskRes.taskStart = task.startTime;
            taskRes.taskStop = task.stopTime;
            taskRes.taskUid = task.uid;
            taskRes.objUid = obj.Uid;
            // getDistance also fills realStart and realStop. AT_WayTask alarms below may pull
            // realStop earlier.
            taskRes.dist = getDistance(pakets, out taskRes.realStart, out taskRes.realStop, obj,true);
            taskRes.motoHours = getMotoHours(obj, pakets);
            taskRes.runTime = getRunTime(pakets, obj);
            taskRes.planDist = task.getPlanDist();

            TimeSpan parkTime = new TimeSpan();
            fmParkingClass parking = new fmParkingClass();
            fmAlarmFilterClass alarm_class = new fmAlarmFilterClass();
            FM_Address ad = new FM_Address();

            if (needStopReport)
            {
               break;
            }

            // pakets is non-empty here because of the check above, so the first and last packet
            // times can bound the parking search.
            alarm_class.getParking(obj, pakets, obj.correctSpeed, out parking, ref conn, false, ref ad, pakets[0].Time, pakets[pakets.Count - 1].Time, 0);
      
            if (parking != null)
            {
              // Parking time is the sum of StopTime minus StartTime over every parking. Example:
              // 10:00–10:20 and 11:00–11:05 give 25 minutes.
              for (int p = 0; p < parking.Parking.Count; p++)
              {
                parkTime += parking.Parking[p].StopTime - parking.Parking[p].StartTime;
              }
            }

            taskRes.parkTime = parkTime;

            //Считаем топливо опять же если сказали
            if (fsens != null)
                {

              double startFuel = 0;
                  double stopFuel = 0;
                  fmGraphInfoClass graph = new fmGraphInfoClass();

                  // A server-wide switch picks the fuel routine. Both routines receive the report
                  // start first, not the task start, and the graph and start/stop levels they
                  // return are not used here.
                  if (!fmServer.useNewFuelCount)
                      taskRes.fuel = getFuel(obj, fsens, pakets, first, 50, 200, 5, false, out startFuel, out stopFuel, fsens_counter, out graph, false);
                  else
                      taskRes.fuel = getFuelNew(obj, fsens, pakets, first, 50, 200, 5, false, out startFuel, out stopFuel, fsens_counter, out graph, false, 0, ref conn);
                }

                List<string> not_visiting_points = new List<string>();

                List<string> yes_visited_points = new List<string>();
                for (int k = 0; k < postAlarms.Count; k++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    // realStop moves earlier to the ZTime of an AT_WayTask alarm when that time is
                    // after the report start. Example: realStop 18:00 and alarm ZTime 17:30 give
                    // 17:30; a later ZTime leaves it unchanged.
                    if (postAlarms[k].Flag == fmAlarmTypeEnum.AT_WayTask)
                    {
                        if (postAlarms[k].ZTime > first && taskRes.realStop > postAlarms[k].ZTime)
                            taskRes.realStop = postAlarms[k].ZTime;
                    }
                    //если алармы заданий
                    if (postAlarms[k].Flag == fmAlarmTypeEnum.AT_WayTaskAlarm)
                    {
                        taskRes.numAlarms++;
                        taskRes.alarms.Add(postAlarms[k]);
                    }
                    //если информация о посещенных точках
                    if (postAlarms[k].Flag == fmAlarmTypeEnum.AT_WayTaskPointInfo)
                    {
                        // The point name is the alarm text with the prefix "Посещение пункта "
                        // removed, then trimmed. It is matched against the trimmed names of
                        // point1, then point2, of each planned leg, and the first match ends the
                        // search.
                        string point_name = postAlarms[k].AlarmText.Replace("Посещение пункта ", "").Trim();
                        for (int j = 0; j < task.pointsList.Count; j++)
                        {
                            if (task.pointsList[j].point1.userObject.Name.Trim() == point_name)
                            {

                                fmTaskWayPointsInfo pointInf = new fmTaskWayPointsInfo();
                                pointInf.name = point_name;
                                pointInf.inputTime = task.pointsList[j].point1.inTime;
                                pointInf.outputTime = task.pointsList[j].point1.outTime;
                                pointInf.realInputTime = postAlarms[k].ATime;
                                pointInf.realOutputTime = postAlarms[k].ZTime;
                                // numSensors counts extra-device actions only in the packets
                                // between the alarm's ATime and ZTime.
                                pointInf.numSensors = getDopDeviceCountAction(filterPaketsByTime(pakets, postAlarms[k].ATime, postAlarms[k].ZTime), obj, ref conn);
                                // okCoord is set to 0 when the first coordinate of the point's
                                // user object has zero latitude or zero longitude; otherwise it
                                // keeps its initial value.
                                if (task.pointsList[j].point1.userObject.Points[0].Lat == 0 || task.pointsList[j].point1.userObject.Points[0].Lon == 0)
                                    pointInf.okCoord = 0;
                                // With controlDopDevice, a visit counts only when the extra device
                                // acted inside the point. A visit without action puts the name on
                                // the not-visited list, and a later visit with action removes it.
                                // Example: two passes with 0 and then 2 actions leave the point
                                // visited.
                                if (controlDopDevice)
                                {

                                    if (pointInf.numSensors > 0)
                                    {
                                        taskRes.visitedPoints.Add(pointInf);
                                        yes_visited_points.Add(point_name);
                                        if (not_visiting_points.Contains(point_name)) not_visiting_points.Remove(point_name);
                                    }
                                    else
                                    {
                                        if (!not_visiting_points.Contains(point_name))
                                            not_visiting_points.Add(point_name);
                                    }
                                }
                                else taskRes.visitedPoints.Add(pointInf);
                                break;
                            }
                            else
                            {
                                // point2 is optional per leg and is checked only when point1's
                                // name did not match.
                                if (task.pointsList[j].point2 != null)
                                {
                                    if (task.pointsList[j].point2.userObject.Name.Trim() == point_name)
                                    {
                                        fmTaskWayPointsInfo pointInf = new fmTaskWayPointsInfo();
                                        pointInf.name = point_name;
                                        pointInf.inputTime = task.pointsList[j].point2.inTime;
                                        pointInf.outputTime = task.pointsList[j].point2.outTime;
                                        pointInf.realInputTime = postAlarms[k].ATime;
                                        pointInf.realOutputTime = postAlarms[k].ZTime;
                                        pointInf.numSensors = getDopDeviceCountAction(filterPaketsByTime(pakets, postAlarms[k].ATime, postAlarms[k].ZTime), obj, ref conn);
                                        if (task.pointsList[j].point2.userObject.Points[0].Lat == 0 || task.pointsList[j].point2.userObject.Points[0].Lon == 0)
                                            pointInf.okCoord = 0;
                                        if (controlDopDevice)
                                        {

                                            if (pointInf.numSensors > 0)
                                            {
                                                taskRes.visitedPoints.Add(pointInf);
                                                yes_visited_points.Add(point_name);
                                            }
                                            else
                                            {
                                                if (!not_visiting_points.Contains(point_name))
                                                    not_visiting_points.Add(point_name);
                                            }
                                        }
                                        else taskRes.visitedPoints.Add(pointInf);

                                        taskRes.visitedPoints.Add(pointInf);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                //Проходимся по точкам без срабатываний и формируем алармы о непосещении
                for (int j = 0; j < not_visiting_points.Count; j++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    // Names that are also in yes_visited_points are skipped. This way a point that
                    // had device action on any pass gets no alarm, including passes through the
                    // point2 branch, which never removes names from not_visiting_points.
                    if (yes_visited_points.Contains(not_visiting_points[j])) continue;
                    fmAlarms alarm = new fmAlarms();
                    alarm.AlarmText = "Не посещена точка " + not_visiting_points[j];
                    // Not-visited alarms are stamped with realStop as both start and end time.
                    alarm.ATime = taskRes.realStop;
                    alarm.Flag = fmAlarmTypeEnum.AT_WayTaskAlarm;
                    alarm.ObjectId = obj.Uid;
                    alarm.Priority = fmPriorityEnum.P_Serious;
                    alarm.SensorId = task.uid;
                    alarm.ZTime = taskRes.realStop;
                    taskRes.alarms.Add(alarm);
                    taskRes.numAlarms++;
                }

                // Unlike the per-point numSensors, this total counts device actions over all
                // packets of the task.
                taskRes.numSensorAction = getDopDeviceCountAction(pakets, obj, ref conn);

                //Пробегаемся по списку "плановых" точек и проверяем, были ли они посещены или нет
                List<fmTaskWayPointsInfo> res1 = new List<fmTaskWayPointsInfo>();
                // Rebuilds visitedPoints in planned-leg order using point1 names only, compared
                // untrimmed. Every matching entry is carried over, duplicates included. A planned
                // point with no match gets MinValue real times and zero sensors. Entries whose
                // name matches no point1 do not survive this step.
                for (int j = 0; j < task.pointsList.Count; j++)
                {
                    if (needStopReport)
                    {
                       break;
                    }
                    bool visited = false;
                    for (int k = 0; k < taskRes.visitedPoints.Count; k++)
                    {
                        if (taskRes.visitedPoints[k].name == task.pointsList[j].point1.userObject.Name)
                        {
                            visited = true;
                            res1.Add(taskRes.visitedPoints[k]);
                        }
                    }
                    if (!visited)
                    {
                        fmTaskWayPointsInfo pointInf = new fmTaskWayPointsInfo();
                        pointInf.name = task.pointsList[j].point1.userObject.Name;
                        pointInf.inputTime = task.pointsList[j].point1.inTime;
                        pointInf.outputTime = task.pointsList[j].point1.outTime;
                        pointInf.realInputTime = DateTime.MinValue;
                        pointInf.realOutputTime = DateTime.MinValue;
                        pointInf.numSensors = 0;
                        if (task.pointsList[j].point1.userObject.Points[0].Lat == 0 || task.pointsList[j].point1.userObject.Points[0].Lon == 0) pointInf.okCoord = 0;
                        res1.Add(pointInf);
                    }
                }
                taskRes.visitedPoints = res1;

                // countVisitPoligon adds the number of zone visits each feature finds in the task
                // packets; the next loop does the same for bas into countVisitBase.
                for (int k = 0; k < feats.Count; k++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    List<fmVisitZoneInfo> viz = feats[k].zoneVisits(pakets, obj, ref conn);
                    taskRes.countVisitPoligon += viz.Count;


                }
                for (int k = 0; k < bas.Count; k++)
                {
                    if (needStopReport)
                    {
                        break;
                    }
                    List<fmVisitZoneInfo> viz = bas[k].zoneVisits(pakets, obj, ref conn);
                    taskRes.countVisitBase += viz.Count;
                }

                // A needStopReport break inside the loops above leaves only that loop, so a partly
                // filled record is still added here. The outer loop then stops at its next check.
                result.Add(taskRes);
          }
            
        }
        catch (Exception e)
        {
          // The error is handed to fmServer.OnError, and the partial result is returned.
          fmServer.OnError(e);
        }
        return result;
    }
      /// <summary>
      /// Returns the packets whose Time lies in [first, second], bounds included. It relies on
      /// pakets being sorted ascending: earlier packets are skipped and the first later one ends
      /// the scan. Example: times 10, 20, 30, 40 with window 15–30 give 20 and 30.
      /// </summary>
      private List<Terminal_Paket> filterPaketsByTime(List<Terminal_Paket> pakets, DateTime first, DateTime second)
      {
          List<Terminal_Paket> result = new List<Terminal_Paket>();
          for (int i = 0; i < pakets.Count; i++)
          {
              if (pakets[i].Time < first) continue;
              if (pakets[i].Time > second) break;
              result.Add(pakets[i]);
          }
          return result;
      }

      /// <summary>
      /// Loads each object's packets for the whole period once, then appends the visits each user
      /// object finds in them. The result therefore lists all user-object visits for the first
      /// object, then for the second, and so on.
      /// </summary>
      public List<fmUserObjectReportInfo> getUserObjectReport(List<fmObject> obj, List<UserObjectClass> userObj,DateTime first,DateTime second, ref MySqlConnection conn)
      {
          List<fmUserObjectReportInfo> result = new List<fmUserObjectReportInfo>();
          for (int i = 0; i < obj.Count; i++)
          {
              if (needStopReport)
              {
                  break;
              }
              List<Terminal_Paket> pakets = getAllPackets(obj[i], first, second, ref conn);
              if (needStopReport)
              {
                  break;
              }
              for (int j = 0; j < userObj.Count; j++)
              {
                  if (needStopReport)
                  {
                      // This break leaves only the user-object loop; the check at the top of the
                      // object loop then ends the report.
                      break;
                  }
                  result.AddRange(userObj[j].getVisitInPoint(pakets, obj[i],ref conn));
              }
          }
          return result;
      }
      /// <summary>
      /// Splits [first, second] into days of the requested zone and adds one record per day that
      /// has stored packets; days without packets get no record. Unlike the task report, any
      /// exception makes the whole result null.
      /// </summary>
      public List<fmShiftDaysReportInfo> getShiftsReport(fmObject obj, DateTime first, DateTime second, ref MySqlConnection conn, double timeZone)
      {
          List<fmShiftDaysReportInfo> result = new List<fmShiftDaysReportInfo>();

          // For a first of UTC or unspecified kind, tz is the gap between the requested zone and
          // the machine's zone at that time. So t.ToLocalTime().AddHours(tz) maps a UTC time into
          // the report zone. Example: machine UTC+3 and timeZone 5 give tz = 2, and 10:00 UTC maps
          // to 15:00.
          double tz = ((first.ToLocalTime() - first).TotalHours);
          tz = timeZone - tz;

          //определим какие датчики топлива будем отчитывать
          fmSensor fsens = null;
          fmCounterSensorClass fsens_counter=null;
          bool flagCAN = false;


          bool flag_counter_fuel = obj.hasFuelCounter() > 0;
          bool flag_rs232_fuel = obj.hasFuelRS232() > 0;
          bool flag_can = obj.hasFuelCAN() > 0;

          bool flag_tank_can = obj.hasFuelTankCAN() > 0;


          bool sum_sens = false;
            bool sum_lls = false;

          // Same sensor precedence as in getTaskWayReportMoz: analog and LLS sensors yield to
          // other sources, summing mode lets the first analog or LLS sensor override, counter id
          // 27 feeds fsens_counter, and CAN fuel sets flagCAN.
          for (int i = 0; i < obj.Sensors.Count; i++)
          {
              
              if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel ) 
              {
                  if (!flag_counter_fuel && !flag_rs232_fuel && !flag_can && !flag_tank_can)
                  {
                      if (obj.summAnalogFuel)
                      {
                          if (!sum_sens)
                          {
                              fsens = obj.Sensors[i];
                              sum_sens = true;
                          }
                      }
                      else
                      {
                          if (fsens == null) fsens = obj.Sensors[i];
                      }
                  }
              }
              if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_StrelaD232) {
                  if (!flag_counter_fuel && !flag_can)
                      if (fsens == null) fsens = obj.Sensors[i];
                  }
              if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_LLS)
                  {
                      if (!flag_counter_fuel && !flag_can)
                      {
                          if (obj.summLLS)
                          {
                              if (!sum_lls)
                              {
                                  fsens = obj.Sensors[i];
                                  sum_lls = true;
                              }
                          }
                          else
                          {
                              if (fsens == null) fsens = obj.Sensors[i];
                          }
                      }
              }
              if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Counter && ((fmCounterSensorClass)obj.Sensors[i]).realSensorType == fmSensorTypeEnum.ST_Fuel) 
              {
                  if (obj.Sensors[i].SensorId == 26)
                      if (fsens == null) fsens = obj.Sensors[i];
                  if (obj.Sensors[i].SensorId == 27)
                  {
                      fsens_counter = (fmCounterSensorClass)obj.Sensors[i];
                      if (!((fmCounterSensorClass)obj.Sensors[i]).useSub)
                          if (fsens == null) fsens = obj.Sensors[i];
                  }
                  if (obj.Sensors[i].SensorId == 47)
                      if (fsens == null) fsens = obj.Sensors[i];
                  if (obj.Sensors[i].SensorId == 48)
                      if (fsens == null) fsens = obj.Sensors[i];
                  
              }
              if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuel) {
                  if(!flag_counter_fuel)
                  {
                        //если все же нужный нам прибор то сделаем fsens его
                      if (fsens == null) fsens = obj.Sensors[i];
                      flagCAN = true;
                  }
              }
          }
          // Last CAN tank sensor as fallback, only when no CAN fuel sensor exists and nothing else
          // was chosen.
          if (!flagCAN && fsens == null)
          {
              for (int i = 0; i < obj.Sensors.Count; i++) if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_CANFuelTank) fsens = obj.Sensors[i];
          }

          // Holds one day's packets at a time and is cleared at the end of each iteration.
          List<Terminal_Paket> pakets = new List<Terminal_Paket>();


          #region

          LanviNo.LanviNo scrutiny = new LanviNo.LanviNo();

          try
          {
          // stop_time becomes the end of first's report-zone day, converted back to UTC. Example:
          // tz = 2 on a UTC+3 machine and first 22:00 UTC give 03:00 next day in the report zone,
          // then 23:59:59 of that day, then 18:59:59 UTC.
          DateTime start_time = first;
          DateTime stop_time = start_time.ToLocalTime().AddHours(tz);
          stop_time = new DateTime(stop_time.Year, stop_time.Month, stop_time.Day, 23, 59, 59);
          stop_time = stop_time.ToUniversalTime();
          stop_time = stop_time.AddHours(-(tz));

          // runFlag drops once a day's end has been clamped to second, so that day is the last
          // one.
          bool runFlag = true;

          int iter = 0;
          //фильтр для поиска уровня предыдущего топлива топлива
          Hashtable ht = new Hashtable();
          while (runFlag)
          {
              // From the second day on, start_time is snapped to report-zone midnight; only the
              // first day starts at first itself. Continuing the example, stop_time 18:59:59 UTC
              // gives start 19:00 UTC the day before, one second after the previous day's end.
              if (iter == 1)
              {
                  DateTime day_start = stop_time.ToLocalTime().AddHours(tz).Date;
                  day_start = day_start.ToUniversalTime();
                  start_time = day_start.AddHours(-(tz));
              }
              if (stop_time>second)
              {
                  stop_time = second;
                  runFlag = false;
              }
              // An empty range ends the loop, for example when second lies before the current
              // day's start.
              if (start_time > stop_time) break;
              // Reads the table named after the object's IMEI with inclusive bounds, oldest first,
              // and allows the command 120 seconds.
              string query = String.Format("select * from fm_t{0} where eventtime >= '{1}' and eventtime <= '{2}' order by eventtime asc"
              , obj.IMEI, start_time.ToString(fmServer.DateTimeFormat), stop_time.ToString(fmServer.DateTimeFormat));


              MySqlDataAdapter adapter = new MySqlDataAdapter(query, conn);
                  adapter.SelectCommand.CommandTimeout = 120;
              DataTable reader = new DataTable();
              adapter.Fill(reader);

              if (reader.Rows.Count > 0)
              {

                  for (int i = 0; i < reader.Rows.Count; i++)
                  {
                      try
                      {
                          Terminal_Paket tp = new Terminal_Paket();
                          // Rows that fail to parse or throw are skipped; the empty catch discards
                          // the exception.
                          bool res = parsePaket((byte[])reader.Rows[i]["paket"], obj, scrutiny, out tp);
                          if (!res) continue;


                          if (tp.GPSData != null)
                          {
                              // The position is taken from the row's lat and lon columns rather
                              // than from the parsed packet.
                              tp.GPSData.Latitude = (double)reader.Rows[i]["lat"];
                              tp.GPSData.Longitude = (double)reader.Rows[i]["lon"];
                          }

                          // Packet times are shifted into the report zone, while start_time and
                          // stop_time stay in UTC.
                          tp.Time = tp.Time.ToLocalTime().AddHours(tz);
                          fmUtils.editTPExtPowerDepence(ref tp, obj);
                          pakets.Add(tp);


                      }
                      catch
                      {
                      }
                  }
                  reader.Clear();
                  double dist = 0;

                  // Distance and the first and last run times are taken after fluctuation
                  // filtering and before the edge packets below are inserted, so they reflect real
                  // packets only.
                  pakets = obj.ExcludeGPSFluctuation(pakets);
                  DateTime first_run, second_run;
                  dist = getDistance(pakets, out first_run, out second_run, obj, true);

                  Terminal_Paket tp1 = null;

                  // tp1 places the first valid-GPS position at the day's start in the report zone.
                  // If that packet's speed exceeds correctSpeed, tp11 is added at the packet's own
                  // time; it shares tp1's GPSData object, so both end at speed 0. The final order
                  // is tp1, tp11, then the real packets.
                  for (int i = 0; i < pakets.Count; i++)
                  {
                      if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                      {
                          tp1 = new Terminal_Paket();
                          tp1.Time = start_time.ToLocalTime().AddHours(tz);
                          tp1.GPSData = cloneShallow(pakets[i].GPSData);
                          tp1.PakType = pakets[i].PakType;
                          if (tp1.GPSData.Speed > obj.correctSpeed)
                          {
                              Terminal_Paket tp11 = new Terminal_Paket();
                              tp11.GPSData = tp1.GPSData;
                              tp11.PakType = tp1.PakType;
                              tp11.Time = pakets[i].Time;
                              tp11.GPSData.Speed = 0;
                              tp1.GPSData.Speed = 0;
                              pakets.Insert(0, tp11);
                          }
                          break;
                      }
                  }
                  if (tp1 != null) pakets.Insert(0, tp1);

                  Terminal_Paket tp2 = null;
                  // Mirror of the start: the last valid-GPS position is placed at the day's end,
                  // giving the order real packets, optional tp11, then tp2. Parking, run time and
                  // fuel below see these padded edges.
                  for (int i = pakets.Count - 1; i >= 0; i--)
                  {
                      if (pakets[i].GPSData != null && pakets[i].GPSData.State == GPSstate.GPS_valid)
                      {
                          tp2 = new Terminal_Paket();
                          tp2.Time = stop_time.ToLocalTime().AddHours(tz);
                          tp2.GPSData = cloneShallow(pakets[i].GPSData);
                          tp2.PakType = pakets[i].PakType;
                          if (tp2.GPSData.Speed > obj.correctSpeed)
                          {
                              Terminal_Paket tp11 = new Terminal_Paket();
                              tp11.GPSData = tp2.GPSData;
                              tp11.PakType = tp2.PakType;
                              tp11.Time = pakets[i].Time;
                              tp11.GPSData.Speed = 0;
                              tp2.GPSData.Speed = 0;
                              pakets.Add(tp11);
                          }
                          break;
                      }
                  }
                  if (tp2 != null) pakets.Add(tp2);

                  long perevalRType = 0;


                  // Same running total of counter 1 as in the task report, applied to the padded
                  // list.
                  if (obj.summTeltCount)
                  {
                      for (int i = 0; i < pakets.Count; i++)
                      {
                          if(pakets[i].ExtendedData!=null)
                          {
                              pakets[i].ExtendedData.setCounter(1, perevalRType + pakets[i].ExtendedData.getCounter(1));
                              perevalRType = pakets[i].ExtendedData.getCounter(1);
                          }
                      }
                  }


                  #region
                  // The day is keyed by the report-zone date of stop_time, which lies in the day being reported.
                  fmShiftDaysReportInfo oneShift = new fmShiftDaysReportInfo();
                  // stop_time always lies in the day being reported, so its report-zone date keys
                  // the record.
                  oneShift.day = stop_time.ToLocalTime().AddHours(tz).Date;
                  oneShift.objUid = obj.Uid;
                  oneShift.startRunTime = first_run;
                  oneShift.stopRunTime = second_run;
                  // The distance from getDistance is divided by 1000 before it is stored.
                  oneShift.dist = dist / 1000;
                  double s = obj.correctSpeed;

                  fmParkingClass parking = new fmParkingClass();
                  fmAlarmFilterClass alarm_class = new fmAlarmFilterClass();
                  
                  FM_Address ad=new FM_Address();
                  // Parking is searched over the padded packets, bounded by the day's UTC start
                  // and stop.
                  alarm_class.getParking(obj, pakets, s, out parking, ref conn, false, ref ad, start_time, stop_time, 0);

                      TimeSpan parkTime = new TimeSpan();
                      if (parking != null)
                      {
                          for (int i = 0; i < parking.Parking.Count; i++)
                          {
                              parkTime += parking.Parking[i].StopTime - parking.Parking[i].StartTime;
                          }
                      }

                      oneShift.park_time = parkTime;

                  oneShift.run_time = getRunTime(pakets, obj);


                  //Считаем топливо опять же если сказали
                  if (fsens != null)
                  {
                      double f = 0;
                      double startFuel = 0;
                      double stopFuel = 0;
                      fmGraphInfoClass graph = new fmGraphInfoClass();
                      // dt takes the year, month and day parts of start_time, which is in UTC.
                      DateTime dt = new DateTime(start_time.Year, start_time.Month, start_time.Day);

                      if (!fmServer.useNewFuelCount)
                          f = getFuel(obj, fsens, pakets, dt, 50, 200, 5, false, out startFuel, out stopFuel, fsens_counter, out graph, false);
                      else
                          f = getFuelNew(obj, fsens, pakets, dt, 50, 200, 5, false, out startFuel, out stopFuel, fsens_counter, out graph, false, 0, ref conn);

                      // A negative start level is clamped to 0.
                      if (startFuel < 0) startFuel = 0;
                      // ht keeps each sensor's stop level from the previous day. When that level
                      // is nonzero, the gap from yesterday's stop to today's start is added to
                      // today's figure, and today's start becomes yesterday's stop. Example:
                      // yesterday stop 120, today start 110, f 30 give f 40 and start 120.
                      if (ht.ContainsKey(fsens.SensorId))
                      {
                          double sf = (double)ht[fsens.SensorId];
                          if (sf != 0)
                          {
                              f = f + (sf - startFuel);
                              startFuel = sf;
                          }
                      }

                      // Today's stop level is stored even when it is 0; a stored 0 is ignored the
                      // next day.
                      ht[fsens.SensorId] = stopFuel;
                      oneShift.fuel = f;
                      oneShift.start_fuel = startFuel;
                      oneShift.stop_fuel = stopFuel;
                  }

                  oneShift.motohours = getMotoHours(obj, pakets);

                  fmFuelingDayReportClass fuelingReport = getFuelingReport(obj, ref conn, start_time, stop_time, timeZone, 200, 50, 5, 0);
                      // Positive fuelings sum into zapr and negative ones, as absolute values,
                      // into sliv; zeros are ignored. Example: 50, −20 and 30 give zapr 80 and
                      // sliv 20.
                      for (int i = 0; i < fuelingReport.Fuelings.Count; i++)
                      {
                          if (fuelingReport.Fuelings[i].Value > 0)
                              oneShift.zapr += fuelingReport.Fuelings[i].Value;
                          if (fuelingReport.Fuelings[i].Value < 0)
                              oneShift.sliv += Math.Abs(fuelingReport.Fuelings[i].Value);
                      }

                  // Adds one entry per configured shift, passing tz, the chosen sensors and this
                  // day's fueling report.
                  for (int i = 0; i < obj.Shifts.Count; i++)
                  {
                      oneShift.shifts.Add(obj.Shifts[i].getShiftInfo(obj, pakets, ref conn, tz, fsens, fsens_counter,fuelingReport));
                  }


                  oneShift.dopDevice_time = getDopDeviceWorkTime(pakets, obj, ref conn);

                  result.Add(oneShift);
                  #endregion
              }
              // Clears the list so the next day starts empty; the edge packets go with it.
              pakets.Clear();

              // Both bounds advance by exactly one day. start_time is re-snapped to midnight only
              // on the second iteration.
              start_time = start_time.AddDays(1);
              stop_time = stop_time.AddDays(1);
              iter++;
          }
          }
          catch (Exception e)
          {
              fmServer.OnError(e);
              // Returns null instead of partial days.
              result = null;
          }
          #endregion
          return result;
      }



      /// <summary>
      /// Forwards every argument unchanged to getShiftsReport3 and returns its result.
      /// </summary>
      public List<fmShiftDaysReportInfo> getShiftsReport2(fmObject obj, DateTime firstTime, DateTime secondTime, ref MySqlConnection conn, double timeZone, List<fmAlarmFeature> feats, long userGroupId)
      {
          return getShiftsReport3(obj, firstTime, secondTime, ref conn, timeZone,feats,userGroupId);
      }

    }

}
