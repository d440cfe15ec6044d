/*
 * Hosts the GM engine map control with a gisCanva overlay on top and links the two. The
 * constructor gives the overlay callbacks that convert geographic coordinates to pixels and report
 * scale, visible area and resolution. Load adds the redraw and tip hooks once the MDI parent is
 * known. Each Paint draws the base map, then the overlay, then the form's own circles and stops.
 * The mouse handlers update the parent's coordinate and scale labels, show hover tips, and on a
 * left click either look up an address or select the clicked objects in the parent's tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FM_Library;
using GM_engine;
using gisOverlay;

namespace ZenlaTor
{
    /// <summary>
    /// Tile map window (.gm files): the GM engine map with the object overlay drawn over it.
    /// ImgForm is its near twin.
    /// </summary>
    public partial class GMForm : Form
    {
        public GM_engine.GM_control MainMap;

        /// <summary>
        /// Overlay layer. It draws into MainMap's Graphics during Paint.
        /// </summary>
        public gisOverlay.gisCanva canva;

        /// <summary>
        /// Null until Load. GMClass.ShowScale checks for null, but the handlers here use it
        /// directly.
        /// </summary>
        public MainForm parentForm;

        /// <summary>
        /// GMClass sets "Pan", "Select" or "Address". MouseUp tests only for "Address".
        /// </summary>
        public string CurrentMapAction = "Pan";

        // класс трассировки
        public TraceInfoClass TraceInfo = new TraceInfoClass();

        /// <summary>
        /// Ids being watched, in the order they were added. ObservableObjectsInfo holds an
        /// ObservableClass for each id, keyed by the id.
        /// </summary>
        public List<long> ObservableObjects = new List<long>();
        public Hashtable ObservableObjectsInfo = new Hashtable();
        /// <summary>
        /// The object the map follows; -1 when none is set.
        /// </summary>
        public long ObservableObjectId = -1;

        /// <summary>
        /// Circles shown by MapsPattern.AddDigitCircles: longitude, latitude and, when given, the
        /// radius in metres.
        /// </summary>
        public List<double[]> DigitCircles = new List<double[]>();
        /// <summary>
        /// Stops shown by MapsPattern.AddStopVoice.
        /// </summary>
        public List<fmStopVoiceInfoClass> StopVoices = new List<fmStopVoiceInfoClass>();
        /// <summary>
        /// Tip with the address found by the address tool.
        /// </summary>
        public ToolTip AddressTip = new ToolTip();

        public GMForm()
        {
            InitializeComponent();
            // canva is built on MainMap, so InitializeComponent must run first.
            canva = new gisOverlay.gisCanva(this.MainMap);

            canva.OverlayConvertPoint += new gisOverlay.gisCanva.OverlayConvertPointDelegate(OverlayConvertPointDelegate);
            canva.OverlayMapScale += new gisOverlay.gisCanva.OverlayMapScaleDelegate(OverlayMapScaleDelegate);
            canva.OverlayMapPozition += new gisOverlay.gisCanva.OverlayMapPozitionDelegate(OverlayMapPozitionDelegate);
            canva.OverlayMapResolution += new gisOverlay.gisCanva.OverlayMapResolutionDelegate(OverlayMapResolutionDelegate);
            canva.main = MainMap;
            canva.OverlayMapMove += new gisOverlay.gisCanva.OverlayMapMoveDelegate(canva_OverlayMapMove);
        }

        void canva_OverlayMapMove(double Longitude, double Latitude)
        {
            // Overlay move requests arrive longitude first and are passed on latitude first.
            MapsPattern.SetMapCenter(this, Latitude, Longitude);
        }

        private System.Drawing.Point OverlayConvertPointDelegate(Double Longitude, Double Latitude)
        {
            // Geographic to pixel, used for all overlay drawing.
            return new System.Drawing.Point(MainMap.GeoToX(Longitude), MainMap.GeoToY(Latitude));
        }
        private double OverlayMapScaleDelegate()
        {
            return MainMap.curScale;
        }
        private void OverlayMapPozitionDelegate(ref double Longitude1, ref double Latitude1, ref double Longitude2, ref double Latitude2)
        {
            // Top-left pixel to bottom-right pixel: Latitude1 is the top edge.
            Longitude1 = MainMap.XToGeo(0);
            Latitude1 = MainMap.YToGeo(0);
            Longitude2 = MainMap.XToGeo(MainMap.Width);
            Latitude2 = MainMap.YToGeo(MainMap.Height);
        }
        private void OverlayMapResolutionDelegate(ref double ResX, ref double ResY)
        {
            // Degrees per screen pixel.
            ResX = Math.Abs(MainMap.XToGeo(1) - MainMap.XToGeo(0));
            // If a one-pixel step changes XToGeo by 0.0001, ResX is 0.0001. Abs keeps both values
            // positive whichever way an axis runs.
            ResY = Math.Abs(MainMap.YToGeo(1) - MainMap.YToGeo(0));
        }

        private void GMForm_Load(object sender, EventArgs e)
        {
            this.Icon = MainForm.formIcon;
            // The form must be an MDI child of MainForm.
            parentForm = (MainForm)this.MdiParent;
            // Added here rather than in the constructor, because parentForm is known only after
            // the form is attached to its MDI parent.
            canva.OverlayReDraw += new gisOverlay.gisCanva.OverlayReDrawDelegate(canva_OverlayReDraw);
            canva.fillCoordInfoTip += parentForm.fillCoordInfoTip;
            canva.fillObjectInfoTip += parentForm.fillObjectInfoTip;
            parentForm.setCanvaEvents(canva);
        }

        private void canva_OverlayReDraw()
        {
            // Invalidate queues a Paint, which redraws the map and the overlay together.
            MainMap.Invalidate();
        }

        /// <summary>
        /// The view is kept in gm.cfg, so the map reopens where it was left.
        /// </summary>
        private void GMForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Only a loaded map has a view to keep. The centre pixel is converted to longitude
                // and latitude for SaveSettings.
                if (MainMap.MapLoaded)
                    MainMap.settings.SaveSettings(MainMap.XToGeo(MainMap.Width / 2), MainMap.YToGeo(MainMap.Height / 2));
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
        }

        private void MainMap_Paint(Object sender, PaintEventArgs e)
        {
            // The base map is drawn first, then the overlay over it.
            MainMap.DrawMap(e.Graphics);
            canva.refresh(e.Graphics);
            // Circles and stops are drawn last, above the overlay.
            DrawDigitCircles(e.Graphics);
            DrawStopVoices(e.Graphics);
        }

        private void DrawDigitCircles(Graphics g)
        {
            foreach (double[] c in DigitCircles)
            {
                int x = MainMap.GeoToX(c[0]);
                int y = MainMap.GeoToY(c[1]);
                int r = 6;
                // The radius in metres becomes pixels through the pixel size at this latitude.
                if (c.Length > 2 && c[2] > 0)
                {
                    double mpp = GMClass.GeogrToMetric(c[1], MainMap.XToGeo(x), c[1], MainMap.XToGeo(x + 1), 0, 0);
                    // At 2 m per pixel, a 50 m radius gives 25 px, while a 4 m radius gives 2 px,
                    // raised to 3. Without a radius, the circle stays at 6 px.
                    if (mpp > 0) r = Math.Max(3, (int)(c[2] / mpp));
                }
                using (Pen p = new Pen(Color.Red, 2))
                    g.DrawEllipse(p, x - r, y - r, 2 * r, 2 * r);
            }
        }

        private void DrawStopVoices(Graphics g)
        {
            foreach (fmStopVoiceInfoClass s in StopVoices)
            {
                int x = MainMap.GeoToX(s.Lon);
                int y = MainMap.GeoToY(s.Lat);
                // A 10-pixel dot centred on the stop, with the name drawn to its right.
                g.FillEllipse(Brushes.Orange, x - 5, y - 5, 10, 10);
                g.DrawEllipse(Pens.Black, x - 5, y - 5, 10, 10);
                if (!string.IsNullOrEmpty(s.Name))
                    g.DrawString(s.Name, SystemFonts.DefaultFont, Brushes.Black, x + 7, y - 7);
            }
        }

        public ObservableClass GetObservableInfo(long objId)
        {
            ObservableClass arObj = null;
            try
            {
                // Returns null for an id that is not being watched.
                if (ObservableObjectsInfo.ContainsKey(objId))
                {
                    arObj = (ObservableClass)ObservableObjectsInfo[objId];
                }
            }
            catch { }
            // null for an unknown id, and also when the cast fails, since the catch swallows the
            // error.
            return arObj;
        }
        public void RefreshObservableInfo(long ObjId, DateTime LastCoordTime)
        {
            // An unknown id is ignored; only an entry made by GMClass.SetObservableObject gets a
            // new time.
            if (ObservableObjectsInfo.ContainsKey(ObjId))
            {
                ((ObservableClass)ObservableObjectsInfo[ObjId]).LastCoordTime = LastCoordTime;
            }
        }
        private void MainMap_MouseMove(object sender, MouseEventArgs e)
        {
            double xp = MainMap.XToGeo(e.X);
            double yp = MainMap.YToGeo(e.Y);
            ((MainForm)(this.MdiParent)).CoordStatusLabel.Text = "X = " + xp.ToString("###.#####") + "° Y = " + yp.ToString("###.#####") + "°";

            if (this.canva != null)
            {
                // Lets the overlay show a hover tip for whatever lies under the cursor.
                canva.SHhint(e.X, e.Y);
            }
        }

        private void MainMap_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // Right and middle clicks do nothing here.
                if (e.Button != MouseButtons.Left) return;
                // Refreshed after every left click, because a zoom-tool click changes the scale.
                string sScale = MainMap.curScale.ToString("###.######");
                if (MainMap.curScale < 1) sScale = "0" + sScale;
                ((MainForm)this.MdiParent).ScaleStatusLabel.Text = "Масштаб: " + sScale + " м/см";
                // The address tool shows the address of the clicked point.
                if (CurrentMapAction == "Address")
                {
                    GMClass.ShowAddress(this, e.X, e.Y);
                    return;
                }
                // Every tree node whose object is under the click is selected in turn.
                List<long> objid = canva.GetObjectFromCanva(e.X, e.Y);
                // A click on empty map leaves the tree selection as it was.
                if (objid.Count == 0) return;
                // Only the children of root nodes are searched. Each match sets SelectedNode, so
                // with several hits the last one stays selected.
                foreach (TreeNode tn in parentForm.ObjectsTreeView.Nodes)
                {
                    foreach (TreeNode ntn in tn.Nodes)
                        if (ntn.Tag is fmObject && objid.Contains(((fmObject)ntn.Tag).Uid))
                        {
                            parentForm.ObjectsTreeView.SelectedNode = ntn;
                        }
                }
            }
            catch (Exception er)
            {
                MainForm.OnError(er, false);
            }
        }
    }
}
