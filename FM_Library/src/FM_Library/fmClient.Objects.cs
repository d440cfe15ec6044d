/*
 * Creates, loads, deletes and edits monitoring terminals and their groups in MySQL, and polls the
 * latest positions, alarms and track points of those terminals. createObject, getAllObjectGroup,
 * deleteObject, updateObject and updateObjectGroup first check a permission of the current user's
 * parent group. They return null on success or a message string on refusal, and turn any exception
 * into its message after reporting it through fmServer.OnError. These operations keep the
 * in-memory AllGroups cache in step with the database. Most of them also raise
 * OnNeedReloadListenerEvent or OnNeedUpdateEvent so that listeners reload. getLastInfo(IMEIs,
 * RememberTime) is the shared polling core: it reads the newest row of each terminal's own table
 * and skips rows already reported, using LastCoordTime. In Cerber mode with an operator zone it
 * also tracks currentCerberObject and queues create/delete notices in updatedObjectList, which
 * getLastInfo(openAlarms) hands out and then clears.
 */
using System;
using System.Collections.Generic;
using System.Threading;


namespace FM_Library
{
    /// <summary>
    /// Реализация интерфейса клиента мониторинга
    /// </summary>
    public partial class fmClient
    {
        #region Функции для работы с объектами и группами объектов

        #region Создание
        /// <summary>
        /// Создание объекта
        /// </summary>
        /// <param name="Object">объект</param>
        /// <param name="ObjClassType">тип объекта</param>
        /// <returns></returns>
        public string createObject(ref Object Object, fmObjectClassEnum ObjClassType)
        {
            // Gates run in a fixed order: permission, licence (unless the server runs as vendor),
            // the group's terminal quota, name/IMEI uniqueness, then the class-specific save. The
            // first gate that fails returns its message and nothing is saved.
            string result = null;
            string fmClientActionName = "Создание объекта";
            DateTime sTime = DateTime.Now;
            // The permission check comes before any connection is created, so a refused call
            // touches no database.
            if (!CurrentUser.ParentGroup.Permissions.Object.CanCreate)
                return "Отсутствуют права для создания объекта";

            // Conn is used only for the quota query. The finally block closes it on every exit
            // from the try block, including the early returns inside it.
            MySql.Data.MySqlClient.MySqlConnection Conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());

            try
            {
                if (!fmServer.fortAsVendor)
                {
                    List<String> listFileIMEI = new List<string>();

                    // A non-null licenceResult is a refusal message and is returned as is.
                    // Otherwise listFileIMEI holds the IMEIs supplied by the licence check.
                    string licenceResult = checkLicence(out listFileIMEI);
                    if (licenceResult != null)
                        return licenceResult;

                    // The IMEI is compared as the caller passed it, because the class prefix is
                    // only added further down. Only the six classes listed below need a licensed
                    // IMEI; any other class passes this gate with an unlisted IMEI.
                    if (!listFileIMEI.Contains(((fmObject)Object).IMEI))
                    {
                        if (((fmObject)Object).ClassType == fmObjectClassEnum.OC_AT200 ||
                            ((fmObject)Object).ClassType == fmObjectClassEnum.OC_AT300 ||
                            ((fmObject)Object).ClassType == fmObjectClassEnum.OC_Fort100 ||
                            ((fmObject)Object).ClassType == fmObjectClassEnum.OC_Fort200 ||
                            ((fmObject)Object).ClassType == fmObjectClassEnum.OC_Fort300 ||
                            ((fmObject)Object).ClassType == fmObjectClassEnum.OC_Fort111)
                            return "Невозможно зарегистрировать объект, не разрешенный лицензией!";
                    }
                }


                Conn.Open();
                // The limit is the maxusercount of the user's parent group. If no row comes back,
                // maxcount stays 0 and creation is refused whenever getTerminalCount succeeds.
                // Example: a limit of 10 with 10 objects already present gives 10 <= 10, so
                // creation is refused; with 9 objects it is allowed.
                string command = "select maxusercount from fm_usergroup where uid=" + CurrentUser.ParentGroup.Uid.ToString();
                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(command, Conn);
                cmd.CommandText = command;
                object DDD = cmd.ExecuteScalar();
                int maxcount = 0;
                if (DDD != null)
                    maxcount = int.Parse(DDD.ToString());

                // getTerminalCount returns -1 on failure. That value is below any non-negative
                // limit, so a failed count does not block creation here.
                int count = getTerminalCount();
                if (maxcount <= count)
                    return ("Превышено максимально разрешенное для группы пользователей число терминалов.\r\nНастройка максимального числа терминалов производится администратором на сервере.");
                


                int countvendorterminals = 0; int mcount = 0;

                {
                    fmObject obj = (fmObject)Object;
                    // The object is stored under its class's IMEI prefix (fmObject.saveObject), so it is looked up under it.
                    string pfx = fmObject.getImeiPrefix(obj.ClassType);
                    // obj refers to the caller's object, so the prefixed IMEI stays on it after
                    // the call, even if a later gate refuses. The StartsWith test stops a second
                    // prefix being added: with prefix "ab", "123" becomes "ab123", and "ab123" is
                    // left alone.
                    if (obj.IMEI != null && !obj.IMEI.StartsWith(pfx)) obj.IMEI = pfx + obj.IMEI;

                    // A single query finds both kinds of conflict. A null Name or IMEI is bound as
                    // an empty string, so the query still runs.
                    string cmdText = "select * from fm_object where name=@name or imei=@imei";
                    // This query uses the shared Connection member, not the Conn opened above.
                    MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(cmdText, Connection);
                    da.SelectCommand.Parameters.AddWithValue("@name", obj.Name ?? "");
                    da.SelectCommand.Parameters.AddWithValue("@imei", obj.IMEI ?? "");
                    System.Data.DataTable ds = new System.Data.DataTable();
                    da.Fill(ds);

                    // Within a row the name is checked before the IMEI, so a row matching both
                    // reports the name message. When one row matches the name and another matches
                    // the IMEI, the row returned first decides which message is sent.
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        if (ds.Rows[i]["name"].ToString() == obj.Name)
                            return "Объект с таким именем уже создан";
                        else if (ds.Rows[i]["imei"].ToString() == obj.IMEI)
                            return "Объект с таким IMEI-кодом уже создан";
                    }
                }


