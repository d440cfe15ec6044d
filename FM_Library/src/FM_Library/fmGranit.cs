using System;
using System.Collections.Generic;
using LanviNo;
using MySql.Data.MySqlClient;
namespace FM_Library
{
    /// <summary>
    /// Класс, который отвечает за все функции объекта Granit
    /// </summary>
    [Serializable]
    public class fmGranit:fmObject
    {
        /// <summary>
        /// Конструктор объекта Granit
        /// </summary>
        public fmGranit()
        {
            ClassType = fmObjectClassEnum.OC_Granit;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        /// <summary>
        /// Загружает из базы данных все параметры объекта по его Uid
        /// </summary>
        /// <returns>Возвращает признак удачного выполнения функции</returns>
        public override bool loadObject(ref MySqlConnection conn)
        {
            bool isLoaded = false;
            
            try
            {
                return base.loadObject(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
            
            return isLoaded;
        }

        /// <summary>
        /// Сохраняет в базу данных все параметры класса
        /// </summary>
        /// <returns>Возвращает признак удачного выполнения функции</returns>
        public override string saveObject()
        {
            string result = null;
            MySqlConnection conn =
                new MySqlConnection(fmServer.getConnectionString());
            try
            {
                // The base record is written first on its own connection; a non-empty message from
                // it stops here, before anything goes into listener_table.
                result = base.saveObject();
                if (!string.IsNullOrEmpty(result))
                    return result;

                //Вставка необходимых данных из этого класса в БД
                conn.Open();
                string sql = "";
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                // The password is always stored empty and the type is fixed to 'Granit'; the
                // listener row carries the transliterated name, not the raw one.
                cmd.CommandText = @"insert into listener_table (objectid,imei,password,obj_type,obj_name) values(@objectid,@imei,'','Granit',@objname)";
                cmd.Parameters.AddWithValue("@objectid", Uid);
                // Every "granit" substring is removed from the IMEI for the listener row, while
                // the accounting row below keeps the full IMEI.
                cmd.Parameters.AddWithValue("@imei", this.IMEI.Replace("granit",""));
                cmd.Parameters.AddWithValue("@objname", fmTranslitter.getTranslit(Name));
                cmd.ExecuteNonQuery();

                #region Интеграция с ERP 1C 
                //Определяем необходимость интеграции с ERP 1C, при необходимости, загружаем информацию об подключении
                //к базе 1C
                fm1CServerConfiguration sc1c = new fm1CServerConfiguration();
                // The accounting insert runs only when the configuration loads and use1C is set; a
                // config that fails to load skips it without an error.
                if (sc1c.loadConfig() == true)
                {
                    if (sc1c.use1C)
                    {
                        //Сохраняем id и imei из параметров объекта в БД графическог сервера в таблицу fm_1c_object
                        // The 1C row is written over its own connection, made from the 1C settings.
                        using (MySqlConnection conn1C = new MySqlConnection(sc1c.getConnString()))
                        {
                            conn1C.Open();
                            cmd.Connection = conn1C;
                            // The listener parameters are cleared because this command object is
                            // reused and @imei would otherwise keep its trimmed value.
                            cmd.Parameters.Clear();
                            cmd.CommandText = @"insert into fm_1c_object (id,imei,obj_type,name) values(@id,@imei,'Granit',@name)";
                            cmd.Parameters.AddWithValue("@id", Uid);
                            cmd.Parameters.AddWithValue("@imei", IMEI);
                            cmd.Parameters.AddWithValue("@name", Name);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                // An exception after the listener insert leaves that row in place; the caller
                // receives only the message text.
                result = ex.Message;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Обновляет в базе данных все параметры класса
        /// </summary>
        /// <returns>Возвращает признак удачного выполнения функции</returns>
        public override string updateObject(ref MySqlConnection conn)
        {
            string result = null;
            // A non-empty result from the base update returns before the connection check.
            result = base.updateObject(ref conn);
            if (!string.IsNullOrEmpty(result))
                return result;
            //проверка необходимости переподключения к базе данных из-за разрыва соединения
            MySqlCommand cmd = new MySqlCommand("", conn);
            try
            {
                //Проверка соединения с базой данных(ping) и при необходимости переподключение к ней
                MySqlCommand cmd1 = new MySqlCommand("select version()", conn);
                cmd1.ExecuteNonQuery();
            }
            catch
            {
                // The ping failing is taken as a dropped link: a fresh connection is opened and
                // handed back through the ref parameter, replacing the caller's object.
                conn = new MySqlConnection(fmServer.getConnectionString());
                conn.Open();
            }
            try
            {
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
                result = ex.Message;
            }
            finally
            {
            }
            return result;
        }

        /// <summary>
        /// Удаляет из базы данных все параметры класса
        /// </summary>
        /// <returns>Возвращает признак удачного выполнения функции</returns>
        public override string deleteObject()
        {
            string result = null;
            MySqlConnection conn =
                new MySqlConnection(fmServer.getConnectionString());
            // The base delete runs before this connection is ever opened; a non-empty message from
            // it is returned as is.
            result = base.deleteObject();
            if (!string.IsNullOrEmpty(result))
                return result;
            MySqlCommand cmd = new MySqlCommand("", conn);
            try
            {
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
    }
}
