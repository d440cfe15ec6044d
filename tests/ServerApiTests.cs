using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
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

// The server jobs the client reaches through Remoting (commands, firmware, geocoding, SMS, zones,
// agro, KUSP, routes, waybills, user objects, self-update, raw SQL): the server host runs as its own
// process on a scratch database with the listener, geocoding and SMPP stand-ins beside it.
[CollectionDefinition("ServerApi", DisableParallelization = true)]
public class ServerApiCollection : ICollectionFixture<ServerApiHost> { }

/// <summary>
/// Collection fixture: xUnit builds it once before the first ServerApi test and disposes it after
/// the last, and the tests read the public fields that Setup fills.
/// </summary>
public class ServerApiHost : IDisposable
{
    /// <summary>
    /// Setup drops and recreates this database; tests also query it directly through Sql to check
    /// rows the server wrote.
    /// </summary>
    public const string Db = "fm_api_test";
    /// <summary>
    /// Root is the repository folder found by walking up from the test binaries; Dir is this run's
    /// working folder holding the server copy, its config files, process logs and exchange folders.
    /// </summary>
    public string Root, Dir;
    /// <summary>
    /// TcpPort is the server's Remoting port; FortPort is the terminal port from server.cfg that
    /// tests dial to play a terminal.
    /// </summary>
    public int TcpPort, FortPort;
    /// <summary>
    /// Remoting proxy shared by all tests, connected once in Setup as Login.
    /// </summary>
    public fmServer Server;
    public readonly BlockingCollection<string> ListenerOut = new BlockingCollection<string>();
    /// <summary>
    /// Every started process is listed here for Dispose to kill; the list also serves as the lock
    /// for appending to the log files.
    /// </summary>
    readonly List<Process> procs = new List<Process>();
    /// <summary>
    /// Passed by ref to connect, so later calls use whatever value connect leaves here.
    /// </summary>
    public string Login = "Admin";
    /// <summary>
    /// Static so the client channel is registered once per process; Remoting refuses a second
    /// channel with the same name.
    /// </summary>
    static bool channel;

    /// <summary>
    /// If Setup fails, the processes and folder it already made are released before rethrowing,
    /// because a fixture whose constructor threw is never handed out to be disposed.
    /// </summary>
    public ServerApiHost()
    {
        try { Setup(); }
        catch { Dispose(); throw; }
    }

