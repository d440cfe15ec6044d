/*
 * Keeps a carrier's name, phone and description in fm_carrier, its vehicle ids in
 * fm_carrierobjects and its route ids in fm_carrierroutes, all joined on the carrier's uid. Each
 * method opens its own connection from fmServer.getConnectionString and closes it in finally, so
 * callers never pass a connection. save, update and delete return null on success, or one fixed
 * connection-error message after fmServer.OnError logs the exception. load returns an empty
 * instance on failure. Because the link tables use the carrier key, save has to find the new key
 * before it writes any links, and update replaces all links in one pass.
 */
namespace FM_Library
{
    using System;
    using System.Collections.Generic;
    using MySql.Data.MySqlClient;

    [Serializable]
    public class fmCarrierClass
    {
        public string name = "";
        public string phone = "";
        public string description = "";

        /// <summary>
        /// Key in fm_carrier. save finds the new key only into a local variable and leaves this
        /// field unchanged, so update works from a uid set by load or by the caller.
        /// </summary>
        public long uid;

        /// <summary>
        /// Vehicle ids linked through fm_carrierobjects, while routesId below holds route ids
        /// linked through fm_carrierroutes; both are written one row per entry.
        /// </summary>
        public List<long> objectsId = new List<long>();
        public List<long> routesId = new List<long>();

        // методы

        /// <summary>
        /// Сохраняет информацию о перевозчике в базу
        /// </summary>
        public string save()
        {
            string result = null;

            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();

                // A single command object carries every statement in this method; only its text
                // and parameters change between runs.
                MySqlCommand command = new MySqlCommand("", conn);
                command.CommandText =
                    "insert into fm_carrier (name, phone, description) values(@name,@phone,@description)";
                command.Parameters.AddWithValue("@name", name);
                command.Parameters.AddWithValue("@phone", phone);
                command.Parameters.AddWithValue("@description", description);
                command.ExecuteNonQuery();

                // определяем номер перевозчика
                command.CommandText = "select max(uid) from fm_carrier where name=@name";
                // The new key is taken as the highest uid among rows with this name, still using
                // the bound @name. For example, if carriers 4 and 9 are both named "X", the lookup
                // after inserting 9 gives 9.
                MySqlDataReader reader = command.ExecuteReader();
                reader.Read();
                long carrierId = Convert.ToInt64(reader[0]);
                reader.Close();
                // The parameters are cleared so that the link inserts below, whose values are
                // formatted straight into the text, carry no leftover parameters.
                command.Parameters.Clear();

                // записываем ТС
                for(int i = 0; i < objectsId.Count; i++)
                {
                    // One insert runs per vehicle id, so an empty list writes no link rows. Routes
                    // follow the same pattern below.
                    command.CommandText = string.Format(
                        "insert into fm_carrierobjects (id_carrier, id_object) values({0},{1})",
                        carrierId, objectsId[i]);
                    command.ExecuteNonQuery();
                }

                // записываем маршруты
                for(int i = 0; i < routesId.Count; i++)
                {
                    command.CommandText = string.Format(
                        "insert into fm_carrierroutes (id_carrier, id_route) values({0},{1})",
                        carrierId, routesId[i]);
                    command.ExecuteNonQuery();
                }
            }
            catch(Exception Exc)
            {
                fmServer.OnError(Exc);
                result = "Ошибка подключения к базе";
            }
            finally
            {
                conn.Close();
            }

            return result;
        }

