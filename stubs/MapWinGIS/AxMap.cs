// Stand-in for the MapWinGIS ActiveX map control's interop wrapper (namespace AxMapWinGIS).
// AxMap is a plain WinForms Control (no ActiveX, so it opens under mono): it holds layers
// (shapefiles or any object), maps pixels to map units over its visible Extents, draws the
// shapefile layers, lets the user pan/zoom by CursorMode, and raises the map events the callers
// subscribe to. OnDrawBackBuffer hands over the device context of the back buffer the map is
// drawn into, so the callers can draw their overlay on it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MapWinGIS;

namespace AxMapWinGIS
{
    public class _DMapEvents_MouseUpEvent
    {
        public short button;
        public short shift;
        public int x;
        public int y;

        public _DMapEvents_MouseUpEvent(short button, short shift, int x, int y)
        {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }

    public class _DMapEvents_MouseMoveEvent
    {
        public short button;
        public short shift;
        public int x;
        public int y;

        public _DMapEvents_MouseMoveEvent(short button, short shift, int x, int y)
        {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }

    public class _DMapEvents_OnDrawBackBufferEvent
    {
        /// <summary>Device context of the back buffer (for Graphics.FromHdc).</summary>
        public long backBuffer;

        public _DMapEvents_OnDrawBackBufferEvent(long backBuffer)
        {
            this.backBuffer = backBuffer;
        }
    }

    public class _DMapEvents_MapStateEvent
    {
        public int hWnd;

        public _DMapEvents_MapStateEvent(int hWnd)
        {
            this.hWnd = hWnd;
        }
    }

    public delegate void _DMapEvents_MouseUpEventHandler(object sender, _DMapEvents_MouseUpEvent e);
    public delegate void _DMapEvents_MouseMoveEventHandler(object sender, _DMapEvents_MouseMoveEvent e);
    public delegate void _DMapEvents_OnDrawBackBufferEventHandler(object sender, _DMapEvents_OnDrawBackBufferEvent e);
    public delegate void _DMapEvents_MapStateEventHandler(object sender, _DMapEvents_MapStateEvent e);

    public class AxMap : Control, ISupportInitialize
    {
        private class Layer
        {
            public int Handle;
            public object Object;
            public string Name = "";
            public bool Visible = true;
            public bool LabelsVisible;
            public bool UseLabelCollision;
        }

        private readonly List<Layer> layers = new List<Layer>();
        private int nextHandle;
        // Requested extents; the visible extents widen one side to keep square pixels.
        private double cx, cy, halfW = 1, halfH = 1;
        private bool hasExtents;
        private Point dragStart;
        private bool dragging;

        public AxMap()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;
        }

        public event _DMapEvents_MouseUpEventHandler MouseUpEvent;
        public event _DMapEvents_MouseMoveEventHandler MouseMoveEvent;
        public event _DMapEvents_OnDrawBackBufferEventHandler OnDrawBackBuffer;
        public event _DMapEvents_MapStateEventHandler MapStateEvent;
        public event EventHandler ExtentsChanged;

        /// <summary>The ActiveX persisted state; kept, not read.</summary>
        public AxHost.State OcxState { get; set; }

        public tkCursorMode CursorMode { get; set; } = tkCursorMode.cmPan;
        /// <summary>
        /// Both flags are only stored and nothing in this class reads them, whereas in MapWinGIS
        /// they change how the map is buffered and how label text is split over lines.
        /// </summary>
        public bool DoubleBuffer { get; set; }
        public bool MultilineLabels { get; set; }

        /// <summary>
        /// Both do nothing here, whereas a Windows Forms AxHost wrapper uses EndInit to create the
        /// hosted ActiveX control, which this plain Control does not have.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        public int NumLayers
        {
            get { return layers.Count; }
        }

        /// <summary>Adds a layer (a Shapefile or any object) on top; the first shapefile sets the extents.</summary>
        public int AddLayer(object Object, bool Visible)
        {
            Layer l = new Layer { Handle = nextHandle++, Object = Object, Visible = Visible };
            layers.Add(l);
            Shapefile sf = Object as Shapefile;
            if (!hasExtents && sf != null && sf.Extents != null) Extents = sf.Extents;
            MapStateEvent?.Invoke(this, new _DMapEvents_MapStateEvent(0));
            Invalidate();
            return l.Handle;
        }

