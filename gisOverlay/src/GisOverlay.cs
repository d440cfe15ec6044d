/*
 * Converts geographic coordinates to pixel positions on a tiled Mercator map and draws
 * agricultural zones as polygons on a canvas. GM_math holds the zoom level and a screen base
 * point. SetBase picks the level whose scale matches, then toX/toY give absolute pixels, and
 * GeoToX/GeoToY shift them so the base lands at the centre of a Width by Height view. gnAgroZone
 * turns its points into a screen polygon in Show, which must run before IsSel because hit testing
 * reads the polygon built there. gnAgroZones keeps a list of zones and looks them up by ID through
 * the shared CurrentAZ field.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using FM_Library;
using LanviNo;
using GM_engine;

namespace gisOverlay
{
	internal enum YP_node_type { free=0, light=1, hard=2, closed=3 };
	internal enum YP_icon { red = 0, yellow = 1, green = 2, semafor = 3};
	public enum ovUserPointType { UP_Unknown = 0, UP_FuelStop = 1, UP_AutoPark = 2, UP_CheckPoint = 3, UP_GIBDD = 4 }


	public class GM_math
	{

		/// <summary>
		/// Reads and writes the correction for the current GM_Level only, so setting it at level 12
		/// leaves the other 20 entries untouched.
		/// </summary>
		public double Delta
		{
			get
			{
				return _Delta[GM_Level];
			}

			set
			{
				_Delta[GM_Level] = value;
			}
		}

		public double curScale
		{
			get
			{
				return _curScale[GM_Level];
			}
		}

		/// <summary>
		/// Zoom level and the index into both 21-entry tables, so it must stay within 0 to 20.
		/// </summary>
		public int GM_Level = 12;
		double Pi = 3.1415926535;
		double E = 2.7182818284;
		long BaseX;
		long BaseY;
		long oldBaseX;
		long oldBaseY;
		long Width = 100;
		long Height = 100;
		bool isYandex;
		public bool isMoved = true;
		double[] _Delta = new double[21];
		double[] _curScale = new double[21];

		public GM_math()
		{

			_curScale[0] = 10000000;
			_curScale[1] = 5000000;
			_curScale[2] = 2500000;
			_curScale[3] = 1110000;
			_curScale[4] = 550000;
			_curScale[5] = 280000;
			_curScale[6] = 140000;
			_curScale[7] = 70000;
			_curScale[8] = 30000;
			_curScale[9] = 20000;
			_curScale[10] = 8670;
			_curScale[11] = 4330;
			_curScale[12] = 2170;
			_curScale[13] = 1080;
			_curScale[14] = 540;
			_curScale[15] = 270;
			_curScale[16] = 140;
			_curScale[17] = 68;
			_curScale[18] = 34;
			_curScale[19] = 17;
			_curScale[20] = 9;


			_Delta[0] = 0;
			_Delta[1] = 0.65;
			_Delta[2] = 0.47;
			_Delta[3] = 0.89;
			_Delta[4] = 0.7;
			_Delta[5] = 0.37;
			_Delta[6] = 0.75;
			_Delta[7] = 0.51;
			_Delta[8] = 0;
			_Delta[9] = 0.04;
			_Delta[10] = 0.09;
			_Delta[11] = 0.19;
			_Delta[12] = 0.36;
			_Delta[13] = 0.71;
			_Delta[14] = 0.43;
			_Delta[15] = 0.85;
			_Delta[16] = 0.68;
			_Delta[17] = 0.37;
			_Delta[18] = 0.68;
			_Delta[19] = 0.5;
			_Delta[20] = 0.85;
		}


		/// <summary>
		/// Tiles per side are 2^(GM_Level-1). At level 12 that is 2048, and at level 0 the value
		/// 0.5 truncates to 0 and is raised to 1.
		/// </summary>
		public long NumTiles()
		{
			try
			{
				long num_tiles = (long)Math.Pow(2, GM_Level - 1);
				if (num_tiles < 1)
				{
					num_tiles = 1;
				}
				return num_tiles;
			}
			catch (Exception)
			{
				return 1;
			}
		}

		long BitmapSize()
		{
			try
			{
				return NumTiles() * 256;
			}
			catch (Exception)
			{
				return 256;
			}
		}

		/// <summary>
		/// Pixel of longitude 0 and latitude 0 in the whole-world bitmap; at level 12 the bitmap is
		/// 2048*256 = 524288 pixels wide, so the origin is 262144.
		/// </summary>
		public long BitmapOrigo()
		{
			try
			{
				return BitmapSize() / 2;
			}
			catch (Exception)
			{
				return 128;
			}
		}

		double PixelsPerLonDegree()
		{
			try
			{
				return BitmapSize() / 360;
			}
			catch (Exception)
			{
				return 1;
			}
		}

		double PixelsPerLonRadian()
		{
			try
			{
				return BitmapSize() / (2 * Pi);
			}
			catch (Exception)
			{
				return 1;
			}
		}

		/// <summary>
		/// Linear longitude mapping plus a correction of lon*Delta pixels, then floored. At level
		/// 12 with Delta 0.36 and lon 10, PixelsPerLonDegree is 1456, so 262144 + 14560 + 3.6 =
		/// 276707.6 gives 276707.
		/// </summary>
		public long toX(double lon)
		{
			try
			{
				double x = BitmapOrigo() + lon * PixelsPerLonDegree();
				x = x + lon * Delta;
				return (long)Math.Floor(x);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Mercator projection of latitude, with y growing southward from the origin. The isYandex
		/// branch subtracts an ellipsoidal term from the spherical value, so the setting must match
		/// the one SetBase used when it computed BaseY.
		/// </summary>
		public long toY(double lat)
		{
			try
			{

				if (isYandex)
				{
					double sinPhi = Math.Sin(lat * Pi / 180);
					double eccent = 0.0818197;
					double eccentSinPhi = eccent * sinPhi;
					double MercatorLat;

					MercatorLat = 0.5 * Math.Log((1 + sinPhi) / (1 - sinPhi), E);
					MercatorLat = 0.5 * Math.Log((1 + sinPhi) / (1 - sinPhi));
					double temp = 0.5 * Math.Log((1 + eccentSinPhi) / (1 - eccentSinPhi));

					double y = (BitmapOrigo() - PixelsPerLonRadian() * (MercatorLat - eccent * temp));
					return (long)Math.Floor(y);

				}
				else
				{
					double sinPhi = Math.Sin(lat * Pi / 180);
					double x = 0.5 * Math.Log((1 + sinPhi) / (1 - sinPhi), E);
					double y = BitmapOrigo() - (x * PixelsPerLonRadian());
					return (long)Math.Floor(y);
				}
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Approximate inverse of toX: a first longitude estimate ignores Delta, then its lon*Delta
		/// shift is removed in whole pixels and the longitude is recomputed.
		/// </summary>
		public double fromX(long x)
		{
			try
			{
				double lon = (x - BitmapOrigo()) / PixelsPerLonDegree();
				x = x - (long)(lon * Delta);
				lon = (x - BitmapOrigo()) / PixelsPerLonDegree();
				return lon;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public double fromY(long y)
		{
			try
			{
				if (isYandex)
				{
					double h;
					double h1;
					long a = 0;
					double ecc = 0.0818197;
					double x;

					// The spherical inverse gives the starting latitude, which is then converted
					// from degrees to radians for the iteration.
					x = (y - BitmapOrigo()) / (-1 * PixelsPerLonRadian());
					x = (2 * Math.Atan(Math.Exp(x)) - Math.PI / 2) * 180 / Math.PI;
					h = x / 57.29577951308232;
					h1 = h + 1;
					a = y - BitmapOrigo();
					long ymax = 100000;
					// Fixed-point iteration for the ellipsoidal latitude. It stops when successive
					// values differ by at most 1e-7 radians or after 100000 passes.
					while ((Math.Abs(h1 - h) > 0.0000001) && (ymax != 0))
					{

						ymax--;
						h1 = h;
						h = Math.Asin(1 - (((1 + Math.Sin(h1)) * Math.Pow((1 - ecc * Math.Sin(h1)), (ecc)))
							/ (Math.Exp(2 * a / (-1 * PixelsPerLonRadian())) * Math.Pow(1 + ecc * Math.Sin(h1), ecc))));
					}
					x = h * 180 / Math.PI;
					return x;

				}
				else
				{
					double h;

					// Spherical Mercator inverse; a y equal to BitmapOrigo gives latitude 0.
					h = ((y - BitmapOrigo()) / (-PixelsPerLonRadian()));
					return (2 * Math.Atan(Math.Exp(h)) - (Pi / 2)) * 180 / Pi;
				}

			}
			catch (Exception)
			{
				return 0;
			}

		}

		/// <summary>
		/// Column of the 256-pixel tile that contains pixel x.
		/// </summary>
		public long getNumX(long x)
		{
			try
			{
				double d = x / 256;
				return (long)Math.Floor(d);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public long getNumY(long y)
		{
			try
			{
				double d = y / 256;
				return (long)Math.Floor(d);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// GeoToX and GeoToY each return -100 on their own failure, while a failure here yields (0,
		/// 0).
		/// </summary>
		public Point OverlayConvertPointDelegate(double Longitude, double Latitude)
		{
			try
			{
				int x = -100;
				int y = -100;

				x = GeoToX(Longitude);
				y = GeoToY(Latitude);
				return (new Point(x, y));
			}
			catch (Exception)
			{
				return new Point(0, 0);
			}
		}

		/// <summary>
		/// Must be called before GeoToX/GeoToY, because they subtract BaseX/BaseY. Scale is
		/// compared exactly with the table; if no entry matches, the loop ends with GM_Level at 20.
		/// isYandex is set before toY so the base uses the same projection as later conversions.
		/// </summary>
		public void SetBase(double lon, double lat, long _Width, long _Height, double Scale, bool _isYandex)
		{
			try
			{
				for (int i = 0; i < 21; i++)
				{
					GM_Level = i;
					if (this.curScale == Scale)
					{
						break;
					}
				}
				isYandex = _isYandex;
				BaseX = toX(lon);
				BaseY = toY(lat);
				Width = _Width;
				Height = _Height;
			}
			catch (Exception)
			{
				isYandex = false;
				BaseX = 0;
				BaseY = 0;
				Width = 100;
				Height = 100;
			}
		}

		/// <summary>
		/// Offset from the base plus half the view width; the base longitude with Width 800 gives
		/// 400.
		/// </summary>
		public int GeoToX(double lon)
		{
			try
			{
				long x = 0;
				long i = toX(lon);

				x = i - BaseX;
				x = x + Width / 2;
				return (int)x;
			}
			catch (Exception)
			{
				return -100;
			}
		}

		public int GeoToY(double lat)
		{
			try
			{
				long y = 0;
				long i = toY(lat);

				y = i - BaseY;
				y = y + Height / 2;
				return (int)y;
			}
			catch (Exception)
			{
				return -100;
			}
		}

	}

	/// <summary>
	/// A zone whose points are gnBaseObject items. Drawing and IsSel read the zone array built by
	/// Show, not points, so Show must run after points change.
	/// </summary>
	public class gnAgroZone
	{
		public long ID;
		public gisCanva canva;
		public ArrayList points = new ArrayList();
		public string name = "AgroZone";
		public bool complete;
		Point[] zone;
		public bool Selected;
		public fmAgroZone AgroInfo;

		public gnAgroZone()
		{
		}

		/// <summary>
		/// With needConvert true, each point's screen position is recomputed from its map
		/// coordinates through the canvas; otherwise the stored ObjectBasePoint is reused. A
		/// complete zone gets one extra slot that repeats the first point, so the outline closes.
		/// With no points, the previous zone array is kept.
		/// </summary>
		public void Show(bool needConvert)
		{
			try
			{
				if (points.Count > 0)
				{
					if (complete == true)
					{
						zone = new Point[points.Count + 1];
					}
					else
					{
						zone = new Point[points.Count];
					}
					int i = 0;

					foreach (gnBaseObject point in points)
					{
						if (needConvert == true)
						{
							point.ObjectBasePoint = canva.goOverlayConvertPoint(point.inMapCoord_X, point.inMapCoord_Y);
						}
						zone[i] = point.ObjectBasePoint;
						i++;
					}

					if (complete == true)
					{
						zone[points.Count] = zone[0];
					}
				}
				DrawLines();
				ShowPoints();
			}
			catch (Exception ex)
			{
				if (canva != null)
				{
					canva.log("gnAgroZone.Show: " + ex.Message);
				}
			}
		}

		void ShowPoints()
		{
			try
			{
				if (points.Count > 0)
				{
					SolidBrush b = new SolidBrush(Color.DarkRed);
					// Half-size follows MapScale minus one, with 0 or less raised to 2 and 4
					// lowered to 3; MapScale 5 gives a 6 by 6 square centred on the point.
					int size = canva.MapScale - 1;
					if (size <= 0)
					{
						size = 2;
					}
					if (size == 4)
					{
						size = 3;
					}
					foreach (gnBaseObject point in points)
					{
						canva.Xolst.FillRectangle(b, point.ObjectBasePoint.X - size, point.ObjectBasePoint.Y - size, 2 * size, 2 * size);
					}
					b.Dispose();
				}
			}
			catch (Exception ex)
			{
				if (canva != null)
				{
					canva.log("gnAgroZone.ShowPoints: " + ex.Message);
				}
			}
		}

		void DrawLines()
		{
			try
			{
				if (points.Count > 0)
				{
					//Fill Interior Color
					Pen p = new Pen(Color.Red);
					// The fill uses the culture colour at alpha 128, so AgroInfo and its culture
					// must be set; otherwise the exception is logged and nothing is drawn. Pen
					// width follows the same rule as the marker size.
					SolidBrush b = new SolidBrush(Color.FromArgb(128, Color.Red));
					b.Color = Color.FromArgb(128, AgroInfo.culture.color);
					p.Color = Color.Green;
					p.Width = canva.MapScale - 1;
					if (p.Width <= 0)
					{
						p.Width = 2;
					}
					if (p.Width == 4)
					{
						p.Width = 3;
					}
					// Only a closed zone is filled; an open one is drawn as a polyline.
					if (complete == true)
					{
						canva.Xolst.FillPolygon(b, zone);
					}
					canva.Xolst.DrawLines(p, zone);
					p.Dispose();
					b.Dispose();
				}
			}
			catch (Exception ex)
			{
				if (canva != null)
				{
					canva.log("gnAgroZone.DrawLines: " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Copies the screen polygon into an fmAlarmFeature, with pixel Y as Lat and X as Lon, then
		/// asks whether (y, x) lies inside. Selected mirrors the result. If points is non-empty but
		/// Show has not built zone, the exception path returns false.
		/// </summary>
		public bool IsSel(int x, int y)
		{
			bool res = false;
			try
			{
				int numpoints = points.Count;
				int i = 0;

				double[] pol_x = new double[0];
				double[] pol_y = new double[0];
				pol_x = new double[numpoints + 1];
				pol_y = new double[numpoints + 1];
				fmAlarmFeature fmFeature = new fmAlarmFeature();
				fmFeature.FeatureType = fmAlarmFeatureEnum.AF_AllowZone;

				for (i = 1; i <= numpoints; i++)
				{
					pol_x[i] = this.zone[i - 1].X;
					pol_y[i] = this.zone[i - 1].Y;
					fmAlarmFeaturePoint fmp = new fmAlarmFeaturePoint();
					fmp.Lat = this.zone[i - 1].Y;
					fmp.Lon = this.zone[i - 1].X;
					fmFeature.Points.Add(fmp);
				}
				pol_x[0] = pol_x[numpoints];
				pol_y[0] = pol_y[numpoints];

				i = 0;

				res = fmFeature.pointIntoFeature(y, x);
			}
			catch (Exception ex)
			{
				if (canva != null)
				{
					canva.log("gnAgroZone.IsSel: " + ex.Message);
				}
				res = false;
			}
			if (res == true)
			{
				this.Selected = true;
			}
			else
			{
				this.Selected = false;
			}

			return res;
		}
	}

	public class gnAgroZones
	{
		public ArrayList AgroZones = new ArrayList();
		public gnAgroZone CurrentAZ;

		public gnAgroZones()
		{
		}

		/// <summary>
		/// Clears and removes only the first zone with a matching ID.
		/// </summary>
		public void RemoveAgroZone(long id)
		{
			try
			{
				for (int i = 0; i < AgroZones.Count; i++)
				{
					if (((gnAgroZone)AgroZones[i]).ID == id)
					{
						((gnAgroZone)AgroZones[i]).points.Clear();
						this.AgroZones.Remove((gnAgroZone)this.AgroZones[i]);
						break;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public void RemoveAllAgroZones()
		{
			try
			{
				for (int i = 0; i < AgroZones.Count; i++)
				{
					((gnAgroZone)AgroZones[i]).points.Clear();
				}
				this.AgroZones.Clear();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Scans the whole list, so with duplicate IDs CurrentAZ ends as the last match. It stays
		/// null when nothing matches.
		/// </summary>
		public bool FindAgroZone(long id)
		{
			bool result = false;
			CurrentAZ = null;
			try
			{
				if (AgroZones.Count > 0)
				{
					foreach (gnAgroZone az in AgroZones)
					{
						if (az.ID == id)
						{
							CurrentAZ = az;
							result = true;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Relies on FindAgroZone setting CurrentAZ, and unknown IDs are ignored.
		/// </summary>
		public void SetName(long id, string AZname)
		{
			try
			{
				if (FindAgroZone(id) == true)
				{
					CurrentAZ.name = AZname;
				}
			}
			catch (Exception)
			{
			}

		}
	}

}
