using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;
using LanviNo;

namespace GMO
{
    /// <summary>
    /// One point of a car's track: the stored point (obj) and its decoded packet (tp).
    /// </summary>
    class TrackPoint : mapObject
    {
        internal Terminal_Paket tp;
        internal fmTrackPoint obj;
        internal Car car = null;
        internal gnStopUnit StopUnit = null;
        /// <summary>
        /// Previous point of the track; null for the first one.
        /// </summary>
        internal TrackPoint fromTrackPoint = null;
        internal double distance = 0;
        internal double TotalDistance = 0;

        /// <summary>
        /// Decodes the stored packet with the given parser. When it cannot be decoded or has no GPS
        /// part, the point's own time, position and speed stand in for it, since the track is
        /// drawn from GPS data.
        /// </summary>
        internal TrackPoint(fmTrackPoint point, LanviNo.LanviNo parser)
        {
            obj = point;
            Terminal_Paket pak = null;
            try
            {
                if (point.Packet == null || !parser.Razbor(point.Packet, out pak)) pak = null;
            }
            catch { pak = null; }
            if (pak == null)
            {
                pak = new Terminal_Paket();
                pak.Time = point.time;
            }
            if (pak.GPSData == null)
            {
                pak.GPSData = new GPS_Data();
                pak.GPSData.Latitude = point.Lat;
                pak.GPSData.Longitude = point.Lon;
                pak.GPSData.Speed = point.speed;
            }
            tp = pak;
            geoPoint = new GeoPoint(point.Lon, point.Lat);
        }

        internal override string getHint()
        {
            return tp.Time.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");
        }

        internal override TreeNode getTreeNode()
        {
            TreeNode TN = new TreeNode("Точка: " + tp.Time.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss"), 16, 16);
            TN.ImageKey = "track.png";
            TN.SelectedImageKey = "track.png";
            TN.Nodes.Add("", "Скорость: " + tp.GPSData.Speed.ToString("0") + " км/ч", "speed.png", "speed.png");
            TN.Nodes.Add("", "Спутники: " + tp.GPSData.TrackedSatellites, "satellite.png", "satellite.png");
            string s = TotalDistance > 1000 ? (TotalDistance / 1000).ToString("0.#") + " км." : TotalDistance.ToString("0") + " м.";
            TN.Nodes.Add("", "Пробег: " + s, "ruler.png", "ruler.png");
            if (canva != null && car != null && obj.Status != fmPriorityEnum.P_Normal)
            {
                string alarm = canva.goAlarmInfo(car.obj.Uid, obj);
                if (alarm != "") TN.Nodes.Add("", alarm, "alert.png", "alert.png");
            }
            return TN;
        }
    }

    /// <summary>
    /// A run of consecutive slow points of one track, from time A to time B.
    /// </summary>
    class gnStopUnit
    {
        internal DateTime A;
        internal DateTime B;
        internal List<TrackPoint> StopPoints = new List<TrackPoint>();

        /// <summary>
        /// A stop longer than 3 minutes is parking.
        /// </summary>
        internal bool isParking()
        {
            return (B - A).TotalMinutes > 3;
        }

        internal TreeNode getTreeNode()
        {
            TreeNode TN;
            if (isParking())
                TN = new TreeNode("Стоянка: " + (B - A).ToString());
            else
                TN = new TreeNode("Кратковременная остановка");
            TN.ImageKey = "parking.png";
            TN.SelectedImageKey = "parking.png";
            TN.Nodes.Add("", "С " + A.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss"), "date_time.png", "date_time.png");
            TN.Nodes.Add("", "По " + B.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss"), "date_next.png", "date_next.png");
            return TN;
        }
    }
}
