/*
 * Keeps agro zones in an ArrayList and finds or removes them by ID. The last lookup is left in
 * CurrentAZ for SetName.
 */
using System;
using System.Collections;

namespace GMO
{
    internal class gnAgroZones
    {
        internal ArrayList AgroZones = new ArrayList();
        internal gnAgroZone CurrentAZ = null;

        internal gnAgroZones()
        {
        }

        /// <summary>
        /// Removes only the first zone with this ID, clearing its point list first.
        /// </summary>
        internal void RemoveAgroZone(long id)
        {
            try
            {
                for (int i = 0; i < AgroZones.Count; i++)
                {
                    if (((gnAgroZone)AgroZones[i]).ID == id)
                    {
                        ((gnAgroZone)AgroZones[i]).points.Clear();
                        AgroZones.Remove((gnAgroZone)AgroZones[i]);
                        return;
                    }
                }
            }
            catch (Exception ex) { }
        }

        internal void RemoveAllAgroZones()
        {
            try
            {
                for (int i = 0; i < AgroZones.Count; i++)
                {
                    ((gnAgroZone)AgroZones[i]).points.Clear();
                }
                AgroZones.Clear();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// The search does not stop at a match, so with duplicate IDs CurrentAZ ends as the last
        /// one. It is null when nothing matches.
        /// </summary>
        internal Boolean FindAgroZone(long id)
        {
            Boolean flg = false;

            CurrentAZ = null;
            try
            {
                if (AgroZones.Count > 0)
                {
                    foreach (gnAgroZone az in AgroZones)
                    {
                        if (az.ID == id)
                        {
                            CurrentAZ = az;
                            flg = true;
                        }
                    }
                }
            }
            catch (Exception ex) { }

            return flg;
        }

        internal void SetName(long id, String AZname)
        {
            try
            {
                // Relies on FindAgroZone having just set CurrentAZ.
                if (FindAgroZone(id))CurrentAZ.name = AZname;
            }
            catch (Exception ex) { }
        }
    }
}
