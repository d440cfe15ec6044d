using System;
using System.Collections.Generic;

namespace FM_Library
{
    /// <summary>
    /// Serializable so a stop, with its list of points, can be serialized as a single object graph.
    /// </summary>
    [Serializable()]
    public class fmActionInfo
    {
        /// <summary>
        /// Both times stay DateTime.MinValue until assigned. A new instance has a zero dist and an
        /// empty, non-null point list.
        /// </summary>
        public DateTime start = DateTime.MinValue;          // время начала остановки
        public DateTime stop = DateTime.MinValue;           // время окончания остановки
        public double dist = 0;          //пройденное растояние

        public double lat;              // широта
        public double lon;              // долгота
        public bool isParking;           // признак того, что остановка является парковкой
        public string Address;      // адрес остановки

        public List<fmActionPointInfo> actionPoints = new List<fmActionPointInfo>();  // точки остановки в течение отчетного периода
        /// <summary>
        /// конструктор, создает новый экземпляр класса
        /// </summary>
        public fmActionInfo()
        {
        }
    }
}
