/*
 * Lists routes from the server in the top grid and edits one route below it. Double-clicking a row
 * loads the full route into the editor and sets current; newRoute clears it. saveButton sends
 * saveRoute when current is null and updateRoute otherwise, so current decides between insert and
 * update. Each stop row keeps its stop object in Tag and its driving and standing minutes in cells
 * 1 and 2; fillStops and addStop write that shape and readStops reads it back. After a successful
 * save or delete the list reloads and the editor resets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Bus routes: the list from getAllRoutes and an editor of the chosen route (number, its
    /// forward and back stops with driving and standing minutes), saved with saveRoute or
    /// updateRoute; delRoute deletes a route.
    /// </summary>
    public partial class fmRoutesForm : Form
    {
        private fmServer Client;
        private MainForm main;
        /// <summary>
        /// Null means the editor holds a new, unsaved route.
        /// </summary>
        private fmRouteClass current = null;
        /// <summary>
        /// Both lists are fetched on the first stop pick and reused for every later one.
        /// </summary>
        private List<UserObjectClass> userObjects = null;
        private List<fmUserObjectGroupClass> userObjectGroups = null;
        /// <summary>
        /// Created once and reused for every pick.
        /// </summary>
        private fmSelectUserObjectForm selectForm = null;

        public fmRoutesForm(ref fmServer client, MainForm mainForm)
        {
            InitializeComponent();
            Client = client;
            main = mainForm;
        }

        private void fmRoutesForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            loadRoutes();
            newRoute();
        }

        private void loadRoutes()
        {
            try
            {
                DataTable dt = Client.getAllRoutes(MainForm.Login);
                routesDataGridView.DataSource = dt;
                // uid stays in the DataTable but is hidden; the double-click and delete handlers
                // read it from the cell by name.
                if (routesDataGridView.Columns.Contains("uid")) routesDataGridView.Columns["uid"].Visible = false;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void newRoute()
        {
            current = null;
            nameTextBox.Text = "";
            showInEventCheckBox.Checked = false;
            // Defaults for a new route, inside the 0..1000 range the designer gives both controls.
            minDiffNumericUpDown.Value = 2;
            bringTimeNumericUpDown.Value = 10;
            stopsDataGridView.Rows.Clear();
            backStopsDataGridView.Rows.Clear();
        }

        private static void fillStops(DataGridView grid, List<UserObjAndDriving> stops)
        {
            grid.Rows.Clear();
            foreach (UserObjAndDriving s in stops)
                addStop(grid, s.uoc, s.driving, s.timeStanding);
        }

        private static void addStop(DataGridView grid, UserObjectClass uo, int driving, int standing)
        {
            // Name goes in column 0, minutes in columns 1 and 2; a null stop gives an empty name.
            int i = grid.Rows.Add(uo == null ? "" : uo.Name, driving, standing);
            grid.Rows[i].Tag = uo;
        }

        private static List<UserObjAndDriving> readStops(DataGridView grid)
        {
            List<UserObjAndDriving> res = new List<UserObjAndDriving>();
            foreach (DataGridViewRow row in grid.Rows)
            {
                UserObjAndDriving s = new UserObjAndDriving();
                s.uoc = (UserObjectClass)row.Tag;
                // A null cell converts to 0, while non-numeric text throws FormatException, which
                // saveButton_Click turns into a prompt about minutes.
                s.driving = Convert.ToInt32(row.Cells[1].Value);
                s.timeStanding = Convert.ToInt32(row.Cells[2].Value);
                res.Add(s);
            }
            return res;
        }

        private void routesDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks come with row index -1 and are ignored.
            if (e.RowIndex < 0) return;
            try
            {
                long uid = Convert.ToInt64(routesDataGridView.Rows[e.RowIndex].Cells["uid"].Value);
                current = Client.getRoute(MainForm.Login, uid);
                if (current == null) return;
                nameTextBox.Text = current.name;
                showInEventCheckBox.Checked = current.showInEvent;
                // Clamped because setting NumericUpDown.Value outside Minimum..Maximum throws;
                // e.g. a stored 1500 shows as 1000, and a negative value as 0.
                minDiffNumericUpDown.Value = Math.Max(0, Math.Min(1000, current.minDiffMinutes));
                bringTimeNumericUpDown.Value = Math.Max(0, Math.Min(1000, current.bringTime));
                fillStops(stopsDataGridView, current.stopList);
                fillStops(backStopsDataGridView, current.backStopList);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void pickStop(DataGridView grid)
        {
            if (userObjects == null)
            {
                Client.getAllUserObjects(MainForm.Login, out userObjects, true);
                userObjectGroups = Client.getAllUserObjectsGroups(MainForm.Login, false);
            }
            if (selectForm == null) selectForm = new fmSelectUserObjectForm(userObjects, userObjectGroups);
            // Reset before showing, so a cancelled dialog does not add the previous pick again.
            selectForm.selectedObject = null;
            selectForm.ShowDialog(this);
            if (selectForm.selectedObject != null)
                addStop(grid, selectForm.selectedObject, 0, 0);
        }

        private void addStopButton_Click(object sender, EventArgs e)
        {
            pickStop(stopsDataGridView);
        }

        private void addBackStopButton_Click(object sender, EventArgs e)
        {
            pickStop(backStopsDataGridView);
        }

        private void delStopButton_Click(object sender, EventArgs e)
        {
            if (stopsDataGridView.CurrentRow != null) stopsDataGridView.Rows.Remove(stopsDataGridView.CurrentRow);
        }

        private void delBackStopButton_Click(object sender, EventArgs e)
        {
            if (backStopsDataGridView.CurrentRow != null) backStopsDataGridView.Rows.Remove(backStopsDataGridView.CurrentRow);
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            newRoute();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // EndEdit commits a cell still being edited, so readStops sees the typed value.
            stopsDataGridView.EndEdit();
            backStopsDataGridView.EndEdit();
            if (nameTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задан номер маршрута", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Only the forward direction needs two stops; the back list may be empty.
            if (stopsDataGridView.Rows.Count < 2)
            {
                MessageBox.Show("Маршрут должен иметь не менее двух остановок", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // Reuses the loaded route object, so fields not edited here keep their loaded
                // values when updated.
                fmRouteClass r = current ?? new fmRouteClass();
                r.name = nameTextBox.Text.Trim();
                r.showInEvent = showInEventCheckBox.Checked;
                r.minDiffMinutes = (int)minDiffNumericUpDown.Value;
                r.bringTime = (int)bringTimeNumericUpDown.Value;
                r.stopList = readStops(stopsDataGridView);
                r.backStopList = readStops(backStopsDataGridView);
                string err = current == null ? Client.saveRoute(MainForm.Login, r) : Client.updateRoute(MainForm.Login, r);
                if (err != null)
                {
                    MessageBox.Show("Ошибка сохранения маршрута:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // After saving, the editor switches to a blank new route.
                loadRoutes();
                newRoute();
            }
            catch (FormatException)
            {
                MessageBox.Show("Время в пути и стоянки задаются в минутах", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (routesDataGridView.CurrentRow == null) return;
            if (MessageBox.Show("Удалить маршрут?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                string err = Client.delRoute(MainForm.Login, Convert.ToInt64(routesDataGridView.CurrentRow.Cells["uid"].Value));
                if (err != null)
                {
                    MessageBox.Show("Ошибка удаления маршрута:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                loadRoutes();
                // The editor is reset even if it showed a different route from the one deleted.
                newRoute();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
    }
}
