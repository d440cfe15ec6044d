/*
 * Drives the client's main window through ClientSession to test objects end to end. The first test
 * makes a group and two objects through modal dialogs, checks them in the object tree and in the
 * server's database, then runs the search form on the name, state number and VIN fields. The
 * second test creates its group and object on the server in the setup callback and sends a
 * terminal fix. It then opens an offline GM map and compares rendered pixels around the car before
 * and after ticking. Found, NewObject and Pixels wrap the lookups of controls by name.
 */
extern alias client;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FM_Library;
using MySql.Data.MySqlClient;
using Xunit;
using client::ZenlaTor;

/// <summary>
/// The client's objects (005): groups and objects made through MainForm's menu and its dialogs, the
/// object search of the main window, and the object tree's ticks drawing the cars on an open map.
/// </summary>
public class ClientObjectsTests
{
    /// <summary>
    /// Types the text, presses search and returns the names of the result list's fmObject items;
    /// OfType skips any other item.
    /// </summary>
    static List<string> Found(fmSearchObjectForm search, string text)
    {
        ClientSession.Get<TextBox>(search, "searchTextBox").Text = text;
        ClientSession.Get<Button>(search, "searchButton").PerformClick();
        return ClientSession.Get<ListBox>(search, "resultListBox").Items.OfType<fmObject>().Select(o => o.Name).ToList();
    }

    static void NewObject(ClientSession s, fmObjectClassEnum type, string name, string imei, string stateNumber, string vin)
    {
        // The first delegate opens the dialog from the menu item; the second fills its fields and
        // confirms with OK.
        ClientSession.Modal<NewObjectForm>(() => s.Click("newObjectToolStripMenuItem"), d =>
        {
            ClientSession.Get<TextBox>(d, "nameTextBox").Text = name;
            ClientSession.Get<TextBox>(d, "imeiTextBox").Text = imei;
            ClientSession.Get<TextBox>(d, "stateNumberTextBox").Text = stateNumber;
            ClientSession.Get<TextBox>(d, "vinTextBox").Text = vin;
            // The class is chosen by assigning the enum value itself, so this relies on the combo
            // box holding fmObjectClassEnum items.
            ClientSession.Get<ComboBox>(d, "classComboBox").SelectedItem = type;
            ClientSession.Get<Button>(d, "okButton").PerformClick();
        });
    }

    [Fact]
    public void GroupAndObjectsMadeThroughTheDialogsAreFoundByTheSearchButtonOnTheChosenField()
    {
        using (ClientSession s = new ClientSession("fm_clobjects_test"))
        {
            ClientSession.Modal<AddGroupForm>(() => s.Click("AddgroupToolStripMenuItem"), d =>
            {
                ClientSession.Get<TextBox>(d, "nameTextBox").Text = "Колонна";
                ClientSession.Get<Button>(d, "okButton").PerformClick();
            });
            NewObject(s, fmObjectClassEnum.OC_TK102, "МАЗ 501", "359586015829801", "А111АА77", "XTA21099000000001");
            NewObject(s, fmObjectClassEnum.OC_IntelliTracX8, "ГАЗ 302", "1000000901", "В222ВВ", "WDB9066331S000002");
            Assert.Empty(s.Messages);
            TreeNode group = Assert.Single(s.Form.ObjectsTreeView.Nodes.Cast<TreeNode>());
            Assert.Equal("Колонна", group.Text);
            // Sorted here so the assertion does not depend on the order the tree lists its
            // children in.
            Assert.Equal(new[] { "ГАЗ 302", "МАЗ 501" }, group.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(n => n));
            using (MySqlConnection c = ServerHost.Open(s.Host.Db))
            {
                // Joins each object to its group and packs name, state number, VIN and group name
                // into one '|'-joined string, ordered by name so the rows can be compared to a
                // fixed array.
                MySqlCommand cmd = new MySqlCommand("select concat(o.name,'|',o.statenumber,'|',o.vin,'|',g.name) from fm_object o join fm_objectgroup g on g.uid=o.groupid order by o.name", c);
                List<string> rows = new List<string>();
                using (MySqlDataReader r = cmd.ExecuteReader()) while (r.Read()) rows.Add(r.GetString(0));
                Assert.Equal(new[] { "ГАЗ 302|В222ВВ|WDB9066331S000002|Колонна", "МАЗ 501|А111АА77|XTA21099000000001|Колонна" }, rows);
            }

            // The search button opens the search on the field its drop-down chose (the name at start).
            s.Field<ToolStripSplitButton>("SearchSplitButton").PerformButtonClick();
            fmSearchObjectForm search = Application.OpenForms.OfType<fmSearchObjectForm>().Single();
            try
            {
                // At start the search is on the name, and lowercase "маз" finds "МАЗ 501", so the
                // match ignores case; "в222" is a state number and finds nothing yet.
                Assert.Equal(new[] { "МАЗ 501" }, Found(search, "маз"));
                Assert.Empty(Found(search, "в222"));
                // Switching the field through the split button's menu applies to the search form
                // already open, so the same text now gives different results.
                s.Click("stateNumberToolStripMenuItem");
                Assert.Equal(new[] { "ГАЗ 302" }, Found(search, "в222"));
                Assert.Empty(Found(search, "маз"));
                s.Click("vINcodeToolStripMenuItem");
                Assert.Equal(new[] { "МАЗ 501" }, Found(search, "xta21"));
                Assert.Empty(Found(search, "в222"));
            }
            finally { search.Close(); }
        }
    }

