using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FM_Library;
using LanviNo;

namespace GMO
{
    /// <summary>
    /// A monitored object on the map with its loaded track. TrackList is in time order; CurrentPoint
    /// is the player's position in it.
    /// </summary>
    class Car : mapObject
    {
        internal fmObject obj;
        internal List<TrackPoint> TrackList = new List<TrackPoint>();
        internal int CurrentPoint = 0;
        internal Color RouteColor = Color.Blue;
        /// <summary>
        /// Time of the first and the last track point.
        /// </summary>
        internal DateTime Time1 = DateTime.MinValue;
        internal DateTime Time2 = DateTime.MinValue;
        internal RouteMeter Tm = new RouteMeter();
        /// <summary>
        /// First and last track points, which get the start and end tags.
        /// </summary>
        internal TrackPoint Aend = null;
        internal TrackPoint Zend = null;
        internal double TotalDistance = 0;
        internal bool isRoute = false;

        /// <summary>
        /// Switch for the distance plate drawn at the end of the track.
        /// </summary>
        internal class RouteMeter
        {
            internal bool isUse = true;
        }

        /// <summary>
        /// Appends a point to the track: links it to the previous point, adds the distance and
        /// groups slow points into stops. A run of points slower than correctSpeed shares one stop;
        /// a stop of more than 3 minutes is parking.
        /// </summary>
        internal void AddTrackPoint(TrackPoint tp)
        {
            TrackPoint last = null;
            if (TrackList.Count > 0) last = TrackList[TrackList.Count - 1];
            tp.car = this;
            tp.fromTrackPoint = last;
            if (last != null)
            {
                tp.distance = new CountDistanceClass().Distance(tp.obj.Lat, tp.obj.Lon, last.obj.Lat, last.obj.Lon, 0, 0);
                tp.TotalDistance = last.TotalDistance + tp.distance;
            }
            else tp.TotalDistance = 0;

            if (tp.tp.GPSData.Speed < obj.correctSpeed)
            {
                if (last != null && last.tp.GPSData.Speed < obj.correctSpeed && last.StopUnit != null)
                {
                    tp.StopUnit = last.StopUnit;
                    tp.StopUnit.StopPoints.Add(tp);
                    tp.StopUnit.B = tp.tp.Time;
                }
                else
                {
                    tp.StopUnit = new gnStopUnit();
                    tp.StopUnit.A = tp.tp.Time;
                    tp.StopUnit.B = tp.tp.Time;
                    tp.StopUnit.StopPoints.Add(tp);
                }
            }
            TrackList.Add(tp);
            TotalDistance = tp.TotalDistance;
            if (TrackList.Count == 1) { Aend = tp; Time1 = tp.tp.Time; }
            Zend = tp;
            Time2 = tp.tp.Time;
        }

        internal override string getHint()
        {
            return obj.Name;
        }

        internal override TreeNode getTreeNode()
        {
            TreeNode TN = new TreeNode("Объект: " + obj.Name);
            TN.Tag = obj.Uid;
            TN.ImageKey = StatusImage(obj.Status);
            TN.SelectedImageKey = TN.ImageKey;
            TN.Nodes.Add("", "Время: " + obj.LastActionTime.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss"), "xclock.png", "xclock.png");
            string addr = canva == null ? "" : canva.goAddress(obj.Lon, obj.Lat);
            if (addr != "") TN.Nodes.Add("", "Адрес: " + addr, "home.png", "home.png");
            if (TrackList.Count > 0)
            {
                string s = TotalDistance > 1000 ? (TotalDistance / 1000).ToString("0.#") + " км." : TotalDistance.ToString("0") + " м.";
                TN.Nodes.Add("", "Пробег по маршруту: " + s, "ruler.png", "ruler.png");
            }
            return TN;
        }

        /// <summary>
        /// Hint icon for a priority, in the colours the layer draws it with.
        /// </summary>
        internal static string StatusImage(fmPriorityEnum status)
        {
            switch (status)
            {
                case fmPriorityEnum.P_Critical: return "alarm.png";
                case fmPriorityEnum.P_Serious: return "orange.png";
                case fmPriorityEnum.P_UnSerious: return "yellow.png";
                case fmPriorityEnum.P_Information: return "blue.png";
                case fmPriorityEnum.P_NotConnect: return "no_signal.png";
                default: return "norm.png";
            }
        }
    }
}
