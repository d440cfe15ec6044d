/*
 * Shows and edits a per-date list of implement attachments to objects. Load flattens every group's
 * objects into both the objects list and objectComboBox in the same order, so a combo index is
 * also a list index, then fills the grid. Refresh replaces the records with the server's list for
 * the chosen range. Add and delete call the server first and change the local list only when no
 * error message comes back, then rebuild the grid from that list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Journal of implements (tiles) attached to objects per day (loadAllRegTiles): add an
    /// attachment of an implement to an object on a date, or delete one. An object has one
    /// implement per day.
    /// </summary>
    public partial class fmRegTilesJournalForm : Form
    {
        private List<fmRegAgroTile> regTiles;
        private fmServer Client;
        private fmObjectGroupsGroup allGroups;
        private List<fmAgroTailClass> tiles;
        /// <summary>
        /// Created here because Load only appends to it; its order matches objectComboBox items, so
        /// SelectedIndex indexes this list directly.
        /// </summary>
        private List<fmObject> objects = new List<fmObject>();

        public fmRegTilesJournalForm(List<fmRegAgroTile> regTails, fmServer client, fmObjectGroupsGroup AllGroups, List<fmAgroTailClass> tails)
        {
            InitializeComponent();
            // Null lists become empty ones, so fillGrid can enumerate and the add handler can
            // append without null checks.
            regTiles = regTails ?? new List<fmRegAgroTile>();
            Client = client;
            allGroups = AllGroups;
            tiles = tails ?? new List<fmAgroTailClass>();
        }

        private void fmRegTilesJournalForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            // Without groups no objects are listed; records still appear, but with the raw object
            // id in place of a name.
            if (allGroups != null)
                foreach (fmObjectGroup g in allGroups.Groups)
                    foreach (fmObject o in g.fmObjects)
                    {
                        objects.Add(o);
                        objectComboBox.Items.Add(o);
                    }
            // Added in list order, so tileComboBox.SelectedIndex indexes tiles in addButton_Click.
            tileComboBox.Items.AddRange(tiles.ToArray());
            // All three pickers start at today, so a Refresh with no changes asks for today only.
            sinceDateTimePicker.Value = DateTime.Today;
            toDateTimePicker.Value = DateTime.Today;
            dateTimePicker.Value = DateTime.Today;
            fillGrid();
        }

        private void fillGrid()
        {
            // The grid is rebuilt from regTiles each time; each row keeps its record in Tag, which
            // deleteButton_Click reads back.
            regDataGridView.Rows.Clear();
            foreach (fmRegAgroTile r in regTiles)
            {
                fmObject o = objects.Find(x => x.Uid == r.objId);
                fmAgroTailClass t = fmAgroTailClass.getTile(tiles, r.tileId);
                // An unknown object or implement falls back to its id as text; e.g. a record with
                // objId 42 that is not among the loaded objects shows "42".
                int i = regDataGridView.Rows.Add(r.date.ToShortDateString(), o == null ? r.objId.ToString() : o.Name, t == null ? r.tileId.ToString() : t.name);
                regDataGridView.Rows[i].Tag = r;
            }
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            try
            {
                // .Date drops the time of day, so whole days are asked for; the result replaces
                // the local list outright, locally added records included. On an exception the
                // list and grid stay as they were.
                regTiles = Client.loadAllRegTiles(MainForm.Login, sinceDateTimePicker.Value.Date, toDateTimePicker.Value.Date);
                fillGrid();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            if (objectComboBox.SelectedIndex < 0 || tileComboBox.SelectedIndex < 0)
            {
                MessageBox.Show("Не выбраны объект и механизм", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            fmRegAgroTile r = new fmRegAgroTile();
            // Combo indexes are used straight on objects and tiles, which depends on the matching
            // fill order in Load.
            r.objId = objects[objectComboBox.SelectedIndex].Uid;
            r.tileId = tiles[tileComboBox.SelectedIndex].uid;
            r.date = dateTimePicker.Value.Date;
            // Checked locally against regTiles before any server call; a false result stops the
            // add.
            if (!r.checkTile(regTiles))
            {
                MessageBox.Show("На эту дату к объекту уже прикреплен механизм", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // Passed by ref, so the call can hand back a different record object; that one is
                // what gets added locally and later sent to deleteRegTile.
                string err = Client.createRegTile(MainForm.Login, ref r);
                // A non-null string is the server's error text; the local list is left untouched.
                if (err != null)
                {
                    MessageBox.Show("Ошибка сохранения:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                regTiles.Add(r);
                fillGrid();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (regDataGridView.CurrentRow == null) return;
            // Every row gets its record in Tag in fillGrid.
            fmRegAgroTile r = (fmRegAgroTile)regDataGridView.CurrentRow.Tag;
            if (MessageBox.Show("Удалить запись?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                string err = Client.deleteRegTile(MainForm.Login, r);
                if (err != null)
                {
                    MessageBox.Show("Ошибка удаления:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Removes by reference, which works because the row's Tag is the same instance
                // held in regTiles.
                regTiles.Remove(r);
                fillGrid();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
    }
}
