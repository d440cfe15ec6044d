using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaTor
{
    partial class fmDriversIdentReportForm : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Data.DataSet dataSet1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private DataTable objDataTable;
        private DataColumn objRelToObjUidColumn;
        private DataColumn routeNameColumn;
        private DataColumn routeObjectColumn;
        private DataColumn routeLeaveTimeColumn;
        private DataColumn routeLeavePlanTimeColumn;
        private DataColumn routeArriveTimeColumn;
        private DataColumn routeArrivePlanTimeColumn;
        private DataColumn routeLeaveDeltaColumn;
        private DataColumn routeArriveDeltaColumn;
        private DataColumn routeArriveColorColumn;
        private DataColumn routeLeaveColorColumn;
        private DataColumn routeDirColumn;
        private DataColumn routeUidColumn;
        private DataTable objectsTable;
        private DataColumn objUidColumn;
        private DataColumn objNameColumn;
        private DataTable compDataTable;
        private DataColumn compNameColumn;
        private DataColumn compPeriodColumn;
        private DataColumn compLogoColumn;
        private DataTable routeIdentTable;
        private DataColumn objToRouteIdentRelUidColumn;
        private DataColumn routeIdentTimeColumn;
        private DataColumn routeIdentAddressColumn;
        private DataTable otherIdentTable;
        private DataColumn otherToObjRelUidColumn;
        private DataColumn otherObjColumn;
        private DataColumn otherTimeColumn;
        private DataColumn otherAddressColumn;
        private Button selOhrbutton;
        private Button selCondbutton;
        private Button SelCleanbutton;
        private Button delOhrbutton;
        private Button delCondbutton;
        private Button delCleanbutton;

        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        List<FM_Library.fmObject> prev_obj = new List<FM_Library.fmObject>();


        private FM_Library.fmObjectGroupsGroup Groups;

        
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmDriversIdentReportForm));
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
            this.routeNameColumn = new System.Data.DataColumn();
            this.routeObjectColumn = new System.Data.DataColumn();
            this.routeLeaveTimeColumn = new System.Data.DataColumn();
            this.routeLeavePlanTimeColumn = new System.Data.DataColumn();
            this.routeArriveTimeColumn = new System.Data.DataColumn();
            this.routeArrivePlanTimeColumn = new System.Data.DataColumn();
            this.routeLeaveDeltaColumn = new System.Data.DataColumn();
            this.routeArriveDeltaColumn = new System.Data.DataColumn();
            this.routeArriveColorColumn = new System.Data.DataColumn();
            this.routeLeaveColorColumn = new System.Data.DataColumn();
            this.routeDirColumn = new System.Data.DataColumn();
            this.routeUidColumn = new System.Data.DataColumn();
            this.objectsTable = new System.Data.DataTable();
            this.objUidColumn = new System.Data.DataColumn();
            this.objNameColumn = new System.Data.DataColumn();
            this.compDataTable = new System.Data.DataTable();
            this.compNameColumn = new System.Data.DataColumn();
            this.compPeriodColumn = new System.Data.DataColumn();
            this.routeIdentTable = new System.Data.DataTable();
            this.objToRouteIdentRelUidColumn = new System.Data.DataColumn();
            this.routeIdentTimeColumn = new System.Data.DataColumn();
            this.routeIdentAddressColumn = new System.Data.DataColumn();
            this.otherIdentTable = new System.Data.DataTable();
            this.otherToObjRelUidColumn = new System.Data.DataColumn();
            this.otherObjColumn = new System.Data.DataColumn();
            this.otherTimeColumn = new System.Data.DataColumn();
            this.otherAddressColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.selOhrbutton = new System.Windows.Forms.Button();
            this.selCondbutton = new System.Windows.Forms.Button();
            this.SelCleanbutton = new System.Windows.Forms.Button();
            this.delOhrbutton = new System.Windows.Forms.Button();
            this.delCondbutton = new System.Windows.Forms.Button();
            this.delCleanbutton = new System.Windows.Forms.Button();
            this.compLogoColumn = new System.Data.DataColumn();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objectsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.routeIdentTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.otherIdentTable)).BeginInit();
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
            this.reportViewer1.Size = new System.Drawing.Size(624, 586);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REG-KEY-PLACEHOLDER}";
            this.reportViewer1.TabIndex = 15;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Structure;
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
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 586);
            this.tableLayoutPanel1.TabIndex = 14;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 143);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(221, 440);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.selOhrbutton, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.selCondbutton, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.SelCleanbutton, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.delOhrbutton, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.delCondbutton, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.delCleanbutton, 1, 4);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 5;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(221, 134);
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
            this.reportManager.StringRegKey = "{REG-KEY-PLACEHOLDER}";
            this.reportManager.HyperlinkClick += new PerpetuumSoft.Reporting.Components.HyperlinkEventHandler(this.reportManager_HyperlinkClick);
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "Objects", "objDataTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "objRelToObjUidColumn"}, false),
            new System.Data.DataRelation("Relation3", "Objects", "otherIdentTable", new string[] {
                        "objUidColumn"}, new string[] {
                        "otherToObjRelUidColumn"}, false),
            new System.Data.DataRelation("Relation2", "objDataTable", "routeIdentTable", new string[] {
                        "routeUidColumn"}, new string[] {
                        "objToRouteIdentRelUidColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.objDataTable,
            this.objectsTable,
            this.compDataTable,
            this.routeIdentTable,
            this.otherIdentTable});
            // 
            // objDataTable
            // 
            this.objDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.objRelToObjUidColumn,
            this.routeNameColumn,
            this.routeObjectColumn,
            this.routeLeaveTimeColumn,
            this.routeLeavePlanTimeColumn,
            this.routeArriveTimeColumn,
            this.routeArrivePlanTimeColumn,
            this.routeLeaveDeltaColumn,
            this.routeArriveDeltaColumn,
            this.routeArriveColorColumn,
            this.routeLeaveColorColumn,
            this.routeDirColumn,
            this.routeUidColumn});
            this.objDataTable.TableName = "objDataTable";
            // 
            // objRelToObjUidColumn
            // 
            this.objRelToObjUidColumn.ColumnName = "objRelToObjUidColumn";
            this.objRelToObjUidColumn.DataType = typeof(long);
            // 
            // routeNameColumn
            // 
            this.routeNameColumn.ColumnName = "routeNameColumn";
            // 
            // routeObjectColumn
            // 
            this.routeObjectColumn.ColumnName = "routeObjectColumn";
            // 
            // routeLeaveTimeColumn
            // 
            this.routeLeaveTimeColumn.ColumnName = "routeLeaveTimeColumn";
            // 
            // routeLeavePlanTimeColumn
            // 
            this.routeLeavePlanTimeColumn.ColumnName = "routeLeavePlanTimeColumn";
            // 
            // routeArriveTimeColumn
            // 
            this.routeArriveTimeColumn.ColumnName = "routeArriveTimeColumn";
            // 
            // routeArrivePlanTimeColumn
            // 
            this.routeArrivePlanTimeColumn.ColumnName = "routeArrivePlanTimeColumn";
            // 
            // routeLeaveDeltaColumn
            // 
            this.routeLeaveDeltaColumn.ColumnName = "routeLeaveDeltaColumn";
            // 
            // routeArriveDeltaColumn
            // 
            this.routeArriveDeltaColumn.ColumnName = "routeArriveDeltaColumn";
            // 
            // routeArriveColorColumn
            // 
            this.routeArriveColorColumn.ColumnName = "routeArriveColorColumn";
            // 
            // routeLeaveColorColumn
            // 
            this.routeLeaveColorColumn.ColumnName = "routeLeaveColorColumn";
            // 
            // routeDirColumn
            // 
            this.routeDirColumn.ColumnName = "routeDirColumn";
            // 
            // routeUidColumn
            // 
            this.routeUidColumn.ColumnName = "routeUidColumn";
            this.routeUidColumn.DataType = typeof(long);
            // 
            // objectsTable
            // 
            this.objectsTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.objUidColumn,
            this.objNameColumn});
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
            this.compLogoColumn,
            this.compNameColumn,
            this.compPeriodColumn});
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
            // routeIdentTable
            // 
            this.routeIdentTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.objToRouteIdentRelUidColumn,
            this.routeIdentTimeColumn,
            this.routeIdentAddressColumn});
            this.routeIdentTable.TableName = "routeIdentTable";
            // 
            // objToRouteIdentRelUidColumn
            // 
            this.objToRouteIdentRelUidColumn.ColumnName = "objToRouteIdentRelUidColumn";
            this.objToRouteIdentRelUidColumn.DataType = typeof(long);
            // 
            // routeIdentTimeColumn
            // 
            this.routeIdentTimeColumn.ColumnName = "routeIdentTimeColumn";
            // 
            // routeIdentAddressColumn
            // 
            this.routeIdentAddressColumn.ColumnName = "routeIdentAddressColumn";
            // 
            // otherIdentTable
            // 
            this.otherIdentTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.otherToObjRelUidColumn,
            this.otherObjColumn,
            this.otherTimeColumn,
            this.otherAddressColumn});
            this.otherIdentTable.TableName = "otherIdentTable";
            // 
            // otherToObjRelUidColumn
            // 
            this.otherToObjRelUidColumn.ColumnName = "otherToObjRelUidColumn";
            this.otherToObjRelUidColumn.DataType = typeof(long);
            // 
            // otherObjColumn
            // 
            this.otherObjColumn.ColumnName = "otherObjColumn";
            // 
            // otherTimeColumn
            // 
            this.otherTimeColumn.ColumnName = "otherTimeColumn";
            // 
            // otherAddressColumn
            // 
            this.otherAddressColumn.ColumnName = "otherAddressColumn";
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Standard;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Gif;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // selOhrbutton
            // 
            this.selOhrbutton.Location = new System.Drawing.Point(3, 51);
            this.selOhrbutton.Name = "selOhrbutton";
            this.selOhrbutton.Size = new System.Drawing.Size(132, 23);
            this.selOhrbutton.TabIndex = 7;
            this.selOhrbutton.Text = "Выбрать Охранников";
            this.selOhrbutton.UseVisualStyleBackColor = true;
            this.selOhrbutton.Click += new System.EventHandler(this.selOhrbutton_Click);
            // 
            // selCondbutton
            // 
            this.selCondbutton.Location = new System.Drawing.Point(3, 80);
            this.selCondbutton.Name = "selCondbutton";
            this.selCondbutton.Size = new System.Drawing.Size(132, 23);
            this.selCondbutton.TabIndex = 7;
            this.selCondbutton.Text = "Выбрать Кондукторов";
            this.selCondbutton.UseVisualStyleBackColor = true;
            this.selCondbutton.Click += new System.EventHandler(this.selCondbutton_Click);
            // 
            // SelCleanbutton
            // 
            this.SelCleanbutton.Location = new System.Drawing.Point(3, 109);
            this.SelCleanbutton.Name = "SelCleanbutton";
            this.SelCleanbutton.Size = new System.Drawing.Size(132, 23);
            this.SelCleanbutton.TabIndex = 7;
            this.SelCleanbutton.Text = "Выбрать Уборщиц";
            this.SelCleanbutton.UseVisualStyleBackColor = true;
            this.SelCleanbutton.Click += new System.EventHandler(this.SelCleanbutton_Click);
            // 
            // delOhrbutton
            // 
            this.delOhrbutton.Location = new System.Drawing.Point(141, 51);
            this.delOhrbutton.Name = "delOhrbutton";
            this.delOhrbutton.Size = new System.Drawing.Size(75, 23);
            this.delOhrbutton.TabIndex = 8;
            this.delOhrbutton.Text = "Убрать";
            this.delOhrbutton.UseVisualStyleBackColor = true;
            this.delOhrbutton.Click += new System.EventHandler(this.delOhrbutton_Click);
            // 
            // delCondbutton
            // 
            this.delCondbutton.Location = new System.Drawing.Point(141, 80);
            this.delCondbutton.Name = "delCondbutton";
            this.delCondbutton.Size = new System.Drawing.Size(75, 23);
            this.delCondbutton.TabIndex = 8;
            this.delCondbutton.Text = "Убрать";
            this.delCondbutton.UseVisualStyleBackColor = true;
            this.delCondbutton.Click += new System.EventHandler(this.delCondbutton_Click);
            // 
            // delCleanbutton
            // 
            this.delCleanbutton.Location = new System.Drawing.Point(141, 109);
            this.delCleanbutton.Name = "delCleanbutton";
            this.delCleanbutton.Size = new System.Drawing.Size(75, 23);
            this.delCleanbutton.TabIndex = 8;
            this.delCleanbutton.Text = "Убрать";
            this.delCleanbutton.UseVisualStyleBackColor = true;
            this.delCleanbutton.Click += new System.EventHandler(this.delCleanbutton_Click);
            // 
            // compLogoColumn
            // 
            this.compLogoColumn.ColumnName = "compLogoColumn";
            this.compLogoColumn.DataType = typeof(object);
            // 
            // fmDriversIdentReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(851, 586);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmDriversIdentReportForm";
            this.Text = "Отчет по идентификации сотрудников";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objectsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.routeIdentTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.otherIdentTable)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

       
    }
}
