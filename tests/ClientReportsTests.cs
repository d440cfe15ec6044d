extern alias client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FM_Library;
using PerpetuumSoft.Reporting.View;
using Xunit;
using client::ZenlaTor;

/// <summary>
/// Job C4: the report screens the main window's menus open fetch their report from the server for a
/// track the terminal stand-in sent, show it in the report viewer and export it through the viewer's
/// Export button.
/// </summary>
public class ClientReportsTests
{
    const string Truck = "1000000911", Van = "1000000912";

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
            ((Button)dialog.AcceptButton).PerformClick();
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

    [Fact]
    public void C4_ReportScreensFetchShowAndExport()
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
        }))
        {
            try
            {
                // 31 fixes a minute apart going north 0.005 deg (556 m) each, the fuel gauge from 3.00 V
                // down 0.02 V a fix (300 l -> 240 l).
                Assert.True(ClientSession.Pump(() => s.Host.Lines("terminals: 2") > 0));
                DateTime t0 = DateTime.UtcNow.AddMinutes(-45);
                ServerTests.Terminal(s.Host, Enumerable.Range(0, 31).Select(i => string.Format(CultureInfo.InvariantCulture,
                    "text:{0},{1:yyyyMMddHHmmss},37.600000,{2:0.000000},40,0,150,8,0,0,0,{3:0.00},0.00", Truck, t0.AddMinutes(i), 55.750 + 0.005 * i, 3.00 - 0.02 * i)).ToArray());
                Assert.True(ClientSession.Pump(() => Convert.ToInt32(ServerTests.Scalar(s.Host.Db, "select count(*) from fm_titx8" + Truck)) == 31));
                ClientSession.Pump(() => false, 2); // the poller finishes the batch's sensors

                // The company line and logo the reports print, shipped beside the client (the test host is the startup folder here).
                MainForm.companyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "company.name");
                MainForm.logoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.jpg");
                // The period in the main window's pickers: from before the track until now.
                foreach (string picker in new[] { "SinceDate", "SinceTime" }) s.Field<DateTimePicker>(picker).Value = t0.AddMinutes(-5).ToLocalTime();
                foreach (string picker in new[] { "ToDate", "ToTime" }) s.Field<DateTimePicker>(picker).Value = DateTime.Now;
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
                Assert.Equal(new[] { "2", "1", "1" }, status.Last().Take(3));
                ExportsShownRows(statusForm, dir, "status");
                Assert.Empty(s.Messages);
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
