/*
 * Draws one fuel-stop or parking marker with a text plate onto the canvas buffer, but only while
 * its lon/lat lies within the canvas's visible bounds. The type picks the icon; after that both
 * kinds draw the same centred label plate below the icon. The screen position is recomputed on
 * each visible draw and kept in point. IsSel returns false for any input, so these markers never
 * report a hit.
 */
using System;
using System.Drawing;

namespace gisOverlay
{
    /// <summary>
    /// A fuel or parking marker with a label, drawn only when its coordinates fall inside the
    /// visible map.
    /// </summary>
    public class gnUserPoint
    {
        /// <summary>
        /// Only UP_FuelStop and UP_AutoPark draw anything. Any other value still passes the bounds
        /// test and updates point, but paints nothing.
        /// </summary>
        public ovUserPointType type;

        public string text = "";
        public bool visible = true;
        public bool forever;
        /// <summary>
        /// These values are compared directly with the canvas bounds, so they must be in the same
        /// units. The default 0, 0 is drawn only if the visible area contains it.
        /// </summary>
        public double lon=0;
        public double lat=0;
        public Point point = new Point(0,0);

        /// <summary>
        /// This must be set before Draw. If it is null, the exception is caught, and the log call
        /// is skipped because canva is null, so nothing is reported.
        /// </summary>
        public gisCanva canva;

        public void Draw()
        {
            try
            {
                // Latitude1 is the top edge and Latitude2 the bottom, so latitude is tested as
                // Latitude2 <= lat <= Latitude1.
                if ((this.canva.Longitude1 <= lon) && (lon <= this.canva.Longitude2) &&
                    (this.canva.Latitude2 <= lat) && (lat <= this.canva.Latitude1))
                {
                    // The screen position is refreshed only while the point is visible; otherwise
                    // the last drawn position stays in point.
                    point = this.canva.goOverlayConvertPoint(lon, lat);

                    switch (this.type)
                    {
                        case ovUserPointType.UP_FuelStop:
                            {
                                // Same icon size rule as check points: MapScale * 5 + 10 pixels,
                                // centred on the point.
                                this.canva.Xolst.DrawImage(resImages.fuel, point.X - ((this.canva.MapScale * 5) + 10) / 2, point.Y - ((this.canva.MapScale * 5) + 10) / 2, (this.canva.MapScale * 5) + 10, (this.canva.MapScale * 5) + 10);

                                // The label font is 10 points, one larger than the check-point
                                // names.
                                Font printFont = new Font("MS Sans Serif", 10);
                                SolidBrush textBrush = new SolidBrush(Color.Black);

                                int TBConst_razmerX = (int)this.canva.Xolst.MeasureString(this.text, printFont).Width;
                                int TBConst_razmerY = (int)this.canva.Xolst.MeasureString(this.text, printFont).Height;

                                // The plate is centred under the icon. For example, text measuring
                                // 40 by 16 at point (200, 150) gives X1 = 180 and Y1 = 150 + 8 + 5
                                // = 163.
                                int X1 = point.X - (TBConst_razmerX / 2);
                                int Y1 = point.Y + (TBConst_razmerY / 2 + 5);
                                int H = TBConst_razmerX;

                                // The measured size was truncated to an integer, and the extra
                                // pixel on each side restores the lost fraction so the text fits.
                                RectangleF spriteRect = new RectangleF(X1, Y1, H + 1, TBConst_razmerY + 1);
                                Pen framePen = new Pen(System.Drawing.Color.White, 2);
                                SolidBrush plateBrush = new SolidBrush(Color.Aquamarine);

                                // The fill starts one pixel left of X1 and is two pixels wider
                                // than the text, so the 2-pixel white frame drawn over it
                                // surrounds the text.
                                this.canva.Xolst.FillRectangle(plateBrush, X1 - 1, Y1, H + 2, TBConst_razmerY + 1);
                                this.canva.Xolst.DrawRectangle(framePen, X1 - 1, Y1, H + 2, TBConst_razmerY + 1);

                                StringFormat stringFormat = new StringFormat();

                                this.canva.Xolst.DrawString(this.text, printFont, textBrush, spriteRect, stringFormat);
                                // Font, brushes, pen and format are created and disposed on every
                                // draw; none are cached between calls.
                                printFont.Dispose(); textBrush.Dispose(); framePen.Dispose(); plateBrush.Dispose(); stringFormat.Dispose();

                                break;
                            }
                        // The parking icon follows the same MapScale * 5 + 10 size rule, and the
                        // label code below repeats the fuel-stop case.
                        case ovUserPointType.UP_AutoPark:
                            {
                                this.canva.Xolst.DrawImage(resImages.znakP_20, point.X - ((this.canva.MapScale * 5) + 10) / 2, point.Y - ((this.canva.MapScale * 5) + 10) / 2, (this.canva.MapScale * 5) + 10, (this.canva.MapScale * 5) + 10);

                                Font printFont = new Font("MS Sans Serif", 10);
                                SolidBrush textBrush = new SolidBrush(Color.Black);

                                int TBConst_razmerX = (int)this.canva.Xolst.MeasureString(this.text, printFont).Width;
                                int TBConst_razmerY = (int)this.canva.Xolst.MeasureString(this.text, printFont).Height;

                                int X1 = point.X - (TBConst_razmerX / 2);
                                int Y1 = point.Y + (TBConst_razmerY / 2 + 5);
                                int H = TBConst_razmerX;

                                RectangleF spriteRect = new RectangleF(X1, Y1, H + 1, TBConst_razmerY + 1);
                                Pen framePen = new Pen(System.Drawing.Color.White, 2);
                                SolidBrush plateBrush = new SolidBrush(Color.Aquamarine);

                                this.canva.Xolst.FillRectangle(plateBrush, X1 - 1, Y1, H + 2, TBConst_razmerY + 1);
                                this.canva.Xolst.DrawRectangle(framePen, X1 - 1, Y1, H + 2, TBConst_razmerY + 1);

                                StringFormat stringFormat = new StringFormat();

                                this.canva.Xolst.DrawString(this.text, printFont, textBrush, spriteRect, stringFormat);
                                printFont.Dispose(); textBrush.Dispose(); framePen.Dispose(); plateBrush.Dispose(); stringFormat.Dispose();


                                break;
                            }

                    }
                }

            }
            catch (Exception ex)
            {
                // An exception part-way through leaves the marker partly drawn; only the message
                // is logged.
                if (canva != null)
                {
                    canva.log("gnUserPoint.Draw: " + ex.Message);
                }
            }
        }


        /// <summary>
        /// Проверка на то что курсор мыши находится на данной точке
        /// </summary>
        /// <param name="x">Координата мыши по Х</param>
        /// <param name="y">Координата мыши по У</param>
        /// <returns></returns>
        public bool IsSel(int x, int y)
        {
            // The cursor coordinates are ignored, so hit testing never selects a user point.
            return false;
        }

    }
}
