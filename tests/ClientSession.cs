extern alias client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FM_Library;
using Xunit;
using client::ZenlaTor;

/// <summary>
/// The client as its users run it, for the client job tests: ZenlaTorServer.exe in its own process with the
/// listener stand-in (ServerHost), data made through the server's API as the administrator, then MainForm
/// logged in as that administrator with `autorun` (the client unregisters every remoting channel of the test's
/// domain when it disconnects: the server is never in this process). Menu items are clicked and dialogs driven
/// on the test's thread; message boxes are answered with MessageAnswer and their texts kept in Messages.
/// Needs MariaDB (.ci/mariadb-setup), python3 and a display (xvfb-run).
/// </summary>
public class ClientSession : IDisposable
{
    public const string Login = "Admin", Password = "Password";
    public readonly ServerHost Host;
    public readonly MainForm Form;
    public readonly List<string> Messages = new List<string>();
    public DialogResult MessageAnswer = DialogResult.OK;
    readonly System.Windows.Forms.Timer boxes = new System.Windows.Forms.Timer { Interval = 100 };
    readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture, threadsCulture = CultureInfo.DefaultThreadCurrentCulture;

    /// <summary>seed runs with the server's proxy while the administrator is logged in, before the client logs in.</summary>
    public ClientSession(string db, Action<fmServer, string> seed = null, params string[] startFlags)
    {
        // mono's file dialogs show the user's desktop folder (or the last folder used, if it still exists) and refuse to
        // open or save while the folder they show does not exist: a desktop folder a user's machine has.
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        Host = new ServerHost(db);
        try
        {
            if (seed != null)
            {
                fmServer srv = Host.Connect();
                string login = Login;
                Assert.Equal(fmConnectionStatusEnum.CS_AllOk, srv.connect(ref login, Password, "2.10.0.0;vendor", "TCP 127.0.0.1:1"));
                try { seed(srv, login); }
                finally { srv.disconnect(login); }
            }
            boxes.Tick += (s, e) => AnswerMessageBoxes();
            boxes.Start();
            Form = new MainForm(startFlags.Concat(new[] { "autorun", "login=" + Login, "password=" + Password }).ToArray());
            Form.MainConfig = new OptionsClass();
            Form.MainConfig.TCP.Port = Host.TcpPort;
            Form.MainConfig.TCP.CheckUpdate = false;
            // Shown as the program shows it, so that its MDI children and their buttons are shown too, but without
            // its Load handler, which would read appl.cfg and connect once more: the decimal comma that handler
            // sets up is set here.
            Form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), Form, "MainForm_Load");
            Call("checkCurrentLocalization");
            Call("ConnectToServer", false);
            Assert.True(Form.IsConnected, string.Join("\n", Messages));
            Form.Show();
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    void AnswerMessageBoxes()
    {
        foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
        {
            Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
            box.DialogResult = MessageAnswer;
        }
    }

    public object Call(string method, params object[] args)
    {
        return typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Form, args);
    }

    public T Field<T>(string name)
    {
        return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
    }

    /// <summary>Clicks a menu or toolbar item of the main window by its field name.</summary>
    public void Click(string item)
    {
        Field<ToolStripItem>(item).PerformClick();
    }

    /// <summary>The last MDI child of type T that the main window shows.</summary>
    public T Child<T>() where T : Form
    {
        T child = Form.MdiChildren.OfType<T>().LastOrDefault();
        Assert.True(child != null, "no " + typeof(T).Name + " open; messages: " + string.Join("\n", Messages));
        return child;
    }

    /// <summary>Runs open, which shows a modal dialog of type T, and act on that dialog once it is shown
    /// (act closes it, e.g. through its own OK button).</summary>
    public static void Modal<T>(Action open, Action<T> act) where T : Form
    {
        Exception error = null;
        bool seen = false;
        using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 })
        {
            t.Tick += (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal);
                if (dialog == null || seen) return;
                seen = true;
                t.Stop();
                try { act(dialog); }
                catch (Exception ex) { error = ex; dialog.Close(); }
            };
            t.Start();
            open();
        }
        if (error != null) throw new Exception(typeof(T).Name + ": " + error.Message, error);
        Assert.True(seen, "no modal " + typeof(T).Name);
    }

    /// <summary>Presses the button of a modal dialog that closes it (a file dialog's Open or Save); fails, rather than
    /// leaving the dialog open, when the dialog refuses it.</summary>
    public static void PressToClose(Form dialog, Button button)
    {
        button.PerformClick();
        Assert.True(dialog.DialogResult != DialogResult.None, dialog.Text + " did not take " + button.Text);
    }

    /// <summary>Runs the window messages until done is true or seconds pass; returns done().</summary>
    public static bool Pump(Func<bool> done, int seconds = 30)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(100);
        }
        return done();
    }

    /// <summary>The value of a field or property of a form (dialogs keep their controls private).</summary>
    public static T Get<T>(object form, string name)
    {
        Type type = form.GetType();
        FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        return (T)(f != null ? f.GetValue(form) : type.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form, null));
    }

    public void Dispose()
    {
        boxes.Stop();
        if (Form != null)
        {
            // Disconnect stops the form's ping and refresh timers.
            try { if (Form.IsConnected) Call("Disconnect", true); } catch { }
            Form.Dispose();
        }
        boxes.Dispose();
        Host.Dispose();
        Thread.CurrentThread.CurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentCulture = threadsCulture;
    }
}
