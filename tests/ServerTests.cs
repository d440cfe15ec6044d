/*
 * Runs the server end to end as separate processes and checks it through its remote interface and
 * its database. ServerHost builds a temporary folder with the host binaries and a generated
 * server.cfg, recreates a MySQL database, starts the listener script and then the host under a
 * pseudo-terminal, and gathers both processes' output lines into one list that WaitFor and Lines
 * poll. Tests call the host through a remoting proxy from Connect, send position packets through
 * the terminal script, and read tables directly with Scalar. ServerTests shares one host across
 * its facts through the class fixture, while the purge theory builds its own host on a shifted
 * clock and stops it with SIGINT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text;
using System.Threading;
using FM_Library;
using MySql.Data.MySqlClient;
using Xunit;

// The server as its users run it: the host ZenlaTorServer.exe started in a folder of its own with a server.cfg
// (own database on the MariaDB of .ci/mariadb-setup, free ports), the MultiListener and terminal stand-ins
// beside it, and the client's side through .NET Remoting on tcp://127.0.0.1:<port>/Server.
// Needs an X display (the tests run under xvfb-run), python3 and, for the 02:00 clearing, faketime.
public class ServerHost : IDisposable
{
    /// <summary>
    /// Dir is the per-run temp folder that both processes use as working directory; Db names the
    /// database, which Dispose drops again.
    /// </summary>
    public readonly string Dir, Db;
    /// <summary>
    /// TcpPort carries the remoting endpoint Connect uses and FortPort is where Terminal sends
    /// packets; both are written into server.cfg.
    /// </summary>
    public readonly int TcpPort, FortPort;
    /// <summary>
    /// Output collects stdout and stderr lines of the listener and the host, appended from event
    /// threads, so every read and write locks on the list itself.
    /// </summary>
    public readonly List<string> Output = new List<string>();
    Process server, listener;

    /// <summary>
    /// Walks up parent folders from the test output directory until one holds stubs/MultiListener,
    /// and returns that folder as the root for locating the python stubs.
    /// </summary>
    public static string Repo
    {
        get
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(d, "stubs", "MultiListener"))) d = Path.GetDirectoryName(d.TrimEnd('/'));
            return d;
        }
    }

    /// <summary>
    /// Binds port 0 so the OS picks a free loopback port, reads it, then releases it so the host
    /// can bind it later.
    /// </summary>
    static int FreeTcp()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    /// <summary>
    /// Same as FreeTcp for UDP; disposing the client releases the port.
    /// </summary>
    static int FreeUdp()
    {
        using (UdpClient u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) return ((IPEndPoint)u.Client.LocalEndPoint).Port;
    }

    /// <summary>
    /// With db null no default database is selected, which is how the constructor and Dispose
    /// create and drop databases.
    /// </summary>
    public static MySqlConnection Open(string db)
    {
        MySqlConnection c = new MySqlConnection("SERVER=127.0.0.1;UID=fm;PASSWORD=fm;Port=3306;CharSet=utf8" + (db == null ? "" : ";DATABASE=" + db));
        c.Open();
        return c;
    }

    /// <summary>Folder with the host and a fresh database; fakeClock (faketime's -f) runs the host on another clock.</summary>
    public ServerHost(string db, string fakeClock = null)
    {
        Db = db;
        // The GUID suffix keeps repeated or parallel hosts in separate folders.
        Dir = Path.Combine(Path.GetTempPath(), db + "_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        // Copies every assembly and each file whose name contains the host executable's name, so
        // the host runs from its own folder.
        foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            if (f.EndsWith(".dll") || f.Contains("ZenlaTorServer.exe"))
                File.Copy(f, Path.Combine(Dir, Path.GetFileName(f)));
        TcpPort = FreeTcp();
        FortPort = FreeTcp();
        // One key=value per line; the http, morion and UDP ports are only allocated for the host
        // to bind, while TcpPort and FortPort are kept for the tests. clear_db_time=365 is the
        // retention the purge theory places its rows around.
        File.WriteAllText(Path.Combine(Dir, "server.cfg"), string.Join("\n", new[] {
            "db_server=127.0.0.1", "db_port=3306", "data_base=" + db, "db_user=fm", "db_pass=fm",
            "tcp_clients_port=" + TcpPort, "http_clients_port=" + FreeTcp(), "fort_port=" + FortPort, "morion_port=" + FreeTcp(),
            "udp_fort=" + FreeUdp(), "udp_morion=" + FreeUdp(), "udp_server=" + FreeUdp(), "poll_timeout=1", "poll_count=50", "clear_db_time=365" }) + "\n");
        // Dropping before creating gives each host an empty schema, so startup facts such as a
        // single administrator-created line hold.
        using (MySqlConnection c = Open(null))
            new MySqlCommand(string.Format("drop database if exists {0}; create database {0} character set utf8", db), c).ExecuteNonQuery();

        // python's -u keeps output unbuffered, so the ready line reaches Output while the listener
        // keeps running.
        listener = Start("python3", "-u \"" + Path.Combine(Repo, "stubs", "MultiListener", "multilistener.py") + "\" --config server.cfg");
        // The listener must be up before the host starts; server is still null here, so WaitFor
        // can only time out, not end early.
        WaitFor("ready", 20);
        // On a terminal (script's pty), as the README starts it: the host takes Ctrl+C (SIGINT) only on a terminal.
        server = Start("script", "-qfec \"" + (fakeClock == null ? "" : "faketime -f " + fakeClock + " ") + "mono ZenlaTorServer.exe\" /dev/null");
        WaitFor("Server started", 60);
    }

    /// <summary>
    /// Starts a process in Dir with both streams read asynchronously into Output, so lines from the
    /// listener and host land in one list in order of arrival.
    /// </summary>
    Process Start(string exe, string args)
    {
        ProcessStartInfo psi = new ProcessStartInfo(exe, args);
        psi.WorkingDirectory = Dir;
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardError = true;
        psi.StandardOutputEncoding = Encoding.UTF8;
        psi.EnvironmentVariables["MONO_IOMAP"] = "all";
        Process p = Process.Start(psi);
        // e.Data is null when a stream closes; that must not add an entry.
        DataReceivedEventHandler h = (s, e) => { if (e.Data != null) lock (Output) Output.Add(e.Data); };
        p.OutputDataReceived += h;
        p.ErrorDataReceived += h;
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        return p;
    }

    /// <summary>
    /// Polls Output every 200 ms and returns on the first line containing text; on timeout, or as
    /// soon as the host has exited, it throws with all collected output, so a crashed host fails at
    /// once.
    /// </summary>
    public void WaitFor(string text, int seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end)
        {
            lock (Output) if (Output.Any(l => l.Contains(text))) return;
            if (server != null && server.HasExited) break;
            Thread.Sleep(200);
        }
        lock (Output) throw new Exception("no \"" + text + "\" in:\n" + string.Join("\n", Output));
    }

    /// <summary>
    /// Callers take a count before an action and wait for it to grow, as the track test does with
    /// the listener's "terminals:" lines.
    /// </summary>
    public int Lines(string text)
    {
        lock (Output) return Output.Count(l => l.Contains(text));
    }

    public fmServer Connect()
    {
        // Registering a channel name twice throws, so the channel is registered once per AppDomain
        // and the type lock keeps two concurrent callers from both registering it. The proxy makes
        // no network call until a method is used.
        lock (typeof(ServerHost))
            if (ChannelServices.GetChannel("server-tests") == null)
                ChannelServices.RegisterChannel(new TcpClientChannel("server-tests", new BinaryClientFormatterSinkProvider()), false);
        return (fmServer)Activator.GetObject(typeof(fmServer), "tcp://127.0.0.1:" + TcpPort + "/Server");
    }

    /// <summary>Ctrl+C on the host's terminal; true when it stopped the server and ended.</summary>
    public bool Stop()
    {
        // SIGINT goes to the mono process found under script, not to script itself.
        Process.Start("kill", "-INT " + Descendant(server.Id, "mono")).WaitForExit();
        // True needs both an exit within 20 s and the host's own "Server stopped" line, so a
        // killed or crashed host counts as not stopped.
        bool ended = server.WaitForExit(20000);
        lock (Output) return ended && Output.Any(l => l.Contains("Server stopped"));
    }

    /// <summary>The process named name under pid (script runs the host through faketime).</summary>
    static int Descendant(int pid, string name)
    {
        // Lists each process as pid, parent pid and command name; rows without exactly three
        // fields, such as the trailing empty line, are dropped.
        ProcessStartInfo psi = new ProcessStartInfo("ps", "-e -o pid=,ppid=,comm=");
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        string[][] rows = Process.Start(psi).StandardOutput.ReadToEnd().Split('\n')
            .Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Where(r => r.Length == 3).ToArray();
        // Breadth-first walk: tree grows while the index loop runs, so children of added pids are
        // searched too. Example: script 100, faketime 101, mono 102; 101 is added as 100's child,
        // then 102 under 101 matches and is returned. With no match pid itself comes back.
        List<string> tree = new List<string> { pid.ToString() };
        for (int i = 0; i < tree.Count; i++)
            foreach (string[] r in rows)
                if (r[1] == tree[i])
                {
                    if (r[2] == name) return int.Parse(r[0]);
                    tree.Add(r[0]);
                }
        return pid;
    }

    public void Dispose()
    {
        // mono runs below script and possibly faketime, so it is killed directly before the
        // wrappers; each cleanup step has its own try so one failure does not skip the rest.
        try { if (server != null && !server.HasExited) Process.GetProcessById(Descendant(server.Id, "mono")).Kill(); } catch { }
        foreach (Process p in new[] { server, listener })
            try { if (p != null && !p.HasExited) { p.Kill(); p.WaitForExit(5000); } } catch { }
        try { using (MySqlConnection c = Open(null)) new MySqlCommand("drop database if exists " + Db, c).ExecuteNonQuery(); } catch { }
        try { Directory.Delete(Dir, true); } catch { }
    }
}

public class ServerHostFixture : IDisposable
{
    /// <summary>
    /// One host and database shared by every fact in ServerTests; xUnit creates it before the first
    /// test of the class and disposes it after the last.
    /// </summary>
    public readonly ServerHost Host = new ServerHost("fm_core_test");
    public void Dispose() { Host.Dispose(); }
}

public class ServerTests : IClassFixture<ServerHostFixture>
{
    /// <summary>
    /// SessionRules shows a lower version in the same format being refused with CS_OldVersion.
    /// </summary>
    const string Version = "2.10.0.0;vendor";
    readonly ServerHost host;
    readonly fmServer srv;

    /// <summary>
    /// xUnit builds a new ServerTests per test, so each test gets its own proxy to the shared host.
    /// </summary>
    public ServerTests(ServerHostFixture f)
    {
        host = f.Host;
        srv = host.Connect();
    }

    /// <summary>
    /// Returns login as the server left it in the ref argument; that value is the session key for
    /// later calls.
    /// </summary>
    string Login(string login, string password)
    {
        Assert.Equal(fmConnectionStatusEnum.CS_AllOk, srv.connect(ref login, password, Version, "TCP 127.0.0.1:1"));
        return login;
    }

    internal static object Scalar(string db, string sql)
    {
        // Queries the database directly, bypassing the server; the result is null when no row
        // comes back.
        using (MySqlConnection c = ServerHost.Open(db)) return new MySqlCommand(sql, c).ExecuteScalar();
    }

    /// <summary>TK102 positions (ASCII), time in UTC as the tracker sends it.</summary>
    static string Tk102(string imei, DateTime utc, string lat, string lon, string knots)
    {
        // Date and time are formatted from the same UTC value, hemispheres are fixed to N and E,
        // and coordinates are ddmm.mmmm: "5545.4669" is 55 + 45.4669/60 = 55.757782 after
        // rounding, the first latitude the track test expects.
        return string.Format("text:imei:{0},tracker,{1:yyMMddHHmm},13554900601,F,{1:HHmmss}.000,A,{2},N,{3},E,{4},;", imei, utc, lat, lon, knots);
    }

    internal static void Terminal(ServerHost host, params string[] packets)
    {
        // Packets go one per line into a uniquely named file in the host folder, which Dispose
        // removes with the folder.
        string file = Path.Combine(host.Dir, Guid.NewGuid().ToString("N") + ".hex");
        File.WriteAllLines(file, packets);
        ProcessStartInfo psi = new ProcessStartInfo("python3", string.Format("\"{0}\" \"{1}\" --port {2} --interval 0.2 --wait 0.5",
            Path.Combine(ServerHost.Repo, "stubs", "terminal", "terminal.py"), file, host.FortPort));
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        Process p = Process.Start(psi);
        // Reading stdout to the end before waiting keeps a full pipe from blocking the script.
        p.StandardOutput.ReadToEnd();
        Assert.True(p.WaitForExit(20000));
    }

    [Fact]
    public void HostCreatesSchemaAndFirstAdministrator()
    {
        // Exactly one creation line shows the fresh database got its administrator on this host's
        // first start.
        Assert.Equal(1, host.Lines("Administrator created: Admin"));
        Assert.Equal(1L, Convert.ToInt64(Scalar(host.Db, "select count(*) from fm_usergroup where isadmin=1")));
        string admin = Login("Admin", "Password");
        Assert.True(srv.ping(admin));
        Assert.Contains(srv.loadAllUserGroups(admin), g => g.isAdmin && g.Permissions.Object.CanCreate);
        srv.disconnect(admin);
    }

    [Fact]
    public void SessionRules()
    {
        string l = "Admin";
        Assert.Equal(fmConnectionStatusEnum.CS_BadLogin, srv.connect(ref l, "wrong", Version, "TCP 127.0.0.1:1"));
        l = "Nobody";
        Assert.Equal(fmConnectionStatusEnum.CS_BadLogin, srv.connect(ref l, "Password", Version, "TCP 127.0.0.1:1"));
        l = "Admin";
        Assert.Equal(fmConnectionStatusEnum.CS_OldVersion, srv.connect(ref l, "Password", "2.9.0.0;vendor", "TCP 127.0.0.1:1"));

        string admin = Login("Admin", "Password");
        fmUserGroup ug = srv.loadAllUserGroups(admin).First(g => g.isAdmin);
        // The blocked user sits in the admin group, so only the Blocked flag can cause the
        // refusal.
        fmUser blocked = new fmUser("blocked", "pw", "", ug.Uid) { Blocked = true };
        Assert.Null(srv.insertUser(admin, blocked));
        l = "blocked";
        Assert.Equal(fmConnectionStatusEnum.CS_UserBlocked, srv.connect(ref l, "pw", Version, "TCP 127.0.0.1:1"));
        l = "Admin";
        // The session from Login is still open, so another connect for the same login is refused;
        // this call uses the overload without an address.
        Assert.Equal(fmConnectionStatusEnum.CS_AlreadyConnected, srv.connect(ref l, "Password", Version));
        Assert.True(srv.ping(admin));
        srv.disconnect(admin);
        Assert.False(srv.ping(admin));
    }

    [Fact]
    public void TerminalPacketsBecomeTrackAndLastInfo()
    {
        const string imei = "359586015829802", unknown = "359586015800000";
        string admin = Login("Admin", "Password");
        try
        {
            fmObjectGroup g = new fmObjectGroup("Trucks", "");
            Assert.Null(srv.createObjectGroup(admin, ref g));
            // Count taken before the object exists; the listener prints another "terminals:" line
            // when it reloads its list.
            int reloads = host.Lines("terminals:");
            // Vendor mode: Fort/AT terminals are over the vendor's count; other terminal classes are saved.
            object fort = new fmFort300 { Name = "Fort", IMEI = "355689010158431", GroupId = g.Uid };
            Assert.Equal("Превышено максимально разрешенное число терминалов.", srv.createObject(admin, ref fort, fmObjectClassEnum.OC_Fort300));
            object truck = new fmTK102 { Name = "Truck 1", IMEI = imei, GroupId = g.Uid };
            Assert.Null(srv.createObject(admin, ref truck, fmObjectClassEnum.OC_TK102));
            // Creating the object adds three tables named by prefix plus IMEI and a listener_table
            // row carrying its type.
            foreach (string t in new[] { "fm_t", "fm_a", "fm_p" })
                Assert.NotNull(Scalar(host.Db, "show tables like '" + t + imei + "'"));
            Assert.Equal("TK102", Scalar(host.Db, "select obj_type from listener_table where imei='" + imei + "'"));
            // Waits up to 50 × 200 ms = 10 s for the reload, so the listener knows the IMEI before
            // packets arrive.
            for (int i = 0; i < 50 && host.Lines("terminals:") == reloads; i++) Thread.Sleep(200);

            // Starting three minutes back keeps all three points, one minute apart, in the past
            // and inside the query window of t0-1 to t0+5 minutes; the fourth packet carries an
            // IMEI no object has.
            DateTime t0 = DateTime.UtcNow.AddMinutes(-3);
            Terminal(host, Tk102(imei, t0, "5545.4669", "03736.3287", "10.0"),
                     Tk102(imei, t0.AddMinutes(1), "5545.5669", "03736.4287", "20.0"),
                     Tk102(imei, t0.AddMinutes(2), "5545.6669", "03736.5287", "30.0"),
                     Tk102(unknown, t0.AddMinutes(2), "5545.6669", "03736.5287", "0.0"));

            List<fmTrackPoint> pts = new List<fmTrackPoint>();
            // Polls up to 50 times, sleeping 400 ms after each call, until all three points are
            // stored.
            for (int i = 0; i < 50 && pts.Count < 3; i++, Thread.Sleep(400))
                pts = srv.getObjectInfo(admin, imei, t0.AddMinutes(-1), t0.AddMinutes(5), false);
            Assert.Equal(3, pts.Count);
            // Each latitude is 55 plus the minutes over 60, so 45.6669/60 gives 55.761115 for the
            // last point; its longitude is 37 + 36.5287/60 = 37.608812.
            Assert.Equal(new[] { 55.757782, 55.759448, 55.761115 }, pts.Select(p => Math.Round(p.Lat, 6)));
            Assert.Equal(37.608812, Math.Round(pts[2].Lon, 6));
            // The stored packet is the server's own form and keeps the speed (knots -> km/h).
            LanviNo.Terminal_Paket last;
            Assert.True(new LanviNo.LanviNo().Razbor(pts[2].Packet, out last));
            // 30 knots × 1.852 = 55.56 km/h, rounded to 55.6.
            Assert.Equal(55.6, Math.Round(last.GPSData.Speed, 1));
            Assert.Equal(0L, Convert.ToInt64(Scalar(host.Db, "select count(*) from fm_p" + imei)));

            // The truck's last position must equal its last track point.
            fmGPSInfo info = srv.getLastInfo(admin, new List<long>()).GPSInfo.Single(x => x.IMEI == imei);
            Assert.Equal(55.761115, Math.Round(info.Lat, 6));

            // The unknown IMEI's packet is kept among unknown packets, yet no track table is
            // created for it.
            Assert.Contains(srv.getUnknownPackets(admin), p => p.packet.TerminalInfo.IMEI == unknown);
            Assert.Null(Scalar(host.Db, "show tables like 'fm_t" + unknown + "'"));
        }
        finally { srv.disconnect(admin); }
    }

    [Fact]
    public void UsersGroupsDivisionsDriversCards()
    {
        string admin = Login("Admin", "Password");
        try
        {
            fmUserGroup ug = new fmUserGroup("Operators", "");
            ug.Permissions.parsePermission(0x080808); // view only
            Assert.Null(srv.insertUserGroup(admin, ug));
            fmUserGroup ops = srv.loadAllUserGroups(admin).Single(x => x.Name == "Operators");
            ops.Description = "night shift";
            Assert.Null(srv.updateUserGroup(admin, ops));
            Assert.Equal("night shift", srv.getUserGroup(admin, ops.Uid).Description);

            Assert.Null(srv.insertUser(admin, new fmUser("oper1", "pw1", "", ops.Uid)));
            fmUser oper = srv.getAllUser(admin).Single(x => x.Login == "oper1");
            oper.Password = "pw2";
            Assert.Null(srv.updateUser(admin, oper));
            // Logging in with pw2 proves updateUser stored the new password.
            string o = Login("oper1", "pw2");
            Assert.NotNull(srv.insertUser(o, new fmUser("x", "y", "", ops.Uid))); // not an admin
            fmObjectGroup og = new fmObjectGroup("Oper group", "");
            Assert.NotNull(srv.createObjectGroup(o, ref og));                   // view-only rights
            srv.disconnect(o);
            Assert.Null(srv.deleteUser(admin, oper));
            Assert.DoesNotContain(srv.getAllUser(admin), x => x.Login == "oper1");

            // Divisions, drivers and cards each go through create, update, read back and delete;
            // create fills uid through ref, which the later checks and delete use.
            fmObjectDivision d = new fmObjectDivision { name = "Depot" };
            Assert.Null(srv.createDivision(admin, ref d));
            d.name = "Depot 2";
            Assert.Null(srv.updateDivision(admin, d));
            Assert.Contains(srv.loadAllDivisions(admin), x => x.uid == d.uid && x.name == "Depot 2");
            Assert.Null(srv.deleteDivision(admin, d));
            Assert.DoesNotContain(srv.loadAllDivisions(admin), x => x.uid == d.uid);

            fmDriver dr = new fmDriver { fio = "Ivanov", phone = "123", rfid = 777 };
            Assert.Null(srv.createDriver(admin, ref dr));
            dr.phone = "456";
            Assert.Null(srv.updateDriver(admin, dr));
            Assert.Contains(srv.getAllDrivers(admin, false), x => x.uid == dr.uid && x.phone == "456");
            Assert.Null(srv.deleteDriver(admin, dr));
            Assert.DoesNotContain(srv.getAllDrivers(admin, false), x => x.uid == dr.uid);

            fmDriverCard card = new fmDriverCard { fio = "Petrov", tabelNumber = "42" };
            Assert.Null(srv.saveDriverCard(admin, ref card));
            card.tabelNumber = "43";
            Assert.Null(srv.updateDriverCard(admin, card));
            Assert.Equal("43", srv.loadDriverCard(admin, card.uid).tabelNumber);
            Assert.Contains(srv.loadAllDriverCardsShort(admin), x => x.uid == card.uid);
            Assert.Null(srv.deleteDriverCard(admin, card));
            Assert.DoesNotContain(srv.loadAllDriverCards(admin), x => x.uid == card.uid);

            fmObjectGroup g = new fmObjectGroup("Vans", "");
            Assert.Null(srv.createObjectGroup(admin, ref g));
            object van = new fmGlobalSatTR102 { Name = "Van 1", IMEI = "355689010150001", GroupId = g.Uid };
            Assert.Null(srv.createObject(admin, ref van, fmObjectClassEnum.OC_TR102));
            ((fmObject)van).Name = "Van 1a";
            Assert.Null(srv.updateObject(admin, ref van));
            fmObjectGroupsGroup all;
            Assert.Null(srv.getAllObjectGroup(admin, out all));
            Assert.Equal("Van 1a", all.Groups.Single(x => x.Uid == g.Uid).fmObjects.Single().Name);
            Assert.Null(srv.deleteObject(admin, ((fmObject)van).Uid));
            Assert.Null(srv.deleteObjectGroup(admin, g.Uid));
            Assert.Null(srv.getAllObjectGroup(admin, out all));
            Assert.DoesNotContain(all.Groups, x => x.Uid == g.Uid);
        }
        finally { srv.disconnect(admin); }
    }

    [Fact]
    public void SavedShiftLoadsByUid()
    {
        // fmShift is used directly on an open connection instead of through the server; insert
        // fills Uid, which load then reads back.
        MySqlConnection c = ServerHost.Open(host.Db);
        try
        {
            fmShift saved = new fmShift { Name = "Night", fmObjectId = 5, shift_BT = new DateTime(2024, 3, 1, 22, 0, 0), shift_ET = new DateTime(2024, 3, 2, 6, 0, 0) };
            Assert.Null(saved.insert(ref c));
            fmShift loaded = new fmShift();
            Assert.Null(loaded.load(ref c, (int)saved.Uid));
            Assert.Equal("Night", loaded.Name);
            Assert.Equal(22, loaded.shift_BT.Hour);
        }
        finally { c.Close(); }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DataOlderThanClearDaysGoesAt2amAndHostStops(bool objectBeforeLacksAlarmTable)
    {
        // The host runs on a clock 20 s before 02:00 of the next day, when startClearDB purges.
        DateTime now = DateTime.Now, clear = now.Date.AddDays(1).AddHours(2);
        // The offset puts the host's clock 20 s before clear. Example: at 23:00:00, clear is 02:00
        // the next day, 10800 s away, giving "+10780s"; at 01:00 clear is still the next day's
        // 02:00, 25 h ahead.
        using (ServerHost h = new ServerHost("fm_clear_test", "+" + ((int)(clear - now).TotalSeconds - 20) + "s"))
        {
            fmServer s = h.Connect();
            string admin = "Admin";
            Assert.Equal(fmConnectionStatusEnum.CS_AllOk, s.connect(ref admin, "Password", Version, "TCP 127.0.0.1:1"));
            fmObjectGroup g = new fmObjectGroup("G", "");
            Assert.Null(s.createObjectGroup(admin, ref g));
            object o = new fmTK102 { Name = "T", IMEI = "359586015829803", GroupId = g.Uid };
            Assert.Null(s.createObject(admin, ref o, fmObjectClassEnum.OC_TK102));
            // Groups are purged by name, so this object, whose purge fails, comes first.
            if (objectBeforeLacksAlarmTable)
            {
                fmObjectGroup a = new fmObjectGroup("A", "");
                Assert.Null(s.createObjectGroup(admin, ref a));
                // Group "A" sorts before "G".
                object broken = new fmTK102 { Name = "B", IMEI = "359586015829804", GroupId = a.Uid };
                Assert.Null(s.createObject(admin, ref broken, fmObjectClassEnum.OC_TK102));
            }
            s.disconnect(admin);
            using (MySqlConnection c = ServerHost.Open(h.Db))
            {
                // Without its fm_a table that object's purge fails; the later asserts show the
                // object in G is still purged after it.
                if (objectBeforeLacksAlarmTable) new MySqlCommand("drop table fm_a359586015829804", c).ExecuteNonQuery();
                // Rows go in directly, in UTC like tracker times, 366 and 364 days before clear,
                // on either side of clear_db_time=365.
                MySqlCommand cmd = new MySqlCommand("insert into fm_t359586015829803 (paket,eventtime,coordtype) values (0x00,@old,'100'),(0x00,@kept,'100')", c);
                cmd.Parameters.AddWithValue("@old", clear.ToUniversalTime().AddDays(-366));
                cmd.Parameters.AddWithValue("@kept", clear.ToUniversalTime().AddDays(-364));
                cmd.ExecuteNonQuery();
            }
            // 40 s covers the 20 s until 02:00 plus the purge itself.
            h.WaitFor("Очистка устаревших данных по объектам закончена", 40);
            Assert.Equal(1L, Convert.ToInt64(Scalar(h.Db, "select count(*) from fm_t359586015829803")));
            // Only the 364-day row may remain.
            Assert.Equal(clear.ToUniversalTime().AddDays(-364).Date, Convert.ToDateTime(Scalar(h.Db, "select eventtime from fm_t359586015829803")).Date);
            // All host output becomes the failure message if the host does not stop cleanly.
            Assert.True(h.Stop(), string.Join("\n", h.Output));
        }
    }
}
