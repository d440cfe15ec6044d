extern alias client;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Xunit;
using client::ZenlaTor;

// The client's self-update: the server host with a changed file in its ClientUpdate/ folder and ZenlaTor.exe run
// as users run it, in a copy of the client's folder (the test's output holds the client and AutoUpdate.exe). Its
// windows are worked with xdotool. Needs MariaDB and a display (xvfb-run).
[Collection("Database")]
public class AutoUpdateTests
{
    static int[] clientsIn(string dir)
    {
        ProcessStartInfo psi = new ProcessStartInfo("ps", "-e -o pid=,args=");
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        return Process.Start(psi).StandardOutput.ReadToEnd().Split('\n')
            .Where(l => l.Contains(Path.Combine(dir, "ZenlaTor.exe"))).Select(l => int.Parse(l.Trim().Split(' ')[0])).ToArray();
    }

    static string xdotool(string args)
    {
        ProcessStartInfo psi = new ProcessStartInfo("xdotool", args);
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardError = true;
        Process p = Process.Start(psi);
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    /// <summary>The shown windows and their titles (xdotool's own search does not match Cyrillic titles).</summary>
    static Dictionary<string, string> shown()
    {
        return xdotool("search --onlyvisible --name .").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Distinct()
            .ToDictionary(w => w, w => xdotool("getwindowname " + w).Trim());
    }

    /// <summary>The shown window whose title matches, within 30 s.</summary>
    static string window(Func<string, bool> title)
    {
        for (int i = 0; i < 100; i++, Thread.Sleep(300))
            foreach (KeyValuePair<string, string> w in shown())
                if (title(w.Value))
                    return w.Key;
        throw new TimeoutException("no window");
    }

    static void click(string button)
    {
        xdotool("mousemove --window " + window(t => t == button) + " 10 10 click 1");
    }

    [Fact]
    public void UpdateOfferedOnAReconnectIsAppliedAndTheClientStartsAgain()
    {
        string copy = Path.Combine(Path.GetTempPath(), "au_" + Guid.NewGuid().ToString("N"));
        Process client = null;
        using (ServerHost host = new ServerHost("fm_update_test"))
            try
            {
                string update = "ООО \"Линия " + Guid.NewGuid().ToString("N") + "\"";
                Directory.CreateDirectory(Path.Combine(host.Dir, "ClientUpdate"));
                File.WriteAllText(Path.Combine(host.Dir, "ClientUpdate", "company.name"), update);
                Directory.CreateDirectory(copy);
                foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                    File.Copy(f, Path.Combine(copy, Path.GetFileName(f)));
                string applied = Path.Combine(copy, "company.name");
                // the client's copy is older by days, so the server's file is offered
                File.SetLastWriteTime(applied, DateTime.Now.AddDays(-3));
                // the login dialog's server, port and last login, saved as the client saves them
                OptionsClass config = new OptionsClass();
                config.TCP.Port = host.TcpPort;
                config.lastLogin = "Admin";
                using (FileStream fs = File.Create(Path.Combine(copy, "appl.cfg")))
                    new BinaryFormatter().Serialize(fs, config);

                ProcessStartInfo psi = new ProcessStartInfo("mono", "ZenlaTor.exe");
                psi.WorkingDirectory = copy;
                psi.UseShellExecute = false;
                psi.EnvironmentVariables["MONO_IOMAP"] = "all";
                client = Process.Start(psi);
                // the login at start is cancelled; "Сервер" / "Подключиться к серверу" logs in again
                click("Отмена");
                string main = window(t => t.StartsWith("ZenlaTor"));
                Thread.Sleep(1000);
                xdotool("mousemove --window " + main + " 44 14 click 1");
                Thread.Sleep(1000);
                xdotool("mousemove --window " + main + " 144 38 click 1");
                window(t => t == "Вход в систему");
                Thread.Sleep(1000);
                xdotool("type --delay 30 Password");
                click("Вход");
                // "Доступны файлы для обновления. Загрузить?" Yes, "Файлы успешно загружены..." OK
                click("Yes");
                click("OK");

                // the client ends with no error box; AutoUpdate.exe applies the file and starts the client again
                for (int i = 0; i < 100 && !client.HasExited; i++, Thread.Sleep(300))
                    Assert.DoesNotContain("Ошибка", shown().Values);
                Assert.True(client.HasExited);
                int[] started = new int[0];
                for (int i = 0; i < 100 && started.Length == 0; i++, Thread.Sleep(300))
                    started = clientsIn(copy);
                Assert.Single(started);
                Assert.Equal(update, File.ReadAllText(applied));
                Assert.False(Directory.Exists(Path.Combine(copy, "tmp_zip")));
            }
            finally
            {
                try { if (client != null && !client.HasExited) client.Kill(); } catch { }
                foreach (int pid in clientsIn(copy))
                    try { Process.GetProcessById(pid).Kill(); } catch { }
                try { Directory.Delete(copy, true); } catch { }
            }
    }
}
