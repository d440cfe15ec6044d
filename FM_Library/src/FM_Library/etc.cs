/*
 * Serializable data holders for composite sensors: an item carries an id, an inversion flag and a
 * type that defaults to a sensor, and an action carries a type, text and an SMS number.
 */
using System;

namespace FM_Library
{
    [Serializable]
    public class fmCompositSensorItem
    {
        public long ItemId;
        public bool Inverted;
        public fmAlarmTypeEnum ItemType = fmAlarmTypeEnum.AT_Sensor;
    }

    [Serializable]
    public class fmCompositSensorAction
    {
        public fmCompositSensorActionTypeEnum ActionType = fmCompositSensorActionTypeEnum.AT_EraseEvent;
        public string ActionText = "";
        public string SMSnumber = "";
    }
}
