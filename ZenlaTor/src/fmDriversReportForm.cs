/*
 * Builds a drivers report for objects the user checks in a tree. The tree is built from the
 * groups, and the object selected in the main window's tree starts checked. CreateButton_Click
 * sends the request for the main window's period. During the request it pauses the main window's
 * ping timer, refresh timer and refresh thread, and restarts the ping timer and refresh thread
 * afterwards. generateReport fills two tables of a DataSet registered as report data source
 * "Base", whose template comes from the form's resources. The viewer then shows the report, and
 * exportReport writes the viewer's document to a file. The period printed in the report comes from
 * PrevSinceDate and PrevToDate, so they must be set before generateReport runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.View;

namespace ZenlaTor
{
    /// <summary>
    /// Drivers report (MainForm "drivers" menu): pick objects, fetch getDriversReport for the period
    /// of the main window and list every driver card read: card, driver, object, time, address and
    /// coordinates; export.
    /// </summary>
    public class fmDriversReportForm : Form
    {
        private fmObjectGroupsGroup Groups;
        private fmServer Client;
        private MainForm mainForm;

        /// <summary>
        /// Both stay DateTime.MinValue until CreateButton_Click succeeds, so a generateReport call
        /// made before that prints that minimum value as the period.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();

        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private TreeView ObjectsTreeView;
        private Button CreateButton;
        private ReportManager reportManager;
        private InlineReportSlot inlineReportSlot1;
        private ReportViewer reportViewer1;
        private PdfExportFilter pdfExportFilter1;
        private CsvExportFilter csvExportFilter1;
        private ExcelExportFilter excelExportFilter1;
        private HtmlExportFilter htmlExportFilter1;
        private RtfExportFilter rtfExportFilter1;
        /// <summary>
        /// Holds objTable and dataTable; their column order and types must match the Rows.Add calls
        /// in generateReport.
        /// </summary>
        private DataSet dataSet1;
        private DataTable objTable;
        private DataTable dataTable;

        /// <summary>
        /// client is only read and copied into the field; the ref does not let this form replace
        /// the caller's variable.
        /// </summary>
        public fmDriversReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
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
            FillObjectsTree();
        }

        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                fmObject check_node = null;
                // Pre-checks an object only when the main tree's selected node is an object, not a
                // group.
                if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag is fmObject)
                    check_node = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;

                foreach (fmObjectGroup group in Groups.Groups)
                {
                    // Groups with no objects get no node, and null entries inside a group are
                    // skipped.
                    if (group.fmObjects.Count == 0) continue;
                    TreeNode group_node = new TreeNode(group.Name);
                    group_node.Tag = group;
                    foreach (fmObject obj in group.fmObjects)
                    {
                        if (obj == null) continue;
                        TreeNode object_node = new TreeNode(obj.Name);
                        object_node.Tag = obj;
                        if (check_node != null && obj.Uid == check_node.Uid)
                            object_node.Checked = true;
                        group_node.Nodes.Add(object_node);
                    }
                    ObjectsTreeView.Nodes.Add(group_node);
                }
            }
            catch (Exception e)
            {
                // Errors are shown without stopping the form; a partly built tree is still sorted
                // and shown.
                MainForm.OnError(e, false);
            }
            ObjectsTreeView.Sort();
        }

        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checking or unchecking a group node copies its state to every child. Each child's
            // change raises AfterCheck again, but at level 1, so it goes no further. Unchecking a
            // single child leaves the group's box as it is.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                    node.Checked = e.Node.Checked;
            }
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<fmObject> selectedObjects = new List<fmObject>();
            // Only object nodes (level 1) are collected; a group's own checkbox adds nothing by
            // itself.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                        selectedObjects.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);

            if (selectedObjects.Count == 0)
            {
                MessageBox.Show("Не выбраны объекты для отчета.");
                return;
            }

            // The period comes from the main window in local time and is sent in UTC.
            DateTime givenTime = mainForm.getSinceTime();
            DateTime givenToTime = mainForm.getToTime();
            List<fmDriverReportInfo> data = null;

            WaitForm wf = new WaitForm();
            wf.Show(this);
            try
            {
                if (mainForm.IsConnected)
                {
                    // The ping and refresh timers are stopped and the refresh thread is aborted,
                    // with up to 3 s to end, so they do not run during the request; any error
                    // while stopping is ignored.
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
                data = Client.getDriversReport(MainForm.Login, selectedObjects, givenTime.ToUniversalTime(), givenToTime.ToUniversalTime());
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
                return;
            }
            finally
            {
                // This runs on failure as well, even though the catch returns, so the wait form
                // always closes and a new background refresh thread starts whenever the main
                // window is still connected.
                if (mainForm.IsConnected)
                {
                    mainForm.PingTimer.Enabled = true;
                    mainForm.r_thread = new Thread(new ThreadStart(mainForm.StartRefreshInfo));
                    mainForm.r_thread.IsBackground = true;
                    mainForm.r_thread.Start();
                }
                wf.Close();
            }

            // The period is stored only after a successful request, just before the report uses
            // it.
            PrevSinceDate = givenTime;
            PrevToDate = givenToTime;
            generateReport(data, selectedObjects);
        }

        /// <summary>
        /// One header row per object with the period, one data row per driver card read.
        /// </summary>
        public void generateReport(List<fmDriverReportInfo> data, List<fmObject> obj)
        {
            try
            {
                // Both tables are emptied first, so reports made one after another do not add up.
                objTable.Rows.Clear();
                dataTable.Rows.Clear();
                // Both ends use the format dd.MM.yy HH:mm in local time, and the same text is
                // repeated on every object row.
                string period = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                foreach (fmObject o in obj)
                    objTable.Rows.Add(o.Uid, o.Name, period);
                foreach (fmDriverReportInfo d in data)
                    dataTable.Rows.Add(d.objUid, d.objName, d.rfid, d.rfidName, d.time.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss"), d.addr, d.lat, d.lon);
                reportViewer1.RefreshReport();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        /// <summary>
        /// Exports the shown report to filename in the given format (pdf, excel, rtf, html, csv).
        /// </summary>
        public void exportReport(string filename, string repType)
        {
            // An unknown repType exports nothing and raises no error; a null repType throws at
            // ToLower.
            switch (repType.ToLower())
            {
                case "pdf": pdfExportFilter1.Export(reportViewer1.Document, filename, false); break;
                case "excel": excelExportFilter1.Export(reportViewer1.Document, filename, false); break;
                case "rtf": rtfExportFilter1.Export(reportViewer1.Document, filename, false); break;
                case "html": htmlExportFilter1.Export(reportViewer1.Document, filename, false); break;
                case "csv": csvExportFilter1.Export(reportViewer1.Document, filename, false); break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the two tables and registers the DataSet as "Base" for the inline report slot,
        /// whose template is read from resources. The viewer is added before the left-docked panel,
        /// so the panel takes its 230-pixel strip and the Fill-docked viewer takes the rest. In the
        /// panel, the tree takes all height except a 30-pixel row for the button.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(fmDriversReportForm));
            this.reportManager = new ReportManager(this.components);
            this.inlineReportSlot1 = new InlineReportSlot(this.components);
            this.pdfExportFilter1 = new PdfExportFilter(this.components);
            this.csvExportFilter1 = new CsvExportFilter(this.components);
            this.excelExportFilter1 = new ExcelExportFilter(this.components);
            this.htmlExportFilter1 = new HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new RtfExportFilter(this.components);
            this.dataSet1 = new DataSet();
            this.objTable = new DataTable("Objects");
            this.dataTable = new DataTable("Data");
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.ObjectsTreeView = new TreeView();
            this.CreateButton = new Button();
            this.reportViewer1 = new ReportViewer();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();

            this.objTable.Columns.Add("nObjUidColumn", typeof(long)).Caption = "Id";
            this.objTable.Columns.Add("nObjectNameColumn").Caption = "Объект";
            this.objTable.Columns.Add("nPeriodColumn").Caption = "Период";
            this.dataTable.Columns.Add("ObjUidColumn", typeof(long)).Caption = "Id";
            this.dataTable.Columns.Add("ObjNameColumn").Caption = "Объект";
            this.dataTable.Columns.Add("RfidColumn", typeof(long)).Caption = "Карта";
            this.dataTable.Columns.Add("DriverColumn").Caption = "Водитель";
            this.dataTable.Columns.Add("TimeColumn").Caption = "Время";
            this.dataTable.Columns.Add("AddrColumn").Caption = "Адрес";
            this.dataTable.Columns.Add("LatColumn", typeof(double)).Caption = "Широта";
            this.dataTable.Columns.Add("LonColumn", typeof(double)).Caption = "Долгота";
            this.dataSet1.DataSetName = "dataSet1";
            this.dataSet1.Tables.AddRange(new DataTable[] { this.objTable, this.dataTable });

            this.reportManager.DataSources = new ObjectPointerCollection(new string[] { "Base" }, new object[] { this.dataSet1 });
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new ReportSlot[] { this.inlineReportSlot1 });
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");

            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.CreateButton, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Left;
            this.tableLayoutPanel1.Width = 230;
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = DockStyle.Fill;
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.AfterCheck += new TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Text = "Создать";
            this.CreateButton.Click += new EventHandler(this.CreateButton_Click);
            this.reportViewer1.Dock = DockStyle.Fill;
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Source = this.inlineReportSlot1;

            this.ClientSize = new Size(752, 374);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "fmDriversReportForm";
            this.Text = "Отчет по водителям";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
