/*
 * A Windows Forms form that builds a fuel fill-up and drain report for a set of objects and
 * exports it to a file. The report data lives in a DataSet with an "Objects" parent table and a
 * "Data" child table, linked by object Uid through a relation and a foreign key.
 * InitializeComponent registers that DataSet with the report manager under the name "Base" and
 * points the viewer at the inline report. A caller sets PrevSinceDate and PrevToDate, calls
 * generateReport to fill both tables, then calls exportReport to render the report from those rows
 * and write it in the chosen format.
 */
namespace ZenlaTor
{
    using FM_Library;
    using PerpetuumSoft.Reporting.Components;
    using PerpetuumSoft.Reporting.DOM;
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
    using System.Windows.Forms;

    public class fmNewFuelingReportForm : Form
    {
        private CsvExportFilter csvExportFilter1;
        /// <summary>
        /// Holds the report manager, report slot and export filters, which are all created with
        /// this container, so disposing it in Dispose releases them together.
        /// </summary>
        private IContainer components = null;
        private DataColumn AddressColumn;
        private DataColumn AfterColumn;
        /// <summary>
        /// These default to DateTime's zero value, so if the caller never sets them the period text
        /// shows that minimum date for both ends.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        private DataColumn LatColumn;
        public Label label1;
        private Label label2;
        private Hashtable data1 = new Hashtable();
        private Button CreateButton;
        private DataSet dataSet1;
        private DataTable dataTable;
        private DateTimePicker FirstDatedateTimePicker;
        private DateTimePicker FirstTimedateTimePicker;
        private EmfExportFilter emfExportFilter1;
        private ExcelExportFilter excelExportFilter1;
        private ExcelXmlExportFilter excelXmlExportFilter1;
        private int epsilon = 5;
        private HtmlExportFilter htmlExportFilter1;
        private InlineReportSlot inlineReportSlot1;
        private DataColumn LonColumn;
        private int max_range = 200;
        private DataColumn nCompanyLogoColumn;
        private DataColumn nCompanyNameColumn;
        private DataColumn nObjectNameColumn;
        private DataColumn nObjUidColumn;
        private DataColumn nPeriodColumn;
        private DataColumn nTotalSlivColumn;
        private DataColumn nTotalZaprColumn;
        private DataTable objTable;
        private DataColumn ObRelUidColumn;
        private PdfExportFilter pdfExportFilter1;
        private int period = 0x32;
        private List<fmObject> prev_obj = new List<fmObject>();
        private ReportManager reportManager;
        private ReportViewer reportViewer1;
        private DateTimePicker SecondDatedateTimePicker;
        private DateTimePicker SecondTimedateTimePicker;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private DataColumn TimeColumn;
        private DataColumn ZaprColumn;
        private DataColumn SlivColumn;
        private RtfExportFilter rtfExportFilter1;
        private DataColumn BeforeColumn;
        private TreeView ObjectsTreeView;
        private DataColumn SensorColumn;

        public fmNewFuelingReportForm()
        {
            // Must run before anything else, because every table, column, filter and control used
            // by generateReport and exportReport is created there.
            this.InitializeComponent();
        }

