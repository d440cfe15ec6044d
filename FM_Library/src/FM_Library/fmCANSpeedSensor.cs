/*
 * Defines a sensor with a fixed CAN speed type and sensor id 0x3e and a new default priority.
 * Loading, saving and updating are passed unchanged to the base sensor.
 */
namespace FM_Library
{
    using System;

    [Serializable]
    public class fmCANSpeedSensor : fmSensor
    {
        public fmCANSpeedSensor()
        {
            this.Priority = new fmPriority();
            base.SensorType = fmSensorTypeEnum.ST_CANSpeed;
            base.SensorId = 0x3e;
        }

        public override string loadSensor(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            return base.loadSensor(ref conn);
        }

        public override string saveSensor(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            return base.saveSensor(ref conn);
        }

        public override string updateSensor(ref MySql.Data.MySqlClient.MySqlConnection conn)
        {
            return base.updateSensor(ref conn);
        }
    }
}
