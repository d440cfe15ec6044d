namespace ZenlaTor
{
    partial class fmElectroIdentsSvodReportForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmElectroIdentsSvodReportForm));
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
            this.condDateTable = new System.Data.DataTable();
            this.condDateFIOColumn = new System.Data.DataColumn();
            this.condDateNumColumn = new System.Data.DataColumn();
            this.condDateAlarmColumn = new System.Data.DataColumn();
            this.captionsTable = new System.Data.DataTable();
            this.logoColumn = new System.Data.DataColumn();
            this.companyColumn = new System.Data.DataColumn();
            this.periodColumn = new System.Data.DataColumn();
            this.ohrDataTable = new System.Data.DataTable();
            this.ohrDataNumColumn = new System.Data.DataColumn();
            this.ohrDataFIOColumn = new System.Data.DataColumn();
            this.ohrDateAlarmColumn = new System.Data.DataColumn();
            this.ohrDateProstoyColumn = new System.Data.DataColumn();
            this.uborDateTable = new System.Data.DataTable();
            this.uborDateNumColumn = new System.Data.DataColumn();
            this.uborDateFIOColumn = new System.Data.DataColumn();
            this.uborDateAlarmColumn = new System.Data.DataColumn();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.condDateTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.captionsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ohrDataTable)).BeginInit();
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
            this.reportViewer1.StringRegKey = "{REGISTRATION-KEY}";
            this.reportViewer1.TabIndex = 17;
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Css;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Png;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.condDateTable,
            this.captionsTable,
            this.ohrDataTable,
            this.uborDateTable});
            // 
            // condDateTable
            // 
            this.condDateTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.condDateFIOColumn,
            this.condDateNumColumn,
            this.condDateAlarmColumn});
            this.condDateTable.TableName = "condDateTable";
            // 
            // condDateFIOColumn
            // 
            this.condDateFIOColumn.ColumnName = "condDateFIOColumn";
            // 
            // condDateNumColumn
            // 
            this.condDateNumColumn.ColumnName = "condDateNumColumn";
            // 
            // condDateAlarmColumn
            // 
            this.condDateAlarmColumn.ColumnName = "condDateAlarmColumn";
            // 
            // captionsTable
            // 
            this.captionsTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.logoColumn,
            this.companyColumn,
            this.periodColumn});
            this.captionsTable.TableName = "captionsTable";
            // 
            // logoColumn
            // 
            this.logoColumn.ColumnName = "logoColumn";
            this.logoColumn.DataType = typeof(object);
            // 
            // companyColumn
            // 
            this.companyColumn.ColumnName = "companyColumn";
            // 
            // periodColumn
            // 
            this.periodColumn.ColumnName = "periodColumn";
            // 
            // ohrDataTable
            // 
            this.ohrDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.ohrDataNumColumn,
            this.ohrDataFIOColumn,
            this.ohrDateAlarmColumn,
            this.ohrDateProstoyColumn});
            this.ohrDataTable.TableName = "ohrDataTable";
            // 
            // ohrDataNumColumn
            // 
            this.ohrDataNumColumn.ColumnName = "ohrDataNumColumn";
            // 
            // ohrDataFIOColumn
            // 
            this.ohrDataFIOColumn.ColumnName = "ohrDataFIOColumn";
            // 
            // ohrDateAlarmColumn
            // 
            this.ohrDateAlarmColumn.ColumnName = "ohrDateAlarmColumn";
            // 
            // ohrDateProstoyColumn
            // 
            this.ohrDateProstoyColumn.ColumnName = "ohrDateProstoyColumn";
            // 
            // uborDateTable
            // 
            this.uborDateTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.uborDateNumColumn,
            this.uborDateFIOColumn,
            this.uborDateAlarmColumn});
            this.uborDateTable.TableName = "uborDateTable";
            // 
            // uborDateNumColumn
            // 
            this.uborDateNumColumn.ColumnName = "uborDateNumColumn";
            // 
            // uborDateFIOColumn
            // 
            this.uborDateFIOColumn.ColumnName = "uborDateFIOColumn";
            // 
            // uborDateAlarmColumn
            // 
            this.uborDateAlarmColumn.ColumnName = "uborDateAlarmColumn";
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            ((object)(this.dataSet1))});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REGISTRATION-KEY}";
            // 
            // fmElectroIdentsSvodReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(809, 566);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmElectroIdentsSvodReportForm";
            this.Text = "Сводный отчет по отметкам сотрудников";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.condDateTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.captionsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ohrDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uborDateTable)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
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
        private System.Data.DataTable condDateTable;
        private System.Data.DataColumn condDateFIOColumn;
        private System.Data.DataColumn condDateNumColumn;
        private System.Data.DataTable ohrDataTable;
        private System.Data.DataColumn ohrDataNumColumn;
        private System.Data.DataColumn ohrDataFIOColumn;
        private System.Data.DataTable uborDateTable;
        private System.Data.DataColumn uborDateNumColumn;
        private System.Data.DataColumn uborDateFIOColumn;
        private System.Data.DataColumn condDateAlarmColumn;
        private System.Data.DataColumn ohrDateAlarmColumn;
        private System.Data.DataColumn ohrDateProstoyColumn;
        private System.Data.DataColumn uborDateAlarmColumn;
    }
}
