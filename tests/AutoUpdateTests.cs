extern alias client;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using client::ZenlaTor;

// C1, the client's self-update: the server host with a changed file in its ClientUpdate/ folder, the client's
// own update check (MainForm.ConnectToServer with CheckUpdate) answering its prompts with their first button,
// then AutoUpdate.exe started as the client starts it, in a copy of the client's folder. Needs MariaDB and a
// display (xvfb-run).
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

    [Fact]
    public void ChangedFileReachesTheClientFolderAndTheClientStartsAgain()
    {
        string copy = Path.Combine(Path.GetTempPath(), "au_" + Guid.NewGuid().ToString("N"));
        // where the client in this test host keeps its downloads (its folder is the test host's)
        string tmp_zip = Application.StartupPath + "\\tmp_zip";
        MainForm form = null;
        Process running = null;
        Timer answer = new Timer { Interval = 200 };
        answer.Tick += delegate
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                box.Controls.OfType<Button>().First().PerformClick();
        };
        using (ServerHost host = new ServerHost("fm_update_test"))
            try
            {
                string update = "ООО \"Линия " + Guid.NewGuid().ToString("N") + "\"";
                Directory.CreateDirectory(Path.Combine(host.Dir, "ClientUpdate"));
                File.WriteAllText(Path.Combine(host.Dir, "ClientUpdate", "company.name"), update);

                // "Доступны файлы для обновления. Загрузить?" Yes, then OK. The folder of this client is the test
                // host's, which holds no AutoUpdate.exe: that start fails (its error box is closed too) and the
                // client logs in; AutoUpdate.exe is started below from a copy of the client's folder.
                form = new MainForm(new[] { "autorun", "login=Admin", "password=Password" });
                form.MainConfig = new OptionsClass();
                form.MainConfig.TCP.Port = host.TcpPort;
                answer.Start();
                typeof(MainForm).GetMethod("ConnectToServer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { false });
                answer.Stop();
                Assert.Equal(new[] { "company.name.zip" }, Directory.GetFiles(tmp_zip).Select(Path.GetFileName).ToArray());

                // The client's folder: the test's output holds the client, AutoUpdate.exe and the downloads.
                Directory.CreateDirectory(Path.Combine(copy, "tmp_zip"));
                foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                    File.Copy(f, Path.Combine(copy, Path.GetFileName(f)));
                foreach (string f in Directory.GetFiles(tmp_zip))
                    File.Copy(f, Path.Combine(copy, "tmp_zip", Path.GetFileName(f)));
                string applied = Path.Combine(copy, "company.name");
                string old = File.ReadAllText(applied);

                // AutoUpdate waits while the client runs
                ProcessStartInfo psi = new ProcessStartInfo("mono", "ZenlaTor.exe");
                psi.WorkingDirectory = copy;
                psi.UseShellExecute = false;
                running = Process.Start(psi);
                System.Threading.Thread.Sleep(3000);
                Process update_exe = Process.Start(copy + "\\AutoUpdate.exe");
                Assert.False(update_exe.WaitForExit(3000));
                Assert.Equal(old, File.ReadAllText(applied));
                Assert.False(running.HasExited);
                running.Kill();

                Assert.True(update_exe.WaitForExit(30000));
                Assert.Equal(update, File.ReadAllText(applied));
                Assert.False(Directory.Exists(Path.Combine(copy, "tmp_zip")));
                int[] started = new int[0];
                for (int i = 0; i < 50 && started.Length == 0; i++, System.Threading.Thread.Sleep(200))
                    started = clientsIn(copy);
                Assert.Single(started);
            }
            finally
            {
                answer.Dispose();
                if (form != null)
                {
                    typeof(MainForm).GetMethod("Disconnect", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { true });
                    form.Dispose();
                }
                try { if (running != null && !running.HasExited) running.Kill(); } catch { }
                foreach (int pid in clientsIn(copy))
                    try { Process.GetProcessById(pid).Kill(); } catch { }
                try { Directory.Delete(tmp_zip, true); } catch { }
                try { Directory.Delete(copy, true); } catch { }
            }
    }
}
