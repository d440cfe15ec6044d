extern alias client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FM_Library;
using Xunit;
using client::ZenlaTor;

// The client's menus (005_ZenlaTor) against the running host with a stored track (ReportsTrackFixture:
// an object with a fuel gauge and an engine sensor, a day of packets, an allowed zone): each test
// logs in through MainForm.ConnectToServer, calls a MainForm menu handler and works the screen it
// opens through that screen's own handlers. Dialogs opened with ShowDialog are answered by a timer
// on the test thread. Needs MariaDB (.ci/mariadb-setup), python3 and a display (xvfb-run).
[Collection("Database")]
public class ClientMenusTests : IClassFixture<ReportsTrackFixture>
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
    readonly ReportsTrackFixture f;

    public ClientMenusTests(ReportsTrackFixture fixture)
    {
        f = fixture;
        // The fixture built the track logged in as the administrator; the client logs in as him too.
        try { f.Srv.disconnect(f.Login); } catch { }
        // The report forms print the company name and logo read from these two files.
        string dir = Path.Combine(Path.GetTempPath(), "cm_brand");
        Directory.CreateDirectory(dir);
        MainForm.logoPath = Path.Combine(dir, "logo.jpg");
        MainForm.companyPath = Path.Combine(dir, "company.name");
        using (System.Drawing.Bitmap logo = new System.Drawing.Bitmap(8, 8)) logo.Save(MainForm.logoPath, System.Drawing.Imaging.ImageFormat.Jpeg);
        File.WriteAllText(MainForm.companyPath, "Test Company\n");
    }

    static object Get(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo fi = t.GetField(name, Any | BindingFlags.DeclaredOnly);
            if (fi != null) return fi.GetValue(o);
        }
        throw new MissingMemberException(o.GetType().Name, name);
    }

    static T Ctl<T>(object form, string name) { return (T)Get(form, name); }

    static void Click(object form, string handler)
    {
        form.GetType().GetMethod(handler, Any).Invoke(form, new object[] { null, EventArgs.Empty });
        Pump(100);
    }

    static void Pump(int ms)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        do { Application.DoEvents(); Thread.Sleep(5); } while (DateTime.Now < end);
    }

    /// <summary>Answers each dialog shown with ShowDialog by its type name; message boxes are answered Yes/OK and collected.</summary>
    sealed class Dialogs : IDisposable
    {
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        readonly HashSet<Form> busy = new HashSet<Form>();
        public readonly Dictionary<string, Action<Form>> Answers = new Dictionary<string, Action<Form>>();
        public readonly List<string> Messages = new List<string>();

        public Dialogs()
        {
            timer.Tick += delegate
            {
                busy.RemoveWhere(x => x.IsDisposed || !x.Visible);
                foreach (Form d in Application.OpenForms.Cast<Form>().Where(x => x.Modal && !busy.Contains(x)).ToList())
                {
                    busy.Add(d);
                    Action<Form> a;
                    if (d.GetType().Name.Contains("MessageBox"))
                    {
                        string text = d.GetType().GetFields(Any).Where(x => x.FieldType == typeof(string) && x.Name.Contains("text")).Select(x => (string)x.GetValue(d)).FirstOrDefault() ?? d.Text;
                        Messages.Add(text);
                        d.BeginInvoke((Action)(() => d.DialogResult = text.Contains("?") ? DialogResult.Yes : DialogResult.OK));
                    }
                    else if (Answers.TryGetValue(d.GetType().Name, out a))
                        d.BeginInvoke((Action)(() => a(d)));
                    else
                        d.BeginInvoke((Action)(() => d.DialogResult = DialogResult.Cancel));
                }
            };
            timer.Start();
        }

        public void Dispose() { timer.Dispose(); }
    }

    /// <summary>The main window logged in as the administrator, the tracked object selected, the period the day of the track.</summary>
    MainForm Connect(Dialogs d)
    {
        MainForm form = new MainForm(new[] { "autorun", "login=Admin", "password=Password" });
        // Shown without its start-up (MainForm_Load reads the saved settings and connects): the
        // report and journal screens open as MDI children of a visible window.
        form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, "MainForm_Load");
        form.Show();
        form.MainConfig = new OptionsClass();
        form.MainConfig.TCP.Port = f.Host.TcpPort;
        form.MainConfig.TCP.CheckUpdate = false;
        typeof(MainForm).GetMethod("ConnectToServer", Any).Invoke(form, new object[] { false });
        Assert.True(form.IsConnected, string.Join("\n", d.Messages));
        Ctl<DateTimePicker>(form, "SinceDate").Value = f.Day;
        Ctl<DateTimePicker>(form, "SinceTime").Value = f.Day;
        Ctl<DateTimePicker>(form, "ToDate").Value = f.Day;
        Ctl<DateTimePicker>(form, "ToTime").Value = f.Day.AddHours(23).AddMinutes(59);
        form.ObjectsTreeView.SelectedNode = form.ObjectsTreeView.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>())
            .First(n => ((fmObject)n.Tag).Uid == f.Truck.Uid);
        return form;
    }

    static void Close(MainForm form)
    {
        try { typeof(MainForm).GetMethod("Disconnect", Any).Invoke(form, new object[] { true }); } catch { }
        foreach (Form o in Application.OpenForms.Cast<Form>().Where(x => x != form).ToList()) o.Dispose();
        form.Dispose();
    }

    /// <summary>Calls a menu handler and returns the window it opened.</summary>
    static T Open<T>(MainForm form, string handler) where T : Form
    {
        typeof(MainForm).GetMethod(handler, Any).Invoke(form, new object[] { form, EventArgs.Empty });
        Pump(200);
        return Application.OpenForms.OfType<T>().Concat(form.MdiChildren.OfType<T>()).Last();
    }

    [Fact]
    public void C3_NewObjectWithSensorsIsCreatedAndDeleted()
    {
        Dialogs d = new Dialogs();
        MainForm form = Connect(d);
        try
        {
            {
                d.Answers["NewObjectForm"] = n =>
                {
                    Ctl<TextBox>(n, "nameTextBox").Text = "ГАЗель 7";
                    Ctl<TextBox>(n, "imeiTextBox").Text = "355689010150077";
                    Ctl<ComboBox>(n, "classComboBox").SelectedItem = fmObjectClassEnum.OC_TK102;
                    Click(n, "addSensorButton_Click");
                    Click(n, "addSensorButton_Click");
                    Click(n, "okButton_Click");
                };
                typeof(MainForm).GetMethod("newObjectToolStripMenuItem_Click", Any).Invoke(form, new object[] { form, EventArgs.Empty });
                Pump(200);
                TreeNode node = form.ObjectsTreeView.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()).Single(n => n.Text == "ГАЗель 7");
                fmObject created = (fmObject)node.Tag;
                Assert.True(created.Uid > 0, string.Join("\n", d.Messages));
                Assert.Equal(2, created.Sensors.Count);

                form.ObjectsTreeView.SelectedNode = node;
                typeof(MainForm).GetMethod("DelObjectToolStripMenuItem_Click", Any).Invoke(form, new object[] { form, EventArgs.Empty });
                Pump(200);
                Assert.DoesNotContain(form.ObjectsTreeView.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()), n => n.Text == "ГАЗель 7");
                Assert.Contains(d.Messages, m => m.Contains("ГАЗель 7"));
            }
        }
        finally { Close(form); d.Dispose(); }
    }

    [Fact]
    public void C4_FuelReportShowsAndExportsTheTrackFigures()
    {
        Dialogs d = new Dialogs();
        MainForm form = Connect(d);
        string csv = Path.Combine(Path.GetTempPath(), "cm_fuel_" + Guid.NewGuid().ToString("N") + ".csv");
        try
        {
            fmNewFuelReportForm2 r = Open<fmNewFuelReportForm2>(form, "fuelReportNewToolStripMenuItem_Click");
            Click(r, "CreateButton_Click");
            r.exportReport(csv, "csv");
            // The gauge went from 300 l to 375 l with 100 l filled: 25 l used over 27.83 km.
            string line = File.ReadAllLines(csv).Single(l => l.Contains("ДУТ бак"));
            Assert.Contains(";300;375;25;100;0;" + (25 * 0.6 * 1.8553).ToString("0.##"), line);
        }
        finally { Close(form); d.Dispose(); File.Delete(csv); }
    }

    [Fact]
    public void C6_WaybillWithTwoPointsIsSaved()
    {
        Dialogs d = new Dialogs();
        MainForm form = Connect(d);
        List<UserObjectClass> places = new List<UserObjectClass>();
        fmServer srv = (fmServer)Get(form, "client");
        foreach (double lat in new[] { 55.2667, 55.40 })
        {
            UserObjectClass u = new UserObjectClass { Name = "Пункт " + lat, Radius = 500, Type = UserObjectType.UO_Point };
            u.Points.Add(new UserObjectPointClass(lat, 37.502, 0));
            Assert.Null(srv.createUserObject(MainForm.Login, ref u));
            places.Add(u);
        }
        try
        {
            {
                int next = 0;
                d.Answers["fmSelectUserObjectForm"] = s =>
                {
                    s.GetType().GetField("selectedObject", Any).SetValue(s, places[next++]);
                    s.DialogResult = DialogResult.OK;
                };
                fmAllWayListsForm list = Open<fmAllWayListsForm>(form, "списокЗаданийToolStripMenuItem_Click");
                Click(list, "addButton_Click");
                fmCreateWayListForm ed = Application.OpenForms.OfType<fmCreateWayListForm>().Single();
                Ctl<TextBox>(ed, "nameTextBox").Text = "Рейс 1";
                ComboBox obj = Ctl<ComboBox>(ed, "objectComboBox");
                obj.SelectedIndex = obj.Items.Cast<object>().ToList().FindIndex(o => o.ToString().Contains("КАМАЗ"));
                Ctl<DateTimePicker>(ed, "startDateTimePicker").Value = f.Day.AddHours(7);
                Ctl<DateTimePicker>(ed, "stopDateTimePicker").Value = f.Day.AddHours(11);
                Click(ed, "addPointButton_Click");
                Click(ed, "addPointButton_Click");
                Click(ed, "saveButton_Click");
                Assert.True(ed.DialogResult == DialogResult.OK, string.Join("\n", d.Messages));

                List<fmTaskWayTrimInfo> tasks = srv.getAllTaskWayTrimInfo(MainForm.Login, f.Day, f.Day.AddDays(1));
                fmTaskWayTrimInfo t = tasks.Single();
                Assert.Equal(2, srv.getTaskWayByUId(MainForm.Login, t.uid).pointsList.Count);
            }
        }
        finally { Close(form); d.Dispose(); }
    }

    [Fact]
    public void C7_AgroZoneIsDrawnIntoAGroupAndSaved()
    {
        Dialogs d = new Dialogs();
        MainForm form = Connect(d);
        try
        {
            // A zone is drawn on a map: an empty map window first.
            typeof(MainForm).GetMethod("newMapToolStripMenuItem_Click", Any).Invoke(form, new object[] { form, EventArgs.Empty });
            fmAllAgroZonesForm zones = Open<fmAllAgroZonesForm>(form, "agroZonesToolStripMenuItem_Click");
            Click(zones, "createGroupButton_Click");
            Form g = Application.OpenForms.OfType<fmCreateAgroGroupForm>().Single();
            Ctl<TextBox>(g, "nameTextBox").Text = "Поля север";
            Click(g, "okButton_Click");

            Click(zones, "createZoneButton_Click");
            fmCreateAgroZoneForm z = Application.OpenForms.OfType<fmCreateAgroZoneForm>().Single();
            Ctl<TextBox>(z, "nameTextBox").Text = "Поле 1";
            Ctl<ComboBox>(z, "groupComboBox").SelectedIndex = 0;
            MethodInfo addPoint = typeof(fmCreateAgroZoneForm).GetMethod("addPoint", Any);
            foreach (double[] p in new[] { new[] { 55.30, 37.45 }, new[] { 55.45, 37.45 }, new[] { 55.45, 37.55 } })
                addPoint.Invoke(z, new object[] { p[0], p[1] });
            Click(z, "saveButton_Click");

            fmServer srv = (fmServer)Get(form, "client");
            fmAgroZone saved = srv.getAllAgroGroups(MainForm.Login).Single(x => x.Name == "Поля север").Zones.Single();
            Assert.Equal("Поле 1", saved.Name);
            // The groups come without their points; the client fetches those zone by zone.
            Assert.Equal(3, srv.getZonesPoints(MainForm.Login, new List<long> { saved.Uid }).Single().zonePoints.Count);
        }
        finally { Close(form); d.Dispose(); }
    }

    [Fact]
    public void C8_KuspCardTypeIsCreated()
    {
        Dialogs d = new Dialogs();
        MainForm form = Connect(d);
        try
        {
            fmKUSPGroupsForm types = Open<fmKUSPGroupsForm>(form, "cardTypesToolStripMenuItem_Click");
            Click(types, "newButton_Click");
            Ctl<TextBox>(types, "nameTextBox").Text = "Кража";
            Click(types, "saveButton_Click");
            Assert.Contains(Ctl<ListBox>(types, "groupsListBox").Items.Cast<object>(), i => i.ToString().Contains("Кража"));
        }
        finally { Close(form); d.Dispose(); }
    }

    [Fact]
    public void C9_SensorHistoryShowsTheStoredPackets()
    {
        Dialogs d = new Dialogs();
        MainForm form = Connect(d);
        try
        {
            fmFillLocalStorageForm fill = Open<fmFillLocalStorageForm>(form, "fillLocalStorageToolStripMenuItem_Click");
            Ctl<DateTimePicker>(fill, "sinceDateTimePicker").Value = f.Day;
            Ctl<DateTimePicker>(fill, "toDateTimePicker").Value = f.Day.AddDays(1);
            CheckedListBox objs = Ctl<CheckedListBox>(fill, "objectsCheckedListBox");
            for (int i = 0; i < objs.Items.Count; i++) objs.SetItemChecked(i, true);
            Click(fill, "fillButton_Click");
            Assert.Equal("Готово", Ctl<Label>(fill, "statusLabel").Text);

            fnNewUnitsDataHistoryForm h = Open<fnNewUnitsDataHistoryForm>(form, "журналДатчиковновыйToolStripMenuItem_Click");
            CheckedListBox units = Ctl<CheckedListBox>(h, "UnitsListBox");
            for (int i = 0; i < units.Items.Count; i++) units.SetItemChecked(i, true);
            Click(h, "ShowButton_Click");
            // One row per packet of the day.
            Assert.Equal(51, Ctl<DataGridView>(h, "dataGridView1").Rows.Count);
        }
        finally { Close(form); d.Dispose(); }
    }

    [Fact]
    public void C10_SqlConsoleShowsTheSelectedRows()
    {
        Dialogs d = new Dialogs();
        MainForm form = Connect(d);
        try
        {
            fmCustomQueryForm q = Open<fmCustomQueryForm>(form, "дляРазработчиковToolStripMenuItem_Click");
            Ctl<TextBox>(q, "queryTextBox").Text = "select name, imei from fm_object";
            Click(q, "executeButton_Click");
            DataGridView grid = Ctl<DataGridView>(q, "resultDataGridView");
            Assert.Equal("КАМАЗ 101", grid.Rows.Cast<DataGridViewRow>().Single(r => !r.IsNewRow).Cells[0].Value);
        }
        finally { Close(form); d.Dispose(); }
    }
}
