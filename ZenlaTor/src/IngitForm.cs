/*
 * Hosts an AxGWControl map that fills the window, with a gisCanva overlay drawn over it. The
 * constructor hooks the canva's callbacks so the overlay can ask the map for screen points, scale,
 * visible corners and one pixel's size, and can re-centre the map. Drawing runs the other way:
 * each SelfDraw event hands the map's device context to canva.refresh. Load must run once the form
 * has its MDI parent, because it and the mouse handler cast MdiParent to MainForm to reach its
 * events, status labels and object tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AxGWXLib;
using GWXLib;
using FM_Library;
using gisOverlay;

namespace ZenlaTor
{
    /// <summary>
    /// Vector map window (.chart/.gem files) on the Ingit GWX ActiveX control, with the object
    /// overlay drawn into the control's own drawing (SelfDraw). The control needs its ActiveX
    /// component (and its licence key) installed.
    /// </summary>
    public class IngitForm : Form
    {
        public AxGWControl MainMap;
        public gisCanva canva;
        public MainForm parentForm;

        public string CurrentMapAction = "Pan";     // текущее действие с картой
        // поправки центра карты (обнуляются для карты perm.chart)
        public double LatCorr = 0;
        public double LonCorr = 0;

        // класс трассировки
        public TraceInfoClass TraceInfo = new TraceInfoClass();

        /// <summary>
        /// Keys are boxed long ids and values are ObservableClass; an int key would not match a
        /// stored long key in a Hashtable.
        /// </summary>
        public Hashtable ObservableObjectsInfo = new Hashtable();         // список контролируемых объектов
        public List<long> ObservableObjects = new List<long>();           // объекты, отображаемые в дереве
        public long ObservableObjectId = -1; // id текущего объекта

        private System.ComponentModel.IContainer components = null;

        public IngitForm()
        {
            this.InitializeComponent();
            // InitializeComponent has to run first, because gisCanva is built around MainMap,
            // which is null until then.
            this.canva = new gisCanva(this.MainMap);
            this.canva.OverlayConvertPoint += new gisCanva.OverlayConvertPointDelegate(this.OverlayConvertPointDelegate);
            this.canva.OverlayMapScale += new gisCanva.OverlayMapScaleDelegate(this.OverlayMapScaleDelegate);
            this.canva.OverlayMapPozition += new gisCanva.OverlayMapPozitionDelegate(this.OverlayMapPozitionDelegate);
            this.canva.OverlayMapResolution += new gisCanva.OverlayMapResolutionDelegate(this.OverlayMapResolutionDelegate);
            this.canva.main = this.MainMap;
            this.canva.OverlayMapMove += new gisCanva.OverlayMapMoveDelegate(this.canva_OverlayMapMove);
        }

        void canva_OverlayMapMove(double Longitude, double Latitude)
        {
            MapsPattern.SetMapCenter(this, Latitude, Longitude);
        }

        private Point OverlayConvertPointDelegate(double Longitude, double Latitude)
        {
            int x = -100, y = -100;
            // Geo2Dev takes latitude before longitude, the reverse of this delegate's parameter
            // order.
            MainMap.Geo2Dev(Latitude, Longitude, out x, out y);
            return new Point(x, y);
        }

        private double OverlayMapScaleDelegate()
        {
            return MainMap.CurScale;
        }

        private void OverlayMapPozitionDelegate(ref double Longitude1, ref double Latitude1, ref double Longitude2, ref double Latitude2)
        {
            // Top-left corner and bottom-right corner of the control.
            MainMap.Dev2Geo(0, 0, out Latitude1, out Longitude1);
            // Dev2Geo writes latitude first, so the ref pairs are passed in swapped order; Width
            // and Height are one pixel past the last pixel.
            MainMap.Dev2Geo(MainMap.Width, MainMap.Height, out Latitude2, out Longitude2);
        }

        private void OverlayMapResolutionDelegate(ref double ResX, ref double ResY)
        {
            // Converting two neighbouring pixels gives the geographic size of one pixel, e.g. lon
            // 37.0000 and 37.0002 give ResX = 0.0002.
            double lat1, lon1, lat2, lon2;
            MainMap.Dev2Geo(0, 0, out lat1, out lon1);
            MainMap.Dev2Geo(1, 1, out lat2, out lon2);
            // Math.Abs keeps both values positive whichever way the axes run, such as latitude
            // falling as y grows.
            ResX = Math.Abs(lon2 - lon1);
            ResY = Math.Abs(lat2 - lat1);
        }

        // оверлей рисуется в контексте устройства, который передаёт карта
        private void MainMap_SelfDraw(object sender, AxGWXLib._IGWControlEvents_SelfDrawEvent e)
        {
            try
            {
                // The Graphics is disposed when the event ends, so the overlay never keeps it
                // beyond this paint.
                using (Graphics g = Graphics.FromHdc(new IntPtr(e.hDC)))
                {
                    canva.refresh(g);
                }
            }
            catch (Exception er)
            {
                // Exceptions go to MainForm.OnError instead of escaping into the ActiveX event.
                MainForm.OnError(er, false);
            }
        }

        // движение мыши: координаты и подсказки; отпускание левой кнопки: выбор объектов в дереве
        private void MainMap_MouseAction(object sender, AxGWXLib._IGWControlEvents_MouseActionEvent e)
        {
            try
            {
                if (e.action == tagGWX_MouseAction.GWX_MouseMove)
                {
                    double lat, lon;
                    // The format shows at most five decimals, e.g. 37.617349 becomes 37.61735, and
                    // a value below 1 loses its leading zero.
                    MainMap.Dev2Geo(e.x, e.y, out lat, out lon);
                    ((MainForm)this.MdiParent).CoordStatusLabel.Text = "X = " + lon.ToString("###.#####") + "° Y = " + lat.ToString("###.#####") + "°";
                    ((MainForm)this.MdiParent).ScaleStatusLabel.Text = "Масштаб: " + MainMap.CurScale.ToString("#########") + " м/см";
                    canva.SHhint(e.x, e.y);
                }
                if (e.action == tagGWX_MouseAction.GWX_LButtonUp)
                {
                    List<long> objid = canva.GetObjectFromCanva(e.x, e.y);
                    // Only top nodes and their direct children are searched; each match is
                    // selected in turn, so the last matching node stays selected.
                    foreach (TreeNode tn in ((MainForm)this.MdiParent).ObjectsTreeView.Nodes)
                        foreach (TreeNode ntn in tn.Nodes)
                            if (objid.Contains(((fmObject)ntn.Tag).Uid))
                                ((MainForm)this.MdiParent).ObjectsTreeView.SelectedNode = ntn;
                }
            }
            catch (Exception er)
            {
                MainForm.OnError(er, false);
            }
        }

        // найти информацию по контролируемому объекту
        public ObservableClass GetObservableInfo(long objId)
        {
            // Returns null for an unknown id, and also when the cast fails, because the empty
            // catch swallows the error.
            ObservableClass res = null;
            try
            {
                if (ObservableObjectsInfo.ContainsKey(objId))
                {
                    res = (ObservableClass)ObservableObjectsInfo[objId];
                }
            }
            catch { }
            return res;
        }

        // освежить информацию о объекте
        public void RefreshObservableInfo(long ObjId, DateTime LastCoordTime)
        {
            // An unknown id is ignored; no entry is created.
            if (ObservableObjectsInfo.ContainsKey(ObjId))
            {
                ((ObservableClass)ObservableObjectsInfo[ObjId]).LastCoordTime = LastCoordTime;
            }
        }

        private void IngitForm_Load(object sender, EventArgs e)
        {
            this.Icon = MainForm.formIcon;
            // MdiParent is only known once the form is shown inside the main window, so this
            // wiring belongs in Load, not in the constructor.
            parentForm = (MainForm)this.MdiParent;
            canva.fillCoordInfoTip += parentForm.fillCoordInfoTip;
            canva.fillObjectInfoTip += parentForm.fillObjectInfoTip;
            canva.OverlayReDraw += new gisCanva.OverlayReDrawDelegate(canva_OverlayReDraw);
            parentForm.setCanvaEvents(canva);
        }

        private void canva_OverlayReDraw()
        {
            // Refresh repaints the control, which raises SelfDraw and so redraws the overlay
            // through canva.refresh.
            MainMap.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Without the SelfDraw and MouseAction hooks wired here, the overlay would never be drawn
        /// and clicks would never reach the tree.
        /// </summary>
        private void InitializeComponent()
        {
            this.MainMap = new AxGWControl();
            ((System.ComponentModel.ISupportInitialize)(this.MainMap)).BeginInit();
            this.SuspendLayout();
            // 
            // MainMap
            // 
            this.MainMap.Dock = DockStyle.Fill;
            this.MainMap.Enabled = true;
            this.MainMap.Location = new Point(0, 0);
            this.MainMap.Name = "MainMap";
            this.MainMap.Size = new Size(439, 430);
            this.MainMap.TabIndex = 0;
            this.MainMap.SelfDraw += new AxGWXLib._IGWControlEvents_SelfDrawEventHandler(this.MainMap_SelfDraw);
            this.MainMap.MouseAction += new AxGWXLib._IGWControlEvents_MouseActionEventHandler(this.MainMap_MouseAction);
            // 
            // IngitForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(439, 430);
            this.Controls.Add(this.MainMap);
            this.Name = "IngitForm";
            this.Text = "IngitForm";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.IngitForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.MainMap)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
