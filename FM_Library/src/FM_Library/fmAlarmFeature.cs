/*
 * Describes a guard feature (an allowed, forbidden or check zone, or a route) and checks object
 * positions against it. Points is a polygon for zones and a polyline for routes; shedule limits
 * when a violation counts. checkAlarm runs on live packets and keeps an open alarm per object in
 * AlarmId: it inserts an fm_alarms row on the first violating packet, writes a row to the object's
 * fm_a table for each following violating packet, and closes the alarm with zend on the first
 * normal packet. Because that state lives only in the instance, the same instance has to see every
 * packet of an object. getPostAlarms builds the same alarm series from stored packets without
 * touching the database. The load, save, update and delete methods map the feature to three
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// Охранный объект: разрешенная/запрещенная/контрольная зона или маршрут (таблицы fm_alarmfeature,
    /// fm_alarmpoint, fm_alarmobject)
    /// </summary>
    [Serializable()]
    public class fmAlarmFeature
    {
        /// <summary>
        /// Stays -1 until loadFeature is called with a real uid or saveFeature assigns it from
        /// LAST_INSERT_ID; it is also written as sensorid on every alarm.
        /// </summary>
        public long Uid = -1;
        public string Name = "";
        public string TextOnAlarm = "";
        public string TextOnNorm = "";
        public bool Active = true;
        public bool UseTime = false;
        public bool UseTrack = false;
        /// <summary>
        /// Допустимое удаление от маршрута, м
        /// </summary>
        public double Dispersion = 0;
        public double PointDispersion = 0;
        /// <summary>
        /// Chooses both the geometry (polyline distance for AF_Track, polygon for the rest) and
        /// which side of it raises the alarm.
        /// </summary>
        public fmAlarmFeatureEnum FeatureType = fmAlarmFeatureEnum.AF_Unknown;
        /// <summary>
        /// Returned by checkAlarm while the object is in violation, and stored with each alarm.
        /// </summary>
        public fmPriorityEnum Priority = fmPriorityEnum.P_Normal;
        public long UserGroupId = 0;
        public bool useForOperator = false;
        public bool useShedule = false;
        /// <summary>
        /// Расписание: записи "день;ЧЧ:мм;ЧЧ:мм" через '|', день 1 (пн) .. 7 (вс)
        /// </summary>
        public string shedule = "";
        /// <summary>
        /// Разобранное расписание (день, начало и конец в минутах); null - разобрать заново
        /// </summary>
        public List<int[]> days_lst = null;
        /// <summary>
        /// Vertex order defines the polygon or the route; savePointsAndObjects stores each point
        /// with its list index as uid, and loadFeature reads them back ordered by uid, so the order
        /// survives a round trip.
        /// </summary>
        public List<fmAlarmFeaturePoint> Points = new List<fmAlarmFeaturePoint>();
        public List<long> ObjectsId = new List<long>();

        // состояние тревоги по каждому объекту
        private Dictionary<long, long> AlarmId = new Dictionary<long, long>();
        /// <summary>
        /// Last priority per object uid, returned unchanged for packets that checkAlarm skips.
        /// </summary>
        private Dictionary<long, fmPriorityEnum> LastPriority = new Dictionary<long, fmPriorityEnum>();

        public fmAlarmFeature()
        {
        }

        #region Геометрия
        /// <summary>
        /// Лежит ли точка в зоне (многоугольник Points); для маршрута - ближе Dispersion к его линии
        /// </summary>
        public bool pointIntoFeature(double Lat, double Lon)
        {
            // A route counts as "inside" within Dispersion metres of its open polyline; the
            // closing segment is not included.
            if (FeatureType == fmAlarmFeatureEnum.AF_Track)
                return GetDistFromPointToPolyline(Lat, Lon, false) <= Dispersion;
            // Fewer than three vertices enclose no area, so nothing is inside.
            if (Points == null || Points.Count < 3)
                return false;
            // Even-odd ray casting in plain degrees: each edge that crosses the point's latitude
            // east of the point flips inside. j trails i, so the first pass tests the closing edge
            // from the last vertex to the first. The division is safe because the edge's end
            // latitudes lie on opposite sides of Lat and therefore differ. Example: unit square,
            // point (0.5, 0.5): only the edge at lon 1 lies east, giving one flip, so the point is
            // inside.
            bool inside = false;
            for (int i = 0, j = Points.Count - 1; i < Points.Count; j = i++)
            {
                double yi = Points[i].Lat, xi = Points[i].Lon;
                double yj = Points[j].Lat, xj = Points[j].Lon;
                if (((yi > Lat) != (yj > Lat)) && (Lon < (xj - xi) * (Lat - yi) / (yj - yi) + xi))
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// Нарушение в точке: выход из разрешенной зоны, вход в запрещенную или контрольную зону, уход с маршрута
        /// </summary>
        public bool pointInFeatureAlarm(double Lat, double Lon)
        {
            // Allowed zones and routes raise an alarm outside, forbidden and check zones inside;
            // AF_Unknown and any other type never do.
            switch (FeatureType)
            {
                case fmAlarmFeatureEnum.AF_AllowZone:
                    return !pointIntoFeature(Lat, Lon);
                case fmAlarmFeatureEnum.AF_Track:
                    return !pointIntoFeature(Lat, Lon);
                case fmAlarmFeatureEnum.AF_ForbiddenZone:
                case fmAlarmFeatureEnum.AF_CheckZone:
                    return pointIntoFeature(Lat, Lon);
            }
            return false;
        }

        /// <summary>
        /// Расстояние (м) от точки до ломаной Points; 1000000 - у ломаной нет отрезков
        /// </summary>
        public double GetDistFromPointToPolyline(double Lat, double Lon, bool closed)
        {
            // Also a ceiling: starting Min at 1000000 means a point farther than that from every
            // segment is reported as 1000000.
            double res = 1000000;
            if (Points == null || Points.Count < 2)
                return res;
            // closed adds the segment from the last point back to the first through the modulo: 4
            // points give 4 segments when closed and 3 when open.
            int n = closed ? Points.Count : Points.Count - 1;
            for (int i = 0; i < n; i++)
            {
                fmAlarmFeaturePoint a = Points[i];
                fmAlarmFeaturePoint b = Points[(i + 1) % Points.Count];
                // GetDistToSegment takes longitude first, so the arguments are swapped relative to
                // this method's order.
                res = Math.Min(res, FM_Address_math.GetDistToSegment(Lon, Lat, a.Lon, a.Lat, b.Lon, b.Lat));
            }
            return res;
        }

        /// <summary>
        /// Действует ли охранный объект в момент time по расписанию
        /// </summary>
        public bool checkInterval(DateTime time)
        {
            // Without a schedule the feature is active at every moment.
            if (!useShedule)
                return true;
            // Parsed once and cached; loadFeature and updateFeature reset it to null so a changed
            // schedule is parsed again. Entries with fewer than three fields or unparsable fields
            // are skipped. Example: "1;08:00;17:30" becomes {1, 480, 1050}.
            if (days_lst == null)
            {
                days_lst = new List<int[]>();
                foreach (string entry in (shedule ?? "").Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] p = entry.Split(';');
                    if (p.Length < 3) continue;
                    TimeSpan b, e;
                    int day;
                    if (int.TryParse(p[0], out day) && TimeSpan.TryParse(p[1], out b) && TimeSpan.TryParse(p[2], out e))
                        days_lst.Add(new int[] { day, (int)b.TotalMinutes, (int)e.TotalMinutes });
                }
            }
            // DayOfWeek counts Sunday as 0; it becomes 7 to match the schedule's Monday-first
            // 1..7.
            int dow = (int)time.DayOfWeek;
            if (dow == 0) dow = 7;
            // Whole minutes, start inclusive and end exclusive: with {1, 480, 1050}, Monday 17:29
            // matches and 17:30 does not. An entry whose end is not after its start matches no
            // minute, so a span across midnight only matches when it is stored as two entries.
            int m = (int)time.TimeOfDay.TotalMinutes;
            foreach (int[] d in days_lst)
                if (d[0] == dow && m >= d[1] && m < d[2])
                    return true;
            return false;
        }

        /// <summary>
        /// Посещения зоны: непрерывные серии достоверных пакетов внутри зоны
        /// </summary>
        public List<fmVisitZoneInfo> zoneVisits(List<Terminal_Paket> pakets, fmObject obj, ref MySqlConnection conn)
        {
            // Packets without valid GPS are skipped and neither start nor end a visit; a valid
            // packet outside the zone ends the current visit, and the next inside packet starts a
            // new one.
            List<fmVisitZoneInfo> res = new List<fmVisitZoneInfo>();
            CountDistanceClass cdc = new CountDistanceClass();
            fmVisitZoneInfo cur = null;
            Terminal_Paket prev = null;
            foreach (Terminal_Paket tp in pakets)
            {
                if (tp.GPSData == null || tp.GPSData.State != GPSstate.GPS_valid)
                    continue;
                if (pointIntoFeature(tp.GPSData.Latitude, tp.GPSData.Longitude))
                {
                    if (cur == null)
                    {
                        cur = new fmVisitZoneInfo();
                        cur.startVisit = tp.Time;
                        res.Add(cur);
                    }
                    else if (prev != null)
                        cur.dist += cdc.Distance(prev.GPSData.Latitude, prev.GPSData.Longitude, tp.GPSData.Latitude, tp.GPSData.Longitude, 0, 0) / 1000.0;
                    cur.endVisit = tp.Time;
                    cur.pkts.Add(tp);
                }
                else
                    cur = null;
                prev = tp;
            }
            return res;
        }

        /// <summary>
        /// Все достоверные пакеты внутри зоны (и есть хотя бы один)
        /// </summary>
        public bool allPaksInZone(List<Terminal_Paket> pakets)
        {
            // Returns false for an empty list or one with no valid packet, even though no packet
            // lies outside.
            bool any = false;
            foreach (Terminal_Paket tp in pakets)
            {
                if (tp.GPSData == null || tp.GPSData.State != GPSstate.GPS_valid)
                    continue;
                if (!pointIntoFeature(tp.GPSData.Latitude, tp.GPSData.Longitude))
                    return false;
                any = true;
            }
            return any;
        }
        #endregion

        #region Тревоги
        /// <summary>
        /// Allowed zones, and any type not listed, map to AT_AlarmZone.
        /// </summary>
        private fmAlarmTypeEnum alarmFlag()
        {
            switch (FeatureType)
            {
                case fmAlarmFeatureEnum.AF_ForbiddenZone: return fmAlarmTypeEnum.AT_ForbiddenZone;
                case fmAlarmFeatureEnum.AF_Track: return fmAlarmTypeEnum.AT_Trace;
                case fmAlarmFeatureEnum.AF_CheckZone: return fmAlarmTypeEnum.AT_Graphic;
            }
            return fmAlarmTypeEnum.AT_AlarmZone;
        }

        /// <summary>
        /// An empty TextOnAlarm falls back to the feature's name.
        /// </summary>
        private string alarmText()
        {
            if (!string.IsNullOrEmpty(TextOnAlarm)) return TextOnAlarm;
            return Name;
        }

        /// <summary>
        /// Проверка пакета объекта: открывает, продлевает и закрывает тревогу охранного объекта
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, Terminal_Paket tp, long CoordId, DateTime EvTime, fmObject obj, PaketType pak_type)
        {
            // P_NotConnect is returned for an inactive feature or a missing object. Packets
            // without valid GPS, or with a type other than PT_current, return the object's last
            // priority and change no state, including LastPriority.
            fmPriorityEnum res = fmPriorityEnum.P_NotConnect;
            if (!Active || obj == null)
                return res;
            if (LastPriority.ContainsKey(obj.Uid))
                res = LastPriority[obj.Uid];
            if (tp.GPSData == null || tp.GPSData.State != GPSstate.GPS_valid)
                return res;
            if (pak_type != PaketType.PT_current)
                return res;
            try
            {
                // A violation outside the schedule counts as normal, so it also closes an open
                // alarm.
                bool alarm = pointInFeatureAlarm(tp.GPSData.Latitude, tp.GPSData.Longitude) && checkInterval(EvTime);
                long aid = AlarmId.ContainsKey(obj.Uid) ? AlarmId[obj.Uid] : 0;
                if (alarm)
                {
                    res = Priority;
                    // First violating packet: insert the alarm with aend at this coordinate, then
                    // read LAST_INSERT_ID on the same connection to get its uid. Storing the uid
                    // in AlarmId makes later violating packets extend this alarm instead of
                    // opening another.
                    if (aid == 0)
                    {
                        MySqlCommand cmd = new MySqlCommand("insert into fm_alarms (objectid,aend,isfixed,alarmtext,priority,flag,sensorid) values (@objectid,@aend,0,@alarmtext,@priority,@flag,@sensorid)", conn);
                        cmd.Parameters.AddWithValue("@objectid", obj.Uid);
                        cmd.Parameters.AddWithValue("@aend", CoordId);
                        cmd.Parameters.AddWithValue("@alarmtext", alarmText());
                        cmd.Parameters.AddWithValue("@priority", (int)Priority);
                        cmd.Parameters.AddWithValue("@flag", (int)alarmFlag());
                        cmd.Parameters.AddWithValue("@sensorid", Uid);
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                        cmd.CommandText = "select LAST_INSERT_ID()";
                        aid = Convert.ToInt64(cmd.ExecuteScalar());
                        AlarmId[obj.Uid] = aid;
                    }
                    // Each violating packet, including the first, adds a history row that links
                    // the alarm to its coordinate.
                    insertAlarmPoint(conn, obj.IMEI, aid, CoordId, EvTime);
                }
                else
                {
                    // Closing sets zend and drops the id, so the next violation opens a new alarm;
                    // a normal packet with no open alarm touches no table.
                    res = fmPriorityEnum.P_Normal;
                    if (aid != 0)
                    {
                        // The end point gets its history row too: readers take ZTime from the
                        // fm_a row at zend.
                        insertAlarmPoint(conn, obj.IMEI, aid, CoordId, EvTime);
                        MySqlCommand cmd = new MySqlCommand("update fm_alarms set zend=@zend where uid=@uid", conn);
                        cmd.Parameters.AddWithValue("@zend", CoordId);
                        cmd.Parameters.AddWithValue("@uid", aid);
                        cmd.ExecuteNonQuery();
                        AlarmId.Remove(obj.Uid);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are passed to fmServer.OnError; res keeps the value set before the
                // failure and is still stored in LastPriority.
                fmServer.OnError(e);
            }
            LastPriority[obj.Uid] = res;
            return res;
        }

        private void insertAlarmPoint(MySqlConnection conn, string imei, long alarmId, long CoordId, DateTime EvTime)
        {
            // The table name is built from the IMEI with backticks doubled, so the name stays a
            // single quoted identifier.
            MySqlCommand cmd = new MySqlCommand(string.Format("insert into `fm_a{0}` (alarmid,coordid,eventtime,sensorid) values (@alarmid,@coordid,@eventtime,@sensorid)", imei.Replace("`", "``")), conn);
            cmd.Parameters.AddWithValue("@alarmid", alarmId);
            cmd.Parameters.AddWithValue("@coordid", CoordId);
            cmd.Parameters.AddWithValue("@eventtime", EvTime);
            cmd.Parameters.AddWithValue("@sensorid", Uid);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Тревоги по уже записанным пакетам (для отчетов): серии пакетов с нарушением
        /// </summary>
        public List<fmAlarms> getPostAlarms(fmObject obj, List<Terminal_Paket> pakets, ref MySqlConnection conn)
        {
            // Runs over stored packets with no database access. Invalid packets neither start nor
            // break a run, and alarms are numbered 1, 2, … in order. Example: A and B violate, C
            // is normal, D violates: alarm 1 spans A–B, and alarm 2 starts at D.
            List<fmAlarms> result = new List<fmAlarms>();
            if (!Active || obj == null || pakets == null)
                return result;
            Terminal_Paket start = null, end = null;
            for (int j = 0; j < pakets.Count; j++)
            {
                Terminal_Paket tp = pakets[j];
                if (tp.GPSData == null || tp.GPSData.State != GPSstate.GPS_valid)
                    continue;
                if (pointInFeatureAlarm(tp.GPSData.Latitude, tp.GPSData.Longitude) && checkInterval(tp.Time))
                {
                    if (start == null) start = tp;
                    end = tp;
                }
                else if (start != null)
                {
                    result.Add(createPostAlarm(obj, start, end, result.Count + 1));
                    start = null;
                }
            }
            // A run still going at the end of the list gets ZTime = DateTime.MinValue to mark it
            // as not closed.
            if (start != null)
            {
                fmAlarms a = createPostAlarm(obj, start, end, result.Count + 1);
                a.ZTime = DateTime.MinValue;
                result.Add(a);
            }
            return result;
        }

        /// <summary>
        /// Uid carries the sequence number, not a database key.
        /// </summary>
        private fmAlarms createPostAlarm(fmObject obj, Terminal_Paket start, Terminal_Paket end, int alarmNumber)
        {
            fmAlarms a = new fmAlarms();
            a.Uid = alarmNumber;
            a.AlarmText = alarmText();
            a.ATime = start.Time;
            a.ZTime = end.Time;
            a.Flag = alarmFlag();
            a.ObjectId = obj.Uid;
            a.Priority = Priority;
            a.SensorId = Uid;
            return a;
        }
        #endregion

        #region База данных
        /// <summary>
        /// Загружает охранный объект по Uid; null - успешно, иначе текст ошибки
        /// </summary>
        public string loadFeature(ref MySqlConnection conn)
        {
            // The same adapter and @uid parameter serve three queries, whose command text is
            // swapped in turn. A missing row returns a message without calling OnError. Null
            // numeric columns default to 0, and Points and ObjectsId are replaced, not merged.
            string result = null;
            try
            {
                MySqlDataAdapter da = new MySqlDataAdapter("select * from fm_alarmfeature where uid=@uid", conn);
                da.SelectCommand.Parameters.AddWithValue("@uid", Uid);
                DataTable dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count == 0)
                    return "Охранный объект не найден";
                DataRow r = dt.Rows[0];
                Name = r["name"].ToString();
                TextOnAlarm = r["textonalarm"].ToString();
                TextOnNorm = r["textonnorm"].ToString();
                Active = fmSensor.toBool(r["active"]);
                UseTime = fmSensor.toBool(r["usetime"]);
                UseTrack = fmSensor.toBool(r["usetrack"]);
                Dispersion = r["dispersion"] == DBNull.Value ? 0 : Convert.ToDouble(r["dispersion"]);
                PointDispersion = r["pointdispersion"] == DBNull.Value ? 0 : Convert.ToDouble(r["pointdispersion"]);
                FeatureType = (fmAlarmFeatureEnum)fmSensor.toInt(r["feat_type"], 0);
                Priority = (fmPriorityEnum)fmSensor.toInt(r["prior"], (int)fmPriorityEnum.P_Normal);
                UserGroupId = r["groupid"] == DBNull.Value ? 0 : Convert.ToInt64(r["groupid"]);
                useForOperator = fmSensor.toBool(r["for_operator"]);
                useShedule = fmSensor.toBool(r["use_shedule"]);
                shedule = r["shedule"].ToString();
                // Forces checkInterval to parse the newly loaded schedule.
                days_lst = null;

                da.SelectCommand.CommandText = "select * from fm_alarmpoint where alarmfid=@uid order by uid";
                DataTable dp = new DataTable();
                da.Fill(dp);
                Points = new List<fmAlarmFeaturePoint>();
                for (int i = 0; i < dp.Rows.Count; i++)
                {
                    fmAlarmFeaturePoint p = new fmAlarmFeaturePoint();
                    p.Uid = fmSensor.toInt(dp.Rows[i]["uid"], i);
                    p.Lat = Convert.ToDouble(dp.Rows[i]["lat"]);
                    p.Lon = Convert.ToDouble(dp.Rows[i]["lon"]);
                    p.Name = dp.Rows[i]["pointname"].ToString();
                    p.Time = fmSensor.toInt(dp.Rows[i]["pointtime"], 0);
                    Points.Add(p);
                }

                da.SelectCommand.CommandText = "select objid from fm_alarmobject where alarmfid=@uid";
                DataTable dob = new DataTable();
                da.Fill(dob);
                ObjectsId = new List<long>();
                for (int i = 0; i < dob.Rows.Count; i++)
                    ObjectsId.Add(Convert.ToInt64(dob.Rows[i]["objid"]));
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            return result;
        }

        /// <summary>
        /// Shared by the insert and the update so both write the same columns; null strings become
        /// "", and booleans become 1 or 0.
        /// </summary>
        private void addParameters(MySqlCommand cmd)
        {
            cmd.Parameters.AddWithValue("@name", Name ?? "");
            cmd.Parameters.AddWithValue("@textonalarm", TextOnAlarm ?? "");
            cmd.Parameters.AddWithValue("@textonnorm", TextOnNorm ?? "");
            cmd.Parameters.AddWithValue("@active", Active ? 1 : 0);
            cmd.Parameters.AddWithValue("@usetime", UseTime ? 1 : 0);
            cmd.Parameters.AddWithValue("@usetrack", UseTrack ? 1 : 0);
            cmd.Parameters.AddWithValue("@dispersion", Dispersion);
            cmd.Parameters.AddWithValue("@pointdispersion", PointDispersion);
            cmd.Parameters.AddWithValue("@feat_type", (int)FeatureType);
            cmd.Parameters.AddWithValue("@prior", (int)Priority);
            cmd.Parameters.AddWithValue("@groupid", UserGroupId);
            cmd.Parameters.AddWithValue("@for_operator", useForOperator ? 1 : 0);
            cmd.Parameters.AddWithValue("@use_shedule", useShedule ? 1 : 0);
            cmd.Parameters.AddWithValue("@shedule", shedule ?? "");
        }

        /// <summary>
        /// Replaces all rows: deletes the feature's points and object links, then inserts the
        /// current lists. It needs Uid already set, and it clears the parameters before each row
        /// because the insert commands reuse cmd. Point uid is the list index.
        /// </summary>
        private void savePointsAndObjects(MySqlConnection conn)
        {
            MySqlCommand cmd = new MySqlCommand("delete from fm_alarmpoint where alarmfid=@uid", conn);
            cmd.Parameters.AddWithValue("@uid", Uid);
            cmd.ExecuteNonQuery();
            cmd.CommandText = "delete from fm_alarmobject where alarmfid=@uid";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "insert into fm_alarmpoint (uid,alarmfid,lat,lon,pointname,pointtime) values (@num,@uid,@lat,@lon,@pointname,@pointtime)";
            for (int i = 0; i < Points.Count; i++)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.Parameters.AddWithValue("@num", i);
                cmd.Parameters.AddWithValue("@lat", Points[i].Lat);
                cmd.Parameters.AddWithValue("@lon", Points[i].Lon);
                cmd.Parameters.AddWithValue("@pointname", Points[i].Name ?? "");
                cmd.Parameters.AddWithValue("@pointtime", Points[i].Time);
                cmd.ExecuteNonQuery();
            }
            cmd.CommandText = "insert into fm_alarmobject (alarmfid,objid) values (@uid,@objid)";
            for (int i = 0; i < ObjectsId.Count; i++)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.Parameters.AddWithValue("@objid", ObjectsId[i]);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Записывает новый охранный объект (Uid получает значение из базы); null - успешно
        /// </summary>
        public string saveFeature()
        {
            // Opens its own connection and closes it in finally. Uid is taken from LAST_INSERT_ID
            // before the points and objects are saved, so those rows point at the new feature.
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("insert into fm_alarmfeature (name,textonalarm,textonnorm,active,usetime,usetrack,dispersion,pointdispersion,feat_type,prior,groupid,for_operator,use_shedule,shedule) values (@name,@textonalarm,@textonnorm,@active,@usetime,@usetrack,@dispersion,@pointdispersion,@feat_type,@prior,@groupid,@for_operator,@use_shedule,@shedule)", conn);
                addParameters(cmd);
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                cmd.CommandText = "select LAST_INSERT_ID()";
                Uid = Convert.ToInt64(cmd.ExecuteScalar());
                savePointsAndObjects(conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Обновляет охранный объект, его точки и список объектов; null - успешно
        /// </summary>
        public string updateFeature()
        {
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("update fm_alarmfeature set name=@name,textonalarm=@textonalarm,textonnorm=@textonnorm,active=@active,usetime=@usetime,usetrack=@usetrack,dispersion=@dispersion,pointdispersion=@pointdispersion,feat_type=@feat_type,prior=@prior,groupid=@groupid,for_operator=@for_operator,use_shedule=@use_shedule,shedule=@shedule where uid=@uid", conn);
                addParameters(cmd);
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.ExecuteNonQuery();
                savePointsAndObjects(conn);
                // Resets the cached schedule so the next checkInterval uses the saved text.
                days_lst = null;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Удаляет охранный объект с точками и привязками; null - успешно
        /// </summary>
        public string deleteFeature()
        {
            // Removes the feature row, then its points and object links, on a connection of its
            // own.
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("delete from fm_alarmfeature where uid=@uid", conn);
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "delete from fm_alarmpoint where alarmfid=@uid";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "delete from fm_alarmobject where alarmfid=@uid";
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Зоны (разрешенные, запрещенные, контрольные), к которым привязан объект
        /// </summary>
        public static List<fmAlarmFeature> loadZonesForWorkObject(fmObject obj, ref MySqlConnection conn)
        {
            // Selects only the three zone types, so routes are left out. Each feature then loads
            // with its own queries on the same connection, and one that fails to load is dropped
            // from the list.
            List<fmAlarmFeature> res = new List<fmAlarmFeature>();
            try
            {
                MySqlDataAdapter da = new MySqlDataAdapter("select f.uid from fm_alarmfeature f, fm_alarmobject o where f.uid=o.alarmfid and o.objid=@objid and f.feat_type in (@z1,@z2,@z3)", conn);
                da.SelectCommand.Parameters.AddWithValue("@objid", obj.Uid);
                da.SelectCommand.Parameters.AddWithValue("@z1", (int)fmAlarmFeatureEnum.AF_AllowZone);
                da.SelectCommand.Parameters.AddWithValue("@z2", (int)fmAlarmFeatureEnum.AF_ForbiddenZone);
                da.SelectCommand.Parameters.AddWithValue("@z3", (int)fmAlarmFeatureEnum.AF_CheckZone);
                DataTable dt = new DataTable();
                da.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmAlarmFeature f = new fmAlarmFeature();
                    f.Uid = Convert.ToInt64(dt.Rows[i]["uid"]);
                    if (f.loadFeature(ref conn) == null)
                        res.Add(f);
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }
        #endregion

        /// <summary>
        /// Converting the feature to text gives its Name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
