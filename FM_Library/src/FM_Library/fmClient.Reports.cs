/*
 * These methods extend the client class: they edit alarm and checkpoint features, pass command
 * send and cancel requests to event subscribers, mark alarms as archived, and build per-object
 * reports. Each edit method opens its own MySQL connection and loads the stored copy of the
 * feature. It finds which objects were removed, saves the edited feature, then raises an update
 * event with IMEI lists and writes an action-log entry. Most report methods share one pattern:
 * clear CanDisconnect, open one connection, call an fmReportsClass method per object with that
 * connection by ref, store results in a Hashtable keyed by object Uid, close the connection, log
 * elapsed time and restore CanDisconnect. Errors are passed to fmServer.OnError, and their message
 * is returned as a string, with null meaning no error was caught.
 */
using System;
using System.Net.Sockets;
using MySql.Data.MySqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using FM_Library;
using System.Windows.Forms;
using LanviNo;
using System.Net.Mail;

namespace FM_Library
{   
    /// <summary>
    /// Класс подключения клиентской программы к серверу.
    /// </summary>
    public partial class fmClient
    {              
        /// <summary>
        /// Редактирование объекта
        /// </summary>
        /// <param name="Feature">Объект</param>
        /// <returns></returns>
        public string updateMultAlarmFeature(fmMultipleZone Feature)
        {            
            #region код

            // Stays null unless updateFeature returns something or an exception is caught;
            // whichever of these happens last becomes the return value.
            string result = null;

            // The permission check comes first, so a user without edit rights gets a message
            // string back and nothing is logged or read from the database.
            if (!(CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit))
            {
                return "Отсутствуют права для редактирования охранного объекта";
            }

            addToLogAction(string.Format("Обновление охранного объекта"));
            
            // Only the Uid is set here; loadFeature later fills this instance with the stored
            // version of the feature, whose object list is compared with the edited one in
            // Feature.
            fmMultipleZone PrevFeature = new fmMultipleZone();            

            checkConnect();

            PrevFeature.Uid = Feature.Uid;

            // A dedicated connection is used for the whole edit rather than the shared Connection
            // field; the finally block closes it on every path that reaches Open.
            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());

            try
            {
                NewConnection.Open();

                // The stored version is loaded before updateFeature runs, so PrevFeature holds the
                // feature as it was before this edit is saved.
                PrevFeature.loadFeature(ref NewConnection);

                // уничтоженные объекты.
                List<string> KilledObjects = new List<string>();
                // Collects IMEIs of objects present in the stored feature but missing from the
                // edited one. Example: stored Uids {1,2,3} and edited {2,3,4} give only the IMEI
                // of object 1. Uids that AllGroups.getObject cannot resolve are skipped silently.
                for (int i = 0; i < PrevFeature.objectsUids.Count; i++)
                {
                    if (!Feature.objectsUids.Contains(PrevFeature.objectsUids[i]))
                    {
                        fmObject TmpObj = AllGroups.getObject(PrevFeature.objectsUids[i]);
                        if (TmpObj != null)
                            KilledObjects.Add(TmpObj.IMEI);
                    }
                }
                try
                {
                    // The value returned by updateFeature becomes the result. An exception here is
                    // reported and its message kept, but execution continues below, so the event
                    // and the action log still run after a failed save.
                    result = Feature.updateFeature();


                }
                catch (System.Exception ex)
                {
                    // обработка ошибок
                    fmServer.OnError(ex);
                    result = ex.Message;
                }

                // This list holds IMEIs of every object now in the feature, not only newly added
                // ones. For the example above it holds the IMEIs of 2, 3 and 4, where they
                // resolve.
                List<string> BornObjects = new List<string>();
                for (int i = 0; i < Feature.objectsUids.Count; i++)
                {
                    fmObject TmpObj = AllGroups.getObject(Feature.objectsUids[i]);
                    if (TmpObj != null)
                    {
                        BornObjects.Add(TmpObj.IMEI);
                    }
                }


                // After this, subscribers of OnNeedUpdateMultFeatureEvent receive the feature Uid,
                // the current IMEIs, the removed IMEIs and false. With no subscriber the
                // notification is skipped.
                onAction("Редактирование охранного объекта " + Feature.name);

                // производим оповещение
                if (OnNeedUpdateMultFeatureEvent != null) OnNeedUpdateMultFeatureEvent(Feature.Uid, BornObjects, KilledObjects, false);

                // The action-log entry uses the dedicated connection by ref, so it has to run
                // before the finally block closes that connection.
                ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_AlarmFeature, fmUserActionTypeEnum.UA_Edit, "Редактирование охранного объекта", ref NewConnection);

            }
            catch (System.Exception ex)
            {
                // обработка ошибок
                fmServer.OnError(ex);
                // Errors from opening the connection, loading, event handlers or logging land here
                // and replace any message set by the inner catch.
                result = ex.Message;
            }
            finally
            {
                // Closing in finally releases the connection whether the edit succeeded or threw.
                NewConnection.Close();
            }