        /// <summary>
        /// Загружает информацию о перевозчике из базы
        /// </summary>
        public static fmCarrierClass load(long uid)
        {
            // Static: reads the main row, then the two link lists, each with its own reader on one
            // connection. The result of reader.Read() is not checked, so when no row matches,
            // reader[0] throws and the catch returns an empty instance with uid 0.
            fmCarrierClass result = new fmCarrierClass();
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();

                MySqlCommand command = new MySqlCommand("", conn);
                command.CommandText = string.Format(
                    "select name, phone, description from fm_carrier where uid='{0}'", uid);
                MySqlDataReader reader = command.ExecuteReader();
                reader.Read();

                // uid is set only after the row read has worked, so a failed lookup never returns
                // the requested key.
                result.uid = uid;
                result.name = reader[0].ToString();
                result.phone = reader[1].ToString();
                result.description = reader[2].ToString();
                reader.Close();

                command.CommandText = string.Format(
                    "select id_object from fm_carrierobjects where id_carrier={0}", uid);
                reader = command.ExecuteReader();
                List<long> objects = new List<long>();
                while(reader.Read())
                    objects.Add(Convert.ToInt64(reader[0]));
                reader.Close();
                // The link lists are replaced, not appended to, so ids from the fresh instance's
                // defaults never mix with stored ones.
                result.objectsId = objects;

                command.CommandText = string.Format(
                    "select id_route from fm_carrierroutes where id_carrier={0}", uid);
                reader = command.ExecuteReader();
                List<long> routes = new List<long>();
                while(reader.Read())
                    routes.Add(Convert.ToInt64(reader[0]));
                reader.Close();
                result.routesId = routes;
            }
            catch(Exception Exc)
            {
                fmServer.OnError(Exc);
                // The instance is replaced here so that a half-filled carrier is never returned
                // when a later query fails.
                result = new fmCarrierClass();
            }
            finally
            {
                conn.Close();
            }

            return result;
        }

        /// <summary>
        /// Обновляет информацию о перевозчике в базе
        /// </summary>
        public string update()
        {
            // Overwrites the main row by uid, then deletes and re-inserts both link sets, so the
            // stored links end up matching the lists exactly. For example, stored routes {1,2}
            // with routesId {2,5} leave {2,5}.
            string result = null;
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();

                MySqlCommand command = new MySqlCommand("", conn);
                command.CommandText = string.Format(
                    "update fm_carrier set name=@name, phone=@phone, description=@description where uid={0}",
                    uid);
                command.Parameters.AddWithValue("@name", name);
                command.Parameters.AddWithValue("@phone", phone);
                command.Parameters.AddWithValue("@description", description);
                command.ExecuteNonQuery();
                // The parameters are cleared before the link statements, which carry their values
                // in the text.
                command.Parameters.Clear();

                // ТС
                command.CommandText = string.Format(
                    "delete from fm_carrierobjects where id_carrier={0}",
                    uid);
                command.ExecuteNonQuery();
                for(int i = 0; i < objectsId.Count; i++)
                {
                    command.CommandText = string.Format(
                        "insert into fm_carrierobjects (id_carrier, id_object) values('{0}','{1}')",
                        uid, objectsId[i]);
                    command.ExecuteNonQuery();
                }

                // маршруты
                command.CommandText = string.Format(
                    "delete from fm_carrierroutes where id_carrier={0}",
                    uid);
                command.ExecuteNonQuery();
                for(int i = 0; i < routesId.Count; i++)
                {
                    command.CommandText = string.Format(
                        "insert into fm_carrierroutes (id_carrier, id_route) values('{0}','{1}')",
                        uid, routesId[i]);
                    command.ExecuteNonQuery();
                }
            }
            catch(Exception Exc)
            {
                fmServer.OnError(Exc);
                result = "Ошибка подключения к базе";
            }
            finally
            {
                conn.Close();
            }

            return result;
        }

        /// <summary>
        /// Удаляет информацию о перевозчике из базы
        /// </summary>
        public static string delete(long uid)
        {
            // Static and keyed only by the uid argument. It deletes the main row first, then both
            // link sets. A uid that matches nothing still returns null.
            string result = null;
            MySqlConnection conn = null;
            try
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();

                MySqlCommand command = new MySqlCommand("", conn);

                command.CommandText = string.Format(
                    "delete from fm_carrier where uid={0}",
                    uid);
                command.ExecuteNonQuery();

                command.CommandText = string.Format(
                    "delete from fm_carrierobjects where id_carrier={0}",
                    uid);
                command.ExecuteNonQuery();

                command.CommandText = string.Format(
                    "delete from fm_carrierroutes where id_carrier={0}",
                    uid);
                command.ExecuteNonQuery();
            }
            catch(Exception Exc)
            {
                fmServer.OnError(Exc);
                result = "Ошибка подключения к базе";
            }
            finally
            {
                conn.Close();
            }

            return result;
        }
    }
}
