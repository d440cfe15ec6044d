/*
 * Lets the user measure a polyline on one of three host map forms (WinGISForm, IngitForm or
 * GMForm) and, on request, the area it encloses. The constructor hooks the host map's mouse event.
 * Each handler filters for a Ctrl-modified click, converts it to geographic coordinates, appends
 * it to the parallel lists xs and ys, asks refreshLabel for the running length, and hands the
 * point plus that length to the host's canva for drawing. The buttons drop the last node, clear
 * everything, or project the nodes to UTM and compute an area with getSquare5. Closing unhooks the
 * event and clears the drawing before the form disposes itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AxMapWinGIS;
using AxGWXLib;
using FM_Library;

namespace ZenlaTor
{
    public class DistanceDimentionForm : Form
    {
        /// <summary>
        /// Host form passed to the constructor. Every branch compares its exact runtime type, so a
        /// subclass of one of the three map forms matches none of them.
        /// </summary>
        private Form map;
        private Button button1;
        private Button button2;
        /// <summary>
        /// Public. refreshLabel overwrites its whole text, while the area button appends to it.
        /// </summary>
        public Label label1;
        private Button SquereButton;
        private IContainer components = null;

        /// <summary>
        /// Subscribes the OnMouseUp overload whose delegate type fits the matching map control, and
        /// sets that control's cursor or left-mouse mode to its none value. The FormClosing handler
        /// must remove the same handlers, otherwise the map keeps raising events into a disposed
        /// form.
        /// </summary>
        public DistanceDimentionForm(Form form)
        {
            InitializeComponent();
            map = form;
            if (map.GetType() == typeof(WinGISForm))
            {
                ((WinGISForm)map).MainMap.MouseUpEvent += new _DMapEvents_MouseUpEventHandler(OnMouseUp);
                ((WinGISForm)map).MainMap.CursorMode = MapWinGIS.tkCursorMode.cmNone;
            }
            if (map.GetType() == typeof(IngitForm))
            {
                ((IngitForm)map).MainMap.MouseAction += new _IGWControlEvents_MouseActionEventHandler(OnMouseUp);
                ((IngitForm)map).MainMap.mouseLeftType = GWXLib.GWX_MouseType.GWX_MouseTypeNull;
            }
            if (map.GetType() == typeof(GMForm))
            {
                ((GMForm)map).MainMap.MouseUp += new MouseEventHandler(OnMouseUp);
                ((GMForm)map).MainMap.CursorMode = GM_engine.GM_control.tkCursorMode.cmNone;
            }
        }

        /// <summary>
        /// Parallel node lists: index i in both lists is the same node, and every add or remove
        /// touches both, so their counts stay equal. refreshLabel passes ys[i] before xs[i] to
        /// GeogrToMetric, and the area code treats xs as longitude when choosing a UTM zone.
        /// </summary>
        List<double> xs = new List<double>();
        List<double> ys = new List<double>();
        #region WinggisMap
        private void OnMouseUp(object sender, _DMapEvents_MouseUpEvent e)
        {
            try
            {
                // Proceeds only when the event's shift value is exactly 2; any other modifier
                // state, including none, is ignored.
                if (e.shift != 2) return;
                double x = 0;
                double y = 0;
                ((WinGISForm)map).MainMap.PixelToProj(e.x, e.y, ref x, ref y);
                double[] p = new double[2];
                double[] p_screen = new double[2];
                p_screen[0] = x; p_screen[1] = y;

                bool answ = false;
                MapWinGIS.Shapefile shapefile = (MapWinGIS.Shapefile)((WinGISForm)map).MainMap.get_GetObject(((WinGISForm)map).MainMap.get_LayerHandle(0));
                // Reprojection needs the layer at handle index 0 to be a shapefile with a
                // projection. Otherwise x and y stay in map units, are stored that way in xs and
                // ys, and answ stays false.
                if (shapefile != null && shapefile.Projection != null)
                {
                    answ = MapWinGeoProc.SpatialReference.ProjectPoint(ref x, ref y, shapefile.Projection, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");
                }
                p[0] = x; p[1] = y;

                // The point is appended before refreshLabel is evaluated as an argument below, so
                // the new segment is already included in the length passed to addDistancePoint.
                xs.Add(x);
                ys.Add(y);

                ((WinGISForm)map).canva.addDistancePoint(p, p_screen, refreshLabel());
                ((WinGISForm)map).MainMap.Redraw();
            }
            catch (Exception er)
            {
                // Errors from conversion or drawing go to MainForm.OnError instead of escaping the
                // map event.
                MainForm.OnError(er, true);
            }
        }
        #endregion
        #region IngitMap
        private void OnMouseUp(object sender, _IGWControlEvents_MouseActionEvent e)
        {
            try
            {
                // Requires a left-button release with exactly Ctrl held; ModifierKeys is compared
                // for equality, so Ctrl+Shift is ignored.
                if (e.action != GWXLib.tagGWX_MouseAction.GWX_LButtonUp || Control.ModifierKeys != Keys.Control) return;
                double x = 0;
                double y = 0;
                ((IngitForm)map).MainMap.Dev2Geo(e.x, e.y, out x, out y);
                double[] p = new double[2];
                // Dev2Geo's outputs are stored swapped: its y goes to p[0] and xs, and its x goes
                // to p[1] and ys. The same array is used as both the geographic point and the
                // screen point for the canvas.
                p[0] = y; p[1] = x;
                xs.Add(y);
                ys.Add(x);
                ((IngitForm)map).canva.addDistancePoint(p, p, refreshLabel());
                ((IngitForm)map).MainMap.Refresh();
            }
            catch (Exception er)
            {
                MainForm.OnError(er, true);
            }
        }
        #endregion
        #region GMMap
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // Same filter as the Ingit handler, applied to a WinForms MouseUp: left button
                // with exactly Ctrl held.
                if (e.Button != MouseButtons.Left || Control.ModifierKeys != Keys.Control) return;
                double x = 0;
                double y = 0;
                // Coordinates come straight from XToGeo and YToGeo with no reprojection, and p
                // again serves as the screen point too.
                x = ((GMForm)map).MainMap.XToGeo(e.X);
                y = ((GMForm)map).MainMap.YToGeo(e.Y);
                double[] p = new double[2];
                p[0] = x; p[1] = y;
                xs.Add(x);
                ys.Add(y);
                ((GMForm)map).canva.addDistancePoint(p, p, refreshLabel());
                ((GMForm)map).MainMap.Refresh();
            }
            catch (Exception er)
            {
                MainForm.OnError(er, true);
            }
        }
        #endregion
        /// <summary>
        /// Sums GeogrToMetric over each consecutive pair of nodes, so n nodes give n-1 segments and
        /// fewer than two nodes give 0. No closing segment back to the first node is added. Writes
        /// the total and the node count into label1 and returns the same total.
        /// </summary>
        private double refreshLabel()
        {
            double res = 0;
            if (xs.Count >= 2)
                for (int i = 0; i < xs.Count - 1; i++)
                {
                    res += WinGISClass.GeogrToMetric(ys[i], xs[i], ys[i + 1], xs[i + 1], 0, 0);
                }

            string str_res = "0";
            // The custom format has no mandatory digits, so 1234.56 shows as 1234.6, and a zero
            // total keeps the literal "0" set above.
            if (res > 0) str_res = res.ToString("###########.#");
            if (res > 0 && res < 1) str_res += "0";
            label1.Text = string.Format("Общая дистанция: {0} м (число узлов: {1})", str_res, xs.Count);
            return res;
        }
        #region Buttons
        /// <summary>
        /// Removes the newest node from both lists and from the canvas; with no nodes it returns
        /// before touching the canvas. refreshLabel runs last so the label reflects the shortened
        /// lists.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (xs.Count == 0) return;
            xs.RemoveAt(xs.Count - 1);
            ys.RemoveAt(ys.Count - 1);

            if (map.GetType() == typeof(WinGISForm))
            {
                ((WinGISForm)map).canva.DeleteDistancePoint();
                ((WinGISForm)map).MainMap.Refresh();
            }
            if (map.GetType() == typeof(IngitForm))
            {
                ((IngitForm)map).canva.DeleteDistancePoint();
                ((IngitForm)map).MainMap.Refresh();
            }
            if (map.GetType() == typeof(GMForm))
            {
                ((GMForm)map).canva.DeleteDistancePoint();
                ((GMForm)map).MainMap.Refresh();
            }
            refreshLabel();
        }

        /// <summary>
        /// Clears all nodes and the canvas drawing. FormClosing also calls this with null
        /// EventArgs, which the method never reads.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            xs.Clear();
            ys.Clear();
            if (map.GetType() == typeof(WinGISForm))
            {
                ((WinGISForm)map).canva.DeleteDistance();
                ((WinGISForm)map).MainMap.Refresh();
            }
            if (map.GetType() == typeof(IngitForm))
            {
                ((IngitForm)map).canva.DeleteDistance();
                ((IngitForm)map).MainMap.Refresh();
            }
            if (map.GetType() == typeof(GMForm))
            {
                ((GMForm)map).canva.DeleteDistance();
                ((GMForm)map).MainMap.Refresh();
            }
            refreshLabel();
        }
        /// <summary>
        /// Removing with new delegate instances works because delegate equality compares target and
        /// method, so these detach the handlers added in the constructor. The drawing is then
        /// cleared through button2_Click before the form disposes itself.
        /// </summary>
        private void DistanceDimentionForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (map.GetType() == typeof(WinGISForm)) ((WinGISForm)map).MainMap.MouseUpEvent -= new _DMapEvents_MouseUpEventHandler(OnMouseUp);
            if (map.GetType() == typeof(IngitForm)) ((IngitForm)map).MainMap.MouseAction -= new _IGWControlEvents_MouseActionEventHandler(OnMouseUp);
            if (map.GetType() == typeof(GMForm)) ((GMForm)map).MainMap.MouseUp -= new MouseEventHandler(OnMouseUp);
            button2_Click(this, null);
            Dispose();
        }

        private void DistanceDimentionForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
        }

        /// <summary>
        /// Needs at least three nodes. The nodes are projected from WGS84 longitude/latitude into
        /// one UTM zone in metres. The result is appended to label1, so repeated clicks keep
        /// appending until the next refreshLabel call rewrites the text.
        /// </summary>
        private void SquereButton_Click(object sender, EventArgs e)
        {
            if (xs.Count < 3)
            {
                MessageBox.Show("Для обсчета площади необходимо не менее 3 точек");
                return;
            }
            try
            {
                List<double> list_x = new List<double>();
                List<double> list_y = new List<double>();
                // For non-negative xs[0], 37.6 gives 37.6/6 + 31 = 37.27, truncated to 37. For
                // negative values the integer branch applies: -74.3 truncates to -74, (180 - 74)/6
                // is integer 17, plus 1 gives 18.
                int zone = (int)(xs[0] / 6 + 31);
                if (xs[0] < 0)
                {
                    zone = (int)((180 + (int)xs[0]) / 6 + 1);
                }
                double x, y;
                bool resProj;
                // Every node uses the zone of the first node, even when later nodes lie in a
                // neighbouring zone.
                for (int i = 0; i < xs.Count; i++)
                {
                    x = xs[i];
                    y = ys[i];
                    resProj = MapWinGeoProc.SpatialReference.ProjectPoint(ref x, ref y, "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs", "+proj=utm +zone=" + zone.ToString() + " +ellps=WGS84 +units=m +no_defs");
                    list_x.Add(x);
                    list_y.Add(y);
                }


                double square = getSquare5(list_x, list_y);

                if (square < 0) square = 0;
                if (square >= 0)
                {
                    // ga is in hectares (1 ha = 10 000 m²). Below 100 000 m² the area is shown in
                    // m², otherwise in km²; for example, 250 000 m² prints as 0.25 km² and 25 ha.
                    double ga = square * 0.0001;
                    if (square < 100000) label1.Text += String.Format("\nПлощадь:{0} кв.м. ({1} га)", square.ToString("#####0"), ga.ToString("######0.###"));
                    else label1.Text += String.Format("\nПлощадь: {0} кв.км. ({1} га)", (square / 1000000).ToString("#####0.###"), ga.ToString("######0.###"));
                }
            }
            catch (Exception er)
            {
                MainForm.OnError(er, true);
            }
        }

        /// <summary>
        /// Walks every vertex with wraparound neighbours. The first term, x[0]*(y[n-1]-y[1]), and
        /// the last term, x[n-1]*(y[n-2]-y[0]), are added, while each middle term
        /// x[i]*(y[i+1]-y[i-1]) is subtracted. Returns half the absolute sum, or 0 after reporting
        /// an exception. The i+1 index at i == 0 needs n of at least 2.
        /// </summary>
        private double getSquare5(List<double> x, List<double> y)
        {
            int n = x.Count;
            double sum1 = 0;
            double result = 0;
            try
            {
                for (int i = 0; i < n; i++)
                {
                    double sum;
                    if (i == 0)
                    {
                        sum = x[i] * (y[n - 1] - y[i + 1]);
                        sum1 += sum;
                    }
                    else
                    {
                        if (i == n - 1)
                        {
                            sum = x[i] * (y[i - 1] - y[0]);
                            sum1 += sum;
                        }
                        else
                        {
                            sum = x[i] * (y[i + 1] - y[i - 1]);
                            sum1 = (sum1 - sum);
                        }
                    }
                }

                result = Math.Abs(sum1 / 2);
            }
            catch (Exception er)
            {
                MainForm.OnError(er, true);
            }
            return result;
        }

        /// <summary>
        /// checkPolygon sets isOk and FirstPoint, and area computes only when isOk is true, so
        /// checkPolygon must run first.
        /// </summary>
        public class fmPolygon
        {
            public List<double> xs = new List<double>();
            public List<double> ys = new List<double>();
            /// <summary>
            /// End index of the first edge that failed the one-side test; area uses it as the apex
            /// of its triangle fan.
            /// </summary>
            public int FirstPoint = 0;
            public bool isOk = false;

            public double area()
            {
                // Returns 0 while unchecked or failed, and -1 if a distance call throws.
                if (!isOk) return 0;

                CountDistanceClass distClass = new CountDistanceClass();
                double result = -1;
                try
                {
                    // Sums Heron areas of triangles (FirstPoint, i, i+1) for each edge i to i+1.
                    // It skips the two edges that touch FirstPoint, which would form degenerate
                    // triangles. The closing edge from the last vertex to the first is outside the
                    // loop.
                    double s = 0;
                    for (int i = 0; i < xs.Count - 1; i++)
                    {
                        if (i == FirstPoint || i == FirstPoint - 1) continue;
                        double a = distClass.Distance(xs[FirstPoint], ys[FirstPoint], xs[i], ys[i], 0, 0);
                        double b = distClass.Distance(xs[FirstPoint], ys[FirstPoint], xs[i + 1], ys[i + 1], 0, 0);
                        double c = distClass.Distance(xs[i], ys[i], xs[i + 1], ys[i + 1], 0, 0);
                        double d = (a + b + c) / 2;
                        // Heron: with half-perimeter d, area = sqrt(d(d-a)(d-b)(d-c)); for
                        // example, sides 3, 4 and 5 give d = 6 and sqrt(6·3·2·1) = 6.
                        d = Math.Sqrt(d * (d - a) * (d - b) * (d - c));
                        s = s + d;
                    }
                    result = s;
                }
                catch (Exception er)
                {
                    MainForm.OnError(er, false);
                }
                return result;
            }

            /// <summary>
            /// For each edge i to i+1 (the closing edge excluded), passes consecutive pairs of the
            /// remaining vertices, with the edge's endpoints, to alglib.isos.ispointsononeside. One
            /// false result marks the edge bad, and the first bad edge sets FirstPoint to its end
            /// index. Any bad edge leaves isOk false; none sets it true. Returns false after an
            /// exception.
            /// </summary>
            public bool checkPolygon()
            {
                bool result = false;
                try
                {
                    int badEdgeCount = 0;
                    for (int i = 0; i < xs.Count - 1; i++)
                    {
                        int p = i;
                        int p2 = i + 1;
                        List<int> ppp = new List<int>();
                        for (int j = 0; j < xs.Count; j++)
                        {
                            if (j == p || j == p2) continue;
                            ppp.Add(j);
                        }
                        bool somweErr = true;
                        for (int j = 0; j < ppp.Count - 1; j++)
                        {
                            if (!alglib.isos.ispointsononeside(xs[ppp[j]], ys[ppp[j]], xs[ppp[j + 1]], ys[ppp[j + 1]], xs[p], ys[p], xs[p2], ys[p2]))
                            {
                                somweErr = false;
                                break;
                            }
                        }
                        if (!somweErr)
                        {
                            if (badEdgeCount == 0) FirstPoint = p2;
                            badEdgeCount++;
                        }
                    }
                    if (badEdgeCount >= 1)
                    {
                        isOk = false;
                        return false;
                    }
                    isOk = true;
                    result = isOk;
                }
                catch (Exception er)
                {
                    MainForm.OnError(er, false);
                }
                return result;
            }
        }


        /// <summary>
        /// Turns each node into distances from node 0 via CountDistanceClass, changing only one
        /// coordinate per call. Distances carry no sign, so every offset is non-negative. Then it
        /// applies the trapezoid sum (x[i]+x[i+1])(y[i]-y[i+1])/2 over consecutive pairs, without
        /// the closing pair. Each pair's first vertex is also appended to square.txt under the
        /// startup path.
        /// </summary>
        private double getSquare4(List<double> list_x, List<double> list_y)
        {
            double result = -1;
            try
            {
                List<double> x = new List<double>();
                List<double> y = new List<double>();

                x.Add(0);
                y.Add(0);

                CountDistanceClass distClass = new CountDistanceClass();

                double dist;
                double dist2;
                for (int i = 1; i < list_x.Count; i++)
                {
                    dist = distClass.Distance(list_y[0], list_x[0], list_y[0], list_x[i], 0, 0);
                    dist2 = distClass.Distance(list_y[0], list_x[0], list_y[i], list_x[0], 0, 0);

                    y.Add(dist2);
                    x.Add(dist);
                }

                double s = 0;

                for (int i = 0; i < x.Count - 1; i++)
                {
                    s += ((x[i] + x[i + 1]) * (y[i] - y[i + 1]));
                    System.IO.File.AppendAllText(Application.StartupPath + @"\square.txt", String.Format("x[{0}]={1}, y[{0}]={2}\n", i, x[i], y[i]));
                }
                s /= 2;
                result = Math.Abs(s);
            }
            catch (Exception er)
            {
                MainForm.OnError(er, true);
            }
            return result;
        }
        /// <summary>
        /// Fan-triangulates from node 0 with Heron's formula over triangles (0, i, i+1) for i from
        /// 1 to Count-3; with 5 nodes that is (0,1,2) and (0,2,3). Returns -1 if a distance call
        /// throws.
        /// </summary>
        private double getSquare2(List<double> list_x, List<double> list_y)
        {
            CountDistanceClass distClass = new CountDistanceClass();
            double result = -1;
            try
            {
                double sNow = 0;
                for (int i = 1; i < list_x.Count - 2; i++)
                {
                    double a = distClass.Distance(list_x[0], list_y[0], list_x[i], list_y[i], 0, 0);
                    double b = distClass.Distance(list_x[0], list_y[0], list_x[i + 1], list_y[i + 1], 0, 0);
                    double c = distClass.Distance(list_x[i], list_y[i], list_x[i + 1], list_y[i + 1], 0, 0);
                    double p = (a + b + c) / 2;
                    sNow += Math.Sqrt(p * (p - a) * (p - b) * (p - c));
                }
                result = sNow;
            }
            catch (Exception er)
            {
                MainForm.OnError(er, true);
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Copies every node but the last into an fmPolygon, then loops. If checkPolygon passes,
        /// that polygon is kept and the loop ends. Otherwise it is cut at FirstPoint into points
        /// 0..FirstPoint, kept only if it passes its own check, and a remainder of point 0 plus
        /// FirstPoint..end, which is checked next. For example, 6 points with FirstPoint 3 give
        /// 0,1,2,3 and 0,3,4,5. Returns the sum of area() over kept pieces, or -1.
        /// </summary>
        private double getSquare3(List<double> list_x, List<double> list_y)
        {
            double result = -1;
            try
            {
                fmPolygon poly = new fmPolygon();
                for (int i = 0; i < list_x.Count - 1; i++)
                {
                    poly.xs.Add(list_x[i]);
                    poly.ys.Add(list_y[i]);
                }
                List<fmPolygon> okPolys = new List<fmPolygon>();
                List<fmPolygon> badPolys = new List<fmPolygon>();
                bool working = true;

                while (working)
                {
                    MainForm.addToLog("check poligon");
                    bool isOk = poly.checkPolygon();
                    MainForm.addToLog("end check poligon: " + isOk.ToString());
                    if (isOk)
                    {
                        okPolys.Add(poly);
                        working = false;
                    }
                    else
                    {
                        fmPolygon okPolyA = new fmPolygon();
                        for (int i = 0; i <= poly.FirstPoint; i++)
                        {
                            okPolyA.xs.Add(poly.xs[i]);
                            okPolyA.ys.Add(poly.ys[i]);
                            MainForm.addToLog("ok poligon point: " + i.ToString());
                        }
                        if (okPolyA.checkPolygon())
                        {
                            okPolyA.isOk = true;
                            okPolys.Add(okPolyA);
                        }
                        else badPolys.Add(okPolyA);

                        List<double> nextPolyX = new List<double>();
                        List<double> nextPolyY = new List<double>();

                        nextPolyX.Add(poly.xs[0]);
                        nextPolyY.Add(poly.ys[0]);

                        for (int i = poly.FirstPoint; i < poly.xs.Count; i++)
                        {
                            nextPolyX.Add(poly.xs[i]);
                            nextPolyY.Add(poly.ys[i]);
                            MainForm.addToLog("other poligon point: " + i.ToString());
                        }
                        poly.xs = nextPolyX;
                        poly.ys = nextPolyY;
                    }
                }

                double res = 0;
                for (int i = 0; i < okPolys.Count; i++)
                    res += okPolys[i].area();

                result = res;
            }
            catch (Exception er)
            {
                MainForm.OnError(er, true);
            }
            return result;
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
        /// Builds a fixed tool window kept on top, with label1 holding the initial Ctrl-click
        /// prompt. button1, SquereButton and button2 are wired to remove-last, area and clear.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SquereButton = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(297, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Укажите на карте первую точку (удерживая клавишу Ctrl)";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // button1
            // 
            this.button1.Location = new Point(15, 62);
            this.button1.Name = "button1";
            this.button1.Size = new Size(146, 24);
            this.button1.TabIndex = 1;
            this.button1.Text = "Удалить последний узел";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new Point(269, 62);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 24);
            this.button2.TabIndex = 2;
            this.button2.Text = "Очистить";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // SquereButton
            // 
            this.SquereButton.Location = new Point(179, 62);
            this.SquereButton.Name = "SquereButton";
            this.SquereButton.Size = new Size(73, 24);
            this.SquereButton.TabIndex = 3;
            this.SquereButton.Text = "Площадь";
            this.SquereButton.UseVisualStyleBackColor = true;
            this.SquereButton.Click += new EventHandler(this.SquereButton_Click);
            // 
            // DistanceDimentionForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(356, 90);
            this.Controls.Add(this.SquereButton);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "DistanceDimentionForm";
            this.Text = "Измерение расстояния";
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.DistanceDimentionForm_FormClosing);
            this.Load += new EventHandler(this.DistanceDimentionForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
