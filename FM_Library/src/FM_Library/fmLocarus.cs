/*
 * A Locarus-type device object built on fmObject, which does most of the persistence. After the
 * base record is saved, it inserts a listener_table row keyed by Uid with a trimmed IMEI and a
 * transliterated name. When the 1C configuration loads and is enabled, it also inserts a
 * fm_1c_object row over a separate connection. Errors go to fmServer.OnError and are returned as
 * message strings, with null meaning success.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public class fmLocarus : fmObject
    {
        /// <summary>
        /// The class tag and empty command and sensor lists are set before any load, so a new
        /// instance is usable without loading.
        /// </summary>
        public fmLocarus()
        {
            ClassType = fmObjectClassEnum.OC_Locarus;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        /// <summary>
        /// Wraps base.loadObject so that an exception is reported and gives false instead of
        /// propagating.
        /// </summary>
        public override bool loadObject(ref MySqlConnection conn)
        {
            FM_Address addr = new FM_Address();

            bool res = false;
            try
            {
                res = base.loadObject(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }

            return res;
        }

        /// <summary>
        /// Returns null on success; a non-empty base result returns before conn is opened, and the
        /// finally block closes conn on every path.
        /// </summary>
        public override string saveObject()
        {
            string tmp = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                 tmp = base.saveObject();
                if (!String.IsNullOrEmpty(tmp)) return tmp;
                 conn.Open();
                //теперь добавляем слушающего
                 string q = "";
                MySqlCommand c = new MySqlCommand(q, conn);
                // Uid is formatted into the text, the password goes in as an empty string and
                // obj_type as "Locarus"; the IMEI and name go in as parameters.
                c.CommandText = string.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{1}','{2}',@objName)", Uid, "", "Locarus");
                // Every "loc" substring is removed, so "loc12345" becomes "12345"; the 1C row
                // below keeps the full IMEI.
                c.Parameters.AddWithValue("@imei", IMEI.Replace("loc", ""));
                c.Parameters.AddWithValue("@objName", fmTranslitter.getTranslit(Name));
                c.ExecuteNonQuery();
                //если надо закидываем в 1с
                fm1CServerConfiguration conf1c = new fm1CServerConfiguration();
                // The 1C insert happens only when loadConfig succeeds and use1C is set.
                if (conf1c.loadConfig() && conf1c.use1C)
                {
                    // The 1C row is written over its own connection, made from the 1C settings.
                    using (MySqlConnection conn1C = new MySqlConnection(conf1c.getConnString()))
                    {
                        conn1C.Open();
                        c.Connection = conn1C;

                        // The command object is reused, so the listener parameters must be cleared
                        // before the 1C ones are added.
                        c.Parameters.Clear();
                        c.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", "Locarus", Uid);
                        c.Parameters.AddWithValue("@imei", IMEI);
                        c.Parameters.AddWithValue("@name", Name);
                        c.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                tmp = ex.Message;
            }
            finally { conn.Close(); }


            return tmp;
            
        }

        /// <summary>
        /// Passes the base result through unchanged; null means success.
        /// </summary>
        public override string updateObject(ref MySqlConnection conn)
        {
            string tmp = null;
            tmp = base.updateObject(ref conn);
            if (!String.IsNullOrEmpty(tmp)) return tmp;
            return tmp;

        }

        public override string deleteObject()
        {
            return base.deleteObject();
        }

    }
}
