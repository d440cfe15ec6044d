/*
 * A Fort200 device object that extends fmObject with a config file name, a device password and
 * coordinates, kept in its own fm_fort200 table keyed by uid. Each persistence method runs the
 * base-class step first and stops if it fails (false or a non-empty message), then handles the
 * extra columns. Saving also registers the device in listener_table with its IMEI, password and
 * transliterated name, and, when the 1C configuration is enabled, in fm_1c_object over a separate
 * connection. Updating refreshes fm_fort200 and the listener row; deleting removes the fm_fort200
 * row after the base delete.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MySql.Data.MySqlClient;
using System.Data;

namespace FM_Library
{
    // класс объектов Fort200
    [Serializable()]
    public class fmFort200 : fmObject
    {
        public string ConfigFile;    // име файла, содержащего команды на устройстве 
        public string DevicePassword;   // пароль устройства

        /// <summary>
        /// Marks the object as OC_Fort200 and starts it with empty command and sensor lists.
        /// </summary>
        public fmFort200()
            : base()
        {
            ClassType = fmObjectClassEnum.OC_Fort200;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        // загружает объект из таблицы БД
        public override bool loadObject(ref MySqlConnection conn)
        {
            bool Result = false;
            try
            {
                // Base fields, Uid among them, must load first because the query below filters on
                // Uid.
                if (!base.loadObject(ref conn)) return Result;
                string selectQuery = string.Format("select t1.cfgfile, t1.devicepass,t1.lat,t1.lon from fm_fort200 as t1 where t1.uid={0}", Uid);

                MySqlDataAdapter da = new MySqlDataAdapter(selectQuery, conn);
                DataTable dt = new DataTable();
                da.Fill(dt);
                // If there is no fm_fort200 row for this uid, the load fails even though the base
                // data was loaded.
                if (dt.Rows.Count == 0) return false;
                ConfigFile = dt.Rows[0]["cfgfile"].ToString();
                DevicePassword = dt.Rows[0]["devicepass"].ToString();
                // TryParse uses the current culture and writes 0 on failure, so a null or
                // unparsable coordinate becomes 0 instead of an error.
                double.TryParse(dt.Rows[0]["lat"].ToString(), out Lat);
                double.TryParse(dt.Rows[0]["lon"].ToString(), out Lon);
                Result = true;
            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
            }
            finally
            {
            }

            return Result;
        }

        // сохраняет объект в БД
        public override string saveObject()
        {
            string Result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // A null or empty result from the base save means success; any message is returned
                // unchanged and none of the tables below is written.
                Result = base.saveObject();
                if (!String.IsNullOrEmpty(Result)) return Result;
                //----------MAIN QUERY-----------
                conn.Open();
                string commandQuery = "";
                MySqlCommand Cmd = new MySqlCommand(commandQuery, conn);

                // Creates the table on first save with an index on uid; devicepass is limited to 8
                // characters.
                Cmd.CommandText = string.Format("create table if not exists fm_fort200 (uid bigint, cfgfile varchar(255), devicepass varchar(8), lat double,lon double, index uid_idx(uid))");
                Cmd.ExecuteNonQuery();

                Cmd.CommandText = "insert into fm_fort200 (uid,cfgfile,devicepass,lat,lon) values(@uid,@cfgfile,@devicepass,@lat,@lon)";
                Cmd.Parameters.Clear();
                Cmd.Parameters.AddWithValue("@uid", this.Uid);
                Cmd.Parameters.AddWithValue("@cfgfile", ConfigFile);
                Cmd.Parameters.AddWithValue("@devicepass", DevicePassword);
                Cmd.Parameters.AddWithValue("@lat", Lat);
                Cmd.Parameters.AddWithValue("@lon", Lon);
                Cmd.ExecuteNonQuery();

                // Registers the device for the listener, storing the device password and the name
                // transliterated through fmTranslitter.
                Cmd.CommandText = "insert into listener_table (objectid,imei,password,obj_type,obj_name) values(@objectid,@imei,@password,@obj_type,@obj_name)";
                Cmd.Parameters.Clear();
                Cmd.Parameters.AddWithValue("@objectid", this.Uid);
                Cmd.Parameters.AddWithValue("@imei", IMEI);
                Cmd.Parameters.AddWithValue("@password", DevicePassword);
                Cmd.Parameters.AddWithValue("@obj_type", "Fort200");
                Cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                Cmd.ExecuteNonQuery();

                // The 1C insert runs only if the configuration loads and use1C is set. It reuses
                // Cmd but points it at its own using-scoped connection, so the main conn stays
                // open until finally.
                fm1CServerConfiguration fm1CConf = new fm1CServerConfiguration();
                if (fm1CConf.loadConfig() && fm1CConf.use1C)
                {
                    //-----1C
                    using (MySqlConnection conn1C = new MySqlConnection(fm1CConf.getConnString()))
                    {
                        conn1C.Open();
                        Cmd.Connection = conn1C;
                        Cmd.CommandText = "insert into fm_1c_object (id,imei,obj_type,name) values(@id,@imei,@obj_type,@name)";
                        Cmd.Parameters.Clear();
                        Cmd.Parameters.AddWithValue("@id", this.Uid);
                        Cmd.Parameters.AddWithValue("@imei", this.IMEI);
                        Cmd.Parameters.AddWithValue("@obj_type", "Fort200");
                        Cmd.Parameters.AddWithValue("@name", this.Name);
                        Cmd.ExecuteNonQuery();
                    }
                    //------
                }

            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                // No transaction is used, so rows inserted before a failure, including one on the
                // 1C connection, stay in place while the message is returned.
                Result = e.Message;
            }
            finally
            {
                conn.Close();
            }
            return Result;
        }

        // редактирует объект в БД
        public override string updateObject(ref MySqlConnection conn)
        {
            string Result = null;
            // The base update runs first on the caller's connection; a non-empty message stops the
            // method here.
            Result = base.updateObject(ref conn);
            if (!String.IsNullOrEmpty(Result)) return Result;

            MySqlCommand Cmd = new MySqlCommand("", conn);
            try
            {
                // Probes the connection. If the probe fails, a new connection is opened, and
                // because conn is passed by ref it replaces the caller's variable. The caller then
                // holds this new connection.
                MySqlCommand cmd_ = new MySqlCommand("select version()", conn);
                cmd_.ExecuteNonQuery();
            }
            catch
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                Cmd.Connection = conn;
            }
            try
            {
                // Changes existing rows only: if there is no fm_fort200 row for the uid, nothing
                // changes and no error is reported.
                Cmd.CommandText = "update fm_fort200 set cfgfile=@cfgfile,devicepass=@devicepass, lat=@lat, lon=@lon where uid=@uid";
                Cmd.Parameters.Clear();
                Cmd.Parameters.AddWithValue("@uid", Uid);
                Cmd.Parameters.AddWithValue("@cfgfile", ConfigFile);
                Cmd.Parameters.AddWithValue("@devicepass", DevicePassword);
                Cmd.Parameters.AddWithValue("@lat", Lat);
                Cmd.Parameters.AddWithValue("@lon", Lon);
                 Cmd.ExecuteNonQuery();
                // Keeps listener_table in step with the new password and name; this method does
                // not touch the IMEI there.
                Cmd.CommandText = "update listener_table set password=@password,obj_name=@obj_name where objectid=@objectid";
                Cmd.Parameters.Clear();
                Cmd.Parameters.AddWithValue("@objectid", Uid);
                Cmd.Parameters.AddWithValue("@password", DevicePassword);
                Cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                 Cmd.ExecuteNonQuery();
            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                Result = e.Message;
            }
            finally
            {
            }
            return Result;
        }
        // удаляет объект из БД
        public override string deleteObject()
        {
            string Result = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            // The base delete runs before the connection is opened; if it fails, its message is
            // returned and fm_fort200 is left as it was.
            Result = base.deleteObject();
            if (!String.IsNullOrEmpty(Result)) return Result;
            MySqlCommand Cmd = new MySqlCommand("", conn);
            try
            {
                conn.Open();
                Cmd.CommandText = string.Format("delete from fm_fort200 where uid={0}", Uid);
                Cmd.ExecuteNonQuery();
            }
            catch (System.Exception e)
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
