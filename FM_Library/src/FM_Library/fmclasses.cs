/*
 * Holds serializable records that carry report data: disconnects, routes and route points, driver
 * identifications, fuel per sensor and day, work and agro zones, device status and breaks, and
 * temperature alarms. Several types nest others through public lists, so one top-level object owns
 * a tree of per-item and per-day records. Only fmFuelObjectInfo and fmObjWorkTimeInfo contain
 * logic. Each keeps a list keyed by an id, with an add that replaces the entry that has the same
 * id and a get that falls back to a new empty instance. Many DateTime fields start at
 * DateTime.MinValue until they are filled.
 */
using System;
using System.Collections.Generic;

namespace FM_Library
{
    [Serializable]
    public class fmDisconnectInfoClass
    {
        public long objUid = 0;
        public string objName = "";
        public DateTime startTime = DateTime.MinValue;
        public DateTime stopTime = DateTime.MinValue;
        public string text = "";
        public int couseCode = 0;
    }
    [Serializable]
    public class fmRouteReportInfo
    {
        public long objId=0;
        public long routeId=0;
        public string routeName="";
        public string objName="";
        /// <summary>
        /// Every other numeric field here starts at 0, but routeMinDiff starts at 2, so an instance
        /// that never sets it still carries 2.
        /// </summary>
        public int routeMinDiff = 2;
        public DateTime begTime=DateTime.MinValue;
        public DateTime endTime=DateTime.MinValue;
        public DateTime planBegTime=DateTime.MinValue;
        public DateTime planEndTime=DateTime.MinValue;
        public DateTime arriveInFirstPointTime = DateTime.MinValue;
        public double dist=0;
        public double fuel=0;
        public string direction="";
        /// <summary>
        /// alarms and visitedPoints are separate empty lists for each instance, so callers can Add
        /// to them without a null check.
        /// </summary>
        public List<fmAlarms> alarms=new List<fmAlarms>();
        public List<fmAlarms> visitedPoints = new List<fmAlarms>();
        public int normRate = 0;
        public string carrier_name = "";
        public DateTime podacha=DateTime.MinValue;
        public DateTime plan_podacha=DateTime.MinValue;
        public int opozdMinutes=0;
    }
    [Serializable]
    public class fmRoutePointInfo
    {
        public long objUid;
        public long routeId;
        /// <summary>
        /// userObj has no initializer and stays null until assigned, unlike the string fields,
        /// which start empty.
        /// </summary>
        public UserObjectClass userObj;
        public string objName = "";
        public string gosNum = "";
        public string carrierName = "";
        public string routeName = "";
        public string pointName = "";
        public DateTime visitTime = DateTime.MinValue;
        public string direct = "";
    }
    [Serializable]
    public class fmSourceforRoutePointReport
    {
        public long routeId;
        /// <summary>
        /// points and backPoints are created empty per instance, so a source with only one side
        /// filled still has an empty list on the other.
        /// </summary>
        public List<UserObjectClass> points = new List<UserObjectClass>();
        public string direction = "";
        public List<UserObjectClass> backPoints = new List<UserObjectClass>();
        public string backDirection = "";
    }
    [Serializable]
    public class fmDriverRouteIdentInfo
    {
        public long uid = 0;
        public string name = "";
        public string prof = "";
        public long rfid = 0;
        public List<fmDriverRouteRouteInfo> routes = new List<fmDriverRouteRouteInfo>();
        public List<fmDriverRouteRfidInfo> outIdents = new List<fmDriverRouteRfidInfo>();
        /// <summary>
        /// [NonSerialized] keeps listRouteIdent out of formatter-based serialization. Field
        /// initializers do not run on such deserialization, so a deserialized copy has null here
        /// rather than an empty list.
        /// </summary>
        [NonSerialized]
        public List<fmDriverReportInfo> listRouteIdent = new List<fmDriverReportInfo>();
    }
    [Serializable]
    public class fmDriverRouteRouteInfo
    {
        public string name = "";
        public DateTime start = DateTime.MinValue;
        public DateTime stop = DateTime.MinValue;
        public DateTime plan_start = DateTime.MinValue;
        public DateTime plan_stop = DateTime.MinValue;
        public DateTime podacha = DateTime.MinValue;
        public DateTime plan_podacha = DateTime.MinValue;
        public int lateTime = 0;
        public string direct = "";
        public long objUid = 0;
        public List<fmDriverRouteRfidInfo> idents = new List<fmDriverRouteRfidInfo>();
        public int ohranPeriodMinutes = 0;
    }
    [Serializable]
    public class fmDriverRouteRfidInfo
    {
        public DateTime time = DateTime.MinValue;
        public DateTime start_plan_time = DateTime.MinValue;
        public DateTime stop_plan_time = DateTime.MinValue;
        public string address = "";
        public long objUid = 0; 
        public string objName = ""; 
        public long usObjUid = 0; 
        public string usObjName = ""; 
    }
    [Serializable]
    public class fmKzClass
    {
        /// <summary>
        /// No field here has an initializer, so the strings are null and the numbers are 0 on a new
        /// instance.
        /// </summary>
        public string model;
        public string stateNumber;
        public double mileage;
        public string rateDebitGsm;
        public double issuedGsm;
        public double debit;
        public double loadGsm;
        public double rateGsm;
        public int numberFlights;
        public double volumeSmug;
        public string saveingOverruns;
    }
    [Serializable]
    public class fmFuelDayInfo
    {
        public DateTime date;
        public TimeSpan run_time = new TimeSpan();
        public TimeSpan park_time = new TimeSpan();
        public TimeSpan holostMotoTime = new TimeSpan();
        public TimeSpan motoTime = new TimeSpan();
        public double fuel;
        public double start_fuel;
        public double stop_fuel;
        public double zapr;
        public double sliv;
        public double dist;
        public double norm_fuel;
        public double dist_fuel;
        public double holhod_fuel;
    }
    [Serializable]
    public class fmFuelSensorInfo
    {
        public int sensorId;
        public string sensorName;
        public fmSensorTypeEnum sensType = fmSensorTypeEnum.ST_Fuel;
        public List<fmFuelDayInfo> days = new List<fmFuelDayInfo>();

