/*
 * Builds a route report for objects the user checks in a tree, and shows it in an embedded report
 * viewer. On load, the form registers custom text box export adapters and fills a two-level tree:
 * groups, then their objects. The Create button collects the checked objects and reads the period
 * from the main window. If the period changed, it asks the server for route data in UTC while the
 * main window's background refresh is paused. generateReport then turns the result into rows of
 * six DataTables in dataSet1, linked by object Uid, and the viewer renders the template bound to
 * that data set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.Export;
using System.IO;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Services;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.Chart.DataPreparation;
using PerpetuumSoft.Reporting.DOM;
using FM_Library;
using PerpetuumSoft.Reporting.Chart;
using PerpetuumSoft.Reporting;
using PerpetuumSoft.Reporting.Chart.Geometry;
using System.Threading;


namespace ZenlaTor
{
    /// <summary>
    /// Besides the group list, server client and main window given to the constructor, the form
    /// reads static MainForm members: Login, logoPath, companyPath, formIcon and OnError.
    /// </summary>
    public class fmNewRouteReportForm2 : Form
    {
        /// <summary>
        /// Both period fields start at DateTime.MinValue, so a first click with any other period
        /// goes to the server. After a successful request they also supply the period printed in
        /// the report header.
        /// </summary>
        public DateTime PrevSinceDate = DateTime.MinValue;
        public DateTime PrevToDate = DateTime.MinValue;
        /// <summary>
        /// Source of the tree: each non-empty fmObjectGroup becomes one top-level node.
        /// </summary>
        private fmObjectGroupsGroup Groups;
        /// <summary>
        /// The constructor takes this by ref but stores the reference it holds at that moment, so
        /// later reassigning the caller's variable does not change this field.
        /// </summary>
        private fmServer Client;
        /// <summary>
        /// Supplies the selected object, the report period, and the timers and r_thread that are
        /// paused around the server request.
        /// </summary>
        private MainForm mainForm;
        /// <summary>
        /// Replaced with the checked object list after each run that gets past the server request.
        /// </summary>
        List<fmObject> prev_obj=new List<fmObject>();

        /// <summary>
        /// Renders the template held by inlineReportSlot1, with the viewer's own open, save,
        /// refresh and designer buttons hidden.
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Has check boxes. Level 0 nodes carry an fmObjectGroup in Tag, and level 1 nodes carry an
        /// fmObject, which CreateButton_Click casts back.
        /// </summary>
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        /// <summary>
        /// Exposes dataSet1 to the report template under the data source name "Objects".
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// The template is loaded as a string from the form's resources.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        /// <summary>
        /// These export filters are created into components. The text box adapters used by the PDF,
        /// Excel, HTML and RTF filter classes are registered in OnLoad.
        /// </summary>
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        /// <summary>
        /// Holds six tables. The route, point, alarm and total tables each have a foreign key on
        /// object Uid pointing to objectsTable.
        /// </summary>
        private System.Data.DataSet dataSet1;
        private System.Data.DataTable companyTable;
        private System.Data.DataColumn companyNameColumn;
        private System.Data.DataColumn companyLogoColumn;
        private System.Data.DataColumn periodColumn;
        private System.Data.DataTable objectsTable;
        private System.Data.DataColumn objUidColumn;
        private System.Data.DataColumn objNameColumn;
        private System.Data.DataTable routesDataTable;
        private System.Data.DataColumn routeNumColumn;
        private System.Data.DataColumn objToRouteRelUidColumn;
        private System.Data.DataColumn routeNameColumn;
        private System.Data.DataColumn routeDirColumn;
        private System.Data.DataColumn routePlanArriveTimeColumn;
        private System.Data.DataColumn routeRealArriveTimeColumn;
        private System.Data.DataColumn routeRealLeaveTimeColumn;
        private System.Data.DataColumn routePlanLeaveTimeColumn;
        private System.Data.DataColumn routeDistColumn;
        private System.Data.DataColumn routeFuelColumn;
        private System.Data.DataTable pointsDataTable;
        private System.Data.DataColumn pointRouteNumColumn;
        private System.Data.DataColumn pointNameColumn;
        private System.Data.DataColumn pointPlanArriveTimeColumn;
        private System.Data.DataColumn pointRealArriveTimeColumn;
        private System.Data.DataColumn pointRealLeaveTimeColumn;
        private System.Data.DataColumn pointPlanLeaveTimeColumn;
        private System.Data.DataColumn pointToObjRelUidColumn;
        private System.Data.DataTable alarmsDataTable;
        private System.Data.DataColumn alarmToObjRelUidColumn;
        private System.Data.DataColumn alarmRouteNumColumn;
        private System.Data.DataColumn alarmStartColumn;
        private System.Data.DataColumn alarmStopColumn;
        private System.Data.DataColumn alarmTextColumn;
        private System.Data.DataTable totalDataTable;
        private System.Data.DataColumn totalToObjRelUidColumn;
        private System.Data.DataColumn totalNumColumn;
        private System.Data.DataColumn totalAlarmColumnColumn;
        private System.Data.DataColumn totalFuelColumn;
        private System.Data.DataColumn totalDistColumn;
        private System.Data.DataColumn pointDateColumn;
        private System.Data.DataColumn pointDiffArriveColumn;
        private System.Data.DataColumn pointDiffLeaveColumn;
        private System.Data.DataColumn pointColorColumn;
        private System.Data.DataColumn pointColor2Column;
        /// <summary>
        /// Owns the report manager, the inline slot and the export filters, and is disposed in
        /// Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first so the controls and data tables exist. The tree is
        /// filled later, in OnLoad.
        /// </summary>
        public fmNewRouteReportForm2(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }

        /// <summary>
        /// Rebuilds the tree from Groups. Any exception stops the filling and is passed to
        /// MainForm.OnError, but the nodes added so far are still sorted and kept.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                this.ObjectsTreeView.Nodes.Clear();
                int objInd = 0;
                TreeNode GroupNode;
                fmObject SelectedObj = null;
                try
                {
                    // The object selected in the main window is pre-checked here, and its group is
                    // expanded. Any failure while reading that selection is ignored, so the tree
                    // still fills.
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        SelectedObj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { }
                foreach (fmObjectGroup og in Groups.Groups)
                {
                    // Groups with no objects get no node, and null objects are skipped.
                    if (og.fmObjects.Count == 0) continue;
                    GroupNode = new TreeNode(og.Name);
                    // The count shown is og.fmObjects.Count, so null entries skipped below are
                    // still counted.
                    GroupNode.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", og.Name, og.fmObjects.Count);
                    GroupNode.Tag = og;
                    GroupNode.ImageIndex = -1;
                    TreeNode ObjectNode;
                    foreach (fmObject obj in og.fmObjects)
                    {
                        if (obj == null) continue;
                        ObjectNode = new TreeNode(obj.Name);
                        // Every field is read unchecked. If one throws, for example a null
                        // Sensors, the outer catch ends the fill and later groups get no node.
                        ObjectNode.ToolTipText = "Объект " + obj.Name+"\nId: "+obj.Uid.ToString()+"\nТелефон: "+obj.Phone+"\nIMEI: "+obj.IMEI+"\nОписание: "+obj.Description+"\nЧисло датчиков: "+obj.Sensors.Count.ToString();
                        ObjectNode.Tag = obj;
                        // Matching is by Uid, not by reference, so another instance of the same
                        // object is still pre-checked.
                        if (SelectedObj != null && obj.Uid == SelectedObj.Uid) ObjectNode.Checked=true;
                        GroupNode.Nodes.Add(ObjectNode);
                    }
                    this.ObjectsTreeView.Nodes.Add(GroupNode);
                    // A group is expanded by comparing its Uid with the selected object's GroupId.
                    if (SelectedObj != null && og.Uid == SelectedObj.GroupId) GroupNode.Expand();
                    objInd++;
                }
            }
            catch (Exception ex)
            {
                // Reported with false here, unlike generateReport, which passes true.
                MainForm.OnError(ex, false);
            }
            // The tree is sorted after filling, so the final node order is alphabetical, not the
            // group order.
            ObjectsTreeView.Sort();
        }

        private void fmNewRouteReportForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// base.OnLoad runs first and raises Load, which calls the empty fmNewRouteReportForm_Load
        /// handler.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;
            // Custom text box adapters are registered on the export filters before any export, so
            // text boxes use them in PDF, Excel, HTML and RTF output. Registration is repeated on
            // every form load.
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
            // The tree is filled only after the adapters are registered.
            FillObjectsTree();
        }

        /// <summary>
        /// Compares two object lists by Uid only, ignoring order: both Uid lists are sorted and
        /// then compared pairwise. Lists of different length are never equal, so a duplicate object
        /// counts. For example, uids {3,1} and {1,3} are equal, while {1,1} and {1,3} are not.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            List<long> objs1 = new List<long>();
            List<long> objs2 = new List<long>();
            // Returning early on different counts keeps both Uid lists the same length, so the
            // second loop can index objs2 with the bounds of objs1.
            if (objects.Count != otherObjects.Count) return false;
            for (int i = 0; i < objects.Count; i++)
            {
                objs1.Add(objects[i].Uid);
                objs2.Add(otherObjects[i].Uid);
            }
            objs1.Sort();
            objs2.Sort();
            bool eq = true;
            for (int i = 0; i < objs1.Count; i++)
            {
                if (objs1[i] != objs2[i])
                {
                    eq = false;
                    break;
                }
            }
            return eq;
        }

        /// <summary>
        /// The steps run in order: collect checked objects, read the period, query the server if
        /// needed, store the period, hide the panel, render. Each early return leaves the panel
        /// visible, so the user can change the selection and click again.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            
            //запишем selected объекты
            List<fmObject> objList = new List<fmObject>();
            // Only second-level nodes (objects) are read. Checking a group node only matters
            // through AfterCheck, which copies its state to the children.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                // Only children of top-level nodes are visited, which matches the two-level tree
                // built by FillObjectsTree.
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                         objList.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            }
            // With nothing checked, the method returns without contacting the server and without
            // changing the previous period.
            if (objList.Count == 0) return;
            //Запрос данных с сервера. Запрос производится только если данные различаются
            DateTime SinceDate = mainForm.getSinceTime();
            // The period is read from the main window on every click and is not held by this form
            // until the request succeeds.
            DateTime ToDate = mainForm.getToTime();
            List<fmRouteReportInfo> routeList = new List<fmRouteReportInfo>();
            // The server is only queried when the period differs from the previous run. Otherwise
            // routeList stays as the new, empty list created above.
            if (PrevSinceDate != SinceDate || PrevToDate != ToDate)
            {
                TimeSpan Offset = SinceDate - SinceDate.ToUniversalTime();                
                // The wait form is shown modeless, owned by this form, and is closed in finally,
                // so it also closes when the request fails.
                WaitForm waitForm = new WaitForm();
                waitForm.Show(this);
                // Only the message is kept. The message box is shown after finally, when the wait
                // form is closed and the refresh work has restarted.
                string error = null;
                try
                {
                    // The main window's ping and refresh timers are stopped before the request,
                    // and its refresh thread is aborted. Join waits at most 3 s, so the report
                    // request does not run alongside that background work. Any failure while
                    // stopping is ignored.
                    if (mainForm.IsConnected)
                    {
                        // These two timers are disabled only while the main window reports a
                        // connection.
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
                    
                    // Times go to the server in UTC. The rows built from the result are converted
                    // back with ToLocalTime.
                    routeList=Client.getRouteReport(MainForm.Login, objList, SinceDate.ToUniversalTime(), ToDate.ToUniversalTime());
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                finally
                {
                    // IsConnected is checked again here. Only PingTimer is re-enabled; refresh
                    // resumes through a new thread running mainForm.StartRefreshInfo.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        ThreadStart r_startinfo=new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new Thread(r_startinfo);
                        // A background thread does not keep the process alive when the application
                        // exits.
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                        waitForm.Close();
                }
                if (error != null)
                {
                    // Returning here leaves PrevSinceDate and PrevToDate unchanged, so the next
                    // click with the same period asks the server again.
                    MessageBox.Show("Ошибка при генерации отчета.\n" + error);
                    return;
                }
                
            }
            // The period and the selection are remembered only after a successful request.
            // generateReport prints the period from PrevSinceDate and PrevToDate, so they must be
            // set before it runs.
            PrevSinceDate = SinceDate;
            PrevToDate = ToDate;
            prev_obj = objList;
            // Hiding the left panel leaves the report viewer filling the form. After this, no
            // further selection can be made in this window.
            tableLayoutPanel1.Visible = false;
            
            // objList is passed even when routeList is empty. Each checked object still gets an
            // objects row and a totals row with zero routes.
            generateReport(routeList, objList);
            
            
        }

        /// <summary>
        /// The order of obj fixes the order of objects in the tables, and data may hold routes for
        /// any of them. The try covers the whole fill: if a step throws, the rows added before it
        /// stay in the tables and the viewer is not refreshed.
        /// </summary>
        public void generateReport(List<fmRouteReportInfo> data, List<fmObject> obj)
        {
            try
            {
                //добавим логотип и наименование компании
                DataRow companyRow = companyTable.NewRow();
                // The company name is taken from the first line of the company file, read in the
                // system default encoding. If the file is empty, a fixed placeholder name is used.
                // A missing file or logo throws, and the exception is reported through OnError.
                string logoPath = MainForm.logoPath;
                string companyPath = MainForm.companyPath;
                // Every line of the file is read, but only the first is used.
                string[] strs = File.ReadAllLines(companyPath, System.Text.Encoding.Default);
                string companyStr = "ООО \"Компания\"";
                 if (strs.Length > 0) companyStr = strs[0];
                 companyRow[companyNameColumn] = companyStr;
                 // companyLogoColumn is typed object, so the loaded Image can be stored in it
                 // directly.
                 companyRow[companyLogoColumn]=  Image.FromFile(logoPath);
                 // Both ends use a two-digit year and a 24-hour clock, separated by " - ".
                 companyRow[periodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                 companyTable.Rows.Add(companyRow);
                 // The objects row is added before any route, point, alarm or total row for the
                 // same Uid. The foreign-key constraints on those tables require the parent row to
                 // exist first. objectsTable also has a unique constraint on the Uid, so adding
                 // the same object twice throws.
                 for (int i = 0; i < obj.Count; i++)
                 {
                     DataRow objectRow = objectsTable.NewRow();
                     string objName=obj[i].Name;
                     // For example, name "Bus 5" with state number "A123" becomes "Bus 5. Гос.
                     // номер: A123". An empty or null number adds nothing.
                     if (!string.IsNullOrEmpty(obj[i].StateNumber)) objName += ". Гос. номер: " + obj[i].StateNumber;
                     objectRow[objUidColumn] = obj[i].Uid;
                     objectRow[objNameColumn] = objName;
                     objectsTable.Rows.Add(objectRow);
                     List<fmRouteReportInfo> objData = new List<fmRouteReportInfo>();
                     double totalDist = 0.0;
                     double totalFuel = 0.0;
                     int totalAlarms = 0;
                     // Results for every object arrive in one list and are split here by objId.
                     // Route numbers restart at 1 for each object and link a route to its points
                     // and alarms.
                     for (int j = 0; j < data.Count; j++)
                     {
                         // The whole result list is scanned once per object, and the server's
                         // route order is kept within each object.
                         if (data[j].objId == obj[i].Uid) objData.Add(data[j]);
                     }
                     //заполняем наборы данных
                     for (int j = 0; j < objData.Count; j++)
                     {
                         //routesTable
                         DataRow routeRow = routesDataTable.NewRow();
                         routeRow[objToRouteRelUidColumn] = obj[i].Uid;
                         routeRow[routeDirColumn] = objData[j].direction;
                         
                         // Distance and fuel are stored as strings with two decimals, while the
                         // running totals below add the raw doubles.
                         routeRow[routeDistColumn] = FM_Library.fmUtils.doubleToStr(objData[j].dist, 2);
                         routeRow[routeFuelColumn]=FM_Library.fmUtils.doubleToStr(objData[j].fuel, 2);
                         routeRow[routeNameColumn] = objData[j].routeName;
                         // The route number is the route's position in objData, counting from 1,
                         // and the point and alarm rows reuse the same j + 1.
                         routeRow[routeNumColumn] = j + 1;
                         // A planned time of DateTime.MinValue means there is no plan, and the
                         // cell is left empty. Actual times are always written.
                         if (objData[j].planEndTime!=DateTime.MinValue) routeRow[routePlanArriveTimeColumn] = objData[j].planEndTime.ToLocalTime().ToString("dd.MM.yy HH:mm");
                         if (objData[j].planBegTime!=DateTime.MinValue) routeRow[routePlanLeaveTimeColumn] = objData[j].planBegTime.ToLocalTime().ToString("dd.MM.yy HH:mm");
                         // The same mapping holds for actual times: arrival is endTime and leave
                         // is begTime.
                         routeRow[routeRealArriveTimeColumn] = objData[j].endTime.ToLocalTime().ToString("dd.MM.yy HH:mm");
                         routeRow[routeRealLeaveTimeColumn] = objData[j].begTime.ToLocalTime().ToString("dd.MM.yy HH:mm");
                         routesDataTable.Rows.Add(routeRow);
                         totalDist += objData[j].dist;
                         totalFuel += objData[j].fuel;
                        //pointsDataTable
                         for (int k = 0; k < objData[j].visitedPoints.Count; k++)
                         {
                             // Each visited point of route j becomes one row, keyed by object Uid
                             // and route number j + 1.
                             DataRow pointRow = pointsDataTable.NewRow();
                             // The point name is the alarm text with its fixed visit prefix
                             // removed. If the prefix is absent, the text is left unchanged.
                             pointRow[pointNameColumn] = objData[j].visitedPoints[k].AlarmText.Replace("Посещение точки маршрута ", "");
                             if (objData[j].visitedPoints[k].planATime != DateTime.MinValue)
                             {
                                 // Planned point times show only the clock time, with seconds. The
                                 // date goes into a separate column taken from the actual arrival.
                                 pointRow[pointPlanArriveTimeColumn] = objData[j].visitedPoints[k].planATime.ToLocalTime().ToString("HH:mm:ss");
                                 // Deviation is actual minus planned, so a late arrival is
                                 // positive and an early one is negative. Only the leading part
                                 // carries the minus sign. For example, 5 min 30 s early gives
                                 // "-05:30", and 1 h 5 min 30 s late gives "01:05:30".
                                 TimeSpan diff = objData[j].visitedPoints[k].ATime - objData[j].visitedPoints[k].planATime;
                                 // The deviation subtracts the raw values, so the ToLocalTime used
                                 // for display does not affect it.
                                 string str = (diff < TimeSpan.Zero ? "-" : "") + Math.Abs(diff.Minutes).ToString("00") + ":" + Math.Abs(diff.Seconds).ToString("00");
                                 // Hours are prefixed when not zero, and the minus sign then moves
                                 // from the minutes part to them. A whole-day deviation is
                                 // prefixed the same way, so 1 day 1 h 5 min 30 s late gives "1д
                                 // 01:05:30".
                                 if (diff.Hours != 0) str = diff.Hours.ToString("00")+":"+str.Replace("-","");
                                 // Days keep their own sign. For example, 1 day and 2 min early:
                                 // str starts as "-02:00", Hours is 0 so it is skipped, and Days
                                 // is -1, giving "-1д 02:00".
                                 if (diff.Days != 0) str =diff.Days+"д "+ str.Replace("-", "");
                                 pointRow[pointDiffArriveColumn] = str;
                                 // The flag is 1 only when the absolute deviation in minutes is
                                 // strictly greater than the route's routeMinDiff. A deviation
                                 // exactly equal to it stays 0. The report template uses this flag
                                 // to colour the cell.
                                 if ((Math.Abs((objData[j].visitedPoints[k].ATime - objData[j].visitedPoints[k].planATime).TotalMinutes) > objData[j].routeMinDiff)) pointRow[pointColorColumn] = 1; else pointRow[pointColorColumn] = 0;
                             }
                             // The same formatting and flag rule applies to the leave time,
                             // written to the second diff and colour columns. Points with no
                             // planned time (MinValue) get no deviation, and their flag stays
                             // unset.
                             if (objData[j].visitedPoints[k].planZTime != DateTime.MinValue)
                             {
                                 // Leave deviation uses ZTime against planZTime, compared with the
                                 // same routeMinDiff as the arrival.
                                 pointRow[pointPlanLeaveTimeColumn] = objData[j].visitedPoints[k].planZTime.ToLocalTime().ToString("HH:mm:ss");
                                 TimeSpan diff = objData[j].visitedPoints[k].ZTime - objData[j].visitedPoints[k].planZTime;
                                 string str = (diff < TimeSpan.Zero ? "-" : "") + Math.Abs(diff.Minutes).ToString("00") + ":" + Math.Abs(diff.Seconds).ToString("00");
                                 if (diff.Hours != 0) str = diff.Hours.ToString("00") + ":" + str.Replace("-", "");
                                 if (diff.Days != 0) str = diff.Days + "д " + str.Replace("-", "");
                                 pointRow[pointDiffLeaveColumn] = str;
                                 if ((Math.Abs((objData[j].visitedPoints[k].ZTime - objData[j].visitedPoints[k].planZTime).TotalMinutes) > objData[j].routeMinDiff)) pointRow[pointColor2Column] = 1; else pointRow[pointColor2Column] = 0;
                             }
                             // Actual arrival and leave times are written whether or not the point
                             // has a plan.
                             pointRow[pointRealArriveTimeColumn] = objData[j].visitedPoints[k].ATime.ToLocalTime().ToString("HH:mm:ss");
                             pointRow[pointRealLeaveTimeColumn] = objData[j].visitedPoints[k].ZTime.ToLocalTime().ToString("HH:mm:ss");
                             // The "yyy" format pads the year to at least three digits, so a
                             // four-digit year prints in full.
                             pointRow[pointDateColumn] = objData[j].visitedPoints[k].ATime.ToLocalTime().ToString("dd.MM.yyy");
                             // Links the point to its route inside the template. The foreign key
                             // only covers the object Uid.
                             pointRow[pointRouteNumColumn] = j + 1;
                             pointRow[pointToObjRelUidColumn] = obj[i].Uid;
                             pointsDataTable.Rows.Add(pointRow);
                         }
                         //alarmsDataTable
                         for (int k = 0; k < objData[j].alarms.Count; k++)
                         {
                             DataRow alarmRow = alarmsDataTable.NewRow();
                             // Alarm start and stop are stored as DateTime values, not
                             // preformatted strings, so their display format comes from the
                             // template.
                             alarmRow[alarmStartColumn] = objData[j].alarms[k].ATime.ToLocalTime();
                             alarmRow[alarmStopColumn] = objData[j].alarms[k].ZTime.ToLocalTime();
                             // The plain text is written first and is then replaced below for
                             // qualifying alarms.
                             alarmRow[alarmTextColumn] = objData[j].alarms[k].AlarmText;
                             // Only on-time alarms that have a planned time get the planned time
                             // appended to their text, for example " (План: 14:30)".
                             if ((objData[j].alarms[k].Flag == fmAlarmTypeEnum.AT_RouteTimeAlarm) &&
                                 (objData[j].alarms[k].planATime != DateTime.MinValue))
                                 alarmRow[alarmTextColumn] = objData[j].alarms[k].AlarmText + " (План: " + objData[j].alarms[k].planATime.ToLocalTime().ToString("HH:mm") + ")";
                             // The object Uid must match an objectsTable row already added above,
                             // or the foreign-key constraint rejects the alarm row.
                             alarmRow[alarmToObjRelUidColumn] = obj[i].Uid;
                             alarmRow[alarmRouteNumColumn] = j + 1;
                             alarmsDataTable.Rows.Add(alarmRow);
                         }
                         // Every alarm of the route is counted, whatever its Flag.
                         totalAlarms += objData[j].alarms.Count;
                     }
                     //totalDataTable
                     DataRow totalRow = totalDataTable.NewRow();
                     // Totals are per object: the route count, the sum of alarms over all routes,
                     // and distance and fuel summed as doubles. Distance and fuel are formatted
                     // only after summing, so rounding is applied once.
                     totalRow[totalAlarmColumnColumn] = totalAlarms;
                     totalRow[totalDistColumn] = FM_Library.fmUtils.doubleToStr(totalDist, 2);
                     totalRow[totalFuelColumn] = FM_Library.fmUtils.doubleToStr(totalFuel, 2);
                     // An object with no routes gets 0 here, and its distance and fuel totals are
                     // formatted from 0.0.
                     totalRow[totalNumColumn] = objData.Count;
                     totalRow[totalToObjRelUidColumn] = obj[i].Uid;
                     totalDataTable.Rows.Add(totalRow);
                 }
                
                    // The report is rendered only after all tables are filled, because the viewer
                    // reads dataSet1 through the reportManager data source.
                    reportViewer1.RefreshReport();
                
            }
            catch (Exception ex)
            {
                // The exception goes to MainForm.OnError with true. The form stays open, showing
                // whatever the viewer held before.
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Only the group-to-child direction is handled. Checking or unchecking a child never
        /// changes its group's box, and CreateButton_Click reads only the children.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // A group node's checked state is pushed down to all its objects. Setting Checked on a
            // child raises AfterCheck again, but children are level 1, so there is no further
            // cascade.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode n in e.Node.Nodes)
                {
                    // Each assignment raises AfterCheck for the child, which returns at once
                    // because its Level is 1.
                    n.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Components created into the container, such as the report manager and export filters,
        /// are disposed here. Child controls are disposed by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, the six tables with their columns, a unique constraint on
        /// objUidColumn, and four relations and foreign keys from objectsTable to the child tables.
        /// The routes table's TableName is "routesTable", which the relation uses, while the field
        /// is routesDataTable. Uid columns are typed long and the other columns are untyped.
        /// reportManager binds dataSet1 under "Objects", and the viewer's Source is the inline
        /// slot, whose template comes from the resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewRouteReportForm2));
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
            this.companyTable = new System.Data.DataTable();
            this.companyLogoColumn = new System.Data.DataColumn();
            this.companyNameColumn = new System.Data.DataColumn();
            this.periodColumn = new System.Data.DataColumn();
            this.routesDataTable = new System.Data.DataTable();
            this.routeNumColumn = new System.Data.DataColumn();
            this.objToRouteRelUidColumn = new System.Data.DataColumn();
            this.routeNameColumn = new System.Data.DataColumn();
            this.routeDirColumn = new System.Data.DataColumn();
            this.routePlanArriveTimeColumn = new System.Data.DataColumn();
            this.routeRealArriveTimeColumn = new System.Data.DataColumn();
            this.routeRealLeaveTimeColumn = new System.Data.DataColumn();
            this.routePlanLeaveTimeColumn = new System.Data.DataColumn();
            this.routeDistColumn = new System.Data.DataColumn();
            this.routeFuelColumn = new System.Data.DataColumn();
            this.pointsDataTable = new System.Data.DataTable();
            this.pointRouteNumColumn = new System.Data.DataColumn();
            this.pointNameColumn = new System.Data.DataColumn();
            this.pointPlanArriveTimeColumn = new System.Data.DataColumn();
            this.pointRealArriveTimeColumn = new System.Data.DataColumn();
            this.pointRealLeaveTimeColumn = new System.Data.DataColumn();
            this.pointPlanLeaveTimeColumn = new System.Data.DataColumn();
            this.pointToObjRelUidColumn = new System.Data.DataColumn();
            this.pointDateColumn = new System.Data.DataColumn();
            this.pointDiffArriveColumn = new System.Data.DataColumn();
            this.pointDiffLeaveColumn = new System.Data.DataColumn();
            this.pointColorColumn = new System.Data.DataColumn();
            this.pointColor2Column = new System.Data.DataColumn();
            this.alarmsDataTable = new System.Data.DataTable();
            this.alarmToObjRelUidColumn = new System.Data.DataColumn();
            this.alarmRouteNumColumn = new System.Data.DataColumn();
            this.alarmStartColumn = new System.Data.DataColumn();
            this.alarmStopColumn = new System.Data.DataColumn();
            this.alarmTextColumn = new System.Data.DataColumn();
            this.totalDataTable = new System.Data.DataTable();
            this.totalToObjRelUidColumn = new System.Data.DataColumn();
            this.totalNumColumn = new System.Data.DataColumn();
            this.totalAlarmColumnColumn = new System.Data.DataColumn();
            this.totalFuelColumn = new System.Data.DataColumn();
            this.totalDistColumn = new System.Data.DataColumn();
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
            ((System.ComponentModel.ISupportInitialize)(this.companyTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.routesDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pointsDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.alarmsDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalDataTable)).BeginInit();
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
            this.reportViewer1.StringRegKey = "{REPORTING-REG-KEY-PLACEHOLDER}";
            this.reportViewer1.TabIndex = 12;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Normal;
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
            this.reportManager.StringRegKey = "{REPORTING-REG-KEY-PLACEHOLDER}";
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "objectsTable", "routesTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "objToRouteRelUidColumn"}, false),
            new System.Data.DataRelation("Relation2", "objectsTable", "pointsDataTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "pointToObjRelUidColumn"}, false),
            new System.Data.DataRelation("Relation3", "objectsTable", "alarmsDataTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "alarmToObjRelUidColumn"}, false),
            new System.Data.DataRelation("Relation4", "objectsTable", "totalDataTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "totalToObjRelUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.objectsTable,
            this.companyTable,
            this.routesDataTable,
            this.pointsDataTable,
            this.alarmsDataTable,
            this.totalDataTable});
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
            // companyTable
            // 
            this.companyTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.companyLogoColumn,
            this.companyNameColumn,
            this.periodColumn});
            this.companyTable.TableName = "companyTable";
            // 
            // companyLogoColumn
            // 
            this.companyLogoColumn.ColumnName = "companyLogoColumn";
            this.companyLogoColumn.DataType = typeof(object);
            // 
            // companyNameColumn
            // 
            this.companyNameColumn.ColumnName = "companyNameColumn";
            // 
            // periodColumn
            // 
            this.periodColumn.ColumnName = "periodColumn";
            // 
            // routesDataTable
            // 
            this.routesDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.routeNumColumn,
            this.objToRouteRelUidColumn,
            this.routeNameColumn,
            this.routeDirColumn,
            this.routePlanArriveTimeColumn,
            this.routeRealArriveTimeColumn,
            this.routeRealLeaveTimeColumn,
            this.routePlanLeaveTimeColumn,
            this.routeDistColumn,
            this.routeFuelColumn});
            this.routesDataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "objectsTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "objToRouteRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.routesDataTable.TableName = "routesTable";
            // 
            // routeNumColumn
            // 
            this.routeNumColumn.ColumnName = "routeNumColumn";
            // 
            // objToRouteRelUidColumn
            // 
            this.objToRouteRelUidColumn.ColumnName = "objToRouteRelUidColumn";
            this.objToRouteRelUidColumn.DataType = typeof(long);
            // 
            // routeNameColumn
            // 
            this.routeNameColumn.ColumnName = "routeNameColumn";
            // 
            // routeDirColumn
            // 
            this.routeDirColumn.ColumnName = "routeDirColumn";
            // 
            // routePlanArriveTimeColumn
            // 
            this.routePlanArriveTimeColumn.ColumnName = "routePlanArriveTimeColumn";
            // 
            // routeRealArriveTimeColumn
            // 
            this.routeRealArriveTimeColumn.ColumnName = "routeRealArriveTimeColumn";
            // 
            // routeRealLeaveTimeColumn
            // 
            this.routeRealLeaveTimeColumn.ColumnName = "routeRealLeaveTimeColumn";
            // 
            // routePlanLeaveTimeColumn
            // 
            this.routePlanLeaveTimeColumn.Caption = "routePlanLeaveTimeColumn";
            this.routePlanLeaveTimeColumn.ColumnName = "routePlanLeaveTimeColumn";
            // 
            // routeDistColumn
            // 
            this.routeDistColumn.ColumnName = "routeDistColumn";
            // 
            // routeFuelColumn
            // 
            this.routeFuelColumn.ColumnName = "routeFuelColumn";
            // 
            // pointsDataTable
            // 
            this.pointsDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.pointRouteNumColumn,
            this.pointNameColumn,
            this.pointPlanArriveTimeColumn,
            this.pointRealArriveTimeColumn,
            this.pointRealLeaveTimeColumn,
            this.pointPlanLeaveTimeColumn,
            this.pointToObjRelUidColumn,
            this.pointDateColumn,
            this.pointDiffArriveColumn,
            this.pointDiffLeaveColumn,
            this.pointColorColumn,
            this.pointColor2Column});
            this.pointsDataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation2", "objectsTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "pointToObjRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.pointsDataTable.TableName = "pointsDataTable";
            // 
            // pointRouteNumColumn
            // 
            this.pointRouteNumColumn.ColumnName = "pointRouteNumColumn";
            // 
            // pointNameColumn
            // 
            this.pointNameColumn.ColumnName = "pointNameColumn";
            // 
            // pointPlanArriveTimeColumn
            // 
            this.pointPlanArriveTimeColumn.ColumnName = "pointPlanArriveTimeColumn";
            // 
            // pointRealArriveTimeColumn
            // 
            this.pointRealArriveTimeColumn.ColumnName = "pointRealArriveTimeColumn";
            // 
            // pointRealLeaveTimeColumn
            // 
            this.pointRealLeaveTimeColumn.ColumnName = "pointRealLeaveTimeColumn";
            // 
            // pointPlanLeaveTimeColumn
            // 
            this.pointPlanLeaveTimeColumn.ColumnName = "pointPlanLeaveTimeColumn";
            // 
            // pointToObjRelUidColumn
            // 
            this.pointToObjRelUidColumn.ColumnName = "pointToObjRelUidColumn";
            this.pointToObjRelUidColumn.DataType = typeof(long);
            // 
            // pointDateColumn
            // 
            this.pointDateColumn.ColumnName = "pointDateColumn";
            // 
            // pointDiffArriveColumn
            // 
            this.pointDiffArriveColumn.ColumnName = "pointDiffArriveColumn";
            // 
            // pointDiffLeaveColumn
            // 
            this.pointDiffLeaveColumn.ColumnName = "pointDiffLeaveColumn";
            // 
            // pointColorColumn
            // 
            this.pointColorColumn.ColumnName = "pointColorColumn";
            // 
            // pointColor2Column
            // 
            this.pointColor2Column.ColumnName = "pointColor2Column";
            // 
            // alarmsDataTable
            // 
            this.alarmsDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.alarmToObjRelUidColumn,
            this.alarmRouteNumColumn,
            this.alarmStartColumn,
            this.alarmStopColumn,
            this.alarmTextColumn});
            this.alarmsDataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation3", "objectsTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "alarmToObjRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.alarmsDataTable.TableName = "alarmsDataTable";
            // 
            // alarmToObjRelUidColumn
            // 
            this.alarmToObjRelUidColumn.ColumnName = "alarmToObjRelUidColumn";
            this.alarmToObjRelUidColumn.DataType = typeof(long);
            // 
            // alarmRouteNumColumn
            // 
            this.alarmRouteNumColumn.ColumnName = "alarmRouteNumColumn";
            // 
            // alarmStartColumn
            // 
            this.alarmStartColumn.ColumnName = "alarmStartColumn";
            // 
            // alarmStopColumn
            // 
            this.alarmStopColumn.ColumnName = "alarmStopColumn";
            // 
            // alarmTextColumn
            // 
            this.alarmTextColumn.ColumnName = "alarmTextColumn";
            // 
            // totalDataTable
            // 
            this.totalDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.totalToObjRelUidColumn,
            this.totalNumColumn,
            this.totalAlarmColumnColumn,
            this.totalFuelColumn,
            this.totalDistColumn});
            this.totalDataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation4", "objectsTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "totalToObjRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.totalDataTable.TableName = "totalDataTable";
            // 
            // totalToObjRelUidColumn
            // 
            this.totalToObjRelUidColumn.ColumnName = "totalToObjRelUidColumn";
            this.totalToObjRelUidColumn.DataType = typeof(long);
            // 
            // totalNumColumn
            // 
            this.totalNumColumn.ColumnName = "totalNumColumn";
            // 
            // totalAlarmColumnColumn
            // 
            this.totalAlarmColumnColumn.ColumnName = "totalAlarmColumnColumn";
            // 
            // totalFuelColumn
            // 
            this.totalFuelColumn.ColumnName = "totalFuelColumn";
            // 
            // totalDistColumn
            // 
            this.totalDistColumn.ColumnName = "totalDistColumn";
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
            this.htmlExportFilter1.Formatting = default(PerpetuumSoft.Reporting.Export.Html.Formatting);
            this.htmlExportFilter1.ImagesFormat = default(PerpetuumSoft.Reporting.Export.Html.ImagesFormat);
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // fmNewRouteReportForm2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(918, 613);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmNewRouteReportForm2";
            this.Text = "Отчет по маршрутам";
            this.Load += new System.EventHandler(this.fmNewRouteReportForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objectsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.companyTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.routesDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pointsDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.alarmsDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalDataTable)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
