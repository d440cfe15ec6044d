/*
 * Builds and exports a per-object distance report over a date period. A caller sets PrevSinceDate
 * and PrevToDate, then passes generateReport a Hashtable of day-record lists keyed by object Uid,
 * plus the objects to include. generateReport fills the Objects and Data tables of dataSet1, which
 * reportManager exposes to the report layout as "Base". It also edits band visibility inside the
 * layout stored in inlineReportSlot1, following SplitCheckBox and PrintCheckBox. exportReport
 * later renders that same slot and writes it in the chosen format, using the TextBox adapters that
 * OnLoad registers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FM_Library;
using System.Collections;
using PerpetuumSoft.Reporting.Export;
using ZenlaTor;
using System.IO;


namespace ZenlaTor
{
    public class fmNewDistReportForm : Form
    {
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        /// <summary>
        /// Holds inlineReportSlot1 and publishes dataSet1 to the report under the data source name
        /// "Base". Its HyperlinkClick events go to reportManager_HyperlinkClick.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        /// <summary>
        /// Parent table named "Objects". It holds one row per reported object, with header data and
        /// the totals written after that object's days are summed. nObjUidColumn is unique.
        /// </summary>
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        /// <summary>
        /// Child table named "Data". It holds one row per day of an object, linked to its Objects
        /// row by ObRelUidColumn through Relation1.
        /// </summary>
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn DistColumn;
        private System.Data.DataColumn RunColumn;
        private System.Data.DataColumn StopColumn;
        private System.Data.DataColumn SpeedColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nCompanyLogoColumn;
        /// <summary>
        /// Holds the report layout, read from the form's resources at start-up. generateReport
        /// saves edited copies back into it, so band visibility set by one run is still in place
        /// for the viewer, for exportReport and for the next run.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private System.Data.DataColumn nTotalDistColumn1;
        private System.Data.DataColumn nTotalRunColumn;
        private System.Data.DataColumn nTotalStopColumn;
        private System.Data.DataColumn nTotalSpeedColumn;
        private System.Data.DataColumn nStartRunColumn;
        private System.Data.DataColumn nStopRunColumn;
        private System.Data.DataColumn StopRunColumn;
        private System.Data.DataColumn StartRunColumn;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        /// <summary>
        /// Public, so code outside the form can set it. When it is checked, generateReport makes
        /// the per-day "data" band visible.
        /// </summary>
        public System.Windows.Forms.CheckBox SplitCheckBox;
        private System.Data.DataColumn nPrintColumn;
        private System.Data.DataColumn VisiblePrintColumn;
        /// <summary>
        /// When unchecked, generateReport hides the "map" band and writes 0 to VisiblePrintColumn
        /// for every object.
        /// </summary>
        private System.Windows.Forms.CheckBox PrintCheckBox;
        private System.Data.DataColumn nTotalFuelColumn;
        private System.Data.DataColumn FuelColumn;
        private System.Data.DataColumn maxSpeedColumn;
        private System.Data.DataColumn totalMaxSpeedColumn;

        private IContainer components = null;

        int period = 50;
        int max_range = 200;
        int epsilon = 5;

        /// <summary>
        /// Start of the reported period, set by the caller before generateReport. Together with
        /// PrevToDate it is printed on each object's header as "dd.MM.yy HH:mm - dd.MM.yy HH:mm".
        /// </summary>
        public DateTime PrevSinceDate;
        public DateTime PrevToDate;
        Hashtable data1 = new Hashtable();
        List<fmObject> prev_obj = new List<fmObject>();

        public fmNewDistReportForm()
        {
            
            InitializeComponent();

        }

        private void fmNewDistReportForm_Load(object sender, EventArgs e)
        {
            

        }

        /// <summary>
        /// The custom TextBox adapters are registered here, before any export can run. PDF, Excel,
        /// HTML and RTF output then render text boxes through them. EMF and CSV get no adapter
        /// here.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The base call comes first, so Load handlers run before the adapters are registered.
            // The adapters only matter once an export runs.
            base.OnLoad(e);
            // RegisterAdapter is called on the filter classes, not on this form's filter fields.
            // It runs again each time a form of this kind loads.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxPdfAdapter));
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
        /// Compares the two lists as sets of Uid, ignoring order. Duplicates count, so {1,1,2} and
        /// {1,2,2} differ. Lists of different length return false before any sorting.
        /// </summary>
        bool equalsObjectsList(List<fmObject> list1, List<fmObject> list2)
        {
            List<long> uids1 = new List<long>();
            List<long> uids2 = new List<long>();
            if (list1.Count != list2.Count) return false;
            for (int i = 0; i < list1.Count; i++)
            {
                uids1.Add(list1[i].Uid);
                uids2.Add(list2[i].Uid);
            }
            // Sorting both Uid lists makes the check independent of order: {3,1} and {1,3} both
            // become {1,3} and compare equal.
            uids1.Sort();
            uids2.Sort();
            bool equal = true;
            for (int i = 0; i < uids1.Count; i++)
            {
                // Both lists have the same length here, so index i is valid in both. The first
                // differing Uid ends the loop.
                if (uids1[i] != uids2[i])
                {
                    equal = false;
                    break;
                }
            }
            return equal;
        }

        /// <summary>
        /// Formats a TimeSpan as days plus hours and minutes. For example, 1.02:30:15 becomes "1д
        /// 02:30": the day separator is replaced and the trailing ":ss" is dropped. If this fails,
        /// the error is reported and the plain ToString() text is returned.
        /// </summary>
        String timeSpanToStr(TimeSpan ts)
        {
            // The unformatted text is set first so the catch can still return a usable value.
            String ret = ts.ToString();
            try
            {
                String formatted = ts.ToString().Replace(".", "д ");
                // A span under one day has no day part to replace, so 02:30:15 just loses its
                // seconds and becomes 02:30. A negative span such as -1.02:30:15 becomes "-1д
                // 02:30".
                formatted = formatted.Remove(formatted.Length - 3, 3);
                ret = formatted;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return ret;
        }
        #region Component Designer generated code

        /// <summary>
        /// The components container owns the report manager, the slot and all seven export filters,
        /// so disposing it releases them together with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
       #endregion

        /// <summary>
        /// Builds the controls and the data schema. Objects has 15 columns and Data has 10. Columns
        /// with no DataType set are strings, and VisiblePrintColumn defaults to 0. Relation1 links
        /// nObjUidColumn to ObRelUidColumn, and its separate ForeignKeyConstraint uses Rule.None,
        /// so parent changes do not cascade. Because of that constraint, a Data row needs its
        /// Objects row to exist first. The layout text is read from the resources into
        /// inlineReportSlot1, which is also reportViewer1's Source.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewDistReportForm));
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
            this.CreateButton = new System.Windows.Forms.Button();
            this.SplitCheckBox = new System.Windows.Forms.CheckBox();
            this.PrintCheckBox = new System.Windows.Forms.CheckBox();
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
            this.nPrintColumn = new System.Data.DataColumn();
            this.VisiblePrintColumn = new System.Data.DataColumn();
            this.nTotalFuelColumn = new System.Data.DataColumn();
            this.totalMaxSpeedColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.TimeColumn = new System.Data.DataColumn();
            this.DistColumn = new System.Data.DataColumn();
            this.RunColumn = new System.Data.DataColumn();
            this.StopColumn = new System.Data.DataColumn();
            this.SpeedColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.StopRunColumn = new System.Data.DataColumn();
            this.StartRunColumn = new System.Data.DataColumn();
            this.FuelColumn = new System.Data.DataColumn();
            this.maxSpeedColumn = new System.Data.DataColumn();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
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
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 227F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 85F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 424);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 88);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(221, 333);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.SplitCheckBox, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.PrintCheckBox, 0, 2);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 13F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(221, 79);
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
            // SplitCheckBox
            // 
            this.SplitCheckBox.AutoSize = true;
            this.SplitCheckBox.Location = new System.Drawing.Point(3, 33);
            this.SplitCheckBox.Name = "SplitCheckBox";
            this.SplitCheckBox.Size = new System.Drawing.Size(112, 16);
            this.SplitCheckBox.TabIndex = 7;
            this.SplitCheckBox.Text = "Разбить по дням";
            this.SplitCheckBox.UseVisualStyleBackColor = true;
            // 
            // PrintCheckBox
            // 
            this.PrintCheckBox.AutoSize = true;
            this.PrintCheckBox.Location = new System.Drawing.Point(3, 55);
            this.PrintCheckBox.Name = "PrintCheckBox";
            this.PrintCheckBox.Size = new System.Drawing.Size(106, 17);
            this.PrintCheckBox.TabIndex = 8;
            this.PrintCheckBox.Text = "Показать карту";
            this.PrintCheckBox.UseVisualStyleBackColor = true;
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "<REPORTING_REGISTRATION_KEY>";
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
            this.nStartRunColumn,
            this.nStopRunColumn,
            this.nPrintColumn,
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
            // nPrintColumn
            // 
            this.nPrintColumn.ColumnName = "nPrintColumn";
            this.nPrintColumn.DataType = typeof(object);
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
            this.DistColumn,
            this.RunColumn,
            this.StopColumn,
            this.SpeedColumn,
            this.ObRelUidColumn,
            this.StopRunColumn,
            this.StartRunColumn,
            this.FuelColumn,
            this.maxSpeedColumn});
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
            // StopRunColumn
            // 
            this.StopRunColumn.ColumnName = "StopRunColumn";
            // 
            // StartRunColumn
            // 
            this.StartRunColumn.ColumnName = "StartRunColumn";
            // 
            // FuelColumn
            // 
            this.FuelColumn.ColumnName = "FuelColumn";
            this.FuelColumn.DataType = typeof(double);
            // 
            // maxSpeedColumn
            // 
            this.maxSpeedColumn.ColumnName = "maxSpeedColumn";
            this.maxSpeedColumn.DataType = typeof(double);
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
            this.reportViewer1.Size = new System.Drawing.Size(546, 424);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "<REPORTING_REGISTRATION_KEY>";
            this.reportViewer1.TabIndex = 8;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.WholeReport;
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Tables;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.PNG;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // fmNewDistReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(773, 424);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmNewDistReportForm";
            this.Text = "Отчет по пробегу";
            this.Load += new System.EventHandler(this.fmNewDistReportForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            this.ResumeLayout(false);

        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Fills the Objects and Data tables that the report binds to. The two are linked through
        /// Relation1, which joins nObjUidColumn to ObRelUidColumn. Any exception is reported and
        /// ends the whole fill, so objects after the failing one get no rows.
        /// </summary>
        public void generateReport(Hashtable data, List<fmObject> obj)
        {

            try
            {
                // Rows of an earlier run are dropped, so a second run does not repeat an object.
                dataSet1.Clear();
                // The report document is loaded, edited and saved back into the slot, so the
                // "data" band in the stored layout follows the split setting of this run.
                {
                    // A layout without a "data" band is not guarded the way the "map" band is. The
                    // failure reaches the outer catch, and no rows are filled.
                    PerpetuumSoft.Reporting.DOM.Document document = inlineReportSlot1.LoadReport();
                    PerpetuumSoft.Reporting.DOM.Detail detail = (PerpetuumSoft.Reporting.DOM.Detail)document.ControlByName("data");
                    detail.Visible = SplitCheckBox.Checked;
                    inlineReportSlot1.SaveReport(document);
                }

                // The inner catch makes a layout without a "map" band skip this step rather than
                // abort the report.
                try
                {
                    if (!PrintCheckBox.Checked)
                    {
                        // The layout is loaded again, so this edit starts from the copy just saved
                        // with the "data" band setting.
                        PerpetuumSoft.Reporting.DOM.Document document = inlineReportSlot1.LoadReport();
                        PerpetuumSoft.Reporting.DOM.Detail detail = (PerpetuumSoft.Reporting.DOM.Detail)document.ControlByName("map");
                        detail.Visible = false;
                        inlineReportSlot1.SaveReport(document);
                    }
                }
                catch { }
                

                for (int j = 0; j < obj.Count; j++)
                {
                    // The Hashtable lookup uses the boxed long Uid, so the keys in data must be
                    // long values too. A stored value of another type throws InvalidCastException
                    // and ends the fill.
                    List<DistanceDayReportClass> week =
                        (List<DistanceDayReportClass>)data[obj[j].Uid];

                    // An object with no entry in data gets no row at all and does not appear in
                    // the report.
                    if (week == null)
                        continue;

                    TimeSpan dayLenght = new TimeSpan(24, 0, 0);
                    DataRow objRow = objTable.NewRow();
                    objRow[nObjUidColumn] = obj[j].Uid;
                    objRow[nObjectNameColumn] = obj[j].Name;
                    objRow[VisiblePrintColumn] = 1;
                    // VisiblePrintColumn mirrors PrintCheckBox for each object: 1 when it is
                    // checked and 0 otherwise.
                    if (!PrintCheckBox.Checked) objRow[VisiblePrintColumn] = 0;

                    objRow[nPeriodColumn] =
                        String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                    // Both paths come from fmServer. A missing logo or company file throws, and
                    // the outer catch then stops the fill for this object and all later ones.
                    String logoPath = fmServer.logoPath;

                    String companyPath = fmServer.companyPath;

                    // The company file is read once per object. Its first line is the header name,
                    // and the fixed default name is kept when the file is empty.
                    String[] companyLines = File.ReadAllLines(companyPath, Encoding.Default);

                    String companyName = "ООО \"Пример\"";

                    if (companyLines.Length > 0) companyName = companyLines[0];

                    // Image.FromFile loads a separate Image for every object's row.
                    objRow[nCompanyLogoColumn] = Image.FromFile(logoPath);
                    objRow[nCompanyNameColumn] = companyName;

                    // objTable has a unique constraint on nObjUidColumn. The same Uid appearing
                    // twice in obj throws here, and the outer catch then stops the fill. From this
                    // point, Rows[Count - 1] is the row just added.
                    objTable.Rows.Add(objRow);
                    long obUid = obj[j].Uid;

                    double totalDist = 0;
                    TimeSpan totalRun = new TimeSpan(0);
                    TimeSpan totalStop = new TimeSpan(0);
                    double totalSpeed = 0;
                    double totalFuel = 0;
                    double maxSpeedVal = 0;
                    // DateTime.MinValue means "not seen yet" for both bounds, which matches how
                    // the day records mark a missing start or stop.
                    DateTime MinTime = DateTime.MinValue;
                    DateTime MaxTime = DateTime.MinValue;
                    DataRow newRow;
                    
                    for (int i = 0; i < week.Count; i++)
                    {

                        newRow = dataTable.NewRow();
                        newRow[ObRelUidColumn] = obUid;
                        // ToShortDateString uses the current culture, so the day text follows the
                        // machine's date format.
                        newRow[TimeColumn] = week[i].Day.ToShortDateString();
                        // Run and parking times are stored as text from timeSpanToStr, not as
                        // TimeSpan values.
                        newRow[RunColumn] = timeSpanToStr(week[i].RunTime);
                        // DateTime.MinValue marks a day with no movement, so these cells are left
                        // empty.
                        if (week[i].StartRunTime != DateTime.MinValue)
                            newRow[StartRunColumn] = week[i].StartRunTime.ToString("HH:mm");
                        if (week[i].StopRunTime != DateTime.MinValue)
                            newRow[StopRunColumn] = week[i].StopRunTime.ToString("HH:mm");

                        newRow[StopColumn] = timeSpanToStr(week[i].ParkingTime);

                        // Distance is divided by 1000 both for the daily cell and for the running
                        // total, so the total stays in the same unit as the daily rows.
                        newRow[DistColumn] = week[i].Distance / 1000;
                        // Average speed and fuel are copied from each day unchanged.
                        newRow[SpeedColumn] = week[i].AvgSpeed;
                        newRow[FuelColumn] = week[i].NormFuel;
                        // maxSpeed is read inside its own try, so a failure there leaves only that
                        // cell empty instead of dropping the day.
                        try
                        {
                            newRow[maxSpeedColumn] = week[i].maxSpeed;
                        }
                        catch { }
                        dataTable.Rows.Add(newRow);

                        totalDist += week[i].Distance / 1000;
                        totalRun += week[i].RunTime;
                        totalStop += week[i].ParkingTime;
                        totalSpeed += week[i].AvgSpeed;
                        totalFuel += week[i].NormFuel;
                        try
                        {
                            // maxSpeedVal starts at 0, so it ends as the largest daily maxSpeed,
                            // or 0 when no day is larger. Daily values of 63, 81 and 70 give 81.
                            maxSpeedVal = Math.Max(maxSpeedVal, week[i].maxSpeed);
                        }
                        catch { }
                        // MinTime takes the first day's start that is set, and MaxTime takes the
                        // last day's stop that is set. Both rely on week being in day order.
                        if (MinTime == DateTime.MinValue && week[i].StartRunTime != DateTime.MinValue)
                            MinTime = week[i].StartRunTime;
                        if (week[i].StopRunTime != DateTime.MinValue)
                            MaxTime = week[i].StopRunTime;
                    }
                    // Totals are written into the Objects row after all its days are read, because
                    // only then are the sums known.
                    objTable.Rows[objTable.Rows.Count - 1][nTotalDistColumn1] = totalDist;
                    objTable.Rows[objTable.Rows.Count - 1][nTotalRunColumn] = timeSpanToStr(totalRun);
                    objTable.Rows[objTable.Rows.Count - 1][nTotalStopColumn] = timeSpanToStr(totalStop);
                    // The total average speed is distance divided by driving hours, not the mean
                    // of the daily averages. For example, 120 over 2h30 gives 48. With zero
                    // driving time the cell is left null rather than dividing by zero.
                    if (totalRun.TotalHours != 0)
                        objTable.Rows[objTable.Rows.Count - 1][nTotalSpeedColumn] = totalDist / totalRun.TotalHours;
                    // Fuel is a plain sum of the daily NormFuel values.
                    objTable.Rows[objTable.Rows.Count - 1][nTotalFuelColumn] = totalFuel;
                    // When no day had a start or stop, these cells show DateTime.MinValue
                    // formatted. The empty-week branch below overwrites them with "".
                    objTable.Rows[objTable.Rows.Count - 1][nStartRunColumn] = MinTime.ToString("dd.MM.yy HH:mm");
                    objTable.Rows[objTable.Rows.Count - 1][nStopRunColumn] = MaxTime.ToString("dd.MM.yy HH:mm");
                    objTable.Rows[objTable.Rows.Count - 1][totalMaxSpeedColumn] = maxSpeedVal;
                    // An object with an empty week still gets one blank Data row linked by Uid, so
                    // its section is printed. Its totals are blanked or zeroed, and the map flag
                    // is turned off.
                    if (week.Count == 0)
                    {
                        newRow = dataTable.NewRow();
                        newRow[ObRelUidColumn] = obUid;
                        dataTable.Rows.Add(newRow);
                        objTable.Rows[objTable.Rows.Count - 1][nStartRunColumn] = "";
                        objTable.Rows[objTable.Rows.Count - 1][nStopRunColumn] = "";
                        objTable.Rows[objTable.Rows.Count - 1][nTotalSpeedColumn] = 0;
                        objTable.Rows[objTable.Rows.Count - 1][nTotalRunColumn] = "";
                        objTable.Rows[objTable.Rows.Count - 1][nTotalStopColumn] = "";
                        objTable.Rows[objTable.Rows.Count - 1][VisiblePrintColumn] = 0;
                        objTable.Rows[objTable.Rows.Count - 1][totalMaxSpeedColumn] = 0;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported through fmServer and not rethrown. Rows added before the
                // failure stay in dataSet1.
                fmServer.OnError(e);
            }
            // Activate runs even after a failure, so the window is brought forward either way.
            Activate();
        }

        /// <summary>
        /// Checking a top-level node copies its state to its direct children. Those children raise
        /// AfterCheck themselves, but their Level is not 0, so the cascade stops there.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    // Grandchildren and deeper nodes keep their own check state.
                    node.Checked = e.Node.Checked;
                }
            }
        }

         /// <summary>
         /// Marking the click as handled stops the viewer from running its default hyperlink
         /// action.
         /// </summary>
         private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Renders the report and writes it with the filter chosen by repType, which is matched
        /// case-insensitively. The extension is appended to filename through ref, so the caller
        /// gets the actual path. When rendering returns null or repType is not recognised, nothing
        /// is written and filename is left unchanged.
        /// </summary>
        public void exportReport(ref string filename, string repType)
        {
            try 
            {
                // Rendering runs the stored layout against whatever dataSet1 holds now, so
                // generateReport must run first to export current data.
                PerpetuumSoft.Reporting.DOM.Document doc = inlineReportSlot1.RenderDocument();
                
                if (doc == null)
                {
                    return;
                }

                // A null repType throws here. The catch reports it, and filename keeps its old
                // value.
                switch (repType.ToLower())
                {
                    case "pdf":
                        // The extension is added before Export, so if the write fails the caller
                        // still receives the extended name.
                        filename += ".pdf";

                        pdfExportFilter1.Export(doc, filename, false);
                        break;
                    // "excel" writes through the binary .xls filter. The ExcelXml filter is never
                    // used here.
                    case "excel":
                        filename += ".xls";
                        excelExportFilter1.Export(doc, filename, false);
                        break;
                    case "rtf":
                        filename += ".rtf";

                        rtfExportFilter1.Export(doc, filename, false);
                        break;
                    case "html":
                        filename += ".html";

                        htmlExportFilter1.Export(doc, filename, false);
                        break;
                    case "csv":
                        filename += ".csv";

                        csvExportFilter1.Export(doc, filename, false);
                        break;
                    case "emf":
                        filename += ".emf";

                        emfExportFilter1.Export(doc, filename, false);
                        break;
                }
            }
            catch (Exception e)
            {
                // Render and write failures are reported here and not rethrown, so the caller gets
                // no exception when an export fails.
                fmServer.OnError(e);
            }
        }

    }
}
