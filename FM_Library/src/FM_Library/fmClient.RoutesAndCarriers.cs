/// Класс client представляет собой инструмент для подключения
/// к серверу и получения от него необходимой информации.

using System;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;
namespace FM_Library
{
    public partial class fmClient
    {
        #region Маршруты
        public DataTable getAllRoutes()
        {
            DataTable answer = new DataTable();
            MySqlConnection con = null;
            try
            {
                // A dedicated connection is opened for this call rather than the instance's shared
                // Connection. It is closed in finally.
                con = new MySqlConnection(fmServer.getConnectionString());
                con.Open();
                string query =
                    @"select s1.uid, s1.name as 'Номер', s1.beg as 'Начальная остановка', s1.ende as 'Конечная остановка', s2.beg as 'Начальная остановка (обратно)', s2.ende as 'Конечная остановка (обратно)' from 
(select table1.uid, table1.name, table1.beg, table2.ende
  from
  (select t2.uid, t2.name, t2.beg 
   from
   (select r.uid, name, min(serial_number) as sn
  from fm_stopping, fm_routes as r where id_route=r.uid and line=1
group by r.uid) as t1,
 (select r.uid, r.name, u1.name as beg, serial_number
  from fm_routes as r, fm_stopping as s, fm_userobjects as u1
 where r.uid=s.id_route and s.id_userobject=u1.uid
and line=1) as t2
  where t1.uid = t2.uid and t2.serial_number=t1.sn) as table1,

  (select t2.uid, t2.name, t2.ende
   from
  (select r.uid, name, max(serial_number) as sn
  from fm_stopping, fm_routes as r where id_route=r.uid
and line=1
group by uid) as t1,
 (select r.uid, r.name, u1.name as ende, serial_number
  from fm_routes as r, fm_stopping as s, fm_userobjects as u1
 where r.uid=s.id_route and s.id_userobject=u1.uid
and line=1) as t2
  where t1.uid = t2.uid and t2.serial_number=t1.sn)
  as table2
  where table1.uid=table2.uid) as s1
left join
(select table1.uid, table1.name, table1.beg, table2.ende
  from
  (select t2.uid, t2.name, t2.beg 
   from
   (select r.uid, name, min(serial_number) as sn
  from fm_stopping, fm_routes as r where id_route=r.uid and line=2
group by r.uid) as t1,
 (select r.uid, r.name, u1.name as beg, serial_number
  from fm_routes as r, fm_stopping as s, fm_userobjects as u1
 where r.uid=s.id_route and s.id_userobject=u1.uid
and line=2) as t2
  where t1.uid = t2.uid and t2.serial_number=t1.sn) as table1,

  (select t2.uid, t2.name, t2.ende
   from
  (select r.uid, name, max(serial_number) as sn
  from fm_stopping, fm_routes as r where id_route=r.uid
and line=2
group by uid) as t1,
 (select r.uid, r.name, u1.name as ende, serial_number
  from fm_routes as r, fm_stopping as s, fm_userobjects as u1
 where r.uid=s.id_route and s.id_userobject=u1.uid and line=2) as t2
  where t1.uid = t2.uid and t2.serial_number=t1.sn)
  as table2
  where table1.uid=table2.uid) as s2
  on s1.uid=s2.uid
order by s1.name";
                DataTable result = new DataTable();
                MySqlDataAdapter adapter = new MySqlDataAdapter(query, con);
                adapter.Fill(result);
                if (result != null)
                    answer = result;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                answer = new DataTable();
            }
            finally
            {
                // finally runs on both paths, so the connection is closed whether the query
                // succeeded or the catch ran.
                con.Close();
                con = null;
            }
            return answer;
        }
        /// <summary>
        /// Delegates to the route object. The string result follows the convention used throughout:
        /// null means success, otherwise it is a message.
        /// </summary>
        public string saveRoute(fmRouteClass route)
        {
            return route.save();
        }
        public fmRouteClass getRoute(long uid)
        {
            return fmRouteClass.load(uid);
        }

