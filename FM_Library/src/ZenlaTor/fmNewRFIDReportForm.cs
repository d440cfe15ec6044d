/*
 * Builds a report of per-object records tied to RFID driver cards and exports it in several file
 * formats. A caller first sets PrevSinceDate, PrevToDate and splitCheckBox. It then calls
 * generateReport with a hashtable of record lists keyed by object uid. That call adds one Objects
 * row per object that has an entry, plus child Data rows with optional day subtotals and
 * per-object totals. The DataSet is the report's data source, so exportReport renders whatever the
 * tables hold at that moment and writes it with the filter picked by a type string. Both public
 * methods send errors to fmServer.OnError instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.View;

using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Graph;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Rtf;

using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Form that holds the report viewer, the object tree, the day-split option and the export
    /// filters; its DataSet schema is built in InitializeComponent.
    /// </summary>
    public class fmNewRFIDReportForm : Form
    {
        #region Declaration


        /// <summary>
        /// Start of the period shown in each object row; left unset it is DateTime.MinValue and
        /// prints as "01.01.01 00:00".
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        /// <summary>
        /// End of the period shown in each object row; like PrevSinceDate it must be set before
        /// generateReport.
        /// </summary>
        public DateTime PrevToDate = new DateTime();
        private Hashtable data1 = new Hashtable();
        List<fmObject> prev_obj = new List<fmObject>();

        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;

        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// The "Objects" table: one row per reported object, with a unique constraint on
        /// nObjUidColumn (long).
        /// </summary>
        private System.Data.DataTable objTable;
        private System.Data.DataColumn nObjUidColumn;
        private System.Data.DataColumn nObjectNameColumn;
        private System.Data.DataColumn nPeriodColumn;
        private System.Data.DataColumn nCompanyNameColumn;
        private System.Data.DataColumn nTotalZaprColumn;
        private System.Data.DataColumn nTotalSlivColumn;
        private System.Data.DataColumn nCompanyLogoColumn;
        /// <summary>
        /// The "Data" table: child rows for each object, linked by ObRelUidColumn through Relation1
        /// and a foreign key to Objects.
        /// </summary>
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn TimeColumn;
        private System.Data.DataColumn ZaprColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataColumn SlivColumn;
        private System.Data.DataColumn AddressColumn;
        private System.Data.DataColumn LatColumn;
        private System.Data.DataColumn LonColumn;
        private System.Data.DataColumn BeforeColumn;
        private System.Data.DataColumn AfterColumn;
        private System.Data.DataColumn SensorColumn;
        private TableLayoutPanel tableLayoutPanel1;
        private Button CreateButton;
        private TreeView ObjectsTreeView;
        private PdfExportFilter pdfExportFilter1;
        private EmfExportFilter emfExportFilter1;
        private CsvExportFilter csvExportFilter1;
        private ExcelExportFilter excelExportFilter1;
        private RtfExportFilter rtfExportFilter1;
        private HtmlExportFilter htmlExportFilter1;
        private ExcelXmlExportFilter excelXmlExportFilter1;
        private System.ComponentModel.IContainer components = null;
        private DataColumn driverdataColumn;
        /// <summary>
        /// Public so the caller can set it; generateReport reads it for every record to decide
        /// whether day subtotal rows are written.
        /// </summary>
        public CheckBox splitCheckBox;
        private TableLayoutPanel tableLayoutPanel2;
        /// <summary>
        /// Has no DataType set, so it is a string column holding "0" or "1".
        /// </summary>
        private DataColumn isTotalDayColumn;
        #endregion
        public fmNewRFIDReportForm()
        {
            // Creates the DataSet, its tables, constraint and relation, and the export filters;
            // every table access in this class depends on this having run.
            InitializeComponent();
        }

        private void fmNewRFIDReportForm_Load(object sender, EventArgs e)
        {

        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises Load first. The registrations are static calls on the filter
            // types, so they run again each time any instance of this form loads.
            base.OnLoad(e);

            // Create custom TextBox adapter from default
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            // Only PDF, Excel, HTML and RTF get a custom TextBox adapter here; CSV, EMF and
            // ExcelXml keep their defaults.
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
        }

        /// <summary>
        /// Compares two lists by their sorted uids, so order does not matter. Duplicates count:
        /// [1,1,2] differs from [1,2,2].
        /// </summary>
        private bool equalsObjectsList(List<fmObject> list1, List<fmObject> list2)
        {
            List<long> list1uids = new List<long>(), list2uids = new List<long>();

            // Checking counts first keeps the paired loop below from indexing past the end of the
            // shorter list.
            if (list1.Count != list2.Count) return false;

            for (int i = 0; i < list1.Count; i++)
            {
                list1uids.Add(list1[i].Uid);
                list2uids.Add(list2[i].Uid);
            }

            // After sorting, equal multisets of uids line up index by index, so one pass finds the
            // first difference.
            list1uids.Sort();
            list2uids.Sort();

            bool equals = true;
            for (int i = 0; i < list1uids.Count; i++)
            {
                if (list1uids[i] != list2uids[i])
                {
                    equals = false;
                    break;
                }
            }

            return equals;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Fills the Objects and Data tables from a map of object uid to a list of
        /// fmRFIDReportInfo. Rows are appended to the existing rows, not replacing them. Errors go
        /// to fmServer.OnError and are not rethrown, so a failure can leave the tables partly
        /// filled.
        /// </summary>
        public void generateReport(Hashtable data, List<fmObject> obj)
        {
            try
            {
                for (int i = 0; i < obj.Count; i++)
                {
                    // A value of another type under this key makes the cast throw, which ends the
                    // whole report through the catch.
                    List<fmRFIDReportInfo> prev_zap = (List<fmRFIDReportInfo>)data[obj[i].Uid];
                    if (prev_zap == null) continue;

                    // objTable has a unique constraint on the object uid, so passing the same
                    // object twice, or calling this again without clearing the tables, throws and
                    // stops at the catch below.
                    DataRow row = this.objTable.NewRow();
                    // nObjUidColumn is typed long, and this value is what child rows must match in
                    // ObRelUidColumn.
                    row[this.nObjUidColumn] = obj[i].Uid;
                    row[this.nObjectNameColumn] = obj[i].Name;
                    // The period comes from PrevSinceDate and PrevToDate, so the caller must set
                    // them before calling this.
                    row[this.nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                    //Формирование логотипа и имени комании для каждого объекта
                    string logoPath = fmServer.logoPath;
                    string companyPath = fmServer.companyPath;
                    // The company file and logo are read again for every object. Either file
                    // missing throws, which aborts the whole report through the catch. If the file
                    // is empty, the built-in name is used.
                    string[] companyLines = System.IO.File.ReadAllLines(companyPath, System.Text.Encoding.Default);
                    string companyName = "ООО \"Пример-Сервис\"";
                    if (companyLines.Length > 0)
                        companyName = companyLines[0];

                    // A separate Image is loaded from the logo file for each object row.
                    row[this.nCompanyLogoColumn] = Image.FromFile(logoPath);
                    row[this.nCompanyNameColumn] = companyName;

                    // The object row goes in before its children so the foreign key finds the
                    // parent uid. The totals are written later through the last row of objTable,
                    // which is this row because each pass adds exactly one.
                    objTable.Rows.Add(row);
                    // Object totals cover every record of the object, whether or not day splitting
                    // is on.
                    double TotalSliv = 0;
                    double TotalZapr = 0;

                    double TotalzaprDayLit = 0, TotalslivDayLit = 0;
                    // When the list is empty day_date stays MinValue, but no record is then
                    // compared against it.
                    DateTime day_date = DateTime.MinValue;
                    if (prev_zap.Count > 0)
                        day_date = prev_zap[0].start_time.Date;

                    
                    for (int j = 0; j < prev_zap.Count; j++)
                    {
                        DataRow fuelingRow = this.dataTable.NewRow();
                        // TimeColumn is untyped (string), so the time is stored already formatted;
                        // subtotal rows store only the date.
                        fuelingRow[this.TimeColumn] = prev_zap[j].start_time.ToString("dd.MM.yy HH:mm");
                        // Levels before and after are filled only when the sensor id is within the
                        // object's analog count; otherwise those cells stay DBNull.
                        if (prev_zap[j].sensorId<=obj[i].getAnalogCount)
                        { 
                            fuelingRow[this.BeforeColumn] = prev_zap[j].start_val;
                            fuelingRow[this.AfterColumn] = prev_zap[j].stop_val;
                        }
                        fuelingRow[this.SensorColumn] = prev_zap[j].sensorName;
                        // The card name is written first and then overwritten below when it is
                        // null or empty.
                        fuelingRow[this.driverdataColumn] = prev_zap[j].rfid_name;
                        // Driver falls back from the card name to the raw card number, and to a
                        // fixed "not determined" text when the number is 0.
                        if (String.IsNullOrEmpty(prev_zap[j].rfid_name))
                        {
                            fuelingRow[this.driverdataColumn] = prev_zap[j].rfid;
                            if (prev_zap[j].rfid == 0)
                                fuelingRow[this.driverdataColumn] = "Не определен";
                        }
                        // A null address makes Contains throw, which aborts the report through the
                        // catch.
                        string address = prev_zap[j].address;
                        // A "%ingit" marker inside the address text is removed before display.
                        if (address.Contains("%ingit"))
                        {
                            address = address.Replace("%ingit", "");
                        }
                        fuelingRow[this.AddressColumn] = address;
                        // Every data row must carry the uid of an object row already in objTable,
                        // because of the foreign key constraint and the relation between the two
                        // tables.
                        fuelingRow[this.ObRelUidColumn] = obj[i].Uid;
                        fuelingRow[this.LatColumn] = prev_zap[j].lat;
                        fuelingRow[this.LonColumn] = prev_zap[j].lon;

                        // The sign of value picks the column: a positive value goes to ZaprColumn,
                        // while zero or a negative value goes to SlivColumn as its absolute value.
                        // For example, -12.5 is shown as 12.5 and adds 12.5 to TotalSliv, and 0
                        // puts 0 in SlivColumn.
                        if (prev_zap[j].value > 0)
                        {
                            fuelingRow[this.ZaprColumn] = prev_zap[j].value;
                            TotalZapr += prev_zap[j].value;

                            // Day sums only count records matching day_date, which is advanced
                            // when a subtotal row is written. With the split option off, day_date
                            // stays at the first record's date and these sums are never emitted.
                            if (prev_zap[j].start_time.Date == day_date)
                                TotalzaprDayLit += prev_zap[j].value;

                        }
                        else
                        {
                            double eachsliv = Math.Abs(prev_zap[j].value);
                            fuelingRow[this.SlivColumn] = eachsliv;
                            TotalSliv += eachsliv;

                            if (prev_zap[j].start_time.Date == day_date)
                                TotalslivDayLit += eachsliv;
                        }
                        // isTotalDayColumn is "0" for ordinary rows and "1" for day subtotal rows,
                        // and the report tells the two apart by this flag.
                        fuelingRow[this.isTotalDayColumn] = "0";
                        dataTable.Rows.Add(fuelingRow);

                        if (splitCheckBox.Checked)
                        {
                            // A day subtotal row is emitted after the last record of a day: when
                            // the next record falls on a different date, or at the end of the
                            // list. This assumes records are ordered by start_time; unsorted input
                            // would split one day into several subtotal rows. Example: records on
                            // 01.03, 01.03, 02.03 give a subtotal after the second and after the
                            // third.
                            if ((j < prev_zap.Count - 1 && prev_zap[j + 1].start_time.Date != day_date) || j == prev_zap.Count - 1)
                            {
                                // Trace with splitting on: records 01.03 (+10), 01.03 (+5) and
                                // 02.03 (-3). After the second record the next date differs, so a
                                // subtotal row gets Zapr 15 and Sliv 0, and day_date moves to
                                // 02.03. After the last record a second subtotal row gets Zapr 0
                                // and Sliv 3.
                                DataRow dayTotalRow = this.dataTable.NewRow();
                                // Subtotal rows carry only the date, both sums, the parent uid and
                                // flag "1"; their address, sensor, driver and level cells stay
                                // DBNull.
                                dayTotalRow[this.TimeColumn] = prev_zap[j].start_time.ToString("dd.MM.yy");
                                dayTotalRow[this.SlivColumn] = TotalslivDayLit;
                                dayTotalRow[this.ZaprColumn] = TotalzaprDayLit;
                                dayTotalRow[this.ObRelUidColumn] = obj[i].Uid;
                                dayTotalRow[this.isTotalDayColumn] = "1";
                                dataTable.Rows.Add(dayTotalRow);
                                // day_date moves only when a next record exists; at the end of the
                                // list there is nothing left to compare.
                                if (j < prev_zap.Count - 1)
                                    day_date = prev_zap[j + 1].start_time.Date;
                                // The sums restart at zero so the next day's subtotal holds only
                                // that day's records.
                                TotalslivDayLit = 0;
                                TotalzaprDayLit = 0;
                            }
                        }
                    }

                    // An object with an empty list still gets one child row so it appears in the
                    // report. Objects with no entry in the hashtable are skipped entirely by the
                    // null check.
                    if (prev_zap.Count == 0)//если нет записей, то добавим пользователю пустую строку, чтобы он мог увидеть, что у него есть еще объекты
                    {
                        // This row carries only the parent uid and flag "0". The object's totals
                        // are then written as 0.
                        DataRow emptyRow = this.dataTable.NewRow();
                        emptyRow[this.ObRelUidColumn] = obj[i].Uid;
                        emptyRow[this.isTotalDayColumn] = "0";
                        dataTable.Rows.Add(emptyRow);
                    }


                    //посадим итоговые суммы  в объект
                    objTable.Rows[objTable.Rows.Count - 1][this.nTotalSlivColumn] = TotalSliv;

                    // The totals are written after the child rows because they are accumulated
                    // while those rows are built.
                    objTable.Rows[objTable.Rows.Count - 1][this.nTotalZaprColumn] = TotalZapr;
                }
            }
            catch(Exception ex )
            {
                // Rows added before the failure stay in both tables.
                fmServer.OnError(ex);
            }
        }
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checking a top-level node sets the same check state on its direct children. Each
            // child change raises this handler again but does nothing, because children are not at
            // level 0.
            if (e.Node.Level == 0)
            foreach(TreeNode node in e.Node.Nodes)
                {
                    // Each assignment raises AfterCheck again for the child, which this handler
                    // skips because of the level test.
                    node.Checked = e.Node.Checked;
                }
	     }


        private void reportManager_HyperlinkClick(object sender, HyperlinkEventArgs e)
        {
            // Hyperlink clicks in the report are marked as handled, so no default navigation
            // happens.
            e.Handled = true;
        }

        /// <summary>
        /// filename is returned with the extension added. An unknown repType exports nothing and
        /// leaves the name unchanged. A null repType throws and is passed to OnError.
        /// </summary>
        public void exportReport(ref string filename, string repType)
        {
            try
            {
                // The name is logged before any extension is appended.
                fmServer.debugLog(filename);
                // Renders the inline report template; its data comes from dataSet1, registered
                // with reportManager under the name "Base". The output therefore reflects whatever
                // generateReport has put into the tables.
                PerpetuumSoft.Reporting.DOM.Document doc = inlineReportSlot1.RenderDocument();

                // With no document nothing is written and filename keeps its value.
                if (null == doc)
                {
                    fmServer.debugLog("null document!!!");
                    return;
                } 
                // The type is lower-cased first, so "PDF" and "Pdf" both match; the extension is
                // appended before export, so the caller gets the full path back through the ref
                // parameter.
                switch (repType.ToLower())
                {
                    case "pdf":
                        filename = filename + ".pdf";
                        pdfExportFilter1.Export(doc, filename, false);
                        break;
                    case "excel":
                        // "excel" maps to the .xls extension and the Excel filter.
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
                }
            }
            catch (Exception ex)
            {
                fmServer.OnError(ex);
            }
        }
        

        #region Windows Code

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the report slot, report manager and export filters created with it,
			// so disposing it releases them.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base Form disposes its controls, including the viewer and tree view.
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
            this.reportViewer1.StringRegKey = "{REPORTING_REGISTRATION_KEY}";
            this.reportViewer1.TabIndex = 12;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Content;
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
            this.reportManager.StringRegKey = "{REPORTING_REGISTRATION_KEY}";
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
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.None;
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
		#endregion
		#endregion
	}
}
