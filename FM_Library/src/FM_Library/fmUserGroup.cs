/*
 * Models one row of fm_usergroup, together with the object groups it may access, kept in
 * fm_usergroup_permiss, and its users, kept in fm_user. addUser and deleteUser(string) call the
 * user's own save or delete before changing the Users list, while deleteUser(long) changes only
 * the list. saveGroup inserts the group, takes the generated Uid and then writes the permission
 * rows; updateGroup rewrites the group row and replaces all of its permission rows; loadGroup
 * reads the row, then its object-group ids, then its users. Overloads without a connection open
 * and close their own, and the ref overloads rely on an already open connection from the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MySql.Data.MySqlClient;
using System.Data;

namespace FM_Library
    {
    [Serializable()]
    public class fmUserGroup
        {
        #region объявление переменных
        public long Uid;
        public string Name;
        public string companyName;
        public fmPermission Permissions;
        public List<fmUser> Users;
        /// <summary>
        /// Object-group ids that saveGroup and updateGroup write as fm_usergroup_permiss rows, one
        /// row per id, and that loadGroup appends to.
        /// </summary>
        public List<long> GroupsId;
        public int MaxUsersCount;
        public string Description;
        /// <summary>
        /// Stays -1 until loadGroup reads operatorzoneid, and is written unchanged by both save and
        /// update.
        /// </summary>
        public long operatorZoneId = -1;
        public Boolean isAdmin = false;
        #endregion

        #region конструктор/деструктор
        /// <summary>
        /// Both constructors create the lists and Permissions, so the lookup, add and load methods
        /// can use them without null checks.
        /// </summary>
        public fmUserGroup()
            {
            Users = new List<fmUser>();
            GroupsId = new List<long>();
            Permissions = new fmPermission();
            }
        public fmUserGroup(string GroupName, string GroupDescription)
            {
            Users = new List<fmUser>();
            GroupsId = new List<long>();
            Name = GroupName;
            Description = GroupDescription;
            Permissions = new fmPermission();
            }
        #endregion

        #region поиск в списке
        /// <summary>
        /// Linear search that returns the first user with this id, or null when none matches.
        /// </summary>
        public fmUser getUser(long UserId)
            {
            fmUser res = null;
            for (int i = 0; i < Users.Count; i++)
                {
                if (Users[i].Uid == UserId)
                    {
                    res = Users[i];
                    break;
                    }
                }
            return res;
            }
        /// <summary>
        /// Same search keyed on Login, with an ordinal, case-sensitive string comparison.
        /// </summary>
        public fmUser getUser(string UserLogin)
            {
            fmUser res = null;
            for (int i = 0; i < Users.Count; i++)
                {
                if (Users[i].Login == UserLogin)
                    {
                    res = Users[i];
                    break;
                    }
                }
            return res;
            }
        #endregion

        #region добавление
        /// <summary>
        /// The duplicate check runs only against the in-memory list, so it is only meaningful after
        /// loadAllUsers has filled that list. On a duplicate, nothing is written. If saveUser
        /// returns an error, that message is returned and the user is not added to the list.
        /// </summary>
        public string addUser(fmUser user)
            {
            string error = null;
            Boolean indb = false;
            for (int i = 0; i < Users.Count; i++)
                {
                if (Users[i].Login == user.Login)
                    {
                    indb = true;
                    break;
                    }
                }
            if (indb)
                {
                error = "Пользователем с таким именем уже создан";
                }
            else
                {
                string res = user.saveUser();
                if (res != null) return res;
                Users.Add(user);
                }
            return error;
            }
        #endregion

        #region удаление
        /// <summary>
        /// Deletes the first user with this login from the database and then from the list. If the
        /// database delete returns an error, the list is left unchanged. Returns null when the
        /// login is not found.
        /// </summary>
        public string deleteUser(string UserName)
            {
            string error = null;
            for (int i = 0; i < Users.Count; i++)
                {
                if (Users[i].Login == UserName)
                    {
                    error = Users[i].deleteUser();
                    if (error != null) return error;
                    Users.Remove(Users[i]);
                    break;
                    }
                }
            return error;
            }
        #endregion

        #region изменение
        /// <summary>
        /// Name is not in the SET clause, so renaming a group does not go through this method.
        /// Description and company go only through parameters, because the format string has no {0}
        /// or {3}. The permission rows are replaced by deleting them all and inserting one per
        /// GroupsId entry; for example, ids 5 and 7 give two rows.
        /// </summary>
        public string updateGroup()
            {
            string res = null;
            MySql.Data.MySqlClient.MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
                {
                conn.Open();
                int AdmVal = isAdmin ? 1 : 0;
                string q = "update fm_usergroup set description=@description, permission={1}, maxusercount={2}, company=@company,operatorzoneid={5},isadmin={6} where uid={4}";
                string com = String.Format(q, Description, Permissions.parsePermission(), MaxUsersCount, companyName, Uid, operatorZoneId, AdmVal);
                MySqlCommand comm = new MySqlCommand(com, conn);
                comm.Parameters.AddWithValue("@description", Description ?? "");
                comm.Parameters.AddWithValue("@company", companyName ?? "");
                comm.ExecuteNonQuery();

                comm.CommandText = String.Format("delete from fm_usergroup_permiss where usergroupid={0}", Uid);
                comm.ExecuteNonQuery();
                for (int i = 0; i < GroupsId.Count; i++)
                    {
                    comm.CommandText = String.Format("insert into fm_usergroup_permiss (objgroupid,usergroupid) values({0},{1})", GroupsId[i], Uid);
                    comm.ExecuteNonQuery();
                    }
                }
            catch (Exception ex)
                {
                res = ex.Message;
                fmServer.OnError(ex);
                }
            finally
            {
                conn.Close();
            }
            return res;
            }
        #endregion

        #region загрузка

        /// <summary>
        /// Removes the user from the in-memory list only and returns whether a match was found; the
        /// database is not touched.
        /// </summary>
        public Boolean deleteUser(long UserId)
            {
            Boolean res = false;
            for (int i = 0; i < Users.Count; i++)
                {
                if (Users[i].Uid == UserId)
                    {
                    Users.Remove(Users[i]);
                    res = true;
                    break;
                    }
                }
            return res;
            }

        /// <summary>
        /// Clears Users first, so after a failure the list may hold only the users read before the
        /// error. login and password are stored as byte arrays and decoded as UTF-8. A blocked
        /// value of 1 maps to true and any other value to false, and each user gets this group as
        /// its ParentGroup.
        /// </summary>
        public Boolean loadAllUsers(ref MySql.Data.MySqlClient.MySqlConnection conn)
            {
            Boolean res = false;
            Users.Clear();
            try
                {
                string q = string.Format("select * from fm_user where groupid={0}", Uid);
                MySqlDataAdapter ad = new MySqlDataAdapter(q, conn);
                DataTable dt = new DataTable();
                ad.Fill(dt);

                for (int i = 0; i < dt.Rows.Count; i++)
                    {
                    string login = System.Text.Encoding.UTF8.GetString((Byte[])(dt.Rows[i]["login"]));
                    string pass = System.Text.Encoding.UTF8.GetString((Byte[])(dt.Rows[i]["password"]));
                    fmUser User = new fmUser(login, pass, dt.Rows[i]["description"].ToString(), Uid);
                    int blocked = int.Parse(dt.Rows[i]["blocked"].ToString());
                    if (blocked == 1) User.Blocked = true; else User.Blocked = false;
                    User.Uid = long.Parse(dt.Rows[i]["uid"].ToString());
                    User.ParentGroup = this;
                    Users.Add(User);
                    }
                res = true;
                }
            catch (Exception ex)
                {
                fmServer.OnError(ex);
                res = false;
                }
            return res;
            }
        /// <summary>
        /// Opens its own connection, delegates to the ref overload, and closes the connection in
        /// finally.
        /// </summary>
        public Boolean loadAllUsers()
            {
            Boolean res = false;
            Users.Clear();
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
                {
                conn.Open();
                res = loadAllUsers(ref conn);
                }
            catch (Exception ex)
                {
                fmServer.OnError(ex);
                res = false;
                }
            finally
            {
                conn.Close();
            }
            return res;
            }

        public string saveGroup()
            {
            string res = null;
            MySql.Data.MySqlClient.MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
                {
                conn.Open();
                res = saveGroup(ref conn);
                }
            catch (Exception ex)
                {
                fmServer.OnError(ex);
                res = ex.Message;
                }
            finally
            {
                conn.Close();
            }
            return res;
            }

        /// <summary>
        /// Inserts a new group row, so calling it on a group that is already saved creates a second
        /// row. Name, description and company go only through parameters.
        /// </summary>
        public string saveGroup(ref MySql.Data.MySqlClient.MySqlConnection conn)
            {
            string r = null;
            try
                {
                int AdmVal = isAdmin ? 1 : 0;
                string q = "insert into fm_usergroup (name,description,permission,maxusercount,company,operatorzoneid,isadmin) values(@name,@description,{2},{3},@company,{5},{6})";
                string com = String.Format(q, Name, Description, Permissions.parsePermission(), MaxUsersCount, companyName, operatorZoneId, AdmVal);
                MySqlCommand comm = new MySqlCommand(com, conn);
                comm.Parameters.AddWithValue("@name", Name ?? "");
                comm.Parameters.AddWithValue("@description", Description ?? "");
                comm.Parameters.AddWithValue("@company", companyName ?? "");
                comm.ExecuteNonQuery();

                //выбираем последнее добавленное значение ID        
                comm.CommandText = "select LAST_INSERT_ID()";
                // LAST_INSERT_ID is scoped to the connection, so it has to run on this same
                // connection before the permission rows that reference the new Uid are written.
                long res = Convert.ToInt64(comm.ExecuteScalar());
                Uid = res;

                for (int i = 0; i < GroupsId.Count; i++)
                    {
                    comm.CommandText = String.Format("insert into fm_usergroup_permiss (objgroupid,usergroupid) values({0},{1})", GroupsId[i], Uid);
                    comm.ExecuteNonQuery();
                    }
                }
            catch (Exception ex)
                {
                fmServer.OnError(ex);
                r = ex.Message;
                }
            finally
            {
            }
            return r;
            }
        /// <summary>
        /// Deletes the group row, its permission rows and every user whose groupid matches, in that
        /// order. The in-memory Users and GroupsId lists are not changed.
        /// </summary>
        public string deleteFromBase()
            {
            string r = null;
            MySql.Data.MySqlClient.MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
                {

                string q = string.Format("delete from fm_usergroup where uid={0}", Uid);
                conn.Open();
                MySqlCommand comm = new MySqlCommand(q, conn);
                comm.ExecuteNonQuery();

                comm.CommandText = String.Format("delete from fm_usergroup_permiss where usergroupid={0}", Uid);
                comm.ExecuteNonQuery();

                comm.CommandText = String.Format("delete from fm_user where groupid={0}", Uid);
                comm.ExecuteNonQuery();
                }
            catch (Exception ex)
                {
                fmServer.OnError(ex);
                r = ex.Message;
                }
            finally
            {
                conn.Close();
            }
            return r;
            }
/// <summary>
/// Изменение пользователя
/// </summary>
        public string updateUser(fmUser user)
            {
            // Delegates entirely to the user's updateUser; this group's Users list is not touched.
            string res = null;
            res = user.updateUser();
            return res;
            }
        
        /// <summary>
        /// Selects by the current Uid and returns the not-found message, leaving the fields as they
        /// are, when no row matches.
        /// </summary>
        public string loadGroup(ref MySql.Data.MySqlClient.MySqlConnection conn)
            {
            string r = null;
            try
                {
                string q3 = string.Format("select * from fm_usergroup where uid={0}", Uid);
                MySqlDataAdapter ad = new MySqlDataAdapter(q3, conn);
                DataTable dt3 = new DataTable();
                ad.Fill(dt3);
                if (dt3.Rows.Count == 0) return "Группа не найдена";

                Name = dt3.Rows[0]["name"].ToString();
                Description = dt3.Rows[0]["description"].ToString();
                Uid = long.Parse(dt3.Rows[0]["uid"].ToString());
                MaxUsersCount = int.Parse(dt3.Rows[0]["maxusercount"].ToString());

                // The stored permission number is decoded into the Permissions object instead of
                // replacing it.
                Permissions.parsePermission(long.Parse(dt3.Rows[0]["permission"].ToString()));
                companyName = dt3.Rows[0]["company"].ToString();

                operatorZoneId = Convert.ToInt64(dt3.Rows[0]["operatorzoneid"]);
                isAdmin = Convert.ToBoolean(dt3.Rows[0]["isadmin"]);

                // The adapter and table are reused for the second query. The ids are appended to
                // GroupsId, which is not cleared here.
                ad.SelectCommand.CommandText = String.Format("select objgroupid from fm_usergroup_permiss where usergroupid={0}", Uid);
                dt3.Rows.Clear();
                ad.Fill(dt3);
                for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                    GroupsId.Add(long.Parse(dt3.Rows[i]["objgroupid"].ToString()));
                    }
                // The boolean result is ignored, because loadAllUsers logs its own errors. The
                // group load therefore reports success even if reading the users failed.
                loadAllUsers(ref conn);
                }
            catch (Exception ex)
                {
                fmServer.OnError(ex);
                r = ex.Message;
                }
            finally
            {
            }
            return r;
            }
        #endregion

        }
    }
