/*
 * Links objects to agro zones as (objid, zoneid) rows of fm_agroobjs. save inserts a pair only
 * when it is not already stored, and delete removes it. loadObjToAgroZones returns the stored
 * pairs whose object is in a group tree and whose zone is in a given list, and getObjZones lists
 * one object's zones. The writing methods return null on success or an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;

namespace FM_Library
{
    [Serializable]
    public class fmSetObjToAgroZoneClass
    {
        public long objId;
        public long zoneId;
        /// <summary>
        /// Returns a message when the pair already exists; the count query and the insert share one
        /// command.
        /// </summary>
        public string save(ref MySqlConnection conn)
        {
            string tmp = null;
            try
            {
                MySqlCommand c = new MySqlCommand(string.Format("select count(objid) from fm_agroobjs where objid={0} and zoneid={1}", objId, zoneId), conn);
                object o = c.ExecuteScalar();
                // COUNT always yields a value, so rows is 0 for a new pair and the insert runs.
                if (o != null)
                {
                    int rows = Convert.ToInt32(o);
                    if (rows > 0) return "Для данной зоны уже назначен данный объект";
                }
                string q = string.Format("insert into fm_agroobjs(objid,zoneid) values({0},{1})", objId, zoneId);
                c.CommandText = q;
                c.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                tmp = ex.Message;
                fmServer.OnError(ex);
            }
            return tmp;
        }

        /// <summary>
        /// Deletes every row of the pair; matching no rows is not an error.
        /// </summary>
        public string delete(ref MySqlConnection conn)
        {
            string tmp = null;
            try
            {
                string q = string.Format("delete from fm_agroobjs where objid={0} and zoneid={1}", objId, zoneId);
                MySqlCommand c = new MySqlCommand(q, conn);
                c.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                tmp = ex.Message;
                fmServer.OnError(ex);
            }

            return tmp;
        }

        /// <summary>
        /// Reads the whole table and filters in memory: with zones [5], a row (7, 5) is kept only
        /// if AllGroups finds object 7, while (7, 6) is dropped. On an exception, the pairs
        /// gathered so far are returned.
        /// </summary>
        public List<fmSetObjToAgroZoneClass> loadObjToAgroZones(ref MySqlConnection conn, fmObjectGroupsGroup AllGroups, List<long> zones)
        {
            List<fmSetObjToAgroZoneClass> allset = new List<fmSetObjToAgroZoneClass>();

            try
            {
                string q = string.Format("select * from fm_agroobjs");
                MySqlDataAdapter da = new MySqlDataAdapter(q, conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmSetObjToAgroZoneClass ret = new fmSetObjToAgroZoneClass();
                    ret.objId = Convert.ToInt64(dt.Rows[i]["objid"]);
                    fmObject ttt = AllGroups.getObject(ret.objId);
                    if (ttt == null) continue;
                    ret.zoneId = Convert.ToInt64(dt.Rows[i]["zoneid"]);
                    // The zone test runs after the object lookup, so getObject is called for every
                    // row in the table.
                    if (!zones.Contains(ret.zoneId)) continue;

                    allset.Add(ret);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);

            }

            return allset;
        }

        /// <summary>
        /// distinct lists a zone once even if the pair is stored twice; on an exception, the zones
        /// read so far are returned.
        /// </summary>
        public static List<long> getObjZones(ref MySqlConnection conn, long objUid)
        {
            List<long> tmp = new List<long>();

            try
            {
                string q = string.Format("select distinct zoneid from fm_agroobjs where objid={0}", objUid);
                MySqlDataAdapter da = new MySqlDataAdapter(q, conn);
                DataTable tbl = new DataTable();
                da.Fill(tbl);

                for (int i = 0; i < tbl.Rows.Count; i++) {
                    long z = Convert.ToInt64(tbl.Rows[i]["zoneid"]);
                    tmp.Add(z);
                }
            } catch (Exception ex) { fmServer.OnError(ex); }

            return tmp;
        }
    }
}
