/*
 * Holds one alarm zone as a list of map vertices, draws it, and hit-tests the pointer against the
 * polygon and its handles. Show draws the outline, which is filled once the zone is complete, and
 * then the vertex markers. While nowEditing, Show also rebuilds MidPoints as the halfway point of
 * every edge, including the closing edge. AZpointsHover then stores in curPoint the handle under
 * the pointer, and curAZclick turns a chosen midpoint into a real vertex, so these calls must
 * follow a Show. isHover tests the whole polygon and updates Selected, and every drawing method
 * swallows its exceptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using FM_Library;
using PopupControl;

namespace GMO
{
    /// <summary>
    /// Overrides mapObject's hover, hint and tree-node hooks for a polygon.
    /// </summary>
    class gnAlarmZone:mapObject
    {
        #region Данные

        /// <summary>
        /// Key that gnAlarmZones uses to find, rename and remove this zone.
        /// </summary>
        internal long ID = 0;

        /// <summary>
        /// Vertices in drawing order; each edge joins consecutive entries and, when complete, the
        /// last entry back to the first.
        /// </summary>
        internal List<mapObject> points = new List<mapObject>();
        /// <summary>
        /// When true the outline is closed back to the first vertex and the interior is filled.
        /// </summary>
        internal bool complete = false;
        /// <summary>
        /// Set as a side effect of isHover to its last inside result.
        /// </summary>
        internal bool Selected = false;

        internal string name = "AlarmZone";
        internal fmAlarmFeature AlarmInfo = null;

        /// <summary>
        /// Switches vertex markers from squares to larger circles and makes Show build and draw
        /// edge midpoints.
        /// </summary>
        internal bool nowEditing = false;
        SolidBrush drawBrush = new SolidBrush(Color.DarkRed);
        /// <summary>
        /// Handle found by the last AZpointsHover call, or null; curAZclick reads it.
        /// </summary>
        internal mapObject curPoint = null;
        /// <summary>
        /// MidPoints[i] lies on the edge from points[i-1] to points[i], and index 0 lies on the
        /// closing edge.
        /// </summary>
        internal List<mapObject> MidPoints = new List<mapObject>();

        #endregion

        #region Конструктор

        internal gnAlarmZone()
        {
        }

        #endregion

        #region Отрисовка

        /// <summary>
        /// Отрисовка Гео-зоны
        /// </summary>
        /// <param name="gr"></param>
        /// <param name="z"></param>
        internal void Show(Graphics gr, float z)
        {
            try
            {
                DrawLines(gr, z);
                ShowPoints(gr, z);
                if (nowEditing)
                {
                    //Дополнительные точки в серединах
                    MidPoints.Clear();
                    for (int i = 0; i < points.Count; i++)
                    {
                        mapObject previousPoint = null;
                        // For i = 0 the previous vertex is the last one, so the closing edge also
                        // gets a midpoint and the list matches points.Count.
                        if (i == 0)
                            previousPoint = points[points.Count - 1];
                        else
                            previousPoint = points[i - 1];

                        mapObject MidP = new mapObject();
                        // Previous plus half the difference: previous (10,20) and current (15,40)
                        // give (12,30) with integer coordinates, because half of 5 truncates to 2.
                        MidP.Location.X =
                           (points[i].Location.X - previousPoint.Location.X) / 2 + previousPoint.Location.X;
                        MidP.Location.Y =
                            (points[i].Location.Y - previousPoint.Location.Y) / 2 + previousPoint.Location.Y;
                        // absLocation is halved the same way, so a midpoint promoted by curAZclick
                        // carries both coordinate sets.
                        MidP.absLocation.X =
                           (points[i].absLocation.X - previousPoint.absLocation.X) / 2 + previousPoint.absLocation.X;
                        MidP.absLocation.Y =
                            (points[i].absLocation.Y - previousPoint.absLocation.Y) / 2 + previousPoint.absLocation.Y;
                        MidPoints.Add(MidP);
                    }
                    ShowMidPoints(gr, z);
                }
                else
                {
                    // Outside editing no midpoints exist, so AZpointsHover can only match real
                    // vertices.
                    MidPoints.Clear();
                }
            }
            catch (Exception)
            {
            }
        }

        private void ShowPoints(Graphics gr, float z)
        {
            try
            {
                if (points.Count > 0)
                {
                    // The marker's half-side scales with zoom: z = 1.5 gives th = 6 and a 12 by 12
                    // square, and while editing th becomes 9 for an 18-pixel circle.
                    int th = (int)(z * 4);
                    foreach (mapObject P in points)
                    {
                        if (!nowEditing)
                        {
                            gr.FillRectangle(drawBrush,
                                P.Location.X - th,
                                P.Location.Y - th,
                                2 * th,
                                2 * th);
                            // size records the drawn marker extent on the vertex object itself.
                            P.size = new Size(2 * th, 2 * th);
                        }
                        else
                        {
                            th = (int)(z * 6);
                            gr.FillEllipse(drawBrush,
                                P.Location.X - th,
                                P.Location.Y - th,
                                2 * th,
                                2 * th);
                            P.size = new Size(2 * th, 2 * th);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private void ShowMidPoints(Graphics gr, float z)
        {
            try
            {
                if (points.Count > 0)
                {
                    SolidBrush fillBr = new SolidBrush(Color.Orange);
                    int th = (int)(z * 4);
                    foreach (mapObject P in MidPoints)
                    {
                        // Each midpoint is a dark-red disc of radius 5z under an orange dot of
                        // radius 3z; at z = 1 they are 10 and 6 pixels across.
                        th = (int)(z * 5);
                        gr.FillEllipse(drawBrush,
                            P.Location.X - th,
                            P.Location.Y - th,
                            2 * th,
                            2 * th);
                        P.size = new Size(2 * th, 2 * th);
                        th = (int)(z * 3);
                        gr.FillEllipse(fillBr,
                                P.Location.X - th,
                                P.Location.Y - th,
                                2 * th,
                                2 * th);
                        // size ends up as the inner dot's extent, because it is assigned last.
                        P.size = new Size(2 * th, 2 * th);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void DrawLines(Graphics gr, float z)
        {
            try
            {
                if (points.Count > 0)
                {
                    Pen outlinePen = new Pen(Color.Red);
                    SolidBrush fillBrush = new SolidBrush(Color.FromArgb(50, Color.Red));

                    // AlarmInfo is read before anything is drawn, so it must be set. Allow zones
                    // are green and every other type is red, both filled at alpha 50 of 255.
                    if (AlarmInfo.FeatureType == fmAlarmFeatureEnum.AF_AllowZone)
                    {
                        outlinePen.Color = Color.Green;
                        fillBrush.Color = Color.FromArgb(50, Color.Green);
                    }

                    // Outline width grows with zoom: 3 pixels at z = 1.
                    outlinePen.Width = z * 3;
                    Point[] vertices;
                    // A complete zone gets one extra slot that repeats the first vertex, so A, B,
                    // C become A, B, C, A, the outline closes, and FillPolygon covers the
                    // interior.
                    if (complete)
                        vertices = new Point[points.Count + 1];
                    else
                        vertices = new Point[points.Count];
                    for (int i = 0; i < points.Count; i++)
                    {
                        vertices[i] = points[i].Location;
                    }
                    if (complete)
                    {
                        vertices[points.Count] = vertices[0];
                        gr.FillPolygon(fillBrush, vertices);
                    }

                    // An incomplete zone is drawn as an open polyline. Graphics.DrawLines needs at
                    // least two points, so with a single vertex it throws and only that vertex's
                    // marker is drawn.
                    gr.DrawLines(outlinePen, vertices);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Проверка попадания указателем в полигон зоны
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        internal override bool isHover(Point p)
        {
            bool hh = false;
            // The inherited rect is checked first; a pointer outside it returns false without
            // touching Selected.
            if (!rect.Contains(p))
                return false;
            else
            {
                try
                {
                    //Методом площадей (если сумма площадей 
                    //треугольников с вершинами в указателе и соседних
                    //точках равна площади полигона - то указатель 
                    //попал внутрь полигона)
                    //Модификация метода с избежанием погрешностей

                    bool aa = false;

                    int n = points.Count;

                    int i = 0;
                    int c1 = 0;
                    int c2 = 0;

                    double SSS = 0;

                    double[] XX = new double[0];
                    double[] YY = new double[0];

                    // Slots 1 to n copy the vertices and slot 0 repeats the last one, so the pairs
                    // (i, i+1) for i from 0 to n-1 walk every edge, including the closing one.
                    XX = new double[n + 1];
                    YY = new double[n + 1];

                    for (i = 1; i <= n; i++)
                    {
                        XX[i] = points[i - 1].Location.X;
                        YY[i] = points[i - 1].Location.Y;
                    }
                    XX[0] = XX[n];
                    YY[0] = YY[n];

                    i = 0;
                    c1 = 0;
                    c2 = 0;

                    // The loop stops early when an area is exactly zero, meaning the pointer lies
                    // on that edge's line; the point (0,5) on the square below stops it at once.
                    do
                    {
                        // SSS is twice the signed area of the triangle formed by the edge start,
                        // the pointer and the edge end, and its sign shows the edge side. For the
                        // square (0,0),(10,0),(10,10),(0,10) and the pointer (5,5), every edge
                        // gives -50, so c2 reaches 4.
                        SSS = XX[i] * p.Y + p.X * YY[i + 1] + XX[i + 1] * YY[i] -
                            XX[i + 1] * p.Y - p.X * YY[i] - XX[i] * YY[i + 1];

                        if (SSS > 0)
                        {
                            c1 += 1;
                        }
                        else
                        {
                            c2 += 1;
                        }

                        i += 1;
                    }
                    while (i < n & Math.Abs(SSS) > 0);

                    // The pointer counts as inside only when the last area is nonzero and all n
                    // edges gave the same sign. With no vertices, reading XX[1] throws and the
                    // catch reports no hover.
                    aa = System.Math.Abs(SSS) > 0 & (c1 == n | c2 == n);

                    hh = aa;
                }
                catch (Exception)
                {
                    hh = false;
                }

                if (hh)
                    Selected = true;
                else
                    Selected = false;
                return hh;
            }
        }
        internal bool AZpointsHover(Point p)
        {
            curPoint = null;
            mapObject tP;
            // Midpoints are tried before vertices, so where the two overlap the midpoint wins.
            foreach (mapObject x in MidPoints)
            {
                tP = x;
                if (tP.isHover(p))
                {
                    curPoint = tP;
                    return true;
                }
            }
            foreach (mapObject x in points)
            {
                tP = x;
                if (tP.isHover(p))
                {
                    curPoint = tP;
                    return true;
                }
            }

            curPoint = null;
            return false;
        }
        internal void curAZclick()
        {
            // Acts only when AZpointsHover last hit a midpoint; a hit vertex leaves the list
            // unchanged.
            if (MidPoints.Contains(curPoint))
            {
                for (int i = 0; i < MidPoints.Count; i++)
                {
                    if (MidPoints[i] == curPoint)
                    {
                        // Inserting at index i puts the midpoint between points[i-1] and
                        // points[i]; at index 0 it still sits between the last and first vertex.
                        // The same object stays in MidPoints until the next Show clears that list.
                        points.Insert(i, MidPoints[i]);
                    }
                }
            }
        }

        /// <summary>
        /// The text uses AlarmInfo.Name, not the name field: an allow zone named N reads "Охранная
        /// зона: N", a forbidden one reads "Запретная зона: N", and any other type reads "зона: N".
        /// </summary>
        internal override string getHint()
        {
            string Hint = "";
            if (AlarmInfo == null)
                return "Гео Зона";
            else
            {
                try
                {
                    if (AlarmInfo.FeatureType == fmAlarmFeatureEnum.AF_AllowZone)
                        Hint = "Охранная ";
                    if (AlarmInfo.FeatureType == fmAlarmFeatureEnum.AF_ForbiddenZone)
                        Hint = "Запретная ";
                    Hint += "зона: ";
                    Hint += AlarmInfo.Name;
                    return Hint;
                }
                catch
                {
                    // On failure the partial prefix is returned behind "!!! ".
                    return "!!! " + Hint;
                }
            }
        }

        /// <summary>
        /// Иконка-описание для нода дерева объектов
        /// </summary>
        /// <returns></returns>
        internal override TreeNode getTreeNode()
        {
            TreeNode TN = new TreeNode();
            try
            {
                string Hint = "";
                // A null AlarmInfo throws here and yields a node titled "!!!". A type that is
                // neither allow nor forbidden gets no icon and no prefix.
                if (AlarmInfo.FeatureType == fmAlarmFeatureEnum.AF_AllowZone)
                {
                    Hint = "Охр. зона: ";
                    TN.ImageKey = "zone.png";
                    TN.SelectedImageKey = "zone.png";
                }
                if (AlarmInfo.FeatureType == fmAlarmFeatureEnum.AF_ForbiddenZone)
                {
                    Hint = "Запр. зона: ";
                    TN.ImageKey = "zone_no.png";
                    TN.SelectedImageKey = "zone_no.png";
                }
                //Присваение имени ноду
                TN.Text = Hint + AlarmInfo.Name;
                return TN;
            }
            catch
            {
                return new TreeNode("!!!");
            }
        }
    }
}
