/*
 * Keeps a list of points with map coordinates and draws them on the canvas's Xolst surface as a
 * polyline with square markers. It also hit-tests a screen position against those markers. Show
 * optionally converts map coordinates to screen positions through the canvas, stores them in zone,
 * then draws lines before points so the markers sit on top. IsSel uses the screen positions from
 * the last conversion, so it matches the view only after Show has run for it. The SelectedPoint it
 * records is what gnToolTip reads for its trace line.
 */
using System;
using System.Collections;
using System.Drawing;
using FM_Library;


namespace gisOverlay
{
   /// <summary>
   /// A user-drawn trace: points joined by lines, with hit-testing on the points.
   /// </summary>
   public class gnTrace
    {
        public long ID = -1;

        private gisCanva canva = null;

        /// <summary>
        /// Elements must be gnBaseObject; each foreach casts to that type.
        /// </summary>
        public ArrayList points = new ArrayList();

        public String name = "Trace";

       public fmAlarmFeature TraceInfo;

       /// <summary>
       /// Holds the screen points from the last Show. Points added since then are not drawn by
       /// DrawLines until Show runs again.
       /// </summary>
       private Point[] zone;

       public bool Selected = false;

       /// <summary>
       /// Set only by IsSel, which resets it on every call.
       /// </summary>
       public gnBaseObject SelectedPoint = null;

        public gnTrace(gisCanva _canva)
        {
            // The canvas is used directly for conversion, drawing and scale, so it must be
            // non-null for anything to draw. The catch blocks check for null only before logging.
            canva = _canva;
        }

        /// <summary>
        /// needConvert recomputes screen positions from map coordinates; pass false only when they
        /// are current.
        /// </summary>
        public void Show(bool needConvert)
        {
            

            try
            {
                if (points.Count > 0)
                {
                    // zone keeps the screen points for DrawLines and is rebuilt only when points
                    // exist.
                    zone = new Point[points.Count];

                    int i = 0;

                    foreach (gnBaseObject point in points)
                    {
                        if (needConvert)
                        {
                            // The converted position is stored back on the point, so ShowPoints
                            // and IsSel use the same position as the line.
                            point.ObjectBasePoint = canva.goOverlayConvertPoint(point.inMapCoord_X, point.inMapCoord_Y);
                        }

                        zone[i] = point.ObjectBasePoint;
                        i++;

                    }

                }
                // Lines are drawn before points so the markers are painted over the line.
                DrawLines();
                ShowPoints();

            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnTrace.Show: " + ex.Message);
            }

        }

        private void ShowPoints()
        {
            try
            {
                if (points.Count > 0)
                {
                    SolidBrush sbTT = new SolidBrush(System.Drawing.Color.DarkRed);

                    // Marker half-size follows map scale: 1 or less becomes 2, and 5 is reduced to
                    // 3.
                    int dr = canva.MapScale - 1;
                    if (dr <= 0) dr = 2;

                    if (dr == 4) dr = 3;

                    foreach (gnBaseObject point in points)
                    {
                        // Each marker is a square of side 2*dr around the point. For example, with
                        // dr 2 it covers X-2 to X+1 and Y-2 to Y+1.
                        canva.Xolst.FillRectangle(sbTT,
                                              point.ObjectBasePoint.X - dr,
                                              point.ObjectBasePoint.Y - dr,
                                              2 * dr,
                                              2 * dr);
                    }
                    sbTT.Dispose();
                }

            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnTrace.ShowPoints: " + ex.Message);
            }
        }

        private void DrawLines()
        {
            try
            {
                // DrawLines needs at least two points.
                if (points.Count > 1)
                {
                    Pen PenVis = new Pen(System.Drawing.Color.RosyBrown);
                   
                        // Uses the same scaling as the markers; for example, MapScale 3 gives
                        // width 2 and MapScale 6 gives width 5.
                        PenVis.Width = canva.MapScale - 1;
                        if (PenVis.Width <= 0) PenVis.Width = 2;
                        if (PenVis.Width == 4) PenVis.Width = 3;

                        // Dashed when the trace's alarm info uses time; TraceInfo must be set
                        // before drawing.
                        if (TraceInfo.UseTime) PenVis.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        
                        // Draws from zone, so positions come from the last Show and not from the
                        // points' current fields.
                        canva.Xolst.DrawLines(PenVis, zone);
                        PenVis.Dispose();
                   
                }

            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnTrace.DrawLines: " + ex.Message);
            }
        }

        /// <summary>
        /// Marks every point within 2*MapScale px of (x, y); with several hits the last one becomes
        /// SelectedPoint.
        /// </summary>
        public bool IsSel(int x, int y)
        {
            bool res = false;
            // Cleared first so that a miss leaves no stale selection.
            SelectedPoint = null;

            try
            {
                if (points.Count > 0)
                {
                    foreach (gnBaseObject point in points)
                    {
                        // The bounds are strict. For example, with MapScale 2 a hit needs x
                        // between X-3 and X+3 inclusive, a 7-pixel-wide window.
                        if (x > point.ObjectBasePoint.X - canva.MapScale*2 && x < point.ObjectBasePoint.X + canva.MapScale*2 &&
                            y > point.ObjectBasePoint.Y - canva.MapScale*2 && y < point.ObjectBasePoint.Y + canva.MapScale*2)
                        {

                            // Every point's Selected flag is rewritten on each call, so only the
                            // points under the current position stay marked.
                            point.Selected = true;
                            SelectedPoint = point;
                            res = true;
                        }
                        else
                        {
                            point.Selected = false;
                        }


                    }


                }
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnTrace.IsSel: " + ex.Message);
                // After an exception the result is false, but SelectedPoint and the point flags
                // keep whatever the partial loop set.
                res = false;
            }

            // The trace's own Selected flag mirrors whether any point was hit.
            if (res)
            {
                Selected = true;
            }
            else
            {
                Selected = false;
            }

            return res;
        }
    }
}