        /// <summary>
        /// The graph byte arrays and graphInfo stay null until set, so readers must check for null
        /// before using them.
        /// </summary>
        public byte[] graph_time = null;
        public byte[] graph_dist = null;
        public byte[] graph_moto = null;
        public fmGraphInfoClass graphInfo = null;
        /// <summary>
        /// fuelings is created eagerly, so it is never null on a freshly constructed instance,
        /// unlike graphInfo.
        /// </summary>
        public fmFuelingDayReportClass fuelings = new fmFuelingDayReportClass();
        public double totalNormFuel = 0;
    }
    [Serializable]
    public class fmFuelObjectInfo
    {
        public long objUid;
        public string objName;
        public List<fmFuelSensorInfo> sensorsInfo = new List<fmFuelSensorInfo>();
        /// <summary>
        /// Upserts by sensorId with a linear scan. The first entry that has the same id is replaced
        /// in place and keeps its position. Otherwise inf is appended. Example: with ids [3, 5],
        /// adding id 5 gives [3, 5'], and adding id 7 gives [3, 5, 7].
        /// </summary>
        public void addSensorInfo(fmFuelSensorInfo inf)
        {
            // find records whether a replacement happened, so the append after the loop runs only
            // for a new id.
            bool find = false;
            for (int i = 0; i < sensorsInfo.Count; i++)
            {
                if (sensorsInfo[i].sensorId == inf.sensorId)
                {
                    // The whole object is swapped rather than merged. Days and fuelings held by
                    // the old entry are dropped, and any later duplicate of the same id is left
                    // untouched.
                    sensorsInfo[i] = inf;
                    find = true;
                    break;
                }
            }
            // If inf is null, it is appended to an empty list. Once any entry exists, reading
            // inf.sensorId in the loop throws NullReferenceException.
            if (!find) sensorsInfo.Add(inf);
        }
        /// <summary>
        /// Returns the first entry whose sensorId matches, or a fresh default instance when none
        /// matches, so the result is never null. The fallback is not added to sensorsInfo, so
        /// changes made to it are not stored.
        /// </summary>
        public fmFuelSensorInfo getSensorInfo(int sensorId)
        {
            // The default is built before the search, so every call allocates one even when a
            // match is found. Its sensorId is 0, so callers cannot tell a miss from a stored
            // sensor 0 by id alone.
            fmFuelSensorInfo f = new fmFuelSensorInfo();
            for (int i = 0; i < sensorsInfo.Count; i++)
            {
                if (sensorsInfo[i].sensorId == sensorId)
                {
                    f = sensorsInfo[i];
                    break;
                }
            }
            return f;
        }
    }
    [Serializable]
    public class fmObjWorkZonesInfo
    {
        public long zoneId = 0;
        public string zoneName = "";
        public double workFuel = 0;
        public double restFuel = 0;
        public double workDist = 0;
        public double restDist = 0;
        public TimeSpan workTime = new TimeSpan();
        public TimeSpan restTime = new TimeSpan();
    }
    [Serializable]
    public class fmObjWorkTimeInfo
    {
        public long objId = 0;
        public string objName = "";
        public string workTime = "";
        public double workFuel = 0;
        public double restFuel = 0;
        public double workDist = 0;
        public double restDist = 0;
        public TimeSpan workRun = new TimeSpan();
        public TimeSpan restRun = new TimeSpan();
        public TimeSpan workPark = new TimeSpan();
        public TimeSpan restPark = new TimeSpan();
        public TimeSpan workMoto = new TimeSpan();
        public TimeSpan restMoto = new TimeSpan();
        public List<fmObjWorkZonesInfo> zonesInfo = new List<fmObjWorkZonesInfo>();
        public DateTime day = DateTime.MinValue;
        /// <summary>
        /// Works the same way as getSensorInfo, matching on zoneId. Example: with zones [10, 20],
        /// getZoneInfo(20) returns the stored object, and getZoneInfo(30) returns a new detached
        /// instance with zeroed totals and an empty name.
        /// </summary>
        public fmObjWorkZonesInfo getZoneInfo(long zoneUid)
        {
            // The fallback starts with all fuel, distance and time totals at zero, so summing
            // results over missing zones adds nothing.
            fmObjWorkZonesInfo f = new fmObjWorkZonesInfo();
            for (int i = 0; i < zonesInfo.Count; i++)
            {
                if (zonesInfo[i].zoneId == zoneUid)
                {
                    f = zonesInfo[i];
                    break;
                }
            }
            return f;
        }
        /// <summary>
        /// Replaces the first zone that has the same zoneId, or appends the zone if none does. As
        /// with sensors, a replacement discards the old object's totals instead of adding them
        /// together.
        /// </summary>
        public void addZoneInfo(fmObjWorkZonesInfo inf)
        {
            bool find = false;
            for (int i = 0; i < zonesInfo.Count; i++)
            {
                if (zonesInfo[i].zoneId == inf.zoneId)
                {
                    // Assigning by index keeps the zone's position in the list, so the order stays
                    // the order of first insertion.
                    zonesInfo[i] = inf;
                    find = true;
                    break;
                }
            }
            if (!find) zonesInfo.Add(inf);
        }
    }
    [Serializable]
    public class fmObjAgroZoneInfo
    {
        public long objId;
        public string objName;
        public List<fmObjAgroDayInfo> daysInfo = new List<fmObjAgroDayInfo>();
    }
    [Serializable]
    public class fmObjAgroDayInfo
    {
        public double fuel;
        public double runFuel;
        public double runDist;
        public double workFuel;
        public double workDist;
        public DateTime day = DateTime.MinValue;
        public TimeSpan motoHours = new TimeSpan();
        public TimeSpan runHours = new TimeSpan();
        public TimeSpan workHours = new TimeSpan();
        /// <summary>
        /// tile starts null, while both zone lists start empty, so only tile needs a null check
        /// before use.
        /// </summary>
        public fmAgroTailClass tile = null;
        public List<fmZoneAgroDayInfo> zonesInfo = new List<fmZoneAgroDayInfo>();
        public List<fmOutZoneAgroWorkInfo> workOutZones = new List<fmOutZoneAgroWorkInfo>();
    }
    [Serializable]
    public class fmZoneAgroDayInfo
    {
        public long id = 0;
        public string name;
        public TimeSpan time = new TimeSpan();
        public double fuel;
        public double dist;
        public string cultureName;
    }
    [Serializable]
    public class fmOutZoneAgroWorkInfo
    {
        public double fuel;
        public double dist;
        public DateTime start = DateTime.MinValue;
        public DateTime stop = DateTime.MinValue;
        public TimeSpan runTime = new TimeSpan();
    }
    [Serializable]
    public class fmDriverReportInfo
    {
        public long rfid;
        public string rfidName="";
        public long objUid;
        public DateTime time=DateTime.MinValue;
        public string addr="";
        public string objName="";
        public double lat = 0;
        public double lon = 0;
    }
    [Serializable]
    public class fmDeviceStatusReportInfo
    {
        public long objId;
        public long groupId;
        public string objName = "";
        public string groupName = "";
        /// <summary>
        /// lastPaket stays DateTime.MinValue until it is set, which is earlier than any real
        /// timestamp in comparisons.
        /// </summary>
        public DateTime lastPaket = DateTime.MinValue;
        public string imei="";
    }
    [Serializable]
    public class fmDeviceBreaksInfo
    {
        public long objUid;
        public string objName;
        public string breakReason;
        public DateTime start = DateTime.MinValue;
        public DateTime stop = DateTime.MinValue;
    }
    [Serializable]
    public class fmTermoDayReportSensorInfo
    {
        public long objUid;
        public string objName;
        public long sensorUid;
        public string sensorName;
        public double min_temp;
        public double max_temp;
        public double avg_temp;
        public DateTime time=DateTime.MinValue;
        /// <summary>
        /// alarms starts as an empty list on each instance, so a sensor with no alarms is reported
        /// with a count of 0 rather than null.
        /// </summary>
        public List<fmTermoAlarmInfo> alarms=new List<fmTermoAlarmInfo>();
    }
    [Serializable]
    public class fmTermoAlarmInfo
    {
        public long sensorUid;
        public DateTime start = DateTime.MinValue;
        public DateTime stop = DateTime.MinValue;
        public double start_temp;
        public double stop_temp;
        public string address;
    }
}
