extern alias client;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FM_Library;
using Xunit;
using client::ZenlaTor;

// The client's sensor history from its local store (FM2LocalStorage), filled through the
// main window's "fill local storage" dialog from a server host process (ClientSession).
[Collection("Database")]
public class ClientLocalStorageTests
{
    [Fact]
    public void FilledLocalStorageShowsSensorHistoryByName()
    {
        string store = Path.GetDirectoryName(typeof(FM2LocalStorage.FM2LocalStorage).Assembly.Location) + "\\fm2ls.db3";
        if (File.Exists(store)) File.Delete(store);
        // A truck whose fuel gauge on analog 1 reads volts as litres (1 V = 10 l).
        using (ClientSession s = new ClientSession("fm_h16a_ls", (srv, login) =>
        {
            fmFuelSensor tank = new fmFuelSensor { Name = "Бак", SensorId = 1 };
            for (int k = 0; k <= 5; k++) tank.Calibration.Add(k, 10 * k);
            fmObjectGroup g = new fmObjectGroup("Грузовики", "");
            Assert.Null(srv.createObjectGroup(login, ref g));
            object truck = new fmIntelliTracX8 { Name = "КАМАЗ 102", IMEI = "1000000702", GroupId = g.Uid, Sensors = new List<fmSensor> { tank } };
            Assert.Null(srv.createObject(login, ref truck, fmObjectClassEnum.OC_IntelliTracX8));
        }))
        {
            // Five fixes a minute apart, the gauge at 1..5 V.
            s.Host.WaitFor("terminals: 1", 20);
            DateTime t0 = DateTime.UtcNow.AddMinutes(-10);
            ServerTests.Terminal(s.Host, Enumerable.Range(0, 5).Select(i => string.Format(CultureInfo.InvariantCulture,
                "text:1000000702,{0:yyyyMMddHHmmss},37.600000,{1:0.000000},40,0,150,8,0,0,0,{2:0.00},0.00", t0.AddMinutes(i), 55.75 + 0.005 * i, i + 1)).ToArray());
            Assert.True(ClientSession.Pump(() => Convert.ToInt32(ServerTests.Scalar(s.Host.Db, "select count(*) from fm_titx81000000702")) == 5));

            s.Click("fillLocalStorageToolStripMenuItem");
            fmFillLocalStorageForm fill = Application.OpenForms.OfType<fmFillLocalStorageForm>().Single();
            CheckedListBox objects = ClientSession.Get<CheckedListBox>(fill, "objectsCheckedListBox");
            objects.SetItemChecked(0, true);
            ClientSession.Get<Button>(fill, "fillButton").PerformClick();
            Assert.Equal("Готово", ClientSession.Get<Label>(fill, "statusLabel").Text);
            fill.Close();
            using (SQLiteConnection c = new SQLiteConnection("Data Source = " + store))
            {
                c.Open();
                Assert.Equal(5L, (long)new SQLiteCommand("select count(*) from fm_ditx81000000702", c).ExecuteScalar());
            }

            // The period of the main window's pickers: from a minute before the first fix till now.
            s.Field<DateTimePicker>("SinceDate").Value = s.Field<DateTimePicker>("SinceTime").Value = t0.AddMinutes(-1).ToLocalTime();
            s.Form.ObjectsTreeView.SelectedNode = s.Form.ObjectsTreeView.Nodes[0].Nodes[0];
            s.Click("журналДатчиковновыйToolStripMenuItem");
            fnNewUnitsDataHistoryForm history = s.Child<fnNewUnitsDataHistoryForm>();
            CheckedListBox sensors = ClientSession.Get<CheckedListBox>(history, "UnitsListBox");
            Assert.Equal(new[] { "Бак" }, sensors.Items.Cast<object>().Select(sensors.GetItemText));
            sensors.SetItemChecked(0, true);
            ClientSession.Get<Button>(history, "ShowButton").PerformClick();
            DataGridView grid = ClientSession.Get<DataGridView>(history, "dataGridView1");
            // One row per fix, the gauge's litres as the calibration gives them.
            string litres = ((fmObject)s.Form.ObjectsTreeView.SelectedNode.Tag).Sensors[0].Uid + "_";
            Assert.Equal(new[] { "10", "20", "30", "40", "50" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Convert.ToString(r.Cells[litres].Value)));
        }
    }
}