        /// <summary>
        /// Updates the stored route, then notifies listeners about every object that runs this
        /// route under a transportation plan. Returns null on success, the route's own error text,
        /// or the exception message.
        /// </summary>
        public string updateRoute(fmRouteClass route)
        {
            string result = null;
            MySqlConnection con = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                con.Open();
                result = route.update();
                // Listeners are notified only when the update succeeded and OnNeedUpdateRouteEvent
                // has a subscriber.
                if (result == null)
                    if (OnNeedUpdateRouteEvent != null)
                    {
                        // The join yields one row per object per plan of this route, each carrying
                        // that plan's validity period. route.uid is formatted straight into the
                        // SQL text.
                        MySqlDataAdapter adapter = new MySqlDataAdapter(
                            string.Format("select t2.id_object,t1.start_time,t1.stop_time from fm_transportations as t1, fm_transpobjects as t2 where t1.id_route={0} and t1.uid=t2.id_transp", route.uid), con);
                        DataTable t = new DataTable();
                        adapter.Fill(t);
                        for (int j = 0; j < t.Rows.Count; j++)
                        {
                            // Objects not present in AllGroups are skipped, so only objects known
                            // to this client receive the event.
                            fmObject o = AllGroups.getObject(Convert.ToInt64(t.Rows[j]["id_object"]));
                            if (o == null)
                                continue;
                            // The same route instance is reused for every row. Its start and end
                            // times are overwritten with each plan's period just before the event
                            // is raised with false.
                            route.endTime = Convert.ToDateTime(t.Rows[j]["stop_time"].ToString());
                            route.startTime = Convert.ToDateTime(t.Rows[j]["start_time"].ToString());
                            OnNeedUpdateRouteEvent(o, route, false);
                        }
                    }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                con.Close();
                con = null;
            }
            return result;
        }
        /// <summary>
        /// Deletes a route only when no transportation plan refers to it. Returns null on success,
        /// a fixed Russian message when plans exist or the route cannot be loaded, the text
        /// returned by fmRouteClass.delete, or an exception message.
        /// </summary>
        public string delRoute(long uid)
        {
            string answer = null;
            MySqlConnection con = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                con.Open();
                MySqlDataAdapter adapter = new MySqlDataAdapter(
                    string.Format("select * from fm_transportations where id_route={0}", uid), con);
                DataTable t = new DataTable();
                adapter.Fill(t);
                // Returning from inside try still runs finally, so the connection is closed on
                // this early exit too.
                if (t.Rows.Count > 0)
                {
                    return "Данный маршрут участвует в планах перевозок. Необходимо сначала удалить эти планы.";
                }
                // Object ids linked through this route's plans are read here, before the route is
                // deleted.
                adapter = new MySqlDataAdapter(
                    string.Format("select t2.id_object from fm_transportations as t1, fm_transpobjects as t2 where t1.id_route={0} and t1.uid=t2.id_transp", uid), con);
                DataTable t1 = new DataTable();
                adapter.Fill(t1);
                // The route is loaded before deletion so the removal event can still carry its
                // data.
                fmRouteClass route = fmRouteClass.load(uid);
                if (route == null)
                    return "Маршрут не найден";
                answer = fmRouteClass.delete(uid);
                if (answer == null)
                {
                    if (OnNeedUpdateRouteEvent != null)
                    {
                        for (int j = 0; j < t1.Rows.Count; j++)
                        {
                            fmObject o = AllGroups.getObject(Convert.ToInt64(t1.Rows[j]["id_object"]));
                            if (o == null)
                                continue;
                            // true is passed on this removal path, while the update paths in this
                            // class pass false.
                            OnNeedUpdateRouteEvent(o, route, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                answer = ex.Message;
            }
            finally
            {
                con.Close();
                con = null;
            }
            return answer;
        }
        #endregion
        #region Перевозчик
        /// <summary>
        /// Reads all carriers with display column captions. On error it reports the exception and
        /// returns an empty table.
        /// </summary>
        public DataTable getAllCarrier()
        {
            DataTable answer = new DataTable();
            MySqlConnection con = null;
            try
            {
                con = new MySqlConnection(fmServer.getConnectionString());
                con.Open();
                string query =
                    @"select uid, name as 'Название', phone as 'Контактный телефон', description as 'Описание' from fm_carrier";
                DataTable result = new DataTable();
                MySqlDataAdapter adapter = new MySqlDataAdapter(query, con);
                adapter.Fill(result);
                if (result != null)
                    answer = result;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                answer = new DataTable();
            }
            finally
            {
                con.Close();
                con = null;
            }
            return answer;
        }
        /// <summary>
        /// The carrier methods pass straight through to fmCarrierClass and raise none of the route
        /// events.
        /// </summary>
        public string saveCarrier(fmCarrierClass carrier)
        {
            return carrier.save();
        }
        public fmCarrierClass getCarrier(long uid)
        {
            return fmCarrierClass.load(uid);
        }
        public string updateCarrier(fmCarrierClass carrier)
        {
            return carrier.update();
        }
        public string delCarrier(long uid)
        {
            return fmCarrierClass.delete(uid);
        }
        /// <summary>
        /// Returns object uids filtered by carrier. With a non-zero id_carrier, it returns the
        /// objects linked to that carrier in fm_carrierobjects. With 0, it returns objects linked
        /// to no carrier at all. Example: 7 gives carrier 7's objects, while 0 gives the unassigned
        /// ones.
        /// </summary>
        public List<long> getFreeObjects(long id_carrier)
        {
            List<long> res = new List<long>();
            MySqlConnection con = null;
            try
            {
                con = new MySqlConnection(fmServer.getConnectionString());
                con.Open();
                MySqlCommand cmd = new MySqlCommand("", con);
                if (id_carrier != 0)
                    cmd.CommandText =
                        "select uid from fm_object where uid in (select id_object from fm_carrierobjects where id_carrier=" +
                        id_carrier.ToString() + ")";
                else
                    cmd.CommandText = "select uid from fm_object where uid not in (select id_object from fm_carrierobjects)";
                // Values are read by position and converted with Convert.ToInt64, so any integer
                // column type is accepted.
                MySqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                    res.Add(Convert.ToInt64(reader[0]));
                reader.Close();

            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                // On error, ids read before the failure are discarded and an empty list is
                // returned.
                res = new List<long>();
            }
            finally
            {
                con.Close();
                con = null;
            }
            return res;
        }
        /// <summary>
        /// Returns the same route table as getAllRoutes, filtered by carrier assignment. With free
        /// true, it lists routes linked to no carrier, plus that carrier's own routes when
        /// carrier.uid is non-zero. With free false, it lists every route linked to any carrier,
        /// whichever carrier is passed. Example: carrier 5 with free true gives unassigned routes
        /// and carrier 5's routes. Carrier 5 with free false gives all assigned routes, carrier 5's
        /// included.
        /// </summary>
        public DataTable getFreeBusyRoutes(fmCarrierClass carrier, bool free)
        {
            DataTable answer = new DataTable();
            // The text ends with an open parenthesis after "where (s1.uid", and every branch below
            // must close it.
            string query =
                    @"select s1.uid, s1.name as 'Номер', s1.beg as 'Начальная остановка', s1.ende as 'Конечная остановка', s2.beg as 'Начальная остановка (обратно)', s2.ende as 'Конечная остановка (обратно)' from 
(select table1.uid, table1.name, table1.beg, table2.ende
  from
  (select t2.uid, t2.name, t2.beg 
   from
   (select r.uid, name, min(serial_number) as sn
  from fm_stopping, fm_routes as r where id_route=r.uid and line=1
group by r.uid) as t1,
 (select r.uid, r.name, u1.name as beg, serial_number
  from fm_routes as r, fm_stopping as s, fm_userobjects as u1
 where r.uid=s.id_route and s.id_userobject=u1.uid
and line=1) as t2
  where t1.uid = t2.uid and t2.serial_number=t1.sn) as table1,

  (select t2.uid, t2.name, t2.ende
   from
  (select r.uid, name, max(serial_number) as sn
  from fm_stopping, fm_routes as r where id_route=r.uid
and line=1
group by uid) as t1,
 (select r.uid, r.name, u1.name as ende, serial_number
  from fm_routes as r, fm_stopping as s, fm_userobjects as u1
 where r.uid=s.id_route and s.id_userobject=u1.uid
and line=1) as t2
  where t1.uid = t2.uid and t2.serial_number=t1.sn)
  as table2
  where table1.uid=table2.uid) as s1
left join
(select table1.uid, table1.name, table1.beg, table2.ende
  from
  (select t2.uid, t2.name, t2.beg 
   from
   (select r.uid, name, min(serial_number) as sn
  from fm_stopping, fm_routes as r where id_route=r.uid and line=2
group by r.uid) as t1,
 (select r.uid, r.name, u1.name as beg, serial_number
  from fm_routes as r, fm_stopping as s, fm_userobjects as u1
 where r.uid=s.id_route and s.id_userobject=u1.uid
and line=2) as t2
  where t1.uid = t2.uid and t2.serial_number=t1.sn) as table1,

  (select t2.uid, t2.name, t2.ende
   from
  (select r.uid, name, max(serial_number) as sn
  from fm_stopping, fm_routes as r where id_route=r.uid
and line=2
group by uid) as t1,
 (select r.uid, r.name, u1.name as ende, serial_number
  from fm_routes as r, fm_stopping as s, fm_userobjects as u1
 where r.uid=s.id_route and s.id_userobject=u1.uid and line=2) as t2
  where t1.uid = t2.uid and t2.serial_number=t1.sn)
  as table2
  where table1.uid=table2.uid) as s2
  on s1.uid=s2.uid where (s1.uid ";
            string notPrefix = "";
            if (!free)
            {
                notPrefix = " not ";
            }
            else
            {
                notPrefix = "";
            }
            // The subquery is the set of routes absent from fm_carrierroutes. Prefixing "not"
            // flips it to routes that have at least one carrier.
            query += notPrefix +
            @" in (select uid from fm_routes where uid not in 
   (select id_route
    from fm_carrierroutes)) ";
            // The extra condition closes both its own subquery and the where parenthesis with
            // "))". The else branch closes only the where parenthesis, because the first subquery
            // was already closed above.
            if (carrier.uid != 0 && free)
            {
                query += @"or s1.uid in 
    (select id_route
    from fm_carrierroutes
    where id_carrier=" + carrier.uid + "))";
            }
            else
            {
                query += ") ";
            }
            query += "order by s1.name asc";
            MySqlConnection conn = null;
            try
            {
                DataTable t = new DataTable();
                conn = new MySqlConnection(fmServer.getConnectionString());

                conn.Open();
                MySqlDataAdapter adapter = new MySqlDataAdapter(query, conn);
                adapter.Fill(t);

                if (t != null)
                    answer = t;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                answer = new DataTable();
            }
            finally
            {
                conn.Close();
                conn = null;
            }
            return answer;
        }
        /// <summary>
        /// Lists ids of routes linked to the given carrier in fm_carrierroutes, or an empty list on
        /// error. carrier.uid is concatenated into the SQL text.
        /// </summary>
        public List<long> getBusyRoutesId(fmCarrierClass carrier)
        {
            List<long> answer = new List<long>();
            MySqlConnection con = null;
            try
            {
                con = new MySqlConnection(fmServer.getConnectionString());
                con.Open();
                MySqlCommand cmd = new MySqlCommand("", con);
                cmd.CommandText = "select id_route from fm_carrierroutes where id_carrier=" + carrier.uid.ToString();
                MySqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                    answer.Add(Convert.ToInt64(reader[0]));
                reader.Close();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                answer = new List<long>();
            }
            finally
            {
                con.Close();
                con = null;
            }
            return answer;
        }
        /// <summary>
        /// Returns the transportation plans joined with their route names. It also fills two maps
        /// keyed by plan uid as text. objects holds comma-separated object names. times holds
        /// comma-separated departure times in HH:mm, shifted by sub hours. Plans with no objects
        /// are deleted from fm_transportations, marked Deleted in the returned table, and get no
        /// map entries.
        /// </summary>
        public DataTable getAllTransportations(out Dictionary<string, string> objects, out Dictionary<string, string> times, TimeSpan sub)
        {
            objects = new Dictionary<string, string>();
            times = new Dictionary<string, string>();
            DataTable answer = new DataTable();

            MySqlConnection con = null;
            try
            {
                con = new MySqlConnection(fmServer.getConnectionString());
                con.Open();
                string query = "select t.uid, r.uid as 'id_route', r.name as 'Номер маршрута', t.rate as 'Норма перевозок', t.start_time as 'Начало действия', t.stop_time as 'Конец действия' from fm_routes as r,fm_transportations as t where r.uid=t.id_route order by r.name asc";
                DataTable result = new DataTable();
                MySqlDataAdapter adapter = new MySqlDataAdapter(query, con);
                adapter.Fill(result);
                // delrows counts the rows kept so far and indexes result.Select(), which returns
                // only non-deleted rows. After a row.Delete, the next live row moves into the same
                // index. Example: for rows A, B, C where B has no objects, i=0 takes A (delrows
                // becomes 1). i=1 takes B and deletes it. i=2 takes C, which is now at index 1.
                int delrows = 0;
                DateTime d = DateTime.Now.ToUniversalTime();
                // k first holds the local UTC offset in hours, then sub minus that offset.
                // Example: an offset of +3 and sub of 5 hours give k = 2.
                double k = (d.ToLocalTime() - d).TotalHours;
                k = sub.TotalHours - k;
                for (int i = 0; i < result.Rows.Count; i++)
                {
                    string objs = "";
                    MySqlCommand cmd = new MySqlCommand("", con);
                    DataRow row = result.Select()[delrows];
                    cmd.CommandText = "select o.name from fm_transportations as t, fm_transpobjects as ot, fm_object as o where o.uid=ot.id_object and t.uid = ot.id_transp and t.uid=" + row["uid"].ToString();
                    MySqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                        objs += reader[0].ToString() + ", ";
                    reader.Close();
                    // A plan with no linked object names is removed from the database at once and
                    // skipped. Reading the list therefore also purges such plans.
                    if (objs == "")
                    {
                        cmd.CommandText = "delete from fm_transportations where uid=" + row["uid"].ToString();
                        cmd.ExecuteNonQuery();
                        row.Delete();
                        continue;
                    }
                    else
                    {
                        // Drops the trailing ", " left by the loop.
                        if (objs.Length >= 2)
                            objs = objs.Remove(objs.Length - 2);
                        objects.Add(row["uid"].ToString(), objs);
                        delrows++;
                    }
                    cmd.CommandText = "select `time` from fm_transpflights where id_transp=" + row["uid"].ToString();
                    reader = cmd.ExecuteReader();
                    objs = string.Empty;
                    while (reader.Read())
                    {
                        // DateTime.Parse without a zone yields an Unspecified kind, which
                        // ToLocalTime treats as UTC and so adds the local offset. Adding k then
                        // leaves a net shift of sub. Example: stored 06:00 with offset +3 and k 2
                        // becomes 09:00, then 11:00, which is 06:00 plus 5 hours.
                        d = DateTime.Parse(reader[0].ToString());
                        d = d.ToLocalTime();
                        d = d.AddHours(k);
                        objs += d.ToString("HH:mm") + ", ";
                    }
                    reader.Close();
                    if (objs.Length >= 2)
                        objs = objs.Remove(objs.Length - 2);
                    // Every kept plan gets a times entry, which is empty when it has no flights.
                    times.Add(row["uid"].ToString(), objs);
                }
                if (result != null)
                    answer = result;
            }
            catch (Exception ex)
            {
                // On error, the maps keep whatever was added before the failure, while the table
                // is replaced by an empty one.
                fmServer.OnError(ex);
                answer = new DataTable();
            }
            finally
            {
                con.Close();
                con = null;
            }
            return answer;
        }
        #endregion
        #region Маршруты и перевозчики
        /// <summary>
        /// Returns the carrier linked to the route, or a freshly constructed fmCarrierClass when
        /// the route has no carrier or an error occurs. Only the first matching row is read.
        /// </summary>
        public fmCarrierClass getRoutesCarrier(long id_route)
        {
            fmCarrierClass answer = new fmCarrierClass();
            MySqlConnection con = null;
            try
            {
                con = new MySqlConnection(fmServer.getConnectionString());
                con.Open();
                MySqlCommand cmd = new MySqlCommand("", con);
                cmd.CommandText =
                    "select c.* from fm_carrier as c, fm_routes as r, fm_carrierroutes as cr where cr.id_carrier=c.uid and cr.id_route=r.uid and r.uid=" +
                    id_route;
                MySqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    // Columns are read by position from c.*, so this relies on fm_carrier's column
                    // order being uid, name, phone, description. The direct (long) cast needs the
                    // value boxed as a 64-bit integer; otherwise InvalidCastException goes to the
                    // catch.
                    answer.uid = (long)reader[0];
                    answer.name = reader[1].ToString();
                    answer.phone = reader[2].ToString();
                    answer.description = reader[3].ToString();
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                answer = new fmCarrierClass();
            }
            finally
            {
                con.Close();
                con = null;
            }
            return answer;
        }
        #endregion
        #region Маршруты и объекты
        #region Транспортировки
        /// <summary>
        /// Saves a plan and, on success, raises OnNeedAddRouteEvent for each of its objects known
        /// to AllGroups. Each event passes the route stamped with the plan's period and flights.
        /// Returns null or the save error. If the route cannot be loaded, it returns a not-found
        /// message, although the plan was already saved at that point.
        /// </summary>
        public string saveTransp(fmTransportationsClass transp)
        {
            string answer = transp.save();
            if (answer == null)
            {
                try
                {
                    fmRouteClass route = fmRouteClass.load(transp.id_route);
                    if (route == null)
                        return "Маршрут не найден";
                    for (int i = 0; i < transp.objectsId.Count; i++)
                    {
                        if (OnNeedAddRouteEvent != null)
                        {
                            fmObject o = AllGroups.getObject(transp.objectsId[i]);
                            if (o == null)
                                continue;
                            // The same route instance is reused, and its times and start_times are
                            // set to the plan's values before each event.
                            route.startTime = Convert.ToDateTime(transp.start_time);
                            route.endTime = Convert.ToDateTime(transp.stop_time);
                            route.start_times = transp.flights;
                            OnNeedAddRouteEvent(o, route);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures while notifying are only reported and leave the returned value as
                    // it was after the save.
                    fmServer.OnError(ex);
                }
            }
            return answer;
        }
        public fmTransportationsClass getTransp(long uid)
        {
            return fmTransportationsClass.load(uid);
        }
        /// <summary>
        /// Updates a plan, then notifies listeners by comparing the object list before and after.
        /// The old plan must be loaded before update() runs so the comparison sees the previous
        /// list. Example: with before {1, 2} and after {2, 3}, object 2 gets an update event with
        /// false, 3 gets an add event, and 1 gets an update event with true.
        /// </summary>
        public string updateTransp(fmTransportationsClass transp)
        {
            fmTransportationsClass before = fmTransportationsClass.load(transp.uid);
            string answer = transp.update();
            if (answer == null)
            {
                try
                {
                    fmRouteClass route = fmRouteClass.load(transp.id_route);
                    if (route == null)
                        return "Маршрут не найден";
                    for (int i = 0; i < transp.objectsId.Count; i++)
                    {
                        // Objects already on the plan get the update event with the new period and
                        // flights, while objects new to it get the add event.
                        if (before.objectsId.Contains(transp.objectsId[i]))
                        {
                            if (OnNeedUpdateRouteEvent != null)
                            {
                                fmObject o = AllGroups.getObject(transp.objectsId[i]);
                                if (o == null)
                                    continue;
                                route.startTime = Convert.ToDateTime(transp.start_time);
                                route.endTime = Convert.ToDateTime(transp.stop_time);
                                route.start_times = transp.flights;
                                OnNeedUpdateRouteEvent(o, route, false);
                            }
                        }
                        else
                        {
                            if (OnNeedAddRouteEvent != null)
                            {
                                fmObject o = AllGroups.getObject(transp.objectsId[i]);
                                if (o == null)
                                    continue;
                                route.startTime = Convert.ToDateTime(transp.start_time);
                                route.endTime = Convert.ToDateTime(transp.stop_time);
                                route.start_times = transp.flights;
                                OnNeedAddRouteEvent(o, route);
                            }
                        }
                    }
                    // The second pass covers objects that were on the plan before but are no
                    // longer. They get the update event with true, on the route loaded for the new
                    // id_route.
                    for (int i = 0; i < before.objectsId.Count; i++)
                    {
                        if (!transp.objectsId.Contains(before.objectsId[i]))
                        {
                            if (OnNeedUpdateRouteEvent != null)
                            {
                                fmObject o = AllGroups.getObject(before.objectsId[i]);
                                if (o != null)
                                    OnNeedUpdateRouteEvent(o, route, true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    fmServer.OnError(ex);
                }
            }
            return answer;
        }
        /// <summary>
        /// The plan is loaded before deletion so its route id and object list are still available
        /// for the removal events. Returns the delete result; notification errors are only
        /// reported.
        /// </summary>
        public string delTransp(long uid)
        {
            fmTransportationsClass transp = fmTransportationsClass.load(uid);
            string answer = fmTransportationsClass.delete(uid);
            if (answer == null)
            {
                try
                {
                    fmRouteClass route = fmRouteClass.load(transp.id_route);
                    // When the route cannot be loaded, no event is raised and the delete result is
                    // still returned.
                    if (route != null)
                    {
                        for (int i = 0; i < transp.objectsId.Count; i++)
                        {
                            if (OnNeedUpdateRouteEvent != null)
                            {
                                fmObject o = AllGroups.getObject(transp.objectsId[i]);
                                if (o == null)
                                    continue;
                                OnNeedUpdateRouteEvent(o, route, true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    fmServer.OnError(ex);
                }
            }
            return answer;
        }
        /// <summary>
        /// Returns uids of objects in AllGroups that are not assigned to any other plan whose
        /// period overlaps this plan's period. The plan's own uid is excluded, so editing a plan
        /// does not count its own objects as busy.
        /// </summary>
        public List<long> getTranspObjDate(fmTransportationsClass transp)
        {
            List<long> answer = new List<long>();
            MySqlConnection con = null;
            try
            {
                con = new MySqlConnection(fmServer.getConnectionString());
                con.Open();
                MySqlCommand cmd = new MySqlCommand("", con);
                // AND binds tighter than OR. The four conditions match an existing period
                // containing the new stop, containing the new start, lying inside the new period,
                // or enclosing it. Bounds are closed, so touching ends count as overlap. Example:
                // existing 1–10 and new 5–15 match the second condition, since 1 <= 5 and 10 >= 5.
                cmd.CommandText = "select uid from fm_transportations where start_time<=@stop and stop_time>=@stop or start_time<=@start and stop_time>=@start or start_time>=@start and stop_time<=@stop or start_time<=@start and stop_time>=@stop";
                cmd.Parameters.AddWithValue("@start", transp.start_time);
                cmd.Parameters.AddWithValue("@stop", transp.stop_time);
                MySqlDataReader reader = cmd.ExecuteReader();
                List<long> r = new List<long>();
                while (reader.Read())
                {
                    if ((long)reader[0] != transp.uid)
                        r.Add((long)reader[0]);
                }
                reader.Close();
                List<long> busyObjects = new List<long>();
                for (int i = 0; i < r.Count; i++)
                {
                    // One query per overlapping plan runs on the same command, and busyObjects
                    // keeps each object id once.
                    cmd.CommandText = string.Format("select id_object from fm_transpobjects where id_transp={0}", r[i]);
                    reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        long q = (long)reader[0];
                        if (!busyObjects.Contains(q))
                            busyObjects.Add(q);
                    }
                    reader.Close();
                }
                // Free objects are taken from the client's in-memory groups rather than the
                // database. Objects absent from AllGroups are never returned.
                for (int i = 0; i < AllGroups.Groups.Count; i++)
                {
                    for (int j = 0; j < AllGroups.Groups[i].fmObjects.Count; j++)
                    {
                        if (!busyObjects.Contains(AllGroups.Groups[i].fmObjects[j].Uid))
                            answer.Add(AllGroups.Groups[i].fmObjects[j].Uid);
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                answer = new List<long>();
            }
            finally
            {
                con.Close();
                con = null;
            }
            return answer;
        }

        #endregion
        #endregion
        #region Для WebFM
        /// <summary>
        /// Maps route uid to route name for all routes. On error, it returns the entries added
        /// before the failure.
        /// </summary>
        public Dictionary<long, string> getRoutesInfo()
        {
            Dictionary<long, string> res = new Dictionary<long, string>();
            MySqlConnection con = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                con.Open();
                DataTable dt = new DataTable();
                // using disposes the adapter, while the connection itself is closed in finally.
                using (MySqlDataAdapter da = new MySqlDataAdapter("select uid,name from fm_routes", con))
                {
                    da.Fill(dt);
                }
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    res.Add(Convert.ToInt64(dt.Rows[i]["uid"]), dt.Rows[i]["name"].ToString());
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                con.Close();
                con = null;
            }
            return res;
        }
        /// <summary>
        /// Reads every route uid and loads each full route through fmRouteClass.load, dropping any
        /// that load as null. The connection here only serves the uid list.
        /// </summary>
        public List<fmRouteClass> getRoutes()
        {
            List<fmRouteClass> res = new List<fmRouteClass>();
            MySqlConnection con = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                con.Open();
                MySqlDataAdapter adapter = new MySqlDataAdapter("select uid from fm_routes", con);
                DataTable t = new DataTable();
                adapter.Fill(t);
                for (int i = 0; i < t.Rows.Count; i++)
                {
                    fmRouteClass o = fmRouteClass.load(Convert.ToInt64(t.Rows[i]["uid"]));
                    if (o != null)
                        res.Add(o);
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                con.Close();
                con = null;
            }
            return res;
        }
        /// <summary>
        /// Builds the route report for each object in turn over one shared open connection, passed
        /// by ref to fmReportsClass.getRouteReport. Results are concatenated in object order. Start
        /// and elapsed time go to the action log; on error, the rows collected so far are returned.
        /// </summary>
        public List<fmRouteReportInfo> getRouteReport(List<fmObject> obj, DateTime first, DateTime second)
        {
            List<fmRouteReportInfo> answer = new List<fmRouteReportInfo>();
            MySqlConnection con = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                onAction("Получение отчета по маршрутам");
                string objsName = "";
                for (int i = 0; i < obj.Count; i++)
                {
                    objsName += obj[i].Name + ", ";
                }
                // Format indices 1, 2, 0 put the period first and the object names, with their
                // trailing ", ", last.
                string legend = string.Format("Получение отчета по маршрутам. Since {1} to {2}. Objects: {0}", objsName, first, second);
                addToLogAction(string.Format("Начало выполнения: {0}.", legend));
                // The logged duration covers opening the connection and all per-object reports.
                DateTime dReport = DateTime.Now;
                con.Open();
                fmReportsClass reports = new fmReportsClass();
                for (int i = 0; i < obj.Count; i++)
                {
                    List<fmRouteReportInfo> objAnswer = reports.getRouteReport(obj[i], first, second, ref con);
                    if (objAnswer.Count > 0)
                        answer.AddRange(objAnswer);
                }
                DateTime dReport2 = DateTime.Now;
                addToLogAction(string.Format("{0}. Time: {1}", legend, dReport2 - dReport));
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                con.Close();
                con = null;
            }
            return answer;
        }
        /// <summary>
        /// Runs the route point visit report for all sources in a single call to fmReportsClass, on
        /// a freshly opened connection. On error, it reports the exception and returns an empty
        /// list.
        /// </summary>
        public List<fmRoutePointInfo> getRoutePointReport(List<fmSourceforRoutePointReport> src, DateTime first, DateTime second)
        {
            onAction("Получение отчета по посещению точек маршрутов");
            string objsName = "";
            // Only each source's direction goes into the log legend.
            for (int i = 0; i < src.Count; i++)
            {
                objsName += src[i].direction + ", ";
            }
            string legend = string.Format("Получение отчета по посещению точек маршрутов. Since {1} to {2}. Objects: {0}", objsName, first, second);
            addToLogAction(string.Format("Начало выполнения: {0}.", legend));
            DateTime dReport = DateTime.Now;
            List<fmRoutePointInfo> answer = new List<fmRoutePointInfo>();
            MySqlConnection con = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                fmReportsClass reports = new fmReportsClass();
                con.Open();
                DateTime dReport2 = DateTime.Now;
                answer = reports.getRoutePointReport(src, first, second, ref con);
                addToLogAction(string.Format("{0}. Time: {1}", legend, dReport2 - dReport));
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
                con.Close();
                con = null;
            }
            return answer;
        }
        #endregion
        /// <summary>
        /// Runs a caller-supplied select on the instance's shared Connection after checkConnect.
        /// Any exception is swallowed, and the table is returned as filled so far, possibly empty.
        /// The shared connection is not closed here.
        /// </summary>
        public DataTable executeSelectQuery(string query)
        {
            DataTable t = new DataTable();
            try
            {
                checkConnect();
                MySqlDataAdapter adapter = new MySqlDataAdapter(query, this.Connection);
                adapter.Fill(t);
            }
            catch
            {
            }
            return t;
        }
    }
}
