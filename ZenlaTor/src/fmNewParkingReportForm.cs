/*
 * Builds a stop report for the vehicles checked in a two-level group/vehicle tree and shows it in
 * a PerpetuumSoft report viewer, with hyperlinks that place a stop on an open map and an export to
 * several file formats. On load, OnLoad registers TextBox export adapters and FillObjectsTree
 * fills the tree from Groups. CreateButton_Click collects the checked vehicles, fetches stops
 * through Client.getParkingReport into data1 unless the period and vehicle set match the previous
 * run, and then calls generateReport. generateReport fills the linked Objects and Data tables of
 * dataSet1 and refreshes the viewer. The fields data1, PrevSinceDate, PrevToDate and prev_obj
 * carry that cache from one click to the next.
 */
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
using FM_Library;
using gisOverlay;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.View;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Graph;
using PerpetuumSoft.Reporting;

namespace ZenlaTor
{
    /// <summary>
    /// Window with the vehicle selection and minimum-stop field on the left and the report viewer
    /// filling the rest.
    /// </summary>
    public class fmNewParkingReportForm : Form
    {
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        /// <summary>
        /// Exposes dataSet1 to the report template under the data source name "Base" and holds
        /// inlineReportSlot1, which is also the viewer's Source.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Holds the Objects and Data tables, joined by Relation1 from nObjUidColumn to
        /// ObRelUidColumn. A unique constraint on nObjUidColumn and a foreign key on ObRelUidColumn
        /// govern which rows can be added.
        /// </summary>
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// The "Objects" table: one row per reported vehicle, with name, period, company name, logo
        /// and period totals.
        /// </summary>
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nTotalDistColumn1;
        private System.Data.DataColumn nTotalStopColumn;
        /// <summary>
        /// The "Data" table: one row per kept stop, or a single empty row for a vehicle without
        /// kept stops, tied to its vehicle through ObRelUidColumn.
        /// </summary>
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn DistColumn;
        private System.Data.DataColumn ParkColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Data.DataColumn nCompanyLogoColumn;
        private System.Data.DataColumn StartColumn;
        private System.Data.DataColumn EndColumn;
        private System.Data.DataColumn AddressColumn;
        private System.Data.DataColumn LatColumn;
        private System.Data.DataColumn LonColumn;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        /// <summary>
        /// Minimum stop length in minutes, from 1 to 10000 with a default of 5. generateReport
        /// reads it on every run, so it filters cached data without a new request.
        /// </summary>
        public System.Windows.Forms.NumericUpDown MinParkingUpDown;
        private System.Data.DataColumn lineDistColumn;
        private System.Data.DataColumn nTotalIgnColumn;
        private System.Data.DataColumn nTotalNoIgnColumn;
        private System.Data.DataColumn IgnColumn;
        private System.Data.DataColumn NoIgnColumn;

        private IContainer components = null;
        /// <summary>
        /// Period of the last successful or cached run. Together with prev_obj it decides whether
        /// CreateButton_Click must query the server again.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        /// <summary>
        /// Server result keyed by vehicle Uid, each value a List&lt;fmParkingDayReportClass&gt;.
        /// getParkingReport replaces it through its out parameter, and it is kept for reuse between
        /// clicks.
        /// </summary>
        Hashtable data1 = new Hashtable();
        /// <summary>
        /// Vehicles of the last run. It starts empty, so the first click with any checked vehicle
        /// always differs in count and triggers a fetch.
        /// </summary>
        List<fmObject> prev_obj = new List<fmObject>();
        /// <summary>
        /// Source of the tree's groups and vehicles, and of the Uid lookup used by hyperlink
        /// clicks.
        /// </summary>
        fmObjectGroupsGroup Groups;
        fmServer Client;
        /// <summary>
        /// Main form that supplies the selected vehicle, the report period, the connection state,
        /// the timers, the refresh thread and the address lookup.
        /// </summary>
        MainForm mainForm;