            // A null return means no error was caught and updateFeature returned null; any other
            // string is a refusal, an error message or updateFeature's own return.
            return result;
            #endregion
        }
    
        /// <summary>
        /// Редактирование контрольных точек
        /// </summary>
        /// <param name="Feature">Объект</param>
        /// <returns></returns>
        public string updateCheckPointFeature(fmCheckPointFeature Feature)
        {
            #region код

            // Same contract as the alarm-feature edit: null when nothing went wrong, otherwise a
            // refusal, an error or updateFeature's return.
            string result = null;

            // The checkpoint edit uses the same AlarmsObject.CanEdit permission as alarm features.
            if (!(CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit))
            {
                return "Отсутствуют права для редактирования контрольных точек";
            }

            // A second check follows the group permission: only users whose GroupId equals the
            // checkpoint's UserGroupId may edit it. Others get a message before anything is logged
            // or loaded.
            if (CurrentUser.GroupId != Feature.UserGroupId)
                return "Отсутствуют права для редактирования данной контрольной точки";

            addToLogAction(string.Format("Обновление контрольной точки"));
            
            // Starts with only the Uid; loadFeature fills it with the stored checkpoint so its
            // ObjectsId list can be compared with the edited one.
            fmCheckPointFeature PrevFeature = new fmCheckPointFeature();
            
			checkConnect();

            PrevFeature.Uid = Feature.Uid;

            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());

            try
            {
                NewConnection.Open();

                // Loads the pre-edit checkpoint through the dedicated connection before the save
                // below.
                string PrevFeatureStr = PrevFeature.loadFeature(ref NewConnection);

                // уничтоженные объекты.
                List<string> KilledObjects = new List<string>();
                // Removed objects are the Uids present in the stored ObjectsId but not in the
                // edited one. Example: stored {5,6} and edited {6} give the IMEI of 5, if
                // AllGroups resolves it.
                for (int i = 0; i < PrevFeature.ObjectsId.Count; i++)
                {
                    if (!Feature.ObjectsId.Contains(PrevFeature.ObjectsId[i]))
                    {
                        fmObject TmpObj = AllGroups.getObject(PrevFeature.ObjectsId[i]);
                        if (TmpObj != null)
                            KilledObjects.Add(TmpObj.IMEI);
                    }
                }
                try
                {
                    // The debug markers bracket the save. On an exception the "error" marker is
                    // written instead of "end update Feature".
                    fmServer.debugLog("begin update Feature");
                    // As with alarm features, a failure here is recorded in result, and the event
                    // and action log below still run.
                    result = Feature.updateFeature();
                    fmServer.debugLog("end update Feature");
                }
                catch (System.Exception ex)
                {
                    // обработка ошибок
                    fmServer.OnError(ex);
                    result = ex.Message;
                    fmServer.debugLog("error on update Feature");
                }

                // Holds IMEIs of all objects currently in the checkpoint that AllGroups can
                // resolve, not only the added ones.
                List<string> BornObjects = new List<string>();
                for (int i = 0; i < Feature.ObjectsId.Count; i++)
                {                    
                    fmObject TmpObj = AllGroups.getObject(Feature.ObjectsId[i]);
                    if (TmpObj != null)
                        BornObjects.Add(TmpObj.IMEI);
                }

                // OnNeedUpdateCheckPointEvent follows with the Uid, current IMEIs, removed IMEIs
                // and false; it is skipped when no handler is attached.
                onAction("Редактирование контрольной точки " + Feature.Name);

                // производим оповещение
                if (OnNeedUpdateCheckPointEvent != null) OnNeedUpdateCheckPointEvent(Feature.Uid, BornObjects, KilledObjects, false);

                // Written through the dedicated connection, which is still open here because the
                // finally block runs afterwards.
                ActionLog.addToLog(Feature.Uid, fmUserActionObjectTypeEnum.OT_CheckPoint, fmUserActionTypeEnum.UA_Edit, "Редактирование контрольной точки", ref NewConnection);

            }
            catch (System.Exception ex)
            {
                // обработка ошибок
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                // The connection is released on both the success and the error path.
                NewConnection.Close();
            }
            return result;
            #endregion
        }
             
        /// <summary>
        /// Отправка команды объекту
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <param name="command">Команда</param>
        /// <returns></returns>
        public string sendCommand(fmObject obj, fmCommand command)
        {
            #region код

            // Stays null unless an OnSendCommandEvent handler throws; then it holds the exception
            // message.
            string result = null;

            try
            {
                // The actual delivery is left to OnSendCommandEvent subscribers. With none
                // attached, nothing is sent, yet the logging below still runs and null is
                // returned.
                if (OnSendCommandEvent != null) OnSendCommandEvent(obj, command);
            }
            catch (System.Exception ex)
            {
                // обработка ошибок
                fmServer.OnError(ex);
                result = ex.Message;
            }

            // Both logs run after the event whether or not a handler threw, so a failed send is
            // still recorded as sent.
            addToLogAction("Посылка команды " + command.Description + " для объекта " + obj.Name);
            onAction("Посылка команды " + command.Description + " для объекта " + obj.Name);
            // Unlike the edit methods, this action-log entry goes through the shared Connection
            // field, passed by ref, rather than a dedicated connection.
            ActionLog.addToLog(obj.Uid, fmUserActionObjectTypeEnum.OT_Terminal, fmUserActionTypeEnum.UA_Command, "Посылка команды " + command.Description + " для объекта " + obj.Name, ref Connection);
                        
            return result;
            #endregion
        }

        /// <summary>
        /// Удаление команды объекту
        /// </summary>
        /// <param name="ObjUid">Идентификатор объекта, для которого осуществляется процедура удаления</param>
        /// <returns></returns>
        public string cancelCommand(long ObjUid)
        {
            #region код            
            // The action is reported before the event is raised, so it is recorded even when no
            // handler is attached.
            onAction("Отмена посылки команды");

            string result = null;

                      
            // The method only raises OnCancelCommandEvent with the object Uid. result is never
            // assigned, so the return value is always null, and exceptions from handlers are not
            // caught here.
            if (OnCancelCommandEvent != null) OnCancelCommandEvent(ObjUid);

            return result;
            #endregion
        }

        /// <summary>
        /// Производит перемещение событий в архив
        /// </summary>
        /// <param name="AlarmsUids">Список Uid событий, которые надо переместить в архив</param>
        /// <returns></returns>
        public string sendAlarmsToArchive(List<long> AlarmsUids)
        {
            #region код
            // Cleared for the duration of the updates and restored in finally, so it is reset even
            // when an update throws.
            CanDisconnect = false;

            // The count goes into the action text; for example, three Uids give "Перемещение
            // событий в архив (3)". The same text is reused in the timing log at the end.
            string message = "Перемещение событий в архив (" + AlarmsUids.Count.ToString() + ")";
            DateTime start = DateTime.Now;
            onAction(message);
            
            string result = null;

            // A separate connection is created for the updates; the shared connection is only
            // checked through checkConnect.
            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());

            checkConnect();

            try
            {
                NewConnection.Open();

                // One command object is reused; only CommandText changes for each alarm.
                MySqlCommand com = new MySqlCommand("", NewConnection);

                // Each Uid gets its own UPDATE setting isfixed to 1. If one throws, the loop
                // stops: earlier rows stay updated, later ones are not, and the error message is
                // returned. An empty list runs no statements and returns null.
                for (int j = 0; j < AlarmsUids.Count; j++)
                {
                    com.CommandText = String.Format("update fm_alarms set isfixed={0} where uid={1}", 1, AlarmsUids[j]);
                    com.ExecuteNonQuery();
                }

            }
            catch (System.Exception ex)
            {
                // обработка ошибок
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                NewConnection.Close();
                CanDisconnect = true;
            }
            DateTime end = DateTime.Now;
            // The elapsed time is the difference between the two DateTime.Now readings, formatted
            // as a TimeSpan after the action text.
            addToLogAction(string.Format("{0}. Time: {1}", message, end - start));
                        
            return result;
            #endregion
        }
        
        /// <summary>
        /// Возвращает список записей для отчета по топливу.
        /// </summary>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало временного интервала</param>
        /// <param name="second">Конец временного интервала</param>                
        public List<fmFuelObjectInfo> getFuelReport(List<fmObject> objects, DateTime first, DateTime second, double timeZone, bool needGraph)
        {            
            #region код 
            // Managed and OS thread ids are written to the extended log at the start and the end,
            // so both entries of one call can be matched.
            addExtendLog(String.Format("start getFuelReport. Thread={0} ({1})", Thread.CurrentThread.ManagedThreadId,AppDomain.GetCurrentThreadId()));
            onAction("Получение отчета по топливу");

            List<fmFuelObjectInfo> result = new List<fmFuelObjectInfo>();

            string message = "";
            // Each requested object is reloaded from the database by Uid into a fresh fmObject, so
            // the report uses the stored object data rather than the caller's instances.
            List<fmObject> loadedObjects = new List<fmObject>();
            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());
            // This Open and the reload loop below sit outside the try block, so exceptions raised
            // there propagate to the caller instead of going to fmServer.OnError.
            NewConnection.Open();
            for (int i = 0; i < objects.Count; i++)
            {
                // Names are joined with ", " and keep a trailing separator; objects A and B give
                // "A, B, ".
                message = message + objects[i].Name + ", ";
                fmObject tmp = new fmObject();
                tmp.Uid = objects[i].Uid;
                tmp.loadObject(ref NewConnection);
                loadedObjects.Add(tmp);
            }
            // Placeholder order puts the interval first and the names last: {1} is the start, {2}
            // the end and {0} the name list.
            string verbose = string.Format("Получение отчета по топливу. Since {1} to {2}. Objects: {0}", message, first, second);


            DateTime start = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", verbose));

            // Cleared only after the objects are loaded, and restored near the end of the method
            // after the timing logs.
            CanDisconnect = false;

            fmReportsClass reporter = new fmReportsClass();

            try
            {
                for (int i = 0; i < loadedObjects.Count; i++)
                {
                    // One fmFuelObjectInfo is appended per object, in input order. If a call
                    // throws, the error is only reported, and the list is returned holding the
                    // entries collected before the failure, since this method has no string
                    // result.
                    result.Add(reporter.getObjectFuelReport(loadedObjects[i], first, second, ref NewConnection, timeZone, CurrentUser.GroupId, needGraph));
                }
            }
            catch (System.Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                NewConnection.Close();
                NewConnection = null;
            }
            DateTime end = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", verbose, end - start));
            // The same timing line goes to both the client action log and the server log.
            fmServer.AddToLog(string.Format("{0}. Time: {1}", verbose, end - start));

            CanDisconnect = true;
            addExtendLog(String.Format("getFuelReport ok. Thread={0} ({1})", Thread.CurrentThread.ManagedThreadId, AppDomain.GetCurrentThreadId()));

            return result;
            #endregion
        }
        
        /// <summary>
        /// Возвращает список записей для отчета по RFID.
        /// </summary>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало временного интервала</param>
        /// <param name="second">Конец временного интервала</param>
        public string getRFIDReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone)
        {            
            #region код 
            // Unlike the fuel, first distance, fueling and parking reports, this one uses the
            // caller's objects as given, without reloading them.
            onAction("Получение отчета по RFID");

            string message = "";
            for (int i = 0; i < objects.Count; i++)
            {
                message = message + objects[i].Name + " ";
            }
            string verbose = string.Format("Получение отчета по RFID. Since {1} to {2}. Objects: {0}", message, first, second);


            DateTime start = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", verbose));


            CanDisconnect = false;

            string result = null;

            // dist is assigned before the empty check because an out parameter must be set on
            // every return path. Empty input therefore yields an empty table and a null result.
            dist = new Hashtable();
            if (objects.Count == 0)
            {
                // This early return skips the restore at the end, so CanDisconnect is set back
                // here.
                CanDisconnect = true;
                return result;
            }

            // The driver list is fetched once and shared by every per-object RFID call.
            List<fmDriver> AllDrivers = getAllDrivers(true);

            fmReportsClass reporter = new fmReportsClass();


            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // Opening inside try means a failure to connect is caught, reported and returned
                // as the result.
                NewConnection.Open();
                List<fmRFIDReportInfo> temp;
                for (int i = 0; i < objects.Count; i++)
                {
                    temp = reporter.getObjectRFIDReport(objects[i], first, second, timeZone, ref NewConnection, AllDrivers, CurrentUser.GroupId);
                    // Objects whose report comes back null get no key at all, so callers must
                    // handle missing Uids as well as present ones.
                    if (temp != null)
                        dist[objects[i].Uid] = temp;
                }
            }
            catch (System.Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                NewConnection.Close();
                NewConnection = null;
            }

            DateTime end = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", verbose, end - start));

            CanDisconnect = true;
            return result;
            #endregion
        }

        /// <summary>
        /// Возвращает список записей для отчета по пробегу.
        /// </summary>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало временного интервала</param>
        /// <param name="second">Конец временного интервала</param>
        public string getDistanceReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period,
            int range_max, int epsilon, ref int thread_uid, bool needGraph, fmReportTypeEnum repType)
        {            
            #region код
            // Matching thread-id entries are written at the start and the end, like the fuel
            // report.
            addExtendLog(String.Format("start getDistanceReport. Thread={0} ({1})", Thread.CurrentThread.ManagedThreadId,AppDomain.GetCurrentThreadId()));
            onAction("Получение отчета по пробегу");

            string message = "";
            List<fmObject> loadedObjects = new List<fmObject>();
            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());
            // As in getFuelReport, the connection is opened and the objects are reloaded outside
            // the try block, so errors there propagate to the caller.
            NewConnection.Open();
            for (int i = 0; i < objects.Count; i++)
            {
                message = message + objects[i].Name + ", ";
                fmObject tmp = new fmObject();
                tmp.Uid = objects[i].Uid;
                tmp.loadObject(ref NewConnection);
                loadedObjects.Add(tmp);
            }
            string verbose = string.Format("Получение отчета по пробегу. Since {1} to {2}. Objects: {0}", message, first, second);            
            // The start entry is logged before the timer starts, so the measured time covers only
            // the per-object reporting.
            addToLogAction(string.Format("Начало выполнения: {0}.", verbose));

            DateTime start = DateTime.Now;
            CanDisconnect = false;
            string result = null;
            // Keys are object Uids; if the input lists the same Uid twice, the later report
            // overwrites the earlier one.
            dist = new Hashtable();

            fmReportsClass reporter = new fmReportsClass();

            try
            {
                for (int i = 0; i < loadedObjects.Count; i++)
                {
                    // The caller's period, range_max, epsilon, needGraph and repType are passed
                    // through unchanged; the user's GroupId is added.
                    dist[loadedObjects[i].Uid] = reporter.getObjectDistanceReport(loadedObjects[i], first, second, timeZone, period,
                        range_max, epsilon, ref NewConnection, needGraph, repType, CurrentUser.GroupId);
                }
            }
            catch (System.Exception ex)
            {
                fmServer.OnError(ex);
                // On an exception the loop stops, dist keeps the reports built so far, and the
                // message is returned.
                result = ex.Message;
            }
            finally
            {
                NewConnection.Close();
                NewConnection = null;
            }
            DateTime end = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", verbose, end - start));
            // Besides the action log, the timing line is written to the server log, which the
            // RFID, full-fuel and moto reports do not do.
            fmServer.AddToLog(string.Format("{0}. Time: {1}", verbose, end - start));

            CanDisconnect = true;
            addExtendLog(String.Format("getDistanceReport ok. Thread={0} ({1})", Thread.CurrentThread.ManagedThreadId, AppDomain.GetCurrentThreadId()));
            return result;
            #endregion
        }
        
        /// <summary>
        /// Расширенный отчет по топливу.
        /// </summary>
        public string getFullFuelReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period,
            int range_max, int epsilon, bool needGraph)
        {            
            #region код
            // The full fuel report uses the caller's object instances directly, with no reload
            // step.
            onAction("Получение расширенного отчета по топливу");

            string message = "";
            for (int i = 0; i < objects.Count; i++)
            {
                message = message + objects[i].Name + " ";
            }
            string verbose = string.Format("Получение расширенного отчета по топливу. Since {1} to {2}. Objects: {0}", message, first, second);


            DateTime start = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", verbose));


            CanDisconnect = false;

            string result = null;

            dist = new Hashtable();

            fmReportsClass reporter = new fmReportsClass();

            // The connection is opened inside try, so a connection failure is caught and its
            // message returned, with dist left empty.
            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                NewConnection.Open();
                for (int i = 0; i < objects.Count; i++)
                {
                    // Each object's extended fuel result is stored under its Uid; an exception
                    // stops the loop with the entries collected so far.
                    dist[objects[i].Uid] = reporter.getObjectFullFuelReport(objects[i], first, second, timeZone, period,
                        range_max, epsilon, ref NewConnection, needGraph, CurrentUser.GroupId);
                }
            }
            catch (System.Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                NewConnection.Close();
                NewConnection = null;
            }
            DateTime end = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", verbose, end - start));


            CanDisconnect = true;
            return result;
            #endregion
        }


        /// <summary>
        /// Возвращает отчет по пробегу.
        /// </summary>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало временного интервала</param>
        /// <param name="second">Конец временного интервала</param>
        public string getDistanceReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period,
            int range_max, int epsilon)
        {          
            #region код
            // This overload has no needGraph or report-type parameters; it fixes them for the call
            // below.
            onAction("Получение отчета по пробегу");

            string message = "";
            for (int i = 0; i < objects.Count; i++)
            {
                message = message + objects[i].Name + " ";
            }
            string verbose = string.Format("Получение отчета по пробегу. Since {1} to {2}. Objects: {0}", message, first, second);


            DateTime start = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", verbose));


            CanDisconnect = false;

            string result = null;

            dist = new Hashtable();

            fmGraphInfoClass graph = new fmGraphInfoClass();

            fmReportsClass reporter = new fmReportsClass();

            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // needGraph is fixed to false here, while period, range_max and epsilon come from
                // the caller.
                NewConnection.Open();
                for (int i = 0; i < objects.Count; i++)
                {
                    // Its callers (the distance and engine-hours forms) show run time, parking and engine hours
                    // beside distance and fuel: RT_Moto computes them all (RT_Fuel left them at zero).
                    dist[objects[i].Uid] = reporter.getObjectDistanceReport(objects[i], first, second, timeZone, period,
                        range_max, epsilon, ref NewConnection, false, fmReportTypeEnum.RT_Moto, CurrentUser.GroupId);
                }
            }
            catch (System.Exception ex)
            {
                // On failure, dist holds the objects processed before the exception, and the
                // message is returned.
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                NewConnection.Close();
                NewConnection = null;
            }
            DateTime end = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", verbose, end - start));


            // Restored after the timing log; it is not set back if an exception escapes before
            // this point.
            CanDisconnect = true;
            return result;
            #endregion
        }

        /// <summary>
        /// Возвращает список записей для отчета по моточасам.
        /// </summary>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало временного интервала</param>
        /// <param name="second">Конец временного интервала</param>
        public string getMotoReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable moto, double timeZone)
        {           
            #region код
            // The engine-hours report needs only the interval and time zone, with no period, range
            // or epsilon settings.
            onAction("Получение отчета по моточасам");

            string message = "";
            for (int i = 0; i < objects.Count; i++)
            {
                message = message + objects[i].Name + " ";
            }
            string verbose = string.Format("Получение отчета по моточасам. Since {1} to {2}. Objects: {0}", message, first, second);


            DateTime start = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", verbose));


            CanDisconnect = false;

            string result = null;

            moto = new Hashtable();

            fmReportsClass reporter = new fmReportsClass();

            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                NewConnection.Open();

                for (int i = 0; i < objects.Count; i++)
                {
                    // Each result is stored under the object's Uid, using the single connection
                    // opened above.
                    moto[objects[i].Uid] = reporter.getObjectMotoReport(objects[i], first, second, timeZone, ref NewConnection, CurrentUser.GroupId);
                }
            }
            catch (System.Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                NewConnection.Close();
                NewConnection = null;
            }
            DateTime end = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", verbose, end - start));

            CanDisconnect = true;
            return result;
            #endregion
        }

        /// <summary>
        /// Возвращает обзорный отчет по объектам.
        /// </summary>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало временного интервала</param>
        /// <param name="second">Конец временного интервала</param>
        public string getOverviewReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period,
            int range_max, int epsilon)
        {            
            #region код
            // The overview report follows the same per-object pattern, using the caller's object
            // instances as given.
            onAction("Получение общего отчета по объектам");

            string message = "";
            for (int i = 0; i < objects.Count; i++)
            {
                message = message + objects[i].Name + " ";
            }
            string verbose = string.Format("Получение общего отчета по объектам. Since {1} to {2}. Objects: {0}", message, first, second);


            DateTime start = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", verbose));

            string result = null;

            CanDisconnect = false;

            dist = new Hashtable();

            fmReportsClass reporter = new fmReportsClass();

            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                NewConnection.Open();
                for (int i = 0; i < objects.Count; i++)
                {
                    // Uses the caller's period, range_max and epsilon and the current user's
                    // GroupId for each object.
                    dist[objects[i].Uid] = reporter.getOverviewObjectReport(objects[i], first, second, timeZone, period,
                        range_max, epsilon, ref NewConnection, CurrentUser.GroupId);
                }
            }
            catch (System.Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                NewConnection.Close();
                NewConnection = null;
            }
            DateTime end = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", verbose, end - start));

            CanDisconnect = true;
            return result;
            #endregion
        }
        #region refuelReport
        /// <summary>
        /// Возвращает отчет по заправкам и сливам
        /// </summary>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало временного интервала</param>
        /// <param name="second">Конец временного интервала</param>
        public string getFuelingReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period,
            int range_max, int epsilon)
        {            
            #region код
            // Cleared before the reload step, so it covers the object loading as well as the
            // reports.
            CanDisconnect = false;

            onAction("Получение отчета по заправкам и сливам");
            
            string message = "";
            List<fmObject> loadedObjects = new List<fmObject>();
            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());
            // Opened outside try; an error while opening or reloading objects propagates to the
            // caller and leaves CanDisconnect cleared.
            NewConnection.Open();
            for (int i = 0; i < objects.Count; i++)
            {
                message = message + objects[i].Name + ", ";
                fmObject tmp = new fmObject();
                tmp.Uid = objects[i].Uid;
                tmp.loadObject(ref NewConnection);
                loadedObjects.Add(tmp);
            }
            string verbose = string.Format("Получение отчета по заправкам и сливам. Since {1} to {2}. Objects: {0}", message, first, second);
            DateTime start = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", verbose));
            

            string result = null;

            dist = new Hashtable();

            fmReportsClass reporter = new fmReportsClass();

            try
            {
                for (int i = 0; i < loadedObjects.Count; i++)
                {                    
                    // This reporter method takes the connection before the dates, unlike the other
                    // report calls.
                    dist[loadedObjects[i].Uid] = reporter.getFuelingReport(loadedObjects[i], ref NewConnection, first, second, timeZone, period,
                        range_max, epsilon, CurrentUser.GroupId);
                }
            }
            catch (System.Exception ex)
            {
                fmServer.OnError(ex);
                // An error stops the loop; dist keeps the objects handled so far.
                result = ex.Message;
            }
            // The close follows the catch block directly rather than a finally, and is reached
            // after both success and caught errors.
            NewConnection.Close();            
            NewConnection = null;

            DateTime end = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", verbose, end - start));


            CanDisconnect = true;
            return result;
            #endregion
        }
        /// <summary>
        /// Возвращает отчет по грузоперевозкам
        /// </summary>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало временного интервала</param>
        /// <param name="second">Конец временного интервала</param>
        public string getWeightReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone, int period,
            int range_max, int epsilon)
        {            
            #region код
            // Cleared before anything else and restored at the end; no connection is opened in
            // this method.
            CanDisconnect = false;
            onAction("Получение отчета по загрузкам и выгрузкам");

            string message = "";
            for (int i = 0; i < objects.Count; i++)
            {
                message = message + objects[i].Name + " ";
            }
            string verbose = string.Format("Получение отчета по загрузкам и выгрузкам. Since {1} to {2}. Objects: {0}", message, first, second);


            DateTime start = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", verbose));

            string result = null;

            dist = new Hashtable();

            fmReportsClass reporter = new fmReportsClass();

            try
            {
                // reporter.getWeightReport takes no connection argument, so each per-object call
                // gets its data by its own means.
                for (int i = 0; i < objects.Count; i++)
                {                    
                    // Results are keyed by object Uid, and period, range_max and epsilon come from
                    // the caller.
                    dist[objects[i].Uid] = reporter.getWeightReport(objects[i], first, second, timeZone, period,
                        range_max, epsilon, CurrentUser.GroupId);
                }
            }
            catch (System.Exception ex)
            {
                fmServer.OnError(ex);
                // The message of the first exception is returned; objects after it get no entry.
                result = ex.Message;
            }

            DateTime end = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", verbose, end - start));
            CanDisconnect = true;
            return result;
            #endregion
        }
        #endregion
        #region parkingReport
        /// <summary>
        /// Возвращает отчет по стоянкам
        /// </summary>
        /// <param name="objects">Список объектов</param>
        /// <param name="first">Начало временного интервала</param>
        /// <param name="second">Конец временного интервала</param>
        public string getParkingReport(List<fmObject> objects, DateTime first, DateTime second, out Hashtable dist, double timeZone)
        {      
            // Cleared first, so it also covers the reload of objects on the connection opened
            // below.
            CanDisconnect = false;
      
            onAction("Получение отчета по стоянкам");

            string message = "";            
            List<fmObject> loadedObjects = new List<fmObject>();
            MySqlConnection NewConnection = new MySqlConnection(fmServer.getConnectionString());
            // Opened outside try, like the other reload-based reports; exceptions during loading
            // propagate to the caller.
            NewConnection.Open();
            for (int i = 0; i < objects.Count; i++)
            {
                message = message + objects[i].Name + ", ";
                fmObject tmp = new fmObject();
                tmp.Uid = objects[i].Uid;
                tmp.loadObject(ref NewConnection);
                loadedObjects.Add(tmp);
            }
            // The interval goes first and the object names last in the logged text.
            string verbose = string.Format("Получение отчета по стоянкам. Since {1} to {2}. Objects: {0}", message, first, second);
            DateTime start = DateTime.Now;
            addToLogAction(string.Format("Начало выполнения: {0}.", verbose));


            string result = null;

            dist = new Hashtable();
            // A single FM_Address instance is created here and passed by ref to every per-object
            // call, so all objects in the loop share it.
            FM_Address obm = new FM_Address();
            fmReportsClass reporter = new fmReportsClass();

            try
            {
                for (int i = 0; i < loadedObjects.Count; i++)
                {
                    // Each parking report is stored under the object's Uid, using the shared
                    // connection and address instance.
                    dist[loadedObjects[i].Uid] = reporter.getObjectParkingReport(loadedObjects[i], ref NewConnection, first, second,
                        timeZone, true, ref obm, CurrentUser.GroupId);
                }
            }
            catch (System.Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            // Closed after the catch block, so both success and caught errors reach this line
            // before the timing log.
            NewConnection.Close();            
            NewConnection = null;

            DateTime end = DateTime.Now;
            addToLogAction(string.Format("{0}. Time: {1}", verbose, end - start));
            CanDisconnect = true;
            return result;
        }
        #endregion
    }
}
