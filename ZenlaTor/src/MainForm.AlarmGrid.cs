/*
 * Part of the main client form that loads alarms and their reference data from the server, shows
 * them in grids, and tears down the session when the connection ends. loadDaysAlarms fills the
 * shared lists AllAlarms, AllFeatures, AllTaskWays and AllMultZones, then hands the alarms to
 * addAlarmsToGrid. That method resolves each alarm's source name through the lookup helpers and
 * builds rows for the main grid, the floating window and the Cerber grid. Disconnect stops the
 * timers and worker threads and saves the checked alarms, filters and tree state before it clears
 * the grids and the map windows. CheckServerConnection calls Disconnect whenever the client is
 * missing, the ping fails or the ping throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MapWinGIS;
using FM_Library;
using System.Timers;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using AxGWXLib;
using System.Runtime.Remoting;
using MapWinGeoProc;
using System.Linq;
using System.Diagnostics;

namespace ZenlaTor
{
    //Главная форма клиента
    public partial class MainForm : Form
    {
        /// <summary>
        /// Список файлов и его версий
        /// </summary>
        /// <returns></returns>
        List<FM_Library.fmFileInfoClass> getFileList()
        {
            // Returns one record per file in the application's startup folder, holding its UTC
            // write time, name, size, file version and full path. If an exception occurs, it is
            // reported without being fatal, and the files collected before the error are still
            // returned.
            System.Collections.Generic.List<FM_Library.fmFileInfoClass> tmp = new List<FM_Library.fmFileInfoClass>();
            try
            {
                string strLocalPath = System.Windows.Forms.Application.StartupPath;
                // The "*.*" pattern searches only the top directory, so files in subfolders such
                // as filters are not listed.
                string[] filePaths = Directory.GetFiles(strLocalPath, "*.*");                
                foreach(String file in filePaths)
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(file);
                    System.Diagnostics.FileVersionInfo fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(file);
                    FM_Library.fmFileInfoClass tmpInfo = new FM_Library.fmFileInfoClass();
                    tmpInfo.LastWriteTime = info.LastWriteTimeUtc;
                    tmpInfo.Name = info.Name;
                    tmpInfo.Size = info.Length;
                    tmpInfo.Version = fileVersion.FileVersion;
                    tmpInfo.filePath = file;
                    // FileVersionInfo.FileVersion is null for files that have no version resource,
                    // such as data files. Those files get "0", so no returned record has an empty
                    // Version.
                    if (string.IsNullOrEmpty(tmpInfo.Version)) tmpInfo.Version = "0";
                    tmp.Add(tmpInfo);
                }                
            }
            catch (Exception e)
            {
                OnError(e, false);
            }
            return tmp;
        }
        /// <summary>
        /// Загрузка страых и текущих событий
        /// </summary>
        void loadDaysAlarms()
        {
            // Loads the alarms of the last three hours and the zone, task and multi-zone lists
            // used to name them, then fills EventDataGridView. AllAlarms is reset first, so it is
            // an empty list on every path that leaves early.
            WaitForm waitForm = new WaitForm();
            AllAlarms = new List<fmAlarms>();
            try
            {
                // The time window starts three hours before the current UTC time, and the same
                // value is passed to both the count call and the fetch call.
                DateTime timeAlarms = DateTime.UtcNow.AddHours(-3);
                long count = client.getDaysAlarmCount(Login, timeAlarms);
                File.AppendAllText(Application.StartupPath + "\\conn.log", string.Format("[{0}] start load alarms\n", DateTime.Now, count));
                // If there are more than 100 alarms, the user is asked to confirm. Declining sorts
                // both grids by end time, newest first, and returns before the zones, tasks and
                // multi-zones are loaded, so AllFeatures keeps whatever it held before.
                if (count > 100) if (MessageBox.Show("Загрузить список событий? Число событий: " + count.ToString(), "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Information) != DialogResult.Yes)
                    {
                        EventDataGridView.Sort(AEndColumn, System.ComponentModel.ListSortDirection.Descending);
                        EventCerberDataGridView.Sort(cerberAEndColumn, System.ComponentModel.ListSortDirection.Descending);
                        AllAlarms = new List<fmAlarms>();
                        return;
                    }
                waitForm.Text = "Загрузка событий";
                // The wait form is shown only after the confirmation question, and the finally
                // block closes it on every path, including the early return above.
                waitForm.Show(this);
                List<fmAlarms> list = client.getDaysAlarms(Login, timeAlarms);
                File.AppendAllText(Application.StartupPath + "\\conn.log", string.Format("[{0}] alarm count: {1}\n", DateTime.Now, list.Count));
                // AllFeatures is rebuilt from the allowed zones followed by the forbidden zones.
                // getAlarmFeatuteName searches this combined list for both zone alarm types.
                AllFeatures.Clear();
                List<fmAlarmFeature> tempFeatureList = new List<FM_Library.fmAlarmFeature>();
                tempFeatureList = client.getAllAlarmFeatures(Login, fmAlarmFeatureEnum.AF_AllowZone);
                File.AppendAllText(Application.StartupPath + "\\conn.log", string.Format("[{0}] allow zones count: {1}\n", DateTime.Now, tempFeatureList.Count));
                if (tempFeatureList != null && tempFeatureList.Count > 0)
                    AllFeatures.AddRange(tempFeatureList);
                tempFeatureList.Clear();
                tempFeatureList = client.getAllAlarmFeatures(Login, fmAlarmFeatureEnum.AF_ForbiddenZone);
                File.AppendAllText(Application.StartupPath + "\\conn.log", string.Format("[{0}] forbid zones count: {1}\n", DateTime.Now, tempFeatureList.Count));
                if (tempFeatureList != null && tempFeatureList.Count > 0)
                    AllFeatures.AddRange(tempFeatureList);

                //Загрузка информации о заданиях
                
                DateTime dtBeginTime = DateTime.UtcNow;
                // The task window runs from two days before now up to now, both in UTC. Calling
                // ToUniversalTime on a value that is already UTC leaves it unchanged.
                DateTime dtEndTime = dtBeginTime.ToUniversalTime();                
                DateTime dtFromTime = DateTime.Now.AddDays(-2).ToUniversalTime();
                AllTaskWays = new List<fmTaskWayTrimInfo>();
                // A failure to load tasks or multi-zones leaves an empty list instead of aborting
                // the whole load. getTaskName then requests the tasks again when it cannot find a
                // name.
                try
                {
                    AllTaskWays = client.getAllTaskWayTrimInfo(Login, dtFromTime, dtEndTime);
                }
                catch { }
                File.AppendAllText(Application.StartupPath + "\\conn.log", string.Format("[{0}] task count: {1}\n", DateTime.Now, AllTaskWays.Count));
                AllMultZones = new List<fmMultipleZone>();
                try
                {
                    AllMultZones = client.getAllMultAlarmFeatures(Login);
                }
                catch { }
                File.AppendAllText(Application.StartupPath + "\\conn.log", string.Format("[{0}] mult count: {1}\n", DateTime.Now, AllMultZones.Count));
                // With no alarms, the method returns here. The zone, task and multi-zone lists
                // stay loaded, and AllAlarms stays empty.
                if (list == null || list.Count == 0) return;
                AllAlarms = list;
                // Passing false means this history load plays no sounds and adds nothing to the
                // floating window.
                addAlarmsToGrid(EventDataGridView, list, false);
                EventDataGridView.Sort(AEndColumn, System.ComponentModel.ListSortDirection.Descending);
                EventCerberDataGridView.Sort(cerberAEndColumn, System.ComponentModel.ListSortDirection.Descending);
            }
            catch (Exception e)
            {
                OnError(e, true);
            }
            finally
            {
                waitForm.Close();
            }
        }
        /// <summary>
        /// Получение названия зоны тревоги по её идентификатору
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        string getAlarmFeatuteName(long uid)
        {
            // Linear search where the first matching Uid wins. An unknown uid returns an empty
            // string, so the grid cell shows blank.
            for (int i = 0; i < AllFeatures.Count; i++)
            {
                if (AllFeatures[i].Uid == uid)
                    return AllFeatures[i].Name;
            }
            return "";
        }
        /// <summary>
        /// Получить название КП по uid
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        string getAlarmCheckPointName(long uid)
        {
            // Same lookup as for zones, but over AllCheckPoints. This file does not load that
            // list.
            for (int i = 0; i < AllCheckPoints.Count; i++)
            {
                if (AllCheckPoints[i].Uid == uid)
                    return AllCheckPoints[i].Name;
            }
            return "";
        }
        /// <summary>
        /// Получить информацию о задании по UID
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        string getTaskName(long uid)
        {
            // Looks up the task in the cached AllTaskWays first. On a miss, it fetches the list
            // again from the server, so each unknown uid costs one server call.
            for (int i = 0; i < AllTaskWays.Count; i++)
            {
                if (AllTaskWays[i].uid == uid)
                    return AllTaskWays[i].name;
            }
            //Если не нашли, то запрашиваем больше информации о задании
            DateTime dtBeginTime = DateTime.UtcNow;
            DateTime dtEndTime = dtBeginTime.ToUniversalTime();
            // The refetch covers only the last day, while loadDaysAlarms loads two days. Because
            // the cache is replaced, tasks from one to two days ago drop out of it. An exception
            // from the client reaches the caller, and in addAlarmsToGrid that skips the current
            // row.
            DateTime dtFromTime = DateTime.Now.AddDays(-1).ToUniversalTime();
            AllTaskWays = new List<fmTaskWayTrimInfo>();
            AllTaskWays = client.getAllTaskWayTrimInfo(Login, dtFromTime, dtEndTime);
            for (int i = 0; i < AllTaskWays.Count; i++)
            {
                if (AllTaskWays[i].uid == uid)
                    return AllTaskWays[i].name;
            }
            return "";
        }
        /// <summary>
        /// Получить информацию о событии мультифункциональной зоны по UID
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        string getMultAlarmName(long uid)
        {
            // Linear search of the multi-zones loaded in loadDaysAlarms. An unknown uid returns an
            // empty string.
            for (int i = 0; i < AllMultZones.Count; i++)
            {
                if (AllMultZones[i].Uid == uid)
                    return AllMultZones[i].name;
            }
            return "";
        }
        /// <summary>
        /// Добавить список событий в DataGrid
        /// </summary>
        /// <param name="alarms">Список событий</param>
        private void addAlarmsToGrid(DataGridView view, List<FM_Library.fmAlarms> alarms, bool AddToFloatWin)
        {
            // Adds each alarm as a row to view. When AddToFloatWin is true, alarms from sensors
            // marked for it also play a sound and go to the floating window. In Cerber mode,
            // alarms from sensors marked cerberAlarm also go to EventCerberDataGridView. Each
            // alarm has its own try block, so one bad alarm is reported and skipped without
            // stopping the rest.
            if (alarms == null || alarms.Count == 0) return;
            // The grid is hidden while more than 20 rows are added and is made visible again after
            // the loop.
            if (alarms.Count > 20) view.Visible = false;
            for (int i = 0; i < alarms.Count; i++)
            {
                // Alarms with an ATime before 1990 are skipped completely.
                if (alarms[i].ATime.Year < 1990) continue;
                try
                {
                    DataGridViewRow tmpRow = new DataGridViewRow();
                    // Three rows are built per alarm, but only view always receives its row, and
                    // only if the alarm is not filtered out further down. The floating row and the
                    // Cerber row are added only when their conditions hold.
                    DataGridViewRow tmpFloatRow = new DataGridViewRow();
                    DataGridViewRow tmpCerberAlarmRow = new DataGridViewRow();
                    tmpRow.CreateCells(view);
                    tmpRow.Cells[UidColumn.Index].Value = alarms[i].Uid;
                    // The check state is stored as the string "false". Disconnect detects checked
                    // rows by comparing the cell text with "true".
                    tmpRow.Cells[CheckColumn.Index].Value = "false";
                    tmpRow.Cells[MessageColumn.Index].Value = alarms[i].AlarmText;
                    // The floating row is filled using the main grid's column indexes, so the
                    // floating grid must keep the same column order as the main grid.
                    tmpFloatRow.CreateCells(FloatForm.EventDataGridView);
                    tmpFloatRow.Cells[UidColumn.Index].Value = alarms[i].Uid;
                    tmpFloatRow.Cells[CheckColumn.Index].Value = "false";
                    tmpFloatRow.Cells[MessageColumn.Index].Value = alarms[i].AlarmText;

                    tmpCerberAlarmRow.CreateCells(EventCerberDataGridView);

                    string priorText = "";
                    Color priorColor = Color.White;
                    getPriority(alarms[i].Priority, out priorText, out priorColor);
                    tmpRow.Cells[PriorityColumn.Index].Value = priorText;
                    tmpRow.Cells[PriorityColumn.Index].Style.BackColor = priorColor;
                    tmpFloatRow.Cells[PriorityColumn.Index].Value = priorText;
                    tmpFloatRow.Cells[PriorityColumn.Index].Style.BackColor = priorColor;
                    // The alarm's object is looked up in AllGroups. If the object is unknown, the
                    // alarm is skipped and no row is added anywhere.
                    fmObject obj = AllGroups.getObject(alarms[i].ObjectId);
                    if (obj == null) continue;
                    bool isOperAlarmZone = false;
                    // In Cerber mode with an operator zone set, alarms from objects whose position
                    // lies in that zone are dropped.
                    if (isCerber && operatorZone != null)
                    {
                        isOperAlarmZone = operatorZone.pointInFeatureAlarm(obj.Lat, obj.Lon);
                    }
                    if (isOperAlarmZone) continue;
                    tmpRow.Cells[ObjectColumn.Index].Value = obj.Name;
                    tmpFloatRow.Cells[ObjectColumn.Index].Value = obj.Name;
                    bool showInFloatForm = false;
                    bool showInCerberForm = false;
                    // SensorId means something different for each alarm type. It is a sensor id, a
                    // zone uid, a checkpoint uid, a task uid, a multi-zone uid or a routesInfo
                    // key. Types not listed here leave the sensor cell empty.
                    switch (alarms[i].Flag)
                    {
                        case fmAlarmTypeEnum.AT_Sensor:
                            if (alarms[i].SensorId != 0)
                            {
                                // Finds the first sensor of the object with a matching id. The
                                // break at the end of the match leaves this loop, and a SensorId
                                // of 0 leaves the sensor cell empty.
                                for (int j = 0; j < obj.Sensors.Count; j++)
                                    if (obj.Sensors[j].SensorId == alarms[i].SensorId)
                                    {
                                        tmpRow.Cells[SensorColumn.Index].Value = obj.Sensors[j].Name;
                                        tmpFloatRow.Cells[SensorColumn.Index].Value = obj.Sensors[j].Name;
                                        // Sound plays only for live alarms (AddToFloatWin) and
                                        // only if the file AlarmPath + SoundPath exists. The alarm
                                        // priority is passed to the player.
                                        if (obj.Sensors[j].PlaySound && AddToFloatWin)
                                        {
                                            if (File.Exists(AlarmPath + obj.Sensors[j].SoundPath))
                                            {                                                
                                                Sounds.startPlay(AlarmPath + obj.Sensors[j].SoundPath, alarms[i].Priority);
                                            }
                                        }
                                        if (obj.Sensors[j].ShowWindow)
                                        {
                                            showInFloatForm = true;
                                        }
                                        // The Cerber row is filled only for sensors marked
                                        // cerberAlarm. An error while filling it is reported but
                                        // does not stop the main row from being added.
                                        if (obj.Sensors[j].cerberAlarm)
                                        {
                                            try
                                            {
                                                tmpCerberAlarmRow.Cells[cerberUidColumn.Index].Value = alarms[i].Uid;
                                                tmpCerberAlarmRow.Cells[cerberCheckColumn.Index].Value = "false";
                                                tmpCerberAlarmRow.Cells[cerberMessageColumn.Index].Value = alarms[i].AlarmText;
                                                tmpCerberAlarmRow.Cells[cerberPriorityColumn.Index].Value = priorText;
                                                tmpCerberAlarmRow.Cells[cerberPriorityColumn.Index].Style.BackColor = priorColor;

                                                tmpCerberAlarmRow.Cells[cerberSensorColumn.Index].Value = obj.Sensors[j].Name;

                                                tmpCerberAlarmRow.Cells[cerberObjectColumn.Index].Value = obj.Name;
                                                showInCerberForm = true;
                                                // The operator cell is set only when cerberOperators
                                                // is loaded and contains the alarm's operator id.
                                                if (cerberOperators != null && cerberOperators.ContainsKey(alarms[i].cerberOperatorId))
                                                    tmpCerberAlarmRow.Cells[cerberOperatorColumn.Index].Value = cerberOperators[alarms[i].cerberOperatorId];
                                                //Найти группу
                                                if (alarms[i].cerberGroupId > 0)
                                                {
                                                    fmObject cerbAlarmGroup = AllGroups.getObject(alarms[i].cerberGroupId);
                                                    if (cerbAlarmGroup != null)
                                                        tmpCerberAlarmRow.Cells[cerberAlarmGroupColumn.Index].Value = cerbAlarmGroup.Name;

                                                }
                                            }
                                            catch (Exception exc)
                                            {
                                                OnError(exc, false);
                                            }
                                        }
                                        break;
                                    }
                            }
                            break;
                        case fmAlarmTypeEnum.AT_AlarmZone:
                        case fmAlarmTypeEnum.AT_ForbiddenZone:
                            string featureName = getAlarmFeatuteName(alarms[i].SensorId);
                            tmpRow.Cells[SensorColumn.Index].Value = featureName;
                            tmpFloatRow.Cells[SensorColumn.Index].Value = featureName;
                            break;
                        case fmAlarmTypeEnum.AT_CheckPoint:
                        case fmAlarmTypeEnum.AT_AlarmCheckPoint:
                            string CPname = getAlarmCheckPointName(alarms[i].SensorId);
                            tmpRow.Cells[SensorColumn.Index].Value = CPname;
                            tmpFloatRow.Cells[SensorColumn.Index].Value = CPname;
                            break;
                        case fmAlarmTypeEnum.AT_WayTask:
                        case fmAlarmTypeEnum.AT_WayTaskAlarm:
                        case fmAlarmTypeEnum.AT_WayTaskPointInfo:
                            string TaskName = getTaskName(alarms[i].SensorId);
                            tmpRow.Cells[SensorColumn.Index].Value = TaskName;
                            tmpFloatRow.Cells[SensorColumn.Index].Value = TaskName;
                            break;
                        case fmAlarmTypeEnum.AT_MultAlarmZone:
                            string MultName = getMultAlarmName(alarms[i].SensorId);
                            tmpRow.Cells[SensorColumn.Index].Value = MultName;
                            tmpFloatRow.Cells[SensorColumn.Index].Value = MultName;
                            break;
                        case fmAlarmTypeEnum.AT_RouteTask:
                        case fmAlarmTypeEnum.AT_RouteOrderAlarm:
                        case fmAlarmTypeEnum.AT_RouteVisitPoint:
                        case fmAlarmTypeEnum.AT_RouteTrackAlarm:
                        case fmAlarmTypeEnum.AT_RouteTimeAlarm:
                            string _del = "";
                            // Route alarms take their text from routesInfo keyed by SensorId, and
                            // a missing key gives an empty cell.
                            if (routesInfo.ContainsKey(alarms[i].SensorId))
                                _del = routesInfo[alarms[i].SensorId];
                            tmpRow.Cells[SensorColumn.Index].Value = _del;
                            tmpFloatRow.Cells[SensorColumn.Index].Value = _del;
                            break;

                    }

                    // Alarm times arrive in UTC and are shown in local time in all three rows.
                    tmpRow.Cells[AEndColumn.Index].Value = alarms[i].ATime.ToLocalTime();
                    tmpFloatRow.Cells[AEndColumn.Index].Value = alarms[i].ATime.ToLocalTime();
                    tmpCerberAlarmRow.Cells[cerberAEndColumn.Index].Value = alarms[i].ATime.ToLocalTime();
                    // A ZTime still at the default DateTime (year 1) leaves the end cell empty
                    // instead of showing that date.
                    if (alarms[i].ZTime.Year > 1)
                    {
                        tmpRow.Cells[ZEndColumn.Index].Value = alarms[i].ZTime.ToLocalTime();
                        tmpFloatRow.Cells[ZEndColumn.Index].Value = alarms[i].ZTime.ToLocalTime();
                        tmpCerberAlarmRow.Cells[cerberZEndColumn.Index].Value = alarms[i].ZTime.ToLocalTime();
                    }

                    // An alarm goes to the floating window only when it is live and its sensor has
                    // ShowWindow set. The window is shown if hidden and made to flash.
                    if (showInFloatForm && AddToFloatWin)
                    {
                        FloatForm.EventDataGridView.Rows.Add(tmpFloatRow);
                        if (!FloatForm.Visible)
                            FloatForm.Show(this);
                        FloatForm.startFlashing();
                    }
                    if (showInCerberForm && isCerber)
                    {
                        EventCerberDataGridView.Rows.Add(tmpCerberAlarmRow);
                    }
                  
                            // After each added row, the grid is sorted again in its current
                            // direction, so a large batch sorts once per row. If the grid has no
                            // sort order, rows stay in arrival order.
                            view.Rows.Add(tmpRow);
                            if (view.SortOrder == SortOrder.Ascending)
                                view.Sort(view.SortedColumn, System.ComponentModel.ListSortDirection.Ascending);
                            if (view.SortOrder == SortOrder.Descending)
                                view.Sort(view.SortedColumn, System.ComponentModel.ListSortDirection.Descending);
                    
                   
                }
                catch (Exception e)
                {
                    OnError(e, false);
                }
            }
            // Undoes the hiding done for batches larger than 20, and also covers a batch whose
            // alarms were all skipped.
            if (!view.Visible)
                view.Visible = true;
        }
        /// <summary>
        /// Получить текст приоритета по его id
        /// </summary>
        /// <param name="prior">id приоритета</param>
        /// <returns>текст приоритета</returns>
        private void getPriority(fmPriorityEnum prior, out string text, out Color color)
        {
            // Maps a priority to display text and a cell colour, for example P_Critical gives
            // "Критичное" on red. Priorities not listed keep the empty text and white colour set
            // here.
            text = "";
            color = Color.White;
            try
            {
                switch (prior)
                {
                    case fmPriorityEnum.P_Critical:
                        text = "Критичное";
                        color = Color.Red;
                        break;
                    case fmPriorityEnum.P_Serious:
                        text = "Серьезное";
                        color = Color.Orange;
                        break;
                    case fmPriorityEnum.P_UnSerious:
                        text = "Несущественное";
                        color = Color.Yellow;
                        break;
                    case fmPriorityEnum.P_Information:
                        text = "Информационное";
                        color = Color.DodgerBlue;
                        break;
                    case fmPriorityEnum.P_Normal:
                        text = "Нормальное";
                        color = Color.Green;
                        break;
                }
            }
            catch (Exception e)
            {
                OnError(e, false);
            }
        }
        /// <summary>
        /// Отсоединиться от сервера
        /// </summary>
        private void Disconnect(bool ClearLoginPass)
        {
            // Ends the session in a set order. It stops the timers and threads, tells the server,
            // saves the checked alarms, filters and tree state, then clears the grids, remoting
            // channels, status bar and map windows. The whole body is in one try block, so an
            // exception partway through skips the rest of the steps.
            try
            {
                // The timers are stopped first, so no ping or refresh tick runs against a client
                // that is being torn down.
                PingTimer.Enabled = false;
                RefreshInfoTimer.Enabled = false;
                if (Sounds != null)
                    Sounds.stopPlay();
                try
                {
                    if (r_Timer != null) r_Timer.Enabled = false;

                    // Each worker thread is aborted and waited on for up to five seconds. Any
                    // exception here is ignored, so teardown continues.
                    if (r_thread != null)
                    {
                        r_thread.Abort();
                        r_thread.Join(5000);
                        r_thread = null;
                    }
                }
                catch { }
                try
                {
                    if (ping_Timer != null) ping_Timer.Enabled = false;
                    if (ping_thread != null)
                    {
                        ping_thread.Abort();
                        ping_thread.Join(5000);
                        ping_thread = null;
                    }
                }
                catch { }
                if (testReportTimer != null)
                {
                    testReportTimer.Stop();
                    testReportTimer = null;
                }

                // A failed disconnect call is reported, but the local teardown still continues.
                if (client != null)
                {
                    try
                    {
                        client.disconnect(Login);
                    }
                    catch (Exception exc)
                    {
                        OnError(exc, false);
                    }
                }
                IsConnected = false;

                // A null client is how CheckServerConnection recognises a disconnected state.
                client = null;

                // The checked alarm ids are collected before the rows are cleared further down.
                // Reversing that order would save an empty list.
                if (MainConfig.CheckedAlarmsId == null)
                    MainConfig.CheckedAlarmsId = new List<long>();
                MainConfig.CheckedAlarmsId.Clear();

                //Созранение того какие сообщения помечены в списке
                for (int i = 0; i < EventDataGridView.Rows.Count; i++)
                {
                    if (EventDataGridView.Rows[i].Cells[CheckColumn.Index].Value != null && EventDataGridView.Rows[i].Cells[CheckColumn.Index].Value.ToString() == "true")
                    {
                        MainConfig.CheckedAlarmsId.Add((long)EventDataGridView.Rows[i].Cells[UidColumn.Index].Value);
                    }
                }

                // UserLoginInfo receives the same list object as MainConfig, not a copy.
                if (MainConfig != null && UserLoginInfo != null)
                    UserLoginInfo.CheckedAlarmsId = MainConfig.CheckedAlarmsId;

                //Закрытие плавающего табло
                if (FloatForm != null) { FloatForm.EventDataGridView.Rows.Clear(); FloatForm.Close(); }

                if (UserLoginInfo != null)
                {
                    // The saved filter paths are rebuilt from scratch. Each filter tab is written
                    // to filters\<FilterName>.fl2, and its path is recorded only if saveFilter
                    // returns true.
                    UserLoginInfo.FiltersPath.Clear();
                    if (FilterTabs != null)
                    {
                        //Сохранение фильтров
                        for (int i = 0; i < FilterTabs.Tabs.Count; i++)
                        {
                            if (FilterTabs.Tabs[i].Filter.saveFilter(Application.StartupPath + "\\filters\\" + FilterTabs.Tabs[i].Filter.FilterName + ".fl2"))
                                UserLoginInfo.FiltersPath.Add(Application.StartupPath + "\\filters\\" + FilterTabs.Tabs[i].Filter.FilterName + ".fl2");
                            // Removes the first tab page whose Name matches the filter tab's
                            // TabName.
                            for (int tabIndex = 0; tabIndex < AlarmsTabControl.TabPages.Count; tabIndex++)
                            {
                                if (AlarmsTabControl.TabPages[tabIndex].Name == FilterTabs.Tabs[i].TabName)
                                {
                                    AlarmsTabControl.TabPages.Remove(AlarmsTabControl.TabPages[tabIndex]);
                                    break;
                                }
                            }
                            // closeTab removes the tab from Tabs: the next one moves to index i.
                            FilterTabs.closeTab(FilterTabs.Tabs[i].TabName);
                            i--;
                        }
                    }
                }

                // The tree state is saved only when the tree has nodes, and it must be saved
                // before the tree is cleared on the next lines.
                if (UserLoginInfo != null && ObjectsTreeView.Nodes.Count > 0)
                    UserLoginInfo.SaveInfo(ObjectsTreeView);

                ObjectsTreeView.Nodes.Clear();
                ObjectsInfoGridView.Rows.Clear();
                EventDataGridView.Rows.Clear();
                EventCerberDataGridView.Rows.Clear();

                if (AllAlarms != null)
                    AllAlarms.Clear();

                // Every registered remoting channel is unregistered so none remains for the next
                // connection. A failure on one channel is ignored so the others are still removed.
                IChannel[] channels = System.Runtime.Remoting.Channels.ChannelServices.RegisteredChannels;
                foreach (IChannel channel in channels)
                {
                    try
                    {
                        System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(channel);
                    }
                    catch { }
                }

                // The password is cleared only when asked. CheckServerConnection passes true on
                // every path that disconnects.
                if (ClearLoginPass)
                {
                    Password = "";
                }

                ConnectionStatusLabel.Text = "Нет соединения с сервером.";
                ConnectionStatusLabel.BackColor = Color.Red;
                toolStripButton1.ToolTipText = "Подключиться к серверу";
                ConnectToolStripMenuItem.Text = "Подключиться к серверу";

                //Очистка форм
                foreach (Form frm in this.MdiChildren)
                {
                    // Exact type comparisons are used, so a subclass of these map forms would not
                    // be matched. A matched form has its observed objects cleared and its observed
                    // id reset to -1.
                    if (frm.GetType() == typeof(WinGISForm))
                    {
                        ((WinGISForm)frm).ObservableObjects.Clear();
                        ((WinGISForm)frm).ObservableObjectId = -1;
                    }
                    if (frm.GetType() == typeof(IngitForm))
                    {
                        ((IngitForm)frm).ObservableObjects.Clear();
                        ((IngitForm)frm).ObservableObjectId = -1;
                    }
                    if (frm.GetType() == typeof(GMForm))
                    {
                        ((GMForm)frm).ObservableObjects.Clear();
                        ((GMForm)frm).ObservableObjectId = -1;
                    }
                    if (frm.GetType() == typeof(GMO_Form))
                    {
                        ((GMO_Form)frm).ObservableObjects.Clear();
                        ((GMO_Form)frm).ObservableObjectId = -1;
                    }

                    // Objects and user points are removed from every MDI child, whatever its type.
                    // TelriNix events and cameras are removed only in TelriNix mode.
                    MapsPattern.removeAllObject(frm);
                    MapsPattern.ClearUsersPoints(frm);
                    if (MainForm.isTelriNix)
                    {
                        MapsPattern.RemoveAllTelriNixEvents(frm);
                        MapsPattern.RemoveAllCamsObjects(frm);
                    }
                }
                if (messageForm != null)
                {
                    messageForm.Close();
                    messageForm = null;
                }                
            }
            catch (Exception e)
            {
                OnError(e, false);
            }
        }
        /// <summary>
        /// Проверка соединения с сервером
        /// </summary>
        /// <returns></returns>
        private bool CheckServerConnection()
        {
            // Returns true only when a client exists and its ping succeeds. A missing client, a
            // failed ping or an exception all lead to a full Disconnect(true), which clears the
            // password.
            try
            {
                if (client == null)
                {
                    PingTimer.Enabled = false;
                    RefreshInfoTimer.Enabled = false;
                    Disconnect(true);                    
                    return false;
                }
                if (!client.ping(Login))
                {
                    // The client is set to null before Disconnect, so Disconnect skips the server
                    // disconnect call for a connection that has already failed.
                    client = null;
                    PingTimer.Enabled = false;
                    RefreshInfoTimer.Enabled = false;
                    Disconnect(true);                 
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                client = null;
                PingTimer.Enabled = false;
                RefreshInfoTimer.Enabled = false;
                Disconnect(true);               
                // The error is reported only after teardown, so the form is already in the
                // disconnected state when OnError runs.
                OnError(e, false);
                return false;
            }
        }
        /// <summary>
        /// Проверка нет ли копии себя
        /// </summary>
        /// <returns></returns>
        bool itIsCopy()
        {
            // Counts running processes that have this process's name and executable path. The
            // count includes this process itself, so a value above 1 means another copy is
            // running. Each step is written to load.log.
            bool isCopy = false;
            int count = 0;
            File.AppendAllText(Application.StartupPath + "\\load.log", string.Format("[{0}]start get all proc\r\n", DateTime.Now));
            Process[] allProcesses = Process.GetProcesses();
            File.AppendAllText(Application.StartupPath + "\\load.log", string.Format("[{0}]start get all proc ok. count={1}\r\n", DateTime.Now, allProcesses.Length));
            Process me = Process.GetCurrentProcess();
            File.AppendAllText(Application.StartupPath + "\\load.log", string.Format("[{0}]start foreach proc\r\n", DateTime.Now));
            foreach (Process proc in allProcesses)
            {
                // Only processes with the same name and the same executable path count; processes
                // that have exited meanwhile or whose module cannot be read are skipped.
                try
                {
                    if (proc.ProcessName != me.ProcessName) continue;
                    if (proc.MainModule.FileName == me.MainModule.FileName) count++;
                }
                catch { }
            }
            File.AppendAllText(Application.StartupPath + "\\load.log", string.Format("[{0}]start foreach proc ok\r\n", DateTime.Now));
            if (count > 1) { isCopy = true; }
            return isCopy;
        }
       
        /// <summary>
        /// Применить конфигурацию для СпецЛаб
        /// </summary>       
        public void applyTelriNixConfig()
        {
            // Each TelriNix flag controls the visibility of its own group of buttons and menu
            // items: cameras, cards and objects. Only visibility changes here, so calling the
            // method again with the same flags has no further effect.
            telriNixAddCamera.Visible = telriNixUseCams;
            telriNixSearchCamButton.Visible = telriNixUseCams;
            telriNixAllCamsButton.Visible = telriNixUseCams;
            telriNixAllPolicButton.Visible = telriNixUseCams;
            allcamsToolStripMenuItem.Visible = telriNixUseCams;

            telriNixLastEventButton.Visible = telriNixUseCards;
            telriNixSearchEventButton.Visible = telriNixUseCards;
            telriNixAllEventsButton.Visible = telriNixUseCards;
            telriNixStatisttoolStripMenuItem.Visible = telriNixUseCards;
            allTelriNixEventsToolStripMenuItem.Visible = telriNixUseCards;
            cardTypesToolStripMenuItem.Visible = telriNixUseCards;

            telriNixAllObjectsButton.Visible = telriNixUseObjects;
            telriNixSearchObjectButton.Visible = telriNixUseObjects;
            ObjectsToolStripMenuItem.Visible = telriNixUseObjects;
        }
    }
}
