/*
 * Shows driver-to-route assignments from one list that starts as the list passed in and is
 * replaced by a server reload when Refresh is pressed. Each change (reload, adding through
 * fmCreateRegDriverForm, deleting) edits that list first and then rebuilds the whole grid from it
 * through fillGrid. fillGrid stores each assignment object in its row's Tag, and the delete
 * handler reads it back from there. The route and driver lists serve only as name lookups and as
 * input to the creation dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Journal of drivers assigned to routes for a period (loadAllRegDrivers). New assignments are
    /// made in fmCreateRegDriverForm; an assignment can be deleted. Times are shown in local time.
    /// </summary>
    public partial class fmDriverRegJournalForm : Form
    {
        private List<fmDriverRegClass> regDrivers;
        private fmServer Client;
        private List<fmRouteClass> routes;
        private List<fmDriver> drivers;

        public fmDriverRegJournalForm(List<fmDriverRegClass> dr, fmServer client, List<fmRouteClass> allRoutes, List<fmDriver> allDrivers)
        {
            InitializeComponent();
            // Null arguments become empty lists, so fillGrid's loop and Find lookups do not throw.
            regDrivers = dr ?? new List<fmDriverRegClass>();
            Client = client;
            routes = allRoutes ?? new List<fmRouteClass>();
            drivers = allDrivers ?? new List<fmDriver>();
        }

        private void fmDriverRegJournalForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            sinceDateTimePicker.Value = DateTime.Today;
            toDateTimePicker.Value = DateTime.Today;
            fillGrid();
        }

        private void fillGrid()
        {
            regDataGridView.Rows.Clear();
            foreach (fmDriverRegClass r in regDrivers)
            {
                // The driver attached to the assignment wins; otherwise it is looked up by uid,
                // and if neither exists the grid shows the bare uid.
                fmDriver d = r.driver ?? drivers.Find(x => x.uid == r.driverUid);
                fmRouteClass rt = r.route ?? routes.Find(x => x.uid == r.routeUid);
                int i = regDataGridView.Rows.Add(d == null ? r.driverUid.ToString() : d.fio,
                    rt == null ? r.routeUid.ToString() : rt.name, r.start.ToLocalTime(), r.stop.ToLocalTime());
                // The row keeps the assignment instance itself, so deleteButton_Click can send it
                // to the server and remove it from regDrivers.
                regDataGridView.Rows[i].Tag = r;
            }
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            try
            {
                DateTime sd = sinceDateTimePicker.Value.Date.ToUniversalTime();
                // Covers whole local days: with both pickers on the same day the range runs from
                // 00:00:00 to 23:59:59 of that day before conversion to UTC.
                DateTime ed = toDateTimePicker.Value.Date.AddDays(1).AddSeconds(-1).ToUniversalTime();
                // The list is replaced, so an assignment added earlier is kept only if the server
                // returns it for this range.
                regDrivers = Client.loadAllRegDrivers(MainForm.Login, sd, ed);
                fillGrid();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            fmCreateRegDriverForm f = new fmCreateRegDriverForm(regDrivers, Client, routes, drivers);
            // The list changes only after OK and only when the dialog produced an assignment.
            if (f.ShowDialog(this) == DialogResult.OK && f.regDrv != null)
            {
                regDrivers.Add(f.regDrv);
                fillGrid();
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (regDataGridView.CurrentRow == null) return;
            if (MessageBox.Show("Удалить назначение?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            // Every row comes from fillGrid, which always sets Tag, so the cast finds an
            // assignment.
            fmDriverRegClass r = (fmDriverRegClass)regDataGridView.CurrentRow.Tag;
            try
            {
                // A null result means success; any other result is an error text, and the list and
                // grid are then left unchanged.
                string err = Client.deleteRegDriver(MainForm.Login, r);
                if (err != null)
                {
                    MessageBox.Show("Ошибка удаления:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                regDrivers.Remove(r);
                fillGrid();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
    }
}
