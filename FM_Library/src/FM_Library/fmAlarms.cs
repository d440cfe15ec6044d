/*
 * Loads one alarm record from fm_alarms, plus the start and end event times and coordinate ids
 * from the owning object's fm_a{imei} table, into this instance's public fields. loadAlarm needs
 * the alarm's Uid set first. It checks the connection, reads the alarm row, finds the object in
 * AllGroups to get its IMEI, then runs the time and point queries. loadAlarms builds one instance
 * per DataRow through that path, and delete removes the row with the same Uid. Failures are logged
 * and reported as false rather than thrown, except in delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;


namespace FM_Library
{
  [Serializable]
  public  class fmAlarms 
  {
    #region Variables
    /// <summary>
    /// Primary key in fm_alarms; loadAlarm, delete and the fm_a{imei} queries all filter on it, so
    /// it must be set before any of them is called.
    /// </summary>
    public long Uid;
    public long ObjectId;
    public long SensorId;
    /// <summary>
    /// Coordinate id whose earliest event in fm_a{imei} becomes ATime; 0 means no start time is
    /// looked up.
    /// </summary>
    public long AEnd;
    /// <summary>
    /// Coordinate id whose latest event becomes ZTime; 0 skips that lookup.
    /// </summary>
    public long ZEnd;
    public int IsFixed;
    public string AlarmText;
    public fmPriorityEnum Priority;
    public fmAlarmTypeEnum Flag;
    public DateTime ATime;
    public DateTime ZTime;
    public bool PlaySound;
    public string SoundPath;
    /// <summary>
    /// Stays 0 unless the alarm row has a non-null cerberoprid.
    /// </summary>
    public long cerberOperatorId = 0;
    public long cerberGroupId = 0;

    /// <summary>
    /// Filled only when loadAlarm runs with needCoordPoints; ids are appended without clearing, so
    /// loading the same instance twice adds them again.
    /// </summary>
    public List<long> PointsUids = new List<long>();

    public DateTime planATime = DateTime.MinValue;
    public DateTime planZTime = DateTime.MinValue;
    public long visitPointUid = 0;
    public string visitPointName = "";
    public DateTime podachaTime = DateTime.MinValue;

    #endregion

    public fmAlarms()
    {
    }

    /// <summary>
    /// Returns true only when the alarm row exists, its object is found in AllGroups, and no
    /// unhandled exception occurs. conn is passed by ref because a dead connection is replaced and
    /// the caller gets the new one back.
    /// </summary>
    public bool loadAlarm(ref MySqlConnection conn, fmObjectGroupsGroup AllGroups, bool needCoordPoints)
    {
      bool ret = false;
      // Without the groups the object's IMEI, and so its event table, cannot be found.
      if (AllGroups == null) return ret;
      try
      {
        try
        {
          // A probe query; if it fails for any reason, the caller's connection is swapped for a
          // freshly opened one from the server connection string.
          MySqlCommand conn_comm = new MySqlCommand("select version()", conn);
          try { conn_comm.ExecuteNonQuery(); } finally { if(conn_comm!=null) conn_comm.Dispose(); }
        }
        catch { conn = null; conn = new MySqlConnection((fmServer.getConnectionString())); conn.Open(); }
        
        DataTable dt = new DataTable();
        DataTable alarmTable = new DataTable();

        MySqlDataAdapter conn_da = new MySqlDataAdapter("", conn);
        try {
          conn_da.SelectCommand.CommandText = String.Format("select * from fm_alarms where uid={0}", Uid); conn_da.Fill(alarmTable);
        } finally {
          if (conn_da != null) conn_da.Dispose();
        }
        if (alarmTable == null) { fmServer.AddToLog("laod alarm. dt==null"); return ret; }
        // An unknown Uid gives false without a log entry.
        if (alarmTable.Rows.Count == 0) return ret;

        /*aend,zend,alarmtext,objectid*/
        if (alarmTable.Rows[0]["aend"] != null) long.TryParse(alarmTable.Rows[0]["aend"].ToString(), out AEnd); 
        if (alarmTable.Rows[0]["zend"] != null) long.TryParse(alarmTable.Rows[0]["zend"].ToString(), out ZEnd); 
        if (alarmTable.Rows[0]["alarmtext"] != null) AlarmText = alarmTable.Rows[0]["alarmtext"].ToString();
        // If flag cannot be parsed, Flag keeps whatever value it already had.
        try { Flag = (fmAlarmTypeEnum)int.Parse(alarmTable.Rows[0]["flag"].ToString()); } catch { }
        if (alarmTable.Rows[0]["isfixed"] != null) int.TryParse(alarmTable.Rows[0]["isfixed"].ToString(), out IsFixed); 
        // A direct cast, so a DBNull or non-Int64 objectid throws and ends in the outer catch,
        // which logs and returns false.
        if (alarmTable.Rows[0]["objectid"] != null) ObjectId = (long)alarmTable.Rows[0]["objectid"];
      
        if (alarmTable.Rows[0]["cerbergrpid"] != null) long.TryParse(alarmTable.Rows[0]["cerbergrpid"].ToString(), out this.cerberGroupId); 
        if (alarmTable.Rows[0]["cerberoprid"] != null && alarmTable.Rows[0]["cerberoprid"] != DBNull.Value) this.cerberOperatorId = Convert.ToInt64(alarmTable.Rows[0]["cerberoprid"]);

        // The object must be known to AllGroups, because its IMEI names the per-object event table
        // used below.
        fmObject obj = AllGroups.getObject(ObjectId);
        if (obj == null) return ret;
        string imei = obj.IMEI;


        // A DBNull priority becomes an empty string, int.Parse throws, and the whole load returns
        // false.
        if (alarmTable.Rows[0]["priority"] != null) Priority = (fmPriorityEnum)int.Parse(alarmTable.Rows[0]["priority"].ToString());

        long.TryParse(alarmTable.Rows[0]["sensorid"].ToString(), out SensorId);

        //Get the AlarmStart and Z times
        MySqlCommand conn_comm1;
        object dtObj;

        if (AEnd != 0) {
          conn_comm1 = new MySqlCommand("", conn);
          try
          {
            // Earliest event for the start coordinate within this alarm. If no row matches,
            // ExecuteScalar gives null and ATime stays unchanged.
            conn_comm1.CommandText = String.Format("select eventtime from fm_a{0} where coordid={1} and alarmid={2} order by eventtime asc limit 1", imei, AEnd, Uid);
            dtObj = conn_comm1.ExecuteScalar();
            if (dtObj != null) ATime = Convert.ToDateTime(dtObj);
          }
          finally
          {
            if (conn_comm1 != null) conn_comm1.Dispose();
          }
        }

        if (ZEnd != 0)
        {
          conn_comm1 = new MySqlCommand("", conn);
          try {
            // Same lookup for the end coordinate, but ordered descending, so ZTime is the latest
            // matching event.
            conn_comm1.CommandText = String.Format("select eventtime from fm_a{0} where coordid={1} and alarmid={2} order by eventtime desc limit 1", imei, ZEnd, Uid);
            dtObj = conn_comm1.ExecuteScalar();
            if (dtObj != null) ZTime = Convert.ToDateTime(dtObj);
          }
          finally
          {
            if (conn_comm1 != null) conn_comm1.Dispose();
          }
        }

        if (needCoordPoints)
        {
          try
          {
            dt = new DataTable();
            conn_da = new MySqlDataAdapter("", conn);
            try {
              // Errors in this block are swallowed, so a missing point list does not make the
              // alarm fail to load.
              conn_da.SelectCommand.CommandText = String.Format("select distinct coordid from fm_a{0} where alarmid={1}", imei, Uid); conn_da.Fill(dt);
            } finally {
              if (conn_da != null) conn_da.Dispose();
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
              PointsUids.Add((long)dt.Rows[i]["coordid"]);
            }
          }
          catch { }
        }

        ret = true;
      }
      catch (Exception e)
      {
        fmServer.AddToLog("Alarm UID=" + Uid.ToString());
        fmServer.OnError(e);
        ret = false;
      }
      return ret;
    }

    

    /// <summary>
    /// Shorthand that always loads the coordinate point list as well.
    /// </summary>
    public bool loadAlarm(ref MySqlConnection conn, fmObjectGroupsGroup AllGroups)
    {
      bool ret = false;
      ret = loadAlarm(ref conn, AllGroups, true);
      return ret;
    }

    /// <summary>
    /// Always returns 0, whatever the row count; exceptions from the command reach the caller.
    /// </summary>
    public int delete(ref MySqlConnection conn)
    {
      int ret = 0;
      string c = String.Format("delete from fm_alarms where uid = {0}", Uid);
      MySqlCommand comm = conn.CreateCommand();
      comm.CommandText = c;
      comm.ExecuteNonQuery();
      return ret;
    }

    /// <summary>
    /// Skips rows whose alarm fails to load. maxUid is the largest Uid among the alarms kept: for
    /// row uids 5, 9, 7 where 9 fails, the list holds 5 and 7 and maxUid is 7. Any exception ends
    /// the loop and returns the alarms gathered so far.
    /// </summary>
    public static List<fmAlarms> loadAlarms(List<DataRow> rows, out long maxUid, fmObjectGroupsGroup AllGroups, ref MySqlConnection cn)
    {
      List<fmAlarms> listFids = new List<fmAlarms>();
      maxUid = 0;
      try
      {
        fmAlarms alarm;
        foreach (DataRow dr in rows)
        {
          alarm = new fmAlarms();          
          // Overwritten by the objectid read inside loadAlarm; only Uid is needed to find the row.
          alarm.ObjectId = long.Parse(dr["objectid"].ToString());
          alarm.Uid = (long)dr["uid"];          
          // Point lists are not loaded in bulk, so PointsUids stays empty for these alarms.
          if (!alarm.loadAlarm(ref cn, AllGroups, false)) continue;          
          listFids.Add(alarm);
          maxUid = Math.Max(maxUid, alarm.Uid);
        }
      }
      catch
      {
      }
      finally
      {
      }
      return listFids;
    }
  }
}
