/*
 * Holds the per-tile record shared by the screen layer and the downloader, and a dictionary of
 * these records keyed by tile position. Every access to the dictionary is locked on the dictionary
 * itself. Growth is capped at 75 entries: when the cap is reached, addTile empties the cache
 * before inserting. Removal always disposes a tile's image before dropping it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace GMO
{
	class GM_screen_unit
	{
		internal Point pos = new Point(0, 0);
		internal int Zoom = 12;
		internal bool ovl = false;
		internal String file = "";
		internal String url = "";
		internal Image img=null;
		internal Boolean nowDownloading=false;
        /// <summary>
        /// Set when img holds an image scaled from the parent tile, so the fallback is built only
        /// once.
        /// </summary>
        internal bool Zameshenie = false;
        internal Boolean exist = false;
        internal Boolean isNewest = false;
        /// <summary>
        /// Set after the first failed open; it sends the next read to the delayed retry thread.
        /// </summary>
        internal Boolean reOpenImg = false;
	}

    class GM_screen_cache
    {
        /// <summary>
        /// Set only by the constructor, when refresh2.png exists in the cache folder.
        /// </summary>
        internal Boolean RefreshForMe = false;
        static int maxCache = 75;
        Dictionary<Point, GM_screen_unit> matrix = new Dictionary<Point, GM_screen_unit>(maxCache);
        internal int currentZoom = 12;
        internal GM_screen_cache()
        {
            if (File.Exists(Stuff.CachePath + @"\refresh2.png")) RefreshForMe = true;
        }

        internal void Clear()
        {
            lock (matrix)
            {
                foreach (GM_screen_unit su in matrix.Values)
                {
                    if (su.img!=null)su.img.Dispose();
                    su.img=null;
                }
                matrix.Clear();
            }
        }

        /// <summary>
        /// Works in two passes: keys not in the list are collected under the lock, then each is
        /// looked up and removed with its image disposed. The dictionary is never changed while it
        /// is being enumerated. The list itself is not modified.
        /// </summary>
        internal void ClearPointsNotIn(ref List<Point> list)
        {
            List<Point> tlist = new List<Point>();
            Point pnt;
            GM_screen_unit su;
            lock (matrix)
            {
                foreach (Point p in matrix.Keys)
                {
                    pnt=p;
                    if (!list.Contains(pnt))
                    {
                        tlist.Add(pnt);
                    }
                }
            }
            foreach (Point p in tlist)
            {
                pnt = p;
                su = this[pnt];
                if (su != null)
                {
                    lock (matrix)
                    {
                        if (su.img != null) su.img.Dispose();
                        su.img = null;
                        su = null;
                        matrix.Remove(pnt);
                    }
                }
            }

            tlist.Clear();
            tlist.TrimExcess();
            tlist=null;
        }

        /// <summary>
        /// The getter returns null for an unknown point, which callers use as the sign to create a
        /// new tile.
        /// </summary>
        internal GM_screen_unit this[Point p]
        {
            get
            {
                GM_screen_unit su;
                lock (matrix)
                {
                    su = null;
                    if (matrix.TryGetValue(p, out su)) 	return su;
                    else return null;
                }
            }
            set
            {
                lock (matrix)
                {
                    matrix[p] = value;
                }
            }
        }

        internal void addTile(Point p, GM_screen_unit su)
        {
            lock (matrix)
            {
                // With an empty keep-list every entry is removed, so the cap is enforced by
                // clearing the whole cache. The nested lock in ClearPointsNotIn is allowed because
                // Monitor locks are re-entrant.
                if (matrix.Count >= maxCache)
                {
                    List<Point> list = new List<Point>(0);
                    this.ClearPointsNotIn(ref list);
                }
                // If the point is already present, the entry is replaced; callers add only after the
                // indexer returned null.
                matrix[p] = su;
            }
        }

        /// <summary>
        /// Reads Count without taking the lock.
        /// </summary>
        internal Boolean isCacheFull()
        {
            if (matrix.Count >= maxCache) return true;
            else return false;
        }
    }
}
