/*
 * Builds a parking-stop report window: a checkable tree of vehicle groups, a date and time range,
 * and a grid of stops per vehicle. The create button collects the checked vehicles and requests
 * the report through the server client. While that request runs it pauses the main form's ping
 * timer, refresh timer and refresh thread. The result is cached by range and vehicle set, and the
 * grid is rebuilt from that cache, filtered by the minimum stop length. Grid rows can then be
 * drawn as tracks on an open map window or exported to Excel or PDF.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FM_Library;
using System.Threading;


namespace ZenlaTor
{
	public class fmParkingReportForm : Form
	{
		/// <summary>
		/// Source of the tree nodes and of the vehicle lookup by id in showOnMap.
		/// </summary>
		fmObjectGroupsGroup Groups;
		/// <summary>
		/// Used both for the parking report request and for the track request behind showOnMap.
		/// </summary>
		fmServer Client;
		/// <summary>
		/// Its timers and refresh thread are paused and restarted around the report request, and it
		/// is passed to the map chooser dialog.
		/// </summary>
		MainForm mainForm;

		#region инициализация

		/// <summary>
		/// Cache keys for 'data', together with PrevToDate and prev_obj. They start at default
		/// values, so a first click normally goes to the server.
		/// </summary>
		DateTime PrevSinceDate = new DateTime();
		DateTime PrevToDate = new DateTime();
		/// <summary>
		/// Vehicle Uid mapped to a List&lt;fmParkingDayReportClass&gt;. The whole table is replaced
		/// by each successful request.
		/// </summary>
		Hashtable data = new Hashtable();
		List<fmObject> prev_obj = new List<fmObject>();

		/// <summary>
		/// The client is passed by ref, but only the reference value is kept here, so a later
		/// reassignment by the caller is not seen.
		/// </summary>
		public fmParkingReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main)
		{
			InitializeComponent();

			this.Groups = groups;
			this.Client = client;
			this.mainForm = main;
		}
		#endregion

		#region Заполнение дерева объектов

		private void fmParkingReportForm_Load(object sender, EventArgs e)
		{
			// The sorter is set before filling, and FillObjectsTree sorts once at its end.
			ObjectsTreeView.TreeViewNodeSorter = new MainForm.MyNodeSorter();
			FillObjectsTree();

			// Typed columns make the grid sort these columns by value rather than as text.
			dataGridView1.Columns[StartColumn.Index].ValueType = typeof(DateTime);
			dataGridView1.Columns[StopColumn.Index].ValueType = typeof(DateTime);
			dataGridView1.Columns[PeriodColumn.Index].ValueType = typeof(TimeSpan);
			dataGridView1.Columns[AddressColumn.Index].ValueType = typeof(string);
		}

		/// <summary>
		/// Builds a two-level tree: groups at level 0 tagged with fmObjectGroup, and vehicles at
		/// level 1 tagged with fmObject. CreateButton_Click and ObjectsTreeView_AfterCheck depend
		/// on this shape and these tag types. The tree is cleared first, so a repeat call does not
		/// duplicate nodes.
		/// </summary>
		private void FillObjectsTree()
		{
			try
			{
				ObjectsTreeView.Nodes.Clear();
				int index = 0;
				TreeNode node_group;
				foreach (fmObjectGroup gr in Groups.Groups)
				{
					node_group = new TreeNode(gr.Name);
					// The count is that of the group's list, including any null entries that the
					// loop below skips.
					node_group.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}", gr.Name, gr.fmObjects.Count);
					node_group.Tag = gr;
					node_group.ImageIndex = -1;
					ObjectsTreeView.Nodes.Add(node_group);
					TreeNode groupNode = node_group;

					foreach (fmObject obj in gr.fmObjects)
					{
						if ( obj != null )
						{
							node_group = new TreeNode(obj.Name);
							node_group.ToolTipText = "Объект " + obj.Name + "\nId: " + obj.Uid.ToString() +
								"\nТелефон: " + obj.Phone +
								"\nIMEI: " + obj.IMEI +
								"\nОписание: " + obj.Description +
								"\nЧисло датчиков: " + obj.Sensors.Count.ToString();
							node_group.Tag = obj;
							// Children are added through the group node itself, so the group's
							// position in the sorted tree does not matter.
							groupNode.Nodes.Add(node_group);
						}
					}

					index++;
				}
			}
			catch (Exception ex)
			{
				MainForm.OnError(ex, false);
			}
			// Sorting runs once after the whole tree is built, and still runs if filling failed
			// part way.
			ObjectsTreeView.Sort();
		}

		#endregion

		/// <summary>
		/// Compares two vehicle lists by Uid regardless of order. The Uids are sorted before a
		/// pairwise check, so [2,1] equals [1,2]. A duplicate counts as its own entry.
		/// </summary>
		bool equalsObjectsList(List<fmObject> objects, List<fmObject> otherObjects)
		{
			List<long> id1 = new List<long>();
			List<long> id2 = new List<long>();

			// Checking the counts first keeps the paired loop below in range for both lists.
			if (objects.Count != otherObjects.Count)
				return false;

			for (int i = 0; i < objects.Count; i++)
			{
				id1.Add(objects[i].Uid);
				id2.Add(otherObjects[i].Uid);
			}

			id1.Sort();
			id2.Sort();

			bool equal = true;
			for (int i = 0; i < id1.Count; i++)
			{
				if (id1[i] != id2[i])
				{
					equal = false;
					break;
				}
			}

			return equal;
		}

		#region Создание отчета

		private void CreateButton_Click(object sender, EventArgs e)
		{
			// Only level-1 nodes are read, so a checked group counts only through its checked
			// vehicles. The list follows the order of the sorted tree.
			List<fmObject> selected = new List<fmObject>();
			for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
				for (int k = 0; k < ObjectsTreeView.Nodes[i].Nodes.Count; k++)
					if (ObjectsTreeView.Nodes[i].Nodes[k].Checked)
					{
						selected.Add((fmObject)(ObjectsTreeView.Nodes[i].Nodes[k].Tag));
					}

			// The date comes from one picker and the time of day from the other. Seconds are kept,
			// and milliseconds are dropped.
			DateTime since = new DateTime(FirstDatedateTimePicker.Value.Year, FirstDatedateTimePicker.Value.Month, FirstDatedateTimePicker.Value.Day,
				FirstTimedateTimePicker.Value.Hour, FirstTimedateTimePicker.Value.Minute, FirstTimedateTimePicker.Value.Second);
			// The end is built the same way from the second pair of pickers. Nothing here checks
			// that it falls after the start.
			DateTime to = new DateTime(SecondDatedateTimePicker.Value.Year, SecondDatedateTimePicker.Value.Month, SecondDatedateTimePicker.Value.Day,
				SecondTimedateTimePicker.Value.Hour, SecondTimedateTimePicker.Value.Minute, SecondTimedateTimePicker.Value.Second);
			// The server is queried only when the time range or the set of checked vehicles has
			// changed. Otherwise the cached data is reused, so changing only the minimum stop
			// length just rebuilds the grid from memory.
			if (PrevSinceDate != since ||
				PrevToDate != to ||
				!equalsObjectsList(prev_obj, selected))
			{//делать запрос на сервер нужно, только когда изменилась выборка 				
				// This is the local UTC offset at the start time, sent to the server in hours. For
				// UTC+3 it is 3.0. The range itself is sent in UTC.
				TimeSpan Offset = since - since.ToUniversalTime();
				
				// The wait form is shown modeless with this form as owner. The request below runs
				// synchronously on the UI thread.
				WaitForm frm = new WaitForm();
				frm.Show(this);
				string err = null;
				Hashtable newData = null;
				try
				{
					// The main form's ping, refresh timer and refresh thread are stopped while the
					// report request runs. The thread is given up to 3000 ms to end after Abort.
					if (mainForm.IsConnected)
					{
						mainForm.PingTimer.Enabled = false;
						mainForm.RefreshInfoTimer.Enabled = false;
						// Any exception from stopping the timer or the thread is swallowed here,
						// so the report request still goes ahead.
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
						catch { }
					}
					// A null return means success, with the results in newData. Any other value is
					// the error text shown below.
					err = Client.getParkingReport(MainForm.Login, selected, since.ToUniversalTime(), to.ToUniversalTime(), out newData, Offset.TotalHours);
				}
				finally
				{
					// The restart is in finally so the refresh thread and ping resume even when
					// getParkingReport throws. The wait form is closed on both paths.
					if (mainForm.IsConnected)
					{
						// Only the ping timer is re-enabled. A fresh thread running
						// StartRefreshInfo replaces the aborted one.
						mainForm.PingTimer.Enabled = true;
						System.Threading.ThreadStart ts = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);
						mainForm.r_thread = new System.Threading.Thread(ts);
						// As a background thread it does not keep the process alive at exit.
						mainForm.r_thread.IsBackground = true;
						mainForm.r_thread.Start();
					}
					frm.Close();
				}

				// On error the method returns before the cache keys below are updated, so the next
				// click repeats the request.
				if (err != null)
				{
					MessageBox.Show("Ошибка при генерации отчета.\n" + err);
					return;
				}
				data = newData;
			}

			// The cache keys are stored only after a successful request or a cache hit. They must
			// match the data held in 'data'.
			PrevSinceDate = since;
			PrevToDate = to;
			// prev_obj keeps this list instance. A new list is built on every click, so it is not
			// changed afterwards.
			prev_obj = selected;

			// The grid is rebuilt from scratch on every click, whether the data came from the
			// server or from the cache.
			dataGridView1.Rows.Clear();
			for (int i = 0; i < selected.Count; i++)
			{
				// Results are keyed by vehicle Uid. A vehicle with no entry gets neither a header
				// row nor a total row.
				List<fmParkingDayReportClass> reps = (List<fmParkingDayReportClass>)data[selected[i].Uid];
				// The Hashtable indexer gives null for a missing key, and casting null to the list
				// type succeeds, so this check catches it.
				if (reps == null) continue;

				DataGridViewRow row = new DataGridViewRow();
				// CreateCells gives the row one cell per grid column, so indexing by each column's
				// Index stays valid.
				row.CreateCells(dataGridView1);
				row.Cells[ObjectColumn.Index].Value = selected[i].Name;
				// The silver row marks the start of one vehicle's block. It has no start or stop
				// values.
				for (int j = 0; j < row.Cells.Count; j++) row.Cells[j].Style.BackColor = Color.Silver;
				dataGridView1.Rows.Add(row);
				
				TimeSpan totalDuration = new TimeSpan();
				double totalDist = 0;
				for (int j = 0; j < reps.Count; j++)
					for (int k = 0; k < reps[j].Parkings.Parking.Count; k++)
					{
						//вывод информации об остановках
						row = new DataGridViewRow();
						row.CreateCells(dataGridView1);
						// A TimeSpan value, which matches the type set on this column in the Load
						// handler.
						row.Cells[PeriodColumn.Index].Value = reps[j].Parkings.Parking[k].StopTime - reps[j].Parkings.Parking[k].StartTime;
						row.Cells[StartColumn.Index].Value = reps[j].Parkings.Parking[k].StartTime;
						row.Cells[StopColumn.Index].Value = reps[j].Parkings.Parking[k].StopTime;
						// Stored as the string returned by fmUtils.doubleToStr, not as a number.
						row.Cells[DistColumn.Index].Value = fmUtils.doubleToStr(reps[j].Parkings.Parking[k].Distance);
						row.Cells[AddressColumn.Index].Value = reps[j].Parkings.Parking[k].Address;
						// The vehicle id that showOnMap reads back to find the vehicle and its
						// IMEI.
						row.Cells[UidColumn.Index].Value = reps[j].Parkings.ObjectId;
						totalDuration += reps[j].Parkings.Parking[k].StopTime - reps[j].Parkings.Parking[k].StartTime;
						// totalDist ends as the Distance of the last stop processed, including
						// stops hidden by the filter below.
						totalDist = reps[j].Parkings.Parking[k].Distance;
						// Rows shorter than the minimum are hidden, but totalDuration above
						// already counts every stop. With a minimum of 5 and stops of 3 and 10
						// minutes, one row shows and the total is 0:13:00.
						if ((reps[j].Parkings.Parking[k].StopTime - reps[j].Parkings.Parking[k].StartTime).TotalMinutes >= (double)MinParkingUpDown.Value)
							dataGridView1.Rows.Add(row);
					}

				//вывод итого
				row = new DataGridViewRow();
				row.CreateCells(dataGridView1);
				row.Cells[ObjectColumn.Index].Value = selected[i].Name;
				// The same duration sum that includes stops hidden by the minimum filter.
				row.Cells[PeriodColumn.Index].Value = totalDuration;
				row.Cells[DistColumn.Index].Value = fmUtils.doubleToStr(totalDist);
				// The total row carries text in the start column, so the DateTime.TryParse in
				// showOnMap fails for it and nothing is drawn.
				row.Cells[StartColumn.Index].Value = "Итого";
				dataGridView1.Rows.Add(row);
			}
		}

		#endregion

		#region действия в форме

		/// <summary>
		/// Checking a group checks or unchecks all its vehicles. The AfterCheck raised for each
		/// child has Level 1, so it does not cascade further.
		/// </summary>
		private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Only a group node cascades. Setting a child's Checked raises AfterCheck again at
			// Level 1, which does nothing.
			if (e.Node.Level == 0)
			{
				foreach (TreeNode n in e.Node.Nodes)
				{
					n.Checked = e.Node.Checked;
				}
			}
		}

		#endregion

		// экспортирование данных в Excel
		private void exportToExcel(DataGridView gridView)
		{
			Excel.Application excel = new Excel.Application();
			// The workbook is written to a fixed name in the application folder, replacing the
			// previous export.
			string filename = Application.StartupPath + @"\parkingreport.xls";
			try
			{
				excel.DisplayAlerts = false;
				if (excel != null)
				{
					excel.Workbooks.Add();
					Excel.Worksheet worksheet = (Excel.Worksheet)excel.ActiveSheet;
					int cols = 0;
					for (int j = 0; j < gridView.Columns.Count; j++)
					{
						if (gridView.Columns[j].Visible)
							cols++;
					}
					// Row 0 holds the headers, and grid row i goes to array row i + 1. Every cell
					// is written as text, with nulls as empty strings.
					object[,] data = new object[gridView.Rows.Count + 1, cols];
					for (int j = 0; j < gridView.Columns.Count; j++)
					{
						if (gridView.Columns[j].Visible)
							data[0, j] = gridView.Columns[j].HeaderText;
					}
					for (int i = 0; i < gridView.Rows.Count; i++)
						for (int j = 0; j < gridView.Columns.Count; j++)
						{
							if (gridView.Columns[j].Visible)
							{
								if (gridView.Rows[i].Cells[j].Value != null)
									data[i + 1, j] = gridView.Rows[i].Cells[j].Value.ToString();
								else
									data[i + 1, j] = "";
							}
						}


					// The target range runs from the first cell to the last grid row plus the
					// header, across the count of visible columns.
					Excel.Range range = worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[gridView.Rows.Count + 1, cols]);

					range.set_Value(Excel.XlRangeValueDataType.xlRangeValueDefault, data);

					excel.Workbooks[1].Save();
					excel.Save(filename);
				}
				else
				{
					MessageBox.Show("Приложение MS Excel не установлено!", "Ошибка",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			catch (Exception ex)
			{
				MainForm.OnError(ex, true);
			}
			finally
			{
				excel.Quit();
			}

			// After Excel has quit, the saved file is opened with its associated program.
			System.Diagnostics.Process.Start(filename);
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Export goes through ReportExport to the same fixed file name in the application
			// folder.
			ReportExport.exportToExcel(dataGridView1, Application.StartupPath+@"\parkingreport.xls");
		}
		#region Пользовательские действия

		/// <summary>
		/// Draws the track of the selected stop on a map window the user picks. The stop's vehicle
		/// id, start and stop are read back from the grid row. Then the track points for that
		/// interval are fetched and painted. Errors are reported through MainForm.OnError.
		/// </summary>
		private void showOnMap()
		{
			try
			{
				// Returns before the dialog opens when nothing is selected, for example on an
				// empty grid.
				if (dataGridView1.SelectedCells.Count == 0) return;

				// The dialog lets the user choose among the map windows. Cancel or no selection
				// ends here.
				OpenedMapsForm dialog = new OpenedMapsForm(mainForm);
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					Form findForm = dialog.getSelectedForm();
					if (findForm == null) return;

					// MultiSelect is off, so the first selected cell identifies the row.
					int index = dataGridView1.SelectedCells[0].RowIndex;
					// The hidden Uid column holds the vehicle id, which is filled only on stop
					// rows.
					long objId = (long)dataGridView1.Rows[index].Cells[UidColumn.Index].Value;
					DateTime start = new DateTime();
					DateTime stop = new DateTime();
					// The cell values are DateTime objects turned to text and parsed back, so this
					// round trip uses the current culture both ways.
					if (!(DateTime.TryParse(dataGridView1.Rows[index].Cells[StartColumn.Index].Value.ToString(), out start) &&
						  DateTime.TryParse(dataGridView1.Rows[index].Cells[StopColumn.Index].Value.ToString(), out stop)))
						return;

					List<fmTrackPoint> points = new List<fmTrackPoint>();

					WaitForm frm = new WaitForm();
					frm.Show(this);
					// The vehicle is found again by id so its IMEI can be used for the track
					// request.
					fmObject obj = Groups.getObject(objId);
					// Grid times are local and are converted back to UTC for the track request,
					// matching how the report was requested.
					points = Client.getObjectInfo(MainForm.Login, obj.IMEI, start.ToUniversalTime(), stop.ToUniversalTime(), true);
					frm.Close();

					// A trace needs at least two points. The old trace of this vehicle is cleared
					// before the new one is painted in blue.
					if (points.Count >= 2)
					{
						MapsPattern.ClearTrace(findForm, obj.Uid);
						MapsPattern.PaintTraceOnMap(findForm, points, obj, Color.Blue);
					}

					// The map window is brought forward even when no trace was drawn.
					findForm.Activate();
				}
			}
			catch (Exception e)
			{
				MainForm.OnError(e, true);
			}
		}

		private void showonmapToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The context menu item and a double click on a cell share the same handler.
			showOnMap();
		}

		private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			showOnMap();
		}

		#endregion

		private void ExportPDFBbutton_Click(object sender, EventArgs e)
		{
			// The form title is passed as the PDF title, and the file goes to a fixed name in the
			// application folder.
			ReportExport.exportToPDF(dataGridView1, this.Text, Application.StartupPath + @"\parkingreport.pdf");
		}

		#region Компоненты формы

		/// <summary>
		/// Owns the context menu strip, which is disposed with this form in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
		private Label label3;
		private NumericUpDown MinParkingUpDown;
		private Button button1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem showonmapToolStripMenuItem;
		private Button ExportPDFBbutton;
		private DataGridViewTextBoxColumn ObjectColumn;
		private DataGridViewTextBoxColumn StartColumn;
		private DataGridViewTextBoxColumn StopColumn;
		private DataGridViewTextBoxColumn PeriodColumn;
		private DataGridViewTextBoxColumn DistColumn;
		private DataGridViewTextBoxColumn AddressColumn;
		private DataGridViewTextBoxColumn UidColumn;

		/// <summary>
		/// Disposes the designer container when disposing is true, then the base form.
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
		/// Designer layout: the grid fills the right side, and the left panel holds the pickers,
		/// buttons and tree. It also wires the Load, CellDoubleClick, AfterCheck, menu and button
		/// handlers. The minimum stop length ranges from 1 to 10000 minutes and defaults to 5, and
		/// the Uid column is hidden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmParkingReportForm));
			this.dataGridView1 = new DataGridView();
			this.ObjectColumn = new DataGridViewTextBoxColumn();
			this.StartColumn = new DataGridViewTextBoxColumn();
			this.StopColumn = new DataGridViewTextBoxColumn();
			this.PeriodColumn = new DataGridViewTextBoxColumn();
			this.DistColumn = new DataGridViewTextBoxColumn();
			this.AddressColumn = new DataGridViewTextBoxColumn();
			this.UidColumn = new DataGridViewTextBoxColumn();
			this.contextMenuStrip1 = new ContextMenuStrip(this.components);
			this.showonmapToolStripMenuItem = new ToolStripMenuItem();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this.ExportPDFBbutton = new Button();
			this.label1 = new Label();
			this.label2 = new Label();
			this.FirstDatedateTimePicker = new DateTimePicker();
			this.SecondDatedateTimePicker = new DateTimePicker();
			this.FirstTimedateTimePicker = new DateTimePicker();
			this.SecondTimedateTimePicker = new DateTimePicker();
			this.CreateButton = new Button();
			this.label3 = new Label();
			this.MinParkingUpDown = new NumericUpDown();
			this.button1 = new Button();
			this.ObjectsTreeView = new TreeView();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.MinParkingUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToOrderColumns = true;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			this.dataGridView1.BackgroundColor = SystemColors.ButtonHighlight;
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
				this.ObjectColumn,
				this.StartColumn,
				this.StopColumn,
				this.PeriodColumn,
				this.DistColumn,
				this.AddressColumn,
				this.UidColumn});
			this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
			this.dataGridView1.Dock = DockStyle.Fill;
			this.dataGridView1.Location = new Point(252, 0);
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.ShowCellErrors = false;
			this.dataGridView1.ShowEditingIcon = false;
			this.dataGridView1.ShowRowErrors = false;
			this.dataGridView1.Size = new Size(614, 468);
			this.dataGridView1.TabIndex = 7;
			this.dataGridView1.CellDoubleClick += new DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
			// 
			// ObjectColumn
			// 
			this.ObjectColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.ObjectColumn.HeaderText = "Объект";
			this.ObjectColumn.Name = "ObjectColumn";
			this.ObjectColumn.ReadOnly = true;
			this.ObjectColumn.Width = 70;
			// 
			// StartColumn
			// 
			this.StartColumn.HeaderText = "Начало";
			this.StartColumn.Name = "StartColumn";
			this.StartColumn.ReadOnly = true;
			this.StartColumn.Width = 69;
			// 
			// StopColumn
			// 
			this.StopColumn.HeaderText = "Конец";
			this.StopColumn.Name = "StopColumn";
			this.StopColumn.ReadOnly = true;
			this.StopColumn.Width = 63;
			// 
			// PeriodColumn
			// 
			this.PeriodColumn.HeaderText = "Длительность";
			this.PeriodColumn.Name = "PeriodColumn";
			this.PeriodColumn.ReadOnly = true;
			this.PeriodColumn.Width = 105;
			// 
			// DistColumn
			// 
			this.DistColumn.HeaderText = "Пробег (км)";
			this.DistColumn.Name = "DistColumn";
			this.DistColumn.ReadOnly = true;
			this.DistColumn.Width = 92;
			// 
			// AddressColumn
			// 
			this.AddressColumn.HeaderText = "Адрес";
			this.AddressColumn.Name = "AddressColumn";
			this.AddressColumn.ReadOnly = true;
			this.AddressColumn.Width = 63;
			// 
			// UidColumn
			// 
			this.UidColumn.HeaderText = "Column1";
			this.UidColumn.Name = "UidColumn";
			this.UidColumn.ReadOnly = true;
			this.UidColumn.Visible = false;
			this.UidColumn.Width = 73;
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
				this.showonmapToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new Size(182, 26);
			// 
			// showonmapToolStripMenuItem
			// 
			this.showonmapToolStripMenuItem.Name = "showonmapToolStripMenuItem";
			this.showonmapToolStripMenuItem.Size = new Size(181, 22);
			this.showonmapToolStripMenuItem.Text = "Показать на карте";
			this.showonmapToolStripMenuItem.Click += new EventHandler(this.showonmapToolStripMenuItem_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 243F));
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
			this.tableLayoutPanel1.Dock = DockStyle.Left;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 197F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new Size(252, 468);
			this.tableLayoutPanel1.TabIndex = 6;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 138F));
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 108F));
			this.tableLayoutPanel2.Controls.Add(this.ExportPDFBbutton, 1, 6);
			this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.label2, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.FirstDatedateTimePicker, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.SecondDatedateTimePicker, 0, 3);
			this.tableLayoutPanel2.Controls.Add(this.FirstTimedateTimePicker, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.SecondTimedateTimePicker, 1, 3);
			this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 5);
			this.tableLayoutPanel2.Controls.Add(this.label3, 0, 4);
			this.tableLayoutPanel2.Controls.Add(this.MinParkingUpDown, 1, 4);
			this.tableLayoutPanel2.Controls.Add(this.button1, 1, 5);
			this.tableLayoutPanel2.Dock = DockStyle.Top;
			this.tableLayoutPanel2.Location = new Point(3, 3);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 7;
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 42F));
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 12F));
			this.tableLayoutPanel2.Size = new Size(246, 191);
			this.tableLayoutPanel2.TabIndex = 7;
			// 
			// ExportPDFBbutton
			// 
			this.ExportPDFBbutton.Location = new Point(141, 167);
			this.ExportPDFBbutton.Name = "ExportPDFBbutton";
			this.ExportPDFBbutton.Size = new Size(102, 21);
			this.ExportPDFBbutton.TabIndex = 10;
			this.ExportPDFBbutton.Text = "Экспорт в PDF";
			this.ExportPDFBbutton.UseVisualStyleBackColor = true;
			this.ExportPDFBbutton.Click += new EventHandler(this.ExportPDFBbutton_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Dock = DockStyle.Fill;
			this.label1.Location = new Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new Size(132, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Показать данные с";
			this.label1.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Dock = DockStyle.Fill;
			this.label2.Location = new Point(3, 46);
			this.label2.Name = "label2";
			this.label2.Size = new Size(132, 20);
			this.label2.TabIndex = 1;
			this.label2.Text = "по";
			this.label2.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// FirstDatedateTimePicker
			// 
			this.FirstDatedateTimePicker.Dock = DockStyle.Fill;
			this.FirstDatedateTimePicker.Location = new Point(3, 23);
			this.FirstDatedateTimePicker.Name = "FirstDatedateTimePicker";
			this.FirstDatedateTimePicker.Size = new Size(132, 20);
			this.FirstDatedateTimePicker.TabIndex = 2;
			// 
			// SecondDatedateTimePicker
			// 
			this.SecondDatedateTimePicker.Dock = DockStyle.Fill;
			this.SecondDatedateTimePicker.Location = new Point(3, 69);
			this.SecondDatedateTimePicker.Name = "SecondDatedateTimePicker";
			this.SecondDatedateTimePicker.Size = new Size(132, 20);
			this.SecondDatedateTimePicker.TabIndex = 3;
			// 
			// FirstTimedateTimePicker
			// 
			this.FirstTimedateTimePicker.Dock = DockStyle.Fill;
			this.FirstTimedateTimePicker.Format = DateTimePickerFormat.Time;
			this.FirstTimedateTimePicker.Location = new Point(141, 23);
			this.FirstTimedateTimePicker.Name = "FirstTimedateTimePicker";
			this.FirstTimedateTimePicker.ShowUpDown = true;
			this.FirstTimedateTimePicker.Size = new Size(102, 20);
			this.FirstTimedateTimePicker.TabIndex = 4;
			// 
			// SecondTimedateTimePicker
			// 
			this.SecondTimedateTimePicker.Dock = DockStyle.Fill;
			this.SecondTimedateTimePicker.Format = DateTimePickerFormat.Time;
			this.SecondTimedateTimePicker.Location = new Point(141, 69);
			this.SecondTimedateTimePicker.Name = "SecondTimedateTimePicker";
			this.SecondTimedateTimePicker.ShowUpDown = true;
			this.SecondTimedateTimePicker.Size = new Size(102, 20);
			this.SecondTimedateTimePicker.TabIndex = 5;
			// 
			// CreateButton
			// 
			this.CreateButton.Location = new Point(3, 137);
			this.CreateButton.Name = "CreateButton";
			this.CreateButton.Size = new Size(75, 22);
			this.CreateButton.TabIndex = 6;
			this.CreateButton.Text = "Создать";
			this.CreateButton.UseVisualStyleBackColor = true;
			this.CreateButton.Click += new EventHandler(this.CreateButton_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Dock = DockStyle.Fill;
			this.label3.Location = new Point(3, 92);
			this.label3.Name = "label3";
			this.label3.Size = new Size(132, 42);
			this.label3.TabIndex = 7;
			this.label3.Text = "Минимальная длительность стоянки (минуты)";
			// 
			// MinParkingUpDown
			// 
			this.MinParkingUpDown.Dock = DockStyle.Fill;
			this.MinParkingUpDown.Location = new Point(141, 95);
			this.MinParkingUpDown.Maximum = new decimal(new int[] {
				10000,
				0,
				0,
				0});
			this.MinParkingUpDown.Minimum = new decimal(new int[] {
				1,
				0,
				0,
				0});
			this.MinParkingUpDown.Name = "MinParkingUpDown";
			this.MinParkingUpDown.Size = new Size(102, 20);
			this.MinParkingUpDown.TabIndex = 8;
			this.MinParkingUpDown.Value = new decimal(new int[] {
				5,
				0,
				0,
				0});
			// 
			// button1
			// 
			this.button1.Location = new Point(141, 137);
			this.button1.Name = "button1";
			this.button1.Size = new Size(102, 22);
			this.button1.TabIndex = 9;
			this.button1.Text = "Экспорт в Excel";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			// 
			// ObjectsTreeView
			// 
			this.ObjectsTreeView.CheckBoxes = true;
			this.ObjectsTreeView.Dock = DockStyle.Fill;
			this.ObjectsTreeView.Location = new Point(3, 200);
			this.ObjectsTreeView.Name = "ObjectsTreeView";
			this.ObjectsTreeView.ShowNodeToolTips = true;
			this.ObjectsTreeView.Size = new Size(246, 245);
			this.ObjectsTreeView.TabIndex = 8;
			this.ObjectsTreeView.AfterCheck += new TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
			// 
			// fmParkingReportForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(866, 468);
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Name = "fmParkingReportForm";
			this.Text = "Отчет по стоянкам";
			this.Load += new EventHandler(this.fmParkingReportForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.MinParkingUpDown)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
