/*
 * Static logging helpers: logDebug discards its message, and log appends a timestamped line to
 * Logs\gme.log under the application's start folder.
 */
using System;
using System.Windows.Forms;

namespace GM_engine
{
    public class logg
    {
        public static void logDebug(string str)
        {
        }

        /// <summary>
        /// Creates the file on first use; any I/O error, such as a missing Logs folder, is
        /// swallowed and the line is lost.
        /// </summary>
        public static void log(string str)
        {
            string strA = "[" + System.DateTime.Now.ToString() + "] " + str;

            try
            {
                string fileName = "\\Logs\\gme.log";
                System.IO.FileStream f;
                if (!System.IO.File.Exists(Application.StartupPath + fileName)) f = System.IO.File.Create(Application.StartupPath + fileName);
                else
                    f = new System.IO.FileStream(Application.StartupPath + fileName, System.IO.FileMode.Append);
                System.IO.StreamWriter w = new System.IO.StreamWriter(f);
                w.WriteLine(strA);
                w.Close();
                f.Close();
            }
            catch
            {

            }
        }
    }
}
