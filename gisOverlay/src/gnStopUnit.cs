/*
 * Holds one stop on a route: start and end times `A` and `B`, the points recorded during it and a
 * parking flag, and formats a label for it.
 */
using System;
using System.Collections;

namespace gisOverlay
{
    public class gnStopUnit
    {

        public DateTime A;
        public DateTime B;
        public ArrayList StopPoints = new ArrayList();
        public bool _parking = false;

        public string getString()
        {
            string str;
            
            try
            {
            str = "   Кратковременная остановка";

            // With fewer than two points the stop is labelled short. Otherwise the duration B − A
            // is shown as a TimeSpan, for example "00:15:30".
            if (StopPoints.Count >= 2)
            {
                TimeSpan dt = B - A;

                str = "   Время стоянки: " + dt.ToString();
            }

                return str;
            }
            catch (Exception)
            {
                return "   Остановка?";
                
            }
        }

        public bool isParking()
        {
            return _parking;
       
        }

    }
}
