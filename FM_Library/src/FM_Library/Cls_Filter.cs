/*
 * Plain data holders for XML serialization: a filter object with identity fields and a list of
 * sensors, and a per-object list of parking intervals. Every class exposes only public fields and
 * a parameterless constructor, which is the shape XmlSerializer needs to read and write them.
 */
using System;
using System.Collections.Generic;

namespace FM_Library
{
    [Serializable()]
    [System.Xml.Serialization.XmlRoot()]
    public class fmFilterSensorClass
    {
        public long Uid;
        public int SensorId;
        public fmFilterSensorClass()
        {
        }

    }

    [Serializable()]
    [System.Xml.Serialization.XmlRoot()]
    public class fmFilterObjectClass
    {
        public string Name;
        public string IMEI;
        public long Uid;
        public string GroupName;
        /// <summary>
        /// The list is created at declaration, so a freshly constructed instance holds an empty
        /// list rather than null.
        /// </summary>
        public List<fmFilterSensorClass> Sensors = new List<fmFilterSensorClass>();

        public fmFilterObjectClass()
        {
        }
    }

    [Serializable()]
    [System.Xml.Serialization.XmlRoot()]
    public class fmParkingInfoClass
    {
        public DateTime StartTime;
        public DateTime StopTime;
        public string Address;
        public double lat;
        public double lon;
        public double Distance;
        public TimeSpan parkWithMoto;
        public TimeSpan parkWithoutMoto;

        public fmParkingInfoClass()
        {
        }
    }

    [Serializable()]
    [System.Xml.Serialization.XmlRoot()]
    public class fmParkingClass
    {
        public long ObjectId;
        public List<fmParkingInfoClass> Parking = new List<fmParkingInfoClass>();

        public fmParkingClass()
        {
        }
    }
}
