/*
 * Fills three linked tables of the report data set (one row per object, one per record, one per
 * zone total) and renders them through the inline report slot, which exportReport writes to a
 * file. Callers set PrevSinceDate and PrevToDate, call generateReport, then call exportReport.
 * addToZoneInfo collects per-zone sums in the info list, and the totals pass of generateReport
 * reads that list. Nothing in the class clears the tables or info, so every generateReport call
 * adds to what earlier calls left. The tree handler copies a group node's check state to its
 * children.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;
using FM_Library;

namespace ZenlaTor
{
    public partial class fmNewCheckPointReportForm : Form
    {
        
        /// <summary>
        /// The report period. It is printed on every object row and is the divisor of the time
        /// percentage. If both keep their default value, the span is zero and the percentage
        /// becomes infinity or NaN.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();

        List<fmZonesAndCPReportInfo> data1 = new List<fmZonesAndCPReportInfo>();
        List<fmObject> prev_obj = new List<fmObject>();
        /// <summary>
        /// Per-zone accumulators built by addToZoneInfo and turned into Total rows at the end of
        /// generateReport.
        /// </summary>
        List<fmZoneInfo> info = new List<fmZoneInfo>();

        public fmNewCheckPointReportForm()
        {
            InitializeComponent();
        }

        private void fmNewCheckPointReportForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Compares the two lists by their Uid values and ignores order. Both lists are sorted and
        /// then compared item by item, so [3,1] equals [1,3]. Two empty lists compare as equal, and
        /// lists of different length return false before any sorting.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> list1, List<fmObject> list2)
        {
            List<long> uids1 = new List<long>();
            List<long> uids2 = new List<long>();
            if (list1.Count != list2.Count) return false;
            for (int i = 0; i < list1.Count; i++)
            {
                uids1.Add(list1[i].Uid);
                uids2.Add(list2[i].Uid);
            }
            uids1.Sort();
            uids2.Sort();
            bool res = true;
            for (int i = 0; i < uids1.Count; i++)
            {
                if (uids1[i] != uids2[i])
                {
                    res = false;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Turns TimeSpan's "d.hh:mm:ss" form into a day-suffixed text without seconds, for example
        /// 1.02:30:15 becomes "1д 02:30". Any other dot, such as one before fractional seconds, is
        /// replaced as well. If anything throws, the error is logged and the unmodified ToString
        /// text is returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string res = ts.ToString();
            try
            {
                string formatted = ts.ToString().Replace(".", "д ");
                formatted = formatted.Remove(formatted.Length - 3);
                res = formatted;
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
            return res;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs three passes in order: object rows, record rows, then totals. The totals pass
        /// depends on info being filled by the second pass. Any exception is logged and stops the
        /// remaining rows, leaving the tables partly filled.
        /// </summary>
        public void generateReport(List<fmZonesAndCPReportInfo> data, List<fmObject> obj)
        {
            try
            {
                int i = 0;
                DataRow row;
                // The company file and logo are read again for each object. A missing file throws,
                // which ends the whole method.
                for (i = 0; i < obj.Count; i++)
                {
                    row = objTable.NewRow();
                    row[nObjUidColumn] = obj[i].Uid;
                    row[nObjectNameColumn] = obj[i].Name;
                    row[nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                    string logoPath = fmServer.logoPath;
                    string companyPath = fmServer.companyPath;
                    string[] lines = System.IO.File.ReadAllLines(companyPath, Encoding.Default);
                    // Used only when the company file has no lines.
                    string name = "ООО \"Пример-Сервис\"";
                    if (lines.Length > 0)
                        name = lines[0];
                    row[nCompanyLogoColumn] = Image.FromFile(logoPath);
                    row[nCompanyNameColumn] = name;

                    objTable.Rows.Add(row);
                }

                for (i = 0; i < data.Count; i++)
                {
                    row = dataTable.NewRow();
                    // Records whose text contains the task marker get the zone name, a fixed text
                    // and 10 in Column1. All other records keep their own text and get -10.
                    if (data[i].text.Contains("Выполнение задания"))
                    {
                        row[ZoneNameColumn] = data[i].Name;
                        row[TextColumn] = "Выполнение задания";
                        row[dataColumn1] = 10;
                    }
                    else
                    {
                        row[TextColumn] = data[i].text;
                        row[dataColumn1] = -10;
                    }
                    row[ZoneTypeColumn] = zoneTypeToStr(data[i].type);
                    row[RunColumn] = data[i].begin.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                    // An end of DateTime.MinValue marks a record with no end, so the stop time and
                    // duration cells stay empty.
                    if(data[i].end != DateTime.MinValue)
                        row[StopColumn] = data[i].end.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                    if (data[i].end != DateTime.MinValue)
                        row[TimeColumn] = (data[i].end - data[i].begin).ToString();
                    row[ObRelUidColumn] = data[i].ObjUid;
                    if (data[i].text.Contains("Выполнение задания"))
                    {
                        row[FuelColumn] = data[i].fuel;
                        row[DistColumn] = data[i].dist;
                    }
                    dataTable.Rows.Add(row);
                    // The duration passed to the totals is zero for records with no end, so they
                    // add nothing to the time.
                    TimeSpan time;
                    time = data[i].end - data[i].begin;
                    if (data[i].end == DateTime.MinValue)
                        time = new TimeSpan(0);
                    // Task records count as visits and other records count as alarms, except
                    // point-visit records, which appear in the Data table but never reach the
                    // totals.
                    if (data[i].text.Contains("Выполнение задания"))
                        addToZoneInfo(data[i].Uid, data[i].type, data[i].dist, time, data[i].Name, data[i].ObjUid, false, data[i].fuel);
                    if (!data[i].text.Contains("Выполнение задания") && !data[i].text.Contains("Посещение точки"))
                        addToZoneInfo(data[i].Uid, data[i].type, data[i].dist, time, data[i].Name, data[i].ObjUid, true, data[i].fuel);
                }

                for (i = 0; i < info.Count; i++)
                {
                    row = totalTable.NewRow();
                    row[ObjToTotalUidColumn] = info[i].obUid;
                    row[TotalDistColumn] = info[i].dist;
                    row[TotalNumColumn] = info[i].count;
                    row[TotalAlarmColumn] = info[i].alarm_count;
                    // Share of the period spent in the zone, as a percentage. For example, 2 hours
                    // in a 10-hour period gives 100 × 7200 / 36000 = 20.
                    double scaledZoneSeconds = 100.0 * info[i].time.TotalSeconds;
                    double periodSeconds = (PrevToDate - PrevSinceDate).TotalSeconds;
                    row[TotalProcColumn] = fmUtils.doubleToStr(scaledZoneSeconds/periodSeconds);
                    row[TotalZoneNameColumn] = info[i].Name;
                    row[TotalZoneTypeColumn] = zoneTypeToStr(info[i].type);
                    row[TotalTimeColumn] = info[i].time.ToString();
                    row[TotalFuelColumn] = info[i].fuel;
                    totalTable.Rows.Add(row);
                }
            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        /// <summary>
        /// One accumulator per zone Uid, zone type and object Uid. alarm_count starts at 0 like any
        /// int field.
        /// </summary>
        private class fmZoneInfo
        {
            public long UId;
            public string Name;
            public fmAlarmFeatureEnum type;
            public int count = 0;
            public int alarm_count;
            public double dist = 0;
            public TimeSpan time = new TimeSpan();
            public long obUid = 0;
            public double fuel = 0;
        }
        /// <summary>
        /// Totals are keyed by zone Uid, type and object Uid. Name comes from the first record
        /// that creates the entry. Alarms add to distance and time but not to fuel or the visit
        /// count.
        /// </summary>
        private void addToZoneInfo(long uid, fmAlarmFeatureEnum type, double dist, TimeSpan time, string Name, long obUid, bool alarm, double fuel)
        {
            bool exist = false;
            // The loop does not stop at the first match. Entries are only added when none match,
            // so at most one entry is updated.
            for (int i = 0; i < info.Count; i++)
            {
                if (info[i].UId == uid && info[i].type == type && info[i].obUid == obUid)
                {
                    exist = true;
                    if (!alarm)
                    {
                        info[i].count++;
                        info[i].fuel += fuel;
                    }
                    else
                        info[i].alarm_count++;
                    info[i].dist += dist;
                    info[i].time += time;
                }
            }
            if (!exist)
            {
                fmZoneInfo zone = new fmZoneInfo();
                if (!alarm)
                {
                    zone.count = 1;
                    zone.fuel = fuel;
                }
                else
                    zone.alarm_count = 1;
                zone.dist = dist;
                zone.Name = Name;
                zone.time = time;
                zone.type = type;
                zone.UId = uid;
                zone.obUid = obUid;
                info.Add(zone);
            }
        }

        /// <summary>
        /// Zone types other than the three listed return an empty string.
        /// </summary>
        private string zoneTypeToStr(fmAlarmFeatureEnum type)
        {
            string res = "";
            switch(type)
            {
                case fmAlarmFeatureEnum.AF_AllowZone:
                    res = "Охр. зона";
                    break;
                case fmAlarmFeatureEnum.AF_CheckPoint:
                    res = "Контр. точка";
                    break;
                case fmAlarmFeatureEnum.AF_ForbiddenZone:
                    res = "Запр. зона";
                    break;
            }
            return res;
        }

        /// <summary>
        /// Setting Checked on a child raises AfterCheck again for that child. The child's Level is
        /// 1, so the change does not go any further down.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Check for a node at the Group level.
            if (e.Node.Level == 0)
            {
                // Loop through the all the nodes under the Group node.
                foreach (TreeNode tn in e.Node.Nodes)
                {
                    // Check or uncheck the value depending on the group node.
                    tn.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Marks every hyperlink click in the report as handled.
        /// </summary>
        private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The filename is passed by ref so the caller gets back the path with the extension added.
        /// repType is compared in lower case, so "PDF" works. An unknown type leaves the filename
        /// unchanged and writes nothing. A null repType throws and is logged.
        /// </summary>
        public void exportReport(ref string filename, string repType){
            try
            {
                fmServer.debugLog(filename);
                // Rendering uses whatever the tables hold at this moment, so generateReport must
                // run first.
                Document doc = inlineReportSlot1.RenderDocument();
                if(doc == null)
                {
                    // If rendering yields no document, the filename keeps no extension and no file
                    // is written.
                    fmServer.debugLog("null document!!!");
                    return;
                }
                switch (repType.ToLower())
                {
                    case "pdf":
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
                    default:
                        break;
                }
            }catch(Exception e)
            {
                fmServer.OnError(e);
            }
        }

    }
}
