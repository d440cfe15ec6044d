/*
 * Keeps a grid of map tiles for the current zoom and converts between screen pixels, world pixels
 * and longitude/latitude. FillCache is the entry point for drawing: for each requested tile
 * position it reuses an entry in GM_ScreenCache, or builds a new GM_screen_unit from the disk file
 * and queues it on the downloader when the file is missing or stale. OpenImg loads a tile bitmap
 * and retries once on a background thread if the first open fails. SetScreenBase must run before
 * the fromScreen/GeoFromScreen helpers, because it sets BaseMapPoint and fromPoint, which they
 * read. Changing currentZoom empties both the screen cache and the downloader's queues, so tiles
 * from the old zoom are never mixed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace GMO
{
	internal class GME_layer : Layer_base
	{
		//==============================================================================
		internal event GMELrefreshDelegate reDraw;
		/// <summary>
		/// The zoom level is stored in gm_math, so every coordinate conversion below follows it.
		/// </summary>
		internal int currentZoom
		{
			get { return gm_math.GM_ZoomLevel; }
			set { if (value != gm_math.GM_ZoomLevel) 
				{
					// An empty keep-list makes ClearPointsNotIn drop and dispose every cached
					// tile.
					List<Point> nlist = new List<Point>(0);
					GM_ScreenCache.ClearPointsNotIn(ref nlist);
					// Tiles still queued for download belong to the old zoom, so their images are
					// disposed and the queue is emptied under the same lock the downloader's list
					// uses.
					lock (downloader.files)
					{
						foreach (GM_screen_unit su in downloader.files)
						{
							if (su.img != null) su.img.Dispose();
							su.img = null;
						}
						downloader.files.Clear();
					}
					// Files that failed at the old zoom are forgotten, so the same paths can be
					// tried again.
					lock (downloader.badFiles)
					{
						downloader.badFiles.Clear();
					}
				}
				// This runs even when the value is unchanged; only the clearing above is skipped.
				gm_math.GM_ZoomLevel = value;
			}
		}
		//==============================================================================
		internal Size ScreenBloksSize = new Size(5, 5);
		/// <summary>
		/// Pixel position of the screen origin in world pixels at the current zoom, set by
		/// SetScreenBase.
		/// </summary>
		internal Point ScreenBaseMapPoint = new Point(0, 0);
		internal Point BaseMapPoint = new Point(0, 0);					// смещение от Gmin
		/// <summary>
		/// Shared with the downloader through the GM_screen_unit objects it holds; FillCache adds
		/// to it and the zoom setter clears it.
		/// </summary>
		internal GM_screen_cache GM_ScreenCache = new GM_screen_cache();// Кэш

		//==========================================================================
		GM_math gm_math = new GM_math(); // Математика
		/// <summary>
		/// Receives tiles through Add; its files and badFiles lists are locked whenever they are
		/// touched here.
		/// </summary>
		internal Maps.GMO_downloader downloader = new Maps.GMO_downloader();

		/// <summary>
		/// For each point in the list, an existing entry is locked and finished if its file has
		/// since appeared on disk. A missing entry is built with a loading image or a parent-tile
		/// fallback, queued for download, and stored. All errors are logged and stop the rest of
		/// the list.
		/// </summary>
		internal void FillCache(List<Point> list)
		{
			try
			{
				GM_screen_unit su;
				foreach (Point p in list)
				{
					su = GM_ScreenCache[p];
					if (su != null) //В кэше тайл есть
					{
						lock (su)
						{
							// Entries that already hold their image are left as they are.
							if (su.exist) //значит картинка уже загружена
							{
								continue; //Переходим к следующему
							}

							// The file has arrived since the entry was made (for example, by the
							// downloader), so it is read in now.
							if (File.Exists(su.file))
							{
								try
								{
									// After a failed first open the retry thread reads the file.
									if (!su.reOpenImg) OpenImg(su);
									su.exist = true;
								}
								catch (Exception ex) { logg.errorr("FromFile", ex); }
							}
						}
					}
					else //В кэше такого тайла еще нет
					{
						//Создаем новый тайл, заполняем его, добавляем в кэш, добавляем в downloader, начинаем с ним что-то делать.
						su = new GM_screen_unit();
						su.pos = p; //Координаты
						su.Zoom = gm_math.GM_ZoomLevel; //Zoom
						su.file = CurrentMap.getFileString(p, gm_math.GM_ZoomLevel); //Полный путь
						su.exist = false;
						// A path already known to have failed shows the loading image and counts
						// as present, so it is not queued again; a file found on disk below still
						// replaces that image.
						if (downloader.badFiles.Contains(su.file))
						{
							su.img = GMOres.loading;
							su.exist = true;
						}
						if (File.Exists(su.file))
						{
							try
							{
								OpenImg(su);
								su.exist = su.img != null;
								FileInfo fileinfo = new FileInfo(su.file);

								// A tile file created more than 20 hours ago is still shown but is
								// also queued, so a fresh copy can replace it.
								if ((DateTime.Now - fileinfo.CreationTime).TotalHours > 20)		//Если файл есть но он старше 20 часов
								{
									su.url = CurrentMap.getTilePathString(p, gm_math.GM_ZoomLevel);
									downloader.Add(su);									//ставим на закачку
								}
							}
							catch (Exception ex) { logg.errorr("FromFile", ex); }
						}
						// No usable image yet: the loading picture is shown until a replacement is
						// found.
						if (!su.exist)		//Если файл не найден на диске
						{
							su.img = GMOres.loading;

							if (!su.Zameshenie)
							{
								// The parent tile one zoom level up covers this tile's area with a
								// quarter of its own. For example, p = (5, 3) uses parent (2, 1),
								// and the odd X and Y pick its bottom-right quarter.
								Point tp = new Point(p.X / 2, p.Y / 2);
								String tfile = CurrentMap.getFileString(tp, gm_math.GM_ZoomLevel - 1);
								if (File.Exists(tfile))
								{
									try
									{
										Bitmap img = new Bitmap(256, 256);
										FileStream fs = new FileStream(tfile, FileMode.Open);
										Image nimg = Image.FromStream(fs);
										Graphics grs = Graphics.FromImage(img);
										// An odd coordinate shifts the parent image by -256 pixels
										// on that axis, so only the matching quarter falls inside
										// the 256×256 bitmap.
										int xx = p.X % 2;
										int yy = p.Y % 2;
										xx *= -256;
										yy *= -256;
										// The parent is stretched to 513×513, about twice its
										// size, so one quarter fills the new tile.
										grs.DrawImage(nimg, xx, yy, 513, 513);
										grs.Dispose();
										nimg.Dispose();
										fs.Close();
										su.img = img;
										su.Zameshenie = true;
									}
									catch (Exception ex) { logg.errorr("FromFile", ex); }
								}
							}

							su.nowDownloading = true;
							su.url = CurrentMap.getTilePathString(p, gm_math.GM_ZoomLevel);
							downloader.Add(su);									//ставим на закачку
						}
						// When the cache is full, tiles outside the current request are dropped
						// before adding. If the request alone holds 75 or more tiles, addTile then
						// empties the whole cache.
						if (GM_ScreenCache.isCacheFull()) GM_ScreenCache.ClearPointsNotIn(ref list);
						GM_ScreenCache.addTile(p, su);
					}
				}
			}
			catch (Exception ex) { logg.errorr("FillCache", ex); }
		}
		/// <summary>
		/// The parameter is typed object so the method can also serve as a ParameterizedThreadStart
		/// for the retry. The first failed attempt starts a background thread that waits 500 ms and
		/// tries again; a failure on that second attempt is only logged.
		/// </summary>
		void OpenImg(object osu)
		{
			GM_screen_unit su;
			FileStream fs;
			Exception ex;
			try
			{
				if (osu == null)
				{
					logg.log("osu is null");
					return;
				}
				su = (GM_screen_unit)osu;
				if (su.file == "")
				{
					logg.log("su.file is null");
					return;
				}
				try
				{
					// The delay applies only on the retry thread, giving whatever held the file
					// time to release it.
					if (su.reOpenImg) System.Threading.Thread.Sleep(500);
					fs = new FileStream(su.file, FileMode.Open);
					try
					{
						// The bitmap is copied out of the stream image, so the new image stays
						// valid after the stream is closed.
						using (Image tmp = Image.FromStream(fs))
							su.img = new Bitmap(tmp);
					}
					finally
					{
						fs.Close();
					}
				}
				catch (Exception e1)
				{
					ex = e1;
					if (su.reOpenImg) logg.errorr("OpenImgE!1!", ex);
					else
					{
						// Set before the thread starts, so FillCache skips its own OpenImg and the
						// retry does not loop.
						su.reOpenImg = true;
						new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(OpenImg)){IsBackground=true}.Start(su);
					}
				}
			}
			catch (Exception e2)
			{
				ex = e2;
				logg.errorr("OpenImg!2!", ex);
			}
		}
		/// <summary>
		/// BaseMapPoint.X * 256 − fromPoint.X equals ScreenBaseMapPoint.X (see SetScreenBase), so
		/// this converts world pixel ScreenBaseMapPoint.X + x. The result is clamped to ±180.
		/// </summary>
		internal double fromScreenX(int x)
		{
			double lon = gm_math.fromX(this.BaseMapPoint.X * 256 - this.fromPoint.X + x);
			if (lon > 180) lon = 180;
			else if (lon < -180) lon = -180;
			return lon;
		}
		internal double fromScreenY(int y)
		{
			double lat = 0;
			// The two Yandex map names use their own Y conversion; every other map uses fromY.
			if (CurrentMap.Name == "Карта Yandex" || CurrentMap.Name == "Спутниковые снимки Yandex")
				lat = gm_math.fromYyandex(this.BaseMapPoint.Y * 256 - this.fromPoint.Y + y);
			else lat = gm_math.fromY(this.BaseMapPoint.Y * 256 - this.fromPoint.Y + y);
			if (lat > 90) lat = 90;
			else if (lat < -90) lat = -90;
			return lat;
		}

		/// <summary>
		/// Same arithmetic as fromScreenX and fromScreenY together, returning a new GeoPoint
		/// clamped to ±180 / ±90.
		/// </summary>
		internal GeoPoint GeoFromScreen(Point p)
		{
			double lat = 0;
			if (CurrentMap.Name == "Карта Yandex" || CurrentMap.Name == "Спутниковые снимки Yandex")
				lat = gm_math.fromYyandex(this.BaseMapPoint.Y * 256 - this.fromPoint.Y + p.Y);
			else lat = gm_math.fromY(this.BaseMapPoint.Y * 256 - this.fromPoint.Y + p.Y);
			double lon = gm_math.fromX(this.BaseMapPoint.X * 256 - this.fromPoint.X + p.X);
			if (lon > 180) lon = 180;
			else if (lon < -180) lon = -180;
			if (lat > 90) lat = 90;
			else if (lat < -90) lat = -90;
			GeoPoint gp = new GeoPoint(lon, lat);
			return gp;
		}

		/// <summary>
		/// Clamps gp in place, which changes the caller's object because GeoPoint is a class.
		/// </summary>
		internal void SetScreenBase(GeoPoint gp)
		{
			if (gp.Lon > 180) gp.Lon = 180;
			else if (gp.Lon < -180) gp.Lon = -180;
			if (gp.Lat > 90) gp.Lat = 90;
			else if (gp.Lat < -90) gp.Lat = -90;

			this.ScreenBaseMapPoint.X = gm_math.toX(gp.Lon);
			if (CurrentMap.Name == "Карта Yandex" || CurrentMap.Name == "Спутниковые снимки Yandex")
				this.ScreenBaseMapPoint.Y = gm_math.toYyandex(gp.Lat);
			else this.ScreenBaseMapPoint.Y = gm_math.toY(gp.Lat);

			this.BaseMapPoint = new Point(gm_math.getNumX(this.ScreenBaseMapPoint.X), gm_math.getNumY(this.ScreenBaseMapPoint.Y));
			// fromPoint is the offset from the start of the base tile to the screen origin, kept
			// so that BaseMapPoint * 256 − fromPoint gives back ScreenBaseMapPoint.
			fromPoint.X = this.BaseMapPoint.X * 256 - this.ScreenBaseMapPoint.X;
			fromPoint.Y = this.BaseMapPoint.Y * 256 - this.ScreenBaseMapPoint.Y;
		}

		/// <summary>
		/// Same as the GeoPoint overload, but takes world pixel coordinates directly, with no
		/// clamping.
		/// </summary>
		internal void SetScreenBase(Point gp)
		{
			this.ScreenBaseMapPoint.X = gp.X;
			this.ScreenBaseMapPoint.Y = gp.Y;

			this.BaseMapPoint = new Point(gm_math.getNumX(this.ScreenBaseMapPoint.X), gm_math.getNumY(this.ScreenBaseMapPoint.Y));
			fromPoint.X = -this.ScreenBaseMapPoint.X + this.BaseMapPoint.X * 256;
			fromPoint.Y = -this.ScreenBaseMapPoint.Y + this.BaseMapPoint.Y * 256;
		}
		/// <summary>
		/// Rotation of the map in degrees, added to the icon headings. The tiles are never
		/// rotated, so it is 0.
		/// </summary>
		internal double getRotate()
		{
			return 0;
		}

		/// <summary>
		/// Из Гео в пиксель.
		/// </summary>
		internal Point convertPoint(GeoPoint gp)
		{
			// Clamps gp in place before converting it to world pixels at the current zoom.
			if (gp.Lon > 180) gp.Lon = 180;
			else if (gp.Lon < -180) gp.Lon = -180;
			if (gp.Lat > 90) gp.Lat = 90;
			else if (gp.Lat < -90) gp.Lat = -90;

			Int32 resY = 0;

			if (CurrentMap.Name == "Карта Yandex" || CurrentMap.Name == "Спутниковые снимки Yandex")
				resY = gm_math.toYyandex(gp.Lat);
			else resY = gm_math.toY(gp.Lat);

			return new Point(gm_math.toX(gp.Lon), resY);
		}

		/// <summary>
		/// Из пикселя в Гео.
		/// </summary>
		internal GeoPoint convertPoint(Point p)
		{
			// Takes world pixel coordinates, not screen coordinates, and does not clamp the
			// result.
			Double resLat=0;

			if (CurrentMap.Name == "Карта Yandex" || CurrentMap.Name == "Спутниковые снимки Yandex")
				resLat = gm_math.fromYyandex(p.Y);
			else resLat = gm_math.fromY(p.Y);

			return new GeoPoint(gm_math.fromX(p.X), resLat);
		}
	}

	/// <summary>
	/// A mutable reference type: methods that clamp a GeoPoint change the caller's instance.
	/// </summary>
	[Serializable]
	internal class GeoPoint
	{
		internal double Lon = 0;
		internal double Lat = 0;

		internal GeoPoint(double lon, double lat)
		{
			this.Lon = lon;
			this.Lat = lat;
		}

		internal void setPoint(double _Lon, double _Lat)
		{
			this.Lon = _Lon;
			this.Lat = _Lat;
		}
	}
}
