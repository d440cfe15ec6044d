extern alias client;
using System;
using System.Drawing;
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
/// The client's agro menu: cultures, an agro group and a zone (on the GMO map, its boundary read
/// from a GRN file), objects set to zones, implements (tiles) and the journal of implements attached
/// to objects, made through the menu's windows and their own buttons; the rows the server writes are
/// read back from its database.
/// </summary>
[Collection("Database")]
public class ClientAgroTests
{
    const string Db = "fm_client_agro_test";

    static T Open<T>(ClientSession s, string item) where T : Form
    {
        s.Click(item);
        return s.Child<T>();
    }

    static T Get<T>(object form, string name)
    {
        return ClientSession.Get<T>(form, name);
    }

    static void Press(Form form, string button)
    {
        Get<Button>(form, button).PerformClick();
    }

    static string Sql(string sql)
    {
        return Convert.ToString(ServerTests.Scalar(Db, sql), CultureInfo.InvariantCulture);
    }

    static string Rows(DataGridViewRow[] rows)
    {
        return string.Join(" | ", rows.Select(r => string.Join(",", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))));
    }

    /// <summary>The nodes of the zones' tree grid or of one of its nodes.</summary>
    static DataGridViewRow[] Nodes(object owner)
    {
        return Get<System.Collections.IEnumerable>(owner, "Nodes").Cast<DataGridViewRow>().ToArray();
    }

    /// <summary>Runs open, which shows a file dialog (mono's), and opens path through its file name box and Open button.</summary>
    static void OpenFile(Action open, string path)
    {
        ClientSession.Modal<Form>(open, d =>
        {
            BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
            object dialog = d.GetType().GetField("owner", own).GetValue(d);
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", own).GetValue(dialog)).Text = path;
            ClientSession.PressToClose(d, (Button)typeof(FileDialog).GetField("openSaveButton", own).GetValue(dialog));
        });
    }

    [Fact]
    public void CulturesZoneObjectsTileAndJournal()
    {
        using (ClientSession s = new ClientSession(Db, (srv, login) =>
        {
            fmObjectGroup g = new fmObjectGroup("Техника", "");
            Assert.Null(srv.createObjectGroup(login, ref g));
            foreach (string[] o in new[] { new[] { "Комбайн 3", "359586015827003" }, new[] { "Трактор 7", "359586015827007" } })
            {
                object tk = new fmTK102 { Name = o[0], IMEI = o[1], GroupId = g.Uid };
                Assert.Null(srv.createObject(login, ref tk, fmObjectClassEnum.OC_TK102));
            }
        }))
        {
            string tractor = Sql("select uid from fm_object where name='Трактор 7'");

            // Two cultures, green as a new one is.
            fmAllCulturesForm cultures = Open<fmAllCulturesForm>(s, "agroCultToolStripMenuItem");
            foreach (string name in new[] { "Рожь", " Пшеница " })
            {
                Get<TextBox>(cultures, "nameTextBox").Text = name;
                Press(cultures, "saveButton");
            }
            int green = Color.Green.ToArgb();
            Assert.Equal("Рожь;" + green + ",Пшеница;" + green, Sql("select group_concat(name, ';', color order by uid) from fm_agro_culture"));
            cultures.Close();

            // An agro group and, on the GMO map, a wheat zone in it whose boundary comes from a GRN file.
            fmAllAgroZonesForm zones = Open<fmAllAgroZonesForm>(s, "agroZonesToolStripMenuItem");
            Press(zones, "createGroupButton");
            fmCreateAgroGroupForm group = Application.OpenForms.OfType<fmCreateAgroGroupForm>().Single();
            Get<TextBox>(group, "nameTextBox").Text = "Север";
            Press(group, "okButton");
            s.Click("gmoMapToolStripMenuItem");
            Press(zones, "createZoneButton");
            fmCreateAgroZoneForm zone = Application.OpenForms.OfType<fmCreateAgroZoneForm>().Single();
            Get<TextBox>(zone, "nameTextBox").Text = "Поле 1";
            ComboBox cultureBox = Get<ComboBox>(zone, "cultureComboBox");
            cultureBox.SelectedIndex = cultureBox.FindStringExact("Пшеница");
            string grn = Path.Combine(s.Host.Dir, "pole.grn");
            File.WriteAllLines(grn, new[] { "AGRO-MAP", "N55.750000,E37.600000", "N55.759000,E37.600000", "N55.759000,E37.616000", "N55.750000,E37.616000" });
            OpenFile(() => Press(zone, "importButton"), grn);
            Press(zone, "saveButton");
            Assert.Empty(s.Messages);
            Assert.Equal("Поле 1;" + Sql("select uid from fm_agrozonegroup where name='Север'") + ";" + Sql("select uid from fm_agro_culture where name='Пшеница'") + ";" + Sql("select groupid from fm_user where login='Admin'"),
                Sql("select concat_ws(';', name, zonegroupid, cultureid, groupid) from fm_agrozone"));
            Assert.Equal("55.75,37.6 55.759,37.6 55.759,37.616 55.75,37.616", Sql("select group_concat(lat, ',', lon order by uid separator ' ') from fm_agropoint"));
            // 0.009° of latitude by 0.016° of longitude at 55.75° N: 1002 m by 1005 m, 100.6 ha on the UTM plane.
            DataGridViewRow north = Assert.Single(Nodes(Get<DataGridView>(zones, "treeGridView1")));
            Assert.Equal("Поле 1,,,100.6,Пшеница", Rows(Nodes(north)));
            zones.Close();

            // The culture of the zone is kept; the other one is deleted.
            s.MessageAnswer = DialogResult.Yes;
            cultures = Open<fmAllCulturesForm>(s, "agroCultToolStripMenuItem");
            DataGridView cultureRows = Get<DataGridView>(cultures, "culturesDataGridView");
            foreach (int row in new[] { 1, 0 })
            {
                cultureRows.CurrentCell = cultureRows.Rows[row].Cells[0];
                Press(cultures, "deleteButton");
            }
            Assert.Equal(new[] { "Культура задана для участка 'Поле 1'", "Удалить культуру 'Рожь'?" }, s.Messages);
            Assert.Equal("Пшеница", Sql("select group_concat(name) from fm_agro_culture"));
            cultures.Close();

            // The tractor works in that zone.
            fmSetObjsToAgroZonesForm objs = Open<fmSetObjsToAgroZonesForm>(s, "setObjToZonesToolStripMenuItem");
            ListBox objects = Get<ListBox>(objs, "objectsListBox");
            objects.SelectedIndex = objects.FindStringExact("Трактор 7");
            CheckedListBox zoneBoxes = Get<CheckedListBox>(objs, "zonesCheckedListBox");
            Assert.Equal("Север / Поле 1", zoneBoxes.Items.Cast<string>().Single());
            zoneBoxes.SetItemChecked(0, true);
            Press(objs, "saveButton");
            Assert.Equal(tractor + ">" + Sql("select uid from fm_agrozone"), Sql("select group_concat(objid, '>', zoneid) from fm_agroobjs"));
            objs.Close();

            // An implement, attached to the tractor today.
            fmAllAgroTailsForm tiles = Open<fmAllAgroTailsForm>(s, "agroTilesToolStripMenuItem");
            Get<TextBox>(tiles, "nameTextBox").Text = "Сеялка";
            Get<TextBox>(tiles, "rfidTextBox").Text = "4401";
            Get<TextBox>(tiles, "widthTextBox").Text = "5,4";
            Press(tiles, "saveButton");
            Assert.Equal("Сеялка;4401;5.4", Sql("select concat_ws(';', name, rfid, width) from fm_agrotail"));
            tiles.Close();

            fmRegTilesJournalForm journal = Open<fmRegTilesJournalForm>(s, "regTilesToolStripMenuItem");
            ComboBox objectBox = Get<ComboBox>(journal, "objectComboBox"), tileBox = Get<ComboBox>(journal, "tileComboBox");
            objectBox.SelectedIndex = objectBox.FindStringExact("Трактор 7");
            tileBox.SelectedIndex = tileBox.FindStringExact("Сеялка");
            Press(journal, "addButton");
            Assert.Equal(tractor + ";" + Sql("select uid from fm_agrotail") + ";" + DateTime.Today.ToString("yyyy-MM-dd 00:00:00"),
                Sql("select group_concat(concat_ws(';', objid, tileid, date_format(regtime, '%Y-%m-%d %T'))) from fm_objtails"));
            Press(journal, "refreshButton");
            Assert.Equal(DateTime.Today.ToShortDateString() + ",Трактор 7,Сеялка", Rows(Get<DataGridView>(journal, "regDataGridView").Rows.Cast<DataGridViewRow>().ToArray()));
        }
    }
}
