/*
 * Models an object of class OC_AT200 on top of fmObject, adding a device password and coordinates
 * kept in the fm_at200 table keyed by uid. Each operation runs the base version first and stops if
 * that fails. Load reads devicepass from fm_at200 and lat/lon from fm_object. Save creates
 * fm_at200 if it is absent, then inserts into it, into listener_table and optionally into
 * fm_1c_object. Update rewrites fm_at200 and listener_table, and delete removes the fm_at200 row;
 * errors go to fmServer.OnError, and the string results carry the message, with null meaning
 * success.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public class fmMorionAT200 : fmObject
    {
        /// <summary>
        /// Пароль для подключения к контроллеру
        /// </summary>
        public string DevicePassword;

        public fmMorionAT200()
        {
            ClassType = fmObjectClassEnum.OC_AT200;
            Commands = new System.Collections.Generic.List<fmCommand>();
            Sensors = new System.Collections.Generic.List<fmSensor>();
        }

        public override bool loadObject(ref MySqlConnection conn)
        {
            Boolean Res = false;
            FM_Address addr = new FM_Address();
            try
            {
                // A failed base load returns false before the fm_at200 query runs.
                if (!base.loadObject(ref conn)) return Res;
                // The join takes the password from fm_at200 and the coordinates from fm_object for
                // the same uid, so without an fm_at200 row the result is empty.
                string strSQLQuery = String.Format("select t1.devicepass,t2.lat,t2.lon from fm_at200 as t1, fm_object as t2 where t1.uid={0} and t1.uid=t2.uid", Uid);
                MySqlDataAdapter SQLAdapter = new MySqlDataAdapter(strSQLQuery, conn);
                DataTable Table = new DataTable();
                SQLAdapter.Fill(Table);
                // With zero rows the method returns false, even though the base load succeeded.
                if (Table.Rows.Count == 0)
                    return false;
                DevicePassword=Table.Rows[0]["devicepass"].ToString();
                // TryParse sets Lat, and Lon on the next line, to 0 when the column is NULL or
                // does not parse, and the load still succeeds.
                Double.TryParse(Table.Rows[0]["lat"].ToString(), out Lat);
                Double.TryParse(Table.Rows[0]["lon"].ToString(), out Lon);
                Res = true;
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
                // Creates fm_at200 on a first save if it does not exist, so the insert below does
                // not rely on the table already being there.
                cmd.CommandText = String.Format("create table if not exists fm_at200 (uid bigint, devicepass varchar(8),lat double,lon double, index uid_idx(uid))", new object[0]);
                cmd.ExecuteNonQuery();
                // The coordinates are written as literals with any comma changed to a dot, so a
                // culture whose ToString gives 55,75 still yields the SQL number 55.75.
                cmd.CommandText = String.Format("insert into fm_at200(uid,devicepass,lat,lon) values({0},@devicepass,{1},{2})", Uid,
                    Lat.ToString().Replace(',', '.'), Lon.ToString().Replace(',', '.'));
                cmd.Parameters.AddWithValue("@devicepass", DevicePassword);
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                // This listener row carries the device password and the plain Name, with obj_type
                // 'MorionAT200'.
                cmd.CommandText = String.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,@password,'{1}',@name)",
                    Uid, "MorionAT200");
                cmd.Parameters.AddWithValue("@imei", IMEI);
                cmd.Parameters.AddWithValue("@password", DevicePassword);
                cmd.Parameters.AddWithValue("@name", Name);
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                fm1CServerConfiguration conf = new fm1CServerConfiguration();
                if (conf.loadConfig())
                {
                    if (conf.use1C)
                    {
                        // The 1C row is written over its own connection, made from the 1C settings.
                        using (MySqlConnection conn1C = new MySqlConnection(conf.getConnString()))
                        {
                            conn1C.Open();
                            cmd.Connection = conn1C;
                            cmd.CommandText = String.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", "MorionAT200", Uid);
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
                conn.Close();
            }
            return Result;
        }

        public override string updateObject(ref MySqlConnection conn)
        {
            String Result = null;
            Result = base.updateObject(ref conn);
            if (!String.IsNullOrEmpty(Result)) return Result;

            #region Check MySQL connection
            MySqlCommand cmd = new MySqlCommand("", conn);
            try
            {
                // select version() serves as a probe: if it throws, the passed-in connection is
                // treated as unusable and replaced.
                MySqlCommand scmd = new MySqlCommand("select version()", conn);
                scmd.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                // Because conn is a ref parameter, the caller gets back this new open connection,
                // and cmd is pointed at it for the updates below.
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                cmd.Connection = conn;
            }
            #endregion

            try
            {
                // The password and coordinates are rewritten with the same comma-to-dot conversion
                // as in saveObject, matched on uid = Uid.
                cmd.CommandText = String.Format("update fm_at200 set devicepass=@devicepass, lat={1}, lon={2} where uid={0}", Uid,
                    Lat.ToString().Replace(',','.'), Lon.ToString().Replace(',', '.'));
                cmd.Parameters.AddWithValue("@devicepass", DevicePassword);
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                // listener_table is kept in step with the new password and name, matched by
                // objectid; fm_1c_object is not updated here.
                cmd.CommandText = String.Format("update listener_table set password=@password, obj_name=@name where objectid={0}", Uid);
                cmd.Parameters.AddWithValue("@password", DevicePassword);
                cmd.Parameters.AddWithValue("@name", Name);
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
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
            // The base delete runs before the fm_at200 cleanup, and if it reports an error the
            // fm_at200 row is left in place.
            Result = base.deleteObject();
            if (!String.IsNullOrEmpty(Result)) return Result;
            MySqlCommand cmd = new MySqlCommand("", conn);
            try
            {
                conn.Open();
                // Removes every fm_at200 row with this uid; this method does not delete
                // listener_table rows.
                cmd.CommandText = String.Format("delete from fm_at200 where uid={0}", Uid);
                cmd.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                Result = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return Result;
        }
    }
}
