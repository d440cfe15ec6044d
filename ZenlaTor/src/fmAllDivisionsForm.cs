using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Divisions (departments) that objects belong to: name and a 16x16 icon; created, changed and
    /// deleted on the server. The list passed in is the client's own and is kept up to date.
    /// </summary>
    public partial class fmAllDivisionsForm : Form
    {
        private fmServer Client;
        private List<fmObjectDivision> divisions;
        private MainForm main;
        private fmObjectDivision current = null;

        public fmAllDivisionsForm(ref fmServer client, List<fmObjectDivision> allDivisions, MainForm mainForm)
        {
            InitializeComponent();
            Client = client;
            divisions = allDivisions ?? new List<fmObjectDivision>();
            main = mainForm;
        }

        private void fmAllDivisionsForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            fillGrid();
            newDivision();
        }

        private void fillGrid()
        {
            divisionsDataGridView.Rows.Clear();
            foreach (fmObjectDivision d in divisions)
            {
                // uid 0 is the server's "no division" entry, not a division to edit.
                if (d.uid == 0) continue;
                int i = divisionsDataGridView.Rows.Add(d.icon, d.name);
                divisionsDataGridView.Rows[i].Tag = d;
            }
        }

        private void newDivision()
        {
            current = null;
            nameTextBox.Text = "";
            iconPictureBox.Image = null;
        }

        private void divisionsDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            current = (fmObjectDivision)divisionsDataGridView.Rows[e.RowIndex].Tag;
            nameTextBox.Text = current.name;
            iconPictureBox.Image = current.icon;
        }

        private void iconButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Изображения (*.bmp;*.png;*.ico)|*.bmp;*.png;*.ico|Все файлы (*.*)|*.*";
            if (dlg.ShowDialog(this) != DialogResult.OK) return;
            try
            {
                using (Image img = Image.FromFile(dlg.FileName))
                    iconPictureBox.Image = new Bitmap(img, 16, 16);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не удалось загрузить изображение:\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            newDivision();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (nameTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задано название подразделения", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                fmObjectDivision d = current ?? new fmObjectDivision();
                d.name = nameTextBox.Text.Trim();
                d.icon = iconPictureBox.Image;
                string err = current == null ? Client.createDivision(MainForm.Login, ref d) : Client.updateDivision(MainForm.Login, d);
                if (err != null)
                {
                    MessageBox.Show("Ошибка сохранения подразделения:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (current == null) divisions.Add(d);
                fillGrid();
                newDivision();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (current == null) return;
            if (MessageBox.Show("Удалить подразделение '" + current.name + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                string err = Client.deleteDivision(MainForm.Login, current);
                if (err != null)
                {
                    MessageBox.Show("Ошибка удаления подразделения:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                divisions.Remove(current);
                fillGrid();
                newDivision();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }
    }
}
