/*
 * Builds a per-object zone and checkpoint visit report. The user ticks objects in a group tree,
 * and CreateButton_Click fetches visit records from the server for the period chosen in the main
 * form. generateReport then fills the Objects, Data and Total tables that the report viewer
 * renders. The server call is skipped when the period and object set match the previous run, and
 * the records kept in data1 are reused. While the request runs, the main form's monitoring is
 * paused and then restarted. A hyperlink click in the report draws that object's route on a map
 * form the user picks, and exportReport writes the rendered document in one of six formats.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;


namespace ZenlaTor
{
    public partial class fmNewZonesAndCPReportForm : Form
    {
        /// <summary>
        /// Supplies the groups shown in the tree and resolves object uids from report hyperlinks.
        /// </summary>
        FM_Library.fmObjectGroupsGroup Groups;
        /// <summary>
        /// Server connection used only for the report request.
        /// </summary>
        FM_Library.fmServer Client;
        /// <summary>
        /// Supplies the preselected object, the report period, the monitoring timers and thread,
        /// and trace drawing.
        /// </summary>
        MainForm mainForm;
		
        /// <summary>
        /// The client is passed by ref, but only its current value is stored, so later reassignment
        /// of the caller's variable does not reach this form.
        /// </summary>
        public fmNewZonesAndCPReportForm(FM_Library.fmObjectGroupsGroup groups, ref FM_Library.fmServer client, MainForm main)
        {
            InitializeComponent();

            Groups = groups;
            Client = client;
            mainForm = main;
		}

        /// <summary>
        /// Rebuilds the tree with one node per group and one child per non-null object, each tagged
        /// with its object. The object selected in the main form is pre-checked and its group
        /// expanded. Sort runs after the catch, so it also runs when filling fails part way.
        /// </summary>
        private void FillObjectsTree()
        {
            try
            {
                ObjectsTreeView.Nodes.Clear();

                int count = 0;
                TreeNode group_node;
                FM_Library.fmObject selObj = null;
                // Reading the main form's selection is best effort: a failed cast or any other
                // error leaves selObj null, so nothing is pre-checked.
                try
                {
                    if (mainForm.ObjectsTreeView.SelectedNode != null
                        && mainForm.ObjectsTreeView.SelectedNode.Tag != null)
                        selObj = (FM_Library.fmObject)mainForm.ObjectsTreeView.SelectedNode.Tag;
                }
                catch { }
                foreach (FM_Library.fmObjectGroup group in Groups.Groups)
                {
                    // Groups with no objects get no node.
                    if (group.fmObjects.Count == 0) continue;
                    group_node = new TreeNode(group.Name);
                    group_node.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}",
                        group.Name, group.fmObjects.Count);
                    group_node.Tag = group;
                    group_node.ImageIndex = -1;

                    foreach (FM_Library.fmObject f in group.fmObjects)
                    {
                        if (f == null) continue;
                        TreeNode node = new TreeNode(f.Name);
                        node.ToolTipText = "Объект " + f.Name
                            + "\nId: " + f.Uid.ToString()
                            + "\nТелефон: " + f.Phone
                            + "\nIMEI: " + f.IMEI
                            + "\nОписание: " + f.Description
                            + "\nЧисло датчиков: " + f.Sensors.Count.ToString();
                        node.Tag = f;
                        // Matched by Uid rather than by reference, so a different instance of the
                        // same object is still checked.
                        if (selObj != null)
                            if (f.Uid == selObj.Uid)
                                node.Checked = true;

                        group_node.Nodes.Add(node);
                    }

                    ObjectsTreeView.Nodes.Add(group_node);
                    // The group is expanded when its Uid equals the selected object's GroupId.
                    if (selObj != null)
                        if (group.Uid == selObj.GroupId)
                            group_node.Expand();

                    count++;
                }
            }
            catch (Exception e)
            {
                MainForm.OnError(e);
            }
            ObjectsTreeView.Sort();
        }

        /// <summary>
        /// Designer-wired Load handler; the setup work is in the OnLoad override below.
        /// </summary>
        private void fmNewZonesAndCPReportForm_Load(object sender, EventArgs e)
        {

        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises Load, so the handler above runs before the icon and adapters are
            // set.
            base.OnLoad(e);

            this.Icon = MainForm.formIcon;

            // RegisterAdapter is called on the filter types, so the custom TextBox adapters apply
            // to the PDF, Excel, HTML and RTF filters. CSV and EMF export keep their default
            // handling.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox),
                typeof(fmCustomTextBoxWordAdapter));

            FillObjectsTree();
        }

        /// <summary>
        /// Compares the two lists as multisets of Uid: both uid lists are sorted and compared pair
        /// by pair. For example, [5,3] and [3,5] both become [3,5] and are equal. [3,3] and [3,5]
        /// are not equal, and lists of different length fail at once.
        /// </summary>
        private bool equalsObjectsList(List<FM_Library.fmObject> objects, List<FM_Library.fmObject> otherObjects)
        {
            List<long> l1 = new List<long>();
            List<long> l2 = new List<long>();

            if (objects.Count != otherObjects.Count) return false;

            for (int i = 0; i < objects.Count; i++)
            {
                l1.Add(objects[i].Uid);
                l2.Add(otherObjects[i].Uid);
            }

            l1.Sort();
            l2.Sort();

            bool res = true;
            for (int i = 0; i < l1.Count; i++)
            {
                if (l1[i] != l2[i])
                {
                    res = false;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Drops fractional seconds, writes days as "д ", and strips the trailing ":ss". For
        /// example, 1 day 02:03:04.7 becomes "1.02:03:04", then "1д 02:03:04", then "1д 02:03". A
        /// span under a day, such as 02:03:04, becomes "02:03". On any exception the unshortened
        /// ToString result is returned.
        /// </summary>
        private string timeSpanToStr(TimeSpan ts)
        {
            string res = ts.ToString();
            try
            {
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                string str = ts.ToString().Replace(".", "д ");
                str = str.Remove(str.Length - 3);

                res = str;
            }
            catch (Exception e)
            {
                MainForm.OnError(e);
            }

            return res;
        }

        private void CreateButton_Click(object sender, EventArgs e)
        {
            List<FM_Library.fmObject> obj = new List<FM_Library.fmObject>();

            // Only second-level nodes count; a checked group contributes objects only through the
            // children that AfterCheck ticked.
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Checked)
                    {
                        obj.Add((FM_Library.fmObject)ObjectsTreeView.Nodes[i].Nodes[j].Tag);
                    }
            }

            // With nothing ticked the click does nothing, and the cached period and objects stay
            // as they were.
            if (obj.Count == 0) return;

            // Both bounds are read as local times and converted to UTC only for the server call.
            DateTime beg = mainForm.getSinceTime();
            DateTime end = mainForm.getToTime();
           
            // A fresh fetch is needed when the period or the set of object uids differs from the
            // last successful run; otherwise data1 from that run is reported again.
            if (PrevSinceDate != beg || PrevToDate != end ||
                !equalsObjectsList(prev_obj, obj))
            {
                TimeSpan delta = beg - beg.ToUniversalTime();
                WaitForm waitForm = new WaitForm();
                waitForm.Show(this);
                string mes = null;
                try
                {
                    #region остановить мониторинг
                    // Monitoring is paused for the duration of the request. Errors while stopping
                    // the refresh timer or ending the thread, which waits up to 3 seconds, are
                    // swallowed so the request still goes ahead.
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
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch
                        {
                        }
                    }
                    #endregion

                    // Both bounds are sent as UTC. A non-null return is error text, and the
                    // records arrive through data1.
                    mes = Client.getZonesAndCPReport(MainForm.Login, obj,
                        beg.ToUniversalTime(), end.ToUniversalTime(), out data1);
                }
                #region запустить мониторинг
                finally
                {
                    // Runs even if the request throws. It restarts the ping timer and starts a new
                    // background thread running StartRefreshInfo.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        System.Threading.ThreadStart t_start = new System.Threading.ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new System.Threading.Thread(t_start);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    waitForm.Close();
                }
                #endregion

                // Returning here skips updating the cached period and objects, so repeating the
                // same choice fetches again.
                if (mes != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + mes);
                    return;
                }
            }

            // These values feed the next cache check and the period text that generateReport
            // prints.
            PrevSinceDate = beg;
            PrevToDate = end;
            prev_obj = obj;

            // Hiding the left-docked panel lets the fill-docked viewer take the whole client area.
            tableLayoutPanel1.Visible = false;
            generateReport(data1, obj);
        }

        /// <summary>
        /// objTable, dataTable, totalTable and info are cleared at the start of each run and then
        /// filled again, so each run shows only its own rows. Errors go to MainForm.OnError.
        /// </summary>
        public void generateReport(List<FM_Library.fmZonesAndCPReportInfo> data, List<FM_Library.fmObject> obj)
        {
            try
            {
                dataTable.Rows.Clear();
                totalTable.Rows.Clear();
                objTable.Rows.Clear();
                info.Clear();

                // One Objects row per selected object. Every row rereads the company file and
                // logo; the company name is the file's first line, with a fixed fallback when the
                // file is empty.
                for (int i = 0; i < obj.Count; i++)
                {
                    DataRow row = objTable.NewRow();

                    row[nObjUidColumn] = obj[i].Uid;
                    row[nObjectNameColumn] = obj[i].Name;
                    row[nPeriodColumn] = string.Format("{0} - {1}",
                        PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));

                    string logo = MainForm.logoPath;
                    string companyName = MainForm.companyPath;
                    string[] companyList = File.ReadAllLines(MainForm.companyPath, Encoding.Default);
                    string company = "ООО \"Пример-Сервис\"";
                    if (companyList.Length > 0)
                    {
                        company = companyList[0];
                    }

                    row[nCompanyLogoColumn] = Image.FromFile(logo);
                    row[nCompanyNameColumn] = company;

                    objTable.Rows.Add(row);
                }

                // Each record becomes a Data row tied to its object through ObRelUidColumn
                // (Relation1). A record whose end is DateTime.MinValue is still open, so Stop and
                // Time stay empty.
                for (int i = 0; i < data.Count; i++)
                {
                    DataRow row = dataTable.NewRow();

                    row[ZoneNameColumn] = data[i].Name;
                    row[ZoneTypeColumn] = zoneTypeToStr(data[i].type);
                    row[RunColumn] = data[i].begin.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                    if (data[i].end != DateTime.MinValue) row[StopColumn] =
                        data[i].end.ToLocalTime().ToString("dd.MM.yy HH:mm:ss");
                    if (data[i].end != DateTime.MinValue) row[TimeColumn] =
                        (data[i].end - data[i].begin).ToString();
                    row[DistColumn] = data[i].dist;
                    row[ObRelUidColumn] = data[i].ObjUid;

                    dataTable.Rows.Add(row);
                    MainForm.addToLog(String.Format("beg={0}, end={1}, type={2}, obj={3}, dist={4}, anme={5}, objuid={6}",
                        data[i].begin, data[i].end, data[i].type, data[i].ObjUid, data[i].dist, data[i].Name, data[i].ObjUid));
                    // An open record adds zero time to its total instead of a negative span.
                    TimeSpan t = data[i].end - data[i].begin;
                    if (data[i].end == DateTime.MinValue) t = new TimeSpan();
                    addToZoneInfo(data[i].zone_uid, data[i].type, data[i].dist, t,
                        data[i].Name, data[i].ObjUid);
                }
                // The percentage is time in the zone divided by the report period. For example, 2
                // hours over a 24-hour period gives 100 * 7200 / 86400 = 8.33.
                for (int i = 0; i < info.Count; i++)
                {
                    DataRow row = totalTable.NewRow();

                    row[ObjToTotalUidColumn] = info[i].obUid;
                    row[TotalDistColumn] = info[i].dist;
                    row[TotalNumColumn] = info[i].count;
                    MainForm.addToLog(String.Format("in={0}, all={1}", info[i].time.TotalSeconds, (PrevToDate - PrevSinceDate).TotalSeconds));
                    double a = 100 * info[i].time.TotalSeconds;
                    double b = (PrevToDate - PrevSinceDate).TotalSeconds;
                    row[TotalProcColumn] = FM_Library.fmUtils.doubleToStr(a / b);
                    row[TotalZoneNameColumn] = info[i].Name;
                    row[TotalZoneTypeColumn] = zoneTypeToStr(info[i].type);
                    row[TotalTimeColumn] = info[i].time.ToString();

                    totalTable.Rows.Add(row);
                }

                // Re-renders the report from dataSet1, which the report manager exposes under the
                // name "Base".
                reportViewer1.RefreshReport();
            }
            catch (Exception e)
            {
                MainForm.OnError(e, true);
            }
        }

        /// <summary>
        /// Accumulates visits per key of zone uid, type and object uid. For example, two visits by
        /// object 7 to zone 12 with dist 1.5 and 2.0 give count 2 and dist 3.5, with their times
        /// summed. The Name from the first visit is kept. Keys stay unique because a new entry is
        /// added only when none matches.
        /// </summary>
        private void addToZoneInfo(long zone_uid, FM_Library.fmAlarmFeatureEnum type,
            double dist, TimeSpan time, string Name, long obUid)
        {
            bool find = false;
            for (int i = 0; i < info.Count; i++)
            {
                if (info[i].zone_uid == zone_uid && info[i].type == type && info[i].obUid == obUid)
                {
                    find = true;
                    info[i].count++;
                    info[i].dist += dist;
                    info[i].time += time;
                }
            }

            if (!find)
            {
                fmZoneInfo i = new fmZoneInfo();
                i.count = 1;
                i.dist = dist;
                i.Name = Name;
                i.time = time;
                i.type = type;
                i.zone_uid = zone_uid;
                i.obUid = obUid;

                info.Add(i);
            }
        }

        /// <summary>
        /// Maps the four zone and checkpoint kinds to short labels; any other value gives an empty
        /// string.
        /// </summary>
        private string zoneTypeToStr(FM_Library.fmAlarmFeatureEnum type)
        {
            string res = "";
            switch (type)
            {
                case FM_Library.fmAlarmFeatureEnum.AF_AllowZone: res = "Охр. зона"; break;
                case FM_Library.fmAlarmFeatureEnum.AF_CheckPoint: res = "Контр. точка"; break;
                case FM_Library.fmAlarmFeatureEnum.AF_ForbiddenZone: res = "Запр. зона"; break;
                case FM_Library.fmAlarmFeatureEnum.AF_MultZone: res = "Сост. зона"; break;
            }

            return res;
        }

        /// <summary>
        /// Checking or unchecking a group sets all its children to match. Each child's change
        /// raises this event again, but children are at level 1, so it stops there. Changes to a
        /// child never update its group.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0)
            {
               
                foreach (TreeNode i in e.Node.Nodes)
                {
                    i.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Expects "objUid|begin|end" separated by '|'. A missing or empty end means now. Dates are
        /// parsed with Convert.ToDateTime, which follows the current culture. Setting Handled first
        /// suppresses the viewer's own link handling, even when parsing later fails.
        /// </summary>
        private void reportManager_HyperlinkClick(object sender, PerpetuumSoft.Reporting.Components.HyperlinkEventArgs e)
        {
            e.Handled = true;

            try
            {
                string url = e.Hyperlink;
                string[] urlParams = url.Split(new char[] { '|' });

                long objUid = Convert.ToInt64(urlParams[0]);
                DateTime beg = Convert.ToDateTime(urlParams[1]);
                DateTime end = DateTime.MinValue;
                if (urlParams.Length > 2)
                {
                    if (!string.IsNullOrEmpty(urlParams[2]))
                    {
                        end = Convert.ToDateTime(urlParams[2]);
                    }
                }
                if (end == DateTime.MinValue) end = DateTime.Now;

                // An unknown uid is ignored silently.
                FM_Library.fmObject obj = Groups.getObject(objUid);
                if (obj == null) return;
                getRoute(obj, beg, end);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex);
            }
        }

        /// <summary>
        /// The user picks an open map form; cancelling or picking none ends quietly. Activate plus
        /// DoEvents lets the chosen form come forward before buildTrace draws the route, with both
        /// times converted to UTC.
        /// </summary>
        private void getRoute(FM_Library.fmObject obj, DateTime time, DateTime time2)
        {
            try
            {
                OpenedMapsForm frm = new OpenedMapsForm(mainForm);
                if (frm.ShowDialog(this) != DialogResult.OK)
                    return;

                Form selectedForm = frm.getSelectedForm();
                if (selectedForm == null) return;
                selectedForm.Activate();
                Application.DoEvents();
                mainForm.buildTrace(obj, time.ToUniversalTime(), time2.ToUniversalTime(), Color.Blue);
            }
            catch (Exception e)
            {
                MainForm.OnError(e);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
        }
    
        /// <summary>
        /// The type name is case-insensitive, and an unrecognised type does nothing. It exports the
        /// viewer's current document, so a report must have been generated first.
        /// </summary>
        public void exportReport(string filename, string repType)
        {
            switch (repType.ToLower())
            {
                case "pdf":  pdfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "excel": excelExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "rtf": rtfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "html": htmlExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "csv": csvExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
                case "emf": emfExportFilter1.Export(reportViewer1.Document, filename, false);
                    break;
            }
        }
    }
}
