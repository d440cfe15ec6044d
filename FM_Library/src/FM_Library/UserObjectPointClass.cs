/*
 * Holds one numbered point's latitude and longitude, plus a second map-specific latitude and
 * longitude pair.
 */
using System;

namespace FM_Library
{
    [Serializable]
    public class UserObjectPointClass 
    {

        public double Lat;
        public double Lon;
        public double MapLat;
        public double MapLon;
        public int Num;

        /// <summary>
        /// Sets only Lat, Lon and Num; MapLat and MapLon stay 0 until assigned.
        /// </summary>
        public UserObjectPointClass(double Latitude, double Longitude, int PointNum)
        {
            Lat = Latitude;
            Lon = Longitude;
            Num = PointNum;
        }

        public UserObjectPointClass()
        { 
        }
    }
}
