/*
 * Holds report results as plain field-only records: graph points and series, fuel events, per-day
 * distance and fuel, counters, parkings, overview totals, zone and task visits, shifts, user
 * objects, alarm groups and RFID readings. Report code fills them and the forms read them. Every
 * field has an initializer, so a record that is never filled still reads as zero, empty text,
 * DateTime.MinValue or a zero TimeSpan. The only exceptions are the class-typed fields left null,
 * X in a graph point and the enum in the zone record. Several records nest others, so everything
 * they reference must also be serializable.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FM_Library
{
    // Report data classes filled by fmReportsClass*, fmClient* and fmEMailReport and read by the
    // report forms. Like the classes in fmclasses.cs they are [Serializable] with public fields,
    // because they travel to the client over Remoting.

    [Serializable]
    public class fmGraphPointClass
    {
        /// <summary>
        /// X is a DateTime, a distance in km (double) or an engine time (TimeSpan), depending on
        /// the graph it belongs to.
        /// </summary>
        public object X;
        /// <summary>
        /// Y2, Y3 and Y4 hold extra series for the same X; the two-argument constructor sets only X
        /// and Y, so these stay 0 unless assigned.
        /// </summary>
        public double Y = 0;
        public double Y2 = 0;
        public double Y3 = 0;
        public double Y4 = 0;

        /// <summary>
        /// Leaves X null and every Y at 0, so a reader that draws a point from this constructor
        /// must check X first.
        /// </summary>
        public fmGraphPointClass()
        {
        }

        /// <summary>
        /// X must be a serializable value such as DateTime, double or TimeSpan, or the point cannot
        /// be serialized with the rest of the record.
        /// </summary>
        public fmGraphPointClass(object x, double y)
        {
            X = x;
            Y = y;
        }
    }

    [Serializable]
    public class fmGraphInfoClass
    {
        // The lists start empty: callers add points to a new instance without creating them.
        public List<fmGraphPointClass> normListPoint = new List<fmGraphPointClass>();
        public List<fmGraphPointClass> distListPoint = new List<fmGraphPointClass>();
        public List<fmGraphPointClass> motoListPoint = new List<fmGraphPointClass>();
    }

    [Serializable]
    public class fmElectroIdent
    {
        public int identType = 0;
        public string val = "";
    }

    [Serializable]
    public class fmFuelingInfoClass
    {
        public DateTime Time = DateTime.MinValue;
        public DateTime StartTime = DateTime.MinValue;
        public DateTime StopTime = DateTime.MinValue;
        /// <summary>
        /// afterFuel - beforeFuel: positive for a refuelling, negative for a drain.
        /// </summary>
        public double Value = 0;
        /// <summary>
        /// With beforeFuel 20 and afterFuel 65, Value is 45; with the two swapped it is -45.
        /// Nothing in this class computes it, so the filler must keep the three fields in step.
        /// </summary>
        public double beforeFuel = 0;
        public double afterFuel = 0;
        public double Lat = 0;
        public double Lon = 0;
        public string Address = "";
        public string sensorName = "";
    }

    [Serializable]
    public class fmFuelingDayReportClass
    {
        public List<fmFuelingInfoClass> Fuelings = new List<fmFuelingInfoClass>();
    }

    [Serializable]
    public class DistanceDayReportClass
    {
        public DateTime Day = DateTime.MinValue;
        /// <summary>
        /// Metres.
        /// </summary>
        public double Distance = 0;
        /// <summary>
        /// AvgSpeed is set by the constructor, but maxSpeed keeps its 0 until the filler assigns
        /// it.
        /// </summary>
        public double AvgSpeed = 0;
        public double maxSpeed = 0;
        public DateTime StartRunTime = DateTime.MinValue;
        public DateTime StopRunTime = DateTime.MinValue;
        public TimeSpan RunTime = new TimeSpan();
        public TimeSpan MotoHours = new TimeSpan();
        public TimeSpan ParkingTime = new TimeSpan();
        public double Fuel = 0;
        public double NormFuel = 0;
        public double DistFuel = 0;
        public double counterFuel = 0;
        public double CANFuel = 0;
        public double StartCANFuel = 0;
        public double EndCANFuel = 0;
        public double DUTRS232 = 0;
        public double StartRSFuel = 0;
        public double EndRSFuel = 0;
        public double zaprRS = 0;
        public double slivRS = 0;
        // Keyed by sensor id (graphInfo also by the fixed keys 50, 60 and 70).
        public Hashtable Fuels = new Hashtable();
        /// <summary>
        /// Hashtable values are plain objects, so readers must cast them. Reading a key that was
        /// never added gives null rather than 0.
        /// </summary>
        public Hashtable StartFuels = new Hashtable();
        public Hashtable EndFuels = new Hashtable();
        public Hashtable zaprs = new Hashtable();
        public Hashtable slivs = new Hashtable();
        public Hashtable graphInfo = new Hashtable();

        /// <summary>
        /// This is the only constructor, so every instance is created with a day, a distance and an
        /// average speed. Distance is in metres here, while OverviewReportClass uses kilometres, so
        /// 12500 here corresponds to 12.5 there.
        /// </summary>
        public DistanceDayReportClass(DateTime day, double dist, double speed)
        {
            Day = day;
            Distance = dist;
            AvgSpeed = speed;
        }
    }

    [Serializable]
    public class fmFullFuelDayReportClass
    {
        public DateTime Day = DateTime.MinValue;
        public double Distance = 0;
        public TimeSpan RunTime = new TimeSpan();
        public TimeSpan MotoResursTime = new TimeSpan();
        public TimeSpan HolostMotoTime = new TimeSpan();
        public double realHolostHodFuel = 0;
        public double CounterHolostHodFuel = 0;
        public double counterFuel = 0;
        public double CANFuel = 0;
        public double StartCANFuel = 0;
        public double EndCANFuel = 0;
        public double DUTRS232 = 0;
        public double StartRSFuel = 0;
        public double EndRSFuel = 0;
        public double NormFuel = 0;
        public double DistFuel = 0;
        // Keyed by sensor id (graphInfo also by the fixed keys 50, 60 and 70).
        public Hashtable Fuels = new Hashtable();
        public Hashtable StartFuels = new Hashtable();
        public Hashtable EndFuels = new Hashtable();
        /// <summary>
        /// In this class fuelings is a Hashtable, not the List of fmFuelingInfoClass used by
        /// fmFuelingDayReportClass, so readers must cast each entry.
        /// </summary>
        public Hashtable fuelings = new Hashtable();
        public Hashtable graphInfo = new Hashtable();
    }

    [Serializable]
    public class CounterDayReportClass
    {
        public DateTime Day = DateTime.MinValue;
        /// <summary>
        /// Holds four fixed counter slots; an id left at 0 marks a slot the filler did not assign.
        /// </summary>
        public long Counter1Id = 0;
        public long Counter2Id = 0;
        public long Counter3Id = 0;
        public long Counter4Id = 0;
        public double Counter1Value = 0;
        public double Counter2Value = 0;
        public double Counter3Value = 0;
        public double Counter4Value = 0;
        /// <summary>
        /// The start and end readings are stored apart from the CounterNValue fields, and nothing
        /// here derives one from the others.
        /// </summary>
        public double StartCounter1Value = 0;
        public double StartCounter2Value = 0;
        public double StartCounter3Value = 0;
        public double StartCounter4Value = 0;
        public double EndCounter1Value = 0;
        public double EndCounter2Value = 0;
        public double EndCounter3Value = 0;
        public double EndCounter4Value = 0;
        /// <summary>
        /// Starts null, unlike the lists inside fmGraphInfoClass, so a reader must check it before
        /// touching Graph.normListPoint and the other lists.
        /// </summary>
        public fmGraphInfoClass Graph = null;
    }

    [Serializable]
    public class fmParkingDayReportClass
    {
        public DateTime Day = DateTime.MinValue;
        public fmParkingClass Parkings = null;

        /// <summary>
        /// Stores the parkings reference exactly as passed, including null, so a reader must check
        /// Parkings before using it.
        /// </summary>
        public fmParkingDayReportClass(DateTime day, fmParkingClass parkings)
        {
            Day = day;
            Parkings = parkings;
        }
    }

    [Serializable]
    public class OverviewReportClass
    {
        /// <summary>
        /// Kilometres.
        /// </summary>
        public double Distance = 0;
        public double maxSpeed = 0;
        public double AvgSpeed = 0;
        public TimeSpan RunTime = new TimeSpan();
        public TimeSpan MotoHours = new TimeSpan();
        /// <summary>
        /// dopDeviceTime below is a double in hours, whereas fmZonesAndCPReportInfo keeps
        /// dopDeviceHours as a TimeSpan. A value of 1.5 here matches 01:30:00 there.
        /// </summary>
        public TimeSpan ParkingTime = new TimeSpan();
        /// <summary>
        /// Hours.
        /// </summary>
        public double dopDeviceTime = 0;
        public double Fuel = 0;
        public double startFuel = 0;
        public double stopFuel = 0;
        public double Zapravki = 0;
        public double Sliv = 0;
        public double NormFuel = 0;
        public double DistFuel = 0;
    }

    [Serializable]
    public class fmZonesAndCPReportInfo
    {
        public long Uid = 0;
        public string Name = "";
        public long ObjUid = 0;
        public long zone_uid = 0;
        /// <summary>
        /// Has no initializer, so until it is set it holds the enum's zero value.
        /// </summary>
        public fmAlarmFeatureEnum type;
        public DateTime begin = DateTime.MinValue;
        public DateTime end = DateTime.MinValue;
        /// <summary>
        /// Kilometres.
        /// </summary>
        public double dist = 0;
        public double fuel = 0;
        public TimeSpan motohours = new TimeSpan();
        /// <summary>
        /// Both durations start as a zero TimeSpan; a zone record whose times were never filled
        /// therefore shows 00:00:00, not an empty value.
        /// </summary>
        public TimeSpan dopDeviceHours = new TimeSpan();
        public string text = "";
    }

    [Serializable]
    public class fmTaskWayReportInfo
    {
        public long taskUid = 0;
        public string taskName = "";
        public DateTime taskStart = DateTime.MinValue;
        public DateTime taskStop = DateTime.MinValue;
        public long objUid = 0;
        public DateTime realStart = DateTime.MinValue;
        public DateTime realStop = DateTime.MinValue;
        public double dist = 0;
        public double planDist = 0;
        public double fuel = 0;
        public TimeSpan motoHours = new TimeSpan();
        public TimeSpan runTime = new TimeSpan();
        public TimeSpan parkTime = new TimeSpan();
        /// <summary>
        /// numAlarms is a separate count, and nothing in this class keeps it equal to alarms.Count.
        /// </summary>
        public int numAlarms = 0;
        public int numSensorAction = 0;
        public int countVisitPoligon = 0;
        public int countVisitBase = 0;
        /// <summary>
        /// The lists start empty. fmAlarms and fmTaskWayPointsInfo items must be serializable for
        /// this record to be sent.
        /// </summary>
        public List<fmAlarms> alarms = new List<fmAlarms>();
        public List<fmTaskWayPointsInfo> visitedPoints = new List<fmTaskWayPointsInfo>();
    }

    [Serializable]
    public class fmShiftReportInfo
    {
        public string shiftName = "";
        public double dist = 0;
        public DateTime startRunTime = DateTime.MinValue;
        public DateTime stopRunTime = DateTime.MinValue;
        public TimeSpan park_time = new TimeSpan();
        public TimeSpan run_time = new TimeSpan();
        public TimeSpan motohours = new TimeSpan();
        public double fuel = 0;
        public double start_fuel = 0;
        public double stop_fuel = 0;
        public double zapr = 0;
        public double sliv = 0;
        /// <summary>
        /// Hours.
        /// </summary>
        public double dopDevice_time = 0;
    }

    [Serializable]
    public class fmShiftDaysReportInfo
    {
        /// <summary>
        /// Repeats the fmShiftReportInfo totals and adds the day and object, so one record can
        /// describe a whole day.
        /// </summary>
        public DateTime day = DateTime.MinValue;
        public long objUid = 0;
        public string shiftName = "";
        public double dist = 0;
        public DateTime startRunTime = DateTime.MinValue;
        public DateTime stopRunTime = DateTime.MinValue;
        public TimeSpan park_time = new TimeSpan();
        public TimeSpan run_time = new TimeSpan();
        public TimeSpan motohours = new TimeSpan();
        public double fuel = 0;
        public double start_fuel = 0;
        public double stop_fuel = 0;
        public double zapr = 0;
        public double sliv = 0;
        /// <summary>
        /// Hours.
        /// </summary>
        public double dopDevice_time = 0;
        public List<fmParkingInfoClass> Parking = new List<fmParkingInfoClass>();
        /// <summary>
        /// Nests one fmShiftReportInfo per shift; both lists start empty, so a day without shifts
        /// or parkings still has non-null lists.
        /// </summary>
        public List<fmShiftReportInfo> shifts = new List<fmShiftReportInfo>();
    }

    [Serializable]
    public class fmUserObjectReportInfo
    {
        public long objUid = 0;
        public string objName = "";
        public long pointUid = 0;
        public string pointName = "";
        /// <summary>
        /// inTime and outTime stay at DateTime.MinValue until filled, so a visit with no recorded
        /// exit keeps outTime at that value.
        /// </summary>
        public DateTime inTime = DateTime.MinValue;
        public DateTime outTime = DateTime.MinValue;
        public int numSensorAction = 0;
    }

    [Serializable]
    public class fmCerberGroupsReportInfo
    {
        public string ObjectName = "";
        public string ZoneName = "";
        public string OperatorName = "";
        public string GroupName = "";
        public string address = "";
        public double lat = 0;
        public double lon = 0;
        /// <summary>
        /// startAlarm and arriveGroup start at DateTime.MinValue, so subtracting them before both
        /// are set gives zero or a meaningless span.
        /// </summary>
        public DateTime startAlarm = DateTime.MinValue;
        public DateTime arriveGroup = DateTime.MinValue;
    }

    [Serializable]
    public class fmRFIDReportInfo
    {
        public long sensorId = 0;
        public string sensorName = "";
        public DateTime start_time = DateTime.MinValue;
        public DateTime stop_time = DateTime.MinValue;
        /// <summary>
        /// start_val and stop_val are stored next to value, but this class does not compute value
        /// from them.
        /// </summary>
        public double start_val = 0;
        public double stop_val = 0;
        public double value = 0;
        public double lat = 0;
        public double lon = 0;
        public string address = "";
        /// <summary>
        /// rfid holds the numeric tag and rfid_name its text; both keep 0 and "" when no tag was
        /// read.
        /// </summary>
        public long rfid = 0;
        public string rfid_name = "";
    }
}
