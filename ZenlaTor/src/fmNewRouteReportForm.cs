/*
 * Lets the user tick monitored objects in a tree of groups and builds a route report for them in
 * an embedded report viewer. OnLoad registers export adapters, sets the tree sorter and fills the
 * tree from Groups. On load it pre-ticks the object selected on the main form. The Create button
 * collects the ticked objects and asks the server for trip data over the main form's period,
 * pausing the main form's ping and refresh work during the call, then stores that period and
 * selection. generateReport then fills DataSet tables for objects, days, trips and alarms, linked
 * by relations, plus a company header table that the report layout reads, and refreshes the
 * viewer.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Rtf;

using System.Threading;

using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Form that holds the object tree, the Create button and the report viewer. The report tables
    /// are private fields filled by generateReport.
    /// </summary>
    public class fmNewRouteReportForm : Form
    {
        /// <summary>
        /// Group list the tree is built from; each group keeps its objects in fmObjects.
        /// </summary>
        fmObjectGroupsGroup Groups;
        /// <summary>
        /// Server connection used for the route report request.
        /// </summary>
        fmServer Client;
        /// <summary>
        /// Period of the last successful report request, starting at the default DateTime value;
        /// generateReport prints these two fields as the report period.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        /// <summary>
        /// Objects of the last successful request, compared with the new selection by
        /// equalsObjectsList; empty until the first report, so the first click with ticked objects
        /// always queries the server.
        /// </summary>
        List<fmObject> prev_obj = new List<fmObject>();
        /// <summary>
        /// Main form that supplies the selected object, the report period, the connection state,
        /// and the timers and refresh thread paused during a request.
        /// </summary>
        MainForm mainForm;

        /// <summary>
        /// The client is passed by reference but only read; the field keeps the same object and
        /// nothing is assigned back through the parameter.
        /// </summary>
        public fmNewRouteReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            // Controls and DataSet tables are created here; the tree itself is filled later, in
            // OnLoad.
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }

        /// <summary>
        /// Rebuilds the tree with one node per non-empty group and one child per object. The object
        /// selected in the main tree is pre-ticked and its group is expanded.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
               // Clearing first means a repeated call rebuilds the tree instead of adding
               // duplicate nodes.
               ObjectsTreeView.Nodes.Clear();
                int count = 0;
                
                TreeNode tn;
                fmObject selectedObj = null;
                // Errors while reading the main form's selection are ignored, and the tree is then
                // built with nothing pre-ticked.
                try{
                // Only a selected node with a Tag counts; a Tag that is not an fmObject makes the
                // cast throw, and that is swallowed below.
                if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                    selectedObj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }catch{}
                foreach (fmObjectGroup objGroup in Groups.Groups)
                {
                    // Empty groups get no node, so count follows the index of the last added group
                    // node, not the position in Groups.
                    if (objGroup.fmObjects.Count == 0) continue;

                    tn = new TreeNode(objGroup.Name);
                    // The tooltip shows the group name and object count, because ShowNodeToolTips
                    // is turned on for this tree.
                    tn.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}", objGroup.Name, objGroup.fmObjects.Count);
                    // Tags hold the model objects; CreateButton_Click casts the object-level tags
                    // back to fmObject.
                    tn.Tag = objGroup;
                    tn.ImageIndex = -1;
                    ObjectsTreeView.Nodes.Add(tn);
                    TreeNode groupNode = tn;
                    foreach (fmObject obj in objGroup.fmObjects)
                    {
                        // Null entries are skipped, so a group node can have fewer children than
                        // the count in its tooltip.
                        if (obj == null) continue;
                        tn = new TreeNode(obj.Name);
                        tn.ToolTipText = "Объект " + obj.Name + "\nId: " + obj.Uid + "\nТелефон: " + obj.Phone + "\nIMEI: " + obj.IMEI + "\nОписание: " + obj.Description + "\nЧисло датчиков: " + obj.Sensors.Count;
                        tn.Tag = obj;
                        if (selectedObj != null)
                        {
                            // Matching is by Uid, not by reference, so a different instance of the
                            // same object is still ticked.
                            if (obj.Uid == selectedObj.Uid)
                                tn.Checked = true;
                        }
                        groupNode.Nodes.Add(tn);
                    }
                    if (selectedObj != null)
                    {
                        // The group to expand is found by comparing the group Uid with the
                        // selected object's GroupId.
                        if (objGroup.Uid == selectedObj.GroupId)
                            groupNode.Expand();
                    }
                    count++;
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex,false);
            }
            // Sorting runs after filling, using the sorter set in OnLoad, and runs even if filling
            // failed.
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Attached to Load in InitializeComponent but empty; the startup work is done in OnLoad.
        /// </summary>
        void fmNewRouteReportForm_Load(object sender, EventArgs e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises the Load event, so the empty handler runs before the steps below.
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;
            // Text boxes are exported through the custom adapters for PDF, Excel, HTML and RTF.
            // These registrations are made before any report is built.
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
            // The sorter must be set before FillObjectsTree, which calls Sort.
            ObjectsTreeView.TreeViewNodeSorter = new MainForm.MyNodeSorter();
            FillObjectsTree();
        }

        /// <summary>
        /// Compares two lists as multisets of Uid, ignoring order. Lists of different lengths are
        /// never equal.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            // Uids are copied into new lists so sorting does not reorder the callers' lists. For
            // example, Uids 3,1 and 1,3 both sort to 1,3 and compare equal, while 1,1,2 and 1,2,2
            // differ at the second place and compare unequal.
            List<long> l1 = new List<long>();
            List<long> l2 = new List<long>();
            if (objects.Count != otherObjects.Count) return false;
            for (int i = 0; i < objects.Count; i++)
            {
                l1.Add(objects[i].Uid);
                l2.Add(otherObjects[i].Uid);
            }
            l1.Sort();
            l2.Sort();
            bool ret = true;
            for (int i = 0; i < l1.Count; i++)
                if (l1[i] != l2[i])
                {
                    ret = false;
                    break;
                }
            return ret;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<fmObject> objList = new List<fmObject>();
            // Only second-level nodes, the objects under group nodes, are collected. Group nodes
            // themselves are ignored.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        // A ticked group with no ticked children adds nothing, and objList follows
                        // the sorted tree order.
                        objList.Add(((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag));
                    }
            // No ticked objects means no report and no server call.
            if (objList.Count == 0) return;

            // The period is read from the main form at click time, so changing it there and
            // clicking again forces a new request.
            DateTime sinceDate = mainForm.getSinceTime();
            DateTime toDate = mainForm.getToTime();

            // Stays this empty list when the request matches the previous one, because the server
            // call below is then skipped.
            List<fmRouteReportInfo> reportInfo = new List<fmRouteReportInfo>();


            // The server is queried only when the period or the set of ticked objects differs from
            // the last report.
            if (PrevSinceDate != sinceDate || PrevToDate != toDate || !equalsObjectsList(prev_obj, objList))
            {
                TimeSpan diffTime = sinceDate - sinceDate.ToUniversalTime();
                // The wait form is shown modeless with this form as owner and is closed in the
                // finally block whatever the request does.
                WaitForm wForm = new WaitForm();
                wForm.Show(this);
                string exception = null;
                try
                {
                    if (mainForm.IsConnected)
                    {
                        // The ping and refresh timers and the refresh thread are stopped so they
                        // do not use the connection during the report request.
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null)
                                mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                // Abort raises ThreadAbortException in the refresh thread; Join
                                // then waits at most 3000 ms for it to end, and errors from either
                                // call are swallowed.
                                mainForm.r_thread.Abort();
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch
                        {
                        }

                    }
                    // Times are sent to the server in UTC and converted back to local time in
                    // generateReport.
                    reportInfo = Client.getRouteReport(MainForm.Login, objList, sinceDate.ToUniversalTime(), toDate.ToUniversalTime());
                }
                catch (Exception ex)
                {
                    // Only the message is kept, and it is shown after the finally block has
                    // restarted the main form's work.
                    exception = ex.Message;
                }
                finally
                {
                    // In finally, ping and a new refresh thread are restarted even if the request
                    // throws. RefreshInfoTimer is not re-enabled here.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        // The new refresh thread runs StartRefreshInfo as a background thread, so
                        // it does not keep the process alive when the main window closes.
                        ThreadStart s1 = mainForm.StartRefreshInfo;
                        mainForm.r_thread = new Thread(s1);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();

                    }
                    wForm.Close();
                }
                if (exception != null)
                {
                    // Returning here leaves the stored period and selection unchanged, so the next
                    // click with the same input repeats the request.
                    MessageBox.Show("Ошибка при генерации отчета.\n" + exception);
                    return;
                }
            }
                // The period and selection are stored so the next click can detect an unchanged
                // request.
                PrevSinceDate = sinceDate;
                PrevToDate = toDate;
                prev_obj = objList;
                // The selection panel is hidden once a report is generated.
                tableLayoutPanel1.Visible = false;
                generateReport(reportInfo, objList);
        }

        /// <summary>
        /// Fills the report tables from trip data and the chosen objects, then refreshes the
        /// viewer. Rows are appended and nothing here clears the tables, so each call adds another
        /// company row. An exception outside the per-trip blocks stops the filling and is passed to
        /// MainForm.OnError.
        /// </summary>
        public void generateReport(List<fmRouteReportInfo> data, List<fmObject> obj)
        {
            try
            {
                DataRow newRow = this.companyTable.NewRow();
                string logo_path = MainForm.logoPath;
                string company_path = MainForm.companyPath;
                // The company name is the first line of the company file. The built-in name is
                // used when the file is empty. A missing company file or logo file throws and
                // aborts the report.
                string[] tmp = System.IO.File.ReadAllLines(company_path, System.Text.Encoding.Default);
                string com_name = "ООО \"Пример-Сервис\"";
                if (tmp.Length > 0) com_name = tmp[0];
                newRow[companyNameColumn] = com_name;
                // Image.FromFile keeps the logo file open for as long as the image exists.
                newRow[companyLogoColumn] = System.Drawing.Image.FromFile(logo_path);
                // The period comes from the stored previous dates, which CreateButton_Click sets
                // before calling this method.
                newRow[periodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                this.companyTable.Rows.Add(newRow);
                Hashtable tt = new Hashtable();
                // Objects are handled in the order of obj, which CreateButton_Click builds in tree
                // order; this sets the row order of objectsTable.
                for (int i = 0; i < obj.Count; i++)
                {
                    DataRow objNewRow = this.objectsTable.NewRow();


                    string objNameColumnValue = obj[i].Name;
                    // The displayed name is built as the object name, then the plate number after
                    // ". Гос. номер: " when set, then the carrier from the first trip.
                    if (!string.IsNullOrEmpty(obj[i].StateNumber))
                        objNameColumnValue += ". Гос. номер: " + obj[i].StateNumber;
                    objNewRow[objUidColumn] = obj[i].Uid;
                    List<fmRouteReportInfo> objData = new List<fmRouteReportInfo>();
                    bool carrierAdded = false;
                    // Each object scans every trip and matches on objId, so the work grows with
                    // objects times trips.
                    for (int k = 0; k < data.Count; k++)
                        if (data[k].objId == obj[i].Uid)
                        {
                            // Trip times are converted to local time in place on the shared items,
                            // so every later date and key uses local days.
                            data[k].begTime = data[k].begTime.ToLocalTime();
                            data[k].endTime = data[k].endTime.ToLocalTime();
                            objData.Add(data[k]);
                            // The carrier name is taken from the first matching trip only.
                            if (!carrierAdded)
                            {
                                if (!string.IsNullOrEmpty(data[k].carrier_name))
                                    objNameColumnValue += ". Перевозчик: " + data[k].carrier_name;
                                carrierAdded = true;
                            }
                        }
                    // Objects without trips get no row. The objects row must be added before its
                    // dates rows, because datesTable has a foreign key to objectsTable.
                    if (objData.Count == 0) continue;

                    // objUidColumn is unique, so the same object appearing twice in obj throws
                    // here and ends the whole report through the outer catch.
                    objNewRow[objNameColumn] = objNameColumnValue; objectsTable.Rows.Add(objNewRow);

                    List<fmRouteReportInfo> tmpInfo = new List<fmRouteReportInfo>();
                    // Trips are grouped by runs of equal endTime dates in list order. The loop
                    // assumes objData is ordered by endTime; a date that reappears later produces
                    // a second row with the same key.
                    DateTime prevDate = objData[0].endTime.Date;
                    // Example with trip end dates D1, D1, D2: k=0 and k=1 join the group; at k=2
                    // the date differs, the D1 row is written with two trips, lastOnNewDay is
                    // true, so k steps back and the next pass adds the D2 trip and writes it at
                    // the end as a one-trip day.
                    for (int k = 0; k < objData.Count; k++)
                    {
                        // A trip on a new date is not added here. It seeds the next group after
                        // the flush below.
                        if(objData[k].endTime.Date == prevDate)
                            tmpInfo.Add(objData[k]);
                        // With end dates D1, D2, D2 the change at k=1 writes D1 with one trip and
                        // seeds the group with trip 1; k=2 joins it, and the final pass writes D2
                        // with two trips.
                        if (  (objData[k].endTime.Date != prevDate) || k == (objData.Count - 1) )
                        {
                            if (tmpInfo.Count > 0)
                            {
                                // True when the last trip starts a new day. The previous day is
                                // flushed first, then k-- revisits that trip so it is grouped and
                                // flushed as a day of its own.
                                bool lastOnNewDay = objData[k].endTime.Date != prevDate && k == (objData.Count - 1);
                                // Key example: object Uid 42 on day of year 5 gives 42*1000+5 =
                                // 42005. DayOfYear lies between 1 and 366, so keys of different
                                // objects in the same year never overlap.
                                DataRow newDatesRow = datesTable.NewRow();
                                // Первичный ключ
                                newDatesRow[dateUidColumn] = (long)obj[i].Uid * 1000L + prevDate.DayOfYear;
                                // Связь (внешний ключ)
                                newDatesRow[objUid2DatesRelatColumn] = obj[i].Uid;

                                // The planned trip count is taken from the first trip of the day
                                // only.
                                newDatesRow[reisNumNormColumn] = tmpInfo[0].normRate;

                                int factRate = 0;
                                double dist = 0;
                                double fuel = 0;
                                int numAlarms = 0;
                                for (int kk = 0; kk < tmpInfo.Count; kk++)
                                {
                                    // The actual trip count is the number of trips whose endTime
                                    // falls on that day.
                                    factRate++;
                                    // Distance and fuel are summed raw; distance is scaled only
                                    // when it is formatted below.
                                    dist += tmpInfo[kk].dist;
                                    fuel += tmpInfo[kk].fuel;
                                    numAlarms += tmpInfo[kk].alarms.Count;
                                }
                                newDatesRow[reisNumFactColumn] = factRate;
                                // Distance is divided by 1000 and shown with two places. For
                                // example, 12345 becomes 12.35.
                                newDatesRow[allDistColumn] = fmUtils.doubleToStr((dist / 1000.0), 2);
                                newDatesRow[allFuelColumn] = fmUtils.doubleToStr(fuel, 2);
                                newDatesRow[alarmNumColumn] = numAlarms;

                                // The row is labelled with prevDate, the day being closed, not
                                // with the date of trip k.
                                newDatesRow[dateColumn] = prevDate.ToString("dd.MM.yyyy");
                                datesTable.Rows.Add(newDatesRow);
                                tmpInfo.Clear();
                                tmpInfo.Add(objData[k]);
                                prevDate = objData[k].endTime.Date;
                                if (lastOnNewDay)
                                {
                                    tmpInfo.Clear();
                                    k--;
                                }
                            }
                        }
                      
                    }
                    // Trip rows are written only after all day rows of this object exist, because
                    // Relation2's foreign key needs each trip's day key already in datesTable.
                    for (int k = 0; k < objData.Count; k++)
                    {
                        // A failure on one trip skips that trip's remaining alarms and moves on to
                        // the next trip.
                        try
                        {
                            DataRow dayInfoRow = dayInfoTable.NewRow();

                            // The key is built the same way as dateUidColumn, so each trip links
                            // to its day row through Relation2.
                            dayInfoRow[data2DayInfoRelatColumn] = (long)obj[i].Uid * 1000L + objData[k].endTime.Date.DayOfYear;
                            dayInfoRow[routeNameColumn] = objData[k].routeName;
                            // Trip times were already turned into local time above, so they are
                            // formatted as they are.
                            dayInfoRow[startRouteTimeColumn] = objData[k].begTime.ToString("dd.MM.yyyy HH:mm:ss");
                            dayInfoRow[stopRouteTimeColumn] = objData[k].endTime.ToString("dd.MM.yyyy HH:mm:ss");
                            dayInfoRow[directionColumn] = objData[k].direction;
                            // Each trip's distance gets the same division by 1000 and two decimal
                            // places as the day totals.
                            dayInfoRow[distColumn] = fmUtils.doubleToStr((objData[k].dist / 1000.0), 2);
                            dayInfoRow[fuelColumn] = fmUtils.doubleToStr(objData[k].fuel, 2);

                            dayInfoTable.Rows.Add(dayInfoRow);

                            for (int j = 0; j < objData[k].alarms.Count; j++)
                            {
                                // Alarm rows take the day key of their trip's end date, so through
                                // Relation3 an alarm is listed under the day on which its trip
                                // ended.
                                DataRow alarmRow = alarmsTable.NewRow();
                                // Ссылка на дату
                                alarmRow[data2AlarmsRelatColumn] = (long)obj[i].Uid * 1000L + objData[k].endTime.Date.DayOfYear;

                                // Данные
                                alarmRow[alarmRouteNameColumn] = objData[k].routeName;
                                // Alarm times are converted only for display; the converted values
                                // are not stored back into the alarm objects.
                                alarmRow[alarmStartTimeColumn] = objData[k].alarms[j].ATime.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");
                                alarmRow[alarmStopTimeColumn] = objData[k].alarms[j].ZTime.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");
                                alarmRow[alarmTextColumn] = objData[k].alarms[j].AlarmText;
                                // The planned time is appended only for time violations that have
                                // a planned time set.
                                if (objData[k].alarms[j].Flag == fmAlarmTypeEnum.AT_RouteTimeAlarm)
                                    if (objData[k].alarms[j].planATime != DateTime.MinValue)
                                        alarmRow[alarmTextColumn] = objData[k].alarms[j].AlarmText + "(План: " + objData[k].alarms[j].planATime.ToLocalTime().ToString("HH:mm") + ")";
                                // Direction comes from the trip, not from the alarm.
                                alarmRow[alarmDirectionColumn] = objData[k].direction;
                                alarmsTable.Rows.Add(alarmRow);
                            }
                        }
                        catch
                        {
                        }
                    }

                }

                // Called once after all objects are processed, so the viewer redraws from the
                // complete tables.
                reportViewer1.RefreshReport();
            }
            catch (Exception ex) { MainForm.OnError(ex,true); }
        }

        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Ticking a group ticks or unticks all its objects. The child changes raise this event
            // again at level 1, which does nothing, so there is no recursion.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode tn in e.Node.Nodes)
                {
                    tn.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // Components created with this container, such as the report manager, report slot and
            // export filters, are disposed along with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewRouteReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.CreateButton = new System.Windows.Forms.Button();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.objectsTable = new System.Data.DataTable();
            this.objUidColumn = new System.Data.DataColumn();
            this.objNameColumn = new System.Data.DataColumn();
            this.datesTable = new System.Data.DataTable();
            this.objUid2DatesRelatColumn = new System.Data.DataColumn();
            this.dateUidColumn = new System.Data.DataColumn();
            this.reisNumNormColumn = new System.Data.DataColumn();
            this.reisNumFactColumn = new System.Data.DataColumn();
            this.alarmNumColumn = new System.Data.DataColumn();
            this.allFuelColumn = new System.Data.DataColumn();
            this.allDistColumn = new System.Data.DataColumn();
            this.dateColumn = new System.Data.DataColumn();
            this.dayInfoTable = new System.Data.DataTable();
            this.data2DayInfoRelatColumn = new System.Data.DataColumn();
            this.routeNameColumn = new System.Data.DataColumn();
            this.directionColumn = new System.Data.DataColumn();
            this.startRouteTimeColumn = new System.Data.DataColumn();
            this.stopRouteTimeColumn = new System.Data.DataColumn();
            this.distColumn = new System.Data.DataColumn();
            this.fuelColumn = new System.Data.DataColumn();
            this.alarmsTable = new System.Data.DataTable();
            this.data2AlarmsRelatColumn = new System.Data.DataColumn();
            this.alarmRouteNameColumn = new System.Data.DataColumn();
            this.alarmDirectionColumn = new System.Data.DataColumn();
            this.alarmStartTimeColumn = new System.Data.DataColumn();
            this.alarmStopTimeColumn = new System.Data.DataColumn();
            this.alarmTextColumn = new System.Data.DataColumn();
            this.companyTable = new System.Data.DataTable();
            this.companyNameColumn = new System.Data.DataColumn();
            this.companyLogoColumn = new System.Data.DataColumn();
            this.periodColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objectsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.datesTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dayInfoTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.alarmsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.companyTable)).BeginInit();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(227, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(691, 613);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
            this.reportViewer1.TabIndex = 12;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Interactive;
            // 
            // inlineReportSlot1
            // 
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 227F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 613);
            this.tableLayoutPanel1.TabIndex = 11;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 40);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(221, 570);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 111F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(221, 31);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 3);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(75, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Objects"}, new object[] {
            this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "objectsTable", "datesTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "objUid2DatesRelatColumn"}, false),
            new System.Data.DataRelation("Relation2", "datesTable", "dayInfoTable", new string[] {
                        "dateUidColumn"}, new string[] {
                        "data2DayInfoRelatColumn"}, false),
            new System.Data.DataRelation("Relation3", "datesTable", "alarmsTable", new string[] {
                        "dateUidColumn"}, new string[] {
                        "data2AlarmsRelatColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.objectsTable,
            this.datesTable,
            this.dayInfoTable,
            this.alarmsTable,
            this.companyTable});
            // 
            // objectsTable
            // 
            this.objectsTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.objUidColumn,
            this.objNameColumn});
            this.objectsTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                            "objUidColumn"}, false)});
            this.objectsTable.TableName = "objectsTable";
            // 
            // objUidColumn
            // 
            this.objUidColumn.ColumnName = "objUidColumn";
            this.objUidColumn.DataType = typeof(long);
            // 
            // objNameColumn
            // 
            this.objNameColumn.ColumnName = "objNameColumn";
            // 
            // datesTable
            // 
            this.datesTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.objUid2DatesRelatColumn,
            this.dateUidColumn,
            this.reisNumNormColumn,
            this.reisNumFactColumn,
            this.alarmNumColumn,
            this.allFuelColumn,
            this.allDistColumn,
            this.dateColumn});
            this.datesTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "objectsTable", new string[] {
                            "objUidColumn"}, new string[] {
                            "objUid2DatesRelatColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None),
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                            "dateUidColumn"}, false)});
            this.datesTable.TableName = "datesTable";
            // 
            // objUid2DatesRelatColumn
            // 
            this.objUid2DatesRelatColumn.ColumnName = "objUid2DatesRelatColumn";
            this.objUid2DatesRelatColumn.DataType = typeof(long);
            // 
            // dateUidColumn
            // 
            this.dateUidColumn.ColumnName = "dateUidColumn";
            this.dateUidColumn.DataType = typeof(long);
            // 
            // reisNumNormColumn
            // 
            this.reisNumNormColumn.ColumnName = "reisNumNormColumn";
            // 
            // reisNumFactColumn
            // 
            this.reisNumFactColumn.ColumnName = "reisNumFactColumn";
            // 
            // alarmNumColumn
            // 
            this.alarmNumColumn.ColumnName = "alarmNumColumn";
            // 
            // allFuelColumn
            // 
            this.allFuelColumn.ColumnName = "allFuelColumn";
            // 
            // allDistColumn
            // 
            this.allDistColumn.ColumnName = "allDistColumn";
            // 
            // dateColumn
            // 
            this.dateColumn.ColumnName = "dateColumn";
            // 
            // dayInfoTable
            // 
            this.dayInfoTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.data2DayInfoRelatColumn,
            this.routeNameColumn,
            this.directionColumn,
            this.startRouteTimeColumn,
            this.stopRouteTimeColumn,
            this.distColumn,
            this.fuelColumn});
            this.dayInfoTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation2", "datesTable", new string[] {
                            "dateUidColumn"}, new string[] {
                            "data2DayInfoRelatColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.dayInfoTable.TableName = "dayInfoTable";
            // 
            // data2DayInfoRelatColumn
            // 
            this.data2DayInfoRelatColumn.ColumnName = "data2DayInfoRelatColumn";
            this.data2DayInfoRelatColumn.DataType = typeof(long);
            // 
            // routeNameColumn
            // 
            this.routeNameColumn.ColumnName = "routeNameColumn";
            // 
            // directionColumn
            // 
            this.directionColumn.ColumnName = "directionColumn";
            // 
            // startRouteTimeColumn
            // 
            this.startRouteTimeColumn.ColumnName = "startRouteTimeColumn";
            // 
            // stopRouteTimeColumn
            // 
            this.stopRouteTimeColumn.ColumnName = "stopRouteTimeColumn";
            // 
            // distColumn
            // 
            this.distColumn.ColumnName = "distColumn";
            // 
            // fuelColumn
            // 
            this.fuelColumn.ColumnName = "fuelColumn";
            // 
            // alarmsTable
            // 
            this.alarmsTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.data2AlarmsRelatColumn,
            this.alarmRouteNameColumn,
            this.alarmDirectionColumn,
            this.alarmStartTimeColumn,
            this.alarmStopTimeColumn,
            this.alarmTextColumn});
            this.alarmsTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation3", "datesTable", new string[] {
                            "dateUidColumn"}, new string[] {
                            "data2AlarmsRelatColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.alarmsTable.TableName = "alarmsTable";
            // 
            // data2AlarmsRelatColumn
            // 
            this.data2AlarmsRelatColumn.ColumnName = "data2AlarmsRelatColumn";
            this.data2AlarmsRelatColumn.DataType = typeof(long);
            // 
            // alarmRouteNameColumn
            // 
            this.alarmRouteNameColumn.ColumnName = "alarmRouteNameColumn";
            // 
            // alarmDirectionColumn
            // 
            this.alarmDirectionColumn.ColumnName = "alarmDirectionColumn";
            // 
            // alarmStartTimeColumn
            // 
            this.alarmStartTimeColumn.ColumnName = "alarmStartTimeColumn";
            // 
            // alarmStopTimeColumn
            // 
            this.alarmStopTimeColumn.ColumnName = "alarmStopTimeColumn";
            // 
            // alarmTextColumn
            // 
            this.alarmTextColumn.ColumnName = "alarmTextColumn";
            // 
            // companyTable
            // 
            this.companyTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.companyNameColumn,
            this.companyLogoColumn,
            this.periodColumn});
            this.companyTable.TableName = "companyTable";
            // 
            // companyNameColumn
            // 
            this.companyNameColumn.ColumnName = "companyNameColumn";
            // 
            // companyLogoColumn
            // 
            this.companyLogoColumn.ColumnName = "companyLogoColumn";
            this.companyLogoColumn.DataType = typeof(object);
            // 
            // periodColumn
            // 
            this.periodColumn.ColumnName = "periodColumn";
            // 
            // pdfExportFilter1
            // 
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extraParameters1;
            // 
            // emfExportFilter1
            // 
            this.emfExportFilter1.ExtraParameters = extraParameters2;
            // 
            // csvExportFilter1
            // 
            this.csvExportFilter1.ExtraParameters = extraParameters3;
            // 
            // excelExportFilter1
            // 
            this.excelExportFilter1.ExtraParameters = extraParameters4;
            // 
            // excelXmlExportFilter1
            // 
            this.excelXmlExportFilter1.ExtraParameters = extraParameters5;
            // 
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = extraParameters6;
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Positioned;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Png;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // fmNewRouteReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(918, 613);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmNewRouteReportForm";
            this.Text = "Отчет по маршрутам";
            this.Load += new System.EventHandler(this.fmNewRouteReportForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objectsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.datesTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dayInfoTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.alarmsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.companyTable)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Container that the designer gives to the components created with it; disposed in
        /// Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Viewer that shows inlineReportSlot1, with its open, save, refresh and designer buttons
        /// hidden.
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        /// <summary>
        /// Gives the report access to dataSet1 under the name Objects.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Holds the report layout, loaded from the form's resources.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        /// <summary>
        /// Export filters for the viewer; the text box adapters registered in OnLoad apply to the
        /// PDF, Excel, HTML and RTF formats.
        /// </summary>
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        /// <summary>
        /// Relation1 links objects to days, and Relation2 and Relation3 link days to trips and to
        /// alarms; companyTable has no relation.
        /// </summary>
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// Gets one row per generateReport call, with company name, logo and period.
        /// </summary>
        private System.Data.DataTable companyTable;
        private System.Data.DataColumn companyNameColumn;
        private System.Data.DataColumn companyLogoColumn;
        private System.Data.DataColumn periodColumn;
        /// <summary>
        /// objUidColumn is unique, and datesTable has a foreign key to it.
        /// </summary>
        private System.Data.DataTable objectsTable;
        private System.Data.DataColumn objUidColumn;
        private System.Data.DataColumn objNameColumn;
        /// <summary>
        /// dateUidColumn is unique and is the parent key for both dayInfoTable and alarmsTable.
        /// </summary>
        private System.Data.DataTable datesTable;
        private System.Data.DataColumn objUid2DatesRelatColumn;
        private System.Data.DataColumn dateUidColumn;
        private System.Data.DataColumn reisNumNormColumn;
        private System.Data.DataColumn reisNumFactColumn;
        private System.Data.DataColumn alarmNumColumn;
        private System.Data.DataColumn allFuelColumn;
        private System.Data.DataColumn allDistColumn;
        private System.Data.DataColumn dateColumn;
        /// <summary>
        /// Trip rows, tied to their day through data2DayInfoRelatColumn.
        /// </summary>
        private System.Data.DataTable dayInfoTable;
        private System.Data.DataColumn data2DayInfoRelatColumn;
        private System.Data.DataColumn routeNameColumn;
        private System.Data.DataColumn directionColumn;
        private System.Data.DataColumn startRouteTimeColumn;
        private System.Data.DataColumn stopRouteTimeColumn;
        private System.Data.DataColumn distColumn;
        private System.Data.DataColumn fuelColumn;
        /// <summary>
        /// Alarm rows, tied to their trip's day through data2AlarmsRelatColumn.
        /// </summary>
        private System.Data.DataTable alarmsTable;
        private System.Data.DataColumn data2AlarmsRelatColumn;
        private System.Data.DataColumn alarmRouteNameColumn;
        private System.Data.DataColumn alarmDirectionColumn;
        private System.Data.DataColumn alarmStartTimeColumn;
        private System.Data.DataColumn alarmStopTimeColumn;
        private System.Data.DataColumn alarmTextColumn;
        
    }
}
