/*
 * Declares the library's serializable enumerations: login outcomes, command channels, report,
 * filter and e-mail settings, object, sensor and device classes, priorities and user-action kinds.
 * Each member has an explicit integer, and a cast or serialized value carries that integer.
 * Reordering lines therefore changes nothing, but renumbering a member changes what any stored or
 * transmitted number means. Several enums leave gaps or have no member at zero, which affects
 * casts and default values.
 */
using System;
                                                                                                                                                                
namespace FM_Library
{
    /// <summary>
    /// Типы результатов входа в систему
    /// </summary>
    [Serializable]    
    public enum fmConnectionStatusEnum
    {
        /// <summary>
        /// Zero is the default value of this enum, so an uninitialized status field reads as
        /// CS_AllOk rather than as a failure.
        /// </summary>
        CS_AllOk = 0,
        CS_BadLogin = 1,
        CS_BadPassword = 2,
        CS_UserBlocked = 3,
        CS_CanNotConnect = 4,
        CS_AlreadyConnected = 5,
        CS_HaspProtectClients = 6,
        CS_OldVersion = 7,
        CS_NotVendor = 8,
    }
    /// <summary>
    /// Канал передачи команды на объект
    /// </summary>
    [Serializable]
    public enum fmCommandChannelEnum
    {
        /// <summary>
        /// Only two channels are named. Casting any other integer gives an unnamed value for which
        /// Enum.IsDefined returns false.
        /// </summary>
        CC_GPRS = 0,
        CC_SMS = 1
    }
    /// <summary>
    /// Тип действия компоновочного датчика
    /// </summary>
    [Serializable]
    public enum fmCompositSensorActionTypeEnum
    {
        AT_EraseEvent = 0,
        AT_SendCommand = 1,
        AT_SendSMS = 2
    }
    /// <summary>
    /// Тип периода фильтрации отчёта
    /// </summary>
    [Serializable]
    public enum fmFilterPeriodEnum
    {
        /// <summary>
        /// FP_CurrentDay sits at zero, so an unset filter period means the current day. FP_Period
        /// at 6 is the only member not tied to a fixed calendar span.
        /// </summary>
        FP_CurrentDay = 0,
        FP_CurrentWeek = 1,
        FP_CurrentMonth = 2,
        FP_LastDay = 3,
        FP_LastWeek = 4,
        FP_LastMonth = 5,
        FP_Period = 6
    }
    /// <summary>
    /// Типы полей фильтрации
    /// </summary>
    [Serializable]
    public enum fmFilterFieldEnum
    {
        /// <summary>
        /// Values run without gaps from 0 to 25, so any field number in that range maps to exactly
        /// one member.
        /// </summary>
        FF_CountNum = 0,
        FF_ObjectName = 1,
        FF_SensorName = 2,
        FF_ObjectGroupName = 3,
        FF_StartDate = 4,
        FF_StopDate = 5,
        FF_Message = 6,
        FF_Distance = 7,
        FF_MaxSpeed = 8,
        FF_MinSpeed = 9,
        FF_AvgSpeed = 10,
        FF_Fuel = 11,
        FF_NormFuel = 12,
        FF_RunTime = 13,
        FF_ParkingTime = 14,
        FF_MotoHours = 15,
        FF_MaxDistance = 16,
        FF_Hours = 17,
        FF_MaxParamValue = 18,
        FF_MinParamValue = 19,
        FF_AvgParamValue = 20,
        FF_StartParamValue = 21,
        FF_StopParamValue = 22,
        FF_StartAddress = 23,
        FF_StopAddress = 24,
        FF_DistFuel = 25,
    }
    /// <summary>
    /// Тип объекта
    /// </summary>
    [Serializable]
    public enum fmObjectTypeEnum
    {
        /// <summary>
        /// OT_Reserved holds zero and is therefore the default for an unset object type.
        /// </summary>
        OT_Reserved = 0,
        OT_Car = 1,
        OT_Bus = 2,
        OT_BortTruck = 3,
        OT_TraktorTruck = 4,
        OT_AutoTruck = 5,
        OT_FurgonTruck = 6,
        OT_MedicalTruck = 7,
        OT_EvacuatTruck = 8,
        OT_SpecTruck = 9,
        OT_Ship = 10,
        OT_Stationary = 11,
        OT_Tracker = 12,
        OT_Gazel = 13,
        OT_Train = 14,
        OT_Combain = 15,
        OT_General = 16,
        /// <summary>
        /// Values 17 through 99 have no name. Casting 50, for example, yields a value outside every
        /// member, while 100 is defined and reads as OT_Unknown.
        /// </summary>
        OT_Unknown = 100
    }
    /// <summary>
    /// Типы отчетов
    /// </summary>
    [Serializable]
    public enum fmReportTypeEnum
    {
        /// <summary>
        /// These numbers match fmEMailReportType only for the first two members. RT_Moto is 2, but
        /// 2 there is ET_Fueling, and motor hours there is 4. Converting between the two enums by
        /// integer therefore picks the wrong report.
        /// </summary>
        RT_Fuel = 0,
        RT_Distance = 1,
        RT_Moto = 2
    }
    /// <summary>
    /// Период отправки отчёта на почту
    /// </summary>
    [Serializable]
    public enum fmEMailReportTime
    {
        /// <summary>
        /// ET_EveryDay is zero and thus the default sending period.
        /// </summary>
        ET_EveryDay = 0,
        ET_EveryWeek = 1,
        ET_EveryMonth = 2,
    }
    /// <summary>
    /// Типы отчетов
    /// </summary>
    [Serializable]
    public enum fmEMailReportType
    {
        ET_Fuel = 0,
        ET_Distance = 1,
        ET_Fueling = 2,
        ET_Parking = 3,
        ET_MotoHours = 4,
        ET_Counters = 5,
        ET_Overview = 6,
        ET_Master = 7,
        ET_Action = 8,
        ET_ZonesAndCP = 9,
        ET_CheckPoints = 10,
        ET_FullFuel = 11,
        ET_RFID = 12,
        ET_Shifts = 13,
        ET_Weights = 14,
        ET_WorkTime = 15,
        ET_AgroZones = 16,
        ET_DeviceStatus = 17
    }
    /// <summary>
    /// Типы объектов действий
    /// </summary>
    [Serializable]
    public enum fmUserActionObjectTypeEnum
    {
        /// <summary>
        /// No member uses zero, yet default(fmUserActionObjectTypeEnum) and any unassigned field
        /// hold 0, which has no name. OT_None must be assigned explicitly and equals -1.
        /// </summary>
        OT_None = -1,
        OT_Terminal = 1,
        OT_AlarmFeature = 2,
        OT_TerminalGroup = 3,
        OT_UserObject = 4,
        OT_CheckPoint = 5,
        OT_Driver = 6,
        OT_TaskWay = 7,
    }
    /// <summary>
    /// Типы действия пользователя
    /// </summary>
    [Serializable]
    public enum fmUserActionTypeEnum
    {
        UA_Create = 0,
        UA_Edit = 1,
        UA_Delete = 2,
        UA_Command = 3,
        AU_Connect = 4,
        UA_Disconnect = 5,
    }
    /// <summary>
    /// Типы датчиков
    /// </summary>
    [Serializable]
    public enum fmSensorTypeEnum
    {
        /// <summary>
        /// Members run from 0 to 31 without gaps, and ST_Unknown at zero is also the default.
        /// </summary>
        ST_Unknown = 0,
        ST_Analog = 1,
        ST_Digital = 2,
        ST_Fuel = 3,
        ST_Velocity = 4,
        ST_ExtPower = 5,
        ST_IntPower = 6,
        ST_MotorWatch = 7,
        ST_Term = 8,
        ST_GSM = 9,
        ST_ActionNum = 10,
        ST_GPS = 11,
        ST_Counter = 12,
        ST_CANFuel = 13,
        ST_CANFuelTank = 14,
        ST_CANRPM = 15,
        ST_CANTermo = 16,
        ST_CANWeight = 17,
        ST_Composit = 18,
        ST_StrelaD232 = 19,
        ST_Output = 20,
        ST_TankFuel = 21,
        ST_Frequency = 22,
        ST_Weight = 23,
        ST_LLS = 24,
        ST_1WireTerm = 25,
        ST_CANDist = 26,
        ST_CANSpeed = 27,
        ST_CANMoto = 28,
        ST_CANAnalog = 29,
        ST_CANDigital = 30,
        ST_CANOutput = 31
    }
    /// <summary>
    /// Статусы задач
    /// </summary>
    [Serializable]
    public enum fmTaskWayStatusEnum
    {
        /// <summary>
        /// TS_Ready is zero, so a freshly created status reads as ready unless another value is
        /// set.
        /// </summary>
        TS_Ready = 0,
        TS_UndefObject = 1,
        TS_UndefTrackPoint = 2,
        TS_NotCountTrack = 3,
    }
    /// <summary>
    /// Типы событий спецлаборатории
    /// </summary>
    [Serializable]
    public enum fmTelriNixEventEnum 
    {
        SE_Fire = 0,
        SE_DTP = 1,
        SE_Crime = 2,
        SE_Wood = 3
    }
    /// <summary>
    /// Приоритеты
    /// </summary>
    [Serializable]
    public enum fmPriorityEnum
    {
        /// <summary>
        /// P_Reserved is zero and so is the default, meaning an unset priority is neither critical
        /// nor normal.
        /// </summary>
        P_Reserved = 0,
        P_Critical = 1,
        P_Serious = 2,
        P_UnSerious = 3,
        P_Information = 4,
        P_Normal = 5,
        P_NotConnect =6
    }

