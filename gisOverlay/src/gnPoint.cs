/*
 * Draws one point-type user object onto the canvas and tests mouse positions against it. Draw
 * converts each point's map coordinates to screen space, stores the result in point, and draws the
 * object's icon or a gray default image scaled with MapScale; above scale 2 it also adds a name
 * label. At scale 1 or below, a fixed 15 px icon is drawn only when canva.userPointsAdv is set.
 * IsSel and IsCPSel test against the point left by the latest Draw and record their result in
 * Selected2.
 */
using System;
using FM_Library;
using System.Drawing;

namespace gisOverlay
{
    public class gnPoint
    {
        public UserObjectClass userobject;
        public gisCanva canva;

        /// <summary>
        /// Screen position of the most recently drawn point; IsSel and IsCPSel read it.
        /// </summary>
        public Point point = new Point(0, 0);
        /// <summary>
        /// Half-width and half-height of the hit box used by IsCPSel.
        /// </summary>
        public int[] rad = new int[2] { 1, 1 };

        public bool Selected2 = false;

        public void Draw()
        {
            try
            {
                if (userobject.ShowOnMap)
                {
                    // The icon side is MapScale*5+10 px, centred on the point: scale 2 gives 20
                    // px, drawn from point.X-10.
                    if (canva.MapScale > 1)
                        switch (userobject.Type)
                        {
                            // Lines and polygons are not drawn here.
                            case UserObjectType.UO_Line:
                                break;
                            case UserObjectType.UO_Polygon:
                                break;
                            case UserObjectType.UO_Point:
                                foreach (UserObjectPointClass pp in userobject.Points)
                                {
                                    point = canva.goOverlayConvertPoint(pp.MapLon, pp.MapLat);

                                    if (userobject.Icon != null)
                                    {
                                        canva.Xolst.DrawImage(userobject.Icon.ToBitmap(), point.X - (canva.MapScale * 5 + 10) / 2, point.Y - (canva.MapScale * 5 + 10) / 2, canva.MapScale * 5 + 10, canva.MapScale * 5 + 10);
                                    }
                                    else
                                    {
                                        canva.Xolst.DrawImage(resImages.tochka_gray_10, point.X - (canva.MapScale * 5 + 10) / 2, point.Y - (canva.MapScale * 5 + 10) / 2, canva.MapScale * 5 + 10, canva.MapScale * 5 + 10);
                                    }
                                    if (userobject.Name != "")
                                    {
                                        if (canva.MapScale > 2)
                                        {
                                            System.Drawing.Font _Font = new System.Drawing.Font("MS Sans Serif", 9);
                                            System.Drawing.SolidBrush _Brush = new System.Drawing.SolidBrush(Color.Black);

                                            // checked makes an overflowing size or position throw,
                                            // and the outer catch logs it.
                                            int width = checked((int)canva.Xolst.MeasureString(userobject.Name, _Font).Width);
                                            int height = checked((int)canva.Xolst.MeasureString(userobject.Name, _Font).Height);

                                            // The label is centred horizontally on the point and
                                            // placed height/2+5 px below it.
                                            int left = checked(point.X - width / 2);
                                            int top = checked(point.Y + height / 2 + 5);

                                            int w = width;

                                            RectangleF rectF1 = checked(new System.Drawing.RectangleF(left, top, w + 1, height + 1));

                                            Pen r1 = new Pen(Color.White, 2);
                                            SolidBrush bb1 = new SolidBrush(Color.Aquamarine);
                                            checked
                                            {
                                                // The background box extends 1 px past the text
                                                // rectangle on each side and has a 2 px white
                                                // border.
                                                canva.Xolst.FillRectangle(bb1, left - 1, top, w + 2, height + 1);
                                                canva.Xolst.DrawRectangle(r1, left - 1, top, w + 2, height + 1);
                                            }

                                            System.Drawing.StringFormat format11 = new System.Drawing.StringFormat();
                                            canva.Xolst.DrawString(userobject.Name, _Font, _Brush, rectF1, format11);
                                            _Font.Dispose(); _Brush.Dispose(); r1.Dispose(); bb1.Dispose(); format11.Dispose();
                                        }
                                    }
                                }
                                break;
                        }
                }

                // At scale 1 or below, names are omitted and icons use a fixed 15 px box offset by
                // 7 px.
                if (userobject.ShowOnMap)
                    if (canva.MapScale <= 1)
                        if (canva.userPointsAdv)
                            if (userobject.Type == UserObjectType.UO_Point)
                                foreach (UserObjectPointClass pp in userobject.Points)
                                {
                                    point = canva.goOverlayConvertPoint(pp.MapLon, pp.MapLat);

                                    if (userobject.Icon != null)
                                        canva.Xolst.DrawImage(userobject.Icon.ToBitmap(), point.X - 7, point.Y - 7, 15, 15);
                                    else
                                        canva.Xolst.DrawImage(resImages.tochka_gray_10, point.X - 7, point.Y - 7, 15, 15);
                                }
            }
            catch (Exception Ex)
            {
                if (canva != null)
                    canva.log("gnPoint.Draw: " + Ex.Message);
            }
        }
        /// <summary>
        /// Returns false unless the canvas uses the GM engine. Only the object's first point is
        /// examined: if it lies outside the visible bounds the result is false. Otherwise the
        /// result is true when (x, y) lies strictly within MapScale*3+10 px of point on both axes,
        /// which is 16 px at scale 2.
        /// </summary>
        public bool IsSel(int x, int y)
        {
            if (!canva.isGMengine) return false;
            try
            {
                if (userobject.ShowOnMap)
                    if (userobject.Type == UserObjectType.UO_Point)
                        foreach (UserObjectPointClass pp in userobject.Points)
                        {
                            // The bounds test requires Longitude1 <= lon <= Longitude2 and
                            // Latitude2 <= lat <= Latitude1, so Latitude1 must be the upper
                            // latitude bound.
                            if (canva.Longitude1 <= pp.MapLon && pp.MapLon <= canva.Longitude2 && canva.Latitude2 <= pp.MapLat && pp.MapLat <= canva.Latitude1)
                            { }
                            else
                                return false;

                            int range = canva.MapScale * 3 + 10;
                            if (checked(x > point.X - range && x < point.X + range && y > point.Y - range && y < point.Y + range))
                            {
                                Selected2 = true;
                                return true;
                            }
                            Selected2 = false;
                            return false;
                        }
                return false;
            }
            catch (Exception)
            { }
            // Any exception, including an overflow from checked, gives false.
            return false;
        }

        /// <summary>
        /// Checks that (x, y) lies strictly inside a box of rad[0] by rad[1] around point. With the
        /// default rad of 1, only the exact pixel matches.
        /// </summary>
        public bool IsCPSel(int x, int y)
        {
            try
            {
                if (checked(x > point.X - rad[0] && x < point.X + rad[0] && y > point.Y - rad[1] && y < point.Y + rad[1]))
                {
                    Selected2 = true;
                    return true;
                }
                Selected2 = false;
                return false;
            }
            catch (Exception Ex)
            {
                if (canva != null)
                    canva.log("gnPoint.IsCPSel: " + Ex.Message);
            }
            return false;
        }
    }
}
