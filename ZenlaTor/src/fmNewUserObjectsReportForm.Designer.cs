namespace ZenlaTor
{
    partial class fmNewUserObjectsReportForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewUserObjectsReportForm));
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
            this.label1 = new System.Windows.Forms.Label();
            this.showVistiPointscheckBox = new System.Windows.Forms.CheckBox();
            this.showNotVisistPointscheckBox = new System.Windows.Forms.CheckBox();
            this.userObjTreeView = new System.Windows.Forms.TreeView();
            this.label2 = new System.Windows.Forms.Label();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.nObjectsTable = new System.Data.DataTable();
            this.nObjectUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.nRelObjectUidColumn = new System.Data.DataColumn();
            this.objNameColumn = new System.Data.DataColumn();
            this.numberColumn = new System.Data.DataColumn();
            this.inputTimeColumn = new System.Data.DataColumn();
            this.outputTimeColumn = new System.Data.DataColumn();
            this.numSensorActColumn = new System.Data.DataColumn();
            this.inTimeColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nObjectsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(208, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(558, 560);
            this.reportViewer1.Source = this.inlineFuelReport;
            this.reportViewer1.StringRegKey = "{CDAADGAACZAADHAAC7AADAAADDAADKAAAKAAB4AACKAAB3AAB9AACBAACGAA}";
            this.reportViewer1.TabIndex = 12;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Normal;
            // 
            // inlineFuelReport
            // 
            this.inlineFuelReport.DocumentStream = resources.GetString("inlineFuelReport.DocumentStream");
            this.inlineFuelReport.ReportName = "";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.showVistiPointscheckBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.showNotVisistPointscheckBox, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(208, 274);
            this.tableLayoutPanel1.TabIndex = 11;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 102);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(202, 169);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            this.ObjectsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterSelect);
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
            this.tableLayoutPanel2.Size = new System.Drawing.Size(202, 31);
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
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 83);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(202, 16);
            this.label1.TabIndex = 10;
            this.label1.Text = "Объекты:";
            // 
            // showVistiPointscheckBox
            // 
            this.showVistiPointscheckBox.AutoSize = true;
            this.showVistiPointscheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.showVistiPointscheckBox.Location = new System.Drawing.Point(3, 40);
            this.showVistiPointscheckBox.Name = "showVistiPointscheckBox";
            this.showVistiPointscheckBox.Size = new System.Drawing.Size(202, 17);
            this.showVistiPointscheckBox.TabIndex = 11;
            this.showVistiPointscheckBox.Text = "Показать только посещенные";
            this.showVistiPointscheckBox.UseVisualStyleBackColor = true;
            this.showVistiPointscheckBox.CheckedChanged += new System.EventHandler(this.showVistiPointscheckBox_CheckedChanged);
            // 
            // showNotVisistPointscheckBox
            // 
            this.showNotVisistPointscheckBox.AutoSize = true;
            this.showNotVisistPointscheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.showNotVisistPointscheckBox.Location = new System.Drawing.Point(3, 63);
            this.showNotVisistPointscheckBox.Name = "showNotVisistPointscheckBox";
            this.showNotVisistPointscheckBox.Size = new System.Drawing.Size(202, 17);
            this.showNotVisistPointscheckBox.TabIndex = 11;
            this.showNotVisistPointscheckBox.Text = "Показать только непосещенные";
            this.showNotVisistPointscheckBox.UseVisualStyleBackColor = true;
            this.showNotVisistPointscheckBox.CheckedChanged += new System.EventHandler(this.showNotVisistPointscheckBox_CheckedChanged);
            // 
            // userObjTreeView
            // 
            this.userObjTreeView.CheckBoxes = true;
            this.userObjTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userObjTreeView.Location = new System.Drawing.Point(0, 292);
            this.userObjTreeView.Name = "userObjTreeView";
            this.userObjTreeView.ShowNodeToolTips = true;
            this.userObjTreeView.Size = new System.Drawing.Size(208, 268);
            this.userObjTreeView.TabIndex = 9;
            this.userObjTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.userObjTreeView_AfterCheck);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(0, 279);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(154, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Пользовательские объекты:";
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
            new System.Data.DataRelation("Relation1", "Objects", "data", new string[] {
                        "nObjectUidColumn"}, new string[] {
                        "nRelObjectUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.nObjectsTable,
            this.dataTable});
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
            this.nObjectUidColumn.DataType = typeof (long);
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
            this.nCompanyLogoColumn.DataType = typeof (object);
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.nRelObjectUidColumn,
            this.objNameColumn,
            this.numberColumn,
            this.inputTimeColumn,
            this.outputTimeColumn,
            this.numSensorActColumn,
            this.inTimeColumn});
            this.dataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "Objects", new string[] {
                        "nObjectUidColumn"}, new string[] {
                        "nRelObjectUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.Cascade, System.Data.Rule.None)});
            this.dataTable.TableName = "data";
            // 
            // nRelObjectUidColumn
            // 
            this.nRelObjectUidColumn.Caption = "nRelObjectUidColumn";
            this.nRelObjectUidColumn.ColumnName = "nRelObjectUidColumn";
            this.nRelObjectUidColumn.DataType = typeof (long);
            // 
            // objNameColumn
            // 
            this.objNameColumn.ColumnName = "objNameColumn";
            // 
            // numberColumn
            // 
            this.numberColumn.ColumnName = "numberColumn";
            // 
            // inputTimeColumn
            // 
            this.inputTimeColumn.ColumnName = "inputTimeColumn";
            // 
            // outputTimeColumn
            // 
            this.outputTimeColumn.ColumnName = "outputTimeColumn";
            // 
            // numSensorActColumn
            // 
            this.numSensorActColumn.ColumnName = "numSensorActColumn";
            // 
            // inTimeColumn
            // 
            this.inTimeColumn.ColumnName = "inTimeColumn";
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Minimal;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.PNG;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.userObjTreeView);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(208, 560);
            this.panel1.TabIndex = 13;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 274);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(208, 5);
            this.splitter1.TabIndex = 12;
            this.splitter1.TabStop = false;
            // 
            // fmNewUserObjectsReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(766, 560);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.panel1);
            this.Name = "fmNewUserObjectsReportForm";
            this.Text = "Отчет по посещению пользовательских объектов";
            this.Load += new System.EventHandler(this.fmNewUserObjectsReportForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nObjectsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private FM_Library.fmObjectGroupsGroup Groups;
        private FM_Library.fmServer Client;
        private MainForm mainForm;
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
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn nRelObjectUidColumn;
        private System.Data.DataColumn objNameColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineFuelReport;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private System.Windows.Forms.TreeView userObjTreeView;
        private System.Data.DataColumn numberColumn;
        private System.Data.DataColumn inputTimeColumn;
        private System.Data.DataColumn outputTimeColumn;
        private System.Data.DataColumn numSensorActColumn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Data.DataColumn inTimeColumn;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.CheckBox showVistiPointscheckBox;
        private System.Windows.Forms.CheckBox showNotVisistPointscheckBox;
    }
}
