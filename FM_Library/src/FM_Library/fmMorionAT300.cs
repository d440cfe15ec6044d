/*
 * Handles another tracked device type as an fmObject that also carries a device password, kept in
 * its own fm_at300 table keyed by uid. Loading reads the base data and then that table's row.
 * Saving runs the base save, creates the table when absent, and inserts three rows: the password
 * row, a listener_table row that reuses the password, and, when enabled, an fm_1c_object row over
 * a separate connection. Update rewrites the password in both fm_at300 and listener_table, and
 * delete removes the fm_at300 row after the base delete succeeds. Each writing method stops at the
 * first non-empty description from its base call.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public class fmMorionAT300 : fmObject
    {
        /// <summary>
        /// Stored in fm_at300.devicepass (a varchar(8) column when this code creates the table) and
        /// copied into listener_table.password. A null value is written as an empty string.
        /// </summary>
        public string DevicePassword;

        public fmMorionAT300()
        {
            ClassType = fmObjectClassEnum.OC_AT300;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        /// <summary>
        /// Загружает из Базы данных все, что связанно с этим объектом и заполняет соответствующие поля
        /// </summary>
        public override bool loadObject(ref MySqlConnection conn)
        {
            // Stays false unless the base load succeeds and an fm_at300 row exists; exceptions are
            // reported and also leave it false.
            bool result = false;
            FM_Address addr = new FM_Address();
            try
            {
                if (!base.loadObject(ref conn))
                    return result;
                string cmd = String.Format("select * from fm_at300 where uid={0}", this.Uid);
                MySqlDataAdapter da = new MySqlDataAdapter(cmd, conn);
                System.Data.DataTable dt = new System.Data.DataTable();
                da.Fill(dt);
                // With no password row the object counts as not loaded, even though the base
                // fields have already been filled.
                if (dt.Rows.Count == 0)
                    return false;
                // Only the first row is read if several share the uid, since the index created on
                // uid does not make it unique.
                this.DevicePassword = dt.Rows[0]["devicepass"].ToString();
                result = true;
            }
            catch (Exception ex)           
                { fmServer.OnError(ex); }
            finally 
                { }
            
            return result;
        }

        /// <summary>
        /// Сохраняет информация об объекте в базу данных
        /// </summary>
        public override string saveObject()
        {
            string resultOfOperationDescription = null;

            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try //in any method execution we will be shure that connection will be closed
            {
                resultOfOperationDescription = base.saveObject();
                if (!String.IsNullOrEmpty(resultOfOperationDescription)) { return resultOfOperationDescription; }
                conn.Open();
                string cmd = "";
                MySqlCommand comm = new MySqlCommand(cmd, conn);
                // Creating the table here lets the first save of this type work on a database that
                // does not have it yet.
                comm.CommandText = String.Format("create table if not exists fm_at300 (uid bigint, devicepass varchar(8), index uid_idx(uid))");
                // debugLog receives the command text with its @ placeholders, not the bound
                // values.
                fmServer.debugLog(comm.CommandText);
                comm.ExecuteNonQuery();
                comm.CommandText = String.Format("insert into fm_at300 (uid,devicepass) values({0},@devicepass)", this.Uid);
                comm.Parameters.AddWithValue("@devicepass", this.DevicePassword ?? "");
                fmServer.debugLog(comm.CommandText);
                comm.ExecuteNonQuery();
                comm.Parameters.Clear();
                // Parameters were cleared above, so @devicepass is bound again here alongside
                // @imei and @name. The object type goes in as a fixed label and the name is stored
                // as entered.
                comm.CommandText = String.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,@devicepass,'{1}',@name)", this.Uid, "MorionAT300");
                comm.Parameters.AddWithValue("@imei", this.IMEI ?? "");
                comm.Parameters.AddWithValue("@devicepass", this.DevicePassword ?? "");
                comm.Parameters.AddWithValue("@name", this.Name ?? "");
                fmServer.debugLog(comm.CommandText);
                comm.ExecuteNonQuery();
                comm.Parameters.Clear();
                fm1CServerConfiguration config1C = new fm1CServerConfiguration();
                // The fm_1c_object insert is made only when the configuration loads and enables
                // it. It runs on its own connection, which the using block closes.
                if (config1C.loadConfig() && config1C.use1C)
                {
                    using (MySqlConnection conn1C = new MySqlConnection(config1C.getConnString()))
                    {
                        conn1C.Open();
                        comm.Connection = conn1C;
                        comm.CommandText = String.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", "MorionAT300", this.Uid);
                        comm.Parameters.AddWithValue("@imei", this.IMEI ?? "");
                        comm.Parameters.AddWithValue("@name", this.Name ?? "");
                        comm.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure at any step leaves the rows already inserted in place; only the
                // message goes back to the caller.
                fmServer.OnError(ex); resultOfOperationDescription = ex.Message;
            }
            finally { conn.Close(); }
            return resultOfOperationDescription;
        }

        /// <summary>
        /// Применяет изменения, внесенные в Объект, к Базе данных
        /// </summary>
        public override string updateObject(ref MySqlConnection conn)
        {
            string resultOfOperationDescription = null;

            resultOfOperationDescription = base.updateObject(ref conn);
            if (!String.IsNullOrEmpty(resultOfOperationDescription)) { return resultOfOperationDescription; }
            MySqlCommand comm = new MySqlCommand("", conn);
            try
            {
                // Probes the passed connection. On failure a new one is opened, stored back in the
                // ref parameter and attached to the command, so the caller holds the replacement
                // afterwards.
                MySqlCommand checkConn = new MySqlCommand("select version()", conn);
                checkConn.ExecuteNonQuery();
            }
            catch
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                comm.Connection = conn;
            }
            try
            {
                comm.CommandText = String.Format("update fm_at300 set devicepass=@devicepass where uid={0}", this.Uid);
                comm.Parameters.AddWithValue("@devicepass", this.DevicePassword ?? "");
                comm.ExecuteNonQuery();
                // Parameters are not cleared between the two statements, so the @devicepass bound
                // for fm_at300 is reused here and only @name is added.
                comm.CommandText = String.Format("update listener_table set password=@devicepass, obj_name=@name where objectid={0}", this.Uid);
                comm.Parameters.AddWithValue("@name", this.Name ?? "");
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex); resultOfOperationDescription = ex.Message;
            }
            finally { }
            return resultOfOperationDescription;
        }

        /// <summary>
        /// Удаляет Объект из базы данных
        /// </summary>
        public override string deleteObject()
        {
            string resultOfOperationDescription = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            // The base delete runs first. If it returns a description, the method exits before
            // this connection is ever opened.
            resultOfOperationDescription = base.deleteObject();
            if (!String.IsNullOrEmpty(resultOfOperationDescription)) { return resultOfOperationDescription; }
            MySqlCommand comm = new MySqlCommand("", conn);
            try
            {
                conn.Open();
                // Within this method only the fm_at300 row is removed; anything else tied to the
                // uid is left to the base delete.
                comm.CommandText = String.Format("delete from fm_at300 where uid={0}", this.Uid);
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex); resultOfOperationDescription = ex.Message;
            }
            finally { conn.Close(); }
            return resultOfOperationDescription;
        }
    }
}
