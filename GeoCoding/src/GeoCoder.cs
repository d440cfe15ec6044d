/*
 * Turns addresses into coordinates and coordinates back into addresses by querying several web
 * geocoding services over HTTP, and asks routing services for a route or for an optimized order of
 * stops. GetGeo and GetAddress try the services in a fixed order and return the first answer whose
 * Accuracy passes that service's threshold, then count which service supplied it. Each per-service
 * method skips its request when its key is empty or its backoff counter is negative. An error
 * makes that counter negative for a growing number of calls, and a one-shot timer later resets it.
 * Responses are read with plain string searches (GetNodeText, GetNodeTextS, GetAttribute), apart
 * from the CSV split for Visicom and an XmlDocument for reverse Nominatim lookups. Keys come from
 * the set methods, and a key the service reports as invalid is cleared, which disables that
 * service until it is set again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Web;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Threading;

namespace GeoCoding
{
    /// <summary>
    /// Holds the keys, backoff state and statistics for one instance; the timer callbacks that end
    /// a backoff write these fields from a thread-pool thread.
    /// </summary>
    public class GeoCoder
    {
        /// <summary>
        /// Read only by GetAddress; when true, each reverse lookup appends a line from getStatLog
        /// to the log file.
        /// </summary>
        private bool log_debug = false;
        /// <summary>
        /// An empty key means the matching service is skipped; the Google and Yandex keys are also
        /// set back to empty when the service rejects them.
        /// </summary>
        string GoogleKey = "";
        string YandexKey = "";
        string CloudMadeKey = "";
        string VisicomKey = "";
        /// <summary>
        /// Empty selects the public Nominatim server; otherwise the base address that the search
        /// and reverse endpoints are appended to.
        /// </summary>
        string NominatimUrl = "";
        /// <summary>
        /// Used only to parse numbers from responses; the constructor changes its decimal
        /// separator, so service values such as "55.75" parse regardless of the machine's culture.
        /// </summary>
        System.Globalization.CultureInfo cult = new System.Globalization.CultureInfo("ru-RU");

        public GeoCoder()
        {
            // The ru-RU culture uses a comma by default, which would make Double.Parse reject the
            // dotted decimals the services return.
            cult.NumberFormat.NumberDecimalSeparator = ".";

            // The marker file is looked up relative to the current working directory, and only
            // once, at construction.
            if (File.Exists("geo.debug"))
                log_debug = true;
        }

        /// <summary>
        /// Calling a setter again re-enables a service whose key was cleared after an invalid-key
        /// reply.
        /// </summary>
        public void setGoogle(string GoogleApiKey)
        {
            GoogleKey = GoogleApiKey;
        }
        public void setYandex(string YandexApiKey)
        {
            YandexKey = YandexApiKey;
        }
        public void setCloudMade(string CloudMadeApiKey)
        {
            CloudMadeKey = CloudMadeApiKey;
        }
        public void setVisicom(string VisicomApiKey)
        {
            VisicomKey = VisicomApiKey;
        }
        /// <summary>
        /// Passing an empty string restores the public server.
        /// </summary>
        public void setOSM(string OSMurl)
        {
            NominatimUrl = OSMurl;
        }

        /// <summary>
        /// Backoff state per service: each request increments the counter and is skipped while it
        /// is negative. After an error the counter is set to minus the step and the step doubles.
        /// Trace with step 10: counter becomes -10, the next nine calls raise it to -1 and are
        /// skipped, the tenth reaches 0 and sends a request. A second error in a row sets -20 and
        /// step 40.
        /// </summary>
        int counterGoogle = 0;
        int counterGoogleStep = 10;
        int counterYandex = 0;
        int counterYandexStep = 10;
        int counterNomina = 0;
        int counterNominaStep = 10;
        int counterVisicom = 0;
        int counterVisicomStep = 10;

        /// <summary>
        /// Number of GetGeo/GetAddress results by source; CounterEmpty counts results with an empty
        /// Source.
        /// </summary>
        long _CounterEmpty = 0;
        public long CounterEmpty
        {
            get { return _CounterEmpty; }
        }
        long _CounterGoogle = 0;
        public long CounterGoogle
        {
            get { return _CounterGoogle; }
        }
        long _CounterYandex = 0;
        public long CounterYandex
        {
            get { return _CounterYandex; }
        }
        long _CounterVisicom = 0;
        public long CounterVisicom
        {
            get { return _CounterVisicom; }
        }
        long _CounterNominatim = 0;
        public long CounterNominatim
        {
            get { return _CounterNominatim; }
        }
        long _CounterCloudMade = 0;
        public long CounterCloudMade
        {
            get { return _CounterCloudMade; }
        }

        /// <summary>
        /// Requests actually sent; a call skipped for an empty key or for backoff is not counted
        /// here.
        /// </summary>
        long _CounterGoogleRequests = 0;
        public long CounterGoogleRequests
        {
            get { return _CounterGoogleRequests; }
        }
        long _CounterYandexRequests = 0;
        public long CounterYandexRequests
        {
            get { return _CounterYandexRequests; }
        }
        long _CounterVisicomRequests = 0;
        public long CounterVisicomRequests
        {
            get { return _CounterVisicomRequests; }
        }
        long _CounterNominatimRequests = 0;
        public long CounterNominatimRequests
        {
            get { return _CounterNominatimRequests; }
        }
        long _CounterCloudMadeRequests = 0;
        public long CounterCloudMadeRequests
        {
            get { return _CounterCloudMadeRequests; }
        }

        /// <summary>
        /// Incremented by the matching error method on every failed or rejected response.
        /// </summary>
        long _CounterGoogleError = 0;
        public long CounterGoogleError
        {
            get { return _CounterGoogleError; }
        }
        long _CounterYandexError = 0;
        public long CounterYandexError
        {
            get { return _CounterYandexError; }
        }
        long _CounterVisicomError = 0;
        public long CounterVisicomError
        {
            get { return _CounterVisicomError; }
        }
        long _CounterNominatimError = 0;
        public long CounterNominatimError
        {
            get { return _CounterNominatimError; }
        }
        long _CounterCloudMadeError = 0;
        public long CounterCloudMadeError
        {
            get { return _CounterCloudMadeError; }
        }

        /// <summary>
        /// Tries Google, then Yandex, then Nominatim, and stops at the first answer that passes its
        /// threshold; Visicom has no forward search here.
        /// </summary>
        public GeoCoderInfo GetGeo(string Address)
        {
            // Assigned before the try so the finally block has an object to inspect even if the
            // first call throws.
            GeoCoderInfo gis = new GeoCoderInfo();
            try
            {
                gis = GetGeoGoogle(Address);
                // Google's own accuracy value is used as it comes; 6 or more is accepted without
                // asking other services.
                if (gis.Accuracy >= 6)
                    return gis;

                GeoCoderInfo gis1 = GetGeoYandex(Address);
                // Yandex precision is mapped by GetYandexPrecision; "street" (6) and finer pass,
                // "other" (4) and unknown values (0) do not.
                if (gis1.Accuracy > 4)
                    return gis = gis1;

                // Reached only when neither earlier service passed; any positive Accuracy is
                // taken, and a parsed Nominatim result carries 8.
                GeoCoderInfo gis2 = GetGeoNominatim(Address);
                if (gis2.Accuracy > 0)
                    return gis = gis2;

                // No service passed: the better of Google and Yandex wins, with ties going to
                // Google. Example: Google 5, Yandex "other" 4 and Nominatim 0 return the Google
                // result.
                if (gis1.Accuracy > gis.Accuracy)
                    return gis = gis1;
                else
                    return gis;

            }
            catch 
            {
                // The caller gets an empty result here, while the finally block still counts by
                // whatever gis held when the exception occurred.
                return new GeoCoderInfo();
            }
            finally
            {
                // gis holds the answer returned, so the counter of the service that gave it is
                // counted.
                if (gis.Source == "Google")
                    _CounterGoogle++;
                if (gis.Source == "Yandex")
                    _CounterYandex++;
                if (gis.Source == "Visicom")
                    _CounterVisicom++;
                if (gis.Source == "Nominatim")
                    _CounterNominatim++;
                if (gis.Source == "")
                    _CounterEmpty++;
            }
        }

        /// <summary>
        /// Same cascade as GetGeo(string), except that Nominatim receives its own address text,
        /// which can be phrased for that service.
        /// </summary>
        public GeoCoderInfo GetGeo(string Address, string AddressForNominatim)
        {
            GeoCoderInfo gis = new GeoCoderInfo();
            // A null or empty alternative falls back to the main address, so the one-argument
            // behaviour is kept.
            if (string.IsNullOrEmpty(AddressForNominatim))
                AddressForNominatim = Address;
            try
            {
                gis = GetGeoGoogle(Address);
                if (gis.Accuracy >= 6)
                    return gis;

                GeoCoderInfo gis1 = GetGeoYandex(Address);
                if (gis1.Accuracy > 4)
                    return gis = gis1;

                GeoCoderInfo gis2 = GetGeoNominatim(AddressForNominatim);
                if (gis2.Accuracy > 0)
                    return gis = gis2;

                if (gis1.Accuracy > gis.Accuracy)
                    return gis = gis1;
                else
                    return gis;
            }
            catch
            {
                return new GeoCoderInfo();
            }
            finally
            {
                if (gis.Source == "Google")
                    _CounterGoogle++;
                if (gis.Source == "Yandex")
                    _CounterYandex++;
                if (gis.Source == "Visicom")
                    _CounterVisicom++;
                if (gis.Source == "Nominatim")
                    _CounterNominatim++;
                if (gis.Source == "")
                    _CounterEmpty++;
            }
        }

        /// <summary>
        /// Reverse lookup cascade: Google (accepted at 6 or more), Yandex and Visicom (above 4),
        /// then Nominatim (above 0).
        /// </summary>
        public GeoCoderInfo GetAddress(double lon, double lat)
        {
            GeoCoderInfo gis = new GeoCoderInfo();
            // gis1 is reused for each later service, so at the finally block it holds the last
            // service that was tried.
            GeoCoderInfo gis1 = new GeoCoderInfo();

            try
            {
                gis = GetAddressGoogle(lon, lat);
                if (gis.Accuracy >= 6)
                    return gis;
                
                gis1 = GetAddressYandex(lon, lat);
                if (gis1.Accuracy > 4)
                    return gis1;
                
                gis1 = GetAddressVisicom(lon, lat);
                if (gis1.Accuracy > 4)
                    return gis1;               
                
                gis1 = GetAddressNominatim(lon, lat);
                if (gis1.Accuracy > 0)
                    return gis1;
               
                // Nothing passed, so the Google result is returned even when it is empty or below
                // 6.
                return gis;
            }
            catch
            {
                return new GeoCoderInfo();
            }
            finally
            {
                // The returns inside the try hand back gis1 directly, so gis is replaced here so
                // that logging and counting see a later service's answer when it has positive
                // Accuracy.
                if (gis1.Accuracy > 0)
                    gis = gis1;

                // Logging happens only if the marker file existed when the instance was built.
                if (log_debug)
                    AddLog(getStatLog(gis));

                if (gis.Source == "Google")
                    _CounterGoogle++;
                if (gis.Source == "Yandex")
                    _CounterYandex++;
                if (gis.Source == "Visicom")
                    _CounterVisicom++;
                if (gis.Source == "Nominatim")
                    _CounterNominatim++;
                if (gis.Source == "")
                    _CounterEmpty++;
            }
        }

        /// <summary>
        /// Builds one line of statistics, e.g. "Query: Yandex, Lat: 55.750000, Lon: 37.600000, G:
        /// 3, Y: 2, V: 0, N: 1", with the running request counts.
        /// </summary>
        private string getStatLog(GeoCoderInfo goi)
        {
            string log = "Query: ";
            try
            {
                log += goi.Source;
                log += ", Lat: " + goi.Lat.ToString("0.000000") + ", Lon: " + goi.Lon.ToString("0.000000");
                log += ", G: " + _CounterGoogleRequests + ", Y: " + _CounterYandexRequests + ", V: " + _CounterVisicomRequests + ", N: " + _CounterNominatimRequests;
            }
            catch { }
            return log;
        }

        /// <summary>
        /// Forward geocoding through Google's XML geocoder; returns an unfilled result when the key
        /// is empty, when backing off, or when the response code is not 200.
        /// </summary>
        public GeoCoderInfo GetGeoGoogle(string Address)
        {
            GeoCoderInfo gis = new GeoCoderInfo();
            // Checked before the counter is advanced, so a disabled service does not use up
            // backoff calls.
            if (GoogleKey == "")
                return gis;
            counterGoogle++;
            if (counterGoogle < 0)
                return gis;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    _CounterGoogleRequests++;
                    wc.Encoding = Encoding.UTF8;
                    // Only spaces are escaped in the address; other characters go into the query
                    // as they are.
                    string xml = wc.DownloadString(String.Format("http://maps.google.ru/maps/geo?q={0}&output=xml&oe=utf8&sensor=false&gl=Ru&key={1}", Address.Replace(" ", "%20"), GoogleKey));
                    gis.ServerRet = xml;
                    string ss = GetNodeText(xml, "code");
                    // A code other than "200" counts as an error; "610" also clears the key, so
                    // Google is skipped from then on.
                    if (ss != "200")
                    {
                        if (ss == "610")
                            GoogleKey = "";
                        GoogleError();
                        return gis;
                    }
                    // The coordinates text is split on commas, with longitude first and latitude
                    // second.
                    ss = GetNodeText(xml, "coordinates");
                    string[] c = ss.Split(',');
                    // A parse failure here records an error, but Place and Source are still filled
                    // below, so the result reads "Google" with its Accuracy never set.
                    try
                    {
                        gis.Lon = Double.Parse(c[0], cult.NumberFormat);
                        gis.Lat = Double.Parse(c[1], cult.NumberFormat);
                        ss = GetAttribute(xml, "AddressDetails", "Accuracy");
                        gis.Accuracy = Int32.Parse(ss);
                    }
                    catch { GoogleError(); }

                    gis.Place = GetNodeText(xml, "address");
                    gis.Source = "Google";
                }
            }
            catch
            {
                GoogleError();
                return gis;
            }
            return gis;
        }

        /// <summary>
        /// Counts the error and starts backoff. Only the first error of a streak, when the step is
        /// still 10, arms the reset timer, and later errors only lengthen the skip.
        /// </summary>
        private void GoogleError()
        {
            _CounterGoogleError++;
            if (counterGoogleStep == 10)
            {
                TimerCallback cb = new TimerCallback(GoogleErrorT);
                // The due time is 10,000,000 ms, about 2.8 hours, and period -1 makes it fire
                // once; keeping the Timer in a field holds a reference to it until then.
                GoogleErrorTimer = new Timer(cb, counterGoogleStep, 10000000, -1);
            }
            // Skips follow the pattern described at the counter fields: 9 calls, then 19, then 39,
            // while errors continue.
            counterGoogle = -counterGoogleStep;
            counterGoogleStep *= 2;
        }

        Timer GoogleErrorTimer;
        /// <summary>
        /// Ends backoff by restoring the initial counter and step, so the next error arms a new
        /// timer.
        /// </summary>
        private void GoogleErrorT(object stateInfo)
        {
            counterGoogle = 0;
            counterGoogleStep = 10;
        }

        /// <summary>
        /// Same backoff scheme as GoogleError, applied to the Yandex counters.
        /// </summary>
        private void YandexError()
        {
            _CounterYandexError++;
            if (counterYandexStep == 10)
            {
                TimerCallback cb = new TimerCallback(YandexErrorT);
                YandexErrorTimer = new Timer(cb, counterYandexStep, 10000000, -1);
            }
            counterYandex = -counterYandexStep;
            counterYandexStep *= 2;
        }

        Timer YandexErrorTimer;
        private void YandexErrorT(object stateInfo)
        {
            counterYandex = 0;
            counterYandexStep = 10;
        }

        /// <summary>
        /// Same backoff scheme as GoogleError, applied to the Nominatim counters.
        /// </summary>
        private void NominaError()
        {
            _CounterNominatimError++;
            if (counterNominaStep == 10)
            {
                TimerCallback cb = new TimerCallback(NominaErrorT);
                NominaErrorTimer = new Timer(cb, counterNominaStep, 10000000, -1);
            }
            counterNomina = -counterNominaStep;
            counterNominaStep *= 2;
        }

        Timer NominaErrorTimer;
        private void NominaErrorT(object stateInfo)
        {
            counterNomina = 0;
            counterNominaStep = 10;
        }

        /// <summary>
        /// Same backoff scheme as GoogleError, applied to the Visicom counters.
        /// </summary>
        private void VisicomError()
        {
            _CounterVisicomError++;
            if (counterVisicomStep == 10)
            {
                TimerCallback cb = new TimerCallback(VisicomErrorT);
                VisicomErrorTimer = new Timer(cb, counterVisicomStep, 10000000, -1);
            }
            counterVisicom = -counterVisicomStep;
            counterVisicomStep *= 2;
        }

        Timer VisicomErrorTimer;
        private void VisicomErrorT(object stateInfo)
        {
            counterVisicom = 0;
            counterVisicomStep = 10;
        }

        /// <summary>
        /// Reverse geocoding through the same Google endpoint, querying "lat,lon"; the response is
        /// read exactly as in GetGeoGoogle.
        /// </summary>
        public GeoCoderInfo GetAddressGoogle(double lon, double lat)
        {
            GeoCoderInfo gis = new GeoCoderInfo();
            if (GoogleKey == "")
                return gis;
            counterGoogle++;
            if (counterGoogle < 0)
                return gis;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    _CounterGoogleRequests++;
                    wc.Encoding = Encoding.UTF8;
                    // Doubles are formatted in the current culture, and any comma is replaced so
                    // the query always uses a dot decimal.
                    string xml = wc.DownloadString(String.Format("http://maps.google.ru/maps/geo?q={0},{1}&output=xml&oe=utf8&sensor=false&gl=Ru&key={2}", lat.ToString().Trim().Replace(",","."), lon.ToString().Trim().Replace(",", "."), GoogleKey));
                    gis.ServerRet = xml;
                    string ss = GetNodeText(xml, "code");
                    if (ss != "200")
                    {
                        if (ss == "610")
                            GoogleKey = "";
                        GoogleError();
                        return gis;
                    }
                    ss = GetNodeText(xml, "coordinates");
                    string[] c = ss.Split(',');
                    try
                    {
                        gis.Lon = Double.Parse(c[0], cult.NumberFormat);
                        gis.Lat = Double.Parse(c[1], cult.NumberFormat);
                        ss = GetAttribute(xml, "AddressDetails", "Accuracy");
                        gis.Accuracy = Int32.Parse(ss);
                    }
                    catch { GoogleError(); }

                    gis.Place = GetNodeText(xml, "address");
                    gis.Source = "Google";
                }
            }
            catch
            {
                GoogleError();
                return gis;
            }
            return gis;
        }

        /// <summary>
        /// Forward geocoding through Yandex, asking for a single result.
        /// </summary>
        public GeoCoderInfo GetGeoYandex(string Address)
        {
            GeoCoderInfo gis = new GeoCoderInfo();
            if (YandexKey == "")
                return gis;
            counterYandex++;
            if (counterYandex < 0)
                return gis;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    _CounterYandexRequests++;
                    wc.Encoding = Encoding.UTF8;
                    string xml = wc.DownloadString(String.Format("http://geocode-maps.yandex.ru/1.x/?geocode={0}&results=1&key={1}", Address.Replace(" ", "%20"), YandexKey));
                    gis.ServerRet = xml;
                    // An invalid-key message clears the key for later calls; this response is
                    // still checked for an error element below.
                    if (GetNodeText(xml, "message") == "invalid key")
                        YandexKey = "";
                    // Any error element counts as a failure and starts backoff.
                    if (xml.Contains("<error>"))
                    {
                        YandexError();
                        return gis;
                    }
                    // A non-numeric count makes Int32.Parse throw, which ends in the outer catch
                    // as an error; zero results return an empty answer without starting backoff.
                    string ss = GetNodeText(xml, "found");
                    if (Int32.Parse(ss) < 1)
                    {
                        return gis;
                    }
                    ss = GetNodeText(xml, "pos");
                    // The position is "lon lat" separated by one space.
                    string[] c = ss.Split(' ');
                    try
                    {
                        gis.Lon = Double.Parse(c[0], cult.NumberFormat);
                        gis.Lat = Double.Parse(c[1], cult.NumberFormat);
                        // The precision name becomes a number on the same scale the cascades
                        // compare against.
                        gis.Accuracy = GetYandexPrecision(GetNodeText(xml, "precision"));
                    }
                    catch { YandexError(); }

                    // Place comes from the first text element in the response.
                    gis.Place = GetNodeText(xml, "text");
                    gis.Source = "Yandex";
                }
            }
            catch 
            {
                YandexError();
                return gis;
            }
            return gis;
        }

        /// <summary>
        /// Reverse geocoding through Yandex; unlike the Google call, the query is "lon,lat".
        /// </summary>
        public GeoCoderInfo GetAddressYandex(double lon, double lat)
        {
            GeoCoderInfo gis = new GeoCoderInfo();
            if (YandexKey == "")
                return gis;
            counterYandex++;
            if (counterYandex < 0)
                return gis;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    _CounterYandexRequests++;
                    wc.Encoding = Encoding.UTF8;
                    string xml = wc.DownloadString(String.Format("http://geocode-maps.yandex.ru/1.x/?geocode={0},{1}&results=1&key={2}", lon.ToString().Trim().Replace(",", "."), lat.ToString().Trim().Replace(",", "."), YandexKey));
                    gis.ServerRet = xml;
                    if (GetNodeText(xml, "message") == "invalid key")
                        YandexKey = "";
                    if (xml.Contains("<error>"))
                    {
                        YandexError();
                        return gis;
                    }
                    string ss = GetNodeText(xml, "found");
                    if (Int32.Parse(ss) < 1)
                        return gis;
                    ss = GetNodeText(xml, "pos");
                    string[] c = ss.Split(' ');
                    try
                    {
                        gis.Lon = Double.Parse(c[0], cult.NumberFormat);
                        gis.Lat = Double.Parse(c[1], cult.NumberFormat);
                        gis.Accuracy = GetYandexPrecision(GetNodeText(xml, "precision"));
                    }
                    catch { YandexError(); }

                    gis.Place = GetNodeText(xml, "text");
                    gis.Source = "Yandex";
                }
            }
            catch
            {
                YandexError();
                return gis;
            }
            return gis;
        }

        /// <summary>
        /// Reverse geocoding through Visicom's CSV search. Returns an address only for a match
        /// within 1000 m; the coordinates are the input ones, not the service's.
        /// </summary>
        public GeoCoderInfo GetAddressVisicom(double lon, double lat)
        {
            GeoCoderInfo gis = new GeoCoderInfo();
            if (VisicomKey == "")
                return gis;
            counterVisicom++;
            if (counterVisicom < 0)
                return gis;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    _CounterVisicomRequests++;
                    wc.Encoding = Encoding.UTF8;
                    // The format arguments are given as lat, lon but placed as {1},{0}, so the
                    // query reads n=lon,lat.
                    string xml = wc.DownloadString(String.Format("http://api.visicom.ua/data-api/1.0/ru/search/adr_address.csv?n={1},{0}&l=1&key={2}", lat.ToString().Trim().Replace(",", "."), lon.ToString().Trim().Replace(",", "."), VisicomKey));
                    gis.ServerRet = xml;
                    // An empty reply returns an empty result without starting backoff.
                    if (String.IsNullOrEmpty(gis.ServerRet))
                        return gis;
                    try
                    {
                        string[] strk;
                        string[] strd;
                        // The first non-empty line holds the column names and the second holds the
                        // nearest match; blank lines from CRLF endings are dropped.
                        string[] data = gis.ServerRet.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        if (data.Length < 2)
                            return gis;
                        strk = data[0].Split(';');
                        strd = data[1].Split(';');
                        // Maps each column name to its index; a repeated name makes Add throw,
                        // which the inner catch turns into a Visicom error.
                        Dictionary<string, int> dict = new Dictionary<string, int>();
                        for (int i = 0; i < strk.Length; i++)
                            dict.Add(strk[i], i);
                        gis.Lon = lon;
                        gis.Lat = lat;
                        // A missing distance column counts as 0 and passes, while an empty
                        // distance value becomes 100000000 and is rejected.
                        string dist = "0";
                        if(dict.ContainsKey("dist_meters"))
                            dist = strd[dict["dist_meters"]];
                        if (String.IsNullOrEmpty(dist))
                            dist="100000000";
                        // A non-integer distance such as "12.5" makes Int32.Parse throw, which
                        // counts as an error; a match beyond 1000 m returns empty without one.
                        if (Int32.Parse(dist) > 1000)
                            return gis;
                        // Joins the columns that are present in a fixed order. For example,
                        // settlement "A", street_type "B", street "C" and name "5" give "A, B C,
                        // 5".
                        string addr = "";
                        int i1 = -1;
                        if (!dict.TryGetValue("settlement", out i1))
                            i1 = -1;
                        if(i1 >= 0)
                            addr+=strd[i1];
                        i1=-1;
                        if (!dict.TryGetValue("street_type", out i1))
                            i1 = -1;
                        if (i1 >= 0)
                        {
                            if(addr.Length > 0)
                                addr += ", "+strd[i1];
                            else
                                addr+=strd[i1];
                        }
                        i1=-1;
                        if (!dict.TryGetValue("street", out i1))
                            i1 = -1;
                        if (i1 >= 0)
                        {
                            if (addr.Length > 0)
                                addr += " "+strd[i1];
                            else
                                addr += strd[i1];
                        }
                        i1=-1;
                        if (!dict.TryGetValue("name", out i1))
                            i1 = -1;
                        if (i1 >= 0)
                        {
                            if (addr.Length > 0)
                                addr += ", " + strd[i1];
                            else
                                addr += strd[i1];
                        }
                        if (addr.Length > 0)
                        {
                            // The fixed 6 lets a Visicom answer pass GetAddress's above-4
                            // threshold.
                            gis.Accuracy = 6;
                            gis.Place = addr;
                            gis.Source = "Visicom";
                        }
                    }
                    catch 
                    {
                        VisicomError();
                    }
                }
            }
            catch
            {
                VisicomError();
                return gis;
            }
            return gis;
        }

        /// <summary>
        /// Tests the Visicom key with one request at a random point. Returns false for an empty
        /// key, a "401 Unauthorized" text or any exception, and true for any other reply; no
        /// counters or backoff are touched.
        /// </summary>
        public bool CheckApiKeyVisicom() 
        {
            if (VisicomKey == "")
                return false;
            try 
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Encoding = Encoding.UTF8;
                    Random rnd = new Random();
                    // Latitude is drawn from 50.35 to 50.55 and longitude from 30.35 to 30.65, and
                    // they are placed as lon,lat as in GetAddressVisicom.
                    string xml = wc.DownloadString(String.Format("http://api.visicom.ua/data-api/1.0/ru/search/adr_address.csv?n={1},{0}&l=1&key={2}",
                        (50.35+rnd.NextDouble()*0.2).ToString().Trim().Replace(",", "."), 
                        (30.35+rnd.NextDouble()*0.3).ToString().Trim().Replace(",", "."), 
                        VisicomKey));
                    if (xml.Contains("401 Unauthorized"))
                        return false;
                    return true;
                }
            }
            catch { }
            return false;
        }
        
        /// <summary>
        /// Forward geocoding through Nominatim; no key is needed, so only backoff can skip the
        /// request.
        /// </summary>
        public GeoCoderInfo GetGeoNominatim(string Address)
        {
            GeoCoderInfo gis = new GeoCoderInfo();
            counterNomina++;
            if (counterNomina < 0)
                return gis;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    _CounterNominatimRequests++;
                    wc.Encoding = Encoding.UTF8;
                    string request = "http://nominatim.openstreetmap.org/search?";
                    // A custom URL is the server's base address, ending with '/', to which the
                    // endpoint name and '?' are added, as to the default server's.
                    if (NominatimUrl != "")
                        request = NominatimUrl + "search?";
                    // The whole address is URL-encoded here, unlike the Google and Yandex calls,
                    // which only escape spaces.
                    string xml = wc.DownloadString(
                        String.Format("{0}q={1}&format=xml&limit=1&accept-language=ru", 
                        request,
                        HttpUtility.UrlEncode(Address)
                        ));
                    gis.ServerRet = xml;
                    // Single quotes become double quotes because GetAttribute only matches
                    // double-quoted values.
                    xml = xml.Replace('\'', '"');

                    try
                    {
                        // Both coordinates are read from the first place element, and Accuracy is
                        // set to a fixed 8 only if both parse.
                        gis.Lon = Double.Parse(GetAttribute(xml, "place", "lon"), cult.NumberFormat);
                        gis.Lat = Double.Parse(GetAttribute(xml, "place", "lat"), cult.NumberFormat);
                        gis.Accuracy = 8;
                    }
                    catch { NominaError(); }

                    // Set even when parsing failed, so a reply with no place reads "Nominatim"
                    // with its Accuracy never set, which GetGeo's above-0 check then passes over.
                    gis.Place = GetAttribute(xml, "place", "display_name");
                    gis.Source = "Nominatim";
                }
            }
            catch
            {
                NominaError();
                return gis;
            }
            return gis;
        }

        /// <summary>
        /// Reverse geocoding through Nominatim, building Place from the address parts of the reply.
        /// </summary>
        public GeoCoderInfo GetAddressNominatim(double lon, double lat)
        {
            GeoCoderInfo gis = new GeoCoderInfo();
            counterNomina++;
            if (counterNomina < 0)
                return gis;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    _CounterNominatimRequests++;
                    wc.Encoding = Encoding.UTF8;

                    string request = "http://nominatim.openstreetmap.org/reverse?";
                    if (NominatimUrl != "")
                        request = NominatimUrl + "reverse?";
                    string xml = wc.DownloadString(
                        String.Format("{0}format=xml&lon={1}&lat={2}&accept-language=ru&addressdetails=1",
                        request,
                        lon.ToString().Trim().Replace(",", "."),
                        lat.ToString().Trim().Replace(",", ".")
                        ));
                    gis.ServerRet = xml;
                    XmlDocument xmlDoc = new XmlDocument();
                    // A null resolver keeps LoadXml from fetching external resources such as DTDs
                    // named in the reply.
                    xmlDoc.XmlResolver = null;
                    // An empty reply leaves the document empty, so the tag search below finds
                    // nothing and Place is left unchanged.
                    if (!string.IsNullOrEmpty(xml))
                        xmlDoc.LoadXml(xml);
                    XmlNodeList xmlParts = xmlDoc.GetElementsByTagName("addressparts");
                    if (xmlParts != null && xmlParts.Count > 0 && xmlParts[0].ChildNodes != null && xmlParts[0].ChildNodes.Count > 0)
                    {
                        // Walks the parts in reverse document order. For example, house_number
                        // "7", road "R", city "C" give ", C, R, 7", which the step after the loop
                        // trims to "C, R, 7".
                        for (int i = xmlParts[0].ChildNodes.Count - 1; i >= 0; i--)
                        {
                            XmlNode node = xmlParts[0].ChildNodes[i];
                            // Country code, country, postcode, county, city_district,
                            // state_district and suburb are left out of the address text.
                            if (node.Name == "country_code")
                            {
                            }
                            else
                            if (node.Name == "country")
                            {
                            }
                            else
                            if (node.Name == "postcode")
                            {
                            }
                            else
                            if (node.Name == "county")
                            {
                            }
                            else
                            if (node.Name == "city_district")
                            {
                            }
                            else
                            if (node.Name == "state_district")
                            {
                            }
                            else
                            if (node.Name == "suburb")
                            {
                            }
                            else
                                gis.Place = gis.Place + ", " + node.InnerText;
                        }
                    }
                    // Removes the ", " that the first appended part started with.
                    if (gis.Place.Length > 0)
                        gis.Place = gis.Place.Substring(2);
                    try
                    {
                        gis.Lon = lon;
                        gis.Lat = lat;
                        // The fixed 8 is set even when no address parts were found.
                        gis.Accuracy = 8;
                    }
                    catch { NominaError(); }
                    gis.Source = "Nominatim";
                }
            }
            catch(Exception e) 
            {
                // Exceptions here are written to the log file whether or not debug logging is on.
                AddLog(e.Message);
                NominaError();
                return gis;
            }
            return gis;
        }

        /// <summary>
        /// Requests a car route as GPX. Returns the response text and fills lats, lons and dist
        /// from its waypoints; returns "" when the key is empty or the request fails before a reply
        /// arrives.
        /// </summary>
        public string GetCloudMadeRoute(
            double startLat, double startLon,
            double stopLat, double stopLon,
            List<double> inter_lats, List<double> inter_lons,
            bool fastest,
            out List<double> lats, out List<double> lons, out double dist)
        {
            // The out parameters are set before any early return, so callers always receive lists
            // and a zero distance.
            lats = new List<double>();
            lons = new List<double>();
            dist = 0;
            if (CloudMadeKey == "") return "";
            string result = "";
            try
            {
                using (WebClient wc = new WebClient())
                {
                    _CounterCloudMadeRequests++;
                    wc.Encoding = Encoding.UTF8;
                    string tpoints = "";
                    // Intermediate points follow the start as ",[lat,lon,lat,lon]". For example,
                    // (1.5,2.5) and (3,4) give ",[1.5,2.5,3,4]", and inter_lons needs at least as
                    // many entries as inter_lats.
                    if (inter_lats != null && inter_lats.Count > 0)
                    {
                        tpoints = ",[";
                        for (int i = 0; i < inter_lats.Count; i++)
                        {
                            tpoints+=""+inter_lats[i].ToString().Trim().Replace(",",".")+","+inter_lons[i].ToString().Trim().Replace(",", ".");
                            if(i<(inter_lats.Count-1))
                                tpoints+=",";
                        }
                        tpoints+="]";
                    }
                    string ss = "shortest";
                    if (fastest)
                        ss = "fastest";
                    // The key goes into the path, followed by start, optional points, stop, and
                    // "fastest" or "shortest".
                    string req = string.Format("http://routes.cloudmade.com/{0}/api/0.3/{1},{2}{3},{4},{5}/car/{6}.gpx?lang=ru",
                        CloudMadeKey,
                        startLat.ToString().Trim().Replace(",", "."),
                        startLon.ToString().Trim().Replace(",", "."),
                        tpoints,
                        stopLat.ToString().Trim().Replace(",", "."),
                        stopLon.ToString().Trim().Replace(",", "."),
                        ss
                        );
                    string xml = wc.DownloadString(req);
                    // A rejected key is cleared and the raw reply is returned with the lists left
                    // empty.
                    if (xml.Contains("Wrong apikey"))
                    {
                        CloudMadeKey = "";
                        return xml;
                    }       
                    // Quotes are normalized so GetAttribute can read the double-quoted waypoint
                    // attributes.
                    xml = xml.Replace('\'', '"');
                    result = xml;
                    
                    // Each entry is one self-closing wpt element, and coordinates are read only
                    // when at least one exists.
                    List<String> waypoints = GetNodeTextS(xml, "wpt");
                    
                    if (waypoints.Count > 0)
                    {
                        // Any comma in the distance is replaced so it parses with the dot culture.
                        dist = Double.Parse( GetNodeText(xml, "distance").Trim().Replace(",","."), cult.NumberFormat );
                        foreach (String node in waypoints)
                        {
                            // A waypoint whose values fail to parse is skipped without stopping
                            // the loop.
                            try
                            {
                                lats.Add(Double.Parse(GetAttribute(node, "wpt", "lat"), cult.NumberFormat));
                                lons.Add(Double.Parse(GetAttribute(node, "wpt", "lon"), cult.NumberFormat));
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { return result; };
            return result;
        }

        /// <summary>
        /// Asks MapQuest's optimized-route service for a stop order. Returns null when Optimize is
        /// false, the status is not "0", or any exception occurs; otherwise returns the location
        /// sequence.
        /// </summary>
        public List<int> GetMapQuestRouteOptim(
            double startLat, double startLon,
            double stopLat, double stopLon,
            List<double> inter_lats, List<double> inter_lons,
            bool fastest, bool Optimize)
        {
            string result = "";
            try
            {
                if (!Optimize)
                    return null;

                using (WebClient wc = new WebClient())
                {
                    wc.Encoding = Encoding.UTF8;
                    // The request body lists start, intermediates and stop as latLng objects, e.g.
                    // "{locations:[{latLng:{lat:1.5,lng:2.5}},{latLng:{lat:3,lng:4}}]}" for two
                    // points.
                    string indata = "{locations:[{latLng:{lat:" + startLat.ToString().Trim().Replace(",", ".") + ",lng:" + startLon.ToString().Trim().Replace(",", ".") + "}}";
                    string tpoints = "";
                    if (inter_lats != null && inter_lats.Count > 0)
                    {
                        for (int i = 0; i < inter_lats.Count; i++)
                        {
                            tpoints += ",{latLng:{lat:" + inter_lats[i].ToString().Trim().Replace(",", ".") + ",lng:" + inter_lons[i].ToString().Trim().Replace(",", ".") + "}}";
                        }
                    }
                    indata += tpoints + ",{latLng:{lat:" + stopLat.ToString().Trim().Replace(",", ".") + ",lng:" + stopLon.ToString().Trim().Replace(",", ".") + "}}]}";
                    string req = "http://open.mapquestapi.com/directions/v0/optimizedroute?outFormat=xml";
                    // UploadString sends the body as a POST and returns the XML reply.
                    string xml = wc.UploadString(req,indata);
                    string status = GetNodeText(xml, "statusCode");
                    if (status != "0")
                    {
                        return null;
                    }
                    xml = xml.Replace('\'', '"');
                    result = xml;

                    List<int> retlist = new List<int>();
                    // The sequence is a comma list of location indexes; "0,2,1,3" gives [0, 2, 1,
                    // 3], and entries that do not parse are left out.
                    status = GetNodeText(xml, "locationSequence");
                    string[] statuses = status.Split(',');
                    if (statuses.Length > 0)
                    {
                        foreach (string s in statuses)
                        {
                            try
                            {
                                retlist.Add(Int32.Parse(s));
                            }
                            catch { }
                        }
                    }
                    return retlist;
                }
            }
            catch 
            { 
                return null; 
            }
        }

        /// <summary>
        /// Returns the text between the first opening tag of the given name and the first closing
        /// tag of that name, e.g. "200" from "&lt;code&gt;200&lt;/code&gt;"; returns "" when the
        /// substring cannot be taken.
        /// </summary>
        private static string GetNodeText(string xml, string node)
        {
            try
            {
                int start = xml.IndexOf("<" + node + " ");
                if (start == -1)
                    start = xml.IndexOf("<" + node + ">");
                // When node is absent, start is -1 and the search restarts at 0, so a missing tag
                // returns text from the first '>' onward or throws into the empty-string catch;
                // callers must treat odd text as not found.
                start = xml.IndexOf(">", start)+1;
                // The closing tag is searched from the start of the string, not from the opening
                // tag.
                int end = xml.IndexOf("</" + node + ">");
                return xml.Substring(start, end - start);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Collects every self-closing element of the given name as raw text, e.g. two strings from
        /// "&lt;wpt lat="1" lon="2"/&gt;&lt;wpt lat="3" lon="4"/&gt;"; whatever was collected
        /// before an exception is returned.
        /// </summary>
        private static List<String> GetNodeTextS(string xml, string node)
        {
            List<String> nodes = new List<string>();
            try
            {
                // The search starts at 1, not 0, so a tag at position 0 is never found; the loop
                // ends through the catch once IndexOf finds no further tag.
                int searchPos = 1;
                while (searchPos > 0)
                {
                    searchPos = xml.IndexOf("<" + node, searchPos);
                    int elementStart = searchPos;
                    searchPos = xml.IndexOf(">", searchPos) + 1;
                    // Each entry is one self-closing element, from "<node" to its "/>"; a missing
                    // "/>" gives a negative length and ends the list through the catch.
                    int elementEnd = xml.IndexOf("/>", elementStart) + 2;
                    nodes.Add(xml.Substring(elementStart, elementEnd - elementStart));
                }
                return nodes;
            }
            catch
            {
                return nodes;
            }
        }
        /// <summary>
        /// Reads one double-quoted attribute from the first tag that begins with "&lt;" plus the
        /// name. For example, lat from "&lt;place lat="55.7" lon="37.6"&gt;" gives "55.7"; returns
        /// "" when the tag or attribute is not found.
        /// </summary>
        private static string GetAttribute(string xml, string name, string attribute)
        {
            try
            {
                int tagStart = xml.IndexOf("<" + name);
                int tagEnd = xml.IndexOf(">", tagStart);
                string tag = xml.Substring(tagStart, tagEnd - tagStart);
                // The attribute name is used as part of a regex pattern; whitespace is allowed
                // before "=", but single-quoted values do not match.
                Match m = Regex.Match(tag, attribute + "\\s*=\"([^\"]*)\"");
                if (m.Success)
                    return m.Groups[1].Value;
                return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Maps Yandex precision names to the accuracy scale: exact 9, number 8, near 7, street 6,
        /// other 4, and any other name 0.
        /// </summary>
        private static int GetYandexPrecision(string precisionName)
        {
            int precision = 0;
            if (precisionName == "exact")
                precision = 9;
            if (precisionName == "number")
                precision = 8;
            if (precisionName == "near")
                precision = 7;
            if (precisionName == "street")
                precision = 6;
            if (precisionName == "other")
                precision = 4;
            return precision;
        }

        /// <summary>
        /// Appends a timestamped line to Logs\geocoder.txt beside the executing assembly, and any
        /// failure, such as a missing Logs folder, is ignored.
        /// </summary>
        private static void AddLog(string txt)
        {
            try
            {
                string fileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Logs\geocoder.txt";
                FileStream file;
                if (!File.Exists(fileName))
                {
                    file = File.Create(fileName);
                }
                else
                {
                    file = new FileStream(fileName, FileMode.Append);
                }
                StreamWriter Logfile = new StreamWriter(file);
                // Each line has the form "[yyyy-MM-dd HH:mm:ss] text" in local time.
                Logfile.WriteLine(String.Format("[{0}] {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), txt));
                Logfile.Close();
                file.Close();
            }
            catch { }
        }
    }
}
