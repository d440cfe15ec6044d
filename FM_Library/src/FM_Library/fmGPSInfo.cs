/*
 * Plain serializable holder for one IMEI's position, address, bind reason, status, last packet and
 * alarm texts, with no behaviour; Status starts at P_NotConnect and lastActionTime at
 * DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using LanviNo;

namespace FM_Library
{
    [Serializable()]
    public class fmGPSInfo
    {
        public string Address = String.Empty;
        public byte[] Paket = null;
        public double Lat = 0.0d;
        public double Lon = 0.0d;
        public fmBindReasonsEnum Bind = fmBindReasonsEnum.BR_NoBind;
        public string IMEI = null;
        public fmPriorityEnum Status = fmPriorityEnum.P_NotConnect;
        public DateTime lastActionTime = DateTime.MinValue;
        public Terminal_Paket lastGPSPak = null;
        public long Uid =0;
        public List<string> alarmsTexts = new List<string>();

    }
}
