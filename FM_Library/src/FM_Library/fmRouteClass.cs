/*
 * Stores a route as an ordered forward list and an optional return list of stops, each with
 * driving and standing minutes. It saves, loads, updates and deletes the route and its identifiers
 * in MySQL. It also turns the GPS packets of a tracked object into route alarms. checkOnAlarm
 * takes one packet at a time and keeps the trip state in private fields between calls; it writes
 * alarms to fm_alarms and their track points to the object's fm_a table through the start helpers,
 * continueAlarm and closeAlarm. getPostAlarms replays a whole packet list with the same rules on
 * local variables and returns alarm objects plus one report entry per trip. Both paths start a
 * trip when the object leaves the first stop of a line, pick a planned start from start_times,
 * check visiting order and lateness, and end the trip at the line's last stop or after 24 hours.
 */
using System;
using System.Data;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// The attribute puts every field into the serialized form, including the private live trip
    /// state. A copied instance therefore carries a half-finished trip with it.
    /// </summary>
    [Serializable]
    public class fmRouteClass
    {
        /// <summary>
        /// Key of the route row in fm_routes. save and load set it. It is written as id_route on
        /// stops, as route_uid on identifiers and as sensorid on every alarm this class creates, so
        /// it must be set before any of those run.
        /// </summary>
        public long uid;
        public string name = "";
        /// <summary>
        /// When true, checkOnAlarm opens a visit alarm for each stop the object is inside during a
        /// trip. getPostAlarms builds visit entries whether or not it is set. It is stored as 1 or
        /// 0 in show_in_event.
        /// </summary>
        public bool showInEvent = false;
        public List<UserObjAndDriving> stopList = new List<UserObjAndDriving>();
        public List<UserObjAndDriving> backStopList = new List<UserObjAndDriving>();
        /// <summary>
        /// Packet window. checkOnAlarm ignores packets before startTime or after endTime.
        /// getPostAlarms skips earlier packets and stops entirely at the first later one. With both
        /// left at MinValue every packet falls after endTime, so nothing is ever processed.
        /// </summary>
        public DateTime startTime = DateTime.MinValue;
        public DateTime endTime = DateTime.MinValue;
        /// <summary>
        /// Lateness tolerance in minutes. A late-departure or late-arrival alarm starts only when
        /// the packet time is strictly more than this many minutes past the planned time; exactly
        /// equal does not count.
        /// </summary>
        public int minDiffMinutes = 2;
        /// <summary>
        /// Persisted as bring_time by save and update and read back by load.
        /// </summary>
        public int bringTime = 10;

        /// <summary>
        /// Identifiers of the route, written to fm_elecidents by saveIdents and replaced from there
        /// by loadIdents.
        /// </summary>
        public List<fmElectroIdent> identsList = new List<fmElectroIdent>();

        /// <summary>
        /// True from the exit out of a line's first stop until the last stop of that line or the
        /// 24-hour reset. continueAlarm and closeAlarm do nothing while it is false, so every close
        /// must run before it is cleared.
        /// </summary>
        private bool wasStarted = false;
        /// <summary>
        /// Keys of open rows in fm_alarms, -1 when that alarm is not open. A start helper sets its
        /// key only after both of its inserts succeed, and every close site resets the key to -1
        /// straight after calling closeAlarm.
        /// </summary>
        private long routeAlarmId = -1;
        private long orderAlarmId = -1;
        private long trackAlarmId = -1;
        private long pointVisitAlarmId = -1;
        private UserObjectClass last_point = null;
        /// <summary>
        /// Index of the last stop the object was found in on the current line, or -1.
        /// getCurrentPointNum accepts only stops at this index or later, so during a trip a
        /// coordinate inside an earlier stop counts as outside every stop.
        /// </summary>
        private int lastPointNum = -1;
        /// <summary>
        /// Whether the previous processed packet lay inside a stop. A change from false to true is
        /// an entry, which triggers the order check. A change from true to false is an exit, which
        /// can start a trip and closes the visit and late-departure alarms.
        /// </summary>
        private bool lastCoordInPoint = false;
        /// <summary>
        /// Last packet and its coordinate id, updated only while a trip runs; the very first valid
        /// packet also seeds lastPacket. Closing on a correct entry or on an exit uses these
        /// values, so the alarm ends at the last point of the stretch it describes rather than at
        /// the current packet.
        /// </summary>
        private LanviNo.Terminal_Paket lastPacket = null;
        private long lastPacketCoordId = -1;
        /// <summary>
        /// Current direction: -1 unknown, 0 forward through stopList, 1 back through backStopList.
        /// getCurrentPointNum sets it as a side effect while no trip runs, and the finish
        /// turnaround switches it.
        /// </summary>
        private int isDirect = -1;

        private LanviNo.Terminal_Paket enterPointPacket = null;
        private long enterPointCoordId = -1;
        /// <summary>
        /// Time of the packet that started the trip, set by startTask. A later packet more than 24
        /// hours after it force-ends the trip.
        /// </summary>
        private DateTime startRouteTime = DateTime.MinValue;

        /// <summary>
        /// Planned departure picked from start_times when leaving the first stop. MinValue means no
        /// plan and switches off every lateness check.
        /// </summary>
        private DateTime planStartTime = DateTime.MinValue;
        /// <summary>
        /// Plan of the previous trip. Choosing the next plan skips a start time equal to it, so two
        /// trips in a row do not claim the same departure.
        /// </summary>
        private DateTime lastPlanStartTime = DateTime.MinValue;

        /// <summary>
        /// Departure times of day; only Hour and Minute are read and the date comes from elsewhere.
        /// When the nearest entry was already used, the entry at the next index is taken, so list
        /// order decides which departure counts as the following one.
        /// </summary>
        public List<DateTime> start_times = new List<DateTime>();


        /// <summary>
        /// Open lateness alarms: late departure from the current stop and late arrival at the next
        /// one. Both are written with the AT_RouteTimeAlarm flag and differ only in their text.
        /// </summary>
        private long lateFromPointAlarmId = -1;
        private long lateToPointAlarmId = -1;

        /// <summary>
        /// Leaves every field at its initializer. Route data is filled by load or by the caller.
        /// </summary>
        public fmRouteClass()
        {
  
        }

        /// <summary>
        /// Inserts a new route with its stops and identifiers. It returns null on success, the
        /// duplicate message when a route with this name already exists, or the connection-error
        /// message after logging any exception. On success uid holds the new key. A failure
        /// part-way leaves the rows already inserted in place.
        /// </summary>
        public string save()
        {
            // null is the success value; callers test for it rather than for an empty string.
            string err =null;
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.Parameters.AddWithValue("@name", name);
                // The name goes in as a parameter. @name stays on cmd and is reused by the insert
                // and the key lookup that follow.
                cmd.CommandText = "select count(name) from fm_routes where name=@name";
                MySqlDataReader dr = cmd.ExecuteReader();
                dr.Read();
                // COUNT comes back as a 64-bit integer, which the direct cast to long relies on.
                long cnt = (long)dr[0];
                dr.Close();
                if (cnt == 0)
                {
                    int shw = 0;
                    if (showInEvent) shw = 1;
                    // showInEvent is written as 1 or 0, matching how load reads it back.
                    cmd.CommandText = string.Format("insert into fm_routes (name, show_in_event, min_diff,bring_time) values(@name, {0},{1},{2})", shw,minDiffMinutes,bringTime);
                    cmd.ExecuteNonQuery();
                    // The count check found no row with this name before the insert, so the
                    // largest uid under the name is expected to be the row just inserted.
                    cmd.CommandText = "select max(uid) from fm_routes where name=@name";
                    dr = cmd.ExecuteReader();
                    dr.Read();
                    long lastUid = Convert.ToInt64(dr[0]);
                    dr.Close();
                    for (int i = 0; i < stopList.Count; i++)
                    {
                        cmd.CommandText = string.Format("insert into fm_stopping (id_route, id_userobject, serial_number, line, driving, time_standing) values({0},{1},'{2}',1,{3},{4})", lastUid, stopList[i].uoc.Uid, i + 1,stopList[i].driving,stopList[i].timeStanding);
                        cmd.ExecuteNonQuery();
                    }
                    for (int i = 0; i < backStopList.Count; i++)
                    {
                        cmd.CommandText = string.Format("insert into fm_stopping (id_route, id_userobject, serial_number, line, driving, time_standing) values({0},{1},'{2}',2,{3},{4})", lastUid, backStopList[i].uoc.Uid, i + 1, backStopList[i].driving, backStopList[i].timeStanding);
                        cmd.ExecuteNonQuery();
                    }
                    // uid must be set before saveIdents runs, because that method keys the
                    // identifier rows by this field.
                    uid = lastUid;
                    // The string it returns is dropped; identifier errors show up only through the
                    // OnError call inside saveIdents.
                    saveIdents(ref conn);
                }else 
					err = "Не может быть несколько маршрутов с одним номером!";
            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
                err = "Ошибка подключения к базе";
            }
            finally
            {
                conn.Close();
            }
            return err;
        }

        /// <summary>
        /// Inserts every entry of identsList under route_uid = uid on the caller's open connection,
        /// first creating fm_elecidents if it does not exist. It only inserts, so update deletes
        /// the old rows before calling it. It returns "" on success or the exception message, and
        /// rows inserted before a failure stay.
        /// </summary>
        public string saveIdents(ref MySqlConnection conn)
        {
            string ret = "";
            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                // Table creation runs on every call and does nothing when the table already
                // exists.
                cmd.CommandText = string.Format("create table if not exists fm_elecidents(route_uid bigint, ident_type int(4), ident_val varchar(10), index uid_idx(route_uid)) CHARACTER SET=utf8");
                cmd.ExecuteNonQuery();
                for (int i = 0; i < identsList.Count; i++)
                {
                    cmd.CommandText = string.Format("insert into fm_elecidents(route_uid, ident_type, ident_val) values({0},{1},@val)", uid, identsList[i].identType);
                    // Clearing first leaves exactly one @val on the reused command; adding the
                    // parameter again without clearing would duplicate it.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@val", identsList[i].val);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
                ret = excp.Message;
            }
            return ret;
        }

        /// <summary>
        /// Replaces identsList with the rows stored under uid. The list is reset before the query,
        /// so after a failure it holds only rows read before the error. Returns "" or the exception
        /// message.
        /// </summary>
        public string loadIdents(ref MySqlConnection conn)
        {
            string ret = "";
            identsList = new List<fmElectroIdent>();
            try
            {
                using (MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select * from fm_elecidents where route_uid={0}", uid), conn))
                {
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        fmElectroIdent ei = new fmElectroIdent();
                        ei.identType = Convert.ToInt32(dt.Rows[i]["ident_type"]);
                        ei.val = Convert.ToString(dt.Rows[i]["ident_val"]);
                        identsList.Add(ei);
                    }
                }
            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
                ret = excp.Message;
            }
            return ret;
        }

        /// <summary>
        /// Builds a route from the database on a fresh connection. It returns null when no
        /// fm_routes row has this uid, or after logging any exception. Stops come back in
        /// serial_number order, and each stop's user object is loaded through UserObjectClass.load
        /// on the same connection.
        /// </summary>
        public static fmRouteClass load(long uid)
        {
            fmRouteClass route = new fmRouteClass();
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandText = string.Format("select name, show_in_event, min_diff, bring_time from fm_routes where uid='{0}'",uid);
                MySqlDataReader dr = cmd.ExecuteReader();
                // Without a matching row the method returns null at this point; the finally block
                // still closes the connection.
                if (dr.HasRows == false) return null;
                dr.Read();
                route.uid = uid;
                route.name = dr[0].ToString();
                route.minDiffMinutes = Convert.ToInt32(dr[2]);
                route.bringTime = Convert.ToInt32(dr[3]);
                // Any stored value other than empty or "0" turns the flag on. For example, "1"
                // gives true and "0" gives false.
                if (dr[1].ToString().Length != 0 && dr[1].ToString() != "0") route.showInEvent = true;
                dr.Close();
                DataTable dt = new DataTable();
                // The inner join returns only stops whose user object still exists in
                // fm_userobjects, so a stop pointing at a removed object is left out of the list.
                MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select u.uid, s.driving, s.time_standing from fm_userobjects as u, fm_stopping as s where u.uid=s.id_userobject and id_route={0} and line=1 order by serial_number asc", uid), conn);
                using (da)
                {
                    da.Fill(dt);
                }

                UserObjectClass uo = new UserObjectClass();

                for (int i = 0; i < dt.Rows.Count; i++)
                {

                    uo = new UserObjectClass();
                    // The uid column is read with a direct cast, so it must arrive as a 64-bit
                    // integer.
                    uo.Uid = (long)dt.Rows[i][0];
                    uo.load(ref conn);
					UserObjAndDriving temp = new UserObjAndDriving();
					temp.uoc = uo;
					temp.driving = Convert.ToInt32(dt.Rows[i][1]);
					temp.timeStanding = Convert.ToInt32(dt.Rows[i][2]);
                    route.stopList.Add(temp);
                }

                // The rows are cleared before the second fill so that return-line rows are not
                // appended after the forward ones.
                dt.Clear();
                da = new MySqlDataAdapter(string.Format("select u.uid, s.driving, s.time_standing from fm_userobjects as u, fm_stopping as s where u.uid=s.id_userobject and id_route={0} and line=2 order by serial_number asc", uid), conn);
                using (da)
                {
                    da.Fill(dt);
                }
                for (int i = 0; i < dt.Rows.Count; i++)
                {

                    uo = new UserObjectClass();
                    uo.Uid = (long)dt.Rows[i][0];
                    uo.load(ref conn);
					UserObjAndDriving temp = new UserObjAndDriving();
					temp.uoc = uo;
					temp.driving = Convert.ToInt32(dt.Rows[i][1]);
					temp.timeStanding = Convert.ToInt32(dt.Rows[i][2]);
                    route.backStopList.Add(temp);
                }

                // Identifiers are read last, on the still-open connection; their error string is
                // not checked.
                route.loadIdents(ref conn);

            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
                route = null;
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return route;
        }

        /// <summary>
        /// Writes this instance over its row by uid. A route found under the same name blocks the
        /// write unless it is this route itself. Stops and identifiers are replaced by deleting all
        /// rows and inserting the current lists. Returns null on success, the duplicate message, or
        /// the connection-error message after logging.
        /// </summary>
        public string update()
        {
            string err = null;
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.Parameters.AddWithValue("@name", name);
                cmd.CommandText = "select uid from fm_routes where name=@name";
                MySqlDataReader dr = cmd.ExecuteReader();
                dr.Read();
                long res_uid=0;
                // When no route has this name, Read returns false and indexing the reader throws.
                // The empty catch turns that into res_uid 0, which means the name is free.
                try
                {
                    res_uid = (long)dr[0];
                }
                catch
                { 
                }
                dr.Close();
                // Example: renaming route 5 to a name held by route 7 gives res_uid 7, which is
                // neither 0 nor 5, so nothing is written and the duplicate message is returned.
                // Keeping route 5's own name gives 5 and the update goes ahead.
                if (res_uid == 0 || res_uid == uid)
                {
					int shw = 0;
					if(showInEvent) shw=1;
					cmd.CommandText = string.Format("update fm_routes set name=@name, show_in_event={0}, min_diff={2}, bring_time={3} where uid={1}", shw,uid,minDiffMinutes,bringTime);
					cmd.ExecuteNonQuery();
					// Every stop row of the route is deleted and written again from the lists, so
					// serial numbers are renumbered from 1 in the current list order.
					cmd.CommandText = string.Format("delete from fm_stopping where id_route={0}",uid);
					cmd.ExecuteNonQuery();
					for(int i=0;i<stopList.Count;i++)
					{
						cmd.CommandText = string.Format("insert into fm_stopping (id_route, id_userobject, serial_number,line,driving, time_standing) values({0},{1},'{2}',1,{3},{4})",uid,stopList[i].uoc.Uid,i+1,stopList[i].driving,stopList[i].timeStanding);
						cmd.ExecuteNonQuery();
					}
					for(int i=0;i<backStopList.Count;i++)
					{
						cmd.CommandText = string.Format("insert into fm_stopping (id_route, id_userobject, serial_number,line,driving, time_standing) values({0},{1},'{2}',2,{3},{4})",uid,backStopList[i].uoc.Uid,i+1,backStopList[i].driving,backStopList[i].timeStanding);
						cmd.ExecuteNonQuery();
					}
					// Old identifier rows are removed here because saveIdents only inserts.
					cmd.CommandText = string.Format("delete from fm_elecidents where route_uid={0}",uid);
                    cmd.ExecuteNonQuery();
                    saveIdents(ref conn);
				} else 
					err="Не может быть несколько маршрутов с одним номером!";
            }
            catch (Exception excp)
            {
                err = "Ошибка подключения к базе";
                fmServer.OnError(excp);
            }
            finally
            {
                conn.Close();
            }
            return err;
        }

        /// <summary>
        /// Removes the route row and its stop rows by uid. Returns null on success, or the
        /// connection-error message after logging the exception.
        /// </summary>
        public static string delete(long uid)
        {
            string err = null;
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandText = string.Format("delete from fm_routes where uid={0}",uid);
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("delete from fm_stopping where id_route={0}",uid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
                err = "Ошибка подключения к базе";
            }
            finally
            {
                conn.Close();
            }
            return err;
        }

        /// <summary>
        /// Processes one live packet of obj; coordId is the packet's stored coordinate id, used to
        /// anchor the start, track points and end of alarms. The fields hold a single trip, so one
        /// instance should receive one object's packets in time order. Returns Serious for a
        /// visiting-order violation, Information when a trip starts, and Normal otherwise.
        /// </summary>
        public fmPriorityEnum checkOnAlarm(ref MySqlConnection conn, LanviNo.Terminal_Paket tp, fmObject obj, long coordId)
        {
            fmPriorityEnum ret = fmPriorityEnum.P_Normal;
            // A packet with no GPS data, an invalid fix, or a time outside the window returns
            // Normal and changes no state, so it neither enters nor leaves a stop.
            if (tp.GPSData == null) 
            {
                return ret;
            }
            if (tp.GPSData.State != LanviNo.GPSstate.GPS_valid)
            {
                return ret;
            }

            if (tp.Time < startTime || tp.Time > endTime)
            {
                return ret;
            }

            // A trip still running more than 24 hours after startTask is ended without the finish
            // turnaround, and the packet is not checked against the stops.
            if (wasStarted)
            {
                if ((tp.Time - startRouteTime).TotalHours > 24)
                {
                    // All six closes run before wasStarted is cleared, because closeAlarm returns
                    // at once when no trip runs. Each key is set to -1 after its close.
                    closeAlarm(tp.Time, coordId, routeAlarmId, ref conn, obj);
                    routeAlarmId = -1;
                    closeAlarm(tp.Time, coordId, pointVisitAlarmId, ref conn, obj);
                    pointVisitAlarmId = -1;
                    closeAlarm(tp.Time, coordId, orderAlarmId, ref conn, obj);
                    orderAlarmId = -1;
                    closeAlarm(tp.Time, coordId, trackAlarmId, ref conn, obj);
                    trackAlarmId = -1;
                    closeAlarm(tp.Time, coordId, lateFromPointAlarmId, ref conn, obj);
                    lateFromPointAlarmId = -1;
                    closeAlarm(tp.Time, coordId, lateToPointAlarmId, ref conn, obj);
                    lateToPointAlarmId = -1;
                    // Keeping this trip's plan in lastPlanStartTime makes the next start skip the
                    // same departure time.
                    lastPlanStartTime = planStartTime;
                    planStartTime = DateTime.MinValue;

                    last_point = null;
                    lastPointNum = -1;
                    wasStarted = false;
                    isDirect = -1;
                    return ret;
                }
            }

            // The first valid packet seeds lastPacket, so the later closes that read
            // lastPacket.Time find a value.
            if (lastPacket == null) lastPacket = tp;
            
            // Returns the index of the matched stop on the current line, or -1 when the packet is
            // outside every candidate. With no trip running the call can also set isDirect.
            int point_num = getCurrentPointNum(tp.GPSData.Latitude, tp.GPSData.Longitude);
            if (point_num != -1)
            {
                // The order check runs only on entering a stop during a trip after a known stop;
                // staying inside a stop does not repeat it. Example: lastPointNum 1 and entering
                // stop 3 skips stop 2, which raises or continues the alarm. Entering stop 2 is the
                // expected step and closes an open order alarm.
                if( wasStarted && lastPointNum != -1 && lastCoordInPoint == false)
                {
                    if (point_num != lastPointNum+1)
                    {
                        if (orderAlarmId == -1)
                        {
                            string alarmText = "Нарушение последовательности посещения";
                            // With isDirect -1 neither branch applies and the plain text is kept.
                            if(isDirect==0)
                                alarmText = "Нарушение последовательности посещения "+string.Format("({0} -> {1})",stopList[lastPointNum].uoc.Name,stopList[point_num].uoc.Name);
                            if (isDirect == 1)
                                alarmText = "Нарушение последовательности посещения " + string.Format("({0} -> {1})", backStopList[lastPointNum].uoc.Name, backStopList[point_num].uoc.Name);
                            startOrderAlarm(tp.Time, coordId, ref conn, alarmText,obj);
                        }
                        else continueAlarm(ref conn, coordId, orderAlarmId, tp.Time, obj);
                        // Every out-of-order entry returns Serious, including one that only
                        // continues an alarm already open.
                        ret = fmPriorityEnum.P_Serious;
                        
                    }
                    else
                    {
                        if (orderAlarmId != -1)
                        {
                            // The alarm is closed at the last packet recorded before this correct
                            // entry, not at the entry itself.
                            closeAlarm(lastPacket.Time, lastPacketCoordId, orderAlarmId, ref conn, obj);
                            orderAlarmId = -1;
                        }
                    }
                }


                if (wasStarted)
                {
                    try
                    {
                        // Planned departure from this stop is plan start + minutes to reach it +
                        // its standing time. Example: driving 0, 10, 15 and standing 2, 5, 3 with
                        // a plan at 08:00 put arrival at stop 1 at +12 and departure at +17
                        // (08:17). With minDiffMinutes 2, a packet still inside at 08:20 opens the
                        // alarm, but one at 08:19 does not.
                        if (planStartTime != DateTime.MinValue)
                        {
                            int curTime = getTimeToPoint(isDirect, point_num);
                            DateTime cur_planTime = planStartTime.AddMinutes(curTime+getPointStopTime(isDirect, point_num));
                            if (tp.Time > cur_planTime && (tp.Time - cur_planTime).TotalMinutes > minDiffMinutes)
                            {
                                if (lateFromPointAlarmId == -1)
                                {
                                    string alarmText = "Опоздание убытия из точки маршрута ";

                                    if (isDirect == 0)
                                        alarmText = "Опоздание убытия из точки маршрута " + stopList[point_num].uoc.Name;
                                    if (isDirect == 1)
                                        alarmText = "Опоздание убытия из точки маршрута " + backStopList[point_num].uoc.Name;

                                    startLateFromPointAlarm(tp.Time, coordId, ref conn, alarmText, obj);
                                }
                                else continueAlarm(ref conn, coordId, lateFromPointAlarmId, tp.Time, obj);
                            }
                        }
                    }
                    catch(Exception excp)
                    {
                        // Index and database errors in the late-departure check are logged, and
                        // the rest of the packet is still processed.
                        fmServer.AddToLog(string.Format("late from"));
                        fmServer.OnError(excp);
                    }

                    // Reaching any stop ends an open late-arrival alarm at this packet.
                    if (planStartTime != DateTime.MinValue)
                    {
                       if (lateToPointAlarmId != -1)
                        {
                            closeAlarm(tp.Time, coordId, lateToPointAlarmId, ref conn, obj);
                            lateToPointAlarmId = -1;
                        }
                    }

                    // The visit alarm lasts as long as the object stays inside; each further
                    // packet inside adds a track point to it.
                    if (showInEvent)
                    {
                        if (pointVisitAlarmId == -1)
                        {

                            string alarmText = "Посещение точки маршрута ";

                            if (isDirect == 0)
                                alarmText = "Посещение точки маршрута " + stopList[point_num].uoc.Name;
                            if (isDirect == 1)
                                alarmText = "Посещение точки маршрута " + backStopList[point_num].uoc.Name;


                            startVisitPointAlarm(tp.Time, coordId, ref conn, alarmText, obj);
                        }
                        else continueAlarm(ref conn, coordId, pointVisitAlarmId, tp.Time, obj);
                    }
                }
                

                // isDirect_cur keeps the direction from before the finish reset below, because the
                // reset sets isDirect to -1 and the turnaround still needs the old value.
                bool isFinish = false;
                int isDirect_cur = isDirect;
                if (wasStarted)
                {
                    //isDirect == 0 -> туда , isDirect == 1 обратно
                    int lastPointNumOnLine = stopList.Count-1;
                    if (isDirect == 1) lastPointNumOnLine = backStopList.Count-1;

                    
                    // Entering the last index of the current line finishes the trip. For example,
                    // a forward list of 4 stops finishes on entering index 3. The closes run while
                    // wasStarted is still true, then the trip state is cleared.
                    if (point_num == lastPointNumOnLine)
                    {
                        closeAlarm(tp.Time, coordId, routeAlarmId, ref conn, obj);
                        routeAlarmId = -1;
                        closeAlarm(tp.Time, coordId, pointVisitAlarmId, ref conn, obj);
                        pointVisitAlarmId = -1;
                        closeAlarm(tp.Time, coordId, orderAlarmId, ref conn, obj);
                        orderAlarmId = -1;
                        closeAlarm(tp.Time, coordId, trackAlarmId, ref conn, obj);
                        trackAlarmId = -1;
                        closeAlarm(tp.Time, coordId, lateFromPointAlarmId, ref conn, obj);
                        lateFromPointAlarmId = -1;
                        closeAlarm(tp.Time, coordId, lateToPointAlarmId, ref conn, obj);
                        lateToPointAlarmId = -1;
                        lastPlanStartTime = planStartTime;
                        planStartTime = DateTime.MinValue;

                        last_point = null;
                        lastPointNum = -1;
                        wasStarted = false;
                        isDirect = -1;
                        isFinish = true;

                    }
                }
                // These are set even after a finish, so lastPointNum becomes the finishing stop
                // and the next packet outside counts as an exit from it.
                lastCoordInPoint = true;
                lastPointNum = point_num;


                try
                {
                    // Turnaround: when the finishing stop is the same user object as the first
                    // stop of the other line, the state moves to stop 0 of that line with the new
                    // direction, so leaving the stop starts the return trip. Otherwise isDirect
                    // stays -1, and a new trip needs a fresh entry into a first stop. Exceptions
                    // in this block are ignored.
                    if (isFinish) //если пришел в конечную точку меняем все направления на нужные
                    {
                        if (isDirect_cur == 0)
                        {
                            if (backStopList.Count > 0)
                            {
                                if (stopList[point_num].uoc.Uid == backStopList[0].uoc.Uid)
                                {
                                    lastPointNum = 0;
                                    isDirect = 1;
                                }
                            }
                        }
                        if (isDirect_cur == 1)
                        {
                            if (backStopList[point_num].uoc.Uid == stopList[0].uoc.Uid)
                            {
                                lastPointNum = 0;
                                isDirect = 0;
                            }
                        }

                        isFinish = false;
                    }
                }
                catch
                {

                }
            }
            else
            {
                // Exit from a stop: the previous packet was inside one and a stop index is known.
                if (lastPointNum != -1 && lastCoordInPoint)
                {
                    // Only leaving stop 0 of a line can start a trip. The start text adds the
                    // line's first and last stop names when the direction is known.
                    if (lastPointNum == 0)
                    {
                        if (wasStarted == false)
                        {
                            string al_text = "Выход на маршрут " + name;
                            if (isDirect == 0)
                                al_text = "Выход на маршрут " + name + string.Format(" ({0} - {1})", stopList[0].uoc.Name, stopList[stopList.Count - 1].uoc.Name);
                            if (isDirect == 1)
                                al_text = "Выход на маршрут " + name + string.Format(" ({0} - {1})", backStopList[0].uoc.Name, backStopList[backStopList.Count - 1].uoc.Name);
                            startTask(tp.Time, coordId, ref conn, al_text, obj);
                            ret = fmPriorityEnum.P_Information;
                            wasStarted = true;
                        }

                        // This runs on every exit from stop 0 during a trip, not only right after
                        // the start, so the plan is picked again each time.
                        if (wasStarted)
                        {
                            try
                            {
                                // Start times are placed on today's UTC date from DateTime.UtcNow
                                // and compared with tp.Time in hours; 500 hours is the largest
                                // distance accepted. Example: entries 08:00 and 09:30 with an exit
                                // at 09:20 give 1.33 h and 0.17 h, so 09:30 is chosen. If 09:30
                                // was the previous trip's plan, the entry after it is used, or
                                // MinValue when there is none, which turns lateness checks off.
                                DateTime cur = DateTime.UtcNow;
                                int nearest = -1;
                                double min_dif = 500.0;
                                for (int j = 0; j < start_times.Count; j++)
                                {
                                    DateTime d = new DateTime(cur.Year, cur.Month, cur.Day, start_times[j].Hour, start_times[j].Minute, 0);
                                    double dif = (d - tp.Time).TotalHours;
                                    if (tp.Time > d) dif = (tp.Time - d).TotalHours;
                                    if (dif < min_dif)
                                    {
                                        min_dif = dif;
                                        nearest = j;
                                    }
                                }

                                if (nearest != -1)
                                {
                                    DateTime dd = new DateTime(cur.Year, cur.Month, cur.Day, start_times[nearest].Hour, start_times[nearest].Minute, 0);
                                    if (dd == lastPlanStartTime)
                                    {
                                        if (nearest + 1 < start_times.Count)
                                        {
                                            dd = new DateTime(cur.Year, cur.Month, cur.Day, start_times[nearest + 1].Hour, start_times[nearest + 1].Minute, 0);
                                            planStartTime = dd;
                                        }
                                        else planStartTime = DateTime.MinValue;
                                    }
                                    else planStartTime = dd;
                                }
                            }
                            catch (Exception excp)
                            {
                                fmServer.AddToLog(string.Format("start reis"));
                                fmServer.OnError(excp);
                            }
                        }
                    }

                    // Leaving the stop closes its visit and late-departure alarms at this packet's
                    // time but at the last coordinate recorded during the trip.
                    if (pointVisitAlarmId != -1 && wasStarted)
                    {
                        closeAlarm(tp.Time, lastPacketCoordId, pointVisitAlarmId, ref conn, obj);
                        pointVisitAlarmId = -1;
                    }

                    if (lateFromPointAlarmId != -1 && wasStarted)
                    {
                        closeAlarm(tp.Time, lastPacketCoordId, lateFromPointAlarmId, ref conn, obj);
                        lateFromPointAlarmId = -1;
                    }
                }
                // This catches a visit alarm still open on any other packet outside a stop. The
                // key is cleared even when closeAlarm did nothing because no trip runs.
                if (pointVisitAlarmId != -1)
                {
                    closeAlarm(lastPacket.Time, lastPacketCoordId, pointVisitAlarmId, ref conn, obj);
                    pointVisitAlarmId = -1;
                }

                try
                {
                    if (wasStarted)
                    {
                        if (planStartTime != DateTime.MinValue)
                        {
                            // Planned arrival at the next stop is plan start + getTimeToPoint for
                            // that stop. With the example route and a plan at 08:00, stop 2 is due
                            // at +32 (08:32). A packet still outside at 08:35 is 3 minutes late,
                            // more than 2, and opens the late-arrival alarm.
                            int curTime = getTimeToPoint(isDirect, lastPointNum+1);
                            DateTime cur_planTime = planStartTime.AddMinutes(curTime);
                            if (tp.Time > cur_planTime && (tp.Time - cur_planTime).TotalMinutes > minDiffMinutes)
                            {
                                if(lateToPointAlarmId == -1)
                                {
                                    string alarmText = "Опоздание прибытия в точку маршрута ";

                                    if(isDirect==0)
                                        alarmText = "Опоздание прибытия в точку маршрута " + stopList[lastPointNum+1].uoc.Name;
                                    if (isDirect == 1)
                                        alarmText = "Опоздание прибытия в точку маршрута " + backStopList[lastPointNum+1].uoc.Name;

                                    startLateToPointAlarm(tp.Time, coordId, ref conn, alarmText, obj);
                                }
                                else continueAlarm(ref conn, coordId, lateToPointAlarmId, tp.Time, obj);
                            }
                        }
                    }
                }
                catch(Exception excp)
                {
                    fmServer.AddToLog(string.Format("LateTo"));
                    fmServer.OnError(excp);
                }

                // Marks this packet as outside, so the next packet inside counts as an entry.
                lastCoordInPoint = false;
            }

            // While a trip runs, every processed packet adds a track point to the trip alarm and
            // to an open order alarm, then becomes lastPacket for later closes.
            if (wasStarted)
            {
                if (routeAlarmId != -1)
                    continueAlarm(ref conn, coordId, routeAlarmId, tp.Time, obj);

                if (orderAlarmId != -1)
                    continueAlarm(ref conn, coordId, orderAlarmId, tp.Time, obj);

                lastPacketCoordId = coordId;
                lastPacket = tp;
            }

            return ret;
        }

        /// <summary>
        /// Minutes from the plan start to arrival at stop stopIndex: the driving plus standing of every
        /// earlier stop, plus the driving of that stop. Returns 0 when dir is neither 0 nor 1. stopIndex
        /// must be a valid index of the chosen list.
        /// </summary>
        private int getTimeToPoint(int dir, int stopIndex)
        {
            int ret = 0;

            if (dir == 0)
            {

                // Example: driving 0, 10, 15 and standing 2, 5, 3 with stopIndex 2 give
                // (0+2)+(10+5)+15 = 32; stopIndex 0 gives only the driving of stop 0.
                for (int i = 0; i < stopIndex; i++)
                    ret += stopList[i].driving + stopList[i].timeStanding;

                ret += stopList[stopIndex].driving;
            }

            if (dir == 1)
            {

                for (int i = 0; i < stopIndex; i++)
                    ret += backStopList[i].driving + backStopList[i].timeStanding;

                ret += backStopList[stopIndex].driving;

            }

            return ret;
        }

        /// <summary>
        /// Standing minutes at stop stopIndex of the given direction. Returns 0 when dir is neither 0 nor
        /// 1.
        /// </summary>
        private int getPointStopTime(int dir, int stopIndex)
        {
            int ret = 0;
            if (dir == 0)
            {
                ret = stopList[stopIndex].timeStanding;
            }
            if (dir == 1)
            {
                ret = backStopList[stopIndex].timeStanding;
            }
            return ret;

        }

        private void insertIntoTabloTable(fmObject obj, int curr_num, DateTime inTime, double avgSpeed, ref MySqlConnection conn)
        {
        }
        
        /// <summary>
        /// Finds the stop a coordinate lies in through pointInUserObject. During a trip it scans
        /// the current line and returns the first containing stop with index at least lastPointNum;
        /// for example, inside stops 1 and 3 with lastPointNum 2 returns 3. With no trip it tests
        /// only each line's first stop, forward first, and stores the direction in isDirect, so a
        /// point inside both first stops counts as forward.
        /// </summary>
        private int getCurrentPointNum(double lat, double lon)
        {
            int pointNum = -1;
            if (wasStarted)
            {
                if (isDirect == 0)
                {
                    for (int i = 0; i < stopList.Count; i++)
                    {
                        if (stopList[i].uoc.pointInUserObject(lat, lon))
                        {
                            if (i >= lastPointNum)
                            {
                                pointNum = i;
                                break;
                            }
                        }
                    }
                }
                if (isDirect == 1)
                {
                    for (int i = 0; i < backStopList.Count; i++)
                    {
                        if (backStopList[i].uoc.pointInUserObject(lat, lon))
                        {
                            if (i >= lastPointNum)
                            {
                                pointNum = i;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (stopList[0].uoc.pointInUserObject(lat, lon))
                {
                    pointNum = 0;
                    isDirect = 0;
                }
                else
                {
                    if (backStopList.Count > 0)
                    {
                        if (backStopList[0].uoc.pointInUserObject(lat, lon))
                        {
                            pointNum = 0;
                            isDirect = 1;
                        }
                    }
                }
            }
            
            
            return pointNum;
        }

		/// <summary>
		/// Runs the same search as getCurrentPointNum on state passed in by the caller, so
		/// getPostAlarms can replay with its locals. The chosen direction comes back through
		/// _isDirect instead of the field.
		/// </summary>
		private int getPostCurrentPointNum(double lat, double lon,bool _wasStarted, ref int _isDirect, int _lastPointNum)
        {
            int pointNum = -1;
            if (_wasStarted)
            {
                if (_isDirect == 0)
                {
                    for (int i = 0; i < stopList.Count; i++)
                    {
                        if (stopList[i].uoc.pointInUserObject(lat, lon))
                        {
                            if (i >= _lastPointNum)
                            {
                                pointNum = i;
                                break;
                            }
                        }
                    }
                }
                if (_isDirect == 1)
                {
                    for (int i = 0; i < backStopList.Count; i++)
                    {
                        if (backStopList[i].uoc.pointInUserObject(lat, lon))
                        {
                            if (i >= _lastPointNum)
                            {
                                pointNum = i;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (stopList[0].uoc.pointInUserObject(lat, lon))
                {
                    pointNum = 0;
					_isDirect = 0;
                }
                else
                {
                    if (backStopList.Count > 0)
                    {
                        if (backStopList[0].uoc.pointInUserObject(lat, lon))
                        {
                            pointNum = 0;
                            _isDirect = 1;
                        }
                    }
                }
            }


            return pointNum;
        }

        /// <summary>
        /// Opens the trip alarm. It inserts an fm_alarms row with the coordinate as aend,
        /// Information priority, the AT_RouteTask flag and the route uid as sensorid, reads the new
        /// key, then writes the first track point into the object's fm_a table named by IMEI.
        /// routeAlarmId and startRouteTime change only when every step succeeds; errors are logged.
        /// </summary>
        private void startTask(DateTime EvTime, long CoordId, ref MySqlConnection conn, string al_text,fmObject obj)
        {
            try
            {

                string qr = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmText,{2},{3},{4})";
				qr = string.Format(qr, obj.Uid, CoordId, (int)fmPriorityEnum.P_Information, (int)fmAlarmTypeEnum.AT_RouteTask,uid);
				MySqlCommand cmd = new MySqlCommand(qr, conn);
				cmd.Parameters.AddWithValue("@alarmText", al_text);
				cmd.ExecuteNonQuery();
				// LAST_INSERT_ID is kept per connection, so it has to run on the same connection
				// right after the insert.
				cmd.CommandText = "select LAST_INSERT_ID()";
				long alarmId = Convert.ToInt64(cmd.ExecuteScalar());

				qr = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
				qr = string.Format(qr,obj.IMEI, alarmId,CoordId, EvTime.ToString(fmServer.DateTimeFormat));
				cmd.CommandText = qr;
				cmd.ExecuteNonQuery();
				routeAlarmId = alarmId;
                startRouteTime = EvTime;
            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
            }
        }
        /// <summary>
        /// Makes the same two inserts for a visiting-order alarm, with Serious priority and the
        /// AT_RouteOrderAlarm flag. If it fails, orderAlarmId stays -1 and the next out-of-order
        /// entry tries to open the alarm again.
        /// </summary>
        private void startOrderAlarm(DateTime EvTime, long CoordId, ref MySqlConnection conn, string al_text, fmObject obj)
        {
            try
            {

                string qr = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmText,{2},{3},{4})";
                qr = string.Format(qr, obj.Uid, CoordId, (int)fmPriorityEnum.P_Serious, (int)fmAlarmTypeEnum.AT_RouteOrderAlarm, uid);
                MySqlCommand cmd = new MySqlCommand(qr, conn);
                cmd.Parameters.AddWithValue("@alarmText", al_text);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                long alarmId = Convert.ToInt64(cmd.ExecuteScalar());

                qr = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                qr = string.Format(qr, obj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                cmd.CommandText = qr;
                cmd.ExecuteNonQuery();
                orderAlarmId = alarmId;
            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
            }
        }

        /// <summary>
        /// Makes the same two inserts for a stop-visit alarm, with Information priority and the
        /// AT_RouteVisitPoint flag, and stores the key in pointVisitAlarmId.
        /// </summary>
        private void startVisitPointAlarm(DateTime EvTime, long CoordId, ref MySqlConnection conn, string al_text, fmObject obj)
        {
            try
            {

                string qr = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmText,{2},{3},{4})";
                qr = string.Format(qr, obj.Uid, CoordId, (int)fmPriorityEnum.P_Information, (int)fmAlarmTypeEnum.AT_RouteVisitPoint, uid);
                MySqlCommand cmd = new MySqlCommand(qr, conn);
                cmd.Parameters.AddWithValue("@alarmText", al_text);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                long alarmId = Convert.ToInt64(cmd.ExecuteScalar());

                qr = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                qr = string.Format(qr, obj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                cmd.CommandText = qr;
                cmd.ExecuteNonQuery();
                pointVisitAlarmId = alarmId;
            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
            }
        }


        /// <summary>
        /// Makes the same two inserts for a late-departure alarm, with the AT_RouteTimeAlarm flag,
        /// and stores the key in lateFromPointAlarmId.
        /// </summary>
        private void startLateFromPointAlarm(DateTime EvTime, long CoordId, ref MySqlConnection conn, string al_text, fmObject obj)
        {
            try
            {

                string qr = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmText,{2},{3},{4})";
                qr = string.Format(qr, obj.Uid, CoordId, (int)fmPriorityEnum.P_Information, (int)fmAlarmTypeEnum.AT_RouteTimeAlarm, uid);
                MySqlCommand cmd = new MySqlCommand(qr, conn);
                cmd.Parameters.AddWithValue("@alarmText", al_text);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                long alarmId = Convert.ToInt64(cmd.ExecuteScalar());

                qr = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                qr = string.Format(qr, obj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                cmd.CommandText = qr;
                cmd.ExecuteNonQuery();
                lateFromPointAlarmId = alarmId;
            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
            }
        }

        /// <summary>
        /// Makes the same two inserts for a late-arrival alarm. It shares the AT_RouteTimeAlarm
        /// flag with late departure, so only the text tells the two apart in fm_alarms.
        /// </summary>
        private void startLateToPointAlarm(DateTime EvTime, long CoordId, ref MySqlConnection conn, string al_text, fmObject obj)
        {
            try
            {

                string qr = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},@alarmText,{2},{3},{4})";
                qr = string.Format(qr, obj.Uid, CoordId, (int)fmPriorityEnum.P_Information, (int)fmAlarmTypeEnum.AT_RouteTimeAlarm, uid);
                MySqlCommand cmd = new MySqlCommand(qr, conn);
                cmd.Parameters.AddWithValue("@alarmText", al_text);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                long alarmId = Convert.ToInt64(cmd.ExecuteScalar());

                qr = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                qr = string.Format(qr, obj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                cmd.CommandText = qr;
                cmd.ExecuteNonQuery();
                lateToPointAlarmId = alarmId;
            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
            }
        }

        /// <summary>
        /// Appends one track point (alarm key, coordinate id, formatted time) to the object's fm_a
        /// table. It does nothing when no trip runs, and errors are only logged.
        /// </summary>
        private void continueAlarm(ref MySqlConnection conn, long CoordId, long alarmId, DateTime EvTime,fmObject obj)
        {
            if (!wasStarted) return;
            try
            {
                string qr = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                qr = string.Format(qr, obj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                MySqlCommand cmd = new MySqlCommand(qr, conn);
                cmd.ExecuteNonQuery();
            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
            }
        }

        /// <summary>
        /// Ends an alarm by setting zend to the coordinate id and writing a final track point. It
        /// does nothing for key -1 or when no trip runs, which is why callers close before clearing
        /// wasStarted. It reopens the connection if it is closed.
        /// </summary>
        public void closeAlarm(DateTime EvTime, long CoordId, long alarmId, ref MySqlConnection conn, fmObject obj)
        {
            if (alarmId == -1 || !wasStarted) return;
            try
            {
                if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
                string qr = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarmId);
                MySqlCommand cmd = new MySqlCommand(qr, conn);
                cmd.ExecuteNonQuery();
                qr = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                qr = string.Format(qr,obj.IMEI, alarmId,CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                cmd.CommandText = qr;
                cmd.ExecuteNonQuery();
            }
            catch (Exception excp)
            {
                fmServer.OnError(excp);
            }
        }


        /// <summary>
        /// Replays a recorded packet list for obj and returns the resulting alarm objects sorted by
        /// time; it runs no SQL itself. inf receives one fmRouteReportInfo per trip with planned
        /// and actual times, direction, alarms and visited stops. Beyond the live rules, it adds a
        /// speed alarm above 60 and records when the object first reached the first stop.
        /// </summary>
        public List<fmAlarms> getPostAlarms(List<LanviNo.Terminal_Paket> pkts,fmObject obj, out List<fmRouteReportInfo> inf)
        {
            List<fmAlarms> retList = new List<fmAlarms>();
            inf = new List<fmRouteReportInfo>();
            List<LanviNo.Terminal_Paket> pkts2 = new List<LanviNo.Terminal_Paket>();

            pkts2 = pkts;

            // These locals hide the same-named fields inside this method. The keys here only mark
            // whether the matching fmAlarms object is open (1) or not (-1).
            bool wasStarted = false;
            long orderAlarmId = -1;
            long visitPointAlarmId = -1;
            long lateFromPointAlarmId = -1;
            long lateToPointAlarmId = -1;

            int lastPointNum = -1;
            bool lastCoordInPoint = false;
            LanviNo.Terminal_Paket lastPacket = null;
            int isDirect = -1;
            DateTime planStartTime = DateTime.MinValue;
            DateTime lastPlanStartTime = DateTime.MinValue;
            fmAlarms routeAlarm = null;
            fmAlarms pointAlarm = null;
            fmAlarms orderAlarm = null;
            fmAlarms speedAlarm = null;
            fmAlarms lateToAlarm = null;
            fmAlarms lateFromAlarm = null;
            // Time the object first entered stop 0 before a start. It is copied to the trip
            // alarm's podachaTime and reported as arriveInFirstPointTime.
            DateTime lastPodachaTime = DateTime.MinValue;
            // Report entry for the current trip. A new one is created at each trip start and added
            // to inf when the trip is closed.
            fmRouteReportInfo lastInfo = new fmRouteReportInfo();
			try{
            // Index of the last packet with a valid fix, found by stepping back from the end;
            // reaching it closes everything still open. Example: with 10 packets whose last two
            // are invalid, the result is 7. Index 0 is never checked.
            int lastGoodIdx = pkts2.Count - 1;
            while (lastGoodIdx > 0 && (pkts2[lastGoodIdx].GPSData == null || pkts2[lastGoodIdx].GPSData.State != LanviNo.GPSstate.GPS_valid)) lastGoodIdx--;
            for (int i = 0; i < pkts2.Count; i++)
            {
                LanviNo.Terminal_Paket pkt = pkts2[i];

                if (pkt.GPSData == null) continue;
                if (pkt.GPSData.State != LanviNo.GPSstate.GPS_valid) continue;
                // Packets before startTime are skipped. The end of the window is handled below by
                // closing and stopping instead.
                if (pkt.Time < startTime) continue;

                bool mustClose = false;
                // A trip whose start alarm is more than 24 hours older than this packet is
                // force-closed, and its text is marked accordingly.
                if (routeAlarm != null)
                {
                    if ((pkt.Time - routeAlarm.ATime).TotalHours > 24)
                        mustClose = true;
                }

                // A packet past endTime or a forced close completes every open entry, and break
                // ends the loop, so no later packet in the list is replayed. The visit and trip
                // entries end at this packet; the others end at lastPacket's time.
                if (pkt.Time > endTime || mustClose==true)
                {
                    visitPointAlarmId = -1;
                    // The first-stop arrival time is cleared as well, so it cannot carry over into
                    // another trip.
                    lastPodachaTime = DateTime.MinValue;
                    if (pointAlarm != null)
                    {
                        pointAlarm.ZTime = pkt.Time;
                        retList.Add(pointAlarm);
                        lastInfo.visitedPoints.Add(pointAlarm);
                        pointAlarm = null;
                    }

                    orderAlarmId = -1;

                    if (orderAlarm != null)
                    {
                        orderAlarm.ZTime = lastPacket.Time;
                        retList.Add(orderAlarm);
                        lastInfo.alarms.Add(orderAlarm);
                        orderAlarm = null;
                    }

                    if (speedAlarm != null)
                    {
                        speedAlarm.ZTime = lastPacket.Time;
                        retList.Add(speedAlarm);
                        lastInfo.alarms.Add(speedAlarm);
                        speedAlarm = null;
                    }

                    if (lateFromAlarm != null)
                    {
                        lateFromAlarm.ZTime = lastPacket.Time;
                        retList.Add(lateFromAlarm);
                        lastInfo.alarms.Add(lateFromAlarm);
                        lateFromAlarm = null;
                    }

                    if (lateToAlarm != null)
                    {
                        lateToAlarm.ZTime = lastPacket.Time;
                        retList.Add(lateToAlarm);
                        lastInfo.alarms.Add(lateToAlarm);
                        lateToAlarm = null;
                    }

                    lastPointNum = -1;
                    wasStarted = false;
                    lastPlanStartTime = planStartTime;
                    planStartTime = DateTime.MinValue;

                    // The trip entry is completed and the report filled only when a trip was
                    // running. The direction text names the forward line unless isDirect is 1.
                    if (routeAlarm != null)
                    {
                        routeAlarm.Flag = fmAlarmTypeEnum.AT_RouteTask;
                        routeAlarm.ObjectId = obj.Uid;
                        routeAlarm.Priority = fmPriorityEnum.P_Information;
                        routeAlarm.SensorId = uid;
                        routeAlarm.ZTime = pkt.Time;
                        if(mustClose) routeAlarm.AlarmText = routeAlarm.AlarmText+" (Принудительное закрытие)";
                        retList.Add(routeAlarm);
                        lastInfo.begTime = routeAlarm.ATime;
                        string direction = string.Format("{0} -> {1}", stopList[0].uoc.Name, stopList[stopList.Count - 1].uoc.Name);
                        if (isDirect == 1)
                        {
                            direction = string.Format("{0} -> {1}", backStopList[0].uoc.Name, backStopList[backStopList.Count - 1].uoc.Name);
                        }
                        lastInfo.direction = direction;

                        lastInfo.endTime = routeAlarm.ZTime;
                        lastInfo.objId = obj.Uid;
                        lastInfo.objName = obj.Name;
                        lastInfo.routeId = uid;
                        lastInfo.routeName = name;
                        lastInfo.arriveInFirstPointTime = routeAlarm.podachaTime;
                        inf.Add(lastInfo);

                        routeAlarm = null;
                    }
                    
                    
                    isDirect = -1;
                    break;
                }

                // The first valid packet seeds lastPacket, which the closes below read.
                if (lastPacket == null) lastPacket = pkt;
                //проверяем не на скорости ли мы
                if (wasStarted)
                {
                    // During a trip, speed above 60 opens one speed alarm naming the segment from
                    // the last stop to the next. The first packet at or below 60 completes it at
                    // lastPacket's time, which is the last fast packet.
                    if (pkt.GPSData.Speed > 60)
                    {
                        if (speedAlarm == null)
                        {
                            speedAlarm = new fmAlarms();
                            speedAlarm.ATime = pkt.Time;
                            string direction = "";
                            if (isDirect != 1)
                                direction = string.Format("{0} - {1}", stopList[lastPointNum].uoc.Name, stopList[lastPointNum + 1].uoc.Name);
                            if (isDirect == 1)
                            {
                                direction = string.Format("{0} - {1}", backStopList[lastPointNum].uoc.Name, backStopList[lastPointNum + 1].uoc.Name);
                            }

                            speedAlarm.AlarmText = "Превышение скорости 60 км/ч (Участок "+string.Format("{0})",direction);
                            speedAlarm.Flag = fmAlarmTypeEnum.AT_RouteOrderAlarm;
                            speedAlarm.ObjectId = obj.Uid;
                            speedAlarm.Priority = fmPriorityEnum.P_Information;
                            speedAlarm.SensorId = uid;
                        }


                    }
                    else
                    {
                        if (speedAlarm != null)
                        {
                            speedAlarm.ZTime = lastPacket.Time;
                            retList.Add(speedAlarm);
                            lastInfo.alarms.Add(speedAlarm);
                            speedAlarm = null;
                        }
                    }

                }
                
                // The direction chosen at a first stop comes back through ref isDirect.
                int point_num = getPostCurrentPointNum(pkt.GPSData.Latitude, pkt.GPSData.Longitude,wasStarted, ref isDirect, lastPointNum);
                if (point_num != -1)
                {
                    // Uses the same entry-order rule as checkOnAlarm. A correct next entry
                    // completes an open order entry at lastPacket's time.
                    if (wasStarted && lastPointNum != -1 && lastCoordInPoint == false)
                    {
                        if (point_num != lastPointNum + 1)
                        {
                            if (orderAlarmId == -1)
                            {
                                string alarmText = "Нарушение последовательности посещения";
                                if (isDirect == 0)
                                    alarmText = "Нарушение последовательности посещения " + string.Format("({0} -> {1})", stopList[lastPointNum].uoc.Name, stopList[point_num].uoc.Name);
                                if (isDirect == 1)
                                    alarmText = "Нарушение последовательности посещения " + string.Format("({0} -> {1})", backStopList[lastPointNum].uoc.Name, backStopList[point_num].uoc.Name);

                                orderAlarm = new fmAlarms();
                                orderAlarm.AlarmText = alarmText;
                                orderAlarm.ATime = pkt.Time;
                                orderAlarm.Flag = fmAlarmTypeEnum.AT_RouteOrderAlarm;
                                orderAlarm.ObjectId = obj.Uid;
                                orderAlarm.Priority = fmPriorityEnum.P_Serious;
                                orderAlarm.SensorId = uid;
                                orderAlarmId =1;
                            }

                        }
                        else
                        {
                            if (orderAlarmId != -1)
                            {
                                if (orderAlarm != null)
                                {
                                    orderAlarmId = -1;
                                    orderAlarm.ZTime = lastPacket.Time;
                                    retList.Add(orderAlarm);
                                    lastInfo.alarms.Add(orderAlarm);
                                    orderAlarm = null;
                                }
                            }
                        }
                    }


                    if (wasStarted)
                    {
                        try
                        {
                            // Uses the same planned-departure rule as the live path and also
                            // records the planned time in planATime. Once open, the entry ends
                            // when the object leaves the stop or the trip is closed.
                            if (planStartTime != DateTime.MinValue)
                            {
                                int curTime = getTimeToPoint(isDirect, point_num);
                                DateTime cur_planTime = planStartTime.AddMinutes(curTime+getPointStopTime(isDirect, point_num));
                                if (pkt.Time > cur_planTime && (pkt.Time - cur_planTime).TotalMinutes > minDiffMinutes)
                                {
                                    if (lateFromPointAlarmId == -1)
                                    {
                                        string alarmText = "Опоздание убытия из точки маршрута";

                                        if (isDirect == 0)
                                            alarmText = "Опоздание убытия из точки маршрута " + stopList[point_num].uoc.Name;
                                        if (isDirect == 1)
                                            alarmText = "Опоздание убытия из точки маршрута " + backStopList[point_num].uoc.Name;

                                        lateFromAlarm = new fmAlarms();
                                        lateFromAlarm.AlarmText = alarmText;
                                        lateFromAlarm.ATime = pkt.Time;
                                        lateFromAlarm.Flag = fmAlarmTypeEnum.AT_RouteTimeAlarm;
                                        lateFromAlarm.ObjectId = obj.Uid;
                                        lateFromAlarm.Priority = fmPriorityEnum.P_Information;
                                        lateFromAlarm.SensorId = uid;
                                        lateFromAlarm.planATime = cur_planTime;
                                        lateFromPointAlarmId = 1;
                                    }
                                }
                            }
                        }
                        catch (Exception excp)
                        {
                            fmServer.AddToLog(string.Format("late from"));
                            fmServer.OnError(excp);
                        }

                        // Entering any stop completes an open late-arrival entry at this packet.
                        if (planStartTime != DateTime.MinValue)
                        {
                            if (lateToPointAlarmId != -1)
                            {
                                if (lateToAlarm != null)
                                {
                                    lateToAlarm.ZTime = pkt.Time;
                                    retList.Add(lateToAlarm);
                                    lastInfo.alarms.Add(lateToAlarm);
                                }
                                lateToAlarm = null;
                                lateToPointAlarmId = -1;
                            }
                        }

                        // A visit entry is built whether or not showInEvent is set. When a plan
                        // exists it carries planned arrival and departure; with the example route
                        // and a plan at 08:00, stop 1 gets 08:12 and 08:17.
                        if (visitPointAlarmId == -1)
                        {
                            string alarmText = "Посещение точки маршрута ";
                            long usr_uid = 0;
                            string pointName = "";
                            if (isDirect == 0)
                            {
                                alarmText = "Посещение точки маршрута " + stopList[point_num].uoc.Name;
                                usr_uid = stopList[point_num].uoc.Uid;
                                pointName = stopList[point_num].uoc.Name;
                            }
                            if (isDirect == 1)
                            {
                                alarmText = "Посещение точки маршрута " + backStopList[point_num].uoc.Name;
                                usr_uid = backStopList[point_num].uoc.Uid;
                                pointName = backStopList[point_num].uoc.Name;
                            }

                            pointAlarm = new fmAlarms();
                            pointAlarm.AlarmText = alarmText;
                            pointAlarm.ATime = pkt.Time; 
                            pointAlarm.Flag = fmAlarmTypeEnum.AT_RouteVisitPoint;
                            pointAlarm.ObjectId = obj.Uid;
                            pointAlarm.Priority = fmPriorityEnum.P_Information;
                            pointAlarm.SensorId = uid;
                            pointAlarm.visitPointUid = usr_uid;
                            pointAlarm.visitPointName = pointName;

                            if (planStartTime != DateTime.MinValue)
                            {

                                int curTime = getTimeToPoint(isDirect, point_num);
                                DateTime cur_planTime = planStartTime.AddMinutes(curTime);
                                pointAlarm.planATime = cur_planTime;
                                cur_planTime = planStartTime.AddMinutes(curTime + getPointStopTime(isDirect, point_num));
                                pointAlarm.planZTime = cur_planTime;
                            }
                            
                            visitPointAlarmId = 1;
                        }
                    }

                    // The finish logic matches checkOnAlarm. Visit and trip entries end at this
                    // packet; order, lateness and speed entries end at lastPacket's time.
                    bool isFinish = false;
                    int isDirect_cur = isDirect;
                    if (wasStarted)
                    {
                        //isDirect == 0 -> туда , isDirect == 1 обратно
                        int lastPointNumOnLine = stopList.Count - 1;
                        if (isDirect == 1)
                            lastPointNumOnLine = backStopList.Count - 1;


                        if (point_num == lastPointNumOnLine)
                        {
                            visitPointAlarmId = -1;

                            if (pointAlarm != null)
                            {
                                pointAlarm.ZTime = pkt.Time;
                                retList.Add(pointAlarm);
                                lastInfo.visitedPoints.Add(pointAlarm);
                                pointAlarm = null;
                            }

                            orderAlarmId = -1;

                            if (orderAlarm != null)
                            {
                                orderAlarm.ZTime = lastPacket.Time;
                                retList.Add(orderAlarm);
                                lastInfo.alarms.Add(orderAlarm);
                                orderAlarm = null;
                            }

                            lateFromPointAlarmId = -1;
                            if (lateFromAlarm != null)
                            {
                                lateFromAlarm.ZTime = lastPacket.Time;
                                retList.Add(lateFromAlarm);
                                lastInfo.alarms.Add(lateFromAlarm);
                                lateFromAlarm = null;
                            }

                            lateToPointAlarmId = -1;
                            if (lateToAlarm != null)
                            {
                                lateToAlarm.ZTime = lastPacket.Time;
                                retList.Add(lateToAlarm);
                                lastInfo.alarms.Add(lateToAlarm);
                                lateToAlarm = null;
                            }

                            if (speedAlarm != null)
                            {
                                speedAlarm.ZTime = lastPacket.Time;
                                retList.Add(speedAlarm);
                                lastInfo.alarms.Add(speedAlarm);
                                speedAlarm = null;
                            }

                            lastPointNum = -1;
                            wasStarted = false;
                            lastPlanStartTime = planStartTime;
                            planStartTime = DateTime.MinValue;
                            if (routeAlarm != null)
                            {
                                routeAlarm.Flag = fmAlarmTypeEnum.AT_RouteTask;
                                routeAlarm.ObjectId = obj.Uid;
                                routeAlarm.Priority = fmPriorityEnum.P_Information;
                                routeAlarm.SensorId = uid;
                                routeAlarm.ZTime = pkt.Time;
                                retList.Add(routeAlarm);
                                lastInfo.begTime = routeAlarm.ATime;
                                string direction = string.Format("{0} -> {1}", stopList[0].uoc.Name, stopList[stopList.Count - 1].uoc.Name);
                                if (isDirect == 1)
                                {
                                    direction = string.Format("{0} -> {1}", backStopList[0].uoc.Name, backStopList[backStopList.Count - 1].uoc.Name);
                                }
                                lastInfo.direction = direction;

                                lastInfo.endTime = routeAlarm.ZTime;
                                lastInfo.objId = obj.Uid;
                                lastInfo.objName = obj.Name;
                                lastInfo.routeId = uid;
                                lastInfo.routeName = name;
                                lastInfo.arriveInFirstPointTime = routeAlarm.podachaTime;
                                inf.Add(lastInfo);

                                routeAlarm = null;
                                // This assigns the instance field, because the method has no local
                                // with this name.
                                routeAlarmId = -1;
                            }
                                
                            isDirect = -1;
                            isFinish = true;

                        }
                    }
                    // Entering stop 0 from outside records the arrival time only while no earlier
                    // value is held; later entries keep the first one.
                    if (point_num == 0 && lastCoordInPoint==false)
                    {
                        if (lastPodachaTime == DateTime.MinValue)
                        {
                            lastPodachaTime = pkt.Time;
                        }
                    }
                    lastCoordInPoint = true;
                    lastPointNum = point_num;

                    try
                    {
                        if (isFinish) //если пришел в конечную точку меняем все направления на нужные
                        {
                            if (isDirect_cur == 0)
                            {
                                if (backStopList.Count > 0)
                                {
                                    if (stopList[point_num].uoc.Uid == backStopList[0].uoc.Uid)
                                    {
                                        lastPointNum = 0;
                                        isDirect = 1;
                                        // After a turnaround, arriving at the shared stop counts
                                        // as arriving at the first stop of the return trip.
                                        lastPodachaTime = pkt.Time;
                                    }
                                }
                            }
                            if (isDirect_cur == 1)
                            {
                                if (backStopList[point_num].uoc.Uid == stopList[0].uoc.Uid)
                                {
                                    lastPointNum = 0;
                                    isDirect = 0;
                                    lastPodachaTime = pkt.Time;
                                }
                            }

                            isFinish = false;
                        }
                    }
                    catch(Exception excp)
                    {
                        fmServer.AddToLog("isFinish");
                        fmServer.OnError(excp);
                    }
                }
                else
                {
                    if (lastPointNum != -1 && lastCoordInPoint)
                    {
                        if (lastPointNum == 0)
                        {
                            if (wasStarted == false)
                            {
                                string al_text = "Выход на маршрут ";
                                if (isDirect == 0)
                                    al_text = "Выход на маршрут " + name + string.Format(" ({0} - {1})", stopList[0].uoc.Name, stopList[stopList.Count - 1].uoc.Name);
                                if (isDirect == 1)
                                    al_text = "Выход на маршрут " + name + string.Format(" ({0} - {1})", backStopList[0].uoc.Name, backStopList[backStopList.Count - 1].uoc.Name);
                                
                                // The trip entry takes the recorded first-stop arrival time, which
                                // is then cleared for the next trip.
                                routeAlarm = new fmAlarms();
                                routeAlarm.AlarmText = al_text;
                                routeAlarm.ATime = pkt.Time;
                                routeAlarm.Flag = fmAlarmTypeEnum.AT_RouteTask;
                                routeAlarm.ObjectId = obj.Uid;
                                routeAlarm.Priority = fmPriorityEnum.P_Information;
                                routeAlarm.SensorId = uid;
                                routeAlarm.podachaTime = lastPodachaTime;
                                lastPodachaTime = DateTime.MinValue;

                                lastInfo = new fmRouteReportInfo();

                                wasStarted = true;
                            }

                            if (wasStarted)
                            {
                                try
                                {
                                    int nearest = -1;
                                    double min_dif = 500.0;
                                    for (int j = 0; j < start_times.Count; j++)
                                    {
                                        // Start times are placed on the packet's own date here,
                                        // unlike the live path, so old data is matched against its
                                        // own day. The nearest-entry and skip-the-previous-plan
                                        // rules match the live path.
                                        DateTime d = new DateTime(pkt.Time.Year, pkt.Time.Month, pkt.Time.Day, start_times[j].Hour, start_times[j].Minute, 0);
                                        double dif = (d - pkt.Time).TotalHours;
                                        if (pkt.Time > d) dif = (pkt.Time - d).TotalHours;
                                        if (dif < min_dif)
                                        {
                                            min_dif = dif;
                                            nearest = j;
                                        }
                                    }
                                   
                                    if (nearest != -1)
                                    {
                                        DateTime dd = new DateTime(pkt.Time.Year, pkt.Time.Month, pkt.Time.Day, start_times[nearest].Hour, start_times[nearest].Minute, 0);
                                        if (dd == lastPlanStartTime)
                                        {
                                            if (nearest + 1 < start_times.Count)
                                            {
                                                dd = new DateTime(pkt.Time.Year, pkt.Time.Month, pkt.Time.Day, start_times[nearest + 1].Hour, start_times[nearest + 1].Minute, 0);
                                                planStartTime = dd;
                                            }
                                            else planStartTime = DateTime.MinValue;

                                        }
                                        else planStartTime = dd;
                                    }
                                    // With no start times at all, the start packet's time becomes
                                    // the plan, so lateness is measured from the moment the trip
                                    // began.
                                    if (start_times.Count == 0) planStartTime = pkt.Time;

                                    // With a plan, the trip gets planned start and planned end =
                                    // plan + minutes to the last stop of its line. A zero-length
                                    // visit entry for stop 0 is also added, its planned time being
                                    // plan + standing at stop 0, since lastPointNum is 0 here.
                                    if (planStartTime != DateTime.MinValue && routeAlarm != null)
                                    {
                                        routeAlarm.planATime = planStartTime;
                                        if (isDirect == 0)
                                        {
                                            routeAlarm.planZTime = planStartTime.AddMinutes(getTimeToPoint(isDirect, stopList.Count - 1));
                                        }
                                        if (isDirect == 1)
                                        {
                                            routeAlarm.planZTime = planStartTime.AddMinutes(getTimeToPoint(isDirect, backStopList.Count - 1));
                                        }
                                        lastInfo.planBegTime = routeAlarm.planATime;
                                        lastInfo.planEndTime = routeAlarm.planZTime;
                                        
                                        fmAlarms p_alarm = new fmAlarms();
                                        string alarmText = "Посещение точки маршрута ";
                                        long usr_uid = 0;
                                        string pointName = "";
                                        if (isDirect == 0)
                                        {
                                            alarmText = "Посещение точки маршрута " + stopList[0].uoc.Name;
                                            usr_uid = stopList[0].uoc.Uid;
                                            pointName = stopList[0].uoc.Name;
                                        }
                                        if (isDirect == 1)
                                        {
                                            alarmText = "Посещение точки маршрута " + backStopList[0].uoc.Name;
                                            usr_uid = backStopList[0].uoc.Uid;
                                            pointName = backStopList[0].uoc.Name;
                                        }
                                        p_alarm.AlarmText = alarmText;
                                        p_alarm.ATime = pkt.Time;
                                        p_alarm.ZTime = pkt.Time;
                                        p_alarm.Flag = fmAlarmTypeEnum.AT_RouteVisitPoint;
                                        p_alarm.ObjectId = obj.Uid;
                                        p_alarm.Priority = fmPriorityEnum.P_Information;
                                        p_alarm.SensorId = uid;
                                        p_alarm.visitPointUid = usr_uid;
                                        p_alarm.visitPointName = pointName;

                                        DateTime cur_pt = planStartTime.AddMinutes(getPointStopTime(isDirect, lastPointNum));

                                        p_alarm.planATime = cur_pt;
                                        p_alarm.planZTime = cur_pt;
                                        retList.Add(p_alarm);
                                        
                                        lastInfo.visitedPoints.Add(p_alarm);
                                        
                                    }

                                    // A trip for which no plan is found is dropped: its trip and
                                    // visit entries are discarded and the trip ends, so it appears
                                    // in neither result list.
                                    if (planStartTime == DateTime.MinValue && wasStarted == true)
                                    {
                                        routeAlarm = null;
                                        pointAlarm = null;
                                        visitPointAlarmId = -1;
                                        lateFromPointAlarmId = -1;
                                        wasStarted = false;
                                    }


                                }
                                catch (Exception excp)
                                {
                                    fmServer.AddToLog(string.Format("start reis"));
                                    fmServer.OnError(excp);
                                }
                            }
                        }
                        
                        // Leaving a stop completes its visit entry and any open late-departure
                        // entry at this packet.
                        if (visitPointAlarmId != -1 && wasStarted)
                        {
                            if (pointAlarm != null)
                            {
                                pointAlarm.ZTime = pkt.Time;
                                retList.Add(pointAlarm);
                                lastInfo.visitedPoints.Add(pointAlarm);
                                visitPointAlarmId = -1;
                                pointAlarm = null;
                            }
                        }

                        if (lateFromPointAlarmId != -1)
                        {
                            if (lateFromAlarm != null)
                            {
                                lateFromAlarm.ZTime = pkt.Time;
                                retList.Add(lateFromAlarm);
                                lastInfo.alarms.Add(lateFromAlarm);
                                lateFromPointAlarmId = -1;
                                lateFromAlarm = null;
                            }
                            visitPointAlarmId = -1;
                        }
                    }
                    // Completes a visit entry still open on any other packet outside a stop.
                    if (visitPointAlarmId != -1)
                    {
                        if (pointAlarm != null)
                        {
                            pointAlarm.ZTime = pkt.Time;
                            retList.Add(pointAlarm);
                            lastInfo.visitedPoints.Add(pointAlarm);
                            visitPointAlarmId = -1;
                            pointAlarm = null;
                        }
                        visitPointAlarmId = -1;
                    }

                    try
                    {
                        if (wasStarted)
                        {
                            if (planStartTime != DateTime.MinValue)
                            {
                                // Uses the same late-arrival rule as the live path and records the
                                // due time in planATime.
                                int curTime = getTimeToPoint(isDirect, lastPointNum+1);
                                DateTime cur_planTime = planStartTime.AddMinutes(curTime);
                                if (pkt.Time > cur_planTime && (pkt.Time - cur_planTime).TotalMinutes > minDiffMinutes)
                                {
                                    if (lateToPointAlarmId == -1)
                                    {
                                        string alarmText = "Опоздание прибытия в точку маршрута";

                                        if (isDirect == 0)
                                            alarmText = "Опоздание прибытия в точку маршрута " + stopList[lastPointNum + 1].uoc.Name;
                                        if (isDirect == 1)
                                            alarmText = "Опоздание прибытия в точку маршрута " + backStopList[lastPointNum + 1].uoc.Name;

                                        lateToAlarm = new fmAlarms();
                                        lateToAlarm.AlarmText = alarmText;
                                        lateToAlarm.ATime = pkt.Time;
                                        lateToAlarm.Flag = fmAlarmTypeEnum.AT_RouteTimeAlarm;
                                        lateToAlarm.ObjectId = obj.Uid;
                                        lateToAlarm.planATime = cur_planTime;
                                        lateToAlarm.Priority = fmPriorityEnum.P_Information;
                                        lateToAlarm.SensorId = uid;
                                        lateToPointAlarmId = 1;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception excp)
                    {
                        fmServer.AddToLog(string.Format("LateTo"));
                        fmServer.OnError(excp);
                    }

                    lastCoordInPoint = false;
                }

                // lastPacket advances only during a trip, so the closes above use the last packet
                // of the running trip.
                if (wasStarted)
                {
                    lastPacket = pkt;
                }
                
                // At the last valid packet everything still open is completed just as at the end
                // of the window. Later packets are invalid and skipped, so no entry stays open.
                if (i == lastGoodIdx)
                {
                    visitPointAlarmId = -1;
                    if (pointAlarm != null)
                    {
                        pointAlarm.ZTime = pkt.Time;
                        retList.Add(pointAlarm);
                        lastInfo.visitedPoints.Add(pointAlarm);
                        pointAlarm = null;
                    }

                    orderAlarmId = -1;

                    if (orderAlarm != null)
                    {
                        orderAlarm.ZTime = lastPacket.Time;
                        retList.Add(orderAlarm);
                        lastInfo.alarms.Add(orderAlarm);
                        orderAlarm = null;
                    }

                    lateFromPointAlarmId = -1;
                    if (lateFromAlarm != null)
                    {
                        lateFromAlarm.ZTime = lastPacket.Time;
                        retList.Add(lateFromAlarm);
                        lastInfo.alarms.Add(lateFromAlarm);
                        lateFromAlarm = null;
                    }

                    lateToPointAlarmId = -1;
                    if (lateToAlarm != null)
                    {
                        lateToAlarm.ZTime = lastPacket.Time;
                        retList.Add(lateToAlarm);
                        lastInfo.alarms.Add(lateToAlarm);
                        lateToAlarm = null;
                    }

                    if (speedAlarm != null)
                    {
                        speedAlarm.ZTime = lastPacket.Time;
                        retList.Add(speedAlarm);
                        lastInfo.alarms.Add(speedAlarm);
                        speedAlarm = null;
                    }

                    lastPointNum = -1;
                    wasStarted = false;
                    lastPlanStartTime = planStartTime;
                    planStartTime = DateTime.MinValue;
                    if (routeAlarm != null)
                    {
                        routeAlarm.Flag = fmAlarmTypeEnum.AT_RouteTask;
                        routeAlarm.ObjectId = obj.Uid;
                        routeAlarm.Priority = fmPriorityEnum.P_Information;
                        routeAlarm.SensorId = uid;
                        routeAlarm.ZTime = pkt.Time;
                        retList.Add(routeAlarm);
                        lastInfo.begTime = routeAlarm.ATime;
                        string direction = string.Format("{0} -> {1}", stopList[0].uoc.Name, stopList[stopList.Count - 1].uoc.Name);
                        if (isDirect == 1)
                        {
                            direction = string.Format("{0} -> {1}", backStopList[0].uoc.Name, backStopList[backStopList.Count - 1].uoc.Name);
                        }
                        lastInfo.direction = direction;

                        lastInfo.endTime = routeAlarm.ZTime;
                        lastInfo.objId = obj.Uid;
                        lastInfo.objName = obj.Name;
                        lastInfo.routeId = uid;
                        lastInfo.routeName = name;
                        lastInfo.arriveInFirstPointTime = routeAlarm.podachaTime;
                        inf.Add(lastInfo);

                        routeAlarm = null;
                    }
                    isDirect = -1;
                }

            }
			}catch(Exception excp)
			{
				// An exception ends the replay. Entries already collected are still sorted and
				// returned, and inf keeps the trips already closed.
				fmServer.OnError(excp);
			}
            fmReportsClass frc = new fmReportsClass();
			// Entries are collected in the order they close, for example a trip after the alarms
			// inside it, so sortAlarmByTime sets the returned order.
			retList = frc.sortAlarmByTime(retList);

            return retList;
        }


        /// <summary>
        /// Returns the route name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
