/*
 * Lists waybill tasks, shown first from the list passed in and later reloaded from the server for
 * the picked days. Grid rows carry the trimmed task records; every action that needs a whole task
 * fetches it again by uid through `selectedTask`. Create and edit open fmCreateWayListForm, loaded
 * with all user objects, their groups, the task list and this form. `refreshList` is public and
 * rebuilds the grid from the server for the date range, replacing the list given at construction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Waybills (task ways) of a period: the list from getAllTaskWayTrimInfo, with create, edit
    /// (fmCreateWayListForm), delete and show on the open map.
    /// </summary>
    public partial class fmAllWayListsForm : Form
    {
        private fmObjectGroupsGroup allGroups;
        private fmServer Client;
        private MainForm main;
        /// <summary>
        /// Trimmed task records; replaced as a whole by each refreshList.
        /// </summary>
        private List<fmTaskWayTrimInfo> tasks;

        public fmAllWayListsForm(fmObjectGroupsGroup AllGroups, ref fmServer client, MainForm mainForm, List<fmTaskWayTrimInfo> tasklist)
        {
            InitializeComponent();
            allGroups = AllGroups;
            Client = client;
            main = mainForm;
            // A null list gives an empty grid.
            tasks = tasklist ?? new List<fmTaskWayTrimInfo>();
        }

        private void fmAllWayListsForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            // Loading does not query the server; the pickers only set the range for the next
            // refresh.
            sinceDateTimePicker.Value = DateTime.Today;
            toDateTimePicker.Value = DateTime.Today;
            fillGrid();
        }

        /// <summary>
        /// The four known statuses get captions; any other value shows its enum name.
        /// </summary>
        private static string statusText(fmTaskWayStatusEnum st)
        {
            switch (st)
            {
                case fmTaskWayStatusEnum.TS_Ready: return "Готово";
                case fmTaskWayStatusEnum.TS_UndefObject: return "Не задан объект";
                case fmTaskWayStatusEnum.TS_UndefTrackPoint: return "Не заданы пункты";
                case fmTaskWayStatusEnum.TS_NotCountTrack: return "Маршрут не рассчитан";
            }
            return st.ToString();
        }

        private void fillGrid()
        {
            tasksDataGridView.Rows.Clear();
            foreach (fmTaskWayTrimInfo t in tasks)
            {
                // Start and stop are converted to local time for display.
                int i = tasksDataGridView.Rows.Add(t.name, t.objName, t.start.ToLocalTime(), t.stop.ToLocalTime(), statusText(t.status));
                tasksDataGridView.Rows[i].Tag = t;
            }
        }

        /// <summary>
        /// Reloads the tasks of the chosen days (local days, sent in UTC).
        /// </summary>
        public void refreshList()
        {
            try
            {
                DateTime sd = sinceDateTimePicker.Value.Date.ToUniversalTime();
                // The end is the last second of the "to" day. Picking the same day in both pickers
                // sends that day from 00:00:00 to 23:59:59 local time, each bound converted to
                // UTC.
                DateTime ed = toDateTimePicker.Value.Date.AddDays(1).AddSeconds(-1).ToUniversalTime();
                tasks = Client.getAllTaskWayTrimInfo(MainForm.Login, sd, ed);
                fillGrid();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private fmTaskWay selectedTask()
        {
            if (tasksDataGridView.CurrentRow == null) return null;
            fmTaskWayTrimInfo t = (fmTaskWayTrimInfo)tasksDataGridView.CurrentRow.Tag;
            // The trimmed record in the row only supplies the uid; the full task comes from the
            // server on every call.
            return Client.getTaskWayByUId(MainForm.Login, t.uid);
        }

        private fmCreateWayListForm createEditor()
        {
            List<UserObjectClass> uokList;
            Client.getAllUserObjects(MainForm.Login, out uokList, true);
            List<fmUserObjectGroupClass> uogList = Client.getAllUserObjectsGroups(MainForm.Login, false);
            fmUserObjectGroupClass uog = new fmUserObjectGroupClass();
            uog.Name = "Несгруппированные объекты";
            // An extra, otherwise empty group with the ungrouped-objects caption is appended after
            // the server's groups.
            uogList.Add(uog);
            return new fmCreateWayListForm(allGroups, ref Client, main, uokList, tasks, this, uogList);
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            try
            {
                fmCreateWayListForm f = createEditor();
                // The editor receives the current map, which may be null.
                f.f = main.getCurrentMap();
                f.Show();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            try
            {
                fmTaskWay tw = selectedTask();
                if (tw == null) return;
                fmCreateWayListForm f = createEditor();
                // Set before Show so the editor opens on the chosen task.
                f.editedTask = tw;
                f.f = main.getCurrentMap();
                f.Show();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (tasksDataGridView.CurrentRow == null) return;
            // The confirmation comes before the task is fetched, so the dialog does not wait on
            // the server.
            if (MessageBox.Show("Удалить задание?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                fmTaskWay tw = selectedTask();
                if (tw == null) return;
                string err = Client.deleteTaskWay(MainForm.Login, tw);
                if (err != null)
                {
                    MessageBox.Show("Ошибка удаления задания:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Success reloads the picker's date range from the server instead of removing the
                // row locally.
                refreshList();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void mapButton_Click(object sender, EventArgs e)
        {
            try
            {
                fmTaskWay tw = selectedTask();
                // Only the selected task is drawn; nothing happens when no row is selected.
                if (tw != null) MapsPattern.addTaskWay(main.getCurrentMap(), tw);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            refreshList();
        }

        private void tasksDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Ignores double-clicks on the header row, whose index is -1.
            if (e.RowIndex >= 0) editButton_Click(sender, e);
        }
    }
}
