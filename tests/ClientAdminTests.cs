/*
 * Logs a client in to a server host whose http_proxy points at the geocoding fixture's port, and
 * creates a division during setup. It then drives two forms through their controls. The SQL
 * console is opened by faking a held Ctrl key in mono's X11 keyboard state and invoking the status
 * label's mouse-down handler; a query runs and its row count and value are checked. The
 * address-by-coordinates dialog is then used in both directions, and no messages may be recorded.
 */
extern alias client;
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FM_Library;
using Xunit;
using client::ZenlaTor;

/// <summary>
/// The administrator's SQL console and the address and coordinates dialog, in a client logged in to a
/// server host that reaches the geocoding services stand-in as its proxy (http_proxy, as the README starts it).
/// </summary>
public class ClientAdminTests : IClassFixture<GeoServicesFixture>
{
    readonly GeoServicesFixture geo;

    public ClientAdminTests(GeoServicesFixture geo)
    {
        this.geo = geo;
    }

    [Fact]
    public void SqlConsoleAndAddressByCoordinates()
    {
        string proxy = Environment.GetEnvironmentVariable("http_proxy");
        // The variable is set only while the session is built, so the session's server host starts
        // with it. The finally block restores the previous value even when setup throws, so other
        // tests keep their own proxy setting.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + geo.Port);
        ClientSession s;
        try
        {
            s = new ClientSession("fm_admin_test", (srv, login) =>
            {
                fmObjectDivision d = new fmObjectDivision { name = "Отдел связи" };
                // The division gives the console query exactly one row to find; a null result is
                // taken as success.
                Assert.Null(srv.createDivision(login, ref d));
            });
        }
        finally { Environment.SetEnvironmentVariable("http_proxy", proxy); }
        using (s)
        {
            // Ctrl held (mono's X11 keyboard state) and a right click on the status line open the console.
            object keyboard = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            byte[] keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
            // Setting the high bit marks Ctrl as down. The finally below clears it so Ctrl does
            // not stay pressed for later input.
            keys[(int)Keys.ControlKey] = 0x80;
            try
            {
                // The protected handler is called through reflection with a right button, because
                // no real mouse event is sent.
                typeof(ToolStripItem).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(s.Field<ToolStripItem>("ConnectionStatusLabel"), new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
            }
            finally { keys[(int)Keys.ControlKey] = 0; }
            fmCustomQueryForm console = Application.OpenForms.OfType<fmCustomQueryForm>().Single();
            ClientSession.Get<TextBox>(console, "queryTextBox").Text = "select name from fm_division where name like 'Отдел%'";
            ClientSession.Get<Button>(console, "executeButton").PerformClick();
            DataTable rows = (DataTable)ClientSession.Get<DataGridView>(console, "resultDataGridView").DataSource;
            Assert.Equal("Строк: 1", ClientSession.Get<Label>(console, "statusLabel").Text);
            Assert.Equal("Отдел связи", rows.Rows[0]["name"]);
            console.Close();

            // The dialog answers both ways through the server and its geocoding services.
            s.Click("toolStripButton17");
            fmAddrByCoordForm dialog = Application.OpenForms.OfType<fmAddrByCoordForm>().Single();
            // Latitude is typed with a decimal comma and longitude with a dot, so the lookup is
            // exercised with both separators.
            ClientSession.Get<TextBox>(dialog, "latTextBox").Text = "55,7495";
            ClientSession.Get<TextBox>(dialog, "lonTextBox").Text = "37.5873";
            ClientSession.Get<Button>(dialog, "addressButton").PerformClick();
            Assert.Contains("Арбат, 36", ClientSession.Get<TextBox>(dialog, "addressTextBox").Text);
            ClientSession.Get<TextBox>(dialog, "addressTextBox").Text = "Москва, Тверская 13";
            ClientSession.Get<Button>(dialog, "coordButton").PerformClick();
            // The coordinates come back with a dot separator and six decimals.
            Assert.Equal("55.761600", ClientSession.Get<TextBox>(dialog, "latTextBox").Text);
            Assert.Equal("37.609400", ClientSession.Get<TextBox>(dialog, "lonTextBox").Text);
            dialog.Close();
            Assert.Empty(s.Messages);
        }
    }
}
