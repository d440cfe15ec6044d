namespace ZenlaTor
{
    partial class fmNewTaskWayMozReportForm
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewTaskWayMozReportForm));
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
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.maxDistnumericUpDown = new System.Windows.Forms.NumericUpDown();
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
            this.taskRunTimeColumn = new System.Data.DataColumn();
            this.taskParkTimeColumn = new System.Data.DataColumn();
            this.taskPlanDistColumn = new System.Data.DataColumn();
            this.taskCountPoligonVisitColumn = new System.Data.DataColumn();
            this.taskCountBaseVisitColumn = new System.Data.DataColumn();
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
            this.pointCoordsOkColumn = new System.Data.DataColumn();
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
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxDistnumericUpDown)).BeginInit();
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
            this.reportViewer1.StringRegKey = "{CDAADGAACZAADHAAC7AADAAADDAADKAAAKAAB4AACKAAB3AAB9AACBAACGAA}";
            this.reportViewer1.TabIndex = 10;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Continuous;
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
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.dopDevCheckBox, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 44F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(252, 552);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 119);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(246, 430);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += ObjectsTreeView_AfterCheck;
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
            this.tableLayoutPanel2.Size = new System.Drawing.Size(246, 29);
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
            this.dopDevCheckBox.Checked = true;
            this.dopDevCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dopDevCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dopDevCheckBox.Location = new System.Drawing.Point(3, 75);
            this.dopDevCheckBox.Name = "dopDevCheckBox";
            this.dopDevCheckBox.Size = new System.Drawing.Size(246, 38);
            this.dopDevCheckBox.TabIndex = 9;
            this.dopDevCheckBox.Text = "Контролировать срабатывания датчика доп. оборудования";
            this.dopDevCheckBox.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel3.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.maxDistnumericUpDown, 1, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 38);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(246, 31);
            this.tableLayoutPanel3.TabIndex = 10;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(140, 31);
            this.label1.TabIndex = 0;
            this.label1.Text = "Макс. пробег отклонения от  маршрута (м):";
            // 
            // maxDistnumericUpDown
            // 
            this.maxDistnumericUpDown.Location = new System.Drawing.Point(149, 3);
            this.maxDistnumericUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.maxDistnumericUpDown.Name = "maxDistnumericUpDown";
            this.maxDistnumericUpDown.Size = new System.Drawing.Size(94, 20);
            this.maxDistnumericUpDown.TabIndex = 1;
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineFuelReport});
            this.reportManager.StringRegKey = "{CDAADGAACZAADHAAC7AADAAADDAADKAAAKAAB4AACKAAB3AAB9AACBAACGAA}";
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
            this.taskNumSensorsColumn,
            this.taskRunTimeColumn,
            this.taskParkTimeColumn,
            this.taskPlanDistColumn,
            this.taskCountPoligonVisitColumn,
            this.taskCountBaseVisitColumn});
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
            // taskRunTimeColumn
            // 
            this.taskRunTimeColumn.ColumnName = "taskRunTimeColumn";
            // 
            // taskParkTimeColumn
            // 
            this.taskParkTimeColumn.ColumnName = "taskParkTimeColumn";
            // 
            // taskPlanDistColumn
            // 
            this.taskPlanDistColumn.ColumnName = "taskPlanDistColumn";
            // 
            // taskCountPoligonVisitColumn
            // 
            this.taskCountPoligonVisitColumn.ColumnName = "taskCountPoligonVisitColumn";
            // 
            // taskCountBaseVisitColumn
            // 
            this.taskCountBaseVisitColumn.ColumnName = "taskCountBaseVisitColumn";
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
            this.pointNameColumn,
            this.pointCoordsOkColumn});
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
            // pointCoordsOkColumn
            // 
            this.pointCoordsOkColumn.ColumnName = "pointCoordsOkColumn";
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Simple;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.NoImages;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // fmNewTaskWayMozReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(731, 552);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmNewTaskWayMozReportForm";
            this.Text = "Отчет по заданиям";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxDistnumericUpDown)).EndInit();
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

        #endregion

        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
        private System.Data.DataTable nObjectsTable;
        private System.Data.DataColumn nObjectUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nCompanyLogoColumn;
        private System.Data.DataTable nTasksTable;
        private System.Data.DataColumn nTaskUidColumn;
        private System.Data.DataColumn nRelObjectUidColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineFuelReport;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private System.Data.DataColumn taskNameColumn;
        private System.Data.DataTable taskDataTable;
        private System.Data.DataColumn relatToTaskColumn;
        private System.Data.DataColumn taskStartColumn;
        private System.Data.DataColumn taskStopColumn;
        private System.Data.DataColumn taskTimeColumn;
        private System.Data.DataColumn taskFuelColumn;
        private System.Data.DataColumn taskDistColumn;
        private System.Data.DataColumn taskMotoHoursColumn;
        private System.Data.DataColumn taskNumAlarmsColumn;
        private System.Data.DataColumn taskNumSensorsColumn;
        private System.Data.DataTable taskEventsTable;
        private System.Data.DataColumn relatEvToTaskUidColumn;
        private System.Data.DataColumn taskStartEventColumn;
        private System.Data.DataColumn taskStopEventColumn;
        private System.Data.DataColumn taskTextEventColumn;
        private System.Data.DataTable objectTotalDataTable;
        private System.Data.DataColumn relTotalDataToObjColumn;
        private System.Data.DataColumn totalNumTasksColumn;
        private System.Data.DataColumn totalTimeTasksColumn;
        private System.Data.DataColumn totalFuelTaskColumn;
        private System.Data.DataColumn totalDistTaskColumn;
        private System.Data.DataColumn totalMotoHourTaskColumn;
        private System.Data.DataColumn totalNumAlarmsTaskColumn;
        private System.Data.DataColumn totalNumSensorsTaskColumn;
        private System.Data.DataTable pointVivsitTable;
        private System.Data.DataColumn relVisitToTaskUidColumn;
        private System.Data.DataColumn inputTimeColumn;
        private System.Data.DataColumn outputTimeColumn;
        private System.Data.DataColumn realInputTimeColumn;
        private System.Data.DataColumn realOutputTimeColumn;
        private System.Data.DataColumn visitPointTimeColumn;
        private System.Data.DataColumn visitPointSensorColumn;
        private System.Data.DataColumn pointNameColumn;

        private System.Data.DataTable groupsTable;
        private System.Data.DataColumn groupNameColumn;
        private System.Data.DataColumn groupOtklColumn;
        private System.Data.DataColumn groupOtklProcColumn;
        private System.Data.DataColumn groupNeviezdColumn;
        private System.Data.DataColumn groupNeviezdProcColumn;
        private System.Data.DataColumn groupNeposeshColumn;
        private System.Data.DataColumn groupNeposeshProcColumn;
        private System.Data.DataColumn groupRaspisColumn;
        private System.Data.DataColumn groupRaspisProcColumn;
        private System.Data.DataColumn groupProstColumn;
        private System.Data.DataColumn groupProstProcColumn;
        private System.Data.DataColumn groupPosledColumn;
        private System.Data.DataColumn groupPosledProcColumn;


        private System.Windows.Forms.CheckBox dopDevCheckBox;
        private System.Data.DataColumn taskRunTimeColumn;
        private System.Data.DataColumn taskParkTimeColumn;
        private System.Data.DataColumn taskPlanDistColumn;
        private System.Data.DataColumn taskCountPoligonVisitColumn;
        private System.Data.DataColumn taskCountBaseVisitColumn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown maxDistnumericUpDown;
        private System.Data.DataColumn pointCoordsOkColumn;
    }
}
