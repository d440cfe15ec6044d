using System;
using System.IO.Ports;
using MySql.Data.MySqlClient;
using System.Data.Common;

namespace FM_Library
{
    /// <summary>
    /// точка маршрута для КТС
    /// </summary>
    [Serializable()]
    public class fmCheckPointFeaturePoint
    {
        /// <summary>
        /// собственно точка - как и для обычного пункта маршрута
        /// </summary>
        public UserObjectClass UserPoint;

        /// <summary>
        /// порядковый номер
        /// </summary>
        public int PointOrder;

        /// <summary>
        /// Допустимое время прибытия в минутах
        /// </summary>
        public int TimeOfArrival; // in minutes

        /// <summary>
        /// Наиболее ранее прибытие транспорта
        /// </summary>
        public TimeSpan MaxTimeInto;

        /// <summary>
        /// Наиболее позднее прибытие транспорта
        /// </summary>
        public TimeSpan MinTimeInto;

        public fmCheckPointFeaturePoint()
        {
        }
    }
}
