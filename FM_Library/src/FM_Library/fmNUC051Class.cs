/*
 * Saves a NUC-51 tracking object and registers it in two tables. saveObject first runs the base
 * save, then inserts a listener_table row. If the 1C configuration loads and enables 1C, it reuses
 * the same command on a second connection to insert an fm_1c_object row. Load, update and delete
 * only delegate to the base class. Exceptions go to fmServer.OnError; saveObject also returns the
 * exception message.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public class fmNUC051Class:fmObject
    {
        public fmNUC051Class()
        {
            this.ClassType = fmObjectClassEnum.OC_NUC051;

            this.Commands = new List<fmCommand>();
            this.Sensors = new List<fmSensor>();
        }

        public override bool loadObject(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            bool res = false;
            try
            {
                DateTime dstart = DateTime.Now;

                // Any exception from the base load is logged, and false is returned instead.
                return base.loadObject(ref conn);
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
            }
            finally
            {
            }
            return res;
        }

        public override string saveObject()
        {
            string res = null;

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());

            try
            {
                res = base.saveObject();

                // A non-empty string from the base save ends the method before any listener row is
                // written; null or empty continues.
                if (res != null && !string.IsNullOrEmpty(res)) return res;

                conn.Open();
                string qry = "";
                MySqlCommand dcmd = new MySqlCommand(qry,conn);
                dcmd.CommandText = "insert into listener_table (objectid,imei,password,obj_type,obj_name) values(@objectid,@imei,@password,@obj_type,@obj_name)";
                dcmd.Parameters.AddWithValue("@objectid", this.Uid);
                // Every "nuc" substring is dropped, so "nuc12345" is stored as "12345"; the 1C row
                // below gets the IMEI unchanged.
                dcmd.Parameters.AddWithValue("@imei", this.IMEI.Replace("nuc", ""));
                dcmd.Parameters.AddWithValue("@password", "");
                dcmd.Parameters.AddWithValue("@obj_type", "NUC-51");
                // Only the listener row gets the transliterated name; the 1C row uses Name as is.
                dcmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                dcmd.ExecuteNonQuery();

                fm1CServerConfiguration config = new fm1CServerConfiguration();

                if (config.loadConfig())
                {
                    if (config.use1C)
                    {
                        // The 1C row is written over its own connection, made from the 1C settings.
                        using (MySqlConnection conn1C = new MySqlConnection(config.getConnString()))
                        {
                            conn1C.Open();
                            dcmd.Connection = conn1C;
                            // The command is reused, so the listener parameters must be cleared
                            // before the 1C parameters are added.
                            dcmd.Parameters.Clear();
                            dcmd.CommandText = "insert into fm_1c_object (id,imei,obj_type,name) values(@id,@imei,@obj_type,@name)";
                            dcmd.Parameters.AddWithValue("@id", this.Uid);
                            dcmd.Parameters.AddWithValue("@imei", this.IMEI);
                            dcmd.Parameters.AddWithValue("@obj_type", "NUC-51");
                            dcmd.Parameters.AddWithValue("@name", this.Name);
                            dcmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                fmServer.OnError(exc);
                res = exc.Message;
            }
            finally
            {
                conn.Close();
            }
            return res;
        }

        public override string updateObject(ref MySqlConnection conn)
        {
            return base.updateObject(ref conn);
        }
        public override string deleteObject()
        {
            return base.deleteObject();
        }        
    }
}
