using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Finds objects whose name, state number, VIN or description contains the entered text; the
    /// chosen object is centred on the open map at its last known position.
    /// </summary>
    public partial class fmSearchObjectForm : Form
    {
        private fmObjectGroupsGroup allGroups;
        private MainForm main;

        public fmSearchObjectForm(fmObjectGroupsGroup AllGroups, MainForm mainForm)
        {
            InitializeComponent();
            allGroups = AllGroups;
            main = mainForm;
        }

        private void fmSearchObjectForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
        }

        /// <summary>
        /// Objects of all groups matching text (case-insensitive) in name, state number, VIN or
        /// description.
        /// </summary>
        public static List<fmObject> findObjects(fmObjectGroupsGroup groups, string text)
        {
            List<fmObject> found = new List<fmObject>();
            string t = (text ?? "").Trim().ToLower();
            if (t == "" || groups == null) return found;
            foreach (fmObjectGroup g in groups.Groups)
                foreach (fmObject o in g.fmObjects)
                    if ((o.Name ?? "").ToLower().Contains(t) || (o.StateNumber ?? "").ToLower().Contains(t) ||
                        (o.VIN ?? "").ToLower().Contains(t) || (o.Description ?? "").ToLower().Contains(t))
                        found.Add(o);
            return found;
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            resultListBox.Items.Clear();
            foreach (fmObject o in findObjects(allGroups, searchTextBox.Text))
                resultListBox.Items.Add(o);
            if (resultListBox.Items.Count == 0) resultListBox.Items.Add("Ничего не найдено");
        }

        private void showButton_Click(object sender, EventArgs e)
        {
            fmObject o = resultListBox.SelectedItem as fmObject;
            if (o == null) return;
            if (o.Lat == 0 && o.Lon == 0)
            {
                MessageBox.Show("Нет координат объекта", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            MapsPattern.SetMapCenter(main.getCurrentMap(), o.Lat, o.Lon);
        }

        private void resultListBox_DoubleClick(object sender, EventArgs e)
        {
            showButton_Click(sender, e);
        }
    }
}
