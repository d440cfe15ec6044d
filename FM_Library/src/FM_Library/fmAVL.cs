/*
 * Terminal object built on fmObject persistence and tagged with class type OC_AVL. Loading and
 * deletion pass straight to the base class. Saving and updating first run the base step and then
 * write the terminal's row in listener_table, and saving may also add a row to the 1C database.
 * Each write method returns null on success, or the exception message after reporting the
 * exception through fmServer.OnError.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    /// <summary>
    /// GPS/GSM терминал
    /// </summary>
    [Serializable]
    public class fmAVL : fmObject
    {
        public fmAVL()
        {
            ClassType = fmObjectClassEnum.OC_AVL;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        /// <summary>
        /// Загрузить описатель объекта с идентификатором из UID конфигурации (см UID fm_tb_common)
        /// </summary>
        public override bool loadObject(ref MySqlConnection conn)
        {
            return base.loadObject(ref conn);
        }

        public override string saveObject()
        {
            string outerr = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // The base save runs first, and its error is returned before any listener row is
                // written; the finally block then only closes a connection that was never opened.
                outerr = base.saveObject();
                if (!string.IsNullOrEmpty(outerr))
                    return outerr;

                conn.Open();
                string queryString = "";
                MySqlCommand commandObj = new MySqlCommand(queryString, conn);
                // In the listener row, objectid is Uid, password is an empty string and obj_type
                // is the literal AVL. IMEI and the transliterated Name are bound as parameters.
                commandObj.CommandText = string.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{2}','{3}',@obj_name)",
                    Uid, IMEI, "", "AVL", fmTranslitter.getTranslit(Name));
                commandObj.Parameters.AddWithValue("@imei", IMEI);
                commandObj.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                commandObj.ExecuteNonQuery();

                fm1CServerConfiguration fm1CConfig = new fm1CServerConfiguration();
                // The 1C row is added only when the 1C configuration loads and has use1C set.
                if (fm1CConfig.loadConfig() && fm1CConfig.use1C)
                {
                    // The 1C row is written over its own connection, made from the 1C settings.
                    using (MySqlConnection conn1C = new MySqlConnection(fm1CConfig.getConnString()))
                    {
                        conn1C.Open();
                        commandObj.Connection = conn1C;
                        commandObj.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({3},@imei,'{1}',@name)",
                            IMEI, "AVL", Name, Uid);
                        // The reused command still holds the listener parameters, so they are
                        // cleared first. This row stores Name without transliteration, with id set
                        // to Uid.
                        commandObj.Parameters.Clear();
                        commandObj.Parameters.AddWithValue("@imei", IMEI);
                        commandObj.Parameters.AddWithValue("@name", Name);
                        commandObj.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                // A failure here is reported after base.saveObject has already succeeded, and
                // nothing in this method undoes that save or a listener row that was already
                // inserted.
                outerr = ex.Message;
            }
            finally
            {
                conn.Close();
            }
            return outerr;
        }

        public override string updateObject(ref MySqlConnection conn)
        {
            string outerr = null;
            // An error from the base update is returned before listener_table is touched.
            outerr = base.updateObject(ref conn);
            if (!string.IsNullOrEmpty(outerr))
                return outerr;
            MySqlCommand commandObj = new MySqlCommand("", conn);
            MySqlCommand cmdObj = null;
            try
            {
                // Probes the connection; on any failure it opens a fresh one and replaces the
                // caller's reference through ref. commandObj is rebound to it before the update.
                cmdObj = new MySqlCommand("select version()", conn);
                cmdObj.ExecuteNonQuery();
            }
            catch
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
            }
            try
            {
                commandObj.Connection = conn;
                // Resets the listener row's password to an empty string and its obj_name to the
                // transliterated Name, matching on objectid equal to Uid. A connection opened by
                // the probe above is not closed here; it reaches the caller through ref.
                commandObj.CommandText = string.Format("update listener_table set password='{1}',obj_name=@obj_name where objectid={0}", Uid, "", fmTranslitter.getTranslit(Name));
                commandObj.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                commandObj.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                outerr = ex.Message;
            }
            return outerr;
        }

        /// <summary>
        /// Удаление объекта
        /// </summary>
        public override string deleteObject()
        {
            return base.deleteObject();
        }
    }
}
