/*
 * Draws check-point user objects onto the canvas graphics `canva.Xolst`, in a single colour picked
 * from `CPF.Priority`. When `CPF.ControlOrder` is set and `MapScale` is above 1, it first converts
 * each object's first map point to a screen point and joins the objects, in list order, with
 * dashed half-transparent lines. Then, again only above scale 1, it draws every point-type object
 * as an icon plus a translucent ellipse, whose pixel half-axes come from `getRadius`. Named
 * objects get a text plate once the scale exceeds 2. `UserObjects`, `CPF` and `canva` must all be
 * set before `Draw`; any exception is logged through `canva.log`.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FM_Library;

namespace gisOverlay
{
    public class gnCheckPoints
    {
        public List<gnPoint> UserObjects = new List<gnPoint>();
        public fmCheckPointFeature CPF;
        public gisCanva canva;

        public void Draw()
        {
            try
            {
                // Red is kept whenever the priority matches none of the five listed cases.
                Color color=Color.Red;
                switch (this.CPF.Priority)
                {
                    case fmPriorityEnum.P_Critical: color = Color.Red; break;
                    case fmPriorityEnum.P_Serious: color = Color.Orange; break;
                    case fmPriorityEnum.P_UnSerious: color = Color.Yellow; break;
                    case fmPriorityEnum.P_Information: color = Color.DodgerBlue; break;
                    case fmPriorityEnum.P_Normal: color = Color.Green; break;
                }
                // Connecting lines need both the ordering flag and a scale above 1; otherwise the
                // stored screen points are not refreshed here either.
                if ((this.CPF.ControlOrder) && (this.canva.MapScale >1))
                {
                    foreach (gnPoint checkPoint in this.UserObjects)
                    {
                        // A failed conversion is swallowed per object, so that object keeps
                        // whatever `point` it held before and the remaining objects still convert.
                        try
                        {
                            // Only `Points[0]` is used; an object with no points throws here and
                            // lands in the empty catch.
                            checkPoint.point = this.canva.goOverlayConvertPoint(checkPoint.userobject.Points[0].MapLon, checkPoint.userobject.Points[0].MapLat);
                        }
                        catch (Exception)
                        {   
                        }
                    }
                    // Starting at 1 draws segment i-1 to i, so N objects give N-1 segments and
                    // fewer than two give none.
                    for (int i = 1; i < this.UserObjects.Count; i++)
                    {
                        // Alpha 125 of 255 makes the line about half transparent; a fresh pen is
                        // created per segment and disposed after drawing.
                        Pen MyPen = new Pen(System.Drawing.Color.FromArgb(125, color));
                        // Width trace: scale 2 gives 1 then doubles to 2, scale 3 gives 2 then 4,
                        // scale 5 gives 4, capped to 3, then 6.
                        MyPen.Width = this.canva.MapScale - 1;
                        if (MyPen.Width <= 0)
                        {
                            MyPen.Width = 2;
                        }
                        if (MyPen.Width == 4)
                        {
                            MyPen.Width = 3;
                        }
                        MyPen.Width = MyPen.Width * 2;
                        MyPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        this.canva.Xolst.DrawLine(MyPen, this.UserObjects[i - 1].point, this.UserObjects[i].point);
                        MyPen.Dispose();
                    }
                }
                
                // Markers are drawn independently of `ControlOrder`, but only above scale 1.
                if (this.canva.MapScale > 1)
                {
                    for (int i = 0; i < this.UserObjects.Count; i++)
                    {
                        UserObjectClass userObject = this.UserObjects[i].userobject;
                        // Only `UO_Point` objects are drawn; the listed other types, and any type
                        // not listed, produce nothing.
                        switch (userObject.Type)
                        {
                            case FM_Library.UserObjectType.UO_Unknown:
                            case FM_Library.UserObjectType.UO_Polygon:
                            case FM_Library.UserObjectType.UO_Line:
                            break;
                            case FM_Library.UserObjectType.UO_Point:
                            {
                                foreach (FM_Library.UserObjectPointClass pc in userObject.Points)
                                {
                                    Point screenPoint = this.canva.goOverlayConvertPoint(pc.MapLon, pc.MapLat);
                                    // The radius is sized from `Lon`/`Lat`, while the screen
                                    // position above comes from `MapLon`/`MapLat`.
                                    int[] halfAxes = this.getRadius(pc.Lon, pc.Lat, userObject.Radius);
                                    SolidBrush brush = new SolidBrush(Color.FromArgb(125, color));
                                    if (userObject.Icon != null)
                                    {
                                        // The image is a square of (`MapScale`*5)+10 pixels
                                        // centred on the point; at scale 2 that is 20 px, offset
                                        // by 10 px left and up.
                                        this.canva.Xolst.DrawImage(userObject.Icon.ToBitmap(), screenPoint.X - ((this.canva.MapScale * 5) + 10) / 2, screenPoint.Y - ((this.canva.MapScale * 5) + 10) / 2, (this.canva.MapScale * 5) + 10, (this.canva.MapScale * 5) + 10);
                                    }
                                    else
                                    {
                                        this.canva.Xolst.DrawImage(resImages.tochka_gray_10, screenPoint.X - ((this.canva.MapScale * 5) + 10) / 2, screenPoint.Y - ((this.canva.MapScale * 5) + 10) / 2, (this.canva.MapScale * 5) + 10, (this.canva.MapScale * 5) + 10);
                                    }
                                    // The ellipse is centred on the point with full width and
                                    // height equal to twice each half-axis.
                                    this.canva.Xolst.FillEllipse(brush, screenPoint.X - halfAxes[0], screenPoint.Y - halfAxes[1], halfAxes[0] * 2, halfAxes[1] * 2);
                                    brush.Dispose();
                                    // Labels appear only for a non-empty name at scale 3 or more.
                                    if ((userObject.Name != "") && (this.canva.MapScale > 2))
                                    {
                                        Font printFont = new Font("MS Sans Serif", 9);
                                        SolidBrush textBrush = new SolidBrush(Color.Black);

                                        int TBConst_razmerX = (int)this.canva.Xolst.MeasureString(userObject.Name, printFont).Width;
                                        int TBConst_razmerY = (int)this.canva.Xolst.MeasureString(userObject.Name, printFont).Height;

                                        int X1 = screenPoint.X - (TBConst_razmerX / 2);
                                        // The plate sits below the point, half the text height
                                        // plus 5 px down from its centre.
                                        int Y1 = screenPoint.Y + (TBConst_razmerY / 2 + 5);
                                        int H = TBConst_razmerX;

                                        // The text rectangle is one pixel wider and taller than
                                        // the measured string.
                                        RectangleF spriteRect = new RectangleF(X1, Y1, H + 1, TBConst_razmerY + 1);
                                        Pen framePen = new Pen(System.Drawing.Color.White, 2);
                                        SolidBrush plateBrush = new SolidBrush(Color.Aquamarine);

                                        // The plate starts one pixel left and is two pixels wider
                                        // than the text; the 2 px white frame is drawn after the
                                        // fill so it lies on top of the plate edge.
                                        this.canva.Xolst.FillRectangle(plateBrush, X1 - 1, Y1, H + 2, TBConst_razmerY + 1);
                                        this.canva.Xolst.DrawRectangle(framePen, X1 - 1, Y1, H + 2, TBConst_razmerY + 1);

                                        StringFormat stringFormat = new StringFormat();
                                        canva.Xolst.DrawString(userObject.Name, printFont, textBrush, spriteRect, stringFormat);
                                        printFont.Dispose(); textBrush.Dispose(); framePen.Dispose(); plateBrush.Dispose(); stringFormat.Dispose();
                                    }
                                }
                                break;
                            }
                        }                            
                    }
                }
            }
            catch (Exception ex)
            {
                if (canva != null)
                {
                    canva.log("gnCheckPoints.Draw: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Converts a radius in distance units into pixel half-axes {horizontal, vertical}. It
        /// measures the distance spanned by 100 `ResX` steps in longitude, divides by 100 to get
        /// the distance per step, and divides the radius by that; it repeats this with `ResY` in
        /// latitude. Example: one step of 2 units and radius 50 give 25. The int cast truncates,
        /// and on exception {0, 0} is returned, so the ellipse collapses.
        /// </summary>
        private int[] getRadius(double lon, double lat, double radius)
        {
            try
            {
                int[] t = new int[2];
                double longtemp;
                // `Distance` is called with latitude before longitude for each of the two points.
                longtemp = CountDistanceClass.Distance(lat, lon, lat, lon + this.canva.ResX * 100);
                longtemp = longtemp / 100;
                t[0] = (int)(radius / longtemp);
                longtemp = CountDistanceClass.Distance(lat, lon, lat + this.canva.ResY * 100, lon);
                longtemp = longtemp / 100;
                t[1] = (int)(radius / longtemp);
                return t;
            }
            catch (Exception ex)
            {
                if (canva != null)
                {
                    canva.log("gnCheckPoints.getRadius: " + ex.Message);
                }
                int[] t = new int[2];
                
                return t;
            }
        }
    }
}
