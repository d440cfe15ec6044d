namespace ZenlaTor
{
    partial class fmElectroIdentsReportForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmElectroIdentsReportForm));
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
            this.selOhrbutton = new System.Windows.Forms.Button();
            this.selCondbutton = new System.Windows.Forms.Button();
            this.SelCleanbutton = new System.Windows.Forms.Button();
            this.delOhrbutton = new System.Windows.Forms.Button();
            this.delCondbutton = new System.Windows.Forms.Button();
            this.delCleanbutton = new System.Windows.Forms.Button();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.condRoutesTable = new System.Data.DataTable();
            this.condRouteRelUidColumn = new System.Data.DataColumn();
            this.condRouteNamedataColumn = new System.Data.DataColumn();
            this.condRoutePlandataColumn = new System.Data.DataColumn();
            this.condRouteRealdataColumn = new System.Data.DataColumn();
            this.condRouteRealPodachadataColumn = new System.Data.DataColumn();
            this.condRoutePlanPodachadataColumn = new System.Data.DataColumn();
            this.condRouteLatedataColumn = new System.Data.DataColumn();
            this.condDateTable = new System.Data.DataTable();
            this.condDateRelatUidColumn = new System.Data.DataColumn();
            this.condDatePlaTimeColumn = new System.Data.DataColumn();
            this.condDatePlaLateColumn = new System.Data.DataColumn();
            this.condDateRealIdentColumn = new System.Data.DataColumn();
            this.condDateFIOColumn = new System.Data.DataColumn();
            this.condDateAllColumn = new System.Data.DataColumn();
            this.condDateNumColumn = new System.Data.DataColumn();
            this.captionsTable = new System.Data.DataTable();
            this.logoColumn = new System.Data.DataColumn();
            this.companyColumn = new System.Data.DataColumn();
            this.periodColumn = new System.Data.DataColumn();
            this.ohrRoutesdataTable = new System.Data.DataTable();
            this.ohrRoutesRelUidColumn = new System.Data.DataColumn();
            this.ohrRoutesNameColumn = new System.Data.DataColumn();
            this.ohrRoutesPlanTimeColumn = new System.Data.DataColumn();
            this.ohrRoutesRealTimeColumn = new System.Data.DataColumn();
            this.ohrRoutesPlanPodachaTimeColumn = new System.Data.DataColumn();
            this.ohrRoutesRealPodachaTimeColumn = new System.Data.DataColumn();
            this.ohrRoutesLateTimeColumn = new System.Data.DataColumn();
            this.ohrDataTable = new System.Data.DataTable();
            this.ohrDataRelUidColumn = new System.Data.DataColumn();
            this.ohrDataNumColumn = new System.Data.DataColumn();
            this.ohrDataPlanTimeColumn = new System.Data.DataColumn();
            this.ohrDataPlanOpozdTimeColumn = new System.Data.DataColumn();
            this.ohrDataRealIdentTimeColumn = new System.Data.DataColumn();
            this.ohrDataFIOColumn = new System.Data.DataColumn();
            this.ohrDataAllColumn = new System.Data.DataColumn();
            this.uborRoutesTable = new System.Data.DataTable();
            this.uborRouteRelatUidColumn = new System.Data.DataColumn();
            this.uborRouteNameColumn = new System.Data.DataColumn();
            this.uborRoutePlanTimeColumn = new System.Data.DataColumn();
            this.uborRouteRealTimeColumn = new System.Data.DataColumn();
            this.uborRoutePlanPodachTimeColumn = new System.Data.DataColumn();
            this.uborRouteRealPodachTimeColumn = new System.Data.DataColumn();
            this.uborRouteLateTimeColumn = new System.Data.DataColumn();
            this.uborDateTable = new System.Data.DataTable();
            this.uborDateRelatUidColumn = new System.Data.DataColumn();
            this.uborDateNumColumn = new System.Data.DataColumn();
            this.uborDatePlanPointColumn = new System.Data.DataColumn();
            this.uborDateRealPointColumn = new System.Data.DataColumn();
            this.uborDateFIOColumn = new System.Data.DataColumn();
            this.uborDateAllColumn = new System.Data.DataColumn();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.condRoutesTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.condDateTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.captionsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ohrRoutesdataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ohrDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uborRoutesTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uborDateTable)).BeginInit();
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
            this.reportViewer1.Size = new System.Drawing.Size(582, 566);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
            this.reportViewer1.TabIndex = 17;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.PrintLayout;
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
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 566);
            this.tableLayoutPanel1.TabIndex = 16;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 143);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(221, 420);
            this.ObjectsTreeView.TabIndex = 8;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.selOhrbutton, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.selCondbutton, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.SelCleanbutton, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.delOhrbutton, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.delCondbutton, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.delCleanbutton, 1, 4);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 5;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(221, 134);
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
            // selOhrbutton
            // 
            this.selOhrbutton.Location = new System.Drawing.Point(3, 51);
            this.selOhrbutton.Name = "selOhrbutton";
            this.selOhrbutton.Size = new System.Drawing.Size(132, 23);
            this.selOhrbutton.TabIndex = 7;
            this.selOhrbutton.Text = "Выбрать Охранников";
            this.selOhrbutton.UseVisualStyleBackColor = true;
            this.selOhrbutton.Click += new System.EventHandler(this.selOhrbutton_Click);
            // 
            // selCondbutton
            // 
            this.selCondbutton.Location = new System.Drawing.Point(3, 80);
            this.selCondbutton.Name = "selCondbutton";
            this.selCondbutton.Size = new System.Drawing.Size(132, 23);
            this.selCondbutton.TabIndex = 7;
            this.selCondbutton.Text = "Выбрать Кондукторов";
            this.selCondbutton.UseVisualStyleBackColor = true;
            this.selCondbutton.Click += new System.EventHandler(this.selCondbutton_Click);
            // 
            // SelCleanbutton
            // 
            this.SelCleanbutton.Location = new System.Drawing.Point(3, 109);
            this.SelCleanbutton.Name = "SelCleanbutton";
            this.SelCleanbutton.Size = new System.Drawing.Size(132, 23);
            this.SelCleanbutton.TabIndex = 7;
            this.SelCleanbutton.Text = "Выбрать Уборщиц";
            this.SelCleanbutton.UseVisualStyleBackColor = true;
            this.SelCleanbutton.Click += new System.EventHandler(this.SelCleanbutton_Click);
            // 
            // delOhrbutton
            // 
            this.delOhrbutton.Location = new System.Drawing.Point(141, 51);
            this.delOhrbutton.Name = "delOhrbutton";
            this.delOhrbutton.Size = new System.Drawing.Size(75, 23);
            this.delOhrbutton.TabIndex = 8;
            this.delOhrbutton.Text = "Убрать";
            this.delOhrbutton.UseVisualStyleBackColor = true;
            this.delOhrbutton.Click += new System.EventHandler(this.delOhrbutton_Click);
            // 
            // delCondbutton
            // 
            this.delCondbutton.Location = new System.Drawing.Point(141, 80);
            this.delCondbutton.Name = "delCondbutton";
            this.delCondbutton.Size = new System.Drawing.Size(75, 23);
            this.delCondbutton.TabIndex = 8;
            this.delCondbutton.Text = "Убрать";
            this.delCondbutton.UseVisualStyleBackColor = true;
            this.delCondbutton.Click += new System.EventHandler(this.delCondbutton_Click);
            // 
            // delCleanbutton
            // 
            this.delCleanbutton.Location = new System.Drawing.Point(141, 109);
            this.delCleanbutton.Name = "delCleanbutton";
            this.delCleanbutton.Size = new System.Drawing.Size(75, 23);
            this.delCleanbutton.TabIndex = 8;
            this.delCleanbutton.Text = "Убрать";
            this.delCleanbutton.UseVisualStyleBackColor = true;
            this.delCleanbutton.Click += new System.EventHandler(this.delCleanbutton_Click);
            // 
            // export filters
            // 
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extraParameters1;
            this.emfExportFilter1.ExtraParameters = extraParameters2;
            this.csvExportFilter1.ExtraParameters = extraParameters3;
            this.excelExportFilter1.ExtraParameters = extraParameters4;
            this.excelXmlExportFilter1.ExtraParameters = extraParameters5;
            this.rtfExportFilter1.ExtraParameters = extraParameters6;
            this.rtfExportFilter1.JpegQuality = 100;
            this.htmlExportFilter1.ExtraParameters = extraParameters7;
            this.htmlExportFilter1.Formatting = default(PerpetuumSoft.Reporting.Export.Html.Formatting);
            this.htmlExportFilter1.ImagesFormat = default(PerpetuumSoft.Reporting.Export.Html.ImagesFormat);
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "condRoutesTable", "condDateTable", new string[] {
                        "condRouteRelUidColumn"}, new string[] {
                        "condDateRelatUidColumn"}, false),
            new System.Data.DataRelation("Relation2", "ohrRoutesdataTable", "ohrDataTable", new string[] {
                        "ohrRoutesRelUidColumn"}, new string[] {
                        "ohrDataRelUidColumn"}, false),
            new System.Data.DataRelation("Relation3", "uborRoutesTable", "uborDateTable", new string[] {
                        "uborRouteRelatUidColumn"}, new string[] {
                        "uborDateRelatUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.condRoutesTable,
            this.condDateTable,
            this.captionsTable,
            this.ohrRoutesdataTable,
            this.ohrDataTable,
            this.uborRoutesTable,
            this.uborDateTable});
            // 
            // condRoutesTable
            // 
            this.condRoutesTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.condRouteRelUidColumn,
            this.condRouteNamedataColumn,
            this.condRoutePlandataColumn,
            this.condRouteRealdataColumn,
            this.condRouteRealPodachadataColumn,
            this.condRoutePlanPodachadataColumn,
            this.condRouteLatedataColumn});
            this.condRoutesTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "condRouteRelUidColumn"}, false)});
            this.condRoutesTable.TableName = "condRoutesTable";
            this.condRouteRelUidColumn.ColumnName = "condRouteRelUidColumn";
            this.condRouteNamedataColumn.ColumnName = "condRouteNamedataColumn";
            this.condRoutePlandataColumn.ColumnName = "condRoutePlandataColumn";
            this.condRouteRealdataColumn.ColumnName = "condRouteRealdataColumn";
            this.condRouteRealPodachadataColumn.ColumnName = "condRouteRealPodachadataColumn";
            this.condRoutePlanPodachadataColumn.ColumnName = "condRoutePlanPodachadataColumn";
            this.condRouteLatedataColumn.ColumnName = "condRouteLatedataColumn";
            // 
            // condDateTable
            // 
            this.condDateTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.condDateRelatUidColumn,
            this.condDatePlaTimeColumn,
            this.condDatePlaLateColumn,
            this.condDateRealIdentColumn,
            this.condDateFIOColumn,
            this.condDateAllColumn,
            this.condDateNumColumn});
            this.condDateTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "condRoutesTable", new string[] {
                        "condRouteRelUidColumn"}, new string[] {
                        "condDateRelatUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.condDateTable.TableName = "condDateTable";
            this.condDateRelatUidColumn.ColumnName = "condDateRelatUidColumn";
            this.condDatePlaTimeColumn.ColumnName = "condDatePlaTimeColumn";
            this.condDatePlaLateColumn.ColumnName = "condDatePlaLateColumn";
            this.condDateRealIdentColumn.ColumnName = "condDateRealIdentColumn";
            this.condDateFIOColumn.ColumnName = "condDateFIOColumn";
            this.condDateAllColumn.ColumnName = "condDateAllColumn";
            this.condDateNumColumn.ColumnName = "condDateNumColumn";
            // 
            // captionsTable
            // 
            this.captionsTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.logoColumn,
            this.companyColumn,
            this.periodColumn});
            this.captionsTable.TableName = "captionsTable";
            this.logoColumn.ColumnName = "logoColumn";
            this.logoColumn.DataType = typeof(object);
            this.companyColumn.ColumnName = "companyColumn";
            this.periodColumn.ColumnName = "periodColumn";
            // 
            // ohrRoutesdataTable
            // 
            this.ohrRoutesdataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.ohrRoutesRelUidColumn,
            this.ohrRoutesNameColumn,
            this.ohrRoutesPlanTimeColumn,
            this.ohrRoutesRealTimeColumn,
            this.ohrRoutesPlanPodachaTimeColumn,
            this.ohrRoutesRealPodachaTimeColumn,
            this.ohrRoutesLateTimeColumn});
            this.ohrRoutesdataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "ohrRoutesRelUidColumn"}, false)});
            this.ohrRoutesdataTable.TableName = "ohrRoutesdataTable";
            this.ohrRoutesRelUidColumn.ColumnName = "ohrRoutesRelUidColumn";
            this.ohrRoutesNameColumn.ColumnName = "ohrRoutesNameColumn";
            this.ohrRoutesPlanTimeColumn.ColumnName = "ohrRoutesPlanTimeColumn";
            this.ohrRoutesRealTimeColumn.ColumnName = "ohrRoutesRealTimeColumn";
            this.ohrRoutesPlanPodachaTimeColumn.ColumnName = "ohrRoutesPlanPodachaTimeColumn";
            this.ohrRoutesRealPodachaTimeColumn.ColumnName = "ohrRoutesRealPodachaTimeColumn";
            this.ohrRoutesLateTimeColumn.ColumnName = "ohrRoutesLateTimeColumn";
            // 
            // ohrDataTable
            // 
            this.ohrDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.ohrDataRelUidColumn,
            this.ohrDataNumColumn,
            this.ohrDataPlanTimeColumn,
            this.ohrDataPlanOpozdTimeColumn,
            this.ohrDataRealIdentTimeColumn,
            this.ohrDataFIOColumn,
            this.ohrDataAllColumn});
            this.ohrDataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation2", "ohrRoutesdataTable", new string[] {
                        "ohrRoutesRelUidColumn"}, new string[] {
                        "ohrDataRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.ohrDataTable.TableName = "ohrDataTable";
            this.ohrDataRelUidColumn.ColumnName = "ohrDataRelUidColumn";
            this.ohrDataNumColumn.ColumnName = "ohrDataNumColumn";
            this.ohrDataPlanTimeColumn.ColumnName = "ohrDataPlanTimeColumn";
            this.ohrDataPlanOpozdTimeColumn.ColumnName = "ohrDataPlanOpozdTimeColumn";
            this.ohrDataRealIdentTimeColumn.ColumnName = "ohrDataRealIdentTimeColumn";
            this.ohrDataFIOColumn.ColumnName = "ohrDataFIOColumn";
            this.ohrDataAllColumn.ColumnName = "ohrDataAllColumn";
            // 
            // uborRoutesTable
            // 
            this.uborRoutesTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.uborRouteRelatUidColumn,
            this.uborRouteNameColumn,
            this.uborRoutePlanTimeColumn,
            this.uborRouteRealTimeColumn,
            this.uborRoutePlanPodachTimeColumn,
            this.uborRouteRealPodachTimeColumn,
            this.uborRouteLateTimeColumn});
            this.uborRoutesTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "uborRouteRelatUidColumn"}, false)});
            this.uborRoutesTable.TableName = "uborRoutesTable";
            this.uborRouteRelatUidColumn.ColumnName = "uborRouteRelatUidColumn";
            this.uborRouteNameColumn.ColumnName = "uborRouteNameColumn";
            this.uborRoutePlanTimeColumn.ColumnName = "uborRoutePlanTimeColumn";
            this.uborRouteRealTimeColumn.ColumnName = "uborRouteRealTimeColumn";
            this.uborRoutePlanPodachTimeColumn.ColumnName = "uborRoutePlanPodachTimeColumn";
            this.uborRouteRealPodachTimeColumn.ColumnName = "uborRouteRealPodachTimeColumn";
            this.uborRouteLateTimeColumn.ColumnName = "uborRouteLateTimeColumn";
            // 
            // uborDateTable
            // 
            this.uborDateTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.uborDateRelatUidColumn,
            this.uborDateNumColumn,
            this.uborDatePlanPointColumn,
            this.uborDateRealPointColumn,
            this.uborDateFIOColumn,
            this.uborDateAllColumn});
            this.uborDateTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation3", "uborRoutesTable", new string[] {
                        "uborRouteRelatUidColumn"}, new string[] {
                        "uborDateRelatUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.uborDateTable.TableName = "uborDateTable";
            this.uborDateRelatUidColumn.ColumnName = "uborDateRelatUidColumn";
            this.uborDateNumColumn.ColumnName = "uborDateNumColumn";
            this.uborDatePlanPointColumn.ColumnName = "uborDatePlanPointColumn";
            this.uborDateRealPointColumn.ColumnName = "uborDateRealPointColumn";
            this.uborDateFIOColumn.ColumnName = "uborDateFIOColumn";
            this.uborDateAllColumn.ColumnName = "uborDateAllColumn";
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
                        "Base"}, new object[] {
                        this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
            // 
            // fmElectroIdentsReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(809, 566);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmElectroIdentsReportForm";
            this.Text = "Детальный отчет по отметкам сотрудников";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.condRoutesTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.condDateTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.captionsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ohrRoutesdataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ohrDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uborRoutesTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uborDateTable)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        private System.Windows.Forms.Button selOhrbutton;
        private System.Windows.Forms.Button selCondbutton;
        private System.Windows.Forms.Button SelCleanbutton;
        private System.Windows.Forms.Button delOhrbutton;
        private System.Windows.Forms.Button delCondbutton;
        private System.Windows.Forms.Button delCleanbutton;
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private System.Data.DataSet dataSet1;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private System.Data.DataTable captionsTable;
        private System.Data.DataColumn logoColumn;
        private System.Data.DataColumn companyColumn;
        private System.Data.DataColumn periodColumn;
        private System.Data.DataTable condRoutesTable;
        private System.Data.DataColumn condRouteRelUidColumn;
        private System.Data.DataColumn condRouteNamedataColumn;
        private System.Data.DataColumn condRoutePlandataColumn;
        private System.Data.DataColumn condRouteRealdataColumn;
        private System.Data.DataColumn condRouteRealPodachadataColumn;
        private System.Data.DataColumn condRoutePlanPodachadataColumn;
        private System.Data.DataColumn condRouteLatedataColumn;
        private System.Data.DataTable condDateTable;
        private System.Data.DataColumn condDateRelatUidColumn;
        private System.Data.DataColumn condDatePlaTimeColumn;
        private System.Data.DataColumn condDatePlaLateColumn;
        private System.Data.DataColumn condDateRealIdentColumn;
        private System.Data.DataColumn condDateFIOColumn;
        private System.Data.DataColumn condDateAllColumn;
        private System.Data.DataColumn condDateNumColumn;
        private System.Data.DataTable ohrRoutesdataTable;
        private System.Data.DataColumn ohrRoutesRelUidColumn;
        private System.Data.DataColumn ohrRoutesNameColumn;
        private System.Data.DataColumn ohrRoutesPlanTimeColumn;
        private System.Data.DataColumn ohrRoutesRealTimeColumn;
        private System.Data.DataColumn ohrRoutesPlanPodachaTimeColumn;
        private System.Data.DataColumn ohrRoutesRealPodachaTimeColumn;
        private System.Data.DataColumn ohrRoutesLateTimeColumn;
        private System.Data.DataTable ohrDataTable;
        private System.Data.DataColumn ohrDataRelUidColumn;
        private System.Data.DataColumn ohrDataNumColumn;
        private System.Data.DataColumn ohrDataPlanTimeColumn;
        private System.Data.DataColumn ohrDataPlanOpozdTimeColumn;
        private System.Data.DataColumn ohrDataRealIdentTimeColumn;
        private System.Data.DataColumn ohrDataFIOColumn;
        private System.Data.DataColumn ohrDataAllColumn;
        private System.Data.DataTable uborRoutesTable;
        private System.Data.DataColumn uborRouteRelatUidColumn;
        private System.Data.DataColumn uborRouteNameColumn;
        private System.Data.DataColumn uborRoutePlanTimeColumn;
        private System.Data.DataColumn uborRouteRealTimeColumn;
        private System.Data.DataColumn uborRoutePlanPodachTimeColumn;
        private System.Data.DataColumn uborRouteRealPodachTimeColumn;
        private System.Data.DataColumn uborRouteLateTimeColumn;
        private System.Data.DataTable uborDateTable;
        private System.Data.DataColumn uborDateRelatUidColumn;
        private System.Data.DataColumn uborDateNumColumn;
        private System.Data.DataColumn uborDatePlanPointColumn;
        private System.Data.DataColumn uborDateRealPointColumn;
        private System.Data.DataColumn uborDateFIOColumn;
        private System.Data.DataColumn uborDateAllColumn;        
    }
}
