/*
 * Drives the client's TelriNix mode end to end. A ClientSession seeds one camera through the
 * server's API and puts incident cards and their types straight into the tables, then drops its
 * own connection, and Start opens a new main window through its real Load, writing appl.cfg with
 * the host's port and closing the logo dialog. The test clicks main window items, fills dialog
 * controls reached through ClientSession.Get, and checks the stored rows with Rows. MainForm's
 * statics are shared by every window in the process, so they are set before the restart and put
 * back in the finally block, where both config files are also deleted.
 */
extern alias client;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FM_Library;
using MySql.Data.MySqlClient;
using Xunit;
using client::ZenlaTor;

/// <summary>
/// The TelriNix mode (telrinix.cfg beside the client) in a client started with its own Load, which reads
/// telrinix.cfg and appl.cfg (the server's port) and connects. Incident cards and their types come from
/// outside (the KUSP register import), so they are put in the tables; everything else goes through the
/// main window's items and the dialogs' buttons.
/// </summary>
public class ClientTelriNixTests
{
    /// <summary>
    /// The database ServerHost is given through ClientSession; Rows reads the same one.
    /// </summary>
    const string Db = "fm_telrinix_test";

    static DataTable Rows(string sql)
    {
        DataTable t = new DataTable();
        // Each query opens its own connection, which is disposed once the table is filled.
        using (MySqlConnection c = ServerHost.Open(Db)) new MySqlDataAdapter(sql, c).Fill(t);
        return t;
    }

