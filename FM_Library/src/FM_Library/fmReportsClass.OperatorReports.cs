/*
 * Builds operator reports from MySQL data. Track data comes from per-device tables named fm_t plus
 * the object's IMEI; each stored packet is decoded by parsePaket. getGPSPackets and getAllPackets
 * turn a time window into an ordered packet list. The zone and task-route reports build on those
 * lists, and the group-response report queries alarm and track tables itself. Every method shares
 * the caller's connection passed by ref. The long loops check the class-level needStopReport flag
 * and stop early when it is set. Exceptions go to fmServer.OnError, so callers get partial results
 * or an error message rather than a throw.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections;
using MySql.Data.MySqlClient;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using LanviNo;

namespace FM_Library
{
    public partial class fmReportsClass
    {
         /// <summary>
         /// Returns the checkpoint features linked to an object through fm_checkpointobjects, in
         /// query order. A feature is added only when its loadFeature call returns null, which this
         /// code treats as a successful load. A query error is reported and the list built so far
         /// is returned.
         /// </summary>
         public List<fmCheckPointFeature> getObjCheckPoints(fmObject obj, ref MySqlConnection conn)
        {
            List<fmCheckPointFeature> points = new List<fmCheckPointFeature>();
            try
            {
                // The adapter is built with empty command text; the real query is put into
                // SelectCommand before Fill.
                MySqlDataAdapter dataAdapter = new MySqlDataAdapter(string.Format(""), conn);
                DataTable data = new DataTable();
                string strQuery = string.Format("select distinct * from fm_checkpointobjects where objectid={0}", obj.Uid);
                dataAdapter.SelectCommand.CommandText = strQuery;
                dataAdapter.Fill(data);

                // With no linked rows the empty list goes back at once, so callers always get a
                // list and never null.
                if (data.Rows.Count == 0)
                    return points;

                for (int i = 0; i < data.Rows.Count; i++)
                {
                    Int64 featId = Convert.ToInt64(data.Rows[i]["featid"]);
                    fmCheckPointFeature cp = new fmCheckPointFeature();
                    cp.Uid = featId;
                    // A feature whose load returns anything other than null is dropped silently,
                    // so the result can be shorter than the number of linked rows.
                    if (cp.loadFeature(ref conn) == null)
                        points.Add(cp);
                }
            }
            catch (Exception E)
            {
                // Errors are logged and swallowed; the method still returns whatever points were
                // collected before the failure.
                fmServer.OnError(E);
            }
            return points;
        }
        /// <summary>
        /// Returns decoded GPS packets for one object between two inclusive times, oldest first.
        /// Only rows whose coordtype matches the SQL pattern '1__' are read, meaning three
        /// characters starting with 1. The list is then passed through the object's
        /// ExcludeGPSFluctuation, so the result may have fewer packets than rows.
        /// </summary>
        public List<Terminal_Paket> getGPSPackets(
           fmObject obj, DateTime first, DateTime second, ref MySqlConnection conn
           ) 
        {
            // One LanviNo client is created per call and reused by parsePaket for every row of
            // this window.
            LanviNo.LanviNo client = new LanviNo.LanviNo();
            List<Terminal_Paket> pk = new List<Terminal_Paket>();
            try
            {
                MySqlDataAdapter dataAdapter = new MySqlDataAdapter("", conn);
                DataTable data = new DataTable();
                // The table name is built from the IMEI, so each device has its own packet table.
                // Both bounds are formatted with fmServer.DateTimeFormat and compared inclusively.
                string strQuery = string.Format("select  * from fm_t{0} where " +
                    "eventtime>='{1}' and eventtime <='{2}' and coordtype like '1__' order by eventtime asc",
                    obj.IMEI, first.ToString(fmServer.DateTimeFormat), second.ToString(fmServer.DateTimeFormat));
                dataAdapter.SelectCommand.CommandText = strQuery;
                dataAdapter.Fill(data);
                
                if (data.Rows.Count == 0)
                    return pk;
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    Terminal_Paket paket=null;
                    // Rows that parsePaket rejects are skipped, so a bad packet does not stop the
                    // rest of the window from loading.
                    if(parsePaket((byte[])data.Rows[i]["paket"], obj,client,out paket))
                        pk.Add(paket);
                }
                // Fluctuation filtering runs only after all rows are parsed, because it works on
                // the complete ordered list.
                pk=obj.ExcludeGPSFluctuation(pk);
                dataAdapter.Dispose();
            }
            catch (Exception E)
            {
                fmServer.OnError(E);
            }
            return pk;
        }
         /// <summary>
         /// Same as getGPSPackets, but without the coordtype filter, so every stored packet type in
         /// the window is returned. It also honours needStopReport while parsing.
         /// </summary>
         public List<Terminal_Paket> getAllPackets(
            fmObject obj, DateTime first, DateTime second, ref MySqlConnection conn
            ) 
        {
            LanviNo.LanviNo client = new LanviNo.LanviNo();
            List<Terminal_Paket> pk = new List<Terminal_Paket>();
            string error = "";
            try
            {
                MySqlDataAdapter dataAdapter = new MySqlDataAdapter("", conn);
                DataTable data = new DataTable();
                string strQuery = string.Format("select  * from fm_t{0} where " +
                    "eventtime>='{1}' and eventtime <='{2}' order by eventtime asc",
                    obj.IMEI, first.ToString(fmServer.DateTimeFormat), second.ToString(fmServer.DateTimeFormat));
                dataAdapter.SelectCommand.CommandText = strQuery;
                // The query text is kept in error so the catch block can log exactly which query
                // failed.
                error = strQuery;
                dataAdapter.Fill(data);
                
                if (data.Rows.Count == 0)
                    return pk;
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // A stop request ends parsing at once; the packets parsed so far are kept.
                    if (needStopReport)
                    {
                        break;
                    }
                    Terminal_Paket paket = null;
                    if (parsePaket((byte[])data.Rows[i]["paket"], obj, client, out paket))
                        pk.Add(paket);
                }
                // After a stop the partial list is returned without fluctuation filtering, so a
                // stopped report gets unfiltered packets.
                if (needStopReport)
                    return pk;
                pk=obj.ExcludeGPSFluctuation(pk);
                dataAdapter.Dispose();
            }
            catch (Exception E)
            {
                // The failing query is logged before the exception itself.
                fmServer.AddToLog(error);
                fmServer.OnError(E);
            }
            return pk;
        }

        /// <summary>
        /// For each object, finds time intervals spent in each zone and stores them in data, keyed
        /// by object Uid. Each value is a list of fmZonesAndCPReportInfo sorted by begin time.
        /// Returns null on success or the exception message. When allObjects is true, objects with
        /// no intervals get no entry. Otherwise they get an empty list.
        /// </summary>
        public string getObjectsOperatorZonesReport(
           List<fmAlarmFeature> zones, List<fmObject> obj, DateTime first, DateTime second,
           ref MySqlConnection conn, out Hashtable data, bool allObjects
           )
        {
            data = new Hashtable();
            string retError = null;
            CountDistanceClass dist = new CountDistanceClass();
            try
            {
                for (int i = 0; i < obj.Count; i++)
                {
                    // Only valid-fix packets are used, so intervals start and end at GPS points
                    // only.
                    List<Terminal_Paket> pkt = getGPSPackets(obj[i], first, second, ref conn);
                    List<fmZonesAndCPReportInfo> infos = new List<fmZonesAndCPReportInfo>();

                    for (int j = 0; j < zones.Count; j++) 
                    {
                        // Zones with a Uid of zero or below are skipped entirely.
                        if (zones[j].Uid <= 0)
                            continue;
                        bool IsIn = false;
                        double cmeter = 0;
                        DateTime input = DateTime.MinValue;

                        // This is a single pass over the packets in time order, driven by IsIn. A
                        // packet for which pointInFeatureAlarm returns false opens an interval or
                        // extends it. A packet for which it returns true closes an open interval.
                        for (int k = 0; k < pkt.Count; k++)
                        {
                            if (!zones[j].pointInFeatureAlarm(pkt[k].GPSData.Latitude, pkt[k].GPSData.Longitude))
                            {
                                // Distance from the previous packet is added for every packet
                                // counted as inside, including the one that opens the interval. So
                                // the first leg into the interval is included. Example: three such
                                // packets 400, 600 and 500 apart after an outside packet give
                                // 1500, stored as 1.5.
                                if(k>0)
                                    cmeter += dist.Distance(pkt[k].GPSData.Latitude, pkt[k].GPSData.Longitude,
                                        pkt[k - 1].GPSData.Latitude, pkt[k-1].GPSData.Longitude, 0, 0);
                                // The begin time is set only on the transition into the interval
                                // and kept until it closes.
                                if (!IsIn)
                                {
                                    IsIn = true;
                                    input = pkt[k].Time;
                                }
                            }
                            else
                            {
                                //output
                                if (IsIn)
                                {
                                    fmZonesAndCPReportInfo info = new fmZonesAndCPReportInfo();
                                    info.begin = input;
                                    info.dist = cmeter / 1000;
                                    if(k>0)
                                        info.end = pkt[k - 1].Time;
                                    else
                                        info.end = pkt[k].Time;
                                    info.Name = zones[j].Name;
                                    info.ObjUid = obj[i].Uid;
                                    info.Uid = zones[j].Uid;
                                    infos.Add(info);
                                    IsIn = false;
                                    cmeter = 0;
                                }
                                else
                                    cmeter = 0;
                            }
                            //if last state is input, exit into finish track
                            if (k == pkt.Count - 1 && IsIn)
                            {
                                // An interval still open at the last packet is closed at that
                                // packet's time, so an interval that runs to the end of the track
                                // is not lost. With a single packet inside, begin and end are the
                                // same time.
                                fmZonesAndCPReportInfo info = new fmZonesAndCPReportInfo();
                                info.begin = input;
                                info.dist = cmeter / 1000;
                                info.end = pkt[k].Time;
                                info.Name = zones[j].Name;
                                info.ObjUid = obj[i].Uid;
                                info.Uid = zones[j].Uid;
                                infos.Add(info);
                                IsIn = false;
                                cmeter = 0;
                            }
                        }
                    }
                    // Skipping here means the caller cannot tell an object with no intervals from
                    // one that was never processed. This happens only when allObjects is true.
                    if (allObjects && infos.Count == 0)
                        continue;
                    // Intervals from all zones are merged into one list and then ordered by begin
                    // time across zones.
                    infos=sortOperatorByTime(infos);
                    data[obj[i].Uid] = infos;
                }
            }
            catch (Exception E)
            {
                fmServer.OnError(E);
                retError = E.Message;
            }
            return retError;
        }
        /// <summary>
        /// Builds one fmCerberGroupsReportInfo per loaded alarm raised by the objects' cerberAlarm
        /// sensors in the window. Each row holds the first valid position after the alarm, the
        /// operator zone, operator name and address. When a group is assigned, it also holds when
        /// and where the group first came within 200 distance units of the object. Rows are sorted
        /// by alarm start. Returns null or the exception message.
        /// </summary>
        public string getCerberGroupActionsReport(
            List<fmObject> obj, DateTime first, DateTime second,
            ref MySqlConnection conn,out List<fmCerberGroupsReportInfo>data,
             fmObjectGroupsGroup AllGroups, fmUserGroupsGroup allUsers, fmUser CurrentUser
            )
        {
            data = new List<fmCerberGroupsReportInfo>();
            string retError = null;
            FM_Address objectAddress = new FM_Address();
            CountDistanceClass distCounter = new CountDistanceClass();
            try
            {
                MySqlDataAdapter dataAdapter = new MySqlDataAdapter("", conn);
                DataTable da = new DataTable();
                for (int i = 0; i < obj.Count; i++)
                {
                    string sensorid = "";
                    for (int j = 0; j < obj[i].Sensors.Count; j++)
                        if (obj[i].Sensors[j].cerberAlarm)
                            sensorid += obj[i].Sensors[j].SensorId.ToString() + ",";
                    // Trims the trailing comma from the id list. An object with no cerberAlarm
                    // sensors has no alarms for this report and is skipped.
                    if (sensorid.Length > 0)
                        sensorid = sensorid.Remove(sensorid.Length - 1, 1);
                    else
                        continue;
                    // Alarm ids come from the object's fm_a table, limited to the window and to
                    // the cerberAlarm sensor ids joined above. distinct prevents one alarm from
                    // producing several rows.
                    dataAdapter.SelectCommand.CommandText =
                        string.Format("select distinct alarmid from fm_a{0} where eventtime between '{1}' and '{2}' and sensorid in ({3})",
                        obj[i].IMEI,first.ToString(fmServer.DateTimeFormat),second.ToString(fmServer.DateTimeFormat),sensorid);
                    // The same DataTable is reused for every object, so it is cleared before each
                    // fill.
                    da.Clear();
                    dataAdapter.Fill(da);
                    if (da.Rows.Count == 0)
                        continue;
                    for (int j = 0; j < da.Rows.Count; j++)
                    {
                        fmAlarms al = new fmAlarms();
                        al.Uid = Convert.ToInt64(da.Rows[j][0]);
                        // Alarms that fail to load are skipped without a report row.
                        if (!al.loadAlarm(ref conn,AllGroups))
                            continue;
                        // The report position is the first valid-fix point at or after the alarm
                        // time. If the device has none, the alarm is logged and left out of the
                        // report.
                        dataAdapter.SelectCommand.CommandText = string.Format(
                            "select lat,lon from fm_t{0} where eventtime>='{1}' and coordtype like '1__' order by eventtime asc limit 1", 
                            obj[i].IMEI,(al.ATime).ToString(fmServer.DateTimeFormat));
                        DataTable fin = new DataTable();
                        dataAdapter.Fill(fin);
                        if (fin.Rows.Count == 0)
                        {
                            fmServer.AddToLog("count valid points is 0! uid=" + al.Uid.ToString());
                            continue;
                        }
                        fmCerberGroupsReportInfo info = new fmCerberGroupsReportInfo();
                        info.lat = Convert.ToDouble(fin.Rows[0]["lat"]);
                        info.lon = Convert.ToDouble(fin.Rows[0]["lon"]);
                        info.startAlarm = al.ATime;
                        info.ObjectName = obj[i].Name;
                        try
                        {
                            // Only the first operator zone marked useForOperator that contains the
                            // point names it. Zones with Uid 0 are ignored. Any exception in this
                            // lookup is swallowed, leaving ZoneName unset.
                            List<fmAlarmFeature> zones = allUsers.getAllOperatorZones();
                            for (int k = 0; k < zones.Count; k++)
                            {
                                if (zones[k].Uid == 0)
                                    continue;
                                if (!zones[k].useForOperator)
                                    continue;
                                if (zones[k].pointIntoFeature(info.lat, info.lon))
                                {
                                    info.ZoneName = zones[k].Name;
                                    break;
                                }
                            }
                        }
                        catch { }
                        // An operator id of zero or less means no operator, so OperatorName stays
                        // unset.
                        if (al.cerberOperatorId > 0)
                        {
                            fmUser user = allUsers.getUser(al.cerberOperatorId);
                            if (user != null)
                                info.OperatorName = user.Login;
                        }
                        // The address is looked up from the current user's GroupId, passed in both
                        // group parameters.
                        info.address = objectAddress.GetAddress(ref conn, info.lon, info.lat, CurrentUser.GroupId, true, CurrentUser.GroupId);
                        //am i have a group?
                        if (al.cerberGroupId > 0)
                        {
                            // Group tracking needs a group id above zero and a group object found
                            // in AllGroups; otherwise arrival fields stay unset.
                            fmObject gObj = AllGroups.getObject(al.cerberGroupId);
                            if (gObj != null)
                            {
                                info.GroupName = gObj.Name;
                                // The group's valid-fix track for the 24 hours after the alarm,
                                // oldest first.
                                dataAdapter.SelectCommand.CommandText = string.Format(
                                    "select lat,lon,eventtime from fm_t{0} where eventtime between '{1}' and '{2}' and coordtype like '1__' order by eventtime asc",
                                    gObj.IMEI, al.ATime.ToString(fmServer.DateTimeFormat), al.ATime.AddDays(1).ToString(fmServer.DateTimeFormat));
                                DataTable top = new DataTable();
                                dataAdapter.Fill(top);
                                DataTable gpsGroup = new DataTable();
                                // Tracks with more than 10 points are thinned so that kept points
                                // are at least 60 seconds apart. Row 0 only seeds prev and is not
                                // copied. Example: times 0, 20, 70, 100 and 135 seconds keep 70
                                // and 135. Tracks with 10 or fewer points are used as they are.
                                if (top.Rows.Count > 10)
                                {
                                    // Columns created by name alone are string-typed, so thinned
                                    // values are read back later through Convert.
                                    for (int k = 0; k < top.Columns.Count; k++)
                                        gpsGroup.Columns.Add(new DataColumn(top.Columns[k].ColumnName));
                                    DateTime prev=Convert.ToDateTime(top.Rows[0]["eventtime"]);
                                    for (int k = 1; k < top.Rows.Count; k++)
                                    {
                                        DateTime curr = Convert.ToDateTime(top.Rows[k]["eventtime"]);
                                        if ((curr - prev).TotalSeconds >= 60)
                                        {
                                            DataRow row = gpsGroup.NewRow();
                                            row["lat"] = top.Rows[k]["lat"];
                                            row["lon"] = top.Rows[k]["lon"];
                                            row["eventtime"] = top.Rows[k]["eventtime"];
                                            gpsGroup.Rows.Add(row);
                                            prev = curr;
                                        }
                                    }
                                }
                                else
                                    gpsGroup = top;
                                // The alarmed object's own valid-fix track over the same 24 hours,
                                // thinned by the same 60-second rule.
                                dataAdapter.SelectCommand.CommandText = string.Format(
                                   "select lat,lon,eventtime from fm_t{0} where eventtime between '{1}' and '{2}' and coordtype like '1__' order by eventtime asc",
                                   obj[i].IMEI, al.ATime.ToString(fmServer.DateTimeFormat), al.ATime.AddDays(1).ToString(fmServer.DateTimeFormat));
                                DataTable gpsOut = new DataTable();
                                dataAdapter.Fill(gpsOut);
                                DataTable newGOut = new DataTable();
                                if (gpsOut.Rows.Count > 10)
                                {
                                    for (int k = 0; k < gpsOut.Columns.Count; k++)
                                        newGOut.Columns.Add(new DataColumn(gpsOut.Columns[k].ColumnName));
                                    DateTime prev = Convert.ToDateTime(gpsOut.Rows[0]["eventtime"]);
                                    for (int k = 1; k < gpsOut.Rows.Count; k++)
                                    {
                                        DateTime curr = Convert.ToDateTime(gpsOut.Rows[k]["eventtime"]);
                                        if ((curr - prev).TotalSeconds >= 60)
                                        {
                                            DataRow row = newGOut.NewRow();
                                            row["lat"] = gpsOut.Rows[k]["lat"];
                                            row["lon"] = gpsOut.Rows[k]["lon"];
                                            row["eventtime"] = gpsOut.Rows[k]["eventtime"];
                                            newGOut.Rows.Add(row);
                                            prev = curr;
                                        }
                                    }
                                }
                                else
                                    newGOut = gpsOut;
                                //determine distance between groups
                                double min = 100000000;
                                // Group points are checked in time order, and the first one that
                                // meets the object wins. It sets arriveGroup and replaces the
                                // report position with the group's point. min keeps the smallest
                                // distance seen so it can be logged even when no arrival is found.
                                for (int k = 0; k < gpsGroup.Rows.Count; k++)
                                {
                                    double latg = Convert.ToDouble(gpsGroup.Rows[k]["lat"]);
                                    double long2 = Convert.ToDouble(gpsGroup.Rows[k]["lon"]);
                                    bool arrived = false;
                                    DateTime timeObject = Convert.ToDateTime(gpsGroup.Rows[k]["eventtime"]);
                                    // Object points are compared only within five minutes of the
                                    // group point's time.
                                    for (int h = 0; h < newGOut.Rows.Count; h++)
                                    {
                                        DateTime time = Convert.ToDateTime(newGOut.Rows[h]["eventtime"]);
                                        // Because both tracks are ordered by time, an object point
                                        // more than five minutes after the group point ends the
                                        // inner scan. Example: for a group point at 10:00, a point
                                        // at 09:54 is skipped, 10:03 is compared, and 10:06 stops
                                        // the loop.
                                        if (time > timeObject && ((time - timeObject).TotalMinutes) > 5)
                                            break;

                                        // Points more than five minutes before the group point are
                                        // skipped rather than ending the scan.
                                        if (Math.Abs((time - timeObject).TotalMinutes) > 5)
                                            continue;
                                        double lat = Convert.ToDouble(newGOut.Rows[h]["lat"]);
                                        double lon = Convert.ToDouble(newGOut.Rows[h]["lon"]);
                                        double dist = distCounter.Distance(lat, lon, latg, long2, 0, 0);
                                        min = Math.Min(min, dist);
                                        // A distance of 200 or less from distCounter.Distance
                                        // counts as the group having arrived.
                                        if (dist <= 200)
                                        {
                                            info.arriveGroup = Convert.ToDateTime(gpsGroup.Rows[k]["eventtime"]);
                                            info.lat = latg;
                                            info.lon = long2;
                                            arrived = true;
                                            break;
                                        }
                                    }
                                    // Once an arrival is found, the outer scan stops, so later
                                    // group points cannot overwrite it.
                                    if (arrived)
                                        break;
                                }
                                // The logged value stays 100000000 when no pair of points fell
                                // within the time tolerance.
                                fmServer.AddToLog("min dist=" + min.ToString());
                            }
                        }
                        data.Add(info);
                    }
                }
                //sort data in object
                for (int i = 0; i < data.Count; i++)
                {
                    // Swap sort into ascending startAlarm across all objects, in place and
                    // quadratic in the row count.
                    for (int j = i; j < data.Count; j++)
                    {
                        if (data[j].startAlarm < data[i].startAlarm)
                        {
                            fmCerberGroupsReportInfo info = data[i];
                            data[i] = data[j];
                            data[j] = info;
                        }
                    }
                }

            }
            catch (Exception E)
            {
                fmServer.OnError(E);
                retError = E.Message;
            }
            return retError;
        }
        /// <summary>
        /// Sorts the list in place by begin, ascending, and returns the same list instance. On an
        /// exception it returns the list in whatever order it had reached.
        /// </summary>
        private List<fmZonesAndCPReportInfo> sortOperatorByTime(List<fmZonesAndCPReportInfo> alarms)
        {
            List<fmZonesAndCPReportInfo> retValue = alarms;
            try
            {
                for (int i = 0; i < alarms.Count; i++)
                {
                    // For each i, any later entry that starts earlier is swapped in, so position i
                    // ends up with the earliest begin among positions i onward.
                    for (int j = i; j < alarms.Count; j++)
                    {
                        if (alarms[j].begin < alarms[i].begin)
                        {
                            fmZonesAndCPReportInfo temp = alarms[i];
                            alarms[i] = alarms[j];
                            alarms[j] = temp;
                        }
                    }
                }
                retValue = alarms;
            }
            catch (Exception E)
            {
                fmServer.OnError(E);
            }
            return retValue;
        }
        /// <summary>
        /// Builds one fmTaskWayReportInfo per task route of the object whose start and stop both
        /// lie inside the window. Each holds actual start, stop and distance, motor hours, fuel,
        /// visited points, alarms and counts of extra-device actions. A route with no packets in
        /// its window gets a single fixed alarm instead. If needStopReport is set, the routes
        /// finished so far are returned.
        /// </summary>
        public  List<fmTaskWayReportInfo> getTaskWayReport(fmObject obj, DateTime first, DateTime second,
            ref MySqlConnection conn, bool controlDopDevice )
        {
            List<fmTaskWayReportInfo> data = new List<fmTaskWayReportInfo>();
            try
            {
                // Both starttime and stoptime must fall between the bounds, so routes that cross
                // either edge of the window are not reported.
                MySqlDataAdapter dataAdapter = new MySqlDataAdapter(
                    string.Format("select uid from fm_taskway where objuid={0} and (starttime between '{1}' and '{2}') and (stoptime between '{1}' and '{2}')",
                    obj.Uid, first.ToString(fmServer.DateTimeFormat), second.ToString(fmServer.DateTimeFormat)), conn);
                DataTable data_2 = new DataTable();
                dataAdapter.Fill(data_2);
                //find my sensor
                fmSensor sensor = null;
                // counter1 records the counter sensor with id 27 whenever it exists, and is passed
                // on to the fuel calculation separately from sensor.
                fmCounterSensorClass counter1 = null;
                bool CAN = false;
                // These flags set the fuel-source priority: a fuel counter excludes every other
                // source; RS232, CAN or CAN tank fuel excludes analog fuel sensors; CAN fuel
                // excludes the D232 and LLS sensors. analogPicked and llsPicked let the first analog or LLS
                // sensor take over from one picked earlier when summing is on.
                bool hasCounter = obj.hasFuelCounter() > 0, hasRS232 = obj.hasFuelRS232() > 0, hasCAN = obj.hasFuelCAN() > 0,
                    hasTankCAN = obj.hasFuelTankCAN() > 0, analogPicked = false, llsPicked = false;
                // Chooses one fuel sensor in a single pass over the sensor list. Without summing,
                // the first qualifying sensor of any type usually keeps the slot. A CAN fuel
                // sensor takes it only when nothing was chosen earlier.
                for (int j = 0; j < obj.Sensors.Count; j++)
                {
                    if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_Fuel)
                    {
                        // Plain analog fuel sensors qualify only when the object reports no
                        // counter, RS232, CAN or CAN tank fuel.
                        if (!hasCounter && !hasRS232 && !hasCAN && !hasTankCAN)
                        {
                            // With analog summing on, the first analog sensor replaces any sensor
                            // chosen before it. Later analog sensors are ignored.
                            if (obj.summAnalogFuel)
                            {
                                if (!analogPicked)
                                {
                                    sensor = (fmSensor)obj.Sensors[j];
                                    analogPicked = true;
                                }   
                            }
                            else
                            {
                                if (sensor == null)
                                    sensor = (fmSensor)obj.Sensors[j];
                            }
                        }
                    }
                    // D232 sensors qualify unless a fuel counter or CAN fuel exists, and only if
                    // nothing was chosen earlier.
                    if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_StrelaD232)
                    {
                        if (!hasCounter && !hasCAN)
                            if (sensor == null)
                                sensor = (fmSensor)obj.Sensors[j];
                    }
                    // Only LLS sensors whose realSensorType is also LLS qualify. With summLLS on,
                    // the first of them replaces any earlier choice, mirroring the analog rule.
                    if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_LLS)
                        if (((fmLLSSensor)obj.Sensors[j]).realSensorType == fmSensorTypeEnum.ST_LLS)
                        {
                            if (!hasCounter && !hasCAN)
                            {
                                if (obj.summLLS)
                                {
                                    if (!llsPicked)
                                    {
                                        sensor = (fmSensor)obj.Sensors[j];
                                        llsPicked = true;
                                    }
                                }
                                else
                                {
                                    if (sensor == null)
                                        sensor = (fmSensor)obj.Sensors[j];
                                }
                            }
                        }
                    // Counter sensors count as fuel only when their realSensorType is ST_Fuel.
                    // Within them, selection depends on the sensor id.
                    if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_Counter)
                    {
                        if (((fmCounterSensorClass)obj.Sensors[j]).realSensorType == fmSensorTypeEnum.ST_Fuel)
                        {
                            // Ids 26, 47 and 48 are taken only if no sensor has been chosen yet.
                            if (obj.Sensors[j].SensorId == 26)
                                if (sensor == null) sensor = (fmSensor)obj.Sensors[j];
                            if (obj.Sensors[j].SensorId == 47)
                                if (sensor == null) sensor = (fmSensor)obj.Sensors[j];
                            if (obj.Sensors[j].SensorId == 48)
                                if (sensor == null) sensor = (fmSensor)obj.Sensors[j];
                            // Id 27 is always remembered as counter1, but becomes the fuel sensor
                            // only when its useSub is false.
                            if (obj.Sensors[j].SensorId == 27)
                            {
                                counter1 = (fmCounterSensorClass)obj.Sensors[j];
                                if (!((fmCounterSensorClass)obj.Sensors[j]).useSub)
                                    if (sensor == null) sensor = (fmSensor)obj.Sensors[j];
                            }
                        }
                    }
                    // A CAN fuel sensor sets CAN whenever no fuel counter exists, even if another
                    // sensor already holds the slot. That blocks the tank fallback below.
                    if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_CANFuel)
                    {
                        if (!hasCounter)
                        {
                            if (sensor == null) sensor = (fmSensor)obj.Sensors[j];
                            CAN = true;
                        }
                    }
                }
                // Fallback when nothing was chosen and no CAN fuel sensor qualified. The loop
                // keeps overwriting, so the last CAN tank sensor in the list is used.
                if (!CAN)
                {
                    if (sensor == null)
                    {
                        for (int j = 0; j < obj.Sensors.Count; j++)
                            if (obj.Sensors[j].SensorType == fmSensorTypeEnum.ST_CANFuelTank)
                                sensor = (fmSensor)obj.Sensors[j];
                    }
                }
                // Each route is loaded by uid and reported over its own start and stop times, not
                // the outer window.
                for (int i = 0; i < data_2.Rows.Count; i++)
                {
                    // A stop request ends the route loop; routes already added stay in the result.
                    if (needStopReport)
                    {
                        break;
                    }
                    fmTaskWay way = new fmTaskWay();
                    way.uid = Convert.ToInt64(data_2.Rows[i][0]);
                    // A non-null return from load is treated as failure and the route is skipped.
                    if (way.load() != null)
                        continue;
                    // All packet types are used here, not only valid fixes, so extended data on
                    // other packets reaches the alarm, fuel and action counts.
                    List<LanviNo.Terminal_Paket> pkt = getAllPackets(obj, way.startTime, way.stopTime, ref conn);
                    // No packets at all in the route window produces a serious AT_WayTaskAlarm
                    // covering the whole planned route. Its SensorId carries the route uid, and no
                    // distance, fuel or points are computed.
                    if (pkt.Count == 0)
                    {
                        fmTaskWayReportInfo info = new fmTaskWayReportInfo();
                        fmAlarms alarm = new fmAlarms();
                        alarm.AlarmText = "Невыход на задание";
                        alarm.ATime = way.startTime;
                        alarm.Flag = fmAlarmTypeEnum.AT_WayTaskAlarm;
                        alarm.ObjectId = obj.Uid;
                        alarm.Priority = fmPriorityEnum.P_Serious;
                        alarm.SensorId = way.uid;
                        alarm.ZTime = way.stopTime;
                        info.alarms.Add(alarm);
                        info.numAlarms++;
                        info.taskName = way.name;
                        info.taskStart = way.startTime;
                        info.taskStop = way.stopTime;
                        info.taskUid = way.uid;
                        info.objUid = obj.Uid;
                        data.Add(info);
                        continue;
                    }
                    long tek = 0;
                    // Turns counter 1 into a running total over the packets.
                    if (obj.summTeltCount)
                    {
                        // Counter 1 of each packet is replaced by the sum of its own value and the
                        // running total. Example: raw values 3, 2 and 5 become 3, 5 and 10.
                        // Packets without ExtendedData are skipped and the total carries over
                        // them.
                        for (int t = 0; t < pkt.Count; t++)
                        {
                            if (pkt[t].ExtendedData != null)
                            {
                                pkt[t].ExtendedData.setCounter(1, tek + pkt[t].ExtendedData.getCounter(1));
                                tek = pkt[t].ExtendedData.getCounter(1);
                            }
                        }
                    }
                    // Route alarms are computed from the packets after the counter adjustment
                    // above, so they see the running totals.
                    List<fmAlarms> alarms = way.getPostAlarms(pkt, obj, -1);
                    fmTaskWayReportInfo taskInfo = new fmTaskWayReportInfo();
                    taskInfo.taskName = way.name;
                    taskInfo.taskStart = way.startTime;
                    taskInfo.taskStop = way.stopTime;
                    taskInfo.taskUid = way.uid;
                    taskInfo.objUid = obj.Uid;
                    // getDistance also sets realStart and realStop through out parameters;
                    // realStop may be pulled earlier by the alarm loop below.
                    taskInfo.dist = getDistance(pkt, out taskInfo.realStart, out taskInfo.realStop, obj, true);
                    taskInfo.motoHours = getMotoHours(obj, pkt);
                    // Fuel stays unset when no sensor qualified. The constants 50, 200 and 5 and
                    // the report's first time are passed unchanged to whichever fuel method
                    // fmServer.useNewFuelCount selects.
                    if (sensor != null)
                    {
                        double motoHoursPosition = 0, motoHoursStart = 0;
                        fmGraphInfoClass graph = new fmGraphInfoClass();
                        if (!fmServer.useNewFuelCount)
                            taskInfo.fuel = getFuel(obj, sensor, pkt,first, 50, 200, 5, false,
                                out motoHoursPosition, out motoHoursStart, counter1,
                                out graph,false);
                        else
                            taskInfo.fuel = getFuelNew(obj, sensor, pkt, first, 50, 200, 5, false,
                                out motoHoursPosition, out motoHoursStart,
                                counter1, out graph, false,0,ref conn);
                    }
                    // goodPoints holds point names confirmed by extra-device activity.
                    // badPointsName holds names visited without it, with no duplicates.
                    List<string> goodPoints = new List<string>();
                    List<string> badPointsName = new List<string>();
                    //вычислим уходы с маршрута
                    for (int j = 0; j < alarms.Count; j++)
                    {
                        if (needStopReport)
                        {
                            break;
                        }
                        // An AT_WayTask alarm whose end is after the report start and before the
                        // current realStop moves realStop earlier. realStop ends at the earliest
                        // such end.
                        if (alarms[j].Flag == fmAlarmTypeEnum.AT_WayTask)
                        {
                            if ((alarms[j].ZTime > first)&&(taskInfo.realStop>alarms[j].ZTime))
                                taskInfo.realStop = alarms[j].ZTime;
                        }
                        // Only AT_WayTaskAlarm entries from getPostAlarms are counted and listed;
                        // other flags update fields or points only.
                        if (alarms[j].Flag == fmAlarmTypeEnum.AT_WayTaskAlarm)
                        {
                            taskInfo.numAlarms++;
                            taskInfo.alarms.Add(alarms[j]);
                        }
                        //информация об посещении точки
                        if (alarms[j].Flag == fmAlarmTypeEnum.AT_WayTaskPointInfo)
                        {
                            // The point name is recovered by removing the fixed visit prefix from
                            // the alarm text and trimming. It must then equal a trimmed route
                            // point name exactly to be matched.
                            string pointText = alarms[j].AlarmText.Replace("Посещение пункта ", "").Trim();
                            // Each route entry is checked first through point1 and then through
                            // point2 when present. The first match fills the visit info and ends
                            // the search.
                            for (int h = 0; h < way.pointsList.Count; h++)
                            {
                                if (way.pointsList[h].point1.userObject.Name.Trim() == pointText)
                                {
                                    fmTaskWayPointsInfo tinfo = new fmTaskWayPointsInfo();
                                    tinfo.name = pointText;
                                    tinfo.inputTime = way.pointsList[h].point1.inTime;
                                    tinfo.outputTime = way.pointsList[h].point1.outTime;
                                    tinfo.realInputTime = alarms[j].ATime;
                                    tinfo.realOutputTime = alarms[j].ZTime;
                                    // The action count covers only packets between the visit's
                                    // start and end times.
                                    tinfo.numSensors= getDopDeviceCountAction(filterPaketsByTime(pkt, alarms[j].ATime, alarms[j].ZTime), obj, ref conn);
                                    // With controlDopDevice on, a visit counts only if the extra
                                    // device acted during it. Otherwise every matched visit is
                                    // listed.
                                    if (controlDopDevice)
                                    {
                                        if (tinfo.numSensors > 0)
                                        {
                                            taskInfo.visitedPoints.Add(tinfo);
                                            goodPoints.Add(pointText);
                                        }
                                        else
                                        {
                                            if (!badPointsName.Contains(pointText))
                                                badPointsName.Add(pointText);
                                        }
                                    }
                                    else
                                        taskInfo.visitedPoints.Add(tinfo);
                                    break;
                                }
                                else
                                {
                                    // point2 is optional; entries without it are matched on point1
                                    // alone.
                                    if (way.pointsList[h].point2 != null)
                                    {
                                        if (way.pointsList[h].point2.userObject.Name.Trim() == pointText)
                                        {
                                            fmTaskWayPointsInfo tinfo = new fmTaskWayPointsInfo();
                                            tinfo.name = pointText;
                                            tinfo.inputTime = way.pointsList[h].point2.inTime;
                                            tinfo.outputTime = way.pointsList[h].point2.outTime;
                                            tinfo.realInputTime = alarms[j].ATime;
                                            tinfo.realOutputTime = alarms[j].ZTime;
                                            tinfo.numSensors = getDopDeviceCountAction(filterPaketsByTime(pkt, alarms[j].ATime, alarms[j].ZTime), obj, ref conn);
                                            if (controlDopDevice)
                                            {
                                                if (tinfo.numSensors > 0)
                                                {
                                                    taskInfo.visitedPoints.Add(tinfo);
                                                    goodPoints.Add(pointText);
                                                }
                                                else
                                                {
                                                    if (!badPointsName.Contains(pointText))
                                                        badPointsName.Add(pointText);
                                                }
                                            }
                                            else
                                                taskInfo.visitedPoints.Add(tinfo);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Stopping after the alarm loop drops the current route, so a stopped report
                    // never holds a half-built route.
                    if (needStopReport)
                    {
                        break;
                    }
                    // A name ends up with a missed-point alarm only if none of its visits had
                    // device activity. One confirmed visit cancels all unconfirmed ones. Each such
                    // alarm is dated at realStop.
                    for (int h = 0; h < badPointsName.Count; h++)
                    {
                        if (goodPoints.Contains(badPointsName[h]))
                            continue;
                        fmAlarms alarm = new fmAlarms();
                        alarm.AlarmText = "Не посещена точка " + badPointsName[h];
                        alarm.ATime = taskInfo.realStop;
                        alarm.Flag = fmAlarmTypeEnum.AT_WayTaskAlarm;
                        alarm.ObjectId = obj.Uid;
                        alarm.Priority = fmPriorityEnum.P_Serious;
                        alarm.SensorId = way.uid;
                        alarm.ZTime = taskInfo.realStop;
                        taskInfo.alarms.Add(alarm);
                        taskInfo.numAlarms = taskInfo.numAlarms + 1;
                    }
                    //Количество действий c датчиком
                    taskInfo.numSensorAction = getDopDeviceCountAction(pkt, obj, ref conn);
                    // The route-wide action count uses every packet in the route window, not only
                    // the point visits.
                    data.Add(taskInfo);
                }
            }
            catch (Exception E)
            {
                fmServer.OnError(E);
            }
            return data;
        }
    }
}
