/*
 * Registers an IntelliTrac-A1 tracker with the database. Load and update only defer to the base
 * class. Save adds a listener row with an empty password, makes sure the fm_itxa1_info table
 * exists and inserts the device's IMEI row there, and writes a 1C row when that is configured.
 * Delete removes the info row after the base delete succeeds. Errors are sent to fmServer.OnError,
 * and save and delete return the exception text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// IntelliTrac-A1 object
    /// </summary>
    [Serializable]
    public class fmIntelliTracA1 : fmObject
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public fmIntelliTracA1()
            : base()
        {
            ClassType = fmObjectClassEnum.OC_IntelliTracA1;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Load vehicle object from database
        /// </summary>
        /// <param name="conn">Connection object</param>
        /// <returns>If successfull then true else otherwise return false</returns>
        public override bool loadObject(ref MySqlConnection conn)
        {
            // res is never set, so the result is the base load's, or false when it throws.
            bool res = false;
            try
            {
                return base.loadObject(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            return res;
        }

        /// <summary>
        /// Save object to database
        /// </summary>
        /// <returns>Result message string</returns>
        public override string saveObject()
        {
            string message = null;

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // The base save must succeed first; otherwise its message is returned unchanged,
                // and finally still closes the unopened connection.
                message = base.saveObject();
                if (!string.IsNullOrEmpty(message))
                    return message;
                conn.Open();
                string Query = "";
                MySqlCommand cmd = new MySqlCommand(Query, conn);
                cmd.Parameters.AddWithValue("@imei", IMEI);
                cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                cmd.Parameters.AddWithValue("@name", Name);
                // The listener row gets an empty password and a fixed type label. A failure here
                // ends the save with its exception text.
                cmd.CommandText = string.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{1}','{2}',@obj_name)", new object[] { Uid, "", "IntelliTrac-A1" });
                cmd.ExecuteNonQuery();
                try
                {
                    // Creating the info table and inserting its row are each tried with errors
                    // ignored, so the save goes on even if the row cannot be written. extpwr and
                    // intpwr start at 0.
                    cmd.CommandText = "create table if not exists fm_itxa1_info (imei varchar(30) not null,extpwr double default 0,intpwr double default 0)";
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                }
                try
                {
                    cmd.CommandText = "insert into fm_itxa1_info (imei) values(@imei)";
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                }
                //Save 1C
                fm1CServerConfiguration cfg = new fm1CServerConfiguration();
                if (cfg.loadConfig() && cfg.use1C)
                {
                    // The 1C row is written over its own connection, made from the 1C settings.
                    using (MySqlConnection conn1C = new MySqlConnection(cfg.getConnString()))
                    {
                        conn1C.Open();
                        // The command moves, with its @imei and @name parameters, to the 1C
                        // connection, which the using block disposes.
                        cmd.Connection = conn1C;
                        cmd.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", new object[] {
                            "IntelliTrac-A1", Uid });
                        cmd.ExecuteNonQuery();
                    }
                }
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

        /// <summary>
        /// Update object in the database
        /// </summary>
        /// <param name="conn">Connection object</param>
        /// <returns>Result message string</returns>
        public override string updateObject(ref MySqlConnection conn)
        {
            string message = null;
            //Update db object
            message = base.updateObject(ref conn);
            if (!string.IsNullOrEmpty(message))
                return message;
            // Nothing runs beyond the base update, whose message is returned either way.
            return message;
        }

        /// <summary>
        /// Delete object from the database
        /// </summary>
        /// <returns>Result message string</returns>
        public override string deleteObject()
        {
            string message = base.deleteObject();
            // Only a null base result runs the info delete; an empty string is returned without
            // touching fm_itxa1_info.
            if (message == null)
            {
                MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
                try
                {
                    conn.Open();
                    string Query = "";
                    MySqlCommand cmd = new MySqlCommand(Query, conn);
                    // Rows are matched by IMEI, the same key written when saving.
                    cmd.CommandText = "delete from fm_itxa1_info where imei=@imei";
                    cmd.Parameters.AddWithValue("@imei", IMEI);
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
            }
            return message;
        }
        #endregion Methods
    }
}
