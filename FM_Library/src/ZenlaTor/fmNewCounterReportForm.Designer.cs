namespace ZenlaTor
{
    partial class fmNewCounterReportForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewCounterReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.FirstDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.FirstTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SplitCheckBox = new System.Windows.Forms.CheckBox();
            this.SplitMonthCheckBox = new System.Windows.Forms.CheckBox();
            this.CreateButton = new System.Windows.Forms.Button();
            this.GraphcheckBox = new System.Windows.Forms.CheckBox();
            this.GraphcomboBox = new System.Windows.Forms.ComboBox();
            this.UseSubcheckBox = new System.Windows.Forms.CheckBox();
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.objTable = new System.Data.DataTable();
            this.nObjUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            this.nTotalCount1Column = new System.Data.DataColumn();
            this.nTotalCount2Column = new System.Data.DataColumn();
            this.nNameCount2Column = new System.Data.DataColumn();
            this.nNameCount1Column = new System.Data.DataColumn();
            this.nGraphColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.TimeColumn = new System.Data.DataColumn();
            this.Count1Column = new System.Data.DataColumn();
            this.Count2Column = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.graphTable = new System.Data.DataTable();
            this.XColumn = new System.Data.DataColumn();
            this.YColumn = new System.Data.DataColumn();
            this.Y2Column = new System.Data.DataColumn();
            this.graphSensUidColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.graphTable)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(200, 100);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(106, 100);
            this.label1.TabIndex = 0;
            this.label1.Text = "Показать данные с";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(3, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(132, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "по";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 259F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 207F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(259, 448);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 210);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(253, 235);
            this.ObjectsTreeView.TabIndex = 8;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.label4, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.FirstDatedateTimePicker, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.SecondDatedateTimePicker, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.FirstTimedateTimePicker, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.SecondTimedateTimePicker, 1, 3);
            this.tableLayoutPanel3.Controls.Add(this.SplitCheckBox, 1, 5);
            this.tableLayoutPanel3.Controls.Add(this.SplitMonthCheckBox, 0, 5);
            this.tableLayoutPanel3.Controls.Add(this.CreateButton, 0, 7);
            this.tableLayoutPanel3.Controls.Add(this.GraphcheckBox, 0, 6);
            this.tableLayoutPanel3.Controls.Add(this.GraphcomboBox, 1, 6);
            this.tableLayoutPanel3.Controls.Add(this.UseSubcheckBox, 0, 4);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 8;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(253, 201);
            this.tableLayoutPanel3.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Location = new System.Drawing.Point(3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(132, 20);
            this.label3.TabIndex = 0;
            this.label3.Text = "Показать данные с";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Location = new System.Drawing.Point(3, 46);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(132, 20);
            this.label4.TabIndex = 1;
            this.label4.Text = "по";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FirstDatedateTimePicker
            // 
            this.FirstDatedateTimePicker.Location = new System.Drawing.Point(3, 23);
            this.FirstDatedateTimePicker.Name = "FirstDatedateTimePicker";
            this.FirstDatedateTimePicker.Size = new System.Drawing.Size(131, 20);
            this.FirstDatedateTimePicker.TabIndex = 2;
            // 
            // SecondDatedateTimePicker
            // 
            this.SecondDatedateTimePicker.Location = new System.Drawing.Point(3, 69);
            this.SecondDatedateTimePicker.Name = "SecondDatedateTimePicker";
            this.SecondDatedateTimePicker.Size = new System.Drawing.Size(131, 20);
            this.SecondDatedateTimePicker.TabIndex = 3;
            // 
            // FirstTimedateTimePicker
            // 
            this.FirstTimedateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FirstTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.FirstTimedateTimePicker.Location = new System.Drawing.Point(141, 23);
            this.FirstTimedateTimePicker.Name = "FirstTimedateTimePicker";
            this.FirstTimedateTimePicker.ShowUpDown = true;
            this.FirstTimedateTimePicker.Size = new System.Drawing.Size(112, 20);
            this.FirstTimedateTimePicker.TabIndex = 4;
            // 
            // SecondTimedateTimePicker
            // 
            this.SecondTimedateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SecondTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.SecondTimedateTimePicker.Location = new System.Drawing.Point(141, 69);
            this.SecondTimedateTimePicker.Name = "SecondTimedateTimePicker";
            this.SecondTimedateTimePicker.ShowUpDown = true;
            this.SecondTimedateTimePicker.Size = new System.Drawing.Size(112, 20);
            this.SecondTimedateTimePicker.TabIndex = 5;
            // 
            // SplitCheckBox
            // 
            this.SplitCheckBox.AutoSize = true;
            this.SplitCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitCheckBox.Location = new System.Drawing.Point(141, 118);
            this.SplitCheckBox.Name = "SplitCheckBox";
            this.SplitCheckBox.Size = new System.Drawing.Size(112, 24);
            this.SplitCheckBox.TabIndex = 7;
            this.SplitCheckBox.Text = "Разбить по дням";
            this.SplitCheckBox.UseVisualStyleBackColor = true;
            this.SplitCheckBox.CheckedChanged += new System.EventHandler(this.SplitCheckBox_CheckedChanged);
            // 
            // SplitMonthCheckBox
            // 
            this.SplitMonthCheckBox.AutoSize = true;
            this.SplitMonthCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitMonthCheckBox.Location = new System.Drawing.Point(3, 118);
            this.SplitMonthCheckBox.Name = "SplitMonthCheckBox";
            this.SplitMonthCheckBox.Size = new System.Drawing.Size(132, 24);
            this.SplitMonthCheckBox.TabIndex = 11;
            this.SplitMonthCheckBox.Text = "Разбить по месяцам";
            this.SplitMonthCheckBox.UseVisualStyleBackColor = true;
            this.SplitMonthCheckBox.CheckedChanged += new System.EventHandler(this.SplitMonthCheckBox_CheckedChanged);
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 175);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(75, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // GraphcheckBox
            // 
            this.GraphcheckBox.AutoSize = true;
            this.GraphcheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GraphcheckBox.Location = new System.Drawing.Point(3, 148);
            this.GraphcheckBox.Name = "GraphcheckBox";
            this.GraphcheckBox.Size = new System.Drawing.Size(132, 21);
            this.GraphcheckBox.TabIndex = 12;
            this.GraphcheckBox.Text = "Строить графики";
            this.GraphcheckBox.UseVisualStyleBackColor = true;
            this.GraphcheckBox.CheckedChanged += new System.EventHandler(this.GraphcheckBox_CheckedChanged);
            // 
            // GraphcomboBox
            // 
            this.GraphcomboBox.DropDownWidth = 120;
            this.GraphcomboBox.Enabled = false;
            this.GraphcomboBox.FormattingEnabled = true;
            this.GraphcomboBox.Items.AddRange(new object[] {
            "Не разбивать",
            "Разбить по минутам",
            "Разбить по часам",
            "Разбить по дням"});
            this.GraphcomboBox.Location = new System.Drawing.Point(141, 148);
            this.GraphcomboBox.Name = "GraphcomboBox";
            this.GraphcomboBox.Size = new System.Drawing.Size(112, 21);
            this.GraphcomboBox.TabIndex = 13;
            // 
            // UseSubcheckBox
            // 
            this.UseSubcheckBox.AutoSize = true;
            this.UseSubcheckBox.Location = new System.Drawing.Point(3, 95);
            this.UseSubcheckBox.Name = "UseSubcheckBox";
            this.UseSubcheckBox.Size = new System.Drawing.Size(98, 17);
            this.UseSubcheckBox.TabIndex = 14;
            this.UseSubcheckBox.Text = "С вычитанием";
            this.UseSubcheckBox.UseVisualStyleBackColor = true;
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(259, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.Size = new System.Drawing.Size(448, 448);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REPORTING_LICENSE_KEY}";
            this.reportViewer1.TabIndex = 10;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.WholePage;
            // 
            // inlineReportSlot1
            // 
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
                "Base"}, new object[] {
                this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REPORTING_LICENSE_KEY}";
            this.reportManager.HyperlinkClick += new PerpetuumSoft.Reporting.Components.HyperlinkEventHandler(this.reportManager_HyperlinkClick);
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
            this.graphTable});
            // 
            // objTable
            // 
            this.objTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.nObjUidColumn,
            this.nObjectNameColumn,
            this.nPeriodColumn,
            this.nCompanyNameColumn,
            this.nCompanyLogoColumn,
            this.nTotalCount1Column,
            this.nTotalCount2Column,
            this.nNameCount2Column,
            this.nNameCount1Column,
            this.nGraphColumn});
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
            // nTotalCount1Column
            // 
            this.nTotalCount1Column.ColumnName = "nTotalCount1Column";
            this.nTotalCount1Column.DataType = typeof(double);
            // 
            // nTotalCount2Column
            // 
            this.nTotalCount2Column.ColumnName = "nTotalCount2Column";
            this.nTotalCount2Column.DataType = typeof(double);
            // 
            // nNameCount2Column
            // 
            this.nNameCount2Column.ColumnName = "nNameCount2Column";
            // 
            // nNameCount1Column
            // 
            this.nNameCount1Column.ColumnName = "nNameCount1Column";
            // 
            // nGraphColumn
            // 
            this.nGraphColumn.ColumnName = "nGraphColumn";
            this.nGraphColumn.DataType = typeof(object);
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.TimeColumn,
            this.Count1Column,
            this.Count2Column,
            this.ObRelUidColumn});
            this.dataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "Objects", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.dataTable.TableName = "Data";
            // 
            // TimeColumn
            // 
            this.TimeColumn.ColumnName = "TimeColumn";
            // 
            // Count1Column
            // 
            this.Count1Column.ColumnName = "Count1Column";
            this.Count1Column.DataType = typeof(double);
            // 
            // Count2Column
            // 
            this.Count2Column.ColumnName = "Count2Column";
            this.Count2Column.DataType = typeof(double);
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // graphTable
            // 
            this.graphTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.XColumn,
            this.YColumn,
            this.Y2Column,
            this.graphSensUidColumn});
            this.graphTable.TableName = "graphTable";
            // 
            // XColumn
            // 
            this.XColumn.ColumnName = "XColumn";
            // 
            // YColumn
            // 
            this.YColumn.ColumnName = "YColumn";
            // 
            // Y2Column
            // 
            this.Y2Column.ColumnName = "Y2Column";
            // 
            // graphSensUidColumn
            // 
            this.graphSensUidColumn.ColumnName = "graphSensUidColumn";
            this.graphSensUidColumn.DataType = typeof(long);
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
            this.htmlExportFilter1.Formatting = default(PerpetuumSoft.Reporting.Export.Html.Formatting);
            this.htmlExportFilter1.ImagesFormat = default(PerpetuumSoft.Reporting.Export.Html.ImagesFormat);
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // fmNewCounterReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(707, 448);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmNewCounterReportForm";
            this.Text = "Отчет по счетным входам";
            this.Load += new System.EventHandler(this.fmNewCounterReportForm_Load);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.graphTable)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        public System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.DateTimePicker FirstDatedateTimePicker;
        private System.Windows.Forms.DateTimePicker SecondDatedateTimePicker;
        private System.Windows.Forms.DateTimePicker FirstTimedateTimePicker;
        private System.Windows.Forms.DateTimePicker SecondTimedateTimePicker;
        private System.Windows.Forms.CheckBox SplitMonthCheckBox;
        private System.Windows.Forms.Button CreateButton;
        private System.Windows.Forms.CheckBox GraphcheckBox;
        private System.Windows.Forms.ComboBox GraphcomboBox;
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nCompanyLogoColumn;
        private System.Data.DataColumn nTotalCount1Column;
        private System.Data.DataColumn nTotalCount2Column;
        private System.Data.DataColumn nNameCount2Column;
        private System.Data.DataColumn nNameCount1Column;
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn Count1Column;
        private System.Data.DataColumn Count2Column;
        private System.Data.DataColumn ObRelUidColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private System.Data.DataTable graphTable;
        private System.Data.DataColumn XColumn;
        private System.Data.DataColumn YColumn;
        private System.Data.DataColumn Y2Column;
        private System.Data.DataColumn graphSensUidColumn;
        private System.Data.DataColumn nGraphColumn;
        public System.Windows.Forms.CheckBox SplitCheckBox;
        public System.Windows.Forms.CheckBox UseSubcheckBox;
    }
}
