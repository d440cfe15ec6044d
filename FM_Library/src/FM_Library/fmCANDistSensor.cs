/*
 * CAN distance sensor type that only sets its type and fixed SensorId in the constructor and
 * leaves all saving, loading and updating to fmSensor.
 */
using System;
using MySql.Data.MySqlClient;


namespace FM_Library
{
  [Serializable]
  public class fmCANDistSensor : fmSensor
  {
    #region Constructors
    public fmCANDistSensor()
    {
      Priority = new fmPriority();
      SensorType = fmSensorTypeEnum.ST_CANDist;
      SensorId = 61;
    } 
    #endregion

    #region Save Load Update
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
    #endregion
  }
}
