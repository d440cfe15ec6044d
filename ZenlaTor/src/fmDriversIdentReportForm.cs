/*
 * Builds a report on when employees were identified on routes. OnLoad registers export adapters
 * and fills a checkbox tree with one node per driver, and the selection buttons check or uncheck
 * drivers by profession id. CreateButton_Click gathers the checked drivers and, for a period taken
 * from the main form, asks the server for route identification data while the main form's
 * background refresh is paused. generateReport writes that data into the form's DataSet, whose
 * tables are linked by relations on rfid and on a built route key, and then refreshes the viewer.
 * exportReport saves the rendered document to a file in a chosen format.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows.Forms;
namespace ZenlaTor
{
    public partial class fmDriversIdentReportForm : Form
    {

        /// <summary>
        /// Server connection that CreateButton_Click uses to request the route identification
        /// report.
        /// </summary>
        FM_Library.fmServer Client;
        /// <summary>
        /// Owner form that supplies the report period, the connection state and the refresh timers
        /// and thread paused during a request.
        /// </summary>
        MainForm mainForm;
        /// <summary>
        /// Driver list that FillObjectsTree turns into tree nodes.
        /// </summary>
        List<FM_Library.fmDriver> drivers;

        /// <summary>
        /// InitializeComponent must run first so the tables and controls exist before later
        /// handlers use them; the groups are kept for resolving object uids to names in
        /// generateReport.
        /// </summary>
        public fmDriversIdentReportForm(FM_Library.fmObjectGroupsGroup groups, ref FM_Library.fmServer client, MainForm main,List<FM_Library.fmDriver> allDrivers)
        {
            InitializeComponent();
            this.Groups = groups;
            this.Client = client;
            mainForm = main;
            drivers = allDrivers;
            
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;

            // Each export filter type is given a custom adapter for report TextBox elements, so
            // PDF, Excel, HTML and RTF output go through these classes; EMF and CSV get none.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));
           

            // Tree filling is done on load, after the handle exists, rather than in the
            // constructor.
            FillObjectsTree();
        }

        
        private void FillObjectsTree()
        {
            try
            {
                // Clearing first keeps a repeat call from adding duplicate nodes.
                ObjectsTreeView.Nodes.Clear();

                for (int i = 0; i < drivers.Count; i++)
                {
                    // Node text is the driver's full name with the profession name in parentheses,
                    // for example "Name (Prof)".
                    TreeNode node = new TreeNode(drivers[i].fio  + " ("+drivers[i].getProfName()+")");
                    // The Tag holds the driver itself; CreateButton_Click and selectProf cast it
                    // back to fmDriver, so every top-level node must carry one.
                    node.Tag = drivers[i];
                    node.ToolTipText = "RFID: "+drivers[i].rfid;
                    ObjectsTreeView.Nodes.Add(node);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are passed to MainForm.OnError with false and the form keeps running
                // with whatever nodes were added.
                MainForm.OnError(ex, false);
            }
           // Sorting runs even after an error, ordering nodes alphabetically by their text.
           ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Сематичекское сравнение списков объектов без учета порядка следования элементов
        /// </summary>
        /// <param name="list1"></param>
        /// <param name="list2"></param>
        /// <returns>
        /// True - семантически равны
        /// </returns>
        bool equalsObjectsList(List<FM_Library.fmObject> objects, List<FM_Library.fmObject> otherObjects)
        {
            // Both uid lists are sorted and compared position by position, so order doesn't matter
            // but repeats do: uids {3,5,5} equal {5,3,5} and differ from {3,3,5}.
            List<long> listUID1 = new List<long>();
            List<long> listUID2 = new List<long>();
            // Lists of different length are unequal without further work; two empty lists compare
            // equal.
            if (objects.Count == otherObjects.Count)
            {
                for (int i = 0; i < objects.Count; i++)
                {
                    listUID1.Add(objects[i].Uid);
                    listUID2.Add(otherObjects[i].Uid);
                }

                listUID1.Sort();
                listUID2.Sort();

                bool x = true;

                for (int i = 0; i < listUID1.Count; i++)
                {
                    if (listUID1[i] != listUID2[i])
                    {
                        x = false;
                        break;
                    }
                }

                return x;
            }
            return false;
        }




        /// <summary>
        /// Only top-level nodes are checked, which matches how FillObjectsTree builds a flat tree.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<FM_Library.fmDriver> objs = new List<FM_Library.fmDriver>();

            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
                if (ObjectsTreeView.Nodes[i].Checked)
                {
                    objs.Add((FM_Library.fmDriver)ObjectsTreeView.Nodes[i].Tag);
                }
            // With no driver checked nothing is requested and the report is left as it was.
            if (objs.Count == 0)
                return;


            DateTime since = mainForm.getSinceTime();
            DateTime to = mainForm.getToTime();

            List<FM_Library.fmDriverRouteIdentInfo> allData = new List<FM_Library.fmDriverRouteIdentInfo>();

            // The server is queried only when the period differs from the last one used.
            if (PrevSinceDate != since || PrevToDate != to)
            {
                TimeSpan ts = (since - since.ToUniversalTime());
               

                // The wait form is shown modeless, so this handler keeps running while it is
                // visible.
                WaitForm w = new WaitForm();
                w.Show(this);

                string exep = null;
                try
                {
                    // While connected, the main form's ping and refresh timers are stopped and its
                    // refresh thread aborted, so they don't use the connection during the long
                    // report call; failures here are swallowed so the request still goes ahead.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;

                        try
                        {
                            if (mainForm.r_Timer != null)
                                mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                mainForm.r_thread.Abort();
                                mainForm.r_thread = null;
                            }
                        }
                        catch { }
                    }
                    // The period is sent in UTC; generateReport turns the returned times back to
                    // local time.
                    allData = Client.getRouteDriverReport(MainForm.Login,objs, since.ToUniversalTime(), to.ToUniversalTime());
                }
                catch (Exception ex)
                {
                    // Only the message is kept so the wait form can close and background work
                    // resume before the user is told.
                    exep = ex.Message;
                }
                finally
                {
                    // Connection state is checked again here; if still connected the ping timer is
                    // re-enabled and a new background thread runs StartRefreshInfo.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        ThreadStart pTimer = new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new Thread(pTimer);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    w.Close();
                }
                if (exep != null)
                {
                    // On failure the handler returns before PrevSinceDate and PrevToDate are
                    // updated, so the next click with the same period asks the server again.
                    MessageBox.Show("Ошибка при генерации отчета.\n" + exep);
                    return;
                }
            }

            // Saved before generateReport, which reads them to print the period in the Company
            // row.
            PrevSinceDate = since;
            PrevToDate = to;


            // Hides the selection panel so the viewer fills the form.
            tableLayoutPanel1.Visible = false;

            generateReport(objs,allData);

        }

        public void generateReport(List<FM_Library.fmDriver> objs, List<FM_Library.fmDriverRouteIdentInfo> data)
        {
            try
            {
                // The Company table gets one row with the period, logo image and company name.
                DataRow partRow = compDataTable.NewRow();
                partRow[compPeriodColumn] = string.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                string compLogoPath = MainForm.logoPath;
                string companyPath = MainForm.companyPath;
                // The company name is the first line of the file at companyPath; an empty file
                // leaves the hard-coded default. A missing file or logo throws and ends the whole
                // report via the catch below.
                string[] lines = System.IO.File.ReadAllLines(companyPath, System.Text.Encoding.Default);
                string company = "ООО \"Северная Линия\"";
                if (lines.Length > 0)
                    company = lines[0];

                partRow[compLogoColumn] = System.Drawing.Image.FromFile(compLogoPath);
                partRow[compNameColumn] = company;
                compDataTable.Rows.Add(partRow);

                // Counts routes over all drivers, starting at 1, and feeds the route key.
                int routeIndex = 1;

                for (int i = 0; i < data.Count; i++)
                {
                    DataRow objRow = objectsTable.NewRow();
                    objRow[objNameColumn] = data[i].name + ". Должность: "+data[i].prof;
                    // The driver's rfid is the Objects key that objDataTable and otherIdentTable
                    // rows point to through their relations.
                    objRow[objUidColumn] = data[i].rfid;
                    objectsTable.Rows.Add(objRow);

                    for (int j = 0; j < data[i].routes.Count; j++)
                    {
                        objRow = objDataTable.NewRow();

                        objRow[objRelToObjUidColumn] = data[i].rfid;
                        objRow[routeNameColumn] = data[i].routes[j].name;

                        // When the uid resolves to no object, the route object cell stays empty.
                        FM_Library.fmObject rObj = Groups.getObject(data[i].routes[j].objUid);
                        if(rObj!=null)
                            objRow[routeObjectColumn] = rObj.Name;

                        objRow[routeLeaveTimeColumn] = data[i].routes[j].start.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
                        objRow[routeArriveTimeColumn] = data[i].routes[j].stop.ToLocalTime().ToString("dd.MM.yyyy HH:mm");

                        objRow[routeDirColumn] = data[i].routes[j].direct;
                       
                        // DateTime.MinValue marks a missing plan; then the planned time, delta and
                        // color cells stay empty.
                        if (data[i].routes[j].plan_stop != DateTime.MinValue)
                        {
                            objRow[routeArrivePlanTimeColumn] = data[i].routes[j].plan_stop.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
                            // The sign of the difference is carried by each TimeSpan component.
                            // For 1 h 5 min 30 s late, Minutes=5, Seconds=30, Hours=1 and the text
                            // is "01:05:30". When early, only the leading part shows the minus
                            // sign, and hours and days are prepended when not zero.
                            TimeSpan ts = (data[i].routes[j].stop - data[i].routes[j].plan_stop);
                            string pTimeArrive = (ts < TimeSpan.Zero ? "-" : "") + Math.Abs(ts.Minutes).ToString("00") + ":" + Math.Abs(ts.Seconds).ToString("00");

                            if (ts.Hours != 0)
                                pTimeArrive = ts.Hours.ToString("00") + ":" + pTimeArrive.Replace("-", "");

                            if (ts.Days != 0)
                                pTimeArrive = ts.Days + "д " + pTimeArrive.Replace("-", "");

                            objRow[routeArriveDeltaColumn] = pTimeArrive;


                            // Color flag is 1 for any arrival after plan, 0 when on time or early.
                            if ((data[i].routes[j].stop - data[i].routes[j].plan_stop).TotalMinutes > 0)
                                objRow[routeArriveColorColumn] = 1;
                            else
                                objRow[routeArriveColorColumn] = 0;
                        }

                        // Same as the arrival block, for departures: delta is start minus
                        // plan_start, and 1 marks a late departure.
                        if (data[i].routes[j].plan_start != DateTime.MinValue)
                        {
                            objRow[routeLeavePlanTimeColumn] = data[i].routes[j].plan_start.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
                            TimeSpan ts = (data[i].routes[j].start - data[i].routes[j].plan_start);
                            string pTimeArrive = (ts < TimeSpan.Zero ? "-" : "") + Math.Abs(ts.Minutes).ToString("00") + ":" + Math.Abs(ts.Seconds).ToString("00");

                            if (ts.Hours != 0)
                                pTimeArrive = ts.Hours.ToString("00") + ":" + pTimeArrive.Replace("-", "");

                            if (ts.Days != 0)
                                pTimeArrive = ts.Days + "д " + pTimeArrive.Replace("-", "");

                            objRow[routeLeaveDeltaColumn] = pTimeArrive;


                            if ((data[i].routes[j].start - data[i].routes[j].plan_start).TotalMinutes > 0)
                                objRow[routeLeaveColorColumn] = 1;
                            else
                                objRow[routeLeaveColorColumn] = 0;
                        }

                        // Route key is routeIndex times 1000 followed by the rfid digits: route 2
                        // for rfid 4567 gives "2000" + "4567" = 20004567; identification rows
                        // below use the same key to attach to this route.
                        objRow[routeUidColumn] = Convert.ToInt64( (routeIndex*1000).ToString() + data[i].rfid.ToString());
                        objDataTable.Rows.Add(objRow);


                        for (int k = 0; k < data[i].routes[j].idents.Count; k++)
                        {
                            DataRow identRow = routeIdentTable.NewRow();

                            identRow[routeIdentAddressColumn] = data[i].routes[j].idents[k].address;
                            identRow[routeIdentTimeColumn] = data[i].routes[j].idents[k].time.ToLocalTime().ToString("dd.MM.yyyy HH:mm");

                            identRow[objToRouteIdentRelUidColumn] = Convert.ToInt64((routeIndex * 1000).ToString() + data[i].rfid.ToString());
                            routeIdentTable.Rows.Add(identRow);
                        }
                        // A route without identifications still gets one child row with a message,
                        // so the report shows something under it.
                        if (data[i].routes[j].idents.Count == 0)
                        {
                            DataRow identRow = routeIdentTable.NewRow();
                            identRow[routeIdentTimeColumn] = "Идентификаций не было!";
                            identRow[objToRouteIdentRelUidColumn] = Convert.ToInt64((routeIndex * 1000).ToString() + data[i].rfid.ToString());
                            routeIdentTable.Rows.Add(identRow);
                        }

                        routeIndex++;
                    }

                    // Identifications outside routes go to otherIdentTable, linked to the driver
                    // by rfid.
                    for (int j = 0; j < data[i].outIdents.Count; j++)
                    {
                        DataRow objRowI = otherIdentTable.NewRow();

                        objRowI[otherToObjRelUidColumn] = data[i].rfid;
                        objRowI[otherAddressColumn] = data[i].outIdents[j].address;

                        FM_Library.fmObject rObj = Groups.getObject(data[i].outIdents[j].objUid);
                        if (rObj != null)
                            objRowI[otherObjColumn] = rObj.Name;

                        objRowI[otherTimeColumn] = data[i].outIdents[j].time.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
                        otherIdentTable.Rows.Add(objRowI);
                    }

                  
                }


                // Rebuilds the viewer's report from the filled tables.
                this.reportViewer1.RefreshReport();
            }
            catch (Exception e)
            {
                // Errors are passed to MainForm.OnError with true.
                MainForm.OnError(e,true);
            }
        }

        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {

        }

        /// <summary>
        /// The type is matched case-insensitively against pdf, excel, rtf, html, csv and emf; any
        /// other value writes nothing. The exported document is the one the viewer has rendered.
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
            }
        }
       
        private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            // Marks every report hyperlink click as handled and does nothing else.
            e.Handled = true;

        }

        private void selOhrbutton_Click(object sender, EventArgs e)
        {
            selectProf(1, true);
        }

        /// <summary>
        /// Sets the check state of every node whose driver has the given profession id; the button
        /// pairs use ids 1, 0 and 2.
        /// </summary>
        void selectProf(int prof, bool select)
        {
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                FM_Library.fmDriver dObj = (FM_Library.fmDriver)ObjectsTreeView.Nodes[i].Tag;
                if (dObj.profId == prof)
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


    }

}
