/*
 * Holds the user groups in memory and guards their creation: group names and user logins are
 * checked for duplicates across the whole list before anything is added. Adding, updating and
 * deleting a group hand the database work to the fmUserGroup object and change the list only after
 * that call returns null, the success value used throughout. loadAllGroups rebuilds the list from
 * fm_usergroup and lets each group load its own data on the same connection, and
 * getAllOperatorZones reads the alarm features meant for operators.
 */
using System;
using System.Collections.Generic;
using System.Data;

using MySql.Data.MySqlClient;
using FM_Library;

namespace FM_Library
{
    /// <summary>
    /// Содержит список групп пользователей и методы работы с ними и юзерами
    /// </summary>
        [Serializable()]
        public class fmUserGroupsGroup
        {
            /// <summary>
            /// Filled by loadAllGroups and addGroup; the lookups below scan it in order.
            /// </summary>
            public List<fmUserGroup> Groups;
            /*конструктор*/
            public fmUserGroupsGroup()
            {
                Groups = new List<fmUserGroup>();
            }
            /// <summary>
            /// Проверка при создании группы
            /// </summary>
            /// <param name="GroupName">Имя группы</param>
            /// <returns></returns>
            public String checkGroup(String GroupName)
            {
                String errorMsg = null;
                // The comparison is exact and case-sensitive; a null result means the name is
                // free.
                for (int i = 0; i < Groups.Count; i++)
                {
                    if (Groups[i].Name == GroupName)
                    {
                        errorMsg = "Группа с таким именем уже создана";
                        return errorMsg;
                    }
                }
                return errorMsg;
            }
            /// <summary>
            /// Проверка при создании пользователя
            /// </summary>
            /// <param name="user">Пользователь</param>
            /// <returns></returns>
            public String checkUser(fmUser user)
            {
                String errorMsg = null;
                // Logins must be unique across all groups, not only within the target group.
                for (int i = 0; i < Groups.Count; i++)
                {
                    for (int j = 0; j < Groups[i].Users.Count; j++)
                    {
                        if (Groups[i].Users[j].Login == user.Login)
                        {
                            errorMsg = "Объект с таким именем уже создан";
                            return errorMsg;
                        }
                    }
                }

                return errorMsg;
            }
            /// <summary>
            /// Получение пользовательской группы
            /// </summary>
            /// <param name="Id">Uid пользовательской группы</param>
            /// <returns></returns>
            public fmUserGroup getGroup(long Id)
            {
                // Returns the first group with this uid, or null when there is none.
                fmUserGroup Group = null;
                for (int i = 0; i < Groups.Count; i++)
                {
                    if (Groups[i].Uid == Id)
                    {
                        Group = Groups[i];
                        break;
                    }
                }
                return Group;
            }

            /// <summary>
            /// Получение группы по имени
            /// </summary>
            /// <param name="Name">Имя</param>
            /// <returns></returns>
            public fmUserGroup getGroup(String Name)
            {
                fmUserGroup Group = null;

                for (int i = 0; i < Groups.Count; i++)
                {
                    if (Groups[i].Name == Name)
                    {
                        Group = Groups[i];
                        break;
                    }
                }
                return Group;
            }

            /// <summary>
            /// Добавление пользователя
            /// </summary>
            /// <param name="GroupId">Uid пользовательской группы</param>
            /// <param name="User">Пользователь</param>
            /// <returns></returns>
            public String addUser(long GroupId, fmUser User)
            {
                String errorMsg = null;
                // The login check runs before the group lookup; if no group has GroupId the user
                // is not added, yet null is still returned, so a null result does not prove the
                // user was stored.
                errorMsg = this.checkUser(User);
                if (errorMsg != null) return errorMsg;
                fmUserGroup Group = this.getGroup(GroupId);

                if (Group != null)
                {
                    Group.Users.Add(User);

                }
                return errorMsg;


            }
            /// <summary>
            /// Добавление пользовательской группы
            /// </summary>
            /// <param name="Group">Пользовательская группа</param>
            /// <returns></returns>
            public String addGroup(fmUserGroup Group)
            {
                String errorMsg = null;
                // Order matters: name check, then database save, then the list, so the list never
                // receives a group whose save failed.
                errorMsg = this.checkGroup(Group.Name);
                if (errorMsg != null) return errorMsg;

                errorMsg = Group.saveGroup(); //Сохранение в базу
                if (errorMsg != null) return errorMsg;

                Groups.Add(Group);
                
                return errorMsg;
            }
            /// <summary>
            /// Обновление списка
            /// </summary>
            /// <param name="Group">Список групп</param>
            /// <returns></returns>
            public String updateGroup(fmUserGroup Group)
            {
                String errorMsg = null;


                // Only the database row changes here; the Groups list is left as it is, so it
                // shows the update only if it holds this same object.
                errorMsg = Group.updateGroup();//Обновление в базе
                if (errorMsg != null) return errorMsg;

                return errorMsg;
            }

