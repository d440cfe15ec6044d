/*
 * Builds a per-object summary report. Load fills a checkbox tree of object groups, and clicking
 * Create collects the ticked objects and the main form's period. If the period or the set of
 * objects has changed since the last successful build, the form asks the server for the report
 * data, pausing the main form's ping and refresh work while it waits. The result is kept in a
 * Hashtable keyed by object Uid, and the grid is rebuilt from it with one row per ticked object.
 * The Excel and PDF buttons export whatever the grid currently shows.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using FM_Library;
using System.Collections.Generic;

namespace ZenlaTor
{
	/// <summary>
	/// Summary report form. Ticked objects and the main form's period are sent to the server, and
	/// one row per object is shown.
	/// </summary>
	public class obteNiaForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Output grid. It is cleared and refilled on each Create click and is the source for both
		/// exports.
		/// </summary>
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button ExportPDFBbutton;
		private System.Windows.Forms.Button CreateButton;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Two-level tree: level 0 nodes are groups and level 1 nodes are objects.
		/// CreateButton_Click and ObjectsTreeView_AfterCheck both rely on this depth.
		/// </summary>
		private System.Windows.Forms.TreeView ObjectsTreeView;
		private System.Windows.Forms.DataGridViewTextBoxColumn ObjectColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn TimeColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn StartFuelColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn StopFuelColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn ZaravColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn SlivColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn FuelColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn NormFuelColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn DistanceColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn MotoColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn RunColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn MotoFuelColumn;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Source of the groups and objects shown in the tree, read once in FillObjectsTree.
        /// </summary>
        fmObjectGroupsGroup Groups;
        fmServer Client;
        /// <summary>
        /// Supplies the report period, the connection state, and the timers and refresh thread that
        /// the report request pauses and restarts.
        /// </summary>
        MainForm mainForm;
        /// <summary>
        /// These values are passed unchanged to the server report call.
        /// </summary>
        int period = 50; int max_range=200; int epsilon = 5;
        /// <summary>
        /// Period of the last successful build in the main form's time. The default value here
        /// makes the first click query the server unless the main form's period equals DateTime's
        /// default.
        /// </summary>
        DateTime PrevSinceDate = new DateTime();
        DateTime PrevToDate = new DateTime();
        /// <summary>
        /// Keyed by object Uid and filled by the server call. Entries are read back as
        /// OverviewReportClass.
        /// </summary>
        Hashtable data = new Hashtable();
        /// <summary>
        /// Objects used in the last successful build. This is compared with the current ticks,
        /// together with the two dates above, to decide whether the cached data can be reused.
        /// </summary>
        List<fmObject> prev_obj = new List<fmObject>();
		
        /// <summary>
        /// Despite ref, Client stores only the reference passed at construction, so replacing the
        /// caller's variable afterwards does not affect this form.
        /// </summary>
        public obteNiaForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
        {
            this.InitializeComponent();
            this.Groups = groups;
            this.Client = client;
            this.mainForm = main;
        }

        /// <summary>
        /// Releases the designer container if there is one, then lets the base form dispose its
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
        /// Places the button panel (64 px) above the tree in a 255 px left strip, and the grid
        /// fills the rest of the form. Also wires the Load, Create, export and AfterCheck handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(obteNiaForm));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.ObjectColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StartFuelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StopFuelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ZaravColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SlivColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FuelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NormFuelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DistanceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MotoColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RunColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MotoFuelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.ExportPDFBbutton = new System.Windows.Forms.Button();
            this.CreateButton = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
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
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ObjectColumn,
            this.TimeColumn,
            this.StartFuelColumn,
            this.StopFuelColumn,
            this.ZaravColumn,
            this.SlivColumn,
            this.FuelColumn,
            this.NormFuelColumn,
            this.DistanceColumn,
            this.MotoColumn,
            this.RunColumn,
            this.MotoFuelColumn});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(255, 0);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.ShowCellErrors = false;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.ShowRowErrors = false;
            this.dataGridView1.Size = new System.Drawing.Size(699, 588);
            this.dataGridView1.TabIndex = 11;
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
            this.TimeColumn.HeaderText = "Время";
            this.TimeColumn.Name = "TimeColumn";
            this.TimeColumn.ReadOnly = true;
            this.TimeColumn.Width = 65;
            // 
            // StartFuelColumn
            // 
            this.StartFuelColumn.HeaderText = "Нач. объем топлива (л)";
            this.StartFuelColumn.Name = "StartFuelColumn";
            this.StartFuelColumn.ReadOnly = true;
            this.StartFuelColumn.Width = 123;
            // 
            // StopFuelColumn
            // 
            this.StopFuelColumn.HeaderText = "Кон. объем топлива (л)";
            this.StopFuelColumn.Name = "StopFuelColumn";
            this.StopFuelColumn.ReadOnly = true;
            this.StopFuelColumn.Width = 123;
            // 
            // ZaravColumn
            // 
            this.ZaravColumn.HeaderText = "Объем заправок (л)";
            this.ZaravColumn.Name = "ZaravColumn";
            this.ZaravColumn.ReadOnly = true;
            this.ZaravColumn.Width = 111;
            // 
            // SlivColumn
            // 
            this.SlivColumn.HeaderText = "Объем сливов (л)";
            this.SlivColumn.Name = "SlivColumn";
            this.SlivColumn.ReadOnly = true;
            // 
            // FuelColumn
            // 
            this.FuelColumn.HeaderText = "Расход (л)";
            this.FuelColumn.Name = "FuelColumn";
            this.FuelColumn.ReadOnly = true;
            this.FuelColumn.Width = 77;
            // 
            // NormFuelColumn
            // 
            this.NormFuelColumn.HeaderText = "Норморасход (л)";
            this.NormFuelColumn.Name = "NormFuelColumn";
            this.NormFuelColumn.ReadOnly = true;
            this.NormFuelColumn.Width = 106;
            // 
            // DistanceColumn
            // 
            this.DistanceColumn.HeaderText = "Пробег (км)";
            this.DistanceColumn.Name = "DistanceColumn";
            this.DistanceColumn.ReadOnly = true;
            this.DistanceColumn.Width = 85;
            // 
            // MotoColumn
            // 
            this.MotoColumn.HeaderText = "Моточасы";
            this.MotoColumn.Name = "MotoColumn";
            this.MotoColumn.ReadOnly = true;
            this.MotoColumn.Width = 83;
            // 
            // RunColumn
            // 
            this.RunColumn.HeaderText = "Время движения";
            this.RunColumn.Name = "RunColumn";
            this.RunColumn.ReadOnly = true;
            this.RunColumn.Width = 108;
            // 
            // MotoFuelColumn
            // 
            this.MotoFuelColumn.HeaderText = "Расход на моточас (л/моточ)";
            this.MotoFuelColumn.Name = "MotoFuelColumn";
            this.MotoFuelColumn.ReadOnly = true;
            this.MotoFuelColumn.Width = 162;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 243F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(255, 588);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 138F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 111F));
            this.tableLayoutPanel2.Controls.Add(this.ExportPDFBbutton, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.button1, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 9F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(249, 57);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // ExportPDFBbutton
            // 
            this.ExportPDFBbutton.Location = new System.Drawing.Point(141, 32);
            this.ExportPDFBbutton.Name = "ExportPDFBbutton";
            this.ExportPDFBbutton.Size = new System.Drawing.Size(105, 21);
            this.ExportPDFBbutton.TabIndex = 10;
            this.ExportPDFBbutton.Text = "Экспорт в PDF";
            this.ExportPDFBbutton.UseVisualStyleBackColor = true;
            this.ExportPDFBbutton.Click += new System.EventHandler(this.ExportPDFBbutton_Click);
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
            this.button1.Size = new System.Drawing.Size(105, 23);
            this.button1.TabIndex = 7;
            this.button1.Text = "Экспорт в Excel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 67);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(249, 518);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // obteNiaForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(954, 588);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "obteNiaForm";
            this.ShowInTaskbar = false;
            this.Text = "Общий отчет по объектам";
            this.Load += new System.EventHandler(this.obteNiaForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void obteNiaForm_Load(object sender, EventArgs e)
        {
            // Replaces the icon loaded from resources in InitializeComponent with the main form's
            // shared icon.
            Icon = MainForm.formIcon;
            ObjectsTreeView.TreeViewNodeSorter = new MainForm.MyNodeSorter();
            FillObjectsTree();

            dataGridView1.Columns[ObjectColumn.Index].ValueType=typeof(string);
            dataGridView1.Columns[StartFuelColumn.Index].ValueType = typeof(double);
            dataGridView1.Columns[StopFuelColumn.Index].ValueType = typeof(double);
            dataGridView1.Columns[FuelColumn.Index].ValueType = typeof(double);
            dataGridView1.Columns[NormFuelColumn.Index].ValueType = typeof(double);
            dataGridView1.Columns[ZaravColumn.Index].ValueType = typeof(double);
            dataGridView1.Columns[SlivColumn.Index].ValueType = typeof(double);
            dataGridView1.Columns[MotoColumn.Index].ValueType=typeof(TimeSpan);
            dataGridView1.Columns[RunColumn.Index].ValueType=typeof(TimeSpan);
            dataGridView1.Columns[MotoFuelColumn.Index].ValueType = typeof(double);
            dataGridView1.Columns[DistanceColumn.Index].ValueType = typeof(double);
		}

        /// <summary>
        /// Rebuilds the tree from scratch. Each group node's Tag holds its fmObjectGroup and each
        /// object node's Tag holds its fmObject, which CreateButton_Click casts back. If an
        /// exception occurs, MainForm.OnError reports it and the nodes added so far are still
        /// sorted.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                TreeNode gObj;
                int k = 0;
                foreach (fmObjectGroup obj in Groups.Groups)
                {


                    gObj = new TreeNode(obj.Name);
                    gObj.ToolTipText = String.Format("Группа объектов {0}\nЧисло объектов: {1}", obj.Name, obj.fmObjects.Count);
                    gObj.Tag = obj;

                    gObj.ImageIndex = -1;
                    TreeNode subNode;
                    foreach (fmObject o1 in obj.fmObjects)
                    {
                        // Null entries in a group are skipped, so they never reach the report
                        // request.
                        if (o1 == null) continue;
                        subNode = new TreeNode(o1.Name);
                        subNode.ToolTipText = "Объект " + o1.Name + "\nId: " + o1.Uid.ToString() + "\nТелефон: " + o1.Phone + "\nIMEI: " + o1.IMEI + "\nОписание: " + o1.Description + "\nЧисло датчиков: " + o1.Sensors.Count;
                        subNode.Tag = o1;
                        gObj.Nodes.Add(subNode);
                    }
                    // Groups whose objects are all null are left out of the tree.
                    if (gObj.Nodes.Count > 0) ObjectsTreeView.Nodes.Add(gObj);
                    k++;
                }
            }
            catch (Exception exc) { MainForm.OnError(exc, false); }

            // Uses the sorter set in Load, which is why Load assigns it before filling.
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Compares the two lists as multisets of Uid, ignoring order. Lists of different length
        /// are never equal.
        /// </summary>
        private bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
        {
            // Precondition: both lists and their elements are non-null. For example, Uids [5,2]
            // and [2,5] both sort to [2,5] and are equal, while [2,2] and [2,5] differ at index 1.
            List<long> l_1 = new List<long>();
            List<long> l_2 = new List<long>();
            if (objects.Count != otherObjects.Count) return false;
            for (int i = 0; i < objects.Count; i++)
            {
                l_1.Add(objects[i].Uid);
                l_2.Add(otherObjects[i].Uid);
            }
            l_1.Sort();
            l_2.Sort();
            bool equal = true;
            for (int i = 0; i < l_1.Count; i++)
                if (l_1[i] != l_2[i])
                {
                    equal = false; break;
                }
            return equal;
        }

		/// <summary>
		/// Rows follow the order of the sorted tree. Ticking the same objects again, even through a
		/// different group, reuses the cached data because equalsObjectsList ignores order.
		/// </summary>
		private void CreateButton_Click(object sender, EventArgs e)
		{
            List<fmObject> objects = new List<fmObject>();
            // Only second-level nodes are collected. A ticked group node adds nothing by itself.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                        objects.Add((fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);

            // These local times serve as the cache key and as the period text in each row. They
            // are converted to UTC only for the server call.
            DateTime sinceTime = mainForm.getSinceTime();
            DateTime toTime = mainForm.getToTime();
            // The server is queried only when the period or the set of ticked objects changed
            // since the last successful build. Otherwise the grid is rebuilt from the cached data
            // table.
            if ((PrevSinceDate != sinceTime) || (PrevToDate != toTime) || !equalsObjectsList(prev_obj, objects))
            {
                // Local offset from UTC at the start of the period, sent in hours. For example,
                // UTC+3 gives 3.0 while dates travel as UTC.
                TimeSpan time_diff = sinceTime - sinceTime.ToUniversalTime();

                // The wait form is modeless and the request runs on the UI thread, so the form
                // stays up until the finally block closes it.
                WaitForm f = new WaitForm();
                f.Show(this);
                string res = null;
                try
                {
                    if (mainForm.IsConnected)
                    {
                        // The main form's ping and refresh activity is paused for the duration of
                        // the request. Errors while stopping the refresh thread are swallowed so
                        // the report still runs.
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null) mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {

                                mainForm.r_thread.Abort();
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch { }
                    }
                    // The out argument replaces the whole data table with the server's result. A
                    // null return means success.
                    res = Client.getOverviewReport(MainForm.Login, objects, sinceTime.ToUniversalTime(), toTime.ToUniversalTime(),
                        out data, time_diff.TotalHours, period, max_range, epsilon);
                }
                finally
                {
                    // A new refresh thread is started only when connected, and this happens even
                    // if the request threw.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        System.Threading.ThreadStart start = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new System.Threading.Thread(start);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    f.Close();
                }


                // A non-null result is an error text. Returning before the previous period and
                // objects are saved makes the next click retry the request instead of reusing
                // stale data.
                if (res != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n"+ res);
                    return;
                }
            }

            // Reached after a successful query or on a cache hit. In both cases the current period
            // and objects become the new cache key.
            PrevSinceDate = sinceTime;
            PrevToDate = toTime;
            prev_obj = objects;

            dataGridView1.Rows.Clear();
            for (int j = 0; j < objects.Count; j++)
            {
                // The Hashtable indexer returns null for a missing key instead of throwing, which
                // the next line relies on.
                OverviewReportClass t = (OverviewReportClass)data[objects[j].Uid];
                // Objects the server returned nothing for get no row.
                if (t == null) continue;
                DataGridViewRow dgr = new DataGridViewRow();
                dgr.CreateCells(dataGridView1);
                dgr.Cells[ObjectColumn.Index].Value = objects[j].Name;
                dgr.Cells[StartFuelColumn.Index].Value = doubleToStr(t.startFuel);
                dgr.Cells[StopFuelColumn.Index].Value = doubleToStr(t.stopFuel);
                dgr.Cells[ZaravColumn.Index].Value = doubleToStr(t.Zapravki);
                dgr.Cells[SlivColumn.Index].Value = doubleToStr(t.Sliv);
                dgr.Cells[FuelColumn.Index].Value = doubleToStr(t.Fuel);
                dgr.Cells[NormFuelColumn.Index].Value = doubleToStr(t.NormFuel);
                dgr.Cells[DistanceColumn.Index].Value = doubleToStr(t.Distance);
                // Engine hours and run time are stored as TimeSpan values, not formatted strings.
                dgr.Cells[MotoColumn.Index].Value = t.MotoHours;
                dgr.Cells[RunColumn.Index].Value = t.RunTime;
                double motoHours=t.MotoHours.TotalHours;
                // A zero engine-hour total would divide by zero, so 0 is shown instead. For
                // example, 30 l over 2 h 30 min gives "12".
                if (motoHours != 0) dgr.Cells[MotoFuelColumn.Index].Value = doubleToStr(t.Fuel / motoHours);
                else dgr.Cells[MotoFuelColumn.Index].Value = 0;

                // Every row shows the same local period.
                string timestr = String.Format("{0} / {1}", sinceTime, toTime);

                dgr.Cells[TimeColumn.Index].Value = timestr;
                dataGridView1.Rows.Add(dgr);
            }
		}


        /// <summary>
        /// Formatting uses the current culture's decimal separator. For example, 0.04 rounds to an
        /// empty string and becomes "0" on the val&lt;1 branch.
        /// </summary>
        private string doubleToStr(double val)
        {
            // This format gives an empty string for 0 and ".5" for 0.5, so both cases are patched
            // below. For example, 12.34 gives "12.3".
            string res = val.ToString("#########.#");
            if(val==0) res = "0";
            if (val > 0 && val < 1) res = "0" + res;
            return res;
        }

        /// <summary>
        /// Exports the grid as it stands, so nothing is written beyond the headers until Create has
        /// filled rows. Each export overwrites the previous file.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Always writes to the same fixed file in the application folder.
            ReportExport.exportToExcel(dataGridView1, Application.StartupPath+"\\overviewreport.xls");
        }

        private void ExportPDFBbutton_Click(object sender, EventArgs e)
        {
            // The form caption becomes the document title. The target is a fixed file in the
            // application folder, like the Excel export.
            ReportExport.exportToPDF(dataGridView1, this.Text, Application.StartupPath + "\\overviewreport.pdf");
        }

        /// <summary>
        /// Unticking a group also unticks all its objects. Ticking a single object never changes
        /// its group's box.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
             // Ticking a group ticks all its objects. Their own AfterCheck events have level 1, so
             // this does not recurse.
             if (e.Node.Level == 0)
                 foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                }
        }
    }
}
