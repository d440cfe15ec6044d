/*
 * Serves the client session's requests for agro-zones, agro-zone groups, cultures, user objects
 * and their groups, operator zones, delivery tasks, tracked objects and their latest packets, plus
 * a point-thinning pass that turns a raw track into points for an alarm-feature report. Most
 * methods open their own MySqlConnection from fmServer.getConnectionString, load entities by uid
 * on that one connection and close it in a finally block. Errors go to fmServer.OnError, and the
 * caller gets null, an empty or partial list, or an error string instead of an exception. Create,
 * edit and delete of agro-zones and agro-zone groups first check the current user's AlarmsObject
 * permissions. Ownership is stamped from CurrentUser.GroupId, and the shared Connection field is
 * used only for action-log writes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Sockets;
using LanviNo;
using System.Xml.Serialization;
using MySql.Data.MySqlClient;
using System.Management;
using System.Xml.XPath;

namespace FM_Library
{
    /// <summary>
    /// Данный класс описывает сессию клиента для работы с сервером
    /// </summary>
    public partial class fmClient
    {
        /// <summary>
        /// Выборка точек для формирования отчета отбойного устройства
        /// </summary>
        /// <param name="pointDistance">минимальное расстояние между точками</param>
        /// <param name="lineDistance">минимальное расстояние от прямой, проходящей между двумя точками</param>
        public List<fmAlarmFeaturePoint> getPointsForAlarmFeature(string IMEI, DateTime FirstTime, DateTime SecondTime, double pointDistance, double lineDistance, bool forReport)
        {
            // Filled in track order, so the returned list is chronological. In report mode it
            // holds window start/end points instead of the thinned points themselves.
            List<fmAlarmFeaturePoint> Points = new List<fmAlarmFeaturePoint>();

            DateTime start = DateTime.Now;
            string commonString = string.Format("Запрос информации об объекте {2}. Since {0} to {1}", FirstTime, SecondTime, IMEI);

            DateTime st = DateTime.Now;

            // Выборка объекта по уиду
            fmObject obj = AllGroups.getObject(IMEI);

            try
            {


                string comm = string.Format("select * from {0} where eventtime>='{1}' and eventtime <='{2}' and coordtype like '1__' order by eventtime asc",
                   quoteTrackTableName(IMEI), FirstTime.ToString(fmServer.DateTimeFormat), SecondTime.ToString(fmServer.DateTimeFormat));

                List<fmTrackPoint> info = new List<fmTrackPoint>();
                info = new List<fmTrackPoint>();
                // The raw track points for the time window, in the order getObjectInfo returns
                // them. The loop below indexes neighbours (i-1, i+1) in this list, so the thinning
                // depends on that order.
                info = getObjectInfo(IMEI, FirstTime, SecondTime, true);

                // Last kept point and the reference for every distance test. It stays null until
                // the first decodable packet, so that first point always passes the filters.
                fmAlarmFeaturePoint allPoints = null;

                CountDistanceClass dClass = new CountDistanceClass();
                // Объект для обработки пакетов
                LanviNo.LanviNo Scrutiny = new LanviNo.LanviNo();

                // Последний распознанный пакет
                LanviNo.Terminal_Paket lastPacket = null;


                // lastTo is the highest index of info already used as a window boundary, and last
                // is the time of the newest point added. Together they stop report windows from
                // reaching back over earlier windows or adding points out of time order.
                int lastTo = -1;
                DateTime last = DateTime.MinValue;
                // Начинаем цикл по полученным точкам
                for (int i = 0; i < info.Count; i++)
                {
                    // The name and Uid come from the current list size, so numbering follows what
                    // has actually been added. In report mode the window points take these numbers
                    // instead.
                    fmAlarmFeaturePoint newPoint = new fmAlarmFeaturePoint();
                    newPoint.Name = "Точка " + (Points.Count + 1).ToString();
                    newPoint.Time = 0;
                    newPoint.Uid = Points.Count;
                    

                    LanviNo.Terminal_Paket p;
                    // A packet that fails to decode is skipped completely. It is neither kept nor
                    // used as a reference.
                    if (!Scrutiny.Razbor(info[i].Packet, out p))
                        continue;

                    newPoint.pointTime = p.Time;
                    newPoint.Lat = p.GPSData.Latitude;
                    newPoint.Lon = p.GPSData.Longitude;

                    bool keepPoint = true;

                    if (allPoints != null)
                    {
                        // A point at exactly the same coordinates as the last kept point is
                        // dropped before any distance is computed.
                        if ((allPoints.Lat == newPoint.Lat) && (allPoints.Lon == newPoint.Lon))
                            keepPoint = false;
                    }

                    double dist = 0;

                    if ((keepPoint) && (allPoints != null))
                    {
                        // The distance from the last kept point to the candidate. Both
                        // pointDistance and the 100 used for report windows are compared against
                        // this function's result.
                        dist = dClass.Distance(allPoints.Lat, allPoints.Lon, newPoint.Lat, newPoint.Lon, 0, 0);

                        if ((dist < pointDistance))
                            keepPoint = false;

                        if ((keepPoint) && (i < info.Count - 1))
                        {
                            // Distance from the candidate to the segment running from the last
                            // kept point to the next raw point. If the candidate lies within
                            // lineDistance of that straight line, it adds little to the route's
                            // shape and is dropped. The last raw point has no successor, so it
                            // skips this test.
                            dist = FM_Address_math.GetDistToSegment(newPoint.Lon, newPoint.Lat, allPoints.Lon, allPoints.Lat, info[i + 1].Lon, info[i + 1].Lat);
                            if (dist < lineDistance)
                                keepPoint = false;

                        }

                    }
                    // В случае, если растояние между проверенной точкой и отрезком маршрута составляет более заданного расствояния
                    // то добавляем точку, иначе не добавляем
                    if (forReport)
                    {
                        // In report mode, each kept point is replaced by a window around it: one
                        // point roughly 100 path units back along the raw track and one roughly
                        // 100 forward.
                        if (keepPoint)
                        {
                            dist = 0;
                            int from = i;
                            try
                            {
                                // Walks back from i, summing raw segment lengths, and stops when
                                // the sum passes 100 or when j reaches lastTo. Example: segments
                                // of 40, 50 and 30 going back give sums 40 and 90, so from becomes
                                // i-2, and 120 then breaks. If lastTo were i-1, from would stop at
                                // i-1.
                                for (int j = i; j > 0; j--)
                                {
                                    if (j <= lastTo)
                                    {
                                        break;
                                    }
                                    dist += dClass.Distance(info[j - 1].Lat, info[j - 1].Lon, info[j].Lat, info[j].Lon, 0, 0);
                                    if (dist > 100)
                                    {
                                        break;
                                    }
                                    from = j - 1;
                                }
                            }
                            catch
                            {
                            }
                            fmAlarmFeaturePoint windowStartPoint = new fmAlarmFeaturePoint();

                            windowStartPoint.Lat = info[from].Lat;
                            windowStartPoint.Lon = info[from].Lon;
                            windowStartPoint.Name = "Точка " + (Points.Count + 1).ToString();
                            windowStartPoint.Time = 0;
                            windowStartPoint.Uid = Points.Count;

                            // The window start is added only if its packet decodes and its time is
                            // not earlier than the last added point. Note that this reassigns p.
                            if (Scrutiny.Razbor(info[from].Packet, out p))
                            {
                                windowStartPoint.pointTime = p.Time;
                                if (windowStartPoint.pointTime >= last)
                                {
                                    Points.Add(windowStartPoint);
                                    last = windowStartPoint.pointTime;
                                    // Math.Max keeps lastTo from moving backwards, so later
                                    // backward walks never cross an already-used index.
                                    lastTo = Math.Max(lastTo, from);
                                }
                            }
                        }
                    }
                    // In normal mode the thinned point itself is output. In both modes it becomes
                    // the reference for the next comparisons.
                    if (keepPoint)
                    {
                        // Добавляем точку в список
                        if (!forReport)
                            Points.Add(newPoint);
                        // Запись точки как искомой для снятия
                        
                        allPoints = newPoint;
                        lastPacket = p;
                    }
                    if (forReport)
                    {
                        if (keepPoint)
                        {
                            dist = 0;
                            int to = i;
                            try
                            {
                                // The forward walk mirrors the backward one. It extends to the
                                // last raw index whose cumulative path from i stays within 100, or
                                // to the end of the track. It is not bounded by lastTo, only by
                                // the time check below.
                                for (int j = i; j < info.Count - 1; j++)
                                {
                                    dist += dClass.Distance(info[j + 1].Lat, info[j + 1].Lon, info[j].Lat, info[j].Lon, 0, 0);

                                    if (dist > 100)
                                    {
                                        break;
                                    }
                                    to = j + 1;
                                    
                                }
                            }
                            catch
                            {
                            }
                            fmAlarmFeaturePoint windowEndPoint = new fmAlarmFeaturePoint();

                            windowEndPoint.Lat = info[to].Lat;
                            windowEndPoint.Lon = info[to].Lon;
                            windowEndPoint.Name = "Точка " + (Points.Count + 1).ToString(); 
                            windowEndPoint.Time = 0;
                            windowEndPoint.Uid = Points.Count;

                            if (Scrutiny.Razbor(info[to].Packet, out p))
                            {
                                windowEndPoint.pointTime = p.Time;
                                if (windowEndPoint.pointTime >= last)
                                {
                                    // The window end replaces the kept point as the distance
                                    // reference, so the next candidates are measured from the end
                                    // of this window.
                                    Points.Add(windowEndPoint);

                                    allPoints = windowEndPoint;
                                    lastPacket = p;
                                    lastTo = Math.Max(lastTo, to);

                                    last = windowEndPoint.pointTime;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception discards the partial result, so callers get null on failure and an
                // empty list when nothing survived thinning.
                fmServer.OnError(ex);
                Points = null;
            }
            finally
            {
            }

            return Points;
        }

        /// <summary>
        /// Returns the operator zone assigned to the current user's group, or null if there is no
        /// such row, the feature fails to load, or an error occurs.
        /// </summary>
        public fmAlarmFeature getOperatorZone()
        {
            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());
            fmAlarmFeature zone = null;
            // Выбор лоступных зон для клиента
            try
            {
                string query = string.Format("select operatorzoneid from fm_usergroup where uid={0}", CurrentUser.GroupId);
                MySqlCommand comm = new MySqlCommand(query, cn);
                cn.Open();
                // ExecuteScalar returns null when no row matches. A NULL column comes back as
                // DBNull, which Convert.ToInt64 rejects with an exception, and that ends in the
                // catch with a null result.
                object idd = comm.ExecuteScalar();
                if (idd != null)
                {
                    long uid = Convert.ToInt64(idd);

                    fmAlarmFeature ff = new fmAlarmFeature();
                    ff.Uid = uid;

                    // loadFeature reports success by returning null and reuses the already-open
                    // connection.
                    if (ff.loadFeature(ref cn) == null)
                        zone = ff;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                zone = null;
            }
            finally
            {
                cn.Close();
            }
            return zone;
        }

        /// <summary>
        /// Delegates to the user-groups collection. An exception turns the result into null rather
        /// than an empty list.
        /// </summary>
        public List<fmAlarmFeature> getAllOperatorZones()
        {
            List<fmAlarmFeature> feats = new List<fmAlarmFeature>();
            // Выбор лоступных зон для клиента
            try
            {
                fmUserGroupsGroup groups = new fmUserGroupsGroup();
                feats = groups.getAllOperatorZones();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                feats = null;
            }
            return feats;
        }




        // Получение отчета по действиям групп реагирования
        public string getCerberGroupActionsReport(List<fmObject> obj, DateTime first, DateTime second, out List<fmCerberGroupsReportInfo> data)
        {
            // Null means success. Otherwise this holds the exception message.
            string errString = null;
            // Set here so data is non-null even if an exception fires before the report call
            // assigns it.
            data = new List<fmCerberGroupsReportInfo>();

            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());
            string objs = "";
            for (int i = 0; i < obj.Count; i++)
            {
                objs += obj[i].Name + " ";
            }
            // Object names go only into the log text, which is written once at the start and again
            // with the elapsed time.
            string comm = string.Format("Получение отчета по действиям групп реагирования. Since {1} to {2}. Objects: {0}", objs, first, second);
            addToLogAction(string.Format("Начало выполнения: {0}.", comm));
            DateTime start = DateTime.Now;
            try
            {
                // Подключение к бд
                cn.Open();

                fmReportsClass rep = new fmReportsClass();

                fmUserGroupsGroup groups = new fmUserGroupsGroup();
                // All user groups are loaded so the report can resolve groups beyond the current
                // user's. Both group collections, the current user and the open connection are
                // handed to fmReportsClass.
                groups.loadAllGroups();

                rep.getCerberGroupActionsReport(obj, first, second, ref cn, out data, AllGroups, groups, CurrentUser);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                errString = ex.Message;
            }
            finally
            {
                cn.Close();
                cn = null;
            }
            DateTime end = DateTime.Now;
            // Logged whether or not the report succeeded, so the elapsed time also covers failed
            // attempts.
            addToLogAction(string.Format("{0}. Time: {1}", comm, end - start));
            return errString;
        }

        // Получение всех культур из БД
        public List<fmAgroCulture> getAllCultures()
        {
            // Every culture row is loaded individually on the shared connection. Only those whose
            // load returns null (success) are kept, and an exception returns whatever was loaded
            // before it.
            List<fmAgroCulture> cultures = new List<fmAgroCulture>();
            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                cn.Open();
                MySqlDataAdapter da = new MySqlDataAdapter("select uid from fm_agro_culture", cn);
                System.Data.DataTable dt = new System.Data.DataTable();
                da.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmAgroCulture c = new fmAgroCulture();
                    c.uid = Convert.ToInt64(dt.Rows[i]["uid"]);
                    if (c.load(ref cn) == null)
                        cultures.Add(c);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                cn.Close();
                cn = null;
            }
            return cultures;
        }

        // Сохранение культуры
        public string saveCulture(ref fmAgroCulture cult)
        {
            // Passes straight through. The returned string is whatever the culture's own save
            // reports.
            return cult.save();
        }

        // Обновление культуры
        public string updateCulture(fmAgroCulture cult)
        {
            return cult.update();
        }

        // Удаление культуры
        public string deleteCulture(fmAgroCulture cult)
        {
            return cult.delete();
        }

        // Сохранение новой группы агрозон
        public string saveAgroGroup(ref fmAgroZoneGroupClass group)
        {
            
            // Проверка прав на создание группы агрозон
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanCreate)
            {
                // Agro-zone groups are guarded by the AlarmsObject create permission. The message
                // is returned instead of saving.
                return "Отсутствуют права для создания группы агрозон";
            }
            // The group is stamped as owned by the current user's group before it is persisted.
            // getAllAgroGroups later relies on this owner for empty groups.
            group.userGroupId = CurrentUser.GroupId;
            return group.save();
        }

        // Обновление группы агрозон
        public string updateAgroGroup(fmAgroZoneGroupClass group)
        {

            // Проверка прав на редактирование группы агрозон
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для редактирования группы агрозон";
            }
            // The owner is rewritten to the current user's group on every update.
            group.userGroupId = CurrentUser.GroupId;
            return group.update();
        }

        // Удаление группы агрозон
        public string deleteAgroGroup( fmAgroZoneGroupClass group)
        {

            // Проверка прав на удаление группы агрозон
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanDelete)
            {
                return "Отсутствуют права для удаления группы агрозон";
            }
            // Unlike save and update, delete does not touch the owner field.
            return group.delete();
        }

        // Сохранение группы пользовательских объектов
        public string saveUserObjectGroup(ref fmUserObjectGroupClass group)
        {
            // User-object groups take the current group as owner and are saved without a
            // permission check.
            group.userGroupUid = CurrentUser.GroupId;
            return group.save();

        }


        // Обновление группы пользовательских объектов
        public string updateUserObjectGroup(fmUserObjectGroupClass group)
        {
            group.userGroupUid = CurrentUser.GroupId;
            return group.update();

        }


        // Удаление группы пользовательских объектов
        public string deleteUserObjectGroup(fmUserObjectGroupClass group, bool deleteAll)
        {
            // The delete is logged only when it returns null, that is, on success. The log write
            // goes through the shared Connection field rather than a local connection.
            string err = group.delete(deleteAll);
            if (err == null)
                ActionLog.addToLog(group.Uid, fmUserActionObjectTypeEnum.OT_UserObject, fmUserActionTypeEnum.UA_Delete, "Удаление группы пользовательских объектов " + group.Name, ref Connection);
            return err;
        }

        // Загрузка всех групп агрозон, разрешенных клиенту
        public List<fmAgroZoneGroupClass> getAllAgroGroups()
        {
            List<fmAgroZoneGroupClass> groups = new List<fmAgroZoneGroupClass>();
            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());
            DateTime dd = DateTime.Now;
            // Holds the text of the most recent query, so the catch block can log which query was
            // running when it failed.
            string q = "";
            try
            {

                // Выборка всех агрозон
                cn.Open();

                MySqlDataAdapter da = new MySqlDataAdapter("select uid from fm_agrozonegroup", cn);
                q = da.SelectCommand.CommandText;
                System.Data.DataTable dt = new System.Data.DataTable();
                da.Fill(dt);
                

                List<long> usersToView = new List<long>();
                MySqlDataAdapter companyUsersAdapter = new MySqlDataAdapter(
                    "select uid from fm_usergroup where company=@COMPANY", cn);
                // Collects the uids of every user group in the same company as the current user. A
                // null company name becomes an empty string for the parameter.
                companyUsersAdapter.SelectCommand.Parameters.AddWithValue("@COMPANY", CurrentUser.ParentGroup.companyName ?? string.Empty);

                System.Data.DataTable companyUsersTable = new System.Data.DataTable();
                q = companyUsersAdapter.SelectCommand.CommandText;
                companyUsersAdapter.Fill(companyUsersTable);

                for (int i = 0; i < companyUsersTable.Rows.Count; i++)
                {
                    usersToView.Add(Convert.ToInt64(companyUsersTable.Rows[i]["uid"]));
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmAgroZoneGroupClass group = new fmAgroZoneGroupClass();
                    group.Uid = Convert.ToInt64(dt.Rows[i]["uid"]);
                    // Each group is loaded with the company's user-group uids, which the group's
                    // load uses when filling its zones. A non-null return means the load failed
                    // and the group is skipped.
                    if (group.load(true, usersToView) == null)
                    {
                        // Groups that ended up with zones are listed. An empty group is listed
                        // only if the current user's group owns it, so one owner's empty groups
                        // stay hidden from the rest of the company.
                        if (group.Zones.Count > 0)
                            groups.Add(group);
                        else {
                            if (group.userGroupId == this.CurrentUser.GroupId)
                                groups.Add(group);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.AddToLog(q);
                fmServer.OnError(ex);
            }
            finally
            {
                cn.Close();
                cn = null;
            }
            return groups;
        }

        /// <summary>
        /// Loads the zones named in zonesUids, in that order. Zones that fail to load are left out,
        /// and an exception stops the loop and returns the zones loaded so far.
        /// </summary>
        public List<fmAgroZone> loadZonesToMap(List<long> zonesUids)
        {
            List<fmAgroZone> zones = new List<fmAgroZone>();

            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());
            DateTime dd = DateTime.Now;
            try
            {
                // Загрузка только тех зон, которые перечислены в zonesUids

                cn.Open();
                for (int i = 0; i < zonesUids.Count; i++)
                {
                    fmAgroZone zone = new fmAgroZone();
                    zone.Uid = zonesUids[i];
                    if (zone.load(ref cn, false) == null)
                        zones.Add(zone);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                cn.Close();
                cn = null;
            }
            return zones;
        }

        /// <summary>
        /// Loads only each zone's point list and pairs it with the zone uid. Failed zones are
        /// omitted, so callers must match results by zoneUid and not by position.
        /// </summary>
        public List<fmAgroZonePointInfo> getZonesPoints(List<long> zonesUids)
        {
            DateTime dd = DateTime.Now;
            List<fmAgroZonePointInfo> zones = new List<fmAgroZonePointInfo>();

            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                cn.Open();
                for (int i = 0; i < zonesUids.Count; i++)
                {
                    fmAgroZone zone = new fmAgroZone();
                    zone.Uid = zonesUids[i];
                    if (zone.loadZonePoints(ref cn) == null)
                    {
                        fmAgroZonePointInfo point = new fmAgroZonePointInfo();
                        point.zonePoints = zone.Points;
                        point.zoneUid = zonesUids[i];
                        zones.Add(point);
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                cn.Close();
                cn = null;
            }
            return zones;
        }



        // Получение списка всех групп пользовательских объектов, которые были ранее созданы данным клиентов либо данным клиентом
        public List<fmUserObjectGroupClass>getAllUserObjectsGroups(bool loadUserObject)
        {
            List<fmUserObjectGroupClass> groups = new List<fmUserObjectGroupClass>();
            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());

            try
            {
                // Выборка всех групп пользовательских объектов
                cn.Open();
                // All groups are read, and visibility is decided per group after loading.
                MySqlDataAdapter da = new MySqlDataAdapter("select uid from fm_userobjectgroup", cn);
                System.Data.DataTable dt = new System.Data.DataTable();
                da.Fill(dt);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmUserObjectGroupClass group = new fmUserObjectGroupClass();
                    group.Uid = Convert.ToInt64(dt.Rows[i]["uid"]);


                    if (group.load(loadUserObject, ref cn) == null)
                    {
                        bool isVisible = false;
                        // A group shared with all is visible only when its owner group's company
                        // equals the current user's company. An owner with no row compares as an
                        // empty string.
                        if (group.visibleToAll)
                        {
                            MySqlCommand comm = new MySqlCommand("select company from fm_usergroup where uid=" + group.userGroupUid, cn);
                            object obb = comm.ExecuteScalar();
                            string s = "";
                            if (obb != null)
                                s = obb.ToString();
                            if (CurrentUser.ParentGroup.companyName == s)
                                isVisible = true;
                        }
                       
                        // A private group is visible only to the group that owns it.
                        if (!group.visibleToAll && group.userGroupUid == CurrentUser.GroupId)
                            isVisible = true;
                        // Groups with owner 0 are visible to everyone.
                        if (group.userGroupUid == 0)
                            isVisible = true;
                        
                        if (isVisible)
                            groups.Add(group);
                    }
                }
                // When user objects are requested, the group with uid 0 is loaded as well and
                // appended after the filtered groups.
                if (loadUserObject)
                {
                    // Добавление в качестве первой группы - группы по умолчанию
                    fmUserObjectGroupClass gr = new fmUserObjectGroupClass();
                    gr.Uid = 0;
                    if (gr.load(loadUserObject, ref cn) == null)
                        groups.Add(gr);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                cn.Close();
                cn = null;
            }
            return groups;
        }
        
        // Сохранение новой агрозоны
        public string saveAgroZone(ref fmAgroZone zone)
        {

            // Проверка прав на создание агрозоны
            
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanCreate)
            {
                // Agro-zones use the same AlarmsObject permissions as agro-zone groups.
                return "Отсутствуют права для создания агрозоны";
            }

            return zone.save();
        }

        // Обновление агрозоны
        public string updateAgroZone(fmAgroZone zone)
        {

            // Проверка прав на обновление агрозоны
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для редактирования агрозоны";
            }

            return zone.update();
        }

        // Удаление агрозоны
        public string deleteAgroZone(fmAgroZone zone)
        {
            // Проверка прав на удаление агрозоны
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanDelete)
            {
                return "Отсутствуют права для удаления агрозоны";
            }
            return zone.delete();
        }

        /// <summary>
        /// Получение пользовательского объекта по его адресу
        /// </summary>
        public UserObjectClass getUserObject(string address, string nominatim_address, out bool okParse, long taskUid, int pointNum, int radius)
        {
            // Same lookup, but a missing object is created.
            return getUserObject(address, nominatim_address, out okParse, taskUid, pointNum, radius, true);
        }

        /// <summary>
        /// Finds a user object by its addr1c address and fills in coordinates by geocoding when
        /// they are zero. If none is found and needCreateNew is true, it creates and saves a new
        /// point object. okParse is true only when the returned object ends up with a non-zero
        /// latitude.
        /// </summary>
        public UserObjectClass getUserObject(string address, string nominatim_address, out bool okParse, long taskUid, int pointNum, int radius, bool needCreateNew)
        {
            okParse = false;
            UserObjectClass user = new UserObjectClass();
            onAction("Получение пользовательского объекта по адресу");
            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                cn.Open();
                object idd = null;
                using (MySqlCommand comm = new MySqlCommand(
                    "select uid from fm_userobjects where addr1c=@ADDR", cn))
                {
                    comm.Parameters.AddWithValue("@ADDR", address ?? string.Empty);
                    idd = comm.ExecuteScalar();
                }
                bool  createNew = false;
                if (idd != null)
                {

                    // Существует ранее созданный пользовательский объект

                    user.Uid = Convert.ToInt64(idd);
                    // load returns null on success. If it fails, user is cleared and the method
                    // falls through to the creation branch.
                    if (user.load(ref cn) == null)
                    {
                        // В случае если координаты объекта "0", то необходимо осуществить поиск 
                        // и возвращение пользователю соответствующих коорднат


                        // Проверка получения правильных координат точки
                        if (user.Points[0].Lat != 0)
                        { okParse = true; }
                        else
                        {
                            double lat=0, lon=0;


                            // Поиск координат для объекта
                            fmServer.getCoordByAddressStatic(address, nominatim_address, out lat, out lon);
                            if (lat != 0)
                            {
                                user.Points[0].Lat = lat;
                                user.Points[0].Lon = lon;
                                user.updateCoords(ref cn);
                                okParse = true;
                            }
                        }
                        try
                        {
                            // Resolves the group name for display. Any failure here is ignored and
                            // leaves groupName unchanged.
                            if (user.userObjectGroupId > 0)
                            {
                                using (MySqlCommand comm = new MySqlCommand(string.Format("select name from fm_userobjectgroup where uid={0}", user.userObjectGroupId), cn))
                                {
                                    object idd1 = comm.ExecuteScalar();
                                    if (idd1 != null) user.groupName = idd1.ToString();
                                }
                            }
                        }
                        catch
                        {
                        }
                        // An existing object returns here, so the creation branch below runs only
                        // when no usable object was found.
                        return user;
                    }
                    else
                    {
                        user = null;
                    }
                }
                else
                {
                    user = null;
                    okParse = false;

                    
                }
                
                // createNew stays false, so creation depends on needCreateNew alone. When that is
                // false and nothing was found, null is returned.
                if (!createNew && needCreateNew)
                {
                    // Создаем новый пользовательский объект

                    user = new UserObjectClass();

                    // The default name records the point number and the task uid, because the
                    // object is created on behalf of a delivery task point.
                    user.Name = string.Format("Точка {0} задания {1}", pointNum, taskUid);

                    user.Points = new List<UserObjectPointClass>();

                    double lat = 0, lon = 0;

                    // Поиск координат
                    fmServer.getCoordByAddressStatic(address, nominatim_address, out lat, out lon);

                    // The single point may be 0,0 if geocoding found nothing. The object is still
                    // saved and okParse stays false.
                    user.Points.Add(new UserObjectPointClass(lat, lon, 0));

                    user.Radius = radius;

                    user.ShowOnMap = true;

                    user.iconNum = 0;

                    user.Type = UserObjectType.UO_Point;

                    user.VisibleToAll = true;

                    user.Addr1C = address;

                    user.GroupId = CurrentUser.GroupId;
                    // The icon is read from a.ico in the application's startup directory. If the
                    // constructor throws, the catch returns the object built so far with okParse
                    // false.
                    user.Icon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\" + "a.ico");

                    // Сохраняем новый объект
                    user.save(ref cn);
                    // Creation is logged through the shared Connection, using the uid the object
                    // holds after save.
                    ActionLog.addToLog(user.Uid, fmUserActionObjectTypeEnum.OT_UserObject, fmUserActionTypeEnum.UA_Create, "Создание пользовательского объекта", ref Connection);

                    if (lat != 0)
                        okParse = true;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                cn.Close();
                cn = null;
            }
            return user;
        }
        /// <summary>
        /// Метод поиска и получения задания на доставку по ее Uid-у
        /// </summary>
        public fmTaskWay getTaskWay(long taskUid2B)
        {
            // Stays null when no fm_taskway row has this taskuid, when load fails, or on error. If
            // several rows match, ExecuteScalar uses the first.
            fmTaskWay taskWay = null;
            onAction("Получение задания");
            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                cn.Open();
                object idd = null;

                using (MySqlCommand comm = new MySqlCommand(string.Format("select uid from fm_taskway where taskuid={0}", taskUid2B), cn))
                {
                    idd = comm.ExecuteScalar();
                }

                if (idd != null)
                {
                    fmTaskWay task = new fmTaskWay();
                    task.uid = Convert.ToInt64(idd);
                    // The true flag is passed to load along with the open connection. A null
                    // return means success.
                    if (task.load(ref cn, true) == null)
                        taskWay = task;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                cn.Close();
                cn = null;
            }
            return taskWay;
        }
        /// <summary>
        /// Метод поиска объекта по IMEI-у
        /// </summary>
        public fmObject getObjectByIMEI(string IMEI)
        {
            fmObject obbj = null;
            onAction("Получение объекта по его IMEI");
            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                cn.Open();
                object idd = null;
                using (MySqlCommand comm = new MySqlCommand(
                    "select uid from fm_object where imei=@IMEI", cn))
                {
                    // The IMEI is bound as a parameter, and a null IMEI is sent as an empty
                    // string, which matches no object.
                    comm.Parameters.AddWithValue("@IMEI", IMEI ?? string.Empty);
                    idd = comm.ExecuteScalar();
                }

                bool createNew = false;
                if (idd != null)
                {
                    fmObject obj = new fmObject();
                    obj.Uid = Convert.ToInt64(idd);
                    // loadObject signals success with true, unlike the loaders above that return
                    // null on success.
                    if (obj.loadObject(ref cn))
                        obbj = obj;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                cn.Close();
                cn = null;
            }
            return obbj;
        }

        /// <summary>
        /// Метод получения последнего пакета для объекта
        /// </summary>
        public lastPacketInfo getLastPacket(string IMEI, out fmObject obj)
        {
            lastPacketInfo packet = null;
            obj = null;
            onAction("Получение последнего пакета объекта");
            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());

            LanviNo.LanviNo Scrutiny = new LanviNo.LanviNo();
            string q = "";
            try
            {
                cn.Open();
                // Reads the single newest row of the object's own track table, ordered by event
                // time.
                MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select * from {0} order by eventtime desc limit 1", quoteTrackTableName(IMEI)), cn);
                q = da.SelectCommand.CommandText;
                System.Data.DataTable dt = new System.Data.DataTable();
                da.Fill(dt);

                if (dt.Rows.Count>0)
                {
                    LanviNo.Terminal_Paket pack = new LanviNo.Terminal_Paket();

                    // The raw packet is stored in the paket column and decoded by LanviNo. A row
                    // that fails to decode yields a null result.
                    if (Scrutiny.Razbor((byte[])dt.Rows[0]["paket"], out pack))
		            {
                        lastPacketInfo pp = new lastPacketInfo();
                        pp.packet = pack;
                        // The row uid is returned so the caller can pass it to the other overload
                        // to fetch only newer packets.
                        pp.packetUid = Convert.ToInt64(dt.Rows[0]["uid"]);

                        packet = pp;
                    }  
                }
            }
            catch (Exception ex)
            {
                fmServer.AddToLog(q);
                fmServer.OnError(ex);
            }
            // A separate try, so a failed track-table read still lets the object lookup run on the
            // same connection. If the connection never opened, this part fails too and is
            // reported.
            try
            {

                // Поиск информации по объекту
               
                MySqlCommand comm = new MySqlCommand(
                    "select uid from fm_object where imei=@IMEI", cn);
                comm.Parameters.AddWithValue("@IMEI", IMEI ?? string.Empty);

                 object idd = comm.ExecuteScalar();


                if (idd != null)
                {
                    fmObject loadedObject = new fmObject();
                    loadedObject.Uid = Convert.ToInt64(idd);
                    if (loadedObject.loadObject(ref cn))
                        obj = loadedObject;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally			
            {
                // This finally closes the connection for both try blocks.
                cn.Close();
                cn = null;
            }
            return packet;
        }

        // Получение всех пакетов, поступивших после пакета, указанного в аргументе
        public List<lastPacketInfo> getLastPacket(string IMEI, long packetUid, out fmObject obj)
        {
            List<lastPacketInfo> packets = new List<lastPacketInfo>();
            obj = null;
            onAction("Получение последних пакетов объекта"); 
            
            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());

            LanviNo.LanviNo Scrutiny = new LanviNo.LanviNo();
            try
            {
                cn.Open();
                // Returns at most 100 rows with uid greater than packetUid, oldest first. Example:
                // with packetUid 500 and rows 501 to 650 present, this call returns 501 to 600,
                // and a call with 600 fetches the rest.
                MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select * from {0} where uid>{1} order by uid asc limit 100", quoteTrackTableName(IMEI), packetUid), cn);
                System.Data.DataTable dt = new System.Data.DataTable();
                da.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LanviNo.Terminal_Paket pack = new LanviNo.Terminal_Paket();

                    // Rows that fail to decode are skipped, so the list can be shorter than the
                    // rows read.
                    if (Scrutiny.Razbor((byte[])dt.Rows[i]["paket"], out pack))
                    {
                        lastPacketInfo pp = new lastPacketInfo();
                        pp.packet = pack;
                        pp.packetUid = Convert.ToInt64(dt.Rows[i]["uid"]);

                        packets.Add(pp);
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            // As in the other overload, the object lookup runs even if reading packets failed.
            try
            {

                // Поиск информации по объекту

                MySqlCommand comm = new MySqlCommand(
                    "select uid from fm_object where imei=@IMEI", cn);
                comm.Parameters.AddWithValue("@IMEI", IMEI ?? string.Empty);

                object idd = comm.ExecuteScalar();


                if (idd != null)
                {
                    fmObject loadedObject = new fmObject();
                    loadedObject.Uid = Convert.ToInt64(idd);
                    if (loadedObject.loadObject(ref cn))
                        obj = loadedObject;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                cn.Close();
                cn = null;
            }
            return packets;
        }

        // Имя таблицы пакетов объекта в виде экранированного идентификатора MySQL
        private static string quoteTrackTableName(string IMEI)
        {
            // Each object has its own track table named fm_t plus its IMEI. Backticks inside the
            // IMEI are doubled, the MySQL escape for a quoted identifier, so the string stays one
            // table name. For example, IMEI 123 gives `fm_t123`.
            return "`fm_t" + (IMEI ?? string.Empty).Replace("`", "``") + "`";
        }

        /// <summary>
        /// Метод для получения пробега в задании и пробега в движении
        /// </summary>
        public bool getTaskWayDistAndRun(long taskUid2B, out double dist, out TimeSpan runTime)
        {
            // True only when the task was found, loaded, and its distance and run time computed.
            // Otherwise dist and runTime stay at zero.
            bool val = false;
            dist = 0;
            runTime = new TimeSpan();
            onAction("Получение задания"); 
            MySqlConnection cn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // Получение пробега в задании
                cn.Open();
                MySqlCommand comm = new MySqlCommand(string.Format("select uid from fm_taskway where taskuid={0}", taskUid2B), cn);
                object idd = comm.ExecuteScalar();

                if (idd != null)
                {
                    fmTaskWay taskWay = new fmTaskWay();
                    taskWay.uid = Convert.ToInt64(idd);
                    // This load takes no connection argument, unlike getTaskWay, while the packet
                    // query below reuses cn.
                    if (taskWay.load() == null)
                    {
                        fmReportsClass rep = new fmReportsClass();
                        // GPS packets of the task's object between its start and stop times feed
                        // both calculations.
                        List<Terminal_Paket> Packets = rep.getGPSPackets(taskWay.taskObject, taskWay.startTime, taskWay.stopTime, ref cn);
                        DateTime stt = DateTime.MinValue;
                        DateTime ss = DateTime.MinValue;
                        List<Terminal_Paket> paks = new List<Terminal_Paket>();
                        paks = Packets;
                        DateTime f1, f2;
                        // The two out times from getDistance are not used here. Only the distance
                        // is kept.
                        dist = rep.getDistance(paks, out f1, out f2, taskWay.taskObject, true);
                        runTime = rep.getRunTime(paks, taskWay.taskObject);

                        val = true;
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                cn.Close();
                cn = null;
            }
            return val;
        }
    }
}
