using System;

namespace ZenlaTor
{
    /// <summary>
    /// What a map window keeps about an object it watches: the time of the object's last known
    /// coordinates and its IMEI.
    /// </summary>
    public class ObservableClass
    {
        public DateTime LastCoordTime;
        public string IMEI;

        public ObservableClass(DateTime LastCoordTime, string IMEI)
        {
            this.LastCoordTime = LastCoordTime;
            this.IMEI = IMEI;
        }
    }
}
