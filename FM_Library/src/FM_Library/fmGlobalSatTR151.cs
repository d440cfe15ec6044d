/*
 * Models an object of class OC_TR151 on top of fmObject, and its only added work is in saving.
 * After the base save succeeds, it registers the object in listener_table under obj_type 'TR151'.
 * If the 1C configuration enables it, the object is also registered in fm_1c_object over a second
 * connection. Loading and deleting pass straight through to the base class, with load errors sent
 * to fmServer.OnError and turned into false.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public class fmGlobalSatTR151 : fmObject
    {
        
        public fmGlobalSatTR151()
        {
            ClassType = fmObjectClassEnum.OC_TR151;
            Commands = new System.Collections.Generic.List<fmCommand>();
            Sensors = new System.Collections.Generic.List<fmSensor>();
        }
        public override bool loadObject(ref MySqlConnection conn)
        {
            Boolean Res = false;
            try
            {
                // Res stays false when the base throws, so a failed load reaches the caller as
                // false and not as an exception.
                Res=base.loadObject(ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            finally
            {
            }
            return Res;
        }

        public override string saveObject()
        {
            String Result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                Result = base.saveObject();
                if (!String.IsNullOrEmpty(Result)) return Result;
                conn.Open();
                string sqlquery="";
                MySqlCommand cmd = new MySqlCommand(sqlquery, conn);
                // No password column is written for this type; Uid and 'TR151' are formatted into
                // the SQL, while imei and the fmTranslitter.getTranslit form of Name are
                // parameters.
                cmd.CommandText = String.Format("insert into listener_table (objectid,imei,obj_type,obj_name) values({0},@imei,'{1}',@name)",
                    Uid, "TR151");
                cmd.Parameters.AddWithValue("@imei", IMEI);
                cmd.Parameters.AddWithValue("@name", fmTranslitter.getTranslit(Name));
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                fm1CServerConfiguration conf = new fm1CServerConfiguration();
                // When loadConfig returns false or use1C is off, the 1C row is skipped and the
                // save still counts as successful.
                if (conf.loadConfig())
                {
                    if (conf.use1C)
                    {
                        // The 1C row is written over its own connection, made from the 1C settings.
                        using (MySqlConnection conn1C = new MySqlConnection(conf.getConnString()))
                        {
                            conn1C.Open();
                            // The same command object moves to the 1C connection, which is why its
                            // parameters were cleared first, so that @imei and @name are not added
                            // twice.
                            cmd.Connection = conn1C;
                            cmd.CommandText = String.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", "TR151", Uid);
                            cmd.Parameters.AddWithValue("@imei", IMEI);
                            cmd.Parameters.AddWithValue("@name", Name);
                            cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                fmServer.OnError(err);
                Result = err.Message;
            }
            finally
            {
                // The main connection is closed on every path, while the using block closes the 1C
                // connection.
                conn.Close();
            }
            return Result;
        }

        public override string deleteObject()
        {
            return base.deleteObject();
        }
    }
}
