/*
 * Builds fleet reports and edits drivers and route tasks for the client. Report methods clear
 * CanDisconnect, raise onAction, log a start line, and open their own MySQL connection from
 * fmServer.getConnectionString. They hand the work to report, filter and alarm classes, close the
 * connection in finally, log the elapsed time and return an error string that is null on success.
 * Caught exceptions go to fmServer.OnError. Driver and task edits check the current user's group
 * and write to ActionLog over the shared client Connection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Collections;
namespace FM_Library
{
    public partial class fmClient // Клиент FleetMaster
    {
        #region Отчет по действиям
        /// <summary>
        /// Builds, for each object, a timeline in the requested time zone that alternates movement
        /// and parking over [first, second]. One fmActionReportInfoClass per object is added to
        /// report in input order. Returns null on success or the exception message, in which case
        /// report holds only the objects finished before the failure.
        /// </summary>
        public string getActionReport(List<fmObject> objects, DateTime first, DateTime second, out List<fmActionReportInfoClass> report, double timeZone)
        {
            DateTime before = DateTime.Now;
            int count = 0;
            // Stays false for the whole build; every exception is caught, so control always
            // reaches the line that sets it back to true.
            this.CanDisconnect = false;
            this.onAction("Получение отчета по действиям");
            // Object names, each followed by ", ", used only in the log text.
            string ob_ids = "";
            for (int i = 0; i < objects.Count; i++)
            {
                ob_ids += objects[i].Name + ", ";
            }
            string text = string.Format("Получение отчета по действиям. Since {1} to {2}. Objects: {0}", ob_ids, first, second);
            this.addToLogAction(string.Format("Начало выполнения: {0}.", text));
            DateTime dtBefore = DateTime.Now;
            string message = null;
            report = new List<fmActionReportInfoClass>();
            fmReportsClass rep = new fmReportsClass();
            FM_Address addrClass = new FM_Address();
            // (first.ToLocalTime() - first) is the machine's local UTC offset when first is UTC or
            // unspecified, and zero when first is already local. For example, a machine at UTC+3
            // with timeZone 5 gives offset 5 - 3 = 2.
            double offset = (first.ToLocalTime() - first).TotalHours;
            // first.ToLocalTime().AddHours(offset) is therefore the window start in the target
            // zone. AddHours(-offset).ToUniversalTime() reverses that when times are sent back to
            // the GPS and alarm queries.
            offset = timeZone - offset;
            // One connection serves every object and is passed by ref to each query and address
            // lookup.
            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                for (int i = 0; i < objects.Count; i++)
                {
                    fmActionReportInfoClass oneObjectReport = new fmActionReportInfoClass();
                    
                    // Parking report for one object, one element per day; each element carries a
                    // Parkings.Parking list that the two passes below rewrite in place.
                    List<fmParkingDayReportClass> parkings = rep.getObjectParkingReport(objects[i], ref conn, first, second, timeZone, true, ref addrClass, this.CurrentUser.GroupId);
                    // First pass drops stops shorter than 5 minutes. A stop from 14:00 to 14:04 is
                    // removed, while one from 14:00 to 14:05 is kept because 5 is not below 5.
                    // Math.Abs measures reversed intervals by their length.
                    for (int j = 0; j < parkings.Count; j++)
                    {
                        List<fmParkingInfoClass> parks = new List<fmParkingInfoClass>();
                        for (int k = 0; k < parkings[j].Parkings.Parking.Count; k++)
                        {
                            if (Math.Abs((parkings[j].Parkings.Parking[k].StopTime - parkings[j].Parkings.Parking[k].StartTime).TotalMinutes) < 5) continue;
                            parks.Add(parkings[j].Parkings.Parking[k]);
                        }
                        // The filtered list replaces the original, so the second pass only sees
                        // the kept parkings.
                        parkings[j].Parkings.Parking = parks;
                    }
                    oneObjectReport.ObjUID = objects[i].Uid;
                    // Second pass turns each day's parkings into actions: an optional leading
                    // movement, then for every parking a movement from the previous stop (except
                    // the first), the parking itself, and an optional trailing movement after the
                    // last one.
                    for (int j = 0; j < parkings.Count; j++)
                    {
                        // distance and prevtime restart for every day entry and carry the previous
                        // parking's Distance and StopTime to the next iteration.
                        double distance = 0;
                        DateTime prevtime = DateTime.MinValue;
                        for (int k = 0; k < parkings[j].Parkings.Parking.Count; k++)
                        {
                            // Parkings that start before the window or end after it are clipped to
                            // the window edges in the target zone, so the gap tests below compare
                            // like with like.
                            if(parkings[j].Parkings.Parking[k].StartTime < first.ToLocalTime().AddHours(offset))
                                parkings[j].Parkings.Parking[k].StartTime = first.ToLocalTime().AddHours(offset);
                            if (parkings[j].Parkings.Parking[k].StopTime > second.ToLocalTime().AddHours(offset))
                                parkings[j].Parkings.Parking[k].StopTime = second.ToLocalTime().AddHours(offset);
                            // The leading movement is added only when the first parking begins
                            // after the window start. If the object is already parked at the
                            // start, no movement precedes it.
                            if (k == 0)
                            {
                                if (parkings[j].Parkings.Parking[k].StartTime > first.ToLocalTime().AddHours(offset))
                                {
                                    fmActionInfo start = new fmActionInfo();
                                    start.isParking = false;
                                    start.start = first.ToLocalTime().AddHours(offset);
                                    start.stop = parkings[j].Parkings.Parking[k].StartTime;
                                    // This difference is replaced by the GPS-based distance two
                                    // lines further on.
                                    start.dist = parkings[j].Parkings.Parking[k].Distance - distance;
                                    // The range start is passed as first unchanged. The end is
                                    // converted back from the target zone to UTC.
                                    start.actionPoints = this.getActionPoints(objects[i], first, start.stop.AddHours(-1 * offset).ToUniversalTime(), ref conn);
                                    List<LanviNo.Terminal_Paket> paket = rep.getGPSPackets(objects[i], first, start.stop.AddHours(-1 * offset).ToUniversalTime(), ref conn);
                                    DateTime timer, speedTimer;
                                    start.dist =  rep.getDistance(paket, out timer, out speedTimer, objects[i], true);
                                    oneObjectReport.actions.Add(start);
                                }
                            }
                            else
                            {
                                // The movement between two parkings runs from the previous
                                // parking's stop to this one's start. Its distance also comes from
                                // the GPS packets of that span.
                                fmActionInfo move = new fmActionInfo();
                                move.isParking = false;
                                move.start = prevtime;
                                move.stop = parkings[j].Parkings.Parking[k].StartTime;
                                move.dist = parkings[j].Parkings.Parking[k].Distance - distance;
                                move.actionPoints = this.getActionPoints(objects[i], move.start.AddHours(-1 * offset).ToUniversalTime(), move.stop.AddHours(-1 * offset).ToUniversalTime(), ref conn);
                                List<LanviNo.Terminal_Paket> paket = rep.getGPSPackets(objects[i], move.start.AddHours(-1 * offset).ToUniversalTime(), move.stop.AddHours(-1 * offset).ToUniversalTime(), ref conn);
                                DateTime timer, speedTimer;
                                move.dist = rep.getDistance(paket, out timer, out speedTimer, objects[i], true);
                                oneObjectReport.actions.Add(move);
                            }

                            // The parking action copies the clipped times, the address and the
                            // coordinates from the parking record. Action points are left unset
                            // for parkings.
                            fmActionInfo parking = new fmActionInfo();
                            parking.isParking = true;
                            parking.start = parkings[j].Parkings.Parking[k].StartTime;
                            parking.stop = parkings[j].Parkings.Parking[k].StopTime;
                            parking.dist = parkings[j].Parkings.Parking[k].Distance;
                            parking.Address = parkings[j].Parkings.Parking[k].Address;
                            parking.lat = parkings[j].Parkings.Parking[k].lat;
                            parking.lon = parkings[j].Parkings.Parking[k].lon;
                            oneObjectReport.actions.Add(parking);
                            // After the last parking of a day, a trailing movement up to the
                            // window end is added when the parking stops before it. The query end
                            // is second as given.
                            if (k == parkings[j].Parkings.Parking.Count - 1)
                            {
                                if (parkings[j].Parkings.Parking[k].StopTime < second.ToLocalTime().AddHours(offset))
                                {
                                    fmActionInfo stop = new fmActionInfo();
                                    stop.isParking = false;
                                    stop.start = parkings[j].Parkings.Parking[k].StopTime;
                                    stop.stop = second.ToLocalTime().AddHours(offset);
                                    stop.dist = parkings[j].Parkings.Parking[k].Distance - distance;
                                    stop.actionPoints = this.getActionPoints(objects[i], stop.start.AddHours(-1 * offset).ToUniversalTime(), second, ref conn);
                                    List<LanviNo.Terminal_Paket> paket = rep.getGPSPackets(objects[i], stop.start.AddHours(-1 * offset).ToUniversalTime(), second, ref conn);
                                    DateTime timer, speedTimer;
                                    stop.dist = rep.getDistance(paket, out timer, out speedTimer, objects[i], true);
                                    oneObjectReport.actions.Add(stop);
                                }
                            }

                            // Remember this parking's cumulative distance and stop time for the
                            // movement built on the next iteration.
                            distance = parkings[j].Parkings.Parking[k].Distance;
                            prevtime = parkings[j].Parkings.Parking[k].StopTime;
                        }
                    }

                    report.Add(oneObjectReport);
                }
            }
            catch (Exception ex)
            {
                // One failure ends the whole report. Later objects are not processed.
                fmServer.OnError(ex);
                message = ex.Message;
            }
            finally
            {

                // Runs on both paths, so the shared connection is closed even after a failure.
                conn.Close();
                conn = null;
            }
            DateTime dtAfter = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", text, dtAfter - dtBefore));
            this.CanDisconnect = true;
            return message;
        }

        /// <summary>
        /// Lists the alarm-feature points of obj between first and second (passed on as given) as
        /// instant actions with an address each. conn is used only for the local address lookup.
        /// The three trailing arguments to getPointsForAlarmFeature are passed through unchanged.
        /// </summary>
        private List<fmActionPointInfo> getActionPoints(fmObject obj, DateTime first, DateTime second, ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            DateTime now = DateTime.Now;
            List<fmActionPointInfo> actionPoints = new List<fmActionPointInfo>();
            List<fmAlarmFeaturePoint> points = getPointsForAlarmFeature(obj.IMEI, first, second, 10d, 5d, true);
            FM_Address addrClass = new FM_Address();
            for (int i = 0; i < points.Count; i++)
            {
                string address = "";
                fmActionPointInfo pt = new fmActionPointInfo();
                // The address comes either from the Ingit service through fmServer or from the
                // local FM_Address data, as fmServer.getUseIngit selects. A failed Ingit lookup
                // stores the literal "%ingit".
                if (fmServer.getUseIngit())
                {
                    string res = "";
                    if (fmServer.getIngitAddress(points[i].Lat, points[i].Lon, out res))
                        address = res;
                    else
                        address = "%ingit";
                }else{
                    FM_Address_info addr = addrClass.GetAddress(ref conn, points[i].Lon, points[i].Lat, this.CurrentUser.GroupId, false, 0, this.CurrentUser.GroupId);
                    if (addr.StreetIDs.Count > 0)
                    {
                        // The loop breaks right after the first non-empty street name is added, so
                        // list holds at most one name.
                        List<string> list = new List<string>();
                        for (int j = 0; j < addr.StreetIDs.Count; j++)
                        {
                            if (addr.StreetIDs[j].name != "")
                                if (!list.Contains(addr.StreetIDs[j].name.Trim()))
                                {
                                    list.Add(addr.StreetIDs[j].name.Trim());
                                    break;
                                }
                        }
                        // Joining with a leading ", " and then cutting two characters turns ",
                        // Lenina" into "Lenina". A one-character name gives length 3, which is not
                        // above 3, so the prefix stays.
                        foreach (string tmp in list)
                            address = address + ", " + tmp;
                        if (address.Length > 3) address = address.Substring(2);
                    }
                    else if (addr.Street != "") address = addr.Street;
                    // Oblast is built as city, then region, joined with ", " when both are
                    // present.
                    if (addr.Gorod != "") pt.Oblast = addr.Gorod;
                    if (addr.Oblast != "") if (pt.Oblast.Length == 0) pt.Oblast = addr.Oblast; else pt.Oblast = pt.Oblast + ", " + addr.Oblast;
                    // Without any street name, the point's address falls back to the city and
                    // region text.
                    if (string.IsNullOrEmpty(address)) address = pt.Oblast;
                }
                pt.Address = address;
                // Start and stop are both the point's own time, so each action point is an
                // instant, not an interval.
                pt.start = points[i].pointTime;
                pt.stop = points[i].pointTime;
                pt.lat = points[i].Lat;
                pt.lon = points[i].Lon;
                actionPoints.Add(pt);
            }
            return actionPoints;
        }
        #endregion

        #region Характеристики событий

        /// <summary>
        /// Loads the alarm by id on its own connection, finds its object in AllGroups by
        /// alarm.ObjectId, and returns the track from the (obj, alarm) overload. A load failure
        /// returns a fixed error text. A caught exception is logged, and message is then returned
        /// null.
        /// </summary>
        public string getAlarmsPoint(Int64 alarmId, out List<fmTrackPoint> points) // Возвращает информацию о событии по его идентификатору
        {
            this.onAction("Получение точек для события");

            fmAlarms alarm = new fmAlarms();
            alarm.Uid = alarmId;

            string message = null;
            points = new List<fmTrackPoint>();

            this.addToLogAction(string.Format("Получение точек для события"));
            
            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                if (!alarm.loadAlarm(ref conn, this.AllGroups))
                    return "Ошибка загрузки события";  
                fmObject obj = this.AllGroups.getObject(alarm.ObjectId);
                message = this.getAlarmsPoint(obj, alarm, out points);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return message;
        }

        /// <summary>
        /// Same as the id-only overload, but also hands back the loaded alarm and calls
        /// checkConnect before opening the local connection.
        /// </summary>
        public string getAlarmsPoint(Int64 alarmId, out List<fmTrackPoint> points, out fmAlarms alarm) // Возвращает информацию о событии и событие по его идентификатору
        {
            this.onAction("Получение точек для события");
            this.addToLogAction(string.Format("Получение точек для события"));
            
            alarm = new fmAlarms();
            alarm.Uid = alarmId;
            
            string message = null;
            points = new List<fmTrackPoint>();

            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            try
            {
                checkConnect();
                conn.Open();
                if (!alarm.loadAlarm(ref conn, this.AllGroups))
                    return "Ошибка загрузки события";
                
                fmObject obj = this.AllGroups.getObject(alarm.ObjectId);
                message = this.getAlarmsPoint(obj, alarm, out points);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }            
            finally
            {
                conn.Close();
            }
            return message;
        }

        /// <summary>
        /// Takes the object from the caller instead of looking it up by alarm.ObjectId. It writes
        /// the alarm uid and object name to the server log before loading. A load failure is
        /// returned as message rather than by an early return.
        /// </summary>
        public string getAlarmsPoint(fmObject obj, Int64 alarmUid, out List<fmTrackPoint> points)
        {
            this.onAction("Получение точек для события");
            this.addToLogAction(string.Format("Получение точек для события"));
            this.checkConnect();
            
            string message = null;
            points = new List<fmTrackPoint>();

            fmAlarms alarm = new fmAlarms();
            alarm.Uid = alarmUid;

            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());

            try
            {
                conn.Open();
                fmServer.AddToLog(string.Format("alarmuid: {0} obj: {1}", alarmUid, obj.Name));
                if (alarm.loadAlarm(ref conn, this.AllGroups))
                {                    
                    message = this.getAlarmsPoint(obj, alarm, out points);
                }
                else
                {
                    message = "Ошибка загрузки события";
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                conn.Close();
            }
            return message;
        }

        /// <summary>
        /// Fetches the object's track points from the alarm start ATime to its end ZTime. It opens
        /// no connection and always returns null.
        /// </summary>
        public string getAlarmsPoint(fmObject obj, fmAlarms alarm, out List<fmTrackPoint> points)
        {
            this.CanDisconnect = false;
            this.onAction("Получение точек для события");
            this.addToLogAction(string.Format("Получение точек для события"));

            string message = null;
            // A ZTime whose year is before 2010, such as DateTime.MinValue, is replaced by the
            // current UTC time, so the track runs up to now.
            DateTime zTime = DateTime.Now.ToUniversalTime();
            if(!(alarm.ZTime.Year < 2010))
                zTime = alarm.ZTime;
            points = getObjectInfo(obj.IMEI, alarm.ATime, zTime, true);
            this.CanDisconnect = true;
            return message;
        }

        /// <summary>
        /// Produces the constructor report table by handing the filter, zone, track, checkpoint and
        /// multiple-zone features, and the caller's period, range_max and epsilon, to
        /// filter.getFilterTable. Returns null or the exception message. The table stays empty on
        /// failure.
        /// </summary>
        public string getFilterData(fmAlarmFilterClass filter, double timeZone, int period, int range_max, int epsilon, out DataTable data)
        {
            this.CanDisconnect = false;
            string message = null;
            data = new DataTable();
            this.onAction("Получение отчета");

            string tmp = "";
            // Object names for the log line, taken before the list may be filled below.
            for (int i = 0; i < filter.Objects.Count; i++) tmp += filter.Objects[i].Name + ", ";
            string text = string.Format("Получение отчета по конструктору. Since {0} to {1}. Objects: {2}", filter.SinceTime, filter.ToTime, tmp);
            
            this.addToLogAction(string.Format("Начало выполнения: {0}.", text));
            DateTime dtBefore = DateTime.Now;
            fmReportsClass report = new fmReportsClass();
            try
            {
                // An empty object list means every object of every group. The caller's filter is
                // changed in place, so reusing the same filter later keeps the full list.
                if (filter.Objects.Count == 0)
                {
                    for (int j = 0; j < this.AllGroups.Groups.Count; j++)
                        for (int i = 0; i < this.AllGroups.Groups[j].fmObjects.Count; i++)
                        {
                            fmFilterObjectClass obj = new fmFilterObjectClass();
                            obj.Name = this.AllGroups.Groups[j].fmObjects[i].Name;
                            obj.IMEI = this.AllGroups.Groups[j].fmObjects[i].IMEI;
                            obj.GroupName = this.AllGroups.Groups[j].Name;
                            obj.Uid = this.AllGroups.Groups[j].fmObjects[i].Uid;
                            filter.Objects.Add(obj);
                        }
                }

                // Allowed zones, forbidden zones and tracks are merged into one list in that
                // order.
                List<fmAlarmFeature> allFeatures = this.getAllAlarmFeatures(fmAlarmFeatureEnum.AF_AllowZone);
                allFeatures.AddRange(this.getAllAlarmFeatures(fmAlarmFeatureEnum.AF_ForbiddenZone));
                allFeatures.AddRange(this.getAllAlarmFeatures(fmAlarmFeatureEnum.AF_Track));
                List<fmCheckPointFeature> allCheckpoints = new List<fmCheckPointFeature>();
                allCheckpoints = this.getAllCheckPointFeatures();
                List<fmMultipleZone> multes = new List<fmMultipleZone>();
                multes = this.getAllMultFeatures();
                data = filter.getFilterTable(timeZone, this.AllGroups, period, range_max, epsilon, allFeatures, allCheckpoints, multes, this.CurrentUser.GroupId, ref report);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                message = ex.Message;
            }

            DateTime dtAfter = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", text, dtAfter - dtBefore));
            
            this.CanDisconnect = true
                ;
            report = null;
            return message;
        }

        #endregion
        #region Отчеты Соц

        /// <summary>
        /// Builds the operator-zones report into a Hashtable through fmReportsClass. With zones
        /// null, the operator zones are loaded and the caller's objects are kept. With zones given,
        /// needAll is set and obj is replaced. Returns null or the exception message.
        /// </summary>
        public string getObjectsOperatorZonesReport(ref List<fmObject> obj, DateTime first, DateTime second, out Hashtable data, List<fmAlarmFeature> zones)
        {
            bool needAll = false;
            if (zones == null)
            {
                fmUserGroupsGroup group = new fmUserGroupsGroup();
                zones = group.getAllOperatorZones();
            }else needAll = true;
            this.CanDisconnect = false;
            string message = null;
            data = new Hashtable();
            this.onAction("Получение отчета по зонам операторов");
            string ob_ids = "";
            for (int i = 0; i < obj.Count; i++) 
            { 
                ob_ids += obj[i].Name + " ";
            }
            string text = string.Format("Получение отчета по зонам операторов. Since {1} to {2}. Objects: {0}", ob_ids, first, second);
            
            this.addToLogAction(string.Format("Начало выполнения: {0}.", text));
            DateTime dtBefore = DateTime.Now;

            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
           
            try
            {
                fmReportsClass rep = new fmReportsClass();
                conn.Open();
                if (needAll)
                {
                    // Because obj is passed by ref, the caller's variable now points to this new
                    // list holding every object of every group.
                    obj = new List<fmObject>();
                    for (int k = 0; k < AllGroups.Groups.Count; k++)
                        for (int i = 0; i < AllGroups.Groups[k].fmObjects.Count; i++)
                            obj.Add(AllGroups.Groups[k].fmObjects[i]);
                }
                // needAll is passed on too, so the report class knows whether the zones came from
                // the caller.
                message = rep.getObjectsOperatorZonesReport(zones, obj, first, second, ref conn, out data, needAll);
                
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                message = ex.Message;
            }
            finally
            {
                
                conn.Close();
                conn = null;
            }

            DateTime dtAfter = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", text, dtAfter - dtBefore));

            this.CanDisconnect = true;
            return message;

        }

        #endregion

        #region Зоны и контрольные точки
        /// <summary>
        /// For each requested object, loads allowed, forbidden and multiple-zone alarms in [first,
        /// second] and turns each into an interval with a zone name and distance. Alarms without
        /// track points are omitted. Returns null or the exception message.
        /// </summary>
        public string getZonesAndCPReport(List<fmObject> obj, DateTime first, DateTime second, out List<fmZonesAndCPReportInfo> data)
        {
            this.CanDisconnect = false;
            string message = null;
            data = new List<fmZonesAndCPReportInfo>();
            this.onAction("Получение отчета по зонам");
            string ob_ids = "";
            for (int i = 0; i < obj.Count; i++)
            {
                ob_ids += obj[i].Name + " ";
            }
            string text = string.Format("Получение отчета по зонам. Since {1} to {2}. Objects: {0}", ob_ids, first, second);
            
            this.addToLogAction(string.Format("Начало выполнения: {0}.", text));
            DateTime dtBefore = DateTime.Now;

            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());

            try
            {
                conn.Open();
                List<fmAlarms> res = new List<fmAlarms>();
                fmAlarmFilterClass filter = new fmAlarmFilterClass();
                List<fmFilterObjectClass> objs = new List<fmFilterObjectClass>();
                // Each object is wrapped as a filter object carrying its group name. The same
                // instances go into filter.Objects and into objs for the alarm query.
                for (int i = 0; i < obj.Count; i++)
                {
                    fmFilterObjectClass it = new fmFilterObjectClass();
                    it.Name = obj[i].Name;
                    it.IMEI = obj[i].IMEI;
                    it.GroupName = this.AllGroups.getGroup(obj[i].GroupId).Name;
                    it.Uid = obj[i].Uid;
                    filter.Objects.Add(it);
                    objs.Add(it);
                }
                List<fmAlarmFeature> allFeatures = this.getAllAlarmFeatures(fmAlarmFeatureEnum.AF_AllowZone);
                allFeatures.AddRange(this.getAllAlarmFeatures(fmAlarmFeatureEnum.AF_ForbiddenZone));
                List<fmCheckPointFeature> allCheckpoints = new List<fmCheckPointFeature>();
                
                List<fmMultipleZone> multes = this.getAllMultFeatures();

                filter.CurrentUser = CurrentUser;
                // Only these three alarm types are requested. filterTypes then narrows the loaded
                // alarms to the filter's types, writing the result back into res.
                filter.AlarmTypes.Add(fmAlarmTypeEnum.AT_AlarmZone);
                filter.AlarmTypes.Add(fmAlarmTypeEnum.AT_ForbiddenZone);
                filter.AlarmTypes.Add(fmAlarmTypeEnum.AT_MultAlarmZone);
                filter.fillAlarmsForZones(out res, objs, ref conn, first, second, this.AllGroups);
                filter.filterTypes(res, out res);
                for (int i = 0; i < res.Count; i++)
                {
                    fmObject o = this.AllGroups.getObject(res[i].ObjectId);
                    List<fmTrackPoint> points = new List<fmTrackPoint>();
                    DateTime zTime = res[i].ZTime;
                    // An alarm still open, with ZTime equal to MinValue, gets its track up to the
                    // window end second. item.end below still receives the raw ZTime.
                    if (res[i].ZTime == DateTime.MinValue) zTime = second;
                    points = this.getObjectInfo(o.IMEI, res[i].ATime, zTime, true);
                    if(points.Count == 0)
                    {
                        continue;
                    }
                    fmZonesAndCPReportInfo item = new fmZonesAndCPReportInfo();
                    item.begin = res[i].ATime;
                    item.end = res[i].ZTime;
                    item.zone_uid = res[i].SensorId;
                    // The zone name and uid are found by matching the alarm's SensorId against the
                    // feature list for its type. The first match wins, and with no match both stay
                    // at their defaults.
                    if (res[i].Flag == fmAlarmTypeEnum.AT_CheckPoint)
                    {
                        for (int j = 0; j < allCheckpoints.Count; j++)
                        {
                            if (allCheckpoints[j].Uid == res[i].SensorId)
                            {
                                item.Name = allCheckpoints[j].Name;
                                item.Uid = allCheckpoints[j].Uid; break;
                            }
                        }
                    }
                    if (res[i].Flag == fmAlarmTypeEnum.AT_AlarmZone || res[i].Flag == fmAlarmTypeEnum.AT_ForbiddenZone)
                    {
                        for (int j = 0; j < allFeatures.Count; j++)
                        {
                            if (allFeatures[j].Uid == res[i].SensorId)
                            {
                                item.Name = allFeatures[j].Name; 
                                item.Uid = allFeatures[j].Uid; break;
                            }
                        }
                    }
                    if (res[i].Flag ==  fmAlarmTypeEnum.AT_MultAlarmZone)
                    {
                        for (int j = 0; j < multes.Count; j++)
                        {
                            if (multes[j].Uid == res[i].SensorId)
                            {
                                item.Name = multes[j].name;
                                item.Uid = multes[j].Uid; break;
                            }
                        }
                    }
                    if (o != null)
                    {
                        List<LanviNo.Terminal_Paket> paket = filter.getPaket(o, points);
                        // Distance is computed from packets built from the interval's track points
                        // and then divided by 1000.
                        item.dist = filter.getDistance(paket) / 1000;
                        item.ObjUid = o.Uid;
                        // The alarm type is mapped to the matching feature type. The four checks
                        // are exclusive because each compares the same Flag.
                        if (res[i].Flag == fmAlarmTypeEnum.AT_AlarmZone) item.type = fmAlarmFeatureEnum.AF_AllowZone;
                        if (res[i].Flag == fmAlarmTypeEnum.AT_CheckPoint) item.type = fmAlarmFeatureEnum.AF_CheckPoint;
                        if (res[i].Flag == fmAlarmTypeEnum.AT_ForbiddenZone) item.type = fmAlarmFeatureEnum.AF_ForbiddenZone;
                        if (res[i].Flag == fmAlarmTypeEnum.AT_MultAlarmZone) item.type = fmAlarmFeatureEnum.AF_MultZone;
                        data.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                message = ex.Message;
            }
            finally
            {

                conn.Close();
                conn = null;
            }

            this.CanDisconnect = true;
            DateTime dtAfter = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", text, dtAfter - dtBefore));
            return message;

        }

        /// <summary>
        /// Delegates the checkpoint report to fmReportsClass with the current user's group. Returns
        /// null or the exception message.
        /// </summary>
        public string getCheckPointsReport(List<fmObject> obj, DateTime first, DateTime second, out List<fmZonesAndCPReportInfo> data)
        {
            this.CanDisconnect = false;
            string message = null;
            data = new List<fmZonesAndCPReportInfo>();
            this.onAction("Получение отчета по контрольным точкам");
            string ob_ids = "";
            for (int i = 0; i < obj.Count; i++)
            {
                ob_ids += obj[i].Name + " ";
            }
            string text = string.Format("Получение отчета по контрольным точкам. Since {1} to {2}. Objects: {0}", ob_ids, first, second);
            
            this.addToLogAction(string.Format("Начало выполнения: {0}.", text));
            DateTime dtBefore = DateTime.Now;

            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            fmReportsClass rep = new fmReportsClass();
            try
            {
                conn.Open();
                data = rep.getCheckPointsReport(obj, first, second, ref conn, this.CurrentUser.GroupId);                
                // The finally block calls Close again. In ADO.NET, closing a connection that is
                // already closed has no effect.
                conn.Close();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                message = ex.Message;
            }
            finally
            {

                conn.Close();
                conn = null;
            }

            this.CanDisconnect = true;
            DateTime dtAfter = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", text, dtAfter - dtBefore));

            return message;

        }
        #endregion
        #region Работа с идентификаторами

        /// <summary>
        /// Stamps the driver with the current user's GroupId and saves it on a fresh connection.
        /// Driver is passed by ref, and its uid after save is what ActionLog records. The create
        /// entry is written only when message is null. onAction is raised on every path.
        /// </summary>
        public string createDriver(ref fmDriver Driver) // Создание идентификатора водителя
        {
            string message = null;

            this.addToLogAction(string.Format("Создание идентификатора"));
            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                Driver.groupID = this.CurrentUser.GroupId;
                message = Driver.save(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                message = ex.Message;
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            this.onAction("Создание идентификатора " + Driver.fio);
            if (message == null)
                ActionLog.addToLog(Driver.uid, fmUserActionObjectTypeEnum.OT_Driver, fmUserActionTypeEnum.UA_Create, "Создание водителя", ref this.Connection);
            return message;
        }

        #endregion

        #region Работа с путевыми заданиями

        /// <summary>
        /// Creates a route task after two checks: a non-zero taskUid must be unused, and the object
        /// must have no overlapping task. It then stamps the user group, saves and sets the status.
        /// A rejection returns early through finally and skips the steps after the try block.
        /// </summary>
        public string createTaskWay(ref fmTaskWay task)
        {
            string message = null;
            this.addToLogAction(string.Format("Создание путевого задания"));
            DateTime before = DateTime.Now;
            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                // taskUid 0 means no task number was given, so the uniqueness check is skipped.
                if (task.taskUid != 0)
                {
                    // Any existing row with the same taskuid rejects the new task.
                    MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand("select count(uid) from fm_taskway where taskuid=" + task.taskUid.ToString(), conn);
                    object o = cmd.ExecuteScalar();
                    if (o != null)
                    {
                        int count = Convert.ToInt32(o);
                        if (count > 0)
                        {
                            return "Задание с таким номером уже существует!";
                        }
                    }
                }
                // Overlap test against this object's other tasks. A task whose start falls inside
                // [starttime, stoptime) or whose stop falls inside (starttime, stoptime] is
                // rejected, so tasks that only touch at their edges are allowed. A new task that
                // completely encloses an existing one is rejected by the third condition.
                MySql.Data.MySqlClient.MySqlCommand cmnd = new MySql.Data.MySqlClient.MySqlCommand(
                    string.Format(
                    "select count(uid) from fm_taskway where objuid={0} and (('{1}'>=starttime and '{1}'<stoptime) or ('{2}'>starttime and '{2}'<=stoptime) or ('{1}'<=starttime and '{2}'>=stoptime))",
                    task.taskObject.Uid, task.startTime.ToString(fmServer.DateTimeFormat), 
                    task.stopTime.ToString(fmServer.DateTimeFormat)), conn);
                object obj = cmnd.ExecuteScalar();
                if (obj != null)
                {
                    int count = Convert.ToInt32(obj);
                    if (count > 0)
                    {
                        return "Для данного объекта в указанный период уже существует другое задание.";
                    }
                }
                // The owning group is set before save, so updateTaskWay's group check can later
                // compare against it.
                task.userGroupId = this.CurrentUser.GroupId;
                before = DateTime.Now;
                message = task.save();
                // The status is set on the in-memory task after save returns. TS_NotCountTrack
                // replaces TS_Ready only when the way must be counted and controlled but no track
                // points exist.
                task.taskStatus = fmTaskWayStatusEnum.TS_Ready;
                    before = DateTime.Now;
                    if (task.countAndControlWay)
                    {
                        if (task.trackPoints == null || task.trackPoints.Count == 0)
                            task.taskStatus = fmTaskWayStatusEnum.TS_NotCountTrack;
                    }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                message = ex.Message;
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            // These steps, including the event and the ActionLog entry, run whether save returned
            // an error message or an exception was caught, but not after an early return from the
            // checks.
            task.isFirstPoint = true;

            this.onAction("Создание путевого задания " + task.name);
            before = DateTime.Now;
            // Subscribers receive the task object itself, with isFirstPoint already set to true.
            if (this.OnNeedAddTaskWayEvent != null)
                this.OnNeedAddTaskWayEvent(task);
            
            this.ActionLog.addToLog(task.uid, fmUserActionObjectTypeEnum.OT_TaskWay, fmUserActionTypeEnum.UA_Create, "Создание путевого задания", ref this.Connection);
            return message;
        }

        #endregion

        #region Обновление информации
        /// <summary>
        /// Allowed only when the driver's groupID equals the current user's ParentGroup.Uid, while
        /// createDriver stamps CurrentUser.GroupId. On success, the edit is logged to ActionLog.
        /// </summary>
        public string updateDriver(fmDriver Driver) // Обновление информации об идентификаторе
        {
            string message = null;

            if (Driver.groupID != this.CurrentUser.ParentGroup.Uid)
                return "Отсутствуют права на редактирование идентификатора";

            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                message = Driver.update(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                message = ex.Message;
            }
            finally
            {
                conn.Close();
                conn = null;
            }

            this.onAction("Редактирование идентификатора " + Driver.fio);
            if (message == null)
                ActionLog.addToLog(Driver.uid, fmUserActionObjectTypeEnum.OT_Driver, fmUserActionTypeEnum.UA_Edit, "Редактирование водителя", ref this.Connection);
            return message;
        }
        #endregion

        #region Работа с путевыми заданиями

        /// <summary>
        /// Uses the same ParentGroup rule for task.userGroupId. The task updates itself after
        /// checkConnect, with no local connection. On success, subscribers get the uid with false,
        /// and the edit is logged.
        /// </summary>
        public string updateTaskWay(fmTaskWay task)
        {
            string message = null;
            if (task.userGroupId != this.CurrentUser.ParentGroup.Uid)
                return "Отсутствуют права на редактирование путевого задания";
            try
            {
                this.checkConnect();
                message = task.update();

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                message = ex.Message;
            }
            this.onAction("Редактирование путевого задания " + task.name);
            if (message == null)
            {
                if (this.OnNeedUpdateTaskWayEvent != null)
                this.OnNeedUpdateTaskWayEvent(task.uid, false);
                this.ActionLog.addToLog(task.uid, fmUserActionObjectTypeEnum.OT_TaskWay, fmUserActionTypeEnum.UA_Edit, "Редактирование путевого задания", ref this.Connection);
            }
            return message;
        }

        #endregion

        #region Работа с идентификаторами

        /// <summary>
        /// Uses the same ParentGroup rule as updateDriver. The connection is created inside try,
        /// then the driver deletes itself over it. onAction is raised on every path, and the delete
        /// is logged only when message is null.
        /// </summary>
        public string deleteDriver(fmDriver Driver) // Удаление идентификатора водителя
        {
            string message = null;
            if(Driver.groupID != this.CurrentUser.ParentGroup.Uid)
                return "Отсутствуют права на удаление идентификатора";
            
            MySql.Data.MySqlClient.MySqlConnection conn = null;

            try
            {
                conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                message = Driver.delete(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                message = ex.Message;
            }
            finally
            {
                conn.Close();
                
            }

            this.onAction("Удаление идентификатора " + Driver.fio);
            if (message == null)
                ActionLog.addToLog(Driver.uid, fmUserActionObjectTypeEnum.OT_Driver, fmUserActionTypeEnum.UA_Delete, "Удаление водителя", ref this.Connection);
            return message;
        }
        #endregion

    }
}
