/*
 * Holds one row of fm_user and reads, inserts, updates or deletes it in MySQL. Each method opens
 * its own connection from fmServer.getConnectionString, runs parametrized SQL and closes the
 * connection in finally, including after early returns. Success is reported as null and failure as
 * a message string; exceptions also go to fmServer.OnError. Login and password are written as
 * UTF-8 bytes and decoded on load, while description is plain text. Uid is the key: load,
 * updateUser and deleteUser need it set beforehand, and saveUser fills it in.
 */
using System;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    /// <summary>
    /// Пользователь системы (таблица fm_user)
    /// </summary>
    [Serializable]
    public class fmUser
    {
        /// <summary>
        /// -1 marks a user not yet stored; saveUser replaces it with the generated id.
        /// </summary>
        public long Uid = -1;
        public string Login = "";
        public string Password = "";
        public string Description = "";
        /// <summary>
        /// -1 means no group; load also sets -1 when groupid is NULL.
        /// </summary>
        public long GroupId = -1;
        public bool Blocked = false;
        /// <summary>
        /// Группа пользователя с правами (заполняет загрузивший ее код)
        /// </summary>
        public fmUserGroup ParentGroup = null;

        public fmUser()
        {
        }

        public fmUser(string login, string password, string description, long groupId)
        {
            Login = login;
            Password = password;
            Description = description;
            GroupId = groupId;
        }

        /// <summary>
        /// Загружает пользователя по Uid; null - успешно, иначе текст ошибки
        /// </summary>
        public string load()
        {
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                MySqlDataAdapter da = new MySqlDataAdapter("select * from fm_user where uid=@uid", conn);
                da.SelectCommand.Parameters.AddWithValue("@uid", Uid);
                DataTable dt = new DataTable();
                da.Fill(dt);
                // This return still passes through finally, so the connection is closed; nothing
                // is sent to OnError.
                if (dt.Rows.Count == 0)
                    return "Пользователь не найден";
                DataRow r = dt.Rows[0];
                // login and password come back as byte arrays and are decoded as UTF-8, matching
                // how saveUser and updateUser encode them; NULL gives "".
                Login = r["login"] == DBNull.Value ? "" : Encoding.UTF8.GetString((byte[])r["login"]);
                Password = r["password"] == DBNull.Value ? "" : Encoding.UTF8.GetString((byte[])r["password"]);
                Description = r["description"].ToString();
                GroupId = r["groupid"] == DBNull.Value ? -1 : Convert.ToInt64(r["groupid"]);
                // Blocked is true only when fmSensor.toInt yields 1 (default 0), matching the 1/0
                // written on save.
                Blocked = fmSensor.toInt(r["blocked"], 0) == 1;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Записывает нового пользователя (Uid получает значение из базы); null - успешно
        /// </summary>
        public string saveUser()
        {
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                // The login is encoded as the same UTF-8 bytes that are inserted, so an existing
                // login returns the message below and no row is written.
                MySqlCommand cmd = new MySqlCommand("select count(uid) from fm_user where login=@login", conn);
                cmd.Parameters.AddWithValue("@login", Encoding.UTF8.GetBytes(Login ?? ""));
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                    return "Пользователем с таким именем уже создан";
                // The same command is reused, so @login stays bound from the check and only the
                // other parameters are added.
                cmd.CommandText = "insert into fm_user (login,password,description,groupid,blocked,create_time) values (@login,@password,@description,@groupid,@blocked,@create_time)";
                cmd.Parameters.AddWithValue("@password", Encoding.UTF8.GetBytes(Password ?? ""));
                cmd.Parameters.AddWithValue("@description", Description ?? "");
                cmd.Parameters.AddWithValue("@groupid", GroupId);
                cmd.Parameters.AddWithValue("@blocked", Blocked ? 1 : 0);
                // create_time comes from the local clock and is set only on insert; updateUser
                // leaves it unchanged.
                cmd.Parameters.AddWithValue("@create_time", DateTime.Now);
                cmd.ExecuteNonQuery();
                // Parameters are cleared before asking LAST_INSERT_ID, which gives the id
                // generated on this same connection, so it must run before the connection closes.
                cmd.Parameters.Clear();
                cmd.CommandText = "select LAST_INSERT_ID()";
                Uid = Convert.ToInt64(cmd.ExecuteScalar());
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Обновляет пользователя; null - успешно
        /// </summary>
        public string updateUser()
        {
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                // Every editable column is overwritten from the fields. The affected row count is
                // not checked, so an unknown Uid still returns null.
                MySqlCommand cmd = new MySqlCommand("update fm_user set login=@login,password=@password,description=@description,groupid=@groupid,blocked=@blocked where uid=@uid", conn);
                cmd.Parameters.AddWithValue("@login", Encoding.UTF8.GetBytes(Login ?? ""));
                cmd.Parameters.AddWithValue("@password", Encoding.UTF8.GetBytes(Password ?? ""));
                cmd.Parameters.AddWithValue("@description", Description ?? "");
                cmd.Parameters.AddWithValue("@groupid", GroupId);
                cmd.Parameters.AddWithValue("@blocked", Blocked ? 1 : 0);
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Удаляет пользователя; null - успешно
        /// </summary>
        public string deleteUser()
        {
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                // As in updateUser, a Uid matching no row still returns null.
                MySqlCommand cmd = new MySqlCommand("delete from fm_user where uid=@uid", conn);
                cmd.Parameters.AddWithValue("@uid", Uid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Lists and combo boxes holding users display the login.
        /// </summary>
        public override string ToString()
        {
            return Login;
        }
    }
}
