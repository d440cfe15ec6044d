/*
 * Represents one GPS fix of a vehicle's route as a map overlay object and draws it on the canvas.
 * beforeDraw runs first. It checks the fix against the canvas's geographic bounds, converts map
 * coordinates to a screen point, and sets needShow to say whether the point is far enough from its
 * predecessor to be worth drawing. DrawLine then joins the predecessor's screen point to this one
 * in the vehicle's route colour. Draw places an icon chosen by zoom level (canva.MapScale), speed,
 * stop or parking state, protocol and the priority in info.Status. IsSel hit-tests a click against
 * a square around the screen point and stores the result in Selected, and every method logs its
 * own exceptions to canva.log instead of letting them escape.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using FM_Library;
using LanviNo;

namespace gisOverlay
{
    /// <summary>
    /// Точка маршрута транспортного средства, отображаемая на карте
    /// </summary>
    public class gnRoutePoint : gnBaseObject
    {
        /// <summary>
        /// Previous point of the route. DrawLine starts its segment at that point's
        /// ObjectBasePoint, so the predecessor's screen position must already be current when this
        /// point draws. beforeDraw compares this fix's coordinates with the predecessor's fix. When
        /// null, no segment is drawn and beforeDraw always shows the point.
        /// </summary>
        public gnRoutePoint fromRoutePoint;
        public long carID;
        /// <summary>
        /// Result of beforeDraw, read by callers. It is false when the fix is outside the map or
        /// too close to its predecessor. It is true when the point is far enough away, has no
        /// predecessor, or has zero speed.
        /// </summary>
        public bool needShow;
        /// <summary>
        /// Read only by IsSel in this class: when false, IsSel returns false and leaves Selected as
        /// it was.
        /// </summary>
        public bool visible = true;
        /// <summary>
        /// Makes the next in-bounds beforeDraw convert the map coordinates even when needConvert is
        /// false. It is cleared after that single conversion, so later calls convert only on
        /// request. An out-of-bounds fix leaves it set.
        /// </summary>
        public bool newPoint;//новая точка
        /// <summary>
        /// Stop this point belongs to, if any. Draw uses isParking(), A, B and StopPoints to choose
        /// between parking and stop icons and to label the stop's duration. When null and the speed
        /// is zero at MapScale above 1, no icon is drawn.
        /// </summary>
        public gnStopUnit StopUnit;
        public double distance;
        public double TotalDistance;

        public gnRoutePointInfo RPI;

        public void DrawLine()
        {
            try
            {
                // Colour comes from the owning car, so every segment of one vehicle's route shares
                // its colour.
                Pen penLine = new Pen(car.RouteColor);
                // The width follows the zoom level and is then adjusted. MapScale 1 gives 0, which
                // is raised to 2; MapScale 2 gives 1, and 3 gives 2. MapScale 5 gives 4, which is
                // cut to 3, and 6 gives 5.
                penLine.Width = canva.MapScale - 1;
                if (penLine.Width <= 0) penLine.Width = 2;
                if (penLine.Width == 4) { penLine.Width = 3; }

                //если точка не за пределами карты
                if (fromRoutePoint != null)
                {
                    // A segment is drawn only when neither endpoint is at (-100, -100). Any other
                    // values, including off-screen positions computed by beforeDraw, are handed to
                    // GDI+ unchanged.
                    if (fromRoutePoint.ObjectBasePoint != new Point(-100, -100))
                        if (ObjectBasePoint != new Point(-100, -100))
                        {

                            // If the solid-pen call throws, the same segment is tried once more
                            // with a dotted pen in the same colour. An exception from that retry
                            // reaches the outer handler and is only logged.
                            try
                            {
                                canva.Xolst.DrawLine(penLine, fromRoutePoint.ObjectBasePoint, ObjectBasePoint);
                            }
                            catch
                            {
                                penLine.Color = car.RouteColor;
                                penLine.DashStyle = DashStyle.Dot;
                                canva.Xolst.DrawLine(penLine, fromRoutePoint.ObjectBasePoint, ObjectBasePoint);
                            }
                        }
                }
                // The pen is released here on the normal path, also when no segment was drawn
                // because an endpoint was missing.
                penLine.Dispose();
            }
            catch (Exception e)
            {
                // Checked because a null canvas may itself be the cause of the exception; in that
                // case the error is dropped without logging.
                if (canva != null)
                    canva.log("gnRoutePoint.DrawLine: " + e.Message);
            }
        }

        /// <summary>
        /// отрисовка
        /// </summary>
        public override void Draw()
         {
            try
            {

                // MapScale 0 and 1 are the zoomed-out levels. Here icons are small and never
                // rotated, so no coordinate transform is set up and the method returns early.
                if (canva.MapScale <= 1)//карта масштабировалась и мы на максимуме
                {
                    // At these zoom levels any positive speed gets a plain coloured dot; direction
                    // and speed bands are ignored.
                    if (Paket.GPSData.Speed > 0)//едем
                    {
                        // The 7-pixel dot is offset by 3 so its middle pixel lands on the point.
                        // For example, at (100, 50) the image's top-left corner is (97, 47) and
                        // its centre pixel is (100, 50).
                        if (canva.MapScale == 1)
                        {
                          // Each status is tested separately against the five priority values, and
                          // only a match draws. A status equal to none of them leaves the point
                          // without an icon.
                          if (info.Status == fmPriorityEnum.P_Normal)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_green_7, ObjectBasePoint.X - 3, ObjectBasePoint.Y - 3);
                          if (info.Status == fmPriorityEnum.P_Critical)
                              canva.Xolst.DrawImageUnscaled(resImages.tochka_red_7, ObjectBasePoint.X - 3, ObjectBasePoint.Y - 3);
                          if (info.Status == fmPriorityEnum.P_Serious)
                              canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_7, ObjectBasePoint.X - 3, ObjectBasePoint.Y - 3);
                          if (info.Status == fmPriorityEnum.P_UnSerious)
                              canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_7, ObjectBasePoint.X - 3, ObjectBasePoint.Y - 3);
                          if (info.Status == fmPriorityEnum.P_Information)
                              canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_7, ObjectBasePoint.X - 3, ObjectBasePoint.Y - 3);
                        }
                        // At the lowest zoom a 5-pixel dot is used, offset by 2 to centre it the
                        // same way as the 7-pixel one.
                        if (canva.MapScale == 0)
                        {
                            if (info.Status == fmPriorityEnum.P_Normal)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_green_5, ObjectBasePoint.X - 2, ObjectBasePoint.Y - 2);
                            if (info.Status == fmPriorityEnum.P_Critical)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_red_5, ObjectBasePoint.X - 2, ObjectBasePoint.Y - 2);
                            if (info.Status == fmPriorityEnum.P_Serious)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_5, ObjectBasePoint.X - 2, ObjectBasePoint.Y - 2);
                            if (info.Status == fmPriorityEnum.P_UnSerious)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_5, ObjectBasePoint.X - 2, ObjectBasePoint.Y - 2);
                            if (info.Status == fmPriorityEnum.P_Information)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_5, ObjectBasePoint.X - 2, ObjectBasePoint.Y - 2);
                        }
                    }
                    else //стоим
                    {
                        // A stationary point whose stop is a parking gets the 10-pixel P sign. At
                        // this zoom every point of the parking draws it, not only the first.
                        if (StopUnit != null && StopUnit.isParking()) //если еще и стоянка
                        {
                            if (info.Status == fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.znakP_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                            if (info.Status == fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.znakP_red_10, ObjectBasePoint.X - 6, ObjectBasePoint.Y - 6);
                            if (info.Status == fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.znakP_orange_10, ObjectBasePoint.X - 6, ObjectBasePoint.Y - 6);
                            if (info.Status == fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.znakP_yellow_10, ObjectBasePoint.X - 6, ObjectBasePoint.Y - 6);
                            if (info.Status == fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.znakP_blue_10, ObjectBasePoint.X - 6, ObjectBasePoint.Y - 6);
                        }
                        else //просто стоянка на остановке
                        {
                            // Stationary with no stop, or with a stop that is not a parking, falls
                            // back to the same 7-pixel dot used for moving points at MapScale 1.
                            if (info.Status == fmPriorityEnum.P_Normal)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_green_7, ObjectBasePoint.X - 3, ObjectBasePoint.Y - 3);
                            if (info.Status == fmPriorityEnum.P_Critical)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_red_7, ObjectBasePoint.X - 3, ObjectBasePoint.Y - 3);
                            if (info.Status == fmPriorityEnum.P_Serious)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_7, ObjectBasePoint.X - 3, ObjectBasePoint.Y - 3);
                            if (info.Status == fmPriorityEnum.P_UnSerious)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_7, ObjectBasePoint.X - 3, ObjectBasePoint.Y - 3);
                            if (info.Status == fmPriorityEnum.P_Information)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_7, ObjectBasePoint.X - 3, ObjectBasePoint.Y - 3);
                        }
                       
                    }
                    // Returning here skips the translate, rotate and reset steps, which only the
                    // zoomed-in path below needs.
                    return;               
                }
                else
                {
                    // At MapScale above 1, exactly zero speed counts as standing still. Speeds
                    // above 0 up to 2 fall into none of the three speed bands below, so they get
                    // the transform but no icon.
                    if (Paket.GPSData.Speed == 0)//не движемся
                    {
                        // The P sign is drawn only by the point whose packet time equals the
                        // stop's A value. Other points of the same parking match neither this
                        // branch nor the non-parking branch, so they draw nothing.
                        if (StopUnit != null && StopUnit.isParking() && Paket.Time == StopUnit.A)//нарисовать парковку
                        {
                            // Sign size follows zoom: MapScale 4 uses 20 pixels, 3 uses 15, and 2
                            // uses 10. Each is offset by about half its size to centre it on the
                            // point. Other MapScale values above 1 draw no sign here.
                            if (canva.MapScale == 4)
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_20, ObjectBasePoint.X - 10, ObjectBasePoint.Y - 10);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_red_20, ObjectBasePoint.X - 11, ObjectBasePoint.Y - 11);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_orange_20, ObjectBasePoint.X - 11, ObjectBasePoint.Y - 11);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_yellow_20, ObjectBasePoint.X - 11, ObjectBasePoint.Y - 11);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_blue_20, ObjectBasePoint.X - 11, ObjectBasePoint.Y - 11);
                            }
                            if (canva.MapScale == 3)
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_15, ObjectBasePoint.X - 7, ObjectBasePoint.Y - 7);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_red_15, ObjectBasePoint.X - 8, ObjectBasePoint.Y - 8);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_orange_15, ObjectBasePoint.X - 8, ObjectBasePoint.Y - 8);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_yellow_15, ObjectBasePoint.X - 8, ObjectBasePoint.Y - 8);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_blue_15, ObjectBasePoint.X - 8, ObjectBasePoint.Y - 8);
                            }
                            if (canva.MapScale == 2)
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_red_10, ObjectBasePoint.X - 6, ObjectBasePoint.Y - 6);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_orange_10, ObjectBasePoint.X - 6, ObjectBasePoint.Y - 6);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_yellow_10, ObjectBasePoint.X - 6, ObjectBasePoint.Y - 6);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.znakP_blue_10, ObjectBasePoint.X - 6, ObjectBasePoint.Y - 6);
                            }

                            //нарисовать время на стоянке
                            if ( (gnRoutePoint)StopUnit.StopPoints[0] == this)
                            {
                                // Only the first point in the stop's StopPoints list draws the
                                // duration label, so one stop gets one label. The text is whatever
                                // ToString yields for B minus A.
                                string timeOnStopping = (StopUnit.B-StopUnit.A).ToString();
                                Font fontStepTime = new Font("MS Sans Serif", 7);
                                SolidBrush fontStepTimeColor = new SolidBrush(Color.White);

                                // Width and height are truncated to whole pixels. The same string
                                // is measured twice, once for each dimension.
                                int widthStr = (int)canva.Xolst.MeasureString(timeOnStopping, fontStepTime).Width;
                                int heightStr = (int)canva.Xolst.MeasureString(timeOnStopping, fontStepTime).Height;

                                // Centres the label horizontally under the point. For example, a
                                // 40-pixel-wide string gives xx = X - 20.
                                int xx = ObjectBasePoint.X - (widthStr / 2);
                                // Puts the label's top edge below the point by half the text
                                // height plus 5. For example, a height of 12 gives yy = Y + 11.
                                int yy = ObjectBasePoint.Y + (heightStr / 2) + 5;
                                int ww = widthStr;
                                // The text rectangle is one pixel wider and taller than the
                                // measured string, which keeps centred text from being clipped.
                                RectangleF rect = new RectangleF(xx, yy, ww + 1, heightStr + 1);
                                Pen penLine = new Pen(Color.White, 2);

                                SolidBrush brushFrame = new SolidBrush(Color.LightBlue);

                                // The frame starts one pixel left of the text and is two pixels
                                // wider, so it reaches one pixel past the text on each side. It is
                                // filled light blue and then outlined in 2-pixel white.
                                canva.Xolst.FillRectangle(brushFrame, xx - 1, yy, ww + 2, heightStr + 1);
                                canva.Xolst.DrawRectangle(penLine, xx - 1, yy, ww + 2, heightStr + 1);

                                // Centre alignment places the string in the middle of rect
                                // horizontally, matching the way xx was centred on the point.
                                StringFormat drawFormat = new StringFormat();
                                drawFormat.Alignment = StringAlignment.Center;
                                canva.Xolst.DrawString(timeOnStopping, fontStepTime, fontStepTimeColor, rect, drawFormat);
                                // All GDI+ objects created for the label are released here, after
                                // the text is drawn.
                                fontStepTime.Dispose(); fontStepTimeColor.Dispose(); penLine.Dispose(); brushFrame.Dispose(); drawFormat.Dispose();

                            }
                        }
                        else if (StopUnit != null && !StopUnit.isParking())//просто остановились
                        {
                            // A stop that is not a parking gets a 10-pixel dot at every MapScale
                            // above 1, with no size change per zoom.
                            if (info.Status == fmPriorityEnum.P_Normal)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_green_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                            if (info.Status == fmPriorityEnum.P_Critical)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_red_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                            if (info.Status == fmPriorityEnum.P_Serious)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                            if (info.Status == fmPriorityEnum.P_UnSerious)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                            if (info.Status == fmPriorityEnum.P_Information)
                                canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_10, ObjectBasePoint.X - 5, ObjectBasePoint.Y - 5);
                        }                  
                        // Stationary points return before the transform is applied, so their icons
                        // stay unrotated.
                        return;
                    }


                    //двигаемся
                    //сначала поворачиваем систему координат
                    canva.Xolst.TranslateTransform(ObjectBasePoint.X, ObjectBasePoint.Y);
                    // Moving the origin to the point and then rotating by the GPS heading in
                    // degrees turns each icon about the point itself. Icons below are therefore
                    // drawn at negative half-size offsets around (0, 0) rather than at
                    // ObjectBasePoint.
                    canva.Xolst.RotateTransform((float)Paket.GPSData.Direction);

                    //и только потом рисуем
                    if (Paket.GPSData.Speed > 2 && Paket.GPSData.Speed <= 20)//едем не очень быстро
                    {
                        // Inside each speed band, MapScale 4, 3 and 2 select 20, 15 and 10-pixel
                        // icons, offset by -10, -7 and -5. Other MapScale values draw nothing.
                        if (canva.MapScale == 4)
                        {
                            // The old Fort_1x protocol always gets a round 7-pixel dot at every zoom and
                            // speed. Because it is round, the rotation has no visible effect on
                            // it.
                            if (Paket.ProtocolType == Protocol_Type.Fort_1x)//если старый протокол
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_green_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_red_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_7, -3, -3);
                            }
                            else
                            {
                                // For protocols other than Fort_1x a directional arrow is drawn.
                                // After the rotation it points along the heading.
                                if (info.Status == fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_green_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_red_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_orange_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_yellow_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_blue_20, -10, -10);                                   
                            }

                        }
                        // Same choice as MapScale 4 at the medium icon size: a round dot for
                        // Fort_1x, otherwise a 15-pixel arrow.
                        if (canva.MapScale == 3)
                        {
                            if (Paket.ProtocolType == Protocol_Type.Fort_1x)//если старый протокол
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_green_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_red_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_7, -3, -3);
                            }
                            else
                            {
                                if (info.Status == fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_green_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_red_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_orange_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_yellow_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_blue_15, -7, -7);  
                            }
                
                        }
                        // Smallest zoomed-in size: the same round dot for Fort_1x, otherwise a
                        // 10-pixel arrow centred with a 5-pixel offset.
                        if (canva.MapScale == 2)
                        {
                            if (Paket.ProtocolType == Protocol_Type.Fort_1x)//если старый протокол
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_green_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_red_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_7, -3, -3);
                            }
                            else
                            {
                                if (info.Status == fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_green_10, -5, -5);
                                if (info.Status == fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_red_10, -5, -5);
                                if (info.Status == fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_orange_10, -5, -5);
                                if (info.Status == fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_yellow_10, -5, -5);
                                if (info.Status == fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.strelka_15_blue_10, -5, -5);
                            }                
                        }
                    }
                    // The bands do not overlap: above 2 up to 20, above 20 up to 65, and above 65
                    // each pick their own arrow set. A speed of exactly 20 uses the first set and
                    // exactly 65 the second.
                    if (Paket.GPSData.Speed > 20 && Paket.GPSData.Speed <= 65) //едем средне
                    {
                        if (canva.MapScale == 4)
                        {
                            if (Paket.ProtocolType == Protocol_Type.Fort_1x)//если старый протокол
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_green_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_red_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_7, -3, -3);
                            }
                            else
                            {
                                if (info.Status == fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_green_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_red_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_orange_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_yellow_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_blue_20, -10, -10);
                            }       
                        }
                        if (canva.MapScale == 3)
                        {
                            if (Paket.ProtocolType == Protocol_Type.Fort_1x)//если старый протокол
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_green_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_red_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_7, -3, -3);
                            }
                            else
                            {
                                if (info.Status == fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_green_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_red_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_orange_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_yellow_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_blue_15, -7, -7);
                            }         
                        }
                        if (canva.MapScale == 2)
                        {
                            if (Paket.ProtocolType == Protocol_Type.Fort_1x)//если старый протокол
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_green_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_red_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_7, -3, -3);
                            }
                            else
                            {
                                if (info.Status == fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_green_10, -5, -5);
                                if (info.Status == fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_red_10, -5, -5);
                                if (info.Status == fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_orange_10, -5, -5);
                                if (info.Status == fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_yellow_10, -5, -5);
                                if (info.Status == fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.strelka_60_blue_10, -5, -5);
                            }
              
                        }
                    }
                    // Above 65 the third arrow set is used. The Fort_1x dot rule is the same as in
                    // the other bands.
                    if (Paket.GPSData.Speed > 65) //едем быстро
                    {
                        if (canva.MapScale == 4)
                        {
                            if (Paket.ProtocolType == Protocol_Type.Fort_1x)//если старый протокол
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_green_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_red_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_7, -3, -3);
                            }
                            else
                            {
                                if (info.Status == fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_green_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_red_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_orange_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_yellow_20, -10, -10);
                                if (info.Status == fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_blue_20, -10, -10);
                            }  
                        }
                        if (canva.MapScale == 3)
                        {
                            if (Paket.ProtocolType == Protocol_Type.Fort_1x)//если старый протокол
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_green_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_red_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_7, -3, -3);
                            }
                            else
                            {
                                if (info.Status == fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_green_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_red_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_orange_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_yellow_15, -7, -7);
                                if (info.Status == fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_blue_15, -7, -7);
                            }    
                        }
                        if (canva.MapScale == 2)
                        {
                            if (Paket.ProtocolType == Protocol_Type.Fort_1x)//если старый протокол
                            {
                                if (info.Status == fmPriorityEnum.P_Normal)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_green_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Critical)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_red_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Serious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_orange_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_UnSerious)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_yellow_7, -3, -3);
                                if (info.Status == fmPriorityEnum.P_Information)
                                    canva.Xolst.DrawImageUnscaled(resImages.tochka_blue_7, -3, -3);
                            }
                            else
                            {
                                // At this size and band the arrow is drawn at (-4, -5) around the
                                // rotated origin.
                                if (info.Status == fmPriorityEnum.P_Normal) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_green_10, -4, -5);
                                if (info.Status == fmPriorityEnum.P_Critical) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_red_10, -4, -5);
                                if (info.Status == fmPriorityEnum.P_Serious) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_orange_10, -4, -5);
                                if (info.Status == fmPriorityEnum.P_UnSerious) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_yellow_10, -4, -5);
                                if (info.Status == fmPriorityEnum.P_Information) canva.Xolst.DrawImageUnscaled(resImages.strelka_90_blue_10, -4, -5);
                            }
                      
                        }
                    }
                    //переносим обратно систему координат
                    canva.Xolst.ResetTransform();
                }
            }
            catch (Exception e)
            {
                // A null canvas, for example one not yet assigned to this object, ends here with
                // nothing logged.
                if (canva != null)
                    canva.log("gnRoutePoint.Draw: " + e.Message);
            }
        }
           
        //предварительная отрисовка
        public void beforeDraw(bool needConvert)
        {
            // Must run before DrawLine and Draw in each redraw. It fills ObjectBasePoint and
            // needShow, which those methods and their callers depend on.
            try
            {
                //если в пределах карты
                if (canva.Longitude1 <= Paket.GPSData.Longitude && Paket.GPSData.Longitude <= canva.Longitude2 && canva.Latitude2 <= Paket.GPSData.Latitude && Paket.GPSData.Latitude <= canva.Latitude1)
                {
                    // The bounds test is inclusive on all four sides. Longitude1 is the left edge
                    // and Latitude1 the top, so a fix lying exactly on an edge still counts as
                    // inside.
                    if (needConvert)
                    {
                        ObjectBasePoint = canva.goOverlayConvertPoint(inMapCoord_X,inMapCoord_Y);
                    }
                    // A freshly added point is converted once even if the caller did not ask for
                    // conversion. Clearing the flag means later calls convert only when
                    // needConvert is true.
                    if (newPoint)//нарисовать и отпустить
                    {
                        ObjectBasePoint = canva.goOverlayConvertPoint(inMapCoord_X, inMapCoord_Y); 
                        newPoint = false;
                    }
                    // The thinning test uses the sum of the absolute longitude and latitude
                    // differences from the predecessor, in degrees. The threshold is (ResX + ResY)
                    // * (MapScale + 1) * 1.5. For example, with ResX = ResY = 0.0001 and MapScale
                    // 2 the threshold is 0.0009, so a step of 0.0005 plus 0.0003 = 0.0008 is
                    // hidden. The comparison is with the immediate predecessor, not with the last
                    // point shown.
                    needShow = true;
                    //определяем нужно ли отрисовывать текущую точку (чтобы линии не рисовались по сто раз в одном и том же месте
                        if (fromRoutePoint != null)
                        {
                            //проверка просто вычисляет д  линны вектора по модулю
                            //смысл - если из исходной точки до новой расстояние видно, то ок
                            if (Math.Abs(Paket.GPSData.Longitude - fromRoutePoint.Paket.GPSData.Longitude) + 
                                    Math.Abs(Paket.GPSData.Latitude - fromRoutePoint.Paket.GPSData.Latitude) >= (canva.ResX + canva.ResY) * (canva.MapScale + 1) * 1.5)
                                needShow = true;
                            else
                                needShow = false;
                        }
                        else
                            needShow = true;

                        // Zero speed always forces the point visible, so stop and parking icons
                        // are never thinned away.
                        if (Paket.GPSData.Speed == 0)
                        {
                            needShow = true;
                        }

                }
                else //не в пределах карты
                {
                    //текущая координата вне карты
                    ObjectBasePoint.X = (int)((Paket.GPSData.Longitude - canva.Longitude1) / canva.ResX);
                    // Outside the map, the screen point is still derived linearly from degrees per
                    // pixel, without goOverlayConvertPoint. A fix west of Longitude1 or north of
                    // Latitude1 gets a negative coordinate, and the cast truncates toward zero.
                    ObjectBasePoint.Y = (int)((canva.Latitude1 - Paket.GPSData.Latitude) / canva.ResY);
                    needShow = false;
                }

            }
            catch (Exception e)
            {
                if (canva != null)
                    canva.log("gnRoutePoint.beforeDraw: " + e.Message);
            }
        }

        /// <summary>
        /// определение выделен обьект или нет
        /// </summary>
        public override bool IsSel(int x, int y)
        {
            try
            {
                // Hidden points are never hit, and their Selected flag keeps its previous value.
                if (visible)
                {
                    // The hit box extends MapScale * 2 pixels to each side, with strict bounds. At
                    // MapScale 3 and point (100, 100), x and y from 95 to 105 hit. At MapScale 0
                    // no click can hit, because x would have to be both above and below X.
                    if (x > ObjectBasePoint.X - (canva.MapScale * 2) && x < ObjectBasePoint.X + (canva.MapScale * 2) &&
                        y > ObjectBasePoint.Y - (canva.MapScale * 2) && y < ObjectBasePoint.Y + (canva.MapScale * 2))
                        {
                            // Selection state is stored as a side effect, so each call overwrites
                            // the previous result for a visible point.
                            Selected = true;
                            return true;
                        }
                    else
                        {
                            // A miss clears Selected on a visible point, so only a click inside
                            // the box keeps it selected.
                            Selected = false;
                            return false;
                        }
                }
            }
            catch (Exception e)
            {
                if (canva != null)
                    canva.log("gnRoutePoint.DrawLine: " + e.Message);
            }
            // Reached when the point is hidden or an exception was caught; both count as not hit.
            return false; 
        }
    }
}