        /// <summary>
        /// The two lists are compared as multisets of Uids, so order does not matter. Two lists of
        /// different length are never equal.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> list1, List<fmObject> list2)
        {
            List<long> uids1 = new List<long>();
            List<long> uids2 = new List<long>();
            // The length check comes first because the copy loop below indexes list2 with list1's
            // count.
            if (list1.Count != list2.Count) return false;
            for (int i = 0; i < list1.Count; i++)
            {
                uids1.Add(list1[i].Uid);
                uids2.Add(list2[i].Uid);
            }
            // Sorting both lists lines up equal multisets index by index, so [3, 1] and [1, 3]
            // both become [1, 3] and compare equal.
            uids1.Sort();
            uids2.Sort();
            bool equal = true;
            for (int j = 0; j < uids1.Count; j++)
            {
                if (uids1[j] != uids2[j])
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

        /// <summary>
        /// Rows are appended to the tables and never cleared here, so calling this again adds to
        /// rows already present. Any exception is passed to fmServer.OnError and not rethrown, so
        /// the caller cannot tell that the report is partial.
        /// </summary>
        public void generateReport(Hashtable data, List<fmObject> obj)
        {
            try
            {
                // Rows are added in the order of obj, so the Objects table and the report follow
                // the caller's list order.
                for (int k = 0; k < obj.Count; k++)
                {
                    // Hashtable lookup uses the boxed Uid value, so keys in data must have the
                    // same runtime type as Uid to match. A value of another type makes the cast
                    // throw, which the catch below reports.
                    fmFuelingDayReportClass report = (fmFuelingDayReportClass)data[obj[k].Uid];
                    // Objects with no entry in data are skipped and get no row in either table.
                    if (report == null)
                    {
                        continue;
                    }

                    DataRow objRow = this.objTable.NewRow();

                    // nObjUidColumn has a unique constraint. An object Uid appearing twice in obj
                    // throws here, and the catch ends the whole loop, leaving earlier rows in
                    // place.
                    objRow[this.nObjUidColumn] = obj[k].Uid;
                    objRow[this.nObjectNameColumn] = obj[k].Name;
                    // The period text comes from PrevSinceDate and PrevToDate, which the caller is
                    // expected to set before this call.
                    objRow[this.nPeriodColumn] =
                        string.Format("{0} - {1}", this.PrevSinceDate.ToString("dd.MM.yy HH:mm"), this.PrevToDate.ToString("dd.MM.yy HH:mm"));

                    // Both paths are read from static fields on fmServer on each pass, not cached
                    // in the form.
                    string logoPath = fmServer.logoPath;
                    string companyPath = fmServer.companyPath;

                    // This file and the logo are read again for every object that has a report. If
                    // either read fails, the loop ends and the remaining objects are skipped.
                    string[] lines = File.ReadAllLines(companyPath, Encoding.Default);
                    string companyName = "ООО \"Северная Линия\"";

                    // The first line of the company file overrides the built-in name; the built-in
                    // name is only used when the file has no lines.
                    if (lines.Length > 0) companyName = lines[0];

                    // The logo goes into an object-typed column, so the report receives the Image
                    // instance itself; each object's row gets its own loaded copy.
                    objRow[this.nCompanyLogoColumn] = Image.FromFile(logoPath);
                    objRow[this.nCompanyNameColumn] = companyName;

                    // The parent row must be added before any child rows, because the foreign key
                    // on the Data table rejects a row whose ObRelUidColumn has no matching
                    // nObjUidColumn in Objects.
                    this.objTable.Rows.Add(objRow);

                    // zapSumm is never added to; the fill-up total is kept in total.
                    double slivSumm = 0;
                    double zapSumm = 0;
                    double total = 0;
                    
                    // Each fueling event becomes one child row; its Time is stored as text in
                    // two-digit-year form, not as a DateTime.
                    for (int j = 0; j < report.Fuelings.Count; j++)
                    {
                        DataRow row = this.dataTable.NewRow();

                        row[this.TimeColumn] = report.Fuelings[j].Time.ToString("dd.MM.yy HH:mm");
                        row[this.BeforeColumn] = report.Fuelings[j].beforeFuel;
                        row[this.AfterColumn] = report.Fuelings[j].afterFuel;
                        row[this.SensorColumn] = report.Fuelings[j].sensorName;
                        row[this.AddressColumn] = report.Fuelings[j].Address;
                        // This Uid is what ties the row to its parent through Relation1, so the
                        // report can group events under their object.
                        row[this.ObRelUidColumn] = obj[k].Uid;
                        row[this.LatColumn] = report.Fuelings[j].Lat;
                        row[this.LonColumn] = report.Fuelings[j].Lon;

                        // Positive values count as fill-ups and go to ZaprColumn. Zero or negative
                        // values go to SlivColumn as an absolute amount, so a value of -12.5 is
                        // stored as 12.5 and a zero is shown as a drain of 0.
                        if (report.Fuelings[j].Value > 0)
                        {
                            row[this.ZaprColumn] = report.Fuelings[j].Value;
                            // total collects only positive values, so it is the sum of fill-ups
                            // for this object; slivSumm collects the drain amounts.
                            total += report.Fuelings[j].Value;
                        }
                        else
                        {
                            double slival = Math.Abs(report.Fuelings[j].Value);
                            row[this.SlivColumn] = slival;
                            slivSumm += slival;
                        }

                        this.dataTable.Rows.Add(row);
                    }

                    // An object with no events still gets one empty child row keyed to its Uid, so
                    // the related Data set is never empty for a listed object.
                    if (report.Fuelings.Count == 0)
                    {
                        // Only the link column is set, so every other column of this row stays
                        // DBNull.
                        DataRow row = this.dataTable.NewRow();

                        row[this.ObRelUidColumn] = obj[k].Uid;
                        this.dataTable.Rows.Add(row);
                    }

                    // Totals are written to the last row of objTable, which is the row added for
                    // this object just above; adding any other objTable row in between would put
                    // the totals on the wrong object.
                    this.objTable.Rows[this.objTable.Rows.Count - 1][this.nTotalSlivColumn] = slivSumm;
                    this.objTable.Rows[this.objTable.Rows.Count - 1][this.nTotalZaprColumn] = total;
                }
            }
            catch (Exception exception)
            {
                // Failures are logged through fmServer and the method returns normally with
                // whatever rows were added before the error.
                fmServer.OnError(exception);
            }
        }
        
        private void fmNewFuelingReportForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// filename is passed by ref so the caller gets the name with the format's extension
        /// appended. On a null document, an unknown repType or an exception, no extension is added
        /// and no file is written.
        /// </summary>
        public void exportReport(ref string filename, string repType)
        {
            try
            {
                // The name is logged before the extension is appended, so the log shows the base
                // name the caller passed.
                fmServer.debugLog(filename);
                // Rendering reads the DataSet registered as "Base", so generateReport must have
                // filled the tables first or the rendered document has no object rows.
                PerpetuumSoft.Reporting.DOM.Document report = this.inlineReportSlot1.RenderDocument();
                if (report == null)
                {
                    fmServer.debugLog("null document!!!");
                    return;
                }
                // repType is matched without regard to case. The ExcelXml filter is never chosen
                // here.
                switch (repType.ToLower())
                {
                    case "pdf":
                        filename = filename + ".pdf";
                        this.pdfExportFilter1.Export(report, filename, false);
                        break;

                    case "excel":
                        filename = filename + ".xls";
                        this.excelExportFilter1.Export(report, filename, false);
                        break;

                    case "rtf":
                        filename = filename + ".rtf";
                        this.rtfExportFilter1.Export(report, filename, false);
                        break;

                    case "html":
                        filename = filename + ".html";
                        this.htmlExportFilter1.Export(report, filename, false);
                        break;

                    case "csv":
                        filename = filename + ".csv";
                        this.csvExportFilter1.Export(report, filename, false);
                        break;

                    case "emf":
                        filename = filename + ".emf";
                        this.emfExportFilter1.Export(report, filename, false);
                        break;
                }
            }
            catch (Exception exception)
            {
                fmServer.OnError(exception);
            }
        }

        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checking or unchecking a top-level node sets the same state on each of its direct
            // children. Deeper levels are not changed.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode n in e.Node.Nodes)
                {
                    // Setting a child's Checked raises AfterCheck again for that child, but its
                    // Level is 1, so the handler does nothing further and the cascade stops after
                    // one level.
                    n.Checked = e.Node.Checked;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed components are released when disposing is true; the base call always
            // runs so the form itself is cleaned up.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the DataSet schema (unique key on nObjUidColumn in Objects, foreign key and
        /// relation to ObRelUidColumn in Data), sets up the export filters, lays out the date
        /// pickers, button and object tree, and binds the viewer to the inline report slot. The
        /// BeginInit and EndInit calls bracket the DataSet and table setup so the relation and
        /// constraints are applied once all tables and columns exist.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(fmNewFuelingReportForm));
            ExtraParameters extraParameters = new ExtraParameters();
            ExtraParameters parameters2 = new ExtraParameters();
            ExtraParameters parameters3 = new ExtraParameters();
            ExtraParameters parameters4 = new ExtraParameters();
            ExtraParameters parameters5 = new ExtraParameters();
            ExtraParameters parameters6 = new ExtraParameters();
            ExtraParameters parameters7 = new ExtraParameters();
            this.reportManager = new ReportManager(this.components);
            this.dataSet1 = new DataSet();
            this.objTable = new DataTable();
            this.nObjUidColumn = new DataColumn();
            this.nObjectNameColumn = new DataColumn();
            this.nPeriodColumn = new DataColumn();
            this.nCompanyNameColumn = new DataColumn();
            this.nTotalZaprColumn = new DataColumn();
            this.nTotalSlivColumn = new DataColumn();
            this.nCompanyLogoColumn = new DataColumn();
            this.dataTable = new DataTable();
            this.TimeColumn = new DataColumn();
            this.ZaprColumn = new DataColumn();
            this.ObRelUidColumn = new DataColumn();
            this.SlivColumn = new DataColumn();
            this.AddressColumn = new DataColumn();
            this.LatColumn = new DataColumn();
            this.LonColumn = new DataColumn();
            this.inlineReportSlot1 = new InlineReportSlot(this.components);
            this.pdfExportFilter1 = new PdfExportFilter(this.components);
            this.emfExportFilter1 = new EmfExportFilter(this.components);
            this.csvExportFilter1 = new CsvExportFilter(this.components);
            this.excelExportFilter1 = new ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new RtfExportFilter(this.components);
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.FirstDatedateTimePicker = new DateTimePicker();
            this.SecondDatedateTimePicker = new DateTimePicker();
            this.FirstTimedateTimePicker = new DateTimePicker();
            this.SecondTimedateTimePicker = new DateTimePicker();
            this.CreateButton = new Button();
            this.ObjectsTreeView = new TreeView();
            this.reportViewer1 = new ReportViewer();
            this.BeforeColumn = new DataColumn();
            this.AfterColumn = new DataColumn();
            this.SensorColumn = new DataColumn();
            ((ISupportInitialize)this.dataSet1).BeginInit();
            ((ISupportInitialize)this.objTable).BeginInit();
            ((ISupportInitialize)this.dataTable).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            base.SuspendLayout();
            string[] keys = new string[] { "Base" };
            object[] objArray1 = new object[1];
            objArray1[0] = this.dataSet1;
            this.reportManager.DataSources = new ObjectPointerCollection(keys, objArray1);
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new ReportSlot[] { this.inlineReportSlot1 });
            this.reportManager.StringRegKey = "{REPORTING_LICENSE_KEY}";
            this.reportManager.HyperlinkClick += new HyperlinkEventHandler(this.reportManager_HyperlinkClick);
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new DataRelation[] { new DataRelation("Relation1", "Objects", "Data", new string[] { "nObjUidColumn" }, new string[] { "ObRelUidColumn" }, false) });
            this.dataSet1.Tables.AddRange(new DataTable[] { this.objTable, this.dataTable });
            this.objTable.Columns.AddRange(new DataColumn[] { this.nObjUidColumn, this.nObjectNameColumn, this.nPeriodColumn, this.nCompanyNameColumn, this.nTotalZaprColumn, this.nTotalSlivColumn, this.nCompanyLogoColumn });
            this.objTable.Constraints.AddRange(new Constraint[] { new UniqueConstraint("Constraint1", new string[] { "nObjUidColumn" }, false) });
            this.objTable.TableName = "Objects";
            this.nObjUidColumn.ColumnName = "nObjUidColumn";
            this.nObjUidColumn.DataType = typeof(long);
            this.nObjectNameColumn.Caption = "nObjectNameColumn";
            this.nObjectNameColumn.ColumnName = "nObjectNameColumn";
            this.nPeriodColumn.ColumnName = "nPeriodColumn";
            this.nCompanyNameColumn.ColumnName = "nCompanyNameColumn";
            this.nTotalZaprColumn.Caption = "nTotalZaprColumn";
            this.nTotalZaprColumn.ColumnName = "nTotalZaprColumn";
            this.nTotalZaprColumn.DataType = typeof(double);
            this.nTotalSlivColumn.ColumnName = "nTotalSlivColumn";
            this.nTotalSlivColumn.DataType = typeof(double);
            this.nCompanyLogoColumn.ColumnName = "nCompanyLogoColumn";
            this.nCompanyLogoColumn.DataType = typeof(object);
            this.dataTable.Columns.AddRange(new DataColumn[] { this.TimeColumn, this.ZaprColumn, this.ObRelUidColumn, this.SlivColumn, this.AddressColumn, this.LatColumn, this.LonColumn, this.BeforeColumn, this.AfterColumn, this.SensorColumn });
            this.dataTable.Constraints.AddRange(new Constraint[] { new ForeignKeyConstraint("Relation1", "Objects", new string[] { "nObjUidColumn" }, new string[] { "ObRelUidColumn" }, AcceptRejectRule.None, Rule.None, Rule.None) });
            this.dataTable.TableName = "Data";
            this.TimeColumn.ColumnName = "TimeColumn";
            this.ZaprColumn.ColumnName = "ZaprColumn";
            this.ZaprColumn.DataType = typeof(double);
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            this.SlivColumn.ColumnName = "SlivColumn";
            this.SlivColumn.DataType = typeof(double);
            this.AddressColumn.ColumnName = "AddressColumn";
            this.LatColumn.ColumnName = "LatColumn";
            this.LonColumn.ColumnName = "LonColumn";
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extraParameters;
            this.pdfExportFilter1.ImageQuality = 100;
            this.emfExportFilter1.ExtraParameters = parameters2;
            this.csvExportFilter1.ExtraParameters = parameters3;
            this.excelExportFilter1.ExtraParameters = parameters4;
            this.excelXmlExportFilter1.ExtraParameters = parameters5;
            this.htmlExportFilter1.ExtraParameters = parameters6;
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Positioned;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.GIF;
            this.htmlExportFilter1.InsertHyperLinks = false;
            this.rtfExportFilter1.ExtraParameters = parameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 231f));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Left;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 127f));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel1.Size = new Size(0xe7, 0x176);
            this.tableLayoutPanel1.TabIndex = 9;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 137f));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 88f));
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.FirstDatedateTimePicker, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondDatedateTimePicker, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.FirstTimedateTimePicker, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondTimedateTimePicker, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 4);
            this.tableLayoutPanel2.Dock = DockStyle.Top;
            this.tableLayoutPanel2.Location = new Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 5;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 29f));
            this.tableLayoutPanel2.Size = new Size(0xe1, 0x79);
            this.tableLayoutPanel2.TabIndex = 7;
            this.label1.AutoSize = true;
            this.label1.Dock = DockStyle.Fill;
            this.label1.Location = new Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x83, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Показать данные с";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            this.label2.AutoSize = true;
            this.label2.Dock = DockStyle.Fill;
            this.label2.Location = new Point(3, 0x2e);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x83, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "по";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            this.FirstDatedateTimePicker.Dock = DockStyle.Fill;
            this.FirstDatedateTimePicker.Location = new Point(3, 0x17);
            this.FirstDatedateTimePicker.Name = "FirstDatedateTimePicker";
            this.FirstDatedateTimePicker.Size = new Size(0x83, 20);
            this.FirstDatedateTimePicker.TabIndex = 2;
            this.SecondDatedateTimePicker.Dock = DockStyle.Fill;
            this.SecondDatedateTimePicker.Location = new Point(3, 0x45);
            this.SecondDatedateTimePicker.Name = "SecondDatedateTimePicker";
            this.SecondDatedateTimePicker.Size = new Size(0x83, 20);
            this.SecondDatedateTimePicker.TabIndex = 3;
            this.FirstTimedateTimePicker.Dock = DockStyle.Fill;
            this.FirstTimedateTimePicker.Format = DateTimePickerFormat.Time;
            this.FirstTimedateTimePicker.Location = new Point(140, 0x17);
            this.FirstTimedateTimePicker.Name = "FirstTimedateTimePicker";
            this.FirstTimedateTimePicker.ShowUpDown = true;
            this.FirstTimedateTimePicker.Size = new Size(0x52, 20);
            this.FirstTimedateTimePicker.TabIndex = 4;
            this.SecondTimedateTimePicker.Dock = DockStyle.Fill;
            this.SecondTimedateTimePicker.Format = DateTimePickerFormat.Time;
            this.SecondTimedateTimePicker.Location = new Point(140, 0x45);
            this.SecondTimedateTimePicker.Name = "SecondTimedateTimePicker";
            this.SecondTimedateTimePicker.ShowUpDown = true;
            this.SecondTimedateTimePicker.Size = new Size(0x52, 20);
            this.SecondTimedateTimePicker.TabIndex = 5;
            this.CreateButton.Location = new Point(3, 0x5f);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new Size(70, 0x16);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new EventHandler(this.CreateButton_Click);
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = DockStyle.Fill;
            this.ObjectsTreeView.Location = new Point(3, 130);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new Size(0xe1, 0xf1);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            this.reportViewer1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = DockStyle.Fill;
            this.reportViewer1.Location = new Point(0xe7, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.Size = new Size(0x209, 0x176);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REPORTING_LICENSE_KEY}";
            this.reportViewer1.TabIndex = 10;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.PageView;
            this.BeforeColumn.ColumnName = "BeforeColumn";
            this.BeforeColumn.DataType = typeof(double);
            this.AfterColumn.ColumnName = "AfterColumn";
            this.AfterColumn.DataType = typeof(double);
            this.SensorColumn.ColumnName = "SensorColumn";
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x2f0, 0x176);
            base.Controls.Add(this.reportViewer1);
            base.Controls.Add(this.tableLayoutPanel1);
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.Name = "fmNewFuelingReportForm";
            this.Text = "Отчет по заправкам и сливам";
            base.Load += new EventHandler(this.fmNewFuelingReportForm_Load);
            ((ISupportInitialize)this.dataSet1).EndInit();
            ((ISupportInitialize)this.objTable).EndInit();
            ((ISupportInitialize)this.dataTable).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Subscribed to the report manager's HyperlinkClick in InitializeComponent, so it applies
        /// to hyperlinks in the inline report both in the viewer and wherever the manager handles
        /// clicks.
        /// </summary>
        private void reportManager_HyperlinkClick(object sender, HyperlinkEventArgs e)
        {
            // Marking the event handled stops the viewer's default action when a report hyperlink
            // is clicked.
            e.Handled = true;
        }
    }
}
