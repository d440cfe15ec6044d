using System;
using LanviNo;
using System.Xml.Serialization;

namespace FM_Library
{
    /// <summary>
    /// Описание класса:
    /// Объект класса - расширенный объект последней позиции объекта мониторинга.
    /// Содержит информацию о статусе объекта мониторинга, позиции на карте и разобранные данные последней позиции объекта. Может использоваться в сводном списке состояния.
    /// </summary>



    [Serializable]
    [XmlRoot]
    public class fmLastObjectInfo
    {
        /// <summary>
        /// Raw packet bytes of the last position.
        /// </summary>
        public byte[] paket;
        public long LastCoordId = 0;
        public fmBindReasonsEnum Binding;
        public double Lat;
        public double Lon;
        public fmPriorityEnum Status;
        public IO_Data IOData;               
        public GPS_Data GPSData;
        public bool HasGPSData;
        public bool HasIOData;
        public DateTime LastCoordTime;
        /// <summary>
        /// Null until it is assigned elsewhere. The constructor does not create it.
        /// </summary>
        public Terminal_Paket counterPaket = null;

        /// <summary>
        /// A new instance starts as not connected and unbound, with empty IO and GPS records, so
        /// the data fields are never null after construction.
        /// </summary>
        public fmLastObjectInfo()
        {
            Status = fmPriorityEnum.P_NotConnect;
            Binding = fmBindReasonsEnum.BR_NoBind;
            IOData = new IO_Data();
            GPSData = new GPS_Data();
        }
    }

    public class GeoPoint
    {
        public double lat = 0;
        public double lon = 0;
    }
}
