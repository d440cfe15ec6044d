/*
 * Builds a per-vehicle task report: the user checks objects in a tree, the form asks the server
 * for task results over the main window's date range, and the results are written into the
 * designer's related DataSet tables that the report viewer reads. CreateButton_Click gathers the
 * checked objects, skips the request when the dates and object set match the last successful one,
 * and otherwise pauses the main form's ping timer and background refresh thread around the server
 * call. generateReport clears and refills all seven tables in parent-before-child order, builds
 * per-object totals, then tallies alarm types per object group with percentage shares and a total
 * row. The last successful dates, object set and server data are kept in fields, so the displayed
 * report and the cache stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.Export.ExcelXml;


namespace ZenlaTor
{
    public partial class fmNewTaskWayMozReportForm : Form
    {
        /// <summary>
        /// Object groups that feed both the selection tree and the per-group alarm tally in
        /// generateReport.
        /// </summary>
        private fmObjectGroupsGroup Groups;
        private fmServer Client;
        private MainForm mainForm;
        /// <summary>
        /// Running totals for one object, built while its task rows are written; alarms keeps only
        /// the way-task alarms that were put into the events table, and the group tally reads them.
        /// </summary>
        private class fmObjectTotalInfo
        {
            public long objUid;
            public int taskCount;
            public double fuel;
            public double dist;
            public int alarmCount;
            public int sensorCount;
            public TimeSpan totalTime = new TimeSpan();
            public TimeSpan totalMotoHour = new TimeSpan();
            public List<fmAlarms> alarms = new List<fmAlarms>();
        }

        /// <summary>
        /// Alarm counts for one object group, one counter per kind of alarm text matched in
        /// generateReport.
        /// </summary>
        private class fmGroupsTotalInfo
        {
            public string name;
            public int otkl_track;
            public int neviezd;
            public int neposesh;
            public int raspis;
            public int prost;
            public int posledov;
        }

        /// <summary>
        /// Refilled by each generateReport call; one entry per object that had report data.
        /// </summary>
        private List<fmObjectTotalInfo> totalInfo = new List<fmObjectTotalInfo>();
        private List<fmGroupsTotalInfo> groupInfo = new List<fmGroupsTotalInfo>();
        /// <summary>
        /// Objects checked at the last click of CreateButton, in tree order.
        /// </summary>
        private List<fmObject> obj1 = new List<fmObject>();
        /// <summary>
        /// Together with PrevToDate and prev_obj, these describe the last successful server
        /// request; generateReport also prints them as the report period, so an outside caller must
        /// set them before calling it.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        /// <summary>
        /// Task results returned by the last server call, several entries per object possible.
        /// </summary>
        private List<fmTaskWayReportInfo> data1 = new List<fmTaskWayReportInfo>();
        private List<fmObject> prev_obj = new List<fmObject>();
        /// <summary>
        /// Only stores the groups, server client and main form; the tree is filled later in OnLoad.
        /// </summary>
        public fmNewTaskWayMozReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }

        /// <summary>
        /// Rebuilds the checkable tree as group nodes with object child nodes, pre-checking the
        /// object selected in the main window's tree and expanding its group.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();

                TreeNode gNode;
                TreeNode oNode;
                fmObject SelectedObject = null;
                try
                {
                    // Any failure reading the main window's selection just leaves nothing
                    // pre-checked.
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        SelectedObject = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { }
                foreach (fmObjectGroup group in Groups.Groups)
                {
                    gNode = new TreeNode(group.Name);
                    gNode.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}", group.Name, group.fmObjects.Count);
                    gNode.Tag = group;
                    gNode.ImageIndex = -1;
                    foreach (fmObject obj in group.fmObjects)
                    {
                        if (obj != null)
                        {
                            oNode = new TreeNode(obj.Name);
                            oNode.ToolTipText = "Объект " + obj.Name + "\nId: " + obj.Uid.ToString() + "\nТелефон: " + obj.Phone + "\nIMEI: " + obj.IMEI + "\nОписание: " + obj.Description + "\nЧисло датчиков: " + obj.Sensors.Count.ToString();
                                
                            oNode.Tag = obj;
                            // Objects are matched by Uid, so the same object listed under several
                            // groups is checked under each of them.
                            if ((SelectedObject != null) && (obj.Uid == SelectedObject.Uid))
                                oNode.Checked = true;
                            gNode.Nodes.Add(oNode);
                        }
                    }
                    // A group whose objects are all null gets no node in the tree.
                    if (gNode.Nodes.Count > 0)
                        ObjectsTreeView.Nodes.Add(gNode);
                    if ((SelectedObject != null) && (group.Uid == SelectedObject.GroupId))
                        gNode.Expand();
                }
            }
            catch (Exception ex) { MainForm.OnError(ex, false); }
            // Runs even after an error, sorting groups and their objects by node text.
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Compares two object lists as multisets of Uid, ignoring order: [3,1] equals [1,3], while
        /// [1,1] does not equal [1,2] because the sorted lists differ at index 1.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            List<long> idUid1 = new List<long>();
            List<long> idUid2 = new List<long>();
            // Different sizes can never be equal, and the check also keeps the index loop below
            // inside both lists.
            if (objects.Count != otherObjects.Count)
                return false;
            else
            {
                for (int i = 0; i < objects.Count; i++)
                {
                    idUid1.Add(objects[i].Uid);
                    idUid2.Add(otherObjects[i].Uid);
                }
                idUid1.Sort();
                idUid2.Sort();
                bool equal = true;
                for (int i = 0; i < idUid1.Count; i++)
                {
                    if (idUid1[i] != idUid2[i])
                    {
                        equal = false;
                        break;
                    }
                }
                return equal;
            }
        }

        /// <summary>
        /// Only second-level nodes (objects) are read, so a checked group counts only through the
        /// children it checked.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            try
            {
                obj1 = new List<fmObject>();
                for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                    for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                        if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                        {
                            obj1.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                        }
                DateTime d1 = mainForm.getSinceTime();
                DateTime d2 = mainForm.getToTime();
                // With nothing checked the click does nothing, and the cached request is left as
                // it was.
                if (obj1.Count == 0) return;
                // A repeat click with the same dates and same set of objects skips both the server
                // call and the report rebuild.
                if (PrevSinceDate != d1 || PrevToDate != d2 || !equalsObjectsList(obj1, prev_obj))
                {
                    WaitForm wait = new WaitForm();
                    wait.Show(this);
                    try
                    {
                        if (mainForm.IsConnected)
                        {
                            // The ping timer, refresh timer and background refresh thread of the
                            // main form are halted while the report request runs on the UI thread;
                            // the finally block turns the ping timer back on and starts a fresh
                            // background refresh thread.
                            mainForm.PingTimer.Enabled = false;
                            mainForm.RefreshInfoTimer.Enabled = false;
                            try
                            {
                                if (mainForm.r_Timer != null) mainForm.r_Timer.Stop();
                                if (mainForm.r_thread != null)
                                {
                                    mainForm.r_thread.Abort();
                                    mainForm.r_thread.Join(3000);
                                    mainForm.r_thread = null;
                                }
                            }
                            catch { }
                        }
                        // Dates go to the server in UTC; the returned times are turned back to
                        // local time when the rows are written.
                        string str = Client.getTaskWayReportMoz(MainForm.Login, obj1, d1.ToUniversalTime(), d2.ToUniversalTime(), out data1, dopDevCheckBox.Checked, (double)maxDistnumericUpDown.Value);
                        // A non-null string is the server's error text; returning here still runs
                        // the finally block, and since the cache fields are not updated, the next
                        // click asks again.
                        if (str != null)
                        {
                            MessageBox.Show("Ошибка формирования отчета:\n" + str);
                            return;
                        }
                        PrevSinceDate = d1;
                        PrevToDate = d2;
                        // The cache is updated only after a successful request, before the report
                        // is built.
                        prev_obj = obj1;
                        // Hiding the selection panel leaves the docked report viewer to fill the
                        // form.
                        tableLayoutPanel1.Visible = false;
                        generateReport(data1, obj1);
                    }
                    catch (Exception ex)
                    {
                        MainForm.OnError(ex, true);
                    }
                    finally
                    {
                        if (mainForm.IsConnected)
                        {
                            mainForm.PingTimer.Enabled = true;
                            System.Threading.ThreadStart ts1 = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);
                            mainForm.r_thread = new System.Threading.Thread(ts1);
                            mainForm.r_thread.IsBackground = true;
                            mainForm.r_thread.Start();
                        }
                        wait.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }
        /// <summary>
        /// Fills every report table from the server results for the given objects, then refreshes
        /// the viewer; all errors, including a missing logo or company file, go to
        /// MainForm.OnError.
        /// </summary>
        public void generateReport(List<fmTaskWayReportInfo> data, List<fmObject> obj)
        {
            try
            {
                // With no data the previously filled tables are left untouched.
                if (data.Count == 0)
                {
                    MessageBox.Show("Нет данных для отчета");
                    return;
                }
                // Child tables are cleared before Tasks and Objects because their foreign keys
                // point at rows in those parent tables.
                taskEventsTable.Clear();
                pointVivsitTable.Clear();
                taskDataTable.Clear();
                objectTotalDataTable.Clear();
                nTasksTable.Clear();
                nObjectsTable.Clear();
                groupsTable.Clear();
                totalInfo.Clear();
                groupInfo.Clear();
                // Objects with no results are skipped; an object Uid appearing twice in obj breaks
                // the unique key on Objects, and the outer catch reports it.
                for (int i = 0; i < obj.Count; i++)
                {

                    List<fmTaskWayReportInfo> objReps = getObjReps(obj[i], data);
                    if (objReps.Count == 0)
                        continue;
                    DataRow objRow = nObjectsTable.NewRow();
                    objRow[nObjectUidColumn] = obj[i].Uid;
                    objRow[nObjectNameColumn] = obj[i].Name;
                    // The period printed is the one cached from the last request, not the data's
                    // own times.
                    objRow[nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                    string logoname = MainForm.logoPath;
                    string coname = MainForm.companyPath;
                    // The company file and logo image are read again for every object row.
                    string[] coninfo = System.IO.File.ReadAllLines(coname, Encoding.Default);

                    string coninfo_first = "ООО \"Пример-Сервис\"";

                    // Only the file's first line is used as the company name; an empty file keeps
                    // the built-in default.
                    if (coninfo.Length > 0)
                        coninfo_first = coninfo[0];

                    objRow[nCompanyLogoColumn] = System.Drawing.Image.FromFile(logoname);
                    objRow[nCompanyNameColumn] = coninfo_first;

                    // The object row is added before its tasks so the Tasks foreign key finds its
                    // parent.
                    nObjectsTable.Rows.Add(objRow);

                    fmObjectTotalInfo totObj = new fmObjectTotalInfo();
                    totObj.objUid = obj[i].Uid;
                    for (int j = 0; j < objReps.Count; j++)
                    {
                        //заполнение заданий по объекту
                        DataRow nTaskRow = nTasksTable.NewRow();
                        nTaskRow[nRelObjectUidColumn] = obj[i].Uid;
                        // Task Uids must be unique in Tasks; the data, event and visit rows below
                        // all link back through this value.
                        nTaskRow[nTaskUidColumn] = objReps[j].taskUid;
                        nTaskRow[taskNameColumn] = objReps[j].taskName + String.Format(" ({0} - {1})", objReps[j].taskStart.ToLocalTime().ToString("dd.MM.yy HH:mm"), objReps[j].taskStop.ToLocalTime().ToString("dd.MM.yy HH:mm"));
                        nTasksTable.Rows.Add(nTaskRow);

                        //строка данных по заданию
                        DataRow dataRow = taskDataTable.NewRow();
                        dataRow[relatToTaskColumn] = objReps[j].taskUid;
                        // Distance is divided by 1000 for display and for the totals: 12345
                        // becomes 12.345.
                        dataRow[taskDistColumn] = objReps[j].dist / 1000;
                        dataRow[taskFuelColumn] = objReps[j].fuel;
                        dataRow[taskMotoHoursColumn] = timeSpanToStr(objReps[j].motoHours);
                        dataRow[taskNumAlarmsColumn] = objReps[j].numAlarms;
                        dataRow[taskNumSensorsColumn] = objReps[j].numSensorAction;
                        // Start and stop times dated in 2000 or earlier are left as DBNull, so the
                        // report shows an empty cell.
                        if (objReps[j].realStart.Year > 2000) dataRow[taskStartColumn] = objReps[j].realStart.ToLocalTime();
                        if (objReps[j].realStop.Year > 2000) dataRow[taskStopColumn] = objReps[j].realStop.ToLocalTime();
                        dataRow[taskTimeColumn] = timeSpanToStr(objReps[j].realStop - objReps[j].realStart);
                        dataRow[taskCountBaseVisitColumn] = objReps[j].countVisitBase;
                        dataRow[taskCountPoligonVisitColumn] = objReps[j].countVisitPoligon;
                        dataRow[taskParkTimeColumn] = timeSpanToStr(objReps[j].parkTime);
                        dataRow[taskPlanDistColumn] = fmUtils.doubleToStr(objReps[j].planDist);
                        dataRow[taskRunTimeColumn] = timeSpanToStr(objReps[j].runTime);
                        taskDataTable.Rows.Add(dataRow);

                        //строка данных по событиям
                        for (int k = 0; k < objReps[j].alarms.Count; k++)
                        {
                            // Only way-task alarms become event rows and feed the group tally;
                            // numAlarms from the server is summed separately below.
                            if (objReps[j].alarms[k].Flag == fmAlarmTypeEnum.AT_WayTaskAlarm)
                            {
                                DataRow eventRow = taskEventsTable.NewRow();
                                eventRow[relatEvToTaskUidColumn] = objReps[j].taskUid;
                                eventRow[taskStartEventColumn] = objReps[j].alarms[k].ATime.ToLocalTime();
                                eventRow[taskStopEventColumn] = objReps[j].alarms[k].ZTime.ToLocalTime();
                                eventRow[taskTextEventColumn] = objReps[j].alarms[k].AlarmText;
                                taskEventsTable.Rows.Add(eventRow);
                                totObj.alarms.Add(objReps[j].alarms[k]);
                            }
                        }


                        //строка данных по посещенным точкам
                            for (int k = 0; k < objReps[j].visitedPoints.Count; k++)
                            {
                                DataRow visitPointRow = pointVivsitTable.NewRow();
                                visitPointRow[relVisitToTaskUidColumn] = objReps[j].taskUid;
                                // Planned entry and exit times are written only for years after
                                // 2009, actual ones only after 2000; older values stay DBNull.
                                if (objReps[j].visitedPoints[k].inputTime.Year > 2009) visitPointRow[inputTimeColumn] = objReps[j].visitedPoints[k].inputTime.ToLocalTime();
                                if (objReps[j].visitedPoints[k].outputTime.Year > 2009) visitPointRow[outputTimeColumn] = objReps[j].visitedPoints[k].outputTime.ToLocalTime();
                                if (objReps[j].visitedPoints[k].realInputTime.Year > 2000) visitPointRow[realInputTimeColumn] = objReps[j].visitedPoints[k].realInputTime.ToLocalTime();
                                if (objReps[j].visitedPoints[k].realOutputTime.Year > 2000) visitPointRow[realOutputTimeColumn] = objReps[j].visitedPoints[k].realOutputTime.ToLocalTime();
                                // Duration is computed from the raw actual times even when those
                                // times were left blank above.
                                visitPointRow[visitPointTimeColumn] = timeSpanToStr(objReps[j].visitedPoints[k].realOutputTime - objReps[j].visitedPoints[k].realInputTime);
                                visitPointRow[visitPointSensorColumn] = objReps[j].visitedPoints[k].numSensors;
                                visitPointRow[pointNameColumn] = objReps[j].visitedPoints[k].name;
                                visitPointRow[pointCoordsOkColumn] = objReps[j].visitedPoints[k].okCoord;
                                pointVivsitTable.Rows.Add(visitPointRow);
                            }
                        // Totals use the same per-task values as the task rows, so an object's
                        // total distance equals the sum of its task distances.
                        totObj.alarmCount += objReps[j].numAlarms;
                        totObj.dist += objReps[j].dist / 1000;
                        totObj.fuel += objReps[j].fuel;
                        totObj.sensorCount += objReps[j].numSensorAction;
                        totObj.taskCount++;
                        totObj.totalMotoHour += objReps[j].motoHours;
                        // Task time adds each realStop minus realStart, whatever the year checks
                        // above decided.
                        totObj.totalTime += objReps[j].realStop - objReps[j].realStart;
                    }
                    //строка суммарных данных по объекту
                    DataRow totalRow = objectTotalDataTable.NewRow();
                    totalRow[relTotalDataToObjColumn] = obj[i].Uid;
                    totalRow[totalDistTaskColumn] = totObj.dist;
                    totalRow[totalFuelTaskColumn] = totObj.fuel;
                    totalRow[totalMotoHourTaskColumn] = timeSpanToStr(totObj.totalMotoHour);
                    totalRow[totalNumAlarmsTaskColumn] = totObj.alarmCount;
                    totalRow[totalNumSensorsTaskColumn] = totObj.sensorCount;
                    totalRow[totalNumTasksColumn] = totObj.taskCount;
                    totalRow[totalTimeTasksColumn] = timeSpanToStr(totObj.totalTime);
                    objectTotalDataTable.Rows.Add(totalRow);
                    totalInfo.Add(totObj);
                }
            int neposeshTotal = 0;
            int neviezdTotal = 0;
            int otklTotal = 0;
            int posledovTotal = 0;
            int prostTotal = 0;
            int raspisTotal = 0;
            // Each group counts every reported object that getObject finds in it, so an object
            // listed in two groups adds its alarms to both and to the totals twice.
            for (int i = 0; i < Groups.Groups.Count; i++)
            {
                fmGroupsTotalInfo gr = new fmGroupsTotalInfo();
                gr.name = Groups.Groups[i].Name;

                int objCount = 0;

                for (int j = 0; j < totalInfo.Count; j++)
                {
                    if (Groups.Groups[i].getObject(totalInfo[j].objUid) != null)
                    {
                        objCount++;
                        for (int k = 0; k < totalInfo[j].alarms.Count; k++)
                        {
                            // Each alarm is tested against all six phrases independently, so one
                            // text containing two phrases raises two counters.
                            if (totalInfo[j].alarms[k].AlarmText.Contains("Простой!")) gr.prost++;
                            if (totalInfo[j].alarms[k].AlarmText.Contains("Невыход на задание")) gr.neviezd++;
                            if (totalInfo[j].alarms[k].AlarmText.Contains("Опоздание ")) gr.raspis++;
                            if (totalInfo[j].alarms[k].AlarmText.Contains("Не посещена точка")) gr.neposesh++;
                            if (totalInfo[j].alarms[k].AlarmText.Contains("Нарушение последовательности посещения.")) gr.posledov++;
                            if (totalInfo[j].alarms[k].AlarmText.Contains("Отклонение от рассчитанного маршрута")) gr.otkl_track++;
                        }
                    }
                }
                // Groups with none of the reported objects are left out of the table and the
                // totals.
                if (objCount > 0)
                {
                    groupInfo.Add(gr);
                    neposeshTotal += gr.neposesh;
                    neviezdTotal += gr.neviezd;
                    otklTotal += gr.otkl_track;
                    posledovTotal += gr.posledov;
                    prostTotal += gr.prost;
                    raspisTotal += gr.raspis;
                }
            }
            for (int i=0;i< groupInfo.Count;i++)
            {
                DataRow gRow = groupsTable.NewRow();
                gRow[groupNameColumn] = groupInfo[i].name;
                gRow[groupNeposeshColumn] = groupInfo[i].neposesh;
                    // Each share is a percentage of the column total: 3 of 12 gives 25.0; a total
                    // of 0 writes 0 instead of dividing by zero.
                    if (neposeshTotal > 0)
                        gRow[groupNeposeshProcColumn] = (double)groupInfo[i].neposesh / (double)(neposeshTotal) * 100;
                    else
                        gRow[groupNeposeshProcColumn] = 0;
                gRow[groupNeviezdColumn] = groupInfo[i].neviezd;
                if (neviezdTotal > 0)
                    gRow[groupNeviezdProcColumn] = (double)groupInfo[i].neviezd / (double)(neviezdTotal) * 100;
                else
                    gRow[groupNeviezdProcColumn] = 0;
                gRow[groupOtklColumn] = groupInfo[i].otkl_track;
                if (otklTotal > 0)
                    gRow[groupOtklProcColumn] = (double)groupInfo[i].otkl_track / (double)(otklTotal) * 100;
                else
                    gRow[groupOtklProcColumn] = 0;
                gRow[groupPosledColumn] = groupInfo[i].posledov;
                if (posledovTotal > 0)
                    gRow[groupPosledProcColumn] = (double)groupInfo[i].posledov / (double)(posledovTotal) * 100;
                else
                    gRow[groupPosledProcColumn] = 0;
                gRow[groupProstColumn] = groupInfo[i].prost;
                if (prostTotal > 0)
                    gRow[groupProstProcColumn] = (double)groupInfo[i].prost / (double)(prostTotal) * 100;
                else
                    gRow[groupProstProcColumn] = 0;
                gRow[groupRaspisColumn] = groupInfo[i].raspis;
                if (raspisTotal > 0)
                    gRow[groupRaspisProcColumn] = (double)groupInfo[i].raspis / (double)(raspisTotal) * 100;
                else
                    gRow[groupRaspisProcColumn] = 0;
                groupsTable.Rows.Add(gRow);

            }
            // The total row always shows 100 in every percentage column, even for a kind with no
            // alarms.
            if (groupInfo.Count > 0)
            {
                DataRow gRow = groupsTable.NewRow();
                gRow[groupNameColumn] = "Итого";
                gRow[groupNeposeshColumn] = neposeshTotal;
                gRow[groupNeposeshProcColumn] = 100;
                gRow[groupNeviezdColumn] = neviezdTotal;
                gRow[groupNeviezdProcColumn] = 100;
                gRow[groupOtklColumn] = otklTotal;
                gRow[groupOtklProcColumn] = 100;
                gRow[groupPosledColumn] = posledovTotal;
                gRow[groupPosledProcColumn] = 100;
                gRow[groupProstColumn] = prostTotal;
                gRow[groupProstProcColumn] = 100;
                gRow[groupRaspisColumn] = raspisTotal;
                gRow[groupRaspisProcColumn] = 100;
                groupsTable.Rows.Add(gRow);
            }
            // For one specific caption setting the report takes a different title, as the form
            // caption does in OnLoad.
            if (MainForm.formCaption == "IXSATRO")
            {
                inlineFuelReport.ReportName = "Отчет по заявкам";
            }
            // The viewer rebuilds the report from the freshly filled DataSet it is bound to
            // through the report manager.
            reportViewer1.RefreshReport();

            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            

        }
        /// <summary>
        /// Keeps the server entries for one object in their original order; an empty list means the
        /// object is skipped.
        /// </summary>
        private List<fmTaskWayReportInfo> getObjReps(fmObject obj, List<fmTaskWayReportInfo> allData)
        {
            List<fmTaskWayReportInfo> result = new List<fmTaskWayReportInfo>();
            for (int i = 0; i < allData.Count; i++)
                if (allData[i].objUid == obj.Uid) result.Add(allData[i]);
            return result;
        }
        /// <summary>
        /// Formats a span to whole minutes with days marked by "д ": 1 day 2 h 3 min 4.7 s is cut
        /// to 93784 s, printed "1.02:03:04", turned into "1д 02:03:04" and trimmed to "1д 02:03".
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string str = ts.ToString();
            try
            {
                // Cutting to whole seconds drops the fractional part, so the only "." left in the
                // text is the day separator.
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);

                String res = ts.ToString().Replace(".", "д ");
                // Drops the last three characters, the ":ss" seconds; if anything fails, the plain
                // TimeSpan text is returned.
                res = res.Remove(res.Length - 3);
                str = res;
            }
            catch (Exception ex) { MainForm.OnError(ex, false); }
            return str;
        }

        /// <summary>
        /// The tree is filled here rather than in the constructor, after the caption and icon are
        /// set.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;
            if (MainForm.formCaption == "IXSATRO")
            {
                this.Text = "Отчет по заявкам";
            }

            // Registers the custom TextBox adapters on the four export filter types each time the
            // form loads.
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
            dopDevCheckBox.Checked = true;
            FillObjectsTree();
        }

        /// <summary>
        /// Checking or unchecking a group node sets all its objects to match; checking a single
        /// object leaves its group node as it is.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    // Setting a child's state raises AfterCheck again, but the child is at level
                    // 1, so the handler stops there.
                    node.Checked = e.Node.Checked;
                }
            }
        }

    }
}
