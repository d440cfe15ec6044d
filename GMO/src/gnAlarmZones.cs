/*
 * Keeps the list of alarm zones and finds, renames and removes zones by ID. FindAlarmZone stores
 * its match in CurrentAZ, and SetName then reads that field, so every lookup changes this shared
 * state. Removal clears a zone's vertex list before dropping the zone, and errors are swallowed.
 */
using System;
using System.Collections.Generic;

namespace GMO
{
    /// <summary>
    /// Охранные и запретные зоны
    /// </summary>
    class gnAlarmZones
    {
        internal List<gnAlarmZone> AlarmZones = new List<gnAlarmZone>();
        /// <summary>
        /// Set by FindAlarmZone to the matching zone, or to null when none matches.
        /// </summary>
        internal gnAlarmZone CurrentAZ = null;

        /// <summary>
        /// Удаляет зону с заданным ID
        /// </summary>
        /// <param name="id">ID удаляемой зоны</param>
        internal void RemoveAlarmZone(long id)
        {
            try
            {
                for (int i=0;i< AlarmZones.Count;i++)
                {
                    // Only the first zone with this ID is removed; the return ends the scan.
                    if (AlarmZones[i].ID == id)
                    {
                        AlarmZones[i].points.Clear();
                        AlarmZones.Remove(AlarmZones[i]);
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Удаление всех зон
        /// </summary>
        internal void RemoveAllAlarmZones()
        {
            try
            {
                for (int i=0;i< AlarmZones.Count;i++)
                {
                    AlarmZones[i].points.Clear();
                }
                AlarmZones.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Находит объект зоны с заданным ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal bool FindAlarmZone(long id)
        {
            bool zoneFound = false;
            CurrentAZ = null;
            try
            {
                if (AlarmZones.Count > 0)
                {
                    // The scan does not stop at a match, so with duplicate IDs the last matching
                    // zone becomes CurrentAZ.
                    foreach(gnAlarmZone GAZ in AlarmZones)
                    {
                        if (GAZ.ID == id)
                        {
                            CurrentAZ = GAZ;
                            zoneFound = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return zoneFound;
        }

        internal void SetName(long id, string AZname)
        {
            try
            {
                // Sets the name field, which getHint and getTreeNode do not read; an unknown ID
                // changes nothing and leaves CurrentAZ null.
                if (FindAlarmZone(id))
                    CurrentAZ.name = AZname;
            }
            catch (Exception)
            {
            }
        }
    }
}
