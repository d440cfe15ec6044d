/*
 * Writes and reads a user-action audit log kept in table fm_useraction. fmUserActionLogClass
 * inserts one record per addToLog call, using the current time and the user id given to its
 * constructor. fmUserActionReportClass selects records between SinceTime and ToTime, optionally
 * narrowed by object-type, action-type and user-id lists. It turns each record into a row of a
 * five-column DataTable, resolving the user login, object name and action text through group
 * caches and per-object loads. The report opens and closes its own connection; the logger uses the
 * caller's connection and, if that connection fails a probe query, replaces it through the ref
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace FM_Library
    {
    [Serializable()]
    public class fmUserActionReportClass
        {
        #region объявление переменных
        /// <summary>
        /// SinceTime and ToTime bound eventtime inclusively through SQL between. Each of the three
        /// lists below adds an IN clause only when it is non-empty, so an empty list means that
        /// column is not filtered.
        /// </summary>
        public DateTime SinceTime = new DateTime();
        public DateTime ToTime = new DateTime();
        public List<long> UserUids = new List<long>();
        public List<fmUserActionObjectTypeEnum> ObjectTypes = new List<fmUserActionObjectTypeEnum>();
        public List<fmUserActionTypeEnum> ActionTypes = new List<fmUserActionTypeEnum>();
        #endregion

        #region конструктор/деструктор
        public fmUserActionReportClass()
            {

            }
        #endregion

        /// <summary>
        /// Always returns a table with the five report columns, even when no record matches or the
        /// query fails. When an exception occurs, the rows added before it are kept.
        /// </summary>
        public DataTable getData()
            {
            #region построение запроса
            string q = String.Format("select * from fm_useraction where eventtime between '{0}' and '{1}'", SinceTime.ToString(fmServer.DateTimeFormat), ToTime.ToString(fmServer.DateTimeFormat));
            //выбор объектов
            string cOT = null;
            int i;
            // Builds a parenthesised list of the enum integer values. For example, two types with
            // values 1 and 3 append " and objtype in (1,3)". When Count is above zero the loop
            // always sets cOT, so the null check below always passes.
            if (ObjectTypes.Count > 0)
                {
                for (i = 0; i < ObjectTypes.Count; i++)
                    {
                    if (i == 0) cOT = string.Format("({0}", (int)ObjectTypes[i]);
                    else
                        {
                        cOT += String.Format(",{0}", (int)ObjectTypes[i]);
                        }
                    }
                if (cOT != null)
                {
                    cOT += ")";
                    q += " and objtype in " + cOT;
                }
                }
            //выбор действий
            string cAT = null;
            // Same construction as for object types, applied to the actiontype column.
            if (ActionTypes.Count > 0)
                {
                for (i = 0; i < ActionTypes.Count; i++)
                    {
                    if (i == 0) cAT = string.Format("({0}", (int)ActionTypes[i]);
                    else
                        {
                        cAT += String.Format(",{0}", (int)ActionTypes[i]);
                        }
                    }
                if (cAT != null)
                {
                    cAT += ")";
                    q += " and actiontype in " + cAT;
                }
                }
            //Выбор пользователей
            string cUm = null;
            // Same construction, applied to the userid column with the raw ids.
            if (UserUids.Count > 0)
                {
                for (i = 0; i < UserUids.Count; i++)
                    {
                    if (i == 0) cUm = string.Format("({0}", UserUids[i]);
                    else
                        {
                        cUm += String.Format(",{0}", UserUids[i]);
                        }
                    }
                if (cUm != null)
                {
                    cUm += ")";
                    q += " and userid in " + cUm;
                }
                }
            #endregion
            DataTable res = new DataTable();
            setColumns(ref res);
            // The connection is created here and closed in the finally block, which also runs on
            // the early return for an empty result.
            MySql.Data.MySqlClient.MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
                {
                conn.Open();
                MySqlDataAdapter ad = new MySqlDataAdapter(q, conn);
                DataTable dt = new DataTable();
                ad.Fill(dt);
                if (dt.Rows.Count == 0) return res;
                // User and object groups are loaded once before the loop, so looking up each row's
                // user or object group needs no query of its own.
                fmUserGroupsGroup ugrp = new fmUserGroupsGroup();
                ugrp.loadAllGroups();
                fmObjectGroupsGroup ogrp = new fmObjectGroupsGroup();
                ogrp.loadAllGroups(ref conn, false);
                for (i = 0; i < dt.Rows.Count; i++)
                    {
                    DataRow dr = res.NewRow();
                    dr["TimeColumn"] = dt.Rows[i]["eventtime"];
                    // ищем и указываем пользователя
                    try
                        {
                        // The cast needs userid to arrive as a boxed long. Any cast or lookup
                        // failure is caught below, and UserColumn is then left unset.
                        long uid = (long)dt.Rows[i]["userid"];
                        fmUser u = ugrp.getUser(uid);
                        if (u != null)
                            dr["UserColumn"] = u.Login;
                        }
                    catch { }
                    // ищем объект
                    fmUserActionObjectTypeEnum pot = (fmUserActionObjectTypeEnum)int.Parse(dt.Rows[i]["objtype"].ToString());
                    // Only the five listed object types are resolved; any other type leaves
                    // ObjectColumn unset. An exception in one branch also leaves it unset, but the
                    // row is still added.
                    try
                        {
                        if (pot == fmUserActionObjectTypeEnum.OT_Terminal)
                            {
                            long uid = (long)dt.Rows[i]["objectid"];
                            fmObject o = new fmObject();
                            o.Uid = uid;
                            o.loadObject(ref conn);
                            if (o != null)
                                dr["ObjectColumn"] = o.Name;
                            else
                                {
                                dr["ObjectColumn"] = "Не найден. Uid=" + uid;
                                }
                            }
                        // Object groups are resolved from the cache loaded before the loop instead
                        // of being queried per row.
                        if (pot == fmUserActionObjectTypeEnum.OT_TerminalGroup)
                            {
                            long uid = (long)dt.Rows[i]["objectid"];
                            fmObjectGroup o = ogrp.getGroup(uid);
                            if (o != null)
                                dr["ObjectColumn"] = o.Name;
                            else
                                {
                                dr["ObjectColumn"] = "Не найден. Uid=" + uid;
                                }
                            }
                        if (pot == fmUserActionObjectTypeEnum.OT_AlarmFeature)
                            {
                            long uid = (long)dt.Rows[i]["objectid"];
                            fmAlarmFeature o = new fmAlarmFeature();
                            o.Uid = uid;
                            // loadFeature signals success by returning null, so null means the
                            // name was loaded. Any other result writes the not-found text with the
                            // uid.
                            if (o.loadFeature(ref conn) == null)
                                {
                                dr["ObjectColumn"] = o.Name;
                                }
                            else
                                {
                                dr["ObjectColumn"] = "Не найден. Uid=" + uid;
                                }
                            }
                       if (pot == fmUserActionObjectTypeEnum.OT_CheckPoint)
                           {
                           long uid = (long)dt.Rows[i]["objectid"];
                           fmCheckPointFeature o = new fmCheckPointFeature();
                           o.Uid = uid;
                           if (o.loadFeature(ref conn) == null)
                               {
                               dr["ObjectColumn"] = o.Name;
                               }
                           else
                               {
                               dr["ObjectColumn"] = "Не найден. Uid=" + uid;
                               }
                           }
                        if (pot == fmUserActionObjectTypeEnum.OT_UserObject)
                            {
                            long uid = (long)dt.Rows[i]["objectid"];
                            UserObjectClass o = new UserObjectClass();
                            o.Uid = uid;
                            // Same convention as the feature branches: a null return from load
                            // means the object was found.
                            if (o.load(ref conn) == null)
                                {
                                dr["ObjectColumn"] = o.Name;
                                }
                            else
                                {
                                dr["ObjectColumn"] = "Не найден. Uid=" + uid;
                                }
                            }
                        }
                    catch { }
                    // ищем информацию о действии 
                    fmUserActionTypeEnum pat = (fmUserActionTypeEnum)int.Parse(dt.Rows[i]["actiontype"].ToString());
                    try
                        {
                        // Action types not covered by actionTypeToStr produce an empty string
                        // here.
                        dr["ActionColumn"] = actionTypeToStr(pat);
                        }
                    catch { }
                    // The description is copied straight from the log row.
                    dr["DescrColumn"] = dt.Rows[i]["description"];
                    res.Rows.Add(dr);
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
            return res;
            }
        #region Установка колонок
        /// <summary>
        /// Defines the column names that getData fills and the captions used as display headers.
        /// The caller must pass an empty table, because adding a column name that already exists
        /// would throw.
        /// </summary>
        private void setColumns(ref DataTable dt)
            {
            DataColumn c1 = new DataColumn("TimeColumn", typeof(DateTime));
            c1.Caption = "Время действия";
            dt.Columns.Add(c1);
            c1 = new DataColumn("UserColumn", typeof(String));
            c1.Caption = "Пользователь";
            dt.Columns.Add(c1);
            c1 = new DataColumn("ActionColumn", typeof(String));
            c1.Caption = "Действие";
            dt.Columns.Add(c1);
            c1 = new DataColumn("ObjectColumn", typeof(String));
            c1.Caption = "Объект";
            dt.Columns.Add(c1);
            c1 = new DataColumn("DescrColumn", typeof(String));
            c1.Caption = "Описание";
            dt.Columns.Add(c1);
            }
        #endregion

        #region Вспомогательные функции
        /// <summary>
        /// Maps each known action type to its display text. Any value not listed in the switch
        /// gives an empty string.
        /// </summary>
        private string actionTypeToStr(fmUserActionTypeEnum act_type)
            {
            string res = "";
            switch (act_type)
                {
                case fmUserActionTypeEnum.AU_Connect:
                    res = "Подключение пользователя";
                    break;
                case fmUserActionTypeEnum.UA_Command:
                    res = "Посылка команды";
                    break;
                case fmUserActionTypeEnum.UA_Create:
                    res = "Создание";
                    break;
                case fmUserActionTypeEnum.UA_Delete:
                    res = "Удаление";
                    break;
                case fmUserActionTypeEnum.UA_Disconnect:
                    res = "Отключение пользователя";
                    break;
                case fmUserActionTypeEnum.UA_Edit:
                    res = "Редактирование";
                    break;
                }
            return res;
            }
        #endregion
        }

    [Serializable()]
    public class fmUserActionLogClass
        {
        #region объявление переменных
        public DateTime Time;
        public long UserId;
        public fmUserActionObjectTypeEnum ObjectType;
        public fmUserActionTypeEnum ActionType;
        public long ObjectId;
        public string Description;
        #endregion

        #region конструктор/деструктор
        /// <summary>
        /// The user id stored here is written into every record this instance logs.
        /// </summary>
        public fmUserActionLogClass(long uid)
            {
            UserId = uid;
            }
        #endregion

        public string addToLog(long ObjId, fmUserActionObjectTypeEnum ObjType, fmUserActionTypeEnum ActType, string Descr, ref MySql.Data.MySqlClient.MySqlConnection conn)
            {
            string res = null;
            try
                {
                string q = "insert into fm_useraction (eventtime, userid, objtype, actiontype, objectid, description) values ('{0}',{1},{2},{3},{4},@descr)";
                string com = string.Format(q, DateTime.Now.ToString(fmServer.DateTimeFormat), UserId, (int)ObjType, (int)ActType, ObjId, Descr);
                try
                    {
                    //подключение не потеряно
                    using (MySqlCommand des = new MySqlCommand("select version()", conn))
                        {
                        // A throwaway query checks that the connection still works. If it throws,
                        // the catch opens a new connection and assigns it to the ref parameter, so
                        // the caller's variable then refers to the new connection.
                        des.ExecuteNonQuery();
                        }
                    }
                catch
                    {
                    //подключение потеряно
                    conn = null;
                    conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                    }
                // The insert runs on either the original or the replacement connection, and the
                // parameter substitutes null descriptions with an empty string.
                using (MySqlCommand des = new MySqlCommand(com, conn))
                    {
                    des.Parameters.AddWithValue("@descr", Descr ?? "");
                    des.ExecuteNonQuery();
                    }
                }
            catch (Exception) { }
            finally
            {
            }
            return res;
            }
        }

    }
