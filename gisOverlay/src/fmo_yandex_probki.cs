/*
 * Draws colour-coded polylines for the nodes of one selected region over the map, plus a small
 * info box in the top-right corner with that region's local time, level and hint. checkUI calls
 * CheckRegions to pick currentRegion, which is the first region in YP_regiones whose bounding box
 * touches the visible area, and then shows or hides FMO.YPbutton. Draw and DrawUI only read that
 * selection. CheckRegions also resets FMO.isYandex and clears the node lists of regions it passes
 * over, so these are shared with the canvas. Each public method catches its own exceptions and
 * passes the message to FMO.log.
 */
using System;
using System.Collections.Generic;
using FM_Library;
using System.Drawing;

namespace gisOverlay
{
    class fmo_yandex_probki
    {
        /// <summary>
        /// Owning canvas; it supplies coordinate conversion, visible bounds, per-pixel resolution,
        /// the YPbutton control and logging.
        /// </summary>
        gisCanva FMO;
        /// <summary>
        /// Candidate regions, scanned in list order by CheckRegions; the first one that touches the
        /// view is selected.
        /// </summary>
        public List<fmo_YP_Region> YP_regiones = new List<fmo_YP_Region>();

        /// <summary>
        /// Region read by Draw and DrawUI; null when no region touches the view or the map level is
        /// below 11.
        /// </summary>
        public fmo_YP_Region currentRegion;

        /// <summary>
        /// Used only by the slow path of Draw, to convert inMapCoord_X/Y into screen points.
        /// </summary>
        public GM_math gmm = new GM_math();
        public fmo_yandex_probki(gisCanva fmo)
        {
            FMO = fmo;
        }
        public void Draw(Graphics gr)
        {
            try
            {
                if (YP_regiones.Count == 0)
                    return;

                if (currentRegion == null)
                    return;

                if (!FMO.isYandex) return;

                if (currentRegion.loading)
                    return;

                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                // When the resolution is positive on both axes, Draw converts Lon/Lat through the
                // canvas and merges segments too short to see; otherwise every segment is drawn
                // through gmm.
                bool isFastRender = false;
                if (FMO.ResX > 0 && FMO.ResY > 0)
                    isFastRender = true;

                Color cc, cNext;
                Pen trafficPen, arrowPen, centrePen;
                gnBaseObject bp;
                foreach (fmo_YP_Node node in currentRegion.nodes)
                {
                    // A polyline needs at least two points, so single-point nodes are skipped.
                    if (node.posList.Count >= 2)
                    {
                        // A type missing from the switch keeps the default Color, which has zero
                        // alpha. cNext, the colour of the thin overlay line, is white except on
                        // yellow segments, where it is black.
                        cc = new Color();
                        cNext = Color.White;
                        switch (node.type)
                        {
                            case YP_node_type.free:
                                cc = Color.Green;
                                break;
                            case YP_node_type.light:
                                cc = Color.Yellow;
                                cNext = Color.Black;
                                break;
                            case YP_node_type.hard:
                                cc = Color.Red;
                                break;
                            case YP_node_type.closed:
                                cc = Color.Maroon;
                                break;
                        }
                        // Each segment is a 5 px coloured line with a 1 px centre line on top.
                        // arrowPen adds an arrow head and centrePen does not.
                        trafficPen = new Pen(cc, 5);
                        arrowPen = new Pen(cNext);
                        centrePen = new Pen(cNext);
                        arrowPen.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
                        // bp is the start of the segment being drawn. It stays null until an
                        // on-screen point is reached, so segments lying wholly before the view are
                        // skipped.
                        bp = null;
                        if (node.posList[0].onScreen())
                        {
                            bp = node.posList[0] as gnBaseObject;
                            bp.ObjectBasePoint = FMO.goOverlayConvertPoint(bp.Lon, bp.Lat);
                        }
                        for (int i = 1; i < node.posList.Count; i++)
                        {
                            {
                                if (bp == null)
                                {
                                    // When point i is on screen, its predecessor becomes the start
                                    // even if that predecessor is off screen, so the segment
                                    // entering the view is still drawn.
                                    if (!node.posList[i].onScreen())
                                        continue;

                                    bp = node.posList[i - 1] as gnBaseObject;
                                    bp.ObjectBasePoint = FMO.goOverlayConvertPoint(bp.Lon, bp.Lat);
                                }
                                if (isFastRender)
                                {

                                    // A segment no longer than two pixels' worth of degrees on
                                    // both axes is not drawn, and bp is kept, so the next point
                                    // joins from the same start. With ResX 0.0001, a step of
                                    // 0.00015 in Lon is merged.
                                    if (isLongLine(bp.Lon, bp.Lat, node.posList[i].Lon, node.posList[i].Lat))
                                    {

                                        node.posList[i].ObjectBasePoint = FMO.goOverlayConvertPoint(node.posList[i].Lon, node.posList[i].Lat);
                                        gr.DrawLine(trafficPen, bp.ObjectBasePoint, node.posList[i].ObjectBasePoint);

                                        // Segments longer than 15 px, and the node's last segment,
                                        // get an arrow head; shorter ones get only the plain
                                        // centre line.
                                        if (isLongLine(bp.ObjectBasePoint, node.posList[i].ObjectBasePoint) || i == node.posList.Count - 1)
                                            gr.DrawLine(arrowPen, bp.ObjectBasePoint, node.posList[i].ObjectBasePoint);
                                        else
                                            gr.DrawLine(centrePen, bp.ObjectBasePoint, node.posList[i].ObjectBasePoint);

                                        // The end point becomes the next start only after its
                                        // segment has been drawn.
                                        bp = node.posList[i] as gnBaseObject;
                                    }
                                }
                                else
                                {
                                    // Converts the end point through gmm and joins it to the
                                    // previous point's stored ObjectBasePoint. For the first drawn
                                    // segment, that point was set through
                                    // FMO.goOverlayConvertPoint above.
                                    node.posList[i].ObjectBasePoint = gmm.OverlayConvertPointDelegate(node.posList[i].inMapCoord_X, node.posList[i].inMapCoord_Y);
                                    gr.DrawLine(trafficPen, node.posList[i - 1].ObjectBasePoint, node.posList[i].ObjectBasePoint);
                                    if (isLongLine(node.posList[i - 1].ObjectBasePoint, node.posList[i].ObjectBasePoint) || i == node.posList.Count - 1)
                                        gr.DrawLine(arrowPen, node.posList[i - 1].ObjectBasePoint, node.posList[i].ObjectBasePoint);
                                    else
                                        gr.DrawLine(centrePen, node.posList[i - 1].ObjectBasePoint, node.posList[i].ObjectBasePoint);
                                }

                            }
                        }
                        // Pens are created for each node and released here after all of its
                        // segments are drawn.
                        trafficPen.Dispose();
                        arrowPen.Dispose();
                        centrePen.Dispose();
                    }


                }
            }
            catch (Exception Ex)
            {
                FMO.log("fmo_yandex_probki.Draw: " + Ex.Message);
            }
        }

