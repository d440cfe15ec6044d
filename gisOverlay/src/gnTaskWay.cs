/*
 * Draws a task route: a filled circle for each control point's radius, dashed lines linking
 * consecutive points, and a two-tone polyline when recorded track points exist. Points come in
 * pairs from TW.pointsList, and curPos carries the last position from one pair to the next so each
 * pair joins the previous one. getRadius turns a radius in distance units into pixel half-axes.
 * Route and track are drawn in separate try blocks, so a failure in one still lets the other draw.
 */
using System;

using System.Drawing;

namespace gisOverlay
{
    public class gnTaskWay
    {
        public FM_Library.fmTaskWay TW;

        public gisCanva canva;

        public void Draw()
        {
            try
            {



                // (-100, -100) marks that there is no previous point yet, so the first pair draws
                // no joining line.
                Point curPos = new Point(-100, -100);
                foreach (FM_Library.fmTaskWayPointPaire PP in TW.pointsList)
                {
                    Point pDraw = canva.goOverlayConvertPoint(PP.point1.userObject.Points[0].Lon, PP.point1.userObject.Points[0].Lat);
                    // Radius circles are drawn only above scale 1, semi-transparent with alpha
                    // 125.
                    if (canva.MapScale > 1)
                    {
                        int[] rad = this.getRadius(PP.point1.userObject.Points[0].Lon, PP.point1.userObject.Points[0].Lat, PP.point1.userObject.Radius);
                        SolidBrush bb = new SolidBrush(Color.FromArgb(125, Color.DodgerBlue));
                        canva.Xolst.FillEllipse(bb, pDraw.X - rad[0], pDraw.Y - rad[1], rad[0] * 2, rad[1] * 2);
                        bb.Dispose();
                    }

                    if (curPos.X == -100 && curPos.Y == -100)
                        curPos = pDraw;
                    else
                    {//line
                        // The width is MapScale-1, raised to 2 when not positive, mapped from 4 to
                        // 3, then doubled: scale 1 gives 4, scale 5 gives 6, scale 6 gives 10.
                        Pen pp4 = new Pen(Color.FromArgb(125, Color.DodgerBlue));
                        pp4.Width = canva.MapScale - 1;
                        if (pp4.Width <= 0)
                            pp4.Width = 2;

                        if (pp4.Width == 4) pp4.Width = 3;
                        pp4.Width *= 2;
                        pp4.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        
                        // The joining line gets an arrow head only when TW.controlOrderPoint is
                        // set.
                        if (TW.controlOrderPoint)
                            pp4.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;

                        // Joining lines are drawn only when no track is recorded.
                        if (TW.trackPoints == null || TW.trackPoints.Count == 0)
                            canva.Xolst.DrawLine(pp4, curPos, pDraw);
                        pp4.Dispose();
                    }
                    // point2 is optional. When present, it becomes curPos for the next pair and is
                    // linked to point1 by a more opaque dashed line that always has an arrow head.
                    if (PP.point2 != null)
                    {
                        Point pDraw2 = canva.goOverlayConvertPoint(PP.point2.userObject.Points[0].Lon, PP.point2.userObject.Points[0].Lat);
                        curPos = pDraw2;
                        if (canva.MapScale > 1)
                        {
                            int[] rad = this.getRadius(PP.point2.userObject.Points[0].Lon, PP.point2.userObject.Points[0].Lat, PP.point2.userObject.Radius);
                            SolidBrush bb = new SolidBrush(Color.FromArgb(125, Color.DodgerBlue));
                            canva.Xolst.FillEllipse(bb, pDraw2.X - rad[0], pDraw2.Y - rad[1], rad[0] * 2, rad[1] * 2);
                            bb.Dispose();
                        }

                        Pen pp5 = new Pen(Color.FromArgb(175, Color.DodgerBlue));
                        pp5.Width = canva.MapScale - 1;
                        if (pp5.Width <= 0)
                            pp5.Width = 2;

                        if (pp5.Width == 4) pp5.Width = 3;
                        pp5.Width *= 2;
                        pp5.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        pp5.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
                        canva.Xolst.DrawLine(pp5, pDraw, pDraw2);
                        pp5.Dispose();
                    }
                }

            }
            catch (Exception Ex)
            {
                if (canva != null)
                    canva.log("gnTaskWay.Draw1: " + Ex.Message);
            }

            //треки
            try
            {
                // The track is drawn twice using the same width rule: gray and 2 px wider
                // underneath, then DodgerBlue on top.
                if (TW.trackPoints != null && TW.trackPoints.Count > 0)
                {
                    Point[] pts = new Point[TW.trackPoints.Count];
                    int i = 0;
                    foreach (FM_Library.fmTaskWayTrackPoint X in TW.trackPoints)
                    {
                        pts[i] = canva.goOverlayConvertPoint(X.lon, X.lat);
                        i += 1;
                    }

                    Pen linePen = new Pen(System.Drawing.Color.Gray);

                    int width = canva.MapScale - 1;
                    if (width <= 0)
                        width = 2;

                    if (width == 4)
                        width = 3;

                    width *= 2;

                    linePen.Width = width+2;
                    canva.Xolst.DrawLines(linePen, pts);
                    linePen.Dispose();

                    linePen = new Pen(System.Drawing.Color.DodgerBlue);
                    linePen.Width = width;
                    canva.Xolst.DrawLines(linePen, pts);
                    linePen.Dispose();
                }
            }
            catch (Exception Ex)
            {
                if (canva != null)
                    canva.log("gnTaskWay.Draw2: " + Ex.Message);

            }
        }

        /// <summary>
        /// Measures the ground distance covered by 100 pixels' worth of ResX or ResY from (lat,
        /// lon), divides it by 100 to get distance per pixel, and divides radius by that. At 5
        /// units per pixel, a radius of 50 gives 10 px. On an exception it logs and returns {0, 0}.
        /// </summary>
        private int[] getRadius(double lon, double lat, double radius)
        {
            try
            {
                int[] pt = new int[2];

                double dst = CountDistanceClass.Distance(lat, lon, lat, lon + canva.ResX * 100);
                dst /= 100;
                pt[0] = (int)(radius / dst);

                dst = CountDistanceClass.Distance(lat, lon, lat + canva.ResY * 100, lon);
                dst /= 100;
                pt[1] = (int)(radius / dst);

                return pt;
            }
            catch (Exception Ex)
            {
                if (canva != null)
                    canva.log("gnCheckPoints.getRadius: " + Ex.Message);

                int[] pt = new int[2];

                return pt;
            }
        }
    }
}
