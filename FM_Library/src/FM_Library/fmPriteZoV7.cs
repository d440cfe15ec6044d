namespace FM_Library
{
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class fmPriteZoV7 : fmObject
    {
        public fmPriteZoV7()
        {
            // Marks the object's class and starts it with empty command and sensor lists.
            base.ClassType = fmObjectClassEnum.OC_PriteZoV7;
            base.Commands = new List<fmCommand>();
            base.Sensors = new List<fmSensor>();
        }

        public override bool loadObject(ref MySqlConnection conn)
        {
            return base.loadObject(ref conn);
        }

        /// <summary>
        /// Returns null or an empty message on success; otherwise it returns the error message,
        /// which has also been reported through fmServer.OnError.
        /// </summary>
        public override string saveObject()
        {
            string extMessage = null;
            // Opens its own connection rather than taking one from the caller; the finally closes
            // it even when the base save fails before it is opened.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                fm1CServerConfiguration configuration;
                extMessage = base.saveObject();
                // The listener and 1C rows are written only after the base save has succeeded.
                if (string.IsNullOrEmpty(extMessage))
                {
                    conn.Open();
                    MySqlCommand cmd = new MySqlCommand("", conn);
                    cmd.CommandText = "insert into listener_table (objectid,imei,password,obj_type,obj_name) values(@objectid,@imei,@password,@obj_type,@obj_name)";
                    cmd.Parameters.AddWithValue("@objectid", base.Uid);
                    cmd.Parameters.AddWithValue("@imei", base.IMEI);
                    cmd.Parameters.AddWithValue("@password", "");
                    cmd.Parameters.AddWithValue("@obj_type", "PriteZoV7");
                    // The listener row stores the transliterated name, while the 1C row below
                    // stores the name unchanged.
                    cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(base.Name));
                    cmd.ExecuteNonQuery();
                    configuration = new fm1CServerConfiguration();
                    // The 1C row is written only if the configuration loads and has use1C set. If
                    // the listener insert succeeded but this step throws, the listener row stays
                    // and the method still returns the error message.
                    if (configuration.loadConfig() && configuration.use1C)
                    {
                        // The 1C row is written over its own connection, made from the 1C settings.
                        using (MySqlConnection conn1C = new MySqlConnection(configuration.getConnString()))
                        {
                            conn1C.Open();
                            // The same command object is reused, so its parameters are cleared to
                            // keep the earlier listener parameters out of the 1C insert.
                            cmd.Connection = conn1C;
                            cmd.Parameters.Clear();
                            cmd.CommandText = "insert into fm_1c_object (id,imei,obj_type,name) values(@id,@imei,@obj_type,@name)";
                            cmd.Parameters.AddWithValue("@id", base.Uid);
                            cmd.Parameters.AddWithValue("@imei", base.IMEI);
                            cmd.Parameters.AddWithValue("@obj_type", "PriteZoV7");
                            cmd.Parameters.AddWithValue("@name", base.Name);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                fmServer.OnError(exception);
                extMessage = exception.Message;
            }
            finally
            {
                conn.Close();
            }
            return extMessage;
        }

        /// <summary>
        /// Runs the base update first and touches the listener row only if that returned no
        /// message. Errors in the listener update are reported and returned as the message.
        /// </summary>
        public override string updateObject(ref MySqlConnection conn)
        {
            string extMessage = null;
            extMessage = base.updateObject(ref conn);
            if (string.IsNullOrEmpty(extMessage))
            {
                MySqlCommand cmd = new MySqlCommand("", conn);
                try
                {
                    // Probes the passed connection with a trivial query; if it throws, the
                    // connection is treated as unusable.
                    MySqlCommand command2 = new MySqlCommand("select version()", conn);
                    command2.ExecuteNonQuery();
                }
                catch
                {
                    // Because conn is passed by ref, the caller's variable is replaced by this
                    // newly opened connection. An error from this Open is not caught here and
                    // reaches the caller.
                    conn = new MySqlConnection(fmServer.getConnectionString());
                    conn.Open();
                    // The command was built on the old connection, so it is pointed at the new
                    // one.
                    cmd.Connection = conn;
                }
                try
                {
                    // Only the password and the transliterated name are rewritten; the listener
                    // row's imei and object type stay as inserted.
                    cmd.CommandText = "update listener_table set password=@password,obj_name=@obj_name where objectid=@objectid";
                    cmd.Parameters.AddWithValue("@objectid", base.Uid);
                    cmd.Parameters.AddWithValue("@password", "");
                    cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(base.Name));
                    cmd.ExecuteNonQuery();
                }
                catch (Exception exception)
                {
                    fmServer.OnError(exception);
                    extMessage = exception.Message;
                }
            }
            return extMessage;
        }

        public override string deleteObject()
        {
            return base.deleteObject();
        }
    }
}
