/*
 * Specializes fmObject for the OC_TR203 object class. Loading and deleting go straight to the base
 * class. Saving runs the base save first, then registers the device's IMEI in listener_table. When
 * the configuration from fm1CServerConfiguration loads and its use1C flag is set, saving also
 * writes a row to fm_1c_object over a separate connection built from that configuration.
 */
namespace FM_Library
{
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class fmGlobalSatTR203 : fmObject
    {
        /// <summary>
        /// The constructor only sets the class tag and empty Commands and Sensors lists; everything
        /// else comes from the base class.
        /// </summary>
        public fmGlobalSatTR203()
        {
            ClassType = fmObjectClassEnum.OC_TR203;
            Commands = new List<fmCommand>();
            Sensors = new List<fmSensor>();
        }

        /// <summary>
        /// Same outcome as base.loadObject, except that an exception is logged and turned into
        /// false instead of being thrown.
        /// </summary>
        public override bool loadObject(ref MySqlConnection conn)
        {
            bool result = false;

            try
            {
                result = base.loadObject(ref conn);
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }

            return result;
        }

        /// <summary>
        /// Сохранить данные маяка
        /// </summary>
        public override string saveObject()
        {
            // The base save runs first, and a non-empty message from it returns at once before any
            // listener row is written. Both inserts use Uid as it stands after that base save.
            string result = null;

            using (var connection = new MySqlConnection(fmServer.getConnectionString()))
            {
                try
                {
                    result = base.saveObject();

                    if (!string.IsNullOrEmpty(result))
                    {
                        return result;
                    }

                    connection.Open();

                    string commandText = "";
                    MySqlCommand command = new MySqlCommand(commandText, connection);

                    command.CommandText = string.Format("insert into listener_table (objectid,imei,obj_type,obj_name) values({0},@imei,@objType,@objName)", Uid);
                    command.Parameters.AddWithValue("@imei", IMEI);
                    command.Parameters.AddWithValue("@objType", "TR203");
                    // listener_table receives a transliterated name from fmTranslitter, while
                    // fm_1c_object below receives Name unchanged.
                    command.Parameters.AddWithValue("@objName", fmTranslitter.getTranslit(Name));
                    command.ExecuteNonQuery();

                    fm1CServerConfiguration cfg = new fm1CServerConfiguration();
                    // If the config fails to load or use1C is false, no second row is written and
                    // the result stays whatever the base save returned.
                    bool cfgLoad = cfg.loadConfig();

                    if (cfgLoad && cfg.use1C)
                    {

                        // The 1C row is written over its own connection, made from the 1C settings.
                        using (MySqlConnection conn1C = new MySqlConnection(cfg.getConnString()))
                        {
                            conn1C.Open();
                            // The same command is moved to the second connection, and its
                            // parameters are cleared so each name is bound only once for the new
                            // insert.
                            command.Connection = conn1C;
                            command.Parameters.Clear();
                            command.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({0},@imei,@objType,@name)", Uid);
                            command.Parameters.AddWithValue("@imei", IMEI);
                            command.Parameters.AddWithValue("@objType", "TR203");
                            command.Parameters.AddWithValue("@name", Name);
                            command.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    fmServer.OnError(ex);
                    // Once the base save has succeeded, a failure here still returns the exception
                    // text, but the base save is not undone.
                    result = ex.Message;
                }
                finally
                {
                    connection.Close();
                }
            }
            return result;
        }

        public override string deleteObject()
        {
            return base.deleteObject();
        }
    }
}