    void Setup()
    {
        // The loop has no other stop, so a stubs/MultiListener folder must exist somewhere above
        // the test binaries.
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs", "MultiListener"))) root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
        Root = root;
        // A fresh GUID-named folder per run keeps leftover or concurrent runs from sharing files.
        Dir = Path.Combine(Path.GetTempPath(), "srvapi_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        // The server runs from a copy of its net48 Debug build, so the config and data files
        // written into Dir sit beside the executable in its working directory.
        string bin = Path.Combine(Root, "ZenlaTorServer", "bin", "Debug", "net48");
        foreach (string f in Directory.GetFiles(bin)) File.Copy(f, Path.Combine(Dir, Path.GetFileName(f)));
        Directory.CreateDirectory(Path.Combine(Dir, "ClientUpdate"));
        // One update file, readme.txt with the text "update 1\n", which
        // ClientUpdateFilesAreZippedAndPathsOutsideTheFolderRefused expects to get back zipped.
        File.WriteAllText(Path.Combine(Dir, "ClientUpdate", "readme.txt"), "update 1\n");
        foreach (string k in new[] { "google", "yandex", "cloud", "visicom" }) File.WriteAllText(Path.Combine(Dir, k + ".key"), "k\n");

        TcpPort = FreeTcp(); FortPort = FreeTcp();
        int smpp = FreeTcp();
        File.WriteAllText(Path.Combine(Dir, "server.cfg"), string.Join("\n", new[] {
            "db_server=127.0.0.1", "db_port=3306", "data_base=" + Db, "db_user=fm", "db_pass=fm",
            "tcp_clients_port=" + TcpPort, "http_clients_port=" + FreeTcp(), "fort_port=" + FortPort, "morion_port=" + FreeTcp(),
            "udp_fort=" + FreeUdp(), "udp_morion=" + FreeUdp(), "udp_server=" + FreeUdp(), "poll_timeout=1", "poll_count=50", "use_smpp=True" }) + "\n");
        File.WriteAllText(Path.Combine(Dir, "smpp.cfg"), "host=127.0.0.1\nport=" + smpp + "\n");
        // 1C exchange: the server reads xml_in once a minute and logs in as the 1C user
        File.WriteAllText(Path.Combine(Dir, "integr1c.cfg"), "server_ip=127.0.0.1\nserver_port=" + TcpPort +
            "\nlogin=system\npassword=1234\naddr_pref=Москва,\ndefault_radius=150\nin_process_timer=1\nout_process_timer=60\n", new UTF8Encoding(false));
        // The exchange reads shift tasks from xml_in and writes its answers to xml_out; both must
        // exist before the server starts.
        Directory.CreateDirectory(Path.Combine(Dir, "xml_in"));
        Directory.CreateDirectory(Path.Combine(Dir, "xml_out"));

        // Runs with no database selected (null), so every run starts from an empty schema that the
        // server builds on its first start.
        Sql("drop database if exists " + Db, null);
        Sql("create database " + Db + " character set utf8", null);

        BlockingCollection<string> geoOut = new BlockingCollection<string>();
        Python(Path.Combine("stubs", "geoservices", "geoservices.py"), "--port 0 --key k", geoOut);
        string geo = Wait(geoOut, l => l.StartsWith("listening on"), 20);
        // Nobody reads this queue; the output only goes to the log file, and the SMS test reads
        // the messages file in the smpp folder instead.
        Python(Path.Combine("stubs", "smpp", "smpp_server.py"), "--port " + smpp + " --folder \"" + Path.Combine(Dir, "smpp") + "\"", new BlockingCollection<string>());

        // the listener first: the server says hello to it once, when it starts
        Python(Path.Combine("stubs", "MultiListener", "multilistener.py"), "--config \"" + Path.Combine(Dir, "server.cfg") + "\"", ListenerOut);
        // Waiting for "ready" before starting the server makes sure the server's single greeting
        // at startup reaches a running listener.
        Wait(ListenerOut, l => l.Contains("ready"), 20);
        BlockingCollection<string> srvOut = new BlockingCollection<string>();
        // Runs under mono; MONO_IOMAP=all lets backslash paths and case mismatches resolve on a
        // case-sensitive filesystem.
        ProcessStartInfo psi = new ProcessStartInfo("mono", "ZenlaTorServer.exe")
        { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        psi.EnvironmentVariables["MONO_IOMAP"] = "all";
        psi.EnvironmentVariables["http_proxy"] = "http://" + geo.Substring("listening on ".Length).Trim();
        Start(psi, srvOut);
        // The long timeout covers a first start that also creates the schema before printing
        // "Server started".
        Wait(srvOut, l => l.StartsWith("Server started"), 120);

        // the first run made the schema: users (admin group, the 1C login, an operator without admin rights)
        if (Convert.ToInt32(Sql("select count(*) from fm_usergroup where isadmin=1", Db)) == 0)
            Sql("insert into fm_usergroup (name,description,permission,maxusercount,company,operatorzoneid,isadmin) values ('Администраторы','',-1,100,'',-1,1)", Db);
        // Uid of the first admin group; both seeded logins are placed in it.
        object adm = Sql("select uid from fm_usergroup where isadmin=1 limit 1", Db);
        // Each login is inserted only if absent: Admin/Password is the fixture's Login, and
        // system/1234 matches the login and password in integr1c.cfg.
        foreach (string[] u in new[] { new[] { "Admin", "Password" }, new[] { "system", "1234" } })
            if (Convert.ToInt32(Sql("select count(*) from fm_user where login='" + u[0] + "'", Db)) == 0)
                Sql(string.Format("insert into fm_user (login,password,description,groupid,blocked,create_time) values ('{0}','{1}','',{2},0,now())", u[0], u[1], adm), Db);
        // The non-admin group is inserted with no existence check, which relies on the database
        // having just been recreated; FirmwareStatusIsForAdminsOnly logs in as its oper user.
        Sql("insert into fm_usergroup (name,description,permission,maxusercount,company,operatorzoneid,isadmin) values ('Операторы','',-1,100,'',-1,0)", Db);
        Sql("insert into fm_user (login,password,description,groupid,blocked,create_time) values ('oper','oper','',LAST_INSERT_ID(),0,now())", Db);


        if (!channel)
        {
            IDictionary props = new Hashtable();
            props["name"] = "ServerApiTests";
            ChannelServices.RegisterChannel(new TcpClientChannel(props, new BinaryClientFormatterSinkProvider()), false);
            channel = true;
        }
        // GetObject only builds a proxy; the server is first contacted by connect.
        Server = (fmServer)Activator.GetObject(typeof(fmServer), "tcp://127.0.0.1:" + TcpPort + "/Server");
        // Client version and endpoint text in the client's form; any status other than CS_AllOk
        // fails the whole fixture.
        Assert.Equal(fmConnectionStatusEnum.CS_AllOk, Server.connect(ref Login, "Password", "2.10.0.0;vendor", "TCP 127.0.0.1:5001"));
        // The server reports the connected client to the listener. Waiting for that line here also
        // removes it from ListenerOut before any test reads the queue.
        Wait(ListenerOut, l => l.Contains("server connected"), 20);

        // a shift task from 1C for the truck А123ВС, to two container sites already known by their 1C address
        object truck = new fmTK102 { Name = "Мусоровоз", IMEI = "359586015829877", Phone = "+79001230077", StateNumber = "А123ВС", GroupId = 0, PollTimeout = 1 };
        // The exchange truck gets its own group; createObjectGroup fills g.Uid through the ref
        // argument.
        fmObjectGroup g = new fmObjectGroup("1С", "");
        Assert.Null(Server.createObjectGroup(Login, ref g));
        ((fmObject)truck).GroupId = g.Uid;
        // createObject takes the object by ref as object, which is why truck is declared as
        // object.
        Assert.Null(Server.createObject(Login, ref truck, fmObjectClassEnum.OC_TK102));
        bool ok;
        // Both addresses are stored as user objects (task and point numbers 0, radius 150) before
        // the XML arrives; a Uid above zero shows each was saved.
        foreach (string a in new[] { "Москва, Тверская, 1", "Москва, Арбат, 36" })
            Assert.True(Server.getUserObject(Login, a, a, out ok, 0, 0, 150).Uid > 0);
        // Template for one document row: placeholders 0, 1 and 2 take the address, the time window
        // and the counterparty name, and every other attribute stays empty.
        string row = "<СтрокаДокумента Адрес=\"{0}\" До=\"{1}\" Норма=\"1\" ФактКоличество=\"\" КтоВывозилАвто=\"\" ГрафикНаименование=\"\" КодГрафикаНаименование=\"\" Подпись=\"\" Часы=\"\" Причина=\"\" Объяснение=\"\" График=\"\" КодГрафика=\"\" НаименованиеКонтрагента=\"{2}\" КодКонтрагента=\"1\" Памятка=\"\" ВремяДоступа=\"\" КодВремяДоступа=\"\"/>";
        // Written in windows-1251 to match the encoding the XML declares; the row addresses lack
        // the city prefix that the stored user objects carry.
        File.WriteAllText(Path.Combine(Dir, "xml_in", "77.xml"),
            "<?xml version=\"1.0\" encoding=\"windows-1251\"?>\n<СменноеЗадание>\n" +
            "<ШапкаДокумента НомерДок=\"77\" ДатаДок=\"" + DateTime.Now.ToString("dd.MM.yyyy") + "\" НомерАвтомобиля=\"А123ВС\" Рейсы=\"\" КоличествоКонтейнеров=\"\" НормаПробега=\"\" ПервыйРейс=\"\" Направление1=\"\" ВторойРейс=\"\" Направление2=\"\" ТретийРейс=\"\" Направление3=\"\" ЧетвертыйРейс=\"\" Направление4=\"\"/>\n" +
            string.Format(row, "Тверская, 1", "08:00-10:30", "ООО Ромашка") + "\n" + string.Format(row, "Арбат, 36", "", "ИП Иванов") + "\n</СменноеЗадание>\n",
            Encoding.GetEncoding(1251));
    }

    /// <summary>An fmServer in this process on the test database, for the classes the server runs in-process.</summary>
    public fmServer Local()
    {
        // Nothing is started here. Tests call this before in-process helpers such as saveObject or
        // readFabulaFile so that those helpers see the test database settings.
        fmServer local = new fmServer();
        local.Config.loadConfig(Path.Combine(Dir, "server.cfg"));
        return local;
    }

    /// <summary>
    /// Opens a new connection per call and returns the first column of the first row, or null when
    /// there is no row; with db null the statement runs with no default database, which the drop
    /// and create need.
    /// </summary>
    public static object Sql(string sql, string db)
    {
        using (MySqlConnection c = new MySqlConnection("SERVER=127.0.0.1;UID=fm;PASSWORD=fm;CharSet=utf8;" + (db == null ? "" : "DATABASE=" + db + ";")))
        {
            c.Open();
            return new MySqlCommand(sql, c).ExecuteScalar();
        }
    }

    /// <summary>
    /// Binding loopback port 0 makes the OS choose a free port, which is read and released at once.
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
    /// The same probe for UDP; disposing the client releases the port before it is returned.
    /// </summary>
    static int FreeUdp()
    {
        using (UdpClient u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) return ((IPEndPoint)u.Client.LocalEndPoint).Port;
    }

    /// <summary>
    /// Python's -u flag keeps output unbuffered so lines reach the queue as soon as they are
    /// printed; script paths are relative to Root.
    /// </summary>
    void Python(string script, string args, BlockingCollection<string> lines)
    {
        Start(new ProcessStartInfo("python3", "-u \"" + Path.Combine(Root, script) + "\" " + args)
        { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }, lines);
    }

    void Start(ProcessStartInfo psi, BlockingCollection<string> lines)
    {
        Process p = new Process { StartInfo = psi };
        // The log name comes from the first quoted argument, or else from the whole argument
        // string. For example, -u "/r/stubs/smpp/smpp_server.py" --port … gives smpp_server.log,
        // and the plain argument ZenlaTorServer.exe gives ZenlaTorServer.log.
        string log = Path.Combine(Dir, Path.GetFileNameWithoutExtension(psi.Arguments.Split('"').Length > 1 ? psi.Arguments.Split('"')[1] : psi.Arguments) + ".log");
        // The handlers run on background threads, one stream each, so appends to the log files are
        // serialised through the procs lock; every line also goes to the caller's queue.
        p.OutputDataReceived += (s, e) => { if (e.Data != null) { lines.Add(e.Data); lock (procs) File.AppendAllText(log, e.Data + "\n"); } };
        p.ErrorDataReceived += (s, e) => { if (e.Data != null) { lines.Add(e.Data); lock (procs) File.AppendAllText(log, e.Data + "\n"); } };
        p.Start();
        // Asynchronous reading may only begin after Start; without it the handlers receive nothing
        // and the redirected pipes could fill up.
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        procs.Add(p);
    }

    /// <summary>
    /// Returns the first matching line. Lines that do not match are consumed and kept only for the
    /// timeout message.
    /// </summary>
    public static string Wait(BlockingCollection<string> lines, Func<string, bool> match, int seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        string l;
        List<string> seen = new List<string>();
        // Each take waits at most for the time left. Math.Max keeps the timeout at zero or more,
        // because TryTake treats -1 as waiting forever and rejects other negative values.
        while (lines.TryTake(out l, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
        {
            if (match(l)) return l;
            seen.Add(l);
        }
        // Listing every skipped line shows what the process did print before the deadline.
        throw new TimeoutException("no matching line within " + seconds + " s; seen:\n" + string.Join("\n", seen));
    }

    /// <summary>Polls a query through the server until it gives a row matching ok.</summary>
    public DataRow Until(string query, Func<DataRow, bool> ok, int seconds)
    {
        // The query runs through the Remoting proxy as Login. Timing out returns null instead of
        // throwing, so the caller's assertion fails.
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (true)
        {
            DataTable t = Server.executeSelectQuery(Login, query);
            foreach (DataRow r in t.Rows) if (ok(r)) return r;
            // The deadline is checked only after a query, so there is always at least one attempt.
            // With a predicate that is never true, this becomes a pause of about the given seconds
            // plus one poll.
            if (DateTime.Now > end) return null;
            Thread.Sleep(300);
        }
    }

    /// <summary>
    /// Every step is guarded, so a failed logout or an already exited process does not stop the
    /// rest of the cleanup.
    /// </summary>
    public void Dispose()
    {
        try { Server.disconnect(Login); } catch { }
        // Waiting up to 5 s per process lets it release its files in Dir before the folder is
        // deleted.
        foreach (Process p in procs) { try { p.Kill(); p.WaitForExit(5000); } catch { } }
        // Setting SERVERAPI_KEEP to any value keeps Dir, with its logs and configs, for
        // inspection.
        if (Environment.GetEnvironmentVariable("SERVERAPI_KEEP") == null)
            try { Directory.Delete(Dir, true); } catch { }
    }
}

/// <summary>
/// Tests share one server, database and login, so each creates or reuses its own objects by IMEI or
/// name, and the shared state carries over between tests.
/// </summary>
[Collection("ServerApi")]
public class ServerApiTests
{
    readonly ServerApiHost host;
    readonly fmServer S;
    readonly string L;

    /// <summary>
    /// xUnit injects the collection fixture; S and L are short names for its proxy and login.
    /// </summary>
    public ServerApiTests(ServerApiHost host)
    {
        this.host = host;
        S = host.Server;
        L = host.Login;
    }

    /// <summary>
    /// Searches the objects of every group the server returns; gives null when no object has this
    /// IMEI.
    /// </summary>
    fmObject Obj(string imei)
    {
        fmObjectGroupsGroup all;
        S.getAllObjectGroup(L, out all);
        return all.Groups.SelectMany(g => g.fmObjects).FirstOrDefault(o => o.IMEI == imei);
    }

    /// <summary>
    /// Reuses the group with this name if it exists, so repeated calls and tests on the shared
    /// database create it only once.
    /// </summary>
    long Group()
    {
        fmObjectGroupsGroup all;
        S.getAllObjectGroup(L, out all);
        fmObjectGroup g = all.Groups.FirstOrDefault(x => x.Name == "Колонна");
        if (g != null) return g.Uid;
        g = new fmObjectGroup("Колонна", "");
        Assert.Null(S.createObjectGroup(L, ref g));
        return g.Uid;
    }

    /// <summary>
    /// Returns the existing object for the IMEI. Otherwise it creates a TK102 in the test group,
    /// waits for the listener to load it, and reads it back so the returned object carries the
    /// server-assigned fields.
    /// </summary>
    fmObject Tk102(string imei, string name)
    {
        fmObject o = Obj(imei);
        if (o != null) return o;
        // The phone is built from the IMEI tail: for 359586015829802, Substring(8) is 5829802,
        // giving +79005829802.
        object n = new fmTK102 { Name = name, IMEI = imei, Phone = "+7900" + imei.Substring(8), GroupId = Group(), PollTimeout = 1 };
        Assert.Null(S.createObject(L, ref n, fmObjectClassEnum.OC_TK102));
        // the server has the listener reload its terminals: the new one is known once that is done
        string known = "terminals: " + ServerApiHost.Sql("select count(*) from listener_table", ServerApiHost.Db);
        // The expected text uses the listener_table count taken after createObject, so the wait
        // matches a reload that already includes the new terminal.
        ServerApiHost.Wait(host.ListenerOut, l => l.Contains(known), 15);
        return Obj(imei);
    }

    /// <summary>
    /// A circular place of radius 100 around one point, visible to all users.
    /// </summary>
    static UserObjectClass Place(string name, double lat, double lon)
    {
        UserObjectClass u = new UserObjectClass { Name = name, Radius = 100, ShowOnMap = true, VisibleToAll = true };
        u.Points.Add(new UserObjectPointClass(lat, lon, 0));
        return u;
    }

    // ---- commands and firmware ----

    [Fact]
    public void CommandReachesTheTerminalAndClosesTheCommandAlarm()
    {
        const string imei = "359586015829802";
        fmObject obj = Tk102(imei, "TK102 команды");
        // The test acts as the terminal over a TCP connection to the terminal port from
        // server.cfg.
        using (TcpClient term = new TcpClient("127.0.0.1", host.FortPort))
        {
            NetworkStream ns = term.GetStream();
            byte[] pkt = Encoding.ASCII.GetBytes("imei:" + imei + ",tracker,0809231929,13554900601,F,112909.397,A,5545.4669,N,03736.3287,E,0.11,;");
            ns.Write(pkt, 0, pkt.Length);
            // the command goes out against the object's last point, so the packet has to become a track point first
            Assert.NotNull(host.Until("select count(*) from fm_t" + imei, r => Convert.ToInt32(r[0]) > 0, 30));

            // A null result means the command was accepted; the command Uid 7 becomes the sensorid
            // of the alarm row checked below.
            Assert.Null(S.sendCommand(L, obj, new fmCommand { Uid = 7, Code = "5", Description = "Запрос координат" }));
            ns.ReadTimeout = 15000;
            // The TK102 command code arrives as one byte, so code "5" is read as byte 5. If the
            // connection closes, ReadByte returns -1 and the assertion fails.
            Assert.Equal(5, ns.ReadByte());
            // the terminal answers with no text: the listener's "handed to the terminal" frame closes the alarm
            DataRow alarm = host.Until("select alarmtext, zend from fm_alarms where objectid=" + obj.Uid + " and sensorid=7",
                r => r["zend"] != DBNull.Value, 20);
            Assert.NotNull(alarm);
            Assert.Equal("Посылка команды Запрос координат", alarm["alarmtext"]);
        }
        // an ITx8 gets its command as text; the terminal's text reply closes the alarm and is added to it
        object itx8 = new fmIntelliTracX8 { Name = "ITx8 команды", IMEI = "1000000811", GroupId = Group(), PollTimeout = 1 };
        // A second terminal type, whose command goes out as text instead of a code byte.
        Assert.Null(S.createObject(L, ref itx8, fmObjectClassEnum.OC_IntelliTracX8));
        string known = "terminals: " + ServerApiHost.Sql("select count(*) from listener_table", ServerApiHost.Db);
        // As in Tk102, wait until the listener reloads with a terminal count that includes the new
        // object.
        ServerApiHost.Wait(host.ListenerOut, l => l.Contains(known), 15);
        using (TcpClient term = new TcpClient("127.0.0.1", host.FortPort))
        {
            NetworkStream ns = term.GetStream();
            // The packet is timestamped with the current UTC time in yyyyMMddHHmmss form.
            byte[] pkt = Encoding.ASCII.GetBytes("1000000811," + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + ",37.600000,55.750000,40,0,150,8,0,0,0,4.00,2.00");
            ns.Write(pkt, 0, pkt.Length);
            // The server stores this object's IMEI with an itx8 prefix, as the track table name
            // here and the Obj lookup below show.
            Assert.NotNull(host.Until("select count(*) from fm_titx81000000811", r => Convert.ToInt32(r[0]) > 0, 30));

            Assert.Null(S.sendCommand(L, Obj("itx81000000811"), new fmCommand { Uid = 9, Code = "STOPENG", Description = "Stop engine" }));
            byte[] got = new byte[7];
            ns.ReadTimeout = 15000;
            // Reads exactly seven bytes, the length of STOPENG, in a loop because Read may return
            // fewer bytes than asked.
            for (int n = 0; n < got.Length; ) n += ns.Read(got, n, got.Length - n);
            Assert.Equal("STOPENG", Encoding.ASCII.GetString(got));
            byte[] reply = Encoding.ASCII.GetBytes("ENGINE STOPPED");
            ns.Write(reply, 0, reply.Length);
            // The alarm must be closed and carry the terminal's reply in parentheses after the
            // command description.
            Assert.NotNull(host.Until("select alarmtext, zend from fm_alarms where objectid=" + ((fmObject)itx8).Uid + " and sensorid=9",
                r => r["zend"] != DBNull.Value && r["alarmtext"].ToString() == "Посылка команды Stop engine (ENGINE STOPPED)", 20));
        }
        // A pause of about one second after both terminal connections have closed, giving the
        // listener time to see that no terminal is online before the next command.
        host.Until("select 1", r => false, 1);

        // with the terminal gone the listener keeps the command; cancelling drops it there and marks the alarm
        Assert.Null(S.sendCommand(L, obj, new fmCommand { Uid = 8, Code = "6", Description = "Перезагрузка" }));
        // No terminal is connected, so the listener reports the command as queued for the object
        // uid.
        ServerApiHost.Wait(host.ListenerOut, l => l.Contains("command for object " + obj.Uid + " queued"), 15);
        Assert.Null(S.cancelCommand(L, obj.Uid));
        // The expected line ends with " 1" after the object uid, matched as a substring.
        ServerApiHost.Wait(host.ListenerOut, l => l.Contains("commands cancelled for object " + obj.Uid + " 1"), 15);
        // The cancelled command's alarm ends up with priority 1 and a set end time.
        Assert.NotNull(host.Until("select priority, zend from fm_alarms where objectid=" + obj.Uid + " and sensorid=8",
            r => Convert.ToInt32(r["priority"]) == 1 && r["zend"] != DBNull.Value, 15));
    }

    [Fact]
    public void CommandsNeedAConnectedLogin()
    {
        // "nobody" never connected, so both calls return the not-connected message instead of
        // acting.
        Assert.Equal("Нет подключения к серверу", S.sendCommand("nobody", new fmTK102(), new fmCommand()));
        Assert.Equal("Нет подключения к серверу", S.cancelCommand("nobody", 1));
    }

    [Fact]
    public void FirmwareUpdateIsQueuedForFort111AndFollowsTheTerminalReplies()
    {
        // Loads the test config into this process so that fort.saveObject below writes to the test
        // database.
        fmServer local = host.Local();
        fmFort111 fort = (fmFort111)Obj("355689010158431");
        if (fort == null)
        {
            // vendor mode refuses Fort terminals in createObject, so the object is saved as the server saves it
            fort = new fmFort111 { Name = "Fort111 прошивка", IMEI = "355689010158431", Phone = "+79007654321", DevicePassword = "1234", GroupId = Group(), PollTimeout = 1 };
            Assert.Null(fort.saveObject());
        }
        // An object that does not exist in the database; the check below shows that it gets no
        // firmware row.
        fmObject other = new fmTK102 { Uid = 999999, IMEI = "1" };
        S.sendCommandsFirmware(L, new List<fmObject> { fort, other }, "firmware=http://127.0.0.1/fw.bin");
        DataTable st = S.getFirmwareStatus(L);
        // Exactly one open row (info still null) must exist for the Fort object.
        DataRow row = st.Rows.Cast<DataRow>().Single(r => Convert.ToInt64(r["obj_uid"]) == fort.Uid && r["info"] == DBNull.Value);
        Assert.DoesNotContain(st.Rows.Cast<DataRow>(), r => Convert.ToInt64(r["obj_uid"]) == 999999);
        // The row carries the terminal's device password, 1234 for the object created above.
        Assert.Equal("1234", row["pass"]);
        // a second request while one is open adds nothing
        S.sendCommandsFirmware(L, new List<fmObject> { fort }, "firmware=http://127.0.0.1/fw2.bin");
        // Still exactly one open row after the second request.
        Assert.Equal(1, S.getFirmwareStatus(L).Rows.Cast<DataRow>().Count(r => Convert.ToInt64(r["obj_uid"]) == fort.Uid && r["info"] == DBNull.Value));

        // the terminal's answers as PacketParser_TerminalSendedText hands them on
        fmUpdateFirmWare fw = new fmUpdateFirmWare(null);
        // The sequence of terminal answers: an acknowledgement, the download result, then the
        // version banner that ends up in info.
        fw.answerFromTerminal(fort.Uid, "OK");
        fw.answerFromTerminal(fort.Uid, "FIRMWARE: HTTP DOWNLOAD STATE=FINISHED; DOWNLOAD COMPLETE;");
        fw.answerFromTerminal(fort.Uid, "Terminal Fort111 IMEI 355689010158431 Software 2.1");
        // The row is looked up again by its uid, because info is no longer null after the answers.
        row = S.getFirmwareStatus(L).Rows.Cast<DataRow>().Single(r => Convert.ToInt64(r["uid"]) == Convert.ToInt64(row["uid"]));
        Assert.True(Convert.ToBoolean(row["sended"]));
        Assert.NotEqual(DBNull.Value, row["finish_time"]);
        Assert.StartsWith("FIRMWARE: HTTP DOWNLOAD STATE=FINISHED", row["load_status"].ToString());
        Assert.Contains("Software 2.1", row["info"].ToString());

        // replay puts it back to unsent, delete removes it
        long uid = Convert.ToInt64(row["uid"]);
        // The last argument selects the action: 2 resets the row to unsent with info cleared, and
        // 1 deletes it.
        S.updateFirmwareCommand(L, new List<long> { uid }, 2);
        row = S.getFirmwareStatus(L).Rows.Cast<DataRow>().Single(r => Convert.ToInt64(r["uid"]) == uid);
        Assert.False(Convert.ToBoolean(row["sended"]));
        Assert.Equal(DBNull.Value, row["info"]);
        S.updateFirmwareCommand(L, new List<long> { uid }, 1);
        Assert.DoesNotContain(S.getFirmwareStatus(L).Rows.Cast<DataRow>(), r => Convert.ToInt64(r["uid"]) == uid);
    }

    [Fact]
    public void FirmwareStatusIsForAdminsOnly()
    {
        string oper = "oper";
        // A second session with its own endpoint text, disconnected in the finally block so the
        // shared server is left with only Admin.
        Assert.Equal(fmConnectionStatusEnum.CS_AllOk, S.connect(ref oper, "oper", "2.10.0.0;vendor", "TCP 127.0.0.1:5002"));
        try
        {
            // A connected non-admin login gets null instead of a table.
            Assert.Null(S.getFirmwareStatus(oper));
        }
        finally { S.disconnect(oper); }
    }

    // ---- geocoding ----

    [Fact]
    public void GeocodingGoesThroughTheServerBothWays()
    {
        // The latitude starts outside any valid range, so a pass proves the call wrote it.
        double lat = -1000, lon = 0;
        // the client's call (MainForm.ReportMenus.cs): no login, null Nominatim address, ref coordinates
        Assert.True(S.getCoordByAddress("Москва, Тверская 13", null, ref lat, ref lon));
        Assert.Equal(55.7616, lat, 4);
        Assert.Equal(37.6094, lon, 4);
        // The overload with a login returns the coordinates through out parameters.
        Assert.True(S.getCoordByAddress(L, "Санкт-Петербург, Невский 85", "Санкт-Петербург, Невский 85", out lat, out lon));
        Assert.Equal(59.931, lat, 3);
        Assert.False(S.getCoordByAddress(L, "Нигдеград, Пустая 1", null, out lat, out lon));
        // A login that is not connected also gives false, even for a known address.
        Assert.False(S.getCoordByAddress("nobody", "Москва, Тверская 13", null, out lat, out lon));

        // Reverse geocoding of the Nevsky point must name the street.
        Assert.Contains("Невский", S.getAddressWithServices(L, 59.931, 30.36));
        List<double> lats, lons;
        // Start and end points with empty via-point lists; the last point returned must be the
        // destination.
        S.getIngitRoute(55.7572, 37.6134, 55.7494, 37.5872, new List<double>(), new List<double>(), out lats, out lons, true);
        Assert.True(lats.Count >= 2);
        Assert.Equal(55.7494, lats.Last(), 4);
    }

    // ---- SMS through the SMSC ----

    [Fact]
    public void SmppTestMessageAndSmsCommandReachTheSmsc()
    {
        string file = Path.Combine(host.Dir, "smpp", "messages.txt");
        // The first argument's value is not used, as its text says.
        S.sendTestSMSonSMPP("ignored", "+79001112233");
        fmFort300 fort = (fmFort300)Obj("355689010158499");
        if (fort == null)
        {
            fort = new fmFort300 { Name = "Fort300 SMS", IMEI = "355689010158499", Phone = "+79005550000", DevicePassword = "4321", GroupId = Group(), PollTimeout = 1 };
            // Loads the test config in-process so that saveObject below writes to the test
            // database.
            host.Local();
            Assert.Null(fort.saveObject());
        }
        // a numeric command to a Fort terminal goes as "password#command#"
        Assert.Null(S.sendCommand(L, fort, new fmCommand { Uid = 11, Code = "5", Description = "Статус", ChannelType = fmCommandChannelEnum.CC_SMS }));
        string[] lines = null;
        for (int i = 0; i < 50 && (lines == null || lines.Length < 2); i++)
        {
            Thread.Sleep(100);
            if (File.Exists(file)) lines = File.ReadAllLines(file, Encoding.UTF8);
        }
        Assert.Contains(lines, l => l.Contains("+79001112233") && l.EndsWith("Test Message"));
        // Device password 4321 and command code 5 give the text 4321#5#.
        Assert.Contains(lines, l => l.Contains("+79005550000") && l.EndsWith("4321#5#"));
    }

    // ---- zones, agro, KUSP, cams, divisions ----

    [Fact]
    public void AgroZoneIsStoredWithItsPointsAndMeasuredInHectares()
    {
        fmAgroCulture cult = new fmAgroCulture { name = "Пшеница" };
        Assert.Null(S.saveCulture(L, ref cult));
        fmAgroZoneGroupClass grp = new fmAgroZoneGroupClass { Name = "Поля" };
        Assert.Null(S.saveAgroGroup(L, ref grp));
        fmAgroZone zone = new fmAgroZone { Name = "Поле 1", zoneGroupUid = grp.Uid, culture = cult, Points = new List<fmAgroZonePoint>() };
        // Four corners of a square 0.01° on each side.
        foreach (double[] p in new[] { new[] { 55.0, 37.0 }, new[] { 55.0, 37.01 }, new[] { 55.01, 37.01 }, new[] { 55.01, 37.0 } })
            zone.Points.Add(new fmAgroZonePoint { Lat = p[0], Lon = p[1] });
        Assert.Null(S.saveAgroZone(L, ref zone));

        // The zone returns with its culture attached, here the one saved above.
        fmAgroZone map = S.loadZonesToMap(L, new List<long> { zone.Uid }).Single();
        Assert.Equal("Пшеница", map.culture.name);
        fmAgroZonePointInfo pts = S.getZonesPoints(L, new List<long> { zone.Uid }).Single();
        Assert.Equal(4, pts.zonePoints.Count);
        // 0.01° by 0.01° at 55° N: about 1113 m by 639 m
        map.Points = pts.zonePoints;
        // About 1113 m × 639 m ≈ 711,000 m², so about 71.1 ha, hence the 70 to 72 range.
        Assert.InRange(map.getSquare(), 70.0, 72.0);

        // Deleted in reverse order of creation: the zone before its group and culture.
        Assert.Null(S.deleteAgroZone(L, zone));
        Assert.Empty(S.loadZonesToMap(L, new List<long> { zone.Uid }));
        Assert.Null(S.deleteAgroGroup(L, grp));
        Assert.Null(S.deleteCulture(L, cult));
    }

    [Fact]
    public void DivisionInUseIsKeptAndAFreeOneIsDeleted()
    {
        // createDivision fills div.uid through ref, and the checks below look the division up by
        // that uid.
        fmObjectDivision div = new fmObjectDivision { name = "Автоколонна 1" };
        Assert.Null(S.createDivision(L, ref div));
        Assert.Contains(S.loadAllDivisions(L), d => d.uid == div.uid && d.name == "Автоколонна 1");
        // Deleting a division nothing refers to removes it from the list.
        Assert.Null(S.deleteDivision(L, div));
        Assert.DoesNotContain(S.loadAllDivisions(L), d => d.uid == div.uid);

        fmCamGroup cg = new fmCamGroup { name = "Въезд" };
        Assert.Null(S.createCamGroup(L, ref cg));
        fmCam cam = new fmCam { name = "Камера 1", groupId = cg.uid, url = "rtsp://127.0.0.1/1", lat = 55.75, lon = 37.61 };
        // The camera is linked to its group through groupId, so the group must be created first.
        Assert.Null(S.createCam(L, ref cam));
        Assert.Contains(S.loadAllCamsGroup(L), g => g.uid == cg.uid);
        Assert.Null(S.deleteCam(L, cam));
        // The camera is deleted before its group.
        Assert.Null(S.deleteCamGroup(L, cg));
        Assert.DoesNotContain(S.loadAllCamsGroup(L), g => g.uid == cg.uid);
    }

    [Fact]
    public void CheckPointZoneIsCreatedAndDeleted()
    {
        fmCheckPointFeature cp = new fmCheckPointFeature { Name = "КП 1", TextOnAlarm = "кп", Active = true };
        // createCheckPointFeature assigns cp.Uid through ref, and the lookups below match on it.
        Assert.Null(S.createCheckPointFeature(L, ref cp));
        Assert.Contains(S.getAllCheckPointFeatures(L), c => c.Uid == cp.Uid && c.Name == "КП 1");
        Assert.Null(S.deleteCheckPointFeature(L, cp));
        Assert.DoesNotContain(S.getAllCheckPointFeatures(L), c => c.Uid == cp.Uid);
    }

    [Fact]
    public void KuspGroupsAddressesAndNarrativeFile()
    {
        // card types are read from the register's SLVPP7.DBF through OLE DB (not on mono) unless the table has them
        if (Convert.ToInt32(ServerApiHost.Sql("select count(*) from fm_kuspcard_types", ServerApiHost.Db)) == 0)
            ServerApiHost.Sql("insert into fm_kuspcard_types (crd_id,crd_type) values (5,'Кража'),(6,'Драка')", ServerApiHost.Db);
        // Expects exactly two types, the pair inserted above when the table was empty.
        Assert.Equal(2, S.getAllKUSPCardTypes(L).Count);
        fmKUSPCardGroup g = new fmKUSPCardGroup { name = "Кражи" };
        // cardTypes is keyed by crd_id, so type 5 joins this group.
        g.cardTypes[5] = "Кража";
        Assert.Null(S.saveKUSPGroup(L, ref g));
        fmKUSPCardGroup back = S.getAllKUSPCardGroups(L).Single(x => x.uid == g.uid);
        Assert.Equal("Кража", back.cardTypes[5]);
        // a type in a group is no longer free
        Assert.Equal(new object[] { 6 }, S.getFreeKUSPCardTypes(L).Keys.Cast<object>().ToArray());
        // Deleting the group returns type 5 to the free list for later runs.
        Assert.Null(S.deleteKUSPGroup(L, g));

        // the address register is filled from outside; a street row gives the coordinates
        ServerApiHost.Sql("insert into ar_gc (region,rayon,city,street,house,korpus,lat,lon) values ('','','москва','тверская','1','',55.7572,37.6134)", ServerApiHost.Db);
        double lat, lon;
        // The "г." and "ул." prefixes and the mixed case still match the lower-case register row,
        // which has no prefixes.
        Assert.True(S.getKUSPAddress(L, "", "г. Москва", "ул. Тверская", "1", "", out lat, out lon));
        Assert.Equal(55.7572, lat, 4);
        // A city missing from the register gives false.
        Assert.False(S.getKUSPAddress(L, "", "Нигдеград", "Пустая", "1", "", out lat, out lon));

        // narratives come from PKVD03.DBF: rows of one card number are joined, rows without a number dropped
        // the code appends "\\PKVD03.DBF" to the register folder: the file is put where that name lands with and without MONO_IOMAP
        string reg = Path.Combine(host.Dir, "kusp");
        Directory.CreateDirectory(reg);
        string dbf = Path.Combine(host.Root, "tests", "data", "serverapi", "PKVD03.DBF");
        File.Copy(dbf, Path.Combine(reg, "PKVD03.DBF"));
        // The second copy uses a literal backslash in its name. On a Unix filesystem that is a
        // separate file in Dir, so whichever form the code resolves to exists; overwrite is
        // allowed because on Windows both names are one file.
        File.Copy(dbf, reg + "\\PKVD03.DBF", true);
        host.Local();
        // Reads the narrative rows from the copied DBF in the register folder.
        DataTable fab = fmKUSPClass.readFabulaFile(reg);
        // its working copy and log land beside the test host
        string startup = System.Windows.Forms.Application.StartupPath;
        foreach (string f in new[] { startup + "\\ppp.dbf", Path.Combine(startup, "ppp.dbf") }) try { File.Delete(f); } catch { }
        try { File.Delete(startup + "\\kusp_logs\\" + DateTime.Now.ToString("yyyy_MM_dd") + ".log"); } catch { }
        foreach (string d in new[] { startup + "\\kusp_logs", Path.Combine(startup, "kusp_logs") }) try { Directory.Delete(d, true); } catch { }
        // Three rows remain: card 41 alone, and card 42 split into two rows.
        Assert.Equal(3, fab.Rows.Count);
        Assert.Equal("Кража велосипеда из подъезда", fab.Select("p99999=41").Single()["fab"]);
        Assert.Equal(new[] { "Драка у магазина,", "задержаны двое" }, fab.Select("p99999=42").Select(r => r["fab"].ToString()).ToArray());
    }

    // ---- user objects, routes, carriers, transportations, waybills ----

    [Fact]
    public void UserObjectNamesTheAddressAndStaysLoadableAfterAnUpdate()
    {
        UserObjectClass u = Place("Склад 1", 55.7001, 37.5001);
        u.iconNum = 3;
        Assert.Null(S.createUserObject(L, ref u));
        // The query point is about 11 m north and 6 m east of the place, well inside radius 100,
        // so the place name answers as the address.
        Assert.Equal("Склад 1", S.getAddress(L, 55.7002, 37.5002));
        List<UserObjectClass> all;
        Assert.Null(S.getAllUserObjects(L, out all, true));
        UserObjectClass loaded = all.Single(x => x.Uid == u.Uid);
        // a place with a numbered icon keeps no image: saved again, it must still load
        loaded.Name = "Склад 1а";
        // Saves the renamed place; the reload below must still return it.
        Assert.Null(S.updateUserObject(L, loaded));
        Assert.Null(S.getAllUserObjects(L, out all, true));
        Assert.Equal("Склад 1а", all.Single(x => x.Uid == u.Uid).Name);
        Assert.Null(S.deleteUserObject(L, loaded));
        // Once the place is gone, the same point gives the server's fallback text.
        Assert.Equal("Не определен", S.getAddress(L, 55.7002, 37.5002));
        // an address given to a place is stored, answers for its point and outlives an update
        UserObjectClass w = Place("Склад 2", 55.7101, 37.5101);
        // An explicit address, which getAddress returns instead of the place name.
        w.Address = "Складская, 2";
        Assert.Null(S.createUserObject(L, ref w));
        Assert.Equal("Складская, 2", S.getAddress(L, 55.7102, 37.5102));
        Assert.Null(S.updateUserObject(L, w));
        Assert.Null(S.getAllUserObjects(L, out all, true));
        Assert.Equal("Складская, 2", all.Single(x => x.Uid == w.Uid).Address);
        Assert.Null(S.deleteUserObject(L, w));
    }

    [Fact]
    public void RouteCarrierAndTransportationKeepTheirLinks()
    {
        UserObjectClass a = Place("Остановка А", 55.61, 37.61), b = Place("Остановка Б", 55.62, 37.62);
        Assert.Null(S.createUserObject(L, ref a));
        Assert.Null(S.createUserObject(L, ref b));
        fmRouteClass route = new fmRouteClass { name = "Маршрут 7" };
        // The outbound stops carry driving and standing times; the return list runs in reverse
        // order.
        route.stopList.Add(new UserObjAndDriving { uoc = a, driving = 0, timeStanding = 1 });
        route.stopList.Add(new UserObjAndDriving { uoc = b, driving = 12, timeStanding = 2 });
        route.backStopList.Add(new UserObjAndDriving { uoc = b });
        route.backStopList.Add(new UserObjAndDriving { uoc = a, driving = 11 });
        Assert.Null(S.saveRoute(L, route));
        // getRoutesInfo maps route uid to name, so the new route's uid is found by its name.
        long rid = S.getRoutesInfo(L).Single(kv => kv.Value == "Маршрут 7").Key;
        fmRouteClass got = S.getRoute(L, rid);
        Assert.Equal(new[] { "Остановка А", "Остановка Б" }, got.stopList.Select(s => s.uoc.Name).ToArray());
        Assert.Equal(12, got.stopList[1].driving);
        Assert.Equal("Остановка А", got.backStopList[1].uoc.Name);

        fmCarrierClass carrier = new fmCarrierClass { name = "Перевозчик 7", phone = "123" };
        carrier.routesId.Add(rid);
        Assert.Null(S.saveCarrier(L, carrier));
        // The carrier's uid is found through the table's display column of names.
        long cid = Convert.ToInt64(S.getAllCarrier(L).Rows.Cast<DataRow>().Single(r => r["Название"].ToString() == "Перевозчик 7")["uid"]);
        Assert.Equal("Перевозчик 7", S.getRoutesCarrier(L, rid).name);
        // a route of a carrier is busy for a new carrier
        Assert.DoesNotContain(S.getFreeBusyRoutes(L, new fmCarrierClass(), true).Rows.Cast<DataRow>(), r => Convert.ToInt64(r["uid"]) == rid);
        // With false the busy route is listed; with true it is left out for a carrier that has no
        // routes.
        Assert.Contains(S.getFreeBusyRoutes(L, new fmCarrierClass(), false).Rows.Cast<DataRow>(), r => Convert.ToInt64(r["uid"]) == rid);

        fmObject bus = Tk102("359586015829803", "TK102 автобус");
        // Two flights today at 8 h and 12.5 h after midnight, for one vehicle.
        fmTransportationsClass tr = new fmTransportationsClass { id_route = rid, rate = "1", start_time = "08:00", stop_time = "18:00", objectsId = new List<long> { bus.Uid }, flights = new List<DateTime> { DateTime.Today.AddHours(8), DateTime.Today.AddHours(12.5) } };
        Assert.Null(S.saveTransp(L, tr));
        // A transportation with no vehicles, which the list read below is expected to drop.
        fmTransportationsClass empty = new fmTransportationsClass { id_route = rid, rate = "2", start_time = "09:00", stop_time = "10:00", objectsId = new List<long>(), flights = new List<DateTime>() };
        Assert.Null(S.saveTransp(L, empty));
        Dictionary<string, string> objs, times;
        // A zero offset makes the flight times print as stored.
        DataTable t = S.getAllTransportations(L, out objs, out times, TimeSpan.Zero);
        // a transportation without vehicles is dropped when the list is read
        DataRow[] rows = t.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && Convert.ToInt64(r["id_route"]) == rid).ToArray();
        // Only one live row remains for the route: the vehicle-less one was dropped.
        string tid = rows.Single()["uid"].ToString();
        Assert.Equal("TK102 автобус", objs[tid]);
        // Flights are printed as HH:mm and joined by a comma and space: 8 h and 12.5 h give 08:00,
        // 12:30.
        Assert.Equal("08:00, 12:30", times[tid]);
        // The database also holds one row for the route, so the dropped transportation is gone
        // from the table too.
        Assert.Equal(1, Convert.ToInt32(ServerApiHost.Sql("select count(*) from fm_transportations where id_route=" + rid, ServerApiHost.Db)));
        // Cleanup runs from the most dependent record outwards: transportation, carrier, route,
        // then the stops.
        Assert.Null(S.delTransp(L, long.Parse(tid)));
        Assert.Null(S.delCarrier(L, cid));
        Assert.Null(S.delRoute(L, rid));
        // With the route gone, getRoutesCarrier returns a carrier with uid 0.
        Assert.Equal(0, S.getRoutesCarrier(L, rid).uid);
        S.deleteUserObject(L, a);
        S.deleteUserObject(L, b);
    }

    [Fact]
    public void WaybillGetsTheNextNumberAndItsTimeCanBeCorrected()
    {
        // The next free task number, used below as the waybill's taskUid.
        long first = S.getNextTaskUid(L);
        Assert.True(first >= 1);
        fmObject obj = Tk102("359586015829803", "TK102 автобус");
        UserObjectClass a = Place("Клиент А", 55.63, 37.63), b = Place("Клиент Б", 55.64, 37.64);
        Assert.Null(S.createUserObject(L, ref a));
        Assert.Null(S.createUserObject(L, ref b));
        // The waybill window is 06:00 to 08:00 UTC today.
        DateTime start = DateTime.UtcNow.Date.AddHours(6);
        fmTaskWay task = new fmTaskWay { taskUid = first, name = "Доставка " + first, taskObject = obj, objectIdent = obj.IMEI, startTime = start, stopTime = start.AddHours(2) };
        // One leg: at client A from 06:00 to 06:20, then at client B from 07:00 to 07:30.
        fmTaskWayPointPaire pp = new fmTaskWayPointPaire { order = 0, point1 = new fmTaskWayPoint { userObject = a, inTime = start, outTime = start.AddMinutes(20) }, point2 = new fmTaskWayPoint { userObject = b, inTime = start.AddHours(1), outTime = start.AddHours(1.5) } };
        task.pointsList.Add(pp);
        Assert.Null(S.createTaskWay(L, ref task));
        Assert.True(S.getNextTaskUid(L) > first);
        // A task that encloses the first one on the same object is refused like any other overlap.
        fmTaskWay wide = new fmTaskWay { name = "Весь день " + first, taskObject = obj, objectIdent = obj.IMEI, startTime = start.AddHours(-1), stopTime = start.AddHours(3) };
        // The second task runs from 05:00 to 09:00 on the same object, enclosing the first one
        // entirely.
        Assert.Equal("Для данного объекта в указанный период уже существует другое задание.", S.createTaskWay(L, ref wide));

        // getTaskWay finds the task by its number; getTaskWayByUId further down uses the record
        // uid set by createTaskWay.
        fmTaskWay got = S.getTaskWay(L, first);
        Assert.Equal("Доставка " + first, got.name);
        Assert.Equal("Клиент Б", got.pointsList.Single().point2.userObject.Name);
        // Fills got.trackPoints from the object's track for the waybill.
        Assert.Null(S.getTaskWayTrack(L, ref got, 0));
        Assert.NotEmpty(got.trackPoints);
        // Sets the waybill to a length of 5 hours, which the reload checks as stop minus start.
        Assert.True(S.correctTaskWayTime(L, first, 5));
        got = S.getTaskWayByUId(L, task.uid);
        Assert.Equal(5, (got.stopTime - got.startTime).TotalHours, 3);
        // A task number that does not exist gives false.
        Assert.False(S.correctTaskWayTime(L, first + 1000, 5));
        Assert.Null(S.deleteTaskWay(L, got));
        // After deletion, the task number finds nothing.
        Assert.Null(S.getTaskWay(L, first));
    }

    [Fact]
    public void WaybillPointByAddressIsGeocodedOnceAndThenFound()
    {
        bool ok;
        // Task 501, point 3 and radius 150 give the place its generated name and its geocoded
        // coordinates.
        UserObjectClass u = S.getUserObject(L, "Санкт-Петербург, Невский 28", "Санкт-Петербург, Невский 28", out ok, 501, 3, 150);
        Assert.True(ok);
        Assert.True(u.Uid > 0);
        Assert.Equal("Точка 3 задания 501", u.Name);
        Assert.Equal(59.9358, u.Points[0].Lat, 4);
        // The second lookup, with no second address, returns the place already stored for the
        // address, as the equal Uid shows.
        UserObjectClass again = S.getUserObject(L, "Санкт-Петербург, Невский 28", "", out ok, 502, 1, 150, false);
        Assert.Equal(u.Uid, again.Uid);
        // An address that cannot be geocoded gives null.
        Assert.Null(S.getUserObject(L, "Нигде, нет 0", "", out ok, 503, 1, 150, false));
        S.deleteUserObject(L, u);
    }

    [Fact]
    public void ShiftTaskFrom1CBecomesAWaybillAndIsAnsweredInXmlOut()
    {
        string outFile = Path.Combine(host.Dir, "xml_out", "77.xml");
        // the exchange runs a minute after the server started
        for (int i = 0; i < 900 && (File.Exists(Path.Combine(host.Dir, "xml_in", "77.xml")) || !File.Exists(outFile)); i++) Thread.Sleep(100);
        // The loop above waits up to 900 × 100 ms (90 s) for the input file to be consumed and the
        // answer to appear; the extra half second lets the answer be fully written before it is
        // parsed.
        Thread.Sleep(500);
        Assert.False(File.Exists(Path.Combine(host.Dir, "xml_in", "77.xml")));
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        doc.Load(outFile);
        System.Xml.XmlNode head = doc.DocumentElement.SelectSingleNode("ШапкаДокумента");
        // The attribute the server fills is parsed with a dot as decimal separator and must be
        // above 1.
        Assert.True(double.Parse(head.Attributes["НормаПробега"].Value, System.Globalization.CultureInfo.InvariantCulture) > 1.0);
        System.Xml.XmlNodeList rows = doc.SelectNodes("//СтрокаДокумента");
        // The answer keeps the input row order and addresses.
        Assert.Equal(new[] { "Тверская, 1", "Арбат, 36" }, rows.Cast<System.Xml.XmlNode>().Select(n => n.Attributes["Адрес"].Value).ToArray());
        Assert.All(rows.Cast<System.Xml.XmlNode>(), n => Assert.Equal("", n.Attributes["GPS"].Value));
        // The waybill is named after document number 77 and is bound to the truck found by its
        // state number.
        fmTaskWay task = S.getAllTaskWay(L).Single(t => t.name == "Задание № 77");
        Assert.Equal("Мусоровоз", task.taskObject.Name);
        Assert.Equal(2, task.pointsList.Count);
        Assert.NotEmpty(task.trackPoints);
    }

    // ---- client self-update, raw SQL, Yandex objects ----

    [Fact]
    public void ClientUpdateFilesAreZippedAndPathsOutsideTheFolderRefused()
    {
        fmFileInfoClass f = S.getFileList().Single(x => x.Name == "readme.txt");
        // A plain text file is reported with version "0".
        Assert.Equal("0", f.Version);
        // The file comes back as a zip archive that holds one entry with the original name and
        // content.
        byte[] zip = S.getUpdateFile("readme.txt");
        using (var z = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(new MemoryStream(zip)))
        {
            Assert.Equal("readme.txt", z.GetNextEntry().Name);
            Assert.Equal("update 1\n", new StreamReader(z).ReadToEnd());
        }
        // A path leading outside the update folder gives an empty array instead of the file.
        Assert.Empty(S.getUpdateFile("../server.cfg"));
    }

    [Fact]
    public void SelectQueryNeedsALoginAndYandexListFollowsTheChosenObjects()
    {
        // Raw SQL runs under a connected login and returns rows.
        Assert.Equal(1, S.executeSelectQuery(L, "select uid from fm_user where login='Admin'").Rows.Count);
        // An unknown login gets an empty table instead of an error.
        Assert.Equal(0, S.executeSelectQuery("nobody", "select login from fm_user").Rows.Count);

        fmObject obj = Tk102("359586015829803", "TK102 автобус");
        // A comma-separated uid list that also holds a non-numeric entry; the object's uid is
        // still marked for sending.
        S.updateYandexObjects(obj.Uid + ",x");
        DataTable tree = S.getTreeForYandex();
        Assert.True(Convert.ToBoolean(tree.Rows.Cast<DataRow>().Single(r => Convert.ToInt64(r["uid"]) == obj.Uid)["send"]));
        // Null clears the selection, so the object is no longer marked.
        S.updateYandexObjects(null);
        Assert.False(Convert.ToBoolean(S.getTreeForYandex().Rows.Cast<DataRow>().Single(r => Convert.ToInt64(r["uid"]) == obj.Uid)["send"]));
    }
}
