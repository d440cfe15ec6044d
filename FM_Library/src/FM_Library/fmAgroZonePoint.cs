using System;

namespace FM_Library
{
    /// <summary>
    /// Вершина агрозоны (таблица fm_agropoint)
    /// </summary>
    [Serializable]
    public class fmAgroZonePoint
    {
        public double Lat;
        public double Lon;
        /// <summary>
        /// Порядковый номер вершины в зоне
        /// </summary>
        public int Uid;
    }
}