            /// <summary>
            /// Загрузка всех пользовательских групп
            /// </summary>
            /// <returns></returns>
            public bool loadAllGroups()
            {
                bool res = false;
                // Cleared here and again in the overload, so a failed open also leaves the list
                // empty.
                Groups.Clear();
                MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
                try
                {
                    conn.Open();
                    res = this.loadAllGroups(ref conn);
                }
                catch (Exception e)
                {
                    fmServer.OnError(e);
                }
                finally
                {
                    // The connection opened here is closed whether loading succeeded or not.
                    conn.Close();
                }
                return res;
              
            }
            public bool loadAllGroups(ref MySqlConnection conn)
            {
                bool res = false;
                // On any error the list keeps the groups added before it and false is returned.
                Groups.Clear();
                try
                {
                    
                    MySqlCommand command = new MySqlCommand("", conn);
                    String SQLQuery = String.Format("select * from fm_usergroup order by name");

                    MySqlDataAdapter m_DataAdapter = new MySqlDataAdapter(SQLQuery, conn);
                    DataTable data = new DataTable();
                    m_DataAdapter.Fill(data);
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        fmUserGroup tempGroup = new fmUserGroup(data.Rows[i]["name"].ToString(), data.Rows[i]["description"].ToString());
                        tempGroup.Uid = long.Parse(data.Rows[i]["uid"].ToString());
                        tempGroup.MaxUsersCount = int.Parse(data.Rows[i]["maxusercount"].ToString());
                        // Permissions arrive as one integer column and are decoded by
                        // parsePermission.
                        tempGroup.Permissions.parsePermission(long.Parse(data.Rows[i]["permission"].ToString()));
                        // Each group loads its remaining data on the same open connection, one
                        // call per group row.
                        tempGroup.loadGroup(ref conn);
                        this.Groups.Add(tempGroup);
                    }
                    res = true;
                    
                            
                }
                catch (Exception er)
                {
                    fmServer.OnError(er);
                }

                return res;
            
            
            }
            /// <summary>
            /// Удаление группы
            /// </summary>
            /// <param name="groupId">Uid группы</param>
            /// <returns></returns>
            public String deleteGroup(long groupId)
            {
                String errorMsg = null;

                try
                {
                    // An unknown groupId leaves Group null; the resulting exception is reported
                    // through OnError and null is returned.
                    fmUserGroup Group = this.getGroup(groupId);
                    errorMsg = Group.deleteFromBase();
                    // The group leaves the list only after deleteFromBase returns null.
                    if (errorMsg == null) Groups.Remove(Group);

                  

                }
                catch (Exception er)
                {
                    fmServer.OnError(er);
                }
                return errorMsg;
            }
            /// <summary>
            /// Получение пользователя
            /// </summary>
            /// <param name="Id">Uid пользователя</param>
            /// <returns></returns>
            public fmUser getUser(long Id)
            {
                fmUser user = null;
                for (int i = 0; i < Groups.Count; i++)
                {
                    for (int j = 0; j < Groups[i].Users.Count; j++)
                    {
                        if (Groups[i].Users[j].Uid == Id)
                        {
                            user = Groups[i].Users[j];
                            // break ends only the inner loop, so the scan goes on through later
                            // groups and the last group holding a user with this uid wins.
                            break;
                        }
                    }
                   
                }
                return user;
            }

            /// <summary>
            /// получить зоны тревоги для операторов
            /// </summary>
            /// <returns></returns>
            public List<fmAlarmFeature> getAllOperatorZones()
            {
                List<fmAlarmFeature> zones = new List<fmAlarmFeature>();
                MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
                try
                {
                    conn.Open();
                    // Only features with feat_type 1 that are marked for operators are read.
                    string query = string.Format("select uid from fm_alarmfeature where feat_type={0} and for_operator=1", 1);
                    MySqlDataAdapter adapter=new MySqlDataAdapter(query,conn);
                    System.Data.DataTable tab = new DataTable();
                    adapter.Fill(tab);
                    
                    //дефолтная зона - пустое значение
                    fmAlarmFeature feat = new fmAlarmFeature();
                    // The entry with uid -1 named "Do not use" is the choice for no zone and comes
                    // first in the list whenever the query succeeds.
                    feat.Uid = -1;
                    feat.Name = "Не использовать";
                    zones.Add(feat);
                    
                    for (int i = 0; i < tab.Rows.Count; i++)
                    {
                        feat = new fmAlarmFeature();
                        feat.Uid = long.Parse(tab.Rows[i]["uid"].ToString());
                        // A feature is kept only when loadFeature returns null; features that fail
                        // to load are skipped without a report.
                        if (feat.loadFeature(ref conn) == null)
                        {
                            zones.Add(feat);
                        }
                    }
                }
                catch (Exception e)
                {
                    fmServer.OnError(e);
                }
                finally
                {
                    conn.Close();
                }
                return zones;
            }
        }
}
