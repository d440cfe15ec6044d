namespace ZenlaTor
{
    partial class fmWorkTimeReportForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmWorkTimeReportForm));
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
            this.splitcheckBox = new System.Windows.Forms.CheckBox();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.objTable = new System.Data.DataTable();
            this.nObjUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.objWorkDistColumn = new System.Data.DataColumn();
            this.objWorkFuelColumn = new System.Data.DataColumn();
            this.objWorkRunColumn = new System.Data.DataColumn();
            this.objWorkParkColumn = new System.Data.DataColumn();
            this.objWorkMotoColumn = new System.Data.DataColumn();
            this.objRestDistColumn = new System.Data.DataColumn();
            this.objRestFuelColumn = new System.Data.DataColumn();
            this.objRestRunColumn = new System.Data.DataColumn();
            this.objRestParkColumn = new System.Data.DataColumn();
            this.objRestMotoColumn = new System.Data.DataColumn();
            this.objWorkDataColumn = new System.Data.DataColumn();
            this.objNeedNameColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.ZoneNameColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.zoneWorkDistColumn = new System.Data.DataColumn();
            this.zoneWorkFuelColumn = new System.Data.DataColumn();
            this.zoneWorkTimeColumn = new System.Data.DataColumn();
            this.zoneRestDistColumn = new System.Data.DataColumn();
            this.zoneRestFuelColumn = new System.Data.DataColumn();
            this.zoneRestTimeColumn = new System.Data.DataColumn();
            this.totalTable = new System.Data.DataTable();
            this.ObjToTotalUidColumn = new System.Data.DataColumn();
            this.TotalZoneNameColumn = new System.Data.DataColumn();
            this.TotalZoneTypeColumn = new System.Data.DataColumn();
            this.TotalNumColumn = new System.Data.DataColumn();
            this.TotalDistColumn = new System.Data.DataColumn();
            this.TotalProcColumn = new System.Data.DataColumn();
            this.TotalTimeColumn = new System.Data.DataColumn();
            this.compDataTable = new System.Data.DataTable();
            this.compLogoColumn = new System.Data.DataColumn();
            this.compNameColumn = new System.Data.DataColumn();
            this.compPeriodColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).BeginInit();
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
            this.reportViewer1.Size = new System.Drawing.Size(589, 503);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "<REPORTING_REGISTRATION_KEY>";
            this.reportViewer1.TabIndex = 11;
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
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 503);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 37);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(221, 463);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 81F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.splitcheckBox, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(221, 28);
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
            // splitcheckBox
            // 
            this.splitcheckBox.AutoSize = true;
            this.splitcheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitcheckBox.Location = new System.Drawing.Point(84, 3);
            this.splitcheckBox.Name = "splitcheckBox";
            this.splitcheckBox.Size = new System.Drawing.Size(134, 24);
            this.splitcheckBox.TabIndex = 7;
            this.splitcheckBox.Text = "Разбить по дням";
            this.splitcheckBox.UseVisualStyleBackColor = true;
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            ((object)(this.dataSet1))});
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "<REPORTING_REGISTRATION_KEY>";
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "Objects", "Data", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.objTable,
            this.dataTable,
            this.totalTable,
            this.compDataTable});
            // 
            // objTable
            // 
            this.objTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.nObjUidColumn,
            this.nObjectNameColumn,
            this.nPeriodColumn,
            this.nCompanyNameColumn,
            this.objWorkDistColumn,
            this.objWorkFuelColumn,
            this.objWorkRunColumn,
            this.objWorkParkColumn,
            this.objWorkMotoColumn,
            this.objRestDistColumn,
            this.objRestFuelColumn,
            this.objRestRunColumn,
            this.objRestParkColumn,
            this.objRestMotoColumn,
            this.objWorkDataColumn,
            this.objNeedNameColumn});
            this.objTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "nObjUidColumn"}, false)});
            this.objTable.TableName = "Objects";
            // 
            // nObjUidColumn
            // 
            this.nObjUidColumn.ColumnName = "nObjUidColumn";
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
            // objWorkDistColumn
            // 
            this.objWorkDistColumn.ColumnName = "objWorkDistColumn";
            // 
            // objWorkFuelColumn
            // 
            this.objWorkFuelColumn.ColumnName = "objWorkFuelColumn";
            // 
            // objWorkRunColumn
            // 
            this.objWorkRunColumn.ColumnName = "objWorkRunColumn";
            // 
            // objWorkParkColumn
            // 
            this.objWorkParkColumn.ColumnName = "objWorkParkColumn";
            // 
            // objWorkMotoColumn
            // 
            this.objWorkMotoColumn.ColumnName = "objWorkMotoColumn";
            // 
            // objRestDistColumn
            // 
            this.objRestDistColumn.ColumnName = "objRestDistColumn";
            // 
            // objRestFuelColumn
            // 
            this.objRestFuelColumn.ColumnName = "objRestFuelColumn";
            // 
            // objRestRunColumn
            // 
            this.objRestRunColumn.ColumnName = "objRestRunColumn";
            // 
            // objRestParkColumn
            // 
            this.objRestParkColumn.ColumnName = "objRestParkColumn";
            // 
            // objRestMotoColumn
            // 
            this.objRestMotoColumn.ColumnName = "objRestMotoColumn";
            // 
            // objWorkDataColumn
            // 
            this.objWorkDataColumn.ColumnName = "objWorkDataColumn";
            // 
            // objNeedNameColumn
            // 
            this.objNeedNameColumn.ColumnName = "objNeedNameColumn";
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.ZoneNameColumn,
            this.ObRelUidColumn,
            this.zoneWorkDistColumn,
            this.zoneWorkFuelColumn,
            this.zoneWorkTimeColumn,
            this.zoneRestDistColumn,
            this.zoneRestFuelColumn,
            this.zoneRestTimeColumn});
            this.dataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "Objects", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.dataTable.TableName = "Data";
            // 
            // ZoneNameColumn
            // 
            this.ZoneNameColumn.ColumnName = "ZoneNameColumn";
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            // 
            // zoneWorkDistColumn
            // 
            this.zoneWorkDistColumn.Caption = "Column";
            this.zoneWorkDistColumn.ColumnName = "zoneWorkDistColumn";
            // 
            // zoneWorkFuelColumn
            // 
            this.zoneWorkFuelColumn.ColumnName = "zoneWorkFuelColumn";
            // 
            // zoneWorkTimeColumn
            // 
            this.zoneWorkTimeColumn.ColumnName = "zoneWorkTimeColumn";
            // 
            // zoneRestDistColumn
            // 
            this.zoneRestDistColumn.ColumnName = "zoneRestDistColumn";
            // 
            // zoneRestFuelColumn
            // 
            this.zoneRestFuelColumn.ColumnName = "zoneRestFuelColumn";
            // 
            // zoneRestTimeColumn
            // 
            this.zoneRestTimeColumn.ColumnName = "zoneRestTimeColumn";
            // 
            // totalTable
            // 
            this.totalTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.ObjToTotalUidColumn,
            this.TotalZoneNameColumn,
            this.TotalZoneTypeColumn,
            this.TotalNumColumn,
            this.TotalDistColumn,
            this.TotalProcColumn,
            this.TotalTimeColumn});
            this.totalTable.TableName = "Total";
            // 
            // ObjToTotalUidColumn
            // 
            this.ObjToTotalUidColumn.ColumnName = "ObjToTotalUidColumn";
            this.ObjToTotalUidColumn.DataType = typeof(long);
            // 
            // TotalZoneNameColumn
            // 
            this.TotalZoneNameColumn.ColumnName = "TotalZoneNameColumn";
            // 
            // TotalZoneTypeColumn
            // 
            this.TotalZoneTypeColumn.ColumnName = "TotalZoneTypeColumn";
            // 
            // TotalNumColumn
            // 
            this.TotalNumColumn.ColumnName = "TotalNumColumn";
            // 
            // TotalDistColumn
            // 
            this.TotalDistColumn.ColumnName = "TotalDistColumn";
            this.TotalDistColumn.DataType = typeof(double);
            // 
            // TotalProcColumn
            // 
            this.TotalProcColumn.ColumnName = "TotalProcColumn";
            // 
            // TotalTimeColumn
            // 
            this.TotalTimeColumn.ColumnName = "TotalTimeColumn";
            // 
            // compDataTable
            // 
            this.compDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.compLogoColumn,
            this.compNameColumn,
            this.compPeriodColumn});
            this.compDataTable.TableName = "Company";
            // 
            // compLogoColumn
            // 
            this.compLogoColumn.ColumnName = "compLogoColumn";
            this.compLogoColumn.DataType = typeof(object);
            // 
            // compNameColumn
            // 
            this.compNameColumn.ColumnName = "compNameColumn";
            // 
            // compPeriodColumn
            // 
            this.compPeriodColumn.ColumnName = "compPeriodColumn";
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
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters6;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = extraParameters7;
            this.htmlExportFilter1.Formatting = default(PerpetuumSoft.Reporting.Export.Html.Formatting);
            this.htmlExportFilter1.ImagesFormat = default(PerpetuumSoft.Reporting.Export.Html.ImagesFormat);
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // nCompanyLogoColumn
            // 
            this.nCompanyLogoColumn.ColumnName = "nCompanyLogoColumn";
            this.nCompanyLogoColumn.DataType = typeof(object);
            // 
            // fmWorkTimeReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(816, 503);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmWorkTimeReportForm";
            this.Text = "Отчет по рабочему времени";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).EndInit();
            this.ResumeLayout(false);

        }

        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nCompanyLogoColumn;
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn ZoneNameColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataTable totalTable;
        private System.Data.DataColumn ObjToTotalUidColumn;
        private System.Data.DataColumn TotalZoneNameColumn;
        private System.Data.DataColumn TotalZoneTypeColumn;
        private System.Data.DataColumn TotalNumColumn;
        private System.Data.DataColumn TotalDistColumn;
        private System.Data.DataColumn TotalProcColumn;
        private System.Data.DataColumn TotalTimeColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private System.Data.DataTable compDataTable;
        private System.Data.DataColumn compNameColumn;
        private System.Data.DataColumn compLogoColumn;
        private System.Data.DataColumn compPeriodColumn;
        private System.Data.DataColumn objWorkDistColumn;
        private System.Data.DataColumn objWorkFuelColumn;
        private System.Data.DataColumn objWorkRunColumn;
        private System.Data.DataColumn objWorkParkColumn;
        private System.Data.DataColumn objWorkMotoColumn;
        private System.Data.DataColumn objRestDistColumn;
        private System.Data.DataColumn objRestFuelColumn;
        private System.Data.DataColumn objRestRunColumn;
        private System.Data.DataColumn objRestParkColumn;
        private System.Data.DataColumn objRestMotoColumn;
        private System.Data.DataColumn zoneWorkDistColumn;
        private System.Data.DataColumn zoneWorkFuelColumn;
        private System.Data.DataColumn zoneWorkTimeColumn;
        private System.Data.DataColumn zoneRestDistColumn;
        private System.Data.DataColumn zoneRestFuelColumn;
        private System.Data.DataColumn zoneRestTimeColumn;
        private System.Data.DataColumn objWorkDataColumn;
        private System.Data.DataColumn objNeedNameColumn;
        private System.Windows.Forms.CheckBox splitcheckBox;
    }
}
