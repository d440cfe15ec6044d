/*
 * Represents one tracked device type as an fmObject whose load and delete are just the base
 * behaviour, while save and update also keep a matching row in listener_table. Saving runs the
 * base save first and stops on any non-empty description it returns. It then inserts the listener
 * row over its own connection and, when fm1CServerConfiguration loads and enables it, a row in
 * fm_1c_object over a second connection. Update works on a connection handed in by reference and
 * may swap it for a fresh one. Failures are reported and returned as the exception message.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
    public class fmMelviNorNeo:fmObject
    {
        /// <summary>
        /// Sets the class tag and starts with empty command and sensor lists, so callers can add to
        /// them without null checks.
        /// </summary>
        public fmMelviNorNeo()
        {
            ClassType = fmObjectClassEnum.OC_MelviNorNeo;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        /// <summary>
        /// Загружает из Базы данных все, что связанно с этим объектом и заполняет соответствующие поля
        /// </summary>
        public override bool loadObject(ref MySqlConnection conn)
        {
            return base.loadObject(ref conn);
        }

        /// <summary>
        /// Сохраняет информация об объекте в базу данных
        /// </summary>
        public override string saveObject()
        {
            string resultOfOperationDescription = null;

            // Created before the try so the finally block can close it on every path, including
            // the early return that comes before Open.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try //in any method execution we will be shure that connection will be closed
            {
                resultOfOperationDescription = base.saveObject();
                if (!String.IsNullOrEmpty(resultOfOperationDescription)) { return resultOfOperationDescription; }
                conn.Open();
                string cmd = "";
                MySqlCommand comm = new MySqlCommand(cmd, conn);
                // The Uid is formatted into the text, the password column gets an empty string and
                // the type column a fixed label. IMEI and name go in as parameters, with the name
                // transliterated first.
                comm.CommandText = String.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{1}','{2}',@name)", this.Uid, "", "Melvinor NEO");
                comm.Parameters.AddWithValue("@imei", this.IMEI ?? "");
                comm.Parameters.AddWithValue("@name", fmTranslitter.getTranslit(this.Name) ?? "");
                comm.ExecuteNonQuery();
                // The same command object is reused for the next insert, so its parameters are
                // emptied before @imei and @name are added again.
                comm.Parameters.Clear();
                fm1CServerConfiguration config1C = new fm1CServerConfiguration();
                // The second insert happens only if the configuration loads and its use1C flag is
                // set. Unlike the listener row, this one stores the name as entered, without
                // transliteration.
                if (config1C.loadConfig() && config1C.use1C)
                {
                    // The 1C row is written over its own connection, made from the 1C settings.
                    using (MySqlConnection conn1C = new MySqlConnection(config1C.getConnString()))
                    {
                        conn1C.Open();
                        comm.Connection = conn1C;
                        comm.CommandText = String.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", "Melvinor NEO", this.Uid);
                        comm.Parameters.AddWithValue("@imei", this.IMEI ?? "");
                        comm.Parameters.AddWithValue("@name", this.Name ?? "");
                        comm.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported and its message returned, including one from the second
                // database after the listener row was already written. The listener insert is not
                // undone.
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
                // A cheap query probes the caller's connection. If it throws, a new connection is
                // opened, stored back into the ref parameter and attached to the command, so the
                // caller holds the replacement afterwards.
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
                // Only the password (set to empty) and the transliterated name are rewritten; the
                // IMEI stored at save time is left as it was.
                comm.CommandText = String.Format("update listener_table set password='{1}',obj_name=@name where objectid={0}", this.Uid, "");
                comm.Parameters.AddWithValue("@name", fmTranslitter.getTranslit(this.Name) ?? "");
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex); resultOfOperationDescription = ex.Message;
            }
            return resultOfOperationDescription;
        }

        /// <summary>
        /// Удаляет Объект из базы данных
        /// </summary>
        public override string deleteObject()
        {
            return base.deleteObject();
        }
    }
}
