using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;

namespace AutoUpdate
{
    /// <summary>
    /// Finishes the client's self-update. MainForm.checkUpdateFiles saves each new file from the server as
    /// tmp_zip\&lt;name&gt;.zip beside the client (the server packs one file per archive), starts this program
    /// from the client's folder and closes. This program waits until ZenlaTor.exe has exited, unpacks the
    /// archives into the folder, removes tmp_zip and starts ZenlaTor.exe again.
    /// It loads no library from the client's folder, so an update may replace any of them; under mono the
    /// client starts it by a path with '\', which gives it a wrong application base for such libraries.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            string exe = Path.Combine(Application.StartupPath, "ZenlaTor.exe");
            while (clientRunning(exe))
                Thread.Sleep(500);

            string tmp_zip = Application.StartupPath + "\\tmp_zip";
            if (Directory.Exists(tmp_zip))
            {
                foreach (string file in Directory.GetFiles(tmp_zip, "*.zip"))
                {
                    Console.WriteLine("Обновление " + Path.GetFileNameWithoutExtension(file));
                    using (ZipArchive zip = ZipFile.OpenRead(file))
                        foreach (ZipArchiveEntry entry in zip.Entries)
                            using (Stream from = entry.Open())
                            using (FileStream to = File.Create(Path.Combine(Application.StartupPath, entry.FullName)))
                                from.CopyTo(to);
                }
                Directory.Delete(tmp_zip, true);
            }
            // a path with '/' under mono: the started client takes its folder from it
            Process.Start(exe);
        }

        /// <summary>
        /// Whether the client still runs: under Windows as a process named ZenlaTor; under mono the process is
        /// mono's, and the client's exe is among the files it maps (/proc/&lt;pid&gt;/maps).
        /// </summary>
        static bool clientRunning(string exe)
        {
            if (Process.GetProcessesByName("ZenlaTor").Length > 0)
                return true;
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    string maps = "/proc/" + p.Id + "/maps";
                    if (p.ProcessName.StartsWith("mono") && File.Exists(maps) && File.ReadAllText(maps).Contains(exe))
                        return true;
                }
                catch { }
            }
            return false;
        }
    }
}
