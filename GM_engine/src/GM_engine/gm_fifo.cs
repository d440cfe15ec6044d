/*
 * Queues map tile downloads and fetches them on background threads into a disk cache. Add drops
 * paths that are already queued, downloading or marked bad, and appends the rest to files. Check
 * then moves the first queued entry into inProgress and starts a thread running Down, with at most
 * MaxDownThread running at once. Down fetches the tile with a GET, or with a HEAD when the file is
 * already cached, records failures in badFiles, then frees its slot and calls Check again so the
 * queue keeps draining. The three lists and countThreads are shared between threads and guarded by
 * thisLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Net;

namespace GM_engine
{
    public class GM_fifo
    {
        /// <summary>
        /// Pending download requests in FIFO order; Check always takes index 0.
        /// </summary>
        public List<DS> files = new List<DS>();
        /// <summary>
        /// Cache file paths whose download thread is running; Check adds an entry and the end of
        /// Down removes it.
        /// </summary>
        public List<string> inProgress = new List<string>();
        /// <summary>
        /// Cache file paths whose download failed or returned a non-image response. Add refuses
        /// these unless settings.NoBadFiles is set, and nothing here removes entries, so a path
        /// stays rejected for the life of the object.
        /// </summary>
        public List<string> badFiles = new List<string>();
        /// <summary>
        /// Number of running Down threads, compared with MaxDownThread in Check; Check increments
        /// it and each completing Down decrements it.
        /// </summary>
        int countThreads = 0;

        public List<Thread> threads = new List<Thread>();
        public GM_control gmc;
        private string MapPath = "";

        private bool isOSM = false;
        private bool isVisicom = false;
        private bool isProxy = false;
        private string proxyIP = "127.0.0.1";
        private int proxyPort = 3128;
        private WebProxy myProxy;
        /// <summary>
        /// Upper limit on concurrent downloads; checkMap sets it to 1 for Visicom and 10 for every
        /// other base type.
        /// </summary>
        private int MaxDownThread = 10;
        private bool RefreshForMe = false;


        /// <summary>
        /// Reads cache and proxy settings from gmc and builds the proxy used by Down. Any exception
        /// is logged, and fields not yet assigned keep their defaults; for example, a failure
        /// before checkMap leaves isOSM false and MaxDownThread at 10.
        /// </summary>
        public GM_fifo(GM_control _gmc)
        {
            try
            {
                gmc = _gmc;
                MapPath = gmc.settings.CacheDir;

                isProxy = gmc.settings.isProxy;

                // For a GIS server base type, the general proxy setting applies only when
                // isGisProxy is also set.
                if (gmc.settings.BaseType == GM_BaseType.GIS_Server)
                {
                    if (!gmc.settings.isGisProxy) isProxy = false;
                }

                proxyIP = gmc.settings.proxyIP;
                proxyPort = gmc.settings.proxyPort;

                // With authentication, the proxy is built from an "ip:port" string plus
                // credentials and is bypassed for local addresses; without authentication, it is
                // built from host and port.
                if (isProxy && gmc.settings.isProxyAuth)
                {
                    NetworkCredential myNetworkCredential = new NetworkCredential();
                    myNetworkCredential.Password = gmc.settings.proxyPass;
                    myNetworkCredential.UserName = gmc.settings.proxyLogin;

                    myProxy = new WebProxy(proxyIP + ":" + proxyPort, true, null, myNetworkCredential);
                }
                if (isProxy && !gmc.settings.isProxyAuth)
                {
                    myProxy = new WebProxy(proxyIP, proxyPort);
                }
                if (!isProxy)
                {
                    myProxy = null;
                }

                // checkMap must run after gmc is assigned because it reads settings.BaseType.
                checkMap();

                if (System.IO.File.Exists(gmc.settings.CacheDir + "\\refresh2.png"))
                {
                    RefreshForMe = true;
                }
            }
            catch (Exception ex)
            {
                string exs = ex.Message;
                if (ex.InnerException != null) exs += " | Inner: " + ex.InnerException.Message;
                logg.log(@"GM_fifo: " + exs);
            }
        }

        /// <summary>
        /// Derives the request flags from the base type: isOSM suppresses the Google referer in
        /// Down, and isVisicom swaps in the Visicom one. Choosing Visicom also drops every queued
        /// request and limits downloading to one thread.
        /// </summary>
        private void checkMap()
        {
            if (gmc.settings.BaseType == GM_BaseType.OSM_Mapnik) isOSM = true;
            if (gmc.settings.BaseType == GM_BaseType.OSM_Osmarender) isOSM = true;
            if (gmc.settings.BaseType == GM_BaseType.Yandex_Sat) isOSM = true;
            if (gmc.settings.BaseType == GM_BaseType.Yandex_Map) isOSM = true;
            if (gmc.settings.BaseType == GM_BaseType.Yahoo_Sat) isOSM = true;
            if (gmc.settings.BaseType == GM_BaseType.Yahoo_Map) isOSM = true;
            if (gmc.settings.BaseType == GM_BaseType.GIS_Server) isOSM = true;
            if (gmc.settings.BaseType == GM_BaseType.Gurtam) isOSM = true;
            if (gmc.settings.BaseType == GM_BaseType.KS_Sat) isOSM = true;
            if (gmc.settings.BaseType == GM_BaseType.KS_Map) isOSM = true;
            if (gmc.settings.BaseType == GM_BaseType.Visicom)
            {
                isOSM = false; isVisicom = true;
                files.Clear(); MaxDownThread = 1;
            }
            else
                MaxDownThread = 10;
        }

        /// <summary>
        /// Re-applies checkMap after the base type in settings has changed; the proxy settings read
        /// by the constructor are not read again.
        /// </summary>
        public void ChangeMap()
        {
            checkMap();
        }

        /// <summary>
        /// Guards files, inProgress, badFiles and countThreads. Add holds it while calling Check,
        /// which locks it again; a C# lock is re-entrant on the same thread, so this does not
        /// deadlock.
        /// </summary>
        private Object thisLock = new Object();
        public void ClearAll()
        {
            lock (thisLock)
            {
                files.Clear();
            }
        }

        /// <summary>
        /// Queues a tile request unless its path is already queued, in progress or in badFiles,
        /// then calls Check to start a download if a slot is free. The badFiles test is skipped
        /// when settings.NoBadFiles is true. Exceptions are logged and the request is dropped.
        /// </summary>
        public void Add(DS url)
        {
            try
            {
                lock (thisLock)
                {
                    logg.logDebug("Add" + url.filePath);
                    bool add = true;

                    if (files == null) return;
                    if (badFiles == null) return;
                    if (inProgress == null) return;


                    // When the queue is non-empty, a path that already exists on disk and is still
                    // listed in inProgress is removed from inProgress and not queued. Returning
                    // straight after Remove keeps the foreach from continuing over the changed
                    // list.
                    if (files.Count > 0)
                    {
                        if (System.IO.File.Exists(url.filePath))
                        {
                            foreach (string s in inProgress)
                            {
                                if (s == url.filePath)
                                {
                                    inProgress.Remove(s);
                                    return;
                                }
                            }
                        }

                        // Each later scan runs only if the earlier ones found no match. Example: a
                        // path already in files sets add to false, so inProgress and badFiles are
                        // not scanned.
                        if (add)
                        foreach (DS i in files)
                        {
                                if (i.filePath == url.filePath)
                                {
                                    add = false;
                                }
                            }
                        if (add)
                        foreach (string i in inProgress)
                        {
                                if (i == url.filePath)
                                {
                                    add = false;
                                }
                            }
                        if (add && !gmc.settings.NoBadFiles)
                        foreach (string i in badFiles)
                        {
                                if (i == url.filePath)
                                {
                                    add = false;
                                }
                            }
                    }
                    else
                    {
                        // With an empty queue only badFiles is checked, so a path already in
                        // inProgress can be queued again; Check discards it when it reaches the
                        // head.
                        if (add && !gmc.settings.NoBadFiles)
                        {
                            foreach (string i in badFiles)
                            {
                                if (i == url.filePath)
                                {
                                    add = false;
                                }
                            }
                        }
                    }




                    if (add)
                    {

                        files.Add(url);
                        Check();
                    }
                    logg.logDebug("Added" + url.filePath);
                }
            }
            catch (Exception ex)
            {
                string exs = ex.Message;
                if (ex.InnerException != null) exs += " | Inner: " + ex.InnerException.Message;
                logg.log(@"Download Add: " + exs);
            }
        }

        /// <summary>
        /// Thread body started by Check with a DS as its argument; nameFile is the request URL and
        /// filePath is the cache location.
        /// </summary>
        private void Down(object url1)
        {
            try
            {
                logg.logDebug("Downloading");
                if (url1 == null) 
                {
                    logg.log("url1 null");
                    return;
                }

                DS url = (DS)url1;
                if (url.filePath == "")
                {
                    logg.log("url.filePath null");
                    return;
                }
                if (url.nameFile == "")
                {
                    logg.log("url.nameFile null");
                    return;
                }
                logg.logDebug("Downloading" + url.filePath);
                try
                {
                    // No cached file means a GET download; a cached file goes to the HEAD branch
                    // below, which compares sizes.
                    if (!File.Exists(url.filePath))
                    {
                        HttpWebRequest WebReq = (HttpWebRequest)WebRequest.Create(url.nameFile);
                        
                        if (isProxy)
                            WebReq.Proxy = myProxy;
                        else
                            WebReq.Proxy = null;

                        WebReq.UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.4 (KHTML, like Gecko) Chrome/22.0.1229.79 Safari/537.4";
                        WebReq.Headers.Add(HttpRequestHeader.AcceptLanguage, "ru,en-us;q=0.7,en;q=0.3");
                        WebReq.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate,sdch");


                        WebReq.AutomaticDecompression = DecompressionMethods.GZip;
                        // A 7000 ms timeout raises WebException, which the handler below records
                        // in badFiles.
                        WebReq.Timeout = 7000;
                        // The Google referer is sent for every base type not flagged isOSM; for
                        // Visicom, the second check replaces it.
                        if (!isOSM)
                            WebReq.Referer = "http://maps.google.com/";
                        if (isVisicom)
                            WebReq.Referer = "http://maps.visicom.ua/";

                        HttpWebResponse WebResp = (HttpWebResponse)WebReq.GetResponse();

                        // Accepts image/jpeg or any content type containing "png"; anything else
                        // is treated as a failed tile.
                        if (WebResp.ContentType == "image/png" ||
                            WebResp.ContentType == "image/jpeg" ||
                            WebResp.ContentType == "image/png; mode=24bit" ||
                            WebResp.ContentType == "text/plain,image/png" |
                            WebResp.ContentType == "image/png,image/png" ||
                            WebResp.ContentType.Contains("png")
                            )
                        {
                            Stream Answer = WebResp.GetResponseStream();

                            // The body goes into a temporary file first and is moved into the
                            // cache only once complete, so a read that fails midway leaves the
                            // cache path untouched.
                            string tempCacheLocation = Path.GetTempFileName();

                            FileStream s1 = File.Create(tempCacheLocation);


                            // Copies in 10240-byte chunks until Read returns 0 at the end of the
                            // stream.
                            int size = 10240;

                            byte[] bufferFile = new byte[size];

                            int count = 0;
                            while ((count = Answer.Read(bufferFile, 0, size)) > 0)
                            {
                                s1.Write(bufferFile, 0, count);
                            }
                            s1.Close();

                            WebResp.Close();
                            Answer.Close();


                            try
                            {
                                // Deletes any file that appeared in the meantime, since File.Move
                                // throws when the destination exists, and creates the tile's
                                // folder if needed.
                                if (File.Exists(url.filePath))
                                {
                                    File.Delete(url.filePath);
                                }
                                try
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(url.filePath));
                                }
                                catch { }

                                File.Move(tempCacheLocation, url.filePath);
                            }
                            catch (Exception ex)
                            {
                                string exs = ex.Message;
                                if (ex.InnerException != null) exs += " | Inner: " + ex.InnerException.Message;
                                logg.log(@"File.Move: " + exs);
                                logg.log(url.filePath);
                            }
                        }
                        else
                        {
                            WebResp.Close();
                            lock (thisLock)
                            {
                                badFiles.Add(url.filePath);
                            }
                        }


                        // Whatever happened above, a cache file still missing here marks the path
                        // bad.
                        if (!File.Exists(url.filePath))
                        {
                            lock (thisLock)
                            {
                                badFiles.Add(url.filePath);
                            }

                        }

                        // Notifies gmc through needRefresh after each GET attempt, whether or not
                        // a file was saved.
                        if (gmc != null) gmc.needRefresh();
                    }
                    else
                    {
                        // Check Last Change
                        HttpWebRequest WebReq = (HttpWebRequest)WebRequest.Create(url.nameFile);
                        // For a cached file, a HEAD request returns only headers, and its
                        // ContentLength is compared with the local file size. This branch always
                        // assigns myProxy, which the constructor set to null when no proxy is
                        // configured.
                        WebReq.Proxy = myProxy;
                        WebReq.Method = "HEAD";

                        WebReq.UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.4 (KHTML, like Gecko) Chrome/22.0.1229.79 Safari/537.4";
                        WebReq.Headers.Add(HttpRequestHeader.AcceptLanguage, "ru,en-us;q=0.7,en;q=0.3");
                        if (!isOSM)
                            WebReq.Referer = "http://maps.google.com/";
                        if (isVisicom)
                            WebReq.Referer = "http://maps.visicom.ua/";

                        HttpWebResponse WebResp = (HttpWebResponse)WebReq.GetResponse();

                        // Example: the server reports 15000 bytes and the cached file holds 12000
                        // bytes, so the file is deleted, removed from gmc.screen.files and fetched
                        // again by the recursive call, which now takes the GET branch. Equal sizes
                        // leave the file as it is.
                        if (WebResp.ContentLength > 0)
                        {
                            WebResp.Close();
                            FileInfo fi = new FileInfo(url.filePath);
                            if (WebResp.ContentLength != fi.Length)
                            {
                                logg.logDebug("su.isNewest " + url.nameFile);
                                File.Delete(url.filePath);
                                try
                                {
                                    gmc.screen.files.Remove(url.filePath);
                                }
                                catch { }
                                // Recursive call on the same thread; it decrements countThreads
                                // once when it returns, so the count is raised for it first.
                                lock (thisLock)
                                {
                                    countThreads++;
                                }
                                Down(url);
                            }
                        }
                        else
                        {
                            // A zero or unknown length marks the path bad after any text body is
                            // logged; ContentLength is -1 when the header is absent.
                            try
                            {
                                WebResp.Close();
                                logg.logDebug("DownLoad size Error: " + url.nameFile);
                                if (WebResp.ContentType.Contains("text"))
                                {
                                    System.IO.StreamReader sr = new System.IO.StreamReader(WebResp.GetResponseStream());
                                    string ans = sr.ReadToEnd();
                                    logg.logDebug("DownLoad size Error Descr: " + ans);
                                }

                                lock (badFiles)
                                {
                                    badFiles.Add(url.filePath);
                                }


                            }
                            catch (Exception exc)
                            {
                                logg.logDebug("DownLoad size Error" + exc.Message);
                            }
                        }
                    }
                }
                catch (WebException Web_Ex)
                {
                    // Any network or other failure marks the path bad, so Add will not queue it
                    // again unless NoBadFiles is set.
                    lock (thisLock)
                    {
                        badFiles.Add(url.filePath);
                    }
                    string exs = Web_Ex.Message;
                    if (Web_Ex.InnerException != null) exs += " | Inner: " + Web_Ex.InnerException.Message;
                    logg.log(@"WebException: " + exs);
                }
                catch (Exception ex)
                {
                    lock (thisLock)
                    {
                        badFiles.Add(url.filePath);
                    }
                    string exs = ex.Message;
                    if (ex.InnerException != null) exs += " | Inner: " + ex.InnerException.Message;
                    logg.log(@"Down1: " + exs);
                }
                logg.logDebug("Downloading completed" + url.filePath);
                // Frees this thread's slot and calls Check so the next queued request starts; this
                // is how the queue keeps moving after the first Add.
                lock (thisLock)
                {
                    inProgress.Remove(url.filePath);
                    countThreads--;
                }
                Check();
            }
            catch (Exception ex)
            {
                string exs = ex.Message;
                if (ex.InnerException != null) exs += " | Inner: " + ex.InnerException.Message;
                logg.log(@"Down2: " + exs);
            }
        }

        /// <summary>
        /// Starts at most one download per call. Under the lock it takes files[0] if a slot is
        /// free, records it in inProgress and counts the thread, then starts the thread outside the
        /// lock. Example: with MaxDownThread at 10 and countThreads at 10, nothing starts and the
        /// request stays queued until a finishing Down calls Check. Every path returns false.
        /// </summary>
        private bool Check()
        {

            try
            {
                bool found = false;
                DS url = new DS();
                logg.logDebug("Check");
                lock (thisLock)
                {
                    if (files.Count > 0 && (countThreads < MaxDownThread))
                    {
                        found = true;
                        url = files[0];
                        files.Remove(url);
                        // The head entry has already been removed from files here, so returning
                        // when its path is already downloading discards it.
                        foreach (string i in inProgress)
                        {
                            if (i == url.filePath)
                            {
                                return false;
                            }
                        }
                        inProgress.Add(url.filePath);
                        countThreads++;


                    }
                }
                // start DOWNLOAD for url
                if (found)
                {
                    // NowDownloading on gmc is set whenever a thread starts and is cleared only
                    // when countThreads reaches zero and nothing was started.
                    gmc.NowDownloading = true;
                    Thread dt = new Thread(new ParameterizedThreadStart(Down));
                    // Background threads do not keep the process alive on exit.
                    dt.IsBackground = true;
                    dt.Start(url);
                }
                else
                {
                    if (countThreads <= 0 && !found)
                        gmc.NowDownloading = false;
                }
                logg.logDebug("Checked");
                return false;
            }
            catch (Exception ex)
            {
                string exs = ex.Message;
                if (ex.InnerException != null) exs += " | Inner: " + ex.InnerException.Message;
                logg.log(@"Check: " + exs);
                return false;
            }
        }
    }
}
