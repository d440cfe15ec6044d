/*
 * Holds one route task for a tracked object and checks it in two ways. getPostAlarms walks
 * recorded packets after the fact and returns fmAlarms records for point visits, violations and
 * completion, without writing to the database. checkAlarm is called for each incoming packet and
 * opens, extends and closes rows in fm_alarms and in the object's fm_a<IMEI> table, keeping open
 * alarm ids, the current point and the stop start in private fields between calls. load fills the
 * task from fm_taskway, fm_taskwaypoint and fm_taskwaytrack, and save, update and delete write
 * those tables. getAutoTrack builds trackPoints from the point coordinates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// Путевое задание: объект, период, пункты посещения и плановый маршрут
    /// (таблицы fm_taskway, fm_taskwaypoint, fm_taskwaytrack)
    /// </summary>
    [Serializable]
    public class fmTaskWay
    {
        /// <summary>
        /// Database key of the fm_taskway row. 0 means not saved yet, which makes save insert
        /// instead of update. It is also written as the sensorid of every alarm this task creates.
        /// </summary>
        public long uid = 0;
        /// <summary>
        /// Номер задания (уникален, 0 - без номера)
        /// </summary>
        public long taskUid = 0;
        public string name = "";
        /// <summary>
        /// Object whose packets are checked. checkAlarm and endTask do nothing while it is null,
        /// and load sets it to null when no fm_object row matches objuid.
        /// </summary>
        public fmObject taskObject = null;
        public string objectIdent = "";
        /// <summary>
        /// Task period. Packets outside startTime..stopTime, ends inclusive, are ignored by both
        /// getPostAlarms and checkAlarm.
        /// </summary>
        public DateTime startTime = DateTime.MinValue;
        public DateTime stopTime = DateTime.MinValue;
        /// <summary>
        /// Break period in which stops are not counted. It takes effect only when startEatTime &lt;
        /// stopEatTime; see isEatTime.
        /// </summary>
        public DateTime startEatTime = DateTime.MinValue;
        public DateTime stopEatTime = DateTime.MinValue;
        public bool controlArriveTime = false;
        public bool showPointsVisit = false;
        public bool controlStops = false;
        /// <summary>
        /// Стоянка дольше minStopTime минут - нарушение
        /// </summary>
        public int minStopTime = 0;
        public bool notControlStopsInPoints = false;
        public bool notControlStopsInZones = false;
        public bool countAndControlWay = false;
        public bool controlOrderPoint = false;
        /// <summary>
        /// Допустимое удаление от планового маршрута, м
        /// </summary>
        public int maxWayDispersion = 0;
        /// <summary>
        /// Дни повтора задания: цифры 1 (пн) .. 7 (вс)
        /// </summary>
        public string usedDays = "";
        public long userGroupId = 0;
        /// <summary>
        /// These fields map to the columns that fmServer.updateDataBase adds to fm_taskway
        /// (manyused, wayformat, way_optimize, opt_latlon, opt_speeddist, opt_time). This class
        /// only loads and saves them.
        /// </summary>
        public bool manyUsed = false;
        public int wayFormat = 0;
        public bool optimize = false;
        public int optimizeLatLon = 0;
        public int optimizeSpeedDist = 0;
        public bool optimizeWithTime = false;
        /// <summary>
        /// Pairs of task points in visiting order. point1 is the only slot used for order checks
        /// and the only source of the splitway column.
        /// </summary>
        public List<fmTaskWayPointPaire> pointsList = new List<fmTaskWayPointPaire>();
        /// <summary>
        /// Planned route as a polyline. Fewer than two points means no route, and deviation checks
        /// are then skipped.
        /// </summary>
        public List<fmTaskWayTrackPoint> trackPoints = new List<fmTaskWayTrackPoint>();
        /// <summary>
        /// Set by load. It stays TS_Ready unless the object is missing (TS_UndefObject), a pair's
        /// point1 could not be loaded (TS_UndefTrackPoint), or route control is on without a stored
        /// route (TS_NotCountTrack). The first problem found wins.
        /// </summary>
        public fmTaskWayStatusEnum taskStatus = fmTaskWayStatusEnum.TS_Ready;
        public bool isFirstPoint = true;

        // состояние контроля задания на сервере
        public long lastCoordId = 0;
        public DateTime lastCoordTime = DateTime.MinValue;
        /// <summary>
        /// uid of the fm_alarms row for the visit still in progress, or 0 when none is open.
        /// closeAlarm resets it.
        /// </summary>
        private long pointAlarmId = 0;
        /// <summary>
        /// Task point that contained the previous accepted packet. It is compared by reference with
        /// pointAt's result to detect entering and leaving a point.
        /// </summary>
        private fmTaskWayPoint pointInside = null;
        /// <summary>
        /// Open route-deviation alarm here and open stop alarm on the next line, each 0 when none
        /// is open.
        /// </summary>
        private long trackAlarmId = 0;
        private long stopAlarmId = 0;
        /// <summary>
        /// Time of the first packet of the current stop run in checkAlarm. It is MinValue while the
        /// object is moving.
        /// </summary>
        private DateTime stopBegin = DateTime.MinValue;

        /// <summary>
        /// Shared start of every visit record text, in both the after-the-fact and the live checks.
        /// </summary>
        public const string visitPrefix = "Посещение пункта ";

        public fmTaskWay()
        {
        }

        #region Пункты и маршрут
        /// <summary>
        /// Flattens pointsList into point1 then point2 of the first pair, then of the next pair,
        /// and so on, skipping null slots. This order decides which point wins in pointAt and the
        /// order of the visit records.
        /// </summary>
        private List<fmTaskWayPoint> allPoints()
        {
            List<fmTaskWayPoint> res = new List<fmTaskWayPoint>();
            foreach (fmTaskWayPointPaire p in pointsList)
            {
                if (p.point1 != null) res.Add(p.point1);
                if (p.point2 != null) res.Add(p.point2);
            }
            return res;
        }

        /// <summary>
        /// A point counts as placed only if its user object has a first vertex that is not exactly
        /// (0, 0). Unplaced points are left out of route building, visit checks and the completion
        /// count.
        /// </summary>
        private static bool hasCoords(fmTaskWayPoint p)
        {
            return p != null && p.userObject != null && p.userObject.Points.Count > 0
                && !(p.userObject.Points[0].Lat == 0 && p.userObject.Points[0].Lon == 0);
        }

        /// <summary>
        /// Returns the first point in allPoints order whose user object contains the position, so
        /// with overlapping zones the earlier point is reported.
        /// </summary>
        private fmTaskWayPoint pointAt(double lat, double lon)
        {
            foreach (fmTaskWayPoint p in allPoints())
                if (hasCoords(p) && p.userObject.pointInUserObject(lat, lon))
                    return p;
            return null;
        }

        /// <summary>
        /// Удаление (м) точки от планового маршрута; 0 - маршрута нет
        /// </summary>
        private double trackDeviation(double lat, double lon)
        {
            // With no route this returns 0, which is never greater than a positive limit, so the
            // position counts as on the route.
            if (trackPoints == null || trackPoints.Count < 2)
                return 0;
            double res = double.MaxValue;
            // Takes the smallest distance over all segments; for example, three track points give
            // two segments and the nearer one decides. GetDistToSegment receives longitude before
            // latitude for each point.
            for (int i = 0; i < trackPoints.Count - 1; i++)
                res = Math.Min(res, FM_Address_math.GetDistToSegment(lon, lat, trackPoints[i].lon, trackPoints[i].lat, trackPoints[i + 1].lon, trackPoints[i + 1].lat));
            return res;
        }

        /// <summary>
        /// Compares full DateTime values, not times of day, and both ends are inclusive. With both
        /// bounds at MinValue the first condition fails, so no time is treated as a break.
        /// </summary>
        private bool isEatTime(DateTime t)
        {
            return startEatTime < stopEatTime && t >= startEatTime && t <= stopEatTime;
        }

        /// <summary>
        /// Плановый маршрут через пункты задания (из гаража и в гараж, если он задан); optimize &gt; 0 -
        /// маршрут по дорогам от сервиса, иначе прямые отрезки. null - успешно, иначе текст ошибки.
        /// </summary>
        public string getAutoTrack(int optimize, double garage_lat, double garage_lon)
        {
            // Builds the ordered coordinate list: garage, then each placed point, then garage
            // again. For example, a garage and three placed points give five coordinates, with
            // start and end both at the garage. Without a garage (both values 0), three points
            // give three coordinates.
            List<double> lats = new List<double>();
            List<double> lons = new List<double>();
            if (garage_lat != 0 || garage_lon != 0)
            {
                lats.Add(garage_lat);
                lons.Add(garage_lon);
            }
            foreach (fmTaskWayPoint p in allPoints())
            {
                if (!hasCoords(p))
                    continue;
                lats.Add(p.userObject.Points[0].Lat);
                lons.Add(p.userObject.Points[0].Lon);
            }
            if (garage_lat != 0 || garage_lon != 0)
            {
                lats.Add(garage_lat);
                lons.Add(garage_lon);
            }
            // Counted after the garage entries are added, so a garage with no placed points still
            // gives two coordinates and passes this check.
            if (lats.Count < 2)
                return "Для построения маршрута нужно не менее двух пунктов с координатами";
            if (optimize > 0)
            {
                try
                {
                    List<double> rl, ro;
                    double dist;
                    // The first and last coordinates go in as start and end, and the rest as
                    // intermediate points. optimize == 1 is passed as the last flag, so any other
                    // positive value passes false.
                    fmServer.getIngitRouteStatic(lats[0], lons[0], lats[lats.Count - 1], lons[lons.Count - 1],
                        lats.GetRange(1, lats.Count - 2), lons.GetRange(1, lons.Count - 2), out rl, out ro, out dist, optimize == 1);
                    // If the service returns fewer than two points, or throws (logged below), the
                    // straight-line coordinates are kept, so a route is still produced.
                    if (rl != null && rl.Count >= 2)
                    {
                        lats = rl;
                        lons = ro;
                    }
                }
                catch (Exception e)
                {
                    fmServer.OnError(e);
                }
            }
            // trackPoints is always replaced, with each order set to its list index.
            trackPoints = new List<fmTaskWayTrackPoint>();
            for (int i = 0; i < lats.Count; i++)
            {
                fmTaskWayTrackPoint tp = new fmTaskWayTrackPoint();
                tp.order = i;
                tp.lat = lats[i];
                tp.lon = lons[i];
                trackPoints.Add(tp);
            }
            return null;
        }

        /// <summary>
        /// Длина планового маршрута, км
        /// </summary>
        public double getPlanDist()
        {
            // Sums Distance over consecutive track points and divides by 1000. With zero or one
            // point the loop does not run and the result is 0.
            double res = 0;
            if (trackPoints == null) return res;
            CountDistanceClass cdc = new CountDistanceClass();
            for (int i = 0; i < trackPoints.Count - 1; i++)
                res += cdc.Distance(trackPoints[i].lat, trackPoints[i].lon, trackPoints[i + 1].lat, trackPoints[i + 1].lon, 0, 0);
            return res / 1000;
        }
        #endregion

        #region Разбор записанного трека (отчеты)
        /// <summary>
        /// Only builds the record: ObjectId comes from the given object and SensorId from the task
        /// uid. Nothing is written to the database.
        /// </summary>
        private fmAlarms postAlarm(fmObject obj, fmAlarmTypeEnum flag, fmPriorityEnum pr, string text, DateTime a, DateTime z)
        {
            fmAlarms al = new fmAlarms();
            al.ObjectId = obj.Uid;
            al.SensorId = uid;
            al.Flag = flag;
            al.Priority = pr;
            al.AlarmText = text;
            al.ATime = a;
            al.ZTime = z;
            return al;
        }

        /// <summary>
        /// События задания по записанным пакетам: посещения пунктов (AT_WayTaskPointInfo), нарушения
        /// (AT_WayTaskAlarm: время и порядок посещения, непосещенные пункты, уход с маршрута дальше
        /// minTrackAlarmDist м (при &lt;= 0 - maxWayDispersion), стоянки) и выполнение задания (AT_WayTask)
        /// </summary>
        public List<fmAlarms> getPostAlarms(List<Terminal_Paket> pakets, fmObject obj, double minTrackAlarmDist)
        {
            List<fmAlarms> res = new List<fmAlarms>();
            // A null packet list or object gives an empty result rather than an exception.
            if (pakets == null || obj == null)
                return res;
            // Example: minTrackAlarmDist 0 with maxWayDispersion 300 uses 300, while
            // minTrackAlarmDist 150 uses 150 whatever maxWayDispersion is.
            double maxDev = minTrackAlarmDist > 0 ? minTrackAlarmDist : maxWayDispersion;
            List<Terminal_Paket> valid = new List<Terminal_Paket>();
            // Only packets with valid GPS inside the task period, ends inclusive, take part in the
            // checks below. Invalid packets are dropped, so runs on either side of them merge.
            foreach (Terminal_Paket tp in pakets)
                if (tp.GPSData != null && tp.GPSData.State == GPSstate.GPS_valid && tp.Time >= startTime && tp.Time <= stopTime)
                    valid.Add(tp);

            // посещения пунктов
            Dictionary<fmTaskWayPoint, DateTime> firstVisit = new Dictionary<fmTaskWayPoint, DateTime>();
            // Latest end of a first visit over all points. It becomes the end time of the
            // completion record.
            DateTime lastVisitEnd = DateTime.MinValue;
            foreach (fmTaskWayPoint p in allPoints())
            {
                if (!hasCoords(p)) continue;
                DateTime a = DateTime.MinValue, z = DateTime.MinValue;
                // The loop runs one step past the last packet with inside forced to false, so a
                // run still open at the end is closed too. For example, inside flags T, T, F, T
                // over packets t0..t3 give visits t0..t1 and t3..t3.
                for (int i = 0; i <= valid.Count; i++)
                {
                    bool inside = i < valid.Count && p.userObject.pointInUserObject(valid[i].GPSData.Latitude, valid[i].GPSData.Longitude);
                    if (inside)
                    {
                        if (a == DateTime.MinValue) a = valid[i].Time;
                        z = valid[i].Time;
                    }
                    else if (a != DateTime.MinValue)
                    {
                        res.Add(postAlarm(obj, fmAlarmTypeEnum.AT_WayTaskPointInfo, fmPriorityEnum.P_Information, visitPrefix + p.userObject.Name, a, z));
                        // Only the first run of each point sets firstVisit and lastVisitEnd and is
                        // checked against the arrival window. Later runs only add visit records.
                        if (!firstVisit.ContainsKey(p))
                        {
                            firstVisit[p] = a;
                            if (z > lastVisitEnd) lastVisitEnd = z;
                            // The window is inTime..outTime inclusive and is checked only when
                            // inTime is set. The arrival time a is compared, not the leaving time.
                            if (controlArriveTime && p.inTime != DateTime.MinValue && (a < p.inTime || a > p.outTime))
                                res.Add(postAlarm(obj, fmAlarmTypeEnum.AT_WayTaskAlarm, fmPriorityEnum.P_Serious, "Нарушение времени посещения пункта " + p.userObject.Name, a, z));
                        }
                        a = DateTime.MinValue;
                    }
                }
                // A placed point with no run at all gets a violation spanning the whole task
                // period.
                if (!firstVisit.ContainsKey(p))
                    res.Add(postAlarm(obj, fmAlarmTypeEnum.AT_WayTaskAlarm, fmPriorityEnum.P_Serious, "Пункт " + p.userObject.Name + " не посещен", startTime, stopTime));
            }

            // порядок посещения
            if (controlOrderPoint)
            {
                DateTime prev = DateTime.MinValue;
                // Checks only point1 of each pair, in pointsList order, skipping unvisited ones.
                // prev advances only on a point visited in order. For example, first visits at
                // 10:00, 09:00 and 11:00 flag only the second, and 11:00 is compared with 10:00.
                foreach (fmTaskWayPointPaire pp in pointsList)
                {
                    if (pp.point1 == null || !firstVisit.ContainsKey(pp.point1)) continue;
                    DateTime t = firstVisit[pp.point1];
                    if (t < prev)
                        res.Add(postAlarm(obj, fmAlarmTypeEnum.AT_WayTaskAlarm, fmPriorityEnum.P_Serious, "Нарушение порядка посещения пункта " + pp.point1.userObject.Name, t, t));
                    else
                        prev = t;
                }
            }

            // уход с маршрута
            if (countAndControlWay && maxDev > 0 && trackPoints != null && trackPoints.Count >= 2)
            {
                // Uses the same run scheme as the visits. Consecutive packets farther than maxDev
                // from the route form one deviation record, from the first to the last such
                // packet.
                DateTime a = DateTime.MinValue, z = DateTime.MinValue;
                for (int i = 0; i <= valid.Count; i++)
                {
                    bool off = i < valid.Count && trackDeviation(valid[i].GPSData.Latitude, valid[i].GPSData.Longitude) > maxDev;
                    if (off)
                    {
                        if (a == DateTime.MinValue) a = valid[i].Time;
                        z = valid[i].Time;
                    }
                    else if (a != DateTime.MinValue)
                    {
                        res.Add(postAlarm(obj, fmAlarmTypeEnum.AT_WayTaskAlarm, fmPriorityEnum.P_Serious, "Отклонение от маршрута", a, z));
                        a = DateTime.MinValue;
                    }
                }
            }

            // стоянки
            if (controlStops && minStopTime > 0)
            {
                DateTime a = DateTime.MinValue, z = DateTime.MinValue;
                for (int i = 0; i <= valid.Count; i++)
                {
                    // A packet counts as stopped when its speed is at most the object's
                    // correctSpeed and it is outside the break. If notControlStopsInPoints is set,
                    // it must also be outside every task point.
                    bool stop = i < valid.Count && valid[i].GPSData.Speed <= obj.correctSpeed && !isEatTime(valid[i].Time)
                        && !(notControlStopsInPoints && pointAt(valid[i].GPSData.Latitude, valid[i].GPSData.Longitude) != null);
                    if (stop)
                    {
                        if (a == DateTime.MinValue) a = valid[i].Time;
                        z = valid[i].Time;
                    }
                    else if (a != DateTime.MinValue)
                    {
                        // The run length is measured from the first to the last stopped packet and
                        // must strictly exceed minStopTime. With minStopTime 10, stopped packets
                        // from 10:00 to 10:12 give 12 > 10 and a record, while 10:00 to 10:10
                        // gives none.
                        if ((z - a).TotalMinutes > minStopTime)
                            res.Add(postAlarm(obj, fmAlarmTypeEnum.AT_WayTaskAlarm, fmPriorityEnum.P_UnSerious, "Стоянка более " + minStopTime + " мин.", a, z));
                        a = DateTime.MinValue;
                    }
                }
            }

            // задание выполнено, когда посещены все пункты с координатами
            int withCoords = allPoints().FindAll(hasCoords).Count;
            if (withCoords > 0 && firstVisit.Count == withCoords)
                res.Add(postAlarm(obj, fmAlarmTypeEnum.AT_WayTask, fmPriorityEnum.P_Information, "Задание " + name + " выполнено", startTime, lastVisitEnd));

            // Records get uids 1..n in the order they were added, grouped by check rather than
            // sorted by time.
            for (int i = 0; i < res.Count; i++)
                res[i].Uid = i + 1;
            return res;
        }
        #endregion

        #region Контроль в реальном времени
        /// <summary>
        /// Inserts an open alarm whose aend is the starting coordinate id, reads its uid with
        /// LAST_INSERT_ID on the same connection, and records that coordinate as its first point.
        /// taskObject must be set, and exceptions are left to the caller.
        /// </summary>
        private long openAlarm(ref MySqlConnection conn, fmAlarmTypeEnum flag, fmPriorityEnum pr, string text, long coordId, DateTime time)
        {
            MySqlCommand cmd = new MySqlCommand("insert into fm_alarms (objectid,aend,isfixed,alarmtext,priority,flag,sensorid) values (@objectid,@aend,0,@alarmtext,@priority,@flag,@sensorid)", conn);
            cmd.Parameters.AddWithValue("@objectid", taskObject.Uid);
            cmd.Parameters.AddWithValue("@aend", coordId);
            cmd.Parameters.AddWithValue("@alarmtext", text);
            cmd.Parameters.AddWithValue("@priority", (int)pr);
            cmd.Parameters.AddWithValue("@flag", (int)flag);
            cmd.Parameters.AddWithValue("@sensorid", uid);
            cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            cmd.CommandText = "select LAST_INSERT_ID()";
            long id = Convert.ToInt64(cmd.ExecuteScalar());
            addAlarmPoint(ref conn, id, coordId, time);
            return id;
        }

        private void addAlarmPoint(ref MySqlConnection conn, long alarmId, long coordId, DateTime time)
        {
            // Each object has its own point table, named fm_a followed by the IMEI. Backticks in
            // the IMEI are doubled so the name stays one quoted identifier.
            MySqlCommand cmd = new MySqlCommand(string.Format("insert into `fm_a{0}` (alarmid,coordid,eventtime,sensorid) values (@alarmid,@coordid,@eventtime,@sensorid)", taskObject.IMEI.Replace("`", "``")), conn);
            cmd.Parameters.AddWithValue("@alarmid", alarmId);
            cmd.Parameters.AddWithValue("@coordid", coordId);
            cmd.Parameters.AddWithValue("@eventtime", time);
            cmd.Parameters.AddWithValue("@sensorid", uid);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Does nothing for alarmId 0; otherwise it adds the closing coordinate as the last point
        /// and stores it as zend. alarmId is reset to 0 even when the writes fail, so the next
        /// violation opens a new alarm instead of extending this one.
        /// </summary>
        private void closeAlarm(ref MySqlConnection conn, ref long alarmId, long coordId, DateTime time)
        {
            if (alarmId == 0) return;
            try
            {
                addAlarmPoint(ref conn, alarmId, coordId, time);
                MySqlCommand cmd = new MySqlCommand("update fm_alarms set zend=@zend where uid=@uid", conn);
                cmd.Parameters.AddWithValue("@zend", coordId);
                cmd.Parameters.AddWithValue("@uid", alarmId);
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            alarmId = 0;
        }

        /// <summary>
        /// Проверка пакета объекта задания: вход в пункты и выход из них, уход с маршрута, стоянки
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, Terminal_Paket tp, long coordId, DateTime time)
        {
            // Returns P_NotConnect before any state changes for packets outside the task period,
            // with no object, or without valid GPS (next check). Open alarms therefore stay open
            // and lastCoordId keeps the previous packet.
            if (taskObject == null || time < startTime || time > stopTime)
                return fmPriorityEnum.P_NotConnect;
            if (tp.GPSData == null || tp.GPSData.State != GPSstate.GPS_valid)
                return fmPriorityEnum.P_NotConnect;
            fmPriorityEnum res = fmPriorityEnum.P_Normal;
            double lat = tp.GPSData.Latitude, lon = tp.GPSData.Longitude;
            try
            {
                fmTaskWayPoint p = pointAt(lat, lon);
                // Entering, leaving or switching points all show up as a different reference. The
                // old visit is closed first, then a new one is opened if the packet is inside a
                // point. Staying in the same point extends the open visit with this coordinate.
                if (p != pointInside)
                {
                    endEnterToPointTask(time, coordId, ref conn);
                    if (p != null)
                        pointAlarmId = openAlarm(ref conn, fmAlarmTypeEnum.AT_WayTaskPointInfo, fmPriorityEnum.P_Information, visitPrefix + p.userObject.Name, coordId, time);
                    pointInside = p;
                }
                else if (pointAlarmId != 0)
                    addAlarmPoint(ref conn, pointAlarmId, coordId, time);

                // Live checks use maxWayDispersion only; the separate limit of getPostAlarms does
                // not apply here. An off-route packet opens the alarm or extends it, and the first
                // packet back on the route closes it.
                if (countAndControlWay && maxWayDispersion > 0 && trackPoints != null && trackPoints.Count >= 2)
                {
                    if (trackDeviation(lat, lon) > maxWayDispersion)
                    {
                        if (trackAlarmId == 0)
                            trackAlarmId = openAlarm(ref conn, fmAlarmTypeEnum.AT_WayTaskAlarm, fmPriorityEnum.P_Serious, "Отклонение от маршрута", coordId, time);
                        else
                            addAlarmPoint(ref conn, trackAlarmId, coordId, time);
                        res = fmPriorityEnum.P_Serious;
                    }
                    else
                        endTrackAlarm(time, coordId, ref conn);
                }

                if (controlStops && minStopTime > 0)
                {
                    // Same stop rule as getPostAlarms, reusing p from pointAt above for the point
                    // exclusion.
                    bool stop = tp.GPSData.Speed <= taskObject.correctSpeed && !isEatTime(time)
                        && !(notControlStopsInPoints && p != null);
                    if (stop)
                    {
                        if (stopBegin == DateTime.MinValue) stopBegin = time;
                        // The alarm opens on the first stopped packet more than minStopTime after
                        // stopBegin, and later stopped packets extend it. For example, minStopTime
                        // 10 and stopBegin 10:00 open it at the first stopped packet after 10:10.
                        if ((time - stopBegin).TotalMinutes > minStopTime)
                        {
                            if (stopAlarmId == 0)
                                stopAlarmId = openAlarm(ref conn, fmAlarmTypeEnum.AT_WayTaskAlarm, fmPriorityEnum.P_UnSerious, "Стоянка более " + minStopTime + " мин.", coordId, time);
                            else
                                addAlarmPoint(ref conn, stopAlarmId, coordId, time);
                            // Keeps the lower numeric value of the current result and P_UnSerious,
                            // so a route deviation found above is combined with the stop result by
                            // enum value.
                            res = (fmPriorityEnum)Math.Min((int)res, (int)fmPriorityEnum.P_UnSerious);
                        }
                    }
                    else
                    {
                        // Any moving packet restarts the stop timer and closes an open stop alarm.
                        stopBegin = DateTime.MinValue;
                        endStopsAlarm(time, coordId, ref conn);
                    }
                }
            }
            catch (Exception e)
            {
                // A database error is logged and the packet still counts as processed: lastCoordId
                // and lastCoordTime are updated and the result so far is returned.
                fmServer.OnError(e);
            }
            lastCoordId = coordId;
            lastCoordTime = time;
            return res;
        }

        /// <summary>
        /// Закрывает открытое посещение пункта
        /// </summary>
        public void endEnterToPointTask(DateTime time, long coordId, ref MySqlConnection conn)
        {
            // Also clears pointInside, so the next packet inside any point opens a new visit, even
            // if it is the same point.
            closeAlarm(ref conn, ref pointAlarmId, coordId, time);
            pointInside = null;
        }

        /// <summary>
        /// Закрывает открытую тревогу стоянки
        /// </summary>
        public void endStopsAlarm(DateTime time, long coordId, ref MySqlConnection conn)
        {
            closeAlarm(ref conn, ref stopAlarmId, coordId, time);
        }

        /// <summary>
        /// Закрывает открытую тревогу ухода с маршрута
        /// </summary>
        public void endTrackAlarm(DateTime time, long coordId, ref MySqlConnection conn)
        {
            closeAlarm(ref conn, ref trackAlarmId, coordId, time);
        }

        /// <summary>
        /// Отмечает окончание задания событием AT_WayTask на последней координате
        /// </summary>
        public void endTask(DateTime time, long coordId, ref MySqlConnection conn)
        {
            // Needs an object and a real coordinate id. The record is opened and closed at once,
            // so aend and zend hold the same coordinate and its point is written twice to the
            // point table.
            if (taskObject == null || coordId == 0) return;
            try
            {
                long id = openAlarm(ref conn, fmAlarmTypeEnum.AT_WayTask, fmPriorityEnum.P_Information, "Задание " + name + " завершено", coordId, time);
                closeAlarm(ref conn, ref id, coordId, time);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }
        #endregion

        #region База данных
        public string load()
        {
            return load(true);
        }

        public string load(bool needAll)
        {
            // Opens its own connection for this one load and closes it in finally. The ref
            // overload below does the work.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                return load(ref conn, needAll);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                return e.Message;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Загружает задание по uid; needAll - вместе с пунктами и маршрутом. null - успешно
        /// </summary>
        public string load(ref MySqlConnection conn, bool needAll)
        {
            try
            {
                MySqlDataAdapter da = new MySqlDataAdapter("select * from fm_taskway where uid=@uid", conn);
                da.SelectCommand.Parameters.AddWithValue("@uid", uid);
                DataTable dt = new DataTable();
                da.Fill(dt);
                // Only the fm_taskway row decides success. A missing object or missing points are
                // reported through taskStatus, not through the return value.
                if (dt.Rows.Count == 0)
                    return "Путевое задание не найдено";
                DataRow r = dt.Rows[0];
                DataColumnCollection c = dt.Columns;
                name = r["name"].ToString();
                objectIdent = r["objident"].ToString();
                startTime = toDate(r["starttime"]);
                stopTime = toDate(r["stoptime"]);
                startEatTime = toDate(r["starteat"]);
                stopEatTime = toDate(r["stopeat"]);
                controlArriveTime = fmSensor.toBool(r["controlarrive"]);
                showPointsVisit = fmSensor.toBool(r["showinfo"]);
                controlStops = fmSensor.toBool(r["controlstop"]);
                minStopTime = fmSensor.toInt(r["parktime"], 0);
                notControlStopsInPoints = fmSensor.toBool(r["notcontrolpoints"]);
                notControlStopsInZones = fmSensor.toBool(r["notcontrolzones"]);
                countAndControlWay = fmSensor.toBool(r["controlway"]);
                controlOrderPoint = fmSensor.toBool(r["controlorder"]);
                maxWayDispersion = fmSensor.toInt(r["waydispersion"], 0);
                usedDays = r["useddays"].ToString();
                userGroupId = r["groupid"] == DBNull.Value ? 0 : Convert.ToInt64(r["groupid"]);
                // Columns from taskuid to opt_time exist only after fmServer.updateDataBase has
                // added them. They are read only when present; otherwise these fields keep their
                // current values.
                if (c.Contains("taskuid"))
                {
                    taskUid = r["taskuid"] == DBNull.Value ? 0 : Convert.ToInt64(r["taskuid"]);
                    manyUsed = fmSensor.toBool(r["manyused"]);
                    wayFormat = fmSensor.toInt(r["wayformat"], 0);
                    optimize = fmSensor.toBool(r["way_optimize"]);
                    optimizeLatLon = fmSensor.toInt(r["opt_latlon"], 0);
                    optimizeSpeedDist = fmSensor.toInt(r["opt_speeddist"], 0);
                    optimizeWithTime = fmSensor.toBool(r["opt_time"]);
                }

                taskStatus = fmTaskWayStatusEnum.TS_Ready;
                long objUid = r["objuid"] == DBNull.Value ? 0 : Convert.ToInt64(r["objuid"]);
                MySqlDataAdapter dc = new MySqlDataAdapter("select classtype from fm_object where uid=@uid", conn);
                dc.SelectCommand.Parameters.AddWithValue("@uid", objUid);
                DataTable dto = new DataTable();
                dc.Fill(dto);
                // classtype from fm_object selects the kind of object to load. With no matching
                // row the object is null and the status becomes TS_UndefObject.
                taskObject = dto.Rows.Count == 0 ? null : new fmObject().loadObject(objUid, (fmObjectClassEnum)Convert.ToInt32(dto.Rows[0]["classtype"]), ref conn);
                if (taskObject == null)
                    taskStatus = fmTaskWayStatusEnum.TS_UndefObject;

                // Points and route are cleared even when needAll is false, so a short load leaves
                // both lists empty.
                pointsList = new List<fmTaskWayPointPaire>();
                trackPoints = new List<fmTaskWayTrackPoint>();
                if (!needAll)
                    return null;

                // The adapter is reused with its @uid parameter still set, now matched against
                // taskuid in the child tables. Rows come back in porder order.
                da.SelectCommand.CommandText = "select * from fm_taskwaypoint where taskuid=@uid order by porder";
                DataTable dp = new DataTable();
                da.Fill(dp);
                foreach (DataRow pr in dp.Rows)
                {
                    fmTaskWayPointPaire pair = new fmTaskWayPointPaire();
                    pair.order = fmSensor.toInt(pr["porder"], 0);
                    pair.point1 = loadPoint(ref conn, pr["userobj1"], pr["intime1"], pr["outtime1"], pr["splitway"]);
                    pair.point2 = loadPoint(ref conn, pr["userobj2"], pr["intime2"], pr["outtime2"], pr["splitway"]);
                    // Only a missing point1 marks the task as TS_UndefTrackPoint. A missing point2
                    // just leaves that slot null.
                    if (pair.point1 == null && taskStatus == fmTaskWayStatusEnum.TS_Ready)
                        taskStatus = fmTaskWayStatusEnum.TS_UndefTrackPoint;
                    pointsList.Add(pair);
                }

                da.SelectCommand.CommandText = "select * from fm_taskwaytrack where taskuid=@uid order by porder";
                DataTable dtr = new DataTable();
                da.Fill(dtr);
                foreach (DataRow tr in dtr.Rows)
                {
                    fmTaskWayTrackPoint t = new fmTaskWayTrackPoint();
                    t.order = fmSensor.toInt(tr["porder"], 0);
                    t.lat = Convert.ToDouble(tr["lat"]);
                    t.lon = Convert.ToDouble(tr["lon"]);
                    trackPoints.Add(t);
                }
                // Route control with no stored route sets TS_NotCountTrack, unless an earlier
                // problem already set another status.
                if (countAndControlWay && trackPoints.Count == 0 && taskStatus == fmTaskWayStatusEnum.TS_Ready)
                    taskStatus = fmTaskWayStatusEnum.TS_NotCountTrack;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                return e.Message;
            }
            return null;
        }

        private static DateTime toDate(object o)
        {
            // Null and DBNull both map to DateTime.MinValue, the value the rest of the class
            // treats as not set.
            return o == null || o == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(o);
        }

        private static fmTaskWayPoint loadPoint(ref MySqlConnection conn, object objUid, object inTime, object outTime, object split)
        {
            // An empty slot is stored as 0 by savePointsAndTrack, and this check turns it back
            // into null. A user object that fails to load also gives null.
            if (objUid == null || objUid == DBNull.Value || Convert.ToInt64(objUid) <= 0)
                return null;
            UserObjectClass uo = new UserObjectClass();
            uo.Uid = Convert.ToInt64(objUid);
            if (uo.load(ref conn, true) != null)
                return null;
            fmTaskWayPoint p = new fmTaskWayPoint();
            p.userObject = uo;
            p.inTime = toDate(inTime);
            p.outTime = toDate(outTime);
            // Both points of a pair receive the same splitway value, since the row has only one
            // column for it.
            p.splitWaySig = split == null || split == DBNull.Value ? "" : split.ToString();
            return p;
        }

        /// <summary>
        /// Column list shared by insert and update. addParameters depends on its order, and each
        /// column becomes a parameter named @ plus the column name.
        /// </summary>
        private const string columns = "taskuid,objuid,objident,name,starttime,stoptime,starteat,stopeat,controlarrive,showinfo,controlstop,parktime,notcontrolpoints,notcontrolzones,controlway,controlorder,waydispersion,useddays,groupid,manyused,wayformat,way_optimize,opt_latlon,opt_speeddist,opt_time";

        private void addParameters(MySqlCommand cmd)
        {
            // Values must stay in the same order as columns, one per name, 25 of each. Booleans
            // are written as 1 or 0, and a missing object as uid 0.
            object[] values = { taskUid, taskObject == null ? 0 : taskObject.Uid, objectIdent ?? "", name ?? "", startTime, stopTime, startEatTime, stopEatTime,
                controlArriveTime ? 1 : 0, showPointsVisit ? 1 : 0, controlStops ? 1 : 0, minStopTime, notControlStopsInPoints ? 1 : 0, notControlStopsInZones ? 1 : 0,
                countAndControlWay ? 1 : 0, controlOrderPoint ? 1 : 0, maxWayDispersion, usedDays ?? "", userGroupId, manyUsed ? 1 : 0, wayFormat, optimize ? 1 : 0,
                optimizeLatLon, optimizeSpeedDist, optimizeWithTime ? 1 : 0 };
            string[] cols = columns.Split(',');
            for (int i = 0; i < cols.Length; i++)
                cmd.Parameters.AddWithValue("@" + cols[i], values[i]);
        }

        private void savePointsAndTrack(MySqlConnection conn)
        {
            // Points and route of the task are rewritten completely: existing rows are deleted and
            // the in-memory lists are inserted again.
            MySqlCommand cmd = new MySqlCommand("delete from fm_taskwaypoint where taskuid=@uid", conn);
            cmd.Parameters.AddWithValue("@uid", uid);
            cmd.ExecuteNonQuery();
            cmd.CommandText = "delete from fm_taskwaytrack where taskuid=@uid";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "insert into fm_taskwaypoint (taskuid,porder,intime1,outtime1,userobj1,intime2,outtime2,userobj2,splitway) values (@uid,@porder,@intime1,@outtime1,@userobj1,@intime2,@outtime2,@userobj2,@splitway)";
            for (int i = 0; i < pointsList.Count; i++)
            {
                fmTaskWayPointPaire p = pointsList[i];
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@uid", uid);
                // A negative order is replaced by the list index. The track below always uses its
                // index and ignores the stored order field.
                cmd.Parameters.AddWithValue("@porder", p.order >= 0 ? p.order : i);
                cmd.Parameters.AddWithValue("@intime1", p.point1 == null ? DateTime.MinValue : p.point1.inTime);
                cmd.Parameters.AddWithValue("@outtime1", p.point1 == null ? DateTime.MinValue : p.point1.outTime);
                cmd.Parameters.AddWithValue("@userobj1", p.point1 == null || p.point1.userObject == null ? 0 : p.point1.userObject.Uid);
                cmd.Parameters.AddWithValue("@intime2", p.point2 == null ? DateTime.MinValue : p.point2.inTime);
                cmd.Parameters.AddWithValue("@outtime2", p.point2 == null ? DateTime.MinValue : p.point2.outTime);
                cmd.Parameters.AddWithValue("@userobj2", p.point2 == null || p.point2.userObject == null ? 0 : p.point2.userObject.Uid);
                // splitway is taken from point1 only.
                cmd.Parameters.AddWithValue("@splitway", p.point1 == null ? "" : (p.point1.splitWaySig ?? ""));
                cmd.ExecuteNonQuery();
            }
            cmd.CommandText = "insert into fm_taskwaytrack (taskuid,porder,lat,lon) values (@uid,@porder,@lat,@lon)";
            for (int i = 0; i < trackPoints.Count; i++)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@uid", uid);
                cmd.Parameters.AddWithValue("@porder", i);
                cmd.Parameters.AddWithValue("@lat", trackPoints[i].lat);
                cmd.Parameters.AddWithValue("@lon", trackPoints[i].lon);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Записывает задание: новое (uid = 0) добавляет, существующее обновляет. null - успешно
        /// </summary>
        public string save()
        {
            // uid > 0 means the row already exists, so save defers to update; otherwise a new row
            // is inserted.
            if (uid > 0)
                return update();
            string res = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                // Builds the parameter list from columns by replacement, so "taskuid,objuid"
                // becomes "@taskuid,@objuid".
                MySqlCommand cmd = new MySqlCommand(string.Format("insert into fm_taskway ({0}) values (@{1})", columns, columns.Replace(",", ",@")), conn);
                addParameters(cmd);
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                cmd.CommandText = "select LAST_INSERT_ID()";
                // The new uid is needed before savePointsAndTrack, because the child rows store it
                // as taskuid.
                uid = Convert.ToInt64(cmd.ExecuteScalar());
                savePointsAndTrack(conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return res;
        }

        /// <summary>
        /// Обновляет задание с пунктами и маршрутом. null - успешно
        /// </summary>
        public string update()
        {
            string res = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                // Turns each column into a pair such as taskuid=@taskuid, using the same names
                // addParameters creates.
                string[] cols = columns.Split(',');
                for (int i = 0; i < cols.Length; i++)
                    cols[i] = cols[i] + "=@" + cols[i];
                MySqlCommand cmd = new MySqlCommand("update fm_taskway set " + string.Join(",", cols) + " where uid=@uid", conn);
                addParameters(cmd);
                cmd.Parameters.AddWithValue("@uid", uid);
                cmd.ExecuteNonQuery();
                savePointsAndTrack(conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return res;
        }

        /// <summary>
        /// Удаляет задание с пунктами и маршрутом. null - успешно
        /// </summary>
        public string delete()
        {
            string res = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                // Child rows in fm_taskwaypoint and fm_taskwaytrack are removed before the
                // fm_taskway row.
                MySqlCommand cmd = new MySqlCommand("delete from fm_taskwaypoint where taskuid=@uid", conn);
                cmd.Parameters.AddWithValue("@uid", uid);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "delete from fm_taskwaytrack where taskuid=@uid";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "delete from fm_taskway where uid=@uid";
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return res;
        }
        #endregion

        public override string ToString()
        {
            return name;
        }
    }
}
