/*
 * Holds a named group of fmObject instances in memory and mirrors it to MySQL. Lookups, removal
 * and replacement scan fmObjects linearly and act on the first match. loadAllObjects reads the uid
 * and classtype of each fm_object row whose groupid equals Uid, sorted by name, and passes each to
 * loadObject, which asks fmObject to build the instance. saveGroup, updateGroup and deleteGroup
 * write the fm_objectgroup row and its fm_usergroup_permiss link. The string-returning methods
 * give null on success, or the exception message after reporting it through fmServer.OnError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FM_Library;
using MySql.Data.MySqlClient;


namespace FM_Library
{
    [Serializable]
    public class fmObjectGroup
    {
        public long Uid;
        public string Name;
        public string Description;
        /// <summary>
        /// Both constructors create this list empty; the getObject overloads also accept a null
        /// list.
        /// </summary>
        public List<fmObject> fmObjects;

        /// <summary>
        /// Returns the first object whose Uid equals ObjId, or null when none matches or the list
        /// is null.
        /// </summary>
        public virtual fmObject getObject(long ObjId)
        {
            fmObject obj = null;

            if (fmObjects == null)
                return obj;

            for (int i = 0; i < fmObjects.Count; i++)
            {
                if (fmObjects[i].Uid == ObjId)
                {
                    obj = fmObjects[i];
                    break;
                }
            }

            return obj;
        }

        /// <summary>
        /// Compares StateNumber with ordinal string equality, so case and spacing must match
        /// exactly; returns null when nothing matches.
        /// </summary>
        public virtual fmObject getObjectByGosNUm(string gosNum)
        {
            fmObject obj = null;

            for (int i = 0; i < fmObjects.Count; i++)
            {
                if (fmObjects[i].StateNumber == gosNum)
                {
                    obj = fmObjects[i];
                    break;
                }
            }

            return obj;
        }

        public virtual fmObject getObject(string ObjIMEI)
        {
            fmObject obj = null;

            if (fmObjects == null)
                return obj;

            for (int i = 0; i < fmObjects.Count; i++)
            {
                if (fmObjects[i].IMEI == ObjIMEI)
                {
                    obj = fmObjects[i];
                    break;
                }
            }

            return obj;
        }

        /// <summary>
        /// Removes the first object with a matching IMEI and reports whether one was found.
        /// </summary>
        public virtual bool removeObject(string ObjIMEI)
        {
            bool result = false;

            for (int i = 0; i < fmObjects.Count; i++)
            {
                if (fmObjects[i].IMEI == ObjIMEI)
                {
                    fmObjects.Remove(fmObjects[i]);
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the object first and removes it afterwards. Any exception is swallowed, and the
        /// flag as set so far is returned.
        /// </summary>
        public virtual bool removeObject(long ObjId)
        {
            bool result = false;
            fmObject removeObj = null;

            try
            {
                for (int i = 0; i < fmObjects.Count; i++)
                {
                    if (fmObjects[i].Uid == ObjId)
                    {
                        removeObj = fmObjects[i];
                        result = true;
                        break;
                    }
                }

                if (removeObj != null)
                    fmObjects.Remove(removeObj);
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Replaces the entry with the same Uid in place. When no entry matches it returns false
        /// and adds nothing.
        /// </summary>
        public virtual bool updateObject(fmObject Obj)
        {
            bool result = false;

            for (int i = 0; i < fmObjects.Count; i++)
            {
                if (fmObjects[i].Uid == Obj.Uid)
                {
                    fmObjects[i] = Obj;
                    result = true;
                    break;
                }
            }

            return result;
        }

        public fmObjectGroup()
        {
            fmObjects = new List<fmObject>();
        }

        public fmObjectGroup(string GroupName, string GroupDescription)
        {
            fmObjects = new List<fmObject>();
            Name = GroupName;
            Description = GroupDescription;
        }

        public string loadAllObjects()
        {
            // Clearing here makes this a full reload; the connection overload below appends to the
            // list without clearing it.
            fmObjects.Clear();
            String result = null;
            try
            {
                MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                result = loadAllObjects(ref conn);
                conn.Close();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }

            return result;
        }

        public string loadAllObjects(ref MySqlConnection conn)
        {
            string result = null;
            try
            {
                // Uid must already hold the group's id, set by saveGroup or by the caller, before
                // loading.
                String sql = String.Format("select uid,classtype from fm_object where groupid={0} order by name asc", Uid);
                MySqlDataAdapter da = new MySqlDataAdapter(sql, conn);
                DataTable dt = new DataTable();
                da.Fill(dt);

                for (int i = 0; i < dt.Rows.Count; i++ )
                {
                    // classtype is stored as the integer value of fmObjectClassEnum and is passed,
                    // with the uid, to fmObject.loadObject.
                    fmObjectClassEnum ct = (fmObjectClassEnum)int.Parse(dt.Rows[i]["classtype"].ToString());
                    long ObjId = long.Parse(dt.Rows[i]["uid"].ToString());
                    // loadObject reports its own errors, so one failing row does not stop the
                    // loop.
                    loadObject(ObjId, ct, ref conn);
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                result = e.Message;
            }

            return result;
        }

        public void loadObject(long ObjectId, fmObjectClassEnum classType, ref MySqlConnection conn)
        {
            try {
                fmObject ret = new fmObject();
                // A null result means no object was built, and nothing is added.
                ret = ret.loadObject(ObjectId, classType, ref conn);

                if (ret != null)
                    fmObjects.Add(ret);
            }catch(Exception e){
                fmServer.OnError(e);
            }
        }
        /// <summary>
        /// conn must already be open; this method neither opens nor closes it. Uid is assigned only
        /// after both inserts succeed. Example: new group id 15 with UserGroupId 3 gives the
        /// permission row (15, 3).
        /// </summary>
        public string saveGroup(long UserGroupId, ref MySqlConnection conn)
        {
            string result = null;
            try{try{

                string sql = "insert into fm_objectgroup (name, description) values (@name,@description)";

                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@name", Name ?? "");
                cmd.Parameters.AddWithValue("@description", Description ?? "");
                cmd.ExecuteNonQuery();

                // Runs on the same connection as the insert, because MySQL keeps LAST_INSERT_ID
                // per connection.
                cmd.CommandText = "select LAST_INSERT_ID()";
                long val = Convert.ToInt64(cmd.ExecuteScalar());

                long groupID = val;

                cmd.CommandText = String.Format("insert into fm_usergroup_permiss (objgroupid,usergroupid) values({0},{1})",
                    groupID,UserGroupId);

                cmd.ExecuteNonQuery();

                Uid = groupID;

            }catch(Exception e){
                fmServer.OnError(e);
                result = e.Message;
            }
            }finally{

            }

            return result;
        }

        /// <summary>
        /// Writes Name and Description to the fm_objectgroup row with this group's Uid, using its
        /// own connection.
        /// </summary>
        public string updateGroup()
        {
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                string sql = String.Format("update fm_objectgroup set name=@name, description=@description where uid={0}",
                    Uid);

                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@name", Name ?? "");
                cmd.Parameters.AddWithValue("@description", Description ?? "");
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
        /// Deletes each member through fmObject.deleteObject first, then the group row and its
        /// permission rows. The members remain in fmObjects afterwards.
        /// </summary>
        public string deleteGroup()
        {
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();

                // If deleting one member throws, the remaining members and both group deletes are
                // skipped, and the message is returned.
                for (int i = 0; i < fmObjects.Count; i++)
                {
                    fmObjects[i].deleteObject();
                }

                string sql = string.Format("delete from fm_objectgroup where uid={0}", Uid);

                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format("delete from fm_usergroup_permiss where objgroupid={0}",Uid);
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
    }
}
