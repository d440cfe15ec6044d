/*
 * Adds listener_table upkeep to the IntelliTrac X8 terminal card. After the base class has saved
 * the object, it inserts a row linking the object's Uid to its IMEI without the itx8 prefix. After
 * an update it refreshes that row's name. Loading and deleting are left to the base class, whose
 * deleteObject already removes the listener_table row.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    /// <summary>
    /// Описывает карту устройства IntelliTrac X8
    /// </summary>
    [Serializable]
    public class fmIntelliTracX8 : fmObject
    {
        /// <summary>
        /// Sets the class type and fresh empty lists, so a new card has no sensors or commands
        /// until it is loaded or filled in.
        /// </summary>
        public fmIntelliTracX8()
        {
            ClassType = fmObjectClassEnum.OC_IntelliTracX8;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        public override bool loadObject(ref MySqlConnection conn)
        {
            return base.loadObject(ref conn);
        }

        /// <summary>
        /// Сохраняет карту и регистрирует терминал в listener_table
        /// </summary>
        public override string saveObject()
        {
            // The base save runs first and returns null on success. Any error returns at once, so
            // no listener_table row is made for an object that was not stored.
            string result = base.saveObject();
            if (!string.IsNullOrEmpty(result))
                return result;
            // A separate connection is opened here and closed in finally; the base save has
            // already closed its own.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("insert into listener_table (objectid,imei,password,obj_type,obj_name) values(@objectid,@imei,'','IntelliTrac-X8',@obj_name)", conn);
                cmd.Parameters.AddWithValue("@objectid", Uid);
                // base.saveObject has already put the itx8 prefix on IMEI, so it is stripped here;
                // Replace removes every occurrence, e.g. itx8123 becomes 123.
                cmd.Parameters.AddWithValue("@imei", (IMEI ?? "").Replace("itx8", ""));
                cmd.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name) ?? "");
                cmd.ExecuteNonQuery();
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

        public override string updateObject(ref MySqlConnection conn)
        {
            string result = base.updateObject(ref conn);
            if (!string.IsNullOrEmpty(result))
                return result;
            try
            {
                // Only the name is refreshed; the imei column keeps the value written at save
                // time.
                MySqlCommand cmd = new MySqlCommand("update listener_table set obj_name=@obj_name where objectid=@objectid", conn);
                cmd.Parameters.AddWithValue("@objectid", Uid);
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

        public override string deleteObject()
        {
            return base.deleteObject();
        }
    }
}
