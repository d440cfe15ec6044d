/*
 * Stores named groups of user objects as rows of the MySQL table fm_userobjectgroup, and collects
 * a group's members from fm_userobjects through their objgroupid column. save(ref conn) and load
 * use a connection the caller has already opened; save() wraps the first in a connection of its
 * own, and delete and update open their own connections. Each method catches exceptions, passes
 * them to fmServer.OnError and returns the message text, or null on success. A group whose Uid is
 * 0 or less stands for objects without a group: load gives it a fixed name and gathers the objects
 * whose objgroupid equals that Uid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable()]
    public class fmUserObjectGroupClass
    {
        /// <summary>
        /// Database key of the group, set by save from LAST_INSERT_ID and used as the row key by
        /// load, delete and update.
        /// </summary>
        public long Uid;
        public string Name;
        /// <summary>
        /// Written to and read from the user_id column.
        /// </summary>
        public long userGroupUid = 0;
        public bool visibleToAll = true;
        /// <summary>
        /// Filled only by load when it is asked to load objects; save and update do not write these
        /// objects.
        /// </summary>
        public List<UserObjectClass> userObjects = new List<UserObjectClass>();

        /// <summary>
        /// Opens a connection, hands it to save(ref conn) and closes it in finally, so the
        /// connection is released even when opening or inserting fails.
        /// </summary>
        public string save()
        {
            string error=null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                error=save(ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                error=e.Message;
            }
            finally
            {
                conn.Close();
            }

            return error;
        }

        /// <summary>
        /// The insert and the LAST_INSERT_ID query run on the same connection because MySQL keeps
        /// the last inserted id per connection. For example, visibleToAll true with userGroupUid 3
        /// stores user_id 3 and visible_to_all 1, and Uid then becomes the new row's key.
        /// </summary>
        public string save(ref MySqlConnection conn)
        {
            string error=null;
            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                int visibleToAllFlag = (visibleToAll) ? 1 : 0;
                if (Name != "")
                {
                    cmd.CommandText = String.Format("insert into fm_userobjectgroup(name,user_id,visible_to_all) values(@name,{0},{1})", userGroupUid,visibleToAllFlag);
                    cmd.Parameters.AddWithValue("@name", Name ?? "");
                }
                cmd.ExecuteNonQuery();
                cmd.CommandText = "select LAST_INSERT_ID()";
                Uid = Convert.ToInt64(cmd.ExecuteScalar());
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                error=e.Message;
            }
            return error;
        }

        public string load(Boolean loadUserObjects, ref MySqlConnection conn)
        {
            string error=null;
            try
            {
                if (Uid > 0)
                {
                    MySqlDataAdapter da = new MySqlDataAdapter(String.Format("select * from fm_userobjectgroup where uid={0}", Uid), conn);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    // Returns before the member query, so the object list is left as it was.
                    if (dt.Rows.Count == 0) return "Группа пользовательских объектов не найдена";
                    Name = dt.Rows[0]["name"].ToString();
                    visibleToAll = Convert.ToBoolean(dt.Rows[0]["visible_to_all"]);
                    userGroupUid = Convert.ToInt64(dt.Rows[0]["user_id"].ToString());
                }
                else
                    Name = "Несгруппированные объекты";
                if (loadUserObjects)
                {
                    // A new list is built on each call, so loading twice does not add the same
                    // objects twice.
                    userObjects = new List<UserObjectClass>();
                    MySqlDataAdapter da = new MySqlDataAdapter(String.Format("select uid from fm_userobjects where objgroupid={0}", Uid), conn);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    for (int k = 0; k < dt.Rows.Count; k++)
                    {
                        long UidObject = Convert.ToInt64(dt.Rows[k]["uid"]);
                        UserObjectClass uo = new UserObjectClass();
                        uo.Uid = UidObject;
                        // Only objects whose own load returns null are kept. If the rows give uids
                        // 5 and 7 and only 7 fails to load, the list holds one object.
                        if (uo.load(ref conn) == null)
                        {
                            userObjects.Add(uo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                error=e.Message;
            }
            finally
            {
            }
            return error;
        }

        /// <summary>
        /// Removes the group row, then sets objgroupid to 0 on its members, so a later load with
        /// Uid 0 lists them among the objects without a group.
        /// </summary>
        public string delete(Boolean deleteAll)
        {
            string error=null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandText = String.Format("delete from fm_userobjectgroup where uid={0}", Uid);
                conn.Open();
                cmd.ExecuteNonQuery();
                cmd.CommandText = String.Format("update fm_userobjects set objgroupid=0 where objgroupid={0}", Uid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                error=e.Message;
            }
            finally
            {
                conn.Close();
            }

            return error;
        }

        public string update()
        {
            string error=null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                conn.Open();
                int visibleToAllFlag = (visibleToAll) ? 1 : 0;
                cmd.CommandText = String.Format("update fm_userobjectgroup set name=@name,user_id={2},visible_to_all={3} where uid={1}",
                                                Name, Uid,userGroupUid,visibleToAll);
                cmd.Parameters.AddWithValue("@name", Name ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                error=e.Message;
            }
            finally
            {
                conn.Close();
            }
            return error;
        }

        /// <summary>
        /// Returns Name, so the group shows as its name wherever it is turned into text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

    }
}
