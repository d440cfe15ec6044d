/*
 * Draws an agro zone as an outline of points, filled with its culture colour once the outline is
 * complete, and tests whether a screen point falls inside it. A bounding-rectangle check from
 * mapObject runs first. An edge-by-edge cross-product test then decides the hit. Any drawing or
 * hit-test error is swallowed and counts as no hit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GMO
{
    internal class gnAgroZone : mapObject
    {
        internal long ID = 0;
        internal List<mapObject> points = new List<mapObject>();
        internal bool complete = false;
        internal bool Selected = false;
        internal String name = "AgroZone";
        internal FM_Library.fmAgroZone AgroInfo=null;
        SolidBrush drawBrush = new SolidBrush(Color.DarkRed);
		/// <summary>
		/// Fill brush whose colour is replaced on each draw by the culture colour at alpha 128,
		/// about half transparent.
		/// </summary>
		SolidBrush b = new SolidBrush(Color.FromArgb(128,Color.Red));
        Pen p = new Pen(Color.Red);

        internal gnAgroZone() { }

        internal void Show(System.Drawing.Graphics gr,float z)
        {
            try
            {
                DrawLines(gr,z);
                ShowPoints(gr,z);
            }
            catch (Exception ex) { }
        }

        void ShowPoints(System.Drawing.Graphics gr,float z)
        {
            try
            {
                if (points.Count > 0)
                {
                    int sz = (int)(z * 4);
                    foreach(mapObject mb in points)
                    {
                        gr.FillRectangle(drawBrush,
                                mb.Location.X-sz, mb.Location.Y-sz,
                                2 * sz, 2 * sz);
                    }
                }
            }
            catch (Exception ex) { }
        }
        void DrawLines(System.Drawing.Graphics gr,float z)
        {
            try
            {
                // AgroInfo and its culture must be set, otherwise the colour lookup throws and
                // nothing is drawn.
                if (points.Count > 0)
                {
					b.Color = Color.FromArgb(128, AgroInfo.culture.color);
					p.Color = Color.Green;
					p.Width=z*3f;
					Point[] pnts;
					// A complete zone gets one extra slot, so the first point is repeated and the
					// outline closes.
					if (complete) pnts = new Point[points.Count + 1];
					else pnts = new Point[points.Count];

                    for (int i = 0; i < points.Count; i++)
                    {
                        pnts[i]=points[i].Location;
                    }
					if (complete)
					{
						pnts[points.Count]=pnts[0];
						gr.FillPolygon(b, pnts);
					}
					

                    gr.DrawLines(p, pnts);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Tests whether p is inside the outline by checking which side of each edge it lies on.
        /// </summary>
        internal override bool isHover(Point p)
        {
            Boolean flg = false; // попадание в АЗ
            Boolean hr = false;
            int _n, _k, _k1, _k2;
            double _zcross;
            double[] _x, _y;

            if (!rect.Contains(p)) return false;

            try
            {

                hr = false;
                _n = points.Count;

                _k = 0;
                _k1 = 0; _k2 = 0;
                _zcross = 0;

                _x = new double[0];
                _y = new double[0];

                // Arrays are 1-based, with slot 0 holding the last point, so pair (k, k+1) for k =
                // 0…n−1 walks every edge, including the closing edge.
                _x = new double[_n + 1];
                _y = new double[_n + 1];

                for (_k = 1; _k <= _n; _k++)
                {
                    _x[_k] = points[_k - 1].Location.X;
                    _y[_k] = points[_k - 1].Location.Y;
                }
                _x[0] = _x[_n];
                _y[0] = _y[_n];

                _k = 0; _k1 = 0; _k2 = 0;

                do
                {
                    // The sign of the cross product tells which side of edge k→k+1 p lies on. For
                    // the square (0,0),(10,0),(10,10),(0,10) and p = (5,5), each edge gives −50,
                    // so _k2 reaches 4 = n and p is inside.
                    _zcross = (_x[_k + 1] - p.X) * (_y[_k] - p.Y)
                                  - (_x[_k] - p.X) * (_y[_k + 1] - p.Y);

                    if (_zcross > 0)
                    {
                        _k1 += 1;
                    }
                    else
                    {
                        _k2 += 1;
                    }

                    _k += 1;
                }
                while (_k < _n & Math.Abs(_zcross) > 0);

                // A hit needs every edge to give the same sign.
                hr = Math.Abs(_zcross) > 0 & ((_k1 == _n) || (_k2 == _n));
                flg = hr;
            }
            catch (Exception ex)
            {
                flg = false;
            }
            if (flg) Selected = true; else Selected = false;
            return flg;
        }

        internal override String getHint()
        {
            String st = "";
			if (AgroInfo == null) return "Неизвестная Агро Зона";
			try
			{
				st = AgroInfo.Name+"\n";
				st += "Культура: " + AgroInfo.culture.name+"\n";
				// Area from getSquare, with at most one decimal, in hectares (Га).
				st += "Площадь: " + AgroInfo.getSquare().ToString("##0.#") + " Га\n";
				return st;
			}
			catch { return "!!! " + st; }
        }
    }
}
