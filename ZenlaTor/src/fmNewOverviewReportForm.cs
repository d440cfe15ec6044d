/*
 * Builds a vehicle overview report in its own window. On load it fills a checkbox tree with object
 * groups and their objects. When the create button is clicked it collects the ticked objects and
 * asks the server for overview figures over the main window's period. It then appends rows to two
 * related tables that the report viewer renders. The fetched hashtable is kept together with the
 * period and object list it belongs to, so an unchanged request reuses it, and while a request
 * runs the main window's ping timer and refresh thread are paused and then restarted. Export to a
 * file goes through one of the filter components, chosen by a type name.
 */
namespace ZenlaTor
{
    using FM_Library;
    using PerpetuumSoft.Reporting.Components;
    using PerpetuumSoft.Reporting.Export;
    using PerpetuumSoft.Reporting.Export.Csv;
    using PerpetuumSoft.Reporting.Export.Excel;
    using PerpetuumSoft.Reporting.Export.ExcelXml;
    using PerpetuumSoft.Reporting.Export.Graph;
    using PerpetuumSoft.Reporting.Export.Html;
    using PerpetuumSoft.Reporting.Export.Pdf;
    using PerpetuumSoft.Reporting.Export.Rtf;
    using PerpetuumSoft.Reporting.View;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Report window: the user ticks vehicles in a two-level tree (groups, then objects), fetches
    /// overview data for the main window's period, and fills two related tables ("Objects" and
    /// "Data", joined on the object uid) that the inline report is bound to as data source "Base".
    /// </summary>
    public class fmNewOverviewReportForm : Form
    {
        /// <summary>
        /// Shows the inline report slot's document; exportReport writes whatever document this
        /// viewer currently holds.
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private TableLayoutPanel tableLayoutPanel1;
        private TreeView ObjectsTreeView;
        private TableLayoutPanel tableLayoutPanel2;
        private Button CreateButton;
        /// <summary>
        /// Hands dataSet1 to the report under the data source name "Base" and holds the inline slot
        /// as its only report.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Holds objTable and dataTable plus the relation that links each Data row to its Objects
        /// row through the uid columns.
        /// </summary>
        private DataSet dataSet1;
        /// <summary>
        /// Table named "Objects": one header row per selected object, plus one row with uid -1 when
        /// a summary diagram is built.
        /// </summary>
        private DataTable objTable;
        /// <summary>
        /// Parent key of the relation; typed long to match ObRelUidColumn, so uids compare without
        /// conversion.
        /// </summary>
        private DataColumn nObjUidColumn;
        private DataColumn nObjectNameColumn;
        private DataColumn nPeriodColumn;
        private DataColumn nCompanyNameColumn;
        private DataColumn nCompanyLogoColumn;
        private DataColumn nTotalDistColumn1;
        private DataColumn nTotalRunColumn;
        private DataColumn nTotalStopColumn;
        private DataColumn nTotalSpeedColumn;
        private DataColumn nStartRunColumn;
        private DataColumn nStopRunColumn;
        private DataColumn nPrintColumn;
        private DataColumn VisiblePrintColumn;
        private DataColumn nTotalFuelColumn;
        /// <summary>
        /// Table named "Data": at most one row per object that came back with figures, plus the
        /// summary diagram row.
        /// </summary>
        private DataTable dataTable;
        private DataColumn DistColumn;
        private DataColumn RunColumn;
        private DataColumn SpeedColumn;
        /// <summary>
        /// Child key of the relation; each Data row takes the uid of the object it belongs to, or
        /// -1 for the summary.
        /// </summary>
        private DataColumn ObRelUidColumn;
        private DataColumn FuelColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PdfExportFilter pdfExportFilter1;
        private EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        /// <summary>
        /// Passed unchanged to getOverviewReport together with max_range and epsilon; nothing in
        /// this form changes these three values.
        /// </summary>
        private int period = 50;
        private int max_range = 200;
        private int epsilon = 5;
        /// <summary>
        /// Period that the contents of data1 belong to; also printed as the period text on every
        /// header row. Both start as default DateTime values, so the first real period differs and
        /// triggers a fetch.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        /// <summary>
        /// Result of the last request, keyed by object uid with OverviewReportClass values; it is
        /// filled through the out parameter of getOverviewReport.
        /// </summary>
        private Hashtable data1 = new Hashtable();
        /// <summary>
        /// Objects of the last successful request; after a click it refers to the very list that
        /// was passed to generateReport.
        /// </summary>
        private List<fmObject> prev_obj = new List<fmObject>();
        private DataColumn StartFuelColumn;
        private DataColumn StopFuelColumn;
        private DataColumn ZaprColumn;
        private DataColumn SlivColumn;
        private DataColumn NormFuelColumn;
        private DataColumn MotoColumn;
        private DataColumn MotoFuelColumn;
        private DataColumn nTotalDopDeviceColumn;
        private DataColumn dopDeviceColumn;
        private DataColumn maxSpeedColumn;
        private DataColumn avgSpeedColumn;
        private DataColumn diagrammColumn;
        private DataColumn holHodColumn;
        private DataColumn parkColumn;
        private DataColumn distFuelColumn;
        private DataColumn showDiagrammColumn;
        private System.Windows.Forms.CheckBox showDiagrammCheckBox;
        private DataColumn showCaptionColumn;
        /// <summary>
        /// Source of the groups and objects shown in the tree.
        /// </summary>
        private fmObjectGroupsGroup Groups;
        /// <summary>
        /// Connection used for the overview request.
        /// </summary>
        private fmServer Client;
        /// <summary>
        /// Main window that supplies the period, the preselected object, the connection state, and
        /// the timers and refresh thread paused around a request.
        /// </summary>
        private MainForm mainForm;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;