        /// <summary>
        /// Stores the shared groups, server client and main form. The controls exist once
        /// InitializeComponent has run, so nothing here depends on the load order.
        /// </summary>
        public fmNewParkingReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
        }

        /// <summary>
        /// Disposing components also disposes the report manager, the report slot and the export
        /// filters, because they were created with that container.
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
        /// Builds the layout and the report's data schema: both tables, their columns, the relation
        /// and the constraints. It also wires the Create click, AfterCheck, HyperlinkClick and Load
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewParkingReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.CreateButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.MinParkingUpDown = new System.Windows.Forms.NumericUpDown();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.objTable = new System.Data.DataTable();
            this.nObjUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            this.nTotalDistColumn1 = new System.Data.DataColumn();
            this.nTotalStopColumn = new System.Data.DataColumn();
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
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.nTotalIgnColumn = new System.Data.DataColumn();
            this.nTotalNoIgnColumn = new System.Data.DataColumn();
            this.IgnColumn = new System.Data.DataColumn();
            this.NoIgnColumn = new System.Data.DataColumn();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MinParkingUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            this.SuspendLayout();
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
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 75F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(242, 452);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 99F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.MinParkingUpDown, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 42F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(237, 69);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 45);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(75, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Location = new System.Drawing.Point(3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(132, 42);
            this.label3.TabIndex = 7;
            this.label3.Text = "Минимальная длительность стоянки (минуты)";
            // 
            // MinParkingUpDown
            // 
            this.MinParkingUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MinParkingUpDown.Location = new System.Drawing.Point(141, 3);
            this.MinParkingUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.MinParkingUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.MinParkingUpDown.Name = "MinParkingUpDown";
            this.MinParkingUpDown.Size = new System.Drawing.Size(93, 20);
            this.MinParkingUpDown.TabIndex = 8;
            this.MinParkingUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 78);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(237, 371);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
                "Base"}, new object[] {
                ((object)(this.dataSet1))});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REGISTRATION_KEY}";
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
            this.nTotalStopColumn,
            this.nTotalIgnColumn,
            this.nTotalNoIgnColumn});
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
            // nTotalStopColumn
            // 
            this.nTotalStopColumn.ColumnName = "nTotalStopColumn";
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
            this.lineDistColumn,
            this.IgnColumn,
            this.NoIgnColumn});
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
            // inlineReportSlot1
            // 
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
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
            this.reportViewer1.Size = new System.Drawing.Size(467, 452);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REGISTRATION_KEY}";
            this.reportViewer1.TabIndex = 9;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.WholePage;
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.None;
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
            // nTotalIgnColumn
            // 
            this.nTotalIgnColumn.ColumnName = "nTotalIgnColumn";
            // 
            // nTotalNoIgnColumn
            // 
            this.nTotalNoIgnColumn.ColumnName = "nTotalNoIgnColumn";
            // 
            // IgnColumn
            // 
            this.IgnColumn.ColumnName = "IgnColumn";
            // 
            // NoIgnColumn
            // 
            this.NoIgnColumn.ColumnName = "NoIgnColumn";
            // 
            // fmNewParkingReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(709, 452);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmNewParkingReportForm";
            this.Text = "Отчет по стоянкам";
            this.Load += new System.EventHandler(this.fmNewParkingReportForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MinParkingUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Left empty; the load-time work is done in the OnLoad override.
        /// </summary>
        private void fmNewParkingReportForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// base.OnLoad runs first, so the Load event is raised before the icon, adapters and tree
        /// are set up here.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Replaces the icon loaded from the form's resources with the one shared through
            // MainForm.
            Icon = MainForm.formIcon;
            // The custom TextBox adapters are registered before any export, so the PDF, Excel,
            // HTML and RTF output render text boxes through them.
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
            // Runs at load time, so the vehicle selected on the main form at that moment is the
            // one that starts out checked.
            FillObjectsTree();
        }
        /// <summary>
        /// Rebuilds the tree as group nodes with vehicle children. Each node's Tag holds its
        /// fmObjectGroup or fmObject, which CreateButton_Click later reads back.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                // Clearing first keeps a repeated call from duplicating groups.
                ObjectsTreeView.Nodes.Clear();
                int gc = 0;
                TreeNode gtRoot;

                // получение машины, выбранной на основной форме
                fmObject temp_obj = null;
                try
                {
                    // A selection on the main form whose Tag is not a vehicle is ignored, because
                    // the cast exception is swallowed.
                    if (mainForm.ObjectsTreeView.SelectedNode != null &&
                        mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        temp_obj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { }
                // заполняем список групп объектов
                foreach (fmObjectGroup gr in Groups.Groups)
                {
                    // не добавляем пустые группы
                    if (gr.fmObjects.Count == 0)
                        continue;

                    gtRoot = new TreeNode(gr.Name);
                    // The count in the tooltip is the raw list size, so it includes null entries
                    // that the loop below skips.
                    gtRoot.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", gr.Name, gr.fmObjects.Count);
                    gtRoot.Tag = gr;
                    gtRoot.ImageIndex = -1;
                    // добавляем объекты в группу объектов
                    foreach (fmObject ob in gr.fmObjects)
                    {
                        // Null entries in a group get no node.
                        if (ob == null)
                            continue;

                        TreeNode gtChildren = new TreeNode(ob.Name);
                        gtChildren.ToolTipText = "Объект " + ob.Name +
                            "\nId: " + ob.Uid +
                            "\nТелефон: " + ob.Phone +
                            "\nIMEI: " + ob.IMEI +
                            "\nОписание: " + ob.Description +
                            "\nЧисло датчиков: " + ob.Sensors.Count;
                        // CreateButton_Click casts this Tag back to fmObject to build the vehicle
                        // list.
                        gtChildren.Tag = ob;
                        // The vehicle selected on the main form starts out checked.
                        if (temp_obj != null && ob.Uid == temp_obj.Uid)
                            gtChildren.Checked = true;
                        gtRoot.Nodes.Add(gtChildren);
                    }
                    // The group is added even when every entry was null, leaving a node without
                    // children.
                    ObjectsTreeView.Nodes.Add(gtRoot);
                    // раскрываем группу, в которой находится выбранный объект
                    if (temp_obj != null && gr.Uid == temp_obj.GroupId)
                        gtRoot.Expand();
                    gc++;
                }
            }
            catch (Exception ex) { MainForm.OnError(ex, false); }

            // Sorting runs after filling, even if filling failed partway.
            ObjectsTreeView.Sort();
        }
        /// <summary>
        /// Compares the two lists by Uid regardless of order. Lists of different length are never
        /// equal, and a repeated Uid counts as often as it occurs.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            List<long> uids1 = new List<long>();
            List<long> uids2 = new List<long>();
            // Different lengths end the comparison before any Uid is read.
            if (objects.Count != otherObjects.Count)
                return false;
            for (int j = 0; j < objects.Count; j++)
            {
                uids1.Add(objects[j].Uid);
                uids2.Add(otherObjects[j].Uid);
            }
            // Sorting makes the comparison ignore order. For example, Uids [7, 3] and [3, 7] both
            // become [3, 7] and compare equal.
            uids1.Sort();
            uids2.Sort();
            bool ret = true;
            for (int j = 0; j < uids1.Count; j++)
            {
                if (uids1[j] != uids2[j])
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }
        private void CreateButton_Click(object sender, EventArgs e)
        {
            // Checked vehicles in tree order. This list becomes prev_obj after the run.
            List<fmObject> obj = new List<fmObject>();
            // Only second-level nodes (vehicles) are collected; a checked group node adds nothing
            // by itself.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        // The Tag was set to an fmObject by FillObjectsTree.
                        obj.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            }

            // With nothing checked the click does nothing and shows no message.
            if (obj.Count == 0)
                return;

            // The period is taken from the main form's controls at the moment of the click.
            DateTime sinceDate = mainForm.getSinceTime();
            DateTime toDate = mainForm.getToTime();

            // A period ending in the future is cut to the current time. The cache check below
            // therefore compares against the clamped value.
            if (toDate > DateTime.Now)
                toDate = DateTime.Now;
            // Fetch from the server only when the period or the set of vehicles differs from the
            // last run. Otherwise data1 from the previous call is reused, so changing only the
            // minimum stop length regenerates the report without a new request.
            if (PrevSinceDate != sinceDate || PrevToDate != toDate || !equalsObjectsList(prev_obj, obj))
            {
                // Local offset from UTC at the start of the period, passed to the server in hours.
                // For example, on a machine at UTC+3 this is 3.0, and the dates themselves are
                // sent in UTC.
                TimeSpan offset_ts = sinceDate - sinceDate.ToUniversalTime();
                // The wait window is shown without blocking, and the finally block closes it even
                // if the request throws.
                WaitForm wait = new WaitForm();
                wait.Show(this);
                // A null result from getParkingReport means success; any other value is the error
                // text shown to the user.
                string err = null;
                try
                {
                    if (mainForm.IsConnected)
                    {
                        // While connected, the ping and refresh timers and the refresh thread are
                        // halted for the duration of the request. The finally block restarts ping
                        // and a new refresh thread, but not RefreshInfoTimer or r_Timer.
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null)
                                mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                // Abort is followed by a bounded wait of up to 3 seconds. Any
                                // failure here is swallowed so that the report request still runs.
                                mainForm.r_thread.Abort();
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch { }
                    }
                    // On success this replaces data1 for this and later cache-hit runs. An
                    // exception here is not caught in this method, but the finally block still
                    // runs.
                    err = Client.getParkingReport(MainForm.Login, obj, sinceDate.ToUniversalTime(),
                        toDate.ToUniversalTime(), out data1, offset_ts.TotalHours);
                }
                finally
                {
                    // Connection state is checked again, so the timers and thread are restored
                    // only if the main form is still connected.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        // A fresh thread is created because the aborted one cannot be started
                        // again.
                        mainForm.r_thread = new Thread(new ThreadStart(mainForm.StartRefreshInfo));
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    wait.Close();
                }
                // Returning here skips the update of PrevSinceDate, PrevToDate and prev_obj, so
                // the next click requests the data again.
                if (err != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + err);
                    return;
                }
            }
            // Reached after a successful fetch or a cache hit, and records what data1 now
            // corresponds to.
            PrevSinceDate = sinceDate;
            PrevToDate = toDate;
            prev_obj = obj;
            // The selection panel is hidden once a report is shown, giving the viewer the full
            // width.
            tableLayoutPanel1.Visible = false;
            // Renders from data1, either fetched just above or kept from the previous run.
            generateReport(data1, obj);
        }
        /// <summary>
        /// For each vehicle present in data, adds one Objects row and its stop rows, computes the
        /// totals, and then refreshes the viewer. Errors are reported through OnError with the flag
        /// set to true.
        /// </summary>
        public void generateReport(Hashtable data, List<fmObject> obj)
        {
            try
            {
                for (int i = 0; i < obj.Count; i++)// заполняем основную таблицу - таблицу объектов
                {
                    // data is keyed by vehicle Uid. A vehicle with no entry gets no row at all,
                    // not even an empty one.
                    List<fmParkingDayReportClass> parksList = (List<fmParkingDayReportClass>)data[obj[i].Uid];
                    // A missing key yields null from the Hashtable cast, and that vehicle is
                    // skipped.
                    if (parksList == null)
                        continue;
                    // в каждую строку бедем класть данные по машине.
                    DataRow objRow = objTable.NewRow();
                    objRow[nObjUidColumn] = obj[i].Uid;
                    objRow[nObjectNameColumn] = obj[i].Name;
                    // The period text comes from PrevSinceDate and PrevToDate. These must be set
                    // before this call, which CreateButton_Click does.
                    objRow[nPeriodColumn] = string.Format("{0} - {1}", this.PrevSinceDate.ToString("dd.MM.yy HH:mm"),
                        this.PrevToDate.ToString("dd.MM.yy HH:mm"));

                    // Both paths come from MainForm statics, so every vehicle row gets the same
                    // company name and logo.
                    string logoPath = MainForm.logoPath;
                    string compPath = MainForm.companyPath;
                    // The company name is the first line of the company file; if the file is
                    // empty, the fixed default stays. The file and logo are read again for every
                    // vehicle.
                    string[] lines = File.ReadAllLines(compPath, Encoding.Default);
                    string comp = "ООО \"Пример-Сервис\"";
                    if (lines.Length > 0)
                        comp = lines[0];

                    // The logo is loaded as an Image into the object-typed column that the report
                    // template reads.
                    objRow[nCompanyLogoColumn] = Image.FromFile(logoPath);
                    objRow[nCompanyNameColumn] = comp;

                    // The parent row is added before its stop rows, so the foreign key on
                    // ObRelUidColumn finds the Uid when they are added.
                    objTable.Rows.Add(objRow);
                    // расчитываем полные данные в подтаблице(считаем общее время стоянки и кмлометраж за весь день)
                    TimeSpan totalParksTime = new TimeSpan();
                    // Sum of ignition-on time over the kept stops.
                    TimeSpan totalParksTimeWithMoto = new TimeSpan();
                    // Distance reading of the last kept stop. It stays at 0 until the first stop
                    // passes the filter.
                    double temp_dist = 0;
                    // кол-во стоянок, которые фильтровались по времени
                    int cnt = 0;

                    for (int j = 0; j < parksList.Count; j++)
                    {
                        // A day without a stop list contributes nothing.
                        if (parksList[j].Parkings.Parking == null)
                            continue;
                        for (int p = 0; p < parksList[j].Parkings.Parking.Count; p++)
                        {
                            // Stop length from start to stop time, used only for the
                            // minimum-length filter.
                            TimeSpan _time = parksList[j].Parkings.Parking[p].StopTime - parksList[j].Parkings.Parking[p].StartTime;
                            // Stops shorter than the chosen minimum are dropped from rows and
                            // totals alike. The control limits the minimum to 1..10000 minutes.
                            if (_time.TotalMinutes < 
                                (double) MinParkingUpDown.Value)
                                continue;
                            // каждый ряд будет соответствовать стоянке
                            DataRow dataRow = dataTable.NewRow();
                            dataRow[ObRelUidColumn] = obj[i].Uid;  // ссылка на основную таблицу
                            dataRow[StartColumn] = parksList[j].Parkings.Parking[p].StartTime.ToString("dd.MM.yy HH:mm");
                            dataRow[EndColumn] = parksList[j].Parkings.Parking[p].StopTime.ToString("dd.MM.yy HH:mm");
                            // Full stop length, formatted by timeSpanToStr.
                            dataRow[ParkColumn] = timeSpanToStr(parksList[j].Parkings.Parking[p].StopTime - parksList[j].Parkings.Parking[p].StartTime);
                            // No-ignition time is the stop length minus parkWithMoto. For example,
                            // a 40-minute stop with 15 minutes of ignition gives 25 minutes.
                            TimeSpan pk = (parksList[j].Parkings.Parking[p].StopTime -
                                parksList[j].Parkings.Parking[p].StartTime) - parksList[j].Parkings.Parking[p].parkWithMoto;
                            // Ignition-on time can exceed the stop length. The no-ignition part is
                            // then shown as zero instead of a negative span.
                            if (pk.TotalHours < 0)
                                pk = new TimeSpan(0, 0, 0);
                            dataRow[NoIgnColumn] = timeSpanToStr(pk);
                            dataRow[IgnColumn] = timeSpanToStr(parksList[j].Parkings.Parking[p].parkWithMoto);
                            // The stop's own distance value; lineDistColumn below holds the
                            // difference between consecutive values.
                            dataRow[DistColumn] = parksList[j].Parkings.Parking[p].Distance;
                            // Distance covered since the previous kept stop of this vehicle,
                            // carried across all days in parksList. The first stop is measured
                            // from 0. For example, readings of 120.5 then 131.0 give 120.5 and
                            // 10.5.
                            dataRow[lineDistColumn] = parksList[j].Parkings.Parking[p].Distance - temp_dist;

                            string addr = parksList[j].Parkings.Parking[p].Address;

                            // An address carrying the "%ingit" marker gets that marker replaced by
                            // an address resolved locally from the stop's coordinates.
                            if (!string.IsNullOrEmpty(addr) && addr.Contains("%ingit"))
                            {
                                string ingit_add = mainForm.GetCurrentAddress(parksList[j].Parkings.Parking[p].lat,
                                    parksList[j].Parkings.Parking[p].lon, false);
                                addr = addr.Replace("%ingit", ingit_add);
                            }
                            dataRow[AddressColumn] = addr;
                            dataRow[LatColumn] = parksList[j].Parkings.Parking[p].lat;
                            dataRow[LonColumn] = parksList[j].Parkings.Parking[p].lon;

                            // Each stop row follows its vehicle's Objects row and carries its Uid.
                            dataTable.Rows.Add(dataRow);
                            // готовим данные для заполнения таблицы объекта
                            totalParksTime += parksList[j].Parkings.Parking[p].StopTime - parksList[j].Parkings.Parking[p].StartTime;
                            // Added only for stops that passed the filter, like the other totals.
                            totalParksTimeWithMoto += parksList[j].Parkings.Parking[p].parkWithMoto;
                            // Updated only for kept stops, so a stop dropped by the filter does
                            // not move the baseline for the next difference.
                            temp_dist = parksList[j].Parkings.Parking[p].Distance;
                            // Counts kept stops. Zero triggers the placeholder row below.
                            cnt++;
                        }
                    }
                    // время стоянки за период 
                    if (objTable.Rows.Count > 0)
                    {
                        // The last Objects row is this vehicle's, because it was added just above
                        // in this iteration.
                        objTable.Rows[objTable.Rows.Count - 1][nTotalStopColumn] = timeSpanToStr(totalParksTime);
                        objTable.Rows[objTable.Rows.Count - 1][nTotalIgnColumn] = timeSpanToStr(totalParksTimeWithMoto);
                        // Total no-ignition time. For example, 3 hours of stops with 1 hour of
                        // ignition gives 2 hours.
                        TimeSpan tp = (totalParksTime - totalParksTimeWithMoto);
                        // Clamped like the per-stop value: a non-positive difference is shown as
                        // zero.
                        if (tp.TotalHours > 0)
                            objTable.Rows[objTable.Rows.Count - 1][nTotalNoIgnColumn] = timeSpanToStr(totalParksTime - totalParksTimeWithMoto);
                        else objTable.Rows[objTable.Rows.Count - 1][nTotalNoIgnColumn] = timeSpanToStr(new TimeSpan(0));
                    }

                    // A vehicle with no qualifying stops still gets one empty child row, so it
                    // appears in the report under the relation. Its total stop time is then
                    // blanked.
                    if (cnt == 0)
                    {
                        // The placeholder row carries only the Uid; every other column stays
                        // empty.
                        DataRow dataRow = dataTable.NewRow();
                        dataRow[ObRelUidColumn] = obj[i].Uid;  // ссылка на основную таблицу
                        dataTable.Rows.Add(dataRow);
                        // The blank replaces the zero total written just above.
                        objTable.Rows[objTable.Rows.Count - 1][nTotalStopColumn] = "";
                    }
                }
                // Rows are only ever added here and never cleared, so each run appends to what the
                // tables already hold.
                reportViewer1.RefreshReport();
            }
            catch (Exception ex) { MainForm.OnError(ex, true); }
        }
        /// <summary>
        /// Checking or unchecking a group applies the same state to all its vehicles. The
        /// AfterCheck raised for each child is at level 1 and does nothing further.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only group nodes (level 0) propagate their state; a vehicle's own check does not
            // change its group.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node1 in e.Node.Nodes)
                {
                    node1.Checked = e.Node.Checked;
                }
            }
        }
        /// <summary>
        /// Formats a span as days and hours:minutes, with seconds truncated. For example, 1 day
        /// 02:03:04.7 becomes "1.02:03:04", then "1д 02:03:04", then "1д 02:03". On failure the
        /// plain TimeSpan text is returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            // Holds the plain TimeSpan text as the fallback if the formatting below throws.
            string result = ts.ToString();
            try
            {
                // The cast to int truncates the fraction, so 02:03:04.7 becomes 02:03:04.
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                // With the fraction gone, the only '.' left is the day separator. A span under one
                // day has none, so 00:45:30 becomes "00:45" after the next step.
                string str = ts.ToString().Replace(".", "д ");
                // Drops the trailing ":ss".
                str = str.Remove(str.Length - 3);
                result = str;
            }
            catch (Exception ex) { MainForm.OnError(ex, false); }
            return result;
        }
        private void reportManager_HyperlinkClick(object sender, HyperlinkEventArgs e)
        {
            // Marked handled before parsing, so the report library's own hyperlink handling does
            // not run even when parsing fails.
            e.Handled = true;
            try
            {
                string s = e.Hyperlink;
                // The hyperlink is expected as "uid|lat|lon|text". The coordinates are parsed with
                // the current culture, and any parse or index failure is reported through OnError.
                string[] a = s.Split('|');
                long objUid = Convert.ToInt64(a[0]);
                double lat = Convert.ToDouble(a[1]);
                double lon = Convert.ToDouble(a[2]);
                string text = a[3];
                // An unknown Uid ends the click silently.
                fmObject obj = Groups.getObject(objUid);
                if (obj == null)
                    return;
                // Lists the map windows open under the main form so the user can choose one.
                OpenedMapsForm omf = new OpenedMapsForm(mainForm);
                // The user picks which open map shows the point; cancelling or choosing nothing
                // leaves everything unchanged.
                if (omf.ShowDialog(this) != DialogResult.OK)
                    return;
                Form f = omf.getSelectedForm();
                if (f == null)
                    return;
                f.Activate();
                // Lets the activated map process pending messages before the point is placed and
                // centred.
                System.Windows.Forms.Application.DoEvents();

                // The point's label is the vehicle name followed by the hyperlink's text part.
                string userMessage = obj.Name + "\n" + text;

                // Places a stop marker at the parsed coordinates. The next call then centres the
                // chosen map on the same point.
                MapsPattern.ShowUserPoint(f, userMessage, ovUserPointType.UP_AutoPark, false, lat, lon);
                MapsPattern.SetMapCenter(f, lat, lon);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }
        /// <summary>
        /// Метод для экспорта отчета согласно типа экспорта
        /// </summary>
        /// <param name="filename">Полное имя файла для сохранения отчета</param>
        /// <param name="repType">Тип экспорта отчета</param>
        public void exportReport(string filename, string repType)
        {
            // Matching is case-insensitive, and an unknown type writes nothing.
            switch (repType.ToLower())
            {
                case "pdf":
                    // Writes the document the viewer currently holds, that is, the last rendered
                    // report, using the filter settings set in InitializeComponent.
                    this.pdfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "excel":
                    this.excelExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "rtf":
                    this.rtfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "html":
                    this.htmlExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "csv":
                    this.csvExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "emf":
                    this.emfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                default:
                    break;
            }
        }
    }
}
