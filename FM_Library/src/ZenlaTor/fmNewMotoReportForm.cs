/*
 * Builds and exports a per-object, per-day report of moto hours, run time, stop time, distance and
 * speed, shown in a PerpetuumSoft report viewer. A caller passes generateReport a Hashtable of day
 * reports keyed by object uid. generateReport shows or hides the template's daily band according
 * to SplitCheckBox, then fills two related DataTables that the report manager exposes as the data
 * source "Base". exportReport then renders the inline report slot and writes it through one of the
 * export filters, appending the extension to the file name. The tables are only appended to by
 * these methods, and every duration shown passes through timeSpanToStr.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;
using System.Data.Odbc;
using System.Data;
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Rtf;

namespace ZenlaTor
{
    public class fmNewMotoReportForm : Form
    {
        private TableLayoutPanel tableLayoutPanel1;
        private TreeView ObjectsTreeView;
        private TableLayoutPanel tableLayoutPanel2;
        public Label label1;
        private Label label2;
        private DateTimePicker FirstDatedateTimePicker;
        private DateTimePicker SecondDatedateTimePicker;
        private DateTimePicker FirstTimedateTimePicker;
        private DateTimePicker SecondTimedateTimePicker;
        private Button CreateButton;
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// Parent table "Objects" holds one row per reported object with its name, period, company
        /// header and totals. Its uid column has a unique constraint, so a given uid can be added
        /// only once while the row stays in the table.
        /// </summary>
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
        private System.Data.DataColumn nTotalMotoColumn;
        /// <summary>
        /// Child table "Data" holds one row per day. Each row is tied to its object row through
        /// ObRelUidColumn, by both Relation1 and a foreign key constraint.
        /// </summary>
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn DistColumn;
        private System.Data.DataColumn RunColumn;
        private System.Data.DataColumn StopColumn;
        private System.Data.DataColumn SpeedColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataColumn MotoColumn;
        private PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private CsvExportFilter csvExportFilter1;
        private ExcelExportFilter excelExportFilter1;
        private ExcelXmlExportFilter excelXmlExportFilter1;
        private HtmlExportFilter htmlExportFilter1;
        private RtfExportFilter rtfExportFilter1;

        /// <summary>
        /// Disposing the container also releases the report slot, the report manager and the export
        /// filters, because each of them was created with this.components as its container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout, with the picker panel and object tree on the left and the viewer
        /// filling the rest. It also builds the two-table DataSet handed to the report manager
        /// under the name "Base", and the export filters that exportReport selects from.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewMotoReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraparameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraparameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraparameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraparameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraparameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraparameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraparameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.FirstDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.FirstTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.CreateButton = new System.Windows.Forms.Button();
            this.SplitCheckBox = new System.Windows.Forms.CheckBox();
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
            this.nTotalDistColumn1 = new System.Data.DataColumn();
            this.nTotalRunColumn = new System.Data.DataColumn();
            this.nTotalStopColumn = new System.Data.DataColumn();
            this.nTotalSpeedColumn = new System.Data.DataColumn();
            this.nTotalMotoColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.TimeColumn = new System.Data.DataColumn();
            this.DistColumn = new System.Data.DataColumn();
            this.RunColumn = new System.Data.DataColumn();
            this.StopColumn = new System.Data.DataColumn();
            this.SpeedColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.MotoColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 222F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 155F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(222, 430);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 158);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(216, 269);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.FirstDatedateTimePicker, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondDatedateTimePicker, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.FirstTimedateTimePicker, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondTimedateTimePicker, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.SplitCheckBox, 0, 5);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 6;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(216, 149);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(131, 20);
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
            this.label2.Size = new System.Drawing.Size(131, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "по";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            this.FirstTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.FirstTimedateTimePicker.Location = new System.Drawing.Point(140, 23);
            this.FirstTimedateTimePicker.Name = "FirstTimedateTimePicker";
            this.FirstTimedateTimePicker.ShowUpDown = true;
            this.FirstTimedateTimePicker.Size = new System.Drawing.Size(73, 20);
            this.FirstTimedateTimePicker.TabIndex = 4;
            // 
            // SecondTimedateTimePicker
            // 
            this.SecondTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.SecondTimedateTimePicker.Location = new System.Drawing.Point(140, 69);
            this.SecondTimedateTimePicker.Name = "SecondTimedateTimePicker";
            this.SecondTimedateTimePicker.ShowUpDown = true;
            this.SecondTimedateTimePicker.Size = new System.Drawing.Size(73, 20);
            this.SecondTimedateTimePicker.TabIndex = 5;
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 95);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(75, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // SplitCheckBox
            // 
            this.SplitCheckBox.AutoSize = true;
            this.SplitCheckBox.Location = new System.Drawing.Point(3, 125);
            this.SplitCheckBox.Name = "SplitCheckBox";
            this.SplitCheckBox.Size = new System.Drawing.Size(112, 17);
            this.SplitCheckBox.TabIndex = 7;
            this.SplitCheckBox.Text = "Разбить по дням";
            this.SplitCheckBox.UseVisualStyleBackColor = true;
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(222, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.Size = new System.Drawing.Size(444, 430);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REPORTING-REG-KEY-PLACEHOLDER}";
            this.reportViewer1.TabIndex = 9;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Page;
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
            this.reportManager.StringRegKey = "{REPORTING-REG-KEY-PLACEHOLDER}";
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
            this.nTotalRunColumn,
            this.nTotalStopColumn,
            this.nTotalSpeedColumn,
            this.nTotalMotoColumn});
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
            // nTotalMotoColumn
            // 
            this.nTotalMotoColumn.ColumnName = "nTotalMotoColumn";
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.TimeColumn,
            this.DistColumn,
            this.RunColumn,
            this.StopColumn,
            this.SpeedColumn,
            this.ObRelUidColumn,
            this.MotoColumn});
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
            // RunColumn
            // 
            this.RunColumn.ColumnName = "RunColumn";
            // 
            // StopColumn
            // 
            this.StopColumn.ColumnName = "StopColumn";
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
            // MotoColumn
            // 
            this.MotoColumn.ColumnName = "MotoColumn";
            // 
            // pdfExportFilter1
            // 
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extraparameters1;
            // 
            // emfExportFilter1
            // 
            this.emfExportFilter1.ExtraParameters = extraparameters2;
            // 
            // csvExportFilter1
            // 
            this.csvExportFilter1.ExtraParameters = extraparameters3;
            // 
            // excelExportFilter1
            // 
            this.excelExportFilter1.ExtraParameters = extraparameters4;
            // 
            // excelXmlExportFilter1
            // 
            this.excelXmlExportFilter1.ExtraParameters = extraparameters5;
            // 
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = extraparameters6;
            this.htmlExportFilter1.Formatting = default(PerpetuumSoft.Reporting.Export.Html.Formatting);
            this.htmlExportFilter1.ImagesFormat = default(PerpetuumSoft.Reporting.Export.Html.ImagesFormat);
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraparameters7;
            this.rtfExportFilter1.JpegQuality = 100;

            // 
            // fmNewMotoReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(666, 430);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmNewMotoReportForm";
            this.Text = "Отчет по моточасам";
            this.Load += new System.EventHandler(this.fmNewMotoReportForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            this.ResumeLayout(false);
        }

        private IContainer components = null;

        private int period = 50;
        private int max_range = 200;
        private int epsilon = 5;
        /// <summary>
        /// These two dates, not the pickers, supply the period text of each object row. Left at
        /// their default values, both print as 01.01.01 00:00.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        Hashtable data1 = new Hashtable();
        /// <summary>
        /// Read by generateReport to decide whether the template's daily "data" band is shown.
        /// </summary>
        public CheckBox SplitCheckBox;

        List<fmObject> prev_obj = new List<fmObject>();

        public fmNewMotoReportForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Compares two object lists by uid as multisets: the counts must match, and then the
        /// sorted uid lists must match item for item. Order is ignored, so [3,1] equals [1,3].
        /// Duplicates count, so [1,1] differs from [1,2]. Two empty lists are equal.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> list1, List<fmObject> list2)
        {
            List<long> uids1 = new List<long>();
            List<long> uids2 = new List<long>();
            if (list1.Count != list2.Count) return false;

            for (int i = 0; i < list1.Count; i++)
            {
                uids1.Add(list1[i].Uid);
                uids2.Add(list2[i].Uid);
            }

            uids1.Sort();
            uids2.Sort();
            bool equal = true;
            for (int i = 0; i < uids1.Count; i++)
            {
                if (uids1[i] != uids2[i])
                {
                    equal = false;
                    break;
                }
            }

            return equal;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
        }
        public void generateReport(Hashtable data, List<fmObject> obj)
        {
            try
            {
                Document document;
                Detail data_detail;
                // When days are not split, the "data" detail band is hidden in the stored report
                // template. When they are split, it is set visible again, so each run on this slot
                // follows the current checkbox state.
                if (!this.SplitCheckBox.Checked)
                {
                    document = inlineReportSlot1.LoadReport();
                    data_detail = (Detail)document.ControlByName("data");
                    data_detail.Visible = false;
                    inlineReportSlot1.SaveReport(document);
                }
                else
                {
                    document = inlineReportSlot1.LoadReport();
                    data_detail = (Detail)document.ControlByName("data");
                    data_detail.Visible = true;
                    inlineReportSlot1.SaveReport(document);
                }

                for (int i = 0; i < obj.Count; i++)
                {
                    // The Hashtable is keyed by object uid, and an object with no entry gets no
                    // rows at all.
                    List<DistanceDayReportClass> day_reports = (List<DistanceDayReportClass>)data[obj[i].Uid];
                    if (day_reports == null) continue;

                    // The parent row is added before its day rows because the foreign key on the
                    // Data table needs the uid to exist in Objects first.
                    DataRow row = objTable.NewRow();
                    row[this.nObjUidColumn] = obj[i].Uid;
                    row[this.nObjectNameColumn] = obj[i].Name;

                    row[this.nPeriodColumn] = String.Format("{0} - {1}",
                        this.PrevSinceDate.ToString("dd.MM.yy HH:mm"), this.PrevToDate.ToString("dd.MM.yy HH:mm")); ;

                    string logo_path = fmServer.logoPath;
                    string company_path = fmServer.companyPath;
                    // The first line of the company file becomes the company name, and an empty
                    // file leaves the default name. A missing company file or logo throws, which
                    // ends the whole loop in the catch below.
                    string[] company_lines = System.IO.File.ReadAllLines(company_path, Encoding.Default);
                    string company_name = "ООО \"Пример\"";
                    if (company_lines.Length > 0) company_name = company_lines[0];

                    row[this.nCompanyLogoColumn] = Image.FromFile(logo_path);
                    row[this.nCompanyNameColumn] = company_name;
                    objTable.Rows.Add(row);


                    long obj_uid = obj[i].Uid;

                    double total_dist = 0;
                    TimeSpan total_run = new TimeSpan(0);
                    TimeSpan total_stop = new TimeSpan(0);
                    TimeSpan total_moto = new TimeSpan(0);
                    double total_speed = 0;

                    for (int j = 0; j < day_reports.Count; j++)
                    {
                        DataRow data_row = dataTable.NewRow();
                        data_row[this.ObRelUidColumn] = obj_uid;
                        data_row[this.TimeColumn] = day_reports[j].Day.ToShortDateString();
                        data_row[this.MotoColumn] = this.timeSpanToStr(day_reports[j].MotoHours);
                        data_row[this.RunColumn] = this.timeSpanToStr(day_reports[j].RunTime);

                        // Stop time is moto hours minus run time, clamped at zero. For example,
                        // 5:00 moto and 3:30 run give 1:30, while 2:00 moto and 3:00 run give
                        // 0:00.
                        TimeSpan stop_time = day_reports[j].MotoHours - day_reports[j].RunTime;
                        if (stop_time < new TimeSpan(0, 0, 0)) stop_time = new TimeSpan(0, 0, 0);

                        data_row[this.StopColumn] = this.timeSpanToStr(stop_time);

                        // The distance is divided by 1000 for both the day row and the running
                        // total, so 12500 shows as 12.5.
                        data_row[this.DistColumn] = day_reports[j].Distance / 1000.0;
                        data_row[this.SpeedColumn] = day_reports[j].AvgSpeed;
                        dataTable.Rows.Add(data_row);
                        total_dist += day_reports[j].Distance / 1000.0;
                        total_run += day_reports[j].RunTime;
                        total_stop += stop_time;
                        total_speed += day_reports[j].AvgSpeed;
                        total_moto += day_reports[j].MotoHours;
                    }
                    // Rows.Count - 1 is the object row added above, since new rows are appended at
                    // the end of the table.
                    objTable.Rows[objTable.Rows.Count - 1][this.nTotalDistColumn1] = total_dist;
                    objTable.Rows[objTable.Rows.Count - 1][this.nTotalRunColumn] = this.timeSpanToStr(total_run);
                    objTable.Rows[objTable.Rows.Count - 1][this.nTotalStopColumn] = this.timeSpanToStr(total_stop);
                    // Average speed is the plain mean of the daily averages, not weighted by
                    // distance or time, so days at 40 and 60 give 50. With no days this divides
                    // 0.0 by 0 and gives NaN, which the block below replaces with 0.
                    objTable.Rows[objTable.Rows.Count - 1][this.nTotalSpeedColumn] = total_speed / day_reports.Count;
                    objTable.Rows[objTable.Rows.Count - 1][this.nTotalMotoColumn] = this.timeSpanToStr(total_moto);

                    // An object that has an entry but no days still gets one child row holding
                    // only its uid. Its duration totals are blanked, and its distance total stays
                    // 0.
                    if (day_reports.Count == 0)
                    {
                        DataRow data_row = dataTable.NewRow();
                        data_row[this.ObRelUidColumn] = obj_uid;
                        dataTable.Rows.Add(data_row);

                        objTable.Rows[objTable.Rows.Count - 1][this.nTotalRunColumn] = "";
                        objTable.Rows[objTable.Rows.Count - 1][this.nTotalStopColumn] = "";
                        objTable.Rows[objTable.Rows.Count - 1][this.nTotalSpeedColumn] = 0;
                        objTable.Rows[objTable.Rows.Count - 1][this.nTotalMotoColumn] = "";
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception stops the filling and is passed to fmServer.OnError; this includes
                // a constraint violation from a uid already in objTable. Rows added before the
                // failure remain in both tables.
                fmServer.OnError(e);
            }

        }
        /// <summary>
        /// Checking or unchecking a root node copies its state to its direct children. Those
        /// children raise AfterCheck as well, but at level 1 they do not cascade any further.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode n in e.Node.Nodes)
                {
                    n.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Marks every report hyperlink click as handled without acting on it.
        /// </summary>
        private void reportManager_HyperlinkClick(object sender, HyperlinkEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Turns a TimeSpan string such as 1.02:30:45 into 1д 02:30. It replaces the dot with "д "
        /// and cuts the last three characters, which removes the seconds; 02:30:45 becomes 02:30.
        /// If an exception occurs, the plain ToString result is returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string result = ts.ToString();
            try
            {
                string time_str = ts.ToString().Replace(".", "д ");
                time_str = time_str.Remove(time_str.Length - 3);
                result = time_str;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }

            return result;
        }

        private void fmNewMotoReportForm_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Renders the inline report slot from the current tables and writes it with the filter
        /// matching repType, compared case-insensitively. The extension is appended to filename
        /// through ref, so the caller gets the real path: "out" with "pdf" becomes "out.pdf". An
        /// unknown repType writes nothing and leaves filename unchanged, and a null render is only
        /// logged.
        /// </summary>
        public void exportReport(ref string filename, string repType)
        {
            try
            {
                fmServer.debugLog(filename);
                Document document = this.inlineReportSlot1.RenderDocument();
                if (document == null) { fmServer.debugLog("null document!!!"); return; }

                switch (repType.ToLower())
                {
                    case "pdf":
                        filename = filename + ".pdf";
                        this.pdfExportFilter1.Export(document, filename, false);
                        break;
                    case "excel":
                        filename = filename + ".xls";
                        this.excelExportFilter1.Export(document, filename, false);
                        break;
                    case "rtf":
                        filename = filename + ".rtf";
                        this.rtfExportFilter1.Export(document, filename, false);
                        break;
                    case "html":
                        filename = filename + ".html";
                        this.htmlExportFilter1.Export(document, filename, false);
                        break;
                    case "csv":
                        filename = filename + ".csv";
                        this.csvExportFilter1.Export(document, filename, false);
                        break;
                    case "emf":
                        filename = filename + ".emf";
                        this.emfExportFilter1.Export(document, filename, false);
                        break;

                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }
    }
}
