/*
 * Builds an agro-zone fuel and work report for the vehicles ticked in a two-level group/vehicle
 * tree, and shows it in an embedded report viewer. On load, the text-box export adapters are
 * registered and the tree is filled from the groups passed to the constructor. The Create button
 * gathers the ticked vehicles and the main window's period. It asks the server for per-vehicle
 * daily data only when that request differs from the previous one, then hands the result to
 * generateReport. That method fills five linked tables of one DataSet, which the viewer reads
 * through the report manager's "Base" source, and exportReport writes the shown document to a
 * file.
 */
namespace ZenlaTor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Data;
    using System.Windows.Forms;
    using System.IO;
    using System.Threading;
    using FM_Library;
    using PerpetuumSoft.Reporting.Components;
    using PerpetuumSoft.Reporting.DOM;
    using PerpetuumSoft.Reporting.Export;
    using PerpetuumSoft.Reporting.Export.Pdf;
    using PerpetuumSoft.Reporting.View;
    using System.Text;
    using PerpetuumSoft.Reporting.Export.Excel;
    using PerpetuumSoft.Reporting.Export.ExcelXml;
    using PerpetuumSoft.Reporting.Export.Graph;
    using PerpetuumSoft.Reporting.Export.Html;
    using PerpetuumSoft.Reporting.Export.Rtf;
    using PerpetuumSoft.Reporting.Export.Csv;

    /// <summary>
    /// The form depends on the main window for the period, the connection flag, the selected
    /// vehicle, and the timers and refresh thread it pauses and restarts. The server connection is
    /// used only for the report request.
    /// </summary>
    public class fmAgroZonesReportForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The viewer's source is inlineReportSlot1, whose layout is loaded from the form
        /// resources. exportReport reads the viewer's Document, so it writes whatever was last
        /// rendered.
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        /// <summary>
        /// Exposes dataSet1 to the report under the data source name "Base". The report slot it
        /// manages is the same one the viewer shows.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Holds the five report tables. Three relations tie Objects.objUidColumn to the per-day
        /// table, the zone table and the out-of-zone table, so each child row must carry its
        /// vehicle id.
        /// </summary>
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// Per-day vehicle rows plus one "Итого" row per vehicle. Every column except the id keeps
        /// the default string type and receives preformatted text.
        /// </summary>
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
        /// <summary>
        /// One row per zone record per day, plus an "Итого" row for each vehicle that has any zone
        /// records.
        /// </summary>
        private System.Data.DataTable zonesDataTable;
        private System.Data.DataColumn ZoneNameColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataColumn zoneDistColumn;
        private System.Data.DataColumn zoneFuelColumn;
        private System.Data.DataColumn zoneTimeColumn;
        private System.Data.DataColumn zoneFuel1HColumn;
        private System.Data.DataColumn zoneFuel1GColumn;
        private System.Data.DataColumn zoneSquareColumn;
        /// <summary>
        /// One row per vehicle, and the parent of all three relations. The unique constraint on
        /// objUidColumn forbids repeated ids.
        /// </summary>
        private System.Data.DataTable objectsTable;
        /// <summary>
        /// Holds the single header row: the report period, the company name and the logo image.
        /// </summary>
        private System.Data.DataTable compDataTable;
        private System.Data.DataColumn compLogoColumn;
        private System.Data.DataColumn compNameColumn;
        private System.Data.DataColumn compPeriodColumn;
        private InlineReportSlot inlineReportSlot1;
        private PdfExportFilter pdfExportFilter1;
        private EmfExportFilter emfExportFilter1;
        private CsvExportFilter csvExportFilter1;
        private ExcelExportFilter excelExportFilter1;
        private ExcelXmlExportFilter excelXmlExportFilter1;
        private RtfExportFilter rtfExportFilter1;
        private HtmlExportFilter htmlExportFilter1;
        private DataColumn objWorkfuel1HColumn;
        private DataColumn objFuelColumn;
        private DataColumn objMotoColumn;
        private DataColumn objDateColumn;
        private DataColumn objUidColumn;
        private DataColumn objNameColumn;
        private DataColumn zoneDateColumn;
        private DataColumn zoneTileColumn;
        private DataColumn zoneTileWidthColumn;
        private DataColumn objRunFuelColumn;
        private DataColumn objRunDistColumn;
        private DataColumn objRunTimeColumn;
        private DataColumn objRunFuel100Column;
        private DataColumn objRunFuel1HColumn;
        private DataColumn zoneFuel100Column;
        /// <summary>
        /// Work outside zones, with one row per record plus a per-vehicle total. Of the child
        /// tables, only this one also has a foreign-key constraint to Objects.
        /// </summary>
        private DataTable outZonesDataTable;
        private DataColumn outObjRelUidColumn;
        private DataColumn outStartTimeColumn;
        private DataColumn outStopTimeColumn;
        private DataColumn outDistColumn;
        private DataColumn outFuelColumn;
        private DataColumn outTileNameColumn;
        private DataColumn outSquareColumn;
        private DataColumn outTileWidthColumn;
        private DataColumn out1GAFuelColumn;
        private DataColumn objWorkAvgSpeedColumn;
        private DataColumn zoneAvgSpeedColumn;
        private DataColumn outAvgSpeedColumn;
        /// <summary>
        /// Source of the tree. Only its Groups collection is read, and groups with no vehicles are
        /// left out.
        /// </summary>
        private fmObjectGroupsGroup Groups;
        /// <summary>
        /// Used for getAgroZonesReport in the Create handler.
        /// </summary>
        private fmServer Client;
        /// <summary>
        /// Read for the selected vehicle, the period, the connection flag, and the timers and
        /// refresh thread.
        /// </summary>
        private MainForm mainForm;

        /// <summary>
        /// The container disposed here owns the components built with this.components: the report
        /// slot, the report manager and the export filters.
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
        /// The relation and constraint definitions name tables and columns by string. Renaming a
        /// table or column therefore means editing those strings as well.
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
            this.reportViewer1.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
            this.reportViewer1.TabIndex = 13;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.KeepRatio;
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
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Interpretative;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.JPEG;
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

        /// <summary>
        /// Owner container for the non-visual report components, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Together with PrevToDate and prev_obj, this records the last requested period and
        /// vehicles. The starting list is empty and an empty selection returns early, so the first
        /// click always differs and queries the server.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        /// <summary>
        /// Vehicles of the last build, compared by Uid with the next selection.
        /// </summary>
        private List<fmObject> prev_obj = new List<fmObject>();

        /// <summary>
        /// The client is taken by ref, but only the reference it holds at construction is copied
        /// into the field. The constructor makes no server call.
        /// </summary>
        public fmAgroZonesReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();

            Groups = groups;
            Client = client;
            mainForm = main;
        }

        /// <summary>
        /// Wired to Load in InitializeComponent. It runs inside base.OnLoad, before the adapters
        /// are registered and the tree is filled.
        /// </summary>
        private void fmAgroZonesReportForm_Load(object sender, EventArgs e)
        {
            this.Icon = MainForm.formIcon;
        }

        /// <summary>
        /// The PDF, Excel, HTML and RTF filters get custom TextBox adapters here, before any export
        /// can run. The tree is filled after the base Load event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Calling the base first raises Load, so the handler above runs before the rest of
            // this method.
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;
            // RegisterAdapter is called on the filter types, not on this form's filter instances.
            // Each call maps the report TextBox element to a custom adapter for that format. CSV
            // and EMF get no custom adapter here.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter)); 
            FillObjectsTree();
        }

        /// <summary>
        /// Builds a two-level tree. Group nodes are tagged with their fmObjectGroup and vehicle
        /// nodes with their fmObject. CreateButton_Click reads only the second level and casts
        /// those tags back.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                // Clearing first lets the method rebuild the tree without leaving older nodes
                // behind.
                ObjectsTreeView.Nodes.Clear();
                int count = 0;
                TreeNode Node;
                fmObject obj = null;
                try
                {
                    // The vehicle selected in the main window is pre-ticked and its group
                    // expanded. Any failure reading that selection just leaves nothing pre-ticked.
                    if ((mainForm.ObjectsTreeView.SelectedNode != null) && (mainForm.ObjectsTreeView.SelectedNode.Tag != null)) obj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { }
                // Groups are added in the collection's own order. The final Sort reorders only the
                // display.
                foreach (fmObjectGroup gr in Groups.Groups)
                {
                    // Empty groups are skipped, and count only advances for added groups. That
                    // keeps Nodes[count] pointing at the group node just added.
                    if (gr.fmObjects.Count == 0) continue;
                    // добавление группы
                    Node = new TreeNode(gr.Name);
                    // Example: group "A" with 3 vehicles gets "Группа объектов A" on the first
                    // tooltip line and "Число объектов: 3" on the second.
                    Node.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}",
                        gr.Name, gr.fmObjects.Count);
                    Node.Tag = gr;
                    Node.ImageIndex = -1;
                    ObjectsTreeView.Nodes.Add(Node);
                    // добавление объектов
                    foreach (fmObject ob in gr.fmObjects)
                    {
                        // Null entries are skipped here, but they still count in the group's
                        // tooltip number, which uses fmObjects.Count.
                        if (ob == null) continue;
                        Node = new TreeNode(ob.Name);
                        Node.ToolTipText = "Объект " + ob.Name + "\nId: " + ob.Uid.ToString() +
                                                                "\nТелефон: " + ob.Phone +
                                                                "\nIMEI: " + ob.IMEI +
                                                                "\nОписание: " + ob.Description +
                                                                "\nЧисло датчиков: " + ob.Sensors.Count;
                        // CreateButton_Click casts this tag back to fmObject, so vehicle nodes
                        // must keep this tag type.
                        Node.Tag = ob;
                        // Matching is by Uid, so the vehicle is ticked even when the main window
                        // holds a different fmObject instance with the same id.
                        if ((obj != null) && (ob.Uid == obj.Uid)) Node.Checked = true;
                        // Nodes[count] is the group node added just above, because count equals
                        // the number of groups added so far.
                        ObjectsTreeView.Nodes[count].Nodes.Add(Node);
                    }
                    // The group is expanded when its Uid equals the selected vehicle's GroupId.
                    if ((obj != null) && (gr.Uid == obj.GroupId)) ObjectsTreeView.Nodes[count].Expand();
                    count++;
                }
            }
            catch (Exception e)
            {
                // Errors go to MainForm.OnError. Nodes added before the failure stay in the tree.
                MainForm.OnError(e, false);
            }
            // Sorting runs after all nodes are added, because the loop above addresses groups by
            // insertion index.
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Compares two vehicle lists by Uid and ignores order. Each list is copied into a list of
        /// ids and sorted, then compared position by position. Lists of different length are never
        /// equal. A Uid that appears twice counts twice, so [1,1,2] does not equal [1,2,2].
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            List<long> uids = new List<long>();
            List<long> otherUids = new List<long>();
            bool result = true;

            // Checking the length first also keeps the index loops below within range for both
            // lists.
            if (objects.Count != otherObjects.Count) return false;


            // Both lists have the same count at this point, so one index walks both.
            for (int i = 0; i < objects.Count; i++)
            {
                uids.Add(objects[i].Uid);
                otherUids.Add(otherObjects[i].Uid);
            }

            // Sorting makes the comparison ignore order: [3,1] and [1,3] both become [1,3].
            uids.Sort();
            otherUids.Sort();

            // Two empty lists skip this loop and are reported equal.
            for (int i = 0; i < uids.Count; i++)
            {
                if (uids[i] != otherUids[i])
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Formats a duration as days, hours and minutes. Fractional seconds are cut off first,
        /// then the day separator "." becomes "д " and the last three characters (":ss") are
        /// dropped. Example: 1 day 2 h 3 min 4.7 s gives "1.02:03:04", then "1д 02:03:04", then "1д
        /// 02:03". With no day part, 02:03:04 gives "02:03".
        /// </summary>
        private string timeSpanToStr(TimeSpan ts) {
            // Keeps the raw text as the fallback returned from the catch below.
            string result = ts.ToString();
            try
            {
                // The cast to int drops the fraction. Without it, ToString would append
                // ".fffffff", the Replace would turn that dot into "д ", and the trim would cut
                // the wrong characters.
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                string str = ts.ToString().Replace(".", "д ");
                // With a negative span the sign stays, so -01:02:03 becomes "-01:02". A zero span
                // gives "00:00".
                str = str.Remove(str.Length - 3);
                result = str;
            }
            catch (Exception exc)
            {
                // If formatting fails, the error is reported and the unformatted ts.ToString()
                // taken before the try is returned.
                MainForm.OnError(exc, false);
            }
            return result;
            
        }

        /// <summary>
        /// Only second-level nodes, the vehicles, are collected. Group ticks matter only through
        /// the children they set. With nothing ticked, nothing happens.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            // Filled from the ticked vehicle nodes in tree order, which after Sort is the display
            // order.
            List<fmObject> objList = new List<fmObject>();
            // ищем выделенные объекты
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                // Group nodes themselves are never added, because their tags are fmObjectGroup
                // rather than fmObject.
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked) {
                        // The cast relies on vehicle nodes carrying fmObject tags, as
                        // FillObjectsTree sets them.
                        objList.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            }
            // With nothing ticked, the form, the stored request and the viewer stay unchanged.
            if (objList.Count == 0) return;

            // Both bounds come from the main window as local times. They are converted to UTC only
            // for the server call.
            DateTime _SinceDate = mainForm.getSinceTime();
            DateTime _ToDate = mainForm.getToTime();
            
            List<fmObjAgroZoneInfo> data = new List<fmObjAgroZoneInfo>();

            // The server is queried only when the period or the set of ticked vehicles differs
            // from the previous build. Otherwise `data` stays the empty list created above, and
            // `generateReport` gets no vehicle rows.
            if ((PrevSinceDate != _SinceDate) || (PrevToDate != _ToDate) || (!equalsObjectsList(prev_obj, objList)))
            {
                //Стартуем предупреждение.
                TimeSpan offset = _SinceDate - _SinceDate.ToUniversalTime();
                // The wait window is shown modeless, with this form as owner. The server call
                // below runs on the UI thread while the window is open.
                WaitForm newForm = new WaitForm();
                newForm.Show(this);
                // Stays null on success. On failure it holds the exception message and is checked
                // after the cleanup.
                string error = null;
                try
                {
                    // While the report request runs, the ping and refresh timers are stopped and
                    // the refresh thread is ended, waiting up to 3 s. Any failure in that shutdown
                    // is ignored.
                    if (mainForm.IsConnected)
                    {
                        // Both timers are disabled only when connected. When not connected, the
                        // request is still sent.
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null)
                                mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                // Abort raises ThreadAbortException in the refresh thread. Join
                                // then waits up to 3000 ms, and the reference is cleared whether
                                // or not the thread has ended.
                                mainForm.r_thread.Abort();
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch { }
                    }
                    // The offset is local time minus UTC at the start of the period, in hours, and
                    // is sent with the UTC bounds. For a zone three hours ahead of UTC it is 3.0.
                    data = Client.getAgroZonesReport(MainForm.Login, objList,
                        _SinceDate.ToUniversalTime(),
                        _ToDate.ToUniversalTime(), offset.TotalHours);
                }
                catch (Exception exc)
                {
                    // Only the message text is kept for the message box.
                    error = exc.Message;
                }
                finally
                {
                    // The finally block always closes the wait form. When connected, it restarts
                    // pinging and starts a new background refresh thread, even if the report
                    // request threw.
                    if (mainForm.IsConnected)
                    {
                        // PingTimer is re-enabled, and a fresh background thread running
                        // StartRefreshInfo replaces the ended one.
                        mainForm.PingTimer.Enabled = true;
                        ThreadStart ts = new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new Thread(ts);
                        // As a background thread, it does not keep the process alive once all
                        // foreground threads have ended.
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    newForm.Close();
                }
                // On failure the stored period and vehicles are left as they were, so the next
                // click with the same choice queries again. The selection panel also stays
                // visible.
                if (error != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + error);
                    return;
                }
            }

            // The period and vehicle list are stored even when no request was made, so they become
            // the basis for the next comparison.
            PrevSinceDate = _SinceDate;
            PrevToDate = _ToDate;
            // prev_obj now refers to this click's list. Each click builds a new list, so later
            // tree changes do not alter it.
            prev_obj = objList;

            // The selection panel is hidden so the viewer fills the form after a report is built.
            tableLayoutPanel1.Visible = false;

            this.generateReport(data);
        }

        /// <summary>
        /// Fills the report tables from the server data and refreshes the viewer. For each vehicle
        /// it adds an Objects row, then for each day a day row, zone rows and out-of-zone rows, and
        /// finally the zone, out-of-zone and day totals. Any exception, a repeated vehicle id
        /// included, goes to MainForm.OnError and skips the refresh.
        /// </summary>
        public void generateReport(List<fmObjAgroZoneInfo> data)
        {
            try
            {
                // The header row is built before any vehicle data. A missing company or logo file
                // therefore stops the build before any vehicle row is added.
                DataRow compRow = compDataTable.NewRow();
                // The period shown is taken from the stored Prev dates, which CreateButton_Click
                // sets before calling this method.
                compRow[compPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                //Путь к файлу с логотипом
                string logoFile = MainForm.logoPath;
                //Путь к файлу с именем компании
                string companyFile = MainForm.companyPath;

                // The company name is the first line of the company file. The built-in name is
                // used only when the file is empty. A missing file throws and ends the whole build
                // through the catch.
                string[] lines = File.ReadAllLines(companyFile, Encoding.Default);
                string comp_name = "ООО \"Пример-Сервис\"";
                // Only the first line is used; later lines are ignored.
                if (lines.Length > 0) comp_name = lines[0];

                // The logo is loaded as an Image and stored directly in the object-typed column.
                compRow[compLogoColumn] = System.Drawing.Image.FromFile(logoFile);
                compRow[compNameColumn] = comp_name;

                compDataTable.Rows.Add(compRow);


                // With an empty list, only the header row is added before the viewer refreshes.
                for (int i = 0; i < data.Count; i++)
                {
                    // The Objects table has a unique constraint on objUidColumn. A second entry
                    // with the same objId throws, and the error goes to the catch below. The three
                    // relations link each detail table to this row by objId.
                    DataRow objRow = objectsTable.NewRow();
                    // objId is the key that every child row of this vehicle carries below.
                    objRow[objUidColumn] = data[i].objId;
                    objRow[objNameColumn] = data[i].objName;
                    objectsTable.Rows.Add(objRow);


                    // Running sums for this vehicle's summary row. They start at zero for each
                    // vehicle.
                    double sumDist = 0,
                        sumFuel = 0,
                        sumWorkFuel = 0,
                        sumWorkDist = 0,
                        sumArea = 0;
                    TimeSpan sumWorkHours = new TimeSpan();
                    TimeSpan sumMotoHours = new TimeSpan();
                    TimeSpan sumRunHours = new TimeSpan();
                    double sumRunFuel = 0;

                    // Separate counters and sums feed the zone and out-of-zone "Итого" rows.
                    int zoneTableCount = 0, outZoneTableCount = 0;
                    double zoneTotalDist = 0, zoneTotalFuel = 0, zoneTotalArea = 0, 
                        outZoneTotalDist = 0, outZoneTotalFuel = 0, outZoneTotalArea = 0;
                    TimeSpan zoneTotalTime = new TimeSpan();
                    TimeSpan outZoneTotalTime = new TimeSpan();

                    // Each daysInfo entry gives one day row, and all zone and out-of-zone rows of
                    // that day are added in the same pass.
                    for (int j = 0; j < data[i].daysInfo.Count; j++)
                    {
                        //Вносим в основной отчет
                        DataRow objDataRow = objDataTable.NewRow();
                        // ToShortDateString uses the current culture's short date format.
                        objDataRow[objDateColumn] = data[i].daysInfo[j].day.ToShortDateString();
                        // This id must match an Objects row for the template relation Relation1 to
                        // place this day under its vehicle.
                        objDataRow[objRelToObjUidColumn] = data[i].objId;
                        objDataRow[objFuelColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].fuel);
                        objDataRow[objMotoColumn] = timeSpanToStr(data[i].daysInfo[j].motoHours);

                        double worked_area = 0;
                        double area_size = 0;
                        // Without a tile the width stays 0, so every area for this day, inside
                        // zones and outside them, comes out 0.
                        if (data[i].daysInfo[j].tile != null) area_size = data[i].daysInfo[j].tile.width;
                        // Worked area in hectares = distance in km × implement width / 10, taking
                        // the width in metres. Example: 5 km with a 12 m implement gives 5 × 12 /
                        // 10 = 6 ha, which is 60 000 m². With no implement the width is 0, so the
                        // area is 0 and the fuel-per-hectare cell stays empty.
                        worked_area = data[i].daysInfo[j].workDist * area_size;
                        worked_area /= 10.0;
                        //обработанная площадь на 1 га = км*ширину захвата/10

                        if (worked_area > 0) objDataRow[objFuel1GColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workFuel / (worked_area));

                        if (data[i].daysInfo[j].tile != null) {
                            objDataRow[objTileColumn] = data[i].daysInfo[j].tile.name;
                            objDataRow[objTileWidthColumn] = data[i].daysInfo[j].tile.width.ToString();
                        }
                        // Distance cells are written for every day. Ratio cells are written only
                        // when their divisor is positive and otherwise stay empty.
                        objDataRow[objWorkDistColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workDist);
                        // Fuel per 100 km = fuel / km × 100. Example: 12 l over 40 km gives 30.
                        if (data[i].daysInfo[j].workDist > 0) objDataRow[objWorkfuel100Column] = fmUtils.doubleToStr(data[i].daysInfo[j].workFuel / data[i].daysInfo[j].workDist * 100.0);
                        // Fuel per hour uses fractional hours. Example: 9 l over 1 h 30 min gives
                        // 9 / 1.5 = 6.
                        if (data[i].daysInfo[j].workHours.TotalHours > 0) objDataRow[objWorkfuel1HColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workFuel / data[i].daysInfo[j].workHours.TotalHours);
                        objDataRow[objWorkFuelColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workFuel);
                        // The area cell is written even when the area is 0.
                        objDataRow[objWorkSquare] = fmUtils.doubleToStr(worked_area);
                        objDataRow[objWorkTimeColumn] = timeSpanToStr(data[i].daysInfo[j].workHours);

                        // Run values follow the same rules as the work values. Example: 8 l over
                        // 20 km gives 8 / 20 × 100 = 40 per 100 km.
                        objDataRow[objRunDistColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].runDist);
                        if (data[i].daysInfo[j].runDist > 0) objDataRow[objRunFuel100Column] = fmUtils.doubleToStr(data[i].daysInfo[j].runFuel / data[i].daysInfo[j].runDist * 100.0);
                        if (data[i].daysInfo[j].runHours.TotalHours > 0) objDataRow[objRunFuel1HColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].runFuel / data[i].daysInfo[j].runHours.TotalHours);
                        objDataRow[objRunFuelColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].runFuel);
                        objDataRow[objRunTimeColumn] = timeSpanToStr(data[i].daysInfo[j].runHours);

                        // Average working speed in km/h = work distance / work hours.
                        if (data[i].daysInfo[j].workHours.TotalHours > 0) objDataRow[objWorkAvgSpeedColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workDist / data[i].daysInfo[j].workHours.TotalHours);

                        // The day row is added before the sums are updated. The sums gather the
                        // raw numbers, not the formatted strings.
                        objDataTable.Rows.Add(objDataRow);

                        // Moto hours and total fuel are summed, but they have no ratio cells of
                        // their own.
                        sumMotoHours += data[i].daysInfo[j].motoHours;
                        sumRunFuel += data[i].daysInfo[j].runFuel;
                        sumRunHours += data[i].daysInfo[j].runHours;

                        // The area sum uses the computed worked_area, so days without a tile add
                        // nothing to it.
                        sumArea += worked_area;
                        sumWorkDist += data[i].daysInfo[j].workDist;
                        sumWorkFuel += data[i].daysInfo[j].workFuel;
                        sumWorkHours += data[i].daysInfo[j].workHours;
                        sumFuel += data[i].daysInfo[j].fuel;
                        // The day-row distance total adds runDist, matching the run-distance
                        // column it fills in the summary row.
                        sumDist += data[i].daysInfo[j].runDist;

                        //Вносим в агрозоны
                        for (int k = 0; k < data[i].daysInfo[j].zonesInfo.Count; k++)
                        {
                            // objRow is reused for child rows. The Objects row was already added,
                            // so reassigning the variable does not change it.
                            objRow=zonesDataTable.NewRow();
                            objRow[ObRelUidColumn] = data[i].objId;
                            objRow[zoneDateColumn] = data[i].daysInfo[j].day.ToShortDateString();
                            objRow[zoneDistColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].zonesInfo[k].dist);
                            double zoneArea = 0;
                            // Zone area uses the day's implement width (area_size), because a zone
                            // record carries only its distance.
                            zoneArea = data[i].daysInfo[j].zonesInfo[k].dist * area_size;

                            zoneArea /= 10.0;

                            // Same per-hectare rule as the day row. Example: 2 km in a zone with a
                            // 15 m implement gives 2 × 15 / 10 = 3 ha, and 6 l there gives 2 l/ha.
                            if(zoneArea > 0) objRow[zoneFuel1GColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].zonesInfo[k].fuel / zoneArea);
                            if (data[i].daysInfo[j].zonesInfo[k].time.TotalHours > 0) objRow[zoneFuel1HColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].zonesInfo[k].fuel / data[i].daysInfo[j].zonesInfo[k].time.TotalHours);
                            objRow[zoneFuelColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].zonesInfo[k].fuel);
                            // The label joins the zone and culture names: zone "A" with culture
                            // "B" shows "A / B".
                            objRow[ZoneNameColumn] = data[i].daysInfo[j].zonesInfo[k].name + " / " + data[i].daysInfo[j].zonesInfo[k].cultureName;
                            objRow[zoneSquareColumn] = fmUtils.doubleToStr(zoneArea);
                            if (data[i].daysInfo[j].tile != null) {
                                objRow[zoneTileColumn] = data[i].daysInfo[j].tile.name;
                                objRow[zoneTileWidthColumn] = data[i].daysInfo[j].tile.width.ToString();
                            }
                            objRow[zoneTimeColumn] = timeSpanToStr(data[i].daysInfo[j].zonesInfo[k].time);
                            if (data[i].daysInfo[j].zonesInfo[k].dist > 0) objRow[zoneFuel100Column] = fmUtils.doubleToStr(data[i].daysInfo[j].zonesInfo[k].fuel / data[i].daysInfo[j].zonesInfo[k].dist * 100.0);
                            // Average zone speed in km/h. Example: 2 km in 30 min gives 2 / 0.5 =
                            // 4.
                            if(data[i].daysInfo[j].zonesInfo[k].time.TotalHours > 0) objRow[zoneAvgSpeedColumn]=fmUtils.doubleToStr(data[i].daysInfo[j].zonesInfo[k].dist / data[i].daysInfo[j].zonesInfo[k].time.TotalHours);
                            zonesDataTable.Rows.Add(objRow);

                            // These totals feed the zone "Итого" row once all days are done.
                            zoneTotalDist+=data[i].daysInfo[j].zonesInfo[k].dist;
                            zoneTotalFuel+=data[i].daysInfo[j].zonesInfo[k].fuel;
                            zoneTotalTime+=data[i].daysInfo[j].zonesInfo[k].time;
                            zoneTotalArea+=zoneArea;
                        }
                        // The zone count decides whether a zone "Итого" row is added for this
                        // vehicle. It counts records across all days, not days.
                        zoneTableCount += data[i].daysInfo[j].zonesInfo.Count;

                        //Вносим во внерабочие зоны
                        for (int k = 0; k < data[i].daysInfo[j].workOutZones.Count; k++)
                        {
                            objRow = outZonesDataTable.NewRow();
                            // The out-of-zone table also has a foreign-key constraint on Objects,
                            // so this objId must already be added above. That is why the Objects
                            // row is inserted first.
                            objRow[outObjRelUidColumn] = data[i].objId;
                            objRow[outStartTimeColumn] = data[i].daysInfo[j].workOutZones[k].start;
                            objRow[outStopTimeColumn] = data[i].daysInfo[j].workOutZones[k].stop;
                            objRow[outDistColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workOutZones[k].dist);
                            // The run time feeds only the average speed and the time total; it
                            // never fills a cell of its own.
                            TimeSpan ts = data[i].daysInfo[j].workOutZones[k].runTime;
                            if (ts.TotalHours > 0) objRow[outAvgSpeedColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workOutZones[k].dist / ts.TotalHours);
                            double zoneArea = 0;
                            // Work outside zones uses the same day-level width and km × width / 10
                            // rule as the zones above.
                            zoneArea = data[i].daysInfo[j].workOutZones[k].dist * area_size;

                            zoneArea /= 10.0;

                            // Fuel per hectare outside zones. With no tile the area is 0, and the
                            // cell stays empty.
                            if (zoneArea > 0) objRow[out1GAFuelColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workOutZones[k].fuel / zoneArea);
                            objRow[outFuelColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workOutZones[k].fuel);
                            objRow[outSquareColumn] = fmUtils.doubleToStr(zoneArea);
                            if (data[i].daysInfo[j].tile != null)
                            {
                                objRow[outTileNameColumn] = data[i].daysInfo[j].tile.name;
                                objRow[outTileWidthColumn] = data[i].daysInfo[j].tile.width.ToString();
                            }
                            outZonesDataTable.Rows.Add(objRow);

                            outZoneTotalDist += data[i].daysInfo[j].workOutZones[k].dist;
                            outZoneTotalFuel += data[i].daysInfo[j].workOutZones[k].fuel;
                            outZoneTotalArea += zoneArea;
                            outZoneTotalTime += ts;
                        }
                        // Counted like the zone records, across all days.
                        outZoneTableCount += data[i].daysInfo[j].workOutZones.Count;
                    }

                    // Totals rows reuse the same ratio rules, computed from the summed values.
                    // They are not averages of the daily ratios. Example: 10 l over 2 ha plus 30 l
                    // over 3 ha gives 40 / 5 = 8 l/ha, not (5 + 10) / 2.
                    if (zoneTableCount > 0)
                    {
                        // The total row carries the vehicle id, so Relation2 places it with that
                        // vehicle's zone rows.
                        objRow = zonesDataTable.NewRow();
                        objRow[ObRelUidColumn] = data[i].objId;
                        // "Итого" goes into the date column, so the report template shows it as
                        // the last row of the vehicle's zone list.
                        objRow[zoneDateColumn] = "Итого";
                        objRow[zoneDistColumn] = fmUtils.doubleToStr(zoneTotalDist);
                        if (zoneTotalArea > 0) objRow[zoneFuel1GColumn] = fmUtils.doubleToStr(zoneTotalFuel / zoneTotalArea);
                        if (zoneTotalTime.TotalHours > 0) objRow[zoneFuel1HColumn] = fmUtils.doubleToStr(zoneTotalFuel / zoneTotalTime.TotalHours);
                        objRow[zoneFuelColumn] = fmUtils.doubleToStr(zoneTotalFuel);
                        objRow[zoneSquareColumn] = fmUtils.doubleToStr(zoneTotalArea);
                        if(zoneTotalDist>0) objRow[zoneFuel100Column] = fmUtils.doubleToStr(zoneTotalFuel / zoneTotalDist * 100.0);
                        if (zoneTotalTime.TotalHours > 0) objRow[zoneAvgSpeedColumn] = fmUtils.doubleToStr(zoneTotalDist / zoneTotalTime.TotalHours);
                        // The summed zone time is formatted like the daily times, so 26 h 5 min
                        // shows as "1д 02:05".
                        objRow[zoneTimeColumn] = timeSpanToStr(zoneTotalTime);
                        zonesDataTable.Rows.Add(objRow);
                    }

                    if (outZoneTableCount > 0)
                    {
                        // Added only when the vehicle has at least one out-of-zone record.
                        objRow = outZonesDataTable.NewRow();
                        objRow[outObjRelUidColumn] = data[i].objId;
                        // In the out-of-zone table the label goes into the start-time column. The
                        // time total is used only for average speed and is not shown as a time
                        // cell.
                        objRow[outStartTimeColumn] = "Итого";
                        objRow[outDistColumn] = fmUtils.doubleToStr(outZoneTotalDist);
                        if (outZoneTotalArea > 0) objRow[out1GAFuelColumn] = fmUtils.doubleToStr(outZoneTotalFuel / outZoneTotalArea);
                        objRow[outFuelColumn] = fmUtils.doubleToStr(outZoneTotalFuel);
                        objRow[outSquareColumn] = fmUtils.doubleToStr(outZoneTotalArea);
                        if(outZoneTotalTime.TotalHours>0) objRow[outAvgSpeedColumn] = fmUtils.doubleToStr(outZoneTotalDist / outZoneTotalTime.TotalHours);
                        outZonesDataTable.Rows.Add(objRow);
                    }

                    // A vehicle with no days gets no summary row, only its Objects entry.
                    if (data[i].daysInfo.Count > 0)
                    {
                        //Summary
                        objRow = objDataTable.NewRow();
                        // Added after all of this vehicle's day rows. Its date cell holds the
                        // label instead of a date.
                        objRow[objDateColumn] = "Итого";
                        // The id ties the summary row to its vehicle through Relation1.
                        objRow[objRelToObjUidColumn] = data[i].objId;
                        objRow[objFuelColumn] = fmUtils.doubleToStr(sumFuel);
                        objRow[objMotoColumn] = timeSpanToStr(sumMotoHours);

                        // Per-hectare fuel for the period divides summed work fuel by summed area.
                        // Days without a tile add work fuel but no area.
                        if(sumArea > 0) objRow[objFuel1GColumn] = fmUtils.doubleToStr(sumWorkFuel / sumArea);
                        objRow[objWorkDistColumn] = fmUtils.doubleToStr(sumWorkDist);
                        if(sumWorkDist>0) objRow[objWorkfuel100Column] = fmUtils.doubleToStr(sumWorkFuel / sumWorkDist * 100.0);
                        if(sumWorkHours.TotalHours>0) objRow[objWorkfuel1HColumn] = fmUtils.doubleToStr(sumWorkFuel / sumWorkHours.TotalHours);
                        objRow[objWorkFuelColumn] = fmUtils.doubleToStr(sumWorkFuel);
                        objRow[objWorkSquare] = fmUtils.doubleToStr(sumArea);
                        objRow[objWorkTimeColumn] = timeSpanToStr(sumWorkHours);

                        objRow[objRunDistColumn] = fmUtils.doubleToStr(sumDist);
                        if(sumDist>0) objRow[objRunFuel100Column] = fmUtils.doubleToStr(sumRunFuel / sumDist * 100.0);
                        if(sumRunHours.TotalHours>0) objRow[objRunFuel1HColumn] = fmUtils.doubleToStr(sumRunFuel / sumRunHours.TotalHours);
                        objRow[objRunFuelColumn] = fmUtils.doubleToStr(sumRunFuel);
                        objRow[objRunTimeColumn] = timeSpanToStr(sumRunHours);

                        // Example: 60 km of work over 5 h gives 12 km/h.
                        if (sumWorkHours.TotalHours > 0) objRow[objWorkAvgSpeedColumn] = fmUtils.doubleToStr(sumWorkDist / sumWorkHours.TotalHours);

                        objDataTable.Rows.Add(objRow);
                        
                    }
                }

                // The viewer reads dataSet1 through the report manager data source "Base", so it
                // renders whatever the tables hold at this point.
                reportViewer1.RefreshReport();
            }
            catch (Exception exc)
            {
                // The build stops at the first failing row, and rows already added stay in the
                // tables.
                MainForm.OnError(exc, true);
            }
        }

        /// <summary>
        /// Ticking a group sets the same state on all its vehicles. Their AfterCheck events are at
        /// level 1, so this does not recurse. Unticking a single vehicle does not change its group.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0) {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Export uses the document currently in the viewer. The type name is not case-sensitive,
        /// and an unknown type does nothing.
        /// </summary>
        public void exportReport(string filename, string repType) {
            // ToLower maps "PDF" or "Pdf" to "pdf", using the current culture.
            switch (repType.ToLower()) {
                case "pdf":
                    // Each case passes the viewer's current document and the given path to the
                    // matching filter.
                    pdfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                break;
                case "excel":
                    // "excel" uses the Excel filter, not the Excel XML one.
                    excelExportFilter1.Export(this.reportViewer1.Document, filename, false);
                break;
                case "rtf":
                    rtfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                break;
                case "html":
                    htmlExportFilter1.Export(this.reportViewer1.Document, filename, false);
                break;
                case "csv":
                    csvExportFilter1.Export(this.reportViewer1.Document, filename, false);
                break;
                case "emf":
                    emfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                break;
            }
        }
    }
}
