/*
 * Adds storage for an OC_ASC6 object beyond what the base fmObject keeps. After base.saveObject
 * succeeds, it inserts a listener_table row for the object. When fm1CServerConfiguration loads
 * with use1C set, it also inserts an fm_1c_object row over a second connection. Updates run the
 * base update first and then rewrite the transliterated name in listener_table, swapping in a
 * fresh connection if a probe query on the passed one fails. Save and update return an error
 * message string, where null or empty means success, and a base error stops the work here before
 * any SQL of this class runs.
 */
using System;
using System.Collections.Generic;
using MySql.Data;
using MySql.Data.Common;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public class fmASC6Class : fmObject
    {
        public fmASC6Class()
            : base()
        {
            // Tags the instance as OC_ASC6 and starts it with empty Commands and Sensors lists.
            ClassType = fmObjectClassEnum.OC_ASC6;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }
        public override bool loadObject(ref MySqlConnection conn)
        {
            return base.loadObject(ref conn);
        }

        /// <summary>
        /// The base record is written first by base.saveObject; only when that returns null or
        /// empty does this method open its own connection and add the listener row and the optional
        /// fm_1c_object row.
        /// </summary>
        public override string saveObject()
        {
            /// Возвращаемое значение
            string retVal = null;
            /// Соединение с БД
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                retVal = base.saveObject();
                /// Если в базовом методе сохранения произошла ошибка
                if (!String.IsNullOrEmpty(retVal))
                    return retVal;
                else
                {
                    conn.Open();
                    MySqlCommand cmd = new MySqlCommand("", conn);

                    // Format arguments are Uid at {0}, empty strings at {1} and {2}, and "ASC" at
                    // {3}, so for Uid 15 the text becomes values(15,@imei,'','ASC',@obj_name) with
                    // an empty password.
                    cmd.CommandText = String.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{2}','{3}',@obj_name)",
                                                     Uid, "", "", "ASC");
                    // A null IMEI is stored as an empty string rather than SQL NULL.
                    cmd.Parameters.AddWithValue("@imei", IMEI ?? "");
                    // The listener row keeps the transliterated name, while the fm_1c_object row
                    // below stores Name as it is.
                    cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name) ?? "");
                    cmd.ExecuteNonQuery();

                    fm1CServerConfiguration cfg = new fm1CServerConfiguration();
                    // loadConfig runs first, and use1C is read only when the configuration loads.
                    if (cfg.loadConfig() && cfg.use1C)
                    {
                        // The 1C row is written over its own connection, made from the 1C settings.
                        using (MySqlConnection conn1C = new MySqlConnection(cfg.getConnString()))
                        {
                            conn1C.Open();
                            // The same command object moves to the second connection, so the
                            // listener insert's parameters have to be cleared before @imei and
                            // @name are added again.
                            cmd.Connection = conn1C;
                            // Only {3} (Uid) and {1} ("ASC") appear in the text; IMEI and Name at
                            // 0 and 2 go in as parameters instead.
                            cmd.CommandText = String.Format("insert into fm_1c_object (id,imei,obj_type,name) values({3},@imei,'{1}',@name)", IMEI, "ASC", Name, Uid);
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@imei", IMEI ?? "");
                            cmd.Parameters.AddWithValue("@name", Name ?? "");
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in any step is sent to fmServer.OnError and its message returned; the
                // listener row, if already inserted, stays because no transaction wraps the
                // inserts.
                fmServer.OnError(ex);
                retVal = ex.Message;
            }
            finally
            {
                // Close runs on every path, including the early return after a base save error.
                conn.Close();
            }
            return retVal;
        }

        /// <summary>
        /// conn is passed by ref, so when the probe fails the caller's variable ends up holding the
        /// new open connection.
        /// </summary>
        public override string updateObject(ref MySqlConnection conn)
        {
            string retVal = null;
            retVal = base.updateObject(ref conn);
            if (!String.IsNullOrEmpty(retVal))
                return retVal;
            MySqlCommand cmd = new MySqlCommand("", conn);
            try
            {
                // A trivial query tests whether conn is usable; any exception from it leads to a
                // new connection built from fmServer's connection string.
                MySqlCommand cmd1 = new MySqlCommand("select version()", conn);
                cmd1.ExecuteNonQuery();
            }
            catch
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                // cmd was created on the old connection, so it is pointed at the new one.
                cmd.Connection = conn;
            }
            try
            {
                // Only obj_name changes; IMEI, password and type in listener_table keep the values
                // written by saveObject.
                cmd.CommandText = String.Format("update listener_table set obj_name=@obj_name where objectid={0}", Uid);
                cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name) ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                retVal = ex.Message;
            }
            return retVal;
        }

        public override string deleteObject()
        {
            return base.deleteObject();
        }
    }
}
