/*
 * Registers a TR102 tracker object. Construction sets the class type and empty command and sensor
 * lists, and loading is left to the base class. Saving runs the base save, then inserts the object
 * into listener_table and, when the 1C configuration loads with use1C set, into fm_1c_object.
 * Failures are logged through fmServer.OnError; saveObject returns their message, or null on
 * success.
 */
namespace FM_Library
{
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class fmGlobalSatTR102 : fmObject
    {
        public fmGlobalSatTR102()
        {
            base.ClassType = fmObjectClassEnum.OC_TR102;
            base.Commands = new List<fmCommand>();
            base.Sensors = new List<fmSensor>();
        }

        public override bool loadObject(ref MySqlConnection conn)
        {
            bool result = false;
            try
            {
                // Loading is done entirely by the base class; any exception is logged and the
                // method reports false.
                result = base.loadObject(ref conn);
            }
            catch (Exception exception)
            {
                fmServer.OnError(exception);
            }
            return result;
        }

        public override string saveObject()
        {
            string extMessage = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                extMessage = base.saveObject();
                // A non-empty message from the base save is returned before the connection opens,
                // so no listener or 1C row is written; the finally block still calls Close on the
                // unopened connection.
                if (!string.IsNullOrEmpty(extMessage))
                {
                    return extMessage;
                }
                conn.Open();
                string commandText = "";
                MySqlCommand command = new MySqlCommand(commandText, conn);
                // The object id and the fixed type text are formatted into the SQL, while IMEI and
                // the transliterated name go in as parameters, with null stored as an empty
                // string.
                command.CommandText = string.Format("insert into listener_table (objectid,imei,obj_type,obj_name) values({0},@imei,'{1}',@obj_name)", new object[] { this.Uid, "TR102" });
                command.Parameters.AddWithValue("@imei", IMEI ?? "");
                command.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name) ?? "");
                command.ExecuteNonQuery();
                fm1CServerConfiguration configuration = new fm1CServerConfiguration();
                if (configuration.loadConfig() && configuration.use1C)
                {
                    // The 1C row is written over its own connection, made from the 1C settings.
                    using (MySqlConnection conn1C = new MySqlConnection(configuration.getConnString()))
                    {
                        conn1C.Open();
                        // The command is reused, so @imei from the first insert is still bound and
                        // fills imei here; only @name is added, and it carries Name without
                        // transliteration.
                        command.Connection = conn1C;
                        command.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", new object[] { "TR102", Uid });
                        command.Parameters.AddWithValue("@name", Name ?? "");
                        command.ExecuteNonQuery();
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

        public override string deleteObject()
        {
            return base.deleteObject();
        }
    }
}
