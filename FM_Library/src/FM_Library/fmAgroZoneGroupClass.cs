/*
 * Keeps one agro zone group row from fm_agrozonegroup in memory and maps it to and from the
 * database: save inserts a row and takes back its generated uid, load reads the row by Uid and can
 * fill Zones, update rewrites name and user group, and delete removes the group with its zones and
 * their points. Each database method opens its own connection, passes any exception to
 * fmServer.OnError and returns its message, or null on success, closing the connection in every
 * case. The other methods search, edit or sum the in-memory Zones list without touching the
 * database.
 */
namespace FM_Library
{
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections.Generic;
    using System.Data;

    [Serializable]
    public class fmAgroZoneGroupClass
    {
        public List<fmAgroZone> Zones = new List<fmAgroZone>();
        /// <summary>
        /// Stays -1 until load reads the stored value or a caller sets it; save and update write
        /// whatever value it holds.
        /// </summary>
        public long userGroupId = -1L;
        public long Uid;
        public string Name;
        public string save()
        {
            string retError = null;
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                MySqlCommand command = new MySqlCommand("", connection);
                if (Name != "")
                    command.CommandText = string.Format("insert into fm_agrozonegroup(name,usergroup) values(@name,{0})", userGroupId);
                command.Parameters.AddWithValue("@name", Name);
                connection.Open();
                command.ExecuteNonQuery();
                // LAST_INSERT_ID is per connection, so it must run on this same open connection to
                // return the uid of the row just inserted.
                command.CommandText = "select LAST_INSERT_ID()";
                long id = Convert.ToInt64(command.ExecuteScalar());
                Uid = id;
            }
            catch (Exception exception)
            {
                fmServer.OnError(exception);
                retError = exception.Message;
            }
            finally
            {
                connection.Close();
            }
            return retError;
        }

        public string load(bool loadZones, List<long> companyUserGroupUids)
        {
            string retError = null;
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                connection.Open();
                MySqlDataAdapter adapter = new MySqlDataAdapter(string.Format("select * from fm_agrozonegroup where uid={0}", Uid), connection);
                DataTable data = new DataTable();
                adapter.Fill(data);
                // The not-found message is returned from inside try, so finally still closes the
                // connection.
                if (data.Rows.Count == 0) return "Группа агрозон не найдена";
                Name = data.Rows[0]["name"].ToString();
                userGroupId = Convert.ToInt64(data.Rows[0]["usergroup"]);
                if (loadZones)
                {
                    // Zones is replaced only when loadZones is true; otherwise the list from
                    // before the call is kept.
                    Zones = new List<fmAgroZone>();
                    MySqlDataAdapter adapter2 = new MySqlDataAdapter(string.Format("select uid from fm_agrozone where zonegroupid={0}", Uid), connection);
                    DataTable data2 = new DataTable();
                    adapter2.Fill(data2);
                    for (int i = 0; i < data2.Rows.Count; i++)
                    {
                        long id = Convert.ToInt64(data2.Rows[i]["uid"]);
                        fmAgroZone zone = new fmAgroZone();
                        zone.Uid = id;
                        // Each zone reads its own data over this shared open connection; a zone is
                        // kept only if its load returned null and its UserGroupId is in
                        // companyUserGroupUids, so failed or foreign zones are silently left out.
                        if (zone.load(ref connection, false) == null)
                            if (companyUserGroupUids.Contains(zone.UserGroupId))
                                Zones.Add(zone);
                    }
                }
            }
            catch (Exception exception)
            {
                fmServer.OnError(exception);
                retError = exception.Message;
            }
            finally
            {
                connection.Close();
            }
            return retError;
        }

        
        public string delete()
        {
            string retError = null;
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                MySqlCommand command = new MySqlCommand("", connection);
                command.CommandText = string.Format("delete from fm_agrozonegroup where uid={0}", Uid);
                connection.Open();
                command.ExecuteNonQuery();
                // Points must go before the zones, because the subquery finds them through
                // fm_agrozone rows that the next statement deletes; the statements run one by one,
                // so an exception midway leaves the earlier deletes applied.
                command.CommandText = string.Format("delete from fm_agropoint where agrozoneid in (select uid from fm_agrozone where zonegroupid={0})", Uid);
                command.ExecuteNonQuery();
                command.CommandText = string.Format("delete from fm_agrozone where zonegroupid={0}", Uid);
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                fmServer.OnError(exception);
                retError = exception.Message;
            }
            finally
            {
                connection.Close();
            }
            return retError;
        }
        

        public string update()
        {
            string retError = null;
            MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                MySqlCommand command = new MySqlCommand("", connection);
                connection.Open();
                command.CommandText = string.Format("update fm_agrozonegroup set name=@name,usergroup={1} where uid={0}", Uid, userGroupId);
                command.Parameters.AddWithValue("@name", Name);
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                fmServer.OnError(exception);
                retError = exception.Message;
            }
            finally
            {
                connection.Close();
            }
            return retError;
        }
        
        /// <summary>
        /// Linear search returning the first zone whose Uid matches, or null when none does.
        /// </summary>
        public fmAgroZone getZone(long zoneId)
        {
            fmAgroZone currentZone = null;
            for (int i = 0; i < Zones.Count; i++)
            {
                if (Zones[i].Uid == zoneId)
                {
                    currentZone = Zones[i];
                    break;
                }
            }
            return currentZone;
        }

        /// <summary>
        /// Only the first matching zone is removed; the loop stops there, so any later entry with
        /// the same Uid stays in the list.
        /// </summary>
        public void removeZone(long zoneId)
        {
            for (int i = 0; i < Zones.Count; i++)
            {
                if (Zones[i].Uid == zoneId)
                {
                    Zones.Remove(Zones[i]);
                    break;
                }
            }
        }

        public bool containsZone(long zoneId)
        {
            bool ret = false;
            for (int i = 0; i < Zones.Count; i++)
            {
                if (Zones[i].Uid == zoneId)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Sums the areas of the zones now in memory, giving 0 for an empty list; zones left out by
        /// load are not counted.
        /// </summary>
        public double getSquare()
        {
            double ret = 0;
            for (int i = 0; i < Zones.Count; i++)
            {
                ret += Zones[i].getSquare();
            }
            return ret;
        }


        /// <summary>
        /// Returns Name, which is null until load, or a caller, sets it.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }        
    }
}
