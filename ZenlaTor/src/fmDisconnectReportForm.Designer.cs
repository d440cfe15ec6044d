namespace ZenlaTor
{
    partial class fmDisconnectReportForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmDisconnectReportForm));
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
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.CreateButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.minTimenumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.objTable = new System.Data.DataTable();
            this.nObjUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            this.gpsCountColumn = new System.Data.DataColumn();
            this.gpsTimeColumn = new System.Data.DataColumn();
            this.gsmTimeColumn = new System.Data.DataColumn();
            this.gsmCountColumn = new System.Data.DataColumn();
            this.pwrCountColumn = new System.Data.DataColumn();
            this.pwrTimeColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.TimeColumn = new System.Data.DataColumn();
            this.DistColumn = new System.Data.DataColumn();
            this.ParkColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.StartColumn = new System.Data.DataColumn();
            this.EndColumn = new System.Data.DataColumn();
            this.AddressColumn = new System.Data.DataColumn();
            this.LatColumn = new System.Data.DataColumn();
            this.LonColumn = new System.Data.DataColumn();
            this.lineDistColumn = new System.Data.DataColumn();
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.compDataTable = new System.Data.DataTable();
            this.compNameColumn = new System.Data.DataColumn();
            this.compLogoColumn = new System.Data.DataColumn();
            this.compPeriodColumn = new System.Data.DataColumn();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.minTimenumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).BeginInit();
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
            this.reportViewer1.StringRegKey = "{REPORTING_LICENSE_KEY}";
            this.reportViewer1.TabIndex = 11;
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
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 69F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(242, 609);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 158F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 79F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.minTimenumericUpDown, 1, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(237, 63);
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
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(151, 26);
            this.label1.TabIndex = 7;
            this.label1.Text = "Минимальная длительность потери связи (мин):";
            // 
            // minTimenumericUpDown
            // 
            this.minTimenumericUpDown.Location = new System.Drawing.Point(161, 33);
            this.minTimenumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.minTimenumericUpDown.Name = "minTimenumericUpDown";
            this.minTimenumericUpDown.Size = new System.Drawing.Size(73, 20);
            this.minTimenumericUpDown.TabIndex = 8;
            this.minTimenumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 72);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(237, 534);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            this.dataSet1});
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REPORTING_LICENSE_KEY}";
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
            this.compDataTable});
            // 
            // objTable
            // 
            this.objTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.nObjUidColumn,
            this.nObjectNameColumn,
            this.nPeriodColumn,
            this.nCompanyNameColumn,
            this.nCompanyLogoColumn,
            this.gpsCountColumn,
            this.gpsTimeColumn,
            this.gsmTimeColumn,
            this.gsmCountColumn,
            this.pwrCountColumn,
            this.pwrTimeColumn});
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
            // gpsCountColumn
            // 
            this.gpsCountColumn.ColumnName = "gpsCountColumn";
            // 
            // gpsTimeColumn
            // 
            this.gpsTimeColumn.ColumnName = "gpsTimeColumn";
            // 
            // gsmTimeColumn
            // 
            this.gsmTimeColumn.ColumnName = "gsmTimeColumn";
            // 
            // gsmCountColumn
            // 
            this.gsmCountColumn.ColumnName = "gsmCountColumn";
            // 
            // pwrCountColumn
            // 
            this.pwrCountColumn.ColumnName = "pwrCountColumn";
            // 
            // pwrTimeColumn
            // 
            this.pwrTimeColumn.ColumnName = "pwrTimeColumn";
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.TimeColumn,
            this.DistColumn,
            this.ParkColumn,
            this.ObRelUidColumn,
            this.StartColumn,
            this.EndColumn,
            this.AddressColumn,
            this.LatColumn,
            this.LonColumn,
            this.lineDistColumn});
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
            // ParkColumn
            // 
            this.ParkColumn.ColumnName = "ParkColumn";
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // StartColumn
            // 
            this.StartColumn.ColumnName = "StartColumn";
            // 
            // EndColumn
            // 
            this.EndColumn.ColumnName = "EndColumn";
            // 
            // AddressColumn
            // 
            this.AddressColumn.ColumnName = "AddressColumn";
            // 
            // LatColumn
            // 
            this.LatColumn.ColumnName = "LatColumn";
            // 
            // LonColumn
            // 
            this.LonColumn.ColumnName = "LonColumn";
            // 
            // lineDistColumn
            // 
            this.lineDistColumn.ColumnName = "lineDistColumn";
            this.lineDistColumn.DataType = typeof(double);
            // 
            // emfExportFilter1
            // 
            this.emfExportFilter1.ExtraParameters = extraParameters1;
            // 
            // csvExportFilter1
            // 
            this.csvExportFilter1.ExtraParameters = extraParameters2;
            // 
            // excelExportFilter1
            // 
            this.excelExportFilter1.ExtraParameters = extraParameters3;
            // 
            // excelXmlExportFilter1
            // 
            this.excelXmlExportFilter1.ExtraParameters = extraParameters4;
            // 
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = extraParameters5;
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Exact;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Png;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters6;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // pdfExportFilter1
            // 
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extraParameters7;
            this.pdfExportFilter1.ImageQuality = 100;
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
            // fmDisconnectReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 609);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmDisconnectReportForm";
            this.Text = "Отчет по разрывам связи";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.minTimenumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nCompanyLogoColumn;
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn DistColumn;
        private System.Data.DataColumn ParkColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataColumn StartColumn;
        private System.Data.DataColumn EndColumn;
        private System.Data.DataColumn AddressColumn;
        private System.Data.DataColumn LatColumn;
        private System.Data.DataColumn LonColumn;
        private System.Data.DataColumn lineDistColumn;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown minTimenumericUpDown;
        private System.Data.DataColumn gpsCountColumn;
        private System.Data.DataColumn gpsTimeColumn;
        private System.Data.DataColumn gsmTimeColumn;
        private System.Data.DataColumn gsmCountColumn;
        private System.Data.DataColumn pwrCountColumn;
        private System.Data.DataColumn pwrTimeColumn;
        private System.Data.DataTable compDataTable;
        private System.Data.DataColumn compNameColumn;
        private System.Data.DataColumn compLogoColumn;
        private System.Data.DataColumn compPeriodColumn;

    }
}
