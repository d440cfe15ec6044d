/*
 * Editor for the list of agro implements, each shown as a grid row whose Tag holds the item. The
 * list passed to the constructor is kept, not copied, so saves and deletes that succeed on the
 * server also change the caller's list. The field current decides the save path: null means the
 * boxes describe a new item to create, and otherwise they edit the selected one. After every
 * successful save or delete the grid is rebuilt and the editor is reset to a blank new item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Agro implements (tiles): name, RFID tag and working width; created, changed and deleted on
    /// the server.
    /// </summary>
    public partial class fmAllAgroTailsForm : Form
    {
        private fmServer Client;
        private List<fmAgroTailClass> tiles;
        /// <summary>
        /// Item being edited; set by selecting a row and cleared by newTile.
        /// </summary>
        private fmAgroTailClass current = null;

        public fmAllAgroTailsForm(fmServer client, List<fmAgroTailClass> tails)
        {
            InitializeComponent();
            Client = client;
            tiles = tails ?? new List<fmAgroTailClass>();
        }

        private void fmAllAgroTailsForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            fillGrid();
            // Resetting after filling leaves the editor empty and in create mode even if filling
            // the grid selected a row.
            newTile();
        }

        private void fillGrid()
        {
            tilesDataGridView.Rows.Clear();
            foreach (fmAgroTailClass t in tiles)
            {
                int i = tilesDataGridView.Rows.Add(t.name, t.rfid, t.width);
                tilesDataGridView.Rows[i].Tag = t;
            }
        }

        private void newTile()
        {
            current = null;
            nameTextBox.Text = "";
            rfidTextBox.Text = "";
            widthTextBox.Text = "";
        }

        private void tilesDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Rows get their item after they are added, so a just-added row has no Tag yet.
            if (tilesDataGridView.CurrentRow == null || tilesDataGridView.CurrentRow.Tag == null) return;
            current = (fmAgroTailClass)tilesDataGridView.CurrentRow.Tag;
            nameTextBox.Text = current.name;
            rfidTextBox.Text = current.rfid.ToString();
            widthTextBox.Text = current.width.ToString();
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            // Selection is cleared first and the boxes are reset afterwards, so anything the
            // selection handler loaded is overwritten.
            tilesDataGridView.ClearSelection();
            newTile();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            long rfid;
            double width;
            if (nameTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задано название механизма", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!long.TryParse(rfidTextBox.Text.Trim(), out rfid))
            {
                MessageBox.Show("RFID должен быть числом", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Width accepts a comma or a point, so "2,5" gives 2.5; zero and negative widths are
            // refused.
            if (!double.TryParse(widthTextBox.Text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out width) || width <= 0)
            {
                MessageBox.Show("Ширина захвата должна быть положительным числом", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                fmAgroTailClass t = current ?? new fmAgroTailClass();
                t.name = nameTextBox.Text.Trim();
                t.rfid = rfid;
                t.width = width;
                // Create passes the item by ref, so the instance added to the list below is
                // whatever the server call leaves in t. A non-null string from either call is an
                // error message.
                string err = current == null ? Client.createAgroTile(MainForm.Login, ref t) : Client.updateAgroTile(MainForm.Login, t);
                if (err != null)
                {
                    MessageBox.Show("Ошибка сохранения механизма:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Only a newly created item is added; an edited one is already in the list and was
                // changed in place.
                if (current == null) tiles.Add(t);
                fillGrid();
                newTile();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (tilesDataGridView.CurrentRow == null) return;
            // Deletion targets the grid's current row rather than the field current.
            fmAgroTailClass t = (fmAgroTailClass)tilesDataGridView.CurrentRow.Tag;
            if (MessageBox.Show("Удалить механизм '" + t.name + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                string err = Client.deleteAgroTile(MainForm.Login, t);
                if (err != null)
                {
                    MessageBox.Show("Ошибка удаления механизма:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The item is dropped from the local list only after the server reports no error.
                tiles.Remove(t);
                fillGrid();
                newTile();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
    }
}
