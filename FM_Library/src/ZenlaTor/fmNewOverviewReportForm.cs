/*
 * Builds and exports a per-vehicle summary report of fuel, distance, speed and time figures.
 * generateReport turns a uid-keyed Hashtable of OverviewReportClass results into rows of two
 * tables in dataSet1. Objects holds a header row per vehicle and Data holds its figures, and
 * Relation1 joins them on the uid. reportManager hands dataSet1 to the inline report under the
 * name Base, which reportViewer1 displays and exportReport renders to a file. PrevSinceDate and
 * PrevToDate must be set before generateReport, and exportReport renders whatever the tables hold
 * when it is called.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using PerpetuumSoft.Reporting.View;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.Csv;

using FM_Library;

using System.IO;
using System.Text;
using System.Collections.Generic;

using PerpetuumSoft.Reporting.Export.ExcelXml;

namespace ZenlaTor
{
    /// <summary>
    /// Форма общего отчета по объектам.
    /// </summary>
    public class fmNewOverviewReportForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shows inlineReportSlot1 fitted to width, with its own open, save, refresh, designer,
        /// content and status bar parts hidden.
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button CreateButton;
        /// <summary>
        /// Exposes dataSet1 to the inline report as the data source named Base.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// Table named Objects: one header row per vehicle in obj with name, period, company name
        /// and logo, plus one summary row with uid -1 when diagrams are on.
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
        private System.Data.DataColumn nStartRunColumn;
        private System.Data.DataColumn nStopRunColumn;
        private System.Data.DataColumn nPrintColumn;
        private System.Data.DataColumn VisiblePrintColumn;
        private System.Data.DataColumn nTotalFuelColumn;
        /// <summary>
        /// Table named Data: one row of figures per vehicle that has results, tied to Objects by
        /// ObRelUidColumn through Relation1. The relation is built without constraints, so no
        /// uniqueness or parent check is enforced when rows are added.
        /// </summary>
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn DistColumn;
        private System.Data.DataColumn RunColumn;
        private System.Data.DataColumn SpeedColumn;
        private System.Data.DataColumn ObRelUidColumn;
        private System.Data.DataColumn FuelColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private System.Data.DataColumn StartFuelColumn;
        private System.Data.DataColumn StopFuelColumn;
        private System.Data.DataColumn ZaprColumn;
        private System.Data.DataColumn SlivColumn;
        private System.Data.DataColumn NormFuelColumn;
        private System.Data.DataColumn MotoColumn;
        private System.Data.DataColumn MotoFuelColumn;
        private System.Data.DataColumn nTotalDopDeviceColumn;
        private System.Data.DataColumn dopDeviceColumn;
        private System.Data.DataColumn maxSpeedColumn;
        private System.Data.DataColumn avgSpeedColumn;
        private System.Data.DataColumn diagrammColumn;
        private System.Data.DataColumn holHodColumn;
        private System.Data.DataColumn parkColumn;
        private System.Data.DataColumn distFuelColumn;
        private System.Data.DataColumn showDiagrammColumn;
        /// <summary>
        /// Read by generateReport for every row. When it is checked, each Data row gets a work-time
        /// diagram image and the summary rows are added at the end.
        /// </summary>
        private System.Windows.Forms.CheckBox showDiagrammCheckBox;
        private System.Data.DataColumn showCaptionColumn;
        private int period = 50; // минимальная длительность периода накопления с точностью до минут 
        private int max_range = 200;
        private int epsilon = 5;
        /// <summary>
        /// Start and end of the report period, printed in every Objects row as "dd.MM.yy HH:mm -
        /// dd.MM.yy HH:mm". If they are left unset, both show the default DateTime as 01.01.01
        /// 00:00.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();

        private Hashtable data1 = new Hashtable();
        private List<fmObject> prev_obj = new List<fmObject>();

        private System.ComponentModel.IContainer components = null;

        public fmNewOverviewReportForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// The adapters are registered through static calls on the filter types, so they apply to
        /// those filter classes and not only to this form's instances. CSV and EMF keep their
        /// default adapters.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Установка нового адаптера фильтра PdfTextBoxAdapter    
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
        }

        private bool equalsObjectsList(List<fmObject> list1, List<fmObject> list2)
        {
            // Compares two lists as sets of Uid values while ignoring order. Different lengths are
            // unequal without further checks. Duplicate uids count as many times as they appear.
            if (list1.Count != list2.Count) return false;
            List<long> uids1 = new List<long>();
            List<long> uids2 = new List<long>();
            for (int i = 0; i < list1.Count; i++)
            {
                uids1.Add(list1[i].Uid);
                uids2.Add(list2[i].Uid);
            }
            // Sorting lets one pass compare the lists pairwise. Uids 7,3 and 3,7 both become 3,7
            // and compare equal, while 1,1 and 1,2 differ at the second place.
            uids1.Sort();
            uids2.Sort();
            bool equal = true;
            for (int i = 0; i < uids1.Count; i++)
                if (uids1[i] != uids2[i])
                {
                    equal = false;
                    break;
                }
            return equal;
        }
        
        private string timeSpanToStr(TimeSpan ts)
        {
            // s starts as the full ToString text, fractional seconds included, and the caller gets
            // it if the shortening throws.
            string s = ts.ToString();
            try
            {
                String result = new TimeSpan(ts.Ticks - ts.Ticks % TimeSpan.TicksPerSecond).ToString().Replace(".", "д ");
                // TimeSpan.ToString gives "[d.]hh:mm:ss[.fffffff]". The value is cut to whole
                // seconds first, so the only dot left is the day dot, which becomes the day mark.
                // The last three characters, the seconds, are cut off: "1.02:03:04" becomes
                // "1д 02:03". If anything throws, the plain ToString text is returned.
                result = result.Remove(result.Length - 3);
                s = result;
            }
            catch (Exception e)
            {
                // The error is only reported, and the method still returns the fallback text.
                fmServer.OnError(e);
            }
            return s;
        }


        private void CreateButton_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Appends rows to objTable and dataTable without clearing them first, so a second call
        /// adds to the earlier rows. The period text comes from PrevSinceDate and PrevToDate, which
        /// must be set before this call. Errors go to fmServer.OnError and are not rethrown.
        /// </summary>
        public void generateReport(Hashtable data, List<fmObject> obj)
        {
            try
            {
                // Counts the vehicles that got a diagram. It is the divisor for the averages on
                // the summary row.
                int diagramCount = 0;

                // These sums grow only inside the diagram branch, so they stay zero when the box
                // is unchecked.
                TimeSpan timeRun = new TimeSpan();
                TimeSpan timeStop = new TimeSpan();
                TimeSpan timeParking = new TimeSpan();

                for (int i = 0; i < obj.Count; i++)
                {
                    // An Objects row is added for every vehicle in obj, in list order, before its
                    // figures are looked up.
                    DataRow row = objTable.NewRow();

                    row[nObjUidColumn] = obj[i].Uid;
                    row[nObjectNameColumn] = obj[i].Name;
                    row[nPeriodColumn] = String.Format("{0} - {1}",this.PrevSinceDate.ToString("dd.MM.yy HH:mm"), this.PrevToDate.ToString("dd.MM.yy HH:mm"));
                    
                    // название и логотип компании
                    String logoPath = fmServer.logoPath;
                    String companyPath = fmServer.companyPath;
                    // The company file and the logo are read again for every row. If either is
                    // missing the read throws, and the outer catch then stops the whole report
                    // after the rows already added.
                    String[] lines = File.ReadAllLines(companyPath, Encoding.Default);
                    // This name is used only when the company file is empty. Otherwise its first
                    // line is taken.
                    String name = "ООО \"Пример\"";

                    if (lines.Length > 0) name = lines[0];

                    // Each row gets its own Image loaded from the logo file and placed in the
                    // object-typed logo column.
                    row[nCompanyLogoColumn] = Image.FromFile(logoPath);
                    row[nCompanyNameColumn] = name;

                    objTable.Rows.Add(row);


                    // A vehicle with no entry in data still keeps its Objects row with name and
                    // period, but it gets no Data row.
                    OverviewReportClass overview = (OverviewReportClass)data[obj[i].Uid];

                    if (overview == null) continue;

                    // A vehicle's figures land in a single Data row whose ObRelUidColumn holds the
                    // same uid as its Objects row.
                    DataRow overviewRow = dataTable.NewRow();

                    overviewRow[ObRelUidColumn] = obj[i].Uid;
                    overviewRow[StartFuelColumn] = overview.startFuel;
                    overviewRow[StopFuelColumn] = overview.stopFuel;
                    overviewRow[ZaprColumn] = overview.Zapravki;
                    overviewRow[SlivColumn] = overview.Sliv;
                    overviewRow[FuelColumn] = overview.Fuel;
                    overviewRow[NormFuelColumn] = overview.NormFuel;
                    overviewRow[DistColumn] = overview.Distance;

                    
                    // Times go in as text from timeSpanToStr. MotoColumn, RunColumn, parkColumn,
                    // holHodColumn and dopDeviceColumn have no DataType set, so they hold strings.
                    overviewRow[MotoColumn] = timeSpanToStr(overview.MotoHours);
                   
                    overviewRow[RunColumn] = timeSpanToStr(overview.RunTime);


                    // Fuel per 100 units of distance, skipped at zero distance. 30 fuel over 250
                    // distance gives 12.00. Left unset, the cell stays empty.
                    if (overview.Distance > 0)
                        overviewRow[distFuelColumn] = fmUtils.doubleToStr(overview.Fuel / overview.Distance * 100, 2);
                    // Average speed counts only driving time. 250 distance over 4 h of driving
                    // gives 62.5.
                    if (overview.RunTime.TotalHours > 0)
                        overviewRow[avgSpeedColumn] = fmUtils.doubleToStr(overview.Distance / overview.RunTime.TotalHours, 1);
                    overviewRow[parkColumn] = timeSpanToStr(overview.ParkingTime);

                    // Idling is engine time minus driving time, clamped at zero so that driving
                    // longer than engine time cannot show as negative idling. With 6 h of engine
                    // time and 4 h 30 min of driving this gives 1 h 30 min.
                    TimeSpan realRun = overview.MotoHours - overview.RunTime;
                    if (realRun < new TimeSpan(0, 0, 0)) realRun = new TimeSpan(0, 0, 0);
                    overviewRow[holHodColumn] = timeSpanToStr(realRun);
                    // maxSpeedColumn has no DataType either, so the value is stored as its text
                    // form.
                    overviewRow[maxSpeedColumn] = overview.maxSpeed;

                    // The report template reads these flags as 1 or 0 and not as booleans.
                    overviewRow[showDiagrammColumn] = showDiagrammCheckBox.Checked?1:0;
                    
                    overviewRow[showCaptionColumn] = 1;

                    if (showDiagrammCheckBox.Checked)
                    {
                        // Parking time minus idling time, clamped at zero. With 5 h of parking and
                        // 1 h 30 min of idling the diagram shows 3 h 30 min.
                        TimeSpan realPark = overview.ParkingTime - realRun;
                        if (realPark < new TimeSpan(0, 0, 0)) realPark = new TimeSpan(0, 0, 0);
                       
                        fmWorkTimeDiagrammForm workTimeDiagrammForm = new fmWorkTimeDiagrammForm(overview.RunTime,
                                                                                                 realPark,
                                                                                                 realRun);

                        // The image from the diagram form goes into diagrammColumn, which is typed
                        // object.
                        overviewRow[diagrammColumn] = workTimeDiagrammForm.getImage();

                        diagramCount ++;
                        // The accumulator names are crossed here: timeParking collects idling
                        // (realRun) and timeStop collects parking minus idling. The summary
                        // diagram reads them in that same order, so both sides must change
                        // together.
                        timeParking+=realRun;
                        timeStop += realPark;
                        timeRun += overview.RunTime; 
                    }

                    // dopDeviceTime is read as hours. A value of 1.5 becomes 01:30:00 and is shown
                    // as 01:30.
                    overviewRow[dopDeviceColumn] = timeSpanToStr(TimeSpan.FromHours(overview.dopDeviceTime));

                    // This holds engine hours, so the column gets fuel per engine hour.
                    // 30 fuel over 6 h gives 5. With no engine time it is 0 instead of a division
                    // by zero.
                    double motoHours = overview.MotoHours.TotalHours;
                    if (motoHours != 0.0)
                        overviewRow[MotoFuelColumn] = overview.Fuel/motoHours;
                    else overviewRow[MotoFuelColumn] = 0;

                    dataTable.Rows.Add(overviewRow);
                }

                if (showDiagrammCheckBox.Checked)
                {
                    // The summary gets its own Objects row with uid -1, and its Data row below
                    // uses -1 as well, so Relation1 joins the two like an ordinary vehicle.
                    DataRow row = objTable.NewRow();

                    row[nObjUidColumn] = -1;
                    row[nObjectNameColumn] = "Итоговая диаграмма";
                    row[nPeriodColumn] = String.Format("{0} - {1}",this.PrevSinceDate.ToString("dd.MM.yy HH:mm"), this.PrevToDate.ToString("dd.MM.yy HH:mm"));
                    
                    // название и логотип компании
                    String logoPath = fmServer.logoPath;
                    String companyPath = fmServer.companyPath;
                    // The company file and logo are read again here. If a read fails, the vehicle
                    // rows already added stay and only the summary rows are lost.
                    String[] lines = File.ReadAllLines(companyPath, Encoding.Default);
                    String name = "ООО \"Пример\"";

                    if (lines.Length > 0) name = lines[0];

                    row[nCompanyLogoColumn] = Image.FromFile(logoPath);
                    row[nCompanyNameColumn] = name;

                    objTable.Rows.Add(row);
                    
                    DataRow summaryRow = dataTable.NewRow();
                    summaryRow[ObRelUidColumn] = -1;
                    
                    if (diagramCount > 0)
                    {
                        // Each total is averaged over the vehicles that produced a diagram, not
                        // over all chosen vehicles, so vehicles with no data do not pull the
                        // average down. Two vehicles with 4 h and 2 h of run time give 3 h. When
                        // no diagram was made the totals stay zero and the division is skipped.
                        timeRun = new TimeSpan(timeRun.Ticks / diagramCount);
                        timeStop= new TimeSpan(timeStop.Ticks / diagramCount);
                        timeParking = new TimeSpan(timeParking.Ticks / diagramCount);
                    }

                    // When diagramCount is zero, the summary diagram is built from three zero
                    // spans.
                    fmWorkTimeDiagrammForm workTimeDiagrammForm = new fmWorkTimeDiagrammForm(timeRun,
                                                                                                 timeStop,
                                                                                                 timeParking);
                    summaryRow[diagrammColumn] = workTimeDiagrammForm.getImage();

                    // This is always 1 here, since the block runs only when the box is checked.
                    summaryRow[showDiagrammColumn] = showDiagrammCheckBox.Checked?1:0;
                    // Caption flag is 0 only on this summary row; every per-vehicle row gets 1.
                    summaryRow[showCaptionColumn] = 0;

                    dataTable.Rows.Add(summaryRow);
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only a top-level node passes its check state down, and only to its direct children.
            // Checking a child does not change its parent.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode tn in e.Node.Nodes)
                {
                    // Setting Checked raises AfterCheck again for each child, but the level test
                    // above stops any further cascade at level 1.
                    tn.Checked = e.Node.Checked;
                }
            }
        }

        /// Export Report
        public void exportReport(ref string filename, string repType)
        {
            // The caller passes the base path by ref and gets it back with the chosen format's
            // extension added. repType is matched case-insensitively. An unknown type leaves
            // filename unchanged and writes nothing.
            try
            {
                // Rendering runs the inline report over the current contents of dataSet1. A null
                // result ends the method without touching filename.
                PerpetuumSoft.Reporting.DOM.Document doc = inlineReportSlot1.RenderDocument();
                if (doc == null)
                {
                    return;
                }
                switch (repType.ToLower())
                {

                    // Each export is called with false as its last argument, the same way for
                    // every format.
                    case "pdf":
                        // The extension is added before the export call. If the export throws, the
                        // caller still gets the extended name, and the error goes only to
                        // fmServer.OnError.
                        filename += ".pdf";
                        pdfExportFilter1.Export(doc, filename, false);
                        break;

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
                fmServer.OnError(e);
            }

            return;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the report slot, the report manager and the export filters created
            // with it in InitializeComponent, so disposing it disposes them as well.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region
        /// <summary>
        /// Designer-built setup. Columns without a DataType default to string, Relation1 joins
        /// Objects.nObjUidColumn to Data.ObRelUidColumn, and the report template is loaded from the
        /// form's resources. Relations and tables are added to dataSet1 between BeginInit and
        /// EndInit, which lets Relation1 name tables that are added after it.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewOverviewReportForm));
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
			this.showDiagrammCheckBox = new System.Windows.Forms.CheckBox();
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
			this.VisiblePrintColumn = new System.Data.DataColumn();
			this.nTotalFuelColumn = new System.Data.DataColumn();
			this.nTotalDopDeviceColumn = new System.Data.DataColumn();
			this.dataTable = new System.Data.DataTable();
			this.DistColumn = new System.Data.DataColumn();
			this.RunColumn = new System.Data.DataColumn();
			this.SpeedColumn = new System.Data.DataColumn();
			this.ObRelUidColumn = new System.Data.DataColumn();
			this.FuelColumn = new System.Data.DataColumn();
			this.StartFuelColumn = new System.Data.DataColumn();
			this.StopFuelColumn = new System.Data.DataColumn();
			this.ZaprColumn = new System.Data.DataColumn();
			this.SlivColumn = new System.Data.DataColumn();
			this.NormFuelColumn = new System.Data.DataColumn();
			this.MotoColumn = new System.Data.DataColumn();
			this.MotoFuelColumn = new System.Data.DataColumn();
			this.dopDeviceColumn = new System.Data.DataColumn();
			this.maxSpeedColumn = new System.Data.DataColumn();
			this.avgSpeedColumn = new System.Data.DataColumn();
			this.holHodColumn = new System.Data.DataColumn();
			this.parkColumn = new System.Data.DataColumn();
			this.diagrammColumn = new System.Data.DataColumn();
			this.distFuelColumn = new System.Data.DataColumn();
			this.showDiagrammColumn = new System.Data.DataColumn();
			this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
			this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
			this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
			this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
			this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
			this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
			this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
			this.nPrintColumn = new System.Data.DataColumn();
			this.showCaptionColumn = new System.Data.DataColumn();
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
			this.reportViewer1.Location = new System.Drawing.Point(227, 0);
			this.reportViewer1.Name = "reportViewer1";
			this.reportViewer1.PageIndex = 0;
			this.reportViewer1.ShowContent = false;
			this.reportViewer1.ShowDesigner = false;
			this.reportViewer1.ShowOpen = false;
			this.reportViewer1.ShowRefresh = false;
			this.reportViewer1.ShowSave = false;
			this.reportViewer1.ShowStatusBar = false;
			this.reportViewer1.Size = new System.Drawing.Size(837, 603);
			this.reportViewer1.Source = this.inlineReportSlot1;
			this.reportViewer1.StringRegKey = "{REPORTING_LICENSE_KEY}";
			this.reportViewer1.TabIndex = 10;
			this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.FitWidth;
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
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 603);
			this.tableLayoutPanel1.TabIndex = 9;
			// 
			// ObjectsTreeView
			// 
			this.ObjectsTreeView.CheckBoxes = true;
			this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ObjectsTreeView.Location = new System.Drawing.Point(3, 40);
			this.ObjectsTreeView.Name = "ObjectsTreeView";
			this.ObjectsTreeView.ShowNodeToolTips = true;
			this.ObjectsTreeView.Size = new System.Drawing.Size(221, 560);
			this.ObjectsTreeView.TabIndex = 8;
			this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 141F));
			this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.showDiagrammCheckBox, 1, 0);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 1;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(221, 31);
			this.tableLayoutPanel2.TabIndex = 7;
			// 
			// CreateButton
			// 
			this.CreateButton.Location = new System.Drawing.Point(3, 3);
			this.CreateButton.Name = "CreateButton";
			this.CreateButton.Size = new System.Drawing.Size(74, 22);
			this.CreateButton.TabIndex = 6;
			this.CreateButton.Text = "Создать";
			this.CreateButton.UseVisualStyleBackColor = true;
			this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
			// 
			// showDiagrammCheckBox
			// 
			this.showDiagrammCheckBox.AutoSize = true;
			this.showDiagrammCheckBox.Location = new System.Drawing.Point(83, 3);
			this.showDiagrammCheckBox.Name = "showDiagrammCheckBox";
			this.showDiagrammCheckBox.Size = new System.Drawing.Size(134, 17);
			this.showDiagrammCheckBox.TabIndex = 7;
			this.showDiagrammCheckBox.Text = "Показать диаграмму";
			this.showDiagrammCheckBox.UseVisualStyleBackColor = true;
			// 
			// reportManager
			// 
			this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Base"}, new object[] {
            this.dataSet1});
			this.reportManager.OwnerForm = this;
			this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
			this.reportManager.StringRegKey = "{REPORTING_LICENSE_KEY}";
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
            this.VisiblePrintColumn,
            this.nTotalFuelColumn,
            this.nTotalDopDeviceColumn});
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
			// nTotalDopDeviceColumn
			// 
			this.nTotalDopDeviceColumn.ColumnName = "nTotalDopDeviceColumn";
			// 
			// dataTable
			// 
			this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.DistColumn,
            this.RunColumn,
            this.SpeedColumn,
            this.ObRelUidColumn,
            this.FuelColumn,
            this.StartFuelColumn,
            this.StopFuelColumn,
            this.ZaprColumn,
            this.SlivColumn,
            this.NormFuelColumn,
            this.MotoColumn,
            this.MotoFuelColumn,
            this.dopDeviceColumn,
            this.maxSpeedColumn,
            this.avgSpeedColumn,
            this.holHodColumn,
            this.parkColumn,
            this.diagrammColumn,
            this.distFuelColumn,
            this.showDiagrammColumn,
            this.showCaptionColumn});
			this.dataTable.TableName = "Data";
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
			// FuelColumn
			// 
			this.FuelColumn.ColumnName = "FuelColumn";
			this.FuelColumn.DataType = typeof(double);
			// 
			// StartFuelColumn
			// 
			this.StartFuelColumn.ColumnName = "StartFuelColumn";
			this.StartFuelColumn.DataType = typeof(double);
			// 
			// StopFuelColumn
			// 
			this.StopFuelColumn.ColumnName = "StopFuelColumn";
			this.StopFuelColumn.DataType = typeof(double);
			// 
			// ZaprColumn
			// 
			this.ZaprColumn.ColumnName = "ZaprColumn";
			this.ZaprColumn.DataType = typeof(double);
			// 
			// SlivColumn
			// 
			this.SlivColumn.ColumnName = "SlivColumn";
			this.SlivColumn.DataType = typeof(double);
			// 
			// NormFuelColumn
			// 
			this.NormFuelColumn.ColumnName = "NormFuelColumn";
			this.NormFuelColumn.DataType = typeof(double);
			// 
			// MotoColumn
			// 
			this.MotoColumn.ColumnName = "MotoColumn";
			// 
			// MotoFuelColumn
			// 
			this.MotoFuelColumn.ColumnName = "MotoFuelColumn";
			this.MotoFuelColumn.DataType = typeof(double);
			// 
			// dopDeviceColumn
			// 
			this.dopDeviceColumn.ColumnName = "dopDeviceColumn";
			// 
			// maxSpeedColumn
			// 
			this.maxSpeedColumn.ColumnName = "maxSpeedColumn";
			// 
			// avgSpeedColumn
			// 
			this.avgSpeedColumn.ColumnName = "avgSpeedColumn";
			// 
			// holHodColumn
			// 
			this.holHodColumn.ColumnName = "holHodColumn";
			// 
			// parkColumn
			// 
			this.parkColumn.ColumnName = "parkColumn";
			// 
			// diagrammColumn
			// 
			this.diagrammColumn.ColumnName = "diagrammColumn";
			this.diagrammColumn.DataType = typeof(object);
			// 
			// distFuelColumn
			// 
			this.distFuelColumn.ColumnName = "distFuelColumn";
			// 
			// showDiagrammColumn
			// 
			this.showDiagrammColumn.ColumnName = "showDiagrammColumn";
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
			// htmlExportFilter1
			// 
			this.htmlExportFilter1.ExtraParameters = extraParameters6;
			this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Absolute;
			this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Embedded;
			this.htmlExportFilter1.InsertHyperLinks = false;
			// 
			// rtfExportFilter1
			// 
			this.rtfExportFilter1.ExtraParameters = extraParameters7;
			this.rtfExportFilter1.JpegQuality = 100;
			// 
			// nPrintColumn
			// 
			this.nPrintColumn.ColumnName = "nPrintColumn";
			this.nPrintColumn.DataType = typeof(object);
			// 
			// showCaptionColumn
			// 
			this.showCaptionColumn.ColumnName = "showCaptionColumn";
			// 
			// fmNewOverviewReportForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1064, 603);
			this.Controls.Add(this.reportViewer1);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "fmNewOverviewReportForm";
			this.Text = "Общий отчет";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
			this.ResumeLayout(false);

        }
		#endregion
    }

}
