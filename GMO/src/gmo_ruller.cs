/*
 * Draws a measuring ruler over the map: a red polyline through the points list, a circle at each
 * point, and labels of the running distance. Show draws the lines first and the points second, so
 * the circles and labels sit above the segments. Any drawing exception is swallowed, so a bad
 * point only stops the rest of that frame's drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GMO
{
    class gmo_ruller
    {
        Font drawFont2 = new Font("MS Sans Serif", 9);
        SolidBrush drawBrush4 = new SolidBrush(Color.Black);

        Pen blackPen2 = new Pen(Color.DarkRed, 2);
        SolidBrush drawBrush3 = new SolidBrush(Color.WhiteSmoke);

        internal void Show( Graphics gr )
        {
            try
            {
                gr.SmoothingMode = SmoothingMode.AntiAlias;

                DrawLines(gr);
                ShowPoints(gr);

                gr.SmoothingMode = SmoothingMode.Default;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Draws a circle at each point and adds up each point's Dist. The first point is always
        /// labelled, and every point is labelled when VisMidDist is set. When it is not set, the
        /// total is labelled at the last point.
        /// </summary>
        private void ShowPoints(Graphics gr)
        {
            try
            {
                if (points.Count > 0)
                {
                    int size = 6;
                    double tdist = 0;
                    foreach (mapObject mo in points)
                    {
                        gr.FillEllipse(drawBrush, mo.Location.X - size, mo.Location.Y - size, 2 * size, 2 * size);
                        // The recorded size matches the drawn circle's diameter of 12 pixels.
                        mo.size = new Size(2 * size, 2 * size);

                        tdist += mo.Dist;
                        if (VisMidDist || mo == points[0])
                        {
                            double dist = tdist;
                            // Distances under 1000 are shown in metres. From 1000 they are shown
                            // in kilometres, so 1534 gives "1.5 км.".
                            string tds = dist.ToString("###.#") + " м.";
                            if (dist >= 1000)
                            {
                                dist = tdist / 1000;
                                tds = dist.ToString("###.#") + " км.";
                            }
                            // The "###.#" format writes no digits for zero, which leaves only "
                            // м." (3 characters), so "0 м." is shown instead.
                            if (tds.Length <= 3)
                                tds = "0 м.";

                            int str_w = (int)gr.MeasureString(tds, drawFont2).Width;
                            int str_h = (int)gr.MeasureString(tds, drawFont2).Height;
                            // The label box is centred horizontally on the point and starts 10
                            // pixels below it.
                            int x1 = mo.Location.X - str_w / 2;
                            int y1 = mo.Location.Y + 10;
                            int x2 = str_w;
                            RectangleF rect1 = new RectangleF(x1, y1, x2 + 2, str_h + 2);
                            gr.FillRectangle(drawBrush3, x1 - 1, y1 - 1, x2 + 2, str_h + 1);
                            gr.DrawRectangle(blackPen2, x1 - 1, y1 - 1, x2 + 2, str_h + 1);
                            StringFormat sf = new StringFormat();
                            sf.Alignment = StringAlignment.Center;
                            gr.DrawString(tds, drawFont2, drawBrush4, rect1, sf);
                        }
                    }

                    if (!VisMidDist)
                    {
                        double dist = tdist;
                        string tds = dist.ToString("###.#") + " м.";
                        if (dist >= 1000)
                        {
                            dist = tdist / 1000;
                            tds = dist.ToString("###.#") + " км.";
                        }
                        if (tds.Length <= 3)
                            tds = "0 м.";

                        int str_w = (int)gr.MeasureString(tds, drawFont2).Width;
                        int str_h = (int)gr.MeasureString(tds, drawFont2).Height;
                        int x1 = points[points.Count - 1].Location.X - str_w / 2;
                        int y1 = points[points.Count - 1].Location.Y + 10;
                        int x2 = str_w;
                        RectangleF rect1 = new RectangleF(x1, y1, x2 + 2, str_h + 2);
                        gr.FillRectangle(drawBrush3, x1 - 1, y1 - 1, x2 + 2, str_h + 1);
                        gr.DrawRectangle(blackPen2, x1 - 1, y1 - 1, x2 + 2, str_h + 1);
                        StringFormat sf = new StringFormat();
                        sf.Alignment = StringAlignment.Center;
                        gr.DrawString(tds, drawFont2, drawBrush4, rect1, sf);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Connects each point to the one before it, so n points give n-1 segments, and a single
        /// point draws none.
        /// </summary>
        private void DrawLines(Graphics gr)
        {
            try
            {
                if (points.Count > 0)
                {
                    mapObject mol = null;
                    foreach (mapObject mo in points)
                    {
                        if (mol != null) gr.DrawLine(p, mo.Location, mol.Location);
                        mol = mo;
                    }
                }
            }
            catch (Exception) { }
        }

        Pen p = new Pen(Color.Red, 4);
        SolidBrush b = new SolidBrush(Color.FromArgb(50, (Color.Red)));
        SolidBrush drawBrush = new SolidBrush(Color.DarkRed);

        internal List<mapObject> points = new List<mapObject>();
        internal bool VisMidDist = false;
    }
}
