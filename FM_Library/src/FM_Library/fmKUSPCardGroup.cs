/*
 * Loads, saves, updates and deletes a named card group in MySQL, together with the set of card
 * type ids linked to it. The group row lives in fm_kuspcard_group and its type links in
 * fm_kuspcard_group_types, both keyed by the group uid. Each instance method reports failure by
 * logging the exception through fmServer.OnError and returning its message, and returns null on
 * success. The static helpers read kusp.cfg and the full type table once, then either build every
 * group from it or return the types that no group uses yet.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MySql.Data.MySqlClient;
using System.Data;
using System.Windows.Forms;


namespace FM_Library
{
    [Serializable]
    public class fmKUSPCardGroup
    {
       /// <summary>
       /// Stays 0 until load or save assigns it; update and delete use it as the row key and act on
       /// whatever value it holds.
       /// </summary>
       public long uid = 0L;

    public string name;
       
        // Показывать ли на карте или нет
        public bool showOnMap = true;
       // Типы от URND - типы у которых поле tp_uid - не пустое.
       public Hashtable cardTypes = new Hashtable();
       /// <summary>
       /// Stored in the ico_num column. It keeps the default 1 when load cannot convert that
       /// column.
       /// </summary>
       public int icon_num = 1;

       /// <summary>
       /// grpUid selects the group row, and allTypes supplies the display text for each linked type
       /// id. The connection must already be usable, because nothing here opens it.
       /// </summary>
       public string load(Int64 grpUid, ref MySqlConnection conn, Hashtable allTypes)
        {
            string Result = null;
            try
            {
                // Set before the query so the not-found message can include the id. The object
                // carries the requested id even when no row exists.
                uid = grpUid;
                using (MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select * from fm_kuspcard_group where uid={0}", grpUid), conn))
                {
                    DataTable d = new DataTable();
                    da.Fill(d);
                    if (d.Rows.Count == 0)
                        return ("Группа не найдена (" + uid.ToString() + ")");

                    name = d.Rows[0]["name"].ToString();
                    try
                    {
                        // A null or non-numeric ico_num is swallowed here, so icon_num keeps its
                        // previous value instead of failing the whole load.
                        icon_num = Convert.ToInt32(d.Rows[0]["ico_num"]);
                    }
                    catch { }
                }
                using (MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select * from fm_kuspcard_group_types where uid={0}", grpUid), conn))
                {
                    DataTable d = new DataTable();
                    da.Fill(d);
                    // The set is replaced on each load rather than merged, so types from an
                    // earlier load do not linger.
                    cardTypes = new Hashtable();
                    foreach (DataRow dr in d.Rows)
                    {
                        int tp_uid = Convert.ToInt32(dr["tp_uid"]);
                        // Links to ids missing from allTypes are dropped. For example, with
                        // allTypes {1,2} and link rows 1 and 3, cardTypes ends up holding only key
                        // 1.
                        if (allTypes.ContainsKey(tp_uid))
                            cardTypes[tp_uid] = allTypes[tp_uid].ToString();
                    }

                }
            }
            catch (Exception exc)
            {
                Result = exc.Message;
                fmServer.OnError(exc);
            }
            return Result;
        }

        /// <summary>
        /// Always inserts a new group row and assigns the generated uid, even if uid was already
        /// set; update is the method that changes an existing row.
        /// </summary>
        public string save(ref MySqlConnection conn)
        {
            string Result = null;
            try
            {
                string sql = string.Format("insert into fm_kuspcard_group(name,ico_num) values(@name,{0})", icon_num);
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@name", name ?? "");
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                cmd.CommandText = "select LAST_INSERT_ID()";
                // LAST_INSERT_ID is per connection, so it has to run on the same connection
                // directly after the insert to get this group's key.
                Int64 rt = Convert.ToInt64(cmd.ExecuteScalar());
                uid = rt;
                // Each key becomes one link row under the new uid; the display strings held as
                // values are not stored.
                foreach(DictionaryEntry de in cardTypes)
                {
                    sql = string.Format("insert into fm_kuspcard_group_types(uid,tp_uid) values({0},{1})", uid, de.Key);
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception exc)
            {
                Result = exc.Message;
                fmServer.OnError(exc);
            }
            return Result;
        }

        /// <summary>
        /// Removes the group row and then its type links, both matched by the current uid.
        /// </summary>
        public string delete(ref MySqlConnection conn)
        {
            string Result = null;
            try
            {
                string sql = string.Format("delete from fm_kuspcard_group where uid={0}", uid);
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "delete from fm_kuspcard_group_types where uid=" + uid.ToString();
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                Result = exc.Message;
                fmServer.OnError(exc);
            }
            return Result;
        }

        /// <summary>
        /// Rewrites the name and icon, then replaces the links by deleting all of them and
        /// inserting one per current key. This lets keys that were removed from cardTypes disappear
        /// from the table.
        /// </summary>
        public string update(ref MySqlConnection conn)
        {
            string Result = null;
            try
            {
                string sql = string.Format("update fm_kuspcard_group set name=@name,ico_num={1} where uid={0}", uid,icon_num);
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@name", name ?? "");
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                cmd.CommandText = "delete from fm_kuspcard_group_types where uid=" + uid.ToString();
                cmd.ExecuteNonQuery();

                foreach (DictionaryEntry de in cardTypes)
                {
                    sql = string.Format("insert into fm_kuspcard_group_types(uid,tp_uid) values({0},{1})", uid, de.Key);
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception exc)
            {
                Result = exc.Message;
                fmServer.OnError(exc);
            }
            return Result;
        }

        //Внешние функции

        /// <summary>
        /// Все группы.
        /// </summary>
        static public List<fmKUSPCardGroup> getAllGroups(ref MySqlConnection conn)
        {
            List<fmKUSPCardGroup> list = new List<fmKUSPCardGroup>();

            // The configuration is read from kusp.cfg in the application startup folder on every
            // call, only to get the catalog passed to fmKUSPtype.getAllTypes.
            fmKUSPConfig kuspCfg = new fmKUSPConfig();
            kuspCfg.loadConfig(Application.StartupPath + "\\kusp.cfg");

            // The type table is loaded once and shared by every group load below.
            Hashtable types = fmKUSPtype.getAllTypes(ref conn, kuspCfg.baseCatalog);

            try
            {
                using (MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select uid from fm_kuspcard_group"), conn))
                {
                    DataTable d = new DataTable();
                    da.Fill(d);
                    foreach (DataRow dr in d.Rows)
                    {
                        Int64 uid = Convert.ToInt64(dr["uid"]);
                        fmKUSPCardGroup grp = new fmKUSPCardGroup();
                        // Groups whose load returns an error message are left out of the list
                        // rather than added half-filled.
                        if (grp.load(uid, ref conn, types) == null)
                            list.Add(grp);
                    }

                }
            }
            catch (Exception exc)
            {
                // On a query failure the groups gathered so far are still returned.
                fmServer.OnError(exc);
            }
            return list;
        }

        /// <summary>
        /// Доступные (незадействованные) типы карт.
        /// </summary>
        static public Hashtable getFreeCardTypes(ref MySqlConnection conn)
        {
            Hashtable tps = new Hashtable();

            fmKUSPConfig kuspCfg = new fmKUSPConfig();
            kuspCfg.loadConfig(Application.StartupPath + "\\kusp.cfg");


            Hashtable types = fmKUSPtype.getAllTypes(ref conn, kuspCfg.baseCatalog);

            try
            {
                using (MySqlDataAdapter da = new MySqlDataAdapter(string.Format("select distinct tp_uid from fm_kuspcard_group_types"), conn))
                {
                    DataTable d = new DataTable();
                    da.Fill(d);
                    // Holds every type id used by any group; the distinct query keeps each id
                    // once.
                    List<int> dbps = new List<int>();
                    foreach (DataRow dr in d.Rows)
                    {
                        int Type = Convert.ToInt32(dr["tp_uid"]);
                        dbps.Add(Type);
                    }
                    // Keeps only the types no group references. For example, with types {1,2,3}
                    // and links using 2, the result holds 1 and 3 with their display strings.
                    foreach(DictionaryEntry de in types)
                    {
                        int ck = Convert.ToInt32(de.Key);
                        if(!(dbps.Contains(ck)))
                            tps[ck] = de.Value.ToString();
                    }
                }
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
            }
            return tps;
        }

        
        /// <summary>
        /// Any code that renders a group as text shows its name; this is null until name is set.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
