/*
 * Models an object of class OC_BM on top of fmObject, where each persistence override first calls
 * the base version and goes on only when the base reports success. Saving adds a row to
 * listener_table with obj_type 'BM'. When the 1C configuration loads and has use1C set, saving
 * also adds a row to fm_1c_object over a separate connection. Errors are passed to
 * fmServer.OnError, and the string-returning methods hand back the exception message, so null or
 * empty means success.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public class AcademyMBF : fmObject
    {
        public AcademyMBF()
        {
            // The constructor sets ClassType and gives Commands and Sensors new empty lists, so
            // every new instance starts with non-null collections.
            ClassType = fmObjectClassEnum.OC_BM;
            Commands = new System.Collections.Generic.List<fmCommand>();
            Sensors = new System.Collections.Generic.List<fmSensor>();
        }

        /// <summary>
        /// Returns whatever the base load returns; if the base throws, the error goes to
        /// fmServer.OnError and the method returns false.
        /// </summary>
        public override bool loadObject(ref MySqlConnection conn)
        {
            FM_Address addr = new FM_Address();
            Boolean Res = false;
            DateTime LastPoint;
            try
            {
                return base.loadObject(ref conn);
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
                // The base save runs first; a non-empty string from it is an error message and
                // ends the save before any row is written here.
                Result = base.saveObject();
                if (!String.IsNullOrEmpty(Result)) return Result;
                conn.Open();
                string sqlquery = "";
                MySqlCommand cmd = new MySqlCommand(sqlquery, conn);
                // Uid and the two literals are formatted into the SQL, while imei and the
                // fmTranslitter.getTranslit form of Name are parameters; for Uid 42 the text reads
                // values(42,@imei,'','BM',@name).
                cmd.CommandText = String.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{1}','{2}',@name)",
                    Uid, "", "BM");
                cmd.Parameters.AddWithValue("@imei", IMEI);
                cmd.Parameters.AddWithValue("@name", fmTranslitter.getTranslit(Name));
                cmd.ExecuteNonQuery();
                // Clearing the parameters lets the same command be reused for the 1C insert, which
                // adds @imei and @name again.
                cmd.Parameters.Clear();
                fm1CServerConfiguration conf = new fm1CServerConfiguration();
                // If loadConfig returns false or use1C is off, no 1C row is written and the save
                // still returns null.
                if (conf.loadConfig())
                {
                    if (conf.use1C)
                    {
                        // The 1C row is written over its own connection, made from the 1C settings.
                        using (MySqlConnection conn1C = new MySqlConnection(conf.getConnString()))
                        {
                            conn1C.Open();
                            cmd.Connection = conn1C;
                            // Here the format arguments are in the other order, with {1} as Uid
                            // and {0} as 'BM', and Name is sent as is rather than through
                            // fmTranslitter.getTranslit.
                            cmd.CommandText = String.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", "BM", Uid);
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
                // Any exception in the listener or 1C insert comes back as its message; nothing
                // here undoes rows written before the failure.
                Result = err.Message;
            }
            finally
            {
                // Close runs on every path, including the early return after a base failure when
                // the connection was never opened.
                conn.Close();
            }
            return Result;
        }

        public override string updateObject(ref MySqlConnection conn)
        {
            String Result = null;
            // Only the base update does work here; its message, or null, is the result.
            Result = base.updateObject(ref conn);
            if (!String.IsNullOrEmpty(Result)) return Result;

            try
            {
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                Result = e.Message;
            }
            finally
            {
            }
            return Result;
        }

        public override string deleteObject()
        {
            String Result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            // The delete is done by the base class alone, and its result is returned as is.
            Result = base.deleteObject();
            if (!String.IsNullOrEmpty(Result)) return Result;
            MySqlCommand cmd = new MySqlCommand("", conn);
            try
            {
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                Result = e.Message;
            }
            finally
            {
            }
            return Result;
        }
    }
}
