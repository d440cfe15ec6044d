/*
 * Calls the client's static helpers and report forms directly, with data built in memory and no
 * window or server, and checks what they return or what they put in their fields. The client's
 * types are reached through the `client` extern alias. The DataTables a form fills are read by
 * field name through ClientSession.Get. The tests that build report forms first point MainForm's
 * static company and logo paths at files beside the test. The counter test drives both the
 * client's form and the headless global copy of it by reflection, and compares their first graph
 * rows.
 */
extern alias client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using FM_Library;
using Xunit;
using client::ZenlaTor;

/// <summary>
/// Rules of the client's dialog forms (005) that run without a window or a server.
/// </summary>
public class ClientFormsTests
{
    [Fact]
    public void ExcelExportWritesHeaderAndRowsAsSpreadsheet()
    {
        // A new GUID in each file name keeps runs from colliding. The finally block deletes the
        // file even when an assertion fails.
        string path = Path.Combine(Path.GetTempPath(), "cf_export_" + Guid.NewGuid().ToString("N") + ".xls");
        try
        {
            // The first array is the header row and the second is a data row. "12,5" is passed as
            // text, so it should reach the cell unchanged rather than be parsed as a number.
            ReportExport.writeSpreadsheet(new List<string[]> { new[] { "Объект", "Пробег" }, new[] { "Камаз", "12,5" } }, path);
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            // One ss:Row is expected per array in the list. Index 1 picks the second cell of a
            // row, so both the header and the comma value are checked.
            XmlNodeList rows = doc.SelectNodes("//ss:Row", ns);
            Assert.Equal(2, rows.Count);
            Assert.Equal("Пробег", rows[0].SelectNodes("ss:Cell/ss:Data", ns)[1].InnerText);
            Assert.Equal("12,5", rows[1].SelectNodes("ss:Cell/ss:Data", ns)[1].InnerText);
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void ExportTakesVisibleColumnsAndShownValues()
    {
        using (System.Windows.Forms.DataGridView g = new System.Windows.Forms.DataGridView())
        {
            // Without this the grid keeps an empty new-row placeholder, which would show up as an
            // extra exported row.
            g.AllowUserToAddRows = false;
            g.Columns.Add("a", "Объект");
            g.Columns.Add("b", "Скрыт");
            g.Columns.Add("c", "Пробег");
            // A hidden column must be left out, so only two header names are expected.
            g.Columns[1].Visible = false;
            g.Columns[2].DefaultCellStyle.Format = "0.0";
            g.Rows.Add("Камаз", "x", 12.345);
            List<string[]> rows = ReportExport.getGridText(g);
            Assert.Equal(new[] { "Объект", "Пробег" }, rows[0]);
            // The expected text is built with the current culture's decimal separator, so under a
            // comma culture it is "12,3". This shows that the formatted cell text is exported, not
            // the raw 12.345.
            Assert.Equal(12.3.ToString("0.0"), rows[1][1]);
        }
    }

    [Fact]
    public void PdfExportWritesADocument()
    {
        string path = Path.Combine(Path.GetTempPath(), "cf_export_" + Guid.NewGuid().ToString("N") + ".pdf");
        try
        {
            ReportExport.writePdf(new List<string[]> { new[] { "Объект" }, new[] { "Камаз" } }, "Отчет", path);
            // Only the first five bytes are read, because every PDF file begins with the "%PDF-"
            // header.
            byte[] head = new byte[5];
            using (FileStream fs = File.OpenRead(path)) fs.Read(head, 0, 5);
            Assert.Equal("%PDF-", System.Text.Encoding.ASCII.GetString(head));
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void FlightTimesAreReadAndABadTimeRefusesAll()
    {
        // Commas and semicolons both separate times and the spaces around them are tolerated.
        // "18:30" is the second of the three entries.
        List<DateTime> f = fmTransportationsForm.parseFlights("7:05, 18:30;21:00");
        Assert.Equal(3, f.Count);
        Assert.Equal(new TimeSpan(18, 30, 0), f[1].TimeOfDay);
        // An hour of 25 is out of range, and one bad entry makes the whole call return null rather
        // than a shorter list.
        Assert.Null(fmTransportationsForm.parseFlights("7:05, 25:00"));
    }

    [Fact]
    public void CoordinatesTakePointOrCommaAndRefuseText()
    {
        double v;
        // Surrounding spaces and a comma decimal separator are accepted. The comparison is to six
        // decimal places.
        Assert.True(fmAddrByCoordForm.parseCoord(" 55,7512 ", out v));
        Assert.Equal(55.7512, v, 6);
        Assert.False(fmAddrByCoordForm.parseCoord("север", out v));
    }

    [Fact]
    public void ObjectSearchMatchesStateNumberIgnoringCaseAndEmptyTextFindsNothing()
    {
        fmObjectGroupsGroup groups = new fmObjectGroupsGroup();
        fmObjectGroup g = new fmObjectGroup("Г", "");
        fmObject a = new fmObject { Name = "Камаз", StateNumber = "А123ВС" };
        fmObject b = new fmObject { Name = "ГАЗель", StateNumber = "Е777КХ" };
        g.fmObjects.Add(a);
        g.fmObjects.Add(b);
        groups.Groups.Add(g);
        // The lower-case "а123" must match the state number "А123ВС" ignoring case. The found
        // entry must be the very same object, not a copy.
        List<fmObject> found = fmSearchObjectForm.findObjects(groups, MainForm.searchFieldEnum.SF_StateNumber, "а123");
        Assert.Single(found);
        Assert.Same(a, found[0]);
        // Whitespace-only text must find nothing rather than every object.
        Assert.Empty(fmSearchObjectForm.findObjects(groups, MainForm.searchFieldEnum.SF_StateNumber, "  "));
    }

    [Fact]
    public void CardStatisticsCountPerTypeMostFirst()
    {
        // Type 9 has no entry in the table, so the card's own cardTypeText "Прочее" is expected as
        // its name.
        Hashtable types = new Hashtable { { 1, "Кража" }, { 2, "ДТП" } };
        List<fmKUSPCard> cards = new List<fmKUSPCard>
        {
            new fmKUSPCard { cardType = 2 }, new fmKUSPCard { cardType = 1 }, new fmKUSPCard { cardType = 2 },
            new fmKUSPCard { cardType = 9, cardTypeText = "Прочее" }
        };
        // The two ДТП cards must come first, ahead of the single-card types. The order of the
        // single-card types is not fixed, so Contains is used for "Прочее".
        List<KeyValuePair<string, int>> r = fmKUSPReportForm.countByType(cards, types);
        Assert.Equal("ДТП", r[0].Key);
        Assert.Equal(2, r[0].Value);
        Assert.Contains(new KeyValuePair<string, int>("Прочее", 1), r);
    }

    [Fact]
    public void CultureUsedByAZoneIsFound()
    {
        fmAgroCulture wheat = new fmAgroCulture { uid = 5, name = "Пшеница" };
        fmAgroZoneGroupClass g = new fmAgroZoneGroupClass();
        g.Zones.Add(new fmAgroZone { Name = "Поле 1", culture = wheat });
        List<fmAgroZoneGroupClass> groups = new List<fmAgroZoneGroupClass> { g };
        Assert.Equal("Поле 1", fmAllCulturesForm.zoneUsingCulture(groups, wheat));
        // A culture with another uid and no name, used by no zone, yields null.
        Assert.Null(fmAllCulturesForm.zoneUsingCulture(groups, new fmAgroCulture { uid = 6 }));
    }

    [Fact]
    public void VoiceStopsAreTheRouteStopsWithAPosition()
    {
        UserObjectClass s1 = new UserObjectClass { Name = "Вокзал" };
        s1.Points.Add(new UserObjectPointClass { Lat = 55.1, Lon = 37.2 });
        // This stop has no points, so it is expected to be dropped. Two stops remain: Вокзал from
        // the forward list and Рынок from backStopList.
        UserObjectClass s2 = new UserObjectClass { Name = "Без точки" };
        UserObjectClass s3 = new UserObjectClass { Name = "Рынок" };
        s3.Points.Add(new UserObjectPointClass { Lat = 55.3, Lon = 37.4 });
        fmRouteClass r = new fmRouteClass();
        r.stopList.Add(new UserObjAndDriving { uoc = s1 });
        r.stopList.Add(new UserObjAndDriving { uoc = s2 });
        r.backStopList.Add(new UserObjAndDriving { uoc = s3 });
        // The type is qualified with the alias so that the client's fmStopVoiceInfoClass is used
        // and not the one in the directly imported FM_Library.
        List<client::FM_Library.fmStopVoiceInfoClass> stops = fmAllVoiceStopsForm.getStops(r);
        Assert.Equal(2, stops.Count);
        Assert.Equal("Вокзал", stops[0].Name);
        Assert.Equal(37.4, stops[1].Lon);
    }

    [Fact]
    public void CameraVideoAddressIsTheUrlOrTheCameraNumberOnItsServer()
    {
        Assert.Equal("http://10.0.0.5/snap.jpg", fmTelriNixActiveXForm.videoUrl(new fmCam { moniker = "http://10.0.0.5/snap.jpg" }));
        Assert.Equal("http://127.0.0.1:3107/4", fmTelriNixActiveXForm.videoUrl(new fmCam { host = "127.0.0.1:3107", moniker = "4" }));
    }

    /// <summary>The company line and logo the report forms print, shipped beside the client.</summary>
    static void CompanyFiles()
    {
        // These are static fields, so they must be set before a report form is built or generates.
        MainForm.companyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "company.name");
        MainForm.logoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.jpg");
    }

    [Fact]
    public void ElectroIdentsKeepsTwoRoutesOfOneStartInTwoDirections()
    {
        CompanyFiles();
        // Both routes share the same planned start and end and differ only in direction. Both must
        // survive as separate rows.
        DateTime start = new DateTime(2024, 3, 1, 6, 0, 0, DateTimeKind.Utc);
        fmDriverRouteIdentInfo d = new fmDriverRouteIdentInfo { name = "Иванов И.И.", prof = "Кондуктор" };
        foreach (string dir in new[] { "Вокзал - Рынок", "Рынок - Вокзал" })
        {
            fmDriverRouteRouteInfo r = new fmDriverRouteRouteInfo { direct = dir, plan_start = start, plan_stop = start.AddHours(1) };
            r.idents.Add(new fmDriverRouteRfidInfo { start_plan_time = start, stop_plan_time = start.AddMinutes(10) });
            d.routes.Add(r);
        }
        // The constructor takes the server by ref, so a variable is needed. generateReport is fed
        // the data directly, so no server is used.
        fmServer none = null;
        using (fmElectroIdentsReportForm f = new fmElectroIdentsReportForm(new fmObjectGroupsGroup(), ref none, null, new List<fmDriver>()))
        {
            f.generateReport(new List<fmDriver>(), new List<fmDriverRouteIdentInfo> { d });
            Assert.Equal(new[] { "Вокзал - Рынок", "Рынок - Вокзал" },
                ClientSession.Get<DataTable>(f, "condRoutesTable").Rows.Cast<DataRow>().Select(r => (string)r["condRouteNamedataColumn"]));
        }
    }

    [Fact]
    public void TaskWayTotalCountsOnlyTasksWithBothTimes()
    {
        CompanyFiles();
        fmObjectGroupsGroup groups = new fmObjectGroupsGroup();
        fmObjectGroup g = new fmObjectGroup("Колонна", "");
        fmObject bus = new fmObject { Uid = 7, Name = "ЛиАЗ 12" };
        g.fmObjects.Add(bus);
        groups.Groups.Add(g);
        // One trip done in an hour, one started and not yet finished.
        DateTime t = new DateTime(2024, 3, 1, 8, 0, 0, DateTimeKind.Utc);
        // Task 2 has a realStart but a default realStop, so it must be left out of the total. Only
        // task 1's hour counts, giving "01:00".
        List<fmTaskWayReportInfo> data = new List<fmTaskWayReportInfo>
        {
            new fmTaskWayReportInfo { taskUid = 1, objUid = 7, taskName = "Рейс 1", taskStart = t, taskStop = t.AddHours(1), realStart = t, realStop = t.AddHours(1) },
            new fmTaskWayReportInfo { taskUid = 2, objUid = 7, taskName = "Рейс 2", taskStart = t.AddHours(2), taskStop = t.AddHours(3), realStart = t.AddHours(2) }
        };
        fmServer none = null;
        using (fmNewTaskWayReportFormForm f = new fmNewTaskWayReportFormForm(groups, ref none, null))
        {
            f.generateReport(data, new List<fmObject> { bus });
            // There is only one object, so row 0 of the totals table is the bus's row.
            Assert.Equal("01:00", ClientSession.Get<DataTable>(f, "objectTotalDataTable").Rows[0]["totalTimeTasksColumn"]);
        }
    }

    [Fact]
    public void CounterGraphSplitsCountTheLastReading()
    {
        // A counter reading 0, 10, 30 within one minute: the first row of each split holds the whole rise of 30,
        // in the client's screen and in the server's headless copy, and the client's chart keeps every row.
        DateTime t = new DateTime(2024, 3, 1, 10, 0, 0);
        List<DateTime> x = new List<DateTime> { t, t.AddSeconds(20), t.AddSeconds(40) };
        List<double> y = new List<double> { 0, 10, 30 };
        System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        fmServer none = null;
        // The three readings fall within 40 seconds, so each split, by minute, hour or day, forms
        // a single group. That group's first row must hold 30 − 0 = 30.
        foreach (string split in new[] { "minutesSplit", "hoursSplit", "daySplit" })
            using (fmNewCounterReportForm f = new fmNewCounterReportForm(new fmObjectGroupsGroup(), ref none, null))
            using (global::ZenlaTor.fmNewCounterReportForm headless = new global::ZenlaTor.fmNewCounterReportForm())
            {
                // The client's split method takes seven arguments and the headless copy takes
                // five. The same reading list is passed for every value series.
                typeof(fmNewCounterReportForm).GetMethod(split, any).Invoke(f, new object[] { 7L, null, x, y, y, y, y });
                headless.GetType().GetMethod(split, any).Invoke(headless, new object[] { 7L, null, x, y, y });
                DataTable graph = ClientSession.Get<DataTable>(f, "graphTable");
                Assert.Equal("30", graph.Rows[0]["YColumn"]);
                Assert.Equal("30", ClientSession.Get<DataTable>(headless, "graphTable").Rows[0]["YColumn"]);
                // The argument array is passed so that reflection writes the out values back into
                // it. Slot 2 receives the chart points, whose count must equal the graphTable
                // rows.
                object[] points = { 7L, true, null, null, null, null, null };
                typeof(fmNewCounterReportForm).GetMethod("getGraphPoints", any).Invoke(f, points);
                Assert.Equal(graph.Rows.Count, ((List<object>)points[2]).Count);
            }
    }

    [Fact]
    public void SensorHistoryShowsTheRightAxisOfASingleLowCurve()
    {
        // A door switch reading 0 and 1, the only curve, is drawn against the right-hand axis (values up to 5): it must show.
        fmDigitalSensor door = new fmDigitalSensor { Uid = 5, Name = "Дверь" };
        using (fnNewUnitsDataHistoryForm f = new fnNewUnitsDataHistoryForm(null, new fmObject { Uid = 7, Name = "ЛиАЗ 12" }, null))
        {
            System.Windows.Forms.DataGridView grid = ClientSession.Get<System.Windows.Forms.DataGridView>(f, "dataGridView1");
            // The column name "5" pairs with the door sensor's Uid 5. The "time2" column holds the
            // reading times.
            grid.Columns.Add("time2", "Время");
            grid.Columns.Add("5", "Дверь");
            DateTime t = new DateTime(2024, 3, 1, 8, 0, 0);
            grid.Rows.Add(t.ToString(), "0");
            grid.Rows.Add(t.AddMinutes(1).ToString(), "1");
            // PaintGraph is private. It gets a ProgressForm and the list of sensors to draw.
            typeof(fnNewUnitsDataHistoryForm).GetMethod("PaintGraph", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(f, new object[] { new ProgressForm(), new List<fmSensor> { door } });
            // Readings of 0 and 1 are plotted on the right-hand axis, so that axis must be visible
            // even though it is the only curve.
            Assert.True(ClientSession.Get<ZedGraph.ZedGraphControl>(f, "zg1").GraphPane.Y2Axis.IsVisible);
        }
    }
}
