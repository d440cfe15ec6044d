/*
 * A sensor type with no data of its own. The constructor fixes SensorId to 63 and gives an empty
 * priority list, and save, load and update simply defer to fmSensor.
 */
using System;
using MySql.Data.MySqlClient;
using LanviNo;

namespace FM_Library
{
    [Serializable()]
    public class fmCANMotohoursSensor:fmSensor
    {        
        public fmCANMotohoursSensor()
        {
            this.Priority = new fmPriority();            
            SensorType = fmSensorTypeEnum.ST_CANMoto;
            SensorId = 63;
        }

        public override string saveSensor(ref MySqlConnection conn)
        {
            return base.saveSensor(ref conn);               
        }

        public override string loadSensor(ref MySqlConnection conn)
        {
            return base.loadSensor(ref conn);            
        }

        public override string updateSensor(ref MySqlConnection conn)
        {
            return base.updateSensor(ref conn);            
        }
       
    }
}
