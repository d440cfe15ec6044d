namespace gisOverlay
{
    /// <summary>
    /// Which lines gnRoutePointInfo.getString puts into a route point's tip.
    /// </summary>
    public class gnRoutePointInfoVis
    {
        public bool isDate = true;
        public bool isTime = true;
        public bool isUid = false;
        public bool isBWB = false;
        public bool isSpeed = true;
        public bool isAlt = false;
        public bool isGPS = false;
        public bool isGSM = false;
        public bool isAlarm = false;
        public bool isProbeg = true;
    }
}
