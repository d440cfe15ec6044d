/*
 * Assigns a mechanism ("tile") to an object from a given date, stored as fm_objtails rows keyed by
 * objid and regtime. save refuses a second row for the same object and time, and delete removes
 * that row. loadRegTiles reads rows in a date range, keeping only objects found in the given group
 * tree. getTile picks the latest assignment on or before a day and loads the linked
 * fmAgroTailClass, and checkTile repeats save's duplicate test in memory against an already loaded
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;

namespace FM_Library
{
    [Serializable]
    public class fmRegAgroTile
    {
        public long objId;
        public long tileId;
        /// <summary>
        /// save and delete both use this value, formatted with fmServer.DateTimeFormat, as the key,
        /// so the time-of-day part must match exactly.
        /// </summary>
        public DateTime date=DateTime.MinValue;
        /// <summary>
        /// Returns null on success, a duplicate message when a row with this objId and exact
        /// regtime exists, or the exception message.
        /// </summary>
        public string save(ref MySqlConnection conn)
        {
            string tmp = null;
            try
            {
                MySqlCommand c = new MySqlCommand(string.Format("select count(objid) from fm_objtails where objid={0} and regtime='{1}'", objId, date.ToString(fmServer.DateTimeFormat)), conn);
                object o = c.ExecuteScalar();
                // COUNT returns a row even with no match, so o is 0 then and the insert goes
                // ahead.
                if (o != null)
                {
                    int rows = Convert.ToInt32(o);
                    if (rows > 0) return "Для данного объекта на указанную дату уже назначен механизм";
                }
                string q = string.Format("insert into fm_objtails(objid,tileid,regtime) values({0},{1},'{2}')", objId, tileId, date.ToString(fmServer.DateTimeFormat));
                // The count command is reused for the insert on the same connection.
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
        /// Removes every row for this object at this exact time; matching no rows is not an error.
        /// </summary>
        public string delete(ref MySqlConnection conn)
        {
            string tmp = null;
            try
            {
                string q = string.Format("delete from fm_objtails where objid={0} and regtime='{1}'", objId, date.ToString(fmServer.DateTimeFormat));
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
        /// Rows whose object AllGroups cannot find are dropped; on an exception, the rows gathered
        /// so far are returned after reporting.
        /// </summary>
        public List<fmRegAgroTile> loadRegTiles(DateTime start, DateTime stop, ref MySqlConnection conn, fmObjectGroupsGroup AllGroups)
        {
            List<fmRegAgroTile> alltiles = new List<fmRegAgroTile>();

            try
            {
                // Both bounds are cut to midnight, so a stop of 10 May 15:00 becomes 10 May 00:00,
                // and a row at 10 May 08:00 falls outside the range.
                string q = string.Format("select * from fm_objtails where regtime >='{0}' and regtime <= '{1}' order by regtime asc", start.Date.ToString(fmServer.DateTimeFormat), stop.Date.ToString(fmServer.DateTimeFormat));
                MySqlDataAdapter da = new MySqlDataAdapter(q, conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmRegAgroTile ret = new fmRegAgroTile();
                    ret.objId = Convert.ToInt64(dt.Rows[i]["objid"]);
                    fmObject ttt = AllGroups.getObject(ret.objId);
                    if (ttt == null) continue;
                    ret.date = Convert.ToDateTime(dt.Rows[i]["regtime"]);
                    ret.tileId = Convert.ToInt64(dt.Rows[i]["tileid"]);

                    alltiles.Add(ret);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);

            }

            return alltiles;
        }

        /// <summary>
        /// Returns false when any entry has the same objId and exactly the same date, true
        /// otherwise, including for an empty list.
        /// </summary>
        public bool checkTile(List<fmRegAgroTile> allTiles)
        {
            bool res = true;
            for (int i = 0; i < allTiles.Count; i++)
            {
                if (allTiles[i].objId != objId) continue;
                if (allTiles[i].date != date) continue;
                res = false;
                break;
            }
            return res;
        }

        /// <summary>
        /// возвращаем механизм, привязанный к объекту на дату
        /// </summary>
        public static fmAgroTailClass getTile(ref MySqlConnection conn, long objId, DateTime date)
        {
            fmAgroTailClass tmp = null;

            try
            {
                // Takes the newest row at or before midnight of the given day, so an assignment
                // registered later that same day is not found unless its regtime is midnight.
                string q = string.Format("select tileid from fm_objtails where regtime <='{0}' and objid = {1} order by regtime desc limit 1", date.Date.ToString(fmServer.DateTimeFormat), objId);
                MySqlCommand c = new MySqlCommand(q, conn);
                object o = c.ExecuteScalar();
                if (o != null)
                {
                    tmp = new fmAgroTailClass();
                    // load returns null on success; any message discards the object, so callers
                    // get null both for no assignment and for a failed load.
                    if (tmp.load(Convert.ToInt64(o), ref conn) != null) tmp = null;
                }
            }
            catch (Exception ex) { fmServer.OnError(ex); }

            return tmp;
        }
    }
}