        public void RemoveLayer(int LayerHandle)
        {
            layers.RemoveAll(l => l.Handle == LayerHandle);
            MapStateEvent?.Invoke(this, new _DMapEvents_MapStateEvent(0));
            Invalidate();
        }

        private Layer Find(int handle)
        {
            return layers.Find(l => l.Handle == handle);
        }

        /// <summary>Handle of the layer at a position (0 = bottom), or -1.</summary>
        public int get_LayerHandle(int LayerPosition)
        {
            return LayerPosition >= 0 && LayerPosition < layers.Count ? layers[LayerPosition].Handle : -1;
        }

        /// <summary>The layer's object (e.g. its Shapefile), or null for an unknown handle.</summary>
        public object get_GetObject(int LayerHandle)
        {
            Layer l = Find(LayerHandle);
            return l == null ? null : l.Object;
        }

        public string get_LayerName(int LayerHandle)
        {
            Layer l = Find(LayerHandle);
            return l == null ? "" : l.Name;
        }

        public void set_LayerName(int LayerHandle, string name)
        {
            Layer l = Find(LayerHandle);
            if (l != null) l.Name = name ?? "";
        }

        public void set_LayerVisible(int LayerHandle, bool visible)
        {
            Layer l = Find(LayerHandle);
            if (l != null) l.Visible = visible;
        }

        /// <summary>
        /// Label visibility and label collision are only stored and OnPaint draws no labels at all,
        /// whereas MapWinGIS shows a layer's labels when they are set visible and hides overlapping
        /// ones when collision is on.
        /// </summary>
        public void set_LayerLabelsVisible(int LayerHandle, bool visible)
        {
            Layer l = Find(LayerHandle);
            if (l != null) l.LabelsVisible = visible;
        }

        public void set_UseLabelCollision(int LayerHandle, bool use)
        {
            Layer l = Find(LayerHandle);
            if (l != null) l.UseLabelCollision = use;
        }

        /// <summary>The visible rectangle (an Extents); setting it moves the view and raises ExtentsChanged.</summary>
        public object Extents
        {
            get
            {
                double upp = UnitsPerPixel();
                double w = Math.Max(1, ClientSize.Width) * upp / 2, h = Math.Max(1, ClientSize.Height) * upp / 2;
                MapWinGIS.Extents e = new MapWinGIS.Extents();
                e.SetBounds(cx - w, cy - h, 0, cx + w, cy + h, 0);
                return e;
            }
            set
            {
                MapWinGIS.Extents e = value as MapWinGIS.Extents;
                if (e == null) throw new ArgumentException("Extents expected");
                cx = (e.xMin + e.xMax) / 2;
                cy = (e.yMin + e.yMax) / 2;
                halfW = Math.Max((e.xMax - e.xMin) / 2, 1e-9);
                halfH = Math.Max((e.yMax - e.yMin) / 2, 1e-9);
                hasExtents = true;
                OnExtentsChanged();
            }
        }

        private double UnitsPerPixel()
        {
            double w = Math.Max(1, ClientSize.Width), h = Math.Max(1, ClientSize.Height);
            return Math.Max(2 * halfW / w, 2 * halfH / h);
        }

        private void OnExtentsChanged()
        {
            ExtentsChanged?.Invoke(this, EventArgs.Empty);
            Invalidate();
        }

        public void PixelToProj(double pixelX, double pixelY, ref double projX, ref double projY)
        {
            double upp = UnitsPerPixel();
            projX = cx + (pixelX - ClientSize.Width / 2.0) * upp;
            projY = cy - (pixelY - ClientSize.Height / 2.0) * upp;
        }

        public void ProjToPixel(double projX, double projY, ref double pixelX, ref double pixelY)
        {
            double upp = UnitsPerPixel();
            pixelX = ClientSize.Width / 2.0 + (projX - cx) / upp;
            pixelY = ClientSize.Height / 2.0 - (projY - cy) / upp;
        }

        /// <summary>Draws the map again.</summary>
        public void Redraw()
        {
            Invalidate();
        }

