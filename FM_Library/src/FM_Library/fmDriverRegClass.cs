/*
 * Stores assignments of a driver to a route for a time span in the fm_driverreg table. save
 * refuses a span that overlaps an existing assignment of the same driver, then inserts the row and
 * reads back its uid on the same connection; delete removes the row with that uid. loadRegDrivers
 * returns every assignment overlapping a span and fills only the uid and id fields, not the driver
 * and route objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;

namespace FM_Library
{
    [Serializable()]
    public class fmDriverRegClass
    {
        /// <summary>
        /// Row id, set by save or loadRegDrivers; 0 until one of them runs.
        /// </summary>
        public long uid = 0;
        public fmDriver driver = null;
        public DateTime start = DateTime.MinValue;
        public DateTime stop = DateTime.MinValue;
        public fmRouteClass route = null;
       
        /// <summary>
        /// These ids are what save writes to the driver and route columns; the driver and route
        /// object fields are not read by it.
        /// </summary>
        public long driverUid = 0;
        public long routeUid = 0;
        

        public string save(ref MySqlConnection conn)
        {
            String error = null;

            try
            {
                // The four conditions catch any overlap, including one span containing the other.
                // between is inclusive, so spans that only touch also count. E.g. an existing
                // 08:00–17:00 row blocks a new 09:00–10:00 span through the third condition.
                MySqlCommand comm = new MySqlCommand(String.Format("select count(driver) from fm_driverreg where driver={0} and ((starttime between '{1}' and '{2}') or (stoptime between '{1}' and '{2}') or ('{1}' between starttime and stoptime) or ('{2}' between starttime and stoptime))",
                    driverUid,
                    start.ToString(fmServer.DateTimeFormat),
                    stop.ToString(fmServer.DateTimeFormat)), conn);

                Object result = comm.ExecuteScalar();
                int res = 0;

                if (result != null)
                {
                    res = Convert.ToInt32(result);
                    // An overlap returns a message string instead of null, and nothing is
                    // inserted.
                    if (res > 0)
                        return "Для данного сотрудника на указанную дату уже назначен маршрут";
                }

                String query = "insert into fm_driverreg(driver,route,starttime,stoptime) values({0},{1},'{2}','{3}')";

                String query2 = String.Format(query,
                    driverUid,
                    routeUid,
                    start.ToString(fmServer.DateTimeFormat),
                    stop.ToString(fmServer.DateTimeFormat)
                    );

                comm.CommandText = query2;

                comm.ExecuteNonQuery();

                // LAST_INSERT_ID is per connection, so reusing comm right after the insert returns
                // this row's uid.
                comm.CommandText = "select LAST_INSERT_ID()";
                uid = Convert.ToInt64(comm.ExecuteScalar());
            }
            catch (Exception ex)
            {
                error = ex.Message;
                fmServer.OnError(ex);
            }
            
            return error;
        }

        public string delete(ref MySqlConnection conn)
        {
            String error = null;
            try
            {
                String query = String.Format("delete from fm_driverreg where uid={0}",uid);

                MySqlCommand comm = new MySqlCommand(query, conn);

                comm.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                error = ex.Message;
                fmServer.OnError(ex);
            }
            
            return error;
        }

        /// <summary>
        /// Reads no instance state; the start and stop parameters hide the fields of the same
        /// names. On error, whatever rows were added before it are returned.
        /// </summary>
        public List<fmDriverRegClass> loadRegDrivers(DateTime start, DateTime stop, ref MySqlConnection conn)
        {
            List<fmDriverRegClass> list = new List<fmDriverRegClass>();
            try
            {
                // Same overlap test as save, but across all drivers, ordered by start time.
                String query = string.Format("select * from fm_driverreg where (starttime between '{0}' and '{1}') or (stoptime between '{0}' and '{1}') or ('{0}' between starttime and stoptime) or ('{1}' between starttime and stoptime) order by starttime asc",
                    start.ToString(fmServer.DateTimeFormat),
                    stop.ToString(fmServer.DateTimeFormat));
                MySqlDataAdapter da = new MySqlDataAdapter(query, conn);

                DataTable dt = new DataTable();
                da.Fill(dt);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    fmDriverRegClass reg = new fmDriverRegClass();
                    reg.uid = Convert.ToInt64(dt.Rows[i]["uid"]);
                    reg.start = Convert.ToDateTime(dt.Rows[i]["starttime"]);
                    reg.stop = Convert.ToDateTime(dt.Rows[i]["stoptime"]);

                    reg.driverUid = Convert.ToInt64(dt.Rows[i]["driver"]);
                    reg.routeUid = Convert.ToInt64(dt.Rows[i]["route"]);

                    list.Add(reg);
                }
            }
            catch(Exception ex)
            {
                fmServer.OnError(ex);
            }

            return list;
        }
    }
}
