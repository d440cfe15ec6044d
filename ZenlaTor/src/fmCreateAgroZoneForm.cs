/*
 * The boundary is an ordered list of points. It is shown in the list box and mirrored on the map
 * by a draft zone, which fillPoints erases and redraws after every change. The constructor
 * subscribes to the mouse event of whichever of the four map form types map is, and FormClosed
 * unsubscribes the same handlers. Each handler turns a Ctrl+click into latitude and longitude and
 * calls addPoint. Save requires a name, a group and at least three points, then updates or creates
 * the zone on the server, notifies the parent list and paints the saved zone in place of the
 * draft. Closing without OK erases the draft and, when editing, repaints the original zone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using FM_Library;
using MapWinGeoProc;

namespace ZenlaTor
{
    /// <summary>
    /// Agro zone (field) editor: name, group, culture and the boundary. Boundary points are added
    /// with Ctrl+click on the map or read from a .grn file (fmImportZonesFromGrn); the draft is
    /// drawn on the map. A zone set in zone with isEdit is updated, otherwise created; with
    /// isImport the zone comes with its points already set.
    /// </summary>
    public partial class fmCreateAgroZoneForm : Form
    {
        private fmServer Client;
        private Form map;
        private fmAllAgroZonesForm parentForm;
        /// <summary>
        /// Added to groupComboBox in the same order, so a combo index is also an index into this
        /// list, both at Load and at save.
        /// </summary>
        private List<fmAgroZoneGroupClass> groups;
        /// <summary>
        /// Added to cultureComboBox in the same order, so FindIndex here gives the matching combo
        /// index.
        /// </summary>
        private List<fmAgroCulture> cultures;

        public fmAgroZone zone = null;
        public bool isEdit = false;
        public bool isImport = false;

        /// <summary>
        /// The working boundary, in drawing order. The list box mirrors it line for line, so a
        /// selected index in the list box is also an index here.
        /// </summary>
        private List<fmAgroZonePoint> points = new List<fmAgroZonePoint>();
        // The draft drawn on the map while the boundary is edited.
        private fmAgroZone draft = new fmAgroZone();

        public fmCreateAgroZoneForm(fmServer client, Form mapForm, fmAllAgroZonesForm parent, List<fmAgroZoneGroupClass> agroGroups, List<fmAgroCulture> cult)
        {
            InitializeComponent();
            Client = client;
            map = mapForm;
            parentForm = parent;
            // Null lists become empty ones, so Load and FindIndex need no null checks.
            groups = agroGroups ?? new List<fmAgroZoneGroupClass>();
            cultures = cult ?? new List<fmAgroCulture>();

            // Ctrl+click on the map adds a boundary point, as in the other map editors.
            if (map != null)
            {
                if (map.GetType() == typeof(WinGISForm)) ((WinGISForm)map).MainMap.MouseUpEvent += new AxMapWinGIS._DMapEvents_MouseUpEventHandler(OnMouseUp);
                if (map.GetType() == typeof(IngitForm)) ((IngitForm)map).MainMap.MouseAction += new AxGWXLib._IGWControlEvents_MouseActionEventHandler(OnMouseUp);
                if (map.GetType() == typeof(GMForm)) ((GMForm)map).MainMap.MouseUp += new MouseEventHandler(OnMouseUp);
                if (map.GetType() == typeof(GMO_Form)) ((GMO_Form)map).MouseUp += new MouseEventHandler(OnMouseUpGMO);
            }
        }

        private void fmCreateAgroZoneForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            foreach (fmAgroZoneGroupClass g in groups) groupComboBox.Items.Add(g);
            cultureComboBox.Items.AddRange(cultures.ToArray());
            if (groupComboBox.Items.Count > 0) groupComboBox.SelectedIndex = 0;
            if (zone != null)
            {
                Text = isEdit ? "Участок: " + zone.Name : "Новый участок";
                nameTextBox.Text = zone.Name;
                // FindIndex returns -1 when the zone's group is not in the list. Setting -1 clears
                // the selection, and save then refuses until a group is chosen.
                groupComboBox.SelectedIndex = groups.FindIndex(g => g.Uid == zone.zoneGroupUid);
                if (zone.culture != null)
                    cultureComboBox.SelectedIndex = cultures.FindIndex(c => c.uid == zone.culture.uid);
                // The points are copied, so deleting a point does not change zone.Points before a
                // successful save.
                if (zone.Points != null) points = new List<fmAgroZonePoint>(zone.Points);
                draft.Uid = zone.Uid;
                // The zone itself is on the map already; the draft takes its place while editing.
                if (isEdit) MapsPattern.closeAgroZone(map, zone);
            }
            fillPoints();
        }

        private void addPoint(double lat, double lon)
        {
            fmAgroZonePoint p = new fmAgroZonePoint();
            p.Lat = lat;
            p.Lon = lon;
            // Numbered from the list length after adding, e.g. the third point added to an empty
            // list gets 3.
            p.Uid = points.Count + 1;
            points.Add(p);
            fillPoints();
        }

        private void fillPoints()
        {
            pointsListBox.Items.Clear();
            foreach (fmAgroZonePoint p in points)
                pointsListBox.Items.Add(p.Lat.ToString("0.000000", CultureInfo.InvariantCulture) + "; " + p.Lon.ToString("0.000000", CultureInfo.InvariantCulture));
            // The previous draft is erased first so that each change shows only one outline.
            MapsPattern.closeAgroZone(map, draft);
            draft.Name = nameTextBox.Text;
            // The draft shares the points list itself, not a copy.
            draft.Points = points;
            draft.culture = cultureComboBox.SelectedItem as fmAgroCulture;
            // With zero or one point the draft is only erased and nothing is drawn.
            if (points.Count > 1) MapsPattern.paintAgroZone(map, draft);
        }

        private void OnMouseUp(object sender, AxMapWinGIS._DMapEvents_MouseUpEvent e)
        {
            try
            {
                // A shift state of exactly 2 means Ctrl alone in the ActiveX shift mask; any other
                // state, Ctrl+Shift included, adds no point.
                if (e.shift != 2) return;
                double x = 0, y = 0;
                ((WinGISForm)map).MainMap.PixelToProj(e.x, e.y, ref x, ref y);
                MapWinGIS.Shapefile shpf = (MapWinGIS.Shapefile)((WinGISForm)map).MainMap.get_GetObject(((WinGISForm)map).MainMap.get_LayerHandle(0));
                // When layer 0 carries a projection, the point is reprojected to WGS84
                // longitude/latitude, so x becomes longitude and y latitude.
                if (shpf != null && shpf.Projection != null)
                    SpatialReference.ProjectPoint(ref x, ref y, shpf.Projection, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");
                // Latitude first, as addPoint expects, hence y before x.
                addPoint(y, x);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        private void OnMouseUp(object sender, AxGWXLib._IGWControlEvents_MouseActionEvent e)
        {
            try
            {
                // Only a left-button press with Ctrl as the only modifier adds a point.
                if (e.action == GWXLib.tagGWX_MouseAction.GWX_LButtonDown && Control.ModifierKeys == Keys.Control)
                {
                    double x = 0, y = 0;
                    ((IngitForm)map).MainMap.Dev2Geo(e.x, e.y, out x, out y);
                    addPoint(x, y);
                }
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            // The exact Keys.Control check rejects Ctrl+Shift and Ctrl+Alt clicks.
            if (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.Control)
                addPoint(((GMForm)map).MainMap.YToGeo(e.Y), ((GMForm)map).MainMap.XToGeo(e.X));
        }

        private void OnMouseUpGMO(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.Control)
                addPoint(((GMO_Form)map).YToGeo(e.Y), ((GMO_Form)map).XToGeo(e.X));
        }

        private void delPointButton_Click(object sender, EventArgs e)
        {
            if (pointsListBox.SelectedIndex < 0) return;
            // Valid because fillPoints lists the points in list order.
            points.RemoveAt(pointsListBox.SelectedIndex);
            fillPoints();
        }

        private void clearButton_Click(object sender, EventArgs e)
        {
            // A new list replaces the old one; fillPoints then hands it to the draft.
            points = new List<fmAgroZonePoint>();
            fillPoints();
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Границы участков (*.grn)|*.grn|Все файлы (*.*)|*.*";
            if (dlg.ShowDialog(this) != DialogResult.OK) return;
            List<double> lats, lons;
            // A null result means success, with lats and lons filled in parallel, one entry per
            // point.
            string err = fmImportZonesFromGrn.import(dlg.FileName, out lats, out lons);
            if (err != null)
            {
                MessageBox.Show("Ошибка чтения файла:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The imported file replaces the current boundary. Each addPoint redraws the draft, so
            // an import of n points redraws it n times.
            points = new List<fmAgroZonePoint>();
            for (int i = 0; i < lats.Count; i++) addPoint(lats[i], lons[i]);
            // An empty name takes the file name without its extension, e.g. field7.grn gives
            // field7.
            if (nameTextBox.Text.Trim() == "") nameTextBox.Text = System.IO.Path.GetFileNameWithoutExtension(dlg.FileName);
            // Centres the map on the first imported point so the boundary is in view.
            if (points.Count > 0) MapsPattern.SetMapCenter(map, points[0].Lat, points[0].Lon);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (nameTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задано имя участка", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // This also catches an edited zone whose group was not found at Load.
            if (groupComboBox.SelectedIndex < 0)
            {
                MessageBox.Show("Не выбрана группа участков", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (points.Count < 3)
            {
                MessageBox.Show("Участок должен иметь не менее трех точек", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // When editing, the caller's zone object is changed in place, even if the server
                // then reports an error.
                fmAgroZone z = zone ?? new fmAgroZone();
                // Zones are listed to the users of their owner's company, so a new zone belongs to
                // the user's group.
                if (!isEdit && z.UserGroupId == 0) z.UserGroupId = MainForm.CurrentUser.GroupId;
                z.Name = nameTextBox.Text.Trim();
                z.zoneGroupUid = groups[groupComboBox.SelectedIndex].Uid;
                z.culture = cultureComboBox.SelectedItem as fmAgroCulture;
                z.Points = points;
                // Stamped with local time.
                z.lastUpdateTime = DateTime.Now;
                // saveAgroZone takes z by ref, so the zone kept afterwards is the one the server
                // returned.
                string err = isEdit ? Client.updateAgroZone(MainForm.Login, z) : Client.saveAgroZone(MainForm.Login, ref z);
                if (err != null)
                {
                    MessageBox.Show("Ошибка сохранения участка:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The parent list is told about the saved zone: an edit replaces its entry and a
                // new zone is added.
                zone = z;
                if (parentForm != null)
                {
                    if (isEdit) parentForm.updateAgroZone(z);
                    else parentForm.addAgroZone(z);
                }
                // The saved zone replaces the draft on the map. DialogResult OK then stops
                // FormClosed from erasing it.
                MapsPattern.closeAgroZone(map, draft);
                MapsPattern.paintAgroZone(map, z);
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void fmCreateAgroZoneForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (map == null) return;
            // Removing a new delegate for the same method and target unsubscribes the handler
            // added in the constructor, because delegates compare by target and method.
            if (map.GetType() == typeof(WinGISForm)) ((WinGISForm)map).MainMap.MouseUpEvent -= new AxMapWinGIS._DMapEvents_MouseUpEventHandler(OnMouseUp);
            if (map.GetType() == typeof(IngitForm)) ((IngitForm)map).MainMap.MouseAction -= new AxGWXLib._IGWControlEvents_MouseActionEventHandler(OnMouseUp);
            if (map.GetType() == typeof(GMForm)) ((GMForm)map).MainMap.MouseUp -= new MouseEventHandler(OnMouseUp);
            if (map.GetType() == typeof(GMO_Form)) ((GMO_Form)map).MouseUp -= new MouseEventHandler(OnMouseUpGMO);
            // Any close other than a successful save, including the Close button, lands here.
            if (DialogResult != DialogResult.OK)
            {
                MapsPattern.closeAgroZone(map, draft);
                // An edited zone that was not saved is drawn again as it was.
                if (isEdit && zone != null) MapsPattern.paintAgroZone(map, zone);
            }
        }
    }
}
