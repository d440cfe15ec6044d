/*
 * Holds MTid, IMEI, two dates and two name-keyed tables; the addSensor overloads put numbers into
 * Sensors and strings into StringSensors.
 */
using System;
using System.Collections;

namespace LanviNo
{
    internal class MTInfo
    {
        public ulong MTid = 0;
        public string IMEI;
        public DateTime MTDate;
        public DateTime SRVDate;
        public Hashtable Sensors = new Hashtable();
        public Hashtable StringSensors = new Hashtable();

        public void addSensor(string key, Double val)
        {
            // Indexer assignment overwrites an existing key rather than throwing as Add would.
            this.Sensors[key] = val;
        }

        public void addSensor(string key, String val)
        {
            this.StringSensors[key] = val;
        }
    }
}
