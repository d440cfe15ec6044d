/*
 * Registers a TK102 tracker: the constructor marks the class type and starts with empty command
 * and sensor lists, and loading is passed to the base class. Saving writes the base record first,
 * then a tracking row over a connection from fmServer, and, when the 1C settings load and enable
 * it, a second row over the 1C connection. Errors are reported through fmServer.OnError rather
 * than thrown.
 */
using System;
using System.Collections.Generic;

namespace FM_Library
{
    [Serializable]
    public class fmTK102:fmObject
    {
        #region fmObject Members

        public fmTK102()
            : base()
        {
            ClassType = fmObjectClassEnum.OC_TK102;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        public override bool loadObject(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            bool res = false;
            try
            {
                // An exception from the base load is reported and swallowed, so the caller only
                // sees false.
                res = base.loadObject(ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }

        /// <summary>
        /// Saves the base record first and stops on its error text; then registers the tracker in
        /// listener_table and, if set up, in the accounting database. Returns null on success,
        /// otherwise the error message.
        /// </summary>
        public override string saveObject()
        {
            string res = null;

            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(fmServer.getConnectionString());
            {
                try
                {
                    res = base.saveObject();
                    // A non-empty string from the base save means failure; returning here still
                    // runs the finally block.
                    if (!string.IsNullOrEmpty(res))
                        return res;
                    conn.Open();

                    string query = "";
                    MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand(query, conn);

                    //запись в listener_table только для отслеживания терминала, зачем мне их вставлять в fm_terminal
                    cmd.CommandText = string.Format("insert into listener_table (objectid,imei,obj_type,obj_name) values({0},@imei,'{1}',@obj_name)",
                                                    Uid, "TK102");
                    // Uid is formatted into the SQL text, while the IMEI and the name go in as
                    // parameters.
                    cmd.Parameters.AddWithValue("@imei", IMEI);
                    // listener_table gets the transliterated name, but the 1C row below gets Name
                    // unchanged.
                    cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                    cmd.ExecuteNonQuery();

                    fm1CServerConfiguration srv1cConfig = new fm1CServerConfiguration();

                    if ((srv1cConfig.loadConfig()) && (srv1cConfig.use1C))
                    {
                        // The 1C row is written over its own connection, made from the 1C settings.
                        using (MySql.Data.MySqlClient.MySqlConnection conn1C = new MySql.Data.MySqlClient.MySqlConnection(srv1cConfig.getConnString()))
                        {
                            conn1C.Open();
                            cmd.Connection = conn1C;

                            // The command is reused, so the old @imei and @obj_name parameters
                            // must be cleared before the same names are added again.
                            cmd.Parameters.Clear();
                            // The placeholders are swapped here: {1} is Uid and {0} is the type
                            // string.
                            cmd.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)",
                                                        "TK102", Uid);
                            cmd.Parameters.AddWithValue("@imei", IMEI);
                            cmd.Parameters.AddWithValue("@name", Name);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    fmServer.OnError(e);
                    // If the 1C insert fails, the listener_table row is already written, yet the
                    // caller still gets the error text.
                    res = e.Message;
                }
                finally
                {
                    // Only the main connection is closed here; the using block disposes the 1C
                    // one.
                    conn.Close();
                }
            }
            return res;
        }
        public override string deleteObject()
        {
            return base.deleteObject();
        }


        #endregion
    }
}
