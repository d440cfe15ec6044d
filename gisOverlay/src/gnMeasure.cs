/*
 * Draws a measuring polyline over the canvas, with a marker and an altitude label at each vertex.
 * `points` holds `gnBaseObject` items; `Show` optionally reconverts each item's map coordinates to
 * a screen point and copies the screen points into `zone`. It then calls `DrawLines`, which joins
 * `zone` in order, and `ShowPoints`, which draws the square markers and altitude plates. `zone` is
 * rebuilt only when `points` is non-empty, so `DrawLines` relies on the last `Show` having filled
 * it. Failures in each step are logged through `canva.log`, and `IsSel` always returns false.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace gisOverlay
{
    public class gnMeasure
    {
        gisCanva canva;
        /// <summary>
        /// The items are cast to `gnBaseObject` while iterating; an item of another type throws
        /// `InvalidCastException`, which is caught and logged.
        /// </summary>
        public ArrayList points = new ArrayList();
        /// <summary>
        /// Holds the screen positions in the same order as `points`; it is filled by `Show` and
        /// read by `DrawLines`.
        /// </summary>
        System.Drawing.Point[] zone;

        public gnMeasure(gisCanva _canva)
        {
            canva = _canva;
        }
        /// <summary>
        /// With `needConvert` false, the `ObjectBasePoint` already stored on each item is reused as
        /// is.
        /// </summary>
        public void Show(bool needConvert)
        {
            try
            {
                //перевод из метров в координаты
                if (points.Count > 0)
                {
                    // The array is sized exactly to the point count, so no default (0,0) points
                    // get into the polyline.
                    zone = new System.Drawing.Point[points.Count];

                    int i = 0;
                    foreach (gnBaseObject point in points)
                    {
                        if (needConvert)
                        {
                            point.ObjectBasePoint = canva.goOverlayConvertPoint(point.inMapCoord_X, point.inMapCoord_Y);
                        }
                        zone[i] = point.ObjectBasePoint;
                        i++;
                    }
                }
                // Lines are drawn before markers so that markers and labels paint over them.
                DrawLines();

                ShowPoints();

            }
            catch (Exception ex)
            {
                if (canva != null)
                {
                    canva.log("gnMeasure.Show: " + ex.Message);
                }
            }
        }
        private void ShowPoints()
        {
            try
            {
                if (points.Count > 0)
                {
                    SolidBrush brush = new SolidBrush(Color.DarkRed);

                    // Gives the marker's half-size: scale 1 gives 0, raised to 2; scale 3 gives 2;
                    // scale 5 gives 4, capped to 3. The square side is twice this.
                    int pointcenter = canva.MapScale - 1;
                    if (pointcenter <= 0)
                    {
                        pointcenter = 2;
                    }
                    if (pointcenter == 4)
                    {
                        pointcenter = 3;
                    }

                    foreach (gnBaseObject point in this.points)
                    {
                        canva.Xolst.FillRectangle(brush, point.ObjectBasePoint.X - pointcenter, point.ObjectBasePoint.Y - pointcenter, 2 * pointcenter, 2 * pointcenter);

                        string label = "0 м.";
                        // The "###.#" format yields an empty number for altitude 0 (or 0.04), so
                        // the label is just " м." and has length 3; for 123.45 it gives "123.5
                        // м.".
                        label = point.Paket.GPSData.Altitude.ToString("###.#") + " м.";
                        // A length of 3 or less means the number part was empty, so the label
                        // falls back to zero.
                        if (label.Length <= 3)
                        {
                            label = "0 м.";
                        }
                        // At scale 1 or below, a 7 pt label sits 7 px under the point; otherwise a
                        // 9 pt label sits 10 px under it, with a slightly larger text box and a
                        // plate shifted up one pixel.
                        if (canva.MapScale <= 1)
                        {
                            Font printFont = new Font("MS Sans Serif", 7);
                            SolidBrush textBrush = new SolidBrush(Color.Black);

                            int TBConst_razmerX = (int)canva.Xolst.MeasureString(label, printFont).Width;
                            int TBConst_razmerY = (int)canva.Xolst.MeasureString(label, printFont).Height;

                            int X1 = point.ObjectBasePoint.X - (TBConst_razmerX / 2);
                            int Y1 = point.ObjectBasePoint.Y + 7;
                            int H = TBConst_razmerX;

                            RectangleF spriteRect = new RectangleF(X1, Y1, H + 1, TBConst_razmerY + 1);
                            Pen framePen = new Pen(System.Drawing.Color.DarkRed, 2);
                            SolidBrush plateBrush = new SolidBrush(Color.WhiteSmoke);

                            canva.Xolst.FillRectangle(plateBrush, X1 - 1, Y1, H + 2, TBConst_razmerY + 1);
                            canva.Xolst.DrawRectangle(framePen, X1 - 1, Y1, H + 2, TBConst_razmerY + 1);

                            StringFormat stringFormat = new StringFormat();
                            stringFormat.Alignment = StringAlignment.Center;
                            canva.Xolst.DrawString(label, printFont, textBrush, spriteRect, stringFormat);
                            printFont.Dispose(); textBrush.Dispose(); framePen.Dispose(); plateBrush.Dispose(); stringFormat.Dispose();
                        }
                        else
                        {
                            Font printFont = new Font("MS Sans Serif", 9);
                            SolidBrush textBrush = new SolidBrush(Color.Black);

                            int TBConst_razmerX = (int)canva.Xolst.MeasureString(label, printFont).Width;
                            int TBConst_razmerY = (int)canva.Xolst.MeasureString(label, printFont).Height;

                            int X1 = point.ObjectBasePoint.X - (TBConst_razmerX / 2);
                            int Y1 = point.ObjectBasePoint.Y + 10;
                            int H = TBConst_razmerX;

                            RectangleF spriteRect = new RectangleF(X1, Y1, H + 2, TBConst_razmerY + 2);
                            Pen framePen = new Pen(System.Drawing.Color.DarkRed, 2);
                            SolidBrush plateBrush = new SolidBrush(Color.WhiteSmoke);

                            canva.Xolst.FillRectangle(plateBrush, X1 - 1, Y1 - 1, H + 2, TBConst_razmerY + 1);
                            canva.Xolst.DrawRectangle(framePen, X1 - 1, Y1 - 1, H + 2, TBConst_razmerY + 1);

                            StringFormat stringFormat = new StringFormat();
                            stringFormat.Alignment = StringAlignment.Center;
                            canva.Xolst.DrawString(label, printFont, textBrush, spriteRect, stringFormat);
                            printFont.Dispose(); textBrush.Dispose(); framePen.Dispose(); plateBrush.Dispose(); stringFormat.Dispose();
                        }
                    }
                    brush.Dispose();
                }
            }
            catch (Exception ex)
            {
                if (canva != null)
                {
                    canva.log("gnMeasure.ShowPoints: " + ex.Message);
                }
            }
        }
        private void DrawLines()
        {
            try
            {
                // At least two points are needed before the polyline is drawn.
                if (this.points.Count > 1)
                {

                    Pen MyPen = new Pen(System.Drawing.Color.Red);
                    // Uses the same width rule as the markers: scale 1 gives 2, scale 3 gives 2,
                    // scale 5 gives 3.
                    MyPen.Width = canva.MapScale - 1;
                    if (MyPen.Width <= 0)
                    {
                        MyPen.Width = 2;
                    }
                    if (MyPen.Width == 4)
                    {
                        MyPen.Width = 3;
                    }
                    canva.Xolst.DrawLines(MyPen, this.zone);
                    MyPen.Dispose();

                }
            }
            catch (Exception ex)
            {
                if (canva != null)
                {
                    canva.log("gnMeasure.DrawLines: " + ex.Message);
                }
            }

        }
        /// <summary>
        /// Проверка на то что курсор мыши находится на данной точке маршрута
        /// </summary>
        /// <param name="x">Координата мыши по Х</param>
        /// <param name="y">Координата мыши по У</param>
        /// <returns></returns>
        public bool IsSel(int x, int y)
        {
            // Always reports no hit, whatever the coordinates.
            return false;
        }
    }
}
