/*
 * Builds a detailed report of employee checkpoint marks for the drivers chosen in a checkbox tree.
 * The tree is filled from the driver list on load, the profession buttons check or uncheck nodes
 * by profId, and the create button asks the server for route ident data covering the main form's
 * period. generateReport folds that data into the routes list, merging entries of drivers who
 * share one route, then writes a caption row plus parent route rows and child checkpoint rows into
 * one table pair per profession text, joined by a string key. reportViewer1 is refreshed to render
 * them, and exportReport writes the shown document to a file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.Export.Graph;
using PerpetuumSoft.Reporting.Export.Csv;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.ExcelXml;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Pdf;
using FM_Library;

namespace ZenlaTor
{
    public partial class fmElectroIdentsReportForm : Form
    {
        private fmObjectGroupsGroup Groups;
        /// <summary>
        /// Server connection used by CreateButton_Click to request the ident report.
        /// </summary>
        private fmServer Client;
        private MainForm mainForm;
        /// <summary>
        /// Source for the tree nodes; each element becomes one node whose Tag is the driver itself.
        /// </summary>
        private List<fmDriver> drivers;

        /// <summary>
        /// Period of the last successful request, used both to skip a repeated request and as the
        /// period caption. Both start as DateTime.MinValue, so the first click fetches unless the
        /// main form's period equals that value.
        /// </summary>
        public DateTime PrevSinceDate = new DateTime();
        public DateTime PrevToDate = new DateTime();
        private List<fmObject> prev_obj = new List<fmObject>();
        /// <summary>
        /// Accumulated route entries, keyed in practice by direction, local planned start and
        /// profession text. The list is not cleared anywhere in this class, so it keeps growing
        /// over repeated calls to generateReport.
        /// </summary>
        private List<routeInfo> routes = new List<routeInfo>();
        
        public fmElectroIdentsReportForm(fmObjectGroupsGroup groups, ref fmServer client,MainForm main, List<fmDriver> allDrivers)
        {
            InitializeComponent();
            Groups = groups;
            Client = client;
            mainForm = main;
            drivers = allDrivers;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Icon = MainForm.formIcon;
            // The custom adapters for report TextBox elements are registered through static calls
            // on the filter types before the tree is filled. Only the PDF, Excel, HTML and RTF
            // filters get one; CSV and EMF keep their default handling.
            PdfExportFilter.RegisterAdapter(
            typeof(PerpetuumSoft.Reporting.DOM.TextBox),
            typeof(fmCustomTextBoxPdfAdapter));
            ExcelExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxExcelAdapter));
            HtmlExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxHTMLAdapter));
            RtfExportFilter.RegisterAdapter(
                typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxWordAdapter));
            FillObjectsTree();
        }

        /// <summary>
        /// Rebuilds the tree as a flat list of root nodes, one per driver, labelled with the name
        /// and profession and with the RFID as a tooltip. CreateButton_Click and selectProf later
        /// cast each node's Tag back to fmDriver.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();
                for (int i = 0; i < drivers.Count; i++)
                {
                    TreeNode node = new TreeNode(drivers[i].fio + " (" + drivers[i].getProfName() + ")");
                    node.Tag = drivers[i];
                    node.ToolTipText = "RFID: " + drivers[i].rfid.ToString();
                    ObjectsTreeView.Nodes.Add(node);
                }
            }
            catch (Exception e)
            {
                // A failure while building nodes is reported without rethrowing, so the nodes
                // added so far stay and are still sorted below.
                MainForm.OnError(e, false);
            }
            // Sort orders the root nodes by their text, so the list appears alphabetical by name
            // regardless of the order of the drivers list.
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Collects the checked drivers, fetches their data for the main form's period and builds
        /// the report. Nothing happens when no node is checked.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<fmDriver> sel_drivers = new List<fmDriver>();
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                if (ObjectsTreeView.Nodes[i].Checked)
                    sel_drivers.Add((fmDriver)(ObjectsTreeView.Nodes[i].Tag));
            }
            if (sel_drivers.Count == 0) return;
            DateTime sd = mainForm.getSinceTime();
            DateTime td = mainForm.getToTime();
            //Выбираем данные
            List<fmDriverRouteIdentInfo> rd = new List<fmDriverRouteIdentInfo>();

            // The server is only queried when the period differs from the last fetched one.
            // Otherwise rd stays an empty list, and generateReport works only from the entries
            // already held in routes.
            if ((PrevSinceDate != sd) || (PrevToDate != td))
            {
                TimeSpan delta = sd - sd.ToUniversalTime();
                WaitForm f = new WaitForm();
                f.Show(this);
                string errMess = null;
                try
                {
                    // While connected, the ping timer, refresh timer and refresh thread are
                    // stopped for the duration of the blocking server call.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try { if (mainForm.r_Timer != null) mainForm.r_Timer.Stop(); if (mainForm.r_thread != null) { mainForm.r_thread.Abort(); mainForm.r_thread = null; } }
                        catch { };
                    }
                    // Both period bounds are sent in UTC; the returned times are turned back to
                    // local time in generateReport.
                    rd = Client.getRouteDriverIdentsReport(MainForm.Login, sel_drivers, sd.ToUniversalTime(), td.ToUniversalTime());
                }
                catch (Exception ex)
                {
                    errMess = ex.Message;
                }
                finally
                {
                    // Runs whether or not the request threw. It re-enables the ping timer, starts
                    // a new background refresh thread and closes the wait form.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        System.Threading.ThreadStart r_ts = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new System.Threading.Thread(r_ts);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    f.Close();
                }
                // On failure the message is shown and the method returns before PrevSinceDate and
                // PrevToDate are updated, so the next click sends the request again.
                if (errMess != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + errMess);
                    return;
                }
            }
            // These must be set before generateReport because it formats the period caption from
            // them.
            PrevSinceDate = sd;
            PrevToDate = td;
            // Hiding the left panel leaves the report viewer as the only visible content of the
            // form.
            tableLayoutPanel1.Visible = false;
            generateReport(sel_drivers, rd);
        }

        /// <summary>
        /// One route of one profession in the report. The times are local, late_time is in minutes,
        /// and idents holds the checkpoint rows in the order they are later numbered.
        /// </summary>
        internal class routeInfo
        {
            public string routeDirection;
            public DateTime plan_start_time = DateTime.MinValue;
            public DateTime plan_stop_time = DateTime.MinValue;
            public DateTime real_start_time = DateTime.MinValue;
            public DateTime real_stop_time = DateTime.MinValue;
            public DateTime plan_podacha_time = DateTime.MinValue;
            public DateTime real_podacha_time = DateTime.MinValue;
            public int late_time = 0;
            public List<routeIdentInfo> idents = new List<routeIdentInfo>();
            /// <summary>
            /// Holds the profession text from the server data, compared in generateReport against
            /// the three profession strings.
            /// </summary>
            public string profUid = "";
        }
        /// <summary>
        /// Display values for one checkpoint row of a route. The time fields are preformatted
        /// strings, and real_ident_time stays null when no mark time was received, which leaves the
        /// report cell empty.
        /// </summary>
        internal class routeIdentInfo
        {
            public string plan_ident_time;
            public string plan_and_late_time;
            public string real_ident_time;
            public string fio;
            public string objName;
            /// <summary>
            /// True once some driver's checkpoint with a nonzero objUid has been assigned to this
            /// row.
            /// </summary>
            public bool isIdent = false;
        }

        /// <summary>
        /// Looks up an existing entry in routes with the same direction, local planned start and
        /// profession. When none matches it returns a fresh routeInfo with isNew true, and that
        /// object is not yet in routes; the caller adds it after filling it.
        /// </summary>
        private routeInfo getRouteInfo(fmDriverRouteRouteInfo inf, string prof, out bool isNew)
        {
            routeInfo rt = new routeInfo();
            isNew = true;
            for (int i = 0; i < routes.Count; i++)
            {
                if ((inf.direct == routes[i].routeDirection) && (inf.plan_start.ToLocalTime() == routes[i].plan_start_time) && (routes[i].profUid==prof))
                {
                    rt = routes[i];
                    isNew = false;
                    break;
                }

            }
            return rt;
        }

        /// <summary>
        /// Fills dataSet1 from the server data and refreshes the viewer. It first adds one caption
        /// row, then merges the routes of every driver into the routes list, and finally writes
        /// that whole list as parent and child rows.
        /// </summary>
        public void generateReport(List<fmDriver> objs, List<fmDriverRouteIdentInfo> data)
        {
            DataRow r = captionsTable.NewRow();
            r[periodColumn] = string.Format("{0} - {1}",
                PrevSinceDate.ToString("dd.MM.yy HH:mm"),
                PrevToDate.ToString("dd.MM.yy HH:mm"));

            // The company name comes from the first line of the file at MainForm.companyPath, with
            // a fixed fallback when the file is empty. A missing company or logo file throws out
            // of this method.
            string strLogopath, strWkrcmp;
            string[] param;

            strLogopath = MainForm.logoPath;
            strWkrcmp = MainForm.companyPath;

            param = System.IO.File.ReadAllLines(strWkrcmp, System.Text.Encoding.Default);
            string compstr = "ООО \"Пример-Сервис\"";
            if (param.Length > 0) compstr = param[0];


            r[logoColumn] = Image.FromFile(strLogopath);
            r[companyColumn] = compstr;
            captionsTable.Rows.Add(r);

            for (int i = 0; i < data.Count; i++)
            {
                // Drivers without routes add nothing.
                if (data[i].routes.Count == 0)
                    continue;
                for (int j = 0; j < data[i].routes.Count; j++)
                {
                    bool isNewroute;
                    // For a route already collected, the fields below are overwritten by each
                    // later driver, so the route header shows the times of the last driver
                    // processed for it.
                    routeInfo rtinfo = getRouteInfo(data[i].routes[j], data[i].prof, out isNewroute);
                    rtinfo.late_time = data[i].routes[j].lateTime;
                    rtinfo.plan_podacha_time = data[i].routes[j].plan_podacha.ToLocalTime();
                    rtinfo.plan_start_time = data[i].routes[j].plan_start.ToLocalTime();
                    rtinfo.plan_stop_time = data[i].routes[j].plan_stop.ToLocalTime();
                    rtinfo.real_stop_time = data[i].routes[j].stop.ToLocalTime();
                    rtinfo.profUid = data[i].prof;
                    rtinfo.real_podacha_time = data[i].routes[j].podacha.ToLocalTime();
                    rtinfo.real_start_time = data[i].routes[j].start.ToLocalTime();
                    rtinfo.routeDirection = data[i].routes[j].direct;
                    if (isNewroute)
                    {
                        // A new route takes this driver's checkpoints as its rows.
                        for (int k = 0; k < data[i].routes[j].idents.Count; k++)
                        {
                            routeIdentInfo ri = new routeIdentInfo();
                            if (data[i].routes[j].idents[k].objUid != 0)
                            {
                                ri.isIdent = true;
                            }
                            ri.fio = data[i].name;
                            ri.objName = data[i].routes[j].idents[k].objName;
                            // The plan window shifted by the route's late minutes. Example: a
                            // checkpoint planned 10:00 to 10:15 with lateTime 5 gives "10:05 -
                            // 10:20", while the line below gives "10:00 - 10:15".
                            ri.plan_and_late_time = data[i].routes[j].idents[k].start_plan_time.ToLocalTime().AddMinutes(data[i].routes[j].lateTime).ToString("HH:mm") + " - " + data[i].routes[j].idents[k].stop_plan_time.ToLocalTime().AddMinutes(data[i].routes[j].lateTime).ToString("HH:mm");
                            ri.plan_ident_time = data[i].routes[j].idents[k].start_plan_time.ToLocalTime().ToString("HH:mm") + " - " + data[i].routes[j].idents[k].stop_plan_time.ToLocalTime().ToString("HH:mm");

                            // For the profession text "Уборщик" the plan column holds the point
                            // name instead of a time window, and the merge step below then matches
                            // checkpoints by that name.
                            if (data[i].prof == "Уборщик") ri.plan_ident_time = data[i].routes[j].idents[k].usObjName;
                            if (data[i].routes[j].idents[k].time != DateTime.MinValue)
                            {
                                ri.real_ident_time = data[i].routes[j].idents[k].time.ToLocalTime().ToString("HH:mm");
                            }
                            rtinfo.idents.Add(ri);
                        }
                    }
                    else
                    {
                        // Merge step for a route seen before: each checkpoint that is still
                        // unidentified takes its data from this driver's identified checkpoint
                        // whose plan text ("HH:mm - HH:mm", or the point name for cleaners)
                        // is the same. Already identified
                        // checkpoints keep their first owner.
                        for (int k = 0; k < rtinfo.idents.Count; k++)
                        {
                            if (rtinfo.idents[k].isIdent == true)
                                continue;
                            // The inner loop does not stop at the first match, so when several
                            // identified checkpoints of this driver have the same plan text, the
                            // last of them overwrites the row.
                            for (int x = 0; x < data[i].routes[j].idents.Count; x++)
                            {
                                string plan_time = data[i].routes[j].idents[x].start_plan_time.ToLocalTime().ToString("HH:mm") + " - " + data[i].routes[j].idents[x].stop_plan_time.ToLocalTime().ToString("HH:mm");
                                if (data[i].prof == "Уборщик") plan_time = data[i].routes[j].idents[x].usObjName;
                                // Only checkpoints this driver actually marked (nonzero objUid)
                                // can fill a row.
                                if (data[i].routes[j].idents[x].objUid == 0)
                                    continue;
                                if (plan_time == rtinfo.idents[k].plan_ident_time)
                                {
                                    rtinfo.idents[k].fio = data[i].name;
                                    rtinfo.idents[k].objName = data[i].routes[j].idents[x].objName;
                                    rtinfo.idents[k].plan_and_late_time = data[i].routes[j].idents[x].start_plan_time.ToLocalTime().AddMinutes(data[i].routes[j].lateTime).ToString("HH:mm") + " - " + data[i].routes[j].idents[x].stop_plan_time.ToLocalTime().AddMinutes(data[i].routes[j].lateTime).ToString("HH:mm");
                                    rtinfo.idents[k].plan_ident_time = plan_time;
                                    if (data[i].routes[j].idents[x].time != DateTime.MinValue)
                                    {
                                        rtinfo.idents[k].real_ident_time = data[i].routes[j].idents[x].time.ToLocalTime().ToString("HH:mm");
                                    }
                                    rtinfo.idents[k].isIdent = true;
                                }
                            }

                        }
                    }

                    // Existing routes were updated in place through the reference returned by
                    // getRouteInfo, so only new ones are appended.
                    if (isNewroute) routes.Add(rtinfo);
                }
            }
            // Writes each collected route to the table pair of its profession. Routes whose
            // profession text matches none of the three strings produce no rows.
            for (int i = 0; i < routes.Count; i++)
            {
                if (routes[i].profUid == "Кондуктор")
                {
                    // The prefix 0/1/2 keeps conductor, guard and cleaner routes apart in their
                    // key. The key also contains the planned start formatted by the current
                    // culture and the direction, so two routes of one profession with the same
                    // start but different directions get different keys.
                    string uid = "0 - " + routes[i].plan_start_time.ToString() + " - " + routes[i].routeDirection;
                    DataRow rt = condRoutesTable.NewRow();
                    rt[condRouteRelUidColumn] = uid;
                    rt[condRouteLatedataColumn] = routes[i].late_time;
                    rt[condRouteNamedataColumn] = routes[i].routeDirection;
                    rt[condRoutePlandataColumn] = routes[i].plan_start_time.ToString("dd.MM.yyyy HH:mm") + " - " + routes[i].plan_stop_time.ToString("dd.MM.yyyy HH:mm");
                    rt[condRoutePlanPodachadataColumn] = routes[i].plan_podacha_time.ToString("dd.MM.yyyy HH:mm");
                    rt[condRouteRealdataColumn] = routes[i].real_start_time.ToString("dd.MM.yyyy HH:mm") + " - " + routes[i].real_stop_time.ToString("dd.MM.yyyy HH:mm");
                    rt[condRouteRealPodachadataColumn] = routes[i].real_podacha_time.ToString("dd.MM.yyyy HH:mm");
                    // A route whose key is already in the table violates the unique constraint on
                    // the key column. That exception is swallowed, so the first parent row stays
                    // and the child rows below still join it through the shared key.
                    try
                    {
                        condRoutesTable.Rows.Add(rt);
                    }
                    catch { }
                    // The verdict is "Да" only if every checkpoint row is identified. Example:
                    // three rows with one unidentified give "Нет", while a route with no rows
                    // gives "Да".
                    bool all_was = true;
                    for (int j = 0; j < routes[i].idents.Count; j++)
                    {
                        DataRow rt2 = condDateTable.NewRow();
                        rt2[condDateRelatUidColumn] = uid;
                        rt2[condDateFIOColumn] = routes[i].idents[j].fio;
                        rt2[condDatePlaLateColumn] = routes[i].idents[j].plan_and_late_time;
                        rt2[condDatePlaTimeColumn] = routes[i].idents[j].plan_ident_time;
                        rt2[condDateRealIdentColumn] = routes[i].idents[j].real_ident_time;
                        // Rows are numbered from 1 in idents order; the summary row below uses
                        // "Итого" in the same column instead of a number.
                        rt2[condDateNumColumn] = j + 1;
                        condDateTable.Rows.Add(rt2);
                        if (!routes[i].idents[j].isIdent)
                            all_was = false;
                    }
                    // Summary row for the route: only the key, the verdict column and the number
                    // column are set, so the other cells stay empty.
                    DataRow rt3 = condDateTable.NewRow();
                    rt3[condDateRelatUidColumn] = uid;
                    rt3[condDateAllColumn] = (all_was ? "Да" : "Нет");
                    rt3[condDateNumColumn] = "Итого";
                    condDateTable.Rows.Add(rt3);
                }
                if (routes[i].profUid == "Охранник")
                {
                    // Guard routes use the prefix 1 and the same layout as conductor routes.
                    string uid = "1 - " + routes[i].plan_start_time.ToString() + " - " + routes[i].routeDirection;
                    DataRow rt = ohrRoutesdataTable.NewRow();
                    rt[ohrRoutesRelUidColumn] = uid;
                    rt[ohrRoutesLateTimeColumn] = routes[i].late_time;
                    rt[ohrRoutesNameColumn] = routes[i].routeDirection;
                    rt[ohrRoutesPlanTimeColumn] = routes[i].plan_start_time.ToString("dd.MM.yyyy HH:mm") + " - " + routes[i].plan_stop_time.ToString("dd.MM.yyyy HH:mm");
                    rt[ohrRoutesPlanPodachaTimeColumn] = routes[i].plan_podacha_time.ToString("dd.MM.yyyy HH:mm");
                    rt[ohrRoutesRealTimeColumn] = routes[i].real_start_time.ToString("dd.MM.yyyy HH:mm") + " - " + routes[i].real_stop_time.ToString("dd.MM.yyyy HH:mm");
                    rt[ohrRoutesRealPodachaTimeColumn] = routes[i].real_podacha_time.ToString("dd.MM.yyyy HH:mm");
                    try { ohrRoutesdataTable.Rows.Add(rt); } catch { }
                    bool all_was = true;
                    for (int j = 0; j < routes[i].idents.Count; j++)
                    {
                        DataRow rt2 = ohrDataTable.NewRow();
                        rt2[ohrDataRelUidColumn] = uid;
                        rt2[ohrDataFIOColumn] = routes[i].idents[j].fio;
                        rt2[ohrDataPlanOpozdTimeColumn] = routes[i].idents[j].plan_and_late_time;
                        rt2[ohrDataPlanTimeColumn] = routes[i].idents[j].plan_ident_time;
                        rt2[ohrDataRealIdentTimeColumn] = routes[i].idents[j].real_ident_time;
                        // Here the number column joins the position and the object name, for
                        // example "2. " followed by the object's name.
                        rt2[ohrDataNumColumn] = (j + 1).ToString() + ". " + routes[i].idents[j].objName;
                        ohrDataTable.Rows.Add(rt2);
                        if (!routes[i].idents[j].isIdent)
                            all_was = false;
                    }
                    DataRow rt3 = ohrDataTable.NewRow();
                    rt3[ohrDataAllColumn] = (all_was ? "Да" : "Нет");
                    rt3[ohrDataRelUidColumn] = uid;
                    rt3[ohrDataNumColumn] = "Итого";
                    ohrDataTable.Rows.Add(rt3);
                }
                if (routes[i].profUid == "Уборщик")
                {
                    // Cleaner routes use the prefix 2. Their rows show no times: the plan column
                    // holds the point name, and the real column holds "Да" or "Нет" depending on
                    // isIdent.
                    string uid = "2 - " + routes[i].plan_start_time.ToString() + " - " + routes[i].routeDirection;
                    DataRow rt = uborRoutesTable.NewRow();
                    rt[uborRouteRelatUidColumn] = uid;
                    rt[uborRouteLateTimeColumn] = routes[i].late_time;
                    rt[uborRouteNameColumn] = routes[i].routeDirection;
                    rt[uborRoutePlanTimeColumn] = routes[i].plan_start_time.ToString("dd.MM.yyyy HH:mm") + " - " + routes[i].plan_stop_time.ToString("dd.MM.yyyy HH:mm");
                    rt[uborRoutePlanPodachTimeColumn] = routes[i].plan_podacha_time.ToString("dd.MM.yyyy HH:mm");
                    rt[uborRouteRealTimeColumn] = routes[i].real_start_time.ToString("dd.MM.yyyy HH:mm") + " - " + routes[i].real_stop_time.ToString("dd.MM.yyyy HH:mm");
                    rt[uborRouteRealPodachTimeColumn] = routes[i].real_podacha_time.ToString("dd.MM.yyyy HH:mm");
                    try { uborRoutesTable.Rows.Add(rt); }
                    catch { }
                    bool all_was = true;
                    for (int j = 0; j < routes[i].idents.Count; j++)
                    {
                        DataRow rt2 = uborDateTable.NewRow();
                        rt2[uborDateRelatUidColumn] = uid;
                        rt2[uborDateFIOColumn] = routes[i].idents[j].fio;
                        rt2[uborDatePlanPointColumn] = routes[i].idents[j].plan_ident_time;
                        rt2[uborDateNumColumn] = (j + 1).ToString();
                        if (!routes[i].idents[j].isIdent)
                        {
                            all_was = false;
                            rt2[uborDateRealPointColumn] = "Нет";
                        }
                        else
                            rt2[uborDateRealPointColumn] = "Да";

                        uborDateTable.Rows.Add(rt2);
                    }
                    DataRow rt3 = uborDateTable.NewRow();
                    rt3[uborDateAllColumn] = (all_was ? "Да" : "Нет");
                    rt3[uborDateRelatUidColumn] = uid;
                    rt3[uborDateNumColumn] = "Итого";
                    uborDateTable.Rows.Add(rt3);

                }
            }
            // Renders the report from dataSet1, which the report manager exposes as the data
            // source "Base".
            reportViewer1.RefreshReport();
        }

        /// <summary>
        /// Writes the viewer's current document to filename using the filter picked by repType,
        /// case-insensitively. An unknown type writes nothing and raises no error.
        /// </summary>
        public void exportReport(string filename, string repType)
        {
            switch (repType.ToLower())
            {
                case "pdf":
                    pdfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "excel":
                    excelExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "rtf":
                    rtfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "html":
                    htmlExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "csv":
                    csvExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "emf":
                    emfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                default:
                    break;
            }
        }

        private void selOhrbutton_Click(object sender, EventArgs e)
        {
            selectProf(1, true);
        }

        /// <summary>
        /// Checks or unchecks every node whose driver has the given profId. The handlers pass 0 for
        /// the Cond buttons, 1 for the Ohr buttons and 2 for the Clean buttons; select is true for
        /// the sel buttons and false for the del buttons.
        /// </summary>
        private void selectProf(int prof, bool select)
        {
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                fmDriver drv = (fmDriver)(ObjectsTreeView.Nodes[i].Tag);
                if (drv.profId == prof)
                {
                    ObjectsTreeView.Nodes[i].Checked = select;
                }
            }
        }

        private void delCondbutton_Click(object sender, EventArgs e)
        {
            selectProf(0, false);
        }

        private void selCondbutton_Click(object sender, EventArgs e)
        {
            selectProf(0, true);
        }

        private void SelCleanbutton_Click(object sender, EventArgs e)
        {
            selectProf(2, true);
        }

        private void delOhrbutton_Click(object sender, EventArgs e)
        {
            selectProf(1, false);
        }

        private void delCleanbutton_Click(object sender, EventArgs e)
        {
            selectProf(2, false);
        }

        /// <summary>
        /// Marks every hyperlink click as handled and does nothing else.
        /// </summary>
        private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            e.Handled = true;
        }
    }
}
