using System;

namespace FM_Library
{
    [Serializable()]
    public class fmActionPointInfo
    {
        public double lat;              // широта
        public double lon;              // долгота
        /// <summary>
        /// Both times stay DateTime.MinValue until assigned. Oblast starts as an empty string,
        /// while Address starts as null.
        /// </summary>
        public DateTime start = DateTime.MinValue;       // время начала нахождения в точке остановки
        public DateTime stop = DateTime.MinValue;        // время окончания нахождения в точке остановки
        public string Address;          // Адрес 
        public string Oblast = "";      // Область

        /// <summary>
        /// конструктор, создает новый экземпляр класса
        /// </summary>
        public fmActionPointInfo()
        {

        }
    }
}
