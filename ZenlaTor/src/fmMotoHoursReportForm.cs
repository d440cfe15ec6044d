/*
 * Builds an engine-hour report for the vehicles checked in a tree. On load, the tree gets groups
 * holding only vehicles that have an engine-hour sensor, and checking a group checks its children.
 * The Create button reads the checked vehicles and a date-time range. It asks the server through
 * Client for day records only when the range or the vehicle set differs from the last successful
 * run, and keeps the result in data, keyed by Uid, with PrevSinceDate, PrevToDate and prev_obj
 * beside it. Around that request the main form's ping and refresh thread are paused and restarted,
 * and the grid is rebuilt from data afterwards. The export buttons hand the grid to ReportExport
 * for Excel or PDF files in the startup folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Windows.Forms;
using FM_Library;
using MapWinGIS;
using System.Threading;

namespace ZenlaTor
{
    /// <summary>
    /// Report window for vehicles with an engine-hour sensor. It fetches per-day figures from the
    /// server for the checked vehicles and date range, then shows them in the grid either as one
    /// summary row per vehicle or split by day.
    /// </summary>
    public class fmMotoHoursReportForm : Form
    {
        /// <summary>
        /// Groups and vehicles shown in the tree. It is set once by the constructor and read only
        /// by FillObjectsTree.
        /// </summary>
        private fmObjectGroupsGroup Groups;

        /// <summary>
        /// Connection used for the report request. The constructor copies the reference passed by
        /// ref, so if the caller later assigns a new object to its variable, this field keeps the
        /// old one.
        /// </summary>
        private fmServer Client;

        /// <summary>
        /// period, max_range and epsilon are passed unchanged as the last three arguments of
        /// getDistanceReport, and nothing in this form changes them.
        /// </summary>
        private int period = 50;

        private int max_range = 200;

        private int epsilon = 5;

        /// <summary>
        /// Range of the last run that reached the grid. Both start at DateTime's default value,
        /// which no picker returns, so the first click always queries the server.
        /// </summary>
        private DateTime PrevSinceDate = new DateTime();

        private DateTime PrevToDate = new DateTime();

        /// <summary>
        /// Cached server result mapping a vehicle Uid to its day list. It is replaced only after a
        /// request that returned no error, so a failed request leaves the previous result in place.
        /// </summary>
        private Hashtable data = new Hashtable();
        /// <summary>
        /// Vehicles of the last run. They are compared through equalsObjectsList, so checking the
        /// same vehicles in another order still counts as the same set.
        /// </summary>
        private List<fmObject> prev_obj = new List<fmObject>();

        /// <summary>
        /// Main form whose ping timer, refresh timer and refresh thread this form stops and
        /// restarts around each server request.
        /// </summary>
        private MainForm mainForm;

        /// <summary>
        /// Holds the context menu created with this container, and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TreeView ObjectsTreeView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker FirstDatedateTimePicker;
        private System.Windows.Forms.DateTimePicker SecondDatedateTimePicker;
        private System.Windows.Forms.DateTimePicker FirstTimedateTimePicker;
        private System.Windows.Forms.DateTimePicker SecondTimedateTimePicker;
        private System.Windows.Forms.Button CreateButton;
        private System.Windows.Forms.CheckBox SplitCheckBox;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem showonmapToolStripMenuItem;
        private System.Windows.Forms.Button ExportPDFBbutton;
        /// <summary>
        /// Grid columns, added in this order by InitializeComponent. UidColumn and CounterColumn
        /// start hidden, and each Create click sets CounterColumn's visibility again.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ObjectColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TimeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn MotoHoursColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn RunTimeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn WorkEngineTimeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn DistanceColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FuelColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn CounterColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn AvgSpeedColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn UidColumn;

        /// <summary>
        /// Only stores the references. The tree is filled later by the Load handler, so Groups must
        /// hold its data by the time the form is shown.
        /// </summary>
        public fmMotoHoursReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            this.InitializeComponent();
            this.Groups = groups;
            this.Client = client;
            this.mainForm = main;
        }

        #region Функции

        /// <summary>
        /// Метод отображения объектов в дереве
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                // Clearing first means a repeated call rebuilds the tree instead of appending a
                // second copy.
                this.ObjectsTreeView.Nodes.Clear();
                foreach (fmObjectGroup g in Groups.Groups)
                {
                    TreeNode NowGroupNode = new TreeNode(g.Name);
                    // Group tooltip. The count includes every object in the group, even those left
                    // out below for having no engine-hour sensor.
                    NowGroupNode.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}", g.Name, g.fmObjects.Count);
                    // The group node's Tag holds the group itself. CreateButton_Click reads tags
                    // only from second-level nodes, so this tag is not used there.
                    NowGroupNode.Tag = g;
                    NowGroupNode.ImageIndex = -1;

                    foreach (fmObject o in g.fmObjects)
                    {
                        // Null entries in a group are skipped silently, with no node and no
                        // message.
                        if (o != null)
                        {
                            TreeNode NowObjNode = new TreeNode(o.Name);
                            NowObjNode.ToolTipText = "Объект " + o.Name + "\nId: " + o.Uid + "\nТелефон: " + o.Phone +
                                "\nIMEI: " + o.IMEI + "\nОписание: " + o.Description + "\nЧисло датчиков: " + o.Sensors.Count;
                            // CreateButton_Click casts this Tag back to fmObject when it collects
                            // the checked vehicles.
                            NowObjNode.Tag = o;

                            // Only vehicles with an engine-hour sensor are listed. A group with
                            // none of them is not added to the tree.
                            if (o.hasMotoHoursSensor())
                                NowGroupNode.Nodes.Add(NowObjNode);

                        }
                    }
                    if (NowGroupNode.Nodes.Count > 0)
                        ObjectsTreeView.Nodes.Add(NowGroupNode);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
            // Sorting sits outside the try, so whatever part of the tree was built before an error
            // is still sorted.
            this.ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Compares two vehicle lists by Uid, ignoring order. Lists of different length are never
        /// equal. Duplicates count, so {1,1,2} and {1,2,2} differ.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            // Example: vehicles A,B against B,A give the same sorted Uid lists and return true,
            // while A,B against A,C differ at index 1 and return false.
            List<long> l1 = new List<long>();
            List<long> l2 = new List<long>();
            if (objects.Count != otherObjects.Count)
                return false;

            for (int i = 0; i < objects.Count; i++)
            {
                l1.Add(objects[i].Uid);
                l2.Add(otherObjects[i].Uid);
            }

            // Sorting both lists lets one index-by-index pass decide equality whatever order the
            // vehicles were checked in.
            l1.Sort();
            l2.Sort();

            bool result = true;

            for (int i = 0; i < l1.Count; i++)
                if (l1[i] != l2[i])
                {
                    result = false;
                    break;
                }

            return result;
        }
        #endregion


        /// <summary>
        /// Runs the whole report in three steps: it collects the selection, fetches or reuses the
        /// data, and then rebuilds every grid row from data.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            // Set by the sensor scan below and used only to show or hide CounterColumn.
            bool IsCounterSensor = false;
            List<fmObject> SelectedObjects = new List<fmObject>();
            // Only second-level nodes are read. A checked group node contributes nothing by
            // itself; its children carry the selection.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        // The Tag at this level is the vehicle that FillObjectsTree stored on the
                        // node.
                        SelectedObjects.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            }

            // CounterColumn is shown only when at least one checked vehicle has a counter sensor
            // whose realSensorType is FuelAcSensor.
            for (int i = 0; i < SelectedObjects.Count; i++)
            {
                for (int j = 0; j < SelectedObjects[i].Sensors.Count; j++)
                {
                    // The cast assumes that a sensor reporting ST_Counter is an
                    // fmCounterSensorClass; any other class there would throw
                    // InvalidCastException.
                    if (SelectedObjects[i].Sensors[j].SensorType == fmSensorTypeEnum.ST_Counter)
                        if (((fmCounterSensorClass)SelectedObjects[i].Sensors[j]).realSensorType == fmSensorTypeEnum.ST_Fuel)
                            IsCounterSensor = true;
                }
            }

            // The date part comes from the date picker and the time part from the time picker.
            // Seconds are kept, and milliseconds are dropped.
            var FirstDate = new DateTime(FirstDatedateTimePicker.Value.Year, FirstDatedateTimePicker.Value.Month, FirstDatedateTimePicker.Value.Day,
                            FirstTimedateTimePicker.Value.Hour, FirstTimedateTimePicker.Value.Minute, FirstTimedateTimePicker.Value.Second);
            var SecondDate = new DateTime(SecondDatedateTimePicker.Value.Year, SecondDatedateTimePicker.Value.Month, SecondDatedateTimePicker.Value.Day,
                            SecondTimedateTimePicker.Value.Hour, SecondTimedateTimePicker.Value.Minute, SecondTimedateTimePicker.Value.Second);

            // The server is queried only when the range or the set of checked vehicles differs
            // from the previous run. Otherwise the cached data is reused, so toggling
            // SplitCheckBox and pressing Create again only redraws the grid.
            if ((PrevSinceDate != FirstDate) || (PrevToDate != SecondDate) || (!equalsObjectsList(SelectedObjects, prev_obj)) )
            {
                // Local offset from UTC, in hours. On a UTC+3 machine this is 3.0. Both dates are
                // sent in UTC, and the offset goes along with them.
                TimeSpan diff = FirstDate - FirstDate.ToUniversalTime();

                // The wait window is shown modeless and owned by this form. The request itself
                // runs on the UI thread, so the form does not respond until getDistanceReport
                // returns.
                WaitForm wf = new WaitForm();
                wf.Show(this);

                // Stays null on success. A non-null return from getDistanceReport is treated as
                // error text and shown to the user.
                string error = null;
                // Filled through the out parameter, and copied into data only when error is null.
                Hashtable newData;

                try
                {
                    // The main form's ping, refresh timer and refresh thread are halted for the
                    // duration of the request. The finally block below starts the ping and a fresh
                    // refresh thread again.
                    if (mainForm.IsConnected)
                    {
                        // RefreshInfoTimer is switched off here, and the finally block below turns
                        // back on only PingTimer, then starts a new refresh thread.
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null)
                                mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                // Abort can throw, and so can Join. The empty catch keeps the
                                // report request going either way.
                                mainForm.r_thread.Abort();
                                // Join waits at most 3000 ms. Its result is not checked, and the
                                // field is set to null either way.
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch
                        {
                        }
                    }

                    // Both dates go in UTC, and the offset comes from FirstDate alone as a double
                    // in hours. For example, a UTC+5:30 machine sends 5.5.
                    error = Client.getDistanceReport(MainForm.Login, SelectedObjects, FirstDate.ToUniversalTime(), 
                        SecondDate.ToUniversalTime(), out newData, diff.TotalHours, period, max_range, epsilon);
                }
                finally
                {
                    // This runs even when getDistanceReport throws, so the main form's background
                    // refresh resumes on every path.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;

                        // A new Thread object is built each time because a thread that has been
                        // started cannot be started again.
                        ThreadStart r_threadstart = new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new Thread(r_threadstart);
                        // As a background thread, it does not keep the process alive when the
                        // application exits.
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }

                    // Closing the wait window in finally removes it even if the request throws. In
                    // that case the exception leaves this method before the grid or the cached
                    // fields are touched.
                    wf.Close();
                }

                // Returning here leaves PrevSinceDate, PrevToDate and prev_obj unchanged. The next
                // click will therefore query the server again rather than reuse the data.
                if (error != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + error);
                    return;
                }
                // The old table is replaced, not merged, so vehicles no longer checked drop out of
                // the cache.
                data = newData;
            }

            // prev_obj keeps this call's list instance. A new list is built on every click, so
            // later changes cannot alter it.
            PrevSinceDate = FirstDate;
            PrevToDate = SecondDate;
            prev_obj = SelectedObjects;

            // Rows are cleared on every click, including when cached data is reused. This is why
            // toggling SplitCheckBox changes the layout completely.
            dataGridView1.Rows.Clear();
            CounterColumn.Visible = IsCounterSensor;
            for (int i = 0; i < SelectedObjects.Count; i++)
            {
                // data maps a vehicle Uid to its list of day records. Vehicles with no entry
                // produce no rows at all.
                var l = (List<DistanceDayReportClass>)data[SelectedObjects[i].Uid];
                if (l == null)
                {
                    continue;
                }
                if (SplitCheckBox.Checked)
                {
                    // In split mode each vehicle gets a silver header row holding its name and the
                    // full range. After it come one row per day and then a total row marked
                    // "Итого".
                    DataGridViewRow NowRow = new DataGridViewRow();
                    // CreateCells makes one cell per current grid column, and each cell is then
                    // reached through its column's Index rather than a fixed number.
                    NowRow.CreateCells(dataGridView1);
                    NowRow.Cells[ObjectColumn.Index].Value = SelectedObjects[i].Name;
                    NowRow.Cells[UidColumn.Index].Value = SelectedObjects[i].Uid;
                    for (int j = 0; j < NowRow.Cells.Count; j++)
                        NowRow.Cells[j].Style.BackColor = Color.Silver;
                    // The range text uses DateTime's default string form for the current culture.
                    string str = string.Format("{0} / {1}", FirstDate, SecondDate);
                    NowRow.Cells[TimeColumn.Index].Value = str;
                    dataGridView1.Rows.Add(NowRow);

                    double Distance = 0;
                    string StrDist = "";
                    string StrAvgS = "";
                    string StrFuel = "";
                    double AvgS = 0;
                    double Fuel = 0;
                    double counterFuel = 0;

                    TimeSpan MotoTimeR = new TimeSpan();
                    TimeSpan MotoTimeRunR = new TimeSpan();

                    for (int j = 0; j < l.Count; j++)
                    {
                        NowRow = new DataGridViewRow();
                        NowRow.CreateCells(dataGridView1);
                        NowRow.Cells[UidColumn.Index].Value = SelectedObjects[i].Uid;
                        // Distance arrives in metres and is shown in km. The "#" format drops the
                        // leading zero and gives an empty string for zero. For example, 450 m
                        // gives ".5", which is patched to "0.5", and 0 m is patched to "0". The
                        // same patch follows for speed and fuel.
                        StrDist = (l[j].Distance / 1000).ToString("########.#");
                        if(l[j].Distance / 1000 == 0) StrDist = "0";
                        if (l[j].Distance/1000 > 0 && l[j].Distance/1000 < 1)
                            StrDist = "0" + StrDist;
                        NowRow.Cells[DistanceColumn.Index].Value = StrDist;
                        NowRow.Cells[TimeColumn.Index].Value = l[j].Day.ToShortDateString();

                        // Speed and fuel use a shorter format string but the same zero and
                        // below-one patches, so 0.3 shows as "0.3" and not ".3".
                        StrAvgS = l[j].AvgSpeed.ToString("####.#");
                        if (l[j].AvgSpeed == 0) StrAvgS = "0";
                        if (l[j].AvgSpeed > 0 && l[j].AvgSpeed < 1)
                            StrAvgS = "0" + StrAvgS;
                        NowRow.Cells[AvgSpeedColumn.Index].Value = StrAvgS;

                        StrFuel = l[j].Fuel.ToString("####.#");
                        if (l[j].Fuel == 0) StrFuel = "0";
                        if (l[j].Fuel > 0 && l[j].Fuel < 1)
                            StrFuel = "0" + StrFuel;
                        NowRow.Cells[FuelColumn.Index].Value = StrFuel;

                        NowRow.Cells[MotoHoursColumn.Index].Value = l[j].MotoHours;
                        NowRow.Cells[RunTimeColumn.Index].Value = l[j].RunTime;
                        // Time parked with the engine running, taken as engine hours minus driving
                        // time. For example, 5:00 of engine hours with 3:30 of driving gives 1:30.
                        NowRow.Cells[WorkEngineTimeColumn.Index].Value = l[j].MotoHours - l[j].RunTime;
                        // Counter fuel goes through fmUtils.doubleToStr instead of the patched "#"
                        // formatting used for the other figures.
                        NowRow.Cells[CounterColumn.Index].Value = fmUtils.doubleToStr(l[j].counterFuel);

                        dataGridView1.Rows.Add(NowRow);
                        // The totals are summed from the raw day values, not from the rounded
                        // strings, so rounding does not build up across days.
                        Distance += l[j].Distance;
                        AvgS += l[j].AvgSpeed;
                        Fuel += l[j].Fuel;

                        MotoTimeR += l[j].MotoHours;
                        MotoTimeRunR += l[j].RunTime;
                        counterFuel += l[j].counterFuel;
                    }

                    NowRow = new DataGridViewRow();
                    NowRow.CreateCells(dataGridView1);
                    NowRow.Cells[UidColumn.Index].Value = SelectedObjects[i].Uid;
                    // Total distance, fuel and counter fuel are sums over all days. Engine hours
                    // and driving time are summed as TimeSpan values.
                    StrDist = (Distance / 1000).ToString("########.#");
                    if (Distance / 1000 == 0) StrDist = "0";
                    if (Distance / 1000 > 0 && Distance / 1000 < 1)
                        StrDist = "0" + StrDist;
                    NowRow.Cells[DistanceColumn.Index].Value = StrDist;
                    NowRow.Cells[TimeColumn.Index].Value = "Итого";
                    // The total speed is the plain mean of the daily averages, not weighted by
                    // distance or time. Days at 60 and 20 km/h give 40 whatever their lengths.
                    AvgS /= l.Count;
                    string StrAvgS2 = AvgS.ToString("########.#");
                    if (AvgS == 0) StrAvgS2 = "0";
                    if (AvgS > 0 && AvgS < 1)
                        StrAvgS2 = "0" + StrAvgS2;
                    NowRow.Cells[AvgSpeedColumn.Index].Value = StrAvgS2;

                    StrFuel = Fuel.ToString("####.#");
                    if (Fuel == 0) StrFuel = "0";
                    if (Fuel > 0 && Fuel < 1)
                        StrFuel = "0" + StrFuel;
                    NowRow.Cells[FuelColumn.Index].Value = StrFuel;
                    // TimeSpan totals are stored as objects and formatted by the grid. A total
                    // over 24 hours shows a day part, for example 1.02:30:00.
                    NowRow.Cells[MotoHoursColumn.Index].Value = MotoTimeR;
                    NowRow.Cells[RunTimeColumn.Index].Value = MotoTimeRunR;
                    // Example: totals of 12:00 engine hours and 9:15 driving give 2:45 parked with
                    // the engine running.
                    NowRow.Cells[WorkEngineTimeColumn.Index].Value = MotoTimeR - MotoTimeRunR;
                    NowRow.Cells[CounterColumn.Index].Value = fmUtils.doubleToStr(counterFuel);

                    dataGridView1.Rows.Add(NowRow);
                }
                else
                {
                    // One row per vehicle, with no day rows and no silver header colouring.
                    DataGridViewRow NowRow = new DataGridViewRow();
                    NowRow.CreateCells(dataGridView1);
                    NowRow.Cells[UidColumn.Index].Value = SelectedObjects[i].Uid;
                    double Distance = 0;
                    double AvgS = 0;
                    double Fuel = 0;
                    double counterFuel = 0;

                    TimeSpan MotoTimeR = new TimeSpan();
                    TimeSpan MotoTimeRunR = new TimeSpan();

                    for (int j = 0; j < l.Count; j++)
                    {
                        Distance += l[j].Distance;
                        AvgS += l[j].AvgSpeed;
                        Fuel += l[j].Fuel;

                        MotoTimeR += l[j].MotoHours;
                        MotoTimeRunR += l[j].RunTime;
                        counterFuel += l[j].counterFuel;
                    }

                    // In non-split mode the same sums and the same mean of daily speeds fill a
                    // single row per vehicle. That row is labelled with the full range.
                    NowRow.Cells[ObjectColumn.Index].Value = SelectedObjects[i].Name;
                    string WaySTR = (Distance / 1000).ToString("########.#");
                    if (Distance / 1000 == 0) WaySTR = "0";
                    if (Distance / 1000 > 0 && Distance / 1000 < 1)
                        WaySTR = "0" + WaySTR;
                    AvgS /= l.Count;
                    string AverageSpeedStr = AvgS.ToString("########.#");
                    if (AvgS == 0) AverageSpeedStr = "0";
                    if (AvgS > 0 && AvgS < 1)
                        AverageSpeedStr = "0" + AverageSpeedStr;
                    // This wider format gives the same text as the shorter one in split mode,
                    // because integer digits beyond the "#" count are still printed.
                    string FueelStr = Fuel.ToString("########.#");
                    if (Fuel == 0) FueelStr = "0";
                    if (Fuel > 0 && Fuel < 1)
                        FueelStr = "0" + FueelStr;

                    NowRow.Cells[DistanceColumn.Index].Value = WaySTR;
                    NowRow.Cells[FuelColumn.Index].Value = FueelStr;
                    NowRow.Cells[AvgSpeedColumn.Index].Value = AverageSpeedStr;

                    NowRow.Cells[MotoHoursColumn.Index].Value = MotoTimeR;
                    NowRow.Cells[RunTimeColumn.Index].Value = MotoTimeRunR;
                    NowRow.Cells[WorkEngineTimeColumn.Index].Value = MotoTimeR - MotoTimeRunR;
                    NowRow.Cells[CounterColumn.Index].Value = fmUtils.doubleToStr(counterFuel);
                    string str = string.Format("{0} / {1}", FirstDate, SecondDate);
                    NowRow.Cells[TimeColumn.Index].Value = str;
                    dataGridView1.Rows.Add(NowRow);
                }
            }
        }

        /// <summary>
        /// Checking a single child leaves its group's box unchanged. CreateButton_Click reads only
        /// the children, so the group's state does not matter there.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checking or unchecking a group applies the same state to all its children. Each
            // child change raises AfterCheck again, but at Level 1 the handler does nothing.
            if (e.Node.Level == 0)
            {
                foreach (TreeNode NowChild in e.Node.Nodes)
                {
                    NowChild.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Writes the visible columns to a new sheet. Row 1 holds the header texts, and each grid
        /// row follows as strings, with empty cells written as "". The whole block is filled
        /// through a single Value2 assignment.
        /// </summary>
        private void exportToExcel(DataGridView gridView)
        {
            // Starts Excel through COM interop and writes to fuelreport.xls in the startup folder.
            Excel.Application ExcelApp = new Excel.Application();
            string fileName = Application.StartupPath + "\\fuelreport.xls";
            try
            {
                // With alerts off, saving over an existing file proceeds without a prompt.
                ExcelApp.DisplayAlerts = false;
                if (ExcelApp != null)
                {
                    ExcelApp.Workbooks.Add(System.Reflection.Missing.Value);
                    Excel.Worksheet TargetSheet = (Excel.Worksheet)ExcelApp.ActiveSheet;

                    // Visible columns are counted first to size the array. For example, with
                    // UidColumn and CounterColumn hidden, 8 of the 10 columns are exported.
                    int nVisibleColumns = 0;
                    for (int i = 0; i < gridView.Columns.Count; i++)
                    {
                        if (gridView.Columns[i].Visible)
                            nVisibleColumns++;
                    }
                    // One extra row for the headers. Only visible columns are counted, so hidden
                    // columns such as UidColumn are not exported.
                    object[,] objDataDriveTest = new object[gridView.Rows.Count + 1, nVisibleColumns];

                    //Делаем заголовки
                    int col = 0;
                    for (int i = 0; i < gridView.Columns.Count; i++)
                    {
                        if (gridView.Columns[i].Visible)
                        {
                            objDataDriveTest[0, col] = gridView.Columns[i].HeaderText;
                            col++;
                        }
                    }

                    //Заполняем числами
                    for (int i = 0; i < gridView.Rows.Count; i++)
                    {
                        // col restarts for each row, so each row's visible cells fill array
                        // positions 0 to nVisibleColumns - 1 with the hidden ones skipped.
                        col = 0;
                        for (int j = 0; j < gridView.Columns.Count; j++)
                        {
                            if (gridView.Columns[j].Visible)
                            {
                                if (gridView.Rows[i].Cells[j].Value != null)
                                    objDataDriveTest[i + 1, col] = gridView.Rows[i].Cells[j].Value.ToString();
                                else
                                    objDataDriveTest[i + 1, col] = "";
                                col++;
                            }
                        }
                    }


                    // Excel cells are 1-based, so the range runs from 1,1 to (rows + 1, visible
                    // columns), matching the array bounds.
                    Excel.Range cells = TargetSheet.get_Range(TargetSheet.Cells[1, 1], TargetSheet.Cells[gridView.Rows.Count + 1, nVisibleColumns]);
                    // A single array assignment writes every cell in one COM call instead of one
                    // call per cell.
                    cells.Value2 = objDataDriveTest;

                    ExcelApp.Workbooks[1].Save();
                    ExcelApp.Save(fileName);
                }
                else
                {
                    MessageBox.Show("Приложение MS Excel не установлено!", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            finally
            {
                // Quit sits in finally, so Excel is told to close after an error as well.
                ExcelApp.Quit();
            }
            // Process.Start opens the file with its associated program. It runs after the finally
            // block, also when the export failed.
            System.Diagnostics.Process.Start(fileName);

        }
        /// <summary>
        /// The Excel export goes through ReportExport to motoreport.xls in the startup folder, not
        /// through exportToExcel above.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            ReportExport.exportToExcel(dataGridView1, Application.StartupPath + "\\motoreport.xls");
        }

        
        private void showOnMap()
        {
            
        }

        private void showonmapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showOnMap();
        }

        /// <summary>
        /// Double-clicking any cell, header row included, calls showOnMap, and e is not read.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            showOnMap();
        }

        private void fmMotoHoursReportForm_Load(object sender, EventArgs e)
        {
            // When this static flag is set, the icon from the project resources replaces the one
            // InitializeComponent loaded.
            if (MainForm.notFort)
            {
                this.Icon = global::ZenlaTor.Properties.Resources.vendor_icon;
            }

            // The sorter is set before FillObjectsTree so that the Sort call there uses it.
            this.ObjectsTreeView.TreeViewNodeSorter = new MainForm.MyNodeSorter();
            this.FillObjectsTree();
            // Declared value types for the grid columns. The cells themselves are filled with
            // formatted strings and TimeSpan values.
            dataGridView1.Columns[DistanceColumn.Index].ValueType = typeof(double);
            dataGridView1.Columns[TimeColumn.Index].ValueType = typeof(TimeSpan);
            dataGridView1.Columns[MotoHoursColumn.Index].ValueType = typeof(TimeSpan);
            dataGridView1.Columns[AvgSpeedColumn.Index].ValueType = typeof(double);
            dataGridView1.Columns[FuelColumn.Index].ValueType = typeof(double);
        }

        private void ExportPDFBbutton_Click(object sender, EventArgs e)
        {
            // Passes the grid, the window caption and motoreport.pdf in the startup folder to
            // ReportExport.
            ReportExport.exportToPDF(dataGridView1, this.Text, Application.StartupPath + "\\motoreport.pdf");
        }

        /// <summary>
        /// components holds the context menu created with this.components. The other controls are
        /// children of the form and are disposed by base.Dispose.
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
        /// Lays out a left panel 252 pixels wide, with the date and time pickers, buttons and split
        /// checkbox above the check-box tree, and a read-only grid filling the rest. It also
        /// connects the Create and export buttons, the tree's AfterCheck, the grid's double click,
        /// the menu item and Load to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmMotoHoursReportForm));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.ExportPDFBbutton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.FirstDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.FirstTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.CreateButton = new System.Windows.Forms.Button();
            this.SplitCheckBox = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showonmapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ObjectColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MotoHoursColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RunTimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WorkEngineTimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DistanceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FuelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CounterColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AvgSpeedColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UidColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToOrderColumns = true;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ObjectColumn,
            this.TimeColumn,
            this.MotoHoursColumn,
            this.RunTimeColumn,
            this.WorkEngineTimeColumn,
            this.DistanceColumn,
            this.FuelColumn,
            this.CounterColumn,
            this.AvgSpeedColumn,
            this.UidColumn});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(252, 0);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.ShowCellErrors = false;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.ShowRowErrors = false;
            this.dataGridView1.Size = new System.Drawing.Size(708, 519);
            this.dataGridView1.TabIndex = 7;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 252F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 155F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(252, 519);
            this.tableLayoutPanel1.TabIndex = 6;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 158);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(246, 338);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.ExportPDFBbutton, 1, 5);
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.FirstDatedateTimePicker, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondDatedateTimePicker, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.FirstTimedateTimePicker, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondTimedateTimePicker, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.SplitCheckBox, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.button1, 1, 4);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 6;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(246, 149);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // ExportPDFBbutton
            // 
            this.ExportPDFBbutton.Location = new System.Drawing.Point(140, 125);
            this.ExportPDFBbutton.Name = "ExportPDFBbutton";
            this.ExportPDFBbutton.Size = new System.Drawing.Size(103, 21);
            this.ExportPDFBbutton.TabIndex = 10;
            this.ExportPDFBbutton.Text = "Экспорт в PDF";
            this.ExportPDFBbutton.UseVisualStyleBackColor = true;
            this.ExportPDFBbutton.Click += new System.EventHandler(this.ExportPDFBbutton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(131, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Показать данные с";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(3, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(131, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "по";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FirstDatedateTimePicker
            // 
            this.FirstDatedateTimePicker.Location = new System.Drawing.Point(3, 23);
            this.FirstDatedateTimePicker.Name = "FirstDatedateTimePicker";
            this.FirstDatedateTimePicker.Size = new System.Drawing.Size(131, 20);
            this.FirstDatedateTimePicker.TabIndex = 2;
            // 
            // SecondDatedateTimePicker
            // 
            this.SecondDatedateTimePicker.Location = new System.Drawing.Point(3, 69);
            this.SecondDatedateTimePicker.Name = "SecondDatedateTimePicker";
            this.SecondDatedateTimePicker.Size = new System.Drawing.Size(131, 20);
            this.SecondDatedateTimePicker.TabIndex = 3;
            // 
            // FirstTimedateTimePicker
            // 
            this.FirstTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.FirstTimedateTimePicker.Location = new System.Drawing.Point(140, 23);
            this.FirstTimedateTimePicker.Name = "FirstTimedateTimePicker";
            this.FirstTimedateTimePicker.ShowUpDown = true;
            this.FirstTimedateTimePicker.Size = new System.Drawing.Size(93, 20);
            this.FirstTimedateTimePicker.TabIndex = 4;
            // 
            // SecondTimedateTimePicker
            // 
            this.SecondTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.SecondTimedateTimePicker.Location = new System.Drawing.Point(140, 69);
            this.SecondTimedateTimePicker.Name = "SecondTimedateTimePicker";
            this.SecondTimedateTimePicker.ShowUpDown = true;
            this.SecondTimedateTimePicker.Size = new System.Drawing.Size(93, 20);
            this.SecondTimedateTimePicker.TabIndex = 5;
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 95);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(75, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // SplitCheckBox
            // 
            this.SplitCheckBox.AutoSize = true;
            this.SplitCheckBox.Location = new System.Drawing.Point(3, 125);
            this.SplitCheckBox.Name = "SplitCheckBox";
            this.SplitCheckBox.Size = new System.Drawing.Size(112, 17);
            this.SplitCheckBox.TabIndex = 7;
            this.SplitCheckBox.Text = "Разбить по дням";
            this.SplitCheckBox.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(140, 95);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(103, 23);
            this.button1.TabIndex = 8;
            this.button1.Text = "Экспорт в Excel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showonmapToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(182, 26);
            // 
            // showonmapToolStripMenuItem
            // 
            this.showonmapToolStripMenuItem.Name = "showonmapToolStripMenuItem";
            this.showonmapToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.showonmapToolStripMenuItem.Text = "Показать на карте";
            this.showonmapToolStripMenuItem.Click += new System.EventHandler(this.showonmapToolStripMenuItem_Click);
            // 
            // ObjectColumn
            // 
            this.ObjectColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ObjectColumn.HeaderText = "Объект";
            this.ObjectColumn.Name = "ObjectColumn";
            this.ObjectColumn.ReadOnly = true;
            this.ObjectColumn.Width = 70;
            // 
            // TimeColumn
            // 
            this.TimeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.TimeColumn.HeaderText = "Время";
            this.TimeColumn.Name = "TimeColumn";
            this.TimeColumn.ReadOnly = true;
            this.TimeColumn.Width = 65;
            // 
            // MotoHoursColumn
            // 
            this.MotoHoursColumn.HeaderText = "Моточасы";
            this.MotoHoursColumn.Name = "MotoHoursColumn";
            this.MotoHoursColumn.ReadOnly = true;
            // 
            // RunTimeColumn
            // 
            this.RunTimeColumn.HeaderText = "Время движения";
            this.RunTimeColumn.Name = "RunTimeColumn";
            this.RunTimeColumn.ReadOnly = true;
            // 
            // WorkEngineTimeColumn
            // 
            this.WorkEngineTimeColumn.HeaderText = "Стоянка с раб. двиг.";
            this.WorkEngineTimeColumn.Name = "WorkEngineTimeColumn";
            this.WorkEngineTimeColumn.ReadOnly = true;
            // 
            // DistanceColumn
            // 
            this.DistanceColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.DistanceColumn.HeaderText = "Пробег (км)";
            this.DistanceColumn.Name = "DistanceColumn";
            this.DistanceColumn.ReadOnly = true;
            this.DistanceColumn.Width = 85;
            // 
            // FuelColumn
            // 
            this.FuelColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.FuelColumn.HeaderText = "Расход ДУТ (л)";
            this.FuelColumn.Name = "FuelColumn";
            this.FuelColumn.ReadOnly = true;
            this.FuelColumn.Width = 90;
            // 
            // CounterColumn
            // 
            this.CounterColumn.HeaderText = "Расход ДРТ (л)";
            this.CounterColumn.Name = "CounterColumn";
            this.CounterColumn.ReadOnly = true;
            this.CounterColumn.Visible = false;
            // 
            // AvgSpeedColumn
            // 
            this.AvgSpeedColumn.HeaderText = "Средняя скорость (км/ч)";
            this.AvgSpeedColumn.Name = "AvgSpeedColumn";
            this.AvgSpeedColumn.ReadOnly = true;
            // 
            // UidColumn
            // 
            this.UidColumn.HeaderText = "Column1";
            this.UidColumn.Name = "UidColumn";
            this.UidColumn.ReadOnly = true;
            this.UidColumn.Visible = false;
            // 
            // fmMotoHoursReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(960, 519);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmMotoHoursReportForm";
            this.ShowInTaskbar = false;
            this.Text = "Отчет по моточасам";
            this.Load += new System.EventHandler(this.fmMotoHoursReportForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
