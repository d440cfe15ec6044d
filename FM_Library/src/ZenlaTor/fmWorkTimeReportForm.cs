/*
 * Holds the report data for a work-time report in an in-memory DataSet and uses it to render and
 * export that report. The Company table has one row with the period, company name and logo. The
 * Objects table has one row per object entry. The Data table has one row per zone, plus a total
 * row for each entry that has zones. Callers set PrevSinceDate and PrevToDate, call generateReport
 * to fill the tables, and then call exportReport, which renders the inline report from the current
 * table contents and writes it in the chosen format. OnLoad registers custom TextBox adapters with
 * four of the export filters before any export happens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FM_Library;
using MySql.Data.MySqlClient;
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Graph;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Rtf;

namespace ZenlaTor
{
    /// <summary>
    /// A Windows Forms window. reportManager exposes dataSet1 to the report under the data source
    /// name "Base", and both the viewer and exportReport render through inlineReportSlot1.
    /// </summary>
    public class fmWorkTimeReportForm : Form
    {
        /// <summary>
        /// Shows inlineReportSlot1 in presentation mode, with its open, save, refresh and designer
        /// buttons hidden.
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private TableLayoutPanel tableLayoutPanel1;
        private TreeView ObjectsTreeView;
        private TableLayoutPanel tableLayoutPanel2;
        private Button CreateButton;
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Contains the Objects, Data, Total and Company tables. Relation1 links
        /// Objects.nObjUidColumn to Data.ObRelUidColumn and is backed by a foreign key constraint
        /// on Data.
        /// </summary>
        private DataSet dataSet1;
        /// <summary>
        /// The "Objects" table. A unique constraint on nObjUidColumn means that adding a second row
        /// with the same key throws.
        /// </summary>
        private DataTable objTable;
        private DataColumn nObjUidColumn;
        private DataColumn nObjectNameColumn;

        /// <summary>
        /// generateReport formats both dates as dd.MM.yy HH:mm. Left at the default value, each one
        /// prints as "01.01.01 00:00".
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();//дата начала в последнем отчете
        public DateTime PrevToDate = new DateTime();// дата конца в последнем отчете

        private List<fmObject> prev_obj = new List<fmObject>(); //объекты в последнем отчете
        private DataColumn nPeriodColumn;
        private DataColumn nCompanyNameColumn;
        /// <summary>
        /// The "Data" table holds zone rows and "Итого" rows. Each row is tied to its parent object
        /// row through the string in ObRelUidColumn.
        /// </summary>
        private DataTable dataTable;
        private DataColumn ZoneNameColumn;
        private DataColumn ObRelUidColumn;
        /// <summary>
        /// The "Total" table. ObjToTotalUidColumn is typed long and TotalDistColumn is typed
        /// double; its other columns keep the default string type.
        /// </summary>
        private DataTable totalTable;
        private DataColumn ObjToTotalUidColumn;
        private DataColumn TotalZoneNameColumn;
        private DataColumn TotalZoneTypeColumn;
        private DataColumn TotalNumColumn;
        private DataColumn TotalDistColumn;
        private DataColumn TotalProcColumn;
        private DataColumn TotalTimeColumn;
        private DataColumn nCompanyLogoColumn;
        /// <summary>
        /// Its report layout is loaded from the form's resources in InitializeComponent, and it
        /// reads its data from reportManager's "Base" source.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        /// <summary>
        /// There is one export filter per output format, and exportReport chooses among them by its
        /// repType argument.
        /// </summary>
        private PdfExportFilter pdfExportFilter1;
        private EmfExportFilter emfExportFilter1;
        private ExcelExportFilter excelExportFilter1;
        private ExcelXmlExportFilter excelXmlExportFilter1;
        private RtfExportFilter rtfExportFilter1;
        private HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        /// <summary>
        /// The "Company" table. generateReport adds one row to it per call, and the logo column is
        /// typed object so that it can hold an Image.
        /// </summary>
        private System.Data.DataTable compDataTable;
        private System.Data.DataColumn compNameColumn;
        private System.Data.DataColumn compLogoColumn;
        private System.Data.DataColumn compPeriodColumn;
        private DataColumn objWorkDistColumn;
        private DataColumn objWorkFuelColumn;
        private DataColumn objWorkRunColumn;
        private DataColumn objWorkParkColumn;
        private DataColumn objWorkMotoColumn;
        private DataColumn objRestDistColumn;
        private DataColumn objRestFuelColumn;
        private DataColumn objRestRunColumn;
        private DataColumn objRestParkColumn;
        private DataColumn objRestMotoColumn;
        private DataColumn zoneWorkDistColumn;
        private DataColumn zoneWorkFuelColumn;
        private DataColumn zoneWorkTimeColumn;
        private DataColumn zoneRestDistColumn;
        private DataColumn zoneRestFuelColumn;
        private DataColumn zoneRestTimeColumn;

        /// <summary>
        /// Holds the report slot, the report manager and the export filters, because each was
        /// constructed with this container. Dispose releases them through it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// After construction every table is empty, and generateReport is what fills them.
        /// </summary>
        public fmWorkTimeReportForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// base.OnLoad raises the Load event first, so Load handlers run before the adapters below
        /// are registered.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Custom adapters for TextBox are registered with the PDF, Excel, HTML and RTF filters
            // on every load of the form. CSV and EMF use their default rendering.
            PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
        }

        /// <summary>
        /// Compares two object lists by their sorted Uid values, so order does not matter but
        /// duplicate Uids do count: {1,1,2} and {1,2,2} are unequal.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> list1, List<fmObject> list2)
        {
            // The Uids are copied into new lists, so sorting them leaves the callers' lists in
            // their original order.
            List<long> list1uids = new List<long>();
            List<long> list2uids = new List<long>();
            // Lists of different length are never equal; this check also keeps the index loop
            // below inside both lists.
            if (list1.Count != list2.Count) return false;
            // This single loop can index both lists because their counts were just checked to be
            // equal.
            for (int i = 0; i < list1.Count; i++)
            {
                list1uids.Add(list1[i].Uid);
                list2uids.Add(list2[i].Uid);
            }
            // After sorting, {3,1} and {1,3} both become {1,3} and compare as equal.
            list1uids.Sort();
            list2uids.Sort();
            bool ret = true;
            // The first position where the sorted Uids differ settles the result, so the loop
            // stops there.
            for (int i = 0; i < list1uids.Count; i++)
            {
                if (list1uids[i] != list2uids[i])
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// generateReport formats every time column with this method. A negative span works the
        /// same way, so -01:00:00 becomes "-01:00".
        /// </summary>
        string timeSpanToStr(TimeSpan ts)
        {
            string ret = ts.ToString();
            // TimeSpan.ToString gives "[-]d.hh:mm:ss[.fffffff]"; the day separator becomes "д "
            // and the last three characters are cut, so 1.02:30:00 shows as "1д 02:30". A span
            // with fractional seconds also contains a second dot, which is replaced too and leaves
            // the seconds partly cut.
            try { string formatted = ts.ToString().Replace(".", "д ");
            // For a span under one day there is no dot, so 02:30:00 becomes "02:30". The catch
            // keeps the plain ToString text if Remove fails.
            formatted = formatted.Remove(formatted.Length - 3);
             ret = formatted;
            }
            catch (Exception) { }
            return ret;
        }

        private void CreateButton_Click(object sender, EventArgs e)

        {  
        }
        /// <summary>
        /// Наполнение данными отчета
        /// </summary>
        /// <param name="data">объекты и диапазоны</param>
        public void generateReport(List<fmObjWorkTimeInfo> data)
        {
            // Any failure, including a missing company or logo file, is passed to
            // fmServer.OnError. Rows added before the failure stay in the tables.
            try
            {
                //ЗАПОЛНЕНИЕ общей информации (даты, компания, логотип)
                DataRow compRow = this.compDataTable.NewRow();
                // The period comes from PrevSinceDate and PrevToDate, so these must be set before
                // generateReport is called.
                compRow[compPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                // Both paths are read from static members of fmServer on every call. A missing
                // file throws, and the catch below handles it.
                string logopath = fmServer.logoPath; //путь к папке с логотипом
                string companypath = fmServer.companyPath;
                // Only the first line of the company file is used as the name; an empty file keeps
                // the default name.
                string[] companyLines = File.ReadAllLines(companypath, Encoding.Default);
                string comp_name = "ООО \"Пример\"";

                if (companyLines.Length>0)
                comp_name = companyLines[0];      
                // Image.FromFile keeps the logo file open for as long as the image lives.
                compRow[compLogoColumn] = Image.FromFile(logopath);
                compRow[compNameColumn] = comp_name;
                // Image.FromFile runs before this Add, so if the logo fails to load, no company
                // row is added at all.
                compDataTable.Rows.Add(compRow);

                // Rows are added to the existing tables without clearing them first, so each call
                // adds to what earlier calls left.
                for (int i = 0; i < data.Count; i++)
                {
                    // Each entry in data becomes exactly one Objects row. Double values are
                    // formatted with fmUtils.doubleToStr and spans with timeSpanToStr.
                    DataRow objRow = objTable.NewRow();
                    objRow[objRestDistColumn] = fmUtils.doubleToStr(data[i].restDist);
                    objRow[objRestFuelColumn] = fmUtils.doubleToStr(data[i].restFuel);
                    objRow[objRestMotoColumn] = timeSpanToStr(data[i].restMoto);
                    objRow[objRestParkColumn] = timeSpanToStr(data[i].restPark);
                    objRow[objRestRunColumn] = timeSpanToStr(data[i].restRun);
                    objRow[objWorkDistColumn] = fmUtils.doubleToStr(data[i].workDist);
                    objRow[objWorkFuelColumn] = fmUtils.doubleToStr(data[i].workFuel);
                    objRow[objWorkMotoColumn] = timeSpanToStr(data[i].workMoto);
                    objRow[objWorkParkColumn] = timeSpanToStr(data[i].workPark);
                    objRow[objWorkRunColumn] = timeSpanToStr(data[i].workRun);
                    // nObjUidColumn has a unique constraint, and data holds one entry per day plus
                    // a total (day = MaxValue) for each object, so the key is the object and day.
                    objRow[nObjUidColumn] = data[i].objId.ToString() + data[i].day.ToString();
                    // The object name carries its workTime value in parentheses, so the report
                    // groups rows by this label.
                    objRow[nObjectNameColumn] = data[i].objName+"("+data[i].workTime+")";
                    // If the key is a duplicate, Rows.Add throws a ConstraintException. The outer
                    // catch then ends the whole loop, so the remaining entries are not added.
                    objTable.Rows.Add(objRow);
                    //ЗАПОЛНЕНИЕ зон для объекта
                    double objWorkDistTotal = 0.0;
                    // These accumulators start at zero for each entry, so each total covers only
                    // the zones of the current entry.
                    double objWorkFuelTotal = 0.0;
                    TimeSpan objWorkTimeTotal = new TimeSpan();
                    double objRestDistTotal = 0.0;
                    double objRestFuelTotal = 0.0;
                    TimeSpan objRestTimeTotal = new TimeSpan();
                    for (int j = 0; j < data[i].zonesInfo.Count; j++)
                    {
                        // Each zone of the entry becomes one Data row under the key of the current
                        // object row. For example, objId 12 with day 3 gives the key "123".
                        DataRow zoneRow = dataTable.NewRow();
                        zoneRow[ZoneNameColumn] = data[i].zonesInfo[j].zoneName;
                        // Zone rows are tied to their object through ObRelUidColumn and Relation1;
                        // the foreign key requires the object row to be added first, which is why
                        // objTable.Rows.Add comes before this loop.
                        zoneRow[ObRelUidColumn] = data[i].objId.ToString() + data[i].day.ToString();
                        zoneRow[zoneRestDistColumn] = fmUtils.doubleToStr(data[i].zonesInfo[j].restDist);
                        zoneRow[zoneRestFuelColumn] = fmUtils.doubleToStr(data[i].zonesInfo[j].restFuel);
                        zoneRow[zoneRestTimeColumn] = timeSpanToStr(data[i].zonesInfo[j].restTime);
                        zoneRow[zoneWorkDistColumn] = fmUtils.doubleToStr(data[i].zonesInfo[j].workDist);
                        zoneRow[zoneWorkFuelColumn] = fmUtils.doubleToStr(data[i].zonesInfo[j].workFuel);
                        zoneRow[zoneWorkTimeColumn] = timeSpanToStr(data[i].zonesInfo[j].workTime);
                        dataTable.Rows.Add(zoneRow);
                        // Totals are summed from the raw doubles and TimeSpans, not from the
                        // formatted strings, so rounding in doubleToStr does not build up across
                        // zones.
                        objWorkDistTotal += data[i].zonesInfo[j].workDist;
                        objWorkFuelTotal += data[i].zonesInfo[j].workFuel;
                        // Adding TimeSpans throws an OverflowException if the sum passes
                        // TimeSpan.MaxValue, and the outer catch handles it like any other
                        // failure.
                        objWorkTimeTotal += data[i].zonesInfo[j].workTime;
                        objRestDistTotal += data[i].zonesInfo[j].restDist;
                        objRestFuelTotal += data[i].zonesInfo[j].restFuel;
                        objRestTimeTotal += data[i].zonesInfo[j].restTime;
                    }
                    // The total row is added only when the object has at least one zone, so an
                    // object without zones shows no "Итого" line.
                    if (data[i].zonesInfo.Count > 0)
                    {
                        //ИТОГОВАЯ строка
                        DataRow totalRow = dataTable.NewRow();
                        // The total row uses the same ObRelUidColumn key as its zone rows and is
                        // added after them. For example, zones with workDist 1.5 and 2.5 give a
                        // total of 4.0 before formatting.
                        totalRow[ZoneNameColumn] = "Итого";
                        totalRow[ObRelUidColumn] = data[i].objId.ToString() + data[i].day.ToString();
                        totalRow[zoneRestDistColumn] = fmUtils.doubleToStr(objRestDistTotal);
                        totalRow[zoneRestFuelColumn] = fmUtils.doubleToStr(objRestFuelTotal);
                        totalRow[zoneRestTimeColumn] = timeSpanToStr(objRestTimeTotal);
                        totalRow[zoneWorkDistColumn] = fmUtils.doubleToStr(objWorkDistTotal);
                        totalRow[zoneWorkFuelColumn] = fmUtils.doubleToStr(objWorkFuelTotal);
                        totalRow[zoneWorkTimeColumn] = timeSpanToStr(objWorkTimeTotal);
                        dataTable.Rows.Add(totalRow);
                    }
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
                return;
            }
        }

        // контроль дерева
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checking or unchecking a top-level node sets the same state on its direct children.
            // Setting n.Checked raises AfterCheck again for each child, but those are level 1 and
            // change nothing further.
            if (e.Node.Level == 0)
            {
                // Only the direct children are changed here; deeper nodes keep their own state.
                foreach (TreeNode n in e.Node.Nodes)
                {
                    n.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Экспорт в файл
        /// </summary>
        /// <param name="filename">путь к файлу</param>
        public void exportReport(ref string filename, string repType)
        {
            // filename is passed by ref so that the caller gets back the path with its extension.
            // For example, "report" with repType "PDF" becomes "report.pdf".
            try
            {
                PerpetuumSoft.Reporting.DOM.Document doc;
                // Rendering uses whatever rows dataSet1 holds at this moment, so the tables should
                // be filled by generateReport before this call.
                doc = inlineReportSlot1.RenderDocument();
                // RenderDocument may give null; in that case nothing is exported and filename is
                // left as passed.
                if (doc == null)
                {
                    return;
                }

                // repType is lowercased, so "Excel" and "excel" both match. An unmatched type
                // writes nothing and leaves filename unchanged, and a null repType throws inside
                // the try.
                switch (repType.ToLower())
                {
                    case "pdf":
                        filename += ".pdf";
                        pdfExportFilter1.Export(doc, filename, false);
                        break;
                    // The "excel" case writes through excelExportFilter1 with an .xls extension.
                    // No repType value selects excelXmlExportFilter1.
                    case "excel":
                        filename += ".xls";
                        excelExportFilter1.Export(doc, filename, false);
                        break;
                    case "rtf":
                        filename += ".rtf";
                        rtfExportFilter1.Export(doc, filename, false); //сохранение в rtf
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
        }

        /// <summary>
        /// Disposes the container components when disposing is true; base.Dispose handles the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The data tables are set up between BeginInit and EndInit, so the relation and
        /// constraints are applied only after all four tables and their columns exist. The layout
        /// puts a 227-pixel left panel, holding the button row and the checkbox tree, beside the
        /// viewer, which fills the rest of the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmWorkTimeReportForm));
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
            this.objTable = new System.Data.DataTable();
            this.nObjUidColumn = new System.Data.DataColumn();
            this.nObjectNameColumn = new System.Data.DataColumn();
            this.nPeriodColumn = new System.Data.DataColumn();
            this.nCompanyNameColumn = new System.Data.DataColumn();
            this.objWorkDistColumn = new System.Data.DataColumn();
            this.objWorkFuelColumn = new System.Data.DataColumn();
            this.objWorkRunColumn = new System.Data.DataColumn();
            this.objWorkParkColumn = new System.Data.DataColumn();
            this.objWorkMotoColumn = new System.Data.DataColumn();
            this.objRestDistColumn = new System.Data.DataColumn();
            this.objRestFuelColumn = new System.Data.DataColumn();
            this.objRestRunColumn = new System.Data.DataColumn();
            this.objRestParkColumn = new System.Data.DataColumn();
            this.objRestMotoColumn = new System.Data.DataColumn();
            this.dataTable = new System.Data.DataTable();
            this.ZoneNameColumn = new System.Data.DataColumn();
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.zoneWorkDistColumn = new System.Data.DataColumn();
            this.zoneWorkFuelColumn = new System.Data.DataColumn();
            this.zoneWorkTimeColumn = new System.Data.DataColumn();
            this.zoneRestDistColumn = new System.Data.DataColumn();
            this.zoneRestFuelColumn = new System.Data.DataColumn();
            this.zoneRestTimeColumn = new System.Data.DataColumn();
            this.totalTable = new System.Data.DataTable();
            this.ObjToTotalUidColumn = new System.Data.DataColumn();
            this.TotalZoneNameColumn = new System.Data.DataColumn();
            this.TotalZoneTypeColumn = new System.Data.DataColumn();
            this.TotalNumColumn = new System.Data.DataColumn();
            this.TotalDistColumn = new System.Data.DataColumn();
            this.TotalProcColumn = new System.Data.DataColumn();
            this.TotalTimeColumn = new System.Data.DataColumn();
            this.compDataTable = new System.Data.DataTable();
            this.compLogoColumn = new System.Data.DataColumn();
            this.compNameColumn = new System.Data.DataColumn();
            this.compPeriodColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.nCompanyLogoColumn = new System.Data.DataColumn();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).BeginInit();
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
            this.reportViewer1.Size = new System.Drawing.Size(589, 503);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{CDAADGAACZAADHAAC7AADAAADDAADKAAAKAAB4AACKAAB3AAB9AACBAACGAA}";
            this.reportViewer1.TabIndex = 11;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Presentation;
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
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 503);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 37);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(221, 463);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(221, 28);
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
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{CDAADGAACZAADHAAC7AADAAADDAADKAAAKAAB4AACKAAB3AAB9AACBAACGAA}";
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
            this.dataTable,
            this.totalTable,
            this.compDataTable});
            // 
            // objTable
            // 
            this.objTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.nObjUidColumn,
            this.nObjectNameColumn,
            this.nPeriodColumn,
            this.nCompanyNameColumn,
            this.objWorkDistColumn,
            this.objWorkFuelColumn,
            this.objWorkRunColumn,
            this.objWorkParkColumn,
            this.objWorkMotoColumn,
            this.objRestDistColumn,
            this.objRestFuelColumn,
            this.objRestRunColumn,
            this.objRestParkColumn,
            this.objRestMotoColumn});
            this.objTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "nObjUidColumn"}, false)});
            this.objTable.TableName = "Objects";
            // 
            // nObjUidColumn
            // 
            this.nObjUidColumn.ColumnName = "nObjUidColumn";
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
            // objWorkDistColumn
            // 
            this.objWorkDistColumn.ColumnName = "objWorkDistColumn";
            // 
            // objWorkFuelColumn
            // 
            this.objWorkFuelColumn.ColumnName = "objWorkFuelColumn";
            // 
            // objWorkRunColumn
            // 
            this.objWorkRunColumn.ColumnName = "objWorkRunColumn";
            // 
            // objWorkParkColumn
            // 
            this.objWorkParkColumn.ColumnName = "objWorkParkColumn";
            // 
            // objWorkMotoColumn
            // 
            this.objWorkMotoColumn.ColumnName = "objWorkMotoColumn";
            // 
            // objRestDistColumn
            // 
            this.objRestDistColumn.ColumnName = "objRestDistColumn";
            // 
            // objRestFuelColumn
            // 
            this.objRestFuelColumn.ColumnName = "objRestFuelColumn";
            // 
            // objRestRunColumn
            // 
            this.objRestRunColumn.ColumnName = "objRestRunColumn";
            // 
            // objRestParkColumn
            // 
            this.objRestParkColumn.ColumnName = "objRestParkColumn";
            // 
            // objRestMotoColumn
            // 
            this.objRestMotoColumn.ColumnName = "objRestMotoColumn";
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.ZoneNameColumn,
            this.ObRelUidColumn,
            this.zoneWorkDistColumn,
            this.zoneWorkFuelColumn,
            this.zoneWorkTimeColumn,
            this.zoneRestDistColumn,
            this.zoneRestFuelColumn,
            this.zoneRestTimeColumn});
            this.dataTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "Objects", new string[] {
                        "nObjUidColumn"}, new string[] {
                        "ObRelUidColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.dataTable.TableName = "Data";
            // 
            // ZoneNameColumn
            // 
            this.ZoneNameColumn.ColumnName = "ZoneNameColumn";
            // 
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            // 
            // zoneWorkDistColumn
            // 
            this.zoneWorkDistColumn.Caption = "Column";
            this.zoneWorkDistColumn.ColumnName = "zoneWorkDistColumn";
            // 
            // zoneWorkFuelColumn
            // 
            this.zoneWorkFuelColumn.ColumnName = "zoneWorkFuelColumn";
            // 
            // zoneWorkTimeColumn
            // 
            this.zoneWorkTimeColumn.ColumnName = "zoneWorkTimeColumn";
            // 
            // zoneRestDistColumn
            // 
            this.zoneRestDistColumn.ColumnName = "zoneRestDistColumn";
            // 
            // zoneRestFuelColumn
            // 
            this.zoneRestFuelColumn.ColumnName = "zoneRestFuelColumn";
            // 
            // zoneRestTimeColumn
            // 
            this.zoneRestTimeColumn.ColumnName = "zoneRestTimeColumn";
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
            // compDataTable
            // 
            this.compDataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.compLogoColumn,
            this.compNameColumn,
            this.compPeriodColumn});
            this.compDataTable.TableName = "Company";
            // 
            // compLogoColumn
            // 
            this.compLogoColumn.ColumnName = "compLogoColumn";
            this.compLogoColumn.DataType = typeof(object);
            // 
            // compNameColumn
            // 
            this.compNameColumn.ColumnName = "compNameColumn";
            // 
            // compPeriodColumn
            // 
            this.compPeriodColumn.ColumnName = "compPeriodColumn";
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
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.InlineCss;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.GIF;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // nCompanyLogoColumn
            // 
            this.nCompanyLogoColumn.ColumnName = "nCompanyLogoColumn";
            this.nCompanyLogoColumn.DataType = typeof(object);
            // 
            // fmWorkTimeReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(816, 503);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmWorkTimeReportForm";
            this.Text = "Отчет по рабочему времени";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.compDataTable)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
