/*
 * Edits transport plans through the fmServer client. On load it collects every vehicle from the
 * user's object groups and the route list, fills the grid from getAllTransportations and resets
 * the editor to a blank plan. Double-clicking a grid row fetches that plan into the editor and
 * sets current, which then decides whether saving calls saveTransp or updateTransp. Saving checks
 * the form, builds the plan, asks the server which vehicles are free in the period, and after a
 * successful save or delete reloads the grid and clears the editor. Exceptions from the server
 * calls go to MainForm.OnError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Transport plan: for a route, the period it runs, the rate, the vehicles serving it and the
    /// departure times (flights). Lists plans (getAllTransportations) and creates, changes and
    /// deletes them. Departure times are entered in local time and stored in UTC.
    /// </summary>
    public partial class fmTransportationsForm : Form
    {
        private fmServer Client;
        /// <summary>
        /// Plan loaded by a grid double-click, or null for a new plan. Saving reuses this same
        /// object, so fields the form does not set, such as uid, go along with the update.
        /// </summary>
        private fmTransportationsClass current = null;
        private fmObjectGroupsGroup groups = null;
        /// <summary>
        /// Vehicles of all object groups, flattened in group order. The checked list is rebuilt
        /// from it, and saving looks vehicle names up in it.
        /// </summary>
        private List<fmObject> objects = new List<fmObject>();
        /// <summary>
        /// Kept in the same order as routeComboBox items. The combo's selected index therefore
        /// indexes this list when saving, and FindIndex gives the combo index when a plan is
        /// loaded.
        /// </summary>
        private List<fmRouteClass> routes = new List<fmRouteClass>();
        /// <summary>
        /// Minute-precision text form of start_time and stop_time as sent to the server; a period
        /// start is written with the time 00:00.
        /// </summary>
        private const string periodFormat = "yyyy-MM-dd HH:mm";

        public fmTransportationsForm(ref fmServer client)
        {
            InitializeComponent();
            Client = client;
        }

        private void fmTransportationsForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            try
            {
                // Groups and routes load in one try block, so if either call fails the lists stay
                // partly filled, while the grid load and reset below still run.
                Client.getAllObjectGroup(MainForm.Login, out groups);
                if (groups != null)
                    foreach (fmObjectGroup g in groups.Groups)
                        objects.AddRange(g.fmObjects);
                routes = Client.getRoutes(MainForm.Login);
                foreach (fmRouteClass r in routes) routeComboBox.Items.Add(r);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            loadPlans();
            newPlan();
        }

        private void loadPlans()
        {
            try
            {
                Dictionary<string, string> objs, times;
                // The local UTC offset for the current moment goes with the request. objs and
                // times are keyed by the plan uid as text and fill the two columns added below.
                DataTable dt = Client.getAllTransportations(MainForm.Login, out objs, out times, TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now));
                dt.Columns.Add("Транспорт");
                dt.Columns.Add("Рейсы");
                foreach (DataRow r in dt.Rows)
                {
                    // Reading a field of a deleted DataRow throws, so such rows are skipped.
                    if (r.RowState == DataRowState.Deleted) continue;
                    string uid = r["uid"].ToString();
                    if (objs.ContainsKey(uid)) r["Транспорт"] = objs[uid];
                    if (times.ContainsKey(uid)) r["Рейсы"] = times[uid];
                }
                plansDataGridView.DataSource = dt;
                // uid stays in the table, only hidden, because double-click and delete read it
                // from the row's cells.
                if (plansDataGridView.Columns.Contains("uid")) plansDataGridView.Columns["uid"].Visible = false;
                if (plansDataGridView.Columns.Contains("id_route")) plansDataGridView.Columns["id_route"].Visible = false;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void newPlan()
        {
            // Clearing current makes the next save create a plan instead of updating one.
            current = null;
            routeComboBox.SelectedIndex = -1;
            rateTextBox.Text = "";
            // Default period runs from today to the same day next month.
            startDateTimePicker.Value = DateTime.Today;
            stopDateTimePicker.Value = DateTime.Today.AddMonths(1);
            flightsTextBox.Text = "";
            // An empty id list leaves every vehicle unchecked.
            fillObjects(new List<long>());
        }

        private void fillObjects(List<long> checkedIds)
        {
            // Rebuilding drops the previous check marks; each vehicle is checked only if its Uid
            // is in checkedIds.
            objectsCheckedListBox.Items.Clear();
            foreach (fmObject o in objects)
                objectsCheckedListBox.Items.Add(o, checkedIds.Contains(o.Uid));
        }

        /// <summary>
        /// Departure times typed as "HH:mm" separated by commas, spaces or semicolons, taken as
        /// local times of today; null when one of them is not a time.
        /// </summary>
        public static List<DateTime> parseFlights(string text)
        {
            // Example: "7:05, 18:30" gives two entries, today at 07:05 and at 18:30 local. "7.05"
            // matches neither format, so the whole result is null. Empty text gives an empty list,
            // which saving accepts.
            List<DateTime> res = new List<DateTime>();
            foreach (string s in text.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DateTime t;
                if (!DateTime.TryParseExact(s.Trim(), new string[] { "H:mm", "HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
                    return null;
                // Only the time of day is kept and the date is today, so the later ToUniversalTime
                // applies today's offset.
                res.Add(DateTime.Today.Add(t.TimeOfDay));
            }
            return res;
        }

        private void plansDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click on the header row comes with RowIndex -1.
            if (e.RowIndex < 0) return;
            try
            {
                current = Client.getTransp(MainForm.Login, Convert.ToInt64(plansDataGridView.Rows[e.RowIndex].Cells["uid"].Value));
                // If no plan comes back, the fields stay as they were but current is null, so a
                // save would create a new plan.
                if (current == null || current.uid == 0) { current = null; return; }
                // FindIndex returns -1 when the plan's route is not in the list, which clears the
                // combo selection.
                routeComboBox.SelectedIndex = routes.FindIndex(r => r.uid == current.id_route);
                rateTextBox.Text = current.rate;
                DateTime d;
                // If a period string does not parse, the picker keeps its previous value.
                if (DateTime.TryParse(current.start_time, out d)) startDateTimePicker.Value = d;
                if (DateTime.TryParse(current.stop_time, out d)) stopDateTimePicker.Value = d;
                List<string> fl = new List<string>();
                if (current.flights != null)
                    foreach (DateTime f in current.flights) fl.Add(f.ToLocalTime().ToString("HH:mm"));
                flightsTextBox.Text = string.Join(", ", fl.ToArray());
                fillObjects(current.objectsId ?? new List<long>());
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            newPlan();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // The checks run in order and stop at the first failure, before anything is sent.
            if (routeComboBox.SelectedIndex < 0)
            {
                MessageBox.Show("Не выбран маршрут", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Only dates are compared, so a plan that starts and stops on the same day passes.
            if (startDateTimePicker.Value.Date > stopDateTimePicker.Value.Date)
            {
                MessageBox.Show("Начало действия позже конца", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // A plan without vehicles is dropped by the server when plans are listed.
            if (objectsCheckedListBox.CheckedItems.Count == 0)
            {
                MessageBox.Show("Не выбран транспорт", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            List<DateTime> flights = parseFlights(flightsTextBox.Text);
            if (flights == null)
            {
                MessageBox.Show("Рейсы задаются временем отправления ЧЧ:ММ через запятую", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            fmTransportationsClass t = current ?? new fmTransportationsClass();
            t.id_route = routes[routeComboBox.SelectedIndex].uid;
            t.rate = rateTextBox.Text;
            t.start_time = startDateTimePicker.Value.Date.ToString(periodFormat);
            // stop_time is the last minute of the stop day: a stop date of the 10th becomes the
            // 10th at 23:59, so the period covers that whole day.
            t.stop_time = stopDateTimePicker.Value.Date.AddDays(1).AddMinutes(-1).ToString(periodFormat);
            t.flights = new List<DateTime>();
            // Flights are sent in UTC.
            foreach (DateTime f in flights) t.flights.Add(f.ToUniversalTime());
            t.objectsId = new List<long>();
            foreach (object o in objectsCheckedListBox.CheckedItems) t.objectsId.Add(((fmObject)o).Uid);
            try
            {
                // A vehicle may serve only one plan at a time: the server lists the vehicles free
                // in the plan's period.
                List<long> free = Client.getTranspObjDate(MainForm.Login, t);
                // The first checked vehicle missing from the free list stops the save and is named
                // in the warning.
                foreach (long id in t.objectsId)
                    if (!free.Contains(id))
                    {
                        MessageBox.Show("Транспорт '" + objects.Find(o => o.Uid == id).Name + "' уже занят в этот период", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                // A non-null string from the server is its error text; null means success.
                string err = current == null ? Client.saveTransp(MainForm.Login, t) : Client.updateTransp(MainForm.Login, t);
                if (err != null)
                {
                    MessageBox.Show("Ошибка сохранения плана:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Reload then reset, so the grid shows the change and the editor is back to a new
                // plan.
                loadPlans();
                newPlan();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Acts on the grid's current row, not on the plan loaded in the editor.
            if (plansDataGridView.CurrentRow == null) return;
            if (MessageBox.Show("Удалить план перевозок?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                string err = Client.delTransp(MainForm.Login, Convert.ToInt64(plansDataGridView.CurrentRow.Cells["uid"].Value));
                if (err != null)
                {
                    MessageBox.Show("Ошибка удаления плана:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                loadPlans();
                newPlan();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
    }
}
