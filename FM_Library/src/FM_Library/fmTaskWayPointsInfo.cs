using System;

namespace FM_Library
{
    /// <summary>
    /// Посещение пункта путевого задания (для отчета)
    /// </summary>
    [Serializable]
    public class fmTaskWayPointsInfo
    {
        public string name = "";
        /// <summary>
        /// Плановое время входа и выхода
        /// </summary>
        public DateTime inputTime = DateTime.MinValue;
        public DateTime outputTime = DateTime.MinValue;
        /// <summary>
        /// Фактическое время входа и выхода
        /// </summary>
        public DateTime realInputTime = DateTime.MinValue;
        public DateTime realOutputTime = DateTime.MinValue;
        /// <summary>
        /// Число срабатываний дополнительного оборудования в пункте
        /// </summary>
        public int numSensors = 0;
        /// <summary>
        /// 1 - у пункта есть координаты, 0 - нет
        /// </summary>
        public int okCoord = 1;
    }
}
