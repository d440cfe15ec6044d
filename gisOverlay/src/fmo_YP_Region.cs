/*
 * Holds one region's traffic-jam state parsed from an XML string: a region-wide summary
 * (timestamp, local time, level, icon, hint, tend) and a list of road segments, each with a type,
 * texts and a polyline of gnBaseObject points. ParseJams keeps the last non-empty XML so a later
 * call with an empty string re-parses it, and it sets loading while it runs. isInRegion checks a
 * point against the LowPoint–HiPoint box.
 */
using System;
using System.Collections.Generic;


namespace gisOverlay
{
    class gisPoint
    {
        public double Lon;
        public double Lat;
    }

    class fmo_YP_Region
    {
        public long ID;
        gisCanva canva;

        public string Name = "Неизвестный регион";
        public gisPoint LowPoint = new gisPoint();
        public gisPoint HiPoint = new gisPoint();

        public bool loading;
        public DateTime isoTime = DateTime.Now;
        public string localTime = "--:--";
        public string level = "";
        public YP_icon icon = YP_icon.green;
        public string hint = "";
        /// <summary>
        /// Starts as "-1", but each parse resets it to an empty string before reading jm:tend.
        /// </summary>
        public string tend = "-1";

        public List<fmo_YP_Node> nodes = new List<fmo_YP_Node>();

        public fmo_YP_Region(gisCanva _canva)
        {
            canva = _canva;
        }

        /// <summary>
        /// Inclusive box test that assumes LowPoint is the lower corner on both axes; if
        /// LowPoint.Lon exceeds HiPoint.Lon, no longitude passes.
        /// </summary>
        public bool isInRegion(double Lon, double Lat)
        {
            if (Lon < LowPoint.Lon) return false;
            if (Lon > HiPoint.Lon) return false;
            if (Lat < LowPoint.Lat) return false;
            if (Lat > HiPoint.Lat) return false;
            return true;
        }


        string cacheJams = "";
        public void ParseJams(string str)
        {
            // A null or empty argument re-parses the cached XML; with nothing cached, the method
            // returns before touching any state.
            if (string.IsNullOrEmpty(str))
            {
                if (string.IsNullOrEmpty(cacheJams)) return;
            }
            else
            {
                cacheJams = str;
            }
            loading = true;
            // en-US fixes '.' as the decimal separator for the coordinate text, whatever the
            // machine locale.
            System.Globalization.CultureInfo Cinfo = new System.Globalization.CultureInfo("en-US");
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.XmlResolver = null;
                doc.Load(new System.IO.StringReader(cacheJams));
                // Expects the document element as the second top-level node, its first child as
                // the summary container and the following children as segments. Any other shape
                // throws, is logged below, and may leave fields half updated.
                System.Xml.XmlNode root = doc.ChildNodes[1].FirstChild;

                System.Xml.XmlNode level_node = root.FirstChild.FirstChild;
                // Summary fields are reset so values missing from the new XML don't survive; icon
                // stays semafor unless jm:icon is green, yellow or red.
                level = "";
                icon = YP_icon.semafor;
                hint = "";
                tend = "";
                localTime = "--:--";
                foreach (System.Xml.XmlNode node in level_node.ChildNodes)
                {
                    if (node.Name == "jm:timestamp")
                    {
                        string sgmTime = node.InnerText;
                        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
                        // The timestamp is whole seconds since the Unix epoch, so "90" yields the
                        // epoch plus 90 seconds.
                        isoTime = dt.AddSeconds(long.Parse(sgmTime));
                    }
                    if (node.Name == "jm:localtime")
                    {
                        localTime = node.InnerText;
                    }
                    if (node.Name == "jm:level")
                    {
                        level = node.InnerText;
                    }

                    if (node.Name == "jm:icon")
                    {
                        switch (node.InnerText)
                        {
                            case "green": icon = YP_icon.green; break;
                            case "yellow": icon = YP_icon.yellow; break;
                            case "red": icon = YP_icon.red; break;
                        }
                    }
                    if (node.Name == "jm:hint")
                    {
                        hint = node.InnerText;
                    }
                    if (node.Name == "jm:tend")
                    {
                        tend = node.InnerText;
                    }
                }


                // Segments are replaced only after the summary loop succeeded; a failure inside
                // this loop leaves the segments parsed so far.
                nodes.Clear();
                for (int i = 1; i < root.ChildNodes.Count; i++)
                {
                    fmo_YP_Node yNode = new fmo_YP_Node();
                    System.Xml.XmlNode node = root.ChildNodes[i].FirstChild;
                    System.Xml.XmlNode segment = node.ChildNodes[0].FirstChild;

                    foreach (System.Xml.XmlNode child in segment.ChildNodes)
                    {
                        if (child.Name == "jm:thoroughfare") yNode.thoroughfare = child.InnerText;
                        if (child.Name == "jm:from") yNode.from = child.InnerText;
                        if (child.Name == "jm:to") yNode.to = child.InnerText;
                        if (child.Name == "jm:type")
                        {
                            switch (child.InnerText)
                            {
                                case "free": yNode.type = YP_node_type.free; break;
                                case "light": yNode.type = YP_node_type.light; break;
                                case "hard": yNode.type = YP_node_type.hard; break;
                                case "closed": yNode.type = YP_node_type.closed; break;

                            }
                        }
                        if (child.Name == "jm:speed") yNode.speed = child.InnerText;

                    }

                    System.Xml.XmlNode posList = node.ChildNodes[1].FirstChild.FirstChild.FirstChild;
                    // Coordinates alternate longitude and latitude, separated by spaces; the inner
                    // j++ consumes the pair, so "37.6 55.7 37.7 55.8" yields two points, and an
                    // odd count throws on the last read.
                    string[] poss = posList.InnerText.Trim().Split(' ');
                    for(int j = 0;j<poss.Length;j++)
                    {
                        gnBaseObject pos = new gnBaseObject();
                        pos.canva = canva;
                        pos.Lon = double.Parse(poss[j++], Cinfo.NumberFormat);
                        pos.Lat = double.Parse(poss[j], Cinfo.NumberFormat);
                        pos.inMapCoord_X = pos.Lon;
                        pos.inMapCoord_Y = pos.Lat;
                        yNode.posList.Add(pos);
                    }

                    nodes.Add(yNode);
                }
            }
            catch (Exception ex)
            {
                canva.log("parseJams: "+ex.Message);
            }

            // Reached after a logged failure too, since the catch does not rethrow.
            loading = false;
        }
    }

    class fmo_YP_Node
    {
        public YP_node_type type;

        public string thoroughfare = "";
        public string from = "";
        public string to = "";
        public string speed = "";
        public List<gnBaseObject> posList = new List<gnBaseObject>();
    }
}
