using System;
using System.Windows.Forms;

namespace GMO
{
    /// <summary>
    /// Log of the map window: lines go to Logs\gmo.log under the program folder. Any error, such
    /// as a missing Logs folder, is swallowed so logging never throws.
    /// </summary>
    class logg
    {
        internal static void logDebug(string str)
        {
        }

        internal static void log(string str)
        {
            string strA = "[" + DateTime.Now.ToString() + "] " + str;
            try
            {
                string fileName = Application.StartupPath + "\\Logs\\gmo.log";
                System.IO.StreamWriter w = new System.IO.StreamWriter(fileName, true);
                w.WriteLine(strA);
                w.Close();
            }
            catch
            {
            }
        }

        internal static void errorr(string where, Exception e)
        {
            log(where + ": " + (e == null ? "" : e.Message));
        }
    }
}
