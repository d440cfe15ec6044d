/*
 * A Windows Forms window lets the user tick vehicles, fetches an RFID fuel-dispensing report from
 * the server for the period set in the main window, and shows it in a PerpetuumSoft report viewer.
 * On load, FillObjectsTree builds a checkable tree of groups and vehicles. CreateButton_Click
 * collects the checked vehicles and calls Client.getRFIDReport, unless the period and selection
 * match the last successful run. It then hands the resulting hashtable to generateReport, which
 * fills two linked tables that the report template reads as "Base". During the query the main
 * form's ping timer and refresh thread are paused and then started again. Report hyperlinks open a
 * point on a chosen map, and exportReport writes the shown document to a file.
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
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Rtf;

namespace ZenlaTor
{
    public class fmNewRFIDReportForm : Form
    {
        /// <summary>
        /// Shows the document produced from inlineReportSlot1; exportReport writes this viewer's
        /// current Document, so it is empty until a report has been generated.
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        /// <summary>
        /// Gives the report template access to dataSet1 under the name "Base" and raises
        /// HyperlinkClick when a link in the report is clicked.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Holds the "Objects" header table and the "Data" detail table, joined by Relation1 from
        /// nObjUidColumn to ObRelUidColumn with a matching foreign key constraint.
        /// </summary>
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// One header row per vehicle in a generated report, carrying its name, period, company
        /// name, logo and totals.
        /// </summary>
        private System.Data.DataTable objTable;
        /// <summary>
        /// Long vehicle Uid; a unique constraint applies to it, and detail rows point to it through
        /// ObRelUidColumn.
        /// </summary>
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        /// <summary>
        /// Text of the form "dd.MM.yy HH:mm - dd.MM.yy HH:mm", built from PrevSinceDate and
        /// PrevToDate.
        /// </summary>
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        /// <summary>
        /// Sum of all positive entry values for the vehicle, written after its detail rows are
        /// added.
        /// </summary>
        private System.Data.DataColumn nTotalZaprColumn;
        /// <summary>
        /// Sum of the absolute values of all non-positive entries, written together with the refuel
        /// total.
        /// </summary>
        private System.Data.DataColumn nTotalSlivColumn;
        /// <summary>
        /// Typed as object so it can hold the Image loaded from MainForm.logoPath.
        /// </summary>
        private System.Data.DataColumn nCompanyLogoColumn;
        /// <summary>
        /// Detail rows: one per report entry, plus daily subtotal rows when splitting by day, plus
        /// one blank row for a vehicle with no entries.
        /// </summary>
        private System.Data.DataTable dataTable;
        /// <summary>
        /// Text column: full date and time for an entry row, date only for a daily subtotal row.
        /// </summary>
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn ZaprColumn;
        private System.Data.DataColumn ObRelUidColumn;
        /// <summary>
        /// Drained amount, always stored as a non-negative number.
        /// </summary>
        private System.Data.DataColumn SlivColumn;
        private System.Data.DataColumn AddressColumn;
        private System.Data.DataColumn LatColumn;
        private System.Data.DataColumn LonColumn;
        /// <summary>
        /// Sensor reading before the entry; left empty for sensors outside the allowed id ranges.
        /// </summary>
        private System.Data.DataColumn BeforeColumn;
        private System.Data.DataColumn AfterColumn;
        private System.Data.DataColumn SensorColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        /// <summary>
        /// Its column name in the table is "DriverColumn", which is the name the report template
        /// sees.
        /// </summary>
        private System.Data.DataColumn driverdataColumn;
        /// <summary>
        /// Public; when checked, generateReport inserts a subtotal row after the last entry of each
        /// day.
        /// </summary>
        public System.Windows.Forms.CheckBox splitCheckBox;
        /// <summary>
        /// String flag: "1" marks a daily subtotal row, "0" an entry row or a blank row.
        /// </summary>
        private System.Data.DataColumn isTotalDayColumn;

        /// <summary>
        /// Source of the tree's groups and vehicles, and of the vehicle lookup when a hyperlink is
        /// clicked.
        /// </summary>
        private fmObjectGroupsGroup Groups;
        /// <summary>
        /// Keeps the server reference passed at construction and issues the report query.
        /// </summary>
        private fmServer Client;
        /// <summary>
        /// Supplies the report period, the preselected vehicle, connection state, timers, the
        /// refresh thread and address lookup.
        /// </summary>
        private MainForm mainForm;

        private IContainer components = null;

        /// <summary>
        /// Together with PrevToDate and prev_obj this forms the cache key for the last successful
        /// query; both dates start at DateTime.MinValue.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();  //предыдущее вермя начала отч периода.
        public DateTime PrevToDate = new DateTime();
        /// <summary>
        /// Filled through the out parameter of getRFIDReport; generateReport looks entries up in it
        /// by vehicle Uid and expects a List&lt;fmRFIDReportInfo&gt; per key. On a cache hit the
        /// table from the previous query is reused.
        /// </summary>
        Hashtable data1 = new Hashtable();                   //данные для Хеш-таблицы, которые отображаются в отчете
        /// <summary>
        /// Starts empty, so the first click always queries: the selection has at least one vehicle
        /// and the counts differ.
        /// </summary>
        List<fmObject> prev_obj = new List<fmObject>(); 

        /// <summary>
        /// The client is taken by ref, but only its current value is copied into the field, so
        /// reassigning the caller's variable later is not seen here.
        /// </summary>
        public fmNewRFIDReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            // Builds the controls, dataset and export filters first; the tree is filled later in
            // OnLoad, after the fields below are set.
            InitializeComponent();

            Groups = groups;
            Client = client;
            mainForm = main;
        }

        /// <summary>
        /// The container disposes the report manager, the report slot and the export filters that
        /// were created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //Инициализация компонентов
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewRFIDReportForm));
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
            this.splitCheckBox = new System.Windows.Forms.CheckBox();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.objTable = new System.Data.DataTable();
            this.nObjUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.nTotalZaprColumn = new System.Data.DataColumn();
            this.nTotalSlivColumn = new System.Data.DataColumn();
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.TimeColumn = new System.Data.DataColumn();
            this.ZaprColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.SlivColumn = new System.Data.DataColumn();
            this.AddressColumn = new System.Data.DataColumn();
            this.LatColumn = new System.Data.DataColumn();
            this.LonColumn = new System.Data.DataColumn();
            this.BeforeColumn = new System.Data.DataColumn();
            this.AfterColumn = new System.Data.DataColumn();
            this.SensorColumn = new System.Data.DataColumn();
            this.driverdataColumn = new System.Data.DataColumn();
            this.isTotalDayColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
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
            this.reportViewer1.Location = new System.Drawing.Point(231, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(547, 530);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
            this.reportViewer1.TabIndex = 12;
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
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 231F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(231, 530);
            this.tableLayoutPanel1.TabIndex = 11;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 79F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 146F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.splitCheckBox, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(225, 28);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 3);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(70, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // splitCheckBox
            // 
            this.splitCheckBox.AutoSize = true;
            this.splitCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitCheckBox.Location = new System.Drawing.Point(82, 3);
            this.splitCheckBox.Name = "splitCheckBox";
            this.splitCheckBox.Size = new System.Drawing.Size(140, 23);
            this.splitCheckBox.TabIndex = 7;
            this.splitCheckBox.Text = "Разбить по дням";
            this.splitCheckBox.UseVisualStyleBackColor = true;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 37);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(225, 490);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
                "Base"}, new object[] {
                this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
                this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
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
                this.nTotalZaprColumn,
                this.nTotalSlivColumn,
                this.nCompanyLogoColumn});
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
            // nTotalZaprColumn
            // 
            this.nTotalZaprColumn.Caption = "nTotalZaprColumn";
            this.nTotalZaprColumn.ColumnName = "nTotalZaprColumn";
            this.nTotalZaprColumn.DataType = typeof(double);
            // 
            // nTotalSlivColumn
            // 
            this.nTotalSlivColumn.ColumnName = "nTotalSlivColumn";
            this.nTotalSlivColumn.DataType = typeof(double);
            // 
            // nCompanyLogoColumn
            // 
            this.nCompanyLogoColumn.ColumnName = "nCompanyLogoColumn";
            this.nCompanyLogoColumn.DataType = typeof(object);
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
                this.TimeColumn,
                this.ZaprColumn,
                this.ObRelUidColumn,
                this.SlivColumn,
                this.AddressColumn,
                this.LatColumn,
                this.LonColumn,
                this.BeforeColumn,
                this.AfterColumn,
                this.SensorColumn,
                this.driverdataColumn,
                this.isTotalDayColumn});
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
            // ZaprColumn
            // 
            this.ZaprColumn.ColumnName = "ZaprColumn";
            this.ZaprColumn.DataType = typeof(double);
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // SlivColumn
            // 
            this.SlivColumn.ColumnName = "SlivColumn";
            this.SlivColumn.DataType = typeof(double);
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
            // BeforeColumn
            // 
            this.BeforeColumn.ColumnName = "BeforeColumn";
            this.BeforeColumn.DataType = typeof(double);
            // 
            // AfterColumn
            // 
            this.AfterColumn.ColumnName = "AfterColumn";
            this.AfterColumn.DataType = typeof(double);
            // 
            // SensorColumn
            // 
            this.SensorColumn.ColumnName = "SensorColumn";
            // 
            // driverdataColumn
            // 
            this.driverdataColumn.ColumnName = "DriverColumn";
            // 
            // isTotalDayColumn
            // 
            this.isTotalDayColumn.ColumnName = "isTotalDayColumn";
            // 
            // pdfExportFilter1
            // 
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extraParameters1;
            this.pdfExportFilter1.ImageQuality = 100;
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
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters5;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = extraParameters6;
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.None;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Png;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // excelXmlExportFilter1
            // 
            this.excelXmlExportFilter1.ExtraParameters = extraParameters7;
            // 
            // fmNewRFIDReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(778, 530);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmNewRFIDReportForm";
            this.Text = "Отчет по топливораздаче";
            this.Load += new System.EventHandler(this.fmNewRFIDReportForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            this.ResumeLayout(false);
        }

        //Обработка загрузки формы.
        private void fmNewRFIDReportForm_Load(object sender, EventArgs e)
        {

        }

        //Загрузка параметров формы
        protected override void OnLoad(EventArgs e)
        {
            // Raises the Load event, whose handler here does nothing.
            base.OnLoad(e);
            // Replaces the icon loaded from resources in InitializeComponent with the icon shared
            // by the main form.
            this.Icon = MainForm.formIcon;


            //Установка кастомных параметров для ячеек в отчете.
            PdfExportFilter.RegisterAdapter(typeof (PerpetuumSoft.Reporting.DOM.TextBox), typeof (fmCustomTextBoxPdfAdapter));
            // Custom text box adapters are registered on the export filter types, not on this
            // form's instances, so each load of the form registers them again.
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof (PerpetuumSoft.Reporting.DOM.TextBox),typeof (fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof (PerpetuumSoft.Reporting.DOM.TextBox), typeof (fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof (PerpetuumSoft.Reporting.DOM.TextBox), typeof (fmCustomTextBoxWordAdapter));

            // The sorter must be set before FillObjectsTree, whose final Sort call uses it.
            ObjectsTreeView.TreeViewNodeSorter = new MainForm.MyNodeSorter();

            FillObjectsTree();
        }

        //Заполнение дерева объектов
        private void FillObjectsTree()
        {
            // Builds a two-level tree: group nodes at level 0 tagged with fmObjectGroup, and
            // vehicle nodes at level 1 tagged with fmObject. CreateButton_Click and the AfterCheck
            // handler rely on these levels and tags.
            try
            {
                ObjectsTreeView.Nodes.Clear();
                TreeNode node;
                fmObject curObj = null;
                try
                {
                    // The vehicle selected in the main window starts out checked and its group
                    // expanded; a failed cast here just leaves nothing preselected.
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        curObj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { }

                // Groups without vehicles are skipped before any node is created.
                foreach (fmObjectGroup group in Groups.Groups)
                {
                    if (group.fmObjects.Count == 0)
                        continue;

                    node = new TreeNode(group.Name);
                    node.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}",group.Name,group.fmObjects.Count);
                    node.Tag = group;

                    node.ImageIndex = -1;

                    foreach (fmObject obj in group.fmObjects)
                    {
                        if (obj == null)
                            continue;

                        TreeNode objnode = new TreeNode(obj.Name);
                        objnode.ToolTipText = "Объект " + obj.Name +
                                              "\nId: " + obj.Uid.ToString() +
                                              "\nТелефон: " + obj.Phone + 
                                              "\nIMEI: " + obj.IMEI +
                                              "\nОписание: " + obj.Description +
                                              "\nЧисло датчиков: " + obj.Sensors.Count.ToString();

                        objnode.Tag = obj;

                        // Preselection compares Uids, not references, so a different instance of
                        // the same vehicle still matches.
                        if (curObj != null)
                            if (obj.Uid == curObj.Uid)
                                objnode.Checked = true;

                        // Only vehicles with an RFID fuel tank are listed, and a group with none
                        // of them is left out of the tree.
                        if (obj.hasFuelTankRFID() > 0)
                            node.Nodes.Add(objnode);
                    }

                    if (node.Nodes.Count > 0)
                        ObjectsTreeView.Nodes.Add(node);

                    // The group holding the preselected vehicle is found by comparing its Uid with
                    // the vehicle's GroupId.
                    if (curObj != null)
                        if (group.Uid == curObj.GroupId)
                            node.Expand();
                }
            }
            catch (Exception catcherr)
            {
                MainForm.OnError(catcherr, false);
            }
            // Sorting runs even after an error, so whatever nodes were added still come out
            // ordered.
            ObjectsTreeView.Sort();
        }

        //Проверка равенства двух списков объектов по их id.
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            // Example: Uids [5, 3] and [3, 5] both sort to [3, 5] and count as equal, while [3, 3]
            // and [3, 5] differ at the second position.
            List<long> l1 = new List<long>();
            List<long> l2 = new List<long>();

            // Only the count and the sorted Uids are compared, so the order in which vehicles were
            // checked does not matter.
            if (objects.Count != otherObjects.Count)
                return false;

            for (int i = 0; i < objects.Count; i++)
            {
                l1.Add(objects[i].Uid);
                l2.Add(otherObjects[i].Uid);
            }

            l1.Sort();
            l2.Sort();

            bool res = true;

            for (int i = 0; i < l1.Count; i++)
            {
                if (l1[i] != l2[i])
                {
                    res = false;
                    break;
                }
            }
            return res;
        }

        //Обработка нажатия на кнопку создать.
        private void CreateButton_Click(object sender, EventArgs e)
        {
            //Фильтр объектов
            List<fmObject> sel_objs = new List<fmObject>();
            // Only level-1 nodes are read, so a checked group adds nothing by itself; vehicles are
            // taken in the sorted tree order.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                        sel_objs.Add(((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag));

            //Если не выбран ни один объет, то ничего не строим.
            if (sel_objs.Count == 0)
                return;

            //Временные границы
            DateTime sinceDate = mainForm.getSinceTime();
            DateTime toDate = mainForm.getToTime();
            //Если границы изменились, или изменился список объетов выбранных в отчет(Кэширование запроса)
            if (PrevSinceDate != sinceDate || PrevToDate != toDate || !equalsObjectsList(prev_obj, sel_objs))
            {
                //Разница часовых поясов, для перевода времени в локальное.
                TimeSpan tz = sinceDate - sinceDate.ToUniversalTime();

                // Shown without blocking over this form and closed in the finally block, whether
                // the query succeeds or fails.
                WaitForm pb = new WaitForm();
                pb.Show(this);

                // A null value after the query means success.
                string data_new = null;
                try
                {
                    // While connected, the ping and refresh timers and the refresh thread are
                    // halted for the duration of the report request, and the finally block below
                    // starts them again.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null)
                                mainForm.r_Timer.Stop();

                            if (mainForm.r_thread != null)
                            {
                                mainForm.r_thread.Abort();
                                // Waits at most 3 seconds after the abort, then drops the
                                // reference whether or not the thread has ended.
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch { }
                    }

                    // Both bounds are sent in UTC together with the local offset in hours. For
                    // example, on a machine at UTC+3 the offset tz is 3 hours, so 3.0 is passed.
                    // The out argument replaces data1 with the server's result.
                    data_new = Client.getRFIDReport(MainForm.Login, sel_objs, sinceDate.ToUniversalTime(), 
                        toDate.ToUniversalTime(),out data1, tz.TotalHours);
                }
                catch (Exception err)
                {
                    // On an exception the finally block still runs before this return, and the
                    // cache fields and the visible selection panel stay as they were.
                    MainForm.OnError(err, true);
                    return;
                }
                finally
                {
                    if (mainForm.IsConnected)
                    {
                        // Only the ping timer is enabled here; refresh work resumes through a new
                        // background thread that runs StartRefreshInfo.
                        mainForm.PingTimer.Enabled = true;

                        ThreadStart ts = mainForm.StartRefreshInfo;
                        mainForm.r_thread = new Thread(ts);
                        // As a background thread it does not keep the process alive when the
                        // application exits.
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }

                    pb.Close();
                }

                // A non-null string from the query is an error text; in that case the previous
                // period and vehicle list are kept, so the next click queries again.
                if (data_new != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + data_new);
                    return;
                }
            }
            // These are saved only after a successful query or a cache hit; the period in the
            // report header is taken from them.
            PrevSinceDate = sinceDate;
            PrevToDate = toDate;
            // The list object itself is stored; each click builds a new list, so later clicks do
            // not alter it.
            prev_obj = sel_objs;

            // Hides the selection panel so the report viewer fills the whole window.
            tableLayoutPanel1.Visible = false;
            // Runs on a cache hit as well, using the data1 table kept from the last query.
            generateReport(data1,sel_objs);
        }

        //Заполнение набора данных для вывода в отчетную форму.
        public void generateReport(Hashtable data, List<fmObject> obj)
        {
            // For each vehicle, one header row is added, then its detail rows, and then the totals
            // are written back into that header row; any exception is reported and stops the whole
            // fill.
            try
            {                
                for(int i = 0; i < obj.Count; i++)
                {
                    // Looks up this vehicle's entries by Uid in the table filled by the last
                    // query; a null result still gets a header row below, but no data rows and no
                    // totals.
                    List<fmRFIDReportInfo> info = (List<fmRFIDReportInfo>)data[obj[i].Uid];

                    DataRow r = objTable.NewRow();
                    r[nObjUidColumn] = obj[i].Uid;
                    r[nObjectNameColumn] = obj[i].Name;
                    // Uses the cached period, which CreateButton_Click sets just before calling
                    // this method.
                    r[nPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"),
                                                            PrevToDate.ToString("dd.MM.yy HH:mm"));
                    //Логотип компании
                    string logopath = MainForm.logoPath;
                    string companypath = MainForm.companyPath;
                    // The company name is the first line of this file; an empty file keeps the
                    // built-in name. The file and the logo are read once for every vehicle.
                    string[] lines = File.ReadAllLines(companypath, Encoding.Default);
                    string cname = "ООО \"Северный Ветер\"";
                    if (lines.Length > 0)
                        cname = lines[0];
                    r[nCompanyLogoColumn] = Image.FromFile(logopath);
                    r[nCompanyNameColumn] = cname;

                    objTable.Rows.Add(r);
                    // The header row stays, but its total columns are left unset.
                    if (info == null)
                        continue;

                    double totaldel = 0;
                    double totalzapr = 0;
                    double totalzapr_day = 0;
                    double totaldel_day = 0;
                    // Marker for the current day; it starts at the first entry's date and moves
                    // forward only when a daily subtotal row is written.
                    DateTime prev_date = DateTime.MinValue;
                    if (info.Count > 0)
                        prev_date = info[0].start_time.Date;
                    
                    //Заполнение строки значений со значениями.
                    for (int j = 0; j < info.Count; j++)
                    {
                        DataRow r2 = dataTable.NewRow();
                        r2[TimeColumn] = info[j].start_time.ToString("dd.MM.yy HH:mm");
                        // Before/after readings are shown only for sensor ids up to the vehicle's
                        // analog count or in 49..56; for other sensors both cells stay empty.
                        if ((info[j].sensorId <= obj[i].getAnalogCount) || (info[j].sensorId >= 49 && info[j].sensorId <= 56))
                        {
                            r2[BeforeColumn] = info[j].start_val;
                            r2[AfterColumn] = info[j].stop_val;
                        }
                        r2[SensorColumn] = info[j].sensorName;
                        r2[driverdataColumn] = info[j].rfid_name;
                        // With no card name, the raw tag number is shown instead, and tag 0 shows
                        // as "Не определен".
                        if (String.IsNullOrEmpty(info[j].rfid_name))
                        {
                            r2[driverdataColumn] = info[j].rfid;
                            if (info[j].rfid == 0)
                                r2[driverdataColumn] = "Не определен";
                        }

                        string addr = info[j].address;
                        // "%ingit" in an address is a placeholder; it is replaced by an address
                        // resolved from the entry's coordinates.
                        if (addr.Contains("%ingit"))
                        {
                            string newaddr = mainForm.GetCurrentAddress(info[j].lat, info[j].lon, false);
                            addr = addr.Replace("%ingit", newaddr);
                        }                        

                        r2[AddressColumn] = addr;
                        // The header row with this Uid was added before any detail row, which the
                        // foreign key on Relation1 requires.
                        r2[ObRelUidColumn] = obj[i].Uid;
                        r2[LatColumn] = info[j].lat;
                        r2[LonColumn] = info[j].lon;

                        // A positive value is a refuelling; zero or negative is treated as a drain
                        // and stored as its absolute value, so a zero entry shows as a 0 drain.
                        if (info[j].value > 0)
                        {
                            r2[ZaprColumn] = info[j].value;
                            totalzapr += info[j].value;
                            // Day sums count only entries whose date equals the current day
                            // marker, so an entry dated differently from the marker is kept in the
                            // overall total but left out of every daily subtotal.
                            if (info[j].start_time.Date == prev_date)
                                totalzapr_day += info[j].value;
                        }
                        else
                        {
                            double d = Math.Abs(info[j].value);
                            r2[SlivColumn] = d;
                            totaldel += d;
                            if (info[j].start_time.Date == prev_date)
                                totaldel_day += d;
                        }
                        r2[isTotalDayColumn] = "0";

                        dataTable.Rows.Add(r2);

                        //Если выбрана разбивка по дням, то добавим итоговую строчку за день
                        if (splitCheckBox.Checked)
                            if ((j < info.Count - 1 && info[j + 1].start_time.Date != prev_date) || j == info.Count - 1)
                            {
                                // Example with splitting on: entries on the 1st at 10:00 (+50) and
                                // 18:00 (−20), and on the 2nd at 09:00 (+30). After the second
                                // entry the next date differs, so a row for the 1st with refuel 50
                                // and drain 20 is added, and the marker moves to the 2nd. The last
                                // entry then adds a row with refuel 30 and drain 0. The vehicle
                                // totals are 80 refuelled and 20 drained.
                                DataRow r3 = dataTable.NewRow();
                                r3[TimeColumn] = info[j].start_time.ToString("dd.MM.yy");
                                r3[SlivColumn] = totaldel_day;
                                r3[ZaprColumn] = totalzapr_day;
                                r3[ObRelUidColumn] = obj[i].Uid;
                                r3[isTotalDayColumn] = "1";
                                dataTable.Rows.Add(r3);
                                // On the last entry there is no next date, so the marker is left
                                // as it is.
                                if (j < info.Count - 1)
                                    prev_date = info[j + 1].start_time.Date;

                                // Day sums are reset only when a subtotal row is written, which
                                // happens only with splitting on.
                                totaldel_day = 0;
                                totalzapr_day = 0;
                            }
                    }
                    // A vehicle with an empty list still gets one blank data row, so the report
                    // keeps its section under the header.
                    if (info.Count == 0)
                    {
                        DataRow r2 = dataTable.NewRow();
                        r2[ObRelUidColumn] = obj[i].Uid;
                        r2[isTotalDayColumn] = "0";
                        dataTable.Rows.Add(r2);
                    }
                    //Заполнение итоговых значений для группы объектов
                    objTable.Rows[objTable.Rows.Count - 1][nTotalSlivColumn] = totaldel;
                    objTable.Rows[objTable.Rows.Count - 1][nTotalZaprColumn] = totalzapr;
                }
                
                // Rebuilds the document shown in the viewer from the current contents of dataSet1.
                reportViewer1.RefreshReport();
            }
            catch(Exception catcherr)
            {
                MainForm.OnError(catcherr, true);
            }
        }

        /// <summary>
        /// Handles only group-level changes. Checking or unchecking a single vehicle does not
        /// change its group's checkbox.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            //Проверка всех объектов группы.
            if (e.Node.Level == 0)
            {
                // Checking a group checks or unchecks all of its vehicles. Setting Checked on the
                // child nodes raises this handler for them too, but at level 1 it does nothing.
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        //Обработка нажатия на ссылку в отчете.
        private void reportManager_HyperlinkClick(object sender, HyperlinkEventArgs e)
        {
            // Marked handled before parsing, so it stays handled even when parsing fails and the
            // error path runs.
            e.Handled = true;
            
            try
            {
                // Fields are parsed with Convert in the current culture. For example,
                // "7|55|37||15" gives Uid 7, latitude 55, longitude 37, refuel 0 and drain 15, so
                // the label reads "Слив" with doubleToStr(15) and " л". Fewer than five fields
                // throws, and the catch below reports the error.
                string data = e.Hyperlink;
                // The link text holds five '|'-separated fields: object Uid, latitude, longitude,
                // refuelled amount, drained amount; the last two may be empty and are then taken
                // as 0.
                string[] points = data.Split(Convert.ToChar("|"));
                //объект
                long uid = Convert.ToInt64(points[0]);
                //координаты
                double lat = Convert.ToDouble(points[1]);
                double lon = Convert.ToDouble(points[2]);
                //количество
                double value = 0;
                if (!String.IsNullOrEmpty(points[3]))
                    value = Convert.ToDouble(points[3]);
                double del = 0;
                if (!String.IsNullOrEmpty(points[4]))
                    del = Convert.ToDouble(points[4]);                

                // A Uid that no longer belongs to any group ends the handler quietly.
                fmObject obj = Groups.getObject(uid);
                if (obj == null)
                    return;
                //Открытие карты.
                OpenedMapsForm opendf = new OpenedMapsForm(mainForm);
                // The user picks one of the open maps; cancelling the dialog or choosing none
                // leaves the map alone.
                if (opendf.ShowDialog(this) != DialogResult.OK)
                    return;
                Form f = opendf.getSelectedForm();
                if (f == null)
                    return;
                //Сообщение 
                string msg = "Заправка " + fmUtils.doubleToStr(value) + " л";
                // A positive drain amount overrides the refuel text in the map label.
                if (del > 0)
                    msg = "Слив " + fmUtils.doubleToStr(del) + " л";
                f.Activate();
                // Lets the activated map form process its pending messages before the point is
                // drawn on it.
                Application.DoEvents();

                string pnt_string = obj.Name + "\n" + msg;
                // The label is the vehicle name on the first line and the amount text on the
                // second; the map is centred on the same point after it is drawn.
                MapsPattern.ShowUserPoint(f, pnt_string,
                    gisOverlay.ovUserPointType.UP_Unknown, false, lat, lon);
                MapsPattern.SetMapCenter(f, lat,
                    lon);
            }
            catch (Exception catcherr)
            {
                MainForm.OnError(catcherr,false);
            }
        }

        /// <summary>
        /// Writes whatever document the viewer holds now, so a report should be generated first. A
        /// null repType throws from ToLower, and nothing here catches it.
        /// </summary>
        public void exportReport(String filename, String repType)
        {
            // The format name is matched without regard to case; an unknown name exports nothing
            // and gives no error.
            switch(repType.ToLower())
            {
                case "pdf":
                    this.pdfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                // The name "excel" uses the Excel filter, not the Excel XML one.
                case "excel":
                    this.excelExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "rtf":
                    this.rtfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "html":
                    this.htmlExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "csv":
                    this.csvExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
                case "emf":
                    this.emfExportFilter1.Export(this.reportViewer1.Document, filename, false);
                    break;
            }
        }


    }
}
