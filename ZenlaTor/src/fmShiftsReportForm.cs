/*
 * Builds a per-shift report for the objects the user ticks in a group/object tree and shows it in
 * an embedded report viewer. On load the window registers export adapters and fills the tree from
 * the object groups. The create button collects the ticked objects and reads the period from the
 * main window. It asks the server for shift data only when the period or the object set changed
 * since the last build, pausing the main window's ping timer and refresh thread around the
 * request. It then fills three linked tables (objects, days, shifts) in the data set the report
 * reads and refreshes the viewer. The last period, object list and server result are kept in
 * fields between clicks, and they decide whether a new request is needed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Left side holds the create button and the checkable object tree. The rest of the window is
    /// the report viewer, which renders inlineReportSlot1 from dataSet1.
    /// </summary>
    public class fmShiftsReportForm : Form
    {
        #region Member Variables
        /// <summary>
        /// Docked to fill the window, so it takes the full width once the left panel is hidden
        /// after a build.
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        /// <summary>
        /// Publishes dataSet1 to the report under the data source name "Base" and owns the single
        /// report slot.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Holds the three report tables, chained Objects to Data through Relation1 and Data to
        /// shiftsData through Relation2.
        /// </summary>
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// Table "Objects": one row per ticked object, with a unique constraint on nObjUidColumn.
        /// </summary>
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nCompanyLogoColumn;
        private System.Data.DataColumn nTotalDistColumn1;
        private System.Data.DataColumn nTotalRunColumn;
        private System.Data.DataColumn nTotalStopColumn;
        private System.Data.DataColumn nTotalSpeedColumn;
        private System.Data.DataColumn nTotalMotoColumn;
        /// <summary>
        /// Table "Data": one row per entry returned by the server. A foreign key on ObRelUidColumn
        /// points at Objects, and shiftsRelUidColumn is unique.
        /// </summary>
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn DistColumn;
        private System.Data.DataColumn RunColumn;
        private System.Data.DataColumn ParkColumn;
        private System.Data.DataColumn FuelColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataColumn MotoColumn;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;

        private DataColumn zaprColumn;
        private DataColumn slivColumn;
        private DataColumn startFuelColumn;
        private DataColumn stopFuelColumn;
        private DataColumn dopDeviceTimeColumn;
        private DataColumn shiftsRelUidColumn;

        /// <summary>
        /// Table "shiftsData": per-shift rows, each tied by a foreign key on shiftRelUidColumn to
        /// one Data row.
        /// </summary>
        private DataTable shiftsDataTable;
        private DataColumn shiftRelUidColumn;
        private DataColumn shiftNameColumn;
        private DataColumn shiftDistColumn;
        private DataColumn shiftFuelColumn;
        private DataColumn shiftMotoHoursColumn;
        private DataColumn shiftRunColumn;
        private DataColumn shiftParkColumn;
        private DataColumn shiftZaprColumn;
        private DataColumn shiftSlivColumn;
        private DataColumn shiftStartFuelColumn;
        private DataColumn shiftStopFuelColumn;
        private DataColumn shiftDopDeviceTimeColumn;
        private DataColumn startTimeColumn;
        private DataColumn stopTimeColumn;
        private DataColumn shiftStartColumn;
        private DataColumn shiftStopColumn;
        private DataColumn holostMotoColumn;
        private DataColumn shiftHolostMotoColumn;
        #endregion

        #region My Member variables and functions
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Period of the last successful build, in local time. The default value together with the
        /// empty prev_obj makes the first click with any ticked object always query the server.
        /// </summary>
        public DateTime PrevSinceDate = default(DateTime);
        public DateTime PrevToDate = default(DateTime);

        /// <summary>
        /// Last server result. It is reused as is when a click repeats the previous period and
        /// object set.
        /// </summary>
        List<fmShiftDaysReportInfo> data1 = new List<fmShiftDaysReportInfo>();
        /// <summary>
        /// Objects of the last build, compared by Uid only.
        /// </summary>
        List<fmObject> prev_obj = new List<fmObject>();

        fmObjectGroupsGroup Groups;
        fmServer Client;
        MainForm mainForm;

        /// <summary>
        /// Keeps the object groups, the server client and the main window. The main window supplies
        /// the period, the connection state and the refresh timers and thread.
        /// </summary>
        public fmShiftsReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            // Runs first so the tree, viewer and tables exist before any field is used.
            InitializeComponent();
            Groups = groups;
            // Only the current reference is copied. A later reassignment of the caller's variable
            // through the ref argument is not seen here.
            Client = client;
            mainForm = main;
        }
        #endregion

        /// <summary>
        /// The container disposes the components built with this.components: the report manager,
        /// the report slot and the seven export filters.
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
        /// Builds the layout, the report components and the table schema. Tables are wrapped in
        /// BeginInit and EndInit so the relations and constraints, which name tables and columns as
        /// strings, resolve once all names are set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmShiftsReportForm));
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
            this.objTable = new System.Data.DataTable();
            this.nObjUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            this.nTotalDistColumn1 = new System.Data.DataColumn();
            this.nTotalRunColumn = new System.Data.DataColumn();
            this.nTotalStopColumn = new System.Data.DataColumn();
            this.nTotalSpeedColumn = new System.Data.DataColumn();
            this.nTotalMotoColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.TimeColumn = new System.Data.DataColumn();
            this.DistColumn = new System.Data.DataColumn();
            this.RunColumn = new System.Data.DataColumn();
            this.ParkColumn = new System.Data.DataColumn();
            this.FuelColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.MotoColumn = new System.Data.DataColumn();
            this.zaprColumn = new System.Data.DataColumn();
            this.slivColumn = new System.Data.DataColumn();
            this.startFuelColumn = new System.Data.DataColumn();
            this.stopFuelColumn = new System.Data.DataColumn();
            this.dopDeviceTimeColumn = new System.Data.DataColumn();
            this.shiftsRelUidColumn = new System.Data.DataColumn();
            this.startTimeColumn = new System.Data.DataColumn();
            this.stopTimeColumn = new System.Data.DataColumn();
            this.holostMotoColumn = new System.Data.DataColumn();
            this.shiftsDataTable = new System.Data.DataTable();
            this.shiftRelUidColumn = new System.Data.DataColumn();
            this.shiftNameColumn = new System.Data.DataColumn();
            this.shiftDistColumn = new System.Data.DataColumn();
            this.shiftFuelColumn = new System.Data.DataColumn();
            this.shiftMotoHoursColumn = new System.Data.DataColumn();
            this.shiftRunColumn = new System.Data.DataColumn();
            this.shiftParkColumn = new System.Data.DataColumn();
            this.shiftZaprColumn = new System.Data.DataColumn();
            this.shiftSlivColumn = new System.Data.DataColumn();
            this.shiftStartFuelColumn = new System.Data.DataColumn();
            this.shiftStopFuelColumn = new System.Data.DataColumn();
            this.shiftDopDeviceTimeColumn = new System.Data.DataColumn();
            this.shiftStartColumn = new System.Data.DataColumn();
            this.shiftStopColumn = new System.Data.DataColumn();
            this.shiftHolostMotoColumn = new System.Data.DataColumn();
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
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.shiftsDataTable)).BeginInit();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(222, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(507, 516);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REPORTING_REG_KEY_PLACEHOLDER}";
            this.reportViewer1.TabIndex = 11;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.WholePage;
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 222F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(222, 516);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 39);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(216, 474);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(216, 30);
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
            "Base"}, new object[] {
            this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REPORTING_REG_KEY_PLACEHOLDER}";
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "Objects", "Data", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, false),
            new System.Data.DataRelation("Relation2", "Data", "shiftsData", new string[] {
                        "shiftsRelUidColumn"}, new string[] {
                        "shiftRelUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.objTable,
            this.dataTable,
            this.shiftsDataTable});
            // 
            // objTable
            // 
            this.objTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.nObjUidColumn,
            this.nObjectNameColumn,
            this.nPeriodColumn,
            this.nCompanyNameColumn,
            this.nCompanyLogoColumn,
            this.nTotalDistColumn1,
            this.nTotalRunColumn,
            this.nTotalStopColumn,
            this.nTotalSpeedColumn,
            this.nTotalMotoColumn});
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
            // nPeriodColumn
            // 
            this.nPeriodColumn.ColumnName = "nPeriodColumn";
            // 
            // nCompanyNameColumn
            // 
            this.nCompanyNameColumn.ColumnName = "nCompanyNameColumn";
            // 
            // nCompanyLogoColumn
            // 
            this.nCompanyLogoColumn.ColumnName = "nCompanyLogoColumn";
            this.nCompanyLogoColumn.DataType = typeof(object);
            // 
            // nTotalDistColumn1
            // 
            this.nTotalDistColumn1.ColumnName = "nTotalDistColumn1";
            this.nTotalDistColumn1.DataType = typeof(double);
            // 
            // nTotalRunColumn
            // 
            this.nTotalRunColumn.ColumnName = "nTotalRunColumn";
            // 
            // nTotalStopColumn
            // 
            this.nTotalStopColumn.ColumnName = "nTotalStopColumn";
            // 
            // nTotalSpeedColumn
            // 
            this.nTotalSpeedColumn.ColumnName = "nTotalSpeedColumn";
            this.nTotalSpeedColumn.DataType = typeof(double);
            // 
            // nTotalMotoColumn
            // 
            this.nTotalMotoColumn.ColumnName = "nTotalMotoColumn";
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.TimeColumn,
            this.DistColumn,
            this.RunColumn,
            this.ParkColumn,
            this.FuelColumn,
            this.ObRelUidColumn,
            this.MotoColumn,
            this.zaprColumn,
            this.slivColumn,
            this.startFuelColumn,
            this.stopFuelColumn,
            this.dopDeviceTimeColumn,
            this.shiftsRelUidColumn,
            this.startTimeColumn,
            this.stopTimeColumn,
            this.holostMotoColumn});
            this.dataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "Objects", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None),
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "shiftsRelUidColumn"}, false)});
            this.dataTable.TableName = "Data";
            // 
            // TimeColumn
            // 
            this.TimeColumn.ColumnName = "TimeColumn";
            // 
            // DistColumn
            // 
            this.DistColumn.ColumnName = "DistColumn";
            this.DistColumn.DataType = typeof(double);
            // 
            // RunColumn
            // 
            this.RunColumn.ColumnName = "RunColumn";
            // 
            // ParkColumn
            // 
            this.ParkColumn.ColumnName = "ParkColumn";
            // 
            // FuelColumn
            // 
            this.FuelColumn.ColumnName = "FuelColumn";
            this.FuelColumn.DataType = typeof(double);
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // MotoColumn
            // 
            this.MotoColumn.ColumnName = "MotoColumn";
            // 
            // zaprColumn
            // 
            this.zaprColumn.ColumnName = "zaprColumn";
            this.zaprColumn.DataType = typeof(double);
            // 
            // slivColumn
            // 
            this.slivColumn.ColumnName = "slivColumn";
            this.slivColumn.DataType = typeof(double);
            // 
            // startFuelColumn
            // 
            this.startFuelColumn.Caption = "startFuelColumn";
            this.startFuelColumn.ColumnName = "startFuelColumn";
            this.startFuelColumn.DataType = typeof(double);
            // 
            // stopFuelColumn
            // 
            this.stopFuelColumn.ColumnName = "stopFuelColumn";
            this.stopFuelColumn.DataType = typeof(double);
            // 
            // dopDeviceTimeColumn
            // 
            this.dopDeviceTimeColumn.ColumnName = "dopDeviceTimeColumn";
            // 
            // shiftsRelUidColumn
            // 
            this.shiftsRelUidColumn.ColumnName = "shiftsRelUidColumn";
            this.shiftsRelUidColumn.DataType = typeof(int);
            // 
            // startTimeColumn
            // 
            this.startTimeColumn.ColumnName = "startTimeColumn";
            // 
            // stopTimeColumn
            // 
            this.stopTimeColumn.ColumnName = "stopTimeColumn";
            // 
            // holostMotoColumn
            // 
            this.holostMotoColumn.ColumnName = "holostMotoColumn";
            // 
            // shiftsDataTable
            // 
            this.shiftsDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.shiftRelUidColumn,
            this.shiftNameColumn,
            this.shiftDistColumn,
            this.shiftFuelColumn,
            this.shiftMotoHoursColumn,
            this.shiftRunColumn,
            this.shiftParkColumn,
            this.shiftZaprColumn,
            this.shiftSlivColumn,
            this.shiftStartFuelColumn,
            this.shiftStopFuelColumn,
            this.shiftDopDeviceTimeColumn,
            this.shiftStartColumn,
            this.shiftStopColumn,
            this.shiftHolostMotoColumn});
            this.shiftsDataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation2", "Data", new string[] {
                        "shiftsRelUidColumn"}, new string[] {
                        "shiftRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.shiftsDataTable.TableName = "shiftsData";
            // 
            // shiftRelUidColumn
            // 
            this.shiftRelUidColumn.ColumnName = "shiftRelUidColumn";
            this.shiftRelUidColumn.DataType = typeof(int);
            // 
            // shiftNameColumn
            // 
            this.shiftNameColumn.ColumnName = "shiftNameColumn";
            // 
            // shiftDistColumn
            // 
            this.shiftDistColumn.ColumnName = "shiftDistColumn";
            this.shiftDistColumn.DataType = typeof(double);
            // 
            // shiftFuelColumn
            // 
            this.shiftFuelColumn.ColumnName = "shiftFuelColumn";
            this.shiftFuelColumn.DataType = typeof(double);
            // 
            // shiftMotoHoursColumn
            // 
            this.shiftMotoHoursColumn.ColumnName = "shiftMotoHoursColumn";
            // 
            // shiftRunColumn
            // 
            this.shiftRunColumn.ColumnName = "shiftRunColumn";
            // 
            // shiftParkColumn
            // 
            this.shiftParkColumn.ColumnName = "shiftParkColumn";
            // 
            // shiftZaprColumn
            // 
            this.shiftZaprColumn.ColumnName = "shiftZaprColumn";
            this.shiftZaprColumn.DataType = typeof(double);
            // 
            // shiftSlivColumn
            // 
            this.shiftSlivColumn.ColumnName = "shiftSlivColumn";
            this.shiftSlivColumn.DataType = typeof(double);
            // 
            // shiftStartFuelColumn
            // 
            this.shiftStartFuelColumn.ColumnName = "shiftStartFuelColumn";
            this.shiftStartFuelColumn.DataType = typeof(double);
            // 
            // shiftStopFuelColumn
            // 
            this.shiftStopFuelColumn.ColumnName = "shiftStopFuelColumn";
            this.shiftStopFuelColumn.DataType = typeof(double);
            // 
            // shiftDopDeviceTimeColumn
            // 
            this.shiftDopDeviceTimeColumn.ColumnName = "shiftDopDeviceTimeColumn";
            // 
            // shiftStartColumn
            // 
            this.shiftStartColumn.ColumnName = "shiftStartColumn";
            // 
            // shiftStopColumn
            // 
            this.shiftStopColumn.ColumnName = "shiftStopColumn";
            // 
            // shiftHolostMotoColumn
            // 
            this.shiftHolostMotoColumn.ColumnName = "shiftHolostMotoColumn";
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.WithLosses;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Jpeg;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // fmShiftsReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(729, 516);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmShiftsReportForm";
            this.Text = "Отчет по сменам";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.shiftsDataTable)).EndInit();
            this.ResumeLayout(false);
        }

        #region My functions
        /// <summary>
        /// Builds a two-level tree of groups and their objects, each with a tooltip. It is called
        /// from OnLoad.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                // Clearing first lets the method rebuild the tree from scratch.
                ObjectsTreeView.Nodes.Clear();
                int i = 0;
                TreeNode groupNode;
                TreeNode objectNode;
                // Stays null when the main window has no selected object, and then nothing is
                // pre-ticked or expanded.
                fmObject obj = null;
                try
                {
                    // The object selected in the main window, if any, starts ticked and its group
                    // starts expanded. Any error while reading that selection is ignored.
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        obj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { }
                // Groups are added in list order here, and the Sort call at the end then orders
                // nodes by their text.
                foreach(fmObjectGroup group in Groups.Groups)
                {
                    groupNode = new TreeNode(group.Name);
                    groupNode.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", 
                                        group.Name, group.fmObjects.Count);
                    // Tag keeps the group so its node can be told apart from object nodes, which
                    // carry an fmObject.
                    groupNode.Tag = group;
                    groupNode.ImageIndex = -1;
                    foreach(fmObject o in group.fmObjects)
                    {
                        if (o == null)
                            continue;
                        objectNode = new TreeNode(o.Name);
                        objectNode.ToolTipText = "Объект " + o.Name + "\nId: " + o.Uid.ToString() +
                                            "\nТелефон: " + o.Phone +
                                            "\nIMEI: " + o.IMEI +
                                            "\nОписание: " + o.Description +
                                            "\nЧисло датчиков: " + o.Sensors.Count.ToString();
                        // CreateButton_Click casts this Tag back to fmObject, so second-level
                        // nodes must always carry one.
                        objectNode.Tag = o;
                        // Matching is by Uid, so the pre-selection works even if the main window
                        // holds a different instance of the same object.
                        if (obj != null && o.Uid == obj.Uid)
                            objectNode.Checked = true;
                        groupNode.Nodes.Add(objectNode);
                    }
                    // Groups whose objects are all null are not added to the tree.
                    if (groupNode.Nodes.Count > 0)
                        ObjectsTreeView.Nodes.Add(groupNode);
                    // Expanding is checked for every group, including one that was skipped above
                    // for having no objects.
                    if (obj != null && group.Uid == obj.GroupId)
                        groupNode.Expand();
                    i++;
                }
            }
            catch (Exception e)
            {
                MainForm.OnError(e, false);
            }
            // Sorting runs even after an error while filling, so a partly filled tree is still
            // ordered.
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Compares two object lists by Uid regardless of order, by sorting copies of the Uids.
        /// Lists of different length are never equal, so a repeated object counts.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            // Example: Uids [5, 2] against [2, 5] sort to [2, 5] on both sides and compare equal.
            // [5, 5] against [5, 2] differ at the second place and return false.
            List<long> idl1 = new List<long>();
            List<long> idl2 = new List<long>();
            // Checking length first also keeps the paired loop below from indexing past the
            // shorter list.
            if (objects.Count != otherObjects.Count)
                return false;
            for(int i = 0; i < objects.Count; i++)
            {
                idl1.Add(objects[i].Uid);
                idl2.Add(otherObjects[i].Uid);
            }
            idl1.Sort();
            idl2.Sort();
            bool ret = true;

            for(int i = 0; i < idl1.Count; i++)
                if (idl1[i] != idl2[i])
                {
                    ret = false;
                    break;
                }
            return ret;
        }

        /// <summary>
        /// Flow: collect ticked objects, decide whether the cached data is still valid, fetch if
        /// not, then store the new period and objects and fill the report.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<fmObject> objects = new List<fmObject>();
            // Only the second tree level holds objects. Group nodes themselves are never
            // collected.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        objects.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            }
            // With nothing ticked, the button does nothing.
            if (objects.Count == 0)
                return;

            // Both bounds come from the main window as local times. They are converted to UTC only
            // for the request.
            DateTime sinceTime = mainForm.getSinceTime();
            DateTime toTime = mainForm.getToTime();

            // The server is queried only when the period or the set of ticked objects changed
            // since the last build. Otherwise the cached data1 is reused.
            if(PrevSinceDate!=sinceTime || PrevToDate!=toTime || !equalsObjectsList(objects,prev_obj))
            {
                // This is the local UTC offset at the start of the period, sent to the server in
                // hours. At UTC+3 it is 3.0. Both period ends are converted to UTC before the
                // request.
                TimeSpan tz = sinceTime - sinceTime.ToUniversalTime();

                // Modeless wait window owned by this form. It is closed in the finally block
                // whether or not the request fails.
                WaitForm waitForm = new WaitForm();
                waitForm.Show(this);
                // The error text is kept and shown only after the finally block has restarted the
                // main window's work and closed the wait window.
                string err = null;
                try
                {
                    // While connected, the ping timer and the background refresh thread are
                    // stopped for the duration of the report request. Failures while stopping them
                    // are ignored.
                    if (mainForm.IsConnected)
                    {
                        // The refresh timer is switched off here, while the finally block restarts
                        // refreshing by starting a new StartRefreshInfo thread.
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null) mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                mainForm.r_thread.Abort();
                                // Waits at most 3000 ms for the aborted thread before dropping the
                                // reference.
                                mainForm.r_thread.Join(3 * 1000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch { };
                    }
                    // Sends the login, the ticked objects, the UTC bounds and the offset in hours.
                    // A successful reply replaces data1.
                    data1 = Client.getShiftsReport(MainForm.Login, objects, sinceTime.ToUniversalTime(), toTime.ToUniversalTime(), tz.TotalHours);
                }
                catch (Exception ex)
                {
                    err = ex.Message;
                }
                finally
                {
                    // Connection state is read again, so refreshing restarts only if the main
                    // window is still connected after the request.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        System.Threading.ThreadStart job = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new System.Threading.Thread(job);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    waitForm.Close();
                }
                if (err != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + err);
                    // Returning before the Prev fields are updated means the next click with the
                    // same choice queries the server again.
                    return;
                }
            }
            // The period and object list are stored before generateReport because the period
            // column text is built from PrevSinceDate and PrevToDate.
            PrevSinceDate = sinceTime;
            PrevToDate = toTime;
            // The list is built anew on every click, so keeping the reference does not tie it to
            // later selections.
            prev_obj = objects;
            // Hiding the left panel lets the fill-docked viewer use the whole window.
            tableLayoutPanel1.Visible = false;
            generateReport(data1, objects);
        }

        /// <summary>
        /// Fills the Objects, Data and shiftsData tables from the server result and refreshes the
        /// viewer. Any exception is passed to MainForm.OnError.
        /// </summary>
        public void generateReport(List<fmShiftDaysReportInfo> data, List<fmObject> obj)
        {
            // Objects rows are added before Data rows because the foreign key on Data rejects a
            // row whose object Uid is not yet in Objects.
            try
            {
                for (int i = 0; i < obj.Count; i++)
                {
                    DataRow row = objTable.NewRow();
                    row[nObjUidColumn] = obj[i].Uid;
                    row[nObjectNameColumn] = obj[i].Name;
                    // The period text shows the stored bounds in local time, as "dd.MM.yy HH:mm -
                    // dd.MM.yy HH:mm".
                    row[nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                    // Both paths are static settings of MainForm.
                    string logopath = MainForm.logoPath;
                    string companypath = MainForm.companyPath;
                    // The first line of the company file is used as the company name. If the file
                    // is empty, the fixed name below is kept. The file and the logo are read again
                    // for every object row.
                    string[] fileText = System.IO.File.ReadAllLines(companypath, System.Text.Encoding.Default);
                    string companyName = "ООО \"Пример-Сервис\"";
                    if (fileText.Length > 0)
                        companyName = fileText[0];
                    // A missing logo or company file throws here, and the outer catch then ends
                    // the whole build, so no day or shift rows are added.
                    row[nCompanyLogoColumn] = Image.FromFile(logopath);
                    row[nCompanyNameColumn] = companyName;
                    objTable.Rows.Add(row);
                }

                // Row key for the Data to shiftsData link. It starts at zero for each
                // generateReport call.
                int sftRelUid = 0;
                // Every server entry needs an Objects row for its objUid, or adding it fails the
                // Relation1 foreign key.
                for (int i = 0; i < data.Count; i++)
                {
                    DataRow row = dataTable.NewRow();
                    // The Uid links this day row to its object row through Relation1.
                    row[ObRelUidColumn] = data[i].objUid;
                    // The label is the shift name and, on a second line, the day with its full
                    // month name.
                    row[TimeColumn] = data[i].shiftName + "\r\n" + data[i].day.ToString("dd MMMM");
                    // Distance and fuel stay as raw doubles, since these columns are typed double.
                    // Times are turned into text by timeSpanToStr.
                    row[DistColumn] = (data[i].dist);
                    row[FuelColumn] = (data[i].fuel);
                    row[startFuelColumn] = data[i].start_fuel;
                    row[stopFuelColumn] = data[i].stop_fuel;
                    row[MotoColumn] = timeSpanToStr(data[i].motohours);
                    // Idle engine time is engine hours minus driving time, floored at zero. For
                    // example, 5:00 engine and 3:20 driving gives 1:40. Driving of 6:00 against
                    // 5:00 engine gives 0:00 rather than a negative span.
                    TimeSpan holostTime = data[i].motohours - data[i].run_time;
                    if (holostTime < new TimeSpan(0, 0, 0))
                        holostTime = new TimeSpan(0, 0, 0);
                    row[holostMotoColumn] = timeSpanToStr(holostTime);
                    row[RunColumn] = timeSpanToStr(data[i].run_time);
                    row[ParkColumn] = timeSpanToStr(data[i].park_time);
                    // Fuel added and fuel drained are copied unchanged into double columns.
                    row[zaprColumn] = data[i].zapr;
                    row[slivColumn] = data[i].sliv;
                    row[startFuelColumn] = data[i].start_fuel;
                    row[stopFuelColumn] = data[i].stop_fuel;
                    // A start or stop time equal to DateTime.MinValue means no value, and the time
                    // cell is left empty.
                    if (data[i].startRunTime.ToUniversalTime() != DateTime.MinValue)
                        row[startTimeColumn] = data[i].startRunTime.ToString("HH:mm");
                    if (data[i].stopRunTime.ToUniversalTime() != DateTime.MinValue)
                        row[stopTimeColumn] = data[i].stopRunTime.ToString("HH:mm");
                    // Extra-device time arrives as fractional hours. For example, 1.5 becomes
                    // "01:30".
                    row[dopDeviceTimeColumn] = timeSpanToStr(TimeSpan.FromHours(data[i].dopDevice_time));
                    // This key ties the day row to its shift rows through Relation2. The Data
                    // table has a unique constraint on it, so each day row needs its own value.
                    // That is why the counter is incremented once per day row, after its shifts
                    // are added.
                    row[shiftsRelUidColumn] = sftRelUid;
                    // The day row is added before its shift rows, because the Relation2 foreign
                    // key on shiftsData needs this key to exist first.
                    dataTable.Rows.Add(row);

                    // A day with no shifts still gets its key and the counter still advances.
                    for (int j = 0; j < data[i].shifts.Count; j++)
                    {
                        DataRow r2 = shiftsDataTable.NewRow();
                        // Uses the same counter value as the day row just added, so these shifts
                        // show under that day.
                        r2[shiftRelUidColumn] = sftRelUid;
                        r2[shiftNameColumn] = data[i].shifts[j].shiftName;
                        r2[shiftDistColumn] = data[i].shifts[j].dist;
                        r2[shiftFuelColumn] = data[i].shifts[j].fuel;
                        r2[shiftStartFuelColumn] = data[i].shifts[j].start_fuel;
                        r2[shiftStopFuelColumn] = data[i].shifts[j].stop_fuel;
                        r2[shiftMotoHoursColumn] = timeSpanToStr(data[i].shifts[j].motohours);
                        // Same idle-time rule as the day row: engine hours minus driving time per
                        // shift, clamped so it never goes below zero.
                        TimeSpan r2HolostTime = data[i].shifts[j].motohours - data[i].shifts[j].run_time;
                        if (r2HolostTime < new TimeSpan(0, 0, 0))
                            r2HolostTime = new TimeSpan(0, 0, 0);
                        r2[shiftHolostMotoColumn] = timeSpanToStr(r2HolostTime);
                        r2[shiftRunColumn] = timeSpanToStr(data[i].shifts[j].run_time);
                        r2[shiftParkColumn] = timeSpanToStr(data[i].shifts[j].park_time);
                        r2[shiftZaprColumn] = data[i].shifts[j].zapr;
                        r2[shiftSlivColumn] = data[i].shifts[j].sliv;
                        // Shift start and stop times are written as they come, without the
                        // empty-value check used for the day row.
                        r2[shiftStartColumn] = data[i].shifts[j].startRunTime.ToString("HH:mm");
                        r2[shiftStopColumn] = data[i].shifts[j].stopRunTime.ToString("HH:mm");
                        r2[shiftDopDeviceTimeColumn] = timeSpanToStr(TimeSpan.FromHours(data[i].shifts[j].dopDevice_time));
                        shiftsDataTable.Rows.Add(r2);
                    }
                    sftRelUid++;
                }
                // Re-renders the report from the tables just filled.
                reportViewer1.RefreshReport();
            }
            catch (Exception e)
            {
                // Any failure in filling or rendering ends up here, reported with the true flag,
                // unlike the false flag used in the tree and formatting helpers.
                MainForm.OnError(e, true);
            }
        }

        /// <summary>
        /// Only group nodes react to a change of their own check state.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Ticking a group node ticks or unticks all its objects. The child changes raise
            // AfterCheck again at level 1, which does nothing here, so there is no recursion.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        private string timeSpanToStr(TimeSpan ts)
        {
            // If formatting throws, the untrimmed TimeSpan text is returned instead.
            string str = ts.ToString();
            try
            {
                // Truncates to whole seconds so the default TimeSpan text has no fraction part.
                // The only '.' left is then the day separator, which becomes "д ". The last three
                // characters, ":ss", are cut off. For example, 1.02:30:45.7 gives "1д 02:30" and
                // 00:45:10 gives "00:45".
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                string s = ts.ToString().Replace(".", "д ");
                s = s.Remove(s.Length - 3);
                str = s;
            }
            catch (Exception e)
            {
                MainForm.OnError(e, false);
            }
            return str;
        }
        #endregion

        #region Overrides
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The window takes its icon from the main window's shared icon.
            Icon = MainForm.formIcon;

            // Custom text box adapters are registered for the PDF, Excel, HTML and RTF exporters
            // before the report can be exported.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));

            // The tree is built only at load, from the groups passed to the constructor.
            FillObjectsTree();
        }
        #endregion
    }
}
