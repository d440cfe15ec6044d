using System;
using System.Collections.Generic;
using System.Windows.Forms;


using LanviNo;
using System.Data.SqlClient;


namespace FM_Library
{
    /// <summary>
    /// Serializable lets a visit be stored or passed whole, so pkts is serialized too and
    /// Terminal_Paket must be serializable. DateTime.MinValue in startVisit or endVisit means that
    /// entry or exit time is not yet set.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Класс информации о посещении зоны
    /// </summary>
    public class fmVisitZoneInfo
    {
        /// <summary>
        /// Время входа в зону
        /// </summary>        
        public DateTime startVisit = DateTime.MinValue;
        /// <summary>
        /// Время выхода из зоны
        /// </summary>        
        public DateTime endVisit = DateTime.MinValue;
        /// <summary>
        /// Пройдено (в метрах)
        /// </summary>        
        public double dist = 0;
        /// <summary>
        /// Потрачено топлива (в литрах)
        /// </summary>        
        public double fuel = 0;

        /// <summary>
        /// Пакеты, которые переданы из зоны
        /// </summary>        
        public List<Terminal_Paket> pkts = new List<Terminal_Paket>();
    }
}
