/*
 * Persists a checkpoint route feature (its settings, assigned object ids and ordered points) to
 * MySQL, and checks tracker positions against it to raise route alarms. Saving writes the
 * fm_checkpointfeature row first, reads back its generated uid, and then writes child rows keyed
 * by that uid; loading works the other way round for a feature whose Uid is already set.
 * checkAlarm evaluates each live packet through checkFeature, which keeps per-object state in
 * dictionaries keyed by object Uid. It opens, extends and closes alarm rows in fm_alarms and in
 * per-IMEI fm_a tables. getPostAlarms replays a list of packets using local state only and returns
 * fmAlarms objects instead of writing rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanviNo;
using System.Data;

namespace FM_Library
{
    [Serializable()]
    public class fmCheckPointFeature
    {
        #region Variables
        /// <summary>
        /// Primary key of the fm_checkpointfeature row. saveFeature fills it from LAST_INSERT_ID.
        /// The caller must set it before loadFeature, updateFeature or deleteFeature. It is also
        /// written as sensorid on every alarm row this class creates.
        /// </summary>
        public long Uid;
        public string Name;
        public string TextOnAlarm;
        /// <summary>
        /// When false, checkAlarm returns P_NotConnect at once and getPostAlarms returns an empty
        /// list. When NeedDeactive is on, endTask and getPostAlarms set it to false at the end of a
        /// task.
        /// </summary>
        public bool Active;
        /// <summary>
        /// Makes the end of a task switch Active off. endTask also persists this through
        /// updateFeature and raises OnNeedUpdateCheckPointEvent. getPostAlarms only changes Active
        /// in memory, and only for features with at most one point.
        /// </summary>
        public bool NeedDeactive;
        /// <summary>
        /// With ControlOrder on, overlapping candidate points are resolved by visit progress, and
        /// jumping forward in PointOrder raises a sequence alarm. With it off, the end of a task
        /// reports every point that was not visited.
        /// </summary>
        public bool ControlOrder;
        public bool ControlTimeInto;
        /// <summary>
        /// Gates the late-arrival checks in both evaluators. In checkFeature it also gates the
        /// check on the maximum time spent inside a point.
        /// </summary>
        public bool ControlArrivalTime;
        /// <summary>
        /// Returned by checkAlarm while an alarm condition or a running task is detected. Also used
        /// as the priority of alarms created through startEndAlarm.
        /// </summary>
        public fmPriorityEnum Priority;
        public long UserGroupId;

        /// <summary>
        /// Route points. Some code treats list index and PointOrder as interchangeable:
        /// Points[LastGraphPoint] and the Points.Count - 1 test for the last point. That holds when
        /// orders run from 0 to Count-1 without gaps, which is what loadPoints produces when every
        /// point loads.
        /// </summary>
        public List<fmCheckPointFeaturePoint> Points = new List<fmCheckPointFeaturePoint>();
        /// <summary>
        /// Selects how a running task ends. TT_InLastPoint ends it on reaching the highest-index
        /// point from another point. TT_BackToBegin ends it on returning to point 0 from another
        /// point. TT_OnTimer ends it once more than HoursToEnd hours have passed since the task
        /// started.
        /// </summary>
        public EndCheckPointTaskType EndTaskType = EndCheckPointTaskType.TT_InLastPoint;
        /// <summary>
        /// Uids of the tracked objects assigned to this feature. Each is stored as its own
        /// fm_checkpointobjects row. endTask uses them to collect IMEIs for the update event.
        /// </summary>
        public List<long> ObjectsId = new List<long>();
        /// <summary>
        /// Read only for TT_OnTimer, and compared with a strict greater-than. With 8, a task
        /// started at 06:00 ends on the first packet after 14:00.
        /// </summary>
        public int HoursToEnd = 0;
        /// <summary>
        /// Stored in the base_feat column as 1 or 0.
        /// </summary>
        public bool isBaseFeature = false;
        #endregion
        public fmCheckPointFeature()
        { }

        #region DATABASE
        /// <summary>
        /// Inserts a new feature and its child rows on a connection it opens itself. Returns null
        /// on success. On failure it reports the exception through fmServer.OnError and returns the
        /// exception message.
        /// </summary>
        public string saveFeature()
        {
            string ret = null;
            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            try
            {
                // Each boolean flag is turned into 0 or 1 because the values are formatted
                // straight into the SQL text.
                int act = 0;
                if (Active) act = 1;
                int ca = 0;
                if (ControlArrivalTime) ca = 1;
                int cord = 0;
                if (ControlOrder) cord = 1;
                int cti = 0;
                if (ControlTimeInto) cti = 1;
                int nd = 0;
                if (NeedDeactive) nd = 1;
                int showpoints = 0;
                if (showPointsVisitInfo) showpoints = 1;
                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand("", conn);
                conn.Open();
                // The template starts at {2}. Arguments 0 and 1 (Name and TextOnAlarm) are passed
                // but never placed in the text, so those two strings reach the query only through
                // the @name and @textonalarm parameters. The numeric flags and enum values are
                // formatted in directly.
                cmd.CommandText = string.Format("insert into fm_checkpointfeature " +
                    "(name,textonalarm,active,needdeactive,controlorder,controltimeinto,controlarrivetime," +
                    "endtasktype,priority,usergroupid,hourstoend,showpointinfo, base_feat) " +
                    "values(@name,@textonalarm,{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12})", Name, TextOnAlarm, act,
                    nd, cord, cti, ca, (int)EndTaskType, (int)Priority, UserGroupId, HoursToEnd, showpoints, 
                    isBaseFeature == true ? 1 : 0);
                // A null name or alarm text is stored as an empty string.
                cmd.Parameters.AddWithValue("@name", Name ?? "");
                cmd.Parameters.AddWithValue("@textonalarm", TextOnAlarm ?? "");
                cmd.ExecuteNonQuery();
                // LAST_INSERT_ID is scoped to the connection. It has to run on this same
                // connection, right after the insert, to return the new row's uid.
                cmd.CommandText = "select LAST_INSERT_ID()";
                long id = Convert.ToInt64(cmd.ExecuteScalar());
                // Uid must be set before the child writes, because saveObjects and savePoints use
                // it as featid.
                this.Uid = id;
                saveObjects(ref conn);
                savePoints(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
                // Runs on both success and failure, so the connection opened here is always
                // closed.
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Writes one fm_checkpointobjects row per ObjectsId entry, using the caller's open
        /// connection. An empty list writes nothing. Every entry, repeated or not, gets its own
        /// insert.
        /// </summary>
        private void saveObjects(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            
            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand("", conn);
            for (int j = 0; j < ObjectsId.Count; j++)
            {
                cmd.CommandText = string.Format("insert into fm_checkpointobjects" +
                    "(objectid,featid) values({0},{1})",
                    ObjectsId[j], Uid);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes one fm_checkpointpoints row per Points entry, keyed by the point's UserPoint.Uid
        /// and this feature's Uid. Every entry needs a non-null UserPoint. Rows go through the
        /// caller's open connection.
        /// </summary>
        private void savePoints(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            
            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand("", conn);
            for (int j = 0; j < Points.Count; j++)
            {
                // Max and min stay times are stored as whole minutes, and the (int) cast drops the
                // fraction. A 90-second MaxTimeInto is stored as 1 and reloads as one minute.
                cmd.CommandText = string.Format("insert into fm_checkpointpoints " +
                            "(pointid,featid,pointorder,arrivaltime,maxtime,mintime) " +
                            "values({0},{1},{2},'{3}',{4},{5})",
                            Points[j].UserPoint.Uid, Uid, Points[j].PointOrder, Points[j].TimeOfArrival,
                            (int)Points[j].MaxTimeInto.TotalMinutes, (int)Points[j].MinTimeInto.TotalMinutes);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens its own connection, delegates to the overload and closes the connection. The
        /// overload catches its own errors, so this catch mainly sees a failed Open. Returns null
        /// or the error message.
        /// </summary>
        public string updateFeature()
        {
            string ret = null;
            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                ret=updateFeature(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
                conn.Close();
            }
            return ret;
        }

        /// <summary>
        /// Rewrites the feature row selected by Uid and replaces its child rows. The caller opened
        /// the connection and keeps ownership of it, so nothing is closed here. Returns null or the
        /// error message.
        /// </summary>
        public string updateFeature(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            string ret = null;
            try
            {
                int act = 0;
                if (Active) act = 1;
                int ca = 0;
                if (ControlArrivalTime) ca = 1;
                int cord = 0;
                if (ControlOrder) cord = 1;
                int cti = 0;
                if (ControlTimeInto) cti = 1;
                int nd = 0;
                if (NeedDeactive) nd = 1;
                int showpoints = 0;
                if (showPointsVisitInfo) showpoints = 1;
                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand("", conn);
                // Uses the same scheme as saveFeature: indices 0 and 1 are missing from the
                // template, so the two texts go through parameters. {11} is Uid in the where
                // clause; {12} and {13} are the show-info flag and the base flag.
                cmd.CommandText = string.Format("update fm_checkpointfeature set " +
                    "name=@name,textonalarm=@textonalarm,active={2},needdeactive={3},controlorder={4},"+
                    "controltimeinto={5},controlarrivetime={6},endtasktype={7},priority={8},usergroupid={9},hourstoend={10},"+
                    "showpointinfo={12},base_feat={13} where uid={11}", Name, TextOnAlarm, act, nd, cord, cti, ca,
                    (int)EndTaskType, (int)Priority, UserGroupId, HoursToEnd, Uid, showpoints, 
                    isBaseFeature == true ? 1 : 0);
                cmd.Parameters.AddWithValue("@name", Name ?? "");
                cmd.Parameters.AddWithValue("@textonalarm", TextOnAlarm ?? "");
                cmd.ExecuteNonQuery();
                // Child rows are replaced rather than merged. Each delete must run before its
                // matching save, otherwise the re-insert would add a second copy of every object
                // and point row.
                cmd.CommandText = string.Format("delete from fm_checkpointobjects where featid={0}",Uid);
                cmd.ExecuteNonQuery();
                saveObjects(ref conn);
                cmd.CommandText = string.Format("delete from fm_checkpointpoints where featid={0}",Uid);
                cmd.ExecuteNonQuery();
                savePoints(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Opens its own connection for the overload and closes it afterwards. Returns null or the
        /// error message.
        /// </summary>
        public string deleteFeature()
        {
            string ret = null;
            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                ret = deleteFeature(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
                conn.Close();
            }
            return ret;
        }

        /// <summary>
        /// Removes, in order, the feature row, its object rows, its point rows and the fm_alarms
        /// rows this feature created. Those alarm rows carry sensorid = Uid and flag AT_CheckPoint.
        /// A failing statement stops the sequence at that step, and its message is returned.
        /// </summary>
        public string deleteFeature(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            string ret = null;
            try
            {
                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand("", conn);
                cmd.CommandText = string.Format("delete from fm_checkpointfeature where uid={0}", Uid);
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("delete from fm_checkpointobjects where featid={0}", Uid);
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("delete from fm_checkpointpoints where featid={0}", Uid);
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("delete from fm_alarms where sensorid={0} and flag={1}",Uid,(int)fmAlarmTypeEnum.AT_CheckPoint);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Fills this instance from the row whose uid equals Uid, then loads its points and object
        /// ids. The caller opens and owns the connection. Returns null on success, a not-found
        /// message when no row matches, or the exception message.
        /// </summary>
        public string loadFeature(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            string ret = null;
            try
            {
                DataTable dt = new DataTable();
                using(MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(
                    string.Format("select * from fm_checkpointfeature where uid={0}", Uid), conn))
                {
                    da.Fill(dt);
                }
                // This early return leaves every field as it was.
                if (dt.Rows.Count == 0)
                    return "Контрольная точка не найдена";//нет информации по id контрольной точки
                // Convert.ToBoolean accepts the numeric column values: 0 becomes false and any
                // other number becomes true.
                Active = Convert.ToBoolean(dt.Rows[0]["active"]);
                ControlArrivalTime = Convert.ToBoolean(dt.Rows[0]["controlarrivetime"]);
                ControlOrder = Convert.ToBoolean(dt.Rows[0]["controlorder"]);
                showPointsVisitInfo = Convert.ToBoolean(dt.Rows[0]["showpointinfo"]);
                ControlTimeInto = Convert.ToBoolean(dt.Rows[0]["controltimeinto"]);
                // Enum columns are read through ToString and int.Parse, so any numeric column type
                // works. The cast does not check that the number is a defined enum member.
                EndTaskType = (EndCheckPointTaskType)int.Parse(dt.Rows[0]["endtasktype"].ToString());
                Name = dt.Rows[0]["name"].ToString();
                NeedDeactive = Convert.ToBoolean(dt.Rows[0]["needdeactive"]);
                Priority = (fmPriorityEnum)int.Parse(dt.Rows[0]["priority"].ToString());
                TextOnAlarm = dt.Rows[0]["textonalarm"].ToString();
                // These are direct unboxing casts, which throw unless the column's CLR type is
                // exactly long or int. The outer catch then returns the message, but the fields
                // above have already been assigned.
                UserGroupId = (long)dt.Rows[0]["usergroupid"];
                HoursToEnd = (int)dt.Rows[0]["hourstoend"];
                // base_feat is read in its own try. A missing column or an unconvertible value
                // leaves isBaseFeature unchanged instead of failing the whole load.
                try
                {
                    isBaseFeature = Convert.ToBoolean(dt.Rows[0]["base_feat"]);
                }
                catch
                { }
                // Both loaders append to the existing lists. Loading into an instance that already
                // holds points or object ids adds to them.
                loadPoints(ref conn);
                loadObjects(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = ex.Message;
            }
            finally
            {
            }
            return ret;
        }

        /// <summary>
        /// Builds Points from fm_checkpointpoints in ascending pointorder. Each referenced point is
        /// loaded as a UserObjectClass on the same connection.
        /// </summary>
        private void loadPoints(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            
            DataTable dt = new DataTable();
            using (MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(
                string.Format("select * from fm_checkpointpoints where featid={0} order by pointorder asc", Uid), conn))
            {
                da.Fill(dt);
            }
            for (int j = 0; j < dt.Rows.Count; j++)
            { 
                long uid= (long)dt.Rows[j]["pointid"];
                fmCheckPointFeaturePoint point = new fmCheckPointFeaturePoint();
                UserObjectClass userObject = new UserObjectClass();
                userObject.Uid = uid;
                string ret = userObject.load(ref conn);
                // A point whose user object fails to load is reported and skipped. Points can then
                // end up shorter than the row count, with a gap in PointOrder.
                if (ret != null) { fmServer.OnError(new Exception(ret)); continue; }
                point.UserPoint = userObject;
                // Stored minutes become TimeSpans again. arrivaltime stays a plain number, which
                // the alarm code compares as seconds.
                point.MaxTimeInto = TimeSpan.FromMinutes((int)dt.Rows[j]["maxtime"]);
                point.MinTimeInto = TimeSpan.FromMinutes((int)dt.Rows[j]["mintime"]);
                point.PointOrder = (int)dt.Rows[j]["pointorder"];
                point.TimeOfArrival = (int)dt.Rows[j]["arrivaltime"];
                Points.Add(point);
            }
        }

        /// <summary>
        /// Appends every objectid linked to this feature to ObjectsId, in the order the query
        /// returns them.
        /// </summary>
        private void loadObjects(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
             
            using (MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(
                string.Format("select * from fm_checkpointobjects where featid={0}", Uid), conn))
            {
                DataTable dt = new DataTable();
                da.Fill(dt);
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    ObjectsId.Add((long)dt.Rows[j]["objectid"]);
                }
            }
        }

        #endregion DATABASE

        #region ALARM
        #region FeatureVariables
        /// <summary>
        /// Alarm-tracking state follows. Every dictionary is keyed by tracked object Uid, so one
        /// feature instance evaluates many objects independently. For alarm ids, -1 or a missing
        /// key means no alarm of that kind is open.
        /// </summary>
        private Dictionary<long, bool> WasSendFlags = new Dictionary<long, bool>();
        private Dictionary<long, long> AlarmId = new Dictionary<long, long>();//key=objectid,value=id of alarm
        /// <summary>
        /// Uid of the open task alarm for each object, written by startTask. continueTask and
        /// endTask need it present, and so do the continue helpers for late and over-stay alarms.
        /// </summary>
        private Dictionary<long, long> StartTaskAlarmId = new Dictionary<long, long>();
        /// <summary>
        /// Uid of the open point-visit alarm for each object. Set to -1 once endEnterToPointTask
        /// closes that alarm.
        /// </summary>
        private Dictionary<long, long> StartPointAlarmId = new Dictionary<long, long>();
        /// <summary>
        /// True while no point-visit alarm is open for the object. startEnterToPointTask opens one
        /// only when this is true and then sets it false, so two visit alarms never overlap.
        /// checkFeature seeds it true on the object's first packet.
        /// </summary>
        private Dictionary<long, bool> WasEndPointAlarm = new Dictionary<long, bool>();
        private Dictionary<long, long> LastCoordId = new Dictionary<long, long>();
        /// <summary>
        /// Keeps its value after the object leaves the point. This is how leaving point 0 is
        /// recognised as the start of a task.
        /// </summary>
        private Dictionary<long, int> LastGraphPoint = new Dictionary<long, int>();//uid of object,last point
        /// <summary>
        /// Used to resolve overlapping candidates. Set to 0 when a task starts and reset to 0 by
        /// endTask.
        /// </summary>
        private Dictionary<long, int> maxVisitedGraphPoint = new Dictionary<long, int>();//uid of object,highest point
        private Dictionary<long, int> CurrGraphPoint = new Dictionary<long, int>();//uid of object,current point
        /// <summary>
        /// Returned by checkAlarm for packets that carry no valid fix.
        /// </summary>
        private Dictionary<long, fmPriorityEnum> LastPriority = new Dictionary<long, fmPriorityEnum>();
        /// <summary>
        /// Uid of the open late-arrival alarm for each object; -1 means none.
        /// </summary>
        private Dictionary<long, long> lateAlarmId = new Dictionary<long, long>();
        /// <summary>
        /// Uid of the open over-stay alarm for each object; -1 means none.
        /// </summary>
        private Dictionary<long, long> maxParkAlarmId = new Dictionary<long, long>();
        /// <summary>
        /// True while a task is running for the object. A missing key is handled as false.
        /// </summary>
        private Dictionary<long, bool> StartControl = new Dictionary<long, bool>();//id of object - start flag
        /// <summary>
        /// Updated on every packet inside any point. The late-arrival timer therefore counts from
        /// the last packet seen inside the previous point.
        /// </summary>
        private Dictionary<long, DateTime> LeaveGraphTime = new Dictionary<long, DateTime>();
        /// <summary>
        /// Set only when the object enters a point whose order differs from LastGraphPoint. The
        /// over-stay check measures from this time.
        /// </summary>
        private Dictionary<long, DateTime> EnterGraphTime = new Dictionary<long, DateTime>();//id - time
        /// <summary>
        /// Task start time for each object. Written by startTask and read by the TT_OnTimer check.
        /// </summary>
        private Dictionary<long, DateTime> StartTaskTime = new Dictionary<long, DateTime>();
        /// <summary>
        /// Whether the object's previous packet was inside a point. Read before the current packet
        /// updates it.
        /// </summary>
        private Dictionary<long, bool> LastCoordInPoint = new Dictionary<long, bool>();
        /// <summary>
        /// Coordinate id of the first packet after the object left a point.
        /// </summary>
        private Dictionary<long, long> LastCoordIdInPoint = new Dictionary<long, long>();
        /// <summary>
        /// For each object, a List&lt;int&gt; of the PointOrders visited during the current task.
        /// endTask reads it when ControlOrder is off.
        /// </summary>
        private Hashtable VisitedPoints = new Hashtable();//id - list/array посещённых точек по порядку
        #endregion FeatureVariables
        /// <summary>
        /// Signature of the notification endTask raises after deactivating the feature. endTask
        /// passes this feature's Uid, the same IMEI list as both the new and old list, and false
        /// for delete.
        /// </summary>
        public delegate void onNeedUpdateCheckPointDelegate(long Uid, List<string> IMEIs,List<string> old_IMEIs, bool delete);
        public event onNeedUpdateCheckPointDelegate OnNeedUpdateCheckPointEvent;
        /// <summary>
        /// The object whose packet is being evaluated, set by checkAlarm before checkFeature runs.
        /// The start, continue and end alarm helpers read it instead of taking the object as an
        /// argument.
        /// </summary>
        private fmObject CurrObj;
        /// <summary>
        /// Turns on point-visit information alarms in both evaluators. Persisted as the
        /// showpointinfo column.
        /// </summary>
        public bool showPointsVisitInfo = false;

        /// <summary>
        /// Evaluates one live packet for one object and returns the priority to show for it. An
        /// inactive feature yields P_NotConnect without reading or changing any state. Otherwise
        /// the default is the priority stored for this object on its previous call. checkFeature
        /// can only replace that default with Priority, and the result is stored back for the
        /// object.
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, Terminal_Paket tp, long CoordId, DateTime EvTime, fmObject obj, PaketType pk_type)
        {
            fmPriorityEnum ret = fmPriorityEnum.P_NotConnect;
            if (!Active) return ret;//если деактивировано - и выходим

            if (LastPriority.ContainsKey(obj.Uid))
                ret = LastPriority[obj.Uid];

            // Positions without a valid fix are neither evaluated nor stored; the caller gets the
            // previous priority again.
            if (tp.GPSData == null || tp.GPSData.State != GPSstate.GPS_valid) return ret;//если нет гпс

            double lat = tp.GPSData.Latitude;
            double lon = tp.GPSData.Longitude;
            #region control
            try
            {
                // CurrObj must be set before checkFeature, because the alarm helpers it calls read
                // the object from it.
                CurrObj = obj;
                string al_text = "";
                // PT_unknown packets return before any state changes, and because they return early they
                // also skip the LastPriority update below.
                if (pk_type == PaketType.PT_unknown) return ret;
                // A true result means an alarm condition was found, or a task is running for this
                // object after this packet.
                if (checkFeature(ref conn, lat, lon, EvTime, obj, CoordId, out al_text))
                {
                    //incident
                    ret = Priority;
                }
            }
            catch (Exception ex) { fmServer.OnError(ex); }
            #endregion control
            if (LastPriority == null) LastPriority = new Dictionary<long, fmPriorityEnum>();
            // Stored even when unchanged, so the next call for this object starts from this value.
            LastPriority[obj.Uid] = ret;
            return ret;
        }

        /// <summary>
        /// Per-packet state machine for one object. It finds the point the position falls in, then
        /// handles three cases: inside a point while a task runs (visits, task end, order,
        /// over-stay); outside while a task runs (continuation, late arrival); and outside right
        /// after leaving point 0 (task start). Returns true when an alarm condition was found or a
        /// task is running. On an exception it reports it and returns the flag as it stood.
        /// </summary>
        private bool checkFeature(ref MySql.Data.MySqlClient.MySqlConnection conn, double Lat, double Lon, DateTime EvTime, fmObject obj, long CoordId, out string al_text)
        {
            bool fl = false; al_text = null;
            try
            {
                // First packet seen for this object: no visit alarm is open yet.
                if (!WasEndPointAlarm.ContainsKey(obj.Uid)) WasEndPointAlarm[obj.Uid] = true;
                bool end_point_vis = false;
                fmCheckPointFeaturePoint currpoint = null;
                // getCurrentPoint returns null both when nothing matches and when an error occurs,
                // so both cases are treated as outside every point.
                List<fmCheckPointFeaturePoint> currpoints = getCurrentPoint(Lat, Lon);
                if (currpoints != null)
                {
                    // With only one candidate, or with order control off, the first candidate in
                    // Points order wins.
                    if (currpoints.Count == 1 || !ControlOrder)
                    {
                        currpoint = currpoints[0];
                    }
                    if (currpoints.Count > 1 && ControlOrder)
                    {
                        // With order control on and several overlapping candidates, the first
                        // candidate is used until a task is running with a known last point. After
                        // that, the first candidate whose PointOrder is not below the highest
                        // order reached is taken. Example: candidates with orders 1 and 3 and
                        // highest reached 2 gives 3. With highest reached 4, no candidate
                        // qualifies and the packet counts as outside.
                        if (!LastGraphPoint.ContainsKey(obj.Uid) || LastGraphPoint.ContainsKey(obj.Uid) &&
                            LastGraphPoint[obj.Uid] < 0 || !StartControl.ContainsKey(obj.Uid) || !StartControl[obj.Uid])
                            currpoint = currpoints[0];
                        else
                        {
                            int ind = LastGraphPoint[obj.Uid];
                            if (maxVisitedGraphPoint.ContainsKey(obj.Uid)) ind = maxVisitedGraphPoint[obj.Uid];
                            for (int j = 0; j < currpoints.Count; j++)
                            {
                                if (currpoints[j].PointOrder < ind) continue;
                                else
                                {
                                    currpoint = currpoints[j];
                                    break;
                                }
                            }
                        }
                    }
                }
                if (currpoint != null)
                {
                    if (StartControl.ContainsKey(obj.Uid) && StartControl[obj.Uid])
                    {
                        // startEnterToPointTask does nothing while a visit alarm is already open,
                        // so every packet of a stay can call it.
                        if (showPointsVisitInfo)
                            startEnterToPointTask(EvTime, CoordId, ref conn, "Посещение точки " + currpoint.UserPoint.Name);
                        //начались, попали в точку
                        //попали из начала в не последнюю точку
                        //попали из любой точки в последнюю точку
                        //попали в нее повторно
                        //попали в другую точку
                        //учитываем флаги
                        #region FlagControl
                        if (currpoint.PointOrder == 0)
                        {
                            // Under TT_BackToBegin, returning to point 0 from a different point
                            // ends the task. Point 0 is recorded as visited first, so endTask does
                            // not report it as missed.
                            if (LastGraphPoint.ContainsKey(obj.Uid) && LastGraphPoint[obj.Uid] != currpoint.PointOrder
                                && EndTaskType == EndCheckPointTaskType.TT_BackToBegin)
                            {
                                StartControl[obj.Uid] = false;
                                if (!VisitedPoints.ContainsKey(obj.Uid)) VisitedPoints[obj.Uid] = new List<int>();
                                if (!((List<int>)VisitedPoints[obj.Uid]).Contains(currpoint.PointOrder))
                                    ((List<int>)VisitedPoints[obj.Uid]).Add(currpoint.PointOrder);
                                endTask(EvTime, CoordId, ref conn, obj);
                            }
                        }
                        // Under TT_InLastPoint, reaching the highest-index point from a different
                        // point ends the task. end_point_vis makes the code after the point
                        // handling close a visit alarm that is still open.
                        if (currpoint.PointOrder == Points.Count - 1)
                        {
                            if (LastGraphPoint.ContainsKey(obj.Uid) && LastGraphPoint[obj.Uid] != currpoint.PointOrder
                                && EndTaskType == EndCheckPointTaskType.TT_InLastPoint)//конец задания
                            {
                                StartControl[obj.Uid] = false;
                                if (!VisitedPoints.ContainsKey(obj.Uid)) VisitedPoints[obj.Uid] = new List<int>();
                                if (!((List<int>)VisitedPoints[obj.Uid]).Contains(currpoint.PointOrder))
                                    ((List<int>)VisitedPoints[obj.Uid]).Add(currpoint.PointOrder);
                                endTask(EvTime, CoordId, ref conn, obj);
                                end_point_vis = true;
                            }
                        }
                        #endregion FlagControl
                        // Only a change of point counts as an arrival; further packets in the same
                        // point skip this block.
                        if (LastGraphPoint.ContainsKey(obj.Uid) && currpoint.PointOrder != LastGraphPoint[obj.Uid])
                        {
                            EnterGraphTime[obj.Uid] = EvTime;
                            if (ControlOrder)
                            {
                                // Order rule: moving to exactly the next order is normal, and
                                // moving backwards is accepted without an alarm. Jumping forward
                                // raises an alarm that is opened and closed at once. Example: last
                                // 1 and current 3 gives the 1 -> 3 alarm; 1 to 2, or 1 to 0, gives
                                // none.
                                if (currpoint.PointOrder != LastGraphPoint[obj.Uid] + 1)
                                {
                                    if (currpoint.PointOrder > LastGraphPoint[obj.Uid])
                                    {
                                        fl = true;
                                        // The previous point is looked up by list index, which
                                        // relies on index and PointOrder being equal.
                                        string lastpoin = Points[LastGraphPoint[obj.Uid]].UserPoint.Name;
                                        al_text = string.Format("Нарушение последовательности посещения. ({0} -> {1})", lastpoin, currpoint.UserPoint.Name);
                                        startEndAlarm(ref conn, CoordId, CoordId, EvTime, al_text);
                                    }
                                }
                            }
                            //закрыть аларм задержки если поехали дальше
                            if (lateAlarmId.ContainsKey(obj.Uid) && lateAlarmId[obj.Uid] > 0)
                            {
                                // Arriving at any new point closes a running late-arrival alarm,
                                // because the object has moved on.
                                endLateAlarm(EvTime, CoordId, ref conn, obj);
                            }
                            //продолжить задание
                            #region continueTask
                            continueTask(ref conn, CoordId, EvTime);
                            #endregion continueTask
                        }
                        // LastCoordInPoint still holds the previous packet's state here, so the
                        // over-stay check needs two consecutive packets inside. The key always
                        // exists once EnterGraphTime does: setting EnterGraphTime requires an
                        // earlier in-point packet, and that packet set LastCoordInPoint.
                        if (EnterGraphTime.ContainsKey(obj.Uid) && LastCoordInPoint[obj.Uid])
                        {
                            // Over-stay is checked only when ControlArrivalTime is on and
                            // MaxTimeInto is positive. Example: entry at 12:00 with a 10-minute
                            // limit; a packet at 12:11 gives 11 > 10 and opens the alarm. Later
                            // packets in the point extend that alarm.
                            if (ControlArrivalTime && currpoint.MaxTimeInto.TotalMinutes > 0)
                            {
                                if ((EvTime - EnterGraphTime[obj.Uid]).TotalMinutes > currpoint.MaxTimeInto.TotalMinutes)
                                {
                                    fl = true;
                                    if (!maxParkAlarmId.ContainsKey(obj.Uid) || maxParkAlarmId[obj.Uid] <= 0)
                                    {
                                        al_text = string.Format("Превышение времени нахождения в точке {0}", currpoint.UserPoint.Name);
                                        startMaxParkAlarm(EvTime, CoordId, ref conn, al_text);
                                    }
                                    else
                                    {
                                        // The alarm is already open, so this packet's coordinate
                                        // is added to it instead.
                                        if (maxParkAlarmId.ContainsKey(obj.Uid) && maxParkAlarmId[obj.Uid] > 0)
                                        {
                                            continueMaxParkAlarm(ref conn, CoordId, EvTime);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {//не начали выполнять еще задание, попали в точку
                        // Before a task runs, only the start point produces a visit alarm.
                        if (currpoint.PointOrder == 0)
                        {
                            if (showPointsVisitInfo)
                                startEnterToPointTask(EvTime, CoordId, ref conn, "Посещение точки " + currpoint.UserPoint.Name);
                        }
                    }
                    // This bookkeeping runs for every in-point packet, after the checks above have
                    // compared against the previous values.
                    LastGraphPoint[obj.Uid] = currpoint.PointOrder;
                    int ind = currpoint.PointOrder;
                    // Keeps the highest order reached: a stored 2 with current 1 stays 2, and a
                    // stored 2 with current 3 becomes 3.
                    if (maxVisitedGraphPoint.ContainsKey(obj.Uid)) ind = maxVisitedGraphPoint[obj.Uid];
                    maxVisitedGraphPoint[obj.Uid] = Math.Max(ind, currpoint.PointOrder);
                    // Refreshed on every packet inside, so leaving is timed from the last packet
                    // in the point.
                    LeaveGraphTime[obj.Uid] = EvTime;
                    LastCoordInPoint[obj.Uid] = true;
                    if (!VisitedPoints.ContainsKey(obj.Uid)) VisitedPoints[obj.Uid] = new List<int>();
                    if (!((List<int>)VisitedPoints[obj.Uid]).Contains(currpoint.PointOrder))
                        ((List<int>)VisitedPoints[obj.Uid]).Add(currpoint.PointOrder);
                }
                else
                {
                    // Outside every point while a task runs: the packet is added to the task
                    // alarm, any over-stay alarm closes, and the late-arrival check runs.
                    if (StartControl.ContainsKey(obj.Uid) && StartControl[obj.Uid])
                    {
                        #region continueTask
                        continueTask(ref conn, CoordId, EvTime);
                        #endregion continueTask
                        fl = true;

                        #region maxparkalarm
                        endMaxParkAlarm(EvTime, CoordId, ref conn, obj);
                        #endregion maxparkalarm

                        #region lateprocess
                        if (ControlArrivalTime)
                        {
                            if (LastGraphPoint.ContainsKey(obj.Uid))
                            {
                                int lastpoint = LastGraphPoint[obj.Uid];
                                // The next expected point is the one whose order follows the last
                                // point visited. After the final point there is none, so no late
                                // check happens.
                                fmCheckPointFeaturePoint nextpoint = getPointOnOrder(lastpoint + 1);
                                if (nextpoint != null)
                                {
                                    if (LeaveGraphTime.ContainsKey(obj.Uid))
                                    {
                                        // Elapsed seconds since the last in-point packet are
                                        // compared with TimeOfArrival. Example: the last packet in
                                        // point 1 is at 10:00:00 and point 2 allows 600. A packet
                                        // at 10:10:30 gives 630 > 600 and opens the late alarm.
                                        if ((EvTime - LeaveGraphTime[obj.Uid]).TotalSeconds > nextpoint.TimeOfArrival)
                                        {
                                            fl = true;
                                            //опоздал на точку
                                            if (!lateAlarmId.ContainsKey(obj.Uid) || lateAlarmId[obj.Uid] <= 0)
                                            {
                                                al_text = string.Format("Опоздание прибытия в точку {0}", nextpoint.UserPoint.Name);
                                                startLateAlarm(EvTime, CoordId, ref conn, al_text);
                                            }
                                            // While the late alarm stays open, packets are
                                            // appended to it through continueLateAlarm.
                                            if (lateAlarmId.ContainsKey(obj.Uid) && lateAlarmId[obj.Uid] > 0)
                                            {
                                                continueLateAlarm(ref conn, CoordId, EvTime);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion lateprocess
                    }
                    else
                    {
                        // Leaving the start point while no task runs starts a task. The visited
                        // list restarts with 0, the highest order becomes 0, and the late alarm id
                        // is set to -1. Example: with points 0 to 3, the object waits in point 0;
                        // the first packet outside it starts the task.
                        if (LastGraphPoint.ContainsKey(obj.Uid) && LastGraphPoint[obj.Uid] == 0)
                        {
                            StartControl[obj.Uid] = true;
                            VisitedPoints[obj.Uid] = new List<int>();
                            //создание аларма - начали выполнять задание
                            startTask(EvTime, CoordId, ref conn, "Выполнение задания " + this.Name);
                            if (!((List<int>)VisitedPoints[obj.Uid]).Contains(LastGraphPoint[obj.Uid]))
                                ((List<int>)VisitedPoints[obj.Uid]).Add(LastGraphPoint[obj.Uid]);
                            maxVisitedGraphPoint[obj.Uid] = LastGraphPoint[obj.Uid];
                            lateAlarmId[obj.Uid] = -1;
                            fl = true;
                        }
                    }
                    // Leaving a point while a task runs, including a task started on this packet,
                    // closes the visit alarm.
                    if (StartControl.ContainsKey(obj.Uid) && StartControl[obj.Uid])
                    {
                        if (showPointsVisitInfo)
                            endEnterToPointTask(EvTime, CoordId, ref conn, obj);
                    }
                    // Only the transition from inside to outside is recorded, so
                    // LastCoordIdInPoint keeps the first outside coordinate.
                    if (LastCoordInPoint.ContainsKey(obj.Uid) && LastCoordInPoint[obj.Uid])
                    {
                        LastCoordInPoint[obj.Uid] = false;
                        LastCoordIdInPoint[obj.Uid] = CoordId;
                    }
                }
                // After a TT_InLastPoint end, a visit alarm that is still open is closed on this
                // same packet.
                if (end_point_vis)
                {
                    if (WasEndPointAlarm.ContainsKey(obj.Uid) && !WasEndPointAlarm[obj.Uid])
                    {
                        endEnterToPointTask(EvTime, CoordId, ref conn, obj);
                    }
                    end_point_vis = false;
                }
                // Makes sure every evaluated object has a StartControl key.
                if (!StartControl.ContainsKey(obj.Uid)) StartControl[obj.Uid] = false;
                if (StartControl.ContainsKey(obj.Uid) && StartControl[obj.Uid] &&
                    EndTaskType == EndCheckPointTaskType.TT_OnTimer)
                {
                    // StartTaskTime is written only by startTask, which skips features with at
                    // most one point. For those features this timer never ends a task.
                    if (StartTaskTime.ContainsKey(obj.Uid) && (EvTime - StartTaskTime[obj.Uid]).TotalHours > HoursToEnd)
                    {
                        StartControl[obj.Uid] = false;
                        endTask(EvTime, CoordId, ref conn, obj);//for stopping alarms
                    }
                }
                // While a task runs every packet reports true, so checkAlarm returns Priority for
                // the whole task.
                if (StartControl.ContainsKey(obj.Uid) && StartControl[obj.Uid])
                {
                    fl = true;//high
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            return fl;
        }

        /// <summary>
        /// Linear search by PointOrder rather than by list index. Returns null when no point has
        /// that order, for example the successor of the final point.
        /// </summary>
        private fmCheckPointFeaturePoint getPointOnOrder(int order)
        {
            for (int j = 0; j < Points.Count; j++)
            {
                if (Points[j].PointOrder == order)
                    return Points[j];
            }
            return null;
        }

        /// <summary>
        /// Returns the points whose area contains the position. Returns null when there are none or
        /// when an error occurs.
        /// </summary>
        private List<fmCheckPointFeaturePoint> getCurrentPoint(double Lat, double Lon)
        {
            // Distances are rounded to whole units of CountDistanceClass.Distance and compared
            // with each UserPoint.Radius in those same units.
            int minDist = 100000;
            List<fmCheckPointFeaturePoint> ret = null;
            if (Points == null || Points.Count == 0) return ret;
            ret = new List<fmCheckPointFeaturePoint>();
            try
            {
                for (int j = 0; j < Points.Count; j++)
                {
                    // Distance is measured to the first vertex of each UserPoint, so every point
                    // needs at least one vertex. A point with none throws, and the whole lookup
                    // returns null.
                    double dist = GeogrToMetric(Lat, Lon, Points[j].UserPoint.Points[0].Lat, Points[j].UserPoint.Points[0].Lon, 0, 0);
                    // A point is considered only when its distance is below the rounded smallest
                    // distance seen so far. Example: A at 50 and B at 30, both with radius 100,
                    // gives [A, B]. If B is at 70 instead, B is never checked against its radius
                    // and the result is [A]. Element 0 is therefore the earliest listed qualifying
                    // point, not the nearest.
                    if (dist < minDist)
                    {
                        minDist = (int)Math.Round(dist);
                        if (minDist < Points[j].UserPoint.Radius)
                            ret.Add(Points[j]);
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                ret = null;
            }
            // An empty result is turned into null, so callers test only for null.
            if (ret != null && ret.Count == 0) ret = null;
            return ret;
        }

        /// <summary>
        /// Creates a CountDistanceClass per call. Callers in this class always pass 0 for both
        /// altitudes.
        /// </summary>
        private double GeogrToMetric(double Lat1, double Lon1, double Lat2, double Lon2, double alt1, double alt2)
        {
            CountDistanceClass cls = new CountDistanceClass();
            return cls.Distance(Lat1, Lon1, Lat2, Lon2, alt1, alt2);
        }

        /// <summary>
        /// Opens the task alarm for CurrObj: an fm_alarms row with aend set to the coordinate and
        /// information priority, then a first link row in the object's fm_a table. It records the
        /// alarm uid and start time for the object. Features with at most one point get no task
        /// alarm.
        /// </summary>
        private void startTask(DateTime EvTime, long CoordId, ref MySql.Data.MySqlClient.MySqlConnection conn, string al_text)
        {
            if (this.Points.Count <= 1) return; //no task - no control - no alarm
            try
            {
                string query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) " +
                    "values ({0},{1},@alarmtext,{3},{4},{5})";
                // Index 2 (al_text) is missing from the template; the text reaches the row through
                // the @alarmtext parameter.
                query = string.Format(query, CurrObj.Uid, CoordId, al_text, (int)fmPriorityEnum.P_Information,
                    (int)fmAlarmTypeEnum.AT_CheckPoint, this.Uid);
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@alarmtext", al_text ?? "");
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "select LAST_INSERT_ID()";
                    long alarmId = Convert.ToInt64(cmd.ExecuteScalar());
                    // The table name is built from the object's IMEI. Every alarm helper adds its
                    // coordinate link rows to this per-object table.
                    query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                    query = string.Format(query, CurrObj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();
                    // Recorded only after both inserts succeed. After an exception the object has
                    // no task alarm id.
                    StartTaskAlarmId[CurrObj.Uid] = alarmId;
                    StartTaskTime[CurrObj.Uid] = EvTime;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Opens a point-visit information alarm with the same row layout as startTask.
        /// WasEndPointAlarm becomes false, which blocks a second visit alarm until
        /// endEnterToPointTask closes this one.
        /// </summary>
        private void startEnterToPointTask(DateTime EvTime, long CoordId, ref MySql.Data.MySqlClient.MySqlConnection conn, string al_text)
        {
            if (!WasEndPointAlarm.ContainsKey(CurrObj.Uid) || WasEndPointAlarm[CurrObj.Uid] == false) return;//if no closed older alarm about enter to pount - return
            if (!showPointsVisitInfo) return;
            try
            {
                string query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) " +
                    "values ({0},{1},@alarmtext,{3},{4},{5})";
                query = string.Format(query, CurrObj.Uid, CoordId, al_text, (int)fmPriorityEnum.P_Information,
                    (int)fmAlarmTypeEnum.AT_CheckPoint, this.Uid);
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@alarmtext", al_text ?? "");
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "select LAST_INSERT_ID()";
                    long alarmId = Convert.ToInt64(cmd.ExecuteScalar());
                    query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                    query = string.Format(query, CurrObj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();
                    StartPointAlarmId[CurrObj.Uid] = alarmId;
                    WasEndPointAlarm[CurrObj.Uid] = false;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Opens a late-arrival alarm with P_UnSerious priority. While one is open for the object,
        /// further calls return at once, even when the text would differ.
        /// </summary>
        private void startLateAlarm(DateTime EvTime, long CoordId, ref MySql.Data.MySqlClient.MySqlConnection conn, string al_text)
        {
            if (lateAlarmId.ContainsKey(CurrObj.Uid) && lateAlarmId[CurrObj.Uid] > 0) return;//не открываем два раза, даже если они не равны - считаем, что он связан 
            try
            {
                string query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) " +
                    "values ({0},{1},@alarmtext,{3},{4},{5})";
                query = string.Format(query, CurrObj.Uid, CoordId, al_text, (int)fmPriorityEnum.P_UnSerious,
                    (int)fmAlarmTypeEnum.AT_CheckPoint, this.Uid);
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@alarmtext", al_text ?? "");
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "select LAST_INSERT_ID()";
                    long alarmId = Convert.ToInt64(cmd.ExecuteScalar());
                    query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                    query = string.Format(query, CurrObj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();
                    lateAlarmId[CurrObj.Uid] = alarmId;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Closes the late-arrival alarm: sets zend to the current coordinate and adds that
        /// coordinate as a link row. Setting the id to -1 afterwards lets the next late arrival
        /// open a new alarm.
        /// </summary>
        private void endLateAlarm(DateTime EvTime, long CoordId, ref MySql.Data.MySqlClient.MySqlConnection conn, fmObject obj)
        {
            if (!lateAlarmId.ContainsKey(obj.Uid) || lateAlarmId[obj.Uid] <= 0) return;//если нет закрытия этого дела
            try
            {
                long alarmId = lateAlarmId[obj.Uid];
                string query = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarmId);
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.ExecuteNonQuery();
                    query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                    query = string.Format(query, obj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();
                }
                // Reset only after both statements succeed. After a failure the id stays, and a
                // later call tries the close again.
                lateAlarmId[obj.Uid] = -1;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Appends the current coordinate to the open late-arrival alarm. Needs both a task alarm
        /// id and an open late alarm for CurrObj.
        /// </summary>
        private void continueLateAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long CoordId, DateTime EvTime)
        {
            if (!StartTaskAlarmId.ContainsKey(CurrObj.Uid)) return;//нет такого задания на включение в аларм
            if (!lateAlarmId.ContainsKey(CurrObj.Uid) || lateAlarmId[CurrObj.Uid] <= 0) return;//если нет такого ехалерта
            try
            {
                string query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                query = string.Format(query, CurrObj.IMEI, lateAlarmId[CurrObj.Uid], CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Opens the over-stay alarm with P_UnSerious priority, at most one per object at a time.
        /// </summary>
        private void startMaxParkAlarm(DateTime EvTime, long CoordId, ref MySql.Data.MySqlClient.MySqlConnection conn, string al_text)
        {
            if (maxParkAlarmId.ContainsKey(CurrObj.Uid) && maxParkAlarmId[CurrObj.Uid] > 0) return;//не открываем два раза, даже если они не равны - считаем, что он связан 
            try
            {
                string query = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) " +
                    "values ({0},{1},@alarmtext,{3},{4},{5})";
                query = string.Format(query, CurrObj.Uid, CoordId, al_text, (int)fmPriorityEnum.P_UnSerious,
                    (int)fmAlarmTypeEnum.AT_CheckPoint, this.Uid);
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@alarmtext", al_text ?? "");
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "select LAST_INSERT_ID()";
                    long alarmId = Convert.ToInt64(cmd.ExecuteScalar());
                    query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                    query = string.Format(query, CurrObj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();
                    maxParkAlarmId[CurrObj.Uid] = alarmId;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Closes the over-stay alarm. Called on every outside packet during a task and returns at
        /// once when none is open.
        /// </summary>
        private void endMaxParkAlarm(DateTime EvTime, long CoordId, ref MySql.Data.MySqlClient.MySqlConnection conn, fmObject obj)
        {
            if (!maxParkAlarmId.ContainsKey(obj.Uid) || maxParkAlarmId[obj.Uid] <= 0) return;//если нет закрытия этого дела
            try
            {
                long alarmId = maxParkAlarmId[obj.Uid];
                string query = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarmId);
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.ExecuteNonQuery();
                    query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                    query = string.Format(query, obj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();
                }
                maxParkAlarmId[obj.Uid] = -1;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Appends the current coordinate to the open over-stay alarm. Has the same two
        /// preconditions as continueLateAlarm.
        /// </summary>
        private void continueMaxParkAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long CoordId, DateTime EvTime)
        {
            if (!StartTaskAlarmId.ContainsKey(CurrObj.Uid)) return;//нет такого задания на включение в аларм
            if (!maxParkAlarmId.ContainsKey(CurrObj.Uid) || maxParkAlarmId[CurrObj.Uid] <= 0) return;//если нет такого ехалерта
            try
            {
                string query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                query = string.Format(query, CurrObj.IMEI, maxParkAlarmId[CurrObj.Uid], CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Closes the point-visit alarm and frees the object for its next visit alarm. Guard and
        /// state use CurrObj; the callers in this class pass that same object as obj.
        /// </summary>
        private void endEnterToPointTask(DateTime EvTime, long CoordId, ref MySql.Data.MySqlClient.MySqlConnection conn, fmObject obj)
        {
            if (!StartPointAlarmId.ContainsKey(CurrObj.Uid) || StartPointAlarmId[CurrObj.Uid] <= 0) return;//если нет закрытия этого дела
            if (!showPointsVisitInfo) return;
            try
            {
                long alarmId = StartPointAlarmId[CurrObj.Uid];
                string query = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarmId);
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.ExecuteNonQuery();
                    query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                    query = string.Format(query, CurrObj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();
                }
                WasEndPointAlarm[CurrObj.Uid] = true;
                StartPointAlarmId[CurrObj.Uid] = -1;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Finishes the running task for obj. Features with at most one point have no task alarm,
        /// so they only handle deactivation and reset state. Otherwise it reports unvisited points
        /// when order control is off, closes the task alarm, and optionally deactivates the
        /// feature. It then resets the object's run state and closes any open visit and
        /// late-arrival alarms.
        /// </summary>
        private void endTask(DateTime EvTime, long CoordId, ref MySql.Data.MySqlClient.MySqlConnection conn, fmObject obj)
        {
            if (this.Points.Count <= 1)
            {
                if (NeedDeactive)
                {
                    try
                    {
                        // Deactivation persists the whole feature through updateFeature, which
                        // uses a new connection of its own. It then loads each assigned object on
                        // the caller's connection to collect IMEIs and raises the update event.
                        this.Active = false;
                        updateFeature();
                        List<string> IMEIs = new List<string>();
                        for (int j = 0; j < ObjectsId.Count; j++)
                        {
                            fmObject tobj = new fmObject();
                            tobj.Uid = ObjectsId[j];
                            tobj.loadObject(ref conn);
                            if (tobj != null)
                                IMEIs.Add(tobj.IMEI);
                        }
                        if (OnNeedUpdateCheckPointEvent != null)
                            OnNeedUpdateCheckPointEvent(this.Uid, IMEIs, IMEIs, false);
                    }
                    catch (Exception ex) { fmServer.OnError(ex); }
                }
                StartControl[obj.Uid] = false;
                maxVisitedGraphPoint[obj.Uid] = 0;
                return; //no task - no control - no alarm
            }
            try
            {
                // Throws KeyNotFoundException when startTask never recorded an alarm for this
                // object. The exception is reported and the rest of this block is skipped,
                // including the state reset. The two blocks after it still run.
                long alarmId = StartTaskAlarmId[CurrObj.Uid];
                if (!ControlOrder)
                {
                    // Each point missing from the visited list gets its own immediately closed
                    // alarm at the current coordinate, with the feature's Priority.
                    for (int j = 0; j < Points.Count; j++)
                    {
                        if (!((List<int>)VisitedPoints[obj.Uid]).Contains(Points[j].PointOrder))
                        {
                            string al_text = "Не посещена точка " + Points[j].UserPoint.Name;
                            startEndAlarm(ref conn, CoordId, CoordId, EvTime, al_text);
                        }
                    }
                }
                //upd end
                string query = string.Format("update fm_alarms set zend={0} where uid={1}", CoordId, alarmId);
                // Closing the task alarm sets its zend and adds the final coordinate as a link
                // row.
                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn);
                cmd.ExecuteNonQuery();
                query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                query = string.Format(query, CurrObj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();
                if (NeedDeactive)
                {
                    try
                    {
                        this.Active = false;
                        updateFeature();
                        List<string> IMEIs = new List<string>();
                        for (int j = 0; j < ObjectsId.Count; j++)
                        {
                            fmObject tobj = new fmObject();
                            tobj.Uid = ObjectsId[j];
                            tobj.loadObject(ref conn);
                            if (tobj != null)
                                IMEIs.Add(tobj.IMEI);
                        }
                        if (OnNeedUpdateCheckPointEvent != null)
                            OnNeedUpdateCheckPointEvent(this.Uid, IMEIs, IMEIs, false);
                    }
                    catch (Exception ex) { fmServer.OnError(ex); }
                }
                // With StartControl false the run is over. The object must enter point 0 and leave
                // it again to start a new task.
                StartControl[obj.Uid] = false;
                maxVisitedGraphPoint[obj.Uid] = 0;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            try
            {
                // Closes a visit alarm that is still open when the task ends.
                if (WasEndPointAlarm.ContainsKey(CurrObj.Uid) && !WasEndPointAlarm[CurrObj.Uid] && showPointsVisitInfo)
                    endEnterToPointTask(EvTime, CoordId, ref conn, obj);
            }
            catch (Exception ex) { fmServer.OnError(ex); }
            try
            {
                // endLateAlarm already reports its own errors and returns at once when no late
                // alarm is open.
                endLateAlarm(EvTime, CoordId, ref conn, obj);
            }
            catch
            { }
        }

        /// <summary>
        /// Adds the current coordinate as a link row of the open task alarm. Does nothing for
        /// features with at most one point, or when no task alarm id is recorded for CurrObj.
        /// </summary>
        private void continueTask(ref MySql.Data.MySqlClient.MySqlConnection conn, long CoordId, DateTime EvTime)
        {
            if (this.Points.Count <= 1 || !StartTaskAlarmId.ContainsKey(CurrObj.Uid)) return; //no task - no control -  no alarm
            //если есть уже id открытого задания для аларма - включаем в него данное событие
            try
            {
                string query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                query = string.Format(query, CurrObj.IMEI, StartTaskAlarmId[CurrObj.Uid], CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Writes an alarm that is opened and closed at once (aend and zend both given) with the
        /// feature's Priority, plus one link row for aend. Used for order-violation and
        /// missed-point alarms.
        /// </summary>
        private void startEndAlarm(ref MySql.Data.MySqlClient.MySqlConnection conn, long aend,
            long zend, DateTime EvTime, string al_text)
        {
            try
            {
                string query = "insert into fm_alarms (objectid,aend,zend,alarmtext,priority,flag,sensorid) " +
                    "values ({0},{1},{2},@alarmtext,{4},{5},{6})";
                // Index 3 (al_text) is missing from the template; the text goes through the
                // @alarmtext parameter.
                query = string.Format(query, CurrObj.Uid, aend, zend, al_text, (int)Priority, (int)fmAlarmTypeEnum.AT_CheckPoint, this.Uid);
                using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@alarmtext", al_text ?? "");
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "select LAST_INSERT_ID()";
                    long alarmId = Convert.ToInt64(cmd.ExecuteScalar());
                    query = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                    query = string.Format(query, CurrObj.IMEI, alarmId, aend, EvTime.ToString(fmServer.DateTimeFormat));
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Replays a stored track for obj and returns the alarms it would produce as fmAlarms
        /// objects, with no database writes and no use of checkFeature's per-object dictionaries.
        /// Packets are handled in list order, and their Time differences drive all timing. An
        /// exception stops the replay and returns the alarms gathered so far.
        /// </summary>
        public List<fmAlarms> getPostAlarms(fmObject obj, List<Terminal_Paket> pakets)
        {
            List<fmAlarms> ret = new List<fmAlarms>();
            // An empty packet list returns an empty result before any other check.
            if (pakets.Count == 0) return ret;
            // fl marks a running task, lastpoint is the order of the last point the track was
            // inside (-1 before any), and endflag asks for an open visit alarm to be closed at the
            // end of the iteration.
            bool fl = false;
            int lastpoint = -1;
            bool endflag = false;
            if (!Active) return ret;
            // cpoints holds the orders visited in the current task. incidTime is the time of the
            // last in-point packet, or of the packet that closed the previous visit alarm.
            List<int> cpoints = new List<int>();
            DateTime incidTime = DateTime.MinValue;
            DateTime pointTime = DateTime.MinValue;
            string pointTimeStr = "";
            DateTime startTime = DateTime.MinValue;
            bool withPoint = false;
            // wasStartPoint true means no visit alarm is open; a visit opens by setting it false.
            bool wasStartPoint = true;//start true for not open start point alarm!
            // maxParkTime holds the time of the first packet that exceeded the point's maximum
            // stay. The alarm is emitted the next time the track is outside every point.
            DateTime maxParkTime = DateTime.MinValue;
            string maxParkPointName = "";
            try
            {
                for (int i = 0; i < pakets.Count; i++)
                {
                    // Active can be switched off by this replay itself, when a single-point
                    // feature with NeedDeactive finishes. The replay then stops at the next
                    // packet.
                    if (!Active)
                    {
                        endflag = true;
                        break;//если вырубили точку посреди анализа движения
                    }
                    fmCheckPointFeaturePoint currpoint = null;
                    // GPSData is read without a validity check. A packet with null GPSData throws
                    // and ends the replay with the alarms gathered so far.
                    List<fmCheckPointFeaturePoint> currpoints = getCurrentPoint(pakets[i].GPSData.Latitude, pakets[i].GPSData.Longitude);
                    if (currpoints != null)
                    {
                        if (currpoints.Count == 1 || !ControlOrder)
                        {
                            currpoint = currpoints[0];
                        }
                        // Unlike checkFeature, overlaps are resolved here against the last point's
                        // order instead of the highest reached, and regardless of whether a task
                        // is running.
                        if (currpoints.Count > 1 && ControlOrder)
                        {
                            if (lastpoint < 0)
                                currpoint = currpoints[0];
                            else
                            {
                                for (int j = 0; j < currpoints.Count; j++)
                                {
                                    if (currpoints[j].PointOrder < lastpoint) continue;
                                    else
                                    {
                                        currpoint = currpoints[j];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (currpoint != null)
                    {
                        if (fl)
                        {
                            #region show point visit
                            // The visit start is taken from the first packet of the stay and kept
                            // until the visit alarm is emitted.
                            if (showPointsVisitInfo)
                            {
                                if (!withPoint && pointTime == DateTime.MinValue)
                                {
                                    pointTime = pakets[i].Time;
                                }
                                pointTimeStr = currpoint.UserPoint.Name;
                                wasStartPoint = false;
                            }
                            #endregion show point visit
                            #region endTask
                            if (currpoint.PointOrder == 0)
                            {
                                // Under TT_BackToBegin, returning to point 0 from a later point
                                // ends the task. The task alarm spans startTime to this packet and
                                // is added only when startTime was set.
                                if (lastpoint > 0 && EndTaskType == EndCheckPointTaskType.TT_BackToBegin)
                                {
                                    if (!cpoints.Contains(currpoint.PointOrder))
                                        cpoints.Add(currpoint.PointOrder);
                                    fmAlarms al = new fmAlarms();
                                    al.AlarmText = "Выполнение задания " + this.Name;
                                    al.ATime = startTime;
                                    al.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                    al.ObjectId = obj.Uid;
                                    al.Priority = fmPriorityEnum.P_Information;
                                    al.SensorId = this.Uid;
                                    al.ZTime = pakets[i].Time;
                                    if (al.ATime != DateTime.MinValue && al.ZTime != DateTime.MinValue)
                                        ret.Add(al);
                                    // Single-point features only switch Active off when
                                    // NeedDeactive is on. Multi-point features report unvisited
                                    // points when order control is off, with ATime and ZTime both
                                    // at this packet, and close an open visit alarm.
                                    if (this.Points.Count <= 1)
                                    {
                                        if (NeedDeactive)
                                            this.Active = false;
                                    }
                                    else
                                    {
                                        if (!ControlOrder)
                                        {
                                            for (int j = 0; j < Points.Count; j++)
                                            {
                                                if (!cpoints.Contains(Points[j].PointOrder))
                                                {
                                                    string al_text = "Не посещена точка " + Points[j].UserPoint.Name;
                                                    fmAlarms al1 = new fmAlarms();
                                                    al1.AlarmText = al_text;
                                                    al1.ATime = pakets[i].Time;
                                                    al1.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                                    al1.ObjectId = obj.Uid;
                                                    al1.Priority = fmPriorityEnum.P_Information;
                                                    al1.SensorId = this.Uid;
                                                    al1.ZTime = pakets[i].Time;
                                                    if (al1.ATime != DateTime.MinValue && al1.ZTime != DateTime.MinValue)
                                                        ret.Add(al1);
                                                }
                                            }
                                        }
                                        if (!wasStartPoint && showPointsVisitInfo)
                                        {
                                            string al_text = "Посещение точки " + pointTimeStr;
                                            fmAlarms al1 = new fmAlarms();
                                            al1.AlarmText = al_text;
                                            al1.ATime = pointTime;
                                            al1.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                            al1.ObjectId = obj.Uid;
                                            al1.Priority = fmPriorityEnum.P_Information;
                                            al1.SensorId = this.Uid;
                                            al1.ZTime = pakets[i].Time;
                                            if (al1.ATime != DateTime.MinValue && al1.ZTime != DateTime.MinValue)
                                                ret.Add(al1);
                                            pointTime = DateTime.MinValue;
                                            wasStartPoint = true;
                                        }
                                    }
                                    // Ends the run. lastpoint becomes 0 below, so the next packet
                                    // outside point 0 starts a new task.
                                    fl = false;
                                }
                            }
                            if (currpoint.PointOrder == Points.Count - 1)
                            {
                                // Under TT_InLastPoint, reaching the last point by list index from
                                // another point ends the task. lastpoint is never -1 once fl is
                                // true, because a task starts only after point 0.
                                if (lastpoint != -1 && lastpoint != currpoint.PointOrder && EndTaskType == EndCheckPointTaskType.TT_InLastPoint)//конец задания
                                {
                                    if (!cpoints.Contains(currpoint.PointOrder))
                                        cpoints.Add(currpoint.PointOrder);
                                    fmAlarms al = new fmAlarms();
                                    al.AlarmText = "Выполнение задания " + this.Name;
                                    al.ATime = startTime;
                                    al.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                    al.ObjectId = obj.Uid;
                                    al.Priority = fmPriorityEnum.P_Information;
                                    al.SensorId = this.Uid;
                                    al.ZTime = pakets[i].Time;
                                    if (al.ATime != DateTime.MinValue && al.ZTime != DateTime.MinValue)
                                        ret.Add(al);
                                    if (this.Points.Count <= 1)
                                    {
                                        if (NeedDeactive)
                                            this.Active = false;
                                    }
                                    else
                                    {
                                        if (!ControlOrder)
                                        {
                                            for (int j = 0; j < Points.Count; j++)
                                            {
                                                if (!cpoints.Contains(Points[j].PointOrder))
                                                {
                                                    string al_text = "Не посещена точка " + Points[j].UserPoint.Name;
                                                    fmAlarms al1 = new fmAlarms();
                                                    al1.AlarmText = al_text;
                                                    al1.ATime = pakets[i].Time;
                                                    al1.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                                    al1.ObjectId = obj.Uid;
                                                    al1.Priority = fmPriorityEnum.P_Information;
                                                    al1.SensorId = this.Uid;
                                                    al1.ZTime = pakets[i].Time;
                                                    if (al1.ATime != DateTime.MinValue && al1.ZTime != DateTime.MinValue)
                                                        ret.Add(al1);
                                                }
                                            }
                                        }
                                        if (!wasStartPoint && showPointsVisitInfo)
                                        {
                                            string al_text = "Посещение точки " + pointTimeStr;
                                            fmAlarms al1 = new fmAlarms();
                                            al1.AlarmText = al_text;
                                            al1.ATime = pointTime;
                                            al1.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                            al1.ObjectId = obj.Uid;
                                            al1.Priority = fmPriorityEnum.P_Information;
                                            al1.SensorId = this.Uid;
                                            al1.ZTime = pakets[i].Time;
                                            if (al1.ATime != DateTime.MinValue && al1.ZTime != DateTime.MinValue)
                                                ret.Add(al1);
                                            pointTime = DateTime.MinValue;
                                            wasStartPoint = true;
                                        }
                                    }
                                    // endflag makes the code after the point handling close the
                                    // visit alarm at this packet.
                                    endflag = true;//для того чтобы не создать алармы о посещении точки 2 раза
                                    fl = false;
                                }
                            }
                            #endregion endTask
                            // On a change of point, the visit name is recorded. With order
                            // control, a forward jump raises an order alarm, and an arrival at
                            // exactly the next order is checked for lateness.
                            if (currpoint.PointOrder != lastpoint)
                            {
                                if (!withPoint && pointTime == DateTime.MinValue) pointTime = pakets[i].Time;
                                pointTimeStr = currpoint.UserPoint.Name;
                                if (ControlOrder)
                                {
                                    if (currpoint.PointOrder != (lastpoint + 1))
                                    {
                                        if (currpoint.PointOrder > lastpoint)
                                        {
                                            string lastpointname = "";
                                            for (int j = 0; j < Points.Count; j++)
                                                if (Points[j].PointOrder == lastpoint)
                                                    lastpointname = Points[j].UserPoint.Name;
                                            string al_text = string.Format("Нарушение последовательности посещения. ({0} -> {1})", lastpointname, currpoint.UserPoint.Name);
                                            fmAlarms al = new fmAlarms();
                                            al.AlarmText = al_text;
                                            al.ATime = pakets[i].Time;
                                            al.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                            al.ObjectId = obj.Uid;
                                            al.Priority = fmPriorityEnum.P_Information;
                                            al.SensorId = this.Uid;
                                            al.ZTime = pakets[i].Time;
                                            if (al.ATime != DateTime.MinValue && al.ZTime != DateTime.MinValue)
                                                ret.Add(al);
                                        }
                                    }
                                    else
                                    {
                                        // Lateness is measured from incidTime. Example: incidTime
                                        // 10:00:00, arrival at point 2 at 10:12:00 with
                                        // TimeOfArrival 600. That gives 720 > 600, and an alarm
                                        // from 10:10:00 to 10:12:00.
                                        if (ControlArrivalTime && incidTime != DateTime.MinValue)
                                        {
                                            TimeSpan ts = pakets[i].Time - incidTime;
                                            if (ts.TotalSeconds > currpoint.TimeOfArrival)
                                            {
                                                string al_text = string.Format("Точка {0}. Опоздание.", currpoint.UserPoint.Name,
                                                    TimeSpan.FromSeconds((int)ts.TotalSeconds - currpoint.TimeOfArrival));
                                                fmAlarms al = new fmAlarms();
                                                al.AlarmText = al_text;
                                                al.ATime = incidTime.AddSeconds(currpoint.TimeOfArrival);
                                                al.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                                al.ObjectId = obj.Uid;
                                                al.Priority = fmPriorityEnum.P_Information;
                                                al.SensorId = this.Uid;
                                                al.ZTime = pakets[i].Time;
                                                if (al.ATime != DateTime.MinValue && al.ZTime != DateTime.MinValue)
                                                    ret.Add(al);
                                            }
                                        }
                                    }
                                }
                            }
                            // Over-stay here depends only on a positive MaxTimeInto, not on
                            // ControlArrivalTime, and is measured from pointTime. Example: a
                            // 10-minute limit, pointTime 09:00 and a packet at 09:11 set
                            // maxParkTime to 09:11. The P_Serious alarm is emitted on the next
                            // packet outside every point.
                            if (fl)
                            {
                                if (pointTime == DateTime.MinValue) pointTime = pakets[i].Time;
                                if (currpoint.MaxTimeInto.TotalSeconds > 0)
                                {
                                    if ((pakets[i].Time - pointTime) > currpoint.MaxTimeInto)
                                    {
                                        if (maxParkTime == DateTime.MinValue)
                                        {
                                            maxParkTime = pakets[i].Time;
                                            maxParkPointName = currpoint.UserPoint.Name;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Before a task starts, every packet in point 0 moves startTime
                            // forward. The task therefore starts at the last packet seen inside
                            // the start point.
                            if (currpoint.PointOrder == 0)
                            {
                                #region show point visit
                                if (showPointsVisitInfo)
                                {
                                    if (!withPoint && pointTime == DateTime.MinValue)
                                    {
                                        pointTime = pakets[i].Time;
                                    }
                                    pointTimeStr = currpoint.UserPoint.Name;
                                    wasStartPoint = false;
                                }
                                #endregion show point visit
                                startTime = pakets[i].Time;
                            }
                        }
                        // In-point bookkeeping that runs for every packet inside a point, after
                        // all comparisons with the previous lastpoint.
                        lastpoint = currpoint.PointOrder;
                        incidTime = pakets[i].Time;
                        withPoint = true;
                        if (!cpoints.Contains(currpoint.PointOrder))
                            cpoints.Add(currpoint.PointOrder);
                    }
                    else
                    {
                        // The first packet outside after point 0 starts a task. cpoints restarts
                        // with 0, and startTime is normally already set by the last packet in
                        // point 0.
                        if (!fl)
                        {
                            if (lastpoint == 0)
                            {
                                fl = true;
                                cpoints = new List<int>();
                                if (startTime == DateTime.MinValue) startTime = pakets[i].Time;
                                if (!cpoints.Contains(lastpoint))
                                    cpoints.Add(lastpoint);
                            }
                        }
                        if (fl)
                        {
                            // Without visit info, pointTime is cleared on each outside packet, so
                            // the next stay's over-stay time starts at its own first packet.
                            if (!showPointsVisitInfo) pointTime = DateTime.MinValue;
                            // Leaving a point closes the visit alarm. incidTime moves to this
                            // packet, so a later late check measures from here.
                            if (showPointsVisitInfo && !wasStartPoint)
                            {
                                string al_text = "Посещение точки " + pointTimeStr;
                                fmAlarms al = new fmAlarms();
                                al.AlarmText = al_text;
                                al.ATime = pointTime;
                                al.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                al.ObjectId = obj.Uid;
                                al.Priority = fmPriorityEnum.P_Information;
                                al.SensorId = this.Uid;
                                al.ZTime = pakets[i].Time;
                                if (al.ATime != DateTime.MinValue && al.ZTime != DateTime.MinValue)
                                    ret.Add(al);
                                wasStartPoint = true;
                                pointTime = DateTime.MinValue;
                                incidTime = pakets[i].Time;
                            }
                            // Emits the pending over-stay alarm from the time the limit was passed
                            // to this first outside packet.
                            if (maxParkTime != DateTime.MinValue)
                            {
                                string al_text = string.Format("Точка {0}. Превышение времени нахождения", maxParkPointName);
                                fmAlarms al = new fmAlarms();
                                al.AlarmText = al_text;
                                al.ATime = maxParkTime;
                                al.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                al.ObjectId = obj.Uid;
                                al.Priority = fmPriorityEnum.P_Serious;
                                al.SensorId = this.Uid;
                                al.ZTime = pakets[i].Time;
                                if (al.ATime != DateTime.MinValue && al.ZTime != DateTime.MinValue)
                                    ret.Add(al);
                                maxParkTime = DateTime.MinValue;
                            }
                            //coord not in point area
                        }
                    }
                    // Closes a visit alarm left open when a task ended on this packet.
                    if (endflag)
                    {
                        if (!wasStartPoint)
                        {
                            string al_text = "Посещение точки " + pointTimeStr;
                            fmAlarms al = new fmAlarms();
                            al.AlarmText = al_text;
                            al.ATime = pointTime;
                            al.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                            al.ObjectId = obj.Uid;
                            al.Priority = fmPriorityEnum.P_Information;
                            al.SensorId = this.Uid;
                            al.ZTime = pakets[i].Time;
                            if (al.ATime != DateTime.MinValue && al.ZTime != DateTime.MinValue)
                                ret.Add(al);
                            wasStartPoint = true;
                            pointTime = DateTime.MinValue;
                        }
                        endflag = false;
                    }
                    withPoint = false;
                    //check time of move
                    if (fl && EndTaskType == EndCheckPointTaskType.TT_OnTimer)
                    {
                        // TT_OnTimer ends the task once more than HoursToEnd hours have passed
                        // since startTime. It builds the same task, missed-point and visit alarms
                        // as the other end types.
                        if ((pakets[i].Time - startTime).TotalHours > HoursToEnd)
                        {
                            fl = false;
                            fmAlarms al = new fmAlarms();
                            al.AlarmText = "Выполнение задания " + this.Name;
                            al.ATime = startTime;
                            al.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                            al.ObjectId = obj.Uid;
                            al.Priority = fmPriorityEnum.P_Information;
                            al.SensorId = this.Uid;
                            al.ZTime = pakets[i].Time;
                            if (al.ATime != DateTime.MinValue && al.ZTime != DateTime.MinValue)
                                ret.Add(al);
                            if (this.Points.Count <= 1)
                            {
                                if (NeedDeactive)
                                    this.Active = false;
                            }
                            else
                            {
                                if (!ControlOrder)
                                {
                                    for (int j = 0; j < Points.Count; j++)
                                    {
                                        if (!cpoints.Contains(Points[j].PointOrder))
                                        {
                                            string al_text = "Не посещена точка " + Points[j].UserPoint.Name;
                                            fmAlarms al1 = new fmAlarms();
                                            al1.AlarmText = al_text;
                                            al1.ATime = pakets[i].Time;
                                            al1.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                            al1.ObjectId = obj.Uid;
                                            al1.Priority = fmPriorityEnum.P_Information;
                                            al1.SensorId = this.Uid;
                                            al1.ZTime = pakets[i].Time;
                                            if (al1.ATime != DateTime.MinValue && al1.ZTime != DateTime.MinValue)
                                                ret.Add(al1);
                                        }
                                    }
                                }
                                if (!wasStartPoint && showPointsVisitInfo)
                                {
                                    string al_text = "Посещение точки " + pointTimeStr;
                                    fmAlarms al1 = new fmAlarms();
                                    al1.AlarmText = al_text;
                                    al1.ATime = pointTime;
                                    al1.Flag = fmAlarmTypeEnum.AT_CheckPoint;
                                    al1.ObjectId = obj.Uid;
                                    al1.Priority = fmPriorityEnum.P_Information;
                                    al1.SensorId = this.Uid;
                                    al1.ZTime = pakets[i].Time;
                                    if (al1.ATime != DateTime.MinValue && al1.ZTime != DateTime.MinValue)
                                        ret.Add(al1);
                                    wasStartPoint = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            return ret;
        }
        #endregion ALARM
    }
}
