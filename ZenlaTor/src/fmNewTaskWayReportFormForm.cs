/*
 * Lets the user tick objects, grouped in a tree, and turns the server's task report for those
 * objects and the main form's current period into rows of related DataTables. An inline report
 * template reads these tables and shows them in the viewer. OnLoad registers the export adapters
 * and builds the tree, and AfterCheck copies a group's tick state to its objects.
 * CreateButton_Click collects the ticked objects and compares the period and the object set with
 * the last successful request, querying the server only when something changed; it pauses the main
 * form's timers and refresh thread during the blocking call. generateReport then fills the tables
 * object by object, builds per-group violation counts and shares from the collected alarms, and
 * refreshes the viewer. PrevSinceDate, PrevToDate and prev_obj carry the last successful request
 * between clicks, and totalInfo and groupInfo pass per-object results into the group breakdown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Rendering;
using PerpetuumSoft.Reporting.Document;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Framework;
using System.Data;
using System.Drawing;
using System.IO;

namespace ZenlaTor
{
    public class fmNewTaskWayReportFormForm : Form
    {
        /// <summary>
        /// Per-object running totals built while filling task rows, with the task alarms kept for
        /// the group breakdown.
        /// </summary>
        private class fmObjectTotalInfo
        {
            /// <summary>
            /// Uid of the object these totals belong to; the group breakdown uses it to look the
            /// object up in each group.
            /// </summary>
            public long objUid = 0;
            public int taskCount = 0;
            public double fuel = 0;
            public double dist = 0;
            /// <summary>
            /// Holds only tasks whose real start and stop are both set, so it can be smaller than
            /// the sum of all task windows.
            /// </summary>
            public TimeSpan totalTime = new TimeSpan();
            public TimeSpan totalMotoHour = new TimeSpan();
            public int alarmCount = 0;
            public int sensorCount = 0;
            /// <summary>
            /// Holds only alarms flagged as task alarms; the group breakdown later searches their
            /// texts for violation phrases.
            /// </summary>
            public List<fmAlarms> alarms = new List<fmAlarms>();
        }

        /// <summary>
        /// Per-group counts of each violation category found in alarm texts.
        /// </summary>
        private class fmGroupsTotalInfo
        {
            public string name;
            /// <summary>
            /// Each counter becomes a pair of columns in groupsTable: otkl_track feeds groupOtkl,
            /// neviezd feeds groupNeviezd, neposesh feeds groupNeposesh, raspis feeds groupRaspis,
            /// prost feeds groupProst and posledov feeds groupPosled, each with a matching Proc
            /// share column.
            /// </summary>
            public int otkl_track;
            public int neviezd;
            public int neposesh;
            public int raspis;
            public int prost;
            public int posledov;
        }

        /// <summary>
        /// Gets one entry for each object that had at least one task in the result, added after
        /// that object's rows are written, and is read afterwards by the group breakdown.
        /// </summary>
        private List<fmObjectTotalInfo> totalInfo = new List<fmObjectTotalInfo>();
        /// <summary>
        /// Holds the groups that contain at least one reported object, in the order of
        /// Groups.Groups; each entry becomes one row of groupsTable before the total row.
        /// </summary>
        private List<fmGroupsTotalInfo> groupInfo = new List<fmGroupsTotalInfo>();

        /// <summary>
        /// Source of the tree nodes and of the group membership used in the violation breakdown;
        /// set once in the constructor.
        /// </summary>
        private fmObjectGroupsGroup Groups = null;
        private fmServer Client = null;
        /// <summary>
        /// Objects ticked at the latest click; a new list is created on every click, which keeps
        /// prev_obj's contents intact after the two share a reference.
        /// </summary>
        List<fmObject> obj1 = new List<fmObject>();
        /// <summary>
        /// Period of the last successful request. It is compared with the main form's period on
        /// each click and printed in every object header.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime(), PrevToDate = new DateTime();
        /// <summary>
        /// Filled through the out parameter of the server call and handed to generateReport.
        /// </summary>
        List<fmTaskWayReportInfo> data1 = new List<fmTaskWayReportInfo>();
        private MainForm mainForm = null;
        /// <summary>
        /// Disposing components also releases the report manager, the report slot and the export
        /// filters, since they are all built with that container.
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
        /// Starts empty, and a click always ticks at least one object, so equalsObjectsList fails
        /// on its count check and the first click always queries the server.
        /// </summary>
        List<fmObject> prev_obj = new List<fmObject>();

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewTaskWayReportFormForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.inlineFuelReport = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.CreateButton = new System.Windows.Forms.Button();
            this.dopDevCheckBox = new System.Windows.Forms.CheckBox();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.nObjectsTable = new System.Data.DataTable();
            this.nObjectUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            this.nTasksTable = new System.Data.DataTable();
            this.nTaskUidColumn = new System.Data.DataColumn();
            this.nRelObjectUidColumn = new System.Data.DataColumn();
            this.taskNameColumn = new System.Data.DataColumn();
            this.taskDataTable = new System.Data.DataTable();
            this.relatToTaskColumn = new System.Data.DataColumn();
            this.taskStartColumn = new System.Data.DataColumn();
            this.taskStopColumn = new System.Data.DataColumn();
            this.taskTimeColumn = new System.Data.DataColumn();
            this.taskFuelColumn = new System.Data.DataColumn();
            this.taskDistColumn = new System.Data.DataColumn();
            this.taskMotoHoursColumn = new System.Data.DataColumn();
            this.taskNumAlarmsColumn = new System.Data.DataColumn();
            this.taskNumSensorsColumn = new System.Data.DataColumn();
            this.taskEventsTable = new System.Data.DataTable();
            this.relatEvToTaskUidColumn = new System.Data.DataColumn();
            this.taskStartEventColumn = new System.Data.DataColumn();
            this.taskStopEventColumn = new System.Data.DataColumn();
            this.taskTextEventColumn = new System.Data.DataColumn();
            this.objectTotalDataTable = new System.Data.DataTable();
            this.relTotalDataToObjColumn = new System.Data.DataColumn();
            this.totalNumTasksColumn = new System.Data.DataColumn();
            this.totalTimeTasksColumn = new System.Data.DataColumn();
            this.totalFuelTaskColumn = new System.Data.DataColumn();
            this.totalDistTaskColumn = new System.Data.DataColumn();
            this.totalMotoHourTaskColumn = new System.Data.DataColumn();
            this.totalNumAlarmsTaskColumn = new System.Data.DataColumn();
            this.totalNumSensorsTaskColumn = new System.Data.DataColumn();
            this.pointVivsitTable = new System.Data.DataTable();
            this.relVisitToTaskUidColumn = new System.Data.DataColumn();
            this.inputTimeColumn = new System.Data.DataColumn();
            this.outputTimeColumn = new System.Data.DataColumn();
            this.realInputTimeColumn = new System.Data.DataColumn();
            this.realOutputTimeColumn = new System.Data.DataColumn();
            this.visitPointTimeColumn = new System.Data.DataColumn();
            this.visitPointSensorColumn = new System.Data.DataColumn();
            this.pointNameColumn = new System.Data.DataColumn();
            this.groupsTable = new System.Data.DataTable();
            this.groupNameColumn = new System.Data.DataColumn();
            this.groupOtklColumn = new System.Data.DataColumn();
            this.groupOtklProcColumn = new System.Data.DataColumn();
            this.groupNeviezdColumn = new System.Data.DataColumn();
            this.groupNeviezdProcColumn = new System.Data.DataColumn();
            this.groupNeposeshColumn = new System.Data.DataColumn();
            this.groupNeposeshProcColumn = new System.Data.DataColumn();
            this.groupRaspisColumn = new System.Data.DataColumn();
            this.groupRaspisProcColumn = new System.Data.DataColumn();
            this.groupProstColumn = new System.Data.DataColumn();
            this.groupProstProcColumn = new System.Data.DataColumn();
            this.groupPosledColumn = new System.Data.DataColumn();
            this.groupPosledProcColumn = new System.Data.DataColumn();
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
            ((System.ComponentModel.ISupportInitialize)(this.nObjectsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nTasksTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.taskDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.taskEventsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objectTotalDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pointVivsitTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupsTable)).BeginInit();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(252, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(479, 552);
            this.reportViewer1.Source = this.inlineFuelReport;
            this.reportViewer1.StringRegKey = "{REPORTING_REGISTRATION_KEY}";
            this.reportViewer1.TabIndex = 10;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Pages;
            // 
            // inlineFuelReport
            // 
            this.inlineFuelReport.DocumentStream = resources.GetString("inlineFuelReport.DocumentStream");
            this.inlineFuelReport.ReportName = "";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 252F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.dopDevCheckBox, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 41F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(252, 552);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 80);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(246, 469);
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
            this.tableLayoutPanel2.Size = new System.Drawing.Size(246, 30);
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
            // dopDevCheckBox
            // 
            this.dopDevCheckBox.AutoSize = true;
            this.dopDevCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dopDevCheckBox.Location = new System.Drawing.Point(3, 39);
            this.dopDevCheckBox.Name = "dopDevCheckBox";
            this.dopDevCheckBox.Size = new System.Drawing.Size(246, 35);
            this.dopDevCheckBox.TabIndex = 9;
            this.dopDevCheckBox.Text = "Контролировать срабатывания датчика доп. оборудования";
            this.dopDevCheckBox.UseVisualStyleBackColor = true;
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineFuelReport});
            this.reportManager.StringRegKey = "{REPORTING_REGISTRATION_KEY}";
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("ObjToSensRelation", "Objects", "Tasks", new string[] {
                        "nObjectUidColumn"}, new string[] {
                        "nRelObjectUidColumn"}, false),
            new System.Data.DataRelation("Relation1", "Tasks", "taskDataTable", new string[] {
                        "nTaskUidColumn"}, new string[] {
                        "relatToTaskColumn"}, false),
            new System.Data.DataRelation("Relation2", "Tasks", "taskEventsTable", new string[] {
                        "nTaskUidColumn"}, new string[] {
                        "relatEvToTaskUidColumn"}, false),
            new System.Data.DataRelation("Relation3", "Objects", "objectTotalDataTable", new string[] {
                        "nObjectUidColumn"}, new string[] {
                        "relTotalDataToObjColumn"}, false),
            new System.Data.DataRelation("Relation4", "Tasks", "pointVivsitTable", new string[] {
                        "nTaskUidColumn"}, new string[] {
                        "relVisitToTaskUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.nObjectsTable,
            this.nTasksTable,
            this.taskDataTable,
            this.taskEventsTable,
            this.objectTotalDataTable,
            this.pointVivsitTable,
            this.groupsTable});
            // 
            // nObjectsTable
            // 
            this.nObjectsTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.nObjectUidColumn,
            this.nObjectNameColumn,
            this.nPeriodColumn,
            this.nCompanyNameColumn,
            this.nCompanyLogoColumn});
            this.nObjectsTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                            "nObjectUidColumn"}, false)});
            this.nObjectsTable.TableName = "Objects";
            // 
            // nObjectUidColumn
            // 
            this.nObjectUidColumn.AllowDBNull = false;
            this.nObjectUidColumn.ColumnName = "nObjectUidColumn";
            this.nObjectUidColumn.DataType = typeof(long);
            this.nObjectUidColumn.DefaultValue = ((long)(0));
            // 
            // nObjectNameColumn
            // 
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
            // nTasksTable
            // 
            this.nTasksTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.nTaskUidColumn,
            this.nRelObjectUidColumn,
            this.taskNameColumn});
            this.nTasksTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("ObjToSensRelation", "Objects", new string[] {
                        "nObjectUidColumn"}, new string[] {
                        "nRelObjectUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None),
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                            "nTaskUidColumn"}, false)});
            this.nTasksTable.TableName = "Tasks";
            // 
            // nTaskUidColumn
            // 
            this.nTaskUidColumn.AllowDBNull = false;
            this.nTaskUidColumn.ColumnName = "nTaskUidColumn";
            this.nTaskUidColumn.DataType = typeof(long);
            // 
            // nRelObjectUidColumn
            // 
            this.nRelObjectUidColumn.Caption = "nRelObjectUidColumn";
            this.nRelObjectUidColumn.ColumnName = "nRelObjectUidColumn";
            this.nRelObjectUidColumn.DataType = typeof(long);
            // 
            // taskNameColumn
            // 
            this.taskNameColumn.ColumnName = "taskNameColumn";
            // 
            // taskDataTable
            // 
            this.taskDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.relatToTaskColumn,
            this.taskStartColumn,
            this.taskStopColumn,
            this.taskTimeColumn,
            this.taskFuelColumn,
            this.taskDistColumn,
            this.taskMotoHoursColumn,
            this.taskNumAlarmsColumn,
            this.taskNumSensorsColumn});
            this.taskDataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "Tasks", new string[] {
                        "nTaskUidColumn"}, new string[] {
                        "relatToTaskColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.taskDataTable.TableName = "taskDataTable";
            // 
            // relatToTaskColumn
            // 
            this.relatToTaskColumn.ColumnName = "relatToTaskColumn";
            this.relatToTaskColumn.DataType = typeof(long);
            // 
            // taskStartColumn
            // 
            this.taskStartColumn.ColumnName = "taskStartColumn";
            // 
            // taskStopColumn
            // 
            this.taskStopColumn.ColumnName = "taskStopColumn";
            // 
            // taskTimeColumn
            // 
            this.taskTimeColumn.ColumnName = "taskTimeColumn";
            // 
            // taskFuelColumn
            // 
            this.taskFuelColumn.ColumnName = "taskFuelColumn";
            this.taskFuelColumn.DataType = typeof(double);
            // 
            // taskDistColumn
            // 
            this.taskDistColumn.ColumnName = "taskDistColumn";
            this.taskDistColumn.DataType = typeof(double);
            // 
            // taskMotoHoursColumn
            // 
            this.taskMotoHoursColumn.ColumnName = "taskMotoHoursColumn";
            // 
            // taskNumAlarmsColumn
            // 
            this.taskNumAlarmsColumn.ColumnName = "taskNumAlarmsColumn";
            // 
            // taskNumSensorsColumn
            // 
            this.taskNumSensorsColumn.ColumnName = "taskNumSensorsColumn";
            // 
            // taskEventsTable
            // 
            this.taskEventsTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.relatEvToTaskUidColumn,
            this.taskStartEventColumn,
            this.taskStopEventColumn,
            this.taskTextEventColumn});
            this.taskEventsTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation2", "Tasks", new string[] {
                        "nTaskUidColumn"}, new string[] {
                        "relatEvToTaskUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.taskEventsTable.TableName = "taskEventsTable";
            // 
            // relatEvToTaskUidColumn
            // 
            this.relatEvToTaskUidColumn.ColumnName = "relatEvToTaskUidColumn";
            this.relatEvToTaskUidColumn.DataType = typeof(long);
            // 
            // taskStartEventColumn
            // 
            this.taskStartEventColumn.ColumnName = "taskStartEventColumn";
            // 
            // taskStopEventColumn
            // 
            this.taskStopEventColumn.ColumnName = "taskStopEventColumn";
            // 
            // taskTextEventColumn
            // 
            this.taskTextEventColumn.ColumnName = "taskTextEventColumn";
            // 
            // objectTotalDataTable
            // 
            this.objectTotalDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.relTotalDataToObjColumn,
            this.totalNumTasksColumn,
            this.totalTimeTasksColumn,
            this.totalFuelTaskColumn,
            this.totalDistTaskColumn,
            this.totalMotoHourTaskColumn,
            this.totalNumAlarmsTaskColumn,
            this.totalNumSensorsTaskColumn});
            this.objectTotalDataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation3", "Objects", new string[] {
                        "nObjectUidColumn"}, new string[] {
                        "relTotalDataToObjColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.objectTotalDataTable.TableName = "objectTotalDataTable";
            // 
            // relTotalDataToObjColumn
            // 
            this.relTotalDataToObjColumn.ColumnName = "relTotalDataToObjColumn";
            this.relTotalDataToObjColumn.DataType = typeof(long);
            // 
            // totalNumTasksColumn
            // 
            this.totalNumTasksColumn.ColumnName = "totalNumTasksColumn";
            // 
            // totalTimeTasksColumn
            // 
            this.totalTimeTasksColumn.ColumnName = "totalTimeTasksColumn";
            // 
            // totalFuelTaskColumn
            // 
            this.totalFuelTaskColumn.ColumnName = "totalFuelTaskColumn";
            this.totalFuelTaskColumn.DataType = typeof(double);
            // 
            // totalDistTaskColumn
            // 
            this.totalDistTaskColumn.ColumnName = "totalDistTaskColumn";
            this.totalDistTaskColumn.DataType = typeof(double);
            // 
            // totalMotoHourTaskColumn
            // 
            this.totalMotoHourTaskColumn.ColumnName = "totalMotoHourTaskColumn";
            // 
            // totalNumAlarmsTaskColumn
            // 
            this.totalNumAlarmsTaskColumn.ColumnName = "totalNumAlarmsTaskColumn";
            // 
            // totalNumSensorsTaskColumn
            // 
            this.totalNumSensorsTaskColumn.ColumnName = "totalNumSensorsTaskColumn";
            // 
            // pointVivsitTable
            // 
            this.pointVivsitTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.relVisitToTaskUidColumn,
            this.inputTimeColumn,
            this.outputTimeColumn,
            this.realInputTimeColumn,
            this.realOutputTimeColumn,
            this.visitPointTimeColumn,
            this.visitPointSensorColumn,
            this.pointNameColumn});
            this.pointVivsitTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation4", "Tasks", new string[] {
                        "nTaskUidColumn"}, new string[] {
                        "relVisitToTaskUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.pointVivsitTable.TableName = "pointVivsitTable";
            // 
            // relVisitToTaskUidColumn
            // 
            this.relVisitToTaskUidColumn.ColumnName = "relVisitToTaskUidColumn";
            this.relVisitToTaskUidColumn.DataType = typeof(long);
            // 
            // inputTimeColumn
            // 
            this.inputTimeColumn.ColumnName = "inputTimeColumn";
            // 
            // outputTimeColumn
            // 
            this.outputTimeColumn.ColumnName = "outputTimeColumn";
            // 
            // realInputTimeColumn
            // 
            this.realInputTimeColumn.ColumnName = "realInputTimeColumn";
            // 
            // realOutputTimeColumn
            // 
            this.realOutputTimeColumn.ColumnName = "realOutputTimeColumn";
            // 
            // visitPointTimeColumn
            // 
            this.visitPointTimeColumn.ColumnName = "visitPointTimeColumn";
            // 
            // visitPointSensorColumn
            // 
            this.visitPointSensorColumn.ColumnName = "visitPointSensorColumn";
            // 
            // pointNameColumn
            // 
            this.pointNameColumn.ColumnName = "pointNameColumn";
            // 
            // groupsTable
            // 
            this.groupsTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.groupNameColumn,
            this.groupOtklColumn,
            this.groupOtklProcColumn,
            this.groupNeviezdColumn,
            this.groupNeviezdProcColumn,
            this.groupNeposeshColumn,
            this.groupNeposeshProcColumn,
            this.groupRaspisColumn,
            this.groupRaspisProcColumn,
            this.groupProstColumn,
            this.groupProstProcColumn,
            this.groupPosledColumn,
            this.groupPosledProcColumn});
            this.groupsTable.TableName = "groupsTable";
            // 
            // groupNameColumn
            // 
            this.groupNameColumn.ColumnName = "groupNameColumn";
            // 
            // groupOtklColumn
            // 
            this.groupOtklColumn.ColumnName = "groupOtklColumn";
            // 
            // groupOtklProcColumn
            // 
            this.groupOtklProcColumn.ColumnName = "groupOtklProcColumn";
            this.groupOtklProcColumn.DataType = typeof(double);
            // 
            // groupNeviezdColumn
            // 
            this.groupNeviezdColumn.ColumnName = "groupNeviezdColumn";
            // 
            // groupNeviezdProcColumn
            // 
            this.groupNeviezdProcColumn.ColumnName = "groupNeviezdProcColumn";
            this.groupNeviezdProcColumn.DataType = typeof(double);
            // 
            // groupNeposeshColumn
            // 
            this.groupNeposeshColumn.ColumnName = "groupNeposeshColumn";
            // 
            // groupNeposeshProcColumn
            // 
            this.groupNeposeshProcColumn.ColumnName = "groupNeposeshProcColumn";
            this.groupNeposeshProcColumn.DataType = typeof(double);
            // 
            // groupRaspisColumn
            // 
            this.groupRaspisColumn.ColumnName = "groupRaspisColumn";
            // 
            // groupRaspisProcColumn
            // 
            this.groupRaspisProcColumn.ColumnName = "groupRaspisProcColumn";
            this.groupRaspisProcColumn.DataType = typeof(double);
            // 
            // groupProstColumn
            // 
            this.groupProstColumn.ColumnName = "groupProstColumn";
            // 
            // groupProstProcColumn
            // 
            this.groupProstProcColumn.ColumnName = "groupProstProcColumn";
            this.groupProstProcColumn.DataType = typeof(double);
            // 
            // groupPosledColumn
            // 
            this.groupPosledColumn.ColumnName = "groupPosledColumn";
            // 
            // groupPosledProcColumn
            // 
            this.groupPosledProcColumn.ColumnName = "groupPosledProcColumn";
            this.groupPosledProcColumn.DataType = typeof(double);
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Normal;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Png;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // fmNewTaskWayReportFormForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(731, 552);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmNewTaskWayReportFormForm";
            this.Text = "Отчет по заданиям";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nObjectsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nTasksTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.taskDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.taskEventsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objectTotalDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pointVivsitTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupsTable)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Container that owns the reporting components built with it, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private TableLayoutPanel tableLayoutPanel1;
        private TreeView ObjectsTreeView;
        private TableLayoutPanel tableLayoutPanel2;
        private Button CreateButton;
        private CheckBox dopDevCheckBox;
        /// <summary>
        /// Exposes dataSet1 to the report template under the source name "Base", so the template's
        /// bindings depend on the table and column names set up in InitializeComponent.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Holds the relations: Objects to Tasks and to objectTotalDataTable by object Uid, and
        /// Tasks to taskDataTable, taskEventsTable and pointVivsitTable by task Uid. groupsTable
        /// stands alone. The child tables carry foreign-key constraints, so a parent row must exist
        /// before any child row that points to it.
        /// </summary>
        private DataSet dataSet1;
        /// <summary>
        /// Table "Objects", one row per reported object; its Uid column is unique and may not be
        /// null.
        /// </summary>
        private DataTable nObjectsTable;
        private DataColumn nObjectUidColumn;
        private DataColumn nObjectNameColumn;
        private DataColumn nPeriodColumn;
        private DataColumn nCompanyNameColumn;
        private DataColumn nCompanyLogoColumn;
        /// <summary>
        /// Table "Tasks", one row per task; task Uids must be unique, and each row's object Uid
        /// must already exist in Objects.
        /// </summary>
        private DataTable nTasksTable;
        private DataColumn nTaskUidColumn;
        private DataColumn nRelObjectUidColumn;
        /// <summary>
        /// Report template loaded from the form's resources; reportViewer1 uses it as its source,
        /// and its ReportName may be changed in generateReport.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineFuelReport;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private DataColumn taskNameColumn;
        /// <summary>
        /// One row per task with real times, duration, fuel, distance in kilometres, formatted
        /// engine hours and counts.
        /// </summary>
        private DataTable taskDataTable;
        private DataColumn relatToTaskColumn;
        private DataColumn taskStartColumn;
        private DataColumn taskStopColumn;
        private DataColumn taskTimeColumn;
        private DataColumn taskFuelColumn;
        private DataColumn taskDistColumn;
        private DataColumn taskMotoHoursColumn;
        private DataColumn taskNumAlarmsColumn;
        private DataColumn taskNumSensorsColumn;
        /// <summary>
        /// One row per task alarm, keyed by task Uid.
        /// </summary>
        private DataTable taskEventsTable;
        private DataColumn relatEvToTaskUidColumn;
        private DataColumn taskStartEventColumn;
        private DataColumn taskStopEventColumn;
        private DataColumn taskTextEventColumn;
        /// <summary>
        /// One totals row per reported object, keyed by object Uid.
        /// </summary>
        private DataTable objectTotalDataTable;
        private DataColumn relTotalDataToObjColumn;
        private DataColumn totalNumTasksColumn;
        private DataColumn totalTimeTasksColumn;
        private DataColumn totalFuelTaskColumn;
        private DataColumn totalDistTaskColumn;
        private DataColumn totalMotoHourTaskColumn;
        private DataColumn totalNumAlarmsTaskColumn;
        private DataColumn totalNumSensorsTaskColumn;
        /// <summary>
        /// One row per visited point of a task, keyed by task Uid.
        /// </summary>
        private DataTable pointVivsitTable;
        private DataColumn relVisitToTaskUidColumn;
        private DataColumn inputTimeColumn;
        private DataColumn outputTimeColumn;
        private DataColumn realInputTimeColumn;
        private DataColumn realOutputTimeColumn;
        private DataColumn visitPointTimeColumn;
        private DataColumn visitPointSensorColumn;
        private DataColumn pointNameColumn;
        /// <summary>
        /// Group breakdown rows, with integer counts and double share columns, ending with a total
        /// row.
        /// </summary>
        private DataTable groupsTable;
        private DataColumn groupNameColumn;
        private DataColumn groupOtklColumn;
        private DataColumn groupOtklProcColumn;
        private DataColumn groupNeviezdColumn;
        private DataColumn groupNeviezdProcColumn;
        private DataColumn groupNeposeshColumn;
        private DataColumn groupNeposeshProcColumn;
        private DataColumn groupRaspisColumn;
        private DataColumn groupRaspisProcColumn;
        private DataColumn groupProstColumn;
        private DataColumn groupProstProcColumn;
        private DataColumn groupPosledColumn;
        private DataColumn groupPosledProcColumn;

        /// <summary>
        /// Stores the group list, server client and main form that later methods read. The client
        /// comes in by ref, but only its current value is kept, so the caller assigning a new
        /// object to that variable later does not reach this form.
        /// </summary>
        public fmNewTaskWayReportFormForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }

        /// <summary>
        /// Builds the group/object tree; the object selected in the main form is pre-ticked and its
        /// group expanded. Groups with no non-null objects are not shown.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                // Clearing first means a repeated call rebuilds the tree instead of adding
                // duplicate nodes.
                ObjectsTreeView.Nodes.Clear();
                TreeNode gNode;
                fmObject selobj = null;
                // Failure to read the main form's selection is ignored; the tree is then built
                // with nothing pre-ticked.
                try
                {
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag!=null)
                        selobj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { }
                TreeNode n;
                foreach (fmObjectGroup og in Groups.Groups)
                {
                    gNode = new TreeNode(og.Name);
                    // The tooltip count uses the full object list, null entries included, while
                    // only non-null objects become child nodes.
                    gNode.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}", og.Name, og.fmObjects.Count);
                    gNode.Tag = og;
                    gNode.ImageIndex = -1;
                    foreach (fmObject o in og.fmObjects)
                    {
                        if (o != null)
                        {
                            n = new TreeNode(o.Name);
                            n.ToolTipText = "Объект " + o.Name + "\nId: " + o.Uid.ToString() + "\nТелефон: " + o.Phone + "\nIMEI: " + o.IMEI + "\nОписание: " + o.Description + "\nЧисло датчиков: " + o.Sensors.Count.ToString();
                            // Object nodes carry the fmObject in Tag; CreateButton_Click casts it
                            // back, so the tag type must stay fmObject.
                            n.Tag = o;
                            if (selobj != null)
                            {
                                if (o.Uid == selobj.Uid)
                                    n.Checked = true;
                            }
                            gNode.Nodes.Add(n);
                        }
                    }

                    if (gNode.Nodes.Count > 0)
                        ObjectsTreeView.Nodes.Add(gNode);

                    if (selobj != null)
                    {
                        // Matches the group by the selected object's GroupId, so only the group
                        // that owns it opens, even if the object also appears in other groups.
                        if (og.Uid == selobj.GroupId)
                            gNode.Expand();
                    }
                }

            }
            catch (Exception e)
            {
                MainForm.OnError(e);
            }
            // Sorting after all nodes are added orders groups and their objects alphabetically by
            // text. It sits outside the try, so it also runs after a failure, on whatever was
            // built.
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Compares two object lists as sets of Uids regardless of order; lists of different length
        /// are never equal.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            // Two Uid lists are built so the inputs themselves are never reordered.
            List<long> l1 = new List<long>();
            List<long> l2 = new List<long>();

            if (objects.Count != otherObjects.Count)
                return false;

            for (int i = 0; i < objects.Count; i++)
            {
                l1.Add(objects[i].Uid);
                l2.Add(otherObjects[i].Uid);
            }

            // Sorting makes the comparison independent of order. For example, Uids {7, 2} and {2,
            // 7} both become [2, 7] and compare equal, but repeats count, so [2, 2] and [2, 7]
            // differ.
            l1.Sort();
            l2.Sort();

            bool equalFlag = true;

            for (int i = 0; i < l1.Count; i++)
            {
                if (l1[i] != l2[i])
                {
                    equalFlag = false;
                    break;
                }
            }

            return equalFlag;
        }

        /// <summary>
        /// Runs the whole request path: gather ticked objects, skip the request if nothing changed,
        /// pause the main form's background work, call the server, remember the request, then fill
        /// the report.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Only second-level nodes (objects under a group) are read; group nodes themselves
                // are never added.
                obj1 = new List<fmObject>();
                for (int i = 0; i < this.ObjectsTreeView.Nodes.Count; i++)
                {
                    for (int j = 0; j < this.ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                        if (this.ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                        {
                            // Groups are read in tree order, so after sorting the objects come out
                            // alphabetically within each group. An object ticked under two groups
                            // is added twice.
                            obj1.Add((fmObject)this.ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                        }
                }

                // The period is read from the main form at click time; this form keeps no date
                // controls of its own.
                DateTime sd = mainForm.getSinceTime();
                DateTime td = mainForm.getToTime();

                // With nothing ticked, no request is made and the form stays as it is.
                if (obj1.Count == 0)
                    return;

                // The server is queried again only when the period or the set of ticked objects
                // changed since the last successful report; otherwise nothing is redone.
                if ((PrevSinceDate != sd) || (PrevToDate != td) || 
                    (!equalsObjectsList(obj1, prev_obj)))
                {
                    // The wait form is shown without blocking while the synchronous server call
                    // runs on the UI thread, and it is closed in the finally block.
                    WaitForm wf = new WaitForm();

                    wf.Show(this);

                    try
                    {
                        // The main form's ping timer and refresh thread are halted while the
                        // report request runs, and restarted in the finally block below.
                        if (mainForm.IsConnected)
                        {
                            mainForm.PingTimer.Enabled = false;
                            mainForm.RefreshInfoTimer.Enabled = false;
                            try
                            {
                                if (mainForm.r_Timer != null)
                                    mainForm.r_Timer.Stop();
                                if (mainForm.r_thread != null)
                                {
                                    mainForm.r_thread.Abort();
                                    // Waits at most three seconds for the aborted refresh thread
                                    // before dropping the reference.
                                    mainForm.r_thread.Join(3000);
                                    mainForm.r_thread = null;
                                }
                            }
                            catch { }
                        }

                        // The period is sent to the server in UTC; returned times are turned back
                        // to local time when rows are filled.
                        string res = Client.getTaskWayReport(MainForm.Login, obj1, sd.ToUniversalTime(), td.ToUniversalTime(),
                        out data1, dopDevCheckBox.Checked);

                        // A non-null result is the server's error text; the previous period and
                        // object list are then kept, so the next click retries.
                        if (res != null)
                        {
                            MessageBox.Show("Ошибка формирования отчета:\n" + res);
                            // This return still runs the finally block, so the timers restart and
                            // the wait form closes after a server error as well.
                            return;
                        }

                        // Remembered only after a successful request, so the change check above
                        // compares against the last period actually shown.
                        PrevSinceDate = sd;
                        PrevToDate = td;
                        // Keeps a reference to obj1 rather than a copy; this works because the
                        // next click assigns a new list to obj1 instead of clearing it.
                        prev_obj = obj1;

                        // The selection panel is hidden once a report is built, leaving only the
                        // viewer.
                        tableLayoutPanel1.Visible = false;

                        // Runs only when the period or the ticked objects changed, and only after
                        // the remembered period is updated, because the report headers print
                        // PrevSinceDate and PrevToDate.
                        generateReport(data1, obj1);
                    }
                    catch (Exception ex)
                    {
                        MainForm.OnError(ex, true);
                    }
                    finally
                    {
                        // Restarts the main form's refresh thread whether the request succeeded or
                        // failed, as long as the connection is up.
                        if (mainForm.IsConnected)
                        {
                            mainForm.PingTimer.Enabled = true;
                            // A new background thread runs the main form's refresh routine;
                            // IsBackground keeps it from holding the process open on exit.
                            System.Threading.ThreadStart ts = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);
                            mainForm.r_thread = new System.Threading.Thread(ts);
                            mainForm.r_thread.IsBackground = true;
                            mainForm.r_thread.Start();
                        }

                        wf.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the request block, such as reading the tree or the main
                // form's period.
                MainForm.OnError(ex);
            }
        }

        /// <summary>
        /// Fills the tables in parent-before-child order to satisfy the foreign keys: object row,
        /// then for each task the task row, its data row, events and visited points, then the
        /// object's totals row. The group breakdown and the viewer refresh come after all objects.
        /// </summary>
        public void generateReport(List<fmTaskWayReportInfo> data, List<fmObject> obj)
        {
            try
            {
                // An empty server result shows a message and leaves the tables unchanged.
                if (data.Count == 0)
                {
                    MessageBox.Show("Нет данных для отчета");
                    return;
                }

                // Objects are handled in the order of the obj list, which sets the order of object
                // sections in the tables.
                for (int i = 0; i < obj.Count; i++)
                {
                    // Objects with no tasks in the result get no rows at all, including no
                    // object-total row.
                    List<fmTaskWayReportInfo> objReps = getObjReps(obj[i], data);
                    if (objReps.Count == 0)
                    {
                        continue;
                    }

                    // The object row is added before any task row because Tasks has a foreign key
                    // to Objects. A second row with the same Uid breaks the unique constraint and
                    // throws, which ends processing in the catch below.
                    DataRow dr = nObjectsTable.NewRow();
                    dr[nObjectUidColumn] = obj[i].Uid;
                    dr[nObjectNameColumn] = obj[i].Name;
                    // The period header uses the remembered dates, which are set in
                    // CreateButton_Click before this method runs.
                    dr[nPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                    // Both paths come from MainForm's static fields and are read again for every
                    // object. A missing company or logo file throws here and ends generation,
                    // keeping the rows added so far.
                    string logoPath = MainForm.logoPath;
                    string companyPath = MainForm.companyPath;
                    // The first line of the company file, when present, replaces the default
                    // company name.
                    string[] companyLines = File.ReadAllLines(companyPath, System.Text.Encoding.Default);

                    string company_name = "ООО \"Пример-Сервис\"";
                    // An empty company file keeps the built-in name.
                    if (companyLines.Length > 0)
                        company_name = companyLines[0];

                    // Each object row gets its own Image loaded from the logo path, stored in the
                    // object-typed column.
                    dr[nCompanyLogoColumn] = Image.FromFile(logoPath);

                    dr[nCompanyNameColumn] = company_name;

                    nObjectsTable.Rows.Add(dr);

                    // Accumulates this object's sums across its tasks; it is added to totalInfo
                    // only after the totals row is written.
                    fmObjectTotalInfo oti = new fmObjectTotalInfo();
                    oti.objUid = obj[i].Uid;

                    for (int j = 0; j < objReps.Count; j++)
                    {
                        {
                            // The task row must be added before its data, event and visit rows,
                            // which refer to its Uid through foreign keys.
                            DataRow tr = nTasksTable.NewRow();
                            tr[nRelObjectUidColumn] = obj[i].Uid;
                            tr[nTaskUidColumn] = objReps[j].taskUid;
                            // Task start and stop are appended to the name in local time so each
                            // task heading shows its planned window.
                            tr[taskNameColumn] = objReps[j].taskName + String.Format(" ({0} - {1})", objReps[j].taskStart.ToLocalTime().ToString("dd.MM.yy HH:mm"), objReps[j].taskStop.ToLocalTime().ToString("dd.MM.yy HH:mm"));
                            nTasksTable.Rows.Add(tr);
                            {
                                DataRow trdr2 = taskDataTable.NewRow();
                                trdr2[relatToTaskColumn] = objReps[j].taskUid;
                                // Distance arrives in metres and is shown in kilometres; e.g.
                                // 12500 becomes 12.5. The per-object total below applies the same
                                // division so totals match the task rows.
                                trdr2[taskDistColumn] = objReps[j].dist / 1000.0;
                                // Fuel is written as received, with no unit conversion.
                                trdr2[taskFuelColumn] = objReps[j].fuel;
                                // Engine hours are shown as formatted text; for example, 2:30:15
                                // becomes "02:30".
                                trdr2[taskMotoHoursColumn] = timeSpanToStr(objReps[j].motoHours);
                                // Shows the server's numAlarms as given, separately from the
                                // filtering of event rows below, so it need not match the number
                                // of listed events.
                                trdr2[taskNumAlarmsColumn] = objReps[j].numAlarms;
                                trdr2[taskNumSensorsColumn] = objReps[j].numSensorAction;

                                // Times with a year of 2000 or earlier are treated as "not set"
                                // and the cell is left empty rather than showing a default date.
                                if (objReps[j].realStart.Year > 2000)
                                    trdr2[taskStartColumn] = objReps[j].realStart.ToLocalTime();
                                if (objReps[j].realStop.Year > 2000)
                                    trdr2[taskStopColumn] = objReps[j].realStop.ToLocalTime();
                                // Duration is realStop minus realStart, shown only when both
                                // bounds are set; otherwise the cell is left empty.
                                if (objReps[j].realStart.Year > 2000 && objReps[j].realStop.Year > 2000)
                                    trdr2[taskTimeColumn] = timeSpanToStr(objReps[j].realStop - objReps[j].realStart);

                                taskDataTable.Rows.Add(trdr2);
                                for (int l = 0; l < objReps[j].alarms.Count; l++)
                                {
                                    // Only task alarms are listed as events and collected for the
                                    // group violation counts.
                                    if (objReps[j].alarms[l].Flag == fmAlarmTypeEnum.AT_WayTaskAlarm)
                                    {
                                        DataRow er = taskEventsTable.NewRow();
                                        er[relatEvToTaskUidColumn] = objReps[j].taskUid;
                                        // Alarm start and end are turned to local time, matching
                                        // the task times.
                                        er[taskStartEventColumn] = objReps[j].alarms[l].ATime.ToLocalTime();
                                        er[taskStopEventColumn] = objReps[j].alarms[l].ZTime.ToLocalTime();
                                        er[taskTextEventColumn] = objReps[j].alarms[l].AlarmText;
                                        taskEventsTable.Rows.Add(er);
                                        oti.alarms.Add(objReps[j].alarms[l]);
                                    }
                                }

                                for (int l = 0; l < objReps[j].visitedPoints.Count; l++)
                                {
                                    DataRow vpr = pointVivsitTable.NewRow();
                                    vpr[relVisitToTaskUidColumn] = objReps[j].taskUid;
                                    // Planned point times use a stricter year threshold (after
                                    // 2009) than the real times below (after 2000); both mean
                                    // "leave the cell empty when the value is a placeholder".
                                    if (objReps[j].visitedPoints[l].inputTime.Year > 2009)
                                        vpr[inputTimeColumn] = objReps[j].visitedPoints[l].inputTime.ToLocalTime();
                                    if (objReps[j].visitedPoints[l].outputTime.Year > 2009)
                                        vpr[outputTimeColumn] = objReps[j].visitedPoints[l].outputTime.ToLocalTime();
                                    if (objReps[j].visitedPoints[l].realInputTime.Year > 2000)
                                        vpr[realInputTimeColumn] = objReps[j].visitedPoints[l].realInputTime.ToLocalTime();
                                    if (objReps[j].visitedPoints[l].realOutputTime.Year > 2000)
                                        vpr[realOutputTimeColumn] = objReps[j].visitedPoints[l].realOutputTime.ToLocalTime();

                                    // Visit duration is computed from the real times regardless of
                                    // whether those cells were filled, so an unset real time still
                                    // produces a duration string.
                                    vpr[visitPointTimeColumn] = timeSpanToStr(objReps[j].visitedPoints[l].realOutputTime - objReps[j].visitedPoints[l].realInputTime);

                                    // Sensor count and point name are copied as given; they have
                                    // no date checks.
                                    vpr[visitPointSensorColumn] = objReps[j].visitedPoints[l].numSensors;
                                    vpr[pointNameColumn] = objReps[j].visitedPoints[l].name;
                                    pointVivsitTable.Rows.Add(vpr);
                                }
                            }
                            
                            // The alarm and sensor totals add the server counts, not the filtered
                            // event rows.
                            oti.alarmCount += objReps[j].numAlarms;
                            // Each task's distance is converted before adding, so 12500 m plus
                            // 7500 m gives 12.5 plus 7.5, or 20.0 km.
                            oti.dist += objReps[j].dist/1000.0;
                            oti.fuel += objReps[j].fuel;
                            oti.sensorCount += objReps[j].numSensorAction;
                            oti.taskCount++;
                            // Engine hours are summed as TimeSpan and formatted once at the end;
                            // for example, 0:40 plus 0:50 shows "01:30".
                            oti.totalMotoHour += objReps[j].motoHours;
                            // Total time sums the same realStop - realStart span shown per task,
                            // so the object total equals the sum of the task rows.
                            if (objReps[j].realStart.Year > 2000 && objReps[j].realStop.Year > 2000)
                                oti.totalTime += objReps[j].realStop - objReps[j].realStart;
                        }
                    }
                    // Written after all of the object's tasks, when oti holds the final sums; it
                    // needs the object row added above because of the foreign key.
                    DataRow otdr = objectTotalDataTable.NewRow();
                    otdr[relTotalDataToObjColumn] = obj[i].Uid;
                    otdr[totalDistTaskColumn] = oti.dist;
                    otdr[totalFuelTaskColumn] = oti.fuel;
                    otdr[totalMotoHourTaskColumn] = timeSpanToStr(oti.totalMotoHour);
                    otdr[totalNumAlarmsTaskColumn] = oti.alarmCount;
                    otdr[totalNumSensorsTaskColumn] = oti.sensorCount;
                    otdr[totalNumTasksColumn] = oti.taskCount;
                    otdr[totalTimeTasksColumn] = timeSpanToStr(oti.totalTime);
                    objectTotalDataTable.Rows.Add(otdr);
                    totalInfo.Add(oti);
                }


                // One sum per violation category, accumulated only from groups that are actually
                // listed, used as denominators for the group shares.
                int againstIntersectionTimeSum = 0;
                int trackDeviationTimeSum = 0;
                int runAwayTimeSum = 0;
                int notStopingTimeSum = 0;
                int passingTimeSum = 0;
                int raspisTimeSum = 0;

                // Every group in Groups is checked, not only groups with ticked nodes, so an
                // object also counts toward other groups that contain it.
                for (int i = 0; i < Groups.Groups.Count; i++)
                {
                    fmGroupsTotalInfo gti = new fmGroupsTotalInfo();
                    gti.name = Groups.Groups[i].Name;
                    int cnt = 0;
                    for (int j = 0; j < totalInfo.Count; j++)
                    {
                        // An object that belongs to several groups is counted in each of them, so
                        // the group rows can sum to more than the object totals.
                        if (Groups.Groups[i].getObject(totalInfo[j].objUid) != null)
                        {
                            // Counts reported objects in the group; zero means the group is left
                            // out below.
                            cnt++;
                            for (int k = 0; k < totalInfo[j].alarms.Count; k++)
                            {
                                // Violations are classified by substring match on the alarm text,
                                // so the texts produced by the server must keep these exact
                                // phrases; one alarm can count toward several categories if its
                                // text holds more than one phrase.
                                if (totalInfo[j].alarms[k].AlarmText.Contains("Простой!"))
                                    gti.prost++;
                                if (totalInfo[j].alarms[k].AlarmText.Contains("Невыход на задание"))
                                    gti.neviezd++;
                                if (totalInfo[j].alarms[k].AlarmText.Contains("Опоздание "))
                                    gti.raspis++;
                                if (totalInfo[j].alarms[k].AlarmText.Contains("Не посещена точка"))
                                    gti.neposesh++;
                                if (totalInfo[j].alarms[k].AlarmText.Contains("Нарушение последовательности посещения."))
                                    gti.posledov++;
                                if (totalInfo[j].alarms[k].AlarmText.Contains("Отклонение от рассчитанного маршрута"))
                                    gti.otkl_track++;
                            }
                        }
                    }

                    // Groups with no reported object are left out entirely, both from the table
                    // and from the column sums used as percentage denominators.
                    if (cnt > 0)
                    {
                        groupInfo.Add(gti);
                        // The sum names differ from the counters: notStopingTimeSum sums neposesh,
                        // runAwayTimeSum sums neviezd, trackDeviationTimeSum sums otkl_track,
                        // againstIntersectionTimeSum sums posledov, passingTimeSum sums prost, and
                        // raspisTimeSum sums raspis.
                        notStopingTimeSum += gti.neposesh;
                        runAwayTimeSum += gti.neviezd;
                        trackDeviationTimeSum += gti.otkl_track;
                        againstIntersectionTimeSum += gti.posledov;
                        passingTimeSum += gti.prost;
                        raspisTimeSum += gti.raspis;
                    }
                }
                // Rows follow groupInfo order; each count sits next to its share of the matching
                // column sum.
                for (int i = 0; i < groupInfo.Count; i++)
                {
                    DataRow dr = groupsTable.NewRow();
                    dr[groupNameColumn] = groupInfo[i].name;
                    dr[groupNeposeshColumn] = groupInfo[i].neposesh;
                    // Each share is this group's count over the sum across listed groups; e.g. 3
                    // of 12 gives 25.0. A zero sum yields 0 instead of dividing by zero.
                    if (notStopingTimeSum > 0)
                        dr[groupNeposeshProcColumn] = (double)groupInfo[i].neposesh / notStopingTimeSum * 100;
                    else
                        dr[groupNeposeshProcColumn] = 0;
                    dr[groupNeviezdColumn] = groupInfo[i].neviezd;
                    if (runAwayTimeSum > 0)
                        dr[groupNeviezdProcColumn] = (double)groupInfo[i].neviezd / runAwayTimeSum * 100;
                    else
                        dr[groupNeviezdProcColumn] = 0;
                    dr[groupOtklColumn] = groupInfo[i].otkl_track;
                    if (trackDeviationTimeSum > 0)
                        dr[groupOtklProcColumn] = (double)groupInfo[i].otkl_track / trackDeviationTimeSum * 100;
                    else
                        dr[groupOtklProcColumn] = 0;
                    dr[groupPosledColumn] = groupInfo[i].posledov;
                    if (againstIntersectionTimeSum > 0)
                        dr[groupPosledProcColumn] = (double)groupInfo[i].posledov / againstIntersectionTimeSum * 100;
                    else
                        dr[groupPosledProcColumn] = 0;
                    dr[groupProstColumn] = groupInfo[i].prost;
                    if (passingTimeSum > 0)
                        dr[groupProstProcColumn] = (double)groupInfo[i].prost / passingTimeSum * 100;
                    else
                        dr[groupProstProcColumn] = 0;
                    dr[groupRaspisColumn] = groupInfo[i].raspis;
                    if (raspisTimeSum > 0)
                        dr[groupRaspisProcColumn] = (double)groupInfo[i].raspis / raspisTimeSum * 100;
                    else
                        dr[groupRaspisProcColumn] = 0;
                    groupsTable.Rows.Add(dr);
                }

                // The total row is added last with every share fixed at 100, matching the sums
                // used as denominators above.
                if (groupInfo.Count > 0)
                {
                    DataRow dr = groupsTable.NewRow();
                    dr[groupNameColumn] = "Итого";
                    dr[groupNeposeshColumn] = notStopingTimeSum;
                    dr[groupNeposeshProcColumn] = 100;
                    dr[groupNeviezdColumn] = runAwayTimeSum;
                    dr[groupNeviezdProcColumn] = 100;
                    dr[groupOtklColumn] = trackDeviationTimeSum;
                    dr[groupOtklProcColumn] = 100;
                    dr[groupPosledColumn] = againstIntersectionTimeSum;
                    dr[groupPosledProcColumn] = 100;
                    dr[groupProstColumn] = passingTimeSum;
                    dr[groupProstProcColumn] = 100;
                    dr[groupRaspisColumn] = raspisTimeSum;
                    dr[groupRaspisProcColumn] = 100;
                    groupsTable.Rows.Add(dr);
                }
				
				// When the main form's caption equals this value, the report gets a different
				// name; OnLoad applies the same check to the window title.
				if (MainForm.formCaption == "СМТС")
                {
                    this.inlineFuelReport.ReportName = "Отчет по заявкам";
                }

                // Re-renders the template from the tables as they stand now.
                reportViewer1.RefreshReport();
            }
            catch (Exception e)
            {
                MainForm.OnError(e, true);
            }
        }

        /// <summary>
        /// Linear filter that keeps rows in server order. For example, with rows for Uids [4, 9, 4]
        /// and object 4, rows 0 and 2 are returned. It is called once per object, so each call
        /// scans all rows.
        /// </summary>
        private List<fmTaskWayReportInfo> getObjReps(fmObject obj, List<fmTaskWayReportInfo> allData)
        {
            List<fmTaskWayReportInfo> res = new List<fmTaskWayReportInfo>();
            for (int i = 0; i < allData.Count; i++)
                if (allData[i].objUid == obj.Uid)
                    res.Add(allData[i]);

            return res;
        }

        /// <summary>
        /// Formats a span truncated to whole seconds, with the day separator replaced by "д " and
        /// the last three characters (the ":ss" part) dropped; e.g. 1 day 2:03:45 becomes "1д
        /// 02:03". If formatting fails, the plain TimeSpan string is returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            // Preset to the plain form so the fallback after an error still shows the span.
            string s = ts.ToString();
            try
            {
                // Dropping fractional seconds first keeps the ToString output free of a trailing
                // fraction, so removing three characters always cuts off exactly ":ss".
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                // After truncation, a "." can only be the day separator; a span under one day,
                // such as 02:30:15, has none and becomes "02:30".
                string str = ts.ToString().Replace(".", "д ");
                str = str.Remove(str.Length - 3);
                s = str;
            }
            catch (Exception e)
            {
                MainForm.OnError(e);
            }
            return s;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Icon and caption come from MainForm's static fields, so they follow the main
            // application's setup.
            this.Icon = MainForm.formIcon;
			
			if (MainForm.formCaption == "СМТС")
            {
                this.Text = "Отчет по заявкам";
            }
			
            // Custom text box adapters are registered for each export format before the tree and
            // report are used.
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));

            // The tree is built at load time, so the pre-ticked object is whatever was selected in
            // the main form when this form opened.
            FillObjectsTree();
        }

        /// <summary>
        /// Ticking or unticking a group node applies the same state to all its objects; object
        /// nodes do not affect their group.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Setting each child's Checked raises AfterCheck for that child, but children are at
            // level 1, so those calls change nothing and there is no recursion.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode cn in e.Node.Nodes)
                {
                    cn.Checked = e.Node.Checked;
                }
            }
        }
    }
}
