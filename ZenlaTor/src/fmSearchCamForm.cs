/*
 * Lists the cameras of every group, filtered by the text box on each keystroke. Opening a camera
 * centres the main window's current map on it when a map is open, and shows a new video form owned
 * by the main window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Picks a camera from camera groups by name or location text; the chosen camera is centred
    /// on the map and its video opens.
    /// </summary>
    public partial class fmSearchCamForm : Form
    {
        private List<fmCamGroup> groups;
        private MainForm main;

        public fmSearchCamForm(List<fmCamGroup> camGroups, MainForm mainForm)
        {
            InitializeComponent();
            groups = camGroups ?? new List<fmCamGroup>();
            main = mainForm;
        }

        private void fmSearchCamForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            fillList();
        }

        private void fillList()
        {
            // Trimmed, lowercased substring match on name or location; empty text lists every
            // camera, and a null name or location counts as empty.
            string t = searchTextBox.Text.Trim().ToLower();
            camsListBox.Items.Clear();
            foreach (fmCamGroup g in groups)
                foreach (fmCam c in g.cams)
                    if (t == "" || (c.name ?? "").ToLower().Contains(t) || (c.location ?? "").ToLower().Contains(t))
                        camsListBox.Items.Add(c);
        }

        private void searchTextBox_TextChanged(object sender, EventArgs e)
        {
            fillList();
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            fmCam c = camsListBox.SelectedItem as fmCam;
            if (c == null) return;
            try
            {
                Form map = main.getCurrentMap();
                // With no map open, the video still opens.
                if (map != null) MapsPattern.SetMapCenter(map, c.lat, c.lon);
                fmTelriNixActiveXForm f = new fmTelriNixActiveXForm(c);
                f.Show(main);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void camsListBox_DoubleClick(object sender, EventArgs e)
        {
            // Double-click does the same as the button.
            openButton_Click(sender, e);
        }
    }
}
