using System;
using System.Collections.Generic;

namespace LanviNo
{
    /// <summary>
    /// The extended blocks of one packet (counters, CAN, fuel-level sensors, RFID, mileage), in the
    /// order the decoder met them. The getters return the first block of the asked kind.
    /// </summary>
    [Serializable]
    public class Extended_Data
    {
        public List<Extends> list = new List<Extends>();

        public void Add(Extends e)
        {
            list.Add(e);
        }

        /// <summary>
        /// The value of counter Id, or -1 when the packet has no such counter.
        /// </summary>
        public long getCounter(int Id)
        {
            foreach (Extends e in list)
                if (e.Extend_Type == ExtendType.ET_Counter && ((Extends_Counter)e).CounterId == Id)
                    return ((Extends_Counter)e).Value;
            return -1;
        }

        public void setCounter(int Id, long value)
        {
            foreach (Extends e in list)
                if (e.Extend_Type == ExtendType.ET_Counter && ((Extends_Counter)e).CounterId == Id)
                {
                    ((Extends_Counter)e).Value = value;
                    return;
                }
            Extends_Counter c = new Extends_Counter();
            c.Extend_Type = ExtendType.ET_Counter;
            c.CounterId = Id;
            c.Value = value;
            list.Add(c);
        }

        /// <summary>
        /// The level of the first fuel-level sensor record, or -1 when there is none.
        /// </summary>
        public double getDUTstrelaD232()
        {
            foreach (Extends e in list)
                if (e.Extend_Type == ExtendType.ET_DUTstrelaD232)
                    return ((Extends_DUTstrelaD232)e).Value;
            return -1;
        }

        /// <summary>
        /// The level of sensor number llsNumber (its DUTId), or -1 when the packet has none.
        /// </summary>
        public double getDUTstrelaD232(int llsNumber)
        {
            foreach (Extends e in list)
                if (e.Extend_Type == ExtendType.ET_DUTstrelaD232 && ((Extends_DUTstrelaD232)e).DUTId == llsNumber)
                    return ((Extends_DUTstrelaD232)e).Value;
            return -1;
        }

        public Extends_CAN getCAN()
        {
            foreach (Extends e in list)
                if (e.Extend_Type == ExtendType.ET_CAN)
                    return (Extends_CAN)e;
            return null;
        }

        public String getCANstringFMS()
        {
            Extends_CAN can = getCAN();
            if (can == null) return "";
            return can.getCANstringFMS();
        }

        /// <summary>
        /// The RFID tag, or 0 when the packet has none. -1 is a cleared tag.
        /// </summary>
        public long getRFID1()
        {
            foreach (Extends e in list)
                if (e.Extend_Type == ExtendType.ET_RFID1)
                    return ((Extends_RFID1)e).RFID;
            return 0;
        }

        public void setRFID1(ulong rfid)
        {
            foreach (Extends e in list)
                if (e.Extend_Type == ExtendType.ET_RFID1)
                {
                    ((Extends_RFID1)e).RFID = (long)rfid;
                    return;
                }
            Extends_RFID1 r = new Extends_RFID1();
            r.Extend_Type = ExtendType.ET_RFID1;
            r.RFID = (long)rfid;
            list.Add(r);
        }
    }
}
