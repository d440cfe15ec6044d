/*
 * Builds a mileage report form. The left side holds a checkable tree of object groups and the
 * range pickers, and the right side holds a grid showing distance, driving time, idle time and
 * average speed per object. The create button collects the checked objects and asks the server for
 * per-day records. It caches them together with the range and object set that produced them, then
 * fills the grid with either one summary row per object or a header, one row per day and a total
 * row for each. Every row carries a hidden Uid, which showOnMap uses to look up the object and
 * draw its track on a map form the user picks. The grid can also be written out through the export
 * helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// The form keeps one report's state between clicks: the last range, the last object list and
    /// the data returned for them.
    /// </summary>
    public class fmDistanceReportForm : Form
    {
        /// <summary>
        /// These three values go unchanged into the server report call, and nothing on the form
        /// changes them.
        /// </summary>
        private int period = 50;
        private int max_range = 200;
        private int epsilon = 5;
        /// <summary>
        /// Feeds the tree, and lets showOnMap turn a row's Uid back into its object through
        /// getObject.
        /// </summary>
        private fmObjectGroupsGroup Groups;

        /// <summary>
        /// The constructor takes the client by ref but stores only its current reference, so later
        /// reassigning the caller's variable does not change this field.
        /// </summary>
        private fmServer Client;
        /// <summary>
        /// Gives access to the connection state, timers and refresh thread that CreateButton_Click
        /// pauses and restarts. It is also passed to the map picker dialog.
        /// </summary>
        private MainForm mainForm;

        /// <summary>
        /// These start at the default DateTime, which lies below a DateTimePicker's minimum, so the
        /// first click never matches them and always queries.
        /// </summary>
        private DateTime PrevSinceDate = new DateTime();
        private DateTime PrevToDate = new DateTime();
        /// <summary>
        /// Report table from the last successful query, keyed by object Uid; while it is still
        /// empty, every lookup returns null and the object gets no rows.
        /// </summary>
        private Hashtable data = new Hashtable();
        /// <summary>
        /// Object list of the last successful query, compared as a set of Uids with the newly
        /// checked objects.
        /// </summary>
        private List<fmObject> prev_obj = new List<fmObject>();


        /// <summary>
        /// InitializeComponent must run first so that the designer fields exist; the tree itself is
        /// filled later, in the Load handler.
        /// </summary>
        public fmDistanceReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            InitializeComponent();
            Groups = groups;            
            Client = client;
            mainForm = main;
        }

        /// <summary>
        /// Builds a two-level tree, groups at the root and objects below. Null objects are skipped.
        /// Objects are added under the group node itself, so the sorted position of the group
        /// does not matter.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                // Clearing first lets the tree be rebuilt without duplicating nodes.
                ObjectsTreeView.Nodes.Clear();
                TreeNode objnode;
                int i = 0;
                //бегаем по группам
                foreach (fmObjectGroup g in Groups.Groups)
                {
                    objnode = new TreeNode(g.Name);
                    // The count in the tooltip comes from the raw list, so null entries that are
                    // skipped below are still counted.
                    objnode.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}", g.Name, g.fmObjects.Count);
                    objnode.Tag = g;
                    objnode.ImageIndex = -1;
                    ObjectsTreeView.Nodes.Add(objnode);
                    // objnode is reused for each child, so the group node is kept in its own
                    // variable to receive them.
                    TreeNode groupnode = objnode;
                    //бегаем по объекта в итекущией группе
                    foreach (fmObject o in g.fmObjects)
                    {
                        if (o != null)
                        {
                            objnode = new TreeNode(o.Name);
                            objnode.ToolTipText =
                                "Объект " +
                                o.Name + "\n" +
                                "Id: " +
                                o.Uid.ToString() + "\n" +
                                "Телефон: " +
                                o.Phone + "\n" +
                                "IMEI: " +
                                o.IMEI + "\n" +
                                "Описание: " +
                                o.Description + "\n" +
                                "Число датчиков: " +
                                o.Sensors.Count.ToString();
                            // The Tag holds the fmObject itself, and CreateButton_Click casts it
                            // back; only level-1 nodes carry objects.
                            objnode.Tag = o;
                            groupnode.Nodes.Add(objnode);                            
                        }
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
                // On failure the error goes to the main form's handler, and whatever part of the
                // tree was already built stays in place.
                MainForm.OnError(ex, false);
            }
            // The sort runs even when filling failed, using the sorter set in the Load handler.
            ObjectsTreeView.Sort();
        }

        private void fmDistanceReportForm_Load(object sender, EventArgs e)
        {
            this.Icon = MainForm.formIcon;
            // The sorter has to be assigned before FillObjectsTree runs, because its closing Sort
            // call uses it.
            ObjectsTreeView.TreeViewNodeSorter = new MainForm.MyNodeSorter();
            FillObjectsTree();

            // The column value types are declared here, but the distance and speed cells later
            // receive formatted strings, not doubles.
            dataGridView1.Columns[DistanceColumn.Index].ValueType = typeof(double);
            dataGridView1.Columns[TimeColumn.Index].ValueType = typeof(TimeSpan);
            dataGridView1.Columns[RunColumn.Index].ValueType = typeof(TimeSpan);
            dataGridView1.Columns[ParkingColumn.Index].ValueType = typeof(TimeSpan);
            dataGridView1.Columns[AvgSpeedColumn.Index].ValueType = typeof(double);
        }

        /// <summary>
        /// Compares the two lists as multisets of Uids, so order does not matter and duplicates
        /// must match in count; lists of different length are never equal.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects) 
        {
            List<long> list_id1 = new List<long>();
            List<long> list_id2 = new List<long>();
            // Checked before any list is built, so that the paired indexing below cannot run past
            // the shorter list.
            if (objects.Count != otherObjects.Count)
                return false;
            for (int i = 0; i < objects.Count; i++) 
            {
                list_id1.Add(objects[i].Uid);
                list_id2.Add(otherObjects[i].Uid);
            }
            // After sorting, order no longer matters: Uids 3,1 and 1,3 both become 1,3.
            list_id1.Sort();
            list_id2.Sort();
            bool ret = true;
            for (int i = 0; i < list_id1.Count; i++) 
            {
                if (list_id1[i] != list_id2[i])
                { 
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            // Only level-1 nodes are scanned, so a group's own check state counts only through
            // AfterCheck, which copies it to the group's children.
            List<fmObject> objList = new List<fmObject>();
            //цикл по группам объектов и фильтрурем отмеченные объекты
            for(int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                for(int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)                
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        objList.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);                        
                    }
            
            // The date comes from one picker and the time of day from the other. Milliseconds are
            // dropped, which keeps the comparison with the cached range stable. Kind is
            // Unspecified, so ToUniversalTime treats the value as local time.
            DateTime First = new DateTime(
                FirstDatedateTimePicker.Value.Year,
                FirstDatedateTimePicker.Value.Month,
                FirstDatedateTimePicker.Value.Day,
                FirstTimedateTimePicker.Value.Hour,
                FirstTimedateTimePicker.Value.Minute,
                FirstTimedateTimePicker.Value.Second);

            // Built the same way as First; the two values are later sent to the server in UTC and
            // reused for the idle-time arithmetic.
            DateTime Second = new DateTime(
                SecondDatedateTimePicker.Value.Year,
                SecondDatedateTimePicker.Value.Month,
                SecondDatedateTimePicker.Value.Day,
                SecondTimedateTimePicker.Value.Hour,
                SecondTimedateTimePicker.Value.Minute,
                SecondTimedateTimePicker.Value.Second);

            // The server is queried only when the range or the set of checked objects changed;
            // otherwise the grid is rebuilt from the cached data table, so toggling the split
            // checkbox alone redraws without a new request.
            if (PrevSinceDate != First || PrevToDate != Second || !equalsObjectsList(prev_obj, objList))
            {
                //запрос на показ
                TimeSpan TimeZoneDelta = (First - First.ToUniversalTime());
                string result;
                Hashtable newData = null;
                // The wait form is shown modeless, so the handler keeps running; it is closed in
                // the finally block.
                WaitForm wf = new WaitForm();
                wf.Show(this);
                result = null;
                try
                {
                    // The background refresh work is halted for the length of the report request
                    // and restarted in the finally block, so the refresh thread is always
                    // recreated after the call if the connection is still up, even when the
                    // request throws.
                    if (mainForm.IsConnected)
                    {
                        // Both timers are switched off before the thread is touched, so neither
                        // fires while the request is running.
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null)
                                mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                // Any failure while stopping the refresh thread is swallowed so
                                // that the report request still runs.
                                mainForm.r_thread.Abort();
                                // Waits at most three seconds for the aborted thread to end, and
                                // the field is cleared whether or not it did.
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch { }
                    }
                    // The requested data is returned keyed by object Uid, each value being a list
                    // of DistanceDayReportClass, and is kept in the field data only when the null
                    // result string means success.
                    result = Client.getDistanceReport(MainForm.Login, objList, First.ToUniversalTime(), Second.ToUniversalTime(), out newData, TimeZoneDelta.TotalHours, period, max_range, epsilon);
                }
                finally
                {
                    // IsConnected is read again here, so if the connection dropped during the
                    // request, nothing is restarted.
                    if (mainForm.IsConnected)
                    {
                        // Only PingTimer is switched back on here, and refresh work resumes
                        // through the new thread below.
                        mainForm.PingTimer.Enabled = true;
                        // A new Thread object is needed because a finished .NET thread cannot be
                        // started again. IsBackground keeps it from holding the process open.
                        ThreadStart start = new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new Thread(start);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    wf.Close();
                }
                // A non-null result carries the server's error text; both data and the cache keys
                // stay as they were.
                if (result != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + result);
                    return;
                }
                // Replaces the previous table only on success.
                data = newData;
            }

            // The cache keys are updated only after a successful query, because a failed report
            // returns early above and the next click must query again.
            PrevSinceDate = First;
            PrevToDate = Second;
            // The list itself is stored rather than a copy; each click builds a new list, so
            // nothing else changes it.
            prev_obj = objList;

            // Rows are rebuilt from scratch on every click, whether the data is new or cached.
            dataGridView1.Rows.Clear();
            //заполним таблицу.
            for (int i = 0; i < objList.Count; i++) 
            {
                // An object with no entry in the returned table is skipped and gets no rows at
                // all.
                List<DistanceDayReportClass> list =
                    (data[objList[i].Uid] as List<DistanceDayReportClass>);
                if (list == null)
                    continue;
                if (SplitCheckBox.Checked)
                {
                    // Header row for the object, shaded silver, carrying its name, Uid and the
                    // full range. Its Time cell is not a date, so showOnMap's TryParse fails on it
                    // and nothing is drawn for this row.
                    DataGridViewRow row = new DataGridViewRow();
                    // CreateCells gives the row one cell per grid column, so cells can be indexed
                    // by each column's Index.
                    row.CreateCells(dataGridView1);
                    row.Cells[ObjectColumn.Index].Value = objList[i].Name;
                    // Every row, the header and total rows included, carries the hidden Uid so
                    // that showOnMap can identify the object from any selected row.
                    row.Cells[UidColumn.Index].Value = objList[i].Uid;
                    for(int cells_index=0; cells_index < row.Cells.Count; cells_index++)
                        row.Cells[cells_index].Style.BackColor = Color.Silver;
                    // Both ends are formatted with the current culture's general date and time
                    // pattern.
                    string addDateStr = String.Format("{0} / {1}", First, Second);
                    row.Cells[TimeColumn.Index].Value = addDateStr;                    
                    dataGridView1.Rows.Add(row);
                    
                    double overall_dist = 0d;
                    string str_dist = "";
                    string str_speed = "";
                    double overall_avg_speed = 0d;
                    TimeSpan overall_run_time = new TimeSpan();
                    TimeSpan overall_park_time = new TimeSpan();
                    // A full day, used as the end of every day except the last one when idle time
                    // is computed.
                    TimeSpan day_stop_time = new TimeSpan(24, 0, 0);

                    for (int j = 0; j < list.Count; j++)
                    {
                        row = new DataGridViewRow();
                        row.CreateCells(dataGridView1);
                        row.Cells[UidColumn.Index].Value = objList[i].Uid;
                        //Величина пробега в километрах
                        str_dist = (list[j].Distance / 1000.0).ToString("########.#");
                        if ((list[j].Distance / 1000.0) == 0)
                            str_dist = "0";
                        if (((list[j].Distance / 1000.0) > 0) && ((list[j].Distance / 1000.0) < 1))
                            str_dist = "0" + str_dist;
                        row.Cells[DistanceColumn.Index].Value = str_dist;
                        row.Cells[TimeColumn.Index].Value = list[j].Day.ToShortDateString();
                        //Средняя скорость
                        str_speed = list[j].AvgSpeed.ToString("####.#");
                        if (list[j].AvgSpeed == 0)
                            str_speed = "0";
                        if ((list[j].AvgSpeed > 0) && (list[j].AvgSpeed < 1))
                            str_speed = "0" + str_speed;

                        row.Cells[AvgSpeedColumn.Index].Value = str_speed;
                        row.Cells[RunColumn.Index].Value = list[j].RunTime;
                        //если день последний - отнимаем от него то, что не дошло до конца, иначе обычно
                        TimeSpan day_start = (j == 0) ? First.TimeOfDay : TimeSpan.Zero;
                        if (j == (list.Count - 1))
                        {
                            // Only Second's time of day is used, so the last day runs from its
                            // start to that clock time. When there is a single record, it runs
                            // from First's time to Second's time.
                            TimeSpan last_diff= new TimeSpan(Second.Hour, Second.Minute, Second.Second);
                            row.Cells[ParkingColumn.Index].Value = last_diff - day_start - list[j].RunTime; 
                        }
                        else
                            row.Cells[ParkingColumn.Index].Value = day_stop_time - day_start - list[j].RunTime; 
                        dataGridView1.Rows.Add(row);
                        // Distances are summed in metres and converted to kilometres once, for the
                        // total row.
                        overall_dist += list[j].Distance;
                        overall_avg_speed += list[j].AvgSpeed;
                        overall_run_time += list[j].RunTime;
                        overall_park_time += list[j].ParkingTime;
                    }
                    // Total row for the object, formatted with the same rules as the daily rows.
                    row = new DataGridViewRow();
                    row.CreateCells(dataGridView1);
                    row.Cells[UidColumn.Index].Value = objList[i].Uid;
                    str_dist = (overall_dist / 1000.0).ToString("########.#");
                    if ((overall_dist / 1000.0) == 0)
                        str_dist = "0";
                    if (((overall_dist / 1000.0) > 0) && ((overall_dist / 1000.0) < 1))
                        str_dist = "0" + str_dist;
                    row.Cells[DistanceColumn.Index].Value = str_dist;                    
                    // The total row's Time cell holds a word rather than a date, so drawing a
                    // route from it stops at the TryParse check.
                    row.Cells[TimeColumn.Index].Value = "Итого";
                    // The total speed is the plain mean of the daily averages and is not weighted
                    // by driving time. An empty list would divide by zero, which for a double
                    // gives NaN rather than an exception.
                    overall_avg_speed = overall_avg_speed / list.Count;
                    string temp = overall_avg_speed.ToString("########.#");
                    if (overall_avg_speed == 0)
                        temp = "0";
                    if ((overall_avg_speed > 0) && (overall_avg_speed < 1))
                        temp = "0" + temp;
                    row.Cells[AvgSpeedColumn.Index].Value = temp;
                    row.Cells[RunColumn.Index].Value = overall_run_time;
                    // Total idle time is the whole selected range minus total driving time; the
                    // per-day ParkingTime sums are not used for it.
                    row.Cells[ParkingColumn.Index].Value = Second - First - overall_run_time;                    
                    dataGridView1.Rows.Add(row);
                }
                else
                {
                    // One summary row per object. Its Time cell holds the range text, so in this
                    // mode showOnMap takes its range from the pickers instead.
                    DataGridViewRow row = new DataGridViewRow();
                    row.CreateCells(dataGridView1);
                    row.Cells[UidColumn.Index].Value = objList[i].Uid;
                    double overall_dist = 0.0;
                    double overall_avg_speed = 0.0;
                    TimeSpan overall_run_time = new TimeSpan();
                    TimeSpan overall_park_time = new TimeSpan();
                    // Same sums as in split mode, but no per-day rows are added.
                    for (int j = 0; j < list.Count; j++)
                    {
                        overall_dist += list[j].Distance;
                        overall_avg_speed += list[j].AvgSpeed;
                        overall_run_time += list[j].RunTime;
                        overall_park_time += list[j].ParkingTime;
                    }
                    row.Cells[ObjectColumn.Index].Value = objList[i].Name;
                    string str_dist = (overall_dist / 1000.0).ToString("########.#");
                    if ((overall_dist / 1000.0) == 0)
                        str_dist = "0";
                    if (((overall_dist / 1000.0) > 0) && ((overall_dist / 1000.0) < 1))
                        str_dist = "0" + str_dist;
                    // In the non-split view the speed is again the unweighted mean of the daily
                    // averages, and idle time is again the range minus driving time.
                    overall_avg_speed = overall_avg_speed / list.Count;
                    string str_speed = overall_avg_speed.ToString("########.#");
                    if (overall_avg_speed == 0)
                        str_speed = "0";
                    if ((overall_avg_speed > 0) && (overall_avg_speed < 1))
                        str_speed = "0" + str_speed;

                    row.Cells[DistanceColumn.Index].Value = str_dist;
                    row.Cells[AvgSpeedColumn.Index].Value = str_speed;
                    row.Cells[RunColumn.Index].Value = overall_run_time;
                    row.Cells[ParkingColumn.Index].Value = Second - First - overall_run_time;
                    string addDateStr = String.Format("{0} / {1}", First, Second);
                    row.Cells[TimeColumn.Index].Value = addDateStr;
                    dataGridView1.Rows.Add(row);
                }
            
            }

        }

        /// <summary>
        /// Checking a group node sets every child to the same state. Setting children raises
        /// AfterCheck again, but only level-0 nodes cascade, so there is no recursion.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            //если это узел - отмечаем все дочерние
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Builds one object array, with the header row at index 0, and writes it to the sheet in a
        /// single range assignment instead of cell by cell. Only visible columns are counted, so a
        /// hidden column placed before a visible one would shift the indexes.
        /// </summary>
        private void exportToExcel(DataGridView gridView) 
        {
            // A new Excel instance is started through COM interop for each export.
            Excel.ApplicationClass exApp = new Excel.ApplicationClass();
            string path = Application.StartupPath + "\\distancereport.xls";
            try 
            {
                // Suppresses Excel's prompts, such as the confirmation when saving over an
                // existing file.
                exApp.DisplayAlerts = false;
                // если приложение доступно
                if (exApp != null)
                {
                    // Adding a workbook with Type.Missing creates one with the default sheets, and
                    // ActiveSheet is then its first sheet.
                    exApp.Workbooks.Add(Type.Missing);
                    Excel.Worksheet sheet = (Excel.Worksheet)exApp.ActiveSheet;
                    
                    int cols_count=0;                    
                    for (int j = 0; j < gridView.Columns.Count; j++)
                    {
                        if (gridView.Columns[j].Visible)
                            cols_count++;
                    }
                    // One extra row holds the headers. Excel ranges are 1-based, so array row 0
                    // lands on sheet row 1.
                    object[,] cells = new object[gridView.Rows.Count+1, cols_count];
                    
                    for (int j = 0; j < gridView.Columns.Count; j++)
                    {
                        if (gridView.Columns[j].Visible)
                            cells[0, j] = gridView.Columns[j].HeaderText.ToString();
                    }

                    //перебираем строки датагрида
                    for (int j = 0; j < gridView.Rows.Count; j++)
                    {                        
                        //перебираем столбцы 
                        for (int k = 0; k < gridView.Columns.Count; k++)
                        {
                            if (gridView.Columns[k].Visible)
                            {
                                // Every value is written as its ToString text, so distances and
                                // TimeSpans arrive in the sheet as strings; a null cell becomes an
                                // empty string.
                                if (gridView.Rows[j].Cells[k].Value != null)
                                    cells[j + 1, k] = gridView.Rows[j].Cells[k].Value.ToString();
                                else
                                    cells[j + 1, k] = "";
                            }
                        }
                    }
                    // The target range runs from A1 to the cell at (rows + 1, visible column
                    // count), matching the array's shape.
                    Excel.Range rge = sheet.get_Range(sheet.Cells[1, 1], sheet.Cells[gridView.Rows.Count+1, cols_count]);
                    rge.set_Value(Excel.XlRangeValueDataType.xlRangeValueDefault, cells);
                    exApp.Workbooks[1].Save();
                    exApp.Save(path);
                }
                else
                {
                    MessageBox.Show("Приложение MS Excel не установлено!", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception exc)
            {
                // Interop failures go to the main form's error handler.
                MainForm.OnError(exc, true);
            }
            finally
            {
                // Excel is told to quit even when writing fails, and the file is then opened
                // regardless of the outcome.
                exApp.Quit();
            }
            // Process.Start on a file path opens it with the program registered for its extension.
            Process.Start(path);
        }

        /// <summary>
        /// The grid is exported through the shared ReportExport helper to a fixed file in the
        /// startup folder.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            ZenlaTor.ReportExport.exportToExcel(dataGridView1, Application.StartupPath + "\\distancereport.xls");
        }

        /// <summary>
        /// The context menu item and a double click on a cell both lead to showOnMap.
        /// </summary>
        private void showonmapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showOnMap();
        }

        /// <summary>
        /// Draws the route of the object in the selected row on a map form the user picks. In split
        /// mode the row's date gives a whole-day range from 00:00:00 to 23:59:59; otherwise the
        /// current picker values are used, which may differ from the range the grid was built with.
        /// </summary>
        private void showOnMap()
        {
            try
            {
                // MultiSelect is off, so at most one selection exists and the first selected cell
                // gives its row.
                if (dataGridView1.SelectedCells.Count == 0)
                    return;
                // The map picker is shown before the row is read; cancelling it or picking no form
                // ends quietly.
                OpenedMapsForm selForm = new OpenedMapsForm(mainForm);
                if (selForm.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                Form selFrm = selForm.getSelectedForm();
                if (selFrm == null)
                    return;
                int index = dataGridView1.SelectedCells[0].RowIndex;
                // The hidden Uid cell is unboxed as long and has to match the type stored when the
                // row was created.
                long uid = (long)dataGridView1.Rows[index].Cells[UidColumn.Index].Value;
                DateTime fromDate = new DateTime();
                DateTime toDate = new DateTime();
                if (SplitCheckBox.Checked)
                {
                    // In split mode the date must come from the row itself, so rows without a Time
                    // value are ignored.
                    if (dataGridView1.Rows[index].Cells[TimeColumn.Index].Value == null)
                        return;
                    DateTime tmp = new DateTime();
                    // ToShortDateString wrote this cell with the current culture, and TryParse
                    // reads it back with the same culture.
                    if (!DateTime.TryParse(dataGridView1.Rows[index].Cells[TimeColumn.Index].Value.ToString(), out tmp))
                        return;
                    fromDate = new DateTime(
                    tmp.Year,
                    tmp.Month,
                    tmp.Day,0,0,0);

                    // The range ends one second before midnight rather than at the next midnight.
                    toDate = new DateTime(
                        tmp.Year,
                        tmp.Month,
                        tmp.Day,23, 59, 59);

                   
                }
                else
                {
                    // The pickers are read at click time, not at the time the grid was built.
                    fromDate = new DateTime(
                    FirstDatedateTimePicker.Value.Year,
                    FirstDatedateTimePicker.Value.Month,
                    FirstDatedateTimePicker.Value.Day,
                    FirstTimedateTimePicker.Value.Hour,
                    FirstTimedateTimePicker.Value.Minute,
                    FirstTimedateTimePicker.Value.Second);

                    toDate = new DateTime(
                        SecondDatedateTimePicker.Value.Year,
                        SecondDatedateTimePicker.Value.Month,
                        SecondDatedateTimePicker.Value.Day,
                        SecondTimedateTimePicker.Value.Hour,
                        SecondTimedateTimePicker.Value.Minute,
                        SecondTimedateTimePicker.Value.Second);
                }
                List<fmTrackPoint> trackPoints = new List<fmTrackPoint>();
                WaitForm wf = new WaitForm();
                wf.Show(this);
                
                // The track is requested by the object's IMEI, not by its Uid.
                fmObject obj = Groups.getObject(uid);
                // Both ends are converted to UTC, as they are for the report request.
                trackPoints = Client.getObjectInfo(MainForm.Login, obj.IMEI, fromDate.ToUniversalTime(), toDate.ToUniversalTime(), true);
                wf.Close();

                // At least two points are needed before a trace is drawn; the previous trace for
                // this object is cleared first so that routes do not pile up.
                if (trackPoints.Count >= 2)
                {
                    MapsPattern.ClearTrace(selFrm, obj.Uid);
                    MapsPattern.PaintTraceOnMap(selFrm, trackPoints, obj, Color.Blue);
                }
                // The map form is brought to the front even when fewer than two points came back
                // and nothing was drawn.
                selFrm.Activate();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// A double click on any cell acts like the context menu item.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            showOnMap();
        }

        /// <summary>
        /// The form's caption is passed to the PDF export together with the grid and a fixed file
        /// path in the startup folder.
        /// </summary>
        private void ExportPDFBbutton_Click(object sender, EventArgs e)
        {
            ReportExport.exportToPDF(dataGridView1, this.Text, Application.StartupPath + "\\distancereport.pdf");
        }

        /// <summary>
        /// The context menu is created on this container, so disposing components also releases the
        /// menu.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing){if (disposing && (components != null)){ components.Dispose();} base.Dispose(disposing);}       
       
        private DataGridView dataGridView1;
        private TableLayoutPanel tableLayoutPanel1;
        private TreeView ObjectsTreeView;
        private TableLayoutPanel tableLayoutPanel2;
        public Label label1;
        private Label label2;
        private DateTimePicker FirstDatedateTimePicker;
        private DateTimePicker SecondDatedateTimePicker;
        private DateTimePicker FirstTimedateTimePicker;
        private DateTimePicker SecondTimedateTimePicker;
        private Button CreateButton;
        private CheckBox SplitCheckBox;
        private Button button1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem showonmapToolStripMenuItem;
        private DataGridViewTextBoxColumn ObjectColumn;
        private DataGridViewTextBoxColumn TimeColumn;
        private DataGridViewTextBoxColumn DistanceColumn;
        private DataGridViewTextBoxColumn RunColumn;
        private DataGridViewTextBoxColumn ParkingColumn;
        private DataGridViewTextBoxColumn AvgSpeedColumn;
        /// <summary>
        /// Hidden column holding each row's object Uid as a long, read back by showOnMap.
        /// </summary>
        private DataGridViewTextBoxColumn UidColumn;
        private Button ExportPDFBbutton;

        /// <summary>
        /// Designer layout: the grid fills the right side, and a fixed-width left panel stacks the
        /// pickers and buttons above the tree. All event handlers are wired here, including Load,
        /// which fills the tree.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmDistanceReportForm));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.ObjectColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DistanceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RunColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ParkingColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AvgSpeedColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UidColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showonmapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.FirstDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondDatedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.FirstTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.SecondTimedateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.CreateButton = new System.Windows.Forms.Button();
            this.SplitCheckBox = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.ExportPDFBbutton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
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
            this.DistanceColumn,
            this.RunColumn,
            this.ParkingColumn,
            this.AvgSpeedColumn,
            this.UidColumn});
            this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(259, 0);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.ShowCellErrors = false;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.ShowRowErrors = false;
            this.dataGridView1.Size = new System.Drawing.Size(650, 435);
            this.dataGridView1.TabIndex = 3;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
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
            // DistanceColumn
            // 
            this.DistanceColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.DistanceColumn.HeaderText = "Пробег (км)";
            this.DistanceColumn.Name = "DistanceColumn";
            this.DistanceColumn.ReadOnly = true;
            this.DistanceColumn.Width = 85;
            // 
            // RunColumn
            // 
            this.RunColumn.HeaderText = "Время движения";
            this.RunColumn.Name = "RunColumn";
            this.RunColumn.ReadOnly = true;
            // 
            // ParkingColumn
            // 
            this.ParkingColumn.HeaderText = "Время простоя";
            this.ParkingColumn.Name = "ParkingColumn";
            this.ParkingColumn.ReadOnly = true;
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
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 243F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 155F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(259, 435);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 158);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(253, 274);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.FirstDatedateTimePicker, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondDatedateTimePicker, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.FirstTimedateTimePicker, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.SecondTimedateTimePicker, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.SplitCheckBox, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.button1, 1, 4);
            this.tableLayoutPanel2.Controls.Add(this.ExportPDFBbutton, 1, 5);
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
            this.tableLayoutPanel2.Size = new System.Drawing.Size(253, 149);
            this.tableLayoutPanel2.TabIndex = 7;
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
            this.FirstTimedateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FirstTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.FirstTimedateTimePicker.Location = new System.Drawing.Point(140, 23);
            this.FirstTimedateTimePicker.Name = "FirstTimedateTimePicker";
            this.FirstTimedateTimePicker.ShowUpDown = true;
            this.FirstTimedateTimePicker.Size = new System.Drawing.Size(110, 20);
            this.FirstTimedateTimePicker.TabIndex = 4;
            // 
            // SecondTimedateTimePicker
            // 
            this.SecondTimedateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SecondTimedateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.SecondTimedateTimePicker.Location = new System.Drawing.Point(140, 69);
            this.SecondTimedateTimePicker.Name = "SecondTimedateTimePicker";
            this.SecondTimedateTimePicker.ShowUpDown = true;
            this.SecondTimedateTimePicker.Size = new System.Drawing.Size(110, 20);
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
            this.button1.Size = new System.Drawing.Size(110, 23);
            this.button1.TabIndex = 8;
            this.button1.Text = "Экспорт в Excel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ExportPDFBbutton
            // 
            this.ExportPDFBbutton.Location = new System.Drawing.Point(140, 125);
            this.ExportPDFBbutton.Name = "ExportPDFBbutton";
            this.ExportPDFBbutton.Size = new System.Drawing.Size(110, 21);
            this.ExportPDFBbutton.TabIndex = 10;
            this.ExportPDFBbutton.Text = "Экспорт в PDF";
            this.ExportPDFBbutton.UseVisualStyleBackColor = true;
            this.ExportPDFBbutton.Click += new System.EventHandler(this.ExportPDFBbutton_Click);
            // 
            // fmDistanceReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(909, 435);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "fmDistanceReportForm";
            this.Text = "Отчет по пробегу";
            this.Load += new System.EventHandler(this.fmDistanceReportForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
