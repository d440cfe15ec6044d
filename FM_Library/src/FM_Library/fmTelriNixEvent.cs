/*
 * An event record (type, time, coordinates, name, FIO, role, user id) stored as one fm_events row.
 * load fills the fields from the row with a given uid, and save inserts a row and reads
 * LAST_INSERT_ID back into uid. update rewrites the row with the current uid, and delete removes
 * it. loadAllEvents fetches every uid and loads each event separately, and typeToString maps a
 * type to a Russian label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;
using System.Windows.Forms;

namespace FM_Library
{
    [Serializable]
    public class fmTelriNixEvent
    {
        /// <summary>
        /// Stays 0 until load or save sets it; update and delete act on the row with this value.
        /// </summary>
        public long uid = 0;
        public string load(long evUid, ref MySqlConnection conn)
        {
            string tmp = null;

            try
            {
                // uid is set before the query, so it holds evUid even when no row is found.
                uid = evUid;

                MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select * from fm_events where uid={0}", evUid), conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                // A missing row returns a message instead of throwing and leaves the other fields
                // as they were.
                if (dt.Rows.Count == 0)
                    return "Событие не найдено (" + uid.ToString() + ")";
                userId = Convert.ToInt64(dt.Rows[0]["userId"]);
                name = dt.Rows[0]["name"].ToString();
                FIO = dt.Rows[0]["fio"].ToString();
                role = dt.Rows[0]["role"].ToString();
                lat = Convert.ToDouble(dt.Rows[0]["lat"]);
                lon = Convert.ToDouble(dt.Rows[0]["lon"]);
                // The stored integer is cast directly to fmTelriNixEventEnum; a value with no
                // named member gets typeToString's default label.
                eventType = (fmTelriNixEventEnum)Convert.ToInt32(dt.Rows[0]["evtype"]);
                time = Convert.ToDateTime(dt.Rows[0]["evtime"]);
            }
            catch (Exception ex)
            {
                tmp = ex.Message;
                fmServer.OnError(ex);
            }

            return tmp;
        }

        public string save(ref MySqlConnection conn)
        {
            string tmp = null;
            try
            {
                string qq = "insert into fm_events(userId,name,fio,role,evtime,evtype,lat,lon) values({0},@name,@fio,@role,'{1}',{2},{3},{4})";
                // Coordinates use en-US formatting so the decimal separator is a point, with at
                // most six decimals: 55.7558261 becomes 55.755826.
                string q = string.Format(qq, userId, time.ToString(fmServer.DateTimeFormat), (int)eventType, lat.ToString("0.######", new System.Globalization.CultureInfo("en-US")), lon.ToString("0.######", new System.Globalization.CultureInfo("en-US")));
                MySqlCommand c = new MySqlCommand(q, conn);
                c.Parameters.AddWithValue("@name", name);
                c.Parameters.AddWithValue("@fio", FIO);
                c.Parameters.AddWithValue("@role", role);
                c.ExecuteNonQuery();

                c.Parameters.Clear();
                // LAST_INSERT_ID is kept per connection, so it has to run on this same conn right
                // after the insert for uid to match the new row.
                c.CommandText = "select LAST_INSERT_ID()";
                long iSL = Convert.ToInt64(c.ExecuteScalar());
                uid = iSL;
            }
            catch (Exception ex)
            {
                tmp = ex.Message;
                fmServer.OnError(ex);
            }

            return tmp;
        }

        /// <summary>
        /// Rewrites every column of the row with uid; when no row has that uid, nothing changes and
        /// null is still returned.
        /// </summary>
        public string update(ref MySqlConnection conn)
        {
            string tmp = null;
            try
            {
                string qq = "update fm_events set userId={0},name=@name,fio=@fio,role=@role,evtime='{1}',evtype={2},lat={3},lon={4} where uid={5}";
                string q = string.Format(qq, userId, time.ToString(fmServer.DateTimeFormat), (int)eventType, lat.ToString("0.######", new System.Globalization.CultureInfo("en-US")), lon.ToString("0.######", new System.Globalization.CultureInfo("en-US")), uid);
                MySqlCommand c = new MySqlCommand(q, conn);
                c.Parameters.AddWithValue("@name", name);
                c.Parameters.AddWithValue("@fio", FIO);
                c.Parameters.AddWithValue("@role", role);
                c.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                tmp = ex.Message;
                fmServer.OnError(ex);
            }
            return tmp;
        }

        public string delete(ref MySqlConnection conn)
        {
            string tmp = null;
            try
            {
                string q = string.Format("delete from fm_events where uid={0}", uid);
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
        /// Runs one query for the uid list and one more per event; events whose load returns a
        /// message are skipped, while an exception discards the list and returns an empty one.
        /// </summary>
        public List<fmTelriNixEvent> loadAllEvents(ref MySqlConnection conn)
        {
            List<fmTelriNixEvent> res = new List<fmTelriNixEvent>();
            try
            {
                MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select uid from fm_events"), conn);
                DataTable dt = new DataTable();
                da.Fill(dt);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    long _uid = Convert.ToInt64(dt.Rows[i]["uid"]);
                    fmTelriNixEvent ev = new fmTelriNixEvent();
                    if (ev.load(_uid, ref conn) == null) res.Add(ev);
                }
            }
            catch (Exception ex)
            {
                res = new List<fmTelriNixEvent>();
                fmServer.OnError(ex);
            }
            return res;
        }

        /// <summary>
        /// New events default to SE_Fire and to time DateTime.MinValue until set.
        /// </summary>
        public fmTelriNixEventEnum eventType = fmTelriNixEventEnum.SE_Fire;
        public DateTime time=DateTime.MinValue;
        public double lat;
        public double lon;
        public string name;
        public string FIO;
        public string role;
        public long userId = 0;
        /// <summary>
        /// Covers four types; any other value keeps the default label meaning undefined.
        /// </summary>
        public string typeToString(fmTelriNixEventEnum tp)
        {
            string tmp = "Не определен";
            switch (tp)
            {
                case fmTelriNixEventEnum.SE_Crime:
                    tmp = "Ограбление";
                    break;
                case fmTelriNixEventEnum.SE_DTP:
                    tmp = "ДТП";
                    break;
                case fmTelriNixEventEnum.SE_Fire:
                    tmp = "Пожар";
                    break;
                case fmTelriNixEventEnum.SE_Wood:
                    tmp = "Незаконная вырубка леса";
                    break;
            }

            return tmp;
        }
        
    }
}
