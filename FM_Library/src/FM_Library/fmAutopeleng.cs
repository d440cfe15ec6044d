/*
 * Describes an object of class OC_Autopeleng and registers it for the listener when it is saved.
 * saveObject first lets the base class save, then inserts a listener_table row with the IMEI
 * stripped of "ap" and a transliterated name. When the 1C configuration loads and is enabled, it
 * also writes a fm_1c_object row in that other database. Loading, updating and deleting are left
 * to the base class.
 */
using System;
using System.Collections.Generic;
using LanviNo;
using MySql.Data.MySqlClient;

namespace FM_Library
{
    [Serializable]
	public class fmAutopeleng : fmObject
	{
		public fmAutopeleng()
            : base()
        {
            ClassType = fmObjectClassEnum.OC_Autopeleng;
            Commands = new List<fmCommand>();
			Sensors = new List<fmSensor>();		
        }

		public override bool loadObject(ref MySqlConnection conn)
        {
            return base.loadObject(ref conn);
        }

		/// <summary>
		/// Returns null on success, or else the base class's message or the exception's message. A
		/// base message stops it before any insert.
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
                    Uid, "", "Autopeleng");
                // Replace drops every "ap" in the IMEI, not only a prefix, so "ap123" becomes
                // "123"; the 1C row below keeps the full IMEI.
                com.Parameters.AddWithValue("@imei", IMEI.Replace("ap", ""));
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
						// The command is reused on the 1C connection, so its old parameters are
						// cleared before @imei is added again.
						com.Parameters.Clear();
						com.CommandText = string.Format("insert into fm_1c_object (id,imei,obj_type,name) values({1},@imei,'{0}',@name)", "Autopeleng", Uid);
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
                // Also runs on the early return after a base error, when conn was never opened.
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
