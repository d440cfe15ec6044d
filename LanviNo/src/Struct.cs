/*
 * Declares the serializable enums that classify terminal data (extension kind, satellite source,
 * GPS and GSM state, packet kind, protocol and time source). It also declares the Listener struct,
 * which ties a LanviNo server to a client and to the IMEIs it serves.
 */
using System;
using System.Collections.Concurrent;
using System.Timers;

namespace LanviNo
{
    [Serializable]
    public enum ExtendType
    {
        /// <summary>
        /// The members take the implicit values 0 to 4.
        /// </summary>
        ET_Counter,
        ET_CAN,
        ET_DUTstrelaD232,
        ET_RFID1,
        ET_Probeg,
    }
    [Serializable]
    public enum GPSsource
    {
        GPS = 0,
        GLONASS = 1,
        GPS_GLONASS = 2,
    }
    [Serializable]
    public enum GPSstate
    {
        GPS_off = 0,
        GPS_invalid = 1,
        GPS_init = 2,
        GPS_valid = 3,
    }

    [Serializable]
    public enum GSMstate
    {
        GSM_unknown = 0,
        GSM_none = 1,
        GSM_voice = 2,
        GSM_CSD = 3,
        GSM_GPRS = 4,
        GSM_wait = 5,
    }
    /// <summary>
    /// PT_BlackBox makes V3_GetIMEI choose tag 0x5E or 0x5B; every other value gets the
    /// current-data tags.
    /// </summary>
    [Serializable]
    public enum PaketType
    {
        PT_unknown = 0,
        PT_current = 1,
        PT_BlackBox = 2,
    }
    /// <summary>
    /// These numbers are not the V3 wire codes; V3_GetProtocol and V3_WhatProtocol translate
    /// between the two.
    /// </summary>
    [Serializable]
    public enum Protocol_Type
    {
        Unknown = 0,
        Fort_V3 = 0x01,
        Morion_AT = 0x02,
        Fort_1x = 0x03,
        Fort_2x = 0x04,
        TR102 = 0x05,
        TR151 = 0x06,
        AutoTrecker = 0x07,
        BM = 0x08,
        Hiton = 0x09,
        NUC51 = 0x0A,
        Granit = 0x0B,
        Locarus = 0x0C,
        FM4 = 0x0D,
        ITx8 = 0x0E,
        AVL = 0x0F,
        TR203 = 0x10,
        Fort_V3_1 = 0x11,
        t2B = 0x12,
        TK102 = 0x13,
        GH12 = 0x14,
    }
    /// <summary>
    /// TS_Terminal and TS_GPS take the implicit values 1 and 2. The value decides which timestamp
    /// and tag byte the V3 time writers emit.
    /// </summary>
    [Serializable]
    public enum Time_Source
    {
        TS_server = 0,
        TS_Terminal,
        TS_GPS
    }
    /// <summary>
    /// As a struct it is copied on assignment, but every copy still refers to the same LanviNo
    /// instance and IMEI list.
    /// </summary>
    [Serializable]
    public struct Listener
    {
        public LanviNo Scrutiny;
        public GisClient_FortListener client;
        public System.Collections.Generic.List<Int64> IMEIs;//IMEI разрешенных к обслуживанию устройств
    }
}
