/*
 * Shows a MapWinGIS map that fills the form, with a gisCanva overlay drawn on top of it. The
 * constructor connects the overlay's callbacks, so the overlay can turn longitude and latitude
 * into pixels and can read the current scale, the visible bounds and the size of one pixel. When
 * the map extents change, the form works out the scale in metres per centimetre, shows it in the
 * parent MainForm status bar, and uses it to show or hide each layer and its labels. Mouse moves
 * update the coordinate readout and move the overlay hint, and releasing the mouse button selects
 * matching objects in the parent's tree. Coordinates are reprojected from the first layer's
 * shapefile projection to WGS84 longitude and latitude.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;
using MapWinGIS;
using AxMapWinGIS;
using gisOverlay;
using FM_Library;
using MapWinGeoProc;

namespace ZenlaTor
{
    public class WinGISForm : Form
    {
        public AxMap MainMap;
        public gisCanva canva;
        // Splash Screen при загрузке карт
        public SplashScreenForm splash = new SplashScreenForm();
        /// <summary>
        /// MainMap_MouseMoveEvent compares this value with "Pan", "ZoomIn", "ZoomOut" and "Select"
        /// to choose the hint offset.
        /// </summary>
        public string CurrentMapAction = "Pan";     // переменная для определения текущего действия с картой
        public WinGisMapClass CurrentMap = new WinGisMapClass();	// класс текущей карты
        /// <summary>
        /// Holds metres per centimetre of screen. It stays 0 until the first extents change, and is
        /// read by CheckLayerVisibility, the status bar text and the overlay's scale callback.
        /// </summary>
        public double CurrentScale = 0;
        // класс трассировки
        public TraceInfoClass TraceInfo = new TraceInfoClass();

        /// <summary>
        /// Keys are object ids boxed as long, and values are ObservableClass. It is read by
        /// GetObservableInfo and updated by RefreshObservableInfo.
        /// </summary>
        public Hashtable ObservableObjectsInfo = new Hashtable();         // список контролируемых объектов
        public List<long> ObservableObjects = new List<long>();           //список объектов, определеных для отображения в дереве
        public long ObservableObjectId = -1; //id текущего объекта

        private System.ComponentModel.IContainer components = null;

        public WinGISForm()
        {
            this.InitializeComponent();
            // The overlay is created after InitializeComponent, because it needs the MainMap
            // instance that InitializeComponent builds.
            this.canva = new gisCanva(this.MainMap);
            this.canva.OverlayConvertPoint += new gisCanva.OverlayConvertPointDelegate(this.OverlayConvertPointDelegate);
            this.canva.OverlayMapScale += new gisCanva.OverlayMapScaleDelegate(this.OverlayMapScaleDelegate);
            this.canva.OverlayMapPozition += new gisCanva.OverlayMapPozitionDelegate(this.OverlayMapPozitionDelegate); 
            this.canva.OverlayMapResolution += new gisCanva.OverlayMapResolutionDelegate(this.OverlayMapResolutionDelegate);
            this.canva.main = this.MainMap;
            this.canva.OverlayMapMove += new gisCanva.OverlayMapMoveDelegate(this.canva_OverlayMapMove);
                        
            MainMap.DoubleBuffer = true;
        }
 
        /// <summary>
        /// The overlay sends longitude first, but SetMapCenter takes latitude before longitude, so
        /// the arguments are swapped here.
        /// </summary>
        void canva_OverlayMapMove(double Longitude, double Latitude)
        {
            MapsPattern.SetMapCenter(this, Latitude, Longitude);
        }

        // реакция на изменение масштаба карты и границ видимой области
        public void MainMap_ExtentsChanged(object sender, EventArgs e)
        {
            try
            {
                double scale;
                // The visible map height in pixels is the pixel span that matches the extent's
                // vertical edge.
                scale = CalculScale((Extents)this.MainMap.Extents, this.MainMap.Height);
                // The '#' placeholders round to a whole number, for example 1234.6 becomes "1235",
                // and a scale of exactly 0 prints as an empty string.
                string s = scale.ToString("#########");
                // The status bar is only updated when the form is hosted as an MDI child of
                // MainForm.
                if (MdiParent != null) ((MainForm)MdiParent).ScaleStatusLabel.Text = "Масштаб: " + s + " м/см";
                this.CurrentScale = scale;
                for (int i = 0; i < this.MainMap.NumLayers; i++)
                {
                    int lay = this.MainMap.get_LayerHandle(i);
                    string name = this.MainMap.get_LayerName(lay);
                    // An unnamed layer falls back to its shapefile's file name without the
                    // extension, and that name is the key looked up in CurrentMap.MapLayers.
                    if (name == "")
                    {
                        MapWinGIS.Shapefile sf1 = this.MainMap.get_GetObject(lay) as MapWinGIS.Shapefile;
                        name = System.IO.Path.GetFileNameWithoutExtension(sf1.Filename);
                    }
                    CheckLayerVisibility(name, lay);
                }
                // The map is redrawn once, after the visibility of every layer has been applied.
                this.MainMap.Redraw();
            }
            catch (Exception er)
            {
                MainForm.OnError(er, false);
            }
        }

        /// <summary>
        /// Layers that are not registered in CurrentMap.MapLayers are left as they are. A layer is
        /// shown only when Visible is true and MinScaleVisible &lt;= CurrentScale &lt;=
        /// MaxScaleVisible. For example, with a range of 0..5000 and a scale of 6000, the layer is
        /// hidden.
        /// </summary>
        void CheckLayerVisibility(string name, int LayHandle)
        {
            try
            {
                if (!CurrentMap.MapLayers.ContainsKey(name)) return;

                LayerParameters p = ((WinGisLayerClass)((WinGisMapClass)this.CurrentMap).MapLayers[name]).LayerParams;
                if (p.MaxScaleVisible < this.CurrentScale || p.MinScaleVisible > this.CurrentScale || !p.Visible)
                {
                    MainMap.set_LayerVisible(LayHandle, false);
                }
                else if (p.Visible == true)
                {
                    MainMap.set_LayerVisible(LayHandle, true);
                }
                // Labels follow the same rule, using their own scale range and LabelVisible. Label
                // collision handling is switched on each time the labels are shown.
                if (p.MaxLabelScaleVisible < this.CurrentScale || p.MinLabelScaleVisible > this.CurrentScale
                    || !p.LabelVisible)
                {
                    MainMap.set_LayerLabelsVisible(LayHandle, false);
                }
                else if (p.LabelVisible == true)
                {
                    MainMap.set_LayerLabelsVisible(LayHandle, true);
                    MainMap.set_UseLabelCollision(LayHandle,true);
                }
            }
            catch (Exception er)
            {
                MainForm.OnError(er, false);
            }
        }
                
        /// <summary>
        /// The work is passed to CountDistanceClass.Distance with both points and their altitudes,
        /// and CalculScale passes altitudes of 0.
        /// </summary>
        public double GeogrToMetric(double Lat1, double Lon1, double Lat2, double Lon2,double alt1,double alt2)
        {
            FM_Library.CountDistanceClass c = new FM_Library.CountDistanceClass();
            return c.Distance(Lat1, Lon1, Lat2, Lon2, alt1, alt2);          
        }

        // расчет масштаба на основании координат рамки и количеству видимых пикселей по высоте
        private double CalculScale(Extents envp,double deltaPix)
        {
            // The distance is measured along the left edge of the visible extent, from (xMin,
            // yMin) to (xMin, yMax).
            double Lat1 = envp.yMin;
            double Lon1 = envp.xMin;
            double Lon2 = envp.xMin;
            double Lat2 = envp.yMax;

            // The corners are reprojected to WGS84 longitude and latitude only when the first
            // layer is a shapefile with a projection. Otherwise they are used as they are.
            Shapefile sf = (Shapefile)MainMap.get_GetObject(MainMap.get_LayerHandle(0));
            bool succes = true;
            if (sf != null && sf.Projection != null)
            {
                succes= succes && SpatialReference.ProjectPoint(ref Lon1, ref Lat1, sf.Projection, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");
                succes= succes && SpatialReference.ProjectPoint(ref Lon2, ref Lat2, sf.Projection, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");
            }
            double DeltaGeogr=0;
            // If either reprojection fails, the raw height of the extent in map units is used
            // instead of a geodesic distance.
            if (succes)
                DeltaGeogr = this.GeogrToMetric(Lat1, Lon1, Lat2, Lon1, 0, 0);
            else 
            {
                DeltaGeogr = Math.Abs(envp.yMax - envp.yMin);
            }

            Graphics graphics = Graphics.FromHwnd(this.Handle);
            float dpi = graphics.DpiY;

            // Distance divided by pixels gives units per pixel, multiplying by dpi gives units per
            // inch, and dividing by 2.54 gives units per centimetre. For example, 10000 over 500
            // px at 96 dpi gives 20 * 96 / 2.54 ≈ 756.
            return (DeltaGeogr / deltaPix * dpi / 2.54);
        }

        // реакция на передвижение мыши по карте
        private void MainMap_MouseMoveEvent(object sender, AxMapWinGIS._DMapEvents_MouseMoveEvent e)
        {
            try
            {
                double newX = 0;
                double newY = 0;
                // The cursor's pixel position is turned into map coordinates, then into longitude
                // and latitude when the first layer has a projection.
                this.MainMap.PixelToProj(e.x, e.y, ref newX, ref newY);
                Shapefile sf = (Shapefile)MainMap.get_GetObject(MainMap.get_LayerHandle(0));
                bool reproject = false;
                if (sf != null && sf.Projection != null)
                {
                    reproject = SpatialReference.ProjectPoint(ref newX, ref newY, sf.Projection, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");
                }

                ((MainForm)this.MdiParent).CoordStatusLabel.Text = "X = " + newX.ToString("###.#####") + "° Y = " + newY.ToString("###.#####") + "°";                
                // The scale text is rebuilt from the cached CurrentScale rather than being
                // recalculated.
                string s = CurrentScale.ToString("#########");
                ((MainForm)this.MdiParent).ScaleStatusLabel.Text = "Масштаб: " + s + " м/см";
                if (this.canva != null)
                {
                    int deltax=0,deltay=0;
                    // The hint is offset from the cursor by 15 px for Pan and ZoomOut, 5 px for
                    // ZoomIn and 0 for Select. Any other action leaves the offset at 0.
                    switch (this.CurrentMapAction)
                    {
                        case "Pan":
                            deltax = 15; deltay = 15;
                            break;
                        case "ZoomIn":
                            deltax = 5; deltay = 5;
                            break;
                        case "ZoomOut":
                            deltax = 15; deltay = 15;
                            break;
                        case "Select": deltax = 0; deltay = 0;
                            break;
                    }
                    this.canva.SHhint(e.x + deltax, e.y + deltay); 
                }                 
            }
            catch (Exception er)
            {
                MainForm.OnError(er, false);
            }
        }

        private void WinGISForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
      
        // событие при отпускании кнопки мыши. выбор соответствующего объекта
        private void MainMap_MouseUpEvent(object sender, AxMapWinGIS._DMapEvents_MouseUpEvent e)
        {
            // The overlay returns the uids under the click. The tree is searched two levels deep,
            // from type nodes to object nodes tagged with an fmObject, and every match becomes
            // SelectedNode in turn, so the last match visited stays selected.
            List<long> objid = canva.GetObjectFromCanva(e.x, e.y); //выбираем объекты с холста
            foreach (TreeNode tn in ((MainForm)((WinGISForm)MainMap.Parent).ParentForm).ObjectsTreeView.Nodes)
            { // выбираем объекты в дереве
                foreach (TreeNode ntn in tn.Nodes) // перебираем объекты каждого типа
                    if (objid.Contains(((fmObject)ntn.Tag).Uid))  // если объекты есть 
                    {
                        ((MainForm)((WinGISForm)MainMap.Parent).ParentForm).ObjectsTreeView.SelectedNode = ntn; // выделяем их в дереве
                    }
            }
        }

        private void MainMap_OnDrawBackBuffer(object sender, AxMapWinGIS._DMapEvents_OnDrawBackBufferEvent e)
        {
            // The back buffer handle is wrapped as an HDC so that the overlay paints into the
            // map's own buffer.
            canva.refresh(System.Drawing.Graphics.FromHdc(new IntPtr(e.backBuffer)));     
        }

        /// <summary>
        /// The names are swapped on purpose: tempx holds Latitude and tempy holds Longitude, so
        /// ProjToPixel gets (Longitude, Latitude). It writes pixel x into y and pixel y into x, and
        /// Point(y, x) puts them back in order. No reprojection is done here.
        /// </summary>
        private Point OverlayConvertPointDelegate(double Longitude, double Latitude)
        {
            double x = -100, y = -100;
            double tempx= Latitude , tempy= Longitude;
            this.MainMap.ProjToPixel(tempy, tempx, ref y, ref x);
            return (new Point((int)y, (int)x));
        }

        private double OverlayMapScaleDelegate()
        {
            return (CurrentScale);
        }

        /// <summary>
        /// Returns the top-left corner (xMin, yMax) and the bottom-right corner (xMax, yMin) of the
        /// current extents, reprojected to WGS84 longitude and latitude when the first layer has a
        /// projection. The first four constant assignments are overwritten straight away.
        /// </summary>
        private void OverlayMapPozitionDelegate(ref double Longitude1, ref double Latitude1, ref double Longitude2, ref double Latitude2)
        {
            Longitude1 = 0;
            Latitude1 = 90;
            Longitude2 = 90;
            Latitude2 = 0;

            Longitude1 = ((Extents)MainMap.Extents).xMin;
            Latitude1 = ((Extents)MainMap.Extents).yMax;
            Longitude2 = ((Extents)MainMap.Extents).xMax;
            Latitude2 = ((Extents)MainMap.Extents).yMin;

            Shapefile sf = (Shapefile)MainMap.get_GetObject(MainMap.get_LayerHandle(0));

            if (sf != null && sf.Projection != null)
            {
                SpatialReference.ProjectPoint(ref Longitude1, ref Latitude1, sf.Projection, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");
                SpatialReference.ProjectPoint(ref Longitude2, ref Latitude2, sf.Projection, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");
            }
        }

        /// <summary>
        /// The size of one pixel is the absolute x and y difference between the pixels at (0,0) and
        /// (1,1). It is in degrees when reprojected, and in map units otherwise.
        /// </summary>
        private void OverlayMapResolutionDelegate(ref double ResX, ref double ResY)
        {
            ResX = 0; ResY = 0;
            double x1 = 0, y1 = 0, x2 = 0, y2 = 0;
            MainMap.PixelToProj(0, 0, ref x1, ref y1);
            MainMap.PixelToProj(1, 1, ref x2, ref y2);
            Shapefile sf = (Shapefile)MainMap.get_GetObject(MainMap.get_LayerHandle(0));
            if (sf != null && sf.Projection != null)
            {
                SpatialReference.ProjectPoint(ref x1, ref y1, sf.Projection, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");
                SpatialReference.ProjectPoint(ref x2, ref y2, sf.Projection, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");
            }
            ResX = Math.Abs((x2 - x1));
            ResY = Math.Abs((y2 - y1));
        }

        private void MainMap_SizeChanged(object sender, EventArgs e)
        {

        }

        private void MainMap_MapStateEvent(object sender, AxMapWinGIS._DMapEvents_MapStateEvent e)
        {

        }
        //перемещение и изменение размера главного окна
        private void WinGISForm_Resize(object sender, EventArgs e)
        {
            try
            {
            }
            catch { }
        }

        // найти информацию по контролируемому объекту
        public ObservableClass GetObservableInfo(long objId)
        {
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
                if (ObservableObjectsInfo.ContainsKey(ObjId))
                {
                    ((ObservableClass)ObservableObjectsInfo[ObjId]).LastCoordTime = LastCoordTime;
                }
        }

        /// <summary>
        /// The MainForm tooltip handlers are attached here through ParentForm, and the cast expects
        /// the hosting form to be a MainForm. Redraw requests from the overlay lead to a full map
        /// redraw.
        /// </summary>
        private void WinGISForm_Load(object sender, EventArgs e)
        {
            this.Icon = MainForm.formIcon;
            canva.fillCoordInfoTip += ((MainForm)ParentForm).fillCoordInfoTip;
            canva.fillObjectInfoTip += ((MainForm)ParentForm).fillObjectInfoTip;
            canva.OverlayReDraw += new gisCanva.OverlayReDrawDelegate(canva_OverlayReDraw);
            ((MainForm)ParentForm).setCanvaEvents(canva);
        }

        private void canva_OverlayReDraw()
        {
            MainMap.Redraw();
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
        /// MainMap fills the form, and its ActiveX state is restored from the form's resources. All
        /// of the map's mouse, drawing and extents events are connected here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WinGISForm));
            this.MainMap = new AxMap();
            ((System.ComponentModel.ISupportInitialize)(this.MainMap)).BeginInit();
            this.SuspendLayout();
            // 
            // MainMap
            // 
            this.MainMap.Dock = DockStyle.Fill;
            this.MainMap.Enabled = true;
            this.MainMap.Location = new Point(0, 0);
            this.MainMap.Name = "MainMap";
            this.MainMap.OcxState = ((AxHost.State)(resources.GetObject("MainMap.OcxState")));
            this.MainMap.Size = new Size(439, 430);
            this.MainMap.TabIndex = 0;
            this.MainMap.OnDrawBackBuffer += new AxMapWinGIS._DMapEvents_OnDrawBackBufferEventHandler(this.MainMap_OnDrawBackBuffer);
            this.MainMap.SizeChanged += new EventHandler(this.MainMap_SizeChanged);
            this.MainMap.MouseUpEvent += new AxMapWinGIS._DMapEvents_MouseUpEventHandler(this.MainMap_MouseUpEvent);
            this.MainMap.MouseMoveEvent += new AxMapWinGIS._DMapEvents_MouseMoveEventHandler(this.MainMap_MouseMoveEvent);
            this.MainMap.MapStateEvent += new AxMapWinGIS._DMapEvents_MapStateEventHandler(this.MainMap_MapStateEvent);
            this.MainMap.ExtentsChanged += new EventHandler(this.MainMap_ExtentsChanged);
            // 
            // WinGISForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(439, 430);
            this.Controls.Add(this.MainMap);
            this.Name = "WinGISForm";
            this.ShowIcon = false;
            this.Text = "WinGISForm";
            this.WindowState = FormWindowState.Maximized;
            this.Resize += new EventHandler(this.WinGISForm_Resize);
            this.FormClosing += new FormClosingEventHandler(this.WinGISForm_FormClosing);
            this.Load += new EventHandler(this.WinGISForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.MainMap)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
