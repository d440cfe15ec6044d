using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    /// <summary>
    /// Описывает карту устройства Teltonika
    /// </summary>
    [Serializable]
    public class fmTeltonikaFM4 : fmObject
    {

        /// <summary>
        /// Инициализирует устройства Teltonika
        /// </summary>
        public fmTeltonikaFM4()
        {
            ClassType = fmObjectClassEnum.OC_TeltonikaFM4;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        /// <summary>
        /// Заполняет карту данными из базы данных
        /// </summary>
        /// <param name="conn">Соединение с базой данных</param>
        /// <returns>Если заполнение прошло успешно, возвращает пустую строку. Если произошла ошибка, выводит текст ошибки</returns>
        public override bool loadObject(ref MySqlConnection conn)
        {
            return base.loadObject(ref conn);
        }

        /// <summary>
        /// Сохраняет карту в базу данных
        /// </summary>
        /// <returns>Если сохранение прошло успешно, возвращает пустую строку. Если произошла ошибка, выводит текст ошибки</returns>
        public override string saveObject()
        {
            string result = null;
            // The connection is opened only after the base save succeeds, so an early return
            // leaves it unopened; the finally block still closes it.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // The base save must succeed first: its non-empty result is returned unchanged and
                // no listener or accounting rows are written.
                result = base.saveObject();
                if (!string.IsNullOrEmpty(result))
                    return result;
                conn.Open();
                string query = "";
                MySqlCommand cmd = new MySqlCommand(query, conn);

                // The password column is always written as an empty string and the type tag is
                // fixed, so every Teltonika device shares the same listener credentials.
                cmd.CommandText = string.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{1}','{2}',@obj_name)", Uid, "", "Teltonika-FM4");
                cmd.Parameters.AddWithValue("@imei", IMEI ?? "");
                cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name) ?? "");
                cmd.ExecuteNonQuery();

                // The accounting insert runs only when the config loads and enables it; if it
                // throws, the listener row above is already committed and the error text is
                // returned.
                fm1CServerConfiguration cfg = new fm1CServerConfiguration();
                
                if (cfg.loadConfig())
                {
                    if (cfg.use1C)
                    {
                        // The 1C row is written over its own connection, made from the 1C settings.
                        using (MySqlConnection conn1C = new MySqlConnection(cfg.getConnString()))
                        {
                            conn1C.Open();
                            cmd.Connection = conn1C;
                            // Parameters from the listener insert must be cleared, or the repeated
                            // names would be added twice.
                            cmd.Parameters.Clear();
                            cmd.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", "Teltonika-FM4", Uid);
                            cmd.Parameters.AddWithValue("@imei", IMEI ?? "");
                            cmd.Parameters.AddWithValue("@name", Name ?? "");
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
             }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
                conn.Close();
            }           
            return result;
        }

        /// <summary>
        /// Обновляет карту в базе данных
        /// </summary>
        /// <returns>Если обновление прошло успешно, возвращает пустую строку. Если произошла ошибка, выводит текст ошибки</returns>
        public override string updateObject(ref MySqlConnection conn)
        {
            string result = null;
            result = base.updateObject(ref conn);
            if (!string.IsNullOrEmpty(result))
                return result;
            // The command is built before the liveness check so that it can be moved to a fresh
            // connection if the passed one is dead.
            MySqlCommand cmd = new MySqlCommand("", conn);
            try
            {
                // This probes the caller's connection; any failure replaces it through the ref
                // parameter, so the caller receives the new open connection.
                MySqlCommand cmd_check = new MySqlCommand("select version()", conn);
                cmd_check.ExecuteNonQuery();
            }
            catch
            {
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
                cmd.Connection = conn;
            }
            try
            {
                // The password is reset to an empty string on every update; the IMEI and type are
                // not changed here.
                cmd.CommandText = string.Format("update listener_table set password='{1}',obj_name=@obj_name where objectid={0}", Uid, "");
                cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name) ?? "");
                cmd.ExecuteNonQuery();                
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }           
            return result;
        }

        /// <summary>
        /// Удаляет карту из базы данных
        /// </summary>
        /// <returns>Если удаление прошло успешно, возвращает пустую строку. Если произошла ошибка, выводит текст ошибки</returns>
        public override string deleteObject()
        {
            return base.deleteObject();
        }
    }
}
