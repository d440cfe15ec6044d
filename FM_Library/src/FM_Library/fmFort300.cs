using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using MySql.Data.MySqlClient;

namespace FM_Library
{
  //Базовый класс для класса БИ Fort 300 , унаследованный от класса обекта.
  [System.SerializableAttribute]
  public class fmFort300 : fmObject
  {
    /// <summary>
    /// Конструктор по умолчанию
    /// </summary>
    public fmFort300()
    {
      // Marks the object as a Fort 300 unit. The command and sensor lists start empty rather than
      // null, so callers can add to them directly.
      ClassType = fmObjectClassEnum.OC_Fort300;
      Commands = new List<fmCommand>();
      Sensors = new List<fmSensor>();
    }
    /// <summary>
    /// Путь к текущей конфигурации блока Fort 300
    /// </summary>
    public string ConfigFile;
    /// <summary>
    /// Пароль доступа к блоку Fort 300
    /// </summary>
    public string DevicePassword;
    /// <summary>
    /// Загрузка параметров блока Fort 300 из базы данных
    /// </summary>
    /// <param name="conn">Ссылка на соединение с базой данных</param>
    public override bool loadObject(ref MySqlConnection conn)
    {
      FM_Address objAddress = new FM_Address();
      bool bRet = false;


      try
      {
        // The common object fields must load first; it fills Uid, which the query below uses. A
        // failure there returns false without touching this table.
        if (!base.loadObject(ref conn))
          return bRet;

        DateTime dtTmp = System.DateTime.Now;

        String sqlObj = String.Format("select * from fm_fort300 where uid={0}", this.Uid);
        MySqlDataAdapter adptObj = new MySqlDataAdapter(sqlObj, conn);
        DataTable dttObj = new DataTable();
        adptObj.Fill(dttObj);
        // No row in fm_fort300 counts as a failed load, even when the base object loaded.
        if (dttObj.Rows.Count == 0)
          return false;

        ConfigFile = dttObj.Rows[0]["cfgfile"].ToString();
        DevicePassword = dttObj.Rows[0]["devicepass"].ToString();

        bRet = true;
      }
      catch (Exception ex)
      {
        fmServer.OnError(ex);
      }
      finally
      {
      }

      return bRet;
    }
    /// <summary>
    /// Сохранение параметров блока Fort 300 в базу данных
    /// </summary>
    public override string saveObject()
    {
      string sRet = null;

      MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
      try
      {
        // The base record is written first. A non-empty message from it stops the method before
        // any Fort 300 rows are inserted.
        sRet = base.saveObject();
        if (!String.IsNullOrEmpty(sRet))
          return sRet;

        conn.Open();

        string sSql = "";
        MySqlCommand cmd = new MySqlCommand(sSql, conn);

        //Запись блока Fort 300 в базу данных
        cmd.CommandText = "insert into fm_fort300 (uid,cfgfile,devicepass) values(@uid,@cfgfile,@devicepass)";
        cmd.Parameters.AddWithValue("@uid", this.Uid);
        // Null strings are stored as empty strings, so the columns never receive NULL from this
        // method.
        cmd.Parameters.AddWithValue("@cfgfile", this.ConfigFile ?? "");
        cmd.Parameters.AddWithValue("@devicepass", this.DevicePassword ?? "");
        cmd.ExecuteNonQuery();

        //Добавление строки нового устройства в таблицу устройств listener
        cmd.Parameters.Clear();
        // The listener row is keyed by the object uid. It stores the same password as fm_fort300,
        // so the two must be kept in step on update.
        cmd.CommandText = "insert into listener_table (objectid,imei,password,obj_type,obj_name) values(@objectid,@imei,@password,'Fort300',@objname)";
        cmd.Parameters.AddWithValue("@objectid", this.Uid);
        cmd.Parameters.AddWithValue("@imei", Convert.ToString(this.IMEI));
        cmd.Parameters.AddWithValue("@password", this.DevicePassword ?? "");
        // The listener gets the transliterated name, while the accounting row below gets the name
        // as entered.
        cmd.Parameters.AddWithValue("@objname", Convert.ToString(fmTranslitter.getTranslit(this.Name)));
        cmd.ExecuteNonQuery();

        //Запись в 1С
        fm1CServerConfiguration config1C = new fm1CServerConfiguration();
        // The accounting insert runs only when its configuration loads and is switched on.
        // Otherwise the save ends after the listener row.
        if (config1C.loadConfig())
          if (config1C.use1C)
          {
            // The 1C row is written over its own connection, made from the 1C settings.
            using (MySqlConnection conn1C = new MySqlConnection(config1C.getConnString()))
            {
                conn1C.Open();
                cmd.Connection = conn1C;
                cmd.Parameters.Clear();
                cmd.CommandText = "insert into fm_1c_object (id,imei,obj_type,name) values(@id,@imei,'Fort300',@name)";
                cmd.Parameters.AddWithValue("@id", this.Uid);
                cmd.Parameters.AddWithValue("@imei", Convert.ToString(this.IMEI));
                cmd.Parameters.AddWithValue("@name", Convert.ToString(this.Name));
                cmd.ExecuteNonQuery();
            }
          }

      }
      catch (Exception ex)
      {
        fmServer.OnError(ex);
        // Any failure is reported as the exception text. Rows inserted before the failure stay in
        // place, because nothing here runs in a transaction.
        sRet = ex.Message;
      }
      finally
      {
        conn.Close();
      }

      return sRet;
    }
    /// <summary>
    /// Обновление параметров блока Fort 300 в базе данных
    /// </summary>
    /// <param name="conn">Ссылка на соединение с базой данных</param>
    public override string updateObject(ref MySqlConnection conn)
    {
      string sRet = null;

      // The base update runs on the caller's connection before the connection check below.
      sRet = base.updateObject(ref conn);
      if (!String.IsNullOrEmpty(sRet))
        return sRet;

      //Проверяем соединение с базой данных
      MySqlCommand cmd2 = new MySqlCommand("", conn);
      try
      {
        MySqlCommand cmd1 = new MySqlCommand("select version()", conn);
        // A cheap query probes whether the connection still works. On failure a fresh connection
        // replaces the caller's one through the ref parameter, so later calls use the new one.
        cmd1.ExecuteNonQuery();
      }
      catch
      {
        //Переустанавливаем соединение
        conn = new MySqlConnection(fmServer.getConnectionString());
        conn.Open();
        cmd2.Connection = conn;
      }

      try
      {
        //Обновление информации о Fort 300 в базе данных
        cmd2.CommandText = "update fm_fort300 set cfgfile=@cfgfile,devicepass=@devicepass where uid=@uid";
        cmd2.Parameters.AddWithValue("@uid", this.Uid);
        cmd2.Parameters.AddWithValue("@cfgfile", this.ConfigFile ?? "");
        cmd2.Parameters.AddWithValue("@devicepass", this.DevicePassword ?? "");
        cmd2.ExecuteNonQuery();

        //Обновление информации об устройстве в таблице устройств listener
        cmd2.Parameters.Clear();
        // Only the password and name are updated in the listener. The imei written at save time is
        // not changed here.
        cmd2.CommandText = "update listener_table set password=@password,obj_name=@objname where objectid=@objectid";
        cmd2.Parameters.AddWithValue("@objectid", this.Uid);
        cmd2.Parameters.AddWithValue("@password", this.DevicePassword ?? "");
        cmd2.Parameters.AddWithValue("@objname", Convert.ToString(fmTranslitter.getTranslit(this.Name)));
        cmd2.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        fmServer.OnError(ex);
        sRet = ex.Message;
      }
      finally
      {
      }

      return sRet;
    }
    /// <summary>
    /// Удаление параметров блока Fort 300 из базы данных
    /// </summary>
    public override string deleteObject()
    {
      string sRet = null;
      MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
      try
      {
        // The base record is deleted before the fm_fort300 row. If that fails, this row is left as
        // it is.
        sRet = base.deleteObject();
        if (!String.IsNullOrEmpty(sRet))
          return sRet;

        MySqlCommand cmd = new MySqlCommand("", conn);
        conn.Open();

        //Удаление БИ типа Fort 300
        cmd.CommandText = String.Format("delete from fm_fort300 where uid={0}", this.Uid);
        cmd.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        fmServer.OnError(ex);
        sRet = ex.Message;
      }
      finally
      {
        conn.Close();
      }

      return sRet;
    }
  }
}
