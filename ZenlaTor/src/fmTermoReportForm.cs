/*
 * Builds a daily temperature report for the objects ticked in a checkable tree and shows it in a
 * PerpetuumSoft report viewer. On load the form registers custom TextBox export adapters and fills
 * the tree with groups and objects that have a temperature sensor. A click on the create button
 * collects the ticked objects and takes the period from the main form. While Client fetches
 * per-sensor day rows, it pauses the main form's timers and refresh thread, then restarts them.
 * generateReport copies those rows and a company row into the related tables of dataSet1, which
 * the report manager exposes as "Base", and refreshes the viewer; the Prev fields remember the
 * last fetched period and selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.Remoting;
using FM_Library;
using System.IO;
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Data;
using PerpetuumSoft.Reporting.View;
using System.Threading;
using System.Data.SQLite;
using PerpetuumSoft.Reporting.Export.Pdf;

namespace ZenlaTor
{
    /// <summary>
    /// Reads the period from mainForm and drives its PingTimer, RefreshInfoTimer, r_Timer and
    /// r_thread directly, so a fetch here depends on, and changes, that form's background refresh
    /// state.
    /// </summary>
    public class fmTermoReportForm : Form
    {
        /// <summary>
        /// Source of the groups and objects listed in the tree; read only in FillObjectsTree.
        /// </summary>
        fmObjectGroupsGroup Groups;
        /// <summary>
        /// Holds the reference the caller passed at construction; the ref parameter is copied once,
        /// so a later reassignment of the caller's variable is not seen here.
        /// </summary>
        fmServer Client;
        MainForm mainForm;        
        #region PerpetuumSoft Report
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Button CreateButton;
        private TreeView ObjectsTreeView;        
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
        private DataTable objTable;
        private DataColumn nObjUidColumn;
        private DataColumn nObjectNameColumn;
        private DataTable dataTable;
        private DataColumn TimeColumn;
        private DataColumn ObRelUidColumn;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;

        private DataTable compDataTable;
        private DataColumn compNameColumn;
        private DataColumn compLogoColumn;
        private DataColumn compPeriodColumn;
        private CheckBox showAlarmscheckBox;
        private CheckBox onlyWorkTimecheckBox;
        private DataColumn minTempColumn;
        private DataColumn maxTempColumn;
        private DataColumn avgTempColumn;
        private DataColumn sensUIdColumn;
        private DataTable alarmDataTable;
        private DataColumn sensRelUidColumn;
        private DataColumn alarmStartColumn;
        private DataColumn alarmStopColumn;
        private DataColumn alarmStopTempColumnColumn;
        private DataColumn alarmStartTempColumnColumn;
        private DataColumn alarmAddressColumn;
        #endregion
        private DataColumn sensorNameColumn;        
        
        /// <summary>
        /// Period of the last run that reached generateReport. It starts at DateTime.MinValue and
        /// is also read by generateReport to print the period line.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        /// <summary>
        /// Objects of the last run; it starts empty, so the count check in equalsObjectsList fails
        /// against any non-empty selection.
        /// </summary>
        List<fmObject> prev_obj = new List<fmObject>();

        /// <summary>
        /// InitializeComponent runs first because it creates every control and table the form uses.
        /// The constructor only stores references; the tree is filled later in OnLoad.
        /// </summary>
        public fmTermoReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;            
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;
            // Replaces the TextBox export adapters for PDF, Excel, HTML and RTF with the custom
            // ones before any report is built or exported.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
            // Filling the tree here, rather than in the constructor, makes the main form's
            // selection at the time the form is shown decide which node is pre-ticked.
            FillObjectsTree();            
        }
        /// <summary>
        /// Заполняет дерево объектов
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                // Clearing first lets the method run again without duplicating nodes.
                ObjectsTreeView.Nodes.Clear();
                System.Windows.Forms.TreeNode ParentNode;
                fmObject selectedObj = null;
                try
                {
                    // The object selected in the main tree is pre-ticked and its group expanded.
                    // Failures reading that selection are ignored so the tree still fills.
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        selectedObj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { };
                foreach (fmObjectGroup group in Groups.Groups)
                {
                    // Groups with no objects, or with no objects that have a temperature sensor,
                    // are left out of the tree.
                    if (group.fmObjects.Count == 0) continue;
                    ParentNode = new System.Windows.Forms.TreeNode(group.Name);
                    ParentNode.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}", group.Name, group.fmObjects.Count);
                    ParentNode.Tag = group;
                    // An index of -1 means the group node uses the tree's default image.
                    ParentNode.ImageIndex = -1;

                    foreach (fmObject item in group.fmObjects)
                    {
                        if (item != null)
                        {
                            if(!item.hasTermoSensor())
                            {
                                continue;
                            }
                            System.Windows.Forms.TreeNode Node = new System.Windows.Forms.TreeNode(item.Name);
                            Node.ToolTipText = "Объект " + item.Name +
                            "\nId: " + item.Uid.ToString() + "\nТелефон: " + item.Phone +
                            "\nIMEI: " + item.IMEI + "\nОписание: " + item.Description +
                            "\nЧисло датчиков: " + item.Sensors.Count;
                            Node.Tag = item;
                            // The match is by Uid rather than by reference, so an equal object
                            // from another list still gets ticked.
                            if ((selectedObj != null) && item.Uid == selectedObj.Uid) Node.Checked = true;
                            ParentNode.Nodes.Add(Node);
                        }
                    }
                    if (ParentNode.Nodes.Count > 0)
                    {
                        ObjectsTreeView.Nodes.Add(ParentNode);
                        // The group is expanded only after it has been added to the tree.
                        if ((selectedObj != null) && (group.Uid == selectedObj.GroupId)) ParentNode.Expand();
                    }
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex);
            }
            // Runs even after an error, sorting groups and the objects inside each group by node
            // text.
            ObjectsTreeView.Sort();
        }
        /// <summary>
        /// проверка, совпадают ли списки list1 и list2
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            List<long> punt1 = new List<long>();
            List<long> punt2 = new List<long>();
            // Compares by the multiset of Uid values, ignoring order, e.g. {3,1} equals {1,3}.
            // Both lists must hold no null items.
            if (objects.Count != otherObjects.Count) return false;
            // A single index walks both lists, which is valid because the counts were checked
            // equal above.
            for (int i = 0; i < objects.Count; i++)
            {
                punt1.Add(objects[i].Uid);
                punt2.Add(otherObjects[i].Uid);
            }
            punt1.Sort();
            punt2.Sort();
            bool result = true;
            for (int i = 0; i < punt1.Count; i++)
            {
                if (punt1[i] != punt2[i])
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Кнопка создать
        /// </summary>        
        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<fmObject> objects = new List<fmObject>();
            // Only second-level nodes, the objects, are collected; group nodes only pass their
            // check state down.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        objects.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            }
            // With nothing ticked the click does nothing and shows no message.
            if (objects.Count == 0) return;
            DateTime SinceDate = mainForm.getSinceTime();
            DateTime ToDate = mainForm.getToTime();
            // The end of the period is capped at the current time, so a future end date is not
            // sent and the stored period matches the query.
            if (ToDate > DateTime.Now) ToDate = DateTime.Now;
            List<fmTermoDayReportSensorInfo> objInfos = new List<fmTermoDayReportSensorInfo>();
            // The server is queried only when the period or the set of ticked objects differs from
            // the last run. Otherwise objInfos stays empty and generateReport gets an empty list.
            if ((PrevSinceDate != SinceDate) || (PrevToDate != ToDate) || !equalsObjectsList(prev_obj, objects))
            {
                // The local offset is taken at SinceDate and sent in hours along with UTC bounds,
                // e.g. +3 hours for a zone three hours east of UTC. A period that crosses a
                // daylight-saving change still uses the offset of its start.
                TimeSpan utc_diff = SinceDate - SinceDate.ToUniversalTime();
                // The wait form is shown modeless and owned by this form; the finally block below
                // closes it on every path.
                WaitForm wForm = new WaitForm();
                wForm.Show(this);
                // It stays null when no exception occurs, and concatenating null adds nothing, so
                // the message then shows only its first line.
                string log = null;
                try
                {
                    if (mainForm.IsConnected)
                    {
                        // Background refreshing on mainForm is paused while the report is fetched
                        // through the same Client. The refresh thread is aborted with a 3 second
                        // join and is restarted in finally whenever still connected, even if the
                        // query throws.
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            // Any error while stopping the timer or the thread is swallowed, so
                            // the fetch goes ahead regardless.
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
                    // The call runs on the UI thread, so the form stays blocked until it returns.
                    // It sends UTC bounds, the offset in hours and both checkbox flags.
                    objInfos =
                        Client.getTermoReport(MainForm.Login, objects, SinceDate.ToUniversalTime(), ToDate.ToUniversalTime(), utc_diff.TotalHours, showAlarmscheckBox.Checked, onlyWorkTimecheckBox.Checked);
                }
                catch (Exception ex)
                {
                    // Only the message is kept; objInfos keeps its empty list, which leads to the
                    // no-data message below.
                    log = ex.Message;
                }
                finally
                {
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        // A new background thread is created each time, because a thread that has
                        // finished or been aborted cannot be started again.
                        ThreadStart starter = new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new Thread(starter);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    // Closing in finally removes the wait form whether the fetch succeeded or
                    // threw.
                    wForm.Close();
                }
                // An empty result ends here, before the Prev* fields are stored, so the next click
                // queries again.
                if (objInfos.Count == 0)
                {
                    MessageBox.Show("Нет данных для отчета.\n" + log);
                    return;
                }
            }
            // These are stored only after a fetch returns data, or when the selection is
            // unchanged. generateReport reads PrevSinceDate and PrevToDate for the period line, so
            // they must be set before it is called.
            PrevSinceDate = SinceDate;
            PrevToDate = ToDate;
            // A plain reference is stored, which is enough because objects is a fresh list built
            // on every click.
            prev_obj = objects;
            // Hides the button, checkboxes and tree so the viewer fills the form. No code in this
            // form sets the panel visible again.
            this.tableLayoutPanel1.Visible = false;
            generateReport(objInfos); 
        }
        /// <summary>
        /// Fills the four tables of dataSet1 that the report binds to under the name "Base", then
        /// refreshes the viewer. The tables are never cleared here, so on a second run the objUids
        /// dedup only covers this call; an object row already in objTable from an earlier run
        /// breaks the unique constraint on nObjUidColumn and the error goes to MainForm.OnError.
        /// </summary>
        public void generateReport(List<fmTermoDayReportSensorInfo> data)
        {
            try
            {
                List<long> objUids = new List<long>();
                DataRow rowCompany = compDataTable.NewRow();
                // Both ends are local times in two-digit-year format, joined by " - ".
                rowCompany[compPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                string logoPath = MainForm.logoPath;
                string companyPath = MainForm.companyPath;
                // Only the first line of the company file is used as the name; an empty file keeps
                // the default. A missing file or logo throws and is reported by the catch below.
                string[] strs = System.IO.File.ReadAllLines(companyPath, System.Text.Encoding.Default);
                // A fallback name is used when the first line cannot be taken because the file has
                // no lines.
                string name = "ООО \"Пример\"";
                if (strs.Length > 0)
                    name = strs[0];
                // Image.FromFile keeps the logo file open for as long as the image lives.
                rowCompany[compLogoColumn] = System.Drawing.Image.FromFile(logoPath);
                rowCompany[compNameColumn] = name;
                compDataTable.Rows.Add(rowCompany);
                for (int i = 0; i < data.Count; i++)
                {
                    // The data holds one item per sensor and day, so an object appears many times;
                    // the list adds each object row only once per call.
                    if (!objUids.Contains(data[i].objUid))
                    {
                        DataRow rowObject = objTable.NewRow();
                        rowObject[nObjUidColumn] = data[i].objUid;
                        rowObject[nObjectNameColumn] = data[i].objName;
                        objTable.Rows.Add(rowObject);
                        objUids.Add(data[i].objUid);
                    }
                    DataRow row = dataTable.NewRow();
                    // The object row for this uid is added before this row, so the Relation1
                    // foreign key from Data to Objects finds its parent.
                    row[ObRelUidColumn] = data[i].objUid;                    
                    // 10000 and -1000 are treated as "no reading" markers for min and max and are
                    // shown as 0; the data item itself is changed in place.
                    if (data[i].min_temp == 10000) data[i].min_temp = 0;
                    if (data[i].max_temp == -1000) data[i].max_temp = 0;
                    // The Data columns are untyped strings, so the temperatures are stored as
                    // already formatted text.
                    row[maxTempColumn] = fmUtils.doubleToStr(data[i].max_temp);
                    row[minTempColumn] = fmUtils.doubleToStr(data[i].min_temp);
                    row[avgTempColumn] = fmUtils.doubleToStr(data[i].avg_temp);
                    // The key is the sensor uid followed by the day, e.g. uid 17 on 05.03.2024
                    // gives "1705.03.2024". It must be unique in dataTable and must match
                    // sensRelUidColumn exactly, since Relation2 links alarms to their day row
                    // through it.
                    row[sensUIdColumn] = data[i].sensorUid.ToString() + data[i].time.ToString("dd.MM.yyyy");
                    row[sensorNameColumn] = data[i].sensorName;
                    row[TimeColumn] = data[i].time.ToString("dd.MM.yyyy");                    
                    dataTable.Rows.Add(row);
                    // Reads the checkbox now, not as it was at fetch time. Alarm rows are added
                    // after their day row so the Relation2 foreign key finds the parent.
                    if (showAlarmscheckBox.Checked)
                    {
                        for (int j = 0; j < data[i].alarms.Count; j++)
                        {
                            DataRow alarmRow = alarmDataTable.NewRow();
                            // Built the same way as sensUIdColumn above, so each alarm hangs under
                            // its sensor's day row through Relation2.
                            alarmRow[sensRelUidColumn] = data[i].sensorUid.ToString() + data[i].time.ToString("dd.MM.yyyy");
                            alarmRow[alarmAddressColumn] = data[i].alarms[j].address;
                            // Only the time of day is kept, because the date already comes from
                            // the parent day row.
                            alarmRow[alarmStartColumn] = data[i].alarms[j].start.ToString("HH:mm:ss");
                            alarmRow[alarmStopColumn] = data[i].alarms[j].stop.ToString("HH:mm:ss");
                            alarmRow[alarmStartTempColumnColumn] = fmUtils.doubleToStr(data[i].alarms[j].start_temp);
                            alarmRow[alarmStopTempColumnColumn] = fmUtils.doubleToStr(data[i].alarms[j].stop_temp);
                            alarmDataTable.Rows.Add(alarmRow);
                        }
                    }                    
                }
                this.inlineReportSlot1.ReportName = "Отчет по температуре";
                // The report is rebuilt from the current contents of dataSet1.
                this.reportViewer1.RefreshReport();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
        
        /// <summary>
        /// Отмечает все вложенные узлы как отмеченные
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Setting Checked on a child raises AfterCheck again for that child, which has no
            // children here, so the recursion stops one level down.
            for (int i = 0; i < e.Node.Nodes.Count; i++) e.Node.Nodes[i].Checked = e.Node.Checked;
        }
        /// <summary>
        /// Formats a duration as days and hours:minutes, e.g. 02:03:04 becomes "02:03". If
        /// formatting throws, the error is reported and the full TimeSpan.ToString text is
        /// returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string tmp = ts.ToString();
            try
            {
                // Drops fractions of a second and removes the last three characters, ":ss". For
                // example 1.02:03:04 becomes "1д 02:03".
                ts = TimeSpan.FromSeconds((double)(int)ts.TotalSeconds);
                // After truncation there are no fractional seconds, so the only dot left is the
                // one after the day count.
                string oDays = ts.ToString().Replace(".","д ");//дд\.чч\:мм\:сс
                oDays = oDays.Remove(oDays.Length-3);
                tmp = oDays;                
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex);
            }
            return tmp;
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// components owns the report slot, the report manager and the export filters created with
        /// it, so they are disposed here with the form.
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
        /// Builds the layout and the schema of dataSet1. The Objects table has a unique uid, and
        /// the Data table has a unique sensor-day key and a foreign key to Objects. CompanyTable
        /// holds the name, logo and period, and alarmTable has a foreign key to Data. Relation1 and
        /// Relation2 link the tables for the report, and reportManager exposes dataSet1 under the
        /// name "Base". The report layout is loaded from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmTermoReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters8 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters9 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters10 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters11 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters12 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.CreateButton = new System.Windows.Forms.Button();
            this.showAlarmscheckBox = new System.Windows.Forms.CheckBox();
            this.onlyWorkTimecheckBox = new System.Windows.Forms.CheckBox();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.objTable = new System.Data.DataTable();
            this.nObjUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.TimeColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.minTempColumn = new System.Data.DataColumn();
            this.maxTempColumn = new System.Data.DataColumn();
            this.avgTempColumn = new System.Data.DataColumn();
            this.sensUIdColumn = new System.Data.DataColumn();
            this.sensorNameColumn = new System.Data.DataColumn();
            this.compDataTable = new System.Data.DataTable();
            this.compNameColumn = new System.Data.DataColumn();
            this.compLogoColumn = new System.Data.DataColumn();
            this.compPeriodColumn = new System.Data.DataColumn();
            this.alarmDataTable = new System.Data.DataTable();
            this.sensRelUidColumn = new System.Data.DataColumn();
            this.alarmStartColumn = new System.Data.DataColumn();
            this.alarmStopColumn = new System.Data.DataColumn();
            this.alarmStopTempColumnColumn = new System.Data.DataColumn();
            this.alarmStartTempColumnColumn = new System.Data.DataColumn();
            this.alarmAddressColumn = new System.Data.DataColumn();
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.alarmDataTable)).BeginInit();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(242, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(458, 609);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REGISTRATION_KEY}";
            this.reportViewer1.TabIndex = 11;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Continuous;
            // 
            // inlineReportSlot1
            // 
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 84F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(242, 609);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 237F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.showAlarmscheckBox, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.onlyWorkTimecheckBox, 0, 2);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 21F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(237, 78);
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
            // showAlarmscheckBox
            // 
            this.showAlarmscheckBox.AutoSize = true;
            this.showAlarmscheckBox.Checked = true;
            this.showAlarmscheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showAlarmscheckBox.Location = new System.Drawing.Point(3, 33);
            this.showAlarmscheckBox.Name = "showAlarmscheckBox";
            this.showAlarmscheckBox.Size = new System.Drawing.Size(147, 17);
            this.showAlarmscheckBox.TabIndex = 7;
            this.showAlarmscheckBox.Text = "Показывать нарушения";
            this.showAlarmscheckBox.UseVisualStyleBackColor = true;
            // 
            // onlyWorkTimecheckBox
            // 
            this.onlyWorkTimecheckBox.AutoSize = true;
            this.onlyWorkTimecheckBox.Location = new System.Drawing.Point(3, 57);
            this.onlyWorkTimecheckBox.Name = "onlyWorkTimecheckBox";
            this.onlyWorkTimecheckBox.Size = new System.Drawing.Size(198, 17);
            this.onlyWorkTimecheckBox.TabIndex = 8;
            this.onlyWorkTimecheckBox.Text = "Учитывать только рабочее время";
            this.onlyWorkTimecheckBox.UseVisualStyleBackColor = true;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 87);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(237, 519);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REGISTRATION_KEY}";
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "Objects", "Data", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, false),
            new System.Data.DataRelation("Relation2", "Data", "alarmTable", new string[] {
                        "sensUIdColumn"}, new string[] {
                        "sensRelUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.objTable,
            this.dataTable,
            this.compDataTable,
            this.alarmDataTable});
            // 
            // objTable
            // 
            this.objTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.nObjUidColumn,
            this.nObjectNameColumn});
            this.objTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "nObjUidColumn"}, false)});
            this.objTable.TableName = "Objects";
            // 
            // nObjUidColumn
            // 
            this.nObjUidColumn.ColumnName = "nObjUidColumn";
            this.nObjUidColumn.DataType = typeof(long);
            // 
            // nObjectNameColumn
            // 
            this.nObjectNameColumn.Caption = "nObjectNameColumn";
            this.nObjectNameColumn.ColumnName = "nObjectNameColumn";
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.TimeColumn,
            this.ObRelUidColumn,
            this.minTempColumn,
            this.maxTempColumn,
            this.avgTempColumn,
            this.sensUIdColumn,
            this.sensorNameColumn});
            this.dataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "Objects", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None),
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "sensUIdColumn"}, false)});
            this.dataTable.TableName = "Data";
            // 
            // TimeColumn
            // 
            this.TimeColumn.ColumnName = "TimeColumn";
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // minTempColumn
            // 
            this.minTempColumn.ColumnName = "minTempColumn";
            // 
            // maxTempColumn
            // 
            this.maxTempColumn.ColumnName = "maxTempColumn";
            // 
            // avgTempColumn
            // 
            this.avgTempColumn.ColumnName = "avgTempColumn";
            // 
            // sensUIdColumn
            // 
            this.sensUIdColumn.ColumnName = "sensUIdColumn";
            // 
            // sensorNameColumn
            // 
            this.sensorNameColumn.ColumnName = "sensorNameColumn";
            // 
            // compDataTable
            // 
            this.compDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.compNameColumn,
            this.compLogoColumn,
            this.compPeriodColumn});
            this.compDataTable.TableName = "CompanyTable";
            // 
            // compNameColumn
            // 
            this.compNameColumn.ColumnName = "compNameColumn";
            // 
            // compLogoColumn
            // 
            this.compLogoColumn.ColumnName = "compLogoColumn";
            this.compLogoColumn.DataType = typeof(object);
            // 
            // compPeriodColumn
            // 
            this.compPeriodColumn.ColumnName = "compPeriodColumn";
            // 
            // alarmDataTable
            // 
            this.alarmDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.sensRelUidColumn,
            this.alarmStartColumn,
            this.alarmStopColumn,
            this.alarmStopTempColumnColumn,
            this.alarmStartTempColumnColumn,
            this.alarmAddressColumn});
            this.alarmDataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation2", "Data", new string[] {
                        "sensUIdColumn"}, new string[] {
                        "sensRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.alarmDataTable.TableName = "alarmTable";
            // 
            // sensRelUidColumn
            // 
            this.sensRelUidColumn.ColumnName = "sensRelUidColumn";
            // 
            // alarmStartColumn
            // 
            this.alarmStartColumn.ColumnName = "alarmStartColumn";
            // 
            // alarmStopColumn
            // 
            this.alarmStopColumn.ColumnName = "alarmStopColumn";
            // 
            // alarmStopTempColumnColumn
            // 
            this.alarmStopTempColumnColumn.ColumnName = "alarmStopTempColumnColumn";
            // 
            // alarmStartTempColumnColumn
            // 
            this.alarmStartTempColumnColumn.ColumnName = "alarmStartTempColumnColumn";
            // 
            // alarmAddressColumn
            // 
            this.alarmAddressColumn.ColumnName = "alarmAddressColumn";
            this.emfExportFilter1.ExtraParameters = extraParameters6;
            this.csvExportFilter1.ExtraParameters = extraParameters7;
            this.excelExportFilter1.ExtraParameters = extraParameters8;
            this.excelXmlExportFilter1.ExtraParameters = extraParameters9;
            this.htmlExportFilter1.ExtraParameters = extraParameters10;
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Default;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Gif;
            this.htmlExportFilter1.InsertHyperLinks = false;
            this.rtfExportFilter1.ExtraParameters = extraParameters11;
            this.rtfExportFilter1.JpegQuality = 100;
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extraParameters12;
            this.pdfExportFilter1.ImageQuality = 100;
            // 
            // fmTermoReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 609);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmTermoReportForm";
            this.Text = "Отчет по температуре";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.alarmDataTable)).EndInit();
            this.ResumeLayout(false);

        }    
        #endregion
    }
}
