/*
 * Maps a FORT-111 terminal to its database rows. Loading reads its device password, saving inserts
 * the terminal row and a listener registration, updating rewrites both, and deleting removes the
 * terminal row. Every method first runs the base class step and stops there if that step reports
 * failure (false, or a non-empty message). Errors go to fmServer.OnError, and save, update and
 * delete return the exception text, or null on success. Saving also writes a row to the 1C
 * database when that configuration loads and has use1C set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;

namespace FM_Library
{
    /// <summary>
    /// Terminal FORT-111 object
    /// </summary>
    [Serializable]
    public class fmFort111 : fmObject
    {
        #region Variables
        #region Public
        /// <summary>
        /// Device password
        /// </summary>
        public string DevicePassword;
        #endregion Public
        #endregion Variables

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public fmFort111()
            : base()
        {
            ClassType = fmObjectClassEnum.OC_Fort111;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }
        #endregion Constructors

        #region Methods
        #region Public
        /// <summary>
        /// Load vehicle object from database
        /// </summary>
        /// <param name="conn">Connection object</param>
        /// <returns>If successfull then true else otherwise return false</returns>
        public override bool loadObject(ref MySqlConnection conn)
        {
            bool result = false;
            try
            {
                //Load Super Class
                if (!base.loadObject(ref conn))
                    return result;
                // Runs only after the base load succeeded, and looks the terminal row up by Uid.
                string Query = string.Format("select * from fm_fort111 where uid={0}", Uid);
                MySqlDataAdapter da = new MySqlDataAdapter(Query, conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                // A missing terminal row makes the whole load fail even though the base part
                // loaded. A NULL devicepass becomes an empty string through DBNull.ToString.
                if (dt.Rows.Count == 0)
                    return false;
                //Load Object
                DevicePassword = dt.Rows[0]["devicepass"].ToString();
                //****** Done successfully *******
                result = true;
            }
            catch (Exception ex)
            {
                // Any failure, including the base load throwing, is reported, and the method
                // returns false.
                fmServer.OnError(ex);
            }
            return result;
        }

        /// <summary>
        /// Save object to database
        /// </summary>
        /// <returns>Result message string</returns>
        public override string saveObject()
        {
            string message=null;
            // Created before try so that finally can close it. On the early return after a base
            // failure it is closed without ever having been opened.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                message = base.saveObject();
                if (!string.IsNullOrEmpty(message))
                    return message;
                //Create command
                conn.Open();
                string Query = "";
                // One command object carries every parameter for all three inserts, and each
                // statement uses only the ones it names, so @name is there for the 1C row.
                MySqlCommand cmd = new MySqlCommand(Query, conn);
                cmd.Parameters.AddWithValue("@devicepass", DevicePassword);
                cmd.Parameters.AddWithValue("@imei", IMEI);
                cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                cmd.Parameters.AddWithValue("@name", Name);
                cmd.CommandText = string.Format("insert into fm_fort111 (uid,devicepass) values({0},@devicepass)", Uid);
                cmd.ExecuteNonQuery();
                // The listener row reuses the device password as its password and gets the
                // transliterated name, while the 1C row below gets Name unchanged.
                cmd.CommandText = string.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,@devicepass,'{1}',@obj_name)", new object[] { Uid,
                    "Fort111" });
                cmd.ExecuteNonQuery();
                //Save 1C
                fm1CServerConfiguration cfg = new fm1CServerConfiguration();
                // When the 1C configuration does not load or use1C is off, only the two local
                // inserts are made.
                if (cfg.loadConfig() && cfg.use1C)
                {
                    // The 1C row is written over its own connection, made from the 1C settings.
                    using (MySqlConnection conn1C = new MySqlConnection(cfg.getConnString()))
                    {
                        conn1C.Open();
                        // The same command, with its parameters, is moved to the 1C connection.
                        // The main connection stays open until finally.
                        cmd.Connection = conn1C;
                        cmd.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", new object[] {
                            "Fort111", Uid });
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                // Any failure, including one in the 1C insert after the local rows were written,
                // returns the exception text. Rows already inserted stay.
                message = ex.Message;
            }
            finally
            {
                conn.Close();
            }
            return message;
        }

        /// <summary>
        /// Update object in the database
        /// </summary>
        /// <param name="conn">Connection object</param>
        /// <returns>Result message string</returns>
        public override string updateObject(ref MySqlConnection conn)
        {
            string message=null;
            message = base.updateObject(ref conn);
            if (!string.IsNullOrEmpty(message))
                return message;
            MySqlCommand cmd = new MySqlCommand("", conn);
            try
            {
                //check  connection
                MySqlCommand t = new MySqlCommand("select version()", conn);
                // Probe query: if the passed connection cannot run it, this throws and a fresh
                // connection is opened instead. Because conn is passed by reference, the caller's
                // variable then holds that new connection, which this method does not close. A
                // failure while opening it propagates to the caller.
                t.ExecuteNonQuery();
            }
            catch
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                cmd.Connection = conn;
            }
            try
            {
                cmd.Parameters.AddWithValue("@devicepass", DevicePassword);
                cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                cmd.CommandText = string.Format("update fm_fort111 set devicepass=@devicepass where uid={0}", Uid);
                cmd.ExecuteNonQuery();
                // Keeps the listener row's password and transliterated name in step with the
                // terminal row.
                cmd.CommandText = string.Format("update listener_table set password=@devicepass,obj_name=@obj_name where objectid={0}", Uid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                // Returns null on success, or the exception text.
                message = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Delete object from the database
        /// </summary>
        /// <returns>Result message string</returns>
        public override string deleteObject()
        {
            string message=null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                message = base.deleteObject();
                if (!string.IsNullOrEmpty(message))
                    return message;
                MySqlCommand cmd = new MySqlCommand("", conn);
                conn.Open();
                // The terminal row is deleted only when base deletion returned null or empty;
                // otherwise the base message is passed back unchanged.
                cmd.CommandText = string.Format("delete from fm_fort111 where uid={0}", Uid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                message = ex.Message;
            }
            finally
            {
                conn.Close();
            }
            return message;
        }
        #endregion Public
        #endregion Methods
    }
}
