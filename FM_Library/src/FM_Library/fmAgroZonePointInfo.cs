using System;
using System.Collections.Generic;

namespace FM_Library
{
    /// <summary>
    /// Вершины одной агрозоны для клиента
    /// </summary>
    [Serializable]
    public class fmAgroZonePointInfo
    {
        public long zoneUid;
        public List<fmAgroZonePoint> zonePoints = new List<fmAgroZonePoint>();
        public DateTime lastZoneUpdateTime;
    }
}
