/*
 * Searches the objects of all groups in the one field set by MainForm.searchField, on the button
 * or Enter, since searchButton is the AcceptButton. findObjects does the matching and is public
 * static, so it needs no form; fieldText maps the enum to an object property. Results fill the
 * list box, and the chosen one centres the current map.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Finds objects whose field chosen by the main window's search button (name, state number, VIN,
    /// description...) contains the entered text; the chosen object is centred on the open map at its
    /// last known position.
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
        /// Objects of all groups matching text (case-insensitive) in the given field.
        /// </summary>
        public static List<fmObject> findObjects(fmObjectGroupsGroup groups, MainForm.searchFieldEnum field, string text)
        {
            List<fmObject> found = new List<fmObject>();
            string t = (text ?? "").Trim().ToLower();
            // Empty text or no groups gives an empty list rather than every object.
            if (t == "" || groups == null) return found;
            foreach (fmObjectGroup g in groups.Groups)
                foreach (fmObject o in g.fmObjects)
                    if ((fieldText(o, field) ?? "").ToLower().Contains(t))
                        found.Add(o);
            return found;
        }

        private static string fieldText(fmObject o, MainForm.searchFieldEnum field)
        {
            switch (field)
            {
                case MainForm.searchFieldEnum.SF_FIO: return o.FIO;
                case MainForm.searchFieldEnum.SF_StateNumber: return o.StateNumber;
                case MainForm.searchFieldEnum.SF_Phone: return o.Phone;
                case MainForm.searchFieldEnum.SF_IMEI: return o.IMEI;
                case MainForm.searchFieldEnum.SF_VIN: return o.VIN;
                case MainForm.searchFieldEnum.SF_Description: return o.Description;
                // Any other enum value searches by name.
                default: return o.Name;
            }
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            resultListBox.Items.Clear();
            foreach (fmObject o in findObjects(allGroups, main.searchField, searchTextBox.Text))
                resultListBox.Items.Add(o);
            // The placeholder is a string, not an fmObject, so the "as" cast in showButton_Click
            // makes it do nothing.
            if (resultListBox.Items.Count == 0) resultListBox.Items.Add("Ничего не найдено");
        }

        private void showButton_Click(object sender, EventArgs e)
        {
            fmObject o = resultListBox.SelectedItem as fmObject;
            if (o == null) return;
            // Latitude and longitude both 0 are taken as no known position.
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
