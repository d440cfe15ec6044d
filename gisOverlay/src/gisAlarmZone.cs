/*
 * gnAlarmZone draws a polygon of gnBaseObject vertices on canva.Xolst and hit-tests screen points
 * against it; gnAlarmZones keeps zones in an ArrayList and finds or removes them by ID. Show fills
 * the zone array of screen points, optionally converting map coordinates first, then DrawLines and
 * ShowPoints paint from it. IsSel reads the array left by the last Show and stores its answer in
 * Selected. FindAlarmZone sets CurrentAZ, which SetName then uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace gisOverlay
{
    public class gnAlarmZone
    {
        public long ID;
        public ArrayList points = new ArrayList();
        public gisCanva canva;
        public string name = "AlarmZone";
        public bool complete;
        private Point[] zone;
        public bool Selected;
        /// <summary>
        /// FeatureType picks green for allowed zones and red otherwise; DrawLines reads it, so a
        /// null value ends that drawing in the logged catch.
        /// </summary>
        public FM_Library.fmAlarmFeature AlarmInfo;
				
		public gnAlarmZone()
		{
		}
	
		public void Show(bool needConvert)
		{
		    try
			{
				if(points.Count>0)
				{
                    // A complete zone gets one extra slot holding the first vertex again, so
                    // DrawLines closes the outline.
                    if (complete) zone = new Point[points.Count + 1]; else zone = new Point[points.Count];
					int j = 0;
					foreach(gnBaseObject basobj in points)
					{
						// With needConvert false, the screen point stored by an earlier conversion
						// is reused.
						if (needConvert)basobj.ObjectBasePoint  =	canva.goOverlayConvertPoint(basobj.inMapCoord_X, basobj.inMapCoord_Y);
						zone[j] = basobj.ObjectBasePoint;
						j++;
					}
					if (complete)zone[points.Count] = zone[0];
				}
				DrawLines();
				ShowPoints();
			}
            catch (Exception exc) { if (canva != null) canva.log("gnAlarmZone.Show: " + exc.Message); }

		}
	
		private void ShowPoints()
		{
		    try
			{
				if(points.Count>0) //Рисуем точки
				{
					SolidBrush aBrush = new SolidBrush(Color.DarkRed);
					
					// The half-size comes from MapScale − 1, raised to 2 at zero or below and
					// trimmed from 4 to 3: MapScale 1 gives 2 (a square 4 wide), MapScale 5 gives
					// 3.
					int height = canva.MapScale - 1;
					if (height <= 0) height = 2;
					if (height == 4) height = 3;
					
					
					foreach(gnBaseObject basobj in points)
					{
						canva.Xolst.FillRectangle(aBrush ,basobj.ObjectBasePoint.X - height, basobj.ObjectBasePoint.Y - height, 2 * height, 2 * height);
					}
					aBrush.Dispose();
				}
			}
            catch (Exception exc) { if (canva != null) canva.log("gnAlarmZone.ShowPoints: " + exc.Message); }
		}
	
		private void DrawLines()
		{
		    try
			{
				if(points.Count>0) //Рисуем линии
				{
					Pen aPen = new Pen(Color.Red);
                    SolidBrush aBrush = new SolidBrush(Color.FromArgb(128, Color.Red));
                    if (AlarmInfo.FeatureType == FM_Library.fmAlarmFeatureEnum.AF_AllowZone)
                    {
                        aPen.Color = Color.Green;
                        aBrush.Color = Color.FromArgb(128, Color.Green);
                    }

					// Pen width follows the same MapScale rule as the vertex squares; for a
					// complete zone the translucent fill is drawn first, so the outline sits on
					// top.
					aPen.Width = canva.MapScale - 1;
                    if (aPen.Width <= 0) aPen.Width = 2;
                    if (aPen.Width == 4) aPen.Width = 3;
					if(complete)//рисуем замкнутую область
					{
                        canva.Xolst.FillPolygon(aBrush, zone);						
					}
					canva.Xolst.DrawLines(aPen,zone);
					aPen.Dispose();
					aBrush.Dispose();
				}
			}
            catch (Exception exc) { if (canva != null) canva.log("gnAlarmZone.DrawLines: " + exc.Message); }
		}
	
		/// <summary>
		/// Copies the zone's vertices into arrays shifted by one, with slot 0 holding the last
		/// vertex, then computes a cross product s for each edge to find which side of it the point
		/// lies on. The point is inside only if every edge gives the same sign; s = 0 ends the loop
		/// with false. For square (0,0),(10,0),(10,10),(0,10) and point (5,5), each edge yields
		/// −50, so s2 = 4 = n.
		/// </summary>
		public bool IsSel(int x, int y)
		{
			bool IsSel = false;
		    try
			{
			    bool pointIn = false;
				int n_Ver = points.Count;
				int i = 0;
				int s1 =0; int s2 =0;
				int s3 =0;
				double s = 0;
                double[] X_Ver = new double[0];
                double[] Y_Ver = new double[0];

                X_Ver = new double[n_Ver + 1];
                Y_Ver = new double[n_Ver + 1];
                for (i = 1; i <= n_Ver; i++)
                {
                    X_Ver[i] = zone[i - 1].X;
                    Y_Ver[i] = zone[i - 1].Y;
                }
                X_Ver[0] = X_Ver[n_Ver];
                Y_Ver[0] = Y_Ver[n_Ver];
                i = 0;
                s1 = 0;
                s2 = 0;
                s3 = 0;
                do
                {
                    s = X_Ver[i] * y + x * Y_Ver[i + 1] + X_Ver[i + 1] * Y_Ver[i] - X_Ver[i + 1] * y - x * Y_Ver[i] - X_Ver[i] * Y_Ver[i + 1];

                    if (s > 0) s1 = s1 + 1; else s2 = s2 + 1;

                    i += 1;
                } while (!(i == n_Ver | Math.Abs(s) == 0));
                pointIn = (Math.Abs(s) > 0) & ((s1 == n_Ver) | (s2 == n_Ver));
                IsSel = pointIn;
			}
            catch (Exception exc) 
            {
                if (canva != null) 
                    canva.log("gnAlarmZone.IsSel: " + exc.Message);
                IsSel = false;
            }
            // Selected is overwritten on every call, so a miss clears an earlier selection.
            if (IsSel) Selected = true; else Selected = false;
            return IsSel;

		}
	}

    public class gnAlarmZones
    {
        public ArrayList AlarmZones = new ArrayList();
        public gnAlarmZone CurrentAZ;
        /// <summary>
        /// Removes only the first zone with the ID, clearing its points first; errors are
        /// swallowed.
        /// </summary>
        public void RemoveAlarmZone(long id)
        {
            try
            {
                for (int i = 0; i < AlarmZones.Count; i++)
                {
                    if (((gnAlarmZone)(AlarmZones[i])).ID == id)
                    {
                        ((gnAlarmZone)(AlarmZones[i])).points.Clear();
                        AlarmZones.Remove((gnAlarmZone)(AlarmZones[i]));
                        break;
                    }
                }
            }
            catch (Exception ex) { }
        }

        public void RemoveAllAlarmZones()
        {
            try
            {
                for (int i = 0; i < AlarmZones.Count; i++)
                {
                    ((gnAlarmZone)(AlarmZones[i])).points.Clear();
                }
                AlarmZones.Clear();
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// CurrentAZ is reset to null, then set to the last zone matching the ID, so a miss leaves
        /// it null.
        /// </summary>
        public bool FindAlarmZone(long id)
        {
            bool finded = false;
            CurrentAZ = null;
            try
            {
                if (AlarmZones.Count > 0)
                {
                    foreach (gnAlarmZone alarmZone in AlarmZones)
                    {
                        if (alarmZone.ID == id)
                        {
                            CurrentAZ = alarmZone;
                            finded = true;
                        }
                    }

                }
            }
            catch (Exception ex) { }
            return finded;
        }
        /// <summary>
        /// Leaves CurrentAZ pointing at the renamed zone.
        /// </summary>
        public void SetName(long id, string AZname)
        {
            try
            {
                if (FindAlarmZone(id))
                {
                    CurrentAZ.name = AZname;
                }
            }
            catch (Exception ex) { }
        }

    }
}
