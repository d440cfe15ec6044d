/*
 * Fills the dialog from the object groups and, when editedTask is set, from that task, then lets
 * the user build a grid of point rows and writes the validated fields into editedTask or a new
 * task before sending it to the server. The combo box and the objects list are filled in the same
 * loop, so a combo index is also an index into objects. Each grid row keeps its user object in Tag
 * and its two times as local values. After a successful save the task is drawn on f, the parent
 * list is refreshed and the dialog closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Waybill (task way) editor: object, period, control options and the points to visit (user
    /// objects with planned arrival and departure times). A task set in editedTask is updated,
    /// otherwise a new one is created. Times are entered in local time and stored in UTC.
    /// </summary>
    public partial class fmCreateWayListForm : Form
    {
        private fmObjectGroupsGroup allGroups;
        private fmServer Client;
        private MainForm main;
        private List<UserObjectClass> userObjects;
        private List<fmTaskWayTrimInfo> tasks;
        private fmAllWayListsForm parentList;
        private List<fmUserObjectGroupClass> userObjectGroups;
        private List<fmObject> objects = new List<fmObject>();
        private fmSelectUserObjectForm selectForm = null;

        /// <summary>
        /// The task to edit; null creates a new task.
        /// </summary>
        public fmTaskWay editedTask = null;
        /// <summary>
        /// Map window the saved task is drawn on (may be null).
        /// </summary>
        public Form f = null;

        public fmCreateWayListForm(fmObjectGroupsGroup AllGroups, ref fmServer client, MainForm mainForm,
            List<UserObjectClass> uokList, List<fmTaskWayTrimInfo> tasklist, fmAllWayListsForm parent,
            List<fmUserObjectGroupClass> uogList)
        {
            InitializeComponent();
            allGroups = AllGroups;
            Client = client;
            main = mainForm;
            userObjects = uokList ?? new List<UserObjectClass>();
            tasks = tasklist;
            parentList = parent;
            userObjectGroups = uogList;
        }

        private void fmCreateWayListForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            if (allGroups != null)
                foreach (fmObjectGroup g in allGroups.Groups)
                    foreach (fmObject o in g.fmObjects)
                    {
                        objects.Add(o);
                        objectComboBox.Items.Add(o);
                    }
            // Defaults are today at 08:00 and 17:00 local time; an edited task's stored times
            // replace them, and addPointRow also uses them as default point times.
            DateTime now = DateTime.Now;
            startDateTimePicker.Value = now.Date.AddHours(8);
            stopDateTimePicker.Value = now.Date.AddHours(17);
            // For a new task the form stops here with empty fields and no points.
            if (editedTask == null) return;

            Text = "Задание: " + editedTask.name;
            nameTextBox.Text = editedTask.name;
            numberTextBox.Text = editedTask.taskUid.ToString();
            if (editedTask.taskObject != null)
                objectComboBox.SelectedIndex = objects.FindIndex(o => o.Uid == editedTask.taskObject.Uid);
            // DateTime.MinValue means unset and keeps the default; set times are stored in UTC and
            // shown in local time, e.g. 05:00 UTC shows as 08:00 at UTC+3.
            if (editedTask.startTime > DateTime.MinValue) startDateTimePicker.Value = editedTask.startTime.ToLocalTime();
            if (editedTask.stopTime > DateTime.MinValue) stopDateTimePicker.Value = editedTask.stopTime.ToLocalTime();
            controlArriveCheckBox.Checked = editedTask.controlArriveTime;
            controlOrderCheckBox.Checked = editedTask.controlOrderPoint;
            // Each stored pair is flattened into one row per present point, so a pair holding both
            // points gives two rows, in pair order.
            foreach (fmTaskWayPointPaire p in editedTask.pointsList)
            {
                if (p.point1 != null) addPointRow(p.point1);
                if (p.point2 != null) addPointRow(p.point2);
            }
        }

        /// <summary>
        /// Tag keeps the user object for saving and the name column shows its name or nothing;
        /// unset times, as on a newly picked point, fall back to the current start and stop picker
        /// values.
        /// </summary>
        private void addPointRow(fmTaskWayPoint p)
        {
            int i = pointsDataGridView.Rows.Add();
            DataGridViewRow row = pointsDataGridView.Rows[i];
            row.Tag = p.userObject;
            row.Cells[PointColumn.Index].Value = p.userObject == null ? "" : p.userObject.Name;
            row.Cells[InTimeColumn.Index].Value = p.inTime > DateTime.MinValue ? p.inTime.ToLocalTime() : startDateTimePicker.Value;
            row.Cells[OutTimeColumn.Index].Value = p.outTime > DateTime.MinValue ? p.outTime.ToLocalTime() : stopDateTimePicker.Value;
        }

        private void addPointButton_Click(object sender, EventArgs e)
        {
            // The picker is made once and reused; selectedObject is cleared before each showing so
            // closing it without a choice reads as null and adds no row.
            if (selectForm == null) selectForm = new fmSelectUserObjectForm(userObjects, userObjectGroups);
            selectForm.selectedObject = null;
            selectForm.ShowDialog(this);
            if (selectForm.selectedObject == null) return;
            fmTaskWayPoint p = new fmTaskWayPoint();
            p.userObject = selectForm.selectedObject;
            addPointRow(p);
        }

        private void delPointButton_Click(object sender, EventArgs e)
        {
            // Without a current row nothing is removed; the remaining rows are renumbered from
            // their grid positions on save.
            if (pointsDataGridView.CurrentRow != null)
                pointsDataGridView.Rows.Remove(pointsDataGridView.CurrentRow);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // Commits a cell still being edited, so the time typed in it is the one read below.
            pointsDataGridView.EndEdit();
            // Checks run in the order name, object, period, points, number; the first failing one
            // warns and returns before any task is touched.
            if (nameTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задано имя задания", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (objectComboBox.SelectedIndex < 0)
            {
                MessageBox.Show("Не выбран объект", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (startDateTimePicker.Value >= stopDateTimePicker.Value)
            {
                MessageBox.Show("Начало задания должно быть раньше окончания", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (pointsDataGridView.Rows.Count == 0)
            {
                MessageBox.Show("Не заданы пункты задания", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            long number = 0;
            // An empty number is allowed and saves as 0; any other text must parse as a long.
            if (numberTextBox.Text.Trim() != "" && !long.TryParse(numberTextBox.Text.Trim(), out number))
            {
                MessageBox.Show("Номер задания должен быть числом", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // An edited task is changed in place before the server call, so after a failed
                // call its fields already hold the form's values.
                fmTaskWay task = editedTask ?? new fmTaskWay();
                task.name = nameTextBox.Text.Trim();
                task.taskUid = number;
                task.taskObject = objects[objectComboBox.SelectedIndex];
                task.objectIdent = task.taskObject.IMEI;
                // ToUniversalTime treats the picker value as local time, e.g. 17:00 at UTC+3 is
                // stored as 14:00.
                task.startTime = startDateTimePicker.Value.ToUniversalTime();
                task.stopTime = stopDateTimePicker.Value.ToUniversalTime();
                task.controlArriveTime = controlArriveCheckBox.Checked;
                task.controlOrderPoint = controlOrderCheckBox.Checked;
                // Each point is stored as its own pair (second point empty), in the order listed.
                task.pointsList = new List<fmTaskWayPointPaire>();
                foreach (DataGridViewRow row in pointsDataGridView.Rows)
                {
                    fmTaskWayPointPaire pair = new fmTaskWayPointPaire();
                    // order is the 0-based grid position, so the first row gets 0.
                    pair.order = row.Index;
                    pair.point1 = new fmTaskWayPoint();
                    pair.point1.userObject = (UserObjectClass)row.Tag;
                    pair.point1.inTime = Convert.ToDateTime(row.Cells[InTimeColumn.Index].Value).ToUniversalTime();
                    pair.point1.outTime = Convert.ToDateTime(row.Cells[OutTimeColumn.Index].Value).ToUniversalTime();
                    task.pointsList.Add(pair);
                }
                // Create or update is chosen by the task's uid, not by the number field; create
                // takes the task by ref so the call can replace it, and editedTask then holds the
                // result.
                string err = task.uid == 0 ? Client.createTaskWay(MainForm.Login, ref task) : Client.updateTaskWay(MainForm.Login, task);
                // A non-null string is an error: the form stays open and the task is neither drawn
                // nor relisted.
                if (err != null)
                {
                    MessageBox.Show("Ошибка сохранения задания:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                editedTask = task;
                if (f != null) MapsPattern.addTaskWay(f, task);
                if (parentList != null) parentList.refreshList();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // Any exception while building or sending the task goes to MainForm.OnError and
                // the form stays open.
                MainForm.OnError(ex, true);
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
