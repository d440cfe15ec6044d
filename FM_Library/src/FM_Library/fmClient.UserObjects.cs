/*
 * Carries out the client's work on way tasks, user objects, drivers, addresses, counter reports
 * and e-mail reports, and writes a daily action log. Most methods open their own MySqlConnection
 * from fmServer.getConnectionString(), hand the real work to the entity's own load, save, update
 * or delete, and close that connection in finally. Errors go to fmServer.OnError and come back as
 * a message string (null means success) or as an empty list. After a mutation, onAction is called
 * and an ActionLog entry is written through the shared Connection field. Access filtering rests on
 * CurrentUser.GroupId and CurrentUser.ParentGroup, and the report methods clear CanDisconnect
 * while they run.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using MySql.Data;
using MySql.Data.MySqlClient;
using Bitmap = System.Drawing.Bitmap;
using System.Drawing;



namespace FM_Library
{
    public partial class fmClient
    {
        //----------------------------------------------------------------------
        // функции для работы с пут.заданиями

        public string deleteTaskWay(fmTaskWay task)
        {
            string res = null;
            // Only a user whose parent group uid equals the task's userGroupId may delete it;
            // anyone else gets a message back before any database work, and nothing is logged.
            if (task.userGroupId != CurrentUser.ParentGroup.Uid) return "Отсутствуют права на удаление путевого задания"; 
            try
            {
                // task.delete returns null on success or an error text; a thrown exception is also
                // turned into text, so the caller always gets a string result.
                res = task.delete();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            // onAction runs whether or not the deletion succeeded; the update event and ActionLog
            // below run only when res is null.
            onAction("Удаление путевого задания " + task.name);
            if (res == null) 
            {
                // Subscribers get the task uid and a true flag, so any open view can react to the
                // removal.
                if (OnNeedUpdateTaskWayEvent != null) OnNeedUpdateTaskWayEvent(task.uid, true);
                // ActionLog writes through the shared Connection field by ref, not through a local
                // connection.
                ActionLog.addToLog(task.uid, fmUserActionObjectTypeEnum.OT_TaskWay, fmUserActionTypeEnum.UA_Delete, "Удаление путевого задания", ref Connection);
            }
            return res;
        }

        //----------------------------------------------------------------------
        // функции для работы с пользовательскими объектами
        public string createUserObject(ref UserObjectClass Feature)
        {
            string res = null;
            // The object is saved over a private connection, separate from the shared Connection
            // used later for ActionLog.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                // The current user's group is stamped on before saving, so every new object
                // belongs to the creator's group. Feature is passed by ref, and its Uid after save
                // is what goes into the action log.
                Feature.GroupId = CurrentUser.GroupId;
                res = Feature.save(ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            finally
            {
                // Runs on every path, including exceptions from Open or save, so the connection is
                // never left open here.
                conn.Close();
                conn = null;
            }
            // onAction is called even when the save failed; the ActionLog entry is written only
            // when res is null.
            onAction("Создание пользовательского объекта " + Feature.Name);
            if (res == null) ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_UserObject, fmUserActionTypeEnum.UA_Create, "Создание пользовательского объекта", ref Connection);
            return res;
        }

        /// <summary>
        /// Same pattern as createUserObject, but it calls Feature.update, logs UA_Edit and leaves
        /// GroupId as it is.
        /// </summary>
        public string updateUserObject(UserObjectClass Feature)
        {
            string res = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                res = Feature.update(ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            onAction("Редактирование пользовательского объекта " + Feature.Name);
            if (res == null) ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_UserObject, fmUserActionTypeEnum.UA_Edit, "Редактирование пользовательского объекта", ref Connection);
            return res;
        }

        public string deleteUserObject(UserObjectClass Feature)
        {
            string res = null;
            // Same ownership rule as for way tasks: Feature.GroupId must equal the current user's
            // parent group uid.
            if (Feature.GroupId != CurrentUser.ParentGroup.Uid) return "Отсутствуют права на удаление пользовательского объекта";
            MySqlConnection conn = null;
            try
            {
                // checkConnect runs before the reference checks; the ActionLog call at the end
                // uses the shared Connection, not the local conn.
                checkConnect();

                conn = new MySqlConnection(fmServer.getConnectionString());
                // First of three reference checks, and any one of them blocks the deletion:
                // checkpoints (fm_checkpointpoints.pointid), routes (fm_stopping.id_userobject)
                // and way tasks (fm_taskwaypoint.userobj1 or userobj2). If the object is
                // referenced in several places, this order decides which message the user sees.
                string query = string.Format("select distinct name from fm_checkpointfeature where uid in (select distinct featid from fm_checkpointpoints where pointid={0})", Feature.Uid);
                MySqlDataAdapter da = new MySqlDataAdapter(query, conn);
                conn.Open();
                DataTable dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    string objects = "";
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Builds a list such as "P1, P2, ". Remove then cuts the trailing ", ":
                        // for that string of length 8, Remove(6) leaves "P1, P2". Rows.Count > 0
                        // guarantees at least two characters to remove.
                        objects += dt.Rows[i][0].ToString() + ", ";
                    }
                    objects = objects.Remove(objects.Length - 2);
                    res = "Удаление невозможно, т.к. данный объект входит в состав контрольных точек:\r\n" + objects;
                    // Returning inside try still closes conn through finally, but skips the
                    // onAction and ActionLog calls after the try block.
                    return res;
                }


                // The second check reuses the same open connection and only swaps in a new adapter
                // and table.
                query = string.Format("select distinct name from fm_routes where uid in (select distinct id_route from fm_stopping where id_userobject={0})", Feature.Uid);
                da = new MySqlDataAdapter(query, conn);
                dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    string objects = "";
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        objects += dt.Rows[i][0].ToString() + ", ";
                    }
                    objects = objects.Remove(objects.Length - 2);
                    res = "Удаление невозможно, т.к. данный объект входит в состав маршрутов:\r\n" + objects;
                    return res;
                }

                // The {0} placeholder appears twice, so the object matches whether it is the first
                // or the second user object of a task point.
                query = string.Format("select distinct name from fm_taskway where uid in (select distinct taskuid from fm_taskwaypoint where userobj1={0} or userobj2={0})", Feature.Uid);
                da = new MySqlDataAdapter(query, conn);
                dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    string objects = "";
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        objects += dt.Rows[i][0].ToString() + ", ";
                    }
                    objects = objects.Remove(objects.Length - 2);
                    res = "Удаление невозможно, т.к. данный объект входит в состав заданий:\r\n" + objects;
                    return res;
                }
                
            
        

                // Reached only when none of the three queries found a checkpoint, route or task
                // that uses the object.
                res = Feature.delete(ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            finally
            {
                if (conn != null) conn.Close();
            }
            onAction("Удаление пользовательского объекта " + Feature.Name);
            ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_UserObject, fmUserActionTypeEnum.UA_Delete, "Удаление пользовательского объекта", ref Connection);

            return res;
        }

        //--------------------------------------------------------------------
        // функции для работы с серваком
        public string saveConfiguration(fmServerConfiguration config)
        {
            string res = null;
            try
            {
                // The configuration is written to server.cfg next to the executable. IO and other
                // exceptions become the returned message; null means it was saved.
                config.saveConfig(Application.StartupPath + "\\server.cfg");
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            return res;
        }



        //--------------------------------------------------------------------
        // функции для работы с водилами
        public List<fmDriver> getAllDrivers(bool useRestricts)
        {
            
            // Any exception replaces this with an empty list, so callers see an error and "no
            // drivers" the same way.
            List<fmDriver> drvList = new List<fmDriver>();
            MySqlConnection conn = null;
            try
            {

                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();

                List<long> allowedGroups = new List<long>();


                // With restrictions on, the allowed groups are all user groups that share the
                // company of the current user's group.
                if (useRestricts)
                {
                    // подготавливаем список групп к которым есть доступ
                    string query = string.Format("select uid from fm_usergroup where company=(select company from fm_usergroup where uid={0})", CurrentUser.GroupId);
                    DataTable dt = new DataTable();
                    MySqlDataAdapter da = new MySqlDataAdapter(query, conn);
                    da.Fill(dt);
                    for (int i = 0; i < dt.Rows.Count; i++) allowedGroups.Add(Convert.ToInt64(dt.Rows[i]["uid"]));
                }


                // Every driver's uid and groupid are read first. Filtering then happens in memory,
                // and each driver is loaded one by one with driv.load on the same open connection.
                string drvquery; drvquery = String.Format("select uid, groupid from fm_drivers");
                DataTable drvDt; drvDt = new DataTable();
                MySqlDataAdapter drvDa; drvDa = new MySqlDataAdapter(drvquery, conn);
                drvDa.Fill(drvDt);

                for (int i = 0; i < drvDt.Rows.Count; i++)
                {
                    long DGroupId = Convert.ToInt64(drvDt.Rows[i]["groupid"]);
                    fmDriver driv = new fmDriver();
                    driv.uid = Convert.ToInt64(drvDt.Rows[i]["uid"]);
                    if (useRestricts)
                    {

                        // A driver is added only if its group belongs to the company, it loads
                        // without error, and it is either visibleToAll or in the current user's
                        // own group. Example: a driver in another group of the same company with
                        // visibleToAll false is skipped.
                        if (allowedGroups.Contains(DGroupId))
                            if (driv.load(ref conn) == null)
                            {
                                if (driv.visibleToAll) drvList.Add(driv);
                                else if (driv.groupID == CurrentUser.GroupId) drvList.Add(driv);
                            }
                        
                    }
                    else
                    {
                        // Without restrictions, every driver whose load returns null is added.
                        if (driv.load(ref conn) == null) drvList.Add(driv);
                    }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                // The list is reset so a partly filled result is never returned after an error.
                drvList = new List<fmDriver>();
            }
            finally
            {
                conn.Close();
            }
            return drvList;
        }


        //--------------------------------------------------------------------
        // функции для работы с путевыми заданиями
        public List<fmTaskWay> getAllTaskWay()
        {
            // The parameterless overload loads full task data by passing needAll = true.
            return getAllTaskWay(true);
        }

        public List<fmTaskWay> getAllTaskWay(bool needAll)
        {

            List<fmTaskWay> wayList = new List<fmTaskWay>();
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();

                // Tasks are reached through permissions: fm_usergroup_permiss maps the user's
                // group to object groups, fm_object lists the objects in those groups, and a
                // task's objuid must be one of them.
                string objsquery = string.Format("select t1.uid from fm_taskway as t1 where t1.objuid in (select t3.uid from fm_usergroup_permiss as t2, fm_object as t3  where t2.objgroupid=t3.groupid and t2.usergroupid={0})", CurrentUser.GroupId);
                DataTable objsdt = new DataTable();
                MySqlDataAdapter objsda = new MySqlDataAdapter(objsquery, conn);
                objsda.Fill(objsdt);
                for (int i = 0; i < objsdt.Rows.Count; i++)
                {
                    fmTaskWay tw = new fmTaskWay();
                    tw.uid = Convert.ToInt64(objsdt.Rows[i]["uid"]);
                    // Each task loads itself without this connection; tasks whose load returns an
                    // error text are left out.
                    if (tw.load(needAll) == null) wayList.Add(tw);
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                wayList = new List<fmTaskWay>();
            }
            finally
            {
                conn.Close();
            }
            return wayList;
        }


        /// <summary>
        /// Returns light summaries (name, object, times, status, uid) of the permitted tasks that
        /// overlap the interval, instead of full fmTaskWay objects.
        /// </summary>
        public List<fmTaskWayTrimInfo> getAllTaskWayTrimInfo(DateTime start, DateTime stop)
        {


            List<fmTaskWayTrimInfo> wayList = new List<fmTaskWayTrimInfo>();
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();

                // An overlap test: starttime <= stop and stoptime >= start, so note that {1} is
                // stop and {2} is start. For a window of 10:00–12:00, a task from 11:30 to 13:00
                // is included and one from 12:30 to 14:00 is not.
                string objsquery = string.Format("select t1.uid from fm_taskway as t1 where t1.objuid in (select t3.uid from fm_usergroup_permiss as t2, fm_object as t3  where t2.objgroupid=t3.groupid and t2.usergroupid={0}) and t1.starttime <='{1}' and t1.stoptime>='{2}'", CurrentUser.GroupId, stop.ToString(fmServer.DateTimeFormat), start.ToString(fmServer.DateTimeFormat));
                DataTable objsdt = new DataTable();
                using (MySqlDataAdapter objsda = new MySqlDataAdapter(objsquery, conn))
                {
                    objsda.Fill(objsdt);
                }

                for (int i = 0; i < objsdt.Rows.Count; i++)
                {
                    fmTaskWay tw = new fmTaskWay();
                    tw.uid = Convert.ToInt64(objsdt.Rows[i]["uid"]);
                    if (tw.load(ref conn,true) == null)
                    {
                        // The same overlap is checked again on the loaded times, so a task whose
                        // loaded times fall outside the window is dropped.
                        if (tw.startTime > stop) continue;
                        if (tw.stopTime < start) continue;

                        fmTaskWayTrimInfo twt = new fmTaskWayTrimInfo();
                        twt.name = tw.name;
                        // A task without an object keeps the default objName and objUId values.
                        if (tw.taskObject != null)
                        {
                            twt.objName = tw.taskObject.Name;
                            twt.objUId = tw.taskObject.Uid;
                        }
                        twt.start = tw.startTime;
                        twt.stop = tw.stopTime;
                        twt.status = tw.taskStatus;
                        twt.uid = tw.uid;
                        wayList.Add(twt);
                    }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                wayList = new List<fmTaskWayTrimInfo>();
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return wayList;
        }


        /// <summary>
        /// Same permission and overlap query as getAllTaskWayTrimInfo, but it returns full
        /// fmTaskWay objects loaded with the parameterless load.
        /// </summary>
        public List<fmTaskWay> getAllTaskWay(DateTime start, DateTime stop)
        {

            List<fmTaskWay> wayList = new List<fmTaskWay>();
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();

                string objsquery = string.Format("select t1.uid from fm_taskway as t1 where t1.objuid in (select t3.uid from fm_usergroup_permiss as t2, fm_object as t3  where t2.objgroupid=t3.groupid and t2.usergroupid={0}) and t1.starttime <='{1}' and t1.stoptime>='{2}'",CurrentUser.GroupId,stop.ToString(fmServer.DateTimeFormat),start.ToString(fmServer.DateTimeFormat));
                DataTable objsdt = new DataTable();
                MySqlDataAdapter objsda = new MySqlDataAdapter(objsquery, conn);
                objsda.Fill(objsdt);

                for (int i=0; i<objsdt.Rows.Count;i++)
                {
                    fmTaskWay tw = new fmTaskWay();
                    tw.uid = Convert.ToInt64(objsdt.Rows[i]["uid"]);
                    if (tw.load() == null)
                    {
                        if (tw.startTime > stop) continue;
                        if (tw.stopTime < start) continue;
                        wayList.Add(tw);
                    }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                wayList = new List<fmTaskWay>();
            }
            finally
            {
                conn.Close();
            }
            return wayList;
        }

        /// <summary>
        /// Returns null both when load reports an error and when an exception is thrown; only the
        /// exception reaches fmServer.OnError.
        /// </summary>
        public fmTaskWay getTaskWayByUId(long uid)
        {
            fmTaskWay tw = null;
            try
            {
                fmTaskWay tempTw = new fmTaskWay();
                tempTw.uid = uid;
                if (tempTw.load() == null)
                {
                    tw = tempTw;
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                tw = null;
            }
            return tw;
        }

        //--------------------------------------------------------------------
        // функции для работы с пользовательскими объектами

        public string getAllUserObjects(out List<UserObjectClass> ObjList, bool needInvisible)
        {
            string res = null;
            // ObjList is set up front, so the out parameter is assigned on every path and
            // ObjList.Count is valid for the log line at the end.
            ObjList = new List<UserObjectClass>();

            addExtendLog(String.Format("start getAllUserObjects. Thread={0} ({1})", Thread.CurrentThread.ManagedThreadId,AppDomain.GetCurrentThreadId()));


            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            string requestName = "Загрузка пользовательских объектов";
            DateTime startTime = DateTime.Now;

            try
            {
                addExtendLog(String.Format("getAllUserObjects start open conn"));
                conn.Open();
                addExtendLog(String.Format("getAllUserObjects open conn ok"));

                DataTable dt = new DataTable();

                addExtendLog(String.Format("getAllUserObjects start fill da"));
                using (MySqlDataAdapter da = new MySqlDataAdapter("", conn))
                {

                    // Non-admin query: the group's own objects with visibletoall=0, plus
                    // visibletoall=1 objects from any group of the same company, bound through
                    // @company. With needInvisible false, both halves add showonmap=1.
                    if (needInvisible) da.SelectCommand.CommandText = string.Format("select * from fm_userobjects where groupid={0} and visibletoall=0 union all select * from fm_userobjects where groupid in (select uid from fm_usergroup where company=@company) and visibletoall=1", CurrentUser.GroupId, CurrentUser.ParentGroup.companyName);
                    else da.SelectCommand.CommandText = string.Format("select * from fm_userobjects where groupid={0} and visibletoall=0 and showonmap=1 union all select * from fm_userobjects where groupid in (select uid from fm_usergroup where company=@company) and visibletoall=1 and showonmap=1", CurrentUser.GroupId, CurrentUser.ParentGroup.companyName);
                    // A null company name is bound as an empty string, so the parameter always has
                    // a value.
                    da.SelectCommand.Parameters.AddWithValue("@company", CurrentUser.ParentGroup.companyName ?? "");
                    // For admins the text is replaced by a join of fm_userobjects with
                    // fm_userobjectspoints on uid, with no group or company filter; only showonmap
                    // still depends on needInvisible.
                    if (CurrentUser.ParentGroup.isAdmin)
                    {
                        if (needInvisible) 
                            da.SelectCommand.CommandText = string.Format("select t1.*,t2.* from fm_userobjects as t1, fm_userobjectspoints as t2 where t1.uid=t2.uid", CurrentUser.GroupId, CurrentUser.ParentGroup.companyName);
                        else 
                            da.SelectCommand.CommandText = string.Format("select t1.*,t2.* from fm_userobjects as t1, fm_userobjectspoints as t2 where t1.uid=t2.uid and showonmap=1", CurrentUser.GroupId, CurrentUser.ParentGroup.companyName);
                    }

                    da.Fill(dt);

                }
                addExtendLog(String.Format("getAllUserObjects fill da ok"));

                DataTable pdt = new DataTable();

                UserObjectClass Feature = new UserObjectClass();
                addExtendLog(String.Format("getAllUserObjects start load objs"));
                // parseObjects turns the rows in dt into ObjList, using the empty pdt table and
                // the open connection, and its result becomes the returned error text.
                res = Feature.parseObjects(dt, out ObjList, pdt, ref conn);
                addExtendLog(String.Format("getAllUserObjects load objs ok"));

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            finally
            {
                conn.Close();
                conn = null;
            }

            addExtendLog(String.Format("getAllUserObjects ok"));
            onAction("Загрузка всех пользовательских объектов");
            // In the format, {2} is the object count and {1} is the elapsed time, giving for
            // example "Count: 12. Time: 00:00:00.35".
            addToLogAction(string.Format("{0}. Count: {2}. Time: {1}. ", requestName, DateTime.Now - startTime, ObjList.Count));

            return res;

        }

        /// <summary>
        /// Lats and Lons are parallel lists indexed by Lats.Count, so Lons must be at least as
        /// long. GetOblast takes longitude before latitude. After an exception, Addresses keeps the
        /// names gathered so far.
        /// </summary>
        public string getRegionName(List<double> Lats, List<double> Lons, out List<string> Addresses)
        {
            FM_Address FA = new FM_Address();
            string res = null;
            Addresses = new List<string>();
            try
            {
                checkConnect();
                for (int i = 0; i < Lats.Count; i++)
                {
                    // Each lookup uses the shared Connection, which checkConnect has just checked.
                    Addresses.Add(FA.GetOblast(ref Connection, Lons[i], Lats[i]));
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            onAction("Получение имени области");

            return res;
        }

        /// <summary>
        /// Never throws: it returns the "not determined" default, the looked-up address, or an
        /// error text. The group id handed to GetAddress is always the current user's, and
        /// grIfExists is false only when that id is 0.
        /// </summary>
        public string getAddress(double lat, double lon, long GroupId) 
        {
            string addr = "Не определен";
            DateTime StartTime = DateTime.Now;
            GroupId = CurrentUser.GroupId;

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                FM_Address ADDR = new FM_Address();
                bool grIfExists = true;
                if (GroupId == 0)
                    grIfExists = false;
                // The false argument is the only difference from getAddressWithServices, which
                // passes true.
                addr = ADDR.GetAddress(ref conn, lon, lat, GroupId, grIfExists, false, CurrentUser.GroupId);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                addr = "Ошибка определения";
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            // The elapsed lookup time goes to the server debug log on both the success and the
            // error path.
            fmServer.debugLog(String.Format("Получение текущего адреса {0}", (DateTime.Now - StartTime)));
            return addr;
        }

        // текущий адрес с учетом сервисов
        public string getAddressWithServices(double lat, double lon) 
        {
            string addr = "Не определен";
            DateTime StartTime = DateTime.Now;
            long GroupId = CurrentUser.GroupId;

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                FM_Address ADDR = new FM_Address();
                bool grIfExists = true;
                if (GroupId == 0)
                    grIfExists = false;
                // Passing true here, where getAddress passes false, is the only difference between
                // the two methods.
                addr = ADDR.GetAddress(ref conn, lon, lat, GroupId, grIfExists, true, CurrentUser.GroupId);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                addr = "Ошибка определения";
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            fmServer.debugLog(String.Format("Получение текущего адреса {0}", (DateTime.Now - StartTime)));
            return addr;
        }

        /// <summary>
        /// Only objects that allowToAdd accepts for CurrentUser are queued. When a terminal
        /// deletion is queued, the terminal's object is also removed from every group in AllGroups.
        /// </summary>
        public void addUpdateObject(fmUpdatedObjectsInfoClass obj)
        {
            if (obj.allowToAdd(CurrentUser))
            {
                this.updatedObjectList.Add(obj);

                // удаляем из всех групп все объекты, если удалили групповой терминал
                try
                {
                    if (obj.ActionType == fmUserActionTypeEnum.UA_Delete && obj.ObjectType == fmUserActionObjectTypeEnum.OT_Terminal)
                    {
                        if (obj.Object != null)
                        {
                            // The cast assumes Object is an fmObject for terminal records; a
                            // failed cast or deleteObject error is swallowed, so the queued entry
                            // stays in the list.
                            this.AllGroups.deleteObject(((fmObject)obj.Object).Uid);
                        }
                    }
                }
                catch { }
            }
        }

        //------------------------------------//
        // СЧЕТЧИКИ                           //
        //------------------------------------//


        public string getCounterReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, bool needGraph)
        {
            onAction("Получение отчета по счетчикам");
            string strobjects = "";
            // The object names are joined with a trailing space only for the log text.
            for (int i = 0; i < objects.Count; i++) strobjects = strobjects + objects[i].Name + " ";
            string requestName = string.Format("Отчет по счетчикам. Since {0} to {1}. Objects: {2}", first, second,strobjects);
            DateTime startTime = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", requestName));
            // CanDisconnect stays false while the report runs and is set back to true after
            // finally, so errors also restore it.
            this.CanDisconnect = false;
            string res = null;
            // dist is keyed by object Uid. Duplicate objects write to the same key, and an
            // exception partway through leaves the entries already built.
            dist = new Hashtable();
            fmReportsClass rep = new fmReportsClass();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                for (int i = 0; i < objects.Count; i++)
                {
                    dist[objects[i].Uid] = rep.getObjectCounterReport2(objects[i], first, second, timeZone, ref conn,needGraph);
                }

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            finally
            {
                conn.Close();
                conn = null;
            }

            DateTime endTime = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", requestName, endTime-startTime));
            this.CanDisconnect = true;
            return res;

        }

        /// <summary>
        /// Same as the six-argument overload with needGraph fixed to false.
        /// </summary>
        public string getCounterReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone)
        {
            onAction("Получение отчета по счетчикам");
            string strobjects = "";
            for (int i = 0; i < objects.Count; i++) strobjects = strobjects + objects[i].Name + " ";
            string requestName = string.Format("Отчет по счетчикам. Since {0} to {1}. Objects: {2}", first, second, strobjects);
            DateTime startTime = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", requestName));
            this.CanDisconnect = false;
            string res = null;
            dist = new Hashtable();
            fmReportsClass rep = new fmReportsClass();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                for (int i = 0; i < objects.Count; i++)
                {
                    dist[objects[i].Uid] = rep.getObjectCounterReport2(objects[i], first, second, timeZone, ref conn, false);
                }

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            finally
            {
                conn.Close();
                conn = null;
            }

            DateTime endTime = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", requestName, endTime - startTime));
            this.CanDisconnect = true;
            return res;

        }

        



        /// <summary>
        /// Builds the same per-object Hashtable through getObjectCounterReport2 with needGraph
        /// false; only the action and log labels differ from the five-argument getCounterReport.
        /// </summary>
        public string getCANReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone)
        {
            onAction("Получение отчета по CAN");
            string strobjects = "";
            for (int i = 0; i < objects.Count; i++) strobjects = strobjects + objects[i].Name + " ";
            string requestName = string.Format("Отчет по CAN. Since {0} to {1}. Objects: {2}", first, second, strobjects);
            DateTime startTime = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", requestName));
            this.CanDisconnect = false;
            string res = null;
            dist = new Hashtable();
            fmReportsClass rep = new fmReportsClass();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            
            try
            {
                conn.Open();

                for (int i = 0; i < objects.Count; i++)
                {
                    dist[objects[i].Uid] = rep.getObjectCounterReport2(objects[i], first, second, timeZone, ref conn,false);
                }

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            finally
            {
                conn.Close();
                conn = null;
            }

            DateTime endTime = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", requestName, endTime - startTime));
            this.CanDisconnect = true;
            return res;

        }
        


        public void addMessage(string message)
        {
            // Messages are appended in arrival order with no duplicate check.
            serverMessages.Add(message);
        }



        //--------------------------------------------
        // E-MAIL
        public string saveEMailReport(ref fmEMailReport report)
        {
            // The save, update and delete wrappers pass straight to the report object, with no
            // connection or exception handling of their own.
            return report.save();
        }

        public List<fmEMailReport> loadAllEMailReports()
        {
            MySqlConnection conn=new MySqlConnection(fmServer.getConnectionString());
            List<fmEMailReport>res=new List<fmEMailReport>();
            this.addToLogAction(string.Format("Загрузка всех отчетов по мылу"));
            try
            {
                conn.Open();
                // Every report row is read, with no filter by user or group.
                string query = string.Format("select uid from fm_emailreport");
                MySqlDataAdapter da = new MySqlDataAdapter(query, conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                // The early return is inside try, so finally still closes the connection.
                if (dt.Rows.Count == 0) return res;
                for(int i=0;i<dt.Rows.Count;i++)
                {
                    fmEMailReport report=new fmEMailReport();
                    // The direct cast needs the uid column to arrive as Int64. Any other type
                    // throws InvalidCastException, which is caught below, and the reports loaded
                    // so far are returned.
                    report.Uid = (long)dt.Rows[i]["uid"];
                    if (report.load(ref conn) == null) res.Add(report);
                }
            }
            catch(Exception e)
            {
                // Unlike the list loaders above, the list is not reset, so partial results are
                // returned after an error.
                fmServer.OnError(e);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return res;
        }

        public string updateEMailReport(ref fmEMailReport report)
        {
            return report.update();
        }

        public string deleteEMailReport(fmEMailReport report)
        {
            return report.delete();
        }

        //--------------------------------------------
        private void addToLogAction(string text)
        {
            try
            {
                string logStr;
                // Each line holds a timestamp, the user's login and the text, ending in "\n".
                logStr = string.Format("[{0}] Client: {1}. Action: {2}\n", DateTime.Now, CurrentUser.Login, text);
                // One file per day under Logs, named ClientActions_ followed by day_month_year,
                // written with Encoding.Default. AppendAllText does not create the Logs folder,
                // and that failure, like any other, is swallowed by the empty catch.
                System.IO.File.AppendAllText(Application.StartupPath + string.Format("\\Logs\\ClientActions_{0}.log", DateTime.Now.ToString("dd_MM_yyyy")), logStr, System.Text.Encoding.Default);
            }
            catch { }
        }

        /// <summary>
        /// Probes the connection with "select version()". On any failure it replaces the caller's
        /// connection, through ref, with a new one that is already open. If that Open fails, the
        /// exception goes to the caller.
        /// </summary>
        private void checkOdbcConnection(ref MySqlConnection conn)
        {
            try
            {
                using (MySqlCommand comm = new MySqlCommand("select version()", conn))
                {
                    comm.ExecuteNonQuery();
                }
            }
            catch
            {
                conn = null;
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
            }
        }


    }

    

}
