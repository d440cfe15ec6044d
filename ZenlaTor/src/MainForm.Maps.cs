using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using FM_Library;
using gisOverlay;

namespace ZenlaTor
{
    /// <summary>
    /// Map windows of the main window: reopening saved maps, the map menu and tool buttons, and
    /// the overlay events every map window hands to the main window.
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// Title of the GMO map window; LoadGMap opens that window for it.
        /// </summary>
        public const string GMOMapTitle = "GMO";

        /// <summary>
        /// Opens a map window by its title, as the map list saved in appl.cfg holds them: "GMO"
        /// opens the GMO map, a file name opens its file as MapsPattern.LoadMap does, and a bare
        /// title (a .gm map saved by its window title) opens title.gm from the program folder or
        /// its Maps folder; a .gm map whose file is gone opens with the gm.cfg settings.
        /// </summary>
        public void LoadGMap(string title)
        {
            try
            {
                if (string.IsNullOrEmpty(title)) return;
                if (title == GMOMapTitle)
                {
                    checkUserObjectsList(false);
                    GMO_Form gmo = new GMO_Form();
                    gmo.MdiParent = this;
                    gmo.Text = GMOMapTitle;
                    gmo.Show();
                    MapsPattern.PaintUserObjects(gmo, UserObjectsList);
                    return;
                }
                string path = title;
                if (Path.GetExtension(title) == "")
                {
                    path = title + ".gm";
                    string[] dirs = { Application.StartupPath, Path.Combine(Application.StartupPath, "Maps") };
                    foreach (string d in dirs)
                        if (File.Exists(Path.Combine(d, title + ".gm"))) { path = Path.Combine(d, title + ".gm"); break; }
                }
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.FileName = path;
                MapsPattern.LoadMap(this, dlg);
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        /// <summary>
        /// The "work online" mode: whether tile maps fetch missing tiles.
        /// </summary>
        public bool isMapsOnline()
        {
            return MainConfig == null || MainConfig.TCP.GMOnline;
        }

        /// <summary>
        /// A click on a camera or a TelriNix event drawn on a map's overlay opens it here.
        /// </summary>
        public void setCanvaEvents(gisCanva canva)
        {
            canva.OverlayCamPoint += canva_OverlayCamPoint;
            canva.OverlayTelriNixEvent += canva_OverlayTelriNixEvent;
        }

        #region Меню "Карта"

        private void LoadMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Карты (*.gm;*.chart;*.gem;*.fm2)|*.gm;*.chart;*.gem;*.fm2|Карты GM (*.gm)|*.gm|Карты ИНГИТ (*.chart;*.gem)|*.chart;*.gem|Карты WinGIS (*.fm2)|*.fm2";
            if (dlg.ShowDialog(this) != DialogResult.OK) return;
            MapsPattern.LoadMap(this, dlg);
            PaintObjectsOnMap();
        }

        private void LoadMaptoolStripButton_Click(object sender, EventArgs e)
        {
            LoadMapToolStripMenuItem_Click(sender, e);
        }

        private void newMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MapsPattern.LoadMap(this, null);
        }

        private void gmoMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LoadGMap(GMOMapTitle);
            PaintObjectsOnMap();
        }

        private void saveMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MapsPattern.SaveMap(this.ActiveMdiChild, false);
        }

        private void SaveMapAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MapsPattern.SaveMap(this.ActiveMdiChild, true);
        }

        private void layParamsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MapsPattern.LayersOptions(this.ActiveMdiChild);
        }

        private void showAllMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MapsPattern.ShowAllMap(this.ActiveMdiChild);
        }

        /// <summary>
        /// Switches fetching of missing tiles on or off for every open GM map; the mode is kept
        /// in appl.cfg.
        /// </summary>
        private void работатьOnLineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool online = !MainConfig.TCP.GMOnline;
            MainConfig.TCP.GMOnline = online;
            работатьOnLineToolStripMenuItem.Checked = online;
            работатьOnLineToolStripMenuItem1.Checked = online;
            foreach (Form f in MdiChildren)
                if (f.GetType() == typeof(GMForm))
                {
                    ((GMForm)f).MainMap.settings.isOnline = online;
                    ((GMForm)f).MainMap.Invalidate();
                }
        }

        #endregion

        #region Инструменты карты

        private void NonetoolStripButton_Click(object sender, EventArgs e)
        {
            UnCheckAllButton();
            NonetoolStripButton.Checked = true;
            MapsPattern.Select(this.ActiveMdiChild);
        }

        private void ZoomIntoolStripButton_Click(object sender, EventArgs e)
        {
            UnCheckAllButton();
            ZoomIntoolStripButton.Checked = true;
            telriNixZoomInButton.Checked = true;
            MapsPattern.ZoomIn(this.ActiveMdiChild);
        }

        private void ZoomOuttoolStripButton_Click(object sender, EventArgs e)
        {
            UnCheckAllButton();
            ZoomOuttoolStripButton.Checked = true;
            telriNixZoomOutButton.Checked = true;
            MapsPattern.ZoomOut(this.ActiveMdiChild);
        }

        /// <summary>
        /// Адрес по координатам: щелчок по карте показывает адрес точки.
        /// </summary>
        private void AddrrtoolStripButton_Click(object sender, EventArgs e)
        {
            UnCheckAllButton();
            AddrrtoolStripButton.Checked = true;
            MapsPattern.Address(this.ActiveMdiChild);
        }

        /// <summary>
        /// Линейка: Ctrl+щелчки по карте добавляют точки, окно показывает расстояние.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            Form map = this.ActiveMdiChild;
            if (map == null) return;
            if (map.GetType() != typeof(GMForm) && map.GetType() != typeof(WinGISForm) && map.GetType() != typeof(IngitForm)) return;
            UnCheckAllButton();
            DistanceDimentionForm ddf = new DistanceDimentionForm(map);
            ddf.Show(this);
        }

        /// <summary>
        /// The active map window, or the first open map when the active window is no map.
        /// </summary>
        private Form activeMap()
        {
            Form f = this.ActiveMdiChild;
            if (f != null && (f.GetType() == typeof(GMForm) || f.GetType() == typeof(GMO_Form) || f.GetType() == typeof(WinGISForm) || f.GetType() == typeof(IngitForm)))
                return f;
            return getCurrentMap();
        }

        /// <summary>
        /// Следить за объектом: the object selected in the tree is watched on the map (its new
        /// points are drawn as a track by CheckObservableObjects) and kept in the middle of it.
        /// </summary>
        private void observeObjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ObjectsTreeView.SelectedNode == null || ObjectsTreeView.SelectedNode.Level != 1) return;
            fmObject obj = (fmObject)ObjectsTreeView.SelectedNode.Tag;
            Form map = activeMap();
            if (map == null) return;
            MapsPattern.SetObservableObject(map, obj.Uid, DateTime.UtcNow, obj.IMEI);
            MapsPattern.SetFocusedObject(map, obj.Uid);
            if (obj.Lat != 0 && obj.Lon != 0) MapsPattern.SetMapCenter(map, obj.Lat, obj.Lon);
        }

        private void stopObserveObjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ObjectsTreeView.SelectedNode == null || ObjectsTreeView.SelectedNode.Level != 1) return;
            fmObject obj = (fmObject)ObjectsTreeView.SelectedNode.Tag;
            Form map = activeMap();
            MapsPattern.RemoveObservableObject(map, obj.Uid);
            if (MapsPattern.GetObservableObject(map) == obj.Uid) MapsPattern.SetFocusedObject(map, -1);
        }

        #endregion
    }
}
