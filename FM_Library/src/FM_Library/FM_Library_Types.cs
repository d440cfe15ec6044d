using System;

namespace FM_Library
{
    /// <summary>
    /// Таблица BlackBoxRegionType
    /// </summary>
    public enum RegionType:int
    {
        RT_none = 0,
        RT_Oblast = 1,
        RT_gorod = 2
    }

    /// <summary>
    /// Тип пользовательских объектов
    /// </summary>
    [Serializable]
    public enum UserObjectType : int
    {
        UO_Unknown = 0,
        UO_Point = 1,
        UO_Line = 2,
        UO_Polygon = 3
    }

    /// <summary>
    /// Признак причины, по которой координаты не привязаны к пути
    /// </summary>
    [Serializable]
    public enum fmBindReasonsEnum : int
    {
        /// <summary>
        /// Некоректные GPS данные
        /// </summary>
        BR_InvalidGPS = 0,

        /// <summary>
        /// Колебания в рамках точности GPS
        /// </summary>
        BR_GPSFluctuation = 1,

        /// <summary>
        /// Движение по графику (для маршрутных листов)
        /// </summary>
        BR_Graph = 2,

        /// <summary>
        /// Координаты не привязаны
        /// </summary>
        BR_NoBind = 3
    }

    /// <summary>
    /// Строка с описанием тревоги
    /// </summary>
    [Serializable]
    public enum fmAlarmFeatureEnum:int
    {
        AF_Unknown = 0,
        AF_AllowZone = 1,
        AF_ForbiddenZone = 2,
        AF_Track = 3,
        AF_CheckZone = 4,
        AF_CheckPoint = 5,
        AF_MultZone = 6
    }

    /// <summary>
    /// Признак тревоги
    /// </summary>
    [Serializable]
    public enum fmAlarmTypeEnum:int
    {
        /// <summary>
        /// These values are stored as the flag column of fm_alarms, so existing numbers must not
        /// change.
        /// </summary>
        AT_AlarmZone = 0,
        AT_ForbiddenZone = 1,
        AT_Trace = 2,
        AT_Graphic = 3,
        AT_Sensor = 4,
        AT_Command = 5,
        /// <summary>
        /// Check-point alarms are all stored as AT_CheckPoint; AT_AlarmCheckPoint and
        /// AT_CheckPointInfo are used as filter choices that select by alarm text.
        /// </summary>
        AT_CheckPoint = 6,
        AT_AlarmCheckPoint = 7,
        AT_CheckPointInfo = 8,
        AT_LostConnection = 9,
        AT_WayTask = 10,
        AT_WayTaskAlarm = 11,
        AT_WayTaskPointInfo = 12,
        AT_MultAlarmZone = 13,
        AT_RouteTask = 14,
        AT_RouteOrderAlarm = 15,
        AT_RouteVisitPoint = 16,
        AT_RouteTrackAlarm = 17,
        AT_RouteTimeAlarm = 18
    }

    /// <summary>
    /// Объект водитель
    /// </summary>
    [Serializable]
    public struct UserObjAndDriving
    {
        public UserObjectClass uoc;
        public int driving;
        public int timeStanding;
    }

    /// <summary>
    /// Тип САМ
    /// </summary>
    [Serializable]
    public enum fmCamType : int
    {
        /// <summary>
        /// Дистанционная
        /// </summary>
        D = 1,

        /// <summary>
        /// Предельная
        /// </summary>
        P = 2,

        /// <summary>
        /// Габаритная
        /// </summary>
        G = 3
    }

    /// <summary>
    /// Источник СМС
    /// </summary>
    [Serializable]
    public enum SMS_Source : int
    {
        MEMORY = 0,
        SIM = 1
    }

    [Serializable]
    public enum FileSizeEnum : int
    {
        Bytes = 0,
        KBytes = 1,
        MBytes = 2,
        GBytes = 3
    }

    [Serializable]
    public enum EndCheckPointTaskType : int
    {
        TT_BackToBegin = 0,
        TT_InLastPoint = 1,
        TT_OnTimer = 2
    }
}