    /// <summary>Pixels of the map's square of side 2 * half around (x, y), as the map window draws itself.</summary>
    static int[] Pixels(GMForm map, Point p, int half)
    {
        // Renders the whole map control to a bitmap and collects the ARGB of each pixel in the
        // half-open square from x-half to x+half and y-half to y+half; with half 40 that is 80 ×
        // 80 = 6400 values. The square must lie inside the bitmap or GetPixel throws.
        using (Bitmap b = new Bitmap(map.MainMap.Width, map.MainMap.Height))
        {
            map.MainMap.DrawToBitmap(b, new Rectangle(0, 0, b.Width, b.Height));
            List<int> px = new List<int>();
            for (int x = p.X - half; x < p.X + half; x++)
                for (int y = p.Y - half; y < p.Y + half; y++)
                    px.Add(b.GetPixel(x, y).ToArgb());
            return px.ToArray();
        }
    }

    [Fact]
    public void TickingAnObjectOrItsGroupDrawsOrHidesItsCarOnTheOpenMap()
    {
        using (ClientSession s = new ClientSession("fm_clticks_test", (srv, login) =>
        {
            fmObjectGroup g = new fmObjectGroup("Колонна", "");
            Assert.Null(srv.createObjectGroup(login, ref g));
            object o = new fmIntelliTracX8 { Name = "ГАЗ 302", IMEI = "1000000901", GroupId = g.Uid };
            Assert.Null(srv.createObject(login, ref o, fmObjectClassEnum.OC_IntelliTracX8));
        }))
        {
            // A fix of the object, which the client's refresh brings in.
            ServerTests.Terminal(s.Host, string.Format(CultureInfo.InvariantCulture,
                "text:1000000901,{0:yyyyMMddHHmmss},56.300000,58.050000,40,0,150,8,0,0,0,0.00,0.00", DateTime.UtcNow.AddMinutes(-1)));
            // The client's own object, keyed by the type prefix and IMEI; Pump waits up to 60 for
            // the refresh to give it a non-zero latitude.
            fmObject car = s.Field<fmObjectGroupsGroup>("AllGroups").getObject("itx81000000901");
            Assert.True(ClientSession.Pump(() => car.Lat != 0, 60), "no position");

            // An offline GM map window, centred on the car.
            string dir = Path.Combine(Path.GetTempPath(), "clticks" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "test.gm");
            File.WriteAllLines(file, new[] { "BaseType=OSM_Mapnik", "isOnline=False", "CacheDir=" + Path.Combine(dir, "GM"), "GM_Level=12", "MapLon=56.25", "MapLat=58" });
            s.Form.MainConfig.TCP.GMOnline = false;
            s.Form.LoadGMap(file);
            GMForm map = s.Child<GMForm>();
            map.ClientSize = new Size(400, 400);
            // Centres on the car and takes its screen point; bare is the map with no car drawn,
            // the baseline for the checks below.
            MapsPattern.SetMapCenter(map, car.Lat, car.Lon);
            Point at = new Point((int)map.MainMap.GeoToX(car.Lon), (int)map.MainMap.GeoToY(car.Lat));
            int[] bare = Pixels(map, at, 40);

            TreeNode group = Assert.Single(s.Form.ObjectsTreeView.Nodes.Cast<TreeNode>());
            TreeNode node = Assert.Single(group.Nodes.Cast<TreeNode>());
            Assert.False(node.Checked);
            Assert.False(car.ShowOnMap);
            // Setting the tick in code runs the tree's check handling, which sets ShowOnMap and
            // draws the car, so the pixels around its point change.
            node.Checked = true;
            Assert.True(car.ShowOnMap);
            Assert.NotEqual(bare, Pixels(map, at, 40));

            // The group's tick sets its objects' ticks.
            group.Checked = true;
            // Unticking the group clears its object's tick and ShowOnMap, and the square matches
            // the bare map pixel for pixel again.
            group.Checked = false;
            Assert.False(node.Checked);
            Assert.False(car.ShowOnMap);
            Assert.Equal(bare, Pixels(map, at, 40));
        }
    }
}