    static void SetStatic(string name, object value)
    {
        // Public or not; an unknown name makes GetField return null, so SetValue throws.
        typeof(MainForm).GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    /// <summary>A main window started as `autorun`: its Load reads the files beside the client, shows the logo and connects.</summary>
    static MainForm Start(ServerHost host)
    {
        // With autorun and the administrator's login and password, no login dialog is shown.
        MainForm form = new MainForm(new[] { "autorun", "login=" + ClientSession.Login, "password=" + ClientSession.Password });
        OptionsClass cfg = new OptionsClass();
        cfg.TCP.Port = host.TcpPort;
        cfg.TCP.CheckUpdate = false;
        cfg.TCP.isFirstRun = false;
        // Load reads appl.cfg beside the client, so the options are serialised there, replacing
        // any file already present; the finally block deletes it.
        using (FileStream fs = File.Create(Path.Combine(Application.StartupPath, "appl.cfg")))
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(fs, cfg);
        // Show runs Load, which shows the logo modally; Modal closes it once it is seen and fails
        // if it never appears.
        ClientSession.Modal<fmTelriNixLogoForm>(() => form.Show(), logo => logo.Close());
        // Load has to finish connecting before Show returns.
        Assert.True(form.IsConnected);
        return form;
    }

    static void Click(MainForm form, string item)
    {
        ((ToolStripItem)typeof(MainForm).GetField(item, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).PerformClick();
    }

    static void Stop(MainForm form)
    {
        // Lets the finally block stop both windows whether or not they were started.
        if (form == null) return;
        // Disconnect(true) only while connected, as ClientSession.Dispose does, then the window is
        // disposed.
        if (form.IsConnected) typeof(MainForm).GetMethod("Disconnect", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { true });
        form.Dispose();
    }

    [Fact]
    public void CamerasCardsDivisionsStatisticsAndOptions()
    {
        // This file beside the client is what turns the mode on.
        string cfgFile = Path.Combine(Application.StartupPath, "telrinix.cfg");
        // Declared outside the try so the finally block can stop them.
        MainForm form = null, restarted = null;
        using (ClientSession s = new ClientSession(Db, (srv, login) =>
        {
            fmCam cam = new fmCam { name = "Камера Тверская", groupId = -1, moniker = "http://127.0.0.1/1.jpg", location = "ул. Тверская, 1", lat = 55.7572, lon = 37.6134 };
            Assert.Null(srv.createCam(login, ref cam));
            // Cards started 3, 2 and 1 hours ago, all inside card_hours=48: two of type 5 and one
            // of type 6, giving the list's count of 3 and the statistics' 2 and 1.
            using (MySqlConnection c = ServerHost.Open(Db))
                new MySqlCommand("insert into fm_kuspcard_types (crd_id,crd_type) values (5,'Кража'),(6,'Драка');" +
                    "insert into fm_kuspcard (base_uid,kusp_uid,card_type,city,street,house,fabula,start_date,stop_date) values " +
                    "(1,41,5,'Москва','Арбат','10','Кража велосипеда',utc_timestamp()-interval 3 hour,utc_timestamp()-interval 2 hour)," +
                    "(2,42,6,'Москва','Тверская','1','Драка у магазина',utc_timestamp()-interval 2 hour,utc_timestamp()-interval 1 hour)," +
                    "(3,43,5,'Москва','Арбат','36','Кража сумки',utc_timestamp()-interval 1 hour,utc_timestamp())", c).ExecuteNonQuery();
        }))
        try
        {
            // Written before Start, so the new window's Load reads card_hours=48.
            File.WriteAllText(cfgFile, "card_hours=48\n");
            // Only the window from Start stays connected; the session still owns the host and
            // disposes it.
            s.Call("Disconnect", true);
            form = Start(s.Host);

            // A camera added in the camera list (its position is what a Ctrl+click on the map fills in).
            Click(form, "telriNixAddCamera");
            Form cams = Application.OpenForms.OfType<fmTelriNixCamsForm>().Single();
            ClientSession.Get<Button>(cams, "addbutton").PerformClick();
            ClientSession.Get<TextBox>(cams, "nametextBox").Text = "Камера Арбат";
            ClientSession.Get<TextBox>(cams, "urltextBox").Text = "http://127.0.0.1/2.jpg";
            ClientSession.Get<TextBox>(cams, "addrtextBox").Text = "ул. Арбат, 10";
            ClientSession.Get<TextBox>(cams, "lattextBox").Text = 55.7515.ToString();
            ClientSession.Get<TextBox>(cams, "lontextBox").Text = 37.5965.ToString();
            ClientSession.Get<RadioButton>(cams, "PradioButton").Checked = true;
            ClientSession.Get<NumericUpDown>(cams, "dirnumericUpDown").Value = 270;
            ClientSession.Get<Button>(cams, "okbutton").PerformClick();
            DataRow cam = Rows("select * from fm_cams where name='Камера Арбат'").Rows.Cast<DataRow>().Single();
            // Assert.Equal compares the boxed values with their types, so lat, lon and dir_angle
            // must come back as double and groupid as long.
            Assert.Equal(new object[] { "ул. Арбат, 10", "http://127.0.0.1/2.jpg", 55.7515, 37.5965, 270.0, -1L },
                new[] { cam["location"], cam["moniker"], cam["lat"], cam["lon"], cam["dir_angle"], cam["groupid"] });
            // Converted so the check does not depend on the column's integer width.
            Assert.Equal((int)fmCamType.P, Convert.ToInt32(cam["cam_tp"]));
            cams.Close();

            // The camera search finds it by its place.
            Click(form, "telriNixSearchCamButton");
            Form search = Application.OpenForms.OfType<fmSearchCamForm>().Single();
            // Setting the text filters the list at once; the lower-case "арбат" finds the new
            // camera and not the seeded one.
            ClientSession.Get<TextBox>(search, "searchTextBox").Text = "арбат";
            Assert.Equal(new[] { "Камера Арбат" }, ClientSession.Get<ListBox>(search, "camsListBox").Items.Cast<fmCam>().Select(c => c.name).ToArray());
            search.Close();

            // A division and a group of card types.
            Click(form, "allDivisToolStripMenuItem");
            // Unlike the other dialogs, this one is an MDI child of the main window.
            fmAllDivisionsForm divisions = form.MdiChildren.OfType<fmAllDivisionsForm>().Single();
            ClientSession.Get<TextBox>(divisions, "nameTextBox").Text = "Патрульный взвод";
            ClientSession.Get<Button>(divisions, "saveButton").PerformClick();
            Assert.Equal(1, Rows("select * from fm_division where name='Патрульный взвод'").Rows.Count);
            divisions.Close();
            Click(form, "cardTypesToolStripMenuItem");
            Form groups = Application.OpenForms.OfType<fmKUSPGroupsForm>().Single();
            ClientSession.Get<TextBox>(groups, "nameTextBox").Text = "Имущество";
            ClientSession.Get<NumericUpDown>(groups, "iconNumericUpDown").Value = 3;
            CheckedListBox types = ClientSession.Get<CheckedListBox>(groups, "typesCheckedListBox");
            // Types come in id order, so item 0 is id 5, the tp_uid checked below.
            Assert.Equal(new[] { "Кража", "Драка" }, types.Items.Cast<object>().Select(t => t.ToString()).ToArray());
            types.SetItemChecked(0, true);
            ClientSession.Get<Button>(groups, "saveButton").PerformClick();
            DataRow group = Rows("select g.ico_num, t.tp_uid from fm_kuspcard_group g join fm_kuspcard_group_types t on t.uid=g.uid where g.name='Имущество'").Rows.Cast<DataRow>().Single();
            // Joined as text so the columns' types do not matter.
            Assert.Equal("3 5", group["ico_num"] + " " + group["tp_uid"]);
            groups.Close();

            // The cards of the last card_hours: the list filtered, a card opened and its position saved.
            Click(form, "toolStripButton15");
            Form list = Application.OpenForms.OfType<fmAllKUSPCardsForm>().Single();
            Assert.Equal("Событий: 3", ClientSession.Get<Label>(list, "countLabel").Text);
            ClientSession.Get<TextBox>(list, "filterTextBox").Text = "драка";
            // Only "Драка у магазина" matches, so openButton opens card 42.
            Assert.Equal("Событий: 1", ClientSession.Get<Label>(list, "countLabel").Text);
            ClientSession.Get<Button>(list, "openButton").PerformClick();
            Form card = Application.OpenForms.OfType<fmKUSPCardForm>().Single();
            Assert.Equal("г. Москва, ул. Тверская, д. 1", ClientSession.Get<TextBox>(card, "addrrtextBox").Text);
            // The card's private lat and lon are set directly, as a position chosen on the map
            // would set them.
            card.GetType().GetField("lat", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(card, 55.7574);
            card.GetType().GetField("lon", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(card, 37.6131);
            ClientSession.Get<Button>(card, "saveCoordsbutton").PerformClick();
            DataRow fight = Rows("select lat, lon from fm_kuspcard where kusp_uid=42").Rows[0];
            Assert.Equal(new object[] { 55.7574, 37.6131 }, new[] { fight["lat"], fight["lon"] });
            card.Close();
            list.Close();

            // Statistics: cards per type over the last week.
            Click(form, "telriNixStatisttoolStripMenuItem");
            Form stat = Application.OpenForms.OfType<fmKUSPReportForm>().Single();
            ClientSession.Get<Button>(stat, "showButton").PerformClick();
            // The grid's empty new row is skipped; types are expected in the order shown.
            Assert.Equal(new[] { "Кража 2", "Драка 1" }, ClientSession.Get<DataGridView>(stat, "reportDataGridView").Rows.Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value + " " + r.Cells[1].Value).ToArray());
            Assert.Equal("Всего событий: 3", ClientSession.Get<Label>(stat, "totalLabel").Text);
            stat.Close();
            // No message box came up in any step so far.
            Assert.Empty(s.Messages);

            // Options: objects and cameras off; a new main window (statics as a new process has them) reads them back.
            ClientSession.Modal<fmTelriNixOptionsForm>(() => Click(form, "telriNixConfigToolStripMenuItem"), o =>
            {
                ClientSession.Get<CheckBox>(o, "useObjscheckBox").Checked = false;
                ClientSession.Get<CheckBox>(o, "useCamscheckBox").Checked = false;
                ClientSession.Get<NumericUpDown>(o, "cardTimenumericUpDown").Value = 72;
                ClientSession.Get<Button>(o, "saveButton").PerformClick();
            });
            // The options are written back to telrinix.cfg.
            Assert.Contains("use_objs=False", File.ReadAllLines(cfgFile));
            Stop(form);
            // Cleared so the finally block does not stop it twice.
            form = null;
            // The opposite of what was saved, so the checks below pass only if the new window's
            // Load reads the file.
            SetStatic("telriNixUseObjects", true);
            SetStatic("telriNixUseCams", true);
            SetStatic("telriNixHours", 24);
            restarted = Start(s.Host);
            Assert.False(MainForm.telriNixUseObjects);
            Assert.False(MainForm.telriNixUseCams);
            Assert.Equal(72, MainForm.telriNixHours);
            // With objects off, the all-objects button is not available.
            Assert.False(((ToolStripItem)typeof(MainForm).GetField("telriNixAllObjectsButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(restarted)).Available);
        }
        finally
        {
            // Runs even when a check fails, so no window stays connected.
            Stop(form);
            Stop(restarted);
            File.Delete(cfgFile);
            File.Delete(Path.Combine(Application.StartupPath, "appl.cfg"));
            // The statics go back to what a client without the mode has, so the other tests of the
            // process start from them.
            SetStatic("isTelriNix", false);
            SetStatic("telriNixUseObjects", true);
            SetStatic("telriNixUseCams", true);
            SetStatic("telriNixHours", 24);
        }
    }
}
