using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    /// <summary>
    /// Описывает карту устройства STATT
    /// </summary>
    [Serializable]
    public class fmSTATTClass : fmObject
    {

        /// <summary>
        /// Инициализирует карту устройства STATT
        /// </summary>
        public fmSTATTClass()
        {
            ClassType = fmObjectClassEnum.OC_STATT;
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
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                result = base.saveObject();
                if (!string.IsNullOrEmpty(result))
                    return result;
                conn.Open();
                string query = "";
                MySqlCommand cmd = new MySqlCommand(query, conn);

                cmd.CommandText = string.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{1}','{2}',@obj_name)", Uid, "", "STATT");
                // The listener table gets the IMEI with "statt" removed, while the accounting
                // table below gets it unchanged; a null IMEI throws here and is reported as the
                // error text.
                cmd.Parameters.AddWithValue("@imei", IMEI.Replace("statt", ""));
                cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name) ?? "");
                cmd.ExecuteNonQuery();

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
                            cmd.Parameters.Clear();
                            cmd.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", "STATT", Uid);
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
            return base.updateObject(ref conn);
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
