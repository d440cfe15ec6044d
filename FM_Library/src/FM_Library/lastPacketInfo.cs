using System;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// класс, хранит информацию о посл. пакете трека
    /// </summary>
    [Serializable()]
    public class lastPacketInfo
    {
        /// <summary>
        /// A new instance has packet null and packetUid zero until they are assigned.
        /// </summary>
        public Terminal_Paket packet;  // пакет орб. терминала
        public long packetUid;         // Uid записи таблицы <ObjectUID>_packets, содержащей пакет "packet"
        public lastPacketInfo()
        {

        }
    }
}
