/*
 * Keeps a list of traces identified by ID, plus a `CurrentTrace` pointer that `FindTrace` sets and
 * `SetName` then uses. Removal clears a trace's points before dropping it. Every exception is
 * swallowed.
 */
using System;
using System.Collections;
using LanviNo;

namespace gisOverlay
{
   public class gnTraces
    {
        public ArrayList Traces = new ArrayList();		// Список маршрутов
   
        public gnTrace CurrentTrace = null;
        
        public void RemoveTrace(long id)
        {
            try
            {
                for (int i = 0; i < Traces.Count; i++)
                {
                    if (((gnTrace)Traces[i]).ID == id)
                    {
                        ((gnTrace)Traces[i]).points.Clear();
                        Traces.Remove((gnTrace)Traces[i]);
                        return;
                    }
                }
            }
            catch (Exception)
            {
              
            }
        }

        public void RemoveAllTraces()
        {
            try
            {

                for (int i = 0; i < Traces.Count; i++)
                {
                    ((gnTrace)Traces[i]).points.Clear();
                }

                Traces.Clear();


            }
            catch (Exception)
            {
               
            }
        }
       // Найти трассу по uid.
       public bool FindTrace(long id) 
        {
            bool res = false;
            // Reset on every call, so a search that fails leaves no trace from an earlier search
            // behind.
            CurrentTrace = null;
            try
            {
                if (Traces.Count > 0)
                {
                    // The loop does not stop at a match, so with duplicate IDs `CurrentTrace` ends
                    // on the last one, while `RemoveTrace` removes the first.
                    foreach (gnTrace trace in Traces)
                    {
                        if (trace.ID == id)
                        {
                            CurrentTrace = trace;
                            res = true;
                        }

                    }

                }

            }
            catch { }
            return res;
        } 	
     
        public void SetName(long id, string Tname)
        {
            try
            {
                if (FindTrace(id))
                {
                    // Relies on `CurrentTrace` having just been set by the successful `FindTrace`
                    // call.
                    CurrentTrace.name = Tname;
                }
            }
            catch { }
        }

   }
}
