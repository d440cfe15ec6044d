extern alias client;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FM_Library;
using MySql.Data.MySqlClient;
using Xunit;
using client::ZenlaTor;

// 005_ZenlaTor: the client's own start path (MainForm.ConnectToServer) against a server started as
// ZenlaTorServer starts it. The server runs in its own application domain, because the client
// unregisters every remoting channel of its domain when it disconnects. Needs MariaDB
// (.ci/mariadb-setup) and a display (xvfb-run).
[Collection("Database")]
public class ClientTests
{
    const string Db = "fm_client_test";
    const int Port = 15190;

    /// <summary>
    /// Starts fmServer in the domain it is created in; the test talks to it only to start and stop it.
    /// </summary>
    public class ServerHost : MarshalByRefObject
    {
        fmServer server;

        public string Start(string dir)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            Sql("SERVER=127.0.0.1;UID=fm;PASSWORD=fm;Port=3306;CharSet=utf8", "drop database if exists " + Db + "; create database " + Db + " character set utf8");
            string cfg = Path.Combine(dir, "server.cfg");
            File.WriteAllText(cfg, "db_server=127.0.0.1\ndb_port=3306\ndata_base=" + Db + "\ndb_user=fm\ndb_pass=fm\n" +
                "tcp_clients_port=" + Port + "\nhttp_clients_port=" + (Port + 1) + "\nfort_port=" + (Port + 2) + "\nmorion_port=" + (Port + 3) + "\n");
            server = new fmServer();
            server.Config.loadConfig(cfg);
            string res = server.startServer(true);
            if (res != null) return res;
            // An operator whose group may read object group 1, and one object in that group.
            Sql(fmServer.getConnectionString(), "insert into fm_objectgroup (name, description) values (@p0, '')", "Грузовики");
            Sql(fmServer.getConnectionString(), "insert into fm_usergroup (name, description, permission, maxusercount, company) values (@p0, '', @p1, 10, '')", "Диспетчеры", 0x0F0F0F);
            Sql(fmServer.getConnectionString(), "insert into fm_usergroup_permiss (objgroupid, usergroupid) values (1, 1)");
            Sql(fmServer.getConnectionString(), "insert into fm_user (login, password, description, groupid, blocked, create_time) values (@p0, @p1, '', 1, 0, now())", "op", "pw");
            fmObject truck = new fmObject { Name = "КАМАЗ 101", IMEI = "355689010158431", GroupId = 1 };
            res = truck.saveObject();
            if (res != null) return res;
            // The server caches groups and objects when it starts: the test starts it again, in a
            // fresh domain (the service name stays registered in this one), to take them in.
            server.stopServer();
            return null;
        }

        public string Restart(string dir)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            server = new fmServer();
            server.Config.loadConfig(Path.Combine(dir, "server.cfg"));
            return server.startServer(false);
        }

        public void Stop()
        {
            try { server.stopServer(); } catch { }
        }
    }

    static void Sql(string connString, string text, params object[] args)
    {
        using (MySqlConnection c = new MySqlConnection(connString))
        {
            c.Open();
            MySqlCommand cmd = new MySqlCommand(text, c);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            cmd.ExecuteNonQuery();
        }
    }

    static void Call(MainForm form, string method, params object[] args)
    {
        typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
    }

    static T Field<T>(MainForm form, string name)
    {
        return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
    }

    [Fact]
    public void ConnectsFillsTreeAndDisconnects()
    {
        string dir = Path.Combine(Path.GetTempPath(), "cl_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        AppDomain domain = AppDomain.CreateDomain("schema", null, AppDomain.CurrentDomain.SetupInformation);
        ServerHost host = (ServerHost)domain.CreateInstanceAndUnwrap(typeof(ServerHost).Assembly.FullName, typeof(ServerHost).FullName);
        MainForm form = null;
        try
        {
            Assert.Null(host.Start(dir));
            AppDomain.Unload(domain);
            domain = AppDomain.CreateDomain("server", null, AppDomain.CurrentDomain.SetupInformation);
            host = (ServerHost)domain.CreateInstanceAndUnwrap(typeof(ServerHost).Assembly.FullName, typeof(ServerHost).FullName);
            Assert.Null(host.Restart(dir));

            // autorun: no login dialog; the user comes from the command line.
            form = new MainForm(new[] { "autorun", "login=op", "password=pw" });
            form.MainConfig = new OptionsClass();
            form.MainConfig.TCP.Port = Port;
            form.MainConfig.TCP.CheckUpdate = false;
            Call(form, "ConnectToServer", false);

            Assert.True(form.IsConnected);
            Assert.Equal("Соединено с сервером.", Field<ToolStripStatusLabel>(form, "ConnectionStatusLabel").Text);
            TreeNode group = Assert.Single(form.ObjectsTreeView.Nodes.Cast<TreeNode>());
            Assert.Equal("КАМАЗ 101", Assert.Single(group.Nodes.Cast<TreeNode>()).Text);

            Call(form, "Disconnect", true);
            Assert.False(form.IsConnected);
            Assert.Equal("Нет соединения с сервером.", Field<ToolStripStatusLabel>(form, "ConnectionStatusLabel").Text);
            Assert.Empty(form.ObjectsTreeView.Nodes);
        }
        finally
        {
            if (form != null) form.Dispose();
            host.Stop();
            AppDomain.Unload(domain);
            try { Directory.Delete(dir, true); } catch { }
        }
    }

    [Fact]
    public void WithNoServerTheWindowStaysDisconnected()
    {
        MainForm form = new MainForm(new[] { "autorun", "login=op", "password=pw" });
        try
        {
            form.MainConfig = new OptionsClass();
            form.MainConfig.TCP.Port = Port + 9;   // nothing listens there
            Call(form, "ConnectToServer", false);

            Assert.False(form.IsConnected);
            Assert.Equal(fmConnectionStatusEnum.CS_CanNotConnect, Field<fmConnectionStatusEnum>(form, "ConnectStatus"));
            Assert.Equal("Нет соединения с сервером.", Field<ToolStripStatusLabel>(form, "ConnectionStatusLabel").Text);
        }
        finally
        {
            form.Dispose();
        }
    }
}
