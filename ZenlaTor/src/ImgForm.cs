/*
 * Hosts a GM_control map inside an MDI child window and draws a gisCanva overlay on top of it. The
 * constructor registers callbacks that let the overlay ask the map for screen points, scale,
 * visible extent and degrees per pixel. On load, the overlay's redraw request is tied to
 * invalidating the map, and each paint then draws the map before the overlay. Mouse moves show the
 * geographic position in the parent form's status bar and pass the pixel to the overlay's hint. A
 * Hashtable keyed by object id holds per-object observation info.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GMO;
using MapWinGIS;
using GM_engine;
using gisOverlay;

namespace ZenlaTor
{
    public partial class ImgForm :Form
    {
        public GM_engine.GM_control MainMap;

        public gisOverlay.gisCanva canva;

        public MainForm parentForm;

        public int col_id;
        public int col_name;
        public int col_type;
        public int col_phone;
        public int col_imei;
        public int col_lat;
        public int col_lon;
        public int col_alt;
        public int col_speed;
        public int col_dir;
        public int col_trace_mtr;
        public int col_trace_style;

        public bool IsCtrlDown = false;

        public string CurrentMapAction = "Pan";

        public double LatCorr = 0;
        public double LonCorr = 0;

        public List<long> ObservableObjects = new List<long>();
        public Hashtable ObservableObjectsInfo = new Hashtable();
        public long ObservableObjectId = -1;

        public ImgForm()
        {
            InitializeComponent();
            // The overlay is built after InitializeComponent because it needs MainMap to already
            // exist.
            canva = new gisOverlay.gisCanva(this.MainMap);

            canva.OverlayConvertPoint += new gisOverlay.gisCanva.OverlayConvertPointDelegate(OverlayConvertPointDelegate);
            canva.OverlayMapScale += new gisOverlay.gisCanva.OverlayMapScaleDelegate(OverlayMapScaleDelegate);
            canva.OverlayMapPozition += new gisOverlay.gisCanva.OverlayMapPozitionDelegate(OverlayMapPozitionDelegate);
            canva.OverlayMapResolution += new gisOverlay.gisCanva.OverlayMapResolutionDelegate(OverlayMapResolutionDelegate);
            canva.main = MainMap;
        }

        private System.Drawing.Point OverlayConvertPointDelegate(Double Longitude, Double Latitude)
        {
            int xp = -100;
            int yp = -100;
            xp = MainMap.GeoToX(Longitude);
            yp = MainMap.GeoToY(Latitude);
            return new System.Drawing.Point(xp, yp);
        }
        private double OverlayMapScaleDelegate()
        {
            return MainMap.curScale;
        }
        /// <summary>
        /// Returns the geographic coordinates of the top-left pixel (0,0) and of the bottom-right
        /// corner (Width, Height), which is the extent currently on screen.
        /// </summary>
        private void OverlayMapPozitionDelegate(ref double Longitude1, ref double Latitude1, ref double Longitude2, ref double Latitude2)
        {
            Longitude1 = MainMap.XToGeo(0);
            Latitude1 = MainMap.YToGeo(0);
            Longitude2 = MainMap.XToGeo(MainMap.Width);
            Latitude2 = MainMap.YToGeo(MainMap.Height);
        }
        /// <summary>
        /// Degrees spanned by one pixel, measured between adjacent pixels 0 and 1; for example,
        /// XToGeo(0)=30.0 and XToGeo(1)=30.0001 give ResX=0.0001. Abs keeps both values positive
        /// whichever way an axis runs.
        /// </summary>
        private void OverlayMapResolutionDelegate(ref double ResX, ref double ResY)
        {
            ResX = Math.Abs(MainMap.XToGeo(1) - MainMap.XToGeo(0));
            ResY = Math.Abs(MainMap.YToGeo(1) - MainMap.YToGeo(0));
        }
        
        private void ImgForm_Load(object sender, EventArgs e)
        {
            // MainForm.notFort is a static flag on MainForm; when it is set, the window shows the
            // vendor icon.
            if (MainForm.notFort)
            {
                this.Icon = Properties.Resources.vendor_icon;
            }

            // This cast throws unless the form's MdiParent is a MainForm.
            parentForm = (MainForm)this.MdiParent;
            // The handler is subscribed here, not in the constructor, so any redraw request raised
            // before Load does not invalidate the map.
            canva.OverlayReDraw += new gisOverlay.gisCanva.OverlayReDrawDelegate(canva_OverlayReDraw);
        }
        private void canva_OverlayReDraw()
        {
            MainMap.Invalidate();
        }

        /// <summary>
        /// The map is drawn first so the overlay paints over it on the same Graphics.
        /// </summary>
        private void MainMap_Paint(Object sender, PaintEventArgs e)
        {
            MainMap.DrawMap(e.Graphics);
            canva.refresh(e.Graphics);
        }
        /// <summary>
        /// Returns null when the id is absent or the stored entry is not an ObservableClass,
        /// because the catch swallows the cast failure.
        /// </summary>
        public ObservableClass GetObservableInfo(long objId)
        {
            ObservableClass arObj = null;
            try
            {
                if (ObservableObjectsInfo.ContainsKey(objId))
                {
                    arObj = (ObservableClass)ObservableObjectsInfo[objId];
                                      
                }
            }
            catch { }
            return arObj;
        }
        /// <summary>
        /// Unknown ids are ignored, and no entry is created for them.
        /// </summary>
        public void RefreshObservableInfo(long ObjId, DateTime LastCoordTime)
        {
            if (ObservableObjectsInfo.ContainsKey(ObjId))
            {
                ((ObservableClass)ObservableObjectsInfo[ObjId]).LastCoordTime = LastCoordTime;
            }
        }
        /// <summary>
        /// The "###.#####" format keeps at most five decimals and drops a leading zero, so 0.5
        /// prints as ".5".
        /// </summary>
        private void MainMap_MouseMove(object sender, MouseEventArgs e)
        {
            double xp = MainMap.XToGeo(e.X);
            double yp = MainMap.YToGeo(e.Y);
            ((MainForm)(this.MdiParent)).CoordStatusLabel.Text = "X = " + xp.ToString("###.#####") + "° Y = " + yp.ToString("###.#####") + "°";
            
            if (this.canva != null)
            {
                int xcorr = 0;
                int ycorr = 0;
                canva.SHhint(e.X + xcorr, e.Y + ycorr);
            }
        }
        private void MainMap_MouseDown(object sender, MouseEventArgs e)
        {
            List<long> Ids = this.canva.GetObjectFromCanva(e.X, e.Y);
        }

        private void MainMap_MouseUp(object sender, MouseEventArgs e)
        {
            
        }
        private void MainMap_MarginChanged(object sender, EventArgs e)
        {
        }
    }
}
