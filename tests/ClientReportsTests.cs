extern alias client;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting.View;
using Xunit;
using client::ZenlaTor;

/// <summary>
/// The report screens the main window's menus open fetch their report from the server for a
/// track the terminal stand-in sent, show it in the report viewer and export it through the viewer's
/// Export button; in the cerber start mode, the operators' zones and group actions reports.
/// </summary>
public class ClientReportsTests
{
    const string Truck = "1000000911", Van = "1000000912", Tanker = "356307042441013", Guard = "1000000913";
    const long Card = 4455667788;

    /// <summary>The rows the viewer shows, cell texts left to right.</summary>
    static List<string[]> Shown(Form report)
    {
        DataGridView grid = ClientSession.Get<ReportViewer>(report, "reportViewer1").Controls.OfType<DataGridView>().Single();
        return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray()).ToList();
    }

    /// <summary>The viewer's Export button, answered in the file dialog with the file name and the type of its extension.</summary>
    static void Export(Form report, string file)
    {
        ToolStripItem button = ClientSession.Get<ReportViewer>(report, "reportViewer1").Controls.OfType<ToolStrip>().Single().Items["exportButton"];
        ClientSession.Modal<Form>(() => button.PerformClick(), dialog =>
        {
            ComboBox[] boxes = dialog.Controls.OfType<ComboBox>().ToArray();
            ComboBox type = boxes.Single(b => b.GetType() == typeof(ComboBox) && b.DropDownStyle == ComboBoxStyle.DropDownList);
            type.SelectedIndex = type.Items.Cast<object>().ToList().FindIndex(i => i.ToString().EndsWith("(*" + Path.GetExtension(file) + ")"));
            boxes.Single(b => b.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
            ClientSession.PressToClose(dialog, (Button)dialog.AcceptButton);
        });
    }

    /// <summary>Exports to pdf and csv; the csv holds the shown rows (";"-separated, quoted where needed).</summary>
    static void ExportsShownRows(Form report, string dir, string name)
    {
        string pdf = Path.Combine(dir, name + ".pdf"), csv = Path.Combine(dir, name + ".csv");
        Export(report, pdf);
        Export(report, csv);
        Assert.Equal("%PDF-", new string(File.ReadAllText(pdf).Take(5).ToArray()));
        Func<string, string> quote = s => s.IndexOfAny(new[] { ';', '"' }) < 0 ? s : "\"" + s.Replace("\"", "\"\"") + "\"";
        Assert.Equal(Shown(report).Select(r => string.Join(";", r.Select(quote)).TrimEnd(';')), File.ReadAllLines(csv).Select(l => l.TrimEnd(';')));
    }

    /// <summary>A Teltonika FM4 record standing at 55.8 N 37.6 E: ignition (IO 1), analog 1 in mV (IO 9), an RFID card (IO 78) when card is not 0.</summary>
    static string Fm4(DateTime utc, bool ignition, double volts, long card)
    {
        return string.Format("08{0:X16}00{1:X8}{2:X8}0096000008000000{3:X2}01010{4}0109{5:X4}00{6}", (long)(utc - new DateTime(1970, 1, 1)).TotalMilliseconds,
            376000000, 558000000, card > 0 ? 3 : 2, ignition ? 1 : 0, (int)(volts * 1000), card > 0 ? "014E" + card.ToString("X16") : "00");
    }

    /// <summary>Checks the object nodes named names in a report screen's object tree.</summary>
    static void Tick(Form report, params string[] names)
    {
        foreach (TreeNode n in ClientSession.Get<TreeView>(report, "ObjectsTreeView").Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()))
            n.Checked = names.Contains(n.Text);
    }

    /// <summary>
    /// The company line and logo the reports print, shipped beside the client (the test host is the startup
    /// folder here), and the period in the main window's pickers: from before the track (t0, UTC) until now.
    /// </summary>
    static void SetUpReports(ClientSession s, DateTime t0)
    {
        MainForm.companyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "company.name");
        MainForm.logoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.jpg");
        foreach (string picker in new[] { "SinceDate", "SinceTime" }) s.Field<DateTimePicker>(picker).Value = t0.AddMinutes(-5).ToLocalTime();
        foreach (string picker in new[] { "ToDate", "ToTime" }) s.Field<DateTimePicker>(picker).Value = DateTime.Now;
    }

    [Fact]
    public void ReportScreensFetchShowAndExport()
    {
        string dir = Path.Combine(Path.GetTempPath(), "fm_h15_reports_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        using (ClientSession s = new ClientSession("fm_client_reports_test", (srv, login) =>
        {
            fmObjectGroup g = new fmObjectGroup("Колонна", "");
            Assert.Null(srv.createObjectGroup(login, ref g));
            // A fuel level gauge on analog 1: 1 V is 100 l.
            fmFuelSensor fuel = new fmFuelSensor { Name = "ДУТ бак", SensorId = 1, UseAntiAliasing = false };
            for (int v = 0; v <= 5; v++) fuel.Calibration.Add(v, v * 100);
            object truck = new fmIntelliTracX8 { Name = "КАМАЗ 101", IMEI = Truck, GroupId = g.Uid, Sensors = new List<fmSensor> { fuel } };
            Assert.Null(srv.createObject(login, ref truck, fmObjectClassEnum.OC_IntelliTracX8));
            object van = new fmIntelliTracX8 { Name = "Газель 7", IMEI = Van, GroupId = g.Uid };
            Assert.Null(srv.createObject(login, ref van, fmObjectClassEnum.OC_IntelliTracX8));
            // An FM4 with a tank gauge on analog 1 (10 V is 100 l) and the engine on sensor 9, and the driver of the card.
            fmTankFuelSensor tank = new fmTankFuelSensor { SensorId = 1, Name = "ДУТ бак", UseAntiAliasing = false };
            for (int v = 0; v <= 5; v++) tank.Calibration.Add(v * 10, v * 100);
            object tanker = new fmTeltonikaFM4 { Name = "МАЗ 501", IMEI = Tanker, GroupId = g.Uid, Sensors = new List<fmSensor> { tank, new fmMotoSensorClass { SensorId = 9, Name = "Двигатель" } } };
            Assert.Null(srv.createObject(login, ref tanker, fmObjectClassEnum.OC_TeltonikaFM4));
            fmDriver driver = new fmDriver { fio = "Петров П.П.", phone = "", rfid = Card };
            Assert.Null(srv.createDriver(login, ref driver));
            // Two places of 300 m on the truck's way north.
            foreach (string[] p in new[] { new[] { "Склад", "55.760" }, new[] { "Рынок", "55.850" } })
            {
                UserObjectClass u = new UserObjectClass { Name = p[0], Radius = 300, VisibleToAll = true };
                u.Points.Add(new UserObjectPointClass(double.Parse(p[1], CultureInfo.InvariantCulture), 37.6, 0));
                Assert.Null(srv.createUserObject(login, ref u));
            }
        }))
        {
            try
            {
                // 31 fixes a minute apart going north 0.005 deg (556 m) each, the fuel gauge from 3.00 V
                // down 0.02 V a fix (300 l -> 240 l).
                Assert.True(ClientSession.Pump(() => s.Host.Lines("terminals: 3") > 0));
                DateTime t0 = DateTime.UtcNow.AddMinutes(-45);
                // The fuel and moto-hours reports measure each local day on its own: the tracks stay before midnight if they would cross it.
                if (t0.ToLocalTime().Date != t0.AddMinutes(30).ToLocalTime().Date) t0 = t0.AddMinutes(-30);
                ServerTests.Terminal(s.Host, Enumerable.Range(0, 31).Select(i => string.Format(CultureInfo.InvariantCulture,
                    "text:{0},{1:yyyyMMddHHmmss},37.600000,{2:0.000000},40,0,150,8,0,0,0,{3:0.00},0.00", Truck, t0.AddMinutes(i), 55.750 + 0.005 * i, 3.00 - 0.02 * i)).ToArray());
                Assert.True(ClientSession.Pump(() => Convert.ToInt32(ServerTests.Scalar(s.Host.Db, "select count(*) from fm_titx8" + Truck)) == 31));
                // The FM4 standing over the same minutes, engine on from minute 5 to 25, its tank filled from 300 l to
                // 400 l at minute 20 after the card was read at minute 19; sent after the FM4 login with its IMEI.
                string fm4 = Path.Combine(dir, "fm4.hex");
                File.WriteAllLines(fm4, Enumerable.Range(0, 31).Select(i => Fm4(t0.AddMinutes(i), i >= 5 && i <= 25, i < 20 ? 30 : 40, i == 19 ? Card : 0)));
                Process terminal = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" \"{1}\" --port {2} --interval 0.1 --wait 0.5 --login {3}",
                    Path.Combine(ServerHost.Repo, "stubs", "terminal", "terminal.py"), fm4, s.Host.FortPort, Tanker)) { UseShellExecute = false, RedirectStandardOutput = true });
                terminal.StandardOutput.ReadToEnd();
                Assert.True(terminal.WaitForExit(20000));
                Assert.True(ClientSession.Pump(() => Convert.ToInt32(ServerTests.Scalar(s.Host.Db, "select count(*) from fm_t" + Tanker)) == 31));
                ClientSession.Pump(() => false, 2); // the poller finishes the batch's sensors

                SetUpReports(s, t0);
                TreeView objects = s.Field<TreeView>("ObjectsTreeView");
                objects.SelectedNode = objects.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Text == "КАМАЗ 101");

                // Fuel: the selected object, fuel at the start and end of the period, used, filled, drained, km.
                s.Click("fuelReportNewToolStripMenuItem");
                fmNewFuelReportForm2 fuelForm = s.Child<fmNewFuelReportForm2>();
                ClientSession.Get<Button>(fuelForm, "CreateButton").PerformClick();
                Assert.Equal(new[] { "1", "1", "КАМАЗ 101", "ДУТ бак", "300", "240", "60", "0", "0", 16.7.ToString() }, Shown(fuelForm).Single(r => r[3] == "ДУТ бак").Take(10));
                ExportsShownRows(fuelForm, dir, "fuel");

                // Device status: every object, at work when its last packet is recent, totals.
                s.Click("fmDevStatReportToolStripMenuItem");
                fmDeviceStatusReportForm statusForm = s.Child<fmDeviceStatusReportForm>();
                ClientSession.Get<Button>(statusForm, "CreateButton").PerformClick();
                List<string[]> status = Shown(statusForm);
                string lastPacket = t0.AddMinutes(30).ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");
                Assert.Contains(status, r => r[1] == "КАМАЗ 101" && r[5] == "Колонна" && r[6] == "В работе" && r[7] == lastPacket && r[10] == Truck);
                Assert.Contains(status, r => r[1] == "Газель 7" && r[6] == "Нет связи" && r[7] == "" && r[10] == Van);
                Assert.Equal(new[] { "3", "1", "2" }, status.Last().Take(3));
                ExportsShownRows(statusForm, dir, "status");

                // RFID: the tank's fill with the driver whose card was read before it.
                s.Click("rfidreportToolStripMenuItem");
                fmNewRFIDReportForm rfidForm = s.Child<fmNewRFIDReportForm>();
                Tick(rfidForm, "МАЗ 501");
                ClientSession.Get<Button>(rfidForm, "CreateButton").PerformClick();
                Assert.Equal(new[] { t0.AddMinutes(20).ToLocalTime().ToString("dd.MM.yy HH:mm"), "100", "300", "400", "Петров П.П." },
                    Shown(rfidForm).Where(r => r[9] == "ДУТ бак").Select(r => new[] { r[0], r[1], r[7], r[8], r[10] }).Single());

                // Moto-hours, over the screen's own period: the engine ran 20 minutes.
                s.Click("motorepToolStripMenuItem");
                fmMotoHoursReportForm motoForm = s.Child<fmMotoHoursReportForm>();
                Tick(motoForm, "МАЗ 501");
                foreach (string picker in new[] { "FirstDatedateTimePicker", "FirstTimedateTimePicker" }) ClientSession.Get<DateTimePicker>(motoForm, picker).Value = t0.AddMinutes(-5).ToLocalTime();
                foreach (string picker in new[] { "SecondDatedateTimePicker", "SecondTimedateTimePicker" }) ClientSession.Get<DateTimePicker>(motoForm, picker).Value = DateTime.Now;
                ClientSession.Get<Button>(motoForm, "CreateButton").PerformClick();
                DataGridView moto = ClientSession.Get<DataGridView>(motoForm, "dataGridView1");
                Assert.Equal(new object[] { "МАЗ 501", TimeSpan.FromMinutes(20) }, moto.Rows.Cast<DataGridViewRow>().Select(r => new[] { r.Cells["ObjectColumn"].Value, r.Cells["MotoHoursColumn"].Value }).Single());

                // The truck's days: 30 legs of 556 m, and the average speed over the time it ran.
                fmObject kamaz = s.Field<fmObjectGroupsGroup>("AllGroups").Groups.SelectMany(g => g.fmObjects).Single(o => o.Name == "КАМАЗ 101");
                List<DistanceDayReportClass> days = s.Form.getObjectMotoReport(kamaz, t0.AddMinutes(-5), DateTime.UtcNow, TimeZoneInfo.Local.GetUtcOffset(t0).TotalHours, 0);
                DistanceDayReportClass day = days.Single(d => d.RunTime > TimeSpan.Zero);
                Assert.Equal(16.7, Math.Round(day.Distance / 1000, 1));
                Assert.Equal(day.Distance / 1000 / day.RunTime.TotalHours, day.AvgSpeed, 6);

                // User objects: the visits to the ticked place; ticking another place and creating again shows its visits
                // (the first report hides the panel with the Create button, so the button's handler is called).
                s.Click("userObjReportToolStripMenuItem");
                fmNewUserObjectsReportForm placesForm = s.Child<fmNewUserObjectsReportForm>();
                Tick(placesForm, "КАМАЗ 101");
                Func<string, string[]> visits = place =>
                {
                    foreach (TreeNode n in ClientSession.Get<TreeView>(placesForm, "userObjTreeView").Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()))
                        n.Checked = n.Text == place;
                    typeof(fmNewUserObjectsReportForm).GetMethod("CreateButton_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(placesForm, new object[] { null, EventArgs.Empty });
                    return ClientSession.Get<System.Data.DataTable>(placesForm, "nObjectsTable").Rows.Cast<System.Data.DataRow>().Select(r => (string)r["nObjectNameColumn"]).ToArray();
                };
                Assert.Equal(new[] { "Склад (Число посещений: 1)" }, visits("Склад"));
                Assert.Equal(new[] { "Рынок (Число посещений: 1)" }, visits("Рынок"));
                Assert.Empty(s.Messages);
            }
            finally { Directory.Delete(dir, true); }
        }
    }

    [Fact]
    public void CerberReportScreens()
    {
        using (ClientSession s = new ClientSession("fm_client_cerber_test", (srv, login) =>
        {
            fmObjectGroup g = new fmObjectGroup("Колонна", "");
            Assert.Null(srv.createObjectGroup(login, ref g));
            // A fuel gauge on analog 1 (1 V is 10 l) raising a cerber alarm below 30 l.
            fmFuelSensor fuel = new fmFuelSensor { Name = "Бак", SensorId = 1, cerberAlarm = true };
            for (int v = 0; v <= 5; v++) fuel.Calibration.Add(v, v * 10);
            fuel.Priority.addPriority(fmPriorityEnum.P_Serious, 30, 20, "Мало топлива");
            object guard = new fmIntelliTracX8 { Name = "ГАЗ 302", IMEI = Guard, GroupId = g.Uid, Sensors = new List<fmSensor> { fuel } };
            Assert.Null(srv.createObject(login, ref guard, fmObjectClassEnum.OC_IntelliTracX8));
            // The operators' zone from 58.005 to 58.015 N.
            fmAlarmFeature zone = new fmAlarmFeature { Name = "Район 1", FeatureType = fmAlarmFeatureEnum.AF_AllowZone, Active = true, useForOperator = true };
            foreach (double[] p in new[] { new[] { 58.005, 56.24 }, new[] { 58.005, 56.26 }, new[] { 58.015, 56.26 }, new[] { 58.015, 56.24 } })
                zone.Points.Add(new fmAlarmFeaturePoint { Lat = p[0], Lon = p[1] });
            Assert.Null(srv.createAlarmFeature(login, ref zone));
        }, "cerber"))
        {
            // 10 fixes 2 minutes apart going north 0.002 deg (222 m) each from 58.000 N, in the zone from fix 3 to 7;
            // the gauge at 4 V (40 l), 2.5 V (25 l) at fix 5.
            Assert.True(ClientSession.Pump(() => s.Host.Lines("terminals: 1") > 0));
            DateTime t0 = DateTime.UtcNow.AddMinutes(-30);
            ServerTests.Terminal(s.Host, Enumerable.Range(0, 10).Select(i => string.Format(CultureInfo.InvariantCulture,
                "text:{0},{1:yyyyMMddHHmmss},56.250000,{2:0.000000},40,0,150,8,0,0,0,{3:0.00},0.00", Guard, t0.AddMinutes(2 * i), 58.000 + 0.002 * i, i == 5 ? 2.5 : 4)).ToArray());
            Assert.True(ClientSession.Pump(() => Convert.ToInt32(ServerTests.Scalar(s.Host.Db, "select count(*) from fm_titx8" + Guard)) == 10));
            Assert.True(ClientSession.Pump(() => Convert.ToInt32(ServerTests.Scalar(s.Host.Db, "select count(*) from fm_aitx8" + Guard)) > 0));

            SetUpReports(s, t0);

            // Operators' zones: the zones ticked, each object's visits to them.
            s.Click("operZoneReportToolStripMenuItem");
            fmOperatorsZonesReportForm zonesForm = s.Child<fmOperatorsZonesReportForm>();
            foreach (TreeNode n in ClientSession.Get<TreeView>(zonesForm, "ObjectsTreeView").Nodes) n.Checked = true;
            ClientSession.Get<Button>(zonesForm, "CreateButton").PerformClick();
            Func<int, string> at = m => t0.AddMinutes(m).ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
            string[] visit = Shown(zonesForm).Single(r => r[4] == "Район 1");
            Assert.Equal(new[] { "00:08:00", at(6), at(14) }, new[] { visit[0], visit[2], visit[3] });
            Assert.InRange(double.Parse(visit[1]), 1.10, 1.12); // km: 5 legs of 222 m, the one entering the zone too

            // Group actions: the cerber alarm of the object, in the zone it was raised in.
            s.Click("cerberGroupActRepToolStripMenuItem");
            fmAlarmGroupActionReportForm actionsForm = s.Child<fmAlarmGroupActionReportForm>();
            Tick(actionsForm, "ГАЗ 302");
            ClientSession.Get<Button>(actionsForm, "CreateButton").PerformClick();
            Assert.Equal(new[] { "ГАЗ 302", "Район 1", t0.AddMinutes(10).ToLocalTime().ToString() },
                Shown(actionsForm).Where(r => r[0] == "ГАЗ 302").Select(r => new[] { r[0], r[4], r[7] }).Single());
            Assert.Empty(s.Messages);
        }
    }
}
