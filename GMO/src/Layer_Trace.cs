/*
 * Draws traces as polylines with square markers and answers hover tests on their points. Show
 * stores the scale z, which isHover then uses as its hit tolerance, so hit testing follows the
 * last draw. gnTraces keeps traces in an ArrayList and finds them by ID, leaving the match in
 * CurrentTrace for SetName.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;

namespace GMO
{
    class gnTrace : mapObject
    {
        internal FM_Library.fmAlarmFeature TraceInfo;
        internal long ID = 0;
        internal List<mapObject> points = new List<mapObject>();
        internal bool Selected = false;
        internal mapObject SelectedPoint = null;
        internal String name = "Trace";
		/// <summary>
		/// Last scale passed to Show; isHover uses it as the hit half-width.
		/// </summary>
		float z = 1.0f;
		SolidBrush drawBrush = new SolidBrush(Color.DarkRed);
		Pen p = new Pen(Color.RosyBrown);

        internal gnTrace() { }

        /// <summary>
        /// Lines are drawn first so the markers stay on top. Drawing errors are swallowed.
        /// </summary>
        internal void Show(System.Drawing.Graphics gr, float _z)
        {
			z = _z;
            try
            {
                DrawLines(gr);
                ShowPoints(gr);
            }
            catch (Exception ex) { }
        }

        void ShowPoints(System.Drawing.Graphics gr)
        {
            try
            {
                if (points.Count > 0)
                {
					// Marker half-size: for z = 1.5, sz = 6 and each square is 12×12 pixels
					// centred on the point.
					int sz = (int)(z * 4);
                    foreach (mapObject mb in points)
                    {
                        gr.FillRectangle(drawBrush,
                                mb.Location.X - sz, mb.Location.Y - sz,
                                2 * sz, 2 * sz);
						// Stores the drawn size on each point object.
						mb.size = new Size(2 * sz, 2 * sz);
                    }
                }
            }
            catch (Exception ex) { }
        }

        void DrawLines(System.Drawing.Graphics gr)
        {
            try
            {
                // At least two points are needed, since Graphics.DrawLines rejects fewer.
                if (points.Count > 1)
                {
					p.Width = z * 3;
					Point[] pnts = new Point[points.Count];

                    for (int i = 0; i < points.Count; i++)
                    {
                        pnts[i] = points[i].Location;
                    }
					// The dash style is set only when UseTime is true and is not reset on later
					// draws.
					if (TraceInfo.UseTime) p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    gr.DrawLines(p, pnts);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// A point is hit when p lies strictly within z pixels of it on both axes. With several
        /// hits, the last one in the list becomes SelectedPoint. Selected mirrors the result.
        /// </summary>
        internal override bool isHover(Point p)
        {
            Boolean flg = false;
            SelectedPoint = null;
            try
            {
                if (points.Count > 0)
                {
                    foreach (mapObject mb in points)
                    {
						// The non-short-circuit & evaluates all four comparisons; the result is
						// the same as with &&.
						if (p.X > mb.Location.X - z &
							p.X < mb.Location.X + z &
							p.Y > mb.Location.Y - z &
							p.Y < mb.Location.Y + z)
                        {
                            SelectedPoint = mb;
                            flg = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                flg = false;
            }

            if (flg) Selected = true;
            else Selected = false;
            return flg;
        }

		/// <summary>
		/// The null check comes first. When no point is selected, reading SelectedPoint.Text
		/// throws, and the catch returns the text built so far prefixed with "!!! ".
		/// </summary>
		internal override string getHint()
		{
			String st = "";
			if (TraceInfo == null) return "Гео Зона";
			try
			{
				st += "Маршрут движения: ";
				if (TraceInfo.Name != "") st += TraceInfo.Name;
				if (SelectedPoint.Text != "") st = st + "\n  Точка: " + SelectedPoint.Text;
				return st;
			}
			catch { return "!!! " + st; }
		}
    }

    class gnTraces
    {
        internal ArrayList Traces = new ArrayList();
        internal gnTrace CurrentTrace = null;

        internal gnTraces()
        {
        }

        /// <summary>
        /// Only the first trace with a matching ID is removed; its point list is cleared first.
        /// </summary>
        internal void RemoveTrace(long id)
        {
            try
            {
                for (int i = 0; i < Traces.Count; i++)
                {
                    if (((gnTrace)Traces[i]).ID == id)
                    {
                        ((gnTrace)Traces[i]).points.Clear();
                        Traces.Remove((gnTrace)Traces[i]);
                        return;
                    }
                }
            }
            catch (Exception ex) { }
        }

        internal void RemoveAllTraces()
        {
            try
            {
                for (int i = 0; i < Traces.Count; i++)
                {
                    ((gnTrace)Traces[i]).points.Clear();
                }
                Traces.Clear();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// The loop does not stop at a match, so with duplicate IDs CurrentTrace ends as the last
        /// one. It is null when nothing matches.
        /// </summary>
        internal Boolean FindTrace(long id)
        {
            Boolean flg = false;

            CurrentTrace = null;
            try
            {
                if (Traces.Count > 0)
                {
                    foreach (gnTrace tb in Traces)
                    {
                        if (tb.ID == id)
                        {
                            CurrentTrace = tb;
                            flg = true;
                        }
                    }
                }
            }
            catch { }
            return flg;
        }

        internal void SetName(long id, String Tname)
        {
            try
            {
                // CurrentTrace is set by FindTrace, so the order of these two steps matters.
                if (FindTrace(id)) CurrentTrace.name = Tname;
            }
            catch { }
        }
    }
}
