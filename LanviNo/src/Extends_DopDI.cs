/*
 * Keeps a serializable list of digital input flags keyed by UnitId. Reads search it linearly and
 * fall back to false. Writes update the first matching entry in place or append a new one.
 */
using System.Collections.Generic;
using System;

namespace LanviNo
{
    [Serializable]
    public class Extends_DopDI: Extends
    {
        public List<DigitUnitsData> Inputs = new List<DigitUnitsData>();

        public bool getDigitInputValue(int Id)
        {
            foreach (DigitUnitsData dud in this.Inputs)
            {
                if (dud.UnitId == Id)
                    return dud.UnitData;
            }
            // A missing Id returns false, the same as a stored false.
            return false;
        }

        public void setDigitInputValue(int Id, bool value)
        {
            foreach (DigitUnitsData dud in this.Inputs)
            {
                if (dud.UnitId == Id)
                {
                    dud.UnitData = value;
                    return;
                }
            }
            // No entry matched, so one is appended for this Id.
            DigitUnitsData nDUD = new DigitUnitsData(Id, value);
            this.Inputs.Add(nDUD);
        }
    }
}
