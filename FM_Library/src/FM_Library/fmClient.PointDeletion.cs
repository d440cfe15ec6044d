/*
 * Adds client-side report, track-point deletion and user-administration operations to fmClient.
 * Most report methods follow one pattern: open a fresh MySQL connection from
 * fmServer.getConnectionString(), pass it by ref to an fmReportsClass method, log the start and
 * the elapsed time with addToLogAction, and send any exception to fmServer.OnError. Point deletion
 * runs deletePointGetAlarm for each point and then either removes the point outright or, through
 * deleteAll, shrinks or deletes every alarm that starts or ends on it. User and group operations
 * check that CurrentUser.ParentGroup.isAdmin is set before they delegate to the fmUser,
 * fmUserGroup and fmUserGroupsGroup objects.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;
using System.Windows.Forms;
using LanviNo;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;

namespace FM_Library
{
    public partial class fmClient
    {
        #region Alarm Methods

        //костыльный метод для коррекции длины задания
        public bool correctTaskWayTime(long taskUid2B, double newDurationHours)
        {
            // Returns true only when a task row exists and its stop time was written; a missing
            // task or any exception returns false.
            bool result = false;
            MySqlConnection tempConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                tempConnection.Open();
                // The stored start time is the anchor, so the new stop time is the start plus the
                // requested duration, not the old stop time plus an offset.
                MySqlCommand cmd = new MySqlCommand(string.Format("select starttime from fm_taskway where taskuid={0}", taskUid2B), tempConnection);
                object resData = cmd.ExecuteScalar();
                if (resData != null)
                {
                    DateTime dtStart = Convert.ToDateTime(resData);
                    // Example: a start of 08:00 with newDurationHours 2.5 gives a stop of 10:30; a
                    // negative duration puts the stop before the start, and nothing prevents that.
                    DateTime dtStop = dtStart.AddHours(newDurationHours);
                    cmd.CommandText = string.Format("update fm_taskway set stoptime='{0}' where taskuid={1}", dtStop.ToString(fmServer.DateTimeFormat), taskUid2B);
                    cmd.ExecuteNonQuery();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = false;
            }
            finally
            {
                // Closing in finally releases the connection on every path, including when Open
                // itself failed.
                tempConnection.Close(); tempConnection = null;
            }
            return result;
        }

        public bool getTaskWayDistAndRun(string objIMEI, DateTime start, DateTime stop, out double dist, out TimeSpan runTime)
        {
            // The outputs start at zero distance and a zero TimeSpan, so callers still get defined
            // values when the object is unknown or the query throws.
            bool result = false;
            dist = 0;
            runTime = new TimeSpan();
            onAction("Получение задания");
            MySqlConnection tempConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                tempConnection.Open();
                // An unknown IMEI leaves the result false and the outputs at zero without touching
                // the report code.
                fmObject obj = getObjectByIMEI(objIMEI);
                if (obj != null)
                {
                    fmReportsClass rep = new fmReportsClass();
                    // The packets are read once and reused for both distance and run time, so the
                    // two figures cover exactly the same span of points.
                    List<Terminal_Paket> tPackets = rep.getGPSPackets(obj, start, stop, ref tempConnection);
                    DateTime dft, dft2;
                    // The two DateTime outputs of getDistance are not used here.
                    dist = rep.getDistance(tPackets, out dft, out dft2, obj, true);
                    runTime = rep.getRunTime(tPackets, obj);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                tempConnection.Close(); tempConnection = null;
            }
            return result;
        }
        public string getTaskWayReport(List<fmObject> obj, DateTime first, DateTime second, out List<fmTaskWayReportInfo> data, bool controlDopDevice)
        {
            // A null return means success; otherwise the exception message is returned, and data
            // keeps whatever vehicles were added before the failure.
            string result = null;
            data = new List<fmTaskWayReportInfo>();
            onAction("Получение отчета по заданиям");
            string objs = "";
            // Each object name is followed by a space, so the list in the log line ends with a
            // trailing space.
            for (int i = 0; i < obj.Count; i++) objs += obj[i].Name + " ";
            string logMsgBase = string.Format("Получение отчета по заданиям. Since {1} to {2}. Objects: {0}", objs, first, second);
            addToLogAction(string.Format("Начало выполнения: {0}.", logMsgBase));
            // This timestamp and the one taken after finally give the duration written to the
            // second log line.
            DateTime start = DateTime.Now;
            MySqlConnection tempConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                tempConnection.Open();
                fmReportsClass rep = new fmReportsClass();
                for (int i = 0; i < obj.Count; i++)
                {
                    // A single connection is shared by every vehicle's query in this loop, and the
                    // results are concatenated in the order of the obj list.
                    List<fmTaskWayReportInfo> dataVehicle = rep.getTaskWayReport(obj[i], first, second, ref tempConnection, controlDopDevice);
                    if (dataVehicle.Count > 0) data.AddRange(dataVehicle);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                tempConnection.Close(); tempConnection = null;
            }
            DateTime stop = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", logMsgBase, stop - start));
            return result;
        }

        public string getTaskWayReportMoz(List<fmObject> obj, DateTime first, DateTime second, out List<fmTaskWayReportInfo> data, bool controlDopDevice, double minTrackAlarmDist)
        {
            // Follows the same return convention as getTaskWayReport: null on success, the
            // exception message on failure.
            string result = null;
            data = new List<fmTaskWayReportInfo>();
            onAction("Получение отчета по заданиям");
            string objs = "";
            for (int i = 0; i < obj.Count; i++) objs += obj[i].Name + " ";
            string logMsgBase = string.Format("Получение отчета по заданиям. Since {1} to {2}. Objects: {0}", objs, first, second);
            addToLogAction(string.Format("Начало выполнения: {0}.", logMsgBase));
            DateTime start = DateTime.Now;
            MySqlConnection tempConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                tempConnection.Open();
                fmReportsClass rep = new fmReportsClass();
                //для отчета по заданиям выкладываем странные неудобные нам пространственные фичи в кучу
                //будем не под каждый наряд (задание) определять фичи которые мы пересекли
                string name = "";
                // The tbo_integr constructor supplies a name through its out parameter; when that
                // name is empty, the first feature list stays empty.
                tbo_integr tboIntegr = new tbo_integr(out name);
                List<fmAlarmFeature> tboAlarmFeatureList = new List<fmAlarmFeature>();
                if (!string.IsNullOrEmpty(name))
                {
                    DataTable dtAlarmFetures = new DataTable();
                    // LIKE with % on both sides matches any feature whose name contains the given
                    // text anywhere.
                    using (MySqlDataAdapter da = new MySqlDataAdapter("select uid from fm_alarmfeature where name like @name", tempConnection))
                    {
                        da.SelectCommand.Parameters.AddWithValue("@name", "%" + name + "%");
                        da.Fill(dtAlarmFetures);
                    }
                    for (int i = 0; i < dtAlarmFetures.Rows.Count; i++)
                    {
                        fmAlarmFeature af = new fmAlarmFeature();
                        af.Uid = Convert.ToInt64(dtAlarmFetures.Rows[i]["uid"]);
                        // A feature is kept only when loadFeature returns null, which is the same
                        // null result the code treats as success for tw.load() further down; any
                        // other result drops the feature without an error.
                        if (af.loadFeature(ref tempConnection) == null) tboAlarmFeatureList.Add(af);
                    }
                }
                List<fmAlarmFeature> baseAlarmFeatureList = new List<fmAlarmFeature>();
                DataTable dtAlarmFetures2 = new DataTable();
                // The second list is built from features whose names contain the fixed literal,
                // and it is loaded the same way as the first list.
                using (MySqlDataAdapter da2 = new MySqlDataAdapter(string.Format("select uid from fm_alarmfeature where name like '%{0}%'", "База"), tempConnection))
                    da2.Fill(dtAlarmFetures2);
                for (int i = 0; i < dtAlarmFetures2.Rows.Count; i++)
                {
                    fmAlarmFeature af = new fmAlarmFeature();
                    af.Uid = Convert.ToInt64(dtAlarmFetures2.Rows[i]["uid"]);
                    if (af.loadFeature(ref tempConnection) == null) baseAlarmFeatureList.Add(af);
                }
                
                // Both feature lists are built once before this loop and passed to every vehicle,
                // so the feature tables are not queried again for each object.
                for (int i = 0; i < obj.Count; i++)
                {
                    List<fmTaskWayReportInfo> dataVehicle = rep.getTaskWayReportMoz(obj[i], first, second, ref tempConnection, controlDopDevice, minTrackAlarmDist, tboAlarmFeatureList, baseAlarmFeatureList);

                    if (dataVehicle.Count > 0) data.AddRange(dataVehicle);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                tempConnection.Close(); tempConnection = null;
            }
            DateTime stop = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", logMsgBase, stop - start));
            return result;
        }

        public string getTaskWayReport(string taskName, out fmTaskWayReportInfo data)
        {
            string result = null;
            // data starts as an empty fmTaskWayReportInfo, so callers get a non-null object even
            // when an error string is returned.
            data = new fmTaskWayReportInfo();
            onAction("Получение отчета по заданию");
            // The task name is used as it is, both in the log text and in the lookup query.
            string taskNumber = taskName;

            string logMsgBase = string.Format("Получение отчета по заданию {0}", taskNumber);
            addToLogAction(string.Format("Начало выполнения: {0}.", logMsgBase));
            DateTime start = DateTime.Now;
            MySqlConnection tempConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                tempConnection.Open();
                MySqlCommand cmd = new MySqlCommand("select uid from fm_taskway where name=@name", tempConnection);
                cmd.Parameters.AddWithValue("@name", taskName);
                object obData = cmd.ExecuteScalar();
                // Because these early returns sit inside try, finally still closes the connection,
                // but the closing duration line is not logged.
                if (obData == null) return "Задание не найдено";
                fmTaskWay tw = new fmTaskWay();
                tw.uid = Convert.ToInt64(obData);
                // load() returns null on success; any other value is an error text that is passed
                // straight back to the caller.
                string tr = tw.load();
                if (tr != null) return tr;

                fmReportsClass rep = new fmReportsClass();
                // The report covers the task's own object and time window, and the
                // controlDopDevice argument is fixed at false.
                List<fmTaskWayReportInfo> dataList = rep.getTaskWayReport(tw.taskObject, tw.startTime, tw.stopTime, ref tempConnection, false);

                // Only the first report entry is returned, even when fmReportsClass produces more
                // than one.
                if (dataList.Count > 0) data = dataList[0]; else return "Нет данных для отчета";
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                tempConnection.Close(); tempConnection = null;
            }
            DateTime stop = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", logMsgBase, stop - start));
            return result;
        }

        public List<fmUserObjectReportInfo> getUserObjectReport(List<fmObject> obj, List<UserObjectClass> userObj, DateTime first, DateTime second)
        {
            // Starts as an empty list, so on any exception the caller gets an empty result rather
            // than null.
            List<fmUserObjectReportInfo> result = new List<fmUserObjectReportInfo>();
            onAction("Получение отчета по посещению пользовательских объектов");
            string objs = "";
            for (int i = 0; i < obj.Count; i++) objs += obj[i].Name + ", ";
            string logMsgBase = string.Format("Получение отчета по посещению пользовательских объектов. Since {1} to {2}. Objects: {0}", objs, first, second);
            addToLogAction(string.Format("Начало выполнения: {0}.", logMsgBase));
            DateTime start = DateTime.Now;
            MySqlConnection tempConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                fmReportsClass rep = new fmReportsClass();
                tempConnection.Open();
                // All objects and user objects go to fmReportsClass in one call, unlike the
                // reports above that loop over each vehicle.
                result = rep.getUserObjectReport(obj, userObj, first, second, ref tempConnection);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            } finally
            {
                tempConnection.Close(); tempConnection = null;
            }
            DateTime stop = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", logMsgBase, stop - start));
            return result;
        }
        public List<fmShiftDaysReportInfo> getShiftsReport(List<fmObject> obj, DateTime first, DateTime second, double timeZone)
        {
            // On failure this returns whatever shifts were collected before the exception, and no
            // error text is returned.
            List<fmShiftDaysReportInfo> result = new List<fmShiftDaysReportInfo>();
            onAction("Получение отчета по сменам");
            string objs = "";
            for (int i = 0; i < obj.Count; i++) objs += obj[i].Name + " ";
            string logMsgBase = string.Format("Получение отчета по сменам. Since {1} to {2}. Objects: {0}", objs, first, second);
            addToLogAction(string.Format("Начало выполнения: {0}.", logMsgBase));
            DateTime start = DateTime.Now;
            MySqlConnection tempConnection = new MySqlConnection(fmServer.getConnectionString());

            //подгружаем разрешенные и запрещенные зоны, а не только предупредительные
            List<fmAlarmFeature> af = getAllAlarmFeatures(fmAlarmFeatureEnum.AF_AllowZone);
            // A null from the allow-zone lookup is replaced with an empty list, so the forbidden
            // zones can still be appended to it.
            if (af == null) af = new List<fmAlarmFeature>();
            // The zone lookups run before the connection is opened and outside try, so an
            // exception here is not caught by this method.
            af.AddRange(getAllAlarmFeatures(fmAlarmFeatureEnum.AF_ForbiddenZone));
            try
            {
                fmReportsClass rep = new fmReportsClass();
                tempConnection.Open();
                for (int i = 0; i < obj.Count; i++)
                {
                    // The caller's group id is passed for every object, so each vehicle is
                    // evaluated against the same group context.
                    result.AddRange(rep.getShiftsReport2(obj[i], first, second, ref tempConnection, timeZone, af, CurrentUser.GroupId));
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            } finally
            {
                tempConnection.Close(); tempConnection = null;
            }
            DateTime stop = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", logMsgBase, stop - start));
            return result;
        }
        #endregion
        #region delete point
        public string deletePoint(fmObject obj, List<fmTrackPoint> points)
        {
            // Returns null when the points were processed without an exception or the list is
            // empty; otherwise it returns the permission message or the exception message.
            string result = null;
            bool isOk = false;
            onAction("Удаление точки");
            DateTime start = DateTime.Now;
            // An empty list returns before the permission check and before anything is logged.
            if (points.Count == 0) return result;
            string eventDT = string.Format("{0}", points[0].time);
            // For several points, the log shows the time of the first and the last point in list
            // order, not the smallest and largest times.
            if(points.Count>1) eventDT = string.Format("{0} - {1}", points[0].time, points[points.Count-1].time);
            addToLogAction(string.Format("Начало выполнения: Удаление точек объекта {0}. Число точек: {1}. Время: {2}", obj.Name, points.Count,eventDT));
            // Deletion requires the current user's parent group to be an admin group; other users
            // get the message and nothing is touched.
            if (!CurrentUser.ParentGroup.isAdmin)
            {
                result = "Недостаточно прав для удаления точки из БД";
                return result;
            }

            /// 1) поиск точки 
            /// 2) поиск тревоги в которой есть данная точка 
            /// 3) если найдена тревога, проверка точки с указанием aend и zend ecли найдена то ANSWER delete point, update alarm.
            ///     если точка не найдена ANSWER delete point and alarm.
            ///  4) если для заданной точки NULL id тревоги delete point 

            string eP1 = "";
            string eP2 = "";
            int PCount = points.Count;
            MySqlConnection tempConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                tempConnection.Open();
                foreach (fmTrackPoint point in points)
                {
                    // eP1 keeps the first point's time and eP2 is overwritten with each point,
                    // ending as the last point's time; both feed the action-log message.
                    if (eP1 == "") eP1 = point.time.ToString();
                    eP2 = point.time.ToString();

                    // Finds the alarms whose start (aend) or end (zend) is this point; points
                    // inside an alarm's span but not at either end are not returned here.
                    List<fmAlarms> aEnd = deletePointGetAlarm(obj, point, ref tempConnection);
                    // With no alarm referencing the point, its fm_a rows and the point are deleted
                    // directly.
                    if (aEnd.Count == 0)
                    {
                        deletePointBD(point, ref tempConnection);
                        point.delete(ref tempConnection);
                    }
                    // Each alarm that touches the point is repaired or removed by deleteAll, which
                    // also deletes the point.
                    foreach (fmAlarms alarm in aEnd)
                    {
                        deleteAll(alarm, point, ref tempConnection);
                    }

                } 
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            // The connection is closed after the catch, so an exception from deletion still
            // reaches this line; points deleted before the failure stay deleted.
            tempConnection.Close(); tempConnection = null;
            string deleteMessage = string.Format("Удаление сообщения от оборудования ({0})", eP1, PCount);
            if (PCount > 1) deleteMessage = string.Format("Удаление {2} сообщений от оборудования ({0} - {1})", eP1, eP2, PCount);
            // The action log is written through the client's main Connection, not the temporary
            // one, and it is written even when deletion failed.
            ActionLog.addToLog(obj.Uid, fmUserActionObjectTypeEnum.OT_Terminal, fmUserActionTypeEnum.UA_Edit, deleteMessage, ref Connection);
            addToLogAction(string.Format("Удаление точек объекта {0}. Число точек: {1}. Time: {2}",obj.Name, points.Count, DateTime.Now-start));
            return result;                       
        }

        /// <summary>
        /// Builds a backtick-quoted table name from the prefix and the IMEI and doubles any
        /// backtick inside it. Example: prefix "fm_a" and IMEI "123" give `fm_a123`.
        /// </summary>
        private static string quoteTable(string prefix, string imei)
        {
            return "`" + (prefix + imei).Replace("`", "``") + "`";
        }

        protected void deletePointBD(fmTrackPoint point, ref MySqlConnection cn)
        {
            // Removes every row in the object's fm_a table that points at this coordinate before
            // the point itself is deleted.
            string sql = string.Format("delete from {0} where coordid = {1}", quoteTable("fm_a", point.IMEI), point.Uid);
            MySqlCommand cmd = cn.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
            point.delete(ref cn);
        }

        protected void deletePointAlarm(fmTrackPoint point, ref MySqlConnection cn)
        {
            // Same row removal as deletePointBD, but it leaves the point in place so that
            // deleteAll can control when the point is deleted.
            string sql = string.Format("delete from {0} where coordid = {1} ", quoteTable("fm_a", point.IMEI), point.Uid);
            MySqlCommand cmd = cn.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        protected void updateAlarm(fmAlarms alarm, ref MySqlConnection cn)
        {
            // Writes back both ends of the alarm at once, so the caller must have both AEnd and
            // ZEnd set to the values wanted.
            string sql = string.Format("update fm_alarms set aend = {0}, zend = {1}  where uid = {2}", alarm.AEnd, alarm.ZEnd, alarm.Uid);
            MySqlCommand cmd = cn.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        protected bool IsExtremePoint(fmObject obj, fmTrackPoint point, ref MySqlConnection cn)
        {
            bool isAend = false;
            // Joins the point to its fm_a rows and then to alarms whose aend or zend equals that
            // row's alarm id.
            string sql = "SELECT   t.uid,  al1.aend,  al2.zend from {0} t LEFT JOIN {1} a on a.coordid = t.uid LEFT JOIN fm_alarms al1 on al1.aend = a.alarmid LEFT JOIN fm_alarms al2 on al2.zend = a.alarmid where t.uid = {2}";
            sql = string.Format(sql, quoteTable("fm_t", obj.IMEI), quoteTable("fm_a", obj.IMEI), point.Uid);
            MySqlDataAdapter da = new MySqlDataAdapter(sql, cn);
            DataTable dt = new DataTable();
            da.Fill(dt);
            if (dt.Rows.Count == 0) return false;
            else if (dt.Rows[0]["aend"] != DBNull.Value | dt.Rows[0]["zend"] != DBNull.Value) return true;
            return isAend;
        }

        protected List<fmAlarms> deletePointGetAlarm(fmObject obj, fmTrackPoint point, ref MySqlConnection cn)
        {
            List<fmAlarms> aEnd = new List<fmAlarms>();
            // UNION removes duplicate rows, so an alarm that both starts and ends on this point
            // comes back once, not twice.
            string sql = "SELECT   fm_alarms.uid, fm_alarms.aend, fm_alarms.zend from  fm_alarms where fm_alarms.aend = {0} UNION SELECT   fm_alarms.uid, fm_alarms.aend, fm_alarms.zend from  fm_alarms where fm_alarms.zend = {0}";
            sql = string.Format(sql, point.Uid);
            MySqlDataAdapter da = new MySqlDataAdapter(sql, cn);
            DataTable dt = new DataTable();
            da.Fill(dt);
            fmAlarms alarm;
            foreach (DataRow row in dt.Rows)
            {
                alarm = new fmAlarms();
                // aend is cast directly, while zend goes through TryParse; a zend that does not
                // parse, such as a NULL column, leaves ZEnd at 0.
                alarm.AEnd = (long)row["aend"];
                long.TryParse(row["zend"].ToString(), out alarm.ZEnd);
                alarm.Uid = (long)row["uid"];
                aEnd.Add(alarm);
            }
            return aEnd;
        }

        protected void deleteExtremPoint(fmAlarms pointAlarm, fmTrackPoint point)
        {
        }

        protected int FindAlarm(long alarmid, fmTrackPoint point, ref MySqlConnection cn)
        {
            string sql = "SELECT count(alarmid) from {0} where alarmid = {1} and coordid = {2}";
            sql = string.Format(sql, quoteTable("fm_a", point.IMEI), alarmid, point.Uid);
            MySqlDataAdapter da = new MySqlDataAdapter(sql, cn);
            DataTable dt = new DataTable();
            da.Fill(dt);
            return dt.Rows.Count;
        }

        protected fmTrackPoint findNextPoint(fmTrackPoint point, ref MySqlConnection cn)
        {
            fmTrackPoint nextPoint = new fmTrackPoint();
            // Ordering by eventtime ascending with limit 1 returns the point that directly follows
            // the given time in the object's track.
            string sql = "SELECT * from {0} t where eventtime > '{1}'  order by eventtime  limit 1";
            sql = string.Format(sql, quoteTable("fm_t", point.IMEI), point.time.ToString(fmServer.DateTimeFormat));
            MySqlDataAdapter da = new MySqlDataAdapter(sql, cn);
            DataTable dt = new DataTable();
            da.Fill(dt);
            // When no later point exists, the fmTrackPoint is returned as created, with no Uid
            // assigned from the database.
            if (dt.Rows.Count == 0) return nextPoint;
            DataRow row = dt.Rows[0];
            nextPoint.Uid = (long)row["uid"];
            return nextPoint;
        }

        protected fmTrackPoint findPrevPoint(fmTrackPoint point, ref MySqlConnection cn)
        {
            fmTrackPoint prevPoint = new fmTrackPoint();
            // Descending order with limit 1 returns the point directly before the given time.
            string sql = "SELECT * from {0} t where eventtime < '{1}' order by eventtime desc limit 1";
            sql = string.Format(sql, quoteTable("fm_t", point.IMEI), point.time.ToString(fmServer.DateTimeFormat));
            MySqlDataAdapter da = new MySqlDataAdapter(sql, cn);
            DataTable dt = new DataTable();
            da.Fill(dt);
            if (dt.Rows.Count == 0) return prevPoint;
            DataRow row = dt.Rows[0];
            prevPoint.Uid = (long)row["uid"];
            return prevPoint;
        }

        protected fmTrackPoint findNextAlarm(fmTrackPoint point, ref MySqlConnection cn)
        {
            fmTrackPoint nextPoint = new fmTrackPoint();
            // Takes the first row the query returns with a later event time.
            string sql = "SELECT * from {0} t where eventtime > '{1}' limit 1";
            sql = string.Format(sql, quoteTable("fm_t", point.IMEI), point.time.ToString(fmServer.DateTimeFormat));
            MySqlDataAdapter da = new MySqlDataAdapter(sql, cn);
            DataTable dt = new DataTable();
            da.Fill(dt);
            if (dt.Rows.Count == 0) return nextPoint;
            DataRow row = dt.Rows[0];
            nextPoint.Uid = (long)row["uid"];
            return nextPoint;
        }

        protected void deleteAll(fmAlarms alarm, fmTrackPoint point, ref MySqlConnection cn)
        {
            // An alarm whose start and end are the same point cannot be shortened, so the alarm,
            // its fm_a rows and the point are all deleted.
            if (alarm.AEnd == alarm.ZEnd)
            {
                alarm.delete(ref cn);
                deletePointAlarm(point, ref cn);
                point.delete(ref cn);
            }
            else if (alarm.AEnd == point.Uid)
            {
                fmTrackPoint newEndPoint = findNextPoint(point, ref cn);
                alarm.AEnd = newEndPoint.Uid;
                updateAlarm(alarm, ref cn);
                deletePointAlarm(point, ref cn);
                point.delete(ref cn);
            }
            else if (alarm.ZEnd == point.Uid)
            {
                // If no earlier point exists, ZEnd takes the Uid of an unfilled fmTrackPoint, and
                // that value is written to the alarm.
                fmTrackPoint newZPoint = findPrevPoint(point, ref cn);
                alarm.ZEnd = newZPoint.Uid;
                updateAlarm(alarm, ref cn);
                deletePointAlarm(point, ref cn);
                point.delete(ref cn);
            }            
        }

        protected List<fmAlarms> Aend(fmTrackPoint point, ref MySqlConnection cn)
        {
            List<fmAlarms> aEnd = new List<fmAlarms>();            
            // Lists the alarms whose aend equals an alarm id that this point's fm_a rows refer to;
            // the LEFT JOINs still yield a row when the point has no link.
            string sql = "SELECT   t.uid,  al1.aend, al1.zend, al1.uid from {0} t LEFT JOIN {1} a on a.coordid = t.uid LEFT JOIN fm_alarms al1 on al1.aend = a.alarmid where t.uid = {2}";
            sql = string.Format(sql, quoteTable("fm_t", point.IMEI), quoteTable("fm_a", point.IMEI), point.Uid);
            MySqlDataAdapter da = new MySqlDataAdapter(sql, cn);
            DataTable dt = new DataTable();
            da.Fill(dt);
            fmAlarms alarm;
            foreach (DataRow row in dt.Rows)
            {
                alarm = new fmAlarms();
                alarm.AEnd = (long)row["aend"];
                alarm.ZEnd = (long)row["zend"];
                alarm.Uid = (long)row["uid"];
                aEnd.Add(alarm);
            }
            return aEnd;
        }
                
        protected List<fmAlarms> Zend(fmTrackPoint point, ref MySqlConnection cn)
        {
            List<fmAlarms> aEnd = new List<fmAlarms>();         
            // Same query as Aend, but it joins on zend, so it lists the alarms whose end matches
            // an alarm id linked to the point.
            string sql = "SELECT   t.uid,  al1.aend, al1.zend, al1.uid from {0} t LEFT JOIN {1} a on a.coordid = t.uid LEFT JOIN fm_alarms al1 on al1.zend = a.alarmid where t.uid = {2}";
            sql = string.Format(sql, quoteTable("fm_t", point.IMEI), quoteTable("fm_a", point.IMEI), point.Uid);
            MySqlDataAdapter da = new MySqlDataAdapter(sql, cn);
            DataTable dt = new DataTable();
            da.Fill(dt);
            fmAlarms alarm;
            foreach (DataRow row in dt.Rows)
            {
                alarm = new fmAlarms();
                alarm.AEnd = (long)row["aend"];
                alarm.ZEnd = (long)row["zend"];
                alarm.Uid = (long)row["uid"];
                aEnd.Add(alarm);
            }
            return aEnd;
        }

        protected void deleteBeginPoint(fmAlarms pointAlarm, fmTrackPoint point,ref MySqlConnection cn)
        {
            // Counts rows in the object's fm_a table that link this alarm id and this point.
            int count1 = FindAlarm(pointAlarm.AEnd, point, ref cn);
            if (count1 > 1)
            {
                point.delete(ref cn);
            }
            else
            {
                fmTrackPoint nextPoint = findNextPoint(point, ref cn);
                point.delete(ref cn);
            }
        }
        protected void deleteEndPoint(fmAlarms pointAlarm, fmTrackPoint point, ref MySqlConnection cn)
        {
            // Looks up the alarm by pointAlarm.AEnd, in the same way as deleteBeginPoint.
            int count1 = FindAlarm(pointAlarm.AEnd, point, ref cn);
            if (count1 > 1)
            {
                point.delete(ref cn);
            }
            else
            {
                fmTrackPoint prevPoint = findPrevPoint(point, ref cn);
                point.delete(ref cn);
            }
        }

        #endregion

        #region Sensors statistic report
        public List<List<fmTrackPoint>> getSensorActivityList(DateTime start, DateTime stop, fmObject obj, fmSensor sens)
        {
            // Returns an empty list when anything fails, because the exception is only passed to
            // fmServer.OnError.
            List<List<fmTrackPoint>> res = new List<List<fmTrackPoint>>();
            fmReportsClass repClass = new fmReportsClass();
            MySqlConnection tempConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                tempConnection.Open();
                List<Terminal_Paket> packets = repClass.getGPSPackets(obj, start, stop, ref tempConnection);
                // pollAlarmFeatures is an instance-level cache: it is filled on the first call and
                // reused on later calls for every object and sensor.
                if (pollAlarmFeatures == null)
                {
                    pollAlarmFeatures = this.getAllAlarmFeatures(fmAlarmFeatureEnum.AF_AllowZone);
                    pollAlarmFeatures.AddRange(getAllAlarmFeatures(fmAlarmFeatureEnum.AF_ForbiddenZone));
                    // The cache holds allow zones, forbidden zones and track features together, in
                    // that order.
                    pollAlarmFeatures.AddRange(getAllAlarmFeatures(fmAlarmFeatureEnum.AF_Track));
                }
                res = repClass.getSensorActivityList(packets, obj, sens, pollAlarmFeatures);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                tempConnection.Close(); tempConnection = null;
            }
            return res;
        }
        #endregion

        #region user operations
        public List<fmUser> getAllUser()
        {
            // Non-admins get an empty list rather than an error.
            if (!CurrentUser.ParentGroup.isAdmin)
            {
                List<fmUser> retValEmpt = new List<fmUser>();
                return retValEmpt;
            }
            fmUserGroupsGroup groupGroup = new fmUserGroupsGroup();
            List<fmUserGroup> groups = new List<fmUserGroup>();
            List<fmUser> users = new List<fmUser>();
            // All groups are loaded, and then every user of every group is flattened into a single
            // list.
            groupGroup.loadAllGroups();
            groups = groupGroup.Groups;
            foreach (fmUserGroup ugroup in groups)
            {
                // No de-duplication is done, so a user who appears in more than one group's Users
                // list is added more than once.
                foreach (fmUser us in ugroup.Users)
                {
                    users.Add(us);
                }
            }
            return users;
        }
        public string updateUser(fmUser user)
        {
            // The admin check comes first; the message string is returned in place of the result
            // of updateUser.
            if (!this.CurrentUser.ParentGroup.isAdmin) return "Отсутствуют права для создания пользователя";
            return user.updateUser();
        }

        public fmUser loadUser(long Uid)
        {
            // A non-admin gets null, while an admin always gets an fmUser with the requested Uid
            // after load() has run.
            if (!this.CurrentUser.ParentGroup.isAdmin) return null;
            fmUser user = new fmUser();
            user.Uid = Uid;
            user.load();
            return user;
        }

        public string insertUser(fmUser user)
        {
            if (!this.CurrentUser.ParentGroup.isAdmin) return "Отсутствуют права для создания пользователя";
            return user.saveUser();
        }

        public List<fmUserGroup> loadAllUserGroups()
        {
            
            fmUserGroupsGroup group = new fmUserGroupsGroup();
            // For non-admins, Groups is returned as it stands on a new fmUserGroupsGroup, without
            // loadAllGroups being called.
            if (!this.CurrentUser.ParentGroup.isAdmin) return group.Groups;
            group.loadAllGroups();
            return group.Groups;
        }

        public fmUserGroup loadUserGroup(long Uid)
        {
            fmUserGroup group = new fmUserGroup();
            // A non-admin gets an empty fmUserGroup with no Uid set, not null.
            if (!this.CurrentUser.ParentGroup.isAdmin) return group;
            group.Uid = Uid;
            // Unlike the other user operations, this one passes the client's shared Connection by
            // ref into the load.
            group.loadGroup(ref this.Connection);
            return group;
        }
        public string insertUserGroup(fmUserGroup group)
        {
            // Uses the same admin gate and message as insertUser, and saveGroup's return value is
            // passed through unchanged.
            if (!this.CurrentUser.ParentGroup.isAdmin) return "Отсутствуют права для создания пользователя";
            return group.saveGroup();
        }

        public string deleteUser(fmUser user)
        {
            // The deletion runs only after the admin check, and deleteUser's return value is
            // returned unchanged.
            if (!this.CurrentUser.ParentGroup.isAdmin) return "Отсутствуют права для создания пользователя";
            return user.deleteUser();
        }

        public string updateUserGroup(fmUserGroup group)
        {
            // The admin check comes first, then updateGroup's return value is passed through.
            if (!this.CurrentUser.ParentGroup.isAdmin) return "Отсутствуют права для создания пользователя";
            return group.updateGroup();
        }        
        #endregion
    }
}
