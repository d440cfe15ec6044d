/*
 * On Load the form fetches object groups and routes once, then the carrier list, and starts with a
 * blank editor. The field current sets the mode: null means saveButton creates through
 * saveCarrier, otherwise it updates through updateCarrier. Double-clicking a grid row fetches that
 * carrier by its hidden uid and fills the editor. A successful save or delete reloads the grid and
 * resets the editor to a blank carrier. Exceptions go to MainForm.OnError, and error strings
 * returned by the server are shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Carriers: the list from getAllCarrier and an editor of the chosen carrier (name, phone,
    /// description, its vehicles and routes). A vehicle belongs to one carrier, so only vehicles
    /// without a carrier and the carrier's own are offered.
    /// </summary>
    public partial class fmCarrierForm : Form
    {
        private fmServer Client;
        /// <summary>
        /// The carrier loaded from the grid. Null puts the editor in create mode, so the next save
        /// calls saveCarrier instead of updateCarrier.
        /// </summary>
        private fmCarrierClass current = null;
        private fmObjectGroupsGroup groups = null;
        /// <summary>
        /// Kept in the same order as the routesCheckedListBox items, so index i names the same
        /// route in both; the double-click handler relies on this when it checks items by index.
        /// </summary>
        private List<fmRouteClass> routes = new List<fmRouteClass>();

        public fmCarrierForm(ref fmServer client)
        {
            InitializeComponent();
            Client = client;
        }

        private void fmCarrierForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            try
            {
                // If this call throws, groups may stay null, and fillObjects then lists no
                // vehicles.
                Client.getAllObjectGroup(MainForm.Login, out groups);
                routes = Client.getRoutes(MainForm.Login);
                foreach (fmRouteClass r in routes)
                    routesCheckedListBox.Items.Add(r);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            // These run even when the lookups above failed, so the grid and a blank editor still
            // appear.
            loadCarriers();
            newCarrier();
        }

        private void loadCarriers()
        {
            try
            {
                carriersDataGridView.DataSource = Client.getAllCarrier(MainForm.Login);
                // The uid column is only hidden; it stays in the data, where the double-click and
                // delete handlers read it.
                if (carriersDataGridView.Columns.Contains("uid")) carriersDataGridView.Columns["uid"].Visible = false;
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Vehicles without a carrier plus those of the carrier uid (unchecked and checked).
        /// </summary>
        private void fillObjects(long carrierUid)
        {
            objectsCheckedListBox.Items.Clear();
            if (groups == null) return;
            // Passing 0 asks for vehicles with no carrier, and passing a carrier uid asks for that
            // carrier's vehicles. A new carrier (uid 0) skips the second call and gets an empty
            // list.
            List<long> free = Client.getFreeObjects(MainForm.Login, 0);
            List<long> own = carrierUid != 0 ? Client.getFreeObjects(MainForm.Login, carrierUid) : new List<long>();
            // Walks the vehicles in group order. A vehicle in own is added checked, one only in
            // free is added unchecked, and one that belongs to another carrier is left out.
            foreach (fmObjectGroup g in groups.Groups)
                foreach (fmObject o in g.fmObjects)
                    if (own.Contains(o.Uid)) objectsCheckedListBox.Items.Add(o, true);
                    else if (free.Contains(o.Uid)) objectsCheckedListBox.Items.Add(o, false);
        }

        private void newCarrier()
        {
            // Clearing current makes the next save a create.
            current = null;
            nameTextBox.Text = "";
            phoneTextBox.Text = "";
            descriptionTextBox.Text = "";
            for (int i = 0; i < routesCheckedListBox.Items.Count; i++) routesCheckedListBox.SetItemChecked(i, false);
            fillObjects(0);
        }

        private void carriersDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the header row.
            if (e.RowIndex < 0) return;
            try
            {
                current = Client.getCarrier(MainForm.Login, Convert.ToInt64(carriersDataGridView.Rows[e.RowIndex].Cells["uid"].Value));
                if (current == null) return;
                nameTextBox.Text = current.name;
                phoneTextBox.Text = current.phone;
                descriptionTextBox.Text = current.description;
                // Checks route i only when its uid is among the carrier's routesId.
                for (int i = 0; i < routes.Count; i++)
                    routesCheckedListBox.SetItemChecked(i, current.routesId.Contains(routes[i].uid));
                fillObjects(current.uid);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            newCarrier();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (nameTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задано название перевозчика", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // When editing, the loaded object is reused, so its uid and any fields not shown here
            // go back to updateCarrier unchanged.
            fmCarrierClass c = current ?? new fmCarrierClass();
            c.name = nameTextBox.Text.Trim();
            c.phone = phoneTextBox.Text;
            c.description = descriptionTextBox.Text;
            // Both id lists are rebuilt from the checked items and replace whatever the server
            // sent.
            c.objectsId = new List<long>();
            foreach (object o in objectsCheckedListBox.CheckedItems) c.objectsId.Add(((fmObject)o).Uid);
            c.routesId = new List<long>();
            foreach (object r in routesCheckedListBox.CheckedItems) c.routesId.Add(((fmRouteClass)r).uid);
            try
            {
                // A null string means success; any other string is the server's error text.
                string err = current == null ? Client.saveCarrier(MainForm.Login, c) : Client.updateCarrier(MainForm.Login, c);
                if (err != null)
                {
                    MessageBox.Show("Ошибка сохранения перевозчика:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // On success the grid is reloaded and the editor is reset to a new carrier.
                loadCarriers();
                newCarrier();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Deletes the carrier in the grid's current row, which need not be the one loaded in
            // the editor.
            if (carriersDataGridView.CurrentRow == null) return;
            if (MessageBox.Show("Удалить перевозчика?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                string err = Client.delCarrier(MainForm.Login, Convert.ToInt64(carriersDataGridView.CurrentRow.Cells["uid"].Value));
                if (err != null)
                {
                    MessageBox.Show("Ошибка удаления перевозчика:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                loadCarriers();
                newCarrier();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
    }
}