                // uid stays -1 when the default branch rejects the type. That -1 is what the
                // action log receives.
                long uid = -1;
                // The switch uses the ObjClassType parameter, while the prefix above uses
                // obj.ClassType. If the object is not of the class a case expects, the cast throws
                // and the catch returns the exception message.
                switch (ObjClassType)
                {
                    // The five explicit cases follow one pattern: the vendor limit check, the
                    // class-specific saveObject, taking the new Uid, and adding the object to its
                    // cached group only when the save returned null.
                    case fmObjectClassEnum.OC_Fort300:
                        {
                            if (fmServer.fortAsVendor && countvendorterminals >= mcount)
                            {
                                // The refusal is written to the server log as well as returned to
                                // the caller.
                                fmServer.AddToLog("Превышено максимально разрешенное число терминалов.");
                                return "Превышено максимально разрешенное число терминалов.";
                            }
                            result = ((fmFort300)Object).saveObject();
                            uid = ((fmFort300)Object).Uid;
                            if (result == null)
                                AllGroups.getGroup(((fmFort300)Object).GroupId).fmObjects.Add((fmFort300)Object);
                            break;
                        }
                    case fmObjectClassEnum.OC_Fort111:
                        {
                            if (fmServer.fortAsVendor && countvendorterminals >= mcount)
                            {
                                fmServer.AddToLog("Превышено максимально разрешенное число терминалов.");
                                return "Превышено максимально разрешенное число терминалов.";
                            }
                            result = ((fmFort111)Object).saveObject();
                            uid = ((fmFort111)Object).Uid;
                            if (result == null)
                                AllGroups.getGroup(((fmFort111)Object).GroupId).fmObjects.Add((fmFort111)Object);
                            break;
                        }
                    case fmObjectClassEnum.OC_Fort200:
                        {
                            if (fmServer.fortAsVendor && countvendorterminals >= mcount)
                            {
                                fmServer.AddToLog("Превышено максимально разрешенное число терминалов.");
                                return "Превышено максимально разрешенное число терминалов.";
                            }
                            result = ((fmFort200)Object).saveObject();
                            uid = ((fmFort200)Object).Uid;
                            if (result == null)
                                AllGroups.getGroup(((fmFort200)Object).GroupId).fmObjects.Add((fmFort200)Object);
                            break;
                        }
                    case fmObjectClassEnum.OC_AT300:
                        {
                            if (fmServer.fortAsVendor && countvendorterminals >= mcount)
                            {
                                fmServer.AddToLog("Превышено максимально разрешенное число терминалов.");
                                return "Превышено максимально разрешенное число терминалов.";
                            }
                            result = ((fmMorionAT300)Object).saveObject();
                            uid = ((fmMorionAT300)Object).Uid;
                            if (result == null)
                                AllGroups.getGroup(((fmMorionAT300)Object).GroupId).fmObjects.Add((fmMorionAT300)Object);
                            break;
                        }
                    case fmObjectClassEnum.OC_AT200:
                        {
                            if (fmServer.fortAsVendor && countvendorterminals >= mcount)
                            {
                                fmServer.AddToLog("Превышено максимально разрешенное число терминалов.");
                                return "Превышено максимально разрешенное число терминалов.";
                            }
                            result = ((fmMorionAT200)Object).saveObject();
                            uid = ((fmMorionAT200)Object).Uid;
                            if (result == null)
                                AllGroups.getGroup(((fmMorionAT200)Object).GroupId).fmObjects.Add((fmMorionAT200)Object);
                            break;
                        }
                    default:
                        {
                            // The other terminal classes save through their own saveObject (it registers them in listener_table);
                            // a type with no class of its own stays unknown.
                            if (Object.GetType() == typeof(fmObject) || Object.GetType() != fmObject.createObject(ObjClassType).GetType())
                            {
                                // Breaking out here leaves uid at -1 and skips the cache, but the
                                // listener event and action log below still run.
                                result = "Неизвестный тип объекта!";
                                break;
                            }
                            result = ((fmObject)Object).saveObject();
                            uid = ((fmObject)Object).Uid;
                            if (result == null)
                                AllGroups.getGroup(((fmObject)Object).GroupId).fmObjects.Add((fmObject)Object);
                            break;
                        }
                }
                // This runs after every outcome of the switch, including a failed save, so
                // listeners reload even when nothing was stored.
                if (OnNeedReloadListenerEvent != null)
                    OnNeedReloadListenerEvent();

