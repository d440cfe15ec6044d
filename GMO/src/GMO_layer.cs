/*
 * Manages the map tile layer: it maps a geographic or pixel base point to a tile index and a
 * drawing offset, and fills a screen cache with one tile unit per requested tile position. Each
 * tile is taken from the disk cache when its file exists. When it is missing, a scaled quarter of
 * the parent tile one zoom level up is used as a placeholder and the tile is queued on the
 * downloader. Changing currentZoom drops the cached units, disposes the downloader's pending
 * images and clears its bad-file list, so FillCache must run again after a zoom change. Cached
 * units are locked during updates because a background retry thread can also write to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Drawing.Drawing2D;

namespace GMO
{
    class GMO_layer : Layer_base
    {
        /// <summary>
        /// ScreenBloksSize and BaseMapPoint are in tile units, while ScreenBaseMapPoint is in map
        /// pixels; SetScreenBase keeps BaseMapPoint and fromPoint in step with ScreenBaseMapPoint.
        /// </summary>
        internal Size ScreenBloksSize = new Size(5, 5);
        internal Point ScreenBaseMapPoint = new Point(0, 0);
        internal Point BaseMapPoint = new Point(0, 0);

        internal int currentZoom
        {
            get { return gm_math.GM_ZoomLevel; }
            set 
            { 
                // Cleanup runs only on a real change, but the new value is still assigned below
                // either way.
                if (value != gm_math.GM_ZoomLevel)
                {
                    // An empty keep-list is passed so that no point is named as one to keep.
                    List<Point> keptPoints = new List<Point>(0);
                    GM_ScreenCache.ClearPointsNotIn(ref keptPoints);
                    // The downloader's lists are locked because they are also used while downloads
                    // are in progress.
                    lock (downloader.files)
                    {
                        foreach (GM_screen_unit su in downloader.files)
                        {
                            if ( su.img != null )
                                su.img.Dispose();
                            su.img = null;
                        }
                        downloader.files.Clear();
                    }
                    lock (downloader.badFiles)
                    {
                        downloader.badFiles.Clear();
                    }
                }
                gm_math.GM_ZoomLevel = value; 
            }
        }

        internal GM_screen_cache GM_ScreenCache = new GM_screen_cache();

        internal Maps.GMO_downloader downloader = new Maps.GMO_downloader();
        
        GM_math gm_math = new GM_math();

        /// <summary>
        /// For each requested tile position, makes sure the cache holds a unit for the current
        /// zoom, reading the file from disk or queueing a download.
        /// </summary>
        internal void FillCache( List<Point> list )
        {
            GM_screen_unit su;
            foreach (Point p in list)
            {
                su = GM_ScreenCache[p];
                if ( su != null )
                {
                    lock ( su )
                    {
                        // An existing unit that is already marked as present needs no work.
                        if ( su.exist )
                        {
                            continue;
                        }
                        else if ( File.Exists( su.file ) )
                        {
                            try
                            {
                                // After a failed first open the retry thread reads the file.
                                if ( !su.reOpenImg ) OpenImg( su );
                                su.exist = true;
                            }
                            catch ( Exception ex )
                            {
                                logg.errorr( "FromFile", ex );
                            }
                        }
                    }
                }
                else
                {
                    // New unit: its file path and URL both come from CurrentMap for this position
                    // and the current zoom.
                    su = new GM_screen_unit();
                    su.pos = p;
                    su.Zoom = gm_math.GM_ZoomLevel;
                    su.file = CurrentMap.getFileString( p, gm_math.GM_ZoomLevel );
                    su.exist = false;
                    su.ovl = CurrentMap.Overlay;

                    // For the map with this CBName, zooms below 16 are marked present with no
                    // image, so nothing is fetched for them.
                    if ( CurrentMap.CBName == "OpenStreetMap 3D здания" )
                        if ( su.Zoom < 16 )
                        {
                            su.img = null;
                            su.exist = true;
                        }

                    // Tiles that previously failed are also marked present with no image and are
                    // not requested again.
                    if ( downloader.badFiles.Contains( su.file ) )
                    {
                        su.img = null;
                        su.exist = true;
                    }

                    if ( File.Exists( su.file ) )
                    {
                        try
                        {
                            OpenImg( su );
                            // When the file is on disk, this overrides the exist flag set above,
                            // based on whether an image was actually loaded.
                            su.exist = su.img != null;
                            FileInfo fi = new FileInfo( su.file );
                            // A cached file created more than 20 hours ago is still shown, but it
                            // is also queued for download again.
                            if ( ( DateTime.Now - fi.CreationTime ).TotalHours > 20.0 )
                            {
                                su.url = CurrentMap.getTilePathString( p, gm_math.GM_ZoomLevel );
                                downloader.Add( su );
                            }
                        }
                        catch ( Exception ex )
                        {
                            logg.errorr( "FromFile", ex );
                        }
                    }

                    if ( !su.exist )
                    {
                        su.img = null;

                        // Zameshenie marks that the placeholder was already built, so it is not
                        // built a second time.
                        if ( !su.Zameshenie )
                        {
                            // The parent tile one zoom level up has half the index, for example
                            // child (5,6) has parent (2,3).
                            int x = p.X / 2;
                            int y = p.Y / 2;

                            Point parentTile = new Point( x, y );
                            string newFile = CurrentMap.getFileString( parentTile, gm_math.GM_ZoomLevel - 1 );
                            if ( File.Exists( newFile ) )
                            {
                                try
                                {
                                    Bitmap bmp = new Bitmap( 256, 256 );
                                    FileStream fil = new FileStream( newFile, FileMode.Open );
                                    Image parentImage = Image.FromStream( fil );

                                    Graphics tileGraphics = Graphics.FromImage( bmp );

                                    // The remainder picks the quarter. For (5,6), x=1 and y=0, so
                                    // the parent is drawn scaled to 512 at offset (-256,0), and
                                    // only its top-right quarter falls inside the 256x256 bitmap.
                                    x = p.X % 2;
                                    y = p.Y % 2;

                                    x = x * -256;
                                    y = y * -256;

                                    // The extra pixel in the 513 size is part of the scaled draw,
                                    // so that the quarter fills the whole 256x256 bitmap.
                                    tileGraphics.DrawImage( parentImage, x, y, ( 256 * 2 ) + 1, ( 256 * 2 ) + 1 );
                                    tileGraphics.Dispose();
                                    parentImage.Dispose();
                                    fil.Close();

                                    su.img = bmp;
                                    su.Zameshenie = true;
                                }
                                catch ( Exception ex )
                                {
                                    logg.errorr( "FromFile", ex );
                                }
                            }
                        }

                        // Even when a placeholder exists, the real tile is still requested.
                        su.nowDownloading = true;
                        su.url = CurrentMap.getTilePathString( p, gm_math.GM_ZoomLevel );
                        downloader.Add( su );
                    }

                    // When the cache is full, only points outside the current request list are
                    // dropped, so tiles being filled in this pass are kept.
                    if (GM_ScreenCache.isCacheFull())
                        GM_ScreenCache.ClearPointsNotIn(ref list);
                    GM_ScreenCache.addTile(p, su);                                                           
                }
            }
        }

        /// <summary>
        /// Takes an object so that it can also serve as the entry point of a retry thread. On the
        /// first failure it starts one background retry. On the second failure it logs the error.
        /// </summary>
        private void OpenImg(object osu)
        {
            try
            {
                if (osu == null)
                {
                    logg.log("osu is null");
                    return;
                }

                GM_screen_unit su = (GM_screen_unit)osu;

                if (su.file == "")
                {
                    logg.log("su.file is null");
                    return;
                }

                try
                {
                    // A retry waits half a second first, giving the file time to become readable.
                    if (su.reOpenImg) System.Threading.Thread.Sleep(500);
                    FileStream fil = new FileStream(su.file, FileMode.Open);
                    try
                    {
                        using (Image tmp = Image.FromStream(fil))
                        {
                            // The image is copied into a new Bitmap so that the stream can be
                            // closed without leaving su.img tied to it.
                            su.img = new Bitmap(tmp);
                        }
                    }
                    finally
                    {
                        fil.Close();
                    }
                }
                catch (Exception ex)
                {
                    if (su.reOpenImg) logg.errorr("OpenImgE!1!", ex);
                    else
                    {
                        // reOpenImg is set before the thread starts, so FillCache stops calling
                        // OpenImg for this unit while the retry is pending.
                        su.reOpenImg = true;
                        Thread retryThread = new Thread(OpenImg) { IsBackground = true };
                        retryThread.Start(su);
                    }
                }
            }
            catch (Exception ex)
            {
                logg.errorr("OpenImg!2!", ex);
            }
        }

        /// <summary>
        /// Converts a geographic point to map pixels through gm_math, then derives the tile index
        /// and the offset at which drawing starts.
        /// </summary>
        internal void SetScreenBase(GeoPoint gp)
        {
            ScreenBaseMapPoint.X = gm_math.toX(gp.Lon);
            // The map whose Name matches this literal uses a separate Y conversion.
            if ( CurrentMap != null && CurrentMap.Name == "Совмещенная карта Yandex")
                ScreenBaseMapPoint.Y = gm_math.toYyandex(gp.Lat);
            else
                ScreenBaseMapPoint.Y = gm_math.toY(gp.Lat);

            BaseMapPoint = new Point(gm_math.getNumX(ScreenBaseMapPoint.X), gm_math.getNumY(ScreenBaseMapPoint.Y));

            // fromPoint is the pixel position of the base tile's corner relative to the screen
            // base. For example, if X is 1000 and getNumX returns 3, fromPoint.X is 768-1000 =
            // -232.
            fromPoint.X = BaseMapPoint.X * 256 - ScreenBaseMapPoint.X;
            fromPoint.Y = BaseMapPoint.Y * 256 - ScreenBaseMapPoint.Y;
        }
        /// <summary>
        /// Same as the GeoPoint overload, but it takes map pixel coordinates directly.
        /// </summary>
        internal void SetScreenBase(Point gp)
        {
            ScreenBaseMapPoint.X = gp.X;
            ScreenBaseMapPoint.Y = gp.Y;

            BaseMapPoint = new Point(gm_math.getNumX(ScreenBaseMapPoint.X), gm_math.getNumY(ScreenBaseMapPoint.Y));

            fromPoint.X = -ScreenBaseMapPoint.X + BaseMapPoint.X * 256;
            fromPoint.Y = -ScreenBaseMapPoint.Y + BaseMapPoint.Y * 256;
        }
    }
}
