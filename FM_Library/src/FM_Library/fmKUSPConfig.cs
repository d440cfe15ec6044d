/*
 * Holds four settings (a base catalog path, a polling interval in minutes, and a default latitude
 * and longitude) and moves them to and from a plain text file of key=value lines. loadConfig and
 * saveConfig use the same four keys, so a file written by saveConfig can be read back by
 * loadConfig. loadConfig swallows any exception and returns false, while saveConfig reports errors
 * through fmServer.OnError.
 */
using System;
using System.Linq;
using System.IO;

namespace FM_Library
{
    public class fmKUSPConfig
    {
        public string baseCatalog = "";
        /// <summary>
        /// loadConfig restores this default of 3 whenever the file gives a value below 1.
        /// </summary>
        public int pollMinutes = 3;
        public double def_lat = 0.0;
        public double def_lon = 0.0;

        /// <summary>
        /// Returns true only when the file exists and all lines were read without an exception;
        /// fields assigned before a failing line keep their new values.
        /// </summary>
        public bool loadConfig(string file)
        {
            bool ret = false;
            try
            {
                if (File.Exists(file))
                {
                    FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read);
                    StreamReader s = new StreamReader(f);
                    try
                    {
                    while (!s.EndOfStream)
                    {
                        string str = s.ReadLine();
                        // Blank lines, lines starting with ';' and lines without '=' are skipped;
                        // only data[1] is taken as the value, so "base_catalog=a=b" yields "a".
                        if ((str == "") || (str[0] == ';') || (!str.Contains("="))) continue;
                        string[] data = str.Split('=');
                        string p = data[0];
                        string val = data[1];

                        // Keys match case-insensitively and unknown keys are ignored; int.Parse
                        // and double.Parse use the current culture, as saveConfig's WriteLine
                        // formatting does.
                        switch (p.ToLower())
                        {
                            case "base_catalog":
                                this.baseCatalog = val;
                                break;
                            case "poll_minutes":
                                this.pollMinutes = int.Parse(val);
                                break;
                            case "def_lat":
                                this.def_lat = double.Parse(val);
                                break;
                            case "def_lon":
                                this.def_lon = double.Parse(val);
                                break;
                        }

                    }
                    ret = true;
                    }
                    finally
                    {
                    s.Close();
                    f.Close();
                    }
                }
            }
            catch { }

            // Runs even when the file is missing or reading failed, so poll_minutes=0 in the file
            // ends as 3.
            if (this.pollMinutes < 1) this.pollMinutes = 3;

            return ret;

        }

        /// <summary>
        /// Creates or overwrites the file; on an exception, it reports through fmServer.OnError and
        /// returns false.
        /// </summary>
        public bool saveConfig(string file)
        {
            bool ret=false;

            try
            {

                FileStream f = new FileStream(file, FileMode.Create);
                StreamWriter s = new StreamWriter(f);
                s.WriteLine("base_catalog={0}", baseCatalog);
                s.WriteLine("poll_minutes={0}", pollMinutes);
                s.WriteLine("def_lat={0}", def_lat);
                s.WriteLine("def_lon={0}", def_lon);
                s.Close();
                f.Close();
                ret = true;
            }
            catch (Exception ex) { fmServer.OnError(ex); ret = false; }

            return ret;

        }
    }

}
