namespace FM_Library
{
    /// <summary>
    /// Fixed SensorId of sensors that have no channel number. The CAN sensors follow their
    /// fmSensorTypeEnum order: ST_CANFuel 28, ST_CANFuelTank 29, ST_CANRPM 30, ST_CANTermo 31,
    /// ST_CANWeight 32.
    /// </summary>
    public enum CommonSensorEnum : int
    {
        S_CAN_TERMO = 31
    }
}