        /// <summary>
        /// Re-selects the region. If none is selected, it hides the button and resets its image;
        /// otherwise it pins the button to the right edge of FMO.main and shows it.
        /// </summary>
        public void checkUI()
        {
            try
            {
                CheckRegions();
                if (currentRegion == null)
                {
                    FMO.YPbutton.Visible = false;
                    FMO.YPbutton.Image = resImages.YPsmoke;
                    return;
                }

                FMO.YPbutton.Left = FMO.main.Width - FMO.YPbutton.Width;
                FMO.YPbutton.Visible = true;
            }
            catch (Exception Ex)
            {
                FMO.log("fmo_yandex_probki.DrawUI: " + Ex.Message);
            }
        }
        public void DrawUI(Graphics gr)
        {
            try
            {
                if (currentRegion == null)
                    return;

                if (!FMO.isYandex) return;


                // The box is 79 px wide, or the hint width plus 10 when that is larger. Its height
                // is 12 px per line plus 10, so time, level and hint give 3*12+10 = 46 px. The box
                // sits 2 px from the right edge at y 27.
                int paddingW = 79;
                int lineCount = 1;
                int paddingH = 12;

                int left = FMO.main.Width;

                Pen p = new Pen(Color.CornflowerBlue, 2);
                using (SolidBrush pb = new SolidBrush(Color.CornflowerBlue)) p.Brush = pb;
                Font f = new Font("MS Sans Serif", 9, FontStyle.Regular);
                Font f2 = new Font("MS Sans Serif", 9, FontStyle.Bold);
                SolidBrush fb = new SolidBrush(Color.DodgerBlue);
                SolidBrush fb2 = new SolidBrush(Color.Black);
                SolidBrush b = new SolidBrush(Color.FromArgb(200, Color.LightGray));
                if (!string.IsNullOrEmpty(currentRegion.hint))//подсказка
                {
                    paddingW = (int)(gr.MeasureString(currentRegion.hint, f).Width) + 10;
                    if (paddingW < 79)
                        paddingW = 79;
                    lineCount += 1;//подсказка
                }
                if (!string.IsNullOrEmpty(currentRegion.level)) //уровень
                    lineCount += 1;
                paddingH = lineCount * paddingH + 10;

                left = left - paddingW - 2;

                gr.FillRectangle(b, left, 27, paddingW - 1, paddingH - 1);
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                // Four 5 px quarter arcs round the corners; the straight edges below start and
                // stop 3 px in from each corner to meet them.
                gr.DrawArc(p, left, 27, 5, 5, 180, 90);//верхний левый
                gr.DrawArc(p, left + paddingW - 7, 27, 5, 5, 270, 90);//верхний правый
                gr.DrawArc(p, left, 27 + paddingH - 6, 5, 5, 90, 90);//нижний левый
                gr.DrawArc(p, left + paddingW - 7, 27 + paddingH - 6, 5, 5, 0, 90);//нижний правый

                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                gr.DrawLine(p, left, 30, left, 30 + paddingH - 6);//левая
                gr.DrawLine(p, left + 3, 27, left + paddingW - 4, 27);//верхняя
                gr.DrawLine(p, left + paddingW - 1, 30, left + paddingW - 1, 30 + paddingH - 6);//правая
                gr.DrawLine(p, left + 3, 27 + paddingH, left + paddingW - 4, 27 + paddingH);//нижняя

                // A localTime of "--:--" is treated as not yet loaded, and a loading message is
                // drawn in its place.
                if (currentRegion.localTime != "--:--")
                    gr.DrawString(currentRegion.localTime, f2, fb2, left + 5, 30);//время
                else
                    gr.DrawString("Загрузка...", f, fb2, left + 5, 30);//время


                // Once the time line is counted off, lineCount holds the level and hint lines
                // still to draw. li is the row index, 12 px per row below y 30.
                lineCount -= 1;//время
                int li = 1;

                if (!string.IsNullOrEmpty(currentRegion.level) && lineCount > 0) //уровень
                {
                    // Appends a unit word in the grammatical form for the number: one form for 1,
                    // another for 2 to 4, and a third for any other value shorter than 3
                    // characters, so "7" gains the third form. Longer strings are shown unchanged.
                    string str = currentRegion.level;
                    if (str == "1") str = str + " балл";
                    if (str == "2") str = str + " балла";
                    if (str == "3") str = str + " балла";
                    if (str == "4") str = str + " балла";
                    if (str.Length < 3) str = str + " баллов";
                    gr.DrawString(str, f, fb, left + 5, 30 + li * 12);//уровень
                    lineCount -= 1;//уровень
                    li += 1;
                }

                if (!string.IsNullOrEmpty(currentRegion.hint) && lineCount > 0)//подсказка
                {
                    gr.DrawString(currentRegion.hint, f, fb, left + 5, 30 + li * 12);//подсказка
                    lineCount -= 1;//подсказка
                    li += 1;
                }
                p.Dispose(); f.Dispose(); f2.Dispose(); fb.Dispose(); fb2.Dispose(); b.Dispose();
            }
            catch (Exception Ex)
            {
                FMO.log("fmo_yandex_probki.DrawUI: " + Ex.Message);
            }

        }

