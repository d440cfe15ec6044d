/*
 * Describes an object of class OC_SkyAndroid and registers it for the listener when it is saved.
 * saveObject runs the base save first, then inserts a listener_table row with the unchanged IMEI
 * and a transliterated name. When the 1C configuration loads and is enabled, it also writes a
 * fm_1c_object row through a separate connection. Updating and deleting go straight to the base
 * class.
 */
using System;
using System.Collections.Generic;
using LanviNo;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
	public class fmSkyAndroid : fmObject
	{
		public fmSkyAndroid()
            : base()
        {
            ClassType = fmObjectClassEnum.OC_SkyAndroid;
            Commands = new List<fmCommand>();
			Sensors = new List<fmSensor>();		
        }

		/// <summary>
		/// Same as the base load, except that an exception is reported and turned into false.
		/// </summary>
		public override bool loadObject(ref MySqlConnection conn)
        {
			bool res = false;
            try
            {
                res = base.loadObject(ref conn);
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }

            return res;
        }

		/// <summary>
		/// Returns null on success, or else the base save's message or the exception's message. A
		/// base message ends it before anything is inserted.
		/// </summary>
		public override string saveObject()
        {
            string mes = null;
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            try
            {
                mes = base.saveObject();
                if (!String.IsNullOrEmpty(mes)) return mes;
                conn.Open();
                string q = "";
                MySqlCommand com = new MySqlCommand(q, conn);

                com.CommandText = string.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,'{1}','{2}',@obj_name)",
                    Uid, "", "SkyAndroid");
                com.Parameters.AddWithValue("@imei", IMEI);
                com.Parameters.AddWithValue("@obj_name", fmTranslitter.getTranslit(Name));
                com.ExecuteNonQuery();

                //1С
				fm1CServerConfiguration SetUp = new fm1CServerConfiguration();
				// The 1C row is written over its own connection, made from the 1C settings.
				if (SetUp.loadConfig() && SetUp.use1C)
				{
					using (MySqlConnection conn1C = new MySqlConnection(SetUp.getConnString()))
					{
						conn1C.Open();
						com.Connection = conn1C;
						// Parameters are cleared because the command is reused and @imei is added
						// again for the 1C insert.
						com.Parameters.Clear();
						com.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", "SkyAndroid", Uid);
						com.Parameters.AddWithValue("@imei", IMEI);
						com.Parameters.AddWithValue("@name", Name);
						com.ExecuteNonQuery();
					}
				}

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                mes = e.Message;
            }
            finally
            {
                // Also runs when a base error returns early, before conn was opened.
                conn.Close();
            }

            return mes;
        }

		public override string updateObject(ref MySqlConnection conn)
        {
            return base.updateObject(ref conn);
        }
		
		public override string deleteObject()
        {
            return base.deleteObject();
        }
	}
}