        /// <summary>
        /// Creates the viewer, tree, button, checkbox, data set and export filters, and wires the
        /// tree's AfterCheck and the button's Click handlers. generateReport writes cells through
        /// these column fields rather than by column name.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(fmNewOverviewReportForm));
            ExtraParameters parameters = new ExtraParameters();
            ExtraParameters parameters2 = new ExtraParameters();
            ExtraParameters parameters3 = new ExtraParameters();
            ExtraParameters parameters4 = new ExtraParameters();
            ExtraParameters parameters5 = new ExtraParameters();
            ExtraParameters parameters6 = new ExtraParameters();
            ExtraParameters parameters7 = new ExtraParameters();
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.CreateButton = new System.Windows.Forms.Button();
            this.showDiagrammCheckBox = new System.Windows.Forms.CheckBox();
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
            this.nTotalDopDeviceColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.DistColumn = new System.Data.DataColumn();
            this.RunColumn = new System.Data.DataColumn();
            this.SpeedColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.FuelColumn = new System.Data.DataColumn();
            this.StartFuelColumn = new System.Data.DataColumn();
            this.StopFuelColumn = new System.Data.DataColumn();
            this.ZaprColumn = new System.Data.DataColumn();
            this.SlivColumn = new System.Data.DataColumn();
            this.NormFuelColumn = new System.Data.DataColumn();
            this.MotoColumn = new System.Data.DataColumn();
            this.MotoFuelColumn = new System.Data.DataColumn();
            this.dopDeviceColumn = new System.Data.DataColumn();
            this.maxSpeedColumn = new System.Data.DataColumn();
            this.avgSpeedColumn = new System.Data.DataColumn();
            this.holHodColumn = new System.Data.DataColumn();
            this.parkColumn = new System.Data.DataColumn();
            this.diagrammColumn = new System.Data.DataColumn();
            this.distFuelColumn = new System.Data.DataColumn();
            this.showDiagrammColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.nPrintColumn = new System.Data.DataColumn();
            this.showCaptionColumn = new System.Data.DataColumn();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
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
            this.reportViewer1.Size = new System.Drawing.Size(837, 603);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{CDAADGAACZAADHAAC7AADAAADDAADKAAAKAAB4AACKAAB3AAB9AACBAACGAA}";
            this.reportViewer1.TabIndex = 10;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Document;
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
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 603);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 40);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(221, 560);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 141F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.showDiagrammCheckBox, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(221, 31);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 3);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(74, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // showDiagrammCheckBox
            // 
            this.showDiagrammCheckBox.AutoSize = true;
            this.showDiagrammCheckBox.Location = new System.Drawing.Point(83, 3);
            this.showDiagrammCheckBox.Name = "showDiagrammCheckBox";
            this.showDiagrammCheckBox.Size = new System.Drawing.Size(134, 17);
            this.showDiagrammCheckBox.TabIndex = 7;
            this.showDiagrammCheckBox.Text = "Показать диаграмму";
            this.showDiagrammCheckBox.UseVisualStyleBackColor = true;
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
            new System.Data.DataRelation("Relation1", "Objects", "Data", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.objTable,
            this.dataTable});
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
            this.nTotalDopDeviceColumn});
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
            // nTotalDopDeviceColumn
            // 
            this.nTotalDopDeviceColumn.ColumnName = "nTotalDopDeviceColumn";
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.DistColumn,
            this.RunColumn,
            this.SpeedColumn,
            this.ObRelUidColumn,
            this.FuelColumn,
            this.StartFuelColumn,
            this.StopFuelColumn,
            this.ZaprColumn,
            this.SlivColumn,
            this.NormFuelColumn,
            this.MotoColumn,
            this.MotoFuelColumn,
            this.dopDeviceColumn,
            this.maxSpeedColumn,
            this.avgSpeedColumn,
            this.holHodColumn,
            this.parkColumn,
            this.diagrammColumn,
            this.distFuelColumn,
            this.showDiagrammColumn,
            this.showCaptionColumn});
            this.dataTable.TableName = "Data";
            // 
            // DistColumn
            // 
            this.DistColumn.ColumnName = "DistColumn";
            this.DistColumn.DataType = typeof(double);
            // 
            // RunColumn
            // 
            this.RunColumn.ColumnName = "RunColumn";
            // 
            // SpeedColumn
            // 
            this.SpeedColumn.ColumnName = "SpeedColumn";
            this.SpeedColumn.DataType = typeof(double);
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // FuelColumn
            // 
            this.FuelColumn.ColumnName = "FuelColumn";
            this.FuelColumn.DataType = typeof(double);
            // 
            // StartFuelColumn
            // 
            this.StartFuelColumn.ColumnName = "StartFuelColumn";
            this.StartFuelColumn.DataType = typeof(double);
            // 
            // StopFuelColumn
            // 
            this.StopFuelColumn.ColumnName = "StopFuelColumn";
            this.StopFuelColumn.DataType = typeof(double);
            // 
            // ZaprColumn
            // 
            this.ZaprColumn.ColumnName = "ZaprColumn";
            this.ZaprColumn.DataType = typeof(double);
            // 
            // SlivColumn
            // 
            this.SlivColumn.ColumnName = "SlivColumn";
            this.SlivColumn.DataType = typeof(double);
            // 
            // NormFuelColumn
            // 
            this.NormFuelColumn.ColumnName = "NormFuelColumn";
            this.NormFuelColumn.DataType = typeof(double);
            // 
            // MotoColumn
            // 
            this.MotoColumn.ColumnName = "MotoColumn";
            // 
            // MotoFuelColumn
            // 
            this.MotoFuelColumn.ColumnName = "MotoFuelColumn";
            this.MotoFuelColumn.DataType = typeof(double);
            // 
            // dopDeviceColumn
            // 
            this.dopDeviceColumn.ColumnName = "dopDeviceColumn";
            // 
            // maxSpeedColumn
            // 
            this.maxSpeedColumn.ColumnName = "maxSpeedColumn";
            // 
            // avgSpeedColumn
            // 
            this.avgSpeedColumn.ColumnName = "avgSpeedColumn";
            // 
            // holHodColumn
            // 
            this.holHodColumn.ColumnName = "holHodColumn";
            // 
            // parkColumn
            // 
            this.parkColumn.ColumnName = "parkColumn";
            // 
            // diagrammColumn
            // 
            this.diagrammColumn.ColumnName = "diagrammColumn";
            this.diagrammColumn.DataType = typeof(object);
            // 
            // distFuelColumn
            // 
            this.distFuelColumn.ColumnName = "distFuelColumn";
            // 
            // showDiagrammColumn
            // 
            this.showDiagrammColumn.ColumnName = "showDiagrammColumn";
            // 
            // pdfExportFilter1
            // 
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = parameters;
            // 
            // emfExportFilter1
            // 
            this.emfExportFilter1.ExtraParameters = parameters2;
            // 
            // csvExportFilter1
            // 
            this.csvExportFilter1.ExtraParameters = parameters3;
            // 
            // excelExportFilter1
            // 
            this.excelExportFilter1.ExtraParameters = parameters4;
            // 
            // excelXmlExportFilter1
            // 
            this.excelXmlExportFilter1.ExtraParameters = parameters5;
            // 
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = parameters6;
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Regular;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.PNG;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = parameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // nPrintColumn
            // 
            this.nPrintColumn.ColumnName = "nPrintColumn";
            this.nPrintColumn.DataType = typeof(object);
            // 
            // showCaptionColumn
            // 
            this.showCaptionColumn.ColumnName = "showCaptionColumn";
            // 
            // fmNewOverviewReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1064, 603);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmNewOverviewReportForm";
            this.Text = "Общий отчет";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The client is taken by ref but only its current reference is stored; reassigning the
        /// caller's variable later does not affect this form.
        /// </summary>
        public fmNewOverviewReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            // Designer setup runs first so the controls exist before the form is used. The tree is
            // filled later in OnLoad, which reads the main window's selection at the moment the
            // form is shown.
            this.InitializeComponent();
            this.Groups = groups;
            this.Client = client;
            this.mainForm = main;
        }

        /// <summary>
        /// Rebuilds the tree from all non-empty groups; the object selected in the main window
        /// starts ticked and its group expanded. Any error while reading that selection is ignored,
        /// so the tree is still filled without a preset.
        /// </summary>
        private void FillObjectsTree()
        {
            // Errors from reading groups or objects are reported through MainForm.OnError and not
            // rethrown; nodes added before the error stay in the tree.
            try
            {
                this.ObjectsTreeView.Nodes.Clear();
                int groupCount = 0;
                TreeNode groupNode = null;
                fmObject selectedObject = null;
                try
                {
                    // Only a selected node that carries a Tag is taken. A Tag of another type
                    // makes the cast throw, and the empty catch then leaves no preset.
                    if ((this.mainForm.ObjectsTreeView.SelectedNode != null) && (this.mainForm.ObjectsTreeView.SelectedNode.Tag != null))
                    {
                        selectedObject = (fmObject)this.mainForm.ObjectsTreeView.SelectedNode.Tag;
                    }
                }
                catch
                {
                }
                foreach (fmObjectGroup group in this.Groups.Groups)
                {
                    // Groups with no objects get no node at all.
                    if (group.fmObjects.Count == 0)
                    {
                        continue;
                    }
                    groupNode = new TreeNode(group.Name);
                    groupNode.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", group.Name, group.fmObjects.Count);
                    groupNode.Tag = group;
                    groupNode.ImageIndex = -1;
                    foreach (fmObject groupObject in group.fmObjects)
                    {
                        // Null entries get no node but still count in the group tooltip's object
                        // total, which uses fmObjects.Count.
                        if (groupObject != null)
                        {
                            TreeNode objectNode = new TreeNode(groupObject.Name);
                            objectNode.ToolTipText = "Объект " + groupObject.Name + "\nId: " + groupObject.Uid.ToString() + "\nТелефон: " + groupObject.Phone + "\nIMEI: " + groupObject.IMEI + "\nОписание: " + groupObject.Description + "\nЧисло датчиков: " + groupObject.Sensors.Count.ToString();
                            objectNode.Tag = groupObject;
                            // Matching is by Uid, so the preset works even when the main window
                            // holds a different fmObject instance for the same vehicle.
                            if ((selectedObject != null) && (groupObject.Uid == selectedObject.Uid))
                            {
                                objectNode.Checked = true;
                            }
                            groupNode.Nodes.Add(objectNode);
                        }
                    }
                    this.ObjectsTreeView.Nodes.Add(groupNode);
                    // Group nodes are matched to the preselected object through its GroupId.
                    if ((selectedObject != null) && (group.Uid == selectedObject.GroupId))
                    {
                        groupNode.Expand();
                    }
                    groupCount++;
                }
            }
            catch (Exception exception)
            {
                MainForm.OnError(exception, false);
            }
            // Sorting runs after the catch so whatever nodes were added before an error are still
            // ordered.
            this.ObjectsTreeView.Sort();
        }

        /// <summary>
        /// The custom TextBox adapters are registered on the export filter types before the first
        /// export; registration happens again on every load of this form.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Replaces the icon loaded from resources in InitializeComponent with the main
            // window's shared icon.
            base.Icon = MainForm.formIcon;
            // Only the pdf, Excel, HTML and RTF filters get a custom TextBox adapter; CSV, Excel
            // XML and EMF keep their default handling.
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
            this.FillObjectsTree();
        }

        /// <summary>
        /// True when both lists hold the same uids irrespective of order; counts must match, and
        /// duplicates are compared as they stand after sorting.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            List<long> uids = new List<long>();
            List<long> otherUids = new List<long>();
            // Lists of different lengths cannot match, and this check also keeps the paired
            // indexing below within range.
            if (objects.Count != otherObjects.Count)
            {
                return false;
            }
            int index = 0;
            while (index < objects.Count)
            {
                // One index walks both lists, which is valid only because the counts were checked
                // equal above.
                uids.Add(objects[index].Uid);
                otherUids.Add(otherObjects[index].Uid);
                index++;
            }
            // Sorting makes the comparison independent of order: [3, 1] and [1, 3] both become [1,
            // 3] and compare equal.
            uids.Sort();
            otherUids.Sort();
            bool equal = true;
            index = 0;
            while (index < uids.Count)
            {
                if (uids[index] != otherUids[index])
                {
                    equal = false;
                    break;
                }
                index++;
            }
            return equal;
        }

        /// <summary>
        /// Formats a span truncated to whole seconds with the day separator "." replaced by "д "
        /// and the trailing ":ss" cut off, e.g. 1.02:03:04 becomes "1д 02:03". On failure the plain
        /// TimeSpan.ToString text is returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            // The untruncated text is the fallback returned if anything below throws.
            string result = ts.ToString();
            try
            {
                // Casting TotalSeconds to int drops the fraction, e.g. 90.7 s becomes 00:01:30, so
                // ToString produces no fractional part to cut.
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                // With the fraction gone, a "." can appear only after a day count, e.g. 2.03:04:05
                // becomes "2д 03:04:05".
                string shortText = ts.ToString().Replace(".", "д ");
                // Drops the last three characters, ":ss"; a span under a day such as 05:06:07
                // gives "05:06".
                shortText = shortText.Remove(shortText.Length - 3);
                result = shortText;
            }
            catch (Exception exception)
            {
                MainForm.OnError(exception, false);
            }
            return result;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            // Only second-level nodes are read, so a ticked group counts only through the children
            // that AfterCheck ticked for it.
            List<fmObject> selectedObjects = new List<fmObject>();
            int groupIndex = 0;
            while (groupIndex < this.ObjectsTreeView.Nodes.Count)
            {
                for (int i = 0; i < this.ObjectsTreeView.Nodes[groupIndex].Nodes.Count; i++)
                {
                    if (this.ObjectsTreeView.Nodes[groupIndex].Nodes[i].Checked)
                    {
                        // Object nodes carry their fmObject in Tag, as set by FillObjectsTree.
                        selectedObjects.Add((fmObject)this.ObjectsTreeView.Nodes[groupIndex].Nodes[i].Tag);
                    }
                }
                groupIndex++;
            }
            // With nothing ticked the click does nothing and shows no message.
            if (selectedObjects.Count != 0)
            {
                // The period is taken from the main window at click time; this form has no period
                // controls of its own.
                DateTime sinceTime = this.mainForm.getSinceTime();
                DateTime toTime = this.mainForm.getToTime();
                // The server is asked again only when the period or the set of ticked objects has
                // changed; otherwise the cached data1 from the previous request is reused, so
                // toggling the diagram box alone costs no round trip.
                if (((this.PrevSinceDate != sinceTime) || (this.PrevToDate != toTime)) || !this.equalsObjectsList(this.prev_obj, selectedObjects))
                {
                    // Local offset of the start time, e.g. +3 hours in UTC+3; it is sent as
                    // TotalHours so the server can present times in local terms while the bounds
                    // themselves go out in UTC.
                    TimeSpan utcOffset = sinceTime - sinceTime.ToUniversalTime();
                    // The wait form is shown modelessly with this form as owner. The request below
                    // runs on the UI thread, and the finally block closes the wait form whatever
                    // happens.
                    WaitForm waitForm = new WaitForm();
                    waitForm.Show(this);
                    string error = null;
                    try
                    {
                        if (this.mainForm.IsConnected)
                        {
                            // Periodic pings and the refresh thread are halted for the length of
                            // the request, and the refresh thread is aborted and awaited up to 3 s
                            // before being dropped; any failure in this shutdown is ignored so the
                            // report request still runs.
                            this.mainForm.PingTimer.Enabled = false;
                            this.mainForm.RefreshInfoTimer.Enabled = false;
                            try
                            {
                                if (this.mainForm.r_Timer != null)
                                {
                                    this.mainForm.r_Timer.Stop();
                                }
                                if (this.mainForm.r_thread != null)
                                {
                                    this.mainForm.r_thread.Abort();
                                    this.mainForm.r_thread.Join(3000);
                                    this.mainForm.r_thread = null;
                                }
                            }
                            catch
                            {
                            }
                        }
                        // Both bounds go out in UTC. data1 is overwritten through the out
                        // parameter before the error text is checked below.
                        error = this.Client.getOverviewReport(MainForm.Login, selectedObjects, sinceTime.ToUniversalTime(), toTime.ToUniversalTime(), out this.data1, utcOffset.TotalHours, this.period, this.max_range, this.epsilon);
                    }
                    finally
                    {
                        // Restarts pinging and starts a fresh background refresh thread even when
                        // the request threw, so the main window's background work always resumes;
                        // RefreshInfoTimer is not re-enabled here.
                        if (this.mainForm.IsConnected)
                        {
                            this.mainForm.PingTimer.Enabled = true;
                            // The new thread runs the main window's StartRefreshInfo as a
                            // background thread, so it does not keep the process alive when the
                            // application exits.
                            ThreadStart start = new ThreadStart(this.mainForm.StartRefreshInfo);
                            this.mainForm.r_thread = new Thread(start);
                            this.mainForm.r_thread.IsBackground = true;
                            this.mainForm.r_thread.Start();
                        }
                        waitForm.Close();
                    }
                    // A non-null string from getOverviewReport is the server's error text;
                    // returning here leaves the previous period and object list in place, so the
                    // next click asks again.
                    if (error != null)
                    {
                        MessageBox.Show("Ошибка при генерации отчета.\n" + error);
                        return;
                    }
                }
                // The remembered period and objects are updated only after a successful fetch or a
                // cache hit, keeping them in step with the contents of data1.
                this.PrevSinceDate = sinceTime;
                this.PrevToDate = toTime;
                // From here prev_obj and the list given to generateReport are the same object.
                this.prev_obj = selectedObjects;
                // The selection panel is hidden once a report is shown, so each form instance
                // builds one report.
                this.tableLayoutPanel1.Visible = false;
                // data1 is passed whether it came from this request or from the cached previous
                // one.
                this.generateReport(this.data1, selectedObjects);
            }
        }

        /// <summary>
        /// Appends one "Objects" row per selected object and one "Data" row for each object that
        /// has an OverviewReportClass in data; rows are never cleared here, so a second call adds
        /// to the tables instead of replacing them.
        /// </summary>
        public void generateReport(Hashtable data, List<fmObject> obj)
        {
            try
            {
                // These counters and totals feed the summary diagram. They change only while the
                // diagram box is ticked.
                int diagramCount = 0;
                TimeSpan runTotal = new TimeSpan();
                TimeSpan parkingTotal = new TimeSpan();
                TimeSpan idleTotal = new TimeSpan();
                int index = 0;
                while (index < obj.Count)
                {
                    DataRow objectRow = this.objTable.NewRow();
                    objectRow[this.nObjUidColumn] = obj[index].Uid;
                    objectRow[this.nObjectNameColumn] = obj[index].Name;
                    // The period text is the remembered dates in dd.MM.yy HH:mm form joined by " -
                    // "; CreateButton_Click sets them just before calling, so a direct call shows
                    // whatever period was stored last.
                    objectRow[this.nPeriodColumn] = $"{this.PrevSinceDate.ToString("dd.MM.yy HH:mm")} - {this.PrevToDate.ToString("dd.MM.yy HH:mm")}";
                    string logoPath = MainForm.logoPath;
                    string companyPath = MainForm.companyPath;
                    // The first line of the company file supplies the company name; an empty file
                    // leaves the built-in name. The file and the logo are read again for every
                    // object.
                    string[] companyLines = File.ReadAllLines(companyPath, Encoding.Default);
                    string companyName = "ООО \"Ромашка-Сервис\"";
                    if (companyLines.Length > 0)
                    {
                        companyName = companyLines[0];
                    }
                    // Image.FromFile throws when the logo file cannot be loaded. The outer catch
                    // then reports the error, and the objects after this one get no rows.
                    objectRow[this.nCompanyLogoColumn] = Image.FromFile(logoPath);
                    objectRow[this.nCompanyNameColumn] = companyName;
                    this.objTable.Rows.Add(objectRow);
                    // The data table is keyed by object uid; an object with no entry still gets a
                    // header row but no figures.
                    OverviewReportClass overview = (OverviewReportClass)data[obj[index].Uid];
                    if (overview != null)
                    {
                        DataRow dataRow = this.dataTable.NewRow();
                        dataRow[this.ObRelUidColumn] = obj[index].Uid;
                        dataRow[this.StartFuelColumn] = overview.startFuel;
                        dataRow[this.StopFuelColumn] = overview.stopFuel;
                        dataRow[this.ZaprColumn] = overview.Zapravki;
                        dataRow[this.SlivColumn] = overview.Sliv;
                        dataRow[this.FuelColumn] = overview.Fuel;
                        dataRow[this.NormFuelColumn] = overview.NormFuel;
                        dataRow[this.DistColumn] = overview.Distance;
                        // Time values go into text columns already formatted by timeSpanToStr,
                        // e.g. 26 h 30 min becomes "1д 02:30".
                        dataRow[this.MotoColumn] = this.timeSpanToStr(overview.MotoHours);
                        dataRow[this.RunColumn] = this.timeSpanToStr(overview.RunTime);
                        // Consumption per 100 units of distance, e.g. 30 of fuel over 250 of
                        // distance gives 12.00; skipped for objects flagged notCountDistFuel and
                        // for zero distance.
                        if (!obj[index].notCountDistFuel && (overview.Distance > 0.0))
                        {
                            dataRow[this.distFuelColumn] = fmUtils.doubleToStr((overview.Fuel / overview.Distance) * 100.0, 2);
                        }
                        // Zero running time leaves avgSpeedColumn empty rather than dividing by
                        // zero.
                        if (overview.RunTime.TotalHours > 0.0)
                        {
                            // Average speed over driving time only, e.g. 180 of distance in 2.5 h
                            // of running gives 72.0.
                            dataRow[this.avgSpeedColumn] = fmUtils.doubleToStr(overview.Distance / overview.RunTime.TotalHours, 1);
                        }
                        dataRow[this.parkColumn] = this.timeSpanToStr(overview.ParkingTime);
                        // Idle time is engine hours minus running time, clamped at zero when
                        // running time exceeds engine hours.
                        TimeSpan idleTime = overview.MotoHours - overview.RunTime;
                        if (idleTime < new TimeSpan(0, 0, 0))
                        {
                            idleTime = new TimeSpan(0, 0, 0);
                        }
                        dataRow[this.holHodColumn] = this.timeSpanToStr(idleTime);
                        // Maximum speed is stored as received, without formatting.
                        dataRow[this.maxSpeedColumn] = overview.maxSpeed;
                        // The diagram flag is stored per row as 1 or 0 so the report can read it
                        // for each block.
                        dataRow[this.showDiagrammColumn] = this.showDiagrammCheckBox.Checked ? 1 : 0;
                        // 1 shows the per-object caption; the summary row below sets 0.
                        dataRow[this.showCaptionColumn] = 1;
                        if (this.showDiagrammCheckBox.Checked)
                        {
                            // For the diagram, parking time has the idle part removed, clamped at
                            // zero, so the three pie slices (run, parking, idle) do not overlap.
                            TimeSpan parkingTime = overview.ParkingTime - idleTime;
                            if (parkingTime < new TimeSpan(0, 0, 0))
                            {
                                parkingTime = new TimeSpan(0, 0, 0);
                            }
                            // Each object's pie is drawn by a diagram form, and the image it
                            // returns is stored in the object-typed diagram column.
                            fmWorkTimeDiagrammForm diagramForm = new fmWorkTimeDiagrammForm(overview.RunTime, parkingTime, idleTime);
                            dataRow[this.diagrammColumn] = diagramForm.getImage();
                            // Only objects with data are counted and summed, so the summary
                            // diagram shows per-object averages over those objects.
                            diagramCount++;
                            idleTotal += idleTime;
                            parkingTotal += parkingTime;
                            runTotal += overview.RunTime;
                        }
                        // dopDeviceTime is a number of hours, e.g. 1.5 becomes "01:30".
                        dataRow[this.dopDeviceColumn] = this.timeSpanToStr(TimeSpan.FromHours(overview.dopDeviceTime));
                        double totalHours = overview.MotoHours.TotalHours;
                        // Fuel per engine hour; zero engine hours gives 0 in place of a division
                        // by zero.
                        if (totalHours != 0.0)
                        {
                            // Fuel per engine hour, e.g. 40 of fuel over 8 engine hours gives 5.
                            dataRow[this.MotoFuelColumn] = overview.Fuel / totalHours;
                        }
                        else
                        {
                            dataRow[this.MotoFuelColumn] = 0;
                        }
                        // The row is added only for objects that have data, so an object without
                        // an entry shows a header with no figures.
                        this.dataTable.Rows.Add(dataRow);
                    }
                    index++;
                }
                if (this.showDiagrammCheckBox.Checked && (diagramCount > 0))
                {
                    // The summary block uses uid -1 on both tables so the relation links its
                    // header to its diagram row; showCaption 0 hides the per-object caption for
                    // it.
                    DataRow objectRow = this.objTable.NewRow();
                    objectRow[this.nObjUidColumn] = -1L;
                    objectRow[this.nObjectNameColumn] = "Итоговая диаграмма";
                    objectRow[this.nPeriodColumn] = $"{this.PrevSinceDate.ToString("dd.MM.yy HH:mm")} - {this.PrevToDate.ToString("dd.MM.yy HH:mm")}";
                    string logoPath = MainForm.logoPath;
                    string companyPath = MainForm.companyPath;
                    string[] companyLines = File.ReadAllLines(companyPath, Encoding.Default);
                    string companyName = "ООО \"Ромашка-Сервис\"";
                    if (companyLines.Length > 0)
                    {
                        companyName = companyLines[0];
                    }
                    objectRow[this.nCompanyLogoColumn] = Image.FromFile(logoPath);
                    objectRow[this.nCompanyNameColumn] = companyName;
                    this.objTable.Rows.Add(objectRow);
                    DataRow dataRow = this.dataTable.NewRow();
                    dataRow[this.ObRelUidColumn] = -1L;
                    // The summary block is built only when at least one selected object got data
                    // back, so diagramCount is never 0 here.
                    runTotal = new TimeSpan(runTotal.Ticks / diagramCount);
                    parkingTotal = new TimeSpan(parkingTotal.Ticks / diagramCount);
                    idleTotal = new TimeSpan(idleTotal.Ticks / diagramCount);
                    fmWorkTimeDiagrammForm diagramForm = new fmWorkTimeDiagrammForm(runTotal, parkingTotal, idleTotal);
                    dataRow[this.diagrammColumn] = diagramForm.getImage();
                    dataRow[this.showDiagrammColumn] = this.showDiagrammCheckBox.Checked ? 1 : 0;
                    dataRow[this.showCaptionColumn] = 0;
                    this.dataTable.Rows.Add(dataRow);
                }
                // The viewer renders the report again from the tables as they now stand, including
                // rows appended by any earlier call.
                this.reportViewer1.RefreshReport();
            }
            catch (Exception exception)
            {
                // Rows appended before a failure stay in the tables, and the viewer is not
                // refreshed for them.
                MainForm.OnError(exception, true);
            }
            // Brings this form forward after the wait form has closed, whether report building
            // succeeded or failed.
            base.Activate();
        }

        /// <summary>
        /// Ticking a group node ticks or unticks all its children. Setting a child's Checked raises
        /// AfterCheck again, but at level 1, so there is no recursion.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Exports the current viewer document by case-insensitive type name: pdf, excel, rtf,
        /// html, csv or emf; any other name writes nothing. Excel XML is never chosen here.
        /// </summary>
        public void exportReport(string filename, string repType)
        {
            // Matching is on the lower-cased name, so "PDF" and "pdf" select the same filter.
            string typeName = repType.ToLower();
            if (typeName != null)
            {
                if (typeName != "pdf")
                {
                    if (typeName == "excel")
                    {
                        this.excelExportFilter1.Export(this.reportViewer1.Document, filename, false);
                        return;
                    }
                    if (typeName == "rtf")
                    {
                        this.rtfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                        return;
                    }
                    if (typeName == "html")
                    {
                        this.htmlExportFilter1.Export(this.reportViewer1.Document, filename, false);
                        return;
                    }
                    if (typeName == "csv")
                    {
                        this.csvExportFilter1.Export(this.reportViewer1.Document, filename, false);
                        return;
                    }
                    // Any other name returns here without writing a file; only "emf" falls through
                    // to the export after this block.
                    if (typeName != "emf")
                    {
                        return;
                    }
                }
                else
                {
                    this.pdfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    return;
                }
                // Reached only when the name is "emf".
                this.emfExportFilter1.Export(this.reportViewer1.Document, filename, false);
            }
        }
    }
}
