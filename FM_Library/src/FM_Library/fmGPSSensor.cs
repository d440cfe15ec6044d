using System;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    /// <summary>
    /// Датчик наличия GPS-координат: значение 1 - координаты достоверны, 0 - нет
    /// </summary>
    [Serializable]
    public class fmGPSSensor : fmSensor
    {
        public fmGPSSensor()
        {
            Priority = new fmPriority();
            SensorType = fmSensorTypeEnum.ST_GPS;
        }

        /// <summary>
        /// Проверка значения (1/0) по приоритетам датчика с записью тревоги
        /// </summary>
        public fmPriorityEnum checkAlarm(ref MySqlConnection conn, double Value, long CoordId, DateTime EvTime, PaketType pak_type, bool power_on)
        {
            return checkValueAlarm(ref conn, Value, CoordId, EvTime, power_on);
        }
    }
}
