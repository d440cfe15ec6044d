/*
 * Adds storage for an OC_Hiton object beyond what the base fmObject keeps. After base.saveObject
 * succeeds, it inserts a listener_table row whose IMEI has "hiton" removed. When the
 * fm1CServerConfiguration settings load with use1C set, it also inserts an fm_1c_object row with
 * the full IMEI over a separate connection. Loading defers to base.loadObject but catches its
 * exceptions, reporting them to fmServer.OnError and returning false. Update and delete return the
 * base method's result, and a failed probe during update replaces the caller's connection through
 * the ref parameter.
 */
using System;
using System.Collections.Generic;
using MySql.Data;
using MySql.Data.Common;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    /// <summary>
    /// Класс для описания объекта Hiton
    /// </summary>
    [Serializable]
    public class fmHiton : fmObject
    {
        /// <summary>
        /// Tags the instance as OC_Hiton and starts it with empty Commands and Sensors lists.
        /// </summary>
        public fmHiton()
            : base()
        {
            ClassType = fmObjectClassEnum.OC_Hiton;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }
        /// <summary>
        /// Returns the base result; an exception from base.loadObject is passed to fmServer.OnError
        /// and the method returns false instead of throwing.
        /// </summary>
        public override bool loadObject(ref MySqlConnection conn)
        {
            FM_Address address = new FM_Address();
            bool bRes = false;
            try
            {
                DateTime dt = DateTime.Now;
                bRes = base.loadObject(ref conn);
                return bRes;
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            finally
            {
            }
            return bRes;
        }

        /// <summary>
        /// A non-empty message from base.saveObject is returned unchanged, and in that case no
        /// listener or fm_1c_object row is written.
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
                    string query = "";
                    MySqlCommand cmd = new MySqlCommand(query, conn);
                    // Format arguments are Uid at {0}, an empty password at {2} and "Hiton" at
                    // {3}; for Uid 7 the values become (7,@imei,'','Hiton',@obj_name).
                    cmd.CommandText = String.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{2}','{3}',@obj_name)", Uid, "", "", "Hiton");
                    // The listener row gets the IMEI with every "hiton" removed, so "hiton123" is
                    // stored as "123", while the fm_1c_object row below keeps the full IMEI.
                    cmd.Parameters.AddWithValue("@imei", IMEI.Replace("hiton", ""));
                    // The listener row stores the transliterated name, and a null result becomes
                    // an empty string.
                    cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name) ?? "");
                    cmd.ExecuteNonQuery();

                    fm1CServerConfiguration cfg = new fm1CServerConfiguration();
                    if (cfg.loadConfig() && cfg.use1C)
                    {
                        // The 1C row is written over its own connection, made from the 1C settings.
                        using (MySqlConnection conn1C = new MySqlConnection(cfg.getConnString()))
                        {
                            conn1C.Open();
                            // The command moves to the second connection; clearing its parameters
                            // drops the listener insert's @imei and @obj_name before the new ones
                            // are added.
                            cmd.Connection = conn1C;
                            // Only {3} (Uid) and {1} ("Hiton") appear in the text; IMEI and Name
                            // go in as parameters.
                            cmd.CommandText = String.Format("insert into fm_1c_object (id,imei,obj_type,name) values({3},@imei,'{1}',@name)", IMEI, "Hiton", Name, Uid);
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
                // Errors from the base save or either insert are logged and their message
                // returned; a listener row already inserted is not undone.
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
        /// The base update's message is returned as it is; when the probe query on conn throws, the
        /// caller's conn is replaced by a new open connection through the ref parameter.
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
                MySqlCommand cmd1 = new MySqlCommand("select version()", conn);
                cmd1.ExecuteNonQuery();
            }
            catch
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
            }
            try
            {
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                retVal = ex.Message;
            }
            finally
            {
            }
            return retVal;
        }

        public override string deleteObject()
        {
            // Returns the base delete's result; a non-empty message from it returns before the try
            // block is reached.
            string retVal = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            retVal = base.deleteObject();
            if (!String.IsNullOrEmpty(retVal))
                return retVal;
            MySqlCommand cmd = new MySqlCommand("", conn);
            try
            {
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                retVal = ex.Message;
            }
            finally
            {
                conn.Close();
            }
            return retVal;
        }
    }
}
