namespace ZenlaTor
{
    partial class fmAltProblemsReportForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmAltProblemsReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.uncheckbutton = new System.Windows.Forms.Button();
            this.checkbutton = new System.Windows.Forms.Button();
            this.useNoGPScheckBox = new System.Windows.Forms.CheckBox();
            this.gpsnumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.useDistcheckBox = new System.Windows.Forms.CheckBox();
            this.distnumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.ignResetcheckBox = new System.Windows.Forms.CheckBox();
            this.trackCheckBox = new System.Windows.Forms.CheckBox();
            this.minPointsnumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.minAltnumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.minSatnumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.minSatcheckBox = new System.Windows.Forms.CheckBox();
            this.generateButton = new System.Windows.Forms.Button();
            this.imeisTichTextBox = new System.Windows.Forms.RichTextBox();
            this.useListcheckBox = new System.Windows.Forms.CheckBox();
            this.useTreeCheckBox = new System.Windows.Forms.CheckBox();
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
            this.nStartRunColumn = new System.Data.DataColumn();
            this.nStopRunColumn = new System.Data.DataColumn();
            this.VisiblePrintColumn = new System.Data.DataColumn();
            this.nTotalFuelColumn = new System.Data.DataColumn();
            this.totalMaxSpeedColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.TimeColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.paketsColumn = new System.Data.DataColumn();
            this.satsColumn = new System.Data.DataColumn();
            this.altsColumn = new System.Data.DataColumn();
            this.daysColumn = new System.Data.DataColumn();
            this.dataGraphRelColumn = new System.Data.DataColumn();
            this.distColumn = new System.Data.DataColumn();
            this.gpsColumn = new System.Data.DataColumn();
            this.graphTable = new System.Data.DataTable();
            this.graphRelUidColumn = new System.Data.DataColumn();
            this.graphImgColumn = new System.Data.DataColumn();
            this.graphNameColumn = new System.Data.DataColumn();
            this.graphGraphicColumn = new System.Data.DataColumn();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.nPrintColumn = new System.Data.DataColumn();
            this.csvcheckBox = new System.Windows.Forms.CheckBox();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gpsnumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.distnumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minPointsnumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minAltnumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minSatnumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.graphTable)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ObjectsTreeView);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(248, 731);
            this.panel1.TabIndex = 0;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Enabled = false;
            this.ObjectsTreeView.Location = new System.Drawing.Point(0, 380);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(248, 351);
            this.ObjectsTreeView.TabIndex = 9;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.csvcheckBox);
            this.panel2.Controls.Add(this.uncheckbutton);
            this.panel2.Controls.Add(this.checkbutton);
            this.panel2.Controls.Add(this.useNoGPScheckBox);
            this.panel2.Controls.Add(this.gpsnumericUpDown);
            this.panel2.Controls.Add(this.useDistcheckBox);
            this.panel2.Controls.Add(this.distnumericUpDown);
            this.panel2.Controls.Add(this.ignResetcheckBox);
            this.panel2.Controls.Add(this.trackCheckBox);
            this.panel2.Controls.Add(this.minPointsnumericUpDown);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.minAltnumericUpDown);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.minSatnumericUpDown);
            this.panel2.Controls.Add(this.minSatcheckBox);
            this.panel2.Controls.Add(this.generateButton);
            this.panel2.Controls.Add(this.imeisTichTextBox);
            this.panel2.Controls.Add(this.useListcheckBox);
            this.panel2.Controls.Add(this.useTreeCheckBox);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(248, 380);
            this.panel2.TabIndex = 0;
            // 
            // uncheckbutton
            // 
            this.uncheckbutton.Location = new System.Drawing.Point(196, 347);
            this.uncheckbutton.Name = "uncheckbutton";
            this.uncheckbutton.Size = new System.Drawing.Size(23, 23);
            this.uncheckbutton.TabIndex = 17;
            this.uncheckbutton.Text = "-";
            this.uncheckbutton.UseVisualStyleBackColor = true;
            this.uncheckbutton.Click += new System.EventHandler(this.uncheckbutton_Click);
            // 
            // checkbutton
            // 
            this.checkbutton.Location = new System.Drawing.Point(167, 347);
            this.checkbutton.Name = "checkbutton";
            this.checkbutton.Size = new System.Drawing.Size(23, 23);
            this.checkbutton.TabIndex = 17;
            this.checkbutton.Text = "+";
            this.checkbutton.UseVisualStyleBackColor = true;
            this.checkbutton.Click += new System.EventHandler(this.checkbutton_Click);
            // 
            // useNoGPScheckBox
            // 
            this.useNoGPScheckBox.AutoSize = true;
            this.useNoGPScheckBox.Checked = true;
            this.useNoGPScheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.useNoGPScheckBox.Location = new System.Drawing.Point(3, 313);
            this.useNoGPScheckBox.Name = "useNoGPScheckBox";
            this.useNoGPScheckBox.Size = new System.Drawing.Size(177, 17);
            this.useNoGPScheckBox.TabIndex = 16;
            this.useNoGPScheckBox.Text = "Число точек подряд без GPS:";
            this.useNoGPScheckBox.UseVisualStyleBackColor = true;
            this.useNoGPScheckBox.CheckedChanged += new System.EventHandler(this.useNoGPScheckBox_CheckedChanged);
            // 
            // gpsnumericUpDown
            // 
            this.gpsnumericUpDown.Location = new System.Drawing.Point(191, 313);
            this.gpsnumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.gpsnumericUpDown.Name = "gpsnumericUpDown";
            this.gpsnumericUpDown.Size = new System.Drawing.Size(54, 20);
            this.gpsnumericUpDown.TabIndex = 15;
            this.gpsnumericUpDown.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // useDistcheckBox
            // 
            this.useDistcheckBox.AutoSize = true;
            this.useDistcheckBox.Checked = true;
            this.useDistcheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.useDistcheckBox.Location = new System.Drawing.Point(3, 291);
            this.useDistcheckBox.Name = "useDistcheckBox";
            this.useDistcheckBox.Size = new System.Drawing.Size(187, 17);
            this.useDistcheckBox.TabIndex = 14;
            this.useDistcheckBox.Text = "Расстояние между точками (м):";
            this.useDistcheckBox.UseVisualStyleBackColor = true;
            this.useDistcheckBox.CheckedChanged += new System.EventHandler(this.useDistcheckBox_CheckedChanged);
            // 
            // distnumericUpDown
            // 
            this.distnumericUpDown.Location = new System.Drawing.Point(190, 290);
            this.distnumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.distnumericUpDown.Name = "distnumericUpDown";
            this.distnumericUpDown.Size = new System.Drawing.Size(55, 20);
            this.distnumericUpDown.TabIndex = 13;
            this.distnumericUpDown.Value = new decimal(new int[] {
            400,
            0,
            0,
            0});
            // 
            // ignResetcheckBox
            // 
            this.ignResetcheckBox.AutoSize = true;
            this.ignResetcheckBox.Location = new System.Drawing.Point(3, 244);
            this.ignResetcheckBox.Name = "ignResetcheckBox";
            this.ignResetcheckBox.Size = new System.Drawing.Size(213, 17);
            this.ignResetcheckBox.TabIndex = 11;
            this.ignResetcheckBox.Text = "Отбрасывать пакеты без зажигания";
            this.ignResetcheckBox.UseVisualStyleBackColor = true;
            // 
            // trackCheckBox
            // 
            this.trackCheckBox.AutoSize = true;
            this.trackCheckBox.Location = new System.Drawing.Point(3, 270);
            this.trackCheckBox.Name = "trackCheckBox";
            this.trackCheckBox.Size = new System.Drawing.Size(154, 17);
            this.trackCheckBox.TabIndex = 10;
            this.trackCheckBox.Text = "Строить треки и графики";
            this.trackCheckBox.UseVisualStyleBackColor = true;
            // 
            // minPointsnumericUpDown
            // 
            this.minPointsnumericUpDown.Location = new System.Drawing.Point(185, 216);
            this.minPointsnumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.minPointsnumericUpDown.Name = "minPointsnumericUpDown";
            this.minPointsnumericUpDown.Size = new System.Drawing.Size(57, 20);
            this.minPointsnumericUpDown.TabIndex = 9;
            this.minPointsnumericUpDown.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 218);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(144, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Минимальное число точек:";
            // 
            // minAltnumericUpDown
            // 
            this.minAltnumericUpDown.Location = new System.Drawing.Point(185, 193);
            this.minAltnumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.minAltnumericUpDown.Name = "minAltnumericUpDown";
            this.minAltnumericUpDown.Size = new System.Drawing.Size(57, 20);
            this.minAltnumericUpDown.TabIndex = 7;
            this.minAltnumericUpDown.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 195);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(184, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Минимальный разброс высоты, м:";
            // 
            // minSatnumericUpDown
            // 
            this.minSatnumericUpDown.Enabled = false;
            this.minSatnumericUpDown.Location = new System.Drawing.Point(185, 170);
            this.minSatnumericUpDown.Name = "minSatnumericUpDown";
            this.minSatnumericUpDown.Size = new System.Drawing.Size(57, 20);
            this.minSatnumericUpDown.TabIndex = 5;
            this.minSatnumericUpDown.Value = new decimal(new int[] {
            8,
            0,
            0,
            0});
            // 
            // minSatcheckBox
            // 
            this.minSatcheckBox.AutoSize = true;
            this.minSatcheckBox.Location = new System.Drawing.Point(3, 171);
            this.minSatcheckBox.Name = "minSatcheckBox";
            this.minSatcheckBox.Size = new System.Drawing.Size(187, 17);
            this.minSatcheckBox.TabIndex = 4;
            this.minSatcheckBox.Text = "Минимальное число спутников:";
            this.minSatcheckBox.UseVisualStyleBackColor = true;
            this.minSatcheckBox.CheckedChanged += new System.EventHandler(this.minSatcheckBox_CheckedChanged);
            // 
            // generateButton
            // 
            this.generateButton.Location = new System.Drawing.Point(57, 3);
            this.generateButton.Name = "generateButton";
            this.generateButton.Size = new System.Drawing.Size(75, 23);
            this.generateButton.TabIndex = 3;
            this.generateButton.Text = "Запросить";
            this.generateButton.UseVisualStyleBackColor = true;
            this.generateButton.Click += new System.EventHandler(this.generateButton_Click);
            // 
            // imeisTichTextBox
            // 
            this.imeisTichTextBox.Enabled = false;
            this.imeisTichTextBox.Location = new System.Drawing.Point(3, 60);
            this.imeisTichTextBox.Name = "imeisTichTextBox";
            this.imeisTichTextBox.Size = new System.Drawing.Size(239, 105);
            this.imeisTichTextBox.TabIndex = 2;
            this.imeisTichTextBox.Text = "";
            // 
            // useListcheckBox
            // 
            this.useListcheckBox.AutoSize = true;
            this.useListcheckBox.Location = new System.Drawing.Point(3, 37);
            this.useListcheckBox.Name = "useListcheckBox";
            this.useListcheckBox.Size = new System.Drawing.Size(129, 17);
            this.useListcheckBox.TabIndex = 1;
            this.useListcheckBox.Text = "Объекты из списка:";
            this.useListcheckBox.UseVisualStyleBackColor = true;
            this.useListcheckBox.CheckedChanged += new System.EventHandler(this.useListcheckBox_CheckedChanged);
            // 
            // useTreeCheckBox
            // 
            this.useTreeCheckBox.AutoSize = true;
            this.useTreeCheckBox.Location = new System.Drawing.Point(3, 351);
            this.useTreeCheckBox.Name = "useTreeCheckBox";
            this.useTreeCheckBox.Size = new System.Drawing.Size(161, 17);
            this.useTreeCheckBox.TabIndex = 0;
            this.useTreeCheckBox.Text = "Выбор объектов в дереве:";
            this.useTreeCheckBox.UseVisualStyleBackColor = true;
            this.useTreeCheckBox.CheckedChanged += new System.EventHandler(this.useTreeCheckBox_CheckedChanged);
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            ((object)(this.dataSet1))});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REG_KEY_PLACEHOLDER}";
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "Objects", "Data", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, false),
            new System.Data.DataRelation("Relation2", "Data", "graphTable", new string[] {
                        "dataGraphRelColumn"}, new string[] {
                        "graphRelUidColumn"}, false)});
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
            this.nTotalDistColumn1,
            this.nTotalRunColumn,
            this.nTotalStopColumn,
            this.nTotalSpeedColumn,
            this.nStartRunColumn,
            this.nStopRunColumn,
            this.VisiblePrintColumn,
            this.nTotalFuelColumn,
            this.totalMaxSpeedColumn});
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
            // nStartRunColumn
            // 
            this.nStartRunColumn.ColumnName = "nStartRunColumn";
            // 
            // nStopRunColumn
            // 
            this.nStopRunColumn.ColumnName = "nStopRunColumn";
            // 
            // VisiblePrintColumn
            // 
            this.VisiblePrintColumn.ColumnName = "VisiblePrintColumn";
            this.VisiblePrintColumn.DataType = typeof(int);
            this.VisiblePrintColumn.DefaultValue = 0;
            // 
            // nTotalFuelColumn
            // 
            this.nTotalFuelColumn.ColumnName = "nTotalFuelColumn";
            this.nTotalFuelColumn.DataType = typeof(double);
            // 
            // totalMaxSpeedColumn
            // 
            this.totalMaxSpeedColumn.ColumnName = "totalMaxSpeedColumn";
            this.totalMaxSpeedColumn.DataType = typeof(double);
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.TimeColumn,
            this.ObRelUidColumn,
            this.paketsColumn,
            this.satsColumn,
            this.altsColumn,
            this.daysColumn,
            this.dataGraphRelColumn,
            this.distColumn,
            this.gpsColumn});
            this.dataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "Objects", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None),
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "dataGraphRelColumn"}, false)});
            this.dataTable.TableName = "Data";
            // 
            // TimeColumn
            // 
            this.TimeColumn.ColumnName = "TimeColumn";
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // paketsColumn
            // 
            this.paketsColumn.ColumnName = "paketsColumn";
            // 
            // satsColumn
            // 
            this.satsColumn.ColumnName = "satsColumn";
            // 
            // altsColumn
            // 
            this.altsColumn.ColumnName = "altsColumn";
            // 
            // daysColumn
            // 
            this.daysColumn.ColumnName = "daysColumn";
            // 
            // dataGraphRelColumn
            // 
            this.dataGraphRelColumn.ColumnName = "dataGraphRelColumn";
            // 
            // distColumn
            // 
            this.distColumn.ColumnName = "distColumn";
            // 
            // gpsColumn
            // 
            this.gpsColumn.ColumnName = "gpsColumn";
            // 
            // graphTable
            // 
            this.graphTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.graphRelUidColumn,
            this.graphImgColumn,
            this.graphNameColumn,
            this.graphGraphicColumn});
            this.graphTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation2", "Data", new string[] {
                        "dataGraphRelColumn"}, new string[] {
                        "graphRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.graphTable.TableName = "graphTable";
            // 
            // graphRelUidColumn
            // 
            this.graphRelUidColumn.ColumnName = "graphRelUidColumn";
            // 
            // graphImgColumn
            // 
            this.graphImgColumn.ColumnName = "graphImgColumn";
            this.graphImgColumn.DataType = typeof(object);
            // 
            // graphNameColumn
            // 
            this.graphNameColumn.ColumnName = "graphNameColumn";
            // 
            // graphGraphicColumn
            // 
            this.graphGraphicColumn.ColumnName = "graphGraphicColumn";
            this.graphGraphicColumn.DataType = typeof(object);
            // 
            // inlineReportSlot1
            // 
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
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
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(248, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(594, 731);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REG_KEY_PLACEHOLDER}";
            this.reportViewer1.TabIndex = 9;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Normal;
            // 
            // nPrintColumn
            // 
            this.nPrintColumn.ColumnName = "nPrintColumn";
            this.nPrintColumn.DataType = typeof(object);
            // 
            // csvcheckBox
            // 
            this.csvcheckBox.AutoSize = true;
            this.csvcheckBox.Location = new System.Drawing.Point(150, 7);
            this.csvcheckBox.Name = "csvcheckBox";
            this.csvcheckBox.Size = new System.Drawing.Size(47, 17);
            this.csvcheckBox.TabIndex = 18;
            this.csvcheckBox.Text = "CSV";
            this.csvcheckBox.UseVisualStyleBackColor = true;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            // 
            // fmAltProblemsReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(842, 731);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.panel1);
            this.Name = "fmAltProblemsReportForm";
            this.Text = "fmAltProblemsReportForm";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gpsnumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.distnumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minPointsnumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minAltnumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minSatnumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.graphTable)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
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
        private System.Data.DataColumn nStartRunColumn;
        private System.Data.DataColumn nStopRunColumn;
        private System.Data.DataColumn nPrintColumn;
        private System.Data.DataColumn VisiblePrintColumn;
        private System.Data.DataColumn nTotalFuelColumn;
        private System.Data.DataColumn totalMaxSpeedColumn;
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private System.Windows.Forms.Button generateButton;
        private System.Windows.Forms.RichTextBox imeisTichTextBox;
        private System.Windows.Forms.CheckBox useListcheckBox;
        private System.Windows.Forms.CheckBox useTreeCheckBox;
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.NumericUpDown minSatnumericUpDown;
        private System.Windows.Forms.CheckBox minSatcheckBox;
        private System.Windows.Forms.NumericUpDown minAltnumericUpDown;
        private System.Windows.Forms.Label label1;
        private System.Data.DataColumn paketsColumn;
        private System.Data.DataColumn satsColumn;
        private System.Data.DataColumn altsColumn;
        private System.Data.DataColumn daysColumn;
        private System.Windows.Forms.NumericUpDown minPointsnumericUpDown;
        private System.Windows.Forms.Label label2;
        private System.Data.DataColumn dataGraphRelColumn;
        private System.Data.DataTable graphTable;
        private System.Data.DataColumn graphRelUidColumn;
        private System.Data.DataColumn graphImgColumn;
        private System.Data.DataColumn graphNameColumn;
        private System.Data.DataColumn graphGraphicColumn;
        private System.Windows.Forms.CheckBox trackCheckBox;
        private System.Windows.Forms.CheckBox ignResetcheckBox;
        private System.Windows.Forms.CheckBox useNoGPScheckBox;
        private System.Windows.Forms.NumericUpDown gpsnumericUpDown;
        private System.Windows.Forms.CheckBox useDistcheckBox;
        private System.Windows.Forms.NumericUpDown distnumericUpDown;
        private System.Data.DataColumn distColumn;
        private System.Data.DataColumn gpsColumn;
        private System.Windows.Forms.Button uncheckbutton;
        private System.Windows.Forms.Button checkbutton;
        private System.Windows.Forms.CheckBox csvcheckBox;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
    }
}
