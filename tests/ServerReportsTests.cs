/*
 * Drives the server's report forms end to end: report data is built in memory or, for e-mailed
 * reports, from a track stored in a fresh database; the forms are filled and exported, and the
 * exported files are read back to check totals, row counts and headers. The constructor gives each
 * test its own temp folder holding the logo and company name, points fmServer at them, and
 * subscribes an error collector that NoErrors checks at the end. The e-mail test saves an object
 * with a calibrated fuel sensor, inserts eight parsed Fort packets as track rows, and runs
 * sendReport against a python SMTP sink whose output folder is then inspected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FM_Library;
using LanviNo;
using MySql.Data.MySqlClient;
using Xunit;

// The server's headless report forms (FM_Library/src/ZenlaTor): fill from report data, render
// through the report stand-in, export; e-mailed reports go out through fmMailSender to the SMTP sink.
// The e-mail test needs MariaDB (.ci/mariadb-setup). fmServer's connection and error event are
// static, so this class runs in the "Database" collection, and only errors raised on the test's
// own thread count.
[Collection("Database")]
public class ServerReportsTests : IDisposable
{
    /// <summary>
    /// Unique per test instance (a GUID suffix), so parallel or repeated runs never share exported
    /// files; Dispose deletes it recursively.
    /// </summary>
    readonly string dir;
    /// <summary>
    /// Locked on every add because the error event can be raised from any thread, even though the
    /// handler keeps only errors from the constructing thread.
    /// </summary>
    readonly List<Exception> errors = new List<Exception>();
    /// <summary>
    /// Kept in a field so Dispose can unsubscribe the same delegate instance from the static event;
    /// otherwise later tests would still collect into this list.
    /// </summary>
    readonly fmServer.OnErrorDelegate onError;

    public ServerReportsTests()
    {
        dir = Path.Combine(Path.GetTempPath(), "srvrep_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // The forms print the company name and logo read from these two files.
        using (Bitmap logo = new Bitmap(8, 8)) logo.Save(Path.Combine(dir, "logo.jpg"), ImageFormat.Jpeg);
        File.WriteAllText(Path.Combine(dir, "company.name"), "Test Company\n", Encoding.Default);
        fmServer.logoPath = Path.Combine(dir, "logo.jpg");
        fmServer.companyPath = Path.Combine(dir, "company.name");
        int thread = Thread.CurrentThread.ManagedThreadId;
        // The thread id is captured once here, so errors from report work on other threads are
        // ignored and cannot fail this test.
        onError = e => { if (Thread.CurrentThread.ManagedThreadId == thread) lock (errors) errors.Add(e); };
        fmServer.onErrorEvent += onError;
    }

    public void Dispose()
    {
        fmServer.onErrorEvent -= onError;
        try { Directory.Delete(dir, true); } catch { }
    }

    void NoErrors()
    {
        // The failure message joins every collected exception, so one failed assertion shows all
        // of them.
        Assert.True(errors.Count == 0, string.Join("\n", errors.Select(e => e.ToString())));
    }

    static fmFuelDayInfo Day(int d, double start, double stop, double fuel, double zapr, double dist)
    {
        fmFuelDayInfo day = new fmFuelDayInfo();
        day.date = new DateTime(2024, 3, d);
        day.start_fuel = start;
        day.stop_fuel = stop;
        day.fuel = fuel;
        day.zapr = zapr;
        day.dist = dist;
        // Litres per 100 km: day 1 gives 30 / 150 * 100 = 20, day 2 gives 30 / 250 * 100 = 12.
        day.dist_fuel = fuel / dist * 100;
        day.motoTime = TimeSpan.FromHours(5);
        day.run_time = TimeSpan.FromHours(3);
        day.holostMotoTime = TimeSpan.FromHours(2);
        day.holhod_fuel = 4;
        day.norm_fuel = 30;
        return day;
    }

    static fmFuelObjectInfo Truck(long uid, string name, string sensor)
    {
        fmFuelObjectInfo info = new fmFuelObjectInfo();
        info.objUid = uid;
        info.objName = name;
        fmFuelSensorInfo s = new fmFuelSensorInfo();
        s.sensorId = 3;
        s.sensorName = sensor;
        s.days.Add(Day(1, 200, 170, 30, 0, 150));
        // Day 2 starts at day 1's closing 170 l, is filled by 100 and uses 30, so it ends at 170 +
        // 100 - 30 = 240.
        s.days.Add(Day(2, 170, 240, 30, 100, 250));
        s.totalNormFuel = 55;
        s.graphInfo = new fmGraphInfoClass();
        s.graphInfo.normListPoint.Add(new fmGraphPointClass(new DateTime(2024, 3, 1, 8, 0, 0), 200));
        s.graphInfo.normListPoint.Add(new fmGraphPointClass(new DateTime(2024, 3, 2, 18, 0, 0), 240));
        // Each truck thus carries one sensor with id 3 and the two March days, so every per-sensor
        // total in the tests is the sum of these two days.
        info.addSensorInfo(s);
        return info;
    }

    /// <summary>
    /// Exported CSV and HTML are read as UTF-8 so the Cyrillic names compare equal to the literals.
    /// </summary>
    static string[] Lines(string file)
    {
        return File.ReadAllLines(file, Encoding.UTF8);
    }

    [Fact]
    public void FuelReportRendersGivenSensorsAndDaysAndExportsEachFormat()
    {
        List<fmFuelObjectInfo> data = new List<fmFuelObjectInfo> { Truck(11, "КАМАЗ 101", "ДУТ бак"), Truck(12, "МАЗ 202", "ДУТ левый") };
        using (ZenlaTor.fmNewFuelReportForm2 form = new ZenlaTor.fmNewFuelReportForm2())
        {
            form.PrevSinceDate = new DateTime(2024, 3, 1);
            form.PrevToDate = new DateTime(2024, 3, 2, 23, 59, 59);
            // Split and graph are both on here, so the export includes per-day rows; the full fuel
            // test turns both off to check the opposite.
            form.SplitCheckBox.Checked = true;
            form.GraphcheckBox.Checked = true;
            form.generateReport(data);

            string csv = Path.Combine(dir, "fuel_report");
            // exportReport takes the path without extension and writes back the full name, which
            // is why the next line checks the returned value.
            form.exportReport(ref csv, "csv");
            Assert.EndsWith(".csv", csv);
            string[] lines = Lines(csv);
            // One totals row per sensor: 60 l used, 100 l filled, 400 km over the two days.
            string[] totals = lines.Where(l => l.Contains("ДУТ")).ToArray();
            Assert.Equal(2, totals.Length);
            Assert.Contains("КАМАЗ 101", totals[0]);
            Assert.Contains(";60;100;", totals[0].Replace(" ", ""));
            Assert.Contains(";400", totals[0]);
            // The day rows (split by days): two days for each of the two sensors.
            Assert.Equal(4, lines.Count(l => l.Contains(";01.03.24;") || l.Contains(";02.03.24;")));
            // The header line joins the name read from company.name with the period taken from
            // PrevSinceDate and PrevToDate.
            Assert.Contains(lines, l => l.Contains("Test Company") && l.Contains("01.03.24 00:00 - 02.03.24 23:59"));

            foreach (string type in new[] { "pdf", "excel", "html", "rtf" })
            {
                // A fresh base path each time, because the previous call replaced f with the name
                // that has its extension.
                string f = Path.Combine(dir, "fuel_report");
                form.exportReport(ref f, type);
                Assert.True(File.Exists(f), type);
                Assert.True(new FileInfo(f).Length > 0, type);
            }
            // Every PDF starts with the ASCII header %PDF, so the first four bytes prove the file
            // is a real PDF and not an empty shell.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(dir, "fuel_report.pdf")), 0, 4));
            Assert.Contains("МАЗ 202", File.ReadAllText(Path.Combine(dir, "fuel_report.html"), Encoding.UTF8));
        }
        NoErrors();
    }

    [Fact]
    public void FullFuelReportFollowsObjectListAndHidesDaysWithoutSplit()
    {
        fmObject a = new fmObject { Uid = 21, Name = "Погрузчик 7", Model = "ПК-7", MotoHoursFuel = 2 };
        fmObject b = new fmObject { Uid = 22, Name = "Без данных" };
        // The data list holds a null entry and nothing for object 22, so the test also checks that
        // the form copes with both without raising an error.
        List<fmFuelObjectInfo> data = new List<fmFuelObjectInfo> { Truck(21, "old name", "ДУТ 1"), null };
        using (ZenlaTor.fmNewFullFuelReportForm2 form = new ZenlaTor.fmNewFullFuelReportForm2())
        {
            form.SplitCheckBox.Checked = false;
            form.GraphcheckBox.Checked = false;
            // Objects are passed as b then a; the printed name comes from the fmObject with the
            // matching Uid (21), not from the info's objName.
            form.generateReport(data, new List<fmObject> { b, a });

            string csv = Path.Combine(dir, "full_fuel_report");
            form.exportReport(ref csv, "csv");
            string[] lines = Lines(csv);
            // The object's own name and model are printed; an object without data is left out.
            Assert.Contains(lines, l => l.Contains("Погрузчик 7") && l.Contains("ПК-7"));
            Assert.DoesNotContain(lines, l => l.Contains("Без данных") || l.Contains("old name"));
            // Sensor totals: 10 h engine, 6 h run, 4 h idle, 8 l idle fuel, norm 55 l.
            string sensor = lines.Single(l => l.Contains("ДУТ 1"));
            // Each of the two days from Day adds 5 h engine and 3 h run time, giving 10:00 and
            // 06:00; idle fuel is 2 * 4 = 8 l.
            Assert.Contains("10:00", sensor);
            Assert.Contains("06:00", sensor);
            Assert.Contains(";8;55", sensor);
            // Without split and graph, neither day rows nor graph points are printed.
            Assert.DoesNotContain(lines, l => l.Contains("01.03.24") || l.Contains("02.03.24"));
        }
        NoErrors();
    }

    [Fact]
    public void CheckPointTotalsStayWithTheirObject()
    {
        DateTime t = new DateTime(2024, 3, 1, 8, 0, 0, DateTimeKind.Local);
        List<fmZonesAndCPReportInfo> data = new List<fmZonesAndCPReportInfo>
        {
            new fmZonesAndCPReportInfo { Uid = 5, Name = "Склад", ObjUid = 41, type = fmAlarmFeatureEnum.AF_CheckPoint, begin = t, end = t.AddHours(1), dist = 10, fuel = 3, text = "Выполнение задания" },
            new fmZonesAndCPReportInfo { Uid = 5, Name = "Склад", ObjUid = 42, type = fmAlarmFeatureEnum.AF_CheckPoint, begin = t, end = t.AddHours(2), dist = 20, fuel = 5, text = "Выполнение задания" },
        };
        using (ZenlaTor.fmNewCheckPointReportForm form = new ZenlaTor.fmNewCheckPointReportForm())
        {
            form.PrevSinceDate = new DateTime(2024, 3, 1);
            form.PrevToDate = new DateTime(2024, 3, 2);
            form.generateReport(data, new List<fmObject> { new fmObject { Uid = 41, Name = "КАМАЗ 41" }, new fmObject { Uid = 42, Name = "МАЗ 42" } });
            string csv = Path.Combine(dir, "checkpoint_report");
            form.exportReport(ref csv, "csv");
            string[] lines = Lines(csv);
            // One totals row per object in the same zone, each with its own time, alarms and fuel.
            Assert.Contains(lines, l => l.StartsWith("41;Склад;") && l.EndsWith(";01:00:00;0;3"));
            Assert.Contains(lines, l => l.StartsWith("42;Склад;") && l.EndsWith(";02:00:00;0;5"));
        }
        NoErrors();
    }

    [Fact]
    public void EveryServerReportFormRendersItsTemplateAndExports()
    {
        Assembly lib = typeof(ZenlaTor.fmNewFuelReportForm2).Assembly;
        // Collects every Form in the ZenlaTor namespace that has exportReport(ref string, string),
        // the signature the report forms share.
        List<Type> forms = lib.GetTypes().Where(t => t.Namespace == "ZenlaTor" && typeof(Form).IsAssignableFrom(t)
            && t.GetMethod("exportReport", new[] { typeof(string).MakeByRefType(), typeof(string) }) != null).ToList();
        // A lower bound rather than an exact count, so adding a form does not break the test while
        // a lost one does.
        Assert.True(forms.Count >= 18, forms.Count.ToString());
        foreach (Type t in forms)
        {
            // fmNewReportForm has no parameterless constructor that is used here; it is built from
            // an empty DataTable.
            object form = t == typeof(ZenlaTor.fmNewReportForm)
                ? Activator.CreateInstance(t, new System.Data.DataTable())
                : Activator.CreateInstance(t);
            // Reflection writes a ref parameter's new value back into the argument array, so
            // args[0] holds the file name with its extension after Invoke.
            object[] args = { Path.Combine(dir, t.Name), "csv" };
            t.GetMethod("exportReport").Invoke(form, args);
            Assert.True(File.Exists((string)args[0]), t.Name + ": " + string.Join("\n", errors.Select(e => e.Message)));
            ((Form)form).Dispose();
        }
        NoErrors();
    }

    [Fact]
    public void ExportToUnwritablePlaceWritesNothingAndReportsTheError()
    {
        using (ZenlaTor.fmNewFuelReportForm2 form = new ZenlaTor.fmNewFuelReportForm2())
        {
            form.generateReport(new List<fmFuelObjectInfo> { Truck(31, "A", "ДУТ") });
            // The parent folder does not exist, so the PDF export must fail; the form reports this
            // through onErrorEvent instead of throwing.
            string f = Path.Combine(dir, "no_such_dir", "fuel_report");
            form.exportReport(ref f, "pdf");
            Assert.False(File.Exists(f));
        }
        // Exactly one error is expected here, so NoErrors is not called for this test.
        Assert.Single(errors);
    }

    // The SMTP sink stand-in (stubs/smtp/smtp_sink.py) on a free port, writing into a folder.
    sealed class Sink : IDisposable
    {
        public readonly int Port;
        public readonly string Folder;
        readonly Process proc;

        public Sink(string folder, [System.Runtime.CompilerServices.CallerFilePath] string source = "")
        {
            Folder = folder;
            // Binding to port 0 lets the OS pick a free port; the listener is stopped at once so
            // the sink process can bind to that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (root != null && !File.Exists(Path.Combine(root, "stubs", "smtp", "smtp_sink.py"))) root = Path.GetDirectoryName(root);
            // Fallback: the compiler-supplied path of this source file, two directory levels up,
            // which is the folder that holds tests.
            if (root == null) root = Path.GetDirectoryName(Path.GetDirectoryName(source));
            ProcessStartInfo psi = new ProcessStartInfo("python3",
                string.Format("\"{0}\" --port {1} --folder \"{2}\"", Path.Combine(root, "stubs", "smtp", "smtp_sink.py"), Port, folder));
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            proc = Process.Start(psi);
            // Blocks until the sink prints its first line, so no mail is sent before it listens.
            proc.StandardOutput.ReadLine(); // "SMTP sink on ..." once it listens
        }

        public void Dispose()
        {
            // Kill throws if the process has already exited; that case is ignored so Dispose still
            // releases the Process handle.
            try { proc.Kill(); } catch { }
            proc.Dispose();
        }
    }

    // A Fort 1.x packet (54 bytes, layout as in stubs/terminal/fort1x.hex) at time t (UTC), latitude
    // 55 deg 45.mmmm min, first analog input aa.aa.
    static byte[] Fort1x(DateTime t, int latMin4, int analog)
    {
        // The zero-padded latitude field is 450000 + latMin4, so latMin4 = 30000 gives 480000; the
        // time fields are day, month, two-digit year, hour, minute, second.
        string hex = string.Format("1D0355689010158431010055{0:000000}0037301234{1:dd}{1:MM}{1:yy}{1:HH}{1:mm}{1:ss}03500000000150080720" +
            "1F0005{2:0000}000000000000000104101250" + "00", 450000 + latMin4, t, analog);
        byte[] b = new byte[hex.Length / 2];
        // Each two hex characters become one byte, so the packet has half as many bytes as the
        // string has characters.
        for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
        return b;
    }

    [Fact]
    public void EmailedReportsComputedFromStoredTrackReachTheSink()
    {
        System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // Russian culture makes double.Parse read the comma decimals that the CSV is expected to
        // carry; the finally block restores the previous culture.
        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
        string cfg = Application.StartupPath + "\\mail.cfg";
        try
        {
            fmServer server = new fmServer();
            server.Config.BaseHost = "127.0.0.1";
            server.Config.BasePort = 3306;
            server.Config.BaseName = "fm_srvrep_test";
            server.Config.BaseLogin = "fm";
            server.Config.BasePass = "fm";
            using (MySqlConnection c = new MySqlConnection("SERVER=127.0.0.1;UID=fm;PASSWORD=fm;Port=3306;CharSet=utf8"))
            {
                c.Open();
                // Dropping and recreating the database gives createScheme and updateDataBase an
                // empty schema each run.
                new MySqlCommand("drop database if exists fm_srvrep_test; create database fm_srvrep_test character set utf8", c).ExecuteNonQuery();
            }
            Assert.True(server.createScheme());
            server.updateDataBase();

            string imei = "355689010158431";
            fmObject truck = new fmObject { Name = "КАМАЗ 101", IMEI = imei, GroupId = 7 };
            fmObjectGroupsGroup groups = new fmObjectGroupsGroup();
            fmObjectGroup column = new fmObjectGroup { Uid = 7, Name = "Колонна 1" };
            column.fmObjects.Add(truck);
            groups.Groups.Add(column);
            fmFuelSensor tank = new fmFuelSensor { SensorId = 1, Name = "ДУТ бак" };
            // Five calibration points, 0 to 40 in steps of 10 on the input side and 0 to 400 in
            // steps of 100 on the output side.
            for (int k = 0; k <= 4; k++) tank.Calibration.Add(k * 10, k * 100);
            truck.Sensors.Add(tank);
            // saveObject, like the other save and insert calls in this test, returns null on
            // success and an error otherwise.
            Assert.Null(truck.saveObject()); // fm_object, its sensor and its track tables

            // The track, stored as the server stores packets: parsed, recoded, one fm_t row each.
            // Eight fixes 5 minutes apart, three hours ago, 0.0015 deg (about 167 m) north each,
            // fuel input falling from 20.00 to 13.00.
            MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString());
            conn.Open();
            LanviNo.LanviNo parser = new LanviNo.LanviNo();
            System.Data.DataTable track = new System.Data.DataTable();
            track.Columns.Add("paket", typeof(byte[]));
            track.Columns.Add("lat", typeof(double));
            track.Columns.Add("lon", typeof(double));
            track.Columns.Add("eventtime", typeof(DateTime));
            track.Columns.Add("coordtype");
            DateTime t0 = DateTime.UtcNow.AddHours(-3);
            // The fuel report measures each day on its own: the track stays before midnight if it would cross it.
            if (t0.Date != t0.AddMinutes(35).Date) t0 = t0.AddMinutes(-35);
            for (int i = 0; i < 8; i++)
            {
                Terminal_Paket p;
                // Fix i has latitude field 30000 + 900 * i and analog 2000 - 100 * i, so fix 7
                // gives 36300 and 1300.
                Assert.True(parser.Razbor(Fort1x(t0.AddMinutes(5 * i), 30000 + 900 * i, 2000 - 100 * i), out p));
                byte[] stored;
                Assert.True(parser.TranZcoding(p, out stored));
                // Each stored row keeps the recoded packet bytes together with the parsed position
                // and time that insertIntoFm_t writes.
                track.Rows.Add(stored, p.GPSData.Latitude, p.GPSData.Longitude, p.Time, "100");
            }
            Assert.Null(server.insertIntoFm_t(imei, track));

            // The sink writes each received mail into its own numbered subfolder of mails; the
            // checks below read subfolders 1 and 2.
            using (Sink sink = new Sink(Path.Combine(dir, "mails")))
            {
                Assert.Null(new MailConfigClass { fromAddress = "server@fleet.test", smtpServer = "127.0.0.1", smtpPort = sink.Port, smtpLogin = "fleet", smtpPass = "secret" }.save());
                // Due now: daily, at this hour, in UTC (sendReport checks the hour again, so the last
                // seconds of an hour are let pass first).
                if (DateTime.UtcNow.Minute == 59 && DateTime.UtcNow.Second > 50) Thread.Sleep(11000);
                fmEMailReport report = new fmEMailReport { Name = "Топливо", EMails = "boss@fleet.test", timeZone = 0, reportForm = "csv",
                    ReportTime = fmEMailReportTime.ET_EveryDay, ReportSendHour = DateTime.UtcNow.Hour };
                report.Objects.Add(truck);
                // The report families that need no zones, cards or extra sensors.
                string[] families = { "fuel", "full_fuel", "distance", "parking", "moto", "overview", "action", "work", "agro", "dev_status" };
                report.ReportTypes.AddRange(new[] { fmEMailReportType.ET_Fuel, fmEMailReportType.ET_FullFuel, fmEMailReportType.ET_Distance,
                    fmEMailReportType.ET_Parking, fmEMailReportType.ET_MotoHours, fmEMailReportType.ET_Overview, fmEMailReportType.ET_Action,
                    fmEMailReportType.ET_WorkTime, fmEMailReportType.ET_AgroZones, fmEMailReportType.ET_DeviceStatus });
                Assert.Null(report.save());
                // sendReport takes the connection by ref; it is closed afterwards and reopened
                // before the second report is sent.
                report.sendReport(groups, ref conn);
                conn.Close();

                // One mail with one attachment per family, each naming the object.
                Assert.Equal(new[] { "1" }, Directory.GetDirectories(sink.Folder).Select(Path.GetFileName));
                foreach (string family in families)
                {
                    string[] got = Directory.GetFiles(Path.Combine(sink.Folder, "1"), family + "_report_*.csv");
                    Assert.True(got.Length == 1, family);
                    Assert.Contains(Lines(got[0]), l => l.Contains("КАМАЗ 101"));
                }

                string[] files = Directory.GetFiles(Path.Combine(sink.Folder, "1"), "fuel_report_*.csv");
                Assert.Single(files);
                // Columns used below: 2 is the object name, 4 and 5 the start and end level, 6 the
                // fuel used, 9 the distance.
                string[] sensor = Lines(files[0]).Single(l => l.Contains("ДУТ бак")).Split(';');
                Assert.Equal("КАМАЗ 101", sensor[2]);
                Assert.True(double.Parse(sensor[4]) > double.Parse(sensor[5]), string.Join(";", sensor)); // level fell
                Assert.True(double.Parse(sensor[6]) > 0);                                                 // fuel used
                // Seven steps of about 167 m each give about 1.17 km between the first and the
                // last fix.
                Assert.Equal(1.17, double.Parse(sensor[9]), 2);                                          // km driven
                string envelope = File.ReadAllText(Path.Combine(sink.Folder, "1", "envelope.txt"));
                Assert.Contains("login: fleet", envelope);
                Assert.Contains("to: <boss@fleet.test>", envelope);
                Assert.Contains("subject: Отчет Топливо", envelope);

                // The same fuel report for a subscriber five hours west of UTC: the window is that
                // zone's day up to the send hour, so the track of three hours ago is in it.
                if (DateTime.UtcNow.Minute == 59 && DateTime.UtcNow.Second > 50) Thread.Sleep(11000);
                fmEMailReport west = new fmEMailReport { Name = "Запад", EMails = "boss@fleet.test", timeZone = -5, reportForm = "csv",
                    ReportTime = fmEMailReportTime.ET_EveryDay, ReportSendHour = DateTime.UtcNow.AddHours(-5).Hour };
                west.Objects.Add(truck);
                west.ReportTypes.Add(fmEMailReportType.ET_Fuel);
                Assert.Null(west.save());
                west.LastSendTime = DateTime.UtcNow.AddDays(-2);
                conn.Open();
                west.sendReport(groups, ref conn);
                conn.Close();
                string[] westFuel = Directory.GetFiles(Path.Combine(sink.Folder, "2"), "fuel_report_*.csv");
                Assert.Single(westFuel);
                // Distances are summed over all sensor rows, since the western window may place
                // the track on more than one day row.
                Assert.True(Lines(westFuel[0]).Where(l => l.Contains("ДУТ бак")).Sum(l => double.Parse(l.Split(';')[9])) > 1.0);
            }
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
            File.Delete(cfg);
            // sendReport exports into "mailreport" beside the program and deletes the files it sent.
            try { Directory.Delete(Application.StartupPath + "\\mailreport"); } catch { }
        }
        NoErrors();
    }
}
