/*
 * Device object class that marks itself as an AutoGraf V7 object and adds extra database rows when
 * it is saved or deleted. Save runs the base fmObject save first, then writes a listener_table row
 * and an fm_autograph_info row, and, when the 1C configuration is enabled, an fm_1c_object row
 * over a separate connection. Delete removes the fm_autograph_info row only after the base delete
 * returns null. Loading and updating are left to fmObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MySql.Data.MySqlClient;

namespace FM_Library
{
  [Serializable]
  public class fmAutoGrafV7 : fmObject
  {
    #region Constructors
    public fmAutoGrafV7()
      : base()
    {
      ClassType = fmObjectClassEnum.OC_AutografV7;
      Commands = new List<fmCommand>();
      Sensors = new List<fmSensor>();
    } 
    #endregion

    public override bool loadObject(ref MySqlConnection conn)
    {
      return base.loadObject(ref conn);
    }

    /// <summary>
    /// Returns null or an empty string on success, or error text. Base save errors are returned
    /// unchanged, and any later exception is logged and its message returned.
    /// </summary>
    public override String saveObject()
    {
      string ret = null;
      using (MySqlConnection conn = new MySqlConnection((fmServer.getConnectionString())))
      {
        try
        {
          ret = base.saveObject();
          // Stops before opening the connection; the finally block still runs Close on the
          // unopened connection.
          if (!string.IsNullOrEmpty(ret)) return ret;//returning "" or null is good, we need only string with "error text in it"

          conn.Open();
          string com = "";
          using (MySqlCommand comm = new MySqlCommand(com, conn))
          {
            comm.CommandText = String.Format("insert into listener_table (objectid,imei,password,obj_type,obj_name) values({0},@imei,@password,@objtype,@objname)", 
              this.Uid);
            // The listener and 1C rows get the IMEI with "agv7" removed, while fm_autograph_info
            // below stores and deletes by the full IMEI.
            comm.Parameters.AddWithValue("@imei", IMEI.Replace("agv7", ""));
            comm.Parameters.AddWithValue("@password", "");
            comm.Parameters.AddWithValue("@objtype", "AGv7");
            comm.Parameters.AddWithValue("@objname", fmTranslitter.getTranslit(this.Name) ?? "");
            comm.ExecuteNonQuery();
            // The command object is reused, so parameters must be cleared before the next
            // statement adds @imei again.
            comm.Parameters.Clear();
            // Failures creating the info table or inserting its row are ignored, so they never
            // fail the save.
            try
            {
              //создание таблицы с дополнительной информацией: входное напряжение, барометр, расстояние
              comm.CommandText = "create table if not exists fm_autograph_info (imei varchar(30) not null,an1 double default 0, an2 double default 0,extpwr double default 0,intpwr double default 0, cnt1 bigint default 0, cnt2 bigint default 0, cnt3 bigint default 0, cnt4 bigint default 0)";
              comm.ExecuteNonQuery();
            }
            catch
            {
            }
            try
            {
              //запись imei в эту таблицу
              comm.CommandText = "insert into fm_autograph_info (imei) values(@imei)";
              comm.Parameters.AddWithValue("@imei", IMEI ?? "");
              comm.ExecuteNonQuery();
            }
            catch
            {
            }
            // Clears the @imei added for the info row before the 1C insert adds it again.
            comm.Parameters.Clear();
            fm1CServerConfiguration f1cConf = new fm1CServerConfiguration();
            // The 1C row is written only if the configuration loads and has 1C enabled.
            if (f1cConf.loadConfig() && f1cConf.use1C)
            {
              // The 1C row is written over its own connection, made from the 1C settings.
              using (MySqlConnection conn1C = new MySqlConnection(f1cConf.getConnString()))
              {
                  conn1C.Open();
                  // The same command is pointed at the 1C database instead of the main one.
                  comm.Connection = conn1C;
                  comm.CommandText = String.Format("insert into fm_1c_object (id,imei,obj_type,name) values({0},@imei,@objtype,@name)", this.Uid);
                  comm.Parameters.AddWithValue("@imei", this.IMEI.Replace("agv7", ""));
                  comm.Parameters.AddWithValue("@objtype", "AGv7");
                  comm.Parameters.AddWithValue("@name", this.Name ?? "");
                  comm.ExecuteNonQuery();
              }
            }
            
          }
        }
        catch (Exception e)
        {
          fmServer.OnError(e);
          ret = e.Message;
        }
        finally { conn.Close(); }
      }
      return ret;
    }

    public override string updateObject(ref MySqlConnection conn)
    {
      return base.updateObject(ref conn);
    }

    /// <summary>
    /// Removes the info row only when the base delete returns null. Unlike saveObject, an empty
    /// string here stops the extra cleanup.
    /// </summary>
    public override string deleteObject()
    {
      string ret = base.deleteObject();

      if (ret == null)
        using (MySqlConnection conn = new MySqlConnection((fmServer.getConnectionString())))
          try
          {
            conn.Open();
            string c = "";
            MySqlCommand comm = new MySqlCommand(c, conn);
            comm.CommandText = "delete from fm_autograph_info where imei=@imei";
            comm.Parameters.AddWithValue("@imei", this.IMEI ?? "");
            comm.ExecuteNonQuery();
          }
          catch (Exception e)
          {
            fmServer.OnError(e);
            ret = e.Message;
          }
          finally
          {
            conn.Close();
          }

      return ret;
    }
  }
}