        private void Zoom(double factor, int px, int py)
        {
            double x = 0, y = 0;
            PixelToProj(px, py, ref x, ref y);
            cx = x + (cx - x) * factor;
            cy = y + (cy - y) * factor;
            halfW *= factor;
            halfH *= factor;
            OnExtentsChanged();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        private static short Buttons(MouseButtons b)
        {
            return (short)(((b & MouseButtons.Left) != 0 ? 1 : 0) | ((b & MouseButtons.Right) != 0 ? 2 : 0) | ((b & MouseButtons.Middle) != 0 ? 4 : 0));
        }

        private static short Shift()
        {
            Keys k = ModifierKeys;
            return (short)(((k & Keys.Shift) != 0 ? 1 : 0) | ((k & Keys.Control) != 0 ? 2 : 0) | ((k & Keys.Alt) != 0 ? 4 : 0));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragStart = e.Location;
            dragging = e.Button == MouseButtons.Left && CursorMode == tkCursorMode.cmPan;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
            {
                double upp = UnitsPerPixel();
                cx -= (e.X - dragStart.X) * upp;
                cy += (e.Y - dragStart.Y) * upp;
                dragStart = e.Location;
                OnExtentsChanged();
            }
            MouseMoveEvent?.Invoke(this, new _DMapEvents_MouseMoveEvent(Buttons(e.Button), Shift(), e.X, e.Y));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragging = false;
            if (e.Button == MouseButtons.Left)
            {
                if (CursorMode == tkCursorMode.cmZoomIn) Zoom(0.5, e.X, e.Y);
                else if (CursorMode == tkCursorMode.cmZoomOut) Zoom(2, e.X, e.Y);
            }
            MouseUpEvent?.Invoke(this, new _DMapEvents_MouseUpEvent(Buttons(e.Button), Shift(), e.X, e.Y));
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            int w = Math.Max(1, ClientSize.Width), h = Math.Max(1, ClientSize.Height);
            using (Bitmap back = new Bitmap(w, h))
            {
                using (Graphics g = Graphics.FromImage(back))
                {
                    g.Clear(BackColor);
                    foreach (Layer l in layers)
                    {
                        Shapefile sf = l.Object as Shapefile;
                        if (l.Visible && sf != null) DrawShapes(g, sf);
                    }
                    if (OnDrawBackBuffer != null)
                    {
                        IntPtr hdc = g.GetHdc();
                        try
                        {
                            OnDrawBackBuffer(this, new _DMapEvents_OnDrawBackBufferEvent(hdc.ToInt64()));
                        }
                        finally
                        {
                            g.ReleaseHdc(hdc);
                        }
                    }
                }
                pe.Graphics.DrawImageUnscaled(back, 0, 0);
            }
        }

        /// <summary>
        /// Colours and the 4-pixel point size are fixed here, whereas MapWinGIS styles each
        /// shapefile from its drawing options. Each polygon part is filled on its own, so an inner
        /// ring is painted over rather than cut out as a hole as MapWinGIS does.
        /// </summary>
        private void DrawShapes(Graphics g, Shapefile sf)
        {
            foreach (Shapefile.ShapeParts s in sf.Shapes)
            {
                foreach (double[] xy in s.Parts)
                {
                    PointF[] pts = new PointF[xy.Length / 2];
                    for (int i = 0; i < pts.Length; i++)
                    {
                        double px = 0, py = 0;
                        ProjToPixel(xy[2 * i], xy[2 * i + 1], ref px, ref py);
                        pts[i] = new PointF((float)px, (float)py);
                    }
                    if (s.Kind == Shapefile.Kind.Point)
                        foreach (PointF p in pts) g.FillEllipse(Brushes.DarkBlue, p.X - 2, p.Y - 2, 4, 4);
                    else if (pts.Length >= 2 && s.Kind == Shapefile.Kind.Line)
                        g.DrawLines(Pens.DimGray, pts);
                    else if (pts.Length >= 3)
                    {
                        g.FillPolygon(Brushes.Beige, pts);
                        g.DrawPolygon(Pens.Gray, pts);
                    }
                }
            }
        }
    }
}
