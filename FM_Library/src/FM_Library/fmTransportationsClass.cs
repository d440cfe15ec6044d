/*
 * Stores one transportation record: a route id, a rate, start and stop strings, the object ids
 * assigned to it and its flight times. The main row lives in fm_transportations, and the objects
 * and flights live in fm_transpobjects and fm_transpflights, linked by id_transp. Each method
 * opens its own connection from fmServer.getConnectionString and closes it in finally. Failure is
 * reported as a fixed error string or, for load, as an empty instance. No transaction is used, so
 * a failure partway through leaves the rows already written.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace FM_Library 
{
    [Serializable]
    public class fmTransportationsClass
    {
        /// <summary>
        /// Key of the fm_transportations row; load and update use it, but save does not set it.
        /// </summary>
        public long uid;
        public long id_route;
        public string rate;
        public string start_time;
        public string stop_time;
        public List<long> objectsId;
        /// <summary>
        /// Only hour and minute are stored, so the date part is lost on save.
        /// </summary>
        public List<DateTime> flights;

        /// <summary>
        /// Inserts a new record and its child rows and returns null on success. The new id comes
        /// from last_insert_id on the same connection and is used only for the child rows.
        /// objectsId and flights must be non-null; otherwise the main row already inserted stays
        /// and the error string is returned.
        /// </summary>
        public string save()
        {
            string ret = null;
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandText = string.Format("insert into fm_transportations (id_route, rate, start_time, stop_time) values('{0}',@rate,@start_time,@stop_time)",
                    id_route);
                cmd.Parameters.AddWithValue("@rate", rate ?? "");
                cmd.Parameters.AddWithValue("@start_time", start_time ?? "");
                cmd.Parameters.AddWithValue("@stop_time", stop_time ?? "");
                cmd.ExecuteNonQuery();
                // получение uid добавленной записи
                cmd.CommandText = string.Format("select last_insert_id()");
                MySqlDataReader dr = cmd.ExecuteReader();
                dr.Read();
                long id_transp = Convert.ToInt64(dr[0]);
                dr.Close();
                for (int i = 0; i < objectsId.Count; i++)
                {
                    cmd.CommandText = string.Format("insert into fm_transpobjects (id_transp, id_object) values({0},{1})",
                        id_transp, objectsId[i]);
                    cmd.ExecuteNonQuery();
                }
                for(int i = 0; i < flights.Count; i++)
                {
                    // Written as HH:mm, so 14:05:30 on any day is stored as 14:05.
                    cmd.CommandText = string.Format("insert into fm_transpflights (id_transp, `time`) values({0},'{1}')",
                        id_transp, flights[i].ToString("HH:mm"));
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = "Ошибка подключения к базе";
            }
            finally
            {
                conn.Close();
            }
            return ret;
        }

        /// <summary>
        /// Builds a record from the rows for uid. A missing main row makes the read of dr[0] throw,
        /// so the caller gets a new empty instance with uid 0 and null lists instead of an error.
        /// </summary>
        public static fmTransportationsClass load(long uid)
        {
            fmTransportationsClass ret = new fmTransportationsClass();
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("", conn);

                cmd.CommandText = string.Format("select id_route, rate, start_time, stop_time from fm_transportations where uid='{0}'", uid);
                MySqlDataReader dr = cmd.ExecuteReader();
                dr.Read();
                ret.uid = uid;
                // Unboxing cast: id_route must come back as a 64-bit integer, or it throws and the
                // empty instance is returned.
                ret.id_route = (long)dr[0];
                ret.rate = dr[1].ToString();
                ret.start_time = dr[2].ToString();
                ret.stop_time = dr[3].ToString();
                dr.Close();

                cmd.CommandText = string.Format("select id_object from fm_transpobjects where id_transp={0}", uid);
                dr = cmd.ExecuteReader();
                List<Int64> tmp = new List<long>();
                while (dr.Read()) 
                    tmp.Add(Convert.ToInt64(dr[0]));
                dr.Close();
                ret.objectsId = tmp;

                cmd.CommandText = string.Format("select `time` from fm_transpflights where id_transp={0}", uid);
                dr = cmd.ExecuteReader();
                List<DateTime> temp = new List<DateTime>();
                while (dr.Read())
                    temp.Add(DateTime.Parse(dr[0].ToString()));
                dr.Close();
                ret.flights = temp;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = new fmTransportationsClass();
            }
            finally
            {
                conn.Close();
            }
            return ret;
        }

        /// <summary>
        /// Overwrites the main row for uid, then replaces the child lists by deleting all their
        /// rows for uid and inserting the current ones; an empty list clears them.
        /// </summary>
        public string update()
        {
            string ret = null;
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandText = string.Format("update fm_transportations set id_route='{0}', rate=@rate, start_time=@start_time, stop_time=@stop_time where uid={1}",
                    id_route, uid);
                cmd.Parameters.AddWithValue("@rate", rate ?? "");
                cmd.Parameters.AddWithValue("@start_time", start_time ?? "");
                cmd.Parameters.AddWithValue("@stop_time", stop_time ?? "");
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("delete from fm_transpobjects where id_transp={0}", uid);
                cmd.ExecuteNonQuery();
                for (int i = 0; i < objectsId.Count; i++)
                {
                    cmd.CommandText = string.Format("insert into fm_transpobjects (id_transp, id_object) values('{0}','{1}')",
                        uid, objectsId[i]);
                    cmd.ExecuteNonQuery();
                }
                cmd.CommandText = string.Format("delete from fm_transpflights where id_transp={0}", uid);
                cmd.ExecuteNonQuery();
                for(int i = 0; i < flights.Count; i++)
                {
                    cmd.CommandText =  string.Format("insert into fm_transpflights (id_transp, `time`) values('{0}','{1}')",
                        uid, flights[i].ToString("HH:mm"));
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = "Ошибка подключения к базе";
            }
            finally
            {
                conn.Close();
            }
            return ret;
        }

        /// <summary>
        /// Removes the main row and both child sets for uid. An unknown uid affects no rows and
        /// still returns null.
        /// </summary>
        public static string delete(long uid)
        {
            string ret = null;
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("", conn);
                cmd.CommandText = string.Format("delete from fm_transportations where uid={0}",uid);
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("delete from fm_transpobjects where id_transp={0}", uid);
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("delete from fm_transpflights where id_transp={0}", uid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                ret = "Ошибка подключения к базе";
            }
            finally
            {
                conn.Close();
            }
            return ret; 
        }
    }
}
