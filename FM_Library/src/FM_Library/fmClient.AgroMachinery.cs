/*
 * Client-side data operations for tracked objects: bulk packet import, work-time, agro-zone, RFID,
 * device-status and signal-loss reports, and create/update/delete for cameras, camera groups,
 * divisions, notifications, agro machinery and its assignments. The agro-machinery, assignment and
 * report methods each open their own MySqlConnection from fmServer.getConnectionString() and close
 * it in finally. The camera, division and notification methods call checkConnect() and then work
 * through the shared Connection field. Most write methods return null on success and an error
 * message otherwise; report methods log a failure through fmServer.OnError and return whatever
 * rows were collected before it.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;
using System.Windows.Forms;
using LanviNo;



namespace FM_Library
{
    public partial class fmClient
    {
        #region Public Methods

        #region SQL
        /// <summary>
        /// Массовая вставка данных в таблицу FM_T. Объекты создать в таблице FM_Object
        /// </summary>
        /// <param name="imei">IMEI - идентификатор трекера</param>
        /// <param name="dt">Таблица с записями fm_t. Распарсенные пакеты</param>
        public string insertIntoFm_t(string imei, DataTable dt)
        {
            // Stays null unless the catch block runs, so null means every row was inserted and
            // committed.
            string ret = null;
            // A private connection is used here rather than the shared Connection field, so the
            // transaction below is confined to this import.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            // Starts as null so the catch block can tell whether BeginTransaction was reached
            // before it tries to roll back.
            MySqlTransaction tran=null;
            // Declared outside the try so the catch block can log the last statement that was
            // built.
            string Sql = "";
            // One parser instance is created here and reused for every packet in the loop.
            LanviNo.LanviNo Scrut = new LanviNo.LanviNo();
            try
            {
                conn.Open();
                // All inserts share this transaction, so they are committed together or, if one
                // fails, rolled back together.
                tran = conn.BeginTransaction();
                
                // Each row must have paket (a byte array), eventtime, lat, lon and coordtype
                // columns; a missing column or a non-byte[] paket throws and rolls back the whole
                // batch.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The raw packet bytes are stored unchanged in the paket column and also
                    // handed to the parser to recover the event time.
                    byte[] buf = (byte[])dt.Rows[i]["paket"];
                    LanviNo.Terminal_Paket pac = new LanviNo.Terminal_Paket();
                    
                    // Время 
                    DateTime time = Convert.ToDateTime(dt.Rows[i]["eventtime"]);

                    // When Razbor parses the packet, the time decoded from it replaces the row's
                    // eventtime; otherwise the row value is kept.
                    if (Scrut.Razbor(buf, out pac))
                    {
                        time = pac.Time;
                    }
                    
                    
                    // The table name is built from the IMEI, one fm_t table per tracker. Backticks
                    // in the IMEI are doubled so the name stays inside its quotes; the values
                    // themselves go in as parameters.
                    Sql = string.Format("insert into `fm_t{0}` (lat,lon,paket,eventtime,coordtype) values(@lat,@lon,@pak,@evtime,@ctype)",
                            (imei ?? "").Replace("`", "``"));

                    // The packet is bound with an explicit VarBinary type so the bytes are sent as
                    // binary data, not converted to text.
                    MySqlParameter param = new MySqlParameter("?pak", MySqlDbType.VarBinary);
                    param.Value = buf;

                    MySqlCommand cmd = conn.CreateCommand();
                    // A command only takes part in the transaction if it is assigned to it
                    // explicitly.
                    cmd.Transaction = tran;

                    cmd.CommandText = Sql;
                    cmd.Parameters.Add(param);
                    // Coordinates are sent as text with any comma turned into a dot, so a
                    // culture-formatted value such as "55,75" reaches the database as "55.75".
                    cmd.Parameters.AddWithValue("@lat", dt.Rows[i]["lat"].ToString().Replace(",", "."));
                    cmd.Parameters.AddWithValue("@lon", dt.Rows[i]["lon"].ToString().Replace(",", "."));
                    // The time is formatted with fmServer.DateTimeFormat, so the stored text
                    // matches the format the rest of the library uses.
                    cmd.Parameters.AddWithValue("@evtime", time.ToString(fmServer.DateTimeFormat));
                    cmd.Parameters.AddWithValue("@ctype", Convert.ToString(dt.Rows[i]["coordtype"]));
                    
                    // A fresh command is created and prepared for each row; the SQL text only
                    // changes if the IMEI does, and here it is the same for the whole batch.
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();   
                }

                // Nothing becomes visible in the database until this commit, which runs only if
                // every row succeeded.
                tran.Commit();
            }
            catch (Exception exp)
            {
                // The failing SQL is logged before the error is reported, to show which table the
                // batch was aimed at.
                fmServer.AddToLog(Sql);
                fmServer.OnError(exp);
                // The caller receives only the exception message; the full exception goes to
                // fmServer.OnError.
                ret = (exp.Message);

                // Rolls back every row inserted so far in this call.
                if(tran!=null) tran.Rollback();
            }
            finally
            {
                // Runs on both success and failure, so the private connection is always closed.
                conn.Close();
                conn = null;
            }
            return ret;
        }
        #endregion
        #region Рабочее время
       
        /// <summary>
        /// Builds one combined list of work-time records for the given objects by running the
        /// per-object report over a single connection; if any object fails, the rows gathered
        /// before it are returned and the error goes to fmServer.OnError.
        /// </summary>
        public List<fmObjWorkTimeInfo> getWorkTimeReport(List<fmObject> obj, DateTime first, DateTime second, double timeZone)
        {
            List<fmObjWorkTimeInfo> ret = new List<fmObjWorkTimeInfo>();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // Signals the start of the action before the connection is opened.
                onAction("Получение отчета по рабочему времени");

                
                string ObjNames = "";
                // The names are joined for the log only; each is followed by ", ", so objects A
                // and B give "A, B, ".
                for (int i = 0; i < obj.Count; i++)
                {
                    ObjNames += obj[i].Name + ", ";
                }

                // In the format string, index 0 is the object list and 1 and 2 are the period
                // bounds, so the text reads period first even though the arguments are given
                // objects first.
                string logStr = string.Format("Получение отчета по рабочему времени. Since {1} to {2}. Objects: {0}", ObjNames, first,second);
                addToLogAction(string.Format("Начало выполнения: {0}.", logStr));
                // The start time is taken before the connection opens, so the duration logged
                // below includes connecting.
                DateTime start = DateTime.Now; 

                conn.Open();

                fmReportsClass rep = new fmReportsClass();
                for (int i = 0; i < obj.Count; i++)
                {
                    // The connection is passed by reference, so every per-object query reuses this
                    // one open connection.
                    List<fmObjWorkTimeInfo> cur = rep.getWorkTimeReport(obj[i], first, second, timeZone, ref conn);
                    // Null or empty results are skipped, so objects with no work time add nothing
                    // to the list.
                    if ((cur != null) && (cur.Count > 0)) ret.AddRange(cur);
                }


                DateTime stop = DateTime.Now;

                // Logs the same description with the elapsed TimeSpan. It is written only when
                // every object succeeded, because an exception skips this line.
                addToLogAction(string.Format("{0}. Time: {1}", logStr, stop - start));

                
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        #endregion Рабочее время

        #region чужая камера
        /// <summary>
        /// получение всех чужих камер
        /// </summary>
        public List<fmCamGroup> loadAllCamsGroup()
        {
            // The empty list is replaced by the result of loadAllGroups; there is no try/catch
            // here, so database errors reach the caller.
            List<fmCamGroup> ret = new List<fmCamGroup>();
            fmCamGroup camsgroup = new fmCamGroup();
            // checkConnect must run first because loadAllGroups works through the shared
            // Connection field.
            checkConnect(); 
            // The second argument is passed as true; what it selects is decided inside
            // fmCamGroup.loadAllGroups.
            ret = camsgroup.loadAllGroups(ref Connection,true);
            return ret;
        }

        #region Камеры
        /// <summary>
        /// Сохранение камеры
        /// </summary>
        public string saveCam(ref fmCam cam)
        {
            // Same contract as every write method here: null means success, otherwise an error
            // message, whether it came from the model or from an exception.
            string ret = null;
            try
            {
                checkConnect();

                // Passed by ref so the model can read and use the shared connection directly; the
                // cam parameter itself is also ref, so values the save sets on it reach the
                // caller.
                ret = cam.save(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }

        /// <summary>
        /// Обновление камеры
        /// </summary>
        public string updateCam(fmCam cam)
        {
            string ret = null;
            try
            {
                checkConnect();

                // Same flow as saveCam but through cam.update.
                ret = cam.update(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }

        /// <summary>
        /// Удаление камеры
        /// </summary>
        /// <param name="cam">Камера</param>
        /// <returns>сообщение об ошибке, null - все ок</returns>
        public string deleteCam(fmCam cam)
        {
            string ret = null;
            try
            {
                checkConnect();

                // Same flow as saveCam but through cam.delete.
                ret = cam.delete(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }
	        
        #endregion Камеры
        #region Группы камер
        /// <summary>
        /// Сохранение группы камер
        /// </summary>
        public string saveCamGroup(ref fmCamGroup cam)
        {
            string ret = null;
            try
            {
                checkConnect();

                // The group is stamped with the current user's group id before saving, whatever
                // userGroup the caller set.
                cam.userGroup = CurrentUser.GroupId;

                // The group is saved with the current user's group id set just above.
                ret = cam.save(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }

        /// <summary>
        /// Обновление группы камер
        /// </summary>
        public string updateCamGroup(fmCamGroup cam)
        {
            string ret = null;
            try
            {
                checkConnect();

                // The update does not re-stamp userGroup, so whatever value the object already
                // holds is what gets written.
                ret = cam.update(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }

        /// <summary>
        /// Удаление группы камер
        /// </summary>
        /// <param name="cam">группа камер</param>
        /// <returns>сообщение об ошибке, null - все ок</returns>
        public string deleteCamGroup(fmCamGroup cam)
        {
            string ret = null;
            try
            {
                checkConnect();

                // Same error contract as the other delete methods: null on success, message on
                // failure.
                ret = cam.delete(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }
	        
        #endregion Группы камер
        #endregion чужая камера

        #region Подразделения Сбыта
        /// <summary>
        /// Сохранение подразделения
        /// </summary>
        public string saveDivision(ref fmObjectDivision cam)
        {
            string ret = null;
            try
            {
                checkConnect();

                // Divisions follow the camera pattern: checkConnect on the shared Connection, then
                // the model's own save.
                ret = cam.save(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }

        /// <summary>
        /// Обновление подразделения
        /// </summary>
        public string updateDivision(fmObjectDivision cam)
        {
            string ret = null;
            try
            {
                checkConnect();

                // Forwards to the model's update; any exception message is returned instead of
                // being thrown.
                ret = cam.update(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }

        /// <summary>
        /// Удаление подразделения
        /// </summary>
        /// <param name="cam">подразделения</param>
        /// <returns>сообщение об ошибке, null - все ок</returns>
        public string deleteDivision(fmObjectDivision cam)
        {
            string ret = null;
            try
            {
                checkConnect();

                // Forwards to the model's delete; any exception message is returned instead of
                // being thrown.
                ret = cam.delete(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }


        /// <summary>
        /// получение всех подразделений
        /// </summary>
        public List<fmObjectDivision> loadAllDivisions()
        {
            // There is no try/catch, so a connection or query error is thrown to the caller
            // instead of giving an empty list.
            List<fmObjectDivision> ret = new List<fmObjectDivision>();
            fmObjectDivision camsgroup = new fmObjectDivision();
            checkConnect();
            // The empty instance is created only to call loadAllDivisions; the loaded list
            // replaces ret.
            ret = camsgroup.loadAllDivisions(ref Connection);
            return ret;
        }
	        
        #endregion Подразделения Сбыта
        #region Спецсигналы

        #region Извещения
        /// <summary>
        /// Сохранение извещения
        /// </summary>
        public string saveTelriNixEvent(ref fmTelriNixEvent ev)
        {
            string ret = null;
            try
            {
                checkConnect();

                // Notifications use the shared Connection after checkConnect, like cameras and
                // divisions.
                ret = ev.save(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }

        /// <summary>
        /// Обновление извещения
        /// </summary>
        public string updateTelriNixEvent(fmTelriNixEvent ev)
        {
            string ret = null;
            try
            {
                checkConnect();

                // An exception here is reported through fmServer.OnError and its message is
                // returned.
                ret = ev.update(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }

        /// <summary>
        /// Удаление извещения
        /// </summary>
        /// <param name="ev">извещение</param>
        /// <returns>сообщение об ошибке, null - все ок</returns>
        public string deleteTelriNixEvent(fmTelriNixEvent ev)
        {
            string ret = null;
            try
            {
                checkConnect();

                // An exception here is reported through fmServer.OnError and its message is
                // returned.
                ret = ev.delete(ref Connection);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            return ret;
        }

        #endregion Извещения
        /// <summary>
        /// получение всех извещений
        /// </summary>
        public List<fmTelriNixEvent> loadAllTelriNixEvents()
        {
            // Unlike loadAllDivisions, errors are caught here, so on failure the caller receives
            // the empty list and the error goes to OnError.
            List<fmTelriNixEvent> ret = new List<fmTelriNixEvent>();
            try
            {
                fmTelriNixEvent ev = new fmTelriNixEvent();
                checkConnect();
                // The empty instance exists only to call loadAllEvents through the shared
                // Connection.
                ret = ev.loadAllEvents(ref Connection);
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }
            return ret;
        }
	        
        #endregion Спецсигналы

        #region АгроКомбайн
        /// <summary>
        /// Получение всех механизмов
        /// </summary>
        public List<fmAgroTailClass> loadAllAgroTiles()
        {
            List<fmAgroTailClass> ret = new List<fmAgroTailClass>();

            // The agro methods open a private connection each time instead of using the shared
            // Connection, and close it in finally.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                fmAgroTailClass m = new fmAgroTailClass();
                // On an exception the initial empty list is returned.
                ret = m.loadAllTiles(ref conn);
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }
            finally 
            { 
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Сохранение механизма
        /// </summary>
        public string saveAgroTile(ref fmAgroTailClass tile)
        {
            // Permission comes from the AlarmsObject create flag of the user's parent group; a
            // refusal returns a message before any connection is opened.
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanCreate)
            {
                return "Отсутствуют права для создания механизма"; 
            }
            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                // tile is passed by ref, so fields the save assigns, such as uid, can be read by
                // the caller and by the log line below.
                ret = tile.save(ref conn );
                if (ret == null)
                {
                    // Logged only after a successful save. The action-log entry is written through
                    // the shared Connection field, not the local conn opened above, and uses the
                    // tile's uid as the object id.
                    ActionLog.addToLog(tile.uid, fmUserActionObjectTypeEnum.OT_None, fmUserActionTypeEnum.UA_Create, "Создание агро-механизма", ref Connection);
                }
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Обновление механизма
        /// </summary>
        public string updateAgroTile(fmAgroTailClass tile)
        {
            // Editing is checked against the AlarmsObject edit flag.
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для редактирования механизма";
            }
            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                ret = tile.update(ref conn ); 
                if (ret == null)
                {
                    // Logged only when update returned null; as in saveAgroTile, the log goes
                    // through the shared Connection.
                    ActionLog.addToLog(tile.uid, fmUserActionObjectTypeEnum.OT_None, fmUserActionTypeEnum.UA_Edit, "Редактирование агро-механизма", ref Connection);
                }
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Удаление механизма
        /// </summary>
        /// <param name="tile">механизм</param>
        /// <returns>сообщение об ошибке, null - все ок</returns>
        public string deleteAgroTile(fmAgroTailClass tile)
        {
            // Deleting is checked against the AlarmsObject delete flag.
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanDelete)
            {
                return "Отсутствуют права для удаления механизма";
            }

            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                ret = tile.delete(ref conn ); 
                if (ret == null)
                {
                    // The uid is logged after the row is deleted; the tile object still holds it
                    // in memory.
                    ActionLog.addToLog(tile.uid, fmUserActionObjectTypeEnum.OT_None, fmUserActionTypeEnum.UA_Delete, "Удаление агро-механизма", ref Connection);
                }
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }



        /// <summary>
        /// Получение всех назначений механизмов
        /// </summary>
        public List<fmRegAgroTile> loadAllRegTiles(DateTime start, DateTime stop)
        {
            List<fmRegAgroTile> ret = new List<fmRegAgroTile>();

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                fmRegAgroTile m = new fmRegAgroTile();
                // AllGroups is passed along with the period, so the model receives the client's
                // object groups for building the result.
                ret = m.loadRegTiles(start,stop,ref conn,AllGroups);
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Сохранение назначения механизма
        /// </summary>
        public string saveRegTile(ref fmRegAgroTile tile)
        {
            // Creating an assignment is gated by the edit flag, not the create flag.
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для назначения механизма";
            }

            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                // No action-log entry is written when an assignment is saved, unlike the machinery
                // methods.
                ret = tile.save(ref conn);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Удаление назначения механизма
        /// </summary>
        /// <param name="tile">назначение механизма</param>
        /// <returns>сообщение об ошибке, null - все ок</returns>
        public string deleteRegTile(fmRegAgroTile tile)
        {
            // Deleting an assignment is gated by the edit flag, not the delete flag.
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для удаления назначения механизма";
            }

            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                ret = tile.delete(ref conn);
                if (ret == null)
                {
                    // The log uses tileId and appends the assignment date as text directly after
                    // the message, with no space in between.
                    ActionLog.addToLog(tile.tileId, fmUserActionObjectTypeEnum.OT_None, fmUserActionTypeEnum.UA_Delete, "Удаление назначения агро-механизма за" + tile.date.ToString(), ref Connection);
                }
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }





        /// <summary>
        /// Сохранение назначения сотрудника
        /// </summary>
        public string saveRegDriver(ref fmDriverRegClass tile)
        {
            // Employee assignments use the same AlarmsObject edit flag as machinery assignments.
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для назначения сотрудника";
            }

            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                // No action-log entry is written for employee assignments.
                ret = tile.save(ref conn);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Удаление назначения сотрудника
        /// </summary>
        /// <param name="tile">назначение сотрудника</param>
        /// <returns>сообщение об ошибке, null - все ок</returns>
        public string deleteRegDriver(fmDriverRegClass tile)
        {
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для удаления назначения сотрудника";
            }

            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                // Only the model's result or the exception message is returned; nothing is logged
                // on success.
                ret = tile.delete(ref conn);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }


        /// <summary>
        /// Получение всех назначений сотрудников
        /// </summary>
        public List<fmDriverRegClass> loadAllRegDrivers(DateTime start, DateTime stop)
        {
            List<fmDriverRegClass> ret = new List<fmDriverRegClass>();

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                fmDriverRegClass m = new fmDriverRegClass();
                // checkConnect makes sure the shared Connection is ready, but the query below runs
                // on the local conn opened just above.
                checkConnect();
                ret = m.loadRegDrivers(start, stop, ref conn);
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Назначение объектов на зоны
        /// </summary>
        /// <returns></returns>
        public List<fmSetObjToAgroZoneClass> loadAllSetObjsToZones()
        {
            List<fmSetObjToAgroZoneClass> ret = new List<fmSetObjToAgroZoneClass>();

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                fmSetObjToAgroZoneClass an = new fmSetObjToAgroZoneClass();
                conn.Open();

                List<Int64> zoneId = new List<long>();
                // Fetches, without repeats, the zone ids linked to objects whose object group the
                // current user's group has permissions for. CurrentUser.GroupId is placed directly
                // into the SQL text.
                MySqlDataAdapter ada = new MySqlDataAdapter(String.Format("select distinct zoneid from fm_agroobjs where objid in (select t2.uid from fm_usergroup_permiss as t1, fm_object as t2 where t1.objgroupid=t2.groupid and t1.usergroupid={0})", CurrentUser.GroupId), conn);
                DataTable dtPrograms = new DataTable();
                ada.Fill(dtPrograms);

                // The zone ids go into a plain list of Int64 handed to the loader; if no zones
                // match, the list is empty.
                for (int i = 0; i < dtPrograms.Rows.Count; i++)
                {
                    Int64 obj = Convert.ToInt64(dtPrograms.Rows[i]["zoneid"]);
                    zoneId.Add(obj);
                }

                // The loader receives the open connection, AllGroups and the allowed zone ids.
                ret = an.loadObjToAgroZones(ref conn, AllGroups, zoneId);
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Сохранение назначения объектов
        /// </summary>
        public string saveObjsToZone(fmSetObjToAgroZoneClass tile)
        {
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для назначения объектов";
            }

            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                // Saves one object-to-zone assignment; the error contract matches the other save
                // methods.
                ret = tile.save(ref conn);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Сохранение назначения объектов
        /// </summary>
        public string saveObjsToZone(List<fmSetObjToAgroZoneClass> tiles)
        {
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для назначения объектов";
            }

            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                // Items are saved one by one with no transaction, so those saved before a failure
                // stay saved.
                for (int i = 0; i < tiles.Count; i++)
                {
                    ret = tiles[i].save(ref conn);
                    // Returns the first error message right away; the finally block still closes
                    // the connection.
                    if (ret != null) return ret;
                }
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Удаление назначения объектов
        /// </summary>
        /// <param name="tile">назначение</param>
        /// <returns>сообщение об ошибке, null - все ок</returns>
        public string deleteObjsToZone(fmSetObjToAgroZoneClass tile)
        {
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для удаления назначения объектов";
            }

            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                ret = tile.delete(ref conn);
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Удаление назначения объектов
        /// </summary>
        /// <param name="tiles">назначения</param>
        /// <returns>сообщение об ошибке, null - все ок</returns>
        public string deleteObjsToZone(List<fmSetObjToAgroZoneClass> tiles)
        {
            if (!CurrentUser.ParentGroup.Permissions.AlarmsObject.CanEdit)
            {
                return "Отсутствуют права для удаления назначения объектов";
            }

            string ret = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                for (int i = 0; i < tiles.Count; i++)
                {
                    // Stops at the first delete that fails; earlier deletions are not undone.
                    ret = tiles[i].delete(ref conn);
                    if (ret != null) return ret;
                }
            }
            catch (Exception exp)
            {
                ret = exp.Message;
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Получение отчета по агрозонам
        /// </summary>
        public List<fmObjAgroZoneInfo> getAgroZonesReport(List<fmObject> obj, DateTime first, DateTime second, double timeZone)
        {
            // Collects one zone summary per object by running the per-object report over a single
            // shared connection.
            List<fmObjAgroZoneInfo> ret = new List<fmObjAgroZoneInfo>();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                onAction("Получение отчета по агрозонам");

                
                string ObjNames = "";
                for (int i = 0; i < obj.Count; i++)
                {
                    ObjNames += obj[i].Name + ", ";
                }

                string logStr = string.Format("Получение отчета по агрозонам. Since {1} to {2}. Objects: {0}", ObjNames, first,second);
                addToLogAction(string.Format("Начало выполнения: {0}.", logStr));
                DateTime start = DateTime.Now; 

                conn.Open();

                fmReportsClass rep = new fmReportsClass();
                for (int i = 0; i < obj.Count; i++)
                {
                    fmObjAgroZoneInfo cur = rep.getAgroZonesReport(obj[i], first, second, timeZone, ref conn);
                    // Keeps only results with a positive objId; a null result or one with objId 0
                    // or less is dropped.
                    if ((cur != null) && (cur.objId > 0)) ret.Add(cur);
                }


                DateTime stop = DateTime.Now;

                // Only reached when no object threw, so a failed run logs no duration.
                addToLogAction(string.Format("{0}. Time: {1}", logStr, stop - start));

                
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Получение отчета по Сотрудникам
        /// </summary>
        public List<fmDriverReportInfo> getDriversReport(List<fmObject> obj, DateTime first, DateTime second)
        {
            List<fmDriverReportInfo> ret = new List<fmDriverReportInfo>();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // The action and log text speak of RFID triggers, which is the data this employee
                // report is built from.
                onAction("Получение отчета по срабатыванию RFID");


                string ObjNames = "";
                for (int i = 0; i < obj.Count; i++)
                {
                    ObjNames += obj[i].Name + ", ";
                }

                string logStr = string.Format("Получение отчета по срабатыванию RFID. Since {1} to {2}. Objects: {0}", ObjNames, first, second);
                addToLogAction(string.Format("Начало выполнения: {0}.", logStr));
                DateTime start = DateTime.Now;

                conn.Open();

                fmReportsClass rep = new fmReportsClass();

                // The driver list is loaded once before the loop and reused for every object.
                List<fmDriver> drivers = this.getAllDrivers(false);

                for (int i = 0; i < obj.Count; i++)
                {
                    // The current user's group id is passed to each per-object call along with the
                    // shared driver list.
                    List<fmDriverReportInfo> cur = rep.getDriversReport(obj[i], first, second, ref conn, drivers, CurrentUser.GroupId);
                    if ((cur != null) && (cur.Count > 0)) ret.AddRange(cur);
                }


                DateTime stop = DateTime.Now;

                addToLogAction(string.Format("{0}. Time: {1}", logStr, stop - start));


            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Получение отчета статуса оборудования
        /// </summary>
        public List<fmDeviceStatusReportInfo> getDeviceStatusReport()
        {
            List<fmDeviceStatusReportInfo> ret = new List<fmDeviceStatusReportInfo>();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                onAction("Получение отчета по статусу оборудования");
                
                // An empty argument array is passed, so the text stays unchanged and the log
                // describes no period or objects.
                string logStr = string.Format("Получение отчета по статусу оборудования", new object[] { });
                addToLogAction(string.Format("Начало выполнения: {0}.", logStr));
                DateTime start = DateTime.Now; 

                conn.Open();

                fmReportsClass rep = new fmReportsClass();

                // Covers every object in every group of AllGroups, not a caller-chosen list.
                for (int i = 0; i < AllGroups.Groups.Count; i++)
                {
                    for (int j = 0; j < AllGroups.Groups[i].fmObjects.Count; j++)
                    {
                        // Each result is used without a null check, then filled with its group id,
                        // group name and IMEI so the rows can be grouped by the caller.
                        fmDeviceStatusReportInfo cur = rep.getDeviceStatusReport(AllGroups.Groups[i].fmObjects[j], ref conn);
                        cur.groupId = AllGroups.Groups[i].Uid;
                        cur.groupName = AllGroups.Groups[i].Name;
                        cur.imei = AllGroups.Groups[i].fmObjects[j].IMEI;
                        // Exactly one row is added per object, so the list length equals the total
                        // object count when no error occurs.
                        ret.Add(cur);
                    }
                }

                DateTime stop = DateTime.Now;
                addToLogAction(string.Format("{0}. Time: {1}", logStr, stop - start));
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Получение отчета по пропаданию сигнала оборудования
        /// </summary>
        public List<fmDeviceBreaksInfo> getDeviceBreakReport(DateTime first, DateTime second, double numConnHours, double numGpsHours)
        {
            List<fmDeviceBreaksInfo> ret = new List<fmDeviceBreaksInfo>();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                onAction("Получение отчета по пропаданию сигнала оборудования");

                string logStr = string.Format("Получение отчета по пропаданию сигнала оборудования", new object[] { });
                addToLogAction(string.Format("Начало выполнения: {0}.", logStr));
                DateTime start = DateTime.Now;

                conn.Open();

                fmReportsClass rep = new fmReportsClass();

                for (int i = 0; i < AllGroups.Groups.Count; i++)
                {
                    for (int j = 0; j < AllGroups.Groups[i].fmObjects.Count; j++)
                    {
                        // The two thresholds, in hours, are passed unchanged to the per-object
                        // report, once for connection breaks and once for GPS breaks.
                        List<fmDeviceBreaksInfo> info = rep.getDeviceBreakReport(AllGroups.Groups[i].fmObjects[j], first, second, ref conn, numConnHours, numGpsHours);
                         // Empty results add nothing; the Count check assumes the report returns a
                         // list and not null.
                         if(info.Count > 0) ret.AddRange(info);
                    }
                }

                DateTime stop = DateTime.Now;
                addToLogAction(string.Format("{0}. Time: {1}", logStr, stop - start));
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }

        /// <summary>
        /// Получение отчета по пропаданию сигнала оборудования
        /// </summary>
        public List<fmDisconnectInfoClass> getDisconnectReport(List<fmObject> obj, DateTime first, DateTime second)
        {
            // Like getDeviceBreakReport but for a caller-supplied object list and without
            // threshold parameters.
            List<fmDisconnectInfoClass> ret = new List<fmDisconnectInfoClass>();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                onAction("Получение отчета по пропаданию сигнала оборудования");

                string logStr = string.Format("Получение отчета по пропаданию сигнала оборудования", new object[] { });
                addToLogAction(string.Format("Начало выполнения: {0}.", logStr));
                DateTime start = DateTime.Now;

                conn.Open();

                fmReportsClass rep = new fmReportsClass();

                for (int i = 0; i < obj.Count; i++)
                {
                    List<fmDisconnectInfoClass> info = rep.getDisconnectReport(obj[i], first, second, ref conn);
                    // The Count check assumes each per-object call returns a list and not null.
                    if(info.Count > 0) ret.AddRange(info);
                }

                DateTime stop = DateTime.Now;
                addToLogAction(string.Format("{0}. Time: {1}", logStr, stop - start));
            }
            catch (Exception exp)
            {
                fmServer.OnError(exp);
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return ret;
        }
        #endregion
        #endregion Public Methods
    }
}
