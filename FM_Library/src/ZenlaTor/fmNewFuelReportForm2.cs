/*
 * Fills a four-table DataSet from per-object fuel data and writes the report rendered from an
 * embedded template to a file. generateReport reads PrevSinceDate, PrevToDate and the two public
 * check boxes, so these are set before it is called. It fills the Objects, Sensors, Data and Graph
 * tables. exportReport is then called to render those rows and export them in the chosen format.
 * Relations link Objects to Sensors by object Uid, and Sensors to Data and Graph by a sensor key
 * that generateReport assigns. The date pickers, tree view, viewer and button take no part in this
 * path.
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
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Server-side fuel consumption report (e-mailed reports, fmEMailReport ET_Fuel): one header
    /// row per object, one row per fuel sensor with the period totals, one row per sensor and day
    /// (printed when SplitCheckBox is checked) and the sensor's level graph (GraphcheckBox).
    /// </summary>
    public class fmNewFuelReportForm2 : Form
    {
        private IContainer components = null;
        /// <summary>
        /// Start and end of the reported period. Both are printed as the Period text of every
        /// object row; if nothing sets them they keep DateTime.MinValue.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        /// <summary>
        /// When unchecked, generateReport hides the per-day band in the template. Data rows are
        /// still written either way.
        /// </summary>
        public CheckBox SplitCheckBox;
        /// <summary>
        /// When unchecked, generateReport hides the graph band and writes neither Graph rows nor a
        /// sensor image.
        /// </summary>
        public CheckBox GraphcheckBox;
        private Label label1;
        private Label label2;
        private Button CreateButton;
        private DateTimePicker FirstDatedateTimePicker;
        private DateTimePicker SecondDatedateTimePicker;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private TreeView ObjectsTreeView;
        /// <summary>
        /// Owns inlineReportSlot1 and exposes dataSet1 to the template under the name "Base".
        /// </summary>
        private ReportManager reportManager;
        private ReportViewer reportViewer1;
        private InlineReportSlot inlineReportSlot1;
        private PdfExportFilter pdfExportFilter1;
        private EmfExportFilter emfExportFilter1;
        private CsvExportFilter csvExportFilter1;
        private ExcelExportFilter excelExportFilter1;
        private ExcelXmlExportFilter excelXmlExportFilter1;
        private HtmlExportFilter htmlExportFilter1;
        private RtfExportFilter rtfExportFilter1;
        private DataSet dataSet1;
        private DataTable objTable;
        private DataColumn nObjUidColumn;
        private DataColumn nObjectNameColumn;
        private DataColumn nPeriodColumn;
        private DataColumn nCompanyNameColumn;
        private DataColumn nCompanyLogoColumn;
        private DataTable sensTable;
        private DataColumn sSensUidColumn;
        private DataColumn sObjUidColumn;
        private DataColumn sObjectNameColumn;
        private DataColumn sSensorNameColumn;
        private DataColumn sStartFuelColumn;
        private DataColumn sStopFuelColumn;
        private DataColumn sTotalFuelColumn;
        private DataColumn sTotalZaprColumn;
        private DataColumn sTotalSlivColumn;
        private DataColumn sTotalDistColumn;
        private DataColumn sGraphColumn;
        private DataTable dataTable;
        private DataColumn dSensUidColumn;
        private DataColumn DateColumn;
        private DataColumn StartFuelColumn;
        private DataColumn StopFuelColumn;
        private DataColumn FuelColumn;
        private DataColumn ZaprColumn;
        private DataColumn SlivColumn;
        private DataColumn DistColumn;
        private DataColumn DistFuelColumn;
        private DataTable graphTable;
        private DataColumn graphSensUidColumn;
        private DataColumn XColumn;
        private DataColumn YColumn;

        public fmNewFuelReportForm2()
        {
            this.InitializeComponent();
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fills the tables from the per-object fuel data. Rows are appended, never cleared. The day
        /// band ("data") is hidden unless SplitCheckBox is checked, the graph band ("graph") unless
        /// GraphcheckBox is checked. Any exception goes to fmServer.OnError and ends the run.
        /// </summary>
        public void generateReport(List<fmFuelObjectInfo> data)
        {
            try
            {
                // The template is loaded and saved again only when a band must be hidden. With
                // both boxes checked, the stored template is used unchanged.
                if (!this.SplitCheckBox.Checked || !this.GraphcheckBox.Checked)
                {
                    Document doc = this.inlineReportSlot1.LoadReport();
                    // If the template has no control by that name, this line throws. The catch
                    // then ends the run before any row is added.
                    if (!this.SplitCheckBox.Checked) ((Detail)doc.ControlByName("data")).Visible = false;
                    if (!this.GraphcheckBox.Checked) ((Detail)doc.ControlByName("graph")).Visible = false;
                    this.inlineReportSlot1.SaveReport(doc);
                }
                // One key is shared by a sensor's Sensors, Data and Graph rows. It counts sensors
                // across all objects of this call, so two objects with two sensors each get keys 1
                // to 4.
                long sensKey = 0;
                for (int k = 0; k < data.Count; k++)
                {
                    // getObjectFuelReport returns null when the object's report failed.
                    if (data[k] == null) continue;

                    DataRow objRow = this.objTable.NewRow();
                    objRow[this.nObjUidColumn] = data[k].objUid;
                    objRow[this.nObjectNameColumn] = data[k].objName;
                    // Both ends are formatted as dd.MM.yy HH:mm and joined by " - ", and every
                    // object row gets the same text.
                    objRow[this.nPeriodColumn] =
                        string.Format("{0} - {1}", this.PrevSinceDate.ToString("dd.MM.yy HH:mm"), this.PrevToDate.ToString("dd.MM.yy HH:mm"));

                    // The company file and logo are read again for each object. Only the first
                    // line of the file is used, and an empty file keeps the fixed default name. A
                    // missing file throws into the catch.
                    string[] lines = File.ReadAllLines(fmServer.companyPath, Encoding.Default);
                    string companyName = "ООО \"Северная Линия\"";
                    if (lines.Length > 0) companyName = lines[0];
                    objRow[this.nCompanyLogoColumn] = Image.FromFile(fmServer.logoPath);
                    objRow[this.nCompanyNameColumn] = companyName;
                    // Objects has a unique constraint on the object Uid, so a second object with
                    // the same Uid makes this Add throw and ends the run.
                    this.objTable.Rows.Add(objRow);

                    for (int i = 0; i < data[k].sensorsInfo.Count; i++)
                    {
                        fmFuelSensorInfo sens = data[k].sensorsInfo[i];
                        sensKey++;

                        // Period totals sum the unrounded daily values and are rounded only when
                        // stored. For example, two days of 1.004 give 2.01 rather than 2.00.
                        double fuel = 0, zapr = 0, sliv = 0, dist = 0;
                        for (int j = 0; j < sens.days.Count; j++)
                        {
                            fmFuelDayInfo day = sens.days[j];
                            fuel += day.fuel;
                            zapr += day.zapr;
                            sliv += day.sliv;
                            dist += day.dist;

                            // A Data row is written for every day whatever SplitCheckBox says; the
                            // check box only controls whether the band prints them.
                            DataRow dayRow = this.dataTable.NewRow();
                            dayRow[this.dSensUidColumn] = sensKey;
                            dayRow[this.DateColumn] = day.date.ToString("dd.MM.yy");
                            dayRow[this.StartFuelColumn] = Math.Round(day.start_fuel, 2);
                            dayRow[this.StopFuelColumn] = Math.Round(day.stop_fuel, 2);
                            dayRow[this.FuelColumn] = Math.Round(day.fuel, 2);
                            dayRow[this.ZaprColumn] = Math.Round(day.zapr, 2);
                            dayRow[this.SlivColumn] = Math.Round(day.sliv, 2);
                            dayRow[this.DistColumn] = Math.Round(day.dist, 2);
                            dayRow[this.DistFuelColumn] = Math.Round(day.dist_fuel, 2);
                            this.dataTable.Rows.Add(dayRow);
                        }

                        DataRow sensorRow = this.sensTable.NewRow();
                        sensorRow[this.sSensUidColumn] = sensKey;
                        sensorRow[this.sObjUidColumn] = data[k].objUid;
                        sensorRow[this.sObjectNameColumn] = data[k].objName;
                        sensorRow[this.sSensorNameColumn] = sens.sensorName;
                        // The period starts with the first day's start level and ends with the
                        // last day's stop level.
                        if (sens.days.Count > 0)
                        {
                            sensorRow[this.sStartFuelColumn] = Math.Round(sens.days[0].start_fuel, 2);
                            sensorRow[this.sStopFuelColumn] = Math.Round(sens.days[sens.days.Count - 1].stop_fuel, 2);
                        }
                        sensorRow[this.sTotalFuelColumn] = Math.Round(fuel, 2);
                        sensorRow[this.sTotalZaprColumn] = Math.Round(zapr, 2);
                        sensorRow[this.sTotalSlivColumn] = Math.Round(sliv, 2);
                        sensorRow[this.sTotalDistColumn] = Math.Round(dist, 2);

                        // The graph is built only when the box is checked and the sensor has at
                        // least one normalised point. Otherwise sGraphColumn stays DBNull and no
                        // Graph rows are added.
                        if (this.GraphcheckBox.Checked && sens.graphInfo != null && sens.graphInfo.normListPoint.Count > 0)
                        {
                            List<object> xVals = new List<object>();
                            List<double> yVals = new List<double>();
                            for (int j = 0; j < sens.graphInfo.normListPoint.Count; j++)
                            {
                                // Each point goes both to the image data, with X unchanged, and to
                                // a Graph row, with X stored as text and Y rounded to two places.
                                xVals.Add(sens.graphInfo.normListPoint[j].X);
                                yVals.Add(sens.graphInfo.normListPoint[j].Y);

                                DataRow graphRow = this.graphTable.NewRow();
                                graphRow[this.graphSensUidColumn] = sensKey;
                                graphRow[this.XColumn] = Convert.ToString(sens.graphInfo.normListPoint[j].X);
                                graphRow[this.YColumn] = Math.Round(sens.graphInfo.normListPoint[j].Y, 2);
                                this.graphTable.Rows.Add(graphRow);
                            }
                            // A new graph form is created and disposed for each sensor; its result
                            // is stored in the object-typed sGraphColumn for the template to
                            // print.
                            fmReportGraphForm graphForm = new fmReportGraphForm();
                            sensorRow[this.sGraphColumn] = graphForm.getGraph("", true, xVals, yVals, "л", sens.sensorName, "Время", false);
                            graphForm.Dispose();
                        }
                        // The sensor row is added after its Data and Graph rows. This works
                        // because the relations were built without constraints, so child rows need
                        // no existing parent.
                        this.sensTable.Rows.Add(sensorRow);
                    }
                }
            }
            catch (Exception exception)
            {
                // Rows added before the exception stay in the tables, so a later export prints the
                // partial result.
                fmServer.OnError(exception);
            }
        }

        /// <summary>
        /// filename is passed by ref so the caller gets the name with the format's extension
        /// appended. On a null document, an unknown repType or an exception, no file is written.
        /// </summary>
        public void exportReport(ref string filename, string repType)
        {
            try
            {
                fmServer.debugLog(filename);
                // The document is rendered from whatever the tables hold at this point, so
                // generateReport has to run first.
                Document report = this.inlineReportSlot1.RenderDocument();
                if (report == null)
                {
                    fmServer.debugLog("null document!!!");
                    return;
                }
                // Matching ignores case, so "PDF" and "pdf" both pick the PDF filter and "report"
                // becomes "report.pdf". Any other value leaves filename unchanged.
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

        private void reportManager_HyperlinkClick(object sender, HyperlinkEventArgs e)
        {
            // Every hyperlink click in the report is marked handled.
            e.Handled = true;
        }

        protected override void Dispose(bool disposing)
        {
            // The report manager, the slot and the export filters were all created on components,
            // so they are disposed here.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the four tables, their columns, relations and the key constraint, sets up the
        /// export filters, and lays out the controls. The report template is read from the form's
        /// resources into inlineReportSlot1.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(fmNewFuelReportForm2));
            this.reportManager = new ReportManager(this.components);
            this.inlineReportSlot1 = new InlineReportSlot(this.components);
            this.pdfExportFilter1 = new PdfExportFilter(this.components);
            this.emfExportFilter1 = new EmfExportFilter(this.components);
            this.csvExportFilter1 = new CsvExportFilter(this.components);
            this.excelExportFilter1 = new ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new RtfExportFilter(this.components);
            this.dataSet1 = new DataSet();
            this.objTable = new DataTable();
            this.nObjUidColumn = new DataColumn();
            this.nObjectNameColumn = new DataColumn();
            this.nPeriodColumn = new DataColumn();
            this.nCompanyNameColumn = new DataColumn();
            this.nCompanyLogoColumn = new DataColumn();
            this.sensTable = new DataTable();
            this.sSensUidColumn = new DataColumn();
            this.sObjUidColumn = new DataColumn();
            this.sObjectNameColumn = new DataColumn();
            this.sSensorNameColumn = new DataColumn();
            this.sStartFuelColumn = new DataColumn();
            this.sStopFuelColumn = new DataColumn();
            this.sTotalFuelColumn = new DataColumn();
            this.sTotalZaprColumn = new DataColumn();
            this.sTotalSlivColumn = new DataColumn();
            this.sTotalDistColumn = new DataColumn();
            this.sGraphColumn = new DataColumn();
            this.dataTable = new DataTable();
            this.dSensUidColumn = new DataColumn();
            this.DateColumn = new DataColumn();
            this.StartFuelColumn = new DataColumn();
            this.StopFuelColumn = new DataColumn();
            this.FuelColumn = new DataColumn();
            this.ZaprColumn = new DataColumn();
            this.SlivColumn = new DataColumn();
            this.DistColumn = new DataColumn();
            this.DistFuelColumn = new DataColumn();
            this.graphTable = new DataTable();
            this.graphSensUidColumn = new DataColumn();
            this.XColumn = new DataColumn();
            this.YColumn = new DataColumn();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.FirstDatedateTimePicker = new DateTimePicker();
            this.SecondDatedateTimePicker = new DateTimePicker();
            this.SplitCheckBox = new CheckBox();
            this.GraphcheckBox = new CheckBox();
            this.CreateButton = new Button();
            this.ObjectsTreeView = new TreeView();
            this.reportViewer1 = new ReportViewer();
            ((ISupportInitialize)this.dataSet1).BeginInit();
            ((ISupportInitialize)this.objTable).BeginInit();
            ((ISupportInitialize)this.sensTable).BeginInit();
            ((ISupportInitialize)this.dataTable).BeginInit();
            ((ISupportInitialize)this.graphTable).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            base.SuspendLayout();
            this.reportManager.DataSources = new ObjectPointerCollection(new string[] { "Base" }, new object[] { this.dataSet1 });
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new ReportSlot[] { this.inlineReportSlot1 });
            this.reportManager.StringRegKey = "{REPORTING_LICENSE_KEY}";
            this.reportManager.HyperlinkClick += new HyperlinkEventHandler(this.reportManager_HyperlinkClick);
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Tables.AddRange(new DataTable[] { this.objTable, this.sensTable, this.dataTable, this.graphTable });
            this.dataSet1.Relations.AddRange(new DataRelation[] {
                new DataRelation("Relation1", "Objects", "Sensors", new string[] { "nObjUidColumn" }, new string[] { "sObjUidColumn" }, false),
                new DataRelation("Relation2", "Sensors", "Data", new string[] { "sSensUidColumn" }, new string[] { "dSensUidColumn" }, false),
                new DataRelation("Relation3", "Sensors", "Graph", new string[] { "sSensUidColumn" }, new string[] { "graphSensUidColumn" }, false) });
            this.objTable.Columns.AddRange(new DataColumn[] { this.nObjUidColumn, this.nObjectNameColumn, this.nPeriodColumn, this.nCompanyNameColumn, this.nCompanyLogoColumn });
            this.objTable.Constraints.AddRange(new Constraint[] { new UniqueConstraint("Constraint1", new string[] { "nObjUidColumn" }, false) });
            this.objTable.TableName = "Objects";
            this.nObjUidColumn.ColumnName = "nObjUidColumn";
            this.nObjUidColumn.DataType = typeof(long);
            this.nObjectNameColumn.Caption = "Объект";
            this.nObjectNameColumn.ColumnName = "nObjectNameColumn";
            this.nPeriodColumn.Caption = "Период";
            this.nPeriodColumn.ColumnName = "nPeriodColumn";
            this.nCompanyNameColumn.ColumnName = "nCompanyNameColumn";
            this.nCompanyLogoColumn.ColumnName = "nCompanyLogoColumn";
            this.nCompanyLogoColumn.DataType = typeof(object);
            this.sensTable.Columns.AddRange(new DataColumn[] { this.sSensUidColumn, this.sObjUidColumn, this.sObjectNameColumn, this.sSensorNameColumn, this.sStartFuelColumn, this.sStopFuelColumn, this.sTotalFuelColumn, this.sTotalZaprColumn, this.sTotalSlivColumn, this.sTotalDistColumn, this.sGraphColumn });
            this.sensTable.TableName = "Sensors";
            this.sSensUidColumn.ColumnName = "sSensUidColumn";
            this.sSensUidColumn.DataType = typeof(long);
            this.sObjUidColumn.ColumnName = "sObjUidColumn";
            this.sObjUidColumn.DataType = typeof(long);
            this.sObjectNameColumn.Caption = "Объект";
            this.sObjectNameColumn.ColumnName = "sObjectNameColumn";
            this.sSensorNameColumn.Caption = "Датчик";
            this.sSensorNameColumn.ColumnName = "sSensorNameColumn";
            this.sStartFuelColumn.Caption = "Топливо в начале, л";
            this.sStartFuelColumn.ColumnName = "sStartFuelColumn";
            this.sStartFuelColumn.DataType = typeof(double);
            this.sStopFuelColumn.Caption = "Топливо в конце, л";
            this.sStopFuelColumn.ColumnName = "sStopFuelColumn";
            this.sStopFuelColumn.DataType = typeof(double);
            this.sTotalFuelColumn.Caption = "Расход, л";
            this.sTotalFuelColumn.ColumnName = "sTotalFuelColumn";
            this.sTotalFuelColumn.DataType = typeof(double);
            this.sTotalZaprColumn.Caption = "Заправлено, л";
            this.sTotalZaprColumn.ColumnName = "sTotalZaprColumn";
            this.sTotalZaprColumn.DataType = typeof(double);
            this.sTotalSlivColumn.Caption = "Слито, л";
            this.sTotalSlivColumn.ColumnName = "sTotalSlivColumn";
            this.sTotalSlivColumn.DataType = typeof(double);
            this.sTotalDistColumn.Caption = "Пробег, км";
            this.sTotalDistColumn.ColumnName = "sTotalDistColumn";
            this.sTotalDistColumn.DataType = typeof(double);
            this.sGraphColumn.ColumnName = "sGraphColumn";
            this.sGraphColumn.DataType = typeof(object);
            this.dataTable.Columns.AddRange(new DataColumn[] { this.dSensUidColumn, this.DateColumn, this.StartFuelColumn, this.StopFuelColumn, this.FuelColumn, this.ZaprColumn, this.SlivColumn, this.DistColumn, this.DistFuelColumn });
            this.dataTable.TableName = "Data";
            this.dSensUidColumn.ColumnName = "dSensUidColumn";
            this.dSensUidColumn.DataType = typeof(long);
            this.DateColumn.Caption = "Дата";
            this.DateColumn.ColumnName = "DateColumn";
            this.StartFuelColumn.Caption = "Топливо в начале, л";
            this.StartFuelColumn.ColumnName = "StartFuelColumn";
            this.StartFuelColumn.DataType = typeof(double);
            this.StopFuelColumn.Caption = "Топливо в конце, л";
            this.StopFuelColumn.ColumnName = "StopFuelColumn";
            this.StopFuelColumn.DataType = typeof(double);
            this.FuelColumn.Caption = "Расход, л";
            this.FuelColumn.ColumnName = "FuelColumn";
            this.FuelColumn.DataType = typeof(double);
            this.ZaprColumn.Caption = "Заправлено, л";
            this.ZaprColumn.ColumnName = "ZaprColumn";
            this.ZaprColumn.DataType = typeof(double);
            this.SlivColumn.Caption = "Слито, л";
            this.SlivColumn.ColumnName = "SlivColumn";
            this.SlivColumn.DataType = typeof(double);
            this.DistColumn.Caption = "Пробег, км";
            this.DistColumn.ColumnName = "DistColumn";
            this.DistColumn.DataType = typeof(double);
            this.DistFuelColumn.Caption = "Расход на 100 км, л";
            this.DistFuelColumn.ColumnName = "DistFuelColumn";
            this.DistFuelColumn.DataType = typeof(double);
            this.graphTable.Columns.AddRange(new DataColumn[] { this.graphSensUidColumn, this.XColumn, this.YColumn });
            this.graphTable.TableName = "Graph";
            this.graphSensUidColumn.ColumnName = "graphSensUidColumn";
            this.graphSensUidColumn.DataType = typeof(long);
            this.XColumn.Caption = "Время";
            this.XColumn.ColumnName = "XColumn";
            this.YColumn.Caption = "Уровень, л";
            this.YColumn.ColumnName = "YColumn";
            this.YColumn.DataType = typeof(double);
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = new ExtraParameters();
            this.pdfExportFilter1.ImageQuality = 100;
            this.emfExportFilter1.ExtraParameters = new ExtraParameters();
            this.csvExportFilter1.ExtraParameters = new ExtraParameters();
            this.excelExportFilter1.ExtraParameters = new ExtraParameters();
            this.excelXmlExportFilter1.ExtraParameters = new ExtraParameters();
            this.htmlExportFilter1.ExtraParameters = new ExtraParameters();
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Positioned;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.GIF;
            this.htmlExportFilter1.InsertHyperLinks = false;
            this.rtfExportFilter1.ExtraParameters = new ExtraParameters();
            this.rtfExportFilter1.JpegQuality = 100;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 231f));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Left;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 160f));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel1.Size = new Size(0xe7, 0x176);
            this.tableLayoutPanel1.TabIndex = 9;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.FirstDatedateTimePicker, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.SecondDatedateTimePicker, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.SplitCheckBox, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.GraphcheckBox, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 6);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 7;
            this.tableLayoutPanel2.Size = new Size(0xe1, 0x9a);
            this.tableLayoutPanel2.TabIndex = 7;
            this.label1.AutoSize = true;
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Показать данные с";
            this.label2.AutoSize = true;
            this.label2.Name = "label2";
            this.label2.TabIndex = 1;
            this.label2.Text = "по";
            this.FirstDatedateTimePicker.Dock = DockStyle.Fill;
            this.FirstDatedateTimePicker.Name = "FirstDatedateTimePicker";
            this.FirstDatedateTimePicker.TabIndex = 2;
            this.SecondDatedateTimePicker.Dock = DockStyle.Fill;
            this.SecondDatedateTimePicker.Name = "SecondDatedateTimePicker";
            this.SecondDatedateTimePicker.TabIndex = 3;
            this.SplitCheckBox.AutoSize = true;
            this.SplitCheckBox.Name = "SplitCheckBox";
            this.SplitCheckBox.TabIndex = 4;
            this.SplitCheckBox.Text = "Разбить по дням";
            this.SplitCheckBox.UseVisualStyleBackColor = true;
            this.GraphcheckBox.AutoSize = true;
            this.GraphcheckBox.Name = "GraphcheckBox";
            this.GraphcheckBox.TabIndex = 5;
            this.GraphcheckBox.Text = "Графики";
            this.GraphcheckBox.UseVisualStyleBackColor = true;
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new Size(70, 0x16);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new EventHandler(this.CreateButton_Click);
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = DockStyle.Fill;
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.TabIndex = 8;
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
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x2f0, 0x176);
            base.Controls.Add(this.reportViewer1);
            base.Controls.Add(this.tableLayoutPanel1);
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.Name = "fmNewFuelReportForm2";
            this.Text = "Отчет по расходу топлива";
            ((ISupportInitialize)this.dataSet1).EndInit();
            ((ISupportInitialize)this.objTable).EndInit();
            ((ISupportInitialize)this.sensTable).EndInit();
            ((ISupportInitialize)this.dataTable).EndInit();
            ((ISupportInitialize)this.graphTable).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