    /// <summary>
    /// Класс объектов
    /// </summary>
    [Serializable]
    public enum fmObjectClassEnum
    {
        OC_Fort300 = 0,
        OC_Fort200 = 1,
        OC_Fort100 = 2,
        OC_AT300 = 3,
        OC_AT200 = 4,
        OC_TR102 = 5,
        OC_BM = 6,
        OC_Hiton = 7,
        OC_TR151 = 8,
        OC_NUC051 = 9,
        OC_Granit = 10,
        OC_Locarus = 11,
        OC_TeltonikaFM4 = 12,
        OC_IntelliTracX8 = 13,
        OC_AVL = 14,
        OC_TR203 = 15,
        OC_NaviTechB2 = 16,
        OC_TK102 = 17,
        OC_TeltonikaGH12 = 18,
        OC_WebTerminal = 19,
        OC_VT310 = 20,
        OC_AutografV7 = 21,
        OC_SkyAndroid = 22,
        OC_Fort111 = 23,
        OC_ASC6 = 24,
        OC_RosNavi = 25,
        OC_PriteZoV7 = 26,
        OC_Autopeleng = 27,
        OC_IntelliTracA1 = 28,
        OC_GalileoSky = 29,
        OC_STATT = 30,
        OC_MelviNorNeo = 31,
        /// <summary>
        /// Device classes are numbered 0 to 31, and UNKNOWN jumps to 100, leaving 32 through 99
        /// unnamed.
        /// </summary>
        UNKNOWN = 100
    }
}
