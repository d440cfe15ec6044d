/*
 * Builds a GPS-quality report for tracking objects of class OC_Autopeleng, either as a report in
 * the viewer or as semicolon-separated files. Objects come from checked nodes in a tree filled
 * from the groups, from text-box lines resolved through Groups.getObject, or both. processObjects
 * runs on the form's thread through the background worker's Invoke. For each object and period it
 * reads raw packets with a select query, parses them with LanviNo and computes averages, distance
 * jumps, runs without valid GPS and runs of altitude far from the average. addObjectMonthInfo then
 * writes a CSV line or fills the Objects, Data and graphTable tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using System.Threading;

using System.Text;

using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Graph;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.View;
using PerpetuumSoft.Reporting.Components;

using FM_Library;
using LanviNo;


using System.IO;


namespace ZenlaTor
{
    public partial class fmAltProblemsReportForm : Form
    {
        /// <summary>
        /// Groups supplies the tree content, the line lookups and group names; Client runs the
        /// packet queries; mainForm supplies the time range, the map windows and trace drawing.
        /// </summary>
        fmObjectGroupsGroup Groups;
        fmServer Client;
        MainForm mainForm;

        /// <summary>
        /// Map window picked by processObjects before any rows are built; addObjectMonthInfo calls
        /// getRoute only while it is not null, and getRoute draws and snapshots in it.
        /// </summary>
        Form f = null;

        /// <summary>
        /// Summary CSV in the startup folder, deleted and started again with a header on every run
        /// made with CSV checked.
        /// </summary>
        string file = Application.StartupPath + "\\alt.csv";
        /// <summary>
        /// Log of distance jumps, deleted and started again on every run made with the distance
        /// check on, whether or not CSV is checked.
        /// </summary>
        string dist_file = Application.StartupPath + "\\dist.csv";

        /// <summary>
        /// IMEIs that already have a row in the Objects table during the current run, so an object
        /// spanning several months gets one Objects row and one Data row per month; processObjects
        /// resets it.
        /// </summary>
        List<string> addedImeis = new List<string>();
        /// <summary>
        /// The client is passed by ref but only its current value is stored, so reassigning the
        /// caller's variable later does not reach this form; the tree is filled in OnLoad, not
        /// here.
        /// </summary>
        public fmAltProblemsReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            this.InitializeComponent();
            this.Groups = groups;
            this.Client = client;
            this.mainForm = main;
        }

        /// <summary>
        /// The text box is only editable while the box is checked; processObjects reads its lines
        /// only when the box is checked.
        /// </summary>
        private void useListcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            imeisTichTextBox.Enabled = useListcheckBox.Checked;
        }

        private void useTreeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Same pattern for the tree; processObjects reads checked nodes only when
            // useTreeCheckBox is checked.
            ObjectsTreeView.Enabled = useTreeCheckBox.Checked;
        }

        /// <summary>
        /// Rebuilds the tree with one top node per non-empty group and one child per non-null
        /// object, each with a tooltip of its details. The object selected in the main form's tree
        /// starts checked and its group starts expanded. Errors go to MainForm.OnError without a
        /// rethrow, and Sort still runs afterwards.
        /// </summary>
        void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                int i = 0;
                fmObject selectedObj = null;
                try
                {
                    // The cast has its own try: if the selected node's Tag is not an fmObject, the
                    // cast throws and selectedObj stays null instead of ending the whole fill.
                    if (mainForm.ObjectsTreeView.SelectedNode != null && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        selectedObj = (fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch
                {
                }
                foreach (fmObjectGroup objGroup in this.Groups.Groups)
                {
                    // A group with no objects gets no node at all.
                    if (objGroup.fmObjects.Count == 0)
                        continue;
                    TreeNode groupNode = new TreeNode(objGroup.Name);
                    groupNode.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", objGroup.Name, objGroup.fmObjects.Count);
                    groupNode.Tag = objGroup;
                    groupNode.ImageIndex = -1;

                    foreach (fmObject obj in objGroup.fmObjects)
                    {
                        if (obj == null)
                            continue;
                        TreeNode objNode = new TreeNode(obj.Name);
                        objNode.ToolTipText =
                            "Объект " + obj.Name +
                        "\nId: " + obj.Uid.ToString() +
                                "\nТелефон: " + obj.Phone +
                                "\nIMEI: " + obj.IMEI +
                                "\nОписание: " + obj.Description +
                                "\nЧисло датчиков: " + obj.Sensors.Count.ToString();
                        objNode.Tag = obj;
                        // Objects are matched to the main form's selection by Uid, not by
                        // reference.
                        if (selectedObj != null && obj.Uid == selectedObj.Uid)
                            objNode.Checked = true;

                        groupNode.Nodes.Add(objNode);

                    }

                    ObjectsTreeView.Nodes.Add(groupNode);
                    // Only the group whose Uid equals the selected object's GroupId is expanded;
                    // the others stay collapsed.
                    if (selectedObj != null && objGroup.Uid == selectedObj.GroupId)
                        groupNode.Expand();

                    i++;
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }

            // TreeView.Sort without a custom sorter orders groups and their objects by node text.
            ObjectsTreeView.Sort();
        }


        /// <summary>
        /// Each RegisterAdapter call is made on the export filter type, not on this form's filter
        /// instances, and maps the report TextBox to a custom adapter for PDF, Excel, HTML and RTF.
        /// The tree is filled last, once the main form's state can be read.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.Icon = MainForm.formIcon;

            PdfExportFilter.RegisterAdapter
            (typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter
            (typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter
            (typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter
            (typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));



            FillObjectsTree();
        }

        /// <summary>
        /// Checking or unchecking a group node copies its state to every child. Each child change
        /// raises this event again at level 1, which does nothing, so there is no recursion; a
        /// child's change never changes its group. checkInTree relies on this to set all objects by
        /// setting only the groups.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Asks the user to choose an open map window through OpenedMapsForm and draws the object's
        /// trace for one day starting at time. A time of 00:00 gives 00:00:00 to 23:59:59 of the
        /// same day. Both bounds are converted to UTC before buildTrace. Cancelling the dialog or
        /// choosing no window returns without drawing.
        /// </summary>
        void getRoute(fmObject obj, DateTime time)
        {
            try
            {
                OpenedMapsForm f = new OpenedMapsForm(mainForm);
                if (f.ShowDialog(this) != DialogResult.OK)
                    return;
                Form childForm = f.getSelectedForm();
                if (childForm == null)
                    return;

                DateTime start = time; //year  month day
                DateTime stop;
                stop = time.AddHours(23.0);
                stop = stop.AddMinutes(59.0);
                stop = stop.AddSeconds(59.0);




                childForm.Activate();
                Application.DoEvents();
                mainForm.buildTrace(obj, start.ToUniversalTime(),
                    stop.ToUniversalTime(), Color.Blue);
            }
            catch (Exception err)
            {
                MainForm.OnError(err, false);
            }
        }

        /// <summary>
        /// Runs a select query with the current login. On an exception the error is shown through
        /// OnError and the empty table created first is returned, so a failed query looks to the
        /// caller like a period without packets.
        /// </summary>
        DataTable getTable(string query)
        {
            DataTable tr = new DataTable();
            try
            {
                tr = Client.executeSelectQuery(MainForm.Login, query);
            }
            catch (Exception e)
            { MainForm.OnError(e, true); }

            return tr;
        }

        /// <summary>
        /// Returns true only for a non-empty string made of ASCII letters, digits and underscores:
        /// "3567_A" passes, "35 67" and "" fail. processObjects joins the IMEI straight onto the
        /// table name "fm_t", and objects whose IMEI fails are skipped for every period.
        /// </summary>
        static bool isSafeTableSuffix(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            foreach (char c in value)
            {
                if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '_'))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Used two ways: as a date range from splitByMonth, with start and stop only, and as an
        /// altitude alarm run, with the first packet's time and altitude and the packets of the
        /// run.
        /// </summary>
        class period
        {
            public DateTime start;
            public DateTime stop;
            public int alt;
            public List<Terminal_Paket> pkts = new List<Terminal_Paket>();

            public period()
            {

            }
            public period(DateTime beg, DateTime end)
            {
                this.start = beg;
                this.stop = end;
            }
        }
        /// <summary>
        /// Cuts the range into calendar-month pieces. Each piece runs from cur to the last day of
        /// cur's month at 23:59:59, the last piece is clipped to end, and the next piece starts one
        /// second later. A range from the 10th of one month at 08:00 to the 5th of the month after
        /// next gives three pieces: the 10th to month end, the whole middle month, and the 1st to
        /// the 5th. The cc counter stops the loop after 25 pieces.
        /// </summary>
        List<period> splitByMonth(DateTime beg, DateTime end)
        {
            List<period> periods = new List<period>();

            DateTime cur = beg;
            bool proc = true;
            int cc = 0;
            while (proc)
            {
                DateTime e = new DateTime(cur.Year, cur.Month, DateTime.DaysInMonth(cur.Year, cur.Month), 23, 59, 59);
                // When beg is later than end, the first month end is already past end, so the
                // result is a single piece whose start is after its stop.
                if (e > end)
                {
                    proc = false;
                    e = end;
                }



                periods.Add((new period(cur, e)));



                cur = e.AddSeconds(1);
                cc++;
                if (cc > 24)
                    break;
            }

            return periods;
        }

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException if the worker is still busy. The worker
        /// stays busy until the invoked processObjects returns, and DoEvents during a run still
        /// delivers clicks.
        /// </summary>
        private void generateButton_Click(object sender, EventArgs e)
        {
            backgroundWorker1.RunWorkerAsync();
        }

        /// <summary>
        /// Counts packets with Time between beg and end inclusive whose GPS data is missing or not
        /// GPS_valid. The list must be in ascending time order, because the loop breaks at the
        /// first packet after end. With a valid packet at beg, two invalid ones and a valid one at
        /// end, the result is 2; the valid bounds themselves are not counted.
        /// </summary>
        int getCountPaksWOGPS(List<Terminal_Paket> pkts, DateTime beg, DateTime end)
        {
            int tr = 0;
            for (int i = 0; i < pkts.Count; i++)
            {
                if (pkts[i].Time < beg)
                    continue;
                if (pkts[i].Time > end)
                    break;
                if (pkts[i].GPSData == null || pkts[i].GPSData.State != GPSstate.GPS_valid)
                    tr++;
            }
            return tr;
        }
        /// <summary>
        /// Clears the three tables, collects objects, chooses periods and a map window, and
        /// prepares the output files. It then parses each object's packets period by period,
        /// collects statistics and alarm runs, and hands each non-empty period to
        /// addObjectMonthInfo. At the end it refreshes the report or reports the CSV path.
        /// </summary>
        void processObjects()
        {
            addedImeis = new List<string>();
            List<fmObject> objects = new List<fmObject>();

            // Child tables are emptied before their parents, so no remaining row still refers to a
            // removed parent key of Relation1 or Relation2.
            graphTable.Rows.Clear();
            dataTable.Rows.Clear();
            objTable.Rows.Clear();

            if (useTreeCheckBox.Checked)
            {
                // Only second-level nodes, the objects, are read; a checked group matters only
                // through the children that AfterCheck checked. Objects of any other class are
                // skipped.
                for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                    for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                        if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                        {
                            if (((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag).ClassType != fmObjectClassEnum.OC_Autopeleng)
                            {
                                continue;
                            }
                            objects.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                        }
            }
            // Objects from the list are added unless already taken from the tree or an earlier
            // line: the report has one row per object and month.
            if (useListcheckBox.Checked)
            {
                for (int i = 0; i < imeisTichTextBox.Lines.Length; i++)
                {
                    // Each text line is passed to Groups.getObject as it stands; lines it cannot
                    // resolve, blank ones included, give null and are skipped.
                    fmObject obj = Groups.getObject(imeisTichTextBox.Lines[i]);
                    if (obj == null || objects.Exists(o => o.Uid == obj.Uid))
                        continue;
                    if (obj.ClassType != fmObjectClassEnum.OC_Autopeleng)
                    {
                        continue;
                    }
                    objects.Add(obj);
                }
            }

            try
            {
                DateTime sinceTime = mainForm.getSinceTime();
                DateTime toTime = mainForm.getToTime();

                List<period> prds = splitByMonth(sinceTime, toTime);

                // One parser instance is reused for every packet of the run.
                LanviNo.LanviNo paketParser = new LanviNo.LanviNo();

                // In CSV mode the month pieces are replaced by one period covering the whole
                // range, so the summary has one line per object.
                if (csvcheckBox.Checked)
                {
                    prds = new List<period>();
                    prds.Add(new period(sinceTime, toTime));

                }

                // The first open map window of either kind is used for route snapshots. With none
                // open, the report has graphs but no track pictures.
                f = null;
                for (int fi = 0; fi < mainForm.MdiChildren.Length; fi++)
                {
                    if (mainForm.MdiChildren[fi].GetType() == typeof(GMForm))
                    {
                        f = mainForm.MdiChildren[fi];
                        break;
                    }
                    if (mainForm.MdiChildren[fi].GetType() == typeof(GMO_Form))
                    {
                        f = mainForm.MdiChildren[fi];
                        break;
                    }
                }

                // Returning here leaves the tables already cleared, refreshes nothing and touches
                // neither file.
                if (objects.Count == 0)
                    return;
                if (csvcheckBox.Checked)
                {
                    // If the delete fails, the exception is swallowed and the header and new lines
                    // are appended after the old content.
                    if (File.Exists(file))
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch
                        {
                        }
                    }
                    // Ten fields; the format string in addObjectMonthInfo writes them in the same
                    // order.
                    File.AppendAllText(file, "Объект;Группа;IMEI;Пакетов;Пакетов ЧЯ;Ср. число спутников;Ср. высота;Превышение расстояния;Проблем GPS;Кол-во нарушений\r\n");
                }

                if (useDistcheckBox.Checked)
                {
                    
                    if (File.Exists(dist_file))
                    {
                        try
                        {
                            File.Delete(dist_file);
                        }
                        catch
                        {
                        }
                    }
                    File.AppendAllText(dist_file, "Объект;Группа;IMEI;Время начала;Время конца;Длительность(мин);Расстояние (км);Число пакетов без GPS\r\n");
                }
                // The progress bar's maximum is the object count and it advances once per object,
                // after all of that object's periods. The title shows the number of finished
                // objects, for example "(0 / 5)" while the first one is being processed.
                ProgressForm l_prForm = new ProgressForm();
                l_prForm.ProgressBar.Value = 0;
                l_prForm.ProgressBar.Maximum = objects.Count;
                l_prForm.Text = objects[0].Name + " (0 / " + objects.Count.ToString() + ")";
                l_prForm.Show(this);
                FM_Library.CountDistanceClass rt = new CountDistanceClass();
                int omc = 0;
                foreach (fmObject o in objects)
                {
                    fmObject obj = o;

                    l_prForm.Text = obj.Name + " (" + omc.ToString() + " / " + objects.Count.ToString() + ")";

                    foreach (period prd in prds)
                    {
                        // An object whose IMEI fails the check produces nothing, not even an
                        // Objects row.
                        if (!isSafeTableSuffix(obj.IMEI))
                            continue;

                        List<Terminal_Paket> readedPaks = new List<Terminal_Paket>();

                        // The period bounds are converted to UTC and formatted "yyyy-MM-dd
                        // HH:mm:ss". BETWEEN includes both ends. The ascending eventtime order is
                        // what the run detection below and getCountPaksWOGPS depend on.
                        DataTable data = getTable("select paket from fm_t" + obj.IMEI + " where eventtime between '" + prd.start.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss") +
                            "' and '" + prd.stop.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss") + "' order by eventtime asc");
                        // The table is disposed when the period ends, including through the
                        // continue below.
                        using (data)
                        {
                            List<Terminal_Paket> paks = new List<Terminal_Paket>();
                            Terminal_Paket lastPak = null;
                            int sum_sats = 0;
                            int count_sats = 0;
                            int alts = 0;
                            int count_alts = 0;
                            int noGPStact = 0;
                            int gps_alarm_count = 0;
                            // An empty period produces no addObjectMonthInfo call, so that month
                            // has no Data row. If every period is empty, the object has no Objects
                            // row either.
                            if (data.Rows.Count == 0)
                            {
                                continue;
                            }
                            // curIgn carries the last known ignition state: a packet without
                            // IOData keeps the previous packet's value. Because it starts false,
                            // leading packets without IOData are dropped when the ignition filter
                            // is on.
                            bool curIgn = false;
                            int cBoxBlock = 0;

                            for (int i = 0; i < data.Rows.Count; i++)
                            {
                                byte[] bts = (byte[])data.Rows[i]["paket"];
                                Terminal_Paket pk = null;
                                // Packets that fail to parse are skipped and counted nowhere.
                                if (paketParser.Razbor(bts, out pk))
                                {
                                    if (pk.IOData != null)
                                        curIgn = pk.IOData.getDigitInputValue(3);
                                    if (ignResetcheckBox.Checked)
                                    {
                                        if (!curIgn)
                                            continue;
                                    }
                                    // readedPaks holds every parsed packet that passed the
                                    // ignition filter, whether or not its GPS is valid, so
                                    // getCountPaksWOGPS can count the invalid ones between two
                                    // kept packets.
                                    readedPaks.Add(pk);
                                    // Invalid GPS packets never reach the statistics. When the
                                    // option is on, they extend the current run. The next valid
                                    // packet counts one alarm if the run is longer than the limit:
                                    // with 10, eleven invalid packets then a valid one give an
                                    // alarm, but ten do not. A run still open at the period's end
                                    // is not counted. With the option off, noGPStact stays 0 and
                                    // no alarm is counted.
                                    if (pk.GPSData == null || pk.GPSData.State != GPSstate.GPS_valid)
                                    {
                                        if (useNoGPScheckBox.Checked)
                                        {
                                            noGPStact++;
                                        }
                                        continue;
                                    }
                                    else
                                    {
                                        if (noGPStact > gpsnumericUpDown.Value)
                                            gps_alarm_count++;
                                        noGPStact = 0;
                                    }

                                    // The satellite filter comes after the run reset, so a valid
                                    // packet with too few satellites still ends a no-GPS run while
                                    // being left out of paks and the averages.
                                    if (minSatcheckBox.Checked)
                                    {
                                        if (pk.GPSData.TrackedSatellites < minSatnumericUpDown.Value)
                                            continue;
                                    }

                                    paks.Add(pk);
                                    if (pk.PakType == PaketType.PT_BlackBox)
                                        cBoxBlock++;

                                    sum_sats += pk.GPSData.TrackedSatellites;
                                    count_sats++;

                                    // Each altitude is truncated toward zero before summing, so
                                    // 123.9 adds 123; the alarm test below compares the
                                    // untruncated altitude with this average.
                                    alts += (int)pk.GPSData.Altitude;
                                    count_alts++;

                                    lastPak = pk;
                                }
                            }

                            // With no kept packets both averages stay 0 and paks is empty, so no
                            // distance or altitude alarms arise.
                            double avg_sat = 0;
                            if (count_sats > 0)
                                avg_sat = (double)sum_sats / count_sats;
                            double avg_alt = 0;
                            if (count_alts > 0)
                                avg_alt = (double)alts / count_alts;
                            List<period> alarms = new List<period>();
                            period cur_alarm = null;
                            int dst_count =0;
                            for (int i = 0; i < paks.Count; i++)
                            {
                                // Distance is measured between consecutive kept packets, so
                                // dropped packets between them do not split a pair. Every pair at
                                // or over the limit increments dst_count. A file line is written
                                // only when the earlier packet's ExtPower is above 7.0. The
                                // distance is divided by 1000 and rounded to two places, so 1234.5
                                // is written as 1.23.
                                if (useDistcheckBox.Checked && i > 0)
                                {
                                    double dist = rt.Distance(paks[i-1].GPSData.Latitude, paks[i-1].GPSData.Longitude, paks[i].GPSData.Latitude, paks[i].GPSData.Longitude, 0, 0);
                                    if (dist >= (double)distnumericUpDown.Value)
                                    {
                                        dst_count++;
                                        string gr_nm = "";
                                        fmObjectGroup gr = Groups.getGroup(obj.GroupId);
                                        if (gr != null)
                                            gr_nm = gr.Name;
                                        int c_np = getCountPaksWOGPS(readedPaks, paks[i - 1].Time, paks[i].Time);
                                        if (paks[i - 1].TerminalInfo.ExtPower > 7.0)
                                        {
                                            File.AppendAllText(dist_file, string.Format("{0};{1};{2};{3};{4};{5};{6};{7}\r\n", obj.Name, gr_nm,
                                            obj.IMEI, paks[i - 1].Time.ToLocalTime(), paks[i].Time.ToLocalTime(),
                                            (paks[i].Time - paks[i - 1].Time).TotalMinutes, Math.Round(dist/1000, 2), c_np));
                                        }
                                    }
                                }

                                // A packet whose altitude differs from the average by more than
                                // the limit opens or extends a run, and the first packet within
                                // the limit closes it and supplies stop without being added. With
                                // average 200 and limit 50, altitudes 200, 260, 270, 210 give one
                                // run holding 260 and 270 that stops at the 210 packet's time; 250
                                // differs by exactly 50 and stays within the limit.
                                if (Math.Abs(paks[i].GPSData.Altitude - avg_alt) > (double)minAltnumericUpDown.Value)
                                {
                                    if (cur_alarm == null)
                                    {
                                        cur_alarm = new period();
                                        cur_alarm.start = paks[i].Time;
                                        cur_alarm.alt = (int)paks[i].GPSData.Altitude;
                                    }
                                    cur_alarm.pkts.Add(paks[i]);
                                }
                                else
                                {
                                    if (cur_alarm != null)
                                    {
                                        cur_alarm.stop = paks[i].Time;
                                        alarms.Add(cur_alarm);
                                        cur_alarm = null;
                                    }
                                }
                            }

                            // A run still open at the end stops at the last kept packet, which is
                            // itself in the run; paks cannot be empty here, since a run exists.
                            if (cur_alarm != null)
                            {
                                cur_alarm.stop = paks[paks.Count - 1].Time;
                                alarms.Add(cur_alarm);
                            }


                            addObjectMonthInfo(obj, prd, alarms, avg_sat, avg_alt, paks.Count, gps_alarm_count, dst_count, cBoxBlock);
                        }
                    }
                    // After each object a full garbage collection is forced and pending messages
                    // are processed, which keeps the progress form painted while the loop runs on
                    // the form's thread.
                    l_prForm.ProgressBar.Value += 1;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Application.DoEvents();
                    omc++;
                }

                l_prForm.Close();

                // Only the summary file's path is shown in CSV mode; the distance log is written
                // without a message.
                if (!csvcheckBox.Checked)
                    reportViewer1.RefreshReport();
                else MessageBox.Show("Обработка завершена. Файл: " + file);
                this.Activate();
            }
            catch (Exception e)
            {
                MainForm.OnError(e, true);
            }
        }


        /// <summary>
        /// In CSV mode it appends one line for the object. Otherwise it adds the object's Objects
        /// row if missing, one Data row for the period, and, when tracks are on, one graph row per
        /// qualifying alarm run. In both modes a run qualifies only with more packets than the
        /// minimum, strictly: with 10, eleven are needed. With the ignition filter on, at least one
        /// packet must also have digital input 3 set.
        /// </summary>
        void addObjectMonthInfo(
            fmObject obj,
            period prd,
            List<period> alarms,
            double avg_sat,
            double avg_alt,
            int pak_cnt,
            int gps_alarm_count,
            int dst_count,
            int bb_count)
        {
            if (csvcheckBox.Checked)
            {
                #region ToCSV

                string gr_nm = "";
                fmObjectGroup gr = Groups.getGroup(obj.GroupId);
                if (gr != null)
                    gr_nm = gr.Name;

                int aCnt = 0;

                for (int j = 0; j < alarms.Count; j++)
                {
                    if (alarms[j].pkts.Count <= minPointsnumericUpDown.Value)
                        continue;

                    #region Ignition status
                    if (ignResetcheckBox.Checked)
                    {
                        bool stat = false;
                        for (int ip = 0; ip < alarms[j].pkts.Count; ip++)
                        {
                            if (alarms[j].pkts[ip].IOData == null)
                                continue;
                            if (alarms[j].pkts[ip].IOData.getDigitInputValue(3))
                            {
                                stat = true;
                                break;
                            }
                        }
                        if (!stat)
                            continue;
                    }
                    #endregion

                    aCnt++;

                }

                // The averages are written with the current culture's number format, which can use
                // a comma as the decimal separator inside a semicolon-separated line.
                File.AppendAllText(file, string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9}\r\n",
                    obj.Name, gr_nm, obj.IMEI, pak_cnt, bb_count, avg_sat, avg_alt, dst_count, gps_alarm_count, aCnt));
                #endregion
            }
            else
            {

                // The Objects row is added once per IMEI per run, keyed by IMEI here, while the
                // table's unique constraint and Relation1 use Uid.
                if (!addedImeis.Contains(obj.IMEI))
                {
                    #region Table
                    DataRow objectRow = objTable.NewRow();

                    objectRow[nObjUidColumn] = obj.Uid;
                    string gr = "";
                    fmObjectGroup gr2 = Groups.getGroup(obj.GroupId);
                    if (gr2 != null) gr = gr2.Name;
                    objectRow[nObjectNameColumn] = obj.Name + ". IMEI: " + obj.IMEI + ". Группа: " + gr;

                    objectRow[VisiblePrintColumn] = 1;
                    // The period text covers the whole selected range, not this month, in local
                    // "dd.MM.yy HH:mm" form.
                    objectRow[nPeriodColumn] = string.Format("{0} - {1}", mainForm.getSinceTime().ToString("dd.MM.yy HH:mm"), mainForm.getToTime().ToString("dd.MM.yy HH:mm"));

                    string logoPath = MainForm.logoPath;
                    string companyPath = MainForm.companyPath;


                    // The company file is read for every new Objects row with Encoding.Default; an
                    // empty file keeps the built-in default name. If it is missing, the exception
                    // ends processObjects through its catch.
                    string[] lns = File.ReadAllLines(companyPath, Encoding.Default);
                    string companyName = "ООО \"Компания\"";
                    if (lns.Length > 0)
                        companyName = lns[0];

                    // A new image is loaded from the logo file for every Objects row.
                    objectRow[nCompanyLogoColumn] = Image.FromFile(logoPath); ;
                    objectRow[nCompanyNameColumn] = companyName;
                    objTable.Rows.Add(objectRow);
                    #endregion

                    addedImeis.Add(obj.IMEI);
                }
                DataRow dataRow = dataTable.NewRow();
                dataRow[ObRelUidColumn] = obj.Uid;



                // The month label comes from the period's start and uses the current culture's
                // month name.
                dataRow[TimeColumn] = prd.start.ToString("MMMM yyyy");


                dataRow[paketsColumn] = pak_cnt.ToString() + "(" + bb_count.ToString() + ")";
                dataRow[satsColumn] = avg_sat;
                dataRow[altsColumn] = avg_alt;
                dataRow[distColumn] = dst_count;
                dataRow[gpsColumn] = gps_alarm_count;
                // The key joins the Uid and the month label, so each month of an object has its
                // own key. It links graph rows through Relation2 and must be unique in the Data
                // table because of Constraint1.
                string relStr = obj.Uid.ToString() + "-" + prd.start.ToString("MMMM yyyy");
                dataRow[dataGraphRelColumn] = relStr;

                // The row is added before daysColumn is set; the assignment at the end updates the
                // row already in the table.
                dataTable.Rows.Add(dataRow);

                List<int> days = new List<int>();
                string dayStr = "";

                for (int j = 0; j < alarms.Count; j++)
                {
                    if (alarms[j].pkts.Count <= minPointsnumericUpDown.Value)
                        continue;
                    #region Ignition status
                    if (ignResetcheckBox.Checked)
                    {
                        bool stat = false;
                        for (int i = 0; i < alarms[j].pkts.Count; i++)
                        {
                            if (alarms[j].pkts[i].IOData == null)
                                continue;
                            if (alarms[j].pkts[i].IOData.getDigitInputValue(3))
                            {
                                stat = true;
                                break;
                            }
                        }
                        if (!stat)
                            continue;
                    }
                    #endregion
                    // Each day appears once in the text, with the point count of its first
                    // qualifying run; later runs on the same day still get their own graph rows.
                    if (!days.Contains(alarms[j].start.Day))
                    {
                        if (dayStr == "")
                            dayStr = alarms[j].start.Day.ToString() + "(Точек: " + alarms[j].pkts.Count.ToString() + ")";
                        else dayStr += ", " + alarms[j].start.Day.ToString() + "(Точек: " + alarms[j].pkts.Count.ToString() + ")";
                        days.Add(alarms[j].start.Day);
                    }
                    if (trackCheckBox.Checked)
                    {
                        DataRow gRow = graphTable.NewRow();
                        gRow[graphRelUidColumn] = relStr;

                        DateTime st = alarms[j].start.ToLocalTime();
                        DateTime ed = alarms[j].stop.ToLocalTime();

                        gRow[graphNameColumn] = st.ToString() + " - " + ed.ToString() + " (Точек: " + alarms[j].pkts.Count.ToString() + ")";
                        // The route picture covers the run widened by two minutes on each side;
                        // with no map window the row has only the graph.
                        if (f != null)
                            gRow[graphImgColumn] = getRoute(obj, st.AddMinutes(-2), ed.AddMinutes(2));



                        gRow[graphGraphicColumn] = getGraphic(alarms[j].pkts);

                        graphTable.Rows.Add(gRow);
                    }
                }

                dataRow[daysColumn] = dayStr;
            }

        }

        /// <summary>
        /// Collects local times as X and satellites and altitude as the two Y series, and draws
        /// them on a new fmReportGraphForm. The chart is saved through img.jpg in the startup
        /// folder, a path shared by every call.
        /// </summary>
        Image getGraphic(List<Terminal_Paket> pkts)
        {
            fmReportGraphForm fr = new fmReportGraphForm();

            List<object> x = new List<object>();
            List<double> y1 = new List<double>();
            List<double> y2 = new List<double>();

            for (int i = 0; i < pkts.Count; i++)
            {
                x.Add(pkts[i].Time.ToLocalTime());

                y1.Add(pkts[i].GPSData.TrackedSatellites);
                y2.Add(pkts[i].GPSData.Altitude);
            }


            string imgPath = Application.StartupPath + "\\img.jpg";

            List<List<DateTime>> angleX = null;
            List<List<double>> angleY = null;
            List<double> angleZ = null;

            // fmReportGraphForm keeps the curves of earlier calls on its pane and has one Y axis:
            // the satellites curve is added unsaved, the altitude call adds its curve and saves both.
            fr.getGraph(imgPath, true, x,
            y1, "Спутники", "Спутники", "Дата приема", angleX, angleY, angleZ, false);

            return fr.getGraph(imgPath, true, x,
            y2, "Высота", "Высота", "Дата приема", angleX, angleY, angleZ, true);
        }

        /// <summary>
        /// Activates the map window, draws the object's trace in UTC in the colour of
        /// toolStripButton4, and waits for map tiles to stop downloading. It then saves the
        /// window's print image to map&lt;uid&gt;.jpg, loads and scales it, and removes this
        /// object's trace. The result is the scaled bitmap, not the file image.
        /// </summary>
        Image getRoute(fmObject obj, DateTime start, DateTime stop)
        {
            string routeNm = Application.StartupPath + "\\map" + obj.Uid.ToString() + ".jpg";

            f.Activate();
            mainForm.buildTrace(f, obj, start.ToUniversalTime(),
                    stop.ToUniversalTime(), mainForm.toolStripButton4.BackColor);

            System.Threading.Thread.Sleep(100);

            // Seconds to wait for downloading. The check runs after each one-second sleep, so a
            // map that never finishes releases the loop after just over 20 seconds.
            int maxWait = 20;
            DateTime now = DateTime.Now;

            while (true)
            {
                // GMO_Form exposes NowDownloading itself; GMForm exposes it through MainMap.
                if (f.GetType() == typeof(GMO_Form))
                {
                    if (!((GMO_Form)f).NowDownloading)
                    {
                        break;
                    }
                }
                else
                {
                    if (!((GMForm)f).MainMap.NowDownloading)
                    {
                        break;
                    }
                }
                Application.DoEvents();

                System.Threading.Thread.Sleep(1000);

                Application.DoEvents();
                if (f.GetType() == typeof(GMO_Form))
                    ((GMO_Form)f).Invalidate();
                else ((GMForm)f).MainMap.Refresh();
                Application.DoEvents();

                if ((DateTime.Now - now).TotalSeconds > maxWait)
                {
                    break;
                }
            }

            // The map is repainted once more after the wait so the snapshot shows the tiles loaded
            // so far.
            if (f.GetType() == typeof(GMO_Form))
                ((GMO_Form)f).Invalidate();
            else ((GMForm)f).MainMap.Refresh();
            Application.DoEvents();
            MapsPattern.GetMapPrintImage(f, routeNm);

            // The file image is disposed once scaled, so the per-object file is free for the next
            // snapshot.
            Image image = Image.FromFile(routeNm);
            Image img = resizeImage(image);
            image.Dispose();

            System.Threading.Thread.Sleep(300);
            MapsPattern.ClearTrace(f, obj.Uid);


            return img;
        }

        private void minSatcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            minSatnumericUpDown.Enabled = minSatcheckBox.Checked;
        }



        /// <summary>
        /// Scales the image to fit inside 982 by 550 while keeping its aspect ratio, using the
        /// larger of the two ratios. An image of 1964 by 800 gives ratios 2 and about 1.45, so it
        /// becomes 982 by 400. An image of 491 by 275 gets 0.5 and is enlarged to 982 by 550. It is
        /// drawn 10 pixels down, so the top 10 rows stay empty and the bottom 10 rows fall outside
        /// the bitmap.
        /// </summary>
        public System.Drawing.Image resizeImage(Image srcImg)
        {
            //Определяем, какой вариант сжатия более выгоден
            double scaleWidth = ((double)srcImg.Width) / ((double)982);
            double scaleHeight = ((double)srcImg.Height) / ((double)550);
            double scale = Math.Max(scaleWidth, scaleHeight);

            int newWidth = (int)(srcImg.Width / scale);
            int newHeight = (int)(srcImg.Height / scale);

            Bitmap bmp = new Bitmap(newWidth, newHeight);
            Graphics grp = Graphics.FromImage(bmp);

            grp.DrawImage
            (srcImg, 0, 10, newWidth, newHeight);

            return bmp;
        }

        /// <summary>
        /// The designer starts this box checked and its field enabled; the satellite field starts
        /// disabled to match its unchecked box.
        /// </summary>
        private void useDistcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            distnumericUpDown.Enabled = useDistcheckBox.Checked;
        }

        private void useNoGPScheckBox_CheckedChanged(object sender, EventArgs e)
        {
            gpsnumericUpDown.Enabled = useNoGPScheckBox.Checked;
        }

        private void checkbutton_Click(object sender, EventArgs e)
        {
            checkInTree(true);
        }

        /// <summary>
        /// Only group nodes are set; AfterCheck passes the state on to every object under them.
        /// </summary>
        void checkInTree(bool check)
        {
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                ObjectsTreeView.Nodes[i].Checked = check;
        }
        private void uncheckbutton_Click(object sender, EventArgs e)
        {
            checkInTree(false);
        }

        /// <summary>
        /// Invoke blocks the worker thread until processObjects returns, so the worker counts as
        /// busy for the whole run.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // processObjects reads and fills the form's controls and shows forms, so it runs on the
            // form's thread; it keeps the window answering with Application.DoEvents.
            Invoke(new MethodInvoker(processObjects));
        }
    }
}
