/*
 * Builds a report of counter-sensor readings for objects the user picks. FillObjectsTree lists
 * only objects that have at least one counter sensor, grouped in a checkbox tree.
 * CreateButton_Click joins the date and time pickers into a range and calls
 * Client.getCounterReport, which fills the data table with per-day records keyed by object Uid. It
 * then lays the records out in the grid by day, by month or as one total. The last range and
 * object set are kept, so changing only the layout and pressing Create again redraws from the
 * stored data without another server call. The export buttons write out whatever the grid
 * currently holds.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Runtime.Remoting;
using System.Windows.Forms;
using System.Xml.Serialization;
using FM_Library;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.Parsing;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.OutputFormat;

namespace ZenlaTor
{
    public partial class fmCounterReportForm : Form
    {
        #region Поля

        /// <summary>
        /// Group list the object tree is built from; the form only reads it.
        /// </summary>
        fmObjectGroupsGroup Groups;
        fmServer Client;
        MainForm mainForm;
        /// <summary>
        /// Maps object Uid to a List&lt;CounterDayReportClass&gt;, one record per day. Filled
        /// through the out parameter of getCounterReport and reused as long as the query does not
        /// change.
        /// </summary>
        Hashtable data = new Hashtable();

        /// <summary>
        /// Range and object set of the last successful query. A default DateTime is 0001-01-01,
        /// which a DateTimePicker cannot reach, so the first Create always queries the server.
        /// </summary>
        List<fmObject> prev_obj = new List<fmObject>();
        DateTime PrevSinceDate = new DateTime();
        DateTime PrevToDate = new DateTime();

        int period = 50;
        int max_range = 200;


        int epsilon = 5;        

        #endregion

        #region Конструкторы

        /// <summary>
        /// Stores the client reference held when the form is built; because it is copied into a
        /// field, later reassigning the caller's ref variable does not reach this form.
        /// </summary>
        public fmCounterReportForm(fmObjectGroupsGroup groups, ref fmServer client,MainForm main)
        {
            InitializeComponent();
            this.Groups = groups;
            this.Client = client;
            mainForm = main;
        }
        #endregion

        #region Обработчики событий

        /// <summary>
        /// Keeps the two split options exclusive: checking the day split clears the month split.
        /// Clearing it raises SplitMonthCheckBox_CheckedChanged, which does nothing for an
        /// unchecked box.
        /// </summary>
        private void SplitCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (SplitCheckBox.Checked)
                SplitMonthCheckBox.Checked = false;
            if (SplitMonthCheckBox.Checked)
                SplitCheckBox.Checked = false;
        }

        #endregion

        #region Методы

        /// <summary>
        /// Заполняет дерево объектов, имеющих счетные датчики
        /// </summary>
        private void FillObjectsTree()
        {
            // An exception stops the fill and is reported without rethrowing, so a partly built
            // tree is kept and still sorted below.
            try
            {
                ObjectsTreeView.Nodes.Clear();
                // j is the index of the group node just added. It matches Nodes[j] only because
                // sorting happens after the whole fill.
                int j = 0;
               
                foreach (fmObjectGroup obj_grp in Groups.Groups)
                {
                    // Each group gets a node even if none of its objects has a counter sensor;
                    // such a group then shows with no children.
                    TreeNode group_node = new TreeNode(obj_grp.Name);
                    group_node.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}", obj_grp.Name, obj_grp.fmObjects.Count);
                    group_node.Tag = obj_grp;
                    group_node.ImageIndex = -1;
                    ObjectsTreeView.Nodes.Add(group_node);
                   
                    foreach (fmObject obj in obj_grp.fmObjects)
                    {
                        if (obj != null)
                        {
                            bool exists = false;
                            // An object is listed only if at least one of its sensors has type
                            // ST_Counter; null entries are skipped.
                            foreach (fmSensor sensor in obj.Sensors)
                            {
                                if (sensor.SensorType == fmSensorTypeEnum.ST_Counter)
                                {
                                    exists = true;
                                    break;
                                }
                            }
                            if (!exists)
                                continue;
                           TreeNode child_node = new TreeNode(obj.Name);
                            child_node.ToolTipText = String.Format("Объект {0}\nId: {1}\nТелефон: {2}\nIMEI: {3}\nОписание: {4}\nЧисло датчиков: {5}", obj.Name, obj.Uid.ToString(), obj.Phone, obj.IMEI, obj.Description, obj.Sensors.Count.ToString());
                            child_node.Tag = obj;
                            // Because Sort has not run yet, Nodes[j] is the group_node added in
                            // this pass.
                            ObjectsTreeView.Nodes[j].Nodes.Add(child_node);
                        }
                    }
                    j++;
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
            ObjectsTreeView.Sort();
        }
        #endregion

        private void fmCounterReportForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            // The sorter must be set before FillObjectsTree, whose closing Sort call uses it.
            ObjectsTreeView.TreeViewNodeSorter = new MainForm.MyNodeSorter();
            FillObjectsTree();
        }

        /// <summary>
        /// Returns true when both lists hold the same Uids in any order, counting duplicates. For
        /// example, Uids [3, 1] and [1, 3] both sort to [1, 3] and match, while [1, 1] and [1, 3]
        /// do not.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            List<long> list1_id = new List<long>();
            List<long> list2_id = new List<long>();
            // A count mismatch returns early, so the index loop below never runs past the shorter
            // list.
            if (objects.Count != otherObjects.Count)
                return false;
            for (int i = 0; i < objects.Count; i++)
            {
                list1_id.Add(objects[i].Uid);
                list2_id.Add(otherObjects[i].Uid);
            }
            list1_id.Sort();
            list2_id.Sort();
            bool res=true;
            for (int i = 0; i < list1_id.Count; i++)
            {
                if (list1_id[i] != list2_id[i])
                {
                    res = false;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Only checked second-level nodes are collected. A checked group node adds nothing unless
        /// its children are checked too.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<fmObject> m_object = new List<fmObject>();
            for(int i=0;i<ObjectsTreeView.Nodes.Count;i++)
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        m_object.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }

            // The date comes from one picker and the time from another. The result has Kind
            // Unspecified.
            DateTime SinceDate = new DateTime(FirstDatedateTimePicker.Value.Year, FirstDatedateTimePicker.Value.Month, FirstDatedateTimePicker.Value.Day, FirstTimedateTimePicker.Value.Hour, FirstTimedateTimePicker.Value.Minute, FirstTimedateTimePicker.Value.Second);
            DateTime ToDate = new DateTime(SecondDatedateTimePicker.Value.Year, SecondDatedateTimePicker.Value.Month, SecondDatedateTimePicker.Value.Day, SecondTimedateTimePicker.Value.Hour, SecondTimedateTimePicker.Value.Minute, SecondTimedateTimePicker.Value.Second);

            // The server is queried only when the range or object set differs from the last
            // successful query; otherwise the stored data table is laid out again.
            if ((PrevSinceDate != SinceDate) || (PrevToDate != ToDate) || (!equalsObjectsList(prev_obj, m_object)))
            {
                // ToUniversalTime treats an Unspecified value as local time, so this difference is
                // the local UTC offset on the start date. On a UTC+3 machine it is 3 hours, and
                // 3.0 is passed as TotalHours.
                TimeSpan timeSpan = SinceDate - SinceDate.ToUniversalTime();
                WaitForm waitForm = new WaitForm();
                waitForm.Show(this);
                String res = null;
                try
                {
                    // While the report request runs, the main form's ping and refresh timers are
                    // disabled and its refresh thread is aborted. The code waits up to 3 seconds
                    // for that thread to end. Any exception raised while stopping them is
                    // swallowed.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null)
                                mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                mainForm.r_thread.Abort();
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                       }
                        catch
                        {
                        }
                    }
                    // Returns null on success or error text otherwise. Start and end are sent in
                    // UTC, along with the local offset in hours.
                    res = Client.getCounterReport(MainForm.Login,m_object, SinceDate.ToUniversalTime(), ToDate.ToUniversalTime(), out data, timeSpan.TotalHours);
                }
                finally
                {
                    // Runs even when the request throws. If still connected, it re-enables
                    // PingTimer and starts StartRefreshInfo on a new background thread, whether or
                    // not a thread was stopped before.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        ThreadStart job = new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new Thread(job);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    waitForm.Close();
                }
                // Returns before the stored query is updated, so the next Create tries the server
                // again.
                if (res !=null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n"+res);
                    return;
                }
            }
            PrevSinceDate = SinceDate;
            PrevToDate = ToDate;
            prev_obj = m_object;
            // Every layout starts from an empty grid, even when the data table is reused.
            dataGridView1.Rows.Clear();
            int max_Counter_num = 0;

            for (int i = 0; i < m_object.Count; i++)
            {
                // Objects with no entry in the table, or an empty list, are skipped and get no
                // rows. Their counters also do not count toward max_Counter_num.
                List<CounterDayReportClass> sensor_data = (List<CounterDayReportClass>)data[m_object[i].Uid];
                if (sensor_data == null)
                    continue;
                if (sensor_data.Count == 0)
                    continue;
                int Counter_num = 0;
              
                fmCounterSensorClass Counter1 = null;
                fmCounterSensorClass Counter2 = null;
                // Counts the object's counter sensors and matches them by SensorId against the two
                // counter ids in the first day's record. Any counter left null leaves its name and
                // unit cells blank.
                for (int j = 0; j < m_object[i].Sensors.Count; j++)
                {
                    if (m_object[i].Sensors[j].SensorType == fmSensorTypeEnum.ST_Counter)
                    {
                        Counter_num++;
                        if (sensor_data[0].Counter1Id == m_object[i].Sensors[j].SensorId)
                            Counter1 = (fmCounterSensorClass)m_object[i].Sensors[j];

                        if (sensor_data[0].Counter2Id == m_object[i].Sensors[j].SensorId)
                            Counter2 = (fmCounterSensorClass)m_object[i].Sensors[j];
                    }
                }
                
                max_Counter_num = Math.Max(max_Counter_num, Counter_num);
                // Day layout: a silver header row with the object name, the counter names and the
                // requested range, then one row per day, then an "Итого" row. The totals add the
                // raw Counter values, not the rounded values shown per day.
                if (SplitCheckBox.Checked)
                {
                    DataGridViewRow NewRow = new DataGridViewRow();
                    NewRow.CreateCells(dataGridView1);

                    NewRow.Cells[ObjectColumn.Index].Value = m_object[i].Name;
                    if (Counter1 != null)
                        NewRow.Cells[Counter1Column.Index].Value = Counter1.Name;
                    if (Counter2 != null)
                        NewRow.Cells[Counter2Column.Index].Value = Counter2.Name;
                    NewRow.Cells[UidColumn.Index].Value = m_object[i].Uid;
                    for (int j = 0; j < NewRow.Cells.Count; j++)
                        NewRow.Cells[j].Style.BackColor = Color.Silver;
                    string time = String.Format(@"{0} / {1}", SinceDate, ToDate);
                    NewRow.Cells[TimeColumn.Index].Value = time;
                    dataGridView1.Rows.Add(NewRow);
                    double sum1 = 0;
                    double sum2 = 0;
                    for (int j = 0; j < sensor_data.Count; j++)
                    {
                        NewRow = new DataGridViewRow();
                        NewRow.CreateCells(dataGridView1);
                        NewRow.Cells[UidColumn.Index].Value = m_object[i].Uid;
                        NewRow.Cells[TimeColumn.Index].Value = sensor_data[j].Day.ToShortDateString();
                        NewRow.Cells[Counter1Column.Index].Value = doubleToStr(sensor_data[j].Counter1Value);
                        NewRow.Cells[Counter2Column.Index].Value = doubleToStr(sensor_data[j].Counter2Value);
                        NewRow.Cells[Counter1EndColumn.Index].Value = doubleToStr(sensor_data[j].EndCounter1Value);
                        NewRow.Cells[Counter2EndColumn.Index].Value = doubleToStr(sensor_data[j].EndCounter2Value);
                        NewRow.Cells[Counter1StartColumn.Index].Value = doubleToStr(sensor_data[j].StartCounter1Value);
                        NewRow.Cells[Counter2StartColumn.Index].Value = doubleToStr(sensor_data[j].StartCounter2Value);
                        if (Counter1 != null)
                            NewRow.Cells[Units1Column.Index].Value = Counter1.CalibrationUnits;
                        if (Counter2 != null)
                            NewRow.Cells[Units2Column.Index].Value = Counter2.CalibrationUnits;
                        dataGridView1.Rows.Add(NewRow);
                        sum1 += sensor_data[j].Counter1Value;
                        sum2 += sensor_data[j].Counter2Value;
                    }
                    NewRow = new DataGridViewRow();
                    NewRow.CreateCells(dataGridView1);
                    NewRow.Cells[UidColumn.Index].Value = m_object[i].Uid;
                    NewRow.Cells[Counter1Column.Index].Value = doubleToStr(sum1);
                    NewRow.Cells[Counter2Column.Index].Value = doubleToStr(sum2);
                    if (Counter1 != null)
                        NewRow.Cells[Units1Column.Index].Value = Counter1.CalibrationUnits;
                    if (Counter2 != null)
                        NewRow.Cells[Units2Column.Index].Value = Counter2.CalibrationUnits;
                    NewRow.Cells[TimeColumn.Index].Value = "Итого";
                    dataGridView1.Rows.Add(NewRow);
                }
                else
                    if (SplitMonthCheckBox.Checked)
                    {

                        // Month layout: consecutive day records are grouped while their month
                        // number stays the same. Each group gets one row with the sum of its days,
                        // the start reading of its first day and the end reading of its last day.
                        // A final "Итого" row follows.
                        DataGridViewRow NewRow = new DataGridViewRow();
                        NewRow.CreateCells(dataGridView1);

                        NewRow.Cells[ObjectColumn.Index].Value = m_object[i].Name;
                        if (Counter1 != null)
                            NewRow.Cells[Counter1Column.Index].Value = Counter1.Name;
                        if (Counter2 != null)
                            NewRow.Cells[Counter2Column.Index].Value = Counter2.Name;
                        NewRow.Cells[UidColumn.Index].Value = m_object[i].Uid;
                        for (int j = 0; j < NewRow.Cells.Count; j++)
                            NewRow.Cells[j].Style.BackColor = Color.Silver;
                        string time = String.Format(@"{0} / {1}", SinceDate, ToDate);
                        NewRow.Cells[TimeColumn.Index].Value = time;
                        dataGridView1.Rows.Add(NewRow);
                        double sum1 = 0;
                        double sum2 = 0;
                        double start1 = 0;
                        double start2 = 0;
                        double end1 = 0;
                        double end2 = 0;
                        double month_sum1 = 0;
                        double month_sum2 = 0;
                        DateTime month = sensor_data[0].Day;
                        start1 = sensor_data[0].StartCounter1Value;
                        start2 = sensor_data[0].StartCounter2Value;
                        // month_data collects the records of the current month and is cleared each
                        // time a month row is emitted.
                        List<CounterDayReportClass> month_data = new List<CounterDayReportClass>();
                        for (int j = 0; j < sensor_data.Count; j++)
                        {
                            month_sum1 += sensor_data[j].Counter1Value;
                            month_sum2 += sensor_data[j].Counter2Value;
                            month_data.Add(sensor_data[j]);
                            // The j == Count - 1 test comes first, so sensor_data[j + 1] is never
                            // read past the end. For example, with Jan 30, Jan 31 and Feb 1, j = 1
                            // sees February next and emits a January row summing two days. It
                            // takes Jan 30's start reading and Jan 31's end reading.
                            if ((j == sensor_data.Count - 1) || (sensor_data[j + 1].Day.Month != month.Month))
                            {
                                end2 = sensor_data[j].EndCounter2Value;
                                end1 = sensor_data[j].EndCounter1Value;
                                
                                NewRow = new DataGridViewRow();
                                NewRow.CreateCells(dataGridView1);
                                NewRow.Cells[UidColumn.Index].Value = m_object[i].Uid;
                                NewRow.Cells[TimeColumn.Index].Value = month.ToString("MMMM yyyy");
                                NewRow.Cells[Counter1Column.Index].Value = doubleToStr(month_sum1);
                                NewRow.Cells[Counter2Column.Index].Value = doubleToStr(month_sum2);
                                NewRow.Cells[Counter1EndColumn.Index].Value = doubleToStr(end1);
                                NewRow.Cells[Counter2EndColumn.Index].Value = doubleToStr(end2);
                                NewRow.Cells[Counter1StartColumn.Index].Value = doubleToStr(start1);
                                NewRow.Cells[Counter2StartColumn.Index].Value = doubleToStr(start2);
                                if (Counter1 != null)
                                    NewRow.Cells[Units1Column.Index].Value = Counter1.CalibrationUnits;
                                if (Counter2 != null)
                                    NewRow.Cells[Units2Column.Index].Value = Counter2.CalibrationUnits;
                                dataGridView1.Rows.Add(NewRow);
                                month_sum1 = 0;
                                month_sum2 = 0;
                                month_data.Clear();

                                // Moves on to the next month's first record, so its start readings
                                // become the start of the next group.
                                if (j < sensor_data.Count - 1)
                                {
                                    month = sensor_data[j + 1].Day;
                                    start1 = sensor_data[j + 1].StartCounter1Value;
                                    start2 = sensor_data[j + 1].StartCounter2Value;
                                }
                            }
                            // The grand totals accumulate every day, apart from the month sums
                            // that reset at each boundary.
                            sum1 += sensor_data[j].Counter1Value;
                            sum2 += sensor_data[j].Counter2Value;
                        }

                        NewRow = new DataGridViewRow();
                        NewRow.CreateCells(dataGridView1);
                        NewRow.Cells[UidColumn.Index].Value = m_object[i].Uid;
                        NewRow.Cells[Counter1Column.Index].Value = doubleToStr(sum1);
                        NewRow.Cells[Counter2Column.Index].Value = doubleToStr(sum2);
                        if (Counter1 != null)
                            NewRow.Cells[Units1Column.Index].Value = Counter1.CalibrationUnits;
                        if (Counter2 != null)
                            NewRow.Cells[Units2Column.Index].Value = Counter2.CalibrationUnits;
                        NewRow.Cells[TimeColumn.Index].Value = "Итого";
                        dataGridView1.Rows.Add(NewRow);
                    }
                    else
                    {
                        // Total layout: a silver header row, then one row with the sums for the
                        // whole range. Its start readings come from the first day and its end
                        // readings from the last.
                        double sum1 = 0;
                        double sum2 = 0;
                        for (int j = 0; j < sensor_data.Count; j++)
                        {
                            sum1 += sensor_data[j].Counter1Value;
                            sum2 += sensor_data[j].Counter2Value;
                        }
                        DataGridViewRow NewRow = new DataGridViewRow();
                        NewRow.CreateCells(dataGridView1);
                        NewRow.Cells[UidColumn.Index].Value = m_object[i].Uid;
                        if (Counter1 != null)
                            NewRow.Cells[Counter1Column.Index].Value = Counter1.Name;
                        if (Counter2 != null)
                            NewRow.Cells[Counter2Column.Index].Value = Counter2.Name;
                        NewRow.Cells[ObjectColumn.Index].Value = m_object[i].Name;
                        for (int j = 0; j < NewRow.Cells.Count; j++)
                            NewRow.Cells[j].Style.BackColor = Color.Silver;
                        string time = String.Format(@"{0} / {1}", SinceDate, ToDate);
                        NewRow.Cells[TimeColumn.Index].Value = time;
                        dataGridView1.Rows.Add(NewRow);

                        NewRow = new DataGridViewRow();
                        NewRow.CreateCells(dataGridView1);
                        NewRow.Cells[Counter1Column.Index].Value = doubleToStr(sum1);
                        NewRow.Cells[Counter2Column.Index].Value = doubleToStr(sum2);
                        NewRow.Cells[Counter1EndColumn.Index].Value = doubleToStr(sensor_data[sensor_data.Count - 1].EndCounter1Value);
                        NewRow.Cells[Counter2EndColumn.Index].Value = doubleToStr(sensor_data[sensor_data.Count - 1].EndCounter2Value);
                        NewRow.Cells[Counter1StartColumn.Index].Value = doubleToStr(sensor_data[0].StartCounter1Value);
                        NewRow.Cells[Counter2StartColumn.Index].Value = doubleToStr(sensor_data[0].StartCounter2Value);
                        if (Counter1 != null)
                            NewRow.Cells[Units1Column.Index].Value = Counter1.CalibrationUnits;
                        if (Counter2 != null)
                            NewRow.Cells[Units2Column.Index].Value = Counter2.CalibrationUnits;
                        dataGridView1.Rows.Add(NewRow);
                    }
            }
            // The second counter's value and unit columns are shown only if some listed object has
            // two or more counter sensors. If no object produced rows, max_Counter_num stays 0 and
            // the columns keep their current visibility.
            if (max_Counter_num == 1)
            {
                Counter2Column.Visible = false;
                Units2Column.Visible = false;
            }
            if (max_Counter_num > 1)
            {
                Counter2Column.Visible = true;
                Units2Column.Visible = true;
            }
        }

        /// <summary>
        /// Despite its name, this returns a double rounded to one decimal place through the format
        /// string; 1234.56 formats to "1234.6" and parses back. The format drops a leading zero, so
        /// 0.46 gives ".5", which the "0" prefix turns into "0.5".
        /// </summary>
        private double doubleToStr(Double val)
        {
            string res = val.ToString("#########.#");
            // The format turns zero into an empty string, so "0" is set explicitly. A value such
            // as 0.04 also formats empty, and the prefix below makes it "0".
            if (val == 0)
                res = "0";
            if (val > 0 && val < 1)
                res = "0" + res;
            res = res.Trim();
            if (String.IsNullOrEmpty(res))
                return 0;

            double value = 0;
            try
            {
                // The format and this parse both use the current culture, so this call is expected
                // to succeed. On failure, the catch swaps the comma and dot separators and parses
                // once more. If that second parse also fails, its exception propagates.
                value = double.Parse(res);
            }
            catch
            {
                if (res.Contains(","))
                    res = res.Replace(',', '.');
                else
                    if (res.Contains("."))
                        res = res.Replace('.', ',');
                value = double.Parse(res);
            }
            return value;
        }


        /// <summary>
        /// Together with SplitCheckBox_CheckedChanged, this keeps at most one split option checked.
        /// </summary>
        private void SplitMonthCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (SplitMonthCheckBox.Checked)
                SplitCheckBox.Checked = false;
        }

        /// <summary>
        /// Exports the grid's current rows to a fixed file name in the application's startup
        /// folder, so every export uses the same path.
        /// </summary>
        private void ExportToExcelButton_Click(object sender, EventArgs e)
        {
            ReportExport.exportToExcel(dataGridView1, Application.StartupPath + @"\counterreport.xls");
        }

        /// <summary>
        /// Uses the form caption as the title and a fixed PDF path in the startup folder.
        /// </summary>
        private void ExportPDFBbutton_Click(object sender, EventArgs e)
        {
            ReportExport.exportToPDF(dataGridView1, this.Text, Application.StartupPath + @"\counterreport.pdf");
        }
    }

}