                onAction(fmClientActionName);
                DateTime eTime = DateTime.Now;
                addToLogAction(string.Format("{0}. Time: {1}", fmClientActionName, eTime - sTime));
                // The action log is written whatever result holds, through the shared Connection
                // member.
                ActionLog.addToLog(uid, fmUserActionObjectTypeEnum.OT_Terminal, fmUserActionTypeEnum.UA_Create, "Создание объекта", ref Connection);
            }
            catch (Exception Err)
            {
                // Cast failures, SQL errors and exceptions from the save all end here; their
                // message becomes the return value.
                fmServer.OnError(Err);
                result = Err.Message;
            }
            finally
            {
                Conn.Close();
                Conn = null;
            }
            return result;
        }

        /// <summary>
        /// Количество терминалов
        /// </summary>
        /// <returns>-1 - ошибка выполнения запроса</returns>
        private int getTerminalCount()
        {
            // Counts the distinct objects in all groups of the user's parent group. Returns -1 if
            // anything fails.
            int tcount = 0;
            MySql.Data.MySqlClient.MySqlConnection conn = null;
            try
            {
                string Groups = "";
                // Builds a comma-separated id list: GroupsId [3, 7] gives "3,7". An empty GroupsId
                // gives "in ()", which MySQL rejects; the catch then makes the result -1.
                for (int i = 0; i < CurrentUser.ParentGroup.GroupsId.Count; i++)
                {
                    if (i == 0)
                        Groups = CurrentUser.ParentGroup.GroupsId[i].ToString();
                    else
                        Groups = Groups + "," + CurrentUser.ParentGroup.GroupsId[i].ToString();
                }

                // distinct uid counts each object once, so the number of rows returned is the
                // count itself.
                string commandText = "select distinct uid from fm_object where groupid in (" + Groups + ")";

                // checkConnect runs first, but the query itself uses the connection opened just
                // below, and finally closes it.
                checkConnect();

                conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
                conn.Open();

                MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(commandText, conn);
                System.Data.DataTable countds = new System.Data.DataTable();
                da.Fill(countds);
                tcount = countds.Rows.Count;
            }
            catch (Exception Err)
            {
                fmServer.OnError(Err);
                tcount = -1;
            }
            finally
            {
                if (conn != null) conn.Close();
                conn = null;
            }
            return tcount;
        }

        /// <summary>
        /// Имя таблицы терминала в обратных кавычках
        /// </summary>
        private static string quotedTerminalTable(string prefix, string IMEI)
        {
            // Wraps the table name in backticks and doubles any backtick inside it. Example:
            // prefix "fm_t" with IMEI "12`3" gives `fm_t12``3`.
            return "`" + (prefix + IMEI).Replace("`", "``") + "`";
        }
        #endregion
        #region Получение
        /// <summary>
        /// Returns, through Groups, the cached groups the user may see, refreshed with the latest
        /// status and position of their objects. It then replaces AllGroups with that set. In
        /// Cerber mode with a zone, the returned set keeps only in-zone objects while AllGroups
        /// keeps them all.
        /// </summary>
        public string getAllObjectGroup(out fmObjectGroupsGroup Groups)
        {
            string result = null;
            Groups = null;

            // CanDisconnect stays false while loading. Both exits, the early permission return and
            // the final return, set it back to true.
            CanDisconnect = false;
            addExtendLog(string.Format("start getAllObjectGroup. loadObjectThread={0} ({1})",
                Thread.CurrentThread.ManagedThreadId,
                AppDomain.GetCurrentThreadId()));

            string fmClientActionName = "Загрузка групп объектов";
            DateTime sTime = DateTime.Now;
            if (!CurrentUser.ParentGroup.Permissions.GroupObject.CanView)
            {
                Groups = null;
                CanDisconnect = true;
                return "Отсутствуют права для загрузки групп объектов";
            }

            try
            {
                List<string> IMEIs = new List<string>();

                // Groups holds the same group objects as the old cache, not copies, so the updates
                // applied below change the cached objects too.
                Groups = new fmObjectGroupsGroup();

                for (int i = 0; i < AllGroups.Groups.Count; i++)
                {
                    if (CurrentUser.ParentGroup.GroupsId.Contains(AllGroups.Groups[i].Uid))
                    {
                        Groups.Groups.Add(AllGroups.Groups[i]);
                        for (int j = 0; j < AllGroups.Groups[i].fmObjects.Count; j++)
                        {
                            if (((fmObject)AllGroups.Groups[i].fmObjects[j]) == null)
                                continue;

                            IMEIs.Add(AllGroups.Groups[i].fmObjects[j].IMEI);
                        }
                    }
                }

                addExtendLog(string.Format("getAllObjectGroup start get last info",
                    Thread.CurrentThread.ManagedThreadId,
                    AppDomain.GetCurrentThreadId()));
                // Passing false means no times are stored in LastCoordTime, so the next
                // remembering poll still reports these objects. Objects whose newest time equals
                // one already remembered are left out of infoList and keep their old status. The
                // list is empty while another poll runs or when disconnected, and null after a
                // failure; in that case infoList.Count throws into the catch below.
                List<fmGPSInfo> infoList = getLastInfo(IMEIs, false);
                addExtendLog(string.Format("getAllObjectGroup get last info ok",
                    Thread.CurrentThread.ManagedThreadId,
                    AppDomain.GetCurrentThreadId()));

                for (int i = 0; i < infoList.Count; i++)
                {
                    if (infoList[i] == null)
                        continue;

                    // Entries whose IMEI is not in the filtered set are ignored.
                    fmObject obj = Groups.getObject(infoList[i].IMEI);
                    if (obj == null)
                        continue;

                    obj.Status = infoList[i].Status;
                    // A default DateTime means no time was given, so the previous LastActionTime
                    // is kept.
                    if (infoList[i].lastActionTime != new DateTime())
                        obj.LastActionTime = infoList[i].lastActionTime;

                    // Position, address and last packet are copied only for objects that report
                    // GPS. Others keep the coordinates they already had.
                    if (obj.hasGPS())
                    {
                        obj.CurrentAddress = infoList[i].Address;
                        obj.Lat = infoList[i].Lat;
                        obj.Lon = infoList[i].Lon;
                        obj.lastGPSpaket = infoList[i].lastGPSPak;
                    }

                    Groups.updateObjectInfo(obj);
                }

                // Groups outside the user's GroupsId drop out of the cache here.
                this.AllGroups = Groups;

                // removed starts true only so that the filtering loop below makes its first pass.
                bool removed = true;
                if (fmServer.isCerber && operatorZone != null)
                {
                    // AllGroups gets new group objects with their own lists before filtering.
                    // Removing from Groups' lists therefore leaves every object in the cache,
                    // while the object instances themselves stay shared.
                    this.AllGroups = new fmObjectGroupsGroup();

                    for (int i = 0; i < Groups.Groups.Count; i++)
                    {
                        fmObjectGroup objGroup = new fmObjectGroup();
                        objGroup.Description = Groups.Groups[i].Description;
                        objGroup.Name = Groups.Groups[i].Name;
                        objGroup.Uid = Groups.Groups[i].Uid;
                        objGroup.fmObjects = new List<fmObject>();
                        for (int j = 0; j < Groups.Groups[i].fmObjects.Count; j++)
                            objGroup.fmObjects.Add(Groups.Groups[i].fmObjects[j]);
                        this.AllGroups.Groups.Add(objGroup);
                    }

                    // Each pass removes at most one out-of-zone object and then restarts the scan,
                    // so removing by index never skips the next element. The loop stops after a
                    // pass that removes nothing. Example: a group holding A (outside), B (outside)
                    // and C (inside) takes three passes: the first removes A, the second removes
                    // B, and the third removes nothing.
                    while (removed)
                    {
                        removed = false;

                        bool removeFlag = false;
                        for (int i = 0; i < Groups.Groups.Count; i++)
                        {
                            for (int j = 0; j < Groups.Groups[i].fmObjects.Count; j++)
                                if (!operatorZone.pointIntoFeature(Groups.Groups[i].fmObjects[j].Lat,
                                            Groups.Groups[i].fmObjects[j].Lon))
                                {
                                    Groups.Groups[i].fmObjects.Remove(Groups.Groups[i].fmObjects[j]);
                                    removeFlag = true;
                                    removed = true;
                                    break;
                                }

                            if (removeFlag)
                                break;
                        }
                    }
                    // currentCerberObject is reset to the in-zone objects. getLastInfo compares
                    // against it later to notice objects entering or leaving the zone.
                    currentCerberObject = new List<fmObject>();
                    for (int i = 0; i < Groups.Groups.Count; i++)
                        for (int j = 0; j < Groups.Groups[i].fmObjects.Count; j++)
                        {
                            currentCerberObject.Add(Groups.Groups[i].fmObjects[j]);
                        }
                }

                // onAction runs only when loading succeeded.
                onAction(fmClientActionName);
            }
            catch (Exception Err)
            {
                fmServer.OnError(Err);
                result = Err.Message;
            }
            // The elapsed time is logged on both the success path and the failure path.
            DateTime eTime = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", fmClientActionName, eTime - sTime));
            CanDisconnect = true;
            addExtendLog(string.Format("getAllObjectGroup ok",
                Thread.CurrentThread.ManagedThreadId,
                AppDomain.GetCurrentThreadId()));
            return result;
        }
        #endregion
        #region Удаление
        /// <summary>
        /// Deletes the object from the database, notifies listeners, removes it from the cache and
        /// logs the action.
        /// </summary>
        public string deleteObject(long ObjectId)
        {
            string result = null;
            string fmClientActionName = "Удаление объекта";
            DateTime sTime = DateTime.Now;
            if (!CurrentUser.ParentGroup.Permissions.Object.CanDelete)
                return "Отсутствуют права для удаления объекта";

            try
            {
                // If the lookup yields null, the next call throws and the catch returns the
                // exception message.
                fmObject objInfo = AllGroups.getObject(ObjectId);

                // The database result becomes the return value, but the notifications, cache
                // removal and log below run whatever it is.
                result = objInfo.deleteObject();

                // The IMEI is read from objInfo before the object leaves the cache, so the update
                // event still gets it.
                if (OnNeedUpdateEvent != null)
                    OnNeedUpdateEvent(objInfo.IMEI);

                if (OnNeedReloadListenerEvent != null)
                    OnNeedReloadListenerEvent();

                // The object is removed from the cache even when deleteObject returned a message.
                AllGroups.deleteObject(ObjectId);
                onAction(fmClientActionName);
                DateTime eTime = DateTime.Now;
                addToLogAction(string.Format("{0}. Time: {1}", fmClientActionName, eTime - sTime));

                ActionLog.addToLog(ObjectId, fmUserActionObjectTypeEnum.OT_Terminal, fmUserActionTypeEnum.UA_Delete,
                    "Удаление объекта " + objInfo.Name, ref Connection);
            }
            catch (Exception Err)
            {
                fmServer.OnError(Err);
                result = Err.Message;
            }
            return result;
        }
        #endregion
        #region Редактирование
        /// <summary>
        /// Checks that the new name is not taken by another object, then lets the object's own
        /// class write the change through a local connection. The cache is refreshed only on
        /// success.
        /// </summary>
        public string updateObject(ref Object obj)
        {
            string result = null;
            string fmClientActionName = "Редактирование объекта";
            DateTime sTime = DateTime.Now;
            if (!CurrentUser.ParentGroup.Permissions.Object.CanEdit)
                return "Отсутствуют права для редактирования объекта";

            // conn is passed by ref both to the class-specific updateObject and to the action log,
            // and the finally block closes it.
            MySql.Data.MySqlClient.MySqlConnection conn = null;

            try
            {
                conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                fmObject objInfo = (fmObject)obj;

                // The object's own uid is excluded, so keeping its current name passes. Example:
                // renaming object 5 to a name held by object 9 returns row 9 and is refused;
                // saving object 5 under its own name returns no row.
                string cmdText = string.Format("select uid,name from fm_object where name=@name and uid<>{0}", objInfo.Uid);
                System.Data.DataTable DS = new System.Data.DataTable();

                using (MySql.Data.MySqlClient.MySqlDataAdapter DA = new MySql.Data.MySqlClient.MySqlDataAdapter(cmdText, conn))
                {
                    DA.SelectCommand.Parameters.AddWithValue("@name", objInfo.Name ?? "");
                    DA.Fill(DS);
                }//using
                // Rows matched by the SQL comparison are checked again with an exact,
                // case-sensitive string comparison. Only an exact match refuses the edit.
                for (int i = 0; i < DS.Rows.Count; i++)
                {
                    if (DS.Rows[i]["name"].ToString() == objInfo.Name)
                        return "Объект с таким именем уже создан";
                }
                // Here the switch uses the object's own ClassType, unlike createObject, which
                // switches on its parameter.
                switch (objInfo.ClassType)
                {
                    case fmObjectClassEnum.OC_Fort300:
                        {
                            fmFort300 Fort300Info = (fmFort300)obj;
                            result = Fort300Info.updateObject(ref conn);
                            break;
                        }
                    case fmObjectClassEnum.OC_Fort111:
                        {
                            fmFort111 Fort111Info = (fmFort111)obj;
                            result = Fort111Info.updateObject(ref conn);
                            break;
                        }
                    case fmObjectClassEnum.OC_Fort200:
                        {
                            fmFort200 Fort200Info = (fmFort200)obj;
                            result = Fort200Info.updateObject(ref conn);
                            break;
                        }
                    case fmObjectClassEnum.OC_AT300:
                        {
                            fmMorionAT300 AT300Info = (fmMorionAT300)obj;
                            result = AT300Info.updateObject(ref conn);
                            break;
                        }
                    case fmObjectClassEnum.OC_AT200:
                        {
                            fmMorionAT200 AT200Info = (fmMorionAT200)obj;
                            result = AT200Info.updateObject(ref conn);
                            break;
                        }
                    default:
                        // The other terminal classes update through their own updateObject, as in createObject.
                        if (obj.GetType() == typeof(fmObject) || obj.GetType() != fmObject.createObject(objInfo.ClassType).GetType())
                            result = "Неизвестный тип объекта!";
                        else
                            result = objInfo.updateObject(ref conn);
                        break;
                }

                // Both events are raised whatever result holds.
                if (OnNeedReloadListenerEvent != null)
                    OnNeedReloadListenerEvent();

                if (OnNeedUpdateEvent != null)
                    OnNeedUpdateEvent(objInfo.IMEI);

                // The cache is updated only when the class-specific update returned null.
                if (result == null)
                    AllGroups.updateObject((fmObject)obj);

                onAction(fmClientActionName);
                DateTime eTime = DateTime.Now;
                addToLogAction(string.Format("{0}. Time: {1}", fmClientActionName, eTime - sTime));
                // The edit is logged whatever result holds.
                ActionLog.addToLog(((fmObject)obj).Uid, fmUserActionObjectTypeEnum.OT_Terminal, fmUserActionTypeEnum.UA_Edit,
                    "Редактирование объекта", ref conn);
            }
            catch (Exception Err)
            {
                fmServer.OnError(Err);
                result = Err.Message;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
                conn = null;
            }
            return result;
        }
        /// <summary>
        /// Group.updateGroup writes the change. The cache is updated only on success, and the
        /// action is logged through the shared Connection either way. A null Group throws, and the
        /// catch returns the message.
        /// </summary>
        public string updateObjectGroup(fmObjectGroup Group)
        {
            string result = null;
            string fmClientActionName = "Редактирование группы объектов";
            DateTime sTime = DateTime.Now;
            if (!CurrentUser.ParentGroup.Permissions.GroupObject.CanEdit)
                return "Отсутствуют права для редактирования группы объектов";

            try
            {
                // The database result becomes the return value.
                result = Group.updateGroup();
                if (result == null)
                    AllGroups.updateGroup(Group);
                onAction(fmClientActionName);
                DateTime eTime = DateTime.Now;
                addToLogAction(string.Format("{0}. Time: {1}", fmClientActionName, eTime - sTime));
                ActionLog.addToLog(Group.Uid, fmUserActionObjectTypeEnum.OT_TerminalGroup, fmUserActionTypeEnum.UA_Edit,
                    "Редактирование группы объектов", ref Connection);
            }
            catch (Exception Err)
            {
                fmServer.OnError(Err);
                result = Err.Message;
            }
            return result;
        }
        #endregion

        #region Вспомогательные
        #region - получение актуальной информации для карты
        /// <summary>
        /// Посмотреть последние известные координаты для всех объектов из данной группы
        /// </summary>
        /// <returns>информация о последних объектах</returns>
        public List<fmGPSInfo> getLastInfo()
        {
            // Polls every object in the cache with RememberTime true. Times are stored in
            // LastCoordTime, so a later call reports only objects with newer rows. A failure
            // inside the poll comes back as null.
            List<fmGPSInfo> gpsInfoList = new List<fmGPSInfo>();
            List<string> IMEIs = new List<string>();
            for (int i = 0; i < AllGroups.Groups.Count; i++)
            {
                for (int j = 0; j < AllGroups.Groups[i].fmObjects.Count; j++)
                {
                    IMEIs.Add(AllGroups.Groups[i].fmObjects[j].IMEI);
                }
            }
            gpsInfoList = getLastInfo(IMEIs, true);
            return gpsInfoList;
        }

        /// <summary>
        /// Bundles one polling cycle for the client: fresh positions, new and edited alarms, queued
        /// object changes and server messages.
        /// </summary>
        public fmUpdateInfoToClientClass getLastInfo(List<long> openAlarms)
        {
            fmUpdateInfoToClientClass res = new fmUpdateInfoToClientClass();
            try
            {
                List<string> IMEIs = new List<string>();
                for (int i = 0; i < AllGroups.Groups.Count; i++)
                    for (int j = 0; j < AllGroups.Groups[i].fmObjects.Count; j++)
                        IMEIs.Add(AllGroups.Groups[i].fmObjects[j].IMEI);

                // In Cerber mode this call can append entries to updatedObjectList. They are
                // copied below, so zone changes found in this poll go out in the same response.
                List<fmGPSInfo> infoList = getLastInfo(IMEIs, true);
                res.GPSInfo = infoList;

                List<fmAlarms> newAlarms = new List<fmAlarms>();
                List<fmAlarms> editedAlarms = new List<fmAlarms>();
                // getLastAlarms fills the two out lists from openAlarms, and the same list object
                // is returned as oldAlarmsId.
                getLastAlarms(openAlarms, out newAlarms, out editedAlarms);
                res.newAlarms = newAlarms;
                res.oldAlarmsId = openAlarms;
                res.editedAlarms = editedAlarms;

                res.updateInfo = new List<fmUpdatedObjectsInfoClass>();
                // Both queues are copied and then cleared, so each queued item is delivered once.
                // If an exception happens before the clearing, the queues are kept for the next
                // call.
                for (int i = 0; i < updatedObjectList.Count; i++)
                    res.updateInfo.Add(updatedObjectList[i]);

                res.messages = new List<string>();
                for (int i = 0; i < serverMessages.Count; i++)
                    res.messages.Add(serverMessages[i]);
                updatedObjectList.Clear();
                serverMessages.Clear();
            }
            catch (Exception E)
            {
                // The exception is only reported, and res is returned with whatever fields were
                // already set.
                fmServer.OnError(E);
            }
            return res;
        }


        /// <summary>
        /// Returns one fmGPSInfo for each IMEI whose newest row is new. IMEIs are left out when the
        /// row has no packet, when the time was already remembered, or when a Cerber zone excludes
        /// them. The list is empty when disconnected or when another poll is running, and null on
        /// failure.
        /// </summary>
        public List<fmGPSInfo> getLastInfo(List<string> IMEIs, bool RememberTime)
        {
            DateTime bb = DateTime.Now;
            string fmClientActionName = "Получение последних данных";
            DateTime sTime = DateTime.Now;

            onAction("Запрос последней известной информации об объектах");

            List<fmGPSInfo> res = new List<fmGPSInfo>();


            if (disconnected)
                return res;

            // A call made while another poll is running returns an empty list at once instead of
            // waiting. The finally block resets the flag.
            if (alreadyInUpdateInfo)
            {
                return res;
            }

            LanviNo.LanviNo paketRazbor = new LanviNo.LanviNo();

            alreadyInUpdateInfo = true;
            checkOdbcConnection(ref lastInfoConnection);
            CanDisconnect = false;

            FM_Address addr = new FM_Address();

            int goodD = 0;
            int badD = 0;

            try
            {
                // One adapter and one DataTable are reused for every query; CommandText is swapped
                // and the table is cleared before each fill.
                MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter("", lastInfoConnection);
                System.Data.DataTable ds = new System.Data.DataTable();
                for (int i = 0; i < IMEIs.Count; i++)
                {
                    string IMEI = "";
                    long uid = 0;
                    fmGPSInfo tmp = new fmGPSInfo();
                    tmp.IMEI = IMEIs[i];
                    string commandText = "";

                    ds.Clear();
                    DateTime xz = DateTime.Now;
                    // Reads only the newest row of the terminal's own table, named by the "fm_t"
                    // prefix plus the IMEI.
                    commandText = string.Format("select eventtime,paket,coordtype,lat,lon,uid from {0} order by eventtime desc limit 1", quotedTerminalTable("fm_t", IMEIs[i]));
                    da.SelectCommand.CommandText = commandText;
                    da.Fill(ds);
                    if (ds != null && ds.Rows.Count > 0)
                    {
                        // A NULL packet skips the object completely, so it is missing from the
                        // result.
                        if (ds.Rows[0]["paket"].GetType() == typeof(DBNull))
                        {
                            continue;
                        }

                        LanviNo.Terminal_Paket paket;
                        byte[] bb1 = (byte[])ds.Rows[0]["paket"];
                        // The coordtype text is read by position. The digit at index 2 becomes the
                        // bind reason, and the character at index 0 goes into the local IMEI
                        // variable, which the zone check compares with "1". Example: "102" gives
                        // reason value 2 and first character '1'. A text shorter than three
                        // characters throws, and the whole call fails.
                        string ctp = ds.Rows[0]["coordtype"].ToString();
                        fmBindReasonsEnum reason = (fmBindReasonsEnum)(int.Parse(ctp[2].ToString()));
                        tmp.Bind = reason;
                        IMEI = ctp[0].ToString();

                        // A value that does not parse leaves the coordinate at 0.
                        double.TryParse(ds.Rows[0]["lat"].ToString(), out tmp.Lat);
                        double.TryParse(ds.Rows[0]["lon"].ToString(), out tmp.Lon);
                        // Razbor reports success as its return value; on failure lastGPSPak is
                        // left unset.
                        if (paketRazbor.Razbor(bb1, out paket))
                        {
                            tmp.lastGPSPak = paket;
                        }

                        // Only in non-remembering calls (getAllObjectGroup): when the first
                        // coordtype character is '0', the position and decoded packet come from
                        // the newest row whose coordtype starts with '1'. tmp.Paket still keeps
                        // the newest row's bytes. Any failure in this lookup is swallowed, and the
                        // newest row's values remain.
                        if (!RememberTime)
                        {
                            try
                            {
                                if (ctp[0] == '0')
                                {
                                    commandText = string.Format("select lat,lon,paket from {0} where coordtype like '1__' order by eventtime desc limit 1", quotedTerminalTable("fm_t", IMEIs[i]));
                                    da.SelectCommand.CommandText = commandText;

                                    System.Data.DataTable gpsTable = new System.Data.DataTable();
                                    da.Fill(gpsTable);
                                    if (gpsTable != null && gpsTable.Rows.Count > 0)
                                    {
                                        double.TryParse(gpsTable.Rows[0]["lat"].ToString(), out tmp.Lat);
                                        double.TryParse(gpsTable.Rows[0]["lon"].ToString(), out tmp.Lon);

                                        byte[] bb2 = (byte[])gpsTable.Rows[0]["paket"];
                                        if (paketRazbor.Razbor(bb2, out paket))
                                        {
                                            tmp.lastGPSPak = paket;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        tmp.Paket = bb1;
                        tmp.Uid = long.Parse(ds.Rows[0]["uid"].ToString());
                        uid = tmp.Uid;
                        DateTime dt = (DateTime)ds.Rows[0]["eventtime"];
                        // An object whose newest time equals the stored one is skipped. Example: a
                        // remembering poll stores a 12:00:05 row; the next poll sees the same row
                        // and skips the object; a 12:00:35 row is then returned and stored.
                        object pdt = LastCoordTime[IMEIs[i]];
                        if (pdt != null)
                            if (((DateTime)pdt) == dt)
                                continue;

                        tmp.lastActionTime = dt;
                        // Only remembering calls store the time. A call with false can report the
                        // same row again later.
                        if (RememberTime)
                            LastCoordTime[IMEIs[i]] = dt;

                        // The table named by the "fm_a" prefix plus the IMEI links this
                        // coordinate's uid to rows in fm_alarms.
                        ds.Clear();
                        string cmdatext = string.Format("select t1.uid, t1.alarmtext,t1.priority from fm_alarms as t1, {0} as t2 where t2.coordid={1} and t2.alarmid=t1.uid", quotedTerminalTable("fm_a", IMEIs[i]), tmp.Uid);
                        da.SelectCommand.CommandText = cmdatext;
                        da.Fill(ds);
                        // Status becomes the smallest of P_Normal's numeric value and every
                        // parsable linked priority; unparsable priorities are ignored. Example:
                        // linked priorities 2 and 5 give min(2, 5, P_Normal).
                        fmPriorityEnum priority = fmPriorityEnum.P_Normal;
                        for (int j = 0; j < ds.Rows.Count; j++)
                        {
                            int priorityTmp = 100;
                            if (int.TryParse(ds.Rows[j]["priority"].ToString(), out priorityTmp))
                                priority = (fmPriorityEnum)Math.Min(priorityTmp, (int)priority);

                            tmp.alarmsTexts.Add(ds.Rows[j]["alarmtext"].ToString());
                        }
                        tmp.Status = priority;
                        goodD++;

                        #region check zone
                        // Zone filtering applies only in Cerber mode with a zone and a first
                        // coordtype character of "1". In every other case the entry is added to
                        // the result without a check.
                        if (fmServer.isCerber &&
                            operatorZone != null && IMEI == "1")
                        {
                            bool pointIntoZone = true;
                            fmObject tmpObject = AllGroups.getObject(IMEIs[i]);
                            // GPS objects are tested at the position just read. Other objects are
                            // tested at the coordinates cached on the object.
                            if (tmpObject.hasGPS())
                                pointIntoZone = operatorZone.pointIntoFeature(tmp.Lat, tmp.Lon);
                            else
                                pointIntoZone = operatorZone.pointIntoFeature(tmpObject.Lat, tmpObject.Lon);

                            fmServer.AddToLog(string.Format("obj={0}. Into zone={1}. lat={2}, lon={3}",
                                tmpObject.Name, pointIntoZone, tmp.Lat, tmp.Lon));

                            // Inside the zone: if the object, matched by Uid, is not yet in
                            // currentCerberObject, a UA_Create notice is queued and the object is
                            // added. The entry is returned.
                            if (pointIntoZone)
                            {
                                bool wasIntoZone = false;
                                if (tmpObject != null)
                                {
                                    for (int j = 0; j < currentCerberObject.Count; j++)
                                        if ((tmpObject.Uid == currentCerberObject[j].Uid))
                                        {
                                            wasIntoZone = true;
                                            break;
                                        }
                                }

                                if (!wasIntoZone)
                                {
                                    fmUpdatedObjectsInfoClass cls = new fmUpdatedObjectsInfoClass();
                                    cls.ActionType = fmUserActionTypeEnum.UA_Create;
                                    cls.ObjectType = fmUserActionObjectTypeEnum.OT_Terminal;
                                    cls.Object = tmpObject;
                                    updatedObjectList.Add(cls);
                                    currentCerberObject.Add(tmpObject);
                                }

                                res.Add(tmp);
                            }
                            else
                            {
                                // Outside the zone: if the object was listed, a UA_Delete notice
                                // is queued and it is dropped from currentCerberObject. Its entry
                                // is never returned.
                                if (tmpObject != null)
                                {
                                    bool wasIntoZone = false;
                                    int wasIntoZoneIndex = -1;
                                    for (int j = 0; j < currentCerberObject.Count; j++)
                                        if ((tmpObject.Uid == currentCerberObject[j].Uid))
                                        {
                                            wasIntoZone = true;
                                            wasIntoZoneIndex = j;
                                            break;
                                        }

                                    if (wasIntoZone)
                                    {
                                        fmUpdatedObjectsInfoClass cls = new fmUpdatedObjectsInfoClass();
                                        cls.ActionType = fmUserActionTypeEnum.UA_Delete;
                                        cls.ObjectType = fmUserActionObjectTypeEnum.OT_Terminal;
                                        cls.Object = tmpObject;
                                        updatedObjectList.Add(cls);
                                        if (wasIntoZoneIndex != -1)
                                            currentCerberObject.RemoveAt(wasIntoZoneIndex);
                                    }
                                }
                            }
                        }
                        else
                            res.Add(tmp);
                        #endregion
                    }
                }
            }
            catch (Exception err)
            {
                // On failure, entries collected so far are discarded and null is returned.
                // LastCoordTime values stored before the failure stay in place.
                fmServer.AddToLog("Login: " + CurrentUser.Login);
                fmServer.OnError(err);
                res = null;
            }
            finally
            {
                CanDisconnect = true;
                alreadyInUpdateInfo = false;
            }
            DateTime vv = DateTime.Now;

            return res;
        }
        #endregion
        #region - запрос информации об объекте
        /// <summary>
        /// Returns the track points of one object from LastTime onward, each with its alarm status,
        /// passed through smallingRoute.
        /// </summary>
        public List<fmTrackPoint> getObjectInfo(string IMEI, DateTime LastTime)
        {
            checkConnect();
            CanDisconnect = false;

            string fmClientActionName = "Запрос информации об объекте " + IMEI;
            DateTime sTime = DateTime.Now;

            List<fmTrackPoint> res = new List<fmTrackPoint>();
            fmObject ObjectInfo = AllGroups.getObject(IMEI);


            // This local Connection hides the class member of the same name inside this method.
            MySql.Data.MySqlClient.MySqlConnection Connection = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            try
            {
                Connection.Open();

                string commandText = "";
                // With a remembered time the range is closed at that time. Example: LastTime 10:00
                // and a remembered 10:30 return the rows from 10:00 to 10:30 inclusive, in
                // ascending order.
                if (LastCoordTime.ContainsKey(IMEI))
                    commandText = string.Format(
                        "select * from {0} where eventtime>='{1}' and eventtime<='{2}' order by eventtime asc",
                        quotedTerminalTable("fm_t", IMEI), LastTime.ToString(fmServer.DateTimeFormat),
                        ((DateTime)LastCoordTime[IMEI]).ToString(fmServer.DateTimeFormat));
                else
                    commandText = string.Format("select * from {0} where eventtime>='{1}' order by eventtime asc",
                        quotedTerminalTable("fm_t", IMEI), LastTime.ToString(fmServer.DateTimeFormat));

                MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter(commandText, Connection);
                System.Data.DataTable ds = new System.Data.DataTable();
                da.Fill(ds);
                // Returning early here still runs the finally block, which closes the connection,
                // calls onAction and restores CanDisconnect.
                if (ds.Rows.Count == 0)
                    return res;

                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand("", Connection);
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    fmTrackPoint tmp = new fmTrackPoint();
                    double.TryParse(ds.Rows[i]["lat"].ToString(), out tmp.Lat);
                    double.TryParse(ds.Rows[i]["lon"].ToString(), out tmp.Lon);
                    // The unboxing cast expects the uid column to come back as a 64-bit integer.
                    tmp.Uid = (long)ds.Rows[i]["uid"];
                    tmp.Packet = (byte[])ds.Rows[i]["paket"];
                    string ctp = ds.Rows[i]["coordtype"].ToString();
                    tmp.Reason = (fmBindReasonsEnum)(int.Parse(ctp[2].ToString()));
                    // Each point costs up to two more queries. ExecuteScalar uses only the first
                    // linked alarm.
                    cmd.CommandText = string.Format("select alarmid from {0} where coordid={1}", quotedTerminalTable("fm_a", IMEI), tmp.Uid);
                    object alarmid = cmd.ExecuteScalar();
                    if (alarmid != null)
                    {
                        // Without a linked alarm, or without its priority, Status keeps its
                        // default value.
                        cmd.CommandText = string.Format("select priority from fm_alarms where uid={0}", alarmid);
                        object alarmpr = cmd.ExecuteScalar();
                        if (alarmpr != null)
                            tmp.Status = (fmPriorityEnum)int.Parse(alarmpr.ToString());
                    }

                    res.Add(tmp);
                }
                // smallingRoute receives the full list and the cached object, and its result
                // replaces res.
                res = smallingRoute(res, ObjectInfo);
            }
            catch (Exception Err)
            {
                // The exception is only reported; the points collected so far are returned without
                // passing through smallingRoute.
                fmServer.OnError(Err);
            }
            finally
            {
                Connection.Close();
                Connection = null;
                // onAction and the CanDisconnect reset run in finally, so they happen on success,
                // on the early return and on failure.
                onAction(fmClientActionName);
                CanDisconnect = true;
            }
            DateTime eTime = DateTime.Now;
            return res;
        }
        #endregion
        #region - количество сообщений за последние сутки
        /// <summary>
        /// Returns 0 on every path. Its only effect is loading the highest fm_alarms uid into
        /// LastAlarmId.
        /// </summary>
        public long getDaysAlarmCount(DateTime Time)
        {
            checkConnect();
            try
            {
                // The query runs only while LastAlarmId is 0. On an empty table it stays 0, so the
                // next call queries again.
                if (LastAlarmId == 0)
                {
                    using (MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand("", Connection))
                    {
                        cmd.CommandText = "select uid from fm_alarms order by uid desc limit 1";
                        object ddd = cmd.ExecuteScalar();
                        if (ddd != null)
                        {
                            LastAlarmId = (long)ddd;
                        }
                    }
                }
            }
            catch
            {
                // Any failure, including the unboxing of the uid, is absorbed and 0 is returned.
                return 0;
            }
            finally
            {
            }
            return 0;
        }
        #endregion
        #endregion
        #endregion
    }
}
