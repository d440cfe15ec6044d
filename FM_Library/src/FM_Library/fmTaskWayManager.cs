/*
 * Keeps an in-memory list of route tasks that are active or start within half an hour, and checks
 * incoming terminal packets against them. start opens one shared MySQL connection, loads the tasks
 * and arms a two-minute timer. Each tick closes expired tasks, reschedules the recurring ones or
 * drops them, and then loads newly due tasks. checkTasks runs per packet: it asks each ready task
 * of the packet's object for an alarm priority, and separately keeps an alarm open while the
 * object moves too fast with no task covering the packet time. The timer handler, checkTasks and
 * the two public list-editing methods share the list and connection under syncRoot.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;

namespace FM_Library
{
    [Serializable]
    public class fmTaskWayManager
    {
        private fmObjectGroupsGroup allGroups = null;
        /// <summary>
        /// Tasks currently tracked. loadCurrentTasks checks containsTask first, so it never adds a
        /// uid twice.
        /// </summary>
        private List<fmTaskWay> currentTasks = new List<fmTaskWay>();
        /// <summary>
        /// Opened in start and used for every query in this class. It is also passed by reference
        /// into the fmTaskWay end and alarm calls.
        /// </summary>
        private MySqlConnection conn = null;
        /// <summary>
        /// Read by the timer handler on each tick; stop sets it so the next tick halts the timer
        /// instead of working.
        /// </summary>
        private bool stopped = true;
        private System.Timers.Timer checkTaskTimer;
        private DateTime currentDate;
        private readonly object syncRoot = new object();

        /// <summary>
        /// Per IMEI: whether a no-task alarm is open, and the fm_alarms uid it was given.
        /// checkTasks creates both entries on an IMEI's first packet, as false and -1.
        /// </summary>
        private Dictionary<String, bool> wasAlarm = new Dictionary<string, bool>();
        private Dictionary<String, long> alarmId = new Dictionary<string, long>();

        /// <summary>
        /// Must run before checkTasks so the connection exists. A failure is reported and leaves
        /// the manager stopped, because the flag is cleared only just before the timer starts.
        /// </summary>
        public void start()
        {
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                this.currentDate = DateTime.Now.ToUniversalTime().Date;
                loadCurrentTasks();
                // 120000 ms makes the sweep run every two minutes.
                checkTaskTimer = new System.Timers.Timer(120000);
                checkTaskTimer.Elapsed += new System.Timers.ElapsedEventHandler(checkTaskTimer_Elapsed);
                stopped = false;
                checkTaskTimer.Start();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        private void checkTaskTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A tick arriving after stop halts the timer and leaves the list alone.
            if (stopped)
            {
                checkTaskTimer.Stop();
                return;
            }
            // The timer is stopped during the sweep so a slow pass cannot overlap the next tick.
            // It is restarted at the end even if stop was called meanwhile, and the following tick
            // then sees the flag.
            checkTaskTimer.Stop();
            lock (syncRoot)
            {
            try
            {
                bool firstCycle = false;
                bool nothingExpired=false;
                // Each pass handles at most one expired task and then breaks, because RemoveAt
                // shifts later indices. The while loop repeats until a full pass finds nothing
                // past its stop time.
                while (!firstCycle)
                {
                    nothingExpired = true;
                    for (int i = 0; i < currentTasks.Count; i++)
                    {
                        if (DateTime.Now.ToUniversalTime() > currentTasks[i].stopTime)
                        {
                            // Point, stop and track alarms are closed before the task itself, all
                            // stamped with the last coordinate the task recorded.
                            currentTasks[i].endEnterToPointTask(currentTasks[i].lastCoordTime,currentTasks[i].lastCoordId,ref conn);
                            currentTasks[i].endStopsAlarm(currentTasks[i].lastCoordTime, currentTasks[i].lastCoordId, ref conn);
                            currentTasks[i].endTrackAlarm(currentTasks[i].lastCoordTime, currentTasks[i].lastCoordId, ref conn);
                            currentTasks[i].endTask(currentTasks[i].lastCoordTime, currentTasks[i].lastCoordId, ref conn);
                            // A task with a non-empty usedDays is recurring: it is moved to its
                            // next chosen weekday and saved. It is still removed here, and
                            // loadCurrentTasks picks it up again once its new window is due.
                            if (!String.IsNullOrEmpty(currentTasks[i].usedDays))
                            {
                                updateTask(currentTasks[i]);
                            }
                            currentTasks.RemoveAt(i);
                            nothingExpired = false;
                            break;
                        }
                    }
                    firstCycle = nothingExpired;
                }
            }
            catch (Exception ex)
            {
                // An exception ends the sweep early, but the reload below still runs inside the
                // lock.
                fmServer.OnError(ex);
            }
            this.currentDate = DateTime.Now.ToUniversalTime().Date;
            loadCurrentTasks();
            }
            checkTaskTimer.Start();
        }

        /// <summary>
        /// The try covers the case where start never created the timer.
        /// </summary>
        public void stop()
        {
            stopped = true;
            try
            {
                checkTaskTimer.Stop();
            }
            catch { }
        }

        /// <summary>
        /// Shifts a recurring task to its next chosen weekday. usedDays is read as one digit per
        /// character, with 1 for Monday through 7 for Sunday to match the DayOfWeek conversion
        /// below. The first listed day greater than the start day is chosen, or the first listed
        /// day when none is greater; this is the nearest day when the digits are ascending.
        /// </summary>
        private void updateTask(fmTaskWay task)
        {
            List<int> usedDays = new List<int>();
            for (int i = 0; i < task.usedDays.Length; i++)
            {
                // A non-digit character makes Convert throw, which ends the current sweep in the
                // caller's catch.
                usedDays.Add(Convert.ToInt32(task.usedDays[i].ToString()));
            }
            if (usedDays.Count == 0) return;
            int day = (int)task.startTime.DayOfWeek;
            // DayOfWeek reports Sunday as 0, so it becomes 7 to sit after Saturday's 6.
            if (day == 0) day = 7;
            int useDay = 0;
            for (int i = 0; i < usedDays.Count; i++)
                if (usedDays[i] > day)
                {
                    useDay = usedDays[i];
                    break;
                }
            if (useDay == 0) useDay = usedDays[0];
            // Example: a Friday start (5) with usedDays "135" finds no listed day above 5, so
            // useDay is 1 and the else branch adds 7-(5-1)=3 days, landing on Monday. A Monday
            // start with the same list gets useDay 3 and this branch adds 2 days. A list holding
            // only the start day adds a full 7.
            if (useDay > day)
            {
                task.startTime = task.startTime.AddDays(useDay - day);
                task.stopTime = task.stopTime.AddDays(useDay - day);
                // Point arrival and departure times move by the same number of days, but only when
                // arrival time is controlled; point2 is optional.
                if (task.controlArriveTime)
                {
                    for (int i = 0; i < task.pointsList.Count; i++)
                    {
                        task.pointsList[i].point1.inTime = task.pointsList[i].point1.inTime.AddDays(useDay - day);
                        task.pointsList[i].point1.outTime = task.pointsList[i].point1.outTime.AddDays(useDay - day);
                        if (task.pointsList[i].point2 != null)
                        {
                            task.pointsList[i].point2.inTime = task.pointsList[i].point2.inTime.AddDays(useDay - day);
                            task.pointsList[i].point2.outTime = task.pointsList[i].point2.outTime.AddDays(useDay - day);
                        }
                    }
                }
                task.save();
            }
            else
            {
                task.startTime = task.startTime.AddDays(7 - (day - useDay));
                task.stopTime = task.stopTime.AddDays(7 - (day - useDay));
                if (task.controlArriveTime)
                {
                    for (int i = 0; i < task.pointsList.Count; i++)
                    {
                        task.pointsList[i].point1.inTime = task.pointsList[i].point1.inTime.AddDays(7 - (day - useDay));
                        task.pointsList[i].point1.outTime = task.pointsList[i].point1.outTime.AddDays(7 - (day - useDay));
                        if (task.pointsList[i].point2 != null)
                        {
                            task.pointsList[i].point2.inTime = task.pointsList[i].point2.inTime.AddDays(7 - (day - useDay));
                            task.pointsList[i].point2.outTime = task.pointsList[i].point2.outTime.AddDays(7 - (day - useDay));
                        }
                    }
                }
                task.save();
            }
        }

        /// <summary>
        /// Selects tasks whose window overlaps the span from now to 30 minutes ahead in UTC, so a
        /// task can enter the list up to half an hour before it starts. Uids already tracked are
        /// skipped, and a task is kept only when load returns null, which this code treats as
        /// success.
        /// </summary>
        private void loadCurrentTasks()
        {
            try
            {
                String cmd = "select uid from fm_taskway where stoptime>='{0}' and starttime <='{1}'";
                String q = String.Format(cmd, DateTime.Now.ToUniversalTime().ToString(fmServer.DateTimeFormat),
                    DateTime.Now.ToUniversalTime().AddMinutes(30).ToString(fmServer.DateTimeFormat));

                MySqlDataAdapter da = new MySqlDataAdapter(q, conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmTaskWay task = new fmTaskWay();
                    task.uid = Convert.ToInt64(dt.Rows[i]["uid"]);
                    if (containsTask(task.uid)) continue;
                    if (task.load() == null) currentTasks.Add(task);
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        private bool containsTask(Int64 taskUId)
        {
            bool res = false;
            for (int i = 0; i < currentTasks.Count; i++)
                if (currentTasks[i].uid == taskUId)
                {
                    res = true;
                    break;
                }
         
            return res;
        }

        /// <summary>
        /// Returns the lowest-numbered priority reported by any ready task of the packet's object,
        /// or P_NotConnect when none matches. The int casts make Math.Min pick the numerically
        /// smaller enum value.
        /// </summary>
        public fmPriorityEnum checkTasks(LanviNo.Terminal_Paket tp, long coordId, fmObject obj)
        {
            fmPriorityEnum res = fmPriorityEnum.P_NotConnect;
            lock (syncRoot)
            {
            try
            {
                bool res2 = false;
                for (int i = 0; i < currentTasks.Count; i++)
                {
                    if (currentTasks[i].taskStatus != fmTaskWayStatusEnum.TS_Ready) continue;
                    if (currentTasks[i].taskObject.IMEI != obj.IMEI) continue;
                    res = (fmPriorityEnum)Math.Min((int)currentTasks[i].checkAlarm(ref conn, tp, coordId, tp.Time), (int)res);
                    // res2 records whether the packet time falls inside any matching task's
                    // start-stop window, whether or not that task raised an alarm.
                    if (currentTasks[i].startTime <= tp.Time && currentTasks[i].stopTime >= tp.Time) res2 = true;
                }
                // Entries for a new IMEI are created before the GPS check, so the alarm helpers
                // can index both dictionaries directly.
                if (!wasAlarm.ContainsKey(obj.IMEI))
                    wasAlarm.Add(obj.IMEI, false);
                if (!alarmId.ContainsKey(obj.IMEI))
                    alarmId.Add(obj.IMEI, -1);
                // Packets without valid GPS still reach each matching task's checkAlarm above, but
                // they never open, extend or close the no-task alarm.
                if ((tp.GPSData == null) || (tp.GPSData.State != LanviNo.GPSstate.GPS_valid))
                return res;
                // The no-task alarm opens only when the object is flagged for it, no task covers
                // the packet time and speed exceeds correctSpeed. While it is open, each uncovered
                // packet adds an event row whatever the speed. It closes at the first valid packet
                // covered by a task, or once the flag is cleared.
                if (obj.generateTaskAlarm)
                {
                    if (!res2)
                    {
                        if (wasAlarm[obj.IMEI])
                        {
                            continueAlarm(obj.IMEI,coordId,tp.Time);
                        }
                        else
                        {
                            if (tp.GPSData.Speed > obj.correctSpeed)
                                startAlarm(tp.Time, coordId, obj);
                        }
                    }
                    else
                    {
                        if (wasAlarm[obj.IMEI])
                        {
                            endAlarm(tp.Time, coordId, obj);
                        }
                    }
                }
                else
                {
                    if (wasAlarm[obj.IMEI])
                    {
                        endAlarm(tp.Time, coordId, obj);
                    }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            }
            return res;
        }

        private void continueAlarm(string IMEI,long coordID, DateTime EvTime)
        {
            try
            {
                // Each IMEI has its own event table, named fm_a followed by the IMEI. Each row
                // links the open alarm's uid with a coordinate and time.
                string cmd = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                string q = string.Format(cmd, IMEI, alarmId[IMEI], coordID, EvTime.ToString(fmServer.DateTimeFormat));
                MySqlCommand comm = new MySqlCommand(q, conn);
                comm.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        private void startAlarm(DateTime EvTime, Int64 CoordId,fmObject obj)
        {
            try
            {
                String cmd = "insert into fm_alarms (objectid,aend,alarmtext,priority,flag,sensorid) values ({0},{1},'{2}',{3},{4},{5})";
                // The alarm row stores the coordinate in aend, together with the fixed text,
                // priority 1, flag 11 and sensor 0.
                String q = String.Format(cmd, obj.Uid, CoordId, "Выезд без назначенного задания", 1, 11, 0);
                MySqlCommand comm = new MySqlCommand(q, conn);
                comm.ExecuteNonQuery();
                // LAST_INSERT_ID is kept per connection, so reading it on the same shared
                // connection right after the insert yields the new alarm's uid.
                comm.CommandText = "select LAST_INSERT_ID()";
                long alarmId = Convert.ToInt64(comm.ExecuteScalar());
                cmd = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                q = string.Format(cmd, obj.IMEI, alarmId, CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                comm.CommandText = q;
                comm.ExecuteNonQuery();
                // The state is recorded only after both inserts succeed. If either throws,
                // wasAlarm stays false and the next fast packet without a task tries again.
                this.alarmId[obj.IMEI] = alarmId;
                wasAlarm[obj.IMEI] = true;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        private void endAlarm(DateTime EvTime,Int64 CoordId,fmObject obj)
        {
            try
            {
                // Closing writes the coordinate into zend and adds a final event row. alarmId is
                // left in place until the next startAlarm overwrites it.
                String cmd = "update fm_alarms set zend={0} where uid={1}";
                String q = String.Format(cmd, CoordId, alarmId[obj.IMEI]);
                MySqlCommand comm = new MySqlCommand(q, conn);
                comm.ExecuteNonQuery();
                cmd = "insert into fm_a{0} (alarmid,coordid,eventtime) values({1},{2},'{3}')";
                q = String.Format(cmd, obj.IMEI, alarmId[obj.IMEI], CoordId, EvTime.ToString(fmServer.DateTimeFormat));
                comm.CommandText = q;
                comm.ExecuteNonQuery();
                // If either statement throws, the flag stays set and the next packet covered by a
                // task tries to close the alarm again.
                wasAlarm[obj.IMEI] = false;
                
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        /// <summary>
        /// Affects only a task already in the list: with delete it is dropped, otherwise a fresh
        /// copy is loaded and takes its place at the end of the list. A failed load keeps the old
        /// copy, and a uid not in the list is ignored; loadCurrentTasks may add it on a later tick.
        /// </summary>
        public void updateTaskWayInfo(Int64 uid, bool delete)
        {
            lock (syncRoot)
            for (int i = 0; i < currentTasks.Count; i++)
                if (currentTasks[i].uid == uid)
                {
                    if (!delete)
                    {
                        fmTaskWay task = new fmTaskWay();
                        task.uid = uid;
                        if (task.load() == null)
                        {
                            currentTasks.Remove(currentTasks[i]);
                            currentTasks.Add(task);
                        }
                    }
                    else currentTasks.Remove(currentTasks[i]);
                    break;
                }
        }

        public void addTaskWay(fmTaskWay task)
        {
            // Adds the task when its start or stop falls on today's UTC date, or when its window
            // spans the current moment. For example, a task from 22:00 yesterday to 02:00 tomorrow
            // matches only the second test. No containsTask check is made here.
            DateTime currentDateTime = DateTime.Now.ToUniversalTime();
            lock (syncRoot)
            if (task.startTime.Date == currentDateTime.Date || task.stopTime.Date == currentDateTime.Date)
            currentTasks.Add(task);
            else
            {
                if (task.startTime < currentDateTime && task.stopTime > currentDateTime)
                    currentTasks.Add(task);
            }
        }
    }
}
