/*
 * Turns prepared per-vehicle driving and parking actions into a report and saves it to disk.
 * generateReport fills dataSet1 with one header row in companyTable, one row per vehicle in
 * objTable, and summary and detail rows in dataTable. Each dataTable row is linked to its vehicle
 * by Uid through Relation1. exportReport then renders inlineReportSlot1, whose template reads
 * dataSet1 under the name "Base", and writes the result in the chosen format, so it shows whatever
 * generateReport has put into the tables. PrevSinceDate and PrevToDate must be set before
 * generateReport, because the header period is read from them at that point, and generateReport
 * adds rows without clearing earlier ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using FM_Library;
using System.Data;
using System.Data.OleDb;
using System.Net.Mail;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Graph;
using System.Drawing.Imaging;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.Rendering;
using System.Data.SqlClient;
using System.Runtime.Remoting;
using System.Net.NetworkInformation;
using System.Xml;

namespace ZenlaTor
{
    /// <summary>
    /// The left side holds a check-box tree of vehicles above a button row. The right side is a
    /// ReportViewer whose source is inlineReportSlot1, the same slot that exportReport renders.
    /// </summary>
    public class fmNewActionReportForm : Form
    {
        private fmObjectGroupsGroup Groups;
        /// <summary>
        /// Cached report inputs. PrevSinceDate and PrevToDate supply the period shown in the
        /// company header.
        /// </summary>
        List<fmActionReportInfoClass> data1 = new List<fmActionReportInfoClass>();
        /// <summary>
        /// A DateTime left at its default is 01.01.0001 00:00, which the header prints as "01.01.01
        /// 00:00".
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        List<fmObject> prev_obj = new List<fmObject>();

        /// <summary>
        /// InitializeComponent creates the tables, columns and constraints that generateReport and
        /// exportReport rely on, so it has to run before either of them is called.
        /// </summary>
        public fmNewActionReportForm()
        {
            InitializeComponent();
        }
        
        private void fmNewActionReportForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// base.OnLoad raises the Load event, which reaches the empty fmNewActionReportForm_Load
        /// handler.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

        }
        
        /// <summary>
        /// Compares two vehicle lists by Uid, ignoring order. Lists of different length are never
        /// equal, and a duplicate Uid counts once for each occurrence.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> list1, List<fmObject> list2)
        {
            List<long> ids1 = new List<long>();
            List<long> ids2 = new List<long>();

            // The count check comes before the loop because the loop reads both lists by the same
            // index. A null list throws NullReferenceException here.
            if (list1.Count != list2.Count)
                return false;

            for (int i = 0; i < list1.Count; i++)
            {
                ids1.Add(list1[i].Uid);
                ids2.Add(list2[i].Uid);
            }
            // Sorting is what makes order irrelevant. Uids {7, 3} and {3, 7} both become [3, 7]
            // and compare equal, while {3, 3} and {3, 7} differ at index 1.
            ids1.Sort();
            ids2.Sort();

            bool res = true;
            for (int i = 0; i < ids1.Count; i++ )
            {
                if (ids1[i] != ids2[i])
                {
                    res = false;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Formats a duration as days and hours:minutes. For example, 1.02:30:45 becomes "1д
        /// 02:30", and 02:30:45 becomes "02:30". If the reformatting throws, the plain
        /// TimeSpan.ToString() result is returned instead.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string res = ts.ToString();
            
            try
            {
                string formatted = ts.ToString().Replace(".","д ");
                // Drops the last three characters, which are the ":ss" seconds part.
                formatted = formatted.Remove(formatted.Length - 3);
                res = formatted;
            }
            catch (Exception)
            { }

            return res;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Fills the report's tables from the prepared per-vehicle actions: one company header row,
        /// one row per vehicle, then a summary row per action, followed by detail rows for each
        /// driving action. Any exception goes to fmServer.OnError, and the tables keep whatever
        /// rows were added before it.
        /// </summary>
        public void generateReport(List<fmActionReportInfoClass> data, List<fmObject> obj)
        {
            try
            {
                // NewRow only creates a row with companyTable's schema. The row joins the table
                // when Rows.Add runs below, after all three columns are filled.
                DataRow currcompRow = companyTable.NewRow();

                string logoPath = fmServer.logoPath;
                string compPath = fmServer.companyPath;
                // The first line of the company file is the displayed company name. An empty file
                // keeps the default name, while a missing file throws and aborts the whole report
                // through the catch.
                string[] companyLines = File.ReadAllLines(compPath, Encoding.Default);
                string companyName = "ООО \"Пример-Сервис\"";
                if (companyLines.Length > 0)
                    companyName = companyLines[0];

                // Image.FromFile keeps the logo file open for as long as the image lives.
                currcompRow[compLogoColumn] = Image.FromFile(logoPath);
                currcompRow[compNameColumn] = companyName;
                // The period uses a two-digit year and minute precision, and the two ends are
                // joined by " - ".
                currcompRow[compPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                // добавляем все строки в таблицу
                companyTable.Rows.Add(currcompRow);

                // Vehicle rows must go in before any data row. dataTable has a foreign key from
                // ObRelUidColumn to nObjUidColumn, so adding a data row whose vehicle is not in
                // objTable throws. The unique constraint on nObjUidColumn also makes a duplicate
                // Uid in obj throw.
                for (int i = 0; i < obj.Count; i++)
                {
                    DataRow objRow = objTable.NewRow();
                    objRow[nObjUidColumn] = obj[i].Uid;
                    objRow[nObjectNameColumn] = obj[i].Name;
                    objTable.Rows.Add(objRow);
                }

                // Once any address containing "%ingit" is met, this flag stays true for every
                // later action and vehicle. It switches both street matching and address
                // shortening into comma-split mode.
                bool NameReplacer = false;

                for (int i = 0; i < data.Count; i++)
                {
                    // Every summary and detail row for this entry carries this Uid in
                    // ObRelUidColumn. That is how Relation1 nests them under the vehicle's
                    // objTable row in the report.
                    long ObjUID = data[i].ObjUID;

                    for (int j = 0; j < data[i].actions.Count; j++)
                    {
                        DataRow totalRow = dataTable.NewRow();
                        totalRow[ObRelUidColumn] = ObjUID;
                        // Summary rows show times to the minute, while the detail rows below use
                        // seconds.
                        totalRow[StartRunColumn] = data[i].actions[j].start.ToString("dd.MM.yy HH:mm");
                        totalRow[StopRunColumn] = data[i].actions[j].stop.ToString("dd.MM.yy HH:mm");
                        // StartParkColumn is set to 1 on the summary row of each action, both
                        // parking and driving. Detail rows under a driving action get 0.
                        if (data[i].actions[j].isParking)
                        {
                            totalRow[SpeedColumn] = "Стоянка";
                            string parkAddress = data[i].actions[j].Address;
                            // The "%ingit" marker is stripped from the stored action too, so later
                            // readers of data see the cleaned address.
                            if (parkAddress.Contains("%ingit"))
                            {
                                string newS = parkAddress.Replace("%ingit", "");
                                parkAddress = newS;
                                data[i].actions[j].Address = newS;
                                NameReplacer = true;
                            }
                            totalRow[AddressColumn] = parkAddress;
                            // Only parking summaries get coordinates. Driving summaries and detail
                            // rows leave ParkLatColumn and ParkLonColumn empty.
                            totalRow[ParkLatColumn] = data[i].actions[j].lat;
                            totalRow[ParkLonColumn] = data[i].actions[j].lon;
                            totalRow[StartParkColumn] = 1;
                        }
                        else
                        {
                            totalRow[SpeedColumn] = "Движение";
                            // For driving actions, the address column carries the distance in km
                            // with two decimals instead of a place.
                            totalRow[AddressColumn] = fmUtils.doubleToStr(data[i].actions[j].dist, 2) + " км";
                            totalRow[StartParkColumn] = 1;
                        }

                        // Example: a start of 10:15:20 and a stop of 11:45:50 give 01:30:30, which
                        // timeSpanToStr shows as "01:30".
                        TimeSpan ts = data[i].actions[j].stop - data[i].actions[j].start;
                        totalRow[RunTimeColumn] = timeSpanToStr(ts);

                        // The summary row is added before its detail rows, so in table order each
                        // driving summary is followed by its own detail rows.
                        dataTable.Rows.Add(totalRow);

                        if (!data[i].actions[j].isParking)
                        {
                            // These variables hold the merge state for this action's detail rows.
                            // last_addr is the address a run is compared against, isContinue tells
                            // whether a run is open, and ap_beg is the run's first point.
                            string last_addr = null;
                            bool isContinue = false;
                            fmActionPointInfo ap_beg = null;
                            DateTime start_cont = new DateTime();

                            // The loop reads point k+1, so it stops at Count-2. An action with
                            // fewer than two points produces no detail rows.
                            for (int k = 0; k < data[i].actions[j].actionPoints.Count - 1; k++)
                            {
                                // Chains the points so each one starts where the previous one
                                // stopped. The previous stop was already converted to local time
                                // on step k-1.
                                if (k > 0)
                                    data[i].actions[j].actionPoints[k].start = data[i].actions[j].actionPoints[k - 1].stop;

                                // The address is cleaned before last_addr is taken from it below,
                                // so the comparison base never carries the marker.
                                if (data[i].actions[j].actionPoints[k].Address.Contains("%ingit"))
                                {
                                    string newS = data[i].actions[j].actionPoints[k].Address.Replace("%ingit", "");
                                    data[i].actions[j].actionPoints[k].Address = newS;

                                    NameReplacer = true;
                                }

                                // Outside a merged run, the comparison base and the run's start
                                // follow the current point. Inside a run, they stay fixed at the
                                // first point.
                                if (!isContinue)
                                {
                                    last_addr = data[i].actions[j].actionPoints[k].Address;
                                    start_cont = data[i].actions[j].actionPoints[k].start;
                                }

                                // The row is built for point k, but it is dropped without being
                                // added when the point is merged into an open run and the loop
                                // continues.
                                DataRow tRow = dataTable.NewRow();

                                tRow[StartParkColumn] = 0;
                                // Converted in place, so the chained start of the next point and
                                // ap_beg both already hold local times.
                                data[i].actions[j].actionPoints[k].start = data[i].actions[j].actionPoints[k].start.ToLocalTime();
                                data[i].actions[j].actionPoints[k].stop = data[i].actions[j].actionPoints[k].stop.ToLocalTime();

                                tRow[ObRelUidColumn] = ObjUID;
                                tRow[StartRunColumn] = data[i].actions[j].actionPoints[k].start.ToString("dd.MM.yy HH:mm:ss");
                                tRow[StopRunColumn] = data[i].actions[j].actionPoints[k].stop.ToString("dd.MM.yy HH:mm:ss");
                                TimeSpan cts = data[i].actions[j].actionPoints[k].stop - data[i].actions[j].actionPoints[k].start;
                                // Detail durations use plain TimeSpan.ToString(), so a point
                                // lasting 4 min 12 s shows "00:04:12" with seconds, unlike the
                                // summary rows.
                                tRow[RunTimeColumn] = cts.ToString();

                                string addr = data[i].actions[j].actionPoints[k].Address;
                                
                                if (addr.Contains("%ingit"))
                                {
                                    string newS = addr.Replace("%ingit", "");
                                    addr = newS;
                                    NameReplacer = true;

                                    data[i].actions[j].actionPoints[k].Address = newS;
                                }

                                tRow[AddressColumn] = addr;

                                // Cleaning point k+1 in place here means its address is already
                                // free of the marker when the loop reaches it as point k.
                                string next_addr = data[i].actions[j].actionPoints[k + 1].Address;
                                if (next_addr.Contains("%ingit"))
                                {
                                    string newS = next_addr.Replace("%ingit", "");
                                    next_addr = newS;
                                    data[i].actions[j].actionPoints[k + 1].Address = newS;
                                    NameReplacer = true;
                                }

                                // Compares the run's base address with the next point's address,
                                // not the current one. A run grows as long as the next point
                                // shares a street part with where the run began.
                                bool sameStreet = isContinueStreet(last_addr, next_addr, NameReplacer);

                                // Example with points P0 "X, 5", P1 "X, 7", P2 "Y, 1" and P3 "Y,
                                // 3". At k=0, P1 shares "X" with P0, so a run opens at P0 and no
                                // row is added. At k=1, P2 shares nothing with P0, so one row from
                                // P0.start to P1.stop with address "X, 5" is added. At k=2, P3
                                // shares "Y" with P2, so a new run opens at P2 and is flushed as
                                // P2.start to P3.stop. Two rows result.
                                if (sameStreet)
                                {
                                    if (!isContinue)
                                    {
                                        ap_beg = data[i].actions[j].actionPoints[k];
                                        isContinue = true;
                                        last_addr = ap_beg.Address;
                                    }

                                    // While merging, no row is emitted for the point. The
                                    // exception is the last pair, which must fall through so the
                                    // open run is flushed below.
                                    if (k < data[i].actions[j].actionPoints.Count - 2)
                                        continue;
                                }

                                // Every pair except the last emits exactly one row. If a run was
                                // open, the row is widened to span from the run's first start to
                                // this point's stop, and the run is closed; so is the last pair's
                                // row for k unless its run goes on to k+1 (below).
                                if (isContinue && !(k == data[i].actions[j].actionPoints.Count - 2 && sameStreet))
                                {
                                    // ap_beg.start already has Kind Local from the in-place
                                    // conversion above, so this ToLocalTime returns it unchanged.
                                    // The same holds for point k's stop.
                                    tRow[StartRunColumn] = ap_beg.start.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                                    tRow[StopRunColumn] = data[i].actions[j].actionPoints[k].stop.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                                    TimeSpan cts2 = data[i].actions[j].actionPoints[k].stop - ap_beg.start;
                                    tRow[RunTimeColumn] = cts2.ToString();
                                    if (!NameReplacer)
                                        tRow[AddressColumn] = ap_beg.Address;
                                    else
                                    {
                                        // In "%ingit" mode, only the first and last
                                        // comma-separated parts are shown. For example,
                                        // "Street, 5, Town" becomes "Street, Town". An address
                                        // without a comma shows its single part twice.
                                        string[] arr = ap_beg.Address.Split(',');
                                        tRow[AddressColumn] = arr[0] + ", " + arr[arr.Length - 1];
                                    }
                                    isContinue = false;
                                }
                                // Rows for non-last pairs are added here. For the last pair,
                                // adding waits for the block below, which decides between one
                                // merged row and two separate rows.
                                if (k < data[i].actions[j].actionPoints.Count - 2)
                                {
                                    last_addr = addr;
                                    dataTable.Rows.Add(tRow);
                                }

                                // The last pair also has to account for point k+1, since the loop
                                // never visits it on its own. A run still open ends at k+1's stop
                                // as one row. Otherwise the row for k (widened above over a run
                                // still open) is added, plus a separate row from k's stop to k+1's stop.
                                if (k == data[i].actions[j].actionPoints.Count - 2)
                                {
                                    if (isContinue && sameStreet)
                                    {
                                        tRow[StartRunColumn] = ap_beg.start.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                                        tRow[StopRunColumn] = data[i].actions[j].actionPoints[k + 1].stop.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                                        TimeSpan cts3 = data[i].actions[j].actionPoints[k + 1].stop.ToLocalTime() - ap_beg.start.ToLocalTime();
                                        tRow[RunTimeColumn] = cts3.ToString();
                                        if (!NameReplacer)
                                            tRow[AddressColumn] = ap_beg.Address;
                                        else
                                        {
                                            string[] arr = ap_beg.Address.Split(',');
                                            tRow[AddressColumn] = arr[0] + ", " + arr[arr.Length - 1];
                                        }
                                        dataTable.Rows.Add(tRow);
                                    }
                                    else
                                    {
                                        dataTable.Rows.Add(tRow);
                                        // No run reaches k+1 here, so point k+1 gets its own row,
                                        // running from k's stop to its own stop and showing its
                                        // own address.
                                        DataRow tRow2 = dataTable.NewRow();
                                        tRow2[StartParkColumn] = 0;
                                        tRow2[ObRelUidColumn] = ObjUID;
                                        tRow2[StartRunColumn] = data[i].actions[j].actionPoints[k].stop.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                                        tRow2[StopRunColumn] = data[i].actions[j].actionPoints[k + 1].stop.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                                        // Point k+1 was never converted in place, so its stop is
                                        // converted here. Point k's stop is already local.
                                        TimeSpan cts3 = data[i].actions[j].actionPoints[k + 1].stop.ToLocalTime() - data[i].actions[j].actionPoints[k].stop;
                                        tRow2[RunTimeColumn] = cts3.ToString();
                                        if (!NameReplacer)
                                            tRow2[AddressColumn] = data[i].actions[j].actionPoints[k + 1].Address;
                                        else
                                        {
                                            string[] arr = data[i].actions[j].actionPoints[k + 1].Address.Split(',');
                                            tRow2[AddressColumn] = arr[0] + ", " + arr[arr.Length - 1];
                                        }
                                        dataTable.Rows.Add(tRow2);
                                    }

                                }

                            }
                        }

                        
                        
                    }

                }


            }
            catch (Exception ex)
            {
                // Rows added before the exception stay in the tables and will appear in a later
                // export.
                fmServer.OnError(ex);
            }
        }
        
        /// <summary>
        /// Returns true when any trimmed comma-separated part of one address also appears in the
        /// other. A null last_addr, or any exception, gives false.
        /// </summary>
        private bool isContinueStreet(string last_addr, string curr_addr, bool ingit)
        {
            bool res = false;

            try
            {

                if (last_addr == null)
                    return res;

                // In "%ingit" mode, only the text before the first comma is compared. An address
                // without a comma makes Substring throw, and the catch turns that into false.
                if (ingit)
                {
                    // Example: "X, 5, Town" becomes "X", so in this mode only the part before the
                    // first comma can match.
                    last_addr = last_addr.Substring(0, last_addr.IndexOf(','));
                    curr_addr = curr_addr.Substring(0, curr_addr.IndexOf(','));
                }

                // Example: "X, 5" and "X, 7" share "X" and give true. "X, 5" and "Y, 5" also give
                // true, through the shared "5". A null curr_addr throws on Split, and the catch
                // turns that into false.
                string[] last_addr_s = last_addr.Split(',');
                string[] curr_addr_s = curr_addr.Split(',');
                List<string> curr_addr_list = new List<string>();
                curr_addr_list.AddRange(curr_addr_s);

                List<string> last_addr_list = new List<string>();
                last_addr_list.AddRange(last_addr_s);

                for (int i = 0; i < curr_addr_list.Count; i++)
                {
                    curr_addr_list[i] = curr_addr_list[i].Trim();
                }

                for (int i = 0; i < last_addr_list.Count; i++)
                {
                    last_addr_list[i] = last_addr_list[i].Trim();
                }

                for (int i = 0; i < curr_addr_list.Count; i++)
                {
                    if (last_addr_list.Contains(curr_addr_list[i].Trim()))
                    {
                        res = true;
                        break;
                    }
                }

                // This second pass checks the reverse direction of the same membership test.
                // Because both lists are trimmed, it finds the same matches as the first pass.
                if (!res)
                {
                    for (int i = 0; i < last_addr_list.Count; i++)
                    {
                        if (curr_addr_list.Contains(last_addr_list[i].Trim()))
                        {
                            res = true;
                            break;
                        }
                    }
                }
                
            }
            catch (Exception)
            {  }

            return res;
        }

        /// <summary>
        /// Checking or unchecking a top-level node applies the same state to its direct children.
        /// Each child's own AfterCheck sees level 1, so the change goes no deeper.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode SubNode in e.Node.Nodes)
                {
                    SubNode.Checked = e.Node.Checked;
                }
            }
        }
                          
        private void reportManager_HyperlinkClick(object sender, HyperlinkEventArgs e)
        {
        }

        private void getRoute(fmObject obj, DateTime time, DateTime time2)
        {
           
        }

        /// <summary>
        /// Renders the report and writes it in the requested format. The extension is appended to
        /// filename through ref, so the caller gets the real path back. An unrecognised repType
        /// writes nothing and leaves filename unchanged. A null rendered document is logged and
        /// returns early.
        /// </summary>
        public void exportReport(ref string filename, string repType)
        {
            try
            {
                fmServer.debugLog(filename);
                // Rendering reads dataSet1 through the reportManager data source "Base", so
                // generateReport must already have filled the rows.
                Document report = inlineReportSlot1.RenderDocument();

                if (report == null)
                {
                    fmServer.debugLog("null document!!!");
                    return;
                }
                // Matching is case-insensitive. "excel" produces a binary .xls through
                // excelExportFilter1, not the XML filter.
                switch (repType.ToLower())
                {
                    case "pdf":
                        // Example: filename "report" with repType "PDF" comes back to the caller
                        // as "report.pdf". The extension is appended before Export runs, so even a
                        // failing export returns the extended name.
                        filename += ".pdf";
                        pdfExportFilter1.Export(report, filename, false);
                        break;
                    case "excel":
                        filename += ".xls";
                        excelExportFilter1.Export(report, filename, false);
                        break;
                    case "rtf":
                        filename += ".rtf";
                        rtfExportFilter1.Export(report, filename, false);
                        break;
                    case "html":
                        filename += ".html";
                        htmlExportFilter1.Export(report, filename, false);
                        break;
                    case "csv":
                        filename += ".csv";
                        csvExportFilter1.Export(report, filename, false);
                        break;
                    case "emf":
                        filename += ".emf";
                        emfExportFilter1.Export(report, filename, false);
                        break;
                }
            }
            catch (Exception e)
            {
                // This is also reached on a null repType, since ToLower throws. In that case
                // filename stays unchanged.
                fmServer.OnError(e);
            }
        }
        
        private void button1_Click(object sender, EventArgs e)
        {

        }

        #region Code
        private IContainer components = null;

        /// <summary>
        /// components owns reportManager, inlineReportSlot1 and the export filters, all of which
        /// were constructed with it, so disposing it releases them along with the form.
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
        /// Builds a 227-pixel left column, with the button row above the check-box tree, and a
        /// ReportViewer that fills the rest of the form. It then wires dataSet1: the Objects and
        /// Data tables are joined by Relation1 on the Uid columns, with a unique constraint on
        /// nObjUidColumn and a foreign key on ObRelUidColumn, and companyTable holds the header.
        /// The report template is loaded into inlineReportSlot1 from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewActionReportForm));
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
            this.button1 = new System.Windows.Forms.Button();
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
            this.ObRelUidColumn = new System.Data.DataColumn();
            this.StartRunColumn = new System.Data.DataColumn();
            this.StopRunColumn = new System.Data.DataColumn();
            this.StartParkColumn = new System.Data.DataColumn();
            this.StopParkColumn = new System.Data.DataColumn();
            this.ParkTimeColumn = new System.Data.DataColumn();
            this.RunTimeColumn = new System.Data.DataColumn();
            this.SpeedColumn = new System.Data.DataColumn();
            this.AddressColumn = new System.Data.DataColumn();
            this.ParkLatColumn = new System.Data.DataColumn();
            this.ParkLonColumn = new System.Data.DataColumn();
            this.totalTable = new System.Data.DataTable();
            this.companyTable = new System.Data.DataTable();
            this.compNameColumn = new System.Data.DataColumn();
            this.compLogoColumn = new System.Data.DataColumn();
            this.compPeriodColumn = new System.Data.DataColumn();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.ObjToTotalUidColumn = new System.Data.DataColumn();
            this.TotalZoneNameColumn = new System.Data.DataColumn();
            this.TotalZoneTypeColumn = new System.Data.DataColumn();
            this.TotalNumColumn = new System.Data.DataColumn();
            this.TotalDistColumn = new System.Data.DataColumn();
            this.TotalProcColumn = new System.Data.DataColumn();
            this.TotalTimeColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.companyTable)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 227F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(227, 371);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 37);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(221, 331);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.button1, 1, 0);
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
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(141, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 7;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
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
            this.dataTable,
            this.totalTable,
            this.companyTable});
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
            this.ObRelUidColumn,
            this.StartRunColumn,
            this.StopRunColumn,
            this.StartParkColumn,
            this.StopParkColumn,
            this.ParkTimeColumn,
            this.RunTimeColumn,
            this.SpeedColumn,
            this.AddressColumn,
            this.ParkLatColumn,
            this.ParkLonColumn});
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
            // ObRelUidColumn
            // 
            this.ObRelUidColumn.ColumnName = "ObRelUidColumn";
            this.ObRelUidColumn.DataType = typeof(long);
            // 
            // StartRunColumn
            // 
            this.StartRunColumn.ColumnName = "StartRunColumn";
            // 
            // StopRunColumn
            // 
            this.StopRunColumn.ColumnName = "StopRunColumn";
            // 
            // StartParkColumn
            // 
            this.StartParkColumn.ColumnName = "StartParkColumn";
            // 
            // StopParkColumn
            // 
            this.StopParkColumn.ColumnName = "StopParkColumn";
            // 
            // ParkTimeColumn
            // 
            this.ParkTimeColumn.ColumnName = "ParkTimeColumn";
            // 
            // RunTimeColumn
            // 
            this.RunTimeColumn.ColumnName = "RunTimeColumn";
            // 
            // SpeedColumn
            // 
            this.SpeedColumn.ColumnName = "SpeedColumn";
            // 
            // AddressColumn
            // 
            this.AddressColumn.ColumnName = "AddressColumn";
            // 
            // ParkLatColumn
            // 
            this.ParkLatColumn.ColumnName = "ParkLatColumn";
            // 
            // ParkLonColumn
            // 
            this.ParkLonColumn.ColumnName = "ParkLonColumn";
            // 
            // totalTable
            // 
            this.totalTable.TableName = "Total";
            // 
            // companyTable
            // 
            this.companyTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.compNameColumn,
            this.compLogoColumn,
            this.compPeriodColumn});
            this.companyTable.TableName = "companyTable";
            // 
            // compNameColumn
            // 
            this.compNameColumn.ColumnName = "compNameColumn";
            // 
            // compLogoColumn
            // 
            this.compLogoColumn.ColumnName = "compLogoColumn";
            this.compLogoColumn.DataType = typeof(object);
            // 
            // compPeriodColumn
            // 
            this.compPeriodColumn.ColumnName = "compPeriodColumn";
            // 
            // inlineReportSlot1
            // 
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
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
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = extraParameters2;
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Tags;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Jpeg;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters3;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // excelXmlExportFilter1
            // 
            this.excelXmlExportFilter1.ExtraParameters = extraParameters4;
            // 
            // excelExportFilter1
            // 
            this.excelExportFilter1.ExtraParameters = extraParameters5;
            // 
            // csvExportFilter1
            // 
            this.csvExportFilter1.ExtraParameters = extraParameters6;
            // 
            // emfExportFilter1
            // 
            this.emfExportFilter1.ExtraParameters = extraParameters7;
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
            this.reportViewer1.Size = new System.Drawing.Size(527, 371);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{REPORTING_LICENSE_KEY}";
            this.reportViewer1.TabIndex = 10;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Normal;
            // 
            // fmNewActionReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(754, 371);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmNewActionReportForm";
            this.Text = "Отчет по действиям";
            this.Load += new System.EventHandler(this.fmNewActionReportForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.totalTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.companyTable)).EndInit();
            this.ResumeLayout(false);

        }
        
        private TableLayoutPanel tableLayoutPanel1;
        private TreeView ObjectsTreeView;
        private TableLayoutPanel tableLayoutPanel2;
        private Button CreateButton;
        /// <summary>
        /// Publishes dataSet1 to the report template under the name "Base" and holds
        /// inlineReportSlot1 as its only report.
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        private DataSet dataSet1;
        private DataTable objTable;
        private DataColumn nObjUidColumn;
        private DataColumn nObjectNameColumn;
        private DataColumn nPeriodColumn;
        private DataColumn nCompanyNameColumn;
        /// <summary>
        /// Holds both summary and detail rows. StartParkColumn is 1 on summaries and 0 on detail
        /// rows, and that value is what tells the two apart.
        /// </summary>
        private DataTable dataTable;
        private DataColumn TimeColumn;
        private DataColumn DistColumn;
        private DataColumn ObRelUidColumn;
        private DataTable totalTable;
        private DataColumn ObjToTotalUidColumn;
        private DataColumn TotalZoneNameColumn;
        private DataColumn TotalZoneTypeColumn;
        private DataColumn TotalNumColumn;
        private DataColumn TotalDistColumn;
        private DataColumn TotalProcColumn;
        private DataColumn TotalTimeColumn;
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        /// <summary>
        /// Shows inlineReportSlot1 with the designer, the open, save and refresh buttons, and the
        /// status bar hidden.
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        private DataColumn StartRunColumn;
        private DataColumn StopRunColumn;
        private DataColumn StartParkColumn;
        private DataColumn StopParkColumn;
        private DataColumn ParkTimeColumn;
        private DataColumn RunTimeColumn;
        private DataColumn SpeedColumn;
        private DataColumn AddressColumn;
        private DataColumn nCompanyLogoColumn;
        private DataColumn ParkLatColumn;
        private DataColumn ParkLonColumn;
        private Button button1;
        /// <summary>
        /// Gets one header row per generateReport call. The logo is stored as an Image object in
        /// compLogoColumn.
        /// </summary>
        private DataTable companyTable;
        private DataColumn compNameColumn;
        private DataColumn compLogoColumn;
        private DataColumn compPeriodColumn;
        #endregion

    }




}
