/*
 * Defines a VT310 tracker object whose save adds listener registration to the base save. Saving
 * first runs the base save, and a non-empty string from it stops the rest. Otherwise a row goes
 * into listener_table and, when the 1C configuration loads with use1C set, another row goes into
 * fm_1c_object over a separate connection. Any exception is passed to fmServer.OnError and its
 * message is returned. Loading and deleting use the base behaviour unchanged.
 */
using System;
using System.Collections.Generic;

using System.Data.Common;
using MySql.Data.Common;
using MySql.Data.Types;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public class fmVT310 : fmObject
    {
        public fmVT310()
            : base()
        {
            ClassType = fmObjectClassEnum.OC_VT310;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        public override bool loadObject(ref MySqlConnection conn)
        {
            bool result = base.loadObject(ref conn);
            return result;
        }

        public override string saveObject()
        {
            string result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                result = base.saveObject();
                // A non-empty string from the base save is treated as an error message, so no
                // listener row is written.
                if (!String.IsNullOrEmpty(result)) return result;

                conn.Open();
                string sql = "";
                MySqlCommand command = new MySqlCommand(sql, conn);
                command.CommandText = "insert into listener_table (objectid,imei,password,obj_type,obj_name) values(@objectid,@imei,@password,@obj_type,@obj_name)";
                command.Parameters.AddWithValue("@objectid", this.Uid);
                command.Parameters.AddWithValue("@imei", this.IMEI.Replace("gtvt", ""));
                command.Parameters.AddWithValue("@password", "");
                command.Parameters.AddWithValue("@obj_type", "VT310");
                command.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(this.Name));
                command.ExecuteNonQuery();

                fm1CServerConfiguration cfg = new fm1CServerConfiguration();
                if (cfg.loadConfig() && cfg.use1C)
                {
                    // The 1C row is written over its own connection, made from the 1C settings.
                    using (MySqlConnection conn1C = new MySqlConnection(cfg.getConnString()))
                    {
                        conn1C.Open();
                        command.Connection = conn1C;
                        // The command object is reused, so the listener parameters are cleared
                        // before the 1C ones are added.
                        command.Parameters.Clear();
                        command.CommandText = "insert into fm_1c_object (id,imei,obj_type,name) values(@id,@imei,@obj_type,@name)";
                        command.Parameters.AddWithValue("@id", this.Uid);
                        command.Parameters.AddWithValue("@imei", this.IMEI.Replace("gtvt", ""));
                        command.Parameters.AddWithValue("@obj_type", "VT310");
                        command.Parameters.AddWithValue("@name", this.Name);
                        command.ExecuteNonQuery();
                    }
                }

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                // If the 1C insert fails, the listener row has already been inserted and is not
                // removed.
                result = e.Message;
            }
            finally
            {
                // The finally block runs on every path out of the try, including the early return
                // after a base save failure.
                conn.Close();
            }

            return result;
        }

        public override string deleteObject()
        {
            return base.deleteObject();
        }
    }
}
