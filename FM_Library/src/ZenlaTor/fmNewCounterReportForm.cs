/*
 * Turns per-object counter day reports into the tables of one DataSet, which an embedded report
 * template renders, and writes the rendered report to a file. generateReport walks the objects. It
 * adds one Objects row per object with header text and totals, adds Data rows per day or per
 * month, and hands each day's graph points to fillGraph. fillGraph copies those points into
 * graphTable or buckets them by minute, hour or day through the three split methods. When graphs
 * are on, getGraphPoints reads an object's graphTable rows back to draw a picture for its object
 * row. Callers set PrevSinceDate and PrevToDate before generateReport, call exportReport
 * afterwards, and should know that the shown methods only add rows, so the tables keep whatever
 * earlier calls put in them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenlaTor;
using System.IO;

namespace ZenlaTor
{
    public partial class fmNewCounterReportForm : Form
    {
        private int period = 50;
        private int max_range = 200;
        private int epsilon = 5;
        /// <summary>
        /// Start and end of the reported span, set by the caller. generateReport writes them as
        /// "dd.MM.yy HH:mm - dd.MM.yy HH:mm" into every object row's period column; left unset,
        /// both print as the default DateTime.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();

        System.Collections.Hashtable data1 = new System.Collections.Hashtable();
        List<FM_Library.fmObject> prev_obj = new List<FM_Library.fmObject>();
        public fmNewCounterReportForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the day split and month split boxes from both being checked. Checking this box
        /// clears the month box, which raises SplitMonthCheckBox_CheckedChanged; that handler does
        /// nothing because the month box is now unchecked. The second test fires only when this box
        /// is already unchecked, so it sets a value the box already has.
        /// </summary>
        private void SplitCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (SplitCheckBox.Checked)
                SplitMonthCheckBox.Checked = false;
            if (SplitMonthCheckBox.Checked)
                SplitCheckBox.Checked = false;
        }

        /// <summary>
        /// Selects the first graph mode, the unsplit one. Without a selection SelectedIndex is -1,
        /// no case in fillGraph's switch matches, and no graph rows would be written.
        /// </summary>
        private void fmNewCounterReportForm_Load(object sender, EventArgs e)
        {
            GraphcomboBox.SelectedIndex = 0;
        }
        /// <summary>
        /// Treats the two lists as equal when they hold the same Uids with the same counts, in any
        /// order: both Uid lists are sorted and compared pair by pair. For example, Uids [3, 1] and
        /// [1, 3] match, [1, 1] and [1, 2] do not, and two empty lists match.
        /// </summary>
        private bool equalsObjectsList(List<FM_Library.fmObject> list1, List<FM_Library.fmObject> list2)
        {
            List<long> uids1 = new List<long>();
            List<long> uids2 = new List<long>();
            if (list1.Count != list2.Count)
                return false;
            else
            {
                for (int i = 0; i < list1.Count; i++)
                {
                    uids1.Add(list1[i].Uid);
                    uids2.Add(list2[i].Uid);
                }
                uids1.Sort();
                uids2.Sort();
                bool result = true;
                for (int i = 0; i < uids1.Count; i++)
                {
                    if (uids1[i] != uids2[i])
                    {
                        result = false;
                        break;
                    }
                }
                return result;
            }
        }
        private void CreateButton_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Fills the Objects, Data and graphTable tables for the given objects, in list order. data
        /// maps an object's Uid to its List of CounterDayReportClass. Hashtable compares boxed keys
        /// with Equals, and boxed numbers of different types never match, so each key must be boxed
        /// with the same type as Uid. Band visibility in the template is set from the check boxes
        /// before any rows are added.
        /// </summary>
        public void generateReport(System.Collections.Hashtable data, List<FM_Library.fmObject> obj)
        {
            try
            {
                // With neither split mode on, the per-row data band is hidden, so only the object
                // header and totals show; the graph band is also hidden when graphs are off.
                // LoadReport and SaveReport change the template held by the slot itself, not just
                // one rendering of it.
                if ((!SplitCheckBox.Checked) && (!SplitMonthCheckBox.Checked))
                {
                    PerpetuumSoft.Reporting.DOM.Document doc = inlineReportSlot1.LoadReport();
                    PerpetuumSoft.Reporting.DOM.Detail data_band = (PerpetuumSoft.Reporting.DOM.Detail)doc.ControlByName("data");
                    PerpetuumSoft.Reporting.DOM.Detail graph_band = (PerpetuumSoft.Reporting.DOM.Detail)doc.ControlByName("graph");
                    data_band.Visible = false;
                    if (!GraphcheckBox.Checked)
                        graph_band.Visible = false;
                    inlineReportSlot1.SaveReport(doc);
                }
                // Hides the graph band in every mode when graphs are off, including the split
                // modes that the block above leaves alone.
                if (!GraphcheckBox.Checked)
                {
                    PerpetuumSoft.Reporting.DOM.Document doc = inlineReportSlot1.LoadReport();
                    PerpetuumSoft.Reporting.DOM.Detail graph_band = (PerpetuumSoft.Reporting.DOM.Detail)doc.ControlByName("graph");
                    
                    graph_band.Visible = false;
                    inlineReportSlot1.SaveReport(doc);
                }
                for (int i = 0; i < obj.Count; i++)
                {
                    // An object with no entry in data gets no row at all. A value of any other
                    // type makes the cast throw, which ends the whole loop in the catch below.
                    List<FM_Library.CounterDayReportClass> dayReports = (List<FM_Library.CounterDayReportClass>)data[obj[i].Uid];
                    if (dayReports == null) continue;

                    System.Data.DataRow newRow = objTable.NewRow();

                    newRow[nObjUidColumn] = obj[i].Uid;
                    newRow[nObjectNameColumn] = obj[i].Name;
                    newRow[nPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), 
                        PrevToDate.ToString("dd.MM.yy HH:mm"));
                    // The company file is read again for each object. Its first line becomes the
                    // company name, and an empty file keeps the fixed default name. A missing logo
                    // or company file throws and stops the loop.
                    string logoFile = FM_Library.fmServer.logoPath;
                    string compFile = FM_Library.fmServer.companyPath;
                    string[] allLines = File.ReadAllLines(compFile, System.Text.Encoding.Default);
                    string compName = "ООО \"Северный Контур\"";
                    if (allLines.Length > 0)
                        compName = allLines[0];
                    newRow[nCompanyLogoColumn] = System.Drawing.Image.FromFile(logoFile);
                    newRow[nCompanyNameColumn] = compName;
                    
                    // An object with an empty day list still gets its header row, but no sensor
                    // names, totals, data rows or graph.
                    if (dayReports.Count == 0)
                    {
                        objTable.Rows.Add(newRow);
                        continue;
                    }
                    else //dayReports.Count > 0
                    {
                        int counter = 0;
                        FM_Library.fmCounterSensorClass counterSensor1 = null;
                        FM_Library.fmCounterSensorClass counterSensor2 = null;
                        FM_Library.fmCounterSensorClass counterSensor3 = null;
                        FM_Library.fmCounterSensorClass counterSensor4 = null;

                        //Составление заголовка отчета
                        for (int j = 0; j < obj[i].Sensors.Count; j++)
                        {
                            // Only counter sensors are checked, and only against the sensor IDs of
                            // the first day report. The matching sensors supply the column names,
                            // the units and the subtraction settings for every day of this object.
                            if (obj[i].Sensors[j].SensorType == FM_Library.fmSensorTypeEnum.ST_Counter)
                            {
                                counter++;
                                if (dayReports[0].Counter1Id == obj[i].Sensors[j].SensorId)
                                    counterSensor1 = (FM_Library.fmCounterSensorClass)obj[i].Sensors[j];
                                if (dayReports[0].Counter2Id == obj[i].Sensors[j].SensorId)
                                    counterSensor2 = (FM_Library.fmCounterSensorClass)obj[i].Sensors[j];
                                if (dayReports[0].Counter3Id == obj[i].Sensors[j].SensorId)
                                    counterSensor3 = (FM_Library.fmCounterSensorClass)obj[i].Sensors[j];
                                if (dayReports[0].Counter4Id == obj[i].Sensors[j].SensorId)
                                    counterSensor4 = (FM_Library.fmCounterSensorClass)obj[i].Sensors[j];
                            }
                        }
                        // Without subtraction, each column found is titled "name (units)". With
                        // subtraction, a title is set only when both sensors are found and both
                        // have useSub. subCounter 1 gives "first - second (first's units)" and 2
                        // gives "second - first (second's units)"; the second column title stays
                        // empty.
                        if (!UseSubcheckBox.Checked)
                        {
                            if (counterSensor1 != null)
                                newRow[nNameCount1Column] = counterSensor1.Name + " (" + counterSensor1.CalibrationUnits + ")";
                            if (counterSensor2 != null)
                                newRow[nNameCount2Column] = counterSensor2.Name + " (" + counterSensor2.CalibrationUnits + ")";
                        }
                        else
                        {
                            if (counterSensor1 != null && counterSensor2 != null 
                                && counterSensor1.useSub && counterSensor2.useSub)
                            {
                                if (counterSensor1.subCounter == 1)
                                {
                                    newRow[nNameCount1Column] = string.Format("{0} - {1} ({2})", counterSensor1.Name,
                                        counterSensor2.Name, counterSensor1.CalibrationUnits);
                                }
                                if (counterSensor1.subCounter == 2)
                                    newRow[nNameCount1Column] = string.Format("{0} - {1} ({2})", counterSensor2.Name,
                                        counterSensor1.Name, counterSensor2.CalibrationUnits);
                            }
                        }
                        // The row is added before its totals are known. Totals and the graph are
                        // later written through objTable.Rows[Count - 1], which relies on this
                        // being the last row added.
                        objTable.Rows.Add(newRow);

                        long objectId = obj[i].Uid;
                        double sum_c1 = 0;
                        double sum_c2 = 0;

                        double sum_month_part_c1 = 0;
                        double sum_month_part_c2 = 0;

                        double end_c1 = 0;
                        double end_c2 = 0;

                        // Month of the run being summed in month mode; it moves to the day that
                        // starts each new run.
                        DateTime firstDate = dayReports[0].Day;

                        double start_c1 = dayReports[0].StartCounter1Value;
                        double start_c2 = dayReports[0].StartCounter2Value;

                        List<FM_Library.CounterDayReportClass> monthLine = new List<FM_Library.CounterDayReportClass>();

                        //Составление строк отчета
                        for (int j = 0; j < dayReports.Count; j++)
                        {
                            if (SplitMonthCheckBox.Checked)
                            {

                                if (dayReports[j].Day.Month == firstDate.Month)
                                {
                                    sum_month_part_c1 += dayReports[j].Counter1Value;
                                    sum_month_part_c2 += dayReports[j].Counter2Value;
                                    monthLine.Add(dayReports[j]);
                                }
                                // Example with days 30 Jan = a, 31 Jan = b, 1 Feb = c. At j = 2
                                // the month differs, so a "January" row gets a + b, the sum
                                // restarts at c, and because j is last a "February" row with c is
                                // added. If the third day were still in January, c would be summed
                                // first and the single row would hold a + b + c.
                                if ((dayReports[j].Day.Month != firstDate.Month) || (j == (dayReports.Count - 1)))
                                {
                                    end_c2 = dayReports[j].EndCounter2Value;
                                    end_c1 = dayReports[j].EndCounter1Value;
                                    System.Data.DataRow row = dataTable.NewRow();
                                    row[ObRelUidColumn] = objectId;
                                    // The label is the run's first day with the current culture's
                                    // month name.
                                    row[TimeColumn] = firstDate.ToString("MMMM yyyy");
                                    row[Count1Column] = sum_month_part_c1;
                                    row[Count2Column] = sum_month_part_c2;

                                    // With subtraction, Count1 holds the difference chosen by
                                    // subCounter, while Count2 keeps the plain second sum. Any
                                    // other subCounter value leaves both sums unchanged.
                                    if (UseSubcheckBox.Checked)
                                    {
                                        if (counterSensor1 != null)
                                        {
                                            if (counterSensor1.subCounter == 1)
                                                row[Count1Column] = sum_month_part_c1 - sum_month_part_c2;
                                            if (counterSensor1.subCounter == 2)
                                                row[Count1Column] = sum_month_part_c2 - sum_month_part_c1;
                                        }
                                        
                                    }
                                    dataTable.Rows.Add(row);
                                    // After a month change, the new sum starts with the day that
                                    // broke the run. If that is the last day, it gets its own row.
                                    sum_month_part_c1 = 0;
                                    sum_month_part_c2 = 0;

                                    sum_month_part_c1 += dayReports[j].Counter1Value;
                                    sum_month_part_c2 += dayReports[j].Counter2Value;
                                    
                                    monthLine.Clear();
                                    monthLine.Add(dayReports[j]);
                                    if ((j == (dayReports.Count - 1)) && (dayReports[j].Day.Month != firstDate.Month))
                                    {
                                        System.Data.DataRow lastRow = dataTable.NewRow();
                                        lastRow[ObRelUidColumn] = objectId;
                                        lastRow[TimeColumn] = dayReports[j].Day.ToString("MMMM yyyy");
                                        lastRow[Count1Column] = sum_month_part_c1;
                                        lastRow[Count2Column] = sum_month_part_c2;
                                        if (UseSubcheckBox.Checked && counterSensor1 != null)
                                        {
                                            if (counterSensor1.subCounter == 1)
                                                lastRow[Count1Column] = sum_month_part_c1 - sum_month_part_c2;
                                            if (counterSensor1.subCounter == 2)
                                                lastRow[Count1Column] = sum_month_part_c2 - sum_month_part_c1;
                                        }
                                        dataTable.Rows.Add(lastRow);
                                    }
                                    // The run's month now follows the day that broke the previous
                                    // run.
                                    firstDate = dayReports[j].Day;
                                }
                            }
                            //если отчет не по месяцам, то добавляется строка каждый день
                            else
                            {
                               
                                // Outside month mode there is one Data row per day report,
                                // labelled with the current culture's short date.
                                System.Data.DataRow row = dataTable.NewRow();
                                row[ObRelUidColumn] = objectId;
                                row[TimeColumn] = dayReports[j].Day.ToShortDateString();
                                row[Count1Column] = dayReports[j].Counter1Value;
                                row[Count2Column] = dayReports[j].Counter2Value;
                                if (UseSubcheckBox.Checked)
                                {
                                    if (counterSensor1 != null)
                                    {
                                        if (counterSensor1.subCounter == 1)
                                            row[Count1Column] = dayReports[j].Counter1Value - dayReports[j].Counter2Value;
                                        if (counterSensor1.subCounter == 2)
                                            row[Count1Column] = dayReports[j].Counter2Value - dayReports[j].Counter1Value;
                                    }
                                   
                                }
                                dataTable.Rows.Add(row);
                            }
                            
                            // Grand totals add every day in both modes, whatever the grouping of
                            // the Data rows.
                            sum_c1 += dayReports[j].Counter1Value;
                            sum_c2 += dayReports[j].Counter2Value;

                            // Graph rows are built for every day whether or not graphs are on.
                            // They are tagged with the object's Uid, so getGraphPoints later
                            // collects all days of this object together.
                            fillGraph(objectId, dayReports[j].Graph, counterSensor1);
                        }
                        objTable.Rows[objTable.Rows.Count - 1][nTotalCount1Column] = sum_c1;
                        objTable.Rows[objTable.Rows.Count - 1][nTotalCount2Column] = sum_c2;
                        // With subtraction, the first total becomes the difference picked by
                        // subCounter; the second total keeps the plain sum of the second counter.
                        if (UseSubcheckBox.Checked)
                        {
                            if (counterSensor1 != null)
                            {
                                if (counterSensor1.subCounter == 1)
                                    objTable.Rows[objTable.Rows.Count - 1][nTotalCount1Column] = sum_c1 - sum_c2;
                                if (counterSensor1.subCounter == 2)
                                    objTable.Rows[objTable.Rows.Count - 1][nTotalCount1Column] = sum_c2 - sum_c1;
                            }
                                
                        }
                        // The picture is drawn from all graphTable rows of this object and saved
                        // as report_graph\<Uid>.jpg under the startup path, and the value getGraph
                        // returns is stored in nGraphColumn. With subtraction on, only the first
                        // graph is drawn, and its yVals already hold the differences made in
                        // fillGraph.
                        if (GraphcheckBox.Checked)
                        {
                           
                            string graphsDir = System.Windows.Forms.Application.StartupPath + "\\report_graph";
                            string graphPicName = graphsDir + "\\" + obj[i].Uid + ".jpg";
                            List<object> xVals;
                            List<double> yVals;
                            List<double> yVals2;
                            getGraphPoints(obj[i].Uid, true, out xVals, out yVals, out yVals2);
                            ZenlaTor.fmReportGraphForm graphForm = new fmReportGraphForm();
                            // The first graph is drawn only when the first counter is matched.
                            // The second getGraph call writes to the same file name and replaces
                            // the first picture in nGraphColumn.
                            if (counterSensor1 != null)
                                objTable.Rows[objTable.Rows.Count - 1][nGraphColumn] = graphForm.getGraph(graphPicName, true, xVals, 
                                    yVals, counterSensor1.CalibrationUnits, counterSensor1.Name, "Дата приема");
                            if (counterSensor2 != null && !UseSubcheckBox.Checked)
                            {
                                objTable.Rows[objTable.Rows.Count - 1][nGraphColumn] = graphForm.getGraph(graphPicName, true, xVals,
                                    yVals2, counterSensor2.CalibrationUnits, counterSensor2.Name, "Дата приема");
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception ends the whole report. Remaining objects are skipped, rows already
                // added stay, and the error goes to the server's error handler.
                FM_Library.fmServer.OnError(exc);
            }

        }
        /// <summary>
        /// Turns one day's graph points into graphTable rows tagged with SensUid; generateReport
        /// passes the object's Uid here. X values are converted to DateTime. In subtraction mode
        /// the first series is the difference picked by subCounter and the second series is all
        /// zeros. GraphcomboBox then picks raw points or a minute, hour or day split. Exceptions
        /// are caught here, so one bad day loses only its own graph rows.
        /// </summary>
        private void fillGraph(long SensUid, FM_Library.fmGraphInfoClass graph, FM_Library.fmCounterSensorClass counterSensor)
        {
            try
            {
                List<DateTime> x_data = new List<DateTime>();
                List<double> y_data1 = new List<double>();
                List<double> y_data2 = new List<double>();
                for (int i = 0; i < graph.normListPoint.Count; i++)
                {
                    x_data.Add(Convert.ToDateTime(graph.normListPoint[i].X));
                    if (!UseSubcheckBox.Checked)
                    {
                        y_data1.Add(graph.normListPoint[i].Y);
                        y_data2.Add(graph.normListPoint[i].Y2);
                    }
                    else
                    {
                        if (counterSensor.subCounter == 1)
                            y_data1.Add(graph.normListPoint[i].Y - graph.normListPoint[i].Y2);
                        if (counterSensor.subCounter == 2)
                            y_data1.Add(graph.normListPoint[i].Y2 - graph.normListPoint[i].Y);

                        y_data2.Add(0);
                    }
                }
                
                switch (GraphcomboBox.SelectedIndex)
                {
                    case 0:
                        for (int i = 0; i < x_data.Count; i++)
                        {
                            System.Data.DataRow graphRow = graphTable.NewRow();

                            // Values are stored as text in the current culture. getGraphPoints
                            // parses them back with the same culture, so writing and reading must
                            // stay on one culture.
                            graphRow[XColumn] = x_data[i].ToString();
                            graphRow[YColumn] = y_data1[i].ToString();
                            graphRow[Y2Column] = y_data2[i].ToString();
                            
                            graphRow[graphSensUidColumn] = SensUid;
                            graphTable.Rows.Add(graphRow);
                        }
                        break;
                    case 1:
                        minutesSplit(SensUid, counterSensor, x_data, y_data1, y_data2);
                        break;
                    case 2:
                        hoursSplit(SensUid, counterSensor, x_data, y_data1, y_data2);
                        break;
                    case 3:
                        daySplit(SensUid, counterSensor, x_data, y_data1, y_data2);
                        break;
                }

                
            }
            catch (Exception exc)
            {
                FM_Library.fmServer.OnError(exc);
            }
        }
        private void minutesSplit(long SensUid, FM_Library.fmCounterSensorClass counterSensor, 
            List<DateTime> x_data, List<double> y1, List<double> y2)
        {
            // Turns cumulative readings into one row per clock minute, holding the rise in each
            // series within that minute. Inside a minute, the rises between consecutive readings
            // are summed, and a drop adds nothing. A gap between readings in different minutes is
            // shared at a constant rate: the part up to the new minute's start goes to the old
            // row, and the rest is carried into the next row. x_data must not be empty, and y1 and
            // y2 need one value per reading.
            DateTime currentValue = new DateTime(x_data[0].Year, x_data[0].Month, x_data[0].Day, x_data[0].Hour, x_data[0].Minute, 0);
            double sobs_part1 = 0;
            double sobs_part2 = 0;

            double sobs_hour_part1 = 0;
            double sobs_hour_part2 = 0;

            List<DateTime> value_list = new List<DateTime>();
            List<double> part1_list = new List<double>();
            List<double> part2_list = new List<double>();

            // Every reading is read. The last one always closes the final bucket.
            for (int i = 0; i < x_data.Count; i++)
            {
                
                DateTime readingBucket = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, x_data[i].Hour, x_data[i].Minute, 0);
                // The last reading is forced into the else branch. This makes sure the
                // open bucket is written out even when it never crosses a boundary.
                if ((currentValue == readingBucket) && (i != x_data.Count - 1))
                {
                    value_list.Add(x_data[i]);
                    part1_list.Add(y1[i]);
                    part2_list.Add(y2[i]);
                }
                else
                {
                    // Example: 10:00:20 = 1, 10:00:50 = 4, 10:01:20 = 10, 10:01:40 = 11 (last). At
                    // 10:01:20 the 10:00 row sums the step 3. The gap gives a rate of 6 / 30 s =
                    // 0.2, so 10 s × 0.2 = 2 more makes a row of 5, and 20 s × 0.2 = 4 is carried.
                    // The last reading adds its step 1 to the carried 4, a 10:01 row of 5; the two
                    // rows sum to 11 - 1.
                    double current_val1 = 0;
                    double current_val2 = 0;
                    // The last reading joins the open bucket's lists even when it lies in a later
                    // minute. Its step then counts toward that bucket's row, and its own minute
                    // gets no separate row.
                    if (i == x_data.Count - 1)
                    {
                        value_list.Add(x_data[i]);
                        part1_list.Add(y1[i]);
                        part2_list.Add(y2[i]);
                    }
                    
                    for (int j = 0; j < value_list.Count - 1; j++)
                    {
                        if (part1_list[j+1]-part1_list[j] >=0)
                            current_val1 += (part1_list[j + 1] - part1_list[j]);
                        if (part2_list[j + 1] - part2_list[j] >= 0)
                            current_val2 += (part2_list[j + 1] - part2_list[j]);
                    }
                    DateTime bucketStart = currentValue;
                    double last = part1_list[part1_list.Count - 1];
                    double currVal = y1[i];
                   
                    double last2 = part2_list[part2_list.Count - 1];
                    double curr2 = y2[i];

                    double rate1 = 0;
                    double rate2 = 0;

                    // After the last reading there is no next gap, so nothing is split off and the
                    // carry that follows is zero.
                    if (i != x_data.Count - 1)
                    {
                        TimeSpan gap = x_data[i] - value_list[value_list.Count-1];
                        double gain1 = currVal - last;
                        double gain2 = curr2 - last2;
                        // A drop across the gap is read as a counter reset, so the whole current
                        // value is taken as the rise since zero.
                        if (gain1 < 0)
                            gain1 = currVal;
                        if (gain2 < 0)
                            gain2 = curr2;
                        rate1 = gain1 / gap.TotalSeconds;
                        rate2 = gain2 / gap.TotalSeconds;

                        currentValue = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, x_data[i].Hour, x_data[i].Minute, 0);
                        // When the gap spans several minutes, everything up to the new minute's
                        // start goes into the old row, and the minutes in between get no rows.
                        sobs_part1 = (currentValue-value_list[value_list.Count-1]).TotalSeconds * rate1;
                        sobs_part2 = (currentValue - value_list[value_list.Count - 1]).TotalSeconds * rate2;
                    }
                    else
                    {
                        sobs_part1 = 0;
                        sobs_part2 = 0;
                    }
                    current_val1 += (sobs_hour_part1 + sobs_part1);
                    current_val2 += (sobs_hour_part2 + sobs_part2);

                    System.Data.DataRow newRow = graphTable.NewRow();
                    // The row is labelled with the bucket's start time (bucketStart), not with the new
                    // currentValue.
                    newRow[XColumn] = bucketStart.ToString();


                    newRow[YColumn] = current_val1.ToString();
                    newRow[Y2Column] = current_val2.ToString();
                    
                    newRow[graphSensUidColumn] = SensUid;
                    graphTable.Rows.Add(newRow);

                    // The reading that opened the new bucket becomes the first entry of its lists,
                    // so its step to the next reading is counted in that bucket.
                    value_list.Clear();
                    part1_list.Clear();
                    part2_list.Clear();
                    value_list.Add(x_data[i]);
                    part1_list.Add(y1[i]);
                    part2_list.Add(y2[i]);

                    // This is the part of the gap after the new minute's start, added to the next
                    // row written.
                    sobs_hour_part1 = (x_data[i] - currentValue).TotalSeconds * rate1;
                    sobs_hour_part2 = (x_data[i] - currentValue).TotalSeconds * rate2;
                }
            }
        }

        /// <summary>
        /// Splits the readings into one graph row per clock hour. Each row holds the increase in Y
        /// and Y2 inside that hour. The increase across a gap that spans an hour boundary is shared
        /// out by linear rate. Example with readings 10:20=5, 10:50=8, 11:10=12, 12:10=20: bucket
        /// 10:00 sums its step 8-5=3. The gap 10:50→11:10 has gain1=4 over 1/3 h, a rate of 12 per
        /// hour. Of that gap, 1/6 h ×12 = 2 goes to 10:00, giving a row of 5. The other 2 is
        /// carried to the 11:00 row.
        /// </summary>
        private void hoursSplit(long SensUid, FM_Library.fmCounterSensorClass counterSensor,
            List<DateTime> x_data, List<double> y1, List<double> y2)
        {
            // Same bucketing as minutesSplit, with clock hours as buckets and rates per hour.
            DateTime currentValue = new DateTime(x_data[0].Year, x_data[0].Month, x_data[0].Day, x_data[0].Hour, 0, 0);
            double sobs_part1 = 0;
            double sobs_part2 = 0;

            double sobs_hour_part1 = 0;
            double sobs_hour_part2 = 0;

            List<DateTime> value_list = new List<DateTime>();
            List<double> part1_list = new List<double>();
            List<double> part2_list = new List<double>();
            // v_count counts rows written. prevValue, prev_val and prev_val2 keep the first row so
            // it can be repeated if it stays the only one; DateTime.Now is only a placeholder that
            // the first row replaces.
            int v_count = 0;
            DateTime prevValue = DateTime.Now;
            double prev_val = 0;
            double prev_val2 = 0;

            for (int i = 0; i < x_data.Count; i++)
            {

                DateTime readingBucket = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, x_data[i].Hour, 0, 0);
                if ((currentValue == readingBucket) && (i != x_data.Count - 1))
                {
                    value_list.Add(x_data[i]);
                    part1_list.Add(y1[i]);
                    part2_list.Add(y2[i]);
                }
                else
                {
                    double current_val1 = 0;
                    double current_val2 = 0;
                    if (i == x_data.Count - 1)
                    {
                        value_list.Add(x_data[i]);
                        part1_list.Add(y1[i]);
                        part2_list.Add(y2[i]);
                    }

                    for (int j = 0; j < value_list.Count - 1; j++)
                    {
                        if (part1_list[j+1]-part1_list[j]>=0)
                            current_val1 += (part1_list[j+1] - part1_list[j]);                        
                        if (part2_list[j + 1] - part2_list[j] >= 0)
                                 current_val2 += (part2_list[j+1] - part2_list[j]);
                    }
                    DateTime bucketStart = currentValue;
                    double last = part1_list[part1_list.Count - 1];
                    double currVal = y1[i];
                    double last2 = part2_list[part2_list.Count - 1];
                    double curr2 = y2[i];
                    double rate1 = 0;
                    double rate2 = 0;

                    if (i != x_data.Count - 1)
                    {
                        // Gap between the last reading of the old hour and the first reading of
                        // the new one; a rise across it is spread evenly over that time.
                        TimeSpan gap = x_data[i] - value_list[value_list.Count - 1];
                        double gain1 = currVal - last;
                        double gain2 = curr2 - last2;
                        if (gain1 < 0)
                            gain1 = currVal;
                        if (gain2 < 0)
                            gain2 = curr2;
                        rate1 = gain1 / gap.TotalHours;
                        rate2 = gain2 / gap.TotalHours;

                        currentValue = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, x_data[i].Hour, 0, 0);
                        //накручиваем к существующему показанию в пред. часе
                        sobs_part1 = (currentValue - value_list[value_list.Count - 1]).TotalHours * rate1;
                        sobs_part2 = (currentValue - value_list[value_list.Count - 1]).TotalHours * rate2;
                    }
                    else
                    {
                        sobs_part1 = 0;
                        sobs_part2 = 0;
                    }
                    current_val1 += (sobs_hour_part1 + sobs_part1);
                    current_val2 += (sobs_hour_part2 + sobs_part2);

                    System.Data.DataRow newRow = graphTable.NewRow();
                    newRow[XColumn] = bucketStart.ToString();


                    newRow[YColumn] = current_val1.ToString();
                    newRow[Y2Column] = current_val2.ToString();
                    
                    newRow[graphSensUidColumn] = SensUid;
                    graphTable.Rows.Add(newRow);

                    // Only the first row written is kept for the single-row case below.
                    if (v_count == 0)
                    {
                        prevValue = bucketStart;
                        prev_val = current_val1;
                        prev_val2 = current_val2;
                    }
                    v_count++;

                    value_list.Clear();
                    part1_list.Clear();
                    part2_list.Clear();
                    value_list.Add(x_data[i]);
                    part1_list.Add(y1[i]);
                    part2_list.Add(y2[i]);

                    // The part of the gap after the new hour's start is carried into the next row.
                    sobs_hour_part1 = (x_data[i] - currentValue).TotalHours * rate1;
                    sobs_hour_part2 = (x_data[i] - currentValue).TotalHours * rate2;
                }
            }
            // When every reading falls into one hour, only one row exists. A copy one hour later
            // gives the graph a second point with the same values.
            if (v_count == 1)
            {
                System.Data.DataRow newRow = graphTable.NewRow();
                newRow[XColumn] = prevValue.AddHours(1).ToString();


                newRow[YColumn] = prev_val.ToString();
                newRow[Y2Column] = prev_val2.ToString();
                
                newRow[graphSensUidColumn] = SensUid;
                graphTable.Rows.Add(newRow);
            }
        }

        private void daySplit(long SensUid, FM_Library.fmCounterSensorClass counterSensor,
            List<DateTime> x_data, List<double> y1, List<double> y2)
        {
            // Same bucketing as hoursSplit with calendar days: rates are per day, and a single-row
            // result is repeated one day later. Example: day 1 12:00 = 0, 18:00 = 6, then day 2
            // 06:00 = 18, 12:00 = 20. At 06:00 the day 1 row sums 6. The gap gives 12 per 0.5 day
            // = 24 per day, so 0.25 × 24 = 6 more makes a row of 12, with 6 carried. The last
            // reading adds 2, giving a day 2 row of 8.
            DateTime currentValue = new DateTime(x_data[0].Year, x_data[0].Month, x_data[0].Day, 0, 0, 0);
            double sobs_part1 = 0;
            double sobs_part2 = 0;

            double sobs_hour_part1 = 0;
            double sobs_hour_part2 = 0;

            List<DateTime> value_list = new List<DateTime>();
            List<double> part1_list = new List<double>();
            List<double> part2_list = new List<double>();
            int v_count = 0;
            DateTime prevValue = DateTime.Now;
            double prev_val = 0;
            double prev_val2 = 0;

            for (int i = 0; i < x_data.Count; i++)
            {

                DateTime readingBucket = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, 0, 0, 0);
                if ((currentValue == readingBucket) && (i != x_data.Count - 1))
                {
                    value_list.Add(x_data[i]);
                    part1_list.Add(y1[i]);
                    part2_list.Add(y2[i]);
                }

                else
                {
                    double current_val1 = 0;
                    double current_val2 = 0;
                    if (i == x_data.Count - 1)
                    {
                        value_list.Add(x_data[i]);
                        part1_list.Add(y1[i]);
                        part2_list.Add(y2[i]);
                    }

                    for (int j = 0; j < value_list.Count - 1; j++)
                    {
                        if (part1_list[j+1]-part1_list[j]>=0)
                            current_val1 += (part1_list[j+1] - part1_list[j]);
                        if (part2_list[j + 1] - part2_list[j] >= 0)
                                 current_val2 += (part2_list[j+1] - part2_list[j]);
                    }
                    DateTime bucketStart = currentValue;
                    double last = part1_list[part1_list.Count - 1];
                    double currVal = y1[i];
                    double last2 = part2_list[part2_list.Count - 1];
                    double curr2 = y2[i];
                    double rate1 = 0;
                    double rate2 = 0;

                    if (i != x_data.Count - 1)
                    {
                        TimeSpan gap = x_data[i] - value_list[value_list.Count - 1];
                        double gain1 = currVal - last;
                        double gain2 = curr2 - last2;
                        if (gain1 < 0)
                            gain1 = currVal;
                        if (gain2 < 0)
                            gain2 = curr2;
                        // Rate per day across the gap; a gap that crosses several midnights puts
                        // its whole share up to the new day's start into the old day's row.
                        rate1 = gain1 / gap.TotalDays;
                        rate2 = gain2 / gap.TotalDays;

                        currentValue = new DateTime(x_data[i].Year, x_data[i].Month, x_data[i].Day, 0, 0, 0);
                        sobs_part1 = (currentValue - value_list[value_list.Count - 1]).TotalDays * rate1;
                        sobs_part2 = (currentValue - value_list[value_list.Count - 1]).TotalDays * rate2;
                    }
                    else
                    {
                        sobs_part1 = 0;
                        sobs_part2 = 0;
                    }
                    current_val1 += (sobs_hour_part1 + sobs_part1);
                    current_val2 += (sobs_hour_part2 + sobs_part2);

                    System.Data.DataRow newRow = graphTable.NewRow();
                    newRow[XColumn] = bucketStart.ToString();


                    newRow[YColumn] = current_val1.ToString();
                    newRow[Y2Column] = current_val2.ToString();
                    
                    newRow[graphSensUidColumn] = SensUid;
                    graphTable.Rows.Add(newRow);

                    if (v_count == 0)
                    {
                        prevValue = bucketStart;
                        prev_val = current_val1;
                        prev_val2 = current_val2;
                    }
                    v_count++;

                    value_list.Clear();
                    part1_list.Clear();
                    part2_list.Clear();
                    value_list.Add(x_data[i]);
                    part1_list.Add(y1[i]);
                    part2_list.Add(y2[i]);

                    // The part of the gap after midnight of the new day is carried into the next
                    // row.
                    sobs_hour_part1 = (x_data[i] - currentValue).TotalDays * rate1;
                    sobs_hour_part2 = (x_data[i] - currentValue).TotalDays * rate2;
                }

            }
            // All readings fell on one date, so the single row is repeated one day later to give
            // the graph two points.
            if (v_count == 1)
            {
                System.Data.DataRow newRow = graphTable.NewRow();
                newRow[XColumn] = prevValue.AddDays(1).ToString();

              
              
                    newRow[YColumn] = prev_val.ToString();
                    newRow[Y2Column] = prev_val2.ToString();
                
                newRow[graphSensUidColumn] = SensUid;
                graphTable.Rows.Add(newRow);
            }
        }
        /// <summary>
        /// Collects, in table order, the graph rows tagged with sensUid and parses them back into
        /// DateTime X values and double Y and Y2 values. Rows for one object can come from several
        /// days, since generateReport calls fillGraph once per day. A row whose Uid or values fail
        /// to convert is left out by the empty catch. With isDate false, the lists come back empty.
        /// </summary>
        private void getGraphPoints(long sensUid, bool isDate, out List<object> xVals, out List<double> yVals, out List<double> y2Vals)
        {
            xVals = new List<object>();
            yVals = new List<double>();
            y2Vals = new List<double>();
            for (int i = 0; i < graphTable.Rows.Count; i++)
            {
                try
                {
                    if (Convert.ToInt64(graphTable.Rows[i][graphSensUidColumn]) == sensUid)
                    {
                        if (isDate)
                        {
                            // Rows without an X value are skipped, so the three lists stay the
                            // same length.
                            if (graphTable.Rows[i][XColumn] != null && graphTable.Rows[i][XColumn] != DBNull.Value)
                            {
                                xVals.Add(Convert.ToDateTime(graphTable.Rows[i][XColumn]));
                                yVals.Add(Convert.ToDouble(graphTable.Rows[i][YColumn]));
                                y2Vals.Add(Convert.ToDouble(graphTable.Rows[i][Y2Column]));
                            }
                        }
                        
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Marks every hyperlink click in the rendered report as handled.
        /// </summary>
        private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Other half of the mutual exclusion. The cleared day box's handler then sees it unchecked
        /// and changes nothing.
        /// </summary>
        private void SplitMonthCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (SplitMonthCheckBox.Checked)
                SplitCheckBox.Checked = false;
        }

        /// <summary>
        /// The graph mode list can be used only while graphs are on; the designer starts it
        /// disabled to match the unchecked box.
        /// </summary>
        private void GraphcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            GraphcomboBox.Enabled = GraphcheckBox.Checked;
        }
        /// <summary>
        /// Renders the template with the tables as they are now and writes it in the format named
        /// by repType, compared without case. The matching extension is appended to filename, which
        /// is passed by ref so the caller gets the written path. An unknown type or a null
        /// rendering writes nothing and leaves filename as given. Errors go to the server's error
        /// handler.
        /// </summary>
        public void exportReport(ref string filename, string repType) 
        {
            try
            {
                FM_Library.fmServer.debugLog(filename);
                PerpetuumSoft.Reporting.DOM.Document doc = inlineReportSlot1.RenderDocument();
                if (doc == null)
                {
                    FM_Library.fmServer.debugLog("null document!!!");
                    return;
                }
                switch (repType.ToLower())
                {
                    case "pdf":
                        filename = filename + ".pdf";
                        pdfExportFilter1.Export(doc, filename, false);
                        break;
                    case "excel":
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
            catch(Exception e)
            {
                FM_Library.fmServer.OnError(e);
            }
        }
        
    }
}
