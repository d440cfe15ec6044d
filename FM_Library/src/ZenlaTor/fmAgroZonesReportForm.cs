/*
 * Builds an agro-zone report by filling the form's five data tables from per-object statistics,
 * rendering them through the embedded report template and writing the result to a file.
 * generateReport runs first. It adds one company header row, one row per object, daily rows plus a
 * total row, per-zone rows and rows for work outside zones. Every child row carries the object's
 * id, so the data set relations tie it back to the Objects table. Ratios such as fuel per area,
 * per hour or per 100 distance units are written only when their divisor is positive and are
 * otherwise left empty. exportReport then renders whatever rows the tables hold at that moment,
 * and OnLoad registers text box adapters for four of the export formats.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;

namespace ZenlaTor
{
    public partial class fmAgroZonesReportForm : Form
    {
        public fmAgroZonesReportForm()
        {
            InitializeComponent();
        }

        private void fmAgroZonesReportForm_Load(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Calls base.OnLoad first, which raises the Load event, and then registers the adapters
        /// each time the form loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The calls go through the filter types rather than the form's filter instances. They
            // map the report TextBox to custom adapters for PDF, Excel, HTML and RTF only; CSV and
            // EMF exports get none here.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
        }

        /// <summary>
        /// Formats a span as days plus hours and minutes with the seconds dropped. For example,
        /// 1.02:03:04.5 becomes 1.02:03:04, then "1д 02:03:04", then "1д 02:03"; a span under a
        /// day, such as 02:03:04, becomes "02:03".
        /// </summary>
        string timeSpanToStr(TimeSpan ts)
        {
            // The plain ToString form is kept as the result in case any step below throws.
            string result = ts.ToString();
            try
            {
                // Truncating to whole seconds removes the fractional part, so the only dot left in
                // ToString is the one between days and hours.
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                string formatted = ts.ToString().Replace(".", "д ");
                // Cuts the final three characters, that is ":ss", leaving hours and minutes.
                formatted = formatted.Remove(formatted.Length - 3);
                result = formatted;
            }
            catch (Exception) { }

            return result;
        }

        /// <summary>
        /// The period bounds are read only to build the company row's period text, so the caller
        /// must set them before generateReport. Left at their default, they print as 01.01.01
        /// 00:00.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        List<fmObject> prev_obj = new List<fmObject>();

        private void CreateButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Walks data object by object and day by day, writing rows into objDataTable,
        /// zonesDataTable and outZonesDataTable while summing totals, then appends total rows. The
        /// tables are not cleared here, so a second call appends to the rows of the first. It also
        /// repeats object ids, which the unique constraint on Objects rejects.
        /// </summary>
        public void generateReport(List<fmObjAgroZoneInfo> data)
        {
            try
            {
                // Exactly one company row is added per call, and only after the files below have
                // been read. A failure there leaves the Company table unchanged.
                DataRow compRow = compDataTable.NewRow();
                compRow[compPeriodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"),
                    PrevToDate.ToString("dd.MM.yy HH:mm"));

                string logoFilePath = fmServer.logoPath;
                string compFilePath = fmServer.companyPath;
                // Encoding.Default is the system code page. A missing company file throws here and
                // goes to the catch before any row is added.
                string[] lines = System.IO.File.ReadAllLines(compFilePath, Encoding.Default);
                // Only the first line of the file is used as the company name; an empty file keeps
                // this default.
                string compName = "ООО \"Пример\"";
                if (lines.Length > 0)
                    compName = lines[0];

                // Image.FromFile keeps the logo file open for as long as the image object lives.
                compRow[compLogoColumn] = System.Drawing.Image.FromFile(logoFilePath);
                compRow[compNameColumn] = compName;

                compDataTable.Rows.Add(compRow);

                for (int i = 0; i < data.Count; i++)
                {
                    // The object row must be added before its child rows because outZonesData has
                    // a foreign key to Objects. A duplicate objId breaks the unique constraint on
                    // objUidColumn and throws, which ends the loop in the catch with earlier
                    // objects' rows kept.
                    DataRow objRow = objectsTable.NewRow();
                    objRow[objUidColumn] = data[i].objId;
                    objRow[objNameColumn] = data[i].objName;
                    objectsTable.Rows.Add(objRow);
                    //1.Мототаймеры, всего по объекту
                    //3.Расход ГСМ (в целом по объекту за выбранный период, л), рассчитанный прибором
                    //7.Суммарный Пробег,
                    //8.Всего затрачено топлива на рабочее время

                    double wrkSqrTtl = 0.0;
                    // The totals are declared inside the object loop, so they restart at zero for
                    // each object.
                    double wrkFuelTtl = 0.0;
                    double wrkDistTtl = 0.0;
                    double fuelTtl = 0.0;
                    TimeSpan wrkTimeTtl = new TimeSpan();
                    TimeSpan runTimeTtl = new TimeSpan();
                    TimeSpan motoTimeTtl = new TimeSpan();
                    double runFuelTtl = 0.0;
                    double runDistTtl = 0.0;
                    double zonesDistTtl = 0.0;
                    double zonesFuelTtl = 0.0;
                    double zonesSqrTtl = 0.0;
                    TimeSpan zonesTimeTtl = new TimeSpan();
                    double outZonesDistTtl = 0.0;
                    double outZonesFuelTtl = 0.0;
                    double outZonesSqrTtl = 0.0;
                    TimeSpan outZonesWrkTimeTtl = new TimeSpan();
                    // These counts, not the sums, decide whether zone and out-zone total rows are
                    // written; a zone list with zero distance still gets a total row.
                    int zoneInfCnt = 0;
                    int outZoneInfCnt = 0;
                    for (int j = 0; j < data[i].daysInfo.Count; j++)
                    {
                        //4.Кол-во моточасов за сутки, часы
                        DataRow dailyRow = objDataTable.NewRow();
                        // ToShortDateString follows the current culture's date format.
                        dailyRow[objDateColumn] = data[i].daysInfo[j].day.ToShortDateString();
                        dailyRow[objRelToObjUidColumn] = data[i].objId;
                        dailyRow[objFuelColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].fuel);
                        dailyRow[objMotoColumn] = timeSpanToStr(data[i].daysInfo[j].motoHours);

                        //расход по агрозоне
                        double curSqr = 0.0;
                        double curTileWidth = 0.0;
                        // Without a tile the width stays 0, so the day's area is 0. The per-area
                        // fuel cell and the tile cells then stay empty. The same width is reused
                        // for that day's zone and out-zone rows.
                        if (data[i].daysInfo[j].tile != null)
                            curTileWidth = data[i].daysInfo[j].tile.width;

                        // Area is work distance times tile width divided by 10. For example, a
                        // distance of 12.5 with a width of 8 gives 100 / 10 = 10.
                        curSqr = data[i].daysInfo[j].workDist*curTileWidth;
                        curSqr = curSqr/10.0;

                        // With area 10 and work fuel 35, the per-area cell shows 3.5.
                        if (curSqr > 0)
                        {
                            dailyRow[objFuel1GColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workFuel/curSqr);
                        }

                        if ( data[i].daysInfo[j].tile != null ) {
                            dailyRow[objTileColumn] = data[i].daysInfo[j].tile.name;
                            dailyRow[objTileWidthColumn] = data[i].daysInfo[j].tile.width.ToString();
                        }
                        dailyRow[objWorkDistColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workDist);
                        // Fuel per 100 distance units: 24 fuel over a distance of 160 gives 24 /
                        // 160 * 100 = 15.
                        if (data[i].daysInfo[j].workDist > 0)
                            dailyRow[objWorkfuel100Column] = fmUtils.doubleToStr(data[i].daysInfo[j].workFuel/data[i].daysInfo[j].workDist*100.0);
                        // TotalHours is fractional, so 90 minutes of work divides the fuel by 1.5.
                        if(data[i].daysInfo[j].workHours.TotalHours>0)
                            dailyRow[objWorkfuel1HColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workFuel/data[i].daysInfo[j].workHours.TotalHours);

                        dailyRow[objWorkFuelColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workFuel);
                        dailyRow[objWorkSquare] = fmUtils.doubleToStr(curSqr);
                        dailyRow[objWorkTimeColumn] = timeSpanToStr(data[i].daysInfo[j].workHours);

                        dailyRow[objRunDistColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].runDist);
                        if (data[i].daysInfo[j].runDist > 0)
                            dailyRow[objRunFuel100Column] = fmUtils.doubleToStr(data[i].daysInfo[j].runFuel/data[i].daysInfo[j].runDist*100.0);
                        if (data[i].daysInfo[j].runHours.TotalHours>0)
                            dailyRow[objRunFuel1HColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].runFuel/data[i].daysInfo[j].runHours.TotalHours);
                        dailyRow[objRunFuelColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].runFuel);
                        dailyRow[objRunTimeColumn] = timeSpanToStr(data[i].daysInfo[j].runHours);
                        // Average speed is work distance over work hours and, like the other
                        // ratios, is skipped when the time is zero.
                        if (data[i].daysInfo[j].workHours.TotalHours > 0)
                          dailyRow[objWorkAvgSpeedColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workDist / data[i].daysInfo[j].workHours.TotalHours);

                        objDataTable.Rows.Add(dailyRow);

                        //add daily to the end
                        motoTimeTtl += data[i].daysInfo[j].motoHours;
                        runFuelTtl += data[i].daysInfo[j].runFuel;
                        runTimeTtl += data[i].daysInfo[j].runHours;
                        wrkSqrTtl += curSqr;
                        wrkDistTtl += data[i].daysInfo[j].workDist;
                        wrkFuelTtl += data[i].daysInfo[j].workFuel;
                        wrkTimeTtl += data[i].daysInfo[j].workHours;
                        fuelTtl += data[i].daysInfo[j].fuel;
                        runDistTtl += data[i].daysInfo[j].runDist;

                        // Each zone visit of the day becomes its own row, dated with the day and
                        // keyed by the object id.
                        for (int k = 0; k < data[i].daysInfo[j].zonesInfo.Count; k++)
                        {
                            //объект uid, день и время, Имя агрозоны,
                            //пробег по агрозоне,
                            //кол-во горючего на агрозоне(л),
                            //ср. расхода  на 1Га(л)(расход/км * ширину),
                            //время на агрозоне,
                            //расход на 1 час(кол-во горючего на агрозоне/время_,
                            //расход на 100 км(кол-во горючего на агрозоне/км)

                            DataRow zoneRow = zonesDataTable.NewRow();
                            zoneRow[ObRelUidColumn] = data[i].objId;
                            zoneRow[zoneDateColumn] = data[i].daysInfo[j].day.ToShortDateString();
                            zoneRow[zoneDistColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].zonesInfo[k].dist);

                            double zoneSqr = 0;
                            // Zone area uses the day's tile width with the same divide-by-10 rule.
                            // A distance of 3 with width 8 gives 2.4.
                            zoneSqr = data[i].daysInfo[j].zonesInfo[k].dist * curTileWidth;
                            zoneSqr = zoneSqr/10.0;

                            {
                                if(zoneSqr > 0)
                                    zoneRow[zoneFuel1GColumn] = fmUtils.doubleToStr(
                                        data[i].daysInfo[j].zonesInfo[k].fuel / zoneSqr);
                                if (data[i].daysInfo[j].zonesInfo[k].time.TotalHours > 0)
                                    zoneRow[zoneFuel1HColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].zonesInfo[k].fuel / 
                                        data[i].daysInfo[j].zonesInfo[k].time.TotalHours);
                            }

                            zoneRow[zoneFuelColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].zonesInfo[k].fuel);
                            // The name cell joins the zone name and culture name with " / ", so a
                            // null culture name yields a trailing separator.
                            zoneRow[ZoneNameColumn] = data[i].daysInfo[j].zonesInfo[k].name+" / "+data[i].daysInfo[j].zonesInfo[k].cultureName;
                            zoneRow[zoneSquareColumn] = fmUtils.doubleToStr(zoneSqr);
                            if (data[i].daysInfo[j].tile != null)
                            {
                                zoneRow[zoneTileColumn] = data[i].daysInfo[j].tile.name;
                                zoneRow[zoneTileWidthColumn] = data[i].daysInfo[j].tile.width.ToString();
                            }
                            zoneRow[zoneTimeColumn] = timeSpanToStr( data[i].daysInfo[j].zonesInfo[k].time);

                            // Per-100 fuel for the zone is guarded by distance, while per-hour
                            // fuel and speed are guarded by the zone time.
                            if (data[i].daysInfo[j].zonesInfo[k].dist > 0)
                                zoneRow[zoneFuel100Column] = fmUtils.doubleToStr(
                                    data[i].daysInfo[j].zonesInfo[k].fuel / data[i].daysInfo[j].zonesInfo[k].dist * 100.0);
                            if (data[i].daysInfo[j].zonesInfo[k].time.TotalHours > 0)
                                zoneRow[zoneAvgSpeedColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].zonesInfo[k].dist / data[i].daysInfo[j].zonesInfo[k].time.TotalHours);

                            zonesDataTable.Rows.Add(zoneRow);

                            zonesDistTtl += data[i].daysInfo[j].zonesInfo[k].dist;
                            zonesFuelTtl += data[i].daysInfo[j].zonesInfo[k].fuel;
                            zonesTimeTtl += data[i].daysInfo[j].zonesInfo[k].time;
                            zonesSqrTtl += zoneSqr;
                        }
                        // Zones are counted per day after the loop, so the count equals the number
                        // of zone rows written for this object.
                        zoneInfCnt += data[i].daysInfo[j].zonesInfo.Count;

                        for (int k = 0; k < data[i].daysInfo[j].workOutZones.Count; k++)
                        {
                            DataRow outZonesRow = outZonesDataTable.NewRow();
                            outZonesRow[outObjRelUidColumn] = data[i].objId;
                            outZonesRow[outStartTimeColumn] = data[i].daysInfo[j].workOutZones[k].start;
                            outZonesRow[outStopTimeColumn] = data[i].daysInfo[j].workOutZones[k].stop;
                            outZonesRow[outDistColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workOutZones[k].dist);
                            // The segment's run time is the divisor for its average speed and is
                            // also what the out-zone time total sums.
                            TimeSpan runTime = data[i].daysInfo[j].workOutZones[k].runTime;
                            if (runTime.TotalHours > 0)
                                outZonesRow[outAvgSpeedColumn] = fmUtils.doubleToStr(
                                    data[i].daysInfo[j].workOutZones[k].dist / runTime.TotalHours);

                            double outZoneSqr = 0;
                            // Out-of-zone area again borrows the day's tile width. A day without a
                            // tile gives area 0 and no per-area fuel.
                            outZoneSqr = data[i].daysInfo[j].workOutZones[k].dist * curTileWidth;
                            outZoneSqr = outZoneSqr/10.0;

                            if (outZoneSqr > 0)
                                outZonesRow[out1GAFuelColumn] = fmUtils.doubleToStr(
                                    data[i].daysInfo[j].workOutZones[k].fuel/outZoneSqr);

                            outZonesRow[outFuelColumn] = fmUtils.doubleToStr(data[i].daysInfo[j].workOutZones[k].fuel);
                            outZonesRow[outSquareColumn] = fmUtils.doubleToStr(outZoneSqr);
                            if (data[i].daysInfo[j].tile != null)
                            {
                                outZonesRow[outTileNameColumn] = data[i].daysInfo[j].tile.name;
                                outZonesRow[outTileWidthColumn] = data[i].daysInfo[j].tile.width.ToString();
                            }

                            outZonesDataTable.Rows.Add(outZonesRow);

                            outZonesDistTtl += data[i].daysInfo[j].workOutZones[k].dist;
                            outZonesFuelTtl += data[i].daysInfo[j].workOutZones[k].fuel;
                            outZonesSqrTtl += outZoneSqr;
                            outZonesWrkTimeTtl += runTime;
                        }
                        outZoneInfCnt += data[i].daysInfo[j].workOutZones.Count;
                    }

                    //add total into the table end
                    if (zoneInfCnt > 0)
                    {
                        // The total row puts a fixed label in the date column and derives each
                        // ratio from the sums, not from averaging the daily ratios. Zones with
                        // fuel 10 over distance 100 and fuel 30 over 100 give 40 / 200 * 100 = 20
                        // per 100, not the mean of 10 and 30.
                        DataRow zoneRow = zonesDataTable.NewRow();
                        zoneRow[ObRelUidColumn] = data[i].objId;
                        zoneRow[zoneDateColumn] = "Итого";
                        zoneRow[zoneDistColumn] = fmUtils.doubleToStr(zonesDistTtl);
                        if(zonesSqrTtl>0)
                            zoneRow[zoneFuel1GColumn] = fmUtils.doubleToStr(zonesFuelTtl/zonesSqrTtl);
                        if(zonesTimeTtl.TotalHours>0)
                            zoneRow[zoneFuel1HColumn] = fmUtils.doubleToStr(zonesFuelTtl/zonesTimeTtl.TotalHours);
                        zoneRow[zoneFuelColumn] = fmUtils.doubleToStr(zonesFuelTtl);
                        zoneRow[zoneSquareColumn] = fmUtils.doubleToStr(zonesSqrTtl);
                        if (zonesDistTtl > 0)
                            zoneRow[zoneFuel100Column] = fmUtils.doubleToStr(zonesFuelTtl / zonesDistTtl * 100.0);
                        if (zonesTimeTtl.TotalHours > 0)
                            zoneRow[zoneAvgSpeedColumn] = fmUtils.doubleToStr(zonesDistTtl / zonesTimeTtl.TotalHours);
                        
                        zoneRow[zoneTimeColumn] = timeSpanToStr(zonesTimeTtl);

                        zonesDataTable.Rows.Add(zoneRow);
                    }

                    if (outZoneInfCnt > 0)
                    {
                        // The out-zone total uses the start-time column for its label and has no
                        // per-hour fuel cell, because the segment rows never fill one.
                        DataRow outZonesRow = outZonesDataTable.NewRow();
                        outZonesRow[outObjRelUidColumn] = data[i].objId;
                        outZonesRow[outStartTimeColumn] = "Итого";
                        outZonesRow[outDistColumn] = fmUtils.doubleToStr(outZonesDistTtl);
                        if (outZonesSqrTtl > 0)
                            outZonesRow[out1GAFuelColumn] = fmUtils.doubleToStr(outZonesFuelTtl / outZonesSqrTtl);
                        outZonesRow[outFuelColumn] = fmUtils.doubleToStr(outZonesFuelTtl);
                        outZonesRow[outSquareColumn] = fmUtils.doubleToStr(outZonesSqrTtl);
                        if (outZonesWrkTimeTtl.TotalHours > 0)
                           outZonesRow[outAvgSpeedColumn] = fmUtils.doubleToStr(outZonesDistTtl / outZonesWrkTimeTtl.TotalHours);

                        outZonesDataTable.Rows.Add(outZonesRow);
                    }


                    // The daily total row is written whenever the object has at least one day,
                    // even if every value is zero.
                    if (data[i].daysInfo.Count > 0)
                    {
                        DataRow dailyRow = objDataTable.NewRow();
                        dailyRow[objDateColumn] = "Итого";
                        dailyRow[objRelToObjUidColumn] = data[i].objId;
                        dailyRow[objFuelColumn] = fmUtils.doubleToStr(fuelTtl);
                        dailyRow[objMotoColumn] = timeSpanToStr(motoTimeTtl);
                        // Fuel per area over the whole period is total work fuel divided by the
                        // summed area. Work fuel from days without a tile therefore still counts
                        // in the numerator.
                        if (wrkSqrTtl > 0)
                            dailyRow[objFuel1GColumn] = fmUtils.doubleToStr(wrkFuelTtl / wrkSqrTtl);

                        dailyRow[objWorkDistColumn] = fmUtils.doubleToStr(wrkDistTtl);
                        if (wrkDistTtl > 0)
                            dailyRow[objWorkfuel100Column] = fmUtils.doubleToStr(wrkFuelTtl / wrkDistTtl* 100.0);
                        if (wrkTimeTtl.TotalHours>0)
                            dailyRow[objWorkfuel1HColumn] = fmUtils.doubleToStr(wrkFuelTtl / wrkTimeTtl.TotalHours);

                        dailyRow[objWorkFuelColumn] = fmUtils.doubleToStr(wrkFuelTtl);
                        dailyRow[objWorkSquare] = fmUtils.doubleToStr(wrkSqrTtl);
                        dailyRow[objWorkTimeColumn] = timeSpanToStr(wrkTimeTtl);

                        dailyRow[objRunDistColumn] = fmUtils.doubleToStr(runDistTtl);
                        if (runDistTtl > 0)
                            dailyRow[objRunFuel100Column] = fmUtils.doubleToStr(runFuelTtl / runDistTtl * 100.0);
                        if (runTimeTtl.TotalHours > 0)
                            dailyRow[objRunFuel1HColumn] = fmUtils.doubleToStr(runFuelTtl / runTimeTtl.TotalHours);
                        dailyRow[objRunFuelColumn] =  fmUtils.doubleToStr(runFuelTtl);
                        dailyRow[objRunTimeColumn] = timeSpanToStr(runTimeTtl);
                        if (wrkTimeTtl.TotalHours > 0)
                            dailyRow[objWorkAvgSpeedColumn] = fmUtils.doubleToStr(wrkDistTtl / wrkTimeTtl.TotalHours);

                        objDataTable.Rows.Add(dailyRow);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception is passed to fmServer.OnError and not rethrown. Rows added before
                // the failure remain in the tables and will appear in a later export.
                fmServer.OnError(exc);
            }
        }

        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            
        }

        /// <summary>
        /// Renders the report from the current table contents and writes it with the filter
        /// matching repType. The matching extension is appended to filename, which the caller sees
        /// through ref.
        /// </summary>
        public void exportReport(ref string filename, string repType)
        {
            try
            {
                // The slot's data source is dataSet1 under the name "Base", so this render
                // reflects the rows generateReport added.
                Document doc = inlineReportSlot1.RenderDocument();

                // A null document is only logged; filename comes back unchanged and no file is
                // written.
                if (doc == null)
                {
                    fmServer.debugLog("null document!!!");
                    return;
                }
                // The match ignores case. Any other value, including "excelxml", writes nothing
                // and leaves filename unchanged, and a null repType throws into the catch.
                switch (repType.ToLower())
                {
                    case "pdf":
                        {
                            // The extension is appended even if filename already ends with one, so
                            // "report.pdf" becomes "report.pdf.pdf".
                            filename += ".pdf";
                            pdfExportFilter1.Export(doc, filename, false);
                        }
                        break;
                    case "excel":
                        {
                            filename += ".xls";
                            excelExportFilter1.Export(doc, filename, false);
                        }
                        break;
                    case "rtf":
                        {
                            filename += ".rtf";
                            rtfExportFilter1.Export(doc, filename, false);
                        }
                        break;
                    case "html":
                        {
                            filename += ".html";
                            htmlExportFilter1.Export(doc, filename, false);
                        }
                        break;
                    case "csv":
                        {
                            filename += ".csv";
                            csvExportFilter1.Export(doc, filename, false);
                        }
                        break;
                    case "emf":
                        {
                            filename += ".emf";
                            emfExportFilter1.Export(doc, filename, false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Render and export failures, such as an unwritable path, are passed to
                // fmServer.OnError. Whether filename already carries the extension depends on
                // where the failure happened.
                fmServer.OnError(ex);
            }
        }
    }
}
