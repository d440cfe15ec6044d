/*
 * Maps one row of the fm_agrotail table (uid, rfid, name, width) onto an object and back. load and
 * loadOnRFID fill the fields from the row found by uid or by rfid. save inserts a row and takes
 * the generated uid, update writes the fields back by uid, and delete removes the row unless
 * fm_objtails still refers to it. These five return null on success or an error text, and pass any
 * exception to fmServer.OnError. loadAllTiles builds a list through load, and getTile searches
 * such a list.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using System.Data;

namespace FM_Library
{
    /// <summary>
    /// Класс для реализации навесного оборудования в БД
    /// </summary>
    [Serializable]
    public class fmAgroTailClass
    {
        /// <summary>
        /// Database key. It stays zero until load, loadOnRFID or save assigns it, and update and
        /// delete use it to pick the row.
        /// </summary>
        public long uid = 0;
        public long rfid = 0;
        public string name = "";
        public double width = 0;

        /// <summary>
        /// The uid is stored before the query runs. So when no row matches, the object keeps the
        /// new uid with its old rfid, name and width, and the not-found text is returned.
        /// </summary>
        public string load(long tailUid, ref MySqlConnection conn)
        {
            string err = null;

            try
            {
                uid = tailUid;
                MySqlDataAdapter adap = new MySqlDataAdapter(string.Format("select * from fm_agrotail where uid={0}", uid), conn);
                DataTable dt = new DataTable();
                adap.Fill(dt);

                if (dt.Rows.Count == 0)
                    return "Механизм не найден (" + uid.ToString() + ")";

                // Only the first row is read. Convert throws on a DBNull rfid or width, and the
                // catch turns that into the returned message.
                rfid = Convert.ToInt64(dt.Rows[0]["rfid"]);
                name = dt.Rows[0]["name"].ToString();
                width = Convert.ToDouble(dt.Rows[0]["width"]);
            }
            catch (Exception ex)
            {
                err = ex.Message;
                fmServer.OnError(ex);
            }

            return err;
        }

        /// <summary>
        /// Works like load but selects by rfid. If several rows share an rfid, only the first row
        /// returned is used; on no match no field is changed.
        /// </summary>
        public string loadOnRFID(long tailRfid, ref MySqlConnection conn)
        {
            string err = null;

            try
            {
                MySqlDataAdapter adap = new MySqlDataAdapter(string.Format("select * from fm_agrotail where rfid={0}", tailRfid), conn);
                DataTable dt = new DataTable();
                adap.Fill(dt);

                if (dt.Rows.Count == 0)
                    return "Механизм не найден (" + tailRfid.ToString() + ")";

                uid = Convert.ToInt64(dt.Rows[0]["uid"]);
                rfid = Convert.ToInt64(dt.Rows[0]["rfid"]);
                name = dt.Rows[0]["name"].ToString();
                width = Convert.ToDouble(dt.Rows[0]["width"]);
            }
            catch (Exception ex)
            {
                err = ex.Message;
                fmServer.OnError(ex);
            }

            return err;
        }

        /// <summary>
        /// Сохранение механизма в БД
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public string save(ref MySqlConnection conn)
        {
            string err = null;

            try
            {
                // Width is written with en-US culture and the pattern 0.######, so the decimal
                // separator is a point and at most six decimals remain: 2.5 gives 2.5, 3.0 gives 3
                // and 1.23456789 gives 1.234568. The name goes in as a parameter instead.
                string insert = string.Format("insert into fm_agrotail(name,rfid,width) " +
                    "values(@name,{0},{1})", 
                    rfid, width.ToString("0.######", new System.Globalization.CultureInfo("en-US")));

                // ExecuteNonQuery needs an open connection, so the caller must open conn before
                // calling save, update or delete.
                MySqlCommand mc = new MySqlCommand(insert, conn);
                mc.Parameters.AddWithValue("@name", name);
                mc.ExecuteNonQuery();
                // LAST_INSERT_ID is per connection, so running it on the same command and
                // connection right after the insert yields the uid generated for this row.
                mc.CommandText = "select LAST_INSERT_ID()";
                long id = Convert.ToInt64(mc.ExecuteScalar());
                uid = id;
            }
            catch (Exception ex)
            {
                err = ex.Message;
                fmServer.OnError(ex);
            }

            return err;
        }

        public string update(ref MySqlConnection conn)
        {
            string err = null;

            try
            {
                // Uses the same width formatting as save. If no row has this uid, nothing changes
                // and no error is returned.
                string inserti = string.Format("update fm_agrotail set name=@name,rfid={0},width={1} where uid={2}", 
                    rfid, width.ToString("0.######", new System.Globalization.CultureInfo("en-US")), uid);

                MySqlCommand mc = new MySqlCommand(inserti, conn);
                mc.Parameters.AddWithValue("@name", name);
                mc.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                err = ex.Message;
                fmServer.OnError(ex);
            }

            return err;
        }

        public string delete(ref MySqlConnection conn)
        {
            string err = null;

            try
            {
                // Rows are sorted by regtime, so the first and last rows give the earliest and
                // latest assignment times quoted in the refusal text.
                string insert = string.Format("select * from fm_objtails where tileid={0} order by regtime asc", uid);
                MySqlDataAdapter adap = new MySqlDataAdapter(insert, conn);
                System.Data.DataTable dt = new System.Data.DataTable();
                adap.Fill(dt);

                if (dt.Rows.Count > 0)
                {
                    return string.Format("Удаление невозможно. Данный механизм назначен на объекты. " + 
                        "Промежуток: {0} - {1}", dt.Rows[0]["regtime"], dt.Rows[dt.Rows.Count - 1]["regtime"]);
                }

                insert = string.Format("delete from fm_agrotail where uid={0}", uid);
                MySqlCommand mc = new MySqlCommand(insert, conn);
                mc.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                err = ex.Message;
                fmServer.OnError(ex);
            }

            return err;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Uses no state of the instance it is called on: it reads all uids, then loads each tile
        /// through load with its own query. Tiles whose load returns an error text are left out. An
        /// exception discards the partial list and returns an empty one.
        /// </summary>
        public List<fmAgroTailClass> loadAllTiles(ref MySqlConnection conn)
        {
            List<fmAgroTailClass> res = new List<fmAgroTailClass>();

            try
            {
                MySqlDataAdapter adap = new MySqlDataAdapter(string.Format("select uid from fm_agrotail"), conn);
                DataTable dt = new DataTable();
                adap.Fill(dt);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    long uid = Convert.ToInt64(dt.Rows[i]["uid"]);
                    fmAgroTailClass scenario = new fmAgroTailClass();

                    if (scenario.load(uid, ref conn) == null)
                        res.Add(scenario);
                }
            }
            catch (Exception ex)
            {
                res = new List<fmAgroTailClass>();
                fmServer.OnError(ex);
            }

            return res;
        }

        /// <summary>
        /// Linear search that returns the first tile with the given uid, or null when none matches.
        /// </summary>
        public static fmAgroTailClass getTile(List<fmAgroTailClass> tiles, long uid)
        {
            fmAgroTailClass res = null;

            for (int i = 0; i < tiles.Count; i++)
                if (tiles[i].uid == uid)
                {
                    res = tiles[i]; break;
                }

            return res;
        }
    }
}
