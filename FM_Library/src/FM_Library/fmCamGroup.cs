/*
 * Reads, inserts, updates and deletes camera group rows in fm_camsgroup over an open
 * MySqlConnection that the caller supplies, and can fill the group's cams list from fm_cams. The
 * string-returning methods give null on success and the exception text on failure, after passing
 * the exception to fmServer.OnError. The list loaders return an empty list on failure instead.
 * loadAllGroups makes one fmCamGroup per stored row through load, which calls loadCams when asked,
 * and then adds a synthetic group with uid -1. update and delete act on uid, so it must first be
 * filled by load or save.
 */
namespace FM_Library
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using MySql.Data.MySqlClient;

    [Serializable]
    public class fmCamGroup
    {
        /// <summary>
        /// Database key of the group: 0 until load or save sets it, and -1 for the synthetic group
        /// that has no stored row.
        /// </summary>
        public long uid = 0;
        public string name = "";
        public List<fmCam> cams = new List<fmCam>();
        /// <summary>
        /// Value of the usergroup column, which save and update write back unchanged.
        /// </summary>
        public long userGroup = 0;        

        public fmCamGroup()
        {            
        }
        /// <summary>
        /// Returns null on success, a message holding the requested uid when no row matches, or the
        /// exception text. When loadCms is false, the cams list keeps whatever it held before.
        /// </summary>
        public string load(long camGroupUid, ref MySqlConnection conn, bool loadCms)
        {
            string result = null;
            try
            {
                // A uid of -1 skips the query entirely, so userGroup keeps its current value for
                // the synthetic group.
                if (camGroupUid != -1)
                {
                    MySqlDataAdapter adapter = new MySqlDataAdapter(string.Format("select * from fm_camsgroup where uid={0}", camGroupUid), conn);
                    DataTable dt = new DataTable();
                    adapter.Fill(dt);
                    if (dt.Rows.Count == 0)
                        return "Группа камер не найдена (" + camGroupUid.ToString() + ")";
                    uid = camGroupUid;
                    name = dt.Rows[0]["name"].ToString();
                    userGroup = Convert.ToInt64(dt.Rows[0]["usergroup"]);
                }
                else
                {
                    uid = -1;
                    name = "Несгруппированные";
                }
                // With uid -1, loadCams queries groupid=-1, so the synthetic group gathers the
                // cameras whose groupid column is -1.
                if (loadCms)
                    cams = loadCams(uid, ref conn);
            }
            catch (Exception Exc)
            {
                result = Exc.Message;
                fmServer.OnError(Exc);
            }
            return result;
        }
        public string save(ref MySqlConnection conn)
        {
            string result = null;
            try
            {
                string commandText = string.Format("insert into fm_camsgroup(usergroup,name) values({0},@name)", userGroup);
                MySqlCommand command = new MySqlCommand(commandText, conn);
                command.Parameters.AddWithValue("@name", name);
                command.ExecuteNonQuery();
                // The same command and connection run the insert and then LAST_INSERT_ID, so the
                // value read is the key of the row just inserted; the still-bound @name parameter
                // is simply unused by this query.
                command.CommandText = "select LAST_INSERT_ID()";
                long camGroupUid = Convert.ToInt64(command.ExecuteScalar());                
                uid = camGroupUid;
            }
            catch (Exception Exc)
            {
                result = Exc.Message;
                fmServer.OnError(Exc);
            }
            return result;
        }
        public string update(ref MySqlConnection conn)
        {
            string result = null;
            try
            {
                // Only the row whose key equals uid changes; if none matches, nothing is written
                // and null is still returned.
                string commandText = string.Format("update fm_camsgroup set usergroup={0},name=@name where uid={1}", userGroup, uid);
                MySqlCommand command = new MySqlCommand(commandText, conn);
                command.Parameters.AddWithValue("@name", name);
                command.ExecuteNonQuery();
            }
            catch (Exception Exc)
            {
                result = Exc.Message;
                fmServer.OnError(Exc);
            }
            return result;
        }
        public string delete(ref MySqlConnection conn)
        {
            string result = null;
            try
            {
                // Only the group row is removed here; camera rows in fm_cams whose groupid points
                // at it are left unchanged by this method.
                string commandText = string.Format("delete from fm_camsgroup where uid={0}", uid);
                MySqlCommand command = new MySqlCommand(commandText, conn);
                command.ExecuteNonQuery();
            }
            catch (Exception Exc)
            {
                result = Exc.Message;
                fmServer.OnError(Exc);
            }
            return result;
        }

        /// <summary>
        /// Reads the camera uids for the group and loads each one through fmCam.load. A camera
        /// whose load returns a non-null status is skipped without notice. Any exception throws
        /// away the partly built list and returns an empty one.
        /// </summary>
        public List<fmCam> loadCams(long camGroupID, ref MySqlConnection conn)
        {
            List<fmCam> result = new List<fmCam>();

            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(string.Format("select uid from fm_cams where groupid={0}", camGroupID), conn);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    long uid = Convert.ToInt64(dt.Rows[i]["uid"]);
                    fmCam cam = new fmCam();
                    string camLoadStatus = cam.load(uid, ref conn);
                    if (camLoadStatus == null)                                            
                        result.Add(cam);
                }
            }
            catch (Exception Exc)
            {
                result = new List<fmCam>();
                fmServer.OnError(Exc);
            }
            return result;
        }

        /// <summary>
        /// Uses none of this instance's fields. Stored groups that fail to load are dropped. For
        /// example, stored rows 3 and 7 give groups 3 and 7 in the order the query returns them,
        /// followed by the synthetic -1 group.
        /// </summary>
        public List<fmCamGroup> loadAllGroups(ref MySqlConnection conn, bool loadCms)
        {
            List<fmCamGroup> result = new List<fmCamGroup>();

            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(string.Format("select uid from fm_camsgroup"), conn);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    long uid = Convert.ToInt64(dt.Rows[i]["uid"]);
                    fmCamGroup camGroup = new fmCamGroup();
                    string grLoadStatus = camGroup.load(uid, ref conn, loadCms);
                    if(grLoadStatus == null)
                        result.Add(camGroup);
                }
                // The synthetic group is built the same way as the stored ones but goes after
                // them, so it is always the last entry when present.
                fmCamGroup ng = new fmCamGroup();
                string ngLoadList = ng.load(-1, ref conn, loadCms);
                if (ngLoadList == null)
                    result.Add(ng);
            }
            catch (Exception Exc)
            {
                result = new List<fmCamGroup>();
                fmServer.OnError(Exc);
            }
            return result;
        }
    }
}
