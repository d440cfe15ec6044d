/*
 * Keeps, for each monitored object, a list of the routes it is on. When a packet with valid GPS
 * arrives, it checks each of those routes for alarms over one shared MySQL connection. start opens
 * that connection and stop closes it. checkRoutes, updateRoute and the timer handler each test it
 * with "select version()" and open a new one if the test throws. Route lists live in
 * currentRoutes, keyed by the object's IMEI. checkRoutes loads a list from the database the first
 * time it sees an IMEI. After that the list changes only through addRoute and updateRoute.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using LanviNo;
using MySql.Data.MySqlClient;
using System.Timers;
using System.Windows.Forms;

namespace FM_Library
{
    /// <summary>
    /// Класс наблюдения позиции объекта базе данных
    /// </summary>
    public class fmRouteManage
    {
        /// <summary>
        /// текущие маршруты объекта
        /// </summary>
        public Hashtable currentRoutes = new Hashtable();
        /// <summary>
        /// start sets this to false and stop sets it to true.
        /// </summary>
        bool stopped = true;
        /// <summary>
        /// Shared by every method here. It is replaced whenever the test query fails, and it is
        /// passed by ref to checkOnAlarm, so a route may swap it for another connection.
        /// </summary>
        MySqlConnection conn = null;
        /// <summary>
        /// конструктор класса
        /// </summary>
        public fmRouteManage()
        {
        }

        System.Timers.Timer checkRouteTimer;

        /// <summary>
        /// Запуск класса
        /// </summary>
        public void start()
        {
            // conn is assigned before Open, so if opening fails the field keeps an unopened
            // connection and stopped stays true. The next test query in checkRoutes then fails and
            // triggers a reconnect.
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                stopped = false;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
        /// <summary>
        /// Остановка класса
        /// </summary>
        public void stop()
        {
            try
            {
                if (checkRouteTimer != null)
                    checkRouteTimer.Stop();
                stopped = true;
                // The inner try lets conn be set to null even when Close throws.
                try
                {
                    if (conn != null)
                        conn.Close();
                }
                catch { }
                conn = null;
            }
            catch { }
        }
        void checkRouteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped while the check runs, so a slow reconnect is not overlapped by
            // the next Elapsed. The finally block restarts it even if opening the new connection
            // throws.
            checkRouteTimer.Stop();
            try
            {
                MySqlCommand cmd = new MySqlCommand("select version()", conn);
                cmd.ExecuteNonQuery();
            }
            catch 
            {
                conn=null;
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
            }
            finally
            {
                checkRouteTimer.Start();
            }
        }

        /// <summary>
        /// Проверка объекта на маршруты
        /// </summary>
        /// <param name="tp">пакет терминала</param>
        /// <param name="obj">объект мониторинга</param>
        /// <param name="coordId">идентификатор координаты</param>
        public void checkRoutes(Terminal_Paket tp, fmObject obj,long coordId)
        {
            try
            {
                // Any exception from this test query, including one raised for a closed or null
                // connection, leads to a fresh connection.
                using (MySqlCommand cmd = new MySqlCommand("select version()", conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                conn = null;
                conn = new MySqlConnection(fmServer.getConnectionString());
                try
                {
                    // A failed Open is logged and the method carries on. The queries below then
                    // throw and are logged by the outer catch.
                    conn.Open();
                }
                catch (Exception ex)
                {
                    fmServer.OnError(ex);
                }
            }
            // The connection test above runs before this filter, so packets that are not current
            // packets with valid GPS still keep the connection checked.
            if (tp.PakType != PaketType.PT_current)
                return;
            if (tp.GPSData == null)
                return;
            if (tp.GPSData.State != GPSstate.GPS_valid)
                return;
            List<fmRouteClass> cur = new List<fmRouteClass>();
            try
            {
                // An IMEI that is already present is never reloaded from the database. An IMEI
                // with no routes stores an empty list at the end, so later packets skip the query.
                // If loading throws, nothing is stored and the next packet tries again.
                if (currentRoutes.ContainsKey(obj.IMEI))
                {
                    cur = (List<fmRouteClass>)currentRoutes[obj.IMEI];
                    if (cur == null)
                        cur = new List<fmRouteClass>();
                }
                else
                {
                    DataTable tabl = new DataTable();
                    // The query returns the object's transportations that have not ended by the
                    // packet time, including ones that have not started yet. Each row becomes its
                    // own route entry, so one route used by two transportations appears twice,
                    // each with its own time window.
                    using (MySqlCommand sel = new MySqlCommand("select t1.id_route as uid, t1.start_time as st ,t1.stop_time as en, t1.uid as tr_uid from fm_transportations as t1, fm_transpobjects as t2 where t2.id_object=@id_object and t2.id_transp=t1.uid and @time <= t1.stop_time", conn))
                    {
                        sel.Parameters.AddWithValue("@id_object", obj.Uid);
                        sel.Parameters.AddWithValue("@time", tp.Time.ToString(fmServer.DateTimeFormat));
                        using (MySqlDataAdapter da = new MySqlDataAdapter(sel))
                        {
                            da.Fill(tabl);
                        }
                    }
                    for (int i = 0; i < tabl.Rows.Count; i++)
                    {
                        // The route is loaded by id_route, and its time window is then overwritten
                        // with the transportation's start and stop times. Rows whose route cannot
                        // be loaded are skipped.
                        fmRouteClass r =fmRouteClass.load(Convert.ToInt64(tabl.Rows[i]["uid"]));
                        if(r==null)
                            continue;
                        r.startTime = Convert.ToDateTime(tabl.Rows[i]["st"]);
                        r.endTime = Convert.ToDateTime(tabl.Rows[i]["en"]);
                        DataTable dt = new DataTable();
                        using (MySqlCommand selFlights = new MySqlCommand("select time from fm_transpflights where id_transp=@id_transp", conn))
                        {
                            selFlights.Parameters.AddWithValue("@id_transp", tabl.Rows[i]["tr_uid"]);
                            using (MySqlDataAdapter da = new MySqlDataAdapter(selFlights))
                            {
                                da.Fill(dt);
                            }
                        }
                        // The start_times list is replaced with the flight times of this
                        // transportation only.
                        r.start_times.Clear();
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            r.start_times.Add(DateTime.Parse(dt.Rows[j]["time"].ToString()));
                        }
                        cur.Add(r);
                        fmServer.AddToLog(string.Format("Загрузка маршрута {0} для объекта {1}", r.name, obj.Name));
                    }
                }

                for (int i = 0; i < cur.Count; i++)
                {
                    // conn is passed by ref, so after this loop the field holds whatever
                    // connection checkOnAlarm left in it.
                    cur[i].checkOnAlarm(ref conn,tp, obj,coordId);
                }
                currentRoutes[obj.IMEI] = cur;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }

        /// <summary>
        /// Calling this for an IMEI not yet seen creates its entry, so checkRoutes will not load
        /// that object's routes from the database. Duplicates are not checked for, and a null entry
        /// is replaced by a new list.
        /// </summary>
        public void addRoute(fmObject obj, fmRouteClass route)
        {
            List<fmRouteClass> cur = new List<fmRouteClass>();
            if (currentRoutes.ContainsKey(obj.IMEI))
            {
                cur = (List<fmRouteClass>)currentRoutes[obj.IMEI];
                if (cur == null)
                    cur = new List<fmRouteClass>();
            }
            cur.Add(route);
            currentRoutes[obj.IMEI] = cur;
        }

        /// <summary>
        /// Does nothing for an IMEI that has no cached list. If the reconnect's Open throws here,
        /// the exception goes to the caller, not to OnError.
        /// </summary>
        public void updateRoute(fmObject obj, fmRouteClass route, bool isDelete)
        {
            List<fmRouteClass> cur = new List<fmRouteClass>();
            if (!currentRoutes.ContainsKey(obj.IMEI))
                return;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("select version()", conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                conn = null;
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
            }

            // A null cached value becomes an empty list, and that empty list is stored back at the
            // end.
            cur = (List<fmRouteClass>)currentRoutes[obj.IMEI];
            if (cur == null)
                cur = new List<fmRouteClass>();
            try
            {
                if (!isDelete)
                {
                    // The loop does not stop at the first match, so every cached entry with this
                    // route id is refreshed.
                    for (int i = 0; i < cur.Count; i++)
                    {
                        if (cur[i].uid == route.uid)
                        {
                            // Unlike the query in checkRoutes, this one has no time filter, so
                            // transportations that have already ended can also match.
                            MySqlCommand sel = new MySqlCommand("select t1.id_route as uid, t1.start_time as st ,t1.stop_time as en, t1.uid as tr_uid from fm_transportations as t1, fm_transpobjects as t2 where t2.id_object=@id_object and t2.id_transp=t1.uid", conn);
                            sel.Parameters.AddWithValue("@id_object", obj.Uid);
                            MySqlDataAdapter da = new MySqlDataAdapter(sel);
                            DataTable tabl = new DataTable();
                            da.Fill(tabl);
                            // The entry takes the row with its own start and stop times. When that
                            // row is gone (the transportation's times were changed), it takes the
                            // row with the times this update carries.
                            DateTime st = route.startTime, en = route.endTime;
                            for (int j = 0; j < tabl.Rows.Count; j++)
                                if (Convert.ToInt64(tabl.Rows[j]["uid"]) == route.uid
                                    && Convert.ToDateTime(tabl.Rows[j]["st"]) == cur[i].startTime && Convert.ToDateTime(tabl.Rows[j]["en"]) == cur[i].endTime)
                                {
                                    st = cur[i].startTime;
                                    en = cur[i].endTime;
                                }
                            // If no row has the route id and the chosen times, cur[i] keeps its
                            // old value.
                            for (int j = 0; j < tabl.Rows.Count; j++)
                            {
                                long uid = Convert.ToInt64(tabl.Rows[j]["uid"]);
                                if (uid != route.uid)
                                    continue;
                                if (Convert.ToDateTime(tabl.Rows[j]["st"]) != st || Convert.ToDateTime(tabl.Rows[j]["en"]) != en)
                                    continue;
                                fmRouteClass r = fmRouteClass.load(uid);
                                if(r==null)
                                    continue;
                                r.startTime = Convert.ToDateTime(tabl.Rows[j]["st"]);
                                r.endTime = Convert.ToDateTime(tabl.Rows[j]["en"]);
                                MySqlCommand selFlights = new MySqlCommand("select time from fm_transpflights where id_transp=@id_transp", conn);
                                selFlights.Parameters.AddWithValue("@id_transp", tabl.Rows[j]["tr_uid"]);
                                MySqlDataAdapter da1 = new MySqlDataAdapter(selFlights);
                                DataTable dt = new DataTable();
                                da1.Fill(dt);
                                r.start_times.Clear();
                                for (int k = 0; k < dt.Rows.Count; k++)
                                {
                                    r.start_times.Add(DateTime.Parse(dt.Rows[k]["time"].ToString()));
                                }
                                // Only the row with the times chosen above is used.
                                cur[i] = r;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // On delete, only the first entry with the route id is removed.
                    for (int i = 0; i < cur.Count; i++)
                    {
                        if (cur[i].uid == route.uid)
                        {
                            cur.Remove(cur[i]);
                            break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                fmServer.OnError(ex);
            }

            // Runs after the catch as well, so changes made before an exception are still stored.
            currentRoutes[obj.IMEI] = cur;

        }
    }
}
