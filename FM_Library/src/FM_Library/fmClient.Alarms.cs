/*
 * Loads alarm records from MySQL for the objects the current user can see, and tracks the highest
 * alarm uid seen in LastAlarmId. getAlarms reads distinct alarm ids from each object's own event
 * table for a period and loads each alarm. It keeps zone, track and checkpoint alarms only when
 * their feature covers one of the user's objects; getFilterAlarms runs it and then applies a
 * filter. getDaysAlarms and getLastAlarms query fm_alarms directly and raise LastAlarmId, so the
 * next poll asks only for uids above it. The Cerber methods write operator or group columns on one
 * alarm row, or map user uids to logins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using MySql.Data.MySqlClient;

namespace FM_Library
{
  public partial class fmClient
  {
    #region Методы класса fmClient
    /// <summary>
    /// Time is the lower bound, and secondTime is used as the upper bound only when UseSecondTime
    /// is set. When rememberLastId is set, LastAlarmId is raised as ids are found. Returns an empty
    /// list when the user has no groups, and null when any step throws.
    /// </summary>
    private List<fmAlarms> getAlarms( DateTime Time, DateTime secondTime, bool UseSecondTime, bool rememberLastId )
    {
      List<fmAlarms> retVal = new List<fmAlarms>();
      string actionString = "Запрос событий за период";
      DateTime startTime = DateTime.Now;

      // This returns before CanDisconnect is changed or a connection is created, so there is
      // nothing to restore.
      if ( CurrentUser.ParentGroup.GroupsId.Count == 0 )
      {
        return retVal;
      }

      CanDisconnect = false;
      // The connection is not opened before the adapter fills; a DbDataAdapter opens a closed
      // connection itself and closes it again afterwards.
      MySqlConnection odbcConn = new MySqlConnection(fmServer.getConnectionString());
      List<long> objectUids = new List<long>();
      long tempAlarmId = 0;

      try
      {
        #region Формирование списка объектов
        // Groups that AllGroups cannot resolve are skipped, so their objects' alarms are never
        // queried.
        foreach ( long groupUid in CurrentUser.ParentGroup.GroupsId )
        {
          fmObjectGroup group = AllGroups.getGroup(groupUid);

          if ( group == null )
          {
            continue;
          }

          foreach ( fmObject gObj in group.fmObjects )
          {
            objectUids.Add(gObj.Uid);
          }
        }
        #endregion

        // The working maximum starts from LastAlarmId, so the Math.Max steps below can only raise
        // it, never lower it.
        long lastKnownId = LastAlarmId;

        #region Получение списка аварий по объектам
        List<long> alarmsId = new List<long>();
        // The feature lists are loaded once and reused for every alarm in the ownership checks
        // further down.
        List<fmAlarmFeature> afs = getAllAlarmFeatures(fmAlarmFeatureEnum.AF_AllowZone);
        afs.AddRange(getAllAlarmFeatures(fmAlarmFeatureEnum.AF_ForbiddenZone));
        afs.AddRange(getAllAlarmFeatures(fmAlarmFeatureEnum.AF_Track));
        List<fmCheckPointFeature> cpfs = getAllCheckPointFeatures();

        // One adapter and one table are reused for every object; the table is cleared per object
        // so earlier rows do not carry over.
        MySqlDataAdapter da = new MySqlDataAdapter("", odbcConn);
        DataTable dt = new DataTable();

        for ( int i = 0; i < objectUids.Count; i++ )
        {
          long currentObjectUid = objectUids[i];
          fmObject currentObject = AllGroups.getObject(currentObjectUid);

          if ( currentObject == null )
          {
            continue;
          }

          dt.Clear();
          string currentObjectTable = currentObject.IMEI;

          if ( !UseSecondTime )
          {
            // An alarm spans several event rows in the object's table, which is named after its
            // IMEI, so distinct reduces them to one id per alarm.
            da.SelectCommand.CommandText = string.Format("select distinct alarmid from {0} where eventtime >= '{1}' order by eventtime desc",
              quoteAlarmTable(currentObject.IMEI), Time.ToString(fmServer.DateTimeFormat));
          }
          else
          {
            da.SelectCommand.CommandText = string.Format("select distinct alarmid from {0} where eventtime >= '{1}' and eventtime <='{2}' order by eventtime desc",
              quoteAlarmTable(currentObject.IMEI), Time.ToString(fmServer.DateTimeFormat), secondTime.ToString(fmServer.DateTimeFormat));
          }

          da.Fill(dt);

          for ( int j = 0; j < dt.Rows.Count; j++ )
          {
            // The unboxing cast requires the column to arrive as a 64-bit integer; any other type
            // throws, and the whole method then returns null.
            long alarmId = (long)dt.Rows[j]["alarmid"];
            alarmsId.Add(alarmId);
            // For example, with LastAlarmId at 100 and rows 95 and 120, lastKnownId ends at 120.
            lastKnownId = Math.Max(lastKnownId, alarmId);
          }

          if ( rememberLastId )
          {
            // LastAlarmId is raised after each object, so it keeps ids found before a later
            // failure even though the method then returns null.
            LastAlarmId = Math.Max(lastKnownId, LastAlarmId);
          }
        }

        // With no alarms in the period, the newest uid in fm_alarms is still recorded, so the next
        // poll starts after it.
        if ( alarmsId.Count == 0 )
        {
          if ( rememberLastId )
          {
            using ( MySqlCommand cmd = new MySqlCommand("", odbcConn) )
            {
              cmd.CommandText = "select uid from fm_alarms order by uid desc limit 1";
              // This is the only explicit Open here; the finally block closes the connection.
              odbcConn.Open();
              object objectUid = cmd.ExecuteScalar();

              if ( objectUid != null )
              {
                lastKnownId = (long)objectUid;
                LastAlarmId = Math.Max(lastKnownId, LastAlarmId);
              }
            }
          }
        }
        #endregion

        #region Формирование полного списка событий
        for ( int i = 0; i < alarmsId.Count; i++ )
        {
          fmAlarms newAlarm = new fmAlarms();
          tempAlarmId = alarmsId[i];
          newAlarm.Uid = alarmsId[i];
          lastKnownId = Math.Max(lastKnownId, newAlarm.Uid);

          // Ids whose alarm cannot be loaded are skipped, but they still raised lastKnownId two
          // lines above.
          if ( !newAlarm.loadAlarm(ref odbcConn, AllGroups) )
          {
            continue;
          }

          // Zone, graphic and trace alarms are kept only if a feature with Uid equal to SensorId
          // lists at least one of the user's objects; an alarm that matches no feature is dropped.
          if ( newAlarm.Flag == fmAlarmTypeEnum.AT_AlarmZone || newAlarm.Flag == fmAlarmTypeEnum.AT_ForbiddenZone ||
            newAlarm.Flag == fmAlarmTypeEnum.AT_Graphic || newAlarm.Flag == fmAlarmTypeEnum.AT_Trace )
          {
            for ( int j = 0; j < afs.Count; j++ )
            {
              if ( afs[j].Uid == newAlarm.SensorId )
              {
                bool addToRetVal = false;

                foreach ( long alarmObjUid in afs[j].ObjectsId )
                {
                  if ( objectUids.Contains(alarmObjUid) )
                  {
                    addToRetVal = true;
                    break;
                  }
                }

                if ( addToRetVal )
                {
                  retVal.Add(newAlarm);
                }
              }
            }
          }
          else if ( newAlarm.Flag == fmAlarmTypeEnum.AT_CheckPoint )
          {
            // Checkpoint alarms go through the same ownership test against the checkpoint
            // features.
            for ( int j = 0; j < cpfs.Count; j++ )
            {
              if ( cpfs[j].Uid == newAlarm.SensorId )
              {
                bool addToRetVal = false;

                foreach ( long alarmObjUid in cpfs[j].ObjectsId )
                {
                  if ( objectUids.Contains(alarmObjUid) )
                  {
                    addToRetVal = true;
                    break;
                  }
                }

                if ( addToRetVal )
                {
                  retVal.Add(newAlarm);
                }
              }
            }
          }
          else
          {
            // Every other alarm type is returned without a feature check.
            retVal.Add(newAlarm);
          }

          if ( rememberLastId )
          {
            lastKnownId = Math.Max(lastKnownId, newAlarm.Uid);
            LastAlarmId = Math.Max(lastKnownId, LastAlarmId);
          }
        }
        #endregion
      }
      catch ( Exception e )
      {
        fmServer.OnError(e);
        // Callers get null rather than a partial list; getFilterAlarms passes this result on to
        // the filter.
        retVal = null;
      }
      finally
      {
        // The finally block releases the connection and restores CanDisconnect on both success and
        // failure.
        odbcConn.Close();
        odbcConn = null;
        CanDisconnect = true;
      }

      DateTime endTime = DateTime.Now;

      // Timing is logged only for queries with an upper bound.
      if ( UseSecondTime )
      {
        addToLogAction(string.Format("{0}. Time: {1}", actionString, endTime - startTime));
      }

      return retVal;
    }

    /// <summary>
    /// Все события за 24 часа
    /// </summary>
    /// <param name="Time">Время начала</param>
    public List<fmAlarms> getDaysAlarms( DateTime Time )
    {
      // A failed connection or query is reported through OnError, and this returns whatever was
      // gathered, possibly an empty list.
      List<fmAlarms> retVal = new List<fmAlarms>();
      // CanDisconnect is set back to true only when the try block finishes; if it throws, the flag
      // stays false.
      CanDisconnect = false;

      addExtendLog(string.Format("start getDaysAlarms. Thread={0} ({1})", System.Threading.Thread.CurrentThread.ManagedThreadId, AppDomain.GetCurrentThreadId()));
      long maxUid = -1;
      MySqlConnection connection = new MySqlConnection(fmServer.getConnectionString());

      try
      {
        addExtendLog(string.Format("getDaysAlarms. start open conn"));
        connection.Open();
        addExtendLog(string.Format("getDaysAlarms. open conn ok"));
        DataTable dt = new DataTable();
        string objects = "";

        // The id list is built from every group in AllGroups, not only the user's. Uids 5, 7 and 9
        // give "5,7,9". With no objects the list is empty, and the in () clause makes the query
        // fail, which is caught below.
        for ( int i = 0; i < AllGroups.Groups.Count; i++ )
        {
          for ( int j = 0; j < AllGroups.Groups[i].fmObjects.Count; j++ )
          {
            if ( objects == "" )
            {
              objects = AllGroups.Groups[i].fmObjects[j].Uid.ToString();
            }
            else
            {
              objects = objects + "," + AllGroups.Groups[i].fmObjects[j].Uid.ToString();
            }
          }
        }

        addExtendLog(string.Format("getDaysAlarms. start fill da"));
        // Takes the 100 newest alarms by uid that are not marked fixed; a null isfixed also counts
        // as not fixed.
        string cmdText = string.Format("select uid from fm_alarms as t1 where t1.objectid in ({0}) and (t1.isfixed<>1 or t1.isfixed is null) order by t1.uid desc limit 100", objects);
        using ( MySqlDataAdapter da = new MySqlDataAdapter(cmdText, connection) )
          da.Fill(dt);
        addExtendLog(string.Format("getDaysAlarms. fill da ok"));

        addExtendLog(string.Format("getDaysAlarms. start load alarms"));
        for ( int i = 0; i < dt.Rows.Count; i++ )
        {
          // A row that throws is skipped silently and the loop goes on; maxUid is not raised for
          // that row.
          try
          {
            long alarmId = Convert.ToInt64(dt.Rows[i]["uid"]);
            fmAlarms alarm = new fmAlarms();
            alarm.Uid = alarmId;

            if ( alarm.loadAlarm(ref connection, AllGroups, false) )
            {
              // Age is measured against UtcNow, so an alarm with ATime 25 hours back is dropped
              // here.
              if ( (DateTime.UtcNow - alarm.ATime).TotalHours <= 24 )
              {
                retVal.Add(alarm);
              }
            }

            // This sits outside the age check, so too-old alarms still advance LastAlarmId.
            maxUid = Math.Max(maxUid, alarmId);
          }
          catch { }
        }
        // Newest first, by ATime.
        retVal = sortAlarmByTime(retVal);
        onAction("Запрос событий за сутки");

        // A maxUid of -1 means no row was processed, and LastAlarmId is left as it is.
        if ( maxUid != -1 )
          LastAlarmId = Math.Max(maxUid, LastAlarmId);

        addExtendLog(string.Format("getDaysAlarms. load alarms ok"));
        CanDisconnect = true;
        dt = null;
      }
      catch ( Exception e )
      {
        fmServer.OnError(e);
      }
      finally
      {
        connection.Close();
        connection = null;
      }
      addExtendLog(string.Format("getDaysAlarms ok"));
      return retVal;
    }

    /// <summary>
    /// Sorts the list in place by descending ATime with pairwise swaps and returns the same list
    /// instance. For times 1,3,2: i=0 swaps to 3,1,2, then i=1 swaps to 3,2,1. A null list throws,
    /// which is reported, and null is returned.
    /// </summary>
    private List<fmAlarms> sortAlarmByTime( List<fmAlarms> alarms )
    {
      List<fmAlarms> retVal = alarms;
      try
      {
        for ( int i = 0; i < alarms.Count; i++ )
        {
          for ( int j = i; j < alarms.Count; j++ )
          {
            if ( alarms[j].ATime > alarms[i].ATime )
            {
              fmAlarms temp = alarms[i];
              alarms[i] = alarms[j];
              alarms[j] = temp;
            }
          }
        }
        retVal = alarms;
      }
      catch ( Exception e )
      {
        fmServer.OnError(e);
      }

      return retVal;
    }

    private static string quoteAlarmTable( string imei )
    {
      // Builds the backtick-quoted table name "fm_a" plus the IMEI, doubling any backtick as MySQL
      // identifier quoting requires. For example, 12`3 becomes `fm_a12``3`. A null IMEI gives
      // `fm_a`.
      return "`fm_a" + ( imei ?? "" ).Replace("`", "``") + "`";
    }

    public List<fmAlarms> getFilterAlarms( fmEventGridFilterClass filter )
    {
      List<fmAlarms> retVal = new List<fmAlarms>();

      DateTime startTime = DateTime.Now;
      string actionString = string.Format("Запрос событий по фильтру. Since {0} to {1}, num objects: {2}", filter.SinceTime, filter.ToTime, filter.Objects.Count);

      try
      {
        addToLogAction(string.Format("Начало выполнения: {0}.", actionString));

        if ( CurrentUser.ParentGroup.GroupsId.Count == 0 )
        {
          // Returning here skips the timing log at the end.
          return retVal;
        }

        // rememberLastId is false, so filtered queries never move LastAlarmId.
        retVal = getAlarms(filter.SinceTime, filter.ToTime, filter.UseSecondTime, false);
        retVal = filter.filterEvents(retVal);
        onAction("Запрос событий по фильтру");
      }
      catch ( Exception e )
      {
        fmServer.OnError(e);
      }

      DateTime endTime = DateTime.Now;
      addToLogAction(string.Format("{0}. Time: {1}", actionString, endTime - startTime));

      return retVal;
    }
    #endregion

    #region Последние события
    /// <summary>
    /// oldAlarmsId are alarms the caller already holds. Each one that has a numeric end point is
    /// reloaded into editedAlarms with its end, priority, text, end time and points. Alarms with a
    /// uid above LastAlarmId that belong to the user's groups are loaded into newAlarms.
    /// </summary>
    public void getLastAlarms( List<long> oldAlarmsId, out List<fmAlarms> newAlarms, out List<fmAlarms> editedAlarms )
    {
      DateTime start = DateTime.Now;
      fmServer.debugLog("getLastAlarms: " + start.ToString());

      onAction("Запрос последних событий");
      string actionString = "Запрос последних событий";
      DateTime startTime = DateTime.Now;

      newAlarms = new List<fmAlarms>();
      editedAlarms = new List<fmAlarms>();

      if ( CurrentUser.ParentGroup.GroupsId.Count == 0 )
      {
        return;
      }

      CanDisconnect = false;
      // Kept so that the catch block can roll LastAlarmId back and the next poll retries the same
      // range.
      long oldLastAlarmId = LastAlarmId;

      // Guards against overlapping calls; a second call made while one is running returns empty
      // lists.
      if ( alreadyInUpdateAlarms )
      {
        return;
      }
      alreadyInUpdateAlarms = true;

      // The stage text exists only to be written to the log when the catch block runs.
      string currentStage = "";

      // lastAlarmsConnection is passed by ref, both here and later to loadAlarms.
      checkOdbcConnection(ref lastAlarmsConnection);

      try
      {
        currentStage = "open connection";
        string cmdText = string.Format("select * from fm_alarms where uid>{0}", LastAlarmId);
        List<long> objectsUid = new List<long>();

        fmObjectGroup objectsGroup;

        foreach ( long Group in CurrentUser.ParentGroup.GroupsId )
        {
          objectsGroup = AllGroups.getGroup(Group);

          if ( objectsGroup != null )
          {
            foreach ( fmObject gObj in objectsGroup.fmObjects )
            {
              objectsUid.Add(gObj.Uid);
            }
          }
        }

        currentStage = "start load features";
        currentStage = "start load features ok";

        MySqlDataAdapter da = new MySqlDataAdapter("", lastAlarmsConnection);
        MySqlCommand cmd = new MySqlCommand("", lastAlarmsConnection);
        currentStage = "start load old alarms";
        DataTable dt = new DataTable();

        //the loop might slow things, but this is the only way I can keep program dynamic
        for ( int i = 0; i < oldAlarmsId.Count; i++ )
        {
          fmAlarms newAlarm = new fmAlarms();

          dt.Clear();
          long endMessageUid = 0;
          long objectUid = 0;

          da.SelectCommand.CommandText = string.Format("select zend,objectid,priority,cerbergrpid,cerberoprid,alarmtext from fm_alarms where uid={0}", oldAlarmsId[i]);
          da.Fill(dt);

          if ( dt == null || dt.Rows.Count == 0 )
          {
            continue;
          }

          // A NULL zend converts to an empty string, fails to parse, and the alarm is left out of
          // editedAlarms.
          if ( !long.TryParse(dt.Rows[0]["zend"].ToString(), out endMessageUid) )
          {
            continue;
          }

          newAlarm.Uid = oldAlarmsId[i];
          newAlarm.ZEnd = endMessageUid;
          // A null or non-numeric priority or objectid throws here. The method then ends in the
          // catch block, with LastAlarmId restored and editedAlarms only partly filled.
          newAlarm.Priority = (fmPriorityEnum)int.Parse(dt.Rows[0]["priority"].ToString());
          newAlarm.AlarmText = dt.Rows[0]["alarmtext"].ToString();
          objectUid = long.Parse(dt.Rows[0]["objectid"].ToString());

          if ( fmServer.isCerber )
          {
            // In Cerber mode, the group and operator are read only when an operator is already
            // assigned.
            da.SelectCommand.CommandText = string.Format("select cerbergrpid,cerberoprid from fm_alarms where uid={0} and cerberoprid>0", oldAlarmsId[i]);
            DataTable dtCerb = new DataTable();
            da.Fill(dtCerb);

            if ( dtCerb.Rows.Count > 0 )
            {
              newAlarm.cerberGroupId = Convert.ToInt64(dtCerb.Rows[0]["cerbergrpid"]);
              newAlarm.cerberOperatorId = Convert.ToInt64(dtCerb.Rows[0]["cerberoprid"]);
            }
          }

          fmObject realObject = AllGroups.getObject(objectUid);

          if ( realObject == null )
          {
            continue;
          }

          string objectImei = realObject.IMEI;
          newAlarm.ObjectId = realObject.Uid;
          cmd.CommandText = string.Format("select eventtime from {0} where coordid={1} and alarmid={2} order by eventtime desc limit 1", quoteAlarmTable(objectImei), endMessageUid, newAlarm.Uid);
          // ZTime comes from the newest event row at the end coordinate; when no row exists,
          // ExecuteScalar gives null and ZTime is left unset.
          object temp = cmd.ExecuteScalar();

          if ( temp != null )
            newAlarm.ZTime = (DateTime)temp;

          // Grouping by coordid lists each route point once, even when it has several event rows.
          da.SelectCommand.CommandText = string.Format("select coordid from {0} where alarmid={1} group by coordid", quoteAlarmTable(objectImei), newAlarm.Uid);
          DataTable dtPointsUids = new DataTable();
          da.Fill(dtPointsUids);

          if ( dtPointsUids != null )
          {
            for ( int j = 0; j < dtPointsUids.Rows.Count; j++ )
            {
              newAlarm.PointsUids.Add(long.Parse(dtPointsUids.Rows[j]["coordid"].ToString()));
            }
          }

          editedAlarms.Add(newAlarm);
        }

        currentStage = "start load old alarms ok";
        currentStage = "start load new alarms";

        cmdText = string.Format("select uid,objectid from fm_alarms where uid>{0}", LastAlarmId);

        currentStage = currentStage + " " + cmdText;
        List<DataRow> rows = new List<DataRow>();

        DataTable dtMain = new DataTable();
        da.SelectCommand.CommandText = cmdText;
        da.Fill(dtMain);
        // With no new rows the method returns here; the finally block still clears the flags, and
        // LastAlarmId is left as it is.
        if ( dtMain == null || dtMain.Rows.Count == 0 )
        {
          if ( dtMain == null )
            fmServer.AddToLog("last alarm: dt==null");

          return;
        }

        for ( int i = 0; i < dtMain.Rows.Count; i++ )
        {
          fmAlarms newAlarm = new fmAlarms();
          newAlarm.ObjectId = long.Parse(dtMain.Rows[i]["objectid"].ToString());
          fmObject currentObject = AllGroups.getObject(newAlarm.ObjectId);

          if ( currentObject == null )
          {
            continue;
          }

          try
          {
            // A row is kept only if its object's group is one of the user's groups. If the group
            // cannot be found, the null access throws and the row is skipped.
            if ( !CurrentUser.ParentGroup.GroupsId.Contains(AllGroups.getGroup(currentObject.GroupId).Uid) )
            {
              continue;
            }
          }
          catch { continue; }

          rows.Add(dtMain.Rows[i]);
        }

        long max = 0;
        // loadAlarms reports the highest uid it loaded through max; Math.Max keeps LastAlarmId
        // from dropping when max comes back as 0.
        newAlarms.AddRange(fmAlarms.loadAlarms(rows, out max, AllGroups, ref lastAlarmsConnection));
        LastAlarmId = Math.Max(LastAlarmId, max);
        currentStage = "start load new alarms ok";
      }
      catch ( Exception e )
      {
        fmServer.AddToLog("login: " + CurrentUser.Login + " place: " + currentStage);
        fmServer.OnError(e);
        LastAlarmId = oldLastAlarmId;
      }
      finally
      {
        DateTime endTime = DateTime.Now;
        CanDisconnect = true;
        // Cleared in finally so that an early return or an error does not block later polls.
        alreadyInUpdateAlarms = false;
      }
    }

    /// <summary>
    /// Assigns the current user as operator only while cerberoprid is 0, so the first operator to
    /// apply keeps the alarm. Returns null on success and the error message on failure. Zero
    /// updated rows still count as success.
    /// </summary>
    public string applyCerberAlarm( long alarmUid )
    {
      string retVal = null;
      MySqlConnection te = new MySqlConnection(fmServer.getConnectionString());

      try
      {
        te.Open();
        MySqlCommand c = new MySqlCommand(string.Format("update fm_alarms set cerberoprid={0} where uid={1} and cerberoprid=0",
          CurrentUser.Uid, alarmUid), te);
        c.ExecuteNonQuery();
      }
      catch ( Exception e )
      {
        fmServer.OnError(e);
        retVal = e.Message;
      }
      finally
      {
        te.Close();
        te = null;
      }

      return retVal;
    }
    #endregion

    #region Церберизация
    /// <summary>
    /// Overwrites cerbergrpid without any condition; the objUid argument is the value stored.
    /// Returns null or the error message.
    /// </summary>
    public string setCerberAlarmGroup( long alarmUid, long objUid )
    {
      string retVal = null;
      MySqlConnection te = new MySqlConnection(fmServer.getConnectionString());

      try
      {
        te.Open();
        MySqlCommand c = new MySqlCommand(string.Format("update fm_alarms set cerbergrpid={0} where uid={1}",
          objUid, alarmUid), te);
        c.ExecuteNonQuery();
      }
      catch ( Exception e )
      {
        fmServer.OnError(e);
        retVal = e.Message;
      }
      finally
      {
        te.Close();
      }

      return retVal;
    }

    /// <summary>
    /// Maps each user's Uid to their Login across all user groups; a later duplicate uid overwrites
    /// an earlier one. Returns null when the groups cannot be loaded, and an empty table on an
    /// exception.
    /// </summary>
    public Hashtable getCerberOperators()
    {
      Hashtable RetVal = null;
      MySqlConnection odbcConn = new MySqlConnection(fmServer.getConnectionString());

      try
      {
        fmUserGroupsGroup ugg = new fmUserGroupsGroup();

        if ( !ugg.loadAllGroups() )
        {
          return RetVal;
        }

        RetVal = new Hashtable();

        for ( int i = 0; i < ugg.Groups.Count; i++ )
        {
          for ( int j = 0; j < ugg.Groups[i].Users.Count; j++ )
          {
            RetVal[ugg.Groups[i].Users[j].Uid] = ugg.Groups[i].Users[j].Login;
          }
        }
      }
      catch ( Exception e )
      {
        fmServer.OnError(e);
        RetVal = new Hashtable();
      }

      return RetVal;
    }
    #endregion

    /// <summary>
    /// Получение аварий по ссылке на маршрутную точку
    /// </summary>
    /// <param name="PointUid">Идентефикатор маршрутной точки</param>
    /// <param name="obj">Объект</param>        
    public List<fmAlarms> getAlarmsAtPoint( long PointUid, fmObject obj )
    {
      List<fmAlarms> retVal = new List<fmAlarms>();

      if ( CurrentUser.ParentGroup.GroupsId.Count == 0 )
      {
        return retVal;
      }

      string actionString = "Запрос аварии в точке маршрута";
      DateTime startTime = DateTime.Now;

      CanDisconnect = false;
      MySqlConnection odbcConn = new MySqlConnection(fmServer.getConnectionString());
      checkConnect();

      try
      {
        odbcConn.Open();
        string cmdText = string.Format("select distinct alarmid from {0} where coordid={1}", quoteAlarmTable(obj.IMEI), PointUid);
        MySqlDataAdapter AlarmsDa = new MySqlDataAdapter(cmdText, odbcConn);
        List<long> objectUids = new List<long>();

        #region Загружаем список объектов
        fmObjectGroup objectsGroup;

        foreach ( long group in CurrentUser.ParentGroup.GroupsId )
        {
          objectsGroup = AllGroups.getGroup(group);

          if ( objectsGroup != null )
          {
            foreach ( fmObject objInGroup in objectsGroup.fmObjects )
            {
              objectUids.Add(objInGroup.Uid);
            }
          }
        }
        #endregion

        List<fmAlarmFeature> afs = getAllAlarmFeatures(fmAlarmFeatureEnum.AF_AllowZone);
        afs.AddRange(getAllAlarmFeatures(fmAlarmFeatureEnum.AF_ForbiddenZone));
        afs.AddRange(getAllAlarmFeatures(fmAlarmFeatureEnum.AF_Track));
        List<fmCheckPointFeature> cpfs = getAllCheckPointFeatures();

        MySqlCommand cmd = new MySqlCommand("", odbcConn);
        AlarmsDa.SelectCommand.CommandText = cmdText;
        DataTable AlarmsDt = new DataTable();
        AlarmsDa.Fill(AlarmsDt);

        for ( int i = 0; i < AlarmsDt.Rows.Count; i++ )
        {
          fmAlarms tempAlarm = new fmAlarms();
          tempAlarm.ObjectId = obj.Uid;
          tempAlarm.Uid = (long)AlarmsDt.Rows[i]["alarmid"];

          try
          {
            // This test depends only on obj, so if obj's group is not one of the user's groups,
            // every row is skipped and the list stays empty.
            if ( !CurrentUser.ParentGroup.GroupsId.Contains(AllGroups.getGroup(obj.GroupId).Uid) )
            {
              continue;
            }
          }
          catch { continue; }

          if ( !tempAlarm.loadAlarm(ref odbcConn, AllGroups) )
          {
            continue;
          }

          if ( tempAlarm.Flag == fmAlarmTypeEnum.AT_AlarmZone || tempAlarm.Flag == fmAlarmTypeEnum.AT_ForbiddenZone ||
            tempAlarm.Flag == fmAlarmTypeEnum.AT_Graphic || tempAlarm.Flag == fmAlarmTypeEnum.AT_Trace )
          {
            for ( int j = 0; j < afs.Count; j++ )
            {
              if ( afs[j].Uid == tempAlarm.SensorId )
              {
                bool addToRetVal = false;

                foreach ( long alarmObjUid in afs[j].ObjectsId )
                {
                  if ( objectUids.Contains(alarmObjUid) )
                  {
                    addToRetVal = true;
                    break;
                  }
                }

                if ( addToRetVal )
                {
                  retVal.Add(tempAlarm);
                }
              }
            }
          }
          else if ( tempAlarm.Flag == fmAlarmTypeEnum.AT_CheckPoint )
          {
            for ( int j = 0; j < cpfs.Count; j++ )
            {
              if ( cpfs[j].Uid == tempAlarm.SensorId )
              {
                bool addToRetVal = false;

                foreach ( long alarmObjUid in cpfs[j].ObjectsId )
                {
                  if ( objectUids.Contains(alarmObjUid) )
                  {
                    addToRetVal = true;
                    break;
                  }
                }

                if ( addToRetVal )
                {
                  retVal.Add(tempAlarm);
                }
              }
            }
          }
          else
          {
            retVal.Add(tempAlarm);
          }
        }
      }
      catch ( Exception e )
      {
        fmServer.OnError(e);
      }
      finally
      {
        // Cleanup, action logging and timing run here whether or not the query succeeded.
        odbcConn.Close();
        onAction("Запрос аварии в точке маршрута");
        DateTime endTime = DateTime.Now;
        addToLogAction(string.Format("{0}. Time: {1}", actionString, endTime - startTime));
        CanDisconnect = true;
      }
      return retVal;
    }
  }
}
