namespace ZenlaTor
{
    partial class fmAgroZonesReportForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmAgroZonesReportForm));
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
            this.objDataTable = new System.Data.DataTable();
            this.objRelToObjUidColumn = new System.Data.DataColumn();
            this.objWorkDistColumn = new System.Data.DataColumn();
            this.objWorkFuelColumn = new System.Data.DataColumn();
            this.objWorkTimeColumn = new System.Data.DataColumn();
            this.objWorkfuel100Column = new System.Data.DataColumn();
            this.objFuel1GColumn = new System.Data.DataColumn();
            this.objWorkSquare = new System.Data.DataColumn();
            this.objTileColumn = new System.Data.DataColumn();
            this.objTileWidthColumn = new System.Data.DataColumn();
            this.objWorkfuel1HColumn = new System.Data.DataColumn();
            this.objFuelColumn = new System.Data.DataColumn();
            this.objMotoColumn = new System.Data.DataColumn();
            this.objDateColumn = new System.Data.DataColumn();
            this.objRunFuelColumn = new System.Data.DataColumn();
            this.objRunDistColumn = new System.Data.DataColumn();
            this.objRunTimeColumn = new System.Data.DataColumn();
            this.objRunFuel100Column = new System.Data.DataColumn();
            this.objRunFuel1HColumn = new System.Data.DataColumn();
            this.objWorkAvgSpeedColumn = new System.Data.DataColumn();
            this.zonesDataTable = new System.Data.DataTable();
            this.ZoneNameColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.zoneDistColumn = new System.Data.DataColumn();
            this.zoneFuelColumn = new System.Data.DataColumn();
            this.zoneTimeColumn = new System.Data.DataColumn();
            this.zoneFuel1HColumn = new System.Data.DataColumn();
            this.zoneFuel1GColumn = new System.Data.DataColumn();
            this.zoneSquareColumn = new System.Data.DataColumn();
            this.zoneDateColumn = new System.Data.DataColumn();
            this.zoneTileColumn = new System.Data.DataColumn();
            this.zoneTileWidthColumn = new System.Data.DataColumn();
            this.zoneFuel100Column = new System.Data.DataColumn();
            this.zoneAvgSpeedColumn = new System.Data.DataColumn();
            this.objectsTable = new System.Data.DataTable();
            this.objUidColumn = new System.Data.DataColumn();
            this.objNameColumn = new System.Data.DataColumn();
            this.compDataTable = new System.Data.DataTable();
            this.compNameColumn = new System.Data.DataColumn();
            this.compPeriodColumn = new System.Data.DataColumn();
            this.compLogoColumn = new System.Data.DataColumn();
            this.outZonesDataTable = new System.Data.DataTable();
            this.outObjRelUidColumn = new System.Data.DataColumn();
            this.outStartTimeColumn = new System.Data.DataColumn();
            this.outStopTimeColumn = new System.Data.DataColumn();
            this.outDistColumn = new System.Data.DataColumn();
            this.outFuelColumn = new System.Data.DataColumn();
            this.outTileNameColumn = new System.Data.DataColumn();
            this.outSquareColumn = new System.Data.DataColumn();
            this.outTileWidthColumn = new System.Data.DataColumn();
            this.out1GAFuelColumn = new System.Data.DataColumn();
            this.outAvgSpeedColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.zonesDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objectsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.outZonesDataTable)).BeginInit();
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
            this.reportViewer1.Size = new System.Drawing.Size(586, 575);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{CDAADGAACZAADHAAC7AADAAADDAADKAAAKAAB4AACKAAB3AAB9AACBAACGAA}";
            this.reportViewer1.TabIndex = 13;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Continuous;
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
            this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 575);
            this.tableLayoutPanel1.TabIndex = 12;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 37);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(221, 535);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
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
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{CDAADGAACZAADHAAC7AADAAADDAADKAAAKAAB4AACKAAB3AAB9AACBAACGAA}";
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "Objects", "objDataTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "objRelToObjUidColumn"}, false),
            new System.Data.DataRelation("Relation2", "Objects", "ZonesData", new string[] {
                        "objUidColumn"}, new string[] {
                        "ObRelUidColumn"}, false),
            new System.Data.DataRelation("Relation3", "Objects", "outZonesData", new string[] {
                        "objUidColumn"}, new string[] {
                        "outObjRelUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.objDataTable,
            this.zonesDataTable,
            this.objectsTable,
            this.compDataTable,
            this.outZonesDataTable});
            // 
            // objDataTable
            // 
            this.objDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.objRelToObjUidColumn,
            this.objWorkDistColumn,
            this.objWorkFuelColumn,
            this.objWorkTimeColumn,
            this.objWorkfuel100Column,
            this.objFuel1GColumn,
            this.objWorkSquare,
            this.objTileColumn,
            this.objTileWidthColumn,
            this.objWorkfuel1HColumn,
            this.objFuelColumn,
            this.objMotoColumn,
            this.objDateColumn,
            this.objRunFuelColumn,
            this.objRunDistColumn,
            this.objRunTimeColumn,
            this.objRunFuel100Column,
            this.objRunFuel1HColumn,
            this.objWorkAvgSpeedColumn});
            this.objDataTable.TableName = "objDataTable";
            // 
            // objRelToObjUidColumn
            // 
            this.objRelToObjUidColumn.ColumnName = "objRelToObjUidColumn";
            this.objRelToObjUidColumn.DataType = typeof(long);
            // 
            // objWorkDistColumn
            // 
            this.objWorkDistColumn.ColumnName = "objWorkDistColumn";
            // 
            // objWorkFuelColumn
            // 
            this.objWorkFuelColumn.ColumnName = "objWorkFuelColumn";
            // 
            // objWorkTimeColumn
            // 
            this.objWorkTimeColumn.ColumnName = "objWorkTimeColumn";
            // 
            // objWorkfuel100Column
            // 
            this.objWorkfuel100Column.ColumnName = "objWorkfuel100Column";
            // 
            // objFuel1GColumn
            // 
            this.objFuel1GColumn.ColumnName = "objFuel1GColumn";
            // 
            // objWorkSquare
            // 
            this.objWorkSquare.ColumnName = "objWorkSquare";
            // 
            // objTileColumn
            // 
            this.objTileColumn.ColumnName = "objTileColumn";
            // 
            // objTileWidthColumn
            // 
            this.objTileWidthColumn.ColumnName = "objTileWidthColumn";
            // 
            // objWorkfuel1HColumn
            // 
            this.objWorkfuel1HColumn.ColumnName = "objWorkfuel1HColumn";
            // 
            // objFuelColumn
            // 
            this.objFuelColumn.ColumnName = "objFuelColumn";
            // 
            // objMotoColumn
            // 
            this.objMotoColumn.ColumnName = "objMotoColumn";
            // 
            // objDateColumn
            // 
            this.objDateColumn.ColumnName = "objDateColumn";
            // 
            // objRunFuelColumn
            // 
            this.objRunFuelColumn.ColumnName = "objRunFuelColumn";
            // 
            // objRunDistColumn
            // 
            this.objRunDistColumn.ColumnName = "objRunDistColumn";
            // 
            // objRunTimeColumn
            // 
            this.objRunTimeColumn.ColumnName = "objRunTimeColumn";
            // 
            // objRunFuel100Column
            // 
            this.objRunFuel100Column.ColumnName = "objRunFuel100Column";
            // 
            // objRunFuel1HColumn
            // 
            this.objRunFuel1HColumn.ColumnName = "objRunFuel1HColumn";
            // 
            // objWorkAvgSpeedColumn
            // 
            this.objWorkAvgSpeedColumn.ColumnName = "objWorkAvgSpeedColumn";
            // 
            // zonesDataTable
            // 
            this.zonesDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.ZoneNameColumn,
            this.ObRelUidColumn,
            this.zoneDistColumn,
            this.zoneFuelColumn,
            this.zoneTimeColumn,
            this.zoneFuel1HColumn,
            this.zoneFuel1GColumn,
            this.zoneSquareColumn,
            this.zoneDateColumn,
            this.zoneTileColumn,
            this.zoneTileWidthColumn,
            this.zoneFuel100Column,
            this.zoneAvgSpeedColumn});
            this.zonesDataTable.TableName = "ZonesData";
            // 
            // ZoneNameColumn
            // 
            this.ZoneNameColumn.ColumnName = "ZoneNameColumn";
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // zoneDistColumn
            // 
            this.zoneDistColumn.Caption = "Column";
            this.zoneDistColumn.ColumnName = "zoneDistColumn";
            // 
            // zoneFuelColumn
            // 
            this.zoneFuelColumn.ColumnName = "zoneFuelColumn";
            // 
            // zoneTimeColumn
            // 
            this.zoneTimeColumn.ColumnName = "zoneTimeColumn";
            // 
            // zoneFuel1HColumn
            // 
            this.zoneFuel1HColumn.ColumnName = "zoneFuel1HColumn";
            // 
            // zoneFuel1GColumn
            // 
            this.zoneFuel1GColumn.ColumnName = "zoneFuel1GColumn";
            // 
            // zoneSquareColumn
            // 
            this.zoneSquareColumn.ColumnName = "zoneSquareColumn";
            // 
            // zoneDateColumn
            // 
            this.zoneDateColumn.ColumnName = "zoneDateColumn";
            // 
            // zoneTileColumn
            // 
            this.zoneTileColumn.ColumnName = "zoneTileColumn";
            // 
            // zoneTileWidthColumn
            // 
            this.zoneTileWidthColumn.ColumnName = "zoneTileWidthColumn";
            // 
            // zoneFuel100Column
            // 
            this.zoneFuel100Column.ColumnName = "zoneFuel100Column";
            // 
            // zoneAvgSpeedColumn
            // 
            this.zoneAvgSpeedColumn.ColumnName = "zoneAvgSpeedColumn";
            // 
            // objectsTable
            // 
            this.objectsTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.objUidColumn,
            this.objNameColumn});
            this.objectsTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "objUidColumn"}, false)});
            this.objectsTable.TableName = "Objects";
            // 
            // objUidColumn
            // 
            this.objUidColumn.ColumnName = "objUidColumn";
            this.objUidColumn.DataType = typeof(long);
            // 
            // objNameColumn
            // 
            this.objNameColumn.ColumnName = "objNameColumn";
            // 
            // compDataTable
            // 
            this.compDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.compNameColumn,
            this.compPeriodColumn,
            this.compLogoColumn});
            this.compDataTable.TableName = "Company";
            // 
            // compNameColumn
            // 
            this.compNameColumn.ColumnName = "compNameColumn";
            // 
            // compPeriodColumn
            // 
            this.compPeriodColumn.ColumnName = "compPeriodColumn";
            // 
            // compLogoColumn
            // 
            this.compLogoColumn.ColumnName = "compLogoColumn";
            this.compLogoColumn.DataType = typeof(object);
            // 
            // outZonesDataTable
            // 
            this.outZonesDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.outObjRelUidColumn,
            this.outStartTimeColumn,
            this.outStopTimeColumn,
            this.outDistColumn,
            this.outFuelColumn,
            this.outTileNameColumn,
            this.outSquareColumn,
            this.outTileWidthColumn,
            this.out1GAFuelColumn,
            this.outAvgSpeedColumn});
            this.outZonesDataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation3", "Objects", new string[] {
                        "objUidColumn"}, new string[] {
                        "outObjRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.outZonesDataTable.TableName = "outZonesData";
            // 
            // outObjRelUidColumn
            // 
            this.outObjRelUidColumn.ColumnName = "outObjRelUidColumn";
            this.outObjRelUidColumn.DataType = typeof(long);
            // 
            // outStartTimeColumn
            // 
            this.outStartTimeColumn.ColumnName = "outStartTimeColumn";
            // 
            // outStopTimeColumn
            // 
            this.outStopTimeColumn.ColumnName = "outStopTimeColumn";
            // 
            // outDistColumn
            // 
            this.outDistColumn.ColumnName = "outDistColumn";
            // 
            // outFuelColumn
            // 
            this.outFuelColumn.ColumnName = "outFuelColumn";
            // 
            // outTileNameColumn
            // 
            this.outTileNameColumn.ColumnName = "outTileNameColumn";
            // 
            // outSquareColumn
            // 
            this.outSquareColumn.ColumnName = "outSquareColumn";
            // 
            // outTileWidthColumn
            // 
            this.outTileWidthColumn.ColumnName = "outTileWidthColumn";
            // 
            // out1GAFuelColumn
            // 
            this.out1GAFuelColumn.ColumnName = "out1GAFuelColumn";
            // 
            // outAvgSpeedColumn
            // 
            this.outAvgSpeedColumn.ColumnName = "outAvgSpeedColumn";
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Indent;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Gif;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // fmAgroZonesReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(813, 575);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmAgroZonesReportForm";
            this.Text = "Отчет по агрозонам";
            this.Load += new System.EventHandler(this.fmAgroZonesReportForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zonesDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objectsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.outZonesDataTable)).EndInit();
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
        private System.Data.DataTable objDataTable;
        private System.Data.DataColumn objRelToObjUidColumn;
        private System.Data.DataColumn objWorkDistColumn;
        private System.Data.DataColumn objWorkFuelColumn;
        private System.Data.DataColumn objWorkTimeColumn;
        private System.Data.DataColumn objWorkfuel100Column;
        private System.Data.DataColumn objFuel1GColumn;
        private System.Data.DataColumn objWorkSquare;
        private System.Data.DataColumn objTileColumn;
        private System.Data.DataColumn objTileWidthColumn;
        private System.Data.DataTable zonesDataTable;
        private System.Data.DataColumn ZoneNameColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataColumn zoneDistColumn;
        private System.Data.DataColumn zoneFuelColumn;
        private System.Data.DataColumn zoneTimeColumn;
        private System.Data.DataColumn zoneFuel1HColumn;
        private System.Data.DataColumn zoneFuel1GColumn;
        private System.Data.DataColumn zoneSquareColumn;
        private System.Data.DataTable objectsTable;
        private System.Data.DataTable compDataTable;
        private System.Data.DataColumn compLogoColumn;
        private System.Data.DataColumn compNameColumn;
        private System.Data.DataColumn compPeriodColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private System.Data.DataColumn objWorkfuel1HColumn;
        private System.Data.DataColumn objFuelColumn;
        private System.Data.DataColumn objMotoColumn;
        private System.Data.DataColumn objDateColumn;
        private System.Data.DataColumn objUidColumn;
        private System.Data.DataColumn objNameColumn;
        private System.Data.DataColumn zoneDateColumn;
        private System.Data.DataColumn zoneTileColumn;
        private System.Data.DataColumn zoneTileWidthColumn;
        private System.Data.DataColumn objRunFuelColumn;
        private System.Data.DataColumn objRunDistColumn;
        private System.Data.DataColumn objRunTimeColumn;
        private System.Data.DataColumn objRunFuel100Column;
        private System.Data.DataColumn objRunFuel1HColumn;
        private System.Data.DataColumn zoneFuel100Column;
        private System.Data.DataTable outZonesDataTable;
        private System.Data.DataColumn outObjRelUidColumn;
        private System.Data.DataColumn outStartTimeColumn;
        private System.Data.DataColumn outStopTimeColumn;
        private System.Data.DataColumn outDistColumn;
        private System.Data.DataColumn outFuelColumn;
        private System.Data.DataColumn outTileNameColumn;
        private System.Data.DataColumn outSquareColumn;
        private System.Data.DataColumn outTileWidthColumn;
        private System.Data.DataColumn out1GAFuelColumn;
        private System.Data.DataColumn objWorkAvgSpeedColumn;
        private System.Data.DataColumn zoneAvgSpeedColumn;
        private System.Data.DataColumn outAvgSpeedColumn;
    }
}
