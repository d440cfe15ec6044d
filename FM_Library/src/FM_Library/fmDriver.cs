/*
 * Stores a person record (name, phone, RFID tag, group, visibility flag, profession) in the MySQL
 * tables fm_drivers and fm_drivers_objects, using the connection the caller passes in. save and
 * update first refuse an RFID already held by another row. They then write the main row and call
 * saveObjects to rewrite the set of linked object uids. load reads both tables back into the
 * fields, and delete removes the row and then its links through an emptied list. Each public
 * persistence method returns null on success and an error text otherwise, handing exceptions to
 * fmServer.OnError instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace FM_Library
{
    /// <summary>
    /// Водитель
    /// </summary>
    [Serializable()]
    public class fmDriver
    {
        /// <summary>
        /// Row key in fm_drivers. save sets it from LAST_INSERT_ID, and load, update and delete all
        /// select by it, so it must be set before they are called.
        /// </summary>
        public long uid;
        public string fio;
        public string phone;
        /// <summary>
        /// Must be unique across fm_drivers: save and update return an error text instead of
        /// writing when another row already holds this value.
        /// </summary>
        public long rfid;
        /// <summary>
        /// Идентификатор группы, в которой находится водитель
        /// </summary>
        public long groupID;
        /// <summary>
        /// Uids of linked objects. saveObjects stores exactly this list, and load replaces it with
        /// a fresh list read from fm_drivers_objects.
        /// </summary>
        public List<long> objectsUid = new List<long>();
        /// <summary>
        /// Written to the visibletoall column as 0 or 1.
        /// </summary>
        public bool visibleToAll = false;

        /// <summary>
        /// Профессия
        /// 0 - Кондуктор
        /// 1 - Охранник
        /// 2 - Уборщик
        /// </summary>
        public int profId = -1;

        public fmDriver()
        {
            // The list is created again here, so every new instance starts with an empty link
            // list.
            objectsUid = new List<long>();
        }

        /// <summary>
        /// Сохранить идентификатор
        /// </summary>
        public string save(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            // Stays null when every step succeeds; a non-null value is the error shown to the
            // caller.
            string res = null;

            try
            {
                string vis = "0";
                if (visibleToAll)
                    vis = "1";

                MySql.Data.MySqlClient.MySqlCommand comm = new MySql.Data.MySqlClient.MySqlCommand("", conn);
                comm.CommandText = String.Format("select count(uid) from fm_drivers where rfid={0}", rfid);
                object res1 = comm.ExecuteScalar();
                // A null scalar skips the duplicate check and the insert goes ahead.
                if (res1 != null)
                {
                    long res_cnt = 0;
                    if (long.TryParse(res1.ToString(), out res_cnt))
                    {
                        if (res_cnt > 0)
                            return "Идентификатор с такой RFID-меткой уже существует.";
                    }
                }

                // Numbers are formatted into the SQL text, while name and phone go through
                // parameters, with null sent as an empty string.
                comm.CommandText = String.Format("insert into fm_drivers(fio,phone,rfid,groupid,visibletoall,prof) values" +
                "(@fio,@phone,{0},{1},{2},{3})", rfid, groupID, vis, profId);
                comm.Parameters.AddWithValue("@fio", fio ?? "");
                comm.Parameters.AddWithValue("@phone", phone ?? "");
                comm.ExecuteNonQuery();

                // LAST_INSERT_ID is tracked per connection in MySQL, so on this same connection it
                // returns the uid of the insert just made.
                comm.CommandText = "select LAST_INSERT_ID()";
                long uid = Convert.ToInt64(comm.ExecuteScalar());
                this.uid = uid;

                // If linking the objects fails, the fm_drivers row stays inserted and uid stays
                // set; the caller only receives the error text.
                res = saveObjects(ref conn);

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }

            return res;
        }

        /// <summary>
        /// Сохранить траспортные средства
        /// </summary>
        private string saveObjects(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            string res = null;
            try
            {
                // Links are replaced rather than merged: every row for uid is deleted and the
                // current list is reinserted, so an empty list leaves no links. A failure partway
                // keeps the rows inserted before it.
                MySql.Data.MySqlClient.MySqlCommand comm = new MySql.Data.MySqlClient.MySqlCommand("delete from fm_drivers_objects where uid=" + uid, conn);
                comm.ExecuteNonQuery();

                for (int i = 0; i < objectsUid.Count; i++)
                {
                    comm.CommandText = String.Format("insert into fm_drivers_objects(uid,obj_uid) values({0},{1})", uid, objectsUid[i]);
                    comm.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            return res;
        }

        /// <summary>
        /// Обновить идентификатор
        /// </summary>
        public string update(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            string res = null;
            try
            {
                string vis = "0";
                if (visibleToAll)
                    vis = "1";

                MySql.Data.MySqlClient.MySqlCommand comm = new MySql.Data.MySqlClient.MySqlCommand("", conn);
                // Excluding the record's own uid lets an unchanged tag pass. For example, uid 7
                // keeping rfid 100 is rejected only if some other row also has 100.
                comm.CommandText = String.Format("select count(uid) from fm_drivers where rfid={0} and uid not in ({1})", rfid, uid);
                object res1 = comm.ExecuteScalar();
                if (res1 != null)
                {
                    long res_cnt = 0;
                    if (long.TryParse(res1.ToString(), out res_cnt))
                    {
                        if (res_cnt > 0)
                            return "Идентификатор с такой RFID-меткой уже существует.";
                    }
                }


                // Placeholders are out of order: {3} is uid and {4} is profId.
                comm.CommandText = String.Format("update fm_drivers set fio=@fio,phone=@phone,rfid={0},groupid={1},visibletoall={2}," +
                    "prof={4} where uid={3}", rfid, groupID, vis, uid, profId);
                comm.Parameters.AddWithValue("@fio", fio ?? "");
                comm.Parameters.AddWithValue("@phone", phone ?? "");

                comm.ExecuteNonQuery();

                res = saveObjects(ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            return res;
        }

        /// <summary>
        /// Удалить
        /// </summary>
        public string delete(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            string res = null;

            try
            {
                MySql.Data.MySqlClient.MySqlCommand comm = new MySql.Data.MySqlClient.MySqlCommand("delete from fm_drivers where uid=" + uid, conn);
                comm.ExecuteNonQuery();
                // With the list cleared, saveObjects only runs its delete, so the links of this
                // uid are removed after the main row.
                objectsUid.Clear();
                res = saveObjects(ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            return res;
        }

        /// <summary>
        /// Загрузить идентификатор
        /// </summary>
        public string load(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            string res = null;
            try
            {
                String query = String.Format("select * from fm_drivers where uid={0}", uid);
                MySql.Data.MySqlClient.MySqlDataAdapter dap = new MySql.Data.MySqlClient.MySqlDataAdapter(query, conn);
                System.Data.DataTable dt = new System.Data.DataTable();
                dap.Fill(dt);

                // Returns a message instead of null when uid has no row, and leaves the fields
                // unchanged.
                if (dt.Rows.Count == 0)
                    return "Идентификатор не найден";

                fio = dt.Rows[0]["fio"].ToString();
                groupID = Convert.ToInt64(dt.Rows[0]["groupid"]);
                phone = dt.Rows[0]["phone"].ToString();
                rfid = Convert.ToInt64(dt.Rows[0]["rfid"]);
                
                visibleToAll = Convert.ToBoolean(dt.Rows[0]["visibletoall"]);

                profId = Convert.ToInt32(dt.Rows[0]["prof"]);

                dap.SelectCommand.CommandText = "select * from fm_drivers_objects where uid=" + uid;
                dt = new System.Data.DataTable();
                dap.Fill(dt);
                // A new list replaces the links held in memory, so after loading they match the
                // database exactly.
                objectsUid = new List<long>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    objectsUid.Add(Convert.ToInt64(dt.Rows[i]["obj_uid"]));
                }

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                res = e.Message;
            }
            return res;
        }

        /// <summary>
        /// Получить строковое название профессии по id
        /// </summary>
        public string getProfName()
        {
            // Any profId outside 0..2, including the default -1, gives an empty name.
            string pr = "";

            // 0 - Кондуктор
            if (profId == 0)
                pr = "Кондуктор";

            // 1 - Охранник
            if (profId == 1)
                pr = "Охранник";

            // 2 - Уборщик
            if (profId == 2)
                pr = "Уборщик";

            return pr;
        }


        public override string ToString()
        {
            // With no profession the format yields "N ()", and removing " ()" leaves "N"; with
            // profId 1 it yields "N (Охранник)".
            return String.Format("{0} ({1})", fio, getProfName()).Replace(" ()","");
        }

    }
}
