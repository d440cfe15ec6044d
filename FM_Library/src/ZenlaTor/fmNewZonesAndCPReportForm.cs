/*
 * Builds a zone and checkpoint visit report and can save it to a file. generateReport fills three
 * tables in dataSet1: Objects, with one row per object; Data, with one row per visit; and Total,
 * with one row per zone, type and object. reportManager exposes dataSet1 to inlineReportSlot1
 * under the name "Base", and the viewer on the right shows that slot. The visit totals gather in
 * the shared info list through addToZoneInfo. Callers set PrevSinceDate and PrevToDate first, then
 * call generateReport, and only then exportReport, which renders whatever the tables hold at that
 * moment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.IO;
using PerpetuumSoft.Reporting.Components;
using FM_Library;
using PerpetuumSoft.Reporting.DOM;

namespace ZenlaTor
{
	public class fmNewZonesAndCPReportForm : Form
	{
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TreeView ObjectsTreeView;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		public System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.DateTimePicker FirstDatedateTimePicker;
		private System.Windows.Forms.DateTimePicker SecondDatedateTimePicker;
		private System.Windows.Forms.DateTimePicker FirstTimedateTimePicker;
		private System.Windows.Forms.DateTimePicker SecondTimedateTimePicker;
		private System.Windows.Forms.Button CreateButton;
		private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
		private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
		private System.Data.DataSet dataSet1;
		private System.Data.DataTable objTable;
		private System.Data.DataColumn nObjUidColumn;
		private System.Data.DataColumn nObjectNameColumn;
		private System.Data.DataColumn nPeriodColumn;
		private System.Data.DataColumn nCompanyNameColumn;
		private System.Data.DataColumn nCompanyLogoColumn;
		private System.Data.DataTable dataTable;
		private System.Data.DataColumn TimeColumn;
		private System.Data.DataColumn DistColumn;
		private System.Data.DataColumn RunColumn;
		private System.Data.DataColumn StopColumn;
		private System.Data.DataColumn ZoneNameColumn;
		private System.Data.DataColumn ObRelUidColumn;
		private System.Data.DataColumn ZoneTypeColumn;
		private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
		private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
		private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
		private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
		private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
		private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
		private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
		private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
		private System.Data.DataTable totalTable;
		private System.Data.DataColumn ObjToTotalUidColumn;
		private System.Data.DataColumn TotalZoneNameColumn;
		private System.Data.DataColumn TotalZoneTypeColumn;
		private System.Data.DataColumn TotalNumColumn;
		private System.Data.DataColumn TotalDistColumn;
		private System.Data.DataColumn TotalProcColumn;
		private System.Data.DataColumn TotalTimeColumn;

		/// <summary>
		/// Bounds of the report period. Left at their default, both are DateTime.MinValue, so the
		/// period text shows that value and the period length is zero.
		/// </summary>
		public DateTime PrevSinceDate = default(DateTime);
		public DateTime PrevToDate = default(DateTime);
		/// <summary>
		/// Per-zone totals accumulated by addToZoneInfo. The list is never cleared here, so a
		/// second generateReport call on the same form adds to the earlier totals.
		/// </summary>
		private List<fmZoneInfo> info = new List<fmZoneInfo>();

		public fmNewZonesAndCPReportForm()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the form with the tree and date pickers on the left and the report viewer filling
		/// the rest. Relation1 and Relation2 tie Objects.nObjUidColumn to Data.ObRelUidColumn and
		/// to Total.ObjToTotalUidColumn, each with a foreign key constraint. While constraints are
		/// enforced, a Data or Total row whose object uid has no matching Objects row throws when
		/// it is added. Columns given no DataType default to string, so numbers written into them
		/// are stored as text.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewZonesAndCPReportForm));
			PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
			PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
			PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
			PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
			PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
			PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
			PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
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
			this.dataTable = new System.Data.DataTable();
			this.TimeColumn = new System.Data.DataColumn();
			this.DistColumn = new System.Data.DataColumn();
			this.RunColumn = new System.Data.DataColumn();
			this.StopColumn = new System.Data.DataColumn();
			this.ZoneNameColumn = new System.Data.DataColumn();
			this.ObRelUidColumn = new System.Data.DataColumn();
			this.ZoneTypeColumn = new System.Data.DataColumn();
			this.totalTable = new System.Data.DataTable();
			this.ObjToTotalUidColumn = new System.Data.DataColumn();
			this.TotalZoneNameColumn = new System.Data.DataColumn();
			this.TotalZoneTypeColumn = new System.Data.DataColumn();
			this.TotalNumColumn = new System.Data.DataColumn();
			this.TotalDistColumn = new System.Data.DataColumn();
			this.TotalProcColumn = new System.Data.DataColumn();
			this.TotalTimeColumn = new System.Data.DataColumn();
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
			((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.totalTable)).BeginInit();
			this.SuspendLayout();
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
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 126F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 376);
			this.tableLayoutPanel1.TabIndex = 4;
			// 
			// ObjectsTreeView
			// 
			this.ObjectsTreeView.CheckBoxes = true;
			this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ObjectsTreeView.Location = new System.Drawing.Point(3, 129);
			this.ObjectsTreeView.Name = "ObjectsTreeView";
			this.ObjectsTreeView.ShowNodeToolTips = true;
			this.ObjectsTreeView.Size = new System.Drawing.Size(221, 244);
			this.ObjectsTreeView.TabIndex = 8;
			this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
			this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.label2, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.FirstDatedateTimePicker, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.SecondDatedateTimePicker, 0, 3);
			this.tableLayoutPanel2.Controls.Add(this.FirstTimedateTimePicker, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.SecondTimedateTimePicker, 1, 3);
			this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 4);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 5;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(221, 120);
			this.tableLayoutPanel2.TabIndex = 7;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Location = new System.Drawing.Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(132, 20);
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
			this.FirstTimedateTimePicker.Size = new System.Drawing.Size(77, 20);
			this.FirstTimedateTimePicker.TabIndex = 4;
			// 
			// SecondTimedateTimePicker
			// 
			this.SecondTimedateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SecondTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.SecondTimedateTimePicker.Location = new System.Drawing.Point(141, 69);
			this.SecondTimedateTimePicker.Name = "SecondTimedateTimePicker";
			this.SecondTimedateTimePicker.ShowUpDown = true;
			this.SecondTimedateTimePicker.Size = new System.Drawing.Size(77, 20);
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
			this.reportViewer1.ShowSave = false;
			this.reportViewer1.Size = new System.Drawing.Size(442, 376);
			this.reportViewer1.Source = this.inlineReportSlot1;
			this.reportViewer1.StringRegKey = "{REPORTING-LICENSE-KEY}";
			this.reportViewer1.TabIndex = 9;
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
				((object)(this.dataSet1))});
			this.reportManager.OwnerForm = this;
			this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
				this.inlineReportSlot1});
			this.reportManager.StringRegKey = "{REPORTING-LICENSE-KEY}";
			this.reportManager.HyperlinkClick += new PerpetuumSoft.Reporting.Components.HyperlinkEventHandler(this.reportManager_HyperlinkClick);
			// 
			// dataSet1
			// 
			this.dataSet1.DataSetName = "NewDataSet";
			this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
				new System.Data.DataRelation("Relation1", "Objects", "Data", new string[] {
					"nObjUidColumn"}, new string[] {
					"ObRelUidColumn"}, false),
				new System.Data.DataRelation("Relation2", "Objects", "Total", new string[] {
					"nObjUidColumn"}, new string[] {
					"ObjToTotalUidColumn"}, false)});
			this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
				this.objTable,
				this.dataTable,
				this.totalTable});
			// 
			// objTable
			// 
			this.objTable.Columns.AddRange(new System.Data.DataColumn[] {
				this.nObjUidColumn,
				this.nObjectNameColumn,
				this.nPeriodColumn,
				this.nCompanyNameColumn,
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
			// nCompanyLogoColumn
			// 
			this.nCompanyLogoColumn.ColumnName = "nCompanyLogoColumn";
			this.nCompanyLogoColumn.DataType = typeof(object);
			// 
			// dataTable
			// 
			this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
				this.TimeColumn,
				this.DistColumn,
				this.RunColumn,
				this.StopColumn,
				this.ZoneNameColumn,
				this.ObRelUidColumn,
				this.ZoneTypeColumn});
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
			// ZoneNameColumn
			// 
			this.ZoneNameColumn.ColumnName = "ZoneNameColumn";
			// 
			// ObRelUidColumn
			// 
			this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
			this.ObRelUidColumn.DataType = typeof(long);
			// 
			// ZoneTypeColumn
			// 
			this.ZoneTypeColumn.ColumnName = "ZoneTypeColumn";
			// 
			// totalTable
			// 
			this.totalTable.Columns.AddRange(new System.Data.DataColumn[] {
				this.ObjToTotalUidColumn,
				this.TotalZoneNameColumn,
				this.TotalZoneTypeColumn,
				this.TotalNumColumn,
				this.TotalDistColumn,
				this.TotalProcColumn,
				this.TotalTimeColumn});
			this.totalTable.Constraints.AddRange(new System.Data.Constraint[] {
				new System.Data.ForeignKeyConstraint("Relation2", "Objects", new string[] {
					"nObjUidColumn"}, new string[] {
					"ObjToTotalUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
			this.totalTable.TableName = "Total";
			// 
			// ObjToTotalUidColumn
			// 
			this.ObjToTotalUidColumn.ColumnName = "ObjToTotalUidColumn";
			this.ObjToTotalUidColumn.DataType = typeof(long);
			// 
			// TotalZoneNameColumn
			// 
			this.TotalZoneNameColumn.ColumnName = "TotalZoneNameColumn";
			// 
			// TotalZoneTypeColumn
			// 
			this.TotalZoneTypeColumn.ColumnName = "TotalZoneTypeColumn";
			// 
			// TotalNumColumn
			// 
			this.TotalNumColumn.ColumnName = "TotalNumColumn";
			// 
			// TotalDistColumn
			// 
			this.TotalDistColumn.ColumnName = "TotalDistColumn";
			this.TotalDistColumn.DataType = typeof(double);
			// 
			// TotalProcColumn
			// 
			this.TotalProcColumn.ColumnName = "TotalProcColumn";
			// 
			// TotalTimeColumn
			// 
			this.TotalTimeColumn.ColumnName = "TotalTimeColumn";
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
			this.htmlExportFilter1.Formatting = default(PerpetuumSoft.Reporting.Export.Html.Formatting);
			this.htmlExportFilter1.ImagesFormat = default(PerpetuumSoft.Reporting.Export.Html.ImagesFormat);
			this.htmlExportFilter1.InsertHyperLinks = false;
			// 
			// fmNewZonesAndCPReportForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(669, 376);
			this.Controls.Add(this.reportViewer1);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "fmNewZonesAndCPReportForm";
			this.Text = "Отчет по зонам";
			this.Load += new System.EventHandler(this.fmNewZonesAndCPReportForm_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.totalTable)).EndInit();
			this.ResumeLayout(false);
		}

		private void fmNewZonesAndCPReportForm_Load(object sender, EventArgs e)
		{
		}

		private void CreateButton_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Fills the Objects, Data and Total tables the report reads. PrevSinceDate and PrevToDate
		/// must be set before the call because both the period text and the percentage use them.
		/// Any exception goes to fmServer.OnError, and rows added before the failure stay in the
		/// tables.
		/// </summary>
		public void generateReport(List<fmZonesAndCPReportInfo> data, List<fmObject> obj)
		{
			try
			{
				for (int i = 0; i < obj.Count; i++)
				{
					DataRow row = objTable.NewRow();
					row[nObjUidColumn] = obj[i].Uid;
					row[nObjectNameColumn] = obj[i].Name;
					// Each part of the period reads as two-digit day, month and year, then hours
					// and minutes on a 24-hour clock. Every object row repeats the same period
					// text.
					row[nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
					string logoPath = fmServer.logoPath;
					string companyPath = fmServer.companyPath;
					// The company file and logo are read again for every object. The first line of
					// the file is the company name, and the default name is kept when the file is
					// empty.
					string[] companyLines = File.ReadAllLines(companyPath, Encoding.Default);
					string companyName = "ООО \"Северный Маяк\"";
					if (companyLines.Length > 0)
						companyName = companyLines[0];
					// Each row gets its own Image loaded from the logo path. If the file is
					// missing, Image.FromFile throws, the catch block handles it, and no later
					// rows are added.
					row[nCompanyLogoColumn] = Image.FromFile(logoPath);
					row[nCompanyNameColumn] = companyName;
					// Adding a second row with the same Uid breaks the unique constraint on
					// nObjUidColumn and throws, which stops the rest of the report.
					objTable.Rows.Add(row);
				}

				// Visits are written in the order given and are not sorted here. Each visit also
				// feeds the per-zone totals.
				for (int i = 0; i < data.Count; i++)
				{
					DataRow row = dataTable.NewRow();
					row[ZoneNameColumn] = data[i].Name;
					row[ZoneTypeColumn] = zoneTypeToStr(data[i].type);
					// The entry time is shown in local time and includes seconds, unlike the
					// period text.
					row[RunColumn] = data[i].begin.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
					// Entries with no exit time leave the stop and duration cells empty instead of
					// showing a value measured from DateTime.MinValue.
					if (data[i].end != DateTime.MinValue)
						row[StopColumn] = data[i].end.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
					if (data[i].end != DateTime.MinValue)
						row[TimeColumn] = (data[i].end - data[i].begin).ToString();
					row[DistColumn] = data[i].dist;
					// ObRelUidColumn links the entry to its object row through Relation1, and the
					// report groups entries under each object by that link.
					row[ObRelUidColumn] = data[i].ObjUid;
					dataTable.Rows.Add(row);

					// An entry with no exit time (end still DateTime.MinValue) counts toward the
					// visit total and distance, but adds zero duration to the zone time.
					TimeSpan duration = data[i].end - data[i].begin;
					if (data[i].end == DateTime.MinValue)
						duration = new TimeSpan(0L);
					addToZoneInfo(data[i].Uid, data[i].type, data[i].dist, duration, data[i].Name, data[i].ObjUid);
				}

				// Writes one Total row per gathered key. Rows come out in the order their keys
				// were first seen.
				for (int i = 0; i < info.Count; i++)
				{
					DataRow row = totalTable.NewRow();
					row[ObjToTotalUidColumn] = info[i].obUid;
					row[TotalDistColumn] = info[i].dist;
					// count is an int written into a string column, so the cell holds its text.
					row[TotalNumColumn] = info[i].count;
					// Percent of the period spent in the zone: 100 * zone seconds / period
					// seconds. Example: 2 h inside a 10 h period gives 100 * 7200 / 36000 = 20. If
					// PrevToDate equals PrevSinceDate the divisor is zero and the double result is
					// infinite or NaN.
					double zoneSeconds = 100d * info[i].time.TotalSeconds;
					double periodSeconds = (PrevToDate - PrevSinceDate).TotalSeconds;
					row[TotalProcColumn] = fmUtils.doubleToStr(zoneSeconds / periodSeconds);
					row[TotalZoneNameColumn] = info[i].Name;
					row[TotalZoneTypeColumn] = zoneTypeToStr(info[i].type);
					// Summed times of 24 h or more get a day prefix. For example, 26 h becomes
					// "1.02:00:00".
					row[TotalTimeColumn] = info[i].time.ToString();
					totalTable.Rows.Add(row);
				}
			}
			catch (Exception ex)
			{
				fmServer.OnError(ex);
			}
		}

		/// <summary>
		/// Merges one visit into info by scanning the whole list for a matching key. The time spent
		/// grows with the number of distinct keys already gathered.
		/// </summary>
		private void addToZoneInfo(long uid, fmAlarmFeatureEnum type, double dist, TimeSpan time, string Name, long obUid)
		{
			bool found = false;
			for (int i = 0; i < info.Count; i++)
			{
				// Totals are grouped by zone uid, zone type and object uid together, so the same
				// zone seen by two objects yields two total rows. The loop keeps going after a
				// match, so any duplicate keys in info would all be updated.
				if (info[i].UId == uid && info[i].type == type && info[i].obUid == obUid)
				{
					found = true;
					info[i].count++;
					info[i].dist += dist;
					info[i].time += time;
				}
			}
			if (!found)
			{
				// A new key starts with a count of 1 and this visit's distance and time. It keeps
				// the first zone name seen for that key, and later visits never update the name.
				fmZoneInfo zoneInfo = new fmZoneInfo();
				zoneInfo.count = 1;
				zoneInfo.dist = dist;
				zoneInfo.Name = Name;
				zoneInfo.time = time;
				zoneInfo.type = type;
				zoneInfo.UId = uid;
				zoneInfo.obUid = obUid;
				info.Add(zoneInfo);
			}
		}

		/// <summary>
		/// Returns an empty string for any alarm type not listed below.
		/// </summary>
		private string zoneTypeToStr(fmAlarmFeatureEnum type)
		{
			string result = "";
			switch (type)
			{
				case fmAlarmFeatureEnum.AF_AllowZone:
					result = "Охр. зона";
					break;
				case fmAlarmFeatureEnum.AF_CheckPoint:
					result = "Контр. точка";
					break;
				case fmAlarmFeatureEnum.AF_ForbiddenZone:
					result = "Запр. зона";
					break;
				case fmAlarmFeatureEnum.AF_MultZone:
					result = "Сост. зона";
					break;
			}
			return result;
		}

		private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Checking a top-level node checks or unchecks all its children. Setting Checked on a
			// child fires AfterCheck again, but that call does nothing because the child is not at
			// level 0.
			if (e.Node.Level == 0)
			{
				foreach (TreeNode node in e.Node.Nodes)
				{
					node.Checked = e.Node.Checked;
				}
			}
		}

		private void reportManager_HyperlinkClick(object sender, HyperlinkEventArgs e)
		{
			// Marks every hyperlink click in the report as handled.
			e.Handled = true;
		}

		/// <summary>
		/// Adds the extension for the chosen format to filename and hands it back through ref.
		/// Format names are compared in lower case. An unknown repType writes nothing and leaves
		/// filename as it was.
		/// </summary>
		public void exportReport(ref string filename, string repType)
		{
			try
			{
				// Logs the base name before any extension is added.
				fmServer.debugLog(filename);
				// Renders from the current contents of dataSet1, so generateReport must already
				// have filled the tables, or the document has no data rows.
				Document document = inlineReportSlot1.RenderDocument();
				// When rendering gives no document, the method logs it and returns before writing
				// any file.
				if (document == null)
				{
					fmServer.debugLog("null document!!!");
					return;
				}
				// A null repType throws at ToLower, and the catch block reports the exception.
				// ToLower follows the current culture.
				switch (repType.ToLower())
				{
					case "pdf":
						filename = filename + ".pdf";
						pdfExportFilter1.Export(document, filename, false);
						break;
					case "excel":
						filename = filename + ".xls";
						excelExportFilter1.Export(document, filename, false);
						break;
					case "rtf":
						filename = filename + ".rtf";
						rtfExportFilter1.Export(document, filename, false);
						break;
					case "html":
						filename = filename + ".html";
						htmlExportFilter1.Export(document, filename, false);
						break;
					case "csv":
						filename = filename + ".csv";
						csvExportFilter1.Export(document, filename, false);
						break;
					case "emf":
						filename = filename + ".emf";
						emfExportFilter1.Export(document, filename, false);
						break;
				}
			}
			catch (Exception ex)
			{
				fmServer.OnError(ex);
			}
		}

		/// <summary>
		/// Running totals for one key made of zone uid, zone type and object uid. addToZoneInfo
		/// creates an instance and then changes its count, dist and time in place. generateReport
		/// reads it to build the Total rows.
		/// </summary>
		private class fmZoneInfo
		{
			public long UId;
			public string Name;
			public fmAlarmFeatureEnum type;
			public int count = 0;
			public double dist = 0d;
			public TimeSpan time = default(TimeSpan);
			public long obUid = 0L;
		}
	}
}
