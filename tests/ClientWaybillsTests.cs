/*
 * Drives the client end to end against a fresh database. Seed fills it with a bus, two stops, an
 * allowed zone and two drivers, and the single test then works each dialog in turn: it sets
 * controls and presses buttons by their field names, then checks the saved rows through Sql. Later
 * steps rely on earlier ones. The carrier and the transport plan use the route made first, the
 * waybill and multi-zone use the seeded bus, and the voice stops and journal take the route at
 * index 0. Modal dialogs are filled inside ClientSession.Modal, which takes one action that opens
 * the dialog and another that fills it.
 */
extern alias client;
using System;
using System.Linq;
using System.Windows.Forms;
using FM_Library;
using Xunit;
using client::ZenlaTor;

// The client: waybills, multi-zones, routes, carriers, transportations, voice stops, the
// driver registration journal and driver cards, through MainForm's menu items and the dialogs'
// own buttons. Needs MariaDB, python3 and a display (xvfb-run).
public class ClientWaybillsTests
{
    /// <summary>
    /// ClientSession is given this name and Sql queries it, so the assertions read the same
    /// database the client writes.
    /// </summary>
    const string Db = "fm_client_waybills_test";

    /// <summary>A bus in its group, two stops, an allowed zone and two drivers.</summary>
    static void Seed(fmServer srv, string login)
    {
        fmObjectGroup g = new fmObjectGroup("Автобусы", "");
        // Each create call is asserted to return null. g goes by ref and its Uid is read on the
        // next line as the bus's GroupId, so the group must be created first.
        Assert.Null(srv.createObjectGroup(login, ref g));
        // The bus is typed object because createObject takes it by ref, and a ref argument must
        // match the parameter type exactly.
        object bus = new fmTK102 { Name = "ПАЗ 17", IMEI = "359586015820017", GroupId = g.Uid, PollTimeout = 1 };
        Assert.Null(srv.createObject(login, ref bus, fmObjectClassEnum.OC_TK102));
        foreach (string[] p in new[] { new[] { "Вокзал", "55.61" }, new[] { "Рынок", "55.62" } })
        {
            UserObjectClass u = new UserObjectClass { Name = p[0], Radius = 100, ShowOnMap = true, VisibleToAll = true };
            u.Points.Add(new UserObjectPointClass(double.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture), 37.6, 0));
            Assert.Null(srv.createUserObject(login, ref u));
        }
        fmAlarmFeature zone = new fmAlarmFeature { Name = "Депо", FeatureType = fmAlarmFeatureEnum.AF_AllowZone, Active = true };
        // Three corners make the allowed zone Депо a triangle.
        foreach (double[] p in new[] { new[] { 55.60, 37.59 }, new[] { 55.60, 37.61 }, new[] { 55.63, 37.61 } })
            zone.Points.Add(new fmAlarmFeaturePoint { Lat = p[0], Lon = p[1] });
        Assert.Null(srv.createAlarmFeature(login, ref zone));
        foreach (string fio in new[] { "Петров", "Сидоров" })
        {
            // rfid is taken from the name length, so the two drivers get different values: 6 for
            // Петров and 7 for Сидоров.
            fmDriver driver = new fmDriver { fio = fio, phone = "17", rfid = fio.Length };
            Assert.Null(srv.createDriver(login, ref driver));
        }
    }

    static T Get<T>(object form, string name) { return ClientSession.Get<T>(form, name); }

    static void Press(object form, string button) { Get<Button>(form, button).PerformClick(); }

    static string Sql(string sql) { return Convert.ToString(ServerTests.Scalar(Db, sql)); }

    static void Check(CheckedListBox list, string item)
    {
        // If no item has that text, FindIndex returns -1 and SetItemChecked throws, so a missing
        // item fails the test at once.
        list.SetItemChecked(list.Items.Cast<object>().ToList().FindIndex(o => o.ToString() == item), true);
    }

    /// <summary>Picks the stop named name in the stop picker that button opens.</summary>
    static void PickStop(object form, string button, string name)
    {
        ClientSession.Modal<fmSelectUserObjectForm>(() => Press(form, button), d =>
        {
            TreeView tree = Get<TreeView>(d, "objectsTreeView");
            // Only top-level nodes and their direct children are searched. First throws if no node
            // has that text.
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).First(n => n.Text == name);
            Press(d, "okButton");
        });
    }

    [Fact]
    public void RoutesCarriersWaybillsZonesAndDrivers()
    {
        using (ClientSession s = new ClientSession(Db, Seed))
        {
            // A route with two stops, 12 minutes between them.
            s.Click("маршрутыToolStripMenuItem1");
            fmRoutesForm routes = s.Child<fmRoutesForm>();
            Get<TextBox>(routes, "nameTextBox").Text = "17к";
            PickStop(routes, "addStopButton", "Вокзал");
            PickStop(routes, "addStopButton", "Рынок");
            // Row 1 is the second stop and cell 1 holds its driving minutes. The first stop is
            // expected to keep 0, as the next query shows.
            Get<DataGridView>(routes, "stopsDataGridView").Rows[1].Cells[1].Value = "12";
            Press(routes, "saveButton");
            Assert.Equal("Вокзал 0,Рынок 12", Sql("select group_concat(u.name, ' ', s.driving order by s.serial_number) from fm_stopping s join fm_userobjects u on u.uid=s.id_userobject join fm_routes r on r.uid=s.id_route where r.name='17к' and s.line=1"));
            // The grid's new-row placeholder is excluded, so exactly one saved route must be
            // listed.
            Assert.Single(Get<DataGridView>(routes, "routesDataGridView").Rows.Cast<DataGridViewRow>(), r => !r.IsNewRow);

            // A carrier serving the route with the bus; the bus is then busy for other carriers.
            s.Click("перевозчикиToolStripMenuItem1");
            fmCarrierForm carriers = s.Child<fmCarrierForm>();
            Get<TextBox>(carriers, "nameTextBox").Text = "Автоколонна 5";
            Check(Get<CheckedListBox>(carriers, "objectsCheckedListBox"), "ПАЗ 17");
            Check(Get<CheckedListBox>(carriers, "routesCheckedListBox"), "17к");
            Press(carriers, "saveButton");
            Assert.Equal("ПАЗ 17 17к", Sql("select concat(o.name, ' ', r.name) from fm_carrier c join fm_carrierobjects co on co.id_carrier=c.uid join fm_object o on o.uid=co.id_object join fm_carrierroutes cr on cr.id_carrier=c.uid join fm_routes r on r.uid=cr.id_route where c.name='Автоколонна 5'"));
            // After the save, the bus is no longer offered in the carrier's object list.
            Assert.Empty(Get<CheckedListBox>(carriers, "objectsCheckedListBox").Items);

            // Its transport plan: two departures, local times kept in UTC.
            s.Click("планПеревозокToolStripMenuItem");
            fmTransportationsForm plans = s.Child<fmTransportationsForm>();
            Get<ComboBox>(plans, "routeComboBox").SelectedIndex = 0;
            Get<TextBox>(plans, "flightsTextBox").Text = "7:05, 18:40";
            Check(Get<CheckedListBox>(plans, "objectsCheckedListBox"), "ПАЗ 17");
            Press(plans, "saveButton");
            // Turns a local clock time today, given in hours, into UTC "HH:mm". For example, 7:05
            // is passed as 7 + 5/60 hours.
            Func<double, string> utc = h => DateTime.Today.AddHours(h).ToUniversalTime().ToString("HH:mm");
            // Both sides are sorted because the UTC shift can reverse the order. At UTC+10, 7:05
            // becomes 21:05 and 18:40 becomes 08:40.
            Assert.Equal(string.Join(",", new[] { utc(7 + 5 / 60.0), utc(18 + 40 / 60.0) }.OrderBy(t => t)), Sql("select group_concat(`time` order by `time`) from fm_transpflights"));

            // A waybill for the bus to both stops, made in the editor the waybill list opens.
            s.Click("списокЗаданийToolStripMenuItem");
            fmAllWayListsForm waybills = s.Child<fmAllWayListsForm>();
            Press(waybills, "addButton");
            // The waybill editor is found among the open forms rather than through Modal. Single
            // fails if there is none or more than one.
            fmCreateWayListForm editor = Application.OpenForms.OfType<fmCreateWayListForm>().Single();
            Get<TextBox>(editor, "nameTextBox").Text = "Рейс 1";
            Get<ComboBox>(editor, "objectComboBox").SelectedIndex = 0;
            PickStop(editor, "addPointButton", "Вокзал");
            PickStop(editor, "addPointButton", "Рынок");
            Get<DataGridView>(editor, "pointsDataGridView").Rows[1].Cells["InTimeColumn"].Value = DateTime.Today.AddHours(10.5);
            Press(editor, "saveButton");
            Assert.Equal("ПАЗ 17 Вокзал,Рынок", Sql("select concat(o.name, ' ', group_concat(u.name order by p.porder)) from fm_taskway t join fm_object o on o.uid=t.objuid join fm_taskwaypoint p on p.taskuid=t.uid join fm_userobjects u on u.uid=p.userobj1 where t.name='Рейс 1'"));
            Assert.Equal(DateTime.Today.AddHours(10.5).ToUniversalTime(), Convert.ToDateTime(ServerTests.Scalar(Db, "select intime1 from fm_taskwaypoint where porder=1")));
            // The list form shows the new waybill's name in its first row once the editor saves.
            Assert.Equal("Рейс 1", Get<DataGridView>(waybills, "tasksDataGridView").Rows[0].Cells[0].Value);

            // A multi-zone of the allowed zone for the bus.
            s.Click("multZonesToolStripMenuItem");
            fmAllMultiZonesForm multi = s.Child<fmAllMultiZonesForm>();
            Get<TextBox>(multi, "nameTextBox").Text = "Линия 17";
            Check(Get<CheckedListBox>(multi, "zonesCheckedListBox"), "Депо");
            Check(Get<CheckedListBox>(multi, "objectsCheckedListBox"), "ПАЗ 17");
            Press(multi, "saveButton");
            Assert.Equal("Депо ПАЗ 17", Sql("select concat(z.name, ' ', o.name) from fm_multalarmfeat m join fm_multalarmzones mz on mz.alarmfid=m.uid join fm_alarmfeature z on z.uid=mz.zoneid join fm_multalarmobject mo on mo.alarmfid=m.uid join fm_object o on o.uid=mo.objid where m.name='Линия 17'"));

            // The voice stops of the route.
            s.Click("voiceStopsToolStripMenuItem");
            fmAllVoiceStopsForm voice = Application.OpenForms.OfType<fmAllVoiceStopsForm>().Single();
            // The route is selected, not checked, and that alone is expected to fill stopsListBox
            // with the route's stops in order.
            Get<CheckedListBox>(voice, "routesCheckedListBox").SelectedIndex = 0;
            Assert.Equal(new[] { "Вокзал", "Рынок" }, Get<ListBox>(voice, "stopsListBox").Items.Cast<string>().ToArray());

            // A driver card.
            s.Click("fmDriverCardsToolStripMenuItem");
            fmAllDriverCardsForm cards = s.Child<fmAllDriverCardsForm>();
            ClientSession.Modal<fmDriverCardForm>(() => Press(cards, "addButton"), d =>
            {
                Get<TextBox>(d, "fioTextBox").Text = "Сидоров С. С.";
                Get<TextBox>(d, "tabelTextBox").Text = "1717";
                Press(d, "saveButton");
            });
            Assert.Equal("1717", Sql("select tabel from fm_drivercard where fio='Сидоров С. С.'"));
            Assert.Equal("Сидоров С. С.", Get<DataGridView>(cards, "cardsDataGridView").Rows[0].Cells[0].Value);

            // The driver on the route from 06:00 to 14:00 today, in the registration journal.
            s.Click("regDriverJournalToolStripMenuItem");
            fmDriverRegJournalForm journal = s.Child<fmDriverRegJournalForm>();
            ClientSession.Modal<fmCreateRegDriverForm>(() => Press(journal, "addButton"), d =>
            {
                ComboBox drivers = Get<ComboBox>(d, "driverComboBox");
                // The driver is chosen by exact text, not by position, so the order of the list
                // does not matter.
                drivers.SelectedIndex = drivers.FindStringExact("Сидоров");
                Get<ComboBox>(d, "routeComboBox").SelectedIndex = 0;
                Get<DateTimePicker>(d, "startdateTimePicker").Value = DateTime.Today.AddHours(6);
                Get<DateTimePicker>(d, "stopdateTimePicker").Value = DateTime.Today.AddHours(14);
                Press(d, "saveButton");
            });
            // The shift start is expected in fm_driverreg as the UTC form of 06:00 local.
            Assert.Equal(DateTime.Today.AddHours(6).ToUniversalTime(), Convert.ToDateTime(ServerTests.Scalar(Db, "select starttime from fm_driverreg r join fm_drivers d on d.uid=r.driver join fm_routes t on t.uid=r.route where d.fio='Сидоров' and t.name='17к'")));
            // The journal grid is read only after refresh, and the new registration is expected in
            // its first row.
            Press(journal, "refreshButton");
            Assert.Equal("Сидоров", Get<DataGridView>(journal, "regDataGridView").Rows[0].Cells[0].Value);
            // Every step is expected to finish without any message being recorded by the session.
            Assert.Empty(s.Messages);
        }
    }
}
