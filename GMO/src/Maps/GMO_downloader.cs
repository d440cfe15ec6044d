/*
 * Downloads map tiles on background threads, writes them into the cache and notifies listeners
 * through reDraw. Add queues a GM_screen_unit unless it is already known bad, in flight or queued;
 * Check moves the newest queued unit to inProgress and starts a Down thread for it. Each Down
 * either fetches a missing tile or sends a HEAD request to compare the remote size with the cached
 * file, and then calls Check again, so one finished download starts the next. countThreads and the
 * files queue are changed under the files lock, while inProgress and badFiles have their own
 * locks. ToOnline runs CheckConnect once in the background to fetch a map token and a newer copy
 * of the map version file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

namespace GMO.Maps
{
    //Кто сказал, что загрузчик должен ждать, когда все плитки загрузяться? Это - кривой путь.
    //Да ладно, и так прохавают.
    class GMO_downloader
    {
        internal map_base map; //Для привязки по любезному - не хочу переписывать =)
        /// <summary>
        /// Backing delegate for reDraw. Down calls it with the unit whose image has just been
        /// loaded or marked for refresh.
        /// </summary>
        GMELrefreshDelegate g;
        internal event GMELrefreshDelegate reDraw
        {
            // Lock-free subscribe: it builds the combined delegate from a snapshot and swaps it in
            // only if g still equals that snapshot, retrying when another thread changed g in
            // between. Remove works the same way.
            add { GMELrefreshDelegate current = g; GMELrefreshDelegate original; do { original = current; GMELrefreshDelegate combined = (GMELrefreshDelegate)Delegate.Combine(original, value); current = Interlocked.CompareExchange(ref g, combined, original); } while (current != original); }
            remove { GMELrefreshDelegate current = g; GMELrefreshDelegate original; do { original = current; GMELrefreshDelegate combined = (GMELrefreshDelegate)Delegate.Remove(original, value); current = Interlocked.CompareExchange(ref g, combined, original); } while (current != original); }
        }

        internal bool isProxy = false;
        internal WebProxy myProxy = null;
        /// <summary>
        /// Holds "&amp;cookie=" plus the token found by CheckConnect, or empty after a failure.
        /// </summary>
        string cooki = "";

        /// <summary>
        /// Cache paths of tiles that failed. Add skips any file in this list, so such a tile is not
        /// requested again while it stays here.
        /// </summary>
        internal List<String> badFiles = new List<string>();

        /// <summary>
        /// Waiting queue. Check takes from the end and Add trims from the front, so the newest
        /// requests go first and the oldest are dropped.
        /// </summary>
        internal List<GM_screen_unit> files = new List<GM_screen_unit>();
        /// <summary>
        /// Units that already have a Down thread, so Add does not queue them a second time.
        /// </summary>
        List<GM_screen_unit> inProgress = new List<GM_screen_unit>();

        internal bool NowDownloading = false;
        /// <summary>
        /// Set when refresh2.png exists in the cache folder. It makes Down draw a refresh mark over
        /// a stale tile before downloading it again.
        /// </summary>
        bool RefreshForMe = false;
        /// <summary>
        /// When set, Add does not drop old entries from a full queue.
        /// </summary>
        internal bool osmer = false;

        /// <summary>
        /// Number of running Down threads, read and changed only under the files lock.
        /// </summary>
        int countThreads = 0;

        /// <summary>
        /// Comes from the "upd" line of the cached refresh.gm. A value of 0 stops CheckConnect from
        /// fetching a newer version file.
        /// </summary>
        bool updateList = true;
        int verList = 1;

        internal GMO_downloader()
        {
            if (File.Exists(Stuff.CachePath + "\\refresh2.png")) RefreshForMe = true;
            // Each line is split on '='. A line containing "ver" sets verList from its second
            // part, and "upd=0" turns updating off. A parse error is swallowed, and the defaults
            // (version 1, updating on) stay for whatever was not read.
            if (File.Exists(Stuff.CachePath + "\\refresh.gm"))
            {
                try {
                    StreamReader sr = new StreamReader(Stuff.CachePath + "\\refresh.gm");
                    while (!sr.EndOfStream)
	                {
                        string s = sr.ReadLine();
                        string[] ss = s.Split(new Char[] { '=' });
                        if (s.IndexOf("ver")!=-1)
                        {
                            verList = int.Parse(ss[1]);
                        }
                        if (s.IndexOf("upd")!= -1)
                        {
                            if (ss[1] == "0") updateList = false;
                        }
	                }
                    sr.Close();
                }
                catch{}
            }
        }

        internal void ToOnline()
        {
            if (map == null) return;
            // The network check runs on a background thread so the caller does not wait on it, and
            // the thread does not keep the process alive.
            ThreadStart threadStart = new ThreadStart(CheckConnect);
            Thread thread = new Thread(threadStart);
            thread.IsBackground = true;
            thread.Start();
        }
        private void CheckConnect () //Обработаем куки для GoogleMap
        {
            try
            {
                // Only these four map names get a token request.
                if (map.Name == "Карта Google" || map.Name == "Спутниковые снимки Google" || map.Name == "Совмещенная карта Google" || map.Name == "Карта рельефа Google")
                {
                    string url = "http://maps.google.com/";
                    HttpWebRequest http = (System.Net.HttpWebRequest)WebRequest.Create(url);

                    if (isProxy) http.Proxy = myProxy;
                    HttpWebResponse res = (System.Net.HttpWebResponse)http.GetResponse();
                    StreamReader sr = new StreamReader(res.GetResponseStream());
                    string s = sr.ReadToEnd();

                    // Takes 128 characters starting at the marker and keeps the text between the
                    // first two quotes after it. If fewer than 128 characters follow, or the
                    // marker is missing, Substring throws and the catch below clears the token.
                    string s1 = s.Substring(s.IndexOf("_mSatelliteToken"), 128);
                    string s2 = s1.Substring(s1.IndexOf('"')+1, s1.Length - s1.IndexOf('"') - 1); 
                    string s3 = s2.Substring(0, s2.IndexOf('"'));

                    // The token is passed to the map as a ready query fragment to be appended to
                    // tile URLs.
                    cooki = "&cookie="+s3;
                    map.cooki = cooki;
                }
            }
            catch (Exception e)
            {
                cooki = "";
                logg.errorr("CheckConnect", e);   
            }
            //Проверим файл интернет-версий карт 
            try 
            {
                if (!updateList) return;
                System.Net.WebClient wc = new WebClient();
                wc.Proxy = myProxy;
                // The remote version file is saved to a temporary file first, so the cached copy
                // is replaced only after the new one has been read.
                string fn = Path.GetTempFileName();
                wc.DownloadFile("http://203.0.113.10/WebServer/refresh.gm", fn);
                if (File.Exists(fn))
                {
                    try {
                            // The last "ver" line in the downloaded file wins. If no such line
                            // exists, ver stays at the current value and nothing is replaced.
                            int ver = verList;
                            StreamReader sr = new StreamReader(fn);
                            while (!sr.EndOfStream)
                            {
                                string s = sr.ReadLine();
                                string[] ss = s.Split(new Char[] { '=' });
                                if (s.IndexOf("ver") != -1)
                                {
                                    ver = int.Parse(ss[1]);
                                }
                            }
                            sr.Close();
                            // Example: local ver=3 and remote ver=4 means the cached file is
                            // replaced and the user is told to restart the maps. If remote ver=3,
                            // the temporary file is left as it is.
                            if (ver > verList)
                            {
                                File.Delete(Stuff.CachePath + "\\refresh.gm");
                                File.Move(fn, Stuff.CachePath + "\\refresh.gm");
                                MessageBox.Show("Обновлены версии карт. Необходимо перезапустить карты.");
                            }
                    }
                    catch(Exception e) { logg.log("refresh.gm: "+e.Message); }
                }
                }
            catch { }
        }

        /// <summary>
        /// Queues one tile and tries to start a download. The three checks take their locks one
        /// after another, never nested.
        /// </summary>
        public void Add(GM_screen_unit su)
        {
            try
            {
                lock (badFiles)
                {
                    if (badFiles.Contains(su.file)) return;
                }
                lock (inProgress)
                {
                    if (inProgress.Contains(su)) return;
                }
            lock (files)
            {
                if (files.Contains(su)) return;
                // Once the queue holds more than 70 units, the oldest is dropped before the new
                // one is added, so about 71 stay queued unless osmer is set.
                if (files.Count > 70)
                {
                    if (!osmer) files.RemoveAt(0);
                }
                files.Add(su);
            }
            Check();
            }
            catch(Exception e) 
            {
                logg.errorr("Download Add", e);
            }
        }
        void Check()
        {
            try {
            lock (files)
            {
                // A new thread starts only while countThreads is 0 to 5, so up to six downloads
                // run at once. Each call starts at most one thread. The rest are started by the
                // Check calls at the end of each Down.
                if ((files.Count > 0) && countThreads <= 5)
                {
                    // Taking the last unit serves the tile requested most recently.
                    GM_screen_unit su = files[files.Count - 1];
                    lock (inProgress)
                    {
                        inProgress.Add(su);
                        files.Remove(su);
                    }
                    ParameterizedThreadStart threadStart = new ParameterizedThreadStart(Down); 
                    Thread thread = new Thread(threadStart);
                    thread.IsBackground = true;
                    countThreads++;
                    thread.Start(su);
                }
                // NowDownloading shows whether any thread is still running when the check is made.
                if (countThreads > 0) NowDownloading = true; else NowDownloading = false;
            }
            }
            catch (Exception e)
            {
                logg.errorr("Check", e);
            }
        }
        void Down(object osu)
        {
            try
            {
                if (osu == null) { logg.log("osu is null"); return; }
                GM_screen_unit su = (GM_screen_unit)osu;
                // For an empty path or URL, the unit is released and the thread slot is freed
                // before the next download is started.
                if (su.file == "") { logg.log("su.file is null"); lock (inProgress) { inProgress.Remove(su); } lock (files) countThreads--; Check(); return; }
                if (su.url == "") { logg.log("su.url is null"); lock (inProgress) { inProgress.Remove(su); } lock (files) countThreads--; Check(); return; }

                try {
                    // A missing file is fetched with GET. An existing file is checked with HEAD,
                    // further below.
                    if (!File.Exists(su.file))
                    {
                        HttpWebRequest http = (System.Net.HttpWebRequest)WebRequest.Create(su.url);
                        http.Proxy = myProxy;
                        http.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1)";
                        http.Headers.Add(HttpRequestHeader.AcceptLanguage, "ru,en-us;q=0.7,en;q=0.3");
                        if (!String.IsNullOrEmpty(map.Referer)) http.Referer = map.Referer;
                        HttpWebResponse res = (System.Net.HttpWebResponse)http.GetResponse();

                        // Accepts JPEG or any content type containing "png". Every other type
                        // counts as a failed tile.
                        if ((res.ContentType == "image/png") || 
                            (res.ContentType == "image/jpeg") ||
                            (res.ContentType == "image/png; mode=24bit") ||
                            (res.ContentType == "text/plain,image/png") ||
                            (res.ContentType == "image/png,image/png") ||
                            (res.ContentType.Contains("png"))
                           ) //если получили PNG
                        {
                            try
                            {
                                 System.IO.Stream receiveStream = res.GetResponseStream();
                                 string temp = Path.GetTempFileName();
                                 System.IO.FileStream fs = System.IO.File.Create(temp);
                                 // The body is copied in 10240-byte chunks to a temporary file, so
                                 // a partial download never appears at the cache path.
                                 const int size = 10240;
                                 byte[] br = new byte[size];
                                 int count;
                                 while ((count = receiveStream.Read(br, 0, size)) > 0) fs.Write(br, 0, count);
                                 fs.Close();
                                 receiveStream.Close();

                                 //czytaem
                                 try
                                 {
                                    // The decoded image is copied into a new Bitmap so the file
                                    // stream can be closed. If decoding fails, su.img keeps its
                                    // old value.
                                    using (FileStream fss = new FileStream(temp, System.IO.FileMode.Open))
                                    using (Image im = Image.FromStream(fss)) su.img = new Bitmap(im);
                                 }
                                 catch (Exception e){}

                                 //perenoss
                                 try
                                 {
                                    if (File.Exists(su.file))
                                    {
                                        File.Delete(su.file);
                                    }
                                    try
                                    {
                                        System.IO.Directory.CreateDirectory(Path.GetDirectoryName(su.file));
                                    }
                                    catch { }
                                    // Any old file is deleted and the directory is created first,
                                    // because File.Move does not overwrite an existing file.
                                    File.Move(temp, su.file);
                                    logg.logDebug("Downloading completed " + su.url);
                                 }
                                 catch (Exception e) { logg.errorr("File.Move", e); }

                                 // Listeners are notified even if the move failed, because su.img
                                 // may already hold the new image.
                                 if (g != null) g(su); 
                            }
                            catch (Exception e) {
                                logg.errorr("GetResponse", e);
                            }
                        }
                        else
                        {
                            // For a rejected content type, a text body is logged and the file goes
                            // to badFiles.
                            logg.logDebug("DownLoad Error: " + su.url);
                            if (res.ContentType.Contains("text"))
                            {
                                StreamReader sr = new StreamReader(res.GetResponseStream());
                                string err = sr.ReadToEnd();
                                logg.logDebug("DownLoad Error Descr: " + err);
                            }
                            lock (badFiles)
                            {
                                badFiles.Add(su.file);
                            }
                        }
                        res.Close();
                    }
                    else
                    {
                        HttpWebRequest http = (System.Net.HttpWebRequest)WebRequest.Create(su.url);
                        http.Proxy = myProxy;
                        http.Method = "HEAD";
                        http.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1)";
                        http.Headers.Add(HttpRequestHeader.AcceptLanguage, "ru,en-us;q=0.7,en;q=0.3");
                        if (!String.IsNullOrEmpty(map.Referer)) http.Referer = map.Referer;
                        HttpWebResponse res = (System.Net.HttpWebResponse)http.GetResponse();
                        // A ContentLength of 0 or below (for example -1 when the server gives no
                        // size) is handled as a failure in the else branch.
                        if (res.ContentLength > 0)
                        {
                            res.Close();
                            FileInfo fi = new FileInfo(su.file);
                            // Example: the server reports 15000 bytes and the cached file has
                            // 14200, so the tile is treated as outdated, deleted and fetched
                            // again.
                            if (res.ContentLength != fi.Length)
                            {
                                logg.logDebug("su.isNewest " + su.url); //Ребятам нужно обновиться
                                su.exist = false;
                                File.Delete(su.file);
                                if (RefreshForMe)
                                {
                                    try
                                    {
                                        // The old image is scaled to 256x256 with the refresh mark
                                        // centered on it: 48 pixels at 104 because (256-48)/2=104,
                                        // or 128 pixels at 64 because (256-128)/2=64.
                                        Bitmap bi = new Bitmap(256, 256);
                                        Graphics g = Graphics.FromImage(bi);
                                        if (su.img != null) g.DrawImage(su.img, 0, 0, 256, 256);
                                        if (su.ovl) g.DrawImage(GMOres.refreshO, 104, 104, 48, 48);
                                        else
                                            g.DrawImage(GMOres.refresh2, 64, 64, 128, 128);
                                        su.img = bi;
                                        // this.g is the event delegate, because the local Graphics
                                        // named g hides the field here.
                                        if (this.g != null) this.g(su);
                                    }
                                    catch (Exception e) { logg.errorr("RefreshForMe", e); }
                                }
                                // The file is gone now, so the recursive call takes the GET branch
                                // and does the cleanup and the Check itself. The return avoids
                                // doing them twice.
                                Down(su);
                                return;
                            }
                        }
                        else
                        {
                            try
                            {
                                res.Close();
                                logg.logDebug("DownLoad size Error: " + su.url);
                                if (res.ContentType.Contains("text"))
                                {
                                    StreamReader sr = new StreamReader(res.GetResponseStream());
                                    string err = sr.ReadToEnd();
                                    logg.logDebug("DownLoad size Error Descr: " + err);
                                }
                                lock (badFiles)
                                {
                                    badFiles.Add(su.file);
                                }
                            }
                            catch (Exception e) { logg.errorr("DownLoad size Error", e); }
                            
                        }
                    }
                }
                catch (WebException wE)
                {
                    // Any web or other error marks the file bad so it is not queued again.
                    lock (badFiles)
                    {
                        badFiles.Add(su.file);
                    }
                    logg.errorr("WebException: " + su.url, wE);
                }
                catch(Exception e)
                {
                    lock (badFiles)
                    {
                        badFiles.Add(su.file);
                    }
                    logg.errorr("Download!1!",e);
                }

                // The unit is released and its thread slot freed, which lets Add accept it again
                // and lets Check start a new thread.
                lock (inProgress)
                {
                    inProgress.Remove(su);
                }
                lock (files) countThreads--;

                // Starts the next queued download, if there is one.
                Check();
            }
            catch (Exception e)
            {
                logg.errorr("Download!2!", e);
            }
        }
    }
}
