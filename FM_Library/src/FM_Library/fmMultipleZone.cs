/*
 * Stores a multi-zone guard feature in MySQL and evaluates GPS positions of guarded objects
 * against it. The feature row lives in fm_multalarmfeat, its object links in fm_multalarmobject,
 * and its zone links in fm_multalarmzones. checkFeature decides whether a point violates the
 * feature. checkAlarm applies it to live packets and opens, extends or closes alarm rows, keeping
 * per-object state in private dictionaries keyed by object uid. getPostAlarms replays a stored
 * packet list and builds alarm objects without writing them.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// One instance can track alarm state for many objects at once, because every runtime
    /// dictionary below is keyed by the object's uid.
    /// </summary>
    [Serializable()]
    public class fmMultipleZone
    {
        /// <summary>
        /// Фича выключена  - алармов нет.
        /// </summary>
        public bool active = false;
        /// <summary>
        /// Идентификатор фичи.
        /// </summary>
        public Int64 Uid;
        /// <summary>
        /// Наименование фичи.
        /// </summary>
        public string name;
        /// <summary>
        /// Список охранных объектов к которым привязана фича.
        /// </summary>
        public List<Int64> objectsUids = new List<long>();
        /// <summary>
        /// Список зон.
        /// </summary>
        public List<fmAlarmFeature> zonesItems =new List<fmAlarmFeature>();
        /// <summary>
        /// Список зон АГРО.
        /// </summary>
        public List<fmAgroZone> agroZonesItems = new List<fmAgroZone>();
        /// <summary>
        /// Приоритет.
        /// </summary>
        public fmPriorityEnum prior = fmPriorityEnum.P_Normal;
        /// <summary>
        /// Идентификатор пользовательской группы.
        /// </summary>
        public Int64 UserGroupId;
        /// <summary>
        /// Текущий обрабатываемый объект.
        /// </summary>
        private fmObject CurrObj;


        /// <summary>
        /// Сохранить данные мультифичи в БД.
        /// </summary>
        public string save()
        {
            string Result = null;
            // save, deleteFeature and updateFeature each open and close their own connection from
            // fmServer.getConnectionString. loadFeature and the alarm methods use the caller's
            // connection instead.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                int pr = 0;
                if (active)
                    pr = 1;
                MySqlCommand cmd = new MySqlCommand("", conn);
                // active is written as 1 or 0, and prior as its integer enum value.
                cmd.CommandText = string.Format("insert into fm_multalarmfeat set name=@name,active={0},prior={1},groupid={2}", pr,(int)prior, UserGroupId);
                cmd.Parameters.AddWithValue("@name", name ?? "");
                conn.Open();
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                // Must run on the same open connection right after the insert so the generated key
                // belongs to this feature; the link rows below need it as alarmfid.
                cmd.CommandText = "select LAST_INSERT_ID()";
                Int64 rt = Convert.ToInt64(cmd.ExecuteScalar());
                Uid = rt;
                //Сохраняем привязку к объектам.
                saveObject(ref conn);
                // Zone links are written after the object links; both depend on Uid having just
                // been assigned.
                saveZones(ref conn);

            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                Result = exc.Message;
            }
            finally
            {
                conn.Close();
            }
            return Result;
        }

        /// <summary>
        /// Сохранение списка охранных объектов к которым привязана мультифича.
        /// </summary>
        private void saveObject(ref MySqlConnection conn)
        {
            // Writes one link row per object uid under the current Uid; an empty list writes
            // nothing.
            MySqlCommand cmd = new MySqlCommand("",conn);
            for (int i = 0; i < objectsUids.Count; i++)
            {
                cmd.CommandText = string.Format("insert into fm_multalarmobject (objid,alarmfid) values({0},{1})", objectsUids[i], Uid);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Сохранить связь с зонами
        /// </summary>
        private void saveZones(ref MySqlConnection conn)
        {
            MySqlCommand cmd = new MySqlCommand("", conn);
            for (int i = 0; i < agroZonesItems.Count; i++)
            {
                // zonetype 1 marks agro zones and 0 marks alarm features; loadFeature uses the
                // same codes to pick which class to load.
                cmd.CommandText = string.Format("insert into fm_multalarmzones (zoneid,zonetype,alarmfid) values({0},{1},{2})", agroZonesItems[i].Uid, 1, Uid);
                cmd.ExecuteNonQuery();
            }
            for (int i = 0; i < zonesItems.Count; i++)
            {
                cmd.CommandText = string.Format("insert into fm_multalarmzones (zoneid,zonetype,alarmfid) values({0},{1},{2})", zonesItems[i].Uid, 0, Uid);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Загрузить все параметры мультифич из БД.
        /// </summary>
        public string loadFeature(ref MySqlConnection conn)
        {
            // Uid must be set before the call. It fills every field from the header row and
            // rebuilds both zone lists by loading each linked zone.
            string Result = null;
            try
            {
                DataTable  dt = new DataTable();
                using(MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select * from fm_multalarmfeat where uid={0}",Uid),conn))
                da.Fill(dt);
                if(dt.Rows.Count==0)
                return "Охранный объект не найден";
                active = Convert.ToBoolean(dt.Rows[0]["active"]);
                // prior is stored as an integer and cast back to the enum, the reverse of save.
                prior = (fmPriorityEnum)(int.Parse(dt.Rows[0]["prior"].ToString()));
                name = dt.Rows[0]["name"].ToString();
                UserGroupId = Int64.Parse(dt.Rows[0]["groupid"].ToString());
                using (MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select objid from fm_multalarmobject where alarmfid={0}", Uid), conn))
                {
                    DataTable objectsTable = new DataTable();
                    da.Fill(objectsTable);
                    objectsUids.Clear();
                    for (int i = 0; i < objectsTable.Rows.Count; i++)
                    {
                        try
                        {
                            // Rows whose objid cannot be unboxed as Int64 are skipped silently.
                            objectsUids.Add((Int64)objectsTable.Rows[i]["objid"]);
                        }
                        catch { }
                    }
                }
                //Загрузим привязку к зонам.
                using (MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select * from fm_multalarmzones where alarmfid={0}", Uid), conn))
                {
                    DataTable zonesTable = new DataTable();
                    da.Fill(zonesTable);
                    agroZonesItems.Clear();
                    zonesItems.Clear();
                    for (int i = 0; i < zonesTable.Rows.Count; i++)
                    {
                        try
                        {
                            // This local Uid is the zone id and hides the feature's own Uid inside
                            // the loop.
                            Int64 Uid = (Int64)zonesTable.Rows[i]["zoneid"];
                            if (zonesTable.Rows[i]["zonetype"].ToString() == "0")
                            {
                                fmAlarmFeature item=new fmAlarmFeature ();
                                item.Uid = Uid;
                                if (item.loadFeature(ref conn) == null)
                                    zonesItems.Add(item);
                            }
                            if (zonesTable.Rows[i]["zonetype"].ToString() == "1")
                            {
                                fmAgroZone item=new fmAgroZone ();
                                item.Uid = Uid;
                                // Agro zones load without the caller's connection. A zone of
                                // either type whose load reports an error is left out of the
                                // lists.
                                if (item.load() == null)
                                    agroZonesItems.Add(item);
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                Result = exc.Message;
            }
            finally
            {
            }
            return Result;
        }

        /// <summary>
        /// Удаление охранного объеекта из БД.
        /// </summary>
        public string deleteFeature()
        {
            // Removes the feature row and both of its link tables, matched by Uid.
            string Result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandText = string.Format("delete from fm_multalarmfeat where uid={0}", Uid);
                conn.Open();
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("delete from fm_multalarmobject where alarmfid={0}", Uid);
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("delete from fm_multalarmzones where alarmfid={0}", Uid);
                cmd.ExecuteNonQuery();

            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                Result = exc.Message;
            }
            finally
            {
                conn.Close();
            }
            return Result;
        }

        /// <summary>
        /// Обновить фичу в БД.
        /// </summary>
        public string updateFeature()
        {
            string Result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                int pr = 0;
                if (active)
                    pr = 1;
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandText = string.Format("update fm_multalarmfeat set name=@name,active={0},prior={1},groupid={2} where uid={3}", pr,(int) prior,UserGroupId,Uid);
                cmd.Parameters.AddWithValue("@name", name ?? "");
                conn.Open();
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                //Удаляем предыдущие связи
                cmd.CommandText = string.Format("delete from fm_multalarmobject where alarmfid={0}",Uid);
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("delete from fm_multalarmzones where alarmfid={0}", Uid);
                cmd.ExecuteNonQuery();
                //Сохраняем новые
                saveObject(ref conn);
                saveZones(ref conn);
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                Result = exc.Message;
            }
            finally
            {
                conn.Close();
            }
            return Result;
        }

        /// <summary>
        /// Проверка координаты на нарушение условий фичи.
        /// </summary>
        /// <param name="Lat"> Координаты.</param>
        /// <param name="Lon"> Координаты.</param>
        /// <param name="time"> Время приема координаты.</param>
        /// <returns>TRUE если зафиксировано нарушение.</returns>
        public bool checkFeature(double Lat, double Lon, DateTime time, fmObject obj)
        {
            // Starts true and is ANDed with every zone's verdict, so a violation is reported only
            // when all checked zones agree. A point inside any agro zone, near any track, or
            // inside any allowed zone makes the result false. With no zones at all the result
            // stays true.
            bool Res = true; //Пока весь не перебрали.
            //Сначала проверяем на зоны агро.
            for (int i = 0; i < agroZonesItems.Count; i++)
                Res = Res && !(agroZonesItems[i].pointIntoZone(Lat, Lon));
            //Теперь проверяем зоны.
            for (int i = 0; i < zonesItems.Count; i++)
            {
                // A scheduled zone whose interval does not cover time is skipped and has no effect
                // on the result.
                if (zonesItems[i].useShedule==true)
                {
                    if (!(zonesItems[i].checkInterval(time)))
                    {
                        continue;
                    }
                }
                bool Result = true;
                //Для типа зоны АВТОРИЗАЦИИ - если координата в зоне, то она верна.
                if (zonesItems[i].FeatureType == fmAlarmFeatureEnum.AF_AllowZone)
                {
                    // For an allow zone, the zone's own pointInFeatureAlarm gives the verdict.
                    // Zone types other than allow and track leave Result true.
                    Result = zonesItems[i].pointInFeatureAlarm(Lat, Lon);
                }
                //Иначе Для типа X- если координата НЕ ДОЛЖНА БЫТЬ ВНУТРИ. X-если она вышла за трассу.
                if (zonesItems[i].FeatureType == fmAlarmFeatureEnum.AF_Track)
                {
                    Result = true;
                    // Tests each segment between consecutive points. For example, three points
                    // give segments 0-1 and 1-2, and a distance below Dispersion to either one
                    // clears the violation. Fewer than two points gives no segments, so the result
                    // stays true.
                    for (int t = 0; t < zonesItems[i].Points.Count - 1; t++)
                    {
                        double dist  = FM_Address_math.GetDistToSegment(Lon, Lat, zonesItems[i].Points[t].Lon, zonesItems[i].Points[t].Lat, zonesItems[i].Points[t + 1].Lon, zonesItems[i].Points[t + 1].Lat);
                        if (dist < zonesItems[i].Dispersion)
                        {
                            Result = false;
                            break;
                        }
                    }
                }
                // Ands this zone's verdict into the running result.
                Res = Res && Result;
            }

            return Res;
        }

        /// <summary>
        /// Словарь флагов - была ли отправлена тревога для данного объекта.
        /// </summary>
        private Dictionary<long, bool> WasSendFlags = new Dictionary<long, bool>();
        /// <summary>
        /// Словарь - Uid тревоги порожденной данной фичурой. Для каждого объекта.
        /// </summary>
        private Dictionary<long, long> AlarmId = new Dictionary<long, long>();
        /// <summary>
        /// Словарь id последней точки при нарушении.
        /// </summary>
        private Dictionary<long, long> LastCoordId = new Dictionary<long, long>();
        /// <summary>
        /// Словарь приоритетов.
        /// </summary>
        private Dictionary<long, fmPriorityEnum> LastPriority = new Dictionary<long, fmPriorityEnum>();
        /// <summary>
        /// Словарь флагов - был ли объект уже настроен на тревоги.
        /// </summary>
        private Dictionary<long, bool> StartControl = new Dictionary<long, bool>();

        /// <summary>
        /// Анализ тревог, Online
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, Terminal_Paket tp, Int64 CoordId, DateTime EvTime, fmObject obj)
        {
            // Returns the priority to show for the object: P_NotConnect when inactive or not yet
            // known, and prior while a violation lasts. It returns P_Normal once an open alarm is
            // closed; otherwise it returns the last stored priority.
            fmPriorityEnum res = fmPriorityEnum.P_NotConnect;

            if (!active)
                return res;
            // A feature whose priority is P_Normal never raises alarms and always reports
            // P_Normal.
            if (prior == fmPriorityEnum.P_Normal)
                return prior;
            // Stored priority from earlier packets, used when this packet cannot be evaluated.
            if (LastPriority.ContainsKey(obj.Uid) == true) //Проверка на наличие.
                res = LastPriority[obj.Uid];
            //Если нет валидных координат - выдаем последний приоритет.
            if ((tp.GPSData == null) || (tp.GPSData.State != GPSstate.GPS_valid))
            {
                // Without a valid fix, the previous state is reported unchanged.
                return res;
            }

            //Сюда приходят только навигационные пакеты - проверяем выход за границы разрешенной зоны.
            double lat = tp.GPSData.Latitude; double lon = tp.GPSData.Longitude;
            try
            {

                CurrObj = obj;

                if (obj == null) return res;

                // Only current packets move the alarm state; any other packet type returns the
                // stored priority.
                if (tp.PakType != PaketType.PT_current)
                    return res;

                if (checkFeature(lat, lon, EvTime, obj))
                {
                    res = prior;
                    // The first violating packet opens an alarm, and each later one adds a point
                    // to it.
                    if (!WasSend(obj.Uid))
                    {
                        beginAlarm(ref conn, CoordId, EvTime, res, obj);
                    }
                    else
                    {
                        continueAlarm(ref conn, CoordId, EvTime, res, obj);
                        SetWasSend(obj.Uid, true);
                    }
                    // Remembers the latest violating coordinate; closeAlarm uses it as the alarm
                    // end.
                    LastCoordId[obj.Uid] = CoordId;
                }
                else if (WasSend(obj.Uid))
                {
                    // Only an open alarm is closed. A clean packet with no open alarm leaves res
                    // at the stored priority.
                    closeAlarm(ref conn, CoordId, EvTime, res);
                    res = fmPriorityEnum.P_Normal;
                }
            }catch(Exception exc){fmServer.OnError(exc); }
            // Stores the reported priority for the next packet, including the early returns above.
            LastPriority[obj.Uid] = res;

            return res;
        }

        /// <summary>
        /// Продолжение тревоги - запись таблицы fm_a.
        /// </summary>
        private void continueAlarm(ref MySqlConnection conn, Int64 CoordId, DateTime EvTime, fmPriorityEnum pr, fmObject obj)
        {
                  try
                  {
                      // If beginAlarm failed and no alarm id exists, only the last coordinate is
                      // recorded and no point row is written.
                      if (!AlarmId.ContainsKey(obj.Uid))
                      {
                          LastCoordId[obj.Uid] = CoordId;
                          return;
                      }
                      // Points go into a per-terminal table whose name ends with the object's
                      // IMEI; sensorid carries this feature's Uid.
                      string sql = string.Format("insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})",
                          obj.IMEI, AlarmId[obj.Uid], CoordId, EvTime.ToString(fmServer.DateTimeFormat), Uid);
                      using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                          cmd.ExecuteNonQuery();
                      LastCoordId[obj.Uid] = CoordId;
                      
                  }
                  catch (Exception exc)
                  {
                      fmServer.OnError(exc);
                  }

        }
        /// <summary>
        /// Получить отметку - была ли тревога.
        /// </summary>
        private bool WasSend(long ObjId)
        {
            // Recreates the dictionary if it is null. An unseen object is recorded as having no
            // alarm.
            if (WasSendFlags == null)
                WasSendFlags = new Dictionary<long, bool>();
            if (WasSendFlags.ContainsKey(ObjId))
            {
                return WasSendFlags[ObjId];
            }
            else
            {
                WasSendFlags[ObjId] = false;
                return false;
            }
        }
        /// <summary>
        /// Выставить флаг - была ли тревога.
        /// </summary>
        private void SetWasSend(long ObjId, bool value)
        {
            WasSendFlags[ObjId] = value;
        }

        /// <summary>
        /// Начало тревоги. Заносим в fm_alarms и ставим флаг ожидания продолжения.
        /// </summary>
        private void beginAlarm(ref MySqlConnection conn, Int64 CoordId, DateTime EvTime, fmPriorityEnum pr, fmObject obj)
        {
            try
            {
                // Inserts the alarm header with aend set to the first violating coordinate, then
                // uses LAST_INSERT_ID on the same command to link the first point.
                string sql = string.Format("insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},'{2}',{3},{4},{5})",
                    obj.Uid, CoordId, "Выход за границы охранного объекта!", (int)pr, (int)fmAlarmTypeEnum.AT_MultAlarmZone, Uid);
                using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                {
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "select LAST_INSERT_ID()";
                    Int64 rt = Convert.ToInt64(cmd.ExecuteScalar());
                    Int64 a_uid = rt;
                    sql = string.Format("insert into fm_a{0} (alarmid,coordid,eventtime,sensorid) values({1},{2},'{3}',{4})",
                        obj.IMEI, a_uid, CoordId, EvTime.ToString(fmServer.DateTimeFormat),Uid);
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();

                    // These flags are set only after both inserts succeed, so a failure leaves the
                    // object without an open alarm and the next violation tries again.
                    SetWasSend(obj.Uid, true);

                    AlarmId[obj.Uid] = a_uid;
                    LastPriority[obj.Uid] = pr;
                }
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
            }
        }

        /// <summary>
        /// Закрытие тревоги.
        /// </summary>
        private void closeAlarm(ref MySqlConnection conn, Int64 CoordId, DateTime EvTime, fmPriorityEnum pr)
        {
            try
            {
                // Uses CurrObj, which checkAlarm assigns before calling here. It does nothing if
                // no alarm id or last coordinate is known for that object.
                if (!LastCoordId.ContainsKey(CurrObj.Uid) || !AlarmId.ContainsKey(CurrObj.Uid))
                    return;

                // zend gets the last violating coordinate, not the clean one that triggered the
                // close, and the update is limited to this object's alarm row.
                string sql = string.Format("update fm_alarms set zend={0} where uid={1} and objectid={2}", LastCoordId[CurrObj.Uid], AlarmId[CurrObj.Uid], CurrObj.Uid);
                using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                    cmd.ExecuteNonQuery();

                SetWasSend(CurrObj.Uid, false);
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
            }
        }


        /// <summary>
        /// Проверка тревог на прошлом.
        /// </summary>
        public List<fmAlarms> getPostAlarms(fmObject obj, List<Terminal_Paket> pakets, ref MySqlConnection conn)
        {
            // Builds alarms in memory from a packet history, only for objects linked to this
            // feature. Runs of violating valid packets become alarms, and packets without a valid
            // fix neither start nor end a run.
            List<fmAlarms> Result = new List<fmAlarms>();
            if (pakets.Count == 0)
                return Result;

            bool Send = false;
            string AlarmText = "Выход за пределы охранного объекта!";

            if (!active)
                return Result;

            Terminal_Paket startTp = null;
            Terminal_Paket endTp = null;
            // Objects not linked to this feature get no alarms here, although checkAlarm does not
            // apply this test.
            if(!objectsUids.Contains(obj.Uid))
                return Result;

            if (prior == fmPriorityEnum.P_Normal)
                return Result;


            try
            {

                // Example: violating, violating, clean, violating. This gives alarm 1 spanning
                // packets 0 to 1, closed at packet 2, and alarm 2 starting at packet 3. Alarm 2 is
                // still open at the end, so its ZTime is MinValue.
                for (int j = 0; j < pakets.Count; j++)
                {
                    Terminal_Paket tp = pakets[j];

                    //Если нет валидных координат - пропускаем.
                    if (tp.GPSData == null)
                        continue;
   
                    if (tp.GPSData.State != GPSstate.GPS_valid)
                        continue;

                    double lat = tp.GPSData.Latitude;
                    double lon = tp.GPSData.Longitude;

                    if (checkFeature(lat, lon, tp.Time, obj))
                    {
                        if (Send == false)
                        {
                            Send = true;
                            startTp = tp;
                        }
                        endTp = tp;
                    }
                    else if (Send == true)
                    {
                        Send = false;
                        // The alarm ends at the last violating packet, and its number is one more
                        // than the count already collected, starting at 1.
                        Result.Add(createPostAlarm(obj, startTp, endTp, AlarmText, Result.Count + 1, conn));
                    }

                    //Последний пакет - тревога не завершена.
                    if ((j == pakets.Count - 1) && (Send == true))
                    {
                        Send = false;
                        fmAlarms Alarm = createPostAlarm(obj, startTp, endTp, AlarmText, Result.Count + 1, conn);
                        // MinValue marks an alarm still open at the end of the packets. It is set
                        // after createPostAlarm, so the point query still uses endTp's time.
                        Alarm.ZTime = DateTime.MinValue;
                        Result.Add(Alarm);
                    }
                }

                //Последние пакеты без валидных координат - тревога не завершена.
                if (Send == true)
                {
                    // Covers a run followed only by packets without a valid fix, which the in-loop
                    // check on the last index never reaches.
                    Send = false;
                    fmAlarms Alarm = createPostAlarm(obj, startTp, endTp, AlarmText, Result.Count + 1, conn);
                    Alarm.ZTime = DateTime.MinValue;
                    Result.Add(Alarm);
                }
            }catch(Exception exc){fmServer.OnError(exc);}
            return Result;
        }

        /// <summary>
        /// Формирование тревоги по пакетам начала и конца нарушения.
        /// </summary>
        private fmAlarms createPostAlarm(fmObject obj, Terminal_Paket startTp, Terminal_Paket endTp, string AlarmText, int alarmNumber, MySqlConnection conn)
        {
            // Fills the alarm from this feature and the run's first and last packets, then
            // attaches the stored track point uids that fall in that time span.
            fmAlarms Alarm = new fmAlarms();
            Alarm.AlarmText = AlarmText;
            Alarm.ATime = startTp.Time;
            Alarm.Flag = fmAlarmTypeEnum.AT_MultAlarmZone;
            Alarm.ObjectId = obj.Uid;
            Alarm.Priority = prior;
            Alarm.SensorId = Uid;
            // A sequence number within this result, not a database key.
            Alarm.Uid = alarmNumber;
            Alarm.ZTime = endTp.Time;
            try
            {
                // Queries the per-terminal track table with both ends inclusive. A failed query or
                // a bad row is ignored, so PointsUids may be partial.
                using (MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select  uid from fm_t{0} where eventtime >= '{1}' and eventtime <= '{2}'",
                    obj.IMEI, Alarm.ATime.ToString(fmServer.DateTimeFormat), Alarm.ZTime.ToString(fmServer.DateTimeFormat)), conn))
                {
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        try
                        {
                            Alarm.PointsUids.Add(Convert.ToInt64(dt.Rows[i]["uid"]));
                        }
                        catch { }
                    }
                }
            }
            catch { }
            // Returned even when the point lookup failed, with the time range and priority already
            // set.
            return Alarm;
        }
    }
}