        /// <summary>
        /// Below map level 11, the region is dropped and its nodes are cleared; a null GMC skips
        /// this check. Otherwise the current region is kept while it still touches the view. If it
        /// no longer does, the list is rescanned from the start, the first match is selected, and
        /// each region checked before that match has its nodes cleared.
        /// </summary>
        private void CheckRegions()
        {
            if (FMO.GMC != null)
                if (FMO.GMC.settings.GM_Level < 11)
                {
                    if (currentRegion != null)
                        currentRegion.nodes.Clear();
                    currentRegion = null;
                    FMO.isYandex = false;
                    return;
                }


            if (currentRegion != null)
                if (CheckRegion(currentRegion))
                    return;

            FMO.isYandex = false;
            currentRegion = null;
            foreach (fmo_YP_Region reg in YP_regiones)
            {
                if (CheckRegion(reg))
                {
                    currentRegion = reg;
                    return;
                }
                else
                    reg.nodes.Clear();
            }
        }
        /// <summary>
        /// Returns true if any corner of the region's box is on screen, or if any corner of the
        /// screen bounds (Longitude1/2, Latitude1/2) lies inside the region.
        /// </summary>
        private bool CheckRegion(fmo_YP_Region reg)
        {
            if (FMO.isInScreen(reg.HiPoint.Lon, reg.HiPoint.Lat))
                return true;
            if (FMO.isInScreen(reg.HiPoint.Lon, reg.LowPoint.Lat))
                return true;
            if (FMO.isInScreen(reg.LowPoint.Lon, reg.LowPoint.Lat))
                return true;
            if (FMO.isInScreen(reg.LowPoint.Lon, reg.HiPoint.Lat))
                return true;

            if (reg.isInRegion(FMO.Longitude1, FMO.Latitude1))
                return true;
            if (reg.isInRegion(FMO.Longitude1, FMO.Latitude2))
                return true;
            if (reg.isInRegion(FMO.Longitude2, FMO.Latitude1))
                return true;
            if (reg.isInRegion(FMO.Longitude2, FMO.Latitude2))
                return true;
            return false;
        }
        /// <summary>
        /// Screen-space test that is true when the points are more than 15 px apart. (0,0) and
        /// (9,12) are exactly 15 apart and give false.
        /// </summary>
        private bool isLongLine(Point p1, Point p2)
        {
            double d = Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
            if (d > 15)//15 пикселей
                return true;
            return false;
        }
        /// <summary>
        /// Geographic test that is true when the points differ by more than twice ResX in Lon or
        /// twice ResY in Lat.
        /// </summary>
        private bool isLongLine(double x1, double y1, double x2, double y2)
        {
            if (Math.Abs(x1 - x2) > FMO.ResX * 2) return true;
            if (Math.Abs(y1 - y2) > FMO.ResY * 2) return true;
            return false;

        }
    }
}
