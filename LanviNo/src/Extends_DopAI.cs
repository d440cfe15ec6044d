/*
 * Keeps a serializable list of analog input values keyed by UnitId. Reads search it linearly and
 * fall back to 0. Writes update the first matching entry in place or append a new one.
 */
using System.Collections.Generic;
using System;

namespace LanviNo
{
    [Serializable]
    public class Extends_DopAI: Extends
    {
        public List<AnalogUnitsData> AnalogInputs = new List<AnalogUnitsData>();

        public double getAnalogInputValue(int Id)
        {
            foreach (AnalogUnitsData dud in this.AnalogInputs)
            {
                if (dud.UnitId == Id)
                    return dud.UnitData;
            }
            // A missing Id returns 0, so it can't be told apart from a stored 0.
            return 0;
        }

        public void setAnalogInputValue(int Id, double value)
        {
            foreach (AnalogUnitsData dud in this.AnalogInputs)
            {
                if (dud.UnitId == Id)
                {
                    dud.UnitData = value;
                    return;
                }
            }
            // No entry matched, so one is appended for this Id.
            AnalogUnitsData nDUD = new AnalogUnitsData(Id, value);
            this.AnalogInputs.Add(nDUD);
        }
    }
}
