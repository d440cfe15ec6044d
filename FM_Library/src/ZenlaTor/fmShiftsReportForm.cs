/*
 * Shows and exports a shifts report: a checkable object tree sits on the left and a report viewer
 * fills the rest. A caller sets PrevSinceDate and PrevToDate, calls generateReport to fill three
 * chained tables in dataSet1, and then calls exportReport, which renders the report and writes it
 * through one export filter. The tables are Objects, Data and shiftsData. Objects links to Data by
 * object uid (Relation1), and Data links to shiftsData by a running integer index (Relation2).
 * OnLoad registers custom TextBox adapters that the PDF, Excel, HTML and RTF exports use. Errors
 * while filling, formatting or exporting go to fmServer.OnError and do not propagate to the
 * caller.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using System.Text;
using FM_Library;
namespace ZenlaTor
{
    /// <summary>
    /// A form whose designer code builds the controls, the three-table DataSet, the report manager
    /// and seven export filters, all before any data is loaded.
    /// </summary>
    public class fmShiftsReportForm : Form
    {

        /// <summary>
        /// Holds the designer components created with it, such as the report slot, the report
        /// manager and the export filters, so that Dispose can release them together.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose, not from the finalizer. The
            // null check covers the case where InitializeComponent never assigned the container.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmShiftsReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters9 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters12 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters21 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.CreateButton = new System.Windows.Forms.Button();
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
            this.ParkColumn = new System.Data.DataColumn();
            this.FuelColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.MotoColumn = new System.Data.DataColumn();
            this.zaprColumn = new System.Data.DataColumn();
            this.slivColumn = new System.Data.DataColumn();
            this.startFuelColumn = new System.Data.DataColumn();
            this.stopFuelColumn = new System.Data.DataColumn();
            this.dopDeviceTimeColumn = new System.Data.DataColumn();
            this.shiftsRelUidColumn = new System.Data.DataColumn();
            this.startTimeColumn = new System.Data.DataColumn();
            this.stopTimeColumn = new System.Data.DataColumn();
            this.holostMotoColumn = new System.Data.DataColumn();
            this.shiftsDataTable = new System.Data.DataTable();
            this.shiftRelUidColumn = new System.Data.DataColumn();
            this.shiftNameColumn = new System.Data.DataColumn();
            this.shiftDistColumn = new System.Data.DataColumn();
            this.shiftFuelColumn = new System.Data.DataColumn();
            this.shiftMotoHoursColumn = new System.Data.DataColumn();
            this.shiftRunColumn = new System.Data.DataColumn();
            this.shiftParkColumn = new System.Data.DataColumn();
            this.shiftZaprColumn = new System.Data.DataColumn();
            this.shiftSlivColumn = new System.Data.DataColumn();
            this.shiftStartFuelColumn = new System.Data.DataColumn();
            this.shiftStopFuelColumn = new System.Data.DataColumn();
            this.shiftDopDeviceTimeColumn = new System.Data.DataColumn();
            this.shiftStartColumn = new System.Data.DataColumn();
            this.shiftStopColumn = new System.Data.DataColumn();
            this.shiftHolostMotoColumn = new System.Data.DataColumn();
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
            ((System.ComponentModel.ISupportInitialize)(this.shiftsDataTable)).BeginInit();
            this.SuspendLayout();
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
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(507, 516);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
            this.reportViewer1.TabIndex = 11;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.PageLayout;
            // 
            // inlineReportSlot1
            // 
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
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
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(222, 516);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 39);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(216, 474);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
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
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(216, 30);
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
            this.reportManager.StringRegKey = "{REGISTRATION-KEY-PLACEHOLDER}";
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "Objects", "Data", new string[] {
                    "nObjUidColumn"}, new string[] {
                    "ObRelUidColumn"}, false),
            new System.Data.DataRelation("Relation2", "Data", "shiftsData", new string[] {
                    "shiftsRelUidColumn"}, new string[] {
                    "shiftRelUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.objTable,
            this.dataTable,
            this.shiftsDataTable});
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
            this.ParkColumn,
            this.FuelColumn,
            this.ObRelUidColumn,
            this.MotoColumn,
            this.zaprColumn,
            this.slivColumn,
            this.startFuelColumn,
            this.stopFuelColumn,
            this.dopDeviceTimeColumn,
            this.shiftsRelUidColumn,
            this.startTimeColumn,
            this.stopTimeColumn,
            this.holostMotoColumn});
            this.dataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "Objects", new string[] {
                    "nObjUidColumn"}, new string[] {
                    "ObRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None),
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                    "shiftsRelUidColumn"}, false)});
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
            // ParkColumn
            // 
            this.ParkColumn.ColumnName = "ParkColumn";
            // 
            // FuelColumn
            // 
            this.FuelColumn.ColumnName = "FuelColumn";
            this.FuelColumn.DataType = typeof(double);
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
            // zaprColumn
            // 
            this.zaprColumn.ColumnName = "zaprColumn";
            this.zaprColumn.DataType = typeof(double);
            // 
            // slivColumn
            // 
            this.slivColumn.ColumnName = "slivColumn";
            this.slivColumn.DataType = typeof(double);
            // 
            // startFuelColumn
            // 
            this.startFuelColumn.Caption = "startFuelColumn";
            this.startFuelColumn.ColumnName = "startFuelColumn";
            this.startFuelColumn.DataType = typeof(double);
            // 
            // stopFuelColumn
            // 
            this.stopFuelColumn.ColumnName = "stopFuelColumn";
            this.stopFuelColumn.DataType = typeof(double);
            // 
            // dopDeviceTimeColumn
            // 
            this.dopDeviceTimeColumn.ColumnName = "dopDeviceTimeColumn";
            // 
            // shiftsRelUidColumn
            // 
            this.shiftsRelUidColumn.ColumnName = "shiftsRelUidColumn";
            this.shiftsRelUidColumn.DataType = typeof(int);
            // 
            // startTimeColumn
            // 
            this.startTimeColumn.ColumnName = "startTimeColumn";
            // 
            // stopTimeColumn
            // 
            this.stopTimeColumn.ColumnName = "stopTimeColumn";
            // 
            // holostMotoColumn
            // 
            this.holostMotoColumn.ColumnName = "holostMotoColumn";
            // 
            // shiftsDataTable
            // 
            this.shiftsDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.shiftRelUidColumn,
            this.shiftNameColumn,
            this.shiftDistColumn,
            this.shiftFuelColumn,
            this.shiftMotoHoursColumn,
            this.shiftRunColumn,
            this.shiftParkColumn,
            this.shiftZaprColumn,
            this.shiftSlivColumn,
            this.shiftStartFuelColumn,
            this.shiftStopFuelColumn,
            this.shiftDopDeviceTimeColumn,
            this.shiftStartColumn,
            this.shiftStopColumn,
            this.shiftHolostMotoColumn});
            this.shiftsDataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation2", "Data", new string[] {
                    "shiftsRelUidColumn"}, new string[] {
                    "shiftRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.shiftsDataTable.TableName = "shiftsData";
            // 
            // shiftRelUidColumn
            // 
            this.shiftRelUidColumn.ColumnName = "shiftRelUidColumn";
            this.shiftRelUidColumn.DataType = typeof(int);
            // 
            // shiftNameColumn
            // 
            this.shiftNameColumn.ColumnName = "shiftNameColumn";
            // 
            // shiftDistColumn
            // 
            this.shiftDistColumn.ColumnName = "shiftDistColumn";
            this.shiftDistColumn.DataType = typeof(double);
            // 
            // shiftFuelColumn
            // 
            this.shiftFuelColumn.ColumnName = "shiftFuelColumn";
            this.shiftFuelColumn.DataType = typeof(double);
            // 
            // shiftMotoHoursColumn
            // 
            this.shiftMotoHoursColumn.ColumnName = "shiftMotoHoursColumn";
            // 
            // shiftRunColumn
            // 
            this.shiftRunColumn.ColumnName = "shiftRunColumn";
            // 
            // shiftParkColumn
            // 
            this.shiftParkColumn.ColumnName = "shiftParkColumn";
            // 
            // shiftZaprColumn
            // 
            this.shiftZaprColumn.ColumnName = "shiftZaprColumn";
            this.shiftZaprColumn.DataType = typeof(double);
            // 
            // shiftSlivColumn
            // 
            this.shiftSlivColumn.ColumnName = "shiftSlivColumn";
            this.shiftSlivColumn.DataType = typeof(double);
            // 
            // shiftStartFuelColumn
            // 
            this.shiftStartFuelColumn.ColumnName = "shiftStartFuelColumn";
            this.shiftStartFuelColumn.DataType = typeof(double);
            // 
            // shiftStopFuelColumn
            // 
            this.shiftStopFuelColumn.ColumnName = "shiftStopFuelColumn";
            this.shiftStopFuelColumn.DataType = typeof(double);
            // 
            // shiftDopDeviceTimeColumn
            // 
            this.shiftDopDeviceTimeColumn.ColumnName = "shiftDopDeviceTimeColumn";
            // 
            // shiftStartColumn
            // 
            this.shiftStartColumn.ColumnName = "shiftStartColumn";
            // 
            // shiftStopColumn
            // 
            this.shiftStopColumn.ColumnName = "shiftStopColumn";
            // 
            // shiftHolostMotoColumn
            // 
            this.shiftHolostMotoColumn.ColumnName = "shiftHolostMotoColumn";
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
            this.excelXmlExportFilter1.ExtraParameters = extraParameters9;
            // 
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = extraParameters12;
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.OnlyTransitionalFormatting;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Embedded;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters21;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // fmShiftsReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(729, 516);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmShiftsReportForm";
            this.Text = "Отчет по сменам";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.shiftsDataTable)).EndInit();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Displays inlineReportSlot1 in page layout. The designer hides its open, save, refresh,
        /// designer and status bar features, so this form drives loading and export itself.
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        /// <summary>
        /// The report template, loaded from the form's resources. Both the viewer and exportReport
        /// render from this one slot.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        /// <summary>
        /// Gives the report template access to dataSet1 under the data source name "Base" and owns
        /// inlineReportSlot1.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Holds the three tables, chained by two relations: Objects to Data on the object uid, and
        /// Data to shiftsData on an integer index. The relations create no constraints of their
        /// own; each table declares its constraints explicitly.
        /// </summary>
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// The "Objects" table has one row per object and a unique constraint on the long
        /// nObjUidColumn. Columns with no DataType hold strings.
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
        /// The "Data" table has one row per report item. It has a foreign key to Objects and a
        /// unique key on the int shiftsRelUidColumn, which shiftsData rows point at.
        /// </summary>
        private System.Data.DataTable dataTable;
        /// <summary>
        /// Time-like columns have no DataType, so they are strings. They receive text that is
        /// already formatted by timeSpanToStr or by "HH:mm".
        /// </summary>
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn DistColumn;
        private System.Data.DataColumn RunColumn;
        private System.Data.DataColumn ParkColumn;
        private System.Data.DataColumn FuelColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataColumn MotoColumn;
        /// <summary>
        /// Each filter has its own ExtraParameters. PDF is compressed, HTML embeds images and
        /// inserts no hyperlinks, and RTF uses JPEG quality 100.
        /// </summary>
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private System.Data.DataColumn zaprColumn;
        private System.Data.DataColumn slivColumn;
        private System.Data.DataColumn startFuelColumn;
        private System.Data.DataColumn stopFuelColumn;
        private System.Data.DataColumn dopDeviceTimeColumn;
        private System.Data.DataColumn shiftsRelUidColumn;
        /// <summary>
        /// The "shiftsData" table holds the per-shift breakdown rows. Its foreign key points at
        /// Data.shiftsRelUidColumn, and it has no unique constraint, so many shift rows can share
        /// one Data index.
        /// </summary>
        private System.Data.DataTable shiftsDataTable;
        private System.Data.DataColumn shiftRelUidColumn;
        private System.Data.DataColumn shiftNameColumn;
        private System.Data.DataColumn shiftDistColumn;
        private System.Data.DataColumn shiftFuelColumn;
        private System.Data.DataColumn shiftMotoHoursColumn;
        private System.Data.DataColumn shiftRunColumn;
        private System.Data.DataColumn shiftParkColumn;
        private System.Data.DataColumn shiftZaprColumn;
        private System.Data.DataColumn shiftSlivColumn;
        private System.Data.DataColumn shiftStartFuelColumn;
        private System.Data.DataColumn shiftStopFuelColumn;
        private System.Data.DataColumn shiftDopDeviceTimeColumn;
        private System.Data.DataColumn startTimeColumn;
        private System.Data.DataColumn stopTimeColumn;
        private System.Data.DataColumn shiftStartColumn;
        private System.Data.DataColumn shiftStopColumn;
        private System.Data.DataColumn holostMotoColumn;
        private System.Data.DataColumn shiftHolostMotoColumn;
		#endregion
        /// <summary>
        /// Period bounds that are read only in generateReport, where every Objects row gets the
        /// text "dd.MM.yy HH:mm - dd.MM.yy HH:mm".
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        private List<fmShiftDaysReportInfo> data1 = new List<fmShiftDaysReportInfo>();
        private List<fmObject> prev_obj = new List<fmObject>();

        /// <summary>
        /// After construction all three tables exist but are empty until generateReport runs.
        /// </summary>
        public fmShiftsReportForm()
        {
            InitializeComponent();
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fills the report tables from the given objects and per-day data. Rows are appended and
        /// the tables are never cleared here. Passing an object uid already present breaks the
        /// unique constraint on Objects. Any exception goes to fmServer.OnError and stops filling,
        /// so rows added before the failure remain.
        /// </summary>
        public void generateReport(List<fmShiftDaysReportInfo> data, List<fmObject> obj)
        {
            try
            {
                // All Objects rows are added before any Data row, so that Relation1 can find the
                // parent uid.
                for (int i = 0; i < obj.Count; i++)
                {
                    DataRow objRow = objTable.NewRow();
                    objRow[nObjUidColumn] = obj[i].Uid;
                    objRow[nObjectNameColumn] = obj[i].Name;
                    // PrevSinceDate and PrevToDate must be set by the caller beforehand; otherwise
                    // the period shows the default DateTime.
                    objRow[nPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                    // Both paths are read from static fmServer fields on each iteration, so every
                    // object row receives the same company name and logo.
                    String logoPath = fmServer.logoPath;
                    String companyPath = fmServer.companyPath;
                    // The company file and the logo are read again for every object. A missing
                    // file throws, which aborts the whole report.
                    String[] companyLines = File.ReadAllLines(companyPath, Encoding.Default);

                    // This fallback name is used only when the company file has no lines.
                    // Otherwise the first line is the company name.
                    String companyName = "ООО \"Пример-Сервис\"";
                    if (companyLines.Length > 0)
                        companyName = companyLines[0];
                    // Each object row gets its own Image instance from Image.FromFile, which keeps
                    // the logo file open while the image lives.
                    objRow[nCompanyLogoColumn] = Image.FromFile(logoPath); ;
                    objRow[nCompanyNameColumn] = companyName;
                    objTable.Rows.Add(objRow);
                }
                // The index restarts at 0 on every call. Calling twice without clearing dataTable
                // repeats index 0, and the unique constraint throws; the catch then stops filling.
                int index = 0;
                for (int i = 0; i < data.Count; i++)
                {
                    DataRow dayRow = dataTable.NewRow();
                    // objUid must match the uid of an Objects row added above, or the Relation1
                    // foreign key rejects the row. This is why objects are loaded before data.
                    dayRow[ObRelUidColumn] = data[i].objUid;
                    // The cell shows the shift name with the day on a second line, for example
                    // "Смена 1" then "05 марта".
                    dayRow[TimeColumn] = data[i].shiftName + "\r\n" + data[i].day.ToString("dd MMMM");
                    // These columns are typed double, so the assigned values must convert to
                    // double or Rows.Add fails.
                    dayRow[DistColumn] = data[i].dist;
                    dayRow[FuelColumn] = data[i].fuel;
                    dayRow[startFuelColumn] = data[i].start_fuel;
                    dayRow[stopFuelColumn] = data[i].stop_fuel;
                    // Every duration cell goes through timeSpanToStr, so day rows and shift rows
                    // share one text format.
                    dayRow[MotoColumn] = timeSpanToStr(data[i].motohours);

                    // Idle engine time is engine hours minus driving time, clamped at zero. For
                    // example, 5:00 engine hours with 3:00 driving gives 2:00 idle. When driving
                    // exceeds engine hours, 0:00 is shown rather than a negative value.
                    TimeSpan idleTime = data[i].motohours - data[i].run_time;

                    // A negative result appears when run_time exceeds motohours; the comparison is
                    // against a zero TimeSpan.
                    if (idleTime < new TimeSpan(0, 0, 0))
                    idleTime = new TimeSpan(0, 0, 0);

                    dayRow[holostMotoColumn] = timeSpanToStr(idleTime);
                    dayRow[RunColumn] = timeSpanToStr(data[i].run_time);
                    dayRow[ParkColumn] = timeSpanToStr(data[i].park_time);
                    dayRow[zaprColumn] = data[i].zapr;
                    dayRow[slivColumn] = data[i].sliv;

                    dayRow[startFuelColumn] = data[i].start_fuel;
                    dayRow[stopFuelColumn] = data[i].stop_fuel;

                    // Only the clock time is kept. The date part of startRunTime and stopRunTime
                    // is dropped from the cell.
                    dayRow[startTimeColumn] = data[i].startRunTime.ToString("HH:mm");
                    dayRow[stopTimeColumn] = data[i].stopRunTime.ToString("HH:mm");

                    // dopDevice_time holds hours as a double. For example, 1.5 becomes 01:30.
                    dayRow[dopDeviceTimeColumn] = timeSpanToStr(TimeSpan.FromHours(data[i].dopDevice_time));

                    // This index is the key that links a Data row to its shiftsData rows through
                    // Relation2. The Data table holds it under a unique constraint. It must
                    // advance once per data item, whether or not that item has shifts.
                    dayRow[shiftsRelUidColumn] = index;
                    dataTable.Rows.Add(dayRow);
                    // An item with an empty shifts list still gets its Data row and still uses up
                    // one index value.
                    for (int j1 = 0; j1 < data[i].shifts.Count; j1++)
                    {
                        DataRow shiftRow = shiftsDataTable.NewRow();
                        // Each shift row carries the index of the Data row just added. The Data
                        // row must be added before its shift rows, or the foreign key constraint
                        // on shiftsData rejects them.
                        shiftRow[shiftRelUidColumn] = index;
                        // Each shift row mirrors the day row's fields, using the values from that
                        // one shift entry.
                        shiftRow[shiftNameColumn] = data[i].shifts[j1].shiftName;
                        shiftRow[shiftDistColumn] = data[i].shifts[j1].dist;
                        shiftRow[shiftFuelColumn] = data[i].shifts[j1].fuel;
                        shiftRow[shiftStartFuelColumn] = data[i].shifts[j1].start_fuel;
                        shiftRow[shiftStopFuelColumn] = data[i].shifts[j1].stop_fuel;
                        shiftRow[shiftMotoHoursColumn] = timeSpanToStr(data[i].shifts[j1].motohours);
                        // Same idle calculation as for the day row: per-shift engine hours minus
                        // driving time, clamped at zero.
                        TimeSpan shiftIdleTime = data[i].shifts[j1].motohours - data[i].shifts[j1].run_time;
                        if (shiftIdleTime < new TimeSpan(0, 0, 0))
                            shiftIdleTime = new TimeSpan(0, 0, 0);
                        shiftRow[shiftHolostMotoColumn] = timeSpanToStr(shiftIdleTime);
                        shiftRow[shiftRunColumn] = timeSpanToStr(data[i].shifts[j1].run_time);
                        shiftRow[shiftParkColumn] = timeSpanToStr(data[i].shifts[j1].park_time);
                        shiftRow[shiftZaprColumn] = data[i].shifts[j1].zapr;
                        shiftRow[shiftSlivColumn] = data[i].shifts[j1].sliv;
                        shiftRow[shiftStartColumn] = data[i].shifts[j1].startRunTime.ToString("HH:mm");
                        shiftRow[shiftStopColumn] = data[i].shifts[j1].stopRunTime.ToString("HH:mm");
                        // Converts the double dopDevice_time from hours, as the day row does. For
                        // example, 0.25 becomes 00:15.
                        shiftRow[shiftDopDeviceTimeColumn] = timeSpanToStr(TimeSpan.FromHours(data[i].shifts[j1].dopDevice_time));
                        shiftsDataTable.Rows.Add(shiftRow);
                    }
                    // The index advances only after the Data row and all of its shift rows are
                    // added, so the next item gets a fresh key.
                    index++;
                }
            }
            catch (Exception ex) { fmServer.OnError(ex); }
        }

		
        /// <summary>
        /// Setting Checked on a child raises AfterCheck again for that child. Because the child is
        /// at level 1, that nested call changes nothing and cannot recurse further.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only a top-level node pushes its check state to its children. Child nodes raise this
            // event too, but they have no effect below them.
            if (e.Node.Level == 0)
            {
                // Only direct children follow the parent. Deeper descendants keep their own state.
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Turns a TimeSpan into "days д hh:mm" by turning the day separator into "д " and cutting
        /// off the trailing ":ss". For example, 1.02:30:00 becomes "1д 02:30", and 05:10:00 becomes
        /// "05:10". If the string cannot be cut, the raw TimeSpan text is returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            // The raw TimeSpan text is kept as the fallback in case the cutting step throws.
            string  res = ts.ToString();
            try
            {
                // Fractional seconds are truncated first; otherwise the text would carry a second
                // '.' and a tail of digits. For example, 02:30:45.7 becomes 02:30:45, then 02:30.
                // A negative value keeps its sign, so -1.02:00:00 becomes "-1д 02:00".
                string formatted = new TimeSpan(ts.Ticks - ts.Ticks % TimeSpan.TicksPerSecond).ToString().Replace(".", "д ");
                formatted = formatted.Remove(formatted.Length - 3);
                res = formatted;
            }
            catch (Exception ex) { fmServer.OnError(ex); }
            return res;
        }

        /// <summary>
        /// Registers custom TextBox adapters for the PDF, Excel, HTML and RTF filters when the form
        /// loads. The CSV and EMF filters get none.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Inherit event handlers.
            base.OnLoad(e);
            // Set up adapters registration.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxPdfAdapter));
            // RegisterAdapter is called on the filter types, not on this form's instances. The
            // registration therefore applies to every filter of that type and runs again on each
            // load.
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxWordAdapter));
        }

        /// <summary>
        /// Renders the report and writes it using the filter chosen by repType, which is matched
        /// case-insensitively. The matching extension is appended to filename, so the caller gets
        /// back the full path. For an unknown type, filename is left unchanged and no file is
        /// written. "excel" uses the .xls filter, not the ExcelXml one.
        /// </summary>
        public void exportReport(ref string filename, string repType)
        {
            // The extension is added before Export runs, so if writing throws, filename still
            // returns with its extension and the error goes to fmServer.OnError.
            try
            {
                // Logs the path as received, before any extension is added.
                fmServer.debugLog(filename);
                // Rendering uses whatever dataSet1 holds at this moment, so generateReport must
                // run first for the export to contain data.
                PerpetuumSoft.Reporting.DOM.Document doc = inlineReportSlot1.RenderDocument();
                // A null document only logs a message and returns without writing a file, so
                // filename keeps no extension.
                if (doc == null) 
                { 
                    fmServer.debugLog("null document!!!"); 
                    return;
                }
                // ToLower uses the current culture. A null repType throws here, the exception is
                // caught, and filename stays unchanged.
                switch (repType.ToLower())
                {
                    case "pdf":
                        filename = filename + ".pdf";
                        pdfExportFilter1.Export(doc, filename, false);
                        break;
                    case "excel":
                        filename = filename + ".xls";
                        excelExportFilter1.Export(doc, filename, false);
                        break;
                    case "rtf":
                        filename = filename + ".rtf";
                        rtfExportFilter1.Export(doc, filename, false);
                        break;
                    case "html":
                        filename = filename + ".html";
                        htmlExportFilter1.Export(doc, filename, false);
                        break;
                    case "csv":
                        filename = filename + ".csv";
                        csvExportFilter1.Export(doc, filename, false);
                        break;
                    case "emf":
                        filename = filename + ".emf";
                        emfExportFilter1.Export(doc, filename, false);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex) { fmServer.OnError(ex); }
        }
    }
}
